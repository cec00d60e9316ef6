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
        private void _draw4a(bririlin.unity.ui.Graphics g)
        {
            if (type_ == TYPE_LVUP_TECHNOLOGY_LIST)
            {
                int[] dlg_r = DrawWindow(g, 218, 233, LT("テクノロジーの進化"), 8, 24, 21, 4);
                int cur_x_ = dlg_r[9] + 10;
                int cur_y_ = GetBoxHeaderY(dlg_r[6]);
                int[] list_ = qlist1_[page_];
                cur_y_ = GetBoxHeaderY(dlg_r[6]);
                cur_x_ = dlg_r[9] + 10;
                g.SetColor(60, 100, 200);
                g.DrawString(LT("ｱｲﾃﾞｱの卵"), dlg_r[9], cur_y_);
                int num_ = 0;
                for (int i = 0; i < apdat_.itemData_.Length; i++)
                {
                    data.ItemData id_ = apdat_.itemData_[i];
                    if (id_ != null && id_.category_ == 6 && id_.state_ == 1)
                    {
                        int ix_ = dlg_r[9] + 54 + 10 + num_ * 15;
                        apdat_.DrawIcon(g, ix_, cur_y_ - 1, id_, false);
                        apdat_.DrawNumImage(g, 167, (int)id_.GetStock(), ix_ + 7, cur_y_ + 7, 0, 34);
                        num_++;
                    }
                }
                g.SetColor(60, 100, 200);
                g.DrawString(LT("消費量"), dlg_r[7], cur_y_, 4);
                int h3 = 20;
                cur_y_ = dlg_r[6] + 11;
                int max_ = 70;
                for (int x = scrollValue_; x < list_.Length; x++)
                {
                    if (x >= list_.Length)
                    {
                        break;
                    }

                    data.TechnologyData td_ = null;
                    if (list_[x] != -1)
                    {
                        td_ = apdat_.technologyData_[list_[x]];
                    }

                    bool s = select_ == x;
                    int text_col_ = s ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
                    if (s)
                    {
                        int from_x_ = cur_x_ + 20;
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(from_x_ - 1, cur_y_ - 1, dlg_r[7] - 10 - from_x_ + 2, 14);
                    }

                    surface.GameView.AddTouch(g, 12, cur_x_ + 20 - 1, cur_y_ - 1, dlg_r[7] - 10 - (cur_x_ + 20) + 2, 14, 131072 | x);
                    if (td_ != null)
                    {
                        apdat_.DrawIcon(g, cur_x_, cur_y_ - 3, td_);
                        g.SetColor(text_col_);
                        g.DrawString(td_.name_, cur_x_ + 31, cur_y_);
                        if (td_.level_ > 0)
                        {
                            apdat_.resCom_.DrawSebAnchor(g, dlg_r[7] - 10 -max_ -12, cur_y_ + 4, 10, 0, 4);
                            apdat_.DrawNumImage(g, 88, td_.level_, dlg_r[7] - 10 -max_, cur_y_, 0, 4);
                        }

                        if (td_.level_ < td_.levelups_.Length)
                        {
                            int ti = td_.levelups_[td_.level_][0];
                            int num2 = td_.levelups_[td_.level_][1];
                            data.ItemData id2 = apdat_.itemData_[ti];
                            apdat_.DrawIcon(g, dlg_r[7] - 10 - 38, cur_y_ - 1, apdat_.itemData_[ti], false);
                            g.SetColor(text_col_);
                            if (id2.GetStock() < num2)
                            {
                                g.SetColor(255, 0, 0);
                            }

                            g.DrawString(id2.GetNumText(num2), dlg_r[7] - 10, cur_y_, 4);
                        }
                    }

                    if (s)
                    {
                        apdat_.resCom_.seb[2].Draw(g, cur_x_ - 10, cur_y_ + 6, apdat_.resCom_.img, -1);
                    }

                    cur_y_ += h3;
                }

                cur_y_ = GetBoxFooterY(dlg_r[8]);
                g.SetColor(60, 100, 200);
                g.DrawString(LT("どのﾃｸﾉﾛｼﾞｰを進化させますか？"), 120, cur_y_, 2);
                return;
            }

            if (type_ == TYPE_BELONGINGS || type_ == TYPE_SWEEP_ITEM)
            {
                string str2 = LT("持ち物");
                if (type_ == TYPE_SWEEP_ITEM)
                {
                    str2 = LT("倉庫に入りきらない持ち物");
                }

                int[] array = null;
                if (type_ == TYPE_BELONGINGS)
                {
                    array = DrawWindow(g, 218, 209, str2, 8, 24, 21, 4, page_, ary1_.Size());
                }
                else
                {
                    array = DrawWindow(g, 218, 209, str2, 8, 24, 21, 4);
                }

                int num3 = array[9] + 10;
                int num4 = GetBoxHeaderY(array[6]);
                object[] array2 = (object[]) ary1_.ElementAt(page_);
                int num5 = ((java.lang.JInteger) array2[0]).IntValue();
                java.util.Vector vector = (java.util.Vector) array2[1];
                DrawScroll(g, array, vector.Size(), 6, 0, 131072);
                int num6 = 20;
                if (type_ == TYPE_BELONGINGS)
                {
                    int num7 = num3;
                    g.SetColor(60, 100, 200);
                    if (num5 == -1)
                    {
                        g.DrawString(LT("全て"), num7, num4);
                    }
                    else if (num5 < 100)
                    {
                        apdat_.DrawIcon(g, num7, num4 - 1, data.ItemData.CATEGORYICONS[num5], false);
                        _drawStringLimitWidth(g, data.ItemData.CATEGORYNAMES[(num5 == 0) ? 2 : num5], num7 + 20,
                            num4 + 5, 45, 1);
                    }
                    else
                    {
                        apdat_.DrawIcon(g, num7, num4 - 2, apdat_.partsCategoryData_[num5 - 100], (game.Airplane) null);
                        _drawStringLimitWidth(g, apdat_.partsCategoryData_[num5 - 100].name_, num7 + 20, num4 + 5, 45, 1);
                    }

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LT("<0>種類", vector.Size()), num7 + 80 + 20,
                        num4 + 5 - g.GetFont((bririlin.unity.ui.Font) null).GetHeight() / 2, 4);
                }
                else
                {
                    apdat_.resGame_.DrawSeb(g, array[9], num4 - 4, 55, 1);
                    long num8 = 21600000L - (AppData.GetTimeMillis() - (long) apdat_.save_.lngs[8]);
                    string timeText = AppData.GetTimeText(num8);
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("", timeText), array[9] + 25, num4);
                }

                num4 = array[6] + 8;
                for (int i = scrollValue_; i < scrollValue_ + 6; i++)
                {
                    if (i >= vector.Size())
                    {
                        break;
                    }

                    DataPack dataPack = (DataPack) vector.ElementAt(i);
                    bool flag = select_ == i;
                    int x = array[7] - 10;
                    int num9 = array[7] - 10;
                    if (dataPack.type_ == 0 && dataPack.GetParts().GetSpeck(11) > 0)
                    {
                        num9 = num9 - 14 - (dataPack.GetParts().GetSpeck(11) - 1) * 15;
                        x = num9 - 2;
                    }

                    int colorOfRGB = flag
                        ? AppData.COLOR_SELECT_TEXT
                        : Graphics.GetColorOfRGB(30, 30, 30);
                    if (flag)
                    {
                        int num10 = num3 + 20;
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(num10 - 1, num4 - 1, x - num10 + 2, 14);
                    }

                    surface.GameView.AddTouch(g, 13, num3 + 20 - 1, num4 - 1, x - (num3 + 20) + 2, 14,
                        131072 | i);
                    bool flag2 = false;
                    if (dataPack.type_ == 10)
                    {
                        Item item = dataPack.GetItem();
                        data.ItemData data2 = item.GetData();
                        apdat_.DrawIcon(g, num3, num4 - 1, item, false, true);
                        long stock = item.GetStock();
                        g.SetColor(colorOfRGB);
                        g.DrawString(item.GetName(), num3 + 20, num4, 17);
                        if (stock > 0L && (data2.IsUseCafe() || data2.IsUseCafePilot()))
                        {
                            int x2 = num3 + 110;
                            int num11 = num4 - 1;
                            int w = apdat_.resCom_.seb[216].GetBoundingRect()[2];
                            int h = apdat_.resCom_.seb[216].GetBoundingRect()[3];
                            bool flag3 = view_.CheckTouch(3, 131072 | i);
                            if (flag3)
                            {
                                g.PushBlendMode(1, 255, 255, 255, 128);
                            }

                            apdat_.resCom_.DrawSeb(g, x2, num11, 216);
                            if (flag3)
                            {
                                g.PopBlendMode();
                            }

                            surface.GameView.AddTouch(g, 3, x2, num11, w, h, 131072 | i,
                                TouchOption.Create().Keys(33554432).Margin(10, 10, 3, 3));
                        }

                        int rank_ = item.GetRank();
                        if (rank_ != -1)
                        {
                            apdat_.resCom_.DrawSeb(g, array[7] - 74, num4, 53, rank_);
                        }

                        g.SetColor(colorOfRGB);
                        if (stock <= 0L)
                        {
                            g.SetColor(128, 128, 128);
                        }

                        g.DrawString(item.GetNumText(item.GetStock()), array[7] - 10, num4, 4);
                        item.GetData().read_ = true;
                        flag2 = item.GetData().new_;
                    }
                    else if (dataPack.type_ == 0)
                    {
                        Parts parts = dataPack.GetParts();
                        apdat_.DrawIcon(g, num3, num4 - 2, parts, false, true, true, true, (game.Airplane) null);
                        g.SetColor(colorOfRGB);
                        g.DrawString(dataPack.GetName(), num3 + 20, num4, 17);
                        int speck = parts.GetSpeck(11);
                        for (int j = speck; j > 0; j--)
                        {
                            int x3 = num9 + (speck - j) * 15;
                            apdat_.DrawReinforceSlot(g, x3, num4 - 1, parts.reinforceSlot_[j - 1]);
                        }

                        parts.GetData().read_ = true;
                        flag2 = parts.GetData().new_;
                    }

                    if (flag2)
                    {
                        apdat_.DrawNew(g, num3 - 6, num4 - 2, 0, 0.67f);
                    }

                    if (dataPack.type_ == 0 && dataPack.GetParts().IsWorking())
                    {
                        apdat_.resGame_.DrawSeb(g, array[7] - 15, num4 - 2, 55, 5);
                    }

                    num4 += num6;
                }

                num4 = array[8] - 24;
                g.SetColor(AppData.COLOR_RULED_LINE);
                g.DrawLine(array[9] + 2, num4, array[7] - 3, num4, 1);
                num4 += 6;
                if (select_ >= vector.Size())
                {
                    return;
                }

                DataPack dataPack2 = (DataPack) vector.ElementAt(select_);
                if (dataPack2.type_ == 10)
                {
                    Item item2 = dataPack2.GetItem();
                    bool flag4 = item2.GetCategoryId() == 1 || item2.GetCategoryId() == 5;
                    int rank = item2.GetRank();
                    if (rank != -1)
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(LT("ランク"), array[9] + 10, num4);
                        apdat_.resCom_.DrawSeb(g, array[9] + 10 + 36 + 10, num4, 53, rank);
                    }

                    if (!flag4)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString(LT("所有数"), 130, num4, 17);
                        int num12 = (int) item2.GetStock();
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(item2.GetNumText(num12), array[7] - 10, num4, 4);
                    }

                    g.SetColor(60, 100, 200);
                    g.DrawString2(item2.GetExplain(), 120, GetBoxFooterY(array[8]), 2);
                    return;
                }

                if (dataPack2.type_ == 0)
                {
                    DrawPartsInfo(g, array[9] + 5, num4, array[7] - array[9] - 10, dataPack2.GetParts());
                    g.SetColor(60, 100, 200);
                    g.DrawString2(dataPack2.GetParts().GetExplain(), 120,
                        GetBoxFooterY(array[8]), 2);
                    return;
                }
            }
            else
            {
                if (type_ == TYPE_MERCENARY_REQUIRE)
                {
                    if (thState_ != 0)
                    {
                        return;
                    }

                    if (mode_ == 0)
                    {
                        int[] array2 = DrawWindow(g, 218, 160 + list1_.Length * 4, LT("傭兵募集"), 8, 24, 21, 4);
                        int num13 = array2[9] + 10;
                        int num14 = GetBoxHeaderY(array2[6]);
                        apdat_.DrawResident(g, array2[9] + 10, num14 + 16, 1, 1, apdat_.characters_[5]);
                        g.SetColor(60, 100, 200);
                        g.DrawString(LT("募集要項を記入してください"), 130, num14, 2);
                        num14 = array2[6] + 10;
                        g.SetColor(60, 200, 100);
                        g.DrawString(LT("『 傭兵募集 』"), 120, num14, 2);
                        num14 += 21;
                        g.SetColor(60, 100, 200);
                        g.DrawString(LT("募集期間"), array2[9] + 10, num14);
                        g.SetColor(30, 30, 30);
                        g.DrawString(LT("", 30L), 110, num14, 4);
                        int num15 = GetMercenaryRequireCost();
                        g.SetColor(60, 100, 200);
                        g.DrawString(LT("費用"), 130, num14);
                        g.SetColor(30, 30, 30);
                        if (!apdat_.CheckMoney(num15))
                        {
                            g.SetColor(255, 0, 0);
                        }

                        g.DrawString(YEN(num15), array2[7] - 10, num14, 4);
                        num14 += 22;
                        int w2 = 21;
                        int num16 = 2;
                        int num17 = int.MaxValue;
                        int num18 = int.MaxValue;
                        for (int y = 0; y < list1_.Length; y++)
                        {
                            string name = MERCENARYREQUIRENAMES[y][0];
                            int num19 = num13 + 60;
                            g.SetColor(30, 30, 30);
                            g.DrawRect2(num13 - num16, num14 - num16, array2[7] - 10 - num13 + num16 * 2,
                                16 + num16 * 2);
                            g.FillRect(num19 - 1, num14 - num16, 1, 16 + num16 * 2);
                            g.SetColor(60, 100, 200);
                            g.FillRect(num13 - num16 + 1, num14 - num16 + 1, num19 - num13 + num16 - 2,
                                16 + num16 * 2 - 2);
                            g.SetColor(255, 255, 255);
                            g.FillRect(num19, num14 - num16 + 1, array2[7] - 10 - num19 + num16 - 1,
                                16 + num16 * 2 - 2);
                            g.SetColor(255, 255, 255);
                            g.DrawString(name, num13 + (num19 - num13) / 2, num14 + 2, 2);
                            g.SetColor(30, 30, 30);
                            if (select_ == y)
                            {
                                g.SetColor(AppData.COLOR_SELECT_BG);
                                g.FillRect(num19 + 1, num14 - num16 + 2, array2[7] - 10 + num16 - num19 - 3,
                                    16 + num16 * 2 - 4);
                                num17 = array2[7] - 10 + 7;
                                num18 = num14 + 6;
                                g.SetColor(AppData.COLOR_SELECT_TEXT);
                            }

                            surface.GameView.AddTouch(g, 3, num19 + 1, num14 - num16 + 2,
                                array2[7] - 10 + num16 - num19 - 3, 16 + num16 * 2 - 4, 131072 | y,
                                TouchOption.Create(256));
                            string text = MERCENARYREQUIRETABLES[y][list1_[y]];
                            g.DrawString(text, num19 + (array2[7] - 10 - num19) / 2, num14 + 2, 2);
                            num14 += w2;
                        }

                        if (num17 != int.MaxValue)
                        {
                            apdat_.resCom_.DrawSeb(g, num17, num18, 1);
                        }

                        num14 = GetBoxFooterY(array2[8]);
                        g.SetColor(0, 0, 0);
                        int[] array3 = DrawCommand(g, LT("募集を開始する"), 120, num14, 2,
                            select_ == 2, 10, select_ == 2);
                        surface.GameView.AddTouch(g, 2, array3[0], array3[1], array3[2], array3[3], 131074);
                        return;
                    }

                    if (mode_ == 1)
                    {
                        int[] array4 = DrawWindow(g, 206, 158 + MERCENARYREQUIRETABLES[select_].Length * 4,
                            LT("傭兵募集"), 8, 24, 21, 4);
                        int num20 = array4[9] + 10;
                        int num21 = GetBoxHeaderY(array4[6]);
                        g.SetColor(60, 100, 200);
                        g.DrawString(MERCENARYREQUIRENAMES[select_][0], array4[9] + 10, num21);
                        g.DrawString(LT("費用"), array4[7] - 10, num21, 4);
                        num21 = array4[6] + 10;
                        string[] array5 = MERCENARYREQUIRETABLES[select_];
                        int w3 = 21;
                        int num22 = int.MaxValue;
                        int num23 = int.MaxValue;
                        for (int z = 0; z < array5.Length; z++)
                        {
                            g.SetColor(30, 30, 30);
                            if (select2_ == z)
                            {
                                g.SetColor(AppData.COLOR_SELECT_BG);
                                g.FillRect(num20 - 1, num21 - 1, array4[7] - 10 - num20 + 2, 14);
                                num22 = num20 - 12;
                                num23 = num21 + 6;
                                g.SetColor(AppData.COLOR_SELECT_TEXT);
                            }

                            surface.GameView.AddTouch(g, 12, num20 - 1, num21 - 1, array4[7] - 10 - num20 + 2, 14,
                                786432 | z);
                            g.DrawString(array5[z], num20, num21);
                            int num24 = GetMercenaryRequireCost(select_, z);
                            if (num24 != 0)
                            {
                                if (num24 < 0)
                                {
                                    g.SetColor(0, 0, 255);
                                }

                                g.DrawString(YEN(num24), array4[7] - 10, num21, 4);
                            }

                            num21 += w3;
                        }

                        if (num22 != int.MaxValue)
                        {
                            apdat_.resCom_.DrawSeb(g, num22, num23, 2);
                        }

                        num21 = GetBoxFooterY(array4[8]);
                        g.SetColor(60, 100, 200);
                        g.DrawString(MERCENARYREQUIRENAMES[select_][1], 120, num21, 2);
                        return;
                    }
                }
                else if (type_ == TYPE_TEAM_REGIST)
                {
                    if (thState_ != 0)
                    {
                        return;
                    }

                    int[] array6 = DrawWindow(g, 218, 199, LT("チームの登録"), 8, 24, 21, 4);
                    int num25 = array6[9] + 10;
                    int num26 = GetBoxHeaderY(array6[6]);
                    apdat_.DrawResident(g, array6[9] + 10, num26 + 16, 1, 1, apdat_.characters_[18]);
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("チームについて教えて下さい"), 130, num26, 2);
                    num26 = array6[6] + 15;
                    int num27 = (int) apdat_.save_.ints[51];
                    int num28 = (int) apdat_.save_.ints[52];
                    try
                    {
                        apdat_.save_.ints[51] = (SecureInt) list1_[0];
                        apdat_.save_.ints[52] = (SecureInt) list1_[1];
                        apdat_.DrawAirplane(g, array6[9] + 50, array6[8] - 30, 0, 2, airplane_, 1,
                            apdat_.GetLeader(), loopCounter_ % 3, 100, false, 0, false);
                    }
                    finally
                    {
                        apdat_.save_.ints[51] = (SecureInt) num27;
                        apdat_.save_.ints[52] = (SecureInt) num28;
                    }

                    int w4 = 21;
                    int num29 = 5;
                    int num30 = 86;
                    int num31 = array6[7] - 10 - num30;
                    int num32 = num31 - num29;
                    int num33 = array6[9] + 10;
                    int num34 = num26 - 3;
                    int num35 = 26;
                    int num36 = 33;
                    DrawHanger(g, num33, num34, num35, num36, num34 + num36 - 1 + 15, 1, true);
                    g.SetClip(num33, num34, num35, num36);
                    apdat_.DrawHuman(g, num33 + num35 / 2, num34 + num36 - 1, 2, 0,
                        apdat_.GetLeader(), 0, 0, -1);
                    g.ClearClip();
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("チーム名"), num32, num26, 4);
                    string text2 = text_;
                    g.SetColor(30, 30, 30);
                    if (java.lang.StringEx.Length(text2) == 0)
                    {
                        text2 = LT("(未設定)");
                        g.SetColor(128, 128, 128);
                    }

                    int[] array7 = DrawSelect(g, text2, num31, num26, num30, 2, select_ == 0, select_ == 0);
                    surface.GameView.AddTouch(g, 3, array7[0], array7[1], array7[2], array7[3], 131072,
                        TouchOption.Create(256));
                    num26 += w4;
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("リーダー"), num32, num26, 4);
                    g.SetColor(30, 30, 30);
                    g.DrawText(apdat_.GetLeader().name_, num31, num26, num30, 2);
                    num26 = array6[8] - 75;
                    num30 = 44;
                    num31 = array6[7] - 25 - num30;
                    num32 = num31 - num29;
                    num26 = array6[8] - 65;
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("ｴﾝﾌﾞﾚﾑ"), num31 + num30 / 2, num26, 2);
                    num26 += w4;
                    for (int num37 = 0; num37 < list1_.Length; num37++)
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(num37 == 0 ? LT("機体") : LT("主翼"), num32, num26, 4);
                        text2 = string.Empty;
                        if (list1_[num37] == -1)
                        {
                            text2 = LT("無し");
                        }

                        g.SetColor(30, 30, 30);
                        array7 = DrawSelect(g, text2, num31, num26, num30, 2, select_ == 1 + num37,
                            select_ == 1 + num37);
                        surface.GameView.AddTouch(g, 3, array7[0], array7[1], array7[2], array7[3],
                            131072 | 1 + num37, TouchOption.Create(256));
                        if (list1_[num37] != -1)
                        {
                            apdat_.DrawEmblem(g, num31 + num30 / 2, num26 + 5, list1_[num37], 0, 34);
                        }

                        num26 += w4;
                    }

                    num26 = GetBoxFooterY(array6[8]);
                    g.SetColor(0, 0, 0);
                    array7 = DrawCommand(g, LT("確定する"), 120, num26, 2, select_ == 3, 10,
                        select_ == 3);
                    surface.GameView.AddTouch(g, 3, array7[0], array7[1], array7[2], array7[3],
                        131075, TouchOption.Create(2));
                    return;
                }
                else if (type_ == TYPE_EMBLEM_SELECT)
                {
                    int[] array8 = DrawWindow(g, 218, 170,LT("エンブレムの選択"), 8, 12, 8, 0);
                    int num38 = array8[9] + 10;
                    int num39 = GetBoxHeaderY(array8[6]);
                    num39 = array8[6] + 35;
                    int[][] array9 = ((mode_ != 0) ? qlist2_ : qlist1_);
                    int num40 = (int) apdat_.save_.ints[51];
                    int num41 = (int) apdat_.save_.ints[52];
                    try
                    {
                        apdat_.save_.ints[51] = (SecureInt) list1_[0];
                        apdat_.save_.ints[52] = (SecureInt) list1_[1];
                        int num42 = array9[selects_[1]][selects_[0]];
                        if (mode_ == 0 && num42 == -99 || mode_ == 1)
                        {
                            if (num42 == -99)
                            {
                                num42 = -1;
                            }

                            apdat_.save_.ints[value1_ == 0 ? 51 : 52] = (SecureInt) num42;
                        }

                        apdat_.DrawAirplane(g, 56, array8[6] + array8[11] / 2 + 20, 0, 2,
                            airplane_, 1, apdat_.GetLeader(), loopCounter_ % 3, 100, false, 0, false);
                    }
                    finally
                    {
                        apdat_.save_.ints[51] = (SecureInt) num40;
                        apdat_.save_.ints[52] = (SecureInt) num41;
                    }

                    int num43 = int.MaxValue;
                    int num44 = int.MaxValue;
                    num38 = array8[9] + 80;
                    num39 = array8[6];
                    apdat_.DrawBox(g, num38, num39, array8[7], array8[8]);
                    num39 += 10;
                    num38 += 10;
                    if (mode_ == 1 && embelm_ != null)
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(embelm_.name_, 56, num39, 2);
                        int num45 = array9[selects_[1]][selects_[0]];
                        string text3 = null;
                        for (int num46 = 0; num46 < embelm_.images_.Length; num46++)
                        {
                            if (embelm_.images_[num46] == num45)
                            {
                                text3 = embelm_.imgNames_[num46];
                                break;
                            }
                        }

                        if (text3 != null && java.lang.StringEx.Length(text3) > 0)
                        {
                            g.DrawString(text3, 56, num39 + 16, 2);
                        }
                    }

                    for (int num47 = 0; num47 < array9.Length; num47++)
                    {
                        for (int num48 = 0; num48 < array9[num47].Length; num48++)
                        {
                            int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(num38,
                                array8[7] - 10, 5, num48, 2);
                            int num49 = num39 + num47 * 20;
                            bool flag = selects_[0] == num48 && selects_[1] == num47;
                            if (flag)
                            {
                                g.SetColor(AppData.COLOR_SELECT_BG);
                                g.FillRect(evenlyDivisionArea[0] - 1, num49 - 1,
                                    evenlyDivisionArea[1] - evenlyDivisionArea[0] + 2, 14);
                                num43 = evenlyDivisionArea[0] - 12;
                                num44 = num49 + 6;
                            }

                            surface.GameView.AddTouch(g, 3, evenlyDivisionArea[0] - 1, num49 - 1,
                                evenlyDivisionArea[1] - evenlyDivisionArea[0] + 2, 14,
                                983040 | BitUtil.Join((sbyte) num48, (sbyte) num47),
                                TouchOption.Create().Margin(2, 2, 3, 3));
                            int num50 = array9[num47][num48];
                            if (num50 != -1)
                            {
                                g.SetColor(30, 30, 30);
                                if (flag)
                                {
                                    g.SetColor(AppData.COLOR_SELECT_TEXT);
                                }

                                if (mode_ == 0)
                                {
                                    g.DrawString(apdat_.emblemData_[num50].name_,
                                        evenlyDivisionArea[0] + (evenlyDivisionArea[1] - evenlyDivisionArea[0]) / 2,
                                        num49, 2);
                                }
                                else
                                {
                                    apdat_.DrawEmblem(g,
                                        evenlyDivisionArea[0] +
                                        (evenlyDivisionArea[1] - evenlyDivisionArea[0]) / 2, num49 + 5,
                                        num50, 0, 34);
                                }
                            }
                        }
                    }

                    if (num43 != int.MaxValue)
                    {
                        apdat_.resCom_.DrawSeb(g, num43, num44, 2);
                        return;
                    }
                }
                else if (type_ == TYPE_LOGIN)
                {
                    int[] array10 = DrawWindow(g, 188, 192, LT("活動報告"), 8, 26, 21, 4);
                    int num51 = array10[9] + 10;
                    int num52 = GetBoxHeaderY(array10[6]);
                    Character pupil = apdat_.GetPupil();
                    if (pupil != null)
                    {
                        apdat_.DrawHuman(g, array10[9] + 6, num52 + 15, 1, 3, pupil, 0, 0, -1);
                    }

                    int num53 = array10[9] + 20;
                    int num54 = array10[7] - num53;
                    apdat_.DrawSideFukidashi(g, num53, num52 - 3, num54);
                    string str = string.Empty;
                    if (value1_ < 40)
                    {
                        str = LT("軽く仕事してきました。");
                    }
                    else if (value1_ < 80)
                    {
                        str = LT("けっこう頑張りました。");
                    }
                    else
                    {
                        str = LT("ガッツリ稼ぎました!!");
                    }

                    g.SetColor(30, 30, 30);
                    g.DrawString(str, num53 + 10, num52);
                    num52 = array10[6] + 10;
                    int w5 = 18;
                    for (int num55 = 0; num55 < 3; num55++)
                    {
                        if (num55 == 0 || num55 == 1)
                        {
                            g.SetColor(60, 100, 200);
                            g.DrawString(num55 == 0 ? LT("傭兵契約") : LT("お手伝い"), num51,
                                num52);
                            int num56 = num55 == 0 ? apdat_.pupilLoginInfo_[0] : apdat_.pupilLoginInfo_[1];
                            int num57 = num56 -
                                        (int) ((num55 == 0)
                                            ? apdat_.save_.ints[53]
                                            : apdat_.save_.ints[54]);
                            g.SetColor(30, 30, 30);
                            g.DrawString(LT("", num56), array10[7] - 10, num52, 4);
                            if (num57 > 0)
                            {
                                g.SetColor(0, 0, 255);
                                g.DrawString("+" + num57, array10[7] - 10 - 70, num52);
                            }
                        }
                        else
                        {
                            int num58 = 0;
                            if (pupil != null)
                            {
                                num58 = pupil.GetEstimateRating();
                            }

                            g.SetColor(60, 100, 200);
                            g.DrawString(LT("総合評価"), num51, num52);
                            int num59 = 3;
                            int num60 = array10[7] - 100;
                            for (int k = 0; k < num59; k++)
                            {
                                int kind_ = 0;
                                if ((k + 1) * 100 <= num58)
                                {
                                    kind_ = 1;
                                }
                                else if (k * 100 + 50 <= num58)
                                {
                                    kind_ = 2;
                                }

                                apdat_.resCom_.DrawSeb(g, num60 + k * 15, num52 - 1, 180, kind_);
                            }

                            g.SetColor(30, 30, 30);
                            g.DrawString(
                                string.Concat("(", num58 / 100, ".",
                                    Format(num58 % 100, 2, '0'), ")"),
                                array10[7] - 10, num52, 4);
                        }

                        num52 += w5;
                    }

                    g.SetColor(AppData.COLOR_RULED_LINE);
                    g.DrawLine(array10[9] + 5, num52, array10[7] - 5, num52, 1);
                    num52 += 7;
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("報酬"), num51, num52);
                    num53 = num51 + 40;
                    array10[6] = num52 - 5;
                    if (ary1_.Size() > 3)
                    {
                        DrawScroll(g, array10, ary1_.Size(), 3, 0, -1);
                    }

                    for (int l = scrollValue_; l < scrollValue_ + 3; l++)
                    {
                        if (l >= ary1_.Size())
                        {
                            break;
                        }

                        DataPack dataPack3 = (DataPack) ary1_.ElementAt(l);
                        Item item3 = dataPack3.GetItem();
                        int num61 = dataPack3.opt_[0];
                        apdat_.resCom_.DrawSeb(g, num53, num52 - 1, 9, item3.GetIcon());
                        g.SetColor(60, 100, 200);
                        g.DrawString((item3.GetCategoryId() == 5) ? LT("お金") : item3.GetName(),
                            num53 + 20, num52);
                        g.SetColor(30, 30, 30);
                        g.DrawString(item3.GetNumText(num61), array10[7] - 10, num52, 4);
                        num52 += w5;
                    }

                    num52 = GetBoxFooterY(array10[8]);
                    int[] array11 = DrawCommand(g, LT("了解"), 120, num52, 2, true, 10,
                        false);
                    surface.GameView.AddTouch(g, 2, array11[0], array11[1], array11[2], array11[3]);
                    return;
                }
                else if (type_ == 43)
                {
                    if (!apdat_.IsTopForm(this))
                    {
                        return;
                    }

                    string str2 = LT("成功報酬");
                    apdat_.DrawWindow(g, 200, 170, 0, str2);
                    apdat_.DrawBox(g, 25, 54, 212, 199);
                    int num62 = eventIds_[page_];
                    int num63 = 56;
                    resEvents_[num62].seb[0].DrawFrame(g, 29, num63 + 2, resEvents_[num62].img, 0, -1);
                    g.SetClip(30, num63 + 2 + 1, 177, 78);
                    frame_++;
                    int num64 = frame_ * 3;
                    if (num64 >= 49)
                    {
                        num64 = 49;
                    }

                    string msg_ = string.Empty;
                    if (java.lang.StringEx.Length(quest_.data_.prizeText_) == 0 && quest_.GetPrizeList().Length > 0)
                    {
                        int[] array12 = quest_.GetPrizeList()[0];
                        resEvents_[num62].DrawSeb(g, 120, num63 + 42, 1);
                        int x5 = 106;
                        int num66 = num63 + 67;
                        if (array12[0] == 0)
                        {
                            int[] array13 = apdat_.UnpackElementsInfo(array12[1]);
                            if (array13[0] == 0)
                            {
                                data.ItemData itemData = apdat_.itemData_[array13[3]];
                                msg_ = itemData.GetName(array13[2]);
                                if (array12[2] > 1)
                                {
                                    msg_ = msg_ + " " + itemData.GetNumText(array12[2]);
                                }

                                apdat_.resCom_.DrawSebAnchor(g, x5, num66 - 14, 9, itemData.icon_, 2);
                            }
                            else if (array13[0] == 1)
                            {
                                data.PartsData partsData = apdat_.partsData_[array13[3]];
                                msg_ = partsData.GetName(array13[2], array13[1]);
                                apdat_.DrawIcon(g, x5 - 8, num66 - 16, partsData, false, array13[1], (game.Airplane) null);
                            }
                        }

                        apdat_.DrawResident(g, 128, num66, 0, loopCounter_ / 11 % 2,
                            apdat_.characters_[quest_.client_]);
                        apdat_.DrawFukidashi(g, 128, num66 - 30, AppData.FUKIDASHI_DOUZO, loopCounter_);
                    }

                    g.ClearClip();
                    resEvents_[num62].DrawSeb(g, 60, num63 + 80, 2, loopCounter_ % resEvents_[num62].seb[2].GetMaxFrame());
                    resEvents_[num62].DrawSeb(g, 180, num63 + 80, 3, loopCounter_ % resEvents_[num62].seb[3].GetMaxFrame());
                    g.SetClip(28, num63 + 90, 182, num64);
                    string text4 = LT("", msg_);
                    TextLayout.Draw(g, text4, 28, num63 + 90, 182, 44, Graphics.GetColorOfRGB(37, 35, 54), 4, 2);
                    g.ClearClip();
                    if (frame_ >= 17)
                    {
                        apdat_.resCom_.seb[42].Draw(g, 203, num63 + 145, apdat_.resCom_.img, -1);
                    }

                    surface.GameView.AddTouch(2);
                    return;
                }
                else
                {
                    _draw4b(g);
                }
            }
        }
    }
}
