using UnityEngine;
using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// The 研究所's work by play from a new game through Main (the floors as FloorChainTests builds
	/// them), its end reached by the clock's offset that GetTimeMillis adds (save_.lngs[16]), from
	/// the next day's morning so that no day change comes in between (the move made first): a
	/// technology's research raises its level (event 205, script 26); an analysed item (謎の部品,
	/// a material) stays used up after a save and 続きから. A task cancelled or stopped before its
	/// Start gives back nothing, as nothing was taken.
	/// </summary>
	[Collection("Engine")]
	public class LaboratoryTests
	{
		[Fact]
		public void ATechnologysResearchEndsWithItsLevelRaised()
		{
			InNewGame("lab-technology", () =>
			{
				NextMorning();
				FloorChainTests.LaboratoryBuilt();

				// ﾃｸﾉﾛｼﾞｰ, 機体技術 (iron x1, 草原1's first prize): 3HOURS, 作業スタート, はい
				FloorChainTests.Action(178);
				Expect(() => TopType() == form.SubForm.TYPE_LVUP_TECHNOLOGY_LIST && Shows(" 機体技術"));
				TapLater(100, 82);
				Expect(() => TopType() == form.SubForm.TYPE_LVUP_TECHNOLOGY_CONFIRM && Shows(" 3HOURS"));
				TapLater(110, 204);
				Expect(() => Shows("作業を開始します"));
				TapLater(80, 176);
				Expect(() => Idle() && App().hangar_.GetIdleFloor(3) == null);
				Assert.Equal(0L, App().itemData_[2].GetStock());

				// three hours later the research ends: 研究完了, its level up
				MoveClock(3 * 3600 * 1000L);
				Expect(() => TopType() == form.SubForm.TYPE_TECHNOLOGY_LVUP && Shows("機体技術のレベルが"));
				Assert.Equal(1, App().technologyData_[0].level_);
				PlayOn(Idle);

				// the list asks level 1's cost (iron x2)
				FloorChainTests.Action(178);
				Expect(() => TopType() == form.SubForm.TYPE_LVUP_TECHNOLOGY_LIST && Shows(" x2"));
			});
		}

		[Fact]
		public void AnAnalysedItemStaysUsedUpAfterContinue()
		{
			InNewGame("lab-analysis", program =>
			{
				NextMorning();
				FloorChainTests.LaboratoryBuilt();

				// ｱｲﾃﾑ解析: 謎の部品 into the first slot, スタート (100円), 15MINUTE, 作業スタート, はい
				FloorChainTests.Action(156);
				Expect(() => TopType() == form.SubForm.TYPE_ANALYZE);
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_ANALYZE_ITEM && Shows(" 謎の部品"));
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_ANALYZE && Shows(" 100円"));
				TapLater(170, 208);
				Expect(() => TopType() == form.SubForm.TYPE_ANALYZE_CONFIRM && Shows(" 15MINUTE"));
				TapLater(110, 204);
				Expect(() => Shows("作業を開始します"));
				long money = (long)App().save_.lngs[1];
				long iron = App().itemData_[2].GetStock();
				TapLater(80, 176);
				Expect(Idle);
				Assert.Equal(money - 100, (long)App().save_.lngs[1]);

				// fifteen minutes later the result: iron for it; 謎の部品 is used up
				MoveClock(15 * 60 * 1000L);
				Expect(() => TopType() == form.SubForm.TYPE_ANALYZE_FINISH && Shows("get!!"));
				PlayOn(() => App().itemData_[2].GetStock() == iron + 1 && Idle());
				Assert.Equal(0L, App().itemData_[21].GetStock());

				// saved (ｼｽﾃﾑ, セーブ); the program again, the title's 続きから; the pub opens (the
				// day's news, shown once a day, is read)
				Menu();
				TapLater(38, 178);
				TapLater(100, 164);
				Expect(() => Shows("ゲームセーブ完了"));
				program.Restart();
				Expect(() => Shows("続きから"));
				TapLater(50, 25);
				Expect(() => InMain() && App().frmGame_.state_ == form.GameForm.STATE_OPEN);
				PlayOn(() => Idle() && App().frmGame_.state_ == form.GameForm.STATE_PUB);

				// nothing is left to analyse
				Assert.Equal(0L, App().itemData_[21].GetStock());
				Assert.Equal(iron + 1, App().itemData_[2].GetStock());
				FloorChainTests.Action(156);
				Expect(() => Shows("解析可能なｱｲﾃﾑがありません"));
			});
		}

		[Fact]
		public void ATaskEndedBeforeItStartsGivesBackNothing()
		{
			main.AppData appData = main.AppData.GetInstance();
			appData.LoadMasterData();
			appData.save_ = new bririlin.unity.util.SecureProperty(null, new int[main.AppData.SAVEI_NUM],
				new long[main.AppData.SAVEL_NUM], new string[main.AppData.SAVES_NUM], new byte[main.AppData.SAVEB_NUM][]);
			appData.updateStoreEnable_ = false;
			long iron = appData.GetStockItem(2);
			game.room.LaboTask task = new game.room.LaboTask();

			// a technology's research (its cost, iron x1, is taken at Start), cancelled first
			task.Init(game.room.LaboTask.TYPE_TECHNOLOGY, new game.DataPack(appData.technologyData_[0]));
			task.Cancel();
			Assert.Equal(iron, appData.GetStockItem(2));

			// a reinforcement with iron as its material (taken from stock at Start), stopped first
			task.Init(game.room.LaboTask.TYPE_PARTS_REINFORCE, new game.DataPack(new game.Parts(appData.partsData_[1])));
			task.AddWorkTask(new game.DataPack(appData.GetItem(2, 0)), 0, 0);
			task.Stop();
			Assert.Equal(iron, appData.GetStockItem(2));
		}
	}
}
