/*
 * Runs the battle screen's state machine and builds the scripted sequence played when a unit acts.
 * ChangeState applies transition side effects by comparing the outgoing state_ with the requested
 * one. Entering state 2 can finish the battle, or spawn enemy reinforcements and redirect to state
 * 7. Only after that does it reset frame counters and store the new state. BattleMode records the
 * actor and its targets, fills scriptGroups_ with ordered ScriptGroup entries (each holding
 * vectors of ScriptObject), then calls ChangeState(6) for the skipped form or ChangeState(5) for
 * the full scene. StartBattleViewport and ResetActionSceneUnit prepare the visible viewports for
 * that full scene by giving their units a shared speed and placing the cameras.
 */
namespace form {
    using System;
    using game;
    using game.field;
    using bririlin.unity;
    using bririlin.unity.form;
    using bririlin.unity.util;
    using main;
    using System.Runtime.CompilerServices;
    using surface;
    using UnityEngine;
    using data;
    using java.io;
    using java.lang;
    using java.util;

    public partial class BattleForm : MyFormBase
    {
        /// <summary>
        /// Every comparison against this.state_ before the assignment near the end refers to the
        /// state being left, while the parameter is the requested one. The method can replace the
        /// requested state with 7 when reinforcements appear. It can also return early when
        /// CheckAndExecuteResult reports a finish, which leaves state_, the frame counters and the
        /// soft labels untouched.
        /// </summary>
        public void ChangeState(int state)
        {
            // Leaving state 5 calls Skip on every status box; this runs before the ResetPosition
            // loop further down, so a box is skipped first and then repositioned.
            if ((this.state_ == 5) && (state != 5))
            {
                for (int index = 0; index < this.apdat_.statusBox_.Length; index++)
                {
                    this.apdat_.statusBox_[index].Skip();
                }
            }

            // True when entering or leaving state 5 or state 6, for example 2 to 5 or 6 to 2, but
            // not 5 to 5. Every unit in every group's unitList_ is then readied again.
            if (((((state == 5) && (this.state_ != 5)) ||
                  ((this.state_ == 5) && (state != 5))) ||
                 ((state == 6) && (this.state_ != 6))) ||
                ((this.state_ == 6) && (state != 6)))
            {
                for (int i = 0; i < this.groups_.Length; i++)
                {
                    for (int j = 0; j < this.groups_[i].unitList_.Size(); j++)
                    {
                        FieldUnit unit = (FieldUnit) this.groups_[i].unitList_.ElementAt(j);

                        unit.Ready();
                    }
                }
            }

            if (state == 5)
            {
                TouchEffectManager.GetInstance().RemoveSurface(this.view_);
            }

            // Chosen only by the outgoing state (5, 6, 7 or 4), so re-entering the same state also
            // resets the display. A fighter with any enchant gets enchantFrame_ 100, one with none
            // gets 0, and the slide frame always restarts at 0.
            if ((((this.state_ == 5) || (this.state_ == 6)) || (this.state_ == 7)) || (this.state_ == 4))
            {
                for (int k = 0; k < this.groups_.Length; k++)
                {
                    for (int m = 0; m < this.groups_[k].unitList_.Size(); m++)
                    {
                        FieldUnit enchantUnit = (FieldUnit) this.groups_[k].unitList_.ElementAt(m);

                        if (enchantUnit.fighter_.enchants_.Size() == 0)
                        {
                            enchantUnit.fighter_.enchantFrame_ = 0;
                        }
                        else
                        {
                            enchantUnit.fighter_.enchantFrame_ = 100;
                        }

                        enchantUnit.fighter_.enchantSlideFrame_ = 0;
                    }
                }
            }

            // Status boxes return to their positions whenever state 5 or 6 is left, whatever the
            // new state is.
            if (((this.state_ == 5) && (state != 5)) ||
                ((this.state_ == 6) && (state != 6)))
            {
                for (int n = 0; n < this.apdat_.statusBox_.Length; n++)
                {
                    this.apdat_.statusBox_[n].ResetPosition();
                }
            }

            // On every transition, pilots whose useAuraType_ is 2 have the type and level cleared
            // to -1; pilots with other aura types keep them.
            for (int groupIndex = 0; groupIndex < this.groups_.Length; groupIndex++)
            {
                for (int unitIndex = 0; unitIndex < this.groups_[groupIndex].unitList_.Size(); unitIndex++)
                {
                    FieldUnit pilotUnit = (FieldUnit) this.groups_[groupIndex].unitList_.ElementAt(unitIndex);

                    data.Character pilot = pilotUnit.fighter_.pilot_;
                    if ((pilot != null) && (pilot.useAuraType_ == 2))
                    {
                        pilot.useAuraType_ = -1;
                        pilot.useAuraLevel_ = -1;
                    }
                }
            }

            // When CheckAndExecuteResult returns true the command box message is cleared and
            // nothing else of the transition happens, including the reinforcement step and the
            // state assignment.
            if (state == 2)
            {
                bool finished = this.CheckAndExecuteResult();

                if (finished)
                {
                    this.cmdBox_.ClearMessage();
                    return;
                }
            }

            // Returning to state 2 from 5, 6 or 4 clears the active unit before reinforcements or
            // action info are handled.
            if ((((this.state_ == 5) || (this.state_ == 6)) || (this.state_ == 4)) && (state == 2))
            {
                this.SetActiveUnit(null);
            }

            // Only group index 1 receives reinforcements, and only when entering state 2. If no
            // queued unit has importantReinforce_ set, the entire queue is discarded and nothing
            // appears.
            if ((state == 2) && (this.groups_[1].reinforce_.Size() > 0))
            {
                FieldGroup group = this.groups_[1];

                bool hasImportantReinforce = false;
                for (int r = 0; r < group.reinforce_.Size(); r++)
                {
                    FieldUnit reinforceUnit = (FieldUnit) group.reinforce_.ElementAt(r);

                    if (reinforceUnit.importantReinforce_)
                    {
                        hasImportantReinforce = true;
                    }
                }

                if (!hasImportantReinforce)
                {
                    group.reinforce_.RemoveAllElements();
                }
                else
                {
                    // Each reinforceIndicies_ entry [a, b] maps to slot a*2+b, for example [1,0]
                    // gives slot 2 and [2,1] gives slot 5. A slot is a candidate when it is empty
                    // or its unit is not present at the front.
                    Vector freeSlots = new Vector();
                    for (int indexNo = 0; indexNo < this.reinforceIndicies_.Size(); indexNo++)
                    {
                        int[] position = (int[]) this.reinforceIndicies_.ElementAt(indexNo);

                        int slot = (position[0] * 2) + position[1];
                        FieldUnit frontUnit = group.units_[slot];
                        if ((frontUnit == null) || !frontUnit.IsExistFront())
                        {
                            freeSlots.AddElement(new JInteger(slot));
                        }
                    }

                    // Arrivals come in queue order and each takes a random candidate slot, which
                    // is then removed, so two arrivals never share a slot in one pass. The loop
                    // stops when either the queue or the candidates run out, and any units left
                    // over stay queued.
                    int appeared = 0;
                    while (
                        (group.reinforce_.Size() > 0) &&
                        (freeSlots.Size() > 0))
                    {
                        FieldUnit newUnit = (FieldUnit) group.reinforce_.FirstElement();
                        group.reinforce_.RemoveElementAt(0);

                        int pick = main.Util.Random(freeSlots.Size());
                        int newSlot = ((JInteger) freeSlots.ElementAt(pick)).IntValue();
                        freeSlots.RemoveElementAt(pick);

                        group.SetFrontUnit(newUnit, newSlot);
                        this.InitNewEnemyUnitToken(newUnit);

                        newUnit.activeGauge_ = -10000;

                        if (((newUnit != null) && (newUnit.fighter_ != null)) && (newUnit.fighter_.creature_ != null))
                        {
                            newUnit.fighter_.creature_.ChangeState(1);
                        }

                        // Arrivals whose token has a positive battle move speed revise go to the
                        // moving list, the rest to the standing list. Each entry is [slot, 0], and
                        // the second field is overwritten below.
                        if (newUnit.token_.GetBattleMoveSpeedRevise() > 0)
                        {
                            this.reinforseMoveUnits_.AddElement(new int[] { newSlot, 0 });
                        }
                        else
                        {
                            this.reinforseStandUnits_.AddElement(new int[] { newSlot, 0 });
                        }

                        appeared++;
                    }

                    if (appeared > 0)
                    {
                        // Each list is bubble-sorted by slot in ascending order using ArrayChange
                        // swaps. This covers entries already present as well as the new ones.
                        for (int listNo = 0; listNo < 2; listNo++)
                        {
                            Vector reinforseUnits = (listNo == 0) ? this.reinforseMoveUnits_ : this.reinforseStandUnits_;
                            for (int p = 0; p < (reinforseUnits.Size() - 1); p++)
                            {
                                for (int q = reinforseUnits.Size() - 1; q > p; q--)
                                {
                                    int[] prev = (int[]) reinforseUnits.ElementAt(q - 1);
                                    int[] next = (int[]) reinforseUnits.ElementAt(q);

                                    if (prev[0] > next[0])
                                    {
                                        main.Util.ArrayChange(reinforseUnits, q - 1, q);
                                    }
                                }
                            }

                            // After sorting, entry[1] becomes -1 - order*3, so the first three
                            // entries get -1, -4 and -7.
                            for (int order = 0; order < reinforseUnits.Size(); order++)
                            {
                                int[] entry = (int[]) reinforseUnits.ElementAt(order);

                                entry[1] = -1 - (order * 3);
                            }
                        }

                        // Once at least one unit has appeared, the requested state is replaced by
                        // 7 and the announcement is queued. As a result, the per-unit
                        // SetActionInfo loop for state 2 below does not run on this transition.
                        state = 7;
                        this.AddScriptMessage(LT("増援が現れた!!"), 32);
                        this.AddScriptMessageWait();
                    }
                }
            }

            // The label table is indexed by the new state, but SetStateSoftLabel reads this.state_
            // for its photo-mode check, and at this point that still holds the outgoing state.
            this.SetStateSoftLabel(state);

            // Frame counters and the open dialog are cleared on every transition that reaches this
            // point.
            this.frame_ = 0;
            this.battleFrame_ = 0;
            this.dialog_ = null;
            this.state_ = state;

            // On an actual entry to state 2, every unit present at the front gets its action info
            // prepared. This walks the units_ slot array, whose entries may be null, rather than
            // unitList_.
            if (this.state_ == 2)
            {
                for (int groupNo = 0; groupNo < this.groups_.Length; groupNo++)
                {
                    for (int unitNo = 0; unitNo < this.groups_[groupNo].units_.Length; unitNo++)
                    {
                        FieldUnit activeUnit = this.groups_[groupNo].units_[unitNo];

                        if ((activeUnit != null) && activeUnit.IsExistFront())
                        {
                            activeUnit.fighter_.SetActionInfo();
                        }
                    }
                }
            }

            // State 9 passes control to the game form through the form manager; state_ is already
            // 9 when this happens.
            if (this.state_ == 9)
            {
                this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
            }
        }

        public void SetStateSoftLabel()
        {
            this.SetStateSoftLabel(this.state_);
        }

        /// <summary>
        /// Does nothing while a fade is active (fadeType_ not -1), and leaves the labels alone when
        /// the row for the state is null. A row needs at least two entries; the third and fourth
        /// default to -1. Overrides apply in order and later ones win: a decided battleResult_ sets
        /// labels to 0,0,-1,-1; state_ 8 with photoMode_ other than 0 or 1 clears the second label;
        /// a disabled command box clears all of them; otherwise state 3 lets cmdBox_ replace the
        /// first two.
        /// </summary>
        public void SetStateSoftLabel(int state)
        {
            if (this.fadeType_ != -1)
            {
                return;
            }

            int[] labels = softLabels_[state];
            if (labels != null)
            {
                int label1 = labels[0];
                int label2 = labels[1];
                int label3 = (2 < labels.Length) ? labels[2] : -1;
                int label4 = (3 < labels.Length) ? labels[3] : -1;

                if (this.battleResult_ != -1)
                {
                    label1 = label2 = 0;
                    label3 = label4 = -1;
                }

                if (this.state_ == 8 && (int) this.photoMode_ != 0 && (int) this.photoMode_ != 1)
                {
                    label2 = 0;
                }

                if (!this.IsCmdBoxEnable())
                {
                    label1 = 0;
                    label2 = 0;
                    label3 = label4 = -1;
                }
                else if (state == 3)
                {
                    int[] cmdLabels = this.cmdBox_.GetSoftLabel(label1, label2);
                    label1 = cmdLabels[0];
                    label2 = cmdLabels[1];
                }
                this.SetSoftLabel(label1, label2, label3, label4);
            }
        }

        /// <summary>
        /// Marks a fade as running, starting at frame 0 with the given target state. Because
        /// fadeType_ becomes 1, SetStateSoftLabel stops changing labels until fadeType_ returns to
        /// -1.
        /// </summary>
        public void SetFade(int state)
        {
            this.fadeType_ = 1;
            this.fadeFrame_ = 0;
            this.fadeState_ = state;
            base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
        }

        /// <summary>
        /// Returns the same shared array on every call and overwrites it, so a caller that keeps an
        /// earlier result sees it change. The layout is x, y, width, height. In state 5 the
        /// rectangle starts at the top and excludes CMDBOX_HEIGHT at the bottom; otherwise it
        /// starts at VIEW_Y and reaches the bottom edge.
        /// </summary>
        public int[] GetViewScreen()
        {
            int[] a = getViewScreen_result;

            if (this.state_ == 5)
            {
                a[0] = 0;
                a[1] = 0;
                a[2] = this.view_.GetGameWidth();
                a[3] = this.view_.GetGameHeight() - CMDBOX_HEIGHT;
            }
            else
            {
                a[0] = 0;

                a[1] = VIEW_Y;

                a[2] = this.view_.GetGameWidth();
                a[3] = this.view_.GetGameHeight() - a[1];
            }

            return a;
        }

        public override bool CheckMainWindow()
        {
            return true;
        }

        public void BattleMode(FieldUnit unit, BattleTarget target, Card card, bool skip)
        {
            this.BattleMode(unit, target, card, skip, false);
        }

        /// <summary>
        /// Puts the command box in mode 4, assigns the card, and records the actor. A null target
        /// makes the actor its own only target. Each target's bad-enchant count, hit count and
        /// ratio array are zeroed before any script is built. skip selects the compact script and
        /// state 6; otherwise the full scene and state 5 are used.
        /// </summary>
        public void BattleMode(FieldUnit unit, BattleTarget target, Card card, bool skip, bool error)
        {
            this.cmdBox_.SetMode(4);
            unit.fighter_.SetCard(card);

            this.actUnit_ = unit;

            if (target == null)
            {
                this.actTarget_ = new FieldUnit[] { unit };
            }
            else
            {
                this.actTarget_ = new FieldUnit[target.units_.Size()];
                for (int index = 0; index < target.units_.Size(); index++)
                {
                    this.actTarget_[index] = (FieldUnit) target.units_.ElementAt(index);
                }
            }

            for (int i = 0; i < this.actTarget_.Length; i++)
            {
                Fighter fighter = this.actTarget_[i].fighter_;

                fighter.badEnchantRatioNum_ = 0;
                fighter.hitCount_ = 0;
                main.Util.ArrayInit(fighter.badEnchantRatio_, 0);
            }

            this.battleTarget_ = target;

            this.passiveLogMsg1_ = false;

            // The full scene needs viewports reset, the actor placed, positions updated and
            // cameras started before its script is assembled.
            if (!skip)
            {
                this.ResetAllViewport();
                this.SetUnit(this.actUnit_, true);
                this.UpdateViewportPosition();
                this.StartBattleViewport();
            }

            Fighter attackFighter = null;
            if (this.actUnit_ != null)
            {
                attackFighter = this.actUnit_.fighter_;
            }

            // A creature action whose actionData_ row has -1 at index 10 gets no follow-up. Both
            // paths then leave out the passive groups, and the skip path uses MessageWait without
            // its 10-frame argument.
            bool hasFollowUp = true;
            if (target.IsCAction() && (attackFighter.creature_.actionData_[this.battleTarget_.cactNo_][10] == -1))
            {
                hasFollowUp = false;
            }

            if (target.parts_ != null)
            {
                unit.fighter_.SetShapeParts(target.parts_);
            }

            this.scriptGroups_ = new Vector();
            ScriptGroup group;
            Vector scrGroup;
            int actArea = this.actUnit_.area_;
            int targetArea = this.actTarget_[0].area_;
            bool dive = false;
            // Dive applies only to parts carrying flag 8 or skills with FLAG_LOCKON, and only when
            // the actor is in area 2 while the first target is not. It affects only the full-scene
            // path, which inserts Dive and later Surge.
            if (((target.parts_ != null) && target.parts_.Check(8)) || ((target.skill_ != null) && target.skill_.Check(SkillData.FLAG_LOCKON)))
            {
                dive = (actArea == 2) && (targetArea != 2);
            }

            // In the skipped form, each group is appended to scriptGroups_ as soon as it is
            // created, and ChangeState(6) runs only after the final BattleEnd group is in place.
            if (skip)
            {
                BattleTarget battleTarget = this.battleTarget_;
                FieldUnit singleTarget = null;
                if (battleTarget.units_.Size() == 1)
                {
                    singleTarget = (FieldUnit) battleTarget.units_.FirstElement();
                }

                this.scriptGroups_.AddElement(group = new ScriptGroup());
                group.Add(scrGroup = new Vector());
                // enemySide is true for an actor of group type 1 and is forced true for an error
                // action. Together with isOwnUnit it selects the default effect and the wait
                // before the follow-up.
                bool enemySide = this.actUnit_.GetGroupType() == 1;
                if (error)
                {
                    enemySide = true;
                }

                bool isOwnUnit = false;
                if ((this.actUnit_.GetGroupType() == 0) && !this.actUnit_.IsCompanion())
                {
                    isOwnUnit = true;
                }

                // For a group type 1 actor, counts targets whose status box centre lies to the
                // right of the actor's map x. Targets without a box are skipped but still count in
                // the size. With 3 targets and 2 to the right, 2 > 1 turns the actor; with 2
                // targets and 1 to the right, 1 > 1 does not.
                bool turnAround = false;
                if (this.actUnit_.GetGroupType() == 1)
                {
                    int rightCount = 0;
                    int[] actPosition = this.GetBattleMapUnitPosition(this.actUnit_);
                    for (int index = 0; index < battleTarget.units_.Size(); index++)
                    {
                        FieldUnit targetUnit = (FieldUnit) battleTarget.units_.ElementAt(index);

                        StatusBox box = targetUnit.GetStatusBox();
                        if (box == null)
                        {
                            continue;
                        }

                        int centerX = box.x_ + (box.GetWidth() / 2);
                        if (actPosition[0] < centerX)
                        {
                            rightCount++;
                        }
                    }

                    if (rightCount > (battleTarget.units_.Size() / 2))
                    {
                        turnAround = true;
                    }
                }

                scrGroup.AddElement(ScriptObject.ActionInfo(this.actUnit_, battleTarget.parts_, battleTarget.GetArmsCategory(), battleTarget.GetCAction(), battleTarget.skill_, this.actUnit_.fighter_.GetUseAuraLevel(2), singleTarget, -1, 1));
                // The save setting is read at index 60; a positive value adds a short
                // pause, but not for the player's own units or for error actions.
                if (!error && ((int) this.apdat_.save_.ints[60] > 0) && !isOwnUnit)
                {
                    scrGroup.AddElement(ScriptObject.Wait(10));
                }

                if (turnAround)
                {
                    scrGroup.AddElement(ScriptObject.SetDirection(this.actUnit_.token_, 0));
                }

                // Error actions get no announcement. Parts announce the fired part's name;
                // creature actions use the creature's action text with the actor's name
                // substituted.
                if (!error)
                {
                    string actionText = null;
                    if (this.battleTarget_.parts_ != null)
                    {
                        actionText = StringUtil.Replace(LT("<0>を発射"), this.battleTarget_.parts_.GetName());
                    }
                    else if (this.battleTarget_.IsCAction())
                    {
                        actionText = StringUtil.Replace(attackFighter.creature_.GetActionText(this.battleTarget_.cactNo_), this.actUnit_.GetNameP());
                    }

                    if (actionText != null)
                    {
                        scrGroup.AddElement(ScriptObject.Message(actionText));
                    }
                }

                // Skills and items add a Skill object and, when set, the user sound. When there is
                // no skill or item, or the skill has no user effect, a default effect is added
                // whose id depends on isOwnUnit and enemySide.
                if (!error)
                {
                    if (battleTarget.IsSkill() || battleTarget.IsItem())
                    {
                        scrGroup.AddElement(ScriptObject.Skill(this.actUnit_, battleTarget.skill_, battleTarget.parts_, null, battleTarget, true, -1, battleTarget.item_));
                    }

                    if (battleTarget.IsSkill() || battleTarget.IsItem())
                    {
                        if (battleTarget.skill_.seUser_ != -1)
                        {
                            scrGroup.AddElement(ScriptObject.Se(this.actUnit_, battleTarget.skill_.seUser_));
                        }
                    }

                    if ((!battleTarget.IsSkill() && !battleTarget.IsItem()) || (battleTarget.skill_.effectUser_ == -1))
                    {
                        if (isOwnUnit)
                        {
                            scrGroup.AddElement(ScriptObject.Effect(this.actUnit_, 0, 0, 0, 379, 34, 0, 0, battleTarget.skill_));
                        }
                        else
                        {
                            scrGroup.AddElement(ScriptObject.Effect(this.actUnit_, 0, 0, 0, enemySide ? 376 : 308, 34, 0, 0, battleTarget.skill_));
                        }
                    }
                }

                // The second group performs the action. The branch is chosen by IsParts first,
                // then IsSkill, IsItem and IsCAction. The text shown after a creature action is
                // added only for non-error actions.
                this.scriptGroups_.AddElement(group = new ScriptGroup());
                group.Add(scrGroup = new Vector());
                if (target.IsParts())
                {
                    scrGroup.AddElement(ScriptObject.UseParts(this.actUnit_, target.parts_, skip));
                }
                else if (target.IsSkill())
                {
                    scrGroup.AddElement(ScriptObject.UseSkill(this.actUnit_, target.skill_, target.parts_, target.cactNo_, skip, null));
                }
                else if (target.IsItem())
                {
                    scrGroup.AddElement(ScriptObject.UseSkill(this.actUnit_, target.skill_, target.parts_, target.cactNo_, skip, target.item_));
                }
                else if (target.IsCAction())
                {
                    scrGroup.AddElement(ScriptObject.UseCreatureAction(this.actUnit_, target.cactNo_, skip));
                }

                if (!error && (this.battleTarget_.IsCAction() && (attackFighter.creature_.GetActionTextAfter(this.battleTarget_.cactNo_) != null)))
                {
                    string message = StringUtil.Replace(attackFighter.creature_.GetActionTextAfter(this.battleTarget_.cactNo_), this.actUnit_.GetNameP());
                    scrGroup.AddElement(ScriptObject.Message(message));
                }

                // Units that are neither enemySide nor own get a 5-frame wait. For creature
                // actions with actionData_[0] not -1, the rendered fighter switches to that pose
                // around PassiveFast and returns to pose 0 afterwards.
                if (hasFollowUp)
                {
                    this.scriptGroups_.AddElement(group = new ScriptGroup());
                    group.Add(scrGroup = new Vector());
                    if (!enemySide && !isOwnUnit)
                    {
                        scrGroup.AddElement(ScriptObject.Wait(5));
                    }

                    if (target.IsCAction())
                    {
                        int[] actionData = this.actUnit_.fighter_.creature_.actionData_[target.cactNo_];
                        if (actionData[0] != -1)
                        {
                            scrGroup.AddElement(ScriptObject.ChangeState(this.GetRenderFighter(this.actUnit_), 1, actionData[0]));
                        }
                    }

                    scrGroup.AddElement(ScriptObject.PassiveFast());
                    if (target.IsCAction())
                    {
                        int[] actionDataAfter = this.actUnit_.fighter_.creature_.actionData_[target.cactNo_];

                        if (actionDataAfter[0] != -1)
                        {
                            scrGroup.AddElement(ScriptObject.ChangeState(this.GetRenderFighter(this.actUnit_), 0));
                        }
                    }

                    this.scriptGroups_.AddElement(group = new ScriptGroup());
                    group.Add(scrGroup = new Vector());
                    scrGroup.AddElement(ScriptObject.PassiveMessage());
                    scrGroup.AddElement(ScriptObject.CasketWait());
                }

                // The closing groups wait for messages (10 frames when there is a follow-up),
                // apply after-enchant and end the battle. scriptGroups_ is therefore complete
                // before the state changes to 6.
                this.scriptGroups_.AddElement(group = new ScriptGroup());
                group.Add(scrGroup = new Vector());
                if (hasFollowUp)
                {
                    scrGroup.AddElement(ScriptObject.MessageWait(10));
                }
                else
                {
                    scrGroup.AddElement(ScriptObject.MessageWait());
                }

                scrGroup.AddElement(ScriptObject.AfterEnchant());

                this.scriptGroups_.AddElement(group = new ScriptGroup());
                group.Add(scrGroup = new Vector());
                scrGroup.AddElement(ScriptObject.BattleEnd());
                this.ChangeState(6);
            }
            else
            {
                // In the full scene, each group is filled first and then appended, so the group
                // order in scriptGroups_ is the order of the AddElement calls below.
                group = new ScriptGroup();
                group.Add(scrGroup = new Vector());

                BattleTarget currentTarget = this.battleTarget_;
                FieldUnit singleUnit = null;
                if (currentTarget.units_.Size() == 1)
                {
                    singleUnit = (FieldUnit) currentTarget.units_.FirstElement();
                }

                scrGroup.AddElement(ScriptObject.ActionInfo(this.actUnit_, currentTarget.parts_, currentTarget.GetArmsCategory(), currentTarget.GetCAction(), currentTarget.skill_, this.actUnit_.fighter_.GetUseAuraLevel(2), singleUnit, -1, 1));
                scrGroup.AddElement(ScriptObject.MessageWait());

                // A pilot with an aura level set, using a skill that uses aura, gets a speech
                // bubble and an aura activation framed by 10-frame waits before the Skill object.
                if (currentTarget.IsSkill())
                {
                    data.Character chara = unit.fighter_.pilot_;
                    if (((chara != null) && (chara.auraLevel_ != -1)) && currentTarget.skill_.IsUseAura())
                    {
                        scrGroup.AddElement(ScriptObject.Wait(10));
                        scrGroup.AddElement(ScriptObject.Fukidashi(unit, AppData.FUKIDASHI_SB_AURA, 15));
                        scrGroup.AddElement(ScriptObject.UseAura(unit));
                        scrGroup.AddElement(ScriptObject.Wait(10));
                    }

                    scrGroup.AddElement(ScriptObject.Skill(this.actUnit_, currentTarget.skill_, currentTarget.parts_, null, currentTarget, true, -1, null));
                }
                else if (this.battleTarget_.parts_ != null)
                {
                    string attackText = LT("<0>の攻撃", this.actUnit_.GetNameLong());
                    scrGroup.AddElement(ScriptObject.Message(attackText));
                }

                this.scriptGroups_.AddElement(group);

                // The dive group sits between the intro and the firing group, with 5-frame waits
                // on either side of Dive.
                if (dive)
                {
                    group = new ScriptGroup();
                    group.Add(scrGroup = new Vector());
                    scrGroup.AddElement(ScriptObject.Wait(5));
                    scrGroup.AddElement(ScriptObject.Dive(this.actUnit_));
                    scrGroup.AddElement(ScriptObject.Wait(5));
                    this.scriptGroups_.AddElement(group);
                }

                group = new ScriptGroup();
                group.Add(scrGroup = new Vector());

                string fireText = null;
                if (this.battleTarget_.parts_ != null)
                {
                    fireText = StringUtil.Replace(LT("<0>を発射"), this.battleTarget_.parts_.GetName());
                }
                else if (this.battleTarget_.IsCAction())
                {
                    fireText = StringUtil.Replace(attackFighter.creature_.GetActionText(this.battleTarget_.cactNo_), this.actUnit_.GetNameP());
                }

                if (fireText != null)
                {
                    scrGroup.AddElement(ScriptObject.Message(fireText));
                }

                if (target.IsParts())
                {
                    scrGroup.AddElement(ScriptObject.UseParts(this.actUnit_, target.parts_, skip));
                }
                else if (target.IsSkill())
                {
                    // Skills flagged FLAG_USE_SKIP get a 5-frame wait before UseSkill.
                    if (target.skill_.Check(SkillData.FLAG_USE_SKIP))
                    {
                        scrGroup.AddElement(ScriptObject.Wait(5));
                    }

                    scrGroup.AddElement(ScriptObject.UseSkill(this.actUnit_, target.skill_, target.parts_, target.cactNo_, skip, null));
                }
                else if (target.IsCAction())
                {
                    scrGroup.AddElement(ScriptObject.UseCreatureAction(this.actUnit_, target.cactNo_, skip));
                }

                this.scriptGroups_.AddElement(group);

                // After firing, the actor returns to pose 0 after a 3-frame wait, comes back up
                // with Surge if it dived, and shows any after-action text.
                group = new ScriptGroup();
                group.Add(scrGroup = new Vector());
                scrGroup.AddElement(ScriptObject.Wait(3));
                scrGroup.AddElement(ScriptObject.ChangeState(this.actUnit_.fighter_, 0));

                if (dive)
                {
                    scrGroup.AddElement(ScriptObject.Surge(this.actUnit_));
                }

                if (this.battleTarget_.IsCAction() && (attackFighter.creature_.GetActionTextAfter(this.battleTarget_.cactNo_) != null))
                {
                    string afterText = StringUtil.Replace(attackFighter.creature_.GetActionTextAfter(this.battleTarget_.cactNo_), this.actUnit_.GetNameP());
                    scrGroup.AddElement(ScriptObject.Message(afterText));
                }

                if (hasFollowUp)
                {
                    // When someone other than the actor alone is targeted, a second parallel
                    // vector is added to the same group to follow the bullet. ClearMessage then
                    // goes into that new vector, not the first one.
                    if ((this.actTarget_.Length > 1) || (this.actUnit_ != this.actTarget_[0]))
                    {
                        group.Add(scrGroup = new Vector());
                        scrGroup.AddElement(ScriptObject.CameraFollowBullet(this.actUnit_.view_));
                    }

                    scrGroup.AddElement(ScriptObject.ClearMessage());
                }

                this.scriptGroups_.AddElement(group);

                // Follow-up groups run passive actions for all units (Passive(-1)), then show
                // their messages, each in its own group so they run in sequence.
                if (hasFollowUp)
                {
                    group = new ScriptGroup();
                    group.Add(scrGroup = new Vector());
                    scrGroup.AddElement(ScriptObject.Passive(-1));
                    this.scriptGroups_.AddElement(group);

                    group = new ScriptGroup();
                    group.Add(scrGroup = new Vector());
                    scrGroup.AddElement(ScriptObject.PassiveMessage());
                    this.scriptGroups_.AddElement(group);
                }

                group = new ScriptGroup();
                group.Add(scrGroup = new Vector());
                scrGroup.AddElement(ScriptObject.MessageWait());
                scrGroup.AddElement(ScriptObject.AfterEnchant());
                this.scriptGroups_.AddElement(group);

                group = new ScriptGroup();
                group.Add(scrGroup = new Vector());
                scrGroup.AddElement(ScriptObject.BattleEnd());
                this.scriptGroups_.AddElement(group);
                // ChangeState(5) is called only after BattleEnd has been appended.
                this.ChangeState(5);
            }
        }

        public void StartBattleViewport()
        {
            this.StartBattleViewport(null);
        }

        /// <summary>
        /// Only visible viewports are processed. A null passive means the opening of an attack:
        /// units get the offense speed rule and the camera follows the fighter. Otherwise the
        /// camera is set from fixed offsets. Vapour is cleared and rebuilt for every unit that has
        /// a fighter. The camera is keyed to the viewport's first unit, so each visible viewport
        /// needs at least one unit.
        /// </summary>
        public void StartBattleViewport(PassiveActionGroup passive)
        {
            for (int index = 0; index < this.viewportList_.Length; index++)
            {
                if (!this.viewportList_[index].visible_)
                {
                    continue;
                }

                Viewport viewport = this.viewportList_[index];

                this.ResetActionSceneUnit(viewport.units_, passive == null);
                this.apdat_.ClearVapour(viewport);

                for (int i = 0; i < viewport.units_.Size(); i++)
                {
                    FieldUnit unit = (FieldUnit) viewport.units_.ElementAt(i);
                    if (unit.fighter_ != null)
                    {
                        unit.fighter_.MakeInitialVapour();
                    }
                }

                FieldUnit firstUnit = (FieldUnit) viewport.units_.FirstElement();

                int area = firstUnit.area_;
                if (firstUnit.fighter_ != null)
                {
                    Fighter fighter = firstUnit.fighter_;

                    float distance;
                    float altitude = 0f;

                    // With a view width of 480, the distance is 120 at the opening and 40 for a
                    // passive scene. For passive actions 1 to 4, the speed-revised form of 52.5 is
                    // added to that. The result is multiplied by the fighter's rotate sign.
                    if (passive == null)
                    {
                        distance = viewport.GetViewRect()[2] / 4;
                    }
                    else
                    {
                        distance = viewport.GetViewRect()[2] / 12;
                        Bullet bullet = (Bullet) this.apdat_.bullets_.LastElement();

                        if ((passive.action_ == 3) || (passive.action_ == 4))
                        {
                            distance += fighter.ReviseMoveSpeed(52.5f);
                        }
                        else if ((passive.action_ == 1) || (passive.action_ == 2))
                        {
                            distance += fighter.ReviseMoveSpeed(52.5f);
                        }
                    }

                    distance *= fighter.GetRotateSign();
                    // At the opening, the fighter's x is subtracted so the camera offset is
                    // relative to the fighter, and follow mode 2 keeps it tracking.
                    if (passive == null)
                    {
                        distance -= fighter.x_;
                        viewport.SetCamera(fighter, distance, 0f, altitude);
                        viewport.SetCameraFollow(fighter, distance, 0f, altitude, 2);
                    }
                    else
                    {
                        float offsetDistance = distance;
                        float offsetAltitude = 0f;
                        float offsetAltitudeMax = altitude;

                        // In area 2, the maximum altitude rises by 3000. With several units it
                        // then drops by 80 on landform 3, or rises by the sky constant otherwise.
                        // Outside area 2, more than two units turn perspective off, raise the
                        // maximum altitude, and set the minimum offset to 40 below the same
                        // constant.
                        if (area == 2)
                        {
                            offsetAltitudeMax = offsetAltitudeMax + 3000f;
                            if (viewport.units_.Size() > 1)
                            {
                                if (this.field_.landform_ == 3)
                                {
                                    offsetAltitudeMax = offsetAltitudeMax - 80;
                                }
                                else
                                {
                                    offsetAltitudeMax = offsetAltitudeMax + PLURALSKYCAMERA_ALTITUDE_OFFSET;
                                }
                            }
                        }
                        else if (viewport.units_.Size() > 2)
                        {
                            viewport.SetPerspective(false);
                            offsetAltitudeMax = offsetAltitudeMax + PLURALGROUNDCAMERA_ALTITUDE_OFFSET;
                            viewport.altitudeMinOffset_ = PLURALGROUNDCAMERA_ALTITUDE_OFFSET - 40;
                        }

                        viewport.SetCamera(offsetDistance, offsetAltitude, offsetAltitudeMax);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the lowest battle move speed revise among units that have a fighter. On offense,
        /// creatures with flag 2 count as 0. For example, revises 3 and 5 plus one such creature
        /// give 0. If no unit has a fighter, 0 is used. Every fighter then gets that shared revise
        /// and a speed recalculated from the base 16, positions are reset, and the minimum is
        /// returned.
        /// </summary>
        public int ResetActionSceneUnit(Vector units, bool isOffense)
        {
            int minRevise = int.MaxValue;
            for (int i = 0; i < units.Size(); i++)
            {
                FieldUnit unit = (FieldUnit) units.ElementAt(i);
                if (unit.fighter_ == null)
                {
                    continue;
                }

                int revise = unit.fighter_.GetBattleMoveSpeedRevise();
                if (isOffense && ((unit.fighter_.creature_ != null) && unit.fighter_.creature_.Check(2)))
                {
                    revise = 0;
                }

                if (revise < minRevise)
                {
                    minRevise = revise;
                }
            }

            if (minRevise == int.MaxValue)
            {
                minRevise = 0;
            }

            for (int j = 0; j < units.Size(); j++)
            {
                FieldUnit member = (FieldUnit) units.ElementAt(j);
                if (member.fighter_ == null)
                {
                    continue;
                }

                member.fighter_.moveSpeedRevise_ = minRevise;
                member.fighter_.speed_ = member.fighter_.ReviseMoveSpeed(16f);
            }

            this.ResetUnitPosition(units);

            return minRevise;
        }

        /// <summary>
        /// Delegates with skip set to false.
        /// </summary>
        public bool InitPassiveScene()
        {
            return this.InitPassiveScene(false);
        }

        public bool InitPassiveScene(bool skip)
        {
            return this._initPassiveScene(skip);
        }
    }
}
