using data;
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
		}
	}
}
