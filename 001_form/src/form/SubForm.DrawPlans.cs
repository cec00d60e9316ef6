/*
 * Draws one of several SubForm screens, chosen by type_. The screens are: stat-point allocation
 * for training, the animated training run, the lunch list, a fighter's status and enchants, the
 * sortie or arena team setup, and login news. Any other type falls through to _draw5. Each branch
 * calls DrawWindow and reads box bounds from the returned array: index 6 top, 7 right, 8 bottom, 9
 * left, 10 width, 11 height. It then draws content and registers tap areas with GameView.AddTouch.
 * The branches read state prepared elsewhere in the class (list1_, list2_, qlist1_, selects_,
 * mode_, frame_, loopCounter_, scrollValue_). Some branches also write back into the class:
 * qlist2_ and qlist3_ positions, value1_ and textLay_ for news, item read_ flags, and the
 * fighter's enchant list, which is altered and restored.
 */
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
		private void _draw4b(Graphics g)
		{
			if (type_ == TYPE_POWERUP_CHARA_PLAN)
			{
				// Window height is 189 plus 2 pixels per entry of MAIN_STATUS, so four stats would
				// give 197.
				int[] rect = DrawWindow(g, 218, 189 + data.Character.MAIN_STATUS.Length * 2, LT("特別指導"), 8, 24, 21, 4);
				int left = rect[9] + 10;
				int y = GetBoxHeaderY(rect[6]);
				y = GetBoxHeaderY(rect[6]);
				left = rect[9] + 8;
				g.SetColor(60, 100, 200);
				g.DrawString(LT("鍛えたい能力へ割り振りましょう"), 120f, (float)y, 2);
				y = rect[6] + 8;
				int statX = rect[9] + 10;
				int rowY = y;
				int rowH = 21;
				int dividerX = 140;
				g.SetColor(AppData.COLOR_LINE);
				// The divider at x 140 splits each row. The left side holds the icon, name,
				// current value, gauge and pending boost. The right side holds the allocation box
				// and its arrows.
				g.DrawLine((float)dividerX, (float)(rect[6] + 4), (float)dividerX, (float)(rect[8] - 5), 1f);
				for (int i = 0; i < data.Character.MAIN_STATUS.Length; i++)
				{
					int statId = data.Character.MAIN_STATUS[i];
					// The gauge runs from statX to 8 pixels left of the divider, and the
					// powerupStatus_ number below is right-aligned against that same point.
					apdat_.DrawPowerupGauge(g, statX, rowY + 12 + 1, dividerX - 8 - statX, chara_, statId);
					apdat_.resCom_.DrawSeb(g, (float)statX, (float)(rowY - 1), 86, data.Character.STATUSICONS[statId]);
					g.SetColor(60, 100, 200);
					g.DrawString(data.Character.STATUSNAME[statId], (float)(statX + 18), (float)rowY);
					apdat_.DrawNumImage(g, 35, (long)chara_.GetStatus(statId), (float)(statX + 74), (float)(rowY + 1), 0, 4);
					apdat_.DrawNumImage(g, 167, (long)chara_.powerupStatus_[statId], (float)(dividerX - 8), (float)(rowY + 4), 0, 4);
					int boxW = 28;
					// The allocation box is 28 pixels wide and ends 18 pixels inside the window's
					// right edge. Its x does not depend on the row, so all boxes line up.
					int boxX = rect[7] - 18 - boxW;
					int boxY = rowY + 3;
					// Here select_ holds a row index 0..n-1, and 8 means the start button. list1_
					// is indexed by statId while the highlight and the touch arguments use the row
					// i.
					if (select_ == i)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)boxX, (float)(boxY - 1), (float)boxW, 14f);
					}
					apdat_.resCom_.DrawSebAnchor(g, (float)(dividerX + 8), (float)boxY, 106, 0);
					// The left arrow exists only while this stat has allocated points, and the
					// right arrow only while save_.ints[15] is positive. loopCounter_ / 5 % 2
					// gives 0 for counters 0-4 and 1 for 5-9, so each arrow nudges one pixel
					// outward every five frames. Ids 27 and 28 and the 0/1 argument tell the
					// arrows apart. Both carry 131072 | i.
					if (0 < list1_[statId])
					{
						GameView.AddTouch(g, 27, boxX - 2 - loopCounter_ / 5 % 2, boxY + 5, apdat_.resCom_.seb[44], 0, 131072 | i);
					}
					if (0 < (int)apdat_.save_.ints[15])
					{
						GameView.AddTouch(g, 28, boxX + boxW + 2 + loopCounter_ / 5 % 2, boxY + 5, apdat_.resCom_.seb[44], 1, 131072 | i);
					}
					apdat_.DrawNumImage(g, 38, (long)list1_[statId], (float)(boxX + boxW / 2), (float)boxY, 0, 2);
					rowY += rowH;
				}
				y = GetBoxFooterY(rect[8]);
				apdat_.DrawResident(g, rect[9] + 1, y + 14, 2, loopCounter_ / 11 % 2, apdat_.characters_[11]);
				apdat_.DrawHuman(g, rect[7] - 1, y + 14, 3, apdat_.GetBodyFrame(3, loopCounter_), chara_, 0, 0, -1);
				// The sum covers every entry of list1_, not only the MAIN_STATUS ids.
				int assigned = 0;
				for (int j = 0; j < list1_.Length; j++)
				{
					assigned += list1_[j];
				}
				// Grey text marks the start button as idle when nothing is assigned. In that case
				// no touch is registered for it either.
				if (assigned == 0)
				{
					g.SetColor(128, 128, 128);
				}
				else
				{
					g.SetColor(30, 30, 30);
				}
				int[] button = DrawCommand(g, LT("スタート"), 120, y, 2, select_ == 8, 5, select_ == 8);
				if (assigned > 0)
				{
					// 131080 equals 131072 | 8, the same pattern the rows use, with 8 matching the
					// select_ == 8 button.
					GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3], 131080, bririlin.unity.surface.TouchOption.Create(2));
				}
			}
			else if (type_ == TYPE_POWERUP_CHARA_EXEC)
			{
				// The whole training-run scene is skipped while another form sits above this one.
				if (apdat_.IsTopForm(this) == false)
				{
					return;
				}
				int[] rect = DrawWindow(g, 218, 186, LT("特別指導"), 8, 8, 8, 0);
				int left = rect[9] + 10;
				int y = GetBoxHeaderY(rect[6]);
				y = GetBoxHeaderY(rect[6]);
				left = rect[9] + 10;
				int viewX = rect[9];
				int viewY = rect[6];
				int viewW = rect[10];
				int viewH = 80;
				// The scene lives in an 80-pixel strip at the top of the box. Everything up to
				// ClearClip is cut to it.
				g.SetClip((float)viewX, (float)viewY, (float)viewW, (float)viewH);
				// baseY minus layerRise (180) gives viewY + 70, so the scenery layers start 10
				// pixels above the strip bottom before their own lifts.
				int baseY = viewY + viewH + 170;
				int scroll = list1_[0];
				int tileW = apdat_.resRunway_.seb[0].GetBoundingRect(0)[2];
				// Sprite 0 tiles along the strip bottom without scrolling. The ground layer below
				// scrolls at the full list1_[0] distance.
				for (int k = viewX; k < viewX + viewW; k += tileW)
				{
					apdat_.resRunway_.DrawSeb(g, (float)k, (float)(viewY + viewH), 0, 0);
				}
				tileW = apdat_.resRunway_.seb[3].GetBoundingRect(0)[2];
				int layerRise = 180;
				// Starting at viewX - scroll % tileW - tileW places the first tile left of the
				// clip, so the loop covers the width with no gap. For example, tileW 64 and scroll
				// 100 give a start of viewX - 36 - 64.
				for (int l = viewX - scroll % tileW - tileW; l < viewX + viewW; l += tileW)
				{
					apdat_.resRunway_.DrawSeb(g, (float)l, (float)baseY, 3, 0);
				}
				// Per layer, m0 moves at 20% and sits at viewY + 18, m1 at 25% and viewY + 30, m2
				// and m3 at 50% and viewY + 50, and m4 at 100% and viewY + 70.
				for (int m = 0; m < 5; m++)
				{
					int speed = 100;
					int layerY = baseY - layerRise;
					if (m == 0)
					{
						speed = 20;
						layerY -= 52;
					}
					else if (m == 1)
					{
						speed = 25;
						layerY -= 40;
					}
					else if (m == 2)
					{
						speed = 50;
						layerY -= 20;
					}
					else if (m == 3)
					{
						speed = 50;
						layerY -= 20;
					}
					else if (m == 4)
					{
						speed = 100;
					}
					tileW = apdat_.resRunway_.seb[4].GetBoundingRect(m)[2];
					if (m == 3)
					{
						tileW += 40;
					}
					// Each layer scrolls at speed/100 of the ground speed, which gives
					// a parallax effect. Layer 3 gets 40 extra pixels of spacing between its
					// tiles.
					for (int n = viewX - scroll * speed / 100 % tileW - tileW; n < viewX + viewW; n += tileW)
					{
						apdat_.resRunway_.DrawSeb(g, (float)n, (float)layerY, 4, m);
					}
				}
				// list1_[1] and list1_[2] are x offsets from the centre x 120, and list1_[3] is
				// the point counter. list2_[0..1] pick the character's pose and list2_[3..4] the
				// trainer sprite.
				int charaX = 120 + list1_[1];
				int trainerX = 120 + list1_[2];
				int points = list1_[3];
				int trainerY = viewY + viewH - 5;
				apdat_.resGame_.DrawSeb(g, (float)trainerX, (float)trainerY, list2_[3], list2_[4]);
				int charaY = viewY + viewH - 5;
				apdat_.DrawHuman(g, charaX, charaY, list2_[0], list2_[1], chara_, 0, 0, -1);
				// The aura bubble shows only in mode 2, only for the first 30 frames, and only
				// when useAuraType_ is 1.
				if (mode_ == 2 && chara_.useAuraType_ == 1 && frame_ < 30)
				{
					apdat_.DrawFukidashi(g, (float)charaX, (float)(charaY - 35), AppData.FUKIDASHI_AURA, frame_);
				}
				// list1_[5] of -1 means no trainer bubble. Otherwise it is the bubble id, drawn at
				// frame list1_[6].
				if (list1_[5] != -1)
				{
					apdat_.DrawFukidashi(g, (float)trainerX, (float)(trainerY - 40), list1_[5], list1_[6]);
				}
				// In mode 5 the reaction bubble follows list1_[7]: 0, 1 and 2 each pick one, and
				// other values draw none.
				if (mode_ == 5)
				{
					if (list1_[7] == 0)
					{
						apdat_.DrawFukidashi(g, (float)charaX, (float)(charaY - 35), AppData.FUKIDASHI_TSUKARETA, frame_);
					}
					else if (list1_[7] == 1)
					{
						apdat_.DrawFukidashi(g, (float)charaX, (float)(charaY - 35), AppData.FUKIDASHI_YATTA, frame_);
					}
					else if (list1_[7] == 2)
					{
						apdat_.DrawFukidashi(g, (float)charaX, (float)(charaY - 35), AppData.FUKIDASHI_YOKUDEKITA, frame_);
					}
				}
				g.ClearClip();
				g.SetColor(68, 19, 21);
				// The frame is drawn after ClearClip and one pixel outside the strip, so the clip
				// does not cut its edges.
				g.DrawRect2((float)(viewX - 1), (float)(viewY - 1), (float)(viewW + 2), (float)(viewH + 2));
				if (mode_ >= 1)
				{
					// The counter rests 7 pixels below the strip top. In mode 1 its y eases in two
					// stages split at frame 10, first between counterY + 40 and counterY - 10,
					// then between counterY - 10 and counterY.
					int counterY = viewY + 7;
					if (mode_ == 1)
					{
						if (frame_ < 10)
						{
							counterY = Graph.Easing(counterY + 40, counterY - 10, 10, frame_, 80);
						}
						else
						{
							counterY = Graph.Easing(counterY - 10, counterY, 5, frame_ - 10, -80);
						}
					}
					if (points > 0)
					{
						int pointsY = counterY;
						// From frame 5 of mode 2, while list1_[4] differs from list1_[3], frame_ %
						// 2 * 2 alternates 0 and 2. This makes the counter jitter by 2 pixels.
						if (mode_ == 2 && frame_ >= 5 && list1_[4] != list1_[3])
						{
							pointsY -= frame_ % 2 * 2;
						}
						apdat_.resCom_.DrawSebAnchor(g, (float)(charaX - 2), (float)pointsY, 106, 0, 4);
						apdat_.DrawNumImage(g, 38, (long)points, (float)charaX, (float)pointsY, 0, 0);
					}
					if (mode_ == 3)
					{
						int effectFrame = frame_ / 2;
						if (effectFrame < apdat_.resEffect_.seb[131].GetMaxFrame())
						{
							apdat_.resEffect_.DrawSeb(g, (float)charaX, (float)(counterY + 5), 131, effectFrame);
						}
					}
					// The counter's anchor is stored in qlist2_[8], next to the per-stat icon
					// positions written into qlist2_ below.
					qlist2_[8][0] = charaX;
					qlist2_[8][1] = counterY + 5;
				}
				// rect[6] is moved to 5 pixels under the strip, so the lower box and its stat
				// columns use the new top. baseY is reused as that row's y.
				rect[6] = viewY + viewH + 5;
				apdat_.DrawBox(g, rect[9], rect[6], rect[7], rect[8]);
				baseY = rect[6] + 10;
				layerRise = rect[9] + 10;
				for (int statIndex = 0; statIndex < data.Character.MAIN_STATUS.Length; statIndex++)
				{
					int statId = data.Character.MAIN_STATUS[statIndex];
					// The box width, inset 5 pixels on each side, is split into one cell per stat.
					// Index 2 of each result is the x on which the icon, value and gauge are
					// centred.
					int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(rect[9] + 5, rect[7] - 5, 0, statIndex, data.Character.MAIN_STATUS.Length);
					int statY = baseY;
					apdat_.resCom_.DrawSebAnchor(g, (float)evenlyDivisionArea[2], (float)(statY - 1), 86, data.Character.STATUSICONS[statId], 2);
					// The icon position is kept in qlist2_ because the spark effect below is drawn
					// from it.
					qlist2_[statId][0] = evenlyDivisionArea[2];
					qlist2_[statId][1] = statY + 5;
					statY += 16;
					int valueY = statY + 1;
					// qlist1_[statId][3] is a per-stat animation step. Step 1 lifts the value 2
					// pixels and step 2 lifts it 1 pixel. Steps 1 and 2 also redraw it under
					// SetRenderMode(1, 255, 255). Steps 1-4 show sprite 54 at rect[8] - 20 minus
					// ClampMax(step - 1, 2): step 1 gives 0, step 2 gives 1, steps 3 and 4 give 2.
					// Step 0 draws none of these.
					if (qlist1_[statId][3] != 0)
					{
						if (qlist1_[statId][3] == 1)
						{
							valueY -= 2;
						}
						if (qlist1_[statId][3] == 2)
						{
							valueY--;
						}
					}
					apdat_.DrawNumImage(g, 35, (long)chara_.GetStatus(statId), (float)evenlyDivisionArea[2], (float)valueY, 0, 2);
					if (qlist1_[statId][3] != 0 && qlist1_[statId][3] < 3)
					{
						g.SetRenderMode(1, 255, 255);
						apdat_.DrawNumImage(g, 35, (long)chara_.GetStatus(statId), (float)evenlyDivisionArea[2], (float)valueY, 0, 2);
						g.SetRenderMode();
					}
					statY += 12;
					int gaugeW = 20;
					apdat_.DrawPowerupGauge(g, evenlyDivisionArea[2] - gaugeW / 2, statY, gaugeW, chara_, statId);
					// qlist1_[statId][1] holds the spark frame plus one, so 0 means no spark.
					// Drawing stops once the frame reaches sprite 154's frame count.
					if (qlist1_[statId][1] != 0)
					{
						int sparkFrame = qlist1_[statId][1] - 1;
						if (sparkFrame < apdat_.resCom_.seb[154].GetMaxFrame())
						{
							apdat_.resCom_.DrawSeb(g, (float)qlist2_[statId][0], (float)qlist2_[statId][1], 154, sparkFrame);
						}
					}
					if (qlist1_[statId][3] != 0 && qlist1_[statId][3] < 5)
					{
						apdat_.resCom_.DrawSebAnchor(g, (float)evenlyDivisionArea[2], (float)(rect[8] - 20 - AppData.ClampMax(qlist1_[statId][3] - 1, 2)), 54, 0, 2);
					}
				}
				int topY = viewY + 5;
				topY += 14;
				// ary1_ holds int[] entries with x at index 1 and y at index 2. Their shared
				// animation frame cycles as loopCounter_ modulo sprite 48's frame count.
				for (int bulletIndex = 0; bulletIndex < ary1_.Size(); bulletIndex++)
				{
					int[] bullet = (int[])ary1_.ElementAt(bulletIndex);
					apdat_.resBullet_.DrawSebAnchor(g, (float)bullet[1], (float)bullet[2], 48, loopCounter_ % apdat_.resBullet_.seb[48].GetMaxFrame(), 34);
				}
				y = GetBoxFooterY(rect[8]);
				// The footer y from GetBoxFooterY is overwritten, so the result message sits 20
				// pixels above the box bottom.
				y = rect[8] - 20;
				if (mode_ == 5)
				{
					string message = string.Empty;
					// Any list1_[7] other than 0 or 1 picks the large-increase message. The bubble
					// above draws only for exactly 2.
					if (list1_[7] == 0)
					{
						message = LT("経験を積みました");
					}
					else if (list1_[7] == 1)
					{
						message = LT("能力がアップしました!!");
					}
					else
					{
						message = LT("能力が大幅にアップしました!!");
					}
					g.SetColor(60, 100, 200);
					g.DrawString(message, 120f, (float)y, 2);
					// Sprite 42 advances one frame on each draw call before it is drawn just
					// outside the box's lower-right corner.
					apdat_.resCom_.seb[42].Frame();
					apdat_.resCom_.seb[42].Draw(g, (float)(rect[7] - 5), (float)(rect[8] + 5), apdat_.resCom_.img, -1);
				}
				GameView.AddTouch(2);
			}
			else if (type_ == TYPE_LUNCH_SELECT)
			{
				int[] rect = DrawWindow(g, 218, 192, LT("お弁当の選択"), 8, 24, 21, 4);
				int left = rect[9] + 10;
				int y = GetBoxHeaderY(rect[6]);
				// DrawScroll receives the list length and 5 visible rows. scrollValue_ is the
				// first visible row.
				DrawScroll(g, rect, list1_.Length, 5, 0, 131072);
				int rowH = 17;
				apdat_.DrawResident(g, rect[9] + 8, y + 14, 1, 1, apdat_.characters_[5]);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("どれを持っていきますか？"), 120f, (float)y, 2);
				y = rect[6] + 8;
				// With 7 entries and scrollValue_ 4, rows 4, 5 and 6 are drawn and the loop breaks
				// at 7.
				for (int row = scrollValue_; row < scrollValue_ + 5; row++)
				{
					if (row >= list1_.Length)
					{
						break;
					}
					data.ItemData itemData = null;
					// An entry of -1 is the cancel row. It has no item, so only its text and touch
					// area are drawn.
					if (list1_[row] != -1)
					{
						itemData = apdat_.itemData_[list1_[row]];
					}
					bool selected = select_ == row;
					int textColor = selected ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
					if (selected)
					{
						int fromX = left + 20;
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)(fromX - 1), (float)(y - 1), (float)(rect[7] - 10 - fromX + 2), 14f);
					}
					GameView.AddTouch(g, 13, left + 20 - 1, y - 1, rect[7] - 10 - (left + 20) + 2, 14, 131072 | row);
					if (itemData == null)
					{
						g.SetColor(textColor);
						g.DrawString(LT("キャンセルする"), (float)(left + 20), (float)y, 17);
					}
					else
					{
						apdat_.DrawIcon(g, left, y - 3, itemData, false);
						g.SetColor(textColor);
						g.DrawString(itemData.name_, (float)(left + 20), (float)y, 17);
						// The right-side label is chosen in this order: the lunch already chosen
						// (itemData_), then state_ 4 in grey, then the price when value3_ is 0,
						// and otherwise the icon of itemData_[5].
						if (itemData == itemData_)
						{
							if (selected == false)
							{
								g.SetColor(0, 0, 255);
							}
							g.DrawString(LT("選択中"), (float)(rect[7] - 10), (float)y, 4);
						}
						else if (itemData.state_ == 4)
						{
							g.SetColor(128, 128, 128);
							g.DrawString(LT("準備中"), (float)(rect[7] - 10), (float)y, 4);
						}
						else if (value3_ == 0)
						{
							long price = itemData.GetPrice();
							// The price is checked together with value1_, so it turns red when
							// CheckMoney rejects the sum. For example, price 300 with value1_ 500
							// is checked as 800.
							if (apdat_.CheckMoney(price + value1_) == false)
							{
								g.SetColor(255, 0, 0);
							}
							g.DrawString(YEN(price), (float)(rect[7] - 10), (float)y, 4);
						}
						else
						{
							data.ItemData payItem = apdat_.itemData_[5];
							apdat_.DrawIcon(g, rect[7] - 10 - 14, y - 1, payItem, false);
						}
						if (itemData.new_)
						{
							apdat_.DrawNew(g, left - 6, y - 2, 0, 0.67f);
						}
						// Drawing a row sets read_ on its item, so every item that scrolls into
						// view gets marked.
						itemData.read_ = true;
					}
					if (selected)
					{
						apdat_.resCom_.seb[2].Draw(g, (float)(left - 10), (float)(y + 6), apdat_.resCom_.img, -1);
					}
					y += rowH;
				}
				y = rect[8] - 21 - 18;
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine((float)(rect[9] + 2), (float)y, (float)(rect[7] - 3), (float)y, 1f);
				y += 4;
				// The 28-pixel description between the ruled line and the footer appears only when
				// select_ points at a real item. Cancel rows and an out-of-range select_ show
				// nothing there.
				if (select_ < list1_.Length && list1_[select_] != -1)
				{
					data.ItemData current = apdat_.itemData_[list1_[select_]];
					int explainH = 28;
					TextLayout.Draw(g, current.explain_, (float)(rect[9] + 5), (float)y, (float)(rect[7] - rect[9] - 10), (float)explainH, Graphics.GetColorOfRGB(30, 30, 30), 4, 34);
				}
				y = GetBoxFooterY(rect[8]);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("タッチで設定します"), 120f, (float)y, 2);
			}
			else if (type_ == TYPE_FIGHTER_STATUS)
			{
				// page_ and fighters_.Length drive the window's paging. The header's plane and
				// pilot come from fighter_, while slots, bars and enchants come from
				// fighters_[page_].
				int[] rect = DrawWindow(g, 218, 186, LT("機体の状態"), 8, 24, 21, 4, page_, fighters_.Length);
				int left = rect[9] + 10;
				int y = GetBoxHeaderY(rect[6]);
				game.Fighter fighter = fighters_[page_];
				game.Airplane airplane = fighter_.airplane_;
				data.Character pilot = fighter_.pilot_;
				apdat_.resCom_.DrawSeb(g, (float)rect[9], (float)(y - 1), 117, airplane.GetPlaneType());
				g.SetColor(60, 100, 200);
				g.DrawText(airplane.GetName(), (float)(rect[9] + 20), (float)y, 95f, 0);
				if (fighter != null)
				{
					// Each entry of parts_[1] is drawn as a magazine icon, 23 pixels apart
					// starting at x 151.
					for (int slot = 0; slot < fighter.airplane_.parts_[1].Length; slot++)
					{
						game.Parts parts = fighter.airplane_.parts_[1][slot];
						int slotX = 151 + slot * 23;
						apdat_.DrawIconMagazine(g, slotX, y - 2, parts, true, true, true, null);
					}
				}
				DrawScroll(g, rect, fighter.enchants_.Size(), 4, 0, 131072);
				int viewX = rect[9] + 3;
				int viewY = rect[6] + 3;
				int viewW = 100;
				int viewH = 46;
				// After the viewport rect is set, the view rect is read back. The drawing origin
				// is its centre shifted by the camera: x minus camera[0], y plus camera[2] minus
				// camera[1].
				viewport_.SetViewportRect(viewX, viewY, viewW, viewH);
				int[] viewRect = viewport_.GetViewRect();
				float[] camera = viewport_.GetCamera();
				int screenX = (int)(viewRect[0] + viewRect[2] / 2 - (double)camera[0]);
				int screenY = (int)(viewRect[1] + viewRect[3] / 2 + (double)camera[2] - (double)camera[1]);
				g.SetClip((float)viewX, (float)viewY, (float)viewW, (float)viewH);
				// The background, unit and vapour calls come between ClearZSortObjects and Zsort,
				// so all of their objects are sorted together and drawn inside the clip.
				apdat_.ClearZSortObjects();
				apdat_.RenderZBackGround(viewport_, apdat_.field_, loopCounter_);
				if (fighter_ != null)
				{
					unit_.fighter_.Render(screenX, screenY);
				}
				apdat_.RenderVapour(viewport_, screenX, screenY);
				apdat_.Zsort(0);
				apdat_.DrawZSortObjects(g, 0, false);
				g.ClearClip();
				g.SetColor(AppData.COLOR_LINE);
				g.DrawLine((float)(viewX + viewW), (float)viewY, (float)(viewX + viewW), (float)(viewY + viewH), 1f);
				g.DrawLine((float)(rect[9] + 2), (float)(viewY + viewH), (float)(rect[7] - 3), (float)(viewY + viewH), 1f);
				int infoX = viewX + viewW + 8;
				int infoY = viewY + 8;
				apdat_.DrawHuman(g, infoX + 8, infoY + 12, 1, 2, pilot, 0, 0, -1);
				g.SetColor(60, 100, 200);
				g.DrawText(pilot.name_, (float)(infoX + 20), (float)infoY, 72f, 0);
				infoY += 18;
				// Two bars are drawn, with ids from StatusBox.STATUSTABLE[0..1] and icon and
				// number sprites from STATUSSEB. limit is set equal to max. Status id 0 at or
				// below zero swaps its bar for the durability gauge.
				for (int bar = 0; bar < 2; bar++)
				{
					int barX = rect[7] - 70;
					int statusId = game.StatusBox.STATUSTABLE[bar];
					int status = fighter.GetStatus(statusId);
					int[] icons = game.StatusBox.STATUSSEB[bar];
					int max = fighter.GetStatusLimit(statusId)[1];
					int limit = max;
					if (statusId == 0 && status <= 0)
					{
						apdat_.DrawDurabilityGauge(g, rect[7] - 24, infoY - 3, rect[7] - 24 - (infoX + 3), fighter.airplane_, true, 4);
					}
					else
					{
						apdat_.resField_.DrawSeb(g, (float)(infoX + 3), (float)infoY, icons[0]);
						game.StatusBox.DrawStatusBar(g, infoX + 20, infoY + 1, status, max, limit, statusId);
						apdat_.DrawNumImage(g, icons[1], (long)status, (float)(rect[7] - 24), (float)infoY, 0, 4);
					}
					infoY += 10;
				}
				infoX = rect[9] + 10;
				infoY = viewY + viewH + 8;
				// With no enchants the placeholder text shows, and the list loop below breaks on
				// its first pass.
				if (fighter.enchants_.Size() == 0)
				{
					g.SetColor(60, 100, 200);
					TextLayout.Draw(g, LT("強化・弱体化の情報が\nここには表示されます"), (float)rect[9], (float)infoY, (float)rect[10], 28f, Graphics.GetColorOfRGB(60, 100, 200), 4, 2);
				}
				for (int index = scrollValue_; index < scrollValue_ + 4; index++)
				{
					if (index >= fighter.enchants_.Size())
					{
						break;
					}
					game.Fighter.Enchant enchant = (game.Fighter.Enchant)fighter.enchants_.ElementAt(index);
					int textColor = (select_ == index) ? AppData.COLOR_SELECT_TEXT : AppData.COLOR_FONT_BLACK;
					int iconX = infoX;
					int iconY = infoY - 1;
					apdat_.DrawEnchantIcon(g, iconX, iconY, enchant);
					if (select_ == index)
					{
						int fromX = infoX + 20;
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)(fromX - 1), (float)(infoY - 1), (float)(rect[7] - 10 - fromX + 2), 14f);
					}
					GameView.AddTouch(g, 13, infoX + 20 - 1, infoY - 1, rect[7] - 10 - (infoX + 20) + 2, 14, 131072 | index);
					string name = enchant.GetName();
					// A skill enchant gets its value appended when the skill passes Check(1024).
					// An item enchant gets it when the item's lunchPotentValue_ is positive. Name
					// "X" with value_ 3 becomes "X(3)".
					if (enchant.skillId_ != -1)
					{
						data.SkillData skillData = apdat_.skillData_[enchant.skillId_];
						if (skillData.Check(1024))
						{
							string baseName = name;
							name = string.Concat(new object[]
							{
								baseName,
								"(",
								enchant.value_,
								")"
							});
						}
					}
					else
					{
						data.ItemData lunch = apdat_.itemData_[enchant.itemId_];
						if (lunch.lunchPotentValue_ > 0)
						{
							string baseName = name;
							name = string.Concat(new object[]
							{
								baseName,
								"(",
								enchant.value_,
								")"
							});
						}
					}
					g.SetColor(textColor);
					g.DrawString(name, (float)(infoX + 20), (float)infoY);
					// A turn_ of -1 hides the turn count, and so does a skill flagged
					// IsBadEnchant. The remaining-turns prefix is drawn only when Jp() is true.
					if (enchant.turn_ != -1)
					{
						if (select_ != index)
						{
							g.SetColor(60, 100, 200);
						}
						if (enchant.skillId_ == -1 || apdat_.skillData_[enchant.skillId_].IsBadEnchant() == false)
						{
							if (Jp())
							{
								g.DrawString(LT("残り"), (float)(rect[7] - 10 - 34), (float)infoY, 4);
							}
							g.DrawString(LT("ﾀｰﾝ"), (float)(rect[7] - 10), (float)infoY, 4);
							g.SetColor(textColor);
							// The number is right-aligned to sit 5 pixels left of the turn label,
							// using that label's measured width.
							g.DrawString((long)enchant.turn_, (float)(rect[7] - 10 - g.StringWidth(LT("ﾀｰﾝ")) - 5), (float)infoY, 4);
						}
					}
					if (select_ == index)
					{
						apdat_.resCom_.seb[2].Draw(g, (float)(infoX - 10), (float)(infoY + 6), apdat_.resCom_.img, -1);
					}
					infoY += 16;
				}
				y = GetBoxFooterY(rect[8]);
				// To preview the selected enchant, the code removes it, runs UpdateStatus(true),
				// records every status, reinserts it at the same index and runs UpdateStatus(true)
				// again. The second update restores the fighter's full status before the "with"
				// values are read. Each status that differs is stored as [id, without, with].
				if (select_ < fighter.enchants_.Size())
				{
					g.SetColor(60, 100, 200);
					game.Fighter.Enchant selected = (game.Fighter.Enchant)fighter.enchants_.ElementAt(select_);
					fighter.enchants_.RemoveElementAt(select_);
					fighter.UpdateStatus(true);
					// withoutStats has 14 slots and is filled for each entry of status_.
					int[] withoutStats = new int[14];
					for (int s = 0; s < fighter.status_.Length; s++)
					{
						withoutStats[s] = fighter.GetStatus(s);
					}
					fighter.enchants_.InsertElementAt(selected, select_);
					fighter.UpdateStatus(true);
					java.util.Vector changes = new java.util.Vector();
					for (int s = 0; s < fighter.status_.Length; s++)
					{
						int value = fighter.GetStatus(s);
						if (value != withoutStats[s])
						{
							changes.AddElement(new int[]
							{
								s,
								withoutStats[s],
								value
							});
						}
					}
					if (changes.Size() == 0)
					{
						g.DrawString2(selected.GetExplain(), 120f, (float)y, 2);
					}
					else
					{
						for (int c = 0; c < changes.Size(); c++)
						{
							int[] change = (int[])changes.ElementAt(c);
							// Each change gets its own cell across the window width. The name is
							// right-aligned ending at the cell x, and the signed difference starts
							// 2 pixels right of it.
							int[] area = apdat_.GetEvenlyDivisionArea(rect[9], rect[7], 0, c, changes.Size());
							int cx = area[2];
							int statId = change[0];
							int diff = change[2] - change[1];
							g.SetColor(30, 30, 30);
							g.DrawString(game.Fighter.STATUS_NAMES[statId], (float)cx, (float)y, 4);
							g.SetColor(0, 0, 255);
							if (statId != 13 && diff < 0)
							{
								g.SetColor(255, 0, 0);
							}
							// Without 40 and with 55 draws "+15" in blue. A negative difference
							// turns red, except for status 13, which stays blue.
							g.DrawString(((diff > 0) ? "+" : string.Empty) + diff, (float)(cx + 2), (float)y);
						}
					}
				}
			}
			else if (type_ == TYPE_ADVENTURE_PLAN || type_ == TYPE_ARENA_PLAN)
			{
				// Adventure uses 232x252 with margin 4. Arena uses 248x186 with margin 0, plus 64
				// in height when the inventory row is enabled. The window is drawn one pixel
				// shorter than windowH.
				int windowW = 232;
				int windowH = 252;
				string title = LT("探検準備");
				int margin = 4;
				if (type_ == TYPE_ARENA_PLAN)
				{
					windowW = 248;
					windowH = 186;
					title = LT("対戦準備");
					margin = 0;
					if (enableInventory_)
					{
						windowH += 64;
					}
				}
				int[] rect = DrawWindow(g, windowW, windowH - 1, title, margin, 17, 21, 4);
				int left = rect[9] + 10;
				int y = GetBoxHeaderY(rect[6]);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("機体・ﾊﾟｲﾛｯﾄをﾀｯﾁして編成しましょう"), 120f, (float)(y + 3), 2);
				y = rect[6] + 5;
				int slotH = 90;
				// An arena without the inventory makes each slot 13 pixels taller (103).
				if (type_ == TYPE_ARENA_PLAN && enableInventory_ == false)
				{
					slotH += 13;
				}
				int[] cursorRect = null;
				data.Character selectedChara = null;
				game.Airplane selectedPlane = null;
				// Columns: 3 by default, 2 for a challenge area, 4 for arena. Each qlist1_ entry
				// is [character index, airplanes_ index], and -1 leaves that part empty.
				int slotCount = 3;
				if (area_ != null && area_.IsChallenge())
				{
					slotCount = 2;
				}
				if (type_ == TYPE_ARENA_PLAN)
				{
					slotCount = 4;
				}
				int cursorX = int.MaxValue;
				int cursorY = int.MaxValue;
				int[] pilotGuide = null;
				int[] planeGuide = null;
				for (int slot = 0; slot < qlist1_.Length; slot++)
				{
					data.Character character = (qlist1_[slot][0] == -1) ? null : apdat_.characters_[qlist1_[slot][0]];
					game.Airplane airplane = (qlist1_[slot][1] == -1) ? null : ((game.Airplane)apdat_.airplanes_.ElementAt(qlist1_[slot][1]));
					int[] area = apdat_.GetEvenlyDivisionArea(rect[9] + 5, rect[7] - 5, 2, slot, slotCount);
					int slotLeft = area[0];
					int slotRight = area[1];
					g.SetColor(255, 255, 240);
					g.FillRect((float)(slotLeft - 1), (float)(y - 1), (float)(slotRight - slotLeft + 2), (float)(slotH + 2));
					g.SetColor(AppData.COLOR_LINE);
					g.DrawRect2((float)(slotLeft - 1), (float)(y - 1), (float)(slotRight - slotLeft + 2), (float)(slotH + 2));
					int slotTop = y;
					int slotBottom = y + slotH;
					g.SetClip((float)(slotLeft + 1), (float)(slotTop + 1), (float)(slotRight - slotLeft - 2), (float)(slotBottom - slotTop - 2));
					// The scale is 80%, or 100% with two or fewer columns. DrawHanger gets it as a
					// fraction and DrawAirplane as a percent.
					int scale = 80;
					if (slotCount <= 2)
					{
						scale = 100;
					}
					int groundY = slotBottom - 25;
					DrawHanger(g, slotLeft, slotTop, slotRight - slotLeft, slotBottom - slotTop, groundY, (float)scale / 100f, false);
					if (airplane != null)
					{
						apdat_.DrawAirplane(g, slotLeft + (slotRight - slotLeft) / 2 + 4, groundY, 0, 2, airplane, 0, null, 3, scale, true, 0, false);
					}
					// selects_ is [index, part]. Part 0 is a slot's plane, 1 its pilot, 2 an
					// inventory item (index adventureInventory_.Length is the lunch), and 3 the
					// start button at index 0. Touch arguments OR 983040 with BitUtil.Join of the
					// same pair.
					if (selects_[0] == slot && selects_[1] == 0)
					{
						g.SetRenderMode(1, 64, 191);
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)slotLeft, (float)slotTop, (float)(slotRight - slotLeft), (float)(slotBottom - slotTop));
						g.SetRenderMode();
					}
					int touchArg = 983040 | BitUtil.Join((sbyte)slot, (sbyte)0);
					GameView.AddTouch(g, 4, slotLeft - 2, slotTop - 2, slotRight - slotLeft + 4, slotBottom - slotTop + 4, touchArg, bririlin.unity.surface.TouchOption.Create(2).Margin(5, 5, 5, 5));
					if (selects_[0] == slot && selects_[1] == 0)
					{
						cursorRect = new int[]
						{
							slotLeft,
							slotTop,
							slotRight - slotLeft,
							slotBottom - slotTop
						};
						selectedPlane = airplane;
					}
					int badgeW = 16;
					int badgeH = 16;
					int badgeX = slotLeft;
					int badgeY = slotTop;
					g.SetRenderMode(1, 128, 128);
					g.SetColor(0, 0, 0);
					g.FillRect((float)badgeX, (float)badgeY, (float)badgeW, (float)badgeH);
					g.SetRenderMode();
					g.SetColor(255, 255, 240);
					g.DrawRect2((float)badgeX, (float)badgeY, (float)badgeW, (float)badgeH);
					if (airplane != null)
					{
						apdat_.resCom_.DrawSeb(g, (float)(badgeX + 1), (float)(badgeY + 1), 117, airplane.GetPlaneType());
						apdat_.DrawDurabilityGauge(g, badgeX + badgeW + 1, slotTop + 2, slotRight - 2 - (badgeX + badgeW + 1), airplane, true);
					}
					if (selects_[0] == slot && selects_[1] == 0)
					{
						g.SetRenderMode(1, 128, 128);
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)(badgeX + 1), (float)(badgeY + 1), (float)(badgeW - 2), (float)(badgeH - 2));
						g.SetRenderMode();
						// cursorX and cursorY keep int.MaxValue to mean no cursor. The selected
						// part sets them, and the cursor sprite is drawn once after every slot.
						cursorX = badgeX - 5;
						cursorY = badgeY + badgeH / 2;
					}
					int faceW = 24;
					int faceH = 26;
					int faceX = slotLeft;
					int faceY = slotBottom - faceH;
					g.SetRenderMode(1, 128, 128);
					g.SetColor(0, 0, 0);
					g.FillRect((float)faceX, (float)faceY, (float)faceW, (float)faceH);
					g.SetRenderMode();
					g.SetColor(255, 255, 240);
					g.DrawRect2((float)faceX, (float)faceY, (float)faceW, (float)faceH);
					if (character != null)
					{
						g.ClipRect((float)(faceX + 1), (float)(faceY + 1), (float)(faceW - 2), (float)(faceH - 2), true);
						// The body is drawn 5 pixels below the face box, so inside the pushed clip
						// mostly the upper body shows. PopClip then returns to the slot clip.
						apdat_.DrawHuman(g, faceX + faceW / 2, faceY + faceH + 5, 2, apdat_.GetBodyFrame(2, loopCounter_), character.id_, 0, 0, -1);
						g.PopClip();
					}
					if (selects_[0] == slot && selects_[1] == 1)
					{
						g.SetRenderMode(1, 128, 128);
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)(faceX + 1), (float)(faceY + 1), (float)(faceW - 2), (float)(faceH - 2));
						g.SetRenderMode();
						cursorX = faceX - 5;
						cursorY = faceY + faceH / 2;
					}
					g.ClearClip();
					// The pilot guide appears on slot 1 and the plane guide on slot 0, each only
					// when its touchGuide_ flag is 1 and this form is on top. loopCounter_ / 10 %
					// 2 bobs each by one pixel, and both are drawn after the loop.
					if (slot == 1 && apdat_.touchGuide_[28][0] == 1 && apdat_.IsTopForm(this))
					{
						pilotGuide = new int[]
						{
							faceX + faceW - 2 - loopCounter_ / 10 % 2,
							faceY + faceH / 2
						};
					}
					if (slot == 0 && apdat_.touchGuide_[29][0] == 1 && apdat_.IsTopForm(this))
					{
						planeGuide = new int[]
						{
							slotLeft + (slotRight - slotLeft) / 2,
							y + 30 + loopCounter_ / 10 % 2
						};
					}
					touchArg = (983040 | BitUtil.Join((sbyte)slot, (sbyte)1));
					GameView.AddTouch(g, 4, faceX - 1, faceY - 1, faceW + 2, faceH + 2, touchArg, bririlin.unity.surface.TouchOption.Create(4).Margin(5, 15, 1, 10));
					if (selects_[0] == slot && selects_[1] == 1)
					{
						cursorRect = new int[]
						{
							faceX,
							faceY,
							faceW,
							faceH
						};
						selectedChara = character;
					}
					int magX = slotLeft;
					int magY = slotBottom;
					int magW = slotRight - slotLeft;
					// The arena packs the three magazine icons at 19 pixels instead of 20 and
					// shifts them 2 pixels left. Their touch exists only with a plane and sends
					// part 0, like tapping the plane.
					int magStep = 20;
					if (type_ == TYPE_ARENA_PLAN)
					{
						magStep--;
					}
					if (type_ == TYPE_ARENA_PLAN)
					{
						magX -= 2;
					}
					g.SetColor(AppData.COLOR_LINE);
					g.FillRect((float)magX, (float)magY, (float)magW, 1f);
					for (int k = 0; k < 3; k++)
					{
						apdat_.DrawIconMagazine(g, magX + 2 + k * magStep, magY + 2, (airplane == null) ? null : airplane.parts_[1][k], true, true, true, null);
					}
					if (airplane != null)
					{
						GameView.AddTouch(g, 3, magX + 2 - 1, magY + 2 - 1, 63, 19, 983040 | BitUtil.Join((sbyte)slot, (sbyte)0), bririlin.unity.surface.TouchOption.Create(2048).Margin(0, 0, 0, 0).Keys(33554432));
					}
					// qlist3_ keeps each slot's top centre for the warning bubbles drawn in the
					// next loop.
					qlist3_[slot][0] = slotLeft + (slotRight - slotLeft) / 2;
					qlist3_[slot][1] = badgeY + 5;
					slotLeft += 2;
					slotRight -= 2;
				}
				// Warnings are drawn in a second pass, after every slot and outside the clip, so
				// later slots' fills do not cover them. Weight-over takes precedence over
				// durability 1.
				for (int slot = 0; slot < qlist1_.Length; slot++)
				{
					game.Airplane airplane = (qlist1_[slot][1] == -1) ? null : ((game.Airplane)apdat_.airplanes_.ElementAt(qlist1_[slot][1]));
					if (airplane != null)
					{
						int bubble = -1;
						if (airplane.IsWeightOver())
						{
							bubble = AppData.FUKIDASHI_WEIGHTOVER;
						}
						else if (airplane.durability_ == 1)
						{
							bubble = AppData.FUKIDASHI_WARN_DURA;
						}
						if (bubble != -1)
						{
							apdat_.DrawFukidashi(g, (float)qlist3_[slot][0], (float)(qlist3_[slot][1] - loopCounter_ / 4 % 2), bubble, loopCounter_);
						}
					}
				}
				if (pilotGuide != null)
				{
					apdat_.resCom_.DrawSeb(g, (float)pilotGuide[0], (float)pilotGuide[1], 205, 0);
				}
				if (planeGuide != null)
				{
					apdat_.resCom_.DrawSeb(g, (float)planeGuide[0], (float)planeGuide[1], 205, 1);
				}
				y += slotH + 8 + 12 + 14;
				int centerX = left + 36 + 10 + (rect[7] - 10 - (left + 36 + 10)) / 2;
				if (enableInventory_)
				{
					int itemSlots = adventureInventory_.Length + 1;
					float iconScale = 2f;
					// The icons are drawn at twice scale, so iconSize is 28 and iconStep 33.
					int iconSize = (int)(14 * iconScale + 0.01f);
					int iconStep = iconSize + 5;
					int leftLabelW = apdat_.resGame_.seb[96].GetBoundingRect(0)[2] / 2;
					int rightLabelW = apdat_.resGame_.seb[96].GetBoundingRect(1)[2] / 2;
					// The free width is split into three equal gaps: left of the first label,
					// between the labels, and right of the second. Width 240 with label widths 60
					// and 40 gives a gap of 46. The label widths are halved because the labels are
					// drawn at half scale.
					int columnGap = (rect[10] - (leftLabelW + rightLabelW)) / 3;
					int labelY = y - 8;
					int residentDrop = 50;
					for (int column = 0; column < 2; column++)
					{
						int columnX;
						int columnW;
						if (column == 0)
						{
							columnW = leftLabelW;
							columnX = rect[9] + columnGap;
						}
						else
						{
							columnW = rightLabelW;
							columnX = rect[7] - columnGap - columnW;
						}
						g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
						apdat_.resGame_.DrawSebAnchor(g, (float)(columnX + columnW / 2), (float)(labelY - 5), 96, column, 2);
						g.PopMatrix();
						int iconY = labelY + 15;
						if (column == 0)
						{
							// Icons are centred on the label. Three items span 2 * 33 + 28 = 94,
							// so the first starts 47 pixels left of centre.
							int iconX = columnX + columnW / 2 - ((adventureInventory_.Length - 1) * iconStep + iconSize) / 2;
							for (int inv = 0; inv < adventureInventory_.Length; inv++)
							{
								int itemId = adventureInventory_[inv][0];
								// An id of -1 is an empty slot. A flag of 1 marks a bought item,
								// which shows its price and is also added to the cost total below.
								bool bought = adventureInventory_[inv][1] == 1;
								if (selects_[0] == inv && selects_[1] == 2)
								{
									g.SetColor(AppData.COLOR_SELECT_BG);
									g.FillRect((float)(iconX - 1), (float)(iconY - 1), (float)(iconSize + 2), (float)(iconSize + 2));
									cursorX = iconX - 3;
									cursorY = iconY + 6;
								}
								g.PushMatrix(Matrix.Scale(iconScale, iconScale, 0f, 0f));
								apdat_.DrawIcon(g, iconX, iconY, (itemId == -1) ? null : apdat_.itemData_[itemId], true);
								g.PopMatrix();
								if (bought)
								{
									g.PushFont(8);
									TextLayout.Draw(g, YEN(apdat_.itemData_[itemId].GetPrice()), (float)(iconX - 2), (float)(iconY + iconSize + 2), (float)(iconSize + 4), 9f, Graphics.GetColorOfRGB(30, 30, 30), 0, 34);
									g.PopFont();
								}
								GameView.AddTouch(g, 3, iconX - 2, iconY - 2, iconSize + 3, iconSize + 3, 983040 | BitUtil.Join((sbyte)inv, (sbyte)2), bririlin.unity.surface.TouchOption.Create(2176));
								iconX += iconStep;
							}
						}
						else
						{
							int iconX = columnX + columnW / 2 - iconSize / 2;
							// The lunch cell is interactive only when apdat_.Check(131072L) is
							// true. Otherwise it shows the preparing text with the resident.
							if (apdat_.Check(131072L))
							{
								if (selects_[0] == adventureInventory_.Length && selects_[1] == 2)
								{
									g.SetColor(AppData.COLOR_SELECT_BG);
									g.FillRect((float)(iconX - 1), (float)(iconY - 1), (float)(iconSize + 2), (float)(iconSize + 2));
									cursorX = iconX - 3;
									cursorY = iconY + 6;
								}
								if (itemData_ != null)
								{
									g.PushMatrix(Matrix.Scale(iconScale, iconScale, 0f, 0f));
									apdat_.DrawIcon(g, iconX, iconY, itemData_, true);
									g.PopMatrix();
									// When value3_ is 1, the icon of itemData_[5] replaces the
									// price, as in the lunch list, and the lunch price is left out
									// of the total.
									if (value3_ == 1)
									{
										data.ItemData payItem = apdat_.itemData_[5];
										apdat_.DrawIcon(g, columnX + columnW - 10 - 14, labelY - 1, payItem, false);
									}
									else
									{
										g.PushFont(8);
										TextLayout.Draw(g, YEN(itemData_.GetPrice()), (float)(iconX - 2), (float)(iconY + iconSize + 2), (float)(iconSize + 4), 9f, Graphics.GetColorOfRGB(30, 30, 30), 0, 34);
										g.PopFont();
									}
								}
								else
								{
									g.PushMatrix(Matrix.Scale(iconScale, iconScale, 0f, 0f));
									apdat_.DrawIcon(g, iconX, iconY, itemData_, true);
									g.PopMatrix();
									int residentX = columnX + 8;
									int residentY = labelY + residentDrop - 2;
									apdat_.DrawResident(g, residentX, residentY, 2, loopCounter_ / 10 % 2, apdat_.characters_[5]);
									bool isNew = false;
									// The scan stops at the first category-8 item whose state_ is
									// nonzero and whose new_ is set. Items with new_ false leave
									// isNew false and scanning continues.
									for (int id = 0; id < apdat_.itemData_.Length && isNew == false; id++)
									{
										data.ItemData lunch = apdat_.itemData_[id];
										if (lunch != null && lunch.state_ != 0 && lunch.category_ == 8)
										{
											isNew = lunch.new_;
										}
									}
									if (isNew)
									{
										apdat_.DrawFukidashi(g, (float)residentX, (float)(residentY - 30), AppData.FUKIDASHI_NEW, loopCounter_);
									}
								}
								GameView.AddTouch(g, 3, iconX - 2, iconY - 2, iconSize + 3, iconSize + 3, 983040 | BitUtil.Join((sbyte)adventureInventory_.Length, (sbyte)2), bririlin.unity.surface.TouchOption.Create(2176));
							}
							else
							{
								g.PushFont(8);
								g.SetColor(60, 100, 200);
								g.DrawString(LT("準備中"), (float)(iconX + iconSize / 2), (float)(iconY + iconSize / 2 + 1), 34);
								g.PopFont();
								int residentX = columnX + 8;
								int residentY = labelY + residentDrop - 2;
								apdat_.DrawResident(g, residentX, residentY, 2, loopCounter_ / 10 % 2, apdat_.characters_[5]);
							}
						}
					}
				}
				if (cursorX != int.MaxValue)
				{
					apdat_.resCom_.DrawSeb(g, (float)cursorX, (float)cursorY, 2);
				}
				if (enableInventory_)
				{
					y = rect[8] - 19;
					int stamina = 0;
					if (type_ == TYPE_ADVENTURE_PLAN)
					{
						// An adventure takes its stamina cost from quest_ when set, else from
						// stage_. An arena asks GetArenaCost for arenaTeam_.
						stamina = ((quest_ != null) ? quest_.GetStaminaCost() : stage_.GetStaminaCost());
					}
					else
					{
						stamina = apdat_.GetArenaCost(arenaTeam_);
					}
					apdat_.DrawStamina(g, left + 10, y + 4, 0);
					if (stamina <= 0)
					{
						g.SetColor(30, 30, 30);
						g.DrawString("--", 85f, (float)y, 4);
					}
					else
					{
						// One number sprite set is used when the cost fits within save_.ints[25],
						// another when it does not.
						int idx = (stamina <= (int)apdat_.save_.ints[25]) ? 164 : 165;
						apdat_.DrawNumImage(g, idx, (long)stamina, 85f, (float)(y + 1), 0, 4);
					}
					g.SetColor(60, 100, 200);
					g.DrawString(LT("費用"), 110f, (float)y);
					// The total is the depart cost, plus the lunch when value3_ is 0, plus each
					// bought inventory item. For example, 500 + 300 + 200 = 1000. It turns red
					// when CheckMoney fails and shows "--" when it is zero or less.
					long total = 0L;
					if (stage_ != null)
					{
						total = stage_.GetDepartCost();
					}
					if (itemData_ != null && value3_ == 0)
					{
						total += itemData_.GetPrice();
					}
					for (int inv = 0; inv < adventureInventory_.Length; inv++)
					{
						if (adventureInventory_[inv][0] != -1 && adventureInventory_[inv][1] == 1)
						{
							total += apdat_.itemData_[adventureInventory_[inv][0]].GetPrice();
						}
					}
					g.SetColor(30, 30, 30);
					if (apdat_.CheckMoney(total) == false)
					{
						g.SetColor(255, 0, 0);
					}
					g.DrawString((total <= 0L) ? "--" : YEN(total), (float)(rect[7] - 20), (float)y, 4);
				}
				y = GetBoxFooterY(rect[8]);
				string label = string.Empty;
				if (type_ == TYPE_ADVENTURE_PLAN)
				{
					label = ((stage_ != null && stage_.IsChallenge()) ? LT("待合室へ") : LT("出発する"));
				}
				else
				{
					label = LT("出発する");
				}
				g.SetColor(30, 30, 30);
				// The button is highlighted when selects_ is [0, 3], and its touch sends that same
				// pair.
				int[] button = DrawCommand(g, label, 120, y, 2, selects_[0] == 0 && selects_[1] == 3, 10, selects_[0] == 0 && selects_[1] == 3);
				GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3], 983040 | BitUtil.Join((sbyte)0, (sbyte)3), bririlin.unity.surface.TouchOption.Create(2));
			}
			else if (type_ == TYPE_LOGIN_NEWS)
			{
				// value1_ of 0 means the height is not measured yet. A throwaway layout sized to
				// the full 233 window measures the text, value1_ keeps the result, and textLay_ is
				// cleared so mode 1 builds a fresh one at the real size.
				if (value1_ == 0)
				{
					int[] fullRect = DrawWindow(g, 188, 233, string.Empty, 8, 8, 21, 16);
					int textW = fullRect[10] - 20;
					int textH = fullRect[11] - 16;
					// The text height is cut to whole 14-pixel lines plus 10. For 200: 200 / 14 *
					// 14 + 10 = 206, which exceeds 200, so 192 is used.
					int fitH = textH / 14 * 14 + 10;
					if (fitH > textH)
					{
						fitH -= 14;
					}
					textH = fitH;
					textLay_ = new TextLayout(false, false);
					textLay_.SetSize((float)textW, (float)textH);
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
						// A rendering height of 192 with text of 150 gives 42, so value1_ becomes
						// 191. Text of 40 would give 152, clamped to 70, so 163.
						int val = textLay_.GetRenderingHeight() - height;
						value1_ -= AppData.Clamp(val, 0, 70);
					}
					textLay_ = null;
				}
				// The window grows from 18 to 188 wide and from a tenth of value1_ to value1_ tall
				// as frame_ advances. Text, button and banner appear only in mode 1.
				int windowW = Graph.Easing(18, 188, 5, frame_, 80);
				int windowH = Graph.Easing(value1_ / 10, value1_, 5, frame_, 80);
				int[] rect = DrawWindow(g, windowW, windowH, LT("おしらせ"), 8, 8, 21, 4);
				int left = rect[9] + 10;
				int y = GetBoxHeaderY(rect[6]);
				if (mode_ == 1)
				{
					int textW = rect[10] - 20;
					int textH = rect[11] - 16;
					int fitH = textH / 14 * 14 + 10;
					if (fitH > textH)
					{
						fitH -= 14;
					}
					textH = fitH;
					// The layout is built once at the window's final size and kept in textLay_ on
					// later frames.
					if (textLay_ == null)
					{
						textLay_ = new TextLayout(false, false);
						textLay_.SetSize((float)textW, (float)textH);
						textLay_.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
						textLay_.SetFontSize(10);
						textLay_.SetLineSpace(4);
						textLay_.SetAnchor(2);
						textLay_.SetText(text_);
						textLay_.Flush();
					}
					// DrawScroll gets the full text height and the visible height. scrollValue_ is
					// then passed to Draw as the offset.
					DrawScroll(g, rect, textLay_.GetHeight(), textLay_.GetRenderingHeight(), 0, -1);
					y = rect[6] + 10;
					textLay_.Draw(g, (float)(rect[9] + 10), (float)(rect[6] + 8), scrollValue_);
				}
				y = GetBoxFooterY(rect[8]);
				if (mode_ == 1)
				{
					g.SetColor(30, 30, 30);
					int[] button = DrawCommand(g, LT("了解"), 120, y, 2, true, 10, false);
					GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3]);
				}
				if (mode_ == 1)
				{
					apdat_.DrawAbfaraBanner(g);
				}
			}
			else
			{
				// Every type not handled above is drawn by _draw5.
				_draw5(g);
			}
		}
	}
}
