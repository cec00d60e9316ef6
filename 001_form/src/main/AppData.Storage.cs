/*
 * Draws the game's gauges, money figures, work and reinforcement icons and decorations, and keeps
 * several save-backed values up to date. UpdateGuestChara picks one guest character per six-hour
 * time slot, using save_ slots 64, 65 and lngs[7] and each character's unGuestCount_ as a back-off
 * counter. UpdateStore compares stored goods with storage capacity and builds overflowGoods_,
 * recording the overflow start in lngs[8], which GetRemainingSweepTime reads. PackElements and
 * UnpackElements convert between an Item, Parts or Airplane and one int code. DelEnchant removes
 * an enchant and places its "lost" effect according to which form is current.
 */
namespace main
{
    using System;
    using java.util;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using data;
    using form;
    using game;
    using game.field;
    using game.room;


    /**
     * アプリケーションのデータ。
     */
    public partial class AppData : SaveRecorder
    {

        /// <summary>
        /// Builds the gauge from four frames of sprite set 52, each group of five starting at
        /// attribute * 5: left cap, middle tile, right cap and fill. Sprite arrays are read with
        /// s[1] as the image index, s[2] and s[3] as the source position, s[4] and s[5] as width
        /// and height, and s[6] and s[7] as draw offsets. max must be non-zero, since the fill
        /// width divides by it.
        /// </summary>
        public void DrawAttributeGauge(Graphics g, int x, int y, int width
            , int value, int max, int attribute)
        {
            int attrIdx = attribute * 5;
            int[] s = resField_.seb[52].GetSprite(attrIdx, 0);
            // The left cap is no wider than the gauge minus its one-pixel right cap, so a narrow
            // gauge crops it.
            int leftWidth = ClampMax(width - 1, s[4]);
            g.DrawImage(resField_.img[s[1]], x, y, s[2], s[3], leftWidth
                , s[5]);
            resField_.DrawSeb(g, x + width - 1, y, 52, attrIdx + 2);
            // rx is fixed here, before x is moved, so both the track and the fill stop at the
            // right cap.
            int rx = x + width - 1;
            int lx = x + leftWidth;
            // Tiles the middle frame in strips of at most 100 pixels from the end of the left cap
            // to the right cap, cropping the last strip.
            while (lx < rx) {
                int partWidth = ClampMax(100, rx - lx);
                s = resField_.seb[52].GetSprite(attrIdx + 1, 0);
                g.DrawImage(resField_.img[s[1]], lx + s[6], y + s[7], s[2]
                    , s[3], partWidth, s[5]);
                lx += partWidth;
            }

            // The fill sits inside a one-pixel border on each side. Example: x = 10, width = 52,
            // value = 30, max = 60 gives x = 11, width = 50 and valX = 11 + 25 = 36.
            ++x;
            width -= 2;
            int valX = x + value * width / max;
            int lx2 = x;
            while (lx2 < rx) {
                int partWidth1 = ClampMax(100, rx - lx2);
                int partWidth2 = ClampMax(100, valX - lx2);
                // Each strip is cropped to whatever remains up to valX, so strips past the value
                // end draw nothing while the loop still walks to rx.
                if (partWidth2 > 0) {
                    s = resField_.seb[52].GetSprite(attrIdx + 3, 0);
                    g.DrawImage(resField_.img[s[1]], lx2 + s[6]
                        , y + s[7] + 1, s[2], s[3], partWidth2, s[5]);
                }
                lx2 += partWidth1;
            }
        }

        /// <summary>
        /// Each bonus id is one bit of calendarBonus_; bonus 3 tests mask 8.
        /// </summary>
        public bool CheckCalendarBonus(int bonusId)
        {
            return BitUtil.Check(calendarBonus_, 1 << bonusId);
        }

        public void SetCalendarBonus(int bonusId, bool enable)
        {
            if (enable)
                calendarBonus_ = BitUtil.On(calendarBonus_, 1 << bonusId);
            else
                calendarBonus_ = BitUtil.Off(calendarBonus_, 1 << bonusId);
        }

        /// <summary>
        /// Returns the start of the current six-hour guest slot in the time zone named in
        /// sysSave_.strs[9]: 06:00, 12:00 and 18:00, with hours 0 to 5 belonging to the previous
        /// day's 18:00 slot. Examples: 14:20 gives 12:00 the same day; 03:40 gives 18:00 the day
        /// before.
        /// </summary>
        public long GetLastGuestCharaTime()
        {
            JTimeZone tz = JTimeZone.GetTimeZone((string)sysSave_.strs[9]);
            JCalendar c = JCalendar.GetInstance(tz);
            c.SetTime(new JDate(GetTimeMillis()));
            int hour = c.Get(JCalendar.HOUR_OF_DAY);
            int h = hour;
            if (h < 6) {
                h = -6;
            }
            else if (h < 18) {
                h = 6;
            }
            else {
                h = 18;
            }
            // The first branch only marks hours before 6 with a negative value; this second pass
            // picks the actual slot start from the raw hour.
            if (h < 0) {
                h = -6;
            }
            else if (hour < 12) {
                h = 6;
            }
            else if (hour < 18) {
                h = 12;
            }
            else {
                h = 18;
            }

            // The -6 is moved back one day: the date drops by one and -6 + 24 gives hour 18.
            if (h < 0) {
                c.Set(JCalendar.DATE, c.Get(JCalendar.DATE) - 1);
                h += 24;
            }

            c.Set(JCalendar.MINUTE, 0);
            c.Set(JCalendar.SECOND, 0);
            c.Set(JCalendar.MILLISECOND, 0);
            c.Set(JCalendar.HOUR_OF_DAY, h);

            JDate d = c.GetTime();
            return d.GetTime();
        }

        /// <summary>
        /// Runs at most one roll per time slot, unless force is set and a guest listed in
        /// GUESTCHARAS is waiting to appear in the room. save_.ints[64] holds the current guest's
        /// character index, or -1 for none.
        /// </summary>
        public void UpdateGuestChara(bool force = false)
        {
            bool exclusion = false;
            // With force set and no pending room emphasis for the current guest, any unlocked
            // guest that is not in the room but carries flag 8 sets exclusion, which bypasses the
            // same-slot early return below.
            if (force && (int)save_.ints[64] != -1) {
                Character gc = characters_[(int)save_.ints[64]];
                if (SearchRoomObjectEmphasis(0, 8, new DataPack(gc)) == -1) {
                    for (int i = 0; i < GUESTCHARAS.Length; ++i) {
                        if (Check(GUESTCHARAS[i][1]) &&
                            !characters_[GUESTCHARAS[i][0]].isRoomAppearance_ &&
                            characters_[GUESTCHARAS[i][0]].Check(8))
                        {
                            exclusion = true;
                        }
                    }
                }
            }
            long t = GetLastGuestCharaTime();
            // Same slot, a guest already set and no exclusion: nothing changes.
            if ((long)save_.lngs[7] == t && (int)save_.ints[64] != -1 && !exclusion) {
                return;
            }
            // The slot time is stored before the next check, so a guest whose room emphasis is
            // still pending keeps the slot and is not rerolled until a later slot.
            save_.lngs[7] = (SecureLong)t;

            if ((int)save_.ints[64] != -1) {
                Character gc = characters_[(int)save_.ints[64]];
                if (SearchRoomObjectEmphasis(0, 8, new DataPack(gc)) != -1) {
                    return;
                }
            }

            // Counts every roll that reaches candidate selection.
            save_.ints[65]++;

            // 出現可能なゲストキャラを列挙する。
            Vector gcs = new Vector();
            for (int i = 0; i < GUESTCHARAS.Length; ++i) {
                if (Check(GUESTCHARAS[i][1])) {
                    gcs.AddElement(characters_[(int)GUESTCHARAS[i][0]]);
                }
            }
            // 出現可能なゲストキャラの候補を選ぶ。
            Vector ccl = new Vector();
            // Weights are indexed like gcs and default to 0, so a guest with a negative
            // unGuestCount_ cannot be drawn by weight.
            int[] ccWeights = new int[gcs.Size()];
            for (int i = 0; i < gcs.Size(); ++i) {
                Character gc = (Character)gcs.ElementAt(i);
                if (SearchRoomObjectEmphasis(0, 8, new DataPack(gc)) != -1) {
                    ccl.AddElement(gc);
                }

                if (gc.unGuestCount_ < 0) {
                    continue;
                }
                // Each roll a guest misses adds 50 to its weight: count 0 gives 100, count 2 gives
                // 200.
                ccWeights[i] = 100 + gc.unGuestCount_ * 50;
            }
            Character cc = null;
            // Guests that already have a pending room emphasis take priority and are chosen
            // uniformly. Otherwise the weighted draw runs, and a result of -1 leaves no guest.
            if (ccl.Size() > 0) {
                int ci = Util.Random(ccl.Size());
                cc = (Character)ccl.ElementAt(ci);
            }
            else {
                int ci = Util.RandomChoice(ccWeights);
                if (ci != -1) {
                    cc = (Character)gcs.ElementAt(ci);
                }
            }
            // 出ない組では不在経過回数が増える。
            for (int i = 0; i < gcs.Size(); ++i) {
                Character gc = (Character)gcs.ElementAt(i);
                // Every guest not chosen, including ones at -2, counts up, so a guest reset to -2
                // has weight 0 for its next roll and becomes drawable again after two missed
                // rolls.
                if (gc != cc) {
                    gc.unGuestCount_++;
                }
            }
            // With no pick, the previous guest still gets the -2 back-off.
            if (cc == null) {
                if ((int)save_.ints[64] != -1) {
                    Character igc = characters_[(int)save_.ints[64]];
                    igc.unGuestCount_ = -2;
                }
            }
            else {
                SetGuestChara(cc.id_, true);

                // Only guests that are not already in the room and carry flag 8 get a room
                // emphasis, which makes them preferred in later rolls.
                if (!cc.isRoomAppearance_ && cc.Check(8)) {
                    AddRoomObjectEmphasis(0, 8, new DataPack(cc));
                }

                cc.unGuestCount_ = -2;
            }
        }

        public void DrawPowerupGauge(Graphics g, int x, int y, int width
            , Character chara, int statusId)
        {
            int value = chara.powerupGauge_[statusId];
            // The stored gauge is compared against the cost times 100. Example: cost 3 gives max
            // 300, and a gauge of 150 fills half the bar.
            int max = chara.GetPowerupCost(statusId) * 100;

            DrawPowerupGauge(g, x, y, width, value, max);
        }

        /// <summary>
        /// The caps are drawn just outside the range x to x + width, so the track and fill use the
        /// full width. max must be non-zero when width is positive.
        /// </summary>
        public void DrawPowerupGauge(Graphics g, int x, int y, int width
            , int value, int max)
        {
            resCom_.DrawSeb(g, x - 1, y, RESCOM_POWERUP_GAUGE, 0);
            resCom_.DrawSeb(g, x + width, y, RESCOM_POWERUP_GAUGE, 2);

            // A zero or negative width draws only the two caps.
            if (width <= 0) {
                return;
            }

            DrawSebRepeat(g, resCom_, x, y, RESCOM_POWERUP_GAUGE, 1, width);
            // The fill is offset down one pixel and scaled as value * width / max; value 150 of
            // 300 on width 60 gives 30 pixels.
            DrawSebRepeat(g, resCom_, x, y + 1, RESCOM_POWERUP_GAUGE, 3
                , value * width / max);
        }

        public void DrawLaboMessage(Graphics g, int x, int y, HangarFloor labo)
        {
            // Draws only while a labo task is active (type_ other than -1).
            if (labo != null && labo.laboTask_.type_ != -1) {
                // 進捗
                int r = labo.laboTask_.GetProgressRatio();
                resGame_.DrawSeb(g, x - 40, y - 46, 73, 0);
                // The percent ratio becomes a value out of 1000 for the partial bar: 45 percent
                // draws 450 of 1000.
                DrawSeb(g, x - 40 + 1, y - 46 + 1, resGame_.seb[73]
                    , resGame_.img, 1, r * 1000 / 100, 1000);

                // 残り時間
                DrawNumTime(g, x + 5 + 4 + 10, y - 46
                    , labo.laboTask_.GetRemainingTime(), 4);

                resHangar_.DrawSeb(g, x, y - 35, 22);
                int moldIdx = -1;
                // Task types other than 3 and 4 draw the panel without an icon.
                if (labo.laboTask_.type_ == 3) {
                    // 調合
                    moldIdx = 0;
                }
                if (labo.laboTask_.type_ == 4) {
                    // 解析
                    moldIdx = 1;
                }
                if (moldIdx != -1) {
                    resHangar_.DrawSebAnchor(g, x, y - 35 + 6
                        , 47, moldIdx, 2);
                }
            }
        }

        public void DrawBuildMessage(Graphics g, int x, int y
            , HangarFloor floor)
        {
            // Uses the same bar and panel layout as DrawLaboMessage, but writes the floor's name
            // instead of an icon.
            if (floor != null && floor.state_ == 1) { // 工事中
                long remaining = floor.buildTimeLength_ -
                    (GetTimeMillis() - floor.buildTimeBegin_);

                // 進捗
                long ratioL = 100 - remaining * 100 / floor.buildTimeLength_;
                // Progress is the elapsed share of the build time. Example: length 600000 ms with
                // 450000 ms left gives 100 - 75 = 25 percent.
                int r = (int)ratioL;
                resGame_.DrawSeb(g, x - 40, y - 46, 73, 0);
                DrawSeb(g, x - 40 + 1, y - 46 + 1, resGame_.seb[73], resGame_.img
                    , 1, r * 1000 / 100, 1000);

                // 残り時間
                DrawNumTime(g, x + 5 + 4 + 10, y - 46, remaining, 4);

                resHangar_.DrawSeb(g, x, y - 35, 22);

                string name = floor.GetData().name_;
                g.SetColor(0, 0, 0);
                g.DrawText(name, x - 45, y - 35 + 6, 90f, 2);
            }
        }

        /// <summary>
        /// Every Parts object counts as one unit, and each item whose data has flag 512 adds the
        /// stock of all its item-table entries.
        /// </summary>
        public int GetStoreItemNum()
        {
            int n = parts_.Size();
            for (int i = 0; i < itemData_.Length; ++i) {
                if (itemData_[i] != null &&
                    itemData_[i].Check(512))
                {
                    for (int j = 0; j < itemTable_[i].Length; ++j) {
                        n += (int)itemTable_[i][j].GetStock();
                    }
                }
            }
            return n;
        }

        /// <summary>
        /// Capacity is the sum of data_[0][0] over floors in state 0 whose data has flag 4; floors
        /// in state 1 (under construction) add nothing.
        /// </summary>
        public int GetStoreItemMax()
        {
            int n = 0;

            for (int i = 0; i < hangar_.floors_.Length; ++i) {
                for (int j = 0; j < hangar_.floors_[i].Length; ++j) {
                    HangarFloor f = hangar_.floors_[i][j];
                    // Null slots and floors not in state 0 are skipped.
                    if (f == null || f.state_ != 0) {
                        continue;
                    }

                    FloorData fd = f.GetData();
                    if (fd.Check(4)) {
                        n += fd.data_[0][0];
                    }
                }
            }

            return n;
        }

        /// <summary>
        /// Stores the current count in ints[67] and the capacity in ints[68], then rebuilds
        /// overflowGoods_ with the goods that would be removed to get back to capacity. Returns
        /// true only on the call that first crosses over capacity.
        /// </summary>
        public bool UpdateStore()
        {
            bool exceed = false;
            save_.ints[67] = (SecureInt)GetStoreItemNum();
            save_.ints[68] = (SecureInt)GetStoreItemMax();
            // ints[69] latches the over-capacity state, and lngs[8] records when it began, which
            // GetRemainingSweepTime reads. Later calls while still over capacity do not reset the
            // time.
            if ((int)save_.ints[69] == 0 && (int)save_.ints[67] > (int)save_.ints[68]) {
                save_.ints[69] = (SecureInt)1;
                save_.lngs[8] = (SecureLong)GetTimeMillis();
                exceed = true;
            }
            // Back within capacity, the latch is cleared so the next overflow stamps a fresh time.
            if ((int)save_.ints[69] == 1 && (int)save_.ints[67] <= (int)save_.ints[68]) {
                save_.ints[69] = (SecureInt)0;
            }
            // The list is cleared on every call, so it stays empty whenever the store is within
            // capacity.
            overflowGoods_.RemoveAllElements();
            if ((int)save_.ints[67] > (int)save_.ints[68]) {
                Vector il = new Vector();
                for (int i = 0; i < itemData_.Length; ++i) {
                    ItemData id = itemData_[i];
                    if (id != null && id.Check(512)) {
                        for (int j = 0; j < itemTable_[id.id_].Length; ++j) {
                            Item item = itemTable_[id.id_][j];
                            if (item.GetStock() <= 0) {
                                continue;
                            }

                            // The sort key puts lower rank first, then the cheaper price. Example:
                            // rank 2 at price 35000 gives 20000350.
                            int index = item.GetRank() * 10000000 +
                                (int)item.GetPurchasePrice() / 100;
                            // Items outside category 2, and the item whose id is in ints[117], get
                            // 1000000000 so they sort after ordinary goods.
                            if (item.GetCategoryId() != 2) {
                                index = 1000000000;
                            }
                            if (item.id_ == (int)save_.ints[117]) {
                                index = 1000000000;
                            }

                            il.AddElement(new int[] { item.id_, index });
                        }
                    }
                }
                for (int i = 0; i < parts_.Size(); ++i) {
                    Parts p = (Parts)parts_.ElementAt(i);
                    // Parts use their data value in place of rank. Any part that is the target of
                    // an active labo task gets int.MaxValue and sorts last.
                    int index = p.GetData().GetValue() * 10000000 +
                        (int)(p.GetPurchasePrice() / 100);
                    for (int j = 0; j < hangar_.floors_.Length; ++j) {
                        for (int k = 0; k < hangar_.floors_[j].Length; ++k) {
                            if (hangar_.floors_[j][k] != null &&
                                hangar_.floors_[j][k].laboTask_ != null)
                            {
                                LaboTask t = hangar_.floors_[j][k].laboTask_;
                                if (t.type_ != -1 && t.target_.data_ == p) {
                                    index = int.MaxValue;
                                }
                            }
                        }
                    }

                    // Parts ids are offset by 1000 so they can share the list with
                    // item ids; this assumes item ids stay below that value.
                    il.AddElement(new int[] { 1000 + i, index });
                }

                // バブルソート
                for (int i = 0; i < il.Size() - 1; ++i) {
                    // Ascending bubble sort on the key, so the cheapest, lowest-ranked goods come
                    // first. Equal keys keep their order, since only strictly greater neighbours
                    // swap.
                    for (int j = il.Size() - 1; j > i; --j) {
                        int[] a = (int[])il.ElementAt(j - 1);
                        int[] b = (int[])il.ElementAt(j);
                        if (a[1] > b[1]) {
                            Util.ArrayChange(il, j - 1, j);
                        }
                    }
                }

                // Number of units over capacity still to cover.
                int num = (int)save_.ints[67] - (int)save_.ints[68];
                for (int i = 0; i < il.Size(); ++i) {
                    int[] v = (int[])il.ElementAt(i);
                    Item item = null;
                    Parts parts = null;
                    if (v[0] < 1000) {
                        item = items_[v[0]];
                    }
                    else {
                        parts = (Parts)parts_.ElementAt(v[0] - 1000);
                    }

                    int e = 0;
                    if (item != null) {
                        // An item covers up to its whole stock but no more than what is still
                        // needed; a part always covers one unit.
                        e = (int)ClampMax(item.GetStock(), num);
                    }
                    else {
                        e = 1;
                    }

                    DataPack d = new DataPack();
                    if (item != null) {
                        d.Init(new Item(item));
                    }
                    else {
                        d.Init(parts);
                    }
                    // The option on each entry carries how many units of it are counted as
                    // overflow.
                    d.SetOption(e);
                    overflowGoods_.AddElement(d);

                    num -= e;
                    if (num <= 0) {
                        break;
                    }
                }
            }

            return exceed;
        }

        public void DrawMoney(Graphics g, int x, int y, int value)
        {
            DrawMoney(g, x, y, value, 17);
        }

        public int DrawMoney(Graphics g, int x, int y, int value, int anchor)
        {
            return DrawMoney(g, x, y, value, anchor, 23);
        }

        public int DrawMoney(Graphics g, int x, int y, int value, int anchor
            , int seb)
        {
            return DrawMoney(g, x, y, value, anchor, seb, true);
        }

        /// <summary>
        /// Draws digits from sprite set seb, with a yen mark first when yenMark is set, and returns
        /// the x where the digits begin. drawMoney_tmp1 and drawMoney_tmp2 are shared buffers, so
        /// each call overwrites the last result. A value of 0 yields no digits and only the yen
        /// mark.
        /// </summary>
        public int DrawMoney(Graphics g, int x, int y, int value, int anchor
            , int seb, bool yenMark)
        {
            int w = 0;
            if (yenMark) {
                w = 9;
            }
            int drawMoney_n = 0;
            int drawMoney_i = 0;
            int drawMoney_v = value;
            // Digits are produced lowest first, with a comma marker before every fourth digit.
            // Example: 1234567 fills the buffer in reverse as 765,432,1.
            while (drawMoney_v != 0) {
                if (drawMoney_n > 0 && drawMoney_n % 3 == 0) {
                    drawMoney_tmp1[drawMoney_i++] = ',';
                }

                drawMoney_tmp1[drawMoney_i] = '0' + drawMoney_v % 10;
                drawMoney_v /= 10;
                ++drawMoney_n;
                ++drawMoney_i;
            }
            // Reversing gives the display order, 1,234,567 in the example.
            for (int i = 0; i < drawMoney_i; ++i) {
                drawMoney_tmp2[i] =
                    drawMoney_tmp1[drawMoney_i - i - 1];
            }
            // Commas add no width; they are drawn over the following digit. The example is 9 + 7 *
            // 8 = 65 pixels wide.
            w += drawMoney_n * 8;

            // Only the first matching bit applies: 2 centres and 4 right-aligns horizontally,
            // while 32 and 64 move up 5 or 10 pixels and are ignored whenever 2 or 4 is set.
            if ((anchor & 2) != 0) {
                x -= w / 2;
            }
            else if ((anchor & 4) != 0) {
                x -= w;
            }
            else if ((anchor & 32) != 0) {
                y -= 5;
            }
            else if ((anchor & 64) != 0) {
                y -= 10;
            }

            // Frame 11 is the yen mark, 11 pixels wide, and the returned x starts after it.
            if (yenMark) {
                resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, 11, -1);
                x += 11;
            }

            int sumX = x;

            bool comma = false;
            for (int i = 0; i < drawMoney_i; ++i) {
                char c = (char)drawMoney_tmp2[i];
                // A comma marker only sets a flag; the comma (frame 10) is drawn two pixels left
                // of the next digit, without advancing x.
                if (c == ',') {
                    comma = true;
                    continue;
                }
                resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, c - '0', -1);
                if (comma) {
                    resCom_.seb[seb].DrawFrame(g, x - 2, y, resCom_.img, 10, -1);
                    comma = false;
                }
                x += 8;
            }
            return sumX;
        }

        public int DrawArmsShotNum(Graphics g, int x, int y, int shots)
        {
            return DrawArmsShotNum(g, x, y, shots, 17);
        }

        /// <summary>
        /// Draws a 14-by-12 badge anchored at x, y and returns its width. The local coordinate
        /// begin and end calls must stay paired.
        /// </summary>
        public int DrawArmsShotNum(Graphics g, int x, int y, int shots
            , int anchor)
        {
            g.BeginLocalCoordination(ref x, ref y);

            int width = 6;
            width += 8;
            int[] p = Graphics.GetAnchorPosition
                (x, y, width, 12, anchor);
            resCom_.DrawSeb(g, p[0], p[1], 39, 10);
            p[0] += 6;
            // Counts below 10 use digit images; 10 and above use pre-made frames starting at 20,
            // so 12 shots draws frame 22.
            if (shots < 10) {
                DrawNumImage(g, 39, shots, p[0], p[1], 0, 0);
            }
            else {
                resCom_.DrawSeb(g, p[0], p[1], 39, 20 + shots - 10);
            }

            g.EndLocalCoordination();

            return width;
        }

        /// <summary>
        /// hours[0] is the minimum in hours; a second entry adds a random number of whole minutes
        /// across the span. Example: {2, 4} gives 7200000 ms plus Util.Random(120) minutes. A
        /// single entry or an empty span returns the minimum exactly.
        /// </summary>
        public static long GetRandomTime(int[] hours)
        {
            long ret = hours[0] * 60 * 60 * 1000;

            int r = 0;
            if (1 < hours.Length) {
                r = (hours[1] - hours[0]) * 60;
            }
            if (r > 0) {
                ret += Util.Random(r) * 60 * 1000;
            }

            return ret;
        }

        public void DrawWorkInfo(Graphics g, int x, int y, HangarFloor floor)
        {
            DrawWorkInfo(g, x, y, floor, 17);
        }

        /// <summary>
        /// The icon and gauge share a 47-by-16 box placed by the anchor.
        /// </summary>
        public void DrawWorkInfo(Graphics g, int x, int y, HangarFloor floor
            , int anchor)
        {
            int[] p = Graphics.GetAnchorPosition(x, y, 47, 16, anchor);
            x = p[0];
            y = p[1];

            if (floor.state_ == 1) { // 工事中
                // The construction ratio is clamped to 0..100, so a build running past its length
                // shows a full gauge.
                int r = (int)Clamp((GetTimeMillis() - floor.buildTimeBegin_)
                    * 100 / floor.buildTimeLength_, 0, 100);
                resGame_.DrawSeb(g, x, y, 55, floor.GetWorkIcon());
                int gx = x + 21;
                int gy = y + 8;
                DrawWorkGauge(g, gx, gy, 26, r, 100);
            }
            else { // ラボ
                // With no labo task active, nothing is drawn.
                if (floor.laboTask_.type_ == -1) {
                    return;
                }

                int r = floor.laboTask_.GetProgressRatio();
                resGame_.DrawSeb(g, x, y, 55, floor.GetWorkIcon());
                int gx = x + 21;
                int gy = y + 8;
                DrawWorkGauge(g, gx, gy, 26, r, 100);
            }
        }

        /// <summary>
        /// Draws 2-pixel caps at both ends, a track of width - 4 between them and a fill inset two
        /// pixels down. Example: width 26 gives a 22-pixel track, and value 50 of 100 fills 11
        /// pixels.
        /// </summary>
        public void DrawWorkGauge(Graphics g, int x, int y, int width
            , int value, int max)
        {
            int gw = width - 4;
            resGame_.DrawSeb(g, x, y, 56, 0);
            DrawSebRepeat(g, resGame_, x + 2, y, 56, 1, gw);
            resGame_.DrawSeb(g, x + width - 2, y, 56, 2);
            // A zero or negative max draws the empty track and skips the division.
            if (max > 0) {
                gw = value * gw / max;
                if (gw > 0) {
                    DrawSebRepeat(g, resGame_, x + 2, y + 2, 56, 3, gw);
                }
            }
        }

        /// <summary>
        /// Allows six hours (21600000 ms) from the overflow time in lngs[8], never below 0.
        /// Example: an overflow two hours ago leaves 14400000 ms.
        /// </summary>
        public long GetRemainingSweepTime()
        {
            long remain = 6 * 60 * 60 * 1000 -
                (GetTimeMillis() - (long)save_.lngs[8]);
            return ClampMin(remain, 0);
        }

        /// <summary>
        /// A positive bonus adds a blinking glow behind the slot and changes the render mode for
        /// the slot frame; a negative bonus changes the render mode for the material instead. Each
        /// mode change is reset before the next step.
        /// </summary>
        public void DrawReinforceSlot(Graphics g, int x, int y
            , Parts.ReinforceSlot slot)
        {
            if (slot.bonus_ > 0) {
                // The glow grows one step per 20 bonus points, capped at four steps: bonus 10
                // gives frame 60, 45 gives 64, 100 gives 72. The loop counter adds 0 or 1,
                // alternating every two ticks.
                int effIdx = 60 +
                    Clamp(slot.bonus_ / 20 - 1, 0, 3) * 4;
                resCom_.DrawSeb(g, x + 7, y + 14, 156
                    , effIdx + FormManager.GetInstance().loopCounter_ / 2 % 2);
            }

            if (slot.bonus_ > 0) {
                g.SetRenderMode(1, 128, 128);
            }

            // Frame 0 + type is an empty slot and 10 + type a filled one.
            resCom_.DrawSeb(g, x, y, 85, (slot.itemId_ == -1 ? 0 : 10) +
                slot.type_);

            if (slot.bonus_ > 0) {
                g.SetRenderMode();
            }

            if (slot.bonus_ < 0) {
                g.SetRenderMode(0, 128, 0);
            }

            DrawReinforceMaterial(g, x, y, slot, slot.itemId_, slot.quality_);

            if (slot.bonus_ < 0) {
                g.SetRenderMode();
            }
        }

        public void DrawReinforceSlot(Graphics g, int x, int y, Parts.ReinforceSlot slot
            , Item item)
        {
            if (item != null) {
                DrawReinforceSlot(g, x, y, slot, item.GetItemId(),
                    item.GetQuality());
            }
            else {
                DrawReinforceSlot(g, x, y, slot, -1, 0);
            }
        }

        public void DrawReinforceMaterial(Graphics g, int x, int y, Parts.ReinforceSlot slot
            , Item item)
        {
            if (item != null) {
                DrawReinforceMaterial(g, x, y, slot, item.GetItemId(),
                    item.GetQuality());
            }
            else {
                DrawReinforceMaterial(g, x, y, slot, -1, 0);
            }
        }

        /// <summary>
        /// Same layout as the slot-based overload but without the bonus glow or render modes, for a
        /// previewed itemId and quality.
        /// </summary>
        public void DrawReinforceSlot(Graphics g, int x, int y, Parts.ReinforceSlot slot
            , int itemId, int quality)
        {
            resCom_.DrawSeb(g, x, y, 85, (itemId == -1 ? 0 : 10) +
                slot.type_);

            DrawReinforceMaterial(g, x, y, slot, itemId, quality);
        }

        /// <summary>
        /// itemId -1 means an empty slot and draws nothing. Slot type 0 draws the item icon as is;
        /// other types clip the icon to the shape of frame 20 of set 85.
        /// </summary>
        public void DrawReinforceMaterial(Graphics g, int x, int y, Parts.ReinforceSlot slot
            , int itemId, int quality)
        {
            if (itemId == -1) {
                return;
            }
            ItemData data = itemData_[itemId];
            if (slot.type_ == 0) {
                resCom_.DrawSeb(g, x, y, 9, data.icon_);
            }
            else {
                // The clip shape is drawn between the clip begin and end calls, the icon after,
                // and the clip is cleared so later drawing is not masked.
                g.SetFigureClipBegin(true);
                resCom_.DrawSeb(g, x, y, 85, 20);
                g.SetFigureClipEnd();
                resCom_.DrawSeb(g, x, y, 9, data.icon_);
                g.ClearFigureClip();
            }
        }

        /// <summary>
        /// Removes only the first enchant whose skill matches; returns false when none matches.
        /// </summary>
        public bool DelEnchant(Fighter fighter, int skillId)
        {
            for (int i = 0; i < fighter.enchants_.Size(); ++i) {
                Fighter.Enchant fe = (Fighter.Enchant)fighter.enchants_
                    .ElementAt(i);
                if (fe.skillId_ == skillId) {
                    return DelEnchant(fighter, fe);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false and shows nothing if the fighter did not remove the enchant. Otherwise it
        /// places the enchant-lost effect using the field status box or the battle effect position.
        /// </summary>
        public bool DelEnchant(Fighter fighter, Fighter.Enchant enchant)
        {
            bool b = fighter.DelEnchant(enchant);
            if (!b) {
                return b;
            }

            FormManager fm = FormManager.GetInstance();
            int x = 0;
            int y = 0;
            int th = 0;
            int sorting = 0;
            int fukidashiMargin = 0;
            FieldUnit u = fighter.unit_;
            Fighter renderFighter = fighter;
            Viewport view = null;

            // On the field the effect is centred on the unit's status box, with a high sort value
            // and no fighter to render.
            if (fm.GetCurrentForm() == frmField_) {
                FieldForm frm = frmField_;
                StatusBox box = u.GetStatusBox();
                x = box.x_ + box.GetWidth() / 2;
                y = box.GetHeight() / 2;
                th = 0;
                sorting = 200000;
                fukidashiMargin = th - 27;
                view = frm.viewScreen_;
                renderFighter = null;
            }
            else {
                BattleForm frm = frmBattle_;
                renderFighter = frm.GetRenderFighter(u);
                int[] pt = frm.GetEffectPosition(u);
                // With no effect position in battle, the enchant stays removed and the call still
                // reports success, with no effect shown.
                if (pt == null) {
                    return true;
                }
                x = pt[0];
                y = pt[1];
                th = pt[2];
                sorting = pt[3];
                fukidashiMargin = th - 27;
                view = frm.GetEffectView(u);
                // In battle state 5 the speech-bubble margin is pushed far off; units of group
                // type 1 use their token's bubble point and a margin measured from their map cell;
                // the active unit uses its own fighter's bubble point raised 10 pixels.
                if (frm.state_ == 5) {
                    fukidashiMargin = th - 10000;
                }
                else if (u.GetGroupType() == 1) {
                    pt = u.token_.GetFukidashiPosition();
                    x = pt[0];
                    y = pt[1];
                    th = pt[2];
                    pt = frm.GetBattleMapUnitPosition(u);
                    fukidashiMargin = y - frm.unitCells_[u.index_][1] - BattleForm.CELL_H;
                }
                else if (frm.activeUnit_ == u) {
                    pt = u.fighter_.GetFukidashiPosition();
                    x = pt[0];
                    y = pt[1];
                    th = pt[2] - 10;
                    fukidashiMargin = th - 60;
                }
            }
            // An enchant with neither a skill nor an item id shows effect id -1.
            int id = -1;
            if (enchant.skillId_ != -1) {
                id = enchant.skillId_;
            }
            else if (enchant.itemId_ != -1) {
                // Item-based enchants are offset by 1000 so their ids do not collide
                // with skill ids.
                id = 1000 + enchant.itemId_;
            }
            AddEffectEnchantLost(view, renderFighter, x, y, th, sorting, id,
                fukidashiMargin, 0, 0, 0);
            return true;
        }

        public int GetStaminaRatio()
        {
            return 100;
        }

        /// <summary>
        /// Enabling recalculates the store at once, so the count, capacity and overflow list
        /// reflect the current goods.
        /// </summary>
        public void SetUpdateStore(bool enable)
        {
            updateStoreEnable_ = enable;
            if (enable) {
                UpdateStore();
            }
        }

        /// <summary>
        /// Decodes a code made by PackElements and fills only the fields the code sets. Kind 0
        /// builds an Item, 1 a Parts and 2 an Airplane; other kinds and -1 return null. A quality
        /// or attribute stored as -1 keeps the new object's default.
        /// </summary>
        public DataPack UnpackElements(int value)
        {
            int[] pe = UnpackElementsInfo(value);
            if (pe == null) {
                return null;
            }

            if (pe[0] == 0) {
                Item i = new Item(itemData_[pe[3]]);
                if (pe[2] != -1) {
                    i.SetQuality(pe[2]);
                }
                return new DataPack(i);
            }
            if (pe[0] == 1) {
                Parts p = new Parts(partsData_[pe[3]]);
                if (pe[2] != -1) {
                    p.SetQuality(pe[2]);
                }
                if (pe[1] != -1) {
                    p.SetAttribute(pe[1], true);
                }
                return new DataPack(p);
            }
            if (pe[0] == 2) {
                Airplane a = new Airplane(airplaneData_[pe[3]]);
                if (pe[2] != -1) {
                    a.SetQuality(pe[2]);
                }
                return new DataPack(a);
            }
            return null;
        }

        /// <summary>
        /// Each field is stored plus one so that -1 packs as 0: the kind is in bits 24 to 27, the
        /// attribute in bits 20 to 23, the quality in bits 16 to 19 and the data id in the low 16
        /// bits. Example: a part with attribute 2, quality 4 and model 42 packs as 2&lt;&lt;24 |
        /// 3&lt;&lt;20 | 5&lt;&lt;16 | 42. Unknown DataPack types return -1.
        /// </summary>
        public int PackElements(DataPack data)
        {
            if (data.type_ == 10) {
                Item i = data.GetItem();
                // Items carry no attribute bits, so unpacking reads their attribute as -1.
                return 1 << 24 |
                    (sbyte)(i.GetQuality() + 1) << 16 |
                    i.GetItemId();
            }
            if (data.type_ == 0) {
                Parts i = data.GetParts();
                return 2 << 24 |
                    (sbyte)(i.attribute_ + 1) << 20 |
                    (sbyte)(i.quality_ + 1) << 16 |
                    i.modelId_;
            }
            if (data.type_ == 2) {
                Airplane i = data.GetPlane();
                return 3 << 24 |
                    (sbyte)(i.quality_ + 1) << 16 |
                    i.modelId_;
            }

            return -1;
        }

        public DataPack UnpackElements(int value, int randomQualityBonus, int randomAttributePriority)
        {
            return UnpackElements(value, randomQualityBonus, randomAttributePriority, -1);
        }

        /// <summary>
        /// Like the one-argument overload, but a part or plane with no stored quality gets a random
        /// one using randomQualityBonus. A part with no stored attribute gets a random attribute,
        /// passing randomAttributeRatio as well when it is not -1. Items ignore the random
        /// arguments.
        /// </summary>
        public DataPack UnpackElements(int value, int randomQualityBonus, int randomAttributePriority, int randomAttributeRatio)
        {
            int[] pe = UnpackElementsInfo(value);
            if (pe == null)
                return null;

            if (pe[0] == 0) {
                Item i = new Item(itemData_[pe[3]]);
                if (pe[2] != -1) {
                    i.SetQuality(pe[2]);
                }
                return new DataPack(i);
            }
            if (pe[0] == 1) {
                Parts p = new Parts(partsData_[pe[3]]);
                if (pe[2] != -1) {
                    p.SetQuality(pe[2]);
                }
                else {
                    p.SetRandomQuality(randomQualityBonus);
                }
                if (pe[1] != -1) {
                    p.SetAttribute(pe[1], true);
                }
                else if (randomAttributeRatio != -1) {
                    p.SetRandomAttribute(randomAttributePriority, randomAttributeRatio);
                }
                else {
                    p.SetRandomAttribute(randomAttributePriority);
                }
                return new DataPack(p);
            }
            if (pe[0] == 2) {
                Airplane a = new Airplane(airplaneData_[pe[3]]);
                if (pe[2] != -1) {
                    a.SetQuality(pe[2]);
                }
                else {
                    a.SetRandomQuality(randomQualityBonus);
                }
                return new DataPack(a);
            }
            return null;
        }

        /// <summary>
        /// Returns kind, attribute, quality and data id, each field decoded minus one. The returned
        /// array is the shared _unpackElements_result, so its contents change on the next call.
        /// </summary>
        public int[] UnpackElementsInfo(int value)
        {
            if (value == -1) {
                return null;
            }
            int[] r = _unpackElements_result;
            r[0] = ((value >> 24) & 15) - 1;
            r[1] = ((value >> 20) & 15) - 1;
            r[2] = ((value >> 16) & 15) - 1;
            r[3] = value & 65535;

            if (r[0] == 0 || r[0] == 1 || r[0] == 2) {
                return r;
            }
            return r;
        }

        /// <summary>
        /// Sums acquireRank_ over every non-null decoration entry.
        /// </summary>
        public int GetAcquireDecorations()
        {
            int totalRank = 0;
            for (int i = 0; i < decorationData_.Length; ++i) {
                if (decorationData_[i] != null) {
                    totalRank += decorationData_[i].acquireRank_;
                }
            }
            return totalRank;
        }

        public void UpdateAcquireDecoration()
        {
            // Nothing is refreshed until the quest flag is set and save_.ints[80] is positive.
            if (!Check(FLAG_QUEST) || (int)save_.ints[80] <= 0) {
                return;
            }

            for (int i = 0; i < decorationData_.Length; ++i) {
                DecorationData dec = decorationData_[i];
                if (dec == null) {
                    continue;
                }

                dec.UpdateAcquireTerms();
            }
        }

        /// <summary>
        /// Same gate as UpdateAcquireDecoration, then true if any decoration has acquireOk_ set.
        /// </summary>
        public bool CheckAcquireDecoration()
        {
            if (!Check(FLAG_QUEST) || (int)save_.ints[80] <= 0) {
                return false;
            }

            for (int i = 0; i < decorationData_.Length; ++i) {
                DecorationData dec = decorationData_[i];
                if (dec == null) {
                    continue;
                }

                if (dec.acquireOk_) {
                    return true;
                }
            }
            return false;
        }


        public void DrawDecoration(Graphics g, int x, int y, DecorationData deco
            , int rank)
        {
            DrawDecoration(g, x, y, deco, rank, false, -1);
        }

        public void DrawDecoration(Graphics g, int x, int y, DecorationData deco
            , int rank, bool ribbon)
        {
            DrawDecoration(g, x, y, deco, rank, ribbon, -1);
        }

        /// <summary>
        /// Local coordinates are ended in a finally block, so they are restored even if drawing
        /// throws.
        /// </summary>
        public void DrawDecoration(Graphics g, int x, int y, DecorationData deco
            , int rank, bool ribbon, int shineFrame)
        {
            g.BeginLocalCoordination(ref x, ref y);

            try {
                // The rank picks the image, clamped to the array: rank 0 and rank 1 both use the
                // first image, and with three images rank 5 uses the third.
                int iconId = deco.images_
                    [Clamp(rank - 1, 0, deco.images_.Length - 1)];
                // Rank 0 never shines and never gets a ribbon.
                if (rank == 0) {
                    shineFrame = -1;
                }
                if (ribbon && rank > 0) {
                    resDeco_.DrawSeb(g, x, y, 1, iconId);
                }

                DrawSebShine(g, x, y, resDeco_.seb[0], iconId, shineFrame);
            }
            finally {
                g.EndLocalCoordination();
            }
        }

        /// <summary>
        /// Draws the frame, then, when shineFrame is 0 or more, adds a bright vertical band that
        /// sweeps left to right over each sprite of the frame in a 40-frame cycle. Render mode is
        /// restored after each band.
        /// </summary>
        public void DrawSebShine(Graphics g, float x, float y, Seb seb
            , int frame, int shineFrame, float shineScale = 1f)
        {
            ResourceManager res = seb.GetManager();

            g.BeginLocalCoordination(ref x, ref y);

            seb.DrawFrame(g, x, y, res.img, frame, -1);
            if (shineFrame >= 0) {
                short[] br = seb.GetBoundingRect(frame);
                int d = br[2];

                // The band moves d / 20 pixels per frame, at least 2, where d is element 2 of the
                // frame's bounding rect. Example: d = 100 gives step 5.
                int step = ClampMin(d / 20, 2);

                foreach (int[] sprite in seb.GetSprites(frame)) {
                    if (sprite[1] < 0) {
                        continue;
                    }

                    // With step 5, shineFrame 43 puts the band at 15 pixels, and with a scale of 1
                    // it ends at 20. The end is limited to the sprite's width minus one, so once
                    // the band passes the right edge its width is 0 or less and nothing is drawn.
                    int shineL = shineFrame % 40 * step;
                    int shineR = Clamp(shineL + (int)(step * shineScale)
                                       , 0, sprite[4] - 1);
                    if (shineL < 0) { shineL = 0; }
                    int shineWidth = shineR - shineL;

                    if (shineWidth > 0) {
                        g.SetRenderMode(1, 255, 255);
                        g.DrawImage
                            (res.img[sprite[1]],
                             x + sprite[6] + shineL,
                             y + sprite[7],
                             sprite[2] + shineL,
                             sprite[3],
                             shineWidth, sprite[5]);
                        g.SetRenderMode(0, 255, 0);
                    }
                }
            }

            g.EndLocalCoordination();
        }

        /// <summary>
        /// The case is drawn in two passes that work out the same bottom edge: front false draws
        /// the top and the tiled body, and front true draws the bottom and the overlays.
        /// </summary>
        public void DrawDecoCase(Graphics g, int x, int y, int height
            , bool front)
        {
            int ch = 108;
            int by = y;
            if (!front) {
                resDeco_.DrawSeb(g, x, y, 2, 0);
            }
            // The body runs from 61 pixels below the top to 25 above the bottom, in strips of at
            // most 45 pixels. Example: y = 0 and height 200 give strips of 45, 45 and 24 ending at
            // 175. A height under 86 leaves no body.
            int bottom = y + height - 25;
            y = ClampMax(y + 61, bottom);
            while (y < bottom) {
                int ph = ClampMax(45, bottom - y);
                // The front pass runs the same loop without drawing, only so y reaches the bottom
                // edge.
                if (!front) {
                    foreach (int[] s in resDeco_.seb[2].GetSprites(1)) {
                        g.DrawImage(resDeco_.img[s[1]],
                            x + s[6], y + s[7],
                            s[2], s[3], s[4], ph);
                    }
                }
                y += ph;
            }
            // The overlays use frame 0 of set 3 at the original top and frame 1 at x + 108 on the
            // bottom edge, drawn in a different render mode that is reset afterwards.
            if (front) {
                resDeco_.DrawSeb(g, x, y, 2, 2);
                g.SetRenderMode(1, 128, 255);
                resDeco_.DrawSeb(g, x, by, 3, 0);
                resDeco_.DrawSeb(g, x + ch, y, 3, 1);
                g.SetRenderMode();
            }
        }
    }
}
