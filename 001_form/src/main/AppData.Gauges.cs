/*
 * Holds save-state bookkeeping and HUD drawing helpers on the shared AppData object. The
 * bookkeeping side reads and writes bit flags and counters in save_, builds an error log capped in
 * length inside sysSave_, and reads an ending flag from sysSave_.bins[1]. The drawing side renders
 * gauges, numbers and money from sprite frames in resCom_ through DrawSeb and DrawSebRepeat.
 * Several methods return a reused result array (GetDurabilityGauge, GetLayerRange, DrawMoney,
 * DrawLayout), so callers must read it before the next call to the same method. Methods that call
 * BeginLocalCoordination pair it with EndLocalCoordination, and DrawPayloadGauge does so in a
 * finally block so its early return still restores the context.
 */
using game;
using game.field;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using form;
using java.lang;
using java.util;
using System.Linq;

namespace main {
    public partial class AppData : SaveRecorder {
        /// <summary>
        /// Removes every entry in objects_ whose element 1 equals the viewport id. A null view
        /// matches entries tagged -1.
        /// </summary>
        public void ClearEffect3D(Viewport view) {
            int cnt = -1;
            if (view != null) {
                cnt = view.id_;
            }
            // Walks backwards so that RemoveElementAt shifts only entries that have already been
            // checked, and no entry is skipped.
            for (int i = objects_.Size() - 1; 0 <= i; i--) {
                int[] obj = (int[])objects_.ElementAt(i);
                if (obj[1] == cnt) {
                    objects_.RemoveElementAt(i);
                }
            }

        }

        /// <summary>
        /// Removes every entry in objects_ whose element 2 equals this fighter's id. It uses the
        /// same backward walk as the Viewport overload.
        /// </summary>
        public void ClearEffect3D(Fighter fighter) {
            for (int i = objects_.Size() - 1; 0 <= i; i--) {
                int[] obj = (int[])objects_.ElementAt(i);
                if (obj[2] == fighter.id_) {
                    objects_.RemoveElementAt(i);
                }
            }

        }

        /// <summary>
        /// Appends to the log kept in sysSave_.strs[5] and keeps only the newest MAX_LENGTH
        /// characters by cutting from the front. Any exception from saving is swallowed, so logging
        /// never throws to the caller.
        /// </summary>
        public void AddErrorLog(string log) {
            sysSave_.strs[5] = sysSave_.strs[5] + log;
            int MAX_LENGTH = 10240;
            if (sysSave_.strs[5].Length() > MAX_LENGTH) {
                sysSave_.strs[5] = sysSave_.strs[5].SubstringJ(sysSave_.strs[5].Length() - MAX_LENGTH);
            }

            // The save runs after trimming, so the stored log never exceeds 10240 characters.
            try {
                base.SaveSystem();
            }

            catch (System.Exception) {
            }

        }

        /// <summary>
        /// Resets takeEnding_ to false first, so a missing or empty bins[1] leaves the flag cleared
        /// instead of keeping an earlier value.
        /// </summary>
        public void InitTakeData() {
            takeEnding_ = false;
            if (sysSave_ == null || sysSave_.bins == null || sysSave_.bins[1] == null || sysSave_.bins[1].Length == 0) {
                return;
            }

            java.io.ByteArrayInputStream bis = null;
            try {
                bis = new java.io.ByteArrayInputStream(sysSave_.bins[1]);
                // bins[1] holds the serialized boolean, and only its first value is read.
                takeEnding_ = bririlin.unity.util.StreamUtil.ReadBoolean(bis);
            } finally {
                if (bis != null) {
                    bis.Close();
                }
                bis = null;
            }
        }

        public void SaveTakeData() {
            java.io.ByteArrayOutputStream bOut = null;
            try {
                bOut = new java.io.ByteArrayOutputStream();
                bririlin.unity.util.StreamUtil.WriteBoolean(bOut, takeEnding_);
            } finally {
                if (bOut != null) {
                    bOut.Close();
                }
                bOut = null;
            }
        }

        /// <summary>
        /// The flag only ever moves from false to true. A call with clear=false, or with the flag
        /// already set, changes nothing and skips the save.
        /// </summary>
        public void UpdateTakeData(bool clear) {
            bool save = false;
            if (clear) {
                if (!takeEnding_) {
                    takeEnding_ = clear;
                    save = true;
                }

            }

            if (save) {
                SaveTakeData();
            }

        }

        /// <summary>
        /// Tests whether any bit of the mask is set in the flag word save_.lngs[0].
        /// </summary>
        public bool Check(long bit) {
            return ((long)save_.lngs[0] & bit) != 0L;
        }

        /// <summary>
        /// Sets the mask bits in save_.lngs[0], then runs side effects for specific flags:
        /// FLAG_CUSTOM_SHOP can reveal parts, and FLAG_ARENA seeds the arena score.
        /// </summary>
        public void On(long bit) {
            SecureLong[] lngs = save_.lngs;
            lngs[0] = (SecureLong)((long)lngs[0] | bit);

            if ((bit & FLAG_CUSTOM_SHOP) != 0) {
                // Only non-arms parts in state 0 that carry an appearance term are candidates. A
                // part is passed to Find(false) only when both its acquire check and its
                // appearance check pass, and a failure in Find is ignored so the remaining parts
                // are still processed.
                for (int i = 0; i < partsData_.Length; i++) {
                    PartsData data = partsData_[i];
                    if (data == null || data.IsArms() || data.state_ != 0) {
                        continue;
                    }

                    if (data.isAppearTerm_) {
                        if (data.CheckAcquirePossible() && data.CheckAppearTerm()) {
                            try {
                                data.Find(false);
                            }

                            catch (System.Exception) {
                            }

                        }

                    }

                }

            }

            if ((bit & FLAG_ARENA) != 0) {
                // The arena score in ints[160] is derived from the rank stored in ints[24].
                save_.ints[160] = (SecureInt)GetArenaScoreFromRank((int)save_.ints[24]);
            }

        }

        /// <summary>
        /// Scales the rank by 20, then halves the excess above each step of 300, 600, 900 and 1200
        /// in turn, and finally caps the result at 1500. Example: rank 100 gives 2000, then
        /// 300+850=1150, then 600+275=875. Rank 200 gives 4000, then 2150, then 1375, then
        /// 900+237=1137. A negative rank passes through as a negative score.
        /// </summary>
        public int GetArenaScoreFromRank(int rank) {
            int score = rank * 20;
            if (score > 300) {
                score = 300 + (score - 300) / 2;
            }

            if (score > 600) {
                score = 600 + (score - 600) / 2;
            }

            if (score > 900) {
                score = 900 + (score - 900) / 2;
            }

            if (score > 1200) {
                score = 1200 + (score - 1200) / 2;
            }

            if (score > 1500) {
                score = 1500;
            }

            return score;
        }

        /// <summary>
        /// Clears the mask bits in the flag word. Unlike On, it has no side effects.
        /// </summary>
        public void Off(long bit) {
            SecureLong[] lngs = save_.lngs;
            lngs[0] = (SecureLong)((long)lngs[0] & ~bit);

        }

        /// <summary>
        /// Always draws the empty slot frame first, so an id of -1 shows a blank slot and returns.
        /// </summary>
        public void DrawSpecialEffectIcon(Graphics g, int x, int y, int id, int value, bool multiply) {
            resCom_.DrawSeb(g, x, y, 75, 0);
            if (id == -1) {
                return;
            }

            SpecialEffectData data = specialEffectData_[id];
            resCom_.DrawSeb(g, x, y, 75);
            if (data.icon_ != -1) {
                resCom_.DrawSeb(g, x, y, 74, data.icon_);
            }

            // The number is drawn only when the effect's flag 2 is set. Passing int.MaxValue as
            // value suppresses it.
            if (data.Check(2) && value != int.MaxValue) {
                string prefix = string.Empty;
                string postfix = string.Empty;
                bool blue = data.Check(4);
                // A negative value is drawn as its absolute value with a prefix glyph, and the
                // colour choice from flag 4 is flipped.
                if (value < 0) {
                    prefix = @";";
                    value = JMath.Abs(value);
                    blue = !blue;
                }

                if (multiply) {
                    postfix = @":";
                }

                // The numeral set is 30 when blue and 29 otherwise. The number is placed 31 px
                // right and 7 px down from the icon origin.
                DrawNumImage(g, blue ? 30 : 29, prefix, value, postfix, x + 31, y + 7, -1, 4);
            }

        }

        public int GetTime() {
            return GetTime((int)save_.ints[2], (int)save_.ints[3]);
        }

        /// <summary>
        /// Whole hours, found by dividing the combined time by TIME_HOUR.
        /// </summary>
        public int GetHour() {
            return GetTime() / TIME_HOUR;
        }

        /// <summary>
        /// Dividing by 60 and taking the remainder mod 60 gives the minute within the hour, so
        /// GetTime counts units where 60 make a minute.
        /// </summary>
        public int GetMinute() {
            return GetTime() / 60 % 60;
        }

        /// <summary>
        /// Only week mod 4 counts, and each step adds 6*TIME_HOUR. The raw time is divided by 4.
        /// Example: week 5 and time 100 give 6*TIME_HOUR + 25.
        /// </summary>
        public int GetTime(int week, int time) {
            int ret = 0;
            ret += week % 4 * 6 * TIME_HOUR;
            ret += time / 4;
            return ret;
        }

        /// <summary>
        /// Draws a gauge with 2-px end caps, a background strip of w-4 px between them, and a
        /// linear fill one pixel lower.
        /// </summary>
        public void DrawGauge(Graphics g, int x, int y, int w, int value, int max, int color) {
            y++;
            // A non-positive max is treated as 1/1, so the gauge shows full instead of dividing by
            // zero.
            if (max <= 0) {
                value = 1;
                max = 1;
            }

            value = Clamp(value, 0, max);
            int g1 = 0;
            if (max > 0) {
                // The fill grows linearly in value. Example: w=54, value=30 and max=60 give
                // 30*50/60 = 25 px.
                g1 = value * (w - 4) / max;
            }

            resCom_.DrawSeb(g, x, y, 8, 0);
            resCom_.DrawSeb(g, x + w - 2, y, 8, 1);
            if (w - 4 > 0) {
                DrawSeb(g, x + 2, y, resCom_.seb[8], resCom_.img, 2, 1000, 1000, w - 4, -1);
            }

            if (g1 > 0) {
                // The fill frame is 3 plus color, so the color argument picks among the fill
                // frames of sprite 8.
                DrawSeb(g, x + 2, y + 1, resCom_.seb[8], resCom_.img, 3 + color, 1000, 1000, g1, -1);
            }

        }

        /// <summary>
        /// Same layout as the linear DrawGauge, but the fill length comes from Graph.Easing with
        /// the given easing argument. Unlike the linear version, it does not shift y down by one.
        /// </summary>
        public void DrawGauge(Graphics g, int x, int y, int w, int value, int max, int color, int easing) {
            if (max <= 0) {
                value = 1;
                max = 1;
            }

            value = Clamp(value, 0, max);
            int g1 = 0;
            if (max > 0) {
                g1 = bririlin.unity.graph.Graph.Easing(0, w - 4, max, value, easing);
            }

            resCom_.DrawSeb(g, x, y, 8, 0);
            resCom_.DrawSeb(g, x + w - 2, y, 8, 1);
            if (w - 4 > 0) {
                DrawSeb(g, x + 2, y, resCom_.seb[8], resCom_.img, 2, 1000, 1000, w - 4, -1);
            }

            if (g1 > 0) {
                DrawSeb(g, x + 2, y + 1, resCom_.seb[8], resCom_.img, 3 + color, 1000, 1000, g1, -1);
            }

        }

        /// <summary>
        /// Uses scale 999 with easing 80 by default, or scale 99 with easing 40 when speckId is 1.
        /// The caps here are 1 px wide, so the inner width is w-2.
        /// </summary>
        public void DrawStatusGauge(Graphics g, int x, int y, int w, int speckId, int value) {
            g.BeginLocalCoordination(ref x, ref y);
            int max = 999;
            int step = 80;
            if (speckId == 1) {
                max = 99;
                step = 40;
            }

            int h = w - 2;
            // The value is not clamped here, so the result depends on how Graph.Easing handles
            // values above max.
            int g1 = bririlin.unity.graph.Graph.Easing(0, h, max, value, step);
            y++;
            resCom_.DrawSeb(g, x, y, 57, 0);
            resCom_.DrawSeb(g, x + w - 1, y, 57, 1);
            if (w - 2 > 0) {
                DrawSeb(g, x + 1, y, resCom_.seb[57], resCom_.img, 2, 1000, 1000, w - 2, -1);
            }

            if (g1 > 0) {
                DrawSeb(g, x + 1, y + 1, resCom_.seb[57], resCom_.img, 3, 1000, 1000, g1, -1);
            }

            g.EndLocalCoordination();
        }

        public void DrawStatusGauge(Graphics g, int x, int y, int w, Airplane airplane, int speckId) {
            DrawStatusGauge(g, x, y, w, speckId, airplane.GetSpeck(speckId));
        }

        /// <summary>
        /// Measures value against the points needed for the next rank. A result of -1 from
        /// GetNextRankPoint is drawn as a full 100/100 gauge.
        /// </summary>
        public void DrawRankGauge(Graphics g, int x, int y, int w, int value) {
            int max = GetNextRankPoint();
            y++;
            if (max == -1) {
                max = 100;
                value = 100;
            }

            value = Clamp(value, 0, max);
            int g1 = 0;
            if (value > 0) {
                // Easing starts at 1, which gives any positive value a visible fill. A value of 0
                // leaves g1 at 0, so no fill is drawn.
                g1 = bririlin.unity.graph.Graph.Easing(1, w - 4, max - 1, value, 0);
            }

            resCom_.DrawSeb(g, x, y, 8, 0);
            resCom_.DrawSeb(g, x + w - 2, y, 8, 1);
            if (w - 4 > 0) {
                DrawSeb(g, x + 2, y, resCom_.seb[8], resCom_.img, 2, 1000, 1000, w - 4, -1);
            }

            if (g1 > 0) {
                DrawSeb(g, x + 2, y + 1, resCom_.seb[8], resCom_.img, 3, 1000, 1000, g1, -1);
            }

        }

        /// <summary>
        /// The overloads below fill in defaults (num false, anchor 17, the plane's current
        /// durability_ and its GetDurabilityMax(true)) and all end in the nine-argument version.
        /// </summary>
        public void DrawDurabilityGauge(Graphics g, int x, int y, int w, Airplane airplane) {
            DrawDurabilityGauge(g, x, y, w, airplane, false);
        }

        public void DrawDurabilityGauge(Graphics g, int x, int y, int w, Airplane airplane, bool num) {
            DrawDurabilityGauge(g, x, y, w, airplane, num, 17);
        }

        public void DrawDurabilityGauge(Graphics g, int x, int y, int w, Airplane airplane, bool num, int anchor) {
            DrawDurabilityGauge(g, x, y, w, airplane.durability_, airplane, num, anchor);
        }

        public void DrawDurabilityGauge(Graphics g, int x, int y, int w, int durability, Airplane airplane, bool num, int anchor) {
            DrawDurabilityGauge(g, x, y, w, durability, airplane.GetDurabilityMax(true), airplane, num, anchor);
        }

        public void DrawDurabilityGauge(Graphics g, int x, int y, int w, int durability, int durabilityMax, Airplane airplane, bool num, int anchor) {
            // When a local matrix is active, the width is passed through the inverse matrix so
            // that it is measured in local units. Only the first mapped coordinate is used.
            if (g.CheckLocalMatrix()) {
                var im = Util.GetInvertMatrix(g.GetLocalMatrix(null));
                float[] f = new float[] { w, y };
                im.MapPoints(f);
                w = (int)(f[0] + 0.5f);
            }

            g.BeginLocalCoordination(ref x, ref y);
            // The returned array is shared, so its values are read straight away. The outer width
            // is rebuilt from result[0] plus the 4 px of frame, and the box is anchored at that
            // width with height 12.
            int[] result = GetDurabilityGauge(w, durability, durabilityMax, airplane.GetDurabilityMax(false));
            w = result[0] + 4;
            int[] p = Graphics.GetAnchorPosition(x, y, w, 12, anchor);
            x = p[0];
            y = p[1];
            int width_small = result[1];
            int green_small = result[1] - 2;
            resCom_.DrawSeb(g, x, y, 67, 0);
            DrawSebRepeat(g, resCom_, x + 2, y, 67, 1, w - 4);
            resCom_.DrawSeb(g, x + w - 2, y, 67, 2);
            x += 2;
            y += 2;
            w -= 4;
            // Draws result[3] cells spaced result[1] px apart. The first result[2] cells use the
            // frame offset by 10, and the rest use the base frame result[1]-2.
            for (int i = 0; i < result[3]; i++) {
                int _x = x + i * width_small;
                int frame = green_small;
                if (i < result[2]) {
                    frame += 10;
                }

                resCom_.DrawSeb(g, _x, y, 68, frame);
            }

            if (num) {
                // The colour choice uses the plane's own durability_ against
                // GetDurabilityMax(false), and switches to the second numeral set below 30%. The
                // number printed is the durability argument.
                int per = airplane.durability_ * 100 / airplane.GetDurabilityMax(false);
                DrawNumImage(g, per < 30 ? RESCOM_NUM_DURA_MINI2 : RESCOM_NUM_DURA_MINI1, durability, x + w + 2, y - 2, 0, 4);
            }

            g.EndLocalCoordination();
        }

        /// <summary>
        /// Splits width-4 into 2 to 5 cells of about 10 px each. Example: width 44 gives 40 px, 4
        /// cells of 10 px, and result[0]=40.
        /// </summary>
        public int[] GetDurabilityGauge(int width, int duraValue, int duraMax, int duraAll) {
            width -= 4;
            int num = width / 10;
            num = Clamp(num, 2, 5);
            int width_small = width / num;
            int green_max = 0;
            if (duraMax > 0) {
                // green_max eases from 1 to width_small by how duraMax compares with duraAll, and
                // is at least 2. green then eases from 1 to green_max by duraValue within duraMax,
                // and stays 0 when duraValue is 0.
                green_max = bririlin.unity.graph.Graph.Easing(1, width_small, duraAll - 1, duraMax - 1, 0);
            }

            green_max = ClampMin(green_max, 2);
            int green = 0;
            if (duraValue > 0) {
                green = bririlin.unity.graph.Graph.Easing(1, green_max, duraMax - 1, duraValue - 1, 0);
            }

            // Returns a shared buffer: [0] used width, [1] cell count, [2] filled amount, [3]
            // maximum amount, [4] cell width.
            int[] result = getDurabilityGauge_result;
            result[0] = num * width_small;
            result[1] = num;
            result[2] = green;
            result[3] = green_max;
            result[4] = width_small;
            return result;
        }

        /// <summary>
        /// Draws a 3-px left cap and a right cap at width-3, and repeats the middle frame across
        /// width-6 when that is positive.
        /// </summary>
        public void DrawPayloadBox(Graphics g, int x, int y, int width) {
            resCom_.DrawSeb(g, x, y, RESCOM_PAYLOAD_BG, 0);
            resCom_.DrawSeb(g, x + width - 3, y, RESCOM_PAYLOAD_BG, 2);
            if (width - 6 > 0) {
                DrawSebRepeat(g, resCom_, x + 3, y, RESCOM_PAYLOAD_BG, 1, width - 6);
            }

        }

        /// <summary>
        /// Short form with no part being removed or equipped.
        /// </summary>
        public bool DrawPayloadGauge(Graphics g, int x, int y, int w, int partsWeight, int armsWeight, int payload, bool num, int partsType) {
            return DrawPayloadGauge(g, x, y, w, partsWeight, armsWeight, payload, null, null, num, partsType);
        }

        /// <summary>
        /// Draws the weight bar and returns true when the combined weight, including any part being
        /// equipped, exceeds the payload.
        /// </summary>
        public bool DrawPayloadGauge(Graphics g, int x, int y, int w, int partsWeight, int armsWeight, int payload, Parts remove, Parts equip, bool num, int partsType) {
            g.BeginLocalCoordination(ref x, ref y);

            try {
                if (partsType == -1) {
                    partsType = 1;
                }

                int xLimit = x + w;
                y++;
                int remain = 0;
                // Removing a part subtracts its total weight (speck 0 times use count) from the
                // arms or parts total, and subtracts its speck 1 from the payload.
                if (remove != null) {
                    if (remove.IsArms()) {
                        armsWeight -= remove.GetSpeck(0) * remove.GetUseMax();
                    }
                    else {
                        partsWeight -= remove.GetSpeck(0) * remove.GetUseMax();
                    }

                    payload -= remove.GetSpeck(1);
                }

                int partsWeight2 = partsWeight;
                int armsWeight2 = armsWeight;
                if (equip != null) {
                    // diff is the equipped part's weight minus the payload it adds. Example:
                    // weight 80 and bonus 20 give diff 60.
                    int diff = equip.GetSpeck(0) * equip.GetUseMax() - equip.GetSpeck(1);
                    remain += equip.GetSpeck(0) * equip.GetUseMax();
                    payload += equip.GetSpeck(1);
                    // When the part adds more capacity than weight, its weight goes straight into
                    // the base totals and the equip preview is dropped. Otherwise the weight is
                    // held in remain and added only to the *2 totals.
                    if (diff < 0) {
                        if (equip.IsArms()) {
                            armsWeight += remain;
                        }
                        else {
                            partsWeight += remain;
                        }

                        equip = null;
                        remain = 0;
                    }
                    else if (equip.IsArms()) {
                        armsWeight2 += remain;
                    }
                    else {
                        partsWeight2 += remain;
                    }

                }

                // Example: parts 300, arms 100, payload 450, plus a non-arms equip of weight 80
                // with bonus 20. Payload becomes 470 and partsWeight2 becomes 380, so 480 > 470
                // and the bar is over.
                bool overBase = partsWeight2 + armsWeight2 > payload;

                int PAYLOAD_BOUND = 56;
                // Any width beyond 56 px is not used in full. The extra is eased by payload-50
                // over 550, from one fifth of the extra up to all of it, so larger payloads get
                // longer bars.
                if (PAYLOAD_BOUND < w) {
                    int noExecPayload = w - PAYLOAD_BOUND;
                    w = w - noExecPayload + bririlin.unity.graph.Graph.Easing(noExecPayload / 5, noExecPayload, 550, payload - 50, 40);
                }

                resCom_.DrawSeb(g, x, y, RESCOM_PAYLOAD_GAUGE_BG, 0);
                resCom_.DrawSeb(g, x + w - 1, y, RESCOM_PAYLOAD_GAUGE_BG, 2);
                w -= 2;
                // A bar too narrow for its caps returns early. The finally block still ends the
                // local coordination.
                if (w <= 0) {
                    return overBase;
                }

                DrawSebRepeat(g, resCom_, x + 1, y, RESCOM_PAYLOAD_GAUGE_BG, 1, w);
                int frameWeightFly = 3;
                int frameWeightBattle = 0;
                int frameOK = 1;
                int frameOverBase = 2;
                int px1 = x + 1;
                int py1 = y + 3;
                int py2 = y + 1;
                if (payload <= 0) {
                    DrawSebRepeat(g, resCom_, x + 1, y + 1, 191, 2, w);
                }
                else {
                    // g21 is the total span, g12 the parts span and g22 the arms span. With
                    // partsType 0 the arms span is computed directly and parts takes the
                    // remainder, so rounding loss falls on the segment drawn second.
                    int g21 = bririlin.unity.graph.Graph.Easing(0, w, payload, partsWeight + armsWeight, 0);
                    int g12 = bririlin.unity.graph.Graph.Easing(0, w, payload, partsWeight, 0);
                    int g22 = g21 - g12;
                    if (partsType == 0) {
                        g22 = bririlin.unity.graph.Graph.Easing(0, w, payload, armsWeight, 0);
                        g12 = g21 - g22;
                    }

                    // g21 is recomputed from the totals that include the preview weight, and w1 is
                    // the extra width that weight adds. When it rounds to zero, it is forced to 1
                    // px if there is a pending part or the bar is over.
                    g21 = bririlin.unity.graph.Graph.Easing(0, w, payload, partsWeight2 + armsWeight2, 0);
                    int w1 = g21 - (g12 + g22);
                    if (w1 <= 0) {
                        if (remain > 0 || overBase) {
                            w1 = 1;
                        }

                    }

                    int _px = px1;
                    int pw1;
                    int frameWeight1;
                    int pw2;
                    int frameWeight2;
                    // partsType 1 draws the parts segment first with frame 3, then arms with frame
                    // 0. Any other type swaps both the order and the frames.
                    if (partsType == 1) {
                        pw1 = g12;
                        pw2 = g22;
                        frameWeight1 = frameWeightFly;
                        frameWeight2 = frameWeightBattle;
                    }
                    else {
                        pw1 = g22;
                        pw2 = g12;
                        frameWeight1 = frameWeightBattle;
                        frameWeight2 = frameWeightFly;
                    }

                    int px2 = _px + pw1;
                    DrawSebRepeat(g, resCom_, _px, py2, 191, frameWeight1, pw1);
                    DrawSebRepeat(g, resCom_, px2, py2, 191, frameWeight2, pw2);
                    if (w1 > 0) {
                        DrawSebRepeat(g, resCom_, px2 + pw2, py2, 191, overBase ? frameOverBase : frameOK, w1);
                    }

                }
                if (num) {
                    int nw = resCom_.seb[RESCOM_NUM_WEIGHT1].GetBoundingRect(0)[2];
                    // The shown weight includes the preview. It is drawn as weight/10 and
                    // weight%10 separately, using the second numeral set when it exceeds the
                    // payload.
                    int weight = partsWeight + armsWeight + remain;
                    int resIndex = weight > payload ? RESCOM_NUM_WEIGHT2 : RESCOM_NUM_WEIGHT1;
                    px1 += nw * 2;
                    DrawNumImage(g, resIndex, weight / 10, px1, py1, 0, 4);
                    DrawNumImage(g, resIndex, weight % 10, px1 + 2, py1, 0, 0);
                    resCom_.DrawSebAnchor(g, px1 + 4, py1, resIndex, 11, 4);
                    px1 += nw - 2;
                    resCom_.DrawSeb(g, px1 + 4, py1, resIndex, 10);
                    px1 += nw - 3;
                    // Moves past enough cells for the digits of payload/10, so that the payload
                    // number, drawn right-anchored, ends at the right place.
                    px1 += nw * (1 + (Util.GetNumFigures(payload / 10)));
                    DrawNumImage(g, RESCOM_NUM_WEIGHT1, payload / 10, px1, py1, 0, 4);
                    DrawNumImage(g, RESCOM_NUM_WEIGHT1, payload % 10, px1 + 2, py1, 0, 0);
                    resCom_.DrawSebAnchor(g, px1 + 4, py1, RESCOM_NUM_WEIGHT1, 11, 4);
                }

                return overBase;
            }
            finally {
                g.EndLocalCoordination();
            }
        }

        /// <summary>
        /// Lays out an optional label, the payload gauge and an optional weight-change text inside
        /// a box from left to right, and returns the gauge's over-payload result.
        /// </summary>
        public bool DrawPayload(Graphics g, string name, int left, int y, int right, int partsWeight, int armsWeight, int payload, Parts remove, Parts equip, bool num, int partsType, bool equipInfo) {
            int w = right - left;
            g.BeginLocalCoordination(ref left, ref y);
            right = left + w;
            // The right edge is mapped through the inverse local matrix so that it matches left,
            // which BeginLocalCoordination has already moved into local space.
            if (g.CheckLocalMatrix()) {
                var im = Util.GetInvertMatrix(g.GetLocalMatrix(null));
                float[] f = new float[] { right, y };
                im.MapPoints(f);
                right = (int)(f[0] + 0.5f);
            }

            if (name == null) {
                name = string.Empty;
            }

            int py = y - 4 + 1;
            int px = left;
            int xLimit = right;
            DrawPayloadBox(g, px, py, xLimit - px);
            g.SetColor(60, 100, 200);
            if (name.Length > 0) {
                g.DrawString(name, px + 5, py + 4);
            }

            int barLeft = px + 5;
            // The bar starts 3 px after the label text when there is a label, and 5 px in from the
            // box edge when there is none.
            barLeft += name.Length > 0 ? 3 + g.GetFont(null).StringWidth(name) : 0;
            int barWidth = xLimit - 5 - barLeft;
            // 32 px at the right are reserved for the weight-change text.
            if (equipInfo) {
                barWidth -= 32;
            }

            bool overBase = DrawPayloadGauge(g, barLeft, py + 4 - 2, barWidth, partsWeight, armsWeight, payload, remove, equip, num, partsType);
            if (equip != null && equipInfo) {
                int weightX = barLeft + barWidth + 2;
                g.SetColor(30, 30, 30);
                if (overBase) {
                    g.SetColor(255, 0, 0);
                }

                // A part that adds at least as much weight as capacity shows "+" and its net
                // weight, in red when over payload. A part that adds more capacity than weight
                // shows "E" and the net gain in blue.
                int diff = equip.GetSpeck(0) * equip.GetUseMax() - equip.GetSpeck(1);
                if (diff >= 0) {
                    g.DrawString("+" + GetWeight(diff, 2), weightX, py + 4);
                }
                else {
                    g.SetColor(0, 0, 255);
                    g.DrawString("E" + GetWeight(-diff, 2), weightX, py + 4);
                }

            }

            g.EndLocalCoordination();
            return overBase;
        }

        /// <summary>
        /// Widens w by one before drawing the caps, then fills the inner w-4 px linearly. A max of
        /// -1 draws full. The long arithmetic keeps value*w from overflowing.
        /// </summary>
        public void DrawExpGauge(Graphics g, int x, int y, int w, long value, long max, long add = 0L) {
            y++;
            w++;
            resCom_.DrawSeb(g, x, y, 8, 0);
            resCom_.DrawSeb(g, x + w - 2, y, 8, 1);
            if (w - 4 > 0) {
                DrawSeb(g, x + 2, y, resCom_.seb[8], resCom_.img, 2, 1000, 1000, w - 4, -1);
            }

            w -= 4;
            if (max == -1) {
                value = max = 100;
            }

            // A positive add draws a pulsing preview of value+add, capped at the bar width. Its
            // alpha cycles through Util.Easing2 over a 14-frame loop of FormManager's counter.
            if (add > 0L) {
                int aw = ClampMax((int)((value + add) * w / max), w);
                if (aw > 0) {
                    int alpha = Util.Easing2(255, 55, 14, FormManager.GetInstance().loopCounter_ % 14, 0);
                    g.SetRenderMode(1, alpha, 255 - alpha);
                    DrawSeb(g, x + 2, y + 1, resCom_.seb[8], resCom_.img, 5, 1000, 1000, aw, -1);
                    g.SetRenderMode();
                }

            }

            // The current value is drawn after the preview, so it covers the preview's left part
            // and only the gained part pulses.
            w = (int)(value * w / max);
            if (w > 0) {
                DrawSeb(g, x + 2, y + 1, resCom_.seb[8], resCom_.img, 4, 1000, 1000, w, -1);
            }

        }

        /// <summary>
        /// Tiles one sprite frame horizontally, and the last piece is clipped to the remaining
        /// width. Example: width 25 with a 10-px frame (sp[4]) draws pieces of 10, 10 and 5. A
        /// width of 0 or less draws nothing.
        /// </summary>
        public void DrawSebRepeat(Graphics g, ResourceManager res, int x, int y, int seb, int frame, int width) {
            int[] sp = res.seb[seb].GetSprite(frame, 0);
            while (width > 0) {
                int rw = ClampMax(width, sp[4]);
                // sp[1] picks the image and sp[2]/sp[3] give the source position. sp[6]/sp[7]
                // offset the destination, and sp[5] is the piece height.
                g.DrawImage(res.img[sp[1]], x + sp[6], y + sp[7], sp[2], sp[3], rw, sp[5]);
                width -= rw;
                x += rw;
            }

        }

        public void DrawSebRepeat(Graphics g, ResourceManager res, int x, int y, int seb, int frame, int width, int height) {
            int[] sp = res.seb[seb].GetSprite(frame, 0);
            DrawSebRepeat(g, res, x, y, sp, frame, width, height);
        }

        /// <summary>
        /// Tiles the sprite in two dimensions, row by row, clipping the last column and the last
        /// row. A width or height of -1 means one frame's own size.
        /// </summary>
        public void DrawSebRepeat(Graphics g, ResourceManager res, int x, int y, int[] sp, int frame, int width, int height) {
            if (width == -1) {
                width = sp[4];
            }

            if (height == -1) {
                height = sp[5];
            }

            Image img = res.img[sp[1]];
            bool tile = false;
            if (width > sp[4]) {
                tile = sp[2] == 0 && sp[4] == img.GetWidth();
            }

            if (height > sp[5]) {
                tile = sp[3] == 0 && sp[5] == img.GetHeight();
            }

            int offsetY = 0;
            while (offsetY < height) {
                int rh = ClampMax(height - offsetY, sp[5]);
                int offsetX = 0;
                while (offsetX < width) {
                    int rw = ClampMax(width - offsetX, sp[4]);
                    g.DrawImage(img, x + offsetX + sp[6], y + offsetY + sp[7], sp[2], sp[3], rw, rh);
                    offsetX += rw;
                }

                offsetY += rh;
            }

        }

        /// <summary>
        /// Compares a year and month with the saved date, whose stored fields are zero-based and
        /// are therefore incremented first. Returns 0 when they are equal, -1 when the saved date
        /// is earlier and 1 when it is later.
        /// </summary>
        public int CheckDate(int year, int month) {
            int year2 = (int)save_.ints[0] + 1;
            int month2 = (int)save_.ints[1] + 1;
            if (year2 == year && month2 == month) {
                return 0;
            }

            if (year2 < year || (year2 == year && month2 < month)) {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Decodes a packed layer value into a shared [from, to] buffer, with -1 meaning none. When
        /// any of bits 8 to 23 are set, the range runs from bits 16-23 to bits 8-15: 0x030500 gives
        /// [3, 5]. Otherwise the low byte is a single layer: 7 gives [7, 7].
        /// </summary>
        public int[] GetLayerRange(int layer) {
            if (layer == -1) {
                return null;
            }

            int[] p = getLayerRange_result;
            if ((layer & 0xFFFF00) != 0) {
                p[0] = (layer & 0xFF0000) >> 16;
                p[1] = (layer & 0xFF00) >> 8;
            }
            else {
                p[0] = layer & 0xFF;
                p[1] = layer & 0xFF;
            }

            return p;
        }

        public int[] DrawLayout(int zlist, ResourceManager res, int x, int y, int depth, int seb, int frame) {
            // Builds, once, one buffer per length from 0 to 19, so the returned array's length
            // equals the number of depth entries. That number must stay below 20.
            if (drawLayout_result == null) {
                drawLayout_result = new int[20][];
                for (int i = 0; i < drawLayout_result.Length; i++) {
                    drawLayout_result[i] = new int[i];
                }

            }

            int zlistCategory = 4;
            // Objects for resGame_ go into category 3, and all other resources go into category 4.
            if (res == resGame_) {
                zlistCategory = 3;
            }

            DepthInfo[] infos = res.seb[seb].GetDepthInfo(frame, 200, 0);
            int[] ints = drawLayout_result[infos.Length];
            for (int i = 0; i < infos.Length; i++) {
                DepthInfo info = infos[i];
                // Each depth slice is inserted at the base depth plus its own depth, with its
                // layer range packed as start<<16 | last<<8. That is the same format GetLayerRange
                // decodes.
                ints[i] = InsertGameObject(zlist, zlistCategory, -1, depth + info.depth, seb, frame, x, y, 0, info.start << 16 | info.GetLast() << 8);
            }

            return ints;
        }

        public int[] DrawMoney(Graphics g, int x, int y, long value) {
            return DrawMoney(g, x, y, value, 17);
        }

        /// <summary>
        /// Draws the digits 7 px apart followed by the trailing glyph in frame 10, inside a box
        /// figures*7+9 wide anchored at height 10. Returns the shared [left, right] buffer.
        /// Example: 1234 has 4 figures, width 37, and a starting divisor of 1000.
        /// </summary>
        public int[] DrawMoney(Graphics g, int x, int y, long value, int anchor) {
            int[] result = drawMoney_result;
            int figures = Util.GetNumFigures(value);
            int width = figures * 7 + 9;
            int[] point = Graphics.GetAnchorPosition(x, y, width, 10, anchor);
            result[0] = point[0];
            result[1] = result[0] + width;
            int div = bririlin.unity.math.KairoMath.Pow(10, figures - 1);
            x = point[0];
            y = point[1];
            int i = 0;
            while (i < figures) {
                // Takes digits from the most significant down by dividing by a power of ten that
                // shrinks each step.
                int num = (int)(value / div % 10);
                resCom_.DrawSeb(g, x, y, 23, num);
                i++;
                x += 7;
                div /= 10;
            }

            resCom_.DrawSeb(g, x, y, 23, 10);
            return result;
        }

        public void DrawFuelGauge(Graphics g, int x, int y, int value, int max) {
            DrawFuelGauge(g, x, y, value, max, 17);
        }

        public void DrawFuelGauge(Graphics g, int x, int y, int value, int max, int anchor) {
            int KIND = 5;
            int WIDTH_I = 7;
            int HEIGHT_I = 8;
            int TILE = WIDTH_I + 1;
            int kind = (max + KIND - 1) / KIND;
            int width = TILE * ClampMin(max - 1, 0) + WIDTH_I;
            int height = HEIGHT_I;
            int[] points = Graphics.GetAnchorPosition(x, y, width, height, anchor);
            x = points[0];
            y = points[1];
        }

        /// <summary>
        /// Draws a linear gauge in colour 1 that spans from x to right.
        /// </summary>
        public void DrawArmorGauge(Graphics g, int x, int y, int right, int value, int max) {
            DrawGauge(g, x, y, right - x, value, max, 1);
        }

        public void DrawItemIcon(Graphics g, int x, int y, ItemData item) {
            DrawItemIcon(g, x, y, item, 17);
        }

        public void DrawItemIcon(Graphics g, int x, int y, ItemData item, int anchor) {
            resCom_.DrawSebAnchor(g, x, y, 9, item.icon_, anchor);
        }

        public void DrawNumFont(Graphics g, int x, int y, long value) {
            DrawNumFont(g, x, y, value, 17);
        }

        /// <summary>
        /// Draws the digits right to left from the rightmost slot, adding a separator glyph (frame
        /// 10) after every third digit and a minus glyph (frame 11) at the end. Negative numbers
        /// use sprite 19. Example: -12345 has 5 digits and 1 separator, so the width is 6*6+6 = 42.
        /// </summary>
        public void DrawNumFont(Graphics g, int x, int y, long value, int anchor) {
            bool minv = value < 0;
            value = JMath.Abs(value);
            int c = 0;
            int loop = Util.GetNumFigures(value);
            int width = (loop - 1) / 3;
            int addwidth = (loop + width) * 6;
            if (minv) {
                addwidth += 6;
            }

            int[] p = Graphics.GetAnchorPosition(x, y, addwidth, 12, anchor);
            int seb = minv ? 19 : 18;
            c = 0;
            x = p[0] + addwidth - 6;
            y = p[1];
            // The do-while draws a single 0 for a value of zero. The separator is skipped when no
            // digits remain, so no separator leads the number.
            do {
                int nw = (int)(value % 10);
                resCom_.DrawSeb(g, x, y, seb, nw);
                x -= 6;
                c++;
                value /= 10;
                if (c % 3 == 0 && value > 0) {
                    resCom_.DrawSeb(g, x, y, seb, 10);
                    x -= 6;
                }
            }
            while (value != 0);
            if (minv) {
                resCom_.DrawSeb(g, x, y, seb, 11);
            }
        }

        /// <summary>
        /// Uses the fighters_ array.
        /// </summary>
        public void UpdateAirplaneImages(bool hangar = true) {
            UpdateAirplaneImages(fighters_, hangar);
        }

        /// <summary>
        /// Wraps each non-null plane in a freshly initialised Fighter and passes them, as a Vector,
        /// to the Vector overload. Null slots are skipped, so positions in the list may not match
        /// positions in the array.
        /// </summary>
        public void UpdateAirplaneImages(Airplane[] planes, bool hangar = true) {
            Vector fighters = new Vector();
            for (int i = 0; i < planes.Length; i++) {
                if (planes[i] == null) {
                    continue;
                }

                Fighter fighter = new Fighter();
                fighter.Init(2, planes.ElementAt(i), 1, null, 0, 3, 100, false, 0);
                fighters.Add(fighter);
            }

            UpdateAirplaneImages(fighters, hangar);
        }
    }
}
