using System.Collections.Generic;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using game;
using game.field;
using game.room;
using java.lang;
using java.util;

namespace main
{
	/// <summary>
	/// Fields, constants and tables of AppData used across its parts.
	/// </summary>
	public partial class AppData : SaveRecorder
	{
		//================================
		// Instance

		private static AppData instance_;

		//================================
		// Save slots (save_.ints / save_.lngs). The literal indexes the code uses run from 0 to
		// 166, so the named slots start at 167.

		public const int SAVEI_SERIAL = 167;				// next airplane serial id
		public const int SAVEI_LASTUSE_CARD_TYPE = 168;		// card log, newest first
		public const int SAVEI_LASTUSE_CARD_VALUE = 169;
		public const int SAVEI_LASTUSE_CARD_TYPE2 = 170;
		public const int SAVEI_LASTUSE_CARD_VALUE2 = 171;
		public const int SAVEI_LASTUSE_CARD_TYPE3 = 172;
		public const int SAVEI_LASTUSE_CARD_VALUE3 = 173;
		public const int SAVEI_POINT = 15;					// mile points, as Item.GetStock reads ints[15]
		public const int SAVEI_PHOTO_POINT = 124;			// photo point sum, rebuilt on load
		public const int SAVEI_CHALLENGE_TICKET = 159;		// the departure and the area list read ints[159]
		public const int SAVEI_CHALLENGE_MEDAL = 176;
		public const int SAVEI_CHALLENGE_CLOSE = 119;		// 1 while the challenge waits for tickets
		public const int SAVEI_ARENA_COUNT = 177;
		public const int SAVEI_RECOVERY_COUNT = 178;
		public const int SAVEI_TRUNK_EXPAND = 179;
		public const int SAVEI_MEDAL = 180;					// medals held
		/// <summary>Number of int slots in a game save.</summary>
		public const int SAVEI_NUM = 200;

		public const int SAVEL_TOTAL_PLAY_MILLSTIME = 37;		// play time up to the consider time
		public const int SAVEL_CONSIDER_PLAY_MILLSTIME = 14;	// from when play time counts (set at load and at each start)
		public const int SAVEL_NET_HIGHSCORE = 39;			// last play-point score sent to the ranking
		/// <summary>Number of long slots in a game save.</summary>
		public const int SAVEL_NUM = 48;
		/// <summary>Number of string slots in a game save.</summary>
		public const int SAVES_NUM = 8;
		/// <summary>Number of byte-array slots in a game save.</summary>
		public const int SAVEB_NUM = 64;

		//================================
		// Flags kept in save_.lngs[0] (Check, On, Off)

		public const long FLAG_LABORATORY = 1L << 10;
		public const long FLAG_QUEST_RANDOM = 1L << 16;
		public const long FLAG_QUEST = 16L;
		public const long FLAG_CUSTOM_SHOP = 1L << 32;
		public const long FLAG_DURABILITY_UP = 1L << 45;
		public const long FLAG_ARENA = 1L << 48;
		public const long FLAG_FREE_MERCENARY = 1L << 49;
		public const long FLAG_PHOTO_REQUEST = 1L << 50;

		//================================
		// Colours

		public const int COLOR_SELECT_BG = unchecked((int)0xFF4A6EA8);
		public const int COLOR_SELECT_TEXT = unchecked((int)0xFFFFFFFF);
		public const int COLOR_RULED_LINE = unchecked((int)0xFFC8B89A);
		public const int COLOR_LINE = unchecked((int)0xFF704D4D);
		public const int COLOR_FONT_BLACK = unchecked((int)0xFF2A2A2A);
		public const int COLOR_COMMAND_TEXT = unchecked((int)0xFF3C2814);
		public const int COLOR_COMMAND_BG = unchecked((int)0xFFF7EFDE);
		// info bar colour types: blue, red, green, grey
		public const int INFO_BAR_COLOR_BLUE = 0;
		public static readonly int[][] DEF_GRADATION_START_COLORS = {
			new int[] { 90, 138, 210 }, new int[] { 210, 90, 90 }, new int[] { 90, 180, 90 }, new int[] { 140, 140, 140 },
		};
		public static readonly int[][] DEF_GRADATION_END_COLORS = {
			new int[] { 40, 74, 140 }, new int[] { 140, 40, 40 }, new int[] { 40, 120, 40 }, new int[] { 74, 74, 74 },
		};
		public static readonly int[] DEF_INFO_BAR_BORDER_COLORS = {
			unchecked((int)0xFF1E3264), unchecked((int)0xFF641E1E), unchecked((int)0xFF1E501E), unchecked((int)0xFF323232),
		};
		public const int FILL_MARGIN_W = 2;
		public const int FILL_MARGIN_H = 2;

		//================================
		// Other constants

		public const int TIME_HOUR = 3600;
		public const long CHALLENGE_TIME = 36000000L;		// ten hours, as the area list counts
		public const int LOW_MONEY = 500;
		public const int QUALITY_HIGH = 0;
		public const int TOPOGRAPHY_NORMAL = 0;
		public const int TOPOGRAPHY_CURVE = 1;
		public const int TOPOGRAPHY_STRAIGHT = 2;
		public const int ITEM_CATEGORY_EXCHANGE = ItemData.CATEGORY_MEDALSHOP;
		public const int CARD_RAPID = Card.TYPE_END;
		public const int IMG_W = 77;
		public const int IMG_H = 58;
		public const float SCALE = 208.05f;
		public const string NEWS_NAME = "ニュース";
		// touch ids of GameView: a target picked by a key click (VALUE_SELECTS), the medal button
		public const int VTID_SKILL_SELECT = surface.GameView.ID_KEYCLICK;
		public const int VTID_CHARGE_GETMEDAL = surface.GameView.ID_MEDALGET;
		public static readonly int[] RANDOM_QUEST_HOURS = { 9, 13, 18, 22 };
		public static readonly string[] WEEKS = { "日", "月", "火", "水", "木", "金", "土" };
		// what each calendar bonus does (the wrappers GetRevise*Ratio): 0 selling, 1 buying, 2 stamina,
		// 3 experience, 4 drops, 5 the clear reward, 6 the skills' mile points
		public static readonly string[] CALBONUSTEXT = {
			"売却額が2倍になります", "購入価格が3割引きになります", "スタミナの回復が2倍速くなります", "獲得経験値が2倍になります",
			"アイテムのドロップ率が2倍になります", "ｸﾘｱ報酬が2倍になります", "ｽｷﾙ習得のﾏｲﾙﾎﾟｲﾝﾄが2割減ります"
		};
		// BGM sound ids of resSound_ that can be playing when a jingle starts.
		public static readonly int[] BGM = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		// four neighbours: up, right, down, left
		public static readonly int[][] DIRECT1 = {
			new int[] { 0, -1 }, new int[] { 1, 0 }, new int[] { 0, 1 }, new int[] { -1, 0 },
		};
		// weights of each quality for [item, parts, airplane][bonus]
		public static readonly int[][][] QUALITY_RATIOS = {
			new int[][] { new int[] { 90, 10 }, new int[] { 80, 20 }, new int[] { 70, 30 }, new int[] { 50, 50 } },
			new int[][] { new int[] { 85, 12, 3 }, new int[] { 75, 20, 5 }, new int[] { 60, 30, 10 }, new int[] { 40, 40, 20 } },
			new int[][] { new int[] { 85, 12, 3 }, new int[] { 75, 20, 5 }, new int[] { 60, 30, 10 }, new int[] { 40, 40, 20 } },
		};
		// The shops that RoomObject serves as TYPE_SHOP: planes (12), weapons (13), custom parts (25), tools (26).
		// {character id, flag bit needed to sit in the pub (0 = always)}
		public static readonly long[][] SHOPCHARAS = {
			new long[] { 12, 0L }, new long[] { 13, 1L << 19 }, new long[] { 25, FLAG_CUSTOM_SHOP }, new long[] { 26, 0L },
		};
		// The guests that RoomObject serves as TYPE_GUEST: the lottery (10), the floor editor (15,
		// once the laboratory is allowed), paint (14, once a plane is bought), the power-up (11, once
		// recruiting is open) and the lunch seller (4, once the lunch slot is open).
		// {character id, flag bit, place in the guest list}; bit i of save int 135 marks row i as spoken to
		public static readonly long[][] GUESTCHARAS = {
			new long[] { 10, 0L, 0 }, new long[] { 15, FLAG_LABORATORY, 1 }, new long[] { 14, 1L << 23, 2 },
			new long[] { 11, 1L << 6, 3 }, new long[] { 4, 1L << 17, 4 },
		};
		// {repeat times, BODY_SETS row, 0, 0, draw mode (0 always, 1 main form only, 2 also not form 10)}
		public static readonly int[][] BODY_PARAMS = {
			new int[] { 1, 0, 0, 0, 0 }, new int[] { 1, 0, 0, 0, 0 }, new int[] { 1, 1, 0, 0, 0 }, new int[] { 1, 1, 0, 0, 0 },
			new int[] { 2, 2, 0, 0, 1 }, new int[] { 2, 2, 0, 0, 2 }, new int[] { 1, 3, 0, 0, 0 }, new int[] { 1, 3, 0, 0, 0 },
			// the sitting guests (10) and the mechanics (22) turn in four directions
			new int[] { 1, 4, 0, 0, 0 }, new int[] { 1, 4, 0, 0, 0 }, new int[] { 1, 4, 0, 0, 0 }, new int[] { 1, 4, 0, 0, 0 },
			new int[] { 1, 5, 0, 0, 0 }, new int[] { 1, 5, 0, 0, 0 }, new int[] { 1, 5, 0, 0, 0 }, new int[] { 1, 5, 0, 0, 0 },
			new int[] { 1, 6, 0, 0, 0 }, new int[] { 1, 6, 0, 0, 0 }, new int[] { 1, 6, 0, 0, 0 }, new int[] { 1, 6, 0, 0, 0 },
			new int[] { 1, 7, 0, 0, 0 }, new int[] { 1, 7, 0, 0, 0 }, new int[] { 1, 7, 0, 0, 0 }, new int[] { 1, 7, 0, 0, 0 },
			// the small faces of the retry button (24) and of the result windows (25), the pose of a
			// skill learnt (26): no set
			new int[] { 1, -1, 0, 0, 0 }, new int[] { 1, -1, 0, 0, 0 }, new int[] { 1, -1, 0, 0, 0 },
		};
		// body seb ids of a set, by direction
		public static readonly int[][] BODY_SETS = {
			new int[] { 0, 1, 0, 1 }, new int[] { 2, 3, 2, 3 }, new int[] { 4, 5, 4, 5 }, new int[] { 6, 7, 6, 7 },
			new int[] { 8, 9, 10, 11 }, new int[] { 12, 13, 14, 15 }, new int[] { 16, 17, 18, 19 }, new int[] { 20, 21, 22, 23 },
		};
		// {soft key side (0 right, 1 left, -1 none), menu id (-1 none)} for each of the 31 touch guides
		public static readonly int[][] TOUCHGUIDE_PARAMS = MakeTouchGuideParams();
		// experience needed for each level; levels past the table grow by the last step
		public static readonly int[] nextExpTable_ = {
			10, 30, 60, 100, 150, 220, 300, 400, 520, 660, 820, 1000, 1200, 1450, 1750, 2100, 2500, 2950, 3450, 4000,
		};
		// labels of the soft keys, by id
		public static readonly string[] softLabels_ = MakeSoftLabels();
		// talk rows (data/talk.txt, a row a message id): chara, fallback chara, talk type, next row, lines
		public static readonly string[] talks_ = LoadMasterRows("talk");
		public static Vector registStringTable_ = new Vector();
		public static int saveLine_;

		//================================
		// Balloons (FUKIDASHITEXT / FUKIDASHIPARAM rows)

		public const int FUKIDASHI_CHECK = 0;
		public const int FUKIDASHI_NEW = 1;
		public const int FUKIDASHI_DOT3 = 2;
		public const int FUKIDASHI_PLANE_SHOP = 3;
		public const int FUKIDASHI_WEAPON_SHOP = 4;
		public const int FUKIDASHI_CUSTOM_SHOP = 5;
		public const int FUKIDASHI_TOOL_SHOP = 6;
		public const int FUKIDASHI_MEDAL_SHOP = 7;
		public const int FUKIDASHI_MINSTREL = 8;
		public const int FUKIDASHI_TRUNK = 9;
		public const int FUKIDASHI_FREE_MERCENARY = 10;
		public const int FUKIDASHI_FREE = 11;
		public const int FUKIDASHI_HARVEST = 12;
		public const int FUKIDASHI_QUEST_OK = 13;
		public const int FUKIDASHI_SALE_LICENSE = 14;
		public const int FUKIDASHI_KANRYOU = 15;
		public const int FUKIDASHI_ATARE = 16;
		public const int FUKIDASHI_HASSYA = 17;
		public const int FUKIDASHI_POCHI = 18;
		public const int FUKIDASHI_FIRE = 19;
		public const int FUKIDASHI_TOUKA = 20;
		public const int FUKIDASHI_ATATTE = 21;
		public const int FUKIDASHI_OSOI = 22;
		public const int FUKIDASHI_TODOME = 23;
		public const int FUKIDASHI_KARUI = 25;
		public const int FUKIDASHI_ITE = 26;
		public const int FUKIDASHI_ITETE = 27;
		public const int FUKIDASHI_GYAA = 28;
		public const int FUKIDASHI_MAZUI = 29;
		public const int FUKIDASHI_YABAI = 30;
		public const int FUKIDASHI_UGOKIGA = 31;
		public const int FUKIDASHI_SB_AURA = 32;
		public const int FUKIDASHI_AURA = 33;
		public const int FUKIDASHI_HUSTLE = 34;
		public const int FUKIDASHI_YATTA = 35;
		public const int FUKIDASHI_GANBARUZO = 36;
		public const int FUKIDASHI_GANBARE = 37;
		public const int FUKIDASHI_GOAL = 38;
		public const int FUKIDASHI_HELP = 39;
		public const int FUKIDASHI_ARIGATOU = 40;
		public const int FUKIDASHI_CONTINUE = 41;
		public const int FUKIDASHI_DOKIDOKI = 42;
		public const int FUKIDASHI_DOUZO = 43;
		public const int FUKIDASHI_HUMUHUMU = 44;
		public const int FUKIDASHI_JOBCHANGE = 45;
		public const int FUKIDASHI_SYOUBU = 46;
		public const int FUKIDASHI_TSUKARETA = 47;
		public const int FUKIDASHI_WORKING = 48;
		public const int FUKIDASHI_YOKUDEKITA = 49;
		public const int FUKIDASHI_YOUKOSO = 50;
		public const int FUKIDASHI_WARN_DURA = 51;
		public const int FUKIDASHI_WEIGHTOVER = 52;
		public const int FUKIDASHI_END = 53;
		public const bool debugFuki = false;

		public const int FUKIDASHIPARAM_TYPE = 0;	// 0 still, 1 bob at start, 2 rise, 3 sink, 4 bob
		public const int FUKIDASHIPARAM_WARN = 1;	// 0 normal, 1 red text, 2 blue text
		public static readonly string[] FUKIDASHITEXT = {
			null, null, null, null, null, null, null, null, null, null,
			null, null, null, null, null, "完了!",
			"当たれ!", "発射!", "ポチッ", "ファイア!", "投下!", "当たって!", "遅い!", "とどめ!", "終わりだ!",
			"軽い!", "いてっ", "いててて", "ぎゃあ!", "まずい!", "やばい!", "動きが…", "オーラ!", "オーラ!",
			"ハッスル!", "やった!", "がんばるぞ!", "がんばれ!", "ゴール!", "助けて!", "ありがとう!", "続けるよ!",
			"ドキドキ", "どうぞ", "ふむふむ", "転職!", "勝負!", "疲れた…", "作業中", "よくできた!", "ようこそ!",
			"耐久度が!", "重量オーバー!",
		};
		public static readonly int[][] FUKIDASHIPARAM = {
			new int[] { 4, 0 }, new int[] { 4, 0 }, new int[] { 1, 0 }, new int[] { 1, 0 }, new int[] { 1, 0 },
			new int[] { 1, 0 }, new int[] { 1, 0 }, new int[] { 1, 0 }, new int[] { 1, 0 }, new int[] { 1, 0 },
			new int[] { 1, 0 }, new int[] { 1, 0 }, new int[] { 4, 0 }, new int[] { 4, 0 }, new int[] { 1, 0 },
			new int[] { 2, 2 }, new int[] { 2, 0 }, new int[] { 2, 0 }, new int[] { 2, 0 }, new int[] { 2, 0 },
			new int[] { 2, 0 }, new int[] { 2, 0 }, new int[] { 2, 1 }, new int[] { 2, 0 }, new int[] { 2, 0 },
			new int[] { 2, 0 }, new int[] { 3, 1 }, new int[] { 3, 1 }, new int[] { 3, 1 }, new int[] { 3, 1 },
			new int[] { 3, 1 }, new int[] { 3, 1 }, new int[] { 2, 2 }, new int[] { 2, 2 }, new int[] { 2, 0 },
			new int[] { 2, 0 }, new int[] { 2, 0 }, new int[] { 2, 0 }, new int[] { 2, 0 }, new int[] { 1, 1 },
			new int[] { 1, 0 }, new int[] { 1, 0 }, new int[] { 1, 0 }, new int[] { 1, 0 }, new int[] { 1, 0 },
			new int[] { 2, 0 }, new int[] { 2, 0 }, new int[] { 3, 0 }, new int[] { 4, 0 }, new int[] { 2, 0 },
			new int[] { 1, 0 }, new int[] { 4, 1 }, new int[] { 4, 1 },
		};

		//================================
		// Sprite ids of resCom_ / resField_.

		public const int RESCOM_NUM_WEIGHT1 = 65;
		public const int RESCOM_NUM_WEIGHT2 = 69;
		public const int RESCOM_CASKET00 = 106;		// 107 is the next casket
		public const int RESCOM_ARMS_UP_EFFECT = 109;
		public const int RESCOM_CARD = 110;
		public const int RESCOM_CARD_NUM = 111;
		public const int RESCOM_EXP = 112;
		public const int RESCOM_ICON_CHIP_POINT = 113;
		public const int RESCOM_ICON_COIN_MEDAL = 114;
		public const int RESCOM_ICON_LEVEL = 115;
		public const int RESCOM_ICON_NEW = 116;
		public const int RESCOM_MEDAL_BG = 118;
		public const int RESCOM_MEDAL_PLUS = 120;
		public const int RESCOM_NUM33B = 121;
		public const int RESCOM_NUM_DURA_MINI1 = 128;
		public const int RESCOM_NUM_DURA_MINI2 = 129;
		public const int RESCOM_NUM_ICON_LEVEL = 130;
		public const int RESCOM_NUM_NUM1 = 131;
		public const int RESCOM_PAYLOAD_BG = 132;
		public const int RESCOM_PAYLOAD_GAUGE_BG = 133;
		public const int RESCOM_PHOTO_NUM = 134;
		public const int RESCOM_POINT_BG = 135;
		public const int RESCOM_POWERUP_GAUGE = 136;
		public const int RESCOM_SAVE = 137;
		public const int RESCOM_WAPPEN_AURA = 138;
		public const int RESFIELD_ICON_COLOR_N2 = 62;

		//================================
		// Master data

		public string[] characterSource_;
		public Character[] characters_;
		public ItemData[] itemData_;
		public JobData[] jobData_;
		public AirplaneData[] airplaneData_;
		public BulletData[] bulletData_;
		public PartsCategoryData[] partsCategoryData_;
		public PartsData[] partsData_;
		public AreaData[] areaData_;
		public StageData[] stageData_;
		public CreatureData[] creatureData_;
		public SpecialEffectData[] specialEffectData_;
		public EffectData[] effectData_;
		public AttributeData[] attributeData_;
		public SkillData[] skillData_;
		public QuestData[] questData_;
		public MapEventData[] mapEventData_;
		public TrainingData[] trainingData_;
		public TechnologyData[] technologyData_;
		public FloorData[] floorData_;
		public TownData[] townData_;
		public DecorationData[] decorationData_;
		public TeamRatingData[] teamRatingData_;
		public ResidentTalkData[] residentTalkData_;
		public PhotoBonusData[] photoBonusData_;
		public LotData[] lotData_;
		public WappenData[] wappenData_;
		public CampaignData[] campaignData_;
		public GameData[] gameData_;
		public EmblemData[] emblemData_;
		public TrialData[] trialData_;
		public ReinforceGroupData[] reinforceGroupData_;
		public RandomEventData[] randomEventData_;

		// tables built from the master data
		public SkillData[] sortedSkillData_;
		public SkillData[][] auraSkillData_;
		public ItemData[][] itemDataTable_;
		public PartsData[][] partsDataTable_;
		public AreaData[][] landformAreas_;
		public BaseData[][] checkScriptData_;
		public ItemData[] toolCafes_;
		public Item[] items_;
		public Item[][] itemTable_;
		public int[][] itemIndexTable_;
		// residents (character ids) who sit in and walk through the pub; not 34, the trunk keeper
		public int[] sitResidents_ = { 28, 29 };
		public int[] walkResidents_ = { 32, 18 };

		// texts
		public string[] eventMsgs_;
		public string[] newsTexts_;
		public string[] newsTitles_;
		public int[] newsTypes_;
		public string[] manualTexts_;

		//================================
		// Game state

		public SecureProperty save_;
		public int currentSaveSlot_;
		public Hangar hangar_;
		public Vector members_;
		public Vector airplanes_;
		public Vector salvageAirplanes_;
		public Vector trunkAirplanes_;
		public Vector parts_;
		public Vector cards_;
		public Vector questList_;
		public Vector shopGoods_;
		public Vector overflowGoods_;
		public Vector pupilList_;
		public Vector pupilLoginItems_;
		public Vector popupScriptBuffer_;
		public Vector strTable_;
		public Vector backnumber_;
		public Vector mercenaryLog_;
		public Vector helperLog_;
		public Vector roomObjectEmphasis_;
		public Character[] battleTeam_ = new Character[4];
		public Character[] sortiePilots_ = new Character[4];
		public Airplane[] sortiePlanes_ = new Airplane[4];
		public long[][][] recordReports_;
		public int[] fukidashiHideFrame_ = new int[64];
		public int[] researchAirplaneBonus_;
		public int[] researchPartsBonus_;
		public int[] pupilLoginInfo_;
		public bool isLoginPupil_;
		public int[] advInventoryRecord_;
		public ItemData[] advInventory_;
		public int advMyFriendNum_;
		public int advConsortFriendNum_;
		public int[][] touchGuide_ = JTool.MakeArray<int[][]>(new int[] { 31, 2 }); // none shown before a game is loaded (the title menu)
		public List<DataPack> lotteryGiftBuffer_;
		public List<long[]> usingItems_ = new List<long[]>();
		public TrialEvent[] trialEvents_ = new TrialEvent[0];
		public List<string> compensations_;
		public List<ArenaLog>[] arenaLog_ = new List<ArenaLog>[] { new List<ArenaLog>(), new List<ArenaLog>() };
		public ArenaLog battleArenaLog_;
		public ArenaTeam battleArenaTeam_;
		public int battleArenaResult_;
		public int[] checkScriptIndex_;
		public int checkScriptWait_;
		public bool takeEnding_;
		public int calendarBonus_;

		// recruit
		public bool recruitRun_;
		public int[] recruitRequire_;
		public string recruitUser_;
		public byte[][] recruitEntry_;
		public long recruitTimeMax_;
		public long recruitBegin_;

		// play points
		public long lastPlayPoint_;
		public long[][] lastPlayPointDetails_;
		public int playPointDecoId_;
		public int playPointDecoRank_;
		public int playPointClearArea_;
		public int playPointClearStage_;
		public long playPointHighScore_;

		// challenge
		public AreaData challengeArea_;
		public int[] challengePilots_;
		public int[] challengePlanes_;
		public int challengeStage_;
		public int challengeStart_;
		public int[] challengeItems_;
		public int challengeLunch_;
		public bool challengeLunchTicket_;
		public LobbyPlayer challengeCoop_;
		public OtherTeam challengeContact_;
		public Character[][] challengeOtherTeams_ = new Character[0][];
		public Character[] consortList_;

		// script arguments
		public string scriptArgStrings_;
		public int[] scriptArgInts_;
		public int scriptArgCharacter_ = -1;
		public int scriptArgVisitMoney_ = -1;
		public int scriptArgVisitSatisfaction_ = -1;

		//================================
		// Runtime

		public form.GameForm frmGame_;
		public form.FieldForm frmField_;
		public form.BattleForm frmBattle_;
		public form.RunwayForm frmRunway_;
		public bririlin.unity.form.FormBase frmBoot_;
		public bririlin.unity.form.FormBase frmTitle_;
		public bool reservedAllInit_;
		public Field field_;
		public StatusBox[] statusBox_ = new StatusBox[4];
		public Vector fighters_ = new Vector();
		public Vector objects_ = new Vector();
		public Vector effect_ = new Vector();
		public Vector effectObjects_ = new Vector();
		public Vector effectObjectBuffer_ = new Vector();
		public Vector effectEvents_ = new Vector();
		public Vector vapourList_ = new Vector();
		public Vector vapourBuffer_ = new Vector();
		public Vector viewportList_ = new Vector();
		public Vector popupMessages_ = new Vector();
		public Vector emblemBuffer_ = new Vector();
		public Vector bullets_ = new Vector();
		public Vector pubObjects_ = new Vector();
		public Vector delayEventsBuffer_;
		public List<FighterCache> fighterCache_ = new List<FighterCache>();
		public Card auraGaugeUpCardInfo_;
		public Image imgOffScreen_;
		public bool updateStoreEnable_ = true;
		public bool showSave_;
		public int showSaveFrame_;
		public int connectFrame_;
		public long lastSynchronizedCheatTime_;
		public int bgm_ = -1;
		public int seFinal_ = -1;

		// z-sorted game objects: five lists of {type, id, depth, ...} rows
		public int[][][] gameObjects_ = new int[5][][] { new int[0][], new int[0][], new int[0][], new int[0][], new int[0][] };
		public int[] gameObjectSize_ = new int[5];
		public long[] gameObjectDepth_ = new long[0];
		public FastVector[] gameObjectArguments_ = { new FastVector(), new FastVector(), new FastVector(), new FastVector(), new FastVector() };

		//================================
		// Resources

		public ResourceManager resCom_;
		public ResourceManager resGame_;
		public ResourceManager resField_;
		public ResourceManager resHangar_;
		public ResourceManager resLottery_;
		public ResourceManager resEffect_;
		public ResourceManager resBattle_;
		public ResourceManager resPub_;
		public ResourceManager resStage_;
		public ResourceManager resLobby_;
		public ResourceManager resBody_;
		public ResourceManager resRunway_;
		public ResourceManager resDeco_;
		public ResourceManager resResident_;
		public ResourceManager resMapChip_;
		public ResourceManager resResult_;
		public ResourceManager resAirplane_;
		public ResourceManager resBullet_;
		public ResourceManager resParts_;
		public ResourceManager resBilling_;
		public ResourceManager resConnect_;
		public ResourceManager resCreature_;
		public ResourceManager resHead_;
		public ResourceManager resCap_;
		public ResourceManager resSound_;
		public int[][][] resBulletDomains_;
		public string[][] airplaneImageFiles_;
		public Image[][] airplaneImages_;
		public bool[][] updateAirplaneImageTable_;
		public string[] airplaneShapeFiles_;
		public ShapeData[] airplaneShape_;
		public string[] creatureShapeFiles_;
		public ShapeData[] creatureShape_;
		public string[] creatureImageFiles_;
		public Image[] creatureImages_;
		public string[] stageImageFiles_;

		//================================
		// Work buffers (a method returns one of these; callers copy what they keep)

		public int[] drawSeb_tmp = new int[6];
		public int[] drawCommand_tmp = new int[4];
		public int[] drawSelect_tmp = new int[4];
		public int[] drawFukidashiWindow_result = new int[4];
		public int[][] drawLayout_result = { new int[4], new int[4], new int[4], new int[4] };
		public int[] drawMoney_result = new int[4];
		public int[] drawMoney_tmp1 = new int[32];
		public int[] drawMoney_tmp2 = new int[32];
		public int[] getBRectSeb_tmp = new int[4];
		public int[] getContainRect_tmp = new int[4];
		public int[] getEvenlyDivisionArea_tmp_ = new int[4];
		public int[] getDurabilityGauge_result = new int[5];
		public int[] getHighValueFromPlanes_result = new int[8];
		public int[] getLayerRange_result = new int[2];
		public int[] getCardComboLevel_result = new int[2];
		public int[][] getCardLog_result = { new int[2], new int[2], new int[2] };
		public int[] drawPhotoFrame_result = new int[4];
		public int[] GetArenaScores_Result = new int[4];
		public int[] _unpackElements_result = new int[4];
		public int[] compositeRect_ = new int[4];
		public short[] compositeRectShort_ = new short[4];
		public int[] CheckPeriodicalGuerrillaEgg_tmp1 = new int[8];
		public int[] CheckPeriodicalGuerrillaEgg_tmp2 = new int[8];
		public long[][] getPlayPointDetails_tmp;
		public bool[] getAirplaneImproveInfo_buffer = new bool[8];
		public Vector[] getAirplaneImproveInfo_result = { new Vector(), new Vector(), new Vector(), new Vector(), new Vector(), new Vector(), new Vector(), new Vector() };
		public static int[] getCalendar_result = new int[8];
		public static int[] getTimeElements_result = new int[5];
		public static float[] getInscribedCircle_result = new float[3];
		public static float[] getCircumscribedCircle_result = new float[3];
		public static float[] getEscribedCircle_result = new float[3];
		public static Matrix getTransPoint_matrix = new Matrix();
		public static float[] getTransPoint_result = new float[2];
		public float[] getPerspectivePoints_last = new float[3];
		public float[] getPerspectiveRender_pos = new float[3];
		public float[] getPerspectiveRender_result = new float[4];
		public float[] pt3_ = new float[3];
		public float[] tmpTransMatrix_ = new float[16];
		public Vector3D tmpPos_ = new Vector3D();
		public Vector3D tmpLook_ = new Vector3D();
		public Vector3D tmpUp_ = new Vector3D();
		public Transform tmpTrans_ = new Transform();

		//================================
		// Instance and clamps

		/// <summary>
		/// The one AppData. It starts with the defaults of a game save and the system save read
		/// from its record.
		/// </summary>
		public static AppData GetInstance()
		{
			if (instance_ == null) {
				instance_ = new AppData();
				instance_.InitSaveDefaults();
			}
			return instance_;
		}

		private void InitSaveDefaults()
		{
			defSaveP_ = new SecureProperty[] { new SecureProperty(null, new int[0], new long[0], new string[0], new byte[0][]) };
			defSaveI_ = new int[SAVEI_NUM];
			// a new game has no pupil (ints[72] is the pupil's character id, -1 for none)
			defSaveI_[72] = -1;
			// nor a guest or resident's present in the pub (ints[64], [97]), nor a quest or
			// stage result waiting (ints[28], [29], [75])
			defSaveI_[64] = defSaveI_[97] = defSaveI_[28] = defSaveI_[29] = defSaveI_[75] = -1;
			// nor a tool in use (ints[117])
			defSaveI_[117] = -1;
			defSaveL_ = new long[SAVEL_NUM];
			defSaveS_ = new string[SAVES_NUM];
			for (int i = 0; i < defSaveS_.Length; i++) {
				defSaveS_[i] = "";
			}
			defSaveB_ = new byte[SAVEB_NUM][];
			for (int i = 0; i < defSaveB_.Length; i++) {
				defSaveB_[i] = new byte[0];
			}
			// system save: volumes 3 of 5, no head chosen (ints[28]), room for a flag byte per
			// character in bins[0]
			int[] sysI = new int[64];
			sysI[3] = 3;
			sysI[4] = 3;
			sysI[28] = -1;
			string[] sysS = new string[16];
			for (int i = 0; i < sysS.Length; i++) {
				sysS[i] = "";
			}
			LoadSystem(sysI, new long[8], sysS, new byte[][] { new byte[1024], new byte[0] });
		}

		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static long Clamp(long value, long min, long max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static int ClampMin(int value, int min)
		{
			return value < min ? min : value;
		}

		public static long ClampMin(long value, long min)
		{
			return value < min ? min : value;
		}

		public static float ClampMin(float value, float min)
		{
			return value < min ? min : value;
		}

		public static int ClampMax(int value, int max)
		{
			return value > max ? max : value;
		}

		public static long ClampMax(long value, long max)
		{
			return value > max ? max : value;
		}

		public static float ClampMax(float value, float max)
		{
			return value > max ? max : value;
		}

		//================================
		// Forms and keys

		/// <summary>
		/// Pushes a form right above the form running now, as that form's own Push does: forms
		/// pushed in one step show in the order pushed (an event's talk, then the screen opened
		/// after it). A form pushed while a closing talk goes on with its event goes on top.
		/// </summary>
		public void Push(bririlin.unity.form.FormBase newForm)
		{
			form.FormManager formManager = form.FormManager.GetInstance();
			formManager.Push(formManager.GetCurrentForm(), newForm);
		}

		/// <summary>
		/// Closes every form above the base form, the menus and what they had open; a form a menu
		/// has just pushed (not yet started) stays and opens over the base form.
		/// </summary>
		public bool RemoveAllMenuForms()
		{
			form.FormManager formManager = form.FormManager.GetInstance();
			List<bririlin.unity.form.FormBase> opened = new List<bririlin.unity.form.FormBase>();
			for (int i = 1; i < formManager.GetFormsNum(); i++) {
				bririlin.unity.form.FormBase f = formManager.GetForm(i);
				if (f.GetProcessMode() == bririlin.unity.form.FormBase.INIT && !(f is form.SubForm && ((form.SubForm)f).IsMenu())) {
					opened.Add(f);
				}
			}
			for (int i = formManager.GetFormsNum() - 1; i >= 1; i--) {
				formManager.Pop(formManager.GetForm(i));
			}
			foreach (bririlin.unity.form.FormBase f in opened) {
				formManager.Push(f);
			}
			return true;
		}

		/// <summary>
		/// True when the soft key showing softLabels_[label] is pushed.
		/// </summary>
		public bool IsPushSoftLabel(int label)
		{
			return IsPushSoftLabel(label, 0);
		}

		/// <summary>
		/// True when the soft key showing softLabels_[label] is pushed, or the given key (a screen
		/// without soft labels, such as the save message, closes with it).
		/// </summary>
		public bool IsPushSoftLabel(int label, int key)
		{
			Canvas canvas = Canvas.GetInstance();
			if (key != 0 && canvas.CheckKeyPulse(key)) {
				return true;
			}
			if (label < 0 || label >= softLabels_.Length || softLabels_[label].Length == 0) {
				return false;
			}
			string text = system.KairoText.LT(softLabels_[label]);
			bool left = text == canvas.GetSoftLabelL();
			bool right = text == canvas.GetSoftLabelR();
			if (left && canvas.CheckKeyPulse(1 << surface.GameView.KEYID_SOFT1)) {
				return true;
			}
			return right && canvas.CheckKeyPulse(1 << surface.GameView.KEYID_SOFT2);
		}

		//================================
		// Sound

		/// <summary>
		/// Asks for a sound effect; the last one asked in a frame is played by PlaySeFinal.
		/// </summary>
		public void PlaySe(int id)
		{
			seFinal_ = id;
		}

		/// <summary>
		/// Plays the sound effect asked in this frame, at the effect volume (sysSave_.ints[4]).
		/// </summary>
		public void PlaySeFinal()
		{
			int id = seFinal_;
			seFinal_ = -1;
			if (id < 0 || resSound_ == null || resSound_.sound == null || id >= resSound_.sound.Length) {
				return;
			}
			int volume = (int)sysSave_.ints[4];
			if (volume <= 0) {
				return;
			}
			SoundBase se = resSound_.sound[id];
			SoundPlayer.GetInstance().Play(se);
			se.SetVolume(volume * 51, false);
		}

		/// <summary>
		/// Plays a background music, stopping the one before; the same one goes on playing.
		/// </summary>
		public void PlayBgm(int id)
		{
			if (resSound_ == null || resSound_.sound == null) {
				bgm_ = id;
				return;
			}
			SoundPlayer player = SoundPlayer.GetInstance();
			if (bgm_ == id && id >= 0 && resSound_.sound[id].GetState() == 2) {
				return;
			}
			if (bgm_ >= 0 && bgm_ < resSound_.sound.Length) {
				player.Stop(resSound_.sound[bgm_]);
			}
			bgm_ = id;
			if (id < 0 || id >= resSound_.sound.Length) {
				return;
			}
			SoundBase bgm = resSound_.sound[id];
			player.Play(bgm);
			bgm.SetVolume((int)sysSave_.ints[3] * 51, (int)sysSave_.ints[3] == 0);
		}

		public int GetBgm()
		{
			return bgm_;
		}

		/// <summary>
		/// Plays a jingle; the music is muted until it ends and wait frames pass.
		/// </summary>
		public void PlayJingle(int id, int wait)
		{
			if (resSound_ == null || resSound_.sound == null || id < 0 || id >= resSound_.sound.Length) {
				return;
			}
			SoundBase jingle = resSound_.sound[id];
			SoundPlayer.GetInstance().Play(jingle);
			jingle.SetVolume((int)sysSave_.ints[3] * 51, (int)sysSave_.ints[3] == 0);
			Main.SetJingle(jingle, wait);
		}

		//================================
		// Money, medals, points, stamina (income is report row 0, spending row 1)

		public const long MONEY_MAX = 9999999999L;
		public const int MEDAL_MAX = 9999999;
		public const int POINT_MAX = 99999999;

		public bool CheckMoney(long cost)
		{
			return (long)save_.lngs[1] >= cost;
		}

		public void AddMoney(long money)
		{
			AddMoney(money, 0);
		}

		public void AddMoney(long money, int type)
		{
			save_.lngs[1] = (SecureLong)Clamp((long)save_.lngs[1] + money, 0L, MONEY_MAX);
			AddReport(0, type, (int)ClampMax(money, int.MaxValue));
		}

		public void SubMoney(long money)
		{
			SubMoney(money, 0);
		}

		public void SubMoney(long money, int type)
		{
			save_.lngs[1] = (SecureLong)ClampMin((long)save_.lngs[1] - money, 0L);
			AddReport(1, type, (int)ClampMax(money, int.MaxValue));
		}

		public int GetMedal()
		{
			return (int)save_.ints[SAVEI_MEDAL];
		}

		public void AddMedal(int medal)
		{
			AddMedal(medal, 0);
		}

		/// <summary>
		/// Adds medals bought with a billing item.
		/// </summary>
		public void AddMedal(int medal, system.billing.ui.BillingItem item)
		{
			AddMedal(medal, 3);
		}

		/// <summary>
		/// Adds medals; type tells where they came from, args carries what the caller logs with it.
		/// </summary>
		public void AddMedal(int medal, int type, params int[] args)
		{
			save_.ints[SAVEI_MEDAL] = (SecureInt)Clamp((int)save_.ints[SAVEI_MEDAL] + medal, 0, MEDAL_MAX);
		}

		public void SubMedal(int medal)
		{
			SubMedal(medal, 0);
		}

		public void SubMedal(int medal, int type, params int[] args)
		{
			save_.ints[SAVEI_MEDAL] = (SecureInt)ClampMin((int)save_.ints[SAVEI_MEDAL] - medal, 0);
		}

		public void AddPoint(int point)
		{
			save_.ints[SAVEI_POINT] = (SecureInt)Clamp((int)save_.ints[SAVEI_POINT] + point, 0, POINT_MAX);
		}

		public void SubPoint(int point)
		{
			save_.ints[SAVEI_POINT] = (SecureInt)ClampMin((int)save_.ints[SAVEI_POINT] - point, 0);
		}

		/// <summary>
		/// Stamina is ints[25]; it may go over the maximum (a full recovery adds the difference).
		/// </summary>
		public void AddStamina(int stamina)
		{
			save_.ints[25] = (SecureInt)ClampMin((int)save_.ints[25] + stamina, 0);
		}

		public void SubStamina(int stamina)
		{
			save_.ints[25] = (SecureInt)ClampMin((int)save_.ints[25] - stamina, 0);
		}

		/// <summary>
		/// Raises the rank (ints[24]), refills the stamina to the new maximum, and has the items
		/// that appear by guild rank checked.
		/// </summary>
		public void RankUp()
		{
			RankUp(1);
		}

		public void RankUp(int add)
		{
			save_.ints[24] = (SecureInt)((int)save_.ints[24] + add);
			int max = GetStaminaMax();
			if ((int)save_.ints[25] < max) {
				AddStamina(max - (int)save_.ints[25]);
			}
			StartUpdateGuildRankOrTechnology();
		}

		private bool updateGuildRankOrTechnology_;

		/// <summary>
		/// Asks UpdateGuildRankOrTechnology to look for data that the new rank or technology
		/// makes appear.
		/// </summary>
		public void StartUpdateGuildRankOrTechnology()
		{
			updateGuildRankOrTechnology_ = true;
		}

		/// <summary>
		/// Finds the items, parts and airplanes whose appear terms the rank or technology now meet.
		/// </summary>
		public void UpdateGuildRankOrTechnology()
		{
			if (!updateGuildRankOrTechnology_ || save_ == null) {
				return;
			}
			updateGuildRankOrTechnology_ = false;
			for (int i = 0; itemData_ != null && i < itemData_.Length; i++) {
				ItemData item = itemData_[i];
				if (item != null && item.state_ == 0 && item.isAppearTerm_ && item.CheckAppearTerm()) {
					item.Find(true);
				}
			}
			for (int i = 0; partsData_ != null && i < partsData_.Length; i++) {
				PartsData parts = partsData_[i];
				if (parts != null && parts.state_ == 0 && parts.isAppearTerm_ && parts.CheckAcquirePossible() && parts.CheckAppearTerm()) {
					parts.Find(true);
				}
			}
			for (int i = 0; airplaneData_ != null && i < airplaneData_.Length; i++) {
				AirplaneData plane = airplaneData_[i];
				if (plane != null && plane.state_ == 0 && plane.isAppearTerm_ && plane.CheckAppearTerm()) {
					plane.Find(true);
				}
			}
		}

		//================================
		// High scores

		public long GetHighScore()
		{
			return playPointHighScore_;
		}

		public long GetNetHighScore()
		{
			return (long)save_.lngs[SAVEL_NET_HIGHSCORE];
		}

		public void SetNetHighScore(long score)
		{
			save_.lngs[SAVEL_NET_HIGHSCORE] = (SecureLong)score;
		}

		/// <summary>
		/// Text of the last failed connection.
		/// </summary>
		public string GetHttpErrorText()
		{
			return Language.LT("通信に失敗しました。\n電波の良いところで再度お試しください。", string.Empty);
		}

		//================================
		// Quests

		public const int SAVEI_QUEST_SERIAL = 181;

		public Quest MakeQuest(QuestData data, bool popup)
		{
			return MakeQuest(data, GetTimeMillis(), popup, null);
		}

		public Quest MakeQuest(QuestData data, long beginTime, bool popup)
		{
			return MakeQuest(data, beginTime, popup, null);
		}

		/// <summary>
		/// Posts a quest of the data on the board from beginTime; a quest made beforehand (a random
		/// one) is posted as it is, with the data set.
		/// </summary>
		public Quest MakeQuest(QuestData data, long beginTime, bool popup, Quest quest)
		{
			if (quest == null) {
				quest = new Quest();
				quest.Init(data);
				// posted for its data's window (plus the three minutes that a re-post adds), or with
				// no time limit if it has none; a re-post with a window sets its length after
				quest.postTimeLength_ = data.postHour_.Length == 0 ? -1 : GetRandomTime(data.postHour_) + 180000L;
			} else {
				quest.data_ = data;
				if (quest.questData_ == null) {
					quest.questData_ = Util.ArrayCopy(data.questData_);
				}
				quest.client_ = data.client_;
				// a random quest stays on the board for the default time
				quest.postTimeLength_ = Quest.DEFAULT_POST_LENGTH;
			}
			quest.id_ = (int)save_.ints[SAVEI_QUEST_SERIAL];
			save_.ints[SAVEI_QUEST_SERIAL] = (SecureInt)((int)save_.ints[SAVEI_QUEST_SERIAL] + 1);
			quest.postTimeBegin_ = beginTime;
			questList_.AddElement(quest);
			// the data is on the board now; it comes back (state 1 or 4) when the quest leaves it
			data.ChangeState(QuestData.STATE_POST);
			if (popup) {
				AddPopupMessage(-1, Language.LT("依頼『<0>』が届きました", quest.GetName()));
			}
			return quest;
		}

		public Quest GetQuest(int id)
		{
			for (int i = 0; i < questList_.Size(); i++) {
				Quest quest = (Quest)questList_.ElementAt(i);
				if (quest.id_ == id) {
					return quest;
				}
			}
			return null;
		}

		/// <summary>
		/// Quests taken and not yet finished (states 1 and 2).
		/// </summary>
		public int GetAcceptQuestNum()
		{
			int num = 0;
			for (int i = 0; i < questList_.Size(); i++) {
				Quest quest = (Quest)questList_.ElementAt(i);
				if (quest.state_ == 1 || quest.state_ == 2) {
					num++;
				}
			}
			return num;
		}

		/// <summary>
		/// Three quests at once, one more each 10 ranks, up to 8.
		/// </summary>
		public int GetAcceptQuestMax()
		{
			return ClampMax(3 + (int)save_.ints[24] / 10, 8);
		}

		/// <summary>
		/// Script of a delay id, as GetDelayId numbers them.
		/// </summary>
		public int[][] GetDelayScript(int id)
		{
			int index = id % 1000;
			switch (id / 1000) {
			case 10: return characters_[index].execsScript_;
			case 20: return itemData_[index].findsScript_;
			case 21: return itemData_[index].getScript_;
			case 22: return itemData_[index].execsScript_;
			case 30: return jobData_[index].findsScript_;
			case 40: return mapEventData_[index].execsScript_;
			case 41: return mapEventData_[index].successScript_;
			case 42: return mapEventData_[index].failureScript_;
			case 43: return mapEventData_[index].battleScript_;
			case 44: return mapEventData_[index].winScript_;
			case 45: return mapEventData_[index].loseScript_;
			case 50: return questData_[index].findsScript_;
			case 51: return questData_[index].execsScript_;
			case 52: return questData_[index].successScript_;
			case 53: return questData_[index].failureScript_;
			case 54: return questData_[index].bossScript_;
			case 55: return questData_[index].bossWinScript_;
			case 56: return questData_[index].bossLoseScript_;
			case 57: return questData_[index].goalScript_;
			case 60: return campaignData_[index].successFirstScript_;
			case 61: return campaignData_[index].successNormalScript_;
			case 62: return campaignData_[index].failureFirstScript_;
			case 63: return campaignData_[index].failureNormalScript_;
			}
			if (0 <= id && id < eventData_.Length && eventData_[id] != null) {
				return eventData_[id].execsScript_;
			}
			return null;
		}

		//================================
		// Mercenaries and helpers (log rows: team id, number, character id, date, count)

		public int GetDate()
		{
			int[] calendar = GetCalendar(GetTimeMillis());
			return calendar[0] * 10000 + calendar[1] * 100 + calendar[2];
		}

		public void AddMercenaryLog(int teamId, int number, int charaId)
		{
			AddLog(mercenaryLog_, teamId, number, charaId);
		}

		public void AddHelperLog(int teamId, int number, int charaId)
		{
			AddLog(helperLog_, teamId, number, charaId);
		}

		public int[] GetMercenaryLog(int teamId, int number, int charaId)
		{
			return FindLog(mercenaryLog_, teamId, number, charaId);
		}

		public int[] GetHelperLog(int teamId, int number, int charaId)
		{
			return FindLog(helperLog_, teamId, number, charaId);
		}

		private void AddLog(Vector log, int teamId, int number, int charaId)
		{
			int[] entry = FindLog(log, teamId, number, charaId);
			if (entry == null) {
				entry = new int[] { teamId, number, charaId, 0, 0 };
				log.AddElement(entry);
			}
			entry[3] = GetDate();
			entry[4]++;
		}

		private int[] FindLog(Vector log, int teamId, int number, int charaId)
		{
			for (int i = 0; log != null && i < log.Size(); i++) {
				int[] entry = (int[])log.ElementAt(i);
				if (entry[0] == teamId && entry[1] == number && entry[2] == charaId) {
					return entry;
				}
			}
			return null;
		}

		/// <summary>
		/// True when a character of that team is one of ours.
		/// </summary>
		public bool CheckMercenaryFriend(long teamId)
		{
			for (int i = 0; i < characters_.Length; i++) {
				Character chara = characters_[i];
				if (chara != null && chara.state_ == 2 && chara.belongTeamId_ == teamId) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when that character of that team is one of ours.
		/// </summary>
		public bool CheckMercenaryFriend(long teamId, int number, int charaId)
		{
			for (int i = 0; i < characters_.Length; i++) {
				Character chara = characters_[i];
				if (chara != null && chara.state_ == 2 && chara.belongTeamId_ == teamId && chara.belongNumber_ == number && chara.belongCharaId_ == charaId) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when the team is in the friend list.
		/// </summary>
		public bool CheckFriend(long teamId)
		{
			return system.friend.MyFriend.GetInstance().GetFriend(teamId) != null;
		}

		//================================
		// Room objects

		public void AddRoomObjectEmphasis(int objectId, int type, DataPack data)
		{
			if (SearchRoomObjectEmphasis(objectId, type, data) == -1) {
				roomObjectEmphasis_.AddElement(new object[] { new JInteger(objectId), new JInteger(type), data });
			}
		}

		public int SearchRoomObjectEmphasis(RoomObject obj)
		{
			return SearchRoomObjectEmphasis(obj.scene_, obj.type_, obj.data_);
		}

		/// <summary>
		/// Index of the emphasis entry for the object, or -1.
		/// </summary>
		public int SearchRoomObjectEmphasis(int objectId, int type, DataPack data)
		{
			for (int i = 0; i < roomObjectEmphasis_.Size(); i++) {
				object[] entry = (object[])roomObjectEmphasis_.ElementAt(i);
				if (((JInteger)entry[0]).IntValue() != objectId || ((JInteger)entry[1]).IntValue() != type) {
					continue;
				}
				DataPack pack = (DataPack)entry[2];
				if (DataPack.Equals(pack, data)) {
					return i;
				}
			}
			return -1;
		}

		//================================
		// Lunch, season, salvage

		/// <summary>
		/// The lunch in use (an item of the lunch category among the items in use), or null.
		/// </summary>
		public ItemData GetUsingLunch()
		{
			for (int i = 0; i < usingItems_.Count; i++) {
				ItemData item = itemData_[(int)usingItems_[i][0]];
				if (item != null && item.category_ == ItemData.CATEGORY_LUNCH) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Season of the current month (ints[1], zero-based): 0 spring (March to May), 1 summer,
		/// 2 autumn, 3 winter.
		/// </summary>
		public int GetSeason()
		{
			return GetSeason((int)save_.ints[1]);
		}

		public int GetSeason(int month)
		{
			return ((month + 10) % 12) / 3;
		}

		/// <summary>
		/// Salvage airplanes that have been lost (state STATE_LOST), taken off the salvage list;
		/// null when there are none.
		/// </summary>
		public Vector GetSalvageLostAirplanes()
		{
			Vector lost = null;
			for (int i = salvageAirplanes_.Size() - 1; i >= 0; i--) {
				Airplane plane = (Airplane)salvageAirplanes_.ElementAt(i);
				if (plane.state_ == Airplane.STATE_LOST) {
					if (lost == null) {
						lost = new Vector();
					}
					lost.AddElement(plane);
					salvageAirplanes_.RemoveElementAt(i);
				}
			}
			return lost;
		}

		//================================
		// Aura gauge (percent per character id; 100 raises the aura one level)

		public float[] auraGauges_ = new float[0];

		public void AddAuraGauge(Character chara, float add)
		{
			if (chara == null || chara.id_ < 0) {
				return;
			}
			if (auraGauges_.Length <= chara.id_) {
				float[] gauges = new float[characters_.Length > chara.id_ ? characters_.Length : chara.id_ + 1];
				System.Array.Copy(auraGauges_, gauges, auraGauges_.Length);
				auraGauges_ = gauges;
			}
			auraGauges_[chara.id_] += add;
			while (auraGauges_[chara.id_] >= 100f) {
				auraGauges_[chara.id_] -= 100f;
				chara.AddAura(1);
			}
		}

		/// <summary>
		/// Adds to the gauge of every battle team member.
		/// </summary>
		public void AddAuraGauge(float add)
		{
			for (int i = 0; i < battleTeam_.Length; i++) {
				AddAuraGauge(battleTeam_[i], add);
			}
		}

		/// <summary>
		/// Adds what a card combo gives; the card is kept in auraGaugeUpCardInfo_ to be shown.
		/// </summary>
		public void AddAuraGauge(Character chara, int add, bool silent, Card card)
		{
			AddAuraGauge(chara, add);
			if (!silent) {
				auraGaugeUpCardInfo_ = card;
			}
		}

		/// <summary>
		/// Gauges of characters whose aura is at its top stop at 0.
		/// </summary>
		public void UpdateAuraGauge()
		{
			for (int i = 0; i < auraGauges_.Length && i < characters_.Length; i++) {
				if (characters_[i] != null && characters_[i].auraLevel_ >= 9) {
					auraGauges_[i] = 0f;
				}
			}
		}

		/// <summary>
		/// Draws the aura gauge of each battle team member, one row of 3 pixels each.
		/// </summary>
		public void DrawAuraGauge(Graphics g, int x, int y, bool right)
		{
			int width = 40;
			int bx = right ? x - width : x;
			for (int i = 0; i < battleTeam_.Length; i++) {
				Character chara = battleTeam_[i];
				if (chara == null) {
					continue;
				}
				float gauge = chara.id_ < auraGauges_.Length ? auraGauges_[chara.id_] : 0f;
				int by = y + i * 4;
				g.SetColor(40, 40, 40);
				g.FillRect(bx, by, width, 3);
				g.SetColor(255, 200, 60);
				g.FillRect(bx, by, (int)(width * gauge / 100f), 3);
			}
		}

		/// <summary>
		/// Shows the aura balloon over the field unit of the character.
		/// </summary>
		public void PutAuraFukidashi(Character chara)
		{
			if (field_ == null || field_.myGroup_ == null) {
				return;
			}
			for (int i = 0; i < field_.myGroup_.units_.Length; i++) {
				FieldUnit unit = field_.myGroup_.units_[i];
				if (unit != null && unit.fighter_ != null && unit.fighter_.pilot_ == chara) {
					unit.SetFukidashi(FUKIDASHI_AURA);
				}
			}
		}

		//================================
		// 2D effects in effect_: {type, x, y, frame, value}

		public const int EFFECT_FIREWORKS = 0;
		public const int EFFECT_POINT = 1;
		public const int EFFECT_SURPLUS = 2;
		private const int EFFECT_LIFE = 20;

		public int[] AddEffectFireworks(int x, int y)
		{
			return AddEffect2D(EFFECT_FIREWORKS, x, y, 0);
		}

		public int[] AddEffectPoint(int x, int y, int point)
		{
			return AddEffect2D(EFFECT_POINT, x, y, point);
		}

		public int[] AddEffectSurplus(int x, int y, int money)
		{
			return AddEffect2D(EFFECT_SURPLUS, x, y, money);
		}

		private int[] AddEffect2D(int type, int x, int y, int value)
		{
			int[] effect = new int[] { type, x, y, 0, value };
			effect_.AddElement(effect);
			return effect;
		}

		/// <summary>
		/// Advances every 2D effect one frame.
		/// </summary>
		public void UpdateEffect()
		{
			for (int i = effect_.Size() - 1; i >= 0; i--) {
				UpdateEffect((int[])effect_.ElementAt(i));
			}
		}

		/// <summary>
		/// Advances one 2D effect a frame; it leaves effect_ when its life is over.
		/// </summary>
		public void UpdateEffect(int[] effect)
		{
			effect[3]++;
			if (effect[3] >= EFFECT_LIFE) {
				effect_.RemoveElement(effect);
			}
		}

		/// <summary>
		/// Draws every 2D effect moved by (x, y).
		/// </summary>
		public void DrawEffect(Graphics g, int x, int y)
		{
			for (int i = 0; i < effect_.Size(); i++) {
				DrawEffect(g, x, y, (int[])effect_.ElementAt(i));
			}
		}

		/// <summary>
		/// Draws one 2D effect moved by (x, y).
		/// </summary>
		public void DrawEffect(Graphics g, int x, int y, int[] effect)
		{
			int ex = x + effect[1];
			int ey = y + effect[2];
			int frame = effect[3];
			if (effect[0] == EFFECT_FIREWORKS) {
				// eight sparks flying out
				int r = frame * 2;
				for (int i = 0; i < 8; i++) {
					double a = i * System.Math.PI / 4;
					g.SetColor(255, 120 + (i * 16), 60 + (frame * 8) % 160);
					g.FillRect(ex + (int)(System.Math.Cos(a) * r) - 1, ey + (int)(System.Math.Sin(a) * r) - 1, 2, 2);
				}
			} else {
				// the amount rises a pixel a frame
				string text = effect[0] == EFFECT_POINT ? "+" + effect[4] + "pt" : "+" + form.MyFormBase.YEN(effect[4]);
				g.SetColor(effect[0] == EFFECT_POINT ? unchecked((int)0xFF3C64C8) : unchecked((int)0xFFC88C14));
				g.DrawString(text, ex, ey - frame, Graphics.HCENTER | Graphics.BOTTOM);
			}
		}

		//================================
		// Icons

		/// <summary>
		/// Icon of an enchant: its skill's icon (resCom_ seb 70), else its item's icon; none for
		/// an empty slot (null: 機体の状態一覧 passes its slots past the last enchant).
		/// </summary>
		public void DrawEnchantIcon(Graphics g, int x, int y, Fighter.Enchant enchant)
		{
			if (enchant == null) {
				return;
			}
			if (enchant.skillId_ != -1) {
				resCom_.DrawSeb(g, x, y, 70, skillData_[enchant.skillId_].icon_);
			} else if (enchant.itemId_ != -1) {
				DrawItemIcon(g, x, y, itemData_[enchant.itemId_]);
			}
		}

		/// <summary>
		/// The enchant icon at half size.
		/// </summary>
		public void DrawEnchantMiniIcon(Graphics g, int x, int y, Fighter.Enchant enchant)
		{
			g.PushMatrix(Matrix.Scale(0.5f, 0.5f, x, y));
			DrawEnchantIcon(g, x, y, enchant);
			g.PopMatrix();
		}

		/// <summary>
		/// Compatibility of an airplane with the ground (ground true) or the sea: a gauge of
		/// width with level cells of AirplaneData.HITCONPATITABLE.
		/// </summary>
		public void DrawWideAreaCompati(Graphics g, int x, int y, bool ground, int compati, int width)
		{
			int levels = AirplaneData.HITCONPATITABLE.Length - 1;
			g.SetColor(60, 60, 60);
			g.DrawRect(x, y, width - 1, 5);
			if (ground) {
				g.SetColor(150, 110, 60);
			} else {
				g.SetColor(60, 110, 200);
			}
			g.FillRect(x + 1, y + 1, levels <= 0 ? 0 : (width - 2) * compati / levels, 4);
		}

		//================================
		// Emblems (resCom_ seb RESCOM_EMBLEM, frame = emblem image id)

		public const int RESCOM_EMBLEM = 139;
		// {width, height} of each emblem size
		private static readonly int[][] EMBLEM_SIZES = {
			new int[] { 32, 32 }, new int[] { 24, 24 }, new int[] { 16, 16 }, new int[] { 48, 48 },
		};

		public int[] GetEmblemSize(int size)
		{
			return EMBLEM_SIZES[Clamp(size, 0, EMBLEM_SIZES.Length - 1)];
		}

		public void DrawEmblem(Graphics g, int x, int y, int emblem, int type)
		{
			DrawEmblem(g, x, y, emblem, type, 100);
		}

		/// <summary>
		/// Draws an emblem centred on (x, y), at scale percent, turned a quarter when type is 1.
		/// </summary>
		public void DrawEmblem(Graphics g, int x, int y, int emblem, int type, int scale)
		{
			if (emblem < 0) {
				return;
			}
			Image image = GetEmblemImage(emblem, type, 0, 0, scale, scale);
			if (image != null) {
				g.DrawImage(image, x - image.GetWidth() / 2, y - image.GetHeight() / 2);
			}
		}

		/// <summary>
		/// Renders an emblem of the given size into image at (x, y), scaled by percent, turned a
		/// quarter when rotate.
		/// </summary>
		public void DrawEmblem(Image image, int x, int y, int emblem, int size, int scaleX, int scaleY, bool rotate)
		{
			int[] sizeData = GetEmblemSize(size);
			bririlin.unity.graphics.Offscreen.Render(image, (Graphics g, bririlin.unity.graphics.Offscreen offscreen) =>
			{
				int w = rotate ? sizeData[1] : sizeData[0];
				int h = rotate ? sizeData[0] : sizeData[1];
				g.PushMatrix(Matrix.Scale(scaleX / 100f, scaleY / 100f, x, y));
				if (rotate) {
					g.PushMatrix(Matrix.Rotate(90f, x + w / 2, y + h / 2));
				}
				resCom_.DrawSeb(g, x + w / 2, y + h / 2, RESCOM_EMBLEM, emblem);
				if (rotate) {
					g.PopMatrix();
				}
				g.PopMatrix();
				return true;
			});
		}

		/// <summary>
		/// Constants written by name in the parts: form ids, area ids, event ids and rates.
		/// </summary>
		public static class FormConst
		{
			public const int FORMID_MAIN = 2;		// GameForm
			public const int FORMID_FIELD = 3;		// FieldForm
			public const int FORMID_BATTLE = 4;		// BattleForm
			public const int FORMID_STAGE = 7;		// RunwayForm
			public const int FORMID_ADVERTISE = form.SubForm.TYPE_NEW_FIELD;	// SubForm type that announces its area_ (新しい地域)
		}

		public static class FieldConst
		{
			// the guerrilla areas
			public const int AREAID_GACHINKO = AreaData.ID_MEDAL;
			public const int AREAID_SARLLET = AreaData.ID_EGG;
		}

		public static class CommuData
		{
			public const int COMMU_GUERRILLA_APPEAR = EVENT_GUERRILLA_APPEAR;
			public const int COMMU_SARLLET_CLOSE = EVENT_GUERRILLA_HIDE;
		}

		public static class ArenaConst
		{
			// GetArenaRate results; events 612 + rate tell them
			public const int SCORE_LOSE = 0;
			public const int SCORE_SOSO = 1;
			public const int SCORE_PERFECT = 2;
		}

		public static class GameConst
		{
			public const int MAX100 = 100;
		}

		private static int[][] MakeTouchGuideParams()
		{
			// every guide points at the right soft key and no menu
			int[][] table = new int[31][];
			for (int i = 0; i < table.Length; i++) {
				table[i] = new int[] { 0, -1 };
			}
			return table;
		}

		private static string[] MakeSoftLabels()
		{
			string[] labels = new string[60];
			for (int i = 0; i < labels.Length; i++) {
				labels[i] = "";
			}
			labels[1] = "決定";
			labels[2] = "閉じる";
			labels[3] = "戻る";
			labels[7] = "次へ";
			labels[8] = "メニュー";
			labels[15] = "はい";
			labels[16] = "いいえ";
			labels[9] = "自分";
			labels[10] = "上位";
			labels[19] = "終了";
			// the applicants' list ends the recruiting (20); a contract's list of members (34); the
			// right key of a mercenary's expired contract (SubForm 87) ends it (35)
			labels[20] = "募集終了";
			labels[34] = "メンバー";
			labels[35] = "契約終了";
			labels[29] = "退却";
			// the trunk's lists of planes to store or take out (SubForm 194, 195) close with 22
			labels[22] = "完了";
			// the field's left key opens 機体の状態一覧 (SubForm 93)
			labels[37] = "状態";
			labels[39] = "撮影";
			labels[42] = "選択";
			// the lobby's left key fetches its list again (the arena's ranking page its ranking)
			labels[49] = "更新";
			labels[51] = "情報";
			// the arena's left key opens its log at the ranking page
			labels[54] = "ランキング";
			return labels;
		}
	}
}
