using System;
using System.IO;
using bririlin.unity.io;
using bririlin.unity.util;
using data;
using main;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// main.AppData: a new game saved and loaded back through its own save and load steps, and
	/// the rules of its helpers.
	/// </summary>
	[Collection("Engine")]
	public class AppDataTests
	{
		// The smallest tables a new game needs: floors 0, 1 and 4 (the starting hangar), the
		// campaign and quest that LoadGame looks at (103 and 106), everything else empty.
		private static AppData Setup()
		{
			AppData apdat = AppData.GetInstance();
			FloorData.apdat_ = apdat;
			QuestData.apdat_ = apdat;
			CampaignData.apdat_ = apdat;
			apdat.characterSource_ = new string[0];
			apdat.characters_ = new Character[0];
			apdat.eventData_ = new EventData[0];
			apdat.itemData_ = new ItemData[0];
			apdat.itemTable_ = new game.Item[0][];
			apdat.itemDataTable_ = new ItemData[16][];
			for (int i = 0; i < apdat.itemDataTable_.Length; i++) {
				apdat.itemDataTable_[i] = new ItemData[0];
			}
			apdat.items_ = new game.Item[0];
			apdat.jobData_ = new JobData[0];
			apdat.airplaneData_ = new AirplaneData[0];
			apdat.bulletData_ = new BulletData[0];
			apdat.partsCategoryData_ = new PartsCategoryData[0];
			apdat.partsData_ = new PartsData[0];
			apdat.areaData_ = new AreaData[0];
			apdat.stageData_ = new StageData[0];
			apdat.creatureData_ = new CreatureData[0];
			apdat.specialEffectData_ = new SpecialEffectData[0];
			apdat.effectData_ = new EffectData[0];
			apdat.attributeData_ = new AttributeData[0];
			apdat.skillData_ = new SkillData[0];
			apdat.mapEventData_ = new MapEventData[0];
			apdat.trainingData_ = new TrainingData[0];
			apdat.technologyData_ = new TechnologyData[0];
			apdat.townData_ = new TownData[0];
			apdat.decorationData_ = new DecorationData[0];
			apdat.teamRatingData_ = new TeamRatingData[0];
			apdat.residentTalkData_ = new ResidentTalkData[0];
			apdat.photoBonusData_ = new PhotoBonusData[0];
			apdat.lotData_ = new LotData[0];
			apdat.wappenData_ = new WappenData[0];
			apdat.gameData_ = new GameData[0];
			apdat.airplaneImages_ = new bririlin.unity.ui.Image[0][];
			apdat.updateAirplaneImageTable_ = null;
			apdat.fighters_.RemoveAllElements();
			apdat.floorData_ = new FloorData[5];
			foreach (int id in new int[] { 0, 1, 4 }) {
				apdat.floorData_[id] = new FloorData();
				apdat.floorData_[id].id_ = id;
				apdat.floorData_[id].data_ = new int[][] { new int[] { 0 } };
			}
			apdat.questData_ = new QuestData[107];
			apdat.questData_[106] = new QuestData();
			apdat.questData_[106].id_ = 106;
			apdat.questData_[106].levelDefine_ = new int[] { 0, 1 };
			apdat.questData_[106].prizeItems_ = new int[0];
			apdat.campaignData_ = new CampaignData[104];
			apdat.campaignData_[103] = new CampaignData();
			apdat.campaignData_[103].id_ = 103;
			apdat.campaignData_[103].begin_ = new int[] { 2020, 0, 1 };
			apdat.campaignData_[103].platforms_ = new int[] { 1, 1, 1 };
			return apdat;
		}

		[Fact]
		public void ClampKeepsValuesInRange()
		{
			Assert.Equal(3, AppData.Clamp(5, 0, 3));
			Assert.Equal(0, AppData.Clamp(-1, 0, 3));
			Assert.Equal(2, AppData.Clamp(2, 0, 3));
			Assert.Equal(5L, AppData.ClampMin(2L, 5L));
			Assert.Equal(7L, AppData.ClampMin(7L, 5L));
			Assert.Equal(1f, AppData.ClampMax(2.5f, 1f));
			Assert.Equal(-4, AppData.ClampMax(-4, 1));
		}

		[Fact]
		public void MoneyMedalsAndPointsNeverGoBelowZero()
		{
			string dir = Path.Combine(Path.GetTempPath(), "appdata-tests-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Application.persistentDataPath = dir;
			RecordStore.Setup();
			try {
				AppData apdat = Setup();
				apdat.save_ = null;
				apdat.NewData();
				apdat.AddMoney(500L, 2);
				Assert.True(apdat.CheckMoney(500L));
				Assert.False(apdat.CheckMoney(501L));
				apdat.SubMoney(800L, 3);
				Assert.Equal(0L, (long)apdat.save_.lngs[1]);
				Assert.Equal(500L, apdat.recordReports_[0][0][2]);
				Assert.Equal(800L, apdat.recordReports_[0][1][3]);
				apdat.AddMedal(7, 1);
				apdat.SubMedal(10, 4);
				Assert.Equal(0, apdat.GetMedal());
				apdat.AddPoint(30);
				apdat.SubPoint(12);
				Assert.Equal(18, (int)apdat.save_.ints[AppData.SAVEI_POINT]);
			} finally {
				if (Directory.Exists(dir)) {
					Directory.Delete(dir, true);
				}
			}
		}

		[Fact]
		public void IntegersInADataPackReadBackAsWritten()
		{
			java.io.ByteArrayOutputStream os = new java.io.ByteArrayOutputStream();
			int[] values = { -1, -10, -99, 23 };
			foreach (int value in values) {
				new game.DataPack(value).Serialize(os);
			}
			java.io.ByteArrayInputStream stream = new java.io.ByteArrayInputStream(os.ToByteArray());
			game.DataPack.BeginDeserialize();
			game.DataPack[] packs = new game.DataPack[values.Length];
			for (int i = 0; i < packs.Length; i++) {
				packs[i] = new game.DataPack();
				packs[i].Deserialize(stream);
			}
			game.DataPack.EndDeserialize();
			for (int i = 0; i < packs.Length; i++) {
				Assert.Equal(values[i], packs[i].GetInteger()?.IntValue());
			}
		}

		[Fact]
		public void NewGameIsSavedAndLoadedBack()
		{
			string dir = Path.Combine(Path.GetTempPath(), "appdata-tests-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Application.persistentDataPath = dir;
			RecordStore.Setup();
			// platform 2 has a patch of its own for item 485, which these tables do not hold
			int platform = bririlin.common.cfg.Config.APPLI_TYPE;
			bririlin.common.cfg.Config.APPLI_TYPE = 0;
			try {
				AppData apdat = Setup();
				apdat.save_ = null;
				apdat.NewData();
				apdat.currentSaveSlot_ = 1;
				apdat.AddMoney(12345L);
				apdat.AddMedal(7, 1);
				apdat.save_.lngs[0] = (SecureLong)AppData.FLAG_QUEST;
				apdat.strTable_.AddElement("港");
				apdat.AddMercenaryLog(11, 2, 3);
				apdat.SaveGame(false, true);
				Assert.NotNull(RecordStore.ReadRecord(0, 2));

				// the game goes on, then the save is loaded back
				apdat.SubMoney(345L);
				apdat.strTable_.RemoveAllElements();
				apdat.mercenaryLog_.RemoveAllElements();
				apdat.LoadGame(1);

				Assert.Equal(12345L, (long)apdat.save_.lngs[1]);
				Assert.Equal(7, apdat.GetMedal());
				Assert.True(apdat.Check(AppData.FLAG_QUEST));
				Assert.Equal(1, apdat.strTable_.Size());
				Assert.Equal("港", (string)apdat.strTable_.ElementAt(0));
				Assert.NotNull(apdat.GetMercenaryLog(11, 2, 3));
				Assert.Equal(AppData.SAVE_VERSION, (int)apdat.save_.ints[12]);
				// the slot loaded is remembered in the system save
				Assert.Equal(1, (int)apdat.sysSave_.ints[10]);
			} finally {
				bririlin.common.cfg.Config.APPLI_TYPE = platform;
				if (Directory.Exists(dir)) {
					Directory.Delete(dir, true);
				}
			}
		}

		// a new game with campaign 103 running from 2020 for a hundred years (its result checked
		// each day), with the given scripts for its first and later successes and failures
		private static CampaignData RunningCampaign(AppData apdat, string scripts)
		{
			apdat.campaignData_[103] = new CampaignData("103\t記念キャンペーン\t2020,1,1,-1\t36500\t0\t\t0\t\t" + scripts + "\t1,1,1\t0");
			apdat.save_ = null;
			apdat.NewData();
			CampaignData campaign = apdat.campaignData_[103];
			campaign.Update();
			Assert.Equal(CampaignData.STATE_FOUND, campaign.state_);
			return campaign;
		}

		[Fact]
		public void ACampaignsFirstSuccessRunsItsFirstScript()
		{
			string dir = Path.Combine(Path.GetTempPath(), "appdata-tests-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Application.persistentDataPath = dir;
			RecordStore.Setup();
			try {
				AppData apdat = Setup();
				// the first success gives 100円, each later one 1円
				CampaignData campaign = RunningCampaign(apdat, "0,100\t0,1\t\t");
				campaign.Success();
				Assert.Equal(100L, (long)apdat.save_.lngs[1]);
				campaign.Success();
				Assert.Equal(101L, (long)apdat.save_.lngs[1]);
			} finally {
				if (Directory.Exists(dir)) {
					Directory.Delete(dir, true);
				}
			}
		}

		[Fact]
		public void ACampaignsFirstFailureRunsItsFirstScript()
		{
			string dir = Path.Combine(Path.GetTempPath(), "appdata-tests-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Application.persistentDataPath = dir;
			RecordStore.Setup();
			try {
				AppData apdat = Setup();
				// the first failure gives 100円, each later one 1円
				CampaignData campaign = RunningCampaign(apdat, "\t\t0,100\t0,1");
				campaign.Failure();
				Assert.Equal(100L, (long)apdat.save_.lngs[1]);
				campaign.Failure();
				Assert.Equal(101L, (long)apdat.save_.lngs[1]);
			} finally {
				if (Directory.Exists(dir)) {
					Directory.Delete(dir, true);
				}
			}
		}

		[Fact]
		public void ADropSetOfTwoPartsAddsTwoPartsOfTheirOwn()
		{
			string dir = Path.Combine(Path.GetTempPath(), "appdata-tests-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Application.persistentDataPath = dir;
			RecordStore.Setup();
			try {
				AppData apdat = AppData.GetInstance();
				apdat.LoadMasterData();
				apdat.save_ = null;
				apdat.NewData();
				int count = apdat.parts_.Size();
				// the drop-set script (27) with a 軽装甲 and a count of two
				int pack = apdat.PackElements(new game.DataPack(new game.Parts(apdat.partsData_[1])));
				apdat.ExecuteScript(new int[] { 27, pack, 2 }, false, null, null, null);
				Assert.Equal(count + 2, apdat.parts_.Size());
				game.Parts first = (game.Parts)apdat.parts_.ElementAt(count);
				game.Parts second = (game.Parts)apdat.parts_.ElementAt(count + 1);
				Assert.Equal(1, first.modelId_);
				Assert.Equal(1, second.modelId_);
				// one of them raised leaves the other as it was
				first.level_ = 5;
				Assert.Equal(1, second.level_);
			} finally {
				if (Directory.Exists(dir)) {
					Directory.Delete(dir, true);
				}
			}
		}
	}
}
