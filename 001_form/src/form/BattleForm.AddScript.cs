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

		public bool CheckAndExecuteResult(bool enforce)
		{
			int result = -1;
			// Scans every camp in array order and stops at the first camp with no fighting units
			// left; camp 0 is the player's side, every other index counts as the enemy side.
			for (int i = 0; i < groups_.Length; i++)
			{
				FieldGroup group = groups_[i];
				// Units still waiting in the rear queue or the reinforcement queue count as
				// fighting strength, so a camp is not beaten while anyone can still arrive.
				int num = group.rear_.Size() + group.reinforce_.Size();
				int num2 = 0;
				for (int j = 0; j < group.units_.Length; j++)
				{
					FieldUnit fieldUnit = group.units_[j];
					if (fieldUnit != null)
					{
						// A missing escort ends the battle at once with result 3. The break leaves
						// only this camp's unit loop, so a later empty camp can still overwrite
						// the result.
						if (fieldUnit.IsEscort() && !fieldUnit.IsExistField())
						{
							result = 3;
							break;
						}
						// Companions on the front are not counted, so a camp with only companions
						// left counts as wiped out.
						if (fieldUnit.IsExistFront() && !fieldUnit.IsCompanion())
						{
							num++;
						}
						if (fieldUnit.fighter_.state_ == 4)
						{
							num2++;
						}
					}
				}
				if (num <= 0)
				{
					if (i == 0)
					{
						// Player camp empty: result 1 if no unit is in fighter state 4, otherwise
						// result 2.
						if (num2 == 0)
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
						// Any other camp being empty gives result 0, which ChangeResult treats as
						// the winning outcome (it plays the jingle).
						result = 0;
					}
					break;
				}
			}
			// No side is decided yet. Unless the caller forces an end, nothing changes and false
			// is returned; a forced end with no decision counts as result 2.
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
		/// Applies a final battle result. Pending scripts are dropped first so queued animations
		/// cannot run after the outcome is set.
		/// </summary>
		public void ChangeResult(int result)
		{
			if (scriptGroups_ != null)
			{
				scriptGroups_.RemoveAllElements();
			}
			script_.RemoveAllElements();
			// Save slot 29 records the result only outside arena team battles: 1 for result 0, 2
			// for result 4, 0 for anything else.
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
					Character pilot_ = fieldUnit.fighter_.pilot_;
					// Aura type 2 is reset on every unit of every camp so it does not carry past
					// the battle.
					if (pilot_ != null && pilot_.useAuraType_ == 2)
					{
						pilot_.useAuraType_ = -1;
						pilot_.useAuraLevel_ = -1;
					}
				}
			}
			UpdateTurnOrder();
			cmdBox_.ClearMessage();
			// Player fighters that were shot down are marked with where and when they fell: the
			// field id, the stage id and the current time in milliseconds.
			for (int l = 0; l < groups_[0].units_.Length; l++)
			{
				if (groups_[0].units_[l] != null)
				{
					Fighter fighter_ = groups_[0].units_[l].fighter_;
					if (fighter_.IsShootDown())
					{
						Airplane airplane_ = fighter_.airplane_;
						airplane_.ChangeState(1);
						airplane_.fallField_ = field_.data_.id_;
						airplane_.fallStage_ = field_.stage_.id_;
						airplane_.fallTime_ = AppData.GetTimeMillis();
					}
				}
			}
		}

		/// <summary>
		/// Handles a unit being shot down. The attacker may be null, and then attacker bonuses and
		/// the attacker's kill record are skipped. Only units of type 2 grant experience, drops and
		/// a reinforcement.
		/// </summary>
		public void ShootDown(FieldUnit from, FieldUnit to)
		{
			if (from != null)
			{
				from.records_[8]++;
			}
			if (to.type_ == 2)
			{
				FieldGroup group_ = to.group_;
				int num = to.GetAcquireExp();
				field_.defeatEnemies_++;
				if (from != null)
				{
					// Enchant slot 38 adds its number as a percent of the base experience. For
					// example, 200 exp with 25 gives 200 + 50 = 250.
					num += num * from.fighter_.enchantPotence_[38].GetNumber() / 100;
				}
				for (int i = 0; i < apdat_.wappenData_.Length; i++)
				{
					if (apdat_.wappenData_[i] != null)
					{
						if (apdat_.wappenData_[i].HasGet())
						{
							// Each wappen the player has adds its bonus on top of the running
							// total, so bonuses compound. For example, 100 exp with two 10% wappen
							// gives 110 and then 121.
							num += num * apdat_.wappenData_[i].exp_ / 100;
						}
					}
				}
				group_.dropExp_ += num;
				int num2 = 0;
				// Counts the starting members that are not companions and passes that count to the
				// pilot's share calculation. It is floored at 1.
				for (int j = 0; j < beginMembers_.Length; j++)
				{
					if (!beginMembers_[j].IsCompanion())
					{
						num2++;
					}
				}
				if (num2 <= 0)
				{
					num2 = 1;
				}
				for (int k = 0; k < groups_[0].unitList_.Size(); k++)
				{
					FieldUnit fieldUnit = (FieldUnit)groups_[0].unitList_.ElementAt(k);
					if (fieldUnit != null)
					{
						// Only units still on the front gain experience. A unit without a pilot
						// takes the raw total.
						if (fieldUnit.IsExistFront())
						{
							int num3 = num;
							Character pilot_ = fieldUnit.fighter_.pilot_;
							if (pilot_ != null)
							{
								num3 = pilot_.GetExp(num, to.fighter_.GetLevel(), num2);
							}
							fieldUnit.acquireExp_ += num3;
						}
					}
				}
				if (apdat_.Check(1L))
				{
					// Each unit gets at most one drop roll.
					if (!to.isDropedItem_)
					{
						int num4 = 0;
						if (from != null)
						{
							int status = from.fighter_.GetStatus(8);
							// The attacker's status 8 is mapped by Graph.Easing onto a bonus
							// between 0 and 50 percent, over a range of 0 to 999.
							num4 = Graph.Easing(0, 50, 999, status, 80);
						}
						StageData stage_ = field_.stage_;
						int num5 = 0;
						// Bell bonus: the first use gives 20, the second 10, and each further use
						// 5. Above 100 the excess is halved, and the result is capped at 200. For
						// example, 5 uses give 20 + 10 + 15 = 45.
						if (stage_.bellUseNum_ > 0)
						{
							if (stage_.bellUseNum_ >= 1)
							{
								num5 += 20;
							}
							if (stage_.bellUseNum_ >= 2)
							{
								num5 += 10;
							}
							if (stage_.bellUseNum_ >= 3)
							{
								num5 += 5 * (stage_.bellUseNum_ - 3 + 1);
							}
							if (num5 > 100)
							{
								num5 = 100 + (num5 - 100) / 2;
							}
							if (num5 > 200)
							{
								num5 = 200;
							}
						}
						int num6 = 0;
						if (to.fighter_.creature_ != null)
						{
							// The photo point progress gives a bonus from 1 to 6.
							num6 = Graph.Easing(0, 5, to.fighter_.creature_.GetPhotoPointMax(), to.fighter_.creature_.photoPoint_, 0) + 1;
						}
						// The global drop ratio is stored as a percent. Subtracting 100 turns it
						// into a bonus, so 100 means none.
						int num7 = apdat_.GetReviseDropRatio() - 100;
						SkillData.PotentValue pv_ = null;
						if (from != null)
						{
							pv_ = from.fighter_.enchantPotence_[40];
						}
						Vector vector = new Vector();
						float num8 = -1f;
						if (to.fighter_.creature_ != null)
						{
							CreatureData creature_ = to.fighter_.creature_;
							field_.creaturesDefeat_[creature_.id_]++;
							bool flag = false;
							// In challenge fields, item 79 may drop once per battle instead of the
							// normal table. The chance goes from 6% down to 1% as the stock of
							// item 79 grows.
							if (field_.data_.IsChallenge() && !dropedSilverTool_)
							{
								int num9 = Graph.Easing(6, 1, 3, (int)apdat_.GetStockItem(79), 0);
								if (Util.Random(100) < num9)
								{
									flag = true;
								}
							}
							if (flag)
							{
								DataPack item = new DataPack(apdat_.GetItem(79, 0));
								group_.AddDropItem(item);
								if (item.GetItemData(true).rare_ > 0)
								{
									to.isDropedRare_ = true;
								}
								dropedSilverTool_ = true;
								to.isDropedItem_ = true;
							}
							else
							{
								for (int l = 0; l < creature_.dropRatios_.Length; l++)
								{
									float num10 = creature_.dropRatios_[l];
									// After the first success, only entries whose ratio is within
									// 0.01 of the base ratio of that first hit can still roll. The
									// value kept is the base ratio before any bonus, so later
									// entries with the same base ratio match. One of the hits is
									// then picked at random.
									if (num10 > 0f && (num8 <= 0f || JMath.Abs(num10 - num8) < 0.01f))
									{
										// Each bonus multiplies the running ratio, so the bonuses
										// compound. The ratio is a percent, rolled against 10000
										// after scaling by 100.
										num10 += num10 * (float)num4 / 100f;
										num10 += num10 * (float)num5 / 100f;
										num10 += num10 * (float)num7 / 100f;
										num10 += num10 * (float)num6 / 100f;
										if (pv_ != null)
										{
											num10 += num10 * (float)pv_.GetPercent() / 100f;
											num10 += (float)pv_.GetNumber();
										}
										if (Util.Random(10000) < num10 * 100f)
										{
											vector.AddElement(creature_.dropItems_[l]);
											if (num8 <= 0f)
											{
												num8 = creature_.dropRatios_[l];
											}
										}
									}
								}
								if (vector.Size() > 0)
								{
									int index = Util.Random(vector.Size());
									int[][] array = (int[][])vector.ElementAt(index);
									for (int m = 0; m < array.Length; m++)
									{
										int num11 = creature_.attribute_;
										if (num11 == -1)
										{
											num11 = field_.stage_.GetAttribute();
										}
										int num12 = array[m][0];
										int num13 = array[m][1];
										int num14 = num12;
										// Entries with an id of 0 or more are resolved to their
										// item id to mark table entries as found. Negative ids
										// stand for random item generation.
										if (0 <= num14)
										{
											DataPack dataPack = apdat_.UnpackElements(num14);
											Item item2_ = dataPack.GetItem();
											if (item2_ != null)
											{
												num14 = item2_.id_;
											}
										}
										for (int n = 0; n < creature_.dropItemList_.Length; n++)
										{
											if (creature_.dropItemList_[n] == num14)
											{
												creature_.findDropItems_[n] = true;
											}
										}
										if (num12 < 0)
										{
											DataPack dataPack2 = apdat_.MakeRandomItem(num12, num13, field_.stage_.GetAttribute(), false, apdat_.field_.stage_);
											num12 = apdat_.PackElements(dataPack2);
											num13 = dataPack2.opt_[0];
											// On field 63 against a boss, this drop shrinks by the
											// count stored in save slot 152 for each earlier drop,
											// down to a minimum of 1, and the counter goes up.
											if (field_.data_.id_ == 63 && groups_[1].IsBoss() && num13 > 0 && dataPack2.type_ == 10 && dataPack2.GetItemData(true).id_ == 20)
											{
												num13 = AppData.ClampMin(num13 - (int)apdat_.save_.ints[152], 1);
												apdat_.save_.ints[152]++;
											}
										}
										for (int num15 = 0; num15 < num13; num15++)
										{
											DataPack dataPack3 = apdat_.UnpackElements(num12, 0, num11);
											if (dataPack3 != null)
											{
												group_.AddDropItem(dataPack3);
												if (dataPack3.type_ == 10 && dataPack3.GetItemData(true).rare_ > 0)
												{
													to.isDropedRare_ = true;
												}
												if (dataPack3.type_ == 0 && dataPack3.GetPartsData(true).rare_ > 0)
												{
													to.isDropedRare_ = true;
												}
											}
										}
									}
									to.isDropedItem_ = true;
								}
							}
						}
						else if (to.fighter_.airplane_ != null)
						{
							// An enemy airplane drops one of its parts with a 5% chance, or 0.5%
							// in the arena.
							float num16 = 5f;
							if (apdat_.battleArenaTeam_ != null)
							{
								num16 = 0.5f;
							}
							if (Util.Random(10000) < num16 * 100f)
							{
								Airplane airplane_ = to.fighter_.airplane_;
								System.Collections.Generic.List<Parts> list = new System.Collections.Generic.List<Parts>();
								System.Collections.Generic.List<int> list2 = new System.Collections.Generic.List<int>();
								for (int num17 = 0; num17 < airplane_.parts_.Length; num17++)
								{
									for (int num18 = 0; num18 < airplane_.parts_[num17].Length; num18++)
									{
										Parts parts = airplane_.parts_[num17][num18];
										if (parts != null)
										{
											int highValueFromParts = apdat_.GetHighValueFromParts(parts.GetCategory());
											int num19 = parts.GetData().GetValue() - highValueFromParts;
											int num20 = 100;
											// Each value step above the player's best in that
											// category halves the weight, and each step below
											// multiplies it by 0.8. Rare parts get a further 0.8
											// (rare 1) or 0.4 (rare 2 and up). For example, +2 at
											// rare 1 gives 100 → 50 → 25 → 20.
											while (num19 > 0)
											{
												num20 = num20 * 50 / 100;
												num19--;
											}
											while (num19 < 0)
											{
												num20 = num20 * 80 / 100;
												num19++;
											}
											int rare_ = parts.GetData().rare_;
											if (rare_ == 1)
											{
												num20 = num20 * 80 / 100;
											}
											if (rare_ >= 2)
											{
												num20 = num20 * 40 / 100;
											}
											list.Add(parts);
											list2.Add(num20);
										}
									}
								}
								if (list2.Count > 0)
								{
									int num21 = Util.RandomChoice(list2.ToArray());
									if (num21 != -1)
									{
										PartsData data_ = list[num21].GetData();
										Parts parts2 = new Parts(data_);
										parts2.SetAttribute(list[num21].attribute_);
										parts2.SetQuality(list[num21].quality_);
										DataPack item3 = new DataPack(parts2);
										group_.AddDropItem(item3);
										to.isDropedRare_ = (data_.rare_ > 0);
										to.isDropedItem_ = true;
									}
								}
							}
							// Airplanes always drop item 10, with a count of 3 + level/10, or 2 +
							// level/20 in the arena. For example, level 35 gives 6.
							int num22 = 3 + to.fighter_.pilot_.level_ / 10;
							if (apdat_.battleArenaTeam_ != null)
							{
								num22 = 2 + to.fighter_.pilot_.level_ / 20;
							}
							DataPack item4 = new DataPack(new Item(apdat_.itemData_[10]));
							item4.SetOption(num22);
							group_.AddDropItem(item4);
						}
					}
					// Units with crash effect 1 show no casket even when they dropped something.
					if (to.isDropedItem_ && to.fighter_.crashEffect_ != 1)
					{
						DropCasket(to, to.isDropedRare_);
					}
				}
				// Each kill moves the front unit of the rear queue into reinforcements and marks
				// it as an important reinforcement.
				if (group_.rear_.Size() > 0)
				{
					FieldUnit fieldUnit2 = (FieldUnit)group_.rear_.FirstElement();
					group_.rear_.RemoveElementAt(0);
					fieldUnit2.importantReinforce_ = true;
					group_.reinforce_.AddElement(fieldUnit2);
				}
			}
		}

		public void DropCasket(FieldUnit unit, bool rare)
		{
			Fighter fighter = GetRenderFighter(unit);
			if (fighter == null)
			{
				fighter = unit.fighter_;
			}
			Viewport effectView = GetEffectView(unit);
			int num = (int)fighter.x_;
			int num2 = (int)fighter.y_;
			int num3 = (int)fighter.h_ + 10;
			int num4 = fighter.GetFrontDepth();
			// Outside state 5, the casket appears at the effect position rather than at the
			// fighter's raw coordinates.
			if (state_ != 5)
			{
				int[] effectPosition = GetEffectPosition(unit);
				num = effectPosition[0];
				num2 = effectPosition[1];
				num3 = effectPosition[2];
				num4 = effectPosition[3];
			}
			int num5 = 0;
			float num6 = effectView.cameraSpeed_[0];
			float changeSpeedY_ = 16f;
			// The casket is thrown along the view direction at the camera speed ±8 and tilted ±45.
			// In state 6 it gets no drift and no tilt.
			if (effectView.dir_ == 1)
			{
				num6 += 8f;
				num5 = 45;
			}
			else
			{
				num6 -= 8f;
				num5 = -45;
			}
			if (state_ == 6)
			{
				num5 = 0;
				num6 = 0f;
			}
			int anchor = (state_ != 5) ? 4 : 0;
			int type = 0;
			if (state_ != 5 && unit.group_.area_ == 2)
			{
				type = 1;
			}
			apdat_.AddEffectCasket(effectView, (Fighter)null, num, num2, num3, num4 + 200, num6, 0f, changeSpeedY_, type, rare);
			apdat_.AddEffectObject(effectView, fighter, 85, (float)num, (float)num2, (float)num3, num4 + 400, anchor, new float[]
			{
				(float)num5
			});
		}

        public void ClearScript()
        {
            script_ = new Vector();
            // An insert cursor that was in use is reset to the start of the new list rather than
            // turned off.
            if (insertScriptIndex_ != -1)
            {
                insertScriptIndex_ = 0;
            }
        }

		public void AddScriptWait(int wait)
		{
			AddScript(new int[]
			{
				0,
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
				1,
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
				2,
				0
			}, null);
		}

        public void AddScriptMessageWait()
        {
            AddScript(new int[]
			{
				3,
				0,
                -1
			}, null);
        }

        public void AddScriptMessageWait(int wait)
        {
            AddScript(new int[]
			{
				3,
				0,
				wait
			}, null);
        }

		public void AddScriptMessagePush()
		{
			AddScript(new int[]
			{
				4,
				0
			}, null);
		}

		public void AddScriptFighterState(Fighter fighter, int state)
		{
			AddScript(new int[]
			{
				8,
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
				5,
				0,
				se
			}, null);
		}

		public void AddScriptNotice(string text, bool warn)
		{
			AddScript(new int[]
			{
				6,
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
				7,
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
				11,
				0,
				type
			}, null);
		}

		public void AddScriptTurnEnd()
		{
			AddScript(new int[]
			{
				12,
				0
			}, null);
		}

		public void AddScriptTurnObjectWait()
		{
			AddScript(new int[]
			{
				13,
				0
			}, null);
		}

		public void AddScriptFocus()
		{
			AddScriptFocus(false);
		}

		public void AddScriptFocus(bool skip)
		{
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
				15,
				0,
				state
			}, null);
		}

		public void AddScriptTurnObjectShow(bool show)
		{
			AddScript(new int[]
			{
				16,
				0,
				show ? 1 : 0
			}, null);
		}

		public void AddScriptTurnObjectPause(bool pause)
		{
			AddScript(new int[]
			{
				17,
				0,
				pause ? 1 : 0
			}, null);
		}

		public void AddScriptCardUse()
		{
			AddScript(new int[]
			{
				18,
				0
			}, null);
		}

		public void AddScriptSkill(FieldUnit from, SkillData skill, Parts parts, FieldUnit target, bool enchant, bool sing, int skillLevel, int useAuraLevel, ItemData item = null)
		{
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
			AddScript(new int[]
			{
				19,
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
				20,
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
				20,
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
			AddScript(new int[]
			{
				21,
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
				22,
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
				23,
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
				24,
				0,
				result
			}, null);
		}

		public void AddScriptBattleMode(FieldUnit unit, BattleTarget target, Card card)
		{
			bool flag = false;
			for (int i = 0; i < target.units_.Size(); i++)
			{
				FieldUnit other = (FieldUnit)target.units_.ElementAt(i);
				if (other != unit)
				{
					flag = true;
				}
			}
			bool flag2 = true;
			if (target.IsSkill())
			{
				flag2 = false;
			}
			else if (unit.GetGroupType() == 1 && unit.group_.chip_ != null && unit.fighter_.creature_ != null)
			{
				if (unit.IsLeader())
				{
					flag2 = false;
				}
				if (target.units_.Size() > 1)
				{
					flag2 = false;
				}
			}
			if (flag2)
			{
				flag = false;
			}
			AddScript(new int[]
			{
				25,
				0,
				(!flag) ? 0 : 1,
				(!flag2) ? 0 : 1,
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
				26,
				0
			}, null);
		}

		public void AddScriptCrashWait()
		{
			AddScript(new int[]
			{
				27,
				0
			}, null);
		}

		public void AddScriptUseAura(FieldUnit unit)
		{
			AddScript(new int[]
			{
				28,
				0
			}, new object[]
			{
				unit
			});
		}

		/// <summary>
		/// The gauge amount is stored as hundredths in an int, so any finer fraction is cut off.
		/// </summary>
		public void AddScriptAddAuraGauge(FieldUnit unit, float v)
		{
			AddScript(new int[]
			{
				29,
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
				30,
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
				31,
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
				32,
				0
			}, null);
        }

		public void AddScriptStatusBox(FieldUnit unit, int type)
		{
			AddScript(new int[]
			{
				33,
				0,
				type
			}, new object[]
			{
				unit
			});
		}

		/// <summary>
		/// Adds a parallel command whose argument is the returned group. Later AddScript calls go
		/// into the last lane of the group until EndParallelScript. PushParallelScript must be
		/// called first to create a lane.
		/// </summary>
		public Vector BeginParallelScript()
		{
			Vector vector = new Vector();
			AddScript(new int[]
			{
				34,
				0
			}, new object[]
			{
				vector
			});
			this.parallelScriptGroup_ = vector;
			return vector;
		}

		public void EndParallelScript()
		{
			this.parallelScriptGroup_ = null;
		}

		public void PushParallelScript()
		{
			this.parallelScriptGroup_.AddElement(new Vector());
		}

		/// <summary>
		/// Each entry is {int[] header, object[] args}, where header[0] is the command id. Routing
		/// order: a running parallel lane for message waits, then an open parallel group, then
		/// appending at the end, or inserting at the cursor.
		/// </summary>
		public void AddScript(int[] script, object[] arg)
		{
			object[] data = new object[]
			{
				script,
				arg
			};
			// While a parallel lane is running, a message wait is inserted at that lane's cursor.
			// A second wait is skipped if the entry at the cursor is already a message wait.
			if (this.parallelScriptExecute_ && script[0] == 3)
			{
				Vector vector = (Vector)this.parallelScriptExecuteArgument_[0];
				int intValue = ((JInteger)this.parallelScriptExecuteArgument_[1]).IntValue();
				if (intValue < vector.Size())
				{
					object[] array = (object[])vector.ElementAt(intValue);
					if (((int[])array[0])[0] == script[0])
					{
						return;
					}
				}
				vector.InsertElementAt(data, intValue);
				this.parallelScriptExecuteArgument_[1] = new JInteger(intValue + 1);
			}
			else if (this.parallelScriptGroup_ != null)
			{
				Vector vector2 = (Vector)this.parallelScriptGroup_.LastElement();
				vector2.AddElement(data);
			}
			else if (this.insertScriptIndex_ == -1)
			{
				this.script_.AddElement(data);
			}
			else
			{
				// The cursor is clamped in case the list has shrunk since it was set.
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
			object[] array = (object[])this.script_.FirstElement();
			return (int[])array[0];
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
			// Walks backwards so that removals do not shift indexes that are still to be checked.
			for (int i = this.script_.Size() - 1; i >= 0; i--)
			{
				object[] array = (object[])this.script_.ElementAt(i);
				if (((int[])array[0])[0] == scrId)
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

		private int[][] GetBattleEventScript(int type)
		{
			FieldGroup fieldGroup = this.groups_[1];
			int[][] array = null;
			if (fieldGroup.battleScriptQuest_ != null)
			{
				if (type == 0)
				{
					array = fieldGroup.battleScriptQuest_.data_.bossScript_;
				}
				else
				{
					array = ((this.battleResult_ == 0) ? fieldGroup.battleScriptQuest_.data_.bossWinScript_ : fieldGroup.battleScriptQuest_.data_.bossLoseScript_);
				}
			}
			else if (fieldGroup.battleScriptEvent_ != null)
			{
				if (type == 0)
				{
					array = fieldGroup.battleScriptEvent_.battleScript_;
				}
				else
				{
					array = ((this.battleResult_ == 0) ? fieldGroup.battleScriptEvent_.winScript_ : fieldGroup.battleScriptEvent_.loseScript_);
				}
			}
			// An empty script array is treated as no script.
			if (array != null && array.Length == 0)
			{
				array = null;
			}
			return array;
		}

		public void UpdateTurnOrder()
		{
			// The arrays hold up to 12 units on the front across all camps; more would overflow
			// them. Escorts take no turns.
			FieldUnit[] array = new FieldUnit[12];
			float[] array2 = new float[12];
			int num = 0;
			for (int i = 0; i < this.groups_.Length; i++)
			{
				for (int j = 0; j < this.groups_[i].units_.Length; j++)
				{
					FieldUnit fieldUnit = this.groups_[i].units_[j];
					if (fieldUnit != null && fieldUnit.IsExistFront() && !fieldUnit.IsEscort())
					{
						array[num] = fieldUnit;
						// Each value is the time until the gauge fills to 10000 at the unit's
						// speed. A speed of 0 gives infinity rather than an error, because the
						// division is done in float.
						int num2 = 10000 - fieldUnit.activeGauge_;
						array2[num] = (float)num2 / (float)fieldUnit.GetActiveGaugeSpeed();
						num++;
					}
				}
			}
			// Bubble sort by time to act, keeping the unit and time arrays in step.
			for (int k = 0; k < num - 1; k++)
			{
				for (int l = num - 1; l > k; l--)
				{
					if (array2[l - 1] > array2[l])
					{
						Util.ArrayChange(array2, l, l - 1);
						Util.ArrayChange((object[])array, l, l - 1);
					}
				}
			}
			float num3 = array2[0];
			// Every unit advances by the time the soonest unit needs, so that unit is at the top
			// of the order. This reads index 0 even when no unit was collected.
			if (num3 > 0f)
			{
				for (int m = 0; m < num; m++)
				{
					array[m].activeGauge_ += AppData.Clamp((int)((float)array[m].GetActiveGaugeSpeed() * num3), 0, 10000);
				}
			}
			for (int n = 0; n < num; n++)
			{
				array[n].turnOrder_ = n;
			}
		}
	}
}
