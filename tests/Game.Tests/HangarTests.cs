using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using bririlin.common.cfg;
using game.room;
using UnityEngine;
using Xunit;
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
			private readonly string server_url_;
			private readonly GameServer.Server server_;
			private readonly GameObject main_;

			public Hangar()
			{
				save_ = Path.Combine(Path.GetTempPath(), "hangar-tests-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(save_);
				Application.persistentDataPath = save_;
				bririlin.unity.io.RecordStore.Setup();
				server_url_ = Config.NUMB_SERVER;
				server_ = GameServer.Server.Start(FreePort(), null);
				Config.NUMB_SERVER = server_.Url;
				main_ = new GameObject("Main");
				main_.AddComponent<main.Main>();
				// the splash, then the title opens the leader's creation on the empty slot
				WaitUntil(() => form.FormManager.GetInstance().GetTopForm() is form.SubForm creation && creation.type_ == form.SubForm.TYPE_CREATE_PC);
				Frames(5);
				Key(KeyCode.Return);
				Assert.True(bririlin.unity.native.BririlinPlugin.IsFepPanelOpen(), "no text entry; the screen shows:\n" + string.Join("\n", Frame.Last) + "\ntop form: " + form.FormManager.GetInstance().GetTopForm());
				bririlin.unity.native.BririlinPlugin.FinishFepPanel(LEADER, true);
				Frames(2);
				// "next", then "start the game", then yes to the points left over
				Key(KeyCode.UpArrow);
				Key(KeyCode.Return);
				Key(KeyCode.UpArrow);
				Key(KeyCode.Return);
				Key(KeyCode.LeftArrow);
				Key(KeyCode.Return);
				WaitHangar();
			}

			public void Dispose()
			{
				UnityEngine.Object.Destroy(main_);
				Frames(1);
				form.FormManager.GetInstance().RemoveAllForms();
				server_.Dispose();
				Config.NUMB_SERVER = server_url_;
			}
		}

		private readonly Hangar hangar_;

		public HangarTests(Hangar hangar)
		{
			hangar_ = hangar;
			Application.persistentDataPath = hangar.save_;
			bririlin.unity.io.RecordStore.Setup();
			// each test starts in the hangar with nothing open over it
			CloseAll();
			// in the pub, where the people are
			if (App().frmGame_.GetSceneType() == 1)
			{
				Tap(60, 265);
				WaitUntil(() => App().frmGame_.GetSceneType() == 0);
				Slow(30);
			}
		}

		private static main.AppData App()
		{
			return main.AppData.GetInstance();
		}

		// frames that leave the game's own threads (loading, server calls) time to run
		private static bool WaitFor(Func<bool> done)
		{
			return WaitFor(done, 600);
		}

		private static bool WaitFor(Func<bool> done, int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Frames(1);
				if (done())
				{
					return true;
				}
				Thread.Sleep(5);
			}
			return false;
		}

		// waits for done; else fails with what the screen shows
		private static void WaitUntil(Func<bool> done)
		{
			if (!WaitFor(done))
			{
				Assert.Fail("the screen shows:\n" + string.Join("\n", Frame.Last) + "\ntop form: " + form.FormManager.GetInstance().GetTopForm());
			}
		}

		// frames at about the game's own pace, while the view moves
		private static void Slow(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Frames(1);
				Thread.Sleep(5);
			}
		}

		// the hangar ready for a tap; a talk that comes up (the opening's welcome) is read on
		private static void WaitHangar()
		{
			WaitUntil(() =>
			{
				form.SubForm talk = form.FormManager.GetInstance().GetTopForm() as form.SubForm;
				if (talk != null && talk.type_ == 0)
				{
					Key(KeyCode.Return);
				}
				return form.FormManager.GetInstance().GetTopForm() == App().frmGame_ && Drawn("メニュー") && Drawn("円");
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

		private static void CloseAll()
		{
			form.FormManager forms = form.FormManager.GetInstance();
			while (forms.GetFormsNum() > 1)
			{
				forms.Pop(forms.GetTopForm());
			}
			WaitHangar();
		}

		// taps the person chara (as the room object of the type, -1 any) where the hangar shows
		// it, till the screen with the title opens: people walk about and pass one another
		private static void TapChara(int chara, int type, string title)
		{
			for (int i = 0; i < 5; i++)
			{
				TapObject(o => o.GetChara() != null && o.GetChara().id_ == chara && (type == -1 || o.type_ == type), i);
				if (WaitFor(() => ReadTalk() && Drawn(title), 100))
				{
					return;
				}
				CloseAll();
			}
			Assert.Fail("no " + title + " from person " + chara);
		}

		// presses on through a talk on top (an event's talk shows before the screen opened with
		// it); true
		private static bool ReadTalk()
		{
			if (form.FormManager.GetInstance().GetTopForm() is form.SubForm talk && talk.type_ == 0)
			{
				Key(KeyCode.Return);
			}
			return true;
		}

		// taps the first room object in view that is wanted, where the screen shows it
		private static void TapObject(Func<RoomObject, bool> wanted)
		{
			TapObject(wanted, 0);
		}

		// part 0 is the middle of the object, 1 to 4 its upper, lower, left and right halves
		private static void TapObject(Func<RoomObject, bool> wanted, int part)
		{
			int[][] parts = { new int[] { 2, 2 }, new int[] { 2, 1 }, new int[] { 2, 3 }, new int[] { 1, 2 }, new int[] { 3, 2 } };
			form.GameForm game = App().frmGame_;
			int scene = game.GetSceneType();
			java.util.Vector objects = game.GetRoomObjects();
			for (int i = 0; i < objects.Size(); i++)
			{
				RoomObject o = (RoomObject)objects.ElementAt(i);
				if (!wanted(o))
				{
					continue;
				}
				int[] r = o.GetBoundRect();
				int x = o.GetX() + r[0] + r[2] * parts[part][0] / 4 - game.cam_[scene][0];
				int y = o.GetY() - o.GetH() + r[1] + r[3] * parts[part][1] / 4 - game.cam_[scene][1] + form.GameForm.VIEW_Y;
				Tap(x, y);
				Frames(3);
				return;
			}
			Assert.Fail("nothing such is in the hangar");
		}

		// the hangar's menu (the right soft key), then one of its entries
		// taps (again, on a busy machine a new screen takes no input for a moment) till done
		private static void TapUntil(int x, int y, Func<bool> done)
		{
			WaitUntil(() =>
			{
				Tap(x, y);
				return WaitFor(done, 30);
			});
		}

		private static void OpenMenu(int y)
		{
			// a talk that the last step's event opened is read first
			WaitUntil(() =>
			{
				ReadTalk();
				Key(KeyCode.F2);
				return Drawn("ｼｽﾃﾑ");
			});
			Tap(40, y);
			Frames(3);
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
			WaitUntil(() => Drawn("キャラクタの情報"));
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
			Tap(100, 104);
			Frames(3);
			Tap(100, 104);
			Frames(3);
			Assert.Equal(stock + 1, App().GetStockItem(REPAIR_KIT));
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
			Tap(100, 133);
			WaitUntil(() => Drawn("ゲームセーブ完了"));
			App().SubMoney(money);
			Assert.Equal(0L, (long)App().save_.lngs[1]);
			// the title's continue: the slot is loaded and the hangar opens on it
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
			Tap(100, 156);
			WaitUntil(() => Drawn("効果音"));
			Key(KeyCode.LeftArrow);
			// 戻る keeps the settings
			Tap(180, 265);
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
			Tap(60, 265);
			WaitUntil(() => App().frmGame_.GetSceneType() == 1);
			// the first visit's news about the base: 戻る closes it
			WaitUntil(() =>
			{
				form.SubForm news = form.FormManager.GetInstance().GetTopForm() as form.SubForm;
				if (news != null && news.type_ == 11)
				{
					Tap(180, 265);
				}
				return App().CheckAlreadyEvent(346) && form.FormManager.GetInstance().GetTopForm() == App().frmGame_;
			});
			Slow(30);
			WaitUntil(() =>
			{
				TapObject(o => o.type_ == RoomObject.TYPE_FLOOR && o.data_.GetFloor().modelId_ == 1);
				return WaitFor(() => Drawn("部屋の情報"), 30);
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
			WaitUntil(() => Drawn("飛行機の一覧"));
			// the plane's row, then its name on the plane's information
			Tap(100, 96);
			WaitUntil(() => Drawn("飛行機の情報"));
			Tap(130, 66);
			WaitUntil(() => bririlin.unity.native.BririlinPlugin.IsFepPanelOpen());
			bririlin.unity.native.BririlinPlugin.FinishFepPanel("Hayate", true);
			WaitUntil(() => Drawn("Hayate"));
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
			// yes to the purchase: the first one is paid, then delivered by its event
			buy.dialog_ = form.SubForm.MakeDialog("", "はい\tいいえ");
			App().Push(buy.dialog_);
			Frames(3);
			Key(KeyCode.Return);
			WaitUntil(() => App().airplanes_.Size() == planes + 1);
			Assert.True((long)App().save_.lngs[1] < money);
			game.Airplane delivered = (game.Airplane)App().airplanes_.ElementAt(planes);
			Assert.Equal(plane.modelId_, delivered.modelId_);
			CloseAll();
			OpenMenu(MENU_PLANE);
			WaitUntil(() => Drawn("飛行機の一覧"));
			Assert.True(Drawn(delivered.GetName()));
			// the hangar as the other tests had it
			CloseAll();
			App().RemoveAirplane(delivered);
		}
	}
}
