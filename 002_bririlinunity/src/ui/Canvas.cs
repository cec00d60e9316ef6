using System.Collections.Generic;

using bririlin.unity.form;
using bririlin.unity.surface;

namespace bririlin.unity.ui
{
	/// <summary>
	/// The application's screen: it paints the surfaces (or the forms) each frame, turns the
	/// engine's touches into surface events and keeps the key state (held, pulse, repeat) of one
	/// update, and the soft labels.
	/// </summary>
	public class Canvas
	{
		public const int KEY_UP = (int)Keys.Up;
		public const int KEY_DOWN = (int)Keys.Down;
		public const int KEY_LEFT = (int)Keys.Left;
		public const int KEY_RIGHT = (int)Keys.Right;
		public const int KEY_OK = (int)Keys.Select;
		public const int KEY_CHECK = (int)Keys.User1;
		// the battle's camera button (its touch clicks User1) and the photo's close (a screen tap: Select)
		public const int PAD_1 = (int)Keys.User1;
		public const int PAD_2 = (int)Keys.Select;
		/// <summary>The button that turns the screen cursor mode on and off.</summary>
		public const int KEY_CURSOR = (int)Keys.Asterisk;

		/// <summary>Updates a held key waits before it repeats, then updates between repeats.</summary>
		private const int REPEAT_DELAY = 8;
		private const int REPEAT_INTERVAL = 2;

		private static Canvas instance_;

		private IApplication display_;
		private SurfaceManagerBase surfaceManager_;
		private int background_;
		private Graphics graphics_;
		private Graphics dialogGraphics_;
		private int layoutWidth_ = -1;
		private int layoutHeight_ = -1;

		private int deviceKeys_;
		private int touchKeys_;
		private int repeatKeys_;
		private int pressed_;
		private int clicked_;
		private int keyState_;
		private int keyPulse_;
		private int keyRepeat_;
		private int[] holdUpdates_;
		private bool backPulse_;
		private bool screenCursor_;

		private string[] softLabels_;
		private int statusBarHeight_ = -1;
		private int statusBarPosition_ = -1;
		private bool fullscreen_ = true;
		private int joystickKeyOK_ = 0;
		private int joystickKeyCancel_ = 1;

		/// <summary>Whether the debug time skip runs, and when it began.</summary>
		private bool timeSkip_;
		public long timeSkipBeginTime_;

		private Canvas()
		{
			holdUpdates_ = new int[32];
			softLabels_ = new string[4];
		}

		public static Canvas GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new Canvas();
			}
			return instance_;
		}

		/// <summary>Makes app the application this canvas shows.</summary>
		public void SetDisplayCurrent(IApplication app)
		{
			display_ = app;
		}

		/// <summary>The colour the screen is cleared with before each frame.</summary>
		public void SetBackground(int color)
		{
			background_ = color;
		}

		public void SetSurfaceManager(SurfaceManagerBase manager)
		{
			surfaceManager_ = manager;
			layoutWidth_ = -1;
		}

		public SurfaceManagerBase GetSurfaceManager()
		{
			return surfaceManager_;
		}

		/// <summary>Opens the page in the device's browser; false when there is no address to open.</summary>
		public static bool OpenBrowser(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return false;
			}
			UnityEngine.Application.OpenURL(url);
			return true;
		}

#region Screen

		private IApplication GetApp()
		{
			return display_ != null ? display_ : IApplication.GetCurrentApp();
		}

		/// <summary>Screen width in pixels.</summary>
		public int GetWidth()
		{
			IApplication app = GetApp();
			return app != null ? app.GetWidth() : UnityEngine.Screen.width;
		}

		/// <summary>Screen height in pixels.</summary>
		public int GetHeight()
		{
			IApplication app = GetApp();
			return app != null ? app.GetHeight() : UnityEngine.Screen.height;
		}

		/// <summary>Width the surfaces can use.</summary>
		public int GetWidth2()
		{
			return GetWidth();
		}

		/// <summary>Height the surfaces can use: the screen less a shown status bar.</summary>
		public int GetHeight2()
		{
			return GetHeight() - (IsFullscreen() ? 0 : GetStatusBarHeight());
		}

		public bool IsFullscreen()
		{
			return fullscreen_;
		}

		/// <summary>Height of the device's status bar; none is shown on a fullscreen app.</summary>
		public int GetStatusBarHeight()
		{
			if (statusBarHeight_ < 0)
			{
				statusBarHeight_ = 0;
			}
			return IsFullscreen() ? 0 : statusBarHeight_;
		}

		public bool IsGetStatusBarHeight()
		{
			return statusBarHeight_ >= 0;
		}

		/// <summary>Where the status bar is: 0 at the top.</summary>
		public int GetStatusBarPosition()
		{
			if (statusBarPosition_ < 0)
			{
				statusBarPosition_ = 0;
			}
			return statusBarPosition_;
		}

		public bool IsGetStatusBarPosition()
		{
			return statusBarPosition_ >= 0;
		}

		/// <summary>Whether the debug time skip runs.</summary>
		public bool IsTimeSkip()
		{
			return timeSkip_;
		}

		/// <summary>
		/// Lays the surfaces out again for the banner, when the surface manager has a layout.
		/// </summary>
		public void UpdateAdMobView()
		{
			layoutWidth_ = -1;
		}

		/// <summary>
		/// Paints one frame: the background, then the surfaces with their touch areas, or the forms
		/// when there are no surfaces. Runs on the application thread.
		/// </summary>
		internal void Paint(FormManagerBase manager)
		{
			if (graphics_ == null)
			{
				graphics_ = new Graphics();
			}
			Graphics g = graphics_;
			g.ResetRender();
			g.SetColor(background_);
			g.FillRect(0, 0, GetWidth(), GetHeight());
			if (surfaceManager_ == null)
			{
				manager.Draw(g);
				return;
			}
			// The layout is made again when the screen changed size, and until the first form came.
			if (layoutWidth_ != GetWidth() || layoutHeight_ != GetHeight())
			{
				surfaceManager_.AdjustSurfaceLayout();
				if (manager.GetFormsNum() > 0)
				{
					layoutWidth_ = GetWidth();
					layoutHeight_ = GetHeight();
				}
			}
			surfaceManager_.BeginTouchRegist(g);
			// the touch areas of the last frame go; this frame's drawing registers them anew
			surfaceManager_.ClearTouchComponent();
			surfaceManager_.Draw(g);
			surfaceManager_.EndTouchRegist(g);
			surfaceManager_.DrawComponents(g);
		}

		/// <summary>
		/// Draws the open dialogs over the frame. Runs on the UI thread.
		/// </summary>
		internal void DrawDialogs()
		{
			if (!Dialog.IsOpen())
			{
				return;
			}
			if (dialogGraphics_ == null)
			{
				dialogGraphics_ = new Graphics();
			}
			dialogGraphics_.ResetRender();
			Dialog.DrawOpen(dialogGraphics_, GetWidth(), GetHeight());
		}

#endregion

#region Keys

		/// <summary>
		/// Hands this frame's touches to the surfaces and lets them send their touch events.
		/// </summary>
		internal void ProcessTouch()
		{
			if (surfaceManager_ == null)
			{
				return;
			}
			List<MotionEvent> events = Input.GetMotionEvents();
			java.util.Vector<SurfaceBase> list = surfaceManager_.GetSurfaceList();
			foreach (MotionEvent evt in events)
			{
				for (int i = 0; i < list.Size(); i++)
				{
					list.ElementAt(i).OnReceiveTouchEvent(evt);
				}
			}
			surfaceManager_.DoEvents();
		}

		/// <summary>Whether the device's back key was pressed in this update.</summary>
		internal bool IsBackKeyPulse()
		{
			return backPulse_;
		}

		/// <summary>
		/// Makes the key state of one update: keys pressed since the last one pulse, held keys
		/// that repeat pulse again after REPEAT_DELAY updates and then every REPEAT_INTERVAL.
		/// </summary>
		internal void UpdateKeyState()
		{
			int device = Input.GetKeyState();
			pressed_ |= Input.GetKeyDownState() | (device & ~deviceKeys_);
			deviceKeys_ = device;
			backPulse_ = Input.IsBackKeyDown();
			int held = device | touchKeys_ | clicked_;
			int repeating = device | repeatKeys_;
			keyPulse_ = pressed_;
			keyRepeat_ = pressed_;
			for (int bit = 0; bit < 32; bit++)
			{
				int mask = 1 << bit;
				if ((pressed_ & mask) != 0 || (held & mask) == 0)
				{
					holdUpdates_[bit] = 0;
				}
				else if ((repeating & mask) != 0)
				{
					holdUpdates_[bit]++;
					if (holdUpdates_[bit] >= REPEAT_DELAY && (holdUpdates_[bit] - REPEAT_DELAY) % REPEAT_INTERVAL == 0)
					{
						keyRepeat_ |= mask;
					}
				}
			}
			keyState_ = held | pressed_;
			pressed_ = 0;
			if ((keyPulse_ & KEY_CURSOR) != 0)
			{
				screenCursor_ = !screenCursor_;
			}
		}

		/// <summary>Clicked keys are let go once the update that saw them is over.</summary>
		internal void EndUpdate()
		{
			clicked_ = 0;
		}

		/// <summary>Whether any of the keys is held in this update.</summary>
		public bool CheckKeyState(int key)
		{
			return (keyState_ & key) != 0;
		}

		/// <summary>Whether any of the keys went down in this update.</summary>
		public bool CheckKeyPulse(int key)
		{
			return (keyPulse_ & key) != 0;
		}

		/// <summary>Whether any of the keys went down or repeats in this update.</summary>
		public bool CheckKeyRepeat(int key)
		{
			return (keyRepeat_ & key) != 0;
		}

		/// <summary>The keys held in this update.</summary>
		public int GetKeypadState()
		{
			return keyState_;
		}

		/// <summary>
		/// Takes the pulses of this update and the presses not yet seen, so a form that starts
		/// now does not act on the key that opened it.
		/// </summary>
		public void DecideKeyState()
		{
			ClearKeyBuffer();
		}

		/// <summary>Drops the pulses of this update and the presses not yet seen.</summary>
		public void ClearKeyBuffer()
		{
			keyPulse_ = 0;
			keyRepeat_ = 0;
			pressed_ = 0;
		}

		/// <summary>Presses and lets go the keys: they pulse in the next update.</summary>
		public void KeyClick(int key)
		{
			pressed_ |= key;
			clicked_ |= key;
		}

		/// <summary>Holds the keys down until KeyUp; with repeat they repeat while held.</summary>
		public void KeyDown(int key, bool repeat)
		{
			pressed_ |= key & ~touchKeys_;
			touchKeys_ |= key;
			if (repeat)
			{
				repeatKeys_ |= key;
			}
			else
			{
				repeatKeys_ &= ~key;
			}
		}

		public void KeyUp(int key)
		{
			touchKeys_ &= ~key;
			repeatKeys_ &= ~key;
		}

		/// <summary>Whether the screen cursor mode (KEY_CURSOR) is on.</summary>
		public bool IsScreenCursor()
		{
			return screenCursor_;
		}

		/// <summary>Button picture of the OK key: 0 is the a button.</summary>
		public int GetJoystickKeyOK()
		{
			return joystickKeyOK_;
		}

		/// <summary>Button picture of the cancel key: 1 is the b button.</summary>
		public int GetJoystickKeyCancel()
		{
			return joystickKeyCancel_;
		}

#endregion

#region Soft labels

		/// <summary>Sets the soft labels: left, right and the third and fourth.</summary>
		public void SetSoftLabel(string left, string right, string soft3, string soft4)
		{
			softLabels_[0] = left;
			softLabels_[1] = right;
			softLabels_[2] = soft3;
			softLabels_[3] = soft4;
		}

		/// <summary>
		/// The labels set last take effect: soft key presses made under the old labels are
		/// dropped.
		/// </summary>
		public void UpdateSoftLabel()
		{
			int soft = (int)(Keys.Soft1 | Keys.Soft2 | Keys.Soft3 | Keys.Soft4);
			pressed_ &= ~soft;
			keyPulse_ &= ~soft;
			keyRepeat_ &= ~soft;
		}

		public string GetSoftLabel(int index)
		{
			return softLabels_[index];
		}

		public string GetSoftLabelL()
		{
			return softLabels_[0];
		}

		public string GetSoftLabelR()
		{
			return softLabels_[1];
		}

#endregion
	}
}
