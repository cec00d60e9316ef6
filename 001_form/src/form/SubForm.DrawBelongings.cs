/*
 * Draws the body of one SubForm dialog per frame, picking the layout from type_: a technology
 * level-up list, the belongings or overflow item list, a two-step mercenary recruitment form, team
 * registration, an emblem picker, a login activity report and a quest prize screen, with every
 * other type handed to _draw4b. Each branch gets its frame rectangle from DrawWindow and lays rows
 * out from it. The rows come from the form's shared fields select_, select2_, selects_,
 * scrollValue_, page_, list1_, ary1_ and the qlist tables. Each branch also registers tap areas
 * through GameView.AddTouch, packing the row index into the touch value so input handling can map
 * a tap back to a row. Drawing also changes state: shown items and parts get read_ set, the quest
 * prize animation counter frame_ advances, and the emblem previews briefly overwrite two saved
 * emblem values and then restore them.
 */
using bririlin.unity;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using game;
using main;

namespace form
{


    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Renders the current dialog by branching on type_ and returns once a branch has drawn.
        /// The returned int arrays are read the same way throughout: index 6 is used as the content
        /// top, 7 as the right edge for right-aligned text, 8 as the bottom that footer lines are
        /// measured from, and 9 as the left edge.
        /// </summary>
        private void _draw4a(bririlin.unity.ui.Graphics g)
        {
            if (type_ == TYPE_LVUP_TECHNOLOGY_LIST)
            {
                // The window is a fixed 218 by 233 with no page arguments, so this list is not
                // paged. The shown rows come from qlist1_[page_], starting at scrollValue_.
                int[] dlg_r = DrawWindow(g, 218, 233, LT("テクノロジーの進化"), 8, 24, 21, 4);
                int curX = dlg_r[9] + 10;
                int curY = GetBoxHeaderY(dlg_r[6]);
                int[] techIds = qlist1_[page_];
                curY = GetBoxHeaderY(dlg_r[6]);
                curX = dlg_r[9] + 10;
                g.SetColor(60, 100, 200);
                // The header row names the egg items and then draws every item whose category_ is
                // 6 and state_ is 1 as an icon with its stock number beside it.
                g.DrawString(LT("ｱｲﾃﾞｱの卵"), dlg_r[9], curY);
                int eggCount = 0;
                for (int i = 0; i < apdat_.itemData_.Length; i++)
                {
                    data.ItemData egg = apdat_.itemData_[i];
                    if (egg != null && egg.category_ == 6 && egg.state_ == 1)
                    {
                        // Eggs are spaced 15 px apart after a 64 px offset from the left edge. The
                        // third matching egg (eggCount 2), for example, lands at dlg_r[9] + 94.
                        int eggX = dlg_r[9] + 54 + 10 + eggCount * 15;
                        apdat_.DrawIcon(g, eggX, curY - 1, egg, false);
                        apdat_.DrawNumImage(g, 167, (int)egg.GetStock(), eggX + 7, curY + 7, 0, 34);
                        eggCount++;
                    }
                }
                g.SetColor(60, 100, 200);
                g.DrawString(LT("消費量"), dlg_r[7], curY, 4);
                int rowH = 20;
                curY = dlg_r[6] + 11;
                int levelOffset = 70;
                // Unlike the belongings list, this loop has no row limit. It draws from
                // scrollValue_ to the end of techIds, 20 px per row.
                for (int x = scrollValue_; x < techIds.Length; x++)
                {
                    if (x >= techIds.Length)
                    {
                        break;
                    }

                    data.TechnologyData tech = null;
                    // An id of -1 leaves tech null. That row still gets the selection bar and a
                    // touch area but no icon, name or cost.
                    if (techIds[x] != -1)
                    {
                        tech = apdat_.technologyData_[techIds[x]];
                    }

                    bool s = select_ == x;
                    int textColor = s ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
                    if (s)
                    {
                        int fromX = curX + 20;
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        // The highlight runs from 20 px right of the icon column to 10 px inside
                        // the right edge, widened by one pixel on each side. It is 14 px high.
                        g.FillRect(fromX - 1, curY - 1, dlg_r[7] - 10 - fromX + 2, 14);
                    }

                    // The touch value ORs the row index x into 131072, so the handler can recover
                    // which row was tapped. Empty rows are registered as well.
                    surface.GameView.AddTouch(g, 12, curX + 20 - 1, curY - 1, dlg_r[7] - 10 - (curX + 20) + 2, 14, 131072 | x);
                    if (tech != null)
                    {
                        apdat_.DrawIcon(g, curX, curY - 3, tech);
                        g.SetColor(textColor);
                        g.DrawString(tech.name_, curX + 31, curY);
                        // The level badge is drawn only for level 1 and up. It sits levelOffset
                        // (70) px left of the cost column.
                        if (tech.level_ > 0)
                        {
                            apdat_.resCom_.DrawSebAnchor(g, dlg_r[7] - 10 -levelOffset -12, curY + 4, 10, 0, 4);
                            apdat_.DrawNumImage(g, 88, tech.level_, dlg_r[7] - 10 -levelOffset, curY, 0, 4);
                        }

                        // levelups_ holds one [itemId, count] pair per next level, indexed by the
                        // current level. At level 2, for example, the cost is levelups_[2]. Once
                        // level_ reaches levelups_.Length the technology is maxed and no cost is
                        // shown.
                        if (tech.level_ < tech.levelups_.Length)
                        {
                            int costItemId = tech.levelups_[tech.level_][0];
                            int costCount = tech.levelups_[tech.level_][1];
                            data.ItemData costItem = apdat_.itemData_[costItemId];
                            apdat_.DrawIcon(g, dlg_r[7] - 10 - 38, curY - 1, apdat_.itemData_[costItemId], false);
                            g.SetColor(textColor);
                            // The cost turns red when the player holds fewer of the cost item than
                            // the level-up needs. Otherwise it keeps the row's normal or selected
                            // text colour.
                            if (costItem.GetStock() < costCount)
                            {
                                g.SetColor(255, 0, 0);
                            }

                            g.DrawString(costItem.GetNumText(costCount), dlg_r[7] - 10, curY, 4);
                        }
                    }

                    if (s)
                    {
                        // The selection pointer is drawn after the row contents so it stays on
                        // top, 10 px left of the icon.
                        apdat_.resCom_.seb[2].Draw(g, curX - 10, curY + 6, apdat_.resCom_.img, -1);
                    }

                    curY += rowH;
                }

                curY = GetBoxFooterY(dlg_r[8]);
                g.SetColor(60, 100, 200);
                g.DrawString(LT("どのﾃｸﾉﾛｼﾞｰを進化させますか？"), 120, curY, 2);
                return;
            }

            // Both item-list types share this layout. TYPE_BELONGINGS adds category paging and a
            // header, while TYPE_SWEEP_ITEM shows a remaining-time header instead.
            if (type_ == TYPE_BELONGINGS || type_ == TYPE_SWEEP_ITEM)
            {
                string title = LT("持ち物");
                if (type_ == TYPE_SWEEP_ITEM)
                {
                    title = LT("倉庫に入りきらない持ち物");
                }

                int[] rect = null;
                if (type_ == TYPE_BELONGINGS)
                {
                    // Only the belongings view passes page_ and the page count to DrawWindow, so
                    // only that view offers paging between category groups.
                    rect = DrawWindow(g, 218, 209, title, 8, 24, 21, 4, page_, ary1_.Size());
                }
                else
                {
                    rect = DrawWindow(g, 218, 209, title, 8, 24, 21, 4);
                }

                int left = rect[9] + 10;
                int y = GetBoxHeaderY(rect[6]);
                // Each ary1_ entry is an object pair: element 0 is a boxed category id and element
                // 1 is a Vector of DataPack rows for that category. page_ picks the entry.
                object[] pageEntry = (object[]) ary1_.ElementAt(page_);
                int categoryId = ((java.lang.JInteger) pageEntry[0]).IntValue();
                java.util.Vector packs = (java.util.Vector) pageEntry[1];
                // The scroll bar is sized for 6 visible rows, which matches the row limit of the
                // loop below.
                DrawScroll(g, rect, packs.Size(), 6, 0, 131072);
                int rowH = 20;
                if (type_ == TYPE_BELONGINGS)
                {
                    int headerX = left;
                    g.SetColor(60, 100, 200);
                    // The category id selects the header: -1 means all, ids below 100 are item
                    // categories, and 100 and above are parts categories offset by 100. So 103
                    // reads partsCategoryData_[3].
                    if (categoryId == -1)
                    {
                        g.DrawString(LT("全て"), headerX, y);
                    }
                    else if (categoryId < 100)
                    {
                        apdat_.DrawIcon(g, headerX, y - 1, data.ItemData.CATEGORYICONS[categoryId], false);
                        // Category 0 borrows the name at index 2 but keeps its own icon. The name
                        // is limited to 45 px so the count text fits beside it.
                        _drawStringLimitWidth(g, data.ItemData.CATEGORYNAMES[(categoryId == 0) ? 2 : categoryId], headerX + 20,
                            y + 5, 45, 1);
                    }
                    else
                    {
                        apdat_.DrawIcon(g, headerX, y - 2, apdat_.partsCategoryData_[categoryId - 100], (game.Airplane) null);
                        _drawStringLimitWidth(g, apdat_.partsCategoryData_[categoryId - 100].name_, headerX + 20, y + 5, 45, 1);
                    }

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    // The count is vertically centred on the icon line by subtracting half the
                    // current font height from y + 5.
                    g.DrawString(LT("<0>種類", packs.Size()), headerX + 80 + 20,
                        y + 5 - g.GetFont((bririlin.unity.ui.Font) null).GetHeight() / 2, 4);
                }
                else
                {
                    apdat_.resGame_.DrawSeb(g, rect[9], y - 4, 55, 1);
                    // restTime is 21600000 ms minus the time elapsed since the timestamp in
                    // save_.lngs[8]. If 1000000 ms have passed, for example, it shows 20600000 ms.
                    // It goes negative once the span has passed.
                    long restTime = 21600000L - (AppData.GetTimeMillis() - (long) apdat_.save_.lngs[8]);
                    string timeText = AppData.GetTimeText(restTime);
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("", timeText), rect[9] + 25, y);
                }

                y = rect[6] + 8;
                // At most 6 rows are drawn, from scrollValue_ on. The loop stops early when packs
                // has fewer rows left.
                for (int i = scrollValue_; i < scrollValue_ + 6; i++)
                {
                    if (i >= packs.Size())
                    {
                        break;
                    }

                    DataPack pack = (DataPack) packs.ElementAt(i);
                    bool selected = select_ == i;
                    int x = rect[7] - 10;
                    int slotsX = rect[7] - 10;
                    // pack.type_ 0 rows are parts and type_ 10 rows are items. A part with
                    // reinforce slots (spec 11) moves the row's right end leftward to leave room
                    // for those slots.
                    if (pack.type_ == 0 && pack.GetParts().GetSpeck(11) > 0)
                    {
                        // Each slot takes 15 px plus a 14 px base. With 3 slots, slotsX = rect[7]
                        // - 10 - 14 - 30 = rect[7] - 54, and the highlight and touch end 2 px
                        // before that.
                        slotsX = slotsX - 14 - (pack.GetParts().GetSpeck(11) - 1) * 15;
                        x = slotsX - 2;
                    }

                    int textColor = selected
                        ? AppData.COLOR_SELECT_TEXT
                        : Graphics.GetColorOfRGB(30, 30, 30);
                    if (selected)
                    {
                        int fromX = left + 20;
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(fromX - 1, y - 1, x - fromX + 2, 14);
                    }

                    // The row's touch area ends at x, so it never covers the reinforce slots. Like
                    // the slots, it carries the row index in its low bits.
                    surface.GameView.AddTouch(g, 13, left + 20 - 1, y - 1, x - (left + 20) + 2, 14,
                        131072 | i);
                    bool isNew = false;
                    if (pack.type_ == 10)
                    {
                        Item item = pack.GetItem();
                        data.ItemData itemData = item.GetData();
                        apdat_.DrawIcon(g, left, y - 1, item, false, true);
                        long stock = item.GetStock();
                        g.SetColor(textColor);
                        g.DrawString(item.GetName(), left + 20, y, 17);
                        // The use button appears only for items in stock that either cafe check
                        // accepts. It is placed 110 px from the left edge.
                        if (stock > 0L && (itemData.IsUseCafe() || itemData.IsUseCafePilot()))
                        {
                            int useX = left + 110;
                            int useY = y - 1;
                            int w = apdat_.resCom_.seb[216].GetBoundingRect()[2];
                            int h = apdat_.resCom_.seb[216].GetBoundingRect()[3];
                            // CheckTouch is queried with the same kind (3) and value that the
                            // AddTouch call below registers, so the button dims while the player
                            // is pressing it.
                            bool pressed = view_.CheckTouch(3, 131072 | i);
                            if (pressed)
                            {
                                g.PushBlendMode(1, 255, 255, 255, 128);
                            }

                            apdat_.resCom_.DrawSeb(g, useX, useY, 216);
                            if (pressed)
                            {
                                g.PopBlendMode();
                            }

                            // The button's touch area gets extra margins, making it easier to hit
                            // than its drawn bounds. It shares the row's value but uses kind 3
                            // rather than the row's 13.
                            surface.GameView.AddTouch(g, 3, useX, useY, w, h, 131072 | i,
                                TouchOption.Create().Keys(33554432).Margin(10, 10, 3, 3));
                        }

                        int rank = item.GetRank();
                        if (rank != -1)
                        {
                            apdat_.resCom_.DrawSeb(g, rect[7] - 74, y, 53, rank);
                        }

                        g.SetColor(textColor);
                        // An empty stock is shown in grey even on the selected row, because this
                        // colour replaces the one just set.
                        if (stock <= 0L)
                        {
                            g.SetColor(128, 128, 128);
                        }

                        g.DrawString(item.GetNumText(item.GetStock()), rect[7] - 10, y, 4);
                        // Drawing a row marks its item data as read. The new_ badge state is read
                        // separately and decides whether the badge is drawn below.
                        item.GetData().read_ = true;
                        isNew = item.GetData().new_;
                    }
                    else if (pack.type_ == 0)
                    {
                        Parts parts = pack.GetParts();
                        apdat_.DrawIcon(g, left, y - 2, parts, false, true, true, true, (game.Airplane) null);
                        g.SetColor(textColor);
                        g.DrawString(pack.GetName(), left + 20, y, 17);
                        int slotCount = parts.GetSpeck(11);
                        // Slots are drawn from the last to the first, so reinforceSlot_[count - 1]
                        // sits leftmost at slotsX. Each later slot is 15 px further right.
                        for (int j = slotCount; j > 0; j--)
                        {
                            int slotX = slotsX + (slotCount - j) * 15;
                            apdat_.DrawReinforceSlot(g, slotX, y - 1, parts.reinforceSlot_[j - 1]);
                        }

                        parts.GetData().read_ = true;
                        isNew = parts.GetData().new_;
                    }

                    if (isNew)
                    {
                        apdat_.DrawNew(g, left - 6, y - 2, 0, 0.67f);
                    }

                    // Parts that report IsWorking get an extra marker near the right edge, drawn
                    // after the new badge.
                    if (pack.type_ == 0 && pack.GetParts().IsWorking())
                    {
                        apdat_.resGame_.DrawSeb(g, rect[7] - 15, y - 2, 55, 5);
                    }

                    y += rowH;
                }

                y = rect[8] - 24;
                g.SetColor(AppData.COLOR_RULED_LINE);
                g.DrawLine(rect[9] + 2, y, rect[7] - 3, y, 1);
                y += 6;
                // The detail panel below the ruled line is skipped when select_ points past the
                // list. This happens, for example, when a category has no rows and select_ is 0.
                if (select_ >= packs.Size())
                {
                    return;
                }

                DataPack current = (DataPack) packs.ElementAt(select_);
                if (current.type_ == 10)
                {
                    Item currentItem = current.GetItem();
                    // Categories 1 and 5 never show an owned count in the detail panel. The rank,
                    // if any, and the explanation are still shown.
                    bool hideStock = currentItem.GetCategoryId() == 1 || currentItem.GetCategoryId() == 5;
                    int rank = currentItem.GetRank();
                    if (rank != -1)
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(LT("ランク"), rect[9] + 10, y);
                        apdat_.resCom_.DrawSeb(g, rect[9] + 10 + 36 + 10, y, 53, rank);
                    }

                    if (!hideStock)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString(LT("所有数"), 130, y, 17);
                        int stock = (int) currentItem.GetStock();
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(currentItem.GetNumText(stock), rect[7] - 10, y, 4);
                    }

                    g.SetColor(60, 100, 200);
                    g.DrawString2(currentItem.GetExplain(), 120, GetBoxFooterY(rect[8]), 2);
                    return;
                }

                if (current.type_ == 0)
                {
                    // Parts details take the full inner width, 5 px in from each edge, with the
                    // explanation text in the footer.
                    DrawPartsInfo(g, rect[9] + 5, y, rect[7] - rect[9] - 10, current.GetParts());
                    g.SetColor(60, 100, 200);
                    g.DrawString2(current.GetParts().GetExplain(), 120,
                        GetBoxFooterY(rect[8]), 2);
                    return;
                }
            }
            else
            {
                if (type_ == TYPE_MERCENARY_REQUIRE)
                {
                    // While thState_ is non-zero this dialog draws nothing at all.
                    if (thState_ != 0)
                    {
                        return;
                    }

                    // mode_ 0 shows the whole form with one row per field. mode_ 1 shows the
                    // option list for the field that select_ points to.
                    if (mode_ == 0)
                    {
                        // The window grows by 4 px for each field in list1_.
                        int[] rect = DrawWindow(g, 218, 160 + list1_.Length * 4, LT("傭兵募集"), 8, 24, 21, 4);
                        int left = rect[9] + 10;
                        int y = GetBoxHeaderY(rect[6]);
                        apdat_.DrawResident(g, rect[9] + 10, y + 16, 1, 1, apdat_.characters_[5]);
                        g.SetColor(60, 100, 200);
                        g.DrawString(LT("募集要項を記入してください"), 130, y, 2);
                        y = rect[6] + 10;
                        g.SetColor(60, 200, 100);
                        g.DrawString(LT("『 傭兵募集 』"), 120, y, 2);
                        y += 21;
                        g.SetColor(60, 100, 200);
                        g.DrawString(LT("募集期間"), rect[9] + 10, y);
                        g.SetColor(30, 30, 30);
                        g.DrawString(LT("", 30L), 110, y, 4);
                        // The total cost is shown in red when CheckMoney says the player cannot
                        // afford it.
                        int cost = GetMercenaryRequireCost();
                        g.SetColor(60, 100, 200);
                        g.DrawString(LT("費用"), 130, y);
                        g.SetColor(30, 30, 30);
                        if (!apdat_.CheckMoney(cost))
                        {
                            g.SetColor(255, 0, 0);
                        }

                        g.DrawString(YEN(cost), rect[7] - 10, y, 4);
                        y += 22;
                        int rowH = 21;
                        int pad = 2;
                        // int.MaxValue marks that no row was selected. The cursor is drawn after
                        // the loop, only if some row matched select_, so it sits on top of every
                        // row.
                        int cursorX = int.MaxValue;
                        int cursorY = int.MaxValue;
                        for (int row = 0; row < list1_.Length; row++)
                        {
                            string name = MERCENARYREQUIRENAMES[row][0];
                            int valueX = left + 60;
                            g.SetColor(30, 30, 30);
                            // Each row is an outlined box split at valueX: a coloured label cell
                            // on the left and a white value cell on the right. A 1 px divider sits
                            // between them.
                            g.DrawRect2(left - pad, y - pad, rect[7] - 10 - left + pad * 2,
                                16 + pad * 2);
                            g.FillRect(valueX - 1, y - pad, 1, 16 + pad * 2);
                            g.SetColor(60, 100, 200);
                            g.FillRect(left - pad + 1, y - pad + 1, valueX - left + pad - 2,
                                16 + pad * 2 - 2);
                            g.SetColor(255, 255, 255);
                            g.FillRect(valueX, y - pad + 1, rect[7] - 10 - valueX + pad - 1,
                                16 + pad * 2 - 2);
                            g.SetColor(255, 255, 255);
                            g.DrawString(name, left + (valueX - left) / 2, y + 2, 2);
                            g.SetColor(30, 30, 30);
                            if (select_ == row)
                            {
                                g.SetColor(AppData.COLOR_SELECT_BG);
                                g.FillRect(valueX + 1, y - pad + 2, rect[7] - 10 + pad - valueX - 3,
                                    16 + pad * 2 - 4);
                                cursorX = rect[7] - 10 + 7;
                                cursorY = y + 6;
                                g.SetColor(AppData.COLOR_SELECT_TEXT);
                            }

                            // Only the value cell is tappable. Its touch value carries the field
                            // index row.
                            surface.GameView.AddTouch(g, 3, valueX + 1, y - pad + 2,
                                rect[7] - 10 + pad - valueX - 3, 16 + pad * 2 - 4, 131072 | row,
                                TouchOption.Create(256));
                            // list1_[row] is the index of the chosen option within that field's
                            // table. list1_ must therefore have no more entries than
                            // MERCENARYREQUIRETABLES, and each value must stay inside its table.
                            string value = MERCENARYREQUIRETABLES[row][list1_[row]];
                            g.DrawString(value, valueX + (rect[7] - 10 - valueX) / 2, y + 2, 2);
                            y += rowH;
                        }

                        if (cursorX != int.MaxValue)
                        {
                            apdat_.resCom_.DrawSeb(g, cursorX, cursorY, 1);
                        }

                        y = GetBoxFooterY(rect[8]);
                        g.SetColor(0, 0, 0);
                        // The start button is highlighted when select_ is 2. Its touch value
                        // 131074 equals 131072 | 2, the same packing the rows use, with 2 as the
                        // command's index.
                        int[] button = DrawCommand(g, LT("募集を開始する"), 120, y, 2,
                            select_ == 2, 10, select_ == 2);
                        surface.GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3], 131074);
                        return;
                    }

                    if (mode_ == 1)
                    {
                        // The option window is 206 px wide and grows 4 px per option of the field
                        // being edited.
                        int[] rect = DrawWindow(g, 206, 158 + MERCENARYREQUIRETABLES[select_].Length * 4,
                            LT("傭兵募集"), 8, 24, 21, 4);
                        int left = rect[9] + 10;
                        int y = GetBoxHeaderY(rect[6]);
                        g.SetColor(60, 100, 200);
                        g.DrawString(MERCENARYREQUIRENAMES[select_][0], rect[9] + 10, y);
                        g.DrawString(LT("費用"), rect[7] - 10, y, 4);
                        y = rect[6] + 10;
                        string[] options = MERCENARYREQUIRETABLES[select_];
                        int rowH = 21;
                        int cursorX = int.MaxValue;
                        int cursorY = int.MaxValue;
                        for (int z = 0; z < options.Length; z++)
                        {
                            g.SetColor(30, 30, 30);
                            // select2_ is the highlighted option. The cursor arrow sits 12 px left
                            // of the text and is drawn after the loop.
                            if (select2_ == z)
                            {
                                g.SetColor(AppData.COLOR_SELECT_BG);
                                g.FillRect(left - 1, y - 1, rect[7] - 10 - left + 2, 14);
                                cursorX = left - 12;
                                cursorY = y + 6;
                                g.SetColor(AppData.COLOR_SELECT_TEXT);
                            }

                            // Option rows use base 786432 rather than the 131072 used by form
                            // rows, so the handler can tell an option tap from a field tap. The
                            // option index is in the low bits.
                            surface.GameView.AddTouch(g, 12, left - 1, y - 1, rect[7] - 10 - left + 2, 14,
                                786432 | z);
                            g.DrawString(options[z], left, y);
                            int cost = GetMercenaryRequireCost(select_, z);
                            // An option with no cost shows no amount, and a negative cost (a
                            // discount) is drawn in blue.
                            if (cost != 0)
                            {
                                if (cost < 0)
                                {
                                    g.SetColor(0, 0, 255);
                                }

                                g.DrawString(YEN(cost), rect[7] - 10, y, 4);
                            }

                            y += rowH;
                        }

                        if (cursorX != int.MaxValue)
                        {
                            apdat_.resCom_.DrawSeb(g, cursorX, cursorY, 2);
                        }

                        y = GetBoxFooterY(rect[8]);
                        g.SetColor(60, 100, 200);
                        g.DrawString(MERCENARYREQUIRENAMES[select_][1], 120, y, 2);
                        return;
                    }
                }
                else if (type_ == TYPE_TEAM_REGIST)
                {
                    // As with recruitment, nothing is drawn while thState_ is non-zero.
                    if (thState_ != 0)
                    {
                        return;
                    }

                    int[] rect = DrawWindow(g, 218, 199, LT("チームの登録"), 8, 24, 21, 4);
                    int left = rect[9] + 10;
                    int y = GetBoxHeaderY(rect[6]);
                    apdat_.DrawResident(g, rect[9] + 10, y + 16, 1, 1, apdat_.characters_[18]);
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("チームについて教えて下さい"), 130, y, 2);
                    y = rect[6] + 15;
                    // The saved body and wing emblems are swapped for the choices in list1_ only
                    // while DrawAirplane runs, so the preview shows the pending emblems. The
                    // finally block puts the saved values back even if drawing throws.
                    int oldBodyEmblem = (int) apdat_.save_.ints[51];
                    int oldWingEmblem = (int) apdat_.save_.ints[52];
                    try
                    {
                        apdat_.save_.ints[51] = (SecureInt) list1_[0];
                        apdat_.save_.ints[52] = (SecureInt) list1_[1];
                        apdat_.DrawAirplane(g, rect[9] + 50, rect[8] - 30, 0, 2, airplane_, 1,
                            apdat_.GetLeader(), loopCounter_ % 3, 100, false, 0, false);
                    }
                    finally
                    {
                        apdat_.save_.ints[51] = (SecureInt) oldBodyEmblem;
                        apdat_.save_.ints[52] = (SecureInt) oldWingEmblem;
                    }

                    int rowH = 21;
                    int gap = 5;
                    int fieldW = 86;
                    int fieldX = rect[7] - 10 - fieldW;
                    int labelX = fieldX - gap;
                    int hangerX = rect[9] + 10;
                    int hangerY = y - 3;
                    int hangerW = 26;
                    int hangerH = 33;
                    // The leader is drawn inside the hanger box with a clip. This keeps the figure
                    // from spilling outside its frame, and the clip is cleared right after.
                    DrawHanger(g, hangerX, hangerY, hangerW, hangerH, hangerY + hangerH - 1 + 15, 1, true);
                    g.SetClip(hangerX, hangerY, hangerW, hangerH);
                    apdat_.DrawHuman(g, hangerX + hangerW / 2, hangerY + hangerH - 1, 2, 0,
                        apdat_.GetLeader(), 0, 0, -1);
                    g.ClearClip();
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("チーム名"), labelX, y, 4);
                    string text = text_;
                    g.SetColor(30, 30, 30);
                    // An empty team name shows a placeholder in grey instead of the text.
                    if (java.lang.StringEx.Length(text) == 0)
                    {
                        text = LT("(未設定)");
                        g.SetColor(128, 128, 128);
                    }

                    int[] button = DrawSelect(g, text, fieldX, y, fieldW, 2, select_ == 0, select_ == 0);
                    // The name field is touch index 0, matching select_ == 0.
                    surface.GameView.AddTouch(g, 3, button[0], button[1], button[2], button[3], 131072,
                        TouchOption.Create(256));
                    y += rowH;
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("リーダー"), labelX, y, 4);
                    g.SetColor(30, 30, 30);
                    g.DrawText(apdat_.GetLeader().name_, fieldX, y, fieldW, 2);
                    y = rect[8] - 75;
                    fieldW = 44;
                    fieldX = rect[7] - 25 - fieldW;
                    labelX = fieldX - gap;
                    // The emblem block is placed 65 px above the window bottom with a narrower 44
                    // px field 25 px inside the right edge. This overrides the values set just
                    // before.
                    y = rect[8] - 65;
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("ｴﾝﾌﾞﾚﾑ"), fieldX + fieldW / 2, y, 2);
                    y += rowH;
                    // Slot 0 is the body emblem and slot 1 the wing emblem. Their select indices
                    // are 1 and 2, and their touch values are 131072 | 1 and 131072 | 2.
                    for (int slot = 0; slot < list1_.Length; slot++)
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(slot == 0 ? LT("機体") : LT("主翼"), labelX, y, 4);
                        text = string.Empty;
                        // -1 means no emblem and shows a text label. Any other value leaves the
                        // field text empty and draws the emblem image over the field instead.
                        if (list1_[slot] == -1)
                        {
                            text = LT("無し");
                        }

                        g.SetColor(30, 30, 30);
                        button = DrawSelect(g, text, fieldX, y, fieldW, 2, select_ == 1 + slot,
                            select_ == 1 + slot);
                        surface.GameView.AddTouch(g, 3, button[0], button[1], button[2], button[3],
                            131072 | 1 + slot, TouchOption.Create(256));
                        if (list1_[slot] != -1)
                        {
                            apdat_.DrawEmblem(g, fieldX + fieldW / 2, y + 5, list1_[slot], 0, 34);
                        }

                        y += rowH;
                    }

                    y = GetBoxFooterY(rect[8]);
                    g.SetColor(0, 0, 0);
                    // Confirm is index 3. Its touch value 131075 equals 131072 | 3, consistent
                    // with the fields above it.
                    button = DrawCommand(g, LT("確定する"), 120, y, 2, select_ == 3, 10,
                        select_ == 3);
                    surface.GameView.AddTouch(g, 3, button[0], button[1], button[2], button[3],
                        131075, TouchOption.Create(2));
                    return;
                }
                else if (type_ == TYPE_EMBLEM_SELECT)
                {
                    int[] rect = DrawWindow(g, 218, 170,LT("エンブレムの選択"), 8, 12, 8, 0);
                    int x = rect[9] + 10;
                    int y = GetBoxHeaderY(rect[6]);
                    y = rect[6] + 35;
                    // mode_ 0 lists emblems by name from qlist1_. Any other mode lists images from
                    // qlist2_. selects_[0] is the column and selects_[1] the row in this grid.
                    int[][] table = ((mode_ != 0) ? qlist2_ : qlist1_);
                    int oldBodyEmblem = (int) apdat_.save_.ints[51];
                    int oldWingEmblem = (int) apdat_.save_.ints[52];
                    try
                    {
                        apdat_.save_.ints[51] = (SecureInt) list1_[0];
                        apdat_.save_.ints[52] = (SecureInt) list1_[1];
                        int emblem = table[selects_[1]][selects_[0]];
                        // This reads as (mode_ 0 and the cell is -99) or mode_ 1. In mode 0 only
                        // the -99 cell changes the preview, and it is turned into -1 (no emblem).
                        // In mode 1 every highlighted image is previewed. value1_ 0 targets the
                        // body slot and any other value the wing slot.
                        if (mode_ == 0 && emblem == -99 || mode_ == 1)
                        {
                            if (emblem == -99)
                            {
                                emblem = -1;
                            }

                            apdat_.save_.ints[value1_ == 0 ? 51 : 52] = (SecureInt) emblem;
                        }

                        apdat_.DrawAirplane(g, 56, rect[6] + rect[11] / 2 + 20, 0, 2,
                            airplane_, 1, apdat_.GetLeader(), loopCounter_ % 3, 100, false, 0, false);
                    }
                    finally
                    {
                        apdat_.save_.ints[51] = (SecureInt) oldBodyEmblem;
                        apdat_.save_.ints[52] = (SecureInt) oldWingEmblem;
                    }

                    int cursorX = int.MaxValue;
                    int cursorY = int.MaxValue;
                    x = rect[9] + 80;
                    y = rect[6];
                    // The grid box starts 80 px right of the window's left edge. The airplane
                    // preview and the names stay in the strip to its left, centred at x 56.
                    apdat_.DrawBox(g, x, y, rect[7], rect[8]);
                    y += 10;
                    x += 10;
                    if (mode_ == 1 && embelm_ != null)
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(embelm_.name_, 56, y, 2);
                        int image = table[selects_[1]][selects_[0]];
                        string imageName = null;
                        // The image's display name is found by looking up the selected image id in
                        // images_ and taking the imgNames_ entry at the same index. Nothing is
                        // shown when the id is missing or the name is empty.
                        for (int k = 0; k < embelm_.images_.Length; k++)
                        {
                            if (embelm_.images_[k] == image)
                            {
                                imageName = embelm_.imgNames_[k];
                                break;
                            }
                        }

                        if (imageName != null && java.lang.StringEx.Length(imageName) > 0)
                        {
                            g.DrawString(imageName, 56, y + 16, 2);
                        }
                    }

                    for (int row = 0; row < table.Length; row++)
                    {
                        for (int col = 0; col < table[row].Length; col++)
                        {
                            // Each column's left and right bounds come from dividing the span from
                            // x to 10 px inside the right edge into 5 parts with a 2 px gap. Index
                            // 0 of the result is the left bound and index 1 the right bound.
                            int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(x,
                                rect[7] - 10, 5, col, 2);
                            int cellY = y + row * 20;
                            bool selected = selects_[0] == col && selects_[1] == row;
                            if (selected)
                            {
                                g.SetColor(AppData.COLOR_SELECT_BG);
                                g.FillRect(evenlyDivisionArea[0] - 1, cellY - 1,
                                    evenlyDivisionArea[1] - evenlyDivisionArea[0] + 2, 14);
                                cursorX = evenlyDivisionArea[0] - 12;
                                cursorY = cellY + 6;
                            }

                            // The touch value joins the column and row as signed bytes into one
                            // value with base 983040, so the handler can rebuild the grid
                            // position.
                            surface.GameView.AddTouch(g, 3, evenlyDivisionArea[0] - 1, cellY - 1,
                                evenlyDivisionArea[1] - evenlyDivisionArea[0] + 2, 14,
                                983040 | BitUtil.Join((sbyte) col, (sbyte) row),
                                TouchOption.Create().Margin(2, 2, 3, 3));
                            int entry = table[row][col];
                            // Cells holding -1 stay blank but can still be selected and tapped.
                            if (entry != -1)
                            {
                                g.SetColor(30, 30, 30);
                                if (selected)
                                {
                                    g.SetColor(AppData.COLOR_SELECT_TEXT);
                                }

                                if (mode_ == 0)
                                {
                                    g.DrawString(apdat_.emblemData_[entry].name_,
                                        evenlyDivisionArea[0] + (evenlyDivisionArea[1] - evenlyDivisionArea[0]) / 2,
                                        cellY, 2);
                                }
                                else
                                {
                                    apdat_.DrawEmblem(g,
                                        evenlyDivisionArea[0] +
                                        (evenlyDivisionArea[1] - evenlyDivisionArea[0]) / 2, cellY + 5,
                                        entry, 0, 34);
                                }
                            }
                        }
                    }

                    if (cursorX != int.MaxValue)
                    {
                        apdat_.resCom_.DrawSeb(g, cursorX, cursorY, 2);
                        return;
                    }
                }
                else if (type_ == TYPE_LOGIN)
                {
                    int[] rect = DrawWindow(g, 188, 192, LT("活動報告"), 8, 26, 21, 4);
                    int left = rect[9] + 10;
                    int y = GetBoxHeaderY(rect[6]);
                    // The pupil figure is optional. Without a pupil, its figure is not drawn and
                    // the rating further down stays 0.
                    Character pupil = apdat_.GetPupil();
                    if (pupil != null)
                    {
                        apdat_.DrawHuman(g, rect[9] + 6, y + 15, 1, 3, pupil, 0, 0, -1);
                    }

                    int contentX = rect[9] + 20;
                    int bubbleW = rect[7] - contentX;
                    apdat_.DrawSideFukidashi(g, contentX, y - 3, bubbleW);
                    string message = string.Empty;
                    // value1_ picks one of three messages: below 40 the first, 40 to 79 the
                    // second, and 80 or more the third.
                    if (value1_ < 40)
                    {
                        message = LT("軽く仕事してきました。");
                    }
                    else if (value1_ < 80)
                    {
                        message = LT("けっこう頑張りました。");
                    }
                    else
                    {
                        message = LT("ガッツリ稼ぎました!!");
                    }

                    g.SetColor(30, 30, 30);
                    g.DrawString(message, contentX + 10, y);
                    y = rect[6] + 10;
                    int rowH = 18;
                    for (int row = 0; row < 3; row++)
                    {
                        if (row == 0 || row == 1)
                        {
                            g.SetColor(60, 100, 200);
                            g.DrawString(row == 0 ? LT("傭兵契約") : LT("お手伝い"), left,
                                y);
                            // Each of the first two rows shows a current count from
                            // pupilLoginInfo_ and, in blue, its rise over the value saved in
                            // save_.ints[53] or [54]. A count of 12 against a saved 9, for
                            // example, shows +3, and no rise shows nothing.
                            int count = row == 0 ? apdat_.pupilLoginInfo_[0] : apdat_.pupilLoginInfo_[1];
                            int gain = count -
                                        (int) ((row == 0)
                                            ? apdat_.save_.ints[53]
                                            : apdat_.save_.ints[54]);
                            g.SetColor(30, 30, 30);
                            g.DrawString(LT("", count), rect[7] - 10, y, 4);
                            if (gain > 0)
                            {
                                g.SetColor(0, 0, 255);
                                g.DrawString("+" + gain, rect[7] - 10 - 70, y);
                            }
                        }
                        else
                        {
                            int rating = 0;
                            if (pupil != null)
                            {
                                rating = pupil.GetEstimateRating();
                            }

                            g.SetColor(60, 100, 200);
                            g.DrawString(LT("総合評価"), left, y);
                            int starCount = 3;
                            int starX = rect[7] - 100;
                            for (int k = 0; k < starCount; k++)
                            {
                                int kind = 0;
                                // Each of the three stars covers 100 rating points: full at (k +
                                // 1) * 100 and half from k * 100 + 50. A rating of 250, for
                                // example, gives full, full, half.
                                if ((k + 1) * 100 <= rating)
                                {
                                    kind = 1;
                                }
                                else if (k * 100 + 50 <= rating)
                                {
                                    kind = 2;
                                }

                                apdat_.resCom_.DrawSeb(g, starX + k * 15, y - 1, 180, kind);
                            }

                            g.SetColor(30, 30, 30);
                            // The rating is written as its hundreds, a dot and the remainder
                            // passed to Format with width 2 and '0'. For 250 that is the parts 2
                            // and 50.
                            g.DrawString(
                                string.Concat("(", rating / 100, ".",
                                    Format(rating % 100, 2, '0'), ")"),
                                rect[7] - 10, y, 4);
                        }

                        y += rowH;
                    }

                    g.SetColor(AppData.COLOR_RULED_LINE);
                    g.DrawLine(rect[9] + 5, y, rect[7] - 5, y, 1);
                    y += 7;
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("報酬"), left, y);
                    contentX = left + 40;
                    // rect[6] is moved to just above the reward rows before rect goes to
                    // DrawScroll, so the scroll area lines up with the reward list rather than the
                    // report rows. The scroll bar appears only when there are more than 3 rewards.
                    rect[6] = y - 5;
                    if (ary1_.Size() > 3)
                    {
                        DrawScroll(g, rect, ary1_.Size(), 3, 0, -1);
                    }

                    // Up to 3 rewards are listed from scrollValue_. Each DataPack's opt_[0] holds
                    // the amount shown for its item.
                    for (int l = scrollValue_; l < scrollValue_ + 3; l++)
                    {
                        if (l >= ary1_.Size())
                        {
                            break;
                        }

                        DataPack pack = (DataPack) ary1_.ElementAt(l);
                        Item item = pack.GetItem();
                        int amount = pack.opt_[0];
                        apdat_.resCom_.DrawSeb(g, contentX, y - 1, 9, item.GetIcon());
                        g.SetColor(60, 100, 200);
                        // Items in category 5 are labelled with the fixed money string instead of
                        // the item name.
                        g.DrawString((item.GetCategoryId() == 5) ? LT("お金") : item.GetName(),
                            contentX + 20, y);
                        g.SetColor(30, 30, 30);
                        g.DrawString(item.GetNumText(amount), rect[7] - 10, y, 4);
                        y += rowH;
                    }

                    y = GetBoxFooterY(rect[8]);
                    // The only command is always drawn highlighted. It is registered with kind 2
                    // and no value.
                    int[] button = DrawCommand(g, LT("了解"), 120, y, 2, true, 10,
                        false);
                    surface.GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3]);
                    return;
                }
                else if (type_ == TYPE_QUEST_PRIZE)
                {
                    // The prize screen draws only while this form is the topmost one, so it cannot
                    // paint over a form opened above it.
                    if (!apdat_.IsTopForm(this))
                    {
                        return;
                    }

                    string title = LT("成功報酬");
                    apdat_.DrawWindow(g, 200, 170, 0, title);
                    apdat_.DrawBox(g, 25, 54, 212, 199);
                    // page_ chooses which event resource supplies the frame, the backdrop and the
                    // side animations.
                    int eventId = eventIds_[page_];
                    int top = 56;
                    resEvents_[eventId].seb[0].DrawFrame(g, 29, top + 2, resEvents_[eventId].img, 0, -1);
                    g.SetClip(30, top + 2 + 1, 177, 78);
                    // frame_ advances once per draw, and the text clip grows 3 px per frame up to
                    // 49. It is 48 at frame 16, and from frame 17 it is 51, capped to 49. At that
                    // frame the whole text is visible and the continue marker starts to show.
                    frame_++;
                    int clipH = frame_ * 3;
                    if (clipH >= 49)
                    {
                        clipH = 49;
                    }

                    string prizeName = string.Empty;
                    // The prize scene is drawn only when the quest has no prize text and has at
                    // least one prize. Only the first prize is shown.
                    if (java.lang.StringEx.Length(quest_.data_.prizeText_) == 0 && quest_.GetPrizeList().Length > 0)
                    {
                        int[] prize = quest_.GetPrizeList()[0];
                        resEvents_[eventId].DrawSeb(g, 120, top + 42, 1);
                        int iconX = 106;
                        int groundY = top + 67;
                        // A prize whose first value is 0 is unpacked by UnpackElementsInfo. In the
                        // result, info[0] 0 means an item and 1 means a part, and info[3] is the
                        // data index. The count is appended to the name only when it is above 1.
                        if (prize[0] == 0)
                        {
                            int[] info = apdat_.UnpackElementsInfo(prize[1]);
                            if (info[0] == 0)
                            {
                                data.ItemData itemData = apdat_.itemData_[info[3]];
                                prizeName = itemData.GetName(info[2]);
                                if (prize[2] > 1)
                                {
                                    prizeName = prizeName + " " + itemData.GetNumText(prize[2]);
                                }

                                apdat_.resCom_.DrawSebAnchor(g, iconX, groundY - 14, 9, itemData.icon_, 2);
                            }
                            else if (info[0] == 1)
                            {
                                data.PartsData partsData = apdat_.partsData_[info[3]];
                                prizeName = partsData.GetName(info[2], info[1]);
                                apdat_.DrawIcon(g, iconX - 8, groundY - 16, partsData, false, info[1], (game.Airplane) null);
                            }
                        }

                        // The client character alternates between two frames every 11 ticks of
                        // loopCounter_, standing beside the icon with a speech bubble.
                        apdat_.DrawResident(g, 128, groundY, 0, loopCounter_ / 11 % 2,
                            apdat_.characters_[quest_.client_]);
                        apdat_.DrawFukidashi(g, 128, groundY - 30, AppData.FUKIDASHI_DOUZO, loopCounter_);
                    }

                    g.ClearClip();
                    // Taking loopCounter_ modulo each sprite's frame count makes the two side
                    // animations loop indefinitely.
                    resEvents_[eventId].DrawSeb(g, 60, top + 80, 2, loopCounter_ % resEvents_[eventId].seb[2].GetMaxFrame());
                    resEvents_[eventId].DrawSeb(g, 180, top + 80, 3, loopCounter_ % resEvents_[eventId].seb[3].GetMaxFrame());
                    g.SetClip(28, top + 90, 182, clipH);
                    string text = LT("", prizeName);
                    // The prize text is drawn at full size but clipped to clipH, so it appears
                    // line by line as frame_ grows.
                    TextLayout.Draw(g, text, 28, top + 90, 182, 44, Graphics.GetColorOfRGB(37, 35, 54), 4, 2);
                    g.ClearClip();
                    if (frame_ >= 17)
                    {
                        apdat_.resCom_.seb[42].Draw(g, 203, top + 145, apdat_.resCom_.img, -1);
                    }

                    // A single touch registration with kind 2 and no area is added each frame for
                    // this screen.
                    surface.GameView.AddTouch(2);
                    return;
                }
                else
                {
                    // Types with no branch here are drawn by _draw4b.
                    _draw4b(g);
                }
            }
        }
    }
}
