using System.Collections.Generic;
using System.Diagnostics;

using bririlin.unity.util;

namespace bririlin.unity.ui
{
	/// <summary>
	/// A message box over the screen with one to three buttons. Show() returns only when a button
	/// was chosen: the game waits while the engine's frames go on, and each frame the open dialogs
	/// are drawn and take the taps on their buttons (Return picks the first button, Escape the
	/// last).
	/// </summary>
	public class Dialog
	{
		// Dialog types.
		public const int TYPE_INFO = 0;
		public const int TYPE_WARNING = 1;
		public const int TYPE_ERROR = 2;
		public const int TYPE_YES_NO = 3;
		public const int TYPE_YES_NO_CANCEL = 4;

		// Results of the buttons.
		public const int BUTTON_OK = 1;
		public const int BUTTON_CANCEL = 2;
		public const int BUTTON_YES = 4;
		public const int BUTTON_NO = 8;

		// Layout in screen pixels.
		private const int MARGIN = 8;
		private const int LINE_H = 16;
		private const int BUTTON_H = 24;
		private const int MAX_W = 224;

		/// <summary>Called with the result when a dialog opened with a callback is answered.</summary>
		public delegate void OnResultMethod(int result);

		/// <summary>The helper process the last ShowUnityDialog started; none runs here.</summary>
		public static Process LastProcess { get; private set; }

		private static readonly List<Dialog> open_ = new List<Dialog>();
		// the engine frame whose tap or key an open dialog took
		private static int inputFrame_ = -1;

		private int type_;
		private string title_;
		private string text_ = "";
		private string[] buttons_;
		private int[] results_;
		private int result_;
		private bool answered_;
		private OnResultMethod onResult_;
		private Rectangle[] buttonRects_;

		public Dialog(int type, string title)
		{
			type_ = type;
			title_ = title ?? "";
			switch (type)
			{
			case TYPE_YES_NO:
				buttons_ = new string[] { Language.LT("はい", ""), Language.LT("いいえ", "") };
				results_ = new int[] { BUTTON_YES, BUTTON_NO };
				break;
			case TYPE_YES_NO_CANCEL:
				buttons_ = new string[] { Language.LT("はい", ""), Language.LT("いいえ", ""), Language.LT("中止", "") };
				results_ = new int[] { BUTTON_YES, BUTTON_NO, BUTTON_CANCEL };
				break;
			default:
				buttons_ = new string[] { Language.LT("了解", "") };
				results_ = new int[] { BUTTON_OK };
				break;
			}
			buttonRects_ = new Rectangle[buttons_.Length];
		}

		public void SetText(string text)
		{
			text_ = text ?? "";
		}

		/// <summary>
		/// Opens the dialog and waits until a button is chosen; returns its result (BUTTON_*).
		/// </summary>
		public int Show()
		{
			Open();
			IApplication app = IApplication.GetCurrentApp();
			app.WaitDialog(this);
			return result_;
		}

		/// <summary>
		/// Opens the dialog without waiting; onResult gets the result when a button is chosen.
		/// </summary>
		public void Show(OnResultMethod onResult)
		{
			onResult_ = onResult;
			Open();
		}

		/// <summary>
		/// Shows a message of the engine's dialog helper; args are its kind and parameters. The
		/// helper program is not started here (LastProcess stays null): the kind and the parameters
		/// are shown in a dialog instead.
		/// </summary>
		public static void ShowUnityDialog(object[] args)
		{
			ShowUnityDialog(null, args);
		}

		public static void ShowUnityDialog(OnResultMethod onResult, object[] args)
		{
			LastProcess = null;
			string text = "";
			for (int i = 1; i < args.Length; i++)
			{
				text += (i > 1 ? "\n" : "") + args[i];
			}
			Dialog dialog = new Dialog(TYPE_INFO, args.Length > 0 ? "" + args[0] : "");
			dialog.SetText(text);
			dialog.Show(onResult);
		}

		private void Open()
		{
			lock (open_)
			{
				answered_ = false;
				if (!open_.Contains(this))
				{
					open_.Add(this);
				}
			}
		}

		/// <summary>Chooses the button: the dialog closes with its result.</summary>
		public void Answer(int index)
		{
			lock (open_)
			{
				if (answered_ || index < 0 || index >= results_.Length)
				{
					return;
				}
				result_ = results_[index];
				answered_ = true;
				open_.Remove(this);
			}
			if (onResult_ != null)
			{
				onResult_(result_);
			}
		}

		public bool IsAnswered()
		{
			return answered_;
		}

		public int GetResult()
		{
			return result_;
		}

		public string GetTitle()
		{
			return title_;
		}

		public string GetText()
		{
			return text_;
		}

		/// <summary>The labels of the buttons, left to right.</summary>
		public string[] GetButtons()
		{
			return buttons_;
		}

		/// <summary>
		/// Where the buttons were drawn last, in screen pixels from the top-left corner; an entry
		/// is null until the dialog is first drawn.
		/// </summary>
		public Rectangle[] GetButtonRects()
		{
			return buttonRects_;
		}

		/// <summary>The dialogs open now, the newest last.</summary>
		public static Dialog[] GetOpenDialogs()
		{
			lock (open_)
			{
				return open_.ToArray();
			}
		}

		public static bool IsOpen()
		{
			lock (open_)
			{
				return open_.Count > 0;
			}
		}

		/// <summary>
		/// Whether this frame's taps and keys belong to an open dialog or text-entry panel, as
		/// on a device, where they cover the screen: the game under them gets none.
		/// </summary>
		internal static bool HasInput()
		{
			return inputFrame_ == UnityEngine.Time.frameCount || native.BririlinPlugin.IsFepPanelOpen();
		}

		/// <summary>
		/// Gives this frame's tap or key to the newest open dialog. Runs on the UI thread.
		/// </summary>
		internal static void ProcessInput()
		{
			Dialog dialog;
			lock (open_)
			{
				if (open_.Count == 0)
				{
					return;
				}
				dialog = open_[open_.Count - 1];
			}
			inputFrame_ = UnityEngine.Time.frameCount;
			if (UnityEngine.Input.GetMouseButtonUp(0))
			{
				int x = (int)UnityEngine.Input.mousePosition.x;
				int y = UnityEngine.Screen.height - (int)UnityEngine.Input.mousePosition.y;
				for (int i = 0; i < dialog.buttonRects_.Length; i++)
				{
					if (dialog.buttonRects_[i] != null && dialog.buttonRects_[i].Contains(x, y))
					{
						dialog.Answer(i);
						return;
					}
				}
			}
			if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Return))
			{
				dialog.Answer(0);
			}
			else if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
			{
				dialog.Answer(dialog.buttons_.Length - 1);
			}
		}

		/// <summary>
		/// Draws the open dialogs, oldest first, centred on a screen of width x height pixels, and
		/// keeps where their buttons are.
		/// </summary>
		internal static void DrawOpen(Graphics g, int width, int height)
		{
			foreach (Dialog dialog in GetOpenDialogs())
			{
				dialog.Draw(g, width, height);
			}
		}

		private void Draw(Graphics g, int width, int height)
		{
			string[] lines = text_.Replace("<br>", "\n").Split('\n');
			int w = width - MARGIN * 2 < MAX_W ? width - MARGIN * 2 : MAX_W;
			int h = MARGIN + LINE_H * (lines.Length + 1) + MARGIN + BUTTON_H + MARGIN;
			int x = (width - w) / 2;
			int y = (height - h) / 2;
			// The buttons sit side by side under the text; their places are kept first, so a
			// tap finds them even if drawing fails.
			int bw = (w - MARGIN * (buttons_.Length + 1)) / buttons_.Length;
			int by = y + h - MARGIN - BUTTON_H;
			for (int i = 0; i < buttons_.Length; i++)
			{
				buttonRects_[i] = new Rectangle(x + MARGIN + i * (bw + MARGIN), by, bw, BUTTON_H);
			}
			// Window, title and text.
			g.SetColor(0, 0, 0, 192);
			g.FillRect(0, 0, width, height);
			g.SetColor(250, 250, 225);
			g.FillRect(x, y, w, h);
			g.SetColor(44, 21, 10);
			g.DrawRect(x, y, w - 1, h - 1);
			int ty = y + MARGIN;
			g.DrawString(title_, x + MARGIN, ty);
			foreach (string line in lines)
			{
				ty += LINE_H;
				g.DrawString(line, x + MARGIN, ty);
			}
			for (int i = 0; i < buttons_.Length; i++)
			{
				Rectangle r = buttonRects_[i];
				g.SetColor(48, 181, 236);
				g.FillRect(r.X, r.Y, r.Width, r.Height);
				g.SetColor(255, 255, 255);
				g.DrawString(buttons_[i], r.X + r.Width / 2, r.Y + r.Height / 2, Graphics.HCENTER | Graphics.VCENTER);
			}
		}
	}
}
