/*
 * Draws the battle screen and releases its resources when the form finishes. _draw is the
 * per-frame entry point. It either blits offscreen_ or renders the scene through
 * RenderViewport/DrawViewport. On graphics that report IsGUI, it then layers hit-ratio overlays,
 * the camera item button, status boxes, command box touches, target ranges and the photo-gauge and
 * photo-result sequence on top. RenderViewport is the shared scene pass; DrawViewport adds
 * per-unit name and gauge bars, frames and fades. Which layers appear depends on state_,
 * cmdBox_.mode_, the top form and photoMode_.
 */
namespace form
{
	public partial class BattleForm : MyFormBase
	{
		public override bool Resume()
		{
			// The base result is ignored; this form always reports that it resumed.
			base.Resume();
			return true;
		}

		public override bool Finish()
		{
			// Tears down after the base Finish. Popups and effects are cleared and owned images
			// are disposed, then fields are nulled so a later draw or finish sees them as absent.
			base.Finish();
			apdat_.ClearPopupMessages();
			apdat_.effect_.RemoveAllElements();
			if(imgBuffer_ != null)
				imgBuffer_.Dispose();
			imgBuffer_ = null;
			// Walks backwards over the entries, each an object[] whose slot 1 holds an Image or
			// null, disposing every image before the list itself is emptied.
			for(int i = unitOrderImages_.Size() - 1; i >= 0; i--)
			{
				object[] obj = (object[])unitOrderImages_.ElementAt(i);
				bririlin.unity.ui.Image img = (bririlin.unity.ui.Image)obj[1];
				if(img != null)
					img.Dispose();
			}
			unitOrderImages_.RemoveAllElements();
			if(offscreen_ != null)
				offscreen_.Dispose();
			offscreen_ = null;
			if(offEnemy_ != null)
				offEnemy_.Dispose();
			offEnemy_ = null;
			if(offLeft_ != null)
				offLeft_.Dispose();
			offLeft_ = null;
			// This has to run before groups_ is nulled a few lines below, or indexing groups_[0]
			// would fail.
			groups_[0].target_ = null;
			activeUnit_ = null;
			field_ = null;
			cmdBox_ = null;
			groups_ = null;
			beginMembers_ = null;
			unitCells_ = null;
			// script_ and turnObjects_ are emptied in place rather than nulled, so the collections
			// stay usable; each is null-checked first.
			if(script_ != null)
				script_.RemoveAllElements();
			parallelScriptGroup_ = null;
			parallelScriptExecuteArgument_ = null;
			aiLockOn_ = null;
			actUnit_ = null;
			actTarget_ = null;
			scriptGroups_ = null;
			battleTarget_ = null;
			creaturesCount_ = null;
			viewChange_ = null;
			viewportList_ = null;
			commandView_ = null;
			passiveActionGroups_ = null;
			passiveUnit_ = null;
			passiveUnitLog_ = null;
			if(turnObjects_ != null)
				turnObjects_.RemoveAllElements();
			reinforseMoveUnits_ = null;
			reinforseStandUnits_ = null;
			reinforceIndicies_ = null;
			return true;
		}

		public void _draw(bririlin.unity.ui.Graphics g)
		{
			// In state 5 the cached offscreen_ image is preferred; without it the full
			// multi-viewport layout is drawn each frame.
			if(state_ == 5)
			{
				if(offscreen_ != null)
					g.DrawImage(offscreen_.Image, 0, 0, 0, 0, view_.GetGameWidth(), view_.GetGameHeight());
				else
					DrawViewport(g);
			}
			else 
			{
				if(offscreen_ != null)
				{
					g.DrawImage(offscreen_.Image, 0, 0, 0, 0, view_.GetGameWidth(), view_.GetGameHeight());
					apdat_.DrawAuraGauge(g, BattleForm.VIEW_X, BattleForm.VIEW_Y, false);
					apdat_.DrawTurn(g, BattleForm.VIEW_X, BattleForm.VIEW_Y + 10);
				}
				else 
				{
					// With no cache the screen is cleared to black and only commandView_[1] is
					// rendered at the fixed view origin.
					g.SetColor(0, 0, 0);
					g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
					RenderViewport(g, commandView_[1], BattleForm.VIEW_X, BattleForm.VIEW_Y, false);
				}
				// Everything below adds touch regions or interactive overlays, so non-GUI graphics
				// stop after the base scene.
				if(!g.IsGUI())
					return ;
				if(state_ != 8)
				{
					game.field.FieldGroup group = groups_[1];
					// For each unit cell i, the unit at the same index in groups_[1] is examined;
					// null slots and units with durability at or below zero are skipped.
					for(int i = 0; i < unitCells_.Length; i++)
					{
						int[] rect = unitCells_[i];
						int x = rect[0];
						int y = rect[1];
						if(state_ == 3 || (state_ == 6 || state_ == 4) && activeUnit_ != null && activeUnit_.GetGroupType() == 0)
						{
							group = groups_[1];
							int power = 0;
							// power counts the occupied slots of groups_[1] and is passed to the
							// area-scope hit ratio below; for example, three non-null units give
							// power 3.
							for(int t = 0; t < group.units_.Length; t++)
							{
								if(group.units_[t] != null)
									power++;
							}
							// hitRatio_ is reset to -1 and index restarts at 0 on every cell, so
							// each pass writes its ratio into slot 0.
							main.Util.ArrayInit(hitRatio_, -1);
							int index = 0;
							game.field.FieldUnit fUnit = group.units_[i];
							if(fUnit == null)
								continue;
							game.Fighter token = fUnit.token_;
							game.Fighter fighter = fUnit.fighter_;
							if(fighter.GetDurability() <= 0)
								continue;
							rect = token.GetRenderRect();
							int w = (int)rect[2];
							int GAP = 4;
							// _x centres the marker on the token. _y sits above the render rect
							// and is clamped to at least VIEW_Y + 2. It is raised further when a
							// visible speech balloon at position 0 occupies that space.
							int _x = (int)token.x_ - w / 2;
							int _y = (int)(token.y_ - token.h_) + rect[1] - GAP - 4;
							if(_y < BattleForm.VIEW_Y + 2)
								_y = BattleForm.VIEW_Y + 2;
							if(fUnit.fukidashiNo_ != -1 && fUnit.fukidashiPosition_ == 0 && token.IsVisible() == true)
							{
								int[] pos = token.GetFukidashiPosition();
								_y = main.AppData.ClampMin(_y, pos[1] - pos[2] + 1);
							}
							SubForm subForm = null;
							if(formMan_.GetTopForm().GetId() == 6)
							{
								subForm = (SubForm)formMan_.GetTopForm();
							}
							// The pending action comes either from the command box in mode 5 (its
							// selected BattleTarget) or from a SubForm of id 6 and type 53 (its
							// selected part row, skill and item).
							if(cmdBox_.mode_ == 5 || (object)subForm != null && subForm.type_ == 53)
							{
								game.Parts parts = null;
								data.SkillData skill = null;
								data.ItemData item = null;
								int[] actionData = null;
								game.field.BattleTarget bt = null;
								if(cmdBox_.mode_ == 5)
								{
									bt = cmdBox_.GetSelectTarget();
									if(bt != null)
									{
										parts = bt.parts_;
										skill = bt.skill_;
										item = bt.item_;
										if(bt.cactNo_ != -1)
										{
											actionData = bt.from_.fighter_.creature_.actionData_[bt.cactNo_];
										}
									}
								}
								else 
								{
									// A -1 in the first column of the selected row means no part
									// is chosen, leaving parts null.
									if(subForm.qlist1_[subForm.select_][0] != -1)
									{
										parts = activeUnit_.fighter_.airplane_.parts_[1][subForm.qlist1_[subForm.select_][0]];
									}
									skill = subForm.skill_;
									item = subForm.itemData_;
								}
								bool enable = true;
								bool otherwiseDispColor = true;
								int attribute = -1;
								// attribute is taken from the part's bullet and replaced by the
								// part's own attribute unless that is -1. A part that cannot hit
								// this group's area disables the overlay: air when area_ is 2,
								// ground otherwise.
								if(parts != null)
								{
									attribute = parts.GetBullet().attribute_;
									if(parts.GetAttribute() != -1)
										attribute = parts.GetAttribute();
									data.PartsData pd = parts.GetData();
									if(group.area_ == 2 && pd.IsAttackToAir() == false)
										enable = false;
									if(group.area_ != 2 && pd.IsAttackToGround() == false)
										enable = false;
								}
								else if(actionData != null)
								{
									attribute = apdat_.bulletData_[actionData[10]].attribute_;
								}
								else if(skill != null)
								{
									// A skill with no part or action data draws no affinity and
									// hit ratio; only the skill-specific branch further down can
									// apply.
									otherwiseDispColor = false;
								}
								if(skill != null)
								{
									if(skill.attribute_ != -1)
										attribute = skill.attribute_;
									// A skill's targetArea_ entry overrides the part check when it
									// is not -1; 1 enables and any other value disables.
									if(skill.targetArea_[group.area_] != -1)
									{
										enable = skill.targetArea_[group.area_] == 1;
									}
								}
								if(enable)
								{
									int viewX = (int)token.x_ + rect[0];
									int viewY = (int)(token.y_ - token.h_) + rect[1];
									int viewW = rect[2];
									int viewH = rect[3];
									// Short rects are grown upward to 26 pixels while keeping the
									// bottom edge. For example, viewY 100 and viewH 20 become
									// viewY 94 and viewH 26, still ending at 120.
									if(viewH < 26)
									{
										viewY -= 26 - viewH;
										viewH = 26;
									}
									if(otherwiseDispColor)
									{
										// Action info is set on both the target and the attacker
										// only for the hit calculation. It is reset by the
										// no-argument SetActionInfo calls after the number is
										// drawn, so later code sees no leftover state.
										fighter.SetActionInfo(null, -1, null, null, -1, activeUnit_.fighter_, parts == null ? -1 : parts.GetCategoryId(), 2);
										int affinity = fighter.GetAttributeAffinity(attribute);
										// Only affinities 0, 1 and 3 get an icon; any other value
										// leaves level at -1 and draws nothing.
										int level = -1;
										if(affinity == 0)
											level = 0;
										if(affinity == 1)
											level = 1;
										if(affinity == 3)
											level = 3;
										if(level != -1)
										{
											apdat_.resCom_.DrawSebAnchor(g, viewX + viewW / 2, viewY + viewH / 2, 103, level, 34);
										}
										activeUnit_.fighter_.SetActionInfo(parts, parts == null ? -1 : parts.GetCategoryId(), null, skill, activeUnit_.fighter_.GetUseAuraLevel(2), fighter, -1, 1);
										// The card's combo level is set just for GetHitPower and
										// put back to 0 right after.
										card_.comboLevel_ = apdat_.GetCardComboLevel(card_.type_, card_.value_)[1];
										int[] ower = activeUnit_.fighter_.GetHitPower(fighter, parts, null, card_);
										card_.comboLevel_ = 0;
										int ratio = 100;
										// Without a BattleTarget, the attack scope decides the
										// formula. A scope of kind 4 with a second value other
										// than -1 uses the area overload, which also takes power;
										// the BattleTarget overload is used when one exists.
										if(bt == null)
										{
											int[] area_pos = activeUnit_.fighter_.GetAttackScope(parts, actionData, skill);
											if(area_pos[0] == 4 && area_pos[1] != -1)
											{
												ratio = fighter.GetHitRatio(activeUnit_.fighter_, ower[0], ower[1], attribute, area_pos[1], power);
											}
											else 
											{
												ratio = fighter.GetHitRatio(activeUnit_.fighter_, ower[0], ower[1], attribute);
											}
										}
										else 
										{
											ratio = fighter.GetHitRatio(activeUnit_.fighter_, ower[0], ower[1], attribute, bt);
										}
										hitRatio_[index][0] = viewX + viewW / 2;
										hitRatio_[index][1] = viewY + viewH / 2 + GAP + 7;
										hitRatio_[index][2] = ratio;
										index++;
										// Ratios of 20 or less use number image 64 instead of 65,
										// so low chances stand out.
										apdat_.DrawNumImage(g, ratio <= 20 ? 64 : 65, "", ratio, ";", viewX + viewW / 2, viewY + viewH / 2 + GAP + 7, 0, 34);
										fighter.SetActionInfo();
										activeUnit_.fighter_.SetActionInfo();
									}
									else if(skill != null && skill.id_ == 153)
									{
										data.CreatureData cData = fighter.creature_;
										if(cData != null)
										{
											// The photo gauge is at least 30 pixels wide and
											// centred under the token; a best rank other than -1
											// adds a half-scale rank stamp.
											int photoW = main.AppData.ClampMin(w, 30);
											int photoX = _x + w / 2;
											int photoY = _y + GAP + 4;
											apdat_.DrawPhotoGauge(g, photoX, photoY, photoW, cData.photoPoint_, cData.GetPhotoPointMax(), 2);
											if(cData.photoBestRank_ != -1)
											{
												g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.5f, 0.5f, 0, 0));
												apdat_.resCom_.DrawSeb(g, photoX, photoY - 2, 199, cData.photoBestRank_);
												g.PopMatrix();
											}
										}
									}
								}
							}
						}
					}
				}
				if(SpecialButtonEnable && shopCamera_ != null && apdat_.battleArenaTeam_ == null)
				{
					data.ItemData max = null;
					// Picks the inventory item with flag 256 and the lowest toolValue_; because
					// the comparison is <=, a later item wins a tie. shopCamera_ is the fallback
					// when none qualifies.
					for(int k = 0; k < apdat_.advInventory_.Length; k++)
					{
						data.ItemData item = apdat_.advInventory_[k];
						if(item != null && item.Check(256) && (max == null || item.toolValue_ <= max.toolValue_))
							max = item;
					}
					if(max == null)
						max = shopCamera_;
					if(max != null)
					{
						int x = view_.GetGameWidth() - 14 - 2;
						int y = BattleForm.VIEW_Y + 2;
						apdat_.DrawIcon(g, x, y, max, true);
						int stack = 0;
						// stack counts inventory slots holding the same ItemData reference. It
						// stays 0 when the fallback shopCamera_ is not in the inventory, which
						// draws a half-scale marker instead of a count.
						for(int i = 0; i < apdat_.advInventory_.Length; i++)
						{
							data.ItemData di = apdat_.advInventory_[i];
							if(di == max)
								stack++;
						}
						if(stack > 0)
							apdat_.DrawNumImage(g, 65, stack, x + 14, y + 14, 0, 68);
						else 
						{
							g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.5f, 0.5f, 0, 0));
							apdat_.resCom_.DrawSebAnchor(g, x + 14, y + 14, 145, 0, 68);
							g.PopMatrix();
						}
						// The 14-pixel icon gets a touch region with extra margins around it.
						surface.GameView.AddTouch(g, 2, x, y, 14, 14, 0, bririlin.unity.surface.TouchOption.Create(256).Keys(33554432).Margin(10, 10, 5, 10));
					}
				}
				// Two passes over the status boxes: the first draws boxes whose front_ is false,
				// the second those whose front_ is true, so front boxes are painted on top.
				for(int i = 0; i < 2; i++)
				{
					for(int t = 0; t < apdat_.statusBox_.Length; t++)
					{
						game.StatusBox sb = apdat_.statusBox_[t];
						if(i == 0 && sb.front_ || i == 1 && !sb.front_)
							continue;
						sb.Draw(g, 0, 0, 2, activeUnit_ != null && sb.unit_ == activeUnit_, -1, false);
					}
				}
				cmdBox_.DrawDelay(g);
				cmdBox_.AddTouch(g, 0, 0);
				bririlin.unity.form.FormBase topForm = formMan_.GetTopForm();
				// Target ranges come from the same two sources as the hit-ratio overlay: the
				// command box in mode 5 or a type-53 SubForm on top.
				if(state_ != 8)
				{
					game.field.BattleTarget[][] list = null;
					if(cmdBox_.mode_ == 5)
						list = cmdBox_.targetTable_;
					else if(topForm.GetId() == 6 && ((SubForm)topForm).type_ == 53)
						list = ((SubForm)topForm).battleTargets_;
					if(list != null)
					{
						for(int j = 0; j < list.Length; j++)
						{
							for(int i = 0; i < list[j].Length; i++)
							{
								apdat_.DrawTargetRange(g, list[j][i], i, j);
							}
						}
					}
				}
				if(noticeText_ != null)
				{
					surface.GameView.AddTouch(2);
				}
				if(state_ == 8)
				{
					if(photoMode_ != 2)
					{
						int BAR_INTERVAL = 5;
						int BAR_MARGIN = 1;
						int[] rect = apdat_.resBattle_.seb[34].GetBoundingRect();
						int rectW = rect[2];
						int rectH = rect[3];
						// rectX2 centres the full gauge panel. In photoMode_ 0 the panel grows
						// over 5 frames from 0 by 30 pixels to full size, re-centred through
						// rectW2.
						int rectX2 = (view_.GetGameWidth() - rectW) / 2;
						int rectY = BattleForm.VIEW_Y + 40;
						int MAXW = rectW;
						int MAXH = rectH;
						if(photoMode_ == 0)
						{
							MAXW = bririlin.unity.graph.Graph.Easing(0, rectW, 5, frame_, 0);
							MAXH = bririlin.unity.graph.Graph.Easing(30, rectH, 5, frame_, 0);
						}
						int rectW2 = (view_.GetGameWidth() - MAXW) / 2;
						int rectY2 = rectY;
						apdat_.DrawSeb(g, rectW2, rectY2, apdat_.resBattle_.seb[34], apdat_.resBattle_.img, 0, 1000, 1000, MAXW, MAXH);
						// The cursor cycles with period interval + margin. Once
						// photoTargetOnKeyTime_ is set it freezes at the key-press time. For
						// example, interval 1000, margin 200, 10 bars and 600 ms elapsed give (600
						// - 100) * 10 / 1000 = 5.
						long time = (java.lang.JSystem.CurrentTimeMillis() - photoTargetBeginTime_) % (photoTargetInterval_ + photoTargetMargin_);
						if(photoTargetOnKeyTime_ != -1)
						{
							time = (photoTargetOnKeyTime_ - photoTargetBeginTime_) % (photoTargetInterval_ + photoTargetMargin_);
						}
						int value = (int)((time - photoTargetMargin_ / 2) * photoTargetGauge_.Length / photoTargetInterval_);
						// While the panel opens no bar is lit (-1); in photoMode_ 2 the stored
						// photoTarget_ is used instead of the timer.
						if(photoMode_ == 0)
							value = -1;
						if(photoMode_ == 2)
							value = photoTarget_;
						if(photoMode_ == 0)
							g.SetClip(rectW2, rectY2, MAXW, MAXH);
						int tilesX = 0;
						int tilesY = 0;
						for(int i = 0; i < photoTargetGauge_.Length; i++)
						{
							// Bars are drawn in reverse order: screen slot i shows gauge entry
							// Length - 1 - i. Entries at or below value use the lit variant, tile
							// + 10, and in mode 2 the chosen entry eases 20 pixels upward.
							int idx = photoTargetGauge_.Length - 1 - i;
							int val = photoTargetGauge_[idx];
							int x = rectW2 + 8 + BAR_INTERVAL * i;
							int margin1 = BAR_INTERVAL - 1;
							int y = rectY2 + 9;
							if(photoMode_ == 2 && idx == value)
							{
								y = main.Util.Easing2(y, y - 20, 10, frame_ , 80);
							}
							int tile = val;
							if(idx <= value)
								tile += 10;
							if(photoTarget_ == i)
							{
								short[] brect = apdat_.resBattle_.seb[33].GetBoundingRect(tile);
								tilesX = x + brect[2] / 2;
								tilesY = y + brect[3] / 2;
							}
							apdat_.resBattle_.DrawSeb(g, x, y, 33, tile);
						}
						if(photoMode_ == 0)
							g.ClearClip();
						g.SetClip(rectW2, rectY2, MAXW, MAXH);
						apdat_.resBattle_.DrawSebAnchor(g, rectX2 + rectW - 5, rectY + rectH - 5, 32, 0, 68);
						// Consecutive entries with equal values, in drawn order, form one run. One
						// label is centred over each run. For example, drawn values 1,1,2 give a
						// label for 1 centred across the first two bars and one for 2 over the
						// third.
						for(int i = 0; i < photoTargetGauge_.Length; )
						{
							int gaugeIndex = photoTargetGauge_.Length - 1 - i;
							int pval = photoTargetGauge_[gaugeIndex];
							int add = 1;
							for(int j = i + 1; j < photoTargetGauge_.Length; j++)
							{
								int pval2 = photoTargetGauge_[photoTargetGauge_.Length - 1 - j];
								if(pval2 != pval)
									break;
								add++;
							}
							int x1 = rectW2 + 8 + BAR_INTERVAL * i;
							int x2 = rectW2 + 8 + BAR_INTERVAL * (i + add);
							int x = x1 + (x2 - x1) / 2;
							int y = rectY2 + 46;
							apdat_.resBattle_.DrawSebAnchor(g, x - 1, y, 35, pval, 2);
							i += add;
						}
						g.ClearClip();
					}
					if(photoMode_ == 2)
					{
						// A white flash starts at photoFrame_ 2 at alpha 200 and fades over 6
						// frames; it is skipped once alpha reaches 0.
						int alpha = bririlin.unity.graph.Graph.Easing(200, 0, 6, photoFrame_ - 2, -80);
						if(alpha > 0)
						{
							g.SetRenderMode(1, alpha, 255);
							g.SetColor(255, 255, 255);
							g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
							g.SetRenderMode();
						}
						if(photoFrame_ < 10)
						{
							// The photo image is built at frame 5 through RunOnUpdate, so it is
							// created on the update pass and not while drawing.
							if(photoFrame_ == 5)
							{
								bririlin.unity.ui.IApplication.GetCurrentApp().RunOnUpdate(() => 
								{
									photoImage_ = apdat_.MakePhoto(photoUnit_.fighter_.creature_, field_.stage_, photoRank_);
								});
							}
							// Iris effect over frames 0 to 9. The circle radius eases from 180 to
							// 0 in frames 0 to 4, then back to 180 in frames 5 to 9. Black fills
							// outside the circle through the figure clip, followed by a gray fill
							// whose level runs from 30 to 60 with the radius.
							int value = 180;
							if(photoFrame_ < 5)
								value = bririlin.unity.graph.Graph.Easing(value, 0, 5, photoFrame_, 80);
							else if(photoFrame_ < 10)
								value = bririlin.unity.graph.Graph.Easing(0, value, 5, photoFrame_ - 5, -80);
							g.SetFigureClipBegin(true);
							g.SetColor(0, 0, 0);
							g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
							g.SetFigureClipMode(false);
							if(value > 0)
								g.FillArc(view_.GetGameWidth() / 2 - value, view_.GetGameHeight() / 2 - value, value * 2, value * 2, 0, 360);
							g.SetFigureClipEnd();
							int level = bririlin.unity.graph.Graph.Easing(30, 60, 180, value, -80);
							g.SetColor(level, level, level);
							g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
						}
						if(photoFrame_ >= 8)
						{
							// n counts frames since frame 8. The photo fades in from n = 30 over 5
							// frames and the frame nudges down a pixel at n = 45. After n = 45 the
							// added points slide in from 20 pixels right.
							int n = photoFrame_ - 8;
							int w = 76;
							int y = (int)photoY_;
							int pipw = 88;
							int piph = 108;
							if(n == 45)
								y++;
							int[] pipos = apdat_.DrawPhotoFrame(g, w, y, null, pipw, piph);
							int ix = w + pipos[0];
							int iy = y + pipos[1];
							int j = bririlin.unity.graph.Graph.Easing(0, 255, 5, n - 30, 0);
							g.SetRenderMode(0, j, 0);
							g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.5f, 0.5f, 0, 0));
							g.DrawImage(photoImage_, ix, iy);
							g.PopMatrix();
							g.SetRenderMode();
							int piex = iy + 76 + 5;
							int piew = 55;
							data.CreatureData creature = photoUnit_.fighter_.creature_;
							apdat_.DrawPhotoGauge(g, ix, piex, piew, creature.photoPoint_, creature.GetPhotoPointMax(), 0);
							if(photoPointAddMax_ > 0 && n > 45)
								apdat_.DrawNumImage(g, 201, ":", photoPointAddMax_, "", ix + piew + 1 - bririlin.unity.graph.Graph.Easing(20, 0, 5, n - 45, 80), piex - 2, 0, 0);
							// From n = 40 the rank stamp shrinks from 3x to 0.67x scale. A rank of
							// -1 shows a separate failure stamp in the middle of the photo.
							n -= 40;
							if(n >= 0)
							{
								float ratio = bririlin.unity.graph.Graph.Easing(3f, 0.67f, 5f, n, -80);
								g.PushMatrix(bririlin.unity.ui.Matrix.Scale(ratio, ratio, 0, 0));
								if(photoRank_ == -1)
									apdat_.resBattle_.DrawSeb(g, ix + 38, iy + 38, 31);
								else 
									apdat_.resCom_.DrawSeb(g, ix + 7, iy + 76 - 8, 199, photoRank_);
								g.PopMatrix();
							}
							if(photoFin_)
							{
								string str = "";
								// The finishing caption is chosen by photo rank, except that a
								// full photo gauge takes precedence unless LTCHECK is set.
								if(creature.photoPoint_ >= creature.GetPhotoPointMax() && !cfg.MyConfig.LTCHECK)
									str = LT("偵察完了!!");
								else if(photoRank_ == 3)
									str = LT("ベストショット!!");
								else if(photoRank_ == 2)
									str = LT("良い写真です!!");
								else if(photoRank_ == 1)
									str = LT("手ぶれ写真");
								else if(photoRank_ == 0)
									str = LT("見切れ写真");
								else if(photoRank_ == -1)
									str = LT("撮影に失敗…");
								g.PushFont(8);
								g.SetColor(60, 100, 200);
								g.DrawString(str, w + pipw / 2, y + piph - 3, 66);
								g.PopFont();
								apdat_.resCom_.DrawSeb(g, w + 88 - 5, y + 108 - 3, 42);
								// Advancing this sprite's frame every draw animates the icon next
								// to the caption.
								apdat_.resCom_.seb[42].Frame();
							}
						}
					}
					if(photoMode_ == 2 && photoFin_)
					{
						surface.GameView.AddTouch(2);
					}
				}
			}
		}

		public void DrawViewport(bririlin.unity.ui.Graphics g)
		{
			// Each visible viewport is rendered at its own rect. The z objects for mask 1 are
			// drawn over it, then one name label and gauge per unit.
			for(int i = 0; i < apdat_.viewportList_.Size(); i++)
			{
				game.field.Viewport viewport = (game.field.Viewport)apdat_.viewportList_.ElementAt(i);
				if(!viewport.visible_)
					continue;
				int[] rect = viewport.GetViewRect();
				RenderViewport(g, viewport, rect[0], rect[1], false);
				apdat_.DrawZSortObjects(g, 0, 1, false);
				for(int j = 0; j < viewport.units_.Size(); j++)
				{
					// The viewport width is split evenly among its units, and pos gives the slot's
					// start and end.
					int[] pos = apdat_.GetEvenlyDivisionArea(0, rect[2], 0, j, viewport.units_.Size());
					game.field.FieldUnit unit = (game.field.FieldUnit)viewport.units_.ElementAt(j);
					game.Fighter token = unit.fighter_;
					string str = "";
					// The active unit's label shows the name of the part, skill or item it is
					// using; other units show their own name.
					if(activeUnit_ == unit)
					{
						if(battleTarget_.IsParts())
							str = battleTarget_.parts_.GetName();
						else if(battleTarget_.IsSkill())
							str = battleTarget_.skill_.name_;
						else if(battleTarget_.IsItem())
							str = battleTarget_.item_.name_;
						else 
							str = activeUnit_.GetNameP();
					}
					else 
					{
						str = unit.fighter_.GetNameP();
					}
					// The label takes half the slot, capped at 100 pixels. The rest of the slot
					// holds the gauge: durability when status 0 is at or below zero and an
					// airplane exists, otherwise status 0 against its limit.
					int w = main.AppData.ClampMax(100, (pos[1] - pos[0]) / 2);
					int x = pos[0];
					int y = rect[1] + rect[3] - 18;
					apdat_.resBattle_.DrawSeb(g, x, y, 10, 0);
					apdat_.DrawSebRepeat(g, apdat_.resBattle_, x + 5, y, 10, 1, w - 10);
					apdat_.resBattle_.DrawSeb(g, x + w - 5, y, 10, 2);
					int sx = x + 3;
					int sw = w - 6;
					g.SetClip(sx, 0, sw, view_.GetGameHeight());
					g.PushFont(10);
					int sl = g.GetFont(null).StringWidth(str);
					int cx = main.AppData.ClampMin(sx + sw / 2 - sl / 2, sx);
					g.SetColor(255, 255, 0);
					bririlin.unity.ui.TextLayout.Draw(g, str, sx, y + 1, sw, 18, g.GetColor(), 0, 34);
					g.ClearClip();
					g.PopFont();
					x += w;
					w = pos[1] - x;
					y = rect[1] + rect[3] - 17;
					apdat_.DrawSebRepeat(g, apdat_.resBattle_, x, y, 11, 0, w);
					if(token.GetStatus(0) <= 0 && token.airplane_ != null)
					{
						apdat_.DrawDurabilityGauge(g, x + 1, y + 3, w - 2, token.airplane_);
					}
					else 
						apdat_.DrawGauge(g, x + 1, y + 3, w - 2, token.GetStatus(0), token.GetStatusLimit(0)[1], 1);
				}
				g.ClearClip();
				g.SetColor(0, 0, 0);
				// A one-pixel black line marks the left or top edge when the viewport's ratio in
				// that axis is positive.
				if(viewport.viewRatio_[0] > 0)
					g.FillRect(rect[0], rect[1], 1, rect[3]);
				if(viewport.viewRatio_[1] > 0)
					g.FillRect(rect[0], rect[1], rect[2], 1);
				// In state 5 each viewport fades in from black over its first 5 frames.
				if(state_ == 5 && frame_ < 5)
				{
					int alpha = bririlin.unity.graph.Graph.Easing(200, 0, 5, frame_, 0);
					g.SetRenderMode(1, alpha, 255 - alpha);
					g.SetColor(0, 0, 0);
					g.FillRect(rect[0], rect[1], rect[2], rect[3]);
					g.SetRenderMode();
				}
			}
			int[] _rect = GetViewScreen();
			apdat_.DrawScreenFrame(g, _rect[0] - 3, _rect[1] - 3, _rect[2] + 6, _rect[3] + 6);
			// The view-change fade darkens toward black until the midpoint, then lightens. For
			// example, length 10 gives a centre of 5, ramping up over frames 0 to 4 and down over
			// frames 5 to 9.
			if(viewChange_ != null)
			{
				int center = viewChange_.length_ / 2;
				int level = 0;
				if(viewChange_.frame_ < center)
				{
					level = bririlin.unity.graph.Graph.Easing(0, 255, center, viewChange_.frame_, 0);
				}
				else 
				{
					level = bririlin.unity.graph.Graph.Easing(255, 0, viewChange_.length_ - center, viewChange_.frame_ - center + 1, 0);
				}
				if(level != 0)
				{
					g.SetRenderMode(1, level, 255 - level);
					g.SetColor(0, 0, 0);
					g.FillRect(_rect[0], _rect[1], _rect[2], _rect[3]);
					g.SetRenderMode();
				}
			}
			else 
			{
				if(viewChange_ != null && g.IsGUI())
				{
					int sx = _rect[0];
					int sy = _rect[1];
					for(int j = 0; j < _rect[3]; j++)
					{
						g.DrawScaledImage(imgBuffer_, _rect[0], _rect[1] + j, _rect[2], 1, sx + 20, j, 40, 1);
					}
					if(viewChangeFadeIn_)
					{
						int level = bririlin.unity.graph.Graph.Easing(255, 0, viewChangeFadeInLength_, viewChangeFadeInFrame_, 0);
						if(level != 0)
						{
							g.SetRenderMode(1, level, 255 - level);
							g.SetColor(0, 0, 0);
							g.FillRect(_rect[0], _rect[1], _rect[2], _rect[3]);
							g.SetRenderMode();
						}
					}
				}
			}
		}

		public void RenderViewport(bririlin.unity.ui.Graphics g, game.field.Viewport view, int x, int y, bool bgOnly)
		{
			int[] rect = view.GetViewRect();
			// The origin is shifted so the view rect's top-left lands at (x, y); the finally block
			// restores it to (0, 0).
			g.SetOrigin(x - rect[0], y - rect[1]);
			// Camera height is raised to the viewport's altitude minimum only for this render and
			// restored afterwards, even if drawing throws.
			float prevZ = view.camera_[2];
			try
			{
				view.camera_[2] = main.AppData.ClampMin(view.camera_[2], view.GetAltitudeMin());
				// Z-sorted layer 0 is cleared and rebuilt from the view, then its five sort
				// buckets are sorted before drawing.
				apdat_.ClearZSortObjects(0);
				MakeZObjects(view, bgOnly);
				for(int i = 0; i < 5; i++)
					apdat_.Zsort(i, 0);
				if(g.IsGUI())
					g.SetClip(rect[0], rect[1], rect[2], rect[3]);
				// The mask passed here is -1 with 1 switched off by BitUtil.Off; clipping to the
				// view rect applies only to GUI graphics.
				apdat_.DrawZSortObjects(g, 0, bririlin.unity.util.BitUtil.Off(-1, 1), false);
				if(g.IsGUI())
					g.ClearClip();
			}
			finally
			{
				view.camera_[2] = prevZ;
				g.SetOrigin(0, 0);
			}
		}
	}
}
