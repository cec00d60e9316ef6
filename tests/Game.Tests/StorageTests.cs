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
	}
}
