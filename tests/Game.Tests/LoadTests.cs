using System;

using form;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// What a game loads and keeps: the tables read at boot, a new game's start, what a save
	/// brings back after 続きから. One new game (main.Main on a GameObject, the title's leader
	/// creation) is shared by the tests.
	/// </summary>
	[Collection("Engine")]
	public class LoadTests : IClassFixture<LoadTests.Game>
	{
		/// <summary>The running game, from the title to the main screen.</summary>
		public class Game : IDisposable
		{
			public readonly string save_;
			private readonly Chain.Program program_;

			public Game()
			{
				program_ = new Chain.Program("load-tests");
				save_ = program_.save_;
				Creation().Pop(1);
				Frames(2);
				ThursdayMorning();
			}

			// the program ends and starts again on its save, as the host's second run
			public void Restart()
			{
				program_.Restart();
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

		private readonly Game game_;

		public LoadTests(Game game)
		{
			game_ = game;
			game.Use();
			CloseAll();
		}

		// the main screen with nothing over it; talks that come up are read on
		private static void CloseAll()
		{
			FormManager forms = FormManager.GetInstance();
			Expect(() =>
			{
				if (TopType() == 0)
				{
					KeyLater(KeyCode.Return);
				}
				else if (forms.GetFormsNum() > 1)
				{
					forms.Pop(Top());
				}
				// the opening event (100) has talked
				return Top() == App().frmGame_ && Drawn("メニュー") && App().CheckAlreadyEvent(100);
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

		// talks to the pub's room object of the type, as a tap on it does
		private static void TalkTo(int type)
		{
			java.util.Vector objects = App().frmGame_.GetRoomObjects();
			for (int i = 0; i < objects.Size(); i++)
			{
				game.room.RoomObject o = (game.room.RoomObject)objects.ElementAt(i);
				if (o.type_ == type)
				{
					o.Talk();
					return;
				}
			}
			Assert.Fail("no room object of type " + type);
		}

		[Fact]
		public void ManualShowsItsPages()
		{
			App().Push(new SubForm(SubForm.TYPE_MANUAL));
			Expect(() => Drawn("遊び方 1/" + App().manualTexts_.Length));
			KeyLater(KeyCode.RightArrow);
			Expect(() => Drawn("遊び方 2/"));
			Assert.True(Drawn("酒場では"));
		}

		[Fact]
		public void HangarsFirstVisitShowsTheNewsAndContinueTheLoginNews()
		{
			// the left soft key: to the hangar, where the news about the base comes
			TapLater(60, 265);
			Expect(() => TopType() == 11 && Drawn("基地について"));
			// 戻る closes it
			TapUntil(180, 265, () => Top() == App().frmGame_);
			App().SaveGame(false, false);
			// the program again, and the title's 続きから
			game_.Restart();
			Expect(() => Drawn("続きから"));
			TapLater(50, 25);
			Expect(() => TopType() == SubForm.TYPE_LOGIN_NEWS && Drawn("おしらせ"));
		}

		[Fact]
		public void NewGamesDealerSellsTheTrainer()
		{
			App().Push(new SubForm(97));
			Expect(() => Drawn("飛行機ディーラー"));
			Assert.True(Drawn("T-1"));
		}

		[Fact]
		public void AKeyItemNotHeldStaysNotHeldAfterContinue()
		{
			// the licence (202), bought in the pub for 500円, is not held in a new game
			game.Item licence = App().GetItem(202, 0);
			Assert.Equal(0, licence.stock_);
			App().SaveGame(false, false);
			App().LoadGame(App().currentSaveSlot_);
			Assert.Equal(0, App().GetItem(202, 0).stock_);
		}

		[Fact]
		public void HiredMercenaryKeepsHisSortiesAfterContinue()
		{
			// the free mercenary a new save seats in the pub
			data.Character chara = App().characters_[(int)App().save_.ints[91]];
			App().Employ(chara);
			App().SaveGame(false, false);
			App().LoadGame(App().currentSaveSlot_);
			Assert.Equal(16, App().characters_[chara.id_].GetSortieMax());
		}

		[Fact]
		public void TownInformationListsItsGoods()
		{
			SubForm info = new SubForm(SubForm.TYPE_TOWN_INFO);
			App().Push(info);
			Expect(() => Top() == info);
			// the town's goods: the repair kit
			game.DataPack goods = (game.DataPack)info.aryList_[0].ElementAt(0);
			Assert.Equal(1, goods.GetItemData(true).id_);
		}

		[Fact]
		public void StageSelectDrawsFromItsFirstFrame()
		{
			SubForm select = new SubForm(27);
			select.area_ = App().areaData_[0];
			App().Push(select);
			Frames(1);
			Assert.True(Drawn("探索率"));
		}

		[Fact]
		public void FieldsStateKeyOpensTheStatusList()
		{
			SortieTests.DepartToTheField();
			// the left soft key (状態): the whole list is drawn, up to the soft keys after it
			KeyLater(KeyCode.F1);
			Expect(() => TopType() == SubForm.TYPE_FIGHTER_STATUS_LIST && Drawn("誰の状態を見ますか"));
			Assert.True(Drawn("戻る"), string.Join("\n", Frame.Last));
			FormManager.GetInstance().Pop(Top());
			FormManager.GetInstance().ChangeCurrentForm(App().frmGame_, false);
		}

		[Fact]
		public void TrialBoardsPersonStartsTheTasks()
		{
			TalkTo(game.room.RoomObject.TYPE_TRIAL);
			Expect(() => TopType() == SubForm.TYPE_TRIAL_LIST);
			Assert.NotNull(App().trialEvents_[0]);
		}

		// the lunch seller's arrival (event 754, guest 4) stocks the pumpkin shop: one material
		// (flag 16) or one seed (flag 8) of the shipped items, whichever the save's seed draws
		[Fact]
		public void GuestFourStocksThePumpkinShop()
		{
			for (int seed = 0; seed < 8; seed++)
			{
				App().save_.ints[66] = seed;
				App().SetGuestChara(4);
				Assert.NotEqual(0, App().shopGoods_.Size());
			}
		}

		// the guest's period starts at 6:00, 12:00 and 18:00, the night from 18:00 to 6:00 is one
		// period: its start is the 18:00 of the day before when the clock is before 6:00
		[Fact]
		public void TheGuestPeriodStartsAtSixNoonAndSixInTheEvening()
		{
			long offset = (long)App().save_.lngs[16];
			try
			{
				int[] today = App().GetCalendar(new int[8], main.AppData.GetTimeMillis());
				long day = App().GetCalendarTime(today[0], today[1], today[2]);
				long hour = 3600000L;
				int[][] starts = { new[] { 3, -6 }, new[] { 8, 6 }, new[] { 13, 12 }, new[] { 20, 18 }, new[] { 27, 18 } };
				foreach (int[] start in starts)
				{
					MoveClock(day + start[0] * hour + hour / 2 - main.AppData.GetTimeMillis());
					Assert.Equal(day + start[1] * hour, App().GetLastGuestCharaTime());
				}
			}
			finally
			{
				App().save_.lngs[16] = offset;
			}
		}

		// draw -12 (a random item) also hands out points (item 10): the roll covers all 110 of its
		// weights
		[Fact]
		public void TheRandomDrawTwelveHandsOutPoints()
		{
			main.Util.Randomize(12);
			bool points = false;
			for (int n = 0; n < 200 && !points; n++)
			{
				game.DataPack item = App().MakeRandomItem(-12, 1, -1, false, null);
				points = item != null && item.GetItemData(true) == App().itemData_[10];
			}
			Assert.True(points);
		}
	}
}
