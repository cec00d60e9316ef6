/*
 * Decides how a battle ends, grants experience and item drops when a unit is shot down, and queues
 * the script steps the battle view plays out. CheckAndExecuteResult scans the groups and, once an
 * outcome is found, ChangeResult clears the queued script, records the outcome and resets
 * per-battle state. ShootDown credits experience to the front units of group 0, rolls drops into
 * the victim's group and may spawn a casket effect through DropCasket. Each AddScript* helper
 * builds an int[] whose first slot is the step id and second slot is 0, plus an optional object[]
 * of references. AddScript routes these into a parallel lane, the end of script_, or an insertion
 * point. UpdateTurnOrder ranks front units by time until their active gauge fills.
 */
using System;
using System.Collections.Generic;
using java.lang;
using bririlin.unity.graph;
using form;
using data;
using game;
using game.field;
using java.util;
using bririlin.unity.util;
using bririlin.unity.ui;
using main;

/**
 * 戦場ビュー。
 */
namespace form
{
	public partial class BattleForm : MyFormBase
	{
		public bool CheckAndExecuteResult()
		{
			return CheckAndExecuteResult(false);
		}

		/// <summary>
		/// Returns true and applies an outcome once one is decided. With enforce set, an undecided
		/// battle is forced to result 2.
		/// </summary>
		public bool CheckAndExecuteResult(bool enforce)
		{
			int result = -1;
			for (int i = 0; i < groups_.Length; i++)
			{
				FieldGroup group = groups_[i];
				// Units waiting in rear_ or reinforce_ count as still fighting, so a group is not
				// out while it has reserves.
				int fighting = group.rear_.Size() + group.reinforce_.Size();
				int escaped = 0;
				for (int j = 0; j < group.units_.Length; j++)
				{
					FieldUnit fieldUnit = group.units_[j];
					if (fieldUnit != null)
					{
						// A listed escort that is no longer on the field sets result 3. The break
						// ends only this group's unit scan, so a group later found with no
						// fighters can still overwrite the result.
						if (fieldUnit.IsEscort() && !fieldUnit.IsExistField())
						{
							result = 3;
							break;
						}
						if (fieldUnit.IsExistFront() && !fieldUnit.IsCompanion())
						{
							fighting++;
						}
						if (fieldUnit.fighter_.state_ == Fighter.STATE_ESCAPE)
						{
							escaped++;
						}
					}
				}
				// Group 0 running out gives 1 if none of its units escaped and 2 if any did; any
				// other group running out gives 0. Only the first empty group is used.
				if (fighting <= 0)
				{
					if (i == 0)
					{
						if (escaped == 0)
						{
							result = 1;
						}
						else
						{
							result = 2;
						}
					}
					else
					{
						result = 0;
					}
					break;
				}
			}
			if (result == -1)
			{
				if (!enforce)
				{
					return false;
				}
				result = 2;
			}
			ChangeResult(result);
			return true;
		}

		/// <summary>
		/// Shown callers pass 0, 1, 2 or 3, and 4 is also handled. Result 0 selects the win scripts
		/// in GetBattleEventScript.
		/// </summary>
		public void ChangeResult(int result)
		{
			// Dropping all pending steps here stops queued actions from running after the outcome
			// is fixed.
			if (scriptGroups_ != null)
			{
				scriptGroups_.RemoveAllElements();
			}
			script_.RemoveAllElements();
			// Save slot 29 is written only when battleArenaTeam_ is null: 1 for result 0, 2 for
			// result 4, 0 otherwise.
			if (apdat_.battleArenaTeam_ == null)
			{
				if (result == 0)
				{
					apdat_.save_.ints[29] = (SecureInt)1;
				}
				else if (result == 4)
				{
					apdat_.save_.ints[29] = (SecureInt)2;
				}
				else
				{
					apdat_.save_.ints[29] = (SecureInt)0;
				}
			}
			battleResult_ = result;
			battleResultFrame_ = 0;
			for (int i = 0; i < apdat_.statusBox_.Length; i++)
			{
				apdat_.statusBox_[i].ResetPosition();
			}
			if (result == 0)
			{
				apdat_.PlayJingle(21, 5);
			}
			for (int j = 0; j < groups_.Length; j++)
			{
				for (int k = 0; k < groups_[j].unitList_.Size(); k++)
				{
					FieldUnit fieldUnit = (FieldUnit)groups_[j].unitList_.ElementAt(k);
					Character pilot = fieldUnit.fighter_.pilot_;
					// Aura type 2 is cleared for every listed unit in every group, setting type
					// and level to -1.
					if (pilot != null && pilot.useAuraType_ == 2)
					{
						pilot.useAuraType_ = -1;
						pilot.useAuraLevel_ = -1;
					}
				}
			}
			UpdateTurnOrder();
			cmdBox_.ClearMessage();
			// Shot-down fighters in group 0 have their airplane moved to state 1 and stamped with
			// the current field, stage and time in milliseconds.
			for (int l = 0; l < groups_[0].units_.Length; l++)
			{
				if (groups_[0].units_[l] != null)
				{
					Fighter fighter = groups_[0].units_[l].fighter_;
					if (fighter.IsShootDown())
					{
						Airplane airplane = fighter.airplane_;
						airplane.ChangeState(1);
						airplane.fallField_ = field_.data_.id_;
						airplane.fallStage_ = field_.stage_.id_;
						airplane.fallTime_ = AppData.GetTimeMillis();
					}
				}
			}
		}

		/// <summary>
		/// Each call increments the shooter's records_[8] when a shooter is given. Experience,
		/// drops and reinforcement apply only when the victim has type_ 2.
		/// </summary>
		public void ShootDown(FieldUnit from, FieldUnit to)
		{
			if (from != null)
			{
				from.records_[8]++;
			}
			if (to.type_ == 2)
			{
				FieldGroup group = to.group_;
				int exp = to.GetAcquireExp();
				field_.defeatEnemies_++;
				if (from != null)
				{
					// The shooter's bonus and each obtained wappen compound with integer math. For
					// example, base 100 with potence 20 gives 120, and a wappen with exp_ 10 then
					// gives 132.
					exp += exp * from.fighter_.enchantPotence_[38].GetNumber() / 100;
				}
				for (int i = 0; i < apdat_.wappenData_.Length; i++)
				{
					if (apdat_.wappenData_[i] != null)
					{
						if (apdat_.wappenData_[i].HasGet())
						{
							exp += exp * apdat_.wappenData_[i].exp_ / 100;
						}
					}
				}
				group.dropExp_ += exp;
				// Non-companion members at battle start feed GetExp, with a floor of 1. Units
				// without a pilot receive the raw amount.
				int members = 0;
				for (int j = 0; j < beginMembers_.Length; j++)
				{
					if (!beginMembers_[j].IsCompanion())
					{
						members++;
					}
				}
				if (members <= 0)
				{
					members = 1;
				}
				// Only front units of group 0 gain acquireExp_; units in the rear or reinforcement
				// lists get nothing from this kill.
				for (int k = 0; k < groups_[0].unitList_.Size(); k++)
				{
					FieldUnit fieldUnit = (FieldUnit)groups_[0].unitList_.ElementAt(k);
					if (fieldUnit != null)
					{
						if (fieldUnit.IsExistFront())
						{
							int unitExp = exp;
							Character pilot = fieldUnit.fighter_.pilot_;
							if (pilot != null)
							{
								unitExp = pilot.GetExp(exp, to.fighter_.GetLevel(), members);
							}
							fieldUnit.acquireExp_ += unitExp;
						}
					}
				}
				// Drops are rolled only once per victim, guarded by isDroppedItem_, and only when
				// apdat_.Check(1L) passes.
				if (apdat_.Check(1L))
				{
					if (!to.isDroppedItem_)
					{
						int statusBonus = 0;
						if (from != null)
						{
							int status = from.fighter_.GetStatus(8);
							statusBonus = Graph.Easing(0, 50, 999, status, 80);
						}
						StageData stage = field_.stage_;
						int bellBonus = 0;
						// Bell uses add 20, then 10, then 5 for each use from the third on: 1 use
						// gives 20, 2 give 30, and n≥3 give 30+5(n-2). Above 100 the excess is
						// halved, so 20 uses give 120, which becomes 110. The cap of 200 is
						// reached past 56 uses.
						if (stage.bellUseNum_ > 0)
						{
							if (stage.bellUseNum_ >= 1)
							{
								bellBonus += 20;
							}
							if (stage.bellUseNum_ >= 2)
							{
								bellBonus += 10;
							}
							if (stage.bellUseNum_ >= 3)
							{
								bellBonus += 5 * (stage.bellUseNum_ - 3 + 1);
							}
							if (bellBonus > 100)
							{
								bellBonus = 100 + (bellBonus - 100) / 2;
							}
							if (bellBonus > 200)
							{
								bellBonus = 200;
							}
						}
						int photoBonus = 0;
						if (to.fighter_.creature_ != null)
						{
							// Photo progress adds a bonus of at least 1, from Graph.Easing on the
							// creature's photo points plus one.
							photoBonus = Graph.Easing(0, 5, to.fighter_.creature_.GetPhotoPointMax(), to.fighter_.creature_.photoPoint_, 0) + 1;
						}
						// A revise ratio of 100 gives no drop bonus; values below 100 give a
						// negative bonus that lowers every ratio.
						int dropBonus = apdat_.GetReviseDropRatio() - 100;
						SkillData.PotentValue dropPotence = null;
						if (from != null)
						{
							dropPotence = from.fighter_.enchantPotence_[40];
						}
						Vector hits = new Vector();
						float firstHitRatio = -1f;
						if (to.fighter_.creature_ != null)
						{
							CreatureData creature = to.fighter_.creature_;
							field_.creaturesDefeat_[creature.id_]++;
							bool dropSilverTool = false;
							// Challenge fields can drop item 79 at most once per battle, tracked
							// by dropedSilverTool_. When it drops, the creature's normal drop
							// table is skipped for this kill.
							if (field_.data_.IsChallenge() && !dropedSilverTool_)
							{
								int silverChance = Graph.Easing(6, 1, 3, (int)apdat_.GetStockItem(79), 0);
								if (Util.Random(100) < silverChance)
								{
									dropSilverTool = true;
								}
							}
							if (dropSilverTool)
							{
								DataPack item = new DataPack(apdat_.GetItem(79, 0));
								group.AddDropItem(item);
								if (item.GetItemData(true).rare_ > 0)
								{
									to.isDroppedRare_ = true;
								}
								dropedSilverTool_ = true;
								to.isDroppedItem_ = true;
							}
							else
							{
								for (int l = 0; l < creature.dropRatios_.Length; l++)
								{
									float ratio = creature.dropRatios_[l];
									// After the first success, only entries whose ratio is within
									// 0.01 of the base ratio of that first hit can still roll. The
									// value kept is the base ratio before any bonus, so later
									// entries with the same base ratio match. One of the hits is
									// then picked at random.
									if (ratio > 0f && (firstHitRatio <= 0f || JMath.Abs(ratio - firstHitRatio) < 0.01f))
									{
										// The bonuses multiply in turn. Base 2 with status 10 and
										// bell 20 gives 2.2, then 2.64 before the drop and photo
										// bonuses. The final value is a percentage checked against
										// a roll out of 10000, so hundredths count.
										ratio += ratio * statusBonus / 100f;
										ratio += ratio * bellBonus / 100f;
										ratio += ratio * dropBonus / 100f;
										ratio += ratio * photoBonus / 100f;
										if (dropPotence != null)
										{
											ratio += ratio * dropPotence.GetPercent() / 100f;
											ratio += dropPotence.GetNumber();
										}
										if (Util.Random(10000) < ratio * 100f)
										{
											hits.AddElement(creature.dropItems_[l]);
											if (firstHitRatio <= 0f)
											{
												firstHitRatio = creature.dropRatios_[l];
											}
										}
									}
								}
								if (hits.Size() > 0)
								{
									// Only one of the hit entries is granted. Each entry is an
									// array of [packed, count] rows.
									int index = Util.Random(hits.Size());
									int[][] drops = (int[][])hits.ElementAt(index);
									for (int m = 0; m < drops.Length; m++)
									{
										int attribute = creature.attribute_;
										if (attribute == -1)
										{
											attribute = field_.stage_.GetAttribute();
										}
										int packed = drops[m][0];
										int count = drops[m][1];
										// Non-negative packed values are unpacked only to learn
										// the item id for marking findDropItems_. Negative values
										// stay negative here, so they match dropItemList_ only by
										// that raw value.
										int itemId = packed;
										if (0 <= itemId)
										{
											DataPack dataPack = apdat_.UnpackElements(itemId);
											Item dropItem = dataPack.GetItem();
											if (dropItem != null)
											{
												itemId = dropItem.id_;
											}
										}
										for (int n = 0; n < creature.dropItemList_.Length; n++)
										{
											if (creature.dropItemList_[n] == itemId)
											{
												creature.findDropItems_[n] = true;
											}
										}
										// A negative packed value is a random-item request. The
										// generated item is repacked, and its opt_[0] becomes the
										// count.
										if (packed < 0)
										{
											DataPack randomItem = apdat_.MakeRandomItem(packed, count, field_.stage_.GetAttribute(), false, apdat_.field_.stage_);
											packed = apdat_.PackElements(randomItem);
											count = randomItem.opt_[0];
											// On field 63 against a boss group, this item's count
											// shrinks by save slot 152, never below 1, and the
											// slot grows on each such drop. For example, count 5
											// with slot 2 gives 3, and the slot becomes 3.
											if (field_.data_.id_ == 63 && groups_[1].IsBoss() && count > 0 && randomItem.type_ == 10 && randomItem.GetItemData(true).id_ == 20)
											{
												count = AppData.ClampMin(count - (int)apdat_.save_.ints[152], 1);
												apdat_.save_.ints[152]++;
											}
										}
										// Each copy is unpacked separately using the creature's
										// attribute, or the stage attribute when the creature's is
										// -1. Rare items (type 10) or rare parts (type 0) flag the
										// casket as rare.
										for (int dropIndex = 0; dropIndex < count; dropIndex++)
										{
											DataPack drop = apdat_.UnpackElements(packed, 0, attribute);
											if (drop != null)
											{
												group.AddDropItem(drop);
												if (drop.type_ == 10 && drop.GetItemData(true).rare_ > 0)
												{
													to.isDroppedRare_ = true;
												}
												if (drop.type_ == 0 && drop.GetPartsData(true).rare_ > 0)
												{
													to.isDroppedRare_ = true;
												}
											}
										}
									}
									to.isDroppedItem_ = true;
								}
							}
						}
						else if (to.fighter_.airplane_ != null)
						{
							// Airplane victims give one of their equipped parts with a 5% chance,
							// or 0.5% in the arena.
							float partsChance = 5f;
							if (apdat_.battleArenaTeam_ != null)
							{
								partsChance = 0.5f;
							}
							if (Util.Random(10000) < partsChance * 100f)
							{
								Airplane airplane = to.fighter_.airplane_;
								System.Collections.Generic.List<Parts> partsList = new System.Collections.Generic.List<Parts>();
								System.Collections.Generic.List<int> weights = new System.Collections.Generic.List<int>();
								for (int partsKind = 0; partsKind < airplane.parts_.Length; partsKind++)
								{
									for (int partsIndex = 0; partsIndex < airplane.parts_[partsKind].Length; partsIndex++)
									{
										Parts parts = airplane.parts_[partsKind][partsIndex];
										if (parts != null)
										{
											// Weight starts at 100. Each value step above the
											// category's high value halves it, and each step below
											// takes 80%. Rare 1 takes 80% and rare 2 or more takes
											// 40%. For example, diff +2 and rare 1 gives
											// 100→50→25→20; integer truncation can reach 0.
											int highValueFromParts = apdat_.GetHighValueFromParts(parts.GetCategory());
											int valueDiff = parts.GetData().GetValue() - highValueFromParts;
											int weight = 100;
											while (valueDiff > 0)
											{
												weight = weight * 50 / 100;
												valueDiff--;
											}
											while (valueDiff < 0)
											{
												weight = weight * 80 / 100;
												valueDiff++;
											}
											int rare = parts.GetData().rare_;
											if (rare == 1)
											{
												weight = weight * 80 / 100;
											}
											if (rare >= 2)
											{
												weight = weight * 40 / 100;
											}
											partsList.Add(parts);
											weights.Add(weight);
										}
									}
								}
								if (weights.Count > 0)
								{
									// RandomChoice may return -1, for example when every weight is
									// 0, and then no part drops.
									int chosen = Util.RandomChoice(weights.ToArray());
									if (chosen != -1)
									{
										PartsData partsData = partsList[chosen].GetData();
										// The dropped part is a new Parts built from the source's
										// data, attribute and quality. Unlike the creature path,
										// isDroppedRare_ is assigned here rather than only set.
										Parts droppedParts = new Parts(partsData);
										droppedParts.SetAttribute(partsList[chosen].attribute_);
										droppedParts.SetQuality(partsList[chosen].quality_);
										DataPack partsDrop = new DataPack(droppedParts);
										group.AddDropItem(partsDrop);
										to.isDroppedRare_ = (partsData.rare_ > 0);
										to.isDroppedItem_ = true;
									}
								}
							}
							// Points are added even when the parts roll fails: 3 + level/10, so
							// level 35 gives 6; in the arena 2 + level/20, so level 35 gives 3.
							int pointCount = 3 + to.fighter_.pilot_.level_ / 10;
							if (apdat_.battleArenaTeam_ != null)
							{
								pointCount = 2 + to.fighter_.pilot_.level_ / 20;
							}
							DataPack points = new DataPack(new Item(apdat_.itemData_[10]));
							points.SetOption(pointCount);
							group.AddDropItem(points);
						}
					}
					// This check sits outside the once-per-victim guard, so a victim already
					// marked as dropped gets a casket again on a later call. Crash effect 1
					// suppresses the casket.
					if (to.isDroppedItem_ && to.fighter_.crashEffect_ != 1)
					{
						DropCasket(to, to.isDroppedRare_);
					}
				}
				// Every type-2 shoot-down promotes the oldest rear unit into reinforce_ and marks
				// it as an important reinforcement.
				if (group.rear_.Size() > 0)
				{
					FieldUnit reinforcement = (FieldUnit)group.rear_.FirstElement();
					group.rear_.RemoveElementAt(0);
					reinforcement.importantReinforce_ = true;
					group.reinforce_.AddElement(reinforcement);
				}
			}
		}

		/// <summary>
		/// Spawns a casket effect and the effect object with id 85 at the unit's position. The
		/// render fighter is used when one exists.
		/// </summary>
		public void DropCasket(FieldUnit unit, bool rare)
		{
			Fighter fighter = GetRenderFighter(unit);
			if (fighter == null)
			{
				fighter = unit.fighter_;
			}
			Viewport effectView = GetEffectView(unit);
			int x = (int)fighter.x_;
			int y = (int)fighter.y_;
			int h = (int)fighter.h_ + 10;
			int depth = fighter.GetFrontDepth();
			// Outside state 5, the position and depth come from GetEffectPosition rather than the
			// fighter's own coordinates.
			if (state_ != 5)
			{
				int[] effectPosition = GetEffectPosition(unit);
				x = effectPosition[0];
				y = effectPosition[1];
				h = effectPosition[2];
				depth = effectPosition[3];
			}
			int tilt = 0;
			float speedX = effectView.cameraSpeed_[0];
			float speedY = 16f;
			// The casket drifts 8 units faster than the camera in the view's direction, tilted
			// ±45. State 6 stops both the drift and the tilt.
			if (effectView.dir_ == 1)
			{
				speedX += 8f;
				tilt = 45;
			}
			else
			{
				speedX -= 8f;
				tilt = -45;
			}
			if (state_ == 6)
			{
				tilt = 0;
				speedX = 0f;
			}
			int anchor = (state_ != 5) ? 4 : 0;
			int type = 0;
			if (state_ != 5 && unit.group_.area_ == 2)
			{
				type = 1;
			}
			// The two depth offsets, +200 and +400, keep the casket and effect 85 at distinct
			// layers relative to the fighter.
			apdat_.AddEffectCasket(effectView, (Fighter)null, x, y, h, depth + 200, speedX, 0f, speedY, type, rare);
			apdat_.AddEffectObject(effectView, fighter, 85, (float)x, (float)y, (float)h, depth + 400, anchor, new float[]
			{
				(float)tilt
			});
		}

        /// <summary>
        /// An active insertion point is reset to 0, so the following inserts start at the head of
        /// the new queue.
        /// </summary>
        public void ClearScript()
        {
            script_ = new Vector();
            if (insertScriptIndex_ != -1)
            {
                insertScriptIndex_ = 0;
            }
        }

		public void AddScriptWait(int wait)
		{
			AddScript(new int[]
			{
				SCR_WAIT,
				0,
				wait
			}, null);
		}

		public void AddScriptMessage(string text)
		{
			AddScriptMessage(text, 0);
		}

		public void AddScriptMessage(string text, int anchor)
		{
			AddScript(new int[]
			{
				SCR_MESSAGE,
				0,
				anchor
			}, new object[]
			{
				text
			});
		}

		public void AddScriptClearMessage()
		{
			AddScript(new int[]
			{
				SCR_CLRMSG,
				0
			}, null);
		}

        public void AddScriptMessageWait()
        {
            // A wait of -1 is stored when no wait time is given.
            AddScript(new int[]
			{
				SCR_MSGWAIT,
				0,
                -1
			}, null);
        }

        public void AddScriptMessageWait(int wait)
        {
            AddScript(new int[]
			{
				SCR_MSGWAIT,
				0,
				wait
			}, null);
        }

		public void AddScriptMessagePush()
		{
			AddScript(new int[]
			{
				SCR_MSGPUSH,
				0
			}, null);
		}

		public void AddScriptFighterState(Fighter fighter, int state)
		{
			AddScript(new int[]
			{
				SCR_FIGHTER_STATE,
				0,
				state
			}, new object[]
			{
				fighter
			});
		}

		public void AddScriptSe(int se)
		{
			AddScript(new int[]
			{
				SCR_SE,
				0,
				se
			}, null);
		}

		public void AddScriptNotice(string text, bool warn)
		{
			AddScript(new int[]
			{
				SCR_NOTICE,
				0,
				warn ? 1 : 0
			}, new object[]
			{
				text
			});
		}

        public void AddScriptCommandBox(int mode, int active, int visible)
        {
            AddScript(new int[]
			{
				SCR_COMMAND_BOX,
				0,
				mode,
                active,
                visible
			}, null);
        }

		public void AddScriptEvent(int type)
		{
			AddScript(new int[]
			{
				SCR_EVENT,
				0,
				type
			}, null);
		}

		public void AddScriptTurnEnd()
		{
			AddScript(new int[]
			{
				SCR_TURNEND,
				0
			}, null);
		}

		public void AddScriptTurnObjectWait()
		{
			AddScript(new int[]
			{
				SCR_TURNOBJ_WAIT,
				0
			}, null);
		}

		public void AddScriptFocus()
		{
			AddScriptFocus(false);
		}

		public void AddScriptFocus(bool skip)
		{
			// Three zero slots precede the skip flag at index 5.
			AddScript(new int[]
			{
				SCR_FOCUS,
				0,
				0,
				0,
				0,
				skip ? 1 : 0
			}, null);
		}

		public void AddScriptState(int state)
		{
			AddScript(new int[]
			{
				SCR_STATE,
				0,
				state
			}, null);
		}

		public void AddScriptTurnObjectShow(bool show)
		{
			AddScript(new int[]
			{
				SCR_TURNOBJ_SHOW,
				0,
				show ? 1 : 0
			}, null);
		}

		public void AddScriptTurnObjectPause(bool pause)
		{
			AddScript(new int[]
			{
				SCR_TURNOBJ_PAUSE,
				0,
				pause ? 1 : 0
			}, null);
		}

		public void AddScriptCardUse()
		{
			AddScript(new int[]
			{
				SCR_USE_CARD,
				0
			}, null);
		}

		public void AddScriptSkill(FieldUnit from, SkillData skill, Parts parts, FieldUnit target, bool enchant, bool sing, int skillLevel, int useAuraLevel, ItemData item = null)
		{
			// When no iq is passed, it defaults to the actor's status 7, or 0 when from is null.
			// multi defaults to false.
			AddScriptSkill(from, skill, parts, target, enchant, sing, skillLevel, useAuraLevel, (from != null) ? from.fighter_.GetStatus(7) : 0, false, item);
		}

		public void AddScriptSkill(FieldUnit from, SkillData skill, Parts parts, FieldUnit target, bool enchant, bool sing, int skillLevel, int useAuraLevel, int iq, ItemData item = null)
		{
			AddScriptSkill(from, skill, parts, target, enchant, sing, skillLevel, useAuraLevel, iq, false, item);
		}

		public void AddScriptSkill(FieldUnit from, SkillData skill, Parts parts, FieldUnit target, bool enchant, bool sing, int skillLevel, int useAuraLevel, bool multi, ItemData item = null)
		{
			AddScriptSkill(from, skill, parts, target, enchant, sing, skillLevel, useAuraLevel, (from != null) ? from.fighter_.GetStatus(7) : 0, multi, item);
		}

		public void AddScriptSkill(FieldUnit from, SkillData skill, Parts parts, FieldUnit target, bool enchant, bool sing, int skillLevel, int useAuraLevel, int iq, bool multi, ItemData item = null)
		{
			// Slot 5 and the fifth reference start as empty placeholders.
			AddScript(new int[]
			{
				SCR_SKILL,
				0,
				(!enchant) ? 0 : 1,
				(!sing) ? 0 : 1,
				skillLevel,
				0,
				useAuraLevel,
				iq,
				(!multi) ? 0 : 1
			}, new object[]
			{
				from,
				skill,
				parts,
				target,
				null,
				item
			});
		}

		public void AddScriptEffect(FieldUnit unit, int ofsX, int ofsY, int ofsH, int effectId)
		{
			// Default anchor is 34 with no wait. The Sb variants differ only by writing 1 instead
			// of 0 in the last slot.
			AddScriptEffect(unit, ofsX, ofsY, ofsH, effectId, 34, 0);
		}

		public void AddScriptEffect(FieldUnit unit, int ofsX, int ofsY, int ofsH, int effectId, int anchor)
		{
			AddScriptEffect(unit, ofsX, ofsY, ofsH, effectId, anchor, 0);
		}

		public void AddScriptEffect(FieldUnit unit, int ofsX, int ofsY, int ofsH, int effectId, int anchor, int wait)
		{
			AddScriptEffect(unit, ofsX, ofsY, ofsH, effectId, anchor, wait, null);
		}

		public void AddScriptEffect(FieldUnit unit, int ofsX, int ofsY, int ofsH, int effectId, int anchor, int wait, object arg)
		{
			AddScript(new int[]
			{
				SCR_EFFECT,
				0,
				ofsX,
				ofsY,
				ofsH,
				effectId,
				anchor,
				wait,
				0,
				0
			}, new object[]
			{
				unit,
				null,
				arg
			});
		}

		public void AddScriptEffectSb(FieldUnit unit, int ofsX, int ofsY, int ofsH, int effectId)
		{
			AddScriptEffectSb(unit, ofsX, ofsY, ofsH, effectId, 34, 0);
		}

		public void AddScriptEffectSb(FieldUnit unit, int ofsX, int ofsY, int ofsH, int effectId, int anchor)
		{
			AddScriptEffectSb(unit, ofsX, ofsY, ofsH, effectId, anchor, 0);
		}

		public void AddScriptEffectSb(FieldUnit unit, int ofsX, int ofsY, int ofsH, int effectId, int anchor, int wait)
		{
			AddScriptEffectSb(unit, ofsX, ofsY, ofsH, effectId, anchor, wait, null);
		}

		public void AddScriptEffectSb(FieldUnit unit, int ofsX, int ofsY, int ofsH, int effectId, int anchor, int wait, object arg)
		{
			AddScript(new int[]
			{
				SCR_EFFECT,
				0,
				ofsX,
				ofsY,
				ofsH,
				effectId,
				anchor,
				wait,
				0,
				1
			}, new object[]
			{
				unit,
				null,
				arg
			});
		}

		public void AddScriptThrowCard(int fromX, int fromY, int toX, int toY)
		{
			// The start coordinates are stored twice, followed by the end coordinates.
			AddScript(new int[]
			{
				SCR_THROW_CARD,
				0,
				fromX,
				fromY,
				fromX,
				fromY,
				toX,
				toY
			}, null);
		}

		public void AddScriptEnchant(FieldUnit unit, Fighter.Enchant enchant)
		{
			AddScript(new int[]
			{
				SCR_ENCHANT,
				0
			}, new object[]
			{
				unit,
				enchant
			});
		}

		public void AddScriptLeave()
		{
			AddScript(new int[]
			{
				SCR_LEAVE,
				0,
				0,
				0,
				0
			}, null);
		}

		public void AddScriptChangeResult()
		{
			AddScriptChangeResult(-1);
		}

		public void AddScriptChangeResult(int result)
		{
			AddScript(new int[]
			{
				SCR_CHANGE_RESULT,
				0,
				result
			}, null);
		}

		/// <summary>
		/// targetsOthers is set when any target is not the acting unit. skip stays true unless the
		/// target is a skill, or a group-type-1 creature with a chip is the leader or has several
		/// targets. A skipped step always records targetsOthers as 0.
		/// </summary>
		public void AddScriptBattleMode(FieldUnit unit, BattleTarget target, Card card)
		{
			bool targetsOthers = false;
			for (int i = 0; i < target.units_.Size(); i++)
			{
				FieldUnit other = (FieldUnit)target.units_.ElementAt(i);
				if (other != unit)
				{
					targetsOthers = true;
				}
			}
			bool skip = true;
			if (target.IsSkill())
			{
				skip = false;
			}
			else if (unit.GetGroupType() == 1 && unit.group_.chip_ != null && unit.fighter_.creature_ != null)
			{
				if (unit.IsLeader())
				{
					skip = false;
				}
				if (target.units_.Size() > 1)
				{
					skip = false;
				}
			}
			if (skip)
			{
				targetsOthers = false;
			}
			AddScript(new int[]
			{
				SCR_BATTLE_MODE,
				0,
				(!targetsOthers) ? 0 : 1,
				(!skip) ? 0 : 1,
				0
			}, new object[]
			{
				unit,
				target,
				card
			});
		}

		public void AddScriptProcessBattleScript()
		{
			AddScript(new int[]
			{
				SCR_PROCESS_BATTLE_SCRIPT,
				0
			}, null);
		}

		public void AddScriptCrashWait()
		{
			AddScript(new int[]
			{
				SCR_CRASH_WAIT,
				0
			}, null);
		}

		public void AddScriptUseAura(FieldUnit unit)
		{
			AddScript(new int[]
			{
				SCR_USE_AURA,
				0
			}, new object[]
			{
				unit
			});
		}

		public void AddScriptAddAuraGauge(FieldUnit unit, float v)
		{
			AddScript(new int[]
			{
				SCR_ADD_AURAGAUGE,
				0,
				(int)(v * 100f)
			}, new object[]
			{
				unit
			});
		}

		public void AddScriptFukidashi(FieldUnit unit, int fukidashiId)
		{
			AddScriptFukidashi(unit, fukidashiId, -1);
		}

		public void AddScriptFukidashi(FieldUnit unit, int fukidashiId, int time)
		{
			AddScript(new int[]
			{
				SCR_FUKIDASHI,
				0,
				fukidashiId,
				time
			}, new object[]
			{
				unit
			});
		}

		public void AddScriptOpenSeed(FieldUnit unit)
		{
			AddScript(new int[]
			{
				SCR_OPENSEED,
				0,
				-1
			}, new object[]
			{
				unit,
				null
			});
		}

        public void AddScriptWaitCommandBox()
        {
			AddScript(new int[]
			{
				SCR_WAIT_CMDBOX,
				0
			}, null);
        }

		public void AddScriptStatusBox(FieldUnit unit, int type)
		{
			AddScript(new int[]
			{
				SCR_STATUS_BOX,
				0,
				type
			}, new object[]
			{
				unit
			});
		}

		/// <summary>
		/// Until EndParallelScript, every AddScript call goes into the last lane of the returned
		/// group. PushParallelScript must open a lane before the first step is added.
		/// </summary>
		public Vector BeginParallelScript()
		{
			Vector group = new Vector();
			AddScript(new int[]
			{
				SCR_PARALLEL_SCRIPT,
				0
			}, new object[]
			{
				group
			});
			this.parallelScriptGroup_ = group;
			return group;
		}

		public void EndParallelScript()
		{
			this.parallelScriptGroup_ = null;
		}

		public void PushParallelScript()
		{
			this.parallelScriptGroup_.AddElement(new Vector());
		}

		public void AddScript(int[] script, object[] arg)
		{
			object[] data = new object[]
			{
				script,
				arg
			};
			// While a parallel lane runs, a message wait is spliced in at that lane's cursor, and
			// the cursor moves past it. It is dropped if the step at the cursor is already a
			// message wait, so repeated calls add just one.
			if (this.parallelScriptExecute_ && script[0] == SCR_MSGWAIT)
			{
				Vector lane = (Vector)this.parallelScriptExecuteArgument_[0];
				int cursor = ((JInteger)this.parallelScriptExecuteArgument_[1]).IntValue();
				if (cursor < lane.Size())
				{
					object[] entry = (object[])lane.ElementAt(cursor);
					if (((int[])entry[0])[0] == script[0])
					{
						return;
					}
				}
				lane.InsertElementAt(data, cursor);
				this.parallelScriptExecuteArgument_[1] = new JInteger(cursor + 1);
			}
			else if (this.parallelScriptGroup_ != null)
			{
				Vector lane = (Vector)this.parallelScriptGroup_.LastElement();
				lane.AddElement(data);
			}
			else if (this.insertScriptIndex_ == -1)
			{
				this.script_.AddElement(data);
			}
			else
			{
				// The index is clamped to the queue size, then advanced after each insert, so
				// consecutive inserts keep call order. From index 2, A lands at 2 and B at 3.
				if (this.insertScriptIndex_ > this.script_.Size())
				{
					this.insertScriptIndex_ = this.script_.Size();
				}
				this.script_.InsertElementAt(data, this.insertScriptIndex_);
				this.insertScriptIndex_++;
			}
		}

		public int[] GetFirstScript()
		{
			if (this.script_.Size() == 0)
			{
				return null;
			}
			object[] entry = (object[])this.script_.FirstElement();
			return (int[])entry[0];
		}

		public int GetFirstScriptId()
		{
			int[] firstScript = this.GetFirstScript();
			if (firstScript == null)
			{
				return -1;
			}
			return firstScript[0];
		}

		public void RemoveScript(int scrId)
		{
			// Walking backward lets entries be removed without skipping the ones that shift down.
			// Every entry with the id is removed.
			for (int i = this.script_.Size() - 1; i >= 0; i--)
			{
				object[] entry = (object[])this.script_.ElementAt(i);
				if (((int[])entry[0])[0] == scrId)
				{
					this.script_.RemoveElementAt(i);
				}
			}
		}

		private void SetNoticeMessage(string text, bool warn)
		{
			this.noticeFrame_ = 0;
			this.noticeText_ = text;
			this.noticeWarn_ = warn;
		}

		/// <summary>
		/// Scripts come from enemy group 1, with the quest taking precedence over the event. Type 0
		/// selects the battle script; any other type selects the win script when battleResult_ is 0
		/// and the lose script otherwise. An empty script is returned as null.
		/// </summary>
		private int[][] GetBattleEventScript(int type)
		{
			FieldGroup fieldGroup = this.groups_[1];
			int[][] script = null;
			if (fieldGroup.battleScriptQuest_ != null)
			{
				if (type == 0)
				{
					script = fieldGroup.battleScriptQuest_.data_.bossScript_;
				}
				else
				{
					script = ((this.battleResult_ == 0) ? fieldGroup.battleScriptQuest_.data_.bossWinScript_ : fieldGroup.battleScriptQuest_.data_.bossLoseScript_);
				}
			}
			else if (fieldGroup.battleScriptEvent_ != null)
			{
				if (type == 0)
				{
					script = fieldGroup.battleScriptEvent_.battleScript_;
				}
				else
				{
					script = ((this.battleResult_ == 0) ? fieldGroup.battleScriptEvent_.winScript_ : fieldGroup.battleScriptEvent_.loseScript_);
				}
			}
			if (script != null && script.Length == 0)
			{
				script = null;
			}
			return script;
		}

		public void UpdateTurnOrder()
		{
			// The arrays hold at most 12 front units. Escorts are left out of the ranking.
			FieldUnit[] units = new FieldUnit[12];
			float[] times = new float[12];
			int count = 0;
			for (int i = 0; i < this.groups_.Length; i++)
			{
				for (int j = 0; j < this.groups_[i].units_.Length; j++)
				{
					FieldUnit fieldUnit = this.groups_[i].units_[j];
					if (fieldUnit != null && fieldUnit.IsExistFront() && !fieldUnit.IsEscort())
					{
						units[count] = fieldUnit;
						// Time to act is the gauge still missing from 10000 divided by speed. For
						// example, 8000 at speed 100 gives 20, and 5000 at speed 200 gives 25.
						int gaugeLeft = 10000 - fieldUnit.activeGauge_;
						times[count] = (float)gaugeLeft / (float)fieldUnit.GetActiveGaugeSpeed();
						count++;
					}
				}
			}
			for (int k = 0; k < count - 1; k++)
			{
				// A bubble sort puts the soonest first and swaps units alongside times to keep the
				// pairs aligned.
				for (int l = count - 1; l > k; l--)
				{
					if (times[l - 1] > times[l])
					{
						Util.ArrayChange(times, l, l - 1);
						Util.ArrayChange((object[])units, l, l - 1);
					}
				}
			}
			float soonest = times[0];
			// Every gauge advances by speed times the soonest time, so the first unit fills: in
			// the example, +2000 reaches 10000 and the other gets +4000 to reach 9000. With no
			// units, times[0] is 0 and nothing moves.
			if (soonest > 0f)
			{
				for (int m = 0; m < count; m++)
				{
					units[m].activeGauge_ += AppData.Clamp((int)(units[m].GetActiveGaugeSpeed() * soonest), 0, 10000);
				}
			}
			for (int n = 0; n < count; n++)
			{
				units[n].turnOrder_ = n;
			}
		}
	}
}
