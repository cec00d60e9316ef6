/*
 * Declares the field-screen form's state as plain storage in a partial class. It defines int code
 * tables for game progress, script commands, event modes, dice states and results, and the fields
 * for movement, scripts, events, dice, results, notices, encounters, drawing, timers and the touch
 * camera, grouped by the fold markers. The constructor sets no state of its own. ToString is the
 * only method here that reads the fields; nothing in this code writes them, and many are public.
 */
namespace form {

using java.util;
using game;
using bririlin.unity;
using bririlin.unity.graphics;
using bririlin.unity.ui;
using bririlin.unity.m3d4;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.util;
using game.@field;

using System.Collections.Generic;

/// <remarks>
/// フィールド画面フォーム
/// </remarks>
public partial class FieldForm : MyFormBase {

	/// <summary>ゲーム進行</summary>
	public const int STATE_START   = 0;
	public const int STATE_COMMAND = 1;
	public const int STATE_MOVE_SELECT = 2;
	public const int STATE_MOVE_EXEC   = 3;
	public const int STATE_RESULT  = 4;
	public const int STATE_EVENT   = 5;
	public const int STATE_ESTIMATE  = 6;

	/// <summary>
	/// This is a plain int with no range check, so it can hold any value, not only the codes 0 to 6
	/// above. ToString prints it as a raw number.
	/// </summary>
	public int   state_;
	public const int CMDBOX_HEIGHT = 60;

	private SubForm menu_;

	private int       frame_;

	public Field      field_;
	public CommandBox  cmdBox_;
	public FieldUnit  activeUnit_;
	public bool       stopOnPutPotence_;
	public bool       enterEventFin_;
	public bool       advEventFin_;
	public int        bgm_;
	public Viewport   viewScreen_;
	public int        fukidashiVisibleFrame_;

	private int       errFunc_;
	private int       errLine_;

	public bool         SpecialButtonEnable;
	public bool         TouchCardReset;
	public int         TouchRecovery;

	/// <summary>
	/// The constructor leaves every field at its declared initializer or language default (0, false
	/// or null). Fields with no initializer, such as distMap_, routeMap_, diceObject_ and the
	/// offscreens, stay null until something assigns them.
	/// </summary>
	public FieldForm() : base(3) {
	}

	/// <summary>
	/// Builds a one-line diagnostic string from state_, errFunc_ and errLine_. For example, state 3
	/// with both error fields still at their default gives "FieldForm:3,0,0".
	/// </summary>
	public override string ToString()
	{
		return "FieldForm:"+state_+","+errFunc_+","+errLine_;
	}

	private int fadeFrame_;
	private int fadeType_;
	private int fadeState_;

	public FieldUnit   unit_;
	public int         unitX_;
	public int         unitY_;
	public int         unitH_;
	public int         unitDir_;
	public bool        unitVisible_;
	public Card        card_;
	public int         moveDist_;

	// カメラ位置
	public const int FIELD_SKY = 20;

	public int qCamX_;
	public int qCamY_;
	public int camX_;
	public int camY_;

	/// <summary>
	/// This starts at 1f rather than the float default of 0.
	/// </summary>
	public float cursorAccel_ = 1f;

	// 敵対ユニットの動き
	public FieldGroup myGroup_;
	/// <summary>
	/// The list is created at construction, so it is empty rather than null before anything is
	/// added to it.
	/// </summary>
	public List<OtherTeam> otherTeams_ = new List<OtherTeam>();

	// 再初期化処理（遷移で戻って来た時）
	private FieldChip battleChip_;
	public bool returnFromBattle_;

//-- foldin: procs -- State: MOVE_SELECT --

	// ユニット移動コントロール
	public int[] moveBeginPosition_;
	public int[] moveDirection_;
	public int[] moveTargetPosition_;
	public Vector moveRoute_ = new Vector();

	/// <summary>
	/// Holds four {x, y} pairs. Entry i and entry i + 2 are exact negations of each other: {1,-2}
	/// against {-1,2}, and {2,0} against {-2,0}.
	/// </summary>
	private int[][] ARROW_OFFSET =
	{
		new int[] { 1, -2 },
		new int[] { 2,  0 },
		new int[] { -1,  2 }, 
		new int[] { -2, 0 },
	};

	public int distMapBeginX_;
	public int distMapBeginY_;
	/// <summary>
	/// The maps are jagged arrays. Their outer and inner arrays, and each List in routeMap_, must
	/// be allocated before they are indexed.
	/// </summary>
	public int[][] distMap_;
	public List<FieldChip[]>[][] routeMap_;

//-- //foldout --

//-- //foldin: scripts --

public Vector script_ = new Vector();
public int screenEffectType_;
public int screenEffectFrame_;
public Image imgScreenEffect_;
/// <summary>
/// These script command codes run from 0 to 48 with no gaps or repeats, so each value names exactly
/// one command.
/// </summary>
public const int SCR_MOVE               =  0;
public const int SCR_EVENT              =  1;
public const int SCR_WAIT               =  2;
public const int SCR_GOAL               =  3;
public const int SCR_MESSAGE            =  4;
public const int SCR_CLRMSG             =  5;
public const int SCR_MSGWAIT            =  6;
public const int SCR_MSGPUSH            =  7;
public const int SCR_DAMAGE             =  8;
public const int SCR_REPAIR             =  9;
public const int SCR_EFFECT             = 10;
public const int SCR_SE                 = 11;
public const int SCR_LANDING            = 12;
public const int SCR_CAMERA             = 13;
public const int SCR_ALTITUDE           = 14;
public const int SCR_EVENTMODE          = 15;
public const int SCR_EVENTSURPRISE      = 16;
public const int SCR_NOTICE             = 17;
public const int SCR_GETITEM            = 18;
public const int SCR_BATTLE             = 19;
public const int SCR_ERASE_EVENT        = 20;
public const int SCR_MAPEVENT_STATE     = 21;
public const int SCR_COMMAND_BOX        = 22;
public const int SCR_RANDOMEVENT_UNIT   = 23;
public const int SCR_FIGHTER_STATE      = 24;
public const int SCR_SCREEN_EFFECT      = 25;
public const int SCR_ADD_ENCHANT        = 26;
public const int SCR_DEL_ENCHANT        = 27;
public const int SCR_OPEN_MAPCHIP       = 28;
public const int SCR_ENCOUNT_GAUGE_UP   = 29;
public const int SCR_RAID_ENEMY         = 30;
public const int SCR_ENCHANT            = 31;
public const int SCR_CONSUME_FUEL_MOVE  = 32;
public const int SCR_PICK_ITEM          = 33;
public const int SCR_FOCUS              = 34;
public const int SCR_ADV_EVENT          = 35;
public const int SCR_STATE              = 36;
public const int SCR_ADD_AURAGAUGE      = 37;
public const int SCR_BIND_EVENT         = 38;
public const int SCR_CHIP_SCRIPT        = 39;
public const int SCR_WAIT_CMDBOX        = 40;
public const int SCR_PASSAGE_TURN       = 41;
public const int SCR_CHANGE_RESULT      = 42;
public const int SCR_RESCUE             = 43;
public const int SCR_CELL_JUMP          = 44;
public const int SCR_CHECKPOINT         = 45;
public const int SCR_CONTACT            = 46;
public const int SCR_CONTACT_MAP        = 47;
public const int SCR_CONTACT_GIFT       = 48;

/// <summary>
/// Both arrays are allocated at construction with four elements, all starting at 0.
/// </summary>
public int[] i4_ = new int[4];
public int[] frontClips_ = new int[4];
private int insertScriptIndex_;
private FieldChip eventChip_;
//-- //foldout --

//-- foldin: event --

		public const int EVENTMODE_START      = 0;
		/// <summary>
		/// Together with EVENTMODE_START, these form six consecutive codes from 0 to 5.
		/// </summary>
		public const int EVENTMODE_EVENT_DICE = 1;
		public const int EVENTMODE_JUDGE_DICE = 2;
		public const int EVENTMODE_TARGET     = 3;
		public const int EVENTMODE_EXEC       = 4;
		public const int EVENTMODE_FINISH     = 5;

		private int  eventMode_;
		private bool succeedEvent_;

//-- //foldin: dice --

	private const int DICE_X = 0;
	private const int DICE_Y = 1;
	private const int DICE_H = 2;
	private const int DICE_VX = 3;
	private const int DICE_VY = 4;
	private const int DICE_VH = 5;
	/// <summary>
	/// DICE_END is 6, one past DICE_VH at 5, so it equals the number of slots that the indices
	/// above name.
	/// </summary>
	private const int DICE_END = 6;
	private float[] diceObject_;
	private int diceNumber_;
	private int diceBound_;
	private int diceFrame_;
	private int diceState_;
	private int diceRolling_;
	private int diceRevise_;
	private int judgeDiceTerms_;
	private bool judgeDiceForceSuccess_;

	private int judgeDicePicking_;

	/// <summary>
	/// The six dice-state codes run consecutively from 0 (KEY) to 5 (MEDAL).
	/// </summary>
	private const int DICESTATE_KEY = 0;
	private const int DICESTATE_ROLL = 1;
	private const int DICESTATE_WAIT = 2;
	private const int DICESTATE_FIN = 3;
	private const int DICESTATE_PICK = 4;
	private const int DICESTATE_MEDAL = 5;

//-- //foldout --

//-- //foldin: search target --

	Vector eventBackupScript_;

	private int[][] eventDiceTable_;

	private int eventState_;
	private int[] eventTargetGauge_;
	private int eventTarget_;
	private long eventTargetBeginTime_;
	private long eventTargetOnKeyTime_;
	/// <summary>
	/// EVENTTARGET_MARGIN, at 250, is exactly half of this interval of 500.
	/// </summary>
	private const int EVENTTARGET_INTERVAL = 500;
	private const int EVENTTARGET_MARGIN = 250;

//-- //foldout --

//-- foldout //

	bool passageTurn_;

//-- foldin: goal result --

	public const int RESULT_GOAL        = 0;
	/// <summary>
	/// Together with RESULT_GOAL, the six result codes run from 0 to 5 without gaps.
	/// </summary>
	public const int RESULT_DESTROY     = 1;
	public const int RESULT_RETREAT     = 2;
	public const int RESULT_FAILED_ESCORT = 3;
	public const int RESULT_TIMELIMIT = 4;
	public const int RESULT_RESCUE = 5;

	public int resultFrame_;
	public Vector resultFireworks_;

//-- //foldout --

//-- foldin: notice --

	public int      noticeFrame_;
	public string   noticeText_;
	public bool     noticeWarn_;
	public DataPack noticeData_;
	public int      noticeDataNum_;

//-- //foldout --

//-- foldin: encount --

	public int encountGauge_;
	public int encountNum_;
	public bool encountUp_;
	public int encountGaugeUpValue_;
	public Vector raderObjects_;
	public int raderWait_;
	public int rader_;
	public FieldChip[] raderChips_;
	public int raderNoticeNum_;
	public int raderNoticeFrame_;
	public int raderNoticeDist_;
	/// <summary>
	/// These are fixed notice texts. The first reads "Enemy raid!!" and the second reads
	/// "Encountered the enemy!!".
	/// </summary>
	public const string NOTICE_ENCOUNT1 = "敵の襲撃だ!!";
	public const string NOTICE_ENCOUNT2 = "敵と遭遇した!!";

//-- //foldout --

//-- foldin: draw --

	private Offscreen offField_;
	private Offscreen offscreen_;

//-- //foldin: timer --

	internal long lastKeyTime_ = 0;
	internal long diffKeyTime_ = 0;

//-- //foldout --

//-- //foldin: touch camera --

	private int touchCameraDelay_;
	private bool touchDragCamera_;
	private bool cameraLock_;
	private int cameraDownX_, cameraDownY_;
	/// <summary>
	/// These three camera objects are created once at construction, so they are never null before
	/// first use and can be updated in place.
	/// </summary>
	private Vector3D touchCameraSpeed_ = new Vector3D();
	private Vector3D touchCameraDecimal_ = new Vector3D();
	private FastVector touchCameraPoint_ = new FastVector();

//-- //foldout --

//-- //foldout --
}
}
