/*
 * Shows a modal help overlay for cursor mode. Start pushes one instance onto the form manager,
 * guarded by a static flag that Finish clears, so only one overlay is up at a time. Each Update
 * advances a looping frame counter and pops the form when the screen cursor is off, when the
 * cursor key pulses, or when the right soft label is pushed. Draw dims the whole screen, then
 * draws a window image, button-tagged help text and two cursor images that alternate with the
 * frame counter. Draw also registers the soft-key touch area, and OnTouchEvent forwards that
 * area's events to OnTouchDlgCmd.
 */
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.surface;
using Library = R.Library;

namespace bririlin.unity.form
{
	public class ControllerForm : LibraryFormBase
	{
		// Touch ids of this form.
		internal enum TCID
		{
			SOFTKEY_DLG = ID_DLGCMD
		}

		// Keys this form reads: CURSOR is the button that turns the cursor mode on and off.
		internal static class PR
		{
			public const int CURSOR = Canvas.KEY_CURSOR;
		}

		/// <summary>
		/// Set by Start and cleared only in Finish, so a second Start while the form is shown does
		/// nothing.
		/// </summary>
		private static bool disp;

		private const int FRAME_MAX = 24;
		private int frame_;

		public static void Start()
		{
			if( disp ) return;
			disp = true;

			IApplication.GetCurrentApp().GetFormManager().Push( new ControllerForm() );
		}

		public ControllerForm() : base(FormType.SYSTEMFORM)
		{
		}

		/**
		 * 初期化
		 */
		public override bool Init()
		{
			base.Init();
			frame_ = 0;

			// ソフトウェアキー
			SetSoftLabel( "",  "戻る" );

			return true;
		}

		/**
		 * 更新処理
		 * @return	false なら終了
		 */
		public override bool Update()
		{
			base.Update();

			// Wraps at 24, so frame_/12 in Draw alternates between image frame 0 (counts 0–11) and
			// 1 (counts 12–23).
			frame_ = (frame_+1) % FRAME_MAX;

			// エラー
			if( canvas_.IsScreenCursor() == false ) 
				return Pop();

			// キー押し確認
			if( canvas_.CheckKeyPulse( PR.CURSOR ) )
				return Pop();

			if( IsPushSoftLabel("戻る",(int)SoftLabelIndex.RIGHT) )
				return Pop();

			return true;
		}

		/**
		 * 描画処理
		 * @param	g
		 */
		public override void Draw(Graphics g)
		{
			int origin_x = g.GetOriginX();
			int origin_y = g.GetOriginY();
			// Draws in screen coordinates; the saved origin is restored at the end of Draw.
			g.SetOrigin( 0,0 );

			int sw = app_.GetWidth();
			int sh = app_.GetHeight();
			float ratio = app_.GetScaleRatio(false);
			// The screen size is divided by the scale ratio and multiplied by 100, e.g. a width of
			// 1280 with ratio 200 gives 640.
			float wf = sw/ratio*100;
			float hf = sh/ratio*100;

			g.SetColor( 0,0,0, 128 );
			g.FillRect( 0, 0, wf, hf );

			// Subtracting 155 and 85 from the centre gives the window's top-left; every later
			// position is an offset from x and y.
			float x = wf / 2 - 155;
			float y = hf / 2 - 85;
			float height = 80;

			// 画像
			Library.Kairolib.ScreenCursor.Draw( g, x, y, 0, Library.Kairolib.SCREEN_CURSOR_WINDOW );

			// テキスト
			string t = LT("<btn=10>" +
				"ボタンを押すとカーソルモードになります。" +
				"<br>" +
				"<btn=4>と<btn=29>でカーソルを移動して" +
				"<br>" +
				"<btn=3>・<btn=0>ボタンでタッチしたのと同じ動きをするよ" +
				"<br>もう一度、<btn=10>ボタンを押すと元に戻ります。" 
			);

			int color = Graphics.GetColorOfRGB( 30, 30, 30 );
			TextLayout.Draw( g, t, x+24, y+16, 263, height, color, 6,0 );

			// 画像
			g.PushMatrix( Matrix.ScaleTemporary( 0.5f, 0.5f, 0, 0 ) );
			// Drawn under the pushed half-scale matrix, which PopMatrix removes before the next
			// image.
			Library.Kairolib.ScreenCursor.Draw( g, x+100, y+120, frame_/12, Library.Kairolib.SCREEN_CURSOR_FINGER );
			g.PopMatrix();

			// 画像
			Library.Kairolib.ScreenCursor.Draw( g, x+151+20, y+102, frame_/12, Library.Kairolib.SCREEN_CURSOR_KAIROKUN );


			// Registered on every Draw so that soft-key touches reach OnTouchEvent.
			AddTouch( (int)TCID.SOFTKEY_DLG, null );
			g.SetOrigin( origin_x, origin_y );
		}


		/**
		 * 再開する。遷移からの復帰に使う
		 * @return	false なら終了
		 */
		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		/**
		 * 終了する
		 */
		public override bool Finish()
		{
			base.Finish();
			// Releases the guard so Start can show the form again.
			disp = false;
			return true;
		}

		public override int GetTouchValue(int type,int index)
		{
			return base.GetTouchValue(type,index);
		}

		public override void SetTouchValue(int type,int value)
		{
			base.SetTouchValue(type,value);
		}


		public override bool OnTouchEvent(TouchEvent e)
		{
			TouchComponent c = e.component;
			int id = c.id;
			if( id == (int)TCID.SOFTKEY_DLG )
			{
				OnTouchDlgCmd( e.type, c.value, e );
			}
			// Returns false for every event, including the one it forwards.
			return false;
		}
	}
}
