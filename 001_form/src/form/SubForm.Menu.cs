/*
 * Drives the list and menu screens of SubForm: moving a selected row inside a fixed-size visible
 * window, drawing character lists and popup menus, and choosing soft labels per form type. select_
 * and scrollValue_ are shared by most of it. ScrollControl moves the selection with wrap-around,
 * and ScrollUpdate then slides scrollValue_ so the selected row stays visible; DrawCharaList and
 * DrawMenu read both to place and highlight rows. Popup menus are built with AddMenu; each frame
 * FrameMenu advances frame_, calls formMan_.DrawAllForms, applies key input and returns the chosen
 * {menuId, state} entry or null. DrawMenu scales its box by frame_, so the box grows over the
 * first frames after frame_ is reset.
 */
using System.Linq;
using kairo;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.surface;
using main;
using surface;
using data;
using game;
using java.lang;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        // ======================================================================
        //	スクロールコントロール
        // ======================================================================
        void ScrollControl(int num, int showMax)
        {
            // Works on the form's own select_; the three-argument overload returns the new value,
            // which is stored back here.
            select_ = ScrollControl(num, showMax, select_);
        }

        /// <summary>
        /// Returns the moved selection instead of writing select_, so callers can scroll any index
        /// with the same keys; scrollValue_ is still updated as a side effect through ScrollUpdate.
        /// </summary>
        int ScrollControl(int num, int showMax, int value)
        {
            // With no rows the result is forced to 0 and scrollValue_ is left untouched, which
            // also keeps the modulo below from dividing by zero.
            if (num <= 0)
            {
                return 0;
            }

            if (canvas_.CheckKeyRepeat(1 << 17))
            {
                // Key bit 1 << 17 steps back one row and wraps: with num = 5 and value = 0, (0 - 1
                // + 5) % 5 = 4, the last row. Adding num keeps the left side non-negative for any
                // value in range.
                value = (value - 1 + num) % num;
            }
            else if (canvas_.CheckKeyRepeat(1 << 19))
            {
                // Key bit 1 << 19 steps forward and wraps, so value 4 of 5 becomes 0. Because of
                // the else, only one of the two keys is honoured per call.
                value = (value + 1) % num;
            }

            // Runs even when no key was pressed, so a value changed elsewhere or a smaller num
            // still pulls the window into place.
            ScrollUpdate(num, showMax, value);

            return value;
        }

        /// <summary>
        /// Re-fits the scroll window around the form's current select_.
        /// </summary>
        public void ScrollUpdate(int num, int showMax)
        {
            ScrollUpdate(num, showMax, select_);
        }

        public void ScrollUpdate(int num, int showMax, int value)
        {
            // Zero or negative row counts leave the window as it is.
            if (num <= 0)
            {
                return;
            }

            // Old position kept to detect whether the window actually moved.
            int temp = scrollValue_;

            // Selection below the window: the window moves so the selected row becomes its last
            // visible row. With showMax = 4, scrollValue_ = 0 and value = 6, scrollValue_ becomes
            // 6 - 3 = 3, showing rows 3 to 6.
            if (value >= scrollValue_ + showMax)
            {
                scrollValue_ = value - (showMax - 1);
            }

            // Selection above the window: the selected row becomes the first visible row.
            if (value < scrollValue_)
            {
                scrollValue_ = value;
            }

            // Pulls the window back while it runs past the last row, never below 0. With num = 5,
            // showMax = 4 and scrollValue_ = 3 it steps down to 1, so rows 1 to 4 fill the window;
            // when num is smaller than showMax it ends at 0.
            while (scrollValue_ > 0 && num < scrollValue_ + showMax)
            {
                scrollValue_--;
            }

            // scrollSelect_ is cleared only when scrollValue_ changed; an unmoved window keeps its
            // value.
            if (temp != scrollValue_)
            {
                scrollSelect_ = 0;        // 連続スクロールをくるくるさせない
            }
        }

        /// <summary>
        /// Registers the scroll bar touch region (kind 14) as a strip 3 pixels wide just right of
        /// wnd[7], running from wnd[6] + 1 to wnd[8] - 1 and lengthened by expand. The option array
        /// carries the row count, visible row count and selectValueType for the touch handler; the
        /// region value is fixed at 1 &lt;&lt; 18.
        /// </summary>
        void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int selectValueType)
        {
            GameView.AddTouch(g, 14, wnd[7] + 2, wnd[6] + 1, 3, wnd[8] - wnd[6] - 2 + expand, 1 << 18, TouchOption.Create(new int[] { num, showMax, selectValueType }));
        }

        /// <summary>
        /// Same strip as DrawScroll but registered as touch kind 16, with a region value that
        /// defaults to 1 &lt;&lt; 18 and can be chosen by the caller.
        /// </summary>
        void DrawScroll2(Graphics g, int[] wnd, int num, int showMax, int expand, int selectValueType, int scrollValueType = 1 << 18)
        {
            GameView.AddTouch(g, 16, wnd[7] + 2, wnd[6] + 1, 3, wnd[8] - wnd[6] - 2 + expand, scrollValueType, TouchOption.Create(new int[] { num, showMax, selectValueType }));
        }

        // ======================================================================
        // クルーの名前とスキル一覧表示
        // ======================================================================
        void DrawCharaList(Graphics g, int[] wnd, int pageId, int[] list, int showMax)
        {
            // No check marks: every character sprite is drawn at the normal offset.
            DrawCharaList(g, wnd, pageId, list, showMax, null);
        }

        /// <summary>
        /// Draws a header for pageId 0 to 3, then up to showMax character rows starting at
        /// scrollValue_. For TYPE_RECRUIT_LIST the rows come from ary1_ as DataPack entries and
        /// list is not read; otherwise each list entry indexes apdat_.characters_, with -1 meaning
        /// an empty row. check, when given, is indexed by absolute row number, like list.
        /// </summary>
        void DrawCharaList(Graphics g, int[] wnd, int pageId, int[] list, int showMax, bool[] check)
        {
            // wnd[9] serves as the left edge and wnd[7] as the right edge; columns start 10 pixels
            // inside them.
            int x = wnd[9] + 10;
            int y = GetBoxHeaderY(wnd[6]);
            int right = wnd[7] - 10;
            int rowCount = 0;

            if (type_ == TYPE_RECRUIT_LIST)
            {
                rowCount = ary1_.Size();
            }
            else
            {
                rowCount = list.Length;
            }

            // The scroll strip is registered with the same row count that bounds the row loop
            // below, so touch scrolling and drawing agree.
            DrawScroll(g, wnd, rowCount, showMax, 0, 1 << 17);

            y = GetBoxHeaderY(wnd[6]);
            apdat_.resCom_.DrawSebAnchor(g, x + 35, (float)(y + 4), 10, 4);

            g.SetColor(60, 100, 200);

            if (pageId == 0)
            {
                g.SetColor(60, 100, 200);

                if (type_ != TYPE_RECRUIT_LIST)
                {
                    g.DrawString(LT("種類"), (float)(x + 76), (float)y);
                }

                g.DrawString(LT("職業"), (float)(wnd[7] - 60), (float)y, 4);
                g.DrawString(LT("スキル"), (float)(wnd[7] - 10), (float)y, 4);
            }
            else if (pageId == 1)
            {
                g.PushFont(10);
                g.SetColor(60, 100, 200);
                g.DrawString(LT("装備アイテム"), (float)(x + 56), (float)(y + 1));

                // Labels are right-aligned in 35-pixel steps from wnd[7] - 10, walking SUB_STATUS
                // backwards so its last entry is the rightmost column. The page 1 values use the
                // same arithmetic, so each value sits under its label.
                for (int i = 0; i < data.Character.SUB_STATUS.Length; i++)
                {
                    int j = data.Character.SUB_STATUS[data.Character.SUB_STATUS.Length - 1 - i];
                    int subX = wnd[7] - 10 - i * 35;
                    g.SetColor(60, 100, 200);
                    g.DrawString(data.Character.STATUSNAME[j], (float)subX + 5, (float)y + 1, 4);
                }

                g.PopFont();
            }
            else if (pageId == 2)
            {
                g.PushFont(10);

                // Same scheme with MAIN_STATUS and 24-pixel steps, matching the page 2 values.
                for (int i = 0; i < data.Character.MAIN_STATUS.Length; i++)
                {
                    int j = data.Character.MAIN_STATUS[data.Character.MAIN_STATUS.Length - 1 - i];
                    int subX = wnd[7] - 10 - i * 24;
                    g.SetColor(60, 100, 200);
                    g.DrawString(data.Character.STATUSNAME[j], (float)subX, (float)y + 1, 4);
                }

                g.PopFont();
            }
            else if (pageId == 3)
            {
                g.SetColor(60, 100, 200);
                g.DrawString(LT("所属元"), (float)(x + 76), (float)(y));
                g.DrawString(LT("契約金"), (float)(wnd[7] - 10 + 6), (float)(y), 4);
            }

            // First row position; each row then advances 19 pixels.
            y = wnd[6] + 9;

            // Only the visible slice from scrollValue_ to scrollValue_ + showMax - 1 is drawn, cut
            // short at rowCount. With scrollValue_ = 3, showMax = 4 and rowCount = 5, only rows 3
            // and 4 appear.
            for (int i = scrollValue_; i < scrollValue_ + showMax; i++)
            {
                if (i >= rowCount)
                {
                    break;
                }

                // chara stays null for an empty list slot, and recruitCost stays 0 outside the
                // recruit list, so page 3 draws a cost of 0 there.
                data.Character chara = null;
                int recruitCost = 0;

                if (type_ == TYPE_RECRUIT_LIST)
                {
                    DataPack d = (DataPack)ary1_.ElementAt(i);
                    chara = d.GetChara();
                    // The recruit cost is the first option value of the pack.
                    recruitCost = d.opt_[0];
                }
                else if (list[i] != -1)
                {
                    chara = apdat_.characters_[list[i]];
                }

                if (chara != null)
                {
                    // The clip keeps the sprite from being drawn above y - 5; it is cleared right
                    // after, so later drawing is not clipped.
                    g.SetClip(0, y + 13 - 18, 240, 240);

                    // A checked row shifts the sprite 5 pixels right (x + 12 instead of x + 7).
                    if (check != null && check[i])
                    {
                        apdat_.DrawHuman(g, x + 12, y + 13, 1, 1, chara, 0, 0, -1);
                    }
                    else
                    {
                        apdat_.DrawHuman(g, x + 7, y + 13, 1, 1, chara, 0, 0, -1);
                    }

                    g.ClearClip();
                }

                // In pupil lists the current pupil's row gets a background slightly larger than
                // the selection bar (16 pixels high instead of 14), drawn first so the selection
                // fill lands on top of it.
                if (type_ == TYPE_PUPIL_SELECT_LIST || type_ == TYPE_PUPIL_DELETE_LIST)
                {
                    if (chara != null && chara == apdat_.GetPupil())
                    {
                        int subX = x + 20;
                        g.SetColor(100, 255, 200);
                        g.FillRect(subX - 2, y - 2, wnd[7] - 10 - subX + 4, 16);
                    }
                }

                // The selection bar starts right of the sprite (x + 20) for filled rows but at x
                // for empty rows, whose text starts at x.
                if (select_ == i)
                {
                    int subX = x + 20;

                    if (chara == null)
                    {
                        subX = x;
                    }

                    g.SetColor(AppData.COLOR_SELECT_BG);
                    g.FillRect(subX - 1, y - 1, wnd[7] - 10 - subX + 2, 14);
                }

                // Each row registers a touch region whose value is 1 << 17 combined with the
                // absolute row index i, so a hit can be mapped back to the row.
                GameView.AddTouch(g, 13, x - 1, y - 1, wnd[7] - 10 - x + 2, 14, 1 << 17 | i);
                // color is kept so later columns can return to it after drawing in other colours.
                int color = (select_ == i) ? AppData.COLOR_SELECT_TEXT : AppData.COLOR_FONT_BLACK;
                g.SetColor(color);

                // An empty row in the pupil select list shows a register-new-pupil label instead
                // of character data.
                if (type_ == TYPE_PUPIL_SELECT_LIST && chara == null)
                {
                    g.DrawString(LT("新弟子を登録する"), (float)x, (float)y);
                }
                else
                {
                    apdat_.DrawNumImage(g, 88, chara.level_, x + 35, y, 0, 4);

                    // Characters whose belongTeamId_ passes CheckFriend get an extra marker left
                    // of the row.
                    if (apdat_.CheckFriend(chara.belongTeamId_))
                    {
                        apdat_.resCom_.DrawSeb(g, x - 9, y - 2, 99, 1);
                    }

                    if (pageId == 0)
                    {
                        // The recruit list shows the full name in a 72-pixel box; other lists show
                        // omit_ in 40 pixels followed by the type name, drawn in the header colour
                        // unless the row is selected.
                        if (type_ == TYPE_RECRUIT_LIST)
                        {
                            g.DrawText(chara.name_, (float)(x + 40), (float)y, 72, 0);
                        }
                        else
                        {
                            g.DrawText(chara.omit_, (float)(x + 40), (float)y, 40, 0);
                            if (select_ != i)
                            {
                                g.SetColor(60, 100, 200);
                            }
                            g.DrawString(chara.GetTypeName(), (float)(x + 76), (float)(y));
                        }

                        // Restores the row colour after the type name may have been drawn in the
                        // header colour.
                        g.SetColor(color);
                        data.JobData job = chara.GetJob();
                        apdat_.resCom_.DrawSeb(g, x + 118, (float)(y - 3), 79, job.icon_);
                        // The slot count comes from GetEquipSkillMax, so it can differ by
                        // character.
                        int skillSlots = chara.GetEquipSkillMax();

                        for (int j = 0; j < skillSlots; j++)
                        {
                            // Skill icons are right-aligned, 15 pixels apart. With skillSlots = 3, slot
                            // 0 sits 30 pixels left of the last one.
                            int subX = wnd[7] - 10 - 14 - 15 * (skillSlots - j - 1);
                            int equipSkill = chara.equipSkill_[j];

                            // -1 marks an empty slot, which still draws an icon through a null
                            // SkillData; otherwise equipSkill indexes both skillData_ and the
                            // character's skillLevel_.
                            if (equipSkill == -1)
                            {
                                apdat_.DrawIcon(g, subX, y - 1, (data.SkillData)null, 0, true);
                            }
                            else
                            {
                                apdat_.DrawIcon(g, subX, y - 1, apdat_.skillData_[equipSkill],
                                    (int)chara.skillLevel_[equipSkill], true);
                            }
                        }
                    }
                    else if (pageId == 1)
                    {
                        // Four equipment icons, 16 pixels apart, starting at x + 56 under the
                        // equipment header.
                        for (int j = 0; j < 4; j++)
                        {
                            apdat_.DrawIcon(g, x + 56 + j * 16, y - 1, chara.equips_[j], true, true);
                        }

                        g.PushFont(10);

                        for (int i2 = 0; i2 < data.Character.SUB_STATUS.Length; i2++)
                        {
                            int j = data.Character.SUB_STATUS[data.Character.SUB_STATUS.Length - 1 - i2];
                            int subX = wnd[7] - 10 - i2 * 35;
                            g.DrawString((long)chara.GetStatus(j), (float)subX, (float)y + 1, 4);
                        }

                        g.PopFont();
                    }
                    else if (pageId == 2)
                    {
                        g.PushFont(10);

                        for (int i2 = 0; i2 < data.Character.MAIN_STATUS.Length; i2++)
                        {
                            int j = data.Character.MAIN_STATUS[data.Character.MAIN_STATUS.Length - 1 - i2];
                            int subX = wnd[7] - 10 - i2 * 24;
                            g.DrawString((long)chara.GetStatus(j), (float)subX, (float)y + 1, 4);
                        }

                        g.PopFont();
                    }
                    else if (pageId == 3)
                    {
                        // Page 3 colours the team name grey for type_ 1 and blue for state_ 2,
                        // checked in that order; otherwise the row colour stays.
                        g.DrawText(chara.omit_, (float)(x + 40), (float)y, 40, 0);

                        if (chara.type_ == 1)
                        {
                            g.SetColor(128, 128, 128);
                        }
                        else if (chara.state_ == 2)
                        {
                            g.SetColor(0, 0, 0xFF);
                        }

                        g.DrawText(chara.GetBelongTeamName(), (float)(x + 76), (float)(y), 65, 0);
                        g.SetColor(color);

                        // The cost turns red when CheckMoney fails for it.
                        if (!apdat_.CheckMoney(recruitCost))
                        {
                            g.SetColor(255, 0, 0);
                        }

                        g.DrawString(YEN(recruitCost), (float)(wnd[7] - 10), (float)(y), 4);
                    }
                }

                // The pointer sprite is drawn only for the selected row, and only while this form
                // is on top.
                if (apdat_.IsTopForm(this) && select_ == i)
                {
                    apdat_.resCom_.seb[2].Draw(g, x - 12, (float)y + 6, apdat_.resCom_.img, -1);
                }

                y += 19;
            }
        }

        // ======================================================================
        // メニュー
        // ======================================================================
        void AddMenu(int menuId, int state)
        {
            // Appends one {menuId, state} entry, so menus keep insertion order and select_ in
            // DrawMenu and FrameMenu indexes this array. The array is rebuilt one larger on every
            // call, so a null menus_ is first replaced by an empty array.
            if (menus_ == null)
            {
                menus_ = new int[][] { };
            }

            int[][] temp = new int[menus_.Length + 1][];

            if (menus_.Length > 0)
            {
                JSystem.Arraycopy(menus_, 0, temp, 0, menus_.Length);
            }

            // state is read by DrawMenu: zero or below draws the entry greyed out.
            temp[temp.Length - 1] = new int[] { menuId, state };
            menus_ = temp;
        }

        void DrawMenu(Graphics g, int type)
        {
            // Cursor shown by default.
            DrawMenu(g, type, true);
        }

        /// <summary>
        /// type picks one of three widths (82, 75 or 42 pixels) and the item sprite pair. Each row
        /// is 25 pixels high, so 4 entries make a box 25 * 4 + 3 = 103 pixels tall.
        /// </summary>
        void DrawMenu(Graphics g, int type, bool cursor)
        {
            int div = 3;
            int h = 25;
            int h2 = h * menus_.Length + 3;

            int[] w = new int[] { 82, 75, 42 };
            int w2 = w[type];

            int fx = 0;
            int fy = 0;

            // If the box would pass the right edge of the game area, fx becomes a negative offset
            // from the current origin. With origin X 200, width 82 and game width 240, fx = 240 -
            // 82 - 200 = -42, so the box ends exactly at the edge.
            if (g.GetOriginX() + w2 > view_.GetGameWidth())
            {
                fx = view_.GetGameWidth() - w2 - g.GetOriginX();
            }

            // Same correction against the game height.
            if (g.GetOriginY() + h2 > view_.GetGameHeight())
            {
                fy = view_.GetGameHeight() - h2 - g.GetOriginY();
            }

            g.SetColor(24, 24, 24);
            // Outline size is scaled by frame_ / 3, so while FrameMenu raises frame_ from 1 to 3
            // the box is drawn at one third, two thirds and full size. Multiplication comes before
            // the integer division, e.g. 82 * 1 / 3 = 27.
            g.DrawRect(fx, fy, (w2) * frame_ / div, (h2) * frame_ / div);

            g.SetColor(93, 63, 34);
            g.DrawRect(fx, fy, (w2 - 1) * frame_ / div, (h2 - 1) * frame_ / div);

            g.SetColor(24, 24, 24);
            g.DrawRect(fx, fy, (w2 - 1) * frame_ / div, 0);

            for (int i = 0; i < menus_.Length; i++)
            {
                int[] menu = menus_[i];

                // メニュー項目ウィンドウを表示
                int w3 = 1000 * frame_ / div;
                // w3 above grows the same way: 333, 666 and 1000 for frame_ 1 to 3. The item
                // sprite id is type * 2 for a normal row and type * 2 + 1 for the selected row.
                int imgId = type * 2;
                if (i == select_)
                {
                    imgId++;
                }

                apdat_.DrawSeb(g, fx + 1, (fy + 1 + h * i), apdat_.resCom_.seb[13], apdat_.resCom_.img, imgId, w3, w3);

                // 文字を表示
                int x = fx + 10;

                // Type 0 menus indent their content 10 more pixels.
                if (type == 0)
                {
                    x += 10;
                }

                int iy = fy + 5 + h * i;
                int textX = 0;

                // idY is the text position, raised one pixel on the selected row to match the
                // lifted icon.
                int idY = iy + 3;

                if (type_ == TYPE_MAIN_MENU)
                {
                    int imgIdMode = 0;

                    // Main menu entries map their menu id to an icon frame; ids not listed keep
                    // frame 0.
                    switch (menu[0])
                    {
                        case 11:
                            imgIdMode = 0;
                            break;
                        case 40:
                            imgIdMode = 1;
                            break;
                        case 10:
                            imgIdMode = 3;
                            break;
                        case 14:
                            imgIdMode = 2;
                            break;
                        case 16:
                            imgIdMode = 4;
                            break;
                        case 17:
                            imgIdMode = 6;
                            break;
                        case 0:
                            imgIdMode = 5;
                            break;
                    }

                    apdat_.DrawSebScale(g, x - 16, iy - ((i == select_) ? 1 : 0), apdat_.resCom_.seb[9], imgIdMode, 19, 19);
                    // Main menu text is anchored at fx + w2 / 2 + 9, right of the icon; with w2 =
                    // 82 that is fx + 50.
                    textX = fx + w2 / 2 + 9;

                    // Touch kind 10 covers the whole 25-pixel row of the main menu, while other
                    // menus use kind 11; both carry 1 << 17 plus the row index, like the list
                    // rows.
                    GameView.AddTouch(g, 10, fx, fy + h * i, w2, h, 1 << 17 | i);
                }
                else
                {
                    // Save, plane sort and lost command menus shift their text 4 pixels left;
                    // others start at x.
                    if (type_ == TYPE_SAVE_MENU)
                    {
                        textX = x - 4;
                    }
                    else if (type_ == TYPE_PLANE_SORT_MENU)
                    {
                        textX = x - 4;
                    }
                    else if (type_ == TYPE_LOST_COMMAND_MENU)
                    {
                        textX = x - 4;
                    }
                    else
                    {
                        textX = x;
                    }

                    GameView.AddTouch(g, 11, fx, fy + h * i, w2, h, 1 << 17 | i);
                }

                if (i == select_)
                {
                    idY--;
                }

                // Disabled entries (state 0 or below) are grey whether or not they are selected;
                // enabled ones use a light colour normally and a dark one when selected.
                if (menu[1] <= 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
                }
                else if (i != select_)
                {
                    g.SetColor(Graphics.GetColorOfRGB(0xFF, 0xEB, 0xDA));
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(0x00, 0x14, 0x25));
                }

                // The main menu draws a plain string; other menus use DrawText limited to the
                // width left inside the box.
                if (type_ == TYPE_MAIN_MENU)
                {
                    g.DrawString(MENU_STR[menu[0]], (float)textX, (float)idY, 2);
                }
                else
                {
                    g.DrawText(MENU_STR[menu[0]], (float)textX, (float)idY, fx + w2 - textX - 2, 0);
                }

                int menuId = menu[0];

                // hit decides the new marker. Each check loop below stops once hit is true, and
                // later loops are skipped by the same !hit condition, so the first match wins.
                bool hit = false;

                // Menu 11 is marked when any stage of an area that reports IsAppear is flagged
                // new_; null areas and stages are skipped.
                if (menuId == 11)
                {
                    for (int j = 0; j < apdat_.areaData_.Length && !hit; j++)
                    {
                        data.AreaData ad = apdat_.areaData_[j];

                        if (ad == null || !ad.IsAppear())
                        {
                            continue;
                        }

                        for (int j2 = 0; j2 < ad.stages_.Length && !hit; j2++)
                        {
                            data.StageData sd = apdat_.stageData_[ad.stages_[j2]];

                            if (sd != null && sd.new_)
                            {
                                hit = true;
                            }
                        }
                    }
                }

                // These checks use CheckConnectMenu, so a menu and the menus directly linked to
                // 37, 39 or 43 in MENU_HIERARCHY all share the marker. Special effects with state_
                // 0 are ignored.
                if (CheckConnectMenu(menuId, 37))
                {
                    for (int j = 0; j < apdat_.specialEffectData_.Length && !hit; j++)
                    {
                        data.SpecialEffectData sed = apdat_.specialEffectData_[j];

                        if (sed == null || sed.state_ == 0)
                        {
                            continue;
                        }

                        // hit takes new_ directly, so a false value lets the loop go on to the
                        // next entry.
                        hit = sed.new_;
                    }
                }

                // Only tool cafe items with stock above zero count.
                if (CheckConnectMenu(menuId, 39))
                {
                    for (int j = 0; j < apdat_.toolCafes_.Length && !hit; j++)
                    {
                        data.ItemData id = apdat_.toolCafes_[j];

                        if (id.GetStock() <= 0)
                        {
                            continue;
                        }

                        hit = id.new_;
                    }
                }

                // Creatures with flag 512 set are ignored; the rest count when photoNew_ is set.
                if (CheckConnectMenu(menuId, 43))
                {
                    for (int i2 = 0; i2 < apdat_.creatureData_.Length && !hit; i2++)
                    {
                        data.CreatureData cd = apdat_.creatureData_[i2];

                        if (cd != null && !cd.Check(512))
                        {
                            hit = cd.photoNew_;
                        }
                    }
                }

                if (hit)
                {
                    apdat_.DrawNew(g, x - 18, iy - 1, 0, 0.67f);
                }

                // A guide arrow is drawn beside entries tied to an active touch guide;
                // loopCounter_ / 10 % 2 shifts it by one pixel every 10 counts, so it wobbles.
                if (CheckConnectMenuGuide(menuId) && cursor && apdat_.IsTopForm(this))
                {
                    apdat_.resCom_.DrawSeb(g, fx + w2 - 5 - loopCounter_ / 10 % 2, iy + 7, 205, 0);
                }

                // Cursor only for the selected row, when cursor is requested and this form is on
                // top; type 2 boxes push it 3 pixels further right.
                if (i == select_ && cursor && apdat_.IsTopForm(this))
                {
                    int dx = 0;

                    if (type == 2)
                    {
                        dx = 3;
                    }

                    if (fx < 120) //画面が小さい時には矢印じゃなくて四角を出す
                    {
                        apdat_.resCom_.seb[1].Draw(g, fx + 1 + w2 + 1 + dx, fy + 5 + h * i + 8, apdat_.resCom_.img, -1);
                    }
                    else //それ以外は四角から矢印にすることで枠外の情報も見れるほどのパイクセルを残す
                    {
                        apdat_.resCom_.seb[2].Draw(g, fx - 2, fy + 5 + h * i + 8, apdat_.resCom_.img, -1);
                    }
                }
            }
        }

        int[] FrameMenu()
        {
            // Dismissing leaves result_ at -1.
            return FrameMenu(-1);
        }

        /// <summary>
        /// Runs one frame of a popup menu and returns the chosen menus_ entry, or null while no
        /// choice was made or after backing out. menus_ must hold at least one entry, since its
        /// length is the modulus of the wrap-around below. backResult is stored in result_ when the
        /// menu is dismissed.
        /// </summary>
        int[] FrameMenu(int backResult)
        {
            int div = 3;

            // frame_ rises by one per call and stops at 3, driving DrawMenu's open animation.
            frame_++;
            if (frame_ > div)
            {
                frame_ = div;
            }

            // All forms are drawn before key handling, so this frame shows the selection from the
            // previous call.
            formMan_.DrawAllForms();

            if (canvas_.CheckKeyRepeat(1 << 17))
            {
                // Wrap-around step: with 3 entries, 0 becomes (0 + 3 - 1) % 3 = 2. Both keys are
                // checked independently, so pressing both in one frame leaves the selection
                // unchanged.
                select_ = (select_ + menus_.Length - 1) % menus_.Length;
            }

            if (canvas_.CheckKeyRepeat(1 << 19))
            {
                select_ = (select_ + 1) % menus_.Length;
            }

            // b2 enables the extra keys 1 << 18 to choose and 1 << 16 to back out. It is set for
            // the main menu, or when the form just below this one in formMan_ has id 6, is cast to
            // SubForm and has type_ 2.
            bool b2 = false;

            if (type_ == TYPE_MAIN_MENU)
            {
                b2 = true;
            }
            else
            {
                int i = formMan_.GetFormIndex((bririlin.unity.form.FormBase)this);

                if (i > 0)
                {
                    FormBase p = formMan_.GetForm(i - 1);

                    if (p.GetId() == 6)
                    {
                        SubForm bf = (SubForm)p;

                        if (bf.type_ == 2)
                        {
                            b2 = true;
                        }
                    }
                }
            }

            // Choosing snaps frame_ to full size and redraws so the menu appears complete, then
            // clears the touch guide tied to the chosen menu id, if any, which stops
            // CheckConnectMenuGuide from reporting it.
            if (canvas_.CheckKeyPulse(1 << 20) || (b2 && canvas_.CheckKeyPulse(1 << 18)))
            {
                frame_ = div;
                formMan_.DrawAllForms();

                int guideId = GetGuideId(menus_[select_][0]);
                if (guideId != -1)
                {
                    apdat_.touchGuide_[guideId][0] = 0;
                }

                // The returned array is the stored entry itself: element 0 is the menu id, element
                // 1 its state.
                return menus_[select_];
            }
            else if (apdat_.IsPushSoftLabel(3) || (b2 && canvas_.CheckKeyPulse(1 << 16)))
            {
                // Back out: result_ gets backResult and the form is popped; null is still
                // returned.
                result_ = backResult;
                Pop();
            }

            return null;
        }

        /// <summary>
        /// MENU_HIERARCHY rows hold a parent id in element 0 followed by its children. Returns the
        /// parent of the first row listing menu as a child, or -1. The inner loop starts at 1, so a
        /// row's own head is never matched as its child.
        /// </summary>
        public int GetParentMenu(int menu)
        {
            for (int i = 0; i < MENU_HIERARCHY.Length; i++)
            {
                for (int j = 1; j < MENU_HIERARCHY[i].Length; j++)
                {
                    if (MENU_HIERARCHY[i][j] == menu)
                    {
                        return MENU_HIERARCHY[i][0];
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// True when the ids are equal or one heads a MENU_HIERARCHY row that lists the other, in
        /// either order. Links are one level deep: a child of a child is not connected to the top
        /// parent. Any Util.Search result other than -1 counts as found.
        /// </summary>
        public bool CheckConnectMenu(int menu1, int menu2)
        {
            if (menu1 == menu2)
            {
                return true;
            }

            for (int i = 0; i < MENU_HIERARCHY.Length; i++)
            {
                if (MENU_HIERARCHY[i][0] == menu1)
                {
                    if (main.Util.Search(MENU_HIERARCHY[i], menu2, 0, -1) != -1)
                    {
                        return true;
                    }
                }
                else if (MENU_HIERARCHY[i][0] == menu2)
                {
                    if (main.Util.Search(MENU_HIERARCHY[i], menu1, 0, -1) != -1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when some touch guide is still active (element 0 non-zero) and its target menu,
        /// column 1 of TOUCHGUIDE_PARAMS, is menu itself or directly connected to it; targets of -1
        /// are skipped. touchGuide_ and TOUCHGUIDE_PARAMS are indexed in step.
        /// </summary>
        public bool CheckConnectMenuGuide(int menu)
        {
            for (int i = 0; i < apdat_.touchGuide_.Length; i++)
            {
                if (apdat_.touchGuide_[i][0] == 0 || AppData.TOUCHGUIDE_PARAMS[i][1] == -1)
                {
                    continue;
                }

                if (CheckConnectMenu(AppData.TOUCHGUIDE_PARAMS[i][1], menu))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first guide whose target equals menu exactly, unlike CheckConnectMenuGuide,
        /// which also accepts connected menus; -1 when none matches.
        /// </summary>
        public int GetGuideId(int menu)
        {
            for (int i = 0; i < apdat_.touchGuide_.Length; i++)
            {
                if (AppData.TOUCHGUIDE_PARAMS[i][1] == menu)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Loads resources for eventIds_[index] only when they are not loaded yet. Loading first
        /// disposes and clears every slot of resEvents_, so the resources of at most one event are
        /// held at a time.
        /// </summary>
        void SetEvent(int index)
        {
            int eventId = eventIds_[index];

            if (resEvents_[eventId] == null)
            {
                for (int i = 0; i < resEvents_.Length; i++)
                {
                    if (resEvents_[i] != null)
                    {
                        resEvents_[i].Dispose();
                    }

                    resEvents_[i] = null;
                }

                // File names are built from the event id, e.g. event 2 reads img2.inf and
                // seb2.inf.
                resEvents_[eventId] = new ResourceManager(
                    "img" + eventId + ".inf", "seb" + eventId + ".inf",
                    null, null, null, null, null);
                resEvents_[eventId].Load(RecordStore.ReadRecord(1, 3), 3);

                // A newly loaded event restarts frame_ and clears all eventAnim_ counters; calling
                // again for an already loaded event leaves them running.
                frame_ = 0;

                if (eventAnim_ != null)
                {
                    for (int i = 0; i < eventAnim_.Length; i++)
                    {
                        eventAnim_[i] = 0;
                    }
                }

                // Only TYPE_EVENT forms set jingle_, and only for event ids 0 and 1.
                if (type_ == TYPE_EVENT)
                {
                    if (eventId == 0)
                    {
                        jingle_ = 4;
                    }
                    if (eventId == 1)
                    {
                        jingle_ = 5;
                    }
                }
            }
        }

        // ======================================================================
        // その他
        // ======================================================================
        public bool IsMenu()
        {
            // configData_ holds one row per form type; column 3 equal to 1 marks a menu type.
            return configData_[type_][3] == 1;
        }

        public bool IsTownWindow()
        {
            // Column 4 equal to 1 marks a town window.
            return configData_[type_][4] == 1;
        }

        public override bool CheckMainWindow()
        {
            // Only lobby and lottery forms count as main windows.
            if (type_ == TYPE_LOBBY || type_ == TYPE_LOTTERY)
            {
                return true;
            }

            return false;
        }

        public void SetSoftlabel()
        {
            // Defaults come from configData_: columns 0 and 1 are the labels, and columns 6 and 7
            // the shortcuts, which default to -1 when the row is shorter. The type branches below
            // may override them, and the th_ check at the end overrides everything.
            int softLabelLeft = configData_[type_][0];
            int softLabelRight = configData_[type_][1];
            int keyShortCutLeft = (configData_[type_].Length > 6) ? configData_[type_][6] : -1;
            int keyShortCutRight = (configData_[type_].Length > 7) ? configData_[type_][7] : -1;

            if (type_ == TYPE_AIRPLANE_INFO || type_ == TYPE_BOARD_AIRPLANE ||
                type_ == TYPE_IMPROVE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT ||
                type_ == TYPE_SALE_PLANE_SELECT2 || type_ == TYPE_PAINT_PLANE || type_ == TYPE_COMPOSE_PLANE_SELECT)
            {
                // pl is the plane for the current page, or null when page_ is past list1_; the tab
                // type is read through scrollValue_, which indexes tabs_ on these screens.
                Airplane pl = null;

                if (page_ < list1_.Length)
                {
                    int aid = list1_[page_];
                    pl = GetPlane(aid);
                }
                int type = tabs_[scrollValue_];

                if (type == 2)
                {
                    softLabelLeft = 0;
                }

                // Sale screens with arg1_ 1 clear the right label and use label 53 on the left
                // only while trunkAirplanes_ holds planes; otherwise the left label keeps its
                // earlier value.
                if (type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2)
                {
                    if (arg1_ == 1)
                    {
                        if (apdat_.trunkAirplanes_.Size() > 0)
                        {
                            softLabelLeft = 53;
                        }

                        softLabelRight = 0;
                    }
                }

                // A plane with state_ 0 gets left label 28 or 44 by mode_ on tab 0 outside the
                // sale screens, or 41 on other tabs of the info screen.
                if (pl != null && pl.state_ == 0)
                {
                    if (type == 0 && type_ != TYPE_SALE_PLANE_SELECT && type_ != TYPE_SALE_PLANE_SELECT2)
                    {
                        if (mode_ == 0)
                        {
                            softLabelLeft = 28;
                        }
                        else
                        {
                            softLabelLeft = 44;
                        }
                    }
                    else if (type != 0 && type_ == TYPE_AIRPLANE_INFO)
                    {
                        softLabelLeft = 41;
                    }
                }

                // Label 42 is withheld while an adventure or arena plan form (id 6) is open; the
                // same rule is repeated for TYPE_CHARA_INFO below.
                if (softLabelLeft == 42) 
                {
                    if (apdat_.CheckForm(6, TYPE_ADVENTURE_PLAN) || apdat_.CheckForm(6, TYPE_ARENA_PLAN))
                    {
                        softLabelLeft = 0;
                    }
                }
            }
            else if (type_ == TYPE_IMPROVE_PLANE)
            {
                // The bounds check on select_ keeps the default label when the selection is past
                // the parts list.
                if (select_ < airplane_.parts_[0].Length && airplane_.parts_[0][select_] != null)
                {
                    softLabelLeft = 15;
                }
            }
            else if (type_ == TYPE_REINFORCE_PARTS)
            {
                if (select_ < qlist1_.Length && qlist1_[select_][0] != -1)
                {
                    softLabelLeft = 15;
                }
            }
            else if (type_ == TYPE_JOB_SELECT)
            {
                if (mode_ != 0)
                {
                    softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_PUMPKIN_SHOP)
            {
                if (arg1_ == 1)
                {
                    softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_LOTTERY)
            {
                if (mode_ != 1 && mode_ != 2 && mode_ != 3)
                {
                    softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_ANALYZE)
            {
                if (list1_[select_] != -1)
                {
                    softLabelLeft = 15;
                }
            }
            else if (type_ == TYPE_TEAM_REGIST)
            {
                // Team rows 1 and 2 map to list1_ entries 0 and 1.
                if (select_ == 1 || select_ == 2)
                {
                    if (list1_[select_ - 1] != -1)
                    {
                        softLabelLeft = 15;
                    }
                }
            }
            else if (type_ == TYPE_LOGIN_NEWS)
            {
                if (mode_ == 0)
                {
                    softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_FLOOR_EDIT)
            {
                if (mode_ != 0)
                {
                    softLabelLeft = softLabelRight = 0;
                    keyShortCutLeft = keyShortCutRight = -1;
                }
            }
            //育成施設選択画面を開いた時にYesNoが表示されてしまうので
            else if (type_ == TYPE_CONSORT_RESULT)
            {
                if (mode_ != 1)
                {
                    softLabelLeft = softLabelRight = 0;
                    keyShortCutLeft = keyShortCutRight = -1;
                }
            }
            else if (type_ == TYPE_CHARA_INFO)
            {
                if (softLabelLeft == 42)
                {
                    if (apdat_.CheckForm(6, TYPE_ADVENTURE_PLAN) || apdat_.CheckForm(6, TYPE_ARENA_PLAN))
                    {
                        softLabelLeft = 0;
                    }
                }
            }
            else if (type_ == TYPE_EQUIP_SKILL)
            {
                if (skill_ != null)
                {
                    softLabelLeft = 15;
                }
            }
            else if (type_ == TYPE_EQUIP_ITEM)
            {
                if (item_ != null)
                {
                    softLabelLeft = 15;
                }
            }
            else if (type_ == TYPE_USE_TOOL_CHARA)
            {
                if (mode_ != 0)
                {
                    softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_USE_TOOL)
            {
                if (mode_ != 0)
                {
                    softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_CHALLENGE_AREA)
            {
                if (mode_ != 0)
                {
                    softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_CREATURE_LIST)
            {
                if(ary1_ != null)
                {
                    softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_LOBBY)
            {
                if (mode_ == 0 || mode_ == 2)
                {
                    softLabelLeft = softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_LOTTERY_SELECT)
            {
                if (mode_ == 0)
                {
                    softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2)
            {
                if (mode_ != 0 && mode_ != 1)
                {
                    softLabelRight = 0;
                }

                if (mode_ != 0)
                {
                    softLabelLeft = 0;
                }

                if (mode_ == 1)
                {
                    // Only the first non-null pack on the current page is examined: type_ 12 sets
                    // label 50, and the loop breaks either way.
                    java.util.Vector packs = aryList_[page_];

                    for (int i = 0; i < packs.Size(); i++)
                    {
                        DataPack pack = (DataPack)packs.ElementAt(i);

                        if (pack == null)
                        {
                            continue;
                        }

                        if (pack.type_ == 12)
                        {
                            softLabelLeft = 50;
                        }

                        break;
                    }
                }
            }
            else if (type_ == TYPE_FIELD_SELECT)
            {
                if (mode_ != 0)
                {
                    softLabelLeft = softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_ACQUIRE_SKILL_TRY)
            {
                if (mode_ != 0)
                {
                    softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_TRUNK_ROOM)
            {
                if (apdat_.trunkAirplanes_.Size() <= 0)
                {
                    softLabelLeft = 0;
                }
            }
            else if (type_ == TYPE_REINFORCE_PARTS_SELECT || type_ == TYPE_COMPOSE_PARTS_SELECT)
            {
                // value4_ 0 or 1 selects shortcut 55 or 56; other values keep the default.
                if (value4_ == 0)
                {
                    keyShortCutLeft = 55;
                }
                else if (value4_ == 1)
                {
                    keyShortCutLeft = 56;
                }
            }
            else if (type_ == TYPE_ARENA)
            {
                // Outside mode 1 the arena clears both labels but keeps the shortcuts.
                if (mode_ == 1)
                {
                    keyShortCutLeft = 38;
                }
                else
                {
                    softLabelLeft = softLabelRight = 0;
                }
            }
            else if (type_ == TYPE_ARENA_LOG)
            {
                if (page_ == 0)
                {
                    softLabelLeft = 19;
                }

                if (page_ == 1)
                {
                    softLabelLeft = 49;
                }
            }
            else if (type_ == TYPE_ADVENTURE_PLAN || type_ == TYPE_ARENA_PLAN)
            {
                bool repCheck = false;

                // Shortcut 58 is offered when any assigned plane (qlist1_[i][1] not -1, an index
                // into airplanes_) has durability below GetDurabilityMax(true).
                for (int i = 0; i < qlist1_.Length; i++)
                {
                    Airplane pl = (qlist1_[i][1] == -1) ? null : (Airplane)apdat_.airplanes_.ElementAt(qlist1_[i][1]);

                    if (pl != null && pl.durability_ < pl.GetDurabilityMax(true))
                    {
                        repCheck = true;
                    }
                }

                if (repCheck)
                {
                    keyShortCutLeft = 58;
                }
            }

            // While th_ exists and thMode_ is not 19, labels and shortcuts are all cleared,
            // whatever the per-type branches chose.
            if (th_ != null)
            {
                if (thMode_ != 19)
                {
                    softLabelLeft = softLabelRight = 0;
                    keyShortCutLeft = keyShortCutRight = -1;
                }
            }

            SetSoftLabel(softLabelLeft, softLabelRight, keyShortCutLeft, keyShortCutRight);
        }

        public int[] DrawSelect(Graphics g, string str, int x, int y, bool active, bool cursor)
        {
            // The cursor is drawn only while thState_ is 0. These overloads fill in anchor 0 and
            // margin 1 and end in apdat_.DrawSelect, which receives this form and loopCounter_.
            return DrawSelect(g, str, x, y, 0, active, 1, thState_ == 0 && cursor);
        }

        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor)
        {
            return DrawSelect(g, str, x, y, anchor, active, 1, thState_ == 0 && cursor);
        }

        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
        {
            return apdat_.DrawSelect(g, str, x, y, anchor, active, margin, thState_ == 0 && cursor, this, loopCounter_);
        }

        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, int color)
        {
            return apdat_.DrawSelect(g, str, x, y, anchor, active, margin, thState_ == 0 && cursor, this, loopCounter_, color);
        }

        /// <summary>
        /// Overload with an explicit width w, forwarded to the width-taking apdat_.DrawSelect.
        /// </summary>
        public int[] DrawSelect(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor)
        {
            return apdat_.DrawSelect(g, str, x, y, w, anchor, active, thState_ == 0 && cursor, this, loopCounter_);
        }

        /// <summary>
        /// Sets the first colour when b is true and the second otherwise.
        /// </summary>
        internal void SetColor(Graphics g, bool b, int r1, int g1, int b1, int r2, int g2, int b2)
        {
            if (b)
            {
                g.SetColor(r1, g1, b1);
            }
            else
            {
                g.SetColor(r2, g2, b2);
            }
        }

        internal static TextLayout CreateTextLayout(int width, int height,int speed , int color,int lineSpace)
        {
            // Leaves the layout without text.
            return CreateTextLayout(width, height, speed, color, lineSpace, null);
        }

        /// <summary>
        /// Applies size, speed, colour and line spacing in that order, then sets the text only when
        /// text is non-null.
        /// </summary>
        internal static TextLayout CreateTextLayout(int width, int height, int speed, int color, int lineSpace, string text)
        {
            TextLayout tl = new TextLayout();
            tl.SetSize(width, height);
            tl.SetSpeed(speed);
            tl.SetColor(color);
            tl.SetLineSpace(lineSpace);
            //他にも作成時に行いたい処理を追加できるように

            if(text != null)
            {
                tl.SetText(text);
            }
            return tl;
        }

        /// <summary>
        /// Draws value right-anchored at (right, top) with number image 38 when GetMedal() is at
        /// least value, and 41 otherwise; with 500 medals, a value of 600 uses 41.
        /// </summary>
        public void DrawInputValue(Graphics g, int right, int top, int value, bool inputMode, bool active, int fig)
        {
            int dw = 10;
            int sw = 8;
            int w = dw * fig - (dw - sw);
            int x0 = top + 12;
            int x = right - w;

            // 金額を表示する
            apdat_.DrawNumImage(g, (apdat_.GetMedal() >= value) ? 38 : 41, value, right, top, 2, 4);

        }
    }
}
