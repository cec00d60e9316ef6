using System;
using game;

namespace form
{
    public partial class BattleForm : MyFormBase
    {
        /// <summary>
        /// Chooses and starts this computer-controlled unit's action for the turn. Aircraft score
        /// each loaded weapon and usable skill against every reachable target, then pick by
        /// weighted random. Creatures pick a weighted action pattern and then a target. Either kind
        /// may flee instead. Every path ends with the action info of the actor and of all front
        /// enemies reset.
        /// </summary>
        public void ActionAi(game.@field.FieldUnit unit)
        {
            Fighter fighter_ = unit.fighter_;
            // Holds the fighters of the opposing group that are present at the front. The loop
            // below primes them as defenders, and the cleanup at the end resets them. For
            // creatures, their count also decides whether some patterns are damped.
            java.util.Vector vector_ = new java.util.Vector();
            for (int i = 0; i < unit.group_.target_.units_.Length; i++)
            {
                game.@field.FieldUnit fieldUnit = unit.group_.target_.units_[i];
                if (fieldUnit != null && fieldUnit.IsExistFront() && fieldUnit.fighter_ != null)
                {
                    vector_.AddElement(fieldUnit.fighter_);
                }
            }
            // When set, this disables the ammo-hoarding penalty on weapon scores and switches the
            // fuel penalty to a different easing curve. It is set for group type 1, for fights
            // against a boss, and always in arena battles.
            bool flag = false;
            if (unit.group_.type_ == 1)
            {
                flag = true;
            }
            else if (unit.group_.target_.IsBoss())
            {
                flag = true;
            }
            if (apdat_.battleArenaTeam_ != null)
            {
                flag = true;
            }
            // Marks the actor as attacker (last argument 1) and each front enemy as defender (2)
            // before any damage or hit estimate is asked for. Without this, the estimates below
            // could read stale action info from an earlier turn.
            fighter_.SetActionInfo(null, -1, null, null, -1, null, -1, 1);
            for (int j = 0; j < vector_.Size(); j++)
            {
                Fighter fighter = (Fighter)vector_.ElementAt(j);
                fighter.SetActionInfo(null, -1, null, null, -1, null, -1, 2);
            }
            // Set when the unit will flee. For aircraft, fleeing skips all scoring. For creatures,
            // it skips action selection. Either way the escape runs after the branch.
            bool flag2 = false;
            if (fighter_.airplane_ != null)
            {
                Airplane airplane_ = fighter_.airplane_;
                // Only group type 1 outside the arena may flee, and only while status 0 is zero or
                // less. The rolls stack. Below 10% durability there is a 1 in 3 chance. Between
                // 10% and SCR_FUKIDASHI% there is a 1 in 6 chance. Any value under 50% adds a
                // separate 1 in 10 roll.
                if (unit.GetGroupType() == 1 && apdat_.battleArenaTeam_ == null && fighter_.status_[0] <= 0)
                {
                    // Durability as an integer percent of the maximum. For example, 35 of 120
                    // gives 29.
                    int num = airplane_.durability_ * 100 / airplane_.GetDurabilityMax(true);
                    if (num < 10)
                    {
                        if (main.Util.Random(3) == 0)
                        {
                            flag2 = true;
                        }
                    }
                    else if (num < SCR_FUKIDASHI && main.Util.Random(6) == 0)
                    {
                        flag2 = true;
                    }
                    if (num < 50 && main.Util.Random(10) == 0)
                    {
                        flag2 = true;
                    }
                }
                if (!flag2)
                {
                    // vector collects target lists for weapons that still have uses. num2 counts
                    // weapons with a nonzero use maximum that can reach at least one target. When
                    // num2 is positive but vector stays empty, every reachable weapon is empty,
                    // and reload is offered as a candidate.
                    java.util.Vector vector = new java.util.Vector();
                    int num2 = 0;
                    for (int k = 0; k < airplane_.parts_[1].Length; k++)
                    {
                        Parts parts = airplane_.parts_[1][k];
                        if (parts == null)
                        {
                            continue;
                        }
                        game.@field.BattleTarget[] validTargets = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, parts));
                        if (validTargets.Length == 0)
                        {
                            continue;
                        }
                        // A weapon with no uses left is not a candidate, but it still counts
                        // toward num2 so that reloading can be considered.
                        if (parts.useNum_ > 0)
                        {
                            vector.AddElement(validTargets);
                        }
                        if (parts.GetUseMax() > 0)
                        {
                            num2++;
                        }
                    }
                    java.util.Vector vector2 = new java.util.Vector();
                    data.Character pilot_ = fighter_.pilot_;
                    int equipSkillMax = pilot_.GetEquipSkillMax();
                    // Collects, per equipped skill, the target lists it can reach. A skill is
                    // skipped for any of these reasons: its slot is empty (-1), it needs fuel the
                    // unit lacks, it is not a battle skill, it has flag 64, or it has flag 8192
                    // while the pilot has no aura level.
                    for (int l = 0; l < equipSkillMax; l++)
                    {
                        if (pilot_.equipSkill_[l] == -1)
                        {
                            continue;
                        }
                        data.SkillData skillData = apdat_.skillData_[(int)pilot_.equipSkill_[l]];
                        int fuelConsumeSkill = fighter_.GetFuelConsumeSkill(skillData);
                        if (skillData.fuels_[0] > 0 && fighter_.status_[1] < fuelConsumeSkill)
                        {
                            continue;
                        }
                        if (!skillData.IsBattle())
                        {
                            continue;
                        }
                        if (skillData.Check(64))
                        {
                            continue;
                        }
                        if (skillData.Check(8192) && (pilot_ == null || pilot_.auraLevel_ == -1))
                        {
                            continue;
                        }
                        java.util.Vector vector3 = new java.util.Vector();
                        // Skills that pick a weapon are evaluated once per loaded weapon whose
                        // category matches. An empty armsCategories_ list accepts any category.
                        // Each pairing gets its own target list.
                        if (skillData.armsSelect_)
                        {
                            for (int m = 0; m < airplane_.parts_[1].Length; m++)
                            {
                                Parts parts2 = airplane_.parts_[1][m];
                                if (parts2 == null)
                                {
                                    continue;
                                }
                                if (skillData.armsCategories_.Length > 0 && main.Util.Search(skillData.armsCategories_, parts2.GetCategoryId(), 0, -1) == -1)
                                {
                                    continue;
                                }
                                if (parts2.useNum_ <= 0)
                                {
                                    continue;
                                }
                                game.@field.BattleTarget[] validTargets2 = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, skillData, parts2));
                                if (validTargets2.Length > 0)
                                {
                                    vector3.AddElement(validTargets2);
                                }
                            }
                        }
                        else
                        {
                            game.@field.BattleTarget[] validTargets3 = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, skillData, null));
                            if (validTargets3.Length > 0)
                            {
                                vector3.AddElement(validTargets3);
                            }
                        }
                        // A skill with no reachable target in any pairing is dropped entirely, so
                        // every entry of vector2 is non-empty. Line 177 relies on this.
                        if (vector3.Size() > 0)
                        {
                            vector2.AddElement(vector3);
                        }
                    }
                    // Each candidate is {kind, skill, list of {parts, targets}}. Kind 1 is a plain
                    // weapon or a skill, and kind 2 is reload. The scoring and picking code also
                    // accepts kind 0, though only kinds 1 and 2 are added here.
                    java.util.Vector vector4 = new java.util.Vector();
                    for (int n = 0; n < vector.Size(); n++)
                    {
                        game.@field.BattleTarget[] array = (game.@field.BattleTarget[])vector.ElementAt(n);
                        game.@field.BattleTarget battleTarget = array[0];
                        java.util.Vector vector5 = new java.util.Vector();
                        vector5.AddElement(new object[]
                        {
                            array[0].parts_,
                            array
                        });
                        vector4.AddElement(new object[]
                        {
                            new java.lang.JInteger(1),
                            battleTarget.skill_,
                            vector5
                        });
                    }
                    for (int num3 = 0; num3 < vector2.Size(); num3++)
                    {
                        java.util.Vector vector6 = (java.util.Vector)vector2.ElementAt(num3);
                        game.@field.BattleTarget battleTarget2 = ((game.@field.BattleTarget[])vector6.FirstElement())[0];
                        java.util.Vector vector7 = new java.util.Vector();
                        for (int num4 = 0; num4 < vector6.Size(); num4++)
                        {
                            game.@field.BattleTarget[] array = (game.@field.BattleTarget[])vector6.ElementAt(num4);
                            vector7.AddElement(new object[]
                            {
                                array[0].parts_,
                                array
                            });
                        }
                        vector4.AddElement(new object[]
                        {
                            new java.lang.JInteger(1),
                            battleTarget2.skill_,
                            vector7
                        });
                    }
                    // A reload candidate is added only when some weapon could reach a target but
                    // every such weapon is empty.
                    bool flag3 = num2 > 0 && vector.Size() == 0;
                    if (flag3)
                    {
                        vector4.AddElement(new object[]
                        {
                            new java.lang.JInteger(2),
                            null,
                            null
                        });
                    }
                    // Baseline score. A plain average option scores about 1000. Kill shots are
                    // tripled to 3000, and reload is scored at exactly 1000.
                    int num5 = 1000;
                    // Best score per candidate, taken as the maximum over all its target choices.
                    // It feeds the weighted choice of candidate kind.
                    int[] array2 = new int[vector4.Size()];
                    for (int num6 = 0; num6 < array2.Length; num6++)
                    {
                        object[] array3 = (object[])vector4.ElementAt(num6);
                        int num7 = ((java.lang.JInteger)array3[0]).IntValue();
                        data.SkillData skillData2 = (data.SkillData)array3[1];
                        java.util.Vector vector8 = (java.util.Vector)array3[2];
                        if (num7 == 0 || num7 == 1)
                        {
                            for (int num8 = 0; num8 < vector8.Size(); num8++)
                            {
                                // Each target choice is scored per unit it would hit. The per-unit
                                // scores are then folded into one value, which is stored in
                                // opt_[0] for the second stage of picking.
                                foreach (game.@field.BattleTarget battleTarget3 in (game.@field.BattleTarget[])((object[])vector8.ElementAt(num8))[1])
                                {
                                    skillData2 = battleTarget3.skill_;
                                    int[] array4 = new int[battleTarget3.units_.Size()];
                                    for (int num9 = 0; num9 < battleTarget3.units_.Size(); num9++)
                                    {
                                        Fighter fighter2 = ((game.@field.FieldUnit)battleTarget3.units_.ElementAt(num9)).fighter_;
                                        // Recomputes the attack context for this specific pairing
                                        // of weapon, skill and target, so that the power, damage
                                        // and hit queries below see it.
                                        fighter_.SetActionInfo(battleTarget3.parts_, battleTarget3.GetArmsCategory(), battleTarget3.GetCAction(), battleTarget3.skill_, fighter_.GetUseAuraLevel(2), fighter2, -1, 1);
                                        fighter2.SetActionInfo(null, -1, null, null, -1, fighter_, battleTarget3.GetArmsCategory(), 2);
                                        int num10 = num5;
                                        if (battleTarget3.parts_ != null)
                                        {
                                            // A skill with its own attribute overrides the
                                            // weapon's attribute for the damage estimate.
                                            int num11 = battleTarget3.parts_.GetAttribute();
                                            if (skillData2 != null && skillData2.attribute_ != -1)
                                            {
                                                num11 = skillData2.attribute_;
                                            }
                                            int attackPower = fighter_.GetAttackPower(fighter2, battleTarget3.parts_, null, null);
                                            int num12 = fighter2.GetAttackDamage(fighter_, attackPower, num11, fighter_.GetStatus(9), fighter_.airplane_.GetArmsBonus(battleTarget3.parts_), false);
                                            int[] hitPower = fighter_.GetHitPower(fighter2, battleTarget3.parts_, null, null);
                                            int num13 = fighter2.GetHitRatio(fighter_, hitPower[0], hitPower[1], num11, battleTarget3);
                                            float num14 = (float)battleTarget3.parts_.GetData().GetBulletTotal();
                                            // A skill with a shot count (in tenths) multiplies the
                                            // bullet total. If it needs more shots than the weapon
                                            // has uses left, this target unit is skipped, and its
                                            // slot in array4 keeps the value 0.
                                            if (skillData2 != null && skillData2.GetShotNum(fighter_) != -1)
                                            {
                                                int num15 = skillData2.GetShotNum(fighter_) / 10;
                                                if (num15 > battleTarget3.parts_.useNum_)
                                                {
                                                    continue;
                                                }
                                                num14 *= (float)num15;
                                            }
                                            // Scope 4 spreads the shots over every unit in the
                                            // target, so each unit's share is divided by the unit
                                            // count.
                                            if (battleTarget3.GetScope() == 4)
                                            {
                                                num14 /= (float)battleTarget3.units_.Size();
                                            }
                                            // Expected damage is bullets × hit% × damage per hit.
                                            // For example, 4 bullets at 75% hit and 30 damage
                                            // gives 3 × 30 = 90.
                                            num14 = num14 * (float)num13 / 100f;
                                            int num16 = (int)(num14 * (float)num12);
                                            // Remaining toughness is status 0 plus the airplane's
                                            // durability, when the target has an airplane.
                                            int num17 = fighter2.GetStatus(0);
                                            if (fighter2.airplane_ != null)
                                            {
                                                num17 += fighter2.airplane_.durability_;
                                            }
                                            // If the expected damage finishes the target, the
                                            // score is tripled (3000). Otherwise the score is
                                            // built from damage share and hit rate.
                                            if (num16 >= num17)
                                            {
                                                num10 = 300 * num5 / 100;
                                            }
                                            else
                                            {
                                                // Raw score is (damage/toughness × 400 + hit% × 0.4)
                                                // × 0.8, with a floor of 10. For example, 90 damage
                                                // against 300 toughness at 75% hit gives (120 + 30)
                                                // × 0.8 = 120.
                                                num10 = main.AppData.ClampMin((num16 * 400 / num17 + num13 * 40 / 100) * 80 / 100, 10);
                                                // In the arena, a weapon of category SCR_EFFECT that
                                                // deals 5% or less of the target's toughness has its
                                                // score halved.
                                                if (apdat_.battleArenaTeam_ != null && battleTarget3.parts_.GetCategoryId() == SCR_EFFECT && num16 * 100 / num17 <= 5)
                                                {
                                                    num10 /= 2;
                                                }
                                                // Two successive halvings of the excess compress
                                                // high scores. For example, 120 becomes 110, and 200
                                                // becomes 150 and then stays at 150. The result is
                                                // then scaled by 1000/100.
                                                if (num10 > 100)
                                                {
                                                    num10 = 100 + (num10 - 100) / 2;
                                                }
                                                if (num10 > 150)
                                                {
                                                    num10 = 150 + (num10 - 150) / 2;
                                                }
                                                num10 = num10 * num5 / 100;
                                            }
                                            // Outside boss, type-1 and arena fights, weapons with
                                            // few uses left are scaled down by an easing curve
                                            // from SCR_FUKIDASHI% up to 100% at 3 remaining uses.
                                            // This keeps the last rounds in reserve.
                                            if (!flag)
                                            {
                                                num10 = num10 * bririlin.unity.graph.Graph.Easing(SCR_FUKIDASHI, 100, 3, battleTarget3.parts_.useNum_ - 1, 0) / 100;
                                            }
                                        }
                                        else if (battleTarget3.skill_ != null)
                                        {
                                            // Non-weapon skills are scored from the effects
                                            // VerifySkill reports against this unit. Null or empty
                                            // means no effect, which gives a score of 0.
                                            int[][][][] array5 = fighter2.VerifySkill(unit, battleTarget3.skill_, (int)pilot_.skillLevel_[battleTarget3.skill_.id_], false, battleTarget3.item_);
                                            if (array5 == null || array5.Length == 0)
                                            {
                                                num10 = 0;
                                            }
                                            else
                                            {
                                                java.util.Vector vector9 = new java.util.Vector();
                                                for (int num18 = 0; num18 < array5.Length; num18++)
                                                {
                                                    int[][][] array6 = array5[num18];
                                                    // The first value of each effect entry is its
                                                    // command. Entries failing CheckCommand(…, 4) are
                                                    // skipped and add nothing.
                                                    int num19 = array6[0][0][0];
                                                    if (!data.SkillData.CheckCommand(num19, 4))
                                                    {
                                                        continue;
                                                    }
                                                    int num20 = num5;
                                                    int num21 = -1;
                                                    // Command 10 restores status 0, and command 11
                                                    // restores status 1. Both are scored by how much of
                                                    // the missing amount they would fill.
                                                    if (num19 == 10)
                                                    {
                                                        num21 = 0;
                                                    }
                                                    if (num19 == 11)
                                                    {
                                                        num21 = 1;
                                                    }
                                                    if (num21 != -1)
                                                    {
                                                        int status = fighter2.GetStatus(num21);
                                                        int[] statusLimit = fighter2.GetStatusLimit(num21);
                                                        int[] potentValue = data.SkillData.GetPotentValue(fighter_, array6, 1, skillData2, (int)pilot_.skillLevel_[battleTarget3.skill_.id_], fighter_.GetUseAuraLevel(2), battleTarget3.item_);
                                                        // Restore amount is a flat value plus a percent of
                                                        // the maximum. When the actor refuels itself, the
                                                        // skill's own fuel cost is subtracted.
                                                        int num22 = potentValue[0] + statusLimit[1] * potentValue[1] / 100;
                                                        if (num21 == 1 && fighter2 == fighter_ && battleTarget3.skill_.fuels_[0] > 0)
                                                        {
                                                            num22 -= fighter2.GetFuelConsumeSkill(battleTarget3.skill_);
                                                        }
                                                        if (num21 == 0)
                                                        {
                                                            if (status >= statusLimit[1] || num22 <= 0)
                                                            {
                                                                num20 = 0;
                                                            }
                                                            else
                                                            {
                                                                // Fraction of the gap filled, scaled to 1000.
                                                                // Overfilling is penalised: going 300 over the
                                                                // target returns 1000 − 100 = 900. The result is
                                                                // then boosted the lower the current value is
                                                                // relative to the thresholds SCR_STATE,
                                                                // SCR_FUKIDASHI and CMDBOX_HEIGHT percent.
                                                                num20 = num22 * num5 / main.AppData.ClampMin(statusLimit[1] - status, 1);
                                                                if (num20 > num5)
                                                                {
                                                                    num20 = num5 - (num20 - num5) / 3;
                                                                }
                                                                if (status < statusLimit[1] * SCR_STATE / 100)
                                                                {
                                                                    num20 = num5 + num20 * 2;
                                                                }
                                                                else if (status < statusLimit[1] * SCR_FUKIDASHI / 100)
                                                                {
                                                                    num20 = num5 + num20;
                                                                }
                                                                else if (status < statusLimit[1] * CMDBOX_HEIGHT / 100)
                                                                {
                                                                    num20 = num5 / 2 + num20;
                                                                }
                                                                else
                                                                {
                                                                    num20 /= 2;
                                                                }
                                                            }
                                                        }
                                                        else if (num21 == 1)
                                                        {
                                                            if (status >= statusLimit[1] || num22 <= 0)
                                                            {
                                                                num20 = 0;
                                                            }
                                                            else
                                                            {
                                                                num20 = num22 * num5 / main.AppData.ClampMin(statusLimit[1] - status, 1);
                                                                if (num20 > num5)
                                                                {
                                                                    num20 = num5 - (num20 - num5) / 3;
                                                                }
                                                                // For fuel, the urgency threshold is the larger of
                                                                // one turn's consumption + 1 and the costliest skill
                                                                // the target has equipped. Below that threshold the
                                                                // score is boosted. Above it, the score eases down
                                                                // to 0 as fuel exceeds the threshold by half the
                                                                // threshold.
                                                                int num23 = (int)(fighter2.GetFuelConsumeActionTurn() + 1f);
                                                                if (fighter2.pilot_ != null)
                                                                {
                                                                    int num24 = fighter2.pilot_.GetEquipSkillMax();
                                                                    for (int num25 = 0; num25 < num24; num25++)
                                                                    {
                                                                        if (fighter2.pilot_.equipSkill_[num25] != -1)
                                                                        {
                                                                            int fuelConsumeSkill2 = fighter2.GetFuelConsumeSkill(apdat_.skillData_[(int)fighter2.pilot_.equipSkill_[num25]]);
                                                                            if (fuelConsumeSkill2 > num23)
                                                                            {
                                                                                num23 = fuelConsumeSkill2;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                if (status < num23)
                                                                {
                                                                    num20 = num5 + num20 * 2;
                                                                }
                                                                else
                                                                {
                                                                    num20 = bririlin.unity.graph.Graph.Easing(num5, 0, num23 / 2, status - num23, 0);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (num19 == SCR_TURNOBJ_PAUSE)
                                                    {
                                                        // For enchant effects, enchant holds {skill id,
                                                        // value, ratio}. Targets that cannot take the
                                                        // enchant are skipped. The score is the success
                                                        // ratio scaled to 1000.
                                                        int[] enchant = battleTarget3.skill_.GetEnchant(fighter_, (int)pilot_.skillLevel_[battleTarget3.skill_.id_], pilot_.auraLevel_, battleTarget3.item_);
                                                        int num26 = enchant[0];
                                                        data.SkillData skillData3 = apdat_.skillData_[num26];
                                                        int num27 = enchant[1];
                                                        int num28 = enchant[2];
                                                        if (!fighter2.CheckEnchantPossible(num26, null))
                                                        {
                                                            continue;
                                                        }
                                                        num28 = fighter2.GetEnchantRatio(num26, num27, num28, unit.fighter_);
                                                        num20 = num28 * num5 / 100;
                                                        // On an ally, an enchant the target already has is
                                                        // skipped, so buffs are not stacked. On an enemy,
                                                        // the score is scaled by half the enemy's max status
                                                        // 0 relative to the actor's, clamped between
                                                        // SCR_BATTLE_MODE% and 120%. It is divided by 10 if
                                                        // the enemy already has an enchant from the same
                                                        // group.
                                                        if (unit.group_ == fighter2.unit_.group_)
                                                        {
                                                            if (fighter2.CheckEnchant(num26))
                                                            {
                                                                continue;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            int num29 = fighter_.GetStatusLimit(0)[1];
                                                            int num30 = fighter2.GetStatusLimit(0)[1];
                                                            num20 = num20 * main.AppData.Clamp(num30 / 2 * 100 / num29, SCR_BATTLE_MODE, 120) / 100;
                                                            if (skillData3.groupId_ != -1 && fighter2.CheckEnchantGroup(skillData3.groupId_))
                                                            {
                                                                num20 /= 10;
                                                            }
                                                        }
                                                    }
                                                    else if (num19 == SCR_USE_CARD)
                                                    {
                                                        // The removal effect only scores when the target
                                                        // actually carries the enchant. On an ally it is
                                                        // worth double the baseline.
                                                        int[] potentValue2 = data.SkillData.GetPotentValue(fighter_, array6, 1, skillData2, (int)pilot_.skillLevel_[battleTarget3.skill_.id_], fighter_.GetUseAuraLevel(2), battleTarget3.item_);
                                                        data.SkillData skillData4 = apdat_.skillData_[potentValue2[0]];
                                                        if (!fighter2.CheckEnchant(skillData4.id_))
                                                        {
                                                            continue;
                                                        }
                                                        if (unit.group_ == fighter2.unit_.group_)
                                                        {
                                                            num20 = 200 * num5 / 100;
                                                        }
                                                        else
                                                        {
                                                            int num31 = fighter_.GetStatusLimit(0)[1];
                                                            int num32 = fighter2.GetStatusLimit(0)[1];
                                                            // The enemy branch scales num20, which at this point
                                                            // still holds the baseline.
                                                            num20 = num20 * main.AppData.Clamp(num32 / 2 * 100 / num31, SCR_BATTLE_MODE, 120) / 100;
                                                        }
                                                    }
                                                    else if (num19 == 55 || num19 == 71)
                                                    {
                                                        // Commands 55 and 71 score by how depleted the
                                                        // target's usable weapons are. Command 71 counts
                                                        // only category SCR_EFFECT. Each weapon eases from
                                                        // 300 when empty toward 0 when full, and the result
                                                        // is averaged over the counted weapons.
                                                        if (fighter2.airplane_ == null)
                                                        {
                                                            num20 = 0;
                                                        }
                                                        else
                                                        {
                                                            int num33 = 0;
                                                            int num34 = 0;
                                                            game.@field.FieldGroup target_ = fighter2.unit_.group_.target_;
                                                            for (int num35 = 0; num35 < fighter2.airplane_.parts_[1].Length; num35++)
                                                            {
                                                                Parts parts3 = fighter2.airplane_.parts_[1][num35];
                                                                if (parts3 == null)
                                                                {
                                                                    continue;
                                                                }
                                                                data.PartsData data2 = parts3.GetData();
                                                                if (num19 == 71 && data2.category_ != SCR_EFFECT)
                                                                {
                                                                    continue;
                                                                }
                                                                if (target_.area_ == 2 && !data2.IsAttackToAir())
                                                                {
                                                                    continue;
                                                                }
                                                                if (target_.area_ != 2 && !data2.IsAttackToGround())
                                                                {
                                                                    continue;
                                                                }
                                                                int useMax = parts3.GetUseMax();
                                                                if (useMax <= 0)
                                                                {
                                                                    continue;
                                                                }
                                                                num34++;
                                                                if (useMax <= parts3.useNum_)
                                                                {
                                                                    continue;
                                                                }
                                                                num33 += bririlin.unity.graph.Graph.Easing(300, 0, useMax, parts3.useNum_, 80);
                                                            }
                                                            if (num34 <= 0)
                                                            {
                                                                num20 = 0;
                                                            }
                                                            else
                                                            {
                                                                num20 = num33 / num34;
                                                            }
                                                        }
                                                    }
                                                    vector9.AddElement(new java.lang.JInteger(num20));
                                                }
                                                // Effects are sorted from best to worst. The best
                                                // counts in full, and each further effect adds
                                                // (score − 500) / 3, so weak extras lower the total.
                                                if (vector9.Size() != 0)
                                                {
                                                    for (int num37 = 0; num37 < vector9.Size() - 1; num37++)
                                                    {
                                                        for (int num38 = vector9.Size() - 1; num38 > num37; num38--)
                                                        {
                                                            if (((java.lang.JInteger)vector9.ElementAt(num38 - 1)).IntValue() < ((java.lang.JInteger)vector9.ElementAt(num38)).IntValue())
                                                            {
                                                                main.Util.ArrayChange(vector9, num38 - 1, num38);
                                                            }
                                                        }
                                                    }
                                                }
                                                // An empty effect list gives a score of 0.
                                                num10 = 0;
                                                for (int num39 = 0; num39 < vector9.Size(); num39++)
                                                {
                                                    int num40 = ((java.lang.JInteger)vector9.ElementAt(num39)).IntValue();
                                                    if (num39 == 0)
                                                    {
                                                        num10 += num40;
                                                    }
                                                    else
                                                    {
                                                        num10 += (num40 - num5 / 2) / 3;
                                                    }
                                                }
                                            }
                                        }
                                        // Skills that cost fuel, without flag 32, are scaled by
                                        // the fuel left after use as a percent of the maximum. The
                                        // curve reaches 100% at SCR_EFFECT% in the flag case and
                                        // at 80% otherwise.
                                        if (skillData2 != null && skillData2.fuels_[0] > 0 && !skillData2.Check(32))
                                        {
                                            int num41 = fighter_.status_[1] - fighter_.GetFuelConsumeSkill(skillData2);
                                            int num42 = fighter_.GetStatusLimit(1)[1];
                                            if (flag)
                                            {
                                                num10 = num10 * bririlin.unity.graph.Graph.Easing(0, 100, SCR_EFFECT, num41 * 100 / num42, 0) / 100;
                                            }
                                            else
                                            {
                                                num10 = num10 * bririlin.unity.graph.Graph.Easing(0, 100, 80, num41 * 100 / num42, 0) / 100;
                                            }
                                        }
                                        // Enemy targets are weighted by the target's ratio toward
                                        // this actor, and keep at least 1 while they scored
                                        // positive.
                                        if (fighter2.unit_.GetGroupType() != unit.GetGroupType() && num10 > 0)
                                        {
                                            num10 = main.AppData.ClampMin(num10 * fighter2.GetTargetRatio(unit.fighter_), 1);
                                        }
                                        array4[num9] = main.AppData.ClampMin(num10, 0);
                                    }
                                    // Per-unit scores sorted from best to worst, folded the same
                                    // way as effects. For example, 3000 and 800 give 3000 + (800 −
                                    // 500) / 3 = 3100.
                                    for (int num43 = 0; num43 < array4.Length - 1; num43++)
                                    {
                                        for (int num44 = array4.Length - 1; num44 > num43; num44--)
                                        {
                                            if (array4[num44 - 1] < array4[num44])
                                            {
                                                main.Util.ArrayChange(array4, num44 - 1, num44);
                                            }
                                        }
                                    }
                                    int num45 = 0;
                                    for (int num46 = 0; num46 < array4.Length; num46++)
                                    {
                                        if (num46 == 0)
                                        {
                                            num45 += array4[num46];
                                        }
                                        else
                                        {
                                            num45 += (array4[num46] - num5 / 2) / 3;
                                        }
                                    }
                                    battleTarget3.opt_ = new int[]
                                    {
                                        num45
                                    };
                                    if (array2[num6] < battleTarget3.opt_[0])
                                    {
                                        array2[num6] = battleTarget3.opt_[0];
                                    }
                                }
                            }
                        }
                        else if (num7 == 2)
                        {
                            array2[num6] = num5;
                        }
                    }
                    // Two-stage pick. First a candidate is drawn weighted by its best score. If
                    // that candidate has a weapon, the weapon pool is redrawn among all weapon
                    // targets across candidates.
                    game.@field.BattleTarget battleTarget4 = null;
                    bool flag4 = true;
                    int num47 = main.Util.RandomChoice(array2);
                    if (num47 != -1)
                    {
                        object[] array7 = (object[])vector4.ElementAt(num47);
                        int num48 = ((java.lang.JInteger)array7[0]).IntValue();
                        java.util.Vector vector10 = (java.util.Vector)array7[2];
                        game.@field.BattleTarget battleTarget5 = null;
                        if (num48 == 0 || num48 == 1)
                        {
                            battleTarget5 = ((game.@field.BattleTarget[])((object[])vector10.FirstElement())[1])[0];
                        }
                        // Scores below 75% of the best weapon target are cut to a fifth. One
                        // reference is drawn from that, and only targets within 75–125% of it
                        // remain. Among those, the weights favour weapons with many uses and
                        // bullets and skills with a low fuel cost.
                        if (battleTarget5 != null && battleTarget5.parts_ != null)
                        {
                            java.util.Vector vector11 = new java.util.Vector();
                            for (int num49 = 0; num49 < array2.Length; num49++)
                            {
                                array7 = (object[])vector4.ElementAt(num49);
                                num48 = ((java.lang.JInteger)array7[0]).IntValue();
                                if (num48 != 0 && num48 != 1)
                                {
                                    continue;
                                }
                                vector10 = (java.util.Vector)array7[2];
                                if (vector10 == null)
                                {
                                    continue;
                                }
                                for (int num50 = 0; num50 < vector10.Size(); num50++)
                                {
                                    game.@field.BattleTarget[] array8 = (game.@field.BattleTarget[])((object[])vector10.ElementAt(num50))[1];
                                    for (int num51 = 0; num51 < array8.Length; num51++)
                                    {
                                        if (array8[num51].parts_ != null)
                                        {
                                            vector11.AddElement(array8[num51]);
                                        }
                                    }
                                }
                            }
                            // Entries left by the weapon pool as 0 or with no usable score are
                            // excluded, because RandomChoice draws by weight.
                            int[] array9 = new int[vector11.Size()];
                            int num52 = 0;
                            for (int num53 = 0; num53 < vector11.Size(); num53++)
                            {
                                battleTarget5 = (game.@field.BattleTarget)vector11.ElementAt(num53);
                                if (battleTarget5.parts_ == null)
                                {
                                    continue;
                                }
                                array9[num53] = main.AppData.ClampMin(battleTarget5.opt_[0], 0);
                                if (num52 < array9[num53])
                                {
                                    num52 = array9[num53];
                                }
                            }
                            if (num52 != 0)
                            {
                                for (int num55 = 0; num55 < array9.Length; num55++)
                                {
                                    if (array9[num55] < num52 * 75 / 100)
                                    {
                                        array9[num55] /= 5;
                                    }
                                }
                                int randomChoice = main.Util.RandomChoice(array9);
                                int num56 = array9[randomChoice];
                                for (int num57 = 0; num57 < array9.Length; num57++)
                                {
                                    if (array9[num57] < num56 * 75 / 100 || num56 * 125 / 100 < array9[num57])
                                    {
                                        array9[num57] = 0;
                                    }
                                    else
                                    {
                                        battleTarget5 = (game.@field.BattleTarget)vector11.ElementAt(num57);
                                        int num58 = 100;
                                        num58 = num58 * bririlin.unity.graph.Graph.Easing(SCR_FUKIDASHI, 100, 9, battleTarget5.parts_.useNum_, 0) / 100;
                                        num58 = num58 * bririlin.unity.graph.Graph.Easing(SCR_FUKIDASHI, 100, 8, battleTarget5.parts_.GetBulletTotal(), 0) / 100;
                                        if (battleTarget5.skill_ != null && battleTarget5.skill_.fuels_[0] > 0)
                                        {
                                            int num59 = fighter_.GetStatusLimit(1)[1];
                                            num58 = num58 * bririlin.unity.graph.Graph.Easing(100, SCR_FUKIDASHI, num59, fighter_.GetFuelConsumeSkill(battleTarget5.skill_), 80) / 100;
                                        }
                                        array9[num57] = main.AppData.ClampMin(num58, 0);
                                    }
                                }
                                randomChoice = main.Util.RandomChoice(array9);
                                battleTarget4 = (game.@field.BattleTarget)vector11.ElementAt(randomChoice);
                            }
                        }
                    }
                    if (num47 != -1)
                    {
                        object[] array10 = (object[])vector4.ElementAt(num47);
                        int num60 = ((java.lang.JInteger)array10[0]).IntValue();
                        data.SkillData skillData6 = (data.SkillData)array10[1];
                        java.util.Vector vector12 = (java.util.Vector)array10[2];
                        if (num60 == 0 || num60 == 1)
                        {
                            // If no weapon-pool pick was made, the target is drawn within the
                            // chosen candidate, weighted by opt_[0] > 0. Reload candidates have no
                            // targets and fall through to idle.
                            if (battleTarget4 == null)
                            {
                                java.util.Vector vector13 = new java.util.Vector();
                                int num61 = 0;
                                for (int num62 = 0; num62 < vector12.Size(); num62++)
                                {
                                    foreach (game.@field.BattleTarget battleTarget6 in (game.@field.BattleTarget[])((object[])vector12.ElementAt(num62))[1])
                                    {
                                        if (battleTarget6.opt_ != null && battleTarget6.opt_[0] > 0)
                                        {
                                            num61 += battleTarget6.opt_[0];
                                            vector13.AddElement(battleTarget6);
                                        }
                                    }
                                }
                                if (num61 > 0)
                                {
                                    int num63 = main.Util.Random(num61);
                                    num61 = 0;
                                    for (int num64 = 0; num64 < vector13.Size(); num64++)
                                    {
                                        game.@field.BattleTarget battleTarget7 = (game.@field.BattleTarget)vector13.ElementAt(num64);
                                        if (battleTarget7.opt_ != null)
                                        {
                                            num61 += battleTarget7.opt_[0];
                                        }
                                        if (num63 < num61)
                                        {
                                            battleTarget4 = battleTarget7;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (battleTarget4 != null)
                            {
                                // A paralysed unit loses the action here. It loses it before any
                                // use, fuel or skill count is spent.
                                if (unit.fighter_.ExecuteCheckParalysis())
                                {
                                    UnitActionParalysis();
                                }
                                else
                                {
                                    if (battleTarget4.parts_ != null)
                                    {
                                        battleTarget4.parts_.useNum_--;
                                    }
                                    skillData6 = battleTarget4.skill_;
                                    if (skillData6 != null)
                                    {
                                        if (skillData6.fuels_[0] > 0)
                                        {
                                            unit.fighter_.SubStatus(1, unit.fighter_.GetFuelConsumeSkill(skillData6));
                                        }
                                        if (skillData6 != null && unit.skillUseNum_[skillData6.id_] > 0)
                                        {
                                            unit.skillUseNum_[skillData6.id_]--;
                                        }
                                        if (!skillData6.CheckTransitionBattle())
                                        {
                                            ExecuteSkill(unit, skillData6, null, battleTarget4, pilot_.skillLevel_[skillData6.id_], battleTarget4.item_);
                                            ChangeState(4);
                                        }
                                        else
                                        {
                                            AddScriptBattleMode(unit, battleTarget4, null);
                                        }
                                    }
                                    else
                                    {
                                        AddScriptBattleMode(unit, battleTarget4, null);
                                    }
                                }
                                flag4 = false;
                            }
                        }
                    }
                    // Reached by idle or reload. Every weapon gets an auto-reload tick and regains
                    // one use after more than 5 / useMax ticks. Because of integer division, a use
                    // maximum above 5 reloads after 1 tick.
                    if (flag4)
                    {
                        // The readying message is shown only when no weapon that can hit the
                        // target's area has a use left.
                        bool flag5 = true;
                        for (int num65 = 0; num65 < airplane_.parts_[1].Length; num65++)
                        {
                            Parts parts4 = airplane_.parts_[1][num65];
                            if (parts4 != null && parts4.GetUseMax() > 0)
                            {
                                game.@field.FieldGroup target_2 = unit.group_.target_;
                                data.PartsData data3 = parts4.GetData();
                                if (target_2.area_ != 2 || data3.IsAttackToAir())
                                {
                                    if (target_2.area_ == 2 || data3.IsAttackToGround())
                                    {
                                        if (parts4.useNum_ > 0)
                                        {
                                            flag5 = false;
                                        }
                                    }
                                }
                            }
                        }
                        for (int num66 = 0; num66 < airplane_.parts_[1].Length; num66++)
                        {
                            Parts parts5 = airplane_.parts_[1][num66];
                            if (parts5 != null && parts5.GetUseMax() > 0)
                            {
                                parts5.autoReload_++;
                                if (parts5.autoReload_ > 5 / parts5.GetUseMax())
                                {
                                    parts5.autoReload_ = 0;
                                    parts5.useNum_ = main.AppData.ClampMax(parts5.useNum_ + 1, parts5.GetUseMax());
                                }
                            }
                        }
                        if (flag5)
                        {
                            UnitActionIdle(MyFormBase.LT("<0>は兵器を準備中"));
                        }
                        else
                        {
                            UnitActionIdle();
                        }
                    }
                }
            }
            else
            {
                data.CreatureData creatureData_ = fighter_.creature_;
                int[] array11 = new int[creatureData_.actionData_.Length];
                int num67 = 0;
                int num68 = -1;
                // Pattern 1 flees more often as turns pass, and pattern 2 triggers the scripted
                // sequence at line 829 more often as turns pass. Both follow easing curves over
                // turn counts.
                if (creatureData_.actionPattern_ == 1)
                {
                    int num69 = bririlin.unity.graph.Graph.Easing(0, 100, 4, unit.turnCount_ - 1, -50);
                    if (main.Util.Random(100) < num69)
                    {
                        flag2 = true;
                    }
                }
                bool flag6 = false;
                if (creatureData_.actionPattern_ == 2)
                {
                    int num70 = bririlin.unity.graph.Graph.Easing(0, 100, 3, unit.turnCount_, -40);
                    if (main.Util.Random(100) < num70)
                    {
                        flag6 = true;
                    }
                }
                if (flag6)
                {
                    cmdBox_.SetMode(4);
                    AddScriptOpenSeed(activeUnit_);
                    AddScriptMessageWait(SCR_EFFECT);
                    AddScriptState(2);
                }
                else if (!flag2)
                {
                    // Each action's ratio is kept only when at least one valid target would be
                    // affected. A positive ratio is never rounded down below 1.
                    for (int num71 = 0; num71 < creatureData_.actionData_.Length; num71++)
                    {
                        int[] array12 = creatureData_.actionData_[num71];
                        int creatureActionRatio = fighter_.GetCreatureActionRatio(num71);
                        if (creatureActionRatio <= 0)
                        {
                            continue;
                        }
                        if (num67 < creatureActionRatio)
                        {
                            num67 = creatureActionRatio;
                            num68 = num71;
                        }
                        data.SkillData skillData7 = null;
                        if (array12[1] != -1)
                        {
                            skillData7 = apdat_.skillData_[array12[1]];
                        }
                        game.@field.BattleTarget[] validTargets4;
                        if (skillData7 != null)
                        {
                            validTargets4 = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, skillData7, null));
                        }
                        else
                        {
                            validTargets4 = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, null, null, num71, null));
                        }
                        int num72 = 0;
                        for (int num73 = 0; num73 < validTargets4.Length; num73++)
                        {
                            for (int num74 = 0; num74 < validTargets4[num73].units_.Size(); num74++)
                            {
                                game.@field.FieldUnit fieldUnit2 = (game.@field.FieldUnit)validTargets4[num73].units_.ElementAt(num74);
                                int num75 = 100;
                                if (skillData7 != null)
                                {
                                    int[][][][] array13 = fieldUnit2.fighter_.VerifySkill(unit, skillData7, 1, false, null);
                                    if (array13 == null)
                                    {
                                        num75 = 0;
                                    }
                                }
                                if (num72 < num75)
                                {
                                    num72 = num75;
                                }
                            }
                        }
                        int num76 = 0;
                        if (num72 > 0 && creatureActionRatio > 0)
                        {
                            num76 = 1;
                        }
                        creatureActionRatio = main.AppData.ClampMin(creatureActionRatio * num72 / 100, num76);
                        array11[num71] = creatureActionRatio;
                    }
                    // A ratio of 1000 or more marks a forced action, and all other actions are
                    // zeroed.
                    if (num67 >= 1000)
                    {
                        for (int num77 = 0; num77 < array11.Length; num77++)
                        {
                            if (num77 != num68)
                            {
                                array11[num77] = 0;
                            }
                        }
                    }
                    bool flag7 = false;
                    for (int num78 = 0; num78 < creatureData_.actionData_.Length; num78++)
                    {
                        int[] array14 = creatureData_.actionData_[num78];
                        if (array11[num78] > 0 && array14[1] == -1)
                        {
                            if (array14[0] != -1 && array14[6] == 2 && array14[7] == 0)
                            {
                                flag7 = true;
                                break;
                            }
                        }
                    }
                    // If some usable plain action has fields 6 = 2 and 7 = 0, the matching actions
                    // with field 7 nonzero drop to a fifth while at most one enemy is at the
                    // front.
                    if (flag7)
                    {
                        for (int num79 = 0; num79 < creatureData_.actionData_.Length; num79++)
                        {
                            int[] array15 = creatureData_.actionData_[num79];
                            if (array11[num79] > 0 && array15[1] == -1)
                            {
                                if (array15[0] != -1 && array15[6] == 2 && array15[7] != 0 && vector_.Size() <= 1)
                                {
                                    array11[num79] = array11[num79] / 5;
                                }
                            }
                        }
                    }
                    int randomChoice2 = main.Util.RandomChoice(array11);
                    if (randomChoice2 == -1)
                    {
                        UnitActionIdle();
                    }
                    else
                    {
                        int[] array16 = creatureData_.actionData_[randomChoice2];
                        data.SkillData skillData8 = null;
                        if (array16[1] != -1)
                        {
                            skillData8 = apdat_.skillData_[array16[1]];
                        }
                        game.@field.BattleTarget[] validTargets5;
                        if (skillData8 != null)
                        {
                            validTargets5 = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, skillData8, null));
                        }
                        else
                        {
                            validTargets5 = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, null, null, randomChoice2, null));
                        }
                        int[] array17 = new int[validTargets5.Length];
                        for (int num80 = 0; num80 < validTargets5.Length; num80++)
                        {
                            int num81 = 0;
                            for (int num82 = 0; num82 < validTargets5[num80].units_.Size(); num82++)
                            {
                                game.@field.FieldUnit fieldUnit3 = (game.@field.FieldUnit)validTargets5[num80].units_.ElementAt(num82);
                                // MinValue marks "not yet scored" and becomes 100 if no rule
                                // applied. Restore effects score up to 500 as the target's status
                                // runs low. Plain attacks score 200 or 300 on weak targets.
                                int num83 = int.MinValue;
                                if (skillData8 != null)
                                {
                                    int[][][][] array18 = fieldUnit3.fighter_.VerifySkill(unit, skillData8, fighter_.GetCreatureActionPower(randomChoice2), false, validTargets5[num80].item_);
                                    if (array18 == null)
                                    {
                                        num83 = 0;
                                    }
                                    else
                                    {
                                        if (data.SkillData.GetPotentParam(array18, 10) != null)
                                        {
                                            int num84 = bririlin.unity.graph.Graph.Easing(500, 0, fieldUnit3.fighter_.GetStatusLimit(0)[1], fieldUnit3.fighter_.GetStatus(0), 80);
                                            if (num83 < num84)
                                            {
                                                num83 = num84;
                                            }
                                        }
                                        if (data.SkillData.GetPotentParam(array18, 11) != null)
                                        {
                                            int num85 = bririlin.unity.graph.Graph.Easing(500, 0, fieldUnit3.fighter_.GetStatusLimit(1)[1], fieldUnit3.fighter_.GetStatus(1), 80);
                                            if (num83 < num85)
                                            {
                                                num83 = num85;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    int status = fieldUnit3.fighter_.GetStatus(0);
                                    int num86 = fieldUnit3.fighter_.GetStatusLimit(0)[1];
                                    if (status < num86 * SCR_FUKIDASHI / 100)
                                    {
                                        num83 = 200;
                                    }
                                    if (status < num86 * 10 / 100)
                                    {
                                        num83 = 300;
                                    }
                                }
                                if (num83 == int.MinValue)
                                {
                                    num83 = 100;
                                }
                                if (fieldUnit3.fighter_.unit_.GetGroupType() != unit.GetGroupType() && num83 > 0)
                                {
                                    num83 = main.AppData.ClampMin(num83 * fieldUnit3.fighter_.GetTargetRatio(unit.fighter_), 1);
                                }
                                if (num81 < num83)
                                {
                                    num81 = num83;
                                }
                            }
                            array17[num80] = num81;
                        }
                        int randomChoice3 = main.Util.RandomChoice(array17);
                        if (randomChoice3 == -1)
                        {
                            UnitActionIdle();
                        }
                        else
                        {
                            game.@field.BattleTarget battleTarget8 = validTargets5[randomChoice3];
                            if (battleTarget8.skill_ != null)
                            {
                                skillData8 = battleTarget8.skill_;
                                if (skillData8.fuels_[0] > 0)
                                {
                                    unit.fighter_.SubStatus(1, unit.fighter_.GetFuelConsumeSkill(skillData8));
                                }
                                if (skillData8 != null && unit.skillUseNum_[skillData8.id_] > 0)
                                {
                                    unit.skillUseNum_[skillData8.id_]--;
                                }
                                // Actions with no field 0 run the skill directly, even for skills
                                // that would switch to battle mode.
                                if (!skillData8.CheckTransitionBattle() || array16[0] == -1)
                                {
                                    ExecuteSkill(unit, skillData8, null, battleTarget8, fighter_.GetCreatureActionPower(randomChoice2), battleTarget8.item_);
                                    ChangeState(4);
                                }
                                else
                                {
                                    AddScriptBattleMode(unit, battleTarget8, null);
                                }
                            }
                            else if (array16[0] == -1)
                            {
                                UnitActionIdle(creatureData_.GetActionText(randomChoice2));
                            }
                            else if (unit.fighter_.ExecuteCheckParalysis())
                            {
                                UnitActionParalysis();
                            }
                            else
                            {
                                AddScriptBattleMode(unit, battleTarget8, null);
                            }
                        }
                    }
                }
            }
            // Fleeing is queued after the branch, for both aircraft and creatures.
            if (flag2)
            {
                UnitActionEscape();
                AddScriptState(2);
            }
            // Clears the action info set up for scoring, so that later queries start from a
            // neutral state.
            fighter_.SetActionInfo();
            for (int num87 = 0; num87 < vector_.Size(); num87++)
            {
                Fighter fighter3 = (Fighter)vector_.ElementAt(num87);
                fighter3.SetActionInfo();
            }
        }
    }
}
