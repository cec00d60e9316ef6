/*
 * Runs the startup sequence as a frame-driven state machine and then hands over to nextForm_.
 * Update increments frame_ on every call, and ChangeState resets it to 0, so each timeout counts
 * from entry into its state. After the splash wait, trophies are initialised unless trophySkip_ is
 * set, and then the save check runs; with no dialog outstanding it goes straight to STATE_READY.
 * In that state the manager switches to nextForm_ and this form pops itself. The restart and exit
 * states push a DialogForm and keep it in dialogForm_. On a later Update in the same state they
 * read its result_ and clear it. Draw paints the background and a status label, plus an autosave
 * notice or a fade overlay depending on the state.
 */
using bririlin.unity.form;
using bririlin.unity.native;
using bririlin.unity.util;
using bririlin.unity.graph;
using bririlin.common.cfg;
using bririlin.unity.ui;
using Library = R.Library;

namespace bririlin.unity.form
{
	public class SplashForm : LibraryFormBase
	{
		private int frame_;
		private const int FADE_MAX = 8;

		private const int STATE_SPLASHWAIT = 0;
		private const int STATE_FADEIN = 1;
		private const int STATE_CHECKBROKEN = 2;
		private const int STATE_TROPHYINIT = 3;
		private const int STATE_CHECKSPACE = 4;
		private const int STATE_CHECKSPACE_C = 5;
		private const int STATE_RESTART = 6;
		private const int STATE_RESTORE = 7;
		private const int STATE_AUTOSAVE = 8;
		private const int STATE_READY = 9;
		private const int STATE_EXITGAME = 10;
		/// <summary>
		/// Written only by ChangeState, so frame_ restarts at 0 on every transition.
		/// </summary>
		private int state_;

		public int		colorBG_;
		public int		colorFont_;
		public int		colorBold_;
		/// <summary>
		/// Handed to ChangeCurrentForm as is once STATE_READY is reached.
		/// </summary>
		public FormBase	nextForm_;

		/// <summary>
		/// Non-null while a dialog pushed by this form is outstanding; Update uses it to tell a
		/// first visit to a state from a return after the dialog.
		/// </summary>
		private DialogForm dialogForm_;
		private bool trophySkip_;

		public override string ToString()
		{
			return "SplashForm:" + state_;
		}

		public SplashForm() : base(FormType.SPLASHFORM)
		{
			trophySkip_ = false; // 機能自体を、未起動に見せる

			colorBG_ = Graphics.GetColorOfRGB( 0, 0, 0 );
			colorFont_ = Graphics.GetColorOfRGB( 255, 255, 255 );
			colorBold_ = Graphics.GetColorOfRGB( 30, 30, 30 );
		}

		/**
		 * 初期化
		 */
		public override bool Init()
		{
			base.Init();
			frame_ = 0;
			dialogForm_ = null;
			ChangeState( STATE_SPLASHWAIT );
			// ソフトウェアキー
			SetSoftLabel( null, null, null, null );
			return true;
		}

		/**
		 * 更新処理
		 * @return	false なら終了
		 */
		public override bool Update()
		{
			base.Update();
			frame_++;

			bool nextFormReady = false; // falseなら、次画面は準備不要

			if( state_ == STATE_SPLASHWAIT )
			{
				// Moves on during the 61st Update after entering the state, because frame_ is
				// incremented before the check.
				if( frame_ > 60 ) ChangeState( STATE_TROPHYINIT );
			}
			else if( state_ == STATE_FADEIN )
			{
				if( frame_ > FADE_MAX ) ChangeState( STATE_TROPHYINIT );
			}
			else if( state_ == STATE_TROPHYINIT )
			{
				Log.Info( "trophySkip_(" + trophySkip_ + ")" );
				if( trophySkip_ == false )
				{
					Log.Info( "BririlinPlugin.TrophyInitialise[Start]" );
					BririlinPlugin.TrophyInitialise();
					Log.Info( "BririlinPlugin.TrophyInitialise[End]" );
				}

				ChangeState( STATE_CHECKBROKEN );
			}
			else if( state_ == STATE_CHECKBROKEN )
			{// セーブデータの破損チェック・初期化
				// With a dialog result, OK goes to restore and any other result goes to restart;
				// without one the state goes straight to ready.
				if( dialogForm_ != null )
				{
					int result = dialogForm_.result_;
					dialogForm_ = null;
					if( result == ConstantsTable.RESULT_OK )
						ChangeState( STATE_RESTORE );
					else
						ChangeState( STATE_RESTART );
					return true;
				}
				ChangeState( STATE_READY );
			}
			else if( state_ == STATE_CHECKSPACE )
			{// セーブ空間の確保のチェック・確保要求
				ChangeState( STATE_READY );
			}
			else if( state_ == STATE_RESTORE )
			{// セーブデータの復帰
				if( dialogForm_ != null )
				{
					dialogForm_ = null;
					ChangeState( STATE_RESTART );
					return true;
				}
				ChangeState( STATE_READY );
			}
			else if( state_ == STATE_RESTART )
			{// 再起動要求
				if( dialogForm_ != null )
				{
					int result = dialogForm_.result_;
					dialogForm_ = null;
					// OK continues to ready; any other answer leads to the exit state.
					if( result == ConstantsTable.RESULT_OK )
						ChangeState( STATE_READY );
					else
						ChangeState( STATE_EXITGAME );
					return true;
				}
				// On the first visit this pushes a yes/no dialog and stays in this state until its
				// result is read.
				dialogForm_ = new DialogForm( DialogForm.STYLE_YESNO, LT( "メッセージ" ), LT( "破損したセーブデータを削除して<br>ゲームを開始しますか？" ), null );
				Push( dialogForm_ );
			}
			else if( state_ == STATE_AUTOSAVE )
			{
				if( frame_ > 120 ) ChangeState( STATE_READY );
			}
			else if( state_ == STATE_READY )
			{//　準備完了
				nextFormReady = true;
			}
			else if( state_ == STATE_EXITGAME )
			{
				if( dialogForm_ != null )
				{
					// After the OK-only dialog, control returns to the restart question, so the
					// player is asked again.
					dialogForm_ = null;
					ChangeState( STATE_RESTART );
					return true;
				}
				dialogForm_ = new DialogForm( DialogForm.STYLE_OK, LT( "メッセージ" ), LT( "ゲームを終了してください。" ), null );
				Push( dialogForm_ );
			}

// 次のフォームに行く
			if( nextFormReady == true )
			{
				// Replaces the current form with nextForm_, then Pop removes this splash form.
				FormManagerBase.GetInstance().ChangeCurrentForm( nextForm_, false );
				return Pop();
			}

			return true;
		}

		/**
		 * 描画処理
		 * @param	g
		 */
		public override void Draw(Graphics g)
		{
			base.Draw(g);

			int width = view_.GetGameWidth();
			int height = view_.GetGameHeight();

			g.SetColor( colorBG_ );
			g.FillRect( 0, 0, width, height );

			// The icon and label sit near the bottom-right corner, 24 and 8 pixels in from the
			// edges.
			int x = width - 24;
			int y = height - 8;
			Library.Kairolib.Kairokun.Draw( g, x, y );
			g.SetColor( colorFont_ );
			g.DrawStringBold( LT("システム準備中"), x - 24, y - 6, colorBold_,
				Graphics.CENTER | Graphics.VCENTER );

			if( state_ == STATE_AUTOSAVE )
			{
				g.PushFont( Font.FONT_MEDIUM );
				string msg = "このゲームはオートセーブに対応しています。<br><br>このアイコンが表示されている間は<br>電源を切らないでください。";
				TextLayout.Draw( g, msg, width / 2, height / 2 - 12, colorFont_, Graphics.HCENTER | Graphics.BASELINE );
				g.PopFont();
			}

			if( state_ == STATE_FADEIN )
			{
				int alpha = Graph.Easing(255,0,FADE_MAX,frame_,0);
				g.SetColor( 0,0,0, alpha );
				g.FillRect( 0, 0, width, height );
			}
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
			// Leaves the soft labels empty for whatever form follows.
			SetSoftLabel( "", "" );
			return true;
		}

		private void ChangeState( int state )
		{
			state_ = state;
			// Each transition restarts the per-state frame count used by the timeouts and the
			// fade.
			frame_ = 0;
		}


		public void EnableTrophySkip()
		{
			trophySkip_ = true;
			// Skipping takes effect only when Config.DEBUG is true; otherwise the flag is forced
			// back to false.
			if( Config.DEBUG == false )
				trophySkip_ = false;

		}
	}
}
