/*
 * Draws one frame of a sub-form window whose content depends on type_: equipping a skill, picking
 * a skill to learn, the animated learning attempt, a job change, using a skill, choosing arms, and
 * choosing a fighter to retreat, use a skill or show status; any other type_ goes to _draw3b. Each
 * branch calls DrawWindow and places everything relative to the returned pos array. It then draws
 * rows from list1_, qlist1_ or fighters_ and registers a touch area for each row. The drawing
 * reads form state shared with the rest of the class (select_, page_, mode_, frame_, scrollValue_,
 * value1_, value3_). It also writes some of it: value2_, switch1_ and each drawn skill's read_
 * flag.
 */
using data;
using game;
using bririlin.unity.graph;
using bririlin.unity.ui;
using main;
using surface;
using java.lang;
using Runnable = java.lang.JRunnable;
using Enchant = game.Fighter.Enchant;

namespace form
{
	public partial class SubForm : MyFormBase, Runnable
	{
		#region DRAW

		/// <summary>
		/// Draws and registers this frame's touch areas together, so a row can only be touched if
		/// it was drawn on this pass. Types not handled in this chain fall through to _draw3b at
		/// the end.
		/// </summary>
		private void _draw3a(Graphics g)
		{
			// list1_ holds skill indices into apdat_.skillData_. An entry of -1 stands for the row
			// that removes the equipped skill.
			if (type_ == TYPE_EQUIP_SKILL)
			{
				//=============================スキルの装備=============================

				int[] pos = DrawWindow(g, 218, 209, LT("スキルの装備"), 8, 24, 21, 4);
				// In all branches x starts 10 px inside pos[9]. Rows start below pos[6],
				// right-aligned columns end at pos[7] - 10, and the footer sits relative to
				// pos[8].
				int x = pos[9] + 10;
				int y = GetBoxHeaderY(pos[6]);
				apdat_.DrawHuman(g, pos[9] + 8, y + 13, 1, 0, chara_, 0, 0, -1);
				g.SetColor(60, 100, 200);
				g.DrawText(chara_.name_, pos[9] + 20, y, 72, 0);

				// The visible row count passed here (6) must match the loop bound below, or the
				// scroll bar and the drawn rows disagree.
				DrawScroll(g, pos, list1_.Length, 6, 0, 131072);
				y = pos[6] + 10;
				y = pos[6] + 10;
				// Only rows scrollValue_ to scrollValue_ + 5 are drawn. The break stops early when
				// the list is shorter than the window.
				for (int i = scrollValue_; i < scrollValue_ + 6; i++)
				{
					if (i >= list1_.Length)
					{
						break;
					}
					SkillData skill = null;
					// A -1 entry leaves skill null, so the row draws the remove label instead of
					// an icon, name and level.
					if (list1_[i] != -1)
					{
						skill = apdat_.skillData_[list1_[i]];
					}
					// The row holding skill_ gets a green band first. The selection band drawn
					// next is 1 px shorter at the top, so a selected equipped row shows both.
					if (skill_ != null && skill_ == skill)
					{
						g.SetColor(100, 255, 200);
						g.FillRect(x - 1, y - 2, pos[7] - 10 - x + 3, 16);
					}

					//選択タッチ
					if (select_ == i)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(x - 1, y - 1, pos[7] - 10 - x + 2, 14);
					}
					// The touch id combines 131072 with the absolute list index i, not the visible
					// offset. A touch therefore names the list entry directly even after
					// scrolling.
					GameView.AddTouch(g, 13, x - 1, y - 1, pos[7] - 10 - x + 2, 14, 131072 | i);

					int color = (select_ == i) ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);

					g.SetColor(color);
					if (skill == null)
					{
						g.DrawString(LT("[スキルを外す]"), 120, y, 2);
					}
					else
					{
						apdat_.resCom_.DrawSeb(g, x, y - 1, 70, skill.icon_);
						g.DrawString(skill.name_, x + 20, y);
						// Levels are looked up by skill.id_ in the character's per-skill array,
						// not by the list position.
						int level = chara_.skillLevel_[skill.id_];
						apdat_.resCom_.DrawSeb(g, x + 105, y + 3, 10, 0);
						apdat_.DrawSkillLevel(g, x + 105 + 21, y, skill, level, 2);
						// The fuel column appears only when the first fuel entry is positive, and
						// the count column only when the first countsMax_ entry is positive. Both
						// are right-aligned at pos[7] - 10.
						if (skill.fuels_[0] > 0)
						{
							if (select_ != i)
							{
								g.SetColor(60, 100, 200);
							}
							g.DrawString(AirplaneData.SPECKNAMES[1], pos[7] - 10 - 18, y, 4);
							apdat_.DrawNumImage(g, 34, skill.GetFuel(level), pos[7] - 10, y + 1, 0, 4);
						}
						if (skill.countsMax_[0] > 0)
						{
							g.DrawString(LT("<0>回", skill.GetCountMax(level)), pos[7] - 10, y, 4);
						}
					}
					if (select_ == i)
					{
						apdat_.resCom_.seb[2].Draw(g, x - 10, y + 6, apdat_.resCom_.img, -1);
					}
					y += 20;
				}
				// With an empty list no row touches exist. Instead one touch with id 2 and a key
				// option is registered so the window still reacts to input.
				if (list1_.Length == 0)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("装備可能なスキルがありません"), 120, y, 2);
					GameView.AddTouch(2, 0, bririlin.unity.surface.TouchOption.Create().Keys(4194304));
				}

				y = pos[8] - 22;
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine(pos[9] + 2, y, pos[7] - 2, y, 1);
				y += 4;

				//スキル説明
				if (select_ < list1_.Length)
				{
					// The guard above covers an empty list. A -1 entry here means the remove row
					// is selected, so no description is drawn.
					if (list1_[select_] != -1)
					{
						int s = list1_[select_];
						// The description is for the current level plus one, passed through
						// ClampMax with skillLevelMax_ so a maxed skill never asks for a level
						// beyond its maximum.
						int level = AppData.ClampMax(chara_.skillLevel_[s] + 1, chara_.skillLevelMax_[s]);
						g.SetColor(30, 30, 30);
						g.DrawString2(apdat_.skillData_[s].GetExplain(level, null), 120, y, 2);
					}
				}
				y = GetBoxFooterY(pos[8]);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("タッチで装備します"), 120, y, 2);
			}
			else if (type_ == TYPE_ACQUIRE_SKILL)
			{
				//=============================スキル習得=============================

				int[] pos = DrawWindow(g, 222, 196, LT("習得するスキルを選びます"), 8, 24, 21, 4);
				int x = pos[9] + 10;
				int y = GetBoxHeaderY(pos[6]);

				// qlist1_ holds one skill-index array per tab, and page_ picks which tab's list is
				// shown and scrolled.
				int[] list1 = qlist1_[page_];

				// Tabs are 60 px wide but step by 59 px, so neighbours share a 1 px border: tab 0
				// starts at pos[9], tab 1 at pos[9] + 59.
				int textw = 60;

				//ページ単位
				int y2 = textw - 1;
				for (int i = 0; i < qlist1_.Length; i++)
				{
					int x2 = pos[9] + i * y2;
					int oy2 = y - 2;
					int w2 = textw;
					int h2 = 19;
					string name = string.Empty;
					// Only tabs 0 and 1 get a label; any further tab would draw with an empty
					// name.
					if (i == 0)
					{
						name = LT("ｱﾋﾞﾘﾃｨ");
					}
					else if (i == 1)
					{
						name = LT("ﾉｰﾏﾙｽｷﾙ");
					}

					g.SetColor(141, 142, 77);
					g.FillRect(x2, oy2, w2, h2);
					// The active tab gets a gradient fill. Inactive tabs get three nested dark
					// fills, each inset by about 1 px.
					if (i == page_)
					{
						AppData.FillGradientRect(g, x2 + 1, oy2 + 1, w2 - 2, h2 - 2, 251, 213, 104, 248, 246, 223, 0);
					}
					else
					{
						g.SetColor(33, 38, 37);
						g.FillRect(x2 + 1, oy2 + 1, w2 - 2, h2 - 2);
						g.SetColor(73, 69, 61);
						g.FillRect(x2 + 2, oy2 + 2, w2 - 3, h2 - 3);
						g.SetColor(48, 54, 54);
						g.FillRect(x2 + 3, oy2 + 3, w2 - 5, h2 - 4);
					}
					// Tab touches use a different id base (917504) from the row touches, so the
					// two can be told apart by the id alone.
					GameView.AddTouch(g, 32, x2, oy2, w2, h2, 917504 | i, bririlin.unity.surface.TouchOption.Create(4));
					if (i == page_)
					{
						g.SetColor(0, 0, 0);
					}
					else
					{
						g.SetColor(150, 150, 150);
					}
					g.DrawString(name, x2 + w2 / 2, oy2 + h2 / 2 + 1, 34);

					//N表示
					bool newm = false;
					// A tab gets the new marker if any skill in its whole list has new_ set,
					// including rows not scrolled into view.
					for (int j = 0; j < qlist1_[i].Length; j++)
					{
						if (apdat_.skillData_[qlist1_[i][j]].new_)
						{
							newm = true;
						}
					}
					if (newm)
					{
						apdat_.DrawNew(g, x2 + 2, y - 3, 0, 0.67f);
					}
				}
				// selx is the left edge of the active tab, using the same 59 px step as the tabs.
				int selx = pos[9] + page_ * y2;

				if (apdat_.IsTopForm(this))
				{
					// draw_ % 20 / 5 steps 0, 1, 2, 3 every 5 frames, so the two arrows move apart
					// by up to 3 px each and then snap back. Draw_ 7 gives 1: left arrow at selx +
					// 6, right at selx + textw - 8.
					apdat_.resCom_.seb[44].DrawFrame(g, selx + 4 - (draw_ % 20 / 5) + 3, y + 7, apdat_.resCom_.img, 0, -1);
					apdat_.resCom_.seb[44].DrawFrame(g, selx + textw - 4 + (draw_ % 20 / 5) - 3, y + 7, apdat_.resCom_.img, 1, -1);
				}

				// Jp() picks between two layouts of the success-rate header. The non-Jp layout
				// wraps the label in a 50 px text box further left.
				if (Jp())
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LF(",+30"), LT("成功率"), pos[7] - 50 + 5, y, 4);
					// The medal icon next to the success-rate label only appears while the revised
					// skill point ratio is below the 100 threshold.
					if (apdat_.GetReviseSkillPointRatio() < 100)
					{
						apdat_.resCom_.DrawSebAnchor(g, pos[7] - 25, y - 1, 106, 0, 2);
						apdat_.resCom_.DrawSebAnchor(g, pos[7] - 25, y + 8, 54, 3, 2);
					}
				}
				else
				{
					g.SetColor(60, 100, 200);
					g.DrawText(LT("成功率"), pos[7] - 87 + 5, y + 12, 50, 66);
					if (apdat_.GetReviseSkillPointRatio() < 100)
					{
						apdat_.resCom_.DrawSebAnchor(g, pos[7] - 14, y - 1, 106, 0, 2);
						apdat_.resCom_.DrawSebAnchor(g, pos[7] - 14, y + 8, 54, 3, 2);
					}
				}

				// This list shows 5 rows, one fewer than the equip list, and the loop bound below
				// matches it.
				DrawScroll(g, pos, list1.Length, 5, 0, 131072);
				y = pos[6] + 12;

				//項目
				for (int i = scrollValue_; i < scrollValue_ + 5; i++)
				{
					if (i >= list1.Length)
					{
						break;
					}
					SkillData skill = apdat_.skillData_[list1[i]];

					//選択タッチ
					if (select_ == i)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(x - 1, y - 1, pos[7] - 7 - x + 2, 14);
					}
					GameView.AddTouch(g, 13, x - 1, y - 1, pos[7] - 10 - x + 2, 14, 131072 | i);

					int color = (select_ == i) ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);

					// Row colour is chosen once and reused for the name, the first-level label and
					// the rate text.
					if (skill != null)
					{
						g.SetColor(color);
						apdat_.resCom_.DrawSeb(g, x - 1, y - 1, 70, skill.icon_);
						g.DrawString(skill.name_, x + 17, y);
						int lv = chara_.skillLevel_[skill.id_];

						//レベル
						int gx = pos[7] - 76 + (Jp() ? 0 : 10);
						// Level column: level 0 shows a text label, a level below the maximum
						// shows the level number, and a maxed skill shows a sprite instead.
						if (lv == 0)
						{
							g.SetColor(color);
							g.DrawString(LT("初"), gx - 13, y, 4);
						}
						else if (lv < chara_.skillLevelMax_[skill.id_])
						{
							apdat_.resCom_.DrawSeb(g, gx - 30, y + 3, 10, 0);
							apdat_.DrawSkillLevel(g, gx - 16, y, skill, chara_.skillLevel_[skill.id_], 17);
						}
						else
						{
							apdat_.resCom_.DrawSebAnchor(g, gx - 6, y + 2, 12, 0, 4);
						}

						//コスト
						if (chara_.skillLevel_[skill.id_] < chara_.skillLevelMax_[skill.id_])
						{
							// The rate is queried with 0 as the second argument, so the list shows
							// the base rate before any extra input chosen in the attempt screen.
							int[] ratio = chara_.GetAcquireSkillRatio(skill.id_, 0);
							g.SetColor(color);
							// A rate of 0 or less is red, a rate at or above the 100
							// value is blue unless the row is selected.
							if (ratio[0] <= 0)
							{
								g.SetColor(255, 30, 30);
							}
							if (ratio[0] >= 100 && select_ != i)
							{
								g.SetColor(30, 30, 255);
							}
							g.DrawString(ratio[0] + "%", pos[7] - 50 + (Jp() ? 0 : 5), y, 4);
							int mx = pos[7] - 7;
							apdat_.resCom_.DrawSebAnchor(g, mx - 20, y + 1, 106, 0, 4);
							// The cost is for the next level. Its number sprite is 38 when it is
							// within apdat_.save_.ints[15] and 41 otherwise.
							int cost = skill.GetAcquirePoint(chara_.skillLevel_[skill.id_] + 1);
							apdat_.DrawNumImage(g, cost <= apdat_.save_.ints[15] ? 38 : 41, cost, mx, y, 0, 4);
						}
					}
					// Setting read_ here means a skill counts as seen only once its row has
					// actually been drawn, so scrolled-off new skills keep their state.
					if (skill.new_)
					{
						apdat_.DrawNew(g, x - 6, y - 2, 0, 0.67f);
						skill.read_ = true;
					}
					if (select_ == i)
					{
						apdat_.resCom_.seb[2].Draw(g, x - 10, y + 6, apdat_.resCom_.img, -1);
					}
					y += 20;
				}

				//スキル説明
				SkillData s = null;
				// The description and footer follow list1[select_], the selected entry of the
				// current tab, whether or not it is scrolled into view.
				if (list1[select_] != -1)
				{
					s = apdat_.skillData_[list1[select_]];
				}
				y = pos[8] - 22;
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine(pos[9] + 2, y, pos[7] - 2, y, 1);
				y += 4;

				//スキル説明
				if (s != null)
				{
					int level = AppData.ClampMax(chara_.skillLevel_[s.id_] + 1, chara_.skillLevelMax_[s.id_]);
					g.SetColor(30, 30, 30);
					g.DrawString2(s.GetExplain(level, null), 120, y, 2);
				}

				y = GetBoxFooterY(pos[8]);
				// The footer offers learning only while the selected skill is below its maximum
				// level. Otherwise it shows the level-cap message.
				if (s != null && chara_.skillLevel_[s.id_] < chara_.skillLevelMax_[s.id_])
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("タッチで習得します"), 120, y, 2);
				}
				else
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("レベルが上限に達しています"), 120, y, 2);
				}
			}
			else if (type_ == TYPE_ACQUIRE_SKILL_TRY)
			{
				//=============================スキル習得確認=============================

				int[] pos = DrawWindow(g, 190, 186, chara_.name_, 8, 24, 21, 4);
				int x = pos[9] + 10;
				int y = GetBoxHeaderY(pos[6]);

				// The header centres icon (iw 17), name, level part and lvtext as one block on x
				// 120. The level part is added only for a skill already learned and sizes 8 px per
				// digit of the next level. From level 9 the next level 10 gives 16 + 2 * 8 + 2 =
				// 34 px.
				string name = skill_.name_;
				string lvtext = string.Empty;
				int lw = g.StringWidth(name);
				int tw = g.StringWidth(lvtext);
				int lv = 0;
				int iw = 17;
				if (chara_.skillLevel_[skill_.id_] > 0)
				{
					lv += 16 + Util.GetNumFigures(chara_.skillLevel_[skill_.id_] + 1) * 8 + 2;
				}
				int ox = 120 - (lw + tw + lv + iw) / 2;
				apdat_.DrawIcon(g, ox, y - 1, skill_, 0, true);
				ox += iw;
				g.SetColor(60, 100, 200);
				g.DrawString(name, ox, y);
				ox += lw;
				if (lv > 0)
				{
					apdat_.resCom_.DrawSeb(g, ox + 2, y + 4, 10, 0);
					apdat_.DrawSkillLevel(g, ox + 2 + 1 + 13, y, skill_, chara_.skillLevel_[skill_.id_] + 1, 17);
					ox += lv;
				}
				g.DrawString(lvtext, ox, y);
				y = pos[6] + 5;
				int ax = pos[9] + 8;
				int ay = pos[6] + 8;
				int am = pos[7] - 8 - ax;
				int ah = 60;
				// The hanger area is 60 px tall. (ddx, ddy) is its bottom centre, 5 px above the
				// lower edge, and the figure and speech balloons are anchored there.
				DrawHanger(g, ax, ay, am, ah, ay + ah - 5, 1, true);
				int ddx = ax + am / 2;
				int ddy = ay + ah - 5;

				// mode_ 0 is the setup step. It shows the figure idling, the rate for the current
				// value3_ input, the value with its two step buttons, and the command that starts
				// the attempt.
				if (mode_ == 0)
				{
					apdat_.DrawHuman(g, ddx, ddy, 25, apdat_.GetBodyFrame(25, frame_), chara_, 0, 0, -1);
					if (Jp())
					{
						apdat_.DrawFukidashiWindow(g, ddx, ddy - 35, 75);
						int fy = ddy - 35 - 15;
						// Unlike the list view, the rate here is queried with value3_, so it
						// changes as the input value is stepped.
						int[] ratio = chara_.GetAcquireSkillRatio(skill_.id_, value3_);
						g.SetColor(60, 100, 200);
						g.DrawString(LT("成功率"), 125, fy, 4);
						g.SetColor(30, 30, 30);
						if (ratio[0] <= 0)
						{
							g.SetColor(255, 0, 0);
						}
						else if (ratio[0] >= 100)
						{
							g.SetColor(0, 0, 255);
						}
						g.DrawString(ratio[0] + "%", 155, fy, 4);
					}
					else
					{
						apdat_.DrawFukidashiWindow(g, ddx, ddy - 35, 90);
						int fy = ddy - 35 - 15;
						int[] ratio = chara_.GetAcquireSkillRatio(skill_.id_, value3_);
						g.SetColor(60, 100, 200);
						g.DrawString(LF("10,-3,+1"), LT("成功率"), 125, fy, 4);
						g.SetColor(30, 30, 30);
						if (ratio[0] <= 0)
						{
							g.SetColor(255, 0, 0);
						}
						else if (ratio[0] >= 100)
						{
							g.SetColor(0, 0, 255);
						}
						g.DrawString(LF("10,+5,+1"), ratio[0] + "%", 155, fy, 4);
					}

					y = pos[8] - 18 - 22;
					g.SetColor(247, 221, 177);
					g.DrawRect2(90, y - 6, 60, 23);
					apdat_.resCom_.DrawSeb(g, 94, y - 4, 145, 0);
					DrawInputValue(g, 145, y, value3_, inputMode_, true, 3);
					int btnx = 77;
					int btnx2 = 160;
					// Two touches with id 26 sit left and right of the input value. Each has a
					// wider margin on one side, which enlarges its hit area beyond the drawn
					// sprite.
					GameView.AddTouch(g, 26, btnx, y + 5, apdat_.resCom_.seb[0], 3, 16, bririlin.unity.surface.TouchOption.Create().Margin(30, 15, 25, 25));
					GameView.AddTouch(g, 26, btnx2, y + 5, apdat_.resCom_.seb[0], 1, 18, bririlin.unity.surface.TouchOption.Create().Margin(15, 30, 25, 25));
					y += 20;
					g.SetColor(60, 100, 200);
					g.DrawString(LT("メダルで成功率アップ!!"), 120, y, 2);

					y = GetBoxFooterY(pos[8]);
					g.SetColor(30, 30, 30);
					// DrawCommand returns the command's rectangle, which becomes the touch area
					// with id 2.
					int[] rec = DrawCommand(g, LT("習得に挑戦する"), 120, y, 2, true, 10, true);
					GameView.AddTouch(g, 2, rec[0], rec[1], rec[2], rec[3]);
				}
				else
				{
					// mode_ other than 0 plays the attempt. frame_ drives the body pose, and
					// value1_ picks the result: 0 means failure, 1 means success.
					int bodyid = 12;
					int bodyframe = 0;
					// Before 0 the body stays still, up to 100 it animates, until 120
					// it pauses, and from 120 it plays the fail (value1_ 0) or success pose.
					if (frame_ < 0)
					{
						bodyframe = 0;
					}
					else if (frame_ < 100)
					{
						int fr = frame_;
						bodyframe = apdat_.GetBodyFrame(bodyid, fr);
					}
					else if (frame_ < 120)
					{
						bodyframe = 0;
					}
					else
					{
						int fr = frame_ - 120;
						if (value1_ == 0)
						{
							bodyid = 15;
							bodyframe = apdat_.GetBodyFrame(bodyid, fr);
						}
						else
						{
							bodyid = 26;
							bodyframe = apdat_.GetBodyFrame(bodyid, fr);
						}
					}

					apdat_.DrawHuman(g, ddx, ddy, bodyid, bodyframe, chara_, 0, 0, -1);
					// Two speech balloons play in sequence, one for frames 10 to 39 and another
					// for frames 60 to 89, during the 100-frame thinking animation.
					if (10 <= frame_ && frame_ < 40)
					{
						apdat_.DrawFukidashi(g, ddx, ddy - 35, AppData.FUKIDASHI_HUMUHUMU, frame_);
					}
					if (60 <= frame_ && frame_ < 90)
					{
						apdat_.DrawFukidashi(g, ddx, ddy - 35, AppData.FUKIDASHI_DOT3, frame_);
					}
					// On success an effect plays from frame 120, advancing one sprite frame every
					// 2 ticks. Twelve ticks later the skill icon rises above the figure for 18
					// ticks.
					if (frame_ >= 120 && value1_ == 1)
					{
						int fr = frame_ - 120;
						if (0 <= fr && fr / 2 < apdat_.resEffect_.seb[131].GetMaxFrame())
						{
							apdat_.resEffect_.DrawSeb(g, ddx, ddy - 22, 131, fr / 2);
						}
						fr -= 12;
						if (0 <= fr && fr < 18)
						{
							apdat_.DrawIcon(g, ddx - 7, ddy - 32 - Graph.Easing(0, 20, 8, fr, 80), skill_, 0, true);
						}
					}
					// Before frame 120 a progress gauge shows the attempt. From 120 the result
					// text is revealed.
					y = pos[8] - 18 - 18;
					if (frame_ < 120)
					{
						g.SetColor(30, 30, 30);
						g.DrawString(LT("習得中…"), 120, y, 2);
						y += 18;
						int gx = 120;
						int width = 0;
						// A negative frame_ keeps the gauge empty. Frame 40 gives a width of 500
						// of 1000.
						if (0 <= frame_)
						{
							// The gauge width is in thousandths of full length, reaching 1000 when
							// frame_ equals 80.
							width = frame_ * 1000 / 80;
						}
						apdat_.resCom_.DrawSeb(g, gx - 40, y, 55, 0);
						apdat_.DrawSeb(g, gx - 40, y, apdat_.resCom_.seb[55], apdat_.resCom_.img, 1, width, 1000);
					}
					else
					{
						// The result text is revealed by a clip that grows 2 px per frame up to 28
						// px. Ten frames after 120 it is 20 px tall, and from 14 frames after it
						// shows both lines.
						y -= 8;
						int alpha = frame_ - 120;
						int height = AppData.Clamp(alpha * 2, 0, 28);
						g.ClipRect(0, y, view_.GetGameWidth(), height, true);
						if (value1_ == 0)
						{
							string txt = string.Empty;
							// The wording chooses learning versus strengthening from the skill's
							// level as it reads at draw time.
							if (chara_.skillLevel_[skill_.id_] == 0)
							{
								txt = LT("『<co=60,100,200><0></co>』の\n習得に失敗しました…");
							}
							else
							{
								txt = LT("『<co=60,100,200><0></co>』の\n強化に失敗しました…");
							}
							TextLayout.Draw(
								g, LT(txt, skill_.name_), pos[9], y, pos[10], 28, Graphics.GetColorOfRGB(255, 55, 55), 4, 34);
						}
						else if (value1_ == 1)
						{
							string txt = string.Empty;
							if (chara_.skillLevel_[skill_.id_] == 0)
							{
								txt = LT("『<co=60,100,200><0></co>』を\n習得しました!!");
							}
							else
							{
								txt = LT("『<co=60,100,200><0></co>』を\n強化しました!!");
							}
							TextLayout.Draw(
								g, LT(txt, skill_.name_), pos[9], y, pos[10], 28, Graphics.GetColorOfRGB(55, 55, 55), 4, 34);
						}

						g.PopClip();

						// Twenty frames after the result starts, value2_ becomes 1 and switch1_
						// enables the OK command. Touch id 2 is registered either way, but only
						// the drawn command shows when it is usable.
						if (alpha >= 20)
						{
							value2_ = 1;
							switch1_ = true;
						}
					}

					y = GetBoxFooterY(pos[8]);
					if (switch1_)
					{
						g.SetColor(0, 0, 0);
						DrawCommand(g, LT("了解"), 120, y, 2, true, 10, false);
						GameView.AddTouch(2);
					}
					else
					{
						GameView.AddTouch(2);
					}
				}
			}
			else if (type_ == TYPE_JOB_SELECT)
			{
				//=============================転職=============================

				int[] pos = DrawWindow(g, 208, 194, LT("<0> 転職", chara_.name_), 8, 26, 37, 4);
				int x = pos[9] + 10;
				int y = GetBoxHeaderY(pos[6]);

				// The names do not match their use. imageh is the hanger's left x (40 px wide),
				// imagex its top, imagey its height, and width2 the right edge of the job list.
				int imagew = 40;
				int imageh = pos[7] - 10 - imagew;
				int imagex = pos[6] + 10;
				int imagey = pos[8] - 10 - imagex;
				int x2 = pos[9] + 10;
				int width2 = imageh - 10;

				data.JobData job = chara_.GetJob();

				if (mode_ == 0)
				{
					apdat_.resCom_.DrawSeb(g, x2, y - 3, 79, job.icon_);
					g.SetColor(60, 100, 200);
					g.DrawString(LT("<0> から", job.name_), x2 + 20, y);
				}
				else
				{
					// After mode_ 0 the header shows the job picked from list1_ at select_ as the
					// target instead of the current job.
					data.JobData jjj = apdat_.jobData_[list1_[select_]];
					apdat_.resCom_.DrawSeb(g, x2, y - 3, 79, jjj.icon_);
					g.SetColor(60, 100, 200);
					g.DrawString(LT("<0> へ", jjj.name_), x2 + 20, y);
				}

				y = pos[6] + 5;

				DrawHanger(g, imageh, imagex, imagew, imagey, imagex + imagey - 5, 1, true);
				int bodyid = 3;
				int bodyframe = apdat_.GetBodyFrame(bodyid, loopCounter_);

				bodyframe = 0;
				// During mode_ 2 from frame 70 the pose switches to body 6. It reads a frame
				// offset by -4 and maps it through (1 + frame) % 2, so only frames 0 and 1 are
				// used.
				if (mode_ == 2 && frame_ >= 70)
				{
					bodyframe = frame_ - 70;
					bodyid = 6;
					bodyframe = (1 + apdat_.GetBodyFrame(bodyid, bodyframe - 4)) % 2;
				}
				int ddx = imageh + imagew / 2;
				int ddy = imagex + imagey - 5;

				apdat_.DrawHuman(g, ddx, ddy, bodyid, bodyframe, chara_, 0, 0, -1);

				if (mode_ == 2)
				{
					int effframe = frame_ - 4;
					if (0 <= effframe && effframe / 2 < apdat_.resEffect_.seb[131].GetMaxFrame())
					{
						apdat_.resEffect_.DrawSeb(g, ddx - 1, ddy - 13, 131, effframe / 2);
					}
				}
				// mode_ 1 loops sprite 76, advancing every 3 ticks, for four passes through its
				// frames.
				if (mode_ == 1 && frame_ < apdat_.resGame_.seb[76].GetMaxFrame() * 3 * 4)
				{
					apdat_.resGame_.DrawSeb(g, ddx, ddy, 76, frame_ / 3 % apdat_.resGame_.seb[76].GetMaxFrame());
				}

				if (mode_ == 2 && frame_ >= 70)
				{
					apdat_.DrawFukidashi(g, imageh + imagew / 2, imagex + imagey - 5 - 36, AppData.FUKIDASHI_YATTA, frame_);
				}

				int cx = width2;
				int gy = imagex + 5;
				if (mode_ == 0)
				{
					gy -= 3;
					// In mode_ 0 every job in list1_ is drawn without scrolling, 20 px apart, with
					// its cost coloured by the same affordability test as skill costs.
					for (int i = 0; i < list1_.Length; i++)
					{
						data.JobData jjj = apdat_.jobData_[list1_[i]];
						int gx = x2 + 20;

						int color = (select_ == i) ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);

						if (select_ == i)
						{
							g.SetColor(AppData.COLOR_SELECT_BG);
							g.FillRect(gx - 1, gy - 1, cx - gx + 2, 14);
						}
						GameView.AddTouch(g, 12, gx - 1, gy - 1, cx - gx + 2, 14, 131072 | i);
						apdat_.resCom_.DrawSeb(g, x2, gy - 3, 79, jjj.icon_);
						g.SetColor(color);
						g.DrawString(jjj.name_, x2 + 20, gy);
						apdat_.resCom_.DrawSebAnchor(g, cx - 26, gy, 106, 0, 4);
						int cost = jjj.cost_;
						apdat_.DrawNumImage(g, cost <= apdat_.save_.ints[15] ? 38 : 41, cost, cx, gy, 0, 4);
						if (select_ == i)
						{
							apdat_.resCom_.seb[2].Draw(g, x2 - 10, gy + 6, apdat_.resCom_.img, -1);
						}
						gy += 20;
					}

					//説明
					data.JobData jjj2 = apdat_.jobData_[list1_[select_]];
					gy = pos[8] - 22;
					TextLayout.Draw(g, jjj2.explain_, pos[9], gy, imageh - pos[9], 12, Graphics.GetColorOfRGB(60, 100, 200), 0, 2);
				}
				else
				{
					// From mode_ 1 the list is replaced by progress text. A gauge runs frame_ out
					// of 50 for the first 60 frames of mode_ 1.
					y = pos[6] + 9;
					if (mode_ == 1 || mode_ == 2)
					{
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(LT("転職中"), x2 + (cx - x2) / 2, y + 20, 2);
						int gx = frame_;
						if (mode_ == 1 && frame_ < 60)
						{
							apdat_.DrawGauge(g, x2 + (cx - x2) / 2 - 50, y + 50, 100, frame_, 50, 1);
						}
					}
					// Because && binds tighter than ||, this reads as mode_ 2, or mode_ 1 from
					// frame 63. The done label is drawn inside a 12 px clip.
					if (mode_ == 2 || mode_ == 1 && frame_ >= 63)
					{
						int gy3 = y + 50;
						g.SetClip(0, gy3, view_.GetGameWidth(), 12);
						if (mode_ == 1)
						{
							int mx = frame_ - 66;
							// gy3 moves up one pixel per frame after 66 until the label
							// sits at the top of the clip.
							gy3 = gy3 + 12 - AppData.ClampMax(mx, 12);
						}
						g.SetColor(0, 0, 255);
						g.DrawString(LT("完了!!"), x2 + (cx - x2) / 2, gy3, 2);
						g.ClearClip();
					}

					GameView.AddTouch(2);
				}


				x2 = pos[9] + 3;
				y = GetBoxFooterY(pos[8]);
				// The status grid is anchored from pos[2]. Entry i goes to column i % 3 and row i
				// / 3, 16 px apart, so entry 4 lands in column 1 of the second row.
				y = pos[2] - 32 - 1;
				for (int i = 0; i < data.Character.MAIN_STATUS.Length; i++)
				{
					int sid = data.Character.MAIN_STATUS[i];
					int[] area = apdat_.GetEvenlyDivisionArea(pos[9] + 2, pos[7], 5, i % 3, 3);
					int yyy = y + (i / 3) * 16;
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(data.Character.STATUSNAME[sid], area[0], yyy);
					if (mode_ == 0)
					{
						// In mode_ 0 the current value is shown with an up or down arrow from the
						// selected job's status_ entry. That array is indexed by position i, while
						// GetStatus takes the status id sid.
						apdat_.DrawNumImage(g, 25, chara_.GetStatus(sid), area[1] - 10, yyy + 1, 0, 4);
						data.JobData jjj = apdat_.jobData_[list1_[select_]];
						int val = jjj.status_[i];
						if (val > 0)
						{
							apdat_.resCom_.DrawSeb(g, area[1] - 8, yyy, 35, 11);
						}
						else if (val < 0)
						{
							apdat_.resCom_.DrawSeb(g, area[1] - 8, yyy, 36, 11);
						}
					}
					else if (mode_ == 2)
					{
						// In mode_ 2 qlist1_ is indexed by status id. Entry [2] is the change and
						// entry [1] the value shown afterwards, and c counts frames from 13.
						int status = qlist1_[sid][2];
						int c = frame_ - 13;
						if (c >= 0)
						{
							// A nonzero change blinks on for c 0 to 9 and 21 to 39. It is red with
							// its sign when negative, blue with a plus when positive.
							if (c < 10 || (20 < c && c < 40))
							{
								if (status < 0)
								{
									g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
									g.DrawString(JString.ValueOf(status), area[1] - 10, yyy, 4);
								}
								else if (status > 0)
								{
									g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
									g.DrawString(("+" + status), area[1] - 10, yyy, 4);
								}
							}
							if (status == 0)
							{
								if (39 < c)
								{
									apdat_.DrawNumImage(g, 25, qlist1_[sid][1], area[1] - 10, yyy + 1, 0, 4);
								}
							}
							else
							{
								// After c 44 the new value slides up into a 12 px clip. The
								// variable bodyid is reused as the number sprite id: 35 for a
								// gain, 36 for a loss.
								if (44 < c)
								{
									g.ClipRect(0, yyy, view_.GetGameWidth(), 12, true);
									g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
									bodyid = 25;
									if (status > 0)
									{
										bodyid = 35;
									}
									else if (status < 0)
									{
										bodyid = 36;
									}
									apdat_.DrawNumImage(g, bodyid, qlist1_[sid][1], area[1] - 10, yyy + 1 + Graph.Easing(12, 0, 12, c - 44, 0), 0, 4);
									g.PopClip();
								}
							}
						}
					}
				}

				// After frame 69 a corner sprite blinks 12 frames on, 12 off, counted from frame
				// 56. Frame 70 gives 14 / 12 = 1, so it is off, and frame 80 gives 2, so it is on.
				if (mode_ == 2 && 69 < frame_)
				{
					int dframe = frame_ - 56;
					if (dframe / 12 % 2 == 0)
					{
						apdat_.resCom_.DrawSeb(g, pos[1] - 12, pos[2] - 8, 0, 2);
					}
				}
			}
			else if (type_ == TYPE_SKILL_SELECT)
			{
				//=============================スキルの使用=============================

				int[] pos = DrawWindow(g, 218, 173, LT("どれを使いますか？"), 8, 24, 21, 4);
				int x = pos[9] + 10;
				int y = GetBoxHeaderY(pos[6]);

				// field is true when form 0 is the field form. It feeds every usability check
				// below and the footer's field and battle restrictions.
				bool field = (formMan_.GetForm(0) == apdat_.frmField_);

				apdat_.DrawHuman(g, x, y + 13, 1, 2, chara_, 0, 0, -1);
				g.SetColor(60, 100, 200);
				g.DrawText(chara_.name_, x + 20, y, 72, 0);

				g.DrawString(LT("消費FP"), pos[7] - 10 + 12, y, 4);
				y = pos[6] + 10;
				//項目
				for (int i = 0; i < list1_.Length; i++)
				{
					SkillData skill = (list1_[i] == -1) ? null : apdat_.skillData_[list1_[i]];

					int color = (select_ == i) ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
					// An unusable skill is greyed but keeps its touch area, so it can still be
					// selected and its footer explains why.
					if (!fighter_.CheckUsableSkill(skill, field, card_, null))
					{
						color = Graphics.GetColorOfRGB(128, 128, 128);
					}

					//選択タッチ
					if (select_ == i)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(x + 20 - 1, y - 2, pos[7] - 10 - (x + 20) + 2, 16);
					}
					GameView.AddTouch(g, 12, x + 20 - 1, y - 2, pos[7] - 10 - (x + 20) + 2, 16, 131072 | i);

					if (skill != null)
					{
						apdat_.DrawIcon(g, x, y - 1, skill, chara_.skillLevel_[skill.id_], fighter_.CheckUsableSkill(skill, field, card_, null));
						g.SetColor(color);
						g.DrawString(skill.name_, x + 20, y);
						int level = chara_.skillLevel_[skill.id_];

						//レベル
						if (skill.GetLevelMax() > 1)
						{
							// The level is drawn only for skills whose maximum level is above 1.
							apdat_.resCom_.DrawSeb(g, x + 105, y + 3, 10, 0);
							apdat_.DrawSkillLevel(g, x + 135, y, skill, level, 2);
						}

						//消費FPなど
						if (skill.fuels_[0] > 0)
						{
							// The fuel cost comes from the fighter, not the skill table. It uses
							// sprite 34 when status_[1] covers it and 153 otherwise.
							int cost = fighter_.GetFuelConsumeSkill(skill);
							if (cost <= fighter_.status_[1])
							{
								apdat_.DrawNumImage(g, 34, cost, pos[7] - 10, y + 1, 0, 4);
							}
							else
							{
								apdat_.DrawNumImage(g, 153, cost, pos[7] - 10, y + 1, 0, 4);
							}
						}
						else if (skill.countsMax_[0] > 0)
						{
							// Count-limited skills show the remaining uses, drawn right-aligned
							// just left of the "/max" text by subtracting that text's width. The
							// count turns red at 0 or less.
							string txt = LT("/<0> 回", skill.GetCountMax(level));
							g.SetColor(color);
							g.DrawString(txt, pos[7] - 10, y, 4);

							if (fighter_.unit_.skillUseNum_[skill.id_] <= 0)
							{
								g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
							}
							g.DrawString(fighter_.unit_.skillUseNum_[skill.id_], pos[7] - 10 - g.GetFont((bririlin.unity.ui.Font)null).StringWidth(txt), y, 4);
						}

						//オーラ
						if (card_ != null && skill.IsUseAura() && chara_.auraLevel_ != -1)
						{
							// The aura sprite frame is auraLevel_ * 2 plus a bit that flips every
							// 2 loops, so aura level 1 alternates frames 2 and 3.
							int auraf = chara_.auraLevel_ * 2 + (loopCounter_ / 2 % 2);
							apdat_.resField_.DrawSeb(g, pos[7] - 1, y + 13, 55, auraf);
						}
					}
					if (select_ == i)
					{
						apdat_.resCom_.seb[2].Draw(g, x - 10, y + 6, apdat_.resCom_.img, -1);
					}
					y += 20;
				}

				SkillData s = null;
				if (list1_[select_] != -1)
				{
					s = apdat_.skillData_[list1_[select_]];
				}
				y = pos[8] - 22;
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine(pos[9] + 2, y, pos[7] - 2, y, 1);
				y += 4;
				//スキル説明
				if (s != null)
				{
					int level = AppData.ClampMax(chara_.skillLevel_[s.id_] + 1, chara_.skillLevelMax_[s.id_]);
					g.SetColor(30, 30, 30);
					g.DrawString2(s.GetExplain(level, null), 120, y, 2);
				}
				y = GetBoxFooterY(pos[8]);
				if (s != null)
				{
					// The footer checks in order: passive skill, field restriction, battle
					// restriction, enchant duration, aura bonus, then the default touch hint.
					if (s.IsSing() == false)
					{
						g.SetColor(100, 100, 100);
						g.DrawString(LT("このスキルは常に有効です"), 120, y, 2);
					}
					else if (field && s.IsField() == false)
					{
						g.SetColor(100, 100, 100);
						g.DrawString(LT("フィールドでは使えません"), 120, y, 2);
					}
					else if (field == false && s.IsBattle() == false)
					{
						g.SetColor(100, 100, 100);
						g.DrawString(LT("戦闘中は使えません"), 120, y, 2);
					}
					else
					{
						bool n = true;
						if (s.IsEnchant() && s.enchantTurn_[0] != -1)
						{
							g.SetColor(60, 100, 200);
							g.DrawString(LT("効果時間"), pos[9], y);
							g.SetColor(30, 30, 30);
							// A single duration entry shows its turns. With several entries only
							// the first is shown, followed by a tilde.
							if (s.enchantTurn_.Length == 1)
							{
								g.DrawString(LT("<0>ﾀｰﾝ", s.GetEnchantTurn(true)), (pos[9] + 48) + 6, y);
							}
							else
							{
								g.DrawString(s.GetEnchantTurn(0, true) + "〜", (pos[9] + 48) + 6, y);
							}
							n = false;
						}
						if (n)
						{
							if (card_ != null && s.IsUseAura() && chara_.auraLevel_ != -1)
							{
								g.SetColor(100, 200, 60);
								int a = s.GetAuraRevShot(chara_.auraLevel_);
								string rev = string.Empty;
								g.SetColor(255, 255, 255);
								if (s.auraRevType_ == 1)
								{
									// a holds the multiplier times 100; the integer
									// part and first decimal digit are passed separated by a tab.
									g.DrawStringBold(LT("オーラを使って発射数 <0>.<1>倍!!", (a / 100) + "\t" + (a % 100 / 10)), 120, y, Graphics.GetColorOfRGB(60, 100, 200), 2);
								}
								else if (s.auraRevType_ == 0)
								{
									g.DrawStringBold(LT("オーラを使って効果アップ!!"), 120, y, Graphics.GetColorOfRGB(60, 100, 200), 2);
								}
								else if (s.auraRevType_ == 2)
								{
									g.DrawStringBold(LT("オーラを使って効果時間アップ!!"), 120, y, Graphics.GetColorOfRGB(60, 100, 200), 2);
								}
							}
							else
							{
								g.SetColor(60, 100, 200);
								g.DrawString(LT("タッチで使用します"), 120, y, 2);
							}
						}
					}
				}
			}
			else if (type_ == TYPE_ARMS_SELECT)
			{
				//=============================兵器の装備=============================

				int areax = view_.GetGameWidth();
				int areah = 67;
				int ax = 0;
				// The panel's top is eased from the bottom edge up by areah as frame_ advances, so
				// it slides into view.
				int ay = view_.GetGameHeight() + Graph.Easing(0, -areah, 4, frame_, 80);

				int[] ePos = apdat_.resBattle_.seb[5].GetSprite(0, 0);

				// If the panel sprite's width entry equals the game width, it is drawn whole.
				// Otherwise it is built from a left cap, a repeated middle piece filling areax -
				// lo - ro, and a right cap anchored at the right edge.
				if (areax == ePos[4])
				{
					apdat_.resBattle_.DrawSeb(g, 0, ay, 5, 0);
				}
				else
				{
					int lo = apdat_.resBattle_.seb[5].GetBoundingRect(1)[2];
					int ro = apdat_.resBattle_.seb[5].GetBoundingRect(3)[2];
					apdat_.resBattle_.DrawSebAnchor(g, 0, ay, 5, 1, 1);

					apdat_.DrawSebRepeat(g, apdat_.resBattle_, 0 + lo, ay, 5, 2, areax - lo - ro);
					apdat_.resBattle_.DrawSebAnchor(g, 0 + areax, ay, 5, 3, 4);
				}

				//共通
				int x = ax + 9, ofs = ay + 5;
				int height = ay + areah - 2 - ofs, width = ax + areax - 3 - x - 78;
				int drawY = ofs, drawX = x;
				int limitx = drawX + width - 12;
				Parts[] parts = fighter_.airplane_.parts_[1];
				// Each qlist1_ row holds a slot index into parts_[1] (-1 for none) at [0] and a
				// usability flag at [1].
				for (int i = 0; i < qlist1_.Length; i++)
				{
					int n = qlist1_[i][0];
					int dy = ofs + 5 + i * 18;
					if (select_ == i)
					{
						g.SetColor(0, 244, 30);
						g.FillRect(x - 1, dy - 1, limitx - x + 2, 14);
						g.SetColor(146, 255, 217);
						if (Jp())
						{
							// The selection marker alternates every 8 loops. Jp draws two
							// characters; other languages draw a square, then the same square
							// rotated 45 degrees.
							g.DrawString((loopCounter_ / 8) % 2 == 0 ? LT("■") : LT("◆"), drawX + 4, dy);
						}
						else
						{
							int xx = 0;
							if ((loopCounter_ / 8) % 2 == 0)
							{
								g.FillRect(drawX + 4 + 2, dy + 3, 6, 6);
							}
							else
							{
								g.PushMatrix(bririlin.unity.ui.Matrix.RotateTemporary(45, 3, 3));
								g.FillRect(drawX + 4 + 2, dy + 3, 6, 6);
								g.PopMatrix();
							}
						}
					}
					GameView.AddTouch(g, 12, x - 1, dy - 1, limitx - x + 2, 14, 131072 | i);
					if (n != -1 && parts[n] != null)
					{
						Parts p = parts[n];
						apdat_.DrawIcon(g, drawX + 20, dy - 2, p, false, true, true, true, (game.Airplane)null);

						float ra = 1f;

						// Colours are scaled by 0.5 when the part has no uses left or the row's
						// flag is not 1, dimming the name and its pips.
						if (p.useNum_ <= 0 || qlist1_[i][1] != 1)
						{
							ra = 0.5f;
						}

						int colorA = 0, colorB = 0;
						if (select_ == i)
						{
							colorA = Graphics.GetColorOfRGB((int)(3 * ra), (int)(45 * ra), (int)(85 * ra));
							g.SetColor(colorA);
							g.DrawString(p.GetName(), drawX + 40, dy);
						}
						else
						{
							colorA = Graphics.GetColorOfRGB((int)(55 * ra), (int)(255 * ra), (int)(128 * ra));
							colorB = Graphics.GetColorOfRGB((int)(0 * ra), (int)(87 * ra), (int)(27 * ra));
							g.SetColor(colorA);
							g.DrawString(p.GetName(), drawX + 40, dy);
						}
						if (p != null && fighter_.airplane_.IsArmsBonus(p))
						{
							apdat_.resCom_.DrawSebAnchor(g, limitx - 1, dy, 208, 0, 4);
						}
						// Pips show GetSpeck(10) slots in 2 columns, or 3 narrower columns above
						// 6. Filled green slots stand for useNum_, pink ones for further slots up
						// to GetUseMax, and dark ones for the rest.
						int lvx = 4, lvy = 4, lvw = 3, lvh = 3;
						int max = p.GetSpeck(10);
						int tate = 2;
						if (max > 6)
						{
							tate = 3;
							lvx--;
							lvw--;
						}
						else
						{
							lvx++;
						}
						for (int k = 0; k < max; k++)
						{
							// Pips fill from the bottom row upwards and right-aligned to the
							// panel. With max 4 and 2 columns, pip 0 sits in column 0 of row 1 and
							// pip 2 in row 0.
							int lvlx = k % tate, lvly = (max / tate) - 1 - k / tate;
							int ttx = drawX + width - ((tate - 1) * lvx + lvw) + 1 + lvlx * lvx, tty = dy + lvly * lvy + 1;
							if (k < p.useNum_)
							{
								g.SetColor((int)(0 * ra), (int)(87 * ra), (int)(27 * ra));
								g.FillRect(ttx, tty, lvw, lvh);
								g.SetColor((int)(55 * ra), (int)(255 * ra), (int)(128 * ra));
								g.FillRect(ttx, tty, lvw - 1, lvh - 1);
							}
							else if (k < p.GetUseMax())
							{
								g.SetColor(87, 30, 60);
								g.FillRect(ttx, tty, lvw, lvh);
								g.SetColor(255, 142, 191);
								g.FillRect(ttx, tty, lvw - 1, lvh - 1);
							}
							else
							{
								g.SetColor((int)(3 * ra), (int)(45 * ra), (int)(85 * ra));
								g.FillRect(ttx, tty, lvw, lvh);
							}
						}
					}
				}

				//説明
				x = ax + areax - 73;
				// The right-hand description column starts 73 px from the panel's right edge.
				// Right-aligned values end at x + width.
				width = ax + areax - 9 - x;
				drawX = x + 5;
				drawY = ofs + 5;

				if (select_ < qlist1_.Length)
				{
					if (qlist1_[select_][0] != -1)
					{
						if (parts[qlist1_[select_][0]] != null)
						{
							Parts p = parts[qlist1_[select_][0]];
							g.SetColor(55, 255, 128);
							g.DrawStringBold(apdat_.attributeData_[p.GetAttribute()].name_, drawX, drawY, Graphics.GetColorOfRGB(0, 87, 27));
							g.DrawStringBold(string.Empty + p.GetSpeck(12), x + width, drawY, Graphics.GetColorOfRGB(0, 87, 27), 4);
							drawY += 18;
							g.DrawStringBold("x " + p.GetSpeck(13), x + width, drawY, Graphics.GetColorOfRGB(0, 87, 27), 4);
							drawY += 18;
							// Only special effects tied to neither a parts nor an airplane spec
							// are listed, one per 18 px line.
							for (int i = 0; i < ((java.util.Vector<object>)p.specialEffects_).Size(); i++)
							{
								int[] d = (int[])((java.util.Vector<object>)p.specialEffects_).ElementAt(i);
								SpecialEffectData sp = apdat_.specialEffectData_[d[0]];
								if (sp.partsSpeck_ == -1 && sp.airplaneSpeck_ == -1)
								{
									string huki = sp.name_;
									g.DrawTextBold(huki, drawX, drawY, 40, Graphics.GetColorOfRGB(0, 87, 27), 0);
									if (sp.Check(2))
									{
										string n = null;
										if (d[1] > 0)
										{
											n = "+" + d[1];
										}
										else if (d[1] < 0)
										{
											n = JString.ValueOf(d[1]);
										}
										// The value gets a sign, and a percent suffix when d[2] is
										// 1. It is drawn only when sp.Check(2) holds.
										if (d[2] == 1)
										{
											n = n + "%";
										}
										if (n != null)
										{
											g.DrawString(n, x + width, drawY, 4);
										}
									}
									drawY += 18;
								}
							}
						}
					}
				}
			}
			else if (type_ == TYPE_ESCAPE_SELECT || type_ == TYPE_SKILL_CHARA || type_ == TYPE_FIGHTER_STATUS_LIST)
			{
				// All three modes share one layout: a title and prompt by type_, then one 28 px
				// row per entry of fighters_ without scrolling.
				string s = string.Empty;
				if (type_ == TYPE_ESCAPE_SELECT)
				{
					s = LT("街へ退却");
				}
				if (type_ == TYPE_SKILL_CHARA)
				{
					s = LT("スキルを使う");
				}
				if (type_ == TYPE_FIGHTER_STATUS_LIST)
				{
					s = LT("機体の状態一覧");
				}

				int[] pos = DrawWindow(g, 218, 186, s, 8, 24, 21, 4);
				int x = pos[9] + 10;
				int y = GetBoxHeaderY(pos[6]);

				g.SetColor(30, 100, 200);
				if (type_ == TYPE_ESCAPE_SELECT)
				{
					g.DrawString(LT("誰を退却させますか？"), 120, y, 2);
				}
				if (type_ == TYPE_SKILL_CHARA)
				{
					g.DrawString(LT("誰がスキルを使いますか？"), 120, y, 2);
				}
				if (type_ == TYPE_FIGHTER_STATUS_LIST)
				{
					g.DrawString(LT("誰の状態を見ますか？"), 120, y, 2);
				}

				y = pos[6] + 14;
				//項目
				for (int i = 0; i < fighters_.Length; i++)
				{
					// A null fighter still gets its selection band and touch, so the row stays
					// selectable though nothing else is drawn.
					game.Fighter f = fighters_[i];
					int color = (select_ == i) ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);

					//選択タッチ
					if (select_ == i)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(x + 20 - 1, y - 5, pos[7] - 10 - (x + 20) + 2, 22);
					}
					GameView.AddTouch(g, 12, x + 20 - 1, y - 5, pos[7] - 10 - (x + 20) + 2, 22, 131072 | i);

					if (f != null)
					{
						data.Character c = f.pilot_;

						apdat_.DrawHuman(g, x + 8, y + 12, 1, 2, c, 0, 0, -1);
						if (type_ == TYPE_ESCAPE_SELECT)
						{
							g.SetColor(color);
							g.DrawText(c.name_, x + 20, y, 72, 0);
						}
						else if (type_ == TYPE_SKILL_CHARA)
						{
							g.SetColor(color);
							g.DrawText(c.omit_, x + 20, y, 40, 0);
							int n = 0;
							// Equipped skills are read from the last slot backwards. Empty -1
							// slots are skipped, so icons pack left-to-right at 15 px steps by
							// drawn count n.
							for (int j = c.GetEquipSkillMax(), k = 0; k < j; k++)
							{
								int s2 = c.equipSkill_[j - 1 - k];
								if (s2 == -1)
								{
									continue;
								}
								SkillData skill = apdat_.skillData_[s2];
								int tx = pos[7] - 85 - (12 + 2) + (n - 3) * (12 + 3) + 5;
								apdat_.DrawIcon(g, tx, y - 1, skill, c.skillLevel_[skill.id_], f.CheckUsableSkill(skill, true, null, null));
								n++;
							}
						}
						else if (type_ == TYPE_FIGHTER_STATUS_LIST)
						{
							g.SetColor(color);
							g.DrawText(c.omit_, x + 20, y, 40, 0);

							// Up to three enchant icons are drawn, including empty ones when fewer
							// exist. Two dots after the third icon mark that more enchants exist.
							for (int j = 3, m = 0; m < j; m++)
							{
								Enchant en = null;
								if (m < ((java.util.Vector<object>)f.enchants_).Size())
								{
									en = (Enchant)((java.util.Vector<object>)f.enchants_).ElementAt(m);
								}
								int ewx = pos[7] - 85 - (12 + 2) + (m - (j - 1)) * (12 + 3);
								int ex = ewx, ey = y - 1;
								apdat_.DrawEnchantIcon(g, ex, ey, en);
								if (m == j - 1 && ((java.util.Vector<object>)f.enchants_).Size() > j)
								{
									g.SetColor(color);
									g.DrawString("..", ewx + 14 + 1, y);
								}
							}
						}
						int gy = y - 3;
						// Two status bars are drawn from StatusBox tables. When the first table
						// status is 0 and its value is 0 or less, a durability gauge replaces the
						// bar.
						for (int i2 = 0; i2 < 2; i2++)
						{
							int gx = pos[7] - 70;
							int status = StatusBox.STATUSTABLE[i2];
							int value = f.GetStatus(status);
							int[] spr = StatusBox.STATUSSEB[i2];
							int max = f.GetStatusLimit(status)[1];
							int value2 = max;
							if (status == 0 && value <= 0)
							{
								apdat_.DrawDurabilityGauge(g, pos[7] - 10, gy - 1, pos[7] - 10 - (gx - 3), f.airplane_, true, 4);
								gy += 2;
							}
							else
							{
								apdat_.resField_.DrawSeb(g, gx + 3, gy, spr[0]);
								StatusBox.DrawStatusBar(g, gx + 20, gy + 1, value, max, value2, status);
								apdat_.DrawNumImage(g, spr[1], value, pos[7] - 10, gy, 0, 4);
							}
							gy += 10;
						}
					}
					if (select_ == i)
					{
						apdat_.resCom_.seb[2].Draw(g, x - 10, y + 6, apdat_.resCom_.img, -1);
					}
					y += 28;
				}

				//下部
				y = GetBoxFooterY(pos[8]);
				// The footer describes the fighter at select_. For retreat it shows the airplane
				// name and durability, otherwise its weapon magazines, job and level.
				game.Fighter ff = fighters_[select_];
				bool danger = false;
				if (ff != null && ff.pilot_.type_ == 2)
				{
					danger = true;
				}
				if (type_ == TYPE_ESCAPE_SELECT)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("搭乗機"), pos[9], y);
					if (ff != null)
					{
						g.SetColor(30, 30, 30);
						g.DrawText(LF(",-15"), ff.airplane_.GetName(), pos[9] + 36 + 10, y, 80, 0);
					}
					g.SetColor(60, 100, 200);
					g.DrawString(LT("耐久度"), pos[7] - 48, y, 4);
					if (ff != null)
					{
						apdat_.DrawDurabilityGauge(g, pos[7], y, 45, ff.airplane_, true, 4);
					}
				}
				else
				{
					data.Character ch = null;
					if (ff != null)
					{
						ch = ff.pilot_;
					}
					g.SetColor(60, 100, 200);
					g.DrawString(LT("兵器"), pos[9], y);

					if (ff != null)
					{
						// Weapon icons are placed 23 px apart, one per slot of parts_[1].
						for (int i = 0; i < ff.airplane_.parts_[1].Length; i++)
						{
							Parts p = ff.airplane_.parts_[1][i];
							int dx = pos[9] + 24 + 5 + i * 23;
							apdat_.DrawIconMagazine(g, dx, y - 2, p, true, true, true, null);
						}
					}
					if (ch != null)
					{
						apdat_.resCom_.DrawSeb(g, pos[7] - 80 - 20, y - 3, 79, ch.GetJob().icon_);
					}
					g.SetColor(60, 100, 200);
					if (ch != null)
					{
						g.DrawString(ch.GetJob().name_, pos[7] - 80, y);
					}
					apdat_.resCom_.DrawSeb(g, pos[7] - 30, y + 4, 10, 0);
					if (ch != null)
					{
						apdat_.DrawNumImage(g, 88, ch.level_, pos[7], y, 0, 4);
					}
				}
			}
			else
			{
				_draw3b(g);
			}
		}

		#endregion
	}
}
