/*
 * Keeps each fighter's aura effects in step with the skills currently enchanted on it, and lays
 * out the battle viewports as percentage rectangles on a two-by-two grid. UpdateAura walks every
 * non-null unit of every group and picks the highest-priority enchanted aura skill for each slot.
 * It retires effects whose skill, render fighter or view no longer match, then creates,
 * repositions and fades in the rest. UpdateViewportPosition marks viewports visible by unit count,
 * sorts them into grid cells, may mirror or regroup the cells, and sets each viewport's ratio.
 * Both methods treat state_ 5 as a separate placement mode.
 */
using System;
using java.util;
using bririlin.unity.graph;
using main;

namespace form
{
	public partial class BattleForm : MyFormBase
	{
		public void UpdateAura()
		{
			int groupIndex = 0;
			while (groupIndex < this.groups_.Length)
			{
				game.field.FieldGroup fieldGroup = this.groups_[groupIndex];
				int unitIndex = 0;
				while (unitIndex < fieldGroup.units_.Length)
				{
					game.field.FieldUnit fieldUnit = fieldGroup.units_[unitIndex];
					if (fieldUnit != null)
					{
						game.Fighter fighter = fieldUnit.fighter_;
						bool render = this.CheckRenderUnit(fieldUnit);
						game.Fighter renderFighter = this.GetRenderFighter(fieldUnit);
						game.field.Viewport renderView = this.GetRenderView(fieldUnit);
						// Each fighter has one aura slot per entry of auraEffect_, and slot i
						// takes its candidate skills from apdat_.auraSkillData_[i]. auraSkill_
						// must be at least as long as auraEffect_.
						for (int i = 0; i < fighter.auraEffect_.Length; i++)
						{
							data.SkillData[] auraSkills = this.apdat_.auraSkillData_[i];
							// A skill whose enchant has lapsed is dropped first, so the selection
							// below can fall back to a lower-priority candidate instead of keeping
							// the stale one.
							if (fighter.auraSkill_[i] != null && !fighter.CheckEnchant(fighter.auraSkill_[i].id_))
							{
								fighter.auraSkill_[i] = null;
								if (fighter.auraEffect_[i] != null)
								{
									fighter.auraEffect_[i].alive_ = false;
								}
							}
							for (int j = 0; j < auraSkills.Length; j++)
							{
								data.SkillData skillData = auraSkills[j];
								if (fighter.CheckEnchant(skillData.id_))
								{
									// Only a strictly higher auraPriority_ replaces the held
									// skill, so ties keep the current or earlier one; candidates
									// with priorities 1, 3, 3 end on the first 3. Any replacement
									// kills the old effect so it is rebuilt for the new skill.
									if (fighter.auraSkill_[i] == null || fighter.auraSkill_[i].auraPriority_ < skillData.auraPriority_)
									{
										fighter.auraSkill_[i] = skillData;
										if (fighter.auraEffect_[i] != null)
										{
											fighter.auraEffect_[i].alive_ = false;
										}
									}
								}
							}
							// An effect also dies when rendering stops, or when the unit is now
							// drawn through a different fighter or view than the ones the effect
							// was created with.
							if (fighter.auraEffect_[i] != null && (fighter.auraSkill_[i] == null || !render || fighter.auraEffect_[i].fighter_ != renderFighter || fighter.auraEffect_[i].view_ != renderView))
							{
								fighter.auraEffect_[i].alive_ = false;
							}
							// Clearing dead effects from the slot lets the render branch below
							// create a fresh one in the same frame.
							if (fighter.auraEffect_[i] != null && !fighter.auraEffect_[i].alive_)
							{
								fighter.auraEffect_[i] = null;
							}
							if (render)
							{
								if (fighter.auraSkill_[i] != null && fighter.auraEffect_[i] == null)
								{
									int left = (this.state_ != 5) ? 4 : 0;
									int[] effectPosition = this.GetEffectPosition(fieldUnit);
									// Outside state 5 the aura faces sideways by the fighter's
									// dir_ (-90 or 90); in state 5 it takes the fighter's rotate_
									// instead.
									int rotate = (renderFighter.dir_ != 0) ? -90 : 90;
									if (this.state_ == 5)
									{
										rotate = (int)renderFighter.rotate_;
									}
									// Depth is the position's fourth value minus 50 plus ten per
									// priority step; an effectPosition[3] of 200 with priority 2
									// gives 170.
									fighter.auraEffect_[i] = this.apdat_.AddEffectObject(this.GetEffectView(fieldUnit), renderFighter, fighter.auraSkill_[i].auraEffect_, (float)effectPosition[0], (float)effectPosition[1], (float)effectPosition[2], effectPosition[3] - 50 + fighter.auraSkill_[i].auraPriority_ * 10, left, new float[]
									{
										(float)rotate
									});
									// arg_ records the skill so the duplicate check further down
									// can recognise other effects started for the same skill.
									fighter.auraEffect_[i].arg_ = fighter.auraSkill_[i];
									game.Effect effect = fighter.auraEffect_[i];
									if (this.state_ != 5)
									{
										effect.param_[10] = effect.param_[10] * (float)renderFighter.scale_ / 100f;
										// Height is scaled from its own base value, like width.
										// With scale_ 50 and a base of 1.0, width becomes 0.5 and
										// height 0.5.
										effect.param_[11] = effect.param_[11] * (float)renderFighter.scale_ / 100f;
									}
								}
								if (fighter.auraEffect_[i] != null)
								{
									// Outside state 5 the position is refreshed every frame so the
									// aura follows the unit. In state 5 only the angle is updated,
									// relative to baseRotate_, unless the effect data fixes its
									// rotation.
									int[] effectPosition = this.GetEffectPosition(fieldUnit);
									game.Effect effect = fighter.auraEffect_[i];
									if (this.state_ != 5)
									{
										effect.param_[0] = (float)effectPosition[0];
										effect.param_[1] = (float)effectPosition[1];
										effect.param_[2] = (float)effectPosition[2];
										effect.param_[7] = (float)(effectPosition[3] - 50 + fighter.auraSkill_[i].auraPriority_ * 10);
									}
									else
									{
										int rotation = (int)renderFighter.rotate_;
										if (!effect.data_.fixedRotate_)
										{
											effect.param_[8] = (float)(rotation - effect.data_.baseRotate_);
										}
									}
								}
								if (fighter.auraEffect_[i] != null && fighter.auraSkill_[i] != null)
								{
									data.SkillData auraSkill = fighter.auraSkill_[i];
									game.Effect auraEffect = fighter.auraEffect_[i];
									// Auras flagged auraAlways_ skip the visibility and fade
									// handling, keeping whatever visible_ and alpha they already
									// had.
									if (!auraSkill.auraAlways_)
									{
										bool wasVisible = auraEffect.visible_;
										auraEffect.visible_ = (this.state_ != 5);
										if (auraEffect.fighter_ != null)
										{
											if (auraEffect.fighter_.silhouette_ || auraEffect.fighter_.shake_)
											{
												auraEffect.visible_ = false;
											}
										}
										if (auraEffect.visible_)
										{
											// The aura is hidden while any other live top-level
											// effect on the same view and fighter carries the same
											// skill in arg_.
											for (int k = 0; k < this.apdat_.effectObjects_.Size(); k++)
											{
												game.Effect other = (game.Effect)this.apdat_.effectObjects_.ElementAt(k);
												if (other != auraEffect)
												{
													if (other.parent_ == null)
													{
														if (other.alive_)
														{
															if (other.view_ == auraEffect.view_)
															{
																if (other.fighter_ == auraEffect.fighter_)
																{
																	if (other.arg_ == auraSkill)
																	{
																		auraEffect.visible_ = false;
																		break;
																	}
																}
															}
														}
													}
												}
											}
										}
										// A hidden-to-visible change starts a fade counter at
										// zero. A visible-to-hidden change removes it, so the next
										// reappearance fades in again.
										if (!wasVisible && auraEffect.visible_)
										{
											auraEffect.option_ = new int[1];
										}
										if (wasVisible && !auraEffect.visible_)
										{
											auraEffect.option_ = null;
										}
										if (auraEffect.option_ != null)
										{
											// The counter minus one is the easing step, so the
											// first frame passes -1. The eased 0 to 255 value
											// scales the data alpha; an eased 128 on alpha 200
											// gives 100.
											int alpha = Graph.Easing(0, 255, 4, auraEffect.option_[0] - 1, -80);
											auraEffect.param_[9] = (float)(auraEffect.data_.alpha_ * alpha / 255);
											auraEffect.option_[0]++;
										}
										else
										{
											auraEffect.param_[9] = (float)auraEffect.data_.alpha_;
										}
									}
								}
							}
						}
					}
					unitIndex++;
				}
				groupIndex++;
			}
		}

		/// <summary>
		/// viewportList_ must hold at least six viewports, since indexes 0 to 5 are read directly.
		/// </summary>
		private void UpdateViewportPosition()
		{
			for (int i = 0; i < this.viewportList_.Length; i++)
			{
				this.viewportList_[i].visible_ = (this.viewportList_[i].units_.Size() > 0);
			}
			// Each grid cell is a list of viewports. Row 0 takes viewports 0 and 3, and row 1
			// takes 1, 2, 4 and 5; viewports 0 to 2 go in column 0 and 3 to 5 in column 1.
			Vector[][] grid = JTool.MakeArray<Vector[][]>(new int[]
			{
				2,
				2
			});
			for (int j = 0; j < grid.Length; j++)
			{
				for (int k = 0; k < grid[j].Length; k++)
				{
					grid[j][k] = new Vector();
				}
			}
			if (this.viewportList_[0].visible_)
			{
				grid[0][0].AddElement(this.viewportList_[0]);
			}
			if (this.viewportList_[1].visible_)
			{
				grid[1][0].AddElement(this.viewportList_[1]);
			}
			if (this.viewportList_[2].visible_)
			{
				grid[1][0].AddElement(this.viewportList_[2]);
			}
			if (this.viewportList_[3].visible_)
			{
				grid[0][1].AddElement(this.viewportList_[3]);
			}
			if (this.viewportList_[4].visible_)
			{
				grid[1][1].AddElement(this.viewportList_[4]);
			}
			if (this.viewportList_[5].visible_)
			{
				grid[1][1].AddElement(this.viewportList_[5]);
			}
			// If the first viewport in column 0 of either row has dir_ 0, every row is mirrored:
			// ArrayChange exchanges its two cells and then exchanges items from both ends of each
			// cell's list.
			bool mirrored = false;
			if (grid[0][0].Size() > 0 && ((game.field.Viewport)grid[0][0].FirstElement()).dir_ == 0)
			{
				mirrored = true;
			}
			if (grid[1][0].Size() > 0 && ((game.field.Viewport)grid[1][0].FirstElement()).dir_ == 0)
			{
				mirrored = true;
			}
			if (mirrored)
			{
				for (int l = 0; l < grid.Length; l++)
				{
					Util.ArrayChange(grid[l], 0, 1);
					for (int m = 0; m < grid[l].Length; m++)
					{
						Vector vector = grid[l][m];
						for (int n = 0; n < vector.Size() / 2; n++)
						{
							Util.ArrayChange(vector, n, vector.Size() - 1 - n);
						}
					}
				}
			}
			if (this.state_ == 5)
			{
				// In state 5, when only row 0 is used and both of its cells are filled, the right
				// cell moves to row 1 so the two stack vertically.
				if (grid[1][0].Size() == 0 && grid[1][1].Size() == 0 && grid[0][0].Size() > 0 && grid[0][1].Size() > 0)
				{
					Vector swap = grid[1][1];
					grid[1][1] = grid[0][1];
					grid[0][1] = swap;
				}
			}
			else if (grid[0][0].Size() + grid[0][1].Size() == 1 && grid[1][0].Size() + grid[1][1].Size() == 1)
			{
				// Outside state 5, when each row has exactly one occupied cell, both lists move
				// into row 0 side by side. The active unit's list goes left if its view's dir_ is
				// 1 and right otherwise; active in row 1 with dir_ 0 puts row 1's list on the
				// right.
				Vector[] rows = new Vector[2];
				for (int row = 0; row < grid.Length; row++)
				{
					for (int column = 0; column < grid[row].Length; column++)
					{
						if (grid[row][column].Size() > 0)
						{
							rows[row] = grid[row][column];
						}
					}
				}
				// Without an active unit or view, row 0 counts as active with dir_ 1.
				int activeIndex = 0;
				int activeDir = 1;
				if (this.activeUnit_ != null && this.activeUnit_.view_ != null)
				{
					for (int index = 0; index < rows.Length; index++)
					{
						if (rows[index].Contains(this.activeUnit_.view_))
						{
							activeIndex = index;
							activeDir = this.activeUnit_.view_.dir_;
						}
					}
				}
				for (int row = 0; row < grid.Length; row++)
				{
					for (int column = 0; column < grid[row].Length; column++)
					{
						grid[row][column] = new Vector();
					}
				}
				if (activeDir == 1)
				{
					grid[0][0] = rows[activeIndex];
					grid[0][1] = rows[(activeIndex + 1) % rows.Length];
				}
				else
				{
					grid[0][1] = rows[activeIndex];
					grid[0][0] = rows[(activeIndex + 1) % rows.Length];
				}
			}
			// Height is 100/rowCount percent, so two used rows get 50 each and the second starts
			// at top 50.
			int rowCount = 0;
			if (grid[0][0].Size() > 0 || grid[0][1].Size() > 0)
			{
				rowCount++;
			}
			if (grid[1][0].Size() > 0 || grid[1][1].Size() > 0)
			{
				rowCount++;
			}
			if (rowCount > 0)
			{
				for (int row = 0; row < grid.Length; row++)
				{
					int columnCount = 0;
					if (grid[row][0].Size() > 0)
					{
						columnCount++;
					}
					if (grid[row][1].Size() > 0)
					{
						columnCount++;
					}
					for (int column = 0; column < grid[row].Length; column++)
					{
						if (grid[row][column].Size() != 0)
						{
							int left = 0;
							// A non-empty cell makes columnCount at least 1, so this never divides
							// by zero. A lone cell takes the full width from 0 even in column 1,
							// while two cells get 50 each, the right one at left 50.
							int width = 100 / columnCount;
							if (columnCount > 1)
							{
								left = column * width;
							}
							int top = 0;
							int height = 100 / rowCount;
							if (rowCount > 1)
							{
								top = row * height;
							}
							for (int index = 0; index < grid[row][column].Size(); index++)
							{
								game.field.Viewport viewport = (game.field.Viewport)grid[row][column].ElementAt(index);
								// The cell's span is split among its viewports by index. The first
								// two results are used as start and end, and SetViewportRatio
								// receives start, top, span width and height.
								int[] evenlyDivisionArea = this.apdat_.GetEvenlyDivisionArea(left, left + width, 0, index, grid[row][column].Size());
								viewport.SetViewportRatio(evenlyDivisionArea[0], top, evenlyDivisionArea[1] - evenlyDivisionArea[0], height);
							}
						}
					}
				}
			}
		}
	}
}
