/*
 * Provides static access to a shared ResourceManager and uses it to draw common UI pieces: a
 * rotating connecting indicator, tappable policy links, an autosave indicator and a button guide.
 * The named properties index resource.seb with the constants below, so resource must be assigned
 * before any property or draw method is used. The connecting and autosave animations keep their
 * frame counters in static fields, so all callers share one animation state. Each policy link
 * draws its image and then registers a padded touch region on the current surface; releasing a
 * touch inside it opens a browser.
 */
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace R.Library
{
	public static class Kairolib {
		public const int BUTTON_LANGUAGE          = 0;
		public const int CONNECTING_BG            = 1;
		public const int CONNECTING_ANIM          = 2;
		public const int BALLOON                  = 3;
		public const int BUTTON_CANCEL            = 4;
		public const int RANKING                  = 5;
		public const int LINKED                   = 6;
		public const int UNLINKED                 = 7;
		public const int SAFEAREA_BG              = 8;
		public const int IPHONEX                  = 9;
		public const int SCREEN_CURSOR            = 10;
		public const int BUTTON_MIGRATION         = 11;
		public const int DATA_TRANSFER            = 12;
		public const int BUTTONS_SWITCH           = 13;
		public const int WINDOW                   = 14;
		public const int PRIVACY_POLICY           = 15;
		public const int CURRENCY_POLICY          = 16;
		public const int AUTO_SAVE                = 17;
		public const int KAIROKUN                 = 18;
		public const int BUTTONS_PS4              = 19;
		/// <summary>
		/// These three constants restart at 0, so their values coincide with BUTTON_LANGUAGE,
		/// CONNECTING_BG and CONNECTING_ANIM; they form a separate numbering, not extra
		/// resource.seb slots.
		/// </summary>
		public const int SCREEN_CURSOR_WINDOW     = 0;
		public const int SCREEN_CURSOR_FINGER     = 1;
		public const int SCREEN_CURSOR_KAIROKUN   = 2;

		public static Seb    ButtonLanguage       { get {return resource.seb [BUTTON_LANGUAGE];} }
		public static Seb    ConnectingBg         { get {return resource.seb [CONNECTING_BG];} }
		public static Seb    ConnectingAnim       { get {return resource.seb [CONNECTING_ANIM];} }
		public static Seb    Balloon              { get {return resource.seb [BALLOON];} }
		public static Seb    ButtonCancel         { get {return resource.seb [BUTTON_CANCEL];} }
		public static Seb    Ranking              { get {return resource.seb [RANKING];} }
		public static Seb    Linked               { get {return resource.seb [LINKED];} }
		public static Seb    Unlinked             { get {return resource.seb [UNLINKED];} }
		public static Seb    SafeareaBg           { get {return resource.seb [SAFEAREA_BG];} }
		public static Seb    IPhoneX              { get {return resource.seb [IPHONEX];} }
		public static Seb    ScreenCursor         { get {return resource.seb [SCREEN_CURSOR];} }
		public static Seb    ButtonMigration      { get {return resource.seb [BUTTON_MIGRATION];} }
		public static Seb    DataTransfer         { get {return resource.seb [DATA_TRANSFER];} }
		/// <summary>
		/// Buttons and ButtonsSwitch both read the BUTTONS_SWITCH slot and return the same entry.
		/// </summary>
		public static Seb    Buttons              { get {return resource.seb [BUTTONS_SWITCH];} }
		public static Seb    ButtonsSwitch        { get {return resource.seb [BUTTONS_SWITCH];} }
		public static Seb    ButtonsPs4           { get {return resource.seb [BUTTONS_PS4];} }
		public static Seb    Window               { get {return resource.seb [WINDOW];} }
		public static Seb    PrivacyPolicy        { get {return resource.seb [PRIVACY_POLICY];} }
		public static Seb    CurrencyPolicy       { get {return resource.seb [CURRENCY_POLICY];} }
		public static Seb    AutoSave             { get {return resource.seb [AUTO_SAVE];} }
		public static Seb    Kairokun             { get {return resource.seb [KAIROKUN];} }

		public static Seb[]           seb         { get {return resource.seb;} }
		public static Image[]         img         { get {return resource.img;} }
		public static SoundBase[]     sound       { get {return resource.sound;} }
		/// <summary>
		/// Every getter above dereferences resource, so reading any of them before resource is set
		/// throws a NullReferenceException.
		/// </summary>
		public static ResourceManager resource    { get; set; }


		#region util method

		/// <summary>
		/// lastConnectingTime_ is in milliseconds and only advances in whole 100 ms steps, so any
		/// leftover time carries over to the next call.
		/// </summary>
		private static long lastConnectingTime_;
		private static int  connectingFrame_;
		private static int  autosaveFrame_;
		private static int  autosaveX_;
		private static int  autosaveY_;

		/// <summary>
		/// 通信中のアニメーションを表示します。
		/// </summary>
		/// <param name="g">描画に使用するグラフィックスオブジェクト</param>
		/// <param name="bg">アニメの背後に背景を描画するかどうか</param>
		public static void DrawConnectingAnim(Graphics g, bool bg = false) {
            // Centres the animation on the current surface using integer halves, e.g. a game width
            // of 641 gives x = 320.
            var surface = bririlin.unity.surface.SurfaceManagerBase.CurrentSurface;
            DrawConnectingAnim(g, surface.GetGameWidth() / 2, surface.GetGameHeight() / 2, bg);
		}

		/// <summary>
		/// 指定した座標に、通信中のアニメーションを表示します。
		/// </summary>
		/// <param name="g">描画に使用するグラフィックスオブジェクト</param>
		/// <param name="x">表示するX座標</param>
		/// <param name="y">表示するY座標</param>
		/// <param name="bg">アニメの背後に背景を描画するかどうか</param>
		public static void DrawConnectingAnim(Graphics g, int x, int y, bool bg = false) {
			long curTime = java.lang.JSystem.CurrentTimeMillis();
			long diffTime = curTime - lastConnectingTime_;
			// After a gap of more than 10 seconds, the clock is resynchronised and the animation
			// restarts at frame 0, so it does not jump ahead by hundreds of frames.
			if (10000 < diffTime) {
				lastConnectingTime_ = curTime;
				connectingFrame_ = 0;
			} else {
				// Frames advance by elapsed time, not by call count. Example: last = 1000, now =
				// 1250 gives diff 250 and diffFrame 2, so the frame grows by 2 and last becomes
				// 1200, leaving 50 ms for the next call.
				int diffFrame = (int) (diffTime / 100);
				connectingFrame_ += diffFrame;
				lastConnectingTime_ += diffFrame * 100;
			}

			if (bg) {
				ConnectingBg.Draw(g, x, y);
			}
			// Each frame turns the sprite 30 degrees, so 12 frames make a full turn. The modulo
			// keeps the angle below 360, e.g. frame 13 gives 390 % 360 = 30.
			g.PushMatrix(Matrix.RotateTemporary(connectingFrame_ * 30 % 360, 0, 0));
			// The push and pop must pair; otherwise the rotation would apply to everything drawn
			// afterwards with g.
			ConnectingAnim.Draw(g, x, y, 0);
			g.PopMatrix();
		}

		/// <summary>
		/// 「利用規約」を表示します。
		/// </summary>
		/// <param name="g">描画に使用するグラフィックスオブジェクト</param>
		/// <param name="x">表示するX座標</param>
		/// <param name="y">表示するY座標</param>
		/// <param name="anchor">表示位置のポジション</param>
		/// <see cref="bririlin.unity.ui.Graphics.GetAnchorPosition"/>
		public static void DrawPrivacyPolicy(Graphics g, int x, int y, Anchor anchor = Anchor.TOP_LEFT) {
			// When no ID is given, the touch region uses touch ID 3.
			DrawPrivacyPolicy(g, x, y, 3, anchor);
		}

		/// <summary>
		/// 「利用規約」を表示します。
		/// </summary>
		/// <param name="g">描画に使用するグラフィックスオブジェクト</param>
		/// <param name="x">表示するX座標</param>
		/// <param name="y">表示するY座標</param>
		/// <param name="touchId">タッチ情報のID</param>
		/// <param name="anchor">表示位置のポジション</param>
		/// <see cref="bririlin.unity.ui.Graphics.GetAnchorPosition"/>
		public static void DrawPrivacyPolicy(Graphics g, int x, int y, int touchId, Anchor anchor) {
			var bRect = PrivacyPolicy.GetBRect();
			// Turns the anchor-relative point into the top-left corner of the image's bounding
			// rectangle; the rest of the method works from that corner.
			int[] pos = Graphics.GetAnchorPosition(x, y, bRect.Width, bRect.Height, (int)anchor);
			x = pos[0];
			y = pos[1];
			// The touch state is read before drawing so that frame 1 (pressed) or frame 0 (normal)
			// can be chosen. It uses the same value that is passed to AddTouchComponent below.
			bool isTouch = bririlin.unity.surface.SurfaceManagerBase.CurrentSurface.CheckTouch(touchId, 310);
			PrivacyPolicy.Draw(g, x, y, isTouch ? 1 : 0);

            // The hit area extends 10 px beyond the image on every side and is given in absolute
            // coordinates by adding the graphics origin to the drawn position.
            bririlin.unity.surface.SurfaceManagerBase.CurrentSurface.AddTouchComponent(touchId
				, g.GetOriginX() + x - 10
				, g.GetOriginY() + y - 10
				, bRect.Width + 20
				, bRect.Height + 20
				, 310
				, bririlin.unity.surface.TouchOption.Create(bririlin.unity.surface.TouchOption.FLAG_SAME_ID).OnTouchEvent(delegate(bririlin.unity.surface.TouchEvent e) {
					// Only a TYPE_UP event opens the browser; every other event type falls through
					// the switch and is ignored.
					switch (e.type) {
						case bririlin.unity.surface.TouchEvent.TYPE_UP:
							{
								// The opened address includes Config.PID.
								Canvas.OpenBrowser("https://policy.example/priv.html?pid=" + Config.PID);

								break;
							}
					}
				}));
		}

		/// <summary>
		/// 「特定商取引法に基づく表示」を表示します。
		/// </summary>
		/// <param name="g">描画に使用するグラフィックスオブジェクト</param>
		/// <param name="x">表示するX座標</param>
		/// <param name="y">表示するY座標</param>
		/// <param name="style">0: ショート 1: ノーマル</param>
		/// <param name="anchor">表示位置のポジション</param>
		/// <see cref="bririlin.unity.ui.Graphics.GetAnchorPosition"/>
		public static void DrawCurrencyPolicy(Graphics g, int x, int y, int style, Anchor anchor = Anchor.TOP_LEFT) {
			DrawCurrencyPolicy(g, x, y, style, 3, anchor);
		}

		/// <summary>
		/// 「特定商取引法に基づく表示」を表示します。
		/// </summary>
		/// <param name="g">描画に使用するグラフィックスオブジェクト</param>
		/// <param name="x">表示するX座標</param>
		/// <param name="y">表示するY座標</param>
		/// <param name="style">0: ショート 1: ノーマル</param>
		/// <param name="touchId">タッチ情報のID</param>
		/// <param name="anchor">表示位置のポジション</param>
		/// <see cref="bririlin.unity.ui.Graphics.GetAnchorPosition"/>
		public static void DrawCurrencyPolicy(Graphics g, int x, int y, int style, int touchId, Anchor anchor) {
			// The link is drawn and made tappable only in the editor, in debug builds, or when
			// APPLI_TYPE is 3 and the language is Japanese; otherwise the method draws nothing and
			// registers no touch region.
			if (Config.UNITY_EDITOR || Config.DEBUG
				|| (Config.APPLI_TYPE == 3 && Language.Japanese())) {
				// Each style owns two layers, normal and pressed: style 0 uses layers 0 and 1,
				// style 1 uses layers 2 and 3, and being touched adds 1.
				int layer = style * 2;
				var bRect = CurrencyPolicy.GetBRect(layer);
				int[] pos = Graphics.GetAnchorPosition(x, y, bRect.Width, bRect.Height, (int)anchor);
				x = pos[0];
				y = pos[1];
				bool isTouch = bririlin.unity.surface.SurfaceManagerBase.CurrentSurface.CheckTouch(touchId, 561);
				CurrencyPolicy.Draw(g, x, y, layer + (isTouch ? 1 : 0));

				g.SetColor(0, 0, 0);
				// Style 0 draws one centred line in font 8. Any other style draws two left-aligned
				// lines in font 5, placed 4 px above and 4 px below the vertical middle.
				if (style == 0) {
					g.PushFont(8);
					g.DrawString("資金決済法に基づく表示", x + bRect.Width / 2, y + bRect.Height / 2 + 1, 34);
					g.PopFont();
				} else {
					g.PushFont(5);
					g.DrawString("資金決済法に", x + 4, y + bRect.Height / 2 - 4 + 1, Graphics.VCENTER);
					g.DrawString("基づく表示", x + 4, y + bRect.Height / 2 + 4 + 1, Graphics.VCENTER);
					g.PopFont();
				}

                bririlin.unity.surface.SurfaceManagerBase.CurrentSurface.AddTouchComponent(touchId
					, g.GetOriginX() + x - 10
					, g.GetOriginY() + y - 10
					, bRect.Width + 20
					, bRect.Height + 20
					, 561
					, bririlin.unity.surface.TouchOption.Create(bririlin.unity.surface.TouchOption.FLAG_SAME_ID).OnTouchEvent(delegate(bririlin.unity.surface.TouchEvent e) {
					switch (e.type) {
						case bririlin.unity.surface.TouchEvent.TYPE_UP: {
                            string url = "http://settlement.example/iphone/settlement/app_gm" + Config.PID + "_settlement.html";
							Canvas.OpenBrowser(url);
							break;
						}
					}
				}));
			}
		}

		/// <summary>
		/// 自動セーブの表示位置を変更します。
		/// </summary>
		/// <param name="x">表示位置のX座標</param>
		/// <param name="y">表示位置のY座標</param>
		public static void SetAutoSavePosition(int x, int y) {
			// These are unscaled coordinates; DrawAutoSaveAnim multiplies them by its scale
			// factor.
			autosaveX_ = x;
			autosaveY_ = y;
		}

		/// <summary>
		/// 自動セーブアニメを表示します。
		/// </summary>
		/// <param name="g">描画に使用するグラフィックスオブジェクト</param>
		/// <param name="bg">背面に黒いBOX状の背景を描画するかどうか</param>
		/// <param name="scaling">解像度によって座標をスケーリングする場合は true</param>
		public static void DrawAutoSaveAnim(Graphics g, bool bg = false, bool scaling = true) {
			// The scale ratio is divided by 100, e.g. a ratio of 150 gives 1.5; with scaling off,
			// the factor is 1.
			float scale = scaling ? IApplication.GetCurrentApp().GetScaleRatio(false) / 100f : 1f;
			g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
			// Unlike the connecting animation, this advances one frame per call rather than by
			// time. It wraps at 12, which is one full 30-degree-step turn.
			autosaveFrame_ = (autosaveFrame_ + 1) % 12;
			if (bg) {
				g.SetColor(0, 0, 0, 128);
				// The backdrop is 61 by 61 and starts 30 units left of autosaveX_, so it is
				// centred horizontally on that position.
				g.FillRect((autosaveX_ - 30) * scale, autosaveY_ * scale, 61, 61);
			}
			// Draws the indicator at half size, rotated, 37 units below autosaveY_. The two pops
			// remove the rotation and the half scale before the AutoSave image is drawn, and the
			// final pop removes the outer scale.
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
			g.PushMatrix(Matrix.RotateTemporary(autosaveFrame_ * 30 % 360, 0, 0));
			ConnectingAnim.Draw(g, autosaveX_ * scale, (autosaveY_ + 24 + 13) * scale);
			g.PopMatrix();
			g.PopMatrix();
			AutoSave.Draw(g, autosaveX_ * scale, autosaveY_ * scale);
			g.PopMatrix();
		}
		#endregion


		#region util method (ボタンガイド類)

		/// <summary>
		/// 指定したキー配置のボタンガイドを描画します。
		/// </summary>
		/// <param name="g">描画に使用するグラフィックスオブジェクト</param>
		/// <param name="x">Aボタンの配置するX座標</param>
		/// <param name="y">Aボタンの配置するY座標</param>
		/// <param name="buttonFrame">0: aとbを押す 1: aを押す 2: bを押す およびキー入れ替え用を含むそれ以上の値</param>
		public static void DrawButtons(Graphics g, int x, int y, int buttonFrame, int layer = -1, bool autoKeyReverse = true) {
			// When autoKeyReverse is set, frames 0 and 1 are replaced by the Canvas's joystick OK
			// and cancel key values, so the guide follows the current key assignment. All other
			// frames pass through unchanged.
			if (autoKeyReverse) {
				if (buttonFrame == 0) {
					buttonFrame = bririlin.unity.ui.Canvas.GetInstance().GetJoystickKeyOK();
				} else if (buttonFrame == 1) {
					buttonFrame = bririlin.unity.ui.Canvas.GetInstance().GetJoystickKeyCancel();
				}
			}
			// A layer of -1 is the default and is passed through as is.
			ButtonsSwitch.Draw(g, x, y, buttonFrame, layer);
		}
		#endregion
	}
}
