/*
 * Chooses and starts one turn's action for a computer-controlled battle unit. If the unit's
 * fighter has an airplane, it may first roll to flee. Otherwise each weapon, each usable equipped
 * skill and, when all reachable weapons are empty, a reload option become candidates. Every target
 * is scored by estimated damage or by the effects a skill would have; a candidate is drawn by
 * score, then a target, and the result either runs at once or is queued as a battle script. A
 * fighter without an airplane acts from its creature's action table, weighted by ratios, valid
 * targets and target health, and may flee or open a scripted sequence depending on turn count.
 * Scoring writes temporary action info onto the actor and its opponents through SetActionInfo, and
 * the method clears it on the actor and the front enemies before returning.
 */
using System;
using game;

namespace form
{
    public partial class BattleForm : MyFormBase
    {
        /// <summary>
        /// The unit must belong to a group with a target group, because the front enemies are read
        /// from unit.group_.target_. Each path ends in one of these: a unit action call (idle,
        /// paralysis or escape), a skill execution followed by ChangeState(4), or queued scripts.
        /// Random draws come from main.Util, so the same battle state can lead to different
        /// actions.
        /// </summary>
        public void ActionAi(game.@field.FieldUnit unit)
        {
            // The actor. Whether its airplane_ is set decides between the weapon and skill scoring
            // branch and the creature action-table branch.
            Fighter fighter = unit.fighter_;
            // Holds the fighters of target-group units for which IsExistFront holds and that have
            // a fighter. They are marked as opponents before scoring, counted by the damping rule
            // in the creature branch, and reset at the end.
            java.util.Vector frontEnemies = new java.util.Vector();
            for (int i = 0; i < unit.group_.target_.units_.Length; i++)
            {
                game.@field.FieldUnit fieldUnit = unit.group_.target_.units_[i];
                if (fieldUnit != null && fieldUnit.IsExistFront() && fieldUnit.fighter_ != null)
                {
                    frontEnemies.AddElement(fieldUnit.fighter_);
                }
            }
            // allOut is set when the unit's group type is 1, the enemy group is a boss group, or
            // an arena team is active. It removes the low-ammunition reduction on weapon scores
            // and switches the fuel curve for skills to its shorter span.
            bool allOut = false;
            if (unit.group_.type_ == 1)
            {
                allOut = true;
            }
            else if (unit.group_.target_.IsBoss())
            {
                allOut = true;
            }
            if (apdat_.battleArenaTeam_ != null)
            {
                allOut = true;
            }
            // Blank action records are written before any damage or skill query: last argument 1
            // for the actor and 2 for each front enemy. The scoring loop replaces them per target
            // unit, and the no-argument overload at the end of the method resets them.
            fighter.SetActionInfo(null, -1, null, null, -1, null, -1, 1);
            for (int j = 0; j < frontEnemies.Size(); j++)
            {
                Fighter enemy = (Fighter)frontEnemies.ElementAt(j);
                enemy.SetActionInfo(null, -1, null, null, -1, null, -1, 2);
            }
            // flee can be set by the durability rolls here or by the creature's turn-based roll.
            // In both branches it skips all action scoring and leads to the escape at the end.
            bool flee = false;
            if (fighter.airplane_ != null)
            {
                Airplane airplane = fighter.airplane_;
                // Only group type 1 outside the arena may flee, and only while status 0 is zero or
                // less. The rolls stack. Below 10% durability there is a 1 in 3 chance. Between
                // 10% and 30% there is a 1 in 6 chance. Any value under 50% adds a
                // separate 1 in 10 roll.
                if (unit.GetGroupType() == 1 && apdat_.battleArenaTeam_ == null && fighter.status_[Fighter.STATUS_HP] <= 0)
                {
                    // Integer percentage of current against maximum durability. For example, 250
                    // of 1000 gives 25: the 1 in 6 branch applies and the separate 1 in 10 roll
                    // also runs, and either roll alone sets flee.
                    int durabilityPercent = airplane.durability_ * 100 / airplane.GetDurabilityMax(true);
                    if (durabilityPercent < 10)
                    {
                        if (main.Util.Random(3) == 0)
                        {
                            flee = true;
                        }
                    }
                    else if (durabilityPercent < 30 && main.Util.Random(6) == 0)
                    {
                        flee = true;
                    }
                    if (durabilityPercent < 50 && main.Util.Random(10) == 0)
                    {
                        flee = true;
                    }
                }
                if (!flee)
                {
                    // weaponTargets collects target lists for weapons that still have uses. reachableWeapons counts
                    // weapons with a nonzero use maximum that can reach at least one target. When
                    // reachableWeapons is positive but weaponTargets stays empty, every reachable weapon is empty,
                    // and reload is offered as a candidate.
                    java.util.Vector weaponTargets = new java.util.Vector();
                    int reachableWeapons = 0;
                    // Only parts_[1] is scanned as the weapon list, here and in every weapon loop
                    // below.
                    for (int k = 0; k < airplane.parts_[1].Length; k++)
                    {
                        Parts parts = airplane.parts_[1][k];
                        if (parts == null)
                        {
                            continue;
                        }
                        // MakeTargetMap builds the possible targets for this weapon and
                        // GetValidTargets filters them. A weapon with no valid target neither
                        // becomes a candidate nor counts toward the reload option.
                        game.@field.BattleTarget[] validTargets = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, parts));
                        if (validTargets.Length == 0)
                        {
                            continue;
                        }
                        // A weapon with no uses left is not a candidate, but it still counts
                        // toward reachableWeapons so that reloading can be considered.
                        if (parts.useNum_ > 0)
                        {
                            weaponTargets.AddElement(validTargets);
                        }
                        if (parts.GetUseMax() > 0)
                        {
                            reachableWeapons++;
                        }
                    }
                    // skillTargets holds one Vector per usable skill. Each Vector contains
                    // BattleTarget arrays: one per paired weapon for an arms-select skill, or a
                    // single array otherwise.
                    java.util.Vector skillTargets = new java.util.Vector();
                    data.Character pilot = fighter.pilot_;
                    // Only the first GetEquipSkillMax slots are read; a slot value of -1 is empty
                    // and skipped.
                    int equipSkillMax = pilot.GetEquipSkillMax();
                    for (int l = 0; l < equipSkillMax; l++)
                    {
                        if (pilot.equipSkill_[l] == -1)
                        {
                            continue;
                        }
                        data.SkillData skillData = apdat_.skillData_[pilot.equipSkill_[l]];
                        int fuelConsumeSkill = fighter.GetFuelConsumeSkill(skillData);
                        // A skill with a fuel cost is dropped when the actor's current status FP
                        // is below the cost GetFuelConsumeSkill reports for it, so the AI never
                        // picks a skill it cannot pay for.
                        if (skillData.fuels_[0] > 0 && fighter.status_[Fighter.STATUS_FP] < fuelConsumeSkill)
                        {
                            continue;
                        }
                        // Non-battle skills, skills flagged FLAG_AI_NG, and aura skills when the
                        // pilot has no aura level (-1) are not offered as candidates.
                        if (!skillData.IsBattle())
                        {
                            continue;
                        }
                        if (skillData.Check(data.SkillData.FLAG_AI_NG))
                        {
                            continue;
                        }
                        if (skillData.Check(data.SkillData.FLAG_AURA) && (pilot == null || pilot.auraLevel_ == -1))
                        {
                            continue;
                        }
                        java.util.Vector targetLists = new java.util.Vector();
                        // An arms-select skill is paired with each weapon separately. An empty
                        // armsCategories_ accepts any weapon; otherwise main.Util.Search must find
                        // the weapon's category, and it returns -1 on a miss. Weapons with no uses
                        // left are skipped, so the skill is only paired with loaded weapons.
                        if (skillData.armsSelect_)
                        {
                            for (int m = 0; m < airplane.parts_[1].Length; m++)
                            {
                                Parts weapon = airplane.parts_[1][m];
                                if (weapon == null)
                                {
                                    continue;
                                }
                                if (skillData.armsCategories_.Length > 0 && main.Util.Search(skillData.armsCategories_, weapon.GetCategoryId(), 0, -1) == -1)
                                {
                                    continue;
                                }
                                if (weapon.useNum_ <= 0)
                                {
                                    continue;
                                }
                                game.@field.BattleTarget[] validTargets = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, skillData, weapon));
                                if (validTargets.Length > 0)
                                {
                                    targetLists.AddElement(validTargets);
                                }
                            }
                        }
                        else
                        {
                            game.@field.BattleTarget[] validTargets = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, skillData, null));
                            if (validTargets.Length > 0)
                            {
                                targetLists.AddElement(validTargets);
                            }
                        }
                        // A skill with no reachable target in any pairing is dropped entirely, so
                        // every entry of skillTargets is non-empty. The candidate loop below relies on this.
                        if (targetLists.Size() > 0)
                        {
                            skillTargets.AddElement(targetLists);
                        }
                    }
                    // Each candidate is an object[] of {kind, skill, choices}. Kind 1 marks a
                    // weapon or skill action and kind 2 the reload option. choices is a Vector of
                    // {parts, BattleTarget[]} pairs. Scoring and both selection passes read these
                    // slots by position, so all three places that add candidates must keep this
                    // layout.
                    java.util.Vector candidates = new java.util.Vector();
                    for (int n = 0; n < weaponTargets.Size(); n++)
                    {
                        game.@field.BattleTarget[] targets = (game.@field.BattleTarget[])weaponTargets.ElementAt(n);
                        // A weapon candidate always has exactly one choice. Its skill slot takes
                        // the first target's skill_, but scoring replaces it with each target's
                        // own skill_.
                        game.@field.BattleTarget firstTarget = targets[0];
                        java.util.Vector choices = new java.util.Vector();
                        choices.AddElement(new object[]
                        {
                            targets[0].parts_,
                            targets
                        });
                        candidates.AddElement(new object[]
                        {
                            new java.lang.JInteger(1),
                            firstTarget.skill_,
                            choices
                        });
                    }
                    // A skill candidate gets one choice per target array. For example, an
                    // arms-select skill usable with three weapons yields three choices under a
                    // single candidate, and they compete only through their best target.
                    for (int skillIndex = 0; skillIndex < skillTargets.Size(); skillIndex++)
                    {
                        java.util.Vector skillLists = (java.util.Vector)skillTargets.ElementAt(skillIndex);
                        game.@field.BattleTarget firstTarget = ((game.@field.BattleTarget[])skillLists.FirstElement())[0];
                        java.util.Vector choices = new java.util.Vector();
                        for (int listIndex = 0; listIndex < skillLists.Size(); listIndex++)
                        {
                            game.@field.BattleTarget[] targets = (game.@field.BattleTarget[])skillLists.ElementAt(listIndex);
                            choices.AddElement(new object[]
                            {
                                targets[0].parts_,
                                targets
                            });
                        }
                        candidates.AddElement(new object[]
                        {
                            new java.lang.JInteger(1),
                            firstTarget.skill_,
                            choices
                        });
                    }
                    // Reload is offered only when some reachable weapon exists but none of them
                    // has uses left. It carries no skill and no choices and receives a flat score
                    // instead of being evaluated.
                    if (reachableWeapons > 0 && weaponTargets.Size() == 0)
                    {
                        candidates.AddElement(new object[]
                        {
                            new java.lang.JInteger(2),
                            null,
                            null
                        });
                    }
                    // baseScore 1000 is the scale for every score: a sure kill scores 3000, a
                    // skill effect without a special rule 1000, and the reload option 1000.
                    // bestScores holds each candidate's best target score and is the weight array
                    // for the candidate draw.
                    int baseScore = 1000;
                    int[] bestScores = new int[candidates.Size()];
                    for (int candidateIndex = 0; candidateIndex < bestScores.Length; candidateIndex++)
                    {
                        object[] candidate = (object[])candidates.ElementAt(candidateIndex);
                        int kind = ((java.lang.JInteger)candidate[0]).IntValue();
                        data.SkillData skill = (data.SkillData)candidate[1];
                        java.util.Vector choices = (java.util.Vector)candidate[2];
                        // Kinds 0 and 1 are scored target by target; kind 2 receives its flat
                        // value in the else branch.
                        if (kind == 0 || kind == 1)
                        {
                            for (int choiceIndex = 0; choiceIndex < choices.Size(); choiceIndex++)
                            {
                                // Every BattleTarget in every choice gets its own score in opt_.
                                // Every unit inside a target, more than one for an area scope,
                                // gets its own entry in unitScores.
                                foreach (game.@field.BattleTarget target in (game.@field.BattleTarget[])((object[])choices.ElementAt(choiceIndex))[1])
                                {
                                    // The rest of this target's scoring uses the target's own
                                    // skill_, which is null for a plain weapon attack.
                                    skill = target.skill_;
                                    // unitScores is indexed like target.units_. A unit skipped by
                                    // the shot check keeps its default of 0.
                                    int[] unitScores = new int[target.units_.Size()];
                                    for (int unitIndex = 0; unitIndex < target.units_.Size(); unitIndex++)
                                    {
                                        Fighter targetFighter = ((game.@field.FieldUnit)target.units_.ElementAt(unitIndex)).fighter_;
                                        // Before GetAttackPower, GetHitPower, GetHitRatio and
                                        // VerifySkill are called, the actor's record is set to
                                        // this weapon, category, action, skill and aura level with
                                        // the current unit as opponent, and the opponent's record
                                        // to the reverse.
                                        fighter.SetActionInfo(target.parts_, target.GetArmsCategory(), target.GetCAction(), target.skill_, fighter.GetUseAuraLevel(2), targetFighter, -1, 1);
                                        targetFighter.SetActionInfo(null, -1, null, null, -1, fighter, target.GetArmsCategory(), 2);
                                        int score = baseScore;
                                        if (target.parts_ != null)
                                        {
                                            // The weapon's own attribute is used unless the skill
                                            // defines one other than -1.
                                            int attribute = target.parts_.GetAttribute();
                                            if (skill != null && skill.attribute_ != -1)
                                            {
                                                attribute = skill.attribute_;
                                            }
                                            int attackPower = fighter.GetAttackPower(targetFighter, target.parts_, null, null);
                                            // damage is multiplied by the expected hit count
                                            // below, so it acts as the damage of one bullet.
                                            // hitPower supplies the two values GetHitRatio turns
                                            // into a percentage.
                                            int damage = targetFighter.GetAttackDamage(fighter, attackPower, attribute, fighter.GetStatus(9), fighter.airplane_.GetArmsBonus(target.parts_), false);
                                            int[] hitPower = fighter.GetHitPower(targetFighter, target.parts_, null, null);
                                            int hitRatio = targetFighter.GetHitRatio(fighter, hitPower[0], hitPower[1], attribute, target);
                                            // bullets starts as the weapon's bullet total and
                                            // becomes the expected number of hits: multiplied by
                                            // the skill's shots, split across all units for scope
                                            // 4, then multiplied by the hit percentage. Example: 8
                                            // bullets, a shot number of 20 (2 shots), scope 4 over
                                            // 2 units and 75% hit give 8 × 2 / 2 × 0.75 = 6.
                                            float bullets = target.parts_.GetData().GetBulletTotal();
                                            // A skill with a shot count (in tenths) multiplies the
                                            // bullet total. If it needs more shots than the weapon
                                            // has uses left, this target unit is skipped, and its
                                            // slot in unitScores keeps the value 0.
                                            if (skill != null && skill.GetShotNum(fighter) != -1)
                                            {
                                                int shots = skill.GetShotNum(fighter) / 10;
                                                if (shots > target.parts_.useNum_)
                                                {
                                                    continue;
                                                }
                                                bullets *= shots;
                                            }
                                            if (target.GetScope() == 4)
                                            {
                                                bullets /= target.units_.Size();
                                            }
                                            bullets = bullets * hitRatio / 100f;
                                            int expectedDamage = (int)(bullets * damage);
                                            // Toughness adds status HP and, when present, airplane
                                            // durability, so a kill prediction must exceed both
                                            // together.
                                            int toughness = targetFighter.GetStatus(Fighter.STATUS_HP);
                                            if (targetFighter.airplane_ != null)
                                            {
                                                toughness += targetFighter.airplane_.durability_;
                                            }
                                            // Example: 6 expected hits of 50 damage make 300.
                                            // Against 200 HP plus 100 durability this counts as a
                                            // kill and scores 300 × 1000 / 100 = 3000.
                                            if (expectedDamage >= toughness)
                                            {
                                                score = 300 * baseScore / 100;
                                            }
                                            else
                                            {
                                                // The score mixes damage share (400 for a whole
                                                // toughness) and hit chance (40 at 100%), keeps 80%
                                                // of the sum and never drops below 10. Example: 250
                                                // damage against 1000 toughness at 80% hit gives
                                                // (100 + 32) × 80 / 100 = 105. The softening step
                                                // below turns that into 102, and scaling by
                                                // baseScore gives 1020.
                                                score = main.AppData.ClampMin((expectedDamage * 400 / toughness + hitRatio * 40 / 100) * 80 / 100, 10);
                                                // In the arena, a weapon of category 20 that
                                                // deals 5% or less of the target's toughness has its
                                                // score halved.
                                                if (apdat_.battleArenaTeam_ != null && target.parts_.GetCategoryId() == 20 && expectedDamage * 100 / toughness <= 5)
                                                {
                                                    score /= 2;
                                                }
                                                // Two softening steps halve the part above 100, then
                                                // the part above 150. Example: 200 becomes 150 and
                                                // stays there; 300 becomes 200, then 175.
                                                if (score > 100)
                                                {
                                                    score = 100 + (score - 100) / 2;
                                                }
                                                if (score > 150)
                                                {
                                                    score = 150 + (score - 150) / 2;
                                                }
                                                score = score * baseScore / 100;
                                            }
                                            // Outside boss, type-1 and arena fights, weapons with
                                            // few uses left are scaled down by an easing curve
                                            // from 30% up to 100% at 3 remaining uses.
                                            // This keeps the last rounds in reserve.
                                            if (!allOut)
                                            {
                                                score = score * bririlin.unity.graph.Graph.Easing(30, 100, 3, target.parts_.useNum_ - 1, 0) / 100;
                                            }
                                        }
                                        else if (target.skill_ != null)
                                        {
                                            // VerifySkill returns the effects the skill would
                                            // apply to this target at the pilot's level for it, as
                                            // nested int arrays. A null or empty result means the
                                            // skill does nothing here, and the target unit scores
                                            // 0.
                                            int[][][][] effects = targetFighter.VerifySkill(unit, target.skill_, pilot.skillLevel_[target.skill_.id_], false, target.item_);
                                            if (effects == null || effects.Length == 0)
                                            {
                                                score = 0;
                                            }
                                            else
                                            {
                                                // Only commands flagged CMDFLAG_ACTION are scored.
                                                // Commands without a rule below keep baseScore.
                                                // Enchant and remove-enchant effects that do not
                                                // apply are skipped without adding a score.
                                                java.util.Vector effectScores = new java.util.Vector();
                                                for (int effectIndex = 0; effectIndex < effects.Length; effectIndex++)
                                                {
                                                    int[][][] effect = effects[effectIndex];
                                                    // The command id is the first int of the effect. The
                                                    // whole effect array is passed on to GetPotentValue
                                                    // as it is.
                                                    int command = effect[0][0][0];
                                                    if (!data.SkillData.CheckCommand(command, data.SkillData.CMDFLAG_ACTION))
                                                    {
                                                        continue;
                                                    }
                                                    int effectScore = baseScore;
                                                    int statusIndex = -1;
                                                    // Only HEAL_AP and HEAL_FP set statusIndex, to 0 and
                                                    // 1. The same value indexes GetStatus and
                                                    // GetStatusLimit.
                                                    if (command == data.SkillData.CMDID_HEAL_AP)
                                                    {
                                                        statusIndex = 0;
                                                    }
                                                    if (command == data.SkillData.CMDID_HEAL_FP)
                                                    {
                                                        statusIndex = 1;
                                                    }
                                                    if (statusIndex != -1)
                                                    {
                                                        int status = targetFighter.GetStatus(statusIndex);
                                                        int[] statusLimit = targetFighter.GetStatusLimit(statusIndex);
                                                        int[] potentValue = data.SkillData.GetPotentValue(fighter, effect, 1, skill, pilot.skillLevel_[target.skill_.id_], fighter.GetUseAuraLevel(2), target.item_);
                                                        // restore is a flat amount plus a percent of the
                                                        // maximum: potent values 100 and 20 with a maximum
                                                        // of 500 give 100 + 100 = 200. When the actor heals
                                                        // its own status FP with a fuel-costing skill, the
                                                        // cost is subtracted first, so a heal that does not
                                                        // exceed its own cost scores 0.
                                                        int restore = potentValue[0] + statusLimit[1] * potentValue[1] / 100;
                                                        if (statusIndex == 1 && targetFighter == fighter && target.skill_.fuels_[0] > 0)
                                                        {
                                                            restore -= targetFighter.GetFuelConsumeSkill(target.skill_);
                                                        }
                                                        if (statusIndex == 0)
                                                        {
                                                            // A target already at or over its limit, or a
                                                            // restore of 0 or less, scores 0 for this effect.
                                                            if (status >= statusLimit[1] || restore <= 0)
                                                            {
                                                                effectScore = 0;
                                                            }
                                                            else
                                                            {
                                                                // Fraction of the gap filled, scaled to 1000.
                                                                // Overfilling is penalised: going 300 over the
                                                                // target returns 1000 − 100 = 900. The result is
                                                                // then boosted the lower the current value is
                                                                // relative to the thresholds 15,
                                                                // 30 and 60 percent.
                                                                effectScore = restore * baseScore / main.AppData.ClampMin(statusLimit[1] - status, 1);
                                                                if (effectScore > baseScore)
                                                                {
                                                                    effectScore = baseScore - (effectScore - baseScore) / 3;
                                                                }
                                                                // Example with maximum 1000, current 400 and restore
                                                                // 300: 300 × 1000 / 600 = 500. Since 400 is under
                                                                // 60% but not under 30%, the result is 1000 / 2 +
                                                                // 500 = 1000. The same heal on a target at 100 would
                                                                // score 300 × 1000 / 900 = 333, then 1000 + 666 =
                                                                // 1666.
                                                                if (status < statusLimit[1] * 15 / 100)
                                                                {
                                                                    effectScore = baseScore + effectScore * 2;
                                                                }
                                                                else if (status < statusLimit[1] * 30 / 100)
                                                                {
                                                                    effectScore = baseScore + effectScore;
                                                                }
                                                                else if (status < statusLimit[1] * 60 / 100)
                                                                {
                                                                    effectScore = baseScore / 2 + effectScore;
                                                                }
                                                                else
                                                                {
                                                                    effectScore /= 2;
                                                                }
                                                            }
                                                        }
                                                        else if (statusIndex == 1)
                                                        {
                                                            if (status >= statusLimit[1] || restore <= 0)
                                                            {
                                                                effectScore = 0;
                                                            }
                                                            else
                                                            {
                                                                effectScore = restore * baseScore / main.AppData.ClampMin(statusLimit[1] - status, 1);
                                                                if (effectScore > baseScore)
                                                                {
                                                                    effectScore = baseScore - (effectScore - baseScore) / 3;
                                                                }
                                                                // fuelNeed is the larger of one turn's action fuel
                                                                // plus 1 (truncated) and the highest fuel cost among
                                                                // the target's equipped skills. Below it, the heal
                                                                // scores 1000 plus twice the fill score. At or above
                                                                // it, the fill score is replaced by an easing from
                                                                // 1000 toward 0 as the surplus over fuelNeed grows
                                                                // across a span of fuelNeed / 2.
                                                                int fuelNeed = (int)(targetFighter.GetFuelConsumeActionTurn() + 1f);
                                                                if (targetFighter.pilot_ != null)
                                                                {
                                                                    int skillSlots = targetFighter.pilot_.GetEquipSkillMax();
                                                                    for (int slot = 0; slot < skillSlots; slot++)
                                                                    {
                                                                        if (targetFighter.pilot_.equipSkill_[slot] != -1)
                                                                        {
                                                                            int skillFuel = targetFighter.GetFuelConsumeSkill(apdat_.skillData_[targetFighter.pilot_.equipSkill_[slot]]);
                                                                            if (skillFuel > fuelNeed)
                                                                            {
                                                                                fuelNeed = skillFuel;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                if (status < fuelNeed)
                                                                {
                                                                    effectScore = baseScore + effectScore * 2;
                                                                }
                                                                else
                                                                {
                                                                    effectScore = bririlin.unity.graph.Graph.Easing(baseScore, 0, fuelNeed / 2, status - fuelNeed, 0);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (command == data.SkillData.CMDID_ENCHANT)
                                                    {
                                                        // GetEnchant returns the enchant skill id, a value
                                                        // and a ratio. CheckEnchantPossible rejects targets
                                                        // that cannot take the enchant, and GetEnchantRatio
                                                        // adjusts the ratio for this target and actor.
                                                        // Example: a final ratio of 60 gives 60 × 1000 / 100
                                                        // = 600.
                                                        int[] enchant = target.skill_.GetEnchant(fighter, pilot.skillLevel_[target.skill_.id_], pilot.auraLevel_, target.item_);
                                                        int enchantSkillId = enchant[0];
                                                        data.SkillData enchantSkill = apdat_.skillData_[enchantSkillId];
                                                        int enchantValue = enchant[1];
                                                        int enchantRatio = enchant[2];
                                                        if (!targetFighter.CheckEnchantPossible(enchantSkillId, null))
                                                        {
                                                            continue;
                                                        }
                                                        enchantRatio = targetFighter.GetEnchantRatio(enchantSkillId, enchantValue, enchantRatio, unit.fighter_);
                                                        effectScore = enchantRatio * baseScore / 100;
                                                        // On an ally, an enchant the target already has is
                                                        // skipped, so buffs are not stacked. On an enemy,
                                                        // the score is scaled by half the enemy's max status
                                                        // 0 relative to the actor's, clamped between
                                                        // 25% and 120%. It is divided by 10 if
                                                        // the enemy already has an enchant from the same
                                                        // group.
                                                        if (unit.group_ == targetFighter.unit_.group_)
                                                        {
                                                            if (targetFighter.CheckEnchant(enchantSkillId))
                                                            {
                                                                continue;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            int actorHpMax = fighter.GetStatusLimit(Fighter.STATUS_HP)[1];
                                                            int targetHpMax = targetFighter.GetStatusLimit(Fighter.STATUS_HP)[1];
                                                            // Example: a target maximum of 3000 and an actor
                                                            // maximum of 1000 give 1500 × 100 / 1000 = 150,
                                                            // clamped to 120, so 600 becomes 720. A target
                                                            // maximum of 400 gives 20, clamped to 25, so 600
                                                            // becomes 150.
                                                            effectScore = effectScore * main.AppData.Clamp(targetHpMax / 2 * 100 / actorHpMax, 25, 120) / 100;
                                                            if (enchantSkill.groupId_ != -1 && targetFighter.CheckEnchantGroup(enchantSkill.groupId_))
                                                            {
                                                                effectScore /= 10;
                                                            }
                                                        }
                                                    }
                                                    else if (command == data.SkillData.CMDID_REMOVE_ENCHANT)
                                                    {
                                                        int[] potentValue2 = data.SkillData.GetPotentValue(fighter, effect, 1, skill, pilot.skillLevel_[target.skill_.id_], fighter.GetUseAuraLevel(2), target.item_);
                                                        // The first potent value is read as the id of the
                                                        // enchant skill to remove, and a target that does
                                                        // not carry it is skipped. Removing it from an ally
                                                        // scores a flat 2000.
                                                        data.SkillData removedSkill = apdat_.skillData_[potentValue2[0]];
                                                        if (!targetFighter.CheckEnchant(removedSkill.id_))
                                                        {
                                                            continue;
                                                        }
                                                        if (unit.group_ == targetFighter.unit_.group_)
                                                        {
                                                            effectScore = 200 * baseScore / 100;
                                                        }
                                                        else
                                                        {
                                                            int actorHpMax = fighter.GetStatusLimit(Fighter.STATUS_HP)[1];
                                                            int targetHpMax = targetFighter.GetStatusLimit(Fighter.STATUS_HP)[1];
                                                            // The enemy branch scales effectScore, which at this point
                                                            // still holds the baseline.
                                                            effectScore = effectScore * main.AppData.Clamp(targetHpMax / 2 * 100 / actorHpMax, 25, 120) / 100;
                                                        }
                                                    }
                                                    else if (command == data.SkillData.CMDID_ARMS_REPLENISH || command == data.SkillData.CMDID_GUNS_REPLENISH)
                                                    {
                                                        // Commands 55 and 71 score by how depleted the
                                                        // target's usable weapons are. Command 71 counts
                                                        // only category 20. Each weapon eases from
                                                        // 300 when empty toward 0 when full, and the result
                                                        // is averaged over the counted weapons.
                                                        if (targetFighter.airplane_ == null)
                                                        {
                                                            effectScore = 0;
                                                        }
                                                        else
                                                        {
                                                            int depletion = 0;
                                                            int weaponCount = 0;
                                                            // enemyGroup is the group the target fights against.
                                                            // When its area_ is 2, only weapons that can attack
                                                            // air are counted; otherwise only those that can
                                                            // attack ground. The idle check further down uses
                                                            // the same rule.
                                                            game.@field.FieldGroup enemyGroup = targetFighter.unit_.group_.target_;
                                                            for (int partIndex = 0; partIndex < targetFighter.airplane_.parts_[1].Length; partIndex++)
                                                            {
                                                                Parts weapon = targetFighter.airplane_.parts_[1][partIndex];
                                                                if (weapon == null)
                                                                {
                                                                    continue;
                                                                }
                                                                data.PartsData weaponData = weapon.GetData();
                                                                if (command == data.SkillData.CMDID_GUNS_REPLENISH && weaponData.category_ != 20)
                                                                {
                                                                    continue;
                                                                }
                                                                if (enemyGroup.area_ == 2 && !weaponData.IsAttackToAir())
                                                                {
                                                                    continue;
                                                                }
                                                                if (enemyGroup.area_ != 2 && !weaponData.IsAttackToGround())
                                                                {
                                                                    continue;
                                                                }
                                                                int useMax = weapon.GetUseMax();
                                                                if (useMax <= 0)
                                                                {
                                                                    continue;
                                                                }
                                                                // Full weapons count toward the average but add
                                                                // nothing. So one empty and one full weapon average
                                                                // to half of the empty weapon's value.
                                                                weaponCount++;
                                                                if (useMax <= weapon.useNum_)
                                                                {
                                                                    continue;
                                                                }
                                                                depletion += bririlin.unity.graph.Graph.Easing(300, 0, useMax, weapon.useNum_, 80);
                                                            }
                                                            if (weaponCount <= 0)
                                                            {
                                                                effectScore = 0;
                                                            }
                                                            else
                                                            {
                                                                // Integer average. Example: 300 and 0 over two
                                                                // counted weapons give 150.
                                                                effectScore = depletion / weaponCount;
                                                            }
                                                        }
                                                    }
                                                    effectScores.AddElement(new java.lang.JInteger(effectScore));
                                                }
                                                // Effect scores are sorted high to low with adjacent
                                                // swaps, then combined: the best counts in full, and
                                                // each other adds a third of its distance from 500,
                                                // which can be negative. Example: 1000, 800 and 200
                                                // give 1000 + 100 − 100 = 1000. A skill with no
                                                // scored effect ends at 0.
                                                if (effectScores.Size() != 0)
                                                {
                                                    for (int i = 0; i < effectScores.Size() - 1; i++)
                                                    {
                                                        for (int j = effectScores.Size() - 1; j > i; j--)
                                                        {
                                                            if (((java.lang.JInteger)effectScores.ElementAt(j - 1)).IntValue() < ((java.lang.JInteger)effectScores.ElementAt(j)).IntValue())
                                                            {
                                                                main.Util.ArrayChange(effectScores, j - 1, j);
                                                            }
                                                        }
                                                    }
                                                }
                                                score = 0;
                                                for (int rank = 0; rank < effectScores.Size(); rank++)
                                                {
                                                    int effectValue = ((java.lang.JInteger)effectScores.ElementAt(rank)).IntValue();
                                                    if (rank == 0)
                                                    {
                                                        score += effectValue;
                                                    }
                                                    else
                                                    {
                                                        score += (effectValue - baseScore / 2) / 3;
                                                    }
                                                }
                                            }
                                        }
                                        // Skills that cost fuel, without flag 32, are scaled by
                                        // the fuel left after use as a percent of the maximum. The
                                        // curve reaches 100% at 20% in the allOut case and
                                        // at 80% otherwise.
                                        if (skill != null && skill.fuels_[0] > 0 && !skill.Check(data.SkillData.FLAG_SELF_FUEL_HEAL))
                                        {
                                            // fuelLeft is measured after paying this skill's cost,
                                            // so a skill the actor can only just afford sits at
                                            // the low end of either curve. Example: 40 fuel left
                                            // of a 200 maximum is 20%, which the allOut curve
                                            // reaches at full value while the normal curve, with
                                            // its span of 80, still reduces the score.
                                            int fuelLeft = fighter.status_[Fighter.STATUS_FP] - fighter.GetFuelConsumeSkill(skill);
                                            int fuelMax = fighter.GetStatusLimit(Fighter.STATUS_FP)[1];
                                            if (allOut)
                                            {
                                                score = score * bririlin.unity.graph.Graph.Easing(0, 100, 20, fuelLeft * 100 / fuelMax, 0) / 100;
                                            }
                                            else
                                            {
                                                score = score * bririlin.unity.graph.Graph.Easing(0, 100, 80, fuelLeft * 100 / fuelMax, 0) / 100;
                                            }
                                        }
                                        // A target whose group type differs from the actor's is
                                        // multiplied by its GetTargetRatio toward the actor and
                                        // kept at 1 or more, so a positive score stays drawable.
                                        // The unit's stored score is never negative.
                                        if (targetFighter.unit_.GetGroupType() != unit.GetGroupType() && score > 0)
                                        {
                                            score = main.AppData.ClampMin(score * targetFighter.GetTargetRatio(unit.fighter_), 1);
                                        }
                                        unitScores[unitIndex] = main.AppData.ClampMin(score, 0);
                                    }
                                    // A multi-unit target is combined like the effect scores:
                                    // sorted high to low, the best in full plus a third of each
                                    // other's distance from 500. Example: two units at 3000 and
                                    // 800 give 3000 + 100 = 3100; a third unit at 0 would subtract
                                    // 166.
                                    for (int i = 0; i < unitScores.Length - 1; i++)
                                    {
                                        for (int j = unitScores.Length - 1; j > i; j--)
                                        {
                                            if (unitScores[j - 1] < unitScores[j])
                                            {
                                                main.Util.ArrayChange(unitScores, j - 1, j);
                                            }
                                        }
                                    }
                                    int targetScore = 0;
                                    for (int rank = 0; rank < unitScores.Length; rank++)
                                    {
                                        if (rank == 0)
                                        {
                                            targetScore += unitScores[rank];
                                        }
                                        else
                                        {
                                            targetScore += (unitScores[rank] - baseScore / 2) / 3;
                                        }
                                    }
                                    // The combined score is stored on the target itself in
                                    // opt_[0]. The weapon pool and the final roulette both read it
                                    // back from there.
                                    target.opt_ = new int[]
                                    {
                                        targetScore
                                    };
                                    // bestScores starts at 0, so a candidate whose targets all
                                    // total 0 or less keeps weight 0 in the candidate draw.
                                    if (bestScores[candidateIndex] < target.opt_[0])
                                    {
                                        bestScores[candidateIndex] = target.opt_[0];
                                    }
                                }
                            }
                        }
                        else if (kind == 2)
                        {
                            // Reload gets a flat baseScore of 1000, the same as a skill effect
                            // without a special rule.
                            bestScores[candidateIndex] = baseScore;
                        }
                    }
                    // chosen stays null unless the weapon pool or the roulette picks a target.
                    // idle stays true whenever nothing is executed, including when the reload
                    // candidate is drawn, which leads to the idle handling and auto-reload.
                    game.@field.BattleTarget chosen = null;
                    bool idle = true;
                    // RandomChoice draws an index from the bestScores array. -1 means no index was
                    // drawn, and the unit falls through to the idle handling.
                    int candidateChoice = main.Util.RandomChoice(bestScores);
                    if (candidateChoice != -1)
                    {
                        object[] candidate = (object[])candidates.ElementAt(candidateChoice);
                        int kind = ((java.lang.JInteger)candidate[0]).IntValue();
                        java.util.Vector choices = (java.util.Vector)candidate[2];
                        game.@field.BattleTarget weaponTarget = null;
                        if (kind == 0 || kind == 1)
                        {
                            // Only the first target of the first choice decides whether the drawn
                            // candidate counts as weapon-based. For a skill without parts the
                            // weapon pool is skipped, and the roulette below picks among that
                            // skill's own targets.
                            weaponTarget = ((game.@field.BattleTarget[])((object[])choices.FirstElement())[1])[0];
                        }
                        if (weaponTarget != null && weaponTarget.parts_ != null)
                        {
                            // When a weapon-based candidate is drawn, the final pick is not
                            // limited to it. Every target with parts from all kind 0 and 1
                            // candidates, including arms-select skill pairings, goes into one
                            // pool.
                            java.util.Vector weaponPool = new java.util.Vector();
                            for (int candidateIndex = 0; candidateIndex < bestScores.Length; candidateIndex++)
                            {
                                candidate = (object[])candidates.ElementAt(candidateIndex);
                                kind = ((java.lang.JInteger)candidate[0]).IntValue();
                                if (kind != 0 && kind != 1)
                                {
                                    continue;
                                }
                                choices = (java.util.Vector)candidate[2];
                                if (choices == null)
                                {
                                    continue;
                                }
                                for (int choiceIndex = 0; choiceIndex < choices.Size(); choiceIndex++)
                                {
                                    game.@field.BattleTarget[] targets = (game.@field.BattleTarget[])((object[])choices.ElementAt(choiceIndex))[1];
                                    for (int targetIndex = 0; targetIndex < targets.Length; targetIndex++)
                                    {
                                        if (targets[targetIndex].parts_ != null)
                                        {
                                            weaponPool.AddElement(targets[targetIndex]);
                                        }
                                    }
                                }
                            }
                            // poolScores starts from each entry's opt_[0], with negative values
                            // clamped to 0.
                            int[] poolScores = new int[weaponPool.Size()];
                            int bestPoolScore = 0;
                            for (int poolIndex = 0; poolIndex < weaponPool.Size(); poolIndex++)
                            {
                                weaponTarget = (game.@field.BattleTarget)weaponPool.ElementAt(poolIndex);
                                if (weaponTarget.parts_ == null)
                                {
                                    continue;
                                }
                                poolScores[poolIndex] = main.AppData.ClampMin(weaponTarget.opt_[0], 0);
                                if (bestPoolScore < poolScores[poolIndex])
                                {
                                    bestPoolScore = poolScores[poolIndex];
                                }
                            }
                            // With a pool best of 0 nothing is picked here, and the roulette below
                            // runs on the drawn candidate. Otherwise, scores under 75% of the best
                            // are cut to a fifth before a reference entry is drawn. Example: a
                            // best of 1200 sets the cut-off at 900, so 800 becomes 160.
                            if (bestPoolScore != 0)
                            {
                                for (int poolIndex = 0; poolIndex < poolScores.Length; poolIndex++)
                                {
                                    if (poolScores[poolIndex] < bestPoolScore * 75 / 100)
                                    {
                                        poolScores[poolIndex] /= 5;
                                    }
                                }
                                // The reference is drawn after the cut, so a weaker entry can
                                // still become the reference and centre the band on itself.
                                int randomChoice = main.Util.RandomChoice(poolScores);
                                int reference = poolScores[randomChoice];
                                for (int poolIndex = 0; poolIndex < poolScores.Length; poolIndex++)
                                {
                                    // Only entries within 75% to 125% of the reference score stay;
                                    // for example, a reference of 800 keeps 600 to 1000. The kept
                                    // entries are then reweighted regardless of score, by
                                    // remaining uses (span 9), by bullet total (span 8) and, for
                                    // fuel skills, by cost against the fuel maximum. Among similar
                                    // options this favours more ammunition and cheaper fuel.
                                    if (poolScores[poolIndex] < reference * 75 / 100 || reference * 125 / 100 < poolScores[poolIndex])
                                    {
                                        poolScores[poolIndex] = 0;
                                    }
                                    else
                                    {
                                        weaponTarget = (game.@field.BattleTarget)weaponPool.ElementAt(poolIndex);
                                        int weight = 100;
                                        weight = weight * bririlin.unity.graph.Graph.Easing(30, 100, 9, weaponTarget.parts_.useNum_, 0) / 100;
                                        weight = weight * bririlin.unity.graph.Graph.Easing(30, 100, 8, weaponTarget.parts_.GetBulletTotal(), 0) / 100;
                                        if (weaponTarget.skill_ != null && weaponTarget.skill_.fuels_[0] > 0)
                                        {
                                            int fuelMax = fighter.GetStatusLimit(Fighter.STATUS_FP)[1];
                                            weight = weight * bririlin.unity.graph.Graph.Easing(100, 30, fuelMax, fighter.GetFuelConsumeSkill(weaponTarget.skill_), 80) / 100;
                                        }
                                        poolScores[poolIndex] = main.AppData.ClampMin(weight, 0);
                                    }
                                }
                                // The second draw picks the actual target from the reweighted
                                // pool. It can belong to a different candidate than the one drawn
                                // first.
                                randomChoice = main.Util.RandomChoice(poolScores);
                                chosen = (game.@field.BattleTarget)weaponPool.ElementAt(randomChoice);
                            }
                        }
                    }
                    if (candidateChoice != -1)
                    {
                        object[] candidate = (object[])candidates.ElementAt(candidateChoice);
                        int kind = ((java.lang.JInteger)candidate[0]).IntValue();
                        data.SkillData skill = (data.SkillData)candidate[1];
                        java.util.Vector choices = (java.util.Vector)candidate[2];
                        if (kind == 0 || kind == 1)
                        {
                            // Roulette over the drawn candidate's targets with a positive opt_[0].
                            // Example: scores 300 and 700 give a roll from 0 to 999, where 0–299
                            // picks the first and 300–999 the second. With no positive score,
                            // chosen stays null and the unit idles.
                            if (chosen == null)
                            {
                                java.util.Vector scoredTargets = new java.util.Vector();
                                int totalScore = 0;
                                for (int choiceIndex = 0; choiceIndex < choices.Size(); choiceIndex++)
                                {
                                    foreach (game.@field.BattleTarget option in (game.@field.BattleTarget[])((object[])choices.ElementAt(choiceIndex))[1])
                                    {
                                        if (option.opt_ != null && option.opt_[0] > 0)
                                        {
                                            totalScore += option.opt_[0];
                                            scoredTargets.AddElement(option);
                                        }
                                    }
                                }
                                if (totalScore > 0)
                                {
                                    int roll = main.Util.Random(totalScore);
                                    totalScore = 0;
                                    for (int targetIndex = 0; targetIndex < scoredTargets.Size(); targetIndex++)
                                    {
                                        game.@field.BattleTarget option = (game.@field.BattleTarget)scoredTargets.ElementAt(targetIndex);
                                        if (option.opt_ != null)
                                        {
                                            totalScore += option.opt_[0];
                                        }
                                        if (roll < totalScore)
                                        {
                                            chosen = option;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (chosen != null)
                            {
                                // Paralysis is checked only after a target is chosen. A paralysed
                                // unit spends no uses, fuel or skill count.
                                if (unit.fighter_.ExecuteCheckParalysis())
                                {
                                    UnitActionParalysis();
                                }
                                else
                                {
                                    // Costs are paid before the action runs: one weapon use, the
                                    // skill's fuel, and one of the unit's remaining skill uses
                                    // when that count is above 0.
                                    if (chosen.parts_ != null)
                                    {
                                        chosen.parts_.useNum_--;
                                    }
                                    skill = chosen.skill_;
                                    if (skill != null)
                                    {
                                        if (skill.fuels_[0] > 0)
                                        {
                                            unit.fighter_.SubStatus(Fighter.STATUS_FP, unit.fighter_.GetFuelConsumeSkill(skill));
                                        }
                                        if (skill != null && unit.skillUseNum_[skill.id_] > 0)
                                        {
                                            unit.skillUseNum_[skill.id_]--;
                                        }
                                        // A skill that does not need a battle transition runs at
                                        // once and moves the form to state 4. Otherwise a
                                        // battle-mode script is queued, as for a plain weapon
                                        // attack.
                                        if (!skill.CheckTransitionBattle())
                                        {
                                            ExecuteSkill(unit, skill, null, chosen, pilot.skillLevel_[skill.id_], chosen.item_);
                                            ChangeState(4);
                                        }
                                        else
                                        {
                                            AddScriptBattleMode(unit, chosen, null);
                                        }
                                    }
                                    else
                                    {
                                        AddScriptBattleMode(unit, chosen, null);
                                    }
                                }
                                idle = false;
                            }
                        }
                    }
                    if (idle)
                    {
                        // weaponsEmpty stays true unless some weapon with a use maximum that can
                        // reach the enemy group's area still has uses. It only decides which idle
                        // message is shown.
                        bool weaponsEmpty = true;
                        for (int partIndex = 0; partIndex < airplane.parts_[1].Length; partIndex++)
                        {
                            Parts weapon = airplane.parts_[1][partIndex];
                            if (weapon != null && weapon.GetUseMax() > 0)
                            {
                                game.@field.FieldGroup enemyGroup = unit.group_.target_;
                                data.PartsData weaponData = weapon.GetData();
                                if (enemyGroup.area_ != 2 || weaponData.IsAttackToAir())
                                {
                                    if (enemyGroup.area_ == 2 || weaponData.IsAttackToGround())
                                    {
                                        if (weapon.useNum_ > 0)
                                        {
                                            weaponsEmpty = false;
                                        }
                                    }
                                }
                            }
                        }
                        // Each idle turn advances the autoReload_ counter of every weapon with a
                        // use maximum, reachable or not. Once the counter passes 5 / GetUseMax()
                        // (integer division), the weapon gains one use up to its maximum and the
                        // counter restarts. Example: a maximum of 2 gives a limit of 2, so every
                        // third idle turn adds a use; a maximum of 6 or more gives 0, so every
                        // idle turn adds one.
                        for (int partIndex = 0; partIndex < airplane.parts_[1].Length; partIndex++)
                        {
                            Parts weapon = airplane.parts_[1][partIndex];
                            if (weapon != null && weapon.GetUseMax() > 0)
                            {
                                weapon.autoReload_++;
                                if (weapon.autoReload_ > 5 / weapon.GetUseMax())
                                {
                                    weapon.autoReload_ = 0;
                                    weapon.useNum_ = main.AppData.ClampMax(weapon.useNum_ + 1, weapon.GetUseMax());
                                }
                            }
                        }
                        if (weaponsEmpty)
                        {
                            // A unit with no loaded weapon that can reach the enemy shows the
                            // weapon-preparation text instead of the plain idle action.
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
                // A fighter without an airplane acts from its creature's actionData_ rows. Field 1
                // of a row holds a skill id or -1. Field 0 equal to -1 makes a skill run at once
                // and turns a non-skill action into an idle text.
                data.CreatureData creature = fighter.creature_;
                // actionRatios holds each action's draw weight. maxRatio and maxRatioAction track
                // the highest raw ratio, and on a tie the first action keeps it.
                int[] actionRatios = new int[creature.actionData_.Length];
                int maxRatio = 0;
                int maxRatioAction = -1;
                // Pattern 1 flees more often as turns pass, and pattern 2 triggers the scripted
                // sequence below more often as turns pass. Both follow easing curves over
                // turn counts.
                if (creature.actionPattern_ == 1)
                {
                    int fleeChance = bririlin.unity.graph.Graph.Easing(0, 100, 4, unit.turnCount_ - 1, -50);
                    if (main.Util.Random(100) < fleeChance)
                    {
                        flee = true;
                    }
                }
                // openSeed and flee cannot both be set, because each comes from a different
                // actionPattern_ value.
                bool openSeed = false;
                if (creature.actionPattern_ == 2)
                {
                    int seedChance = bririlin.unity.graph.Graph.Easing(0, 100, 3, unit.turnCount_, -40);
                    if (main.Util.Random(100) < seedChance)
                    {
                        openSeed = true;
                    }
                }
                if (openSeed)
                {
                    // The scripted sequence switches the command box to mode 4, queues the
                    // open-seed script for activeUnit_, waits 20 and returns to state 2. No action
                    // is scored on this path.
                    cmdBox_.SetMode(4);
                    AddScriptOpenSeed(activeUnit_);
                    AddScriptMessageWait(20);
                    AddScriptState(2);
                }
                else if (!flee)
                {
                    // An action with a positive ratio keeps its full ratio only when at least one
                    // target unit is valid. With a skill, VerifySkill at level 1 must return
                    // non-null for some unit; without one, any valid target is enough. Otherwise
                    // the ratio becomes 0. The raw ratio is recorded in maxRatio before this
                    // check.
                    for (int actionIndex = 0; actionIndex < creature.actionData_.Length; actionIndex++)
                    {
                        int[] actionData = creature.actionData_[actionIndex];
                        int creatureActionRatio = fighter.GetCreatureActionRatio(actionIndex);
                        if (creatureActionRatio <= 0)
                        {
                            continue;
                        }
                        if (maxRatio < creatureActionRatio)
                        {
                            maxRatio = creatureActionRatio;
                            maxRatioAction = actionIndex;
                        }
                        data.SkillData skill = null;
                        if (actionData[1] != -1)
                        {
                            skill = apdat_.skillData_[actionData[1]];
                        }
                        game.@field.BattleTarget[] actionTargets;
                        if (skill != null)
                        {
                            actionTargets = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, skill, null));
                        }
                        else
                        {
                            actionTargets = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, null, null, actionIndex, null));
                        }
                        int bestEffect = 0;
                        for (int targetIndex = 0; targetIndex < actionTargets.Length; targetIndex++)
                        {
                            for (int unitIndex = 0; unitIndex < actionTargets[targetIndex].units_.Size(); unitIndex++)
                            {
                                game.@field.FieldUnit targetUnit = (game.@field.FieldUnit)actionTargets[targetIndex].units_.ElementAt(unitIndex);
                                int effect = 100;
                                if (skill != null)
                                {
                                    int[][][][] effects = targetUnit.fighter_.VerifySkill(unit, skill, 1, false, null);
                                    if (effects == null)
                                    {
                                        effect = 0;
                                    }
                                }
                                if (bestEffect < effect)
                                {
                                    bestEffect = effect;
                                }
                            }
                        }
                        int minRatio = 0;
                        if (bestEffect > 0 && creatureActionRatio > 0)
                        {
                            minRatio = 1;
                        }
                        creatureActionRatio = main.AppData.ClampMin(creatureActionRatio * bestEffect / 100, minRatio);
                        actionRatios[actionIndex] = creatureActionRatio;
                    }
                    // A raw ratio of 1000 or more makes that action exclusive, and every other
                    // action is zeroed. Because maxRatio is taken before targets are checked, the
                    // exclusive action may itself have weight 0, and then every weight is 0.
                    if (maxRatio >= 1000)
                    {
                        for (int actionIndex = 0; actionIndex < actionRatios.Length; actionIndex++)
                        {
                            if (actionIndex != maxRatioAction)
                            {
                                actionRatios[actionIndex] = 0;
                            }
                        }
                    }
                    // If any enabled non-skill action has field 0 not -1, field 6 equal to 2 and
                    // field 7 equal to 0, then enabled non-skill actions with field 6 equal to 2
                    // and a nonzero field 7 drop to a fifth while at most one front enemy exists.
                    // Example: a weight of 50 becomes 10.
                    bool dampOthers = false;
                    for (int actionIndex = 0; actionIndex < creature.actionData_.Length; actionIndex++)
                    {
                        int[] actionData = creature.actionData_[actionIndex];
                        if (actionRatios[actionIndex] > 0 && actionData[1] == -1)
                        {
                            if (actionData[0] != -1 && actionData[6] == 2 && actionData[7] == 0)
                            {
                                dampOthers = true;
                                break;
                            }
                        }
                    }
                    if (dampOthers)
                    {
                        for (int actionIndex = 0; actionIndex < creature.actionData_.Length; actionIndex++)
                        {
                            int[] actionData = creature.actionData_[actionIndex];
                            if (actionRatios[actionIndex] > 0 && actionData[1] == -1)
                            {
                                if (actionData[0] != -1 && actionData[6] == 2 && actionData[7] != 0 && frontEnemies.Size() <= 1)
                                {
                                    actionRatios[actionIndex] = actionRatios[actionIndex] / 5;
                                }
                            }
                        }
                    }
                    // A result of -1 from the action draw ends the turn as idle.
                    int chosenAction = main.Util.RandomChoice(actionRatios);
                    if (chosenAction == -1)
                    {
                        UnitActionIdle();
                    }
                    else
                    {
                        int[] chosenData = creature.actionData_[chosenAction];
                        data.SkillData skill = null;
                        if (chosenData[1] != -1)
                        {
                            skill = apdat_.skillData_[chosenData[1]];
                        }
                        // Targets for the chosen action are rebuilt the same way as during
                        // weighting.
                        game.@field.BattleTarget[] actionTargets;
                        if (skill != null)
                        {
                            actionTargets = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, skill, null));
                        }
                        else
                        {
                            actionTargets = apdat_.GetValidTargets(apdat_.MakeTargetMap(unit, null, null, chosenAction, null));
                        }
                        // Each target's score is the best of its units' scores. Skills are
                        // verified at the creature's action power. Non-skill actions score 100 by
                        // default, 200 under 30% HP and 300 under 10%; for example, a maximum of
                        // 1000 and HP 80 give 300.
                        int[] targetScores = new int[actionTargets.Length];
                        for (int targetIndex = 0; targetIndex < actionTargets.Length; targetIndex++)
                        {
                            int bestScore = 0;
                            for (int unitIndex = 0; unitIndex < actionTargets[targetIndex].units_.Size(); unitIndex++)
                            {
                                game.@field.FieldUnit targetUnit = (game.@field.FieldUnit)actionTargets[targetIndex].units_.ElementAt(unitIndex);
                                int score = int.MinValue;
                                if (skill != null)
                                {
                                    int[][][][] effects = targetUnit.fighter_.VerifySkill(unit, skill, fighter.GetCreatureActionPower(chosenAction), false, actionTargets[targetIndex].item_);
                                    if (effects == null)
                                    {
                                        score = 0;
                                    }
                                    else
                                    {
                                        // When GetPotentParam finds parameter 10, the score eases
                                        // from 500 by the target's status HP against its maximum.
                                        // Parameter 11 does the same with status FP. When both are
                                        // present the larger value wins.
                                        if (data.SkillData.GetPotentParam(effects, 10) != null)
                                        {
                                            int restoreScore = bririlin.unity.graph.Graph.Easing(500, 0, targetUnit.fighter_.GetStatusLimit(Fighter.STATUS_HP)[1], targetUnit.fighter_.GetStatus(Fighter.STATUS_HP), 80);
                                            if (score < restoreScore)
                                            {
                                                score = restoreScore;
                                            }
                                        }
                                        if (data.SkillData.GetPotentParam(effects, 11) != null)
                                        {
                                            int restoreScore = bririlin.unity.graph.Graph.Easing(500, 0, targetUnit.fighter_.GetStatusLimit(Fighter.STATUS_FP)[1], targetUnit.fighter_.GetStatus(Fighter.STATUS_FP), 80);
                                            if (score < restoreScore)
                                            {
                                                score = restoreScore;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    int status = targetUnit.fighter_.GetStatus(Fighter.STATUS_HP);
                                    int hpMax = targetUnit.fighter_.GetStatusLimit(Fighter.STATUS_HP)[1];
                                    if (status < hpMax * 30 / 100)
                                    {
                                        score = 200;
                                    }
                                    if (status < hpMax * 10 / 100)
                                    {
                                        score = 300;
                                    }
                                }
                                // int.MinValue marks that no score was set. A skill whose effects
                                // have neither parameter, and a non-skill action against a target
                                // at 30% HP or more, both end up with 100.
                                if (score == int.MinValue)
                                {
                                    score = 100;
                                }
                                // The same opponent weighting as in the airplane branch applies.
                                // bestScore starts at 0, so a target whose units all score 0 or
                                // less gets weight 0.
                                if (targetUnit.fighter_.unit_.GetGroupType() != unit.GetGroupType() && score > 0)
                                {
                                    score = main.AppData.ClampMin(score * targetUnit.fighter_.GetTargetRatio(unit.fighter_), 1);
                                }
                                if (bestScore < score)
                                {
                                    bestScore = score;
                                }
                            }
                            targetScores[targetIndex] = bestScore;
                        }
                        // The target is drawn by these scores, and -1 leaves the unit idle.
                        int chosenTarget = main.Util.RandomChoice(targetScores);
                        if (chosenTarget == -1)
                        {
                            UnitActionIdle();
                        }
                        else
                        {
                            game.@field.BattleTarget target = actionTargets[chosenTarget];
                            // A skill action pays fuel and a skill use. It then runs at once when
                            // the skill needs no battle transition or field 0 of the action is -1,
                            // and queues a battle-mode script otherwise. Paralysis is checked only
                            // on the non-skill battle path below.
                            if (target.skill_ != null)
                            {
                                skill = target.skill_;
                                if (skill.fuels_[0] > 0)
                                {
                                    unit.fighter_.SubStatus(Fighter.STATUS_FP, unit.fighter_.GetFuelConsumeSkill(skill));
                                }
                                if (skill != null && unit.skillUseNum_[skill.id_] > 0)
                                {
                                    unit.skillUseNum_[skill.id_]--;
                                }
                                if (!skill.CheckTransitionBattle() || chosenData[0] == -1)
                                {
                                    // Where the airplane branch passes the pilot's skill level,
                                    // ExecuteSkill here gets the creature's action power.
                                    ExecuteSkill(unit, skill, null, target, fighter.GetCreatureActionPower(chosenAction), target.item_);
                                    ChangeState(4);
                                }
                                else
                                {
                                    AddScriptBattleMode(unit, target, null);
                                }
                            }
                            else if (chosenData[0] == -1)
                            {
                                // A non-skill action with field 0 equal to -1 only shows the
                                // creature's action text as an idle action.
                                UnitActionIdle(creature.GetActionText(chosenAction));
                            }
                            else if (unit.fighter_.ExecuteCheckParalysis())
                            {
                                UnitActionParalysis();
                            }
                            else
                            {
                                AddScriptBattleMode(unit, target, null);
                            }
                        }
                    }
                }
            }
            // Because flee skips scoring in both branches, escape is the only action queued on
            // this path, and state 2 follows it.
            if (flee)
            {
                UnitActionEscape();
                AddScriptState(2);
            }
            // The no-argument SetActionInfo resets the records written for the actor and the front
            // enemies at the start and during scoring.
            fighter.SetActionInfo();
            for (int i = 0; i < frontEnemies.Size(); i++)
            {
                Fighter enemy = (Fighter)frontEnemies.ElementAt(i);
                enemy.SetActionInfo();
            }
        }
    }
}
