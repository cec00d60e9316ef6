/*
 * Draws area bars and icons, lottery containers, quest prizes and analysis results, and computes
 * lottery items, purchase lists, random character stats, refuel and mercenary costs and recruit or
 * consort candidate lists. The field-bar path runs DrawFieldBar, then the AreaData overload of
 * DrawFieldBarImage, then the int overload, which returns the shared drawFieldBarImage_result
 * array. ResetPcStatus sets value1_, and GetMercenaryRequireCost scales every table cost by that
 * value. GetRefuelCost builds on GetRefuelSize, and DrawContainer draws the floor before the wall
 * so the wall lands on top.
 */
namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Draws a 15x15 rounded frame, then a 14x14 crop of the area icon one pixel inside it.
		/// </summary>
		public void DrawFieldIcon(bririlin.unity.ui.Graphics g, int x, int y, data.AreaData
			 field)
		{
			g.SetColor(60, 60, 128);
			apdat_.DrawArcRect(g, x, y, 15, 15, (byte)1);
			int[] sprite = apdat_.resCom_.seb[141].GetSprite(field.icon_, 0);
			// Centers the 14-pixel crop inside the sprite. For a 20x18 sprite the crop starts 3
			// pixels right and 2 pixels down. For a 13-wide sprite, (13-14)/2 truncates to 0.
			int srcX = sprite[2] + (sprite[4] - 14) / 2;
			int srcY = sprite[3] + (sprite[5] - 14) / 2;
			g.DrawImage(apdat_.resCom_.img[sprite[1]], (float)(x + 1), (float)(y + 1), srcX, 
				srcY, 14, 14);
		}

		/// <summary>
		/// Draws the plain bar first. For challenge areas with chalStageDetail set, it overlays the
		/// landform icons of the last two stages, then the mark. It returns the int overload's
		/// shared array unchanged.
		/// </summary>
		public int[] DrawFieldBarImage(bririlin.unity.ui.Graphics g, int x, int y, int w, 
			data.AreaData field, bool chalStageDetail = false)
		{
			int[] result = DrawFieldBarImage(g, x, y, w, field.icon_);
			int left = x;
			int right = x + w;
			if (field.IsChallenge() && chalStageDetail)
			{
				int i = 0;
				int division = 0;
				// Visits stages Length-2 and Length-1. With a single stage, the first index is -1
				// and is skipped, and because division only grows after a draw, that stage fills
				// slot 0.
				while (i < 2)
				{
					int stageIndex = field.stages_.Length - 2 + i;
					if (stageIndex < 0)
					{
						i++;
						continue;
					}
					int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(left, right, 0, division, 3);
					// Horizontal clip to this slot's strip. It must be matched by the PopClip
					// below, or later drawing stays clipped.
					g.ClipRect((float)evenlyDivisionArea[0], 0f, (float)(evenlyDivisionArea[1] - evenlyDivisionArea
						[0]), 240f, true);
					data.StageData stageData = apdat_.stageData_[field.stages_[stageIndex]];
					data.AreaData areaData = stageData.GetLandformAreas()[0];
					int[] sprite = apdat_.resCom_.seb[141].GetSprite(areaData.icon_, 0);
					int spriteWidth = sprite[4];
					int drawX;
					// Tiles the icon from the strip's left edge in steps of its width. The last
					// tile may overrun the strip, and the clip cuts it off.
					for (drawX = evenlyDivisionArea[0]; drawX < evenlyDivisionArea[1]; drawX += spriteWidth)
					{
						apdat_.resCom_.DrawSeb(g, (float)drawX, (float)y, 141, areaData.icon_);
					}
					g.PopClip();
					division++;
					i++;
				}
			}
			// A mark of -1 means no mark is drawn.
			if (field.mark_ != -1)
			{
				apdat_.resGame_.DrawSeb(g, (float)x, (float)y, 100, field.mark_);
			}
			return result;
		}

		/// <summary>
		/// Draws a three-piece frame 3 pixels above y and a repeated image tile across the full
		/// width. With x=10 and w=100, the left cap is at 7, the middle runs from 10 for 100
		/// pixels, and the right cap is at 110. The result is [center x, y+4] in a shared array
		/// that the next call overwrites, so callers read it immediately.
		/// </summary>
		public int[] DrawFieldBarImage(bririlin.unity.ui.Graphics g, int x, int y, int w, int
			 image)
		{
			int left = x;
			int right = x + w;
			int barStart = left;
			int frameY = y - 3;
			int margin = 3;
			apdat_.resCom_.DrawSeb(g, (float)(x - margin), (float)frameY, 142, 0);
			apdat_.DrawSebRepeat(g, apdat_.resCom_, x + 3 - margin, frameY, 142, 1, w - 6 + margin
				 * 2);
			apdat_.resCom_.DrawSeb(g, (float)(x + w - 3 + margin), (float)frameY, 142, 2);
			int[] sprite = apdat_.resCom_.seb[141].GetSprite(image, 0);
			int spriteWidth = sprite[4];
			apdat_.DrawSebRepeat(g, apdat_.resCom_, barStart, y, 141, image, right - barStart);
			int textY = y + 4;
			int[] result = drawFieldBarImage_result;
			result[0] = left + (right - left) / 2;
			result[1] = textY;
			return result;
		}

		/// <summary>
		/// Focus swaps the text and outline colors. The name layout depends on the area kind, and
		/// guerrilla areas also get a countdown.
		/// </summary>
		public void DrawFieldBar(bririlin.unity.ui.Graphics g, int x, int y, int w, data.AreaData
			 field, bool focus, bool drawName = true)
		{
			int right = x + w;
			int textY = y + 4;
			int textColor = bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255);
			int outlineColor = bririlin.unity.ui.Graphics.GetColorOfRGB(64, 64, 64);
			if (focus)
			{
				textColor = main.AppData.COLOR_SELECT_TEXT;
				outlineColor = main.AppData.COLOR_SELECT_BG;
			}
			int[] barInfo = DrawFieldBarImage(g, x, y, w, field);
			g.SetColor(textColor);
			if (drawName)
			{
				// Type 0 shows the number at x+25 and the name 20 pixels right of the bar center
				// returned above.
				if (field.type_ == 0)
				{
					g.DrawStringBold(LT("No.<0>", (long)field.number_), (float)(x + 25), (float)barInfo
						[1], outlineColor);
					g.DrawStringBold(field.name_, (float)(barInfo[0] + 20), (float)barInfo[1], outlineColor
						, 2);
				}
				else if (field.IsChallenge())
				{
					g.DrawStringBold(field.name_, (float)barInfo[0], (float)barInfo[1], outlineColor, 2);
				}
				else if (field.IsGuerrilla())
				{
					g.DrawStringBold(field.name_, (float)(barInfo[0] + 5), (float)barInfo[1], outlineColor
						, 2);
				}
			}
			if (field.IsGuerrilla())
			{
				// Converts guerrillaTime_ hours to milliseconds and subtracts the time elapsed
				// since guerrillaBeginTime_, floored at 0. For 2 hours with 30 minutes elapsed:
				// 7,200,000 - 1,800,000 = 5,400,000.
				long remainTime = main.AppData.ClampMin((long)(field.guerrillaTime_ * 60 * 60 * 1000)
					 - (main.AppData.GetTimeMillis() - field.guerrillaBeginTime_), 0L);
				// Pushed font 7 applies to the label and digits and is popped afterwards.
				g.PushFont(7);
				string text = LT("残り時間");
				g.SetColor(60, 100, 200);
				g.SetColor(255, 255, 255);
				g.DrawStringBold(text, (float)(right - 5), (float)(textY - 2), bririlin.unity.ui.Graphics.GetColorOfRGB
					(60, 100, 200), 4);
				apdat_.DrawTimeDigital(g, right - 5, textY + 7, remainTime, 4, false);
				g.PopFont();
			}
			// The "new" badge is drawn only on the field-select and bell-field screens.
			if (type_ == TYPE_FIELD_SELECT || type_ == TYPE_BELL_FIELD)
			{
				if (field.IsNew())
				{
					apdat_.DrawNew(g, x + 1, y + 1, 0, 0.67f);
				}
			}
		}

		/// <summary>
		/// Purchasable items with stock above zero carry that stock as their option (cast to int).
		/// Every entry in parts_ is added with option 1.
		/// </summary>
		private java.util.Vector GetPurchaseList()
		{
			java.util.Vector purchaseList = new java.util.Vector();
			for (int i = 0; i < apdat_.items_.Length; i++)
			{
				game.Item item = apdat_.items_[i];
				if (item != null && item.IsPurchase() && item.GetStock() > 0L)
				{
					purchaseList.AddElement(new game.DataPack(item).SetOption((int)item.GetStock()));
				}
			}
			for (int j = 0; j < apdat_.parts_.Size(); j++)
			{
				game.Parts element = (game.Parts)apdat_.parts_.ElementAt(j);
				purchaseList.AddElement(new game.DataPack(element).SetOption(1));
			}
			return purchaseList;
		}

		/// <summary>
		/// Sets value1_, resets base stats, then spends a random point budget on stats chosen from
		/// clist1_ entries whose first element is 4. Entry element 1 is the status index, and
		/// element 2 is zeroed.
		/// </summary>
		private void ResetPcStatus()
		{
			value1_ = 20 + main.Util.Random(40);
			java.util.Vector candidates = new java.util.Vector();
			for (int i = 0; i < clist1_.Length; i++)
			{
				for (int j = 0; j < clist1_[i].Length; j++)
				{
					if (clist1_[i][j][0] == 4)
					{
						clist1_[i][j][2] = 0;
						candidates.AddElement(clist1_[i][j]);
					}
				}
			}
			for (int k = 0; k < chara_.status_.Length; k++)
			{
				chara_.status_[k] = (short)(1 + main.Util.Random(7));
			}
			// Each step adds 10+Random(10), capped by the remaining budget and by 50 minus the
			// stat, so no stat passes 50. With a budget of 45, a stat of 44 and a roll of 15:
			// min(15,45)=15, then min(15,6)=6, so the stat becomes 50 and the budget 39.
			for (int remaining = 40 + main.Util.Random(60); remaining > 0; )
			{
				int index = main.Util.Random(candidates.Size());
				int[] entry = (int[])candidates.ElementAt(index);
				// A stat already at 50 is skipped without spending budget, and another entry is
				// drawn.
				if (50 <= chara_.status_[entry[1]])
				{
					continue;
				}
				int add = main.AppData.ClampMax(10 + main.Util.Random(10), remaining);
				add = main.AppData.ClampMax(add, 50 - (int)chara_.status_[entry[1]]);
				chara_.status_[entry[1]] += (short)add;
				remaining -= add;
			}
		}

		/// <summary>
		/// Builds one selection flag per salvage plane and a 5-column grid of plane indices, with
		/// -1 in empty cells. For 7 planes: (7+4)/5 = 2 rows, and row 1 is [5,6,-1,-1,-1].
		/// </summary>
		private void InitSalvageTable()
		{
			selectList_ = new bool[apdat_.salvageAirplanes_.Size()];
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[] { (apdat_.salvageAirplanes_.Size() + 5
				 - 1) / 5, 5 });
			main.Util.ArrayInit(qlist1_, -1);
			for (int i = 0; i < apdat_.salvageAirplanes_.Size(); i++)
			{
				int row = i / 5;
				int col = i % 5;
				qlist1_[row][col] = i;
			}
		}

		/// <summary>
		/// Loops until a candidate with data is produced. Items, parts and planes are rewrapped as
		/// fresh instances with quality set. sample skips the random quality and attribute rolls,
		/// and lucky raises rareLevel by one.
		/// </summary>
		private game.DataPack MakeLotteryItem(bool lucky, bool sample = false)
		{
			data.LotData lotData = lot_;
			int rareLevel = lotData.rare_ + (lucky ? 1 : 0);
			game.DataPack result = null;
			while (result == null)
			{
				game.DataPack candidate = null;
				// Lot type 1 always yields planes. Lot id 2 always yields parts. Otherwise parts
				// come on a Random(4) of 0, and a Random(10) roll splits the rest: 0 seed, 1 egg,
				// 2 tool, else material.
				if (lotData.type_ == 1)
				{
					candidate = new game.DataPack(apdat_.RandomChoicePlane(true, lotData.rare_ > 0, 
						lucky));
				}
				else if (main.Util.Random(4) == 0 || lotData.id_ == 2)
				{
					candidate = new game.DataPack(apdat_.RandomChoiceParts(-1, true, lucky));
				}
				else
				{
					int roll = main.Util.Random(10);
					if (roll == 0)
					{
						candidate = new game.DataPack(apdat_.RandomChoiceSeed(true, lucky));
					}
					else if (roll == 1)
					{
						candidate = new game.DataPack(apdat_.RandomChoiceEgg(true, lucky, false));
					}
					else if (roll == 2)
					{
						candidate = new game.DataPack(apdat_.RandomChoiceTool(true, lucky));
					}
					else
					{
						candidate = new game.DataPack(apdat_.RandomChoiceMaterial(true, lucky));
					}
				}
				// A choice with no data repeats the whole loop.
				if (candidate.data_ == null)
				{
					continue;
				}
				if (candidate.type_ == 1)
				{
					game.Item item = new game.Item(candidate.GetItemData());
					if (!sample)
					{
						// Random quality tier is 0 only when rareLevel is 0. A lucky pull on a
						// rare-0 lot therefore gets tier 1.
						item.SetRandomQuality((rareLevel == 0) ? 0 : 1);
					}
					// Lucky common items at or below the material high-value threshold gain one
					// quality level, capped at 2. Parts and planes below use a cap of 3.
					if (lucky && item.GetData().rare_ == 0 && item.GetData().GetValue(false) <= apdat_
						.GetHighValueFromMaterial())
					{
						item.SetQuality(main.AppData.ClampMax(item.GetQuality() + 1, 2));
					}
					candidate = new game.DataPack(item);
					candidate.SetOption(item.GetQuality());
				}
				else if (candidate.type_ == 4)
				{
					game.Parts parts = new game.Parts(candidate.GetPartsData());
					if (!sample)
					{
						parts.SetRandomQuality((rareLevel == 0) ? 0 : 1);
					}
					if (!sample)
					{
						parts.SetRandomAttribute(-1, 30);
					}
					if (lucky && parts.GetData().rare_ == 0 && parts.GetData().GetValue() <= apdat_.
						GetHighValueFromParts(parts.GetCategory()))
					{
						parts.SetQuality(main.AppData.ClampMax(parts.quality_ + 1, 3));
					}
					candidate = new game.DataPack(parts);
					candidate.SetOption(parts.quality_);
				}
				else if (candidate.type_ == 5)
				{
					game.Airplane airplane = new game.Airplane(candidate.GetPlaneData());
					if (!sample)
					{
						airplane.SetRandomQuality((rareLevel == 0) ? 0 : 1);
					}
					if (lucky && airplane.GetData().rare_ <= lotData.rare_ && airplane.GetData().GetValue
						() <= apdat_.GetHighValueFromPlane(airplane.GetData().type_))
					{
						airplane.SetQuality(main.AppData.ClampMax(airplane.quality_ + 1, 3));
					}
					int[] renderRect = game.Fighter.GetRenderRect(airplane.GetShapePattern(0), 2, 1f
						, 0f, false);
					// Third render-rect value minus 10, rounded down to a multiple of 5. For
					// example, 47 gives 37, which gives 35. It is stored as the second option.
					int length = (renderRect[2] - 10) / 5 * 5;
					candidate = new game.DataPack(airplane);
					candidate.SetOption(airplane.quality_, length);
				}
				if (candidate != null)
				{
					// The long option is 0 for rareLevel 0 and 2 otherwise.
					candidate.SetOptionLong((rareLevel == 0) ? 0 : 2);
				}
				result = candidate;
			}
			return result;
		}

		private void DrawContainerShadow(bririlin.unity.ui.Graphics g, float x, float y, game.DataPack
			 data)
		{
			// Null data uses frame 0.
			int frame = (data == null) ? 0 : data.GetPlaneData(true).container_;
			g.PushBlendMode(1, 0, 0, 0, 255);
			apdat_.resLottery_.DrawSeb(g, x, y, 10, frame);
			g.PopBlendMode();
		}

		public static void DrawContainer(bririlin.unity.ui.Graphics g, float x, float y, int
			 frame, int open)
		{
			DrawContainerFloor(g, x, y, frame);
			DrawContainerWall(g, x, y, frame, open);
		}

		public static void DrawContainerFloor(bririlin.unity.ui.Graphics g, float x, float y
			, int frame)
		{
			main.AppData appData = main.AppData.GetInstance();
			// BeginLocalCoordination may rewrite x and y by ref. The adjusted values are used
			// until EndLocalCoordination.
			g.BeginLocalCoordination(ref x, ref y);
			appData.resLottery_.DrawSeb(g, x, y, 2, frame, 2);
			g.EndLocalCoordination();
		}

		public static void DrawContainerWall(bririlin.unity.ui.Graphics g, float x, float y, 
			int frame, int open)
		{
			main.AppData appData = main.AppData.GetInstance();
			g.BeginLocalCoordination(ref x, ref y);
			int[][] sprites = appData.resLottery_.seb[2].GetSprites(frame);
			// Only sprite pieces 3 and 4 of the frame are drawn. Their x offsets are eased using
			// open, with 100 passed as the span. Piece 3 goes between minus its width and its own
			// offset, and piece 4 between 0 and its own offset.
			for (int i = 3; i <= 4; i++)
			{
				int[] sprite = sprites[i];
				float offsetX = sprite[6];
				if (i == 3)
				{
					offsetX = bririlin.unity.graph.Graph.Easing(-sprite[4], sprite[6], 100, open, 0);
				}
				else if (i == 4)
				{
					offsetX = bririlin.unity.graph.Graph.Easing(0, sprite[6], 100, open, 0);
				}
				g.DrawImage(appData.resLottery_.img[sprite[1]], x + offsetX, y + sprite[7], sprite[2], 
					sprite[3], sprite[4], sprite[5]);
			}
			g.EndLocalCoordination();
		}

		/// <summary>
		/// Sums fuel limit minus current fuel over units present on the field. Units that are full
		/// or over the limit add nothing.
		/// </summary>
		public int GetRefuelSize()
		{
			game.field.FieldUnit[] units = apdat_.field_.myGroup_.units_;
			int total = 0;
			for (int i = 0; i < units.Length; i++)
			{
				game.field.FieldUnit fieldUnit = units[i];
				if (fieldUnit == null || !fieldUnit.IsExistField())
				{
					continue;
				}
				game.Fighter fighter = fieldUnit.fighter_;
				int fuel = fighter.GetStatus(1);
				int fuelMax = fighter.GetStatusLimit(1)[1];
				int shortage = fuelMax - fuel;
				if (0 < shortage)
				{
					total += shortage;
				}
			}
			return total;
		}

		/// <summary>
		/// 25 per missing unit, scaled by (100 + 5 x level) percent, then rounded down to a
		/// multiple of 50 with a floor of 50 when above zero. 30 units at level 4 gives 750, then
		/// 900. 1 unit at level 0 gives 25, which rounds to 0 and is lifted to 50. The level comes
		/// from the quest if one exists, otherwise from the stage.
		/// </summary>
		public int GetRefuelCost()
		{
			int refuelSize = GetRefuelSize();
			int cost = refuelSize * 25;
			int level = 0;
			if (apdat_.field_.quest_ != null)
			{
				level = apdat_.field_.quest_.level_;
			}
			else
			{
				level = apdat_.field_.stage_.GetLevel();
			}
			int rate = 100 + level * 5;
			cost = cost * rate / 100;
			if (0 < cost)
			{
				cost = main.AppData.ClampMin(cost / 50 * 50, 50);
			}
			return cost;
		}

		private void DrawAnalyzeResult(bririlin.unity.ui.Graphics g, int x, int y, game.Item
			 item)
		{
			data.ItemData sourceData = item.GetData();
			data.ItemData itemData = null;
			// analyzeItem_ of -1 leaves itemData null.
			if (sourceData.analyzeItem_ != -1)
			{
				itemData = apdat_.itemData_[sourceData.analyzeItem_];
			}
			// A potency type takes precedence over the analyzed item. Unanalyzed items show a gray
			// placeholder.
			if (sourceData.analyzePotentType_ != -1)
			{
				g.SetColor(30, 30, 30);
				g.DrawString2(item.GetAnalyzePotenceText(), (float)x, (float)y);
			}
			else if (sourceData.analyzed_)
			{
				apdat_.resCom_.DrawSeb(g, (float)x, (float)(y - 1), 9, itemData.icon_);
				x += 20;
				string s = itemData.name_;
				// The count is appended only above 1, after a space when the name is non-empty.
				if (sourceData.analyzeItemNum_ > 1)
				{
					if (0 < java.lang.StringEx.Length(s))
					{
						s += " ";
					}
					s += itemData.GetNumText(sourceData.analyzeItemNum_);
				}
				g.SetColor(30, 30, 30);
				g.DrawString(s, (float)x, (float)y);
			}
			else
			{
				g.SetColor(128, 128, 128);
				g.DrawString(LT("？？？"), (float)x, (float)y);
			}
		}

		public int GetMercenaryRequireCost(int category, int index)
		{
			// value1_ percent of the table cost, rounded down to 50. value1_ 35 with 1100 gives
			// 385, which becomes 350.
			int cost = value1_ * MERCENARYREQUIRECOST[category][index] / 100;
			cost = cost / 50 * 50;
			return cost;
		}

		/// <summary>
		/// Sums the cost of the option chosen in list1_ for each category.
		/// </summary>
		public int GetMercenaryRequireCost()
		{
			int total = 0;
			for (int i = 0; i < list1_.Length; i++)
			{
				total += GetMercenaryRequireCost(i, list1_[i]);
			}
			return total;
		}

		/// <summary>
		/// Filters eligible characters and assigns each a priority from its cost relative to a band
		/// around the saved value lngs[1]. It then takes whole groups in descending priority order,
		/// picking randomly inside groups above 50 and cheapest first otherwise.
		/// </summary>
		public java.util.Vector GetRecruitNpcList(int num)
		{
			java.util.Vector candidates = new java.util.Vector();
			for (int i = 0; i < apdat_.characters_.Length; i++)
			{
				data.Character character = apdat_.characters_[i];
				if (character != null && character.type_ == 1 && character.state_ != 2 && !character
					.mercenaryLock_ && character.Check(16))
				{
					candidates.AddElement(character);
				}
			}
			int requireType = apdat_.recruitRequire_[0];
			int requireRank = apdat_.recruitRequire_[1];
			long lowCost = 0L;
			// With rank 0, lowCost stays 0, so the low-cost bands only catch negative costs.
			if (0 <= requireRank - 1)
			{
				lowCost = main.AppData.ClampMin((long)apdat_.save_.lngs[1] * MERCENARYREQUIRE_COST_RATIOS
					[requireRank - 1] / 100L / 50 * 50, 0L);
			}
			long highCost = main.AppData.ClampMin((long)apdat_.save_.lngs[1] * MERCENARYREQUIRE_COST_RATIOS
				[requireRank] / 100L / 50 * 50, 500L);
			// The second clamp makes 1000 the effective floor. For example, lngs[1]=2000 with
			// ratio 20 gives 400, which is lifted to 1000.
			highCost = main.AppData.ClampMin(highCost, 1000L);
			int[] priorities = new int[apdat_.characters_.Length];
			int[] costs = new int[apdat_.characters_.Length];
			for (int j = 0; j < candidates.Size(); j++)
			{
				data.Character candidate = (data.Character)candidates.ElementAt(j);
				data.JobData job = candidate.GetJob();
				int priority = 100;
				int mercenaryCost = candidate.GetMercenaryCost();
				if ((long)mercenaryCost < lowCost / 3)
				{
					priority = 25;
				}
				else if ((long)mercenaryCost < lowCost / 2)
				{
					priority = 50;
				}
				else if ((long)mercenaryCost < lowCost)
				{
					priority = 75;
				}
				// High-cost checks run after the low ones and override them. With highCost 1000, a
				// cost of 3500 exceeds 3000 and gets 15.
				if ((long)mercenaryCost > highCost * 20)
				{
					priority = 1;
				}
				else if ((long)mercenaryCost > highCost * 10)
				{
					priority = 4;
				}
				else if ((long)mercenaryCost > highCost * 8)
				{
					priority = 7;
				}
				else if ((long)mercenaryCost > highCost * 6)
				{
					priority = 10;
				}
				else if ((long)mercenaryCost > highCost * 4)
				{
					priority = 13;
				}
				else if ((long)mercenaryCost > highCost * 3)
				{
					priority = 15;
				}
				else if ((long)mercenaryCost > highCost * 2)
				{
					priority = 25;
				}
				else if ((long)mercenaryCost > highCost)
				{
					priority = 50;
				}
				// requireType 0 means no job requirement. A mismatch drops priority by one, so a
				// matching 100 forms a group ahead of a mismatched 99.
				if (requireType != 0 && job.GetMercenaryType() != requireType - 1)
				{
					priority--;
				}
				// Indexed by id_, so ids must be below characters_.Length.
				priorities[candidate.id_] = priority;
				costs[candidate.id_] = mercenaryCost;
			}
			java.util.Vector result = new java.util.Vector();
			while (result.Size() < num && candidates.Size() > 0)
			{
				// maxPriority starts at 0, and the lowest priority possible is 0 (1 minus a
				// mismatch), so each pass removes at least one candidate.
				int maxPriority = 0;
				for (int k = 0; k < candidates.Size(); k++)
				{
					data.Character candidate = (data.Character)candidates.ElementAt(k);
					if (maxPriority < priorities[candidate.id_])
					{
						maxPriority = priorities[candidate.id_];
					}
				}
				java.util.Vector group = new java.util.Vector();
				// Walks backward so removals do not shift indices not yet visited.
				for (int m = candidates.Size() - 1; 0 <= m; m--)
				{
					data.Character element = (data.Character)candidates.ElementAt(m);
					if (maxPriority == priorities[element.id_])
					{
						group.AddElement(element);
						candidates.RemoveElementAt(m);
					}
				}
				if (50 < maxPriority)
				{
					while (result.Size() < num && 0 < group.Size())
					{
						int index = main.Util.Random(group.Size());
						result.AddElement(group.ElementAt(index));
						group.RemoveElementAt(index);
					}
					continue;
				}
				// Bubble sort into ascending cost, so the cheapest characters in a low-priority
				// group are taken first.
				for (int l = 0; l < group.Size() - 1; l++)
				{
					for (int n = group.Size() - 1; l < n; n--)
					{
						data.Character earlier = (data.Character)group.ElementAt(n - 1);
						data.Character later = (data.Character)group.ElementAt(n);
						if (costs[earlier.id_] > costs[later.id_])
						{
							main.Util.ArrayChange(group, n - 1, n);
						}
					}
				}
				while (result.Size() < num && 0 < group.Size())
				{
					result.AddElement(group.ElementAt(0));
					group.RemoveElementAt(0);
				}
			}
			return result;
		}

		public java.util.Vector GetConsortNpcList(int num, int lowLevel, int highLevel)
		{
			int type0Count = 0;
			int otherTypeCount = 0;
			// Counts the team's planes. Type 0 counts as type0, types 1, 2 and 4 as other, and any
			// remaining type as both.
			for (int i = 0; i < 3; i++)
			{
				if (apdat_.battleTeam_[i] == null)
				{
					continue;
				}
				game.Airplane plane = apdat_.battleTeam_[i].plane_;
				if (plane == null)
				{
					continue;
				}
				int planeType = plane.GetData().type_;
				if (planeType == 0)
				{
					type0Count++;
				}
				else if (planeType == 1 || planeType == 2 || planeType == 4)
				{
					otherTypeCount++;
				}
				else
				{
					type0Count++;
					otherTypeCount++;
				}
			}
			int[] weights = new int[apdat_.characters_.Length];
			for (int j = 0; j < apdat_.characters_.Length; j++)
			{
				data.Character character = apdat_.characters_[j];
				if (character == null || character.type_ != 1 || character.state_ == 2 || character
					.mercenaryLock_ || character.planeModel_ == -1)
				{
					continue;
				}
				weights[j] = 100;
				data.AirplaneData airplaneData = apdat_.airplaneData_[character.planeModel_];
				// When the team lacks one side, candidates whose plane belongs to the side already
				// covered are halved to 50.
				if (type0Count == 0 && (airplaneData.type_ == 1 || airplaneData.type_ == 2 || airplaneData
					.type_ == 4))
				{
					weights[j] = 50;
				}
				if (otherTypeCount == 0 && airplaneData.type_ == 0)
				{
					weights[j] = 50;
				}
			}
			for (int k = 0; k < stage_.mapchips_.Length; k++)
			{
				for (int l = 0; l < stage_.mapchips_[k].Length; l++)
				{
					// Map chip values of 100 or more index mapEventData at value minus 100.
					// Characters named by such events get weight 0 and are excluded.
					if (stage_.mapchips_[k][l][2] >= 100)
					{
						data.MapEventData mapEventData = apdat_.mapEventData_[stage_.mapchips_[k][l][2] -
							 100];
						if (mapEventData.chara_ != -1)
						{
							weights[mapEventData.chara_] = 0;
						}
					}
				}
			}
			java.util.Vector entries = new java.util.Vector();
			for (int m = 0; m < weights.Length; m++)
			{
				if (0 < weights[m])
				{
					entries.AddElement(new int[2] { m, weights[m] });
				}
			}
			java.util.Vector result = new java.util.Vector();
			if (0 >= num || entries.Size() <= 0)
			{
				return result;
			}
			java.util.Vector candidates = new java.util.Vector();
			// Widens the level window each pass until enough are collected or entries run out. For
			// 10..12, the next passes are 6..14 and then 2..16. Taken entries are removed, so none
			// repeat.
			while (candidates.Size() < num && entries.Size() > 0)
			{
				for (int idx = entries.Size() - 1; 0 <= idx; idx--)
				{
					int[] entry = (int[])entries.ElementAt(idx);
					data.Character member = apdat_.characters_[entry[0]];
					if (lowLevel <= member.level_ && member.level_ <= highLevel)
					{
						candidates.AddElement(entry);
						entries.RemoveElementAt(idx);
					}
				}
				lowLevel -= 4;
				highLevel += 2;
			}
			for (int n = 0; n < candidates.Size(); n++)
			{
				// Swaps each position with a random one to shuffle.
				main.Util.ArrayChange(candidates, n, main.Util.Random(candidates.Size()));
			}
			// Bubble sort by weight descending that swaps only on strictly smaller weight, so
			// equal weights keep their shuffled order and 100s precede 50s.
			for (int p = 0; p < candidates.Size() - 1; p++)
			{
				for (int q = candidates.Size() - 1; p < q; q--)
				{
					int[] prev = (int[])candidates.ElementAt(q - 1);
					int[] next = (int[])candidates.ElementAt(q);
					if (prev[1] < next[1])
					{
						main.Util.ArrayChange(candidates, q - 1, q);
					}
				}
			}
			while (result.Size() < num && candidates.Size() > 0)
			{
				int[] first = (int[])candidates.FirstElement();
				result.AddElement(apdat_.characters_[first[0]]);
				candidates.RemoveElementAt(0);
			}
			return result;
		}

		/// <summary>
		/// Optionally rerolls gender, then picks a random head for that gender and a random job of
		/// grade 1 or below.
		/// </summary>
		public void ResetRandomChara(data.Character chara, bool gender)
		{
			int oldGender = chara.gender_;
			if (gender)
			{
				chara.gender_ = main.Util.Random(2);
			}
			java.util.Vector heads = new java.util.Vector();
			for (int i = 0; i < data.Character.PC_HEADS[chara.gender_].Length; i++)
			{
				heads.AddElement(new java.lang.JInteger(data.Character.PC_HEADS[chara.gender_][i
					]));
			}
			int index = main.Util.Random(heads.Size());
			chara.head_ = ((java.lang.JInteger)heads.ElementAt(index)).IntValue();
			java.util.Vector jobs = new java.util.Vector();
			for (int j = 0; j < apdat_.jobData_.Length; j++)
			{
				data.JobData jobData = apdat_.jobData_[j];
				if (jobData != null && jobData.grade_ <= 1)
				{
					jobs.AddElement(jobData);
				}
			}
			int jobIndex = main.Util.Random(jobs.Size());
			chara.job_ = ((data.JobData)jobs.ElementAt(jobIndex)).id_;
			// The default-name swap checks and writes chara_. It happens only when the gender
			// changed and chara_'s name still equals the old gender's default, in which case the
			// new gender's default name and omit are set.
			if (oldGender != chara.gender_ && 0 < java.lang.StringEx.Length(chara_.name_) && CREATEPC_DEFAULT_NAMES[oldGender][0]
				.Equals(chara_.name_))
			{
				chara_.name_ = CREATEPC_DEFAULT_NAMES[chara_.gender_][0];
				chara_.omit_ = CREATEPC_DEFAULT_NAMES[chara_.gender_][1];
			}
		}

		private void DrawQuestPrize(bririlin.unity.ui.Graphics g, int x, int y, int width, 
			game.Quest quest)
		{
			// Anchor 0.
			DrawQuestPrize(g, x, y, width, quest, 0);
		}

		/// <summary>
		/// Prize text, when present, is drawn alone, with its width capped at width. Otherwise only
		/// the first prize entry is shown. A first pass builds the text and width, adding 20 for
		/// the icon, and a second pass draws the icon and shifts the text 20 pixels.
		/// </summary>
		private void DrawQuestPrize(bririlin.unity.ui.Graphics g, int x, int y, int width, 
			game.Quest quest, int anchor)
		{
			bririlin.unity.ui.Font font = g.GetFont();
			if (0 < java.lang.StringEx.Length(quest.data_.prizeText_))
			{
				int textWidth = font.StringWidth(quest.data_.prizeText_);
				if (textWidth > width)
				{
					textWidth = width;
				}
				// Only the anchored x is used; text stays at y.
				int[] anchorPosition = bririlin.unity.ui.Graphics.GetAnchorPosition(x, y, textWidth, 12, 
					anchor);
				g.SetColor(30, 30, 30);
				g.DrawText(quest.data_.prizeText_, (float)anchorPosition[0], (float)y, (float)width
					, 0);
				return;
			}
			int[][] prizeList = quest.GetPrizeList();
			if (prizeList.Length == 0)
			{
				return;
			}
			int[] prize = prizeList[0];
			string text = string.Empty;
			int prizeWidth = 0;
			g.SetColor(30, 30, 30);
			if (prize[0] == 0)
			{
				int[] info = apdat_.UnpackElementsInfo(prize[1]);
				if (info[0] == 0)
				{
					data.ItemData itemData = apdat_.itemData_[info[3]];
					text = itemData.GetName(info[2]);
					if (1 < prize[2])
					{
						text = text + " " + itemData.GetNumText(prize[2]);
					}
				}
				else if (info[0] == 1)
				{
					data.PartsData partsData = apdat_.partsData_[info[3]];
					text = partsData.GetName(info[2], info[1]);
					if (1 < prize[2])
					{
						text += LT(" <0>個", (long)prize[2]);
					}
				}
				// prizeWidth stays 0 when prize[0] is not 0, and text stays empty.
				prizeWidth = font.StringWidth(text) + 20;
			}
			if (prizeWidth > width)
			{
				prizeWidth = width;
			}
			int[] prizePosition = bririlin.unity.ui.Graphics.GetAnchorPosition(x, y, prizeWidth, 12, 
				anchor);
			if (prize[0] == 0)
			{
				int[] info = apdat_.UnpackElementsInfo(prize[1]);
				if (info[0] == 0)
				{
					data.ItemData itemData = apdat_.itemData_[info[3]];
					apdat_.resCom_.DrawSeb(g, (float)prizePosition[0], (float)(prizePosition[1] - 
						1), 9, itemData.icon_);
					prizePosition[0] += 20;
				}
				else if (info[0] == 1)
				{
					data.PartsData partsData = apdat_.partsData_[info[3]];
					apdat_.DrawIcon(g, prizePosition[0], prizePosition[1] - 2, partsData, false, info
						[1], null);
					prizePosition[0] += 20;
				}
			}
			g.SetColor(30, 30, 30);
			// The text may use the width left between the shifted x and x+width.
			g.DrawText(text, (float)prizePosition[0], (float)y, (float)(x + width - prizePosition
				[0]), 0);
		}
	}
}
