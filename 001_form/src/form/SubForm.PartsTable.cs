/*
 * Draws and drives a paged, scrolling table of parts for a sub form, and also draws a hangar floor
 * preview and a skill gauge. GetPartsTable turns a list of part entries into pages: an
 * all-categories page first, then one page per non-empty category, each page holding rows grouped
 * under airplane headers. ControlPartsTable reads key repeats and soft labels to change page_,
 * select_ and scrollValue_ over ary1_, or to swap ary1_ with ary2_. DrawPartsTable draws whichever
 * page list it is given, at most 6 rows from scrollValue_, and returns the part at select_.
 * DrawFloorView clips its scene to a box and returns the anchor point in the shared
 * drawFloorView_reult array.
 */
using System;
using data;
using game;
using game.field;
using game.room;
using bririlin.unity;
using bririlin.unity.ui;
using main;
using surface;
using form;
using java.lang;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// wnd[9] serves as the left x, wnd[7] as the right x, wnd[6] as the top and wnd[8] as the
		/// bottom; values in the header and in each row are right-aligned at fixed offsets from
		/// wnd[7], so both parts must change together. Returns the selected row's part, or null
		/// when select_ is out of range or points at an airplane header or a remove row.
		/// </summary>
		private Parts DrawPartsTable(Graphics g, int[] wnd, int cateId, java.util.Vector list, int pageId, Airplane equipAirplane, bool armsUseNum)
		{
			int iconX = wnd[9] + 10;
			int columnStep = 40;

			PartsCategoryData partsCategoryData = null;
			// The right edge is widened by 2 only for the scroll bar and restored straight after;
			// the scroll bar uses the same 131072 base that row touch ids add their index to.
			wnd[7] += 2;
			this.DrawScroll(g, wnd, list.Size(), 6, 0, 131072);
			wnd[7] -= 2;
			int y = MyFormBase.GetBoxHeaderY(wnd[6]);
			g.SetColor(60, 100, 200);
			// A cateId of -1 is the all-categories page, the same key GetPartsTable gives that
			// page.
			if (cateId == -1)
			{
				g.DrawString(MyFormBase.LT("全て"), (float)wnd[9], (float)y);
			}
			else
			{
				apdat_.DrawIcon(g, wnd[9], y - 2, apdat_.partsCategoryData_[cateId], null);
				if (pageId != 1)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(apdat_.partsCategoryData_[cateId].name_, (float)(wnd[9] + 20), (float)y);
				}
			}
			g.SetColor(60, 100, 200);
			// Header x positions match the row values drawn below, for example weight at wnd[7]-62
			// and cost at wnd[7]-10 when equipping parts. Equipping arms draws both the spec-12
			// header and the weight header.
			if (pageId == 0)
			{
				if (this.type_ == TYPE_EQUIP_ARMS)
				{
					g.DrawString(PartsData.SPECKNAMES[12], (float)(wnd[7] - 40), (float)y, 4);
				}
				if (this.type_ == TYPE_EQUIP_PARTS)
				{
					g.DrawString(PartsData.SPECKNAMES[0], (float)(wnd[7] - 65 + 3), (float)y, 4);
					g.DrawString(MyFormBase.LT("費用"), (float)(wnd[7] - 10), (float)y, 4);
				}
				else
				{
					g.DrawString(PartsData.SPECKNAMES[0], (float)(wnd[7] - 10 + 3), (float)y, 4);
				}
			}
			else if (pageId == 2)
			{
				g.DrawString(MyFormBase.LT("改良ｱｲﾃﾑ"), (float)(wnd[7] - 10 + 3), (float)y, 4);
			}
			else if (pageId == 1)
			{
				int columnX = wnd[7] - 52;
				g.DrawString(MyFormBase.LT("特性"), (float)(wnd[7] - 13), (float)y, 4);
				g.DrawString(PartsData.SPECKNAMES[0], (float)columnX, (float)y, 4);
				columnX -= columnStep;
				// headerCategory starts null, so it is taken from the selected row, or from the
				// row after it when the selected row carries no part.
				PartsCategoryData headerCategory = partsCategoryData;
				if (headerCategory == null && this.select_ < list.Size())
				{
					DataPack dataPack = (DataPack)list.ElementAt(this.select_);
					Parts parts = dataPack.GetParts();
					if (parts == null && this.select_ + 1 < list.Size())
					{
						parts = ((DataPack)list.ElementAt(this.select_ + 1)).GetParts();
					}
					if (parts != null)
					{
						headerCategory = parts.GetCategory();
					}
				}
				if (headerCategory != null)
				{
					if (headerCategory.Check(1))
					{
						// Columns are laid out right to left, each columnStep (40) pixels apart,
						// starting 52 pixels inside the right edge.
						g.DrawString(PartsData.SPECKNAMES[12], (float)(columnX + 3 + 2), (float)y, 4);
						columnX -= columnStep;
						g.DrawString(MyFormBase.LT("対象"), (float)columnX, (float)y, 4);
					}
					else
					{
						// specks_ is read from last to first so the first spec ends up leftmost.
						// With three specs and the weight column at wnd[7]-52, the specs land at
						// wnd[7]-92, -132 and -172.
						for (int i = 0; i < headerCategory.specks_.Length; i++)
						{
							int speck = headerCategory.specks_[headerCategory.specks_.Length - i - 1];
							string specName = PartsData.SPECKNAMES[speck];
							g.DrawString(specName, (float)(columnX + 3), (float)y, 4);
							columnX -= columnStep;
						}
					}
				}
			}
			y = wnd[6] + 7;
			// The empty message is shown only when an airplane is given.
			if (equipAirplane != null && list.Size() == 0)
			{
				g.SetColor(60, 100, 200);
				g.DrawString(MyFormBase.LT("装着可能なパーツがありません"), 120f, (float)y, 2);
				GameView.AddTouch(2, 22);
			}
			for (int j = this.scrollValue_; j < this.scrollValue_ + 6; j++)
			{
				if (j >= list.Size())
				{
					break;
				}
				DataPack pack = (DataPack)list.ElementAt(j);
				Parts parts = pack.GetParts();
				Airplane plane = pack.GetPlane();
				// An airplane header row gets a bar, a scaled plane and a label, but no touch
				// area, so it cannot be tapped.
				if (plane != null)
				{
					int barLeft = wnd[9] + 5;
					int barRight = wnd[7] - 5;
					g.SetColor(Graphics.GetColorOfRGB(255, 200, 100));
					g.FillRect((float)barLeft, (float)(y - 3), (float)(barRight - barLeft), 16f);
					apdat_.DrawScaledAirplane(g, wnd[9] + 15, y + 6, plane, 1, barLeft + 1, y - 2, wnd[9] + 28, y + 12);
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("<0> のﾊﾟｰﾂ", plane.GetName()), (float)(wnd[9] + 30), (float)(y - 1));
					g.SetColor(153, 153, 153);
					g.DrawLine((float)barLeft, (float)(y + 13), (float)(barRight - 1), (float)(y + 13), 1f);
				}
				else
				{
					// Spec 11 is the slot count; slots are 15 px apart and end 10 px inside the
					// right edge. With 3 slots, slotsLeft is wnd[7]-54 and the slots sit at -54,
					// -39 and -24.
					int slotCount = 0;
					if (parts != null)
					{
						slotCount = parts.GetSpeck(11);
					}
					int nameX = iconX + 20;
					int slotsLeft = wnd[7] - 10;
					if (slotCount > 0)
					{
						slotsLeft = slotsLeft - 14 - (slotCount - 1) * 15;
					}
					// The magazine icon drawn for arms takes 5 extra pixels, so the name moves
					// right.
					if (armsUseNum && this.type_ == TYPE_EQUIP_ARMS)
					{
						nameX += 5;
					}
					int bandLeft = nameX;
					int bandRight = wnd[7] - 10;
					// The highlight band ends before the slots on page 2 and before the spec
					// columns on page 1.
					if (parts != null)
					{
						if (pageId == 2)
						{
							bandRight = slotsLeft - 2;
						}
						if (pageId == 1)
						{
							bandRight = wnd[7] - 52 + 4;
						}
					}
					// The currently equipped part gets a yellow band; a selected row then paints
					// the selection band over it.
					if ((this.type_ == TYPE_EQUIP_ARMS || this.type_ == TYPE_EQUIP_PARTS) && this.parts_ != null && this.parts_ == parts)
					{
						g.SetColor(255, 240, 160);
						g.FillRect((float)(bandLeft - 1), (float)(y - 1), (float)(bandRight - bandLeft + 2), 14f);
					}
					if (this.select_ == j)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)(bandLeft - 1), (float)(y - 1), (float)(bandRight - bandLeft + 2), 14f);
					}
					// The touch id is 131072 plus the absolute row index, so a tap can map
					// straight back to select_.
					GameView.AddTouch(g, 13, bandLeft - 1, y - 1, bandRight - bandLeft + 2, 14, 131072 + j);
					bool greyed = false;
					int textColor = (this.select_ == j) ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
					// A row is greyed when the airplane cannot equip the part, or when its
					// category count in equipPartsCategories_[id][0] has reached the limit in [1].
					if ((this.airplane_ != null && !this.airplane_.CheckEquipPossible(parts)) || (parts != null && this.equipPartsCategories_ != null && this.equipPartsCategories_[parts.GetCategoryId()][0] >= this.equipPartsCategories_[parts.GetCategoryId()][1]))
					{
						greyed = true;
						textColor = Graphics.GetColorOfRGB(128, 128, 128);
					}
					// parts is dereferenced here without a null check, so in mode 162 the list is
					// expected to hold no remove entry.
					if (this.type_ == TYPE_COMPOSE_PARTS_SELECT && !parts.HasLevel())
					{
						greyed = true;
						textColor = Graphics.GetColorOfRGB(128, 128, 128);
					}
					// A null part is the remove row that GetPartsTable inserts when remove is
					// true.
					if (parts == null)
					{
						g.SetColor(textColor);
						if (this.type_ == TYPE_EQUIP_ARMS)
						{
							g.DrawString(MyFormBase.LT("[兵器を外す]"), 120f, (float)y, 2);
						}
						else
						{
							g.DrawString(MyFormBase.LT("[パーツを外す]"), 120f, (float)y, 2);
						}
					}
					else
					{
						if (this.airplane_ != null && this.airplane_.IsArmsBonus(parts))
						{
							apdat_.resCom_.DrawSeb(g, (float)(wnd[7] - 8), (float)y, 208, 0);
						}
						if (armsUseNum && this.type_ == TYPE_EQUIP_ARMS)
						{
							apdat_.DrawIconMagazine(g, iconX, y - 2, parts, true, true, true, this.airplane_);
						}
						else
						{
							apdat_.DrawIcon(g, iconX, y - 2, parts, true, true, true, true, this.airplane_);
						}
						bool overweight = false;
						// The new load is the airplane's weight (spec 9) minus the equipped part's
						// spec 0 plus the candidate's, compared with capacity (spec 8) adjusted by
						// spec 1. Weight 100 and capacity 120, swapping a part of 10/0 for one of
						// 35/5, gives 125 against 125, which is not overweight.
						if (this.airplane_ != null && this.type_ == TYPE_EQUIP_PARTS)
						{
							int weight = this.airplane_.GetSpeck(9, false);
							int capacity = this.airplane_.GetSpeck(8);
							if (this.type_ == TYPE_EQUIP_PARTS)
							{
								if (this.parts_ != null)
								{
									weight -= this.parts_.GetSpeck(0);
									capacity -= this.parts_.GetSpeck(1);
								}
								if (parts != null)
								{
									weight += parts.GetSpeck(0);
									capacity += parts.GetSpeck(1);
								}
							}
							if (weight > capacity)
							{
								overweight = true;
							}
						}
						g.SetColor(textColor);
						if (pageId == 0)
						{
							g.DrawString(parts.GetName(), (float)nameX, (float)y);
							if (parts.IsArms())
							{
								apdat_.DrawNumImage(g, 89, (long)parts.GetSpeck(12), (float)(wnd[7] - 54), (float)(y + 1), 0, 4);
								apdat_.DrawArmsShotNum(g, wnd[7] - 54 + 1, y + 1, parts.GetSpeck(13));
							}
							if (this.type_ == TYPE_EQUIP_PARTS)
							{
								if (!greyed && overweight)
								{
									g.SetColor(255, 0, 0);
								}
								g.DrawString(apdat_.GetWeight(parts.GetSpeck(0)), (float)(wnd[7] - 65), (float)y, 4);
								// Parts in ary3_ show no improvement cost and get a marker at the
								// right edge further down.
								if (!this.ary3_.Contains(parts))
								{
									int improveCost = parts.GetImproveCost();
									g.SetColor(textColor);
									g.DrawString(MyFormBase.YEN((long)improveCost), (float)(wnd[7] - 10), (float)y, 4);
								}
							}
							else
							{
								if (!greyed && overweight)
								{
									g.SetColor(255, 0, 0);
								}
								g.DrawString(apdat_.GetWeight(parts.GetSpeck(0)), (float)(wnd[7] - 10), (float)y, 4);
							}
						}
						else if (pageId == 1)
						{
							if (parts.GetCategoryId() == 11)
							{
								g.DrawString(parts.GetName(), (float)(iconX + 20), (float)y);
							}
							// The special effect fills the rightmost column, under the 特性 header.
							DrawSpecialEffect(g, wnd[7] - 10, y - 1, parts, 4, parts.GetSpecialEffectSlot(), -1);
							// nameX is reused here as the right-to-left column cursor, matching the
							// header layout above.
							nameX = wnd[7] - 52;
							if (!greyed && overweight)
							{
								g.SetColor(255, 0, 0);
							}
							g.DrawString(parts.GetSpeckText(0), (float)nameX, (float)y, 4);
							nameX -= columnStep;
							PartsCategoryData category = parts.GetCategory();
							if (category.Check(1))
							{
								apdat_.DrawNumImage(g, 89, (long)parts.GetSpeck(12), (float)(nameX + 3), (float)(y + 1), 0, 4);
								nameX -= columnStep;
								apdat_.resCom_.DrawSebAnchor(g, (float)(nameX - 12), (float)(y - 1), 78, parts.GetToAreaIcon(), 2);
							}
							else
							{
								for (int k = 0; k < category.specks_.Length; k++)
								{
									int speck = category.specks_[category.specks_.Length - k - 1];
									g.SetColor(textColor);
									// A spec value that PartsData.IsBadSpeck flags is drawn in
									// red.
									if (PartsData.IsBadSpeck(speck, parts.GetSpeck(speck)))
									{
										g.SetColor(255, 0, 0);
									}
									g.DrawString(parts.GetSpeckText(speck), (float)nameX, (float)y, 4);
									nameX -= columnStep;
								}
							}
						}
						else if (pageId == 2)
						{
							g.DrawString(parts.GetName(), (float)nameX, (float)y);
							for (int l = 0; l < slotCount; l++)
							{
								// Slots are drawn left to right from slotsLeft, with reinforceSlot_
								// read in reverse order.
								nameX = slotsLeft + l * 15;
								apdat_.DrawReinforceSlot(g, nameX, y - 1, parts.reinforceSlot_[slotCount - 1 - l]);
							}
						}
						if (parts != null && parts.IsWorking())
						{
							apdat_.resGame_.DrawSeb(g, (float)(wnd[7] - 15), (float)(y - 2), 55, 5);
						}
						if (this.ary3_ != null && this.ary3_.Contains(parts))
						{
							apdat_.resCom_.DrawSeb(g, (float)(wnd[7] - 8), (float)y, 90);
						}
					}
					if (this.select_ == j)
					{
						apdat_.resCom_.seb[2].Draw(g, (float)(iconX - 10), (float)(y + 6), apdat_.resCom_.img, -1);
					}
				}
				y += 20;
			}
			// The info area sits 41 px above the bottom, below a ruled line.
			y = wnd[8] - 41;
			g.SetColor(AppData.COLOR_RULED_LINE);
			g.DrawLine((float)(wnd[9] + 2), (float)y, (float)(wnd[7] - 3), (float)y, 1f);
			y += 6;
			Parts selectedParts = null;
			if (0 <= this.select_ && this.select_ < list.Size())
			{
				DataPack selectedPack = (DataPack)list.ElementAt(this.select_);
				selectedParts = selectedPack.GetParts();
				this.DrawPartsInfo(g, wnd[9] + 5, y, wnd[10] - 10, selectedParts);
				g.SetColor(60, 100, 200);
				if (selectedParts != null)
				{
					g.DrawString2(selectedParts.GetExplain(), 120f, (float)(y + 17), 2);
				}
			}
			return selectedParts;
		}

		/// <summary>
		/// Returns the part at select_ after this frame's moves, or null for header and remove
		/// rows.
		/// </summary>
		private Parts ControlPartsTable()
		{
			int oldPage = this.page_;
			if (this.canvas_.CheckKeyRepeat(65536))
			{
				// Adding Size before the modulo keeps the page index non-negative: going back from
				// page 0 of 3 gives (0-1+3)%3 = 2.
				this.page_ = (this.page_ - 1 + this.ary1_.Size()) % this.ary1_.Size();
			}
			if (this.canvas_.CheckKeyRepeat(262144))
			{
				this.page_ = (this.page_ + 1 + this.ary1_.Size()) % this.ary1_.Size();
			}
			if (oldPage != this.page_)
			{
				this.scrollValue_ = 0;
				this.select_ = 0;
				// When value4_ is 1, a new page starts on row 1, so row 0 is skipped.
				if (this.value4_ == 1) 
				{
					this.select_ = 1;
				}
			}
			object[] pageEntry = (object[])this.ary1_.ElementAt(this.page_);
			java.util.Vector list = (java.util.Vector)pageEntry[1];
			Parts parts = null;
			int step = 0;
			if (this.canvas_.CheckKeyRepeat(131072))
			{
				step = -1;
			}
			else if (this.canvas_.CheckKeyRepeat(524288))
			{
				step = 1;
			}
			if (step != 0)
			{
				// The selection moves and wraps until it reaches a row whose type_ is 0, trying at
				// most one full cycle. With rows [type 2, part, part] and select_ 1, moving up
				// skips row 0 and lands on row 2. If no row qualifies, the selection returns to
				// where it started.
				for (int i = 0; i < list.Size(); i++)
				{
					this.select_ = (this.select_ + step + list.Size()) % list.Size();
					DataPack dataPack = (DataPack)list.ElementAt(this.select_);
					if (dataPack.type_ == 0)
					{
						break;
					}
				}
				this.ScrollUpdatePartstable();
			}
			if (this.select_ < list.Size())
			{
				DataPack selected = (DataPack)list.ElementAt(this.select_);
				parts = selected.GetParts();
			}
			if (this.apdat_.IsPushSoftLabel(19))
			{
				this.tab_ = (this.tab_ + 1) % this.tabs_.Length;
			}
			// Soft labels 55 and 56 swap the two page lists and toggle value4_ between 0 and 1; a
			// value4_ of -1 turns the swap off. The reset mirrors a page change, starting on row 1
			// in mode 1.
			if (this.apdat_.IsPushSoftLabel(55) || this.apdat_.IsPushSoftLabel(56))
			{
				if (this.value4_ != -1)
				{
					java.util.Vector swap = this.ary1_;
					this.ary1_ = this.ary2_;
					this.ary2_ = swap;
					this.value4_ = (this.value4_ + 1) % 2;
					this.page_ = 0;
					this.scrollValue_ = 0;
					this.select_ = ((this.value4_ != 0) ? 1 : 0);
					this.ScrollUpdatePartstable();
				}
			}
			return parts;
		}

		/// <summary>
		/// Keeps select_ within the 6 visible rows. When the first row is a type_ 2 header and row
		/// 1 is selected, a scroll of 1 would hide that header, so the scroll is set back to 0.
		/// </summary>
		private void ScrollUpdatePartstable()
		{
			object[] pageEntry = (object[])this.ary1_.ElementAt(this.page_);
			java.util.Vector list = (java.util.Vector)pageEntry[1];
			this.ScrollUpdate(list.Size(), 6);
			if (this.scrollValue_ == 1 && this.select_ == 1 && ((DataPack)list.FirstElement()).type_ == 2)
			{
				this.scrollValue_ = 0;
			}
		}

		/// <summary>
		/// Each partsList entry is an object[] with a Parts at [0] and an optional Airplane at [1].
		/// Returns a Vector of object[] pairs: a JInteger category id, or -1 for the all page, and
		/// a Vector of DataPack rows.
		/// </summary>
		private java.util.Vector GetPartsTable(java.util.Vector partsList, bool remove)
		{
			int[] partsMax = new int[this.apdat_.partsCategoryData_.Length];
			int[] partsNum = new int[this.apdat_.partsCategoryData_.Length];
			if (this.airplane_ != null)
			{
				for (int i = 0; i < partsMax.Length; i++)
				{
					partsMax[i] = this.airplane_.GetPartsMax(i);
					partsNum[i] = this.airplane_.GetPartsNum(i);
				}
				if (this.parts_ != null)
				{
					int categoryId = this.parts_.GetCategoryId();
					// The part being replaced is not counted against its category. partsMax and
					// partsNum are filled but not used further here.
					partsNum[categoryId]--;
				}
			}
			int[] categoryOrder = new int[this.apdat_.partsCategoryData_.Length];
			for (int j = 0; j < categoryOrder.Length; j++)
			{
				categoryOrder[j] = j;
			}
			// A bubble pass moves categories that are full (count at or above limit) behind those
			// with room, and otherwise keeps id order. With category 0 full and categories 1 and 2
			// open, the order becomes 1, 2, 0.
			if (this.equipPartsCategories_ != null)
			{
				for (int k = 0; k < categoryOrder.Length - 1; k++)
				{
					for (int l = categoryOrder.Length - 1; l > k; l--)
					{
						int earlier = categoryOrder[l - 1];
						int later = categoryOrder[l];
						if (this.equipPartsCategories_[earlier][0] >= this.equipPartsCategories_[earlier][1] && this.equipPartsCategories_[later][0] < this.equipPartsCategories_[later][1])
						{
							main.Util.ArrayChange(categoryOrder, l - 1, l);
						}
					}
				}
			}
			// categoryRank maps a category id to its sorted position, for use in the row sort key.
			int[] categoryRank = new int[this.apdat_.partsCategoryData_.Length];
			for (int m = 0; m < categoryOrder.Length; m++)
			{
				categoryRank[categoryOrder[m]] = m;
			}
			java.util.Vector pages = new java.util.Vector();
			// n of -1 builds the all-categories page, which takes every entry.
			for (int n = -1; n < categoryOrder.Length; n++)
			{
				java.util.Vector pageParts = new java.util.Vector();
				for (int i = 0; i < partsList.Size(); i++)
				{
					object[] entry = (object[])partsList.ElementAt(i);
					if (n == -1 || ((Parts)entry[0]).GetCategoryId() == categoryOrder[n])
					{
						pageParts.AddElement(entry);
					}
				}
				// Empty category pages are skipped, but the all page is kept even when empty.
				if (n == -1 || pageParts.Size() > 0)
				{
					java.util.Vector planes = new java.util.Vector();
					java.util.Vector planeParts = new java.util.Vector();
					// Group 0 is keyed by a null airplane and collects unowned parts; it comes
					// first and gets no header row.
					planes.AddElement(null);
					planeParts.AddElement(new java.util.Vector());
					for (int i = 0; i < pageParts.Size(); i++)
					{
						object[] entry = (object[])pageParts.ElementAt(i);
						Parts parts = (Parts)entry[0];
						Airplane airplane = (Airplane)((1 < entry.Length) ? entry[1] : null);
						// Entries are grouped by airplane in the order each airplane is first
						// seen.
						int groupIndex = planes.IndexOf(airplane);
						if (groupIndex == -1)
						{
							planes.AddElement(airplane);
							planeParts.AddElement(new java.util.Vector());
							groupIndex = planes.Size() - 1;
						}
						java.util.Vector group = (java.util.Vector)planeParts.ElementAt(groupIndex);
						group.AddElement(parts);
					}
					for (int i = 0; i < planes.Size(); i++)
					{
						java.util.Vector group = (java.util.Vector)planeParts.ElementAt(i);
						// Bubble sort by category rank times 10000000 plus sort_. Rank 1 with
						// sort_ 250 gives 10000250, which sorts after rank 0 with any sort_ below
						// 10000000.
						for (int j = 0; j < group.Size() - 1; j++)
						{
							for (int k = group.Size() - 1; k > j; k--)
							{
								Parts prevParts = (Parts)group.ElementAt(k - 1);
								Parts nextParts = (Parts)group.ElementAt(k);
								int prevKey = categoryRank[prevParts.GetCategoryId()] * 10000000 + prevParts.GetData().sort_;
								int nextKey = categoryRank[nextParts.GetCategoryId()] * 10000000 + nextParts.GetData().sort_;
								if (prevKey > nextKey)
								{
									main.Util.ArrayChange(group, k - 1, k);
								}
							}
						}
						// The remove row goes at the head of every group, including an otherwise
						// empty unowned group, so that group still yields a remove row.
						if (remove)
						{
							group.InsertElementAt(null, 0);
						}
					}
					java.util.Vector rows = new java.util.Vector();
					for (int i = 0; i < planes.Size(); i++)
					{
						Airplane plane = (Airplane)planes.ElementAt(i);
						java.util.Vector group = (java.util.Vector)planeParts.ElementAt(i);
						if (group.Size() != 0)
						{
							if (plane != null)
							{
								rows.AddElement(new DataPack(plane));
							}
							for (int j = 0; j < group.Size(); j++)
							{
								Parts parts = (Parts)group.ElementAt(j);
								rows.AddElement(new DataPack(parts));
							}
						}
					}
					pages.AddElement(new object[]
					{
						new JInteger((n == -1) ? -1 : categoryOrder[n]),
						rows
					});
				}
			}
			// With exactly one category page, that page only repeats the all page and is dropped.
			if (pages.Size() == 2)
			{
				pages.RemoveElementAt(1);
			}
			return pages;
		}

		/// <summary>
		/// Uses the floor's labo task target only while a task is set (type_ other than -1).
		/// </summary>
		private int[] DrawFloorView(Graphics g, int x, int y, int width, int height, HangarFloor floor)
		{
			DataPack target = null;
			if (floor.laboTask_ != null && floor.laboTask_.type_ != -1)
			{
				target = floor.laboTask_.target_;
			}
			return this.DrawFloorView(g, x, y, width, height, floor, target);
		}

		/// <summary>
		/// Draws a framed, clipped floor scene, and writes its centre x and bottom y into
		/// drawFloorView_reult, which the next call overwrites.
		/// </summary>
		private int[] DrawFloorView(Graphics g, int x, int y, int width, int height, HangarFloor floor, DataPack data)
		{
			g.SetColor(0, 0, 0);
			g.DrawRect2((float)(x - 1), (float)(y - 1), (float)(width + 2), (float)(height + 2));
			g.ClipRect((float)x, (float)y, (float)width, (float)height, true);
			int centerX = x + width / 2;
			int bottom = y + height;
			if (data != null && data.type_ == 2)
			{
				Airplane plane = data.GetPlane();
				int[] renderRect = Fighter.GetRenderRect(plane.GetShapePattern(0), 2, 1f, 0f, false);
				// A wide airplane pushes the centre left. With width 100 and a render extent of
				// 70, the centre moves 20 px left.
				if (width / 2 < renderRect[0] + renderRect[2])
				{
					centerX -= renderRect[0] + renderRect[2] - width / 2;
				}
			}
			int[] floorPosition = this.apdat_.hangar_.GetFloorPosition(floor.xi_, 0);
			this.apdat_.resHangar_.DrawSeb(g, (float)(centerX - floorPosition[0]), (float)(bottom - 80 + 10), 1);
			// state_ 1 draws one fixed sprite in place of the floor model; model 5 cycles 4
			// frames, 2 ticks per frame.
			if (floor.state_ == 1)
			{
				this.apdat_.resHangar_.DrawSeb(g, (float)centerX, (float)bottom, 46, 0);
			}
			else
			{
				int frame = 0;
				if (floor.modelId_ == 5)
				{
					frame = this.loopCounter_ / 2 % 4;
				}
				this.apdat_.resHangar_.DrawSeb(g, (float)centerX, (float)bottom, floor.GetData().seb_, frame);
				if (floor.modelId_ == 3)
				{
					// Model 3 animates at 4 ticks per frame, or 2 while its task has started.
					int ticksPerFrame = 4;
					if (floor.laboTask_.type_ != -1 && floor.laboTask_.start_)
					{
						ticksPerFrame = 2;
					}
					this.apdat_.resHangar_.DrawSeb(g, (float)centerX, (float)bottom, 17, this.loopCounter_ / ticksPerFrame % 4);
					this.apdat_.resHangar_.DrawSeb(g, (float)centerX, (float)bottom, 18, this.loopCounter_ / ticksPerFrame % 4);
					if (floor.laboTask_.type_ != -1 && floor.laboTask_.start_)
					{
						this.apdat_.resHangar_.DrawSeb(g, (float)centerX, (float)bottom, 19, this.loopCounter_ / ticksPerFrame % 4);
						this.apdat_.resHangar_.DrawSeb(g, (float)centerX, (float)bottom, 20, this.loopCounter_ / ticksPerFrame % 4);
					}
					this.apdat_.resHangar_.DrawSeb(g, (float)centerX, (float)bottom, 21, this.loopCounter_ / ticksPerFrame % 4);
					if (floor.laboTask_.type_ == 3 && !floor.laboTask_.start_)
					{
						// Item icons are centred 15 px apart; three items sit at -15, 0 and +15
						// from the centre.
						int iconStep = 15;
						for (int i = 0; i < floor.laboTask_.workData_.Size(); i++)
						{
							int iconX = x + width / 2 - (floor.laboTask_.workData_.Size() - 1) * iconStep / 2 + i * iconStep;
							int iconY = bottom - 12;
							DataPack work = (DataPack)floor.laboTask_.workData_.ElementAt(i);
							this.apdat_.resCom_.DrawSeb(g, (float)(iconX - 7), (float)(iconY - 14), 104, 1);
							this.apdat_.resCom_.DrawSeb(g, (float)(iconX - 7), (float)(iconY - 14), 9, work.GetItemData(true).icon_);
						}
					}
					if (floor.laboTask_.type_ == 4 && !floor.laboTask_.start_)
					{
						TechnologyData technology = floor.laboTask_.target_.GetTechnology();
						int iconX = x + width / 2;
						int iconY = bottom - 12;
						this.apdat_.DrawIcon(g, iconX - 13, iconY - 18, technology.icon_, false);
					}
					// An 8-frame cycle shows sprite 28 only on frames 1 to 4, as frames 0 to 3.
					if (floor.laboTask_.type_ != -1 && floor.laboTask_.start_ && !floor.laboTask_.end_)
					{
						frame = this.loopCounter_ / ticksPerFrame % 8;
						if (1 <= frame && frame <= 4)
						{
							this.apdat_.resHangar_.DrawSeb(g, (float)centerX, (float)bottom, 28, frame - 1);
						}
						this.apdat_.resHangar_.DrawSeb(g, (float)centerX, (float)bottom, 29, 0);
						this.apdat_.DrawLaboMessage(g, centerX, bottom, this.floor_);
					}
				}
				if (floor.modelId_ == 7 || floor.modelId_ == 6)
				{
					int sebId = (floor.modelId_ == 6) ? 42 : 45;
					// param_[0] of -1 draws nothing; otherwise the sprite bobs 2 px every 8 ticks.
					if (floor.param_[0] != -1)
					{
						this.apdat_.resHangar_.DrawSeb(g, (float)centerX, (float)(bottom + 2 - 45 - this.loopCounter_ / 8 % 2 * 2), sebId, floor.param_[0]);
					}
				}
				if (data != null)
				{
					if (data.type_ == 2)
					{
						Airplane plane = data.GetPlane();
						this.apdat_.DrawAirplane(g, centerX, bottom - 15, 0, 2, plane, 0, null, 3, 100, true, 0, false);
					}
					else if (data.type_ == 0 || data.type_ == 4)
					{
						this.apdat_.resHangar_.DrawSeb(g, (float)centerX, (float)(bottom - 10), 32);
						Parts parts = data.GetParts();
						PartsData partsData = data.GetPartsData();
						if (parts != null)
						{
							partsData = parts.GetData();
						}
						// Arms are drawn twice: first one pixel lower under render mode 1,0,128
						// and a clip starting 26 px above the bottom, then normally on top.
						if (partsData.IsArms())
						{
							g.SetClip(0f, (float)(bottom - 24 - 2), 240f, 240f);
							g.SetRenderMode(1, 0, 128);
							if (parts != null)
							{
								this.apdat_.DrawParts(g, centerX, bottom - 24 + partsData.cartOffset_[1] + 1, parts, 66);
							}
							else
							{
								this.apdat_.DrawParts(g, centerX, bottom - 24 + partsData.cartOffset_[1] + 1, partsData, 66);
							}
							g.SetRenderMode();
							g.ClearClip();
							if (parts != null)
							{
								this.apdat_.DrawParts(g, centerX, bottom - 24 + partsData.cartOffset_[1], parts, 66);
							}
							else
							{
								this.apdat_.DrawParts(g, centerX, bottom - 24 + partsData.cartOffset_[1], partsData, 66);
							}
						}
						else
						{
							this.apdat_.resHangar_.DrawSeb(g, (float)(centerX - 8), (float)(bottom - 24 - 16), 34);
							if (parts != null)
							{
								this.apdat_.DrawIcon(g, centerX - 8, bottom - 24 - 16, parts, true, true, true, true, null);
							}
							else
							{
								this.apdat_.DrawIcon(g, centerX - 8, bottom - 24 - 16, partsData, true, null);
							}
						}
					}
				}
			}
			// Pops the clip pushed by ClipRect at the start.
			g.PopClip();
			drawFloorView_reult[0] = centerX;
			drawFloorView_reult[1] = bottom;
			return drawFloorView_reult;
		}

		/// <summary>
		/// Draws count filled out of max cells, and draws nothing when max is 0 or less. When
		/// active, the cell at index count is outlined in orange.
		/// </summary>
		public void DrawSkillGauge(Graphics g, int left, int right, int y, int count, int max, bool active)
		{
			if (max <= 0)
			{
				return;
			}
			Seb seb = this.apdat_.resCom_.seb[122];
			// Below 10 cells, left..right is split evenly and the last cell is snapped to right.
			// Each cell stretches sprite frame 0 (empty) or 1 (filled): two end caps of half the
			// sprite width each, with the middle column repeated.
			if (max < 10)
			{
				for (int i = 0; i < max; i++)
				{
					int[] evenlyDivisionArea = this.apdat_.GetEvenlyDivisionArea(left, right, 0, i, max);
					if (i == max - 1)
					{
						evenlyDivisionArea[1] = right;
					}
					int num = evenlyDivisionArea[1] - evenlyDivisionArea[0] + 1;
					int num2 = 0;
					if (i < count)
					{
						num2 = 1;
					}
					if (active && num2 == 0 && i == count)
					{
						g.SetColor(Graphics.GetColorOfRGB(255, 128, 0));
						g.FillRect((float)(evenlyDivisionArea[0] - 1), (float)(y - 1), (float)num, 12f);
					}
					int[] sprite = seb.GetSprite(num2, 0);
					Image image = this.apdat_.resCom_.img[sprite[1]];
					int num3 = sprite[4] / 2;
					int num4 = sprite[4] / 2;
					int num5 = num - (num3 + num4);
					// The caps shrink in turn when a cell is narrower than the sprite. With sprite
					// width 8 and cell width 5, the caps go from 4+4 to 2+3 and no middle is left.
					while (num5 < 0)
					{
						num3--;
						num5++;
						if (num5 < 0)
						{
							num4--;
							num5++;
						}
					}
					g.DrawImage(image, (float)evenlyDivisionArea[0], (float)y, sprite[2], sprite[3], num3, sprite[5]);
					g.DrawImage(image, (float)(evenlyDivisionArea[1] - num4), (float)y, sprite[2] + sprite[4] - num4, sprite[3], num4, sprite[5]);
					for (int j = 0; j < num5; j++)
					{
						g.DrawImage(image, (float)(evenlyDivisionArea[0] + num3 + j), (float)y, sprite[2] + num3, sprite[3], 1, sprite[5]);
					}
					if (active && num2 == 0 && i == count)
					{
						g.SetColor(Graphics.GetColorOfRGB(255, 128, 0));
						g.DrawRect((float)(evenlyDivisionArea[0] - 1), (float)(y - 1), (float)(num - 1), 11f);
					}
				}
			}
			else
			{
				// With 10 or more cells, each cell is 2 px wide and the gauge is max*2+1 px in
				// all. Frame 2 is empty and 5 is filled; +1 is a middle piece, +2 the last one,
				// and the first cell also draws the base frame 1 px left of its piece.
				int num6 = max * 2 + 1;
				int num7 = left + AppData.ClampMax((right - left - num6) / 2, 0);
				int num8 = 0;
				int num9 = 0;
				for (int k = 0; k < max; k++)
				{
					int num10 = 2;
					if (k < count)
					{
						num10 = 5;
					}
					int num11 = num7;
					int num12 = 2;
					if (k == 0)
					{
						num12++;
					}
					if (k == 0)
					{
						this.apdat_.resCom_.DrawSeb(g, (float)num11, (float)y, 122, num10);
						num11++;
					}
					if (active && num10 == 2 && k == count)
					{
						num8 = num11;
						num9 = 1;
					}
					if (k == max - 1)
					{
						this.apdat_.resCom_.DrawSeb(g, (float)num11, (float)y, 122, num10 + 2);
					}
					else
					{
						this.apdat_.resCom_.DrawSeb(g, (float)num11, (float)y, 122, num10 + 1);
					}
					num11 += 2;
					num7 += num12;
				}
				// The outline covers the 2 px cell at index count, found during the loop.
				if (num9 > 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(255, 128, 0));
					g.DrawRect2((float)(num8 - 1), (float)(y - 1), (float)(num9 + 2), 12f);
				}
			}
		}
	}
}
