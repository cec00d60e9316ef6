/*
 * Runs the main pub and hangar screen. Init starts a worker thread whose init mode calls _init on
 * the UI thread; until that finishes, Update only counts initFrame_ and Draw fades over a held
 * image. After that, each Update runs _update one or more times, which handles dialog and thread
 * results, plays the opening sequence, fires pending events, advances game time through
 * ProgressTime, refreshes pub objects and reads keys. DynamicRender draws into an offscreen image
 * that _draw blits before adding HUD parts and touch areas. All these paths share the per-scene
 * camera and cursor arrays, the pub seat table and the thread state fields.
 */
using System;
using game;
using game.room;
using game.@field;
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.graphics;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.math;
using bririlin.unity.native;
using bririlin.unity.surface;
using bririlin.unity.system;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using main.zext;
using system;
using system.friend;
using system.billing;
using Font = bririlin.unity.ui.Font;

using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
namespace form
{
    /// <summary>
    /// The form implements JRunnable so that ThreadStart can hand this same instance to a JThread.
    /// Run then reads thMode_ to pick the background job, and Update and _update poll thState_ to
    /// pick up its outcome on the UI side.
    /// </summary>
    public class GameForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// STATE_OPEN and STATE_PUB both map to scene 0 in GetSceneType. STATE_HANGAR, and any
        /// other value, maps to scene 1, so per-scene arrays such as cam_ and cursor_ are indexed
        /// through that mapping, not by state.
        /// </summary>
        public const int STATE_OPEN = 0;

        public const int STATE_PUB = 1;

        public const int STATE_HANGAR = 2;

        /// <summary>
        /// Holds one of the STATE_ values and is assigned in ChangeState, which also refreshes soft
        /// labels, cursor, camera and offscreen. Writing it directly skips those steps.
        /// </summary>
        public int state_;

        /// <summary>
        /// Screen offset of the scene area. Rows above VIEW_Y hold the header that DynamicRender
        /// draws, and scene coordinates map to screen as VIEW_X - cam + x and VIEW_Y - cam + y (see
        /// GetScreenPosition).
        /// </summary>
        public static int VIEW_X = 0;

        public static int VIEW_Y = 25;

        public static int VIEW_W = 240;

        /// <summary>
        /// Evaluated once when the class loads, from the initial VIEW_Y: 216 - 25 = 191. Later
        /// changes to VIEW_Y do not change it.
        /// </summary>
        public static int VIEW_H = 216 - VIEW_Y;

        /// <summary>
        /// Standing spot of member characters of type 3 in the pub. The opening sequence slides the
        /// leader toward this point from a few pixels left of it and below it.
        /// </summary>
        private static int PLAYER_X = 70;

        private static int PLAYER_Y = 195;

        /// <summary>
        /// Height of the bottom info bar. GetGameHeight subtracts it, and DynamicRender and _draw
        /// place the bar at view height minus this value.
        /// </summary>
        public const int BOTTOM_INFO_BAR = 24;

        /// <summary>
        /// Menu sub form, created once in _init and pushed when soft label 8 is pressed.
        /// </summary>
        private SubForm menu_;

        /// <summary>
        /// Step counter used for modulo timers in _update, such as frame_ % 60 == 15 for the quest
        /// check. ChangeState resets it to 0, so those timers and the frame_ &gt; 15 gate before
        /// rank processing restart after each state change.
        /// </summary>
        private int frame_;

        /// <summary>
        /// Bottom-bar section picked by touch. The three bar zones register types 131072 to 131074;
        /// GetTouchValue and SetTouchValue mask them to 131072 and route them here. Update's
        /// confirm key then reads 0, 1 or 2 to choose the form to open.
        /// </summary>
        public int select_;

        /// <summary>
        /// Set to 0 in _init.
        /// </summary>
        public int selectFukidashiWait_;

        /// <summary>
        /// Counts frames spent in STATE_OPEN while no thread runs and the form is active. At 11 the
        /// openTask_ steps run, at 20 the form switches to STATE_PUB, and Draw uses it for the
        /// opening curtain.
        /// </summary>
        public int openFrame_;

        /// <summary>
        /// Set to 2 by _init. While it is above 0, _update skips Key and SetStateSoftLabel blanks
        /// the labels, which keeps the first steps after init from taking input.
        /// </summary>
        public int openWait_;

        /// <summary>
        /// Counts consecutive ProgressTime calls that find the sweep flag set and its time used up.
        /// At 10 the overflow goods are removed; any other call resets it to 0.
        /// </summary>
        public int sweepWait_;

        public bool stop_;

        /// <summary>
        /// errFunc_ and errLine_ are progress markers. ToString reports them, and Draw logs
        /// errLine_ when _draw throws. errFunc_ is set back to -1 when a function finishes
        /// normally.
        /// </summary>
        private int errFunc_;

        private int errLine_;

        /// <summary>
        /// Set to int.MaxValue by _init and to 0 by ProgressTime when the season changes.
        /// </summary>
        public int seasonFrame_;

        /// <summary>
        /// Zeroed in _init; not read elsewhere in this class.
        /// </summary>
        public int focusCount_;

        /// <summary>
        /// Counts ProgressTime calls in a row where money is below 500 and flag 4 is set. At 120 it
        /// fires event 105 once with an amount of 5000 and is cleared.
        /// </summary>
        public int lackMoneyCount_;

        /// <summary>
        /// Counts _update steps in a row where money is below 1000 while event 277 has not run. The
        /// fifth step fires event 276 or 277.
        /// </summary>
        public int lackMoneyCountArbeit_;

        public int popAvg_;

        public int popRange_;

        private bool init_;

        /// <summary>
        /// Read by _init: when true the form starts in STATE_OPEN and plays the opening sequence,
        /// otherwise it goes straight to STATE_PUB.
        /// </summary>
        public bool openPub_;

        /// <summary>
        /// Set to STATE_PUB in _init.
        /// </summary>
        public int modalBeforeState_;

        /// <summary>
        /// True while this form has stayed on top since its last refresh. Update's finally clears
        /// it whenever another form is on top, so the first step after the form is back on top
        /// refreshes guests, free mercenaries and trial events, and sets save int 19 to 10.
        /// </summary>
        public bool deactive_;

        /// <summary>
        /// Filled by MakeZObjects with the scene rectangle: x, y, width, height.
        /// </summary>
        public int[] i4_ = new int[4];

        /// <summary>
        /// Soft-label pair per state, indexed by state_. STATE_OPEN has 0 and 0, STATE_PUB has 51
        /// and 8, and STATE_HANGAR has 3 and 8. Update fades to the hangar on 51, fades to the pub
        /// on 3 and opens menu_ on 8.
        /// </summary>
        private static readonly int[][] softLabels_ = new int[][] { new int[2], new int[] { 51, 8 }, new int[] { 3, 8 }
         };

        /// <summary>
        /// Multiplier from 1 to 2 derived in MoveCursor from the time between Key calls, so a
        /// slower loop moves the cursor further per step.
        /// </summary>
        public float cursorAccel_ = 1f;

        /// <summary>
        /// Distant-view layers, indexed by DISTVIEWINFO_Y, DISTVIEWINFO_SCROLL and
        /// DISTVIEWINFO_SEB. A scroll value of 1000 moves the layer by camera y / 10, and 200 by
        /// camera y / 2 (see RenderDistantView).
        /// </summary>
        public static readonly int[][] DISTVIEW_INFO = new int[][] { new int[] { 75, 1000,

			8

		}, new int[] { 78, 400, 11 }, new int[] { 70, 200, 10 } };

        /// <summary>
        /// Number of passers spawned since _init. Each one raises the random denominator for the
        /// next spawn in UpdatePubObjects by 50, capped at 300. It is only reset in _init.
        /// </summary>
        public int passersCount_;

        /// <summary>
        /// Makes the pub and hangar branch of _update call UpdateBootDays only on every twentieth
        /// step.
        /// </summary>
        private int bootDayCheckFrame_;

        /// <summary>
        /// Counted up by Update while the init thread runs. Run waits until it reaches 10 before
        /// finishing init, and Draw uses it to ease the black overlay over those same 10 frames.
        /// </summary>
        private int initFrame_;

        /// <summary>
        /// Key input is ignored while this is above 0. Init sets it to 2 and each pub or hangar
        /// step of _update decrements it, so the first two such steps drop presses.
        /// </summary>
        private int keyInvalidWait_;

        /// <summary>
        /// Size of the view at the last check. UpdateGameViewSize compares against
        /// lastGameViewWidth_ and lastGameViewHeight_ to detect resizing and shift the cursor.
        /// </summary>
        private int lastGameViewWidth_;

        private int lastGameViewHeight_;

        /// <summary>
        /// Image drawn under the black overlay while the init thread runs. Run disposes it and sets
        /// it to null once init completes.
        /// </summary>
        public Image imgFieldForm_;

        /// <summary>
        /// Next step of the opening sequence, from 0 to 5. Each step increments it before acting,
        /// so a step that returns early to wait for a thread or form is not repeated.
        /// </summary>
        private int openTask_;

        /// <summary>
        /// Request for one AutoSave, handled and cleared in _update after finished hangar
        /// construction has been handled.
        /// </summary>
        public bool ReserveAutoSave;

        /// <summary>
        /// Counts pub and hangar steps. At remainder 10 of 40 the arena-challenger event may fire;
        /// at remainder 30 UpdateGuerrillaField runs.
        /// </summary>
        public int guerrillaCheckFrame_;

        /// <summary>
        /// lastUpdateCampaignTime_, lastUpdateCampaignDay_ and lastUpdateCampaignCheck_ throttle
        /// UpdateCampaigns: it runs every 5000 ms, or on every twentieth step when the calendar day
        /// differs from the stored one.
        /// </summary>
        private long lastUpdateCampaignTime_;

        private long lastUpdateCampaignDay_;

        private long lastUpdateCampaignCheck_;

        /// <summary>
        /// False until an arena thread has completed the extra server pulls. ProcessEvent clears it
        /// on OnStop, so the next opening sequence pulls again.
        /// </summary>
        private bool initialArenaUpdate_;

        /// <summary>
        /// vsFriendId_ and vsTime_ track the current arena challenger for the banner. A change of
        /// friend id resets vsTime_ to -10, so the speech balloon appears 10 frames later and stays
        /// for 60 frames.
        /// </summary>
        private int vsFriendId_;

        private int vsTime_;

        /// <summary>
        /// Arena result dialog built in _init. It is pushed by the first pub or hangar step of
        /// _update that reaches it, then dropped.
        /// </summary>
        private SubForm dialogArenaResult_;

        public const int DISTVIEWINFO_Y = 0;

        public const int DISTVIEWINFO_SCROLL = 1;

        public const int DISTVIEWINFO_SEB = 2;

        /// <summary>
        /// Reused rectangle of x, y, width and height. DynamicRender passes it as the front clip
        /// and as the only back clip.
        /// </summary>
        private int[] frontClips_ = new int[4];

        /// <summary>
        /// Background vehicles in the pub's distant view, spawned and forgotten by UpdatePubObjects
        /// once their state_ becomes 1.
        /// </summary>
        public RoomObject distViewHeli_;

        public RoomObject distViewPlane_;

        public RoomObject distViewBoat_;

        /// <summary>
        /// Ambient distant-view objects placed on a pub rebuild. Used only to keep new ones from
        /// overlapping.
        /// </summary>
        public java.util.Vector distViewEtc_;

        /// <summary>
        /// Consecutive plane spawns per direction: index 0 for take-offs, 1 for landings. A spawn
        /// resets the other index, and a direction with 3 in a row is skipped.
        /// </summary>
        private int[] distViewPlaneCount_ = new int[2];

        /// <summary>
        /// Per-scene top-left of the camera in scene coordinates, indexed by GetSceneType.
        /// SetCursor, SetCameraPosition and MoveCursor keep it inside GetSceneView.
        /// </summary>
        public int[][] cam_ = java.util.JTool.MakeArray<int[][]>(new int[] { 2, 2 });

        private int[][] qCam_ = java.util.JTool.MakeArray<int[][]>(new int[] { 2, 2});

        /// <summary>
        /// Per-scene cursor position in scene coordinates. Hit tests in GetTouchObject use it, and
        /// SetCursor keeps it inside the scene view, 6 px from the right and 12 px from the bottom
        /// edge.
        /// </summary>
        public int[][] cursor_ = java.util.JTool.MakeArray<int[][]>(new int[] { 2, 2});

        /// <summary>
        /// One viewport per scene. _init creates and registers both in apdat_.viewportList_, and
        /// GetViewport picks the one for the current scene.
        /// </summary>
        private Viewport[] viewports_ = new Viewport[2];

        /// <summary>
        /// Reusable flags indexed by character id, from 0 to 255, filled by GetExistResidentList.
        /// </summary>
        private bool[] residentCheckTable_;

        /// <summary>
        /// Table images (chair set 1 tables only) and chair images of the pub, created on a
        /// rebuild. UpdatePubObjects adjusts their frames and positions on every call.
        /// </summary>
        private RoomObject[] objTables_;

        private RoomObject[][] objChairs_;

        /// <summary>
        /// Index of each value in a seat record of seatTable_. SEATPARAM_END is the record length.
        /// </summary>
        public const int SEATPARAM_X = 0;

        public const int SEATPARAM_Y = 1;

        public const int SEATPARAM_H = 2;

        public const int SEATPARAM_DIR = 3;

        public const int SEATPARAM_CHARA = 4;

        public const int SEATPARAM_TABLE = 5;

        public const int SEATPARAM_END = 6;

        /// <summary>
        /// Pub seats as [table][chair][SEATPARAM]. SEATPARAM_CHARA holds the seated character id,
        /// or -1 when the seat is free.
        /// </summary>
        private int[][][] seatTable_;

        /// <summary>
        /// Table indexes whose seat kind is 0 (SEATTABLE_NPC) or 1 (SEATTABLE_MEMBER), built by
        /// _init. With the current PUB_TABLE these are {0, 1} and {2, 3, 4, 5, 6}.
        /// </summary>
        private static int[] SEATTABLE_NPC;

        private static int[] SEATTABLE_MEMBER;

        /// <summary>
        /// Each row is {chair set, x, y, kind, chair mask}. Column 3 serves as the seat kind in
        /// _init and as the table image frame in UpdatePubObjects. Bits 0 to 3 of the mask select
        /// rows of PUB_CHAIR[chair set]; for example, mask 10 selects chairs 1 and 3.
        /// </summary>
        private static readonly int[][] PUB_TABLE = new int[][] { new int[] { 0,

			81,

			38,

			0,

			3 }, new int[] { 0, 140, 38, 0, 3 }, new int[] { 1,

			38,

			99,

			0,

			5 }, new int[] { 1, 128, 90, 0, 6 }, new int[] { 1, 210, 101, 1, 10 }, new int[] { 1, 62, 153, 0
			, 6 }, new int[] { 1, 196, 156, 1, 6 } };

        /// <summary>
        /// Per table, the PUB_CHAIR rows picked by its mask. _init refills it; the entries are the
        /// same array objects as in PUB_CHAIR.
        /// </summary>
        private static int[][][] PUB_TABLE_CHAIRS = new int[PUB_TABLE.Length][][];

        /// <summary>
        /// Chair offsets {dx, dy, dir} relative to the table. Set 0 has two chairs on either side;
        /// set 1 has four.
        /// </summary>
        private static readonly int[][][] PUB_CHAIR = new int[][][] { new int[][] { new int[]
				{ -14, 5, 0 }, new int[] { 14, 5, 0 } }, new int[][] { new int[] { -14, 2, 0 }, new int[] { -13, -7, 1 }, new int[]
				{ 13, -7, 2 }, new int[] { 14, 2, 3 } } };

        public static readonly int COLOR_BG = Graphics.GetColorOfRGB(0, 0, 0);

        public static readonly int COLOR_TRANSPARENT = Graphics.GetColorOfRGB(255, 0, 255);

        /// <summary>
        /// Offscreen image that DynamicRender paints. It is created on the UI thread at the end of
        /// _init and disposed in Finish; while it is null, _draw calls DynamicRender directly.
        /// </summary>
        private Offscreen offscreen_;

        public long offMoney_;

        /// <summary>
        /// Consecutive MoveCursor calls with a direction held; it picks the speed tier and is
        /// zeroed when no direction is held.
        /// </summary>
        private int cursorPressCnt_;

        /// <summary>
        /// Set to CURSOR_HIDE_WAIT when the cursor moves or a touch starts, zeroed while a drag or
        /// glide runs, and counted down by 1 per idle call otherwise.
        /// </summary>
        private int cursorHideWait_;

        /// <summary>
        /// Fade state machine advanced in Update. fadeType_ is 1 for fading out, 2 for fading in
        /// and -1 for none; fadeState_ is the state applied when a fade-out ends; fadeNext_ is the
        /// fadeType_ that follows.
        /// </summary>
        private int fadeFrame_;

        private int fadeType_;

        private int fadeState_;

        private int fadeNext_;

        public const int SCENE_PUB = 0;

        public const int SCENE_HANGAR = 1;

        public const int SCENE_END = 2;

        public const int DLGID_TESTLIMIT = 100;

        public const int DLGID_CONTRACT_MINAKO = 101;

        public const int DLGID_FACTORY_QUEST = 102;

        public const int DLGID_LOGIN_RETRY = 103;

        public const int DLGID_TRANSFER_RECIPE = 104;

        public const int DLGID_TRANSFER_PLANE = 105;

        public const int DLGID_TRANSFER_WEAPON = 106;

        public const int DLGID_TRANSFER_CUSTOM = 107;

        public const int DLGID_BOSS_LICENSE = 108;

        public const int DLGID_PUSHINTRO = 200;

        private const int CURSOR_HIDE_WAIT = 40;

        private const int THSTATE_NONE = 0;

        private const int THSTATE_RUN = 1;

        private const int THSTATE_OK = 2;

        private const int THSTATE_NG = 3;

        private const int THMODE_LOGIN = 0;

        private const int THMODE_INIT = 1;

        private const int THMODE_ASYNC = 2;

        private const int THMODE_ARENA = 3;

        /// <summary>
        /// Worker thread started by ThreadStart. Run sets it to null in its finally.
        /// </summary>
        private java.lang.JThread th_;

        /// <summary>
        /// Exception caught by Run. For the init mode, _update rethrows it on the UI side.
        /// </summary>
        private System.Exception thExp_;

        /// <summary>
        /// Written by the worker as RUN, OK or NG and read by Update, _update and Draw. _update
        /// sets it back to NONE in a finally, so each result is acted on once.
        /// </summary>
        private int thState_;

        private int thMode_;

        private object thResult_;

        /// <summary>
        /// Static buffers returned by the matching methods. Each call overwrites them, so callers
        /// must copy values they keep across another call.
        /// </summary>
        private static int[] insertGameObjectLayer_result = new int[5];

        private static int[] insertGameObject_result = new int[5];

        private static int[] getSceneView_result = new int[4];

        private static int[] getSceneCursor_result = new int[2];

        private static int[] searchSeatChara_result = new int[2];

        /// <summary>
        /// Time of the last login-news form. 0 means never, which makes the next opening sequence
        /// show it.
        /// </summary>
        public int loginNewsWait_;

        public long loginNewsDate_;

        /// <summary>
        /// Touch-down point. While buildLock_ holds, drag events within 4 px of it in both axes are
        /// ignored, so a tap does not move the camera.
        /// </summary>
        public int buildDownX_;

        public int buildDownY_;

        public bool buildLock_;

        /// <summary>
        /// Set when a single drag step moves more than 25 px, since dx squared plus dy squared
        /// above 625 means a length over 25.
        /// </summary>
        public bool touchSkip_;

        /// <summary>
        /// Set when a touch places the cursor at the touched point. The next key move or drag first
        /// recentres the cursor on the camera, then clears it.
        /// </summary>
        public bool touchCursorRevision_;

        private static int[] getViewScreen_result = new int[4];

        private static int[] getScreenPosition_result = new int[2];

        private static bool pushIntro_;

        /// <summary>
        /// Used by Key: lastKeyTime_ is the clock at the previous call and diffKeyTime_ is the gap
        /// to this one, clamped to 0 to 1000 ms.
        /// </summary>
        internal long lastKeyTime_;

        internal long diffKeyTime_;

        private long drawGUITime_;

        private long drawRenderTime_;

        /// <summary>
        /// touchCameraDelay_ counts down in MoveCursor before the post-drag glide starts.
        /// touchDragCamera_ is true between touch-down and release.
        /// </summary>
        internal int touchCameraDelay_;

        internal bool touchDragCamera_;

        /// <summary>
        /// Two bottom-bar balloons: index 0 shows the sweep countdown, index 1 the nearest salvage
        /// deadline. Lock stops a balloon repeating while its condition holds, Show marks it
        /// active, Frame runs from a negative delay to 60, and Remaining is the time shown.
        /// </summary>
        public bool[] noticeGarbageLock_ = new bool[2];

        public bool[] noticeGarbageShow_ = new bool[2];

        public int[] noticeGarbageFrame_ = new int[2];

        public long[] noticeGarbageRemaining_ = new long[2];

        /// <summary>
        /// Drag inertia. touchCameraSpeed_ holds the glide velocity in x and z, touchCameraDecimal_
        /// keeps the fractional pixels between steps, and touchCameraPoint_ holds up to 5 recent
        /// drag deltas, newest first.
        /// </summary>
        internal Vector3D touchCameraSpeed_ = new Vector3D();

        internal Vector3D touchCameraDecimal_ = new Vector3D();

        internal FastVector touchCameraPoint_ = new FastVector();

        public GameForm() : base(2)
        {
        }

        public override string ToString()
        {
            // Adds state_ and the errFunc_ and errLine_ markers, so an error report naming the
            // form shows where it stopped.
            return "GameForm:" + state_ + "," + errFunc_ + "," + errLine_;
        }

        /// <summary>
        /// Setup runs on the worker thread: ThreadStart(THMODE_INIT) makes Update skip game logic
        /// until Run has executed _init on the UI thread.
        /// </summary>
        public override bool Init()
        {
            base.Init();
            // Outside debug builds, the boot and title forms are no longer referenced once the
            // game form starts.
            if (!Config.DEBUG)
            {
                apdat_.frmBoot_ = null;
                apdat_.frmTitle_ = null;
            }
            keyInvalidWait_ = 2;
            initFrame_ = 0;
            ThreadStart(GameForm.THMODE_INIT);
            pushIntro_ = false;
            // While notifications are off, system save int 2 counts Init calls. The prompt is set
            // when it reads 0, and values past 16 wrap to 0, so counts 0, 1, …, 16, 0 prompt on
            // every seventeenth start.
            if (!BririlinPlugin.CheckNotification())
            {
                if ((int)apdat_.sysSave_.ints[2] == 0)
                {
                    pushIntro_ = true;
                }
                apdat_.sysSave_.ints[2]++;
                if ((int)apdat_.sysSave_.ints[2] > 16 || (int)apdat_.sysSave_.ints[2] < 0)
                {
                    apdat_.sysSave_.ints[2] = 0;
                }
                apdat_.SaveSystem();
            }
            return true;
        }

        /// <summary>
        /// Runs on the UI thread, called from Run in init mode. It rebuilds the seat tables, drops
        /// field resources, settles airplanes left in state 1, reloads only the needed shapes,
        /// applies pending rewards and arena results, and picks the starting state and camera.
        /// errLine_ values record progress for error reports.
        /// </summary>
        private void _init()
        {
            errFunc_ = 3;
            errLine_ = 1000;
            List<int> npcTables = new List<int>();
            List<int> memberTables = new List<int>();
            seatTable_ = new int[GameForm.PUB_TABLE.Length][][];
            // The object arrays are allocated only once, so later _init calls keep the existing
            // chair RoomObject slots, while the seat records are rebuilt fresh each time.
            if (objTables_ == null)
            {
                objTables_ = new RoomObject[GameForm.PUB_TABLE.Length];
                objChairs_ = new RoomObject[GameForm.PUB_TABLE.Length][];
            }
            for (int i = 0; i < GameForm.PUB_TABLE.Length; i++)
            {
                int[] table = GameForm.PUB_TABLE[i];
                int chairSet = table[0];
                int x = table[1];
                int y = table[2];
                int seatKind = table[3];
                int chairMask = table[4];
                // Kind 0 tables take non-member characters and kind 1 tables members (see
                // SetSeatChara). Other kinds land in neither list.
                if (seatKind == 0)
                {
                    npcTables.Add(i);
                }
                else if (seatKind == 1)
                {
                    memberTables.Add(i);
                }
                List<int> chairs = new List<int>();
                // Bits 0 to 3 of the mask pick chairs; for example, mask 5 gives chairs 0 and 2.
                for (int j = 0; j < 4; j++)
                {
                    if (BitUtil.Check(chairMask, 1 << j))
                    {
                        chairs.Add(j);
                    }
                }
                if (objChairs_[i] == null)
                {
                    objChairs_[i] = new RoomObject[chairs.Count];
                }
                GameForm.PUB_TABLE_CHAIRS[i] = new int[chairs.Count][];
                seatTable_[i] = new int[chairs.Count][];
                for (int k = 0; k < chairs.Count; k++)
                {
                    GameForm.PUB_TABLE_CHAIRS[i][k] = GameForm.PUB_CHAIR[chairSet][chairs[k]];
                    int[] chair = GameForm.PUB_TABLE_CHAIRS[i][k];
                    seatTable_[i][k] = new int[GameForm.SEATPARAM_END];
                    int[] seat = seatTable_[i][k];
                    seat[GameForm.SEATPARAM_TABLE] = i;
                    // Seat position is table position plus chair offset. Table 0 at (81, 38) with
                    // chair {-14, 5} gives (67, 43).
                    seat[GameForm.SEATPARAM_X] = x + chair[0];
                    seat[GameForm.SEATPARAM_Y] = y + chair[1];
                    // Chair set 0 seats get height 7 and set 1 seats height 5. The value is copied
                    // into the RoomObject's h_ when a character sits.
                    if (chairSet == 0)
                    {
                        seat[GameForm.SEATPARAM_H] = 7;
                    }
                    else
                    {
                        seat[GameForm.SEATPARAM_H] = 5;
                    }
                    seat[GameForm.SEATPARAM_DIR] = chair[2];
                    // All seats start empty; UpdatePubObjects and SetSeatChara fill them again
                    // from the pub objects.
                    seat[GameForm.SEATPARAM_CHARA] = -1;
                }
            }

            GameForm.SEATTABLE_NPC = npcTables.ToArray();
            GameForm.SEATTABLE_MEMBER = memberTables.ToArray();
            // Detaches every status box from its unit before the field and its creatures are
            // disposed below.
            for (int l = 0; l < apdat_.statusBox_.Length; l++)
            {
                if (apdat_.statusBox_[l] != null)
                {
                    apdat_.statusBox_[l].SetUnit(null);
                }
            }
            errLine_ = 1001;
            apdat_.ClearEffect3D();
            apdat_.ClearEffectObjects();
            errLine_ = 1002;
            apdat_.frmField_.Dispose();
            if (apdat_.field_ != null)
            {
                apdat_.field_.Dispose();
            }
            apdat_.field_ = null;
            for (int m = 0; m < apdat_.creatureData_.Length; m++)
            {
                if (apdat_.creatureData_[m] != null)
                {
                    apdat_.creatureData_[m].Unuse();
                }
            }
            errLine_ = 1004;
            apdat_.ReadyResource(false);
            errLine_ = 1003;
            // Walks backwards because RemoveAirplane shrinks airplanes_ during the loop. Airplanes
            // in state 1 either return to state 0 with at least 1 durability (when save int 163 is
            // 1) or lose maximum durability and move to salvageAirplanes_.
            for (int n = apdat_.airplanes_.Size() - 1; n >= 0; n--)
            {
                Airplane airplane = (Airplane)apdat_.airplanes_.ElementAt(n);
                if (airplane.state_ == 1)
                {
                    if ((int)apdat_.save_.ints[163] == 1)
                    {
                        airplane.ChangeState(0);
                        if (airplane.durability_ <= 0)
                        {
                            airplane.durability_ = 1;
                        }
                    }
                    else
                    {
                        int[] durabilityDown = apdat_.Check(AppData.FLAG_DURABILITY_UP) ? Airplane.SHOOTDOWN_DURABILITY_DOWN2 : Airplane.SHOOTDOWN_DURABILITY_DOWN;
                        // Repeated losses index further into the table, and the clamp makes every
                        // count beyond its end reuse the last entry.
                        int downRatio = durabilityDown[AppData.ClampMax(airplane.shootDownDamageCount_, durabilityDown.Length - 1)];
                        int minRatio = apdat_.Check(AppData.FLAG_DURABILITY_UP) ? 30 : 5;
                        int durabilityMax = airplane.GetDurabilityMax(false);
                        // Example: base maximum 200, current maximum 200 and ratio 10 give 180.
                        // The result never drops below 200 * 5 / 100 = 10, or 60 when
                        // FLAG_DURABILITY_UP raises the floor to 30 percent.
                        airplane.durabilityMax_ = AppData.ClampMin(airplane.durabilityMax_ - durabilityMax * downRatio / 100, durabilityMax * minRatio / 100);
                        airplane.durability_ = AppData.ClampMax(airplane.durability_, airplane.durabilityMax_);
                        airplane.shootDownCount_++;
                        airplane.shootDownDamageCount_++;
                        apdat_.RemoveAirplane(airplane);
                        apdat_.salvageAirplanes_.AddElement(airplane);
                    }
                }
            }
            errLine_ = 1005;
            // Marks each shape index used by an owned or salvage airplane, so the loop below keeps
            // used shapes, frees unused ones and loads only the used ones not yet present.
            bool[] shapeUsed = new bool[apdat_.airplaneShapeFiles_.Length];
            for (int i = 0; i < apdat_.airplanes_.Size(); i++)
            {
                Airplane airplane = (Airplane)apdat_.airplanes_.ElementAt(i);
                shapeUsed[airplane.GetShapeIndex()] = true;
            }
            for (int i = 0; i < apdat_.salvageAirplanes_.Size(); i++)
            {
                Airplane airplane = (Airplane)apdat_.salvageAirplanes_.ElementAt(i);
                shapeUsed[airplane.GetShapeIndex()] = true;
            }
            java.util.Vector shapesToLoad = new java.util.Vector();
            // All creature shapes are dropped; they are not kept between _init calls.
            for (int i = 0; i < apdat_.creatureShape_.Length; i++)
            {
                apdat_.creatureShape_[i] = null;
            }
            for (int i = 0; i < apdat_.airplaneShape_.Length; i++)
            {
                if (apdat_.airplaneShape_[i] != null && !shapeUsed[i])
                {
                    apdat_.airplaneShape_[i] = null;
                }
                if (apdat_.airplaneShape_[i] == null && shapeUsed[i])
                {
                    shapesToLoad.AddElement(new java.lang.JInteger(i));
                }
            }
            apdat_.LoadShapeData(Util.IntegerVectorToIntAry(shapesToLoad), null);
            errLine_ = 1006;
            // Flag 17179869184 is switched on once flag 4 is set and 64800000 ms, which is 18
            // hours, have passed since save long 13.
            if (apdat_.Check(4L) && !apdat_.Check(17179869184L) && AppData.GetTimeMillis() - (long)apdat_.save_.lngs[13] >= 64800000L)
            {
                apdat_.On(17179869184L);
            }
            // While that flag is set and save int 97 is -1, a gift is chosen once 82800000 ms (23
            // hours) have passed since save long 17. Save long 17 starts from save long 13 when it
            // is still -1.
            if (apdat_.Check(17179869184L) && (int)apdat_.save_.ints[97] == -1)
            {
                if ((long)apdat_.save_.lngs[17] == -1L)
                {
                    apdat_.save_.lngs[17] = apdat_.save_.lngs[13];
                }
                long elapsed = AppData.GetTimeMillis() - (long)apdat_.save_.lngs[17];
                if (elapsed >= 82800000L)
                {
                    DataPack dataPack = null;
                    // The random generator is reseeded from the clock before the roll, giving an
                    // even chance between a cash item and an egg.
                    Util.Randomize(JSystem.CurrentTimeMillis());
                    int roll = Util.Random(100);
                    if (roll < 50)
                    {
                        int[] cashItem = apdat_.RandomChoiceCashItem(false);
                        if (cashItem != null)
                        {
                            dataPack = new DataPack(new Item(apdat_.itemData_[cashItem[0]])).SetOption(cashItem[1]);
                        }
                    }
                    else
                    {
                        data.ItemData itemData = apdat_.RandomChoiceEgg(false, false, false);
                        dataPack = new DataPack(new Item(itemData)).SetOption(1);
                    }
                    if (dataPack != null)
                    {
                        // The packed gift waits in save int 97. On a pub rebuild, UpdatePubObjects
                        // marks the first seated resident with present_ while it is not -1.
                        apdat_.save_.ints[97] = apdat_.PackElements(dataPack);
                    }
                }
            }
            errLine_ = 1007;
            // Emptying pubObjects_ here makes UpdatePubObjects, called later in _init, treat the
            // pub as empty and rebuild scenery, tables, chairs and residents.
            if ((int)apdat_.save_.ints[29] != -1 || (int)apdat_.save_.ints[163] == 1)
            {
                apdat_.pubObjects_.RemoveAllElements();
            }
            // Use counts of slot group 1 on every owned and salvage airplane, and of every arms
            // part in stock, are refilled to GetUseMax, with advUseMax_ zeroed first.
            for (int i = 0; i < apdat_.airplanes_.Size(); i++)
            {
                Airplane airplane = (Airplane)apdat_.airplanes_.ElementAt(i);
                for (int j = 0; j < airplane.parts_[1].Length; j++)
                {
                    Parts parts = airplane.parts_[1][j];
                    if (parts != null)
                    {
                        parts.advUseMax_ = 0;
                        parts.useNum_ = parts.GetUseMax();
                    }
                }
            }
            for (int i = 0; i < apdat_.salvageAirplanes_.Size(); i++)
            {
                Airplane airplane = (Airplane)apdat_.salvageAirplanes_.ElementAt(i);
                for (int j = 0; j < airplane.parts_[1].Length; j++)
                {
                    Parts parts = airplane.parts_[1][j];
                    if (parts != null)
                    {
                        parts.advUseMax_ = 0;
                        parts.useNum_ = parts.GetUseMax();
                    }
                }
            }
            for (int i = 0; i < apdat_.parts_.Size(); i++)
            {
                Parts parts = (Parts)apdat_.parts_.ElementAt(i);
                if (parts.IsArms())
                {
                    parts.advUseMax_ = 0;
                    parts.useNum_ = parts.GetUseMax();
                }
            }
            errLine_ = 1008;
            apdat_.UpdateAcquireDecoration();
            errLine_ = 1009;
            apdat_.UpdateStore();
            apdat_.UpdateTrialEvents();
            errLine_ = 1010;
            // Runs only on the first _init of this form instance; later calls skip menu creation,
            // viewport setup and the visit counters.
            if (!init_)
            {
                errLine_ = 1011;
                // When save int 21 is 1, every not-yet-found check script from group 1 up gets
                // CheckTerm once. Then popups and objects are cleared and the flag is reset, so
                // this happens once per setting.
                if ((int)apdat_.save_.ints[21] == 1)
                {
                    for (int i = 1; i < apdat_.checkScriptData_.Length; i++)
                    {
                        foreach (data.BaseData baseData in apdat_.checkScriptData_[i])
                        {
                            if (baseData.CheckNotFind())
                            {
                                baseData.CheckTerm();
                            }
                        }
                    }
                    apdat_.popupMessages_.RemoveAllElements();
                    apdat_.objects_.RemoveAllElements();
                    apdat_.save_.ints[21] = 0;
                }
                errLine_ = 1012;
                if (menu_ == null)
                {
                    menu_ = new SubForm(2, 5, 39);
                }
                loopCounter_ = 0;
                frame_ = 0;
                fadeType_ = -1;
                apdat_.objects_.RemoveAllElements();
                errLine_ = 1013;
                // Both viewports get a placeholder 100 by 100 command view with no units.
                for (int i = 0; i < viewports_.Length; i++)
                {
                    viewports_[i] = new Viewport();
                    viewports_[i].Init((FieldUnit[])null, 0, 0, 100, 100, false, 0f, 0f, 0f, 0, true, Viewport.ViewTypes.Command);
                }
                errLine_ = 1014;
                Util.ArrayInit(noticeGarbageLock_, false);
                errLine_ = 1015;
                passersCount_ = 0;
                errLine_ = 1016;
                apdat_.save_.lngs[AppData.SAVEL_CONSIDER_PLAY_MILLSTIME] = AppData.GetTimeMillis();
                // Save int 141 counts first-time _init calls while save int 142 is 0 and event 556
                // has not run. At 42, with flag 4, save int 142 becomes 1, which makes _update
                // show dialog 8011.
                if ((int)apdat_.save_.ints[142] == 0 && !apdat_.CheckAlreadyEvent(556))
                {
                    apdat_.save_.ints[141]++;
                    if ((int)apdat_.save_.ints[141] >= 42 && apdat_.Check(4L))
                    {
                        apdat_.save_.ints[142] = 1;
                    }
                }
                init_ = true;
            }
            Util.ArrayInit(noticeGarbageShow_, false);
            errLine_ = 1017;
            // Tops the card list up to 5 with new cards from CommandBox.MakeCard.
            while (apdat_.cards_.Size() < 5)
            {
                int[] cardValues = CommandBox.MakeCard();
                Card card = new Card(cardValues[0], cardValues[1]);
                apdat_.cards_.AddElement(card);
            }
            errLine_ = 1018;
            errLine_ = 1019;
            // Puts both scene viewports into the shared viewport list, replacing whatever it held.
            apdat_.viewportList_.RemoveAllElements();
            for (int i = 0; i < viewports_.Length; i++)
            {
                apdat_.viewportList_.AddElement(viewports_[i]);
            }
            errLine_ = 1020;
            apdat_.UpdateGuestChara(true);
            errLine_ = 1021;
            apdat_.UpdateFreeMercenary();
            errLine_ = 1022;
            apdat_.UpdateCampaigns();
            UpdatePubObjects();
            errLine_ = 1023;
            seasonFrame_ = int.MaxValue;
            // Centres the pub camera on its scene view. With a 240-high view, the game height is
            // 191 and the scene view spans y -110 with height 299, so cam y = -110 + (299 - 191) /
            // 2 = -56.
            int[] sceneView = GetSceneView(GameForm.SCENE_PUB);
            cam_[GameForm.SCENE_PUB][0] = sceneView[0] + (sceneView[2] - GetGameWidth()) / 2;
            cam_[GameForm.SCENE_PUB][1] = sceneView[1] + (sceneView[3] - GetGameHeight()) / 2;
            sceneView = GetSceneView(GameForm.SCENE_HANGAR);
            cam_[GameForm.SCENE_HANGAR][0] = sceneView[0];
            cam_[GameForm.SCENE_HANGAR][1] = sceneView[1];
            // The pub cursor x is centred on the camera, but y is a fixed game-height/2 + 35
            // without the camera offset; the hangar cursor is centred on its camera.
            cursor_[GameForm.SCENE_PUB][0] = cam_[GameForm.SCENE_PUB][0] + GetGameWidth() / 2;
            cursor_[GameForm.SCENE_PUB][1] = GetGameHeight() / 2 + 35;
            cursor_[GameForm.SCENE_HANGAR][0] = cam_[GameForm.SCENE_HANGAR][0] + GetGameWidth() / 2;
            cursor_[GameForm.SCENE_HANGAR][1] = cam_[GameForm.SCENE_HANGAR][1] + GetGameHeight() / 2;
            errLine_ = 1024;
            if (menu_ == null)
            {
                menu_ = new SubForm(2, 5, 25);
            }
            if (openPub_)
            {
                ChangeState(GameForm.STATE_OPEN);
            }
            else
            {
                // Guerrilla fields are refreshed before entering the pub directly. The opening
                // sequence does the same when it ends at openFrame_ 20.
                apdat_.UpdateGuerrillaField(true);
                ChangeState(GameForm.STATE_PUB);
            }
            errLine_ = 1026;
            loopCounter_ = 0;
            select_ = 0;
            selectFukidashiWait_ = 0;
            focusCount_ = 0;
            frame_ = 0;
            sweepWait_ = 0;
            apdat_.objects_.RemoveAllElements();
            ZExtension.SetEnable(true);
            focusCount_ = 0;
            lackMoneyCount_ = 0;
            popAvg_ = 0;
            popRange_ = 0;
            modalBeforeState_ = GameForm.STATE_PUB;
            openWait_ = 2;
            guerrillaCheckFrame_ = 0;
            errLine_ = 1027;
            apdat_.UpdateQuest(false);
            errLine_ = 1028;
            errLine_ = 1029;
            // Stamina catches up on elapsed time first. Then the money in save int 145 and the
            // stamina in save int 144 are credited and both are zeroed, so each is applied once.
            UpdateStamina();
            if ((int)apdat_.save_.ints[145] > 0)
            {
                apdat_.AddMoney((int)apdat_.save_.ints[145]);
            }
            apdat_.save_.ints[145] = 0;
            if ((int)apdat_.save_.ints[144] > 0)
            {
                apdat_.AddStamina((int)apdat_.save_.ints[144]);
            }
            apdat_.save_.ints[144] = 0;
            apdat_.UpdateUsingItems(false);
            // Save int 29 is not -1 after a sortie: temporary characters appended to characters_
            // are removed and the game is saved. _update later reads and resets the same value.
            if ((int)apdat_.save_.ints[29] != -1)
            {
                data.StageData stageData = null;
                if ((int)apdat_.save_.ints[27] != -1)
                {
                    stageData = apdat_.stageData_[(int)apdat_.save_.ints[27]];
                }
                // For challenge stages, at most two entries are checked from the end of
                // characters_, at index Length - 1 - i with Length re-read after each trim. Each
                // must be in battleTeam_ from slot 2 up to be removed, and the loop stops at the
                // first that is not.
                if (stageData != null && stageData.IsChallenge())
                {
                    stageData.achieveRatio_ = stageData.CalcAchieveRatio();
                    for (int i = 0; i < 2; i++)
                    {
                        data.Character character = apdat_.characters_[apdat_.characters_.Length - 1 - i];
                        bool inTeam = false;
                        for (int j = 2; j < apdat_.battleTeam_.Length; j++)
                        {
                            if (apdat_.battleTeam_[j] != null && apdat_.battleTeam_[j].id_ == character.id_)
                            {
                                apdat_.battleTeam_[j] = null;
                                inTeam = true;
                            }
                        }
                        if (!inTeam)
                        {
                            break;
                        }
                        data.Character[] characters = new data.Character[apdat_.characters_.Length - 1];
                        JSystem.Arraycopy(apdat_.characters_, 0, characters, 0, characters.Length);
                        apdat_.characters_ = characters;
                    }
                    for (int i = 2; i < apdat_.battleTeam_.Length; i++)
                    {
                        apdat_.battleTeam_[i] = null;
                    }
                }
                else
                {
                    // Otherwise the last character is dropped only when its id equals save int
                    // 109, its state_ is not 2, its type_ is not 4 and it is not a member; its
                    // team slots are cleared first.
                    data.Character character = apdat_.characters_[apdat_.characters_.Length - 1];
                    if (character != null && character.id_ == (int)apdat_.save_.ints[109] && character.state_ != 2 && character.type_ != 4 && !apdat_.members_.Contains(character))
                    {
                        for (int i = 0; i < apdat_.battleTeam_.Length; i++)
                        {
                            if (apdat_.battleTeam_[i] != null && apdat_.battleTeam_[i].id_ == character.id_)
                            {
                                apdat_.battleTeam_[i] = null;
                            }
                        }
                        data.Character[] characters = new data.Character[apdat_.characters_.Length - 1];
                        JSystem.Arraycopy(apdat_.characters_, 0, characters, 0, characters.Length);
                        apdat_.characters_ = characters;
                    }
                }
                try
                {
                    // Exceptions from this save are swallowed, so the rest of _init still runs.
                    apdat_.AutoSave();
                }
                catch (System.Exception)
                {
                }
            }
            // Arena result handling when save int 163 is 1. The log is battleArenaLog_ when set,
            // otherwise the last entry of arenaLog_[1]; a win needs result 1 and a team.
            if ((int)apdat_.save_.ints[163] == 1)
            {
                if (apdat_.battleArenaLog_ != null || apdat_.arenaLog_[1].Count > 0)
                {
					ArenaLog arenaLog = (apdat_.battleArenaLog_ == null) ? System.Linq.Enumerable.Last(apdat_.arenaLog_[1]) : apdat_.battleArenaLog_;
					bool won = apdat_.battleArenaResult_ == 1 && apdat_.battleArenaTeam_ != null;
                    if (won)
                    {
                        apdat_.AddMoney(apdat_.GetArenaBonus(apdat_.battleArenaTeam_));
                        arenaLog.result_ = 1;
                        if (apdat_.battleArenaLog_ == null)
                        {
                            int[] arenaResultScores = apdat_.GetArenaResultScores(apdat_.battleArenaTeam_, true);
                            arenaLog.myScore_ = arenaResultScores[0];
                            arenaLog.vsScore_ = arenaResultScores[1];
                        }
                        else
                        {
                            // For an existing log, the previous revenge score is swapped out of
                            // save int 160. With 1200 stored, an old 30 and a new 45, the total
                            // becomes 1215.
                            if (arenaLog.isRevenge_)
                            {
                                apdat_.save_.ints[160] -= arenaLog.revengeScore_;
                            }
                            int[] arenaResultScores2 = apdat_.GetArenaResultScores(apdat_.battleArenaTeam_, true);
                            arenaLog.revengeScore_ = arenaResultScores2[0];
                            apdat_.save_.ints[160] += arenaLog.revengeScore_;
                        }
                    }
                    // For a fresh log, myScore_ is added whether or not the match was won, and the
                    // total is held between 0 and 5000, so 4990 + 20 gives 5000.
                    if (apdat_.battleArenaLog_ == null)
                    {
                        apdat_.save_.ints[160] = AppData.Clamp((int)apdat_.save_.ints[160] + arenaLog.myScore_, 0, 5000);
                    }
                    // The result dialog is kept for later: _update pushes it once the form is in
                    // the pub or hangar and no earlier check returned.
                    if (apdat_.battleArenaResult_ != -1 && apdat_.battleArenaTeam_ != null)
                    {
                        dialogArenaResult_ = new SubForm(205);
                        dialogArenaResult_.arenaLog_ = arenaLog;
                        dialogArenaResult_.arenaTeam_ = apdat_.battleArenaTeam_;
                    }
                }
            }
            // The arena fields are cleared whatever happened. Save int 161 counts arena returns,
            // and the flag is saved to disk at once so the result is not applied twice after a
            // restart.
            bool wasArena = (int)apdat_.save_.ints[163] == 1;
            apdat_.battleArenaTeam_ = null;
            apdat_.battleArenaLog_ = null;
            apdat_.battleArenaResult_ = -1;
            if ((int)apdat_.save_.ints[163] == 1)
            {
                apdat_.save_.ints[161]++;
            }
            apdat_.save_.ints[163] = 0;
            if (wasArena)
            {
                apdat_.AutoSave();
            }
            errLine_ = 1030;
            bootDayCheckFrame_ = 0;
            // Baseline for UpdateGameViewSize, so a resize after _init shifts the cursor by half
            // the change.
            lastGameViewWidth_ = view_.GetGameWidth();
            lastGameViewHeight_ = view_.GetGameHeight();
            ImageAtlasManager imageAtlasManager = ImageAtlasManager.GetInstance();
            if (imageAtlasManager.GetAtlasCount() > 0)
            {
                imageAtlasManager.GetAtlas(0).Compaction();
            }
            // The offscreen is created on the UI thread with DynamicRender as its painter and
            // GetLayoutMethod as its size source.
            IApplication.GetCurrentApp().RunOnUiThread(() =>
            {
                offscreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(this.DynamicRender), null, new Offscreen.GetLayoutMethod(this.GetLayoutMethod), 0, 1);
            }, true);
            errFunc_ = -1;
        }

        /// <summary>
        /// The offscreen always matches the full view size, in ARGB8888 with point filtering.
        /// </summary>
        private void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
        {
            width = view_.GetGameWidth();
            height = view_.GetGameHeight();
            format = Image.Format.ARGB8888;
            filterMode = Image.Filter.POINT;
        }

        /// <summary>
        /// Paints the scene and HUD header into the given target: the offscreen, or the screen when
        /// offscreen_ is null. It returns false to skip repainting when the offscreen already has
        /// content and the form is not active, so the last image stays on screen.
        /// </summary>
        private bool DynamicRender(Graphics g, Offscreen offscreen)
        {
            if (offscreen != null && !offscreen.IsEmpty && !Active())
            {
                return false;
            }
            long startTime = JSystem.CurrentTimeMillis();
            try
            {
                bool active = Active();
                int sceneType = GetSceneType();
                // Scene-to-screen offset: an object at scene y 0 with cam y -56 lands at screen y
                // 25 + 56 = 81.
                int offsetX = GameForm.VIEW_X - cam_[sceneType][0];
                int offsetY = GameForm.VIEW_Y - cam_[sceneType][1];
                apdat_.ClearZSortObjects();
                // The game area serves as both the front clip and the only back clip, so visible
                // objects get bit 1 from GetZListBitsFront and bit 2 from GetZListBitsBack.
                frontClips_[0] = GameForm.VIEW_X;
                frontClips_[1] = GameForm.VIEW_Y;
                frontClips_[2] = GetGameWidth();
                frontClips_[3] = GetGameHeight();
                MakeZObjects(frontClips_, new int[][] { frontClips_ });
                for (int i = 0; i < 5; i++)
                {
                    apdat_.Zsort(i, offsetY * 200);
                }
                // Lists 1 then 0 are drawn with every mask bit except 1. The bit-1 part of list 0
                // and the effects are added only outside STATE_OPEN while active.
                apdat_.DrawZSortObjects(g, 1, BitUtil.Off(-1, 1), false);
                apdat_.DrawZSortObjects(g, 0, BitUtil.Off(-1, 1), false);
                if (state_ != GameForm.STATE_OPEN)
                {
                    if (active)
                    {
                        apdat_.DrawZSortObjects(g, 0, 1, false);
                    }
                    if (active)
                    {
                        apdat_.DrawEffect(g, -offsetX, -offsetY);
                    }
                }
                apdat_.resGame_.DrawSeb(g, 0f, 0f, 1);
                apdat_.DrawNumImage(g, 83, (long)(int)apdat_.save_.ints[24], 47f, 5f, 0, 4);
                // Rank gauge from 0 to 1000: save int 40 * 1000 / (next - 1), capped at 1000. With
                // next 301 and 150 points the gauge is at 500; when no next rank exists it is
                // full.
                if (apdat_.GetNextRankPoint() > 0)
                {
                    apdat_.DrawSeb(g, 10, 16, apdat_.resGame_.seb[11], apdat_.resGame_.img, 0, AppData.ClampMax((int)apdat_.save_.ints[40] * 1000 / (apdat_.GetNextRankPoint() - 1), 1000), 1000);
                }
                else
                {
					apdat_.DrawSeb(g, 10, 16, apdat_.resGame_.seb[11], apdat_.resGame_.img, 0, 1000, 1000);
                }
                apdat_.DrawNumImage(g, 164, (long)(int)apdat_.save_.ints[25], 84f, 11f, 0, 4);
                // Below maximum stamina, a countdown is drawn as minutes and two-digit seconds:
                // 135 shows 2 and 15. The minutes part is skipped while under 60.
                if ((int)apdat_.save_.ints[25] < apdat_.GetStaminaMax())
                {
                    int value = AppData.Clamp((int)(apdat_.GetStaminaTime() - (long)apdat_.save_.lngs[29] / (long)1000), 0, apdat_.GetStaminaTime());
                    apdat_.DrawNumImage(g, 84, MyFormBase.Format(value % 60, 2, '0'), 113f, 3f, 0f, 4);
                    if (value / 60 > 0)
                    {
                        apdat_.resCom_.DrawSebAnchor(g, 102f, 3f, 84, 10, 4);
                        apdat_.DrawNumImage(g, 84, (long)(value / 60), 97f, 3f, 0, 4);
                    }
                }
                else
                {
                    apdat_.resGame_.DrawSeb(g, 94f, 3f, 77);
                }
                if (apdat_.GetReviseStaminaRatio() < 100)
                {
                    apdat_.resCom_.DrawSebAnchor(g, 115f, 12f, 54, 2, 4);
                }
                int[] sprite = apdat_.resGame_.seb[13].GetSprite(0, 0);
                // Stamina bar height scales to the sprite height minus 1, plus one row when
                // stamina is above 0, so any stamina shows. With height 20 and maximum 50, stamina
                // 1 gives 1 row and 50 gives 20.
                int staminaBar = (int)apdat_.save_.ints[25] * (sprite[5] - 1) / apdat_.GetStaminaMax();
                if ((int)apdat_.save_.ints[25] > 0)
                {
                    staminaBar++;
                }
                staminaBar = AppData.Clamp(staminaBar, 0, sprite[5]);
                if (staminaBar > 0)
                {
                    apdat_.DrawSebRepeat(g, apdat_.resGame_, 57, 21 - staminaBar, 13, 0, sprite[4], staminaBar);
                }
                // Save int 43 is stepped here during painting and wraps every 60, which drives the
                // bounce of the number from save int 42.
                if (state_ != GameForm.STATE_OPEN && (int)apdat_.save_.ints[43] > 0 && (int)apdat_.save_.ints[42] > 0)
                {
                    apdat_.save_.ints[43] = ((int)apdat_.save_.ints[43] + 1) % 60;
                    int y = 17 - Util.Easing2(0, 6, 12, (int)apdat_.save_.ints[43] + 1, 80);
                    apdat_.DrawNumImage(g, 65, ":", (long)((int)apdat_.save_.ints[42]), string.Empty, 31f, (float)y, 0f, 2);
                }
                int x = 0;
                int infoY = GameForm.VIEW_Y;
                // The hangar header appears when any open SubForm with id 6 has config[4] set to
                // 1.
                if (IsHangarInfo())
                {
                    int hangarInfoY = GameForm.VIEW_Y - 3;
                    apdat_.resGame_.DrawSeb(g, 0f, (float)hangarInfoY, 54, 1);
                    int digitWidth = 8;
                    apdat_.resGame_.DrawSeb(g, 0f, (float)(hangarInfoY + 1), 55, 2);
                    x = 66;
                    apdat_.DrawNumImage(g, 176, (long)apdat_.GetAirplaneMax(), (float)x, (float)(hangarInfoY + 4), 0, 4);
                    // Numbers are right-aligned leftward: maximum, slash, count. A 2-digit maximum
                    // at x 66 puts the slash at 66 - 17 = 49 and the count at 40. Image 177
                    // replaces 176 when airplanes exceed the maximum.
                    x -= Util.GetNumFigures(apdat_.GetAirplaneMax()) * digitWidth + 1;
                    apdat_.resCom_.DrawSebAnchor(g, (float)x, (float)(hangarInfoY + 4), 176, 10, 4);
                    x -= digitWidth + 1;
                    apdat_.DrawNumImage(g, (apdat_.airplanes_.Size() <= apdat_.GetAirplaneMax()) ? 176 : 177, (long)apdat_.airplanes_.Size(), (float)x, (float)(hangarInfoY + 4), 0, 4);
                }
                int barY = view_.GetGameHeight() - GameForm.BOTTOM_INFO_BAR;
                bool showBar = true;
                // Pointing at an airplane, or at a character in state 2, replaces the bottom bar
                // with that object's details.
                RoomObject touchObject = GetTouchObject(false);
                if (touchObject != null)
                {
                    infoY = view_.GetGameHeight() - 26;
                    int textY = infoY + 7;
                    int right = view_.GetGameWidth() - 8;
                    if (touchObject.type_ == RoomObject.TYPE_PLANE)
                    {
                        Airplane airplane = null;

                        if (touchObject.data_ != null)
                        {
                            airplane = touchObject.data_.GetPlane();
                        }
                        apdat_.resGame_.DrawSeb(g, 0f, (float)infoY, 16);
                        apdat_.resCom_.DrawSeb(g, 8f, (float)(textY - 1), 117, airplane.GetPlaneType());
                        g.SetColor(255, 255, 255);
                        g.DrawText(airplane.GetName(), 28f, (float)textY, 95f, 0);
                        HangarFloor workshop = airplane.GetWorkshop();

                        // An idle or missing workshop shows the durability gauge; a running task
                        // shows its label (type 1 or 2) and the remaining time instead.
                        if (workshop == null || workshop.laboTask_.type_ == -1)
                        {
                            g.SetColor(100, 200, 255);
                            g.DrawString(MyFormBase.LT("耐久"), (float)(right - 48), (float)textY, 4);
                            apdat_.DrawDurabilityGauge(g, right - 44, textY, 44, airplane, true);
                        }
                        else
                        {
							long remainingTime = workshop.laboTask_.GetRemainingTime();
							string workName = string.Empty;
							if (workshop.laboTask_.type_ == 1)
							{
								workName = MyFormBase.LT("改修");
							}

							if (workshop.laboTask_.type_ == 2)
							{
								workName = MyFormBase.LT("修理");
							}

                            g.SetColor(100, 200, 255);
                            g.DrawString(workName, (float)(right - 48), (float)textY, 4);
                            g.SetColor(255, 255, 255);
                            g.DrawString(AppData.GetTimeText(remainingTime, true), (float)right, (float)textY, 4);
                        }
                        showBar = false;
                    }
                    else if (touchObject.type_ == RoomObject.TYPE_CHARA)
                    {
                        data.Character chara = touchObject.data_.GetChara();
                        if (chara.state_ == 2)
                        {
                            apdat_.resGame_.DrawSeb(g, 0f, (float)infoY, 16);
                            int centerY = infoY + apdat_.resGame_.img[52].GetHeight() / 2;
                            g.SetColor(255, 255, 255);
                            g.DrawText(chara.name_, 8f, (float)textY, 72f, 0);
                            right -= 50;
                            apdat_.resCom_.DrawSebAnchor(g, (float)right, (float)(centerY - apdat_.resCom_.img[61].GetHeight() / 2), 66, 0, 4);
                            apdat_.DrawExpGauge(g, right, textY, 50, chara.exp_, chara.GetNextExp(), 0L);
                            right -= apdat_.resCom_.img[61].GetWidth();
                            // The zh-CN language uses a differently anchored level label, centred
                            // on the row.
                            if (bririlin.unity.util.Language.GetLanguageCode() == "zh-CN")
                            {
                                int height = apdat_.resCom_.img[37].GetHeight();
                                apdat_.resCom_.DrawSebAnchor(g, (float)(right - 16), (float)(centerY - height / 2), 10, 2, 4);
                            }
                            else
                            {
                                apdat_.resCom_.DrawSebAnchor(g, (float)(right - 16), (float)(textY + 4), 10, 0, 4);
                            }
                            apdat_.DrawNumImage(g, 88, (long)chara.level_, (float)(right - 1), (float)(textY + 1), 0, 4);
                            showBar = false; 
                        }
                    }
                }
                if (showBar)
                {
                    apdat_.resGame_.DrawSeb(g, 0f, (float)barY, 54);
                    int width = 7;
                    int numY = barY + 10;
                    // With save int 69 set, a gauge shows 1000 - elapsed * 1000 / 21600000 since
                    // save long 8, clamped from 0 to 1000; after 3 hours of a 6-hour span it reads
                    // 500.
                    if ((int)apdat_.save_.ints[69] == 0)
                    {
                        apdat_.resGame_.DrawSeb(g, 4f, (float)(barY + 6), 55, 0);
                    }
                    else
                    {
                        apdat_.resGame_.DrawSeb(g, 2f, (float)(barY + 5), 55, 1);
                        apdat_.resGame_.DrawSeb(g, 21f, (float)(barY + 19), 53, 0);
                        int remainingRatio = (int)AppData.Clamp(1000L - (AppData.GetTimeMillis() - (long)apdat_.save_.lngs[8]) * (long)1000 / 21600000L, 0L, 1000L);
                        apdat_.DrawSeb(g, 22, barY + 19 + 1, apdat_.resGame_.seb[53], apdat_.resGame_.img, 1, remainingRatio, 1000);
                        numY = barY + 8;
                    }
                    x = 77;
                    apdat_.DrawNumImage(g, 178, (long)apdat_.GetStoreItemMax(), (float)x, (float)numY, 0, 4);
                    x -= Util.GetNumFigures(apdat_.GetStoreItemMax()) * width + 1;
                    apdat_.resCom_.DrawSebAnchor(g, (float)x, (float)numY, 178, 10, 4);
                    x -= width + 1;
                    apdat_.DrawNumImage(g, apdat_.GetStoreItemNum() <= apdat_.GetStoreItemMax() ? 178 : 179, (long)apdat_.GetStoreItemNum(), (float)x, (float)numY, 0, 4);
                    width = 8;
                    // Without salvage airplanes the airplane counter ends at x 160. With some, it
                    // moves to 150 to make room for the salvage count drawn at 174.
                    if (apdat_.salvageAirplanes_.Size() == 0)
                    {
                        apdat_.resGame_.DrawSeb(g, 94f, (float)(barY + 5), 55, 2);
                        x = 160;
                    }
                    else
                    {
                        apdat_.resGame_.DrawSeb(g, 91f, (float)(barY + 5), 55, 2);
                        x = 150;
                    }
                    apdat_.DrawNumImage(g, 176, (long)apdat_.GetAirplaneMax(), (float)x, (float)(barY + 8), 0, 4);
                    x -= Util.GetNumFigures(apdat_.GetAirplaneMax()) * width + 1;
                    apdat_.resCom_.DrawSebAnchor(g, (float)x, (float)(barY + 8), 176, 10, 4);
                    x -= width + 1;
                    apdat_.DrawNumImage(g, (apdat_.airplanes_.Size() <= apdat_.GetAirplaneMax()) ? 176 : 177, (long)apdat_.airplanes_.Size(), (float)x, (float)(barY + 8), 0, 4);
                    if (apdat_.salvageAirplanes_.Size() > 0)
                    {
                        apdat_.resGame_.DrawSeb(g, 156f, (float)(barY + 5), 55, 3);
                        apdat_.DrawNumImage(g, 177, (long)apdat_.salvageAirplanes_.Size(), 174f, (float)(barY + 8), 0, 4);
                    }
                    // Counts normal floors of model 2 and model 3, how many of them run a task,
                    // and finds the floor whose task finishes first.
                    int workshops = 0;
                    int busyWorkshops = 0;
                    int labs = 0;
                    int busyLabs = 0;
                    long soonest = 9223372036854775807L;
                    HangarFloor soonestFloor = null;
                    for (int i = 0; i < apdat_.hangar_.floors_.Length; i++)
                    {
                        for (int j = 0; j < apdat_.hangar_.floors_[i].Length; j++)
                        {
                            HangarFloor floor = apdat_.hangar_.floors_[i][j];
                            if (floor != null && floor.state_ == HangarFloor.STATE_NORMAL)
                            {
                                if (floor.modelId_ == 2)
                                {
                                    workshops++;
                                }
                                if (floor.modelId_ == 3)
                                {
                                    labs++;
                                }
                                if (floor.laboTask_ != null && floor.laboTask_.type_ != -1)
                                {
                                    long remaining = floor.laboTask_.GetRemainingTime();
                                    if (remaining < soonest)
                                    {
                                        soonest = remaining;
                                        soonestFloor = floor;
                                    }
                                    if (floor.modelId_ == 2)
                                    {
                                        busyWorkshops++;
                                    }
                                    if (floor.modelId_ == 3)
                                    {
                                        busyLabs++;
                                    }
                                }
                            }
                        }
                    }
                    if (soonestFloor == null)
                    {
                        apdat_.resGame_.DrawSeb(g, 192f, (float)(barY + 6), 55, 4);
                        apdat_.DrawNumImage(g, 176, (long)(workshops + labs), 227f, (float)(barY + 8), 0, 4);
                    }
                    else
                    {
                        apdat_.resGame_.DrawSeb(g, 186f, (float)(barY + 6), 55, soonestFloor.GetWorkIcon());
                        // One busy floor gets a single large gauge. Otherwise the soonest task
                        // gets the top gauge, and up to 2 more, or 3 when at least 3 others are
                        // busy, share 28 px below. The break leaves only the inner loop, and each
                        // later row breaks at once.
                        if (busyWorkshops + busyLabs == 1)
                        {
                            apdat_.DrawWorkGauge(g, 210, barY + 11, 28, soonestFloor.laboTask_.GetProgressRatio(), 100);
                        }
                        else
                        {
                            int gaugeMax = 2;
                            int othersBusy = busyWorkshops + busyLabs - 1;
                            if (othersBusy >= 3)
                            {
                                gaugeMax = 3;
                            }
                            apdat_.DrawWorkGauge(g, 210, barY + 7, 28, soonestFloor.laboTask_.GetProgressRatio(), 100);
                            int gauges = 0;
                            int l = 0;
                            while (l < apdat_.hangar_.floors_.Length)
                            {
                                for (int j = 0; j < apdat_.hangar_.floors_[l].Length; j++)
                                {
                                    if (gauges >= gaugeMax)
                                    {
                                        break;
                                    }
                                    HangarFloor floor = apdat_.hangar_.floors_[l][j];
                                    if (floor != null && floor.state_ == HangarFloor.STATE_NORMAL && floor != soonestFloor && floor.laboTask_ != null && floor.laboTask_.type_ != -1)
                                    {
                                        int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(0, 28, -1, gauges, gaugeMax);
                                        apdat_.DrawWorkGauge(g, 210 + evenlyDivisionArea[0], barY + 14, evenlyDivisionArea[1] - evenlyDivisionArea[0], floor.laboTask_.GetProgressRatio(), 100);
                                        gauges++;
                                    }
                                }
                                l++;
                            }
                        }
                    }
                    // Each balloon advances one frame only while no popup message or popup script
                    // is pending and the form is active. Negative frames keep it hidden, 0 to 60
                    // draw it, and beyond 60 it is switched off.
                    for (int j = 0; j < noticeGarbageShow_.Length; j++)
                    {
                        if (noticeGarbageShow_[j])
                        {
                            if (apdat_.popupMessages_.Size() == 0 && apdat_.popupScriptBuffer_.Size() == 0 && Active())
                            {
                                noticeGarbageFrame_[j]++;
                                if (60 < noticeGarbageFrame_[j])
                                {
                                    noticeGarbageShow_[j] = false;
                                }
                                else if (0 <= noticeGarbageFrame_[j])
                                {
                                    string str = MyFormBase.LT("あと <0>", AppData.GetTimeTextUnit(noticeGarbageRemaining_[j], true));
                                    width = g.GetFont((Font)null).StringWidth(str);
                                    int anchorX = (j == 0) ? 10 : 162;
                                    int windowX = AppData.ClampMin(anchorX - width / 2, 5);
                                    numY = barY + 7;
                                    if (noticeGarbageFrame_[j] < 32)
                                    {
                                        // For the first 32 frames the balloon moves up 1 px and
                                        // back every 4 frames, since frame / 4 % 2 alternates 0
                                        // and 1.
                                        numY -= noticeGarbageFrame_[j] / 4 % 2;
                                    }
                                    apdat_.DrawFukidashiWindow2(g, windowX, numY, width, true, anchorX, str, true);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Painting time is recorded even when painting throws.
                drawRenderTime_ = JSystem.CurrentTimeMillis() - startTime;
            }
            return true;
        }

        /// <summary>
        /// True when any open SubForm with id 6 has config[4] set to 1; DynamicRender then draws
        /// the hangar airplane counter in the header.
        /// </summary>
        private bool IsHangarInfo()
        {
            bool result = false;
            for (int i = 0; i < formMan_.GetFormsNum(); i++)
            {
                bririlin.unity.form.FormBase form = formMan_.GetForm(i);
                if (form.GetId() == 6)
                {
                    SubForm subForm = (SubForm)form;
                    int[] config = subForm.GetConfig();
                    if (config[4] == 1)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Called after state, season or gift changes so that the offscreen is cleared and
        /// DynamicRender repaints it from scratch.
        /// </summary>
        public void ResetOffscreen()
        {
            int sceneType = GetSceneType();
            qCam_[sceneType][0] = (qCam_[sceneType][1] = int.MaxValue);
            if (offscreen_ != null)
            {
                offscreen_.Clear(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Per-frame entry: it returns at once while the init thread runs, runs the fade, handles
        /// soft-label and confirm keys, then runs _update speed × stepsPerFrame times while this
        /// form is on top.
        /// </summary>
        public override bool Update()
        {
            base.Update();
            UpdateGameViewSize();
            UpdateNotifyValue();
            if (thState_ == GameForm.THSTATE_RUN && thMode_ == GameForm.THMODE_INIT)
            {
                this.initFrame_++;
                return true;
            }
            try
            {
                errFunc_ = 1;
                errLine_ = 0;
                if (Config.DEBUG && canvas_.CheckKeyPulse(1))
                {
                    errFunc_ = -1;
                    return formMan_.Push(new DebugForm());
                }
                // At 10 fps or less each frame runs two steps, so game time keeps pace with a
                // faster loop.
                int stepsPerFrame = 1;
                if (formMan_.GetTargetFps() <= 10)
                {
                    stepsPerFrame = 2;
                }
                apdat_.PlayBgm(2);
                int speed = 1;
                // Save int 9 doubles the step count, but only in STATE_PUB; with it set at 10 fps
                // the loop runs 4 steps.
                if ((int)apdat_.save_.ints[9] == 1)
                {
                    speed = 2;
                }
                if (state_ != GameForm.STATE_PUB)
                {
                    speed = 1;
                }
                if (Config.DEBUG && canvas_.CheckKeyState(16))
                {
                    speed = 20;
                    if (canvas_.CheckKeyState(32))
                    {
                        speed = 400;
                    }
                }
                // Each fade phase lasts 7 frames, from 0 to 6 and then over. SetFade(STATE_HANGAR)
                // fades out, applies ChangeState when that phase ends, fades in for 7 more frames,
                // then restores the labels. Until then Update returns before any key or game step.
                if (fadeType_ != -1)
                {
                    fadeFrame_++;
                    if (fadeFrame_ > 6)
                    {
                        fadeFrame_ = 0;
                        if (fadeType_ == 1)
                        {
                            if (fadeState_ != -1)
                            {
                                ChangeState(fadeState_);
                            }
                            fadeType_ = fadeNext_;
                            fadeState_ = -1;
                            fadeNext_ = -1;
                        }
                        else
                        {
                            fadeType_ = fadeNext_;
                            fadeNext_ = -1;
                        }
                        if (fadeType_ == -1)
                        {
                            SetStateSoftLabel(state_);
                            errFunc_ = -1;
                            return false;
                        }
                    }
                    errFunc_ = -1;

                    return true;
                }
                // Keys are ignored during the first steps after Init, while keyInvalidWait_ is
                // above 0.
                if (keyInvalidWait_ <= 0)
                {
                    if (apdat_.IsPushSoftLabel(8))
                    {
                        errFunc_ = -1;
                        return Push(menu_);
                    }
                    if (apdat_.IsPushSoftLabel(7))
                    {
                        errFunc_ = -1;
                        return base.Push(new SubForm(10));
                    }
                    if (apdat_.IsPushSoftLabel(51))
                    {
                        SetFade(GameForm.STATE_HANGAR);
                        apdat_.EndEvent(546);
                        apdat_.ClearTouchGuide(27);
                    }
                    else if (apdat_.IsPushSoftLabel(3))
                    {
                        SetFade(GameForm.STATE_PUB);
                    }
                    else if (canvas_.CheckKeyPulse(33554432))
                    {
                        if (select_ == 0)
                        {
                            return base.Push(new SubForm(81));
                        }
                        if (select_ == 1 && apdat_.airplanes_.Size() + (int)apdat_.save_.ints[101] > 0)
                        {
                            return base.Push(new SubForm(19));
                        }
                        if (select_ == 2)
                        {
                            HangarFloor[] labs = apdat_.hangar_.GetFloors(3, false);
                            HangarFloor[] workshops = apdat_.hangar_.GetFloors(2, false);
                            java.util.Vector floors = new java.util.Vector();
                            for (int i = 0; i < workshops.Length; i++)
                            {
                                floors.Add(workshops[i]);
                            }
                            for (int j = 0; j < labs.Length; j++)
                            {
                                floors.Add(labs[j]);
                            }
                            if (floors.Size() > 0)
                            {
                                SubForm subForm = new SubForm(102);
                                subForm.ary1_ = floors;
                                return base.Push(subForm);
                            }
                        }
                    }
                    else if (canvas_.CheckKeyPulse(67108864))
                    {
                        RoomObject.Talk(5);
                        return true;
                    }
                }
                // Stops as soon as another form is on top, so a form pushed during one step blocks
                // the remaining steps of this frame.
                for (int k = 0; k < speed * stepsPerFrame; k++)
                {
                    if (!apdat_.IsTopForm(this))
                    {
                        break;
                    }
                    // First step since the form came back on top: guests, free mercenaries and
                    // trials are refreshed, and save int 19 is set to 10. ProgressTime counts that
                    // down and then restarts check-script group 5.
                    if (!deactive_)
                    {
                        apdat_.UpdateGuestChara(false);
                        apdat_.UpdateFreeMercenary();
                        apdat_.UpdateTrialEvents();
                        apdat_.save_.ints[19] = 10;
                        deactive_ = true;
                    }
                    _update(k);
                }
                errFunc_ = -1;
                loopCounter_ = (loopCounter_ + 1) % 2147483647;
                apdat_.UpdateFighterCache();
            }
            finally
            {
                // Losing the top position is detected here even when a step throws, which arms the
                // refresh above for the next time.
                if (!apdat_.IsTopForm(this))
                {
                    deactive_ = false;
                }
            }
            return true;
        }

        /// <summary>
        /// One game step; frameCount is its index within the frame. Only step 0 handles dialog
        /// results, key input and sprite animation, and later steps end early when another form is
        /// on top.
        /// </summary>
        private bool _update(int frameCount)
        {
            errLine_ = 1;
            // Script arguments are reset every step so values from an earlier script do not leak
            // into this step's events.
            apdat_.scriptArgCharacter_ = -1;
            apdat_.scriptArgVisitMoney_ = -1;
            apdat_.scriptArgVisitSatisfaction_ = -1;
            errLine_ = 2;
            // A closed dialog's result is handled once. dialog_ is cleared first so a handler can
            // set a new one, as the contract dialog does to ask again.
            if (dialog_ != null)
            {
                if (frameCount > 0)
                {
                    return true;
                }
                SubForm subForm = dialog_;
                dialog_ = null;
                // Dialog 100 ends the trial version: it opens Config.URL_SITE and removes every
                // form.
                if (subForm.dialogId_ == 100)
                {
                    Canvas.OpenBrowser(Config.URL_SITE);
                    formMan_.RemoveAllForms();
                    return true;
                }
                // Result 0 runs event 157 and continues. Any other result runs event 158 and shows
                // the same dialog again, so only result 0 ends the loop.
                if (subForm.dialogId_ == GameForm.DLGID_CONTRACT_MINAKO)
                {
                    if (subForm.result_ == 0)
                    {
                        apdat_.ExecEvent(157);
                    }
                    else
                    {
						apdat_.ExecEvent(158);
						dialog_ = SubForm.MakeDialog(MyFormBase.LT("秘書契約を交わします"), MyFormBase.LT("はい\tいいえ"));
						dialog_.dialogId_ = GameForm.DLGID_CONTRACT_MINAKO;
                        return Push(dialog_);
					}
				}
                else if (subForm.dialogId_ == GameForm.DLGID_FACTORY_QUEST)
                {
                    if (subForm.result_ == 0)
                    {
                        apdat_.ExecEvent(175);
                        return true;
                    }
                }
                else if (subForm.dialogId_ == GameForm.DLGID_LOGIN_RETRY)
                {
                    // Result 0 retries the login thread. Otherwise the step continues as if login
                    // had succeeded enough to start the guild rank or technology update.
                    if (subForm.result_ == 0)
                    {
                        ThreadStart(GameForm.THMODE_LOGIN);
                        return true;
                    }
                    apdat_.StartUpdateGuildRankOrTechnology();
                }
                else if (subForm.dialogId_ == GameForm.DLGID_TRANSFER_RECIPE)
                {
                    // Moves every stocked item of table 11 to the item named in its data_[0][0].
                    // Each one gets a notice form; then save int 90 is cleared so the offer is not
                    // repeated.
                    if (subForm.result_ == 0)
                    {
                        apdat_.ExecEvent(315);
                        for (int i = 0; i < apdat_.itemDataTable_[11].Length; i++)
                        {
                            data.ItemData itemData = apdat_.itemDataTable_[11][i];
                            if (itemData.GetStock() > 0L)
                            {
                                itemData.AddStock((long)(int)(-itemData.GetStock()));
                                data.ItemData transferred = apdat_.itemData_[itemData.data_[0][0]];
                                transferred.Find();
                                SubForm notice = new SubForm(119);
                                notice.itemData_ = transferred;
                                base.Push(notice);
                            }
                        }
                        apdat_.save_.ints[90] = 0;
                        return true;
                    }
                }
                else if (subForm.dialogId_ == GameForm.DLGID_TRANSFER_PLANE)
                {
                    // Like the recipe transfer, but for table 13 airplanes: each target airplane
                    // is found, offered in the shop and announced, and save int 87 is cleared.
                    if (subForm.result_ == 0)
                    {
                        apdat_.ExecEvent(338);
                        for (int j = 0; j < apdat_.itemDataTable_[13].Length; j++)
                        {
                            data.ItemData itemData = apdat_.itemDataTable_[13][j];
                            if (itemData.GetStock() > 0L)
                            {
                                itemData.AddStock((long)(int)(-itemData.GetStock()));
                                itemData.ChangeState(3);
                                data.AirplaneData airplaneData = apdat_.airplaneData_[itemData.data_[0][0]];
                                airplaneData.Find();
                                airplaneData.StartShopSale(true);
                                SubForm notice = new SubForm(134);
                                notice.data_ = new DataPack(airplaneData);
                                base.Push(notice);
                            }
                        }
                        apdat_.save_.ints[87] = 0;
                        return true;
                    }
                }
                else if (subForm.dialogId_ == GameForm.DLGID_TRANSFER_WEAPON || subForm.dialogId_ == GameForm.DLGID_TRANSFER_CUSTOM)
                {
                    if (subForm.result_ == 0)
                    {
                        // Weapon and custom transfers share table 14 and differ only in whether
                        // the target part IsArms. Each clears its own save flag, int 88 or int 89.
                        bool isWeapon = subForm.dialogId_ == GameForm.DLGID_TRANSFER_WEAPON;
                        if (isWeapon)
                        {
                            apdat_.ExecEvent(339);
                        }
                        else
                        {
                            apdat_.ExecEvent(378);
                        }
                        for (int k = 0; k < apdat_.itemDataTable_[14].Length; k++)
                        {
                            data.ItemData itemData = apdat_.itemDataTable_[14][k];
                            if (itemData.GetStock() > 0L && apdat_.partsData_[itemData.data_[0][0]].IsArms() == isWeapon)
                            {
                                itemData.AddStock((long)(int)(-itemData.GetStock()));
                                itemData.ChangeState(3);
                                data.PartsData partsData = apdat_.partsData_[itemData.data_[0][0]];
                                partsData.Find();
                                partsData.StartShopSale(true);
                                SubForm notice = new SubForm(135);
                                notice.data_ = new DataPack(partsData);
                                base.Push(notice);
                            }
                        }
                        if (isWeapon)
                        {
                            apdat_.save_.ints[88] = 0;
                        }
                        else
                        {
                            apdat_.save_.ints[89] = 0;
                        }
                        return true;
                    }
                }
                else if (subForm.dialogId_ == GameForm.DLGID_BOSS_LICENSE)
                {
                    if (subForm.result_ == 0)
                    {
                        // The license uses item 202's price. When the money is enough it is paid,
                        // flag 8 is switched off and event 361 runs; otherwise a message form is
                        // pushed.
                        data.ItemData license = apdat_.itemData_[202];
                        if (apdat_.CheckMoney(license.GetPrice()))
                        {
                            apdat_.SubMoney(license.GetPrice());
                            apdat_.Off(8L);
                            apdat_.ExecEvent(361);
                        }
                        else
                        {
                            return Push(MyFormBase.LT("お金が足りません"));
                        }
                    }
                    else
                    {
                        apdat_.ExecEvent(362);
                    }
                }
                else if (subForm.dialogId_ == 8011)
                {
                    if (subForm.result_ == 0)
                    {
                        apdat_.save_.ints[142] = 2;
                    }
                    else
                    {
                        apdat_.save_.ints[142] = 0;
                        apdat_.save_.ints[141] = 21;
                        apdat_.ExecEvent(561);
                    }
                    apdat_.AutoSave();
                    if (subForm.result_ == 0)
                    {
                        // After the save, result 0 opens the store listing built from this app's
                        // package name.
                        string packageName = IApplication.GetCurrentApp().GetPackageName();
                        Canvas.OpenBrowser("market://details?id=" + packageName + "&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D" + packageName + "_lite%26utm_campaign%3Dbanner");
                    }
                }
                else
                {
                    if (subForm.dialogId_ == GameForm.DLGID_PUSHINTRO)
                    {
                        if (subForm.result_ == 0)
                        {
                            BririlinPlugin.jumpNotificationSettings();
                        }
                        subForm = null;
                        return true;
                    }
                }
            }
            // Shown once per Init when Init found notifications off and its counter at 0.
            if (pushIntro_)
            {
                pushIntro_ = false;
                dialog_ = SubForm.MakeDialog(MyFormBase.LT("プッシュ通知をONにしていると<br>プレゼントがもらえたり<br>カイロ社の新作ゲームやセール情報が届くかも"), "はい\tいいえ", 1);
                dialog_.dialogId_ = GameForm.DLGID_PUSHINTRO;
                base.Push(dialog_);
            }
            errLine_ = 3;
            if (dialog_ != null)
            {
                return true;
            }
            // Steps after the first stop when another form took the top during this frame.
            if (frameCount > 0 && formMan_.GetTopForm() != this)
            {
                return false;
            }
            frame_ = (frame_ + 1) % 2147483647;
            int hour = apdat_.GetHour();
            errLine_ = 4;
            // Handles a finished worker: RUN waits, a successful login saves and starts
            // follow-ups, a failed login offers a retry, and a failed init rethrows the worker's
            // exception here on the UI side.
            if (thState_ != GameForm.THSTATE_NONE)
            {
                if (thState_ == GameForm.THSTATE_RUN)
                {
                    return true;
                }
                try
                {
                    if (thState_ == GameForm.THSTATE_OK)
                    {
                        if (thMode_ == GameForm.THMODE_LOGIN)
                        {
                            apdat_.AutoSave();
                            apdat_.UpdateAirplaneResource();
                            apdat_.StartUpdateGuildRankOrTechnology();
                        }
                    }
                    else if (thState_ == GameForm.THSTATE_NG)
                    {
                        if (thMode_ == GameForm.THMODE_LOGIN)
                        {
                            dialog_ = SubForm.MakeDialog(MyFormBase.LT("エラーが発生しました\nリトライしますか？"), MyFormBase.LT("はい\tいいえ"));
                            dialog_.dialogId_ = GameForm.DLGID_LOGIN_RETRY;
                            return base.Push(dialog_);
                        }
                        else if (thMode_ == GameForm.THMODE_INIT)
                        {
                            if (thExp_ != null)
                            {
                                throw thExp_;
                            }
                            throw new System.Exception(thExp_.ToString());
                        }
                    }
                }
                finally
                {
                    thResult_ = null;
                    thState_ = GameForm.THSTATE_NONE;
                }
            }
            // Debug only: every 20 loops, a line with day, hour and rank is appended to save
            // string 2 when the elapsed day count changes.
            if (Config.DEBUG && loopCounter_ % 20 == 0)
            {
                long timeMillis = AppData.GetTimeMillis();
                long elapsed = timeMillis - (long)apdat_.save_.lngs[13];
                int[] timeElements = AppData.GetTimeElements(elapsed);
                int days = timeElements[4];
                int hours = timeElements[3];
                int minutes = timeElements[2];
                if ((long)days != (long)apdat_.save_.lngs[21])
                {
                    apdat_.save_.lngs[21] = days;
                    apdat_.save_.strs[2] += MyFormBase.LT("<0>日 <1>時 <2>\n", MyFormBase.Format(days, 2) + "\t" + MyFormBase.Format(hours, 2) + "\t" + MyFormBase.Format((int)apdat_.save_.ints[24], 2));
                }
            }
            apdat_.UpdateEffect();
            apdat_.UpdateEffect3D();
            apdat_.UpdateAcquireDecoration();
            // Opening sequence: at openFrame_ 11 the openTask_ steps run in order across steps. A
            // step that starts a thread or pushes a form returns, and openFrame_ stays at 11 until
            // the thread ends, so the next step runs then.
            if (state_ == GameForm.STATE_OPEN)
            {
                if (openFrame_ == 11)
                {
                    if (openTask_ == 0)
                    {
                        openTask_++;
                        // Step 0: when save int 162 is 1, the arena log is refreshed and sent in
                        // the background if IsSendArena reports pending data or no full pull has
                        // happened yet.
                        if ((int)apdat_.save_.ints[162] == 1)
                        {
                            apdat_.UpdateArenaLog();
                            if (apdat_.IsSendArena() || !initialArenaUpdate_)
                            {
                                ThreadStart(GameForm.THMODE_ARENA);
                            }
                            return true;
                        }
                    }
                    if (openTask_ == 1)
                    {
                        openTask_++;
                        // Step 1: the login thread runs once per session, guarded by
                        // isLoginPupil_.
                        if (!apdat_.isLoginPupil_)
                        {
                            apdat_.isLoginPupil_ = true;
                            ThreadStart(GameForm.THMODE_LOGIN);
                            return true;
                        }
                    }
                    if (openTask_ == 2)
                    {
                        openTask_++;
                        // Step 2: the login result form opens when gold, points or medals were
                        // granted; the news form opens when the calendar year, month or day
                        // differs from the last showing.
                        if (apdat_.pupilLoginInfo_ != null)
                        {
                            bool hasInfo = false;
                            if (apdat_.pupilLoginInfo_[2] > 0)
                            {
                                hasInfo = true;
                            }
                            if (apdat_.pupilLoginInfo_[3] > 0)
                            {
                                hasInfo = true;
                            }
                            if (apdat_.pupilLoginInfo_[4] > 0)
                            {
                                hasInfo = true;
                            }
                            if (hasInfo)
                            {
                                base.Push(new SubForm(89));
                            }
                        }

                        bool newDay = false;
                        long now = AppData.GetTimeMillis();
                        if (loginNewsDate_ == 0L)
                        {
                            newDay = true;
                        }
                        else
                        {
                            int[] lastDate = Util.ArrayCopy(apdat_.GetCalendar(loginNewsDate_, false));
                            int[] today = Util.ArrayCopy(apdat_.GetCalendar(now, false));
                            if (lastDate[0] != today[0] || lastDate[1] != today[1] || lastDate[2] != today[2])
                            {
                                newDay = true;
                            }
                        }
                        if (newDay)
                        {
                            int[] calendar = apdat_.GetCalendar(now, false);
                            loginNewsDate_ = now;
                            SubForm subForm = new SubForm(96);
                            subForm.list1_ = Util.ArrayCopy(calendar);
                            base.Push(subForm);
                        }
                        if (!apdat_.IsTopForm(this))
                        {
                            return true;
                        }
                    }
                    if (openTask_ == 3)
                    {
                        openTask_++;
                        UpdateBootDays();
                        if (!apdat_.IsTopForm(this))
                        {
                            return true;
                        }
                    }
                    // Step 4: save int 154 holds invites granted by the login thread (see Run). A
                    // positive value opens the friend form.
                    if (openTask_ == 4)
                    {
                        openTask_++;
                        if ((int)apdat_.save_.ints[154] > 0)
                        {
                            return base.Push(new system.form.FriendForm(14));
                        }
                    }
                    if (openTask_ == 5)
                    {
                        openTask_++;
                        if (BririlinService.GetInstance().GetAsyncConnectNum() > 0)
                        {
                            ThreadStart(GameForm.THMODE_ASYNC);
                            return true;
                        }
                    }
                }
                // openFrame_ advances only while no thread runs and the form is active, so the
                // curtain in Draw waits for background work.
                if (thState_ == GameForm.THSTATE_NONE && Active())
                {
                    openFrame_++;
                }
                if (openFrame_ >= 20)
                {
                    apdat_.UpdateGuerrillaField(true);
                    ChangeState(GameForm.STATE_PUB);
                    if (apdat_.compensations_.Count > 0)
                    {
                        apdat_.Push(new SubForm(202));
                    }
                }
                // The leader walks in: step = openFrame_ - 5, x = min(PLAYER_X - 2 + step / 2,
                // PLAYER_X), y = max(PLAYER_Y + 5 - step, PLAYER_Y). Frame 5 gives (68, 200),
                // frame 8 gives (69, 197) and frame 10 gives (70, 195).
                RoomObject roomObject = GetRoomObject(RoomObject.TYPE_CHARA, apdat_.GetLeader());
                if (roomObject != null)
                {
                    int step = openFrame_ - 5;
                    roomObject.x_ = (float)(AppData.ClampMax(GameForm.PLAYER_X - 2 + step / 2, GameForm.PLAYER_X));
                    roomObject.y_ = (float)(AppData.ClampMin(GameForm.PLAYER_Y + 5 - step, GameForm.PLAYER_Y));
                }
            }
            else if (state_ == GameForm.STATE_PUB || state_ == GameForm.STATE_HANGAR)
            {
                // Pub and hangar step. Most checks below trigger one event or form and return, so
                // each step handles at most one of them, checked in this order.
                if (system.form.TapjoyForm.AcquireBalance())
                {
                    return true;
                }
                apdat_.UpdateArenaLog();
                if (guerrillaCheckFrame_ % 40 == 10 && apdat_.Check(AppData.FLAG_ARENA) && !apdat_.CheckAlreadyEvent(616) && apdat_.GetArenaChallenger() != null)
                {
                    apdat_.ExecEvent(616);
                }
                if (guerrillaCheckFrame_ % 40 == 30)
                {
                    apdat_.UpdateGuerrillaField(true);
                }
                guerrillaCheckFrame_++;
                lastUpdateCampaignCheck_ += 1L;
                if (AppData.GetTimeMillis() - lastUpdateCampaignTime_ >= 5000L || (lastUpdateCampaignCheck_ % 20L == 0L && lastUpdateCampaignDay_ != (long)apdat_.GetCalendar((int[])null, false)[2]))
                {
                    apdat_.UpdateCampaigns();
                    lastUpdateCampaignTime_ = AppData.GetTimeMillis();
                    lastUpdateCampaignDay_ = (long)apdat_.GetCalendar((int[])null, false)[2];
                }
                // The boot-day check runs on every twentieth step; when it counts a new day, the
                // step ends so its form can show.
                bool checkBootDay = bootDayCheckFrame_ % 20 == 0;
                bootDayCheckFrame_++;
                if (checkBootDay && UpdateBootDays())
                {
                    return true;
                }
                if (!apdat_.CheckAlreadyEvent(100) && state_ == GameForm.STATE_PUB)
                {
                    apdat_.ExecEvent(100, (string)apdat_.save_.strs[0], (int[])null);
                    return false;
                }
                if (state_ == GameForm.STATE_HANGAR && !apdat_.CheckAlreadyEvent(346))
                {
                    apdat_.ExecEvent(346);
                    return false;
                }
                if (dialogArenaResult_ != null)
                {
                    base.Push(dialogArenaResult_);
                    dialogArenaResult_ = null;
                    return true;
                }
                // Post-sortie handling while save int 29 is not -1: the quest or stage outcome,
                // random return events and stage or area clear; save int 29 is reset afterwards.
                if ((int)apdat_.save_.ints[29] != -1)
                {
                    data.AreaData areaData = apdat_.areaData_[(int)apdat_.save_.ints[26]];
                    data.StageData stageData = apdat_.stageData_[(int)apdat_.save_.ints[27]];
                    // Moves save long 3 so that the gap between save longs 3 and 6 now ends at the
                    // current time. With 1000, 4000 and now 10000, save long 3 becomes 7000.
                    if ((long)apdat_.save_.lngs[6] != 0L)
                    {
                        long sortieTime = (long)apdat_.save_.lngs[6] - (long)apdat_.save_.lngs[3];
                        if (sortieTime < 0L)
                        {
                            sortieTime = 0L;
                        }
                        apdat_.save_.lngs[3] = AppData.GetTimeMillis() - sortieTime;
                        apdat_.save_.lngs[6] = 0L;
                    }
                    apdat_.save_.lngs[6] = 0L;
                    if ((int)apdat_.save_.ints[75] != -1)
                    {
                        Quest quest = apdat_.GetQuest((int)apdat_.save_.ints[75]);
                        if (quest != null)
                        {
                            apdat_.CompleteQuest(quest, false);
                        }
                        apdat_.save_.ints[75] = -1;
                    }
                    else if ((int)apdat_.save_.ints[28] != -1)
                    {
                        Quest quest = apdat_.GetQuest((int)apdat_.save_.ints[28]);
                        if (quest != null)
                        {
                            if ((int)apdat_.save_.ints[29] == 1)
                            {
                                apdat_.CompleteQuest(quest, false);
                            }
                            else
                            {
                                apdat_.FailedQuest(quest, false);
                            }
                        }
                        else
                        {
                            apdat_.save_.ints[28] = -1;
                        }
                    }
                    else
                    {
                        if ((int)apdat_.save_.ints[29] == 0)
                        {
                            if ((int)apdat_.save_.ints[32] == 1)
                            {
                                apdat_.ExecEvent(154);
                                apdat_.EndEvent(155);
                                apdat_.eventNum_[155] = 1;
                            }
                            else
                            {
                                // Random return event: 154 always, 420 to 422 with flag 4, and 423
                                // and 424 per mercenary in the team, whose id goes to save int 6.
                                // One mercenary plus flag 4 gives six equal choices.
                                java.util.Vector events = new java.util.Vector();
                                events.AddElement(new int[] { 154 });
                                if (apdat_.Check(4L))
                                {
                                    events.AddElement(new int[] { 420 });
                                    events.AddElement(new int[] { 421 });
                                    events.AddElement(new int[] { 422 });
                                }
                                for (int i = 0; i < apdat_.battleTeam_.Length; i++)
                                {
                                    data.Character character = apdat_.battleTeam_[i];
                                    if (character != null && character.IsMercenary())
                                    {
                                        events.AddElement(new int[] { 423, character.id_ });
                                        events.AddElement(new int[] { 424, character.id_ });
                                    }
                                }
                                int index = Util.Random(events.Size());
                                int[] chosen = (int[])events.ElementAt(index);
                                if (1 < chosen.Length)
                                {
                                    apdat_.save_.ints[6] = chosen[1];
                                }
                                apdat_.ExecEvent(chosen[0]);
                            }
                        }
                        // Without flag 4, a result of 1 runs event 153 and asks for the
                        // DLGID_CONTRACT_MINAKO contract; the reply is handled at the top of a
                        // later step.
                        if (!apdat_.Check(4L) && (int)apdat_.save_.ints[29] == 1)
                        {
                            apdat_.ExecEvent(153);
							
							dialog_ = SubForm.MakeDialog(MyFormBase.LT("秘書契約を交わします"), MyFormBase.LT("はい\tいいえ"));
							dialog_.dialogId_ = GameForm.DLGID_CONTRACT_MINAKO;
							return base.Push(dialog_);
						}
                        if ((int)apdat_.save_.ints[29] == 1)
                        {
                            if (stageData.state_ != 2)
                            {
                                stageData.ChangeState(2);
                                apdat_.playPointClearArea_ = stageData.area_;
                                apdat_.playPointClearStage_ = stageData.id_;
                            }
                            stageData.clearCnt_++;
                            // Challenge stages raise save int 120 when cleared at or beyond it.
                            // Other stages queue an announcement of the next stage if it is still
                            // in state 0, and clearing the last stage of an area runs its clear
                            // script and event 173.
                            if (stageData.IsChallenge())
                            {
                                if (stageData.stageNo_ >= (int)apdat_.save_.ints[120])
                                {
                                    apdat_.save_.ints[120]++;
                                    apdat_.save_.ints[130] = -1;
                                }
                            }
                            else if (stageData.stageNo_ + 1 < areaData.stages_.Length)
                            {
                                data.StageData nextStage = apdat_.stageData_[areaData.stages_[stageData.stageNo_ + 1]];
                                if (nextStage.state_ == 0)
                                {
                                    apdat_.AddPopupScriptBuffer(new int[] { 19, nextStage.id_ }, -1, null);
                                    apdat_.save_.ints[130] = -1;
                                }
                            }
                            else if (areaData.state_ != 2)
                            {
                                areaData.ChangeState(2);
                                long playTime = AppData.GetTimeMillis() - (long)apdat_.save_.lngs[13];
                                int[] timeElements = AppData.GetTimeElements(playTime);
                                int days = timeElements[4];
                                int hours = timeElements[3];
                                int minutes = timeElements[2];
                                if (Config.DEBUG)
                                {
                                    apdat_.save_.strs[2] += MyFormBase.LT("<0>日 <1>時 <2> <3>\n", MyFormBase.Format(days, 2) + "\t" + MyFormBase.Format(hours, 2) + "\t" + MyFormBase.Format((int)apdat_.save_.ints[24], 2) + "\t" + areaData.name_);
                                }
                                if (areaData.clearScript_.Length > 0)
                                {
                                    apdat_.ExecuteScript(areaData.clearScript_, true, areaData.name_, null, 0);
                                }
                                apdat_.ExecEvent(173, areaData.name_);
                                apdat_.save_.ints[29] = -1;
                                return true;
                            }
                        }
                    }
                    apdat_.save_.ints[29] = -1;
                }
                if (apdat_.Check(137438953472L))
                {
                    return base.Push(new SubForm(149));
                }
                if (!apdat_.CheckAlreadyEvent(552) && apdat_.wappenData_[0].HasGet())
                {
                    apdat_.ExecEvent(552, apdat_.wappenData_[0].name_);
                    return true;
                }
                if (!apdat_.CheckAlreadyEvent(553) && apdat_.wappenData_[1].HasGet())
                {
                    apdat_.ExecEvent(553, apdat_.wappenData_[1].name_);
                    return true;
                }
                if ((int)apdat_.save_.ints[142] == 1)
                {
                    apdat_.ExecEvent(555);

					dialog_ = SubForm.MakeDialog(MyFormBase.LT("レビューしますか？\n今なら青空ﾒﾀﾞﾙ30枚GET!!"), MyFormBase.LT("はい\tあとで"));
					dialog_.dialogId_ = 8011;
					base.Push(dialog_);
					return true;
                }
                if ((int)apdat_.save_.ints[142] == 2)
                {
                    apdat_.save_.ints[142] = -1;
                    apdat_.ExecEvent(556);
                    return true;
                }
                // Gifts bought by lottery: items of type 10 and parts of type 0 go into stock, and
                // each airplane of type 2 is registered and shown in its own form. One save
                // follows, and the step ends only if an airplane form was pushed.
                if (apdat_.lotteryGiftBuffer_.Count > 0)
                {
                    int planesGot = 0;
                    for (int i = 0; i < apdat_.lotteryGiftBuffer_.Count; i++)
                    {
                        DataPack dataPack = apdat_.lotteryGiftBuffer_[i];
                        if (dataPack.type_ == 10)
                        {
                            Item item = dataPack.GetItem();
                            item.AddStock(1L);
                            item.GetData().new_ = false;
                        }
                        else if (dataPack.type_ == 0)
                        {
                            Parts parts = dataPack.GetParts();
                            apdat_.AddStockParts(parts);
                            parts.GetData().new_ = false;
                        }
                        else if (dataPack.type_ == 2)
                        {
                            Airplane airplane = dataPack.GetPlane();
                            airplane.GetData().SetAcquire();
                            airplane.Regist();
                            apdat_.AddAirplane(airplane);
                            SubForm planeForm = new SubForm(22);
                            planeForm.airplane_ = airplane;
                            planeForm.arg1_ = 2;
                            base.Push(planeForm);
                            planesGot++;
                        }
                    }
                    ResetOffscreen();
                    apdat_.lotteryGiftBuffer_.Clear();
                    apdat_.SaveGame(false, true);
                    if (planesGot > 0)
                    {
                        return true;
                    }
                }
                // Holding more airplanes than allowed forces the list form with arg1_ 1 every step
                // until the count fits.
                if (apdat_.airplanes_.Size() > apdat_.GetAirplaneMax())
                {
                    apdat_.ExecEvent(551);
                    SubForm planesForm = new SubForm(69);
                    planesForm.arg1_ = 1;
                    return base.Push(planesForm);
                }
                if (!apdat_.CheckAlreadyEvent(161) && (int)apdat_.save_.ints[35] == 1 && apdat_.Check(4L))
                {
                    apdat_.ExecEvent(161);
                    return true;
                }
                if (!apdat_.CheckAlreadyEvent(162) && (int)apdat_.save_.ints[36] == 1 && apdat_.Check(4L) && !apdat_.CheckAlreadyEvent(479))
                {
                    apdat_.ExecEvent(162);
                    return true;
                }
                if (!apdat_.CheckAlreadyEvent(163) && (int)apdat_.save_.ints[AppData.SAVEI_POINT] > 0)
                {
                    apdat_.ExecEvent(163);
                    return true;
                }
                if (!apdat_.CheckAlreadyEvent(137) && apdat_.airplanes_.Size() > 0)
                {
                    apdat_.ExecEvent(137);
                    return true;
                }
                if (apdat_.salvageAirplanes_.Size() > 0 && apdat_.Check(4L) && !apdat_.CheckAlreadyEvent(184))
                {
                    Airplane salvage = (Airplane)apdat_.salvageAirplanes_.FirstElement();
                    apdat_.ExecEvent(184, salvage.GetName() + "\t" + apdat_.areaData_[salvage.fallField_].name_);
                    return true;
                }
                if (!apdat_.CheckAlreadyEvent(187))
                {
                    // Hints at repair for the first airplane with durability above 1 and below 75
                    // percent of its maximum; with a maximum of 200 that means 2 to 149.
                    for (int j = 0; j < apdat_.airplanes_.Size(); j++)
                    {
                        Airplane airplane = (Airplane)apdat_.airplanes_.ElementAt(j);
                        if (1 < airplane.durability_ && airplane.durability_ < airplane.GetDurabilityMax(false) * 75 / 100)
                        {
                            apdat_.ExecEvent(187, airplane.GetName(), new int[] { airplane.GetRepairCost() });
                            return true;
                        }
                    }
                }
                if ((int)apdat_.save_.ints[50] > 0 && apdat_.Check(4096L) && !apdat_.CheckAlreadyEvent(207))
                {
                    apdat_.ExecEvent(207);
                    return true;
                }
                // After save int 32 reaches 2, save int 92 counts steps, and at 60 event 155 runs
                // with character 0 or 5 depending on flag 4.
                if (!apdat_.CheckAlreadyEvent(155) && (int)apdat_.save_.ints[32] >= 2)
                {
                    apdat_.save_.ints[92]++;
                    if ((int)apdat_.save_.ints[92] >= 60)
                    {
                        apdat_.save_.ints[6] = (apdat_.Check(4L) ? 0 : 5);
                        apdat_.ExecEvent(155);
                    }
                }
                // Money below 1000 for 5 steps in a row, with flag 4 set, runs 276 the first time
                // and 277 afterwards. eventNum_[277] is set to 1 in both cases, and any step that
                // fails the condition resets the count.
                if (!apdat_.CheckAlreadyEvent(277) && (long)apdat_.save_.lngs[1] < 1000L && apdat_.Check(4L))
                {
                    lackMoneyCountArbeit_++;
                    if (lackMoneyCountArbeit_ >= 5)
                    {
                        if (!apdat_.CheckAlreadyEvent(276))
                        {
                            apdat_.ExecEvent(276);
                        }
                        else
                        {
                            apdat_.ExecEvent(277);
                        }
                        apdat_.eventNum_[277] = 1;
                        return true;
                    }
                }
                else
                {
                    lackMoneyCountArbeit_ = 0;
                }
                if (!apdat_.CheckAlreadyEvent(278) && (int)apdat_.save_.ints[67] > (int)apdat_.save_.ints[68])
                {
                    apdat_.ExecEvent(278);
                }
                // A mercenary with no sorties left gets 15 steps before its expiry event and form;
                // the wait counter is stored on the character.
                for (int i = 0; i < apdat_.members_.Size(); i++)
                {
                    data.Character member = (data.Character)apdat_.members_.ElementAt(i);
                    if (member.IsMercenary() && member.GetSortieRemain() <= 0)
                    {
                        member.mercenaryExpireWait_++;
                        if (member.mercenaryExpireWait_ >= 15)
                        {
                            apdat_.ExecEvent(218, member.name_);
                            SubForm expireForm = new SubForm(87);
                            expireForm.chara_ = member;
                            base.Push(expireForm);
                            return true;
                        }
                    }
                }
                if (frame_ % 60 == 15 && !apdat_.CheckAlreadyEvent(227))
                {
                    for (int i = 0; i < apdat_.questList_.Size(); i++)
                    {
                        Quest quest = (Quest)apdat_.questList_.ElementAt(i);
                        if (quest.state_ == 1 && quest.CheckClear())
                        {
                            apdat_.ExecEvent(227, quest.GetName());
                            break;
                        }
                    }
                }
                if (!apdat_.CheckAlreadyEvent(514) && (int)apdat_.save_.ints[118] == 1 && apdat_.Check(4L))
                {
                    for (int j = 0; j < apdat_.itemData_.Length; j++)
                    {
                        if (apdat_.itemData_[j] != null && apdat_.itemData_[j].IsUseCafe() && apdat_.itemData_[j].GetStock() > 0L)
                        {
                            apdat_.ExecEvent(514, apdat_.itemData_[j].name_);
                            return true;
                        }
                    }
                }
                if ((int)apdat_.save_.ints[117] != -1)
                {
                    data.ItemData usingItem = apdat_.itemData_[(int)apdat_.save_.ints[117]];
                    if (usingItem.GetStock() == 0L)
                    {
                        apdat_.save_.ints[117] = -1;
                    }
                    else
                    {
                        // The item in save int 117 began at save long 22 and lasts save long 23
                        // ms. Once that span has passed, its form opens each step until save int
                        // 117 changes; reaching zero stock clears save int 117.
                        long usedFor = AppData.GetTimeMillis() - (long)apdat_.save_.lngs[22];
                        if ((long)apdat_.save_.lngs[23] <= usedFor)
                        {
                            apdat_.ExecEvent(517, usingItem.GetName());
                            SubForm itemForm = new SubForm(158);
                            itemForm.mode_ = 1;
                            itemForm.itemData_ = usingItem;
                            itemForm.arg1_ = 1;
                            return base.Push(itemForm);
                        }
                    }
                }
                java.util.Vector salvageLostAirplanes = apdat_.GetSalvageLostAirplanes();
                if (salvageLostAirplanes != null)
                {
                    SubForm lostForm = new SubForm(181);
                    lostForm.ary1_ = salvageLostAirplanes;
                    return base.Push(lostForm);
                }
                if (frame_ % 60 == 5 && apdat_.GetStockItem(647) > 0L)
                {
                    int[] calendar = apdat_.GetCalendar((int[])null, false);
                    // Item 647 turns into item 648 at any calendar month other than 12, or from
                    // day 25 of month 12; the check runs every 60 steps.
                    if (calendar[1] != 12 || (calendar[1] == 12 && calendar[2] >= 25))
                    {
                        int stock = (int)apdat_.GetStockItem(647);
                        apdat_.SubStockItem(647, (long)stock);
                        apdat_.AddStockItem(648, (long)stock);
                        apdat_.AddPopupMessage(0, MyFormBase.LT("<co=60,100,200>ｸﾘｽﾏｽ･ｿｯｸｽ</co>にﾌﾞﾚｾﾞﾝﾄが入ってますよ"));
                    }
                }
                apdat_.UpdateChallengeTicket();
                if ((int)apdat_.save_.ints[119] == 1 && (int)apdat_.save_.ints[AppData.SAVEI_CHALLENGE_TICKET] > 0)
                {
                    apdat_.save_.ints[119] = 0;
                    apdat_.save_.ints[125] = 0;
                    apdat_.AddPopupMessage(0, MyFormBase.LT("<co=60,100,200><0></co>の通行許可が下りました", apdat_.challengeArea_.name_));
                }
                keyInvalidWait_--;
                apdat_.UpdateAuraGauge();
                for (int i = 0; i < apdat_.members_.Size(); i++)
                {
                    data.Character member = (data.Character)apdat_.members_.ElementAt(i);
                    member.UpdateAura();
                }
                // A balloon is armed once when its condition turns true while no popups are
                // pending. The first armed in a step waits 10 frames and a second waits 30, so
                // they do not appear together. Index 1 shows the nearest salvage time limit.
                int noticeCount = 0;
                for (int i = 0; i < noticeGarbageLock_.Length; i++)
                {
                    bool show = false;
                    if (i == 0)
                    {
                        show = ((int)apdat_.save_.ints[69] == 1);
                    }
                    if (i == 1)
                    {
                        show = (apdat_.salvageAirplanes_.Size() > 0);
                    }
                    if (show)
                    {
                        if (!noticeGarbageLock_[i])
                        {
                            if (apdat_.popupMessages_.Size() == 0 && apdat_.popupScriptBuffer_.Size() == 0)
                            {
                                noticeGarbageLock_[i] = true;
                                noticeGarbageShow_[i] = true;
                                if (noticeCount == 0)
                                {
                                    noticeGarbageFrame_[i] = -10;
                                }
                                else
                                {
                                    noticeGarbageFrame_[i] = -30;
                                }
                                noticeCount++;
                                if (i == 0)
                                {
                                    noticeGarbageRemaining_[i] = apdat_.GetRemainingSweepTime();
                                }
                                else
                                {
                                    noticeGarbageRemaining_[i] = 9223372036854775807L;
                                    for (int j = 0; j < apdat_.salvageAirplanes_.Size(); j++)
                                    {
                                        Airplane airplane = (Airplane)apdat_.salvageAirplanes_.ElementAt(j);
                                        long salvageTimeLimit = airplane.GetSalvageTimeLimit();
                                        if (salvageTimeLimit < noticeGarbageRemaining_[i])
                                        {
                                            noticeGarbageRemaining_[i] = salvageTimeLimit;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        noticeGarbageLock_[i] = false;
                        noticeGarbageShow_[i] = false;
                    }
                }

                // After 15 steps, pending rank points in save int 41 move into save int 40 in
                // chunks of next / 30, minimum 1. With next 300 and 100 pending, that is 10 steps
                // of 10. At the top rank, where next is -1, the pending points are drained and
                // save int 40 is zeroed.
                if (frame_ > 15)
                {
                    if ((int)apdat_.save_.ints[41] > 0)
                    {
                        int nextRankPoint = apdat_.GetNextRankPoint();
                        int points = (int)apdat_.save_.ints[41];
                        if (nextRankPoint != -1)
                        {
                            points = AppData.ClampMin(nextRankPoint / 30, 1);
                        }
                        apdat_.save_.ints[40] += points;
                        apdat_.save_.ints[41] -= points;
                        if (nextRankPoint == -1)
                        {
                            apdat_.save_.ints[40] = 0;
                        }
                    }
                    int oldRank = (int)apdat_.save_.ints[24];
                    // Ranks up as many times as the points cover. With 650 points, next 300 and
                    // then 320, two ranks are gained and 30 points remain.
                    while (true)
                    {
                        int nextRankPoint = apdat_.GetNextRankPoint();
                        if (nextRankPoint == -1 || nextRankPoint > (int)apdat_.save_.ints[40])
                        {
                            break;
                        }
                        apdat_.save_.ints[40] -= nextRankPoint;
                        apdat_.RankUp();
                    }
                    if (oldRank < (int)apdat_.save_.ints[24])
                    {
                        SubForm rankUpForm = new SubForm(59);
                        rankUpForm.value1_ = oldRank;
                        rankUpForm.value2_ = (int)apdat_.save_.ints[24];
                        return base.Push(rankUpForm);
                    }
                }
                if (apdat_.UpdateQuest())
                {
                    return true;
                }
                apdat_.UpdateGuildRankOrTechnology();
                for (int i = 0; i < apdat_.fukidashiHideFrame_.Length; i++)
                {
                    apdat_.fukidashiHideFrame_[i] = AppData.ClampMax(apdat_.fukidashiHideFrame_[i], 10000);
                }
                // The hangar update can push forms, such as results; if it did, the step ends
                // before more checks.
                apdat_.hangar_.Update();
                if (!apdat_.IsTopForm(this))
                {
                    return true;
                }
                java.util.Vector builtFloors = null;
                // Floors in state 1 whose build time has run out are finished with Init. All
                // floors finished in one step appear together in one form after event 545.
                for (int i = 0; i < apdat_.hangar_.floors_.Length; i++)
                {
                    for (int j = 0; j < apdat_.hangar_.floors_[i].Length; j++)
                    {
                        HangarFloor hangarFloor = apdat_.hangar_.floors_[i][j];
                        if (hangarFloor != null && hangarFloor.state_ == 1)
                        {
                            long remaining = hangarFloor.buildTimeLength_ - (AppData.GetTimeMillis() - hangarFloor.buildTimeBegin_);
                            if (remaining <= 0L)
                            {
                                hangarFloor.Init(hangarFloor.modelId_);
                                if (builtFloors == null)
                                {
                                    builtFloors = new java.util.Vector();
                                }
                                builtFloors.Add(hangarFloor);
                            }
                        }
                    }
                }
                if (builtFloors != null)
                {
                    apdat_.ExecEvent(545);
                    SubForm builtForm = new SubForm(186);
                    builtForm.ary1_ = builtFloors;
                    return base.Push(builtForm);
                }
                if (ReserveAutoSave)
                {
                    apdat_.AutoSave();
                    ReserveAutoSave = false;
                }
                errLine_ = 12;
                // Every buffered popup script counts down its wait in param[1]. The first entry
                // with no wait left runs only while no popup message is showing; scripts with a
                // message show it through AddPopupMessage, those without run directly.
                int ready = -1;
                for (int i = 0; i < apdat_.popupScriptBuffer_.Size(); i++)
                {
                    object[] popup = (object[])apdat_.popupScriptBuffer_.ElementAt(i);
                    int[] param = (int[])popup[3];
                    if (param[1] > 0)
                    {
                        param[1]--;
                    }
                    if (ready == -1 && param[1] <= 0)
                    {
                        ready = i;
                    }
                }
                if (apdat_.popupMessages_.Size() == 0 && ready != -1)
                {
                    object[] popup = (object[])apdat_.popupScriptBuffer_.ElementAt(ready);
                    apdat_.popupScriptBuffer_.RemoveElementAt(ready);
                    string message = (string)popup[2];
                    apdat_.ExecuteScript((int[])popup[0], message.Length == 0, null, null);
                    if (message.Length > 0)
                    {
                        int type = ((java.lang.JInteger)popup[1]).IntValue();
                        int[] param = (int[])popup[3];
                        apdat_.AddPopupMessage(type, message, param[2], -1, 44, param[1], true, param[0]);
                    }
                }
                // Delay events with an hour set wait until GetHour matches, then drop the hour and
                // count down. Removal steps i and count back, so events appended during the loop
                // are first seen in the next step.
                int count = apdat_.delayEvents_.Size();
                for (int i = 0; i < count; i++)
                {
                    DelayEvent delayEvent = (DelayEvent)apdat_.delayEvents_.ElementAt(i);
                    if (delayEvent.hour_ != -1)
                    {
                        if (hour != delayEvent.hour_)
                        {
                            continue;
                        }
                        delayEvent.hour_ = -1;
                    }
                    delayEvent.wait_--;
                    if (delayEvent.wait_ <= 0)
                    {
                        apdat_.delayEvents_.RemoveElementAt(i);
                        i--;
                        count--;
                        apdat_.save_.ints[6] = delayEvent.chara_;
                        apdat_.ExecuteScript(delayEvent.script_, true, delayEvent.args_, delayEvent.argi_, delayEvent.line_);
                    }
                }
                errLine_ = 13;
                if (frameCount == 0)
                {
                    apdat_.resCom_.seb[1].Frame();
                    apdat_.resCom_.seb[2].Frame();
                    if (Config.DEBUG_MONEYUP && canvas_.CheckKeyRepeat(2048))
                    {
                        apdat_.save_.lngs[1] += 100000L;
                    }
                }
                // Group 1 is rescanned from its start every step. Other groups resume where they
                // stopped, and ProgressTime resets groups 2 to 6 when their timers expire.
                apdat_.checkScriptIndex_[1] = 0;
                if (apdat_.checkScriptWait_ > 0)
                {
                    apdat_.checkScriptWait_--;
                }
                else
                {
                    int messageCount = apdat_.popupMessages_.Size();
                    int[] indexes = apdat_.checkScriptIndex_;
                    // Stops at the first script that is unfound and whose term holds; its index is
                    // not advanced, so it is checked first again. If it raised a popup or covered
                    // the form, scanning pauses for 40 to 79 steps.
                    bool found = false;
                    for (int i = 1; i < apdat_.checkScriptData_.Length && !found; i++)
                    {
                        data.BaseData[] scripts = apdat_.checkScriptData_[i];
                        while (indexes[i] < scripts.Length)
                        {
                            data.BaseData baseData = scripts[indexes[i]];
                            if (baseData.CheckNotFind() && baseData.CheckTerm())
                            {
                                if (messageCount != apdat_.popupMessages_.Size() || !apdat_.IsTopForm(this))
                                {
                                    apdat_.checkScriptWait_ = 40 + Util.Random(40);
                                }
                                found = true;
                                break;
                            }
                            indexes[i]++;
                        }
                    }
                }
                int num26 = 540;
                // Each step adds 540 to the clock in save int 3, which rolls over at 86400, so one
                // rollover takes 160 steps.
                ProgressTime(num26, frameCount);
                errLine_ = 14;
                // Trial builds end past save int 0 value 2, or at 2 with save int 1 above 2, or at
                // 2, 2 and save int 2 equal to 3 once the next add would reach 86400.
                if (Config.TRIAL_VERSION)
                {
                    int num27 = (int)apdat_.save_.ints[0];
                    int num28 = (int)apdat_.save_.ints[1];
                    int num29 = (int)apdat_.save_.ints[2];
                    int num30 = (int)apdat_.save_.ints[3];
                    if (num27 > 2 || (num27 == 2 && num28 > 2) || (num27 == 2 && num28 == 2 && num29 == 3 && num30 + num26 >= 86400))
                    {
                        base.Push(SubForm.MakeTalkForm(0, MyFormBase.LT("おつかれさまでした。\nここで体験版は終了となります"), null));
                        base.Push(SubForm.MakeTalkForm(0, MyFormBase.LT("なお製品版では年数制限なく心ゆくまでゲームが遊べ、隣町との合併も可能です。"), null));
                        base.Push(SubForm.MakeTalkForm(0, MyFormBase.LT("このあと正式版のサイトにアクセスすることが出来ます。"), null));
                        dialog_ = SubForm.MakeTalkForm(0, MyFormBase.LT("それではまた会いましょう。"), null);
                        dialog_.dialogId_ = 100;
                        return base.Push(dialog_);
                    }
                }
                errLine_ = 15;

                if (!Active())
                {
                    return true;
                }
                // A badge's event counter is reset to 0 when the event ran but the badge's
                // airplane was not acquired and no delay event for it is pending, so the event can
                // fire again.
                for (int i = 0; i < apdat_.wappenData_.Length; i++)
                {
                    data.WappenData wappenData = apdat_.wappenData_[i];
                    if (wappenData != null && wappenData.plane_ != null)
                    {
                        if (apdat_.CheckAlreadyEvent(wappenData.eventId_) && !wappenData.plane_.isAcquire_ && !apdat_.CheckDelayEvent(wappenData.eventId_))
                        {
                            apdat_.eventNum_[wappenData.eventId_] = 0;
                        }
                    }
                }
                // Save int 136 is cleared once 115200000 ms (32 hours) have passed since save long
                // 27.
                if ((int)apdat_.save_.ints[136] == 1 && AppData.GetTimeMillis() - (long)apdat_.save_.lngs[27] >= 115200000L)
                {
                    apdat_.save_.ints[136] = 0;
                }
                UpdatePubObjects();
                errLine_ = 16;
                errLine_ = 17;
                apdat_.UpdatePopupMessage();
                int sceneType = GetSceneType();
                // Objects in both the pub and the hangar update every step whatever the scene. An
                // object whose state_ became 1 is removed, and j steps back so the next one is not
                // skipped.
                for (int i = 0; i < 2; i++)
                {
                    java.util.Vector objects;
                    if (i == 1)
                    {
                        objects = apdat_.hangar_.roomObjects_;
                    }
                    else
                    {
                        objects = apdat_.pubObjects_;
                    }
                    for (int j = 0; j < objects.Size(); j++)
                    {
                        RoomObject roomObject = (RoomObject)objects.ElementAt(j);
                        if (roomObject.state_ != 1)
                        {
                            roomObject.Update();
                        }
                        if (roomObject.state_ == 1)
                        {
                            objects.RemoveElementAt(j);
                            j--;
                        }
                    }
                }
                bool result = true;
                errLine_ = 19;
                // Input is read only on the first step of a frame and only once openWait_ has run
                // out.
                if (frameCount == 0 && openWait_ == 0)
                {
                    result = Key();
                }
                if (openWait_ > 0)
                {
                    openWait_--;
                }
                errLine_ = 19;
                apdat_.UpdateTakeData(false);
                return result;
            }
            return true;
        }

        /// <summary>
        /// Reads input for one frame: the cursor moves first, then a confirm press talks to the
        /// object under the cursor. In the pub, with no object hit and the cursor above y -10, the
        /// press opens form 26 when airplanes exist.
        /// </summary>
        public bool Key()
        {
            int sceneType = GetSceneType();
            long now = JSystem.CurrentTimeMillis();
            // A gap of 75 ms gives cursorAccel_ 1.5 in MoveCursor; gaps are clamped to 1000 ms so
            // a stall does not fling the cursor.
            diffKeyTime_ = AppData.Clamp(now - lastKeyTime_, 0L, 1000L);
            lastKeyTime_ = now;
            MoveCursor();
            bool pushed = canvas_.CheckKeyPulse(1048576) && keyInvalidWait_ <= 0;
            if (pushed)
            {
                RoomObject touchObject = GetTouchObject(false);
                if (touchObject != null)
                {
                    // Talking consumes the press; flag 4 of the object is cleared first.
                    touchObject.FlagOff(4);
                    pushed = false;
                    touchObject.Talk();
                }
                else if (sceneType == 0 && cursor_[sceneType][1] < -10 && apdat_.airplanes_.Size() > 0)
                {
                    apdat_.Push(new SubForm(26));
                }
            }
            SetStateSoftLabel();
            return true;
        }

		/// <summary>
		/// Moves the cursor from the direction keys with speed tiers that grow the longer a key is
		/// held, or, with no key, lets the camera glide after a drag. Returns whether the cursor
		/// position changed.
		/// </summary>
		public bool MoveCursor()
		{
			int sceneType = GetSceneType();
			cursorAccel_ = AppData.Clamp((float)diffKeyTime_ / 50f, 1f, 2f);
			int dx = 0;
			int dy = 0;
			int step;
			int diagonalStep;
			if (sceneType == 0)
			{
				// In the pub, with accel 1.5, the first three held steps move 6 px (5 / 1.5 = 3, 4
				// × 1.5 = 6) and later ones 9 px. The hangar uses tiers of 9, 12 and 15 scaled the
				// same way.
				if (cursorPressCnt_ <= (int)(5f / cursorAccel_))
				{
					step = (int)(4f * cursorAccel_);
					diagonalStep = (int)(4f * cursorAccel_);
				}
				else
				{
					step = (int)(6f * cursorAccel_);
					diagonalStep = (int)(6f * cursorAccel_);
				}
			}
			else
			{
				if (cursorPressCnt_ <= (int)(3f / cursorAccel_))
				{
					step = (int)(9f * cursorAccel_);
					diagonalStep = (int)(9f * cursorAccel_);
				}
				else
				{
					if (cursorPressCnt_ <= (int)(20f / cursorAccel_))
					{
						step = (int)(12f * cursorAccel_);
						diagonalStep = (int)(12f * cursorAccel_);
					}
					else
					{
						step = (int)(15f * cursorAccel_);
						diagonalStep = (int)(15f * cursorAccel_);
					}
				}
			}
			bool up = canvas_.CheckKeyState(131072);
			bool down = canvas_.CheckKeyState(524288);
			bool left = canvas_.CheckKeyState(65536);
			bool right = canvas_.CheckKeyState(262144);
			bool moveCamera = false;
			// Diagonals move the full step horizontally and half of it vertically.
			if (right && up)
			{
				dx = diagonalStep;
				dy = -diagonalStep / 2;
			}
			else
			{
				if (right && down)
				{
					dx = diagonalStep;
					dy = diagonalStep / 2;
				}
				else
				{
					if (left && up)
					{
						dx = -diagonalStep;
						dy = -diagonalStep / 2;
					}
					else
					{
						if (left && down)
						{
							dx = -diagonalStep;
							dy = diagonalStep / 2;
						}
						else
						{
							if (up)
							{
								dy = -step;
							}
							else
							{
								if (down)
								{
									dy = step;
								}
								else
								{
									if (right)
									{
										dx = step;
									}
									else
									{
										if (left)
										{
											dx = -step;
										}
									}
								}
							}
						}
					}
				}
			}
			int oldX = cursor_[sceneType][0];
			int oldY = cursor_[sceneType][1];
			if (dx != 0 || dy != 0)
			{
				cursorPressCnt_++;
				SetCursor(cursor_[sceneType][0] + dx, cursor_[sceneType][1] + dy);
				if (moveCamera)
				{
					int[] sceneView = GetSceneView();
					int viewRight = sceneView[0] + sceneView[2];
					int viewBottom = sceneView[1] + sceneView[3];
					cursor_[sceneType][0] = AppData.Clamp(cursor_[sceneType][0] + dx, sceneView[0], viewRight - 6);
					cursor_[sceneType][1] = AppData.Clamp(cursor_[sceneType][1] + dy, sceneView[1], viewBottom - 6);
					cam_[sceneType][0] = AppData.Clamp(cam_[sceneType][0] + dx, sceneView[0], viewRight - GetGameWidth());
					cam_[sceneType][1] = AppData.ClampMin(cam_[sceneType][1] + dy, sceneView[1]);
					cam_[sceneType][1] = AppData.ClampMax(cam_[sceneType][1], viewBottom - GetGameHeight());
				}
				else
				{
					if (touchCursorRevision_)
					{
						cursor_[sceneType][0] = cam_[sceneType][0] + GetGameWidth() / 2;
						cursor_[sceneType][1] = cam_[sceneType][1] + GetGameHeight() / 2;
						touchCursorRevision_ = false;
					}
					SetCursor(cursor_[sceneType][0] + dx, cursor_[sceneType][1] + dy);
				}
				// Key movement cancels any glide left from a drag.
				touchCameraSpeed_.Set(0f, 0f, 0f);
			}
			else
			{
				cursorPressCnt_ = 0;
				// Glide: velocity adds to a fractional accumulator, is divided by 1.75 and zeroed
				// below 0.5, and the whole-pixel part moves the camera. A start speed of 8 moves
				// 8, 4, 3, 1 and 1 px, then stops.
				if (touchCameraSpeed_.GetX() != 0f || touchCameraSpeed_.GetZ() != 0f)
				{
					if (touchCameraDelay_ <= 0)
					{
						float friction = 1.75f;
						touchCameraDecimal_.Add(touchCameraSpeed_);
						touchCameraSpeed_.Set(touchCameraSpeed_.GetX() / friction, touchCameraSpeed_.GetY() / friction, touchCameraSpeed_.GetZ() / friction);
						if (JMath.Abs(touchCameraSpeed_.GetX()) < 0.5f)
						{
							touchCameraSpeed_.SetX(0f);
						}
						if (JMath.Abs(touchCameraSpeed_.GetZ()) < 0.5f)
						{
							touchCameraSpeed_.SetZ(0f);
						}
						dx = (int)touchCameraDecimal_.GetX();
						dy = (int)touchCameraDecimal_.GetZ();
						touchCameraDecimal_.Add((float)(-(float)dx), 0f, (float)(-(float)dy));
						SetCameraPosition(cam_[sceneType][0] + dx, cam_[sceneType][1] + dy);
					}
					else
					{
						touchCameraDelay_--;
					}
					if (touchCameraSpeed_.GetX() == 0f && touchCameraSpeed_.GetZ() == 0f)
					{
						cursorHideWait_ = CURSOR_HIDE_WAIT;
					}
					else
					{
						cursorHideWait_ = 0;
					}
					// While gliding, the method returns here, so the cursor hide counter follows
					// the glide, not cursor movement.
					return true;
				}
			}
			bool result = cursor_[sceneType][0] != oldX || cursor_[sceneType][1] != oldY;
			if (result)
			{
				cursorHideWait_ = CURSOR_HIDE_WAIT;
			}
			else
			{
				cursorHideWait_ = AppData.ClampMin(cursorHideWait_ - 1, 0);
			}
			return result;
		}

        /// <summary>
        /// Fills the Z lists for the current scene: distant layers for the pub or hangar floors for
        /// the hangar, then every room object of that scene, then 3D effects through the scene's
        /// viewport.
        /// </summary>
        public void MakeZObjects(int[] frontClips, int[][] backClips)
        {
            int sceneType = GetSceneType();
            int[] sceneView = GetSceneView();
            int offsetX = GameForm.VIEW_X - cam_[sceneType][0];
            int offsetY = GameForm.VIEW_Y - cam_[sceneType][1];
            errLine_ = 100;
            if (sceneType == 0)
            {
                RenderDistantView();
            }
            if (sceneType == 1)
            {
                apdat_.hangar_.Render(offsetX, offsetY, frontClips, backClips);
            }
            java.util.Vector roomObjects = GetRoomObjects();
            for (int i = 0; i < roomObjects.Size(); i++)
            {
                RoomObject roomObject = (RoomObject)roomObjects.ElementAt(i);
                roomObject.Render(GameForm.VIEW_X, GameForm.VIEW_Y, cam_[sceneType][0], cam_[sceneType][1], frontClips, backClips);
            }
            i4_[0] = GameForm.VIEW_X;
            i4_[1] = GameForm.VIEW_Y;
            i4_[2] = GetGameWidth();
            i4_[3] = GetGameHeight();
            apdat_.DrawEffect3D(GetViewport(), offsetX, offsetY);
        }

        /// <summary>
        /// Returns 1 when the rectangle {x, y, w, h} overlaps the front clip, with touching edges
        /// counting as overlap; backClips is not consulted.
        /// </summary>
        public int GetZListBits(int[] frontClips, int[][] backClips, int[] rect)
        {
            int bits = 0;
            if (frontClips[0] <= rect[0] + rect[2] && frontClips[1] <= rect[1] + rect[3] && frontClips[0] + frontClips[2] >= rect[0] && frontClips[1] + frontClips[3] >= rect[1])
            {
                bits = 1;
            }
            return bits;
        }

        public int GetZListBitsFront(int[] frontClips, int[] rect)
        {
            return GetZListBitsFront(frontClips, rect[0], rect[1], rect[2], rect[3]);
        }

        public int GetZListBitsFront(int[] frontClips, int x, int y, int width, int height)
        {
            int bits = 0;
            if (frontClips[0] <= x + width && frontClips[1] <= y + height && frontClips[0] + frontClips[2] >= x && frontClips[1] + frontClips[3] >= y)
            {
                bits = 1;
            }
            return bits;
        }

        public int GetZListBitsBack(int[][] backClips, int[] rect)
        {
            return GetZListBitsBack(backClips, rect[0], rect[1], rect[2], rect[3]);
        }

        /// <summary>
        /// Sets bit 1 &lt;&lt; (1 + i) for each back clip i that the rectangle overlaps. One clip
        /// overlapping gives 2; two clips overlapping give 2 | 4 = 6.
        /// </summary>
        public int GetZListBitsBack(int[][] backClips, int x, int y, int width, int height)
        {
            int bits = 0;
            if (backClips != null)
            {
                for (int i = 0; i < backClips.Length; i++)
                {
                    if (backClips[i][0] <= x + width && backClips[i][1] <= y + height && backClips[i][0] + backClips[i][2] >= x && backClips[i][1] + backClips[i][3] >= y)
                    {
                        bits |= 1 << 1 + i;
                    }
                }
            }
            return bits;
        }

        public int[] InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int layer)
        {
            return InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, 0, layer, 255);
        }

        public int[] InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer)
        {
            return InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, flag, layer, 255);
        }

        /// <summary>
        /// Inserts one entry into each of the five Z lists whose bit is set in zlistBits; bits 3
        /// mean lists 0 and 1. The result holds each list's insert result, -1 elsewhere, in a
        /// shared static array that the next call overwrites.
        /// </summary>
        public int[] InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int alpha)
        {
            Util.ArrayInit(insertGameObjectLayer_result, -1);
            if (zlistBits == 0)
            {
                return insertGameObjectLayer_result;
            }
            for (int i = 0; i < 5; i++)
            {
                if (BitUtil.Check(zlistBits, 1 << i))
                {
                    insertGameObjectLayer_result[i] = apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, layer, 100, 100, 0f, 0, 0, alpha, 0);
                }
            }
            return insertGameObjectLayer_result;
        }

        public int[] InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y)
        {
            return InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, 0, 255);
        }

        public int[] InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag)
        {
            return InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, flag, 255);
        }

        /// <summary>
        /// Same as the layer variant but without layer, scale or alpha; it shares the same rules
        /// and has its own static result array.
        /// </summary>
        public int[] InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int alpha)
        {
            Util.ArrayInit(insertGameObject_result, -1);
            if (zlistBits == 0)
            {
                return insertGameObject_result;
            }
            for (int i = 0; i < 5; i++)
            {
                if (BitUtil.Check(zlistBits, 1 << i))
                {
                    insertGameObject_result[i] = apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, -1);
                }
            }
            return insertGameObject_result;
        }

        /// <summary>
        /// Uses the sprite frame's bounding rectangle at (x, y) and inserts only when it is visible
        /// in the front clip; otherwise returns null.
        /// </summary>
        public int[] InsertGameObjectFront(int[] frontClips, int type, int id, int depth, int seb, int frame, int x, int y)
        {
            ResourceManager resource = apdat_.GetResource(type);
            int[] bRectSeb = apdat_.GetBRectSeb(resource.seb[seb], x, y, frame);
            int zListBitsFront = GetZListBitsFront(frontClips, bRectSeb);
            if (zListBitsFront != 0)
            {
                return InsertGameObject(zListBitsFront, type, id, depth, seb, frame, x, y);
            }
            return null;
        }

        public int[] InsertGameObjectBack(int[][] backClips, int type, int id, int depth, int seb, int frame, int x, int y)
        {
            ResourceManager resource = apdat_.GetResource(type);
            int[] bRectSeb = apdat_.GetBRectSeb(resource.seb[seb], x, y, frame);
            int zListBitsBack = GetZListBitsBack(backClips, bRectSeb);
            if (zListBitsBack != 0)
            {
                return InsertGameObject(zListBitsBack, type, id, depth, seb, frame, x, y);
            }
            return null;
        }

        /// <summary>
        /// Frame painting. During init it shows the held image under a black overlay eased over the
        /// same 10 initFrame_ counts that Run waits for, and then returns. Otherwise it runs _draw,
        /// the fade overlay, the opening curtain and a connecting indicator while a worker runs.
        /// </summary>
        public override void Draw(Graphics g)
        {
            base.Draw(g);
            errFunc_ = 2;
            errLine_ = 0;
            long startTime = JSystem.CurrentTimeMillis();
            UpdateGameViewSize();
            if (thState_ != GameForm.THSTATE_NONE && thMode_ == GameForm.THMODE_INIT)
            {
                try
                {
                    if (imgFieldForm_ != null)
                    {
                        g.DrawImage(imgFieldForm_, 0f, 0f);
                    }
                }
                catch (System.Exception)
                {
                }
                int n_alpha = Graph.Easing(0, 0xFF, 10, this.initFrame_, 0);
                g.SetRenderMode(1, n_alpha, 255 - n_alpha);
                g.SetColor(0, 0, 0);
                g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
                g.SetRenderMode();
                return;
            }

            try
            {
                _draw(g);
            }
            catch (System.Exception ex)
            {
                // The progress marker is logged before the exception is passed on.
                if (bririlin.common.cfg.Config.PRINT)
                {
                    Log.Info("errLine=" + errLine_,null);
                }
                throw ex;
            }
            if (fadeType_ != -1)
            {
                int alpha = 0;
                if (fadeType_ == 1)
                {
                    alpha = Graph.Easing(0, 255, 6, fadeFrame_, 0);
                }
                else
                {
                    alpha = Graph.Easing(255, 0, 6, fadeFrame_, 0);
                }
                if (alpha != 0)
                {
                    g.SetRenderMode(1, alpha, 255 - alpha);
                    g.SetColor(0, 0, 0);
                    g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
                    g.SetRenderMode(0, 255, 0);
                }
            }
            // Opening curtain, drawn except on devices reported as weak: 10-px rows use the easing
            // argument |120 - i| + 90 - (openFrame_ - 12) × 45. Each frame lowers it for every
            // row, and rows far from y 120 keep higher values longer; before frame 10, columns get
            // a similar treatment.
            if (state_ == GameForm.STATE_OPEN)
            {
                int alpha = 150;
                if (!bririlin.unity.native.BririlinPlugin.IsWeakDrawDevice())
                {
                    int rowHeight = 10;
                    for (int i = 0; i < view_.GetGameHeight(); i += rowHeight)
                    {
                        alpha = Graph.Easing(0, 150, 90, JMath.Abs(120 - i) + 60 - (openFrame_ - 12) * 45 + 30, 0);
                        if (alpha > 0)
                        {
                            g.SetRenderMode(1, alpha, 255 - alpha);
                            g.SetColor(0, 0, 0);
                            g.FillRect(0f, (float)i, (float)view_.GetGameWidth(), (float)rowHeight);
                            g.SetRenderMode();
                        }
                    }
                    if (openFrame_ < 10)
                    {
                        int columnWidth = 10;
                        for (int i = 0; i < view_.GetGameWidth(); i += columnWidth)
                        {
                            alpha = Graph.Easing(0, 255, 90, JMath.Abs(120 - i) + 60 - openFrame_ * 30 + 30, 0);
                            if (alpha > 0)
                            {
                                g.SetRenderMode(1, alpha, 255 - alpha);
                                g.SetColor(0, 0, 0);
                                g.FillRect((float)i, 0f, (float)columnWidth, (float)view_.GetGameHeight());
                                g.SetRenderMode();
                            }
                        }
                    }
                }
            }
            if (thState_ != GameForm.THSTATE_NONE)
            {
                apdat_.DrawConnecting(g, view_.GetGameWidth() / 2, view_.GetGameHeight() / 2);
            }
            drawGUITime_ = JSystem.CurrentTimeMillis() - startTime;
            errFunc_ = -1;
        }

		/// <summary>
		/// Composes the screen: the offscreen image, or a direct DynamicRender when none exists,
		/// then money, medals, the arena banner, active item timers and, outside STATE_OPEN, the
		/// touch areas and popups.
		/// </summary>
		public void _draw(Graphics g)
		{
			int sceneType = GetSceneType();
			bool active = Active();
			int x = GameForm.VIEW_X - cam_[sceneType][0];
			int y = GameForm.VIEW_Y - cam_[sceneType][1];
			errLine_ = 3;
			errLine_ = 5;
			int gameHeight = GetGameHeight();
			errLine_ = 6;
			if (offscreen_ != null)
			{
				g.DrawImage(offscreen_.Image, 0f, 0f, 0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			}
			else
			{
				DynamicRender(g, null);
			}
			apdat_.DrawAuraGauge(g, 0, GameForm.VIEW_Y, true);
			if (!Jp())
			{
				apdat_.DrawStamina(g, 64, 3, 0);
			}
			// Negative money in save long 1 is drawn in red, other amounts near white.
			if ((long)apdat_.save_.lngs[1] >= 0L)
			{
				g.SetColor(Graphics.GetColorOfRGB(252, 254, 254));
			}
			else
			{
				g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
			}
			g.DrawString(YEN((long)apdat_.save_.lngs[1]), 231f, 6f, 4);

			bool showMedals = true;
			// Medals are hidden while any SubForm of type 166 or 71 is open.
			for (int i = 0; i < formMan_.GetFormsNum(); i++)
			{
				bririlin.unity.form.FormBase form = formMan_.GetForm(i);
				if (form.GetId() == 6)
				{
					SubForm subForm = (SubForm)form;
					if (subForm.type_ == 166 || subForm.type_ == 71)
					{
						showMedals = false;
					}
				}
			}
			if (showMedals)
			{
				DrawMedalPoint(g);
			}
			if (apdat_.Check(AppData.FLAG_ARENA) && state_ != GameForm.STATE_OPEN)
			{
				int barY = GameForm.VIEW_Y + 11;
				ArenaLog arenaChallenger = apdat_.GetArenaChallenger();
				int frame;
				if (arenaChallenger != null)
				{
					frame = 1;
				}
				else
				{
					frame = 0;
				}
				bool pressed = view_.CheckTouch(43);
				if (pressed)
				{
					g.PushBlendMode(1, 255, 255, 255, 128);
				}
				apdat_.resGame_.DrawSeb(g, 0f, (float)barY, 111, frame);
				apdat_.resCom_.DrawSeb(g, 1f, (float)barY, 223);
				apdat_.DrawNumImage(g, 224, (long)apdat_.GetArenaScore(), 20f, (float)(barY + 2), 0, 0);

				// A change of challenger restarts the speech-balloon timer, so the balloon shows
				// for frames 0 to 59 after a 10-frame delay.
				int friendId = (arenaChallenger == null) ? -1 : arenaChallenger.vsFriendid_;
				if (vsFriendId_ != friendId)
				{
					vsFriendId_ = friendId;
					vsTime_ = -10;
				}
				vsTime_++;
				if (arenaChallenger != null)
				{
					int humanX = 85;
					int humanY = barY + 14;
					g.PushClip(0f, (float)(barY + 1), 240f, 12f);
					apdat_.DrawHuman(g, humanX, humanY, 1, 2, arenaChallenger.members_[0], 0, 0, -1);
					g.PopClip();
					if (0 <= vsTime_ && vsTime_ < 60)
					{
						apdat_.DrawFukidashi(g, (float)humanX, (float)(humanY - 11), AppData.FUKIDASHI_SYOUBU, vsTime_);
					}
				}
				if (pressed)
				{
					g.PopBlendMode();
				}
				if (apdat_.touchGuide_[30][0] == 1 && apdat_.IsTopForm(this))
				{
					apdat_.resCom_.DrawSeb(g, (float)(95 - loopCounter_ / 10 % 2), (float)(barY + 5), 205, 0);
				}
				bool hasNew = false;
				for (int j = 0; j < apdat_.arenaLog_.Length; j++)
				{
					for (int k = 0; k < apdat_.arenaLog_[j].Count; k++)
					{
						if (apdat_.arenaLog_[j][k].new_)
						{
							hasNew = true;
							break;
						}
					}
				}
				if (hasNew)
				{
					apdat_.DrawNew(g, 37, barY - 1, 0, 0.67f);
				}
				// Touch area 43 covers 50 px without a challenger and 100 px with one;
				// OnTouchEvent opens form 206 when it is released.
				surface.GameView.AddTouch(g, 43, 0, barY, (arenaChallenger == null) ? 50 : 100, 14, 1507328, TouchOption.Create(4).Margin(10, 10, 10, 10));
			}
			for (int l = apdat_.usingItems_.Count - 1; l >= 0; l--)
			{
				long[] usingItem = (long[])apdat_.usingItems_[l];
				data.ItemData itemData = apdat_.itemData_[(int)usingItem[0]];
				// Active items are laid out right to left 15 px apart, each with the time left,
				// duration minus time since start, never below 0, drawn at half scale.
				int iconX = GameForm.VIEW_X + GameForm.VIEW_W - 15 - l * 15;
				int iconY = GameForm.VIEW_Y + 16;
				apdat_.DrawIcon(g, iconX, iconY, itemData, true);
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
				long t = AppData.ClampMin(usingItem[2] - (AppData.GetTimeMillis() - usingItem[1]), 0L);
				apdat_.DrawTimeDigital(g, iconX + 7, iconY + 10, t, 2, true);
				g.PopMatrix();
			}
			bool staminaBoost = false;
			for (int m = 0; m < apdat_.usingItems_.Count; m++)
			{
				long[] usingItem = (long[])apdat_.usingItems_[m];
				data.ItemData itemData = apdat_.itemData_[(int)usingItem[0]];
				// Items whose toolUseEffect_[0] is 9 are the same ones UpdateStamina counts as
				// speeding stamina recovery; any active one shows this icon.
				if (itemData.toolUseEffect_[0] == 9)
				{
					staminaBoost = true;
					break;
				}
			}
			if (staminaBoost)
			{
				apdat_.resCom_.DrawSeb(g, 87f, (float)(GameForm.VIEW_Y - 5), 218);
			}
			if (state_ != GameForm.STATE_OPEN)
			{
				// On the first touch of area 20 the area grows to 2000 px square, so a drag keeps
				// reporting after leaving the scene; otherwise it covers only the scene above the
				// bottom bar.
				if (view_.CheckFirstTouch(20))
				{
					surface.GameView.AddTouch(g, 20, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
				}
				else
				{
					surface.GameView.AddTouch(g, 20, GameForm.VIEW_X, GameForm.VIEW_Y, GetGameWidth(), view_.GetGameHeight() - GameForm.VIEW_Y - GameForm.BOTTOM_INFO_BAR, 0, TouchOption.Drag(1, 1));
				}
				surface.GameView.AddTouch(g, 6, GameForm.VIEW_X, -200, GetGameWidth(), 200 + GameForm.VIEW_Y + 10, 22, TouchOption.Create(32));
				// In the hangar, the pub's quest board is drawn into a 33 by 19 window by
				// rendering its object with a local camera, and tapping it sends key 67108864,
				// which Update treats as Talk(5).
				if (state_ == GameForm.STATE_HANGAR)
				{
					RoomObject roomObject = GetRoomObject(RoomObject.TYPE_QUEST, GameForm.SCENE_PUB);
					if (roomObject != null && apdat_.Check(AppData.FLAG_QUEST))
					{
						int boardX = GameForm.VIEW_X + 1;
						int boardY = GameForm.VIEW_Y + 12;
						int boardW = 33;
						int boardH = 19;
						int camX = (int)roomObject.x_ - 1;
						int camY = (int)(roomObject.y_ - roomObject.h_);
						int originX = boardX + boardW / 2;
						int originY = boardY + 2 - 7;
						g.SetClip((float)boardX, (float)boardY, (float)boardW, (float)boardH);
						
						apdat_.resPub_.DrawSeb(g, (float)(originX + 120 - camX), (float)(originY + 176 - camY), 9);
						apdat_.ClearZSortObjects();
						roomObject.Render(originX, originY, camX, camY, null, null);
						apdat_.DrawZSortObjects(g, 0, false);
						g.ClearClip();
						g.SetColor(148, 182, 197);
						g.DrawRect2((float)(boardX - 1), (float)(boardY - 1), (float)(boardW + 2), (float)(boardH + 2));
						surface.GameView.AddTouch(g, 2, boardX, boardY, boardW, boardH, 0, TouchOption.Create().Keys(67108864));
					}
				}
				int infoBarY = view_.GetGameHeight() - GameForm.BOTTOM_INFO_BAR;
				bool showBar = true;
				RoomObject touchObject = GetTouchObject(false);
				if (touchObject != null)
				{
					if (touchObject.type_ == RoomObject.TYPE_PLANE)
					{
						showBar = false;
					}
					else if (touchObject.type_ == RoomObject.TYPE_CHARA)
					{
						data.Character chara = touchObject.data_.GetChara();
						if (chara.state_ == 2)
						{
							showBar = false;
						}
					}
				}
				if (showBar)
				{
					// The bar is split into touch zones of 86, 94 and 60 px with types 131072 to
					// 131074. Each sends key 33554432, and GetTouchValue and SetTouchValue map
					// them to select_ for Update's confirm branch.
					int barHeight = view_.GetGameHeight() - infoBarY;
					if (state_ == GameForm.STATE_PUB || state_ == GameForm.STATE_HANGAR)
					{
						surface.GameView.AddTouch(g, 3, 0, infoBarY, 86, barHeight, 131072, TouchOption.Create(2048).Margin(0, 0, 0, 0).Keys(33554432));
					}
					if (state_ == GameForm.STATE_PUB || state_ == GameForm.STATE_HANGAR)
					{
						surface.GameView.AddTouch(g, 3, 86, infoBarY, 94, barHeight, 131073, TouchOption.Create(2048).Margin(0, 0, 0, 0).Keys(33554432));
					}
					if (state_ == GameForm.STATE_PUB || state_ == GameForm.STATE_HANGAR)
					{
						surface.GameView.AddTouch(g, 3, 180, infoBarY, 60, barHeight, 131074, TouchOption.Create(2048).Margin(0, 0, 0, 0).Keys(33554432));
					}
				}
				if (apdat_.IsTopForm(this) && active)
				{
					// Popups are clipped to the scene area so they stay above the bottom bar.
					int popupBottom = view_.GetGameHeight() - GameForm.BOTTOM_INFO_BAR;
					g.SetClip((float)GameForm.VIEW_X, (float)GameForm.VIEW_Y, (float)GetGameWidth(), (float)(popupBottom - GameForm.VIEW_Y));
					apdat_.DrawPopupMessage(g, popupBottom);
					g.ClearClip();
				}
			}
		}

        public override bool Resume()
        {
            base.Resume();
            return true;
        }

        /// <summary>
        /// Popups and effects are cleared and the offscreen disposed, so a later DynamicRender call
        /// would paint straight to the screen.
        /// </summary>
        public override bool Finish()
        {
            base.Finish();
            apdat_.ClearPopupMessages();
            apdat_.effect_.RemoveAllElements();
            if (offscreen_ != null)
            {
                offscreen_.Dispose();
            }
            offscreen_ = null;
            return true;
        }

        /// <summary>
        /// Switches state and resets the per-state parts: soft labels, frame_, any pending dialog,
        /// the opening counters and the scene's camera. The camera is recentred on the stored
        /// cursor of the new scene, and the offscreen is reset.
        /// </summary>
        public void ChangeState(int state)
        {
            SetStateSoftLabel(state);
            int oldState = state_;
            int oldScene = GetSceneType();
            frame_ = 0;
            dialog_ = null;
            state_ = state;
            if (state == GameForm.STATE_OPEN)
            {
                openFrame_ = (openTask_ = 0);
            }
            // Leaving the opening sequence for the pub runs one hangar update first.
            if (oldState == GameForm.STATE_OPEN && state == GameForm.STATE_PUB)
            {
                apdat_.hangar_.Update();
            }
            int newScene = GetSceneType();
            // Save int 102 counts moves from the pub scene to the hangar scene.
            if (oldScene == GameForm.SCENE_PUB && newScene == GameForm.SCENE_HANGAR)
            {
                apdat_.save_.ints[102]++;
            }
            SetCursor(cursor_[newScene][0], cursor_[newScene][1], true);
            ResetOffscreen();
        }

        public void SetStateSoftLabel()
        {
            SetStateSoftLabel(state_);
        }

        /// <summary>
        /// softLabels_ rows hold two entries, so soft labels 3 and 4 are always -1. During a fade
        /// or openWait_ all labels are blanked.
        /// </summary>
        public void SetStateSoftLabel(int state)
        {
            int[] labels = softLabels_[state];
            if (labels != null)
            {
                int left = labels[0];
                int right = labels[1];
                int soft3 = (2 < labels.Length) ? labels[2] : -1;
                int soft4 = (3 < labels.Length) ? labels[3] : -1;
                if (fadeType_ != -1)
                {
                    left = 0;
                    right = 0;
                    soft4 = (soft3 = -1);
                }
                if (openWait_ > 0)
                {
                    left = 0;
                    right = 0;
                    soft4 = (soft3 = -1);
                }
                SetSoftLabel(left, right, soft3, soft4);
            }
        }

        /// <summary>
        /// Advances game time by add per _update and runs the timers tied to it: stamina, the
        /// invite item, check-script group timers, money alerts, season and month changes,
        /// recruiting, energy and the sweep cleanup.
        /// </summary>
        public void ProgressTime(int add, int frameCount)
        {
            int oldYear = (int)apdat_.save_.ints[0];
            int oldMonth = (int)apdat_.save_.ints[1];
            system.friend.MyFriend.GetInstance().UpdatePlayTime();

            UpdateStamina();
            data.ItemData itemData = apdat_.itemData_[491];
            // Item 491 appears while the invite term lasts, with flag 4 and rank at least 2. After
            // the term it returns to state 0 unless cfg.MyConfig.LTCHECK is set.
            if (AppData.GetTimeMillis() < apdat_.GetFriendInviteTerm())
            {
                if (apdat_.Check(4L) && (int)apdat_.save_.ints[24] >= 2 && itemData.state_ == 0)
                {
                    itemData.Find(false);
                }
            }
            else
            {
                if (itemData.state_ == 1 && !cfg.MyConfig.LTCHECK)
                {
                    itemData.ChangeState(0);
                }
            }
            if ((int)apdat_.save_.ints[158] == 1)
            {
                apdat_.save_.ints[158] = 0;
                apdat_.ExecEvent(600);
            }
            // The counter rolls over at 86400 into save int 2, which wraps at 4 into save int 1,
            // which wraps at 12 into save int 0. With 86000 and 540 added, save int 3 becomes 140
            // and save int 2 goes up by one.
            apdat_.save_.ints[3] += add;
            while ((int)apdat_.save_.ints[3] >= 86400)
            {
                apdat_.save_.ints[2]++;
                apdat_.save_.ints[3] -= 86400;
                if ((int)apdat_.save_.ints[2] >= 4)
                {
                    apdat_.save_.ints[2] = 0;
                    apdat_.save_.ints[1]++;
                    if ((int)apdat_.save_.ints[1] >= 12)
                    {
                        apdat_.save_.ints[1] = 0;
                        apdat_.save_.ints[0]++;
                    }
                }
            }
            // Three check-script timers. While idle, save long 10 + i gains 50 per call up to 500,
            // 5000 or 30000; then save int 16 + i is set to 5, 10 or 15 and counted down. When it
            // reaches 0, checkScriptIndex_[2 + i] restarts and accumulation starts over.
            for (int i = 0; i < 3; i++)
            {
                if ((int)apdat_.save_.ints[16 + i] <= 0)
                {
                    float limitSeconds = 0f;
                    if (i == 0)
                    {
                        limitSeconds = 0.5f;
                    }
                    if (i == 1)
                    {
                        limitSeconds = 5f;
                    }
                    if (i == 2)
                    {
                        limitSeconds = 30f;
                    }
                    apdat_.save_.lngs[10 + i] += 50L;
                    if ((long)apdat_.save_.lngs[10 + i] >= (long)(limitSeconds * 1000f))
                    {
                        apdat_.save_.ints[16 + i] = 5 + 5 * i;
                    }
                }
            }
            for (int j = 0; j < 3; j++)
            {
                if ((int)apdat_.save_.ints[16 + j] > 0)
                {
                    if ((int)(--apdat_.save_.ints[16 + j]) <= 0)
                    {
                        apdat_.checkScriptIndex_[2 + j] = 0;
                        apdat_.save_.lngs[10 + j] = 0L;
                    }
                }
            }
            // Save int 19 is set to 10 when the form comes back on top (see Update); when the
            // countdown ends, check-script group 5 restarts. Save int 20 does the same for group
            // 6.
            if ((int)apdat_.save_.ints[19] > 0)
            {
                if ((int)(--apdat_.save_.ints[19]) <= 0)
                {
                    apdat_.checkScriptIndex_[5] = 0;
                }
            }
            if ((int)apdat_.save_.ints[20] > 0)
            {
                if ((int)(--apdat_.save_.ints[20]) <= 0)
                {
                    apdat_.checkScriptIndex_[6] = 0;
                }
            }
            // 120 calls in a row with money below 500 and flag 4 set run event 105 once, granting
            // 5000.
            if ((long)apdat_.save_.lngs[1] < 500L && apdat_.Check(4L))
            {
                lackMoneyCount_++;
            }
            else
            {
                lackMoneyCount_ = 0;
            }
            if (!apdat_.CheckAlreadyEvent(105) && lackMoneyCount_ >= 120 && apdat_.Check(4L))
            {
                int amount = 5000;
                apdat_.ExecEvent(105, MyFormBase.YEN((long)amount), new int[] { amount });
                lackMoneyCount_ = 0;
            }
            // A season change clears the offscreen so the scenery is repainted.
            if (apdat_.GetSeason(oldMonth) != apdat_.GetSeason())
            {
                ResetOffscreen();
                seasonFrame_ = 0;
            }
            // A new month clears the monthly report table 0 and raises save int 13; a new year
            // clears table 1.
            if (oldMonth != (int)apdat_.save_.ints[1])
            {
                for (int k = 0; k < apdat_.recordReports_[0].Length; k++)
                {
                    for (int l = 0; l < apdat_.recordReports_[0][k].Length; l++)
                    {
                        apdat_.recordReports_[0][k][l] = 0L;
                    }
                }
                apdat_.save_.ints[13]++;
            }
            if (oldYear != (int)apdat_.save_.ints[0])
            {
                for (int m = 0; m < apdat_.recordReports_[1].Length; m++)
                {
                    for (int n = 0; n < apdat_.recordReports_[1][m].Length; n++)
                    {
                        apdat_.recordReports_[1][m][n] = 0L;
                    }
                }
            }
            // When recruiting time is up, form 86 opens and the rest of this call, including
            // energy and the sweep check, is skipped until the next call.
            if (apdat_.recruitRun_)
            {
                long remaining = apdat_.recruitTimeMax_ - (AppData.GetTimeMillis() - apdat_.recruitBegin_);
                if (remaining <= 0L)
                {
                    base.Push(new SubForm(86));
                    return;
                }
            }
            if (!apdat_.CheckAlreadyEvent(274) && (int)apdat_.save_.ints[71] > 0)
            {
                apdat_.ExecEvent(274);
            }
            for (int i = 0; i < apdat_.members_.Size(); i++)
            {
                data.Character member = (data.Character)apdat_.members_.ElementAt(i);
                member.UpdateEnergy();
            }
            // After 10 calls in a row with the sweep time used up, overflow goods are taken out of
            // stock. SetUpdateStore is turned off during removal and back on in finally, so a
            // failure does not leave it off.
            if ((int)apdat_.save_.ints[69] == 1 && apdat_.GetRemainingSweepTime() <= 0L)
            {
                sweepWait_++;
                if (sweepWait_ >= 10)
                {
                    apdat_.UpdateStore();
                    try
                    {
                        apdat_.SetUpdateStore(false);
                        for (int i = 0; i < apdat_.overflowGoods_.Size(); i++)
                        {
                            DataPack dataPack = (DataPack)apdat_.overflowGoods_.ElementAt(i);
                            if (dataPack.type_ == 10)
                            {
                                Item item = dataPack.GetItem();
                                apdat_.SubStockItem(item.GetItemId(), item.GetQuality(), (long)dataPack.opt_[0]);
                            }
                            else
                            {
                                apdat_.parts_.RemoveElement(dataPack.GetParts());
                            }
                        }
                    }
                    finally
                    {
                        apdat_.SetUpdateStore(true);
                    }
                    apdat_.AddPopupMessage(0, MyFormBase.LT("倉庫外の持ち物が回収されました…"));
                    sweepWait_ = 0;
                }
            }
            else
            {
                sweepWait_ = 0;
            }
            apdat_.UpdateUsingItems(true);
        }

        public void SetFade(int state)
        {
            SetFade(state, true, true);
        }

        /// <summary>
        /// Starts a fade toward state. Out and in: fade out, change state, fade in. Out only: fade
        /// out, then change. In only: change now and fade in. Neither: fadeType_ keeps its 1 from
        /// the first assignment, so it acts as a fade-out.
        /// </summary>
        public void SetFade(int state, bool fadeOut, bool fadeIn)
        {
            fadeType_ = 1;
            fadeFrame_ = 0;
            fadeState_ = state;
            fadeNext_ = -1;
            if (fadeOut)
            {
                fadeType_ = 1;
                if (fadeIn)
                {
                    fadeNext_ = 2;
                }
            }
            else if (fadeIn)
            {
                if (state != -1)
                {
                    ChangeState(state);
                }
                fadeType_ = 2;
            }
            // Both soft labels show AppData.softLabels_[0] during the fade, and Update's key
            // handling is skipped until it ends.
            SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], (string)null, (string)null);
        }

        public void SetCursor(int x, int y)
        {
            SetCursor(x, y, false);
        }

        /// <summary>
        /// Clamps the cursor inside the scene view, 6 px from the right and 12 px from the bottom.
        /// With init, the camera centres on the cursor. Otherwise the camera follows the cursor's
        /// own movement, but only on axes where the centred position differs from the current
        /// camera.
        /// </summary>
        public void SetCursor(int x, int y, bool init)
        {
            int sceneType = GetSceneType();
            int[] sceneView = GetSceneView();
            int viewRight = sceneView[0] + sceneView[2];
            int viewBottom = sceneView[1] + sceneView[3];
            int oldX = cursor_[sceneType][0];
            int oldY = cursor_[sceneType][1];
            cursor_[sceneType][0] = AppData.Clamp(x, sceneView[0], viewRight - 6);
            cursor_[sceneType][1] = AppData.Clamp(y, sceneView[1], viewBottom - 12);
            int dx = cursor_[sceneType][0] - oldX;
            int dy = cursor_[sceneType][1] - oldY;
            // The camera range is scene start to scene end minus the game size. With the pub at y
            // -110 and height 299 and a game height of 191, cam y stays between -110 and -2; a
            // width equal to the view keeps x at 0.
            int camX = AppData.Clamp(cursor_[sceneType][0] - GetGameWidth() / 2, sceneView[0], viewRight - GetGameWidth());
            int camY = AppData.Clamp(cursor_[sceneType][1] - GetGameHeight() / 2, sceneView[1], viewBottom - GetGameHeight());
            if (init)
            {
                cam_[sceneType][0] = camX;
                cam_[sceneType][1] = camY;
            }
            else
            {
                if (camX == cam_[sceneType][0])
                {
                    dx = 0;
                }
                if (camY == cam_[sceneType][1])
                {
                    dy = 0;
                }
                cam_[sceneType][0] = AppData.Clamp(cam_[sceneType][0] + dx, sceneView[0], viewRight - GetGameWidth());
                cam_[sceneType][1] = AppData.Clamp(cam_[sceneType][1] + dy, sceneView[1], viewBottom - GetGameHeight());
            }
        }

        public int[] GetSceneView()
        {
            return GetSceneView(GetSceneType());
        }

        /// <summary>
        /// Returns the scrollable area of a scene in a shared static array. The pub spans y -110 to
        /// 189 at full view width and grows upward when the game area is taller: a game height of
        /// 320 gives y -131 with height 320. The hangar size comes from hangar_.GetViewSize.
        /// </summary>
        public int[] GetSceneView(int scene)
        {
            int[] view = getSceneView_result;
            if (scene == 0)
            {
                view[0] = 0;
                view[1] = -110;
                view[2] = view_.GetGameWidth();
                view[3] = 214 - GameForm.VIEW_Y - view[1];
                int height = view[3];
                int extra = GetGameHeight() - height;
                if (extra > 0)
                {
                    view[1] -= extra;
                    view[3] += extra;
                }
            }
            else
            {
                if (scene == 1)
                {
                    int[] contentSize = apdat_.hangar_.GetViewSize();
                    view[0] = 0;
                    view[1] = 0;
                    view[2] = contentSize[0];
                    view[3] = contentSize[1] - view[1];
                }
            }
            return view;
        }

        public int GetSceneType()
        {
            if (state_ == 1 || state_ == 0)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// The AddRoomObject overloads fill defaults of 0 and call the full version, which always
        /// adds to pubObjects_, even when the current scene is the hangar.
        /// </summary>
        public RoomObject AddRoomObject(int type, DataPack data, int x, int y, int flag, int[] var)
        {
            return AddRoomObject(type, data, x, y, 0, 0, 0, flag, var);
        }

        public RoomObject AddRoomObject(int type, DataPack data, int x, int y, int h, int flag, int[] var)
        {
            return AddRoomObject(type, data, x, y, h, 0, 0, flag, var);
        }

        public RoomObject AddRoomObject(int type, DataPack data, int x, int y, int seb, int frame, int flag, int[] var)
        {
            return AddRoomObject(type, data, x, y, 0, seb, frame, flag, var);
        }

        /// <summary>
        /// View objects carry their own direction and scroll value. The distant view passes the
        /// layer's scroll so these objects move with that layer.
        /// </summary>
        public RoomObject AddRoomViewObject(int viewObjId, int x, int y, int h, int dir, int scroll)
        {
            RoomObject roomObject = AddRoomObject(RoomObject.TYPE_VIEWOBJECT, new DataPack(viewObjId), x, y, h, 0, 0, 0, null);
            roomObject.dir_ = dir;
            roomObject.scroll_ = scroll;
            return roomObject;
        }

        public RoomObject AddRoomObject(int type, DataPack data, int x, int y, int h, int seb, int frame, int flag, int[] var)
        {
            RoomObject roomObject = new RoomObject();
            roomObject.Init(0, type, data, x, y, h, seb, frame, flag, var);
            apdat_.pubObjects_.AddElement(roomObject);
            // Objects whose data is of type 3 start with a random count_ from 0 to 19.
            if (data != null && data.type_ == 3)
            {
                roomObject.count_ = Util.Random(20);
            }
            return roomObject;
        }

        /// <summary>
        /// No object counts as touched while drag deltas are recorded, so the info bar does not
        /// change during a camera drag.
        /// </summary>
        public RoomObject GetTouchObject(bool ignoreTalkWait = false)
        {
            int sceneType = GetSceneType();
            if (touchCameraPoint_.Size() > 0)
            {
                return null;
            }
            return GetTouchObject(cursor_[sceneType][0], cursor_[sceneType][1], ignoreTalkWait);
        }

        /// <summary>
        /// Picks the object whose CheckHit value is smallest; -1 means a miss. Taking the square
        /// root keeps the order, and on a tie the earlier object wins. Returns null while the form
        /// is inactive.
        /// </summary>
        public RoomObject GetTouchObject(int x, int y, bool ignoreTalkWait = false)
        {
            if (!Active())
            {
                return null;
            }
            int sceneType = GetSceneType();
            java.util.Vector roomObjects = GetRoomObjects();
            int nearest = 2147483647;
            RoomObject result = null;
            for (int i = 0; i < roomObjects.Size(); i++)
            {
                RoomObject roomObject = (RoomObject)roomObjects.ElementAt(i);
                int distance = roomObject.CheckHit(x, y, ignoreTalkWait);
                if (distance != -1)
                {
                    distance = (int)JMath.Sqrt((double)distance);
                    if (distance < nearest)
                    {
                        nearest = distance;
                        result = roomObject;
                    }
                }
            }
            return result;
        }

        public java.util.Vector GetRoomObjects()
        {
            int sceneType = GetSceneType();
            if (sceneType == 1)
            {
                return apdat_.hangar_.roomObjects_;
            }
            return apdat_.pubObjects_;
        }

        public bool ExistRoomObject(int type)
        {
            return GetRoomObject(type) != null;
        }

        public bool ExistRoomObject(int type, int scene)
        {
            return GetRoomObject(type, scene) != null;
        }

        public RoomObject GetRoomObject(int type)
        {
            return GetRoomObject(type, -1);
        }

        /// <summary>
        /// With scene -1, searches the current scene's list first and then the other one; with a
        /// given scene, only that list. From the hangar with -1, a pub-only type is still found.
        /// </summary>
        public RoomObject GetRoomObject(int type, int scene)
        {
            int sceneType = (scene != -1) ? scene : GetSceneType();
            int passes = (scene != -1) ? 1 : 2;
            int side = (sceneType == 0) ? 0 : 1;
            for (int i = 0; i < passes; i++)
            {
                java.util.Vector objects;
                if (side == 0)
                {
                    objects = apdat_.pubObjects_;
                }
                else
                {
                    objects = apdat_.hangar_.roomObjects_;
                }
                for (int j = 0; j < objects.Size(); j++)
                {
                    RoomObject roomObject = (RoomObject)objects.ElementAt(j);
                    if (roomObject.type_ == type)
                    {
                        return roomObject;
                    }
                }
                side = (side + 1) % 2;
            }
            return null;
        }

        public RoomObject[] GetRoomObjects(int type)
        {
            return GetRoomObjects(type, -1);
        }

        /// <summary>
        /// Same search order as GetRoomObject, but collects every match from the lists searched
        /// into a new array.
        /// </summary>
        public RoomObject[] GetRoomObjects(int type, int scene)
        {
            int sceneType = (scene != -1) ? scene : GetSceneType();
            int passes = (scene != -1) ? 1 : 2;
            int side = (sceneType == 0) ? 0 : 1;
            java.util.Vector found = new java.util.Vector();
            for (int i = 0; i < passes; i++)
            {
                java.util.Vector objects;
                if (side == 0)
                {
                    objects = apdat_.pubObjects_;
                }
                else
                {
                    objects = apdat_.hangar_.roomObjects_;
                }
                for (int j = 0; j < objects.Size(); j++)
                {
                    RoomObject roomObject = (RoomObject)objects.ElementAt(j);
                    if (roomObject.type_ == type)
                    {
                        found.AddElement(roomObject);
                    }
                }
                side = (side + 1) % 2;
            }
            RoomObject[] result = new RoomObject[found.Size()];
            for (int k = 0; k < found.Size(); k++)
            {
                result[k] = (RoomObject)found.ElementAt(k);
            }
            return result;
        }

        public bool ExistRoomObject(int type, object data)
        {
            return GetRoomObject(type, data) != null;
        }

        public bool ExistRoomObject(int type, object data, int scene)
        {
            return GetRoomObject(type, data, scene) != null;
        }

        public RoomObject GetRoomObject(int type, object data)
        {
            return GetRoomObject(type, data, -1);
        }

        /// <summary>
        /// Type -1 matches any type. data is compared by reference with roomObject.data_.data_, and
        /// a null data matches only objects without data_.
        /// </summary>
        public RoomObject GetRoomObject(int type, object data, int scene)
        {
            int sceneType = (scene != -1) ? scene : GetSceneType();
            int passes = (scene != -1) ? 1 : 2;
            int side = (sceneType == 0) ? 0 : 1;
            for (int i = 0; i < passes; i++)
            {
                java.util.Vector objects;
                if (side == 0)
                {
                    objects = apdat_.pubObjects_;
                }
                else
                {
                    objects = apdat_.hangar_.roomObjects_;
                }
                for (int j = 0; j < objects.Size(); j++)
                {
                    RoomObject roomObject = (RoomObject)objects.ElementAt(j);
                    if (type == -1 || roomObject.type_ == type)
                    {
                        if (roomObject.data_ == null && data == null)
                        {
                            return roomObject;
                        }
                        if (roomObject.data_ != null && data == roomObject.data_.data_)
                        {
                            return roomObject;
                        }
                    }
                }
                side = (side + 1) % 2;
            }
            return null;
        }

        public bool ExistRoomObject(object data)
        {
            return GetRoomObject(data) != null;
        }

        public bool ExistRoomObject(object data, int scene)
        {
            return GetRoomObject(data, scene) != null;
        }

        /// <summary>
        /// Touchable means flag 1 is set and flag 8 is clear on the first object found for the type
        /// or data.
        /// </summary>
        public bool CheckTouchableRoomObject(int type)
        {
            RoomObject roomObject = GetRoomObject(type);
            return roomObject != null && roomObject.Check(1) && !roomObject.Check(8);
        }

        public bool CheckTouchableRoomObject(object data)
        {
            RoomObject roomObject = GetRoomObject(data);
            return roomObject != null && roomObject.Check(1) && !roomObject.Check(8);
        }

        public RoomObject GetRoomObject(object data)
        {
            return GetRoomObject(data, -1);
        }

        public RoomObject GetRoomObject(object data, int scene)
        {
            return GetRoomObject(-1, data, scene);
        }

        public int[] GetSceneCursor()
        {
            int[] array = getSceneCursor_result;
            int sceneType = GetSceneType();
            array[0] = cursor_[sceneType][0];
            array[1] = cursor_[sceneType][1];
            return array;
        }

        /// <summary>
        /// Keeps the pub's object set current, called once per step and from _init. An empty pub
        /// triggers a full rebuild of scenery, distant view, tables, chairs and seated residents;
        /// every call also handles vehicles, fixed characters, seating and passers.
        /// </summary>
        public void UpdatePubObjects()
        {
            bool rebuild = apdat_.pubObjects_.Size() == 0;
            // Character objects whose character has type 1, 2 or 4 and state other than 2 are
            // removed here on every call.
            for (int i = apdat_.pubObjects_.Size() - 1; i >= 0; i--)
            {
                RoomObject roomObject = (RoomObject)apdat_.pubObjects_.ElementAt(i);
                if (roomObject.type_ == RoomObject.TYPE_CHARA)
                {
                    data.Character chara = roomObject.GetChara();
                    if (chara.type_ == 1 || chara.type_ == 2 || chara.type_ == 4)
                    {
                        if (chara.state_ != 2)
                        {
                            apdat_.pubObjects_.RemoveElementAt(i);
                        }
                    }
                }
            }
            // Frees every seat whose recorded character no longer has a matching pub object of
            // data type 3 on that table and chair.
            for (int j = 0; j < seatTable_.Length; j++)
            {
                for (int k = 0; k < seatTable_[j].Length; k++)
                {
                    int charaId = seatTable_[j][k][GameForm.SEATPARAM_CHARA];
                    if (charaId != -1)
                    {
                        bool seated = false;
                        for (int l = 0; l < apdat_.pubObjects_.Size(); l++)
                        {
                            RoomObject roomObject = (RoomObject)apdat_.pubObjects_.ElementAt(l);
                            if (roomObject.sitTableIndex_ == j && roomObject.sitChairIndex_ == k && roomObject.data_ != null && roomObject.data_.type_ == 3 && roomObject.data_.GetChara().id_ == charaId)
                            {
                                seated = true;
                                break;
                            }
                        }
                        if (!seated)
                        {
                            seatTable_[j][k][GameForm.SEATPARAM_CHARA] = -1;
                        }
                    }
                }
            }
            if (rebuild)
            {
                AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), 0, GameForm.VIEW_H, 0, 0, 0, null);
                AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), 120, 176, 9, 0, 0, null);
                AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), 88, 90, 36, 0, 0, null);
                AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), 170, 90, 36, 0, 0, null);
                AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), 54, 127, 35, 0, 0, null);
                AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), 184, 127, 35, 0, 0, null);
                AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), 7, 127, 36, 0, 0, null);
                AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), 231, 127, 36, 0, 0, null);
                AddRoomObject(RoomObject.TYPE_FOUNTAIN, new DataPack(23), 119, 124, 38, 0, 0, null);
                AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), 119, 124, 37, 0, 0, null);
            }
            int[] distView = DISTVIEW_INFO[0];
            int distY = distView[GameForm.DISTVIEWINFO_Y];
            int distScroll = distView[GameForm.DISTVIEWINFO_SCROLL];
            if (rebuild)
            {
                distViewHeli_ = (distViewPlane_ = (distViewBoat_ = null));
                distViewEtc_ = new java.util.Vector();
                distViewPlaneCount_ = new int[2];
                // Places 2 to 4 ambient objects in a 60 by 18 area near the top layer, with up to
                // 10 random tries each to avoid another object's 12 by 6 box. An object that finds
                // no free spot is skipped.
                int count = 2 + Util.Random(3);
                for (int i = 0; i < count; i++)
                {
                    int areaX = 155;
                    int areaY = distY - 50;
                    int areaW = 60;
                    int areaH = 18;
                    for (int m = 0; m < 10; m++)
                    {
                        int x = areaX + Util.Random(areaW);
                        int y = areaY + Util.Random(areaH);
                        bool free = true;
                        for (int n = 0; n < distViewEtc_.Size(); n++)
                        {
                            RoomObject other = (RoomObject)distViewEtc_.ElementAt(n);
                            if (BririlinMath.CheckHitRect(x - 6, y - 3, 12, 6, (int)other.x_ - 6, (int)other.y_ - 3, 12, 6))
                            {
                                free = false;
                                break;
                            }
                        }
                        if (free)
                        {
                            int viewObjId = 0;
                            int roll = Util.Random(100);
                            if (roll < 50)
                            {
                                viewObjId = 7;
                            }
                            else
                            {
                                viewObjId = 8;
                            }
                            RoomObject viewObject = AddRoomViewObject(viewObjId, x, y, 0, (Util.Random(2) == 0) ? 1 : 3, distScroll);
                            viewObject.count_ = Util.Random(1000);
                            distViewEtc_.AddElement(viewObject);
                            break;
                        }
                    }
                }
                // Each rebuild has a one-in-three chance of a helicopter and of a boat. Each waits
                // 60 to 259 frames, then leaves and is removed.
                if (Util.Random(3) == 0)
                {
                    int[] takeoffPosition = RoomObject.GetTakeoffPosition(1);
                    distViewHeli_ = AddRoomViewObject(1 + Util.Random(3), takeoffPosition[0], takeoffPosition[1], 0, (Util.Random(2) == 0) ? 3 : 1, distScroll);
                    distViewHeli_.AddCommandWait(60 + Util.Random(200));
                    distViewHeli_.AddCommandTakeOff();
                    distViewHeli_.AddCommandRemove();
                }
                if (Util.Random(3) == 0)
                {
                    int[] takeoffPosition = RoomObject.GetTakeoffPosition(0);
                    distViewBoat_ = AddRoomViewObject(0, takeoffPosition[0], takeoffPosition[1], 0, 3, distScroll);
                    distViewBoat_.AddCommandWait(60 + Util.Random(200));
                    distViewBoat_.AddCommandTakeOff();
                    distViewBoat_.AddCommandRemove();
                }
            }
            if (distViewPlane_ != null && distViewPlane_.state_ == 1)
            {
                distViewPlane_ = null;
            }
            // One call in 100 may start a plane. With none active, the direction is random. With
            // an active plane whose first script is 10 or 9 and whose argument 9 is at least 6, a
            // one-in-five chance starts the matching direction. A direction already used 3 times
            // in a row is skipped.
            if (Util.Random(100) == 0)
            {
                int flight = -1;
                if (distViewPlane_ == null)
                {
                    flight = Util.Random(2);
                }
                else
                {
                    int firstScriptId = distViewPlane_.GetFirstScriptId();
                    if (firstScriptId == 10 || firstScriptId == 9)
                    {
                        object[] firstScript = distViewPlane_.GetFirstScript();
                        int[] scriptArgs = (int[])firstScript[0];
                        if (scriptArgs[9] >= 6 && Util.Random(5) == 0)
                        {
                            flight = ((firstScriptId == 10) ? 1 : 0);
                        }
                    }
                }
                if (flight != -1 && distViewPlaneCount_[flight] < 3)
                {
                    distViewPlaneCount_[flight]++;
                    distViewPlaneCount_[(flight + 1) % 2] = 0;
                    int[] takeoffPosition = RoomObject.GetTakeoffPosition(4);
                    if (flight == 0)
                    {
                        distViewPlane_ = AddRoomViewObject(4 + Util.Random(3), -20, takeoffPosition[1], 0, 1, distScroll);
                        distViewPlane_.AddCommandTakeOff();
                    }
                    else
                    {
                        distViewPlane_ = AddRoomViewObject(4 + Util.Random(3), 260, takeoffPosition[1], 15, 3, distScroll);
                        distViewPlane_.AddCommandLanding();
                    }
                    distViewPlane_.AddCommandRemove();
                }
            }
            if (distViewHeli_ != null)
            {
                if (distViewHeli_.state_ == 1 || distViewHeli_.GetFirstScriptId() == 9)
                {
                    distViewHeli_ = null;
                }
            }
            // With no helicopter active, one call in 80 lands one from either side; it waits 40 to
            // 119 frames, takes off and is removed.
            if (distViewHeli_ == null && Util.Random(80) == 0)
            {
                int[] takeoffPosition = RoomObject.GetTakeoffPosition(1);
                if (Util.Random(2) == 0)
                {
                    distViewHeli_ = AddRoomViewObject(1 + Util.Random(3), -20, takeoffPosition[1], 15, 1, distScroll);
                }
                else
                {
                    distViewHeli_ = AddRoomViewObject(1 + Util.Random(3), 260, takeoffPosition[1], 15, 3, distScroll);
                }
                distViewHeli_.AddCommandLanding();
                distViewHeli_.AddCommandWait(40 + Util.Random(80));
                distViewHeli_.AddCommandTakeOff();
                distViewHeli_.AddCommandRemove();
            }
            if (distViewBoat_ != null && distViewBoat_.state_ == 1)
            {
                distViewBoat_ = null;
            }
            if (distViewBoat_ == null && Util.Random(80) == 0)
            {
                int[] takeoffPosition = RoomObject.GetTakeoffPosition(0);
                distViewBoat_ = AddRoomViewObject(0, 260, takeoffPosition[1], 0, 3, distScroll);
                distViewBoat_.AddCommandLanding();
                distViewBoat_.AddCommandWait(60 + Util.Random(200));
                distViewBoat_.AddCommandTakeOff();
                distViewBoat_.AddCommandRemove();
            }
            // The quest board is added when missing, and becomes touchable once FLAG_QUEST is set.
            if (!ExistRoomObject(RoomObject.TYPE_QUEST, GameForm.SCENE_PUB))
            {
                int boardX = 122;
                int boardY = 177;
                int h = 39;
                int boundW = 50;
                int boundH = 26;
                RoomObject board = AddRoomObject(RoomObject.TYPE_QUEST, null, boardX, boardY, h, -1, 0, 0, null);
                board.boundRect_ = new int[] { -boundW / 2, 0, boundW, boundH };
            }
            RoomObject questBoard = GetRoomObject(RoomObject.TYPE_QUEST, GameForm.SCENE_PUB);
            if (questBoard != null && apdat_.Check(AppData.FLAG_QUEST))
            {
                questBoard.FlagOn(1);
            }
            // Shop characters appear when their SHOPCHARAS flag is 0 or set. A new object needs a
            // free NPC seat, and SetSeatChara runs every call to keep each one seated.
            for (int i = 0; i < AppData.SHOPCHARAS.Length; i++)
            {
                int charaIndex = (int)AppData.SHOPCHARAS[i][0];
                if (AppData.SHOPCHARAS[i][1] == 0L || apdat_.Check(AppData.SHOPCHARAS[i][1]))
                {
                    if (CheckSeatSpace() && !ExistRoomObject(RoomObject.TYPE_SHOP, apdat_.characters_[charaIndex], 0))
                    {
                        AddRoomObject(RoomObject.TYPE_SHOP, new DataPack(apdat_.characters_[charaIndex]), 0, 0, 0, 2, 0, 1, null);
                    }
                    SetSeatChara(apdat_.characters_[charaIndex]);
                }
            }
            // Flag 4398046511104 swaps the phone object for character 9's object; without it only
            // the phone is kept.
            if (apdat_.Check(4398046511104L))
            {
                RoomObject wairoPhone = GetRoomObject(RoomObject.TYPE_WAIROPHONE, GameForm.SCENE_PUB);
                if (wairoPhone != null)
                {
                    apdat_.pubObjects_.RemoveElement(wairoPhone);
                }
                if (!ExistRoomObject(RoomObject.TYPE_WAIRO, GameForm.SCENE_PUB))
                {
                    AddRoomObject(RoomObject.TYPE_WAIRO, new DataPack(apdat_.characters_[9]),155, 129, 11, 39, 0, 1, null);
                }
            }
            else
            {
                if (!ExistRoomObject(RoomObject.TYPE_WAIROPHONE, GameForm.SCENE_PUB))
                {
                    AddRoomObject(RoomObject.TYPE_WAIROPHONE, new DataPack(apdat_.characters_[31]), 160, 134, 0, 41, 0, 1, null);
                }
            }
            // The post object exists only while save int 149 is non-zero and is pinned at (43,
            // 176) on every call.
            RoomObject post = GetRoomObject(RoomObject.TYPE_POST, GameForm.SCENE_PUB);
            if ((int)apdat_.save_.ints[149] == 0)
            {
                if (post != null)
                {
                    apdat_.pubObjects_.RemoveElement(post);
                }
            }
            else
            {
                if (post == null)
                {
                    post = AddRoomObject(RoomObject.TYPE_POST, new DataPack(apdat_.characters_[33]), 0, 0, 0, 0, 0, 1, null);
                }
                post.x_ = 43f;
                post.y_ = 176f;
            }
            // With flag 4, the campaign character is shown at (85, 95) while IsCampaign holds and
            // removed otherwise.
            if (apdat_.Check(4L))
            {
                RoomObject campaign = GetRoomObject(RoomObject.TYPE_CAMPAIGN, GameForm.SCENE_PUB);
                if (!apdat_.IsCampaign())
                {
                    if (campaign != null)
                    {
                        apdat_.pubObjects_.RemoveElement(campaign);
                    }
                }
                else
                {
                    if (campaign == null)
                    {
                        campaign = AddRoomObject(RoomObject.TYPE_CAMPAIGN, new DataPack(apdat_.characters_[30]), 0, 0, 0, 0, 0, 1, null);
                    }
                    campaign.x_ = 85f;
                    campaign.y_ = 95f;
                }
            }
            if (apdat_.Check(8589934592L))
            {
                data.Character chara = apdat_.characters_[16];
                if (CheckSeatSpace() && !ExistRoomObject(RoomObject.TYPE_MINSTREL, chara, 0))
                {
                    AddRoomObject(RoomObject.TYPE_MINSTREL, new DataPack(chara), 0, 0, 0, 2, 0, 1, null);
                }
                SetSeatChara(chara);
            }
            if (apdat_.Check(70368744177664L))
            {
                data.Character chara = apdat_.characters_[34];
                if (CheckSeatSpace() && !ExistRoomObject(RoomObject.TYPE_TRUNK, chara, 0))
                {
                    AddRoomObject(RoomObject.TYPE_TRUNK, new DataPack(chara), 0, 0, 0, 2, 0, 1, null);
                }
                SetSeatChara(chara);
            }
            // The trial character stays while save long 34 is not -1 and is removed once it
            // returns to -1.
            if ((long)apdat_.save_.lngs[34] != -1L)
            {
                data.Character chara = apdat_.characters_[35];
                if (CheckSeatSpace() && !ExistRoomObject(RoomObject.TYPE_TRIAL, chara, 0))
                {
                    AddRoomObject(RoomObject.TYPE_TRIAL, new DataPack(chara), 0, 0, 0, 2, 0, 1, null);
                }
                SetSeatChara(chara);
            }
            else
            {
                data.Character character = apdat_.characters_[35];
                RoomObject trial = GetRoomObject(RoomObject.TYPE_TRIAL, character, 0);
                if (trial != null)
                {
                    apdat_.pubObjects_.RemoveElement(trial);
                }
            }
            if (!apdat_.CheckAlreadyEvent(175) && apdat_.Check(256L))
            {
                if (CheckSeatSpace() && !ExistRoomObject(RoomObject.TYPE_CHARA, apdat_.characters_[6], 0) && CheckSeatSpace())
                {
                    AddRoomObject(RoomObject.TYPE_CHARA, new DataPack(apdat_.characters_[6]), 0, 0, 0, 2, 0, 5, null);
                }
                SetSeatChara(apdat_.characters_[6]);
            }
            if (apdat_.Check(68719476736L))
            {
                if (!ExistRoomObject(RoomObject.TYPE_CHARA, apdat_.characters_[27], 0))
                {
                    AddRoomObject(RoomObject.TYPE_CHARA, new DataPack(apdat_.characters_[27]), 24, 168, 0, 2, 0, 5, null);
                }
            }
            else
            {
                RoomObject roomObject = GetRoomObject(RoomObject.TYPE_CHARA, apdat_.characters_[27], 0);
                if (roomObject != null)
                {
                    apdat_.pubObjects_.RemoveElement(roomObject);
                }
            }
            // A free mercenary whose character has state 2 or no longer matches save int 91 is
            // removed, along with its NPC seat record.
            RoomObject obj = GetRoomObject(RoomObject.TYPE_FREE_MERCENARY);
            if (obj != null)
            {
                data.Character mercenary = obj.data_.GetChara();
                if (mercenary.state_ == 2 || mercenary.id_ != (int)apdat_.save_.ints[91])
                {
                    apdat_.pubObjects_.RemoveElement(obj);
                    for (int i = 0; i < GameForm.SEATTABLE_NPC.Length; i++)
                    {
                        for (int j = 0; j < seatTable_[GameForm.SEATTABLE_NPC[i]].Length; j++)
                        {
                            if (seatTable_[GameForm.SEATTABLE_NPC[i]][j][GameForm.SEATPARAM_CHARA] == mercenary.id_)
                            {
                                seatTable_[GameForm.SEATTABLE_NPC[i]][j][GameForm.SEATPARAM_CHARA] = -1;
                            }
                        }
                    }
                }
            }
            if (CheckSeatSpace() && (int)apdat_.save_.ints[91] != -1)
            {
                data.Character chara = apdat_.characters_[(int)apdat_.save_.ints[91]];
                if (chara.state_ != 2)
                {
                    if (CheckSeatSpace() && !ExistRoomObject(RoomObject.TYPE_FREE_MERCENARY, chara, 0))
                    {
                        AddRoomObject(RoomObject.TYPE_FREE_MERCENARY, new DataPack(chara), 0, 0, 0, 2, 0, 1, null);
                    }
                    SetSeatChara(chara);
                }
            }
            // On a rebuild, 1 resident is seated, or 1 or 2 when at least 3 NPC seats are free,
            // picked at random from sitResidents_ not already present. The first one carries the
            // gift while save int 97 is not -1.
            if (rebuild)
            {
                java.util.Vector residents = new java.util.Vector();
                bool[] existResidentList = GetExistResidentList();
                for (int i = 0; i < apdat_.sitResidents_.Length; i++)
                {
                    int residentId = apdat_.sitResidents_[i];
                    if (!existResidentList[residentId])
                    {
                        residents.AddElement(new java.lang.JInteger(residentId));
                    }
                }
                int seatSpace = GetSeatSpace();
                bool presentGiven = false;
                int count = 1;
                if (seatSpace >= 3)
                {
                    count += Util.Random(2);
                }
                for (int i = 0; i < count && residents.Size() > 0; i++)
                {
                    int index = Util.Random(residents.Size());
                    int chosenId = ((java.lang.JInteger)residents.ElementAt(index)).IntValue();
                    residents.RemoveElementAt(index);
                    if (!CheckSeatSpace())
                    {
                        break;
                    }
                    obj = AddRoomObject(RoomObject.TYPE_RESIDENT, new DataPack(apdat_.characters_[chosenId]), 0, 0, 0, 5, 0, 1, null);
                    if (!presentGiven && (int)apdat_.save_.ints[97] != -1)
                    {
                        obj.present_ = true;
                        presentGiven = true;
                    }
                    SetSeatChara(apdat_.characters_[chosenId]);
                }
            }
            UpdateGuestObject();
            if (apdat_.Check(536870912L))
            {
                int x = 154;
                int y = 176;
                data.Character chara = apdat_.characters_[21];
                obj = GetRoomObject(RoomObject.TYPE_GUILD, GameForm.SCENE_PUB);
                if (obj == null)
                {
                    obj = AddRoomObject(RoomObject.TYPE_GUILD, new DataPack(chara), x, y, 0, 0, 0, 1, null);
                }
                if (apdat_.CheckAcquireDecoration())
                {
                    obj.FlagOn(4);
                }
            }
            // The master always stands at (21, 42) and becomes touchable with flag 64.
            int objX = 21;
            int objY = 42;
            if (!ExistRoomObject(RoomObject.TYPE_MASTER, GameForm.SCENE_PUB))
            {
                AddRoomObject(RoomObject.TYPE_MASTER, new DataPack(apdat_.characters_[5]), objX, objY, 0, 2, 0, 0, null);
            }
            obj = GetRoomObject(RoomObject.TYPE_MASTER, GameForm.SCENE_PUB);
            if (obj != null && apdat_.Check(64L))
            {
                obj.FlagOn(1);
            }
            // Tables get images only for chair set 1, framed by PUB_TABLE column 3. Chairs use
            // frames from their dir value and are recreated only on a rebuild.
            if (rebuild)
            {
                for (int i = 0; i < GameForm.PUB_TABLE.Length; i++)
                {
                    int chairSet = GameForm.PUB_TABLE[i][0];
                    objX = GameForm.PUB_TABLE[i][1];
                    objY = GameForm.PUB_TABLE[i][2];
                    int frame = GameForm.PUB_TABLE[i][3];
                    if (chairSet == 1)
                    {
                        objTables_[i] = AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), objX, objY, 4, frame, 0, null);
                    }
                    for (int j = 0; j < GameForm.PUB_TABLE_CHAIRS[i].Length; j++)
                    {
                        if (chairSet == 0)
                        {
                            objChairs_[i][j] = AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), objX + GameForm.PUB_TABLE_CHAIRS[i][j][0], objY + GameForm.PUB_TABLE_CHAIRS[i][j][1], 5, GameForm.PUB_TABLE_CHAIRS[i][j][2], 0, null);
                        }
                        else
                        {
                            objChairs_[i][j] = AddRoomObject(RoomObject.TYPE_IMAGE, new DataPack(23), objX + GameForm.PUB_TABLE_CHAIRS[i][j][0], objY + GameForm.PUB_TABLE_CHAIRS[i][j][1], 2, GameForm.PUB_TABLE_CHAIRS[i][j][2], 0, null);
                        }
                    }
                }
            }
            for (int i = 0; i < apdat_.members_.Size(); i++)
            {
                data.Character member = (data.Character)apdat_.members_.ElementAt(i);
                // Members of type 3 stand at the player spot with seb 10. Other members are seated
                // at member tables through SetSeatChara.
                if (member.type_ == 3)
                {
                    objX = GameForm.PLAYER_X;
                    objY = GameForm.PLAYER_Y;
                    if (!ExistRoomObject(RoomObject.TYPE_CHARA, member, 0))
                    {
                        AddRoomObject(RoomObject.TYPE_CHARA, new DataPack(member), objX, objY, 0, 3, 0, 1, null);
                    }
                    RoomObject roomObject = GetRoomObject(RoomObject.TYPE_CHARA, member, 0);
                    roomObject.x_ = (float)objX;
                    roomObject.y_ = (float)objY;
                    roomObject.seb_ = 10;
                }
                else
                {
                    if (!ExistRoomObject(RoomObject.TYPE_CHARA, member, 0))
                    {
                        AddRoomObject(RoomObject.TYPE_CHARA, new DataPack(member), objX, objY, 0, 3, 0, 1, null);
                    }
                    SetSeatChara(member);
                }
            }
            // A table shows frame 10 + base while any of its seats is taken and the base frame
            // otherwise, so base 1 becomes 11 when occupied.
            for (int i = 0; i < objTables_.Length; i++)
            {
                if (objTables_[i] != null)
                {
                    bool occupied = false;
                    int j = 0;
                    while (j < seatTable_[i].Length && !occupied)
                    {
                        if (seatTable_[i][j][GameForm.SEATPARAM_CHARA] != -1)
                        {
                            occupied = true;
                        }
                        j++;
                    }
                    if (occupied)
                    {
                        objTables_[i].frame_ = 10 + objTables_[i].frame_ % 10;
                    }
                    else
                    {
                        objTables_[i].frame_ = objTables_[i].frame_ % 10;
                    }
                }
            }
            // Empty chairs are drawn slightly off their seat: set 0 chairs 1 px up, set 1 chairs 6
            // px away horizontally and 1 px vertically, in the direction opposite to the sign of
            // their offset.
            for (int i = 0; i < objChairs_.Length; i++)
            {
                for (int j = 0; j < objChairs_[i].Length; j++)
                {
                    obj = objChairs_[i][j];
                    obj.x_ = (float)(GameForm.PUB_TABLE[i][1] + GameForm.PUB_TABLE_CHAIRS[i][j][0]);
                    obj.y_ = (float)(GameForm.PUB_TABLE[i][2] + GameForm.PUB_TABLE_CHAIRS[i][j][1]);
                    if (seatTable_[i][j][GameForm.SEATPARAM_CHARA] == -1)
                    {
                        if (GameForm.PUB_TABLE[i][0] == 0)
                        {
                            obj.y_ -= 1f;
                        }
                        else
                        {
                            obj.x_ += ((GameForm.PUB_TABLE_CHAIRS[i][j][0] > 0) ? -6 : 6);
                            obj.y_ += ((GameForm.PUB_TABLE_CHAIRS[i][j][1] > 0) ? -1 : 1);
                        }
                    }
                }
            }
            // Outside a rebuild, a passer spawns with chance 1 in 50, plus 50 per passer already
            // spawned, up to 1 in 300. It walks from one edge to 20 px past the other, waits 200
            // frames and is removed.
            if (!rebuild)
            {
                int chance = 50;
                if (passersCount_ == 0)
                {
                    chance = 50;
                }
                else
                {
                    if (passersCount_ == 1)
                    {
                        chance = 100;
                    }
                    else
                    {
                        if (passersCount_ == 2)
                        {
                            chance = 150;
                        }
                        else
                        {
                            if (passersCount_ == 3)
                            {
                                chance = 200;
                            }
                            else
                            {
                                if (passersCount_ == 4)
                                {
                                    chance = 250;
                                }
                                else
                                {
                                    if (passersCount_ >= 5)
                                    {
                                        chance = 300;
                                    }
                                }
                            }
                        }
                    }
                }
                if (Util.Random(chance) == 0)
                {
                    bool[] existResidentList = GetExistResidentList();
                    java.util.Vector walkers = new java.util.Vector();
                    for (int i = 0; i < apdat_.walkResidents_.Length; i++)
                    {
                        int residentId = apdat_.walkResidents_[i];
                        if (!existResidentList[residentId])
                        {
                            walkers.AddElement(new java.lang.JInteger(residentId));
                        }
                    }
                    if (walkers.Size() > 0)
                    {
                        int residentId = ((java.lang.JInteger)walkers.ElementAt(Util.Random(walkers.Size()))).IntValue();
                        obj = AddRoomObject(RoomObject.TYPE_PASSERS, new DataPack(apdat_.characters_[residentId]), 0, 0, 0, 12, 0, 0, null);
                        if (Util.Random(2) == 0)
                        {
                            obj.dir_ = 1;
                            obj.x_ = -20f;
                            obj.y_ = (float)(GameForm.VIEW_H - 115 - 50);
                        }
                        else
                        {
                            obj.dir_ = 3;
                            obj.x_ = (float)(view_.GetGameWidth() + 20);
                            obj.y_ = (float)(GameForm.VIEW_H - 122 - 50);
                        }
                        obj.seb_ = apdat_.GetResidentRotateBody(11, obj.dir_);
                        if (obj.dir_ == 1)
                        {
                            obj.AddCommandMove(view_.GetGameWidth() + 20, 2147483647);
                        }
                        else
                        {
                            obj.AddCommandMove(-20, 2147483647);
                        }
                        obj.AddCommandWait(200);
                        obj.AddCommandRemove();
                        passersCount_++;
                    }
                }
            }
        }

        /// <summary>
        /// Marks ids from 0 to 255 of characters already present in the pub. The table is reused,
        /// so callers must read it before the next call.
        /// </summary>
        public bool[] GetExistResidentList()
        {
            if (residentCheckTable_ == null)
            {
                residentCheckTable_ = new bool[256];
            }
            Util.ArrayInit(residentCheckTable_, false);
            for (int i = 0; i < apdat_.pubObjects_.Size(); i++)
            {
                RoomObject roomObject = (RoomObject)apdat_.pubObjects_.ElementAt(i);
                if (roomObject.data_ != null && roomObject.data_.type_ == 3)
                {
                    data.Character chara = roomObject.data_.GetChara();
                    if (0 <= chara.id_ && chara.id_ < residentCheckTable_.Length)
                    {
                        residentCheckTable_[chara.id_] = true;
                    }
                }
            }
            return residentCheckTable_;
        }

        /// <summary>
        /// Seats a character that has a pub object: members of state 2 at member tables, everyone
        /// else at NPC tables. Characters with talk_ set and motions_[0] of 0 are left alone, and
        /// one already seated at an allowed table stays put.
        /// </summary>
        public void SetSeatChara(data.Character chara)
        {
            RoomObject roomObject = GetRoomObject(chara, GameForm.SCENE_PUB);
            if (roomObject == null)
            {
                return;
            }
            if (chara.talk_ != -1 && chara.motions_[0] == 0)
            {
                return;
            }
            int[] tables = null;
            if (chara.state_ == 2)
            {
                tables = GameForm.SEATTABLE_MEMBER;
            }
            else
            {
                tables = GameForm.SEATTABLE_NPC;
            }
            int[] place = SearchSeatChara(chara);
            // A seat at a table outside the allowed set is released first, so a character that
            // changed between member and NPC moves to the right tables.
            if (place != null && Util.Search(tables, place[0], 0, -1) == -1)
            {
                RemoveSeatChara(chara);
            }
            if (roomObject.sitChairIndex_ != -1)
            {
                return;
            }
            java.util.Vector freeSeats = new java.util.Vector();
            java.util.Vector freeSideSeats = new java.util.Vector();
            java.util.Vector takenSideSeats = new java.util.Vector();
            for (int i = 0; i < tables.Length; i++)
            {
                int table = tables[i];
                for (int j = 0; j < seatTable_[table].Length; j++)
                {
                    int[] seat = seatTable_[table][j];
                    // Seats with dir 1 or 2 are side seats. Free mercenaries may use only these,
                    // taking an occupied one when none is free.
                    if (seat[GameForm.SEATPARAM_DIR] == 2 || seat[GameForm.SEATPARAM_DIR] == 1)
                    {
                        if (seat[GameForm.SEATPARAM_CHARA] == -1)
                        {
                            freeSideSeats.AddElement(new int[] { table, j });
                        }
                        else
                        {
                            takenSideSeats.AddElement(new int[] { table, j });
                        }
                    }
                    if (seat[GameForm.SEATPARAM_CHARA] == -1)
                    {
                        freeSeats.AddElement(new int[] { table, j });
                    }
                }
            }
            if (roomObject != null && roomObject.type_ == RoomObject.TYPE_FREE_MERCENARY)
            {
                freeSeats = freeSideSeats;
                if (freeSeats.Size() == 0)
                {
                    freeSeats = takenSideSeats;
                }
            }
            // Every candidate has weight 100, so the choice is uniform. With no candidates
            // RandomChoice returns -1 and the character stays unseated.
            int[] weights = new int[freeSeats.Size()];
            Util.ArrayInit(weights, 100);
            for (int k = 0; k < freeSeats.Size(); k++)
            {
                place = (int[])freeSeats.ElementAt(k);
            }
            int choice = Util.RandomChoice(weights);
            if (choice == -1)
            {
                return;
            }
            place = (int[])freeSeats.ElementAt(choice);
            int[] chosenSeat = seatTable_[place[0]][place[1]];
            if (roomObject != null)
            {
                // A displaced character is unseated first and reseated after the move, which may
                // itself displace another side-seat sitter through the same path.
                int sitter = chosenSeat[GameForm.SEATPARAM_CHARA];
                if (sitter != -1)
                {
                    RemoveSeatChara(apdat_.characters_[sitter]);
                }
                roomObject.x_ = (float)chosenSeat[GameForm.SEATPARAM_X];
                roomObject.y_ = (float)chosenSeat[GameForm.SEATPARAM_Y];
                roomObject.h_ = (float)chosenSeat[GameForm.SEATPARAM_H];
                roomObject.dir_ = chosenSeat[GameForm.SEATPARAM_DIR];
                roomObject.sitTableIndex_ = place[0];
                roomObject.sitChairIndex_ = place[1];
                chosenSeat[GameForm.SEATPARAM_CHARA] = chara.id_;
                if (chara.talk_ != -1)
                {
                    roomObject.seb_ = apdat_.GetResidentRotateBody(3, roomObject.dir_);
                }
                else
                {
                    roomObject.seb_ = apdat_.GetRotateBody(10, roomObject.dir_);
                }
                roomObject.baseSeb_ = roomObject.seb_;
                // Characters without a gift get a random drink from 0 to 3.
                if (!roomObject.present_)
                {
                    chara.drink_ = Util.Random(4);
                }
                if (sitter != -1)
                {
                    SetSeatChara(apdat_.characters_[sitter]);
                }
            }
        }

        public void RemoveSeatChara(data.Character chara)
        {
            int[] place = SearchSeatChara(chara);
            if (place != null)
            {
                seatTable_[place[0]][place[1]][GameForm.SEATPARAM_CHARA] = -1;
            }
            for (int i = 0; i < apdat_.pubObjects_.Size(); i++)
            {
                RoomObject roomObject = (RoomObject)apdat_.pubObjects_.ElementAt(i);
                if (roomObject.sitTableIndex_ == place[0] && roomObject.sitChairIndex_ == place[1])
                {
                    roomObject.sitTableIndex_ = -1;
                    roomObject.sitChairIndex_ = -1;
                }
            }
        }

        /// <summary>
        /// Returns the first table and chair holding the character's id, in a shared static array,
        /// or null when unseated.
        /// </summary>
        public int[] SearchSeatChara(data.Character chara)
        {
            for (int i = 0; i < seatTable_.Length; i++)
            {
                for (int j = 0; j < seatTable_[i].Length; j++)
                {
                    if (chara.id_ == seatTable_[i][j][GameForm.SEATPARAM_CHARA])
                    {
                        int[] place = searchSeatChara_result;
                        place[0] = i;
                        place[1] = j;
                        return place;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True while any NPC-table seat is free. Shop, minstrel, trunk, trial and resident objects
        /// are added only then.
        /// </summary>
        public bool CheckSeatSpace()
        {
            for (int i = 0; i < GameForm.SEATTABLE_NPC.Length; i++)
            {
                for (int j = 0; j < seatTable_[GameForm.SEATTABLE_NPC[i]].Length; j++)
                {
                    if (seatTable_[GameForm.SEATTABLE_NPC[i]][j][GameForm.SEATPARAM_CHARA] == -1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts free seats on tables 0 and 1, which are the NPC tables in the current PUB_TABLE.
        /// </summary>
        public int GetSeatSpace()
        {
            int count = 0;
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < seatTable_[i].Length; j++)
                {
                    if (seatTable_[i][j][GameForm.SEATPARAM_CHARA] == -1)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public Viewport GetViewport()
        {
            return GetViewport(GetSceneType());
        }

        public Viewport GetViewport(int scene)
        {
            return viewports_[scene];
        }

        public int[] GetViewScreen()
        {
            int[] array = getViewScreen_result;
            array[0] = 0;
            array[1] = 0;
            array[2] = view_.GetGameWidth();
            array[3] = view_.GetGameHeight();
            return array;
        }

        /// <summary>
        /// Converts scene coordinates to screen coordinates for the current camera, in a shared
        /// static array.
        /// </summary>
        public int[] GetScreenPosition(int x, int y)
        {
            int[] array = getScreenPosition_result;
            int sceneType = GetSceneType();
            array[0] = GameForm.VIEW_X - cam_[sceneType][0] + x;
            array[1] = GameForm.VIEW_Y - cam_[sceneType][1] + y;
            return array;
        }

        /// <summary>
        /// State and mode are set before the thread starts, so Update and Draw see THSTATE_RUN from
        /// the very next frame.
        /// </summary>
        public void ThreadStart(int thMode)
        {
            SetSoftLabel(0, 0, -1, -1);
            thExp_ = null;
            thMode_ = thMode;
            thState_ = GameForm.THSTATE_RUN;
            th_ = new java.lang.JThread(this);
            th_.Start();
        }

        /// <summary>
        /// Worker body. LOGIN pulls pupil gifts and invites, INIT runs _init on the UI thread,
        /// ARENA sends and pulls arena data. Every mode except INIT first runs pending async
        /// connects, and the outcome is left in thState_ and thExp_ for _update.
        /// </summary>
        public void Run()
        {
            try
            {
                if (thMode_ != GameForm.THMODE_INIT)
                {
                    BririlinBase.ExecuteAsyncConnects();
                }
                if (thMode_ == GameForm.THMODE_LOGIN)
                {
                    BririlinService service = BririlinService.GetInstance();
                    MyFriend friend = MyFriend.GetInstance();
                    long startTime = JSystem.CurrentTimeMillis();
                    long mercenaryCount = 0L;
                    long helperCount = 0L;
                    long giftGold = 0L;
                    long giftPoint = 0L;
                    long giftMedal = 0L;
                    string giftItems = null;
                    long estimation1 = 0L;
                    long estimation2 = 0L;
                    long estimation3 = 0L;
                    GameDataRecord gameDataRecord = null;
                    data.Character pupil = apdat_.GetPupil();
                    if (pupil != null)
                    {
                        gameDataRecord = new GameDataRecord((int)java.lang.JInteger.ParseInt(friend.GetFriendID()), pupil.pupilNumber_, true);
                        gameDataRecord.Add("mercenary");
                        gameDataRecord.Add("helper");
                        gameDataRecord.Add("gift_gold");
                        gameDataRecord.Add("gift_point");
                        gameDataRecord.Add("gift_medal");
                        gameDataRecord.Add("s_gift_items");
                        gameDataRecord.Add("es1");
                        gameDataRecord.Add("es2");
                        gameDataRecord.Add("es3");
                        gameDataRecord = service.ConnectGameData(gameDataRecord);
                        mercenaryCount = gameDataRecord.GetValue("mercenary");
                        helperCount = gameDataRecord.GetValue("helper");
                        giftGold = gameDataRecord.GetValue("gift_gold");
                        giftPoint = gameDataRecord.GetValue("gift_point");
                        giftMedal = gameDataRecord.GetValue("gift_medal");
                        giftItems = gameDataRecord.GetString("s_gift_items");
                        estimation1 = gameDataRecord.GetValue("es1");
                        estimation2 = gameDataRecord.GetValue("es2");
                        estimation3 = gameDataRecord.GetValue("es3");
                    }
                    // The gift fields are written back as zero after they are read, so the same
                    // gifts are not collected twice.
                    if (pupil != null)
                    {
                        gameDataRecord.Add("gift_gold", 0L);
                        gameDataRecord.Add("gift_point", 0L);
                        gameDataRecord.Add("gift_medal", 0L);
                        gameDataRecord.Add("s_gift_items", string.Empty);
                        service.ConnectGameData(gameDataRecord);
                    }
                    int medals = 0;
                    if (pupil != null)
                    {
                        // Gift medals pile up, and each whole 100 becomes one medal, up to 50
                        // minus save int 132. With 250 piled up and save int 132 at 48, 2 medals
                        // are granted and 50 remain.
                        pupil.giftMedal_ += (int)giftMedal;
                        medals = AppData.ClampMax(pupil.giftMedal_ / 100, 50 - (int)apdat_.save_.ints[132]);
                        pupil.giftMedal_ %= 100;
                    }
                    int loginGoldMax = apdat_.GetLoginGoldMax();
                    int loginPointMax = apdat_.GetLoginPointMax();
                    // Gold is the gift value × 100, counted at half rate above half the daily
                    // maximum. With a maximum of 1000, 800 becomes 500 + 150 = 650, and it is
                    // capped at the maximum when stored.
                    long gold = giftGold * (long)100;
                    if (gold > (long)loginGoldMax / 2L)
                    {
                        gold = (long)loginGoldMax / 2L + (gold - (long)loginGoldMax / 2L) / 2L;
                    }
                    medals = AppData.ClampMax(medals, apdat_.GetLoginMedalMax());
                    int[] calendar = Util.ArrayCopy(apdat_.GetCalendar(ClockTime.GetTime(), false));
                    // The day key is year × 10000 + month × 100 + day. A new day resets the daily
                    // point totals in save ints 139 and 140.
                    int today = calendar[0] * 10000 + calendar[1] * 100 + calendar[2];
                    if ((int)apdat_.save_.ints[138] != today)
                    {
                        apdat_.save_.ints[138] = today;
                        apdat_.save_.ints[139] = 0;
                        apdat_.save_.ints[140] = 0;
                    }
                    // Daily points are capped at 9999 and counted at half rate in each further
                    // band of half the maximum. With a maximum of 100 and 120 points: 50 + 70 / 2
                    // = 85, which fits the next band, so 85. The gain is 85 minus what was already
                    // granted today.
                    apdat_.save_.ints[140] = (int)AppData.ClampMax((int)apdat_.save_.ints[140] + giftPoint, 9999L);
                    int points = (int)apdat_.save_.ints[140];
                    int threshold = loginPointMax / 2;
                    while (true)
                    {
                        if (points > threshold)
                        {
                            points = threshold + (points - threshold) / 2;
                        }
                        else
                        {
                            break;
                        }
                        threshold += loginPointMax / 2;
                    }
                    int pointGain = AppData.ClampMax(points - (int)apdat_.save_.ints[139], loginPointMax);
                    apdat_.save_.ints[139] = points;
                    apdat_.pupilLoginInfo_[0] = (int)mercenaryCount;
                    apdat_.pupilLoginInfo_[1] = (int)helperCount;
                    apdat_.pupilLoginInfo_[2] = (int)AppData.ClampMax(gold, (long)loginGoldMax);
                    apdat_.pupilLoginInfo_[3] = pointGain;
                    apdat_.pupilLoginInfo_[4] = medals;
                    if (pupil != null)
                    {
                        pupil.estimation_[0] = (int)AppData.ClampMax(estimation1, 2147483647L);
                        pupil.estimation_[1] = (int)AppData.ClampMax(estimation2, 2147483647L);
                        pupil.estimation_[2] = (int)AppData.ClampMax(estimation3, 2147483647L);
                        helperCount = (int)AppData.ClampMax(helperCount, 2147483647L);
                        mercenaryCount = (int)AppData.ClampMax(mercenaryCount, 2147483647L);
                        // The previous helper and mercenary counts are kept in save ints 53 and 54
                        // before being replaced, so growth can be measured.
                        apdat_.save_.ints[53] = pupil.mercenaryCount_;
                        apdat_.save_.ints[54] = pupil.helperCount_;
                        pupil.helperCount_ = (int)helperCount;
                        pupil.mercenaryCount_ = (int)mercenaryCount;
                        if (mercenaryCount > (int)apdat_.save_.ints[53] || helperCount > (int)apdat_.save_.ints[54])
                        {
                            // When the counts grew but nothing else was granted, each new helper
                            // or mercenary adds 10 gold, halved above half the maximum and rounded
                            // down to tens. 7 helpers and 5 mercenaries give 120.
                            if (apdat_.pupilLoginInfo_[2] == 0 && apdat_.pupilLoginInfo_[3] == 0 && apdat_.pupilLoginInfo_[4] == 0)
                            {
                                long bonusGold = (helperCount - (long)((int)apdat_.save_.ints[54]) + (mercenaryCount - (long)((int)apdat_.save_.ints[53]))) * (long)10;
                                if (bonusGold > (long)loginGoldMax / 2L)
                                {
                                    bonusGold = AppData.ClampMax((long)loginGoldMax / 2L + (bonusGold - (long)loginGoldMax / 2L) / 2L, (long)loginGoldMax);
                                }
                                bonusGold = bonusGold / 10L * (long)10;
                                if (bonusGold > 0L)
                                {
                                    apdat_.pupilLoginInfo_[2] = (int)bonusGold;
                                }
                            }
                        }
                    }
                    // Gift items come as id,count pairs joined by &; counts for an id already
                    // pending are added together.
                    if (giftItems != null)
                    {
                        string[] items = StringUtil.Split(giftItems, "&");
                        for (int i = 0; i < items.Length; i++)
                        {
                            string[] fields = StringUtil.Split(items[i], ",");
                            int itemId = java.lang.JInteger.ParseInt(fields[0]);
                            int itemCount = java.lang.JInteger.ParseInt(fields[1]);
                            bool found = false;
                            for (int j = 0; j < apdat_.pupilLoginItems_.Size(); j++)
                            {
                                int[] held = (int[])apdat_.pupilLoginItems_.ElementAt(j);
                                if (held[0] == itemId)
                                {
                                    held[1] += itemCount;
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                apdat_.pupilLoginItems_.AddElement(new int[] { itemId, itemCount });
                            }
                        }
                    }
                    try
                    {
                        gameDataRecord = new GameDataRecord(service.GetFriendIdInt(), 0, true);
                        gameDataRecord.Add("f_invite");
                        gameDataRecord = service.ConnectGameData("t_gamedata_chal", gameDataRecord);
                        if (gameDataRecord.Exist())
                        {
                            int invites = gameDataRecord.GetInteger("f_invite");
                            // Only new invites since the stored total count. Positive growth is
                            // granted up to GetFriendInviteMax minus those already granted, and
                            // adds to save int 154, which the opening sequence uses to open the
                            // friend form. Errors here are ignored.
                            int newInvites = invites - (int)apdat_.save_.ints[153];
                            if (newInvites != 0)
                            {
                                apdat_.save_.ints[153] += newInvites;
                                if (newInvites > 0)
                                {
                                    int granted = AppData.ClampMax(newInvites, apdat_.GetFriendInviteMax() - (int)apdat_.save_.ints[155]);
                                    apdat_.save_.ints[155] += granted;
                                    apdat_.save_.ints[154] += granted;
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    // Login takes at least 500 ms in total, sleeping out the rest after fast
                    // connections.
                    long wait = AppData.Clamp(500L - (JSystem.CurrentTimeMillis() - startTime), 0L, 500L);
                    if (wait > 0L)
                    {
                        JThread.Sleep(wait);
                    }
                }
                else if (thMode_ == GameForm.THMODE_INIT)
                {
                    // _init touches forms and resources, so it runs on the UI thread, and this
                    // worker waits for it through the true argument.
                    IApplication.GetCurrentApp().RunOnUiThread(() =>
                    {
                        _init();                          
                    }, true);

                    try
                    {
                        BririlinBase.Connect(null);
                    }
                    catch (System.Exception)
                    {
                    }
                    // Waits until Update has counted 10 frames, so the fade drawn by Draw plays
                    // fully before the held image is disposed.
                    while (initFrame_ < 10)
                    {
                        JThread.Sleep(10L);
                    }
                    if (imgFieldForm_ != null)
                    {
                        Image image = imgFieldForm_;
                        imgFieldForm_ = null;
                        image.Dispose();
                    }
                }
                else if (thMode_ == GameForm.THMODE_ARENA)
                {
                    BririlinService service = BririlinService.GetInstance();
                    apdat_.UpdateArenaLog();
                    // Each server call gets 3 tries; the third failure is rethrown, ending the
                    // mode with THSTATE_NG.
                    for (int k = 0; k < 3; k++)
                    {
                        try
                        {
                            apdat_.SendArena();
                            break;
                        }
                        catch (System.Exception ex)
                        {
                            if (Config.PRINT)
                            {
                                Log.Info(ex);
                            }
                            if (k == 2)
                            {
                                throw ex;
                            }
                        }
                    }
                    // The log and score are pulled only once after start or after an OnStop.
                    if (!initialArenaUpdate_)
                    {
                        for (int l = 0; l < 3; l++)
                        {
                            try
                            {
                                apdat_.UpdateServerArenaLog();
                                break;
                            }
                            catch (System.Exception ex)
                            {
                                if (Config.PRINT)
                                {
                                    Log.Info(ex);
                                }
                                if (l == 2)
                                {
                                    throw ex;
                                }
                            }
                        }
                        for (int m = 0; m < 3; m++)
                        {
                            try
                            {
                                GameDataRecord record = new GameDataRecord(service.GetFriendIdInt(), 0, true);
                                record.Add("v0");
                                record = service.ConnectGameData("t_gamedata_arena", record);
                                if (record.Exist())
                                {
                                    int score = record.GetInteger("v0");
                                    apdat_.save_.ints[160] = score;
                                    // The server score minus scores of undecided local logs
                                    // becomes the local total, then corrected into 0 to 5000. If
                                    // GetArenaScore then reports 5030, the local total drops by 30
                                    // and the server receives v0-30.
                                    for (int n = 0; n < apdat_.arenaLog_[0].Count; n++)
                                    {
                                        ArenaLog arenaLog = apdat_.arenaLog_[0][n];
                                        if (!arenaLog.decision_)
                                        {
                                            apdat_.save_.ints[160] -= arenaLog.myScore_;
                                        }
                                    }
                                    int arenaScore = apdat_.GetArenaScore();
                                    int correction = 0;
                                    if (arenaScore < 0)
                                    {
                                        correction = -arenaScore;
                                    }
                                    if (arenaScore > 5000)
                                    {
                                        correction = 5000 - arenaScore;
                                    }
                                    apdat_.save_.ints[160] += correction;
                                    if (correction != 0)
                                    {
                                        record.Add("v0", "v0" + ((correction >= 0) ? "+" : "-") + System.Math.Abs(correction));
                                        service.ConnectGameData("t_gamedata_arena", record);
                                    }
                                }
                                break;
                            }
                            catch (System.Exception ex)
                            {
                                if (Config.PRINT)
                                {
                                    Log.Info(ex);
                                }
                                if (m == 2)
                                {
                                    throw ex;
                                }
                            }
                        }
                        initialArenaUpdate_ = true;
                    }
                }
                thState_ = GameForm.THSTATE_OK;
            }
            catch (System.Exception ex)
            {
                if (Config.DEBUG)
                {
                    Log.Info(ex);
                }
                thExp_ = ex;
                thState_ = GameForm.THSTATE_NG;
            }
            finally
            {
                th_ = null;
            }
        }

        /// <summary>
        /// Turns elapsed time into stamina. Time since save long 3 adds to the accumulator in save
        /// long 29, and each GetStaminaTime × 1000 ms gives one point. With 180000 ms per point,
        /// 400000 gives 2 points and keeps 40000.
        /// </summary>
        public void UpdateStamina()
        {
            long timeMillis = AppData.GetTimeMillis();
            long elapsed = timeMillis - (long)apdat_.save_.lngs[3];
            // Active items with effect 9 add bonus time for the part of their span inside this
            // interval: a 60000 ms overlap with effect 50 adds 30000 ms.
            for (int i = 0; i < apdat_.usingItems_.Count; i++)
            {
                long[] usingItem = (long[])apdat_.usingItems_[i];
                data.ItemData itemData = apdat_.itemData_[(int)usingItem[0]];
                if (itemData.toolUseEffect_[0] == 9)
                {
                    long from = usingItem[1];
                    long to = from + usingItem[2];
                    if (from < (long)apdat_.save_.lngs[3])
                    {
                        from = (long)apdat_.save_.lngs[3];
                    }
                    if (timeMillis < to)
                    {
                        to = timeMillis;
                    }
                    long span = to - from;
                    if (span > 0L)
                    {
                        long bonus = span * (long)itemData.toolUseEffect_[1] / (long)100;
                        elapsed += bonus;
                    }
                }
            }
            apdat_.save_.lngs[29] = (long)apdat_.save_.lngs[29] + elapsed;
            apdat_.save_.lngs[3] = timeMillis;
            long staminaTime = (long)(apdat_.GetStaminaTime() * 1000);
            int recovered = (int)((long)apdat_.save_.lngs[29] / staminaTime);
            apdat_.save_.lngs[29] = (long)apdat_.save_.lngs[29] % staminaTime;
            if (recovered > 0)
            {
                apdat_.save_.ints[25] = AppData.Clamp((int)apdat_.save_.ints[25] + recovered, 0, apdat_.GetStaminaMax());
            }
            // At maximum stamina the accumulator is zeroed, so time spent full does not count
            // toward later recovery.
            if ((int)apdat_.save_.ints[25] >= apdat_.GetStaminaMax())
            {
                apdat_.save_.lngs[29] = 0L;
            }
        }

        /// <summary>
        /// Inserts each distant layer into Z list 0. Horizontally the layer moves with the camera;
        /// vertically by cam y × 100 / scroll. With scroll 200 and cam y -56 it shifts down 28 px.
        /// Layers with larger scroll values get lower depth values.
        /// </summary>
        private void RenderDistantView()
        {
            int sceneType = GetSceneType();
            int[] cam = cam_[sceneType];
            for (int i = 0; i < GameForm.DISTVIEW_INFO.Length; i++)
            {
                int[] info = GameForm.DISTVIEW_INFO[i];
                int y = info[GameForm.DISTVIEWINFO_Y];
                int x = GameForm.VIEW_X - cam[0];
                int scrollY = GameForm.VIEW_Y - cam[1] * 100 / info[GameForm.DISTVIEWINFO_SCROLL];
                int depth = (100 - info[GameForm.DISTVIEWINFO_SCROLL]) * 10 * 200 - 20000;
                apdat_.InsertGameObject(0, 23, -1, depth + y * 200, info[GameForm.DISTVIEWINFO_SEB], 0, x, y + scrollY);
            }
        }

        /// <summary>
        /// Counts a new play day after the midnight following the last counted time, in the time
        /// zone from system save string 9. Returns true when a day was counted so _update can stop
        /// for the bonus form.
        /// </summary>
        public bool UpdateBootDays()
        {
            // The first call only stamps the time and starts both day counters at 1.
            if ((long)apdat_.save_.lngs[18] == -1L)
            {
                apdat_.save_.lngs[18] = AppData.GetTimeMillis();
                apdat_.save_.ints[99] = 1;
                apdat_.save_.ints[100] = 1;
                return false;
            }
            if (!apdat_.Check(4L))
            {
                return false;
            }
            java.util.JTimeZone timeZone = java.util.JTimeZone.GetTimeZone((string)apdat_.sysSave_.strs[9]);
            java.util.JCalendar calendar = java.util.JCalendar.GetInstance(timeZone);
            calendar.SetTime(new java.util.JDate((long)apdat_.save_.lngs[18]));
            calendar.Set(java.util.JCalendar.DATE, calendar.Get(java.util.JCalendar.DATE) + 1);
            calendar.Set(java.util.JCalendar.HOUR_OF_DAY, 0);
            calendar.Set(java.util.JCalendar.MINUTE, 0);
            calendar.Set(java.util.JCalendar.SECOND, 0);
            calendar.Set(java.util.JCalendar.MILLISECOND, 0);
            long time = calendar.GetTime().GetTime();
            long timeMillis = AppData.GetTimeMillis();
            if (timeMillis < time)
            {
                return false;
            }
            long late = timeMillis - time;
            apdat_.save_.ints[99]++;
            // Coming back within 24 hours of that midnight extends the streak in save int 100,
            // later resets it to 1. Last counted at 22:00 and now 10:00 the next day is 10 hours
            // late, so the streak goes on.
            if (late < 86400000L)
            {
                apdat_.save_.ints[100]++;
            }
            else
            {
                apdat_.save_.ints[100] = 1;
            }
            apdat_.save_.ints[107] = 0;
            apdat_.save_.ints[106] = 0;
            apdat_.save_.ints[105] = 0;
            int medals = 0;
            for (int i = 0; i < apdat_.wappenData_.Length; i++)
            {
                if (apdat_.wappenData_[i] != null && apdat_.wappenData_[i].HasGet())
                {
                    medals += apdat_.wappenData_[i].GetMedal();
                }
            }
            // The daily form opens for a streak of 2 or more, or when owned badges give any
            // medals.
            if ((int)apdat_.save_.ints[100] >= 2 || medals > 0)
            {
                SubForm subForm = new SubForm(140);
                base.Push(subForm);
            }
            apdat_.UpdateTrialEvents();
            apdat_.save_.lngs[18] = timeMillis;
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override int GetTouchValue(int type, int index)
        {
            // Only the upper 16 bits pick the handler, so types 131072 to 131074 of the bottom bar
            // all reach select_.
            type &= -65536;
            if (type != 131072)
            {
                return base.GetTouchValue(type, index);
            }
            return select_;
        }

        public override void SetTouchValue(int type, int value)
        {
            type &= -65536;
            if (type != 131072)
            {
                base.SetTouchValue(type, value);
                return;
            }
            select_ = value;
        }

        /// <summary>
        /// Area 20 feeds the camera handler and returns false. Area 43 opens the arena form when it
        /// is released (type 1). Every other area returns true.
        /// </summary>
        public override bool OnTouchEvent(bririlin.unity.surface.TouchEvent e)
        {
            if (e.component.id == 20)
            {
                OnTouchCamera(e.type, e.component.value, e);
                return false;
            }
            if (e.component.id != 43)
            {
                return true;
            }
            if (e.type == 1)
            {
                apdat_.ClearTouchGuide(30);
                base.Push(new SubForm(206));
            }
            return false;
        }

        /// <summary>
        /// Handles touches on the scene area: type 0 is press, 8 drag, 5 tap and 1 release. Touch
        /// points map to scene coordinates by adding the camera; scale 100 leaves them unchanged.
        /// </summary>
        public void OnTouchCamera(int type, int v, bririlin.unity.surface.TouchEvent e)
        {
            TouchComponent component = e.component;
            int[] point = null;
            int scale = 100;
            int sceneType = GetSceneType();
            int touchX = cam_[sceneType][0] + e.x * 100 / scale;
            int touchY = cam_[sceneType][1] + (e.y - GameForm.VIEW_Y) * 100 / scale;
            float dx = (float)(e.dx * 100 / scale);
            float dy = (float)(e.dy * 100 / scale);
            switch (type)
            {
                case 0:
                    touchCameraPoint_.RemoveAllElements();
                    touchCameraSpeed_.Set(0f, 0f, 0f);
                    touchDragCamera_ = true;
                    cursorHideWait_ = CURSOR_HIDE_WAIT;
					
                    buildDownX_ = e.x;
                    buildDownY_ = e.y;
                    buildLock_ = true;
                    // Outside STATE_OPEN a press puts the cursor on the touched point and starts a
                    // touch effect on a touched character (effect 1) or airplane (effect 9).
                    if (state_ != GameForm.STATE_OPEN)
                    {
                        cursor_[sceneType][0] = touchX;
                        cursor_[sceneType][1] = touchY;
                        touchCursorRevision_ = true;
                        RoomObject touchObject = GetTouchObject();
                        if (touchObject != null)
                        {
							if (touchObject.GetChara() != null)
							{
								surface.TouchEffect touchEffect = view_.AddEffect(1, 0, 0, -1, null);
								touchEffect.arg_ = touchObject;
							}
							else if (touchObject.GetPlane() != null)
							{
								surface.TouchEffect touchEffect = view_.AddEffect(9, 0, 0, -1, null);
								touchEffect.arg_ = touchObject;
							}
                        }
                    }
                    break;
                case 8:
                    // Small moves within 4 px of the press point in both axes are ignored until
                    // one exceeds that, so taps do not shift the camera.
                    if (buildLock_ && JMath.Abs(buildDownX_ - e.x) < 4 && JMath.Abs(buildDownY_ - e.y) < 4)
                    {
                        break;
                    }
                    buildLock_ = false;
                    if (touchDragCamera_)
                    {
                        if (touchCursorRevision_)
                        {
                            SetCursor(cam_[sceneType][0] + GetGameWidth() / 2, cam_[sceneType][1] + GetGameHeight() / 2);
                            touchCursorRevision_ = false;
                        }
                        if (dx * dx + dy * dy > 625f)
                        {
                            touchSkip_ = true;
                        }
                        cursorHideWait_ = 0;
                        // The camera moves opposite to the finger, and SetCameraPosition recentres
                        // the cursor on it.
                        SetCameraPosition(cam_[sceneType][0] - (int)dx, cam_[sceneType][1] - (int)dy);
                    }
                    point = null;
                    // Keeps the 5 latest drag deltas, newest first; once full, the oldest array is
                    // reused for the new delta.
                    if (touchCameraPoint_.Size() < 5)
                    {
                        point = new int[] { (int)dx, (int)dy };
                    }
                    else
                    {
                        point = (int[])touchCameraPoint_.LastElement();
                        point[0] = (int)dx;
                        point[1] = (int)dy;
                        touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
                    }
                    touchCameraPoint_.InsertElementAt(point, 0);
                    break;
                case 5:
                    // A tap without any recorded drag is turned into the confirm key for Key to
                    // read, except during the opening sequence.
                    if (touchCameraPoint_.Size() == 0 && state_ != GameForm.STATE_OPEN)
                    {
                        canvas_.KeyClick(1048576);
                    }
                    break;
                case 1:
                    // On release after a drag, the glide velocity is this event's delta minus the
                    // newest recorded one; MoveCursor then plays the glide.
                    if (touchCameraPoint_.Size() > 0 && touchDragCamera_)
                    {
                        int[] first = (int[])touchCameraPoint_.FirstElement();
                        touchCameraSpeed_.Set((float)((int)dx - first[0]), 0f, (float)((int)dy - first[1]));
                        touchCameraDecimal_.Set(0f, 0f, 0f);
                    }
                    touchDragCamera_ = false;
                    break;
                case 12:
                    break;
            }
        }

        /// <summary>
        /// Clamps the camera to the scene view and centres the cursor on it, so the cursor follows
        /// drags and glides.
        /// </summary>
        public void SetCameraPosition(int x, int y)
        {
            int sceneType = GetSceneType();
            int[] sceneView = GetSceneView();
            int viewRight = sceneView[0] + sceneView[2];
            int viewBottom = sceneView[1] + sceneView[3];
            cam_[sceneType][0] = AppData.Clamp(x, sceneView[0], viewRight - GetGameWidth());
            cam_[sceneType][1] = AppData.ClampMin(y, sceneView[1]);
            cam_[sceneType][1] = AppData.ClampMax(cam_[sceneType][1], viewBottom - GetGameHeight());
            cursor_[sceneType][0] = cam_[sceneType][0] + GetGameWidth() / 2;
            cursor_[sceneType][1] = cam_[sceneType][1] + GetGameHeight() / 2;
        }

        /// <summary>
        /// GetGameWidth is the view width minus VIEW_X. GetGameHeight also takes off the header and
        /// the bottom bar: a 240-high view gives 240 - 24 - 25 = 191.
        /// </summary>
        public int GetGameWidth()
        {
            return view_.GetGameWidth() - GameForm.VIEW_X;
        }

        public int GetGameHeight()
        {
            return view_.GetGameHeight() - GameForm.BOTTOM_INFO_BAR - GameForm.VIEW_Y;
        }

        /// <summary>
        /// On a resize the cursor moves by half the size change through SetCursor, so the camera
        /// stays centred on the same spot.
        /// </summary>
        public void UpdateGameViewSize()
        {
            if (lastGameViewWidth_ == view_.GetGameWidth() && lastGameViewHeight_ == view_.GetGameHeight())
            {
                return;
            }
            int dw = view_.GetGameWidth() - lastGameViewWidth_;
            int dh = view_.GetGameHeight() - lastGameViewHeight_;
            int sceneType = GetSceneType();
            SetCursor(cursor_[sceneType][0] + dw / 2, cursor_[sceneType][1] + dh / 2);
            lastGameViewWidth_ = view_.GetGameWidth();
            lastGameViewHeight_ = view_.GetGameHeight();
        }

        public void DrawMedalPoint(Graphics g)
        {
            apdat_.DrawMedalPoint(g, GameForm.VIEW_Y, true, true);
        }

        /// <summary>
        /// The guest object follows save int 64: it is replaced when the id changes and created at
        /// (202, 46) while the id is not -1.
        /// </summary>
        public void UpdateGuestObject()
        {
            RoomObject roomObject = GetRoomObject(RoomObject.TYPE_GUEST, GameForm.SCENE_PUB);
            if (roomObject != null && roomObject.GetChara().id_ != (int)apdat_.save_.ints[64])
            {
                apdat_.pubObjects_.RemoveElement(roomObject);
                roomObject = null;
            }
            if (roomObject == null && (int)apdat_.save_.ints[64] != -1)
            {
                data.Character chara = apdat_.characters_[(int)apdat_.save_.ints[64]];
                AddRoomObject(RoomObject.TYPE_GUEST, new DataPack(chara), 202, 46, 0, 0, 0, 1, null);
            }
        }

        /// <summary>
        /// Stop, pause, power-off and session expiry save the game when this form is on top, or
        /// when every live form above index 0 is a menu SubForm. Stop also forces a fresh arena
        /// pull next time.
        /// </summary>
        public override bool ProcessEvent(AppEvent evt)
        {
            switch (evt.Type)
            {
                case bririlin.unity.ui.AppEventType.OnStop:
                case bririlin.unity.ui.AppEventType.OnPause:
                case bririlin.unity.ui.AppEventType.OnPowerOff:
                case bririlin.unity.ui.AppEventType.ExpireSession:
                    {
                        bool onlyMenus = true;
                        for (int i = 1; i < formMan_.GetFormsNum(); i++)
                        {
                            bririlin.unity.form.FormBase form = formMan_.GetForm(i);
                            if (form.IsAlive())
                            {
                                if (form.GetId() != 6 || !((SubForm)form).IsMenu())
                                {
                                    onlyMenus = false;
                                }
                            }
                        }
                        bririlin.unity.form.FormBase topForm = formMan_.GetTopForm();
                        if (this == topForm || onlyMenus)
                        {
                            apdat_.AutoSave();
                        }
                        if (evt.Type == bririlin.unity.ui.AppEventType.OnStop)
                        {
                            initialArenaUpdate_ = false;
                        }
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Consumes every notification value, from last to first, removing each. medal_N values are
        /// summed and currencysale values shown. The movie flag takes effect only when medals were
        /// also received, in which case medals are added, saved, billing is refreshed and an event
        /// form is pushed.
        /// </summary>
        public void UpdateNotifyValue()
        {
            bool freeMovie = false;
            int medals = 0;
            MyNotify notify = MyNotify.GetInstance();
            int valuesNum = notify.GetValuesNum();
            for (int i = valuesNum - 1; i >= 0; i--)
            {
                string value = notify.GetValue(i);
                string[] fields = StringUtil.Split(value, "_");
                if (fields[0] == "medal")
                {
                    medals += int.Parse(fields[1]);
                }
                else
                {
                    if (value.StartsWith("currencysale"))
                    {
                        system.form.TapjoyForm.ShowCurrencySale(value);
                    }
                    else
                    {
                        if (Regex.IsMatch(value, @"^movie_[a-zA-Z]+$"))
                        {
                            freeMovie = true;
                        }
                    }
                }
                notify.RemoveValues(new int[] { i });
            }
            if (medals > 0)
            {
                apdat_.AddMedal(medals, 0, new int[0]);
                apdat_.SaveGame(false, true);
                MyBilling.GetInstance().UpdateApplyTask(true);
                if (freeMovie)
                {
                    system.form.TapjoyForm.ShowFreeMovie();
                }
                SubForm subForm = SubForm.MakeEvent("0&" + MyFormBase.LT("ﾌﾟｯｼｭ通知により<br><0><1>ゲット", MyFormBase.LT("ﾒﾀﾞﾙ") + "\t" + MyFormBase.LT("", (long)medals)), string.Empty);
                subForm.mode_ = 1;
                formMan_.Push(subForm);
            }
        }
	}
}
