/*
 * Collects per-game helpers of the AppData singleton: a card-use log and combo counts kept in
 * save_.ints, serial ids for owned airplanes, sprite and frame drawing for battle targets, compose
 * experience, photo creation and display, and a reset of per-session state. Several methods return
 * a shared buffer field (card log, combo level, transform point, photo frame position), so callers
 * must copy the values before calling the same method again. GetCardComboLevel compares a card
 * against the slots that AddCardLog shifts, so asking before adding measures a card against the
 * earlier plays only. MakePhoto loads the creature and stage images it needs, renders into an
 * offscreen image, and then frees only the images it loaded itself.
 */
namespace main
{
    /// <summary>
    /// 全ゲーム共通で使われる定数、データ。
    /// シングルトンクラス。
    /// </summary>
    public partial class AppData : bririlin.unity.ui.SaveRecorder
    {
        /// <summary>
        /// Ids below 100 have no default file and give null. Otherwise the name is "en_" plus id -
        /// 100 formatted to width 2 with the '0' fill character, plus ".gif"; MakePhoto uses this
        /// when a creature's image file name is empty.
        /// </summary>
        public string GetDefaultCreatureImageFile(int id)
        {
            if (id < 100)
            {
                return null;
            }

            return "en_" + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(id - 100), 2, '0') + ".gif";
        }

        /// <summary>
        /// 累計プレイ時間取得。
        /// ※ ゲーム開始時をプレイ開始時間を記録しているセーブファイル
        /// を読み込んでから３０日経過してないとあてにならない数値です。
        /// </summary>
        public long GetPlayTime()
        {
            // Without a loaded game save, the value comes straight from slot 2 of the system
            // save's long values.
            if (save_ == null)
            {
                return (long)(sysSave_.lngs[2]);
            }

            // Stored total plus time since the last recorded start point. Example: total 1,000,000
            // ms, start stamp 5,000, now 8,000 gives 1,003,000.
            return (long)save_.lngs[SAVEL_TOTAL_PLAY_MILLSTIME] + (GetTimeMillis() - (long)save_.lngs[SAVEL_CONSIDER_PLAY_MILLSTIME]);
        }

        public void DrawCardMini(bririlin.unity.ui.Graphics g, int x, int y, int type, int value)
        {
            DrawCardMini(g, x, y, type, value, 17);
        }

        public void DrawCardMini(bririlin.unity.ui.Graphics g, int x, int y, int type, int value, int anchor)
        {
            // Converts x, y and the anchor into the top-left corner of a 12 by 14 card box.
            int[] p = bririlin.unity.ui.Graphics.GetAnchorPosition(x, y, 12, 14, anchor);
            // The card background frame is chosen by type, and the number sprite sits 2 px right
            // and 3 px down inside it.
            resCom_.DrawSeb(g, p[0], p[1], RESCOM_CARD, type);
            // Values are 1-based while frames are 0-based, so value 1 draws frame 0.
            resCom_.DrawSeb(g, p[0] + 2, p[1] + 3, RESCOM_CARD_NUM, value - 1);
        }

        /// <summary>
        /// カード使用ログから、カードコンボ連続度を取得する。
        /// </summary>
        public int[] GetCardComboLevel(int type, int value)
        {
            int[] result = getCardComboLevel_result;

            // The shared buffer still holds the previous counts, so both must be reset before
            // counting.
            result[0] = result[1] = 0;

            int[][] log = GetCardLog();
            if (type == save_.ints[SAVEI_LASTUSE_CARD_TYPE])
            {
                result[0]++;
                if (type == save_.ints[SAVEI_LASTUSE_CARD_TYPE2])
                {
                    result[0]++;
                    if (type == save_.ints[SAVEI_LASTUSE_CARD_TYPE3])
                    {
                        result[0]++;
                    }
                }
            }
            // Rapid cards never build a value combo, so result[1] stays 0 for them.
            if (type != CARD_RAPID)
            {
                if (value == save_.ints[SAVEI_LASTUSE_CARD_VALUE])
                {
                    result[1]++;
                    if (value == save_.ints[SAVEI_LASTUSE_CARD_VALUE2])
                    {
                        result[1]++;
                        if (value == save_.ints[SAVEI_LASTUSE_CARD_VALUE3])
                        {
                            result[1]++;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// カード使用ログを取得する。
        /// </summary>
        public int[][] GetCardLog()
        {
            int[][] result = getCardLog_result;

            // The buffer is filled with -1 first; rows 0 to 2 are then overwritten from the save.
            Util.ArrayInit(result, -1);

            result[0][0] = save_.ints[SAVEI_LASTUSE_CARD_TYPE];
            result[0][1] = save_.ints[SAVEI_LASTUSE_CARD_VALUE];
            result[1][0] = save_.ints[SAVEI_LASTUSE_CARD_TYPE2];
            result[1][1] = save_.ints[SAVEI_LASTUSE_CARD_VALUE2];
            result[2][0] = save_.ints[SAVEI_LASTUSE_CARD_TYPE3];
            result[2][1] = save_.ints[SAVEI_LASTUSE_CARD_VALUE3];

            return result;
        }

        /// <summary>
        /// Level 0 or below gives the base 100. Each level from 1 up adds 5 to 110: level 1 gives
        /// 110, level 2 gives 115, level 3 gives 120.
        /// </summary>
        public int GetCardComboDamageRatio(int level)
        {
            if (level <= 0)
            {
                return 100;
            }
            else
            {
                return 110 + (level - 1) * 5;
            }
        }

        /// <summary>
        /// Pushes a play onto the three-slot log; the oldest entry is dropped.
        /// </summary>
        public void AddCardLog(int type, int value)
        {
            // Slots are copied from oldest to newest so that no entry is overwritten before it has
            // been moved down.
            save_.ints[SAVEI_LASTUSE_CARD_TYPE3] = save_.ints[SAVEI_LASTUSE_CARD_TYPE2];
            save_.ints[SAVEI_LASTUSE_CARD_VALUE3] = save_.ints[SAVEI_LASTUSE_CARD_VALUE2];
            save_.ints[SAVEI_LASTUSE_CARD_TYPE2] = save_.ints[SAVEI_LASTUSE_CARD_TYPE];
            save_.ints[SAVEI_LASTUSE_CARD_VALUE2] = save_.ints[SAVEI_LASTUSE_CARD_VALUE];
            save_.ints[SAVEI_LASTUSE_CARD_TYPE] = type;
            save_.ints[SAVEI_LASTUSE_CARD_VALUE] = value;
        }

        /// <summary>
        /// 所持飛行機 ID パッチ。
        /// </summary>
        public void PatchAirplaneIds()
        {
            for (int i = 0; i < airplanes_.Size(); i++)
            {
                game.Airplane plane = (game.Airplane)airplanes_.ElementAt(i);
                if (plane.id_ != -1)
                {
                    continue;
                }

                // The serial is read and then incremented, so ids stay unique across all three
                // lists.
                plane.id_ = save_.ints[SAVEI_SERIAL];
                save_.ints[SAVEI_SERIAL]++;
            }
            for (int i = 0; i < salvageAirplanes_.Size(); i++)
            {
                game.Airplane plane = (game.Airplane)salvageAirplanes_.ElementAt(i);
                if (plane.id_ != -1)
                {
                    continue;
                }

                plane.id_ = save_.ints[SAVEI_SERIAL];
                save_.ints[SAVEI_SERIAL]++;
            }
            for (int i = 0; i < trunkAirplanes_.Size(); i++)
            {
                game.Airplane plane = (game.Airplane)trunkAirplanes_.ElementAt(i);
                if (plane.id_ != -1)
                {
                    continue;
                }

                plane.id_ = save_.ints[SAVEI_SERIAL];
                save_.ints[SAVEI_SERIAL]++;
            }
        }


        /// <summary>
        /// Maps the local point (localX, localY) by scale, then rotation, then translation to (x,
        /// y). The steps are applied in that order because the matrix posts each one after the
        /// previous. Example with no rotation: local (10, 0), scale 2, position (100, 50) gives
        /// (120, 50). Result and matrix are shared static buffers.
        /// </summary>
        public static float[] GetTransPoint(int x, int y, float scaleX, float scaleY, float rotate, float localX, float localY)
        {
            bririlin.unity.ui.Matrix matrix = getTransPoint_matrix;

            matrix.SetTranslate(localX, localY);
            matrix.PostScale(scaleX, scaleY);
            matrix.PostRotate(rotate);
            matrix.PostTranslate(x, y);
            float[] result = getTransPoint_result;

            // MapPoints transforms the array in place, so the origin must be written first; the
            // matrix already carries the local offset.
            result[0] = result[1] = 0;
            matrix.MapPoints(result);

            return result;
        }


        /// <summary>
        /// Draws every sprite of a frame stretched to one width and height. Sprite entries hold the
        /// image index at 1 (negative entries are skipped), the source rectangle at 2 to 5 and the
        /// draw offset at 6 and 7. A width or height of -1 keeps the sprite's own source size.
        /// </summary>
        public void DrawSebScale(bririlin.unity.ui.Graphics g, int x, int y, bririlin.unity.ui.Seb seb, int frame, int width, int height)
        {
            bririlin.unity.ui.ResourceManager resman = seb.GetManager();
            foreach (int[] seb_sprite in seb.GetSprites(frame))
            {
                if (seb_sprite[1] < 0)
                {
                    continue; //********* continue
                }

                int w = width;
                int h = height;
                if (w == -1)
                {
                    w = seb_sprite[4];
                }
                if (h == -1)
                {
                    h = seb_sprite[5];
                }

                bririlin.unity.ui.Image image = resman.img[seb_sprite[1]];
                g.DrawScaledImage(image, x + seb_sprite[6], y + seb_sprite[7], w, h, seb_sprite[2], seb_sprite[3], seb_sprite[4], seb_sprite[5]);
            }
        }

        /// <summary>
        /// Like the overload above, but the source rectangle can be overridden too. Any argument
        /// given as -1 falls back to that sprite's own value.
        /// </summary>
        public void DrawSebScale(bririlin.unity.ui.Graphics g, int x, int y, int width, int height,
                bririlin.unity.ui.Seb seb, int frame, int sx, int sy, int swidth, int sheight)
        {
            bririlin.unity.ui.ResourceManager resman = seb.GetManager();
            foreach (int[] seb_sprite in seb.GetSprites(frame))
            {
                if (seb_sprite[1] < 0)
                {
                    continue; //********* continue
                }

                int w = width == -1 ? seb_sprite[4] : width;
                int h = height == -1 ? seb_sprite[5] : height;
                int s_x = sx == -1 ? seb_sprite[2] : sx;
                int s_y = sy == -1 ? seb_sprite[3] : sy;
                int s_w = swidth == -1 ? seb_sprite[4] : swidth;
                int s_h = sheight == -1 ? seb_sprite[5] : sheight;
                bririlin.unity.ui.Image image = resman.img[seb_sprite[1]];
                g.DrawScaledImage(image, x + seb_sprite[6], y + seb_sprite[7], w, h, s_x, s_y, s_w, s_h);
            }
        }


        /// <summary>
        /// Returns {x, y, width, height} covering every shown unit of the target, or null when no
        /// unit contributed. Units of group type 1 add their fighter's render rectangle grown by
        /// the padding; other units add their status box.
        /// </summary>
        public int[] GetTargetRange(game.field.BattleTarget target, bool focus = true)
        {
            int minTop = int.MaxValue, minLeft = int.MaxValue, maxRight = int.MinValue, maxBottom = int.MinValue;
            for (int i = 0; i < target.showUnits_.Size(); i++)
            {
                game.field.FieldUnit fu = (game.field.FieldUnit)target.showUnits_.ElementAt(i);
                if (fu.GetGroupType() == 1)
                {
                    int[][] unitCells = frmBattle_.unitCells_;

                    game.field.FieldGroup fg = fu.group_;
                    int findIndex = -1;
                    // The search keeps the last slot whose unit matches; if none matches, the unit
                    // is skipped.
                    for (int j = 0; j < unitCells.Length; j++)
                    {
                        if (fg.units_[j] == fu)
                        {
                            findIndex = j;
                        }
                    }
                    if (findIndex == -1)
                    {
                        continue; //************** continue
                    }

                    int cx = unitCells[findIndex][0];
                    int cy = unitCells[findIndex][1];
                    game.Fighter fighter = fu.token_;

                    int[] ary = fighter.GetRenderRect();
                    int left = (int)fighter.x_ + ary[0];
                    // The fighter's top is its y minus its height, plus the render rectangle's own
                    // offset.
                    int top = (int)(fighter.y_ - fighter.h_) + ary[1];
                    int w = ary[2];
                    int h = ary[3];
                    // Short sprites are grown upward to 26 px with the bottom unchanged. Example:
                    // h 20 moves top up by 6.
                    if (h < 26)
                    {
                        top -= 26 - h;
                        h = 26;
                    }

                    // A padding of -6 widens the box by 6 px on every side. When focused, it swaps
                    // between -6 and -5 every 10 loop ticks, so the frame pulses; for example
                    // loopCounter 15 gives 15 / 10 % 2 = 1, so the padding is -5.
                    int ss = -6;
                    if (focus)
                    {
                        ss += frmBattle_.loopCounter_ / 10 % 2;
                    }
                    if (left + ss < minLeft)
                    {
                        minLeft = left + ss;
                    }
                    if (top + ss < minTop)
                    {
                        minTop = top + ss;
                    }
                    if (maxRight < left - ss + w)
                    {
                        maxRight = left - ss + w;
                    }
                    if (maxBottom < top - ss + h)
                    {
                        maxBottom = top - ss + h;
                    }
                }
                else
                {
                    game.StatusBox sb = fu.GetStatusBox();
                    if (sb.x_ < minLeft)
                    {
                        minLeft = sb.x_;
                    }
                    // Status boxes are treated as starting at the top edge, so the range reaches
                    // from y 0 down to the box height.
                    if (0 < minTop)
                    {
                        minTop = 0;
                    }
                    if (maxRight < sb.x_ + sb.GetWidth())
                    {
                        maxRight = sb.x_ + sb.GetWidth();
                    }
                    if (maxBottom < sb.GetHeight())
                    {
                        maxBottom = sb.GetHeight();
                    }
                }
            }
            // Both branches always lower minTop, so it keeps its start value only when no unit was
            // added.
            if (minTop == int.MaxValue)
            {
                return null;
            }

            int[] result = new int[]
        {
            minLeft,
            minTop,
            maxRight - minLeft,
            maxBottom - minTop,
        };
            return result;
        }

        /// <summary>
        /// The frame is focused only when this target is the one the sub form has selected. Touch
        /// areas are added whenever there is a selection at all.
        /// </summary>
        public void DrawTargetRange(bririlin.unity.ui.Graphics g, game.field.BattleTarget target, int xi, int yi)
        {
            form.FormManager fm = form.FormManager.GetInstance();
            bririlin.unity.form.FormBase topForm = fm.GetTopForm();

            form.SubForm sf = null;

            // A selection exists only while a sub form is on top; otherwise select stays null and
            // no touch area is added.
            if (topForm.GetId() == FormData.FORM_SUB)
            {
                sf = (form.SubForm)topForm;
            }

            game.field.BattleTarget select = null;

            game.CommandBox cbox = game.CommandBox.GetInstance();
            if (sf != null)
            {
                select = sf.GetSelectTarget();
            }

            int[] bounds = GetTargetRange(target, select == target);
            if (bounds == null)
            {
                return; //********** return
            }

            DrawTargetFrame(g, bounds[0], bounds[1], bounds[2], bounds[3], select == target, 0);

            if (select != null)
            {
                // The touch area is 1 px larger than the frame on each side. The parameter puts
                // 0x0f in bits 16 and up, and the joined xi and yi below them. The ushort cast
                // keeps that joined value within 16 bits, so a negative xi or yi cannot spill into
                // the tag.
                surface.GameView.AddTouch(g, VTID_SKILL_SELECT, bounds[0] - 1, bounds[1] - 1, bounds[2] + 2, bounds[3] + 2, (0x0f << 16) | (ushort)bririlin.unity.util.BitUtil.Join((sbyte)xi, (sbyte)yi));
            }
        }

        public void DrawTargetFrame(bririlin.unity.ui.Graphics g, int x, int y, int width, int height, bool focus, int spread = 0, bool midframe = true)
        {
            // Frame sets are 10 frames apart: 0 for the plain frame, 10 for the focused one.
            // Within a set, frames 0 to 3 are corners and 4 to 7 are edge pieces.
            int kind = focus ? 10 : 0;

            // コーナー部分描画
            int ss = spread;
            resField_.DrawSeb(g, x + ss, y + ss, RESFIELD_ICON_COLOR_N2, kind + 0);
            resField_.DrawSeb(g, x + width - ss, y + ss, RESFIELD_ICON_COLOR_N2, kind + 1);
            resField_.DrawSeb(g, x + ss, y + height - ss, RESFIELD_ICON_COLOR_N2, kind + 2);
            resField_.DrawSeb(g, x + width - ss, y + height - ss, RESFIELD_ICON_COLOR_N2, kind + 3);
            if (midframe)
            {
                // Each edge piece takes 14 px plus a 6 px gap. Pieces fill the space between the
                // corners, and the leftover space is split evenly on both sides. Example: width
                // 100 gives x1 = x + 20 and x2 = x + 86, so repeat is 66 / 20 = 3 and leftover 6
                // shifts x1 by 3, placing pieces at x + 23, 43 and 63.
                int d = 6;
                int size = 14;

                int x1 = x + size + d;
                int x2 = x + width - size;
                int repeat = (x2 - x1) / (size + d);
                x1 += (x2 - x1 - repeat * (size + d)) / 2;
                for (int i = 0; i < repeat; i++)
                {
                    resField_.DrawSeb(g, x1, y + ss, RESFIELD_ICON_COLOR_N2, kind + 4);
                    resField_.DrawSeb(g, x1, y + height - ss, RESFIELD_ICON_COLOR_N2, kind + 5);
                    x1 += size + d;
                }

                // The same spacing and centering are used for the left and right edges along y.
                int y1 = y + size + d;
                int y2 = y + height - size;
                repeat = (y2 - y1) / (size + d);
                y1 += (y2 - y1 - repeat * (size + d)) / 2;
                for (int i = 0; i < repeat; i++)
                {
                    resField_.DrawSeb(g, x + ss, y1, RESFIELD_ICON_COLOR_N2, kind + 6);
                    resField_.DrawSeb(g, x + width - ss, y1, RESFIELD_ICON_COLOR_N2, kind + 7);
                    y1 += size + d;
                }
            }
        }

        /// <summary>
        /// アドベンチャー時のインベントリの最大数を取得する。
        /// </summary>
        public int GetAdvInventoryMax()
        {
            // A fixed limit of 3.
            int value = 3;
            return value;
        }

        public void DrawNew(bririlin.unity.ui.Graphics g, int x, int y, int anchor = 0, float scale = 0.67f)
        {
            // The scale pivots on (0, 0), so the given position is scaled along with the icon;
            // PopMatrix undoes it.
            g.PushMatrix(bririlin.unity.ui.Matrix.Scale(scale, scale, 0, 0));
            if (anchor == 0)
            {
                // Without an anchor, the icon is drawn 3 px right of x.
                resCom_.DrawSeb(g, x + 3, y, RESCOM_ICON_NEW, 0);
            }
            else
            {
                resCom_.DrawSebAnchor(g, x, y, RESCOM_ICON_NEW, 0, anchor);
            }
            g.PopMatrix();
        }

        /// <summary>
        /// 素材飛行機、アイテムの合成経験値を評価する。
        /// 取得ＳＰは 1/3 。
        /// 計算式等は考察中。
        /// </summary>
        public int GetComposeExp(game.DataPack data)
        {
            if (data == null)
            {
                return 0;
            }
            int exp = 0;
            int rare = 0;
            if (data.type_ == 2)
            {
                game.Airplane plane = data.GetPlane();
                rare = plane.GetData().rare_;

                int powerValue = plane.GetData().GetValue() + plane.quality_;
                // Power 1 gives 30, and each further point adds 10.
                exp += 30 + (powerValue - 1) * 10;
                long exp2 = 0;
                // Adds the experience spent on each level below the current one; a level 1 plane
                // adds nothing. One third of that sum is added, cut to int.
                for (int i = plane.level_ - 1; 1 <= i; i--)
                {
                    exp2 += plane.GetNextExp(i);
                }
                exp += (int)(exp2 / 3);
            }
            else if (data.type_ == 0)
            {
                game.Parts parts = data.GetParts();
                rare = parts.GetData().rare_;

                int powerValue = parts.GetData().GetValue() + parts.quality_;
                // Parts use a smaller scale: power 1 gives 10, and each further point adds 5.
                exp += 10 + (powerValue - 1) * 5;
                long exp2 = 0;
                for (int i = parts.level_ - 1; 1 <= i; i--)
                {
                    exp2 += parts.GetNextExp(i);
                }
                exp += (int)(exp2 / 3);
            }
            else if (data.type_ == 10)
            {
                game.Item item = data.GetItem();
                // An item with its own fixed value returns it as is, with no rarity, wappen or
                // rounding applied.
                if (item.GetData().composeExp_ != -1)
                {
                    return item.GetData().composeExp_; //*** return
                }
                rare = item.GetData().rare_;

                int powerValue = item.GetData().GetValue(false) + item.GetQuality();
                // Item base grows with the square of power: power 2 gives 20 + 12 = 32.
                exp += 20 + powerValue * powerValue * 3;
            }

            // Red doubles the value, gold triples it and prism makes it four times.
            if (rare == form.SelectPartsForm.BORDER_RED)
            {
                exp += exp;
            }
            else if (rare == form.SelectPartsForm.BORDER_GOLD)
            {
                exp += exp * 2;
            }
            else if (rare == form.SelectPartsForm.BORDER_PRISM)
            {
                exp += exp * 3;
            }

            AppData app = AppData.GetInstance();
            for (int i = 0; i < app.wappenData_.Length; i++)
            {
                data.WappenData wap = app.wappenData_[i];
                if (wap != null)
                {
                    if (wap.HasGet())
                    {
                        // Each wappen works on the total so far, so bonuses compound: two 10%
                        // wappens turn 100 into 110 and then 121.
                        exp += exp * wap.compose_ / 100;
                    }
                }
            }

            // Integer division rounds down, so 121 becomes 120.
            exp = exp / 5 * 5; // 5刻み.
            return exp;
        }

        /// <summary>
        /// Renders a creature standing on a stage into a new image and returns it to the caller. A
        /// rank of -1 leaves out the creature. Rank 0 shifts the creature right; rank 3 sets an
        /// attack pose; ranks 0 and 1 also get a blur. Shape data for other creatures is dropped,
        /// and images loaded here are freed before returning.
        /// </summary>
        public bririlin.unity.ui.Image MakePhoto(data.CreatureData creature, data.StageData stage, int rank)
        {
            // Only the creature's own shape is marked as needed. Any other loaded shape is
            // dropped, and the needed one is queued if it is not yet loaded.
            bool[] changeShape = new bool[creatureShapeFiles_.Length];
            changeShape[creature.GetShapeIndex()] = true;
            java.util.Vector unload = new java.util.Vector();
            for (int i = 0; i < creatureShape_.Length; i++)
            {
                if (creatureShape_[i] != null && !changeShape[i])
                {
                    creatureShape_[i] = null;
                }
                if (creatureShape_[i] == null && changeShape[i])
                {
                    unload.AddElement(new java.lang.JInteger(i));
                }
            }
            LoadShapeData(null, Util.IntegerVectorToIntAry(unload));

            // クリエイト系のロード.
            System.Collections.Generic.List<int> unloadImgs = new System.Collections.Generic.List<int>();
            creature.Use();
            // A creature with a single image index needs only that image. Otherwise every sprite
            // of every frame is scanned for images that have a file name but are not loaded yet,
            // and Contains keeps each one queued only once.
            if (creature.image_ != -1)
            {
                if (creatureImages_[creature.image_] == null)
                {
                    unloadImgs.Add(creature.image_);
                }
            }
            else
            {
                bririlin.unity.ui.Seb seb = creature.GetSeb();
                int maxFrame = seb.GetMaxFrame();
                for (int i = 0; i < maxFrame; i++)
                {
                    int[][] sprites = seb.GetSprites(i);
                    for (int j = 0; j < sprites.Length; j++)
                    {
                        int img = sprites[j][1];
                        if (0 <= img && img < creatureImageFiles_.Length
                                && creatureImageFiles_[img] != null
                                && creatureImages_[img] == null
                                && !unloadImgs.Contains(img))
                        {
                            unloadImgs.Add(img);
                        }
                    }
                }
            }
            // The archive is opened only when something must be loaded. The finally closes it even
            // if a load throws, and that exception still leaves MakePhoto.
            if (unloadImgs.Count > 0)
            {
                bririlin.unity.util.JarInflater jar = null;
                try
                {
                    jar = new bririlin.unity.util.JarInflater("creature");
                    for (int i = 0; i < unloadImgs.Count; i++)
                    {
                        string file = creatureImageFiles_[unloadImgs[i]];
                        // An empty file name falls back to the default name built from the image
                        // index.
                        if (java.lang.StringEx.Length(file) == 0)
                        {
                            file = GetDefaultCreatureImageFile(unloadImgs[i]);
                        }

                        bririlin.unity.ui.Image new_image = bririlin.unity.ui.Image.Load(jar.GetData(file), bririlin.unity.ui.Image.Format.NONE, bririlin.unity.ui.Image.Filter.NONE);
                        // An optional companion file with the same base name and ".opt" is applied
                        // to the image when the archive has it.
                        string optName = Util.GetFileNameWithoutExtension(file) + ".opt";
                        if (jar.Exist(optName))
                        {
                            new_image.LoadOptimize(jar.GetData(optName));
                        }

                        creatureImages_[unloadImgs[i]] = new_image;
                    }
                }
                finally
                {
                    if (jar != null)
                        jar.Close();
                }
            }

            // フィールドロード
            data.AreaData area = stage.GetArea();
            // A temporary field is built for this stage only, to draw the background.
            game.field.Field field = new game.field.Field();
            field.Init(area, stage, null, stage.GetLandform(), true);

            // ステージ画像ロード.
            System.Collections.Generic.List<int> unloadStageImgs = new System.Collections.Generic.List<int>();
            // The field reports which stage sprite sets it uses, and their missing images are
            // queued the same way as the creature's.
            int[] imgs = field.GetUsingSebList();
            for (int i = 0; i < imgs.Length; i++)
            {
                bririlin.unity.ui.Seb seb = resStage_.seb[imgs[i]];
                int maxFrame = seb.GetMaxFrame();
                for (int j = 0; j < maxFrame; j++)
                {
                    int[][] sprites = seb.GetSprites(j);
                    for (int k = 0; k < sprites.Length; k++)
                    {
                        int img = sprites[k][1];
                        if (0 <= img && img < stageImageFiles_.Length
                                && stageImageFiles_[img] != null
                                && resStage_.img[img] == null
                                && !unloadStageImgs.Contains(img))
                        {
                            unloadStageImgs.Add(img);
                        }
                    }
                }
            }
            // Failures while loading stage images are ignored, and the photo is drawn with
            // whatever loaded. Images stored before the failure are still freed at the end.
            if (unloadStageImgs.Count > 0)
            {
                bririlin.unity.util.JarInflater jar = null;
                try
                {
                    jar = new bririlin.unity.util.JarInflater(bririlin.unity.io.RecordStore.ReadRecord(1, 4));
                    for (int i = 0; i < unloadStageImgs.Count; i++)
                    {
                        string file = stageImageFiles_[unloadStageImgs[i]];
                        bririlin.unity.ui.Image new_image = bririlin.unity.ui.Image.Load(jar.GetData(file), bririlin.unity.ui.Image.Format.NONE, bririlin.unity.ui.Image.Filter.NONE);
                        string optName = Util.GetFileNameWithoutExtension(file) + ".opt";
                        if (jar.Exist(optName))
                        {
                            new_image.LoadOptimize(jar.GetData(optName));
                        }

                        resStage_.img[unloadStageImgs[i]] = new_image;
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    if (jar != null)
                        jar.Close();
                }
            }

            // ビューポート作成。
            game.Fighter fighter = new game.Fighter();
            if (creature.baseArea_ == 2) // area of sky
            {
                // Sky creatures are placed at height 3000; every other creature is placed at
                // height 0.
                fighter.Init(2, creature, 1, 100, false, 1);
                fighter.SetPosition(0, 0, 3000);
            }
            else if (creature.baseArea_ == field.GetGroundArea())
            {
                fighter.Init(1, creature, 1, 100, false, 1);
                fighter.SetPosition(0, 0, 0);
            }
            else
            {
                fighter.Init(1, creature, 1, 100, false, 1);
                // とりあえず水平にそろえる.
                fighter.SetPosition(0, 0, 0);
            }

            game.field.Viewport vp = new game.field.Viewport();
            vp.field_ = field;
            vp.lightnings_ = new java.util.Vector();
            game.field.FieldUnit u = new game.field.FieldUnit();
            u.Init(2, fighter);
            // The viewport gets the single unit, and starts at height 3000 when the fighter's area
            // is 2.
            vp.Init(new game.field.FieldUnit[] { u }, 0, 0
                    , 100, 100, true, 0, 0, (u.fighter_.GetArea() == 2) ? 3000 : 0
                    , 0, game.field.Viewport.ViewTypes.Battle);
            // 77 by 76 is the base photo size; the fighter may enlarge it further down.
            vp.SetViewportRect(0, 0, 77, 76);
            float height = 0;
            if (u.area_ == 2)
            {
                height = 3000;
            }
            // The fighter is placed once to measure its render rectangle, then moved so that
            // rectangle is centered on x 0. Example: offset -10 and width 40 give x -10, so it
            // spans -20 to 20.
            fighter.SetPosition(0, 0, height);
            int[] rect = fighter.GetRenderRect();
            fighter.SetPosition(-rect[0] - rect[2] / 2, 0, height);
            // Util.Randomize receives the creature id before the update count is drawn from
            // Util.Random(40).
            Util.Randomize(fighter.creature_.id_);
            // カメラのお尻を動かすため初期状態から更新処理.
            int cnt = Util.Random(40);
            bririlin.unity.ui.Image offImage = null;
            for (int i = 0; i < cnt; i++)
            {
                vp.BeginUpdate();
                vp.EndUpdate();
            }

            // The fighter sits in the shared fighters_ list only while rendering. The finally
            // removes the last element, so the list is restored even if rendering throws.
            fighters_.AddElement(fighter);
            try
            {
                rect = vp.GetViewRect();
                // Ground creatures get the camera and its target raised by 60.
                if (u.area_ != 2)
                {
                    int diff = 60;
                    vp.camera_[2] += diff;
                    vp.cameraAt_[2] += diff;
                }
                // Moves the target further along z by the current camera-to-target gap, doubling
                // that gap. Example: camera 100 and target 160 put the target at 220.
                float diff2 = vp.cameraAt_[2] - vp.camera_[2];
                vp.cameraAt_[2] += diff2;
                // Leftover z-sort objects are cleared so that nothing from an earlier frame is
                // drawn into the photo.
                ClearZSortObjects();
                int[] rect2 = vp.GetViewRect();
                // Screen offset of the fighter, placed relative to the view center and shifted by
                // the camera's height; ground creatures are moved 30 px further up.
                int ofsX = (int)(rect2[0] + rect2[2] / 2 - vp.camera_[0]);
                int ofsY = (int)(rect2[1] + rect2[3] / 2 + vp.camera_[2] - vp.camera_[1]);
                if (u.area_ != 2)
                {
                    ofsY -= 30;
                }
                int[] rect3 = fighter.GetPerspectiveRect();
                int x1 = ofsX + rect3[0];
                int y1 = ofsY + rect3[1];
                int x2 = x1 + rect3[2];
                int y2 = y1 + rect3[3];
                // A creature sticking out left, right or above the view gets a larger image; the
                // bottom edge is not checked.
                if (x1 < rect2[0] || rect2[0] + rect2[2] < x2 || y1 < rect2[1])
                {
                    // Each ratio is the sprite's extent as a percentage of 77 or 76, passed
                    // through ClampMin with 100, and the larger ratio scales both sides. Example:
                    // a 154 by 114 sprite gives 200 and 150, so the image is 154 by 152.
                    int wRatio = ClampMin((rect3[2]) * 100 / 77, 100);
                    int hRatio = ClampMin((rect3[3]) * 100 / 76, 100);
                    int ratio = wRatio > hRatio ? wRatio : hRatio;
                    int w = 77 * ratio / 100;
                    int h = 76 * ratio / 100;
                    offImage = bririlin.unity.ui.Image.CreateImage(w, h, bririlin.unity.ui.Image.Format.INDEX__1, bririlin.unity.ui.Image.Filter.NONE);

                    vp.SetViewportRect(0, 0, w, h);
                    rect2 = vp.GetViewRect();
                    ofsX = (int)(rect2[0] + rect2[2] / 2 - vp.camera_[0]);
                    ofsY = (int)(rect2[1] + rect2[3] / 2 + vp.camera_[2] - vp.camera_[1]);
                    if (u.area_ != 2)
                    {
                        ofsY -= 30;
                    }

                    if (u.area_ != 2)
                    {
                        // Ground creatures raise the camera by the extra height; only half of
                        // anything beyond 10 px counts. Example: h 152 gives 76, which becomes 10
                        // + 33 = 43.
                        int diff3 = h - 76;
                        if (diff3 > 10)
                        {
                            diff3 = 10 + (diff3 - 10) / 2;
                        }
                        vp.camera_[2] += diff3;
                        vp.cameraAt_[2] += diff3;
                        ofsY += diff3;

                    }
                }
                else
                {
                    offImage = bririlin.unity.ui.Image.CreateImage(77, 76, bririlin.unity.ui.Image.Format.INDEX__1, bririlin.unity.ui.Image.Filter.NONE);
                }
                if (rank == 0)
                {
                    // Rank 0 pushes the creature right by half the view width.
                    ofsX += rect2[2] / 2;
                }
                if (rank == 3)
                {
                    // Looping attack animations are posed by their animation speed as the frame.
                    // Others are switched to the attack state at a frame taken from ClampMax over
                    // 2 and the last frame index.
                    if (fighter.IsLoopAttackAnimation())
                    {
                        fighter.frame_ = creature.GetAnimationSpeed();
                    }
                    else
                    {
                        fighter.state_ = game.Fighter.ATTACK;
                        fighter.frame_ = ClampMax(2, creature.GetSeb().GetMaxFrame() - 1);
                    }
                }

                // ビューポートを地面に向ける。
                bririlin.unity.graphics.Offscreen.Render(offImage, (bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen) =>
                {
                    // The background is z-sorted, drawn and cleared before the fighter is
                    // rendered, so the two are sorted apart and background pieces cannot overlap
                    // the creature.
                    RenderZBackGround(vp, field, 0);
                    Zsort(0);
                    DrawZSortObjects(g, 0, false);
                    ClearZSortObjects();
                    if (rank != -1)
                    {
                        fighter.Render(ofsX, ofsY);
                    }
                    Zsort(0);
                    DrawZSortObjects(g, 0, false);
                    return true;
                });

                int w2 = 154;
                int h2 = 152;
                // The photo is stored at 154 by 152, twice the 77 by 76 base; DrawPhotoFrame draws
                // images at half scale.
                offImage.Resize(w2, h2);
                if (rank == 0 || rank == 1)
                {
                    UnityEngine.Color[][] back = java.util.JTool.MakeArray<UnityEngine.Color[][]>(new int[] { offImage.GetHeight(), 2 });
                    UnityEngine.Color[] pix = offImage.GetPixels(0, 0, offImage.GetWidth(), offImage.GetHeight());
                    // Four blur passes. Each pixel mixes its own color at double weight with the
                    // mean of its upper-left and lower-right neighbours.
                    for (int times = 0; times < 4; times++)
                    {
                        int back_y = 0;
                        int nw = offImage.GetWidth();
                        int nh = offImage.GetHeight();
                        // The loop runs one column past the end so the last computed column still
                        // gets written back.
                        for (int x = 0; x <= nw; x++)
                        {
                            if (x < nw)
                            {
                                for (int y = 0; y < nh; y++)
                                {
                                    UnityEngine.Color a = new UnityEngine.Color(0, 0, 0, 1);
                                    int b_amout = 0;
                                    if (0 <= x - 1 && 0 <= y - 1)
                                    {
                                        a = a + pix[(y - 1) * nw + (x - 1)];
                                        b_amout++;
                                    }
                                    if (x + 1 < nw && y + 1 < nh)
                                    {
                                        a = a + pix[(y + 1) * nw + (x + 1)];
                                        b_amout++;
                                    }
                                    a = a / b_amout;
                                    back[y][back_y] = (a + pix[y * nw + x] * 2) / 3;
                                }
                            }

                            // Results go through a two-column ring buffer, and column x - 1 is
                            // written back only after column x is computed. That way every pixel
                            // in a pass reads unblurred neighbours.
                            if (x >= 1)
                            {
                                // This is the slot filled one column earlier. Example: back_y 0
                                // gives index 1.
                                int index = (back_y - 1 + back[0].Length) % back[0].Length;
                                for (int y = 0; y < nh; y++)
                                {
                                    pix[y * nw + x - 1] = back[y][index];
                                }
                            }

                            back_y = (back_y + 1) % back[0].Length;
                        }
                    }
                    offImage.SetPixels(0, 0, offImage.GetWidth(), offImage.GetHeight(), pix, 0);
                }
            }
            finally
            {
                fighters_.RemoveElementAt(fighters_.Size() - 1);
            }

            // 解放
            for (int i = 0; i < unloadImgs.Count; i++)
            {
                if (creatureImages_[unloadImgs[i]] != null)
                {
                    creatureImages_[unloadImgs[i]].Dispose();
                }
                creatureImages_[unloadImgs[i]] = null;
            }
            for (int i = 0; i < unloadStageImgs.Count; i++)
            {
                if (resStage_.img[unloadStageImgs[i]] != null)
                {
                    resStage_.img[unloadStageImgs[i]].Dispose();
                }
                resStage_.img[unloadStageImgs[i]] = null;
            }

            return offImage;
        }

        /// <summary>
        /// 写真を描画する。<br />
        /// 
        /// </summary>
        /// <param name="g">目標グラフィック.</param>
        /// <param name="x">左上 x</param>
        /// <param name="y">左上 y</param>
        /// <param name="image">利用イメージ. </param>
        /// <returns>写真の描画ポジション. </returns>
        public int[] DrawPhotoFrame(bririlin.unity.ui.Graphics g, int x, int y, bririlin.unity.ui.Image image, int width = 88, int height = 108)
        {
            if (g.CheckLocalMatrix())
            {
                g.PushMatrix(bririlin.unity.ui.Matrix.Translate(x, y));
                x = y = 0;
            }

            // 枠.
            g.SetColor(86, 86, 86);
            // A 1 px dark border around a light fill.
            g.FillRect(x, y, width, height);
            g.SetColor(247, 247, 247);
            g.FillRect(x + 1, y + 1, width - 2, height - 2);

            // The image is centered horizontally in a 77 px wide area, and the same margin is used
            // from the top. Example: width 88 gives 5.
            int imgX = (width - 77) / 2; // x で中心.
            int imgY = imgX;

            drawPhotoFrame_result[0] = imgX;
            drawPhotoFrame_result[1] = imgY;
            drawPhotoFrame_result[2] = IMG_W;
            drawPhotoFrame_result[3] = IMG_H;

            if (g.CheckLocalMatrix())
            {
                g.PushMatrix(bririlin.unity.ui.Matrix.Translate(imgX, imgY));
                imgX = imgY = 0;
            }
            else
            {
                imgX += x;
                imgY += y;
            }


            // 画像枠
            g.SetColor(4, 4, 4);
            g.FillRect(imgX - 1, imgY - 1, IMG_W + 2, IMG_H + 2);
            g.SetColor(146, 146, 146);
            // The right edge of the image border is drawn lighter than the rest.
            g.FillRect(imgX + IMG_W, imgY - 1, 1, IMG_H + 2);
            g.SetColor(0, 0, 0);
            g.FillRect(imgX, imgY, IMG_W, IMG_H);

            // 画像
            if (image != null)
            {
                // The image is drawn at half scale, so a 154 by 152 photo from MakePhoto fills a
                // 77 by 76 area.
                g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.5f, 0.5f, 0, 0));
                g.DrawImage(image, imgX, imgY);
                g.PopMatrix();
            }

            // The two pops mirror the two pushes in reverse order. This depends on
            // CheckLocalMatrix giving the same answer for the whole call.
            if (g.CheckLocalMatrix())
            {
                g.PopMatrix();
            }

            if (g.CheckLocalMatrix())
            {
                g.PopMatrix();
            }

            return drawPhotoFrame_result;
        }

        /// <summary>
        /// 写真用ゲージ描画。
        /// <pre class='code'> [_| | | | | ]または [_|  |  |  |  |  ]</pre>
        /// </summary>
        public void DrawPhotoGauge(bririlin.unity.ui.Graphics g, int x, int y, int width, int point, int max, int anchor = 0)
        {
            // The width is snapped to 1 + 6n. Example: width 40 gives 6 blocks and width 37.
            int num = (width - 1) / 6; // 1 ブロック 6 ピクセル.
            width = 1 + num * 6;

            int[] pos = bririlin.unity.ui.Graphics.GetAnchorPosition(x, y, width, 9, anchor);
            int sx = pos[0] + 1;
            int sy = pos[1] + 3;
            int swidth = width - 2;

            // The empty track is drawn first, and the filled part is drawn over it.
            DrawSebRepeat(g, resCom_, sx, sy, RESCOM_EXP, 2, swidth); // 空き.
            if (point > 0)
            {
                // 余剰分を描画する。
                swidth = bririlin.unity.graph.Graph.Easing(1, swidth, max - 1, point - 1, 0);
                // Frame 3 is used below the maximum, and frame 4 once point reaches max.
                if (point < max)
                {
                    DrawSebRepeat(g, resCom_, sx, sy, RESCOM_EXP, 3, swidth); // ゲージ.
                }
                else
                {
                    DrawSebRepeat(g, resCom_, sx, sy, RESCOM_EXP, 4, swidth); // ゲージ MAX.
                }
            }

            // The left cap and one divider per 6 px block are drawn last, so they sit on top of
            // the fill.
            resCom_.DrawSeb(g, pos[0], pos[1], RESCOM_EXP, 0);
            for (int i = 0; i < num; i++)
            {
                resCom_.DrawSeb(g, pos[0] + 1 + i * 6, pos[1], RESCOM_EXP, 1);
            }
        }

        /// <summary>
        /// Bonuses still in state 0 move to state 1 once the photo points reach their threshold. No
        /// bonus is moved back, so calling this again is harmless.
        /// </summary>
        public void UpdatePhotoBonus()
        {
            for (int i = 0; i < photoBonusData_.Length; i++)
            {
                data.PhotoBonusData pb = photoBonusData_[i];
                if (pb != null)
                {
                    if (pb.state_ == 0 && pb.points_ <= save_.ints[SAVEI_PHOTO_POINT])
                    {
                        pb.ChangeState(1); // 受取要求状態.
                    }
                }
            }
        }

        /// <summary>
        /// 写真受取要求状態のボーナスがあるどうかチェックする。
        /// </summary>
        /// <returns>true:  あり. 写真受取要求状態のボーナスがある. <br />
        /// false: なし. 写真受取要求状態のボーナスがない. </returns>
        public bool CheckAcquirePhotoBonus()
        {
            // Without the photo request flag, no bonus counts, whatever its state.
            if (!Check(FLAG_PHOTO_REQUEST))
            {
                return false;
            }

            for (int i = 0; i < photoBonusData_.Length; i++)
            {
                data.PhotoBonusData pb = photoBonusData_[i];
                if (pb != null)
                {
                    if (pb.state_ == 1)
                    {
                        return true; // 受取要求状態.
                    }
                }
            }

            return false;
        }


        public bool IsNewMedalshopItem()
        {
            // True as soon as any exchange item shown in the medal shop is still marked new.
            foreach (data.ItemData id in itemDataTable_[ITEM_CATEGORY_EXCHANGE])
            {
                if (id.IsExhibitMedalshop() && id.new_)
                {
                    return true; //***** return
                }
            }
            return false;
        }

        public int GetChallengeMedal()
        {
            // 4 medals plus 6 per stored count: 0 gives 4, and 2 gives 16.
            int result = 4 + save_.ints[SAVEI_CHALLENGE_MEDAL] * 6;
            return result;
        }

        public int GetPickMedalCost(data.StageData stage, int lockLevel)
        {
            // Only lockLevel matters: 3 below level 6, and 5 from level 6 up.
            int result = 3;
            if (lockLevel >= 6)
            {
                result = 5;
            }
            return result;
        }


        /// <summary>
        /// Draws the medal and point boxes aligned to the right edge: 63 px for medals, then 53 px
        /// for points. Example: width 400 with both boxes starts medals at 284 and points at 347.
        /// </summary>
        public void DrawMedalPoint(bririlin.unity.ui.Graphics g, int y, bool medal = true, bool point = true)
        {
            surface.GameView gv = surface.GameView.GetInstance();
            int width = gv.GetGameWidth();
            int py = y;
            if (medal)
            {
                width -= 63;
            }
            if (point)
            {
                width -= 53;
            }

            if (medal)
            {
                form.FormManager fm = form.FormManager.GetInstance();
                resCom_.DrawSeb(g, width, py, RESCOM_MEDAL_BG);
                resCom_.DrawSebAnchor(g, width + 18 + 9, py + 1 - 4, RESCOM_ICON_COIN_MEDAL, 0, 2);
                // メダル.
                DrawNumImage(g, RESCOM_NUM_NUM1, GetMedal(), width + 18 + 32 + 10, py + 1, 0, 4);
                // The plus sign, touch highlight and touch area appear only when the current form
                // is the top form.
                if (fm.GetCurrentForm() == fm.GetTopForm())
                {
                    // トップフォームのときは + を出す。
                    resCom_.DrawSebAnchor(g, width + 6, py, RESCOM_MEDAL_PLUS, 0);
                    if (surface.GameView.GetInstance().CheckTouch(VTID_CHARGE_GETMEDAL))
                    {
                        // While the medal area is touched, the box is drawn again with additive
                        // blending to highlight it, and the render mode is then reset.
                        g.SetRenderMode(bririlin.unity.ui.Graphics.RENDER_ADD, 128, 128);
                        resCom_.DrawSeb(g, width, py, RESCOM_MEDAL_BG, 1);
                        g.SetRenderMode();
                    }
                    surface.GameView.AddTouch(g, VTID_CHARGE_GETMEDAL, width - 5, py - 5, 80, 25, 0, bririlin.unity.surface.TouchOption.Create(bririlin.unity.surface.TouchOption.SOUND_PUSH_OK));
                }

                // Advances past the medal box so the point box follows it.
                width += 63;
            }
            if (point)
            {
                resCom_.DrawSeb(g, width, py, RESCOM_POINT_BG);
                resCom_.DrawSebAnchor(g, width + 14 + 4, py + 1, RESCOM_ICON_CHIP_POINT, 0, 2);
                // ポイント.
                DrawNumImage(g, RESCOM_NUM_NUM1, save_.ints[SAVEI_POINT], width + 18 + 32, py + 1, 0, 4);
            }
        }


        /// <summary>
        /// Clears per-session references and lists, creates new game, field, battle and runway
        /// forms, and clears the reserved-reset flag. It always returns true.
        /// </summary>
        public bool AllInit()
        {
            shopGoods_ = null;
            field_ = null;

            popupMessages_ = new java.util.Vector();
            popupScriptBuffer_ = null;

            viewportList_ = new java.util.Vector();

            vapourList_ = new java.util.Vector();
            vapourBuffer_ = new java.util.Vector();
            effect_ = new java.util.Vector();
            objects_ = new java.util.Vector();
            effectObjectBuffer_ = new java.util.Vector();
            effectObjects_ = new java.util.Vector();
            effectEvents_ = new java.util.Vector();

            // オフスクリーン利用中なので、現状はテクスチャ消去禁止。
            imgOffScreen_ = null;
            // Store updates are enabled again after the reset.
            updateStoreEnable_ = true;

            fighters_ = new java.util.Vector();

            consortList_ = null;

            challengeCoop_ = null;
            challengeOtherTeams_ = new data.Character[0][];

            emblemBuffer_ = new java.util.Vector();

            bullets_ = new java.util.Vector();
            pubObjects_ = new java.util.Vector();
            roomObjectEmphasis_ = new java.util.Vector();

            checkScriptWait_ = 0;
            checkScriptIndex_ = null;
            checkScriptData_ = null;

            auraGaugeUpCardInfo_ = null;

            // New form instances replace the old ones, so any state held in the previous forms is
            // dropped.
            frmGame_ = new form.GameForm();
            frmField_ = new form.FieldForm();
            frmBattle_ = new form.BattleForm();
            frmRunway_ = new form.RunwayForm();
            reservedAllInit_ = false;
            return true;
        }
    }
}
