using java.lang;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;

namespace form
{
	/// <summary>
	/// Base of the game's forms: keeps the shared singletons (app data, canvas, view, pad, form
	/// manager) and the text, window and dialog helpers every screen uses.
	/// </summary>
	public class MyFormBase : FormBase
	{
		/// <summary>
		/// Yes/No button labels, split by a tab.
		/// </summary>
		public const string BUTTONSTR_HAI_IIE = "はい\tいいえ";

		/// <summary>
		/// Height of the title band at the top of a DrawWindow window.
		/// </summary>
		public const int WINDOW_TITLE_HEIGHT = 16;

		public AppData apdat_;
		public IApplication app_;
		public Canvas canvas_;
		public GameView view_;
		public GamePad pad_;
		public FormManager formMan_;
		/// <summary>
		/// The dialog this form pushed last; its result_ is read when this form resumes.
		/// </summary>
		public SubForm dialog_;
		/// <summary>
		/// The answer this form hands back to the form below it when it pops; -1 means none.
		/// </summary>
		public int result_ = -1;
		public int loopCounter_;
		/// <summary>
		/// Counts Draw calls, for blinking marks.
		/// </summary>
		public int draw_;

		public MyFormBase(int id) : base(id)
		{
		}

		public override bool Init()
		{
			base.Init();
			apdat_ = AppData.GetInstance();
			app_ = IApplication.GetCurrentApp();
			canvas_ = Canvas.GetInstance();
			view_ = GameView.GetInstance();
			pad_ = GamePad.GetInstance();
			formMan_ = FormManager.GetInstance();
			draw_ = 0;
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			draw_ = (draw_ + 1) % int.MaxValue;
		}

		/// <summary>
		/// The settings every screen shares, kept in the system save: BGM volume (ints[3]),
		/// effect volume (ints[4]) and vibration (ints[16], 1 on).
		/// </summary>
		public override int GetTouchValue(int type, int index)
		{
			AppData apdat = AppData.GetInstance();
			switch (type & unchecked((int)0xFFFF0000))
			{
				case GameView.VALUE_BGM_VOLUME:
					return (int)apdat.sysSave_.ints[3];
				case GameView.VALUE_SE_VOLUME:
					return (int)apdat.sysSave_.ints[4];
				case GameView.VALUE_VIBRATION:
					return (int)apdat.sysSave_.ints[16];
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			AppData apdat = AppData.GetInstance();
			switch (type & unchecked((int)0xFFFF0000))
			{
				case GameView.VALUE_BGM_VOLUME:
					apdat.sysSave_.ints[3] = (SecureInt)value;
					// the music playing now follows the new volume
					SoundPlayer.GetInstance().SetVolume(0, value * 51);
					return;
				case GameView.VALUE_SE_VOLUME:
					apdat.sysSave_.ints[4] = (SecureInt)value;
					return;
				case GameView.VALUE_VIBRATION:
					apdat.sysSave_.ints[16] = (SecureInt)value;
					return;
			}
			base.SetTouchValue(type, value);
		}

		/// <summary>
		/// The game view hands each touch to the top form first; true lets the view handle it.
		/// </summary>
		public virtual bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}

		/// <summary>
		/// True while this form is the top form, so it takes the keys.
		/// </summary>
		public bool Active()
		{
			return formMan_ != null && formMan_.GetTopForm() == this;
		}

#region Dialogs
		/// <summary>
		/// Shows a message with one button over this form. It is not kept in dialog_: the form
		/// reads no answer from it, only from its own questions.
		/// </summary>
		public bool Push(string text)
		{
			return Push(SubForm.MakeDialog(text));
		}

		/// <summary>
		/// Shows a dialog with tab-separated buttons; its result_ is the chosen index.
		/// </summary>
		public bool Push(string text, string buttons)
		{
			dialog_ = SubForm.MakeDialog(text, buttons);
			return Push(dialog_);
		}

		public bool Push(string text, string buttons, int defaultSelect)
		{
			dialog_ = SubForm.MakeDialog(text, buttons, defaultSelect);
			return Push(dialog_);
		}

		/// <summary>
		/// Closes this form and hands result to the form below through result_.
		/// </summary>
		public bool Pop(int result)
		{
			result_ = result;
			return Pop();
		}
#endregion

#region Soft labels and commands
		/// <summary>
		/// Sets the soft labels by index into AppData.softLabels_; -1 leaves label 3 or 4 empty.
		/// </summary>
		public virtual void SetSoftLabel(int left, int right, int soft3 = -1, int soft4 = -1)
		{
			base.SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], soft3 == -1 ? null : AppData.softLabels_[soft3], soft4 == -1 ? null : AppData.softLabels_[soft4]);
		}

		public virtual int[] DrawCommand(Graphics g, string str, int x, int y, bool active, bool cursor)
		{
			return DrawCommand(g, str, x, y, 0, active, 1, cursor);
		}

		public virtual int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor)
		{
			return DrawCommand(g, str, x, y, anchor, active, 1, cursor);
		}

		public virtual int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
		{
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
		}

		public virtual int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor)
		{
			return apdat_.DrawCommand(g, str, x, y, w, anchor, active, cursor, this, loopCounter_);
		}

		/// <summary>
		/// A command whose text takes selectTextColor while it is highlighted.
		/// </summary>
		public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, int selectTextColor)
		{
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_, selectTextColor);
		}
#endregion

#region Window
		/// <summary>
		/// Draws a window of width x height centred on the 240x240 layout area, with the title in a
		/// band at its top. margin, top and bottom inset the content area from the sides, from
		/// under the title band and from the bottom. Flag 8 in option hides the page number.
		/// Returns {top, right, bottom, left, width, height} of the window followed by
		/// {top, right, bottom, left, width, height} of the content area; the array is new on each
		/// call.
		/// </summary>
		public int[] DrawWindow(Graphics g, int width, int height, string title, int margin, int top, int bottom, int option)
		{
			return DrawWindow(g, width, height, title, margin, top, bottom, option, 0, 1);
		}

		public int[] DrawWindow(Graphics g, int width, int height, string title, int margin, int top, int bottom, int option, int page, int pagesNum)
		{
			int x = 120 - width / 2;
			int y = 120 - height / 2;
			apdat_.DrawBox(g, x, y, x + width, y + height);
			int titleH = 0;
			if (title != null && StringEx.Length(title) > 0)
			{
				titleH = WINDOW_TITLE_HEIGHT;
				g.SetColor(112, 77, 77);
				g.FillRect(x + 2, y + 2, width - 4, titleH - 2);
				g.SetColor(255, 255, 255);
				// 34: centred both ways
				g.DrawString(title, x + width / 2, y + 1 + titleH / 2, 34);
			}
			int[] rect = new int[12];
			rect[0] = y;
			rect[1] = x + width;
			rect[2] = y + height;
			rect[3] = x;
			rect[4] = width;
			rect[5] = height;
			rect[6] = y + titleH + top;
			rect[7] = x + width - margin;
			rect[8] = y + height - bottom;
			rect[9] = x + margin;
			rect[10] = rect[7] - rect[9];
			rect[11] = rect[8] - rect[6];
			// Page number at the right of the footer when the content has more than one page.
			if (pagesNum > 1 && (option & 8) == 0)
			{
				g.SetColor(30, 30, 30);
				// 4: right-aligned
				g.DrawString((page + 1) + "/" + pagesNum, rect[7], GetBoxFooterY(rect[8]), 4);
			}
			return rect;
		}

		/// <summary>
		/// Text y of the header row above a window's content top.
		/// </summary>
		public static int GetBoxHeaderY(int contentTop)
		{
			return contentTop - 17;
		}

		/// <summary>
		/// Text y of the footer row below a window's content bottom.
		/// </summary>
		public static int GetBoxFooterY(int contentBottom)
		{
			return contentBottom + 5;
		}
#endregion

#region Text
		public static string LT(string text)
		{
			return Language.LT(text);
		}

		/// <summary>
		/// Translates text and fills its &lt;0&gt;, &lt;1&gt;... with the tab-separated args.
		/// </summary>
		public static string LT(string text, string args)
		{
			return Language.LT(text, args);
		}

		public static string LT(string text, long arg)
		{
			return Language.LT(text, JString.ValueOf(arg));
		}

		public string Replace(string text, string args)
		{
			return StringUtil.Replace(text, args);
		}

		/// <summary>
		/// True when the game runs in Japanese.
		/// </summary>
		public static bool Jp()
		{
			return Language.Japanese();
		}

		/// <summary>
		/// The layout adjustment for a text: only other languages need it, Japanese texts fit as
		/// they are.
		/// </summary>
		public string LF(string layout)
		{
			return Jp() ? null : layout;
		}

		/// <summary>
		/// The value with a comma every three digits, e.g. 1234567 gives "1,234,567".
		/// </summary>
		public static string Comma(long value)
		{
			return AppData.CommaSeparate(value);
		}

		/// <summary>
		/// An amount of money in the game's currency.
		/// </summary>
		public static string YEN(long value)
		{
			return LT("<0>円", Comma(value));
		}

		/// <summary>
		/// A count; with comma it has thousands separators.
		/// </summary>
		public static string Unit(long value, bool comma)
		{
			return comma ? Comma(value) : JString.ValueOf(value);
		}

		/// <summary>
		/// The value right-aligned to len characters with spaces, e.g. (5, 2) gives " 5".
		/// </summary>
		public static string Format(long value, int len)
		{
			return Format(value, len, ' ');
		}

		/// <summary>
		/// The value right-aligned to len characters with pad, e.g. (5, 2, '0') gives "05".
		/// </summary>
		public static string Format(long value, int len, char pad)
		{
			return StringUtil.FormatString(JString.ValueOf(value), len, pad);
		}

		/// <summary>
		/// Packs a touch value kind (high 16 bits) with a value (low 16 bits).
		/// </summary>
		public int Tv(int type, int value)
		{
			return type | ((short)value & 0xffff);
		}
#endregion
	}
}
