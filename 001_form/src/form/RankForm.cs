/*
 * Shows an online ranking screen with four states: a top page with the player's value and a menu,
 * a period menu, the player's own ranks per period, and pages of ranking entries. Update reads
 * keys and soft labels for the current state and calls Connect, which starts a worker thread. That
 * thread's Run sends a register or ranking request through KairoService and stores the reply bytes
 * in recv_. While th_ is set, Update does nothing; once Run sets connected_, Update calls
 * Connected on its own thread, which parses recv_, saves system data and changes state. Draw
 * centres a 240 by 240 area, and page_ picks one of two data sets throughout.
 */
namespace form
{
	using AppData = main.AppData;
	using KairoService = system.KairoService;
	using Config = kairo.common.cfg.Config;
	using FormBase = bririlin.unity.form.FormBase;
	using JInteger = java.lang.JInteger;
	using JLong = java.lang.JLong;
	using JRunnable = java.lang.JRunnable;
	using JString = java.lang.JString;
	using JThread = java.lang.JThread;
	using Base64 = bririlin.unity.util.Base64;
	using SecureString = bririlin.unity.util.SecureString;
	using StringUtil = bririlin.unity.util.StringUtil;
	using Font = bririlin.unity.ui.Font;
	using Graphics = bririlin.unity.ui.Graphics;
	using GameView = surface.GameView;
	using TouchOption = bririlin.unity.surface.TouchOption;
	using System;

	/// <summary>
	/// Implements JRunnable so the form itself is the body of the thread that Connect starts.
	/// </summary>
	public class RankForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Frame counter that only animates the top page's arrows.
		/// </summary>
		private int frame_;
		/// <summary>
		/// Which of the two data sets is shown and sent, 0 or 1; up and down on the top page toggle
		/// it, and GetRankingMode folds it into the mode.
		/// </summary>
		private int page_;

		private static readonly int STATE_TOP = 0;
		private static readonly int STATE_RANK_MENU = 1;
		private static readonly int STATE_RANK = 2;
		private static readonly int STATE_MY_RANK = 3;
		/// <summary>
		/// Also indexes softLabels_, so the STATE_ values must stay 0 to 3.
		/// </summary>
		private int state_;

		private static readonly int TOPMENU_MY_RANK = 0;
		private static readonly int TOPMENU_RANK = 1;
		private int topMenuSelect_;
		private int rankMenuSelect_;
		private static readonly string[] TOP_MENU = new string[] {"自分の順位を表示", "ランキングを表示"};
		private static readonly string[] RANK_MENU = new string[] {"今日", "最近1週間", "最近1ヶ月", "歴代"};
		/// <summary>
		/// One {left, right} pair per state, each an index into AppData.softLabels_; STATE_RANK's
		/// left 10 is swapped for 9 when the focus is RANKFOCUS_HIGH.
		/// </summary>
		private static readonly int[][] softLabels_ = new int[][]{new int[]{0, 3}, new int[]{0, 3}, new int[]{10, 3}, new int[]{0, 3}};

		private static readonly int MYRANK_TODAY = 0;
		private static readonly int MYRANK_WEEK = 1;
		private static readonly int MYRANK_MONTH = 2;
		private static readonly int MYRANK_ALL = 3;
		/// <summary>
		/// Display strings for each period, parsed by Connected; _draw reads four of them, one per
		/// RANK_MENU entry.
		/// </summary>
		private string[] myRank_;

		private static readonly int RANKFOCUS_MY = 0;
		private static readonly int RANKFOCUS_HIGH = 1;
		/// <summary>
		/// rankPage_ and rankPageNext_ come from the first line of a ranking reply; -1 in
		/// rankPageNext_ hides the right arrow and blocks paging right.
		/// </summary>
		private int rankPage_;
		private int rankPageNext_;
		private string[][] rankData_;
		/// <summary>
		/// rankFocus_ takes nextRankFocus_ only after a reply parses, so a failed request keeps the
		/// old focus and soft labels.
		/// </summary>
		private int rankFocus_;
		private int nextRankFocus_;

		/// <summary>
		/// Comma-separated command read by Run: the first field is regist or ranking, and the other
		/// three are passed to KairoService.
		/// </summary>
		private string url_;
		/// <summary>
		/// Shared with the worker thread: Run writes recv_, then sets connected_ and clears th_,
		/// and Update reads all three.
		/// </summary>
		private byte[] recv_;
		private JThread th_;
		private bool connected_;

		/// <summary>
		/// Optional object[] set before Init: element 0 is a JInteger type, and type 0 carries a
		/// reply in element 1. When set, backing out of the menu or own-rank screens pops the form
		/// instead of returning to the top page.
		/// </summary>
		public object arg_;

		public RankForm() : base(5)
		{
		}

		public override string ToString()
		{
			return "RankForm:" + state_;
		}

		public override bool Init()
		{
			base.Init();
			// In the trial build every method returns at once, so the screen stays empty.
			if (Config.TRIAL_VERSION)
			{
				return true;
			}
			topMenuSelect_ = 0;
			rankMenuSelect_ = 0;
			connected_ = false;
			ChangeState(STATE_TOP);
			if (arg_ != null)
			{
				object[] subform = (object[])arg_;
				int type = ((JInteger)subform[0]).IntValue();
				// Type 0 carries a reply that was already received; Connected parses it as a
				// STATE_TOP reply and moves to STATE_MY_RANK.
				if (type == 0)
				{
					recv_ = (byte[])subform[1];
					Connected();
					recv_ = null;
				}
				else
				{
					// Types 1 and 2 open the period menu on page 0 or 1; any other type keeps
					// page_ as it is.
					if (type == 1)
					{
						page_ = 0;
					}
					else if (type == 2)
					{
						page_ = 1;
					}
					ChangeState(STATE_RANK_MENU);
				}
			}
			return true;
		}

		public override bool Update()
		{
			if (Config.TRIAL_VERSION)
			{
				return true;
			}
			// While the worker runs, input and parsing wait. Run sets connected_ before clearing
			// th_, so the first call that gets past this check sees the finished reply.
			if (th_ != null)
			{
				return true;
			}
			if (connected_)
			{
				Connected();
				recv_ = null;
				connected_ = false;
				return true;
			}

			// Stays in 0 to int.MaxValue - 1: from int.MaxValue - 1 the next value is int.MaxValue
			// % int.MaxValue = 0, so it never overflows.
			frame_ = (frame_ + 1) % int.MaxValue;

			if (state_ == STATE_TOP)
			{
				if (canvas_.CheckKeyRepeat(131072))
				{ // KEY_LEFT
					topMenuSelect_ = (topMenuSelect_ - 1 + TOP_MENU.Length) % TOP_MENU.Length;
				}
				else if (canvas_.CheckKeyRepeat(524288))
				{ // KEY_RIGHT
					topMenuSelect_ = (topMenuSelect_ + 1) % TOP_MENU.Length;
				}
				else if (canvas_.CheckKeyRepeat(65536))
				{ // KEY_UP
					// Adding 2 keeps the left operand non-negative on the two pages: from 0, (0 -
					// 1 + 2) % 2 = 1.
					page_ = (page_ - 1 + 2) % 2;
				}
				else if (canvas_.CheckKeyRepeat(262144))
				{ // KEY_DOWN
					page_ = (page_ + 1) % 2;
				}

				// m is the value that registration sends: the high score on page 0, lngs[4] on
				// page 1.
				long n = apdat_.GetNetHighScore();
				long m = apdat_.GetHighScore();
				if (page_ == 1)
				{
					n = (long)apdat_.sysSave_.lngs[5];
					m = (long)apdat_.sysSave_.lngs[4];
				}
				if (canvas_.CheckKeyPulse(1048576))
				{ // KEY_SELECT
					if (topMenuSelect_ == TOPMENU_MY_RANK)
					{
						// A zero value is refused with a page-specific dialog, and no request is
						// made.
						if (m == 0)
						{
							if (page_ == 0)
							{
								return formMan_.Push(SubForm.MakeDialog(LT("0Pは登録できません。")));
							}
							return formMan_.Push(SubForm.MakeDialog(LT("ﾗﾝｸ0は登録できません。")));
						}
						// The reply to this request is parsed by Connected as a STATE_TOP reply.
						Connect("regist," + GetRankingMode() + "," + m + ",0");
					}
					else if (topMenuSelect_ == TOPMENU_RANK)
					{
						rankMenuSelect_ = MYRANK_TODAY;
						ChangeState(STATE_RANK_MENU);
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}

			}
			else if (state_ == STATE_RANK_MENU)
			{

				if (canvas_.CheckKeyRepeat(131072))
				{ // KEY_LEFT
					rankMenuSelect_ = (rankMenuSelect_ - 1 + RANK_MENU.Length) % RANK_MENU.Length;
				}
				else if (canvas_.CheckKeyRepeat(524288))
				{ // KEY_RIGHT
					rankMenuSelect_ = (rankMenuSelect_ + 1) % RANK_MENU.Length;
				}
				else if (canvas_.CheckKeyPulse(1048576))
				{ // KEY_SELECT
					// A fresh list request uses -1 as the page field and focuses on the player's
					// own entry.
					nextRankFocus_ = RANKFOCUS_MY;
					Connect("ranking," + GetRankingMode() + "," + rankMenuSelect_ + ",-1");
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					if (arg_ != null)
					{
						return Pop();
					}
					ChangeState(STATE_TOP);
				}

			}
			else if (state_ == STATE_MY_RANK)
			{

				if (apdat_.IsPushSoftLabel(3))
				{
					if (arg_ != null)
					{
						return Pop();
					}
					ChangeState(STATE_TOP);
				}

			}
			else if (state_ == STATE_RANK)
			{

				// Paging stays within what the last reply reported: left needs rankPage_ above 0,
				// and right needs a rankPageNext_ other than -1.
				if (canvas_.CheckKeyPulse(131072) && rankPage_ > 0)
				{ // KEY_LEFT
					Connect("ranking," + GetRankingMode() + "," + rankMenuSelect_ + "," + (rankPage_ - 1));
				}
				else if (canvas_.CheckKeyPulse(524288) && rankPageNext_ != -1)
				{ // KEY_RIGHT
					Connect("ranking," + GetRankingMode() + "," + rankMenuSelect_ + "," + rankPageNext_);
				}
				else if (apdat_.IsPushSoftLabel(9))
				{
					// Labels 9 and 10 are the alternating left soft label: 10 is shown with
					// RANKFOCUS_MY and asks for page 0 with high focus, and 9 is shown with
					// RANKFOCUS_HIGH and asks for -1 with own focus.
					nextRankFocus_ = RANKFOCUS_MY;
					Connect("ranking," + GetRankingMode() + "," + rankMenuSelect_ + ",-1");
				}
				else if (apdat_.IsPushSoftLabel(10))
				{
					nextRankFocus_ = RANKFOCUS_HIGH;
					Connect("ranking," + GetRankingMode() + "," + rankMenuSelect_ + ",0");
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					formMan_.DrawAllForms();
					ChangeState(STATE_RANK_MENU);
				}

			}

			return true;
		}

		/// <summary>
		/// Runs on the Update thread after a request, or from Init. The soft labels that Connect
		/// cleared are restored first, so they return even when there is an error.
		/// </summary>
		public void Connected()
		{
			if (Config.TRIAL_VERSION)
			{
				return;
			}
			SetSoftLabel();
			// An HTTP error code of -1 pushes a no-my-menu form, and any other non-zero code
			// pushes a dialog; the state then stays as it was.
			if (bririlin.unity.io.Http.GetErrorCode() != 0)
			{
				if (bririlin.unity.io.Http.GetErrorCode() == -1)
				{
					formMan_.Push(SubForm.MakeNoMymenu(apdat_.GetHttpErrorText()));
				}
				else
				{
					formMan_.Push(SubForm.MakeDialog(apdat_.GetHttpErrorText()));
				}
				return;
			}
			try
			{
				if (state_ == STATE_TOP)
				{

					string[] lines = StringUtil.Split(JString.New(recv_), "\n");
					string[] sep = StringUtil.Split(lines[0], ",");
					myRank_ = new string[sep.Length];
					for (int i = 0; i < myRank_.Length; i++)
					{
						string[] rank = StringUtil.Split(JString.New(sep[i]), "|");
						myRank_[i] = LT("<0>位/<1>位", rank[0] + "\t" + rank[1]);
						// The all-time entry is also stored as 'rank/total' in strs[13] for page 0
						// or strs[14] for page 1.
						if (i == MYRANK_ALL)
						{
							if (page_ == 0)
							{
								apdat_.sysSave_.strs[13] = (SecureString)(rank[0] + "/" + rank[1]);
							}
							else if (page_ == 1)
							{
								apdat_.sysSave_.strs[14] = (SecureString)(rank[0] + "/" + rank[1]);
							}
						}
					}
					apdat_.SaveSystem();

					ChangeState(STATE_MY_RANK);

				}
				else if (state_ == STATE_RANK_MENU || state_ == STATE_RANK)
				{

					string[] lines = StringUtil.Split(JString.New(recv_), "\n");
					string[] page_split = StringUtil.Split(lines[0], ",");
					rankPage_ = JInteger.ParseInt(page_split[0]);
					rankPageNext_ = JInteger.ParseInt(page_split[1]);
					// A period nobody has scored in gives an empty line: no entries.
					string[] sep = StringUtil.Split(lines[1], ",", false, true, false);
					string[][] data = new string[sep.Length][];
					for (int i = 0; i < data.Length; i++)
					{
						data[i] = StringUtil.Split(sep[i], "|");
						// For example, 1234567 is stored in its comma-separated form; a value that
						// is not a number throws and ends in the generic error dialog.
						data[i][1] = AppData.CommaSeparate(JLong.ParseLong(data[i][1]));
						data[i][2] = JString.New(Base64.Decode(data[i][2]));
					}
					rankData_ = data;
					// Focus comes from the request only now, so SetSoftLabel in ChangeState shows
					// the matching left label.
					if (nextRankFocus_ == RANKFOCUS_HIGH)
					{
						rankFocus_ = RANKFOCUS_HIGH;
					}
					else
					{
						rankFocus_ = RANKFOCUS_MY;
					}
					apdat_.SaveSystem();
					ChangeState(STATE_RANK);

				}
			}
			catch (Exception)
			{
				// Any parse failure, such as too few lines or fields, shows one generic error
				// dialog and leaves the state unchanged.
				formMan_.Push(SubForm.MakeDialog(LT("エラーが発生しました")));
			}
		}

		public override void Draw(Graphics g)
		{
			if (Config.TRIAL_VERSION)
			{
				return;
			}
			int x_offset = 0;
			int y_offset = 17;
			FormManager formMan = FormManager.GetInstance();
			FormBase firstForm = formMan.GetForm(0);
			if (firstForm.GetId() == 0 || firstForm.GetId() == 1)
			{
				y_offset = 17;
			}

			view_.BeginWindow(g);
			try
			{
				GameView gview = GameView.GetInstance();
				// Centres a 240 by 240 area: on a 320 by 480 view, x is (320 - 240) / 2 = 40 and y
				// is 17 + 120 = 137.
				x_offset += (gview.GetGameWidth() - 240) / 2;
				y_offset += (gview.GetGameHeight() - 240) / 2;
				g.SetOrigin(x_offset, y_offset);
				try
				{
					_draw(g);
				}
				finally
				{
					// The origin is reset and the window ended in finally blocks, so an exception
					// thrown in _draw still leaves the graphics state restored.
					g.SetOrigin(0, 0);
				}
			}
			finally
			{
				view_.EndWindow();
			}
		}

		public void _draw(Graphics g)
		{
			// font is read once, before any PushFont, and all text centring below uses its widths.
			Font font = g.GetFont(null);
			long highScore = apdat_.GetNetHighScore();
			long score = apdat_.GetHighScore();

			if (state_ == STATE_TOP)
			{
				apdat_.DrawWindow(g, 180, 180, 0, LT("Netランキング <0>/<1>", (page_ + 1) + "\t" + 2));

				// 枠
				apdat_.DrawBox(g, 41, 57, 199, 199);

				// 左右カーソル
				if (apdat_.IsTopForm(this))
				{
					// The arrows bob by frame_ % 20 / 5, which is 0 to 3 pixels, moving away from
					// the box as the value grows.
					surface.GameView.AddTouch(g, 1, 54 - frame_ % 20 / 5, 37, apdat_.resCom_.seb[44], 3, 16);
					surface.GameView.AddTouch(g, 1, 183 + frame_ % 20 / 5, 37, apdat_.resCom_.seb[44], 1, 18);
				}

				// ポイント
				string pointStr = LT("現在のﾌﾟﾚｲﾎﾟｲﾝﾄ");
				if (page_ == 1)
				{
					pointStr = LT("新大陸の到達度");
				}
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(pointStr, 120 - font.StringWidth(pointStr) / 2, 68);

				// プレイポイント数
				string point = (string)apdat_.sysSave_.strs[page_];
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
				g.DrawString(point, 120 - font.StringWidth(point) / 2, 94);

				// 最高ｽｺｱ
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				if (page_ == 0)
				{
					g.DrawString(LT("ｽｺｱ"), 58, 118);
				}
				else
				{
					g.DrawString(LT("ﾗﾝｸ"), 58, 118);
				}

				// 最高ｽｺｱ 数
				string highScoreStr = string.Empty;
				if (page_ == 0)
				{
					highScoreStr = AppData.CommaSeparate(score) + "P";
				}
				else
				{
					highScoreStr = string.Empty + apdat_.sysSave_.lngs[4];
				}
				g.SetColor(Graphics.GetColorOfRGB(200, 100, 60));
				g.DrawString(highScoreStr, 186 - font.StringWidth(highScoreStr), 118);

				// メニュー
				if ((th_ == null) && !connected_)
				{
					apdat_.DrawBox(g, 60, 150, 181, 190);
					int x = 62;
					int width = 117;
					// 選んでいる所
					g.SetColor(Graphics.GetColorOfRGB(205, 235, 111));
					// Highlight and text share a 16-pixel step: item i is drawn at y 156 + 16i and
					// highlighted from 155 + 16i, so item 1 sits at 172 and 171.
					g.FillRect(x, 157 + 16 * topMenuSelect_ - 2, width, 14);

					g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
					for (int i = 0; i < TOP_MENU.Length; i++)
					{
						int y = 136 + 16 * (2 + i) - 12;
						g.DrawString(TOP_MENU[i], 120 - font.StringWidth(TOP_MENU[i]) / 2, y);
						// The touch id carries the item index in its low bits; GetTouchValue masks
						// them off to find the group.
						surface.GameView.AddTouch(g, 3, x, y - 1, width, 14, 0x20000 | i);
					}
				}
				else
				{
					// 通信中
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(LT("通信中"), 102, 166);
				}

			}
			else if (state_ == STATE_RANK_MENU)
			{

				string pageString = LT("ﾌﾟﾚｲﾎﾟｲﾝﾄ");
				if (page_ == 1)
				{
					pageString = LT("新大陸");
				}
				apdat_.DrawWindow(g, 180, 180, 0, pageString);

				// 枠
				apdat_.DrawBox(g, 41, 57, 199, 199);

				// メッセージ
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
				g.DrawString(LT("いつのﾗﾝｷﾝｸﾞ"), 84, 80);
				g.DrawString(LT("を見ますか？"), 84, 96);

				// 項目
				if ((th_ == null) && !connected_)
				{
					apdat_.DrawBox(g, 70, 122, 171, 192);
					int x = 72;
					int width = 97;
					// 選んでいる所
					g.SetColor(Graphics.GetColorOfRGB(205, 235, 111));
					// Item i is drawn at y 126 + 16i, and its highlight starts at the same y.
					g.FillRect(x, 122 + 4 + 16 * rankMenuSelect_, width, 14);

					g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
					for (int i = 0; i < RANK_MENU.Length; i++)
					{
						int y = 122 + 16 * (1 + i) - 12;
						g.DrawString(RANK_MENU[i], 120 - font.StringWidth(RANK_MENU[i]) / 2, y);
						surface.GameView.AddTouch(g, 3, x, y - 1, width, 14, 0xc0000 | i);
					}
				}
				else
				{
					// 通信中
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(LT("通信中"), 102, 154);
				}

			}
			else if (state_ == STATE_MY_RANK)
			{

				string header = LT("ﾌﾟﾚｲﾎﾟｲﾝﾄ");
				apdat_.DrawWindow(g, 180, 180, 0, header);

				// 枠
				apdat_.DrawBox(g, 41, 57, 199, 199);

				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.DrawString(LT("順位"), 108, 66);

				g.SetColor(Graphics.GetColorOfRGB(0, 90, 255));
				g.DrawLine(43, 84, 196, 84, 1);

				// Expects myRank_ to hold at least four entries; rows are 26 pixels apart,
				// starting at y 92.
				for (int i = 0; i < RANK_MENU.Length; i++)
				{
					g.SetColor(Graphics.GetColorOfRGB(0, 90, 255));
					g.DrawString(RANK_MENU[i], 106 - font.StringWidth(RANK_MENU[i]), 98 + 26 * i + 6 - 12);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(myRank_[i], 120 - font.StringWidth(myRank_[i]) / 2 + 38, 98 + 26 * i + 6 - 12);
				}

			}
			else if (state_ == STATE_RANK)
			{

				apdat_.DrawWindow(g, 180, 220, 0, LT("<0>のランキング", RANK_MENU[rankMenuSelect_]));

				// 枠
				apdat_.DrawBox(g, 41, 34, 199, 220);

				if ((th_ == null) && !connected_)
				{

					if (rankPage_ > 0)
					{
						// A pressed arrow is drawn at half alpha. Its touch area has a 20-pixel
						// margin and maps to the left key, so a tap goes through the same paging
						// branch in Update.
						bool isTouchPressed = view_.CheckTouch(3, 0x170000);
						if (isTouchPressed)
						{
							g.PushBlendMode(1, 255, 255, 255, 128);
						}
						apdat_.resCom_.seb[48].DrawFrame(g, 117, 36, apdat_.resCom_.img, 0, -1);
						if (isTouchPressed)
						{
							g.PopBlendMode();
						}
						surface.GameView.AddTouch(g, 3, 117, 36, 7, 5, 0x170000,
							TouchOption.Create().Margin(20, 20, 20, 20).Keys(131072));
					}

					if (rankPageNext_ != -1)
					{
						bool isTouchPressed = view_.CheckTouch(3, 0x170001);
						if (isTouchPressed)
						{
							g.PushBlendMode(1, 255, 255, 255, 128);
						}
						apdat_.resCom_.seb[48].DrawFrame(g, 117, 213, apdat_.resCom_.img, 1, -1);
						if (isTouchPressed)
						{
							g.PopBlendMode();
						}
						surface.GameView.AddTouch(g, 3, 117, 213, 7, 5, 0x170001,
							TouchOption.Create().Margin(20, 20, 20, 20).Keys(524288));
					}

					g.PushFont(10);
					int y = 46;
					// Rows are 14 pixels apart from y 46; page 0 draws the value as text with a P
					// suffix, and page 1 draws it with number images.
					for (int i = 0; i < rankData_.Length; i++)
					{
						g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
						string rank = LT("<0>位　", rankData_[i][0]);
						g.DrawString(rank, 50, y);
						g.SetColor(Graphics.GetColorOfRGB(0, 90, 255));
						g.DrawString(rankData_[i][2], 50 + font.StringWidth(rank), y);
						if (page_ == 0)
						{
							g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
							g.DrawString(rankData_[i][1] + "P", 190, y, 4);
						}
						else
						{
							apdat_.resCom_.DrawSeb(g, 146, y + 2, 183, 0);
							apdat_.DrawNumImage(g, 88, rankData_[i][1], 190, y, 0, 4);
						}
						y += 14;
					}
					g.PopFont();

				}
				else
				{
					// 通信中
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(LT("通信中"), 102, 123);
				}

			}
		}

		/// <summary>
		/// The mode is page_ * 2, plus 1 unless the service reports a cheater: page 1 gives "3", or
		/// "2" when IsCheater is true. Run also calls this from the worker thread.
		/// </summary>
		private string GetRankingMode()
		{
			KairoService service = KairoService.GetInstance();
			int mode = page_ * 2;
			if (!service.IsCheater())
			{
				mode++;
			}
			return mode.ToString();
		}

		public override bool Resume()
		{
			return true;
		}

		public override bool Finish()
		{
			return true;
		}

		/// <summary>
		/// Every state change goes through here so that the soft labels match the new state.
		/// </summary>
		private void ChangeState(int state)
		{
			state_ = state;
			SetSoftLabel();
		}

		private void SetSoftLabel()
		{
			int[] sl = softLabels_[state_];
			if (sl == null)
			{
				return;
			}
			int left = sl[0];
			int right = sl[1];
			// In STATE_RANK the left label alternates between 10 and 9 by focus, and Update acts
			// on whichever of the two is shown.
			if (state_ == STATE_RANK && rankFocus_ == RANKFOCUS_HIGH)
			{
				left = 9;
			}
			SetSoftLabel((string)AppData.softLabels_[left], (string)AppData.softLabels_[right], null, null);
		}

		/// <summary>
		/// Clears the soft labels while the request runs. Update ignores input while th_ is set, so
		/// only one request runs at a time.
		/// </summary>
		private void Connect(string url)
		{
			url_ = url;
			connected_ = false;
			SetSoftLabel(string.Empty, string.Empty, null, null);
			th_ = new JThread(this);
			th_.Start();
		}

		/// <summary>
		/// Runs on the worker thread. A regist command sends the three fields plus "1" for page 0
		/// or "0" for page 1. A ranking command first registers the local best if it beats the last
		/// sent value, then fetches the list. Exceptions are swallowed, and the finally block
		/// always flags completion and clears th_.
		/// </summary>
		public void Run()
		{
			try
			{
				KairoService service = KairoService.GetInstance();
				string[] urlSplit = url_.Split(",".ToCharArray());
				// The value registered is the one read in Update. The sent value for the current
				// page is then set from its local best.
				if (urlSplit[0] == "regist")
				{
					recv_ = service.ConnectRegistScore(urlSplit[1], urlSplit[2], urlSplit[3], page_ == 0 ? "1" : "0");
					if (page_ == 0)
					{
						// Marking the local value as sent means the ranking path registers it
						// again only after it grows.
						apdat_.SetNetHighScore(apdat_.GetHighScore());
					}
					else
					{
						apdat_.sysSave_.lngs[5] = apdat_.sysSave_.lngs[4];
					}
				}
				else if (urlSplit[0] == "ranking")
				{
					if (page_ == 0)
					{
						long netScore = apdat_.GetNetHighScore();
						long score = apdat_.GetHighScore();
						if (score > netScore)
						{
							// ハイスコアを更新していたら更新する
							service.ConnectRegistScore(GetRankingMode(), JString.ValueOf(score), "0", "1");
							apdat_.SetNetHighScore(apdat_.GetHighScore());
						}
					}
					else
					{
						// lngs[5] holds the last value sent for page 1 and lngs[4] the local one;
						// for example, with 7 over 5, 7 is sent first and lngs[5] becomes 7.
						if ((long)apdat_.sysSave_.lngs[4] > (long)apdat_.sysSave_.lngs[5])
						{
							// ハイスコアを更新していたら更新する
							service.ConnectRegistScore(GetRankingMode(), JString.ValueOf((long)apdat_.sysSave_.lngs[4]), "0", "0");
							apdat_.sysSave_.lngs[5] = apdat_.sysSave_.lngs[4];
						}
					}
					// recv_ holds only the list reply; the reply to the registration above is
					// dropped.
					recv_ = service.ConnectRanking(urlSplit[1], urlSplit[2], urlSplit[3]);
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				connected_ = true;
				th_ = null;
			}
		}

		public override bool CheckMainWindow()
		{
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override int GetTouchValue(int type, int index)
		{
			// -0x10000 clears the low 16 bits: 0x20001 becomes 0x20000, the top menu group, and
			// returns topMenuSelect_.
			type &= -0x10000;
			switch (type)
			{
				case 0x20000:
					return topMenuSelect_;
				case 0xc0000:
					return rankMenuSelect_;
				case 0xe0000:
					return page_;
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			// Uses the same masking as GetTouchValue: a tap sets the selected index, and groups
			// not handled here go to the base class.
			type &= -0x10000;
			switch (type)
			{
				case 0x20000:
					topMenuSelect_ = value;
					break;
				case 0xc0000:
					rankMenuSelect_ = value;
					break;
				case 0xe0000:
					page_ = value;
					break;
				default:
					base.SetTouchValue(type, value);
					break;
			}
		}

		public override bool ProcessBackKey()
		{
			return true;
		}
	}
}
