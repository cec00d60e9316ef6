using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// Material grades and the improvement items' reuse by play from a new game through Main: quest
	/// 106 handed in turns parts improving on (1<<10), and event 752 with it turns on grades
	/// (1<<15) and the reuse choice (1<<26) and hands over a 鉄材+1, whose grade gives 合成 more
	/// experience; the custom shop's 軽装甲 (one improving slot) fitted to the T-1 takes a
	/// 強化鋼材 for the AP its 効果 shows, which the plane gains when the work is done; taken off
	/// again the item is reused for its points and comes back when that work is done.
	/// </summary>
	[Collection("Engine")]
	public class GradeTests
	{
		// from a new game: the T-1, 草原1 cleared (its iron), the guild (750), the quests
		private static void QuestsHandedIn()
		{
			GuildComes();
			HandInQuests();
		}

		// quest 0 (the iron) and quest 106 handed in on the board, then event 752's gift
		private static void HandInQuests()
		{
			RandomQuestTests.OpenBoard();
			RandomQuestTests.TapText(t => t == "鉄材集め");
			TapLater(110, 210);
			RandomQuestTests.Enter(() => Idle() && App().questData_[106].state_ == data.QuestData.STATE_POST);
			RandomQuestTests.OpenBoard();
			RandomQuestTests.TapText(t => t == "研究所の依頼");
			TapLater(110, 210);
			// 752: the custom shop opens, grades and the reuse choice with it, and a 鉄材+1
			RandomQuestTests.Enter(() => Shows("鉄材+1"));
		}

		// メニュー, 行動, ﾊﾟｰﾂ改良, the row of the 軽装甲 (under the T-1's): its improving (SubForm 39)
		private static void ImproveTheFittedArmour()
		{
			Menu();
			TapLater(38, 134);
			TapLater(100, 156);
			Expect(() => TopType() == 37 && Shows(" 軽装甲"));
			RandomQuestTests.TapText(t => t == "軽装甲");
			Expect(() => TopType() == 39);
		}

		// the improving's last row (スタートする), then the work started
		private static void StartImproving()
		{
			KeyLater(KeyCode.UpArrow);
			KeyLater(KeyCode.Return);
			Expect(() => TopType() == form.SubForm.TYPE_REINFORCE_CONFIRM);
			StartWork();
		}

		// the 工房's confirmation: 作業スタート, はい
		private static void StartWork()
		{
			TapLater(110, 204);
			Expect(() => Shows("作業を開始します"));
			TapLater(80, 176);
			Expect(Idle);
		}

		// the texts drawn on the line of the label 効果 (the label first), null if none
		private static string[] EffectRow()
		{
			string[][] texts = Frame.Last.Where(l => l.StartsWith("text ")).Select(l => l.Split(' ', 3)).ToArray();
			string[] label = texts.FirstOrDefault(t => t[2] == "効果");
			return label == null ? null : texts.Where(t => t[1].Split(',')[1] == label[1].Split(',')[1]).Select(t => t[2]).ToArray();
		}

		[Fact]
		public void AGradedMaterialGivesComposeMoreExperience()
		{
			InNewGame("grade", () =>
			{
				QuestsHandedIn();
				Assert.True(App().Check(1L << 15));
				RandomQuestTests.Enter(Idle);
				Assert.Equal(1L, App().GetStockItem(2, 1));

				// 飛行機, the T-1, 強化する: the 鉄材+1 gives 20 + (1 + 1)^2 x 3, in fives (鉄材 alone 20)
				Menu();
				TapLater(38, 67);
				TapLater(61, 95);
				TapLater(145, 226);
				Expect(() => TopType() == form.SubForm.TYPE_COMPOSE_MATERIAL && Shows(" 鉄材+1"));
				TapLater(60, 103);
				Expect(() => Shows(" 1/1") && Shows(" 経験値 +30  Lv1→2"));
				TapLater(120, 233);
				Expect(() => Shows("合成を開始します"));
				TapLater(86, 171);
				// 30 takes the T-1 to Lv2 (a great success doubles it)
				Expect(() => TopType() == form.SubForm.TYPE_COMPOSE_EXECUTE && Shows("アップしました!!"));
				Assert.Equal(0L, App().GetStockItem(2));
				Assert.True(((game.Airplane)App().airplanes_.ElementAt(0)).level_ >= 2);
			});
		}

		[Fact]
		public void AnImprovementRaisesThePlanesFiguresAndTheItemTakenOffIsReused()
		{
			InNewGame("reuse", () =>
			{
				// the T-1, 草原1, 草原2 (two 強化鋼材), the team registered; the guild's welcome (740)
				RegisterTeam();
				TapGuest();
				PlayOn(() => App().CheckAlreadyEvent(740) && Idle());

				// the floor editor: a 工房, built at once with the guild's medal (702 follows)
				TapGuest();
				Expect(() => TopType() == form.SubForm.TYPE_FLOOR_EDIT);
				TapLater(66, 182);
				Expect(() => TopType() == form.SubForm.TYPE_CREATE_FLOOR_SELECT);
				KeyLater(KeyCode.RightArrow);
				Expect(() => Shows(" 工房"));
				TapLater(109, 208);
				Expect(() => TopType() == form.SubForm.TYPE_BUILD_CONFIRM);
				KeyLater(KeyCode.RightArrow);
				TapLater(109, 185);
				TapLater(80, 176);
				Expect(() => App().hangar_.GetFloorNum(2, true) == 1 && TopType() == form.SubForm.TYPE_FLOOR_EDIT && ((form.SubForm)Top()).mode_ == 0);
				TapUntil(180, 265, Idle);
				PlayOn(() => App().CheckAlreadyEvent(702) && Idle());

				// quests 0 and 106 handed in: parts improving, then 752 (the reuse choice)
				HandInQuests();
				RandomQuestTests.Enter(Idle);

				// the custom shop's 軽装甲 (one improving slot) bought
				TapObject(o => o.type_ == game.room.RoomObject.TYPE_SHOP && o.GetChara().id_ == 25);
				Expect(() => Shows("カスタムショップ") && Shows(" 軽装甲"));
				TapLater(100, 106);
				KeyLater(KeyCode.Return);
				Expect(() => App().parts_.Size() == 1);
				TapUntil(180, 265, Idle);

				// 飛行機, the T-1, its 装備 tab, 機体のｶｽﾀﾑ: the 軽装甲 into its first slot, an hour's work
				Menu();
				TapLater(38, 67);
				TapLater(61, 95);
				Expect(() => TopType() == form.SubForm.TYPE_AIRPLANE_INFO);
				KeyLater(KeyCode.DownArrow);
				Expect(() => Shows("機体のｶｽﾀﾑ"));
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_IMPROVE_PLANE);
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_EQUIP_PARTS && Shows(" 軽装甲"));
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_IMPROVE_PLANE);
				KeyLater(KeyCode.UpArrow);
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_IMPROVE_CONFIRM);
				StartWork();
				MoveClock(3600 * 1000L);
				Expect(() => Shows("機体のｶｽﾀﾏｲｽﾞが完了しました"));
				PlayOn(Idle);
				game.Airplane t1 = (game.Airplane)App().airplanes_.ElementAt(0);
				Assert.Equal("軽装甲", t1.parts_[0][0].GetName());

				// ﾊﾟｰﾂ改良: a 強化鋼材 for its slot offers AP +n; an hour's work, the T-1's AP is up by n
				ImproveTheFittedArmour();
				KeyLater(KeyCode.Return);
				string[] effect = null;
				Expect(() => TopType() == 38 && Shows(" 強化鋼材") && (effect = EffectRow()) != null);
				Assert.Equal("AP", effect[1]);
				int n = int.Parse(effect[2]);
				Assert.True(n > 0, string.Join(" ", effect));
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == 39);
				int ap = t1.GetSpeck(0);
				StartImproving();
				Assert.Equal(1L, App().GetStockItem(330));
				MoveClock(3600 * 1000L);
				Expect(() => Shows("ﾊﾟｰﾂ改良が完了しました"));
				PlayOn(Idle);
				Assert.Equal(ap + n, t1.GetSpeck(0));

				// again: its slot taken off, 使って再利用 for its points; the work done, it is back
				ImproveTheFittedArmour();
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == 40 && Shows(" 削除する") && Shows(" 使って再利用"));
				int points = (int)App().save_.ints[15];
				int cost = ((form.SubForm)Top()).item_.GetRecycleCost();
				KeyLater(KeyCode.DownArrow);
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == 39 && Shows("予定：ｱｲﾃﾑの再利用"));
				Assert.Equal(points - cost, (int)App().save_.ints[15]);
				StartImproving();
				MoveClock(3600 * 1000L);
				Expect(() => Shows("ｱｲﾃﾑを取り外しました"));
				Assert.Equal(2L, App().GetStockItem(330));
			});
		}

		// the shipped tables with an empty save of the current version
		private static main.AppData LoadedTables()
		{
			main.AppData appData = main.AppData.GetInstance();
			appData.LoadMasterData();
			appData.save_ = new bririlin.unity.util.SecureProperty(null, new int[main.AppData.SAVEI_NUM],
				new long[main.AppData.SAVEL_NUM], new string[main.AppData.SAVES_NUM], new byte[main.AppData.SAVEB_NUM][]);
			appData.save_.ints[12] = (bririlin.unity.util.SecureInt)main.AppData.SAVE_VERSION;
			return appData;
		}

		[Fact]
		public void AMaterialsFoundPairingIsSavedAndReadBack()
		{
			main.AppData appData = LoadedTables();
			data.ItemData steel = appData.itemData_[330];
			steel.NewGame();
			// 強化鋼材's pairing with 謎の部品 marked found, not the one with 鉄材
			steel.SetFindCombination(21, true);
			Assert.True(steel.IsFindCombination(21));
			Assert.False(steel.IsFindCombination(2));

			// saved, a new game, then read back
			java.io.ByteArrayOutputStream os = new java.io.ByteArrayOutputStream();
			steel.Serialize(os);
			steel.NewGame();
			Assert.False(steel.IsFindCombination(21));
			steel.Deserialize(new java.io.ByteArrayInputStream(os.ToByteArray()));
			Assert.True(steel.IsFindCombination(21));
			Assert.False(steel.IsFindCombination(2));
		}

		[Fact]
		public void BothImprovingSlotsOfTheMediumArmourTakeAReinforcedSteel()
		{
			main.AppData appData = LoadedTables();
			appData.itemData_[330].NewGame();
			// 中装甲 has two improving slots; a 強化鋼材 in the first, then one in the second
			game.Parts armour = new game.Parts(appData.partsData_[3]);
			// its AP (figure 2) with none, then with one
			int ap = armour.GetSpeck(2);
			armour.SetReinforceSlot(0, appData.itemData_[330], 0);
			int one = armour.GetSpeck(2);
			Assert.True(one > ap);
			armour.SetReinforceSlot(1, appData.itemData_[330], 0);
			// no pairing between them: the second slot's AP entry is its own, added to the first's
			Assert.Equal(0, armour.reinforceSlot_[0].bonus_);
			Assert.Equal(0, armour.reinforceSlot_[1].bonus_);
			Assert.Equal(2, armour.reinforceSlot_[1].specks_[0][0]);
			Assert.Equal(one + armour.reinforceSlot_[1].specks_[0][1], armour.GetSpeck(2));
		}

		[Fact]
		public void AMultiplyingSpecialEffectScalesAPartsFigure()
		{
			main.AppData appData = LoadedTables();
			data.SpecialEffectData[] effects = appData.specialEffectData_;
			data.PartsData armourData = appData.partsData_[3];
			try {
				// special effect 2 raises a part's AP (figure 2); 中装甲 (AP 50) made with it at
				// +20 %, multiplying (its base effect column 2,20,1)
				appData.specialEffectData_ = new data.SpecialEffectData[] { effects[0], effects[1],
					new data.SpecialEffectData("2\t強化\t0\t0\t\t\t\t-1\t-1\t2\t\t0") };
				string[] columns = main.AppData.LoadMasterRows("parts")[3].Split('\t');
				Assert.Equal("中装甲", columns[1]);
				columns[columns.Length - 10] = "2,20,1";
				appData.partsData_[3] = new data.PartsData(string.Join("\t", columns));
				game.Parts armour = new game.Parts(appData.partsData_[3]);
				Assert.Equal(60, armour.GetSpeck(2));
			} finally {
				appData.specialEffectData_ = effects;
				appData.partsData_[3] = armourData;
			}
		}
	}
}
