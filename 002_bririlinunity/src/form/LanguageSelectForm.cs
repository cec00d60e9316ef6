/*
 * Lets the player pick a language from a vertical list and hands the choice back through
 * GetResults. The caller passes the names and the current language's index, which starts the
 * cursor and keeps its own highlight. Up and down move the cursor with wrap-around. OK stores the
 * cursor as a decimal string in results_[0] and pops, and the back soft key pops with both slots
 * null. Each row registers a touch area that selects it through the base class.
 */
using System;
using java = bririlin.unity;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
namespace bririlin.unity.form {
	public class LanguageSelectForm : LibraryFormBase {
		private const int FRAME_MAX = 24;
		private int frame_;
		private string[] langs_;
		private int index_;
		private string location_;
		private string[] results_;

		private LanguageSelectForm()
			:base(FORMID_LANGUAGESELECT){
		}
		public LanguageSelectForm(string[] languages, int index, string customPackLocation)
			:base(FORMID_LANGUAGESELECT){
			langs_ = languages;
			index_ = index;
			location_ = customPackLocation;
			select_ = index_;
			results_ = new string[2];
		}
		// Formstatus.AppInit
		public override bool Init() {
			base.Init();
			frame_ = 0;
			SetSoftLabel("", "戻る");
			return true;
		}
		// Formstatus.AppMove
		public override bool Update() {
			base.Update();
			frame_ = (frame_ + 1) % FRAME_MAX;
			// ボタンのアップデート
			if(canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
				// Adding the length keeps the remainder non-negative when moving up from row 0.
				select_ = ((select_ - 1 + langs_.Length) %langs_.Length);
			}
			if(canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
				select_ = ((select_ + 1 + langs_.Length) %langs_.Length);
			}
			if(canvas_.CheckKeyPulse(Canvas.KEY_OK) == true) {
				// Only slot 0 is filled; choosing the third row stores "2".
				results_[0] = select_+"";
				return Pop();
			}
			if(IsPushSoftLabel("戻る")) {
				// キャンセルなので空で返す
				results_ = new string[2];
				return Pop();
			}
			return true;
		}
		private void DrawLanguageTitle(ui.Graphics g, string title, float dx, float dy, int color) {
			var n = -1;
			if(n == -1) {
				// Draws the name as text in a 120 by 20 box, 16 right and 4 down from the row
				// origin.
				TextLayout.Draw(g, title, dx+16, dy+4, 120, 20, color, 6, 34);
				return;
			}

			g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.333f, 0.333f, 0, 0));
			g.DrawImage(R.Library.Kairolib.img[16],
				dx+50, dy+7, 104, 42*n, 152, 42);
			g.PopMatrix();
		}
		// Formstatus.AppDraw
		public override void Draw(ui.Graphics g) {
			var x = g.GetOriginX();
			var y = g.GetOriginY();
			g.SetOrigin(0, 0);
			var x0 = app_.GetWidth();
			var y0 = app_.GetHeight();
			var ratio = app_.GetScaleRatio();
			var rect = g.GetRenderRect();
			if(x0 != rect[2]) x0 = (int)rect[2];
			if(y0 != rect[3]) y0 = (int)rect[3];
			var scrw = x0/ratio*100f;
			var scrh = y0/ratio*100f;
			// スクリーンを塗りつぶす
			g.SetColor(0, 0, 0, 128);
			g.FillRect(0, 0, scrw, scrh);
			// Height grows by 28 per row after a 32 title band, so three languages give 116; the
			// frame is drawn 8 larger on each side.
			var h = 32 + 28*langs_.Length;
			// ウィンドウ枠
			R.Library.Kairolib.Window.DrawRectLayer(g, scrw/2-84, scrh/2-h/2-8, 168, h+16, 0, 0);
			R.Library.Kairolib.Window.DrawHorizontalLayer(g, scrw/2-76, scrh/2-h/2,    152, 0,   0x9);
			//背景色指定(黄色)
			g.SetColor(250, 250, 225);
			g.DrawString("Select Language", scrw/2, scrh/2-h/2+5, Graphics.HCENTER);
			var dy = scrh/2-h/2+32;

			// リスト枠
			var x1 = scrw/2-76;
			var px = x1;
			var py = dy;
			for(var i = 0; i < langs_.Length; ++i) {
				py = dy + 28*i;
				// 選択枠
				if(index_ == i) {
					R.Library.Kairolib.Window.DrawHorizontalLayer(g, x1+16-2, py+6-2, 124, 3, 0);
				} else {
					R.Library.Kairolib.Window.DrawHorizontalLayer(g, x1+16, py+6, 120, (select_ == i) ? 2 : 1, 0);
				}
				if(select_ == i) {
					R.Library.Kairolib.Window.DrawHorizontalLayer(g, x1+16, py+6, 120, 2, 0);
				}
				DrawLanguageTitle(g, langs_[i], x1, py, (select_ == i) ? Graphics.GetColorOfRGB(48, 181, 236) : Graphics.GetColorOfRGB(0x2c, 0x15, 0x0a));

				// The touch value is VALUE_SELECT plus the row index, so a touch moves the cursor
				// to that row.
				AddTouch(ID_DLGCMD, (int)px, (int)py, 152, 28, VALUE_SELECT | i);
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
			return true;
		}
		public String[] GetResults() {
			return results_;
		}
		// タッチイベント.
		public override int GetTouchValue(int type, int index) {
			return base.GetTouchValue(type, index);
		}
		public override void SetTouchValue(int type, int value) {
			base.SetTouchValue(type, value);
		}
		public override bool OnTouchEvent(TouchEvent e) {
			var c = e.component;
			switch(c.id) {
			case ID_DLGCMD:
				OnTouchDlgCmd(e.type, c.value, e);
				break;
			}	
			// Returns false whatever the component id, unlike the base version.
			return false;
		}
	}
}
