/*
 * Holds the settings for one touch target: flag bits with a deny mask, drag grid or cell layout,
 * argument, margin, key and extra int arrays, collision bits, and an event callback. The static
 * Create and Drag factories take the first pooled option whose Lock is false, reset it with Init,
 * lock it, and fill in their arguments; if none is free, they append a new one to the pool. The
 * instance setters each change one field and return this, so they chain after a factory. Check
 * answers flag queries with denyFlag masking flag.
 */
using System;
using bririlin.unity.util;

namespace bririlin.unity.surface {
	public class TouchOption {
		/// <summary>
		/// Each flag is a distinct power of two, so flags combine with | and are tested through
		/// Check.
		/// </summary>
		public const int FLAG_THROUGH = 1;
		public const int FLAG_MIN_PRIORITY = 2;
		public const int FLAG_MAX_PRIORITY = 4;
		public const int FLAG_TOP_PRIORITY = 8;
		public const int FLAG_MARKER = 16;
		public const int FLAG_CANCEL_SCREEN_LIMIT = 32;
		public const int FLAG_CANCEL_COMPONENT = 64;
		public const int FLAG_TOUCH_RECT = 128;
		public const int FLAG_TOUCH_F_RECT = 256;
		public const int FLAG_SCROLL_BAR_ADD_MARGIN = 512;
		public const int FLAG_SAME_ID = 1024;
		public const int FLAG_TOUCH_LIGHT = 2048;
		// A push button over a view that takes the rest of the screen (the medal "+"): above the
		// view's camera and key areas drawn after it, as the header's other buttons (Create(4)).
		public const int SOUND_PUSH_OK = FLAG_MAX_PRIORITY;
		// Priority flags read by TouchComponent.GetPriority.
		public const int T_C = FLAG_MIN_PRIORITY;
		/// <summary>
		/// Has the same bit value as SOUND_PUSH_OK.
		/// </summary>
		public const int T_CP1 = FLAG_MAX_PRIORITY;
		public const int T_CP2 = FLAG_TOP_PRIORITY;
		/// <summary>
		/// Bits that are also set in denyFlag read as off in Check.
		/// </summary>
		public int flag = 0;
		public int denyFlag = 0;
		public float dragGridW = 0;
		public float dragGridH = 0;
		/// <summary>
		/// Filled by the seven-argument Drag with x, y, w, h, xcells and ycells at indexes 0 to 5.
		/// </summary>
		public int[] dragCell = null;
		public int[] args = null;
		/// <summary>
		/// Holds left, right, top and bottom at indexes 0 to 3, as set by Margin.
		/// </summary>
		public int[] margin = null;
		public int collisionBits = 0;
		public int[] extendValues = null;
		public int[] keys = null;
		/// <summary>
		/// True while the option is handed out. Create skips locked entries, and Init clears this
		/// flag.
		/// </summary>
		internal bool Lock = false;
		internal int hasCount = 0;
		public OnTouchEventDelegate onTouchEvent = null;
		public delegate void OnTouchEventDelegate(TouchEvent e);
		/// <summary>
		/// A one-element array reused by Keys(int), so repeated calls overwrite the same slot
		/// instead of allocating.
		/// </summary>
		private int[] keysBuf_ = new int[1];
		public TouchOption() {
			Init();
		}
		/// <summary>
		/// Deep-copies every array, so changing the copy's arrays leaves the source alone. A keys
		/// array that pointed at the source's keysBuf_ becomes a separate array. hasCount is not
		/// copied and stays 0. The copy is locked but is not added to buffer.
		/// </summary>
		public TouchOption(TouchOption copy) {
			this.Init();
			this.flag = copy.flag;
			this.denyFlag = copy.denyFlag;
			this.dragGridW = copy.dragGridW;
			this.dragGridH = copy.dragGridH;
			this.collisionBits = copy.collisionBits;
			this.onTouchEvent = copy.onTouchEvent;
			this.Lock = true;
			if (copy.dragCell != null) {
				this.dragCell = new int[copy.dragCell.Length];
				Array.Copy(copy.dragCell, this.dragCell, this.dragCell.Length);
			}
			if (copy.args != null) {
				this.args = new int[copy.args.Length];
				Array.Copy(copy.args, this.args, this.args.Length);
			}
			if (copy.margin != null) {
				this.margin = new int[copy.margin.Length];
				Array.Copy(copy.margin, this.margin, this.margin.Length);
			}
			if (copy.extendValues != null) {
				this.extendValues = new int[copy.extendValues.Length];
				Array.Copy(copy.extendValues, this.extendValues, this.extendValues.Length);
			}
			if (copy.keys != null) {
				this.keys = new int[copy.keys.Length];
				Array.Copy(copy.keys, this.keys, this.keys.Length);
			}
		}
		/// <summary>
		/// Resets every field except keysBuf_, including Lock. Create depends on this when it
		/// reuses a pooled entry.
		/// </summary>
		public void Init() {
			flag = 0;
			denyFlag = 0;
			dragGridW = 0;
			dragGridH = 0;
			dragCell = null;
			args = null;
			margin = null;
			collisionBits = 0;
			extendValues = null;
			keys = null;
			Lock = false;
			hasCount = 0;
			onTouchEvent = null;
		}

		#region option buffer method

		public static FastVector<TouchOption> buffer = new FastVector<TouchOption>();

		/// <summary>
		/// Scans the pool in order and resets the first unlocked entry for reuse; if every entry is
		/// locked, it appends a new option. For example, with three pooled options where only the
		/// second is unlocked, the second is returned.
		/// </summary>
		public static TouchOption Create() {
			TouchOption option = null;
			for (int i = 0; i < buffer.Size(); i++) {
				if (!buffer.ElementAt(i).Lock) {
					option = buffer.ElementAt(i);
					option.Init();
					break;
				}
			}

			if (option == null) {
				buffer.Add(option = new TouchOption());
			}

			option.Lock = true;
			return option;
		}

		public static TouchOption Create(int[] args) {
			TouchOption option = Create();
			// Stores the caller's array itself, not a copy.
			option.args = args;
			return option;
		}

		public static TouchOption Create(int[] args, int flag) {
			TouchOption option = Create();
			option.args = args;
			option.flag = flag;
			return option;
		}

		public static TouchOption Create(int flag) {
			TouchOption option = Create();
			option.flag = flag;
			return option;
		}

		/// <summary>
		/// Stores the grid size in the float fields dragGridW and dragGridH, with flag set to 0.
		/// </summary>
		public static TouchOption Drag(int gridX, int gridY) {
			return Drag(gridX, gridY, 0);
		}

		public static TouchOption Drag(int gridX, int gridY, int flag) {
			TouchOption option = Create();
			option.dragGridW = gridX;
			option.dragGridH = gridY;
			option.flag = flag;
			return option;
		}

		public static TouchOption Drag(int x, int y, int w, int h, int xcells, int ycells) {
			return Drag(x, y, w, h, xcells, ycells, 0);
		}

		public static TouchOption Drag(int x, int y, int w, int h, int xcells, int ycells, int flag) {
			TouchOption option = Create();
			int[] cell = new int[6];
            cell[0] = x;
            cell[1] = y;
            cell[2] = w;
            cell[3] = h;
            cell[4] = xcells;
            cell[5] = ycells;
			option.dragCell = cell;
			option.flag = flag;
			return option;
		}

        /// <summary>
        /// When an existing array is passed to params, that same array is stored, not a copy.
        /// </summary>
        public TouchOption Arg(params int[] args) {
            this.args = args;
            return this;
        }

        public TouchOption Flag(int flag) {
            this.flag = flag;
            return this;
        }

        public TouchOption DenyFlag(int flag) {
            this.denyFlag = flag;
            return this;
        }

        public TouchOption Margin(int left, int right, int top, int bottom) {
            this.margin = new int[4];
            this.margin[0] = left;
            this.margin[1] = right;
            this.margin[2] = top;
            this.margin[3] = bottom;
            return this;
        }

        /// <summary>
        /// ORs into the current bits, so repeated calls accumulate until Init resets them.
        /// </summary>
        public TouchOption Collision(int bits) {
            this.collisionBits |= bits;
            return this;
        }

        public TouchOption ExtendValues(int[] values) {
            this.extendValues = values;
            return this;
        }

        public TouchOption ExtendValues(int value) {
            this.extendValues = new int[1];
            this.extendValues[0] = value;
            return this;
        }

        public TouchOption Keys(params int[] keys) {
            this.keys = keys;
            return this;
        }

        /// <summary>
        /// Points keys at keysBuf_, so an array read from keys earlier changes when Keys(int) is
        /// called again.
        /// </summary>
        public TouchOption Keys(int key) {
            this.keysBuf_[0] = key;
            this.keys = keysBuf_;
            return this;
        }

        public TouchOption OnTouchEvent(OnTouchEventDelegate method) {
            this.onTouchEvent = method;
            return this;
        }

		/// <summary>
		/// Clears only dragCell, args, margin and onTouchEvent. Lock is left as it is, so this
		/// alone does not make the option available to Create.
		/// </summary>
		public void Dispose() {
			this.dragCell = null;
			this.args = null;
			this.margin = null;
			this.onTouchEvent = null;
		}
		
		#endregion
		
		/// <summary>
		/// True if any bit of the argument is set in flag and not in denyFlag. For example, with
		/// flag 17 (THROUGH and MARKER) and denyFlag 16, Check(16) is false, while Check(1) and
		/// Check(17) are true.
		/// </summary>
		public bool Check(int bit) {
			return (flag & ~denyFlag & bit) != 0;
        }
    }
}
