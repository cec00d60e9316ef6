/*
 * Shows a modal message box over the current screen and reports which button closed it. Callers
 * push it with Start, poll IsEnd, then read GetResult. The answer sits in the static
 * dialogResult_, so only one dialog's answer is kept at a time. The constructor builds button
 * labels and result codes from the style and an optional comma-separated list. Update moves a
 * wrapping selection and records the choice, and Draw centres the window and buttons and registers
 * touch areas that reach selection and OK through the base class.
 */
using System;
using java = bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.util;
namespace bririlin.unity.form {
	public class DialogForm : LibraryFormBase {
		// Dialog types: one OK button, or yes (4) and no (8).
		public const int STYLE_OK = 0;
		public const int STYLE_YESNO = 3;

		// 終了の時にresultをとる
		public static int dialogResult_;

		private const int FRAME_MAX = 24;
		private int frame_;
		private bool end_ = false;

		public int number_ = 0;
		/// <summary>
		/// Stays -99 until a choice is made; OK stores the chosen button's code and the back key
		/// stores -1.
		/// </summary>
		public int result_ = -99;
		private string title_;
		private string message_;
		private ui.TextLayout textLay_;

		private int buttonWidth_;
		private int[] buttonResults_;
		private string[] buttonTexts_;

		private const int TITLE_H = 21;
		private const int MESSAGE_H = 89;
		private const int FOOTER_H = 21;
		private const int WINDOW_W = 200;
		private const int WINDOW_H = 131;
		public static void Start(int type, string title, string message, string cmds) {
			ui.IApplication.GetCurrentApp().GetFormManager().Push(new DialogForm(type, title, message, cmds));
		}
		public static bool IsEnd() {
			// Reports finished once no dialog (id 203) is left on the stack, so a form pushed over
			// an open dialog does not count as finished.
			var manager = ui.IApplication.GetCurrentApp().GetFormManager();
			for(var i = 0; i < manager.GetFormsNum(); i++) {
				if (manager.GetForm(i).id_ == FORMID_DIALOG) return false;
			}
			return true;
		}
		public static int GetResult() {
			return dialogResult_;
		}
		public DialogForm(int type, string title, string message, string cmds)
				:base(FORMID_DIALOG){
			dialogResult_ = result_;
			title_ = title;
			message_ = message;
			switch (type) {
			case STYLE_OK:
			case 1:
			case 2:
				if(cmds == null) {
					buttonTexts_ = new string[]{Language.LT("了解", "")};
				} else {
					buttonTexts_ = StringUtil.Split(cmds, ",");
				}
				// Types 0 to 2 have a single result, 1, which every label returns.
				buttonResults_ = new int[buttonTexts_.Length];
				for(var i = 0; i < buttonResults_.Length; i++)
					buttonResults_[i] = ui.Dialog.BUTTON_OK;
				break;
			case STYLE_YESNO:
				if(cmds == null) {
					buttonTexts_ = new string[]{Language.LT("はい", ""), Language.LT("いいえ", "")};
				} else {
					buttonTexts_ = StringUtil.Split(cmds, ",");
				}
				buttonResults_ = new int[]{ui.Dialog.BUTTON_YES, ui.Dialog.BUTTON_NO};
				break;
			case 4:
				if(cmds == null) {
					buttonTexts_ = new string[]{Language.LT("はい", ""), Language.LT("いいえ", ""), Language.LT("中止", "")};
				} else {
					buttonTexts_ = StringUtil.Split(cmds, ",");
				}
				buttonResults_ = new int[]{ui.Dialog.BUTTON_YES, ui.Dialog.BUTTON_NO, ui.Dialog.BUTTON_CANCEL};
				break;
			// Any other style with a list returns each label's index, so "A,B,C" gives 0, 1 and 2.
			default:
				if(cmds == null) {
					buttonTexts_ = new string[]{Language.LT("了解", "")};
					buttonResults_ = new int[]{ui.Dialog.BUTTON_OK};
				} else {
					buttonTexts_ = StringUtil.Split(cmds, ",");
					buttonResults_ = new int[buttonTexts_.Length];
					for(var i = 0; i < buttonResults_.Length; i++)
						buttonResults_[i] = i;
				}
				break;
			}
			// One button is 100 wide; several share 192, capped at 100, so two get 96 each and
			// three get 64.
			buttonWidth_ = 100;
			if(buttonTexts_.Length > 1) {
				buttonWidth_ = 192 / buttonTexts_.Length;
				if(buttonWidth_ > 100) buttonWidth_ = 100;
			}
			textLay_ = new ui.TextLayout(true, true);
			textLay_.SetSize(WINDOW_W, MESSAGE_H - 8);
			textLay_.SetLineSpace(6);
			textLay_.SetColor(Graphics.GetColorOfRGB(0x2c, 0x15, 0x0a));
			textLay_.SetText(message_);
			textLay_.Flush();
		}

		// Formstatus.AppInit
		public override bool Init() {
			base.Init();
			select_ = 0;
			frame_ = 0;
			SetSoftLabel("", "戻る");
			return true;
		}
		// Formstatus.AppMove
		public override bool Update() {
			base.Update();
			// 何か無駄なので終了したら早期リターン
			if(end_) return Pop();
			frame_ = (frame_ + 1) % FRAME_MAX;
			// ボタンのアップデート
			var n = buttonTexts_.Length;
			if(1 < n) {
				// Wraps at both ends: with three buttons, left from 0 goes to 2 and right from 2
				// goes to 0.
				if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) select_ = ((select_ - 1 + n) %n);
				if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) select_ = ((select_ + 1 + n) %n);
			}
			// A released touch area also clicks KEY_OK through the base class, after writing any
			// selection its value carries.
			if(canvas_.CheckKeyPulse(Canvas.KEY_OK) == true) {
				result_ = buttonResults_[select_];
				// 静的の結果にセットする
				dialogResult_ = result_;
				end_ = true;
				return true;
			}
			if(IsPushSoftLabel("戻る")) {
				result_ = -1;
				// 静的の結果にセットする
				dialogResult_ = result_;
				end_ = true;
				return true;
			}
			return true;
		}
		// Formstatus.AppDraw
		public override void Draw(ui.Graphics g) {
			// 終了していたら早期リターン
			if(end_) return;
			// 現在の原点を退避
			var x = g.GetOriginX();
			var y = g.GetOriginY();
			g.SetOrigin(0, 0);
			var x0 = app_.GetWidth();
			var y0 = app_.GetHeight();
			var ratio = app_.GetScaleRatio();
			var rect = g.GetRenderRect();
			// The render rectangle's size wins over the app size; x0 / ratio * 100 gives the
			// logical size the layout below uses.
			if(x0 != rect[2]) x0 = (int)rect[2];
			if(y0 != rect[3]) y0 = (int)rect[3];
			var scrw = x0/ratio*100f;
			var scrh = y0/ratio*100f;
			// スクリーンを塗りつぶす
			g.SetColor(0, 0, 0, 192);
			g.FillRect(0, 0, scrw, scrh);
			var x1 = scrw/2 - WINDOW_W/2;
			var y1 = scrh/2 - WINDOW_H/2;
			// ウィンドウ枠
			R.Library.Kairolib.Window.DrawRectLayer(g, x1-8, y1-8, WINDOW_W+16, WINDOW_H+16, 0, 0);
			R.Library.Kairolib.Window.DrawHorizontalLayer(g, x1,    y1, WINDOW_W,0,   0x9);
			//背景色指定(黄色)
			g.SetColor(250,250,225);
			g.DrawString(title_, scrw/2, y1+5, Graphics.HCENTER);
			textLay_.Draw(g, x1, y1+TITLE_H+4);
			// フッターの描画
			for(var i = 0; i < buttonTexts_.Length; ++i) {
				// Centres the row of buttons: two buttons of 96 start at x1+4 and x1+100.
				var bx1 = x1+(WINDOW_W-buttonWidth_)/2-(buttonTexts_.Length-1)*buttonWidth_/2+i*buttonWidth_;
				var by2 = y1+TITLE_H+MESSAGE_H+1;
				R.Library.Kairolib.Window.DrawHorizontalLayer(
					g, bx1, by2, buttonWidth_, (select_ == i) ? 2 : 1, 0);
					TextLayout.Draw(
						g, buttonTexts_[i], bx1, by2, buttonWidth_, 16, (select_ == i) ? Graphics.GetColorOfRGB(48, 181, 236) : Graphics.GetColorOfRGB(0x2c, 0x15, 0x0a), 6, 34);
					// 3つ以上ある場合はマルチプルで1ボタンがタッチできるようにする
					if(2 < buttonTexts_.Length) {
						// Each area starts 12 above its button and is 40 tall; its value carries
						// VALUE_SELECT and the index, so a touch moves the selection there.
						AddTouch(ID_DLGCMD, (int)bx1, (int)by2-12, buttonWidth_, 40, VALUE_SELECT | i);
					}
			}
			// A single button takes a full-screen touch with value 0, which writes no selection
			// and only clicks OK.
			if(buttonTexts_.Length <= 1) {
				// 1つの場合はマルチプルでOKが押せるようにする
				AddTouch(ID_DLGCMD);
			}
			// 戻す
			g.SetOrigin(x, y);
		}

		// Formstatus.AppRestart
		public override bool Resume() {
			base.Resume();
			return true;
		}
		// Formstatus.AppExit
		public override bool Finish() {
			base.Finish();
			// After this, Update and Draw must not run, since the layout and button arrays are
			// gone.
			textLay_ = null;
			buttonTexts_ = null;
			buttonResults_ = null;
			return true;
		}
	}
}
