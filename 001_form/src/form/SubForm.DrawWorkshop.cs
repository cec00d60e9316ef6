/*
 * Draws the workshop dialogs: plane customisation, the work-start notice, part selection for
 * improving or composing, choosing improvement items, planning slot improvements, the improvement
 * result with its animations, removing an improvement item, and choosing a helper character.
 * _draw3 picks one screen from type_ and passes any other type to _draw3a. Each screen reads
 * shared form state set elsewhere (select_, page_, mode_, ary1_, ary2_, qlist1_, qlist2_, list1_,
 * list2_, task_, aryList_, parts_, airplane_, floor_). Each screen also registers tap regions
 * through GameView.AddTouch, using ids that combine 131072 with a row index. Some screens also
 * advance animations while drawing: they increment frame counters in ary2_ entries, remove
 * finished ones, and play sounds on frame 0. Because of this, how often the method is called
 * controls animation speed.
 */
using java.lang;
using java.util;

using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.surface;
using game;
using main;
using game.room;
using data;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Chooses one screen layout by comparing type_ against the TYPE_ constants in order. Any
		/// type not matched here is drawn by _draw3a.
		/// </summary>
		private void _draw3(Graphics g)
		{
			if (type_ == TYPE_IMPROVE_PLANE)
			{
				int windowH = 226;
				int cw = 222;
				int n = page_;

				// page_ (n) switches the list columns. Page 0 shows the first spec and the cost,
				// and page 1 shows each part's category specs. Below, the code uses
				// resA[9]/resA[7] as the left/right content edges and resA[6]/resA[8] as
				// top/bottom.
				int[] resA = DrawWindow(g, cw, windowH, LT("機体のカスタマイズ"),
						8, 24, 0x15, 4, n, 2);
				int x = resA[9] + 10;
				int y = GetBoxHeaderY(resA[6]);

				// Row index ary1_.Size() stands for the "Next" command rather than a part. When
				// that row or an empty slot is selected, the header shows a prompt instead of part
				// details.
				if (select_ < ary1_.Size() && airplane_.parts_[0][select_] != null)
				{
					Parts pd = airplane_.parts_[0][select_];

					if (n == 0)
					{
						DrawPartsInfo(g, resA[9], y, resA[10], pd, pd.GetData(), 10);
					}
					else
					{
						apdat_.DrawIcon(g, resA[9], y - 2, pd, true, true, true, true, null);
						g.SetColor(30, 30, 30);
						g.DrawString(pd.GetName(), resA[9] + 20, y);
						g.SetColor(60, 100, 200);
						g.DrawString(PartsData.SPECKNAMES[0], resA[7] - 35, y, 4);
						g.SetColor(30, 30, 30);
						g.DrawString(pd.GetSpeckText(0), resA[7], y, 4);
					}
				}
				else
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("どんなパーツ構成にしますか？"), 120, y, 2);
				}

				int sizeH = 20;
				// Draws a blended crop of imgTmp_, centred horizontally and taken from its bottom
				// edge. For example, a 300x200 image with a 150x100 area gives a source origin of
				// (75, 100). The render mode is reset straight after.
				g.SetRenderMode(1, 96, 159);
				int imgwidth = resA[10] - 5;
				int imgheight = resA[11] - 5;


				g.DrawImage(imgTmp_, resA[9] + 2, resA[6] + 2, imgTmp_.GetWidth() / 2 - imgwidth / 2, imgTmp_.GetHeight() - imgheight, imgwidth, imgheight);
				g.SetRenderMode();

				y = resA[6] + 6;

				g.SetColor(60, 100, 200);
				g.DrawText(airplane_.GetName(), x, y, 95, 0);
				if (n == 0)
				{
					g.DrawString(PartsData.SPECKNAMES[0], resA[7] - 65, y, 4);
					g.DrawString(LT("費用"), resA[7] - 10, y, 4);
				}
				else
				{
					g.DrawString(LT("ﾊﾟｰﾂ性能"), resA[7] - 10, y, 4);
				}
				y += 14;
				g.SetColor(0, 128, 255);
				g.DrawLine(resA[9] + 5, y, resA[7] - 5, y);
				y += 5;

				// int.MaxValue marks "no row selected". The cursor sprite after the loop is drawn
				// only when a selected row has overwritten these values.
				int pxTmp = int.MaxValue;
				int pyTmp = int.MaxValue;
				int listx2 = resA[7] - 10;
				int totalCost = 0;
				for (int listi = 0; listi < ary1_.Size(); listi++)
				{
					int x2 = x;
					// Rows are 20 px apart, starting 5 px below the header rule. This spacing must
					// match the touch rectangles registered in the same loop.
					int y2 = y + listi * sizeH;
					Parts pd = airplane_.parts_[0][listi];

					apdat_.DrawIcon(g, x2, y2 - 2, pd, true, true, true, true, null);

					x2 += 20;
					int fontcolor = AppData.COLOR_FONT_BLACK;
					if (select_ == listi)
					{
						int listwidth2 = listx2 - x2 + 2;
						// On page 1 the highlight stops 40 px short, leaving room for the
						// special-effect marks drawn at listx2.
						if (n == 1)
						{
							listwidth2 = listx2 - 40 - x2 + 2;
						}

						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(x2 - 1, y2 - 1, listwidth2, 14);
						fontcolor = AppData.COLOR_SELECT_TEXT;
						pxTmp = resA[9] - 2;
						pyTmp = y2 + 6;
					}

					// The tap id ORs the row index into 131072, so row 3 registers as 131075.
					// Empty slots are registered without TouchOption 0x10.
					if (pd == null)
					{
						GameView.AddTouch(g, 12, x2 - 1, y2 - 1, listx2 - x2 + 2, 14, 131072 | listi);
					}
					else
					{
						GameView.AddTouch(g, 12, x2 - 1, y2 - 1, listx2 - x2 + 2, 14, 131072 | listi, TouchOption.Create(0x10));
					}

					g.SetColor(30, 30, 30);

					if (select_ == listi)
					{
						g.SetColor(AppData.COLOR_SELECT_TEXT);
					}
					if (pd != null)
					{
						if (ary1_.Contains(pd))
						{
							g.SetColor(64, 64, 64);
						}

						if (select_ == listi)
						{
							g.SetColor(fontcolor);
						}

						g.SetColor(fontcolor);
						if (n == 0)
						{
							g.DrawString(pd.GetName(), x2, y2);
							// A part already in ary1_ shows no cost and is left out of totalCost,
							// so only parts not yet in that list add to the total.
							bool issave = ary1_.Contains(pd);
							g.DrawString(pd.GetSpeckText(0), resA[7] - 65, y2, 4);
							if (!issave)
							{
								totalCost += pd.GetImproveCost();

								g.SetColor(fontcolor);
								g.DrawString(YEN(pd.GetImproveCost()), listx2, y2, 4);
							}
						}
						else
						{

							PartsCategoryData catedat = pd.GetCategory();
							// Spec columns are evenly split between x2 and listx2 - 40. A value
							// for which PartsData.IsBadSpeck holds is drawn in red.
							for (int listi2 = 0; listi2 < catedat.specks_.Length; listi2++)
							{
								int specki = catedat.specks_[listi2];
								int[] area = apdat_.GetEvenlyDivisionArea(x2, listx2 - 40, 10, listi2, 2);
								g.SetColor(60, 100, 200);
								if (select_ == listi)
								{
									g.SetColor(fontcolor);
								}
								g.DrawString(PartsData.SPECKNAMES[specki], area[0], y2);
								g.SetColor(fontcolor);
								if (PartsData.IsBadSpeck(specki, pd.GetSpeck(specki)))
								{
									g.SetColor(255, 30, 30);
								}
								g.DrawString(pd.GetSpeckText(specki), area[1], y2, 4);
							}

							if (pd.GetSpecialEffectSlot() > 0)
							{
								DrawSpecialEffect(g, listx2, y2 - 1, pd, 4, 0, 1);
							}
						}
					}
				}

				if (pxTmp != int.MaxValue)
				{
					apdat_.resCom_.DrawSeb(g, pxTmp, pyTmp, 2);
				}
				y = resA[8] - 23;
				g.SetColor(0, 128, 255);
				g.DrawLine(resA[9] + 5, y, resA[7] - 5, y);
				y += 5;
				int xTmp = x + (100 - x) / 2;


				g.SetColor(30, 30, 30);
				// When the computed improve time is 0, "Next" is greyed and no touch is registered
				// below, so it cannot be tapped.
				long costtimes = apdat_.GetAirplaneImproveTime(airplane_, ary1_);
				if (costtimes == 0)
				{
					g.SetColor(128, 128, 128);
				}
				int[] iarysTmp = DrawCommand(g, LT("次へ"), x + (100 - x) / 2, y, 2, select_ == ary1_.Size(), 5, false);

				if (costtimes > 0)
				{
					GameView.AddTouch(g, 2, iarysTmp[0], iarysTmp[1], iarysTmp[2], iarysTmp[3], 131072 | ary1_.Size(),
							TouchOption.Create(0x102));
				}

				// The animated cursor beside "Next" appears only while this form is on top,
				// cycling frames with loopCounter_ modulo the sprite's frame count.
				if (apdat_.IsTopForm(this))
				{
					if (select_ == ary1_.Size())
					{
						apdat_.resCom_.DrawSeb(g, xTmp - 26, y + 6, 2, loopCounter_ % apdat_.resCom_.seb[1].GetMaxFrame());
					}
				}

				g.SetColor(60, 100, 200);
				g.DrawString(LT("合計"), resA[7] - 65, y, 4);

				g.SetColor(30, 30, 30);
				// The total turns red when CheckMoney rejects it.
				if (!apdat_.CheckMoney(totalCost))
				{
					g.SetColor(255, 0, 0);
				}
				g.DrawString(YEN(totalCost), resA[7] - 10, y, 4);

				y = GetBoxFooterY(resA[8]);

				Parts pd2 = null;
				// The payload gauge compares against the selected part only when select_ is below
				// the plane's spec 10. Otherwise it passes null.
				if (select_ < airplane_.GetSpeck(10))
				{
					pd2 = airplane_.parts_[0][select_];
				}
				apdat_.DrawPayload(g, AirplaneData.SPECKNAMES[8], resA[9], y, resA[7] - 36,
						airplane_.GetWeightParts(), airplane_.GetWeightArms(), airplane_.GetSpeck(8),
						pd2, pd2, true, 0, true);
			}
			else if (type_ == TYPE_WORKSHOP_START)
			{
				int[] resA = DrawWindow(g, 208, 176, LT("作業開始"), 8, 8, 8, 4);
				int y = GetBoxHeaderY(resA[6]);
				game.room.LaboTask task = floor_.laboTask_;

				y = resA[6] + 10;
				int x3 = resA[9] + 3;
				int y3 = resA[6] + 3;
				int width3 = resA[7] - 3 - x3;
				int height3 = 70;
				// DrawFloorView returns the anchor used for the worker sprite. The clip keeps the
				// sprite and speech bubble inside the 70 px view until ClearClip.
				int[] resA2 = DrawFloorView(g, x3, y3, width3, height3, floor_);
				g.SetClip(x3, y3, width3, height3);
				int x3_ = resA2[0] + 45;
				y = resA2[1] - 2;
				// Floor model 2 shows a hangar sprite, and other models show character 7.
				// loopCounter_ / 10 % 2 alternates two frames every 10 ticks.
				if (floor_.modelId_ == 2)
				{
					apdat_.resHangar_.DrawSeb(g, x3_, y, 10, loopCounter_ / 10 % 2);
				}
				else
				{
					apdat_.DrawResident(g, x3_, y, 0, loopCounter_ / 10 % 2, apdat_.characters_[7]);
				}

				apdat_.DrawFukidashi(g, x3_, y - 32, AppData.FUKIDASHI_GANBARUZO, 0);
				g.ClearClip();

				y = y3 + height3 + 20;

				if (floor_.modelId_ == 2)
				{
					apdat_.resHangar_.DrawSeb(g, resA[9] + 15, y + 14, 8);
				}
				else
				{
					apdat_.DrawResident(g, resA[9] + 15, y + 14, 1, 3, apdat_.characters_[7]);
				}
				int x2 = resA[9] + 25;
				apdat_.DrawSideFukidashi(g, x2, y - 3, resA[7] - 10 - x2);

				// Only task types 1 (customisation) and 0 (part improvement) have a message. Any
				// other type leaves the bubble text empty.
				string name = string.Empty;
				if (task.type_ == 1)
				{
					name = LT("機体のｶｽﾀﾏｲｽﾞを開始します。");
				}
				if (task.type_ == 0)
				{
					name = LT("ﾊﾟｰﾂの改良を開始します。");
				}

				g.SetColor(30, 30, 30);
				g.DrawString(name, x2 + 10, y);

				y = resA[8] - 30;
				g.SetColor(60, 100, 200);
				g.DrawString(AppData.GetTimeText(task.GetRemainingTime(), true), 120, y, 2);

				// The sprite's animation is stepped with Frame() before each Draw, so it advances
				// once per call of this method.
				apdat_.resCom_.seb[42].Frame();
				apdat_.resCom_.seb[42].Draw(g, resA[7] - 5, resA[8] + 5, apdat_.resCom_.img, -1);

				GameView.AddTouch(2);
			}
			else if (type_ == TYPE_REINFORCE_PARTS_SELECT || type_ == TYPE_COMPOSE_PARTS_SELECT)
			{
				int cy = 214;
				int[] resA;
				if (type_ == TYPE_REINFORCE_PARTS_SELECT)
				{
					// Reinforce and compose use the same list. The compose window is 13 px taller
					// to fit the level and experience footer.
					resA = DrawWindow(g, 218, cy, LT("改良するパーツの選択"),
							8, 24, 8, 4, page_, ary1_.Size());
				}
				else
				{
					resA = DrawWindow(g, 218, cy + 13, LT("合成するパーツの選択"),
							8, 24, 0x15, 4, page_, ary1_.Size());
				}
				int y = MyFormBase.GetBoxHeaderY(resA[6]);
				// Each ary1_ page is an object[] holding a JInteger at [0] and a Vector of
				// DataPack entries at [1]. The indexing and casts here depend on that shape.
				object[] objsA = (object[])ary1_.ElementAt(page_);

				DrawPartsTable(g, resA, ((JInteger)objsA[0]).IntValue(),
						(Vector)objsA[1], tabs_[tab_]);

				Vector list = (Vector)objsA[1];

				y = GetBoxFooterY(resA[8]);

				if (type_ == TYPE_COMPOSE_PARTS_SELECT)
				{
					// select_ is bounds-checked against the current page's list before the footer
					// reads a DataPack.
					if (0 <= select_ && select_ < list.Size())
					{
						DataPack dpData = (DataPack)list.ElementAt(select_);
						game.Parts pd = dpData.GetParts();
						if (pd != null)
						{
							// Parts with levels show level, experience gauge and numeric progress.
							// Other parts show a "cannot compose" message.
							if (pd.HasLevel())
							{
								apdat_.resCom_.DrawSebAnchor(g, resA[9], y + 11, 10, 0, 64);
								apdat_.DrawNumImage(g, 88, pd.level_, resA[9] + 18, y + 11, 0, 65);
								apdat_.resCom_.DrawSeb(g, resA[9] + 40, y + 1, 66);
								int x2 = resA[9] + 40 + 18;
								int width2 = resA[7] - 45;
								apdat_.DrawExpGauge(g, x2, y, width2 - x2, pd.exp_, pd.GetNextExp(), 0);
								// GetNextExp() returning -1 suppresses the "exp/next" text, while
								// the gauge is still drawn.
								if (pd.GetNextExp() != -1)
								{
									g.PushFont(10);
									g.SetColor(30, 30, 30);
									g.DrawString(string.Empty + pd.exp_ + "/" + pd.GetNextExp(), width2 + 2, y + 1);
									g.PopFont();
								}
							}
							else
							{
								g.SetColor(30, 30, 30);
								g.DrawString(LT("このパーツは合成出来ません"), 120, y, 2);
							}
						}
					}
				}
			}
			else if (type_ == TYPE_REINFORCE_PARTS_ITEM)
			{
				string title = LT("ﾊﾟｰﾂ改良に使うｱｲﾃﾑ");
				int[] resA2 = DrawWindow(g, 218, 196, title, 8, 24, 0x15, 4, page_, qlist1_.Length);
				int x = resA2[9] + 10;
				int y = GetBoxHeaderY(resA2[6]);

				apdat_.DrawIcon(g, resA2[9], y - 2, parts_, true, true, true, true, null);
				g.SetColor(60, 100, 200);
				g.DrawString(parts_.GetName(), resA2[9] + 20, y);
				// qlist1_ holds one int[] of item ids per page, with -1 for an empty row. list2_
				// is indexed by item id to get the owned count.
				int[] calA = qlist1_[page_];

				g.SetColor(60, 100, 200);
				// mode_ 0 shows owned and cost columns. Any other mode shows the effect column,
				// and the footer below shows whichever pair the list omits.
				if (mode_ == 0)
				{
					g.DrawString(LT("所有"), resA2[7] - 60, y, 4);
					g.DrawString(LT("費用"), resA2[7] - 10, y, 4);
				}
				else
				{
					g.DrawString(LT("効果"), resA2[7] - 10, y, 4);
				}

				y = resA2[6] + 10;
				for (int j = 0; j < calA.Length; j++)
				{
					int fc = (select_ == j) ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);

					if (select_ == j)
					{
						int a = x + 20;
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(a - 1, y - 1, resA2[7] - 10 - a + 2, 14);
					}

					// Touch regions are registered even for -1 rows, so an empty row can still be
					// selected.
					GameView.AddTouch(g, 12, x + 20 - 1, y - 1, resA2[7] - 10 - (x + 20) + 2, 14, 131072 | j);

					if (calA[j] != -1)
					{
						Item itemtTmp = apdat_.items_[calA[j]];
						apdat_.DrawIcon(g, x, y - 3, itemtTmp, false, true);

						g.SetColor(fc);
						g.DrawText(itemtTmp.GetName(), x + 20, y, 74, 1);

						if (mode_ == 0)
						{
							int rank = itemtTmp.GetRank();
							if (rank != -1)
							{
								// Outside the Japanese layout the rank badge moves 14 px right.
								apdat_.resCom_.DrawSeb(g, (MyFormBase.Jp() ? 0 : 14) + x + 20 + 60 + 5, y, 53, rank);
							}

							g.DrawString(itemtTmp.GetNumText(list2_[itemtTmp.id_]), resA2[7] - 60, y, 4);
							g.DrawString(YEN(itemtTmp.GetReinforceCost()), resA2[7] - 10, y, 4);
						}
						else
						{
							int fr = resA2[7] - 10;
							int fl = fr - 100;
							DrawReinforceEffect(g, reinSlot_.type_, itemtTmp, 0, parts_, fl, y, fr - fl, 0, (select_ == j));
						}
					}
					if (select_ == j)
					{
						apdat_.resCom_.seb[2].Draw(g, x - 10, y + 6,
								apdat_.resCom_.img, -1);
					}

					y += 20;
				}

				Item itemSel = null;
				// calA[select_] is read without a bounds check, so select_ must be a valid row of
				// the current page.
				if (calA[select_] != -1)
				{
					itemSel = apdat_.items_[calA[select_]];
				}
				y = resA2[8] - 22;
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine(resA2[9] + 2, y, resA2[7] - 2, y);
				y += 4;

				if (mode_ == 0)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("効果"), resA2[9] + 10, y);

					int fr = resA2[7] - 10;
					int fl = fr - 100;
					if (itemSel != null)
					{
						DrawReinforceEffect(g, reinSlot_.type_, itemSel, 0, parts_, fl, y, fr - fl, 0, false);
					}
				}
				else
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("所有"), resA2[9] + 10, y);
					if (itemSel != null)
					{
						g.SetColor(30, 30, 30);
						g.DrawString(itemSel.GetNumText(list2_[itemSel.id_]), 95, y, 4);
					}
					g.SetColor(60, 100, 200);
					g.DrawString(LT("費用"), 125, y);
					if (itemSel != null)
					{
						g.SetColor(30, 30, 30);
						g.DrawString(YEN(itemSel.GetReinforceCost()), resA2[7] - 10, y, 4);
					}
				}

				y = GetBoxFooterY(resA2[8]);
				if (itemSel != null)
				{
					g.SetColor(60, 100, 200);
					g.DrawString2(itemSel.GetExplain(), 120, y, 2);
				}
			}
			else if (type_ == TYPE_REINFORCE_PARTS)
			{
				string title = LT("パーツの改良内容");
				// Window height grows with spec 11 (slot count). For example, 3 slots give 126 + 3
				// * 21 = 189, and the window is drawn 8 px taller at 197.
				int slotMax = parts_.GetSpeck(11);
				int rowH = 21;
				int windowH = 126 + slotMax * rowH;
				int[] resA = DrawWindow(g, 218, windowH + 8, title, 8, 24, 29, 4);
				int y = GetBoxHeaderY(resA[6]);

				apdat_.DrawIcon(g, resA[9], y - 2, parts_, true, true, true, true, null);
				g.SetColor(60, 100, 200);
				g.DrawString(parts_.GetName(), resA[9] + 20, y);
				if (parts_.GetSpecialEffectSlot() > 0)
				{
					DrawSpecialEffect(g, resA[7], y - 1, parts_, parts_.GetData(), 4, parts_.GetData().seSlotMax_, 1);
				}

				int viewX = resA[9] + 8;
				int viewY = resA[6] + 8;
				int viewW = 100;
				int viewH = 45;
				DrawFloorView(g, viewX, viewY, viewW, viewH, floor_, new DataPack(parts_));
				apdat_.resHangar_.DrawSeb(g, viewX + viewW - 10, viewY + viewH - 2, 10, loopCounter_ / 10 % 2);

				int specX = viewX + viewW + 10;
				int specY = viewY;
				PartsData pdata = parts_.GetData();
				PartsCategoryData catedat = pdata.GetCategory();
				for (int i = 0; i < 3; i++)
				{
					int specki = -1;
					if (i < catedat.specks_.Length)
					{
						specki = catedat.specks_[i];
					}
					else if (i == 2)
					{
						specki = 0;
					}

					if (specki != -1)
					{
						g.SetColor(60, 100, 200);
						g.DrawString(PartsData.SPECKNAMES[specki], specX, specY);
						int right = resA[7] - 10;
						// Spec 12 is drawn as a number image with the shot count from spec 13.
						// Spec 14 is drawn as a rank sprite from GetHitRank, and other specs as
						// text.
						if (specki == 12)
						{
							apdat_.DrawNumImage(g, 89, parts_.GetSpeck(12), right - 15, specY + 1, 0, 4);
							int shots = parts_.GetSpeck(13);
							apdat_.DrawArmsShotNum(g, right - 15 + 1, specY + 1, shots);
						}
						else if (specki == 14)
						{
							int hitRank = parts_.GetHitRank();
							apdat_.resCom_.DrawSebAnchor(g, right, specY, 53, hitRank, 4);
						}
						else
						{
							g.SetColor(30, 30, 30);
							g.DrawString(parts_.GetSpeckText(specki), right, specY, 4);
						}
					}
					specY += 16;
				}

				// The slot list is anchored to the window bottom. With 3 slots it starts at
				// resA[8] - 3 - 63.
				y = resA[8] - 3 - slotMax * rowH;
				int listx = resA[9] + 4;
				int listx2 = resA[7] - 4;
				int totalCost = 0;
				int listTop = y;
				int pxTmp = int.MaxValue;
				int pyTmp = int.MaxValue;
				for (int i = 0; i < slotMax; i++)
				{
					// The first row gets a three-line bevelled top edge, and later rows get a
					// single ruled line.
					if (i == 0)
					{
						g.SetColor(178, 192, 132);
						g.DrawLine(resA[9] + 1, y - 2, resA[7] - 2, y - 2);
						g.SetColor(239, 246, 231);
						g.DrawLine(resA[9] + 2, y - 1, resA[7] - 3, y - 1);
						g.SetColor(219, 232, 168);
						g.DrawLine(resA[9] + 3, y, resA[7] - 4, y);
					}
					else
					{
						g.SetColor(AppData.COLOR_RULED_LINE);
						g.DrawLine(resA[9] + 2, y, resA[7] - 3, y);
					}

					bool isSelect = i == select_;
					int fontcolor = AppData.COLOR_FONT_BLACK;
					if (isSelect)
					{
						fontcolor = AppData.COLOR_SELECT_TEXT;
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(listx - 1, y + 1, listx2 - listx + 2, rowH - 1);
						pxTmp = listx2 + 6;
						pyTmp = y + 7;
					}
					// Rows whose qlist1_[i][1] is 1 are greyed and show the slot's current effect.
					// They are left out of totalCost.
					if (qlist1_[i][1] == 1)
					{
						fontcolor = Graphics.GetColorOfRGB(128, 128, 128);
					}
					GameView.AddTouch(g, 12, listx - 1, y + 1, listx2 - listx + 2, rowH - 1, 131072 | i);

					int textY = y + 3 + 2;
					Item item = null;
					if (qlist1_[i][0] != -1)
					{
						item = apdat_.items_[qlist1_[i][0]];
					}
					apdat_.DrawReinforceSlot(g, listx, textY - 1, parts_.reinforceSlot_[i], item);
					// When no new item is planned but the slot already holds one, the row shows
					// the pending outcome. It reads "reuse" if any ary1_ plan targets this slot
					// (plan[0]) with plan[2] > 0, otherwise "delete".
					if (item == null)
					{
						if (parts_.reinforceSlot_[i].itemId_ != -1)
						{
							bool reuse = false;
							for (int k = 0; k < ary1_.Size(); k++)
							{
								int[] plan = (int[])ary1_.ElementAt(k);
								if (plan[0] == i && plan[2] > 0)
								{
									reuse = true;
								}
							}
							g.SetColor(128, 128, 128);
							if (reuse)
							{
								g.DrawString(LT("予定：ｱｲﾃﾑの再利用"), listx + 20, textY);
							}
							else
							{
								g.DrawString(LT("予定：削除"), listx + 20, textY);
							}
						}
					}
					else
					{
						g.SetColor(fontcolor);
						g.DrawString(item.GetName(), listx + 15, textY);
						if (qlist1_[i][1] == 1)
						{
							int fr = listx2 - 5;
							int fl = fr - 100;
							DrawReinforceEffect(g, parts_.reinforceSlot_[i], parts_, fl, textY, fr - fl, 0, isSelect);
						}
						else
						{
							int rank = item.GetRank();
							if (rank != -1)
							{
								apdat_.resCom_.DrawSeb(g, listx + 20 + 60 + 10, textY, 53, rank);
							}
							totalCost += item.GetReinforceCost();
							g.DrawString(YEN(item.GetReinforceCost()), listx2 - 5, textY, 4);
						}
					}
					y += rowH;
				}

				// Item animations are drawn after the rows so they appear on top. Each int[] holds
				// row [0], kind [1], frame [2], item id [3], offset x/y [4]/[5] and velocity
				// [6]/[7].
				for (int i = 0; i < ary2_.Size(); i++)
				{
					int[] anim = (int[])ary2_.ElementAt(i);
					int ax = listx;
					int ay = listTop + anim[0] * rowH + 2;
					int kind = anim[1];
					int frame = anim[2];
					int itemId = anim[3];
					bool finished = false;
					// Kind 0 plays sound 45 on frame 0. It shows the item icon 1 px low on frame 0
					// and 1 px high on frame 1, then hides it, while effect sprite 60 plays until
					// its last frame.
					if (kind == 0)
					{
						if (frame == 0)
						{
							apdat_.PlaySe(45);
						}
						if (frame <= 0)
						{
							apdat_.resCom_.DrawSeb(g, ax, ay + 1, 9, apdat_.items_[itemId].GetIcon());
						}
						else if (frame <= 1)
						{
							apdat_.resCom_.DrawSeb(g, ax, ay - 1, 9, apdat_.items_[itemId].GetIcon());
						}
						apdat_.resGame_.DrawSeb(g, ax + 7, ay + 7, 60, frame);
						anim[2]++;
						if (anim[2] >= apdat_.resGame_.seb[60].GetMaxFrame())
						{
							finished = true;
						}
					}
					else
					{
						// Kind 1 sets its velocity on frame 0 to (3, -8) and plays sound 46. Each
						// frame it draws at the current offset, adds velocity to offset, and adds
						// 2 to vertical velocity: -8, -6, -4 and so on, so the icon arcs up and
						// falls back. It finishes after 8 frames.
						if (frame == 0)
						{
							anim[6] = 3;
							anim[7] = -8;
							apdat_.PlaySe(46);
						}
						ax += anim[4];
						ay += anim[5];
						anim[4] += anim[6];
						anim[5] += anim[7];
						anim[7] += 2;
						// Alpha eases from 255 toward 0 with frame - 5 as the input, so the fading
						// icon is blended more transparently over time.
						int alpha = Graph.Easing(255, 0, 3, frame - 5, 0);
						g.SetRenderMode(1, alpha, 255 - alpha);
						apdat_.resCom_.DrawSeb(g, ax, ay, 9, apdat_.items_[itemId].GetIcon());
						g.SetRenderMode();
						anim[2]++;
						if (anim[2] >= 8)
						{
							finished = true;
						}
					}
					if (finished)
					{
						// Finished animations are removed from ary2_ during this loop, after the
						// frame in which they end.
						ary2_.RemoveElementAt(i);
					}
				}

				if (pxTmp != int.MaxValue)
				{
					apdat_.resCom_.DrawSeb(g, pxTmp, pyTmp, 1);
				}

				y = GetBoxFooterY(resA[8]) + 8;
				long costtimes = apdat_.GetPartsReinforceTime(parts_, qlist1_);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("費用"), resA[9] + 10, y);
				g.SetColor(30, 30, 30);
				if (!apdat_.CheckMoney(totalCost))
				{
					g.SetColor(255, 0, 0);
				}
				g.DrawString(YEN(totalCost), 115, y, 4);

				g.SetColor(30, 30, 30);
				if (costtimes == 0)
				{
					g.SetColor(128, 128, 128);
				}
				// Command index slotMax is the "Start" button. As with the plane screen, it is
				// greyed and untouchable when the reinforce time is 0.
				int[] iarysTmp = DrawCommand(g, LT("スタートする"), 125 + (resA[7] - 125) / 2, y, 2, select_ == slotMax, 5, select_ == slotMax);
				if (costtimes > 0)
				{
					GameView.AddTouch(g, 2, iarysTmp[0], iarysTmp[1], iarysTmp[2], iarysTmp[3], 131072 | slotMax,
							TouchOption.Create(0x102));
				}
			}
			else if (type_ == TYPE_REINFORCE_FINISH)
			{
				// Result rows are 17 px high. For example, 2 slots make a window 126 + 34 = 160 px
				// tall.
				int windowH = 126;
				Parts.ReinforceSlot[] slots = parts_.reinforceSlot_;
				int slotMax = parts_.GetSpeck(11);
				int rowH = 17;
				windowH += slotMax * rowH;
				int[] resA = DrawWindow(g, 218, windowH, LT("パーツの改良結果"), 8, 24, 0x15, 4);
				int y = GetBoxHeaderY(resA[6]);
				y++;

				apdat_.DrawIcon(g, resA[9], y - 2, parts_, true, true, true, true, null);
				g.SetColor(60, 100, 200);
				g.DrawString(parts_.GetName(), resA[9] + 20, y);
				if (parts_.GetSpecialEffectSlot() > 0)
				{
					DrawSpecialEffect(g, resA[7], y - 1, parts_, parts_.GetData(), 4, parts_.GetData().seSlotMax_, 1);
				}

				int viewX = resA[9] + 8;
				int viewY = resA[6] + 8;
				int viewW = 80;
				int viewH = 45;
				DrawFloorView(g, viewX, viewY, viewW, viewH, floor_, new DataPack(parts_));

				int specX = viewX + viewW + 10;
				int specY = viewY;
				PartsData pdata = parts_.GetData();
				PartsCategoryData catedat = pdata.GetCategory();
				// The spec list is always three entries: the first two category specs (with -1
				// placeholders, which leave blank lines) and then spec 0.
				Vector specks = new Vector();
				for (int i = 0; i < 2; i++)
				{
					if (i < catedat.specks_.Length)
					{
						specks.AddElement(new JInteger(catedat.specks_[i]));
					}
					else
					{
						specks.AddElement(new JInteger(-1));
					}
				}
				specks.AddElement(new JInteger(0));

				for (int i = 0; i < specks.Size(); i++)
				{
					int specki = ((JInteger)specks.ElementAt(i)).IntValue();
					if (specki != -1)
					{
						g.SetColor(60, 100, 200);
						g.DrawString(PartsData.SPECKNAMES[specki], specX, specY);
						// qlist2_[spec] holds the value shown at [0], and the difference between
						// [1] and [2]. Specs 0 and 1 are formatted as weights.
						string txt = JString.ValueOf(qlist2_[specki][0]);
						if (specki == 0 || specki == 1)
						{
							txt = apdat_.GetWeight(qlist2_[specki][0]);
						}
						g.SetColor(30, 30, 30);
						g.DrawString(txt, resA[7] - 40, specY, 4);

						// For example, [1] = 120 and [2] = 100 give "+20" in blue, or red if
						// IsBadSpeck judges that change bad. A zero difference draws nothing.
						int diff = qlist2_[specki][1] - qlist2_[specki][2];
						if (diff != 0)
						{
							txt = JString.ValueOf(diff);
							if (specki == 0 || specki == 1)
							{
								txt = apdat_.GetWeight(diff);
							}
							if (diff > 0)
							{
								txt = "+" + txt;
							}
							g.SetColor(0, 0, 255);
							if (PartsData.IsBadSpeck(specki, diff))
							{
								g.SetColor(255, 0, 0);
							}
							g.DrawString(txt, resA[7] - 40 + 4, specY);
						}
					}
					specY += 16;
				}

				y = resA[8] - 3 - slotMax * rowH;
				int listx = resA[9] + 4;
				int listx2 = resA[7] - 4;
				int[] task = null;
				// Only the first queued task drives the per-slot effect slide and the hangar
				// worker animation below.
				if (task_.Size() > 0)
				{
					task = (int[])task_.FirstElement();
				}

				for (int i = 0; i < slotMax; i++)
				{
					int rowY = y + i * rowH;
					if (i == 0)
					{
						g.SetColor(178, 192, 132);
						g.DrawLine(resA[9] + 1, rowY - 2, resA[7] - 2, rowY - 2);
						g.SetColor(239, 246, 231);
						g.DrawLine(resA[9] + 2, rowY - 1, resA[7] - 3, rowY - 1);
						g.SetColor(219, 232, 168);
						g.DrawLine(resA[9] + 3, rowY, resA[7] - 4, rowY);
					}
					else
					{
						g.SetColor(AppData.COLOR_RULED_LINE);
						g.DrawLine(resA[9] + 2, rowY, resA[7] - 3, rowY);
					}

					int textY = rowY + 3;
					Item item = null;
					if (slots[i].itemId_ != -1)
					{
						item = apdat_.GetItem(slots[i].itemId_, slots[i].quality_);
					}
					apdat_.DrawReinforceSlot(g, listx, textY - 1, slots[i]);
					if (item != null)
					{
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(item.GetName(), listx + 15, textY);
						int fr = listx2 - 5;
						int fl = fr - 100;
						int effectY = textY;
						// The clip limits effect text to an 18 px band around the row, so the
						// sliding text from an active task stays hidden outside its row.
						g.SetClip(0, textY - 3, view_.GetGameWidth(), 18);
						int[][] effects = (int[][])aryList_[i].ElementAt(0);
						int[] after = (int[])aryList_[i].ElementAt(1);
						int[] counts = (int[])aryList_[i].ElementAt(2);
						int[] colors = null;
						// Per-effect colours exist only when aryList_[i] has an "after" array.
						// Colour 2 marks effects whose count is non-negative and not a multiple of
						// 3: a count of 4 gives 2, while 3 or -1 give 0.
						if (after != null)
						{
							for (int k = 0; k < effects.Length; k++)
							{
								int color = 0;
								if (counts[k] >= 0 && counts[k] % 3 != 0)
								{
									color = 2;
								}
								if (colors == null)
								{
									colors = new int[effects.Length];
								}
								colors[k] = color;
							}
						}
						// While the task in progress (kind 101) targets this slot, its
						// effect text slides up from 16 px below into place after frame 15; the
						// clip above hides the overflow.
						if (task != null && task[0] == 101 && task[2] == i)
						{
							effectY += Graph.Easing(16, 0, 4, task[1] - 15, 0);
						}
						DrawReinforceEffect(g, effects, parts_, fl, effectY, fr - fl, 0, false, 1, colors);
						g.ClearClip();
					}
				}

				// ary1_ here holds result animations. Kind 0 draws an item icon at offsets [3]/[4]
				// once its delay [7] is non-negative. Kind 1 draws sprite 61 on slot [1], waiting
				// while [3] is negative or frame [2] is 0.
				for (int i = 0; i < ary1_.Size(); i++)
				{
					int[] anim = (int[])ary1_.ElementAt(i);
					if (anim[0] == 0)
					{
						int slot = anim[1];
						int delay = anim[7];
						if (delay < 0)
						{
							continue;
						}
						Item item = apdat_.items_[anim[2]];
						int ay = y + slot * rowH + 3 - 1;
						apdat_.resCom_.DrawSeb(g, listx + anim[3], ay + anim[4], 9, item.GetIcon());
					}
					else if (anim[0] == 1)
					{
						int slot = anim[1];
						int frame = anim[2];
						int wait = anim[3];
						if (wait < 0 || frame == 0)
						{
							continue;
						}
						int ay = y + slot * rowH + 3 - 1;
						int ax = listx + 7;
						// The sprite is raised by AppData.ClampMax(wait, 2). Frame 0 of sprite 61
						// is used for a non-negative frame value, otherwise frame 1.
						ay -= AppData.ClampMax(wait, 2);
						apdat_.resGame_.DrawSeb(g, ax, ay, 61, frame >= 0 ? 0 : 1);
					}
				}

				// The worker animation runs only when list1_[0] is 1 and a task is queued.
				// list1_[1] picks the row it stands beside.
				if (task != null && list1_[0] == 1)
				{
					int kind = task[0];
					int frame = task[1];
					int rowY = y + list1_[1] * rowH;
					int hx = listx - 8;
					int hy = rowY + 14;
					int anime = 14;
					int animeFrame = 2;
					// Kind 100 shows pose 15/1 for the first 10 frames, then pose 12/0.
					if (kind == 100)
					{
						if (frame < 10)
						{
							anime = 15;
							animeFrame = 1;
						}
						else
						{
							anime = 12;
							animeFrame = 0;
						}
					}
					else if (kind == 101)
					{
						// For kind 101, task[2] is the slot, and qlist1_ for that slot supplies
						// the item id at [1].
						int itemId = qlist1_[task[2]][1];
						// Pose sequence by frame: 0–6 pose 12/1, 7–8 pose 12/0, 9–14 pose 15/0, 15
						// onward pose 15/1.
						if (frame < 7)
						{
							anime = 12;
							animeFrame = 1;
						}
						else if (frame < 9)
						{
							anime = 12;
							animeFrame = 0;
						}
						else if (frame < 15)
						{
							anime = 15;
							animeFrame = 0;
						}
						else
						{
							anime = 15;
							animeFrame = 1;
						}

						int ix = hx;
						int iy = hy;
						// The carried icon's offset depends on the pose so it follows the worker's
						// hands. It is drawn only for frames 2 through 14.
						if (anime == 12)
						{
							if (animeFrame == 0)
							{
								ix -= 17;
								iy -= 23;
							}
							else
							{
								ix -= 18;
								iy -= 18;
							}
						}
						else if (anime == 15)
						{
							if (animeFrame == 0)
							{
								ix += 3;
								iy -= 23;
							}
							else
							{
								ix += 4;
								iy -= 18;
							}
						}
						if (2 <= frame && frame < 15)
						{
							apdat_.resCom_.DrawSeb(g, ix, iy, 9, apdat_.items_[itemId].GetIcon());
						}
						apdat_.resHangar_.DrawSeb(g, hx, hy, anime, animeFrame);
						// Kind 101 draws its worker directly, so anime is set to -1 to stop the
						// shared draw below from drawing it a second time.
						anime = -1;
						if (frame >= 15)
						{
							// The slot effect starts at frame 15 with sprite frame (4 + frame -
							// 15) / 2: frame 15 and 16 give 2, and frame 17 gives 3. It stops once
							// this reaches the sprite's frame count.
							animeFrame = (4 + frame - 15) / 2;
							if (animeFrame < apdat_.resEffect_.seb[131].GetMaxFrame())
							{
								apdat_.resEffect_.DrawSeb(g, listx + 7, rowY + 2 + 7, 131, animeFrame);
							}
						}
					}
					if (anime != -1)
					{
						apdat_.resHangar_.DrawSeb(g, hx, hy, anime, animeFrame);
					}
				}

				// mode_ 2 is the finished state. It shows a worker sprite, a completion message,
				// and the stepped sprite 42 at the window corner.
				if (mode_ == 2)
				{
					apdat_.resHangar_.DrawSeb(g, listx - 8, resA[2] - 3, 13, frame_ / 10 % 2);
					y = GetBoxFooterY(resA[8]);
					int improved = 0;
					// Only qlist1_ rows with a non-zero [2] are counted. Among those, a row whose
					// [1] is not -1 counts as improved and selects the "completed" message,
					// otherwise the "removed" message is shown.
					for (int i = 0; i < qlist1_.Length; i++)
					{
						if (qlist1_[i][2] == 0)
						{
							continue;
						}
						if (qlist1_[i][1] != -1)
						{
							improved++;
						}
					}
					g.SetColor(60, 100, 200);
					if (improved > 0)
					{
						g.DrawString(LT("ﾊﾟｰﾂ改良が完了しました"), 120, y, 2);
					}
					else
					{
						g.DrawString(LT("ｱｲﾃﾑを取り外しました"), 120, y, 2);
					}
					apdat_.resCom_.seb[42].Frame();
					apdat_.resCom_.DrawSeb(g, resA[1] - 5, resA[2] - 5, 42);
				}
				GameView.AddTouch(2);
			}
			else if (type_ == TYPE_REINFORCE_REMOVE)
			{
				// When the Check flag is off, the reuse option is hidden and the window shrinks by
				// 21 px to match the single remaining option row.
				bool canReuse = apdat_.Check(67108864L);
				int cy = 168;
				if (!canReuse)
				{
					cy -= 21;
				}

				int[] resA2 = DrawWindow(g, 214, cy, LT("改良ｱｲﾃﾑの取り外し"), 4, 8, 8, 0);
				int x2 = resA2[9] + 10;
				int y2 = GetBoxHeaderY(resA2[6]);

				apdat_.DrawBox(g, resA2[9], resA2[6], resA2[7], resA2[6] + 68);

				int xr = resA2[7] - 85;
				y2 = resA2[6] + 9;
				int sizeh = 18;
				int y_2 = y2 + sizeh * 2;
				g.SetColor(AppData.COLOR_LINE);
				g.DrawLine(xr, resA2[6], xr, y_2 - 1);
				g.DrawLine(resA2[9], y_2, resA2[7] - 1, y_2);
				int yt = y2;
				// The top box shows the slot's current item with name, rank and stock on the left,
				// and the effect on the right of the divider at xr.
				apdat_.DrawReinforceSlot(g, x2, yt - 1, reinSlot_, item_.GetItemId(), item_.GetQuality());
				g.SetColor(30, 30, 30);
				g.DrawString(item_.GetName(), x2 + 20, yt);
				int rank = item_.GetRank();
				
				if (rank != -1)
				{
					apdat_.resCom_.DrawSebAnchor(g, xr - 10, yt, 53, rank, 4);
				}
				yt += sizeh;
				g.SetColor(60, 100, 200);
				g.DrawString(LT("所有"), x2, yt);
				g.SetColor(30, 30, 30);
				g.DrawString(item_.GetNumText(item_.GetStock()), xr - 10, yt, 4);
				yt = y2;
				x2 = xr + 10;
				DrawReinforceEffect(g, reinSlot_, parts_, x2, yt, resA2[7] - 10 - x2, sizeh, false);
				yt = y2 + sizeh * 2 + 5;
				g.SetColor(60, 100, 200);
				g.DrawString2(item_.GetExplain(), 120, yt, 2);

			
				y2 = resA2[6] + 73;
				apdat_.DrawBox(g, resA2[9], y2, resA2[7], resA2[8]);
				y2 += 6;
				g.SetColor(60, 100, 200);
				g.DrawString(LT("ｱｲﾃﾑを..."), resA2[9] + 10, y2);
				y2 += 18;
				// Option 0 deletes the item and option 1 reuses it. The option count also bounds
				// select_ for the cursor.
				int cv = canReuse ? 2 : 1;
				for (int k = 0; k < cv; k++)
				{
					int fc = AppData.COLOR_FONT_BLACK;
					if (k == select_)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(resA2[9] + 10 - 1, y2 - 1, resA2[7] - resA2[9] - 20 + 2, 13);
						fc = AppData.COLOR_SELECT_TEXT;
					}
					GameView.AddTouch(g, 2, resA2[9] + 10 - 1, y2 - 1, resA2[7] - resA2[9] - 20 + 2, 13, 131072 | k);
					g.SetColor(fc);
					if (k == 0)
					{
						g.DrawString(LT("削除する"), 120, y2, 2);
					}
					else
					{
						int cost = item_.GetRecycleCost();
						string txt = LT("使って再利用");
						// The reuse row is centred on x = 120 from its text width plus 45 px for
						// the icon and cost. A 75 px text gives width 120 and x3 = 60.
						int width2 = g.GetFont(null).StringWidth(txt) + 45;
						int x3 = 120 - width2 / 2;
						apdat_.resCom_.DrawSeb(g, x3, y2, 106);
						// Number image 38 is used when cost does not exceed save_.ints[15],
						// otherwise 41.
						int img2 = (cost <= (int)apdat_.save_.ints[15]) ? 38 : 41;
						apdat_.DrawNumImage(g, img2, cost, x3 + 15 + 15, y2, 0, 2);

						g.DrawString(txt, x3 + 45, y2);
					}
					// The cursor is drawn only while the form is active, animated from
					// loopCounter_.
					if (Active() && select_ == k)
					{
						apdat_.resCom_.DrawSeb(g, resA2[7] - 10 + 7, y2 + 6, 1, loopCounter_ % apdat_.resCom_.seb[1].GetMaxFrame());
					}

					y2 += 20;
				}
			}
			else if (type_ == TYPE_CONSORT_SELECT)
			{
				int[] resA = DrawWindow(g, 234, 230, LT("お手伝いの選択"), 4, 24, 0x15, 4);
				int x = resA[9] + 10;
				int y = GetBoxHeaderY(resA[6]);

				apdat_.DrawResident(g, resA[9] + 8, y + 16, 1, 1, apdat_.characters_[0]);

				int x2 = resA[9] + 20;
				apdat_.DrawSideFukidashi(g, x2, y - 3,
						resA[7] - x2);

				g.SetColor(30, 30, 30);
				g.DrawString(LT("誰に手伝ってもらいますか？"), x2 + 8, y);

				Character[] charsA = consortList_;
				y = resA[6] + 6;
				// Each helper row takes 13 + 12 + 8 = 33 px, and its highlight and tap area cover
				// 12 + 13 + 4 = 29 px of that.
				int mainSpace = 13;
				int subSpace = mainSpace + 12;
				int lineVolume = subSpace + 8;
				for (int charsi = 0; charsi < charsA.Length; charsi++)
				{
					Character cd = charsA[charsi];
					JobData job = cd == null ? null : cd.GetJob();

					if (charsi != 0)
					{
						g.SetColor(AppData.COLOR_LINE);
						g.DrawLine(resA[9] + 2, y - 4, resA[7] - 3, y - 4);
					}

					int rowx = resA[9] + 6;
					int rowx2 = resA[7] - 6;

					if (select_ == charsi)
					{
						int xTmp2 = rowx;
						int xTmp22 = rowx2;
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(xTmp2 - 1, y - 2, xTmp22 - xTmp2 + 2, subSpace + 4);
					}
					GameView.AddTouch(g, 12, rowx, y - 2, rowx2 - rowx, subSpace + 4, 131072 | charsi,
							TouchOption.Create(0x10));

					int fc = select_ == charsi ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);

					int x3 = resA[9] + 7;
					int width3 = 30;
					// The hangar and plane thumbnail are clipped to a 30 px cell. Every PushClip
					// and PushMatrix here is paired with a Pop before the next element.
					DrawHanger(g, x3, y, width3, subSpace - 1, y + subSpace, 0.67f, true);
					g.PushClip(x3, y, width3, subSpace);
					apdat_.DrawAirplane(g, x3 + width3 / 2, y + subSpace - 6, 0, 2, cd.plane_, 0, null, 3, 67, true, 0, false);
					g.PopClip();

					int xl = x3 + width3 + 5;
					int y2 = y;

					// Characters whose team passes CheckFriend are drawn 4 px lower and get the
					// sprite 99 badge, both at 0.67 scale.
					bool isrep = apdat_.CheckFriend(cd.belongTeamId_);
					//全身絵
					g.PushClip(x3, y, width3, subSpace - 1);
					g.PushMatrix(Matrix.Scale(0.67f,0.67f,0,0));
					apdat_.DrawHuman(g, x3 + width3 / 2, y + subSpace + (isrep ? 4 : 0), 3,
							apdat_.GetBodyFrame(3, loopCounter_), cd,
							0, 0, -1);
					g.PopMatrix();
					g.PopClip();

					if (isrep)
					{
						g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0, 0));
						apdat_.resCom_.DrawSebAnchor(g, x3 + width3 / 2, y - 1,
							99, 0, 2);
						g.PopMatrix();
					}
					// The job, name, level and skill block is drawn under a 0.84 scale, which
					// stays in effect until PopMatrix after the skill loop.
					g.PushMatrix(Matrix.Scale(0.84f, 0.84f, 0, 0));

					int x22_ = 60;
					int x22_2 = resA[7] - 10 - x22_;
					x2 = xl + 25;
					y2++;
					//職業
					apdat_.resCom_.DrawSebAnchor(g, xl + 18, y2 - 2, 79, job.icon_, 4);
					g.SetColor(60, 100, 200);
					if (select_ == charsi)
					{
						g.SetColor(fc);
					}
					g.DrawText(LT("<0>の<1>", cd.GetBelongTeamName() + "\t" + job.name_), x2, y2, x22_2 - 5 - x2, 0);

					//Lvとキャラ名
					int level = cd.level_;
					// Levels at or above 100 shift the "Lv" badge 3 px left to make
					// room for the wider number.
					apdat_.resCom_.DrawSebAnchor(g, xl + 5 + ((level < 100) ? 0 : -3), y2 + mainSpace + 3 + 7, 168, 68);

					apdat_.DrawNumImage(g, 88, level, xl + 18, y2 + mainSpace + 1, 0, 4); //Lv
					g.SetColor(fc);
					g.DrawText(cd.name_, x2, y2 + mainSpace, 72, 0);

					//装備スロット
					int jslots = cd.GetEquipSkillMax();
					// Equipped skill slots stack at 13 px steps. An empty slot (-1) shows sprite
					// 104 and no name.
					for (int m = 0; m < jslots; m++)
					{
						int y3 = y2 + m * mainSpace;
						int slgs = cd.equipSkill_[m];
						if (slgs == -1)
						{
							apdat_.resCom_.DrawSeb(g, x22_2, y3 - 1, 104, 0);
						}
						else
						{
							apdat_.DrawIcon(g, x22_2, y3 - 1, apdat_.skillData_[slgs], 0, true);
						}
						g.PushFont(10);
						g.SetColor(fc);
						if (slgs != -1)
						{
							g.DrawString(apdat_.skillData_[slgs].name_, x22_2 + 14, y3 + 1);
						}
						g.PopFont();
					}

					g.PopMatrix();

					if (select_ == charsi)
					{
						apdat_.resCom_.seb[2].Draw(g, x - 10, y + 6,
								apdat_.resCom_.img, -1);
					}

					y += lineVolume;
				}

				y = MyFormBase.GetBoxFooterY(resA[8]);

				// The footer describes the selected character's plane: type sprite, name, and the
				// icons in parts_[1] at 22 px steps.
				Character cd2 = charsA[select_];
				Airplane plane = cd2.plane_;
				x = resA[9];
				g.SetColor(60, 100, 200);
				g.DrawString(LT("乗機"), x, y);
				x += 34;
				apdat_.resCom_.DrawSeb(g, x, y - 1, 117, plane.GetPlaneType());
				x += 18;
				g.SetColor(30, 30, 30);
				g.DrawText(plane.GetName(), x, y, 95, 0);
				x = resA[7] - 44 - 21;
				for (int k = 0; k < plane.parts_[1].Length; k++)
				{
					apdat_.DrawIconMagazine(g, x + k * 22, y - 2, plane.parts_[1][k], true, true, true, null);
				}
			}
			else
			{
				// Every workshop type not handled above is drawn by _draw3a.
				_draw3a(g);
			}
		}
	}
}
