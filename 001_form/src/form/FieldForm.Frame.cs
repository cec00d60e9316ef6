/*
 * Advances the field screen by one frame. It first ticks counters, the notice, the command box,
 * the status boxes, the fog fade and the radar. It then runs a state machine on state_: 0 slides
 * the unit to the start cell, applies lunch and reaches 1; 1 plays queued field scripts or waits
 * for commands; 2 builds moveRoute_ from direction keys and, on confirm, replays it as scripts
 * under 3; 4 plays the ending; 5 steps through eventMode_ sub-modes for a map event; 6 shows the
 * companion form. frame_, script_, moveRoute_ and cmdBox_ are shared across these branches, and
 * several branches use frame_ as their timer. Branches that return a Push or ReturnToGameForm
 * result skip the per-frame updates at the end, including Key().
 */
using System;
using java.lang;
using java.util;
using bririlin.unity.util;
using main;

namespace form
{
    public partial class FieldForm : MyFormBase
    {

        /// <summary>
        /// Returns the result of an early Push or ReturnToGameForm when a branch ends the frame.
        /// Otherwise it returns Key() when frameCount is 0, and true for any other frameCount.
        /// </summary>
        private bool __update(int frameCount)
        {
            errLine_ = 1;

            // These three script arguments are set back to -1 at the start of every call. A value
            // written during an earlier frame is not seen by code run later in this one unless
            // that code sets it again.
            apdat_.scriptArgCharacter_ = -1;
            apdat_.scriptArgVisitMoney_ = -1;
            apdat_.scriptArgVisitSatisfaction_ = -1;

            // The modulo wraps each counter to 0 one step before it would reach int.MaxValue. For
            // example, 2147483646 + 1 gives 2147483647, and 2147483647 % 2147483647 is 0, so the
            // addition never overflows. The increment comes before the state branches because they
            // compare frame_ against fixed values.
            frame_ = (frame_ + 1) % int.MaxValue;
            loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
            apdat_.UpdateEffectObjects();
            if (noticeText_ != null)
            {
                // Once noticeFrame_ is equal to 19 the counter stops advancing, so the
                // notice is held. It is cleared only when the counter passes 22.
                if (noticeFrame_ != 19)
                {
                    noticeFrame_++;
                }
                if (noticeFrame_ > 22)
                {
                    noticeText_ = null;
                }
            }

            // Snapshot of the unit position and height before any state branch moves it. Near the
            // end these are compared with the new values to decide whether the token's up-down
            // angle keeps advancing or is snapped.
            int px = unitX_;
            int py = unitY_;
            int ph = unitH_;

            // The command box may take input only on the first sub-frame (frameCount 0), and only
            // while IsCmdBoxEnable() allows it. A null result means nothing was chosen. Otherwise
            // element 0 is a mode, and for mode 0, element 1 is a card index.
            int[] cmdBack = cmdBox_.Update(frameCount == 0 && IsCmdBoxEnable());

            if (cmdBack != null)
            {
                // Any command result zeroes the touch camera speed, so inertial camera drift does
                // not carry on behind the form that opens next.
                touchCameraSpeed_.Set(0f, 0f, 0f);

                int mode = cmdBack[0];
                if (mode == 0)
                {
                    // cmdBack[1] indexes apdat_.cards_ directly, so it must be a valid index into
                    // that vector.
                    game.Card card = (game.Card)apdat_.cards_.ElementAt(cmdBack[1]);
                    MoveSelectMode(card, null);
                }
                else
                {

                    // Mode 3 gathers the fighters of front units. With exactly one, SubForm 51 is
                    // pushed with that fighter. With any other count, SubForm 52 gets the whole
                    // list as an array, which is empty when no unit is in front.
                    if (mode == 3)
                    {
                        Vector fighters = new Vector();
                        for (int i = 0; i < myGroup_.units_.Length; i++)
                        {
                            game.field.FieldUnit fu = myGroup_.units_[i];
                            if (fu != null && fu.IsExistFront())
                            {
                                fighters.AddElement(fu.fighter_);
                            }
                        }
                        if (fighters.Size() == 1)
                        {
                            dialog_ = new SubForm(51);
                            dialog_.fighter_ = (game.Fighter)fighters.FirstElement();

                            return Push(dialog_);
                        }
                        dialog_ = new SubForm(52);
                        dialog_.fighters_ = new game.Fighter[fighters.Size()];
                        for (int i = 0; i < fighters.Size(); i++)
                        {
                            dialog_.fighters_[i] = (game.Fighter)fighters.ElementAt(i);
                        }
                        return Push(dialog_);
                    }

                    // Mode 8 gathers the same front fighters but always opens SubForm 155 with the
                    // first one. Modes other than 0, 3 and 8 fall through, and the frame continues
                    // normally.
                    if (mode == 8)
                    {
                        Vector fighters = new Vector();
                        for (int i = 0; i < myGroup_.units_.Length; i++)
                        {
                            game.field.FieldUnit fu = myGroup_.units_[i];
                            if (fu != null && fu.IsExistFront())
                            {
                                fighters.AddElement(fu.fighter_);
                            }
                        }
                        dialog_ = new SubForm(155);
                        dialog_.fighter_ = (game.Fighter)fighters.FirstElement();

                        return Push(dialog_);
                    }

                }
            }
            for (int i = 0; i < apdat_.statusBox_.Length; i++)
            {
                apdat_.statusBox_[i].Update();
            }

            // Cells with blind_ from 0 to 99 are fading in and drop by 25 each
            // frame, clamped at 0. A value of 100 marks a cell as still hidden, and it is left
            // alone here; the scouting code below tests for exactly 100.
            for (int i = 0; i < field_.cellList_.Length; i++)
            {
                game.field.FieldChip fc = field_.cellList_[i];
                if (0 <= fc.blind_ && fc.blind_ < 100)
                {
                    // For example, a blind_ of 60 becomes 35, then 10, then 0 over three frames.
                    // Negative values are not touched.
                    fc.blind_ = AppData.ClampMin(fc.blind_ - 25, 0);
                }
            }

            for (int rIndex = 0; rIndex < raderObjects_.Size(); rIndex++)
            {
                // Element 4 of each radar entry is bumped every frame, whichever state is active.
                int[] raderObject = (int[])raderObjects_.ElementAt(rIndex);
                raderObject[4]++;
            }

            raderWait_++;
            // UpdateRader runs once every GetRaderSpeed() + 1 frames. With a speed of 3,
            // raderWait_ goes 1, 2, 3, 4. At 4 the test passes, the radar updates and the count
            // restarts from 0.
            if (raderWait_ > GetRaderSpeed())
            {
                raderWait_ = 0;
                UpdateRader();
            }

            if (state_ == 0)
            {
                // State 0 slides the unit right toward the center of the start cell. The step is a
                // third of the remaining distance, clamped to 1..8 and capped so it never
                // overshoots. For example, 30 pixels away gives a step of 8, 12 pixels gives 4,
                // and 2 pixels gives 2 / 3 = 0, raised to 1. Nothing moves when the unit is
                // already at or right of the center.
                int[] cc = game.field.Field.GetCellCenter(field_.startPoint_[0], field_.startPoint_[1]);
                int d = cc[0] - unitX_;
                if (d > 0)
                {
                    int add = main.AppData.Clamp(d / 3, 1, 8);
                    unitX_ = main.AppData.ClampMax(unitX_ + add, cc[0]);
                    SetCursor();
                }
                // The lunch in use is applied in three timed steps: the status box effect at frame
                // 15, the enchant at frame 44, and a one-time event at frame 50.
                data.ItemData lunch = apdat_.GetUsingLunch();
                if (lunch != null)
                {
                    // The lunch buff is shown on each status box at frame 15.
                    // lunchTargetRange_ 0 means the leader only; other values mean all units.
                    if (frame_ == 15)
                    {
                        for (int i = 0; i < myGroup_.units_.Length; i++)
                        {
                            game.field.FieldUnit fu = myGroup_.units_[i];
                            if (fu == null)
                            {
                                continue;
                            }
                            if (lunch.lunchTargetRange_ == 0 && fu != myGroup_.GetLeader())
                            {
                                continue;
                            }
                            game.StatusBox sb = fu.GetStatusBox();
                            if (sb != null)
                            {
                                // The status box is fetched per unit and may be null, in which
                                // case that unit gets no visual effect.
                                sb.Effect(6, lunch);
                            }
                        }
                    }

                    // The enchant itself is applied at frame 44. Range 2 puts it on the
                    // whole field, range 0 on the leader, and any other value on every unit.
                    if (frame_ == 44)
                    {
                        if (lunch.lunchTargetRange_ == 2)
                        {
                            field_.AddEnchant(null, -1, lunch);
                        }
                        else if (lunch.lunchTargetRange_ == 0)
                        {
                            game.field.FieldUnit fu = myGroup_.GetLeader();
                            fu.fighter_.AddEnchant(fu.fighter_, lunch);
                        }
                        else
                        {
                            for (int i = 0; i < myGroup_.units_.Length; i++)
                            {
                                game.field.FieldUnit fu = myGroup_.units_[i];
                                if (fu == null)
                                {
                                    continue;
                                }
                                fu.fighter_.AddEnchant(fu.fighter_, lunch);
                            }
                        }
                    }

                    if (frame_ == 50 && !apdat_.CheckAlreadyEvent(233))
                    {
                        // Event 233 receives the lunch name. CheckAlreadyEvent keeps it from
                        // firing again on later fields.
                        apdat_.ExecEvent(233, lunch.name_);
                    }
                }
                // At frame 60, all card-open animations are queued in parallel mode
                // with a 2-frame stagger per card. For example, card 3 starts at delay 6.
                if (frame_ == 60)
                {
                    // Parallel mode is on only while these card-open scripts are added and is
                    // turned off before anything else is queued into cmdBox_.
                    cmdBox_.SetParallelScriptMode(true);
                    for (int i = 0; i < apdat_.cards_.Size(); i++)
                    {
                        game.Card card = (game.Card)apdat_.cards_.ElementAt(i);
                        cmdBox_.AddScriptCardOpen(card, 100, i * 2);
                    }
                    cmdBox_.SetParallelScriptMode(false);
                }
                // Leaving state 0 needs both conditions: at least 60 frames have passed, and the
                // slide has reached exactly the start-cell center. The card animations and lunch
                // timings above have all been queued or applied by then.
                if (frame_ >= 60 && unitX_ == cc[0])
                {
                    ChangeState(1);

                    if(field_.myGroup_ != null)
                    {
                        for(int i = 0; i < field_.myGroup_.units_.Length; i++)
                        {
                            game.field.FieldUnit unit = field_.myGroup_.units_[i];
                            if (unit == null || !unit.IsExistFront())
                            {
                                continue;
                            }
                            data.Character chara = unit.fighter_.pilot_;
                            // A front pilot gets its aura shown at the start only if auraLevel_ is
                            // -1, type_ is neither 3 nor 4, and GetSpiritAuraRatio() is positive.
                            // The speech bubble is added right after PutAura for the same
                            // character.
                            if(chara != null && chara.auraLevel_ == -1 && chara.type_ != 3 && chara.type_ != 4)
                            {
                                int sr = chara.GetSpiritAuraRatio();
                                if(sr > 0)
                                {
                                    chara.PutAura(false, true);
                                    apdat_.PutAuraFukidashi(chara);
                                }
                            }
                        }
                    }
                    bool hasAdvEventTrigger0 = false;
                    if (field_.quest_ != null)
                    {
                        data.QuestData questData = field_.quest_.data_;
                        // The quest's advance event is played here only when its trigger is 0 and
                        // it has a non-empty script. Other triggers are not handled in this
                        // branch.
                        if (questData.advEventTrigger_ == 0 && questData.advEventScript_.Length > 0)
                        {
                            hasAdvEventTrigger0 = true;
                        }
                    }

                    if (hasAdvEventTrigger0)
                    {
                        // cc is reused for the goal cell center. The camera pans there, the
                        // advance event plays, and the camera returns to the unit before the
                        // command box script runs. In the other path the command box is simply
                        // activated after a 2-frame wait.
                        cc = game.field.Field.GetCellCenter(field_.goal_.xi_, field_.goal_.yi_);
                        AddScriptWait(2);
                        AddScriptCamera(cc[0], cc[1], 50);
                        AddScriptWait(8);
                        AddScriptAdvEvent();
                        AddScriptWait(5);
                        AddScriptCamera(unitX_, unitY_);
                        AddScriptCommandBox(-1, 1, -1); 
                        
                    }
                    else
                    {
                        cmdBox_.AddScriptWait(2);
                        cmdBox_.AddScriptActive(true);
                    }

                    // Trial counter 0 counts every field entry, and counter 2 counts challenge
                    // fields on top of that.
                    apdat_.TrialCountUp(0);
                    if (field_.data_.IsChallenge())
                    {
                        apdat_.TrialCountUp(2);

                    }
                    // These two save slots are zeroed before AutoSave, so the written save already
                    // holds the zeros.
                    apdat_.save_.ints[145] = 0;
                    apdat_.save_.ints[144] = 0;



                    apdat_.AutoSave();

                }
            }
            else if (state_ == 1)
            {
                // In state 1, queued field scripts always run before anything else, and the camera
                // touch speed stays zero while they play.
                if (script_.Size() > 0)
                {
                    ExecFieldScript();
                    touchCameraSpeed_.Set(0f, 0f, 0f);
                }
                else if (passageTurn_)
                {
                    // passageTurn_ is set when a route is confirmed in state 2. Once that route's
                    // scripts have drained, one passage-turn script is queued here and the flag is
                    // cleared.
                    AddScriptPassgeTurn();
                    passageTurn_ = false;
                }
                else
                {
                    // Only units that exist in front and are not companions count. A group left
                    // with only companions, or with nobody in front, ends the field with result 1,
                    // which state 4 turns into a failure popup.
                    int frontMembersNum = 0;
                    for (int i = 0; i < myGroup_.units_.Length; i++)
                    {
                        game.field.FieldUnit fu = myGroup_.units_[i];
                        if (fu != null)
                        {
                            if (fu.IsExistFront() && !fu.IsCompanion())
                            {
                                frontMembersNum++;
                            }
                        }
                    }
                    if (frontMembersNum == 0)
                    {
                        ChangeResult(1);
                    }
                    else
                    {
                        // Command box mode 4 is switched back through a queued script before the
                        // normal input handling below.
                        if (cmdBox_.mode_ == 4)
                        {
                            AddScriptCommandBox(2, -1, -1);
                        }
                        inertialCameraMove();
                        if (IsCmdBoxEnable())
                        {
                            if (Active())
                            {
                                // Input is handled only while the command box is enabled and
                                // Active() is true. A card reset takes priority over a recovery
                                // request, and SpecialButtonEnable is set only when neither is
                                // pending.
                                if (TouchCardReset)
                                {
                                    int v = apdat_.GetCardResetCost();
                                    // The second LT argument is a tab-separated list with one part
                                    // for each numbered placeholder in the template. The dialog id
                                    // 8009 tells the yes/no result which action it belongs to.
                                    Push(dialog_ = form.SubForm.MakeMedalDialogYesNo(LT("<0>を<co=60,100,200><1>枚</co>使って\nカードをリセットします", "青空ﾒﾀﾞﾙ\t" + v), v, 8009));
                                }
                                else if (TouchRecovery != -1)
                                {
                                    int v = apdat_.GetRecoveryCost();
                                    dialog_ = SubForm.MakeMedalDialogYesNo(LT("<0>を<co=60,100,200><1>枚</co>使って<br><2>を復活させます", "青空ﾒﾀﾞﾙ\t" + v + "\t" + myGroup_.units_[TouchRecovery].GetNameP()), v, 8010);
                                    // TouchRecovery is an index into myGroup_.units_. It is
                                    // carried in value2_, so the dialog result knows which unit to
                                    // revive.
                                    dialog_.value2_ = TouchRecovery;
                                    Push(dialog_);
                                }
                                else
                                {
                                    SpecialButtonEnable = true;
                                }
                            }
                        }
                    }
                }
            }
            else if (state_ == 2)
            {
                // State 2 previews a move. Each key press steps the unit one cell along a link of
                // the current chip, and moveRoute_ records the direction list that is later
                // replayed.
                if (script_.Size() > 0)
                {
                    ExecFieldScript();
                    touchCameraSpeed_.Set(0f, 0f, 0f);
                }
                else
                {
                    // GetCellLocation returns [x, y], while mapchips_ is indexed as [row][column],
                    // which is why ct[1] comes first.
                    int[] ct = game.field.Field.GetCellLocation(unitX_, unitY_);
                    game.field.FieldChip currentChip = field_.mapchips_[ct[1]][ct[0]];

                    int moveDir = -1;
                    int linkMask = 0;
                    // Each link direction of the current chip sets its bit in linkMask, and each
                    // of directions 0 to 3 is tied to one key code. If several held keys match
                    // links, the last link in link_ wins.
                    for (int i = 0; i < currentChip.link_.Length; i++)
                    {
                        int link_i = currentChip.link_[i];
                        linkMask |= 1 << link_i;
                        if (link_i == 0)
                        {
                            if (canvas_.CheckKeyState(131072))
                            {
                                moveDir = link_i;
                            }
                        }

                        if (link_i == 1)
                        {
                            if (canvas_.CheckKeyState(262144))
                            {
                                moveDir = link_i;
                            }
                        }

                        if (link_i == 2)
                        {
                            if (canvas_.CheckKeyState(524288))
                            {
                                moveDir = link_i;
                            }
                        }
                        if (link_i == 3)
                        {
                            if (canvas_.CheckKeyState(65536))
                            {
                                moveDir = link_i;
                            }
                        }
                    }
                    if (moveDir == -1)
                    {
                        // Fallback when no linked key is held. The masks 1 and 4 are the bits for
                        // directions 0 and 2, so the key for direction 1 can also move along a
                        // direction-0 link, and the key for direction 3 along a direction-2 link.
                        // If both apply, direction 2 wins. For example, a chip linked only to 0
                        // and 3 with the direction-1 key held moves in direction 0.
                        if (BitUtil.Check(linkMask, 1) && canvas_.CheckKeyState(262144))
                        {
                            moveDir = 0;
                        }
                        if (BitUtil.Check(linkMask, 4) && canvas_.CheckKeyState(65536))
                        {
                            moveDir = 2;
                        }
                    }

                    bool moved = false;
                    if (moveDir != -1)
                    {
                        touchCameraSpeed_.Set(0f, 0f, 0f);

                        // A step lands on the next cell. When the adjacent chip is a way chip, the
                        // step is doubled to skip over it. For example, from (4,4) with step
                        // (1,0), if (5,4) is a way chip the target becomes (6,4).
                        int[] dirVec = AppData.DIRECT1[moveDir];
                        int xi8 = currentChip.xi_ + dirVec[0];
                        int yi8 = currentChip.yi_ + dirVec[1];
                        if (field_.mapchips_[yi8][xi8].IsWay())
                        {
                            xi8 = xi8 + dirVec[0];
                            yi8 = yi8 + dirVec[1];
                        }

                        bool back = false;
                        // Pressing the direction opposite to the last recorded step, (moveDir + 2)
                        // % 4, undoes that step. For example, after a step in direction 1,
                        // pressing direction 3 gives (3 + 2) % 4 = 1, so the entry is popped
                        // instead of added.
                        if (moveRoute_.Size() > 0 && ((JInteger)moveRoute_.LastElement()).IntValue() == (moveDir + 2) % 4)
                        {
                            back = true;
                        }
                        int[] cc = game.field.Field.GetCellCenter(xi8, yi8);
                        if (back)
                        {
                            moveRoute_.RemoveElementAt(moveRoute_.Size() - 1);
                            AddScriptMove(cc[0], cc[1], false);

                            moved = true;
                        }
                        else
                        {
                            // Forward steps are recorded only while the route is shorter than
                            // moveDist_, so the route never grows past it. At the limit a new
                            // direction does nothing and moved stays false.
                            if (moveRoute_.Size() < moveDist_)
                            {
                                moveRoute_.AddElement(new JInteger(moveDir));
                                AddScriptMove(cc[0], cc[1], false);
                                moved = true;
                            }
                        }
                    }
                    else
                    {
                        inertialCameraMove();
                    }

                    // Confirmation is ignored on a frame that already moved. It is accepted when
                    // the route uses exactly moveDist_ steps, or when the current chip carries
                    // event flag 4. A mode-6 command with skill id 123 is treated the same way.
                    if (canvas_.CheckKeyPulse(1048576) && !moved)
                    {
                        touchCameraSpeed_.Set(0f, 0f, 0f);

                        bool hasGoal = currentChip.CheckEventFlag(4);
                        if (cmdBox_.mode_ == 6 && cmdBox_.skill_.id_ == 123)
                        {
                            hasGoal = true;
                        }
                        if (moveRoute_.Size() == moveDist_ || hasGoal)
                        {
                            // For a mode-6 skill, the skill runs first. Then every form above this
                            // one is popped from the top of formMan_ down, stopping when this form
                            // is reached.
                            if (cmdBox_.mode_ == 6)
                            {
                                data.SkillData skill = cmdBox_.skill_;
                                data.ItemData item = cmdBox_.item_;
                                game.field.FieldUnit skillUnit = cmdBox_.skillUnit_;

                                ExecuteSkill(skillUnit, skill, null, null, item);
                                for (int i = formMan_.GetFormsNum() - 1; i >= 0; i--)
                                {
                                    bririlin.unity.form.FormBase current = formMan_.GetForm(i);
                                    if (current == this)
                                    {
                                        break;
                                    }
                                    current.Pop();
                                }
                            }

                            apdat_.PlaySe(46);

                            // The previewed end cell is copied before the unit is snapped back.
                            // moveBeginPosition_ holds pixel x and y in 0 and 1, cell indices in 2
                            // and 3, and the direction in 4.
                            moveTargetPosition_ = main.Util.ArrayCopy(game.field.Field.GetCellLocation(unitX_, unitY_));

                            ChangeState(3);

                            unitX_ = moveBeginPosition_[0];
                            unitY_ = moveBeginPosition_[1];
                            unitDir_ = moveBeginPosition_[4];

                            // The preview is undone here, and the real move is rebuilt below as a
                            // script that replays moveRoute_ from the begin cell with fuel and
                            // aura costs.
                            AddScriptCamera(moveBeginPosition_[0], moveBeginPosition_[1]);


                            AddScriptWait(5);

                            int xi = moveBeginPosition_[2];
                            int yi = moveBeginPosition_[3];

                            // Picked up by state 1 once the scripts queued here have finished.
                            passageTurn_ = true;

                            for (int i = 0; i < moveRoute_.Size(); i++)
                            {
                                moveDir = ((JInteger)moveRoute_.ElementAt(i)).IntValue();
                                int[] dirVec1 = AppData.DIRECT1[moveDir];

                                xi += dirVec1[0];
                                yi += dirVec1[1];
                                // Same way-chip skipping as in the preview, so the replay lands on
                                // the same cells the preview visited.
                                if (field_.mapchips_[yi][xi].IsWay())
                                {
                                    xi += dirVec1[0];
                                    yi += dirVec1[1];
                                }
                                int[] cc = game.field.Field.GetCellCenter(xi, yi);

                                AddScriptConsumeFuelMove();
                                int auraAddRate = myGroup_.GetAuraSpeedPercent();
                                // The aura gain per step is 2 scaled by the group's percent, using
                                // integer math. A rate of 150 gives 3, 100 gives 2, and anything
                                // under 50 gives 0.
                                AddScriptAddAuraGauge(2 * auraAddRate / 100);
                                AddScriptMove(cc[0], cc[1], -1, true);

                                // Contact is checked only on the final step of the route.
                                if (i == moveRoute_.Size() - 1)
                                {
                                    AddScriptContact();
                                }
                                currentChip = field_.mapchips_[yi][xi];
                                // Opening and event scripts are queued for the final step and for
                                // any chip whose CheckForceStop is true. The loop itself keeps
                                // running to the end of the route.
                                if (i == moveRoute_.Size() - 1 || currentChip.CheckForceStop())
                                {
                                    Vector pickChip = new Vector();
                                    // A landing chip that is still fully hidden (blind_ 100) is
                                    // always revealed.
                                    if (currentChip.blind_ == 100)
                                    {
                                        pickChip.AddElement(currentChip);
                                    }

                                    int scoutRate = myGroup_.GetScouting();
                                    // Scouting works only on the final step with a positive rate.
                                    // Hidden neighbor cells, reached with the same way-chip skip,
                                    // are shuffled by swapping each index with a random one, then
                                    // each gets a roll against the current rate. Each success
                                    // halves the rate: 80 becomes 40, then 20. A failed roll
                                    // leaves the rate unchanged.
                                    if (i == moveRoute_.Size() - 1 && scoutRate > 0)
                                    {
                                        Vector pp = new Vector();
                                        for (int s = 0; s < currentChip.link_.Length; s++)
                                        {
                                            int dir = currentChip.link_[s];
                                            int xs = currentChip.xi_ + AppData.DIRECT1[dir][0];
                                            int ys = currentChip.yi_ + AppData.DIRECT1[dir][1];
                                            if (field_.mapchips_[ys][xs].IsWay())
                                            {
                                                xs += AppData.DIRECT1[dir][0];
                                                ys += AppData.DIRECT1[dir][1];
                                            }
                                            game.field.FieldChip addChip = field_.mapchips_[ys][xs];
                                            if (addChip.IsCell() && addChip.blind_ == 100)
                                            {
                                                pp.AddElement(addChip);
                                            }
                                        }
                                        for (int x = 0; x < pp.Size(); x++)
                                        {
                                            main.Util.ArrayChange(pp, x, main.Util.Random(pp.Size()));
                                        }
                                        for (int x = 0; x < pp.Size(); x++)
                                        {
                                            if (main.Util.Random(100) < scoutRate)
                                            {
                                                pickChip.AddElement(pp.ElementAt(x));

                                                scoutRate = scoutRate * 50 / 100;
                                            }
                                        }
                                    }


                                    game.field.FieldChip[] pickRoute = new game.field.FieldChip[pickChip.Size()];
                                    for (int ii = 0; ii < pickChip.Size(); ii++)
                                    {
                                        pickRoute[ii] = (game.field.FieldChip)pickChip.ElementAt(ii);
                                    }
                                    // The reveal and its 5-frame wait are queued only when at
                                    // least one chip was picked.
                                    if (pickRoute.Length > 0)
                                    {
                                        AddScriptOpenMapChip(pickRoute, true);
                                        AddScriptWait(5);
                                    }
                                    if (currentChip.CheckSurprise())
                                    {
                                        AddScriptEventSurprise();
                                    }
                                    AddScriptEvent();
                                }
                            }
                            // These run once after all steps, so the encounter gauge rises once
                            // per confirmed move, not once per cell.
                            AddScriptWait(5);
                            AddScriptEncountGaugeUp(myGroup_.GetEncountGaugeUp());
                            AddScriptLanding();
                        }
                    }
                    else if (apdat_.IsPushSoftLabel(3))
                    {
                        touchCameraSpeed_.Set(0f, 0f, 0f);

                        // Cancelling restores the previous command box mode (6 stays 6, anything
                        // else returns to 3), shows the box, and puts the unit back at its begin
                        // position and direction before returning to state 1.
                        if (cmdBox_.mode_ == 6)
                        {
                            cmdBox_.AddScriptMode(6, false);
                        }
                        else
                        {
                            cmdBox_.AddScriptMode(3, false);
                        }
                        cmdBox_.AddScriptVisible(true);
                        SetUnitPosition(moveBeginPosition_[0], moveBeginPosition_[1], false);
                        unitDir_ = moveBeginPosition_[4];

                        ChangeState(1);
                    }
                }
            }
            else if (state_ == 3)
            {
                // State 3 only drains the script queue. The exit from this state is left to the
                // queued scripts.
                if (script_.Size() > 0)
                {
                    ExecFieldScript();
                }
            }
            else if (state_ == 4)
            {
                bool nextEvent = false;
                bool nextEvent2 = false;
                resultFrame_++;
                if (result_ == 0)
                {
                    int WIN_FRAME = 60;
                    // Each firework is {id, x, y, age}. The age grows by one per frame, and the
                    // entry is removed once age / 2 reaches the effect's frame count, so the
                    // animation plays at half speed. The loop runs backwards so a removal does not
                    // skip the next entry.
                    for (int i = resultFireworks_.Size() - 1; i >= 0; i--)
                    {
                        int[] firework = (int[])resultFireworks_.ElementAt(i);
                        firework[3]++;

                        if (firework[3] / 2 >= apdat_.resEffect_.seb[208].GetMaxFrame())
                        {
                            resultFireworks_.RemoveElementAt(i);
                        }
                    }

                    int size = resultFireworks_.Size();
                    if (resultFrame_ == 20)
                    {
                        resultFireworks_.AddElement(new int[] { 0, -85, -10, 0 });
                    }
                    if (resultFrame_ == 22)
                    {
                        resultFireworks_.AddElement(new int[] { 1, 83, -20, 0 });
                    }
                    if (resultFrame_ == 24)
                    {
                        resultFireworks_.AddElement(new int[] { 2, -53, 34, 0 });
                    }
                    // size is taken after removals and before additions, so the sound plays only
                    // on the frames that launch a firework (20, 22 and 24).
                    if (size != resultFireworks_.Size())
                    {
                        apdat_.PlaySe(9);
                    }

                    // On a win, the group dialog opens at frame 58, the companion check runs at
                    // frame 59 (not on challenge fields), and the screen returns at frame 60.
                    if (resultFrame_ == WIN_FRAME - 2)
                    {
                        nextEvent = true;
                    }

                    if (resultFrame_ == WIN_FRAME - 1)
                    {
                        if (!field_.data_.IsChallenge())
                        {
                            nextEvent2 = true;
                        }
                    }

                    if (resultFrame_ >= WIN_FRAME)
                    {
                        return ReturnToGameForm();
                    }
                }
                else
                {
                    // At frame 1, results 1 to 4 each get a message and a sound pattern in a
                    // popup. (VIEW_H - 26) / 2 centers a 26-high popup vertically in the view. Any
                    // other non-zero result gets no popup. The command box is deactivated either
                    // way.
                    if (resultFrame_ == 1)
                    {
                        string message = null;
                        int sePattern = 0;
                        if (result_ == 1)
                        {
                            sePattern = 1;
                            message = LT("全滅しました…");
                        }
                        else if (result_ == 2)
                        {
                            sePattern = 0;
                            message = LT("撤退しました");
                        }
                        else if (result_ == 3)
                        {
                            sePattern = 1;
                            message = LT("護衛失敗しました…");
                        }
                        else if (result_ == 4)
                        {
                            sePattern = 1;
                            message = LT("時間切れ…");
                        }

                        if (message != null)
                        {
                            SubForm popup = new SubForm(32, 0, VIEW_Y + (VIEW_H - 26) / 2);
                            popup.arg1_ = sePattern;
                            popup.text_ = message;
                            Push(popup);
                        }
                        cmdBox_.SetActive(false);
                    }
                    if (result_ == 0)
                    {
                        if (resultFrame_ == 4)
                        {
                            nextEvent = true;
                        }
                        if (resultFrame_ >= 5)
                        {
                            return ReturnToGameForm();
                        }
                    }
                    else
                    {
                        // A non-winning result returns to the game form at frame 3, two frames
                        // after its popup was pushed.
                        if (resultFrame_ >= 3)
                        {
                            return ReturnToGameForm();
                        }
                    }
                }
                // Pushing SubForm 64 returns at once, so that frame skips the remaining per-frame
                // updates.
                if (nextEvent && result_ == 0)
                {
                    int dialogId = 64;
                    SubForm popup = new SubForm(dialogId);
                    popup.arg1_ = 0;
                    popup.object_ = myGroup_;
                    return Push(popup);
                }
                if (nextEvent2)
                {
                    game.field.FieldUnit companion = null;
                    // The first companion in unitList_ is taken. If its pilot passes Check(2), no
                    // companion form is shown and the field ends at frame 60 as usual.
                    for (int i = 0; i < myGroup_.unitList_.Size(); i++)
                    {
                        game.field.FieldUnit fu = (game.field.FieldUnit)myGroup_.unitList_.ElementAt(i);
                        if (fu.IsCompanion())
                        {
                            companion = fu;
                            break;
                        }
                    }
                    if (companion != null)
                    {
                        data.Character character = companion.fighter_.pilot_;
                        if (character.Check(2))
                        {
                            companion = null;
                        }
                    }
                    if (companion != null)
                    {
                        ChangeState(6);
                    }
                }
            }
            else if (state_ == 6)
            {
                // State 6 pushes the companion form at frame 15 and leaves on the
                // following frame.
                if (frame_ == 15)
                {
                    // The same first-companion search as in state 4 is repeated here, so both
                    // places pick the same unit.
                    game.field.FieldUnit companion = null;
                    for (int i = 0; i < myGroup_.unitList_.Size(); i++)
                    {
                        game.field.FieldUnit fu = (game.field.FieldUnit)myGroup_.unitList_.ElementAt(i);
                        if (fu.IsCompanion())
                        {
                            companion = fu;
                            break;
                        }
                    }
                    SubForm popup = new SubForm(115);
                    popup.unit_ = companion;
                    return Push(popup);
                }
                if (frame_ > 15)
                {
                    return ReturnToGameForm();
                }
            }
            else if (state_ == 5)
            {
                if (script_.Size() > 0)
                {
                    ExecFieldScript();
                }
                else if (eventMode_ == 0)
                {
                    int[][] em = null;
                    // Event ids of 100 and above index mapEventData_ at ei - 100; for example, 103
                    // uses entry 3. Lower ids are handled by the fixed branches below.
                    int ei = eventChip_.GetEventId();
                    data.MapEventData med = null;
                    if (ei >= 100)
                    {
                        med = apdat_.mapEventData_[ei - 100];
                        em = med.execsScript_;
                    }
                    // For a chip with an enemy group, the encounter notice comes before the chip's
                    // own script and the battle after it.
                    if (eventChip_.group_ != null)
                    {
                        AddScriptNotice(NOTICE_ENCOUNT2, true, 32);
                    }
                    if (em != null && em.Length > 0)
                    {
                        AddScriptChipScript(eventChip_, em);
                    }
                    if (eventChip_.group_ != null)
                    {
                        //バトル要素がある場合
                        AddScriptBattle(eventChip_, null);
                    }
                    if ((med != null && med.type_ == 1) || ei == 8)
                    {
                        AddScriptNotice(LT("宝箱だ!!"), false);
                    }
                    // Ids 4, 5 and 6 go to the dice-table roll (mode 1), id 2 queues the goal, and
                    // ids 7 and 9 succeed at once and go to mode 4 with a notice.
                    if (ei == 6 || ei == 5 || ei == 4)
                    {
                        AddScriptEventMode(1);
                    }
                    else if (ei == 2)
                    {
                        AddScriptGoal();
                    }
                    else if (ei == 7)
                    {
                        //集落
                        succeedEvent_ = true;
                        AddScriptNotice(LT("集落だ!!"), false);
                        AddScriptEventMode(4);
                    }
                    else if (ei == 9)
                    {
                        succeedEvent_ = true;
                        AddScriptNotice(LT("<0>さんを発見!!", apdat_.characters_[eventChip_.quest_.GetChara()].name_), false);
                        AddScriptEventMode(4);
                    }
                    else if (med != null && med.dice_ != -1 || (eventChip_.fieldDropItem_ != null && eventChip_.fieldDropItem_.opt_[3] != -1 && eventChip_.fieldDropItem_.opt_[4] == 1))
                    {
                        game.DataPack ip = eventChip_.fieldDropItem_;
                        if (med != null)
                        {
                            judgeDiceTerms_ = med.dice_;
                        }
                        else
                        {
                            judgeDiceTerms_ = ip.opt_[3];
                        }
                        judgeDicePicking_ = 0;
                        // A picking of 100 or more gives one guaranteed point, and 100 is
                        // subtracted once. The rest adds Random(100 + picking) / 100. For example,
                        // 130 gives 1 plus a roll over 130 that adds 1 only when it reaches 100.
                        // 250 gives 1 plus a roll over 250 that can add up to 2.
                        int picking = myGroup_.GetPicking();
                        if (picking >= 100)
                        {
                            judgeDicePicking_++;
                            picking -= 100;
                        }
                        judgeDicePicking_ += main.Util.Random(100 + picking) / 100;
                        // When ip is null this path was entered through med, so med is non-null
                        // here. Event 224 is bound only the first time.
                        if (ip != null || med.type_ == 1)
                        {
                            if (!apdat_.CheckAlreadyEvent(224))
                            {
                                AddScriptBindEvent(224, -1, null);
                            }
                        }
                        AddScriptEventMode(2);
                        if (med != null && med.Check(2))
                        {
                            judgeDiceForceSuccess_ = true;
                        }
                    }
                    else
                    {
                        // Without a dice check the event succeeds, unless a map event of a type
                        // other than 2 has an achieve-term script that CheckTermScript rejects.
                        succeedEvent_ = true;
                        if (med != null && med.type_ != 2)
                        {
                            succeedEvent_ = apdat_.CheckTermScript(med.achieveTermScript_);
                        }
                        AddScriptEventMode(4);
                    }
                }
                else if (eventMode_ == 1)
                {
                    // Mode 1 waits until diceState_ reaches 3. The rolled face selects a row of
                    // eventDiceTable_, whose first entry indexes randomEventData_. Events with
                    // Check(4) fire event 145 or 144 once at dice frame 14 and move to the timing
                    // gauge (mode 3) at frame 15. Other events go straight to mode 4 at frame 15.
                    UpdateDice();
                    if (diceState_ == 3)
                    {
                        int[] currentTable = eventDiceTable_[diceNumber_];
                        data.RandomEventData red = apdat_.randomEventData_[currentTable[0]];
                        if (red.Check(4))
                        {
                            if (diceFrame_ == 14)
                            {
                                if (red.Check(2))
                                {
                                    if (!apdat_.CheckAlreadyEvent(145))
                                    {
                                        apdat_.ExecEvent(145, red.name_);
                                    }
                                    
                                }
                                else
                                {
                                    if (!apdat_.CheckAlreadyEvent(144))
                                    {
                                        apdat_.ExecEvent(144, red.name_);
                                    }
                                    
                                }
                            }
                            if (diceFrame_ >= 15)
                            {
                                ChangeEventMode(3);
                            }
                        }
                        else if (diceFrame_ >= 15)
                        {
                            ChangeEventMode(4);
                        }
                    }
                }
                else if (eventMode_ == 2)
                {
                    UpdateDice();
                    if (diceState_ == 3)
                    {
                        // The judged roll succeeds when the face value (diceNumber_ + 1) meets the
                        // target. For example, diceNumber_ 3 against a target of 4 gives 4 >= 4, a
                        // success.
                        succeedEvent_ = diceNumber_ + 1 >= judgeDiceTerms_;
                        ChangeEventMode(4);
                    }
                }
                else if (eventMode_ == 3)
                {
                    if (eventState_ == 0)
                    {
                        // After a 10-frame wait the timer starts. Its begin time is set 100 ms in
                        // the past, so a press right away already counts as 100 ms elapsed.
                        if (frame_ >= 10)
                        {
                            frame_ = 0;
                            eventState_ = 1;
                            eventTargetBeginTime_ = java.lang.JSystem.CurrentTimeMillis() - 100;
                            eventTargetOnKeyTime_ = -1;
                        }
                    }
                    else if (eventState_ == 1)
                    {
                        if (eventTargetOnKeyTime_ != -1)
                        {
                            // The elapsed time repeats every 750 ms. Only its middle 500 ms spans
                            // the gauge; the first and last 125 ms clamp to the ends. With 5
                            // slots, 475 ms gives (350 * 5) / 500 = 3, 100 ms gives -125 / 500 =
                            // 0, and 700 ms gives 5, clamped to 4.
                            long progress = (eventTargetOnKeyTime_ - eventTargetBeginTime_) % 750;
                            int index = (int)(((progress - 125) * eventTargetGauge_.Length) / 500);
                            eventState_ = 2;
                            eventTarget_ = main.AppData.Clamp(index, 0, eventTargetGauge_.Length - 1);
                            frame_ = 0;
                        }
                    }
                    else if (eventState_ == 2 && frame_ >= 15)
                    {
                        ChangeEventMode(4);
                    }
                }
                else if (eventMode_ == 4)
                {
                    int ei = eventChip_.eventId_;
                    if (ei == 6 || ei == 5 || ei == 4)
                    {
                        // For ids 4 to 6, the table row picked in mode 1 decides the outcome. The
                        // candidates are all front units in unitList_.
                        int[] currentTable = eventDiceTable_[diceNumber_];
                        java.util.Vector members = new java.util.Vector();
                        for (int i = 0; i < myGroup_.unitList_.Size(); i++)
                        {
                            game.field.FieldUnit fu = (game.field.FieldUnit)myGroup_.unitList_.ElementAt(i);
                            if (fu != null && fu.IsExistFront())
                            {
                                members.AddElement(fu);
                            }
                        }
                        data.RandomEventData red = apdat_.randomEventData_[currentTable[0]];
                        int rate = currentTable[1];
                        // One unit is affected by default. Gauge events (Check(4)) use the gauge
                        // value at the chosen slot, and a value of 0 shows a message instead of
                        // affecting anyone.
                        int maxSucceededNum = 1;//最大成功人数
                        if (red.Check(4))
                        {
                            maxSucceededNum = eventTargetGauge_[eventTarget_];
                        }

                        // Random event id 26 builds an enemy group on the chip and queues a battle
                        // instead of the message flow.
                        if (red.id_ == 26)//敵遭遇
                        {
                            eventChip_.group_ = field_.MakeEnemyGroup(eventChip_);
                            AddScriptNotice(NOTICE_ENCOUNT1, true, 32);
                            AddScriptBattle(eventChip_, null);
                        }
                        else
                        {
                            AddScriptCommandBox(4, 1, 1);
                            if (maxSucceededNum == 0)
                            {
                                if (red.Check(16) && StringEx.Length(red.comments_[0]) > 0)
                                {
                                    AddScriptMessage(LT("全機が回避に成功!!"), 32);
                                }
                                else
                                {
                                    AddScriptMessage(apdat_.randomEventData_[50].comments_[0], 32);
                                }
                            }
                            else if (!red.Check(4))
                            {
                                AddScriptMessage(red.comments_[0], 32);
                            }
                            else
                            {
                                if (StringEx.Length(red.comments_[0]) > 0)
                                {
                                    AddScriptMessage(red.comments_[0], 32);
                                    if (red.Check(16))
                                    {
                                        AddScriptScreenEffect(0, false);
                                    }
                                    AddScriptMessageWait();
                                }

                                //成功人数に満たないユニットを削除 （ランダムに）
                                while (members.Size() > maxSucceededNum)
                                {
                                    int removePos = main.Util.Random(members.Size());
                                    members.RemoveElementAt(removePos);
                                }
                                for (int xx = 0; xx < members.Size(); xx++)
                                {
                                    int xxx = main.Util.Random(members.Size());
                                    main.Util.ArrayChange(members, xx, xxx);
                                }

                                for (int i = 0; i < members.Size(); i++)
                                {
                                    game.field.FieldUnit fu = (game.field.FieldUnit)members.ElementAt(i);
                                    AddScriptRandomEventUnit(fu, currentTable[0], currentTable[1]);
                                }
                            }
                            //マイレポイントの獲得
                            if (2 < currentTable.Length && currentTable[2] == 1)
                            {
                                // The point award is a third of RandomChoicePoint(), never less
                                // than 1; 10 gives 3, and 2 gives 0, raised to 1. It applies only
                                // when the table row has a third entry equal to 1.
                                int getPoint = AppData.ClampMin(apdat_.RandomChoicePoint() / 3, 1);
                                apdat_.AddPoint(getPoint);
                                AddScriptMessage(LT("<pic=pt><0> <co=0,112,192><1></co>pt獲得!!", "ﾏｲﾙﾎﾟｲﾝﾄ\t" + getPoint), 2);
                            }
                            AddScriptMessagePush();
                            AddScriptCommandBox(-1, -1, 0);
                            AddScriptEraseEvent();
                        }
                    }
                    else
                    {
                        data.MapEventData mpd = null;
                        if (ei >= 100)
                        {
                            mpd = apdat_.mapEventData_[ei - 100];
                        }
                        // On success, a map event runs its success script and grants its item
                        // unless it is a battle. Type 4 becomes a checkpoint and every other type
                        // goes to map-event state 2. Type 1 also plays a sound and counts trial 3.
                        if (succeedEvent_)
                        {
                            if (mpd != null)
                            {
                                eventChip_.ExecuteScript(mpd.successScript_);
                                if (mpd.item_ != -1 && !mpd.IsBattle())
                                {
                                    game.DataPack itm = apdat_.UnpackElements(mpd.item_, 0, field_.stage_.GetAttribute());
                                    AddScriptGetItem(itm, mpd.itemNum_, eventChip_);
                                }
                                if (mpd.type_ == 4)
                                {
                                    AddScriptCheckPoint(mpd);
                                }
                                else
                                {
                                    AddScriptMapEventState(2);
                                }
                                if (mpd.type_ == 1)
                                {
                                    apdat_.PlaySe(30);
                                    apdat_.TrialCountUp(3);
                                }
                            }

                            if (ei == 2 || ei == 1)
                            {
                                AddScriptGoal();
                            }
                            else if (ei == 7)
                            {
                                SubForm popup = new SubForm(72);
                                popup.area_ = field_.data_;
                                popup.stage_ = field_.stage_;
                                popup.town_ = field_.GetTown();
                                Push(popup);
                            }
                            else if (ei == 9)
                            {
                                if (field_.quest_ != null)
                                {
                                    apdat_.ExecEvent(325, data.QuestData.QUESTTYPENAMES[field_.quest_.questType_]);
                                }
                                else
                                {
                                    // Without a quest, id 9 asks with dialog 8002 and returns
                                    // right away. This skips the mode-5 script below for this
                                    // frame.
                                    dialog_ = SubForm.MakeDialog(LT("救助しますか？\n※退却します"), LT("はい\tいいえ"));
                                    dialog_.dialogId_ = 8002;
                                    return Push(dialog_);
                                }
                            }
                            else if (ei == 8 && eventChip_.fieldDropItem_.opt_[4] == 1)
                            {
                                game.DataPack ip = eventChip_.fieldDropItem_;
                                AddScriptGetItem(ip, ip.opt_[0], eventChip_);
                                AddScriptMapEventState(2);
                                field_.stage_.acquireDropItem_++;
                                apdat_.PlaySe(30);
                                apdat_.TrialCountUp(3);
                            }
                        }
                        else if (mpd != null || ei == 8)
                        {
                            if (mpd != null)
                            {
                                eventChip_.ExecuteScript(mpd.failureScript_);
                            }
                            // When ei is 8 the || stops before mpd is read, so a null mpd is not
                            // touched on that path.
                            if (ei == 8 || (mpd.failureScript_.Length == 0 && mpd.type_ == 1))
                            {
                                AddScriptNotice(LT("ロック解除に失敗…"), false, 7);
                            }
                        }
                    }
                    // Mode 5 then swaps eventBackupScript_ back into script_, leaving the event's
                    // temporary queue behind.
                    AddScriptEventMode(5);
                }
                else if (eventMode_ == 5)
                {
                    script_ = eventBackupScript_;
                    eventBackupScript_ = null;
                }

            }

            if (unit_ != null)
            {
                // While the unit stays still, its token's up-down angle grows every frame. Any
                // move snaps the angle down to a multiple of 10; for example, 37 becomes 30.
                if (px == unitX_ && py == unitY_ && ph == unitH_)
                {
                    //停滞
                    unit_.token_.upDownAngle_++;
                }
                else
                {
                    unit_.token_.upDownAngle_ = unit_.token_.upDownAngle_ / 10 * 10;
                }
            }

            // Other teams are updated every frame and dropped once they reach state 3. The loop
            // runs backwards so RemoveAt does not skip an entry.
            for (int i = otherTeams_.Count - 1; i >= 0; i--)
            {
                otherTeams_[i].Update();
                if (otherTeams_[i].state_ == 3)
                {
                    otherTeams_.RemoveAt(i);
                }
            }

            for (int i = 0; i < myGroup_.units_.Length; i++)
            {
                game.field.FieldUnit fu = myGroup_.units_[i];
                if (fu == null)
                {
                    continue;
                }
                fu.UpdateFukidashi();
            }

            apdat_.UpdateEffect();
            apdat_.UpdateEffect3D();
            apdat_.UpdateAuraGauge();

            apdat_.field_.BlinkStarlitSky();

            // For each of the three pairs, save int 16 + i and save long 10 + i, the long grows by
            // 50 every frame while the int is zero or less.
            for (int i = 0; i < 3; i++)
            {
                if (apdat_.save_.ints[16 + i] <= 0)
                {
                    apdat_.save_.lngs[10 + i] += 50;
                }
            }

            bool ret = true;

            // Key input is read only on the first sub-frame, the same condition the command box
            // update uses above. Extra calls in one frame then only advance the simulation.
            if(frameCount == 0)
            {
                ret = Key();
            }
            return ret;
        }
    }
}
