/*
 * Declares the constants and instance fields for the partial class SubForm, which derives from
 * MyFormBase and implements JRunnable; no methods are declared in these lines. The TYPE_ codes
 * name the screen kinds that type_ can hold, and the MENU_, DLGID_, THMODE_ and other prefixed
 * groups give integer codes for menu entries, dialogs and background-thread jobs. The instance
 * fields hold one form's working state: selection, scrolling and paging, text, per-screen data
 * references, and a set of th-prefixed fields declared beside a JThread. Everything is an int,
 * object or array, so the compiler never checks that a stored value belongs to the group its name
 * suggests.
 */
using System;
using System.Threading;
using java.lang;
using java.util;
using bririlin.unity.ui;
using bririlin.unity.graphics;
using game.room;
using game.@field;
using game;
using system;
using system.form;
using system.billing;
using system.billing.ui;
using data;

namespace form {
    public partial class SubForm : MyFormBase, JRunnable {
#region Static
	/// <summary>
	/// Screen-type codes for type_. Being public const, each value is copied into any assembly that
	/// references it at compile time, so renumbering one means rebuilding those assemblies as well
	/// as this one.
	/// </summary>
	public const int TYPE_TALK=0;
	public const int TYPE_DIALOG=1;
	public const int TYPE_MAIN_MENU=2;
	public const int TYPE_ACTION_MENU=3;
	public const int TYPE_SYSTEM_MENU=4;
	public const int TYPE_SAVE_MENU=5;
	public const int TYPE_TEAM_MENU=6;
	public const int TYPE_EVENT=7;
	public const int TYPE_CONFIG=8;
	public const int TYPE_MANUAL=9;
	public const int TYPE_SAVE=10;
	public const int TYPE_NEWS=11;
	public const int TYPE_WAIT=12;
	public const int TYPE_CLEARPOINT=13;
	public const int TYPE_NO_MYMENU=14;
	public const int TYPE_CHARA_INFO=15;
	public const int TYPE_CHARA_RECRUIT=16;
	public const int TYPE_CHARA_LAYOFF=17;
	public const int TYPE_CHARALIST=18;
	public const int TYPE_AIRPLANE_INFO=19;
	/// <summary>
	/// The numbering jumps from 19 to 21 here, so no constant in this list has the value 20; code
	/// that treats the codes as dense array indices would see an unused slot there.
	/// </summary>
	public const int TYPE_PUMPKIN_SHOP=21;
	public const int TYPE_GET_AIRPLANE=22;
	public const int TYPE_BOARD_AIRPLANE=23;
	public const int TYPE_EQUIP_PARTS=24;
	public const int TYPE_EQUIP_ARMS=25;
	public const int TYPE_FIELD_SELECT=26;
	public const int TYPE_STAGE_SELECT=27;
	public const int TYPE_AIRPLANE_LIST=28;
	public const int TYPE_BOARD_AIRPLANELIST=29;
	public const int TYPE_QUEST_LIST=30;
	public const int TYPE_QUEST_INFO=31;
	public const int TYPE_NOTICE=32;
	public const int TYPE_WORKSHOP=33;
	public const int TYPE_IMPROVE_PLANE_SELECT=34;
	public const int TYPE_IMPROVE_PLANE=35;
	public const int TYPE_WORKSHOP_START=36;
	public const int TYPE_REINFORCE_PARTS_SELECT=37;
	public const int TYPE_REINFORCE_PARTS_ITEM=38;
	public const int TYPE_REINFORCE_PARTS=39;
	public const int TYPE_REINFORCE_REMOVE=40;
	public const int TYPE_REINFORCE_FINISH=41;
	public const int TYPE_LABORATORY=42;
	public const int TYPE_QUEST_PRIZE=43;
	public const int TYPE_PILOT_SELECT=44;
	public const int TYPE_CONSORT_SELECT=45;
	public const int TYPE_EQUIP_SKILL=46;
	public const int TYPE_ACQUIRE_SKILL=47;
	public const int TYPE_DYMMY2=48;
	public const int TYPE_CHARA_JOB=49;
	public const int TYPE_JOB_SELECT=50;
	public const int TYPE_SKILL_SELECT=51;
	public const int TYPE_SKILL_CHARA=52;
	public const int TYPE_ARMS_SELECT=53;
	public const int TYPE_TARGET_SELECT=54;
	public const int TYPE_ESCAPE_SELECT=55;
	public const int TYPE_CREATE_PC=56;
	public const int TYPE_EMPLOY=57;
	public const int TYPE_TRAINING=58;
	public const int TYPE_RANKUP=59;
	public const int TYPE_NEW_FIELD=60;
	public const int TYPE_IMPROVE_CONFIRM=61;
	public const int TYPE_IMPROVE_FINISH=62;
	public const int TYPE_REINFORCE_CONFIRM=63;
	public const int TYPE_ADVENTURE_RESULT=64;
	public const int TYPE_SE_BOOK=65;
	public const int TYPE_SALVAGE=66;
	public const int TYPE_DUMMY1=67;
	public const int TYPE_REPAIR_FINISH=68;
	public const int TYPE_SALE_PLANE_SELECT=69;
	public const int TYPE_LOTTERY_SELECT=70;
	public const int TYPE_LOTTERY=71;
	public const int TYPE_TOWN=72;
	public const int TYPE_TOWN_SHOP=73;
	public const int TYPE_ANALYZE=74;
	public const int TYPE_ANALYZE_ITEM=75;
	public const int TYPE_ANALYZE_CONFIRM=76;
	public const int TYPE_ANALYZE_FINISH=77;
	public const int TYPE_TEAM_INFO=78;
	public const int TYPE_LVUP_TECHNOLOGY_LIST=79;
	public const int TYPE_LVUP_TECHNOLOGY_CONFIRM=80;
	public const int TYPE_BELONGINGS=81;
	public const int TYPE_CREATE_PUPIL=82;
	public const int TYPE_MERCENARY_REQUIRE=83;
	public const int TYPE_TEAM_REGIST=84;
	public const int TYPE_EMBLEM_SELECT=85;
	public const int TYPE_RECRUIT_LIST=86;
	public const int TYPE_MERCENARY_EXPIRED=87;
	public const int TYPE_CONTRACT_CONTINUE=88;
	public const int TYPE_LOGIN=89;
	public const int TYPE_POWERUP_CHARA_PLAN=90;
	public const int TYPE_POWERUP_CHARA_EXEC=91;
	public const int TYPE_LUNCH_SELECT=92;
	public const int TYPE_FIGHTER_STATUS_LIST=93;
	public const int TYPE_FIGHTER_STATUS=94;
	public const int TYPE_ADVENTURE_PLAN=95;
	public const int TYPE_LOGIN_NEWS=96;
	public const int TYPE_PLANE_SHOP=97;
	public const int TYPE_WEAPON_SHOP=98;
	public const int TYPE_CUSTOM_SHOP=99;
	public const int TYPE_PAWN_SHOP=100;
	public const int TYPE_FLOOR_EDIT=101;
	public const int TYPE_FLOOR_INFO=102;
	public const int TYPE_FLOOR_BUILD=103;
	public const int TYPE_CREATE_FLOOR_SELECT=104;
	public const int TYPE_SWEEP_ITEM=105;
	public const int TYPE_CHOOSE_PARTS_SE=106;
	public const int TYPE_CHOOSE_PARTS_ATTRIBUTE=107;
	public const int TYPE_PAINT_COLOR=108;
	public const int TYPE_PAINT_PLANE=109;
	public const int TYPE_PAINT_EXEC=110;
	public const int TYPE_PUPIL_MANAGER=111;
	public const int TYPE_PUPIL_SELECT=112;
	public const int TYPE_PUPIL_DELETE=113;
	public const int TYPE_MEDAL_SHOP	= 114;
	public const int TYPE_CONSORT_RESULT	= 115;
	public const int TYPE_AIRPLANE_BOOKLIST	= 116;
	public const int TYPE_ADD_FLOOR	= 117;
	public const int TYPE_NEW_FLOOR = 118;
	public const int TYPE_NEW_LUNCH = 119;
	public const int TYPE_CARD_SELECT = 120;
	public const int TYPE_CARD_REPAINT = 121;
	public const int TYPE_TOWN_GROWTH = 122;
	public const int TYPE_ADV_SPECIAL_BONUS = 123;
	public const int TYPE_NEW_TRAINING = 124;
	public const int TYPE_AUTO_SAVE = 125;
	public const int TYPE_GIFT = 126;
	public const int TYPE_DECORATION_LIST = 127;
	public const int TYPE_DECORATION_INFO = 128;
	public const int TYPE_RATING_UP = 129;
	public const int TYPE_ACQUIRE_DECORATION = 130;
	public const int TYPE_BELL_FIELD = 131;
	public const int TYPE_BELL_STAGE = 132;
	public const int TYPE_BELL_EXEC = 133;
	public const int TYPE_NEW_AIRPLANE = 134;
	public const int TYPE_NEW_PARTS = 135;
	public const int TYPE_PUPIL_SELECT_LIST = 136;
	public const int TYPE_PUPIL_DELETE_LIST = 137;
	public const int TYPE_DEBUG_TIMEADVANCE = 138;
	public const int TYPE_MINSTREL = 139;
	public const int TYPE_LOGIN_BONUS = 140;
	public const int TYPE_BUY_PLANE_SELECT = 141;
	public const int TYPE_PLANE_COMMAND_MENU = 142;
	public const int TYPE_CHARA_COMMAND_MENU = 143;
	public const int TYPE_PLANE_SORT_MENU = 144;
	public const int TYPE_SALEPLANE_LIST = 145;
	public const int TYPE_ESTIMATE_BONUS = 146;
	public const int TYPE_ATTRIBUTE_CHART = 147;
	public const int TYPE_TOWN_INFO = 148;
	public const int TYPE_ENDING = 149;
	public const int TYPE_AIRPLANE_BOOK = 150;
	public const int TYPE_EQUIP_ITEM = 151;
	public const int TYPE_DYMMY = 152;
	public const int TYPE_TOOL_SHOP = 153;
	public const int TYPE_INVENTORY_SELECT = 154;
	public const int TYPE_USE_INVENTORY_SELECT = 155;
	public const int TYPE_USE_TOOL_SELECT = 156;
	public const int TYPE_USE_TOOL_CHARA = 157;
	public const int TYPE_USE_TOOL = 158;
	public const int TYPE_PARTS_LIST = 159;
	public const int TYPE_COMPOSE_MENU = 160;
	public const int TYPE_COMPOSE_PLANE_SELECT = 161;
	public const int TYPE_COMPOSE_PARTS_SELECT = 162;
	public const int TYPE_COMPOSE_MATERIAL = 163;
	public const int TYPE_COMPOSE_EXECUTE = 164;
	public const int TYPE_CHALLENGE_AREA = 165;
	public const int TYPE_LOBBY = 166;
	public const int TYPE_CONTACT = 167;
	public const int TYPE_CREATURE_LIST = 168;
	public const int TYPE_CREATURE_BOOK = 169;
	public const int TYPE_PHOTO_BONUS = 170;
	public const int TYPE_MARKET_NOTES = 171;
	public const int TYPE_BILLING_ERR = 172;
	public const int TYPE_BUY_BILLING_ITEM = 173;
	public const int TYPE_RECEIVED_MARKET = 174;
	public const int TYPE_RECEIVED_INSTALLBONUS = 175;
	public const int TYPE_WAIRO_GIFT = 176;
	public const int TYPE_GUEST = 177;
	public const int TYPE_KIYAKU = 178;
	public const int TYPE_ACQUIRE_SKILL_TRY = 179;
	public const int TYPE_MEDAL_SHOP2 = 180;
	public const int TYPE_LOST_PLANE = 181;
	public const int TYPE_LOST_COMMAND_MENU = 182;
	public const int TYPE_MARKET_RIREKI = 183;
	public const int TYPE_WAPPEN_DETAIL = 184;
	public const int TYPE_BUILD_CONFIRM = 185;
	public const int TYPE_BUILD_FINISH = 186;
	public const int TYPE_WORK_SPEEDUP = 187;
	public const int TYPE_TECHNOLOGY_LVUP = 188;
	public const int TYPE_DIALOG_MEDAL = 189;
	public const int TYPE_DIALOG_STAMINA = 190;
	public const int TYPE_DIALOG_MONEY = 191;
	public const int TYPE_DIALOG_INSTALL = 192;
	public const int TYPE_TRUNK_ROOM = 193;
	public const int TYPE_TRUNK_PUSH_LIST = 194;
	public const int TYPE_TRUNK_POP_LIST = 195;
	public const int TYPE_TRUNK_PUSH_SELECT = 196;
	public const int TYPE_TRUNK_POP_SELECT = 197;
	public const int TYPE_SALE_PLANE_SELECT2 = 198;
	public const int TYPE_FRIEND_INVITE = 199;
	public const int TYPE_TRIAL_LIST = 200;
	public const int TYPE_TRIAL_RESULT = 201;
	public const int TYPE_COMPENSATION = 202;
	public const int TYPE_ARENA = 203;
	public const int TYPE_ARENA_PLAN = 204;
	public const int TYPE_ARENA_RESULT = 205;
	public const int TYPE_ARENA_LOG = 206;
	public const int TYPE_ARENA_REVANGE = 207;
	public const int TYPE_ARENA_CHARA_INFO = 208;
	public const int TYPE_ARENA_AIRPLANE_INFO = 209;
	public const int TYPE_ARENA_EXPLAIN = 210;

    /// <summary>
    /// These three take the highest values in the list, ending at 213, and are indented with spaces
    /// where the rest use tabs.
    /// </summary>
    public const int TYPE_ITEM_TEST				= 211;
    public const int TYPE_JOB_TEST				= 212;
    public const int TYPE_METHODLOAD			= 213;

	#endregion
#region Vals
	/// <summary>
	/// Not initialized, so a new SubForm holds 0 here, which is TYPE_TALK, until something assigns
	/// a type.
	/// </summary>
	public int type_;
#endregion
#region Event
	/// <summary>
	/// Menu command codes, running without gaps from 0 to 47. They reuse the same small numbers as
	/// the TYPE_ codes, so a MENU_ value and a TYPE_ value can only be told apart by the field they
	/// are stored in.
	/// </summary>
	public const int MENU_SYSTEM=0;
	public const int MENU_SAVE=1;
	public const int MENU_CONFIG=2;
	public const int MENU_TUTORIAL=3;
	public const int MENU_RANKING=4;
	public const int MENU_EXIT=5;
	public const int MENU_CONTINUE=6;
	public const int MENU_NEWGAME=7;
	public const int MENU_DELETE=8;
	public const int MENU_TITLE=9;
	public const int MENU_MEMBER=10;
	public const int MENU_ADVENTURE=11;
	public const int MENU_RECRUIT=12;
	public const int MENU_LAYOFF=13;
	public const int MENU_HANGAR=14;
	public const int MENU_REINFORCE_PARTS=15;
	public const int MENU_ACTION=16;
	public const int MENU_TEAM=17;
	public const int MENU_FRIEND=18;
	public const int MENU_TEAM_INFO=19;
	public const int MENU_BELONGINGS=20;
	public const int MENU_PLANE_LIST=21;
	public const int MENU_ANALYZE=22;
	public const int MENU_TECHNOLOGY=23;
	public const int MENU_AIRPLANE_BOOK=24;
	public const int MENU_PURCHASE=25;
	public const int MENU_RENAME=26;
	public const int MENU_CHARA_LAYOFF=27;
	/// <summary>
	/// The eight sort commands occupy the consecutive values 28 to 35, so a range test or an offset
	/// from MENU_SORT_AP covers them all; inserting a value inside this run would break such
	/// arithmetic.
	/// </summary>
	public const int MENU_SORT_AP=28;
	public const int MENU_SORT_FUEL=29;
	public const int MENU_SORT_SPEED=30;
	public const int MENU_SORT_AIM=31;
	public const int MENU_SORT_MIBILITY=32;
	public const int MENU_SORT_DEFENSE=33;
	public const int MENU_SORT_TYPE=34;
	public const int MENU_SORT_LEVEL=35;
	public const int MENU_SP=36;
	public const int MENU_SE_BOOK=37;
	public const int MENU_ATTR_CHART=38;
	public const int MENU_USE_ITEM=39;
	public const int MENU_COMPOSE=40;
    public const int MENU_COMPOSE_AIRPLANE=41;
    public const int MENU_COMPOSE_PARTS=42;
    public const int MENU_CREATURE_BOOK=43;
    public const int MENU_JOB_CHANGE=44;
    public const int MENU_COMMAND_PURCHASE=45;
    public const int MENU_COMMAND_MEDALGET=46;
    public const int MENU_COMMAND_TRUNK=47;
#endregion
#region Message
		/// <summary>
		/// Two button labels joined by a tab character, so splitting on the tab yields exactly two
		/// entries.
		/// </summary>
		public const string BUTTONSTR_HAI_IIE="はい\tいいえ";
#endregion
#region Variables
	/// <summary>
	/// Plain ints default to 0, so scrolling starts at the top and the old value matches the
	/// current one until either is changed.
	/// </summary>
	int scrollValue_;
	int scrollSelect_;
	int oldScrollValue_;
	public bool untilActiveHide_;
	public int select_;
	int select2_;
	/// <summary>
	/// Arrays declared without an initializer start as null and must be allocated before use; the
	/// same holds for every array and object field below that has no initializer.
	/// </summary>
	int[] selects_;
	int x_, y_;
	/// <summary>
	/// Three independent counters, all starting at 0.
	/// </summary>
	int frame_, frame2_, frame3_;
	TextLayout textLay_;
	/// <summary>
	/// Jagged: each inner row is a separate array that can have its own length or still be null.
	/// </summary>
	int[][] menus_;
	string[] selectButtons_;
	/// <summary>
	/// Public general-purpose slots whose meaning is not fixed by their declaration; valueL1_ and
	/// valueL2_ are long where these four are int.
	/// </summary>
	public int value1_, value2_, value3_, value4_;
	public long valueL1_, valueL2_;
	public int mode_;
	public bool switch1_;
	/// <summary>
	/// Typed as object, so a reader has to cast to the stored type, and a wrong cast fails at run
	/// time rather than compile time.
	/// </summary>
	public object object_;
	bool invalidKey_;
	int focus_;
	// the minimap's scale in percent, unscaled till DynamicRender first draws the map
	int minimapScale_ = 100;
	Image imgTmp_;
	public string text_;
	/// <summary>
	/// text_ holds one string and textAry_ an array of them; both are public and null until set.
	/// </summary>
	public string[] textAry_;
	/// <summary>
	/// textIdx_ and pagesNum_ start at 0, as do page_ and oldPage_ below, so the current and
	/// previous page compare equal on a fresh form.
	/// </summary>
	int textIdx_,pagesNum_;
	public int page_;
	int oldPage_;
	public int humanCharaIndex_;
	string talkArg_;
	int nextIndex_;
	FriendForm friend_;
	public Character chara_;
	public data.ItemData itemData_;
	public Item item_;
	public Airplane airplane_;
	public Parts parts_;
	public AreaData area_;
	public StageData stage_;
	public Quest quest_;
	public QuestData qdata_;
	public HangarFloor floor_;
	public FloorData floorData_;
	public SkillData skill_;
	public Card card_;
	public Fighter fighter_;
	public Fighter[] fighters_;
	public BattleTarget battleTarget_;
	/// <summary>
	/// A jagged table of targets; each inner array is allocated on its own and may differ in
	/// length.
	/// </summary>
	public BattleTarget[][] battleTargets_;
	public TrainingData training_;
	public FieldUnit unit_;
	public EmblemData embelm_;
	/// <summary>
	/// Fully qualified through the escaped field namespace, so this Viewport cannot be confused
	/// with any other imported type of that name.
	/// </summary>
	public game.@field.Viewport viewport_;
	public TownData town_;
	public LotData lot_;
	public DecorationData decoration_;
	public HangarFloor[][] floorTable_;
	public Parts.ReinforceSlot reinSlot_;
	public TechnologyData technology_;
	public DataPack data_;
	public ArenaLog arenaLog_;

	public int buildFrame_;
	public int workerFrame_;

	int pressFrame_;
	public int[] list1_;
	public int[] list2_;
	public int[] list3_;
	public int[] list4_;
	public int[] list5_;
	public int[][] qlist1_;
	public int[][] qlist2_;
	public int[][] qlist3_;
	/// <summary>
	/// Three levels of jagged arrays, so each of the two inner levels needs its own allocation
	/// before indexing.
	/// </summary>
	public int[][][] clist1_;
	public int[][][] clist2_;
	public int[] confirm_;
	public long[][] qlistL1_;
	public long[][] qlistL2_;
	public int[][] adventureInventory_;
	public int[][] equipPartsCategories_;
	public int[] tabs_;
	public int tab_;
	/// <summary>
	/// These Vectors take no type argument, so they hold plain objects and every read needs a cast.
	/// </summary>
	public java.util.Vector ary1_;
	public java.util.Vector ary2_;
	public java.util.Vector ary3_;
	/// <summary>
	/// An array of Vectors: allocating the array leaves each element null until a Vector is stored
	/// in it.
	/// </summary>
	public java.util.Vector[] aryList_;
	public java.util.Vector[][] aryTable_;
	public java.util.Vector task_;
	bool checkBackupBgm_;
	public int backupBgm_;
	/// <summary>
	/// bool arrays default every element to false once allocated.
	/// </summary>
	public bool[] selectList_;
	public game.DelayEvent delayEvent_;
	public bool forceDraw_;
	public ApplyTask applyTask_;
	public BillingItem billingItem_;
	public string[] marketNotes_;
	bool skipUpdateBillingSales_;
	string password_;
    /// <summary>
    /// Static, so a single value is shared by every SubForm instance rather than kept per form.
    /// </summary>
    public static bool admobSkipPurchase_;
    public int acquireSKillMedal_;
    game.ui.HarvestPanel harvestPanel_;
	#endregion
#region Constant
	/// <summary>
	/// The second frame count, 50, is exactly twice the first, 25.
	/// </summary>
	const int MAKET_ITEM_GET_END_FRAME=25;
	const int MAKET_ITEM_GET_END_FRAME2=50;
	const int POWERUP_SLOT=5;
	/// <summary>
	/// Private const ints, fixed at compile time; TOUCH_MARGIN2 at 2 is half of TOUCH_MARGIN at 4.
	/// </summary>
	const int TOUCH_MARGIN=4;
	const int TOUCH_MARGIN2=2;
	/// <summary>
	/// A family of per-screen size constants that differ only in value, ranging from 3 to 8.
	/// </summary>
	const int SHOW_CHARALIST_H=6;
	const int SHOW_SHOP_H=5;
	const int SHOW_PARTS_H=6;
	const int SHOW_FIELD_H=4;
	const int SHOW_PLANE_H=6;
	const int SHOW_QUEST_H=4;
	const int SHOW_SE_H=7;
	const int SHOW_REINFORCE_H=5;
	const int SHOW_DEVITEM_H=6;
	const int SHOW_EQUIP_SKILL_H=6;
	const int SHOW_TRAINING_H=5;
	const int SHOW_SALVAGE_H=5;
	const int SHOW_ANALYZE_H=5;
	const int SHOW_LAB_PLANE_H=6;
	const int SHOW_LAB_PARTS_H=6;
	const int SHOW_TECHNOLOGY_H=8;
	const int SHOW_BELONGINGS_H=6;
	/// <summary>
	/// The only W constant in the group; paired with SHOW_EMBLEM_H it gives a 2 by 6 layout, 12
	/// cells if the two are multiplied.
	/// </summary>
	const int SHOW_EMBLEM_W=2;
	const int SHOW_EMBLEM_H=6;
	const int SHOW_PUPILBONUS_H=3;
	const int SHOW_USEITEM_H=5;
	const int SHOW_LUNCH_H=5;
	const int SHOW_STATUS_H=4;
	const int SHOW_FLOOR_H=4;
	const int SHOW_PLANE_BOOK_H=6;
	const int SHOW_ACQUIRE_SKILL_H=5;
	const int SHOW_PUPIL_H=4;
	const int SHOW_SELIST_H=6;
	const int SHOW_TOWNINFO_H=5;
	const int SHOW_EQUIP_ITEM_H=6;
	const int SHOW_CARGO_H=6;
	const int SHOW_USETOOL_H=5;
	const int SHOW_MATERIAL_H=5;
	const int SHOW_LOBBY_H=7;
	const int SHOW_CREATURE_H=6;
	const int SHOW_RIREKI_H=7;
	const int SHOW_ARENALOG_H=4;
	const int SHOW_ARENA_RANKING_H=7;
	/// <summary>
	/// EVENT_END equals 7, the count of the seven codes 0 to 6 before it, so it can size an array
	/// or bound a loop over them.
	/// </summary>
	public const int EVENT_HAPPY=0;
	public const int EVENT_UNHAPPY=1;
	public const int EVENT_SPECIAL=2;
	public const int EVENT_PLANE=3;
	public const int EVENT_PRIZE=4;
	public const int EVENT_CRACK=5;
	public const int EVENT_TECK=6;
	public const int EVENT_END=7;
	/// <summary>
	/// Parallel arrays declared side by side; nothing in the declaration keeps their lengths equal.
	/// </summary>
	int[] eventIds_;
	int[] eventAnim_;
	string[] eventTexts_;
	int jingle_;
	/// <summary>
	/// Each RES group restarts at 0, so the same number means a different slot in each group and
	/// only makes sense against the resource set for that event.
	/// </summary>
	const int RESHAPPY_BG=0;
	const int RESHAPPY_CHARA=1;
	const int RESSPECIAL_BG=0;
	const int RESSPECIAL_BOX=1;
	const int RESSPECIAL_MINI00=2;
	const int RESSPECIAL_MINI01=3;
	const int RESPRIZE_BG=0;
	const int RESPRIZE_AUDIENCE1=1;
	const int RESPRIZE_AUDIENCE2=2;
	const int RESPRIZE_STAFF_L=3;
	const int RESPRIZE_STAFF_R=4;
	const int RESPRIZE_PRESIDENT_L=5;
	const int RESPRIZE_PRESIDENT_R=6;
	const int RESPRIZE_CREW_L=7;
	const int RESPRIZE_CREW_R=8;
	const int RESPRIZE_CLASSSUP=9;
	const int RESPRIZE_MEDAL=10;
	const int RESCRACK_BG=0;
	const int RESCRACK_MINAKO=1;
	const int RESCRACK_EFFECT=2;
	const int RESCRACK_CASHBOX=3;
	const int RESTECK_MINAKO=0;
	/// <summary>
	/// One ResourceManager per array element; elements stay null until assigned.
	/// </summary>
	ResourceManager[] resEvents_;
	int saveState_;
	public int arg1_, arg2_, arg3_;
	public int wait_;
	public int waitArg_;
	bool inputMode_;
	int inputFig_;
	/// <summary>
	/// TALKTYPE_FIGHTER is set apart at 99, away from the consecutive values 0 to 5.
	/// </summary>
	public const int TALKTYPE_HUMAN=0;
	public const int TALKTYPE_CONSORT=1;
	public const int TALKTYPE_CREATURE=2;
	public const int TALKTYPE_STAFF=3;
	public const int TALKTYPE_COOP=4;
	public const int TALKTYPE_OTHER_TEAM=5;
	public const int TALKTYPE_FIGHTER=99;
	public int talkType_;
	public Fighter talkFighter_;
	public long touchInvalidTime_;
	public bool skipLock_;
	/// <summary>
	/// Page-index groups that each restart at 0; PLANELISTPAGE_END and AIRPLANEINFO_END equal the
	/// counts of the values before them, 7 and 3.
	/// </summary>
	const int CHARAINFOPAGE_MAIN=0;
	const int CHARAINFOPAGE_EQUIP=1;
	const int CHARAINFOPAGE_ABILITY=2;
	const int CHARALISTPAGE_MAIN=0;
	const int CHARALISTPAGE_STATUS1=1;
	const int CHARALISTPAGE_STATUS2=2;
	const int CHARALISTPAGE_RECRUIT = 3;
	const int PLANELISTPAGE_MAIN=0;
	const int PLANELISTPAGE_SPECK=1;
	const int PLANELISTPAGE_DEFFENSE=2;
	const int PLANELISTPAGE_ARMS=3;
	const int PLANELISTPAGE_PARTS=4;
	const int PLANELISTPAGE_SPECIAL=5;
	const int PLANELISTPAGE_SALE=6;
	const int PLANELISTPAGE_END=7;
	const int AIRPLANEINFO_MAIN=0;
	const int AIRPLANEINFO_PARTS=1;
	const int AIRPLANEINFO_EFFECT=2;
	const int AIRPLANEINFO_END=3;
	const int PARTSLIST_MAIN=0;
	const int PARTSLIST_SPECK=1;
	const int PARTSLIST_REINFORCE=2;
	/// <summary>
	/// Typed as object, so it can hold any value and must be cast before its members can be used.
	/// </summary>
	object specialEffectAirplane_;
	int[][] specialEffectList_;
	int[][][] specialEffectTable_;
	int specialEffectFrame_;
	int specialEffectRowNum_, specialEffectLineNum_;

	/// <summary>
	/// LABOMENU_END is 6, the number of entries 0 to 5, usable as an array size or loop bound.
	/// </summary>
	const int LABOMENU_IMPROVE=0;
	const int LABOMENU_REINFORCE=1;
	const int LABOMENU_ANALYZE=2;
	const int LABOMENU_TECHNOLOGY=3;
	const int LABOMENU_PUPIL_SELECT=4;
	const int LABOMENU_PUPIL_DELETE=5;
	const int LABOMENU_END=6;

	Character[] consortList_;
	/// <summary>
	/// Four state codes 0 to 3, declared beside thState_; as an int field it starts at 0,
	/// THSTATE_NONE.
	/// </summary>
	const int THSTATE_NONE=0;
	const int THSTATE_RUN=1;
	const int THSTATE_OK=2;
	const int THSTATE_NG=3;
	JThread th_;
	/// <summary>
	/// The full name System.Exception pins the .NET exception type regardless of which imported
	/// namespace also declares a type of that name.
	/// </summary>
	System.Exception thExp_;
	int thState_;
	/// <summary>
	/// The job codes run 0 to 10 and then jump to 14, so 11, 12 and 13 have no constant in this
	/// group.
	/// </summary>
	const int THMODE_CONSORT=0;
	const int THMODE_DEPARTURE=1;
	const int THMODE_LOTTERY=2;
	const int THMODE_TEAM_REGIST=3;
	const int THMODE_RECRUIT = 4;
	const int THMODE_MERCENARY=5;
	const int THMODE_PAINT=6;
	const int THMODE_FRIEND=7;
	const int THMODE_ESTIMATE=8;
	const int THMODE_REGIST_SCORE=9;
	const int THMODE_CHALLENGE=10;
	const int THMODE_LOBBY_ENTER=14;
	const int THMODE_LOBBY_UPDATE=15;
	const int THMODE_LOBBY_WANTED=16;
	const int THMODE_LOBBY_WANTED_CANCEL=17;
	const int THMODE_LOBBY_UPDATE_COOP=18;
	const int THMODE_LOBBY_UPDATE_COOP_ASYNC=19;
	const int THMODE_BILLING_LIST=20;
	const int THMODE_BILLING_PURCHASE=21;
	const int THMODE_COMPENSATION=22;
	const int THMODE_LOTTERY_SAMPLE=23;
	const int THMODE_ARENA_SEARCH=24;
	const int THMODE_ARENA_RANKING=25;
	/// <summary>
	/// thMode_ starts at 0, which equals THMODE_CONSORT; thArgument_ and thResult_ are untyped
	/// objects and need casts.
	/// </summary>
	int thMode_;
	object thArgument_;
	object thResult_;
	/// <summary>
	/// Defaults to false.
	/// </summary>
	bool thInterrupt_;
	static System.Threading.ThreadStart cq;
	static System.Threading.ThreadStart ct;
	string[] downloadAirplaneResourceFiles_;
	Airplane downloadAirplane_;
	
	/// <summary>
	/// A long timestamp alongside an int frame counter, both starting at 0.
	/// </summary>
	long threadBeginTime_;
	int threadFrame_;
	
	string[] compensation_;

	public ArenaTeam[] arenaTeams_;
	public ArenaTeam[] arenaNewTeams_;
	public ArenaTeam arenaTeam_;
	/// <summary>
	/// Jagged arrays of ranking records; the top-rank limit declared just below is 30.
	/// </summary>
	ArenaRankingRecord[][] arenaRanking_;
	ArenaRankingRecord[][] arenaRankingNew_;
	bool requestArenaRanking_;
	bool arenaRankingSucceed_;
	const int ARENATOPRANK_MAX=30;
	
	/// <summary>
	/// Static, so one SubForm reference is shared across all instances and stays reachable for as
	/// long as it is stored here.
	/// </summary>
	static SubForm methodLoad_;
	static System.Threading.ThreadStart cu;
	
	public bool trainingBigBonus_;
	public int trainingBigBonusFrame_;

	/// <summary>
	/// Public limit of 50.
	/// </summary>
	public const int CREATEPC_STATUS_MAX=50;
	/// <summary>
	/// Slot indices into a per-object int array: LOTPARAM_END is 11, one more than the last slot
	/// 10, so an array sized by it holds one element per named parameter.
	/// </summary>
	public const int LOTPARAM_MODE=0;
	public const int LOTPARAM_X=1;
	public const int LOTPARAM_Y=2;
	public const int LOTPARAM_H=3;
	public const int LOTPARAM_VX=4;
	public const int LOTPARAM_VY=5;
	public const int LOTPARAM_VH=6;
	public const int LOTPARAM_FRAME=7;
	public const int LOTPARAM_SEB=8;
	public const int LOTPARAM_HEAD=9;
	public const int LOTPARAM_SHINE=10;
	public const int LOTPARAM_END=11;
	
	/// <summary>
	/// Two parallel arrays, one of DataPack and one of int, kept apart from the counters that
	/// follow.
	/// </summary>
	DataPack[] lotSampleItems_;
	int[] lotSampleIndices_;
	long lotSampleBegin_;
	int lotSampleFrame_;
	int lotSampleCount_;
	int lotSampleUpdateCount_;
	int lotSampleHighItem_;
	/// <summary>
	/// LOTSAMPLE_FRAMEMIN is the only negative value in this group.
	/// </summary>
	const int LOTSAMPLE_LENGTH=120;
	const int LOTSAMPLE_SHOW=3;
	const int LOTSAMPLE_FRAMEMIN=-5;
	const int LOTSAMPLE_STEP=10;
	public const int CAMPMENU_BUY=0;
	public const int CAMPMENU_REFUEL=1;
	public const int CAMPMENU_FIGHT=2;
	public const int CAMPMENU_TALK=3;
	public const int CAMPMENU_EXIT=4;
	/// <summary>
	/// MERCENARYREQUIRE_TYPE and MERCENARYREQUIRE_COST are slots 0 and 1, and MERCENARYREQUIRE_END
	/// at 2 is their count; the value sets that follow restart at 0 for type, relation and cost.
	/// </summary>
	public const int MERCENARYREQUIRE_TYPE=0;
	public const int MERCENARYREQUIRE_COST=1;
	public const int MERCENARYREQUIRE_END=2;
	public const int MERCENARYREQUIRE_TYPE_NONE=0;
	public const int MERCENARYREQUIRE_TYPE_FIGHTER=1;
	public const int MERCENARYREQUIRE_TYPE_SUPPORTER=2;
	public const int MERCENARYREQUIRE_TYPE_EXPLORER=3;
	public const int MERCENARYREQUIRE_RELATION_NONE=0;
	public const int MERCENARYREQUIRE_RELATION_FRIEND=1;
	public const int MERCENARYREQUIRE_RELATION_NOFRIEND=2;
	public const int MERCENARYREQUIRE_COST_ULTRALOW=0;
	public const int MERCENARYREQUIRE_COST_LOW=1;
	public const int MERCENARYREQUIRE_COST_MIDDLE=2;
	public const int MERCENARYREQUIRE_COST_HIGH=3;
	public const int MERCENARYREQUIRE_COST_ULTRAHIGH=4;
	
	const int POWUPPLANE_SPECK=0;
	const int POWUPPLANE_DEFENSE=1;
	
	/// <summary>
	/// Shop kinds numbered 0 to 8 without gaps.
	/// </summary>
	const int SHOPTYPE_PLANE=0;
	const int SHOPTYPE_WEAPON=1;
	const int SHOPTYPE_CUSTOM=2;
	const int SHOPTYPE_PAWN=3;
	const int SHOPTYPE_PUMPKIN=4;
	const int SHOPTYPE_VILLAGE=5;
	const int SHOPTYPE_MEDAL=6;
	const int SHOPTYPE_MEDAL2=7;
	const int SHOPTYPE_TOOL=8;

	/// <summary>
	/// Shop event codes numbered 0 to 5.
	/// </summary>
	const int SHOPEVENT_GREETING=0;
	const int SHOPEVENT_ENTER=1;
	const int SHOPEVENT_EXIT=2;
	const int SHOPEVENT_BUY=3;
	const int SHOPEVENT_CONTINUE=4;
	const int SHOPEVENT_SOLDOUT=5;
	
	/// <summary>
	/// ADVRESULT_END at 4 counts the four result codes 0 to 3.
	/// </summary>
	public const int ADVRESULT_CLEARTIME=0;
	public const int ADVRESULT_RANKPOINT=1;
	public const int ADVRESULT_ACHIEVE=2;
	public const int ADVRESULT_PRIZE=3;
	public const int ADVRESULT_END=4;
	/// <summary>
	/// Slot indices into a per-object int array; PRIZEOBJ_END at 11 is one past the last slot,
	/// PRiZEOBJ_MEDAL at 10, so arrays of that length fit every field.
	/// </summary>
	public const int PRIZEOBJ_TYPE=0;
	public const int PRIZEOBJ_ID=1;
	public const int PRIZEOBJ_X=2;
	public const int PRIZEOBJ_Y=3;
	public const int PRIZEOBJ_H=4;
	public const int PRIZEOBJ_STATE=5;
	public const int PRIZEOBJ_DIR=6;
	public const int PRIZEOBJ_FRAME=7;
	public const int PRIZEOBJ_WAIT=8;
	public const int PRiZEOBJ_COUNT=9;
	public const int PRiZEOBJ_MEDAL=10;
	public const int PRIZEOBJ_END=11;
	/// <summary>
	/// PRIZEDECO_END at 7 counts the seven entries 0 to 6.
	/// </summary>
	public const int PRIZEDECO_MINAKO=0;
	public const int PRIZEDECO_MEMBER1=1;
	public const int PRIZEDECO_MEMBER2=2;
	public const int PRIZEDECO_CREW=3;
	public const int PRIZEDECO_LEADER=4;
	public const int PRIZEDECO_STAFF=5;
	public const int PRIZEDECO_PRESIDENT=6;
	public const int PRIZEDECO_END=7;
	MyObjectManager objMan_;
	/// <summary>
	/// Upper bound of 20, a private constant.
	/// </summary>
	const int LOBBY_LIST_MAX=20;
	public LobbyPlayer[] lobbyList_;
	public LobbyPlayer lobbyCoop_;
	public long lobbyCoopUpdateTime_;
	public int lobbyCoopUpdateCount_;
	public int lobbyCoopFrame_;
#endregion
#region Save/Load
	/// <summary>
	/// internal, so these are visible only inside the same assembly.
	/// </summary>
	internal const int CONFIG_BGM=0;
	internal const int CONFIG_SE=1;
	internal const int CONFIG_VIB=2;
	internal const int CONFIG_ORIENTATION=3;
#endregion
#region DialogID
	/// <summary>
	/// Dialog IDs from 8001 to 8017, far above the TYPE_ and MENU_ ranges, so they cannot coincide
	/// with those codes.
	/// </summary>
	public const int DLGID_QUESTION=8001;
	public const int DLGID_RESCUE=8002;
	public const int DLGID_LAYOFF=8003;
	public const int DLGID_WEIGHTOVER=8004;
	public const int DLGID_MEDALPICK=8005;
	public const int DLGID_DEPATURE=8006;
	public const int DLGID_REPAIR=8007;
	public const int DLGID_PLANELOST=8008;
	public const int DLGID_CARDRESET=8009;
	public const int DLGID_RECOVERY=8010;
	public const int DLGID_REVIEW=8011;
	public const int DLGID_CONTINUE=8012;
	public const int DLGID_BOOD_ERROR=8013;
	public const int DLGID_SAVE_RESTORE=8014;
	public const int DLGID_CAMERA=8015;
	public const int DLGID_MIG_CANCEL=8016;
		public const int DLGID_TRUNK_EXPAND=8017;
#endregion
#region View
#endregion
	/// <summary>
	/// Static, so the array reference is shared by all SubForm instances.
	/// </summary>
	static int[] airplaneInfoExchange_;
#region rendering
	Offscreen offscreen_;
	int hangaWidth_;
	int hangarHeight_;
	int hangarPos_;
	Image hangarImage_;
	bool hangarImageOk_;
	/// <summary>
	/// Jagged image table; each row is allocated separately.
	/// </summary>
	Image[][] floorEditImage_;
	int floorEditScroll_;
#endregion
#region Air
	/// <summary>
	/// A const bool, so any test on it is settled at compile time and the branch guarded by it is
	/// fixed by this value alone.
	/// </summary>
	const bool APPLI_CAMPAIGN=false;
#endregion

	/// <summary>
	/// Declared as another SubForm, so forms can point at one another; the reference is null by
	/// default and submenuIndex_ is 0.
	/// </summary>
	SubForm submenuParent_;
	int submenuIndex_;
}
}
