/*
 * Covers the screen with a dark overlay and a fixed window asking the player to restart the game.
 * It sets blank soft labels, reads no input and never pops itself, so it stays on top once pushed.
 */
using java = bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.util;
namespace bririlin.unity.form {
	public class GameoverForm : LibraryFormBase {
		private const int FRAME_MAX = 24;
		private int frame_;

		public GameoverForm()
			:base(FORMID_GAMEOVER){
		}

		// Formstatus.AppInit
		public override bool Init() {
			base.Init();
			frame_ = 0;
			SetSoftLabel("", "");
			return true;
		}
		// Formstatus.AppMove
		public override bool Update() {
			base.Update();
			frame_ = (frame_ + 1) % FRAME_MAX;
			return true;
		}
		// Formstatus.AppDraw
		public override void Draw(ui.Graphics g) {
			var x = g.GetOriginX();
			var y = g.GetOriginY();
			g.SetOrigin(0, 0);
			var x0 = app_.GetWidth();
			var y0 = app_.GetHeight();
			var ratio = app_.GetScaleRatio();
			var scrw = x0/ratio*100f;
			var scrh = y0/ratio*100f;
			// スクリーンを塗りつぶす
			g.SetColor(0, 0, 0, 192);
			g.FillRect(0, 0, scrw, scrh);
			int w = 200;
			int h = 89;
			var x1 = scrw/2 - w/2;
			// Centres the title bar (21) plus body (89) vertically; the screen size here comes
			// from the app alone, not the render rectangle.
			var y1 = scrh/2 - (21+h)/2;
			R.Library.Kairolib.Window.DrawRectLayer(g, x1-8, y1-8, w+16, 21+h+16, 0, 0);
			R.Library.Kairolib.Window.DrawHorizontalLayer(g, x1,    y1, w,0,   0x9);
			g.SetColor(250,250,225);
			g.DrawString(LT("メッセージ"), scrw/2, y1+5, Graphics.HCENTER);
			TextLayout.Draw(
				g, LT("ゲームを再起動して下さい。"), x1, y1+21, 200, 89, Graphics.GetColorOfRGB(0x2c, 0x15, 0x0a), 6, 34);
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
	}
}
