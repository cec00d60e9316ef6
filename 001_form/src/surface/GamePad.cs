using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace surface
{
	/// <summary>
	/// Singleton surface for the pad under (or, in mode 2, beside) the game view: it shows the left
	/// and right soft labels as buttons and turns a tap on one into that soft key's click.
	/// Mode 0 is the full pad, mode 1 the plain strip of soft keys, mode 2 soft keys at the sides.
	/// </summary>
	public class GamePad : SurfaceBase
	{
		/// <summary>
		/// Pad heights at scale 100 for the full pad, the plain strip and the least plain strip.
		/// </summary>
		public static int SIZE_FULL = 160;
		public static int SIZE_PLAIN = 65;
		public static int SIZE_PLAIN_MIN = 40;

		/// <summary>
		/// Width of a side soft key in mode 2, at scale 100.
		/// </summary>
		public const int SIDE_WIDTH = 82;

		/// <summary>
		/// Touch id of a soft key; the component value is the key id (GameView.KEYID_SOFT1/2).
		/// </summary>
		public const int ID_SOFTKEY = 1;

		internal static GamePad instance_;
		internal static Image[] images_;

		public int mode_;
		/// <summary>
		/// True hides the pad and its touch marks.
		/// </summary>
		public bool hide_;
		/// <summary>
		/// True draws the touch areas and the last touch point (a debugging aid).
		/// </summary>
		public bool visibleTouchRange_;

		private GamePad()
		{
			mode_ = 1;
			SetScaleRatio(IApplication.GetCurrentApp().GetScaleRatio(false));
		}

		public static GamePad GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new GamePad();
			}
			return instance_;
		}

		/// <summary>
		/// Loads the pad's button image from the system archive when it has one.
		/// </summary>
		public static void Load(JarInflater jar)
		{
			images_ = new Image[1];
			if (jar.GetSize("gamepad.png") != -1)
			{
				images_[0] = Image.Load(jar.GetData("gamepad.png"), Image.Format.UNKNOWN, Image.Filter.UNKNOWN);
			}
		}

		public int GetMode()
		{
			return mode_;
		}

		public void SetMode(int mode)
		{
			mode_ = mode;
		}

		public override bool IsGameSurface()
		{
			return false;
		}

		public override void RotateClear()
		{
			ClearTouchComponent();
		}

		protected override void OnTouchEvent(TouchEvent e)
		{
			TouchComponent c = e.component;
			if (c.id == ID_SOFTKEY && e.type == TouchEvent.TOUCHEVENT_CLICK)
			{
				Canvas.GetInstance().KeyClick(1 << c.value);
			}
		}

		public override void Draw(Graphics g)
		{
			if (hide_)
			{
				return;
			}
			Canvas canvas = Canvas.GetInstance();
			GameView view = GameView.GetInstance();
			float ratio = GetScaleRatio() / 100f;
			// Pad-local units: the surface spans the screen, the keys sit outside the view.
			int width = (int)(GetWidth() / ratio);
			int height = (int)(GetHeight() / ratio);
			int[] keys;
			if (mode_ == 2)
			{
				int top = (int)((view.GetY() - GetY()) / ratio);
				int h = (int)(view.GetHeight() / ratio);
				keys = new int[] { 0, top, SIDE_WIDTH, h, width - SIDE_WIDTH, top, SIDE_WIDTH, h };
			}
			else
			{
				int top = (int)((view.GetY() + view.GetHeight() - GetY()) / ratio);
				int h = height - top;
				keys = new int[] { 0, top, width / 2, h, width / 2, top, width - width / 2, h };
			}
			string[] labels = { canvas.GetSoftLabelL(), canvas.GetSoftLabelR() };
			int[] keyIds = { GameView.KEYID_SOFT1, GameView.KEYID_SOFT2 };
			g.PushMatrix(Matrix.Scale(ratio, ratio, 0f, 0f));
			try
			{
				for (int i = 0; i < 2; i++)
				{
					int x = keys[i * 4];
					int y = keys[i * 4 + 1];
					int w = keys[i * 4 + 2];
					int h = keys[i * 4 + 3];
					if (h <= 0 || w <= 0)
					{
						continue;
					}
					g.SetColor(40, 40, 48);
					g.FillRect(x, y, w, h);
					if (labels[i] == null || labels[i].Length == 0)
					{
						continue;
					}
					g.SetColor(CheckTouch(ID_SOFTKEY, keyIds[i]) ? 255 : 200, 200, 200);
					// 34: centred both ways
					g.DrawString(labels[i], x + w / 2, y + h / 2, 34);
					AddTouchComponent(ID_SOFTKEY, x, y, w, h, keyIds[i], null);
				}
			}
			finally
			{
				g.PopMatrix();
			}
		}
	}
}
