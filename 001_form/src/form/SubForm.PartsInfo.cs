/*
 * Draws the parts and special-effect panels of the sub form. Special effects appear either as an
 * animated, paged icon grid cached in instance fields or as a static slot grid. The file also
 * renders a tiled hangar backdrop and starts the form's worker thread. DrawHanger keeps an
 * offscreen bitmap of the backdrop at scale 1 and stretches a region of it into place, drawing
 * directly while that bitmap is being built. DrawPartsInfo lays out two spec columns and then
 * hands the effect row to the static PartsData-based DrawSpecialEffect. ThreadStart waits for any
 * earlier worker before it resets the shared thread fields.
 */
namespace form {
    using Vector = java.util.Vector;
    using JThread = java.lang.JThread;

    public partial class SubForm : MyFormBase, java.lang.JRunnable {

        /// <summary>
        /// Returns the list1_ values whose matching selectList_ flag is set. For example, flags
        /// {true,false,true} and list1_ {7,8,9} give {7,9}. The result array is cached in
        /// getSelectList_result and reused whenever the count is unchanged, so a caller must copy
        /// it before the next call if it needs to keep it.
        /// </summary>
        private int[] GetSelectList() {
            int cnt = 0;
            for (int i = 0; i < selectList_.Length; i++) {
                if (selectList_[i]) cnt++;
            }
            // The count covers all of selectList_, but the fill loop walks list1_. The two arrays
            // are therefore expected to be the same length, or slots are left unfilled or indexing
            // fails.
            if (cnt != getSelectList_result.Length) {
                getSelectList_result = new int[cnt];
            }
            int[] res = getSelectList_result;
            int a = 0;
            for (int i = 0; i < list1_.Length; i++) {
                if (selectList_[i]) res[a++] = list1_[i];
            }
            return res;
        }

        /// <summary>
        /// Draws the hangar backdrop in the given rectangle, using the cached bitmap when it is
        /// ready. Otherwise it falls back to _drawHanger. The position is the vertical anchor the
        /// tiles are laid out from.
        /// </summary>
        public void DrawHanger(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int position, float scale, bool drawFrame) {
            if (drawFrame) {
                g.SetColor(68, 19, 21);
                g.DrawRect2(x - 1, y - 1, width + 2, height + 2);
            }
            // These values convert the target size and the position offset from y into unscaled
            // units, which is the scale the cached bitmap is rendered at.
            float a = width / scale;
            float b = height / scale;
            float c = (position - y) / scale;

            // Cache rebuilds are not started while an offscreen render is already in progress.
            if (!bririlin.unity.graphics.Offscreen.IsRendering()) {
                // The cache is rebuilt when it is missing or too small, or when its stored anchor
                // (kept 10 above c) has drifted more than 10 units away. Small scroll movements
                // therefore reuse the same bitmap.
                if (hangarImage_ == null || hangaWidth_ < width || hangarHeight_ < height || System.Math.Abs(hangarPos_ - 10 - c) > 10) {
                    if (hangarImage_ != null) hangarImage_.Dispose();
                    hangarImage_ = null;
                    // The flag is cleared before the image is recreated, so later frames draw
                    // directly until the scheduled render has completed.
                    hangarImageOk_ = false;
                    // The margins of 10 and 20 leave slack around the area, so small changes in
                    // position or size can still be served from this bitmap.
                    hangaWidth_ = (int)a + 10;
                    hangarHeight_ = (int)b + 20;
                    hangarPos_ = (int)c + 10;
                    hangarImage_ = bririlin.unity.ui.Image.CreateImage(hangaWidth_, hangarHeight_, bririlin.unity.ui.Image.Format.ARGB8888, (bririlin.unity.ui.Image.Filter)(-1));
                    ((bririlin.unity.ui.IApplication)bririlin.unity.ui.IApplication.GetCurrentApp()).RunOnUpdate(new System.Threading.ThreadStart(() => {
                        // The render runs later on the app's update loop at scale 1 into the full
                        // cached bitmap, and only then marks the cache as usable.
                        bririlin.unity.graphics.Offscreen.Render(
                            hangarImage_ ,
                            new bririlin.unity.graphics.Offscreen.RenderMethod((_g, _off) => {
                                _drawHanger(_g, 0, 0, hangaWidth_, hangarHeight_, hangarPos_, 1);
                                hangarImageOk_ = true;
                                return true;
                            })
                        );
                    }));
                }
            }

            if (hangarImage_ == null || !hangarImageOk_) {
                _drawHanger(g, x, y, width, height, position, scale);
            } else {
                // This picks the source region inside the cache. Example: width 200, height 100,
                // position y+50 and scale 2 give a=100, b=50 and c=25. The cache is then 110x70
                // with pos 35, so dx=0, dy=10, dw=100 and dh=50, and that 100x50 region is
                // stretched to 200x100.
                int dx = (int)(hangaWidth_ - a - 10) / 2;
                // The clamps keep the source rectangle inside the bitmap when the anchor has
                // drifted up to the rebuild threshold.
                int dy = main.AppData.Clamp((int)(hangarPos_ - c), 0, hangarHeight_ - 1);
                int dw = main.AppData.Clamp((int)a, 0, hangaWidth_ - dx);
                int dh = main.AppData.Clamp((int)b, 0, hangarHeight_ - dy);
                g.DrawScaledImage(hangarImage_, x, y, width, height, dx, dy, dw, dh);
            }
        }

        /// <summary>
        /// Draws the backdrop directly with a scale matrix. It lays one row of sprite 3 below the
        /// anchor and tiles sprite 2 in columns upward from it. The offset shifts the tiles
        /// horizontally by offset modulo the tile width, for scrolling.
        /// </summary>
        private void _drawHanger(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, int position, float scale, int offset = 0) {
            int a = x;
            int b = y;
            int c = width;
            int d = height;
            // The clip is pushed only when clipping is enabled, and it is popped under the same
            // test at the end, so pushes and pops stay balanced.
            if (g.IsClipEnable()) {
                g.ClipRect(a, b, c, d, true);
            }
            bririlin.unity.ui.Matrix matrix = new bririlin.unity.ui.Matrix();
            matrix.SetScale(scale, scale);
            g.PushMatrix(matrix);
            int[] res = apdat_.resRunway_.seb[3].GetSprite(0, 0);
            // The fifth and sixth sprite entries are used as the horizontal and vertical tile
            // steps. The added 0.1 keeps the truncating cast from dropping a pixel on float
            // results such as 31.999. Scale times the sprite width must round to at least 1,
            // because e is used as a modulus and as a loop step.
            int e = (int)(res[4] * scale + 0.1f);
            int f = (int)(180 * scale + 0.1f);
            // The bottom row sits 180 scaled units below the anchor, raised by 32 scaled units.
            // After f is subtracted below, g2 becomes the start line for the upward columns.
            int g2 = position + f - (int)(32 * scale);
            for (int h = a + (offset % e); h < a + c; h += e) {
                apdat_.resRunway_.DrawSeb(g, h, g2, 3);
            }
            g2 -= f;
            res = apdat_.resRunway_.seb[2].GetSprite(0, 0);
            e = (int)(res[4] * scale + 0.1f);
            int i = (int)(res[5] * scale + 0.1f);
            for (int j = a + (offset % e); j < a + c; j += e) {
                // Each column is filled upward from the anchor line until it passes the top edge
                // b.
                for (int k = g2; k > b; k -= i) {
                    apdat_.resRunway_.DrawSeb(g, j, k, 2);
                }
            }
            g.PopMatrix();
            if (g.IsClipEnable())
                g.PopClip();
        }

        public void DrawPartsInfo(bririlin.unity.ui.Graphics g, int x, int y, int width, game.Parts parts) {
            DrawPartsInfo(g, x, y, width, parts, (data.PartsData)null);
        }

        public void DrawPartsInfo(bririlin.unity.ui.Graphics g, int x, int y, int width, data.PartsData parts) {
            DrawPartsInfo(g, x, y, width, (game.Parts)null, parts);
        }

        /// <summary>
        /// When no padding is given, a padding of 5 is used between the two spec columns.
        /// </summary>
        public void DrawPartsInfo(bririlin.unity.ui.Graphics g, int x, int y, int width, game.Parts parts, data.PartsData data) {
            DrawPartsInfo(g, x, y, width, parts, data, 5);
        }

        /// <summary>
        /// Draws a category badge, then either the fixed weapon-style spec layout or the category's
        /// listed specs, followed by the special-effect slots anchored at the right edge. When
        /// parts is given, its data replaces the data argument, and values are read from parts.
        /// </summary>
        public void DrawPartsInfo(bririlin.unity.ui.Graphics g, int x, int y, int width, game.Parts parts, data.PartsData data, int padding) {
            int x1 = x + 36 + 8;
            int x2 = x + width - 38;
            int[][] pos = drawPartsInfo_pos;
            // The two column ranges are recomputed into the shared drawPartsInfo_pos on every
            // call, even before the null check. This matters because the weapon branch shifts them
            // in place, and without the refresh those shifts would build up across calls.
            int[] area = apdat_.GetEvenlyDivisionArea(x1, x2, padding, 0, 2);
            java.lang.JSystem.Arraycopy(area, 0, pos[0], 0, 2);
            area = apdat_.GetEvenlyDivisionArea(x1, x2, padding, 1, 2);
            java.lang.JSystem.Arraycopy(area, 0, pos[1], 0, 2);
            // With neither a part nor its data, only the column positions are refreshed and
            // nothing is drawn.
            if (parts == null && data == null) {
                return;
            }

            if (parts != null) {
                data = parts.GetData();
            }

            data.PartsCategoryData cat = data.GetCategory();

            int x0 = x + 1 + 18;
            int y0 = y;
            int width0 = 38;
            g.SetColor(30, 150, 80);
            // The badge is a 38 by 14 filled box placed just left of x0. The category name is
            // drawn over it, limited to the badge width.
            g.FillRect(x0 - 18 - 1, y0 - 1, width0, 14);
            g.SetColor(255, 255, 255);
            _drawStringLimitWidth(g, cat.name_, x0, y0 + 5, width0, 2);

            // For categories passing Check(1), the value edge of column 0 is moved right by 13 and
            // the label start of column 1 by 14, making room for the numeric image and the
            // hit-rank sprite. Specs 12, 13 and 14 are shown here instead of the category list.
            if (cat.Check(1)) {
                pos[0][1] += 13;
                pos[1][0] += 14;
                g.SetColor(60, 100, 200);
                g.DrawString(global::data.PartsData.SPECKNAMES[12], pos[0][0], y);
                apdat_.DrawNumImage(g, 89, (long)(parts != null ? parts.GetSpeck(12) : data.GetSpeck(12)), pos[0][1] - 15, y + 1, 0, 4);
                int speck = parts != null ? parts.GetSpeck(13) : data.GetSpeck(13);
                apdat_.DrawArmsShotNum(g, pos[0][1] - 15 + 1, y + 1, speck);
                g.SetColor(60, 100, 200);
                g.DrawString(global::data.PartsData.SPECKNAMES[14], pos[1][0], y);
                int hitRank = parts != null ? parts.GetHitRank() : data.GetHitRank();
                apdat_.resCom_.DrawSeb(g, pos[1][1] - 12, y, 53, hitRank);
                DrawSpecialEffect(g, x + width, y - 1, parts, data, 4, data.seSlotMax_, 1);
            } else {
                int specialEffectSlotNum = data.seSlotMax_;
                int[] list = cat.specks_;
                // Spec i is drawn at pos[i], and only pos[0] and pos[1] are filled above, so this
                // layout fits at most two listed specs. Values judged bad by IsBadSpeck are drawn
                // in red instead of dark gray.
                if (list.Length > 0) {
                    int y1 = y;
                    for (int i = 0; i < list.Length; i++) {
                        int speck = list[i];
                        g.SetColor(60, 100, 200);
                        g.DrawString(global::data.PartsData.SPECKNAMES[speck], pos[i][0], y1);
                        g.SetColor(30, 30, 30);
                        if (parts != null) {
                            if (global::data.PartsData.IsBadSpeck(speck, parts.GetSpeck(speck))) {
                                g.SetColor(255, 30, 30);
                            }
                            g.DrawString(parts.GetSpeckText(speck), pos[i][1], y1, 4);
                        } else {
                            if (global::data.PartsData.IsBadSpeck(speck, data.GetSpeck(speck))) {
                                g.SetColor(255, 30, 30);
                            }
                            g.DrawString(data.GetSpeckText(speck), pos[i][1], y1, 4);
                        }
                    }
                    DrawSpecialEffect(g, x + width, y1 - 1, parts, data, 4, specialEffectSlotNum, 1);
                } else {
                    g.SetColor(60, 100, 200);
                    g.DrawString(global::data.PartsData.SPECKNAMES[0], pos[1][0], y);
                    g.SetColor(30, 30, 30);
                    g.DrawString(parts != null ? parts.GetSpeckText(0) : data.GetSpeckText(0), pos[1][1], y, 4);
                    DrawSpecialEffect(g, x + width, y - 1, parts, data, 4, specialEffectSlotNum, 1);
                }
            }
        }

        public void DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, game.Airplane airplane, int rowNum, int rowMargin) {
            DrawSpecialEffect(g, x, y, airplane, rowNum, rowMargin, 1, 0);
        }

        /// <summary>
        /// Wraps the airplane in a DataPack, or passes null, so that a single cached renderer
        /// serves both runtime airplanes and airplane data.
        /// </summary>
        public void DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, game.Airplane airplane, int rowNum, int rowMargin, int lineNum, int lineMargin) {
            if (airplane == null) {
                DrawSpecialEffect(g, x, y, (game.DataPack)null, rowNum, rowMargin, lineNum, lineMargin);
            } else {
                DrawSpecialEffect(g, x, y, new game.DataPack(airplane), rowNum, rowMargin, lineNum, lineMargin);
            }
        }

        public void DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, data.AirplaneData airplane, int rowNum, int rowMargin) {
            DrawSpecialEffect(g, x, y, airplane, rowNum, rowMargin, 1, 0);
        }

        public void DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, data.AirplaneData airplane, int rowNum, int rowMargin, int lineNum, int lineMargin) {
            if (airplane == null) {
                DrawSpecialEffect(g, x, y, (game.DataPack)null, rowNum, rowMargin, lineNum, lineMargin);
            } else {
                DrawSpecialEffect(g, x, y, new game.DataPack(airplane), rowNum, rowMargin, lineNum, lineMargin);
            }
        }

        /// <summary>
        /// Shows the airplane's special effects as pages of rowNum*lineNum icons, switching pages
        /// every 40 calls. The paging is cached in the specialEffect fields and rebuilt only when
        /// the airplane object, the effect count, the row or line count, or any effect's id or
        /// level changes. A rebuild restarts the animation at frame 0.
        /// </summary>
        void DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, game.DataPack airplane, int rowNum, int rowMargin, int lineNum, int lineMargin) {
            int[][] se = null;
            int numSe = 0;
            if (airplane != null) {
                // A runtime plane supplies its render table, while plain data supplies its static
                // effect list.
                if (airplane.GetPlane() != null) {
                    se = airplane.GetPlane().GetSpecialEffectRenderTable();
                } else {
                    se = airplane.GetPlaneData().specialEffect_;
                }
                numSe = se.Length;
            }
            object newAirplane = null;
            if(airplane != null) {
                newAirplane = airplane.data_;
            }
            // The airplane is compared by reference to data_, so a new wrapper around the same
            // data does not force a rebuild.
            bool updateStatus = specialEffectList_ == null ||
                                newAirplane != specialEffectAirplane_ ||
                                specialEffectList_.Length != numSe ||
                                specialEffectRowNum_ != rowNum ||
                                !(specialEffectLineNum_ == lineNum);
            if (!updateStatus && se != null) {
                for (int i = 0; i < specialEffectList_.Length; i++) {
                    if (se[i][0] != specialEffectList_[i][0] || se[i][1] != specialEffectList_[i][1]) {
                        updateStatus = true;
                        break;
                    }
                }
            }

            if (updateStatus) {
                specialEffectAirplane_ = newAirplane;
                specialEffectList_ = main.Util.ArrayCopy(se);
                specialEffectFrame_ = 0;
                specialEffectTable_ = new int[0][][];
                specialEffectRowNum_ = rowNum;
                specialEffectLineNum_ = lineNum;

                Vector temp = new Vector();
                for (int i = 0; i < specialEffectList_.Length; i++) {
                    temp.AddElement(specialEffectList_[i]);
                }
                Vector table = new Vector();
                // Effects are dealt into fixed-size pages, and the last page is padded with nulls.
                // Because this is a do-while loop, an empty list still yields one page of empty
                // slots, which keeps the modulo below from dividing by zero. Example: 6 effects
                // with rowNum 4 and lineNum 1 give pages {e0..e3} and {e4,e5,null,null}.
                do {
                    int[][] line = new int[lineNum * rowNum][];
                    for (int i = 0; i < line.Length; i++) {
                        if (temp.Size() == 0) continue;
                        line[i] = (int[])temp.FirstElement();
                        temp.RemoveElementAt(0);
                    }
                    table.AddElement(line);
                } while (temp.Size() > 0);
                specialEffectTable_ = new int[table.Size()][][];
                for (int i = 0; i < table.Size(); i++) {
                    specialEffectTable_[i] = (int[][])table.ElementAt(i);
                }
            }

            // Each page lasts 40 frames. For instance, frame 85 with two pages gives 85/40=2 and
            // 2%2=0, so page 0 is shown at t=5.
            int[][] rens = specialEffectTable_[specialEffectFrame_ / 40 % specialEffectTable_.Length];
            for (int i = 0; i < rens.Length; i++) {
                int x2 = x + i % rowNum * (31 + rowMargin);
                int y2 = y + i / rowNum * (14 + lineMargin);
                int t = specialEffectFrame_ % 40;
                // The empty slot frame is drawn for every cell, including null padding, so the
                // grid keeps its shape.
                apdat_.resCom_.DrawSeb(g, x2, y2, 75);
                if (rens[i] == null) continue;
                int a = 255;
                // When there are several pages, icons are hidden for the last 5 frames of each 40,
                // giving a blink as the page changes.
                if (specialEffectTable_.Length > 1 && t >= 35) {
                    a = 0;
                }
                if (a == 0) continue;
                if (a != 255) {
                    g.SetRenderMode(1, a, 255 - a);
                }
                apdat_.DrawSpecialEffectIcon(g, x2, y2, rens[i][0], rens[i][1], false);
                if (a != 255) {
                    g.SetRenderMode();
                }
            }
            specialEffectFrame_++;
        }

        public static int DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, game.Parts parts, int anchor, int rowNum, int rowMarign) {
            return DrawSpecialEffect(g, x, y, parts, anchor, rowNum, rowMarign, 0, 0, true);
        }

        public static int DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, game.Parts parts, int anchor, int rowNum, int rowMarign, bool slot) {
            return DrawSpecialEffect(g, x, y, parts, anchor, rowNum, rowMarign, 0, 0, slot);
        }

        public static int DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, game.Parts parts, int anchor, int rowNum, int rowMarign, int lineNum, int lineMarign) {
            return DrawSpecialEffect(g, x, y, parts, anchor, rowNum, rowMarign, lineNum, lineMarign, true);
        }

        /// <summary>
        /// Draws a static grid of a part's special-effect slots in local coordinates, placed by the
        /// anchor. Slots past the part's effects are drawn with index -1. Without a part, the slot
        /// count falls back to rowNum, or to lineNum when rowNum is not positive. The return value
        /// is 0.
        /// </summary>
        public static int DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, game.Parts parts, int anchor, int rowNum, int rowMarign, int lineNum, int lineMarign, bool slot) {
            main.AppData data = main.AppData.GetInstance();
            g.BeginLocalCoordination(ref x, ref y);
            int iconWidth = 31;
            int iconHeight = 14;
            int specialEffectNum = 0;
            if (parts != null) {
                specialEffectNum = parts.GetSpecialEffectSlot();
            } else {
                specialEffectNum = rowNum;
                if(specialEffectNum <= 0)
                    specialEffectNum = lineNum;
            }
            // Row and line counts are raised to at least 1 before the grid size is computed.
            if (rowNum <= 0)
                rowNum = 1;
            if (lineNum <= 0)
                lineNum = 1;
            if(parts != null && lineNum == 0 && !slot) {
                rowNum = parts.specialEffects_.Size();
            }

            int width = 0;
            // The grid width is one icon plus a 31+margin step per extra column. For example, 3
            // columns with margin 2 give 31+2*33=97.
            if (rowNum > 0)
                width = iconWidth + (rowNum - 1) * (31 + rowMarign);
            int height = 0;
            if (lineNum > 0)
                height = iconHeight + (lineNum - 1) * (14 + lineMarign);
            int[] anchorPos = bririlin.unity.ui.Graphics.GetAnchorPosition(x, y, width, height, anchor);
            x = anchorPos[0];
            y = anchorPos[1];
            // The index t runs row-major across the whole grid. Cells at or past the slot count
            // are skipped, and when slot is false, cells past the actual effect list are skipped
            // as well.
            for (int k = 0, t = 0; k < lineNum; k++) {
                for (int i = 0; i < rowNum; i++, t++) {
                    if (t >= specialEffectNum)
                        continue;
                    if(!slot && parts != null && t >= parts.specialEffects_.Size()) {
                        continue;
                    }
                    int x2 = x + i * (31 + rowMarign);
                    int y2 = y + k * (14 + lineMarign);
                    int index = -1;
                    int level = 0;
                    bool isSilver = false;
                    // Each effect entry holds the effect index, its level, and a flag where 1
                    // selects the silver icon.
                    if (parts != null && t < parts.specialEffects_.Size()) {
                        int[] se = (int[])parts.specialEffects_.ElementAt(t);
                        index = se[0];
                        level = se[1];
                        isSilver = se[2] == 1;
                    }
                    data.DrawSpecialEffectIcon(g, x2, y2, index, level, isSilver);
                }
            }
            g.EndLocalCoordination();
            return 0;
        }

        static int DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, data.PartsData data, int anchor, int rowNum, int rowMarign) {
            return DrawSpecialEffect(g, x, y, data, anchor, rowNum, rowMarign, 0, 0, true);
        }

        static int DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, data.PartsData data, int anchor, int rowNum, int rowMarign, bool slot) {
            return DrawSpecialEffect(g, x, y, data, anchor, rowNum, rowMarign, 0, 0, slot);
        }

        static int DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, data.PartsData data, int anchor, int rowNum, int rowMarign, int lineNum, int lineMarign) {
            return DrawSpecialEffect(g, x, y, data, anchor, rowNum, rowMarign, lineNum, lineMarign, true);
        }

        static int DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, data.PartsData data, int anchor, int rowNum, int rowMarign, int lineNum, int lineMarign, bool slot) {
            return DrawSpecialEffect(g, x, y, (game.Parts)null, data, anchor, rowNum, rowMarign, lineNum, lineMarign, slot);
        }

        static int DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, game.Parts parts, data.PartsData data, int anchor, int rowNum, int rowMarign) {
            return DrawSpecialEffect(g, x, y, parts, data, anchor, rowNum, rowMarign, 0, 0, true);
        }

        /// <summary>
        /// This is the same slot grid as the Parts version, but it is driven by PartsData, with
        /// seSlotMax_ and seBase_ used when no part is given. It does not set up local coordinates,
        /// and it returns the number of effect entries rather than 0.
        /// </summary>
        static int DrawSpecialEffect(bririlin.unity.ui.Graphics g, int x, int y, game.Parts parts, data.PartsData data, int anchor, int rowNum, int rowMarign, int lineNum, int lineMarign, bool slot) {
            main.AppData context = main.AppData.GetInstance();
            if (parts != null) {
                data = parts.GetData();
            }
            int iconWidth = 31;
            int iconHeight = 14;
            // The data's slot maximum and base effects are the defaults. A part, when present,
            // overrides both with its own slot count and effect list.
            int specialEffectNum = data.seSlotMax_;
            int specialEffectDataNum = data.seBase_.Length;
            if (parts != null) {
                specialEffectNum = parts.GetSpecialEffectSlot();
                specialEffectDataNum = parts.specialEffects_.Size();
            }
            if (rowNum <= 0)
                rowNum = 1;
            if (lineNum <= 0)
                lineNum = 1;
            if (lineNum == 0 && ! slot) {
                rowNum = specialEffectDataNum;
            }

            int width = 0;
            if (rowNum > 0)
                width = iconWidth + (rowNum - 1) * (31 + rowMarign);
            int height = 0;
            if (lineNum > 0)
                height = iconHeight + (lineNum - 1) * (14 + lineMarign);
            int[] anchorPos = bririlin.unity.ui.Graphics.GetAnchorPosition(x, y, width, height, anchor);
            x = anchorPos[0];
            y = anchorPos[1];
            for (int k = 0, t = 0; k < lineNum; k++) {
                for (int i = 0; i < rowNum; i++, t++) {
                    if (t >= specialEffectNum)
                        continue;
                    if (! slot && t >= specialEffectDataNum) {
                        continue;
                    }
                    int x2 = x + i * (31 + rowMarign);
                    int y2 = y + k * (14 + lineMarign);
                    int index = -1;
                    int level = 0;
                    bool isSilver = false;
                    if(t < specialEffectDataNum) {
                        int[] se = null;
                        if (parts != null) {
                            se = (int[])parts.specialEffects_.ElementAt(t);
                        } else {
                            se = (int[])data.seBase_[t];
                        }
                        index = se[0];
                        level = se[1];
                        isSilver = se[2] == 1;
                    }
                    context.DrawSpecialEffectIcon(g, x2, y2, index, level, isSilver);
                }
            }
            return specialEffectDataNum;
        }

        /// <summary>
        /// Draws the rounded part frame. When a part is given, it draws the part centered inside,
        /// clipped one pixel in from the frame edges.
        /// </summary>
        public void DrawPartsBox(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, game.Parts parts) {
            apdat_.DrawFillArcRect(g, x, y, w, h, 2, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 66), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
            if (parts == null) return;
            g.SetClip(x + 1, y + 1, w - 2, h - 2);
            apdat_.DrawParts(g, x + w / 2, y + h / 2, parts, 34);
            g.ClearClip();
        }

        /// <summary>
        /// Restarts the worker thread in a new mode. The previous thread is interrupted and waited
        /// for first, so it cannot see the mode, argument or state fields being reset for the new
        /// run.
        /// </summary>
        public void ThreadStart(int thMode, object arg = null) {
            SetSoftLabel(0, 0, -1, -1);
            ThreadInterrupt();
            apdat_.CheckStatus();
            thExp_ = null;
            thArgument_ = arg;
            thMode_ = thMode;
            thState_ = 1;//run
            thInterrupt_ = false;
            (th_ = new JThread((java.lang.JRunnable)this)).Start();
        }

        /// <summary>
        /// Interrupts the current worker, swallowing any exception, and then polls every 100 ms
        /// until th_ is null. The caller is blocked until th_ has been cleared, and this method
        /// never clears it itself.
        /// </summary>
        public void ThreadInterrupt() {
            try {
                if (th_ != null) th_.Interrupt();
            } catch (System.Exception) { }
            while (th_ != null) {
                try {
                    JThread.Sleep(100);
                } catch (System.Exception) { }
            }
        }
    }
}
