using java.lang;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;

namespace form
{
	/// <summary>
	/// The error report screen ("SP送信"): shows the error and the kept error log, and on "送信"
	/// hands them to the device's mailer for the player to send to support. Main pushes it alone
	/// after an error; the system menu pushes it to send the kept log.
	/// </summary>
	public class SpForm : MyFormBase
	{
		public const int FORM_ID = 8;

		/// <summary>
		/// Subject of the report mail.
		/// </summary>
		public const string MAIL_SUBJECT = "エラー情報";

		private const int COMMAND_SEND = 0;
		private const int COMMAND_CLOSE = 1;

		/// <summary>
		/// The report: the error (if any) followed by the kept error log.
		/// </summary>
		private string report_;
		private int select_;
		private bool sent_;

		/// <summary>
		/// Reports the error log kept in the system save.
		/// </summary>
		public SpForm() : this(null)
		{
		}

		/// <summary>
		/// Reports error together with the kept error log.
		/// </summary>
		public SpForm(System.Exception error) : base(FORM_ID)
		{
			AppData appData = AppData.GetInstance();
			string log = (appData.sysSave_ != null) ? (string)appData.sysSave_.strs[5] : string.Empty;
			report_ = (error != null) ? error + "\n" + log : log;
		}

		/// <summary>
		/// Opens the report for error; with alone the forms on the stack are closed first, so the
		/// report is the only screen.
		/// </summary>
		public static void Show(System.Exception error, bool alone)
		{
			FormManager formManager = FormManager.GetInstance();
			if (alone)
			{
				formManager.RemoveAllForms();
			}
			formManager.Push(new SpForm(error));
		}

		public override string ToString()
		{
			return "SpForm:" + select_ + "," + sent_;
		}

		public override bool Init()
		{
			base.Init();
			select_ = COMMAND_SEND;
			sent_ = false;
			SetSoftLabel(0, 0, -1, -1);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			if (canvas_.CheckKeyRepeat(1 << 17) || canvas_.CheckKeyRepeat(1 << 19))
			{
				select_ = 1 - select_;
			}
			if (!canvas_.CheckKeyPulse(1048576))
			{
				return true;
			}
			if (select_ == COMMAND_SEND)
			{
				native.AppPlugin.LaunchMailer(LT(MAIL_SUBJECT), report_);
				sent_ = true;
				select_ = COMMAND_CLOSE;
				return true;
			}
			return Close();
		}

		/// <summary>
		/// Closes the report; when it was the last screen the application ends.
		/// </summary>
		private bool Close()
		{
			if (formMan_.GetFormsNum() <= 1)
			{
				app_.Terminate();
			}
			return Pop();
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			view_.BeginWindow(g);
			try
			{
				int[] rect = DrawWindow(g, 220, 220, LT("エラー情報"), 8, 8, 24, 0);
				// a long report is cut at the window's text area, above the commands
				g.SetClip(rect[9], rect[6], rect[10], rect[11]);
				TextLayout.Draw(g, report_, rect[9], rect[6], rect[10], rect[11], Graphics.GetColorOfRGB(30, 30, 30), 0, 0);
				g.ClearClip();
				int y = GetBoxFooterY(rect[8]);
				g.SetColor(30, 30, 30);
				string send = sent_ ? LT("送信済み") : LT("送信");
				int[] r = DrawCommand(g, send, 80, y, 2, select_ == COMMAND_SEND, 6, select_ == COMMAND_SEND);
				surface.GameView.AddTouch(g, 2, r[0], r[1], r[2], r[3], 131072 | COMMAND_SEND, bririlin.unity.surface.TouchOption.Create(2));
				r = DrawCommand(g, LT("閉じる"), 160, y, 2, select_ == COMMAND_CLOSE, 6, select_ == COMMAND_CLOSE);
				surface.GameView.AddTouch(g, 2, r[0], r[1], r[2], r[3], 131072 | COMMAND_CLOSE, bririlin.unity.surface.TouchOption.Create(2));
			}
			finally
			{
				view_.EndWindow();
			}
		}

		public override int GetTouchValue(int type, int index)
		{
			if ((type & unchecked((int)0xFFFF0000)) == 0x20000)
			{
				return select_;
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			if ((type & unchecked((int)0xFFFF0000)) == 0x20000)
			{
				select_ = value;
				return;
			}
			base.SetTouchValue(type, value);
		}

		public override bool ProcessBackKey()
		{
			return Close();
		}
	}
}
