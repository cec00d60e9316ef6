using System.Collections.Generic;
using data;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace main
{
	public partial class AppData
	{
		/// <summary>
		/// The master tables' folder in the resources: one NAME.txt a table, one row a line,
		/// the columns split by tabs in the order the data class's Load reads them.
		/// </summary>
		public const string MASTER_FOLDER = "data/";

		/// <summary>
		/// The rows of a master table, empty lines left out; a table that is not shipped has none.
		/// </summary>
		public static string[] LoadMasterRows(string name)
		{
			byte[] data = AssetReader.GetData(MASTER_FOLDER + name + ".txt");
			if (data == null)
			{
				return new string[0];
			}
			string text = StringUtil.GetString(data).Replace("\r\n", "\n").Replace('\r', '\n');
			return StringUtil.Split(text, "\n", false, true, false);
		}

		/// <summary>
		/// A master table read through its data class (make gets the row number and the row),
		/// laid out by id.
		/// </summary>
		private T[] LoadMasterTable<T>(string name, System.Func<int, string, T> make) where T : BaseData
		{
			string[] rows = LoadMasterRows(name);
			T[] list = new T[rows.Length];
			for (int i = 0; i < rows.Length; i++)
			{
				list[i] = make(i, rows[i]);
			}
			return this.AdjustDataList(list, 0);
		}

		/// <summary>
		/// Reads every master table once at boot, before NewData or LoadGame. The tables a later
		/// row refers to while it loads come first (parts categories before parts, items before
		/// creatures).
		/// </summary>
		public void LoadMasterData()
		{
			EventData.LoadStringTable(StringUtil.GetString(AssetReader.GetData(MASTER_FOLDER + "event_string.txt") ?? new byte[0]));
			this.eventData_ = LoadMasterTable("event", (i, s) => new EventData(s));
			this.characterSource_ = LoadMasterRows("character");
			this.attributeData_ = LoadMasterTable("attribute", (i, s) => new AttributeData(i, s));
			this.specialEffectData_ = LoadMasterTable("special_effect", (i, s) => new SpecialEffectData(s));
			this.effectData_ = LoadMasterTable("effect", (i, s) => new EffectData(s));
			this.skillData_ = LoadMasterTable("skill", (i, s) => new SkillData(s));
			this.jobData_ = LoadMasterTable("job", (i, s) => new JobData(i, s));
			this.itemData_ = LoadMasterTable("item", (i, s) => new ItemData(s));
			BuildItemTables();
			this.bulletData_ = LoadMasterTable("bullet", (i, s) => new BulletData(i, s));
			this.reinforceGroupData_ = LoadMasterTable("reinforce_group", (i, s) => new ReinforceGroupData(s));
			this.partsCategoryData_ = LoadMasterTable("parts_category", (i, s) => new PartsCategoryData(s));
			this.partsData_ = LoadMasterTable("parts", (i, s) => new PartsData(s));
			this.airplaneData_ = LoadMasterTable("airplane", (i, s) => new AirplaneData(s));
			this.creatureData_ = LoadMasterTable("creature", (i, s) => new CreatureData(i, s));
			this.stageData_ = LoadMasterTable("stage", (i, s) => new StageData(i, s));
			this.areaData_ = LoadMasterTable("area", (i, s) => new AreaData(s));
			this.townData_ = LoadMasterTable("town", (i, s) => new TownData(s));
			this.questData_ = LoadMasterTable("quest", (i, s) => new QuestData(s));
			this.mapEventData_ = LoadMasterTable("map_event", (i, s) => new MapEventData(s));
			this.randomEventData_ = LoadMasterTable("random_event", (i, s) => new RandomEventData(s));
			this.trainingData_ = LoadMasterTable("training", (i, s) => new TrainingData(i, s));
			this.technologyData_ = LoadMasterTable("technology", (i, s) => new TechnologyData(i, s));
			this.floorData_ = LoadMasterTable("floor", (i, s) => new FloorData(s));
			this.decorationData_ = LoadMasterTable("decoration", (i, s) => new DecorationData(s));
			this.teamRatingData_ = LoadMasterTable("team_rating", (i, s) => new TeamRatingData(i, s));
			this.residentTalkData_ = LoadMasterTable("resident_talk", (i, s) => new ResidentTalkData(s));
			this.photoBonusData_ = LoadMasterTable("photo_bonus", (i, s) => new PhotoBonusData(s));
			this.lotData_ = LoadMasterTable("lot", (i, s) => new LotData(s));
			this.wappenData_ = LoadMasterTable("wappen", (i, s) => new WappenData(s));
			this.emblemData_ = LoadMasterTable("emblem", (i, s) => new EmblemData(i, s));
			this.gameData_ = LoadMasterTable("game", (i, s) => new GameData(s));
			this.campaignData_ = LoadMasterTable("campaign", (i, s) => new CampaignData(s));
			this.trialData_ = LoadMasterTable("trial", (i, s) => new TrialData(s));
			// the manual's pages, one a row; the news by id (row): type, title, text
			this.manualTexts_ = LoadMasterRows("manual");
			string[] news = LoadMasterRows("news");
			this.newsTypes_ = new int[news.Length];
			this.newsTitles_ = new string[news.Length];
			this.newsTexts_ = new string[news.Length];
			for (int i = 0; i < news.Length; i++)
			{
				string[] cols = StringUtil.Split(news[i], "\t");
				this.newsTypes_[i] = java.lang.JInteger.ParseInt(cols[0]);
				this.newsTitles_[i] = cols[1];
				this.newsTexts_[i] = cols[2];
			}
			BuildDataTables();
		}

		/// <summary>
		/// A game.Item for each item and quality (qualities 0 to QUALITY_MAX for an item with
		/// qualities, else 0 alone): items_ in id order, itemIndexTable_[id][quality] its index
		/// there, itemTable_[id][quality] the item; and itemDataTable_ by category.
		/// </summary>
		private void BuildItemTables()
		{
			List<game.Item> items = new List<game.Item>();
			this.itemIndexTable_ = new int[this.itemData_.Length][];
			for (int i = 0; i < this.itemData_.Length; i++)
			{
				if (this.itemData_[i] != null)
				{
					this.itemIndexTable_[i] = new int[this.itemData_[i].IsQuality() ? ItemData.QUALITY_MAX + 1 : 1];
					for (int q = 0; q < this.itemIndexTable_[i].Length; q++)
					{
						this.itemIndexTable_[i][q] = items.Count;
						items.Add(null);
					}
				}
			}
			// Item.Init takes its index from itemIndexTable_, so the items are made after it is laid.
			this.items_ = items.ToArray();
			this.itemTable_ = new game.Item[this.itemData_.Length][];
			List<ItemData>[] categories = NewLists<ItemData>(ItemData.CATEGORY_END);
			for (int i = 0; i < this.itemData_.Length; i++)
			{
				if (this.itemData_[i] == null)
				{
					continue;
				}
				this.itemTable_[i] = new game.Item[this.itemIndexTable_[i].Length];
				for (int q = 0; q < this.itemTable_[i].Length; q++)
				{
					this.itemTable_[i][q] = new game.Item(this.itemData_[i], q);
					this.items_[this.itemIndexTable_[i][q]] = this.itemTable_[i][q];
				}
				categories[this.itemData_[i].category_].Add(this.itemData_[i]);
			}
			this.itemDataTable_ = ToArrays(categories);
		}

		/// <summary>
		/// Parts by category, areas by base landform, skills by priority and by aura group, and
		/// the tools (toolCafes_).
		/// </summary>
		private void BuildDataTables()
		{
			List<PartsData>[] parts = NewLists<PartsData>(this.partsCategoryData_.Length);
			foreach (PartsData p in this.partsData_)
			{
				if (p != null) parts[p.category_].Add(p);
			}
			this.partsDataTable_ = ToArrays(parts);
			List<AreaData>[] areas = NewLists<AreaData>(AreaData.LANDFORM_END);
			foreach (AreaData a in this.areaData_)
			{
				if (a != null) areas[a.baseLandform_].Add(a);
				// the one challenge area, whose stages MakeChallengeStage makes as they are reached
				if (a != null && a.IsChallenge()) this.challengeArea_ = a;
			}
			this.landformAreas_ = ToArrays(areas);
			List<SkillData> skills = new List<SkillData>();
			List<SkillData>[] auras = NewLists<SkillData>(SkillData.AURAGROUP_MAX);
			foreach (SkillData skill in this.skillData_)
			{
				if (skill == null) continue;
				skills.Add(skill);
				if (0 <= skill.auraGroup_ && skill.auraGroup_ < auras.Length) auras[skill.auraGroup_].Add(skill);
			}
			// by priority, equal priorities in id order
			skills.Sort((a, b) => a.priority_ != b.priority_ ? a.priority_.CompareTo(b.priority_) : a.id_.CompareTo(b.id_));
			this.sortedSkillData_ = skills.ToArray();
			this.auraSkillData_ = ToArrays(auras);
			this.toolCafes_ = this.itemDataTable_[ItemData.CATEGORY_ITEM];
		}

		private static List<T>[] NewLists<T>(int count)
		{
			List<T>[] lists = new List<T>[count];
			for (int i = 0; i < count; i++)
			{
				lists[i] = new List<T>();
			}
			return lists;
		}

		private static T[][] ToArrays<T>(List<T>[] lists)
		{
			T[][] arrays = new T[lists.Length][];
			for (int i = 0; i < lists.Length; i++)
			{
				arrays[i] = lists[i].ToArray();
			}
			return arrays;
		}

		/// <summary>
		/// Loads the common images and sprite sheets (record 1) and the residents' (record 2), the
		/// records RecordStoreResume reloads them from, and the name lists of the airplane, creature
		/// and stage images and of the shapes, which are loaded by these names when used.
		/// </summary>
		public void LoadCommonResources()
		{
			this.resCom_ = LoadRecordResource(1, 3);
			this.resResident_ = LoadRecordResource(2, 3);
			// The stage images in record 4, by the image numbers of the stage sheets (resStage_).
			this.stageImageFiles_ = LoadFileList(new JarInflater(RecordStore.ReadRecord(1, 4)), "img.inf");
			// The shapes (NAME.bin in record 5) by sheet number of resAirplane_ / resCreature_.
			this.airplaneShapeFiles_ = LoadFileList(new JarInflater(RecordStore.ReadRecord(1, 5)), "airplane.inf");
			this.creatureShapeFiles_ = LoadFileList(new JarInflater(RecordStore.ReadRecord(1, 5)), "creature.inf");
			this.airplaneShape_ = new game.ShapeData[this.airplaneShapeFiles_.Length];
			this.creatureShape_ = new game.ShapeData[this.creatureShapeFiles_.Length];
			// The airplane images: one line an image number, its colours' files split by tabs.
			string[] airplanes = LoadFileList(new JarInflater("airplane"), "img.inf");
			this.airplaneImageFiles_ = new string[airplanes.Length][];
			this.airplaneImages_ = new Image[airplanes.Length][];
			for (int i = 0; i < airplanes.Length; i++)
			{
				this.airplaneImageFiles_[i] = airplanes[i] != null ? StringUtil.Split(airplanes[i], "\t") : null;
				this.airplaneImages_[i] = new Image[AIRPLANE_COLOR_MAX];
			}
			this.creatureImageFiles_ = LoadFileList(new JarInflater("creature"), "img.inf");
			this.creatureImages_ = new Image[this.creatureImageFiles_.Length];
		}

		/// <summary>
		/// The colour slots of an airplane image (UpdateAirplaneImages marks 16 a model).
		/// </summary>
		public const int AIRPLANE_COLOR_MAX = 16;

		/// <summary>
		/// A resource record of store 1 loaded into a new manager; its images and sheets are listed
		/// in its img.inf and seb.inf.
		/// </summary>
		private static ResourceManager LoadRecordResource(int record, int mode)
		{
			ResourceManager res = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			res.Load(RecordStore.ReadRecord(1, record), mode);
			return res;
		}

		/// <summary>
		/// The lines of a list in an archive, one slot a line: "-" is no file (null), an empty line
		/// the slot's default file name (""). The archive is closed; no list gives no slots.
		/// </summary>
		public static string[] LoadFileList(JarInflater jar, string name)
		{
			try
			{
				string[] lines = StringUtil.LoadStringArray(jar, name);
				if (lines == null)
				{
					return new string[0];
				}
				for (int i = 0; i < lines.Length; i++)
				{
					if (lines[i] == "-")
					{
						lines[i] = null;
					}
				}
				return lines;
			}
			finally
			{
				jar.Close();
			}
		}
	}
}
