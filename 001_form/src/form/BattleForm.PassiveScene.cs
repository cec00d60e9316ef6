/*
 * Builds the defending side's passive scene for one battle action and stores it as
 * PassiveActionGroup objects in passiveActionGroups_. It first optionally splits bullets into
 * random-target copies and rolls each target's defenseMode_. It then handles areas 0 to 2 in turn,
 * grouping the targets and bullets of each area, choosing the group's action code, and rolling
 * hits and criticals. It then lays out shot frames and hit frames and simulates each target frame
 * by frame on a copied Fighter to record a motion track, which FollowBullet receives unless skip
 * is set. The bullets in apdat_.bullets_ are changed in place throughout, and the fighters' action
 * info and stopEnchantPotentCountUp_ flags are reset in the finally block on both return paths.
 */
using bririlin.unity.graphics;
using bririlin.unity.m3d4.util3d;
using game;
using game.field;
using java.lang;
using java.util;
using data;
using main;
using Object = System.Object;

namespace form
{
    public partial class BattleForm : MyFormBase
    {

        /// <summary>
        /// Returns false as soon as any FollowBullet call returns false, and true after all three
        /// areas are processed; with skip set, FollowBullet is never called, but every hit, timing
        /// and shock is still computed.
        /// </summary>
        private bool _initPassiveScene(bool skip)
        {
            // Rebuilt on every call, so groups from an earlier scene never carry over.
            passiveActionGroups_ = new Vector();
            // passiveUnit_ and passiveUnitLog_ are parallel arrays indexed like
            // battleTarget_.units_, one log Vector per unit.
            passiveUnit_ = new FieldUnit[battleTarget_.units_.Size()];
            passiveUnitLog_ = new Vector[battleTarget_.units_.Size()];
            for (var i = 0; i < battleTarget_.units_.Size(); i++)
            {
                passiveUnit_[i] = (FieldUnit) battleTarget_.units_.ElementAt(i);
                passiveUnitLog_[i] = new Vector();
            }
            // Every bullet's script is cleared before its timing fields are rewritten below.
            for (var bulletIndex = 0; bulletIndex < apdat_.bullets_.Size(); bulletIndex++)
            {
                var bullet = (Bullet) apdat_.bullets_.ElementAt(bulletIndex);
                bullet.ClearScript();
            }
            // These flags stay set while the scene is built and are cleared again in the finally
            // block.
            stopOnPutPotence_ = true;
            actUnit_.fighter_.stopEnchantPotentCountUp_ = true;
            for (var targetIndex = 0; targetIndex < actTarget_.Length; targetIndex++)
            {
                var target = actTarget_[targetIndex];
                target.fighter_.stopEnchantPotentCountUp_ = true;
                // Each target gets action info that points back at the acting unit's fighter; the
                // finally block replaces it with the no-argument SetActionInfo().
                target.fighter_.SetActionInfo(null, -1, null, null, -1, actUnit_.fighter_, battleTarget_.GetArmsCategory(), 2);
            }
            var splitBullets = false;
            // Only the first bullet's data is tested; when it passes Check(2), every bullet in the
            // list is replaced by copies.
            if (apdat_.bullets_.Size() > 0 && ((Bullet) apdat_.bullets_.FirstElement()).data_.Check(2))
            {
                splitBullets = true;
                // The loop runs backwards so that removing index i leaves the lower, unvisited
                // indexes unchanged; the copies are appended past i and are never visited by this
                // loop.
                for (var i = apdat_.bullets_.Size() - 1; i >= 0; i--)
                {
                    var sourceBullet = (Bullet) apdat_.bullets_.ElementAt(i);
                    apdat_.bullets_.RemoveElementAt(i);
                    // data_[0][0] selects the copies' entry in apdat_.bulletData_, and data_[0][1]
                    // gives how many copies replace the source; a count of 3 turns one bullet into
                    // three.
                    var bulletData = apdat_.bulletData_[sourceBullet.data_.data_[0][0]];
                    for (int count = sourceBullet.data_.data_[0][1], k = 0; k < count; k++)
                    {
                        var splitBullet = new Bullet(sourceBullet);
                        splitBullet.data_ = bulletData;
                        // Each copy draws its own target with Util.Random over actTarget_, so
                        // copies of one source can land on different targets; target_ and
                        // targets_[0] are set to the same fighter.
                        splitBullet.targets_[0] = (splitBullet.target_ = actTarget_[Util.Random(actTarget_.Length)].fighter_);
                        // The shooter's action info is pointed at the copy's target before
                        // SetBulletAttackInfo is called for the copy.
                        splitBullet.from_.SetActionInfo(splitBullet.parts_, splitBullet.parts_.GetCategoryId(), splitBullet.cact_, splitBullet.skill_, splitBullet.from_.GetUseAuraLevel(2), splitBullet.targets_[0], -1, 1);
                        splitBullet.from_.SetBulletAttackInfo(0, splitBullet, splitBullet.parts_, splitBullet.cact_);
                        apdat_.bullets_.Add(splitBullet);
                    }
                }
            }
            try
            {
                // Starts true, and any counted target that is not in mode 2 or is not its unit's
                // rendered fighter clears it.
                var allGuarding = true;
                for (var unitId = 0; unitId < actTarget_.Length; unitId++)
                {
                    if (actTarget_[unitId] == null)
                    {
                        continue;
                    }
                    var fighter = actTarget_[unitId].fighter_;
                    // Mode and effect frame are reset on every call before any roll, so no earlier
                    // defense carries over.
                    fighter.defenseMode_ = 0;
                    fighter.defenseEffectFrame_ = -1;
                    // A positive enchantPotence_[49] forces mode 1 and skips the guard roll
                    // entirely.
                    if (fighter.enchantPotence_[49].GetNumber() > 0)
                    {
                        fighter.defenseMode_ = 1;
                    }
                    else
                    {
                        // The guard roll happens only when the acting fighter's status 2 is at
                        // least the target's; otherwise the mode stays 0.
                        var statusDiff = actUnit_.fighter_.GetStatus(2) - fighter.GetStatus(2);
                        if (statusDiff >= 0)
                        {
                            // The threshold grows by one for every two points of difference and is
                            // halved above 10 and again above 30: a difference of 0 gives 1, 59
                            // gives 31 and then 20, and 139 gives 71, then 40, then 35.
                            var guardRatio = 1 + (statusDiff + 1) / 2;
                            if (guardRatio > 10)
                            {
                                guardRatio = 10 + (guardRatio - 10) / 2;
                            }
                            if (guardRatio > 30)
                            {
                                guardRatio = 30 + (guardRatio - 30) / 2;
                            }
                            // guardRatio is compared with Util.Random(100), so it acts as a
                            // threshold out of 100.
                            if (Util.Random(100) < guardRatio)
                            {
                                fighter.defenseMode_ = 2;
                            }
                        }
                    }
                    // A target whose unit renders a different Fighter object also clears
                    // allGuarding, even when that target is in mode 2.
                    if (fighter.defenseMode_ != 2 || GetRenderFighter(fighter.unit_) != fighter)
                    {
                        allGuarding = false;
                    }
                }
                // When every target guards, group type 0 turns to direction 1 and type 1 to
                // direction 0; other group types keep their direction.
                if (allGuarding)
                {
                    for (var index = 0; index < actTarget_.Length; index++)
                    {
                        if (actTarget_[index] == null)
                        {
                            continue;
                        }
                        var targetFighter = actTarget_[index].fighter_;
                        if (targetFighter.unit_.GetGroupType() == 0)
                        {
                            targetFighter.SetDirection(1);
                        }
                        else if (targetFighter.unit_.GetGroupType() == 1)
                        {
                            targetFighter.SetDirection(0);
                        }
                    }
                }
                // Areas are handled in order 0, 1, 2, and at most one group is made per area.
                for (var area = 0; area < 3; area++)
                {
                    var areaUnits = new Vector();
                    var areaGuarding = true;
                    for (var i = 0; i < actTarget_.Length; i++)
                    {
                        var unit = actTarget_[i];
                        // areaGuarding stays true only if every unit collected for this area is in
                        // mode 2.
                        if (unit.fighter_ != null && unit.fighter_.GetArea() == area)
                        {
                            areaUnits.AddElement(unit);
                            if (unit.fighter_.defenseMode_ != 2)
                            {
                                areaGuarding = false;
                            }
                        }
                    }
                    // An area with no targets, or with no bullets aimed at it, creates no group.
                    if (areaUnits.Size() == 0)
                    {
                        continue;
                    }
                    var areaBullets = new Vector();
                    for (var i = 0; i < apdat_.bullets_.Size(); i++)
                    {
                        var bullet = (Bullet) apdat_.bullets_.ElementAt(i);
                        // Bullets are assigned by their target's area, so each bullet belongs to
                        // exactly one group.
                        if (bullet.target_.GetArea() == area)
                        {
                            areaBullets.AddElement(bullet);
                        }
                    }
                    if (areaBullets.Size() == 0)
                    {
                        continue;
                    }
                    var passiveActionGroup = new PassiveActionGroup();
                    passiveActionGroups_.AddElement(passiveActionGroup);
                    passiveActionGroup.area_ = area;
                    // With more than one unit in the area, every shot frame is doubled, e.g. 7
                    // becomes 14.
                    if (areaUnits.Size() > 1)
                    {
                        for (var i = 0; i < areaBullets.Size(); i++)
                        {
                            var bullet = (Bullet) areaBullets.ElementAt(i);
                            bullet.shotFrame_ = bullet.shotFrame_ * 200 / 100;
                        }
                    }
                    passiveActionGroup.units_ = new FieldUnit[areaUnits.Size()];
                    for (var i = 0; i < areaUnits.Size(); i++)
                    {
                        passiveActionGroup.units_[i] = (FieldUnit) areaUnits.ElementAt(i);
                    }
                    passiveActionGroup.bullets_ = areaBullets;
                    // The returned count decides below whether the group gets action code 5 or a
                    // chosen action.
                    var resetCount = ResetActionSceneUnit(areaUnits, false);
                    for (var j = 0; j < areaUnits.Size(); j++)
                    {
                        var unit = (FieldUnit) areaUnits.ElementAt(j);
                        var passiveAction = new PassiveAction(passiveActionGroup, unit);
                        passiveActionGroup.actions_.AddElement(passiveAction);
                    }
                    // Code 3 is the default when the reset count is nonzero; areas 0 and 1 can
                    // raise it to 1, or to 2 with three or more units, and area 2 replaces it
                    // entirely.
                    if (resetCount == 0)
                    {
                        passiveActionGroup.action_ = 5;
                    }
                    else
                    {
                        passiveActionGroup.action_ = 3;
                        Bullet firstBullet = null;
                        if (passiveActionGroup.bullets_.Size() > 0)
                        {
                            firstBullet = (Bullet) passiveActionGroup.bullets_.FirstElement();
                        }
                        if (!areaGuarding)
                        {
                            if (area == 0 || area == 1)
                            {
                                // Codes 1 and 2 need a first bullet whose followTraject_ is not 2
                                // and at least one unit in the area that is not in mode 2.
                                if (firstBullet != null && firstBullet.followTraject_ != 2)
                                {
                                    passiveActionGroup.action_ = 1;
                                    if (areaUnits.Size() >= 3)
                                    {
                                        passiveActionGroup.action_ = 2;
                                    }
                                }
                            }
                        }
                        if (area == 2)
                        {
                            // Area 2 starts from -1 and lets each unit propose a code, whatever
                            // was set just above.
                            passiveActionGroup.action_ = -1;
                            for (var i = 0; i < areaUnits.Size(); i++)
                            {
                                var fighter = ((FieldUnit) areaUnits.ElementAt(i)).fighter_;
                                var badEnchant = fighter.GetBadEnchant();
                                int action;
                                // Bad enchant 1, 3 or 8, or an airplane with status 1 at or below
                                // zero, proposes 4 no matter how the area guards.
                                if (badEnchant == 1 || badEnchant == 3 || badEnchant == 8 || (fighter.airplane_ != null && fighter.GetStatus(1) <= 0))
                                {
                                    action = 4;
                                }
                                else if (!areaGuarding)
                                {
                                    // When not all units guard, the proposal is 0, or 4 when the
                                    // first bullet's followTraject_ is 3; a fully guarding area
                                    // proposes -1.
                                    if (firstBullet == null || firstBullet.followTraject_ != 3)
                                    {
                                        action = 0;
                                    }
                                    else
                                    {
                                        action = 4;
                                    }
                                }
                                else
                                {
                                    action = -1;
                                }
                                // A proposal of -1 can be taken only while the group is still at
                                // -1; after that it is never looked up in ACTIONPRIORITY.
                                if (passiveActionGroup.action_ == -1 || (action != -1 && PassiveActionGroup.ACTIONPRIORITY[passiveActionGroup.action_] < PassiveActionGroup.ACTIONPRIORITY[action]))
                                {
                                    passiveActionGroup.action_ = action;
                                }
                            }
                        }
                    }
                    // First pass over the group's actions: roll hits and criticals, set bullet
                    // speed and rotation, and set each action's waits.
                    for (var actionIndex = 0; actionIndex < passiveActionGroup.actions_.Size(); actionIndex++)
                    {
                        var passiveAction = (PassiveAction) passiveActionGroup.actions_.ElementAt(actionIndex);
                        var unit = passiveAction.unit_;
                        var fighter = unit.fighter_;
                        // Only bullets whose target_ is this unit's fighter are rolled here.
                        var unitBullets = new Vector();
                        for (var i = 0; i < passiveActionGroup.bullets_.Size(); i++)
                        {
                            var bullet = (Bullet) passiveActionGroup.bullets_.ElementAt(i);
                            if (bullet.target_ == fighter)
                            {
                                unitBullets.AddElement(bullet);
                            }
                        }
                        var fighterCopy = new Fighter(fighter);
                        // The hit table is sized by the first bullet's targets_, and that bullet's
                        // hit powers and homing power are used for every bullet of the unit.
                        var targetBullet = (unitBullets.Size() == 0) ? (null) : ((Bullet) unitBullets.FirstElement());
                        var targetCount = (targetBullet == null) ? (0) : (targetBullet.targets_.Length);
                        var hits = new bool[unitBullets.Size()][];
                        for (int m = 0; m < unitBullets.Size(); m++)
                            hits[m] = new bool[targetCount];
                        for (var t = 0; t < targetCount; t++)
                        {
                            var targetFighter = targetBullet.targets_[t];
                            var hitRatio = targetFighter.GetHitRatio(targetBullet.from_, targetBullet.hitPower_[t], targetBullet.homingPower_, targetBullet.attribute_, battleTarget_);
                            // The hit count is the bullet count times hitRatio percent, and the
                            // remainder gives the chance of one more: 5 bullets at 70 gives 3 hits
                            // plus one more when Util.Random(100) is below 50.
                            var hitCount = unitBullets.Size() * hitRatio / 100;
                            var hitRemainder = unitBullets.Size() * hitRatio % 100;
                            if (Util.Random(100) < hitRemainder)
                            {
                                hitCount++;
                            }
                            // A target in mode 2 is hit by every bullet, whatever the ratio.
                            if (targetFighter.defenseMode_ == 2)
                            {
                                hitCount = unitBullets.Size();
                            }
                            // Bullet indexes are drawn at random without repeats, so the hit count
                            // picks which bullets hit, not only how many.
                            var candidates = new Vector();
                            for (var i = 0; i < unitBullets.Size(); i++)
                            {
                                candidates.AddElement(new JInteger(i));
                            }
                            while (hitCount > 0 && candidates.Size() > 0)
                            {
                                var pick = Util.Random(candidates.Size());
                                var bulletIndex = ((JInteger) candidates.ElementAt(pick)).IntValue();
                                candidates.RemoveElementAt(pick);
                                hits[bulletIndex][t] = true;
                                hitCount--;
                            }
                        }
                        for (var i = 0; i < unitBullets.Size(); i++)
                        {
                            targetBullet = (Bullet) unitBullets.ElementAt(i);
                            // In areas 0 and 1 with three or more units, followTraject_ 2 is
                            // switched to 4 and its rotation and height are cleared.
                            if (targetBullet.followTraject_ == 2 && area != 2 && areaUnits.Size() >= 3)
                            {
                                targetBullet.followTraject_ = 4;
                                targetBullet.rotateZ_ = 0f;
                                targetBullet.y_ = 0f;
                            }
                            for (var t = 0; t < targetBullet.targets_.Length; t++)
                            {
                                var targetFighter = targetBullet.targets_[t];
                                // Criticals are rolled only for hits, and each miss adds a log
                                // entry of kind 1 for the target's unit.
                                targetBullet.hit_[t] = hits[i][t];
                                if (targetBullet.hit_[t])
                                {
                                    var criticalRatio = targetFighter.GetCriticalRatio(targetBullet.from_, targetBullet.criticalPower_[t]);
                                    targetBullet.critical_[t] = (Util.Random(100) < criticalRatio);
                                }
                                if (!targetBullet.hit_[t])
                                {
                                    AddPassiveUnitLog(targetBullet.targets_[t].unit_, 1, 0);
                                }
                            }
                            var traject = targetBullet.GetTraject();
                            // Trajectories 1 and 6 fly at speed 40, angled 135 or 225 by
                            // shotDirection_; trajectory 3 flies at 40 straight on 180; trajectory
                            // 4 keeps its speed and swings its angle by the sine of the homing
                            // angle.
                            if (traject == 1 || traject == 6)
                            {
                                targetBullet.speedMax_ = 40f;
                                if (targetBullet.shotDirection_ == 0)
                                {
                                    targetBullet.rotate_ = 135f;
                                }
                                else
                                {
                                    targetBullet.rotate_ = 225f;
                                }
                            }
                            else if (traject == 3)
                            {
                                targetBullet.speedMax_ = 40f;
                                targetBullet.rotate_ = 180f;
                            }
                            else if (traject == 4)
                            {
                                targetBullet.rotate_ = targetBullet.rotateFirst_ + FastMath.Sin(targetBullet.homingAngle_) * targetBullet.homingScale_;
                            }
                            // Any trajectory other than 1, 6 and 3 goes back to its original
                            // maximum speed.
                            if (traject != 1 && traject != 6 && traject != 3)
                            {
                                targetBullet.speedMax_ = targetBullet.speedMaxOrg_;
                            }
                            if (targetBullet.followTraject_ != 2)
                            {
                                // Except for followTraject_ 2, the target's own speed is
                                // subtracted and the result floored at 0: 40 against a target
                                // speed of 12 gives 28, and against 50 gives 0.
                                targetBullet.speedMax_ = (targetBullet.speed_ = AppData.ClampMin(targetBullet.speedMax_ - targetBullet.target_.speed_, 0f));
                            }
                            targetBullet.speed_ = targetBullet.speedMax_;
                            if (targetBullet.followTraject_ == 2)
                            {
                                // followTraject_ 2 bullets start 600 units below.
                                targetBullet.y_ = -600f;
                            }
                        }
                        // When the first bullet follows trajectory 2, the action waits 25 frames
                        // plus 20 for a fully guarding area 2 or plus 5 otherwise; other bullets
                        // wait 10.
                        if (unitBullets.Size() > 0 && unitBullets.Size() > 0 && ((Bullet) unitBullets.FirstElement()).followTraject_ == 2)
                        {
                            passiveAction.beginWait_ = 25;
                            passiveAction.endWait_ = 0;
                            if (areaGuarding && passiveAction.group_.area_ == 2)
                            {
                                passiveAction.beginWait_ += 20;
                            }
                            else
                            {
                                passiveAction.beginWait_ += 5;
                            }
                        }
                        else
                        {
                            passiveAction.beginWait_ = 10;
                            passiveAction.endWait_ = 0;
                        }
                        // Each action is staggered 2 frames after the one before it, so index 3
                        // adds 6.
                        passiveAction.beginWait_ += actionIndex * 2;
                        passiveAction.cycleLength_ = 20;
                    }
                    // When the first area bullet's data passes Check(1), each bullet gets its own
                    // shot count and a full-auto interval of 2, which sends the layout below into
                    // the full-auto branch.
                    if (((Bullet) areaBullets.FirstElement()).data_.Check(1))
                    {
                        for (var i = 0; i < areaBullets.Size(); i++)
                        {
                            var bullet = (Bullet) areaBullets.ElementAt(i);
                            bullet.shotSet_ = 0;
                            bullet.shotShapePoint_ = 0;
                            bullet.shotCount_ = i;
                            bullet.shotBullet_ = 0;
                            bullet.fullautoInterval_ = 2;
                        }
                    }
                    // Split copies get a jittered shot frame, are sorted by it, and are then
                    // renumbered so that shotBullet_ follows firing order.
                    if (splitBullets)
                    {
                        for (var i = 0; i < areaBullets.Size(); i++)
                        {
                            var bullet = (Bullet) areaBullets.ElementAt(i);
                            bullet.shotSet_ = 0;
                            bullet.shotShapePoint_ = 0;
                            bullet.shotCount_ = 0;
                            bullet.shotFrame_ += i + Util.Random(20);
                            bullet.shotBullet_ = i;
                        }
                        // Adjacent swaps bubble earlier shot frames forward, keeping equal frames
                        // in their existing order.
                        for (var i = 0; i < areaBullets.Size() - 1; i++)
                        {
                            for (var j = areaBullets.Size() - 1; j > i; j--)
                            {
                                if (((Bullet) areaBullets.ElementAt(j - 1)).shotFrame_ > ((Bullet) areaBullets.ElementAt(j)).shotFrame_)
                                {
                                    Util.ArrayChange(areaBullets, j - 1, j);
                                }
                            }
                        }
                        for (var i = 0; i < areaBullets.Size(); i++)
                        {
                            var bullet = (Bullet) areaBullets.ElementAt(i);
                            bullet.shotBullet_ = i;
                        }
                    }
                    // Each table dimension is one past the largest index used, and
                    // fullautoInterval is taken from the last bullet in the list.
                    var setCount = 0;
                    var shapePointCount = 0;
                    var shotCount = 0;
                    var bulletCount = 0;
                    var fullautoInterval = -1;
                    for (var i = 0; i < areaBullets.Size(); i++)
                    {
                        var bullet = (Bullet) areaBullets.ElementAt(i);
                        if (bullet.shotSet_ >= setCount)
                        {
                            setCount = bullet.shotSet_ + 1;
                        }
                        if (bullet.shotShapePoint_ >= shapePointCount)
                        {
                            shapePointCount = bullet.shotShapePoint_ + 1;
                        }
                        if (bullet.shotCount_ >= shotCount)
                        {
                            shotCount = bullet.shotCount_ + 1;
                        }
                        if (bullet.shotBullet_ >= bulletCount)
                        {
                            bulletCount = bullet.shotBullet_ + 1;
                        }
                        fullautoInterval = bullet.fullautoInterval_;
                    }
                    // The table is indexed by set, shape point, count and bullet, and unused slots
                    // stay null; if two bullets share all four indexes, the later one in
                    // areaBullets is the one kept.
                    var bulletTable = new Bullet[setCount][][][];
                    for (var s = 0; s < bulletTable.Length; s++)
                    {
                        bulletTable[s] = new Bullet[shapePointCount][][];
                        for (var p = 0; p < bulletTable[s].Length; p++)
                        {
                            bulletTable[s][p] = new Bullet[shotCount][];
                            for (var c = 0; c < bulletTable[s][p].Length; c++)
                                bulletTable[s][p][c] = new Bullet[bulletCount];
                        }
                    }
                    for (var i = 0; i < areaBullets.Size(); i++)
                    {
                        var bullet = (Bullet) areaBullets.ElementAt(i);
                        bulletTable[bullet.shotSet_][bullet.shotShapePoint_][bullet.shotCount_][bullet.shotBullet_] = bullet;
                    }
                    var shotFrames = null as int[];
                    var shotVector = new Vector();
                    // In full-auto, only set 0 is walked, in shape point, count and bullet order,
                    // into one sequence; with a single unit each shot frame becomes position times
                    // interval, e.g. 0, 2, 4, 6 for interval 2.
                    if (fullautoInterval >= 0)
                    {
                        var sequence = new Vector();
                        for (var p = 0; p < shapePointCount; p++)
                        {
                            for (var c = 0; c < shotCount; c++)
                            {
                                for (var n = 0; n < bulletCount; n++)
                                {
                                    if (bulletTable[0][p][c][n] != null)
                                    {
                                        if (areaUnits.Size() <= 1)
                                        {
                                            bulletTable[0][p][c][n].shotFrame_ = sequence.Size() * fullautoInterval;
                                        }
                                        sequence.AddElement(bulletTable[0][p][c][n]);
                                    }
                                }
                            }
                        }
                        shotVector.AddElement(sequence);
                    }
                    else
                    {
                        // Otherwise each set, shape point and count cell becomes its own shot
                        // group, empty cells included.
                        for (var s = 0; s < setCount; s++)
                        {
                            for (var p = 0; p < shapePointCount; p++)
                            {
                                for (var c = 0; c < shotCount; c++)
                                {
                                    var shotGroup = new Vector();
                                    var baseFrame = int.MaxValue;
                                    for (var n = 0; n < bulletCount; n++)
                                    {
                                        if (bulletTable[s][p][c][n] != null)
                                        {
                                            // 2147483647 is int.MaxValue and marks that no base
                                            // frame has been taken yet for this cell.
                                            if (baseFrame == 2147483647)
                                            {
                                                baseFrame = bulletTable[s][p][c][n].shotFrame_;
                                            }
                                            var bullet = bulletTable[s][p][c][n];
                                            // Frames are rebased to the first bullet found in the
                                            // cell, so 12, 14, 15 become 0, 2, 3.
                                            bullet.shotFrame_ -= baseFrame;
                                            shotGroup.AddElement(bulletTable[s][p][c][n]);
                                        }
                                    }
                                    shotVector.AddElement(shotGroup);
                                }
                            }
                        }
                        // All rebased frames of the area are gathered into one array and sorted
                        // ascending, shared by every unit in the group.
                        var frames = new Vector();
                        for (var i = 0; i < shotVector.Size(); i++)
                        {
                            var shots = (Vector) shotVector.ElementAt(i);
                            for (var j = 0; j < shots.Size(); j++)
                            {
                                var bullet = (Bullet) shots.ElementAt(j);
                                frames.AddElement(new JInteger(bullet.shotFrame_));
                            }
                        }
                        shotFrames = Util.IntegerVectorToIntAry(frames);
                        for (var i = 0; i < shotFrames.Length - 1; i++)
                        {
                            for (var j = shotFrames.Length - 1; j > i; j--)
                            {
                                if (shotFrames[j - 1] > shotFrames[j])
                                {
                                    Util.ArrayChange(shotFrames, j - 1, j);
                                }
                            }
                        }
                    }
                    // Second pass: pick each unit's shots, set hit frames, simulate the fighter's
                    // motion and hand the track to FollowBullet.
                    for (var actionIndex = 0; actionIndex < passiveActionGroup.actions_.Size(); actionIndex++)
                    {
                        var passiveAction = (PassiveAction) passiveActionGroup.actions_.ElementAt(actionIndex);
                        var unit = passiveAction.unit_;
                        var fighter = unit.fighter_;
                        var unitBullets = new Vector();
                        var unitShotGroups = new Vector();
                        // Shot groups keep shotVector order, and groups with no bullet for this
                        // unit are left out.
                        for (var i = 0; i < shotVector.Size(); i++)
                        {
                            var shots = (Vector) shotVector.ElementAt(i);
                            var unitShots = new Vector();
                            for (var j = 0; j < shots.Size(); j++)
                            {
                                var bullet = (Bullet) shots.ElementAt(j);
                                if (bullet.target_ == fighter)
                                {
                                    unitShots.AddElement(bullet);
                                    unitBullets.AddElement(bullet);
                                }
                            }
                            if (unitShots.Size() > 0)
                            {
                                unitShotGroups.AddElement(unitShots);
                            }
                        }
                        // With several units outside full-auto, each bullet of the unit takes the
                        // next entry of the sorted shared frames plus an offset; frameIndex
                        // restarts at 0 for every unit.
                        if (shotFrames != null && areaUnits.Size() > 1)
                        {
                            var frameIndex = 0;
                            var frameOffset = 0;
                            if (shotFrames.Length >= 2)
                            {
                                // The offset spreads units over one cycle: 20 frames over 3 units
                                // gives 6, so action 2 starts at 12; split bullets instead use the
                                // action index itself.
                                var interval = passiveAction.cycleLength_ / areaUnits.Size();
                                frameOffset = interval * actionIndex;
                            }
                            if (splitBullets)
                            {
                                frameOffset = actionIndex;
                            }
                            for (var i = 0; i < unitShotGroups.Size(); i++)
                            {
                                var shots = (Vector) unitShotGroups.ElementAt(i);
                                for (var j = 0; j < shots.Size(); j++)
                                {
                                    var bullet = (Bullet) shots.ElementAt(j);
                                    bullet.shotFrame_ = frameOffset + shotFrames[frameIndex];
                                    frameIndex++;
                                }
                            }
                        }
                        // The simulation moves a copy so that the real fighter's position is not
                        // changed here.
                        var simFighter = new Fighter(fighter);
                        var hitBullets = new Vector();
                        var hitFrame = 0;
                        if (fullautoInterval >= 0)
                        {
                            // In full-auto, every hit lands 5 frames after its shot frame.
                            var hitDelay = 5;
                            for (var i = 0; i < unitShotGroups.Size(); i++)
                            {
                                var shots = (Vector) unitShotGroups.ElementAt(i);
                                for (var j = 0; j < shots.Size(); j++)
                                {
                                    var bullet = (Bullet) shots.ElementAt(j);
                                    bullet.hitFrame_ = hitDelay + bullet.shotFrame_;
                                    hitFrame = bullet.hitFrame_;
                                    hitBullets.AddElement(bullet);
                                }
                            }
                        }
                        else
                        {
                            for (var i = 0; i < unitShotGroups.Size(); i++)
                            {
                                var shots = (Vector) unitShotGroups.ElementAt(i);
                                var shotLength = 1;
                                var hitStart = 0;
                                for (var j = 0; j < shots.Size(); j++)
                                {
                                    var bullet = (Bullet) shots.ElementAt(j);
                                    if (bullet.shotFrame_ >= shotLength)
                                    {
                                        shotLength = bullet.shotFrame_ + 1;
                                    }
                                }
                                // Group i is centered near half a cycle times i plus a fifth of a
                                // cycle: with cycle 20, group 1 and a shot length of 5 start at 10
                                // + 4 - 2 = 12; negative starts are floored at 0.
                                hitStart = AppData.ClampMin(passiveAction.cycleLength_ / 2 * i + passiveAction.cycleLength_ / 5 - shotLength / 2, 0);
                                for (var j = 0; j < shots.Size(); j++)
                                {
                                    var bullet = (Bullet) shots.ElementAt(j);
                                    bullet.hitFrame_ = hitStart + bullet.shotFrame_;
                                    hitFrame = bullet.hitFrame_;
                                    hitBullets.AddElement(bullet);
                                }
                            }
                        }
                        // hitFrame holds the last bullet assigned, not the largest, and the action
                        // runs 10 frames past it.
                        passiveAction.length_ = hitFrame + 10;
                        // The hit list must be sorted by hit frame because the simulation only
                        // ever examines its head.
                        for (var i = 0; i < hitBullets.Size() - 1; i++)
                        {
                            for (var j = hitBullets.Size() - 1; j > i; j--)
                            {
                                var prev = (Bullet) hitBullets.ElementAt(j - 1);
                                var next = (Bullet) hitBullets.ElementAt(j);
                                if (prev.hitFrame_ > next.hitFrame_)
                                {
                                    Util.ArrayChange(hitBullets, j - 1, j);
                                }
                            }
                        }
                        // Hit frames are all shifted by the group's first action's begin wait,
                        // while the last action's wait is used below to stretch this action's
                        // length.
                        var firstWait = ((PassiveAction) passiveActionGroup.actions_.FirstElement()).beginWait_;
                        var lastWait = ((PassiveAction) passiveActionGroup.actions_.LastElement()).beginWait_;
                        for (var i = 0; i < hitBullets.Size(); i++)
                        {
                            var bullet = (Bullet) hitBullets.ElementAt(i);
                            bullet.hitFrame_ += firstWait;
                        }
                        if (hitBullets.Size() > 0)
                        {
                            var first = (Bullet) hitBullets.FirstElement();
                            var diff = first.hitFrame_ - passiveAction.beginWait_;
                            // If the earliest hit would land before this action begins, the begin
                            // is moved earlier and the length extended by the same amount: a begin
                            // of 14 and a first hit at 12 give 12 and two more frames.
                            if (diff < 0)
                            {
                                passiveAction.beginWait_ += diff;
                                passiveAction.length_ -= diff;
                            }
                        }
                        // The length is stretched so that this action ends in step with the last
                        // action's wait: a last wait of 16 and a begin of 12 add 4 frames.
                        passiveAction.length_ += lastWait - passiveAction.beginWait_;
                        var track = new Vector();
                        var frame = 0;
                        // The simulation records at least one frame, since the length check comes
                        // after the frame counter is incremented.
                        while (true)
                        {
                            // Velocities are cleared each frame so that only this frame's update,
                            // shocks and move vector set them.
                            simFighter.vx_ = (simFighter.vy_ = (simFighter.vh_ = 0f));
                            PassiveUpdate(simFighter, passiveAction, frame);
                            while (hitBullets.Size() > 0)
                            {
                                var bullet = (Bullet) hitBullets.FirstElement();
                                // A bullet acts on its hit frame plus its data's struck delay;
                                // popping stops at the first head bullet that does not match the
                                // current frame.
                                if (bullet.hitFrame_ + bullet.data_.hitStruckDelay_ != frame)
                                {
                                    break;
                                }
                                hitBullets.RemoveElementAt(0);
                                if (bullet.IsHit(simFighter))
                                {
                                    // Only a positive shock, after the fighter's revision of the
                                    // bullet's struck shock with its critical flag, pushes the
                                    // fighter.
                                    var reviseShock = simFighter.GetReviseShock(bullet.GetStruckShock(bullet.IsCriticalHit(simFighter)));
                                    if (reviseShock > 0)
                                    {
                                        var moveVector = bullet.GetMoveVector();
                                        var direction = new Vector3D(moveVector[0], moveVector[1], moveVector[2]);
                                        // followTraject_ 2 pushes along the fighter's own rotation
                                        // rather than the bullet's move vector.
                                        if (bullet.followTraject_ == 2)
                                        {
                                            direction.Set(-FastMath.Sin(simFighter.rotate_), 0f, -FastMath.Cos(simFighter.rotate_));
                                        }
                                        direction.Normalize();
                                        // The normalized direction is scaled by the shock and
                                        // stored on the bullet, besides being applied to the
                                        // simulated fighter.
                                        bullet.shockVector_ = new[]
						{
							direction.GetX() * (float) reviseShock,
							direction.GetY() * (float) reviseShock,
							direction.GetZ() * (float) reviseShock
						};
                                        simFighter.Shock(bullet.shockVector_[0], bullet.shockVector_[1], bullet.shockVector_[2]);
                                    }
                                }
                            }
                            simFighter.UpdateShock();
                            var move = simFighter.GetMoveVector();
                            simFighter.vx_ += move[0];
                            simFighter.vy_ += move[1];
                            simFighter.vh_ += move[2];
                            // UpdateUpDown runs only when the base and current rotations differ by
                            // a multiple of 180 degrees, such as 0 or 180.
                            if ((simFighter.GetBaseRotate() - simFighter.rotate_) % 180f == 0f)
                            {
                                simFighter.UpdateUpDown();
                            }
                            simFighter.x_ += simFighter.vx_;
                            simFighter.y_ += simFighter.vy_;
                            simFighter.h_ += simFighter.vh_;
                            // baseH_ moves with h_, and outside area 2 both are pinned to 0 every
                            // frame.
                            simFighter.baseH_ += simFighter.vh_;
                            if (simFighter.GetArea() != 2)
                            {
                                simFighter.baseH_ = (simFighter.h_ = 0f);
                            }
                            // The q velocity fields copy this frame's final velocity.
                            simFighter.qvx_ = simFighter.vx_;
                            simFighter.qvy_ = simFighter.vy_;
                            simFighter.qvh_ = simFighter.vh_;
                            // Each track point holds x, y, height, rotation and a trailing 0.
                            var point = new[]
					{
						simFighter.x_,
						simFighter.y_,
						simFighter.h_,
						simFighter.rotate_,
						0f
					};
                            track.AddElement(point);
                            frame++;
                            if (passiveAction.GetTotalLength() <= frame)
                            {
                                break;
                            }
                        }
                        var trackArray = new float[track.Size()][];
                        for (var i = 0; i < track.Size(); i++)
                        {
                            trackArray[i] = (float[]) track.ElementAt(i);
                        }
                        // A false result from any FollowBullet call ends the whole method at once;
                        // the finally block still resets flags and action info.
                        if (!skip)
                        {
                            for (var i = 0; i < unitBullets.Size(); i++)
                            {
                                var bullet = (Bullet) unitBullets.ElementAt(i);
                                // FollowBullet gets the bullet's index, the unit's bullet count,
                                // its shifted hit frame and the full track of the simulated
                                // fighter.
                                var result = FollowBullet(passiveAction, simFighter, bullet, i, unitBullets.Size(), bullet.hitFrame_, trackArray);
                                if (!result)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // The acting fighter's action info is rebuilt from battleTarget_ with no target,
                // and every flag set at the start is cleared, whether the try block returns
                // normally, returns false or throws.
                actUnit_.fighter_.SetActionInfo(battleTarget_.parts_, battleTarget_.GetArmsCategory(), battleTarget_.GetCAction(), battleTarget_.skill_, actUnit_.fighter_.GetUseAuraLevel(2), null, -1, 1);
                actUnit_.fighter_.stopEnchantPotentCountUp_ = false;
                for (var i = 0; i < actTarget_.Length; i++)
                {
                    var target = actTarget_[i];
                    target.fighter_.SetActionInfo();
                    target.fighter_.stopEnchantPotentCountUp_ = false;
                }
                stopOnPutPotence_ = false;
            }
            // Reached only when no FollowBullet call has failed, or when skip kept them from
            // running.
            return true;
        }

    }

}
