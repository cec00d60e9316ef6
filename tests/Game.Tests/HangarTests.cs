using System;

using game.room;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// The hangar as a player uses it. The game starts as the host starts it (main.Main on a new
	/// GameObject, the server stand-in on 127.0.0.1); on the empty save slot the title makes a new
	/// game and the leader is named through the text-entry panel; then the hangar's menus and the
	/// people in it are tapped.
	/// </summary>
	[Collection("Engine")]
	public class HangarTests : IClassFixture<HangarTests.Hangar>
	{
		private const string LEADER = "Taro";

		// the tool shop's keeper, the plane-less mercenary (the captain) and his room object type
		private const int TOOL_SHOP_CHARA = 26;
		private const int CAPTAIN = 0;
		private const int TYPE_FREE_MERCENARY = 14;
		// the repair kit, a tool sold for money
		private const int REPAIR_KIT = 1;

		/// <summary>The running game, from the title to the hangar, shared by the tests.</summary>
		public class Hangar : IDisposable
		{
			public readonly string save_;
			private readonly Chain.Program program_;

			public Hangar()
			{
				program_ = new Chain.Program("hangar-tests");
				save_ = program_.save_;
				// the splash, then the title opens the leader's creation on the empty slot
				Creation();
				KeyLater(KeyCode.Return);
				Expect(bririlin.unity.native.BririlinPlugin.IsFepPanelOpen);
				bririlin.unity.native.BririlinPlugin.FinishFepPanel(LEADER, true);
				Frames(2);
				// "next", then "start the game", then yes to the points left over
				Key(KeyCode.UpArrow);
				Key(KeyCode.Return);
				Expect(() => Shows("ゲームを開始する"));
				Key(KeyCode.UpArrow);
				Key(KeyCode.Return);
				Expect(() => Shows("完了しますか？"));
				Key(KeyCode.LeftArrow);
				Key(KeyCode.Return);
				WaitHangar();
			}

			// the game's save folder, for each test
			public void Use()
			{
				program_.Use();
			}

			public void Dispose()
			{
				program_.Dispose();
			}
		}

		private readonly Hangar hangar_;

		public HangarTests(Hangar hangar)
		{
			hangar_ = hangar;
			hangar.Use();
			// each test starts in the hangar with nothing open over it
			CloseAll();
			// in the pub, where the people are
			if (App().frmGame_.GetSceneType() == 1)
			{
				TurnTo(0);
				// the view moves
				Frames(30);
			}
		}

		// the left soft key till the scene turns (0 the pub, 1 the hangar); a talk or screen that
		// an event opens in the meantime, whenever it comes (the blueprints' talk, event 870, a
		// while after the first plane bought), is closed and the key tapped again
		private static void TurnTo(int scene)
		{
			Expect(() =>
			{
				CloseAll();
				if (App().frmGame_.GetSceneType() != scene)
				{
					TapLater(60, 265);
				}
				return WaitFor(() => App().frmGame_.GetSceneType() == scene, 20);
			});
		}

		// the hangar ready for a tap; a talk that comes up (the opening's welcome) is read on
		private static void WaitHangar()
		{
			Expect(() =>
			{
				ReadTalk();
				return Top() == App().frmGame_ && Drawn("メニュー") && Drawn("円");
			});
		}

		// whether the last frame drew a text holding s
		private static bool Drawn(string s)
		{
			foreach (string drawn in Frame.Last)
			{
				if (drawn.StartsWith("text ") && drawn.Contains(s))
				{
					return true;
				}
			}
			return false;
		}

		// nothing open over the hangar: talks are read on, other screens (also one that an event
		// opens after them) are closed
		private static void CloseAll()
		{
			form.FormManager forms = form.FormManager.GetInstance();
			Expect(() =>
			{
				ReadTalk();
				if (TopType() != 0 && forms.GetFormsNum() > 1)
				{
					forms.Pop(forms.GetTopForm());
				}
				return Top() == App().frmGame_ && Drawn("メニュー") && Drawn("円");
			});
		}

		// taps the person chara (as the room object of the type, -1 any) where the hangar shows
		// it, till the screen with the title opens: people walk about and pass one another, so a
		// tap that opens nothing, or another one's screen, is tried again on another part of it
		private static void TapChara(int chara, int type, string title)
		{
			string opened = "";
			for (int i = 0; i < 5; i++)
			{
				TapObject(o => o.GetChara() != null && o.GetChara().id_ == chara && (type == -1 || o.type_ == type), i);
				if (WaitFor(() => Top() != App().frmGame_, 20))
				{
					// its talks read on, the screen that opens, if one does
					int idle = 0;
					Expect(() =>
					{
						ReadTalk();
						idle = Top() == App().frmGame_ ? idle + 1 : 0;
						return Drawn(title) || idle >= 20 || Top() != App().frmGame_ && TopType() != 0 && Ready();
					});
					if (Drawn(title))
					{
						return;
					}
				}
				opened += "\n" + Screen();
				CloseAll();
			}
			Assert.Fail("no " + title + " from person " + chara + ", the taps opened:" + opened);
		}

		// presses on through a talk on top (an event's talk shows before the screen opened with
		// it); true
		private static bool ReadTalk()
		{
			if (TopType() == 0 && Ready())
			{
				Key(KeyCode.Return);
			}
			return true;
		}

		private static void OpenMenu(int y)
		{
			// a talk that the last step's event opened is read first
			Expect(() =>
			{
				ReadTalk();
				Key(KeyCode.F2);
				return Drawn("ｼｽﾃﾑ");
			});
			TapLater(40, y);
		}

		private static bool IsMember(int chara)
		{
			for (int i = 0; i < App().members_.Size(); i++)
			{
				if (((data.Character)App().members_.ElementAt(i)).id_ == chara)
				{
					return true;
				}
			}
			return false;
		}

		private const int MENU_PLANE = 67;
		private const int MENU_PILOT = 89;
		private const int MENU_SYSTEM = 134;

		[Fact]
		public void LeaderNamedThroughTheTextEntryPanelShowsInThePilotsMenu()
		{
			Assert.StartsWith(LEADER, App().GetLeader().name_);
			OpenMenu(MENU_PILOT);
			Expect(() => Drawn("キャラクタの情報"));
			Assert.True(Drawn(LEADER));
		}

		[Fact]
		public void ToolShopSellsAToolForMoney()
		{
			// a tool on sale once the game has found it
			App().itemData_[REPAIR_KIT].Find(false);
			App().AddMoney(1000);
			long money = (long)App().save_.lngs[1];
			long stock = App().GetStockItem(REPAIR_KIT);
			TapChara(TOOL_SHOP_CHARA, -1, "道具屋");
			// the first tap picks the kit, the second buys it
			TapLater(100, 104);
			TapLater(100, 104);
			Expect(() => App().GetStockItem(REPAIR_KIT) == stock + 1);
			Assert.Equal(money - App().itemData_[REPAIR_KIT].GetPrice(), (long)App().save_.lngs[1]);
		}

		[Fact]
		public void MercenaryIsHiredForMoney()
		{
			App().AddMoney(5000);
			long money = (long)App().save_.lngs[1];
			TapChara(CAPTAIN, TYPE_FREE_MERCENARY, "傭兵の契約");
			// 契約する, then yes
			TapUntil(168, 227, () => Drawn("はい"));
			TapUntil(90, 175, () => IsMember(CAPTAIN));
			Assert.True((long)App().save_.lngs[1] < money);
		}

		[Fact]
		public void SaveFromTheSystemMenuLoadsBack()
		{
			App().AddMoney(1234);
			long money = (long)App().save_.lngs[1];
			OpenMenu(MENU_SYSTEM);
			// セーブ, the first entry of the system menu
			TapLater(100, 133);
			Expect(() => Drawn("ゲームセーブ完了"));
			App().SubMoney(money);
			Assert.Equal(0L, (long)App().save_.lngs[1]);
			// the title's continue: the game's data anew (the title's AllInit, as on a return to
			// it: else the pub's people are added a second time, the free mercenary on a seat
			// inside a shop's counter), the slot loaded, the hangar opened on it
			App().AllInit();
			App().LoadGame(App().currentSaveSlot_);
			form.FormManager.GetInstance().ChangeCurrentForm(App().frmGame_, false);
			WaitHangar();
			Assert.Equal(money, (long)App().save_.lngs[1]);
			Assert.StartsWith(LEADER, App().GetLeader().name_);
		}

		[Fact]
		public void SettingsFromTheSystemMenuChangeTheBgmVolume()
		{
			int volume = (int)App().sysSave_.ints[3];
			OpenMenu(MENU_SYSTEM);
			// 設定変更, the second entry of the system menu; the BGM row is picked first
			TapLater(100, 156);
			Expect(() => Drawn("効果音"));
			KeyLater(KeyCode.LeftArrow);
			// 戻る keeps the settings
			TapLater(180, 265);
			WaitHangar();
			Assert.Equal((volume + 5) % 6, (int)App().sysSave_.ints[3]);
		}

		[Fact]
		public void FriendsFromTheSystemMenuShowTheIdTheServerGave()
		{
			// the team is known to the friend server, as the lobby registers it
			system.friend.MyFriend me = system.friend.MyFriend.GetInstance();
			me.CgiRegistFriend("Team T", -1);
			me.SetFriendName("Team T");
			OpenMenu(MENU_SYSTEM);
			// フレンド, the fourth entry; its help comes the first time only (another test may have read it)
			TapUntil(100, 200, () => Drawn("フレンドについて") || Drawn("あなたのID"));
			if (Drawn("フレンドについて"))
			{
				TapUntil(119, 189, () => Drawn("あなたのID"));
			}
			Assert.True(Drawn(long.Parse(me.GetFriendID()).ToString("#,0", System.Globalization.CultureInfo.InvariantCulture)));
		}

		[Fact]
		public void HangarFloorShowsItsRoomInformation()
		{
			// the left soft key turns from the pub to the hangar's floors
			TurnTo(1);
			// the first visit's news about the base: 戻る closes it
			Expect(() =>
			{
				if (TopType() == 11 && Ready())
				{
					Tap(180, 265);
				}
				return App().CheckAlreadyEvent(346) && Top() == App().frmGame_;
			});
			// the view moves
			Frames(30);
			Expect(() =>
			{
				TapObject(o => o.type_ == RoomObject.TYPE_FLOOR && o.data_.GetFloor().modelId_ == 1);
				return WaitFor(() => Drawn("部屋の情報"), 20);
			});
			Assert.True(Drawn(App().floorData_[1].name_));
		}

		[Fact]
		public void PlaneRenamedThroughTheTextEntryPanel()
		{
			// a trainer in the hangar, as a delivered plane joins it
			game.Airplane plane = new game.Airplane(App().airplaneData_[0]);
			plane.Regist();
			App().AddAirplane(plane);
			OpenMenu(MENU_PLANE);
			Expect(() => Drawn("飛行機の一覧"));
			// the plane's row, then its name on the plane's information
			TapLater(100, 96);
			Expect(() => Drawn("飛行機の情報"));
			TapLater(130, 66);
			Expect(bririlin.unity.native.BririlinPlugin.IsFepPanelOpen);
			bririlin.unity.native.BririlinPlugin.FinishFepPanel("Hayate", true);
			Expect(() => Drawn("Hayate"));
			Assert.StartsWith("Hayate", plane.name_);
		}

		[Fact]
		public void FirstPlaneBoughtFromTheDealerArrivesInThePlanesList()
		{
			// the dealer's list of planes for sale, with a trainer on it
			App().AddMoney(100000);
			long money = (long)App().save_.lngs[1];
			int planes = App().airplanes_.Size();
			game.Airplane plane = new game.Airplane(App().airplaneData_[0]);
			form.SubForm buy = new form.SubForm(form.SubForm.TYPE_BUY_PLANE_SELECT);
			buy.ary1_ = new java.util.Vector();
			buy.ary1_.AddElement(plane);
			App().Push(buy);
			Frames(3);
			Expect(() => Top() == buy);
			// yes to the purchase: the first one is paid, then delivered by its event
			buy.dialog_ = form.SubForm.MakeDialog("", "はい\tいいえ");
			App().Push(buy.dialog_);
			Frames(3);
			Expect(() => Top() == buy.dialog_);
			KeyLater(KeyCode.Return);
			Expect(() => App().airplanes_.Size() == planes + 1);
			Assert.True((long)App().save_.lngs[1] < money);
			game.Airplane delivered = (game.Airplane)App().airplanes_.ElementAt(planes);
			Assert.Equal(plane.modelId_, delivered.modelId_);
			CloseAll();
			OpenMenu(MENU_PLANE);
			Expect(() => Drawn("飛行機の一覧"));
			Assert.True(Drawn(delivered.GetName()));
			// the hangar as the other tests had it
			CloseAll();
			App().RemoveAirplane(delivered);
		}
	}
}
