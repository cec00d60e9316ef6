/*
 * Draws the body of a SubForm dialog for one frame, choosing a screen by type_: a character's
 * battle records with a three-level rating row, an airplane index page, a card overwrite picker, a
 * town growth report, a bonus chest report, decoration details, a rank-up or ending scene, and a
 * decoration award. Any other type is passed to Draw6. Most branches first draw a window and then
 * place everything from the int array it returns, using element 9 as the left edge, 6 as the top
 * of the content, 7 as the right edge and 8 as the bottom. Animation runs on counters kept on the
 * form, chiefly frame_, frame2_ and loopCounter_, while mode_ selects the phase of a screen. Touch
 * regions are registered through GameView.AddTouch during drawing, so the clickable areas match
 * what was drawn in the same frame.
 */
namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Takes the graphics context for one frame and returns nothing. Some branches return
        /// early, before any contents or touch regions are added: while the opening animation runs,
        /// or when the form is not on top.
        /// </summary>
        private void _draw5a(bririlin.unity.ui.Graphics g)
        {
            #region 受注結果
            // Character record screen. While mode_ is 0 only the window grows in. The contents
            // appear in later modes.
            if (type_ == TYPE_CONSORT_RESULT)
            {
                /// 開始
                int w_start = 212;
                int h_start = 205;
                if (mode_ == 0)
                {
                    // Easing starts from a tenth of the final size, using integer division. The
                    // width runs from 21 to 212 and the height from 20 to 205 as frame_ advances.
                    w_start = bririlin.unity.graph.Graph.Easing(w_start / 10, w_start, 10, frame_, 80);
                    h_start = bririlin.unity.graph.Graph.Easing(h_start / 10, h_start, 10, frame_, 80);
                }
                int[] area = DrawWindow(g, w_start, h_start,
                    system.KairoText.LT("戦績評価"), 5, 10, 8, 0);
                // Returning here means nothing inside the window exists during the grow animation,
                // including the rating and join touch regions.
                if (mode_ == 0) return;
                bririlin.unity.ui.ResourceManager rm = system.form.FriendForm.resFriend_;
                int win_x = area[9];
                int jy = area[6];
                int box_x = win_x + 50;
                int box_y = jy;
                int box_w = area[7] - 10 - box_x;
                int box_h = 40;
                // The character stands centered in the 50 px strip left of the name box. Halfway
                // is win_x + 25, less 2, so its feet land at win_x + 23.
                int hx = win_x + (box_x - win_x) / 2 - 2;
                int hy = jy + box_h - 2; // 足の座標
                apdat_.DrawHuman(g, hx, hy, 2, apdat_.GetBodyFrame(2, loopCounter_), chara_);
                apdat_.DrawBox(g, box_x, box_y, box_x + box_w, box_y + box_h);
                int hx2 = box_x + 10;
                int hy2 = box_y + 6;
                g.SetColor(30, 30, 30);
                g.DrawText(chara_.name_, hx2, hy2, 72);
                apdat_.resCom_.DrawSebAnchor(g, box_x + box_w - 10 - 30, hy2 + 4, 10, 0, 4);
                // The level digits are drawn with anchor 4 at the box's inner right edge, as the
                // other right-edge values in this method are. The label sprite sits 30 px to their
                // left.
                apdat_.DrawNumImage(g, 88, chara_.level_, box_x + box_w - 10, hy2, 0, 4);
                hy2 += 16;
                g.SetColor(60, 100, 200);
                // A character with no team gets its team text in grey instead of blue. The same
                // rule is repeated in the friend count row below.
                if (chara_.belongTeam_ == null)
                    g.SetColor(128, 128, 128);
                g.DrawText(chara_.GetBelongTeamName(), hx2, hy2, 65);
                apdat_.DrawFukidashi(g, hx, hy - 35, main.AppData.FUKIDASHI_DOKIDOKI, loopCounter_);
                g.PushFont(10);
                // The second box reuses the box variables. It spans area[10] in width, from 3 px
                // below the name box down to area[8].
                box_x = area[9];
                box_y = jy + box_h + 3;
                box_w = area[10];
                box_h = area[8] - box_y;
                apdat_.DrawBox(g, box_x, box_y, box_x + box_w, box_y + box_h);
                hx2 = box_x + 10;
                hy2 = box_y + 6;
                // The left column (rates) and the right column (points, counts and ranks) both
                // start at this y. It is saved here and restored once the left column is done.
                int hy2_top = hy2;
                int hy_inv = 15;
                int center_x = 95;
                // records_ is read by fixed index: 0 to 4 feed the rate column, and 5, 7 and 8
                // feed the right column. list1_ holds the rank printed beside each of those three,
                // at the same index.
                int[] records = unit_.records_;
                // Hit rate is records[0] out of records[0] + records[1]; with 3 and 1 the text
                // is "75%". A zero total shows "--" so there is never a division by zero.
                int shot_total = records[0] + records[1];
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("命中率"), hx2, hy2);
                g.SetColor(30, 30, 30);
                g.DrawString((shot_total == 0) ? "--" : (records[0] * 100 / shot_total + "%"),
                    center_x - 5, hy2, 4);
                hy2 += hy_inv;
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("ｸﾘﾃｨｶﾙ"), hx2, hy2);
                // Critical rate is records[2] per records[0] (e.g. 2 of 8 gives 25). The guard
                // on records[0] keeps the division safe on its own, but the text on the next draw
                // is still chosen by shot_total, so both must stay zero-safe.
                int critical_rate = records[0] <= 0 ? 0 : records[2] * 100 / records[0];
                g.SetColor(30, 30, 30);
                g.DrawString((shot_total == 0) ? "--" : (critical_rate + "%"),
                    center_x - 5, hy2, 4);
                hy2 += hy_inv;
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("回避率"), hx2, hy2);
                // Evasion rate is records[4] out of records[3] + records[4]; with 1 and 3 it
                // shows "75%", and "--" when both are zero.
                int dodge_total = records[3] + records[4];
                g.SetColor(30, 30, 30);
                g.DrawString((dodge_total == 0) ? "--" : (records[4] * 100 / dodge_total + "%"),
                    center_x - 5, hy2, 4);
                hy2 = hy2_top;
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("攻撃"), center_x + 5, hy2);
                g.SetColor(30, 30, 30);
                g.DrawString(java.lang.JString.ValueOf(records[7]) + "pt", area[7] - 40, hy2, 4);
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("<0>位", (long)list1_[7]), area[7] - 10, hy2, 4);
                hy2 += hy_inv;
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("行動"), center_x + 5, hy2);
                g.SetColor(30, 30, 30);
                g.DrawString(MyFormBase.LT("<0>回", java.lang.JString.ValueOf(records[5])), area[7] - 40, hy2, 4);
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("<0>位", (long)list1_[5]), area[7] - 10, hy2, 4);
                hy2 += hy_inv;
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("撃墜"), center_x + 5, hy2);
                g.SetColor(30, 30, 30);
                g.DrawString(MyFormBase.LT("<0>体", java.lang.JString.ValueOf(records[8])), area[7] - 40, hy2, 4);
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("<0>位", (long)list1_[8]), area[7] - 10, hy2, 4);
                hy2 += hy_inv;
                g.SetColor(main.AppData.COLOR_LINE);
                g.DrawLine(area[9] + 1, hy2, area[7] - 2, hy2);
                hy2 += 4;
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("チームのフレンド数"), area[9] + 10, hy2);
                hy2 += hy_inv;
                g.SetColor(60, 100, 200);
                // This row compares team friend counts. The player's own team comes first, with
                // its count anchored at x 115. A short vertical line follows at x 120, then
                // chara_'s team with its count at the right edge.
                g.DrawText(apdat_.GetTeamName(null), area[9] + 10, hy2, 65);
                g.SetColor(30, 30, 30);
                g.DrawString(MyFormBase.LT("<0>件", (long)apdat_.advMyFriendNum_),
                    115, hy2, 4);
                g.SetColor(main.AppData.COLOR_LINE);
                g.DrawLine(120, hy2, 120, hy2 + 11);
                g.SetColor(60, 100, 200);
                if (chara_.belongTeam_ == null)
                    g.SetColor(128, 128, 128);
                g.DrawText(chara_.GetBelongTeamName(), 125, hy2, 65);
                // advConsortFriendNum_ of -1 is shown as a grey "--" instead of a count.
                if (apdat_.advConsortFriendNum_ == -1)
                {
                    g.SetColor(128, 128, 128);
                    g.DrawString("--", area[7] - 10, hy2, 4);
                }
                else
                {
                    g.SetColor(30, 30, 30);
                    g.DrawString(MyFormBase.LT("<0>件", (long)apdat_.advConsortFriendNum_),
                        area[7] - 10, hy2, 4);
                }
                // The rating section is placed 42 px up from area[8], not after the rows above. It
                // stays at the same place however the rows are spaced.
                hy2 = area[8] - 42;
                g.SetColor(main.AppData.COLOR_LINE);
                g.DrawLine(area[9] + 1, hy2, area[7] - 2, hy2);
                hy2 += 4;
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("今回の評価を送信しましょう"), hx2, hy2);
                hy2 += hy_inv + 2;
                int evaluate_num_max = 3;
                // Each rating row is three stars 15 px apart. w2 = 16 * 2 + 13 = 45 is the width
                // used to center the row on the middle value of its slot, and to size its
                // highlight and touch box 5 px wider on each side.
                int w2 = 16 * (evaluate_num_max - 1) + 13;
                // Row i, from 1 to 3, lights its first i stars: for i = 2 the star frames are 1,
                // 1, 0. The three rows sit side by side in three equal slots across the box.
                for (int i = 1; i <= 3; i++)
                {
                    int[] rows = apdat_.GetEvenlyDivisionArea(area[9] + 3, area[7] - 3, 0, i - 1, 3);
                    int x2 = rows[2] - w2 / 2;
                    // A row is highlighted only when select_ is 0 and select2_ equals that row's
                    // index.
                    if (select_ == 0 && select2_ == i - 1)
                    {
                        g.SetColor(main.AppData.COLOR_SELECT_BG);
                        g.FillRect(x2 - 5, hy2 - 2 - 1, w2 + 10, 17);
                    }
                    // The touch code carries the row index i - 1 in its low bits. A touch on the
                    // second row therefore sends the base code OR 1.
                    surface.GameView.AddTouch(g, 3, x2 - 5, hy2 - 2 - 1, w2 + 10, 17,
                        786432 | (i - 1), bririlin.unity.surface.TouchOption.Create(128));
                    for (int j = 0; j < evaluate_num_max; j++)
                    {
                        int star_frame = j < i ? 1 : 0;
                        apdat_.resCom_.DrawSeb(g, x2 + j * 15, hy2 - 1, 180, star_frame);
                    }
                }
                // Pops the font size 10 pushed before the records box, so the join button below is
                // drawn with the font that was active before.
                g.PopFont();
                /// チームへ入会申請を送る
                bool enable_join_team = false;
                if (chara_.belongTeam_ != null && value4_ == 0)
                {
                    system.friend.MyFriend friend = system.friend.MyFriend.GetInstance();
                    system.friend.ui.Friend f = friend.GetFriend(chara_.GetBelongTeamId());
                    if (f == null
                        && apdat_.advMyFriendNum_ < friend.FRIEND_FREE_MAX
                        && apdat_.advConsortFriendNum_ < friend.FRIEND_FREE_MAX)
                        enable_join_team = true;
                }
                if (enable_join_team)
                {
                    rm = system.form.FriendForm.resFriend_;
                    int send_w = 130;
                    int send_h = 25;
                    int send_x = 120 - send_w / 2;
                    int send_y = area[2] + 10;
                    // The button face is one sprite of seb 19, scaled into 130 by 25. The
                    // DrawScaledImage call reads the image index from element 1 of the sprite
                    // array and the source rectangle from elements 2 to 5.
                    int[] send_rect = rm.seb[19].GetSprite(0, 0);
                    g.DrawScaledImage(rm.img[send_rect[1]], send_x, send_y,
                        send_w, send_h, send_rect[2], send_rect[3], send_rect[4], send_rect[5]);
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(85, 50, 16));
                    g.DrawStringBold(system.KairoText.LT("申請してみる"),
                        send_x + send_w / 2, send_y + 10,
                        bririlin.unity.ui.Graphics.GetColorOfRGB(255, 246, 222), 2);
                    rm.DrawSebAnchor(g, send_x + 5, send_y + 6, 1, 2, 1);
                    rm.DrawSebAnchor(g, send_x + send_w - 5, send_y + 6, 1, 1, 4);
                    // Besides its rectangle, this touch region is given a key code through Keys
                    // and zero margins.
                    surface.GameView.AddTouch(g, 3, send_x, send_y, send_w, send_h,
                        1507328, bririlin.unity.surface.TouchOption.Create(2048)
                        .Margin(0, 0, 0, 0).Keys(33554432));
                    rm.DrawSebAnchor(g, send_x + send_w / 2, send_y - 5, 20, 0, 2);
                }
            }
            #endregion
            #region 機体図鑑
            else if (type_ == TYPE_AIRPLANE_BOOKLIST)
            {
                int[] top = DrawWindow(g, 218, 186, MyFormBase.LT("機体図鑑 索引"),
                    8, 24, 21, 4, page_, list1_.Length);
                int win_x = top[9] + 10;
                int hy2 = MyFormBase.GetBoxHeaderY(top[6]);
                hy2 = MyFormBase.GetBoxHeaderY(top[6]);
                int ti = list1_[page_];
                int[] indexs = qlist1_[page_];
                // Only non-empty, acquired entries are counted. The total printed beside the count
                // is the full array length, empty slots included, so 3 acquired in a list of 5
                // that holds one -1 reads 3 / 5.
                int acquire_num = 0;
                for (int i = 0; i < indexs.Length; i++)
                {
                    if (indexs[i] != -1 && apdat_.airplaneData_[indexs[i]].isAcquire_)
                        acquire_num++;
                }
                apdat_.resCom_.DrawSeb(g, win_x, hy2 - 1, 117, ti);
                g.SetColor(60, 100, 200);
                g.DrawString(data.AirplaneData.TYPENAMES[ti], win_x + 20, hy2);
                g.SetColor(30, 30, 30);
                // LT receives its two arguments joined by a tab, as the other two-argument calls
                // in this method do.
                g.DrawString(MyFormBase.LT("<0> / <1>種類", acquire_num + "\t" + indexs.Length),
                    top[7] - 55, hy2, 4);
                // One header icon per compatibility spec, placed in the same evenly split 32 px
                // column the rows use below, so they line up over the per-row values. Spec 6 uses
                // frame 0 and every other spec uses frame 1.
                for (int i = 0; i < data.AirplaneData.COMPATI_SPECKS.Length; i++)
                {
                    int param = data.AirplaneData.COMPATI_SPECKS[i];
                    int[] rows = apdat_.GetEvenlyDivisionArea(top[7] - 10 - 32,
                        top[7] - 10, 5, i,
                        data.AirplaneData.COMPATI_SPECKS.Length);
                    apdat_.resCom_.DrawSebAnchor(g, rows[1] + 2, hy2 - 1,
                        78, param == 6 ? 0 : 1,
                        4);
                }
                DrawScroll(g, top, indexs.Length, 6, 0, 131072);
                #region 一覧
                // int.MaxValue marks that the selected row was not drawn, for example when it has
                // scrolled out of the six visible rows. The cursor is then skipped.
                int sel_x = int.MaxValue, sel_y = int.MaxValue;
                hy2 = top[6] + 9;
                // Six rows are drawn starting at scrollValue_, 19 px apart, stopping early at the
                // end of the list.
                for (int n = scrollValue_; n < scrollValue_ + 6; n++)
                {
                    if (n >= indexs.Length)
                        break;
                    int n2 = win_x;
                    // Empty slots are not indented and draw no text, but they still get a
                    // highlight and a touch region at their index.
                    if (indexs[n] != -1)
                        n2 += 20;
                    // name_right leaves room at the right for the special effect and spec icons,
                    // and the name text is cut at that width.
                    int name_right = top[7] - 10 - 38 - 31 - 3;
                    g.SetColor(30, 30, 30);
                    if (select_ == n)
                    {
                        g.SetColor(main.AppData.COLOR_SELECT_BG);
                        g.FillRect(n2 - 1, hy2 - 1, name_right - n2 + 2, 14);
                        g.SetColor(main.AppData.COLOR_SELECT_TEXT);
                        sel_x = win_x - 6;
                        sel_y = hy2 + 10;
                    }
                    surface.GameView.AddTouch(g, 13, n2 - 1,
                        hy2 - 1, name_right - n2 + 2, 14, 131072 | n);
                    if (indexs[n] != -1)
                    {
                        data.AirplaneData airplaneData = apdat_.airplaneData_[indexs[n]];
                        if (airplaneData.isAcquire_)
                        {
                            apdat_.resCom_.DrawSeb(g, win_x, hy2 - 1, 117, airplaneData.type_);
                            g.DrawText(airplaneData.GetName(), win_x + 20,
                                hy2, name_right - (win_x + 20));
                            DrawSpecialEffect(g, top[7] - 10 - 38 - 31, hy2 - 1, airplaneData, 1, 1);
                            for (int i = 0; i < data.AirplaneData.COMPATI_SPECKS.Length; i++)
                            {
                                int param = data.AirplaneData.COMPATI_SPECKS[i];
                                int param_value = airplaneData.GetSpeck(param);
                                int[] rows = apdat_.GetEvenlyDivisionArea(top[7] - 10 - 32,
                                    top[7] - 10, 5, i,
                                    data.AirplaneData.COMPATI_SPECKS.Length);
                                apdat_.resCom_.DrawSebAnchor(g, rows[1], hy2 - 1, 103,
                                    data.AirplaneData.GetCompatiFromValue(param_value), 4);
                            }
                        }
                        else
                        {
                            // Unacquired entries show dashes. They are grey unless the row is
                            // selected, in which case the selection text color set above stays.
                            if (select_ != n)
                                g.SetColor(128, 128, 128);
                            g.DrawString("------------", win_x + 20, hy2);
                        }
                    }
                    hy2 += 19;
                }
                #endregion
                // The cursor is drawn after the list so it lies on top, and only while this form
                // is the top form.
                if (apdat_.IsTopForm(this)
                    && sel_x != int.MaxValue)
                    apdat_.resCom_.seb[2].Draw(g, sel_x, sel_y, apdat_.resCom_.img, -1);
                hy2 = MyFormBase.GetBoxFooterY(top[8]);
                // select_ indexes indexs directly here, so it has to stay within the current
                // page's list. An empty slot leaves the footer blank.
                if (indexs[select_] != -1)
                {
                    data.AirplaneData airplaneData =
                        apdat_.airplaneData_[indexs[select_]];
                    if (airplaneData.isAcquire_)
                    {
                        g.SetColor(30, 30, 30);
                        g.DrawString(MyFormBase.LT("タッチで詳細を確認します"), 120, hy2, 2);
                    }
                    else
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(MyFormBase.LT("この機体は未発見です"), 120, hy2, 2);
                    }
                }
            }
            #endregion
            #region カードの上書き
            else if (type_ == TYPE_CARD_REPAINT)
            {
                int[] top = DrawWindow(g, 212, 144,
                    MyFormBase.LT("カードの上書き"), 8, 24, 21, 0);
                int win_x = top[9] + 10;
                int hy2 = MyFormBase.GetBoxHeaderY(top[6]);
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("どのカードへ上書きしますか？"), 120, hy2, 2);
                win_x = top[9];
                hy2 = top[6] + 8;
                int card_offset_x = 6;
                int card_join_space = 37;
                // The box is the card's 33 by 50 size, padded by card_offset_x on every side.
                apdat_.DrawBox(g, win_x, hy2, win_x + 33 + card_offset_x * 2,
                    hy2 + 50 + card_offset_x * 2);
                int card_x = win_x + card_offset_x;
                int card_y = hy2 + card_offset_x;
                game.Card.DrawCard(g, card_x, card_y, card_.type_, card_.value_);
                win_x += 33 + card_offset_x * 2;
                // loopCounter_ / 4 % 3 moves the arrow 0, 1 or 2 px right, one step every four
                // ticks.
                apdat_.resCom_.DrawSeb(g, win_x + 2 + loopCounter_ / 4 % 3, card_y + 25 - 2, 44, 1);
                win_x += 14;
                apdat_.DrawBox(g, win_x, hy2, top[7], hy2 + 50 + card_offset_x * 2);
                for (int i = 0; i < list1_.Length; i++)
                {
                    // Candidates are 37 px apart. Each uses a type from list1_ with the value of
                    // card_, so only the type differs between them.
                    card_x = win_x + card_offset_x + 2 + i * card_join_space;
                    int card_y2 = card_y;
                    // The selected card is raised 4 px and gets an animated marker whose frame
                    // wraps at the sprite's frame count.
                    if (select_ == i)
                        card_y2 -= 4;
                    game.Card.DrawCard(g, card_x, card_y2, list1_[i], card_.value_);
                    if (select_ == i)
                        apdat_.resCom_.DrawSeb(g, card_x + 17, card_y2 + 4, 61,
                            loopCounter_ % apdat_.resCom_.seb[61].GetMaxFrame());
                    // The touch box is one pixel larger than the card on each side, 35 by 52, and
                    // its code carries the index i.
                    surface.GameView.AddTouch(g, 3, card_x - 1, card_y2 - 1, 35, 52, 131072 | i,
                        bririlin.unity.surface.TouchOption.Create(16));
                }
                hy2 = MyFormBase.GetBoxFooterY(top[8]);
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("タッチで実行します"), 120, hy2, 2);
            }
            #endregion
            #region 大陸の成長
            else if (type_ == TYPE_TOWN_GROWTH)
            {
                int w_start = 198;
                int h_start = 165;
                int[] top = DrawWindow(g, w_start, h_start, town_.name_, 8, 8, 21, 0);
                int win_x = top[9] + 10;
                int hy2 = MyFormBase.GetBoxHeaderY(top[6]);
                // The header y is computed and then replaced, so this branch places its text from
                // top[6] directly.
                hy2 = top[6] + 40;
                int[] area_tile = apdat_.resCom_.seb[188].GetBoundingRect();
                int w_tile = area_tile[2];
                int h_tile = area_tile[3];
                // The tile is centered horizontally, using top[10] as the window width.
                int tile_x = top[9] + top[10] / 2 - w_tile / 2;
                int tile_y = top[6] + 5;
                apdat_.resCom_.DrawSeb(g, tile_x, tile_y, 188);
                // Clipping to the tile, inset by 3 px, keeps the doubled map chip inside the
                // frame. The matrix is popped and the clip cleared before anything else is drawn.
                g.SetClip(tile_x + 3, tile_y + 3, w_tile - 6, h_tile - 6);
                bririlin.unity.ui.Matrix matrix = new bririlin.unity.ui.Matrix();
                matrix.SetScale(2, 2);
                g.PushMatrix(matrix);
                apdat_.resMapChip_.DrawSeb(g, tile_x + w_tile / 2 - 20,
                    tile_y + h_tile - 32, town_.mapchip_, town_.GetRenderFrame());
                g.PopMatrix();
                g.ClearClip();
                if (mode_ == 2 && ((java.util.Vector<object>)ary1_).Size() > 0)
                {
                    // Bubble width is 14 per pack of type 1 or 10 and 16 for any other, plus 1 px
                    // between items. An item and a part give 14 + 16 + 1 = 31.
                    int next_position = 1;
                    int bubble_w = 0;
                    for (int i = 0; i < ((java.util.Vector<object>)ary1_).Size(); i++)
                    {
                        game.DataPack pack = (game.DataPack)((java.util.Vector<object>)ary1_).ElementAt(i);
                        if (pack.type_ == 1 || pack.type_ == 10)
                            bubble_w += 14;
                        else
                            bubble_w += 16;
                    }
                    bubble_w += (((java.util.Vector<object>)ary1_).Size() - 1) * next_position;
                    int arraw_x = tile_x + w_tile / 2;
                    // The bubble bobs by one pixel, switching every four frames.
                    int arraw_y = tile_y + h_tile / 2 - 8
                        - frame_ / 4 % 2;
                    int bubble_x = arraw_x;
                    int bubble_y = arraw_y;
                    apdat_.DrawFukidashiWindow(g, bubble_x, bubble_y, bubble_w);
                    arraw_y -= 16;
                    // Icons start at the left end of the bubble, 16 px above its anchor. They step
                    // by the same widths used to size it, so the two loops must stay in step.
                    arraw_x -= bubble_w / 2;
                    for (int i = 0; i < ((java.util.Vector<object>)ary1_).Size(); i++)
                    {
                        game.DataPack pack = (game.DataPack)((java.util.Vector<object>)ary1_).ElementAt(i);
                        if (pack.type_ == 1 || pack.type_ == 10)
                        {
                            apdat_.DrawIcon(g, arraw_x, arraw_y,
                                pack.GetItemData(true), false);
                            arraw_x += 14 + next_position;
                        }
                        else
                        {
                            apdat_.DrawIcon(g, arraw_x, arraw_y - 1,
                                pack.GetParts(), true, true, true, true, (game.Airplane)null);
                            arraw_x += 16 + next_position;
                        }
                    }
                    apdat_.DrawNew(g, bubble_x - bubble_w / 2 - 8, bubble_y - 20, 0,
                        0.67f);
                }
                // In mode_ 1, seb 154 plays once over the tile and stops after its last frame.
                if (mode_ == 1 && frame_ < apdat_.resCom_.seb[154]
                    .GetMaxFrame())
                {
                    apdat_.resCom_.DrawSeb(g, tile_x + w_tile / 2,
                        tile_y + h_tile / 2, 154, frame_);
                }
                int y = tile_y + h_tile - 2;
                // object_ holds a grid of characters. Rows are drawn from last to first, and
                // within a row from last to first, so lower indices are drawn later and overlap
                // the others. Each row shifts 5 px left and up, and each column sits 19 px further
                // left. Null cells are skipped.
                data.Character[][] pc2 = (data.Character[][])object_;
                for (int i = pc2.Length - 1; i >= 0; i--)
                {
                    for (int j = pc2[i].Length - 1; j >= 0; j--)
                    {
                        int x = tile_x - 22 - j * 19 - i * 5;
                        int y2 = y - i * 5;
                        if (pc2[i][j] == null)
                            continue;
                        int body_mode = 2;
                        // Characters use body mode 5 while the item bubble is showing and 2
                        // otherwise.
                        if (mode_ == 2 && ((java.util.Vector<object>)ary1_).Size() > 0)
                            body_mode = 5;
                        apdat_.DrawHuman(g, x, y2, body_mode, apdat_.GetBodyFrame(body_mode, frame2_), pc2[i][j]);
                    }
                }
                apdat_.DrawResident(g, tile_x + w_tile + 22, y, 0,
                    loopCounter_ / 11 % 2, apdat_.characters_[town_.chara_]);
                // With no new items in mode_ 2, the resident shows a thanks bubble instead.
                if (mode_ == 2 && ((java.util.Vector<object>)ary1_).Size() == 0)
                    apdat_.DrawFukidashi(g, tile_x + w_tile + 22, y - 35,
                        main.AppData.FUKIDASHI_ARIGATOU, frame_);
                hy2 = tile_y + h_tile + 6;
                apdat_.DrawBox(g, top[9], hy2, top[7], top[8]);
                hy2 += 8;
                int hx2 = top[9] + 10;
                int sub_list_value_x2 = top[7] - 10;
                int px1 = 110;
                int px2 = 160;
                // Each qlist1_ entry is one row, but only rows 0 and 1 have labels. Row 0 prints
                // status[0] as a count. Later rows print it through FixedNumber with a percent
                // sign, and only the selected row shows the + gain from status[1].
                for (int i = 0; i < qlist1_.Length; i++)
                {
                    int[] status = qlist1_[i];
                    g.SetColor(60, 100, 200);
                    if (i == 0)
                    {
                        g.DrawString(MyFormBase.LT("撃破数"), px1, hy2, 4);
                    }
                    else if (i == 1)
                    {
                        g.DrawString(MyFormBase.LT("発展度"), px1, hy2, 4);
                    }
                    int value_x = px2;
                    g.SetColor(30, 30, 30);
                    if (i == 0)
                    {
                        // status[5] < 0 hides the row 0 value, and also stops the "+" gain on
                        // other rows. It is used as the animation frame of the gain text, which
                        // slides in from 5 pixels left.
                        if (status[5] >= 0)
                            g.DrawString((long)status[0], value_x, hy2, 4);
                    }
                    else
                    {
                        g.DrawString(FixedNumber(status[0]) + "%", value_x, hy2, 4);
                        if (status[5] >= 0 && select_ == i)
                        {
                            g.SetColor(0, 0, 255);
                            g.DrawString("+" + FixedNumber(status[1]),
                                value_x + 2 + bririlin.unity.graph.Graph.Easing(-5, 0,
                                3, status[5], 80), hy2);
                        }
                    }
                    hy2 += 18;
                }
                if (mode_ == 2)
                {
                    hy2 = MyFormBase.GetBoxFooterY(top[8]);
                    if (((java.util.Vector<object>)ary1_).Size() == 0)
                    {
                        g.SetColor(30, 30, 30);
                        g.DrawString(MyFormBase.LT("<0>が発展しました", town_.name_), 120, hy2, 2);
                    }
                    else
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(MyFormBase.LT("掘り出し物が追加されました!!"), 120, hy2, 2);
                    }
                    // Advancing seb 42 each frame before drawing it animates the marker at top[1]
                    // - 5, top[2] - 5.
                    apdat_.resCom_.seb[42].Frame();
                    apdat_.resCom_.DrawSeb(g, top[1] - 5, top[2] - 5, 42);
                }
                surface.GameView.AddTouch(2);
            }
            #endregion
            #region 課題ボーナス報告
            else if (type_ == TYPE_ADV_SPECIAL_BONUS)
            {
                game.Item p_item = null;
                game.Parts p_parts = null;
                int w = 0;
                string header = null;
                string message = null;
                // arg1_ picks the header text. Other values leave header null.
                if (arg1_ == 0)
                    header = MyFormBase.LT("ｸﾘｱﾎﾞｰﾅｽGET");
                else if (arg1_ == 1)
                    header = MyFormBase.LT("探索ﾎﾞｰﾅｽGET");
                // data_.type_ 10 is read as an item and 0 as parts. For an item, the message
                // includes the amount text from GetNumText with data_.opt_[0].
                if (data_.type_ == 10)
                    p_item = data_.GetItem();
                else if (data_.type_ == 0)
                    p_parts = data_.GetParts();
                w = data_.opt_[0];
                if (p_item != null)
                    message = MyFormBase.LT("<co=0070FF><0> <1></co><br>獲得しました!!",
                        p_item.GetName() + "\t" + p_item.GetNumText(w));
                else
                    message = MyFormBase.LT("<co=0070FF><0></co><br>獲得しました!!",
                        p_parts.GetName());
                int[] top = DrawGetWindow(g, MyFormBase.LT("報告"), header, message, switch1_);
                bririlin.unity.ui.ResourceManager rm = system.form.FriendForm.resFriend_;
                // w2 = 30 is the reference frame. The lid changes from chest frame 1 to frame 2 at
                // frame_ 20 (w2 - 10).
                int w2 = 30;
                int chest_x = top[9] + 46;
                int chest_y = top[6] + 70;
                apdat_.resCom_.DrawSeb(g, chest_x, chest_y, 186, 0);
                int anim_frame = frame_ - (w2 - 10);
                if (anim_frame < 0)
                {
                    apdat_.resCom_.DrawSeb(g, chest_x, chest_y, 186, 1);
                }
                else
                {
                    apdat_.resCom_.DrawSeb(g, chest_x, chest_y, 186, 2);
                    // The prize rises from 0 to 25 px as anim_frame grows. It is drawn between
                    // chest frames 2 and 3, so frame 3 is layered over it.
                    int subY = bririlin.unity.graph.Graph.Easing(0, 25, 10, anim_frame, 80);
                    if (data_.type_ == 10)
                        apdat_.DrawIcon(g, chest_x - 7, chest_y - 14 - subY, data_.GetItem(), false, true);
                    if (data_.type_ == 0)
                        apdat_.DrawIcon(g, chest_x - 8, chest_y - 15 - subY, data_.GetParts(), true, true, true, true, (game.Airplane)null);
                    apdat_.resCom_.DrawSeb(g, chest_x, chest_y, 186, 3);
                    // From frame_ 38, seb 18 appears above the prize and lifts by at most 2 px,
                    // the offset being limited by ClampMax.
                    anim_frame = frame_ - (w2 + 8);
                    if (anim_frame >= 0)
                        rm.seb[18].DrawFrame(g, chest_x - 15, chest_y - 25 - 14 - 15 - main.AppData.ClampMax(
                            anim_frame, 2), rm.img, 0, -1);
                }
                // For frame_ 30 to 45, seb 4 plays frames 0 to 3, four ticks each. The sound plays
                // once, on frame 30 exactly.
                if (frame_ >= w2 && frame_ < w2 + 16)
                {
                    anim_frame = (frame_ - w2) / 4;
                    rm.seb[4].DrawFrame(g, chest_x, chest_y - 25 - 7, rm.img, anim_frame, -1);
                    if (frame_ == w2)
                        apdat_.PlaySe(6);
                }
                surface.GameView.AddTouch(2);
            }
            #endregion
            #region 勲章情報
            else if (type_ == TYPE_DECORATION_INFO)
            {
                int[] top = DrawWindow(g, 218, 186, MyFormBase.LT("勲章情報"),
                    8, 8, 8, 0, page_, list1_.Length);
                int win_x = top[9] + 10;
                int hy2 = MyFormBase.GetBoxHeaderY(top[6]);
                data.DecorationData decoInfo = apdat_.decorationData_[list1_[page_]];
                int explain_bar_height = 70;
                apdat_.DrawBox(g, top[9], top[6], top[7], top[6] + explain_bar_height);
                hy2 = top[6] + 7 + 5;
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("『 <0> 』", decoInfo.name_), 120, hy2, 2);
                hy2 += 22;
                // The explanation is laid out in the box width minus padding, within a height of
                // two 14 px lines.
                bririlin.unity.ui.TextLayout.Draw(g, decoInfo.explain_, win_x, hy2,
                    top[7] - 10 - win_x, 2 * 14, bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30),
                    4, 0);
                int win2_y = top[6] + explain_bar_height + 5;
                int win2_h = 216;
                // win2_height runs from just below the explanation box to 4 px above top[0] +
                // top[5]. win2_h, 216, is used as the case width to center it.
                int win2_height = top[0] + top[5] - win2_y - 4;
                int win2_x = top[9] + (top[10] - win2_h) / 2;
                // The case is drawn twice, with false before the decorations and true after them,
                // so the decorations sit between its two layers.
                apdat_.DrawDecoCase(g, win2_x, win2_y, win2_height, false);
                int deco_width = 34;
                int deco_height = 40;
                int deco_padding = deco_width + 4;
                int rank_num = decoInfo.GetRankMax();
                for (int i = 0; i < rank_num; i++)
                {
                    // Slots are 34 px wide with 38 px spacing, centered on x 120. For three ranks,
                    // hx is 65, 103 and 141, which puts the centers at 82, 120 and 158.
                    int hx = 120 - deco_width / 2 - (rank_num - 1) * deco_padding / 2
                        + i * deco_padding;
                    int hy = win2_y + 19;
                    // CheckAcquire counts ranks from 1, while acquireDate_ is read from 0 with the
                    // same i.
                    if (decoInfo.CheckAcquire(i + 1))
                    {
                        apdat_.DrawDecoration(g, hx + deco_width / 2, hy
                            + deco_height / 2 + 5, decoInfo, i + 1, true,
                            loopCounter_ - i * 5 - 2);
                        long acquire_date = decoInfo.acquireDate_[i];
                        // The date from GetCalendar is printed as calendar[0] on one line and
                        // calendar[1]:calendar[2] just below it, over a plate drawn in render mode
                        // 1.
                        int[] calendar = apdat_.GetCalendar(acquire_date, false);
                        hy += 5;
                        g.SetRenderMode(1, 128, 128);
                        apdat_.resDeco_.DrawSeb(g, hx + deco_width / 2, hy, 5, 1);
                        g.SetRenderMode();
                        apdat_.DrawNumImage(g, 96, string.Empty,
                            (long)calendar[0], string.Empty, hx + deco_width / 2, hy - 3 - 4, 0f, 2);
                        apdat_.DrawNumImage(g, 96, calendar[1] + ":" + calendar[2],
                            hx + deco_width / 2, hy - 3 + 3, 0f, 2);
                    }
                    else
                    {
                        // Ranks not yet acquired are drawn as rank 0 under a different render
                        // mode.
                        g.SetRenderMode(1, 0, 200);
                        apdat_.DrawDecoration(g, hx + deco_width / 2, hy + deco_height / 2 + 5,
                            decoInfo, 0, true);
                        g.SetRenderMode();
                    }
                }
                apdat_.DrawDecoCase(g, win2_x, win2_y, win2_height, true);
                string juyou_rekishi = MyFormBase.LT("受賞歴");
                int hx2 = 120;
                int hy2_2 = win2_y + win2_height - 15;
                // The caption is drawn three times in dark, offset one pixel up, left and up-left,
                // then once in near-white on top, which gives it a dark edge.
                g.SetColor(32, 32, 32);
                g.DrawString(juyou_rekishi, hx2, hy2_2 - 1, 2);
                g.DrawString(juyou_rekishi, hx2 - 1, hy2_2 - 1, 2);
                g.DrawString(juyou_rekishi, hx2 - 1, hy2_2, 2);
                g.SetColor(240, 240, 240);
                g.DrawString(juyou_rekishi, 120, win2_y + win2_height - 15, 2);
            }
            #endregion
            #region 昇格 / クリア（ドキュメント）
            else if (type_ == TYPE_RATING_UP || type_ == TYPE_ENDING)
            {
                // Unless this form is on top, nothing is drawn and no touch region is added.
                if (!apdat_.IsTopForm(this)) return;
                apdat_.DrawWindow(g, 200, 186, 0,
                    type_ == TYPE_RATING_UP
                    ? MyFormBase.LT("チーム昇格")
                    : MyFormBase.LT("クリア"));
                apdat_.DrawBox(g, 26, 46, 212, 207);
                int rank_image_index = 4;
                bririlin.unity.ui.ResourceManager rm = resEvents_[rank_image_index];
                int o_y = 48;
                int win_max_height = 73;
                int win_x = 30;
                int win_y = o_y + 2;
                int win_width = 178;
                int win_height = 80 + win_max_height;
                // The scene itself is copied from offscreen_ into a 178 by 153 area.
                g.DrawImage(offscreen_.Image, win_x, win_y, 0, 0, win_width, win_height);
                if (mode_ == 1)
                {
                    int rank_each_width = 26;
                    // There are teamRatingData_.Length - 1 badges, spaced 26 px. The first x is
                    // set so the row is centered, then moved left by half the badge width.
                    int rank_x = win_x + win_width / 2 - (apdat_.teamRatingData_.Length - 1 - 1) * rank_each_width / 2;
                    rank_x -= apdat_.resGame_.seb[6].GetBoundingRect(0)[2] / 2;
                    if (type_ == TYPE_RATING_UP)
                    {
                        // Badges with an index below save_.ints[84] + 1 are lit. With a stored 2,
                        // badges 0 to 2 are lit.
                        int team_value = (int)apdat_.save_.ints[84] + 1; // ランク配列番号
                        for (int i = 0; i < apdat_.teamRatingData_.Length - 1; i++)
                        {
                            int rank_y = win_y + 20;
                            // Each badge starts two frames after the one before it and rises 20 px
                            // as it eases in. A badge that has not started yet is skipped.
                            int rank_frame = frame_ - (i * 2);
                            if (rank_frame < 0) continue;
                            rank_y = main.Util.Easing2(rank_y, rank_y - 20,
                                12, rank_frame + 2, 60);
                            if (i < team_value)
                            {
                                apdat_.DrawSebShine(g, rank_x, rank_y,
                                    apdat_.resGame_.seb[6], 1, rank_frame - 5, 1f);
                            }
                            else
                            {
                                apdat_.DrawSebShine(g, rank_x, rank_y,
                                    apdat_.resGame_.seb[6], 0, -1, 1f);
                            }
                            rank_x += rank_each_width;
                        }
                        // From frame 18 the emblem appears. For tframe 0 to 3 it is scaled from 2
                        // down toward 0.8; after that an unscaled matrix is pushed. Its shine
                        // frame starts 5 frames later.
                        if (frame_ >= 18)
                        {
                            int tframe = frame_ - 18;
                            bririlin.unity.ui.Matrix mx = new bririlin.unity.ui.Matrix(); // 行列
                            if (tframe <= 3)
                            {
                                float scale = bririlin.unity.graph.Graph
                                    .Easing(2f, 0.8f, 3f, tframe, 80f);
                                mx.SetScale(scale, scale);
                            }
                            g.PushMatrix(mx);
                            int tframe2 = tframe - 5;
                            apdat_.DrawSebShine(g, win_x + win_width / 2,
                                win_y + 60,
                                rm.seb[9], 0, tframe2, 1f);
                            g.PopMatrix();
                        }
                    }
                    else
                    {
                        // The ending fades its image in over 15 frames and shows no badges.
                        int alpha = bririlin.unity.graph.Graph.Easing(0, 255,
                            15, frame_, 0);
                        g.SetRenderMode(1, alpha, 255 - alpha);
                        apdat_.resField_.DrawSeb(g, win_x + win_width / 2,
                            win_y + 60, 49);
                        g.SetRenderMode();
                        if (frame_ >= 18)
                        {
                            int tframe = frame_ - 18;
                            bririlin.unity.ui.Matrix mx = new bririlin.unity.ui.Matrix(); // 行列
                            if (tframe <= 3)
                            {
                                float scale = bririlin.unity.graph.Graph
                                    .Easing(2f, 0.8f, 3f, tframe, 80f);
                                mx.SetScale(scale, scale);
                            }
                            g.PushMatrix(mx);
                            int tframe2 = tframe - 5;
                            apdat_.DrawSebShine(g, win_x + win_width / 2,
                                win_y + 60,
                                apdat_.resField_.seb[6], 0, tframe2, 1f);
                            g.PopMatrix();
                        }
                    }
                }
                // In mode_ 0, a black layer over the scene fades out over 10 frames. It is skipped
                // once alpha reaches 0.
                if (mode_ == 0)
                {
                    int alpha = bririlin.unity.graph.Graph.Easing(255, 0, 10, frame_, 0);
                    if (alpha > 0)
                    {
                        g.SetRenderMode(1, alpha, 255 - alpha);
                        g.SetColor(0, 0, 0);
                        g.FillRect(win_x + 1, win_y + 1,
                            win_width - 2, win_height - 2);
                        g.SetRenderMode();
                    }
                }
                // When switch1_ is set, the animated seb 42 marker is shown near the bottom right
                // of the box.
                if (switch1_)
                {
                    apdat_.resCom_.seb[42].Frame();
                    apdat_.resCom_.seb[42].Draw(g, 203, o_y + 162,
                        apdat_.resCom_.img, -1);
                }
                surface.GameView.AddTouch(2);
            }
            #endregion
            #region 勲章を授与（ドキュメント）
            else if (type_ == TYPE_ACQUIRE_DECORATION)
            {
                if (!apdat_.IsTopForm(this)) return;
                apdat_.DrawWindow(g, 200, 170, 0,
                    MyFormBase.LT("勲章の授与式"));
                apdat_.DrawBox(g, 26, 54, 212, 199);
                data.DecorationData dc = decoration_;
                int rank_image_index = 4;
                bririlin.unity.ui.ResourceManager rm = resEvents_[rank_image_index];
                int o_y = 56;
                int win_x = 30;
                int win_y = o_y + 2;
                int win_width = 178;
                int win_height = 80;
                g.DrawImage(offscreen_.Image, win_x, win_y, 0, 0, win_width, win_height);
                if (mode_ == 1)
                {
                    // The message is revealed by a clip that grows 3 px per frame, capped at 49,
                    // so it is fully open from frame 17.
                    int mx_height = frame_ * 3;
                    if (mx_height >= 49)
                        mx_height = 49;
                    g.SetClip(28, o_y + 90, 182, mx_height);
                    string message = null;
                    if (mode_ == 1)
                    {
                        // The awarded name is for rank acquireRank_ + 1. It is logged before the
                        // message is built from it.
                        bririlin.unity.util.Log.Info(string.Empty + dc.GetName(dc.acquireRank_ + 1), null);
                        message = MyFormBase.LT("<co=60,100,200><0></co>を\n受賞しました!!", dc.GetName(dc.acquireRank_ + 1));
                    }
                    if (message != null)
                    {
                        bririlin.unity.ui.TextLayout.Draw(g, message, 28, o_y + 90,
                            182, 44, bririlin.unity.ui.Graphics.GetColorOfRGB(37, 35, 54),
                            4, 34);
                    }
                }
                if (switch1_)
                {
                    apdat_.resCom_.seb[42].Frame();
                    apdat_.resCom_.seb[42].Draw(g, 203, o_y + 138,
                        apdat_.resCom_.img, -1);
                }
                // The touch mode given to GameView depends on switch1_: 6 when it is set, 7
                // otherwise.
                if (switch1_)
                    surface.GameView.AddTouch(6);
                else
                    surface.GameView.AddTouch(7);
            }
            #endregion
            else
            {
                // Every type_ not matched above is drawn by Draw6.
                Draw6(g);
            }
        }
    }
}
