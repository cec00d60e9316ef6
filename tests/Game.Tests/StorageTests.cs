using System;
using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// The storage floor (model 4, floor.txt row 4) by play from a new game through Main: what a
	/// new game holds fits in it; bought beyond it, the pub tells of it (event 278) and six hours
	/// later, across a save and 続きから, only what is over is collected.
	/// </summary>
	[Collection("Engine")]
	public class StorageTests
	{
		private const int REPAIR_KIT = 1;
		private const long HOUR = 3600 * 1000L;

		[Fact]
		public void WhatIsOverTheStorageIsCollectedSixHoursOn()
		{
			InNewGame("storage", program =>
			{
				// a new game's three 修理キット fit the storage; seven hours on they are still held
				PlayUntil(Idle);
				MoveClock(7 * HOUR);
				TapObject(o => o.type_ == game.room.RoomObject.TYPE_SHOP && o.GetChara().id_ == 26);
				Expect(() => TopType() == form.SubForm.TYPE_TOOL_SHOP && Shows(" 3/20個"));
				Assert.Equal(3L, App().GetStockItem(REPAIR_KIT));

				// 修理キット picked, then bought 18 times: 21 held, one over
				TapLater(100, 104);
				for (int i = 0; i < 18; i++)
				{
					TapLater(100, 104);
				}
				Expect(() => Shows(" 21/20個"));

				// back in the pub the receptionist tells of it (event 278)
				TapLater(180, 265);
				Expect(() => Shows("倉庫がいっぱいです"));
				ReadTalks();
				Assert.Equal(1, (int)App().save_.ints[69]);

				// four hours on, saved (ｼｽﾃﾑ, セーブ); the program again, 続きから; two more hours
				MoveClock(4 * HOUR);
				Menu();
				TapLater(38, 134);
				TapLater(100, 133);
				Expect(() => Shows("ゲームセーブ完了"));
				program.Restart();
				Expect(() => Shows("続きから"));
				TapLater(50, 25);
				Expect(() => InMain() && App().frmGame_.state_ == form.GameForm.STATE_OPEN);
				PlayOn(() => Idle() && App().frmGame_.state_ == form.GameForm.STATE_PUB);
				Assert.Equal(21L, App().GetStockItem(REPAIR_KIT));
				MoveClock(2 * HOUR);

				// the one over is collected, the storage's twenty are kept
				Expect(() => Shows("倉庫外の持ち物が回収されました…"));
				Assert.Equal(20L, App().GetStockItem(REPAIR_KIT));
				Assert.Equal(0, (int)App().save_.ints[69]);
			});
		}

		// the floor editor's free room at x: the tree's page (LEFT from the first page: the trees
		// come last), 次へ, 決定, はい: built for 1,000円 in an hour
		private static void BuildTree(float x, int lefts, int model, string name)
		{
			long money = (long)App().save_.lngs[1];
			TapLater(x, 182);
			Expect(() => TopType() == form.SubForm.TYPE_CREATE_FLOOR_SELECT);
			for (int i = 0; i < lefts; i++)
			{
				KeyLater(UnityEngine.KeyCode.LeftArrow);
			}
			Expect(() => Shows(" " + name) && Shows(" 1,000円"));
			TapLater(109, 208);
			Expect(() => TopType() == form.SubForm.TYPE_BUILD_CONFIRM);
			TapLater(109, 185);
			TapLater(80, 176);
			Expect(() => App().hangar_.GetFloorNum(model) == 1 && TopType() == form.SubForm.TYPE_FLOOR_EDIT && ((form.SubForm)Top()).mode_ == 0);
			Assert.Equal(money - 1000, (long)App().save_.lngs[1]);
		}

		[Fact]
		public void TheTreesBuiltInTheFloorEditorBearMoneyAndPointsTenHoursOn()
		{
			InNewGame("trees", () =>
			{
				// a new game; a T-1; 草原1 cleared; the guild's welcome (740) seats the floor editor
				GuildComes();
				TapGuest();
				PlayOn(() => App().CheckAlreadyEvent(740) && Idle());
				TapGuest();
				Expect(() => TopType() == form.SubForm.TYPE_FLOOR_EDIT);

				// the two free rooms: お金の木 and ﾎﾟｲﾝﾄの木
				BuildTree(66, 2, 6, "お金の木");
				BuildTree(151, 1, 7, "ﾎﾟｲﾝﾄの木");
				TapLater(180, 265);
				PlayOn(Idle);

				// an hour on their builds are done (建築完了): the trees grow from then; ten hours on
				// the fruit is ripe (event 393)
				MoveClock(HOUR);
				Expect(() => Shows("完成しました!!"));
				PlayOn(Idle);
				MoveClock(10 * HOUR);
				bool told = false;
				PlayOn(() => (told |= Shows("お金の木に実がなりました")) && Idle());

				// the menu's harvest panel, the お金の木's cell: ripe (growth 2), 1000 and 100 a rank
				// above the first, in fifties
				int rank = (int)App().save_.ints[24];
				long money = (long)App().save_.lngs[1];
				Menu();
				TapLater(220, 149);
				Expect(() => (long)App().save_.lngs[1] == money + (1000 + (rank - 1) * 100) / 50 * 50);

				// the ﾎﾟｲﾝﾄの木's cell: ripe, 3 and one a rank above the first (up to rank 4)
				int points = (int)App().save_.ints[main.AppData.SAVEI_POINT];
				TapLater(220, 181);
				Expect(() => (int)App().save_.ints[main.AppData.SAVEI_POINT] == points + 3 + (rank - 1));

				// 戻る closes the menu, its harvest panel with it
				TapLater(180, 265);
				Expect(Idle);
				Assert.False(Shows("エラーが発生しました"));
			});
		}
	}
}
