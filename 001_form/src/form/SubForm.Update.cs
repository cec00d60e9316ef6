using System;
using System.Collections.Generic;

using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace form {
    /**
     * サブフォームクラス
    */
    public partial class SubForm : MyFormBase, java.lang.JRunnable {
        /**
         * 処理
         * @return 継続可否
        */
        public override bool Update() {
            // Per-frame update for every pop-up kind; the branch taken depends on type_. Returns
            // true to keep running; other results come from Push, Pop or the form manager.
            base.Update();
            FormManager formManager = FormManager.GetInstance();
            // Cleared every frame, so any hide-until-active request lasts one frame only.
            this.untilActiveHide_ = false;
            // While wait_ is positive the form only redraws and counts down. The frame where wait_
            // reaches zero falls through and runs normally, so a wait of 3 gives two redraw-only
            // frames.
            if (this.wait_ > 0) {
                this.formMan_.DrawAllForms();
                this.wait_--;
                if (this.wait_ > 0) {
                    return true;
                }
            }
            // Records the music playing when the form first updates, once per form, so it can be
            // restored later.
            if (!this.checkBackupBgm_) {
                this.checkBackupBgm_ = true;
                this.backupBgm_ = this.apdat_.GetBgm();
            }
            // Wraps at int.MaxValue so the counter never goes negative. The counter never reaches
            // int.MaxValue itself.
            this.loopCounter_ = (this.loopCounter_ + 1) % int.MaxValue;
            this.apdat_.resCom_.seb[1].Frame();
            this.apdat_.resCom_.seb[2].Frame();
            bool redraw = false;
            // Stops scanning at the first box that needs a redraw, since one redraw covers them
            // all.
            for (int boxIndex = 0; boxIndex < this.apdat_.statusBox_.Length && !redraw; boxIndex++) {
                game.StatusBox box = this.apdat_.statusBox_[boxIndex];
                if (box != null && box.unit_ != null && box.unit_.fighter_ != null) {
                    // A pending effect, effect type or shock animation forces a redraw even when
                    // no number changed.
                    if (box.effect_ != null || box.effType_ != -1 || box.shockFrame_ != -1) {
                        redraw = true;
                    }
                    game.Fighter fighter = box.unit_.fighter_;
                    for (int statusIndex = 0; statusIndex < game.StatusBox.STATUSTABLE.Length; statusIndex++) {
                        // Column 3 shows aircraft durability, not a pilot status. Every other
                        // column reads fighter.status_ through STATUSTABLE.
                        int statusValue = statusIndex == 3 ? fighter.airplane_.durability_ : fighter.status_[game.StatusBox.STATUSTABLE[statusIndex]];
                        if (box.status_[statusIndex] != statusValue) {
                            redraw = true;
                        }
                    }
                }
            }
            if (redraw) {
                this.formMan_.DrawAllForms();
            }
            // Input is dropped for 300 ms after touchInvalidTime_ is set, so a tap that closed
            // something cannot also act here. A value of 0 turns the guard off.
            if (this.touchInvalidTime_ != 0L && java.lang.JSystem.CurrentTimeMillis() - this.touchInvalidTime_ < 300L) {
                this.canvas_.ClearKeyBuffer();
            }
            // While a request is running, this soft label cancels it. An exception from Interrupt
            // is ignored because the request may already have ended.
            if (this.thState_ == 1 && this.apdat_.IsPushSoftLabel(48)) {
                try {
                    Http.Interrupt();
                }
                catch (Exception) {
                }
            }
            // thState_ tracks the background job: 0 idle, 1 running, 2 succeeded, 3 failed.
            // thMode_ says which job it was.
            if (this.thState_ != 0) {
                // While a job runs, the rest of the frame is skipped. Mode 23 is the exception: it
                // keeps running the result switch below even while in state 1.
                if (this.thState_ == 1 && this.thMode_ != 23) {
                    return true;
                }
                system.BririlinService service = system.BririlinService.GetInstance();
                try {
                    // Success handling. Each thMode_ branch applies the result of the job started
                    // for that mode.
                    if (this.thState_ == 2) {
                        // Mode 0 has fetched the consort candidates. Opens the consort pick screen
                        // and passes on the full departure setup, so launching from there keeps
                        // the chosen stage, lunch and inventory.
                        if (this.thMode_ == 0) {
                            this.dialog_ = new SubForm(TYPE_CONSORT_SELECT);
                            this.dialog_.area_ = this.area_;
                            this.dialog_.stage_ = this.stage_;
                            this.dialog_.quest_ = this.quest_;
                            this.dialog_.itemData_ = this.itemData_;
                            this.dialog_.qlist1_ = this.qlist1_;
                            this.dialog_.value3_ = this.value3_;
                            this.dialog_.adventureInventory_ = this.adventureInventory_;
                            this.dialog_.consortList_ = (data.Character[])this.thResult_;
                            return base.Push(this.dialog_);
                        }
                        // Mode 1 is the server-approved departure. Every cost below is charged
                        // only after the server has accepted, so a failed request charges nothing.
                        if (this.thMode_ == 1) {
                            game.ArenaTeam arenaTeam = null;
                            if (this.type_ == SubForm.TYPE_ARENA_PLAN) {
                                arenaTeam = this.arenaTeam_;
                            }
                            if (this.type_ == SubForm.TYPE_ARENA_PLAN) {
                                global::main.Counter.CountUp(global::main.Counter.Type.Arena, 1, null);
                            }
                            // Replaying an arena log costs no stamina. Otherwise cost comes from
                            // the arena team, the quest, or the stage, first match wins.
                            int staminaCost = 0;
                            if (this.arenaLog_ != null) {
                                staminaCost = 0;
                            } else if (arenaTeam != null) {
                                staminaCost = this.apdat_.GetArenaCost(arenaTeam);
                            } else if (this.quest_ != null) {
                                staminaCost = this.quest_.GetStaminaCost();
                            } else if (this.stage_ != null) {
                                staminaCost = this.stage_.GetStaminaCost();
                            }
                            if (staminaCost > 0) {
                                this.apdat_.SubStamina(staminaCost);
                            }
                            // Resets the per-sortie save counters before the new sortie starts.
                            this.apdat_.save_.ints[133] = 0;
                            this.apdat_.save_.ints[134] = 0;
                            this.apdat_.save_.ints[143] = 0;
                            long departCost = 0L;
                            // Money and lunch costs apply only when the inventory screen was used
                            // for this sortie.
                            if (this.enableInventory_) {
                                // Records the chosen lunch, or -1 for none, so the sortie knows
                                // it.
                                this.apdat_.save_.ints[63] = this.itemData_ == null ? -1 : this.itemData_.id_;
                                departCost = this.stage_ == null ? 0L : this.stage_.GetDepartCost();
                                if (this.itemData_ != null) {
                                    // value3_ 0 means the lunch is paid for with money. Any other
                                    // value uses up one item 5 from stock in place of money.
                                    if (this.value3_ == 0) {
                                        departCost += this.itemData_.GetPrice();
                                    } else {
                                        this.apdat_.itemData_[5].AddStock(-1L);
                                    }
                                }
                                // Each slot is {itemId, state}. State 0 or 1 puts the item into
                                // stock for the trip. State 1 also adds its price, so it was
                                // bought for the trip. Either way the state is set to -1 so a
                                // repeat pass cannot add it twice.
                                for (int slot = 0; slot < this.adventureInventory_.Length; slot++) {
                                    if (this.adventureInventory_[slot][0] != -1) {
                                        data.ItemData itemData = this.apdat_.itemData_[this.adventureInventory_[slot][0]];
                                        if (this.adventureInventory_[slot][1] == 0 || this.adventureInventory_[slot][1] == 1) {
                                            this.apdat_.AddStockItem(itemData.id_, 1L);
                                            if (this.adventureInventory_[slot][1] == 1) {
                                                departCost += itemData.GetPrice();
                                            }
                                            this.adventureInventory_[slot][1] = -1;
                                        }
                                    }
                                }
                                // The item id record is rebuilt at full slot count, -1 holes
                                // included, so it lines up slot for slot with adventureInventory_.
                                this.apdat_.advInventoryRecord_ = new int[this.adventureInventory_.Length];
                                for (int slot = 0; slot < this.apdat_.advInventoryRecord_.Length; slot++) {
                                    this.apdat_.advInventoryRecord_[slot] = this.adventureInventory_[slot][0];
                                }
                                // All money is taken in one call. Example: depart 500 + lunch 200
                                // + one bought item 300 = 1000.
                                this.apdat_.SubMoney(departCost);
                            }
                            // Reallocated even when the inventory screen is off, so the sortie
                            // never sees items left from a previous run.
                            this.apdat_.advInventory_ = new data.ItemData[this.adventureInventory_.Length];
                            if (this.enableInventory_) {
                                // Packs the non-empty record entries to the front. Example: record
                                // {3,-1,7} gives {item3, item7, null}.
                                int count = 0;
                                for (int slot = 0; slot < this.apdat_.advInventory_.Length; slot++) {
                                    if (this.apdat_.advInventoryRecord_[slot] != -1) {
                                        this.apdat_.advInventory_[count] = this.apdat_.itemData_[this.apdat_.advInventoryRecord_[slot]];
                                        count++;
                                    }
                                }
                            }
                            this.apdat_.save_.lngs[6] = global::main.AppData.GetTimeMillis();
                            // Challenge departures use up a ticket, clamped at 0. At 0 the waiting
                            // flag is set and the time is stamped so the ticket can refill.
                            if (this.area_ != null && this.area_.IsChallenge()) {
                                this.apdat_.save_.ints[121] = 0;
                                this.apdat_.save_.ints[global::main.AppData.SAVEI_CHALLENGE_TICKET] = global::main.AppData.ClampMin((int)this.apdat_.save_.ints[global::main.AppData.SAVEI_CHALLENGE_TICKET] - 1, 0);
                                if ((int)this.apdat_.save_.ints[global::main.AppData.SAVEI_CHALLENGE_TICKET] <= 0) {
                                    this.apdat_.save_.ints[global::main.AppData.SAVEI_CHALLENGE_CLOSE] = 1;
                                    this.apdat_.save_.lngs[36] = global::main.AppData.GetTimeMillis();
                                }
                            }
                            // Only plain stage departures (no quest) record the area and stage ids
                            // for the sortie.
                            if (this.quest_ == null && this.stage_ != null) {
                                this.apdat_.save_.ints[129] = this.stage_.GetArea().id_;
                                this.apdat_.save_.ints[130] = this.stage_.id_;
                                if (this.area_.IsChallenge()) {
                                    this.apdat_.save_.ints[131] = this.apdat_.save_.ints[123];
                                }
                            }
                            this.apdat_.save_.ints[137] = 0;
                            if (this.area_ != null && this.area_.IsGuerrilla()) {
                                global::main.Counter.CountUp(global::main.Counter.Type.Guerrilla, 1, this.area_);
                            }
                            // Saves this sortie's stamina and money costs, then auto-saves.
                            // Departure spending is on disk before the runway form takes over.
                            this.apdat_.save_.ints[144] = staminaCost;
                            this.apdat_.save_.ints[145] = (int) departCost;
                            this.apdat_.AutoSave();
                            this.apdat_.UpdateAirplaneResource();
                            // Only team members that exist are passed to the image update; missing
                            // members stay null.
                            game.Airplane[] planes = new game.Airplane[this.apdat_.battleTeam_.Length];
                            for (int member = 0; member < planes.Length; member++) {
                                if (this.apdat_.battleTeam_[member] != null) {
                                    planes[member] = this.apdat_.battleTeam_[member].plane_;
                                }
                            }
                            this.apdat_.UpdateAirplaneImages(planes, false);
                            // For a challenge, thArgument_ is {coop flag, lobby player}. A flag of
                            // 1 announces the partner's team name and first member name,
                            // tab-separated.
                            if (this.area_ != null && this.area_.IsChallenge() && this.thArgument_ != null) {
                                object[] argument = (object[])this.thArgument_;
                                int coop = (int)argument[0];
                                game.LobbyPlayer lobbyPlayer = (game.LobbyPlayer)argument[1];
                                if (coop == 1) {
                                    this.apdat_.ExecEvent(519, lobbyPlayer.teamName_ + "\t" + lobbyPlayer.members_[0].name_);
                                }
                            }
                            // Arena context is handed to the battle through apdat_. The result
                            // resets to 0 for the new fight.
                            this.apdat_.battleArenaTeam_ = this.arenaTeam_;
                            this.apdat_.battleArenaLog_ = this.arenaLog_;
                            this.apdat_.battleArenaResult_ = 0;
                            // The runway is pushed first, then this form closes with result 1, so
                            // the caller sees success only after the sortie form is in place.
                            base.Push(new RunwayForm(1));
                            return this.Pop(1);
                        }
                        // Mode 2 is the lottery draw. Each drawn prize index in list2_ is marked
                        // as won in qlist1_.
                        if (this.thMode_ == 2) {
                            data.LotData lotData = this.lot_;
                            for (int index = 0; index < this.list2_.Length; index++) {
                                int prize = this.list2_[index];
                                this.qlist1_[prize][1] = 1;
                            }
                            this.mode_ = 4;
                            this.frame_ = 0;
                            this.apdat_.PlaySe(30);
                            // A free draw is used once. Otherwise qlist3_ row {currency, count}
                            // chooses points (0) or medals, at cost times count. Example: medal
                            // cost 5 × 10 draws = 50 medals.
                            if (lotData.free_) {
                                lotData.free_ = false;
                            } else if (this.qlist3_[this.selects_[1]][0] == 0) {
                                this.apdat_.SubPoint(lotData.GetPointCost() * this.qlist3_[this.selects_[1]][1]);
                            } else {
                                int medalCost = lotData.GetMedalCost() * this.qlist3_[this.selects_[1]][1];
                                global::main.Counter.CountUp(global::main.Counter.Type.Lottery, medalCost, lotData);
                                this.apdat_.SubMedal(medalCost, 4, new int[0]);
                            }
                            this.apdat_.AutoSave();
                        }
                        else if (this.thMode_ == 3) {
                            // Mode 3 writes the entered text and two list values into the save,
                            // runs the event, saves, then closes.
                            this.apdat_.save_.strs[0] = this.text_;
                            this.apdat_.save_.ints[51] = this.list1_[0];
                            this.apdat_.save_.ints[52] = this.list1_[1];
                            this.apdat_.ExecEvent(212);
                            this.apdat_.AutoSave();
                            return base.Pop();
                        }
                        else if (this.thMode_ == 4) {
                            // Mode 4 marks a recruit run as started and charges the mercenary fee
                            // before saving and closing.
                            this.apdat_.recruitRun_ = true;
                            this.apdat_.ExecEvent(213);
                            int mercenaryRequireCost = this.GetMercenaryRequireCost();
                            this.apdat_.SubMoney(mercenaryRequireCost);
                            this.apdat_.AutoSave();
                            return base.Pop();
                        }
                        else if (this.thMode_ == 5) {
                            // Mode 5 with type 16 signs the mercenary shown on the current page at
                            // the fee stored in its data pack.
                            if (this.type_ == TYPE_CHARA_RECRUIT) {
                                game.DataPack dataPack = (game.DataPack)this.ary1_.ElementAt(this.page_);
                                data.Character chara = dataPack.GetChara();
                                int contractCost = dataPack.opt_[0];
                                this.apdat_.SubMoney(contractCost);
                                // Character type 2 is not yet registered, so it is added before
                                // Employ.
                                if (chara.type_ == 2) {
                                    this.apdat_.AddNewCharacter(chara);
                                }
                                this.apdat_.Employ(chara);
                                this.apdat_.save_.ints[6] = chara.id_;
                                SubForm employForm = new SubForm(SubForm.TYPE_EMPLOY);
                                employForm.chara_ = chara;
                                base.Push(employForm);
                                // The first signing also runs a one-off event with the character's
                                // name.
                                if (!this.apdat_.CheckAlreadyEvent(172)) {
                                    this.apdat_.ExecEvent(172, chara.name_);
                                }
                                if (chara.belongTeamId_ != -1L) {
                                    this.apdat_.AddMercenaryLog((int)chara.belongTeamId_, chara.belongNumber_, chara.belongCharaId_);
                                }
                                this.apdat_.AutoSave();
                                // Removes the signed entry from both ary1_ and list1_ at the same
                                // index so they stay aligned. The page is then clamped to the new
                                // end, and the form closes when none are left.
                                this.ary1_.RemoveElementAt(this.page_);
                                this.list1_ = global::main.Util.ArrayRemove<int>(this.list1_, this.page_);
                                this.page_ = global::main.AppData.ClampMax(this.page_, this.list1_.Length - 1);
                                if (this.list1_.Length == 0) {
                                    return base.Pop();
                                }
                                this.apdat_.ExecEvent(216);
                            } else if (this.type_ == SubForm.TYPE_MERCENARY_EXPIRED) {
                                data.Character character = this.apdat_.characters_[this.list1_[this.page_]];
                                SubForm continueForm = new SubForm(SubForm.TYPE_CONTRACT_CONTINUE);
                                continueForm.chara_ = this.chara_;
                                continueForm.value1_ = this.value1_;
                                base.Push(continueForm);
                                this.apdat_.save_.ints[6] = character.id_;
                                this.apdat_.ExecEvent(220, character.name_);
                                this.apdat_.SubMoney(this.value1_);
                                character.sortieCount_ = 0;
                                character.mercenaryExpireWait_ = 0;
                                character.contractContinue_++;
                                if (character.belongTeamId_ != -1L) {
                                    this.apdat_.AddMercenaryLog((int)character.belongTeamId_, character.belongNumber_, character.belongCharaId_);
                                }
                                this.apdat_.AutoSave();
                                return base.Pop();
                            }
                        }
                        else if (this.thMode_ == 6) {
                            // Mode 6 success switches to mode 1 from frame 0.
                            this.mode_ = 1;
                            this.frame_ = 0;
                        }
                        else if (this.thMode_ == 7) {
                            // Mode 7 opens the friend screen for the character's team. For the
                            // consort result form, value4_ is set first so the form knows on
                            // return.
                            if (this.type_ == SubForm.TYPE_CONSORT_RESULT) {
                                this.value4_ = 1;
                            }
                            system.form.FriendForm friendForm = new system.form.FriendForm(5);
                            friendForm.friend_ = new system.friend.ui.Friend();
                            friendForm.friend_.friendId_ = new SecureString(this.chara_.GetBelongTeamId());
                            friendForm.friend_.name_ = new SecureString(this.chara_.GetBelongTeamName());
                            return base.Push(friendForm);
                        }
                        else if (this.thMode_ == 8) {
                            // Mode 8 uses bonus id 312 for value1_ 1, 313 for value1_ 2, and so
                            // on.
                            this.EstimateBonus(this.chara_, 312 + (this.value1_ - 1));
                            return base.Pop();
                        }
                        else if (this.thMode_ == 9) {
                            // Mode 9 passes the downloaded bytes to the rank form with view mode
                            // 0.
                            RankForm rankForm = new RankForm();
                            rankForm.arg_ = new object[] { new java.lang.JInteger(0), (byte[])this.thResult_ };
                            return base.Push(rankForm);
                        }
                        else if (this.thMode_ == 10) {
                            this.dialog_ = new SubForm(SubForm.TYPE_CHALLENGE_AREA);
                            this.dialog_.area_ = this.apdat_.challengeArea_;
                            return base.Push(this.dialog_);
                        }
                        else if (this.thMode_ == 14) {
                            this.apdat_.challengeStage_ = this.stage_.id_;
                            this.apdat_.challengeStart_ = (int)this.apdat_.save_.ints[123];
                            this.apdat_.challengeLunch_ = ((this.itemData_ == null) ? -1 : this.itemData_.id_);
                            this.apdat_.challengeLunchTicket_ = (this.value3_ == 1);
                            this.apdat_.challengeItems_ = new int[this.adventureInventory_.Length];
                            for (int slot = 0; slot < this.adventureInventory_.Length; slot++) {
                                this.apdat_.challengeItems_[slot] = this.adventureInventory_[slot][0];
                            }
                            this.apdat_.challengePilots_ = new int[2];
                            this.apdat_.challengePlanes_ = new int[2];
                            for (int member = 0; member < 2; member++) {
                                // qlist1_ rows are {characterIndex, airplaneIndex}; -1 means an
                                // empty slot.
                                data.Character pilot = (this.qlist1_[member][0] == -1) ? null : this.apdat_.characters_[this.qlist1_[member][0]];
                                game.Airplane airplane = (this.qlist1_[member][1] == -1) ? null : ((game.Airplane)this.apdat_.airplanes_.ElementAt(this.qlist1_[member][1]));
                                this.apdat_.challengePilots_[member] = ((pilot == null) ? -1 : pilot.id_);
                                this.apdat_.challengePlanes_[member] = ((airplane == null) ? -1 : airplane.id_);
                            }
                            this.dialog_ = new SubForm(SubForm.TYPE_LOBBY);
                            this.dialog_.area_ = this.area_;
                            this.dialog_.stage_ = this.stage_;
                            this.dialog_.itemData_ = this.itemData_;
                            this.dialog_.adventureInventory_ = this.adventureInventory_;
                            this.dialog_.value3_ = this.value3_;
                            // thResult_ is {player records[], coop partner record}, the same shape
                            // that mode 15 reads.
                            this.dialog_.lobbyList_ = game.LobbyPlayer.MakePlayer((bririlin.unity.system.GameDataRecord[])((object[])this.thResult_)[0]);
                            this.dialog_.lobbyCoop_ = game.LobbyPlayer.MakePlayer((bririlin.unity.system.GameDataRecord)((object[])this.thResult_)[1]);
                            return base.Push(this.dialog_);
                        }
                        else if (this.thMode_ == 15) {
                            // Mode 15 refreshes the lobby list in place. Selection resets to the
                            // top, and stays 0 even when the list is empty, where ClampMax gives
                            // -1.
                            this.lobbyList_ = game.LobbyPlayer.MakePlayer((bririlin.unity.system.GameDataRecord[])((object[])this.thResult_)[0]);
                            this.lobbyCoop_ = game.LobbyPlayer.MakePlayer((bririlin.unity.system.GameDataRecord)((object[])this.thResult_)[1]);
                            this.select_ = global::main.AppData.ClampMax(0, this.lobbyList_.Length - 1);
                            if (this.select_ < 0) {
                                this.select_ = 0;
                            }
                            this.ScrollUpdate(this.lobbyList_.Length, 7);
                        }
                        else if (this.thMode_ == 16) {
                            this.apdat_.save_.ints[121] = 1;
                            this.apdat_.save_.ints[122] = -1;
                            this.lobbyCoop_ = null;
                            this.lobbyCoopFrame_ = 0;
                            this.focus_ = 0;
                            this.frame_ = 0;
                            this.apdat_.AutoSave();
                            this.lobbyCoopUpdateTime_ = global::main.AppData.GetTimeMillis();
                        }
                        else if (this.thMode_ == 17) {
                            this.apdat_.save_.ints[121] = 0;
                            this.apdat_.save_.ints[122] = -1;
                            this.lobbyCoop_ = null;
                            this.lobbyCoopFrame_ = 0;
                            this.apdat_.AutoSave();
                            this.select2_ = 0;
                        }
                        else if (this.thMode_ == 18 || this.thMode_ == 19) {
                            if (this.thResult_ == null) {
                                this.apdat_.save_.ints[122] = -1;
                                this.lobbyCoop_ = null;
                                this.lobbyCoopFrame_ = 0;
                            }
                            else {
                                game.LobbyPlayer previousCoop = this.lobbyCoop_;
                                this.lobbyCoop_ = new game.LobbyPlayer((bririlin.unity.system.GameDataRecord)this.thResult_);
                                this.apdat_.save_.ints[122] = this.lobbyCoop_.friendId_;
                                if (previousCoop == null && this.lobbyCoop_ != null) {
                                    this.lobbyCoopFrame_ = 0;
                                }
                            }
                            this.lobbyCoopUpdateTime_ = global::main.AppData.GetTimeMillis();
                        }
                        else if (this.thMode_ == 20) {
                            // Only the medal shops react to mode 20 success: the sale list is
                            // rebuilt and the shop goes to mode 2.
                            if (this.type_ == SubForm.TYPE_MEDAL_SHOP || this.type_ == SubForm.TYPE_MEDAL_SHOP2) {
                                this.UpdateSaleList();
                                this.mode_ = 2;
                                this.frame_ = 0;
                            }
                        }
                        else if (this.thMode_ == 21) {
                            return base.Pop();
                        }
                        else if (this.thMode_ == 22) {
                            // Mode 22 turns the redeemed compensation into apply tasks, oldest
                            // last, then saves everything before the tasks run.
                            system.billing.ui.BillingManager billingManager = system.billing.ui.BillingManager.GetInstance();
                            for (int index = this.compensation_.Length - 1; index >= 0; index--) {
                                system.billing.ui.ApplyTask applyTask = new system.billing.ui.ApplyTask(this.compensation_[index]);
                                if (applyTask.Enable()) {
                                    billingManager.AddApplyTask(applyTask, false);
                                }
                            }
                            service.SaveAll();
                            billingManager.UpdateApplyTask(true);
                            return true;
                        }
                        else {
                            // Mode 23 returns before the finally block's reset on both success and
                            // failure, so its state is left for its own handler.
                            if (this.thMode_ == 23) {
                                return true;
                            }
                            if (this.thMode_ == 24) {
                                // Mode 24 gets arena opponents. For a replay, an empty list means
                                // the log has nothing left to show, and the form closes.
                                if (this.arenaLog_ != null) {
                                    if (this.arenaNewTeams_.Length == 0) {
                                        this.Push(LT("対戦データが見つかりません"));
                                        return base.Pop();
                                    }
                                    this.arenaTeams_ = this.arenaNewTeams_;
                                }
                                else {
                                    game.ArenaTeam currentTeam = null;
                                    // Remembers the opponent on screen so a refresh does not show
                                    // the same one first.
                                    if (this.arenaTeams_ != null && this.page_ < this.arenaTeams_.Length) {
                                        currentTeam = this.arenaTeams_[this.page_];
                                    }
                                    this.page_ = 0;
                                    // The list is replaced when it is new or the server returned
                                    // any teams. An empty answer keeps the old list.
                                    if (this.arenaTeams_ == null || this.arenaNewTeams_.Length > 0) {
                                        // When the old current team comes back first, it is
                                        // swapped with the last one. This needs at least 2 teams.
                                        if (currentTeam != null && this.arenaNewTeams_.Length >= 2 && this.arenaNewTeams_[0].friendId_ == currentTeam.friendId_) {
                                            game.ArenaTeam firstTeam = this.arenaNewTeams_[0];
                                            this.arenaNewTeams_[0] = this.arenaNewTeams_[this.arenaNewTeams_.Length - 1];
                                            this.arenaNewTeams_[this.arenaNewTeams_.Length - 1] = firstTeam;
                                        }
                                        this.arenaTeams_ = this.arenaNewTeams_;
                                        this.page_ = 0;
                                        // Test-only branch: randomly changes the list to exercise
                                        // edge cases.
                                        if (cfg.MyConfig.LTCHECK) {
                                            int check = global::main.Util.Random(3);
                                            if (check == 0) {
                                                this.arenaTeams_[0].score_ = 1000;
                                            }
                                            else if (check == 1) {
                                                this.arenaTeams_ = new game.ArenaTeam[0];
                                            }
                                            else if (check == 2) {
                                                this.arenaTeams_[0].exist_ = false;
                                            }
                                        }
                                    }
                                }
                                this.mode_ = 1;
                                this.frame_ = 0;
                            }
                            else if (this.thMode_ == 25) {
                                this.arenaRanking_ = this.arenaRankingNew_;
                                this.arenaRankingSucceed_ = true;
                            }
                        }
                    }
                    else if (this.thState_ == 3 && this.thMode_ != 19) {
                        if (this.thMode_ == 23) {
                            return true;
                        }
                        if (this.thMode_ == 7) {
                            return base.Push(system.form.FriendForm.MakeErrorDialog(Http.PopErrorText(), this.chara_.GetBelongTeamName(), system.friend.MyFriend.GetInstance()));
                        }
                        // In a medal shop the first connection failure shows the clerk's talk
                        // once; flag 65536 stops it from showing again.
                        if (this.thMode_ == 20 && (this.type_ == SubForm.TYPE_MEDAL_SHOP || this.type_ == SubForm.TYPE_MEDAL_SHOP2) && !service.Check(65536)) {
                            base.Push(MakeTalkForm(this.chara_.id_, system.BririlinText.LT("おっと…<br>本部との<co=60,100,200>通信に失敗</co>してしまいました。"), string.Empty));
                            base.Push(MakeTalkForm(this.chara_.id_, system.BririlinText.LT("電波や通信の状態を確認して<br>もう一回お店に来ると…"), string.Empty));
                            base.Push(MakeTalkForm(this.chara_.id_, system.BririlinText.LT("本来のステキな商品が陳列されますよ。"), string.Empty));
                            base.Push(MakeTalkForm(this.chara_.id_, system.BririlinText.LT("というわけで…<br>またお待ちしています。"), string.Empty));
                            service.On(65536);
                            if (this.type_ != SubForm.TYPE_MEDAL_SHOP && this.type_ != SubForm.TYPE_MEDAL_SHOP2) {
                                return base.Pop();
                            }
                            return true;
                        }
                        // Error code 210 for mode 22 shows the server's own text.
                        if (this.thMode_ == 22 && Http.PopErrorCode() == 210) {
                            return base.Push(MakeDialog(Http.PopErrorText()));
                        }
                        if (this.thMode_ == 20 && this.type_ != SubForm.TYPE_MEDAL_SHOP && this.type_ != SubForm.TYPE_MEDAL_SHOP2) {
                            return base.Pop();
                        }
                        if (this.thMode_ == 21) {
                            return base.Pop();
                        }
                        // Any other medal shop failure shows the billing error form.
                        if (this.type_ == SubForm.TYPE_MEDAL_SHOP || this.type_ == SubForm.TYPE_MEDAL_SHOP2) {
                            return base.Push(new SubForm(SubForm.TYPE_BILLING_ERR));
                        }
                        // A failed first arena load leaves nothing to show, so the plan closes.
                        // The error message is still pushed below.
                        if (this.thMode_ == 24 && this.arenaTeams_ == null) {
                            base.Pop();
                        }
                        // A UserException carries text meant for the player. Otherwise error code
                        // 0 gives a general message, code 2 the server text, and anything else a
                        // connection message.
                        if (this.thExp_ != null && this.thExp_ is SubForm.UserException) {
                            this.Push(this.thExp_.Message);
                            if (this.type_ == SubForm.TYPE_ARENA_PLAN) {
                                return base.Pop();
                            }
                        }
                        else if (Http.GetErrorCode() == 0) {
                            this.Push(LT("エラーが発生しました"));
                        }
                        else if (Http.GetErrorCode() == 2) {
                            this.Push(Http.GetErrorText());
                        }
                        else {
                            this.Push(LT("通信エラーが発生しました"));
                        }
                        if (this.thMode_ == 6) {
                            return base.Pop();
                        }
                        return true;
                    }
                }
                finally {
                    // Any finished job (success, failure or error) returns to idle, and its result
                    // is dropped so it cannot be applied twice. A running job (state 1) is left
                    // alone.
                    if (this.thState_ != 1) {
                        this.thResult_ = null;
                        this.thState_ = 0;
                    }
                }
            }
            // A queued jingle plays once and is cleared even when none was set.
            if (this.jingle_ != -1) {
                this.apdat_.PlayJingle(this.jingle_, 20);
            }
            this.jingle_ = -1;
            // Generic yes/no dialogs. A child dialog returning 0 means the player confirmed.
            if (this.type_ == TYPE_DIALOG || this.type_ == SubForm.TYPE_DIALOG_STAMINA || this.type_ == SubForm.TYPE_DIALOG_MONEY || this.type_ == TYPE_NO_MYMENU || this.type_ == SubForm.TYPE_DIALOG_INSTALL) {
                if (this.dialog_ != null) {
                    if (this.dialog_.result_ == 0) {
                        // Confirmed stamina refill: spends the medals of item 450 and runs its
                        // script. A script exception is swallowed so the medals and counts are
                        // still recorded.
                        if (this.type_ == SubForm.TYPE_DIALOG_STAMINA) {
                            data.ItemData staminaItem = this.apdat_.itemData_[450];
                            global::main.Counter.CountUp(global::main.Counter.Type.Stamina, staminaItem.GetMedalCost(), null);
                            this.apdat_.SubMedal(staminaItem.GetMedalCost(), 4, new int[0]);
                            try {
                                this.apdat_.ExecuteScript(staminaItem.execsScript_, true, null, null, 0);
                            }
                            catch (Exception) {
                            }
                            staminaItem.buyContinues_++;
                            staminaItem.buyNum_++;
                            staminaItem.lastBuyTime_ = global::main.AppData.GetTimeMillis();
                            // Medal shop items of category 9 go up in price after enough purchases
                            // in a row. Permanent raises add a share of the base cost, at least 1.
                            // Others multiply the current cost, again at least 1.
                            if (staminaItem.category_ == 9 && staminaItem.medalshopRaiseBuyNum_ != -1 && staminaItem.medalshopRaiseBuyNum_ <= staminaItem.buyContinues_) {
                                if (staminaItem.medalshopRaisePermanence_) {
                                    staminaItem.medalCost_ += global::main.AppData.ClampMin(staminaItem.medalshopBaseCost_ * 50 * staminaItem.medalshopRaiseRevise_ / 100 / 100, 1);
                                }
                                else {
                                    staminaItem.medalCost_ = global::main.AppData.ClampMin(staminaItem.medalCost_ * 200 * staminaItem.medalshopRaiseRevise_ / 100 / 100, 1);
                                }
                            }
                            staminaItem.RaisePrice();
                            return base.Pop();
                        }
                        // Confirmed medal purchase: charges value1_ medals and closes with result
                        // 1.
                        if (this.type_ == SubForm.TYPE_DIALOG_MONEY) {
                            global::main.Counter.CountUp(global::main.Counter.Type.Money, this.value1_, null);
                            this.apdat_.SubMedal(this.value1_, 4, new int[0]);
                            return this.Pop(1);
                        }
                    }
                    this.dialog_ = null;
                }
                // Selection wraps in both directions. Example: 2 buttons, select 1 + 1 gives 0.
                if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                    this.select_ = (this.select_ + 1) % this.selectButtons_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                    this.select_ = (this.select_ - 1 + this.selectButtons_.Length) % this.selectButtons_.Length;
                }
                else if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK) || (bririlin.common.cfg.Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))) {
                    // Stamina option 1 checks fullness and medal balance before asking. Short
                    // conditions close this dialog and open a message in its place.
                    if (this.type_ == SubForm.TYPE_DIALOG_STAMINA && this.select_ == 1) {
                        if ((int)this.apdat_.save_.ints[25] >= this.apdat_.GetStaminaMax()) {
                            base.Pop();
                            return this.Push(LT("スタミナが満タンです"));
                        }
                        data.ItemData staminaItem = this.apdat_.itemData_[450];
                        if (staminaItem.GetMedalCost() > this.apdat_.GetMedal()) {
                            base.Pop();
                            return base.Push(MakeMedalDialogInfo(LT("<0>が足りません", "青空ﾒﾀﾞﾙ"), staminaItem.GetMedalCost(), -1));
                        }
                        return this.Push(LT("<0>を<1>枚使って、\nスタミナを回復します", "青空ﾒﾀﾞﾙ\t" + this.apdat_.itemData_[450].GetMedalCost()), LT(SubForm.BUTTONSTR_HAI_IIE));
                    }
                    else if (this.type_ == SubForm.TYPE_DIALOG_MONEY && this.select_ == 1) {
                        if (this.value1_ > this.apdat_.GetMedal()) {
                            base.Pop();
                            return base.Push(MakeMedalDialogInfo(LT("<0>が足りません", "青空ﾒﾀﾞﾙ"), this.value1_, -1));
                        }
                        return this.Push(LT("<0>を<1>枚使って、\n購入します", "青空ﾒﾀﾞﾙ\t" + this.value1_), LT(SubForm.BUTTONSTR_HAI_IIE));
                    }
                    else {
                        // Install dialog option 0 opens the address held in object_.
                        if (this.type_ == SubForm.TYPE_DIALOG_INSTALL && this.select_ == 0) {
                            Canvas.OpenBrowser((string)this.object_);
                            return this.Pop(this.select_);
                        }
                        if (this.type_ == TYPE_NO_MYMENU && this.select_ == 0) {
                            Canvas.OpenBrowser(bririlin.common.cfg.Config.URL_SITE);
                        }
                        return this.Pop(this.select_);
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3)) {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_MAIN_MENU) {
                if (this.dialog_ != null) {
                    int dialogResult = this.dialog_.result_;
                    this.dialog_ = null;
                    if (dialogResult == -1) {
                        return this.apdat_.RemoveAllMenuForms();
                    }
                }
                int menuOffsetX = 81;
                // Flag ints[136] expires 115200000 ms (32 hours) after the time saved
                // in lngs[27].
                if ((int)this.apdat_.save_.ints[136] == 1 && global::main.AppData.GetTimeMillis() - (long)this.apdat_.save_.lngs[27] >= 115200000L) {
                    this.apdat_.save_.ints[136] = 0;
                }
                // FrameMenu returns {command, option} once an entry is chosen, otherwise null.
                int[] menu = this.FrameMenu();
                if (menu != null) {
                    int command = menu[0];
                    if (command == 10) {
                        base.Push(new SubForm(TYPE_CHARA_INFO));
                    }
                    else if (command == 17) {
                        return base.Push(new SubForm(TYPE_TEAM_MENU, this.x_ + menuOffsetX, this.y_ + 25 * this.select_));
                    }
                    else if (command == 14) {
                        // The hangar list needs at least one plane, unless the floor-edit flag is
                        // set; otherwise an explanation event runs.
                        if (this.apdat_.airplanes_.Size() == 0 && (int)this.apdat_.save_.ints[101] == 0) {
                            this.apdat_.ExecEvent(391);
                            return true;
                        }
                        base.Push(new SubForm(TYPE_AIRPLANE_LIST));
                    }
                    else if (command == 40) {
                        return base.Push(new SubForm(SubForm.TYPE_COMPOSE_MENU, this.x_ + menuOffsetX, this.y_ + 25 * this.select_));
                    }
                    else if (command == 11) {
                        // Returns false, not true, when there are no planes.
                        if (this.apdat_.airplanes_.Size() == 0) {
                            this.apdat_.ExecEvent(138);
                            return false;
                        }
                        SubForm planeForm = new SubForm(TYPE_FIELD_SELECT);
                        this.apdat_.Push(planeForm);
                    }
                    else if (command == 16) {
                        return base.Push(new SubForm(TYPE_ACTION_MENU, this.x_ + menuOffsetX, this.y_ + 25 * this.select_));
                    }
                    else if (command == 0) {
                        return base.Push(new SubForm(TYPE_SYSTEM_MENU, this.x_ + menuOffsetX, this.y_ + 25 * this.select_));
                    }
                    // Every other command closes the whole menu stack after pushing its form.
                    return this.apdat_.RemoveAllMenuForms();
                }
                if (this.apdat_.IsPushSoftLabel(7)) {
                    base.Push(new SubForm(TYPE_SAVE));
                    return this.apdat_.RemoveAllMenuForms();
                }
                // Talking to the guest is blocked for guest 19 while the pupil-select flag is on.
                if (this.canvas_.CheckKeyPulse(Canvas.KEY_CHECK)) {
                    if (this.select2_ == 19 && (int)this.apdat_.save_.ints[136] == 1) {
                        this.apdat_.ExecEvent(550, this.apdat_.characters_[this.select2_].name_);
                        return true;
                    }
                    game.room.RoomObject.TalkGuest(this.select2_);
                    this.apdat_.SetGuestChara(this.select2_, false);
                    this.apdat_.frmGame_.UpdateGuestObject();
                    this.apdat_.frmGame_.ResetOffscreen();
                    return true;
                }
                else if (this.canvas_.CheckKeyPulse(67108864)) {
                    game.room.RoomObject harvest = this.harvestPanel_.GetHarvest(this.selects_[0], this.selects_[1]);
                    if (harvest != null) {
                        harvest.Talk();
                    }
                }
                this.harvestPanel_.Update();
            }
            else if (this.type_ == TYPE_SYSTEM_MENU) {
                if (this.dialog_ != null) {
                    if (this.dialog_.result_ == 0) {
                        return this.formMan_.RemoveAllForms();
                    }
                    this.dialog_ = null;
                }
                int[] menu = this.FrameMenu();
                if (menu != null) {
                    int command = menu[0];
                    int option = menu[1];
                    if (command == 1) {
                        base.Push(new SubForm(TYPE_SAVE));
                    }
                    else if (command == 2) {
                        base.Push(new SubForm(TYPE_CONFIG));
                    }
                    else if (command == 3) {
                        base.Push(new SubForm(TYPE_MANUAL));
                    }
                    else if (command == 4) {
                        // The trial build stops before opening net rankings.
                        if (bririlin.common.cfg.Config.TRIAL_VERSION) {
                            return base.Push(MakeTalkForm(0, MyFormBase.LT("Netランキングは正式版でご利用頂けます!!"), null));
                        }
                        base.Push(new RankForm());
                    }
                    else if (command == 18) {
                        // Option 0 means the feature is not available yet.
                        if (option == 0) {
                            return this.Push(LT("この機能はまだ使えません"));
                        }
                        base.Push(system.friend.ui.FriendData.GetInstance().GetCurrentForm());
                    }
                    else {
                        if (command == 5) {
                            // Saves before the quit confirm, the return to title and the Sp form,
                            // so progress is on disk first.
                            this.apdat_.AutoSave();
                            this.dialog_ = MakeDialog(LT("ゲームを終了します"), SubForm.BUTTONSTR_HAI_IIE, 1);
                            return base.Push(this.dialog_);
                        }
                        if (command == 9) {
                            this.apdat_.AutoSave();
                            // Asks for a full reset of app data before changing to the title
                            // screen.
                            this.apdat_.reservedAllInit_ = true;
                            return this.formMan_.ChangeCurrentForm(this.apdat_.frmTitle_, false);
                        }
                        if (command == 36) {
                            this.apdat_.AutoSave();
                            SpForm form = new SpForm();
                            return base.Push(form);
                        }
                        if (command == 38) {
                            base.Push(new SubForm(SubForm.TYPE_ATTRIBUTE_CHART));
                        }
                    }
                    return this.apdat_.RemoveAllMenuForms();
                }
                if (this.apdat_.IsPushSoftLabel(11)) {
                    Canvas.OpenBrowser(bririlin.common.cfg.Config.URL_SITE);
                }
            }
            else if (this.type_ == TYPE_TEAM_MENU) {
                int[] menu = this.FrameMenu();
                if (menu != null) {
                    int command = menu[0];
                    int option = menu[1];
                    if (command == 19) {
                        base.Push(new SubForm(SubForm.TYPE_TEAM_INFO));
                    }
                    else if (command == 20) {
                        base.Push(new SubForm(SubForm.TYPE_BELONGINGS));
                    }
                    else if (command == 21) {
                        if (option == 0) {
                            return this.Push(LT("飛行機を所有していません"));
                        }
                        base.Push(new SubForm(TYPE_AIRPLANE_LIST));
                    }
                    else if (command == 24) {
                        base.Push(new SubForm(SubForm.TYPE_AIRPLANE_BOOKLIST));
                    }
                    else if (command == 43) {
                        base.Push(new SubForm(SubForm.TYPE_CREATURE_LIST));
                    }
                    else if (command == 37) {
                        base.Push(new SubForm(SubForm.TYPE_SE_BOOK));
                    }
                    return this.apdat_.RemoveAllMenuForms();
                }
            }
            else if (this.type_ == SubForm.TYPE_COMPOSE_MENU) {
                int[] menu = this.FrameMenu();
                if (menu != null) {
                    int command = menu[0];
                    int option = menu[1];
                    if (command == 41) {
                        if (option == 0) {
                            return this.Push(LT("飛行機を持っていません"));
                        }
                        base.Push(new SubForm(SubForm.TYPE_COMPOSE_PLANE_SELECT));
                    }
                    else if (command == 42) {
                        if (option == 0) {
                            return this.Push(LT("パーツを持っていません"));
                        }
                        base.Push(new SubForm(SubForm.TYPE_COMPOSE_PARTS_SELECT));
                    }
                    return this.apdat_.RemoveAllMenuForms();
                }
            }
            else if (this.type_ == TYPE_ACTION_MENU) {
                // Facilities menu. Option 0 means the player has no such facility; the floors of
                // kind 3 or kind 2 are listed or explained by events.
                int[] menu = this.FrameMenu();
                if (menu != null) {
                    int command = menu[0];
                    int option = menu[1];
                    if (option == 0) {
                        if (command == 22 || command == 23) {
                            game.room.HangarFloor[] floors = this.apdat_.hangar_.GetFloors(3, true);
                            if (floors.Length == 0) {
                                // No floor of that kind at all and floors that are all busy give
                                // different events.
                                if (this.apdat_.hangar_.GetFloorNum(3, false) <= 0) {
                                    this.apdat_.ExecEvent(245);
                                }
                                else {
                                    this.apdat_.ExecEvent(543);
                                }
                            }
                            else {
                                java.util.Vector floorList = new java.util.Vector();
                                for (int index = 0; index < floors.Length; index++) {
                                    floorList.AddElement(floors[index]);
                                }
                                SubForm floorForm = new SubForm(SubForm.TYPE_FLOOR_INFO);
                                floorForm.ary1_ = floorList;
                                base.Push(floorForm);
                                return this.apdat_.RemoveAllMenuForms();
                            }
                        }
                        else {
                            game.room.HangarFloor[] floors = this.apdat_.hangar_.GetFloors(2, true);
                            if (floors.Length == 0) {
                                if (this.apdat_.hangar_.GetFloorNum(2, false) <= 0) {
                                    this.apdat_.ExecEvent(321);
                                }
                                else {
                                    this.apdat_.ExecEvent(544);
                                }
                            }
                            else {
                                java.util.Vector floorList = new java.util.Vector();
                                for (int index = 0; index < floors.Length; index++) {
                                    floorList.AddElement(floors[index]);
                                }
                                SubForm floorForm = new SubForm(SubForm.TYPE_FLOOR_INFO);
                                floorForm.ary1_ = floorList;
                                base.Push(floorForm);
                                return this.apdat_.RemoveAllMenuForms();
                            }
                        }
                        return true;
                    }
                    // Option -1 means no valid target, so a message is shown in place of the list.
                    if (command == 15) {
                        if (option == -1) {
                            return this.Push(LT("改良可能なパーツがありません"));
                        }
                        base.Push(new SubForm(TYPE_REINFORCE_PARTS_SELECT));
                    }
                    else if (command == 22) {
                        if (option == -1) {
                            return this.Push(LT("解析可能なｱｲﾃﾑがありません"));
                        }
                        base.Push(new SubForm(SubForm.TYPE_ANALYZE));
                    }
                    else if (command == 23) {
                        base.Push(new SubForm(SubForm.TYPE_LVUP_TECHNOLOGY_LIST));
                    }
                    else if (command == 12) {
                        game.room.RoomObject.TalkRecruit();
                    }
                    else if (command == 39) {
                        if (option == -1) {
                            return this.Push(LT("使用可能なｱｲﾃﾑがありません"));
                        }
                        base.Push(new SubForm(SubForm.TYPE_USE_TOOL_SELECT));
                    }
                    return this.apdat_.RemoveAllMenuForms();
                }
            }
            else if (this.type_ == TYPE_SAVE_MENU) {
                if (this.dialog_ != null) {
                    if (this.dialog_.result_ == 0 || this.dialog_.type_ == SubForm.TYPE_CREATE_PC) {
                        return this.PopTitle();
                    }
                    this.dialog_ = null;
                }
                int[] menu = this.FrameMenu();
                if (menu == null && !this.Active()) {
                    // its 戻る took it off the screen
                    return this.BackTitle();
                }
                if (menu != null) {
                    int command = menu[0];
                    if (command == 6) {
                        this.result_ = 0;
                        return this.PopTitle();
                    }
                    if (command == 7) {
                        this.result_ = 1;
                        this.dialog_ = MakeDialog(LT("今のセーブデータに\n上書きされます"), SubForm.BUTTONSTR_HAI_IIE, 1);
                        return base.Push(this.dialog_);
                    }
                    if (command == 8) {
                        this.result_ = 2;
                        this.dialog_ = MakeDialog(LT("今のセーブデータは\n消えてしまいます"), SubForm.BUTTONSTR_HAI_IIE, 1);
                        return base.Push(this.dialog_);
                    }
                }
            }
            else if (this.type_ == TYPE_TALK) {
                // Talk window: a tap shows the whole text first, the next one moves on.
                this.textLay_.Frame();
                this.apdat_.resCom_.seb[42].Frame();
                this.frame_++;
                // Mode 1 is the closing animation: 11 frames, then the window closes.
                if (this.mode_ == 1) {
                    this.frame2_++;
                    if (this.frame2_ > 10) {
                        return base.Pop();
                    }
                    return true;
                }
                else if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK) || (bririlin.common.cfg.Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))) {
                    if (this.textLay_.IsEnd()) {
                        this.textIdx_++;
                        if (this.textIdx_ < this.textAry_.Length) {
                            this.textLay_.SetText(this.textAry_[this.textIdx_]);
                        }
                        else {
                            // When the lines run out, nextIndex_ chains to the next talk row, or
                            // closes at -1.
                            if (this.nextIndex_ == -1) {
                                return base.Pop();
                            }
                            string text = global::main.AppData.talks_[this.nextIndex_];
                            text = this.apdat_.Replace(text, this.talkArg_);
                            // Talk rows are tab-separated: chara, fallback chara, talk type, next
                            // index, then text lines. Example: "-1\t5\t0\t-1\tHi" speaks as chara
                            // 5 with one line.
                            string[] columns = StringUtil.Split(text, "\t");
                            int charaIndex = java.lang.JInteger.ParseInt(columns[0]);
                            // Speaker fallback order: column 0, then column 1, then the saved
                            // chara, then 0.
                            if (charaIndex == -1) {
                                charaIndex = java.lang.JInteger.ParseInt(columns[1]);
                            }
                            if (charaIndex == -1) {
                                charaIndex = (int)this.apdat_.save_.ints[6];
                            }
                            if (charaIndex == -1) {
                                charaIndex = 0;
                            }
                            this.humanCharaIndex_ = charaIndex;
                            this.talkType_ = java.lang.JInteger.ParseInt(columns[2]);
                            this.nextIndex_ = java.lang.JInteger.ParseInt(columns[3]);
                            // Talk types 99 and 0 switch to type 2 when the chara index is 10000
                            // or higher.
                            if (this.talkType_ == 99 || this.talkType_ == 0) {
                                if (charaIndex >= 10000) {
                                    this.talkType_ = 2;
                                }
                            }
                            this.textAry_ = new string[columns.Length - 4];
                            java.lang.JSystem.Arraycopy(columns, 4, this.textAry_, 0, columns.Length - 4);
                            this.textIdx_ = 0;
                            this.textLay_.SetText(this.textAry_[this.textIdx_]);
                        }
                    }
                    else {
                        this.textLay_.Flush();
                    }
                }
            }
            else if (this.type_ == TYPE_EVENT) {
                // Debug key jumps the opening animation to its last frame.
                if (bririlin.common.cfg.Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)) {
                    this.frame_ = 17;
                }
                // Input is taken only after frame 17, once the opening animation has played.
                if (this.frame_ >= 17) {
                    this.apdat_.resCom_.seb[42].Frame();
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK) || (bririlin.common.cfg.Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))) {
                        this.page_++;
                        if (this.page_ < this.eventIds_.Length) {
                            try {
                                this.SetEvent(this.page_);
                            }
                            catch (Exception ex) {
                                if (bririlin.common.cfg.Config.PRINT) {
                                    Log.Info(ex);
                                }
                                return base.Pop();
                            }
                        }
                        else {
                            return base.Pop();
                        }
                    }
                }
            }
            else if (this.type_ == TYPE_CONFIG) {
                // Config screen. CONFIG_VALUE_REVERSE entries store the opposite of what is shown,
                // so the value is flipped on read and flipped back on write.
                this.frame_ = (this.frame_ + 1) % 20;
                if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                    this.select_ = (this.select_ - 1 + SubForm.CONFIG_NAMES.Length) % SubForm.CONFIG_NAMES.Length;
                }
                if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                    this.select_ = (this.select_ + 1) % SubForm.CONFIG_NAMES.Length;
                }
                int configValue = this.GetTouchValue(SubForm.CONFIG_VALUES[this.select_], 0);
                if (SubForm.CONFIG_VALUE_REVERSE[this.select_]) {
                    configValue = (configValue + 1) % 2;
                }
                // Config row 3 is orientation. Stored -1 shows as 0 (off); any real orientation
                // shows as 1.
                if (this.select_ == 3) {
                    if (configValue == -1) {
                        configValue = 0;
                    }
                    else {
                        configValue = 1;
                    }
                }
                // The change is written only when the shown value moved. Example: max 3 and left
                // from 0 gives 2.
                int previousValue = configValue;
                if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                    configValue = (configValue - 1 + SubForm.CONFIG_VALUE_MAX[this.select_]) % SubForm.CONFIG_VALUE_MAX[this.select_];
                }
                if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                    configValue = (configValue + 1) % SubForm.CONFIG_VALUE_MAX[this.select_];
                }
                if (previousValue != configValue) {
                    if (SubForm.CONFIG_VALUE_REVERSE[this.select_]) {
                        configValue = (configValue + 1) % 2;
                    }
                    // Turning row 3 on stores the device's current orientation, not a literal 1.
                    if (this.select_ == 3) {
                        if (configValue == 0) {
                            configValue = -1;
                        }
                        else {
                            configValue = this.app_.GetOrientation();
                        }
                    }
                    this.SetTouchValue(SubForm.CONFIG_VALUES[this.select_], configValue);
                }
                system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
                system.billing.ui.BillingItem item = billing.GetItem(0);
                // On the billing row, an item in state 0 opens its purchase form.
                if (SubForm.CONFIG_VALUES[this.select_] == 720896 && item.GetState() == 0 && this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                    SubForm billingForm = new SubForm(SubForm.TYPE_BUY_BILLING_ITEM);
                    billingForm.billingItem_ = item;
                    return base.Push(billingForm);
                }
                // Save failures are logged only; the screen closes anyway.
                if (this.apdat_.IsPushSoftLabel(3)) {
                    try {
                        this.apdat_.SaveSystem();
                    }
                    catch (Exception ex) {
                        if (bririlin.common.cfg.Config.PRINT) {
                            Log.Info(ex);
                        }
                    }
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_MANUAL) {
                this.frame_ = (this.frame_ + 1) % 20;
                this.frame2_ = (this.frame2_ + 1) % int.MaxValue;
                // Manual page 0 has a two-item selector; item 1 opens the attribute chart.
                if (this.page_ == 0) {
                    int count = 2;
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                        this.select_ = (this.select_ - 1 + count) % count;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                        this.select_ = (this.select_ + 1 + count) % count;
                    }
                    if (this.select_ == 1 && this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        return base.Push(new SubForm(SubForm.TYPE_ATTRIBUTE_CHART));
                    }
                }
                int previousPage = this.page_;
                // The confirm key also moves to the next page. Pages wrap both ways.
                if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK) || this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                    this.page_ = (this.page_ + 1) % this.apdat_.manualTexts_.Length;
                }
                if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                    this.page_ = (this.page_ - 1 + this.apdat_.manualTexts_.Length) % this.apdat_.manualTexts_.Length;
                }
                if (previousPage != this.page_) {
                    this.textLay_.SetText(this.apdat_.manualTexts_[this.page_]);
                    this.textLay_.Flush();
                }
                if (this.apdat_.IsPushSoftLabel(3, 1048576)) {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_SAVE) {
                // Save screen. Saving waits one frame in state 1 so the "saving" screen is drawn
                // first, and the text shows success or the failure reason.
                if (this.saveState_ == 0) {
                    this.saveState_ = 1;
                }
                else if (this.saveState_ == 1) {
                    try {
                        this.apdat_.SaveGame(false, true);
                        this.text_ = LT("ゲームセーブ完了");
                    }
                    catch (Exception ex) {
                        if (bririlin.common.cfg.Config.PRINT) {
                            Log.Info(ex);
                        }
                        // The failure text includes the line reached during the save and the
                        // exception.
                        this.text_ = LT("セーブに失敗しました【<0>】<1>", global::main.AppData.saveLine_ + "\t" + ex);
                    }
                    this.saveState_ = 2;
                }
                else if (this.saveState_ == 2 && this.apdat_.IsPushSoftLabel(3, 1048576)) {
                    return base.Pop();
                }
            }
            else {
                if (this.type_ == SubForm.TYPE_AUTO_SAVE) {
                    this.apdat_.AutoSave();
                    return base.Pop();
                }
                // Tutorial pages: finishing or skipping counts one more view in the save.
                if (this.type_ == TYPE_NEWS) {
                    this.frame_ = (this.frame_ + 1) % 20;
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        this.page_ = (this.page_ - 1 + this.pagesNum_) % this.pagesNum_;
                    }
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        this.page_ = (this.page_ + 1 + this.pagesNum_) % this.pagesNum_;
                    }
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK) || (bririlin.common.cfg.Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))) {
                        this.page_++;
                        if (this.page_ >= this.pagesNum_) {
                            this.apdat_.save_.ints[108]++;
                            return base.Pop();
                        }
                    }
                    if (this.apdat_.IsPushSoftLabel(3)) {
                        this.apdat_.save_.ints[108]++;
                        return base.Pop();
                    }
                }
                else if (this.type_ == TYPE_WAIT) {
                    // Timed form: closes when value1_ counts down to 0.
                    this.value1_--;
                    if (this.value1_ <= 0) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == TYPE_CHARA_INFO || this.type_ == TYPE_PILOT_SELECT || this.type_ == SubForm.TYPE_CHARA_JOB || this.type_ == TYPE_CHARA_RECRUIT || this.type_ == TYPE_CHARA_LAYOFF || this.type_ == SubForm.TYPE_MERCENARY_EXPIRED || this.type_ == SubForm.TYPE_PUPIL_SELECT || this.type_ == SubForm.TYPE_PUPIL_DELETE || this.type_ == SubForm.TYPE_USE_TOOL_CHARA || this.type_ == SubForm.TYPE_ARENA_CHARA_INFO) {
                    if (this.dialog_ != null) {
                        // Confirmed layoff: removes the character and runs its farewell. Type 4
                        // uses event 304; otherwise the own script, or one of ten events by id mod
                        // 10.
                        if (this.dialog_.dialogId_ == SubForm.DLGID_LAYOFF) {
                            if (this.dialog_.result_ == 0) {
                                data.Character character = this.apdat_.characters_[this.list1_[this.page_]];
                                this.apdat_.Layoff(character);
                                this.apdat_.save_.ints[6] = character.id_;
                                if (character.type_ == 4) {
                                    this.apdat_.ExecEvent(304);
                                }
                                else if (character.layoffScript_ != null && character.layoffScript_.Length > 0) {
                                    this.apdat_.ExecuteScript(character.layoffScript_, true, null, null, 0);
                                }
                                else {
                                    this.apdat_.ExecEvent(410 + character.id_ % 10);
                                }
                                // After a removal the page is clamped, and an empty list closes
                                // the screen.
                                this.list1_ = global::main.Util.ArrayRemove<int>(this.list1_, this.page_);
                                if (this.list1_.Length == 0) {
                                    return base.Pop();
                                }
                                this.page_ = global::main.AppData.ClampMax(this.page_, this.list1_.Length - 1);
                            }
                        }
                        else if (this.dialog_.type_ == SubForm.TYPE_CHARA_COMMAND_MENU) {
                            data.Character character = this.apdat_.characters_[this.list1_[this.page_]];
                            if (this.dialog_.result_ == 44) {
                                this.dialog_ = new SubForm(TYPE_JOB_SELECT);
                                this.dialog_.chara_ = character;
                                return base.Push(this.dialog_);
                            }
                            if (this.dialog_.result_ == 27) {
                                this.dialog_ = MakeDialog(LT("<0>さんを\n解雇します", character.name_), LT(SubForm.BUTTONSTR_HAI_IIE), 1);
                                this.dialog_.dialogId_ = SubForm.DLGID_LAYOFF;
                                return base.Push(this.dialog_);
                            }
                        }
                        else if (this.dialog_.type_ == TYPE_EQUIP_SKILL) {
                            data.Character character = this.apdat_.characters_[this.list1_[this.page_]];
                            // Skill slot result -99 clears the slot; -1 is a cancel and leaves it
                            // unchanged.
                            if (this.dialog_.result_ == -99) {
                                character.equipSkill_[this.scrollSelect_] = -1;
                            }
                            else if (this.dialog_.result_ != -1) {
                                character.equipSkill_[this.scrollSelect_] = (short)this.dialog_.result_;
                            }
                        }
                        else if (this.dialog_.type_ == SubForm.TYPE_EQUIP_ITEM) {
                            data.Character character = this.apdat_.characters_[this.list1_[this.page_]];
                            if (this.dialog_.result_ != -1) {
                                if (this.dialog_.result_ == -99) {
                                    character.Equip(null, this.scrollSelect_);
                                }
                                else {
                                    character.Equip(this.apdat_.items_[this.dialog_.result_], this.scrollSelect_);
                                }
                            }
                        }
                        else if (this.type_ == SubForm.TYPE_PUPIL_SELECT) {
                            if (this.dialog_.result_ == 0) {
                                this.chara_ = this.apdat_.characters_[this.list1_[this.page_]];
                                return this.Pop(1);
                            }
                        }
                        else if (this.type_ == SubForm.TYPE_PUPIL_DELETE) {
                            if (this.dialog_.result_ == 0) {
                                this.chara_ = this.apdat_.characters_[this.list1_[this.page_]];
                                return this.Pop(1);
                            }
                        }
                        else if (this.type_ == SubForm.TYPE_MERCENARY_EXPIRED) {
                            // Renewal confirmed: the renewal is done in a job, so the dialog is
                            // cleared first to stop it firing again.
                            if (this.dialog_.result_ == 0) {
                                this.ThreadStart(5, null);
                                this.dialog_ = null;
                                return true;
                            }
                        }
                        else if (this.type_ == TYPE_CHARA_RECRUIT) {
                            // Signing goes ahead after a confirm (0) or a pick from a layoff list
                            // (not -1). Cancelling a layoff and closing a pilot list both replay
                            // event 216.
                            bool contract = false;
                            if (this.dialog_.type_ == TYPE_CHARA_LAYOFF) {
                                if (this.dialog_.result_ != -1) {
                                    contract = true;
                                }
                                else {
                                    this.apdat_.ExecEvent(216);
                                }
                            }
                            else if (this.dialog_.type_ == TYPE_CHARA_INFO) {
                                this.apdat_.ExecEvent(216);
                            }
                            else if (this.dialog_.result_ == 0) {
                                contract = true;
                            }
                            if (contract) {
                                this.ThreadStart(5, null);
                                this.dialog_ = null;
                                return true;
                            }
                        }
                        else if (this.type_ == TYPE_CHARA_LAYOFF) {
                            if (this.dialog_.result_ == 0) {
                                data.Character character = this.apdat_.characters_[this.list1_[this.page_]];
                                this.apdat_.Layoff(character);
                                this.apdat_.save_.ints[6] = character.id_;
                                if (character.layoffScript_ != null && character.layoffScript_.Length > 0) {
                                    this.apdat_.ExecuteScript(character.layoffScript_, true, null, null, 0);
                                }
                                else {
                                    this.apdat_.ExecEvent(410 + character.id_ % 10);
                                }
                                // arg1_ 1 means opened to make room for signing, so one layoff
                                // closes it with result 1.
                                if (this.arg1_ == 1) {
                                    return this.Pop(1);
                                }
                                this.list1_ = global::main.Util.ArrayRemove<int>(this.list1_, this.page_);
                                if (this.list1_.Length == 0) {
                                    return base.Pop();
                                }
                                this.page_ = global::main.AppData.ClampMax(this.page_, this.list1_.Length - 1);
                            }
                        }
                        else if (this.type_ != TYPE_JOB_SELECT) {
                            if (this.dialog_.type_ == SubForm.TYPE_CHARA_JOB && this.dialog_.result_ != -1) {
                                data.Character character = this.apdat_.characters_[this.list1_[this.page_]];
                                // After a job change, a character that can no longer change jobs
                                // leaves the list.
                                if (!character.CheckJobChange()) {
                                    this.list1_ = global::main.Util.ArrayRemove<int>(this.list1_, this.page_);
                                    this.page_ = global::main.AppData.ClampMax(this.page_, this.list1_.Length - 1);
                                    if (this.list1_.Length == 0) {
                                        return this.Pop(1);
                                    }
                                }
                            }
                        }
                        this.dialog_ = null;
                        // A pushed child may have covered this form; input waits until it is on
                        // top again.
                        if (!this.Active()) {
                            return true;
                        }
                    }
                    // Tool use animation: effects start 15 frames in. The sound depends on whether
                    // anything changed.
                    if (this.type_ == SubForm.TYPE_USE_TOOL_CHARA && this.mode_ == 1) {
                        this.frame3_++;
                        int effectFrame = this.frame3_ - 15;
                        if (effectFrame >= 0) {
                            if (effectFrame == 0) {
                                if (this.qlist1_.Length > 0) {
                                    this.apdat_.PlaySe(6);
                                }
                                else {
                                    this.apdat_.PlaySe(7);
                                }
                            }
                            bool finished = true;
                            for (int index = 0; index < this.qlist1_.Length; index++) {
                                if (this.qlist1_[index][1] != 0) {
                                    finished = false;
                                }
                            }
                            if (finished) {
                                this.switch1_ = true;
                            }
                            for (int index = 0; index < this.qlist1_.Length; index++) {
                                int[] effect = this.qlist1_[index];
                                if (effect[0] == -1) {
                                    // Energy refills by a tenth of max each frame, at least 1, and
                                    // never past the remaining amount or the max. Example: max 95
                                    // gives steps of 9.
                                    int amount = global::main.AppData.ClampMin(this.chara_.GetEnergyMax() / 10, 1);
                                    amount = global::main.AppData.ClampMax(amount, effect[1]);
                                    this.chara_.energy_ = global::main.AppData.ClampMax(this.chara_.energy_ + amount, this.chara_.GetEnergyMax());
                                    effect[1] -= amount;
                                }
                                else if (effect[0] == -2) {
                                    // Aura rises by 1 every 5 frames; statuses by 1 every 2
                                    // frames.
                                    if (effectFrame % 5 == 0) {
                                        int amount = global::main.AppData.ClampMax(effect[1], 1);
                                        if (amount > 0) {
                                            this.chara_.AddAura(amount);
                                        }
                                        effect[1] -= amount;
                                    }
                                }
                                else if (effectFrame % 2 == 0) {
                                    int amount = global::main.AppData.ClampMax(effect[1], 1);
                                    this.chara_.status_[effect[0]] += (short)amount;
                                    effect[1] -= amount;
                                }
                            }
                        }
                        // Closing is allowed only once every effect has reached 0.
                        if (this.switch1_ && this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                            return base.Pop();
                        }
                        return true;
                    }
                    else {
                        int pageMove = 0;
                        if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                            pageMove = -1;
                        }
                        else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                            pageMove = 1;
                        }
                        if (pageMove != 0) {
                            int previousPage = this.page_;
                            // Page wraps. The extra Length keeps -1 from going negative in %.
                            this.page_ = (this.page_ + pageMove + this.list1_.Length) % this.list1_.Length;
                            if (previousPage != this.page_) {
                                this.frame2_ = 0;
                            }
                        }
                        int previousScroll = this.scrollValue_;
                        if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                            this.scrollValue_ = (this.scrollValue_ - 1 + this.tabs_.Length) % this.tabs_.Length;
                        }
                        else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                            this.scrollValue_ = (this.scrollValue_ + 1 + this.tabs_.Length) % this.tabs_.Length;
                        }
                        if (this.scrollValue_ != previousScroll) {
                            this.frame2_ = 0;
                            this.scrollSelect_ = 0;
                        }
                        data.Character character = null;
                        int contractCost = 0;
                        // Type 16 takes the character and fee from the recruit data pack; other
                        // types use list1_.
                        if (this.type_ == TYPE_CHARA_RECRUIT) {
                            game.DataPack dataPack = (game.DataPack)this.ary1_.ElementAt(this.page_);
                            character = dataPack.GetChara();
                            contractCost = dataPack.opt_[0];
                        }
                        else if (this.list1_[this.page_] != -1) {
                            character = this.apdat_.characters_[this.list1_[this.page_]];
                        }
                        // The first time a pilot can change jobs, a one-off event explains it.
                        if (this.type_ == TYPE_CHARA_INFO && character != null && character.CheckJobChange() && !this.apdat_.CheckAlreadyEvent(463)) {
                            this.apdat_.ExecEvent(463, character.name_);
                            return true;
                        }
                        // Energy for every listed character is updated each frame so the shown
                        // values stay current.
                        for (int index = 0; index < this.list1_.Length; index++) {
                            if (this.list1_[index] != -1) {
                                this.apdat_.characters_[this.list1_[index]].UpdateEnergy();
                            }
                        }
                        if (this.type_ == SubForm.TYPE_USE_TOOL_CHARA) {
                            this.chara_ = this.apdat_.characters_[this.list1_[this.page_]];
                        }
                        int tab = this.tabs_[this.scrollValue_];
                        if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                            if (this.type_ == SubForm.TYPE_ARENA_CHARA_INFO) {
                            }
                            else if (this.type_ == TYPE_CHARA_RECRUIT) {
                                if (!this.apdat_.CheckMoney((long)contractCost)) {
                                    return this.Push(LT("契約金が不足しています"));
                                }
                                // A full mercenary roster opens a layoff list in layoff-to-sign
                                // mode (arg1_ 1).
                                if (this.apdat_.GetMercenaryNum() >= this.apdat_.GetMercenaryMax()) {
                                    this.apdat_.ExecEvent(215, character.name_);
                                    this.dialog_ = new SubForm(TYPE_CHARA_LAYOFF);
                                    this.dialog_.arg1_ = 1;
                                    return base.Push(this.dialog_);
                                }
                                return this.Push(LT("<0>さんと\n契約します", character.name_), LT(SubForm.BUTTONSTR_HAI_IIE));
                            }
                            else if (this.type_ == SubForm.TYPE_MERCENARY_EXPIRED) {
                                if (!this.apdat_.CheckMoney((long)this.value1_)) {
                                    return this.Push(LT("契約金が不足しています"));
                                }
                                this.dialog_ = MakeDialog(LT("傭兵契約を更新します"), LT(SubForm.BUTTONSTR_HAI_IIE));
                                return base.Push(this.dialog_);
                            }
                            else if (this.type_ == TYPE_CHARA_LAYOFF) {
                                return this.Push(LT("<0>さんを\n解約します", character.name_), LT(SubForm.BUTTONSTR_HAI_IIE), 1);
                            }
                            else if (this.type_ == TYPE_CHARA_INFO && this.arg1_ == 1) {
                            }
                            else if (this.type_ == SubForm.TYPE_PUPIL_SELECT) {
                                if (this.apdat_.GetPupil() == null) {
                                    return this.Push(LT("<co=60,100,200><0></co>さんを\n呼び戻します", this.apdat_.characters_[this.list1_[this.page_]].name_), LT(SubForm.BUTTONSTR_HAI_IIE));
                                }
                                return this.Push(LT("<co=60,100,200><0></co>さんと\n<1>さんを交代します", this.apdat_.characters_[this.list1_[this.page_]].name_ + "\t" + this.apdat_.GetPupil().name_), LT(SubForm.BUTTONSTR_HAI_IIE));
                            }
                            else if (this.type_ == SubForm.TYPE_PUPIL_DELETE) {
                                return this.Push(LT("<co=60,100,200><0></co>さんの\n登録を削除します", this.apdat_.characters_[this.list1_[this.page_]].name_), LT(SubForm.BUTTONSTR_HAI_IIE), 1);
                            }
                            else if (this.type_ == SubForm.TYPE_USE_TOOL_CHARA) {
                                this.mode_ = 1;
                                this.frame3_ = 0;
                                // Using a tool takes one from stock at once, before the animation
                                // plays.
                                this.itemData_.AddStock(-1L);
                                int[] toolUseEffect = this.itemData_.toolUseEffect_;
                                int effectType = toolUseEffect[0];
                                int amount = toolUseEffect[1];
                                // A third entry gives a range: amount is min plus a random
                                // 0..(max-min).
                                if (2 < toolUseEffect.Length) {
                                    amount += global::main.Util.Random(toolUseEffect[2] - toolUseEffect[1] + 1);
                                }
                                List<int[]> effects = new List<int[]>();
                                if (0 <= effectType && effectType <= 5) {
                                    int status = toolUseEffect[0];
                                    if (2 < toolUseEffect.Length) {
                                        // For statuses 0-5 a roll below 10 gives the minimum, a
                                        // roll at or above 90 the maximum,
                                        // and in between a linear share.
                                        int roll = global::main.Util.Random(100);
                                        if (roll < 10) {
                                            amount = toolUseEffect[1];
                                        }
                                        else if (roll >= 90) {
                                            amount = toolUseEffect[2];
                                        }
                                        else {
                                            amount = toolUseEffect[1] + (roll - 10) * (toolUseEffect[2] - toolUseEffect[1]) / 80;
                                        }
                                    }
                                    effects.Add(new int[] { status, amount, amount });
                                }
                                else if (effectType == 6) {
                                    // The energy tool fills up to max; a full character gets no
                                    // effect entry.
                                    amount = (int)(this.chara_.GetEnergyMax() - this.chara_.energy_);
                                    if (amount > 0) {
                                        effects.Add(new int[] { -1, amount, amount });
                                    }
                                }
                                else if (effectType == 7) {
                                    // Aura gain is capped so the level never goes past 9.
                                    amount = global::main.AppData.ClampMax(amount, 9 - this.chara_.auraLevel_);
                                    if (amount > 0) {
                                        effects.Add(new int[] { -2, amount, amount });
                                    }
                                }
                                this.qlist1_ = effects.ToArray();
                                // Snapshots 8 statuses before the effects, so the screen can show
                                // the gains.
                                this.list2_ = new int[8];
                                for (int status = 0; status < this.list2_.Length; status++) {
                                    this.list2_[status] = this.chara_.GetStatus(status);
                                }
                                return true;
                            }
                            else if (this.type_ == SubForm.TYPE_CHARA_JOB) {
                                int nextJobLevel = character.GetNextJobLevel();
                                if (nextJobLevel != -1 && character.level_ >= nextJobLevel) {
                                    this.dialog_ = new SubForm(TYPE_JOB_SELECT);
                                    this.dialog_.chara_ = character;
                                    return base.Push(this.dialog_);
                                }
                            }
                            else if (tab == 0 || tab == 1) {
                                if (this.type_ == TYPE_CHARA_INFO) {
                                    if (this.select2_ == 0) {
                                        SubForm skillForm = new SubForm(TYPE_ACQUIRE_SKILL);
                                        skillForm.chara_ = character;
                                        return base.Push(skillForm);
                                    }
                                    this.dialog_ = new SubForm(SubForm.TYPE_TRAINING);
                                    this.dialog_.chara_ = character;
                                    return base.Push(this.dialog_);
                                }
                                else if (this.type_ == TYPE_PILOT_SELECT) {
                                    // A mercenary with no sorties left cannot be picked.
                                    if (character.IsMercenary() && character.GetSortieRemain() <= 0) {
                                        return this.Push(LT("出撃可能回数が\n残っていません"));
                                    }
                                    this.chara_ = character;
                                    return this.Pop(this.chara_.id_);
                                }
                            }
                            else if (tab == 2) {
                                if (character.IsMercenary()) {
                                    return this.Push(LT("傭兵のスキルは変更出来ません"));
                                }
                                SubForm skillForm = new SubForm(TYPE_ACQUIRE_SKILL);
                                skillForm.chara_ = character;
                                return base.Push(skillForm);
                            }
                        }
                        else {
                            if (this.apdat_.IsPushSoftLabel(3)) {
                                if (this.type_ == SubForm.TYPE_MERCENARY_EXPIRED) {
                                    return this.Push(LT("<0>さんとの\n契約を終了します", character.name_));
                                }
                                if (this.type_ == SubForm.TYPE_PUPIL_SELECT || this.type_ == SubForm.TYPE_PUPIL_DELETE) {
                                    this.chara_ = this.apdat_.characters_[this.list1_[this.page_]];
                                }
                                return base.Pop();
                            }
                            if (this.apdat_.IsPushSoftLabel(35)) {
                                this.apdat_.save_.ints[6] = character.id_;
                                this.apdat_.ExecEvent(219, character.name_);
                                this.apdat_.Layoff(character);
                                return base.Pop();
                            }
                            if (this.apdat_.IsPushSoftLabel(34)) {
                                this.apdat_.ExecEvent(217);
                                this.dialog_ = new SubForm(TYPE_CHARA_INFO);
                                this.dialog_.arg1_ = 1;
                                return base.Push(this.dialog_);
                            }
                            if (this.apdat_.IsPushSoftLabel(42)) {
                                this.dialog_ = new SubForm(SubForm.TYPE_CHARA_COMMAND_MENU, 0, this.view_.GetGameHeight());
                                this.dialog_.chara_ = character;
                                return base.Push(this.dialog_);
                            }
                            if (this.canvas_.CheckKeyPulse(Canvas.KEY_CHECK)) {
                                if (!character.IsMercenary()) {
                                    if (tab == 0) {
                                        this.dialog_ = new SubForm(TYPE_EQUIP_SKILL);
                                        this.dialog_.chara_ = character;
                                        if (character.equipSkill_[this.scrollSelect_] != -1) {
                                            this.dialog_.skill_ = this.apdat_.skillData_[(int)character.equipSkill_[this.scrollSelect_]];
                                        }
                                        return base.Push(this.dialog_);
                                    }
                                    if (tab == 1) {
                                        this.dialog_ = new SubForm(SubForm.TYPE_EQUIP_ITEM);
                                        this.dialog_.chara_ = character;
                                        this.dialog_.item_ = character.equips_[this.scrollSelect_];
                                        this.dialog_.arg1_ = this.scrollSelect_;
                                        return base.Push(this.dialog_);
                                    }
                                }
                            }
                            else if (this.apdat_.IsPushSoftLabel(15)) {
                                // Soft label 15 closes with -99, the "remove" result for callers.
                                return this.Pop(-99);
                            }
                        }
                    }
                }
                else if (this.type_ == TYPE_CHARALIST) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.type_ == TYPE_CHARA_INFO && this.dialog_.result_ == 0) {
                            return base.Pop();
                        }
                        // Reopens the list at the row the detail view was last on.
                        this.select_ = this.dialog_.page_;
                        this.ScrollUpdate(this.list1_.Length, 6);
                        this.dialog_ = null;
                    }
                    this.ScrollControl(this.list1_.Length, 6);
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
                    }
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        this.dialog_ = new SubForm(TYPE_CHARA_INFO);
                        this.dialog_.list1_ = this.list1_;
                        this.dialog_.page_ = this.select_;
                        this.dialog_.arg1_ = this.arg1_;
                        this.dialog_.arg2_ = -1;
                        return base.Push(this.dialog_);
                    }
                    if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == SubForm.TYPE_RECRUIT_LIST) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.type_ == TYPE_CHARA_INFO) {
                            this.apdat_.ExecEvent(216);
                        }
                        else if (this.dialog_.type_ == TYPE_CHARA_RECRUIT) {
                            if (this.ary1_.Size() == 0) {
                                return base.Pop();
                            }
                            this.select_ = this.dialog_.page_;
                            this.ScrollUpdate(this.ary1_.Size(), 6);
                        }
                        else if (this.dialog_.result_ == 0) {
                            return base.Pop();
                        }
                        this.dialog_ = null;
                    }
                    this.ScrollControl(this.ary1_.Size(), 6);
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
                    }
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        this.dialog_ = new SubForm(TYPE_CHARA_RECRUIT);
                        this.dialog_.ary1_ = this.ary1_;
                        this.dialog_.page_ = this.select_;
                        return base.Push(this.dialog_);
                    }
                    if (this.apdat_.IsPushSoftLabel(20)) {
                        return this.Push(LT("契約を終了します"), LT(SubForm.BUTTONSTR_HAI_IIE));
                    }
                    if (this.apdat_.IsPushSoftLabel(34)) {
                        this.apdat_.ExecEvent(217);
                        this.dialog_ = new SubForm(TYPE_CHARA_INFO);
                        this.dialog_.arg1_ = 1;
                        return base.Push(this.dialog_);
                    }
                }
                else if (this.type_ == SubForm.TYPE_PUPIL_SELECT_LIST || this.type_ == SubForm.TYPE_PUPIL_DELETE_LIST) {
                    if (this.dialog_ != null) {
                        data.Character newPupil = null;
                        bool created = false;
                        // New pupil: takes the highest free pupil number from 0-2 (the loop keeps
                        // the last free one) and fills the trailing -1 slot.
                        if (this.dialog_.type_ == SubForm.TYPE_CREATE_PUPIL && this.dialog_.result_ != -1) {
                            int pupilNumber = -1;
                            for (int number = 0; number < 3; number++) {
                                bool vacant = true;
                                for (int index = 0; index < this.apdat_.pupilList_.Size(); index++) {
                                    data.Character pupil = (data.Character)this.apdat_.pupilList_.ElementAt(index);
                                    if (pupil.pupilNumber_ == number) {
                                        vacant = false;
                                        break;
                                    }
                                }
                                if (vacant) {
                                    pupilNumber = number;
                                }
                            }
                            this.apdat_.AddNewCharacter(this.dialog_.chara_);
                            newPupil = this.dialog_.chara_;
                            newPupil.energy_ = 0;
                            newPupil.pupilNumber_ = pupilNumber;
                            this.apdat_.pupilList_.AddElement(newPupil);
                            created = true;
                            this.list1_[this.list1_.Length - 1] = newPupil.id_;
                            // A new empty slot is added while fewer than 3 pupils exist.
                            if (this.apdat_.pupilList_.Size() < 3) {
                                this.list1_ = global::main.Util.ArrayExpand(this.list1_, this.list1_.Length + 1, -1);
                            }
                            this.select_ = this.list1_.Length - 1;
                        }
                        else if (this.dialog_.type_ == SubForm.TYPE_PUPIL_SELECT) {
                            if (this.dialog_.result_ != -1) {
                                newPupil = this.dialog_.chara_;
                            }
                            int found = global::main.Util.Search(this.list1_, this.dialog_.chara_.id_, 0, -1);
                            if (found != -1) {
                                this.select_ = found;
                            }
                        }
                        else if (this.dialog_.type_ == SubForm.TYPE_PUPIL_DELETE) {
                            data.Character deleted = this.dialog_.chara_;
                            if (this.dialog_.result_ != -1) {
                                this.apdat_.save_.ints[6] = deleted.id_;
                                this.apdat_.ExecEvent(306, deleted.name_);
                                // Deleting an employed pupil (state 2) lays them off first.
                                if (deleted.state_ == 2) {
                                    this.apdat_.Layoff(deleted);
                                }
                                deleted.ChangeState(3);
                                this.apdat_.pupilList_.RemoveElement(deleted);
                                int found = global::main.Util.Search(this.list1_, deleted.id_, 0, -1);
                                this.list1_ = global::main.Util.ArrayRemove<int>(this.list1_, found);
                                this.select_ = global::main.AppData.ClampMax(this.select_, this.list1_.Length - 1);
                                if (this.list1_.Length == 0) {
                                    return base.Pop();
                                }
                            }
                            else {
                                int found = global::main.Util.Search(this.list1_, this.dialog_.chara_.id_, 0, -1);
                                if (found != -1) {
                                    this.select_ = found;
                                }
                            }
                        }
                        // A chosen or created pupil replaces the current one, who is laid off and
                        // announced.
                        if (newPupil != null) {
                            data.Character pupil = this.apdat_.GetPupil();
                            if (pupil != null) {
                                this.apdat_.Layoff(pupil);
                            }
                            // Energy starts at 0 when employed.
                            newPupil.energy_ = 0;
                            this.apdat_.Employ(newPupil);
                            this.apdat_.save_.ints[72] = newPupil.id_;
                            if (created) {
                                SubForm employForm = new SubForm(SubForm.TYPE_EMPLOY);
                                employForm.arg1_ = 1;
                                employForm.chara_ = newPupil;
                                base.Push(employForm);
                                this.apdat_.save_.ints[6] = newPupil.id_;
                                this.apdat_.ExecEvent(302, newPupil.GetJob().name_ + "\t" + newPupil.name_);
                                if (!this.apdat_.CheckAlreadyEvent(307)) {
                                    this.apdat_.ExecEvent(307, newPupil.name_);
                                }
                            }
                            else {
                                SubForm employForm = new SubForm(SubForm.TYPE_EMPLOY);
                                employForm.chara_ = newPupil;
                                base.Push(employForm);
                                this.apdat_.save_.ints[6] = newPupil.id_;
                                this.apdat_.ExecEvent(303, newPupil.GetJob().name_ + "\t" + newPupil.name_);
                            }
                            if (pupil != null) {
                                if (!this.apdat_.CheckAlreadyEvent(364) && this.apdat_.pupilList_.Size() >= 2) {
                                    this.apdat_.ExecEvent(364, this.apdat_.pupilList_.Size() + "\t" + pupil.name_);
                                }
                                this.apdat_.save_.ints[6] = pupil.id_;
                                this.apdat_.ExecEvent(304, pupil.GetJob().name_ + "\t" + pupil.name_);
                            }
                            if (this.dialog_.type_ == SubForm.TYPE_PUPIL_SELECT) {
                                return this.Pop(1);
                            }
                        }
                        this.dialog_ = null;
                    }
                    this.ScrollControl(this.list1_.Length, 4);
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
                    }
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        if (this.type_ == SubForm.TYPE_PUPIL_SELECT_LIST) {
                            if (this.list1_[this.select_] == -1) {
                                this.dialog_ = new SubForm(SubForm.TYPE_CREATE_PUPIL);
                                return base.Push(this.dialog_);
                            }
                            this.dialog_ = new SubForm(SubForm.TYPE_PUPIL_SELECT);
                            this.dialog_.chara_ = this.apdat_.characters_[this.list1_[this.select_]];
                            return base.Push(this.dialog_);
                        }
                        else if (this.type_ == SubForm.TYPE_PUPIL_DELETE_LIST) {
                            this.dialog_ = new SubForm(SubForm.TYPE_PUPIL_DELETE);
                            this.dialog_.chara_ = this.apdat_.characters_[this.list1_[this.select_]];
                            return base.Push(this.dialog_);
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == SubForm.TYPE_ARENA_AIRPLANE_INFO) {
                    if (this.dialog_ != null) {
                        this.page_ = this.dialog_.page_;
                        this.dialog_ = null;
                    }
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        // Pages wrap over ary1_; an empty list would divide by zero.
                        this.page_ = (this.page_ - 1 + this.ary1_.Size()) % this.ary1_.Size();
                    }
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        this.page_ = (this.page_ + 1 + this.ary1_.Size()) % this.ary1_.Size();
                    }
                    this.GetPlane(this.list1_[this.page_]);
                    int tabMove = 0;
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                        tabMove = -1;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                        tabMove = 1;
                    }
                    this.scrollValue_ = (this.scrollValue_ + tabMove + this.tabs_.Length) % this.tabs_.Length;
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        this.dialog_ = new SubForm(SubForm.TYPE_ARENA_CHARA_INFO);
                        this.dialog_.chara_ = (data.Character)this.ary1_.ElementAt(this.page_);
                        this.dialog_.ary1_ = this.ary1_;
                        return base.Push(this.dialog_);
                    }
                    if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == TYPE_AIRPLANE_INFO || this.type_ == TYPE_BOARD_AIRPLANE || this.type_ == TYPE_IMPROVE_PLANE_SELECT || this.type_ == SubForm.TYPE_SALE_PLANE_SELECT || this.type_ == SubForm.TYPE_SALE_PLANE_SELECT2 || this.type_ == SubForm.TYPE_PAINT_PLANE || this.type_ == SubForm.TYPE_COMPOSE_PLANE_SELECT || this.type_ == SubForm.TYPE_LOST_PLANE || this.type_ == SubForm.TYPE_TRUNK_PUSH_SELECT || this.type_ == SubForm.TYPE_TRUNK_POP_SELECT) {
                    if (this.dialog_ != null) {
                        // Returning from the sale list rebuilds list1_ from ary3_ without sold
                        // planes (state 2), keeping the page on the same plane.
                        if (this.dialog_.type_ == SubForm.TYPE_SALE_PLANE_SELECT) {
                            this.page_ = 0;
                            List<int> planeIds = new List<int>();
                            for (int index = 0; index < this.ary3_.Size(); index++) {
                                game.Airplane airplane = (game.Airplane)this.ary3_.ElementAt(index);
                                if (airplane.state_ != 2) {
                                    int planeListId = this.GetPlaneListId(airplane);
                                    if (planeListId != -1) {
                                        planeIds.Add(planeListId);
                                        if (airplane == this.airplane_) {
                                            this.page_ = planeIds.Count - 1;
                                        }
                                    }
                                }
                            }
                            this.list1_ = planeIds.ToArray();
                            if (this.list1_.Length == 0) {
                                return this.Pop(1);
                            }
                        }
                        else if (this.dialog_.type_ == TYPE_IMPROVE_PLANE) {
                            if (this.dialog_.result_ != -1) {
                                return this.Pop(this.dialog_.result_);
                            }
                        }
                        else if (this.dialog_.type_ == TYPE_EQUIP_ARMS) {
                            if (this.dialog_.result_ != -1) {
                                game.Airplane airplane = this.GetPlane(this.list1_[this.page_]);
                                airplane.Equip(this.dialog_.parts_, 1, this.scrollSelect_);
                                if (!this.apdat_.CheckAlreadyEvent(466)) {
                                    game.Parts parts = this.dialog_.parts_;
                                    // A one-off hint shows when a weapon's load is at most half
                                    // its capacity.
                                    if (parts != null && parts.useMax_ <= parts.GetSpeck(10) / 2) {
                                        this.apdat_.ExecEvent(466, parts.GetName());
                                    }
                                }
                            }
                        }
                        else if (this.dialog_.type_ == SubForm.TYPE_PAINT_COLOR) {
                            if (this.dialog_.result_ != -1) {
                                return this.Pop(this.dialog_.result_);
                            }
                        }
                        else if (this.dialog_.type_ == SubForm.TYPE_COMPOSE_MATERIAL) {
                            java.util.Vector planeIds = new java.util.Vector();
                            for (int index = 0; index < this.apdat_.salvageAirplanes_.Size(); index++) {
                                // Salvage planes are keyed as 100 + index, so they
                                // never clash with hangar indices.
                                planeIds.AddElement(new java.lang.JInteger(100 + index));
                            }
                            for (int index = 0; index < this.apdat_.airplanes_.Size(); index++) {
                                planeIds.AddElement(new java.lang.JInteger(index));
                                if (this.dialog_.airplane_ == this.apdat_.airplanes_.ElementAt(index)) {
                                    this.page_ = planeIds.Size() - 1;
                                }
                            }
                            this.list1_ = global::main.Util.IntegerVectorToIntAry(planeIds);
                        }
                        else if (this.dialog_.type_ == TYPE_DIALOG || this.dialog_.type_ == SubForm.TYPE_DIALOG_MEDAL) {
                            if (this.dialog_.result_ == 0) {
                                if (this.dialog_.dialogId_ == SubForm.DLGID_WEIGHTOVER) {
                                    return base.Pop();
                                }
                                if (this.dialog_.dialogId_ == SubForm.DLGID_REPAIR) {
                                    game.Airplane repairPlane = null;
                                    // The repair plane comes from the current page.
                                    if (this.list1_.Length > 0 && this.list1_[this.page_] != -1) {
                                        repairPlane = this.GetPlane(this.list1_[this.page_]);
                                    }
                                    int repairCost = repairPlane.GetRepairCost();
                                    this.apdat_.SubPoint(repairCost);
                                    this.dialog_ = null;
                                    SubForm repairForm = new SubForm(SubForm.TYPE_REPAIR_FINISH);
                                    repairForm.airplane_ = repairPlane;
                                    return base.Push(repairForm);
                                }
                                if (this.dialog_.dialogId_ == SubForm.DLGID_PLANELOST) {
                                    List<game.Airplane> lostPlanes = new List<game.Airplane>();
                                    for (int index = 0; index < this.list1_.Length; index++) {
                                        // Lost planes are collected first and removed afterwards,
                                        // so removal does not shift indices still being read.
                                        lostPlanes.Add((game.Airplane)this.apdat_.salvageAirplanes_.ElementAt(this.list1_[index] - 100));
                                    }
                                    for (int index = 0; index < lostPlanes.Count; index++) {
                                        game.Airplane lostPlane = lostPlanes[index];
                                        lostPlane.ChangeState(2);
                                        this.apdat_.salvageAirplanes_.RemoveElement(lostPlane);
                                    }
                                    this.apdat_.ExecEvent(183, lostPlanes.Count.ToString());
                                    this.dialog_ = null;
                                    return base.Pop();
                                }
                                else if (this.type_ == SubForm.TYPE_SALE_PLANE_SELECT || this.type_ == SubForm.TYPE_SALE_PLANE_SELECT2) {
                                    game.Airplane salePlane = this.GetPlane(this.list1_[this.page_]);
                                    if (this.dialog_.type_ == TYPE_DIALOG) {
                                        // Parts are taken off before sale unless this is the
                                        // single-plane sale opened for that plane.
                                        if (this.arg1_ != 1 || this.airplane_ != salePlane) {
                                            for (int category = 0; category < salePlane.parts_.Length; category++) {
                                                for (int slot = 0; slot < salePlane.parts_[category].Length; slot++) {
                                                    if (salePlane.parts_[category][slot] != null) {
                                                        salePlane.Equip(null, category, slot);
                                                    }
                                                }
                                            }
                                        }
                                        // Ids in the same group (same quotient by 100)
                                        // above the sold one shift down by one, matching the list
                                        // after removal.
                                        for (int index = 0; index < this.list1_.Length; index++) {
                                            if (this.list1_[this.page_] / 100 == this.list1_[index] / 100 && this.list1_[this.page_] < this.list1_[index]) {
                                                this.list1_[index]--;
                                            }
                                        }
                                        long purchasePrice = salePlane.GetPurchasePrice();
                                        this.apdat_.AddMoney(purchasePrice);
                                        salePlane.ChangeState(2);
                                        // A plane in the trunk leaves the trunk; otherwise it
                                        // leaves the hangar.
                                        if (this.apdat_.trunkAirplanes_.Contains(salePlane)) {
                                            this.apdat_.trunkAirplanes_.Remove(salePlane);
                                        }
                                        else {
                                            this.apdat_.RemoveAirplane(salePlane);
                                        }
                                        this.apdat_.frmGame_.ResetOffscreen();
                                        this.apdat_.ExecEvent(190, salePlane.GetName() + "\t" + MyFormBase.YEN(purchasePrice));
                                        this.list1_ = global::main.Util.ArrayRemove<int>(this.list1_, this.page_);
                                        // arg1_ 0 or 2 keep the screen open when empty; others
                                        // close. arg1_ 1 closes once the hangar is back within its
                                        // limit and registers the kept plane.
                                        if (this.arg1_ == 0 || this.arg1_ == 2) {
                                            this.page_ = global::main.AppData.ClampMax(this.page_, this.list1_.Length - 1);
                                            if (this.page_ < 0) {
                                                this.page_ = 0;
                                            }
                                            if (this.list1_.Length == 0) {
                                                this.mode_ = 0;
                                                this.scrollValue_ = 0;
                                            }
                                        }
                                        else {
                                            if (this.list1_.Length == 0) {
                                                return this.Pop(1);
                                            }
                                            this.page_ = global::main.AppData.ClampMax(this.page_, this.list1_.Length - 1);
                                            if (this.arg1_ == 1 && this.apdat_.airplanes_.Size() <= this.apdat_.GetAirplaneMax()) {
                                                if (this.airplane_ != null && this.airplane_ != salePlane) {
                                                    this.airplane_.Regist();
                                                }
                                                this.apdat_.AutoSave();
                                                return base.Pop();
                                            }
                                        }
                                    }
                                    else if (this.select2_ == 1) {
                                        // Trunk expansion bought with medals, then the plane is
                                        // stored.
                                        this.apdat_.SubMedal(this.apdat_.GetTrunkExpandCost(), 4, new int[0]);
                                        this.apdat_.save_.ints[151]++;
                                        this.apdat_.ExecEvent(591);
                                        global::main.Counter.CountUp(global::main.Counter.Type.Trunk, 1, null);
                                        bool stored = this.TrunkSalePale(salePlane);
                                        if (stored) {
                                            return base.Pop();
                                        }
                                    }
                                }
                                else if (this.type_ == TYPE_AIRPLANE_INFO || this.type_ == SubForm.TYPE_LOST_PLANE) {
                                    game.Airplane salvagePlane = this.GetPlane(this.list1_[this.page_]);
                                    // Only crashed planes (state 1) can be salvaged. The medal
                                    // route is taken when select2_ is not 0 on the lost-plane
                                    // screen.
                                    if (salvagePlane.state_ == 1) {
                                        if (this.type_ == TYPE_AIRPLANE_INFO) {
                                            this.apdat_.SubMoney(salvagePlane.GetSalvageCost());
                                        }
                                        else if (this.select2_ == 0) {
                                            this.apdat_.SubMoney(salvagePlane.GetSalvageCost());
                                        }
                                        else {
                                            global::main.Counter.CountUp(global::main.Counter.Type.Money, salvagePlane.GetSalvageMedal(), null);
                                            this.apdat_.SubMedal(salvagePlane.GetSalvageMedal(), 4, new int[0]);
                                        }
                                        // Planes are resolved before the lists change, so ids can
                                        // be rebuilt afterwards.
                                        game.Airplane[] listedPlanes = new game.Airplane[this.list1_.Length];
                                        for (int index = 0; index < this.list1_.Length; index++) {
                                            if (this.list1_[index] != -1) {
                                                listedPlanes[index] = this.GetPlane(this.list1_[index]);
                                            }
                                        }
                                        // A salvaged plane returns with durability 1.
                                        salvagePlane.durability_ = 1;
                                        salvagePlane.ChangeState(0);
                                        this.apdat_.AddAirplane(salvagePlane);
                                        this.apdat_.salvageAirplanes_.RemoveElement(salvagePlane);
                                        SubForm salvageForm = new SubForm(SubForm.TYPE_SALVAGE);
                                        salvageForm.ary1_ = new java.util.Vector();
                                        salvageForm.ary1_.AddElement(salvagePlane);
                                        base.Push(salvageForm);
                                        if (this.type_ == TYPE_AIRPLANE_INFO) {
                                            for (int index = 0; index < this.list1_.Length; index++) {
                                                this.list1_[index] = this.GetPlaneListId(listedPlanes[index]);
                                            }
                                        }
                                        else {
                                            List<int> planeIds = new List<int>();
                                            for (int index = 0; index < listedPlanes.Length; index++) {
                                                int salvageIndex = this.apdat_.salvageAirplanes_.IndexOf(listedPlanes[index]);
                                                if (salvageIndex != -1) {
                                                    planeIds.Add(100 + salvageIndex);
                                                }
                                            }
                                            this.list1_ = planeIds.ToArray();
                                            if (this.list1_.Length == 0) {
                                                return base.Pop();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        this.dialog_ = null;
                    }
                    int tab = this.tabs_[this.scrollValue_];
                    int pageMove = 0;
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        pageMove = -1;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        pageMove = 1;
                    }
                    if (pageMove != 0) {
                        this.page_ = (this.page_ + pageMove + this.list1_.Length) % this.list1_.Length;
                    }
                    game.Airplane plane = null;
                    if (this.list1_.Length > 0 && this.list1_[this.page_] != -1) {
                        plane = this.GetPlane(this.list1_[this.page_]);
                    }
                    // Trunk planes load their images only when paged to.
                    if (pageMove != 0 && plane != null && this.apdat_.trunkAirplanes_.Contains(plane)) {
                        this.apdat_.UpdateAirplaneImages(new game.Airplane[] { plane }, true);
                    }
                    if (plane != null) {
                        int tabMove = 0;
                        if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                            tabMove = -1;
                        }
                        else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                            tabMove = 1;
                        }
                        this.scrollValue_ = (this.scrollValue_ + tabMove + this.tabs_.Length) % this.tabs_.Length;
                        tab = this.tabs_[this.scrollValue_];
                        if (this.type_ == SubForm.TYPE_LOST_PLANE && !this.apdat_.CheckAlreadyEvent(541)) {
                            long salvageCost = plane.GetSalvageCost();
                            int salvageMedal = plane.GetSalvageMedal();
                            if (!this.apdat_.CheckMoney(salvageCost) && this.apdat_.GetMedal() < salvageMedal) {
                                this.apdat_.ExecEvent(541);
                            }
                        }
                        // Weapons tab in edit mode: the keys change how many uses each weapon
                        // carries, between 0 and its capacity.
                        if (tab == 0 && this.mode_ == 1) {
                            game.Parts arms = plane.parts_[1][this.scrollSelect_];
                            if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                                this.dialog_ = new SubForm(TYPE_EQUIP_ARMS);
                                this.dialog_.airplane_ = plane;
                                this.dialog_.parts_ = arms;
                                return base.Push(this.dialog_);
                            }
                            if (arms != null) {
                                if (this.canvas_.CheckKeyRepeat(67108864)) {
                                    arms.SetUseMax(global::main.AppData.ClampMin(arms.GetUseMax() - 1, 0));
                                }
                                if (this.canvas_.CheckKeyRepeat(134217728)) {
                                    arms.SetUseMax(global::main.AppData.ClampMax(arms.GetUseMax() + 1, arms.GetSpeck(10)));
                                }
                            }
                            if (this.apdat_.IsPushSoftLabel(44)) {
                                plane.AdjustAllMagazines();
                            }
                        }
                        if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                            if (this.type_ == SubForm.TYPE_TRUNK_PUSH_SELECT || this.type_ == SubForm.TYPE_TRUNK_POP_SELECT) {
                                this.SwitchTrunkSelect(this.page_);
                            }
                            else {
                                if (this.type_ == SubForm.TYPE_PAINT_PLANE) {
                                    if (plane.GetData().colorPattern_ == 0) {
                                        this.apdat_.ExecEvent(283);
                                        return true;
                                    }
                                    if (plane.state_ == 1) {
                                        this.apdat_.ExecEvent(389, plane.GetName());
                                        return true;
                                    }
                                    this.dialog_ = new SubForm(SubForm.TYPE_PAINT_COLOR);
                                    this.dialog_.airplane_ = plane;
                                    return base.Push(this.dialog_);
                                }
                                else if (this.type_ == SubForm.TYPE_SALE_PLANE_SELECT || this.type_ == SubForm.TYPE_SALE_PLANE_SELECT2) {
                                    if (this.select2_ == 0) {
                                        if (this.arg1_ == 1 && this.airplane_ == plane) {
                                            return this.Push(LT("機体を売却します", plane.GetName()), LT(SubForm.BUTTONSTR_HAI_IIE));
                                        }
                                        return this.Push(LT("ﾊﾟｰﾂを取り外し、\n機体を売却します", plane.GetName()), LT(SubForm.BUTTONSTR_HAI_IIE));
                                    }
                                    else if (this.select2_ == 1) {
                                        // Storing in the trunk needs a free slot; a full trunk
                                        // offers expansion with medals while the limit allows it.
                                        if (this.apdat_.trunkAirplanes_.Size() < this.apdat_.GetTrunkMax()) {
                                            bool stored = this.TrunkSalePale(plane);
                                            if (stored) {
                                                return base.Pop();
                                            }
                                        }
                                        else {
                                            if ((int)this.apdat_.save_.ints[151] < this.apdat_.GetTrunkExpandMax()) {
                                                int trunkExpandCost = this.apdat_.GetTrunkExpandCost();
                                                this.dialog_ = MakeMedalDialogYesNo(LT("これ以上預かれません。\n<0><co=60,100,200><1>枚</co>で、\n契約台数を<co=60,100,200><2>台</co>増やしますか？", "青空ﾒﾀﾞﾙ\t" + trunkExpandCost + "\t" + this.apdat_.GetTrunkExpandAdd()), trunkExpandCost, SubForm.DLGID_TRUNK_EXPAND);
                                                return base.Push(this.dialog_);
                                            }
                                            return this.Push(LT("これ以上預かれません"));
                                        }
                                    }
                                }
                                else if (this.type_ == TYPE_BOARD_AIRPLANE) {
                                    return this.Pop(this.list1_[this.page_]);
                                }
                            }
                            if (this.type_ == TYPE_IMPROVE_PLANE_SELECT) {
                                if (plane.state_ == 1) {
                                    this.apdat_.ExecEvent(389, plane.GetName());
                                    return true;
                                }
                                this.dialog_ = new SubForm(TYPE_IMPROVE_PLANE);
                                this.dialog_.airplane_ = plane;
                                return base.Push(this.dialog_);
                            }
                            else {
                                if (this.type_ == SubForm.TYPE_COMPOSE_PLANE_SELECT) {
                                    this.dialog_ = new SubForm(SubForm.TYPE_COMPOSE_MATERIAL);
                                    this.dialog_.airplane_ = plane;
                                    return base.Push(this.dialog_);
                                }
                                if (plane.state_ == 1 && this.type_ == TYPE_AIRPLANE_INFO) {
                                    if (tab == 0 || tab == 1) {
                                        // Salvage needs hangar space. The trunk hint shows only
                                        // after its unlock event.
                                        if (this.apdat_.airplanes_.Size() >= this.apdat_.GetAirplaneMax()) {
                                            if (this.apdat_.CheckAlreadyEvent(582) && this.apdat_.trunkAirplanes_.Size() < this.apdat_.GetTrunkMax()) {
                                                return this.Push(LT("格納庫が足りません\n預かり所が利用できます"));
                                            }
                                            return this.Push(LT("格納庫が足りません"));
                                        }
                                        else {
                                            long salvageCost = plane.GetSalvageCost();
                                            if (!this.apdat_.CheckMoney(salvageCost)) {
                                                return this.Push(LT("費用が不足しています"));
                                            }
                                            return this.Push(LT("<0>を支払い、\n墜落地点から回収します", MyFormBase.YEN(salvageCost)), LT(SubForm.BUTTONSTR_HAI_IIE));
                                        }
                                    }
                                }
                                if (this.type_ == SubForm.TYPE_LOST_PLANE) {
                                    if (tab == 0 || tab == 1) {
                                        if (this.apdat_.airplanes_.Size() >= this.apdat_.GetAirplaneMax()) {
                                            this.apdat_.ExecEvent(542);
                                            return true;
                                        }
                                        if (this.select2_ == 0) {
                                            long salvageCost = plane.GetSalvageCost();
                                            if (!this.apdat_.CheckMoney(salvageCost)) {
                                                return this.Push(LT("費用が不足しています"));
                                            }
                                            return this.Push(LT("<0>を支払い、\n墜落地点から回収します", MyFormBase.YEN(salvageCost)), LT(SubForm.BUTTONSTR_HAI_IIE));
                                        }
                                        else {
                                            int salvageMedal = plane.GetSalvageMedal();
                                            this.dialog_ = MakeMedalDialogYesNo(LT("<0>を<1>枚使い、\n墜落地点から回収します", "青空ﾒﾀﾞﾙ\t" + salvageMedal), salvageMedal, -1);
                                            return base.Push(this.dialog_);
                                        }
                                    }
                                }
                                if (tab == 0) {
                                    if (this.type_ == TYPE_AIRPLANE_INFO) {
                                        if (this.select2_ == 0) {
                                            int repairCost = plane.GetRepairCost();
                                            // Repairs cost mile points from ints[15].
                                            if (repairCost <= 0) {
                                                return this.Push(LT("修理する必要はありません"));
                                            }
                                            if ((int)this.apdat_.save_.ints[15] < repairCost) {
                                                return this.Push(LT("<0>が不足しています", "ﾏｲﾙﾎﾟｲﾝﾄ"));
                                            }
                                            this.dialog_ = MakeDialog(LT("<0> <co=60,100,200><1>P</co>使い\n機体を修理します", "ﾏｲﾙﾎﾟｲﾝﾄ\t" + repairCost), LT(SubForm.BUTTONSTR_HAI_IIE));
                                            this.dialog_.dialogId_ = SubForm.DLGID_REPAIR;
                                            return base.Push(this.dialog_);
                                        }
                                        else if (this.select2_ == 1) {
                                            this.dialog_ = new SubForm(SubForm.TYPE_COMPOSE_MATERIAL);
                                            this.dialog_.airplane_ = plane;
                                            return base.Push(this.dialog_);
                                        }
                                    }
                                }
                                else if (tab == 1) {
                                    // Working on a plane needs flag 1024 and a free workshop
                                    // floor.
                                    if (!this.apdat_.Check(1024L)) {
                                        this.apdat_.ExecEvent(390);
                                        return true;
                                    }
                                    if (plane.IsWorking()) {
                                        game.room.HangarFloor workshop = plane.GetWorkshop();
                                        this.apdat_.ExecEvent(464, plane.GetName() + "\t" + global::main.AppData.GetTimeText(workshop.laboTask_.GetRemainingTime()));
                                        return true;
                                    }
                                    game.room.HangarFloor idleFloor = this.apdat_.hangar_.GetIdleFloor(2);
                                    if (idleFloor == null) {
                                        game.room.HangarFloor[] floors = this.apdat_.hangar_.GetFloors(2, true);
                                        if (floors.Length == 0) {
                                            this.apdat_.ExecEvent(321);
                                        }
                                        else {
                                            this.apdat_.ExecEvent(125);
                                        }
                                    }
                                    else {
                                        this.dialog_ = new SubForm(TYPE_IMPROVE_PLANE);
                                        this.dialog_.airplane_ = plane;
                                        return base.Push(this.dialog_);
                                    }
                                }
                            }
                        }
                        else if (this.apdat_.IsPushSoftLabel(28)) {
                            this.mode_ = 1;
                        }
                        else if (this.apdat_.IsPushSoftLabel(15)) {
                            for (int slot = 0; slot < plane.parts_[1].Length; slot++) {
                                if (plane.parts_[1][slot] != null) {
                                    plane.Equip(null, 1, slot);
                                }
                            }
                        }
                        else {
                            if (this.apdat_.IsPushSoftLabel(41)) {
                                this.dialog_ = new SubForm(SubForm.TYPE_SALE_PLANE_SELECT);
                                this.dialog_.airplane_ = plane;
                                this.ary3_ = new java.util.Vector();
                                for (int index = 0; index < this.list1_.Length; index++) {
                                    if (this.list1_.Length > 0 && this.list1_[index] != -1) {
                                        this.ary3_.AddElement(this.GetPlane(this.list1_[index]));
                                    }
                                }
                                this.airplane_ = plane;
                                return base.Push(this.dialog_);
                            }
                            // Trunk planes are keyed as 200 + index.
                            if (this.apdat_.IsPushSoftLabel(53)) {
                                SubForm trunkForm = new SubForm(SubForm.TYPE_SALE_PLANE_SELECT2);
                                trunkForm.list1_ = new int[this.apdat_.trunkAirplanes_.Size()];
                                for (int index = 0; index < trunkForm.list1_.Length; index++) {
                                    trunkForm.list1_[index] = 200 + index;
                                }
                                return base.Push(trunkForm);
                            }
                            if (this.canvas_.CheckKeyPulse(Canvas.KEY_CHECK)) {
                                if (plane != null) {
                                    game.Parts arms = plane.parts_[1][this.scrollSelect_];
                                    this.dialog_ = new SubForm(TYPE_EQUIP_ARMS);
                                    this.dialog_.airplane_ = plane;
                                    this.dialog_.parts_ = arms;
                                    return base.Push(this.dialog_);
                                }
                            }
                            else if (this.canvas_.CheckKeyPulse(268435456)) {
                                // Names are capped at 12 units; the form redraws when the panel
                                // closes.
                                panel.MainPanel mainPanel = new panel.MainPanel(LT("飛行機の名前変更(全角６文字)"), plane.name_, 12);
                                mainPanel.Show(this.canvas_, delegate (string name) {
                                    if (name != null && !plane.name_.Equals(name)) {
                                        plane.name_ = name;
                                    }
                                    this.formMan_.DrawAllForms();
                                });
                                return true;
                            }
                        }
                    }
                    if (this.apdat_.IsPushSoftLabel(3)) {
                        if (this.mode_ == 1) {
                            this.mode_ = 0;
                        }
                        else {
                            if (this.type_ == SubForm.TYPE_PAINT_PLANE) {
                                this.apdat_.ExecEvent(287);
                            }
                            else if (this.type_ == SubForm.TYPE_SALE_PLANE_SELECT || this.type_ == SubForm.TYPE_SALE_PLANE_SELECT2) {
                                if (this.arg1_ == 0) {
                                    this.apdat_.ExecEvent(249);
                                }
                                if (this.arg1_ == 2) {
                                    this.apdat_.ExecEvent(252);
                                }
                            }
                            return base.Pop();
                        }
                    }
                    if (this.apdat_.IsPushSoftLabel(19)) {
                        airplaneInfoExchange_[tab] = (airplaneInfoExchange_[tab] + 1) % 2;
                    }
                    else if (this.apdat_.IsPushSoftLabel(15)) {
                    }
                    else if (this.apdat_.IsPushSoftLabel(33)) {
                        if (plane != null) {
                            panel.MainPanel mainPanel = new panel.MainPanel(LT("飛行機の名前変更(全角６文字)"), plane.name_, 12);
                            mainPanel.Show(this.canvas_, delegate (string name) {
                                if (name != null && !plane.name_.Equals(name)) {
                                    plane.name_ = name;
                                }
                                this.formMan_.DrawAllForms();
                            });
                            return true;
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(42)) {
                        if (this.type_ == SubForm.TYPE_LOST_PLANE) {
                            return base.Push(new SubForm(SubForm.TYPE_LOST_COMMAND_MENU, 0, this.view_.GetGameHeight()));
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(2) && this.type_ == SubForm.TYPE_LOST_PLANE) {
                        this.dialog_ = MakeDialog(LT("未回収の機体は削除されます\nよろしいですか？"), LT(SubForm.BUTTONSTR_HAI_IIE), 1);
                        this.dialog_.dialogId_ = SubForm.DLGID_PLANELOST;
                        return base.Push(this.dialog_);
                    }
                }
                else if (this.type_ == SubForm.TYPE_BUY_PLANE_SELECT) {
                    if (this.dialog_ != null) {
                        // Purchase confirmed either by a plain yes (0) or through the medal top-up
                        // dialog (1).
                        if ((this.dialog_.type_ == TYPE_DIALOG && this.dialog_.result_ == 0) || (this.dialog_.type_ == SubForm.TYPE_DIALOG_MONEY && this.dialog_.result_ == 1)) {
                            game.Airplane boughtPlane = (game.Airplane)this.ary1_.ElementAt(this.page_);
                            game.DataPack dataPack = new game.DataPack(boughtPlane).SetOption(-1);
                            this.ShopBuyGoods(dataPack, this.dialog_.type_ == SubForm.TYPE_DIALOG_MONEY);
                            // The first purchase ever runs a one-off scene and closes the shop.
                            if (!this.apdat_.Check(8388608L)) {
                                this.apdat_.On(8388608L);
                                this.apdat_.save_.ints[31] = boughtPlane.modelId_;
                                this.apdat_.ExecEvent(251, boughtPlane.GetName());
                                game.room.RoomObject roomObject = this.apdat_.frmGame_.GetRoomObject(4, this.apdat_.characters_[12]);
                                roomObject.flag_ |= 8;
                                this.dialog_ = null;
                                return this.Pop(1);
                            }
                            data.AirplaneData airplaneData = boughtPlane.GetData();
                            bririlin.unity.form.FormBase formBase;
                            // A model bought for the first time plays the runway show; otherwise
                            // the new-plane form opens.
                            if (!airplaneData.isAcquire_) {
                                formBase = new RunwayForm(0);
                                ((RunwayForm)formBase).airplane_ = boughtPlane;
                                airplaneData.SetAcquire();
                            }
                            else {
                                formBase = new SubForm(TYPE_GET_AIRPLANE);
                                ((SubForm)formBase).airplane_ = boughtPlane;
                            }
                            // value4_ makes the next frame close this list after the child
                            // returns.
                            this.value4_ = 1;
                            this.dialog_ = null;
                            return base.Push(formBase);
                        }
                        else {
                            this.dialog_ = null;
                        }
                    }
                    this.apdat_.PlayBgm(2);
                    if (this.value4_ == 1) {
                        this.value4_ = 0;
                        this.apdat_.ExecEvent(252);
                        return base.Pop();
                    }
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        this.page_ = (this.page_ - 1 + this.ary1_.Size()) % this.ary1_.Size();
                    }
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        this.page_ = (this.page_ + 1 + this.ary1_.Size()) % this.ary1_.Size();
                    }
                    game.Airplane shopPlane = (game.Airplane)this.ary1_.ElementAt(this.page_);
                    int tabMove = 0;
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                        tabMove = -1;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                        tabMove = 1;
                    }
                    this.scrollValue_ = (this.scrollValue_ + tabMove + this.tabs_.Length) % this.tabs_.Length;
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        if (this.apdat_.airplanes_.Size() >= this.apdat_.GetAirplaneMax()) {
                            if (this.apdat_.CheckAlreadyEvent(582) && this.apdat_.trunkAirplanes_.Size() < this.apdat_.GetTrunkMax()) {
                                return this.Push(LT("格納庫が足りません\n預かり所が利用できます"));
                            }
                            return this.Push(LT("格納庫が足りません"));
                        }
                        else {
                            long price = shopPlane.GetPrice();
                            if (!this.apdat_.CheckMoney(price)) {
                                this.dialog_ = MakeMoneyDialog(price);
                                return base.Push(this.dialog_);
                            }
                            return this.Push(LT("<0>を\n<1>で購入します", shopPlane.GetData().GetName() + "\t" + MyFormBase.YEN(price)), LT(SubForm.BUTTONSTR_HAI_IIE));
                        }
                    }
                    else {
                        if (this.apdat_.IsPushSoftLabel(3)) {
                            return base.Pop();
                        }
                        if (this.apdat_.IsPushSoftLabel(41)) {
                            if (this.apdat_.airplanes_.Size() == 0) {
                                return this.Push(LT("飛行機を持っていません"));
                            }
                            SubForm saleForm = new SubForm(SubForm.TYPE_SALE_PLANE_SELECT);
                            saleForm.arg1_ = 2;
                            return base.Push(saleForm);
                        }
                    }
                }
                else if (this.type_ == TYPE_PUMPKIN_SHOP || this.type_ == SubForm.TYPE_TOWN_SHOP || this.type_ == SubForm.TYPE_PLANE_SHOP || this.type_ == SubForm.TYPE_WEAPON_SHOP || this.type_ == TYPE_CUSTOM_SHOP || this.type_ == SubForm.TYPE_PAWN_SHOP || this.type_ == SubForm.TYPE_TOOL_SHOP) {
                    // Every shop records its clerk as the current speaker for events.
                    this.apdat_.save_.ints[6] = this.chara_.id_;
                    if (this.dialog_ != null) {
                        if (this.dialog_.type_ == SubForm.TYPE_BUY_PLANE_SELECT) {
                            game.Airplane selectedPlane = (game.Airplane)this.dialog_.ary1_.ElementAt(this.dialog_.page_);
                            for (int index = 0; index < this.aryList_[this.page_].Size(); index++) {
                                game.DataPack dataPack = (game.DataPack)this.aryList_[this.page_].ElementAt(index);
                                if (dataPack.type_ == 2 && selectedPlane == dataPack.GetPlane()) {
                                    this.select_ = index;
                                }
                            }
                            this.ScrollUpdate(this.aryList_[this.page_].Size(), 5);
                            if (this.dialog_.result_ != -1) {
                                return base.Pop();
                            }
                        }
                        else if (this.dialog_.type_ == SubForm.TYPE_PAWN_SHOP) {
                            if (this.list5_[4] != -1) {
                                this.apdat_.ExecEvent(this.list5_[4]);
                            }
                        }
                        else if (this.dialog_.type_ == TYPE_DIALOG) {
                            if (this.dialog_.result_ == 0) {
                                this.ShopProcess(false);
                                this.dialog_ = null;
                                return true;
                            }
                        }
                        else if (this.dialog_.type_ == SubForm.TYPE_DIALOG_MONEY && this.dialog_.result_ == 1) {
                            java.util.Vector goods = this.aryList_[this.page_];
                            game.DataPack dataPack = (game.DataPack)goods.ElementAt(this.select_);
                            if (dataPack.type_ == 1 || dataPack.type_ == 10) {
                                if (this.list5_[3] != -1) {
                                    this.apdat_.ExecEvent(this.list5_[3], dataPack.GetName());
                                }
                                this.ShopBuyGoods(dataPack, true);
                                this.switch1_ = true;
                            }
                            else if (dataPack.type_ == 0 || dataPack.type_ == 4) {
                                this.ShopProcess(true);
                            }
                            else if (dataPack.type_ == 2 || dataPack.type_ == 5) {
                                this.ShopProcess(true);
                            }
                            this.dialog_ = null;
                            return true;
                        }
                        this.dialog_ = null;
                    }
                    // Two passes: the first handles a pending refresh (switch1_) and stops;
                    // without one it does input; the second pass is then skipped.
                    for (int pass = 0; pass < 2; pass++) {
                        if (this.switch1_) {
                            if (!this.Active()) {
                                return true;
                            }
                            if (this.type_ == SubForm.TYPE_PLANE_SHOP) {
                                this.formMan_.DrawAllForms();
                                this.apdat_.PlayBgm(2);
                            }
                            // Selection is clamped to the list, never below 0.
                            this.select_ = global::main.AppData.ClampMax(this.select_, this.aryList_[this.page_].Size() - 1);
                            this.select_ = global::main.AppData.ClampMin(this.select_, 0);
                            this.ScrollUpdate(this.aryList_[this.page_].Size(), 5);
                            // A shop whose first page is empty runs its closing event and shuts.
                            if (this.list5_[5] != -1 && this.aryList_[0].Size() == 0) {
                                this.apdat_.ExecEvent(this.list5_[5]);
                                if (this.type_ == TYPE_PUMPKIN_SHOP) {
                                    this.apdat_.SetGuestChara(-1, true);
                                    game.room.RoomObject roomObject = this.apdat_.frmGame_.GetRoomObject(8, 0);
                                    if (roomObject != null) {
                                        this.apdat_.pubObjects_.RemoveElement(roomObject);
                                    }
                                }
                                return base.Pop();
                            }
                            if (this.list5_[4] != -1) {
                                this.apdat_.ExecEvent(this.list5_[4]);
                            }
                            this.switch1_ = false;
                            break;
                        }
                        if (pass != 0) {
                            continue;
                        }
                        this.frame_ = (this.frame_ + 1) % 20;
                        if (this.type_ == SubForm.TYPE_PLANE_SHOP) {
                            int modeCount = 2;
                            if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                                this.mode_ = (this.mode_ - 1 + modeCount) % modeCount;
                            }
                            else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                                this.mode_ = (this.mode_ + 1 + modeCount) % modeCount;
                            }
                        }
                        else {
                            int previousPage = this.page_;
                            if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                                this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
                            }
                            else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                                this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
                            }
                            if (previousPage != this.page_) {
                                this.scrollValue_ = 0;
                                this.select_ = 0;
                            }
                        }
                        java.util.Vector goodsList = this.aryList_[this.page_];
                        if (goodsList.Size() > 0) {
                            this.ScrollControl(goodsList.Size(), 5);
                            if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                                game.DataPack dataPack = (game.DataPack)goodsList.ElementAt(this.select_);
                                // Entry type -1 is the sell entry: planes in the plane shop, items
                                // elsewhere.
                                if (dataPack.type_ == -1) {
                                    if (this.type_ == SubForm.TYPE_PLANE_SHOP) {
                                        if (this.apdat_.airplanes_.Size() == 0) {
                                            return this.Push(LT("飛行機を持っていません"));
                                        }
                                        return base.Push(new SubForm(SubForm.TYPE_SALEPLANE_LIST));
                                    }
                                    if (this.apdat_.GetStoreItemNum() == 0) {
                                        return this.Push(LT("売れる持ち物がありません"));
                                    }
                                    this.dialog_ = new SubForm(SubForm.TYPE_PAWN_SHOP);
                                    this.dialog_.chara_ = this.chara_;
                                    return base.Push(this.dialog_);
                                }
                                // Entry type 7 with value 1 opens the lottery; the plane shop uses
                                // lot 3, others lot 2.
                                if (dataPack.type_ == 7 && dataPack.GetInteger().IntValue() == 1) {
                                    SubForm lotteryForm = new SubForm(SubForm.TYPE_LOTTERY);
                                    lotteryForm.lot_ = ((this.type_ == SubForm.TYPE_PLANE_SHOP) ? this.apdat_.lotData_[3] : this.apdat_.lotData_[2]);
                                    return base.Push(lotteryForm);
                                }
                                long price = this.GetPrice(dataPack);
                                if (this.type_ == SubForm.TYPE_PAWN_SHOP) {
                                    if (dataPack.type_ == 10) {
                                        if (this.list5_[3] != -1) {
                                            this.apdat_.ExecEvent(this.list5_[3], dataPack.GetName() + "\t" + MyFormBase.YEN(dataPack.GetItem().GetPurchasePrice()));
                                        }
                                        this.ShopPurchaseGoods(dataPack);
                                        this.switch1_ = true;
                                    }
                                    else if (dataPack.type_ == 0) {
                                        this.ShopProcess(false);
                                    }
                                    else if (dataPack.type_ == 2) {
                                        this.ShopProcess(false);
                                    }
                                }
                                else {
                                    // Town shop items not yet unlocked play an event about their
                                    // state.
                                    if (this.type_ == SubForm.TYPE_TOWN_SHOP && dataPack.opt_[0] == 0) {
                                        int townItem = dataPack.opt_[1];
                                        this.apdat_.save_.ints[6] = this.town_.chara_;
                                        if (this.town_.items_[townItem][1] == 1) {
                                            this.apdat_.ExecEvent(294, dataPack.GetName());
                                        }
                                        else {
                                            this.apdat_.ExecEvent(295, dataPack.GetName());
                                        }
                                        return true;
                                    }
                                    if (dataPack.opt_[0] != 0) {
                                        if (dataPack.type_ == 1 || dataPack.type_ == 10) {
                                            if (!this.apdat_.CheckMoney(price)) {
                                                this.dialog_ = MakeMoneyDialog(price);
                                                return base.Push(this.dialog_);
                                            }
                                            if (this.list5_[3] != -1) {
                                                this.apdat_.ExecEvent(this.list5_[3], dataPack.GetName());
                                            }
                                            this.ShopBuyGoods(dataPack, false);
                                            this.switch1_ = true;
                                        }
                                        else if (dataPack.type_ == 0 || dataPack.type_ == 4) {
                                            if (!this.apdat_.CheckMoney(price)) {
                                                this.dialog_ = MakeMoneyDialog(price);
                                                return base.Push(this.dialog_);
                                            }
                                            this.ShopProcess(false);
                                        }
                                        else if (dataPack.type_ == 2 || dataPack.type_ == 5) {
                                            this.dialog_ = new SubForm(SubForm.TYPE_BUY_PLANE_SELECT);
                                            this.dialog_.ary1_ = new java.util.Vector();
                                            for (int index = 0; index < goodsList.Size(); index++) {
                                                game.DataPack planePack = (game.DataPack)goodsList.ElementAt(index);
                                                if (planePack.type_ == 2) {
                                                    this.dialog_.ary1_.AddElement(planePack.GetPlane());
                                                    if (this.select_ == index) {
                                                        this.dialog_.page_ = this.dialog_.ary1_.Size() - 1;
                                                    }
                                                }
                                            }
                                            return base.Push(this.dialog_);
                                        }
                                    }
                                }
                            }
                        }
                        if (this.apdat_.IsPushSoftLabel(3)) {
                            // Leaving interrupts any running shop job.
                            if (this.th_ != null) {
                                this.th_.Interrupt();
                            }
                            if (this.type_ == SubForm.TYPE_TOWN_SHOP && !this.apdat_.CheckAlreadyEvent(291)) {
                                this.apdat_.save_.ints[6] = this.town_.chara_;
                                this.apdat_.ExecEvent(291);
                            }
                            else if (this.list5_[2] != -1) {
                                this.apdat_.ExecEvent(this.list5_[2], (string) null, (int[]) null);
                            }
                            return base.Pop();
                        }
                        if (this.apdat_.IsPushSoftLabel(19)) {
                            this.mode_ = (this.mode_ + 1) % 2;
                        }
                        else if (this.apdat_.IsPushSoftLabel(21)) {
                            SubForm sortForm = new SubForm(SubForm.TYPE_PLANE_SORT_MENU);
                            sortForm.ary1_ = goodsList;
                            return base.Push(sortForm);
                        }
                    }
                }
                else if (this.type_ == SubForm.TYPE_MEDAL_SHOP || this.type_ == SubForm.TYPE_MEDAL_SHOP2) {
                    this.apdat_.save_.ints[6] = this.chara_.id_;
                    // The medal shop clerk is stored globally so billing talk uses the right face.
                    system.billing.MyBilling.SHOP_OWNER = this.chara_.id_;
                    if (this.dialog_ != null) {
                        if (this.dialog_.type_ == SubForm.TYPE_BUY_BILLING_ITEM || (this.dialog_.type_ == SubForm.TYPE_WAPPEN_DETAIL && this.dialog_.result_ == 1)) {
                            this.UpdateSaleList();
                        }
                        else if (this.dialog_.result_ == 0) {
                            this.ShopProcess(false);
                            this.dialog_ = null;
                            return true;
                        }
                        this.dialog_ = null;
                    }
                    // value4_ 1 continues the purchase after the first-visit talk.
                    if (this.value4_ == 1) {
                        this.value4_ = 0;
                        java.util.Vector goods = this.aryList_[this.page_];
                        game.DataPack dataPack = (game.DataPack)goods.ElementAt(this.select_);
                        system.billing.ui.BillingItem billingItem = dataPack.GetBillingItem();
                        if (billingItem.id_ == 20 || billingItem.id_ == 21) {
                            this.dialog_ = new SubForm(SubForm.TYPE_WAPPEN_DETAIL);
                        }
                        else {
                            this.dialog_ = new SubForm(SubForm.TYPE_BUY_BILLING_ITEM);
                        }
                        this.dialog_.billingItem_ = billingItem;
                        this.dialog_.skipUpdateBillingSales_ = true;
                        return base.Push(this.dialog_);
                    }
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_CHECK)) {
                        system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
                        if (this.select2_ == 0) {
                            java.util.Vector purchaseLog = billing.GetPurchaseLog();
                            string log = string.Empty;
                            for (int index = 0; index < purchaseLog.Size(); index++) {
                                system.billing.ui.PurchaseRecord purchaseRecord = (system.billing.ui.PurchaseRecord)purchaseLog.ElementAt(index);
                                if (java.lang.StringEx.Length(log) > 0) {
                                    log += "\n\n";
                                }
                                log += purchaseRecord;
                            }
                            system.billing.ui.PurchaseLogView purchaseLogView = new system.billing.ui.PurchaseLogView(LT("過去の購入履歴"));
                            purchaseLogView.SetLog(purchaseLog.Size(), log, true);
                            purchaseLogView.Show();
                        }
                        else {
                            system.billing.ui.BillingItem[] items = billing.GetItems();
                            string log = string.Empty;
                            int purchasedCount = 0;
                            for (int index = 0; index < items.Length; index++) {
                                if (items[index] != null) {
                                    if (items[index].GetState() == 1 && items[index].GetPurchase() != null) {
                                        if (java.lang.StringEx.Length(log) > 0) {
                                            log += "\n\n";
                                        }
                                        log = log + items[index].GetProductId() + "\n" + items[index].GetPurchase().GetOrderId();
                                        purchasedCount++;
                                    }
                                }
                            }
                            system.billing.ui.PurchaseLogView purchaseLogView = new system.billing.ui.PurchaseLogView(LT("現在の購入状態"));
                            purchaseLogView.SetLog(purchasedCount, log, false);
                            purchaseLogView.Show();
                        }
                    }
                    else {
                        if (this.apdat_.IsPushSoftLabel(47)) {
                            this.SetSoftLabel(string.Empty, string.Empty, null, null);
                            this.canvas_.UpdateSoftLabel();
                            this.password_ = null;
                            system.panel.InputPanel inputPanel = new system.panel.InputPanel(system.BririlinText.LT("サポート専用\nｼｮｯﾌﾟｺｰﾄﾞを入力して下さい"), string.Empty, 12, 0, system.BririlinText.LT("ｼｮｯﾌﾟｺｰﾄﾞ"));
                            inputPanel.Show(this.canvas_, delegate (string password) {
                                this.password_ = password;
                                if (this.password_ != null && java.lang.StringEx.Length(this.password_) > 0) {
                                    this.ThreadStart(22, null);
                                }
                            });
                            return true;
                        }
                        if (this.apdat_.IsPushSoftLabel(50)) {
                            return base.Push(new SubForm(SubForm.TYPE_MARKET_NOTES));
                        }
                    }
                    for (int pass = 0; pass < 2; pass++) {
                        if (this.switch1_) {
                            if (!this.Active()) {
                                return true;
                            }
                            this.select_ = global::main.AppData.ClampMax(this.select_, this.aryList_[this.page_].Size() - 1);
                            this.select_ = global::main.AppData.ClampMin(this.select_, 0);
                            this.ScrollUpdate(this.aryList_[this.page_].Size(), SHOW_MEDALSHOP_H);
                            if (this.list5_[5] != -1 && this.aryList_[0].Size() == 0) {
                                this.apdat_.ExecEvent(this.list5_[5]);
                                return base.Pop();
                            }
                            if (this.list5_[4] != -1) {
                                this.apdat_.ExecEvent(this.list5_[4]);
                            }
                            this.switch1_ = false;
                            break;
                        }
                        if (pass != 0) {
                            continue;
                        }
                        // Waits while an offerwall balance is being fetched.
                        if (system.form.TapjoyForm.AcquireBalance()) {
                            return true;
                        }
                        this.frame_++;
                        java.util.Vector goodsList = this.aryList_[this.page_];
                        // Mode 2 enters a category: remembers the row and opens its page. Mode 3
                        // returns. Each takes two frames.
                        if (this.mode_ == 2) {
                            if (this.frame_ == 1) {
                                game.DataPack dataPack = (game.DataPack)goodsList.ElementAt(this.select_);
                                data.ItemData itemData = dataPack.GetItemData(true);
                                this.value1_ = this.select_;
                                this.select_ = (this.scrollValue_ = 0);
                                this.page_ = itemData.data_[0][0];
                            }
                            if (this.frame_ >= 2) {
                                this.mode_ = 1;
                                this.frame_ = 0;
                            }
                        }
                        else if (this.mode_ == 3) {
                            if (this.frame_ == 1) {
                                this.select_ = this.value1_;
                                this.page_ = 0;
                            }
                            if (this.frame_ >= 2) {
                                this.mode_ = 0;
                                this.frame_ = 0;
                            }
                        }
                        else {
                            if (this.mode_ == 0) {
                                if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                                    this.select_ = (this.select_ - 1 + goodsList.Size()) % goodsList.Size();
                                }
                                else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                                    this.select_ = (this.select_ + 1 + goodsList.Size()) % goodsList.Size();
                                }
                            }
                            else if (this.mode_ == 1) {
                                this.ScrollControl(goodsList.Size(), SHOW_MEDALSHOP_H);
                            }
                            if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                                game.DataPack dataPack = (game.DataPack)goodsList.ElementAt(this.select_);
                                // A null entry links to the install offer.
                                if (dataPack == null) {
                                    if (!this.apdat_.CheckAlreadyEvent(596)) {
                                        this.apdat_.ExecEvent(596);
                                    }
                                    return base.Push(new system.form.InstallForm(0));
                                }
                                if (dataPack.type_ == 12) {
                                    system.billing.ui.BillingItem billingItem = dataPack.GetBillingItem();
                                    if (billingItem.GetState() == 1) {
                                        if (billingItem.id_ == 20 || billingItem.id_ == 21) {
                                            this.dialog_ = new SubForm(SubForm.TYPE_WAPPEN_DETAIL);
                                            this.dialog_.billingItem_ = billingItem;
                                            return base.Push(this.dialog_);
                                        }
                                        return base.Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("あー、残念ながら<br>そちらは<co=60,100,200>売り切れ</co>です。<br>他の商品もご覧下さいませ。"), java.lang.JString.ValueOf(-1)));
                                    }
                                    system.BririlinService shopService = system.BririlinService.GetInstance();
                                    // Real-money items show a one-off warning; flag 524288 is
                                    // saved at once so it appears once.
                                    if (!shopService.Check(524288)) {
                                        base.Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("おや、お目が高いですね。"), string.Empty));
                                        base.Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("こちらは<co=60,100,200>現実のお金で購入する</co>ステキな商品です。"), string.Empty));
                                        base.Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("ちびっこは、<co=60,100,200>保護者の方</co>に確認してから購入するようにして下さいね。フフフ。"), string.Empty));
                                        shopService.On(524288);
                                        try {
                                            shopService.Save();
                                        }
                                        catch (Exception) {
                                        }
                                        this.value4_ = 1;
                                        return true;
                                    }
                                    if (billingItem.id_ == 20 || billingItem.id_ == 21) {
                                        this.dialog_ = new SubForm(SubForm.TYPE_WAPPEN_DETAIL);
                                    }
                                    else {
                                        this.dialog_ = new SubForm(SubForm.TYPE_BUY_BILLING_ITEM);
                                    }
                                    this.dialog_.billingItem_ = billingItem;
                                    this.dialog_.skipUpdateBillingSales_ = true;
                                    return base.Push(this.dialog_);
                                }
                                data.ItemData shopItem = dataPack.GetItemData(true);
                                if (shopItem.IsMedalshopCategory()) {
                                    int category = shopItem.data_[0][0];
                                    // Category 1 needs server data and starts job 20; other
                                    // categories open at once.
                                    if (category == 1) {
                                        this.ThreadStart(20, null);
                                    }
                                    else {
                                        this.mode_ = 2;
                                        this.frame_ = 0;
                                    }
                                }
                                else if (dataPack.opt_[0] != 0) {
                                    if (shopItem.medalshopGroup_ == 4) {
                                        if (shopItem.id_ == 485) {
                                            return base.Push(new system.form.InstallForm(0));
                                        }
                                        if (shopItem.id_ == 486) {
                                            system.form.TapjoyForm.ShowOfferwall();
                                            return true;
                                        }
                                        // Group 4 holds special entries handled before the medal
                                        // check.
                                        if (shopItem.id_ == 491) {
                                            SubForm inviteForm = new SubForm(SubForm.TYPE_FRIEND_INVITE);
                                            inviteForm.chara_ = this.chara_;
                                            return base.Push(inviteForm);
                                        }
                                    }
                                    int medalCost = shopItem.GetMedalCost();
                                    // Medal balance is checked before any confirm is shown.
                                    if (this.apdat_.GetMedal() < medalCost) {
                                        return this.Push(LT("<0>が足りません", "青空ﾒﾀﾞﾙ"));
                                    }
                                    if (this.mode_ == 0) {
                                        if ((int)this.apdat_.save_.ints[25] >= this.apdat_.GetStaminaMax()) {
                                            return this.Push(LT("スタミナが満タンです"));
                                        }
                                        return this.Push(LT("<0>を<1>枚使って、\nスタミナを回復します", "青空ﾒﾀﾞﾙ\t" + shopItem.GetMedalCost()), LT(SubForm.BUTTONSTR_HAI_IIE));
                                    }
                                    this.ShopProcess(false);
                                }
                            }
                            else if (this.apdat_.IsPushSoftLabel(3)) {
                                if (this.th_ != null) {
                                    this.th_.Interrupt();
                                }
                                if (this.mode_ == 0) {
                                    if (this.list5_[2] != -1 && this.arg1_ == 0) {
                                        this.apdat_.ExecEvent(this.list5_[2], (string) null, (int[]) null);
                                    }
                                    return base.Pop();
                                }
                                if (this.mode_ == 1) {
                                    this.mode_ = 3;
                                    this.frame_ = 0;
                                }
                            }
                            if (this.canvas_.CheckKeyPulse(67108864)) {
                                return base.Push(new SubForm(SubForm.TYPE_MARKET_RIREKI));
                            }
                            if (this.canvas_.CheckKeyPulse(134217728)) {
                                string url = bririlin.common.cfg.Config.DEBUG ? "http://testportal.example/" : "http://portal.example/";
                                if (global::main.AppData.GetPlatform() == 3) {
                                    url += "iphone";
                                }
                                else {
                                    url += "android";
                                }
                                if (!MyFormBase.Jp()) {
                                    url += "/en";
                                }
                                url += "/faq";
                                url = url + "/faq_gm" + bririlin.common.cfg.Config.PID + ".html#billing";
                                Canvas.OpenBrowser(url);
                            }
                        }
                    }
                }
                else if (this.type_ == TYPE_GET_AIRPLANE || this.type_ == SubForm.TYPE_NEW_FLOOR || this.type_ == SubForm.TYPE_ADD_FLOOR || this.type_ == SubForm.TYPE_NEW_LUNCH || this.type_ == SubForm.TYPE_NEW_TRAINING || this.type_ == SubForm.TYPE_GIFT || this.type_ == SubForm.TYPE_PHOTO_BONUS || this.type_ == SubForm.TYPE_WAIRO_GIFT || this.type_ == SubForm.TYPE_NEW_AIRPLANE || this.type_ == SubForm.TYPE_NEW_PARTS || this.type_ == SubForm.TYPE_GUEST) {
                    if (bririlin.common.cfg.Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)) {
                        this.frame_ = 17;
                    }
                    if (this.type_ == SubForm.TYPE_GIFT && this.arg1_ == 1) {
                        this.UpdateViewport();
                    }
                    if (this.value1_ == 1) {
                        this.value1_ = 0;
                        SubForm saleForm = new SubForm(SubForm.TYPE_SALE_PLANE_SELECT);
                        saleForm.airplane_ = this.airplane_;
                        saleForm.arg1_ = 1;
                        base.Push(saleForm);
                        return base.Pop();
                    }
                    // Input opens at frame 17.
                    if (this.frame_ >= 17) {
                        this.apdat_.resCom_.seb[42].Frame();
                        if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK) || (bririlin.common.cfg.Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))) {
                            if (this.type_ == TYPE_GET_AIRPLANE && this.arg1_ == 1) {
                                this.airplane_.GetData().new_ = false;
                            }
                            // A new plane that goes over the hangar limit opens the sale list next
                            // frame (value1_ 1).
                            if (this.arg1_ != 2 && this.type_ == TYPE_GET_AIRPLANE && this.apdat_.airplanes_.Size() > this.apdat_.GetAirplaneMax()) {
                                this.apdat_.ExecEvent(322);
                                this.value1_ = 1;
                                return true;
                            }
                            if (this.type_ == SubForm.TYPE_GIFT || this.type_ == SubForm.TYPE_PHOTO_BONUS || this.type_ == SubForm.TYPE_WAIRO_GIFT) {
                                if (this.data_.type_ == 10) {
                                    game.Item item = this.data_.GetItem();
                                    int count = 1;
                                    // opt_[0], when present, is the gift count; otherwise 1.
                                    if (this.data_.opt_ != null && 0 < this.data_.opt_.Length) {
                                        count = this.data_.opt_[0];
                                    }
                                    data.ItemData itemData = item.GetData();
                                    if (itemData.state_ == 0 && !itemData.hiddenNew_) {
                                        itemData.hiddenNew_ = true;
                                        itemData.new_ = true;
                                    }
                                    this.apdat_.AddStockItem(item.GetItemId(), item.GetQuality(), (long)count);
                                }
                                else {
                                    game.Parts parts = this.data_.GetParts();
                                    this.apdat_.AddStockParts(parts);
                                }
                            }
                            if (this.type_ == SubForm.TYPE_NEW_FLOOR || this.type_ == SubForm.TYPE_ADD_FLOOR) {
                                this.apdat_.On(16777216L);
                                this.apdat_.SetGuestChara(15, true);
                            }
                            return base.Pop();
                        }
                    }
                }
                else if (this.type_ == SubForm.TYPE_ARENA_RESULT) {
                    if (bririlin.common.cfg.Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)) {
                        this.frame_ = 17;
                    }
                    if (this.frame_ >= 17) {
                        this.apdat_.resCom_.seb[42].Frame();
                        if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK) || (bririlin.common.cfg.Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))) {
                            return base.Pop();
                        }
                    }
                }
                else if (this.type_ == SubForm.TYPE_REPAIR_FINISH) {
                    this.frame_++;
                    if (this.value2_ > 0) {
                        // Repair fills by a third of the remaining amount each frame, at least 1.
                        // Example: 30 gives 10, 7, 5, ...
                        int amount = global::main.AppData.ClampMin(this.value2_ / 3, 1);
                        this.airplane_.durability_ += amount;
                        this.value2_ -= amount;
                    }
                    if (this.mode_ == 0) {
                        if (this.frame_ == 17) {
                            this.value2_ = this.airplane_.GetDurabilityMax(true) - this.airplane_.durability_;
                            this.apdat_.PlaySe(6);
                        }
                        if (this.frame_ >= 27) {
                            this.mode_ = 1;
                            this.frame_ = 0;
                        }
                    }
                    if (this.mode_ == 1 && this.value2_ <= 0) {
                        this.mode_ = 2;
                        this.frame_ = 0;
                    }
                    if (this.mode_ == 2) {
                        this.switch1_ = true;
                        if (this.switch1_ && this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                            return base.Pop();
                        }
                    }
                }
                else if (this.type_ == TYPE_EQUIP_PARTS || this.type_ == TYPE_EQUIP_ARMS) {
                    game.Parts parts = this.ControlPartsTable();
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        object[] category = (object[])this.ary1_.ElementAt(this.page_);
                        java.util.Vector categoryParts = (java.util.Vector)category[1];
                        if (categoryParts.Size() == 0) {
                            return base.Pop();
                        }
                        if (this.airplane_.CheckEquipPossible(parts)) {
                            // Category slots are {equipped, max}; a full category blocks another
                            // part.
                            if (parts != null && this.equipPartsCategories_ != null && this.equipPartsCategories_[parts.GetCategoryId()][0] >= this.equipPartsCategories_[parts.GetCategoryId()][1]) {
                                int equipMax = this.equipPartsCategories_[parts.GetCategoryId()][1];
                                if (equipMax == 1) {
                                    return this.Push(LT("<0>ﾊﾟｰﾂは装着済みです", parts.GetCategory().name_));
                                }
                                return this.Push(LT("<0>ﾊﾟｰﾂは <1>個まで装着出来ます", parts.GetCategory().name_ + "\t" + equipMax));
                            }
                            else {
                                // The first part with a special effect runs a one-off hint.
                                if (!this.apdat_.CheckAlreadyEvent(474) && parts != null && parts.specialEffects_.Size() > 0) {
                                    int[] specialEffect = (int[])parts.specialEffects_.FirstElement();
                                    data.SpecialEffectData specialEffectData = this.apdat_.specialEffectData_[specialEffect[0]];
                                    this.apdat_.ExecEvent(474, specialEffectData.name_);
                                    if (!this.apdat_.CheckAlreadyEvent(475)) {
                                        this.apdat_.ExecEvent(475);
                                    }
                                }
                                this.parts_ = parts;
                                return this.Pop(1);
                            }
                        }
                        else {
                            return this.Push(LT("この機体は<co=60,100,200><0></co>を\n装着出来ません", parts.GetCategory().name_));
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == TYPE_FIELD_SELECT || this.type_ == SubForm.TYPE_BELL_FIELD) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.type_ == SubForm.TYPE_BELL_STAGE) {
                            if (this.dialog_.result_ != -1) {
                                return this.Pop(this.dialog_.result_);
                            }
                        }
                        else if (this.dialog_.type_ == SubForm.TYPE_TOWN_INFO) {
                            data.TownData townData = this.apdat_.townData_[this.dialog_.list1_[this.dialog_.page_]];
                            for (int index = 0; index < this.qlist1_[this.page_].Length; index++) {
                                if (this.qlist1_[this.page_][index] != -1) {
                                    data.AreaData areaData = this.apdat_.areaData_[this.qlist1_[this.page_][index]];
                                    if (areaData.GetTown() == townData) {
                                        this.select_ = index;
                                        this.ScrollUpdate(this.qlist1_[this.page_].Length, 4);
                                    }
                                }
                            }
                            if (this.dialog_.result_ != -1) {
                                return this.Pop(this.dialog_.result_);
                            }
                        }
                        else if (this.dialog_.type_ == TYPE_DIALOG || this.dialog_.type_ == SubForm.TYPE_DIALOG_MEDAL) {
                            // Medal restart of a challenge refills one ticket and, at max,
                            // restarts the refill timer.
                            if (this.dialog_.result_ == 0) {
                                int challengeMedal = this.apdat_.GetChallengeMedal();
                                global::main.Counter.CountUp(global::main.Counter.Type.Challenge, challengeMedal, null);
                                this.apdat_.SubMedal(challengeMedal, 4, new int[0]);
                                this.apdat_.save_.ints[global::main.AppData.SAVEI_CHALLENGE_CLOSE] = 0;
                                this.apdat_.save_.ints[125]++;
                                this.apdat_.save_.ints[global::main.AppData.SAVEI_CHALLENGE_TICKET]++;
                                if ((int)this.apdat_.save_.ints[global::main.AppData.SAVEI_CHALLENGE_TICKET] >= this.apdat_.GetChallengeTicketMax()) {
                                    this.apdat_.save_.lngs[36] = global::main.AppData.GetTimeMillis();
                                }
                                this.mode_ = 1;
                                this.frame_ = 0;
                                this.apdat_.PlayJingle(21, 20);
                            }
                        }
                        this.dialog_ = null;
                    }
                    if (this.mode_ == 1) {
                        this.frame_++;
                        if (this.frame_ >= 35) {
                            this.mode_ = 0;
                            this.frame_ = 0;
                        }
                    }
                    else {
                        int previousPage = this.page_;
                        if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                            this.page_ = (this.page_ - 1 + this.qlist1_.Length) % this.qlist1_.Length;
                        }
                        else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                            this.page_ = (this.page_ + 1 + this.qlist1_.Length) % this.qlist1_.Length;
                        }
                        if (previousPage != this.page_) {
                            this.scrollValue_ = (this.select_ = 0);
                        }
                        if (this.type_ == TYPE_FIELD_SELECT) {
                            this.apdat_.UpdateChallengeTicket();
                            // Refilled tickets clear the waiting flag.
                            if ((int)this.apdat_.save_.ints[global::main.AppData.SAVEI_CHALLENGE_CLOSE] == 1 && (int)this.apdat_.save_.ints[global::main.AppData.SAVEI_CHALLENGE_TICKET] > 0) {
                                this.apdat_.save_.ints[global::main.AppData.SAVEI_CHALLENGE_CLOSE] = 0;
                                this.apdat_.save_.ints[125] = 0;
                            }
                        }
                        int[] areas = this.qlist1_[this.page_];
                        if (areas.Length > 0) {
                            this.ScrollControl(areas.Length, 4);
                        }
                        if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                            if (this.select_ < areas.Length) {
                                // Entry -1 is the arena; its intro plays once first.
                                if (areas[this.select_] == -1) {
                                    if (!this.apdat_.CheckAlreadyEvent(615)) {
                                        this.apdat_.ExecEvent(615);
                                    }
                                    else {
                                        base.Push(new SubForm(SubForm.TYPE_ARENA));
                                    }
                                    return true;
                                }
                                data.AreaData areaData = this.apdat_.areaData_[areas[this.select_]];
                                if (this.type_ == TYPE_FIELD_SELECT) {
                                    if (areaData.IsChallenge()) {
                                        // A challenge while waiting offers a paid restart.
                                        if ((int)this.apdat_.save_.ints[global::main.AppData.SAVEI_CHALLENGE_CLOSE] == 1) {
                                            int challengeMedal = this.apdat_.GetChallengeMedal();
                                            this.dialog_ = MakeMedalDialogYesNo(LT("<0>を <co=60,100,200><1>枚</co>使って、\nすぐに再開しますか？", "青空ﾒﾀﾞﾙ\t" + challengeMedal), challengeMedal, -1);
                                            return base.Push(this.dialog_);
                                        }
                                        this.dialog_ = new SubForm(SubForm.TYPE_CHALLENGE_AREA);
                                    }
                                    else {
                                        this.dialog_ = new SubForm(TYPE_STAGE_SELECT);
                                    }
                                }
                                else if (this.type_ == SubForm.TYPE_BELL_FIELD) {
                                    this.dialog_ = new SubForm(SubForm.TYPE_BELL_STAGE);
                                }
                                if (this.dialog_ != null) {
                                    this.dialog_.area_ = areaData;
                                    return base.Push(this.dialog_);
                                }
                            }
                        }
                        else {
                            if (this.apdat_.IsPushSoftLabel(3)) {
                                if (this.type_ == SubForm.TYPE_BELL_FIELD) {
                                    this.apdat_.ExecEvent(331);
                                }
                                return base.Pop();
                            }
                            if (this.apdat_.IsPushSoftLabel(52)) {
                                this.apdat_.ExecEvent(559);
                            }
                            else {
                                if (this.apdat_.IsPushSoftLabel(54)) {
                                    RankForm rankForm = new RankForm();
                                    rankForm.arg_ = new object[] { new java.lang.JInteger(2) };
                                    return base.Push(rankForm);
                                }
                                if (this.canvas_.CheckKeyPulse(Canvas.KEY_CHECK)) {
                                    this.dialog_ = new SubForm(SubForm.TYPE_TOWN_INFO);
                                    if (this.qlist1_[this.page_][this.select_] != -1) {
                                        data.AreaData areaData = this.apdat_.areaData_[this.qlist1_[this.page_][this.select_]];
                                        data.TownData town = areaData.GetTown();
                                        if (town != null && town.state_ == 1) {
                                            this.dialog_.town_ = town;
                                        }
                                    }
                                    return base.Push(this.dialog_);
                                }
                            }
                        }
                    }
                }
                else if (this.type_ == TYPE_STAGE_SELECT || this.type_ == SubForm.TYPE_BELL_STAGE || this.type_ == SubForm.TYPE_CHALLENGE_AREA) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.type_ == SubForm.TYPE_ADVENTURE_PLAN) {
                            if (this.dialog_.result_ != -1) {
                                return base.Pop();
                            }
                        }
                        else if (this.dialog_.type_ == TYPE_DIALOG) {
                            if (this.dialog_.result_ == 0) {
                                this.apdat_.SubMoney(this.stage_.GetBellCost());
                                this.dialog_ = new SubForm(SubForm.TYPE_BELL_EXEC);
                                this.dialog_.stage_ = this.stage_;
                                return base.Push(this.dialog_);
                            }
                        }
                        else if (this.dialog_.type_ == SubForm.TYPE_BELL_EXEC && this.dialog_.result_ != -1) {
                            return this.Pop(this.dialog_.result_);
                        }
                        this.dialog_ = null;
                    }
                    if (this.mode_ == 1) {
                        this.frame_++;
                        // Fill animation starts at frame 40; each cell rises by 15 until all reach
                        // 100.
                        if (this.qlist1_ != null && this.frame_ >= 40) {
                            bool finished = true;
                            for (int row = 0; row < this.qlist1_.Length; row++) {
                                for (int column = 0; column < this.qlist1_[row].Length; column++) {
                                    this.qlist1_[row][column] += 15;
                                    if (this.qlist1_[row][column] < 100) {
                                        finished = false;
                                    }
                                }
                            }
                            if (finished) {
                                this.mode_ = 0;
                            }
                        }
                    }
                    else if (this.mode_ == 0) {
                        if (this.list1_.Length > 0) {
                            int previousPage = this.page_;
                            if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                                this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
                            }
                            else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                                this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
                            }
                            if (previousPage != this.page_) {
                                this.frame3_ = 0;
                            }
                        }
                        if (this.type_ == SubForm.TYPE_CHALLENGE_AREA) {
                            this.frame3_++;
                            int previousBonus = this.list3_[this.page_];
                            if (this.canvas_.CheckKeyRepeat(Canvas.KEY_CHECK)) {
                                this.list3_[this.page_] = (this.list3_[this.page_] - 1 + this.clist2_[this.page_].Length) % this.clist2_[this.page_].Length;
                            }
                            if (this.canvas_.CheckKeyRepeat(67108864)) {
                                this.list3_[this.page_] = (this.list3_[this.page_] + 1 + this.clist2_[this.page_].Length) % this.clist2_[this.page_].Length;
                            }
                            if (previousBonus != this.list3_[this.page_]) {
                                this.frame3_ = 0;
                            }
                        }
                        this.ScrollControl(2, 1);
                        if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                            if (this.page_ < this.list1_.Length) {
                                this.stage_ = this.apdat_.stageData_[this.list1_[this.page_]];
                                if (this.type_ == TYPE_STAGE_SELECT) {
                                    // Stamina shortfall shows a one-off event, then the refill
                                    // dialog afterwards.
                                    if ((int)this.apdat_.save_.ints[25] < this.stage_.GetStaminaCost()) {
                                        if (!this.apdat_.CheckAlreadyEvent(226)) {
                                            this.apdat_.ExecEvent(226);
                                        }
                                        else {
                                            base.Push(MakeStaminaDialog());
                                        }
                                        return true;
                                    }
                                    else {
                                        if (!this.apdat_.CheckMoney(this.stage_.GetDepartCost())) {
                                            return this.Push(LT("出発費用が不足しています"));
                                        }
                                        this.dialog_ = new SubForm(SubForm.TYPE_ADVENTURE_PLAN);
                                        this.dialog_.area_ = this.area_;
                                        this.dialog_.stage_ = this.stage_;
                                        return base.Push(this.dialog_);
                                    }
                                }
                                else if (this.type_ == SubForm.TYPE_BELL_STAGE) {
                                    // The bell needs a cleared stage (state 2).
                                    if (this.stage_.state_ != 2) {
                                        this.apdat_.ExecEvent(333);
                                        return true;
                                    }
                                    if (!this.apdat_.CheckMoney(this.stage_.GetBellCost())) {
                                        return this.Push(LT("お金が足りません"));
                                    }
                                    return this.Push(LT("<0>支払い、\nベルを鳴らします", MyFormBase.YEN(this.stage_.GetBellCost())), LT(SubForm.BUTTONSTR_HAI_IIE));
                                }
                                else if (this.type_ == SubForm.TYPE_CHALLENGE_AREA) {
                                    // The chosen challenge bonus is saved before planning, so
                                    // departure can read it.
                                    this.apdat_.save_.ints[123] = this.clist2_[this.page_][this.list3_[this.page_]][0];
                                    this.dialog_ = new SubForm(SubForm.TYPE_ADVENTURE_PLAN);
                                    this.dialog_.area_ = this.area_;
                                    this.dialog_.stage_ = this.stage_;
                                    return base.Push(this.dialog_);
                                }
                            }
                        }
                        else if (this.apdat_.IsPushSoftLabel(3)) {
                            return base.Pop();
                        }
                    }
                }
                else if (this.type_ == TYPE_AIRPLANE_LIST || this.type_ == TYPE_BOARD_AIRPLANELIST || this.type_ == SubForm.TYPE_SALEPLANE_LIST || this.type_ == SubForm.TYPE_TRUNK_PUSH_LIST || this.type_ == SubForm.TYPE_TRUNK_POP_LIST) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.type_ == SubForm.TYPE_TRUNK_PUSH_SELECT || this.dialog_.type_ == SubForm.TYPE_TRUNK_POP_SELECT) {
                            this.select_ = this.dialog_.page_;
                            this.ScrollUpdate(this.list1_.Length, 6);
                        }
                        else {
                            // The sale list keeps running after a sale; other lists close with the
                            // child's result.
                            if (this.dialog_.result_ != -1 && this.type_ != SubForm.TYPE_SALEPLANE_LIST) {
                                return this.Pop(this.dialog_.result_);
                            }
                            if (this.type_ == TYPE_BOARD_AIRPLANELIST) {
                                int planeId = this.dialog_.list1_[this.dialog_.page_];
                                for (int index = 0; index < this.list1_.Length; index++) {
                                    if (this.list1_[index] == planeId) {
                                        this.select_ = index;
                                        this.ScrollUpdate(this.list1_.Length, 6);
                                    }
                                }
                            }
                            else {
                                this.list1_ = this.dialog_.list1_;
                                this.select_ = this.dialog_.page_;
                                this.select_ = global::main.AppData.ClampMin(this.select_, 0);
                                this.ScrollUpdate(this.list1_.Length, 6);
                            }
                        }
                        this.dialog_ = null;
                    }
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
                    }
                    if (this.list1_.Length > 0) {
                        this.ScrollControl(this.list1_.Length, 6);
                    }
                    // Images load only for the 6 visible rows when the scroll moves.
                    if (this.oldScrollValue_ != this.scrollValue_) {
                        game.Airplane[] visiblePlanes = new game.Airplane[6];
                        for (int row = 0; row < visiblePlanes.Length; row++) {
                            int index = this.scrollValue_ + row;
                            if (index < this.list1_.Length) {
                                visiblePlanes[row] = this.GetPlane(this.list1_[index]);
                            }
                        }
                        this.apdat_.UpdateAirplaneImages(visiblePlanes, true);
                        this.oldScrollValue_ = this.scrollValue_;
                    }
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        if (this.list1_.Length > 0 && this.select_ < this.list1_.Length) {
                            int tab = this.tabs_[this.page_];
                            if (this.type_ == TYPE_BOARD_AIRPLANELIST) {
                                // Entry -1 is "remove plane" and closes with -99.
                                if (this.list1_[this.select_] == -1) {
                                    return this.Pop(-99);
                                }
                                this.dialog_ = new SubForm(TYPE_BOARD_AIRPLANE);
                                this.dialog_.qlist2_ = this.qlist1_;
                                this.dialog_.chara_ = this.chara_;
                                List<int> planeIds = new List<int>();
                                for (int index = 0; index < this.list1_.Length; index++) {
                                    if (this.list1_[index] != -1) {
                                        planeIds.Add(this.list1_[index]);
                                    }
                                }
                                this.dialog_.list1_ = planeIds.ToArray();
                            }
                            else if (this.type_ == SubForm.TYPE_SALEPLANE_LIST) {
                                this.dialog_ = new SubForm(SubForm.TYPE_SALE_PLANE_SELECT);
                                this.dialog_.list1_ = this.list1_;
                                this.dialog_.page_ = this.select_;
                                this.dialog_.arg1_ = 9;
                            }
                            else if (this.type_ == SubForm.TYPE_TRUNK_PUSH_LIST || this.type_ == SubForm.TYPE_TRUNK_POP_LIST) {
                                this.SwitchTrunkSelect(this.select_);
                            }
                            else {
                                this.dialog_ = new SubForm(TYPE_AIRPLANE_INFO);
                            }
                            if (this.dialog_ != null) {
                                if (this.dialog_.list1_ == null) {
                                    this.dialog_.list1_ = this.list1_;
                                }
                                this.dialog_.airplane_ = this.GetPlane(this.list1_[this.select_]);
                                // Tabs 2, 4 and 5 open the detail on a set sub-tab; tab 3 shows
                                // only the first three tabs.
                                if (tab == 4) {
                                    this.dialog_.scrollValue_ = 1;
                                }
                                if (tab == 2) {
                                    this.dialog_.scrollValue_ = 1;
                                }
                                if (tab == 5) {
                                    this.dialog_.scrollValue_ = 2;
                                }
                                if (tab == 3) {
                                    this.dialog_.tabs_ = new int[] { 0, 1, 2 };
                                }
                                return base.Push(this.dialog_);
                            }
                        }
                    }
                    else {
                        if (this.apdat_.IsPushSoftLabel(3) || this.apdat_.IsPushSoftLabel(22)) {
                            if (this.type_ == SubForm.TYPE_SALEPLANE_LIST) {
                                this.apdat_.ExecEvent(252);
                            }
                            return base.Pop();
                        }
                        if (this.apdat_.IsPushSoftLabel(21)) {
                            SubForm sortForm = new SubForm(SubForm.TYPE_PLANE_SORT_MENU);
                            sortForm.list1_ = this.list1_;
                            return base.Push(sortForm);
                        }
                        if (this.apdat_.IsPushSoftLabel(14)) {
                            if (this.type_ == SubForm.TYPE_TRUNK_PUSH_LIST) {
                                this.dialog_ = new SubForm(SubForm.TYPE_TRUNK_PUSH_SELECT);
                            }
                            else if (this.type_ == SubForm.TYPE_TRUNK_POP_LIST) {
                                this.dialog_ = new SubForm(SubForm.TYPE_TRUNK_POP_SELECT);
                            }
                            if (this.dialog_ != null) {
                                this.dialog_.list1_ = this.list1_;
                                this.dialog_.selectList_ = this.selectList_;
                                this.dialog_.page_ = this.select_;
                                this.dialog_.ary3_ = this.ary3_;
                                return base.Push(this.dialog_);
                            }
                        }
                    }
                }
                else if (this.type_ == TYPE_QUEST_LIST) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.result_ != -1) {
                            return this.Pop(this.dialog_.result_);
                        }
                        java.util.Vector quests = this.aryList_[this.page_];
                        if (quests.Size() > 0) {
                            object selected = this.dialog_.ary1_.ElementAt(this.dialog_.page_);
                            for (int index = 0; index < quests.Size(); index++) {
                                if (selected == quests.ElementAt(index)) {
                                    this.select_ = index;
                                    break;
                                }
                            }
                        }
                        this.select_ = global::main.AppData.ClampMax(this.select_, quests.Size() - 1);
                        this.ScrollUpdate(quests.Size(), 4);
                        this.dialog_ = null;
                    }
                    this.apdat_.PlayBgm(2);
                    int previousPage = this.page_;
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        this.page_ = (this.page_ - 1 + this.aryList_.Length) % this.aryList_.Length;
                    }
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        this.page_ = (this.page_ + 1 + this.aryList_.Length) % this.aryList_.Length;
                    }
                    if (this.page_ != previousPage || this.page_ != this.oldPage_) {
                        this.select_ = 0;
                        this.scrollValue_ = 0;
                    }
                    this.oldPage_ = this.page_;
                    int rows = 4;
                    // Page 2 rows are half height, so 8 fit in place of 4.
                    if (this.page_ == 2) {
                        rows *= 2;
                    }
                    this.ScrollControl(this.aryList_[this.page_].Size(), rows);
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        if (this.page_ < 2 && this.aryList_[this.page_].Size() > 0) {
                            this.dialog_ = new SubForm(TYPE_QUEST_INFO);
                            this.dialog_.arg1_ = this.page_;
                            this.dialog_.ary1_ = this.aryList_[this.page_];
                            this.dialog_.page_ = this.select_;
                            this.dialog_.aryList_ = this.aryList_;
                            return base.Push(this.dialog_);
                        }
                    }
                    else {
                        if (this.apdat_.IsPushSoftLabel(3)) {
                            return base.Pop();
                        }
                        if (this.apdat_.IsPushSoftLabel(19)) {
                            this.mode_ = (this.mode_ + 1) % 2;
                        }
                    }
                }
                else if (this.type_ == TYPE_QUEST_INFO) {
                    if (this.dialog_ != null) {
                        SubForm closedDialog = this.dialog_;
                        this.dialog_ = null;
                        if (closedDialog.type_ == SubForm.TYPE_ADVENTURE_PLAN) {
                            if (closedDialog.result_ != -1) {
                                return this.Pop(closedDialog.result_);
                            }
                        }
                        else if (closedDialog.result_ == 0) {
                            game.Quest quest = (game.Quest)this.ary1_.ElementAt(this.page_);
                            // Cancelling an accepted quest runs its failure script or event and
                            // moves it back to the open list.
                            if (quest.state_ == 1) {
                                this.apdat_.save_.ints[6] = quest.client_;
                                if (quest.data_.failureScript_.Length > 0) {
                                    this.apdat_.ExecuteScript(quest.data_.failureScript_, true, quest.GetScriptArgument(), null, 0);
                                }
                                else {
                                    this.apdat_.ExecEvent(116, quest.GetScriptArgument());
                                }
                                quest.ChangeState(0);
                                this.ary1_.RemoveElement(quest);
                                this.aryList_[1].AddElement(quest);
                                this.page_ = global::main.AppData.ClampMax(this.page_, this.ary1_.Size() - 1);
                                return base.Pop();
                            }
                        }
                    }
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        this.page_ = (this.page_ - 1 + this.ary1_.Size()) % this.ary1_.Size();
                    }
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        this.page_ = (this.page_ + 1 + this.ary1_.Size()) % this.ary1_.Size();
                    }
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        game.Quest quest = (game.Quest)this.ary1_.ElementAt(this.page_);
                        if (quest.CheckClear()) {
                            // Type 3 quests are paid to start: fee charged, started at once, moved
                            // to the active list.
                            if (quest.questType_ == 3) {
                                this.apdat_.SubMoney((long)quest.questData_[0]);
                                this.apdat_.save_.ints[6] = quest.client_;
                                base.Push(MakeWait(5, 1));
                                if (quest.data_.execsScript_.Length > 0) {
                                    this.apdat_.ExecuteScript(quest.data_.execsScript_, true, quest.GetScriptArgument(), null, 0);
                                }
                                else {
                                    this.apdat_.ExecEvent(118, quest.GetScriptArgument());
                                }
                                quest.ChangeState(2);
                                if (this.ary1_ != this.aryList_[0]) {
                                    this.ary1_.RemoveElement(quest);
                                    this.aryList_[0].AddElement(quest);
                                }
                                this.apdat_.AddPopupMessage(0, LT("『<co=0,0,200><0></co>』開始", quest.GetName()));
                                this.page_ = global::main.AppData.ClampMax(this.page_, this.ary1_.Size() - 1);
                                return this.Pop(1);
                            }
                            // Delivery quests take the item count from stock before completing.
                            data.ItemData itemData = this.apdat_.itemData_[quest.questData_[0]];
                            itemData.AddStock((long)(-quest.questData_[1]));
                            this.apdat_.CompleteQuest(quest, true);
                            this.ary1_.RemoveElement(quest);
                            if (!quest.IsRandomQuest()) {
                                this.aryList_[2].AddElement(quest.data_);
                            }
                            else if ((int)this.apdat_.save_.ints[56] == 1) {
                                this.aryList_[2].AddElement(null);
                            }
                            this.page_ = global::main.AppData.ClampMax(this.page_, this.ary1_.Size() - 1);
                            return base.Pop();
                        }
                        if (quest.state_ == 0) {
                            if (quest.questType_ == 1 || quest.questType_ == 2) {
                                data.AreaData field = quest.GetField();
                                if (field.state_ == 0) {
                                    this.apdat_.ExecEvent(348, field.name_);
                                }
                                else {
                                    int staminaCost = quest.GetStaminaCost();
                                    if (staminaCost > 0 && (int)this.apdat_.save_.ints[25] < staminaCost) {
                                        if (!this.apdat_.CheckAlreadyEvent(226)) {
                                            this.apdat_.ExecEvent(226);
                                        }
                                        else {
                                            base.Push(MakeStaminaDialog());
                                        }
                                        return true;
                                    }
                                    this.dialog_ = new SubForm(SubForm.TYPE_ADVENTURE_PLAN);
                                    this.dialog_.area_ = quest.GetField();
                                    this.dialog_.stage_ = quest.GetStage();
                                    this.dialog_.quest_ = quest;
                                    return base.Push(this.dialog_);
                                }
                            }
                            else {
                                if (quest.questType_ == 3) {
                                    return this.Push(LT("費用が不足しています"));
                                }
                                // The active quest limit blocks new ones.
                                if (this.apdat_.GetAcceptQuestMax() <= this.apdat_.GetAcceptQuestNum()) {
                                    this.apdat_.ExecEvent(228, java.lang.JString.ValueOf(this.apdat_.GetAcceptQuestNum()));
                                    return true;
                                }
                                this.apdat_.save_.ints[6] = quest.client_;
                                if (quest.data_.execsScript_.Length > 0 && quest.data_.questType_ != 3) {
                                    this.apdat_.ExecuteScript(quest.data_.execsScript_, true, quest.GetScriptArgument(), null, 0);
                                }
                                this.apdat_.ExecEvent(176, quest.GetScriptArgument());
                                quest.ChangeState(1);
                                this.ary1_.RemoveElement(quest);
                                this.aryList_[0].AddElement(quest);
                                this.page_ = global::main.AppData.ClampMax(this.page_, this.ary1_.Size() - 1);
                                return base.Pop();
                            }
                        }
                        else if (quest.state_ == 1) {
                            return this.Push(LT("この依頼をキャンセルします"), LT(SubForm.BUTTONSTR_HAI_IIE), 1);
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == TYPE_NOTICE) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.dialogId_ == SubForm.DLGID_CONTINUE) {
                            if (this.dialog_.result_ == 0) {
                                this.mode_ = 1;
                                this.frame_ = 0;
                                global::main.Counter.CountUp(global::main.Counter.Type.Continue, this.apdat_.GetRetryCost(), null);
                                this.apdat_.SubMedal(this.apdat_.GetRetryCost(), 4, new int[0]);
                            }
                        }
                        else if (this.dialog_.result_ == 0) {
                            return base.Pop();
                        }
                        this.dialog_ = null;
                    }
                    if (this.mode_ == 0) {
                        if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                            if (this.arg2_ == 1) {
                                return this.Push(LT("あきらめて撤退します"), LT(SubForm.BUTTONSTR_HAI_IIE));
                            }
                            return base.Pop();
                        }
                        else if (this.canvas_.CheckKeyPulse(Canvas.KEY_CHECK)) {
                            this.dialog_ = MakeMedalDialogYesNo(LT("<0>を使って\nｺﾝﾃｨﾆｭｰしますか？", "青空ﾒﾀﾞﾙ"), this.apdat_.GetRetryCost(), SubForm.DLGID_CONTINUE);
                            return base.Push(this.dialog_);
                        }
                    }
                    else {
                        this.frame_++;
                        // The continue animation lasts 16 frames plus 2 per extra medal cost. Then
                        // every unit recovers and the battle restarts its turn order at turn 1.
                        if (this.frame_ >= 16 + (this.apdat_.GetRetryCost() - 1) * 2) {
                            game.field.FieldUnit[] units = this.apdat_.field_.myGroup_.units_;
                            for (int index = 0; index < units.Length; index++) {
                                game.field.FieldUnit fieldUnit = units[index];
                                if (fieldUnit != null) {
                                    game.StatusBox statusBox = this.apdat_.statusBox_[index];
                                    statusBox.Effect(1, null);
                                    this.apdat_.PlaySe(41);
                                    fieldUnit.Recovery();
                                    this.apdat_.frmBattle_.battleResult_ = -1;
                                    this.apdat_.frmBattle_.UpdateTurnOrder();
                                    this.apdat_.frmBattle_.UpdateTurnObjects();
                                    this.apdat_.frmBattle_.AddScriptTurnObjectWait();
                                    this.apdat_.frmBattle_.ChangeState(2);
                                    this.apdat_.field_.turn_ = (this.apdat_.field_.lastTurn_ = 1);
                                    this.apdat_.field_.turnDecimal_ = (this.apdat_.field_.lastTurnDecimal_ = 0);
                                }
                            }
                            return base.Pop();
                        }
                    }
                }
                else if (this.type_ == TYPE_IMPROVE_PLANE) {
                    // Parts editing. ary1_ and ary2_ hold the starting parts and stock so edits
                    // can be undone.
                    bool improve = false;
                    if (this.dialog_ != null) {
                        if (this.dialog_.type_ == TYPE_EQUIP_PARTS) {
                            if (this.dialog_.result_ != -1) {
                                this.airplane_.Equip(this.dialog_.parts_, 0, this.select_);
                            }
                        }
                        else if (this.dialog_.type_ == SubForm.TYPE_IMPROVE_CONFIRM) {
                            if (this.dialog_.result_ != -1) {
                                return this.Pop(this.dialog_.result_);
                            }
                        }
                        else if (this.dialog_.type_ == TYPE_DIALOG && this.dialog_.result_ == 0) {
                            if (this.dialog_.dialogId_ == SubForm.DLGID_WEIGHTOVER) {
                                improve = true;
                            }
                            else {
                                for (int slot = 0; slot < this.ary1_.Size(); slot++) {
                                    this.airplane_.parts_[0][slot] = (game.Parts)this.ary1_.ElementAt(slot);
                                }
                                this.apdat_.parts_.RemoveAllElements();
                                for (int index = 0; index < this.ary2_.Size(); index++) {
                                    this.apdat_.parts_.AddElement(this.ary2_.ElementAt(index));
                                }
                                this.apdat_.UpdateStore();
                                return base.Pop();
                            }
                        }
                        this.dialog_ = null;
                    }
                    // value1_ 1 takes the snapshot once, on the first frame.
                    if (this.value1_ == 1) {
                        int slotCount = this.airplane_.GetSpeck(10);
                        this.ary1_ = new java.util.Vector();
                        for (int slot = 0; slot < slotCount; slot++) {
                            this.ary1_.AddElement(this.airplane_.parts_[0][slot]);
                        }
                        this.ary2_ = new java.util.Vector();
                        for (int index = 0; index < this.apdat_.parts_.Size(); index++) {
                            this.ary2_.AddElement(this.apdat_.parts_.ElementAt(index));
                        }
                        this.value1_ = 0;
                    }
                    if (!improve) {
                        int count = 2;
                        if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                            this.page_ = (this.page_ - 1 + count) % count;
                        }
                        else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                            this.page_ = (this.page_ + 1 + count) % count;
                        }
                        count = this.ary1_.Size() + 1;
                        if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                            this.select_ = (this.select_ - 1 + count) % count;
                        }
                        else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                            this.select_ = (this.select_ + 1 + count) % count;
                        }
                        if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                            if (this.select_ < this.ary1_.Size()) {
                                if ((int)this.apdat_.save_.ints[36] == 0) {
                                    bool noParts = true;
                                    for (int index = 0; index < this.apdat_.parts_.Size(); index++) {
                                        game.Parts stockParts = (game.Parts)this.apdat_.parts_.ElementAt(index);
                                        if (stockParts != null && stockParts.IsParts()) {
                                            noParts = false;
                                            break;
                                        }
                                    }
                                    if (noParts) {
                                        this.apdat_.ExecEvent(465);
                                        return true;
                                    }
                                }
                                this.dialog_ = new SubForm(TYPE_EQUIP_PARTS);
                                this.dialog_.airplane_ = this.airplane_;
                                this.dialog_.parts_ = this.airplane_.parts_[0][this.select_];
                                this.dialog_.ary3_ = this.ary1_;
                                return base.Push(this.dialog_);
                            }
                            else {
                                // Only parts not in the snapshot cost improvement money.
                                int improveCost = 0;
                                for (int slot = 0; slot < this.ary1_.Size(); slot++) {
                                    game.Parts parts = this.airplane_.parts_[0][slot];
                                    if (parts != null && !this.ary1_.Contains(parts)) {
                                        improveCost += parts.GetImproveCost();
                                    }
                                }
                                if (!this.apdat_.CheckMoney((long)improveCost)) {
                                    return this.Push(LT("お金が足りません"));
                                }
                                improve = true;
                            }
                        }
                        else {
                            if (this.apdat_.IsPushSoftLabel(3)) {
                                bool changed = false;
                                for (int slot = 0; slot < this.ary1_.Size(); slot++) {
                                    game.Parts parts = (game.Parts)this.ary1_.ElementAt(slot);
                                    if (parts != null && parts != this.airplane_.parts_[0][slot]) {
                                        changed = true;
                                    }
                                }
                                if (changed) {
                                    return this.Push(LT("変更した内容を戻します"), LT(SubForm.BUTTONSTR_HAI_IIE));
                                }
                                for (int slot = 0; slot < this.ary1_.Size(); slot++) {
                                    this.airplane_.parts_[0][slot] = (game.Parts)this.ary1_.ElementAt(slot);
                                }
                                this.apdat_.parts_.RemoveAllElements();
                                for (int index = 0; index < this.ary2_.Size(); index++) {
                                    this.apdat_.parts_.AddElement(this.ary2_.ElementAt(index));
                                }
                                this.apdat_.UpdateStore();
                                return base.Pop();
                            }
                            if (this.apdat_.IsPushSoftLabel(15)) {
                                this.airplane_.Equip(null, 0, this.select_);
                            }
                        }
                    }
                    if (improve) {
                        int improveCost = 0;
                        for (int slot = 0; slot < this.ary1_.Size(); slot++) {
                            game.Parts parts = this.airplane_.parts_[0][slot];
                            if (parts != null && !this.ary1_.Contains(parts)) {
                                improveCost += parts.GetImproveCost();
                            }
                        }
                        long airplaneImproveTime = this.apdat_.GetAirplaneImproveTime(this.airplane_, this.ary1_);
                        // A zero improve time means nothing changed, so no confirm is shown.
                        if (airplaneImproveTime != 0L) {
                            this.dialog_ = new SubForm(SubForm.TYPE_IMPROVE_CONFIRM);
                            this.dialog_.value1_ = improveCost;
                            this.dialog_.airplane_ = this.airplane_;
                            this.dialog_.ary1_ = this.ary1_;
                            this.dialog_.floor_ = this.floor_;
                            return base.Push(this.dialog_);
                        }
                    }
                }
                else if (this.type_ == TYPE_WORKSHOP_START) {
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == TYPE_REINFORCE_PARTS_ITEM) {
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        this.page_ = (this.page_ - 1 + this.qlist1_.Length) % this.qlist1_.Length;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        this.page_ = (this.page_ + 1 + this.qlist1_.Length) % this.qlist1_.Length;
                    }
                    int[] items = this.qlist1_[this.page_];
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                        this.select_ = (this.select_ - 1 + items.Length) % items.Length;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                        this.select_ = (this.select_ + 1 + items.Length) % items.Length;
                    }
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        if (items[this.select_] == -1) {
                            this.item_ = null;
                        }
                        else {
                            this.item_ = this.apdat_.items_[items[this.select_]];
                        }
                        return this.Pop(0);
                    }
                    if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                    if (this.apdat_.IsPushSoftLabel(19)) {
                        this.mode_ = (this.mode_ + 1) % 2;
                    }
                }
                else if (this.type_ == TYPE_REINFORCE_PARTS_SELECT) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.result_ != -1) {
                            return this.Pop(this.dialog_.result_);
                        }
                        this.dialog_ = null;
                    }
                    game.Parts parts = this.ControlPartsTable();
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        if (parts != null) {
                            if (parts.IsWorking()) {
                                return this.Push(LT("そのパーツは改良中です"));
                            }
                            this.dialog_ = new SubForm(TYPE_REINFORCE_PARTS);
                            this.dialog_.parts_ = parts;
                            this.dialog_.floor_ = this.apdat_.hangar_.GetIdleFloor(2);
                            return base.Push(this.dialog_);
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == SubForm.TYPE_COMPOSE_PARTS_SELECT) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.result_ != -1) {
                            return this.Pop(this.dialog_.result_);
                        }
                        this.dialog_ = null;
                    }
                    game.Parts parts = this.ControlPartsTable();
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        if (parts != null && parts.HasLevel()) {
                            this.dialog_ = new SubForm(SubForm.TYPE_COMPOSE_MATERIAL);
                            this.dialog_.parts_ = parts;
                            return base.Push(this.dialog_);
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == TYPE_REINFORCE_PARTS) {
                    // Reinforce screen. slotCount is the part's slot count; the last row is
                    // "start".
                    int slotCount = this.parts_.GetSpeck(11);
                    if (this.dialog_ != null) {
                        if (this.dialog_.result_ != -1) {
                            if (this.dialog_.type_ == TYPE_REINFORCE_REMOVE) {
                                game.Item item = this.dialog_.item_;
                                if (this.dialog_.result_ == 1) {
                                    int recycleCost = item.GetRecycleCost();
                                    this.apdat_.SubPoint(recycleCost);
                                    // Recycling an item adds it to the usable count and logs the
                                    // removal for the animation.
                                    this.list1_[item.id_]++;
                                    this.ary1_.AddElement(new int[] { this.select_, item.id_, recycleCost });
                                    this.ary2_.AddElement(new int[] { this.select_, 1, 0, item.id_, 0, 0, 0, 0 });
                                    this.qlist1_[this.select_][2] = 1;
                                }
                                else {
                                    this.ary1_.AddElement(new int[] { this.select_, item.id_, -1 });
                                    this.ary2_.AddElement(new int[] { this.select_, 0, 0, item.id_ });
                                    this.qlist1_[this.select_][2] = 0;
                                }
                                this.qlist1_[this.select_][0] = -1;
                                this.qlist1_[this.select_][1] = 0;
                            }
                            else if (this.dialog_.type_ == TYPE_REINFORCE_PARTS_ITEM) {
                                game.Item item = this.dialog_.item_;
                                this.qlist1_[this.select_][0] = item == null ? -1 : item.id_;
                            }
                            else if (this.dialog_.type_ == SubForm.TYPE_REINFORCE_CONFIRM) {
                                if (this.dialog_.result_ != -1) {
                                    return this.Pop(this.dialog_.result_);
                                }
                            }
                            else if (this.dialog_.type_ == TYPE_DIALOG && this.dialog_.result_ == 0) {
                                // Undo confirmed: restores mile points to the starting value.
                                if (this.value1_ != (int)this.apdat_.save_.ints[15]) {
                                    this.apdat_.AddPoint(this.value1_ - (int)this.apdat_.save_.ints[15]);
                                }
                                return base.Pop();
                            }
                        }
                        this.dialog_ = null;
                    }
                    int rowCount = slotCount + 1;
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                        this.select_ = (this.select_ - 1 + rowCount) % rowCount;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                        this.select_ = (this.select_ + 1 + rowCount) % rowCount;
                    }
                    bool removeItem = false;
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        if (this.select_ < slotCount) {
                            int[] slot = this.qlist1_[this.select_];
                            if (slot[0] != -1 && slot[1] == 1) {
                                removeItem = true;
                            }
                            else {
                                // Items usable in a slot: reinforce items in stock, minus item ids
                                // already placed in other slots.
                                bool[] usable = new bool[this.apdat_.items_.Length];
                                for (int index = 0; index < this.apdat_.items_.Length; index++) {
                                    game.Item item = this.apdat_.items_[index];
                                    if (item != null && item.IsReinforceParts()) {
                                        if (this.list1_[item.id_] > 0) {
                                            usable[item.id_] = true;
                                        }
                                    }
                                }
                                for (int other = 0; other < this.qlist1_.Length; other++) {
                                    if (other != this.select_ && this.qlist1_[other][0] != -1) {
                                        int itemId = this.apdat_.items_[this.qlist1_[other][0]].GetItemId();
                                        for (int index = 0; index < this.apdat_.itemIndexTable_[itemId].Length; index++) {
                                            int itemIndex = this.apdat_.itemIndexTable_[itemId][index];
                                            if (itemIndex != -1) {
                                                usable[itemIndex] = false;
                                            }
                                        }
                                    }
                                }
                                java.util.Vector usableItems = new java.util.Vector();
                                for (int index = 0; index < usable.Length; index++) {
                                    if (usable[index]) {
                                        usableItems.AddElement(new java.lang.JInteger(index));
                                    }
                                }
                                this.dialog_ = new SubForm(TYPE_REINFORCE_PARTS_ITEM);
                                this.dialog_.airplane_ = this.airplane_;
                                this.dialog_.parts_ = this.parts_;
                                if (slot[0] != -1) {
                                    this.dialog_.item_ = this.apdat_.items_[slot[0]];
                                }
                                this.dialog_.list1_ = global::main.Util.IntegerVectorToIntAry(usableItems);
                                this.dialog_.list2_ = this.list1_;
                                this.dialog_.qlist2_ = this.qlist1_;
                                this.dialog_.reinSlot_ = this.parts_.reinforceSlot_[this.select_];
                                return base.Push(this.dialog_);
                            }
                        }
                        else {
                            long reinforceTime = this.apdat_.GetPartsReinforceTime(this.parts_, this.qlist1_);
                            if (reinforceTime == 0L) {
                                return this.Push(LT("改良に使用するｱｲﾃﾑを\n設定してください"));
                            }
                            int reinforceCost = 0;
                            for (int index = 0; index < this.qlist1_.Length; index++) {
                                int[] slot = this.qlist1_[index];
                                // Only newly placed items (state 0) cost money.
                                if (slot[0] != -1 && slot[1] == 0) {
                                    reinforceCost += this.apdat_.items_[slot[0]].GetReinforceCost();
                                }
                            }
                            if (!this.apdat_.CheckMoney((long)reinforceCost)) {
                                return this.Push(LT("お金が足りません"));
                            }
                            this.dialog_ = new SubForm(SubForm.TYPE_REINFORCE_CONFIRM);
                            this.dialog_.value1_ = reinforceCost;
                            this.dialog_.parts_ = this.parts_;
                            this.dialog_.qlist1_ = this.qlist1_;
                            this.dialog_.qlist2_ = new int[this.ary1_.Size()][];
                            for (int index = 0; index < this.ary1_.Size(); index++) {
                                this.dialog_.qlist2_[index] = (int[])this.ary1_.ElementAt(index);
                            }
                            this.dialog_.floor_ = this.floor_;
                            return base.Push(this.dialog_);
                        }
                    }
                    else {
                        if (this.apdat_.IsPushSoftLabel(3)) {
                            if (this.ary1_.Size() > 0) {
                                return this.Push(LT("変更した内容を戻します"), LT(SubForm.BUTTONSTR_HAI_IIE));
                            }
                            return base.Pop();
                        }
                        if (this.apdat_.IsPushSoftLabel(15)) {
                            removeItem = true;
                        }
                    }
                    if (removeItem && this.qlist1_[this.select_][0] != -1) {
                        int[] slot = this.qlist1_[this.select_];
                        // Placed items (state 1) need the recycle dialog; new ones are cleared
                        // directly.
                        if (slot[1] == 1) {
                            this.dialog_ = new SubForm(TYPE_REINFORCE_REMOVE);
                            this.dialog_.parts_ = this.parts_;
                            this.dialog_.item_ = this.apdat_.items_[slot[0]];
                            this.dialog_.reinSlot_ = this.parts_.reinforceSlot_[this.select_];
                            return base.Push(this.dialog_);
                        }
                        slot[0] = -1;
                    }
                }
                else if (this.type_ == TYPE_REINFORCE_FINISH) {
                    this.frame_++;
                    bool skip = false;
                    if (this.mode_ == 0 || this.mode_ == 1) {
                        skip = this.canvas_.CheckKeyPulse(Canvas.KEY_OK);
                    }
                    // Reinforce result. Mode 0 goes to mode 1 at once (frame 10 or earlier, or on
                    // a tap). Tasks run one by one from the queue.
                    if (this.mode_ == 0) {
                        if (this.frame_ <= 10 || skip) {
                            this.mode_ = 1;
                        }
                    }
                    if (this.mode_ == 1) {
                        while (this.task_.Size() > 0) {
                            int[] task = (int[])this.task_.FirstElement();
                            int taskType = task[0];
                            int taskFrame = task[1];
                            bool finished = false;
                            if (taskType == 0) {
                                int taskValue = task[2];
                                if (taskFrame == 0) {
                                    this.list1_[0] = 1;
                                    this.list1_[1] = taskValue;
                                    this.list1_[2] = 0;
                                }
                                // Task 0 shows a banner for 8 frames.
                                if (taskFrame >= 8 || skip) {
                                    finished = true;
                                }
                            }
                            else if (taskType == 1) {
                                // Task 1 waits until the numbers settle and no effects remain.
                                bool settled = true;
                                for (int speck = 0; speck < this.qlist2_.Length; speck++) {
                                    if (this.qlist2_[speck][0] != this.qlist2_[speck][1]) {
                                        settled = false;
                                        break;
                                    }
                                }
                                for (int slot = 0; slot < this.aryList_.Length; slot++) {
                                    if (this.aryList_[slot].ElementAt(1) != null) {
                                        settled = false;
                                    }
                                }
                                if (settled && this.ary1_.Size() == 0) {
                                    finished = true;
                                }
                            }
                            else if (taskType == 2) {
                                this.mode_ = 2;
                                this.frame_ = 0;
                                finished = true;
                            }
                            else if (taskType == 100) {
                                // A tap skips ahead in the task but still passes through frame 9,
                                // so its changes apply.
                                if (taskFrame < 9 && skip) {
                                    taskFrame = 9;
                                }
                                if (taskFrame == 9) {
                                    // Clears each listed slot, newest first, and starts its
                                    // removal sprite.
                                    for (int index = task.Length - 1; index >= 2; index--) {
                                        int slot = task[index];
                                        this.ary1_.AddElement(new int[] { 0, slot, this.qlist1_[slot][0], -3, -6, -5, -8, 0 });
                                        this.parts_.SetReinforceSlot(slot, (game.Item) null);
                                        this.aryList_[slot].SetElementAt(global::main.Util.ArrayCopy(this.parts_.GetReinforce(this.parts_.reinforceSlot_[slot].type_, (game.Item) null, 0)), 0);
                                        this.aryList_[slot].SetElementAt(null, 1);
                                    }
                                    this.parts_.CheckAndResetAttribute();
                                    this.parts_.CheckAndResetSe();
                                    this.apdat_.PlaySe(7);
                                    for (int speck = 0; speck < this.qlist2_.Length; speck++) {
                                        this.qlist2_[speck][1] = this.parts_.GetSpeck(speck);
                                    }
                                }
                                if (taskFrame < 23 && skip) {
                                    taskFrame = 23;
                                }
                                if (taskFrame >= 27) {
                                    finished = true;
                                }
                            }
                            else if (taskType == 101) {
                                int slot = task[2];
                                if (taskFrame < 14 && skip) {
                                    taskFrame = 14;
                                }
                                if (taskFrame == 14) {
                                    game.Item item = this.apdat_.items_[this.qlist1_[slot][1]];
                                    this.parts_.SetReinforceSlot(slot, item, false);
                                    this.aryList_[slot].SetElementAt(global::main.Util.ArrayCopy(this.parts_.GetReinforce(this.parts_.reinforceSlot_[slot].type_, item, 0)), 0);
                                    this.aryList_[slot].SetElementAt(null, 1);
                                    // Code 13 gives an attribute only when none is set; code 12
                                    // adds an effect or raises a matching one.
                                    foreach (int[] reinforce in this.parts_.GetReinforce(this.parts_.reinforceSlot_[slot])) {
                                        if (reinforce[0] == 13 && this.parts_.GetAttribute() == 0) {
                                            this.parts_.SetAttribute(reinforce[1]);
                                            if (!this.apdat_.CheckAlreadyEvent(467)) {
                                                this.apdat_.ExecEvent(467, this.apdat_.attributeData_[reinforce[1]].name_);
                                            }
                                        }
                                        if (reinforce[0] == 12) {
                                            int effectId = reinforce[1];
                                            int effectKind = reinforce[2];
                                            int effectLevel = reinforce[3];
                                            data.SpecialEffectData specialEffectData = this.apdat_.specialEffectData_[effectId];
                                            if (this.parts_.specialEffects_.Size() < this.parts_.GetSpecialEffectSlot()) {
                                                int[] specialEffect = new int[4];
                                                specialEffect[0] = effectId;
                                                specialEffect[2] = effectKind;
                                                specialEffect[1] = effectLevel;
                                                this.parts_.specialEffects_.AddElement(specialEffect);
                                            }
                                            else {
                                                for (int index = 0; index < this.parts_.specialEffects_.Size(); index++) {
                                                    int[] specialEffect = (int[])this.parts_.specialEffects_.ElementAt(index);
                                                    if (specialEffect[3] != 1 && specialEffect[0] == effectId && specialEffect[2] == effectKind && specialEffect[1] < effectLevel) {
                                                        specialEffect[1] = effectLevel;
                                                    }
                                                }
                                            }
                                            if (!this.apdat_.CheckAlreadyEvent(468)) {
                                                this.apdat_.ExecEvent(468, specialEffectData.name_);
                                                if (!this.apdat_.CheckAlreadyEvent(475)) {
                                                    this.apdat_.ExecEvent(475);
                                                }
                                                this.apdat_.EndEvent(474);
                                            }
                                        }
                                    }
                                    this.apdat_.PlaySe(6);
                                    for (int speck = 0; speck < this.qlist2_.Length; speck++) {
                                        this.qlist2_[speck][1] = this.parts_.GetSpeck(speck);
                                    }
                                }
                                if (taskFrame < 28 && skip) {
                                    taskFrame = 28;
                                }
                                // At frame 28 the item combinations are scored and each changed
                                // slot starts its count animation.
                                if (taskFrame == 28) {
                                    this.parts_.UpdateReinforceSlots();
                                    game.Parts.ReinforceSlot reinforceSlot = this.parts_.reinforceSlot_[slot];
                                    data.ItemData itemData = this.apdat_.itemData_[reinforceSlot.itemId_];
                                    int quality = reinforceSlot.quality_;
                                    int combinationTotal = 0;
                                    for (int other = 0; other < this.parts_.reinforceSlot_.Length; other++) {
                                        if (slot == other || this.parts_.reinforceSlot_[other].itemId_ == -1) {
                                            continue;
                                        }
                                        int combination = itemData.GetCombination(this.parts_.reinforceSlot_[other].itemId_);
                                        if (combination == 0) {
                                            continue;
                                        }
                                        combinationTotal += combination;
                                        this.ary1_.AddElement(new int[] { 1, other, combination, -1, this.apdat_.GetItemIndex(itemData.id_, quality), this.apdat_.GetItemIndex(this.parts_.reinforceSlot_[other].itemId_, this.parts_.reinforceSlot_[other].quality_) });
                                    }
                                    if (combinationTotal != 0) {
                                        this.ary1_.AddElement(new int[] { 1, slot, combinationTotal, -1 });
                                    }
                                    for (int other = 0; other < this.aryList_.Length; other++) {
                                        reinforceSlot = this.parts_.reinforceSlot_[other];
                                        if (reinforceSlot.itemId_ == -1) {
                                            continue;
                                        }
                                        int[][] current = (int[][])this.aryList_[other].ElementAt(0);
                                        int[][] updated = global::main.Util.ArrayCopy(this.parts_.GetReinforce(reinforceSlot.type_, this.apdat_.itemData_[reinforceSlot.itemId_], reinforceSlot.quality_, reinforceSlot.bonus_));
                                        int[] differences = new int[current.Length];
                                        bool changed = false;
                                        for (int index = 0; index < current.Length; index++) {
                                            if (data.ItemData.REINEFFSPECKS[current[index][0]] == -1) {
                                                continue;
                                            }
                                            differences[index] = updated[index][1] - current[index][1];
                                            if (differences[index] != 0) {
                                                changed = true;
                                            }
                                        }
                                        if (changed) {
                                            int[] waits = new int[differences.Length];
                                            for (int index = 0; index < differences.Length; index++) {
                                                if (differences[index] != 0) {
                                                    waits[index] = -4;
                                                }
                                            }
                                            this.aryList_[other].SetElementAt(differences, 1);
                                            this.aryList_[other].SetElementAt(waits, 2);
                                        }
                                    }
                                }
                                if (taskFrame >= 32) {
                                    finished = true;
                                }
                            }
                            // A skip can move taskFrame ahead; otherwise the task advances one
                            // frame.
                            if (task[1] < taskFrame) {
                                task[1] = taskFrame;
                            }
                            else {
                                task[1]++;
                            }
                            if (finished) {
                                this.task_.RemoveElementAt(0);
                            }
                            else {
                                break;
                            }
                        }
                        this.list1_[3]++;
                    }
                    else if (this.mode_ == 2 && this.frame_ >= 3 && this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        data.PartsData partsData = this.parts_.GetData();
                        for (int slot = 0; slot < this.parts_.reinforceSlot_.Length; slot++) {
                            if (this.parts_.reinforceSlot_[slot].itemId_ != -1) {
                                partsData.SetFindReinforce(this.parts_.reinforceSlot_[slot].itemId_, true);
                            }
                        }
                        // On closing, every attribute and effect met during the run is offered as
                        // a choice.
                        bool[] attributeFound = new bool[this.apdat_.attributeData_.Length];
                        int[][] effectLevels = java.util.JTool.MakeArray<int[][]>(new int[] { this.apdat_.specialEffectData_.Length, 2 });
                        for (int index = 0; index < this.floor_.laboTask_.insertData_.Size(); index++) {
                            game.Item insertItem = ((game.DataPack)this.floor_.laboTask_.insertData_.ElementAt(index)).GetItem();
                            int[][] reinforces = this.parts_.GetReinforce(0, insertItem, 0);
                            for (int row = 0; row < reinforces.Length; row++) {
                                if (reinforces[row][0] == 13) {
                                    attributeFound[reinforces[row][1]] = true;
                                }
                                if (reinforces[row][0] == 12) {
                                    int effectId = reinforces[row][1];
                                    int effectKind = reinforces[row][2];
                                    int effectLevel = reinforces[row][3];
                                    if (effectLevels[effectId][effectKind] < effectLevel) {
                                        effectLevels[effectId][effectKind] = effectLevel;
                                    }
                                }
                            }
                        }
                        java.util.Vector attributes = new java.util.Vector();
                        if (!this.parts_.IsFixedAttribute()) {
                            for (int attribute = 0; attribute < attributeFound.Length; attribute++) {
                                if (attribute != 0 && attribute != this.parts_.GetAttribute() && attributeFound[attribute]) {
                                    attributes.AddElement(this.apdat_.attributeData_[attribute]);
                                }
                            }
                        }
                        java.util.Vector specialEffects = new java.util.Vector();
                        if (!this.parts_.IsFixedSpecialEffect()) {
                            for (int effectId = 0; effectId < effectLevels.Length; effectId++) {
                                for (int effectKind = 0; effectKind < effectLevels[effectId].Length; effectKind++) {
                                    if (effectLevels[effectId][effectKind] == 0) {
                                        continue;
                                    }
                                    data.SpecialEffectData specialEffectData = this.apdat_.specialEffectData_[effectId];
                                    specialEffectData.ChangeState(1);
                                    bool candidate = true;
                                    // A locked first effect (flag 1) or the same effect stops it
                                    // being offered.
                                    if (this.parts_.specialEffects_.Size() > 0) {
                                        int[] first = (int[])this.parts_.specialEffects_.FirstElement();
                                        if (first[3] == 1) {
                                            candidate = false;
                                        }
                                        else if (first[0] == effectId && first[2] == effectKind) {
                                            candidate = false;
                                        }
                                    }
                                    if (candidate) {
                                        int[] specialEffect = new int[4];
                                        specialEffect[0] = effectId;
                                        specialEffect[2] = effectKind;
                                        specialEffect[1] = effectLevels[effectId][effectKind];
                                        specialEffects.AddElement(specialEffect);
                                    }
                                }
                            }
                        }
                        if (attributes.Size() > 0) {
                            java.util.Vector attributeIds = new java.util.Vector();
                            attributeIds.AddElement(new java.lang.JInteger(this.parts_.GetAttribute()));
                            for (int index = 0; index < attributes.Size(); index++) {
                                data.AttributeData attributeData = (data.AttributeData)attributes.ElementAt(index);
                                attributeIds.AddElement(new java.lang.JInteger(attributeData.id_));
                            }
                            SubForm attributeForm = new SubForm(SubForm.TYPE_CHOOSE_PARTS_ATTRIBUTE);
                            attributeForm.parts_ = this.parts_;
                            attributeForm.list1_ = global::main.Util.IntegerVectorToIntAry(attributeIds);
                            base.Push(attributeForm);
                        }
                        if (specialEffects.Size() > 0 && this.parts_.specialEffects_.Size() < this.parts_.GetSpecialEffectSlot()) {
                            java.util.Vector choices = new java.util.Vector();
                            for (int index = 0; index < this.parts_.specialEffects_.Size(); index++) {
                                int[] specialEffect = (int[])this.parts_.specialEffects_.ElementAt(index);
                                if (specialEffect[3] == 0) {
                                    choices.AddElement(specialEffect);
                                }
                            }
                            for (int index = 0; index < specialEffects.Size(); index++) {
                                choices.AddElement(specialEffects.ElementAt(index));
                            }
                            int[][] choiceArray = new int[choices.Size()][];
                            for (int index = 0; index < choices.Size(); index++) {
                                choiceArray[index] = (int[])choices.ElementAt(index);
                            }
                            SubForm effectForm = new SubForm(SubForm.TYPE_CHOOSE_PARTS_SE);
                            effectForm.parts_ = this.parts_;
                            effectForm.qlist1_ = choiceArray;
                            base.Push(effectForm);
                        }
                        this.floor_.laboTask_.Stop();
                        return base.Pop();
                    }
                    for (int speck = 0; speck < this.qlist2_.Length; speck++) {
                        if (this.qlist2_[speck][0] == this.qlist2_[speck][1]) {
                            continue;
                        }
                        int difference = this.qlist2_[speck][1] - this.qlist2_[speck][0];
                        int step = difference;
                        if (!skip) {
                            bool gradual = false;
                            if (this.airplane_ != null) {
                                // With a plane, specks 0, 2, 4 and 8 count up by a tenth per
                                // frame; others jump.
                                if (speck == 0 || speck == 2 || speck == 4 || speck == 8) {
                                    gradual = true;
                                }
                            }
                            if (gradual) {
                                int absolute = java.lang.JMath.Abs(difference);
                                step = global::main.AppData.ClampMin(absolute / 10, 1);
                                if (difference < 0) {
                                    step = -step;
                                }
                            }
                        }
                        this.qlist2_[speck][0] += step;
                    }
                    bool canTalk = true;
                    for (int index = this.ary1_.Size() - 1; index >= 0; index--) {
                        int[] effect = (int[])this.ary1_.ElementAt(index);
                        // Effect type 0 is a falling sprite moved by velocity with gravity 2, for
                        // 10 frames.
                        if (effect[0] == 0) {
                            if (effect[7] >= 0) {
                                effect[3] += effect[5];
                                effect[4] += effect[6];
                                effect[6] += 2;
                            }
                            effect[7]++;
                            if (effect[7] >= 10) {
                                this.ary1_.RemoveElementAt(index);
                            }
                        }
                        else if (effect[0] == 1) {
                            effect[3]++;
                            // At frame 15 a combination result may run a one-off talk, at most one
                            // per frame.
                            if (effect[3] == 15 && 5 < effect.Length && canTalk) {
                                if (effect[2] > 0 && !this.apdat_.CheckAlreadyEvent(319)) {
                                    this.apdat_.ExecEvent(319, this.apdat_.items_[effect[4]].GetData().name_ + "\t" + this.apdat_.items_[effect[5]].GetData().name_);
                                    canTalk = false;
                                }
                                else if (effect[2] < 0 && !this.apdat_.CheckAlreadyEvent(320)) {
                                    this.apdat_.ExecEvent(320, this.apdat_.items_[effect[4]].GetData().name_ + "\t" + this.apdat_.items_[effect[5]].GetData().name_);
                                    canTalk = false;
                                }
                            }
                            if (effect[3] >= 25) {
                                this.ary1_.RemoveElementAt(index);
                            }
                        }
                    }
                    for (int slot = 0; slot < this.aryList_.Length; slot++) {
                        game.Parts.ReinforceSlot reinforceSlot = this.parts_.reinforceSlot_[slot];
                        if (reinforceSlot.itemId_ == -1) {
                            continue;
                        }
                        int[][] reinforces = (int[][])this.aryList_[slot].ElementAt(0);
                        int[] differences = (int[])this.aryList_[slot].ElementAt(1);
                        int[] waits = (int[])this.aryList_[slot].ElementAt(2);
                        if (differences == null) {
                            continue;
                        }
                        bool moving = false;
                        for (int index = 0; index < differences.Length; index++) {
                            if (differences[index] != 0 || waits[index] != 0) {
                                if (waits[index] < 0) {
                                    waits[index]++;
                                    moving = true;
                                }
                                else {
                                    waits[index]++;
                                    // Counts move every third frame, by half the remaining change,
                                    // at least 1.
                                    if (waits[index] % 3 == 2) {
                                        int step = global::main.AppData.ClampMin(java.lang.JMath.Abs(differences[index]) / 2, 1);
                                        if (differences[index] < 0) {
                                            step = -step;
                                        }
                                        reinforces[index][1] += step;
                                        differences[index] -= step;
                                        int speck = data.ItemData.REINEFFSPECKS[reinforces[index][0]];
                                        if (speck != -1) {
                                            this.qlist2_[speck][1] += step;
                                        }
                                    }
                                    if (waits[index] % 3 == 0 && differences[index] == 0) {
                                        waits[index] = 0;
                                    }
                                    moving = true;
                                }
                            }
                        }
                        if (!moving) {
                            this.aryList_[slot].SetElementAt(null, 1);
                            bool allSettled = true;
                            for (int other = 0; other < this.aryList_.Length; other++) {
                                if (this.aryList_[other].ElementAt(1) != null) {
                                    allSettled = false;
                                }
                            }
                            if (allSettled) {
                                for (int speck = 0; speck < this.qlist2_.Length; speck++) {
                                    this.qlist2_[speck][1] = this.parts_.GetSpeck(speck);
                                }
                            }
                        }
                    }
                    formManager.DrawAllForms();
                }
                else if (this.type_ == TYPE_REINFORCE_REMOVE) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.result_ == 0) {
                            if (this.select_ == 0) {
                                return this.Pop(0);
                            }
                            if (this.select_ == 1) {
                                return this.Pop(1);
                            }
                        }
                        this.dialog_ = null;
                    }
                    int choiceCount = 1;
                    // Flag 67108864 adds the second (recycle) choice.
                    if (this.apdat_.Check(67108864L)) {
                        choiceCount = 2;
                    }
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                        this.select_ = (this.select_ - 1 + choiceCount) % choiceCount;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                        this.select_ = (this.select_ + 1 + choiceCount) % choiceCount;
                    }
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        if (this.select_ == 0) {
                            return this.Pop(0);
                        }
                        int recycleCost = this.item_.GetRecycleCost();
                        if (recycleCost > (int)this.apdat_.save_.ints[15]) {
                            return this.Push(LT("<0>が足りません", "ﾏｲﾙﾎﾟｲﾝﾄ"));
                        }
                        return this.Pop(1);
                    }
                    if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == TYPE_CONSORT_SELECT) {
                    // Consort pick: value1_ 1 starts the departure job next frame.
                    if (this.value1_ == 1) {
                        this.ThreadStart(1, null);
                        this.value1_ = 0;
                        return true;
                    }
                    data.Character[] consorts = this.consortList_;
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                        this.select_ = (this.select_ - 1 + consorts.Length) % consorts.Length;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                        this.select_ = (this.select_ + 1 + consorts.Length) % consorts.Length;
                    }
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        data.Character consort = consorts[this.select_];
                        this.apdat_.battleTeam_[3] = consort;
                        if (consort.type_ == 2) {
                            this.apdat_.AddNewCharacter(consort);
                            this.apdat_.save_.ints[109] = consort.id_;
                        }
                        this.apdat_.save_.ints[6] = consort.id_;
                        // Plays one of three random greetings.
                        this.apdat_.ExecEvent(490 + global::main.Util.Random(3));
                        this.value1_ = 1;
                    }
                    else {
                        if (this.apdat_.IsPushSoftLabel(3)) {
                            this.apdat_.UpdateAirplaneImages(true);
                            return base.Pop();
                        }
                        if (this.apdat_.IsPushSoftLabel(16)) {
                            this.value1_ = 1;
                        }
                    }
                }
                else if (this.type_ == TYPE_EQUIP_SKILL) {
                    this.ScrollControl(this.list1_.Length, 6);
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK) && this.select_ < this.list1_.Length) {
                        int skillId = this.list1_[this.select_];
                        if (skillId == -1) {
                            return this.Pop(-99);
                        }
                        return this.Pop(skillId);
                    }
                    if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                    if (this.apdat_.IsPushSoftLabel(15)) {
                        return this.Pop(-99);
                    }
                }
                else if (this.type_ == TYPE_ACQUIRE_SKILL) {
                    int previousPage = this.page_;
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                        this.page_ = (this.page_ - 1 + this.qlist1_.Length) % this.qlist1_.Length;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                        this.page_ = (this.page_ + 1 + this.qlist1_.Length) % this.qlist1_.Length;
                    }
                    if (this.page_ != previousPage || this.page_ != this.oldPage_) {
                        this.scrollValue_ = (this.select_ = 0);
                    }
                    this.oldPage_ = this.page_;
                    int[] skills = this.qlist1_[this.page_];
                    this.ScrollControl(skills.Length, 5);
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        int skillId = this.qlist1_[this.page_][this.select_];
                        if (skillId != -1) {
                            data.SkillData skillData = this.apdat_.skillData_[skillId];
                            int skillLevel = this.chara_.skillLevel_[skillId];
                            if (skillLevel < this.chara_.skillLevelMax_[skillId]) {
                                if ((int)this.apdat_.save_.ints[15] < skillData.GetAcquirePoint(skillLevel + 1)) {
                                    return this.Push(LT("<0>が不足しています", "ﾏｲﾙﾎﾟｲﾝﾄ"));
                                }
                                SubForm acquireForm = new SubForm(SubForm.TYPE_ACQUIRE_SKILL_TRY);
                                acquireForm.chara_ = this.chara_;
                                acquireForm.skill_ = skillData;
                                return base.Push(acquireForm);
                            }
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == SubForm.TYPE_ACQUIRE_SKILL_TRY) {
                    this.frame_++;
                    if (this.mode_ == 0) {
                        int medalMove = 0;
                        if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
                            medalMove = 1;
                        }
                        else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
                            medalMove = -1;
                        }
                        // Holding the key speeds up the medal count: ×2 after 10 frames, ×5 after
                        // 60.
                        if (medalMove == 0) {
                            this.pressFrame_ = 0;
                        }
                        else {
                            this.pressFrame_++;
                            if (this.pressFrame_ > 60) {
                                medalMove *= 5;
                            }
                            else if (this.pressFrame_ > 10) {
                                medalMove *= 2;
                            }
                        }
                        if (medalMove != 0) {
                            this.value3_ = global::main.AppData.ClampMin(this.value3_ + medalMove, 0);
                        }
                        if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                            if (this.value3_ > this.apdat_.GetMedal()) {
                                return base.Push(MakeMedalDialogInfo(LT("<0>が不足しています", "青空ﾒﾀﾞﾙ"), this.value3_, -1));
                            }
                            int acquirePoint = this.skill_.GetAcquirePoint(this.chara_.skillLevel_[this.skill_.id_] + 1);
                            this.apdat_.SubPoint(acquirePoint);
                            this.frame_ = 0;
                            int[] ratio = this.chara_.GetAcquireSkillRatio(this.skill_.id_, this.value3_);
                            this.mode_ = 1;
                            this.frame_ = 0;
                            this.value1_ = 0;
                            // The roll decides success now. The level is raised at frame 120 only
                            // to save, then lowered until the tap, so the screen shows the old
                            // level until then.
                            if (global::main.Util.Random(100) < ratio[1]) {
                                this.value1_ = 1;
                            }
                            if (this.value3_ > 0) {
                                global::main.Counter.CountUp(global::main.Counter.Type.Skill, this.value3_, null);
                                this.apdat_.SubMedal(this.value3_, 4, new int[0]);
                            }
                            this.acquireSKillMedal_ = this.value3_;
                            this.value3_ = 0;
                            // A guaranteed chance skips to the result.
                            if (ratio[0] >= 100) {
                                this.frame_ = 120;
                            }
                        }
                        else if (this.apdat_.IsPushSoftLabel(3)) {
                            return base.Pop();
                        }
                    }
                    if (this.mode_ == 1) {
                        if (this.value2_ == 1) {
                            this.value2_ = 2;
                        }
                        if (this.value3_ == 0 && this.frame_ == 120) {
                            if (this.value1_ == 1) {
                                this.apdat_.PlayJingle(4, 20);
                            }
                            this.value3_ = 1;
                        }
                        if (this.frame_ == 120) {
                            if (this.value1_ == 1) {
                                this.chara_.skillLevel_[this.skill_.id_]++;
                                if (this.chara_.skillLevel_[this.skill_.id_] == 1 && this.skill_.GetSkillType() == 1) {
                                    int equipSkillMax = this.chara_.GetEquipSkillMax();
                                    for (int slot = 0; slot < equipSkillMax; slot++) {
                                        if (this.chara_.equipSkill_[slot] == -1) {
                                            this.chara_.equipSkill_[slot] = (short)this.skill_.id_;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (this.value1_ == 0) {
                                // The consolation bonus chance rises with past failures and medals
                                // spent.
                                int bonusRatio = bririlin.unity.graph.Graph.Easing(50, 5, 10, (int)this.chara_.failedAcquireBonus_, 0);
                                bonusRatio = bonusRatio * bririlin.unity.graph.Graph.Easing(200, 400, 10, this.acquireSKillMedal_, 0) / 100;
                                if (global::main.Util.Random(100) < bonusRatio) {
                                    int status = data.Character.MAIN_STATUS[global::main.Util.Random(data.Character.MAIN_STATUS.Length)];
                                    int amount = 3 + global::main.Util.Random(4);
                                    this.chara_.status_[status] += (short)amount;
                                    this.object_ = data.Character.STATUSNAME[status] + "\t" + amount;
                                }
                                this.chara_.failedAcquireBonus_++;
                            }
                            if (this.value1_ == 0) {
                                // Failures per skill are capped at 99.
                                this.chara_.failedAcquireSkill_[this.skill_.id_] = (sbyte)global::main.AppData.ClampMax(this.chara_.failedAcquireSkill_[this.skill_.id_] + 1, 99);
                            }
                            else {
                                this.chara_.failedAcquireSkill_[this.skill_.id_] = 0;
                            }
                            this.apdat_.AutoSave();
                            if (this.value1_ == 1) {
                                this.chara_.skillLevel_[this.skill_.id_]--;
                            }
                        }
                        if (this.switch1_) {
                            this.apdat_.resCom_.seb[42].Frame();
                            if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                                if (this.value1_ == 1) {
                                    this.chara_.skillLevel_[this.skill_.id_]++;
                                }
                                if (this.object_ != null) {
                                    this.apdat_.ExecEvent(526, (string)this.object_);
                                    this.object_ = null;
                                }
                                this.value2_ = 1;
                                this.switch1_ = true;
                                return this.Pop(this.value1_);
                            }
                        }
                    }
                }
                else if (this.type_ == TYPE_JOB_SELECT) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.result_ == 0) {
                            // Job change confirmed: pays the cost and snapshots 8 statuses for the
                            // before/after display.
                            data.JobData jobData = this.apdat_.jobData_[this.list1_[this.select_]];
                            this.apdat_.SubPoint(jobData.cost_);
                            this.qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[] { 8, 3 });
                            for (int status = 0; status < 8; status++) {
                                this.qlist1_[status][0] = this.chara_.GetStatus(status);
                            }
                            this.frame_ = 0;
                            this.mode_ = 1;
                        }
                        this.dialog_ = null;
                    }
                    this.frame_++;
                    if (this.mode_ == 0) {
                        if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                            this.select_ = (this.select_ - 1 + this.list1_.Length) % this.list1_.Length;
                        }
                        if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                            this.select_ = (this.select_ + 1 + this.list1_.Length) % this.list1_.Length;
                        }
                        if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                            if (this.list1_[this.select_] != -1) {
                                data.JobData jobData = this.apdat_.jobData_[this.list1_[this.select_]];
                                if (jobData.cost_ > 0 && (int)this.apdat_.save_.ints[15] < jobData.cost_) {
                                    return this.Push(LT("<0>が不足しています", "ﾏｲﾙﾎﾟｲﾝﾄ"));
                                }
                                return this.Push(LT("『<co=60,100,200><0></co>』へ\n転職します", jobData.name_), LT(SubForm.BUTTONSTR_HAI_IIE));
                            }
                        }
                        else if (this.apdat_.IsPushSoftLabel(3)) {
                            return base.Pop();
                        }
                    }
                    else {
                        if (this.mode_ == 1 && this.frame_ >= 78) {
                            this.mode_ = 2;
                            this.frame_ = 0;
                        }
                        // The job changes at frame 14 of mode 2, and the differences are stored.
                        if (this.mode_ == 2 && this.frame_ == 14) {
                            this.apdat_.PlaySe(6);
                            this.chara_.ChangeJob(this.list1_[this.select_]);
                            for (int status = 0; status < 8; status++) {
                                this.qlist1_[status][1] = this.chara_.GetStatus(status);
                                this.qlist1_[status][2] = this.qlist1_[status][1] - this.qlist1_[status][0];
                            }
                        }
                        if (this.mode_ == 2 && 69 < this.frame_ && this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                            return this.Pop(1);
                        }
                    }
                }
                else if (this.type_ == SubForm.TYPE_SKILL_SELECT || this.type_ == SubForm.TYPE_USE_INVENTORY_SELECT) {
                    data.ItemData inventoryItem = null;
                    if (this.type_ == SubForm.TYPE_USE_INVENTORY_SELECT) {
                        this.itemData_ = this.apdat_.advInventory_[this.select_];
                        inventoryItem = this.itemData_;
                    }
                    if (this.dialog_ != null) {
                        if (this.dialog_.type_ == SubForm.TYPE_ARMS_SELECT || this.dialog_.type_ == SubForm.TYPE_TARGET_SELECT) {
                            if (this.dialog_.result_ != -1) {
                                this.skill_ = this.dialog_.skill_;
                                this.parts_ = this.dialog_.parts_;
                                this.itemData_ = this.dialog_.itemData_;
                                this.battleTarget_ = this.dialog_.battleTarget_;
                                if (this.type_ == SubForm.TYPE_USE_INVENTORY_SELECT) {
                                    return this.Pop(this.select_);
                                }
                                return this.Pop(this.dialog_.result_);
                            }
                        }
                        if (this.dialog_.type_ == TYPE_CARD_SELECT && this.dialog_.result_ != -1) {
                            game.CommandBox commandBox = game.CommandBox.GetInstance();
                            this.skill_ = this.dialog_.skill_;
                            // The card repaint skill queues its script steps; the order depends on
                            // the scene.
                            if (this.skill_.id_ == 121) {
                                commandBox.AddScriptActive(false);
                                if (commandBox.scene_ == 0) {
                                    commandBox.AddScriptMode(2);
                                }
                                else {
                                    commandBox.AddScriptMode(3);
                                    commandBox.AddScriptCardSelect(-1);
                                }
                                commandBox.AddScriptCardRepaint(this.dialog_.result_, this.dialog_.card_);
                                if (commandBox.scene_ == 0) {
                                    commandBox.AddScriptActive(true);
                                }
                            }
                            return this.Pop(1);
                        }
                        if (this.dialog_.type_ == TYPE_DIALOG && this.dialog_.result_ == 0) {
                            data.SkillData skillData = this.apdat_.skillData_[this.list1_[this.select_]];
                            game.CommandBox commandBox = game.CommandBox.GetInstance();
                            if (skillData.id_ == 120) {
                                commandBox.AddScriptCardReset();
                            }
                            if (commandBox.scene_ == 0) {
                                commandBox.AddScriptActive(true);
                            }
                            this.skill_ = skillData;
                            return this.Pop(1);
                        }
                        if (this.type_ == SubForm.TYPE_USE_INVENTORY_SELECT) {
                            if (this.arg1_ == 1 || this.arg1_ == 2) {
                                return base.Pop();
                            }
                        }
                        this.dialog_ = null;
                    }
                    // Field use is told apart from battle use by the base form.
                    bool onField = this.formMan_.GetForm(0) == this.apdat_.frmField_;
                    if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                        this.select_ = (this.select_ - 1 + this.list1_.Length) % this.list1_.Length;
                    }
                    else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                        this.select_ = (this.select_ + 1 + this.list1_.Length) % this.list1_.Length;
                    }
                    if (this.type_ == SubForm.TYPE_USE_INVENTORY_SELECT) {
                        this.itemData_ = this.apdat_.advInventory_[this.select_];
                        inventoryItem = this.itemData_;
                    }
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        if (this.list1_[this.select_] != -1) {
                            data.SkillData skillData = this.apdat_.skillData_[this.list1_[this.select_]];
                            if (this.fighter_.CheckUsableSkill(skillData, onField, this.card_, inventoryItem)) {
                                if (skillData.cardSelect_) {
                                    this.dialog_ = new SubForm(TYPE_CARD_SELECT);
                                }
                                else if (skillData.armsSelect_) {
                                    this.dialog_ = new SubForm(SubForm.TYPE_ARMS_SELECT);
                                }
                                else if (skillData.target_ != -1) {
                                    this.dialog_ = new SubForm(SubForm.TYPE_TARGET_SELECT);
                                }
                                else {
                                    return this.Push(LT("『<co=60,100,200><0></co>』を使用します", skillData.name_), LT(SubForm.BUTTONSTR_HAI_IIE));
                                }
                                if (this.dialog_ != null) {
                                    this.dialog_.fighter_ = this.fighter_;
                                    this.dialog_.skill_ = skillData;
                                    this.dialog_.card_ = this.card_;
                                    this.dialog_.itemData_ = inventoryItem;
                                    return base.Push(this.dialog_);
                                }
                            }
                            else if (inventoryItem == null) {
                                if ((onField && skillData.IsField()) || (!onField && skillData.IsBattle())) {
                                    int fuelCost = this.fighter_.GetFuelConsumeSkill(skillData);
                                    if (fuelCost > 0 && this.fighter_.status_[1] < fuelCost) {
                                        return this.Push(LT("FPが足りません"));
                                    }
                                }
                            }
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
                }
                else if (this.type_ == SubForm.TYPE_ARMS_SELECT) {
                    if (this.dialog_ != null) {
                        if (this.dialog_.result_ != -1) {
                            this.fighter_ = this.dialog_.fighter_;
                            this.skill_ = this.dialog_.skill_;
                            this.parts_ = this.dialog_.parts_;
                            this.battleTarget_ = this.dialog_.battleTarget_;
                            return this.Pop(this.dialog_.result_);
                        }
                        this.dialog_ = null;
                    }
                    // Frames follow real time in 50 ms steps, so the animation keeps pace when
                    // frames drop.
                    if (this.valueL1_ == 0L) {
                        this.valueL1_ = java.lang.JSystem.CurrentTimeMillis();
                    }
                    else {
                        long elapsed = java.lang.JSystem.CurrentTimeMillis() - this.valueL1_;
                        long ticks = elapsed / 50L;
                        if (ticks > 0L) {
                            this.valueL1_ += ticks * 50L;
                            this.frame_ += (int)(ticks - 1L);
                        }
                    }
                    this.frame_++;
                    game.Parts[] armsList = this.fighter_.airplane_.parts_[1];
                    if (this.qlist1_.Length > 0) {
                        if (this.canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
                            this.select_ = (this.select_ - 1 + this.qlist1_.Length) % this.qlist1_.Length;
                        }
                        else if (this.canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
                            this.select_ = (this.select_ + 1 + this.qlist1_.Length) % this.qlist1_.Length;
                        }
                    }
                    game.Parts arms = null;
                    int armsSlot = this.qlist1_.Length > 0 ? this.qlist1_[this.select_][0] : -1;
                    if (armsSlot != -1) {
                        arms = this.fighter_.airplane_.parts_[1][armsSlot];
                    }
                    if (this.parts_ != arms) {
                        this.parts_ = arms;
                        // Targets are built only for weapons usable here (flag 1); the first cell
                        // with units is chosen.
                        if (this.parts_ == null || this.qlist1_[this.select_][1] != 1) {
                            this.battleTargets_ = null;
                        }
                        else {
                            this.battleTargets_ = this.apdat_.MakeTargetMap(this.fighter_.unit_, this.skill_, this.parts_, -1, this.itemData_);
                            bool found = false;
                            for (int row = 0; row < this.battleTargets_.Length && !found; row++) {
                                for (int column = 0; column < this.battleTargets_[row].Length && !found; column++) {
                                    if (this.battleTargets_[row][column].units_.Size() > 0) {
                                        this.selects_[0] = column;
                                        this.selects_[1] = row;
                                        found = true;
                                    }
                                }
                            }
                        }
                    }
                    bririlin.unity.form.FormBase baseForm = formManager.GetForm(0);
                    if (baseForm.GetId() == 3) {
                        ((FieldForm)baseForm).ExternalUpdate();
                    }
                    if (baseForm.GetId() == 4) {
                        ((BattleForm)baseForm).ExternalUpdate();
                    }
                    this.formMan_.DrawAllForms();
                    if (this.canvas_.CheckKeyPulse(Canvas.KEY_OK)) {
                        if (this.qlist1_.Length == 0) {
                            return base.Pop();
                        }
                        armsSlot = this.qlist1_[this.select_][0];
                        if (armsSlot != -1) {
                            arms = armsList[armsSlot];
                            if (arms != null) {
                                game.field.FieldGroup targetGroup = this.fighter_.unit_.group_.target_;
                                int usable = this.qlist1_[this.select_][1];
                                // Usable flag 0, -1 and -2 each give their own reason the weapon
                                // cannot be used.
                                if (usable == 0) {
                                    return this.Push(LT("<0>の敵には使えません", data.CreatureData.AREANAMES[targetGroup.area_]));
                                }
                                if (usable == -1) {
                                    return this.Push(LT("<co=60,100,200><0></co>と非対応です", this.skill_.name_));
                                }
                                if (usable == -2) {
                                    return this.Push(LT("<0>には使えません", data.CreatureData.AREANAMES[targetGroup.area_]));
                                }
                                if (arms.useNum_ == 0) {
                                    return this.Push(LT("使用回数が残っていません"));
                                }
                                this.dialog_ = new SubForm(SubForm.TYPE_TARGET_SELECT);
                                this.dialog_.fighter_ = this.fighter_;
                                this.dialog_.parts_ = arms;
                                this.dialog_.skill_ = this.skill_;
                                return base.Push(this.dialog_);
                            }
                        }
                    }
                    else {
                        if (this.apdat_.IsPushSoftLabel(3)) {
                            return base.Pop();
                        }
                        if (this.canvas_.CheckKeyPulse(Canvas.KEY_CHECK)) {
                            game.field.BattleTarget target = this.GetSelectTarget();
                            // A target needing more ammo than remains is refused.
                            if (target != null && target.IsNg() && target.parts_ != null && target.parts_.useNum_ < target.GetUseNum()) {
                                return this.Push(LT("<0>の残弾数が\n不足しています", target.parts_.GetName()));
                            }
                            if (target != null && target.enable_) {
                                this.apdat_.PlaySe(47);
                                game.CommandBox commandBox = game.CommandBox.GetInstance();
                                commandBox.targetDecide_ = true;
                                this.battleTarget_ = target;
                                return this.Pop(1);
                            }
                        }
                    }
                }
                else {
                    // All other types are handled in _update2.
                    bool result = this._update2();
                    this.SetSoftlabel();
                    return result;
                }
            }
            this.SetSoftlabel();
            return true;
        }
    }
}
