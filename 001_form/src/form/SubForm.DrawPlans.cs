using java.lang;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Draws the panel picked by type_: training plan, training animation, lunch choice,
		/// fighter status, expedition or arena plan, or news notice. Any other type is passed on to
		/// _draw5.
		/// </summary>
		private void _draw4b(Graphics g)
		{
			if (type_ == TYPE_POWERUP_CHARA_PLAN)
			{
				int[] array = DrawWindow(g, 218, 189 + data.Character.MAIN_STATUS.Length * 2, LT("特別指導"), 8, 24, 21, 4);
				int num = array[9] + 10;
				int num2 = GetBoxHeaderY(array[6]);
				num2 = GetBoxHeaderY(array[6]);
				num = array[9] + 8;
				g.SetColor(60, 100, 200);
				g.DrawString(LT("鍛えたい能力へ割り振りましょう"), 120f, (float)num2, 2);
				num2 = array[6] + 8;
				int num3 = array[9] + 10;
				int num4 = num2;
				int num5 = 21;
				int num6 = 140;
				g.SetColor(AppData.COLOR_LINE);
				g.DrawLine((float)num6, (float)(array[6] + 4), (float)num6, (float)(array[8] - 5), 1f);
				for (int i = 0; i < data.Character.MAIN_STATUS.Length; i++)
				{
					int num7 = data.Character.MAIN_STATUS[i];
					apdat_.DrawPowerupGauge(g, num3, num4 + 12 + 1, num6 - 8 - num3, chara_, num7);
					apdat_.resCom_.DrawSeb(g, (float)num3, (float)(num4 - 1), 86, data.Character.STATUSICONS[num7]);
					g.SetColor(60, 100, 200);
					g.DrawString(data.Character.STATUSNAME[num7], (float)(num3 + 18), (float)num4);
					apdat_.DrawNumImage(g, 35, (long)chara_.GetStatus(num7), (float)(num3 + 74), (float)(num4 + 1), 0, 4);
					apdat_.DrawNumImage(g, 167, (long)chara_.powerupStatus_[num7], (float)(num6 - 8), (float)(num4 + 4), 0, 4);
					int num8 = 28;
					int num9 = array[7] - 18 - num8;
					int num10 = num4 + 3;
					if (select_ == i)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)num9, (float)(num10 - 1), (float)num8, 14f);
					}
					apdat_.resCom_.DrawSebAnchor(g, (float)(num6 + 8), (float)num10, 106, 0);
					// The "less" arrow appears only when this stat has points assigned. The "more"
					// arrow appears only while save_.ints[15] still has points left to assign.
					if (0 < list1_[num7])
					{
						// The arrows bob by one pixel, switching every 5 frames.
						GameView.AddTouch(g, 27, num9 - 2 - loopCounter_ / 5 % 2, num10 + 5, apdat_.resCom_.seb[44], 0, 131072 | i);
					}
					if (0 < (int)apdat_.save_.ints[15])
					{
						GameView.AddTouch(g, 28, num9 + num8 + 2 + loopCounter_ / 5 % 2, num10 + 5, apdat_.resCom_.seb[44], 1, 131072 | i);
					}
					apdat_.DrawNumImage(g, 38, (long)list1_[num7], (float)(num9 + num8 / 2), (float)num10, 0, 2);
					num4 += num5;
				}
				num2 = GetBoxFooterY(array[8]);
				apdat_.DrawResident(g, array[9] + 1, num2 + 14, 2, loopCounter_ / 11 % 2, apdat_.characters_[11]);
				apdat_.DrawHuman(g, array[7] - 1, num2 + 14, 3, apdat_.GetBodyFrame(3, loopCounter_), chara_, 0, 0, -1);
				int num11 = 0;
				for (int j = 0; j < list1_.Length; j++)
				{
					num11 += list1_[j];
				}
				// The start button is drawn greyed out and gets no touch area until at least one
				// point has been assigned.
				if (num11 == 0)
				{
					g.SetColor(128, 128, 128);
				}
				else
				{
					g.SetColor(30, 30, 30);
				}
				int[] array2 = DrawCommand(g, LT("スタート"), 120, num2, 2, select_ == 8, 5, select_ == 8);
				if (num11 > 0)
				{
					// 131080 is the 131072 tag ORed with 8, the same index that select_ uses for
					// the start button.
					GameView.AddTouch(g, 2, array2[0], array2[1], array2[2], array2[3], 131080, bririlin.unity.surface.TouchOption.Create(2));
				}
			}
			else if (type_ == TYPE_POWERUP_CHARA_EXEC)
			{
				// This animation is drawn only while this form is on top, so it does not advance
				// or register touches under another form.
				if (apdat_.IsTopForm(this) == false)
				{
					return;
				}
				int[] array3 = DrawWindow(g, 218, 186, LT("特別指導"), 8, 8, 8, 0);
				int num12 = array3[9] + 10;
				int num13 = GetBoxHeaderY(array3[6]);
				num13 = GetBoxHeaderY(array3[6]);
				num12 = array3[9] + 10;
				int num14 = array3[9];
				int num15 = array3[6];
				int num16 = array3[10];
				int num17 = 80;
				g.SetClip((float)num14, (float)num15, (float)num16, (float)num17);
				int num18 = num15 + num17 + 170;
				int num19 = list1_[0];
				int num20 = apdat_.resRunway_.seb[0].GetBoundingRect(0)[2];
				for (int k = num14; k < num14 + num16; k += num20)
				{
					apdat_.resRunway_.DrawSeb(g, (float)k, (float)(num15 + num17), 0, 0);
				}
				num20 = apdat_.resRunway_.seb[3].GetBoundingRect(0)[2];
				int num21 = 180;
				// The lane start is shifted left by list1_[0] modulo the tile width, and one extra
				// tile is added. This scrolls the tiles smoothly while still covering the left
				// edge of the clip.
				for (int l = num14 - num19 % num20 - num20; l < num14 + num16; l += num20)
				{
					apdat_.resRunway_.DrawSeb(g, (float)l, (float)num18, 3, 0);
				}
				for (int m = 0; m < 5; m++)
				{
					int num22 = 100;
					int num23 = num18 - num21;
					if (m == 0)
					{
						num22 = 20;
						num23 -= 52;
					}
					else if (m == 1)
					{
						num22 = 25;
						num23 -= 40;
					}
					else if (m == 2)
					{
						num22 = 50;
						num23 -= 20;
					}
					else if (m == 3)
					{
						num22 = 50;
						num23 -= 20;
					}
					else if (m == 4)
					{
						num22 = 100;
					}
					num20 = apdat_.resRunway_.seb[4].GetBoundingRect(m)[2];
					if (m == 3)
					{
						num20 += 40;
					}
					// Each layer scrolls at num22/100 of the ground speed, which gives
					// a parallax effect. Layer 3 gets 40 extra pixels of spacing between its
					// tiles.
					for (int n = num14 - num19 * num22 / 100 % num20 - num20; n < num14 + num16; n += num20)
					{
						apdat_.resRunway_.DrawSeb(g, (float)n, (float)num23, 4, m);
					}
				}
				int num24 = 120 + list1_[1];
				int num25 = 120 + list1_[2];
				int num26 = list1_[3];
				int num27 = num15 + num17 - 5;
				apdat_.resGame_.DrawSeb(g, (float)num25, (float)num27, list2_[3], list2_[4]);
				int num28 = num15 + num17 - 5;
				apdat_.DrawHuman(g, num24, num28, list2_[0], list2_[1], chara_, 0, 0, -1);
				if (mode_ == 2 && chara_.useAuraType_ == 1 && frame_ < 30)
				{
					apdat_.DrawFukidashi(g, (float)num24, (float)(num28 - 35), AppData.FUKIDASHI_AURA, frame_);
				}
				if (list1_[5] != -1)
				{
					apdat_.DrawFukidashi(g, (float)num25, (float)(num27 - 40), list1_[5], list1_[6]);
				}
				if (mode_ == 5)
				{
					if (list1_[7] == 0)
					{
						apdat_.DrawFukidashi(g, (float)num24, (float)(num28 - 35), AppData.FUKIDASHI_TSUKARETA, frame_);
					}
					else if (list1_[7] == 1)
					{
						apdat_.DrawFukidashi(g, (float)num24, (float)(num28 - 35), AppData.FUKIDASHI_YATTA, frame_);
					}
					else if (list1_[7] == 2)
					{
						apdat_.DrawFukidashi(g, (float)num24, (float)(num28 - 35), AppData.FUKIDASHI_YOKUDEKITA, frame_);
					}
				}
				g.ClearClip();
				g.SetColor(68, 19, 21);
				g.DrawRect2((float)(num14 - 1), (float)(num15 - 1), (float)(num16 + 2), (float)(num17 + 2));
				if (mode_ >= 1)
				{
					int num29 = num15 + 7;
					if (mode_ == 1)
					{
						if (frame_ < 10)
						{
							num29 = Graph.Easing(num29 + 40, num29 - 10, 10, frame_, 80);
						}
						else
						{
							num29 = Graph.Easing(num29 - 10, num29, 5, frame_ - 10, -80);
						}
					}
					if (num26 > 0)
					{
						int num30 = num29;
						// While the points are being spent in mode 2, the counter jitters up and
						// down every other frame, until list1_[4] catches up with list1_[3].
						if (mode_ == 2 && frame_ >= 5 && list1_[4] != list1_[3])
						{
							num30 -= frame_ % 2 * 2;
						}
						apdat_.resCom_.DrawSebAnchor(g, (float)(num24 - 2), (float)num30, 106, 0, 4);
						apdat_.DrawNumImage(g, 38, (long)num26, (float)num24, (float)num30, 0, 0);
					}
					if (mode_ == 3)
					{
						int num31 = frame_ / 2;
						// The effect plays at half speed and stops drawing after its last frame.
						if (num31 < apdat_.resEffect_.seb[131].GetMaxFrame())
						{
							apdat_.resEffect_.DrawSeb(g, (float)num24, (float)(num29 + 5), 131, num31);
						}
					}
					// Slot 8 holds the anchor of the point counter, the same way slots 0..n hold
					// the anchor of each stat icon. Other code reads these as effect positions.
					qlist2_[8][0] = num24;
					qlist2_[8][1] = num29 + 5;
				}
				array3[6] = num15 + num17 + 5;
				apdat_.DrawBox(g, array3[9], array3[6], array3[7], array3[8]);
				num18 = array3[6] + 10;
				num21 = array3[9] + 10;
				for (int num32 = 0; num32 < data.Character.MAIN_STATUS.Length; num32++)
				{
					int num33 = data.Character.MAIN_STATUS[num32];
					int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(array3[9] + 5, array3[7] - 5, 0, num32, data.Character.MAIN_STATUS.Length);
					int num34 = num18;
					apdat_.resCom_.DrawSebAnchor(g, (float)evenlyDivisionArea[2], (float)(num34 - 1), 86, data.Character.STATUSICONS[num33], 2);
					qlist2_[num33][0] = evenlyDivisionArea[2];
					qlist2_[num33][1] = num34 + 5;
					num34 += 16;
					int num35 = num34 + 1;
					// qlist1_[stat][3] is a per-stat highlight phase. Phases 1 and 2 lift the
					// number and redraw it in the added render mode, and phases 1 to 4 show the
					// marker below it.
					if (qlist1_[num33][3] != 0)
					{
						if (qlist1_[num33][3] == 1)
						{
							num35 -= 2;
						}
						if (qlist1_[num33][3] == 2)
						{
							num35--;
						}
					}
					apdat_.DrawNumImage(g, 35, (long)chara_.GetStatus(num33), (float)evenlyDivisionArea[2], (float)num35, 0, 2);
					if (qlist1_[num33][3] != 0 && qlist1_[num33][3] < 3)
					{
						g.SetRenderMode(1, 255, 255);
						apdat_.DrawNumImage(g, 35, (long)chara_.GetStatus(num33), (float)evenlyDivisionArea[2], (float)num35, 0, 2);
						g.SetRenderMode();
					}
					num34 += 12;
					int num36 = 20;
					apdat_.DrawPowerupGauge(g, evenlyDivisionArea[2] - num36 / 2, num34, num36, chara_, num33);
					if (qlist1_[num33][1] != 0)
					{
						int num37 = qlist1_[num33][1] - 1;
						// qlist1_[stat][1] is a 1-based frame counter for the sparkle, where 0
						// means none. It is drawn only until the animation runs out.
						if (num37 < apdat_.resCom_.seb[154].GetMaxFrame())
						{
							apdat_.resCom_.DrawSeb(g, (float)qlist2_[num33][0], (float)qlist2_[num33][1], 154, num37);
						}
					}
					if (qlist1_[num33][3] != 0 && qlist1_[num33][3] < 5)
					{
						apdat_.resCom_.DrawSebAnchor(g, (float)evenlyDivisionArea[2], (float)(array3[8] - 20 - AppData.ClampMax(qlist1_[num33][3] - 1, 2)), 54, 0, 2);
					}
				}
				int num38 = num15 + 5;
				num38 += 14;
				for (int num39 = 0; num39 < ary1_.Size(); num39++)
				{
					int[] array4 = (int[])ary1_.ElementAt(num39);
					apdat_.resBullet_.DrawSebAnchor(g, (float)array4[1], (float)array4[2], 48, loopCounter_ % apdat_.resBullet_.seb[48].GetMaxFrame(), 34);
				}
				num13 = GetBoxFooterY(array3[8]);
				num13 = array3[8] - 20;
				if (mode_ == 5)
				{
					string text = string.Empty;
					if (list1_[7] == 0)
					{
						text = LT("経験を積みました");
					}
					else if (list1_[7] == 1)
					{
						text = LT("能力がアップしました!!");
					}
					else
					{
						text = LT("能力が大幅にアップしました!!");
					}
					g.SetColor(60, 100, 200);
					g.DrawString(text, 120f, (float)num13, 2);
					apdat_.resCom_.seb[42].Frame();
					apdat_.resCom_.seb[42].Draw(g, (float)(array3[7] - 5), (float)(array3[8] + 5), apdat_.resCom_.img, -1);
				}
				GameView.AddTouch(2);
			}
			else if (type_ == TYPE_LUNCH_SELECT)
			{
				int[] array5 = DrawWindow(g, 218, 192, LT("お弁当の選択"), 8, 24, 21, 4);
				int num40 = array5[9] + 10;
				int num41 = GetBoxHeaderY(array5[6]);
				DrawScroll(g, array5, list1_.Length, 5, 0, 131072);
				int num42 = 17;
				apdat_.DrawResident(g, array5[9] + 8, num41 + 14, 1, 1, apdat_.characters_[5]);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("どれを持っていきますか？"), 120f, (float)num41, 2);
				num41 = array5[6] + 8;
				for (int num43 = scrollValue_; num43 < scrollValue_ + 5; num43++)
				{
					// The last page of the list can hold fewer than 5 rows.
					if (num43 >= list1_.Length)
					{
						break;
					}
					data.ItemData itemData = null;
					// An entry of -1 is the cancel row. It has no item, so no icon or price is
					// drawn for it.
					if (list1_[num43] != -1)
					{
						itemData = apdat_.itemData_[list1_[num43]];
					}
					bool flag = select_ == num43;
					int num44 = flag ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
					if (flag)
					{
						int num45 = num40 + 20;
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)(num45 - 1), (float)(num41 - 1), (float)(array5[7] - 10 - num45 + 2), 14f);
					}
					GameView.AddTouch(g, 13, num40 + 20 - 1, num41 - 1, array5[7] - 10 - (num40 + 20) + 2, 14, 131072 | num43);
					if (itemData == null)
					{
						g.SetColor(num44);
						g.DrawString(LT("キャンセルする"), (float)(num40 + 20), (float)num41, 17);
					}
					else
					{
						apdat_.DrawIcon(g, num40, num41 - 3, itemData, false);
						g.SetColor(num44);
						g.DrawString(itemData.name_, (float)(num40 + 20), (float)num41, 17);
						if (itemData == itemData_)
						{
							if (flag == false)
							{
								g.SetColor(0, 0, 255);
							}
							g.DrawString(LT("選択中"), (float)(array5[7] - 10), (float)num41, 4);
						}
						else if (itemData.state_ == 4)
						{
							g.SetColor(128, 128, 128);
							g.DrawString(LT("準備中"), (float)(array5[7] - 10), (float)num41, 4);
						}
						else if (value3_ == 0)
						{
							long price = itemData.GetPrice();
							// The price turns red when the player cannot afford it together with
							// value1_, which is already committed.
							if (apdat_.CheckMoney(price + value1_) == false)
							{
								g.SetColor(255, 0, 0);
							}
							g.DrawString(YEN(price), (float)(array5[7] - 10), (float)num41, 4);
						}
						else
						{
							data.ItemData itemData2 = apdat_.itemData_[5];
							apdat_.DrawIcon(g, array5[7] - 10 - 14, num41 - 1, itemData2, false);
						}
						if (itemData.new_)
						{
							apdat_.DrawNew(g, num40 - 6, num41 - 2, 0, 0.67f);
						}
						// Drawing a row marks its item as seen, so the "new" badge clears once the
						// item has been shown.
						itemData.read_ = true;
					}
					if (flag)
					{
						apdat_.resCom_.seb[2].Draw(g, (float)(num40 - 10), (float)(num41 + 6), apdat_.resCom_.img, -1);
					}
					num41 += num42;
				}
				num41 = array5[8] - 21 - 18;
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine((float)(array5[9] + 2), (float)num41, (float)(array5[7] - 3), (float)num41, 1f);
				num41 += 4;
				// The explanation box stays empty when select_ points at the cancel row or past
				// the end of the list.
				if (select_ < list1_.Length && list1_[select_] != -1)
				{
					data.ItemData itemData3 = apdat_.itemData_[list1_[select_]];
					int num46 = 28;
					TextLayout.Draw(g, itemData3.explain_, (float)(array5[9] + 5), (float)num41, (float)(array5[7] - array5[9] - 10), (float)num46, Graphics.GetColorOfRGB(30, 30, 30), 4, 34);
				}
				num41 = GetBoxFooterY(array5[8]);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("タッチで設定します"), 120f, (float)num41, 2);
			}
			else if (type_ == TYPE_FIGHTER_STATUS)
			{
				int[] array6 = DrawWindow(g, 218, 186, LT("機体の状態"), 8, 24, 21, 4, page_, fighters_.Length);
				int num47 = array6[9] + 10;
				int num48 = GetBoxHeaderY(array6[6]);
				// The name and icon are drawn from fighter_, not from fighters_[page_]. The slot
				// list, enchants and status use fighter, the paged entry.
				game.Fighter fighter = fighters_[page_];
				game.Airplane airplane_ = fighter_.airplane_;
				data.Character pilot_ = fighter_.pilot_;
				apdat_.resCom_.DrawSeb(g, (float)array6[9], (float)(num48 - 1), 117, airplane_.GetPlaneType());
				g.SetColor(60, 100, 200);
				g.DrawText(airplane_.GetName(), (float)(array6[9] + 20), (float)num48, 95f, 0);
				if (fighter != null)
				{
					for (int num49 = 0; num49 < fighter.airplane_.parts_[1].Length; num49++)
					{
						game.Parts parts = fighter.airplane_.parts_[1][num49];
						int num50 = 151 + num49 * 23;
						apdat_.DrawIconMagazine(g, num50, num48 - 2, parts, true, true, true, null);
					}
				}
				DrawScroll(g, array6, fighter.enchants_.Size(), 4, 0, 131072);
				int num51 = array6[9] + 3;
				int num52 = array6[6] + 3;
				int num53 = 100;
				int num54 = 46;
				viewport_.SetViewportRect(num51, num52, num53, num54);
				int[] viewRect = viewport_.GetViewRect();
				float[] camera = viewport_.GetCamera();
				// These project the camera centre into the screen point where the fighter model is
				// rendered.
				int arg = (int)(viewRect[0] + viewRect[2] / 2 - (double)camera[0]);
				int num55 = (int)(viewRect[1] + viewRect[3] / 2 + (double)camera[2] - (double)camera[1]);
				g.SetClip((float)num51, (float)num52, (float)num53, (float)num54);
				apdat_.ClearZSortObjects();
				apdat_.RenderZBackGround(viewport_, apdat_.field_, loopCounter_);
				if (fighter_ != null)
				{
					unit_.fighter_.Render(arg, num55);
				}
				apdat_.RenderVapour(viewport_, arg, num55);
				apdat_.Zsort(0);
				apdat_.DrawZSortObjects(g, 0, false);
				g.ClearClip();
				g.SetColor(AppData.COLOR_LINE);
				g.DrawLine((float)(num51 + num53), (float)num52, (float)(num51 + num53), (float)(num52 + num54), 1f);
				g.DrawLine((float)(array6[9] + 2), (float)(num52 + num54), (float)(array6[7] - 3), (float)(num52 + num54), 1f);
				int num56 = num51 + num53 + 8;
				int num57 = num52 + 8;
				apdat_.DrawHuman(g, num56 + 8, num57 + 12, 1, 2, pilot_, 0, 0, -1);
				g.SetColor(60, 100, 200);
				g.DrawText(pilot_.name_, (float)(num56 + 20), (float)num57, 72f, 0);
				num57 += 18;
				for (int num58 = 0; num58 < 2; num58++)
				{
					int num59 = array6[7] - 70;
					int num60 = game.StatusBox.STATUSTABLE[num58];
					int status = fighter.GetStatus(num60);
					int[] array7 = game.StatusBox.STATUSSEB[num58];
					int num61 = fighter.GetStatusLimit(num60)[1];
					int num62 = num61;
					// A fighter with stat 0 at or below zero shows the durability gauge in place
					// of the bar.
					if (num60 == 0 && status <= 0)
					{
						apdat_.DrawDurabilityGauge(g, array6[7] - 24, num57 - 3, array6[7] - 24 - (num56 + 3), fighter.airplane_, true, 4);
					}
					else
					{
						apdat_.resField_.DrawSeb(g, (float)(num56 + 3), (float)num57, array7[0]);
						game.StatusBox.DrawStatusBar(g, num56 + 20, num57 + 1, status, num61, num62, num60);
						apdat_.DrawNumImage(g, array7[1], (long)status, (float)(array6[7] - 24), (float)num57, 0, 4);
					}
					num57 += 10;
				}
				num56 = array6[9] + 10;
				num57 = num52 + num54 + 8;
				if (fighter.enchants_.Size() == 0)
				{
					g.SetColor(60, 100, 200);
					TextLayout.Draw(g, LT("強化・弱体化の情報が\nここには表示されます"), (float)array6[9], (float)num57, (float)array6[10], 28f, Graphics.GetColorOfRGB(60, 100, 200), 4, 2);
				}
				for (int num63 = scrollValue_; num63 < scrollValue_ + 4; num63++)
				{
					if (num63 >= fighter.enchants_.Size())
					{
						break;
					}
					game.Fighter.Enchant enchant = (game.Fighter.Enchant)fighter.enchants_.ElementAt(num63);
					int num64 = (select_ == num63) ? AppData.COLOR_SELECT_TEXT : AppData.COLOR_FONT_BLACK;
					int num65 = num56;
					int num66 = num57 - 1;
					apdat_.DrawEnchantIcon(g, num65, num66, enchant);
					if (select_ == num63)
					{
						int num67 = num56 + 20;
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)(num67 - 1), (float)(num57 - 1), (float)(array6[7] - 10 - num67 + 2), 14f);
					}
					GameView.AddTouch(g, 13, num56 + 20 - 1, num57 - 1, array6[7] - 10 - (num56 + 20) + 2, 14, 131072 | num63);
					string text2 = enchant.GetName();
					if (enchant.skillId_ != -1)
					{
						data.SkillData skillData = apdat_.skillData_[enchant.skillId_];
						if (skillData.Check(1024))
						{
							string text3 = text2;
							text2 = string.Concat(new object[]
							{
								text3,
								"(",
								enchant.value_,
								")"
							});
						}
					}
					else
					{
						data.ItemData itemData4 = apdat_.itemData_[enchant.itemId_];
						if (itemData4.lunchPotentValue_ > 0)
						{
							string text3 = text2;
							text2 = string.Concat(new object[]
							{
								text3,
								"(",
								enchant.value_,
								")"
							});
						}
					}
					g.SetColor(num64);
					g.DrawString(text2, (float)(num56 + 20), (float)num57);
					if (enchant.turn_ != -1)
					{
						if (select_ != num63)
						{
							g.SetColor(60, 100, 200);
						}
						// The remaining turn count is shown only for item enchants and for skills
						// that are not bad enchants.
						if (enchant.skillId_ == -1 || apdat_.skillData_[enchant.skillId_].IsBadEnchant() == false)
						{
							if (Jp())
							{
								g.DrawString(LT("残り"), (float)(array6[7] - 10 - 34), (float)num57, 4);
							}
							g.DrawString(LT("ﾀｰﾝ"), (float)(array6[7] - 10), (float)num57, 4);
							g.SetColor(num64);
							g.DrawString((long)enchant.turn_, (float)(array6[7] - 10 - g.StringWidth(LT("ﾀｰﾝ")) - 5), (float)num57, 4);
						}
					}
					if (select_ == num63)
					{
						apdat_.resCom_.seb[2].Draw(g, (float)(num56 - 10), (float)(num57 + 6), apdat_.resCom_.img, -1);
					}
					num57 += 16;
				}
				num48 = GetBoxFooterY(array6[8]);
				if (select_ < fighter.enchants_.Size())
				{
					g.SetColor(60, 100, 200);
					game.Fighter.Enchant enchant2 = (game.Fighter.Enchant)fighter.enchants_.ElementAt(select_);
					// The selected enchant is removed, the status is recomputed, and a snapshot is
					// taken. The enchant is then put back at the same index and the status is
					// recomputed again. Each stat that differs between the two passes is that
					// enchant's effect. Both UpdateStatus calls must stay, so the fighter is left
					// with its real enchant list and status.
					fighter.enchants_.RemoveElementAt(select_);
					fighter.UpdateStatus(true);
					// Sized for 14 stats. The loop below writes fighter.status_.Length entries
					// into it, so that length must not be more than 14.
					int[] array8 = new int[14];
					for (int num68 = 0; num68 < fighter.status_.Length; num68++)
					{
						array8[num68] = fighter.GetStatus(num68);
					}
					fighter.enchants_.InsertElementAt(enchant2, select_);
					fighter.UpdateStatus(true);
					java.util.Vector vector = new java.util.Vector();
					for (int num69 = 0; num69 < fighter.status_.Length; num69++)
					{
						int status2 = fighter.GetStatus(num69);
						if (status2 != array8[num69])
						{
							vector.AddElement(new int[]
							{
								num69,
								array8[num69],
								status2
							});
						}
					}
					if (vector.Size() == 0)
					{
						g.DrawString2(enchant2.GetExplain(), 120f, (float)num48, 2);
					}
					else
					{
						for (int num70 = 0; num70 < vector.Size(); num70++)
						{
							int[] array9 = (int[])vector.ElementAt(num70);
							int[] evenlyDivisionArea2 = apdat_.GetEvenlyDivisionArea(array6[9], array6[7], 0, num70, vector.Size());
							int num71 = evenlyDivisionArea2[2];
							int num72 = array9[0];
							int num73 = array9[2] - array9[1];
							g.SetColor(30, 30, 30);
							g.DrawString(game.Fighter.STATUS_NAMES[num72], (float)num71, (float)num48, 4);
							g.SetColor(0, 0, 255);
							// Stat 13 is drawn in blue even when it drops. Every other stat is
							// drawn in red when its change is negative.
							if (num72 != 13 && num73 < 0)
							{
								g.SetColor(255, 0, 0);
							}
							// Adds a "+" for gains only. Negative numbers already carry their own
							// "-" sign, and zero never reaches here because only changed stats are
							// listed.
							g.DrawString(((num73 > 0) ? "+" : string.Empty) + num73, (float)(num71 + 2), (float)num48);
						}
					}
				}
			}
			else if (type_ == TYPE_ADVENTURE_PLAN || type_ == TYPE_ARENA_PLAN)
			{
				int num74 = 232;
				int num75 = 252;
				string text4 = LT("探検準備");
				int num76 = 4;
				if (type_ == TYPE_ARENA_PLAN)
				{
					num74 = 248;
					num75 = 186;
					text4 = LT("対戦準備");
					num76 = 0;
					if (enableInventory_)
					{
						num75 += 64;
					}
				}
				int[] array10 = DrawWindow(g, num74, num75 - 1, text4, num76, 17, 21, 4);
				int num77 = array10[9] + 10;
				int num78 = GetBoxHeaderY(array10[6]);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("機体・ﾊﾟｲﾛｯﾄをﾀｯﾁして編成しましょう"), 120f, (float)(num78 + 3), 2);
				num78 = array10[6] + 5;
				int num79 = 90;
				if (type_ == TYPE_ARENA_PLAN && enableInventory_ == false)
				{
					num79 += 13;
				}
				int[] array11 = null;
				data.Character ch = null;
				game.Airplane airplane2 = null;
				int num80 = 3;
				// A challenge area has 2 team slots, arena has 4, and everything else has 3. At 2
				// slots or fewer, the hangar is drawn at the other scale.
				if (area_ != null && area_.IsChallenge())
				{
					num80 = 2;
				}
				if (type_ == TYPE_ARENA_PLAN)
				{
					num80 = 4;
				}
				// int.MaxValue marks "no cursor". Whatever is selected last sets the position
				// where the cursor sprite is drawn after the loop.
				int num81 = int.MaxValue;
				int num82 = int.MaxValue;
				int[] array12 = null;
				int[] array13 = null;
				for (int num83 = 0; num83 < qlist1_.Length; num83++)
				{
					data.Character character = (qlist1_[num83][0] == -1) ? null : apdat_.characters_[qlist1_[num83][0]];
					game.Airplane airplane3 = (qlist1_[num83][1] == -1) ? null : ((game.Airplane)apdat_.airplanes_.ElementAt(qlist1_[num83][1]));
					int[] evenlyDivisionArea3 = apdat_.GetEvenlyDivisionArea(array10[9] + 5, array10[7] - 5, 2, num83, num80);
					int num84 = evenlyDivisionArea3[0];
					int num85 = evenlyDivisionArea3[1];
					g.SetColor(255, 255, 240);
					g.FillRect((float)(num84 - 1), (float)(num78 - 1), (float)(num85 - num84 + 2), (float)(num79 + 2));
					g.SetColor(AppData.COLOR_LINE);
					g.DrawRect2((float)(num84 - 1), (float)(num78 - 1), (float)(num85 - num84 + 2), (float)(num79 + 2));
					int num86 = num78;
					int num87 = num78 + num79;
					g.SetClip((float)(num84 + 1), (float)(num86 + 1), (float)(num85 - num84 - 2), (float)(num87 - num86 - 2));
					int num88 = 80;
					if (num80 <= 2)
					{
						num88 = 100;
					}
					int num89 = num87 - 25;
					DrawHanger(g, num84, num86, num85 - num84, num87 - num86, num89, (float)num88 / 100f, false);
					if (airplane3 != null)
					{
						apdat_.DrawAirplane(g, num84 + (num85 - num84) / 2 + 4, num89, 0, 2, airplane3, 0, null, 3, num88, true, 0, false);
					}
					if (selects_[0] == num83 && selects_[1] == 0)
					{
						g.SetRenderMode(1, 64, 191);
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)num84, (float)num86, (float)(num85 - num84), (float)(num87 - num86));
						g.SetRenderMode();
					}
					// The touch value packs the slot index and a part code: 0 for plane, 1 for
					// pilot, 2 for inventory, 3 for the start button. The other code reads
					// selects_ in the same form.
					int num90 = 983040 | BitUtil.Join((sbyte)num83, (sbyte)0);
					GameView.AddTouch(g, 4, num84 - 2, num86 - 2, num85 - num84 + 4, num87 - num86 + 4, num90, bririlin.unity.surface.TouchOption.Create(2).Margin(5, 5, 5, 5));
					if (selects_[0] == num83 && selects_[1] == 0)
					{
						array11 = new int[]
						{
							num84,
							num86,
							num85 - num84,
							num87 - num86
						};
						airplane2 = airplane3;
					}
					int num91 = 16;
					int num92 = 16;
					int num93 = num84;
					int num94 = num86;
					g.SetRenderMode(1, 128, 128);
					g.SetColor(0, 0, 0);
					g.FillRect((float)num93, (float)num94, (float)num91, (float)num92);
					g.SetRenderMode();
					g.SetColor(255, 255, 240);
					g.DrawRect2((float)num93, (float)num94, (float)num91, (float)num92);
					if (airplane3 != null)
					{
						apdat_.resCom_.DrawSeb(g, (float)(num93 + 1), (float)(num94 + 1), 117, airplane3.GetPlaneType());
						apdat_.DrawDurabilityGauge(g, num93 + num91 + 1, num86 + 2, num85 - 2 - (num93 + num91 + 1), airplane3, true);
					}
					if (selects_[0] == num83 && selects_[1] == 0)
					{
						g.SetRenderMode(1, 128, 128);
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)(num93 + 1), (float)(num94 + 1), (float)(num91 - 2), (float)(num92 - 2));
						g.SetRenderMode();
						num81 = num93 - 5;
						num82 = num94 + num92 / 2;
					}
					int num95 = 24;
					int num96 = 26;
					int num97 = num84;
					int num98 = num87 - num96;
					g.SetRenderMode(1, 128, 128);
					g.SetColor(0, 0, 0);
					g.FillRect((float)num97, (float)num98, (float)num95, (float)num96);
					g.SetRenderMode();
					g.SetColor(255, 255, 240);
					g.DrawRect2((float)num97, (float)num98, (float)num95, (float)num96);
					if (character != null)
					{
						g.ClipRect((float)(num97 + 1), (float)(num98 + 1), (float)(num95 - 2), (float)(num96 - 2), true);
						apdat_.DrawHuman(g, num97 + num95 / 2, num98 + num96 + 5, 2, apdat_.GetBodyFrame(2, loopCounter_), character.id_, 0, 0, -1);
						g.PopClip();
					}
					if (selects_[0] == num83 && selects_[1] == 1)
					{
						g.SetRenderMode(1, 128, 128);
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)(num97 + 1), (float)(num98 + 1), (float)(num95 - 2), (float)(num96 - 2));
						g.SetRenderMode();
						num81 = num97 - 5;
						num82 = num98 + num96 / 2;
					}
					g.ClearClip();
					// The touch guide arrows are only recorded here. They are drawn after all the
					// slots, so the next slot cannot paint over them.
					if (num83 == 1 && apdat_.touchGuide_[28][0] == 1 && apdat_.IsTopForm(this))
					{
						array12 = new int[]
						{
							num97 + num95 - 2 - loopCounter_ / 10 % 2,
							num98 + num96 / 2
						};
					}
					if (num83 == 0 && apdat_.touchGuide_[29][0] == 1 && apdat_.IsTopForm(this))
					{
						array13 = new int[]
						{
							num84 + (num85 - num84) / 2,
							num78 + 30 + loopCounter_ / 10 % 2
						};
					}
					num90 = (983040 | BitUtil.Join((sbyte)num83, (sbyte)1));
					GameView.AddTouch(g, 4, num97 - 1, num98 - 1, num95 + 2, num96 + 2, num90, bririlin.unity.surface.TouchOption.Create(4).Margin(5, 15, 1, 10));
					if (selects_[0] == num83 && selects_[1] == 1)
					{
						array11 = new int[]
						{
							num97,
							num98,
							num95,
							num96
						};
						ch = character;
					}
					int num99 = num84;
					int num100 = num87;
					int num101 = num85 - num84;
					int num102 = 20;
					if (type_ == TYPE_ARENA_PLAN)
					{
						num102--;
					}
					if (type_ == TYPE_ARENA_PLAN)
					{
						num99 -= 2;
					}
					g.SetColor(AppData.COLOR_LINE);
					g.FillRect((float)num99, (float)num100, (float)num101, 1f);
					for (int num103 = 0; num103 < 3; num103++)
					{
						apdat_.DrawIconMagazine(g, num99 + 2 + num103 * num102, num100 + 2, (airplane3 == null) ? null : airplane3.parts_[1][num103], true, true, true, null);
					}
					if (airplane3 != null)
					{
						GameView.AddTouch(g, 3, num99 + 2 - 1, num100 + 2 - 1, 63, 19, 983040 | BitUtil.Join((sbyte)num83, (sbyte)0), bririlin.unity.surface.TouchOption.Create(2048).Margin(0, 0, 0, 0).Keys(33554432));
					}
					qlist3_[num83][0] = num84 + (num85 - num84) / 2;
					qlist3_[num83][1] = num94 + 5;
					num84 += 2;
					num85 -= 2;
				}
				for (int num104 = 0; num104 < qlist1_.Length; num104++)
				{
					game.Airplane airplane4 = (qlist1_[num104][1] == -1) ? null : ((game.Airplane)apdat_.airplanes_.ElementAt(qlist1_[num104][1]));
					if (airplane4 != null)
					{
						int num105 = -1;
						// The overweight warning wins over the low-durability warning. Only one
						// bubble is shown for each plane.
						if (airplane4.IsWeightOver())
						{
							num105 = AppData.FUKIDASHI_WEIGHTOVER;
						}
						else if (airplane4.durability_ == 1)
						{
							num105 = AppData.FUKIDASHI_WARN_DURA;
						}
						if (num105 != -1)
						{
							apdat_.DrawFukidashi(g, (float)qlist3_[num104][0], (float)(qlist3_[num104][1] - loopCounter_ / 4 % 2), num105, loopCounter_);
						}
					}
				}
				if (array12 != null)
				{
					apdat_.resCom_.DrawSeb(g, (float)array12[0], (float)array12[1], 205, 0);
				}
				if (array13 != null)
				{
					apdat_.resCom_.DrawSeb(g, (float)array13[0], (float)array13[1], 205, 1);
				}
				num78 += num79 + 8 + 12 + 14;
				int num106 = num77 + 36 + 10 + (array10[7] - 10 - (num77 + 36 + 10)) / 2;
				if (enableInventory_)
				{
					int num107 = adventureInventory_.Length + 1;
					float num108 = 2f;
					// Inventory icons are drawn at double scale. 14*2 is 28 pixels, and the 0.01
					// guards against float rounding down.
					int num109 = (int)(14 * num108 + 0.01f);
					int num110 = num109 + 5;
					int num111 = apdat_.resGame_.seb[96].GetBoundingRect(0)[2] / 2;
					int num112 = apdat_.resGame_.seb[96].GetBoundingRect(1)[2] / 2;
					int num113 = (array10[10] - (num111 + num112)) / 3;
					int num114 = num78 - 8;
					int num115 = 50;
					for (int num116 = 0; num116 < 2; num116++)
					{
						int num117;
						int num118;
						if (num116 == 0)
						{
							num118 = num111;
							num117 = array10[9] + num113;
						}
						else
						{
							num118 = num112;
							num117 = array10[7] - num113 - num118;
						}
						g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
						apdat_.resGame_.DrawSebAnchor(g, (float)(num117 + num118 / 2), (float)(num114 - 5), 96, num116, 2);
						g.PopMatrix();
						int num119 = num114 + 15;
						if (num116 == 0)
						{
							// This centres the row of icons in the left column. The row is
							// (count-1) steps plus one icon wide.
							int num120 = num117 + num118 / 2 - ((adventureInventory_.Length - 1) * num110 + num109) / 2;
							for (int num121 = 0; num121 < adventureInventory_.Length; num121++)
							{
								int num122 = adventureInventory_[num121][0];
								bool flag2 = adventureInventory_[num121][1] == 1;
								if (selects_[0] == num121 && selects_[1] == 2)
								{
									g.SetColor(AppData.COLOR_SELECT_BG);
									g.FillRect((float)(num120 - 1), (float)(num119 - 1), (float)(num109 + 2), (float)(num109 + 2));
									num81 = num120 - 3;
									num82 = num119 + 6;
								}
								g.PushMatrix(Matrix.Scale(num108, num108, 0f, 0f));
								apdat_.DrawIcon(g, num120, num119, (num122 == -1) ? null : apdat_.itemData_[num122], true);
								g.PopMatrix();
								if (flag2)
								{
									g.PushFont(8);
									TextLayout.Draw(g, YEN(apdat_.itemData_[num122].GetPrice()), (float)(num120 - 2), (float)(num119 + num109 + 2), (float)(num109 + 4), 9f, Graphics.GetColorOfRGB(30, 30, 30), 0, 34);
									g.PopFont();
								}
								GameView.AddTouch(g, 3, num120 - 2, num119 - 2, num109 + 3, num109 + 3, 983040 | BitUtil.Join((sbyte)num121, (sbyte)2), bririlin.unity.surface.TouchOption.Create(2176));
								num120 += num110;
							}
						}
						else
						{
							int num122 = num117 + num118 / 2 - num109 / 2;
							// The lunch slot is usable only when flag 131072 is set. Otherwise it
							// shows the "preparing" label.
							if (apdat_.Check(131072L))
							{
								if (selects_[0] == adventureInventory_.Length && selects_[1] == 2)
								{
									g.SetColor(AppData.COLOR_SELECT_BG);
									g.FillRect((float)(num122 - 1), (float)(num119 - 1), (float)(num109 + 2), (float)(num109 + 2));
									num81 = num122 - 3;
									num82 = num119 + 6;
								}
								if (itemData_ != null)
								{
									g.PushMatrix(Matrix.Scale(num108, num108, 0f, 0f));
									apdat_.DrawIcon(g, num122, num119, itemData_, true);
									g.PopMatrix();
									if (value3_ == 1)
									{
										data.ItemData itemData5 = apdat_.itemData_[5];
										apdat_.DrawIcon(g, num117 + num118 - 10 - 14, num114 - 1, itemData5, false);
									}
									else
									{
										g.PushFont(8);
										TextLayout.Draw(g, YEN(itemData_.GetPrice()), (float)(num122 - 2), (float)(num119 + num109 + 2), (float)(num109 + 4), 9f, Graphics.GetColorOfRGB(30, 30, 30), 0, 34);
										g.PopFont();
									}
								}
								else
								{
									g.PushMatrix(Matrix.Scale(num108, num108, 0f, 0f));
									apdat_.DrawIcon(g, num122, num119, itemData_, true);
									g.PopMatrix();
									int num123 = num117 + 8;
									int num124 = num114 + num115 - 2;
									apdat_.DrawResident(g, num123, num124, 2, loopCounter_ / 10 % 2, apdat_.characters_[5]);
									bool flag3 = false;
									// Stops at the first present category-8 item, and takes its
									// new_ flag. Later items are not checked.
									for (int num125 = 0; num125 < apdat_.itemData_.Length && flag3 == false; num125++)
									{
										data.ItemData itemData6 = apdat_.itemData_[num125];
										if (itemData6 != null && itemData6.state_ != 0 && itemData6.category_ == 8)
										{
											flag3 = itemData6.new_;
										}
									}
									if (flag3)
									{
										apdat_.DrawFukidashi(g, (float)num123, (float)(num124 - 30), AppData.FUKIDASHI_NEW, loopCounter_);
									}
								}
								GameView.AddTouch(g, 3, num122 - 2, num119 - 2, num109 + 3, num109 + 3, 983040 | BitUtil.Join((sbyte)adventureInventory_.Length, (sbyte)2), bririlin.unity.surface.TouchOption.Create(2176));
							}
							else
							{
								g.PushFont(8);
								g.SetColor(60, 100, 200);
								g.DrawString(LT("準備中"), (float)(num122 + num109 / 2), (float)(num119 + num109 / 2 + 1), 34);
								g.PopFont();
								int num126 = num117 + 8;
								int num127 = num114 + num115 - 2;
								apdat_.DrawResident(g, num126, num127, 2, loopCounter_ / 10 % 2, apdat_.characters_[5]);
							}
						}
					}
				}
				if (num81 != int.MaxValue)
				{
					apdat_.resCom_.DrawSeb(g, (float)num81, (float)num82, 2);
				}
				if (enableInventory_)
				{
					num78 = array10[8] - 19;
					int num128 = 0;
					if (type_ == TYPE_ADVENTURE_PLAN)
					{
						num128 = ((quest_ != null) ? quest_.GetStaminaCost() : stage_.GetStaminaCost());
					}
					else
					{
						num128 = apdat_.GetArenaCost(arenaTeam_);
					}
					apdat_.DrawStamina(g, num77 + 10, num78 + 4, 0);
					// A cost of 0 or less is shown as "--". The normal number image is used when
					// the cost fits within save_.ints[25], and the other one when it does not.
					if (num128 <= 0)
					{
						g.SetColor(30, 30, 30);
						g.DrawString("--", 85f, (float)num78, 4);
					}
					else
					{
						int idx = (num128 <= (int)apdat_.save_.ints[25]) ? 164 : 165;
						apdat_.DrawNumImage(g, idx, (long)num128, 85f, (float)(num78 + 1), 0, 4);
					}
					g.SetColor(60, 100, 200);
					g.DrawString(LT("費用"), 110f, (float)num78);
					// The total cost adds up the departure cost, the lunch if it is paid in money,
					// and every inventory slot marked as bought. The total turns red when the
					// player cannot afford it.
					long num129 = 0L;
					if (stage_ != null)
					{
						num129 = stage_.GetDepartCost();
					}
					if (itemData_ != null && value3_ == 0)
					{
						num129 += itemData_.GetPrice();
					}
					for (int num130 = 0; num130 < adventureInventory_.Length; num130++)
					{
						if (adventureInventory_[num130][0] != -1 && adventureInventory_[num130][1] == 1)
						{
							num129 += apdat_.itemData_[adventureInventory_[num130][0]].GetPrice();
						}
					}
					g.SetColor(30, 30, 30);
					if (apdat_.CheckMoney(num129) == false)
					{
						g.SetColor(255, 0, 0);
					}
					g.DrawString((num129 <= 0L) ? "--" : YEN(num129), (float)(array10[7] - 20), (float)num78, 4);
				}
				num78 = GetBoxFooterY(array10[8]);
				string text5 = string.Empty;
				if (type_ == TYPE_ADVENTURE_PLAN)
				{
					// A challenge stage goes to the waiting room rather than departing straight
					// away.
					text5 = ((stage_ != null && stage_.IsChallenge()) ? LT("待合室へ") : LT("出発する"));
				}
				else
				{
					text5 = LT("出発する");
				}
				g.SetColor(30, 30, 30);
				int[] array14 = DrawCommand(g, text5, 120, num78, 2, selects_[0] == 0 && selects_[1] == 3, 10, selects_[0] == 0 && selects_[1] == 3);
				GameView.AddTouch(g, 2, array14[0], array14[1], array14[2], array14[3], 983040 | BitUtil.Join((sbyte)0, (sbyte)3), bririlin.unity.surface.TouchOption.Create(2));
			}
			else if (type_ == TYPE_LOGIN_NEWS)
			{
				if (value1_ == 0)
				{
					// The first pass, with value1_ at 0, only measures the text. It lays the text
					// out in a full-size window to find the height the notice needs, stores that
					// height in value1_, and then drops the layout. Later frames skip this step.
					int[] array15 = DrawWindow(g, 188, 233, string.Empty, 8, 8, 21, 16);
					int num131 = array15[10] - 20;
					int num132 = array15[11] - 16;
					// Rounds the text area down to a whole number of 14-pixel lines plus 10. For
					// example, 150 gives 150/14*14+10 = 150, which is not over 150, so it stays
					// 150. 145 gives 140+10 = 150, which is over 145, so it drops to 136.
					int num133 = num132 / 14 * 14 + 10;
					if (num133 > num132)
					{
						num133 -= 14;
					}
					num132 = num133;
					textLay_ = new TextLayout(false, false);
					textLay_.SetSize((float)num131, (float)num132);
					textLay_.SetFontSize(10);
					textLay_.SetLineSpace(4);
					textLay_.SetAnchor(2);
					textLay_.SetText(text_);
					value1_ = 233;
					int height = textLay_.GetHeight();
					// Short text shrinks the window. It loses the unused height, but never more
					// than 70.
					if (height < textLay_.GetRenderingHeight())
					{
						int val = textLay_.GetRenderingHeight() - height;
						value1_ -= AppData.Clamp(val, 0, 70);
					}
					textLay_ = null;
				}
				// Width and height ease in over 5 frames. The height grows from a tenth of value1_
				// up to value1_, so the window opens up from a thin strip.
				int num134 = Graph.Easing(18, 188, 5, frame_, 80);
				int num135 = Graph.Easing(value1_ / 10, value1_, 5, frame_, 80);
				int[] array16 = DrawWindow(g, num134, num135, LT("おしらせ"), 8, 8, 21, 4);
				int num136 = array16[9] + 10;
				int num137 = GetBoxHeaderY(array16[6]);
				if (mode_ == 1)
				{
					int num138 = array16[10] - 20;
					int num139 = array16[11] - 16;
					int num140 = num139 / 14 * 14 + 10;
					if (num140 > num139)
					{
						num140 -= 14;
					}
					num139 = num140;
					// The layout is built once, in mode 1, and kept so the scroll position can
					// reuse it on every frame.
					if (textLay_ == null)
					{
						textLay_ = new TextLayout(false, false);
						textLay_.SetSize((float)num138, (float)num139);
						textLay_.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
						textLay_.SetFontSize(10);
						textLay_.SetLineSpace(4);
						textLay_.SetAnchor(2);
						textLay_.SetText(text_);
						textLay_.Flush();
					}
					DrawScroll(g, array16, textLay_.GetHeight(), textLay_.GetRenderingHeight(), 0, -1);
					num137 = array16[6] + 10;
					textLay_.Draw(g, (float)(array16[9] + 10), (float)(array16[6] + 8), scrollValue_);
				}
				num137 = GetBoxFooterY(array16[8]);
				if (mode_ == 1)
				{
					g.SetColor(30, 30, 30);
					int[] array17 = DrawCommand(g, LT("了解"), 120, num137, 2, true, 10, false);
					GameView.AddTouch(g, 2, array17[0], array17[1], array17[2], array17[3]);
				}
				if (mode_ == 1)
				{
					apdat_.DrawAbfaraBanner(g);
				}
			}
			else
			{
				_draw5(g);
			}
		}
	}
}
