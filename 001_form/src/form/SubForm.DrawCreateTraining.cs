/*
 * Draws one modal sub-window, chosen by type_. The choices are the leader or pupil creation screen
 * (page 0 sets name, look and job, page 1 spends stat points), the training screen with its
 * animated run, the work confirmation for a lab task, the aircraft customization result, and the
 * adventure result; any other type_ is handed to _draw4. Each branch calls DrawWindow, lays out
 * its content from the returned rect array and registers touch areas with GameView.AddTouch, where
 * list rows use ids of the form 131072 | row. Selection state (page_, select_, clist1_, list1_)
 * and animation counters (mode_, frame_, loopCounter_) are read here. In this method only the
 * training marker steps frame2_. The creation page writes the chosen job, gender and head into
 * chara_ before drawing its preview, and the adventure result creates viewport_ the first time it
 * is needed.
 */
using main;
using surface;
using bririlin.unity.surface;
using bririlin.unity.graph;
#pragma warning disable 105,108,109,162,219,414,429,1522,1574,3021

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>IKtRunnable 実行対象メソッド</summary>
		private void _draw3b(bririlin.unity.ui.Graphics g)
		{
			// 担当者作成/弟子作成
			if(type_==TYPE_CREATE_PC || type_==TYPE_CREATE_PUPIL)
			{
				// The two size values passed to DrawWindow depend on the page. Page 0 gives 218
				// and 170+32 = 202. Page 1 gives 218-40 = 178 and 170+36+44 = 250.
				int h = 218 ;
				int dy = 170 ;
				//
				if(page_==1)
				{
					h -= 40 ;
					dy += 36 ;
				}
				//
				if(page_==0)
				{ dy += 32 ; }
				else
				if(page_==1)
				{ dy += 44 ; }
				//
				string title = MyFormBase.LT("リーダーの作成") ;
				// The title defaults to the leader text and switches only for TYPE_CREATE_PUPIL,
				// so any other creation type would show the leader title.
				if(type_==TYPE_CREATE_PUPIL)
				{ title = MyFormBase.LT("弟子の作成") ; }
				//
				int[] rect = DrawWindow(g, h, 
					dy, 
					title, 
					8, 24, 21, 4) ;
				//
				int y = MyFormBase.GetBoxHeaderY(rect[6]) ;
				//
				int[] param = this.clist1_[page_][select_] ;
				// The first element of the selected row is its kind, and the rest of this branch
				// tests it. Kind 0 is the name row, 6 the short name, 1 gender, 2 face, 3 job, 4 a
				// stat with its status index in element 1, 7 the random button and 5 the finishing
				// command.
				int param1 = param[0] ;
				//性別
				int tx = 0 ;
				//顔
				int fc = 0 ;
				//職業
				int ps = 0 ;
				// Every page of clist1_ is scanned, not just the current one, so page 1 can still
				// show the gender, face and job picked on page 0. If a kind appears more than
				// once, the last match wins. ps indexes qlist1_[2] to get the job id, and fc
				// indexes qlist1_[1] to get the head.
				for(int i = 0; i < this.clist1_.Length; ++i)
				{
					for(int j = 0; j < this.clist1_[i].Length; ++j)
					{
						if(this.clist1_[i][j][0]==1)
						{ tx = this.clist1_[i][j][1] ; }
						if(this.clist1_[i][j][0]==2)
						{ fc = this.clist1_[i][j][1] ; }
						if(this.clist1_[i][j][0]==3)
						{ ps = this.clist1_[i][j][1] ; }
					}
				}
				//
				int[] boy = this.qlist1_[2] ;
				//
				data.JobData pspd = this.apdat_.jobData_[boy[ps]] ;
				//
				g.SetColor(60, 
					100, 
					200) ;
				//
				string str = "" ;
				// On page 0 the hint invites setting look and job. On page 1 it invites spending
				// points to raise abilities. The hint is replaced below when the cursor is on a
				// job or stat row.
				if(page_==0)
				{ str = MyFormBase.LT("外見と職業を設定しましょう") ; }
				else
				{ str = MyFormBase.LT("ﾎﾟｲﾝﾄを割り振って能力ｱｯﾌﾟ!!") ; }
				// With the cursor on the job row, the line shows the job's explanation. On a stat
				// row it shows STATUSEXPLAIN for that row's status index. On any other row it
				// shows the page hint.
				if(param1==3)
				{
					g.DrawString2(pspd.explain_, 
						120f, 
						(float)y, 2) ;
				}
				else
				if(param1==4)
				{
					g.DrawString2(data.Character.STATUSEXPLAIN[param[1]], 
						120f, 
						(float)y, 2) ;
				}
				else
				{
					g.DrawString(str, 
						120f, 
						(float)y, 2) ;				
				}
				//
				int item_hei = 24 ;
				// Shared row layout: x0 is the label column, x1 = x0 + 29 is where the value box
				// starts, and x2 is 10 px inside the window's right edge. Page 1 replaces all
				// three values below.
				y = rect[6] + 13 ;
				int y1 = y ;
				int x0 = rect[9] + 70 ;
				int x2 = rect[7]-10 ;
				int x1 = x0 + 24 + 5 ;
				y1 = y ;
				// The selection is copied into chara_ on every draw and before DrawHuman, so the
				// preview figure always matches the current gender, face and job choices.
				if(this.page_==0)
				{
					this.chara_.job_ = pspd.id_ ;
					this.chara_.gender_ = tx ;
					this.chara_.head_ = this.qlist1_[1][fc] ;
					//
					int x3 = rect[9] + 36 ;
					// The preview figure stands 64 px below the first row. Outside Japanese mode
					// it is moved 10 px left, as the next call shows.
					int y2 = y1 + 48 + 16 ;
					this.apdat_.DrawHuman(g, x3+(MyFormBase.Jp()?0:-10), y2, 
						3, 
						this.apdat_.GetBodyFrame(3, this.loopCounter_), 
						this.chara_,
						0, 
						0, 
						-1);
					//
					for(int i = 0; i < 5; ++i)
					{
						// The five rows are name, short name, gender, face and job. Each row adds
						// item_hei (24) to y1, and each touch id is 131072 | i with i as the row
						// number.
						if(i==0)
						{
							g.SetColor(60, 
								100, 
								200) ;
							g.DrawString(
								LF(",-20"), 
								MyFormBase.LT("名前"), 
								(float)x0, 
								(float)y1);
							//
							string str2 = this.chara_.name_ ;
							g.SetColor(0, 0, 0) ;
							// A name that is still empty is drawn in gray as a placeholder. The
							// highlight flags passed to DrawSelect turn on when the cursor's row
							// kind is 0 (name) or 6 (short name).
							if(java.lang.StringEx.Length(str2)==0)
							{ str2 = MyFormBase.LT("(未設定)") ; g.SetColor(128, 128, 128) ; }
							//
							int[] rect2 = DrawSelect(g, str2, x1, y1, x2-x1, 2, (param1==0), (param1==0)) ;
							//
							GameView.AddTouch(g, 3, 
								rect2[0], 
								rect2[1], 
								rect2[2], 
								rect2[3], 
								131072 | i, 
								TouchOption.Create(256)) ;
						}
						else
						if(i==1)
						{
							g.SetColor(60, 
								100, 
								200) ;
							g.DrawString(
								LF(",-20"), 
								MyFormBase.LT("略称"), 
								(float)x0, 
								(float)y1);
							//
							string str2 = this.chara_.omit_ ;
							g.SetColor(0, 0, 0) ;
							if(java.lang.StringEx.Length(str2)==0)
							{ str2 = MyFormBase.LT("(未設定)") ; g.SetColor(128, 128, 128) ; }
							//
							int[] rect2 = DrawSelect(g, str2, x1, y1, x2-x1, 2, (param1==6), (param1==6)) ;
							//
							GameView.AddTouch(g, 3, 
								rect2[0], 
								rect2[1], 
								rect2[2], 
								rect2[3], 
								131072 | i, 
								TouchOption.Create(256)) ;
						}
						else
						if(i==2)
						{
							g.SetColor(60, 
								100, 
								200) ;
							g.DrawString(
								LF(",-20"), 
								MyFormBase.LT("性別"), 
								(float)x0, 
								(float)y1);
							// The gender, face and job rows draw their value without a highlight.
							// They register left and right arrow touches (ids 27 and 28, frames 0
							// and 1 of seb[44]) at the two ends of the box. The arrows move out by
							// 1 px for 5 ticks of loopCounter_ and back for 5.
							g.SetColor(0, 0, 0) ;
							//
							int[] rect2 = DrawSelect(g, 
								data.Character.GENDERNAMES[tx], 
								x1, y1, x2-x1, 2, 
								false, 
								false) ;
							//
							GameView.AddTouch(g, 27, 
								x1 + 10 - loopCounter_/5%2, 
								y1 + 5, 
								this.apdat_.resCom_.seb[44], 
								0, 
								131072 | i, TouchOption.Create(4)) ;
							GameView.AddTouch(g, 28, 
								x2 - 10 + loopCounter_/5%2, 
								y1 + 5, 
								this.apdat_.resCom_.seb[44], 
								1, 
								131072 | i, TouchOption.Create(4)) ;
						}
						else
						if(i==3)
						{
							g.SetColor(60, 
								100, 
								200) ;
							g.DrawString(
								LF(",-26"), 
								MyFormBase.LT("顔"), 
								(float)(x0+6), 
								(float)y1);
							// Face numbers are shown starting at 1: fc = 0 appears as "1".
							g.SetColor(0, 0, 0) ;
							//
							int[] rect2 = DrawSelect(g, 
								""+(fc+1), 
								x1, y1, x2-x1, 2, 
								false, 
								false) ;
							//
							GameView.AddTouch(g, 27, 
								x1 + 10 - loopCounter_/5%2, 
								y1 + 5, 
								this.apdat_.resCom_.seb[44], 
								0, 
								131072 | i, TouchOption.Create(4)) ;
							GameView.AddTouch(g, 28, 
								x2 - 10 + loopCounter_/5%2, 
								y1 + 5, 
								this.apdat_.resCom_.seb[44], 
								1, 
								131072 | i, TouchOption.Create(4)) ;
						}
						else
						if(i==4)
						{
							g.SetColor(60, 
								100, 
								200) ;
							g.DrawString(
								LF(",-20"), 
								MyFormBase.LT("職業"), 
								(float)x0, 
								(float)y1);
							g.SetColor(30,30,30) ;
							//画像を描く
							int wid = g.GetFont((bririlin.unity.ui.Font)null).StringWidth(pspd.name_)+20 ;
							this.apdat_.resCom_.DrawSeb(g, 
								(float)(x1 + (x2 - x1)/2 - wid/2), 
								(float)(y1 - 3), 
								79, 
								pspd.icon_) ;
							g.DrawString(pspd.name_, 
								(float)(x1 + (x2 - x1)/2 - wid/2 + 20), 
								(float)y1);
							GameView.AddTouch(g, 27, 
								x1 + 10 - loopCounter_/5%2, 
								y1 + 5, 
								this.apdat_.resCom_.seb[44], 
								0, 
								131072 | i, TouchOption.Create(4)) ;
							GameView.AddTouch(g, 28, 
								x2 - 10 + loopCounter_/5%2, 
								y1 + 5, 
								this.apdat_.resCom_.seb[44], 
								1, 
								131072 | i, TouchOption.Create(4)) ;
						}
						// Each row moves the cursor down by a fixed 24 px, whatever the row
						// contains.
						y1 += item_hei ;
					}
				}
				else
				{
					// The stat page uses a narrower layout: labels 20 px in from the left, and a
					// 50 px value column ending 20 px from the right edge.
					x0 = rect[9] + 20 ;
					x2 = rect[7]-20 ;
					x1 = x2-50 ;
					g.SetColor(60, 
						100, 
						200) ;
					g.DrawString(MyFormBase.LT("残り"), 
						(float)x0, 
						(float)y1);
					g.SetColor(30,30,30) ;
					// The number of points left (value1_) is drawn with anchor 4 so that it ends
					// just before the "P" suffix drawn 2 px further right.
					g.DrawString(""+this.value1_, 
						(float)(x0+24+20), 
						(float)y1, 4);
					g.SetColor(60, 
						100, 
						200) ;
					g.DrawString("P", 
						(float)(x0+24+20+2), 
						(float)y1);
					//
					int wid = g.StringWidth(MyFormBase.LT("ﾗﾝﾀﾞﾑ"))+10 ;
					// The random-allocation button is centered in the value column. Its touch id
					// is bare 131072, meaning row 0 of the page, and it is highlighted when the
					// row kind is 7.
					g.SetColor(0, 0, 0) ;
					//
					int[] rect2 = DrawSelect(g, 
						MyFormBase.LT("ﾗﾝﾀﾞﾑ"), 
						x1 + (x2-x1)/2 - wid/2, y1, wid, 2, 
						(param1==7), (param1==7)) ;
					//
					GameView.AddTouch(g, 3, 
						rect2[0], 
						rect2[1], 
						rect2[2], 
						rect2[3], 131072, 
						TouchOption.Create(256)) ;
					//
					y1 += item_hei+2 ;
					// One line per entry in MAIN_STATUS: icon, name, current value, and the arrows
					// shown when points can be moved.
					for(int i = 0; i < data.Character.MAIN_STATUS.Length; ++i)
					{
						int index = data.Character.MAIN_STATUS[i] ;
						//アイコン
						this.apdat_.resCom_.DrawSeb(g, (float)x0, 
							(float)(y1-1), 
							86, 
							data.Character.STATUSICONS[index]) ;
						//
						g.SetColor(60, 100, 200) ;
						g.DrawString(data.Character.STATUSNAME[index], 
							(float)(x0+20), 
							(float)y1);
						g.SetColor(30,30,30) ;
						int point = 0 ;
						// Points already spent on this status come from any row of kind 4 whose
						// status index matches, across all pages, with the amount in element 2.
						// The number shown is the base value plus those points, so base 12 with 3
						// points spent shows 15.
						for(int j = 0; j < this.clist1_.Length; ++j)
						{
							for(int k = 0; k < this.clist1_[j].Length; ++k)
							{
								if(this.clist1_[j][k][0]==4 && this.clist1_[j][k][1]==index)
								{ point = this.clist1_[j][k][2] ; }
							}
						}
						//数値
						g.DrawString(""+(this.chara_.status_[index]+point), 
							(float)(x1 + (x2-x1)/2), 
							(float)y1, 2);
						int pid = -1 ;
						int[] clist = null ;
						// pid is the position of this status's row on the current page, so its
						// arrows report 131072 | pid and the input code can tell which stat was
						// tapped. The decrease arrow appears only when points have been spent on
						// this row.
						for(int j = 0; j < this.clist1_[page_].Length; ++j)
						{
							if(this.clist1_[page_][j][0]==4 && 
								this.clist1_[page_][j][1]==index)
							{ clist = this.clist1_[page_][j] ; pid = j ; break ; }
						}
						//
						if(clist[2] > 0)
						{
							GameView.AddTouch(g, 27, 
								x1 + 10 - loopCounter_/5%2, 
								y1 + 5, 
								this.apdat_.resCom_.seb[44], 
								0, 
								131072 | pid, 
								TouchOption.Create(4)) ;
						}
						// The increase arrow needs points left in value1_ and a total below 50.
						// Example: base 48 with 2 points spent gives 50, so the arrow is hidden.
						if(value1_ > 0 && this.chara_.status_[index]+point < 50)
						{
							GameView.AddTouch(g, 28, 
								x2 - 10 + loopCounter_/5%2, 
								y1 + 5, 
								this.apdat_.resCom_.seb[44], 
								1, 
								131072 | pid, 
								TouchOption.Create(4)) ;
						}
						//
						y1 += item_hei ;
					}
				}
				// The footer command sits at the box footer position derived from rect[8].
				y1 = MyFormBase.GetBoxFooterY(rect[8]);
				//コマンド
				g.SetColor(0, 0, 0) ;
				if(page_==0)
				{
					int[] rect2 = DrawCommand(g, 
						MyFormBase.LT("次へ"), 
						120, 
						y1, 2, 
						(param1==5), 10, 
						(param1==5)) ;
					// The command is treated as the last row of the page. Its id is 131072 | (row
					// count - 1), because subtraction binds tighter than |: with 6 rows the id is
					// 131072 | 5.
					GameView.AddTouch(g, 2, 
						rect2[0], rect2[1], rect2[2], rect2[3], 
						131072 | clist1_[page_].Length-1, 
						TouchOption.Create(2));			
				}
				else
				{
					int[] rect2 = null ;
					// When creating the first leader (TYPE_CREATE_PC with arg1_ 0) the command
					// reads as starting the game. In every other case it reads as finishing
					// creation.
					if(type_==TYPE_CREATE_PC && arg1_==0)
					{
						rect2 = DrawCommand(g, 
							MyFormBase.LT("ゲームを開始する"), 
							120, 
							y1, 2, 
							(param1==5), 10, 
							(param1==5)) ;
					}
					else
					{
						rect2 = DrawCommand(g, 
							MyFormBase.LT("作成完了"), 
							120, 
							y1, 2, 
							(param1==5), 10, 
							(param1==5)) ;
					}
					GameView.AddTouch(g, 2, 
						rect2[0], rect2[1], rect2[2], rect2[3], 
						131072 | clist1_[page_].Length-1, 
						TouchOption.Create(2));			
					//
					int hi = 2 ;
					// The small figure beside the command uses pose 2 timed by loopCounter_. When
					// the command is selected (kind 5) it switches to pose 5, timed by frame2_,
					// with the 0/1 frame flipped by (1 + frame) % 2.
					int fi = 0 ;
					if(param1==5)
					{
						hi = 5 ;
						fi = (1+this.apdat_.GetBodyFrame(hi, this.frame2_))%2 ;
					}
					else
					{
						fi = this.apdat_.GetBodyFrame(hi, this.loopCounter_) ;
					}
					//
					this.apdat_.DrawHuman(g, rect[9]+6, y1+14, 
						hi, fi, 
						this.chara_,
						0, 
						0, 
						-1);
				}
			}
			else
			// トレーニング
			if(type_==TYPE_TRAINING)
			{
				// Window flag 4 is always set, and 8 is added while a training runs (mode_ not 0).
				// The page count is the ceiling of list1_.Length / 5: 11 entries give (11+4)/5 = 3
				// pages.
				int ob = 4 ;
				if(this.mode_!=0)
				{ ob |= 8 ; }
				//
				int[] rect = DrawWindow(g, 218, 190, 
					MyFormBase.LT("訓練"), 
					8, 24, 37, ob,
					this.page_, 
					(this.list1_.Length+5-1)/5) ;
				//
				int y = MyFormBase.GetBoxHeaderY(rect[6]) ;
				//
				int x0 = rect[9] + 65 ;
				int x1 = rect[7]-10 ;
				//
				data.TrainingData td = null ;
				// The effects preview comes from the training that is running. When idle it comes
				// from the entry under the cursor, at index page_*5 + select_ (page 1, row 2 gives
				// index 7). An out-of-range index or a -1 entry leaves td null, and -1 entries are
				// the skill-growth row.
				if(this.mode_!=0)
				{ td = this.training_ ; }
				else
				if(this.page_*5+this.select_ < this.list1_.Length)
				{
					int val = this.list1_[this.page_*5+this.select_] ;
					if(val!=-1)
					{ td = this.apdat_.trainingData_[this.list1_[this.page_*5+this.select_]] ; }
				}
				//
				g.SetColor(60, 
					100, 
					200) ;
				
				//タイトル
				if(this.mode_==0)
				{
					// While energy is below its maximum, the time to the next point is shown as
					// minutes and seconds. tt is the heal interval minus the milliseconds since
					// energyHealTime_, divided by 1000.
					int x2 = x0 - 37 ;
					int y3 = y - 10 ;
					//画像
					this.apdat_.resGame_.DrawSeb(g, (float)x2, (float)y3, 18) ;
					//
					if(this.chara_.energy_ < this.chara_.GetEnergyMax())
					{
						// ちゃーじ
						long tt = (this.chara_.GetEnergyHealTime()-(AppData.GetTimeMillis()-this.chara_.energyHealTime_))/1000 ;
						// The seconds are padded to two digits, for example tt = 125 gives "05".
						// The minutes (2) and the separator sprite are drawn to their left only
						// when tt/60 is above 0.
						string stt = MyFormBase.Format(tt % 60, 2, '0') ;
						this.apdat_.DrawNumImage(g, 84, 
							stt, 
							(float)(x2+25), 
							(float)(y3+3), 0f, 4) ;
						if(tt/60 > 0)
						{
							this.apdat_.resCom_.DrawSebAnchor(g, (float)(x2+14), 
								(float)(y3+3), 
								84, 
								10, 4) ;
							this.apdat_.DrawNumImage(g, 84, 
								tt / 60, 
								(float)(x2+9), 
								(float)(y3+3), 0, 4) ;
						}
					}
					else
					{
						// まんたん
						this.apdat_.resGame_.DrawSeb(g, (float)(x2+6), 
							(float)(y3+3), 77) ;
					}
					//
					g.DrawString(MyFormBase.LT("気力"), (float)x0, (float)y);
					g.DrawString(MyFormBase.LT("費用"), (float)x1, (float)y, 4);
					int xx = x0+50 ;
					//
					g.SetColor(30,30,30) ;
					// Current energy ends at xx. For the selected training, its energy cost is
					// drawn in red 4 px to the right as "-n", so 7 with a cost of 3 reads "7 -3".
					g.DrawString(""+this.chara_.energy_, (float)xx, (float)y, 4) ;
					if(td!=null)
					{
						xx += 4 ;
						g.SetColor(255, 0, 0) ;
						g.DrawString("-"+td.energy_, (float)xx, (float)y);
					}
				}
				else
				{
					// During a run, the header shows the character's name instead, fitted into a
					// 72 px wide box centered on the game width.
					g.DrawText(this.chara_.name_,
						(float)((this.view_.GetGameWidth()-72)/2), (float)y, 72f, 2) ;
				}
				//
				int sy = rect[9]+8 ;
				int sx = rect[6]+8 ;
				int shi = 45 ;
				int swd = rect[8]-8-sx ;
				int hu = 3 ;
				int hi = this.apdat_.GetBodyFrame(hu, this.loopCounter_) ;
				int sf = 0 ;
				int hy = sy + shi/2 ;
				int hx = sx + swd-8 ;
				//背景
				g.SetColor(68, 19, 21) ;
				g.DrawRect2((float)(sy-1), (float)(sx-1), (float)(shi+2), (float)(swd+2)) ;
				// The hanger backdrop is drawn before either figure so that the figure appears on
				// top of it.
				this.DrawHanger(g, sy, sx, shi, swd, hx, 1f, false) ;
				//
				if(this.mode_==0)
				{
					this.apdat_.DrawHuman(g, hy, hx, 
						hu, hi, 
						this.chara_.id_,
						sf, 
						0, 
						-1) ;
				}
				else
				{
					// The training animation id picks the body sprite: 0 uses 7, 1 uses 12 and 2
					// uses 13. Any other id keeps the idle sprite 3.
					int tid = this.training_.animation_ ;
					if(tid==0)
					{ hu = 7 ; }
					if(tid==1)
					{ hu = 12 ; }
					if(tid==2)
					{ hu = 13 ; }
					//
					if(tid==2)
					{
						if(this.mode_==1)
						{
							hi = 0 ;
							int fs = 0 ;
							// fs adds up the thresholds, so the reading animation runs frame 0 for
							// frames 0-9, 1 for 10-19, 2 for 20-39, 1 for 40-49 and 3 for 50-79.
							// From frame 80 on it falls back to the 0 set above.
							if(this.frame_ < (fs+=10))
							{ hi = 0 ; }
							else
							if(this.frame_ < (fs+=10))
							{ hi = 1 ; }
							else
							if(this.frame_ < (fs+=20))
							{ hi = 2 ; }
							else
							if(this.frame_ < (fs+=10))
							{ hi = 1 ; }
							else
							if(this.frame_ < (fs+=30))
							{ hi = 3 ; }
						}
						if(this.mode_>=2)
						{
							hi = 0 ;
							// After the run (mode_ 2 or higher), a paid training (cost_ not
							// negative) that ended with value2_ at 0 or below switches to sprite
							// 14, timed by frame_.
							if(this.training_!=null && this.value2_<=0 && this.training_.cost_>=0)
							{
								hu = 14 ;
								hi = this.apdat_.GetBodyFrame(hu, this.frame_) ;
							}
						}
					}
					else
					{
						if(this.mode_==1)
						{
							// times is how many ticks each cell of the sprite lasts and fms is its
							// number of cells. The cell index starts at 1 and wraps with (1 +
							// frame_/times) % fms.
							int times = AppData.BODY_PARAMS[hu][0] ;
							int fms = this.apdat_.resBody_.seb[hu].GetMaxFrame() ;
							//
							hi = (1+this.frame_/times)%fms ;
							// The play time is cut down to whole loops within a budget of 40
							// ticks, or 50 if one loop takes more than 40. Example: 4 cells at 6
							// ticks is 24, 40/24*24 = 24, so the rest pose returns at frame 24. A
							// loop longer than 50 gives 0, so the rest pose shows from the start.
							int wt = fms*times ;
							if(wt>40)
							{ wt = 50/wt*wt ; }
							else
							{ wt = 40/wt*wt ; }
							if(wt <= this.frame_)
							{ hi = 0 ; }
						}
						if(this.mode_==2)
						{
							hi = 0 ;
							// In the result phase a big success uses sprite 6, alternating two
							// cells timed from frame_-4. The failure test runs after it and
							// overrides it, choosing 15 when sprite 12 was in use and 14
							// otherwise.
							if(this.trainingBigBonus_)
							{
								hu = 6 ;
								hi = (1+this.apdat_.GetBodyFrame(hu, this.frame_-4))%2 ;
							}
							if(this.value2_<=0 && this.training_.cost_>=0)
							{
								if(hu==12)
								{ hu = 15 ; }
								else
								{ hu = 14 ; }
								hi = this.apdat_.GetBodyFrame(hu, this.frame_) ;
							}
						}
					}
					//枠
					g.SetColor(68, 19, 21) ;
					// The frame is drawn again after the backdrop, so the border stays visible
					// above anything the first pass covered.
					g.DrawRect2((float)(sy-1), (float)(sx-1), (float)(shi+2), (float)(swd+2)) ;
					//情報下に人を挿入する
					if(tid==2)
					{
						// Animation 2 draws the room, the figure and the book as depth-sorted
						// objects inside the preview clip. The clip is removed again after
						// DrawZSortObjects.
						g.SetClip((float)sy, (float)sx, (float)shi, (float)swd) ;
						//
						hy = hy - 5 - 6 ;
						hx = hx - 8 - 20 + 3 ;
						//
						this.apdat_.ClearZSortObjects() ;
						//背景情報
						int x3 = sy - 6 ;
						// The background layers are keyed at row y3 = sx + 210. Each call packs
						// the layer range into one int: start shifted left 16 and last shifted
						// left 8.
						int y3 = sx + 135 + 75 ;
						foreach(bririlin.unity.ui.DepthInfo di in this.apdat_.resPub_.seb[40].GetDepthInfo(0,200,0))
						{
							this.apdat_.InsertGameObject(0, 23, 0, y3*200+di.depth, 40, 0, x3, y3, 0, 
								(di.start << 16) | (di.GetLast() << 8)) ;
						}
						//人
						foreach(bririlin.unity.ui.DepthInfo di in this.apdat_.resBody_.seb[hu].GetDepthInfo(hi,200,0))
						{
							// The depth key is the row times 200 plus the layer depth,
							// so layers of one sprite stay in order within its row.
							this.apdat_.InsertGameObject(0, 2, this.chara_.id_, (hx+5)*200+di.depth, 
								hu, hi, hy, hx, 0, 
								(di.start << 16) | (di.GetLast() << 8)) ;
						}
						//本
						int x4 = sy + 33 ;
						// The book is keyed at its row y4*200, so it sorts against the figure's
						// key of (hx+5)*200 plus its layer depth.
						int y4 = sx + 71 ;
						hi = 0 ;
						// While the run plays, the book uses frame 0 for 60 frames, frame 1 for
						// the next 20 and frame 2 after that. In the result phases it stays on
						// frame 2.
						if(this.mode_==1)
						{
							int fs = 0 ;
							if(this.frame_ < (fs+=60))
							{ hi = 0 ; }
							else
							if(this.frame_ < (fs+=20))
							{ hi = 1 ; }
							else
							{ hi = 2 ; }
						}
						else
						{ hi = 2 ; }
						this.apdat_.InsertGameObject(0, 3, -1, y4*200, 8, hi, x4, y4) ;
						//
						this.apdat_.Zsort(0) ;
						this.apdat_.DrawZSortObjects(g, 0, false) ;
						//
						g.ClearClip() ;
					}
					else
					{
						//ハンガー表示
						this.DrawHanger(g, sy, sx, shi, swd, hx, 1f, false) ;
						//
						this.apdat_.DrawHuman(g, hy, hx, 
							hu, hi, 
							this.chara_.id_,
							sf, 
							0, 
							-1) ;
					}
					//気合いついたときの吹き出し
					if(this.mode_==1)
					{
						// When the character's aura type is 0, a speech bubble shows for the first
						// 30 frames of the run, 35 px above the floor line.
						if(this.chara_.useAuraType_==0 && this.frame_ < 30)
						{
							this.apdat_.DrawFukidashi(g, (float)hy, 
								(float)(hx-35), 
								AppData.FUKIDASHI_AURA, this.frame_) ;
						}
					}
					// In phase 3 and later, a big success adds a second bubble while
					// trainingBigBonusFrame_ is positive.
					if(this.mode_>=3 && this.trainingBigBonus_)
					{
						if(this.trainingBigBonusFrame_>0)
						{
							this.apdat_.DrawFukidashi(g, (float)hy, 
								(float)(hx-35), 
								AppData.FUKIDASHI_YATTA, this.frame_) ;
						}
					}
				}
				//
				y = rect[6]+9 ;
				int x5 = x0 ;
				if(this.mode_==0)
				{
					// sx0 and sy0 store where the selected row is, so the cursor sprite can be
					// drawn after the loop. They stay 0 if select_ is outside 0-4.
					int sy0 = 0 ;
					int sx0 = 0 ;
					int tbase = this.page_*5 ;
					for(int i = 0; i < 5; ++i)
					{
						int tgt = tbase + i ;
						//
						int sclr = i==this.select_ ? AppData.COLOR_SELECT_TEXT : bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30) ;
						if(i==this.select_)
						{
							g.SetColor(AppData.COLOR_SELECT_BG) ;
							g.FillRectPoint((float)(x0-1), (float)(y-1),
								(float)(x1+1), (float)(y+12+1)) ;
							//
							sx0 = x1-12 ;
							sy0 = y ;
						}
						// Each of the five slots gets a 14 px tall touch area with id 131072 | i,
						// including slots past the end of list1_, which draw nothing.
						GameView.AddTouch(g, 12, x0-1, y-1, 
							x1-x0+2, 14, 
							131072 | i, TouchOption.Create(16)) ;
						if(tgt < this.list1_.Length)
						{
							data.TrainingData td2 = null ;
							if(this.list1_[tgt]!=-1)
							{ td2 = this.apdat_.trainingData_[this.list1_[tgt]] ; }
							// An entry whose energy cost would take energy below zero is grayed: 3
							// energy against a cost of 5 gives -2.
							if(td2!=null && this.chara_.energy_-td2.energy_ < 0)
							{ sclr = bririlin.unity.ui.Graphics.GetColorOfRGB(128, 128, 128) ; }
							//
							g.SetColor(sclr) ;
							if(td2==null)
							{
								g.DrawString(MyFormBase.LT("スキルを成長"), (float)x0, (float)y);
								this.apdat_.resCom_.DrawSebAnchor(g, 
									(float)(rect[7]-10), (float)y, 
									106, 
									0, 4) ;
							}
							else
							{
								g.DrawString(td2.name_, (float)x0, (float)y);
								// A negative cost means the training pays money. The amount is
								// shown as "+" with -cost_, in blue unless the row is selected or
								// the remaining energy would not stay above 0.
								if(td2.cost_ < 0)
								{
									if(i!=this.select_ && 
										this.chara_.energy_-td2.energy_ > 0)
									{ g.SetColor(0, 0, 255) ; }
									g.DrawString("+"+MyFormBase.YEN((long)(-td2.cost_)), (float)x1, (float)y, 4);
								}
								else
								{
									// A normal cost turns red when CheckMoney(cost_) fails.
									if(!this.apdat_.CheckMoney(td2.cost_))
									{ g.SetColor(255, 0, 0) ; }
									g.DrawString(MyFormBase.YEN((long)td2.cost_), (float)x1, (float)y, 4);
								}
							}
						}
						y += 20 ;
					}
					//
					if(apdat_.IsTopForm(this))
					{
						// The blinking cursor sprite is drawn only while this form is on top, 20
						// px right of the selected row's price edge.
						this.apdat_.resCom_.seb[1].Draw(g, (float)(sx0+20), 
							(float)(sy0-2+6), 
							this.apdat_.resCom_.img, -1) ;
					}
				}
				else
				if(this.mode_==1)
				{
					// cx0 is the middle between x5 and 10 px inside the right edge. The status
					// text and the gauge are centered on it.
					int cx0 = x5 + (rect[7]-10-x5)/2 ;
					
					//
					string text = MyFormBase.LT("<0>中", this.training_.execText_) ;
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 
						100, 
						200)); 
					g.DrawString(text, (float)cx0, (float)(y+20), 2) ;
					//
					int tm = 40 ;
					// The progress gauge lasts 40 frames, or 80 for animation 2. Its fill is
					// frame_*1000/(tm-10) per mille: with tm 40 it is 500 at frame 15 and full at
					// frame 30, then it holds until tm.
					if(this.training_.animation_==2)
					{ tm += 40 ; }
					if(this.frame_ < tm)
					{
						this.apdat_.resCom_.DrawSeb(g, (float)(cx0-40), 
							(float)(y+50), 55, 0) ;
						this.apdat_.DrawSeb(g, cx0-40, 
							y+50, 
							this.apdat_.resCom_.seb[55], 
							this.apdat_.resCom_.img, 
							1, 
							this.frame_* 1000/(tm-10),
							1000) ;
					}
					// 他の操作を受け付けないようにする
					GameView.AddTouch(2) ;
				}
				else
				if(this.mode_==2)
				{
					int cx0 = x5 + (rect[7]-10-x5)/2 ;
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 
						100, 
						200)); 
					g.DrawString(MyFormBase.LT("<0>中", this.training_.execText_), (float)cx0, (float)(y+20), 2) ;
					//
					GameView.AddTouch(2) ;
				}
				// 残り半分のエフェクト
				int tim = 43 ;
				// The result appears 3 frames after the gauge would end: at frame 43, or 83 for
				// animation 2.
				if(this.mode_==1 && 
					this.training_.animation_==2)
				{ tim += 40 ; }
				//
				if(this.mode_==2 ||
					(this.mode_==1 && this.frame_>=tim))
				{
					int ccy0 = y + 50 ;
					if(this.mode_==1)
					{
						int ct = this.frame_-(tim+3) ;
						ccy0 = ccy0 + 12 - AppData.ClampMax(ct,12) ;
					}
					// The result line is clipped to a 12 px strip at y+50. During the run it
					// starts at frame tim+3 one strip lower and rises with
					// ClampMax(frame_-(tim+3), 12), so it slides into view. In phase 2 it stays
					// fixed at y+50.
					g.SetClip(0f, (float)(y+50), (float)this.view_.GetGameWidth(), 12f) ;
					int cx0 = x5 + (rect[7]-10-x5)/2 ;
					// Result text priority: a paid-out reward (negative cost_, amount value3_)
					// comes first, then a big success, then a failure (value2_ at 0 or below on a
					// paid training), and otherwise "done".
					if(this.training_.cost_ < 0)
					{
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30)); 
						g.DrawString(MyFormBase.LT("報酬 <0>",MyFormBase.YEN((long)this.value3_)), (float)cx0, (float)ccy0, 2) ;
						
					}
					else
					if(this.trainingBigBonus_==true)
					{
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0,0,255)) ; 
						g.DrawString(MyFormBase.LT("大成功!!"), (float)cx0, (float)ccy0, 2) ;
						
					}
					else
					if(this.value2_<=0 && this.training_.cost_>=0)
					{
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30)); 
						g.DrawString(MyFormBase.LT("失敗…"), (float)cx0, (float)ccy0, 2) ;
						
					}
					else
					{
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30)); 
						g.DrawString(MyFormBase.LT("完了"), (float)cx0, (float)ccy0, 2) ;
						
					}
					g.ClearClip() ;
				}
				//
				y = rect[2]-32-1 ;
				// The six status cells form two rows of three. i%3 picks the column from
				// GetEvenlyDivisionArea and i/3 picks the 16 px row, so i = 4 is the middle column
				// of the second row.
				for(int i = 0; i < 6; ++i)
				{
					int index = data.TrainingData.EFFIDSTATUS[i] ;
					int[] rectf = this.apdat_.GetEvenlyDivisionArea(rect[9]+2, 
						rect[7], 
						5, i%3, 3) ;
					//
					int yy = y+i/3*16 ;
					//
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 
						100, 
						200)) ;
					g.DrawString(data.Character.STATUSNAME[index], 
						(float)rectf[0], 
						(float)yy);
					//
					if(mode_==0)
					{
						//
						this.apdat_.DrawNumImage(g, 25, 
							(long)this.chara_.GetStatus(index), 
							(float)(rectf[1]-10), 
							(float)(yy+1), 0, 4) ;
						//
						int[] ri = null ;
						// When idle, a sprite next to each value shows how the selected training
						// affects that status. GetEffectSebFrameStatus returns the sprite number
						// and frame, or null for no effect.
						if(td!=null)
						{ ri = td.GetEffectSebFrameStatus(index) ; }
						if(ri!=null)
						{
							this.apdat_.resGame_.DrawSeb(g, 
								(float)(rectf[1]-8), (float)yy, 
								ri[0], ri[1]) ;
						}
					}
					else
					if(this.mode_==2)
					{
						// In the result phase, list3_ holds the change for each status index. frm
						// counts from frame_-13, so nothing in this block is drawn for the first
						// 13 frames.
						int power = this.list3_[index] ;
						int frm = this.frame_-13 ;
						if(frm >= 0)
						{
							// A change other than 0 is shown as signed text for frm 0-9, hidden
							// for 10-20, then shown again for 21-39: a short blink in blue for
							// gains and red for losses.
							if(frm < 10 ||
								(20 < frm && frm < 40))
							{
								if(power < 0)
								{
									g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255,0,0)) ;
									g.DrawString(""+power, (float)(rectf[1]-10), (float)yy, 4) ;
								}
								else
								if(power > 0)
								{
									g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0,0,255)) ;
									g.DrawString("+"+power, (float)(rectf[1]-10), (float)yy, 4) ;
								}
							}
							// An unchanged status has its number redrawn from frm 40. A changed
							// one is drawn only from frm 45, so between 40 and 44 a changed cell
							// shows no number.
							if(power==0)
							{
								if(39 < frm)
								{
									this.apdat_.DrawNumImage(g, 25, 
										(long)(this.chara_.GetStatus(index)+power), 
										(float)(rectf[1]-10), 
										(float)(yy+1), 0, 4) ;
								}
							}
							else
							{
								// The new value slides into a 12 px clip strip, with its offset
								// eased from 12 toward 0 over 12 frames from frm 44. It uses
								// number sprite 35 for gains and 36 for losses.
								if(44 < frm)
								{
									g.ClipRect(0f, (float)yy, (float)this.view_.GetGameWidth(), 12f, true) ;
									g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30)) ;
									//
									int fi = 25 ;
									if(power > 0)
									{ fi = 35 ; }
									else
									if(power < 0)
									{ fi = 36 ; }
									this.apdat_.DrawNumImage(g, fi, 
										(long)(this.chara_.GetStatus(index)+power), 
										(float)(rectf[1]-10), 
										(float)(yy+1+Graph.Easing(12, 0, 
											12, frm-44, 0)), 0, 4) ;
									g.PopClip() ;
								}
							}
						}
					}
				}
				//
				if(this.switch1_)
				{
					// The blinking marker at the window corner shows for 12 values of frame2_ and
					// hides for the next 12.
					if(this.frame2_/12%2==0)
					{
						apdat_.resCom_.DrawSeb(g, (float)(rect[1]-12), (float)(rect[2]-8), 0, 2) ;
					}
					// frame2_ is stepped here once per draw while switch1_ is set, so the blink
					// speed follows the frame rate.
					this.frame2_++ ;
				}
			}
			// 改修結果/補強結果
			else
			if(type_==TYPE_IMPROVE_CONFIRM ||
				type_==TYPE_REINFORCE_CONFIRM || type_==TYPE_ANALYZE_CONFIRM || type_==TYPE_LVUP_TECHNOLOGY_CONFIRM)
			{
				int[] rect = DrawWindow(g, 198, 176, MyFormBase.LT("作業確認"), 
					8, 8, 21, 4) ;
				//
				int y = MyFormBase.GetBoxHeaderY(rect[6]) ;
				// The confirmation reads laboTask_ from floor_, and value3_ is the number of
				// medals entered below, which also sets the time shown.
				game.room.LaboTask labo = floor_.laboTask_ ;
				//
				// 工廠を表示
				int x1 = rect[9]+3 ;
				int y1 = rect[6]+3 ;
				int w1 = rect[7]-3-x1 ;
				int h1 = 70 ;
				// DrawFloorView returns an anchor point. The worker is drawn 45 px right and 2 px
				// above it, clipped to the 70 px tall floor view.
				int[] fc = DrawFloorView(g,x1,y1,w1,h1, floor_) ;
				g.SetClip((float)x1,(float)y1,(float)w1,(float)h1) ;
				int fx = fc[0]+45 ;
				int fy = fc[1]-2 ;
				// Floors with model 2 show a hangar sprite. Other floors show the resident
				// characters_[7]. Both switch between two frames every 10 ticks.
				if(floor_.modelId_==2)
				{
					this.apdat_.resHangar_.DrawSeb(g, (float)fx, (float)fy, 
						10, loopCounter_/10%2) ;
				}
				else
				{
					this.apdat_.DrawResident(g, fx, fy, 
						0, loopCounter_/10%2, this.apdat_.characters_[7]) ;
				}
				//
				string text = "" ;
				// GetTotalTime(value3_) gives the remaining work time for the entered medal count.
				// 0 selects the "ready now" text in blue, and any other value is formatted with
				// GetTimeText.
				long lx = labo.GetTotalTime(value3_) ;
				if(lx==0)
				{
					text = MyFormBase.LT("すぐ出来ます") ;
				}
				else
				{
					text = MyFormBase.LT("完了まで <0> 必要",
						AppData.GetTimeText(lx, false)) ;
				}
				int wid = g.GetFont((bririlin.unity.ui.Font)null).StringWidth(text) ;
				// The bubble is sized from the text width, placed 45 px above the worker and kept
				// within the floor view minus 5 px on each side. The text is centered on the
				// rectangle it returns.
				int[] rect2 = this.apdat_.DrawFukidashiWindow(g, 
					(float)fx, 
					(float)(fy-45), 
					wid, 
					true,
					(float)(x1+5), w1-10) ;
				g.SetColor( 30, 30, 30) ;
				if(lx==0)
				{
					g.SetColor(0, 0, 255) ;
				}
				g.DrawString(text, (float)(rect2[0]+rect2[2]/2), (float)rect2[1], 2) ;
				//
				g.ClearClip() ;
				//勲章
				y = y1+h1+10 ;
				g.SetColor(60, 
					100, 
					200) ;
				g.DrawString(MyFormBase.LT("ﾒﾀﾞﾙを使ってｽﾋﾟｰﾄﾞｱｯﾌﾟ!!"), 
					120f, 
					(float)y, 2);
				int wv = this.value3_ ;
				y += 20 ;
				this.apdat_.resCom_.DrawSeb(g, 90f, (float)(y-4), 
					145, 0) ;
				this.DrawInputValue(g, 145, y, 
					wv, this.inputMode_, true, 3) ;
				int px1 = 77 ;
				int px2 = 160 ;
				// The arrows either side of the medal input send ids 16 and 18. Their margins are
				// wider on the outer side (30 instead of 15) so they are easier to hit.
				GameView.AddTouch(g, 26, 
					px1, 
					y + 5, 
					apdat_.resCom_.seb[0], 3, 
					16, 
					TouchOption.Create().Margin(30, 15, 
						25, 25)) ;
				GameView.AddTouch(g, 26, 
					px2, 
					y + 5, 
					apdat_.resCom_.seb[0], 1, 
					18, 
					TouchOption.Create().Margin(15, 30, 
						25, 25)) ;
				//コマンド
				y = MyFormBase.GetBoxFooterY(rect[8]);
				g.SetColor(30, 30, 30) ;
				int[] rect3 = DrawCommand(g, 
					MyFormBase.LT("作業スタート") , 
					120, 
					y, 2, 
					true, 
					10, 
					false) ;
				// The start command sends id 0, with margins that extend its touch area beyond the
				// drawn button.
				GameView.AddTouch(g, 2, 
					rect3[0], rect3[1], rect3[2], rect3[3], 
					0, TouchOption.Create().Margin(31, 31, 
						9, 18)) ;
			}
			// 機体改修完了
			else
			if(type_==TYPE_IMPROVE_FINISH)
			{
				int[] rect = DrawWindow(g, 218, 186, 
					MyFormBase.LT("機体のカスタマイズ結果"), 
					8, 8, 21, 4) ;
				//
				int y = MyFormBase.GetBoxHeaderY(rect[6]) ;
				
				// 工廠の背景を描く
				int x1 = rect[9]+7 ;
				int y1 = rect[6]+7 ;
				int w1 = rect[7]-7-x1 ;
				int h1 = 53 ;
				// The airplane is wrapped in a DataPack so the floor view draws it inside the
				// factory scene.
				DrawFloorView(g, x1, y1, w1, h1, floor_, new game.DataPack(this.airplane_)) ;
				//
				g.SetClip( (float)(x1+1), (float)(y1+1), (float)(w1-2), (float)(h1-2)) ;
				//
				game.Parts[][] parts = (game.Parts[][])this.object_ ;
				//
				int width = 17 ;
				// object_ holds two rows of parts: row 0 is compared with row 1 by reference, and
				// an icon is animated only where the two differ. The slots are centered: with 3
				// slots at 17 px the offsets from the center are -17, 0 and +17.
				int ii = parts[0].Length ;
				for(int i = 0; i < ii; ++i)
				{
					int xi = x1+w1/2 - (ii-1)*width/2 + i*width ;
					int yi = y1+h1-17 ;
					int bwid = 14 ;
					int bfrm = 2 ;
					// 背景
					apdat_.resCom_.DrawSeb(g, (float)(xi-8), (float)yi, 
						72, 0) ;
					// The slot background changes from the row 0 part's color to the row 1 part's
					// color. The first shows while frame_ is at most 14 (bwid), the second from
					// frame 16 (bwid + bfrm).
					if(parts[0][i]!=null)
					{
						if(mode_==0 || (mode_==1 && frame_ <= bwid))
						{
							apdat_.resCom_.DrawSeb(g, (float)(xi-8), (float)yi, 
								72, parts[0][i].GetIconBg()) ;
						}
					}
					if(parts[1][i]!=null)
					{
						if(mode_>=2 || (mode_==1 && frame_ >= bwid+bfrm))
						{
							apdat_.resCom_.DrawSeb(g, (float)(xi-8), (float)yi, 
								72, parts[1][i].GetIconBg()) ;
						}
					}
					// int.MaxValue marks "do not draw". The row 1 icon drops in from 15 px above,
					// eased over bfrm frames starting at frame bwid, and is drawn at rest from
					// phase 2. It is only drawn when it differs from row 0.
					int ty = int.MaxValue ;
					if(mode_==1 && frame_ >= 9)
					{
						ty = Graph.Easing(-15,0,bfrm, this.frame_-bwid, -80) ;
					}
					if(mode_>=2)
					{ ty = 0 ; }
					//
					if(ty!=int.MaxValue && (object)parts[0][i]!=(object)parts[1][i])
					{
						apdat_.DrawIcon(g, xi-8, yi+ty, parts[1][i], 
							false, true, true, true, (game.Airplane)null) ;
					}
					//
					ty = 0 ;
					// The row 0 icon moves down 15 px once the swap starts and is hidden from
					// frame 16. Where the part did not change, it stays in place the whole time.
					if(mode_==1 && frame_ >= bwid && (object)parts[0][i]!=(object)parts[1][i])
					{
						ty = Graph.Easing(0, 15, bfrm, this.frame_-bwid, -80) ;
					}
					if((mode_>=2 || (mode_==1 && frame_ >= bwid+bfrm)) && (object)parts[0][i]!=(object)parts[1][i])
					{ ty = int.MaxValue ; }
					//
					if(ty!=int.MaxValue)
					{
						apdat_.DrawIcon(g, xi-8, yi+ty, parts[0][i], 
							false, true, true, true, (game.Airplane)null) ;
					}
				}
				//ハンガー
				int hx = x1+w1/2 - (ii-1)*width/2 - 12 ;
				// The hanger sprite stands just left of the first slot, 12 px before its center.
				int hy = y1+h1-1 ;
				if(mode_==0)
				{
					this.apdat_.resHangar_.DrawSeb(g, (float)hx, (float)hy, 
						14, 2) ;
				}
				else
				if(this.mode_==1)
				{
					int ih ;
					int iw = 0 ;
					// In phase 1 the hanger changes sprite at set frames: sprite 12 frame 1 before
					// 7, sprite 12 frame 0 before 9, sprite 15 frame 0 before 15, then sprite 15
					// frame 1.
					if(this.frame_ < 7)
					{
						ih = 12 ;
						iw = 1 ;
					}
					else
					if(this.frame_ < 9)
					{
						ih = 12 ;
						iw = 0 ;
					}
					else
					if(this.frame_ < 15)
					{
						ih = 15 ;
						iw = 0 ;
					}
					else
					{
						ih = 15 ;
						iw = 1 ;
					}
					this.apdat_.resHangar_.DrawSeb(g, (float)hx, (float)hy, 
						ih, 
						iw) ;
				}
				else
				if(this.mode_==2)
				{
					// After the swap the hanger idles on sprite 9, switching frames every 10
					// frames.
					this.apdat_.resHangar_.DrawSeb(g, (float)hx, (float)hy, 
						9, this.frame_/10%2) ;
				}
				//
				g.ClearClip() ;
				//
				//数値の表示
				java.util.Vector<object> ary = (java.util.Vector<object>)this.ary1_ ;
				// Each entry of ary1_ is an int array: slot index, effect kind and frame counter.
				// A negative counter means the effect has not started. Counters play at half
				// speed, so 10 becomes frame 5.
				for(int i = 0; i < ary.Size(); ++i)
				{
					int[] dat = (int[])ary.ElementAt(i) ;
					int frm = dat[2] ;
					if(frm < 0)
					{ continue ; }
					//
					frm /= 2 ;
					int wx2 = x1+w1/2 - (ii-1)*width/2 + dat[0]*width ;
					int wy2 = y1+h1-17+7 ;
					// Kind 0 plays resCom_ sprite 58 from its first frame. Any other kind plays
					// resEffect_ sprite 131 starting 4 frames in. Each effect disappears once its
					// frame passes the sprite's last frame.
					if(dat[1]==0)
					{
						if(frm < this.apdat_.resCom_.seb[58].GetMaxFrame())
						{
							this.apdat_.resCom_.DrawSeb(g, 
								(float)wx2, (float)(wy2+2), 
								58, frm) ;
						}
					}
					else
					{
						frm += 4 ;
						if(frm < this.apdat_.resEffect_.seb[131].GetMaxFrame())
						{
							this.apdat_.resEffect_.DrawSeb(g, 
								(float)wx2, (float)wy2, 
								131, frm) ;
						}
						
					}
				}
				//
				y = y1+h1+8 ;
				// Specs are shown in pairs (0,1), (2,3) and (5,4): i%2 picks the column and i/2
				// the 18 px row.
				int[] cspecs = new int[] { 0, 1, 2,
					3, 5, 4 } ;
				for(int i = 0; i < cspecs.Length; ++i)
				{
					int[] rect2 = this.apdat_.GetEvenlyDivisionArea(rect[9]+20, 
						rect[7]-20, 
						15, i%2, 2) ;
					//
					int wx = cspecs[i] ;
					int x2 = rect2[0] ;
					int y2 = y+i/2*18 ;
					int spi = data.AirplaneData.SPECKICONS[wx];
					// A spec that has an icon in SPECKICONS shows it. A spec marked -1 shows its
					// name text instead.
					if(spi!=-1)
					{
						this.apdat_.resCom_.DrawSeb(g, (float)rect2[0], (float)(y2-1), 
							86, 
							spi) ;
					}
					else
					{
						g.SetColor(60, 
							100, 
							200) ;
						g.DrawString(data.AirplaneData.SPECKNAMES[wx], 
							(float)rect2[0], 
							(float)y2);
					}
					//
					int pwr = this.qlist1_[wx][0] ;
					// The value ends 22 px before the column's right edge. Specs 6 and 7 show a
					// compatibility sprite from GetCompatiFromValue instead of a number.
					x2 = rect2[1]-22 ;
					if(wx==6 || wx==7)
					{
						this.apdat_.resCom_.DrawSebAnchor(g, 
							(float)x2, (float)(y2-1), 
							103, 
							data.AirplaneData.GetCompatiFromValue(pwr), 4) ;
					}
					else
					{
						this.apdat_.DrawNumImage(g, 35, (long)pwr, 
							(float)x2, 
							(float)(y2+1), 0, 4) ;
					}
					// 数値を表示
					int pwr2 = this.qlist1_[wx][3] ;
					// The spec change in qlist1_[wx][3] is shown only if not 0, with a "+" added
					// for gains. It slides 10 px left into place over 5 steps of the counter in
					// qlist1_[wx][4].
					if(pwr2!=0)
					{
						string str = ""+pwr2 ;
						if(pwr2 > 0)
						{ str = "+"+str ; }
						x2 = Graph.Easing(x2-10,x2, 5, 
							this.qlist1_[wx][4], 
							80) ;
						g.SetColor(0, 0, 255) ;
						// The change is blue by default and red when IsBadSpeck marks it as a drop
						// for that spec. The sign alone does not decide the color.
						if(data.AirplaneData.IsBadSpeck(wx, pwr2))
						{ g.SetColor(255, 0, 0) ; }
						g.DrawString(str, 
							(float)(x2+4), 
							(float)y2);
					}
				}
				//エフェクト
				this.DrawSpecialEffect(g, rect[9]+5, 
					rect[8]-19, 
					this.airplane_, 6, 1) ;
				//
				if(mode_==2)
				{
					// When finished (phase 2), the footer shows the completion message and a
					// corner sprite. Frame() is called on sprite 42 before it is drawn, which
					// moves its animation on.
					y = MyFormBase.GetBoxFooterY(rect[8]);
					//「機体のカスタマイズが終了しました」
					g.SetColor(60, 
						100, 
						200) ;
					g.DrawString(MyFormBase.LT("機体のｶｽﾀﾏｲｽﾞが完了しました"), 
						120f, 
						(float)y, 2) ;
					//
					apdat_.resCom_.seb[42].Frame() ;
					apdat_.resCom_.DrawSeb(g, 
						(float)(rect[1]-5), 
						(float)(rect[2]-5), 
						42) ;
				}
				//
				GameView.AddTouch(2) ;
			}
			// 探検結果
			else
			if(type_==TYPE_ADVENTURE_RESULT)
			{
				// 出現アニメーション
				int wid = 218 ;
				// In phase 0 the window grows from 0 to 218 by 189, eased over 6 frames from
				// frame_+1. The title bar grows over the next 4 frames, starting at frame 6.
				int hei = 189 ;
				int pap = 21 ;
				if(this.mode_==0)
				{ 
					wid = Graph.Easing(0, wid, 6, this.frame_+1, 80) ;
					hei = Graph.Easing(0, hei, 6, this.frame_+1, 80) ;
				}
				int[] rect = DrawWindow(g, wid, hei, 
					MyFormBase.LT("探検結果"), 
					4, 37, pap, 4) ;
				
				int y = MyFormBase.GetBoxHeaderY(rect[6]) ;
				int wid2 = rect[10]-9 ;
				if(this.mode_==0)
				{ wid2 = Graph.Easing(0, wid2, 4, this.frame_-6, 0) ; }
				
				//勝利
				if(wid2 > 0)
				{
					// The bar is kept centered in the window as it grows, and nothing is drawn in
					// it while its width is 0 or less.
					int x1 = rect[9]+rect[10]/2-wid2/2 ;
					int[] rif = DrawFieldBarImage(g, x1, y-10, 
						wid2, this.area_, false) ;
					g.SetColor(255, 255, 255) ;
					if(this.quest_!=null)
					{
						g.DrawStringBold(this.quest_.GetName(), 
							(float)(rif[0]-22), 
							(float)rif[1], 
							bririlin.unity.ui.Graphics.GetColorOfRGB(60, 
							100, 
							200), 2) ;
					}
					else
					if(this.stage_.IsChallenge())
					{
						// A challenge stage shows the area name, a sprite and the stage number
						// (stageNo_+1) as one line in a 10-point font, centered on rif[0]-22.
						// PopFont must follow the PushFont here.
						g.PushFont(10) ;
						int wid3 = g.StringWidth(this.stage_.GetArea().name_) ;
						// The total width is the text, a 5 px gap, the sprite width plus 1, and
						// one seb[88] digit width per figure. For stage 12 that is the text, 5,
						// the sprite width plus 1, and two digit widths.
						int wid4 = wid3+5+this.apdat_.resCom_.seb[183].GetBoundingRect(0)[2]+1+
							(main.Util.GetNumFigures(this.stage_.stageNo_+1)*this.apdat_.resCom_.seb[88].GetBoundingRect(0)[2]);
						int x2 = rif[0]-22 - wid4/2 ;

						g.DrawStringBold(this.stage_.GetArea().name_, 
							(float)x2, (float)(rif[1]+1), 
							bririlin.unity.ui.Graphics.GetColorOfRGB(60, 
							100, 
							200)) ;
						x2 += wid3+5 ;
						this.apdat_.resCom_.DrawSeb(g, 
							(float)x2, (float)(rif[1]+4-2),
							183, 0) ;
						x2 += this.apdat_.resCom_.seb[183].GetBoundingRect(0)[2]+1 ;
						this.apdat_.DrawNumImage(g, 88, (long)(this.stage_.stageNo_+1),
							 (float)(x2+1), 
							(float)(rif[1]+1-1), 0, 0) ;
						g.PopFont() ;
					}
					else
					{
						g.DrawStringBold(this.stage_.name_, 
							(float)(rif[0]-22), 
							(float)rif[1], 
							bririlin.unity.ui.Graphics.GetColorOfRGB(60, 
							100, 
							200), 2) ;
					}
					
					g.SetColor(255, 255, 255) ;
					// arg1_ chooses the result label: 0 means cleared, 2 means rescued, and
					// anything else means failure, shown in red.
					if(this.arg1_==0)
					{
						g.DrawStringBold(MyFormBase.LT("ｸﾘｱ!!"), 
							(float)(x1+wid2-25), 
							(float)rif[1], 
							bririlin.unity.ui.Graphics.GetColorOfRGB(60, 
							100, 
							200), 2) ;
					}
					else
					if(this.arg1_==2)
					{
						g.DrawStringBold(MyFormBase.LT("救助"), 
							(float)(x1+wid2-25), 
							(float)rif[1], 
							bririlin.unity.ui.Graphics.GetColorOfRGB(60, 
							100, 
							200), 2) ;
					}
					else
					{
						g.DrawStringBold(MyFormBase.LT("失敗"), 
							(float)(x1+wid2-25), 
							(float)rif[1], 
							bririlin.unity.ui.Graphics.GetColorOfRGB(255,0,0), 2) ;
					}
				}
				if(this.mode_==3)
				{
					y = MyFormBase.GetBoxHeaderY(rect[6]) ;
					int hig0 = 26 ;
					int pitch = 36 ;
					// The viewport is created on the first draw of phase 3 and kept for later
					// frames. It is set up without units and is used only to draw the field behind
					// aircraft that were shot down.
					if(this.viewport_==null)
					{
						this.viewport_ = new game.field.Viewport() ;
						this.viewport_.Init((game.field.FieldUnit[])null, 0, 0, 
							100, 100, false, 
							0f, 0f, 0f, 0, true, 
							game.field.Viewport.ViewTypes.Command) ;
					}
					y = rect[6]+8 ;
					// Up to three fighter rows, 36 px apart. Row numbers with no matching entry in
					// fighters_ are skipped, but y still moves on, so the other rows keep their
					// places.
					for(int i = 0; i < 3; ++i, y+=pitch)
					{
						if(i >= this.fighters_.Length)
						{ continue ; }
						int wx5 = rect[9]+10 ;
						int wy5 = y ;
						int wh5 = rect[10]-20 ;
						int hig = hig0 ;
						if(this.mode_==0)
						{
							int sizeTmp = wh5 ;
							wh5 = Graph.Easing(0, wh5, 4, this.frame_-6, 0) ;
							wx5 += (sizeTmp-wh5)/2 ;
						}
						//
						if(mode_==0)
						{
							hig = Graph.Easing(0, hig, 4, this.frame_-6, 0) ;
							wy5 += (hig0-hig)/2 ;
						}
						
						//激しすぎない程度に動かすか
						if(i < fighters_.Length && this.qlist1_[i][4]==1)
						{
							// A row whose qlist1_[i][4] is 1 shakes up and down. The cosine of its
							// counter qlist1_[i][5] times 90 is scaled by an amplitude that eases
							// from 4 toward 0 over 10 steps, so the shake dies out.
							wy5 -= main.Util.Around(bririlin.unity.m3d4.util3d.FastMath.Cos((float)(this.qlist1_[i][5]*90))*
								Graph.Easing(4f, 0f, 
								10f, (float)this.qlist1_[i][5], 0f)) ;
						}
						//
						if(wh5 <= 0 || hig <= 0)
						{ continue ; }
						//
						int wx4 = wx5-7 ;
						int wy4 = wy5-5 ;
						int ww4 = wh5+13 ;
						int wh4 = hig+11 ;
						// The frame is three outline rectangles and an inner fill, each 1 px
						// inside the previous one, in alternating green and near-white tones.
						for(int qq = 0; qq < 4; ++qq)
						{
							if(qq==0)
							{ g.SetColor(145, 176, 
								128) ; }
							if(qq==1)
							{ g.SetColor(246, 255, 241) ; }
							if(qq==2)
							{ g.SetColor(126, 
								188, 
								92) ; }
							if(qq==3)
							{ g.SetColor(247, 255, 231) ; }
							//
							if(qq==3)
							{
								g.FillRect((float)(wx4+1+qq), 
									(float)(wy4+1+qq), 
									(float)(ww4-2-qq*2), 
									(float)(wh4-2-qq*2)) ;
							}
							else
							{
								g.DrawRect2((float)(wx4+1+qq), 
									(float)(wy4+1+qq), 
									(float)(ww4-2-qq*2), 
									(float)(wh4-2-qq*2)) ;
							}
						}
						//クリップ位置はまた別な感じで
						wx4 += 3 ;
						// The clip follows the shaken frame, 3 px inside it. The values are then
						// recomputed from the unshaken row position, and those are what the scene,
						// the dark overlay and the unit info use.
						wy4 += 3 ;
						ww4 -= 6 ;
						wh4 -= 6 ;
						g.SetClip((float)wx4, (float)wy4, 
							(float)ww4, 
							(float)wh4) ;
						wx5 = rect[9]+10 ;
						wy5 = y ;
						wh5 = rect[10]-20 ;
						hig = hig0 ;
						//クリップ位置はまた別な感じで
						wx4 = wx5-7+3 ;
						wy4 = wy5-5+3 ;
						ww4 = wh5+13-6 ;
						wh4 = hig+11-6 ;
						// An aircraft that was shot down gets the field background rendered
						// through the viewport with a fixed camera. The others get the hanger
						// scene at half scale.
						if(i < fighters_.Length && fighters_[i].IsShootDown())
						{
							this.viewport_.SetCamera(0f, 0f, 
								57f) ;
							this.viewport_.SetViewportRect(wx4, wy4, ww4, wh4) ;
																
							this.apdat_.ClearZSortObjects() ;
							this.apdat_.RenderZBackGround(this.viewport_, this.apdat_.field_, 0) ;
							this.apdat_.Zsort(0) ;
							this.apdat_.DrawZSortObjects(g, 0, false) ;
						}
						else
						{
							this.DrawHanger(g, wx4, wy4, ww4, wh4, 
								wy4+wh4-5, 
								0.5f, false) ;
						}
						//
						g.SetRenderMode(1, 48, 207) ;
						// A black fill over the inner area, drawn in the render mode set just
						// before, dims the scene behind the text. SetRenderMode() then restores
						// the normal mode.
						g.SetColor(0,0,0) ;
						g.FillRect((float)wx4, (float)wy4, (float)ww4, (float)wh4) ;
						g.SetRenderMode() ;
						
						//機体等はクリップに依存して表示するのではなくて
						//その場所にあると思い込ませて表示
						if(i < fighters_.Length)
						{
							game.Fighter fg = fighters_[i] ;
							game.field.FieldUnit unit = fg.unit_ ;
							game.Airplane airplane = fg.airplane_ ;
							int[] list = this.qlist1_[i] ;
							int wx6 ;
							int wy6 = wy5+1 ;
							g.SetColor(60, 
								100, 
								200) ;
							int texw = 40 ;
							wx5++ ;
							wy5++ ;
							hig -= 2 ;
							if(this.mode_==3)
							{
								// Aircraft in state 2 are not drawn. The pilot, name and status
								// are still shown.
								if(airplane.state_!=2)
								{
									this.apdat_.DrawScaledAirplane(g, wx5+texw/2, wy5+hig/2+8, 
										airplane, 0, 
										wx5, wy5, wx5+texw, wy5+hig, true, 0) ;
								}
								// バリア
								if(list[4]==1 && list[5]/2 < 
									this.apdat_.resEffect_.seb[37].GetMaxFrame())
								{
									// The barrier effect is drawn at 1.5x scale around the
									// aircraft while the shake counter, at half speed, is still
									// within sprite 37's frames. The matrix is popped right after.
									bririlin.unity.ui.Matrix matx = new bririlin.unity.ui.Matrix() ;
									matx.SetScale(1.5f, 1.5f, 0f, 0f) ;
									g.PushMatrix(matx) ;
									this.apdat_.resEffect_.DrawSeb(g, (float)(wx5+texw/2), (float)(wy5+hig/2), 37, list[5]/2) ;
									g.PopMatrix();
								}
								this.apdat_.DrawHuman(g, wx5+5, wy5+hig+4, 
									1, 2, 
									fg.pilot_,
									0, 
									0, 
									-1);
								//情報
								g.SetColor(255, 255, 255) ;
								g.DrawText(airplane.GetName(), 
									(float)(wx5+texw+10), 
									(float)wy6, 95f, 0) ;
								g.SetColor(255, 255, 255) ;
								// IsShootDown picks the status label: the crashed label in red, or
								// the returned label in blue.
								if(fg.IsShootDown())
								{
									g.DrawStringBold(MyFormBase.LT("墜落"), 
										(float)(rect[7]-10), 
										(float)wy6, 
										bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0), 4) ;
								}
								else
								{
									g.DrawStringBold(MyFormBase.LT("帰還"), 
										(float)(rect[7]-10), 
										(float)wy6, 
										bririlin.unity.ui.Graphics.GetColorOfRGB(60, 
										100, 
										200), 4) ;
								}
								//
								wy6 += 14 ;
								wx6 = wx5+texw+10 ;
								g.SetColor(160, 240, 255) ;
								g.DrawString(MyFormBase.LT("耐久度"), (float)wx6, (float)wy6);
								wx6 += 41 ;
								wx6 += 24 ;
								this.apdat_.DrawNumImage(g, 35, 
									(long)airplane.durability_, 
									(float)wx6, 
									(float)(wy6+1), 0, 4) ;
								wx6 += 2 ;
								// 数値の変化
								if(list[3]==0 && 
									list[1] > 5 &&
									airplane.state_!=2)
								{
									// The durability change in list[0] is drawn from its absolute
									// value, with ";" passed as the prefix for negative values. It
									// appears once list[1] passes 5 and slides in over 3 frames,
									// unless list[3] is set or the aircraft is in state 2.
									this.apdat_.DrawNumImage(g, 36, 
										list[0] >= 0 ? "" : ";",
										(long)java.lang.JMath.Abs(list[0]),
										string.Empty,
										(float)(wx6 + Graph.Easing(-5, 0, 
										3, 
										list[1]-5, 
										80)), 
										(float)(wy6+1), 0f,0) ;
								}
								wx6 += 24 ;
								wx6 += 2 ;
								// The gauge takes up whatever width is left between wx6 and 10 px
								// inside the window's right edge.
								apdat_.DrawDurabilityGauge(g, wx6, 
									wy6, rect[7]-10-wx6, airplane) ;
							}
						}
						g.ClearClip() ;
					}
					//
					{
						y = MyFormBase.GetBoxFooterY(rect[8]);
						// Once switch1_ is set, the footer shows "next" after a clear (arg1_ 0)
						// and "done" otherwise. In both cases the whole screen is registered as a
						// single touch with AddTouch(2).
						if(this.switch1_)
						{
							string sstr = "" ;
							if(this.arg1_==0)
							{ sstr = MyFormBase.LT("次へ") ; }
							else
							{ sstr = MyFormBase.LT("完了") ; }
							g.SetColor(0, 0, 0) ;
							int[] rect2 = DrawCommand(g, sstr, 120, 
								y, 2, 
								true, 
								10, 
								true) ;
							GameView.AddTouch(2) ;
						}
						else
						{
							GameView.AddTouch(2) ;
						}
					}
				}
				else
				if(this.mode_==0 || this.mode_==1)
				{
					//成績の表示
					y = rect[6]+12 ;
					int x2 = rect[9]+15 ;
					// y2 is used as an x coordinate: labels are centered at x6 in the first 54 px,
					// and values end at x5, just right of the middle of the remaining width.
					int y2 = x2+54 ;
					int x3 = y2+5 ;
					int x4 = rect[7]-15 ;
					int x6 = x2+(y2-x2)/2 ;
					int x5 = x3+(x4-x3)/2+10 ;
					// There is one 25 px row per qlist2_ entry. li[0] is the value, li[1] the
					// gain, li[5] a slide counter, and li[6] a counter for the prize icon's
					// bounce.
					for(int i = 0; i < this.qlist2_.Length; ++i, y+=25)
					{
						int[] li = this.qlist2_[i] ;
						int height = 16 ;
						int x01 = x2-5 ;
						int bw = x4+5-x01 ;
						int y01 = y ;
						int bh = 16 ;
						// In phase 0 each row box grows from its center over 4 frames starting at
						// frame 6. Rows with no size yet are skipped.
						if(this.mode_==0)
						{
							int sizeTmp = bw ;
							bw = Graph.Easing(0, bw, 4, this.frame_-6, 0) ;
							x01 += (sizeTmp-bw)/2 ;
							bh = Graph.Easing(0, bh, 4, this.frame_-6, 0) ;
							y01 += (height-bh)/2 ;
						}
						if(bw <= 0 || bh <= 0)
						{ continue ; }
						g.SetColor(145,
							176,
							128) ;
						g.DrawRect2((float)(x01-5), (float)(y01-5), (float)(bw+10), (float)(bh+10)) ;
						g.SetColor(246, 255, 241) ;
						g.DrawRect2((float)(x01-4), (float)(y01-4), (float)(bw+8), (float)(bh+8)) ;
						g.SetColor(126,
							188,
							92) ;
						g.DrawRect2((float)(x01-3), (float)(y01-3), 
							(float)(bw+6), 
							(float)(bh+6)) ;
						g.SetColor(247, 255, 231) ;
						g.FillRect((float)(x01-2), (float)(y01-2), (float)(bw+4), (float)(bh+4)) ;
						//
						int yoffset = y+2 ;
						g.SetColor(60, 
							100, 
							200) ;
						g.DrawString(ADVRESULTTEXT[i], (float)x6, (float)yoffset, 2) ;
						if(i==3)
						{
							// The money row gets an extra marker sprite next to its label when
							// GetReviseMoneyRatio is above 100.
							if(apdat_.GetReviseMoneyRatio() > 100)
							{
								this.apdat_.resCom_.DrawSebAnchor(g, 
								(float)(x6+g.GetFont((bririlin.unity.ui.Font)null).StringWidth(ADVRESULTTEXT[i])/2), (float)(y+9), 
								54, 
								2, 4) ;
							}
						}
						int x11 = x01+bw-5 ;
						// A gain slides 10 px left into place, eased over 5 steps of li[5].
						x11 -= Graph.Easing(10, 0, 5, li[5], 
							80) ;
						if(this.mode_==1)
						{
							if(i==0)
							{
								// A new best turn count is shown in blue with a marker. That needs
								// li[1] to be 0, no earlier record (-1) or fewer turns than
								// highscoreTurn_, and the selection to have reached this row.
								bool flg5 = false ;
								if(li[1]==0)
								{
									if(this.stage_.highscoreTurn_==-1 || 
										li[0] < this.stage_.highscoreTurn_)
									{
										if(i <= this.select_)
										{ flg5 = true ; }
									}
								}
								g.SetColor(30, 30, 30) ;
								if(flg5)
								{
									g.SetColor(30, 30, 255) ;
								}
								g.DrawString(MyFormBase.LT("<0> ﾀｰﾝ",(long)li[0]), (float)x5, (float)yoffset, 4) ;
								// A gain is shown only on the row the selection is currently on,
								// and only once its slide counter is not negative. Money losses
								// are shown in red without a "+".
								if(li[1]!=0 && li[5] >= 0 && this.select_==i)
								{
									g.SetColor(0, 0, 255) ;
									g.DrawString("+"+li[1], (float)x11, (float)yoffset, 4) ;
								}
								else
								if(flg5)
								{
									apdat_.resCom_.DrawSebAnchor(g, (float)x11, (float)(yoffset+2), 
										7, 4) ;
								}
							}
							else
							if(i==1)
							{
								g.SetColor(30, 30, 30) ;
								apdat_.DrawRankGauge(g, x5-30, yoffset, 30, li[0]) ;
								g.SetColor(0, 0, 255) ;
								if(li[5] >= 0 && this.select_==i)
								{
									g.DrawString("+"+li[1], (float)x11, (float)yoffset, 4) ;
								}
							}
							else
							if(i==2)
							{
								g.SetColor(30, 30, 30) ;
								// The percentage row formats both the value and the gain with
								// FixedNumber.
								g.DrawString(this.FixedNumber(li[0])+"%", (float)x5, (float)yoffset, 4) ;
								g.SetColor(0, 0, 255) ;
								if(li[5] >= 0 && this.select_==i)
								{
									g.DrawString("+"+this.FixedNumber(li[1]), (float)x11, (float)yoffset, 4) ;
								}
							}
							else
							if(i==3)
							{
								string sss = MyFormBase.YEN((long)li[0]) ;
								g.SetColor(30, 30, 30) ;
								g.DrawString(sss, (float)x5, (float)yoffset, 4) ;
								if(li[5] >= 0 && this.select_==i)
								{
									if(li[1] >= 0)
									{
										g.SetColor(0, 0, 255) ;
										g.DrawString("+"+li[1], (float)x11, (float)yoffset, 4) ;
									}
									else
									{
										g.SetColor(255, 0, 0) ;
										g.DrawString(""+li[1],  
											(float)x11, (float)yoffset, 4) ;
									}
								}
							}
							
							
							// An unclaimed prize gets an icon under row 2 (achievement) or row 3
							// (first clear), if the stage has a prize item.
							if((i==2 && (stage_.acquireAchievePrize_==false && stage_.achievePrizeItem_!=-1)) || 
								(i==3 && (stage_.acquireFirstPrize_==false && stage_.firstPrizeItem_!=-1)))
							{
								int icx = x5-60 ;
								int icy = yoffset+12 ;
								int yn = 0 ;
								int icnt = 187 ;
								int cq = 1 ;
								// Once li[6] is positive, the icon set changes from 187 to 186 and
								// the top layer bounces: it is lifted 1 px at count 1, 2 px at
								// counts 2-4, 1 px at 5, and not at all after that.
								if(li[6] > 0)
								{
									if(li[6]==1)
									{ yn = 1 ; }
									else
									if(li[6] < 5)
									{ yn = 2 ; }
									else
									if(li[6]==5)
									{ yn = 1 ; }
									//
									icnt = 186 ;
								}
								this.apdat_.resCom_.DrawSeb(g, (float)icx, 
									(float)icy, icnt, 0) ;
								this.apdat_.resCom_.DrawSeb(g, (float)icx, 
									(float)(icy-yn), icnt, cq) ;
							}
						}
					}
					//
					y = MyFormBase.GetBoxFooterY(rect[8]);
					// The summary finishes the same way as phase 3: "done" shows once switch1_ is
					// set, and in both cases the whole screen is a single touch.
					if(this.switch1_)
					{
						g.SetColor(0, 0, 0) ;
						int[] rect2 = DrawCommand(g, MyFormBase.LT("完了")  , 
							120, y, 2, true, 10, true) ;
						GameView.AddTouch(2) ;
					}
					else
					{
						GameView.AddTouch(2) ;
					}
				}
			}
			else
			{
				// Every type_ not handled above is drawn by _draw4.
				this._draw4(g);
			}
		}
	}
}
