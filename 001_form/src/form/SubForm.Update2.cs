/*
 * Runs the per-frame update for a large set of SubForm overlay types, choosing one branch by type_
 * and handing any type not listed here to _update3. Each branch reads keys from canvas_, moves its
 * own frame_ and mode_ counters, and either pushes a child SubForm (confirm dialogs, rank-up,
 * bonus, acquired-plane forms) or pops itself. When a child form closes, the same branch finds it
 * in dialog_ on a later update, reads its result_, and then clears dialog_. The scratch fields
 * (qlist1_, qlist2_, qlist3_, list1_, list2_, ary1_ to ary3_, selects_, select_, select2_, page_)
 * are shared by every type but hold different data in each. They must already have been filled for
 * the type in use when this method first runs.
 */
using data;
using game;
using bririlin.unity.form;
using bririlin.unity.util;
using main;
using java.util;
using java.lang;
using bririlin.common.cfg;
using bririlin.unity;
using panel;
using game.room;

namespace form
{
    /// <summary>
    /// サブ形態（画面のトップに被せるように描画する形態）
    /// </summary>
    public partial class SubForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// Each call is one frame for the current type_. Returns the result of Push, Pop or
        /// _update3 when a branch ends that way, and true otherwise.
        /// </summary>
        private bool _update2()
        {
            // リザルト
            if (type_ == TYPE_ADVENTURE_RESULT)
            {
                // In mode 0, frame_ counts up to the automatic switch into mode 1. In mode 1 it is
                // only bumped by the fast-forward loop.
                frame_++;
                // qlist2_ holds one row per counted value. Row 0 is compared with highscoreTurn_,
                // row 1 holds points spent on RankUp, row 2 is the achievement ratio capped at
                // 10000, and row 3 is passed to AddMoney. In each row, [0] is the shown total, [1]
                // is the amount still to count in, [3] is the per-frame step, [5] is the row timer
                // and [6] is the bonus animation counter. When select_ has moved past the last
                // row, every row has finished.
                if (mode_ == 1 && select_ >= qlist2_.Length)
                {
                    // This flag is raised on every frame spent in the finished state, before OK is
                    // pressed.
                    switch1_ = true;
                    if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        // アチーブ
                        stage_.achieveRatio_ = qlist2_[2][0];
                        // Save slot 40 stores the points left over after the rank-up loop in row 1
                        // has spent whole ranks.
                        apdat_.save_.ints[40] = (SecureInt)qlist2_[1][0];
                        if (apdat_.GetNextRankPoint() == -1)
                        {
                            // If no next rank exists (GetNextRankPoint returns -1), the leftover
                            // is stored as 0 so no partial progress is kept.
                            apdat_.save_.ints[40] = (SecureInt)0;
                        }

                        // 最短記録
                        if (stage_.highscoreTurn_ == -1 || qlist2_[0][0] < stage_.highscoreTurn_)
                        {
                            // A value of -1 means no record yet. Otherwise a smaller turn count
                            // replaces the record, so 12 turns beats a stored 15.
                            stage_.highscoreTurn_ = qlist2_[0][0];
                        }

                        // ゲット
                        apdat_.AddMoney(qlist2_[3][0]);

                        // 開拓度
                        data.TownData town = stage_.GetTown();
                        // GetTown can give null. In that case the result simply closes with no
                        // town growth step.
                        if (town != null)
                        {
                            // The growth screen is shown only for a town with state_ 1 whose
                            // growth is still below 10000.
                            if (town.state_ == 1 && town.growth_ < 10000)
                            {
                                SubForm growthForm = new SubForm(TYPE_TOWN_GROWTH);
                                growthForm.town_ = town;
                                growthForm.area_ = area_;
                                growthForm.stage_ = stage_;
                                // The growth form is pushed before this form pops, so both calls
                                // happen on the same OK press.
                                base.Push((FormBase)growthForm);
                            }
                        }
                        // Returning here means that OK press commits the turn record, the rank
                        // points, the money and the achievement ratio exactly once.
                        return base.Pop();
                    }
                }
                else
                {
                    // The OK pulse is read once per frame. Both the mode 0 check and the mode 1
                    // check below then use the same press.
                    bool pushed = canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK);

                    // In the intro mode, the form moves on after 10 frames or at once on OK.
                    // Because the next test is a plain if, mode 1 logic also runs in the same
                    // frame the switch happens.
                    if (mode_ == 0)
                    {
                        if (frame_ >= 10 || pushed)
                        {
                            mode_ = 1;
                            frame_ = 0;
                        }
                        // While the intro plays, the whole form stack is redrawn each frame.
                        formMan_.DrawAllForms();
                    }

                    if (mode_ == 1)
                    {
                        // A negative select_ keeps the counting on hold until the first OK press.
                        // That press then starts it at row 0.
                        if (select_ < 0 && pushed)
                        {
                            select_ = 0;
                        }

                        // Normally this loop handles the current row once and then breaks at the
                        // bottom. While OK is pressed and this form is on top, it keeps going, so
                        // the counting can run through several rows in one frame.
                        while (0 <= select_ && select_ < qlist2_.Length)
                        {
                            int i = select_;

                            int[] row = qlist2_[i];
                            // row[5] counts how many frames this row has been active. Counting
                            // begins at 20 and the row may advance from 10.
                            row[5]++;
                            // A positive row[6] means a prize bonus is waiting. It counts from 1
                            // to 10, then resets and opens the bonus form.
                            if (row[6] > 0)
                            {
                                row[6]++;
                                if (row[6] == 10)
                                {
                                    row[6] = 0;
                                    // For row 3, arg1_ 0 selects the first-clear prize. For row 2,
                                    // arg1_ 1 selects the achievement prize. The matching acquire
                                    // flag is set first so the bonus cannot trigger a second time.
                                    SubForm bonusForm = new SubForm(TYPE_ADV_SPECIAL_BONUS);
                                    bonusForm.stage_ = stage_;
                                    if (i == 3)
                                    {
                                        stage_.acquireFirstPrize_ = true;
                                        bonusForm.arg1_ = 0;
                                    }
                                    else if (i == 2)
                                    {
                                        stage_.acquireAchievePrize_ = true;
                                        bonusForm.arg1_ = 1;
                                    }
                                    // After the bonus form closes, row[6] is 0 and row[1] is
                                    // already 0. On the next frame the row therefore advances
                                    // through the check further down.
                                    return base.Push((FormBase)bonusForm);
                                }
                            }
                            else
                            {
                                // OK during the first 20 frames jumps the row timer straight to
                                // the start of counting.
                                if (pushed && row[5] < 20)
                                {
                                    row[5] = 20;
                                }

                                if (row[5] >= 20 && row[1] != 0)
                                {
                                    // The step is row[3] capped at what is left. For example, 250
                                    // left with a step of 100 moves 100, then 100, then 50.
                                    // Pressing OK moves the whole remainder in one step.
                                    int step = AppData.ClampMax(row[3], row[1]);
                                    if (pushed)
                                    {
                                        step = row[1];
                                    }
                                    row[1] -= step;
                                    row[0] += step;

                                    // In the rank row, the shown total is spent on rank-ups. With
                                    // 1500 points and a next-rank cost of 1000, RankUp runs once
                                    // and 500 stays. If the rank after that needs 800, the loop
                                    // stops there.
                                    if (i == 1)
                                    {
                                        if (apdat_.GetNextRankPoint() == -1)
                                        {
                                            row[0] = 0;
                                        }
                                        // save_.ints[24] is read before and after the loop, and a
                                        // change between the two starts the rank-up screen.
                                        int oldRank = (int)apdat_.save_.ints[24];
                                        for (; ; )
                                        {
                                            int next = apdat_.GetNextRankPoint();
                                            if (next == -1 || row[0] < next)
                                            {
                                                break;
                                            }
                                            row[0] -= next;
                                            apdat_.RankUp();
                                        }
                                        // The rank-up form is pushed and this frame ends. Counting
                                        // goes on in later frames once that form is gone, because
                                        // the leftover points are already in row[0].
                                        if (oldRank != (int)apdat_.save_.ints[24])
                                        {
                                            SubForm rankForm = new SubForm(TYPE_RANKUP);
                                            rankForm.value1_ = oldRank;
                                            rankForm.value2_ = (int)apdat_.save_.ints[24];
                                            return base.Push((FormBase)rankForm);
                                        }
                                    }
                                    // The achievement row stops at 10000 and drops any remainder.
                                    // If a prize item exists and was not taken yet, the bonus
                                    // counter starts.
                                    if (i == 2 && row[0] >= 10000)
                                    {
                                        row[0] = 10000;
                                        row[1] = 0;
                                        if (!stage_.acquireAchievePrize_ && stage_.achievePrizeItem_ != -1)
                                        {
                                            row[6] = 1;
                                        }
                                    }
                                    // The first-clear prize bonus starts only once the money row
                                    // has fully counted in and only if that prize was not already
                                    // taken.
                                    if (i == 3 && row[1] == 0 && !stage_.acquireFirstPrize_ && stage_.firstPrizeItem_ != -1)
                                    {
                                        row[6] = 1;
                                    }
                                }

                                // A row is left once it has run at least 10 frames, has nothing
                                // left to count and has no pending bonus.
                                if (row[5] >= 10 && row[1] == 0 && row[6] == 0)
                                {
                                    select_++;
                                }
                            }

                            // Fast-forward continues only while OK is pressed, rows remain and no
                            // other form sits on top of this one.
                            if (pushed && select_ < qlist2_.Length && apdat_.IsTopForm(this))
                            {
                                frame_++;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }

            }
            // 廃棄アイテム
            else if (type_ == TYPE_SALVAGE)
            {
                // Debug-only shortcut: holding the key whose code is
                // 64 skips the 17-frame intro and then advances every frame.
                if (Config.DEBUG_CMD && canvas_.CheckKeyState(64))
                {
                    frame_ = 17;
                }

                // Before frame 17 this branch only waits. From then on, seb[42] is stepped every
                // frame and each OK press moves select_ to the next entry of ary1_.
                if (frame_ >= 17)
                {
                    apdat_.resCom_.seb[42].Frame();
                    if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
                    {
                        select_++;
                        // After the last salvaged plane, one tutorial event is played, and only if
                        // neither event 462 nor event 593 has run before. Which one plays depends
                        // on whether event 187 has already happened.
                        if (select_ >= ary1_.Size())
                        {
                            if (!apdat_.CheckAlreadyEvent(462) && !apdat_.CheckAlreadyEvent(593))
                            {
                                if (apdat_.CheckAlreadyEvent(187))
                                {
                                    // Event 462 gets only the name of the first plane in ary1_.
                                    apdat_.ExecEvent(462, ((Airplane)ary1_.FirstElement()).GetName());
                                }
                                else
                                {
                                    Airplane airplane = (Airplane)ary1_.FirstElement();
                                    apdat_.ExecEvent(593, airplane.GetName(), new int[]
                    {
                        airplane.GetRepairCost()
                    });
                                    // Event 593 carries the repair cost. The 187
                                    // event is then marked as ended, so this branch is taken only
                                    // once.
                                    apdat_.EndEvent(187);
                                }
                            }
                            // The form closes once select_ reaches the end of ary1_, whether or
                            // not a tutorial event ran.
                            return base.Pop();
                        }
                    }
                }
            }
            // 教習所　ガチャ選択
            else if (type_ == TYPE_LOTTERY_SELECT)
            {
                // A child form that returns to this selection screen gives no result here, so
                // dialog_ is only cleared.
                if (dialog_ != null)
                {
                    dialog_ = null;
                }

                // valueL1_ of 0 means the clock has not started yet, and this first frame stores
                // the current time. After that, elapsed wall-clock time is turned into 50 ms
                // ticks.
                if (valueL1_ == 0L)
                {
                    valueL1_ = JSystem.CurrentTimeMillis();
                }
                else
                {
                    long now = JSystem.CurrentTimeMillis();

                    // Example: 130 ms since valueL1_ gives 2 ticks. valueL1_ then moves forward
                    // 100 ms, which keeps the 30 ms remainder for later.
                    long num = (now - valueL1_) / 50L;
                    if (num > 0L)
                    {
                        valueL1_ += num * 50L;
                        // One tick fewer is added here because frame_++ below always adds one. A
                        // frame with under 50 ms elapsed still counts as one tick.
                        frame_ += (int)(num - 1L);
                    }
                }

                frame_++;
                // After 6 ticks the screen counts as opened.
                if (frame_ >= 6)
                {
                    mode_ = 1;
                }

                // セレクトキー
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    // qlist1_ is a grid of lotData_ indices. selects_[0] is the column and
                    // selects_[1] is the row. Every row is taken to have the width of row 0.
                    // Adding the length before subtracting 1 keeps the modulo non-negative, so
                    // column 0 wraps to the last column.
                    selects_[0] = (selects_[0] + qlist1_[0].Length - 1) % qlist1_[0].Length;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    selects_[0] = (selects_[0] + 1 + qlist1_[0].Length) % qlist1_[0].Length;
                }
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    // UP and DOWN wrap through the grid rows in the same way as LEFT and RIGHT
                    // wrap through the columns.
                    selects_[1] = (selects_[1] + qlist1_.Length - 1) % qlist1_.Length;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    selects_[1] = (selects_[1] + 1 + qlist1_.Length) % qlist1_.Length;
                }

                // 決定
                if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    // The selected cell holds an index into apdat_.lotData_.
                    data.LotData lot = apdat_.lotData_[qlist1_[selects_[1]][selects_[0]]];

                    // A lottery of type 1 gives planes, so it is refused when the player has no
                    // hangar slots at all.
                    if (lot.type_ == 1 && apdat_.GetAirplaneMax() <= 0)
                    {
                        return Push(LT("格納庫が１つもありません"));
                    }
                    else
                    {
                        SubForm lotteryForm = new SubForm(TYPE_LOTTERY);
                        lotteryForm.lot_ = lot;
                        // The lottery form gets this form as its dialog_. When its loading
                        // finishes it pops this selection form from the form manager.
                        lotteryForm.dialog_ = this;
                        base.Push(lotteryForm);
                        // mode_ 2 is set after pushing, and this branch does not read it again.
                        mode_ = 2;
                        return true;
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    // Event 193 runs on the way out only when arg1_ is 0. The lottery resources
                    // are disposed in either case.
                    if (arg1_ == 0)
                    {
                        apdat_.ExecEvent(193);
                    }
                    apdat_.resLottery_.Dispose();
                    return base.Pop();
                }
            }
            // 教習所
            else if (type_ == TYPE_LOTTERY)
            {
                LotData lot = lot_;
                // Mode 0 is loading. At frame 14 the worker thread th_ is asked to stop through
                // thInterrupt_. The form then waits until th_ is null and at least 15 frames have
                // passed.
                if (mode_ == 0)
                {
                    frame_++;
                    formMan_.DrawAllForms();
                    if (frame_ == 14 && th_ != null)
                    {
                        thInterrupt_ = true;
                    }
                    if (frame_ >= 15 && th_ == null)
                    {
                        if (dialog_ != null)
                        {
                            // Pops the selection form that was passed in as dialog_, so it is gone
                            // before this form starts drawing its own screen.
                            formMan_.Pop(dialog_);
                        }
                        dialog_ = null;

                        // 更新
                        MakeLotterySampleComplete();

                        // Six sample slots start as -1 (empty) and UpdateLotterySampleIndices
                        // fills them.
                        lotSampleIndices_ = new int[6];
                        Util.ArrayInit(lotSampleIndices_, -1);
                        UpdateLotterySampleIndices();

                        // The sample clock starts 250 ms in the future. lotSampleFrame_ therefore
                        // begins at -5, which is 250 divided by 50.
                        lotSampleBegin_ = JSystem.CurrentTimeMillis() + 250L;
                        lotSampleFrame_ = -5;
                        frame_ = 0;
                        mode_ = 1;

                        // A free lottery skips the quantity screen: the quantity is set to 1 and
                        // the draw is decided at once.
                        if (lot.free_)
                        {
                            qlist3_[selects_[1]][1] = 1;
                            lotteryDecide();
                        }
                    }
                    return true;
                }
                // 終了
                if (mode_ == 99)
                {
                    // Mode 99 is the closing fade. The form pops after 15 frames and does nothing
                    // else before that.
                    frame_++;
                    if (frame_ >= 15)
                    {
                        return base.Pop();
                    }
                    return true;
                }

                // BGM 20 is requested on every frame of modes 1 to 6.
                this.apdat_.PlayBgm(20);

                bool finished = false;

                if (mode_ == 1)
                {
                    // 滑らか選択
                    // 選択
                    bool decided = false;
                    // A returned dialog with result_ 0 counts as a confirmed purchase. This covers
                    // the continue choice of the full-hangar question pushed further down.
                    if (dialog_ != null)
                    {
                        if (dialog_.result_ == 0)
                        {
                            decided = true;
                        }
                        dialog_ = null;
                    }

                    // The sample strip advances one frame every 50 ms. Once it goes past
                    // 150, it shifts three slots left, empties the last three slots
                    // and refills them.
                    lotSampleFrame_ = (int)((JSystem.CurrentTimeMillis() - lotSampleBegin_) / 50L);
                    if (lotSampleFrame_ > 150)
                    {
                        lotSampleBegin_ = JSystem.CurrentTimeMillis() + 250L;
                        lotSampleFrame_ = -5;
                        // The three oldest samples are dropped by moving slots 3 to 5 into 0 to 2.
                        // Slots 3 to 5 are set to -1 so they get refilled.
                        for (int i = 0; i < lotSampleIndices_.Length - 3; i++)
                        {
                            lotSampleIndices_[i] = lotSampleIndices_[i + 3];
                        }
                        for (int i = lotSampleIndices_.Length - 3; i < lotSampleIndices_.Length; i++)
                        {
                            lotSampleIndices_[i] = -1;
                        }
                        UpdateLotterySampleIndices();
                    }


                    if (!decided)
                    {
                        // For currency 2 (tickets) the quantity limit is also capped at the ticket
                        // stock, but never below 1. For example, a limit of 10 with 3 tickets
                        // gives 3, and with 0 tickets it gives 1.
                        int maxCount = lot.GetMaxCount();
                        // 残り少なかったら
                        if (qlist3_[selects_[1]][0] == 2)
                        {
                            maxCount = AppData.ClampMax(maxCount, AppData.ClampMin((int)lot.GetTicket().GetStock(), 1));
                        }

                        // 数量セレクト
                        if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                        {
                            // qlist3_[selects_[1]] holds [currency index, quantity]. The quantity
                            // stays between 1 and maxCount.
                            qlist3_[selects_[1]][1] = AppData.ClampMax(qlist3_[selects_[1]][1] + 1, maxCount);
                        }

                        else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                        {
                            qlist3_[selects_[1]][1] = AppData.ClampMin(qlist3_[selects_[1]][1] - 1, 1);
                        }

                        // 決定
                        if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) && selects_[0] == 1)
                        {
                            // Currency 0 is checked against save_.ints[15], currency 1 against
                            // GetMedal, and currency 2 against the ticket stock. Each cost is the
                            // unit cost times the quantity. Nothing is charged here. When the
                            // player is short, a message is pushed and the frame ends.
                            int currencyIndex = qlist3_[selects_[1]][0];
                            // コイン
                            if (currencyIndex == 0)
                            {
                                // Example: a point cost of 300 with quantity 4 needs 1200 in
                                // save_.ints[15].
                                int cost = lot.GetPointCost() * qlist3_[selects_[1]][1];
                                // 足りない
                                if ((int)this.apdat_.save_.ints[15] < cost)
                                {
                                    return base.Push(LT("<0>が足りません", "ﾏｲﾙﾎﾟｲﾝﾄ"));
                                }
                            }
                            // メダル
                            else if (currencyIndex == 1)
                            {
                                int cost = lot.GetMedalCost() * qlist3_[selects_[1]][1];
                                // 足りない
                                if (apdat_.GetMedal() < cost)
                                {
                                    return base.Push(MakeMedalDialogInfo(LT("<0>が足りません", "青空ﾒﾀﾞﾙ"), cost, -1));
                                }
                            }
                            // リミテッド
                            else if (currencyIndex == 2)
                            {
                                // A ticket draw costs one ticket per unit of quantity.
                                int cost = qlist3_[selects_[1]][1];
                                // 足りない
                                if (lot_.GetTicket().GetStock() < cost)
                                {
                                    return base.Push(LT("<0>が\n不足しています", lot_.GetTicket().GetName()));
                                }
                            }

                            // 機体枠が足りるかチェック
                            if (lot.type_ == 1)
                            {
                                // The hangar check adds the planes already held to the quantity
                                // about to be drawn. Once event 582 has run, the trunk planes and
                                // the trunk capacity are included too. For example, 8 planes plus
                                // 3 draws against a limit of 10 shows the warning.
                                int planeCount = this.apdat_.airplanes_.Size() + qlist3_[selects_[1]][1];
                                int planeMax = this.apdat_.GetAirplaneMax();
                                if (this.apdat_.CheckAlreadyEvent(582))
                                {
                                    planeCount += ((Vector)this.apdat_.trunkAirplanes_).Size();
                                    planeMax += this.apdat_.GetTrunkMax();
                                }
                                if (planeCount > planeMax)
                                {
                                    // The continue/back question returns. Its answer comes back
                                    // through dialog_ at the top of mode 1, and result_ 0 then
                                    // confirms.
                                    return base.Push(LT("格納庫に空きがありません\n機体の売却が必要です"), LT("続行\t戻る"));
                                }
                            }
                            decided = true;
                        }

                        // 戻る
                        else if (this.apdat_.IsPushSoftLabel(3))
                        {
                            // Going back starts the mode 99 close, resets the game offscreen and
                            // runs event 193.
                            mode_ = 99;
                            frame_ = 0;
                            apdat_.frmGame_.ResetOffscreen();
                            apdat_.ExecEvent(193);
                        }
                    }

                    // 確定
                    if (decided)
                    {
                        // lotteryDecide runs either on a direct OK or on a confirmed dialog.
                        this.lotteryDecide();
                    }
                }

                // 本当に購入しますか
                else if (mode_ == 2)
                {
                    // Mode 2 lasts 8 frames before moving to the draw-wait mode 3. Going back
                    // during it returns to quantity selection.
                    this.frame_++;
                    if (this.frame_ >= 8)
                    {
                        this.mode_ = 3;
                        this.frame_ = 0;
                    }

                    // 戻る
                    else if (this.apdat_.IsPushSoftLabel(3))
                    {
                        mode_ = 1;
                        frame_ = 0;
                        // Free lotteries have no quantity screen to return to, so going back
                        // closes the form instead.
                        if (lot.free_)
                        {
                            mode_ = 99;
                            frame_ = 0;
                            apdat_.frmGame_.ResetOffscreen();
                            apdat_.ExecEvent(193);
                        }
                    }
                }

                // 抽選待ち
                else if (mode_ == 3)
                {
                    this.frame_++;
                    // 決定
                    if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        // OK plays SE 46 and hands over to lotteryRun.
                        this.apdat_.PlaySe(46);
                        this.lotteryRun();
                    }

                    // 戻る
                    else if (this.apdat_.IsPushSoftLabel(3))
                    {
                        mode_ = 1;
                        frame_ = 0;
                        if (lot.free_)
                        {
                            mode_ = 99;
                            frame_ = 0;
                            apdat_.frmGame_.ResetOffscreen();
                            apdat_.ExecEvent(193);
                        }
                    }
                    else
                    {
                        // On every waiting frame, list2_ is filled with random indices below
                        // qlist1_.Length. A candidate that Search already finds in list2_ is
                        // retried by stepping i back.
                        for (int i = 0; i < this.list2_.Length; i++)
                        {
                            int index = main.Util.Random(this.qlist1_.Length);
                            if (main.Util.Search(this.list2_, index, 0, -1) != -1)
                            {
                                i--;
                            }
                            else
                            {
                                this.list2_[i] = index;
                            }
                        }
                    }
                }

                // 抽選中
                else if (mode_ == 4)
                {
                    // Holding OK runs the draw animation five steps per frame instead of one.
                    int steps = 1;
                    if (canvas_.CheckKeyState(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        steps = 5;
                    }

                    for (int j = 0; j < steps; j++)
                    {

                        this.frame_++;
                        this.list1_[3]++;
                        // ary3_ is a queue of result batches. When the current batch in ary1_ is
                        // empty, the next batch is taken from the front of the queue.
                        if (this.ary1_.Size() == 0 && ((Vector)this.ary3_).Size() > 0)
                        {
                            this.ary1_ = (java.util.Vector)((Vector)ary3_).FirstElement();
                            ((Vector)ary3_).RemoveElementAt(0);
                        }
                        // allDone stays true only if every entry reaches state 3. An empty batch
                        // counts as done at once.
                        bool allDone = true;

                        for (int k = 0; k < this.ary1_.Size(); k++)
                        {

                            // Each entry is {DataPack, int[] state}. state[0] is the phase: 0
                            // waiting, 1 bouncing, 2 opening, 3 done, 4 rarity pause and 5 fade.
                            // state[7] is the timer inside the phase.
                            object[] entry = (object[])this.ary1_.ElementAt(k);
                            DataPack pack = (DataPack)entry[0];
                            int[] state = (int[])entry[1];

                            state[7]++;
                            // 待機
                            if (state[0] == 0)
                            {
                                // After 2 steps of waiting, the entry is placed and starts to
                                // fall.
                                if (state[7] >= 2)
                                {
                                    int spacing = 45;
                                    state[0] = 1;
                                    state[7] = 0;
                                    // Entries are spread 45 apart and centred. Three entries get x
                                    // = -45, 0 and 45. Four entries get -67, -22, 23 and 68,
                                    // because of integer division.
                                    state[1] = -(ary1_.Size() - 1) * spacing / 2 + k * spacing;
                                    state[2] = 0;
                                    // The start height is 200, raised by however much the game
                                    // height exceeds 240. Plane lotteries start at 300 instead.
                                    state[3] = 200 + (int)(view_.GetGameHeight() - 240);
                                    state[6] = 0;

                                    // state[8] is 14 for items, 1 for parts and 2 for any other
                                    // pack type.
                                    if (pack.type_ == 10)
                                    {
                                        state[8] = 14;
                                    }
                                    else
                                    {
                                        if (pack.type_ == 0)
                                        {
                                            state[8] = 1;
                                        }
                                        else
                                        {
                                            state[8] = 2;
                                        }
                                    }

                                    //のこり
                                    state[9] = 0;

                                    if (lot.type_ == 1)
                                    {
                                        state[3] = 300 + (int)(view_.GetGameHeight() - 240);
                                        // For planes, state[9] starts at twice the plane's
                                        // container_ value. When optL_[0] is 1 or more, it is
                                        // raised by 1 for type 2 packs and by 2 for others.
                                        // optL_[0] of 2 also sets state[10].
                                        state[9] = pack.GetPlaneData(true).container_ * 2;
                                    }

                                    if (pack.optL_[0] >= 1L)
                                    {

                                        if (pack.type_ == 2)
                                        {
                                            state[9]++;
                                        }

                                        else
                                        {
                                            state[9] += 2;
                                        }

                                        if (pack.optL_[0] == 2L)
                                        {
                                            state[10] = 1;

                                        }

                                    }
                                }
                            }
                            // 跳ね
                            else
                            {
                                if (state[0] == 1)
                                {
                                    // state[6] is the vertical speed and loses 1 per step.
                                    // state[3] is the height and moves by the speed.
                                    state[6] -= 1;
                                    state[3] += state[6];

                                    // When the height reaches 0 or below, the speed is reversed
                                    // and cut to a sixth, which makes the entry bounce. A speed of
                                    // -18 becomes 3. The height is then recomputed from the
                                    // overshoot ratio and the new speed.
                                    if (state[3] <= 0)
                                    {
                                        float ratio = state[3] / state[6];
                                        state[6] = -state[6] / 6;
                                        state[3] = (int)(state[6] * ratio);
                                        // Once the bounce speed is 1 or less, the entry stops.
                                        // Planes go to the rarity pause, or to the fade if the
                                        // plane was not yet acquired. Other entries go straight to
                                        // opening.
                                        if (JMath.Abs(state[6]) <= 1)
                                        {
                                            state[6] = 0;
                                            // 機体レアリティ演出へ
                                            if (lot.type_ == 1)
                                            {
                                                state[0] = 4;
                                                state[7] = 0;

                                                // 未獲得ならフェードへ
                                                if (!pack.GetPlaneData(true).isAcquire_)
                                                {
                                                    state[0] = 5;
                                                }
                                            }
                                            else
                                            {
                                                // 今は即終了
                                                state[0] = 2;
                                                // A negative start timer staggers the openings.
                                                // Entry k waits k × 35 extra steps before its
                                                // 50-step open, so entry 2 opens 70 steps after
                                                // entry 0.
                                                state[7] = -k * 35;
                                            }
                                        }
                                        else
                                        {
                                            if (lot.type_ == 1)
                                            {
                                                // On each bounce, particles are spawned across the
                                                // sprite's width, one every 26 units. Each
                                                // particle's horizontal speed grows with its
                                                // distance from the centre, up to ±300, and points
                                                // away from it.
                                                int[] sprite = this.apdat_.resLottery_.seb[2].GetSprite(state[9], 1);
                                                int half = sprite[4] / 2;
                                                for (int m = -half; m <= half; m += 26)
                                                {
                                                    // Example: with half equal to 13, m takes the values
                                                    // -13 and 13. This gives speeds -300 and 300, so two
                                                    // particles fly apart in opposite directions.
                                                    int speed = JMath.Abs(m) * 300 / JMath.Abs(half);
                                                    if (m < 0)
                                                    {
                                                        speed *= -1;
                                                    }
                                                    ((Vector)this.ary2_).AddElement(new int[]
                								{
                								0,
                								0,
                								state[1] + m,
                								state[2],
                								0,
                								speed,
                								0,
                								0
                							});
                                                }
                                                // Plane bounces play SE 18 and other bounces play SE
                                                // 45.
                                                this.apdat_.PlaySe(18);
                                            }
                                            else
                                            {
                                                int half = 13;
                                                for (int n = -half; n <= half; n += 26)
                                                {
                                                    int speed = JMath.Abs(n) * 300 / JMath.Abs(half);
                                                    if (n < 0)
                                                    {
                                                        speed *= -1;
                                                    }
                                                    ((Vector)this.ary2_).AddElement(new int[]
                								{
                								0,
                								0,
                								state[1] + n,
                								state[2],
                								0,
                								speed,
                								0,
                								0
                							});
                                                }
                                                this.apdat_.PlaySe(45);
                                            }
                                        }
                                    }
                                }
                                // 破片オープン
                                else
                                {
                                    if (state[0] == 2)
                                    {
                                        int duration = 50;
                                        // SE 6 sounds 20 steps into the opening, and the entry is
                                        // done at 50.
                                        if (state[7] == 20)
                                        {
                                            this.apdat_.PlaySe(6);
                                        }
                                        if (state[7] >= duration)
                                        {
                                            state[0] = 3;
                                            state[7] = 0;
                                        }
                                    }
                                    else
                                    {
                                        if (state[0] == 4)
                                        {
                                            // The rarity pause lasts 55 steps and the fade lasts
                                            // 100, and both then end in the done state.
                                            int restFrames = 55;
                                            // 機体レアリティ演出を一定時間休ませる
                                            if (state[7] >= restFrames)
                                            {
                                                state[0] = 3;
                                                state[7] = 0;
                                            }
                                        }
                                        else
                                        {
                                            if (state[0] == 5)
                                            {
                                                int fadeFrames = 100;
                                                // 機体フェード演出を一定時間休ませる
                                                if (state[7] >= fadeFrames)
                                                {
                                                    state[0] = 3;
                                                    state[7] = 0;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            if (state[0] != 3)
                            {
                                allDone = false;
                            }

                        }
                        
                        //　ガチャボックス光
                        for (int k = 0; k < this.qlist1_.Length; k++)
                        {
                            // Any box glow counter that has started keeps counting up every step.
                            if (this.qlist1_[k][1] > 0)
                            {
                                this.qlist1_[k][1]++;
                            }
                        }

                        // 抽選完了
                        if (allDone)
                        {

                            // 商品ガチャは即
                            if (lot.type_ == 1)
                            {
                                // Plane lotteries grant the results at once. Other lotteries move
                                // to mode 5 and wait for the player.
                                finished = true;
                            }
                            else
                            {
                                this.mode_ = 5;
                                this.frame_ = 0;
                            }
                            // Leaves the step loop, so the remaining fast-forward steps of this
                            // frame are not used.
                            break;
                        }
                    }
                }

                // 抽選完了
                else if (mode_ == 5)
                {
                    frame_++;

                    // SE
                    if (frame_ == 1)
                    {
                        // The jingle starts on the first frame of mode 5. Moving on needs both
                        // switch1_ and an OK press.
                        apdat_.PlayJingle(21, 20);
                    }

                    // 先に進む
                    if (switch1_ && canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        finished = true;
                    }
                }

                // 終了
                else if (mode_ == 6)
                {
                    frame_++;

                    // After granting, the screen waits 15 frames, or 10 for plane lotteries,
                    // before returning to quantity selection.
                    int waitFrames = 15;
                    if (lot.type_ == 1)
                    {
                        waitFrames = 10;
                    }

                    // 画面復元
                    if (frame_ >= waitFrames)
                    {
                        // Ticket stock may have dropped, so the quantity is capped again at the
                        // stock, but never below 1.
                        if (qlist3_[selects_[1]][0] == 2)
                        {
                            qlist3_[selects_[1]][1] = AppData.ClampMax(qlist3_[selects_[1]][1], AppData.ClampMin((int)lot_.GetTicket().GetStock(), 1));
                        }
                        mode_ = 1;
                        frame_ = 0;
                        ary1_.RemoveAllElements();

                        // 滑らか仕掛け
                        lotSampleBegin_ = JSystem.CurrentTimeMillis() + 250L;
                        // The sample clock is restarted 250 ms ahead, the same way it was first
                        // started.
                        lotSampleFrame_ = -5;

                    }
                }

                // The particle update runs on every frame of modes 1 to 6, including frames with
                // no draw going on.
                if (ary2_ != null)
                {
                    // The list is walked backwards so RemoveElementAt does not skip the next
                    // particle.
                    for (int l = ary2_.Size() - 1; l >= 0; l--)
                    {
                        int[] particle = (int[])ary2_.ElementAt(l);
                        if (particle[0] == 0)
                        {
                            // Positions move by speed / 100 and speeds lose 1% per step. A speed
                            // of 300 moves 3 units and drops to 297.
                            particle[2] += particle[5] / 100;
                            particle[3] += particle[6] / 100;
                            particle[4] += particle[7] / 100;
                            particle[5] = particle[5] * 99 / 100;
                            particle[6] = particle[6] * 99 / 100;
                            particle[7] = particle[7];
                            // Particles of kinds 0, 1 and 2 are removed after 10 steps.
                            if ((particle[1] += 1) >= 10)
                            {
                                ary2_.RemoveElementAt(l);
                            }
                        }
                        else if (particle[0] == 1)
                        {
                            if ((particle[1] += 1) >= 10)
                            {
                                ary2_.RemoveElementAt(l);
                            }
                        }
                        else
                        {
                            if (particle[0] == 2 && (particle[1] += 1) >= 10)
                            {
                                ary2_.RemoveElementAt(l);
                            }
                        }
                    }
                }

                // 抽選完了
                if (finished)
                {
                    // Every result in the current batch is granted here: items get stock, parts go
                    // to the parts stock, and planes are marked acquired and added. Each granted
                    // gift is then taken out of lotteryGiftBuffer_.
                    for (int index = 0; index < this.ary1_.Size(); index++)
                    {
                        object[] entry = (object[])this.ary1_.ElementAt(index);
                        DataPack gift = (DataPack)entry[0];
                        // アイテム
                        if (gift.type_ == 10)
                        {
                            gift.GetItem().AddStock(1L);
                            gift.GetItem().GetData().new_ = false;

                            // 部品
                        }
                        else
                        {
                            if (gift.type_ == 0)
                            {
                                apdat_.AddStockParts(gift.GetParts(), true);
                                gift.GetParts().GetData().new_ = false;
                            }
                            else
                            {
                                if (gift.type_ == 2)
                                {
                                    Airplane plane = gift.GetPlane();
                                    plane.GetData().SetAcquire();

                                    // 格納庫に空きがあったら
                                    if (this.apdat_.airplanes_.Size() < this.apdat_.GetAirplaneMax())
                                    {
                                        // A plane is registered only while the hangar has room.
                                        // AddAirplane is called in either case.
                                        plane.Regist();
                                    }
                                    this.apdat_.AddAirplane(plane);

                                    // 獲得フォーム
                                    SubForm getForm = new SubForm(TYPE_GET_AIRPLANE);
                                    getForm.airplane_ = plane;
                                    getForm.arg1_ = 1;
                                    // One acquired-plane form is pushed for each plane won, and
                                    // its arg1_ is 1.
                                    base.Push(getForm);
                                }
                            }
                        }
                        this.apdat_.lotteryGiftBuffer_.Remove(gift);
                    }

                    // With no batches left in the queue, the game auto-saves and moves to mode 6.
                    // Otherwise the current batch is cleared and mode 4 animates the next one.
                    if (ary3_.Size() == 0)
                    {
                        this.apdat_.AutoSave();
                        this.mode_ = 6;
                        this.frame_ = 0;
                        if (lot.type_ == 1)
                        {
                            this.ary1_.RemoveAllElements();
                        }

                    }

                    else
                    {
                        ary1_.RemoveAllElements();
                        this.mode_ = 4;
                        this.frame_ = 0;
                    }
                }
            }
            // 町
            else if (type_ == TYPE_TOWN)
            {
                // The shop form returns no result. Any other returned dialog is the refuel
                // question, and result_ 0 pays for the refuel.
                if (dialog_ != null)
                {
                    if (dialog_.type_ == TYPE_TOWN_SHOP)
                    {
                    }
                    else if (dialog_.result_ == 0)
                    {
                        // The cost is charged once. Then each unit of the player's group that is
                        // on the field is filled up.
                        int cost = GetRefuelCost();
                        apdat_.SubMoney(cost);
                        for (int i = 0; i < this.apdat_.field_.myGroup_.units_.Length; i++)
                        {
                            game.field.FieldUnit unit = this.apdat_.field_.myGroup_.units_[i];
                            if (unit != null)
                            {
                                if (unit.IsExistField())
                                {
                                    Fighter fighter = unit.fighter_;
                                    // Status 1 is filled up to element [1] of its limit. A unit at
                                    // 30 of 100 gets 70 more, and its status box shows the effect.
                                    int fuel = fighter.GetStatus(1);
                                    int fuelMax = fighter.GetStatusLimit(1)[1];
                                    int shortage = fuelMax - fuel;
                                    if (shortage > 0)
                                    {
                                        fighter.AddStatus(1, shortage);
                                        StatusBox statusBox = unit.GetStatusBox();
                                        statusBox.Effect(1, null);
                                    }
                                }
                            }
                        }
                    }
                    dialog_ = null;
                }

                frame_++;
                // list1_ holds the town menu's command ids and select_ wraps through them.
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    select_ = (select_ + list1_.Length - 1) % list1_.Length;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    select_ = (select_ + 1 + list1_.Length) % list1_.Length;
                }
                bool leave = false;
                if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    // Command 0 opens the shop, 1 refuels and 4 leaves. Any other id does nothing
                    // in this branch.
                    int command = list1_[select_];
                    if (command == 0)
                    {
                        dialog_ = new SubForm(TYPE_TOWN_SHOP);
                        dialog_.area_ = area_;
                        dialog_.stage_ = stage_;
                        dialog_.town_ = town_;
                        return base.Push(dialog_);
                    }
                    if (command == 1)
                    {
                        // Refueling stops early when nothing needs fuel or the money is short.
                        // Otherwise a yes/no question with the cost is pushed, and its answer
                        // comes back through dialog_.
                        if (GetRefuelSize() == 0)
                        {
                            return Push(LT("補給の必要はありません"));
                        }
                        int qcost = GetRefuelCost();
                        if (!apdat_.CheckMoney(qcost))
                        {
                            return Push(LT("お金が足りません"));
                        }
                        return Push(
                            LT("燃料を満タンにします\n費用:<0>", YEN(qcost)),
                            LT(BUTTONSTR_HAI_IIE));
                    }
                    else if (command == 4)
                    {
                        leave = true;
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    leave = true;
                }
                if (leave)
                {
                    // save_.ints[6] gets the town's chara_ before event 292 runs, and the form
                    // then closes.
                    apdat_.save_.ints[6] = (SecureInt)town_.chara_;
                    apdat_.ExecEvent(292);
                    return base.Pop();
                }
            }
            // 解析
            else if (type_ == TYPE_ANALYZE)
            {
                if (dialog_ != null)
                {
                    // The item picker's result (-1 if nothing was chosen) is put into the selected
                    // slot. A confirmed analysis ends this form with the confirm form's result.
                    if (dialog_.type_ == TYPE_ANALYZE_ITEM)
                    {
                        if (dialog_.result_ != -1)
                        {
                            list1_[select_] = dialog_.result_;
                        }
                    }
                    else if (dialog_.type_ == TYPE_ANALYZE_CONFIRM && dialog_.result_ != -1)
                    {
                        return Pop(dialog_.result_);
                    }
                    dialog_ = null;
                }

                // セレクト
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    // LEFT and RIGHT move between item slots in list1_. A slot holding -1 is
                    // empty.
                    select_ = (select_ + list1_.Length - 1) % list1_.Length;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    select_ = (select_ + 1 + list1_.Length) % list1_.Length;
                }
                // UP and DOWN switch select2_ between 0 (choose an item for the slot) and 1 (start
                // the analysis).
                int columns = 2;
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    select2_ = (select2_ + columns - 1) % columns;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    select2_ = (select2_ + 1 + columns) % columns;
                }
                if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (select2_ == 0)
                    {
                        // The picker gets the slot array and the index of the slot being filled.
                        dialog_ = new SubForm(TYPE_ANALYZE_ITEM);
                        dialog_.list2_ = list1_;
                        dialog_.value1_ = select_;
                        return base.Push(dialog_);
                    }
                    // The cost is the sum of GetAnalyzeCost over the filled slots. Each item is
                    // given the whole slot array, so its cost may depend on what else is loaded.
                    // With every slot empty, OK does nothing.
                    int value = 0;
                    int count = 0;
                    for (int i = 0; i < list1_.Length; i++)
                    {
                        if (list1_[i] != -1)
                        {
                            value += apdat_.items_[list1_[i]].GetAnalyzeCost(list1_);
                            count++;
                        }
                    }
                    if (count > 0)
                    {
                        if (!apdat_.CheckMoney(value))
                        {
                            return Push(LT("お金が足りません"));
                        }
                        dialog_ = new SubForm(TYPE_ANALYZE_CONFIRM);
                        dialog_.value1_ = value;
                        dialog_.list1_ = list1_;
                        dialog_.floor_ = floor_;
                        return base.Push(dialog_);
                    }
                }
                else
                {
                    // Soft label 3 closes the form and soft label 15 empties the selected slot.
                    if (apdat_.IsPushSoftLabel(3)) return base.Pop();
                    if (apdat_.IsPushSoftLabel(15)) list1_[select_] = -1;
                }
            }
            // 解析　アイテム
            else if (type_ == TYPE_ANALYZE_ITEM)
            {
                // qlist1_ holds pages of item ids. LEFT and RIGHT change page, and UP and DOWN
                // move within the page.
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    page_ = (page_ + qlist1_.Length - 1) % qlist1_.Length;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    page_ = (page_ + 1 + qlist1_.Length) % qlist1_.Length;
                }
                int[] row = qlist1_[page_];
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    select_ = (select_ + row.Length - 1) % row.Length;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    select_ = (select_ + 1 + row.Length) % row.Length;
                }
                if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    // The chosen cell is returned as the result. That can be -1 for an empty cell,
                    // which the analysis screen ignores.
                    return Pop(row[select_]);
                }
                if (apdat_.IsPushSoftLabel(3)) return base.Pop();
                // Soft label 19 toggles mode_ between 0 and 1.
                if (apdat_.IsPushSoftLabel(19))
                {
                    mode_ = (mode_ + 1) % 2;
                }
            }
            // 解析終了
            else if (type_ == TYPE_ANALYZE_FINISH)
            {
                frame_++;
                LaboTask laboTask = floor_.laboTask_;
                // Each qlist1_ row tracks one slot's reveal. state[0] is the phase, state[1] the
                // phase timer, state[7] a counter that sets the done flag state[8] once it passes
                // 10, and state[2], state[3] and state[6] are display values.
                for (int i = 0; i < qlist1_.Length; i++)
                {
                    int[] state = qlist1_[i];
                    if (state[7] != 0)
                    {
                        state[7]++;
                        if (state[7] > 10)
                        {
                            state[8] = 1;
                        }
                    }
                    state[1]++;
                    if (state[0] == 0)
                    {
                        // Slots start in turn, slot i after 5 + 15i frames: slot 0 at 5, slot 1 at
                        // 20 and slot 2 at 35.
                        if (state[1] >= 5 + i * 15)
                        {
                            state[0] = 1;
                            state[1] = 0;
                        }
                    }
                    else
                    {
                        if (state[0] == 1)
                        {
                            if (state[1] >= 10)
                            {
                                // After 10 more frames the slot shows its outcome. Success
                                // (analyzeResult_[i][2] == 1) goes to phase 2 with effect kind 0
                                // and SE 6. A success with no resulting item ([3] == -1) goes to
                                // phase 4 instead. Failure goes to phase 3 with effect kind 1 and
                                // SE 7.
                                if (laboTask.analyzeResult_[i][2] == 1)
                                {
                                    state[0] = 2;
                                    state[1] = 0;
                                    // Effect entries are {slot, kind, frame, ...}. They are kept
                                    // in ary1_ until their animation has played through.
                                    ary1_.AddElement(new int[]
                                {
                                i,
                                0,
                                0,
                                0,
                                0,
                                7
                                });
                                    apdat_.PlaySe(6);
                                    if (laboTask.analyzeResult_[i][3] == -1)
                                    {
                                        state[0] = 4;
                                    }
                                }
                                else
                                {
                                    state[0] = 3;
                                    state[1] = 0;
                                    ary1_.AddElement(new int[]
                                {
                                i,
                                1,
                                0,
                                0,
                                0,
                                7
                                });
                                    apdat_.PlaySe(7);
                                    state[2] = -1;
                                    state[3] = -1;
                                }
                            }
                        }
                        else
                        {
                            if (state[0] == 2)
                            {
                                if (state[1] >= 2)
                                {
                                    if (state[7] == 0)
                                    {
                                        state[7] = 1;
                                    }
                                    // In phase 2, state[6] is eased from the second frame on, and
                                    // the slot is marked done at frame 20.
                                    int elapsed = state[1] - 2;
                                    state[2] = -1;
                                    state[3] = 1;
                                    state[6] = Util.Easing2(0, 30, 12, elapsed + 1, 80);
                                }
                                if (state[1] >= 20)
                                {
                                    state[8] = 1;
                                }
                            }
                            else
                            {
                                if (state[0] == 3)
                                {
                                    if (state[7] == 0)
                                    {
                                        state[7] = 1;
                                    }
                                }
                                else
                                {
                                    // A success without an item starts its done counter at phase
                                    // frame 2.
                                    if (state[0] == 4 && state[1] == 2)
                                    {
                                        if (state[7] == 0)
                                        {
                                            state[7] = 1;
                                        }
                                        state[2] = -1;
                                        state[3] = -1;
                                    }
                                }
                            }
                        }
                    }
                }
                // Each effect is removed when its frame count reaches the length of its animation:
                // seb[154] for kind 0 and resEffect_ seb[38] for kind 1.
                for (int i = ary1_.Size() - 1; i >= 0; i--)
                {
                    int[] effect = (int[])ary1_.ElementAt(i);
                    effect[2]++;
                    if (effect[1] == 0 && effect[2] >= apdat_.resCom_.seb[154].GetMaxFrame())
                    {
                        ary1_.RemoveElementAt(i);
                    }
                    if (effect[1] == 1 && effect[2] >= apdat_.resEffect_.seb[38].GetMaxFrame())
                    {
                        ary1_.RemoveElementAt(i);
                    }
                }
                // switch1_ is set once every slot has its done flag, and it is not checked again
                // after that.
                if (!switch1_)
                {
                    switch1_ = true;
                    for (int i = 0; i < qlist1_.Length; i++)
                    {
                        if (qlist1_[i][8] == 0)
                        {
                            switch1_ = false;
                        }
                    }
                }
                // On OK after every slot has finished, each successful result with an item id
                // creates that item with quality [4] and adds [5] to its stock. Each successful
                // source item [0] is marked analyzed. Then the lab task is stopped and the form
                // closes.
                if (switch1_ && canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    for (int i = 0; i < laboTask.analyzeResult_.Length; i++)
                    {
                        if (laboTask.analyzeResult_[i][2] == 1 && laboTask.analyzeResult_[i][3] != -1)
                        {
                            Item item = new Item(apdat_.itemData_[laboTask.analyzeResult_[i][3]]);
                            item.SetQuality(laboTask.analyzeResult_[i][4]);
                            item.AddStock((long)laboTask.analyzeResult_[i][5]);
                        }
                        if (laboTask.analyzeResult_[i][2] == 1)
                        {
                            ItemData itemData = apdat_.itemData_[laboTask.analyzeResult_[i][0]];
                            itemData.analyzed_ = true;
                        }
                    }
                    floor_.laboTask_.Stop();
                    return base.Pop();
                }
            }
            // チーム
            else if (type_ == TYPE_TEAM_INFO)
            {
                if (dialog_ != null)
                {
                    // The returned decoration form's current entry is looked up in the grid, and
                    // the cursor moves onto it. The outer loop stops at the first match.
                    data.DecorationData decorationData = apdat_.decorationData_[dialog_.list1_[dialog_.page_]];
                    bool found = false;
                    for (int i = 0; i < qlist1_.Length && !found; i++)
                    {
                        for (int j = 0; j < qlist1_[i].Length; j++)
                        {
                            if (decorationData.id_ == qlist1_[i][j])
                            {
                                selects_[0] = j;
                                selects_[1] = i;
                                found = true;
                                break;
                            }
                        }
                    }
                    dialog_ = null;
                }
                frame_++;
                // There are three pages. Only page 2 allows OK, which opens the decoration under
                // the cursor if the cell is not -1.
                int pageCount = 3;
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    page_ = (page_ + pageCount - 1) % pageCount;
                }

                // RIGHTキー
                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    page_ = (page_ + 1 + pageCount) % pageCount;
                }

                // 確定
                if (page_ == 2 && canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) && qlist1_[selects_[1]][selects_[0]] != -1)
                {
                    dialog_ = new SubForm(TYPE_DECORATION_INFO);
                    dialog_.decoration_ = apdat_.decorationData_[qlist1_[selects_[1]][selects_[0]]];
                    return base.Push(dialog_);
                }
                if (apdat_.IsPushSoftLabel(3)) return base.Pop();
            }
            // 一覧
            else if (type_ == TYPE_LVUP_TECHNOLOGY_LIST)
            {
                if (dialog_ != null)
                {
                    // A confirmed level-up ends this list with the confirm form's result. Any
                    // other returned dialog is just cleared.
                    if (dialog_.type_ == TYPE_LVUP_TECHNOLOGY_CONFIRM && dialog_.result_ != -1)
                    {
                        return Pop(dialog_.result_);
                    }
                    dialog_ = null;
                }
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    page_ = (page_ + qlist1_.Length - 1) % qlist1_.Length;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    page_ = (page_ + 1 + qlist1_.Length) % qlist1_.Length;
                }
                // Pages of technology ids, navigated the same way as the analysis item picker.
                int[] row = qlist1_[page_];
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    select_ = (select_ + row.Length - 1) % row.Length;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    select_ = (select_ + 1 + row.Length) % row.Length;
                }
                if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    int technologyId = row[select_];
                    if (technologyId != -1)
                    {
                        TechnologyData technologyData = apdat_.technologyData_[technologyId];
                        // A technology at its last level (level_ equal to the levelups_ length)
                        // does nothing. Otherwise levelups_[level_] is {item id, count needed},
                        // checked against that item's stock before the confirm form opens.
                        if (technologyData.level_ < technologyData.levelups_.Length)
                        {
                            int itemId = technologyData.levelups_[technologyData.level_][0];
                            int required = technologyData.levelups_[technologyData.level_][1];
                            if (apdat_.itemData_[itemId].GetStock() < (long)required)
                            {
                                return Push(LT("進化に必要なアイテムが\n不足しています"));
                            }
                            dialog_ = new SubForm(TYPE_LVUP_TECHNOLOGY_CONFIRM);
                            dialog_.floor_ = floor_;
                            dialog_.object_ = technologyData;
                            return base.Push(dialog_);
                        }
                    }
                }
                else if (apdat_.IsPushSoftLabel(3)) return base.Pop();
            }
            // 持ち物
            else if (type_ == TYPE_BELONGINGS || type_ == TYPE_SWEEP_ITEM)
            {
                // ary1_ holds pages as object arrays whose element 1 is a Vector of DataPacks.
                // Changing page resets the cursor and the scroll.
                int oldPage = page_;

                // LEFTキー
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    page_ = (page_ + ary1_.Size() - 1) % ary1_.Size();
                }

                // RIGHTキー
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
                }

                if (oldPage != page_)
                {
                    select_ = 0;
                    scrollValue_ = 0;
                }

                object[] page = (object[])ary1_.ElementAt(page_);

                java.util.Vector vector = (java.util.Vector)page[1];

                // ScrollControl works over the current page's entries with 6 rows visible.
                ScrollControl(vector.Size(), 6);

                // OK does nothing here. Only KEY_CHECK uses an item.
                if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {

                }
                else
                {
                    if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_CHECK))
                    {

                        // 使う
                        DataPack dataPack = (DataPack)vector.ElementAt(select_);

                        // Only item packs (type 10) with stock above 0 can be used.
                        if (dataPack.type_ == 10)
                        {
                            data.ItemData itemData = dataPack.GetItemData(true);
                            if (itemData.GetStock() > 0L)
                            {
                                long useItemTime = itemData.GetUseItemTime(0);
                                // Items used on a cafe pilot go to the character-use form, which
                                // gets chara_, and skip the timed-item check below.
                                if (itemData.IsUseCafePilot())
                                {
                                    dialog_ = new SubForm(TYPE_USE_TOOL_CHARA);
                                    dialog_.chara_ = chara_;
                                    dialog_.itemData_ = itemData;
                                    return Push(dialog_);
                                }
                                else
                                {
                                    // A timed item cannot be used while another one is active
                                    // (save_.ints[117] is not -1). The event names the
                                    // active item instead.
                                    if (useItemTime > 0L && (int)apdat_.save_.ints[117] != -1)
                                    {
                                        apdat_.ExecEvent(516, apdat_.itemData_[(int)apdat_.save_.ints[117]].GetName());
                                        return true;
                                    }
                                    else
                                    {
                                        dialog_ = new SubForm(TYPE_USE_TOOL);
                                        dialog_.itemData_ = itemData;
                                        return Push(dialog_);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (apdat_.IsPushSoftLabel(3))
                        {
                            return Pop();
                        }
                    }
                }
            }
            // パイロット部屋、雇用可能パイロット
            else if (type_ == TYPE_MERCENARY_REQUIRE)
            {
                // result_ 0 from the posting question starts worker job 4 and ends the frame.
                if (dialog_ != null)
                {
                    if (dialog_.result_ == 0)
                    {
                        ThreadStart(4, null);
                        dialog_ = null;
                        return true;
                    }
                    dialog_ = null;
                }

                // The old mode is kept so the screen can be redrawn only when the mode changes.
                int oldMode = mode_;
                if (mode_ == 0)
                {
                    // 年代/ランク/天賦/タイプ
                    int itemCount = 3;
                    if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                    {
                        // Mode 0 moves through three rows. The last row posts the job; the others
                        // open a choice list.
                        select_ = (select_ + itemCount - 1) % itemCount;
                    }

                    else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                    {
                        select_ = (select_ + 1 + itemCount) % itemCount;
                    }

                    if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        // 内容確定
                        if (select_ == itemCount - 1)
                        {
                            // お金足りない
                            int requireCost = GetMercenaryRequireCost();
                            // The cost is checked first. The yes/no question that follows gets its
                            // answer back through dialog_.
                            if (!apdat_.CheckMoney(requireCost))
                            {
                                return Push(LT("お金が足りません"));
                            }
                            return Push(LT("費用を支払い、\n求人を貼りだします"), LT(BUTTONSTR_HAI_IIE));
                        }
                        else
                        {
                            // The choice list starts on the value already chosen for that row.
                            mode_ = 1;
                            select2_ = list1_[select_];
                        }
                    }

                    // 戻る
                    else if (apdat_.IsPushSoftLabel(3))
                    {
                        return Pop();
                    }

                }

                // 択一選択
                else if (mode_ == 1)
                {
                    // MERCENARYREQUIRETABLES[select_] holds the options for the row being edited.
                    string[] table = MERCENARYREQUIRETABLES[select_];

                    // セレクト
                    if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                    {
                        select2_ = (select2_ + table.Length - 1) % table.Length;
                    }

                    // RIGHTキー
                    else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                    {
                        select2_ = (select2_ + 1 + table.Length) % table.Length;
                    }
                    // OK stores the option in list1_ and returns to mode 0, while back returns
                    // without storing it.
                    if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        list1_[select_] = select2_;
                        mode_ = 0;
                    }
                    // 戻る
                    else if (apdat_.IsPushSoftLabel(3))
                    {
                        mode_ = 0;
                    }
                }
                if (oldMode != mode_)
                {
                    formMan_.DrawAllForms();
                }
            }
            // パイロット部屋、チーム
            else if (type_ == TYPE_TEAM_REGIST)
            {
                // ダイアログで戻って来た時
                if (dialog_ != null)
                {
                    // The emblem form returns an image id, or -99 meaning clear, which is stored
                    // as -1. A result of -1 leaves the slot as it was.
                    if (dialog_.type_ == TYPE_EMBLEM_SELECT)
                    {
                        if (dialog_.result_ != -1)
                        {
                            int emblem = dialog_.result_;
                            if (emblem == -99)
                            {
                                emblem = -1;
                            }
                            list1_[dialog_.value1_] = emblem;
                        }
                    }
                    else
                    {
                        // Any other returned dialog is the final confirmation, and result_ 0
                        // starts worker job 3.
                        if (dialog_.result_ == 0)
                        {
                            dialog_ = null;
                            ThreadStart(3, null);
                            return true;
                        }
                    }
                    dialog_ = null;
                }
                // The rows are the name (0), one row per emblem slot, and then the confirm row.
                // With two slots that gives 4 rows, and row 3 confirms.
                int itemCount = list1_.Length + 2;
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    select_ = (select_ + itemCount - 1) % itemCount;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    select_ = (select_ + 1 + itemCount) % itemCount;
                }

                // 決定
                if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    // 名前
                    if (select_ == 0)
                    {
                        // The soft labels are blanked before the text panel opens. A null name
                        // from the panel means it was cancelled, so text_ is kept, and the forms
                        // are redrawn either way.
                        SetSoftLabel(string.Empty, string.Empty, null, null);
                        canvas_.UpdateSoftLabel();
                        MainPanel mainPanel = new MainPanel(LT("チームの名前(全角５文字)"), text_, 10);
                        mainPanel.Show(canvas_, new MainPanel.OnFinishMethod(
                            (string name) =>
                            {
                                if (name != null)
                                {
                                    text_ = name;
                                }
                                formMan_.DrawAllForms();
                            })
                        );
                        return true;
                    }

                    // エンブレム選択
                    if (select_ == 1 || select_ == 2)
                    {
                        // The emblem form gets a copy of list1_, so its changes come back only
                        // through its result.
                        dialog_ = new SubForm(TYPE_EMBLEM_SELECT);
                        dialog_.airplane_ = airplane_;
                        dialog_.value1_ = select_ - 1;
                        dialog_.list1_ = Util.ArrayCopy<int>(list1_);
                        return base.Push(dialog_);
                    }

                    // 確定
                    if (select_ == 3)
                    {
                        // An empty team name is refused before the confirmation is shown.
                        if (StringEx.Length(text_) == 0)
                        {
                            return Push(LT("名前を入力してください"));
                        }
                        return Push(LT("この内容で宜しいですか？\n※他の人へ公開されます"), LT(BUTTONSTR_HAI_IIE));
                    }
                }
                // 戻る
                else if (apdat_.IsPushSoftLabel(15))
                {
                    // Soft label 15 clears an emblem slot only while the cursor is on one of the
                    // emblem rows.
                    int slot = select_ - 1;
                    if (0 <= slot && slot < list1_.Length)
                    {
                        list1_[slot] = -1;
                    }
                }
            }
            // エンブレム選択
            else if (type_ == TYPE_EMBLEM_SELECT)
            {
                // Mode 0 browses emblems in qlist1_ and mode 1 browses that emblem's images in
                // qlist2_.
                int[][] grid = (mode_ == 0) ? qlist1_ : qlist2_;
                // セレクト
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    selects_[1] = (selects_[1] + grid.Length - 1) % grid.Length;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    selects_[1] = (selects_[1] + 1 + grid.Length) % grid.Length;
                }
                if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    // The column count is taken from the current row, so rows of different widths
                    // wrap correctly.
                    selects_[0] = (selects_[0] + grid[selects_[1]].Length - 1) % grid[selects_[1]].Length;
                }

                else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    selects_[0] = (selects_[0] + 1 + grid[selects_[1]].Length) % grid[selects_[1]].Length;
                }

                // 決定
                if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (mode_ == 0)
                    {
                        // An empty cell returns -99, which the team form turns into a cleared
                        // slot.
                        int emblemId = qlist1_[selects_[1]][selects_[0]];
                        if (emblemId == -1)
                        {
                            return Pop(-99);
                        }
                        int current = list1_[value1_];
                        // The emblem-grid cursor is kept in object_ so going back can restore it.
                        object_ = selects_;
                        selects_ = new int[2];
                        embelm_ = apdat_.emblemData_[emblemId];
                        // The image grid has 6 rows and 2 columns, every cell starting at -1.
                        // Image i goes to row i % 6, column i / 6, so image 7 lands in row 1,
                        // column 1. The cursor starts on the image already in the slot being
                        // edited.
                        qlist2_ = JTool.MakeArray<int[][]>(new int[]
                    {
                    6,
                    2
                    });
                        Util.ArrayInit(qlist2_, -1);
                        for (int i = 0; i < embelm_.images_.Length; i++)
                        {
                            int column = i / 6;
                            int row = i % 6;
                            qlist2_[row][column] = embelm_.images_[i];
                            if (embelm_.images_[i] == current)
                            {
                                selects_[0] = column;
                                selects_[1] = row;
                            }
                        }
                        mode_ = 1;
                    }
                    else
                    {
                        if (mode_ == 1)
                        {
                            int image = qlist2_[selects_[1]][selects_[0]];
                            // An empty image cell also returns -99. Any other cell returns its
                            // image id.
                            if (image == -1)
                            {
                                return Pop(-99);
                            }
                            return Pop(image);
                        }
                    }
                }
                else
                {
                    if (apdat_.IsPushSoftLabel(3))
                    {
                        if (mode_ == 0)
                        {
                            return Pop();
                        }
                    // Going back from the image grid returns to the emblem grid with its earlier
                    // cursor.
                    mode_ = 0;
                        selects_ = (int[])object_;
                    }
                    else
                    {
                        // Soft label 15 returns -99, which clears the slot.
                        if (apdat_.IsPushSoftLabel(15))
                        {
                            return Pop(-99);
                        }
                    }
                }
            }
            // ログインボーナス
            else if (type_ == TYPE_LOGIN)
            {
                // With more than 3 entries, the list scrolls between 0 and Size - 3. Six entries
                // allow scroll values 0 to 3.
                if (ary1_.Size() > 3)
                {
                    // 上下キー
                    if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                    {
                        scrollValue_ = AppData.ClampMin(scrollValue_ - 1, 0);
                    }

                    else if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                    {
                        scrollValue_ = AppData.ClampMax(scrollValue_ + 1, ary1_.Size() - 3);
                    }
                }

                if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    // The stored login info and pending items are cleared before granting. Then
                    // every entry in ary1_ is granted, the game auto-saves and the form closes.
                    Util.ArrayInit(apdat_.pupilLoginInfo_, 0);
                    apdat_.pupilLoginItems_.RemoveAllElements();
                    apdat_.PlaySe(6);
                    for (int i = 0; i < ary1_.Size(); i++)
                    {
                        DataPack item = (DataPack)ary1_.ElementAt(i);
                        ItemData itemData = item.GetItemData(true);
                        // Item id 0 is money, 10 is points and 20 is medals (also added to
                        // save_.ints[132]). Anything else goes into stock.
                        if (itemData.id_ == 0)
                        {
                            apdat_.AddMoney(item.opt_[0]);
                        }
                        else
                        {
                            if (itemData.id_ == 10)
                            {
                                apdat_.AddPoint(item.opt_[0]);
                            }
                            else
                            {
                                if (itemData.id_ == 20)
                                {
                                    apdat_.AddMedal(item.opt_[0], 2, new int[0]);
                                    apdat_.save_.ints[132] = (SecureInt)((int)apdat_.save_.ints[132] + item.opt_[0]);
                                }
                                else
                                {
                                    itemData.AddStock((long)item.opt_[0]);
                                }
                            }
                        }
                    }
                    apdat_.AutoSave();
                    return base.Pop();
                }
            }
            // 無
            else if (type_ == TYPE_QUEST_PRIZE)
            {
                // The same debug shortcut and 17-frame wait as the salvage screen.
                if (Config.DEBUG_CMD && canvas_.CheckKeyState(64))
                {
                    frame_ = 17;
                }

                if (frame_ >= 17)
                {
                    apdat_.resCom_.seb[42].Frame();
                    if (canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
                    {
                        // A prize is granted only when the quest has no prize text and at least
                        // one prize. Only the first prize is granted, and only if its kind [0] is
                        // 0.
                        if (StringEx.Length(quest_.data_.prizeText_) == 0 && quest_.GetPrizeList().Length > 0)
                        {
                            int[] prize = quest_.GetPrizeList()[0];
                            if (prize[0] == 0)
                            {
                                // prize[1] is unpacked into a DataPack. An item adds prize[2]
                                // units with its own id and quality, and parts go to the parts
                                // stock. Other pack types add nothing.
                                DataPack dataPack = apdat_.UnpackElements(prize[1]);
                                if (dataPack.type_ == 10)
                                {
                                    Item item = dataPack.GetItem();
                                    apdat_.AddStockItem(item.GetItemId(), item.GetQuality(), (long)prize[2]);
                                }
                                else
                                {
                                    if (dataPack.type_ == 0)
                                    {
                                        Parts parts = dataPack.GetParts();
                                        apdat_.AddStockParts(parts);
                                    }
                                }
                            }
                        }
                        return base.Pop();
                    }
                }
            }
            else
            {
                // Every type not handled above is updated by _update3.
                return _update3();
            }
            return true;
        }
    }
}
