/*
 * Runs one frame of the field screen: StaticRenderField depth-sorts and draws the map's land and
 * route chips, and Update does the per-frame work. Update first consumes any closed sub-dialog and
 * applies its result: skill use, units withdrawing, rescue, question, contact with another team,
 * medal pick, card reset or recovery. It then handles the menu soft key and screen fades, and
 * fires the one-time entry events. Finally it steps the field logic through loopUpdate, _update
 * and __update, possibly several times per frame. ExternalUpdate steps the logic once without
 * those checks.
 */
namespace form
{
    using data;
    using game;
    using game.field;
    using kairo.common.cfg;
    using bririlin.unity.form;
    using bririlin.unity.graphics;
    using bririlin.unity.m3d4.util3d;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using main;
    using System;
    using System.Collections.Generic;

    public partial class FieldForm : MyFormBase
    {
        /// <summary>
        /// Draws every map chip through z-sort list 0, visiting columns i and, within each, rows j
        /// (the array is indexed [row][column]). Depth comes from the chip's y_ times 200, so rows
        /// further down sort later. A chip flagged landBack_ is pushed 200000 lower so it sorts
        /// behind every ordinary chip. The route layer sits 90 below its row's land. For example,
        /// y_ = 3 gives land at 600 (or -199400 when landBack_), and the route at 510. A land_ or
        /// route_ of -1 means that layer is absent.
        /// </summary>
        private bool StaticRenderField(Graphics g, Offscreen offscreen)
        {
            // The list is cleared first so objects queued by an earlier call are not drawn twice.
            this.apdat_.ClearZSortObjects(0);
            int startX = 0;
            int startY = 0;
            int endX = this.field_.GetWidth() - 1;
            int endY = this.field_.GetHeight() - 1;
            for (int i = startX; i <= endX; i++)
            {
                for (int j = startY; j <= endY; j++)
                {
                    FieldChip fieldChip = this.field_.mapchips_[j][i];
                    int baseZ = fieldChip.y_ * 200;
                    int eventId = fieldChip.GetEventId();
                    if (fieldChip.land_ != -1)
                    {
                        int landZ = baseZ;
                        if (fieldChip.landBack_)
                        {
                            landZ -= 200000;
                        }
                        this.apdat_.InsertGameObject(0, 29, -1, landZ, 1, fieldChip.land_, fieldChip.x_, fieldChip.y_);
                    }
                    if (fieldChip.route_ != -1)
                    {
                        this.apdat_.InsertGameObject(0, 29, -1, baseZ - 100 + 10, 0, fieldChip.route_, fieldChip.x_, fieldChip.y_);
                    }
                }
            }
            this.apdat_.DrawZSortObjects(g, 0, true);
            return true;
        }

        public void ResetOffscreen()
        {
        }

        public void InitOffscreen()
        {
        }

        /// <summary>
        /// Returns false only on the frame a fade-in finishes; every other path returns true or the
        /// result of pushing the menu.
        /// </summary>
        public override bool Update()
        {
            base.Update();
            // errFunc_ and errLine_ record where the frame is running; the finally block sets
            // errFunc_ back to -1 on every exit.
            this.errFunc_ = 1;
            this.errLine_ = 0;
            form.FieldForm.VIEW_W = this.view_.GetGameWidth() - form.FieldForm.VIEW_X;
            // 60 pixels at the bottom of the game area are kept out of the field view, along with
            // the VIEW_X/VIEW_Y offsets.
            form.FieldForm.VIEW_H = this.view_.GetGameHeight() - 60 - form.FieldForm.VIEW_Y;
            int speed = 1;
            // At a target rate of 10 fps or lower the logic is stepped twice per frame.
            if (this.formMan_.GetTargetFps() <= 10)
            {
                speed = 2;
            }
            this.SpecialButtonEnable = false;
            try
            {
                this.apdat_.PlayBgm(this.bgm_);
                if (this.dialog_ != null)
                {
                    // The dialog reference is cleared before its result is applied, so each closed
                    // dialog is handled exactly once. Several of the checks below can match the
                    // same dialog.
                    SubForm form = this.dialog_;
                    this.dialog_ = null;
                    if ((form.type_ == 52 || form.type_ == 51) || form.type_ == 155)
                    {
                        if (form.result_ != -1)
                        {
                            ItemData item = null;
                            // For type 155 the chosen inventory slot is consumed: one unit comes
                            // off the stock and the slot is emptied, and the item is passed to the
                            // skill.
                            if (form.type_ == 155 && form.result_ != -1)
                            {
                                item = this.apdat_.advInventory_[form.result_];
                                this.apdat_.SubStockItem(item.id_, 1);
                                this.apdat_.advInventory_[form.result_] = null;
                            }
                            this.ExecuteSkill(form.fighter_.unit_, form.skill_, null, form.battleTarget_, item);
                            this.passageTurn_ = true;
                        }
                    }
                    if (form.type_ == 55 && form.result_ != -1)
                    {
                        Fighter[] fighters = form.fighters_;
                        for (int i = 0; i < fighters.Length; i++)
                        {
                            Fighter fighter = fighters[i];
                            for (int j = 0; j < this.myGroup_.units_.Length; j++)
                            {
                                FieldUnit fieldUnit = this.myGroup_.units_[j];
                                // Matching is by reference, so only the exact Fighter objects
                                // chosen in the dialog are switched to state 5.
                                if (((fieldUnit != null) && ReferenceEquals(fieldUnit.fighter_, fighter)))
                                {
                                    fieldUnit.fighter_.ChangeState(5);
                                }
                            }
                        }
                        int frontCount = 0;
                        for (int k = 0; k < this.myGroup_.units_.Length; k++)
                        {
                            FieldUnit member = this.myGroup_.units_[k];
                            // Companions are not counted. If no other unit remains in front, the
                            // field ends with result 2 instead of running the departure events.
                            if (((member != null) && member.IsExistFront()) && !member.IsCompanion())
                            {
                                frontCount++;
                            }
                        }
                        if (frontCount == 0)
                        {
                            this.ChangeResult(2);
                        }
                        else
                        {
                            for (int f = 0; f < fighters.Length; f++)
                            {
                                Fighter leaving = fighters[f];
                                Character pilot = leaving.pilot_;
                                // Slot 6 of the save ints carries the pilot id into the event that
                                // follows. Event 141 runs for pilot type 3, 142 for a current
                                // member, and 143 otherwise.
                                this.apdat_.save_.ints[6] = leaving.pilot_.id_;
                                if (pilot.type_ == 3)
                                {
                                    this.apdat_.ExecEvent(141);
                                }
                                else if (this.apdat_.members_.Contains(pilot))
                                {
                                    this.apdat_.ExecEvent(142);
                                }
                                else
                                {
                                    this.apdat_.ExecEvent(143);
                                }
                            }
                        }
                    }
                    if (form.dialogId_ == SubForm.DLGID_RESCUE)
                    {
                        // Result 0 accepts the rescue (event 323 plus the rescue script) and any
                        // other result declines it (event 324). Event mode 5 is queued in both
                        // cases.
                        if (form.result_ == 0)
                        {
                            this.AddScriptBindEvent(323, this.eventChip_.quest_.GetChara(), null);
                            this.AddScriptRescue(this.eventChip_.quest_);
                        }
                        else
                        {
                            this.AddScriptBindEvent(324, this.eventChip_.quest_.GetChara(), null);
                        }
                        this.AddScriptEventMode(5);
                    }
                    // The answer is applied only while an event chip is active, the state is 5 and
                    // the event mode is 0; the field script then resumes with succeedEvent_ set.
                    if ((form.dialogId_ == SubForm.DLGID_QUESTION && this.eventChip_ != null) && ((this.state_ == 5) && (this.eventMode_ == 0)))
                    {
                        this.succeedEvent_ = form.result_ == 0;
                        this.ExecFieldScript();
                    }
                    if (form.type_ == SubForm.TYPE_CONTACT)
                    {
                        OtherTeam otherTeam = (OtherTeam) form.object_;
                        if (form.result_ == 0)
                        {
                            // Result 0 collects the fully blinded cells (blind_ == 100) around the
                            // unit's cell. Its own cell is excluded, and the distance must be at
                            // most 4.1. For example, an offset of (4,0) gives 4 and is kept, while
                            // (4,1) gives about 4.12 and (3,3) about 4.24, so both are dropped.
                            int[] cellLocation = game.field.Field.GetCellLocation(this.unitX_, this.unitY_);
                            List<int[]> list = new List<int[]>();
                            for (int m = 0; m < this.field_.mapchips_.Length; m++)
                            {
                                for (int n = 0; n < this.field_.mapchips_[m].Length; n++)
                                {
                                    FieldChip chip = this.field_.mapchips_[m][n];
                                    if (((chip != null) && chip.IsCell()) && (chip.blind_ == 100))
                                    {
                                        int dx = chip.xi_ - cellLocation[0];
                                        int dy = chip.yi_ - cellLocation[1];
                                        if (((dx != 0) || (dy != 0)) && (FastMath.Sqrt((float) ((dx * dx) + (dy * dy))) <= 4.1f))
                                        {
                                            list.Add(new int[] { chip.xi_, chip.yi_ });
                                        }
                                    }
                                }
                            }
                            // insertScriptIndex_ is 0 while the contact script is added and goes
                            // back to -1 afterwards. The map reward is chosen only when a
                            // candidate cell exists and Util.Random(3) returns 0; otherwise a gift
                            // is given.
                            this.insertScriptIndex_ = 0;
                            if ((list.Count > 0) && (Util.Random(3) == 0))
                            {
                                this.AddScriptContactMap(list.ToArray());
                            }
                            else
                            {
                                this.AddScriptContactGift();
                            }
                            this.insertScriptIndex_ = -1;
                        }
                        else if (form.result_ == 1)
                        {
                            // Result 1 turns the other team into an enemy and starts a battle.
                            // Each of its units gets status 1 raised to ten times its maximum and
                            // refilled. Every part in slot group 1 with useMax_ of 5 or more
                            // triples its use counts, so 5 becomes 15 while 4 stays 4.
                            otherTeam.ChangeState(2);
                            otherTeam.group_.type_ = 1;
                            for (int unitIndex = 0; unitIndex < otherTeam.group_.units_.Length; unitIndex++)
                            {
                                if (otherTeam.group_.units_[unitIndex] != null)
                                {
                                    FieldUnit unit = otherTeam.group_.units_[unitIndex];
                                    unit.type_ = 2;
                                    unit.fighter_.statusMax_[1] *= 10;
                                    unit.fighter_.status_[1] = unit.fighter_.statusMax_[1];
                                    for (int partIndex = 0; partIndex < unit.fighter_.airplane_.parts_[1].Length; partIndex++)
                                    {
                                        Parts parts = unit.fighter_.airplane_.parts_[1][partIndex];
                                        if ((parts != null) && (parts.useMax_ >= 5))
                                        {
                                            parts.useMax_ *= 3;
                                            parts.useNum_ *= 3;
                                            parts.advUseMax_ *= 3;
                                        }
                                    }
                                }
                            }
                            // The current field is rendered into a full-size image before the
                            // switch to battle. Exceptions from Draw are swallowed so the switch
                            // still happens.
                            this.apdat_.imgOffScreen_ = Image.CreateImage(this.view_.GetGameWidth(), this.view_.GetGameHeight(), Image.Format.ARGB8888, Image.Filter.None);
                            Offscreen.Render(this.apdat_.imgOffScreen_, delegate (Graphics g, Offscreen offscreen) {
                                try
                                {
                                    this.Draw(g);
                                }
                                catch (Exception)
                                {
                                }
                                return true;
                            });
                            this.battleChip_ = null;
                            // The battle form receives both groups and the current card; card_ is
                            // nulled so only the battle form holds it.
                            this.apdat_.frmBattle_.groups_ = new FieldGroup[] { this.myGroup_, otherTeam.group_ };
                            this.apdat_.frmBattle_.card_ = this.card_;
                            this.card_ = null;
                            this.formMan_.ChangeCurrentForm(this.apdat_.frmBattle_, false);
                        }
                    }
                    if ((form.type_ == SubForm.TYPE_DIALOG_MEDAL) && (form.dialogId_ == SubForm.DLGID_MEDALPICK))
                    {
                        if (form.result_ == 0)
                        {
                            // The pick cost depends on the stage and the current dice terms. After
                            // paying, dice state 5 restarts at frame 0.
                            int price = this.apdat_.GetPickMedalCost(this.field_.stage_, this.judgeDiceTerms_);
                            main.Counter.CountUp(main.Counter.Type.Picking, price);
                            this.apdat_.SubMedal(price, 4, new int[0]);
                            this.diceState_ = 5;
                            this.diceFrame_ = 0;
                            this.apdat_.PlaySe(8);
                        }
                    }
                    if ((form.dialogId_ == SubForm.DLGID_CARDRESET) && (form.result_ == 0))
                    {
                        // value1_ carries the medal cost, which is both counted and deducted
                        // before the command box queues the reset and reactivates.
                        main.Counter.CountUp(main.Counter.Type.CardReset, form.value1_);
                        this.apdat_.SubMedal(form.value1_, 4, new int[0]);
                        this.cmdBox_.AddScriptCardReset();
                        this.cmdBox_.AddScriptActive(true);
                        this.AddScriptWaitCommandBox();
                    }
                    if ((form.dialogId_ == SubForm.DLGID_RECOVERY) && (form.result_ == 0))
                    {
                        main.Counter.CountUp(main.Counter.Type.Recovery, form.value1_);
                        this.apdat_.SubMedal(form.value1_, 4, new int[0]);
                        // value2_ is used as the index into both the status boxes and the party's
                        // units, so the two arrays must line up.
                        int index = form.value2_;
                        StatusBox box = this.apdat_.statusBox_[index];
                        box.Effect(1, null);
                        this.apdat_.PlaySe(41);
                        FieldUnit recovered = this.myGroup_.units_[index];
                        // Each value is written to both the token and the fighter so the two stay
                        // in step: statuses, durability, visibility and full alpha.
                        recovered.token_.status_[0] = recovered.fighter_.status_[0] = recovered.fighter_.statusMax_[0];
                        recovered.token_.status_[1] = recovered.fighter_.status_[1] = recovered.fighter_.statusMax_[1];
                        recovered.fighter_.airplane_.durability_ = recovered.fighter_.airplane_.GetDurabilityMax(true);
                        recovered.token_.pilotVisible_ = recovered.fighter_.pilotVisible_ = true;
                        recovered.token_.visible_ = recovered.fighter_.visible_ = true;
                        recovered.token_.alpha_ = recovered.fighter_.alpha_ = 255;
                        Parts[] partsArray = recovered.fighter_.airplane_.parts_[1];
                        for (int p = 0; p < partsArray.Length; p++)
                        {
                            Parts part = partsArray[p];
                            if (part != null)
                            {
                                // Every part in group 1 regains its full use count.
                                part.useNum_ = part.GetUseMax();
                            }
                        }
                        recovered.fighter_.ChangeState(0);
                        recovered.token_.ChangeState(0);
                        // Only an airplane in state 1 is reset; other airplane states are left
                        // alone.
                        if (recovered.fighter_.airplane_.state_ == 1)
                        {
                            recovered.fighter_.airplane_.ChangeState(0);
                        }
                        box.status_[0] = 0;
                    }
                }
                int repeat = 1;
                // Save int 9 set to 1 doubles the logic steps, but only in state 2. In debug
                // builds, holding key 0x10 forces 20 steps, or 400 with 0x20 also held.
                if (this.apdat_.save_.ints[9] == 1)
                {
                    repeat = 2;
                }
                if (this.state_ != 2)
                {
                    repeat = 1;
                }
                if (Config.DEBUG && this.canvas_.CheckKeyState(0x10))
                {
                    repeat = 20;
                    if (this.canvas_.CheckKeyState(0x20))
                    {
                        repeat = 400;
                    }
                }
                if (this.apdat_.IsPushSoftLabel(8))
                {
                    // Pressing soft label 8 opens the menu and ends this frame before any fade or
                    // field logic runs.
                    this.errFunc_ = -1;
                    return base.Push(this.menu_);
                }
                if (this.fadeType_ != -1)
                {
                    // Each fade lasts 20 frames that return without stepping the logic; the 21st
                    // call switches phase. Ending a fade out (type 1) starts a fade in (type 2)
                    // and applies the pending state. Ending a fade in clears the fade and
                    // refreshes the soft labels.
                    int nextFrame = this.fadeFrame_ + 1;
                    this.fadeFrame_ = nextFrame;
                    if (nextFrame <= 20)
                    {
                        return true;
                    }
                    this.fadeFrame_ = 0;
                    if (this.fadeType_ == 1)
                    {
                        this.fadeType_ = 2;
                        this.ChangeState(this.fadeState_);
                        this.fadeState_ = -1;
                        return true;
                    }
                    this.fadeType_ = -1;
                    this.SetStateSoftLabel(this.state_);
                    return false;
                }
                // Events 139 and, for challenge fields, 562 fire once, after 45 frames in state 0.
                if ((!this.apdat_.CheckAlreadyEvent(139) && (this.state_ == 0)) && (this.frame_ >= 45))
                {
                    this.apdat_.ExecEvent(139);
                }
                if ((((this.field_.data_.IsChallenge() && !this.apdat_.CheckAlreadyEvent(562)) && (this.state_ == 0)) && (this.frame_ >= 45)))
                {
                    this.apdat_.ExecEvent(562);
                }
                if ((this.field_.quest_ != null) && ((!this.enterEventFin_ && (this.state_ == 0)) && (this.frame_ >= 45)))
                {
                    Quest quest = this.field_.quest_;
                    // Slot 6 gets the quest's own character if one is set (not -1), otherwise the
                    // client. Trigger 2 runs the quest's script. Otherwise quest type 2 overwrites
                    // slot 6 with an escort's pilot id (the last one found) and runs event 229.
                    this.apdat_.save_.ints[6] = (quest.data_.chara_ != -1) ? quest.data_.chara_ : quest.client_;
                    if (quest.data_.advEventTrigger_ == 2)
                    {
                        this.apdat_.ExecuteScript(quest.data_.advEventScript_, true, quest.GetScriptArgument(), null, 0);
                    }
                    else if (quest.questType_ == 2)
                    {
                        for (int u = 0; u < this.myGroup_.units_.Length; u++)
                        {
                            if ((this.myGroup_.units_[u] != null) && this.myGroup_.units_[u].IsEscort())
                            {
                                this.apdat_.save_.ints[6] = this.myGroup_.units_[u].fighter_.pilot_.id_;
                            }
                        }
                        this.apdat_.ExecEvent(229);
                    }
                    // The entry event is marked done even when neither branch ran, so this block
                    // runs at most once per field.
                    this.enterEventFin_ = true;
                }
                // For example, repeat 2 at speed 2 runs up to four logic steps this frame.
                this.loopUpdate(repeat * speed);
                this.SetStateSoftLabel();
            }
            finally
            {
                // The touch requests are cleared every frame, including after the early returns
                // above.
                this.TouchCardReset = false;
                this.TouchRecovery = -1;
                this.errFunc_ = -1;
            }
            return true;
        }

        /// <summary>
        /// Steps the logic count times, stopping early once this form is no longer on top; a step
        /// that opens a dialog or another form thus halts the rest.
        /// </summary>
        public void loopUpdate(int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (!this.apdat_.IsTopForm(this))
                {
                    break;
                }
                this._update(i);
            }
        }

        /// <summary>
        /// Steps the logic once directly, skipping the dialog and top-form checks in _update.
        /// </summary>
        public void ExternalUpdate()
        {
            this.__update(1);
        }

        private bool _update(int frameCount)
        {
            // While a dialog is open the logic is paused but reported as successful.
            if (this.dialog_ != null)
            {
                return true;
            }
            // Only steps after the first need the form manager to report this form on top;
            // loopUpdate has already checked this through apdat_.
            if ((frameCount > 0) && (this.formMan_.GetTopForm() != this))
            {
                return false;
            }
            return this.__update(frameCount);
        }
    }
}
