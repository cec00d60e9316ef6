/*
 * Singleton game surface that registers touch regions while forms draw, decorates them, and turns
 * touch events into key events or stored values. The static AddTouch overloads forward to
 * _addTouch on instance_. That method may draw a control (plus/minus, track bar, scroll bar),
 * widens the hit rect by per-id margins, clamps it to the screen, rescales it and splits overlaps
 * with colliding components. EndTouchRegist then enlarges scroll-list edges, adds page zones and
 * an unmarker, and paints the marker frames queued in delayPaintBuffer_. OnTouchEvent dispatches
 * by component id; handlers write packed values to the top form or call canvas_. GetInstance and
 * Load must run before any AddTouch.
 */
namespace surface
{
	using System;
	using System.Collections.Generic;

	using Graphics = bririlin.unity.ui.Graphics;
	using Canvas = bririlin.unity.ui.Canvas;
	using Font = bririlin.unity.ui.Font;
	using Image = bririlin.unity.ui.Image;
	using Seb = bririlin.unity.ui.Seb;
	using IApplication = bririlin.unity.ui.IApplication;
	using Dialog = bririlin.unity.ui.Dialog;
	using SurfaceBase = bririlin.unity.surface.SurfaceBase;
	using MotionEvent = bririlin.unity.surface.MotionEvent;
	using TouchValueAccessor = bririlin.unity.surface.TouchValueAccessor;
	using TouchComponent = bririlin.unity.surface.TouchComponent;
	using TouchOption = bririlin.unity.surface.TouchOption;
	using TouchEvent = bririlin.unity.surface.TouchEvent;
	using FormManager = form.FormManager;
	using FormBase = bririlin.unity.form.FormBase;
	using MyFormBase = form.MyFormBase;
	using JarInflater = bririlin.unity.util.JarInflater;
	using Language = bririlin.unity.util.Language;
	using BitUtil = bririlin.unity.util.BitUtil;
	using JSystem = java.lang.JSystem;
	using JMath = java.lang.JMath;
	using Config = bririlin.common.cfg.Config;

    /// <summary>
    /// Values travel as packed ints. The upper 16 bits (value &amp; 0xffff0000) pick a VALUE_*
    /// slot, and the part read through BitUtil.Split(...)[1] is the number stored there. The key
    /// handlers treat a value whose Split(...)[0] is zero as a KEYID_* bit position instead of a
    /// slot write.
    /// </summary>
    public class GameView : SurfaceBase
	{
		/// <summary>
		/// Created lazily by GetInstance. The static AddTouch overloads dereference it without a
		/// null check, so GetInstance must have run first; CheckMarker and ClearMarker tolerate
		/// null.
		/// </summary>
		internal static GameView instance_ = null;

		internal IApplication app_;
		internal Canvas canvas_;
		internal TouchEffectManager effMan_;
		internal FormManager formMan_;

		/// <summary>
		/// Indexed like FILENAMES and filled by Load. An entry stays null when the jar lacks that
		/// file or when loading throws before reaching it.
		/// </summary>
		internal static Image[] images_;

		/// <summary>
		/// Indices into TEXTURES, passed as imgId to DrawImage, DrawScaledImage, GetImageRect and
		/// AddEffect.
		/// </summary>
		public const  int TEX_LEFT_ARW = 0;
		public const  int TEX_RIGHT_ARW = 1;
		public const  int TEX_LEFT_ARW_L = 2;
		public const  int TEX_RIGHT_ARW_L = 3;
		public const  int TEX_MINUS = 4;
		public const  int TEX_PLUS = 5;
		public const  int TEX_MINUS_L = 6;
		public const  int TEX_PLUS_L = 7;
		public const  int TEX_MARKER_LEFT = 8;
		public const  int TEX_MARKER_CENTER = 9;
		public const  int TEX_MARKER_RIGHT = 10;
		public const  int TEX_TRACK_BAR = 11;
		public const  int TEX_NOTES = 12;

		internal Image render_;
		internal Graphics g_;

        /// <summary>
        /// Component ids. Each one indexes a TOUCHPARAMS row and selects the OnTouchEvent handler.
        /// It is also used as a bit position (1L &lt;&lt; id) in collision masks, so a new id needs
        /// its own TOUCHPARAMS row and must stay below 64.
        /// </summary>
        public const int ID_TITLEMENU = 0;
		public const int ID_DLGPAGE = 1;
		public const int ID_DLGCMD = 2;
		public const int ID_DLGSEL = 3;
		public const int ID_DLGSEL2 = 4;
		public const int ID_DLGSEL3 = 5;
		public const int ID_KEYCLICK = 6;
		public const int ID_KEYPRESS = 7;
		public const int ID_KEYDOWN = 8;
		public const int ID_KEYUP = 9;
		public const int ID_MAINMENU = 10;
		public const int ID_SUBMENU = 11;
		public const int ID_LIST = 12;
		public const int ID_SLIST = 13;
		public const int ID_VSCROLLBAR = 14;
		public const int ID_VSCROLLBTN = 15;
        public const int ID_VSCROLLBAR2 = 16;
        public const int ID_VSCROLLBAR3 = 17;
        public const int ID_VSCROLLBAR4 = 18;
		public const int ID_UNMARKER = 19;
		public const int ID_CAMERA = 20;
		public const int ID_ARROW = 21;
		public const int ID_TRACKBAR = 22;
		public const int ID_PLUS = 23;
		public const int ID_MINUS = 24;
		public const int ID_OVER = 25;
        public const int ID_ARROWPRESS = 26;
        public const int ID_ARROWPRESS_L = 27;
        public const int ID_ARROWPRESS_R = 28;
        public const int ID_NOTES = 29;
        public const int ID_CARD = 30;
        public const int ID_TARGET = 31;
        public const int ID_TAB = 32;
        public const int ID_PLUS2 = 33;
        public const int ID_MINUS2 = 34;
        public const int ID_LOT_BUTTON = 35;
        public const int ID_GRADATION_BOX = 36;
        public const int ID_CARDRESET = 37;
        public const int ID_RECOVERY = 38;
        public const int ID_MEDALGET = 39;
        public const int ID_ABFARA_BANNER = 40;
        public const int ID_GUEST = 41;
        public const int ID_CHAT = 42;
        public const int ID_ARENALOG = 43;
        public const int ID_HARVEST = 44;

        /// <summary>
        /// Column indices into a TOUCHPARAMS row or into a TouchOption.margin array.
        /// </summary>
        private const int TPARAM_LEFT   = 0;
        private const int TPARAM_RIGHT  = 1;
        private const int TPARAM_TOP    = 2;
        private const int TPARAM_BOTTOM = 3;
        private const int TPARAM_COLLISION = 4;
        private const int TPARAM_SCREEN = 5;

		/// <summary>
		/// Image files loaded by Load; the position in this array is the T_IMG value used in
		/// TEXTURES.
		/// </summary>
		internal static readonly string[] FILENAMES = {
			"buttoneffect.png",
			"notes.png"
		};

		/// <summary>
		/// Width in pixels that the TEXTURES rectangles were measured against, per file.
		/// DrawScaledImage and AddEffect divide the loaded image's real width by it, so the same
		/// u/v/w/h work on a larger copy of the file.
		/// </summary>
		internal static readonly int[] IMAGE_WIDTH = {
			128,
			63
		};

		/// <summary>
		/// Each row is {image index, x offset, y offset, u, v, w, h}, read through the T_*
		/// constants. Offsets and the drawn size are applied at 3/4 scale; u/v/w/h form the source
		/// rectangle before texRatio scaling.
		/// </summary>
		public static readonly int[][] TEXTURES = {
			new int[] {0, -5,  -8,  0, 57, 15, 20},  // TEX_LEFT_ARW
			new int[] {0, -4,  -8, 15, 57, 15, 20},  // TEX_RIGHT_ARW
			new int[] {0, -9, -12, 31, 57, 20, 26},  // TEX_LEFT_ARW_L
			new int[] {0, -6, -12, 52, 57, 20, 26},  // TEX_RIGHT_ARW_L
			new int[] {0, -11, -11,  1, 85, 22, 21},  // TEX_MINUS
			new int[] {0, -11, -11, 24, 85, 22, 21},  // TEX_PLUS
			new int[] {0, -14, -14, 47, 85, 28, 28},  // TEX_MINUS_L
			new int[] {0, -14, -14, 76, 85, 28, 28},  // TEX_PLUS_L
            new int[] {0,   0,   0, 70,  1,  7, 26},  // TEX_MARKER_LEFT
            new int[] {0,   0,   0, 78,  1,  8, 26},  // TEX_MARKER_CENTER
            new int[] {0,   0,   0, 87,  1,  7, 26},  // TEX_MARKER_RIGHT
            new int[] {0,  -2, -13, 73, 57,  9, 23},  // TEX_TRACK_BAR
			new int[] {1,   0,   0,  0,  0, 63, 22},  // TEX_NOTES
		};

		internal const int T_IMG = 0;
		internal const int T_X = 1;
		internal const int T_Y = 2;
		internal const int T_U = 3;
		internal const int T_V = 4;
		internal const int T_W = 5;
		internal const int T_H = 6;

		// left, right, top, bottom, collision, clamp to screen
		internal static readonly int[][] TOUCHPARAMS = {
			new int[] {10, 10, 10, 10, 1, 1},     // ID_TITLEMENU
			new int[] {120, 120, 120, 20, 1, 1},  // ID_DLGPAGE
			new int[] {31, 31, 18, 18, 1, 1},     // ID_DLGCMD
			new int[] {16, 16, 8, 8, 1, 1},       // ID_DLGSEL
			new int[] {16, 16, 8, 8, 0, 1},       // ID_DLGSEL2
			new int[] {16, 16, 8, 8, 1, 1},       // ID_DLGSEL3
			new int[] {0, 0, 0, 0, 0, 1},         // ID_KEYCLICK
			new int[] {0, 0, 0, 0, 1, 1},         // ID_KEYPRESS
			new int[] {0, 0, 0, 0, 1, 1},         // ID_KEYDOWN
			new int[] {0, 0, 0, 0, 1, 1},         // ID_KEYUP
			new int[] {40, 40, 10, 10, 1, 1},     // ID_MAINMENU
			new int[] {40, 40, 10, 10, 1, 1},     // ID_SUBMENU
			new int[] {240, 240, 10, 10, 1, 1},   // ID_LIST
			new int[] {80, -10, 3, 3, 1, 1},      // ID_SLIST
			new int[] {20, 40, 0, 0, 0, 1},       // ID_VSCROLLBAR
			new int[6],                           // ID_VSCROLLBTN
			new int[] {20, 40, 0, 0, 0, 1},       // ID_VSCROLLBAR2
			new int[] {20, 40, 0, 0, 0, 1},       // ID_VSCROLLBAR3
			new int[] {20, 3, 0, 0, 0, 1},        // ID_VSCROLLBAR4
			new int[] {0, 0, 0, 0, 0, 1},         // ID_UNMARKER
			new int[] {0, 0, 0, 0, 0, 1},         // ID_CAMERA
			new int[] {0, 0, 0, 0, 1, 1},         // ID_ARROW
			new int[6],                           // ID_TRACKBAR
			new int[] {0, 0, 0, 0, 1, 1},         // ID_PLUS
			new int[] {0, 0, 0, 0, 1, 1},         // ID_MINUS
			new int[] {0, 0, 0, 0, 1, 1},         // ID_OVER
			new int[] {0, 0, 0, 0, 1, 1},         // ID_ARROWPRESS
			new int[] {0, 0, 0, 0, 1, 1},         // ID_ARROWPRESS_L
			new int[] {0, 0, 0, 0, 1, 1},         // ID_ARROWPRESS_R
			new int[] {0, 0, 0, 0, 1, 1},         // ID_NOTES
			new int[] {0, 0, 0, 0, 1, 1},         // ID_CARD
			new int[] {0, 0, 0, 0, 1, 1},         // ID_TARGET
			new int[] {16, 16, 8, 8, 1, 1},       // ID_TAB
			new int[] {0, 0, 0, 0, 1, 1},         // ID_PLUS2
			new int[] {0, 0, 0, 0, 1, 1},         // ID_MINUS2
			new int[] {0, 0, 0, 0, 1, 1},         // ID_LOT_BUTTON
			new int[6],                           // ID_GRADATION_BOX
			new int[] {0, 0, 0, 0, 1, 0},         // ID_CARDRESET
			new int[] {0, 0, 0, 0, 1, 1},         // ID_RECOVERY
			new int[] {0, 0, 0, 0, 1, 1},         // ID_MEDALGET
			new int[] {0, 0, 0, 0, 1, 1},         // ID_ABFARA_BANNER
			new int[] {0, 0, 0, 0, 1, 1},         // ID_GUEST
			new int[] {0, 0, 0, 0, 1, 1},         // ID_CHAT
			new int[] {0, 0, 0, 0, 1, 1},         // ID_ARENALOG
			new int[] {0, 0, 0, 0, 1, 1},         // ID_HARVEST
		};

		/// <summary>
		/// Slot codes that occupy the upper 16 bits of a packed value. Set and Get mask with
		/// 0xffff0000, so only those bits choose the slot in the top form's TouchValueAccessor.
		/// VALUE_SELECT_1_2, VALUE_KEY and VALUE_SCROLL are also passed to canvas_ as key masks.
		/// </summary>
		public const int VALUE_KEY        =    0x10000;
		public const int VALUE_SELECT     =   0x20000;
		public const int VALUE_SELMENU    =   0x30000;
		public const int VALUE_SCROLL     =   0x40000;
		public const int VALUE_BUILDCATEGORY = 0x50000;
		public const int VALUE_QUALITY    =   0x60000;
		public const int VALUE_GAMESPEED  =   0x70000;
		public const int VALUE_BGM_VOLUME =   0x80000;
		public const int VALUE_SE_VOLUME  =   0x90000;
		public const int VALUE_CURRENCY   =   0xA0000;
		public const int VALUE_ORIENTATION =  0xB0000;
		public const int VALUE_SELECT2    =   0xC0000;
        public const int VALUE_PAGE = 0xE0000;
		public const int VALUE_SELECTS    =   0xF0000;
        public const int VALUE_SELECT_1_2 = 0x100000;
        public const int VALUE_CARD = 0x110000;
        public const int VALUE_VIBRATION = 0x120000;
        public const int VALUE_PLANEINFO_SUB_SELECT = 0x130000;
        public const int VALUE_PLANEINFO_SUB_SCROLL = 0x140000;
		public const int VALUE_SCROLL_SELECT = 0x150000;
		public const int VALUE_FOCUS = 0x160000;
		public const int VALUE_DUMMY = 0x170000;

		/// <summary>
		/// Bit positions: the key handlers send 1 &lt;&lt; id as the key mask. For example,
		/// KEYID_SELECT (20) gives 1048576 and KEYID_LEFT (16) gives 65536. A touch value of 0 is
		/// replaced by KEYID_SELECT before this shift.
		/// </summary>
		public const int KEYID_0 = 0;
		public const int KEYID_1 = 1;
		public const int KEYID_2 = 2;
		public const int KEYID_3 = 3;
		public const int KEYID_4 = 4;
		public const int KEYID_5 = 5;
		public const int KEYID_6 = 6;
		public const int KEYID_7 = 7;
		public const int KEYID_8 = 8;
		public const int KEYID_9 = 9;
		public const int KEYID_ASTERISK = 10;
		public const int KEYID_POUND = 11;
		public const int KEYID_LEFT = 16;
		public const int KEYID_UP = 17;
		public const int KEYID_RIGHT = 18;
		public const int KEYID_DOWN = 19;
		public const int KEYID_SELECT = 20;
		public const int KEYID_SOFT1 = 21;
		public const int KEYID_SOFT2 = 22;
		public const int KEYID_SOFT3 = 23;
		public const int KEYID_SOFT4 = 24;
		public const int KEYID_USER1 = 25;
		public const int KEYID_USER2 = 26;
		public const int KEYID_USER3 = 27;
		public const int KEYID_USER4 = 28;
		public const int KEYID_USER5 = 29;
		public const int KEYID_USER6 = 30;


		/// <summary>
		/// Set on the Graphics for the duration of Draw and swapped back afterwards.
		/// </summary>
		internal Font font_;

        /// <summary>
        /// Key (TouchComponent.GetKey) of the marked component, or -1 when nothing is marked. The
        /// list-style handlers set it on the first tap of a component passing Check(16), and send a
        /// click only when the same component is tapped again.
        /// </summary>
        internal long markComponentKey_;
        /// <summary>押されているコンポーネントのインクリメント用 </summary>
        private int markComponentFrame_;

		/// <summary>
		/// Scratch lists reused by EndTouchRegist for the top and bottom rows of ID_SLIST items.
		/// They only grow; entries past the current pass's count are left over from earlier passes
		/// and are ignored.
		/// </summary>
		private static List<TouchComponent> firstList_ = new List<TouchComponent>();
        private static List<TouchComponent> lastList_ = new List<TouchComponent>();

		/// <summary>
		/// Deferred paints queued by AddDelayPaintBuffer during _addTouch, then drawn and cleared
		/// at the end of EndTouchRegist. Each entry is {kind, x, y, w, h, scale*100}, and only kind
		/// 0 (the marker frame) is drawn.
		/// </summary>
		internal java.util.Vector<int[]> delayPaintBuffer_ = new java.util.Vector<int[]>();

		private bool		capture_;
		private string	captureFile_;
		private int			captureScale_;

		private string	toastText_;

        /// <summary>
        /// Set from flag 512 each time a scroll bar is registered, and read by later ID_SLIST
        /// registrations. A list's extra 120-pixel right margin therefore follows the most recently
        /// registered scroll bar, including one from an earlier pass.
        /// </summary>
        private bool addScrollMargin_;

		private int notesFrame_;

        public long notesEffect_;

		/// <summary>
		/// Holds the Graphics only while Draw is running; Draw's finally block resets it to null.
		/// </summary>
		private Graphics graphics_;

		/// <summary>
		/// Frame counter advanced once per EndTouchRegist. It drives the orange pulse (period 45)
		/// and the orange frame flicker (period 24) in _addTouch, and wraps to 0 instead of
		/// overflowing.
		/// </summary>
		private int loopFrame_;

  /// <summary>
  /// Private, so GetInstance is the only way in. Caches the application, canvas, effect-manager and
  /// form-manager singletons, and copies the app's scale ratio to the surface before any touch is
  /// registered.
  /// </summary>
  private GameView()
        {
  

            app_ = IApplication.GetCurrentApp();
            canvas_ = Canvas.GetInstance();
            effMan_ = TouchEffectManager.GetInstance();
            formMan_ = FormManager.GetInstance();

            IApplication app = IApplication.GetCurrentApp();
            base.SetScaleRatio(app.GetScaleRatio(false));

			font_ = new Font();

			// -1 means no marked component, the same state ClearMarker restores.
			markComponentKey_ = -1;
			markComponentFrame_ = 0;
        }

		/// <summary>
		/// Loads each FILENAMES entry from the jar into images_ at the same index. A missing entry
		/// (size -1) is left null. Any exception ends the loop silently, leaving the remaining
		/// entries null as well.
		/// </summary>
		public static void  Load(JarInflater jar)
        {
            try
            {
                images_ = new Image[FILENAMES.Length];
                for (int i = 0; i < images_.Length; i++)
                {
                    if (jar.GetSize(FILENAMES[i]) != -1)
                    {
                        images_[i] = Image.Load(jar.GetData(FILENAMES[i]), Image.Format.UNKNOWN, Image.Filter.UNKNOWN);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
  

        /// <summary>
        /// Creates the single instance on the first call and returns that same object afterwards.
        /// </summary>
        public static GameView GetInstance()
        {
            if (instance_ == null)
            {
                instance_ = new GameView();
            }
            return instance_;
        }

		
        /// <summary>
        /// Width reserved for side soft keys: 82 units scaled by the pad's ratio relative to this
        /// surface's, but only when the pad is in mode 2; otherwise 0. With pad ratio 150 and
        /// surface ratio 100 it returns (int)(123 + 0.01) = 123. The +0.01 keeps a float like
        /// 122.9999 from truncating one short.
        /// </summary>
        public int GetSideSoftWidth()
        {
            GamePad pad = GamePad.GetInstance();
            if (pad.GetMode() == 2)
            {
                return (int)(82 * pad.GetScaleRatio() / base.GetScaleRatio() + 0.01f);
            }
            return 0;
        }

		public override bool IsGameSurface()
        {
            return true;
        }

		
		public override void  BeginTouchRegist(Graphics g)
        {
            base.BeginTouchRegist(g);
        }

		
		/// <summary>
		/// Post-processes everything registered in this pass, before base.EndTouchRegist. It
		/// enlarges the first and last rows of the scroll list, adds page zones above and below the
		/// list, and widens the list when the bar cannot scroll. It adds a full-screen ID_UNMARKER
		/// when a markable component exists, then draws the queued marker frames.
		/// </summary>
		public override void  EndTouchRegist(Graphics g)
        {

            TouchComponent firstScroll = null;
            TouchComponent endScroll   = null;
            TouchComponent vScrollButton   = null;
            TouchComponent unMarker   = null;

            int length = base.GetComponentLength();
            for (int i = 0; i < length; i++)
            {
                TouchComponent c = base.GetComponent(i);
                // Remembers the last scroll bar of kind ID_VSCROLLBAR, 3 or 4 (ID_VSCROLLBAR2 is
                // not matched). Also tracks the ID_SLIST items with the smallest and largest
                // Split(value)[1].
                if (c.id == ID_VSCROLLBAR || c.id == ID_VSCROLLBAR3 || c.id == ID_VSCROLLBAR4)
                {
                    vScrollButton = c;
                }
                else if (c.id == ID_SLIST)
                {
                    int v = BitUtil.Split(c.value)[1];
                    if (firstScroll == null || BitUtil.Split(firstScroll.value)[1] > v)
                    {
                        firstScroll = c;
                    }
                    if (endScroll == null || BitUtil.Split(endScroll.value)[1] < v)
                    {
                        endScroll = c;
                    }
                }
                // The presence of any component passing Check(16) decides whether an unmarker is
                // added further down.
                if (c.Check(16))
                {
                    unMarker = c;
                }
            }

            int firstScrollCount = 0;
            int endScrollCount = 0;

            // Second pass. Items on the same y as firstScroll form the top row, and items whose
            // bottom edge matches endScroll's form the bottom row. One item can land in both lists
            // when the list has a single row.
            for (int i = 0; i < length; i++)
            {
                TouchComponent c = base.GetComponent(i);
                if (c.id == ID_SLIST)
                {
                    if (firstScroll != null && firstScroll.y == c.y)
                    {
                        if (firstScrollCount >= firstList_.Count)
                        {
                            firstList_.Add(null);
                        }
                        firstList_[firstScrollCount] = c;
                        firstScrollCount++;
                    }
                    if (endScroll != null && endScroll.y + endScroll.height == c.y + c.height)
                    {
                        if (endScrollCount >= lastList_.Count)
                        {
                            lastList_.Add(null);
                        }
                        lastList_[endScrollCount] = c;
                        endScrollCount++;
                    }
                }
            }

            // The top row grows 10 upward (y -= 10, height += 10) and the bottom row grows 10
            // downward. firstScroll and endScroll are members of these lists, so their own edges
            // move too, which shifts the page zones added below.
            for (int i = 0; i < firstScrollCount; i++)
            {
                firstList_[i].y -= 10;
                firstList_[i].height += 10;
            }

            for (int i = 0; i < endScrollCount; i++)
            {
                lastList_[i].height += 10;
            }


            // Horizontal span of both rows, used as the x and width of the page zones. The block
            // that adds the zones requires firstScroll, so at least one row item has set these
            // bounds by then.
            int minX = int.MaxValue;
            int maxX = int.MinValue;
            for (int i = 0; i < firstScrollCount; i++)
            {
                if (firstList_[i].x < minX)
                {
                    minX = firstList_[i].x;
                }
                if (firstList_[i].x + firstList_[i].width > maxX)
                {
                    maxX = firstList_[i].x + firstList_[i].width;
                }
            }
            for (int i = 0; i < endScrollCount; i++)
            {
                if (lastList_[i].x < minX)
                {
                    minX = lastList_[i].x;
                }
                if (lastList_[i].x + lastList_[i].width > maxX)
                {
                    maxX = lastList_[i].x + lastList_[i].width;
                }
            }
            // Adds the page zones only while a row item or the zone itself is being touched. Code
            // 0 covers from the screen top down to the moved top of the first row; code 1 starts
            // at the moved bottom of the last row and is 240 tall. They go through
            // base.AddTouchComponent directly, so _addTouch's margins, clamping and overlap
            // splitting do not apply.
            if (firstScroll != null && vScrollButton != null)
            {
                // A fresh copy of the bar's args feeds the zones' option, so args[2] (the target
                // slot) reaches OnTouchVScrollButton without sharing the bar's array.
                int[] originalArgs = new int[vScrollButton.option.args.Length];
                JSystem.Arraycopy(vScrollButton.option.args, 0, originalArgs, 0, originalArgs.Length);
                bool regist1 = false;
                bool regist2 = false;
                for (int i = 0; i < firstScrollCount; i++)
                {
                    if (base.CheckTouch(ID_SLIST, firstList_[i].value))
                    {
                        regist1 = true;
                    }
                }
                for (int i = 0; i < endScrollCount; i++)
                {
                    if (base.CheckTouch(ID_SLIST, lastList_[i].value))
                    {
                        regist2 = true;
                    }
                }
                TouchOption opt = TouchOption.Create(originalArgs);
                if (regist1 || base.CheckTouch(ID_VSCROLLBTN, vScrollButton.value | 0))
                {
                    base.AddTouchComponent(ID_VSCROLLBTN, minX, 0, maxX - minX, firstScroll.y, vScrollButton.value | 0, opt);
                }
                if (regist2 || base.CheckTouch(ID_VSCROLLBTN, vScrollButton.value | 1))
                {
                    base.AddTouchComponent(ID_VSCROLLBTN, minX, endScroll.y + endScroll.height, maxX - minX, 240, vScrollButton.value | 1, opt);
                }
            }

            // When maximum <= largeChange everything fits. The bar then gets flag 2, its hit rect
            // moves 20 right, and every list item becomes 20 wider. Example: maximum 6 with
            // largeChange 8 takes this path.
            if (vScrollButton != null)
            {
                int maximum = vScrollButton.option.args[0];
                int large = vScrollButton.option.args[1];
                if (maximum <= large)
                {
                    vScrollButton.option.flag |= 2;
                    vScrollButton.x += 20;
                    for (int i = 0; i < length; i++)
                    {
                        TouchComponent c = base.GetComponent(i);
                        if (c.id == ID_SLIST)
                        {
                            c.width += 20;
                        }
                    }
                }
            }

            // Full-screen catcher registered after all other components with option Create(1).
            // OnTouchUnMarker uses it to clear the marker when a touch keeps nothing marked.
            if (unMarker != null)
            {
                base.AddTouchComponent(ID_UNMARKER, 0, 0, GetGameWidth(), GetGameHeight(), 0, TouchOption.Create(1));
            }

            // Saves origin and scale so the marker frames can be drawn in surface coordinates and
            // the caller's Graphics state is restored at the end.
            int originX = g.GetOriginX();
            int originY = g.GetOriginY();
            float sc = g.GetScale();

            g.SetOrigin(
                        (float)((int)(base.GetX() * 100 / app_.GetScaleRatio(false) + 0.01f)),
                        (float)((int)(base.GetY() * 100 / app_.GetScaleRatio(false) + 0.01f))
                        );
            g.Scale(base.GetScaleRatio() + 1);


            // Each entry first sets the scale stored with it, so a frame queued under a scaled
            // Graphics is replayed at that same scale.
            for (int i = 0; i < delayPaintBuffer_.Size(); i++)
            {
                int[] paint = delayPaintBuffer_.ElementAt(i);
                g.Scale(paint[paint.Length - 1] / 100f);
                // Kind 0 is the blinking marker frame. Boxes larger than 30x30 are inset by 4 px
                // horizontally and 3 px vertically on each side, and blink more slowly (3 frames
                // per phase instead of 2).
                if (paint[0] == 0)
                {
                    int c = 6;
                    int spd = 2;
                    int ex = 2;
                    int ey = 3;
                    int x = paint[1];
                    int y = paint[2];
                    int w = paint[3];
                    int h = paint[4];
                    if (paint[3] > 30 && paint[4] > 30)
                    {
                        ex = 2;
                        ey = 3;
                        x += 4;
                        y += 3;
                        w -= 8;
                        h -= 6;
                        spd = 3;
                    }

                    // Six phases: inc = frame / spd % 6 selects alpha 255, 224, 192, 160, 128 or
                    // 96. Example: markComponentFrame_ 7 with spd 2 gives inc 3 and alpha 160.
                    int inc = markComponentFrame_ / spd % c;
                    int alpha;
                    if (inc == 0)
                    {
                        alpha = 255;
                    }
                    else if (inc == 1)
                    {
                        alpha = 224;
                    }
                    else if (inc == 2)
                    {
                        alpha = 192;
                    }
                    else if (inc == 3)
                    {
                        alpha = 160;
                    }
                    else if (inc == 4)
                    {
                        alpha = 128;
                    }
                    else
                    {
                        alpha = 96;
                    }
                    // The frame is drawn 2 px inside the box horizontally and 3 px outside it
                    // vertically. Its 5-px end caps sit just outside px and px + pw.
                    int px = x + ex;
                    int py = y - ey;
                    int pw = w - ex * 2;
                    int ph = h + ey * 2;
                    g.SetRenderMode(1, alpha, 255 - alpha);
                    DrawScaledImage(g, px - 5, py, 5, ph, TEX_MARKER_LEFT);
                    DrawScaledImage(g, px, py, pw, ph, TEX_MARKER_CENTER);
                    DrawScaledImage(g, px + pw, py, 5, ph, TEX_MARKER_RIGHT);
                    // After the first phase, a second frame is drawn grown by inc px in every
                    // direction, while the alpha drops phase by phase.
                    if (inc > 0)
                    {
                        DrawScaledImage(g, px - 5 - inc, py - inc, 5, ph + inc * 2, TEX_MARKER_LEFT);
                        DrawScaledImage(g, px - inc, py - inc, pw + inc * 2, ph + inc * 2, TEX_MARKER_CENTER);
                        DrawScaledImage(g, px + pw + inc, py - inc, 5, ph + inc * 2, TEX_MARKER_RIGHT);
                    }
                    g.SetRenderMode(0, 255, 0);
                    // Advances once per drawn marker entry and wraps to 0 instead of overflowing.
                    markComponentFrame_ = (markComponentFrame_ + 1) % int.MaxValue;
                }
            }
            // The buffer is emptied every pass, so _addTouch must requeue a marker in each pass
            // where it should stay visible.
            delayPaintBuffer_.RemoveAllElements();
            loopFrame_ = (loopFrame_ + 1) % int.MaxValue;

            g.Scale(sc);
            g.SetOrigin(originX, originY);

            base.EndTouchRegist(g);
        }


        public override void  DoEnd()
        {
            base.DoEnd();
        }


        /// <summary>
        /// The id-only overloads register the whole game area with no Graphics, so nothing is drawn
        /// and no origin is applied.
        /// </summary>
        public static TouchComponent AddTouch(int id)
        {
            return instance_._addTouch(null, id, 0, 0, instance_.GetGameWidth(), instance_.GetGameHeight(), 0, null);
        }

		
        public static TouchComponent AddTouch(int id, int value)
        {
            return instance_._addTouch(null, id, 0, 0, instance_.GetGameWidth(), instance_.GetGameHeight(), value, null);
        }

		
        public static TouchComponent AddTouch(int id, TouchOption opt)
        {
            return instance_._addTouch(null, id, 0, 0, instance_.GetGameWidth(), instance_.GetGameHeight(), 0, opt);
        }

		
        public static TouchComponent AddTouch(int id, int value, TouchOption opt)
        {
            return instance_._addTouch(null, id, 0, 0, instance_.GetGameWidth(), instance_.GetGameHeight(), value, opt);
        }

		
        /// <summary>
        /// The rect overloads pass the Graphics, so _addTouch can draw the control for the id and
        /// offset the rect by the current origin.
        /// </summary>
        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h)
        {
            return instance_._addTouch(g, id, x, y, w, h, 0, null);
        }

		
        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h, int value)
        {
            return instance_._addTouch(g, id, x, y, w, h, value, null);
        }

		
        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption opt)
        {
            return instance_._addTouch(g, id, x, y, w, h, value, opt);
        }

		
        public static TouchComponent AddTouch(Graphics g, int id, Image img, int x, int y, int u, int v, int w, int h)
        {
            return AddTouch(g, id, img, x, y, u, v, w, h, 0);
        }


        public static TouchComponent AddTouch(Graphics g, int id, Image img, int x, int y, int u, int v, int w, int h, int value)
        {
            return AddTouch(g, id, img, x, y, u, v, w, h, value, (TouchOption)null);
        }

		
        /// <summary>
        /// Draws the image first, then registers the same unmodified rect. The paint point is the
        /// origin-adjusted x, y that handlers use as the start of effects. Returns null when
        /// registration is off or the option has flag 64, but the image has already been drawn by
        /// then.
        /// </summary>
        public static TouchComponent AddTouch(Graphics g, int id, Image img, int x, int y, int u, int v, int w, int h, int value, TouchOption opt)
        {
            int tmpx = x;
            int tmpy = y;
            int tmpw = w;
            int tmph = h;

            g.DrawImage(img, x, y, u, v, w, h);
            TouchComponent ret = instance_._addTouch(g, id, tmpx, tmpy, tmpw, tmph, value, opt);
            if (ret == null)
            {
                return null;
            }
            if (g == null)
            {
                ret.SetPaint(x, y);
            }
            else
            {
                ret.SetPaint(g.GetOriginX() + x, g.GetOriginY() + y);
            }
            return ret;
        }

		
        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame)
        {
            return AddTouch(g, id, x, y, seb, frame, 0, (TouchOption)null);
        }

		
        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value)
        {
            return AddTouch(g, id, x, y, seb, frame, value, (TouchOption)null);
        }

		

        /// <summary>
        /// The hit rect defaults to the sprite frame's bounding box offset by x, y. For arrow and
        /// page ids, when a Graphics is given, an arrow texture is drawn instead and the hit rect
        /// is taken from that texture, centred on the bounding box.
        /// </summary>
        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value, TouchOption opt)
        {
            short[] boundingRect = seb.GetBoundingRect(frame);
            int tx = x + boundingRect[0];
            int ty = y + boundingRect[1];
            int tw = boundingRect[2];
            int th = boundingRect[3];
            if (g != null)
            {
                switch (id)
                {
                    case GameView.ID_ARROWPRESS:
					case GameView.ID_ARROWPRESS_L:
					case GameView.ID_ARROWPRESS_R:
                    case GameView.ID_DLGPAGE:
                    case GameView.ID_ARROW:
						int dispimage = -1;

                        // Frames 0 and 3 count as left-pointing (arrowId 3, textures 0 or 2) and
                        // all other frames as right-pointing (arrowId 1, textures 1 or 3). The _L
                        // and _R ids force arrowId only; the drawn texture still follows the
                        // frame.
                        int arrowId = (frame == 0 || frame == 3) ? 3 : 1;
                        if (id == GameView.ID_ARROWPRESS_L)
                            arrowId = 3;
                        else if (id == GameView.ID_ARROWPRESS_R)
                            arrowId = 1;

						// A touched arrow switches to its larger _L texture.
						if (instance_.CheckTouch(id, value))
						{
							dispimage = (frame == 0 || frame == 3) ? 2 : 3;
						}
						else
						{
							dispimage = (frame == 0 || frame == 3) ? 0 : 1;
						}

						// Shifts x, y so the texture's centre lands on the bounding box's centre.
						// GetImageRect returns a shared array, so its values must be read before
						// the next call. Example: TEX_LEFT_ARW gives (-3.75, -6, 11.25, 15).
						float[] imgrect = GetImageRect(dispimage);
                        x += (int)(boundingRect[0] + boundingRect[2] / 2 - (imgrect[0] + imgrect[2] / 2.0f));
                        y += (int)(boundingRect[1] + boundingRect[3] / 2 - (imgrect[1] + imgrect[3] / 2.0f));
						tx = (int) (x + imgrect[0]);
						ty = (int) (y + imgrect[1]);
						tw = (int) imgrect[2];
						th = (int) imgrect[3];
                        // Arrow hit areas grow 40 wider and 20 taller, biased outward. A left
                        // arrow gains 30 px on its left and 10 on its right, a right arrow 10 on
                        // its left and 30 on its right, and either gains 10 above and below.
                        if (id == GameView.ID_ARROW || id == GameView.ID_ARROWPRESS ||
                            id == GameView.ID_ARROWPRESS_L || id == GameView.ID_ARROWPRESS_R)
                        {
                            if (arrowId == 3)
                            {
                                tx -= 30;
                                ty -= 10;
                                tw += 40;
                                th += 20;
                            }
                            else if (arrowId == 1)
                            {
                                tx -= 10;
                                ty -= 10;
                                tw += 40;
                                th += 20;
                            }
                        }
						instance_.DrawImage(g, x, y, dispimage);
                        break;
                }
            }
            // SetPaint records the drawn position and frame; the handlers start effects from
            // paintX, paintY and choose textures from paintFrame.
            TouchComponent c = instance_._addTouch(g, id, tx, ty, tw, th, value, opt);
            if (c == null)
            {
                return null;
            }
            if (g == null)
            {
                c.SetPaint(x, y, frame);
            }
            else
            {
                c.SetPaint(g.GetOriginX() + x, g.GetOriginY() + y, frame);
            }
            return c;
        }

		
        /// <summary>
        /// Shared registration path. It draws the control for the id and reshapes the rect, honours
        /// flag 64, and adds the origin to reach surface coordinates. It then paints option
        /// decorations, widens the rect by margins, applies per-id rules, clamps to the screen and
        /// rescales when the Graphics scale differs from the surface ratio. Finally it registers
        /// the component and splits overlaps with colliding components. Returns null when
        /// registration is off or flag 64 is set.
        /// </summary>
        internal TouchComponent _addTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption opt)
        {
            if (!base.registTouch)
            {
                return null;
            }
            // Command buttons always receive flags 1024 and 2048; flag 2048 turns on the white
            // gloss drawn further down while the button is touched.
            if (id == ID_DLGCMD)
            {
                if (opt == null)
                    opt = TouchOption.Create();
                opt.Flag(opt.flag | 1024 | 2048);
            }
            if (g != null)
            {
				// Plus and minus icons are drawn at the vertical centre, 15 px (the value of
				// ID_VSCROLLBTN) in from the right edge for minus and from the left edge for plus.
				// Each switches to its large texture while touched.
				if (id == ID_MINUS)
				{
					if (base.CheckTouch(id, value))
					{
                        DrawImage(g, x + w - ID_VSCROLLBTN, y + h / 2, TEX_MINUS_L);
					}
					else
					{
						DrawImage(g, x + w - ID_VSCROLLBTN, y + h / 2, TEX_MINUS);
					}
				}
				else if (id == ID_PLUS)
				{
					if (base.CheckTouch(id, value))
					{
						DrawImage(g, x + ID_VSCROLLBTN, y + h / 2, TEX_PLUS_L);
					}
					else
					{
						DrawImage(g, x + ID_VSCROLLBTN, y + h / 2, TEX_PLUS);
					}
				}
				else if (id == ID_MINUS2)
				{
					// The MINUS2 and PLUS2 variants centre the icon in the rect, and switch
					// textures on CheckFirstTouch instead of CheckTouch.
					if (base.CheckFirstTouch(id, value))
					{
						DrawImage(g, x + w / 2, y + h / 2, TEX_MINUS_L);
					}
					else
					{
						DrawImage(g, x + w / 2, y + h / 2, TEX_MINUS);
					}
				}
				else if (id == ID_PLUS2)
				{
					if (base.CheckFirstTouch(id, value))
					{
						DrawImage(g, x + w / 2, y + h / 2, TEX_PLUS_L);
					}
					else
					{
						DrawImage(g, x + w / 2, y + h / 2, TEX_PLUS);
					}
				}
                else if (id == ID_TRACKBAR)
				{
					// Draws a 4-px groove and places the knob at step Get(value) of dragCell[4] -
					// 1 equal steps. The hit rect then shrinks to 32 px (the value of ID_TAB)
					// starting 15 px left of the knob. Example: w 102 and dragCell[4] 11 give step
					// 10, so value 3 puts the knob at x + 30 and the hit rect at x + 15.
					// dragCell[4] must be at least 2.
					int cY = y + (h - 4) / 2;
					g.SetColor(30, 30, 30);
					g.FillRect(x + 1, cY, w - 2, 4);
					g.FillRect(x, cY + 1, w, 2);

					int step = (w - 2) / (opt.dragCell[4] - 1);
					DrawImage(g, x + Get(value) * step, cY + 2, TEX_TRACK_BAR);
					x = x + Get(value) * step - ID_VSCROLLBTN;
					w = ID_TAB;

				}
				else if (id == ID_VSCROLLBAR || id == ID_VSCROLLBAR2 || id == ID_VSCROLLBAR3 || id == ID_VSCROLLBAR4)
				{
					// args[0] is maximum and args[1] is largeChange. When maximum <= largeChange
					// nothing can scroll, so drag is forced off.
					int maximum = opt.args[0];
					int largeChange = opt.args[1];

					bool drag = base.CheckFirstTouch(id, value);

					int[] res = null;
					if (maximum <= largeChange)
					{
						drag = false;
					}
					if (drag)
					{
						// Starting a drag clears any marked component.
						ClearMarker();
					}
					addScrollMargin_ = (opt != null && (opt.flag & 512) != 0);
					// Only bars 1, 2 and 4 are drawn here, with style 0 for ID_VSCROLLBAR and 1
					// for the others. For ID_VSCROLLBAR3, res stays null and the rect continues
					// unchanged.
					if (id == ID_VSCROLLBAR || id == ID_VSCROLLBAR2 || id == ID_VSCROLLBAR4)
					{
						res = DrawVerticalScroll(g, x, y, w, h, Get(value), maximum - 1, largeChange, drag, id == ID_VSCROLLBAR ? 0 : 1);
					}

					if (res != null)
					{
						// While a scrollable bar is being dragged, flags 4 and 32 are added; flag
						// 32 skips the screen clamp further down.
						if (drag && maximum - largeChange > 0)
						{
                            opt.flag |= 36;
                            if (id == ID_VSCROLLBAR3)
							{
								int rx = x;
								int ry = y;
								int rw = w;
                                int rh = h;
								int orx = 0;
								int ory = 0;
								if (g != null)
								{
									orx = g.GetOriginX();
									ory = g.GetOriginY();
									rx += orx;
									ry += ory;
								}

								if (g != null && g.GetScale() != base.GetScaleRatio())
								{
									double sc = (double) g.GetScale() / (double) base.GetScaleRatio();
									rx = orx + (int)((rx - orx) * sc);
									ry = ory + (int)((ry - ory) * sc);
									rw = (int)(rw * sc);
									rh = (int)(rh * sc);
									rx += (int)(g.GetRenderRect()[0] * 100f / base.GetScaleRatio() + 0.01f);
									ry += (int)(g.GetRenderRect()[1] * 100f / base.GetScaleRatio() + 0.01f);
								}

                                opt.dragCell = new int[] { rx, ry, rw, rh, 0, maximum, Get(value), largeChange };
							}
							else
							{
								int rx = x;
								int ry = y;
								if (g != null)
								{
									rx += g.GetOriginX();
									ry += g.GetOriginY();
								}

								// With largeChange 1 the whole track rect is stored as a drag
								// cell. Otherwise dragGridH is pixels per step: track height minus
								// thumb height, divided by the scrollable count. Example: h 200,
								// thumb 40, maximum 20 and largeChange 4 give 160 / 16 = 10. A
								// result of 0 or less becomes 1.
								if (largeChange == 1)
								{
									opt.dragCell = new int[] {rx, ry, w, h, 0, maximum};
								}
								else
								{
									opt.dragGridH = (float) (h - res[1]) / (float) (maximum - largeChange);
									if (opt.dragGridH <= 0)
									{
										opt.dragGridH = 1;
									}
								}
							}
							// During a drag the hit rect becomes a tall band around the bar (125
							// wide, from y -1000, 2000 tall), so touches far above or below the
							// bar still land on it.
							x -= 30;
							y = -1000;
							w = 125;
							h = 2000;
						}
						else
						{
							// When not dragging, only the thumb is touchable: a 5-px-wide strip at
							// the thumb's y and height returned by DrawVerticalScroll.
							y = res[0];
							w = 5;
							h = res[1];
						}
					}
				}


            }

            // フラグが立っていたら無視する
            if (opt != null && (opt.flag & 64) != 0)
            {
                return null;
            }

            // A negative value is reported only when Config.PRINT is set, and the app is then
            // terminated. Without that setting, negative values are registered like any other.
            if (value < 0 && Config.PRINT)
            {
                Dialog dlg = new Dialog(1, "GameTouch._addTouch");
                dlg.SetText(Language.LT("", (long) value));
                dlg.Show();
                app_.Terminate();
                return null;
            }

            // From here coordinates are absolute. The origin is folded into x, y and zeroed on g,
            // and the finally block restores it on every exit from the try.
            int originX = 0;
            int originY = 0;
            if (g != null)
            {
                originX = g.GetOriginX();
                originY = g.GetOriginY();
                x += originX;
                y += originY;
                g.SetOrigin(0, 0);
            }
            // The paint point is the origin-adjusted position, taken before margins, clamping and
            // rescaling.
            int paintX = x;
            int paintY = y;
            try
            {
                # region グローバルオプション

                if (g != null && opt != null)
                {

                    // タッチ時に表示する「点滅する枠」
                    if ((opt.flag & 16) != 0 && CheckMarker(id, value) && !IsTouch())
                    {
                        // Queued instead of drawn now, so EndTouchRegist paints it later in the
                        // pass. It is skipped while IsTouch() is true.
                        AddDelayPaintBuffer(g, new int[] { 0, x + g.GetOriginX(), y + g.GetOriginY(), w, h });
                    }

                    int color = g.GetColor();

                    int colorOrange = Graphics.GetColorOfRGB(239, 154, 22);

                    // Flag 256 pulses an orange fill when value is 0 or the slot's stored value
                    // differs from the low 16 bits of value. Alpha is 96 * sin(loopFrame_ % 45 * 4
                    // degrees), rising from 0 to about 96 and back over 45 frames; frame 22 gives
                    // sin 88°, so alpha 95. The fill covers opt.args shifted by the origin when
                    // present, otherwise the rect.
                    if ((opt.flag & 256) != 0)
                    {
                        if ((value == 0 || Get(value) != (value & 0xffff)))
                        {
                            g.SetColor(colorOrange);
                            int alpha = (int) (96 * JMath.Sin(JMath.ToRadians(loopFrame_ % 45 * 4)));
                            g.SetRenderMode(1, alpha, 255 - alpha);
                            if (opt.args != null)
                            {
                                g.FillRect(opt.args[0] + originX, opt.args[1] + originY, opt.args[2], opt.args[3]);
                            }
                            else
                            {
                                g.FillRect(x, y, w, h);
                            }
                            g.SetRenderMode();
                        }
                    }

                    // タッチ時に表示する「オレンジの枠」
                    if ((opt.flag & 128) != 0)
                    {
                        // Orange outline that moves 1 px inward for 12 frames out of every 24.
                        g.SetColor(colorOrange);
                        int fx = loopFrame_ / 12 % 2;
                        int fx0 = x + fx;
                        int fy0 = y + fx;
                        int fx1 = w - fx * 2;
                        int fy1 = h - fx * 2;
                        g.DrawRect(fx0, fy0, fx1, fy1);
                    }

                    // ボタンのグロス
                    if ((opt.flag & 2048) != 0)
                    {
                        // White overlay at alpha 64 while the component is touched; PushRenderMode
                        // and PopRenderMode restore the previous render mode.
                        if (base.CheckTouch(id, value))
                        {
                            g.SetColor(255, 255, 255);
                            g.PushRenderMode(1, 64, 255);
                            if (opt != null && opt.args != null)
                            {
                                g.FillRect(opt.args[0] + originX, opt.args[1] + originY, opt.args[2], opt.args[3]);
                            }
                            else
                            {
                                g.FillRect(x, y, w, h);
                            }
                            g.PopRenderMode();
                        }
                    }
                    // Restores the colour that was saved before the decorations.
                    g.SetColor(color);
                }
                # endregion

                if (!base.registTouch)
                {
                    return null;
                }

                // Margins come from the id's TOUCHPARAMS row, or from opt.margin when given.
                // Example with ID_DLGCMD {31, 31, 18, 18} and a 60x20 rect at 100, 50: tx1 69, tx2
                // 191, ty1 32, ty2 88.
                int[] touchFree = TOUCHPARAMS[id];
                if (opt != null && opt.margin != null)
                {
                    touchFree = opt.margin;
                }
                int tx1 = x - touchFree[TPARAM_LEFT];
                int tx2 = x + w + touchFree[TPARAM_RIGHT];
                int ty1 = y - touchFree[TPARAM_TOP];
                int ty2 = y + h + touchFree[TPARAM_BOTTOM];

                switch (id)
                {
                    case GameView.ID_MAINMENU:
                        // When the current form is not the top form, the main menu drops its right
                        // margin (tx2 goes back to x + w).
                        if (formMan_.GetCurrentForm() != formMan_.GetTopForm())
                        {
                            tx2 = x + w;
                        }
                        break;
                    case GameView.ID_SUBMENU:
                        // When a main-menu component is already registered, submenu items drop
                        // their left margin.
                        if (GetComponentId(GameView.ID_MAINMENU) != null)
                        {
                            tx1 = x;
                        }
                        break;
                    case GameView.ID_VSCROLLBTN:
                        // A page zone is cut back against each command or selection button
                        // registered earlier that it overlaps. The upper zone (code 0) then starts
                        // below that button, and the lower zone (code 1) ends above it.
                        int cnt = GetComponentLength();
                        for (int i = 0; i < cnt; i++)
                        {
                            TouchComponent c = GetComponent(i);
                            if (c.id != ID_DLGCMD && c.id != ID_DLGSEL)
                            {
                                continue;
                            }
                            int code = value & 0xffff;
                            if (code == 0 && CheckHitRect(tx1, ty1, tx2 - tx1, ty2 - ty1, c.x, c.y, c.width, c.height))
                            {
                                ty1 = c.y + c.height;
                            }
                            if (code == 1 && CheckHitRect(tx1, ty1, tx2 - tx1, ty2 - ty1, c.x, c.y, c.width, c.height))
                            {
                                ty2 = c.y;
                            }
                        }

                        break;
                    case GameView.ID_VSCROLLBAR:
                    case GameView.ID_VSCROLLBAR2:
                    case GameView.ID_VSCROLLBAR3:
                    case GameView.ID_VSCROLLBAR4:
                        // A grabbed bar gets flag 8. An idle bar is made 20 px easier to hit above
                        // and below.
                        if (base.CheckFirstTouch(id, value))
                        {
                            if (opt == null)
                            {
                                opt = new TouchOption();
                            }
                            opt.flag |= 8;
                        }
                        else
                        {
                            ty1 -= 20;
                            ty2 += 20;
                        }
                        break;
                    case GameView.ID_TRACKBAR:
                        // A grabbed track bar takes the whole game area, so a drag keeps hitting
                        // it anywhere on screen.
                        if (base.CheckFirstTouch(id, value))
                        {
                            opt.flag |= 8;
                            tx1 = 0;
                            ty1 = 0;
                            tx2 = GetGameWidth();
                            ty2 = GetGameHeight();
                        }
                        break;
                    case GameView.ID_SLIST:
                        // Extra 120 px on the right when the latest registered scroll bar had flag
                        // 512.
                        if (addScrollMargin_)
                        {
                            tx2 += 120;
                        }
                        break;
                }

                // Clamps to the visible area in unscaled units unless flag 32 is set.
                // TPARAM_SCREEN is always read from TOUCHPARAMS, even when opt.margin replaced the
                // margins. Example: surface width 1080 at scale 150 gives sw = 720.
                if (TOUCHPARAMS[id][TPARAM_SCREEN] == 1)
                {
                    if (opt == null || (opt.flag & 32) == 0)
                    {
                        float scale = 0;
                        if (g != null)
                        {
                            scale = g.GetScale();
                        }
                        else
                        {
                            scale = base.GetScaleRatio();
                        }
                        int sw = (int) (base.GetWidth() * 100 / scale + 0.01f);
                        int sh = (int) (base.GetHeight() * 100 / scale + 0.01f);
                        if (tx1 < 0)
                        {
                            tx1 = 0;
                        }
                        if (ty1 < 0)
                        {
                            ty1 = 0;
                        }
                        if (tx2 > sw)
                        {
                            tx2 = sw;
                        }
                        if (ty2 > sh)
                        {
                            ty2 = sh;
                        }
                    }
                }

                x = tx1;
                y = ty1;
                w = tx2 - tx1;
                h = ty2 - ty1;
                // When drawing at a scale other than the surface ratio, both the origin and the
                // offsets from it are multiplied by gScale / ratio. Example: origin 100, offset
                // 20, g scale 200, ratio 100 give tmpOriginX 200 and x = 200 + 20 * 2 = 240.
                if (g != null && g.GetScale() != base.GetScaleRatio())
                {
                    int tmpOriginX = (int) (originX * 100 / (base.GetScaleRatio() * 100f / g.GetScale()));
                    int tmpOriginY = (int) (originY * 100 / (base.GetScaleRatio() * 100f / g.GetScale()));
                    x += tmpOriginX - originX;
                    y += tmpOriginY - originY;

                    double sc = (double) g.GetScale() / (double) base.GetScaleRatio();
                    x = tmpOriginX + (int) ((x - tmpOriginX) * sc);
                    y = tmpOriginY + (int) ((y - tmpOriginY) * sc);
                    w = (int) (w * sc);
                    h = (int) (h * sc);
                }
                TouchComponent c2 = base.AddTouchComponent(id, x, y, w, h, value, opt);

                c2.SetPaint(paintX, paintY);

                // Collision mask: the component's own id bit when TOUCHPARAMS enables it, plus the
                // option's bits. The (uint) cast limits the option bits to ids 0 to 31, with no
                // sign extension into the upper half.
                long collision = 0;

                if (TOUCHPARAMS[id][TPARAM_COLLISION] == 1)
                {
                    collision |= (1L << id);
                }
                if (opt != null)
                {
                    collision |= (uint)opt.collisionBits;
                }
                int componentLen = base.GetComponentLength();
                for (int i = 0; i < componentLen; i++)
                {
                    TouchComponent c3 = base.GetComponent(i);
                    if (c3 == c2)
                    {
                        continue;
                    }
                    long prm = 0;
                    if (TOUCHPARAMS[c3.id][TPARAM_COLLISION] == 1)
                    {
                        prm |= (1L << c3.id);
                    }
                    if (c3.option != null)
                    {
                        prm |= (uint)c3.option.collisionBits;
                    }
                    // A pair is split only if either mask names the other's id, both have the same
                    // priority, and the rects touch or overlap.
                    if ((((prm & (1L << c2.id)) == 0) && ((collision & (1L << c3.id)) == 0)))
                    {
                        continue;
                    }
                    if (c2.GetPriority() !=
                                c3.GetPriority())
                    {
                        continue;
                    }
                    if (!CheckHitRect(c2.x, c2.y, c2.width, c2.height, c3.x, c3.y, c3.width, c3.height))
                    {
                        continue;
                    }
                    // quantity1 and quantity2 are the horizontal and vertical overlaps, measured
                    // from the later rect's start to the earlier rect's far edge. The split runs
                    // along the axis with the smaller overlap. It is forced vertical when both
                    // share x and width, and horizontal when both share y and height; the second
                    // check wins if both hold.
                    int quantity1 = c2.width - (int)(c3.x - c2.x);
                    if (c3.x < c2.x)
                    {
                        quantity1 = c3.width - (int)(c2.x - c3.x);
                    }
                    int quantity2 = c2.height - (int)(c3.y - c2.y);
                    if (c3.y < c2.y)
                    {
                        quantity2 = c3.height - (int)(c2.y - c3.y);
                    }
                    bool dirW = quantity1 < quantity2;
                    if (c2.x == c3.x && c2.width == c3.width)
                    {
                        dirW = false;
                    }
                    if (c2.y == c3.y && c2.height == c3.height)
                    {
                        dirW = true;
                    }
                    // The left or upper rect loses half the overlap, and the other moves past it
                    // by the remainder. Example: x 0 w 100 and x 80 w 100 overlap by 20; the first
                    // shrinks to w 90 and the second becomes x 90 w 90.
                    TouchComponent c42 = c2;
                    TouchComponent c44 = c3;
                    if (dirW)
                    {
                        if (c44.x < c42.x)
                        {
                            c42 = c3;
                            c44 = c2;
                        }
                        c42.width -= quantity1 / 2;
                        quantity1 -= quantity1 / 2;
                        c44.x += quantity1;
                        c44.width -= quantity1;
                    }
                    else
                    {
                        if (c44.y < c42.y)
                        {
                            c42 = c3;
                            c44 = c2;
                        }
                        c42.height -= quantity2 / 2;
                        quantity2 -= quantity2 / 2;
                        c44.y += quantity2;
                        c44.height -= quantity2;
                    }
                }
                return c2;

            }
            finally
            {
                if (g != null)
                {
                    g.SetOrigin(originX, originY);
                }
            }
        }


        /// <summary>
        /// True when key is the marked component's key; false while no instance exists.
        /// </summary>
        public static bool CheckMarker(long key)
        {
            if (instance_ == null)
            {
                return false;
            }
            return instance_.markComponentKey_ == key;
        }


        /// <summary>
        /// Same test with the key computed by TouchComponent.GetKey(id, value), so it can run
        /// before the component is registered.
        /// </summary>
        public static bool CheckMarker(int id, int value)
        {
            if (instance_ == null)
            {
                return false;
            }
            return instance_.markComponentKey_ == TouchComponent.GetKey(id, value);
        }


        /// <summary>
        /// Unmarks and resets the blink counter, so the next marker starts at phase 0 with alpha
        /// 255.
        /// </summary>
        public static void ClearMarker()
        {
            if (instance_ == null)
            {
                return;
            }
            instance_.markComponentKey_ = -1;
            instance_.markComponentFrame_ = 0;
        }

		
        /// <summary>
        /// Any key press reported to the surface clears the marker.
        /// </summary>
        public override void  OnKeyDown(int key)
        {
            ClearMarker();
        }


        /// <summary>
        /// Splits a packed value: the upper 16 bits pick the slot and Split(value)[1] is written to
        /// the top form's accessor. For example, VALUE_SELMENU | 7 targets slot 0x30000.
        /// </summary>
        internal void Set(int value, TouchComponent c)
        {
            Set(GetTouchValueAccessor(), (int)(value & 0xffff0000), (int)BitUtil.Split(value)[1], c);
        }


        internal void Set(TouchValueAccessor va, int value, TouchComponent c)
        {
            Set(va, (int)(value & 0xffff0000), (int)BitUtil.Split(value)[1], c);
        }


        internal void Set(int type, int value, TouchComponent c)
        {
            Set(GetTouchValueAccessor(), type, value, c);
        }


        /// <summary>
        /// Writes value into the slot named by the upper bits of type; a type with no upper bits
        /// writes nothing. The component's extendValues still apply, each entry being its own
        /// packed slot and value, so one touch can update several slots.
        /// </summary>
        internal void Set(TouchValueAccessor va, int type, int value, TouchComponent c)
        {

            type = (int)(type & 0xffff0000);
            if (type != 0)
            {

                va.SetTouchValue(type, value);

            }

            if (c != null && c.option != null && c.option.extendValues != null)
            {
                int[] types = c.option.extendValues;
                for (int i = 0; i < types.Length; i++)
                {
                    va.SetTouchValue((int)(types[i] & 0xffff0000),
                            (int)BitUtil.Split(types[i])[1]);
                }
            }
        }


        internal int Get(int type)
        {
            return Get(GetTouchValueAccessor(), type);
        }


        /// <summary>
        /// Reads the slot named by the upper 16 bits of type, passing 0 as the default to
        /// GetTouchValue.
        /// </summary>
        internal int Get(TouchValueAccessor va, int type)
        {
            type = (int)(type & 0xffff0000);
            return va.GetTouchValue(type, 0);
        }


        /// <summary>
        /// Inclusive overlap test: rects that only share an edge count as hitting. Example: x
        /// ranges 0..100 and 100..200 hit, and in _addTouch that gives a zero overlap, so neither
        /// rect changes.
        /// </summary>
        internal bool CheckHitRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
        {
            return x1 <= x2 + w2
                           && y1 <= y2 + h2
                           && x1 + w1 >= x2
                           && (y1 + h1) >= y2;
        }


        /// <summary>
        /// Builds a packed value from a slot code given either as its high half (3) or as the full
        /// VALUE_* constant (0x30000). Anything outside short range is shifted down 16 bits first,
        /// so both forms produce high 3.
        /// </summary>
        internal int Join(int type, int v)
        {
            short high = (short)type;
            if (type < short.MinValue || short.MaxValue < type)
            {
                high = (short)(type >> 16);
            }
            return BitUtil.Join(high, (short)v);
        }


        /// <summary>
        /// Values are stored on whichever form is on top of the form stack.
        /// </summary>
        internal TouchValueAccessor GetTouchValueAccessor()
        {
            return formMan_.GetTopForm();
        }

        /// <summary>
        /// A MyFormBase top form sees the event first, and if its OnTouchEvent returns false the
        /// default handling is skipped. Ids without a case here, such as ID_NOTES, ID_CARD,
        /// ID_TARGET and ID_ARENALOG, get no default handling.
        /// </summary>
        protected override void OnTouchEvent(TouchEvent e)
        {
            TouchComponent c = e.component;

            if (formMan_.GetTopForm() is MyFormBase)
            {
                MyFormBase topForm = (MyFormBase)formMan_.GetTopForm();
                if (!topForm.OnTouchEvent(e))
                {
                    return;
                }
            }

            switch (c.id)
            {
                case ID_TITLEMENU:
                    OnTouchTitleMenu(e.type, c.value, e);
                    break;
                case ID_DLGPAGE:
                case ID_ARROW:
                    OnTouchDlgPage(e.type, c.value, e);
                    break;
                case ID_DLGCMD:
                    OnTouchDlgCmd(e.type, c.value, e);
                    break;
                case ID_DLGSEL:
                case ID_DLGSEL2:
                case ID_DLGSEL3:
                    OnTouchDlgSel(e.type, c.value, e);
                    break;
                case ID_KEYCLICK:
                    OnTouchKeyClick(e.type, c.value, e);
                    break;
                case ID_KEYPRESS:
                    OnTouchKeyPress(e.type, c.value, e);
                    break;
                case ID_ARROWPRESS:
                case ID_ARROWPRESS_L:
                case ID_ARROWPRESS_R:
                    OnTouchArrowPress(e.type, c.value, e);
                    break;
                case ID_KEYDOWN:
                    OnTouchKeyDown(e.type, c.value, e);
                    break;
                case ID_KEYUP:
                    OnTouchKeyUp(e.type, c.value, e);
                    break;
                case ID_MAINMENU:
                    OnTouchMainMenu(e.type, c.value, e);
                    break;
                case ID_SUBMENU:
                    OnTouchSubMenu(e.type, c.value, e);
                    break;
                case ID_LIST:
                    OnTouchList(e.type, c.value, e);
                    break;
                case ID_SLIST:
                    OnTouchScrollList(e.type, c.value, e);
                    break;
                case ID_VSCROLLBAR:
				case ID_VSCROLLBAR2:
				case ID_VSCROLLBAR3:
				case ID_VSCROLLBAR4:
                    OnTouchVScrollBar(e.type, c.value, e);
                    break;
                case ID_VSCROLLBTN:
                    OnTouchVScrollButton(e.type, c.value, e);
                    break;
                case ID_UNMARKER:
                    OnTouchUnMarker(e.type, c.value, e);
                    break;
                case ID_CAMERA:
                    OnTouchCamera(e.type, c.value, e);
                    break;
                case ID_TRACKBAR:
                    OnTouchTrackBar(e.type, c.value, e);
                    break;
                case ID_PLUS:
                    OnTouchKeyClick(e.type, c.value, e);
                    break;
                case ID_MINUS:
                    OnTouchKeyClick(e.type, c.value, e);
                    break;
                case ID_OVER:
                    OnTouchOver(e.type, c.value, e);
                    break;
                case ID_TAB:
                    OnTouchTab(e.type, c.value, e);
                    break;
                case ID_PLUS2:
                case ID_MINUS2:
                    OnTouchPlusMinus(e.type, c.value, e);
                    break;
                case ID_LOT_BUTTON:
                    OnTouchLotButton(e.type, c.value, e);
                    break;
                case ID_GRADATION_BOX:
                    OnTouchGradationBox(e.type, c.value, e);
                    break;
                case ID_CARDRESET:
                    OnTouchCardReset(e.type, c.value, e);
                    break;
                case ID_RECOVERY:
                    OnTouchRecovery(e.type, c.value, e);
                    break;
                case ID_MEDALGET:
                    OnTouchMedalGet(e.type, c.value, e);
                    break;
                case ID_ABFARA_BANNER:
                    OnTouchAbfaraBanner(e.type, c.value, e);
                    break;
                case ID_GUEST:
                    OnTouchGuest(e.type, c.value, e);
                    break;
                case ID_CHAT:
                    OnTouchChat(e.type, c.value, e);
                    break;
                case ID_HARVEST:
                    OnTouchHarvest(e.type, c.value, e);
                    break;
            }
        }

        /// <summary>
        /// Type 2 stores v in the VALUE_SELMENU slot. Type 1 clicks the option's first key, or
        /// VALUE_SELECT_1_2 when the option has none.
        /// </summary>
        internal void OnTouchTitleMenu(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 2:
                    Set(VALUE_SELMENU, v, e.component);
                    break;
                case 1:
                    canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                    break;
            }
        }

        /// <summary>
        /// Type 0 presses the key bit 1 &lt;&lt; v (KEYID_RIGHT 18 gives 262144) and starts effect
        /// 0 with vx_ 10, negated for KEYID_LEFT. The effect uses texture 2 for paint frame 3 and
        /// texture 3 otherwise. Types 6 and 10 release the key.
        /// </summary>
        internal void OnTouchDlgPage(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 0:
                    canvas_.KeyDown(GetKey(e.component, 1 << v), true);

                    TouchEffect t = AddEffect(0, c.paintX, c.paintY,
                            (c.paintFrame == 3) ? 2 : 3, c);
                    t.vx_ = 10;
                    if (v == KEYID_LEFT)
                    {
                        t.vx_ *= -1;
                    }
                    break;
                case 6:
                case 10:
                    canvas_.KeyUp(GetKey(e.component, 1 << v));
                    break;
            }
        }

        /// <summary>
        /// Types 1 and 2 both store the packed value; only type 1 also sends the click.
        /// </summary>
        internal void OnTouchDlgCmd(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 2:
                case 1:
                    Set(v, e.component);
                    if (type == 1)
                    {
                        canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                    }
                    break;
            }
        }

        /// <summary>
        /// For a component passing Check(16), a type-1 tap only marks it, and a type-1 tap on the
        /// already-marked component sends the click. Without Check(16), every type-1 tap clicks.
        /// Type 2 stores the value each time.
        /// </summary>
        internal void OnTouchDlgSel(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 2:
                case 1:
                    Set(v, e.component);
                    if (type == 1)
                    {
                        if (c.Check(16) && markComponentKey_ != c.GetKey())
                        {
                            markComponentKey_ = e.component.GetKey();
                        }
                        else
                        {
                            canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// A value whose Split(...)[0] is zero becomes a key click on type 5; any other value is
        /// stored instead. A value of 0 is read as KEYID_SELECT.
        /// </summary>
        internal void OnTouchKeyClick(int type, int v, TouchEvent e)
        {
            if(v == 0)
                v = KEYID_SELECT;
            bool valueIsKeyId = BitUtil.Split(v)[0] == 0;
            switch (type)
            {
                case 5:
                    if (valueIsKeyId)
                        canvas_.KeyClick(GetKey(e.component, 1 << v));
                    else
                        Set(v, e.component);
                    break;
            }
        }

        /// <summary>
        /// Type 0 presses and types 6 and 10 release. A non-key value is stored on press, and
        /// nothing happens for it on release.
        /// </summary>
        internal void OnTouchKeyPress(int type, int v, TouchEvent e)
        {
            if (v == 0)
                v = KEYID_SELECT;
            bool valueIsKeyId = BitUtil.Split(v)[0] == 0;
            switch (type)
            {
                case 0:
                    if (valueIsKeyId)
                        canvas_.KeyDown(GetKey(e.component, 1 << v), false);
                    else
                        Set(v, e.component);
                    break;
                case 6:
                case 10:
                    if (valueIsKeyId)
                        canvas_.KeyUp(GetKey(e.component, 1 << v));
                    break;
            }
        }

        /// <summary>
        /// Non-key values are stored on press, and the _L and _R variants also press VALUE_KEY or
        /// VALUE_SCROLL as key masks, released the same way on types 6 and 10. Type 5 starts the
        /// slide effect, leftward for KEYID_LEFT or for ID_ARROWPRESS_L.
        /// </summary>
        internal void OnTouchArrowPress(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            if (v == 0)
                v = KEYID_SELECT;
            bool valueIsKeyId = BitUtil.Split(v)[0] == 0;
            switch (type)
            {
                case 0:
                    if (valueIsKeyId)
						canvas_.KeyDown(GetKey(e.component, 1 << v), true);
					else
					{
						Set(v, e.component);
                        if(e.component.id == GameView.ID_ARROWPRESS_L)
                            canvas_.KeyDown(GetKey(e.component, GameView.VALUE_KEY), true);
                        else if (e.component.id == GameView.ID_ARROWPRESS_R)
                            canvas_.KeyDown(GetKey(e.component, GameView.VALUE_SCROLL), true);
                    }
                    break;
                case 5:
                    TouchEffect t = AddEffect(0, c.paintX, c.paintY,
                       (c.paintFrame == 0 || c.paintFrame == 3) ? 2 : 3, c);
                    t.vx_ = 10;
                    if (v == KEYID_LEFT || e.component.id == ID_ARROWPRESS_L)
                    {
                        t.vx_ *= -1;
                    }
                    break;
                case 6:
                case 10:
					if (valueIsKeyId)
						canvas_.KeyUp(GetKey(e.component, 1 << v));
                    else if (e.component.id == GameView.ID_ARROWPRESS_L)
                        canvas_.KeyUp(GetKey(e.component, GameView.VALUE_KEY));
                    else if (e.component.id == GameView.ID_ARROWPRESS_R)
                        canvas_.KeyUp(GetKey(e.component, GameView.VALUE_SCROLL));
                    break;
            }
        }

        /// <summary>
        /// Acts only on type 0: key ids are pressed and other values stored.
        /// </summary>
        internal void OnTouchKeyDown(int type, int v, TouchEvent e)
        {
            if (v == 0)
                v = KEYID_SELECT;
            bool valueIsKeyId = BitUtil.Split(v)[0] == 0;
            switch (type)
            {
                case 0:
                    if (valueIsKeyId)
                        canvas_.KeyDown(GetKey(e.component, 1 << v), true);
                    else
                        Set(v, e.component);
                    break;
            }
        }

        /// <summary>
        /// Acts only on type 1: key ids go to canvas_.KeyDown and other values are stored.
        /// </summary>
        internal void OnTouchKeyUp(int type, int v, TouchEvent e)
        {
            if (v == 0)
                v = KEYID_SELECT;
            bool valueIsKeyId = BitUtil.Split(v)[0] == 0;
            switch (type)
            {
                case 1:
                    if (valueIsKeyId)
                        canvas_.KeyDown(GetKey(e.component, 1 << v), true);
                    else
                        Set(v, e.component);
                    break;
            }
        }

        internal void OnTouchMainMenu(int type, int v, TouchEvent e)
        {
            // acs is the first form in the list with id 6 whose SubForm type_ is 2.
            TouchValueAccessor acs = null;
            for (int i = 0; i < formMan_.GetFormsNum(); i++)
            {
                FormBase f = formMan_.GetForm(i);
                if (f.GetId() == 6 && ((form.SubForm)f).type_ == 2)
                {
                    acs = f;
                    break;
                }
            }

            switch (type)
            {
                case 1:
                case 2:
                    // With no submenu registered, the touch stores the value and clicks
                    // VALUE_SELECT_1_2 directly, without consulting option keys. With a submenu
                    // showing, choosing an entry other than the stored one pops the top form and
                    // stores the choice on acs; choosing the stored entry does nothing.
                    if(GetComponentId(ID_SUBMENU) == null)
                    {
                        Set(v, e.component);
                        if(type == 1)
                        {
                            canvas_.KeyClick(VALUE_SELECT_1_2);
                        }
                    }
                    else if (Get(acs, v) != (v & 0xffff))
                    {
                        formMan_.Pop(formMan_.GetTopForm());
                        Set(acs, v, e.component);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same store, then click on type 1, pattern as the command buttons.
        /// </summary>
        internal void OnTouchSubMenu(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 1:
                case 2:
                    Set(v, e.component);
                    if (type == 1)
                    {
                        canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Same two-tap marker rule as OnTouchDlgSel.
        /// </summary>
        internal void OnTouchList(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 2:
                case 1:
                    Set(v, e.component);
                    if (type == 1)
                    {
                        if (c.Check(16) && markComponentKey_ != e.component.GetKey())
                        {
                            markComponentKey_ = e.component.GetKey();
                        }
                        else
                        {
                            canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Same two-tap marker rule, applied to scroll-list items.
        /// </summary>
        internal void OnTouchScrollList(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 2:
                case 1:
                    Set(v, e.component);
                    if (type == 1)
                    {
                        if (c.Check(16) && markComponentKey_ != e.component.GetKey())
                        {
                            markComponentKey_ = e.component.GetKey();
                        }
                        else
                        {
                            canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                        }
                    }

                    break;
            }
        }

		
        /// <summary>
        /// Type 8 moves the stored scroll position by e.dy steps, type 9 sets it to e.dy, and other
        /// types return. The result is clamped to 0..maximum - largeChange, which is 0 when
        /// everything fits. Example: maximum 20, largeChange 5, position 14 and dy 3 give 17,
        /// clamped to 15.
        /// </summary>
        internal void OnTouchVScrollBar(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            int[] args = e.component.option.args;
            int maximum = args[0];
            int largeChange = args[1];
            int another = (2 < args.Length) ? args[2] : -1;

            int newValue = int.MaxValue;
            switch (type)
            {
                case 8:
                    newValue = Get(v) + e.dy;
                    break;
                case 9:
                    newValue = e.dy;
                    break;
            }

            if (newValue == int.MaxValue)
            {
                return;
            }
            if (newValue > maximum - largeChange)
            {
                newValue = maximum - largeChange;
            }
            if (newValue < 0)
            {
                newValue = 0;
            }
            if (Get(v) != newValue)
            {
                int d = newValue - Get(v);
                Set(v, newValue, e.component);
                // args[2], when present, names a linked slot moved by the same delta, or twice the
                // delta for ID_VSCROLLBAR2. It is floored at 0 and, except for bar 2, capped at
                // maximum - 1.
                if (another != -1)
                {
                    int val = Get(another);
                    if (c.id == ID_VSCROLLBAR2)
                    {
                        val += d * 2;
                        if (val < 0)
                        {
                            val = 0;
                        }
                    }
                    else
                    {
                        val += d;
                        if (val < 0)
                        {
                            val = 0;
                        }
                        if (val >= maximum)
                        {
                            val = maximum - 1;
                        }
                    }
                    Set(another, val, e.component);
                }
            }
        }

        /// <summary>
        /// Type 13 decrements the target slot (args[2]) for code 0 or increments it for code 1,
        /// within 0..maximum - 1. It then moves the scroll slot v so the target stays inside the
        /// largeChange-wide window. Example: maximum 20, largeChange 5, scroll 3, target 7, code 1:
        /// target 8 is past 3 + 4, so scroll becomes 4.
        /// </summary>
        internal void OnTouchVScrollButton(int type, int v, TouchEvent e)
        {
            TouchOption opt = e.component.option;
            int maximum = opt.args[0];
            int largeChange = opt.args[1];
            int target = (2 < opt.args.Length) ? opt.args[2] : -1;
            if (target == -1)
            {
                return;
            }
            int code = v & 0xffff;

            switch (type)
            {
                case 13:
                    if (code == 0 && Get(target) > 0)
                    {
                        Set(target, Get(target) - 1, e.component);
                    }
                    if (code == 1 && Get(target) < maximum - 1)
                    {
                        Set(target, Get(target) + 1, e.component);
                    }
                    if (Get(target) >= Get(v) + largeChange)
                    {
                        Set(v, Get(target) - (largeChange - 1), e.component);
                    }
                    if (Get(target) < Get(v))
                    {
                        Set(v, Get(target), e.component);
                    }

                    // Pulls the window back while scroll + largeChange would exceed maximum.
                    while (Get(v) > 0)
                    {
                        if (maximum >= Get(v) + largeChange)
                        {
                            break;
                        }
                        Set(v, Get(v) - 1, e.component);
                    }
                    break;
            }
        }

        /// <summary>
        /// Decides whether a touch elsewhere keeps the marker. Type 0 restarts the blink, then
        /// keeps the marker if any scroll bar or the marked component also got a type-0 event, and
        /// clears it otherwise. Type 7 clears unless the marked component got type 7; type 1
        /// applies the type-0 checks only while something is marked.
        /// </summary>
        internal void OnTouchUnMarker(int type, int v, TouchEvent e)
        {
            TouchEvent e2 = null;
            switch (type)
            {
                case 0:
                    markComponentFrame_ = 0;
                    e2 = GetTouchEventId(ID_VSCROLLBAR, 0);
                    if (e2 != null)
                    {
                        break;
                    }
                    e2 = GetTouchEventId(ID_VSCROLLBAR2, 0);
                    if (e2 != null)
                    {
                        break;
                    }
                    e2 = GetTouchEventId(ID_VSCROLLBAR3, 0);
                    if (e2 != null)
                    {
                        break;
                    }
                    e2 = GetTouchEventId(ID_VSCROLLBAR4, 0);
                    if (e2 != null)
                    {
                        break;
                    }
                    if (markComponentKey_ != -1)
                    {
                        e2 = GetTouchEventKey(markComponentKey_, 0);
                        if (e2 != null)
                        {
                            break;
                        }
                    }
                    ClearMarker();
                    break;
                case 7:
                    if (markComponentKey_ == -1)
                    {
                        break;
                    }
                    e2 = GetTouchEventKey(markComponentKey_, 7);
                    if (e2 == null)
                    {
                        ClearMarker();
                    }
                    break;
                    
                case 1:
                    if (markComponentKey_ == -1)
                    {
                        break;
                    }
                    e2 = GetTouchEventId(ID_VSCROLLBAR, 1);
                    if (e2 != null)
                    {
                        break;
                    }
                    e2 = GetTouchEventId(ID_VSCROLLBAR2, 1);
                    if (e2 != null)
                    {
                        break;
                    }
                    e2 = GetTouchEventId(ID_VSCROLLBAR3, 1);
                    if (e2 != null)
                    {
                        break;
                    }
                    e2 = GetTouchEventId(ID_VSCROLLBAR4, 1);
                    if (e2 != null)
                    {
                        break;
                    }
                    e2 = GetTouchEventKey(markComponentKey_, 1);
                    if (e2 != null)
                    {
                        break;
                    }
                    ClearMarker();
                    break;
            }
        }

        internal void OnTouchCamera(int type, int v, TouchEvent e)
        {
        }

        /// <summary>
        /// Type 9 stores e.dx as the step index; type 0 is accepted but does nothing.
        /// </summary>
        internal void OnTouchTrackBar(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 0:
                    break;
                case 9:
                    Set(v, e.dx, e.component);
                    break;
            }
        }


        internal void OnTouchOver(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 13:
                    Set(v, e.component);
                    break;
            }
        }


        /// <summary>
        /// Type 0 stores the value and starts effect 6. Its arg_ is the hit rect {x, y, width,
        /// height} followed by any option args.
        /// </summary>
        internal void OnTouchTab(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 0:
                    Set(v, e.component);
                    TouchEffect tt = AddEffect(6, c.paintX, c.paintY, -1, c);
                    int len = 4;
                    if (c.option != null && c.option.args != null)
                    {
                        len += c.option.args.Length;
                    }
                    int[] arg = new int[len];
                    arg[0] = c.x;
                    arg[1] = c.y;
                    arg[2] = c.width;
                    arg[3] = c.height;
                    if (c.option != null && c.option.args != null)
                    {
                        System.Array.Copy(c.option.args, 0, arg, 4, c.option.args.Length);
                    }
                    tt.arg_ = arg;
                    break;
            }
        }

        /// <summary>
        /// Type 2 stores the value. Type 5 clicks and starts effect 0 with the large plus or minus
        /// texture, positioned at the paint point plus half the hit size.
        /// </summary>
        internal void OnTouchPlusMinus(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 2:
                    Set(v, e.component);
                    break;
                case 5:
                    canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                    if (c.id == ID_PLUS2)
                    {
                        AddEffect(0, c.paintX + c.width / 2, c.paintY + c.height / 2, TEX_PLUS_L, c);
                    }
                    else if (c.id == ID_MINUS2)
                    {
                        AddEffect(0, c.paintX + c.width / 2, c.paintY + c.height / 2, TEX_MINUS_L, c);
                    }
                    break;
            }

        }

        /// <summary>
        /// Type 1 also starts effect 7 with option args[0] and args[1], so the option must carry at
        /// least two args.
        /// </summary>
        internal void OnTouchLotButton(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 0:
                    break;
                case 2:
                case 1:
                    Set(v, e.component);
                    if (type == 1)
                    {
                        TouchEffect t = AddEffect(7, c.paintX, c.paintY, -1, c);
                        t.arg_ = new int[] { c.option.args[0], c.option.args[1], 0, 0 };
                        canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                    }
                    break;
            }
        }

        /// <summary>
        /// On type 5, a Check(16) component follows the marker rule first. Otherwise a key id is
        /// clicked as 1 &lt;&lt; v directly, ignoring option keys, or a packed value is stored and
        /// then clicked. Effect 8 receives the paint point and the hit size minus the option's
        /// margins; an option here must have margin set.
        /// </summary>
        protected void OnTouchGradationBox(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            TouchEffect t;
            bool valueIsKeyId = BitUtil.Split(v)[0] == 0;
            switch (type)
            {
                case 5:
                    if (c.Check(16) && markComponentKey_ != e.component.GetKey())
                    {
                        markComponentKey_ = e.component.GetKey();
                    }
                    else
                    {
                        if (valueIsKeyId)
                            canvas_.KeyClick(1 << v);
                        else
                        {
                            Set(v, e.component);
                            canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                        }
                        t = AddEffect(8, c.paintX, c.paintY, 0, c);
                        if (c.option == null)
                        {
                            t.arg_ = new int[] { c.paintX, c.paintY, c.width, c.height };
                        }
                        else
                        {
                            t.arg_ = new int[] { c.paintX, c.paintY,
                                c.width - c.option.margin[TPARAM_LEFT]
                                - c.option.margin[TPARAM_RIGHT],
                                c.height - c.option.margin[TPARAM_TOP]
                                - c.option.margin[TPARAM_BOTTOM],};
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Type 1 raises a flag on the top form when it is a FieldForm (id 3) or a BattleForm (id
        /// 4); other forms are left alone.
        /// </summary>
        internal void OnTouchCardReset(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 1:
                    FormBase topForm = formMan_.GetTopForm();
                    if (topForm.GetId() == 3)
                    {
                        ((form.FieldForm)topForm).TouchCardReset = true;
                    }
                    if (topForm.GetId() == 4)
                    {
                        ((form.BattleForm)topForm).TouchCardReset = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// Same as OnTouchCardReset, but passes v through as TouchRecovery.
        /// </summary>
        internal void OnTouchRecovery(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 1:
                    FormBase topForm = formMan_.GetTopForm();
                    if (topForm.GetId() == 3)
                    {
                        ((form.FieldForm)topForm).TouchRecovery = v;
                    }
                    if (topForm.GetId() == 4)
                    {
                        ((form.BattleForm)topForm).TouchRecovery = v;
                    }
                    break;
            }
        }

        /// <summary>
        /// Pushes a SubForm of type 114 when AppData bit 42 is set, otherwise 180, with arg1_ 1.
        /// </summary>
        internal void OnTouchMedalGet(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 1:
                    main.AppData data = main.AppData.GetInstance();
                    form.SubForm sf = new form.SubForm((data.Check(1L << 42) ? 114 : 180));
                    sf.arg1_ = 1;
                    data.Push(sf);
                    break;
            }
        }

        /// <summary>
        /// Pushes SubForm type 70 through FormManager, whereas OnTouchMedalGet pushes through
        /// AppData.
        /// </summary>
        internal void OnTouchAbfaraBanner(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 1:
                    main.AppData data = main.AppData.GetInstance();
                    form.SubForm sf = new form.SubForm(70);
                    sf.arg1_ = 1;
                    form.FormManager.GetInstance().Push(sf);
                    break;
            }
        }

        internal void OnTouchGuest(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 2:
                case 1:
                    Set(v, e.component);
                    if (type == 1)
                        canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                    break;
            }
        }

        internal void OnTouchChat(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 1:
                    system.lobi.MyLobi.GetInstance().Open(0, system.lobi.MyLobi.CHAT_NUMBER_GENERAL);
                    break;
            }
        }

        /// <summary>
        /// Same store, then click on type 1, pattern as OnTouchGuest.
        /// </summary>
        internal void OnTouchHarvest(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 2:
                case 1:
                    Set(v, e.component);
                    if (type == 1)
                        canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                    break;
            }
        }

        /// <summary>
        /// Draws all forms clipped to this surface at its scale with font_. The finally block
        /// restores the font, scale 100 and the render rect even if a form throws. The FPS box and
        /// the touch crosshair are drawn afterwards, unscaled, in surface coordinates.
        /// </summary>
        public override void Draw(Graphics g)
        {
            g.SetRenderRect(GetX(), GetY(), GetWidth(), GetHeight());

            g.Scale(GetScaleRatio());

            Font oldFnt = g.GetFont(null);

            graphics_ = g;
            try
            {

                g.SetFont(font_);

                formMan_.Draw(g);

                main.AppData.GetInstance().DrawAutoSave(g);
                
            }
            finally
            {
				graphics_ = null;
                g.SetFont(oldFnt);
                g.Scale(100);
                g.ClearRenderRect();
            }

			if (notesFrame_ != 0)
			{
				notesFrame_++;
			}

			if (!formMan_.IsPause() && Config.SHOW_FPS)
			{
				g.SetColor(0, 0, 0);
				g.SetRenderMode(1, 0x80, 0x80);
				g.FillRect(GetX(), GetY(), 14, 14);
				g.SetRenderMode();
				g.SetColor(255, 255, 255);
				g.DrawString((long)formMan_.GetFps(), GetX() + 1, GetY() + 1);
			}
			// Red crosshair through the last touch; lastTouchX/Y are converted to screen units
			// with GetScaleRatio() / 100.
			if (!formMan_.IsPause() && !GamePad.GetInstance().hide_ && GamePad.GetInstance().visibleTouchRange_)
			{
				g.SetColor(255, 0, 0);
				g.DrawLine(GetX(), GetY() + lastTouchY * GetScaleRatio() / 100f, GetX() + GetWidth(), GetY() + lastTouchY * GetScaleRatio() / 100f, 1);
				g.DrawLine(GetX() + lastTouchX * GetScaleRatio() / 100f, GetY(), GetX() + lastTouchX * GetScaleRatio() / 100f, GetY() + GetHeight(), 1);
			}
		}

        /// <summary>
        /// Draws a texture at 3/4 of its listed w and h. Example: TEX_PLUS_L at 28x28 is drawn
        /// 21x21.
        /// </summary>
        private void DrawImage(Graphics g, float x, float y, int imgId)
        {
            int[] tex = TEXTURES[imgId];
            float ratio = 3.0f / 4.0f;
            DrawScaledImage(g, x, y, tex[T_W] * ratio, tex[T_H] * ratio, imgId);
        }

        /// <summary>
        /// texRatio maps listed source coordinates onto the loaded file. A buttoneffect.png 256 px
        /// wide gives 2, so TEX_PLUS source u 24 becomes 48; the +0.5 rounds to nearest. The x, y
        /// offsets are applied at 3/4, like the size.
        /// </summary>
        private void DrawScaledImage(Graphics g, float x, float y, float w, float h, int imgId)
        {
            int[] tex = TEXTURES[imgId];
            Image img = GameView.images_[tex[T_IMG]];
            float texRatio = ((float)img.GetWidth() / (float)IMAGE_WIDTH[tex[0]]);
            float scale = 3.0f / 4.0f;
            g.DrawScaledImage(img,
                              x + tex[T_X] * scale,
                              y + tex[T_Y] * scale,
                              w,
                              h,
                              (int)(tex[T_U] * texRatio + 0.5f),
                              (int)(tex[T_V] * texRatio + 0.5f),
                              (int)(tex[T_W] * texRatio + 0.5f),
                              (int)(tex[T_H] * texRatio + 0.5f));
        }

        /// <summary>
        /// Shared result buffer; each GetImageRect call overwrites it.
        /// </summary>
        private static float[] GetImageRect_result = new float[4];

        /// <summary>
        /// Returns {x offset, y offset, w, h} at 3/4 scale, matching what DrawImage draws.
        /// </summary>
        private static float[] GetImageRect(int imgId)
        {
            float[] result = GetImageRect_result;
            int[] tex = TEXTURES[imgId];
            float ratio = 3.0f / 4.0f;
            result[0] = tex[T_X] * ratio;
            result[1] = tex[T_Y] * ratio;
            result[2] = tex[T_W] * ratio;
            result[3] = tex[T_H] * ratio;
            return result;
        }

        /// <summary>
        /// Draws the track and thumb and returns {thumb y, thumb height} in a per-instance array
        /// that the next call overwrites. Callers pass maximum - 1, so maximum here is the last
        /// index.
        /// </summary>
        public int[] DrawVerticalScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange, bool touch, int type)
        {


            // Keeps maximum at least largeChange - 1, so the thumb computed below never exceeds
            // the track.
            if (maximum < largeChange - 1)
            {
                maximum = largeChange - 1;
            }
            // 縦スクロールバー
            main.AppData data = main.AppData.GetInstance();
            // Style 0 shifts the bar one px right; style 1 keeps x and is 3 px shorter.
            x = x + 1;
            if (type == 1)
            {
                x = x - 1;
                h = h - 3;
            }
            // The top and bottom caps are sprites 0 and 1 of seb 45. Sprite 2 is tiled down the
            // middle, which is 4 px shorter than the track, with the last tile cut to the
            // remaining height.
            data.resCom_.DrawSeb(g, x, y, 45, 0);
            data.resCom_.DrawSeb(g, x, y + h - 2, 45, 1);
            int[] s = data.resCom_.seb[45].GetSprite(2, 0);
            int jx = y + 2;
            int lh = h - 2 - 2;
            while (lh > 0)
            {
                int my = main.AppData.ClampMax(s[5], lh);
                g.DrawImage(data.resCom_.img[s[1]], x + s[6], jx + s[7], s[2], s[3], s[4], my);
                lh = lh - my;
                jx = jx + my;
            }
            y = y + 2;
            h = h - 2 * 2;


            // The thumb's height is largeChange / (maximum + 1) of the inner track, and its top
            // moves over the remaining height in cnt steps. Example: inner height 100, maximum 19,
            // largeChange 5 give bh 25, 75 px left and cnt 15; value 6 puts the top at y + 30.
            int bh = main.AppData.Clamp(largeChange * h / (maximum + 1), 0, h);
            h = h - bh;

            int cnt = maximum + 1 - largeChange;
            if (cnt > 0)
            {
                value = main.AppData.ClampMax(value, cnt);
                if (maximum > 0)
                {
                    y = y + value * h / cnt;
                }
            }
            // A touched thumb uses sprites 6 to 8 and an idle one sprites 3 to 5, for top cap,
            // bottom cap and tiled body.
            int num = touch ? 6 : 3;
            data.resCom_.DrawSeb(g, x, y - 2, 45, num);
            data.resCom_.DrawSeb(g, x, y + bh, 45, num + 1);
            s = data.resCom_.seb[45].GetSprite(num + 2, 0);
            jx = y;
            lh = bh;
            while (lh > 0)
            {
                int my = main.AppData.ClampMax(s[5], lh);
                g.DrawImage(data.resCom_.img[s[1]], x + s[6], jx + s[7], s[2], s[3], s[4], my);
                lh = lh - my;
                jx = jx + my;
            }
            drawVerticalScroll_tmp[0] = y;
            drawVerticalScroll_tmp[1] = bh;
            return drawVerticalScroll_tmp;
        }

		private int[] drawVerticalScroll_tmp = new int[2];

        /// <summary>
        /// imgId -1 starts the effect without an image. Otherwise param holds the image and {draw
        /// w, draw h, source u, v, w, h}, with the draw size at 3/4 and the source scaled by
        /// texRatio as in DrawScaledImage. The start position is offset by the texture's x, y
        /// offsets at 3/4.
        /// </summary>
        public TouchEffect AddEffect(int id, int x, int y, int imgId, TouchComponent c)
        {
            if (imgId == -1)
            {
                TouchEffect ret = effMan_.AddEffect(this, id, x, y, c, null);
                return ret;
            }
            else
            {
                int[] tex = TEXTURES[imgId];
                Image img = GameView.images_[tex[T_IMG]];
                float texRatio = ((float)img.GetWidth() / (float)IMAGE_WIDTH[tex[0]]);
                float ratio = 3.0f / 4.0f;
                Object[] param = new Object[] { GameView.images_[tex[T_IMG]], new float[] { 
                            tex[T_W] *  ratio, tex[T_H] * ratio, 
                            tex[T_U] *  texRatio, tex[T_V] * texRatio,
                            tex[T_W] *  texRatio, tex[T_H] * texRatio
                        } };
                TouchEffect ret = effMan_.AddEffect(this, id, x + tex[T_X] * ratio, y + tex[T_Y] * ratio, c, param);
                return ret;
            }
        }


        public override void  RotateClear()
        {
            ClearMarker();
        }



        /// <summary>
        /// After base handling, a down event inside the surface's vertical range is forwarded to a
        /// FieldForm (id 3) or BattleForm (id 4) top form as OnKeyDown(VALUE_SELECT_1_2). This does
        /// not depend on whether a touch component was hit.
        /// </summary>
        public override void  OnReceiveTouchEvent(MotionEvent evt)
        {
            base.OnReceiveTouchEvent(evt);

            if (evt.GetAction() == MotionEvent.ACTION_DOWN)
            {
                if (this.GetY() <= evt.GetY() && evt.GetY() <= this.GetY() + this.GetHeight())
                {
                    FormBase topForm = formMan_.GetTopForm();
                    if (topForm.GetId() == 3)
                    {
                        form.FieldForm r = (form.FieldForm)topForm;
                        r.OnKeyDown(VALUE_SELECT_1_2);
                    }
                    if (topForm.GetId() == 4)
                    {
                        form.BattleForm r = (form.BattleForm)topForm;
                        r.OnKeyDown(VALUE_SELECT_1_2);
                    }
                }
            }
        }

		
        /// <summary>
        /// The option's keys[0] overrides the handler's default key mask.
        /// </summary>
        private int GetKey(TouchComponent c, int defaultKey)
        {
            if (c.option != null && c.option.keys != null && c.option.keys.Length > 0)
            {
                return c.option.keys[0];
            }
            return defaultKey;
        }

		
        /// <summary>
        /// Returns true in two cases. The first is when the new form passes CheckMainWindow and
        /// either the top SubForm is type 53, 54 or 120, or the new form is id 3 while the command
        /// box is in mode 6 with movementPer_ not -1. The second is when top and new form are both
        /// id-6 SubForms and both report IsMenu.
        /// </summary>
        public override bool CanForceRegistTouch(FormBase form)
        {
            FormBase topform = formMan_.GetTopForm();
            FormBase newform = form;
            int subFormType = -1;
            if (topform.GetId() == 6)
            {
                subFormType = ((global::form.SubForm)topform).type_;
            }

            game.CommandBox box = game.CommandBox.GetInstance();


            if (subFormType == 54 || subFormType == 120
                    || subFormType == 53 || (newform.GetId() == 3
                            && box.mode_ == 6 && box.skill_.movementPer_ != -1))
            {
                if (newform.CheckMainWindow())
                {
                    return true;
                }
            }
            if (topform.GetId() == newform.GetId() && topform.GetId() == 6
                    && ((global::form.SubForm)topform).IsMenu()
                    && ((global::form.SubForm)newform).IsMenu())
            {
                return true;
            }

            return false;
        }

		
        /// <summary>
        /// Appends the Graphics scale times 100 as a last element so EndTouchRegist can restore it.
        /// For example, a scale of 150 is stored as 15000 and replayed as 15000 / 100f = 150.
        /// </summary>
        private void AddDelayPaintBuffer(Graphics g, int[] paint)
        {
            int[] paintTemp = new int[paint.Length + 1];
            JSystem.Arraycopy(paint, 0, paintTemp, 0, paint.Length);
            paintTemp[paintTemp.Length - 1] = (int)(g.GetScale() * 100);
            delayPaintBuffer_.Add(paintTemp);
        }


    }

}
