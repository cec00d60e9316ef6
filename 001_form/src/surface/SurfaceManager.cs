/*
 * Builds the single surface manager and lays out the game view, game pad, front layer and ad
 * banner on the canvas. Setup must run first: it fixes the wide or tall orientation, registers
 * with the canvas, loads view and pad data from storage and fills the static surface fields.
 * AdjustSurfaceLayout then sizes the pad from its scale ratio, stacks the view directly above it,
 * lays the front layer over the pad and puts the banner below the reserved area. Draw paints the
 * surfaces and then the shared touch effects on top.
 */
using kairo;
using kairo.common.cfg;
using bririlin.unity.ad;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;

namespace surface {
	public class SurfaceManager : SurfaceManagerBase {
		/// <summary>
		/// Created once by Setup; later Setup calls return early and keep it.
		/// </summary>
		internal static SurfaceManager instance_;

		//
		// Surface の実体
		//
		public static GameView view_;
		public static GamePad gpad_;
		public static GameBanner gban_;
		public static GameFront gfront_;

		/// <summary>
		/// Fixed at Setup; when IsSide is true the width/height test is reversed.
		/// </summary>
		internal bool wide_;
		/// <summary>
		/// When true, AdjustSurfaceLayout caps the view height at the viewport height.
		/// </summary>
		internal bool layoutMode_;

		private SurfaceManager() {
		}

		public static void Setup() {
			if( instance_ != null ) {
				return;
			}
			instance_ = new SurfaceManager();

			//
			// モードを取得する
			//
			IApplication app = IApplication.GetCurrentApp();
			if( !app.IsSide() ) {
				instance_.wide_ = app.GetWidth() > app.GetHeight();
			} else {
				instance_.wide_ = app.GetWidth() < app.GetHeight();
			}

			Canvas canvas = Canvas.GetInstance();
			canvas.SetSurfaceManager( instance_ );

			/* 本体修正バージョンを取得する */
			JarInflater inflater = null;
			// Load failures are swallowed, so the surfaces are still added; the finally block
			// closes the inflater either way.
			try {
				inflater = new JarInflater( Storage.Read( 3, false, "system.dat" ) );
				GameView.Load( inflater );
				GamePad.Load( inflater );
			}
			catch( System.Exception ) {
			}
			finally {
				if( inflater != null ) {
					inflater.Close();
				}
				inflater = null;
			}

			/* サーフェスを追加する */
			instance_.surfaceList_.Add( view_ = GameView.GetInstance() );
			instance_.surfaceList_.Add( gpad_ = GamePad.GetInstance() );
			instance_.surfaceList_.Add( gfront_ = GameFront.GetInstance() );
			instance_.surfaceList_.Add( gban_ = GameBanner.GetInstance() );
		}

		public override void AdjustSurfaceLayout() {
			AppData appData = AppData.GetInstance();
			Canvas canvas = Canvas.GetInstance();
			TouchEffectManager tem = TouchEffectManager.GetInstance();
			form.FormManager formManager = form.FormManager.GetInstance();
			// With no forms open the layout is left unchanged.
			if( formManager.GetFormsNum() == 0 ) {
				return;
			}
			FormBase firstForm = formManager.GetForm( 0 );

			bool isLoad = gpad_.GetHeight() == 0;

			/* バナー制御 */
			UpdateAdMobView();

			/* ステータスバーの高さを取得しておく */
			if( !canvas.IsGetStatusBarHeight() ) {
				canvas.GetStatusBarHeight();
			}
			if( !canvas.IsGetStatusBarPosition() ) {
				canvas.GetStatusBarPosition();
			}

			/* 画面幅・高さとステータスバーの高さを加味して描画倍率を算出 */
			IApplication currentApp = IApplication.GetCurrentApp();
			int width = currentApp.GetWidth();
			int height = currentApp.GetHeight();
			int width2 = canvas.GetWidth2();
			int height2 = canvas.GetHeight2();
			// Swaps when the current shape disagrees with wide_: wide_ false, not side, 800x480
			// becomes width 480, height 800.
			if( ( !wide_ && ( !currentApp.IsSide() ? width > height : width < height ) ) ||
				( wide_ && ( !currentApp.IsSide() ? width < height : width > height ) ) ) {
				int tmp = width;
				width = height;
				height = tmp;

				tmp = width2;
				width2 = height2;
				height2 = tmp;
			}

			/* バナー分の枠を確保する */
			if( Config.AD_SIZE == 4 || height > width ) {
				if( Config.ADMOB_ENABLE ) {
					height -= AdMobView.GetAdHeight();
					height2 -= AdMobView.GetAdHeight();
				}
			}

			/* 画面の描画倍率を求める */
			float lcdRatio = currentApp.GetScaleRatio( true );
			// Example: viewport width 320 and ratio 150 give gpadPlain 480, so the pad ratio is
			// 480*100/320 = 150.
			float gpadPlain = currentApp.GetViewport()[ 0 ] * lcdRatio / 100f;
			float gpadPlainNorm = 320f;
			view_.SetScaleRatio( currentApp.GetScaleRatio( false ) );
			gpad_.SetScaleRatio( gpadPlain * 100f / gpadPlainNorm );

			/* 現在のサイズを保存しておく */
			int oldViewWidth = view_.GetWidth();
			int oldViewHeight = view_.GetHeight();
			int oldGPadWidth = gpad_.GetWidth();
			int oldGPadHeight = gpad_.GetHeight();

			/* 画面サイズを設定する */
			float viewScale = view_.GetScaleRatio();
			float gpadScale = gpad_.GetScaleRatio();
			// Adding 0.01f keeps a product such as 239.9999 from truncating to 239.
			view_.SetSize( (int)( currentApp.GetViewport()[ 0 ] * viewScale / 100f + 0.01f ), (int)( currentApp.GetViewport()[ 1 ] * viewScale / 100f + 0.01f ) );
			gpad_.SetSize( view_.GetWidth(), height2 );

			/* ゲームパッドの高さを求める */
			int height_full = (int)( GamePad.SIZE_FULL * gpadScale / 100f + 0.01f );
			int height_plain = (int)( GamePad.SIZE_PLAIN * gpadScale / 100f + 0.01f );
			int height_plain_min = (int)( GamePad.SIZE_PLAIN_MIN * gpadScale / 100f + 0.01f );
			int gpad_height = height - view_.GetHeight();

			int mode = gpad_.GetMode();
			// The value read is replaced by 1, so the pad is set to mode 1 and only that height
			// branch runs.
			mode = 1;
			if( mode != gpad_.GetMode() ) {
				gpad_.SetMode( mode );
			}
			int _height = 0;
			if( mode == 0 ) {
				_height = height_full;
			} else if( mode == 1 ) {
				// Status bar height is taken from the free space, then clamped: free 60, plain 97,
				// minimum 80 gives 80.
				gpad_height -= canvas.GetStatusBarHeight();
				_height = ( gpad_height < height_plain ? gpad_height : height_plain );
				if( _height < height_plain_min ) {
					_height = height_plain_min;
				}
			}

			gpad_.SetHeight( _height );

			/* 画面サイズを取得しておく */
			width2 = canvas.GetWidth2();
			height2 = canvas.GetHeight2();

			/* バナー分の枠を確保する */
			if( Config.AD_SIZE == 4 || height > width ) {
				if( Config.ADMOB_ENABLE ) {
					height2 -= AdMobView.GetAdHeight();
				}
			}

			/* 画面位置を決定する */
			if( mode == 2 ) {
				view_.SetSize( width2, height2 );
				view_.SetLocation( 0, 0 );
			} else {
				int maxHeight = 0;
				if( layoutMode_ ) {
					int[] viewport = currentApp.GetViewport();
					maxHeight = (int)( viewport[ 1 ] * viewScale / 100f + 0.01f );
				}

				// The view takes what the pad leaves; its bottom edge meets the pad's top,
				// centered horizontally.
				view_.SetHeight( height2 - _height );
				if( maxHeight > 0 && view_.GetHeight() > maxHeight ) {
					view_.SetHeight( maxHeight );
				}
				view_.SetLocation( ( width2 - view_.GetWidth() ) / 2, height2 - ( view_.GetHeight() + _height ) );
			}
			gpad_.SetSize( width2, height2 );
			gpad_.SetLocation( ( width2 - gpad_.GetWidth() ) / 2, 0 );
			gfront_.SetSize( gpad_.GetWidth(), gpad_.GetHeight() );
			gfront_.SetLocation( gpad_.GetX(), gpad_.GetY() );
			if( view_.GetY() < 0 ) {
				view_.SetLocation( view_.GetX(), 0 );
			}

			/* タッチの履歴を残しておく */
			if( oldGPadWidth != gpad_.GetWidth() || oldGPadHeight != gpad_.GetHeight() ) {
				tem.RemoveSurface( gpad_ );
			}
			if( oldViewWidth != view_.GetWidth() || oldViewHeight != view_.GetHeight() ) {
				tem.RemoveSurface( view_ );
			}

			/* バナーの位置 */
			gban_.SetLocation( 0, height2 );
			gban_.SetSize( width, AdMobView.GetAdHeight() );
		}

		public override void Draw( Graphics g ) {
			Canvas canvas = Canvas.GetInstance();
			TouchEffectManager tem = TouchEffectManager.GetInstance();

			// Surfaces first, then effects over them; Frame advances the effects after drawing.
			base.Draw( g );

			/* タッチエフェクトを描画 */
			tem.Draw( g );
			tem.Frame();
		}

		public override void DrawComponents( Graphics g ) {
			// Component overlays draw only when the touch range is visible and either surface is
			// being touched.
			if( gpad_.visibleTouchRange_ ) {
				if( gpad_.IsTouch() || view_.IsTouch() ) {
					base.DrawComponents( g );
				}
			}
		}

		public void UpdateAdMobView() {
			Canvas canvas = Canvas.GetInstance();
			system.KairoService service = system.KairoService.GetInstance();
			system.billing.MyBilling bill = system.billing.MyBilling.GetInstance();

			/* 広告の有効判定 */
			if( service.IsInit() ) {
				// Recomputed only once the service is initialized: off in the editor, when billing
				// item 0 passes CheckProvision, or while capturing.
				Config.ADMOB_ENABLE = !Config.UNITY_EDITOR &&
					!bill.GetItem( 0 ).CheckProvision( false ) &&
					!IApplication.GetCurrentApp().GetFormManager().IsCapturing();
			}

			/* バナーの表示を更新する */
			canvas.UpdateAdMobView();

			// Reset on every call; AdjustSurfaceLayout calls this before deriving height_plain, so
			// 65 is the value it uses.
			GamePad.SIZE_PLAIN = 65;
		}

		public void SetLayoutMode( bool enable ) {
			layoutMode_ = enable;
		}

		public bool IsLayoutMode() {
			return layoutMode_;
		}
	}
}
