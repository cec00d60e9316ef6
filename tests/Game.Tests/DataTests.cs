using System.Collections.Generic;

using bririlin.unity.io;
using bririlin.unity.util;
using main;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The shipped master tables and resource records, read through the game's own loaders.
	/// </summary>
	[Collection("Engine")]
	public class DataTests
	{
		[Fact]
		public void EveryMasterTableLoadsFromTheShippedFiles()
		{
			AppData appData = AppData.GetInstance();
			appData.LoadMasterData();

			Dictionary<string, System.Array> tables = new Dictionary<string, System.Array> {
				{ "character", appData.characterSource_ }, { "event", appData.eventData_ },
				{ "attribute", appData.attributeData_ }, { "special_effect", appData.specialEffectData_ },
				{ "effect", appData.effectData_ }, { "skill", appData.skillData_ }, { "job", appData.jobData_ },
				{ "item", appData.itemData_ }, { "bullet", appData.bulletData_ },
				{ "reinforce_group", appData.reinforceGroupData_ }, { "parts_category", appData.partsCategoryData_ },
				{ "parts", appData.partsData_ }, { "airplane", appData.airplaneData_ },
				{ "creature", appData.creatureData_ }, { "stage", appData.stageData_ }, { "area", appData.areaData_ },
				{ "town", appData.townData_ }, { "quest", appData.questData_ }, { "map_event", appData.mapEventData_ },
				{ "random_event", appData.randomEventData_ }, { "training", appData.trainingData_ },
				{ "technology", appData.technologyData_ }, { "floor", appData.floorData_ },
				{ "decoration", appData.decorationData_ }, { "team_rating", appData.teamRatingData_ },
				{ "resident_talk", appData.residentTalkData_ }, { "photo_bonus", appData.photoBonusData_ },
				{ "lot", appData.lotData_ }, { "wappen", appData.wappenData_ }, { "emblem", appData.emblemData_ },
				{ "game", appData.gameData_ }, { "campaign", appData.campaignData_ }, { "trial", appData.trialData_ },
			};
			foreach (KeyValuePair<string, System.Array> table in tables) {
				Assert.True(table.Value != null && table.Value.Length > 0, table.Key + " has no rows");
			}

			// Tables are laid out by id: item 450 sits at index 450, the slots between stay empty.
			Assert.Equal(450, appData.itemData_[450].id_);
			Assert.Null(appData.itemData_[449]);
			// Ids from the row number: the fourth stage is id 3, in area 1.
			Assert.Equal(3, appData.stageData_[3].id_);
			Assert.Equal(1, appData.stageData_[3].area_);
			// Each item and quality has a game.Item at its index, and the items are grouped by category.
			Assert.Same(appData.itemTable_[450][0], appData.items_[appData.GetItemIndex(450, 0)]);
			Assert.Same(appData.itemData_[450], appData.itemTable_[450][0].GetData());
			Assert.Contains(appData.itemData_[2], appData.itemDataTable_[data.ItemData.CATEGORY_MATERIAL]);
			Assert.Same(appData.partsData_[1], appData.partsDataTable_[1][0]);
			// A plane's spec of -1 is filled in by its Load: strength 100.
			Assert.Equal(100, appData.airplaneData_[0].speck_[data.AirplaneData.SPECK_STRENGTH]);
		}

		[Fact]
		public void ResourceRecordsHoldTheEntriesTheCodeOpens()
		{
			JarInflater text = new JarInflater(RecordStore.ReadRecord(1, 0));
			Assert.True(text.Exist("text.txt"));
			Assert.True(text.Exist("softkey.txt"));
			text.Close();

			// Listed art that is a placeholder still gives an image in every slot.
			AppData appData = AppData.GetInstance();
			appData.LoadCommonResources();
			Assert.Equal(256, appData.resCom_.img.Length);
			Assert.NotNull(appData.resCom_.img[255]);
			Assert.NotNull(appData.resCom_.seb[0]);
			Assert.Equal(1, appData.resCom_.seb[0].GetMaxFrame());

			// A record the code never opens is not there.
			Assert.Null(RecordStore.ReadRecord(1, 99));
		}

		[Fact]
		public void NameListsKeepTheirSlotsAndTheShapesLoadByThem()
		{
			AppData appData = AppData.GetInstance();
			// the sheets a shape is fitted to (resAirplane_), then the name lists
			appData.LoadResources();
			appData.LoadCommonResources();
			// "-" leaves a slot without a file; airplane image 100 names a file for each colour.
			Assert.Null(appData.airplaneImageFiles_[99]);
			Assert.Equal(AppData.AIRPLANE_COLOR_MAX, appData.airplaneImageFiles_[100].Length);
			Assert.Equal(appData.airplaneImageFiles_.Length, appData.airplaneImages_.Length);
			Assert.Null(appData.creatureShapeFiles_[0]);
			Assert.Equal(appData.creatureShapeFiles_.Length, appData.creatureShape_.Length);
			// A shape is read from record 5 by its listed name, only when asked for.
			appData.airplaneShape_[100] = null;
			appData.LoadShapeData(new int[] { 100 }, null);
			Assert.NotNull(appData.airplaneShape_[100]);
			Assert.Null(appData.airplaneShape_[101]);
		}
	}
}
