//----------------
//フォーム
//サブ画面系
//----------------
using System;
using java.lang;
namespace form
{
	public partial class SubForm : MyFormBase,java.lang.JRunnable
	{
		// 描画
		private void _draw2( bririlin.unity.ui.Graphics g)
		{
			bririlin.unity.ui.Font defaultFont = g.GetFont(null);

			//----------------
			//キャラクタ関係
			//----------------
			if(type_ == TYPE_CHARA_INFO||	//キャラクタ詳細
			   type_ == TYPE_PILOT_SELECT||	//操縦者の選択
			   type_ == TYPE_CHARA_JOB||	//転職者の選択
			   type_ == TYPE_CHARA_RECRUIT||	//傭兵の契約
			   type_ == TYPE_CHARA_LAYOFF||	//傭兵の解約
			   type_ == TYPE_MERCENARY_EXPIRED||	//傭兵更新
			   type_ == TYPE_PUPIL_SELECT||	//弟子呼び戻し
			   type_ == TYPE_PUPIL_DELETE||	//弟子削除
			   type_ == TYPE_USE_TOOL_CHARA||	//アイテム使用（対象キャラクタ選択）
			   type_ == TYPE_ARENA_CHARA_INFO)	//対戦相手　キャラ情報
			{
				// While thState_ is non-zero the whole character window is skipped for this frame,
				// so nothing is drawn and no touch areas are registered for any of the character
				// screen types.
				if(thState_ != 0)
                {
                    return;
                }

				// Default title; each check below compares type_ with a different constant, so at
				// most one of them replaces it.
				string title = LT("キャラクタの情報");

				if(type_ == TYPE_PILOT_SELECT)title = LT("操縦者の選択");
				if(type_ == TYPE_CHARA_JOB)title = LT("転職者の選択");
				if(type_ == TYPE_CHARA_RECRUIT)title = LT("傭兵の契約");
				if(type_ == TYPE_CHARA_LAYOFF)title = LT("傭兵の解約");
				if(type_ == TYPE_MERCENARY_EXPIRED)title = LT("傭兵の契約更新");
				if(type_ == TYPE_PUPIL_SELECT)title = LT("どの弟子を呼び戻しますか？");
				if(type_ == TYPE_PUPIL_DELETE)title = LT("どの弟子を削除しますか？");
				if(type_ == TYPE_USE_TOOL_CHARA)title = LT("誰に使用しますか？");
				if(type_ == TYPE_ARENA_CHARA_INFO)title = LT("相手チームのパイロット");

				// useTool holds only for item use on a character once mode_ is non-zero. It turns
				// on the baseline colouring of statuses, the item flight animation and the result
				// footer, and it removes the tab scroll control.
				bool useTool = (type_ == TYPE_USE_TOOL_CHARA&&mode_ != 0);

				// para0 is the flag word for DrawWindow: 4 normally, and 4|8 = 12 in tool-use
				// mode.
				int para0 = 4;
				if(useTool) para0 |= 8;

				// The window gets page_ as the current page and list1_.Length as the page count.
				// The returned xy array holds the layout edges used for the rest of this branch:
				// xy[9] and xy[7] as left and right content edges, xy[6] as header base and xy[8]
				// as footer base.
				int[] xy = DrawWindow(g,222,216,	title,8,24,21,
						para0,
						page_,list1_.Length);

				if(!useTool)
					DrawScroll(g, xy, tabs_.Length, 1, 0, -1);

				// The visible tab is looked up through tabs_, so scrollValue_ is an index into
				// tabs_ and not a tab number itself.
				int tab = tabs_[scrollValue_];
				// Tool-use mode has no skill tab, so any tab other than 0 or 1 falls back to 0;
				// tabs_ value 2 shows the status tab.
				if(useTool&&tab!=0&&tab!=1)tab = 0;

				//キャラクタ情報の取得
                data.Character chara = null;
				data.JobData job = null;
				int price2 = 0;
				// The character comes from a different place per screen type: for recruiting, a
				// DataPack in ary1_ at page_, which also carries the contract price in opt_[0];
				// for an arena opponent, ary1_ at index list1_[page_]; otherwise
				// apdat_.characters_ at list1_[page_], where -1 leaves chara null.
				if(type_ == TYPE_CHARA_RECRUIT)	//契約
				{
					//キャラクター情報
                    game.DataPack pack = (game.DataPack)ary1_.ElementAt(page_);
					chara = pack.GetChara();
					price2 = pack.opt_[0];
				}
				else if(type_ == TYPE_ARENA_CHARA_INFO)
				{
					//キャラクター情報
                    chara = (data.Character)ary1_.ElementAt(list1_[page_]);
				}
				else if(list1_[page_]!=-1)
				{
					//キャラクター情報
					chara = apdat_.characters_[list1_[page_]];
				}
				// job stays null when there is no character, and the header only draws the job
				// icon and name when it is set.
				if(chara != null)
				{
					job = chara.GetJob();
				}

				//ウィンドウ内容の描画
				int x1 = xy[9]+(10);
				int y = MyFormBase.GetBoxHeaderY(xy[6]);
				y = MyFormBase.GetBoxHeaderY(xy[6]);
				// Tab 0 header: job icon and name on the left, the character name (dashes when
				// there is none) and the level on the right.
				if(tab==0)	//ステータス
				{
					if(job != null)
					{
						apdat_.resCom_.DrawSeb(g, xy[9], y-3, 79, job.icon_);
						g.SetColor(60, 100, 200);
						g.DrawText(job.name_,xy[9]+20,y, 48, 0);
					}
					//キャラクタ名
					g.SetColor(30, 30, 30);
					g.DrawText(chara!=null ? chara.name_ : "--------",x1+58,y, 90, 2);

					//レベル
					apdat_.resCom_.DrawSebAnchor(g, xy[7]-30, y+4, 10,0,4);
					// The level label sprite is always drawn; the digits only when a character
					// exists.
					if(chara!=null)
						apdat_.DrawNumImage(g, 88, chara.level_, xy[7]-5, y, 0,4);
				}
				else if(tab==1)	//装備
				{
					if(chara!=null)
						apdat_.DrawHuman(g, xy[9]+10,y+14, 1, 2,chara, 0,0, -1);

					g.SetColor(30, 30, 30);
					// The Japanese layout draws the heading at a fixed x of 104. Other languages
					// use DrawText with a width bound from x1+10 up to xy[7].
					if(Jp())	//日本語
					{
						g.DrawString(LT("<0> 装備",chara!=null ? chara.name_ : string.Empty),104,y,2);
					}
					else
					{
						g.DrawText(LT("<0> 装備",chara!=null ? chara.name_ : string.Empty),x1+10,y,xy[7]-(x1+10),2);
					}
				}
				else
				{
					if(chara!=null)
						apdat_.DrawHuman(g, xy[9]+10,y+14, 1, 2,chara, 0,0, -1);

					g.SetColor(30, 30, 30);
					if(Jp())		//日本語
					{
						g.DrawString(LT("<0> 習得ｽｷﾙ",chara!=null ? chara.name_ : string.Empty),104,y,2);
					}
					else
					{
						g.DrawText(LT("<0> 習得ｽｷﾙ",chara!=null ? chara.name_ : string.Empty),x1+10,y,xy[7]-(x1+10),2);
					}
				}

				// From here y is reset to the top of the content area below the header, and x2/y2
				// act as running pen positions for the columns below.
				y = xy[6]+10;
				int x2 = x1;
				int y2 = y;
				// Tabs 0 and 1 share one layout: hanger box with the figure, team name and sub
				// statuses beside it, a list below (equipped skills on tab 0, equipment on tab 1),
				// and the main statuses to the right of that list.
				if(tab == 0 || tab == 1)
				{
					// int.MaxValue is the "no cursor" sentinel. A highlighted row stores its
					// position here, and the single cursor sprite is drawn after all rows so it is
					// not painted over.
					int cursorX = int.MaxValue;
					int cursorY = int.MaxValue;
					// Font size 10 stays in effect for the whole two-tab layout and is popped
					// after the cursor is drawn.
					g.PushFont(10);

					//ハンガー
					int hangerX = xy[9]+10;
					int hangerW = 60;
					int hangerY = xy[6]+10;
					int hangerH = 38;
					// In the pupil screens a pupil whose id does not match save_.ints[72], or an
					// empty entry, gets a framed, clipped sprite instead of the hanger. The sprite
					// shifts 15 pixels left per page, so on page 2 it starts at hangerX-70.
					if((type_ == TYPE_PUPIL_SELECT || type_ == TYPE_PUPIL_DELETE)
						&& (chara == null || chara.id_ != (int)apdat_.save_.ints[72]))
					{
						//手元にいない弟子
						g.SetColor(68, 19, 21);
						g.DrawRect2(hangerX-1, hangerY-1, hangerW+2, hangerH+2);
						g.SetClip(hangerX, hangerY, hangerW, hangerH);
						apdat_.resGame_.DrawSeb(g, hangerX-40-page_*15, hangerY, 62);
						g.ClearClip();
					}
					else
					{
						DrawHanger(g, hangerX, hangerY, hangerW, hangerH, hangerY+hangerH-7, 1f, true);
					}

					// The figure's anchor is 18 pixels left of the box centre, i.e. hangerX+12,
					// standing 1 pixel above the bottom edge.
					int humanX = hangerX + hangerW/2 - 18;
					int humanY = hangerY + hangerH - 1;
					if(chara != null)
					{
						//所属マーク
						int mark = -1;
						// Mercenary status is tested first, so a mercenary gets mark 2 whatever
						// its type_; otherwise type_ 3 gives mark 0 and type_ 4 gives mark 1.
						if(chara.IsMercenary())
							mark = 2;
						else if(chara.type_ == 3)
							mark = 0;
						else if(chara.type_ == 4)
							mark = 1;
						// The arena opponent screen keeps only mark 0 and hides the other two.
						if(type_ == TYPE_ARENA_CHARA_INFO && mark != 0)
							mark = -1;
						if(mark != -1)
						{
							// The half-scale matrix is pushed and popped around this one sprite,
							// so the scale does not leak into later drawing.
							g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.5f, 0.5f, 0f, 0f));
							apdat_.resGame_.DrawSebAnchor(g, hangerX+hangerW-1-17, hangerY, 15, mark, 2);
							g.PopMatrix();
						}

						//キャラクタ
						int motion = 2;
						// The figure normally loops motion 2 on loopCounter_.
						int motionFrame = loopCounter_;
						// During item use in mode_ 1, once frame3_ reaches 15 (after the item has
						// landed), motion 5 plays from its own start; frame3_ 18 gives motionFrame
						// 3.
						if(useTool && mode_ == 1 && frame3_ >= 15)
						{
							motion = 5;
							motionFrame = frame3_ - 15;
						}
						// The clip keeps the plane and figure inside the hanger box until
						// ClearClip below.
						g.SetClip(hangerX, hangerY, hangerW, hangerH);
						// Only on the arena screen is the opponent's plane drawn behind the pilot.
						if(type_ == TYPE_ARENA_CHARA_INFO)
						{
							// The render rect of shape pattern 0 is used with rect[0] as
							// horizontal offset and rect[2] as width. A plane wider than the
							// 60-pixel box is shifted so its right end meets the box's right edge:
							// offset -40 and width 80 give planeX = hangerX+20.
							int[] rect = game.Fighter.GetRenderRect(chara.plane_.GetShapePattern(0), 2, 1f, 0f, false);
							int planeX = hangerX + hangerW/2;
							if(rect[2] > hangerW)
							{
								planeX = hangerX + hangerW - rect[0] - rect[2];
							}
							apdat_.DrawAirplane(g, planeX, humanY-15, 0, 2, chara.plane_, 0, (data.Character)null, 3, 100, true, 0, false);
						}
						apdat_.DrawHuman(g, humanX, humanY, motion, apdat_.GetBodyFrame(motion, motionFrame), chara, 0, 0, -1);
						g.ClearClip();

						//気力
						if(!chara.IsMercenary() && type_ != TYPE_ARENA_CHARA_INFO)
						{
							// The energy gauge runs from 29 pixels into the box to its right edge,
							// 30 pixels here. Graph.Easing then takes that room together with
							// GetEnergyMax and the constants 99 and 50, so the drawn length
							// depends on the character's maximum energy.
							int gaugeX = hangerX + 29;
							int gaugeW = hangerX + hangerW - 1 - gaugeX;
							gaugeW = bririlin.unity.graph.Graph.Easing(2, gaugeW, 99, chara.GetEnergyMax(), 50);
							apdat_.DrawNumImage(g, 111, MyFormBase.Format(chara.energy_, 2) + ":" + MyFormBase.Format(chara.GetEnergyMax(), 2), gaugeX, hangerY+hangerH-14, 0f, 0);
							apdat_.DrawEnergyGauge(g, gaugeX, hangerY+hangerH-1, gaugeW, chara.energy_, chara.GetEnergyMax(), 0, 64);
						}

						//フレンド
						if(apdat_.CheckFriend(chara.belongTeamId_))
						{
							// The friend marker pulses: Easing2 fades alpha from 128 toward 0 over
							// 20 steps, and loopCounter_ % 20 restarts the fade every 20 frames.
							int alpha = main.Util.Easing2(128, 0, 20, loopCounter_ % 20, 0);
							g.PushBlendMode(1, 255, 255, 255, alpha);
							apdat_.resCom_.DrawSebAnchor(g, hangerX+hangerW-1, hangerY+hangerH-27, 99, 0, 4);
							g.PopBlendMode();
						}

						//転職可能
						if(chara.CheckJobChange() && type_ == TYPE_CHARA_INFO)
						{
							// The job-change balloon shows while frame2_ is below 40. This method
							// only ever increases frame2_, so the balloon stays hidden here after
							// 40 draws.
							if(frame2_ < 40)
							{
								apdat_.DrawFukidashi(g, humanX, humanY-28, main.AppData.FUKIDASHI_JOBCHANGE, frame2_);
							}
							frame2_++;
						}

						//出撃可能回数
						if(chara.IsMercenary() && type_ != TYPE_ARENA_CHARA_INFO)
						{
							g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f, 0.67f, 0f, 0f));
							// The Japanese layout adds a ":" after the remaining sortie count;
							// other languages pass an empty suffix.
							if(Jp())
							{
								apdat_.DrawNumImage(g, 77, string.Empty, chara.GetSortieRemain(), ":", hangerX-2, hangerY-2, 0f, 0);
							}
							else
							{
								apdat_.DrawNumImage(g, 77, string.Empty, chara.GetSortieRemain(), string.Empty, hangerX-2, hangerY-2, 0f, 0);
							}
							g.PopMatrix();
						}
					}

					//所属チーム名
					x2 = hangerX + hangerW + 8;
					// The team name and the sub statuses start at the top of the hanger, 8 pixels
					// to its right.
					y2 = hangerY;
					g.SetColor(60, 100, 200);
					g.DrawString(LT("所属ﾁｰﾑ"),x2,y2);
					if(chara!=null)
					{
						// The name is drawn in near-black through g.GetColor(), bounded on the
						// right by xy[7]-5.
						string belong = chara.GetBelongTeamName();
						if(chara.type_ == 1)
							g.SetColor(128, 128, 128);
						else if(chara.type_ == 2)
							g.SetColor(30, 30, 30);
						else if(chara.state_ == 2)
							g.SetColor(0, 0, 255);

						int x3 = x2+30+8;

						//所属チーム名
						g.SetColor(30, 30, 30);
						bririlin.unity.ui.TextLayout.Draw(g, belong, x3, y2, xy[7]-5-x3, 10, g.GetColor(),0, 32);
					}

					//副ステータス
					for(int i = 0;i < data.Character.SUB_STATUS.Length;i++)
					{
						// Each sub status takes a 14-pixel row with its name on the left and its
						// value right-aligned at xy[7]-10.
						int stateId = data.Character.SUB_STATUS[i];
						y2+=14;
						g.SetColor(60, 100, 200);
						g.DrawString(data.Character.STATUSNAME[stateId],x2,y2);

						if(chara != null)
						{
							g.SetColor(30, 30, 30);
							int value = chara.GetStatus(stateId);
							// In tool-use mode list2_ acts as a per-status baseline indexed by
							// status id: values above it turn blue, values below it red.
							if(useTool)
							{
								if(list2_[stateId] < value)
								{
									g.SetColor(0, 0, 255);
								}
								else if(value < list2_[stateId])
								{
									g.SetColor(255, 0, 0);
								}
							}
							g.DrawString(value,xy[7]-10,y2,4);
							if(useTool && list2_[stateId] != value)
							{
								// The signed difference is drawn in a smaller font just right of
								// the value; baseline 120 and current 135 give "+15".
								int diff = value - list2_[stateId];
								//差分
								g.PushFont(8);
								g.DrawString((diff>0?"+":string.Empty)+diff,xy[7]-10+1,y2+2);
								g.PopFont();
							}
						}

						//ゲージ
						int x3 = x2+30+8;
						// Status gauges are scaled against a fixed maximum of 999.
						if(chara != null)
							apdat_.DrawGauge(g, x3, y2, xy[7]-10-18-x3, chara.GetStatus(stateId), 999, 1, 80);
					}
					// A 1-pixel ruled line under the hanger separates the upper block from the
					// lists.
					g.SetColor(main.AppData.COLOR_RULED_LINE);
					g.FillRect(xy[9]+10 -1, hangerY+hangerH+5, xy[7]-xy[9]-10*2 +2, 1);

					// The list column is 100 pixels wide from the hanger's left edge and starts 12
					// pixels below the hanger.
					int listW = 100;
					int listY = hangerY+hangerH+12;
					x2 = hangerX;
					y2 = listY;
					int listRight = hangerX + listW;
					// Tab 0 list: equipped skills.
					if(tab == 0)
					{
						//装備スキル
						apdat_.resCom_.DrawSeb(g, x2-1, y2, 136, 0);
						y2 += 9;
						// With no character the frame is still sized for 4 slots, so an empty page
						// keeps the same box.
						int slotNum = 4;
						if(chara != null)
						{
							slotNum = chara.GetEquipSkillMax();
						}
						// Each slot is 19 pixels tall, so the frame height is 19*slotNum+1; 4
						// slots give 77.
						int lineHeight = 19;
						g.SetColor(245, 245, 245);
						if(chara != null && chara.IsMercenary())
						{
							g.SetColor(200, 200, 200);
						}
						// Mercenary lists get a darker grey background, matching that they are
						// neither selectable nor touchable.
						g.FillRect(x2-1, y2-2, listRight-x2+2, lineHeight*slotNum+1);
						g.SetColor(main.AppData.COLOR_LINE);
						g.DrawRect2(x2-2, y2-3, listRight-x2+4, lineHeight*slotNum+3);
						g.SetColor(main.AppData.COLOR_RULED_LINE);
						g.DrawRect2(x2-1, y2-2, listRight-x2+2, lineHeight*slotNum+1);
						if(chara != null)
						{
							// Rows after the first draw a ruled line on their top edge, so no line
							// appears above row 0 or below the last row.
							int max = chara.GetEquipSkillMax();
							for(int i = 0;i < max;i++)
							{
								int skillId = chara.equipSkill_[i];
								if(i > 0)
								{
									g.SetColor(main.AppData.COLOR_RULED_LINE);
									g.DrawLine(x2-1+1, y2-2, listRight+1-1, y2-2, 1);
								}

								int color = main.AppData.COLOR_FONT_BLACK;
								// Row highlighting and the cursor exist only on the detail and
								// pilot-select screens, for a non-mercenary, while focus_ is 0 and
								// scrollSelect_ is this row.
								if(type_ == TYPE_CHARA_INFO || type_ == TYPE_PILOT_SELECT)
								{
									if(scrollSelect_ == i && !chara.IsMercenary() && focus_ == 0)
									{
										g.SetColor(main.AppData.COLOR_SELECT_BG);
										g.FillRect(x2, y2-1, listRight-x2, lineHeight-2);
										color = main.AppData.COLOR_SELECT_TEXT;
										cursorX = x2-6;
										cursorY = y2+8;
									}
								}
								if(!chara.IsMercenary())
								{
									if(type_ == TYPE_CHARA_INFO || type_ == TYPE_PILOT_SELECT)
									{
										// The touch value puts the row index in the low bits of
										// 0x150000, so row 2 reports 0x150002.
										surface.GameView.AddTouch(g, 3, x2, y2-1, listRight-x2, lineHeight-2, 0x150000|i, bririlin.unity.surface.TouchOption.Create().Keys(0x02000000).ExtendValues(0x00160000));
									}
								}

								// Skill id -1 marks an empty slot, which shows a centred "(空き)" in
								// grey, or in the selection colour when that row is highlighted.
								if(skillId != -1)
								{
									data.SkillData skill = apdat_.skillData_[skillId];
									apdat_.resCom_.DrawSeb(g, x2+1, y2+1-1, 70, skill.icon_);
									apdat_.DrawIcon(g, x2+1, y2, skill, -1, true);
									int nameX = x2+18;
									bririlin.unity.ui.TextLayout.Draw(g, skill.name_, nameX, y2+1+1, listRight-nameX-2, 10, color, 0, 32);
									//スキルレベル表示
									g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f, 0.67f, 0f, 0f));
									apdat_.resCom_.DrawSeb(g, listRight-17, y2+10, 10, 0);
									apdat_.DrawSkillLevel(g, listRight-1, y2+10-2.5f, skill, chara.skillLevel_[skill.id_], 4);
									g.PopMatrix();
								}
								else
								{
									if(color == main.AppData.COLOR_FONT_BLACK)
									{
										g.SetColor(128, 128, 128);
									}
									else
									{
										g.SetColor(color);
									}
									g.DrawString(LT("(空き)"), x2+(listRight-x2)/2, y2+1+1, 2);
								}
								y2 += lineHeight;
							}
						}

						//弟子の実績
						if(chara != null && chara.type_ == 4)
						{
							// Pupils (type_ 4) get a record block below the skill list: three
							// labelled counters in 12-pixel rows in the left half, then the
							// estimation rows in the right half.
							g.PushFont(10);
							int topY = y2+5;
							// valueRight is the midpoint between x1 and the list's right edge,
							// less 3; the values are right-aligned against it.
							int valueRight = x1+(listRight-x1)/2-3;
							int rowHeight = 12;
							y2 = topY;
							g.SetColor(60, 100, 200);
							g.DrawString(LT("傭兵"), x1, y2);
							g.SetColor(30, 30, 30);
							g.DrawText(chara.mercenaryCount_.ToString(), x1+20, y2, valueRight-(x1+20), 4);
							y2 += rowHeight;
							g.SetColor(60, 100, 200);
							g.DrawString(LT("手伝"), x1, y2);
							g.SetColor(30, 30, 30);
							g.DrawText(chara.helperCount_.ToString(), x1+20, y2, valueRight-(x1+20), 4);
							y2 += rowHeight;
							g.SetColor(60, 100, 200);
							g.DrawString(LT("評価"), x1, y2);
							int rating = chara.GetEstimateRating();
							g.SetColor(30, 30, 30);
							// The rating is an integer in hundredths: 1234 shows as "12.34" and
							// 305 as "3.05", because the remainder is padded to two digits with
							// '0'.
							g.DrawText((rating / 100) + "." + MyFormBase.Format(rating % 100, 2, '0'), x1+20, y2, valueRight-(x1+20), 4);

							// The estimation rows start 6 pixels further right, back at the
							// block's top row.
							valueRight += 6;
							y2 = topY;
							for(int i = 0;i < chara.estimation_.Length;i++)
							{
								g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f, 0.67f, 0f, 0f));
								for(int j = 0;j < 3;j++)
								{
									// Row i lights its first i+1 sprites (frame 1) out of three
									// and leaves the rest at frame 0, so row 0 shows one lit, row
									// 2 all three.
									apdat_.resCom_.DrawSeb(g, valueRight+j*6, y2, 180, j <= i ? 1 : 0);
								}
								g.PopMatrix();
								g.SetColor(30, 30, 30);
								g.DrawText(chara.estimation_[i].ToString(), valueRight+20, y2, listRight-(valueRight+20), 4);
								y2 += rowHeight;
							}
							g.PopFont();
						}
					}
					else if(tab == 1)
					{
						//装備品
						apdat_.resCom_.DrawSeb(g, x2-1, y2, 136, 1);
						// Tab 1 list: equipment. It always uses 4 slots of 19 pixels, whatever the
						// character has.
						y2 += 9;
						int itemX = x2+18;
						int slotNum = 4;
						int lineHeight = 19;
						g.SetColor(245, 245, 245);
						if(chara != null && chara.IsMercenary())
						{
							g.SetColor(200, 200, 200);
						}
						g.FillRect(x2-1, y2-2, listRight-x2+2, lineHeight*slotNum+1);
						g.SetColor(main.AppData.COLOR_LINE);
						g.DrawRect2(x2-2, y2-3, listRight-x2+4, lineHeight*slotNum+3);
						g.SetColor(main.AppData.COLOR_RULED_LINE);
						g.DrawRect2(x2-1, y2-2, listRight-x2+2, lineHeight*slotNum+1);
						// A third rectangle from the left edge to itemX separates the narrow
						// category column from the item column.
						g.DrawRect2(x2-1, y2-2, itemX-(x2-1), lineHeight*slotNum+1);
						if(chara != null)
						{
							// One row per entry of equips_; EQUIP_TO_CATEGORY turns the slot index
							// into the category whose name is shown in the small left column.
							for(int i = 0;i < chara.equips_.Length;i++)
							{
								game.Item item = chara.equips_[i];
								if(i > 0)
								{
									g.SetColor(main.AppData.COLOR_RULED_LINE);
									g.DrawLine(x2-1+1, y2-2, listRight+1-1, y2-2, 1);
								}

								//カテゴリ名
								g.PushFont(8);
								int category = data.Character.EQUIP_TO_CATEGORY[i];
								bririlin.unity.ui.TextLayout.Draw(g, data.ItemData.CATEGORYNAMES[category], x2, y2, itemX-x2-1, lineHeight-2, bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200), 0, 34);
								g.PopFont();

								int color = main.AppData.COLOR_FONT_BLACK;
								if(type_ == TYPE_CHARA_INFO || type_ == TYPE_PILOT_SELECT)
								{
									// Same selection rule as the skill list, but the highlight and
									// the touch area start at itemX, so the category column is not
									// covered.
									if(scrollSelect_ == i && !chara.IsMercenary() && focus_ == 0)
									{
										g.SetColor(main.AppData.COLOR_SELECT_BG);
										g.FillRect(itemX, y2-1, listRight-itemX, lineHeight-2);
										color = main.AppData.COLOR_SELECT_TEXT;
										cursorX = x2-6;
										cursorY = y2+8;
									}
								}
								if(!chara.IsMercenary())
								{
									if(type_ == TYPE_CHARA_INFO || type_ == TYPE_PILOT_SELECT)
									{
										surface.GameView.AddTouch(g, 3, itemX, y2-1, listRight-itemX, lineHeight-2, 0x150000|i, bririlin.unity.surface.TouchOption.Create().Keys(0x02000000).ExtendValues(0x00160000));
									}
								}

								// The item icon sits 20 pixels in, and the name follows 16 pixels
								// after it. An empty slot centres "(空き)" in the space right of
								// iconX.
								int iconX = x2+20;
								if(item != null)
								{
									apdat_.DrawIcon(g, iconX, y2, item, false, true);
									iconX += 16;
									bririlin.unity.ui.TextLayout.Draw(g, item.GetName(), iconX, y2+1+1, listRight-iconX-2, 10, color, 0, 32);
								}
								else
								{
									if(color == main.AppData.COLOR_FONT_BLACK)
									{
										g.SetColor(128, 128, 128);
									}
									else
									{
										g.SetColor(color);
									}
									g.DrawString(LT("(空き)"), iconX+(listRight-iconX)/2, y2+1+1, 2);
								}
								y2 += lineHeight;
							}
						}
					}

					//ステータス
					x2 = hangerX + listW + 10;
					// The main status column sits to the right of the 100-pixel list, 4 pixels
					// below the list top, with values right-aligned at xy[7]-10 in 14-pixel rows.
					y2 = listY + 4;
					listRight = xy[7]-10;
					int statusHeight = 14;
					// The colouring against list2_ and the signed difference work as in the sub
					// statuses above.
					for(int i = 0;i < data.Character.MAIN_STATUS.Length;i++)
					{
						int stateId = data.Character.MAIN_STATUS[i];
						//名前
						g.SetColor(60, 100, 200);
						g.DrawString(data.Character.STATUSNAME[stateId],x2,y2+1);

						//値
						if(chara != null)
						{
							int value = chara.GetStatus(stateId);
							g.SetColor(30, 30, 30);
							if(useTool)
							{
								if(list2_[stateId] < value)
								{
									g.SetColor(0, 0, 255);
								}
								else if(value < list2_[stateId])
								{
									g.SetColor(255, 0, 0);
								}
							}
							g.DrawString(value,listRight,y2+1, 4);
							if(useTool && list2_[stateId] != value)
							{
								int diff = value - list2_[stateId];
								//差分
								g.PushFont(8);
								g.DrawString((diff>0?"+":string.Empty)+diff,listRight+1,y2+1+2);
								g.PopFont();
							}

							//ゲージ
							apdat_.DrawGauge(g, x2+24,y2+1, listRight-18-(x2+22), chara.GetStatus(stateId), 999, 0, 80);
						}

						y2+= statusHeight;
					}

					// The cursor is drawn once, at the last highlighted row found in whichever
					// list was drawn.
					if(cursorX != int.MaxValue)
					{
						apdat_.resCom_.DrawSeb(g, cursorX,cursorY, 2);
					}

					// Pops the size-10 font pushed at the start of the two-tab layout.
					g.PopFont();

					// Item use animation: while frame3_ is below 10 the item icon flies along a
					// quadratic Bezier curve; from frame 10 the hit effect plays on the character.
					if(useTool)
					{
						//アイテムの移動演出
						int startX = xy[9]+10+7;
						// The flight starts at the item icon drawn in the footer and ends 18
						// pixels above the figure's feet.
						int startY = GetBoxFooterY(xy[8]) -1 +7;
						int endX = humanX;
						int endY = humanY-18;
						// The control point lies 70 pixels left of the start and a third of the
						// way down, which bows the path out to the left.
						int ctrlX = startX - 70;
						int ctrlY = startY + (endY-startY) / 3;
						int maxFrame = 10;
						if(frame3_ < maxFrame)
						{
							// Graph.Easing eases frame3_ over 0..9 onto the 0..4096 scale that
							// Bezier takes as its curve position. The icon is drawn 7 pixels up
							// and left of the returned point.
							int[] p = bririlin.unity.graph.Graph.Bezier(startX,startY, ctrlX,ctrlY, endX,endY, bririlin.unity.graph.Graph.Easing(0, 4096, maxFrame-1,frame3_, -20));
							apdat_.DrawIcon(g, p[0]-7,p[1]-7, itemData_,false);
						}
						if(frame3_ >= maxFrame)
						{
							int effectFrame = frame3_ - maxFrame;
							// An empty result list qlist1_ chooses effect sprite 155, any result
							// 154; this matches the "no effect" footer text.
							int effectId = qlist1_.Length==0 ? 155 : 154;
							// The effect stops once effectFrame passes the sprite's frame count,
							// so it plays only once.
							if(effectFrame < apdat_.resCom_.seb[effectId].GetMaxFrame())
							{
								apdat_.resCom_.DrawSeb(g, endX,endY, effectId, effectFrame);
							}
						}
					}
				}
				else if(tab==2)	//スキル
				{
					// Tab 2 skill table: each table row is a group of up to 9 skills laid out
					// three per line in three columns, 18 pixels per line.
					x2 = xy[9]+8;
					int step = 18;
					int height = 3;
					int width = 18;
					if(chara!=null)
					{
						int[][] table = chara.GetSkillTable();
						// Each group begins at yy = i*9, so the groups follow each other in blocks
						// of three lines.
						for(int i = 0;i < table.Length;i++)
						{
							int yy = i*step/2;
							int num = step/2;
							// Entries past the ninth in a group are not drawn, because j stops at
							// num.
							for(int j = 0;j < table[i].Length && j < num; j++, yy++)
							{
								y2 = y + yy/height*width;

								// The column is one of three equal parts of the area between
								// xy[9]+5 and xy[7]-5.
								int[] xWide = apdat_.GetEvenlyDivisionArea(xy[9]+5,xy[7]-5 , 2, yy%height, height);

								int id = table[i][j];
								data.SkillData skill = apdat_.skillData_[id];
								//枠
								int frameX = xWide[0];
								int frameY = y2-2;
								int frameW = xWide[1] - xWide[0];
								int frameH = 17;
								main.AppData.FillGradientRect(g, frameX, frameY, frameW,frameH, 240, 240, 244, 224, 224, 224, 0);
								g.SetColor(245, 245, 248);
								g.FillRect(frameX, frameY, frameW, 1);
								g.SetColor(224, 224, 224);
								g.FillRect(frameX,frameY, 1,frameH);
								g.SetColor(185, 188, 211);
								g.FillRect(frameX+1,frameY+frameH-1, frameW-1, 1);
								g.FillRect(frameX+frameW-1,frameY, 1,frameH-1);

								//有効なスキルは枠色を特殊にする
								if(chara.skillLevelMax_[id] > 0)
								{
									// A learnable skill gets a bright border when its type is 0 or
									// when it is currently equipped.
									if(skill.GetSkillType() == 0 || chara.CheckEquipSkill(id))
									{
										g.SetColor(100, 255, 200);
										g.DrawRect2(frameX-1,frameY-1, frameW+2,frameH+2-1);
									}
								}

								//アイコン
								int sx = xWide[0]+3;
								int x6 = sx+17;
								int xx = xWide[1]-3;
								apdat_.resCom_.DrawSeb(g, sx,y2-1, 70, skill.icon_);
								g.PushFont(10);
								// Level 0 shows "未習得", a level below the maximum shows the Lv
								// sprite and the level, and a skill at its maximum shows the max
								// sprite instead.
								if(chara.skillLevel_[id] == 0)
								{
									g.SetColor(128, 128, 128);
									g.DrawString(LT("未習得"),x6+(xx-x6)/2,y2+1,2);
								}
								else if(chara.skillLevel_[id] < chara.skillLevelMax_[id])
								{
									//Lv
									apdat_.resCom_.DrawSeb(g, xx-26,y2+5, 10);

									//スキルレベル表示
									apdat_.DrawSkillLevel(g, xx,y2+1, skill, chara.skillLevel_[id], 4);
								}
								else
								{
									//SKILLMAX
									apdat_.resCom_.DrawSebAnchor(g, xx,y2+4, 12,0,4);
								}
								g.PopFont();
							}
						}
					}
				}

                //----------------
                //フッター
                //----------------
                y = MyFormBase.GetBoxFooterY(xy[8]);

                g.SetColor(30, 30, 30);
                // The footer is chosen by screen type first; only the plain detail and
                // pilot-select screens fall through to the tab-based branches below.
                if (type_ == TYPE_ARENA_CHARA_INFO)
                {
                    //搭乗機
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("搭乗機"), xy[9], y);
                    g.SetColor(30, 30, 30);
                    g.DrawText(chara.plane_.GetName(), xy[9] + 36 + 10, y, 95, 0);
                }
                else if (useTool)
                {
                    // The result text appears only once switch1_ is set. The first entry of
                    // qlist1_ gives the kind: -1 and -2 each have their own message, and any other
                    // kind shows the status-up message.
                    if (switch1_)
                    {
                        if (qlist1_.Length == 0)
                        {
                            g.DrawString(LT("効果がありませんでした…"), 120, y, 2);
                        }
                        else
                        {
                            int kind = qlist1_[0][0];
                            int para1 = qlist1_[0][2];

                            if (kind == -1)
                            {
                                g.DrawString2(LT("気力が回復しました!!"), 120, y, 2);
                            }
                            else if (kind == -2)
                            {
                                g.DrawString2(LT("オーラが発生しました!!"), 120, y, 2);
                            }
                            else
                            {
                                g.DrawString2(LT("能力がアップしました!!"), 120, y, 2);
                            }
                        }

                        // Sprite 42 advances one frame per draw and sits at the window's top right
                        // corner; AddTouch(2) registers it for input.
                        apdat_.resCom_.seb[42].Frame();
                        apdat_.resCom_.seb[42].Draw(g, xy[7] - 5, xy[2] - 5, apdat_.resCom_.img, -1);

                        surface.GameView.AddTouch(2);
                    }
                }
                else if (type_ == TYPE_CHARA_INFO && arg1_ == 1)
                {
                    string str1 = string.Empty;
                    // The leader label is for type_ 3, the pupil label for type_ 4, and any other
                    // type gets the mercenary label, each filled with the player's team name.
                    if (chara.type_ == 3)
                        str1 = LT("<0>のリーダー");
                    else if (chara.type_ == 4)
                        str1 = LT("<0>の弟子");
                    else
                        str1 = LT("<0>の傭兵");

                    g.SetColor(60, 100, 200);
                    g.DrawString(LT(str1, apdat_.GetTeamName(null)), 120, y, 2);
                }
                else if (type_ == TYPE_CHARA_RECRUIT)
                {
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("契約金"), xy[9], y);
                    g.SetColor(30, 30, 30);
                    // The price turns red when CheckMoney fails, but the contract button is still
                    // drawn.
                    if (!apdat_.CheckMoney(price2))
                    {
                        g.SetColor(255, 0, 0);
                    }
                    g.DrawString(YEN(price2), 110, y, 4);

                    x2 = 130;
                    // The button is centred between x 130 and the right edge; with xy[7] at 230
                    // that is x 180.
                    int[] xy6 = DrawCommand(g, LT("契約する"), x2 + (xy[7] - x2) / 2, y, 2, true, 5, true);

                    surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3]);
                }
                else if (type_ == TYPE_MERCENARY_EXPIRED)
                {
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("契約金"), xy[9], y);
                    g.SetColor(30, 30, 30);
                    // Contract renewal works like recruiting but takes its price from value1_.
                    if (!apdat_.CheckMoney(value1_))
                    {
                        g.SetColor(255, 0, 0);
                    }
                    g.DrawString(YEN(value1_), 110, y, 4);

                    x2 = 130;
                    int[] xy6 = DrawCommand(g, LT("更新する"), x2 + (xy[7] - x2) / 2, y, 2, true, 5, true);

                    surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3]);
                }
                else if (type_ == TYPE_CHARA_LAYOFF)
                {
                    int[] xy6 = DrawCommand(g, LT("解約する"), 120, y, 2, true, 10, true, bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));

                    surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3]);
                }
                else if (type_ == TYPE_PUPIL_SELECT)
                {
                    // In pupil recall, the pupil matching save_.ints[72] only gets a notice, an
                    // entry of -1 gets nothing, and any other entry gets the recall button.
                    if (list1_[page_] == (int)apdat_.save_.ints[72])
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(LT("既に手元にいます"), 120, y, 2);
                    }
                    else if (list1_[page_] != -1)
                    {
                        int[] xy6 = DrawCommand(g, LT("呼び戻す"), 120, y, 2, true, 10, true);
                        surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3]);
                    }
                }
                else if (type_ == TYPE_PUPIL_DELETE)
                {
                    int[] xy6 = DrawCommand(g, LT("登録を削除する"), 120, y, 2, true, 10, true, bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
                    surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3]);
                }
                else if (type_ == TYPE_USE_TOOL_CHARA)
                {
                    apdat_.DrawIcon(g, xy[9] + 10, y - 1, itemData_, false);
                    g.DrawString(itemData_.GetName(), xy[9] + 10 + 20, y);

                    x2 = 130;
                    int[] xy6 = DrawCommand(g, LT("使用する"), x2 + (xy[7] - x2) / 2, y, 2, true, 5, true);
                    surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3]);
                }
                else if (type_ == TYPE_CHARA_JOB)
                {
                    //キャラクタ情報
                    int job2 = chara.GetNextJobLevel();

                    // GetNextJobLevel returns -1 when there is no next job; otherwise the button
                    // appears only once level_ reaches the returned level.
                    g.SetColor(128, 128, 128);
                    if (chara.IsMercenary())
                    {
                        g.DrawString(LT("傭兵は転職出来ません"), 120, y, 2);
                    }
                    else if (job2 == -1)
                    {
                        g.DrawString(LT("転職可能な職業はありません"), 120, y, 2);
                    }
                    else if (chara.level_ < job2)
                    {
                        g.DrawString2(LT("<0>レベルで転職出来ます", job2), 120, y, 2);
                    }
                    else
                    {
                        g.SetColor(30, 30, 30);
                        int[] xy6 = DrawCommand(g, LT("転職先を選ぶ"), 120, y, 2, true, 10, true);
                        surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3]);
                    }
                }
                else if (tab == 0 || tab == 1)
                {
                    if (type_ == TYPE_CHARA_INFO)
                    {
                        x2 = 130;
                        // A mercenary on the detail screen sees its remaining sorties instead of
                        // the two command buttons.
                        if (chara.IsMercenary())
                        {
                            g.SetColor(60, 100, 200);
                            g.DrawString2(LT("あと <co=30,30,30><0>回</co>出撃可能です", chara.GetSortieRemain()), 120, y, 2);
                        }
                        else
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                if (chara.IsMercenary())
                                {
                                    g.SetColor(128, 128, 128);
                                }
                                // The two buttons share the width between xy[9]+10 and xy[7]-10
                                // equally; xy5[2] is used as the centre of each half.
                                int[] xy5 = apdat_.GetEvenlyDivisionArea(xy[9] + 10, xy[7] - 10, 0, i, 2);
                                // A button is highlighted only when select2_ is its index and
                                // focus_ is 1 (the footer has focus).
                                int[] xy6 = DrawCommand(g, (i == 0) ? LT("スキルを成長") : LT("訓練する"), xy5[2], y, 2, select2_ == i && focus_ == 1, 5, select2_ == i && focus_ == 1);
                                // The touch values 0x0C0000 and 0x0C0001 tell the two buttons
                                // apart.
                                surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x0C0000 | i, bririlin.unity.surface.TouchOption.Create(2).ExtendValues(0x00160001));
                            }
                        }
                    }
                    else if (type_ == TYPE_PILOT_SELECT)
                    {
                        string strChoice = LT("搭乗する");

                        int[] xy6;
                        // A mercenary with no sorties left gets the board command tinted red.
                        if (chara.IsMercenary() && chara.GetSortieRemain() <= 0)
                        {
                            xy6 = DrawCommand(g, strChoice, 120, y, 2, focus_ == 1, 10, focus_ == 1, bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
                        }
                        else
                        {
                            xy6 = DrawCommand(g, strChoice, 120, y, 2, focus_ == 1, 10, focus_ == 1);
                        }

                        surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0, bririlin.unity.surface.TouchOption.Create(2).ExtendValues(0x00160001));
                    }
                }
                else if (tab == 2)
                {
                    // On the skill tab a mercenary's growth button is drawn grey.
                    if (chara.IsMercenary())
                    {
                        g.SetColor(128, 128, 128);
                    }

                    int[] xy6 = DrawCommand(g, LT("スキルを成長させる"), 120, y, 2, true, 10, true);
                    surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3]);
                }
			}
			//----------------
			//メンバー一覧
			//----------------
			else if(type_ == TYPE_CHARALIST
				|| type_ == TYPE_RECRUIT_LIST
				|| type_ == TYPE_PUPIL_SELECT_LIST
				|| type_ == TYPE_PUPIL_DELETE_LIST)
			{
				// Member lists: the list type picks only the title here; DrawCharaList draws the
				// rows.
				string title = LT("メンバーの一覧");
				if(type_ == TYPE_RECRUIT_LIST)	title = LT("応募者の一覧");
				if(type_ == TYPE_PUPIL_SELECT_LIST)	title = LT("弟子の一覧");
				if(type_ == TYPE_PUPIL_DELETE_LIST)	title = LT("弟子の登録削除");

				//ウィンドウ
				int yy = 186;
				// Pupil lists show 4 rows instead of 6, and the window shrinks by 19 pixels per
				// missing row: 186-38 = 148.
				int num = 6;
				if(type_ == TYPE_PUPIL_SELECT_LIST || type_ == TYPE_PUPIL_DELETE_LIST)
				{
					num = 4;
					yy+= (num-6)*19;
				}
				// Here the page count passed to the window is tabs_.Length, so paging runs over
				// the tab entries.
				int[] xy = DrawWindow(g,222,yy,title,8,24,21,
						4,
						page_,
						tabs_.Length);	//MAX
				int x1 = xy[9]+10;
				int y =  MyFormBase.GetBoxHeaderY(xy[6]);

				// tabs_[page_] is passed to DrawCharaList together with the id list and the number
				// of visible rows.
				DrawCharaList(g, xy, tabs_[page_], list1_, num);

				//フッター
				y = GetBoxFooterY(xy[8]);

				// In pupil selection an entry of -1 stands for a slot with no pupil, and the
				// footer invites creating a new one.
				if(type_ == TYPE_PUPIL_SELECT_LIST && list1_[select_] == -1)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("タッチして新弟子を作成します"),120,y,2);
				}
				else
				if(tabs_[page_]==1||tabs_[page_]==2)
				{
                    // The selected character comes from apdat_.characters_ through list1_, or from
                    // a DataPack in ary1_ when list1_ is null.
                    data.Character chara = null;
					if(list1_ != null)
						chara = apdat_.characters_[list1_[select_]];
					else
					{
                        game.DataPack pack = (game.DataPack)ary1_.ElementAt(select_);
						chara = pack.GetChara();
					}
					//キャラクター種類
					g.SetColor(60, 100, 200);
					g.DrawString(chara.GetTypeName(),xy[9]+5,y);

					//ネーム
					g.SetColor(30, 30, 30);
					g.DrawText(chara.name_, xy[9]+5+42+5,y, 72, 0);

					//転職アイコン
					data.JobData job2 = chara.GetJob();
					// The job icon sits 70 pixels left of the right edge, between the name and the
					// skill icons.
					apdat_.resCom_.DrawSeb(g, xy[7]-5-70,y-3, 79,job2.icon_);

					//装備スキル
					int max = chara.GetEquipSkillMax();
					for(int i = 0;i < max;i++)
					{
						// Skill icons are right-aligned 15 pixels apart, with the last one at
						// xy[7]-19; with 3 slots the first sits at xy[7]-49.
						int x3 = xy[7]-5-14-15*(max-i-1);
						int skillId = chara.equipSkill_[i];
						// An empty slot draws the icon routine with a null skill, so the number of
						// icons always equals GetEquipSkillMax.
						if(skillId == -1)
						{
							apdat_.DrawIcon(g, x3, y-1, (data.SkillData)null,0,true);
						}
						else
						{
							apdat_.DrawIcon(g, x3, y-1, apdat_.skillData_[skillId], (int)chara.skillLevel_[skillId],true);
						}
					}
				}
				else
				{
					// Other pages only show a hint to touch for details.
					g.SetColor(60, 100, 200);
					g.DrawString(LT("タッチで詳細を見ます"), 120, y, 2);
				}
			}
			//----------------
			//飛行機関係
			//----------------
			 else if(
				   type_ == TYPE_AIRPLANE_INFO 	//飛行機の情報
				|| type_ == TYPE_BOARD_AIRPLANE
				|| type_ == TYPE_IMPROVE_PLANE_SELECT
				|| type_ == TYPE_SALE_PLANE_SELECT
				|| type_ == TYPE_SALE_PLANE_SELECT2
				|| type_ == TYPE_BUY_PLANE_SELECT
				|| type_ == TYPE_PAINT_PLANE
				|| type_ == TYPE_COMPOSE_PLANE_SELECT
				|| type_ == TYPE_LOST_PLANE
				|| type_ == TYPE_TRUNK_PUSH_SELECT
				|| type_ == TYPE_TRUNK_POP_SELECT
				|| type_ == TYPE_ARENA_AIRPLANE_INFO
			)
			{
				// Airplane screens: one title per type. Both sale types share a title.
				string title = LT("飛行機の情報");
				if(type_ == TYPE_BOARD_AIRPLANE)    title = LT("搭乗機の選択");
				if(type_ == TYPE_IMPROVE_PLANE_SELECT)    title = LT("どの機体をｶｽﾀﾏｲｽﾞしますか？");
				if(type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2)    title = LT("どの機体を売却しますか？");
				if(type_ == TYPE_BUY_PLANE_SELECT)    title = LT("どの機体を購入しますか？");
				if(type_ == TYPE_PAINT_PLANE)    title = LT("どの機体をペイントしますか？");
				if(type_ == TYPE_COMPOSE_PLANE_SELECT)    title = LT("どの機体を合成しますか？");
				if(type_ == TYPE_LOST_PLANE)    title = LT("機体回収の最終確認");
				if(type_ == TYPE_TRUNK_PUSH_SELECT)    	title = LT("預ける飛行機を選びましょう");
				if(type_ == TYPE_TRUNK_POP_SELECT)    	title = LT("取り出す飛行機を選びましょう");
				if(type_ == TYPE_ARENA_AIRPLANE_INFO)    	title = LT("相手チームの飛行機");

				//預かり所が使える場合
				int window_add = 0;
				// Only sale selection with arg1_ 1 and event 582 set enables the storage option.
				// It makes the window 22 pixels taller and adds a second footer row for the store
				// command.
				bool trunkEnabled = false;
				if(type_ == TYPE_SALE_PLANE_SELECT&&arg1_ == 1&&apdat_.CheckAlreadyEvent(582))
				{
					window_add = 22;
					trunkEnabled = true;
				}

				// As in the character window, the visible tab comes from tabs_ at scrollValue_.
				int tab = tabs_[scrollValue_];

				//ウィンドウ
				int[] xy = DrawWindow(g,230,225+window_add,title,8,24,21+window_add,
						4,
						page_,
						list1_.Length);	//MAX
				// The page count given to the window is list1_.Length, and the scroll control is
				// drawn only in mode_ 0 when that list has entries.
				int x1 = xy[9]+10;
				int y = MyFormBase.GetBoxHeaderY(xy[6]);

				//スクロールボタン
				if(mode_ == 0 && list1_.Length > 0)
					DrawScroll(g, xy, tabs_.Length, 1,0,-1);

				// Buy selection takes the plane from ary1_ at page_; the arena screen takes the
				// opponent's character from ary1_ and uses its plane; other types look the plane
				// up through list1_, and a page_ past the list leaves the plane null.
				game.Airplane airplane = null;
				data.Character chara = null;
				if(type_ == TYPE_BUY_PLANE_SELECT)
				{
                    airplane = (game.Airplane)ary1_.ElementAt(page_);
				}
				else if(type_ == TYPE_ARENA_AIRPLANE_INFO)
				{
					//対戦相手の機体
                    chara = (data.Character)ary1_.ElementAt(page_);
					airplane = chara.plane_;
				}
				else if(page_ < list1_.Length)
				{
					airplane = this.GetPlane(list1_[page_]);
				}

				int[][] t = null;

				// With no plane, only the notice with a resident figure is drawn; no tab content
				// is drawn and the footer command code below is skipped.
				if(airplane == null)
				{
					//飛行機がない場合
					string ms = LT("買い取れる機体がありません");

					// The notice sits at the vertical middle of the content, with xy[11] used as
					// its height.
					int y2 = xy[6] + xy[11]/2 - 6 - 8;
					// w covers the text plus 20 pixels for the figure, so the pair is centred
					// around x 120: figure at 120-w/2+8 and text at 120-w/2+20.
					int w = g.GetFont(null).StringWidth(ms)+20;
					apdat_.DrawResident(g, 120-w/2+8, y2+12, 1, 1, apdat_.characters_[12]);
					g.SetColor(60, 100, 200);
					g.DrawString(ms, (120-w/2+20), y2);
				}else
				{
					//機種
					int type = airplane.GetPlaneType();
					apdat_.resCom_.DrawSeb(g, xy[9], y-1, 117, type);
					g.SetColor(60, 100, 200);
					g.DrawString(data.AirplaneData.TYPENAMES[type], xy[9]+18, y);

					//機体名
					string name = airplane.GetName();
					// A plane on sale shows the name of its base data instead of its own name.
					if(type_ == TYPE_BUY_PLANE_SELECT)
						name = airplane.GetData().GetName();
					g.SetColor(30, 30, 30);
					int nameX = xy[9]+18+36+10;
					int nameRight = xy[7]-40;
					// On tab 0 the name field is highlighted while touch 3 with value 0 is active.
					// It is registered as a touch area on every screen except the arena one.
					if(tab == 0 && view_.CheckTouch(3,0))
					{
						g.SetColor(main.AppData.COLOR_SELECT_BG);
						g.FillRect(nameX-1,y-1, nameRight-nameX+2,14);

						g.SetColor(main.AppData.COLOR_SELECT_TEXT);
					}
					bririlin.unity.ui.TextLayout.Draw(g, name, nameX,y,nameRight-nameX,12, g.GetColor(), 0, 2);
					if(tab == 0 && type_ != TYPE_ARENA_AIRPLANE_INFO)
						surface.GameView.AddTouch(g, 3, nameX-1,y-1,nameRight-nameX+2,14,0, bririlin.unity.surface.TouchOption.Create(0x00000100).Keys(0x10000000).Margin(16,16,2,8));

					//飛行機のレベル
					apdat_.resCom_.DrawSeb(g, xy[7]-30, y+4, 10,0);
					// The level label is drawn in all cases, the digits only when a plane exists.
					if(airplane != null)
						apdat_.DrawNumImage(g, 88, airplane.level_, xy[7],y,0,4);

					// sizeFragment is the top of the tab body, 8 pixels below the header. q is the
					// height of the plane view on tab 0.
					y = xy[6]+10;
					int sizeFragment = xy[6]+8;

					int q = 50;
					int x2 = xy[9]+8;
					int x3 = xy[7]-120 - x2;
					// check marks whether the part list has the focus. Only tab 0 can set it; it
					// is inverted before the footer, so on tabs 1 and 2 the footer commands are
					// always highlighted.
					bool check = false;
					// The finally block sets drawAirplaneViewRenderPlane_ back to true after the
					// tab body, even if drawing throws, so the footer and the next frame start
					// from true.
					try
					{
					if(tab == 0)
					{
						// Tab 0: the plane view takes the left part, leaving 90 pixels on the
						// right for durability, capacity, specs and compatibility.
						x3 = xy[7]-90 - x2;
						int lineHeight = 14;
						DrawAirplaneView(g, x2, sizeFragment, x3, q, airplane, 100);

						int x5 = xy[7]-10;
						// x1 now marks the start of the right-hand stats column, 10 pixels past
						// the view.
						x1 = x2+x3+10;
						y = sizeFragment+3;
						int x4= x1+24;
						int x44 = xy[7]-10-18-x4;
						g.PushFont(10);

						//耐久度
						g.SetColor(60, 100, 200);
						g.DrawString(LT("耐久度"),x1,y);
						g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.84f, 0.84f, 0,0));
						// The durability gauge is drawn at 0.84 scale with its own push and pop.
						apdat_.DrawDurabilityGauge(g, x4+10, y, xy[7]-10-x4-10, airplane, true);
						g.PopMatrix();

						//積載力
						y+=lineHeight;
						g.SetColor(60, 100, 200);
						g.DrawString(LT("積載力"),x1,y);
						g.SetColor(30, 30, 30);
						g.DrawString(apdat_.GetWeight(airplane.GetSpeck(8)),xy[7]-10,y,4);
						y+=lineHeight+3;

						// The spec rows are skipped in mode_ 1, so the compatibility icons then
						// come directly below the carrying capacity.
						if(mode_ == 0)
						{
							for(int i = 0; i < data.AirplaneData.MAINSPECKS.Length;i++)
							{
								int specIndex = data.AirplaneData.MAINSPECKS[i];

								//名前
								g.SetColor(60, 100, 200);
								g.DrawString(data.AirplaneData.SPECKNAMES[specIndex],x1,y);
								apdat_.DrawStatusGauge(g, x4, y+1, x44, airplane, specIndex);

								//数値
								g.SetColor(30, 30, 30);
								g.DrawString(airplane.GetSpeck(specIndex),xy[7]-10,y,4);
								y+=lineHeight;
							}
						}

						//相性
						g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.84f, 0.84f, 0,0));
						// The compatibility specs share the column equally. Spec 6 uses icon frame
						// 0 and the others frame 1, and GetCompatiFromValue turns the spec value
						// into the grade frame drawn at the right end of each part.
						for(int i = 0; i < data.AirplaneData.COMPATI_SPECKS.Length;i++)
						{
							int specIndex = data.AirplaneData.COMPATI_SPECKS[i];
							int[] xWide = apdat_.GetEvenlyDivisionArea(x1,x5,5,i,data.AirplaneData.COMPATI_SPECKS.Length);

							apdat_.resCom_.DrawSeb(g, xWide[0],y-1, 78, (specIndex==6)?0:1);
							apdat_.resCom_.DrawSebAnchor(g, xWide[1],y-1, 103, data.AirplaneData.GetCompatiFromValue(airplane.GetSpeck(specIndex)), 4);
						}
						g.PopMatrix();
						g.PopFont();

						//装備欄
						x1 = x2;
						// The weapon list sits 5 pixels below the plane view, three rows of 20
						// pixels, as wide as the view.
						y = sizeFragment+q+5;
						x5 = x2+x3;
						int width = x5-x1;
						lineHeight = 20;

						// In mode_ 1 the frame reaches xy[7]-7 to make room for the ammo meter.
						// The row width widens too only when the selected slot is empty; otherwise
						// the meter and buttons sit to the right of width.
						if(mode_ == 1)
						{
							x5 = xy[7]-7;
							//装備がない場合は幅を広げる
							if(airplane.parts_[1][scrollSelect_] == null)
								width = x5-x1;
						}

						g.SetColor(245, 245, 245);
						g.FillRect(x1-1,y-2, x5-x1 +2,lineHeight*3 +1);
						g.SetColor(main.AppData.COLOR_LINE);
						g.DrawRect2(x1-2,y-3, x5-x1 +4,lineHeight*3 +3);
						g.SetColor(main.AppData.COLOR_RULED_LINE);
						g.DrawRect2(x1-1,y-2, x5-x1 +2,lineHeight*3 +1);

						int cursorX = int.MaxValue;
						int cursorY = int.MaxValue;

						// The list has the focus when focus_ is 0, and always in mode_ 1.
						if(focus_ == 0 || mode_ == 1)
						{
							check = true;
						}

						for(int i = 0;i < 3;i++)
						{
							//装備パーツ
							game.Parts parts = airplane.parts_[1][i];

							if(i > 0)
							{
								g.SetColor(main.AppData.COLOR_RULED_LINE);
								g.DrawLine(x1-1+1,y-2, x5+1-1, y-2, 1);
							}

							int color = main.AppData.COLOR_FONT_BLACK;

							// A row can be highlighted only for a plane in state_ 0 and never on
							// the buy screen.
							if(scrollSelect_ == i && airplane.state_ == 0 && type_ != TYPE_BUY_PLANE_SELECT && check)
							{
								g.SetColor(main.AppData.COLOR_SELECT_BG);
								g.FillRect(x1, y-1, width, lineHeight-2);
								color = main.AppData.COLOR_SELECT_TEXT;
								cursorX = x1-6;
								cursorY = y+8;
							}
							// Rows are touchable for planes in state_ 0 except on the buy and
							// arena screens. In mode_ 1 a filled row gets side margins on its
							// touch area, presumably to keep clear of the meter buttons.
							if(airplane.state_ == 0 && type_ != TYPE_BUY_PLANE_SELECT && type_ != TYPE_ARENA_AIRPLANE_INFO)
							{
								if(mode_ == 0 || parts == null)
									surface.GameView.AddTouch(g, 3, x1,y-1,width,lineHeight-2, 0x150000|i, bririlin.unity.surface.TouchOption.Create().Keys(0x02000000).ExtendValues(0x00160000));
								else
									surface.GameView.AddTouch(g, 3, x1,y-1,width,lineHeight-2, 0x150000|i, bririlin.unity.surface.TouchOption.Create().Keys(0x02000000).ExtendValues(0x00160000).Margin(10,0,10,10));
							}
							// An empty slot centres "(空き)" in the row, grey unless highlighted.
							if(parts == null)
							{
								//パーツが無い場合の表記
								g.PushFont(10);
								if(color == main.AppData.COLOR_FONT_BLACK)
								{
									g.SetColor(128, 128, 128);
								}
								else
								{
									g.SetColor(color);
								}

								g.DrawString(LT("(空き)"),x1+width/2,y+3,2);
								g.PopFont();
							}else
							{
								apdat_.DrawIconMagazine(g, x1+1, y, parts, true, true, true, airplane);

								//ボーナスがあれば特殊マークを表示
								if(airplane.IsArmsBonus(parts)){
									apdat_.resCom_.DrawSeb(g, x5-2, y+1, 208, 0);
								}

								//武装名
								int armsX = x1+24;
								int textY = y+3;

								g.PushFont(10);
								g.SetColor(color);
								g.DrawText(parts.GetName(),armsX,textY, x5-armsX-30, 0);
								g.PopFont();

								//弾数
								int maxUse = parts.GetSpeck(13);
								armsX = x1+width-13;

								// When the part has special effects, the ammo count is drawn at
								// the row top and the effect icons below it; without them the ammo
								// count moves 6 pixels down to the row middle.
								if(parts.specialEffects_.Size() > 0)
								{
									//弾数
									g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f, 0.67f, 0f, 0f));
									apdat_.DrawNumImage(g, 89, parts.GetSpeck(12),armsX,y,0,4);
									apdat_.DrawArmsShotNum(g, armsX,y,maxUse);
									g.PopMatrix();

									//特殊効果
									g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f, 0.67f, 0f, 0f));
									DrawSpecialEffect(g, x1+width-3,y+9-2, parts, 4, parts.GetSpecialEffectSlot(),1);
									g.PopMatrix();
								}else
								{
									//弾数
									g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f, 0.67f, 0f, 0f));
									apdat_.DrawNumImage(g, 89, parts.GetSpeck(12),armsX,y+6,0,4);
									apdat_.DrawArmsShotNum(g, armsX,y+6,maxUse);
									g.PopMatrix();
								}
								// mode_ 1 adds the ammo meter comparing GetUseMax with the slot
								// maximum GetSpeck(10).
								if(mode_ == 1)
								{
									//弾数の切り替え
									int meterX = x1+width+13;
									// buttonW is the meter width the right arrow is placed after.
									int buttonW = 34;
									//グラフ
									g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f, 1f, 0f, 0f));
									apdat_.DrawBulletMeter(g, meterX,y+5, parts.GetUseMax(), parts.GetSpeck(10), 1);
									g.PopMatrix();

									// The arrow buttons are offered only for a plane in state_ 0.
									if(airplane.state_ == 0)
									{
										g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.84f, 0.84f, 0,0));
										// The decrease arrow appears only while GetUseMax is above
										// 0 and the increase arrow only while it is below
										// GetSpeck(10). loopCounter_/5%2 nudges each arrow 1 pixel
										// outward every 5 frames.
										if(parts.GetUseMax() > 0)
											surface.GameView.AddTouch(g, 27, meterX-2-loopCounter_/5%2,y+8, apdat_.resCom_.seb[44], 0, 0x150000|i, bririlin.unity.surface.TouchOption.Create(4).Keys(0x04000000).Margin(-15,0,0,0));
										if(parts.GetUseMax() < parts.GetSpeck(10))
											surface.GameView.AddTouch(g, 28, meterX+buttonW+2+loopCounter_/5%2,y+8, apdat_.resCom_.seb[44], 1, 0x150000|i, bririlin.unity.surface.TouchOption.Create(4).Keys(0x08000000));
										g.PopMatrix();
									}

									g.PushFont(10);
									g.SetColor(30, 30, 30);
									// The carried weight is the unit weight times GetUseMax; 3
									// uses at 12 each show 36, formatted through GetWeight.
									g.DrawString(apdat_.GetWeight(parts.GetSpeck(0)*parts.GetUseMax()),x5-7,textY,4);
									g.PopFont();
								}
							}

							//改行
							y+= lineHeight;
						}
						if(cursorX != int.MaxValue)
						{
							apdat_.resCom_.DrawSeb(g, cursorX,cursorY, 2);
						}

						//ペイロード
						game.Parts arms = airplane.parts_[1][scrollSelect_];
						// The payload bar below the list shows parts and arms weight against
						// capacity, with the selected slot's part passed as its highlight.
						g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f, 0.67f, 0,0));
						apdat_.DrawPayload(g, null, x1-2,
							y+2,
							x5+2
							,airplane.GetWeightParts(),
							airplane.GetWeightArms()
							,airplane.GetSpeck(8),
							arms
							,arms
							,true,
							1,
							true);
						g.PopMatrix();
					}else if(tab == 1)
					{
						// Tab 1: the plane view spans almost the whole width, and its height q
						// leaves 51 pixels above the footer for the resistance boxes.
						x3 = xy[7]-8-x2;
						q = xy[8]-8 - sizeFragment - 51;
						// The extra arguments place the view's floor 10 pixels above its bottom
						// and give the inner width used on tab 0.
						DrawAirplaneView(g, x2, sizeFragment, x3, q,
							 			 sizeFragment+q-10,
							 			 airplane, true, xy[7]-120 - x2, 100);
						x1 = xy[9]+6;

						y = sizeFragment + q + 7;

						//積載パーツ
						int slots = airplane.GetSpeck(10);
						// Cargo slots are 17 pixels tall and overlaid on the view in two columns
						// of three rows.
						int slotH = 17;
						// Three passes are made: all backgrounds, then all divider lines, then
						// icons and names, so no background covers a neighbour's line or text.
						for(int i = 0;i < slots;i++)
						{
							// i/3 picks the column and i%3 the row; slot 4 lands in column 1, row
							// 1, 17 pixels below the top slot.
							int[] xWide = apdat_.GetEvenlyDivisionArea(x2+1,x2+x3-1,0,i/3,2);

							int slotY = sizeFragment+1 + i%3 * slotH;

							g.SetColor(0, 120, 100, 128);
							g.FillRect(xWide[0], slotY, xWide[1]-xWide[0], slotH);
						}

						for(int i = 0;i < slots;i++)
						{
							int[] xWide = apdat_.GetEvenlyDivisionArea(x2+1,x2+x3-1,0,i/3,2);
							int slotY = sizeFragment+1 + i%3 * slotH;

							float lw = 0.8f;
							g.SetColor(255,255,255,100);
							// Only the second column gets a vertical line on its left edge; every
							// slot gets a bottom line.
							if(i/3 == 1)
								g.FillRect(xWide[0], slotY, lw, slotH-lw);
							g.FillRect(xWide[0], slotY+slotH-lw, xWide[1]-xWide[0], lw);
						}

						for(int i = 0;i < slots;i++)
						{
							int[] xWide = apdat_.GetEvenlyDivisionArea(x2+1,x2+x3-1,0,i/3,2);
							int slotY = sizeFragment+1 + i%3 * slotH;

							//装備
							game.Parts parts = null;
							// Slots past the length of parts_[0] stay empty instead of indexing
							// outside the array.
							if(airplane != null && i < airplane.parts_[0].Length)
								 parts = airplane.parts_[0][i];
							if(parts != null)
							{
								apdat_.DrawIcon(g, xWide[0]+1,slotY, parts, true, true,true,true);

								int textX = xWide[0]+18;
								int textY = slotY+3;
								g.PushFont(10);
								g.SetColor(240, 255, 250);
								g.DrawString(parts.GetName(),textX,textY);
								g.PopFont();
							}
						}

						// Below the view: the heading for elemental resistance, a colour legend, a
						// ruled line, then one box per shown defence spec.
						y = sizeFragment + q + 6;

						slotH = 15;
						g.PushFont(10);
						g.SetColor(60, 100, 200);
						g.DrawString(LT("属性耐性"),x1+5,y);

						g.SetColor(30, 30, 30);
						g.DrawString2(LT("<co=0,200,0>緑</co>:得意   <co=255,0,0>赤</co>:苦手"),xy[7]-15,y, 4);
						g.PopFont();
						y+=12;
						g.SetColor(main.AppData.COLOR_RULED_LINE);
						g.DrawLine(xy[9]+10,y, xy[7]-10, y, 1);
						y+=4;

						int y2 = y;
						// Each resistance box takes an equal share of the width with a 2-pixel
						// gap.
						for(int i = 0; i < data.AirplaneData.DEFSPECKSHOWS.Length;i++)
						{
							int specId = data.AirplaneData.DEFSPECKSHOWS[i];
							int[] xWide = apdat_.GetEvenlyDivisionArea(xy[9]+10,xy[7]-10,2,i,data.AirplaneData.DEFSPECKSHOWS.Length);

							//枠
							int bookX = xWide[0];
							int bookY = y2-2;
							int bookW = xWide[1]-xWide[0];
							int bookH = 32;
							// Despite its name, lineHeight is a y coordinate here: the divider 18
							// pixels below the box top, splitting the icon half from the value
							// half.
							int lineHeight = bookY+18;
							g.SetColor(main.AppData.COLOR_LINE);
							g.DrawRect2(bookX,bookY, bookW,bookH);
							g.SetColor(main.AppData.COLOR_RULED_LINE);
							g.FillRect(bookX,bookY, 1,bookH-1);
							g.FillRect(bookX,bookY, bookW-1,1);
							g.FillRect(bookX,lineHeight-1, bookW,1);
							//上半分の背景
							g.SetClip(bookX+1,bookY+1, bookW-2,lineHeight-bookY-2);
							// The upper half's background sprite is clipped to that half.
							apdat_.resCom_.DrawSeb(g, bookX+1,bookY+1, 93);
							g.ClearClip();
							g.SetColor(230, 230, 230);
							g.FillRect(bookX+1,lineHeight, bookW-2,bookY+bookH-lineHeight-1);

							//アイコン
							int specImgId = data.AirplaneData.SPECKICONS[specId];
							// A spec with icon id -1 has no icon.
							if(specImgId != -1)
							apdat_.resCom_.DrawSebAnchor(g, xWide[0]+(xWide[1]-xWide[0])/2,y2, 86, specImgId, 2);

							//数値
							int value = airplane.GetSpeck(specId) - 100;
							// The spec is stored relative to 100. 130 shows a green 30, 85 a red
							// 15, and exactly 100 a dark 0.
							g.SetColor(30, 30, 30);
							if(value > 0)
							{
								g.SetColor(0, 200, 0);
							}else if(value < 0)
							{
								g.SetColor(255, 0 ,0);
							}
							g.DrawString(java.lang.JMath.Abs(value),xWide[0]+(xWide[1]-xWide[0])/2,y2+slotH+2, 2);
						}

					}else if(tab == 2)
					{
						//特殊効果
						int c = 7;
						// Tab 2: the special effect table comes from the plane; c starts at 7 and
						// is passed through ClampMin with the table length.
						if(airplane != null)
						{
							t = airplane.GetSpecialEffectRenderTable();
							c = main.AppData.ClampMin(c, t.Length);
						}
						// The thin touch strip at the right edge acts as the list's scroll bar,
						// configured with c-1, a page of 7 and the value 0x130000.
						surface.GameView.AddTouch(g, 18, xy[7]-14,xy[6]+4, 3,xy[8]-xy[6]-7, 0x140000,bririlin.unity.surface.TouchOption.Create(new int[]{c-1,7,0x130000}));

						int height = 21;

						x1 = xy[9]+10;
						y = xy[6]+10;

						// An empty table shows a two-line hint centred in the content area.
						if(t.Length == 0)
						{
							int y6 = xy[6]+(xy[11]-28)/2;
							g.SetColor(60, 100, 200);
							g.DrawString(LT("パーツを装着すると、"),120,y6,2);
							g.DrawString(LT("効果が発生する事があります"),120,y6+16,2);
						}

						// Seven rows are shown from the offset in qlist1_[tab][1]; with offset 3
						// the rows are indices 3 to 9. Indices at or past c or the table length
						// are skipped.
						for(int i = 0; i < 7;i++)
						{
							int index = qlist1_[tab][1]+i;
							if(index >= c)continue;
							if(index >= t.Length)continue;

							data.SpecialEffectData specialEffect = null;
							int speID = -1;
							int par1 = 0;
							if(index < t.Length)
							{
								int[] d = t[index];
								speID = d[0];
								par1 = d[1];

								specialEffect = apdat_.specialEffectData_[speID];
							}

							int color = main.AppData.COLOR_FONT_BLACK;
							// qlist1_[tab][0] is the selected index; that row gets the selection
							// background from 40 pixels in.
							bool r = index==qlist1_[tab][0];
							if(r)
							{
								int xs1 = x1+40;
								int xs2 = xy[7]-20;
								g.SetColor(main.AppData.COLOR_SELECT_BG);
								g.FillRect(xs1-1,y-1, xs2-xs1 +2,14);

								color = main.AppData.COLOR_SELECT_TEXT;
							}

							// Each row has the effect icon on the left and its name 40 pixels
							// further right.
							apdat_.DrawSpecialEffectIcon(g, x1, y-1, speID, int.MaxValue, false);
							g.SetColor(color);
							g.DrawString((speID==-1)?string.Empty:apdat_.specialEffectData_[speID].name_, x1+40,y);

							//効果
							if(specialEffect!=null&&specialEffect.Check(2))
							{
								if(r)
								{
									g.SetColor(color);
								}else
								{
									g.SetColor(60, 100, 200);
								}
								g.DrawString(LT("効果"),xy[7]-50,y, 4);
								// Effects with flag 2 also show their value; digit style 36 is the
								// default, and 35 is used when the effect lacks flag 4 and the
								// value is not negative.
								int color2 = 36;

								if(!specialEffect.Check(4) && par1 >= 0)
								{
									color2 = 35;
								}
								string burled = string.Empty;
								// A negative value is shown as its magnitude with a prefix
								// character, and which prefix depends on the digit style chosen
								// above.
								if(par1 < 0)
								{
									par1 = -par1;
									if(color2 == 36)
									{
										burled = ";";
									}
									else
									{
										burled = "=";
									}
								}

								apdat_.DrawNumImage(g, color2, burled, java.lang.JMath.Abs(par1),string.Empty, xy[7]-20,y+1,0f,4);
							}
							y += height;
						}
					}
					}finally{
						drawAirplaneViewRenderPlane_ = true;
					}

					//フッター
					if(tab == 0)
					{
						g.SetColor(main.AppData.COLOR_RULED_LINE);
						g.DrawLine(xy[9]+2,xy[8]-24, xy[7]-3,xy[8]-24,1);

						this.DrawSpecialEffect(g, xy[9]+5, xy[8]-20, airplane, 3, 2);

						if(airplane != null)
						{
							int num = airplane.GetSpeck(10);
							// Part icons are right-aligned 17 pixels apart, or 14 pixels from 6
							// slots up; with 4 slots the first icon sits at xy[7]-72.
							int body = 17;
							if(num >= 6)
								body = 14;
							for(int i =0;i < num;i++)
							{
								int iconX = xy[7]-5-(num-1)*body-16+i*body;

								apdat_.DrawIcon(g, iconX, xy[8]-20-1,airplane.parts_[0][i], true,true,true,true);
							}
						}
					}

					y = GetBoxFooterY(xy[8]);
					g.SetColor(0, 0, 0);
					// The list focus flag is inverted so the footer commands are highlighted
					// exactly when the part list is not.
					check = !check;

					// Storage screens draw a checkbox command. The box is ticked when this page is
					// marked in selectList_; a page that is also in ary3_ gets an orange highlight
					// instead of green.
					if(type_ == TYPE_TRUNK_PUSH_SELECT
						 || type_ == TYPE_TRUNK_POP_SELECT)
					{
						string comand2 = string.Empty;
						if(type_ == TYPE_TRUNK_PUSH_SELECT)
						comand2 = LT("飛行機を預ける");
						if(type_ == TYPE_TRUNK_POP_SELECT)
						comand2 = LT("飛行機を取り出す");

						// The command is centred around x 120, its width being the text plus 14
						// pixels for the box.
						int xs3 = g.StringWidth(comand2)+14 ;
						int x07 = 120-xs3/2;

						bool hit = false;
						for(int i7 = 0;i7 < ary3_.Size();i7++)
						{
							if(page_ == (int)ary3_.ElementAt(i7))
							{
								hit = true;
							}
						}

						if(selectList_[page_] == true)
						{
							g.SetColor(60, 255, 200);
							if(hit)
							{
								g.SetColor(255, 150, 60);
							}
							g.FillRect(x07-10,y-1 , xs3+20, 14);
						}

						// The box is a 10-pixel black square with an 8-pixel light inner square;
						// the tick sprite goes on top.
						g.SetColor(0, 0, 0);
						g.FillRect(x07+1,y+1, 10,10);
						g.SetColor(245, 245, 245);
						g.FillRect(x07+2,y+2, 8,8);
						if(selectList_[page_] == true)
						{
							//チェックマーク
							apdat_.resCom_.DrawSeb(g, x07+2,y-1, 90);
						}

						g.SetColor(30, 30, 30);
						g.DrawString(comand2, x07+14,y);
						// The arrow sprite beside the command cycles through all its frames with
						// loopCounter_.
						apdat_.resCom_.DrawSeb(g, x07-8,y+6, 2, loopCounter_%apdat_.resCom_.seb[2].GetMaxFrame());

						surface.GameView.AddTouch(g, 2, x07,y, xs3,12, 0x160001);
					}
					else if(type_ == TYPE_PAINT_PLANE)
					{
						//コマンド描画
						if(airplane.GetData().colorPattern_ == 0)
							g.SetColor(128, 128, 128);
						// The paint command is greyed when the plane's data has colour pattern 0
						// or the plane is in state_ 1.
						if(airplane.state_ == 1)
							g.SetColor(128, 128, 128);
						int[] xy6 = DrawCommand(g, LT("カラーリングを選ぶ"),120, y,2,check,10,check);

						surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x160001);
					}
					else if(type_ == TYPE_BOARD_AIRPLANE)
					{
						// qlist2_ pairs a character index with a plane index; the loop finds a
						// character assigned to this plane by reference comparison, and when
						// several match, the last one wins.
						chara= null;
						for(int i = 0;i < qlist2_.Length;i++)
						{
							//この機体に乗っているキャラクター
							if(qlist2_[i][0] != -1 && qlist2_[i][1] != -1
								&& (object)airplane == apdat_.airplanes_.ElementAt(qlist2_[i][1]))
							{
								chara = apdat_.characters_[qlist2_[i][0]];
							}
						}

						//コマンド描画
						g.SetColor(0, 0, 0);
						// The label offers boarding when nobody else flies this plane (or only the
						// current character chara_ does), and offers a swap otherwise.
						int[] xy6 = DrawCommand(g, chara==this.chara_||chara==null ? LT("搭乗する"):LT("乗機を交換する"),120,y,2,check,10,check);

						surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x160001);
					}
					else if(type_ == TYPE_IMPROVE_PLANE_SELECT)
					{
						// Customise selection shows the cargo part icons 17 pixels apart from the
						// left edge of the footer.
						int num = airplane.GetSpeck(10);
						for(int i = 0;i < num;i++)
						{
							int iconX = xy[9]+i*17;

							apdat_.DrawIcon(g, iconX, y-2,airplane.parts_[0][i], true,true,true,true);
						}

						//コマンド描画
						if(airplane.state_ == 1)
							g.SetColor(128, 128, 128);
						int[] xy6 = DrawCommand(g, LT("次へ進む"),170,y,2,check,10,check);

						surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x160001);
					}
					else if(type_ == TYPE_COMPOSE_PLANE_SELECT)
					{
						//経験値バー
						apdat_.DrawExp(g, xy[9], y+1);

						int gaugeX = xy[9]+18;
						int xx = 95;
						// The experience gauge runs from 18 pixels in up to x 95.
						apdat_.DrawExpGauge(g, gaugeX,y, xx-gaugeX, airplane.exp_, airplane.GetNextExp(), 0);

						// The numeric experience text is left out when GetNextExp returns -1.
						if(airplane.GetNextExp() != -1)
						{
							g.PushFont(10);
							g.SetColor(30, 30, 30);
							g.DrawString(string.Empty+(airplane.exp_)+"/"+(airplane.GetNextExp()),xx+2,y+1);
							g.PopFont();
						}

						//コマンド描画
						g.SetColor(0, 0, 0);
						int[] xy6 = DrawCommand(g, LT("次へ進む"),180,y,2,check,10,check);

						surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x160001);
					}
					else if(type_ == TYPE_BUY_PLANE_SELECT)
					{
						//購入費
						g.SetColor(60, 100, 200);
						g.DrawString(LT("購入費"),xy[9]+15,y);
						long value = airplane.GetPrice();
						g.SetColor(30, 30, 30);
						// The price turns red when the player cannot afford it; the buy command is
						// drawn regardless.
						if(!apdat_.CheckMoney(value))
							g.SetColor(255, 0, 0);
						g.DrawString(YEN(value), 145,y, 4);

						//コマンド描画
						g.SetColor(0, 0, 0);
						int[] xy6 = DrawCommand(g, LT("購入する"),190,y,2,check,5,check);

						surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x160001);
					}
					else if(type_ == TYPE_SALE_PLANE_SELECT||type_ == TYPE_SALE_PLANE_SELECT2)
					{
						// With storage enabled the sale row moves down 1 pixel, and the storage
						// row follows window_add-1 = 21 pixels lower.
						if(trunkEnabled)y+=1;

						//買取額
						apdat_.DrawResident(g, xy[9]+3,y+13, 1,1, apdat_.characters_[12]);
						g.SetColor(60, 100, 200);
						g.DrawString(LT("買取額"),xy[9]+15,y);
						g.SetColor(30, 30, 30);
						// The purchase price comes from GetPurchasePrice, next to resident figure
						// 12.
						g.DrawString(YEN(airplane.GetPurchasePrice()),145,y, 4);

						//コマンド描画
						int[] xy6 = DrawCommand(g, LT("売却する"),190,y,2,check && select2_ == 0,5,check && select2_ == 0, bririlin.unity.ui.Graphics.GetColorOfRGB(255,0,0));

						// Sell and store report 0x0C0000 and 0x0C0001 and are highlighted by
						// select2_ 0 and 1.
						surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x0C0000, bririlin.unity.surface.TouchOption.Create().ExtendValues(0x00160001));

						if(trunkEnabled)
						{
							y+=window_add-1;

							//預かり所へ預ける
							apdat_.DrawResident(g, xy[9]+3,y+13, 1,1, apdat_.characters_[34]);
							g.SetColor(60, 100, 200);
							g.DrawString(LT("預かり所"),xy[9]+15,y);
							g.SetColor(30, 30, 30);
							// Stored count and storage maximum are passed as one tab-joined
							// argument for the <0> and <1> placeholders.
							g.DrawString(LT("<0>/<1>機", apdat_.trunkAirplanes_.Size()+"\t"+apdat_.GetTrunkMax()), 145,y, 4);

							g.SetColor(30, 30, 30);

							//コマンド描画
							xy6 = DrawCommand(g,LT("預ける"),190,y,2, check && select2_ == 1, 5, check && select2_ == 1);

							surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x0C0001, bririlin.unity.surface.TouchOption.Create().ExtendValues(0x00160001));
						}
					}
					else if(type_ == TYPE_ARENA_AIRPLANE_INFO)
					{
						//コマンド描画
						g.SetColor(0, 0, 0);
						int[] xy6 = DrawCommand(g, LT("パイロットを見る"),120,y,2,true,10,true);

						// The arena command reports 0x170000 to switch to the pilot view.
						surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x170000);
					}
					else if(tab == 0 || tab == 1)
					{
						//修理/強化/カスタム
						if(airplane.state_ == 0)
						{
							// For planes in state_ 0: tab 0 offers repair and upgrade, tab 1 the
							// payload bar and the customise command.
							if(tab == 0)
							{
								// mode_ 1 replaces the two buttons with a hint about lowering the
								// number of uses to save weight.
								if(mode_ == 1)
								{
									g.SetColor(60, 100, 200);
									g.DrawString(LT("使用回数を下げて重量を減らせます"),120,y,2);
								}else
								{
									//機体修理
									for(int i = 0;i < 2;i++)
									{
										// The two buttons split the footer width equally; xy5[2]
										// is taken as each half's centre.
										int[] xy5 = apdat_.GetEvenlyDivisionArea(xy[9], xy[7], 0, i,2);
										string repair = string.Empty;
										// With a repair cost the label switches to the text that
										// follows the cost.
										if(i == 0)
										{
											repair = LT("機体修理");
											if(airplane.GetRepairCost() > 0)
											{
												repair = LT("で機体修理");
											}
										}
										else
										{
											repair = LT("強化する");
										}

										int repairW = g.StringWidth(repair);
										// The button width adds room for the coin icon (14) and 8
										// pixels per cost digit plus 2; a cost of 1500 has 4
										// digits and adds 48.
										if(i == 0 && airplane.GetRepairCost() > 0)
										{
											repairW += 14+ main.Util.GetNumFigures(airplane.GetRepairCost())*8+2;
										}
										int xx = xy5[2]-repairW/2;

										// The command is drawn with an empty label; the text and
										// the cost are drawn on top of it afterwards.
										int[] xy6 = DrawCommand(g, string.Empty, xx-5,y,repairW+10,2,check && select2_ == i,check && select2_ == i);

										g.SetColor(0, 0, 0);
										if(check && select2_ == i)
											g.SetColor(main.AppData.COLOR_COMMAND_TEXT);

										if(i == 0)
										{
											int cost = airplane.GetRepairCost();
											// A cost of zero or less greys the repair label and
											// leaves out the coin and the digits.
											if(cost <= 0)
											{
												g.SetColor(128, 128, 128);
											}else{
												//修理費
												apdat_.resCom_.DrawSeb(g, xx, y, 106);
												xx += 14;
												// The digits use a different number style when the
												// cost exceeds save_.ints[15].
												apdat_.DrawNumImage(g, (cost>(int)apdat_.save_.ints[15])?41:38, cost, xx,y,0,0);
												xx += main.Util.GetNumFigures(cost)*8+2;
											}
										}
										// xx has moved past the coin and the digits by now, so the
										// label follows the cost.
										g.DrawString(repair, xx, y);

										surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x0C0000|i, bririlin.unity.surface.TouchOption.Create().ExtendValues(0x00160001));
									}
								}
							}else
							{
								//積載量
								int x12 = xy[7]-80;
								apdat_.DrawPayload(g, data.AirplaneData.SPECKNAMES[8], xy[9],y,x12-5,
										airplane.GetWeightParts(), airplane.GetWeightArms(), airplane.GetSpeck(8),null,null,true,
										1,false);
								// The customise command is greyed unless apdat_.Check(1024)
								// passes; its touch area is registered either way.
								if(!apdat_.Check(1024))
									g.SetColor(128, 128, 128);
								int[] xy6 = DrawCommand(g, LT("機体のｶｽﾀﾑ"),x12+(xy[7]-x12)/2,y,2,check,5,check);

								surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x160001);
							}

						}
						else if(type_ == TYPE_LOST_PLANE)
						{
							//行方不明
							for(int i = 0;i < 2;i++)
							{
								// A plane not in state_ 0 on the lost plane screen offers recovery
								// for money or for medals, selected through select2_.
								string repair = i == 0 ? LT("<pic=gold>お金で回収") : LT("<pic=medal>メダルで回収");
								int[] xy5 = apdat_.GetEvenlyDivisionArea(xy[9], xy[7], 10, i,2);

								g.SetColor(0, 0, 0);
								int[] xy6 = DrawCommand(g, repair, xy5[2],y,2,select2_ == i,5,select2_ == i);

								surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x0C0000|i, bririlin.unity.surface.TouchOption.Create().ExtendValues(0x00160001));
							}
						}
						else
						{
							//回収可能です
							g.SetColor(0, 0, 0);
							// Any other plane not in state_ 0 gets a single recover command.
							int[] xy6 = DrawCommand(g, LT("機体を回収する"),120,y,2,true,10,true);
							surface.GameView.AddTouch(g, 2, xy6[0], xy6[1], xy6[2], xy6[3], 0x160001);
						}
					}
					else if(tab == 2 && airplane != null && t != null && qlist1_[tab][0] < t.Length)
					{
						//特殊効果の説明
						int[] d = t[qlist1_[tab][0]];
						// Tab 2 footer: the selected effect's explanation, with its value
						// substituted through StringUtil.Replace. It is drawn only when the
						// selected index is inside the table.
						g.SetColor(30, 30, 30);
						g.DrawString2(bririlin.unity.util.StringUtil.Replace(apdat_.specialEffectData_[d[0]].explain_, d[1].ToString()), 120,y,2);
					}
				}
			}
			else	//その他のフォームのサブウィンドウは別のメソッドに移譲しました
			{
				// Every subform type not handled above is drawn by _draw2a.
				_draw2a(g);
			}
		}
	}
}
