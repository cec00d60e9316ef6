/*
 * Draws one frame of a sub-form, choosing the layout from type_: message dialogs, the main menu
 * with its side panels and guest bar, the other menus, talk, event and rank-up windows, settings,
 * manual pages and news, and any other type except TYPE_WAIT goes to _draw2. Before any of that it
 * may first draw the form directly below as a backdrop, then runs visibility checks that use the
 * form stack in formMan_. A busy thread state replaces the content with a connecting indicator.
 * Most branches register touch areas through GameView.AddTouch in the same pass as they draw.
 * Every path that reaches the end calls UpdateFighterCache, but the early returns skip it.
 */
using System;
using System.Collections.Generic;
using data;
using game.room;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using surface;
using system.billing;
using system.form;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        private void _draw(Graphics g)
        {
            try
            {
                // While this form waits with waitArg_ 1, the form just under it in the stack is
                // drawn first, so this frame shows that form as a backdrop.
                if (wait_ > 0 && waitArg_ == 1)
                {
                    int i = formMan_.GetFormIndex(this);
                    i--;
                    // The loop ends with an unconditional break, so it runs at most once and only
                    // draws index i - 1.
                    while (i >= 0)
                    {
                        FormBase fB = formMan_.GetForm(i);
                        SubForm sf = null;
                        // Forms with id 6 are treated as SubForm here, which is what makes the
                        // cast below valid.
                        if (fB.GetId() == 6)
                        {
                            sf = (SubForm)fB;
                        }
                        if (sf != null)
                        {
                            // Setting waitArg_ to 1 lets the lower form pass its own not-top-form
                            // check further down. Clearing untilActiveHide_ keeps that form from
                            // returning early. Only waitArg_ is put back afterwards, so
                            // untilActiveHide_ stays false on that form.
                            sf.waitArg_ = 1;
                            sf.untilActiveHide_ = false;
                        }
                        fB.Draw(g);
                        if (sf != null)
                        {
                            sf.waitArg_ = 0;
                        }
                        break;
                    }
                }
            }
            catch (Exception e)
            {
            }
            // Menus other than the main menu are drawn only while active. The backdrop above has
            // already been drawn by this point.
            if (IsMenu() && type_ != TYPE_MAIN_MENU && !Active())
            {
                return;
            }
            // A form that is hidden until active, or is still waiting, draws nothing of its own.
            if (untilActiveHide_ || wait_ > 0)
            {
                return;
            }
            // A form that is not on top, and is not a lobby, a lottery or forced, stays visible
            // only under menus. The top form must be a SubForm that is a menu or has this form's
            // type, and every form between it and this one must be a menu SubForm. Example: with
            // the stack [this, menuA, menuB], menuB is the top, the loop checks menuA and then
            // reaches this form and stops, so drawing goes on.
            if (waitArg_ == 0 && !apdat_.IsTopForm(this) && type_ != TYPE_LOBBY && type_ != TYPE_LOTTERY && !forceDraw_)
            {
                FormBase topFB = formMan_.GetTopForm();
                if (topFB.GetId() != 6)
                {
                    return;
                }
                SubForm topSub = (SubForm)topFB;
                if (!topSub.IsMenu() && topSub.type_ != type_)
                {
                    return;
                }

                // The scan starts at count minus 2 because the top form was checked just above.
                for (int j = formMan_.GetFormsNum() - 2; j >= 0; j--)
                {
                    topFB = formMan_.GetForm(j);
                    if (topFB == this)
                    {
                        break;
                    }
                    if (topFB.GetId() != 6 || !((SubForm)topFB).IsMenu())
                    {
                        return;
                    }
                }
            }
            Font font = g.GetFont(null);
            // A nonzero thState_ replaces the whole form with the connecting indicator, except for
            // the listed types and thMode_ values. Those keep drawing their normal content.
            if (thState_ != 0 && type_ != TYPE_LOTTERY && type_ != TYPE_PAINT_EXEC && type_ != TYPE_LOBBY && thMode_ != 20 && thMode_ != 23 && thMode_ != 24 && thMode_ != 25)
            {
                apdat_.DrawConnecting(g, 120, 120);
                return;
            }
            // All of these dialog types share one message-window layout: a window, a text box and
            // a row of buttons.
            if (type_ == TYPE_DIALOG || type_ == TYPE_DIALOG_STAMINA || type_ == TYPE_DIALOG_MONEY || type_ == TYPE_SAVE || type_ == TYPE_NO_MYMENU || type_ == TYPE_DIALOG_INSTALL)
            {
                apdat_.DrawWindow(g, 210, 110, 0, MyFormBase.LT("メッセージ"));
                apdat_.DrawBox(g, 26, 90, 213, 148);
                Font.PushLocalizeSetting(false);
                TextLayout.Draw(g, text_, 26, 105, 187, 32, Graphics.GetColorOfRGB(6, 6, 6), 6, 34);
                Font.PopLocalizeSetting();
                // A save dialog shows its buttons only when saveState_ is 2. Every other dialog
                // type always shows them.
                if (!(type_ == TYPE_SAVE && saveState_ != 2))
                {
                    // w ends up as the widest button label plus 2, and all buttons share this
                    // width.
                    int w = 0;
                    for (int m = 0; m < selectButtons_.Length; m++)
                    {
                        int n = font.StringWidth(selectButtons_[m]);
                        if (w < n)
                        {
                            w = n;
                        }
                    }
                    w = w + 2;
                    // The button pitch is at least 65, with a 20px gap added to the
                    // label width.
                    int bw = main.AppData.ClampMin(65, w + 20);
                    for (int p = 0; p < selectButtons_.Length; p++)
                    {
                        // Buttons are spaced bw apart and centred on x = 120. Example: 3 buttons
                        // with bw 65 give an offset of (3 - 1) * 65 / 2 = 65, so x is 55, 120 and
                        // 185.
                        int x = 120 - ((selectButtons_.Length - 1) * bw / 2) + (p * bw);
                        if (p == select_)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(255, 157, 187));
                            // The selected button gets a highlight w + 10 wide, centred on its x,
                            // and widened by the fill margins on each side.
                            g.FillRect((int)(x - (w / 2) - 5 - main.AppData.FILL_MARGIN_W), (int)(154 - main.AppData.FILL_MARGIN_H), (int)(w + 10 + main.AppData.FILL_MARGIN_W * 2), (int)(14 + main.AppData.FILL_MARGIN_H * 2));
                        }
                        g.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
                        g.DrawString(selectButtons_[p], x, 155, 2);
                        // A single button registers touch 2 with no rectangle. With several
                        // buttons, each gets its own rectangle whose value is 0x00020000 | p, so
                        // the button index is kept in the low bits.
                        if (selectButtons_.Length == 1)
                        {
                            GameView.AddTouch(2);
                        }
                        else
                        {
                            GameView.AddTouch(g, 2, x - (w / 2) - 5 - main.AppData.FILL_MARGIN_W, (int)(154 - main.AppData.FILL_MARGIN_H), w + 10 + main.AppData.FILL_MARGIN_W * 2, 14 + main.AppData.FILL_MARGIN_H * 2, (int)0x00020000 | p);
                        }
                    }
                }
            }
            else if (type_ == TYPE_AUTO_SAVE)
            {
            }
            else if (type_ == TYPE_MAIN_MENU)
            {
                // The whole main menu is drawn inside one GL render block, which EndGLRender
                // closes at the end of this branch.
                g.BeginGLRender(true);
                // Menu rows are 25 px apart, plus 5 px, so the debug overlay sits just below the
                // last row. Example: 6 rows give 155.
                int menuBottom = 25 * menus_.Length + 3 + 2;
                // The debug overlay appears only in debug builds, only while this form is on top,
                // and only when ints[103] is 1.
                if (Config.DEBUG && apdat_.IsTopForm(this) && (int)apdat_.save_.ints[103] == 1)
                {
                    int dy = menuBottom;
                    int dw = 82;
                    g.SetRenderMode(1, 128, 128);
                    g.SetColor(0, 0, 0);
                    g.FillRect(0, dy, dw, 32);
                    g.SetRenderMode();
                    // The play time is measured from lngs[13]. Elements 4, 3 and 2 of the split
                    // time are used as the three values of the label.
                    long elapsed = main.AppData.GetTimeMillis() - (long)apdat_.save_.lngs[13];
                    int[] elements = main.AppData.GetTimeElements(elapsed);
                    int days = elements[4];
                    int hours = elements[3];
                    int minutes = elements[2];
                    // The arguments for the <0>, <1> and <2> placeholders are passed as one string
                    // joined by tabs, with hours and minutes formatted to width 2.
                    string playTime = MyFormBase.LT("<0>日<1>時<2>分", days + "\t" + MyFormBase.Format(hours, 2) + "\t" + MyFormBase.Format(minutes, 2));
                    // Two fonts are pushed in this block, size 10 and then size 8, and both
                    // PopFont calls below undo them in reverse order.
                    g.PushFont(10);
                    g.SetColor(255, 255, 255);
                    g.DrawString(playTime, 0, dy + 1);
                    int[] calendar = apdat_.GetCalendar(null, false);
                    g.PushFont(8);
                    g.SetColor(255, 255, 255);
                    // The first calendar line shows calendar[1]/calendar[2] with the weekday name
                    // taken from WEEKS[calendar[3]]. The line below shows calendar[4..6], and its
                    // last two fields are padded with '0'.
                    g.DrawString(MyFormBase.Format(calendar[1], 2) + "/" + MyFormBase.Format(calendar[2], 2) + "(" + main.AppData.WEEKS[calendar[3]] + ")", 2, dy + 13);
                    g.DrawString(MyFormBase.Format(calendar[4], 2) + ":" + MyFormBase.Format(calendar[5], 2, '0') + ":" + MyFormBase.Format(calendar[6], 2, '0'), 2, dy + 13 + 9);
                    g.PopFont();
                    g.PopFont();
                }
                // The loop finds the row indices of menu ids 16 and 11. If an id appears twice,
                // the later row wins. A value of -1 means the row is absent, and the panel that
                // belongs to it is then skipped.
                int itemMenu = -1;
                int guerrillaMenu = -1;
                for (int i = 0; i < menus_.Length; i++)
                {
                    if (menus_[i][0] == 16)
                    {
                        itemMenu = i;
                    }
                    if (menus_[i][0] == 11)
                    {
                        guerrillaMenu = i;
                    }
                }
                // Each appearing area gets a field bar beside the guerrilla row, with bars 23 px
                // apart. The first bar starts at 8 + 25 * row - 4, so row 2 gives 54. The width
                // runs from x 88 to 6 px short of the game width minus x_.
                if (guerrillaMenu != -1 && apdat_.GetAppearGuerrilla() != null)
                {
                    List<AreaData> areas = apdat_.GetAppearGuerrilla();
                    int barX = 88;
                    int barY = 8 + 25 * guerrillaMenu - 4;
                    for (int i = 0; i < areas.Count; i++)
                    {
                        DrawFieldBar(g, barX, barY + i * 23, view_.GetGameWidth() - x_ - 6 - barX, areas[i], false, false);
                    }
                }
                // panelY is 56 px above the bottom of the game area, so a 240 px height gives 184.
                // The harvest panel and the item label are placed from it.
                int panelY = view_.GetGameHeight() - 24 - 32;
                // ints[117] holds an item index, with -1 meaning none; the label shows
                // the time left, worked out from lngs[22], lngs[23] and valueL1_.
                if (itemMenu != -1 && (int)apdat_.save_.ints[117] != -1)
                {
                    ItemData item = apdat_.itemData_[(int)apdat_.save_.ints[117]];
                    int ix = 85;
                    // The item label stays at its menu row but is capped so that it sits at least
                    // 20 px above the harvest panel, with y_ taking away the form's own offset.
                    int iy = main.AppData.ClampMax(8 + 25 * itemMenu, panelY - harvestPanel_.GetHeight() - 20 - y_);
                    apdat_.resGame_.seb[2].Draw(g, ix, iy - 4, apdat_.resGame_.img, -1);
                    apdat_.DrawIcon(g, ix + 3, iy - 1, item, false);
                    g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                    g.DrawString(item.name_ + " " + main.AppData.GetTimeTextUnit((long)apdat_.save_.lngs[23] - (valueL1_ - (long)apdat_.save_.lngs[22])), ix + 26 + 65, iy, 2);
                }
                GameView.AddTouch(6, 22, TouchOption.Create(2));
                if (Active())
                {
                    // The origin is reset to (0, 0) so the harvest panel is placed in game
                    // coordinates, near the right edge and at panelY, whatever this form's offset
                    // is.
                    g.PushOrigin(0, 0, false);
                    harvestPanel_.Draw(g, view_.GetGameWidth() - 1, panelY);
                    g.PopOrigin();
                }
                // The menu's last flag is true only in mode 0 while no guest touch (41) is being
                // pressed.
                DrawMenu(g, 0, mode_ == 0 && !view_.CheckTouch(41));
                // The guest bar is drawn only when there are queued guests and the form is active.
                if (qlist1_.Length > 0 && Active())
                {
                    g.PushOrigin(0, 0, false);
                    int padLeft = 5;
                    int padRight = 2;
                    Seb guestSeb = apdat_.resGame_.seb[99];
                    // The bar's inner width scales with the share of all guest characters now
                    // queued. Example: a sprite 107 px wide has an inner width of 100, so 3 of 10
                    // guests give 7 + 30 = 37 px.
                    int barW = padLeft + padRight + (guestSeb.GetBoundingRect()[2] - padLeft - padRight) * qlist1_.Length / main.AppData.GUESTCHARAS.Length;
                    int barH = guestSeb.GetBoundingRect()[3];
                    int barX = view_.GetGameWidth() - barW + 2;
                    int barY = view_.GetGameHeight() - 24 - barH + 3;
                    // In pad mode 2 the bar is raised 30 px.
                    if (pad_.mode_ == 2)
                    {
                        barY -= 30;
                    }
                    guestSeb.DrawFrame(g, barX, barY, apdat_.resGame_.img, 0, -1);
                    for (int i = 0; i < qlist1_.Length; i++)
                    {
                        Character guest = apdat_.characters_[qlist1_[i][0]];
                        int awake = 1;
                        // Guest 19 is drawn asleep while ints[136] is 1; a
                        // sleeping guest does not animate and is tinted.
                        if (guest.id_ == 19 && (int)apdat_.save_.ints[136] == 1)
                        {
                            awake = 0;
                        }
                        // Each guest gets an equal slice of the bar's inner span, and is drawn
                        // centred in that slice and standing on the bar's lower edge.
                        int[] area = apdat_.GetEvenlyDivisionArea(barX + padLeft, barX + barW - padRight, 0, i, qlist1_.Length);
                        int gx = area[0] + (area[1] - area[0]) / 2;
                        int gy = barY + barH - 3;
                        int anim = 0;
                        if (awake == 1)
                        {
                            // Awake guests switch between two animation frames every 11 loop
                            // ticks.
                            anim = loopCounter_ / 11 % 2;
                        }
                        if (awake == 0)
                        {
                            // The blend push is paired with the pop below, so the tint applies
                            // only to the sleeping guest's sprite.
                            g.PushBlendMode(2, 100, 100, 100, 255);
                        }
                        apdat_.DrawResident(g, gx, gy, 0, anim, guest);
                        if (awake == 0)
                        {
                            g.PopBlendMode();
                        }
                        // A guest being pressed is drawn a second time with a half-strength white
                        // blend and gets a dotted speech bubble. The value tested here matches the
                        // one its touch area registers below.
                        if (view_.CheckTouch(41, 0x000C0000 | guest.id_))
                        {
                            g.PushRenderMode(1, 128, 128);
                            g.PushBlendMode(1, 255, 255, 255, 255);
                            apdat_.DrawResident(g, gx, gy, 0, anim, guest);
                            g.PopBlendMode();
                            g.SetRenderMode();
                            apdat_.DrawFukidashi(g, gx, gy - 25, main.AppData.FUKIDASHI_DOT3, 0);
                        }
                        else
                        {
                            // When not pressed, the guest shows its own bubble, which bobs 1 px
                            // every 8 ticks. If it has none and is guest 19 asleep, the time left
                            // is shown instead.
                            int fukidashi = RoomObject.GetGuestFukidashi(guest.id_);
                            if (fukidashi != -1)
                            {
                                apdat_.DrawFukidashi(g, gx, gy - 25 - loopCounter_ / 8 % 2, fukidashi, 0);
                            }
                            else if (guest.id_ == 19 && awake == 0)
                            {
                                // The time left is 115200000 ms (32 hours) minus the time since
                                // lngs[27].
                                string restText = main.AppData.GetTimeTextUnit(115200000L - (main.AppData.GetTimeMillis() - (long)apdat_.save_.lngs[27]), false);
                                apdat_.DrawFukidashiWindow(g, gx, gy - 25, 15, true);
                                g.PushFont(8);
                                g.SetColor(Graphics.GetColorOfRGB(208, 214, 192));
                                // The text is drawn twice, first in a light colour 1 px lower,
                                // then in dark, which gives it a shadow.
                                g.DrawString(restText, gx, gy - 25 - 13 + 1, 2);
                                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                                g.DrawString(restText, gx, gy - 25 - 13, 2);
                                g.PopFont();
                            }
                        }
                        // The touch area covers the guest's whole slice over the full bar height,
                        // and its value is 0x000C0000 | guest id.
                        GameView.AddTouch(g, 41, area[0], barY, area[1] - area[0], barH, 0x000C0000 | guest.id_, TouchOption.Create().Keys(0x02000000));
                    }
                    g.PopOrigin();
                }
                g.EndGLRender(false);
            }
            else if (type_ == TYPE_TEAM_MENU)
            {
                // The team, compose, action, system and save menus all draw the same way: the
                // plain menu plus the same touch 6 registration as the main menu.
                DrawMenu(g, 1);
                GameView.AddTouch(6, 22, TouchOption.Create(2));
            }
            else if (type_ == TYPE_COMPOSE_MENU)
            {
                DrawMenu(g, 1);
                GameView.AddTouch(6, 22, TouchOption.Create(2));
            }
            else if (type_ == TYPE_ACTION_MENU)
            {
                DrawMenu(g, 1);
                GameView.AddTouch(6, 22, TouchOption.Create(2));
            }
            else if (type_ == TYPE_SYSTEM_MENU)
            {
                DrawMenu(g, 1);
                GameView.AddTouch(6, 22, TouchOption.Create(2));
            }
            else if (type_ == TYPE_SAVE_MENU)
            {
                DrawMenu(g, 1);
                GameView.AddTouch(6, 22, TouchOption.Create(2));
            }
            else if (type_ == TYPE_TALK)
            {
                DrawTalkWindow(g, null);
                GameView.AddTouch(2);
            }
            else if (type_ == TYPE_EVENT)
            {
                // The event window is drawn only while this form is on top.
                if (!apdat_.IsTopForm(this))
                {
                    return;
                }
                apdat_.DrawWindow(g, 200, 170, 0, MyFormBase.LT("イベント"));
                apdat_.DrawBox(g, 26, 54, 212, 199);

                // en is the event shown on the current page, and it picks the resEvents_ entry for
                // both the background and the sprites.
                int en = eventIds_[page_];

                int ypos = 56;
                int frame = 29;
                int baseypos = ypos + 2;
                int frame2 = frame2_;
                resEvents_[en].seb[0].DrawFrame(g, (int)frame, (int)baseypos, resEvents_[en].img, frame2, -1);
                // frame2_ steps through the background animation and wraps to 0 at the sprite's
                // frame count.
                frame2_ = (frame2_ + 1) % resEvents_[en].seb[0].GetMaxFrame();

                frame_++;
                // The text is revealed 3px of height per frame, up to 49, through the
                // clip rectangle.
                int clippos = frame_ * 3;
                if (clippos >= 49)
                {
                    clippos = 49;
                }
                // The text is laid out for 44 px of height, but the clip first shows only clippos
                // px of it. Example: frame_ 10 shows 30 px, and from frame_ 17 on the cap of 49 is
                // reached.
                g.SetClip(28, ypos + 90, 182, clippos);

                Font.PushLocalizeSetting(false);
                TextLayout.Draw(g, eventTexts_[page_], 28, ypos + 90, 182, 44, Graphics.GetColorOfRGB(37, 35, 54), 4, 34);
                Font.PopLocalizeSetting();
                // The later sprites are clipped to the picture area above the text.
                g.SetClip(30, ypos + 2 + 1, 178, 79);

                int eyeblank = 54;
                if (en == 0 || en == 1)
                {
                    int[] sideY;
                    if (en == 0)
                    {
                        // Each event has its own table of vertical offsets. An entry lasts two
                        // ticks because it is indexed by eventAnim_ / 2, and the last entry is
                        // held once the table runs out.
                        int[] sideY1 = { 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0, 0, 0, 0, 0, 0, 1, 2, 3, 4, 4, 3, 2, 1, 0 };
                        sideY = sideY1;
                    }
                    else
                    {
                        int[] sideY2 = { 0, 0, 1, 1, 2, 2, 3, 4, 4, 5, 5, 6, 6, 7, 7, 6, 5, 4, 3, 2, 1, 1, 1, 2, 3 };
                        sideY = sideY2;
                    }

                    for (int i = 0; i < eventAnim_.Length; i++)
                    {
                        // A negative counter uses the first offset, so a sprite can wait in its
                        // start position before moving.
                        int y2Pos = sideY[0];
                        if (eventAnim_[i] >= 0)
                        {
                            if (sideY.Length > eventAnim_[i] / 2)
                            {
                                y2Pos = sideY[eventAnim_[i] / 2];
                            }
                            else
                            {
                                y2Pos = sideY[sideY.Length - 1];
                            }
                        }
                        // The three sprites are 54 px apart around x 120, at 66, 120 and 174.
                        int xpos2 = 120 - eyeblank + (i * eyeblank);
                        // Without check 4, the middle sprite is skipped and the outer two move 20
                        // px inward, to 86 and 154. The skipped sprite's counter does not advance.
                        if (!apdat_.Check(4L))
                        {
                            if (i == 1)
                            {
                                continue;
                            }
                            if (i == 0)
                            {
                                xpos2 = xpos2 + 20;
                            }
                            if (i == 2)
                            {
                                xpos2 = xpos2 - 20;
                            }
                        }
                        resEvents_[en].seb[1].DrawFrame(g, (int)xpos2, (int)(ypos + 82 + y2Pos), resEvents_[en].img, i, -1);
                        eventAnim_[i]++;
                    }
                }
                g.ClearClip();
                // The prompt marker appears from frame 17 on.
                if (frame_ >= 17)
                {
                    apdat_.resCom_.seb[42].Draw(g, 203, (int)(ypos + 138), apdat_.resCom_.img, -1);
                }
                // In mode 1, if a video-ad form is already present, a line under the window says
                // an ad comes next.
                if (mode_ == 1 && TapjoyForm.AlreadyTapjoyForm(3))
                {
                    g.PushFont(10);
                    int dw = 200;
                    int dh = 211;
                    int dx = view_.GetGameWidth() / 2 - dw / 2;
                    apdat_.DrawRirekiBox(g, dx, dh, dw);
                    g.SetColor(0, 0, 0);
                    g.DrawString(MyFormBase.LT("この後、動画広告が表示されるよ"), dx + dw / 2, dh + 7, 2);
                    g.PopFont();
                }
                GameView.AddTouch(2);
            }
            else if (type_ == TYPE_RANKUP)
            {
                // The rank-up window, drawn like the event window: the old and the new rank, then
                // (mode 1) the stamina the new rank gives. Update takes the key from frame 17.
                if (!apdat_.IsTopForm(this))
                {
                    return;
                }
                apdat_.DrawWindow(g, 200, 170, 0, MyFormBase.LT("階級アップ"));
                apdat_.DrawBox(g, 26, 54, 212, 199);
                int en = eventIds_[page_];
                int ypos = 56;
                // The background animates in the same way as the event window, with frame2_
                // wrapping at the sprite's frame count.
                resEvents_[en].seb[0].DrawFrame(g, 29, ypos + 2, resEvents_[en].img, frame2_, -1);
                frame2_ = (frame2_ + 1) % resEvents_[en].seb[0].GetMaxFrame();
                frame_++;
                g.SetColor(37, 35, 54);
                if (mode_ == 0)
                {
                    g.DrawString(MyFormBase.LT("階級が<0>から<1>に上がった！", value1_ + "\t" + value2_), 120, ypos + 90, 2);
                }
                else
                {
                    g.DrawString(MyFormBase.LT("スタミナ上限が<0>になった！", apdat_.GetStaminaMax(value2_).ToString()), 120, ypos + 90, 2);
                }
                GameView.AddTouch(2);
            }
            else if (type_ == TYPE_CONFIG)
            {
                // The returned rectangle supplies the content origin (indices 9 and 6), the right
                // edge used for rix (index 7) and the footer base (index 8).
                int[] drawRect = DrawWindow(g, 210, 140, MyFormBase.LT("設定"), 4, 4, 39, 4);
                int cx = drawRect[9] + 10;
                int cy = drawRect[6] + 10;
                int dhei = 24;
                int ix = cx + 65;
                int rix = drawRect[7] - 15;
                for (int i = 0; i < CONFIG_NAMES.Length; i++)
                {
                    // In Japanese the highlight behind a label is sized per row. Other languages
                    // use a fixed width of 56.
                    int stringxofs = 36;
                    if (i == 0 || i == 1)
                    {
                        stringxofs = 54;
                    }
                    else if (i == 3)
                    {
                        stringxofs = 48;
                    }
                    if (select_ == i)
                    {
                        g.SetColor(159, 189, 255);
                        if (MyFormBase.Jp())
                        {
                            g.FillRect(cx - 1, cy - 1, stringxofs + 2, 14);
                        }
                        else
                        {
                            g.FillRect(cx - 1, cy - 1, 56, 14);
                        }
                    }
                    MyBilling billing = MyBilling.GetInstance();
                    // On the orientation row (3), while billing item 0 has state 0, the whole
                    // value area becomes one touch 3. The per-option touches for that row are then
                    // skipped by the continue below.
                    bool notPurchased = i == 3 && billing.GetItem(0).GetState() == 0;
                    int vx = cx + 30;
                    // The row touch starts 120 px left of the origin and reaches to vx, so it also
                    // takes presses left of the window.
                    GameView.AddTouch(g, 8, -120, cy - 6, 120 + vx, dhei, (int)0x00020000 | i);
                    if (notPurchased)
                    {
                        GameView.AddTouch(g, 3, vx, cy - 6, rix - vx, dhei, (int)0x00020000 | i, TouchOption.Create().Margin(0, 0, 0, 0));
                    }
                    g.SetColor(30, 30, 30);
                    g.DrawString(CONFIG_NAMES[i], cx, cy);
                    // The value is read back from the touch system. Rows flagged as reversed flip
                    // 0 and 1 so the option index matches the stored value.
                    int value = GetTouchValue(CONFIG_VALUES[i], 0);
                    if (CONFIG_VALUE_REVERSE[i])
                    {
                        value = (value + 1) % 2;
                    }
                    // Rows 0 and 1 are numeric. They show the value and register a decrease touch,
                    // an increase touch and a horizontal drag slider between them.
                    if (i == 0 || i == 1)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString((long)value, ix - 12, cy, 4);
                        GameView.AddTouch(g, 24, vx, cy - 6, ix + 20 - vx, dhei, (int)0x00020000 | i, TouchOption.Create().ExtendValues(0x00010010));
                        GameView.AddTouch(g, 23, rix - 20, cy - 6, 240, dhei, (int)0x00020000 | i, TouchOption.Create().ExtendValues(0x00010012));
                        GameView.AddTouch(g, 22, ix + 25, cy - 6, (rix - ix - 50), dhei, CONFIG_VALUES[i], TouchOption.Drag(g.GetOriginX() + ix + 25, g.GetOriginY(), rix - ix - 50, 0, 6, 0).Flag(4).ExtendValues((int)0x00020000 | i));
                    }
                    else
                    {
                        for (int j = 0; j < CONFIG_VALUE_NAMES[i].Length; j++)
                        {
                            // The options are spread evenly between ix and rix, over at least 2
                            // slices, so a lone option still takes only half the span.
                            int[] dspMinMax = apdat_.GetEvenlyDivisionArea(ix, rix, 2, j, main.AppData.ClampMin(CONFIG_VALUE_NAMES[i].Length, 2));
                            bool sel = false;
                            // The orientation row marks option 0 when the value is -1 and option 1
                            // for any other value.
                            if (i == 3)
                            {
                                if (j == 0 && value == -1)
                                {
                                    sel = true;
                                }
                                if (j == 1 && value != -1)
                                {
                                    sel = true;
                                }
                            }
                            else if (value == j)
                            {
                                sel = true;
                            }
                            if (sel)
                            {
                                // The selection highlight is 48 px wide, or 24 px on rows with
                                // three options.
                                int sw = 48;
                                if (CONFIG_VALUE_NAMES[i].Length == 3)
                                {
                                    sw = 24;
                                }
                                g.SetColor(159, 189, 255);
                                g.FillRect(dspMinMax[0] + (dspMinMax[1] - dspMinMax[0]) / 2 - (sw + 4) / 2 - 1, cy - 1, sw + 4 + 2, 14);
                            }
                            g.SetColor(30, 30, 30);
                            if (i == 3 && j == 0)
                            {
                                if (Config.ADMOB_ENABLE)
                                {
                                    g.SetColor(128, 128, 128);
                                }
                            }
                            g.DrawString(CONFIG_VALUE_NAMES[i][j], dspMinMax[0] + (dspMinMax[1] - dspMinMax[0]) / 2, cy, 2);
                            int sv;
                            // sv is the value a touch stores. On the orientation row option 0
                            // stores -1 and option 1 stores the app's current orientation. On
                            // other rows it stores the option index, flipped on reversed rows.
                            if (i == 3)
                            {
                                if (j == 0)
                                {
                                    sv = -1;
                                }
                                else
                                {
                                    sv = app_.GetOrientation();
                                }
                            }
                            else
                            {
                                sv = j;
                                if (CONFIG_VALUE_REVERSE[i])
                                {
                                    sv = (sv + 1) % 2;
                                }
                            }
                            if (notPurchased)
                            {
                                continue;
                            }
                            // The first option's touch reaches left to vx and the last one reaches
                            // 240 px to the right, so presses near the edges still hit an option.
                            // Middle options cover their own slice plus 2 px on each side.
                            if (j == 0)
                            {
                                GameView.AddTouch(g, 8, vx, cy - 6, dspMinMax[1] + 2 - vx, dhei, Tv(CONFIG_VALUES[i], sv), TouchOption.Create().ExtendValues(0x00020000 | i));
                            }
                            else if (j == CONFIG_VALUE_NAMES[i].Length - 1)
                            {
                                GameView.AddTouch(g, 8, dspMinMax[0] - 2, cy - 6, 240, dhei, Tv(CONFIG_VALUES[i], sv), TouchOption.Create().ExtendValues(0x00020000 | i));
                            }
                            else
                            {
                                GameView.AddTouch(g, 8, dspMinMax[0] - 2, cy - 6, dspMinMax[1] - dspMinMax[0] + 4, dhei, Tv(CONFIG_VALUES[i], sv), TouchOption.Create().ExtendValues(0x00020000 | i));
                            }
                        }
                        // The left and right arrows bob outward by 0 to 3 px as loopCounter_ % 20
                        // / 5 cycles.
                        apdat_.resCom_.DrawSeb(g, ix - 7 - loopCounter_ % 20 / 5, cy + 4, 0, 3);
                        apdat_.resCom_.DrawSeb(g, rix + loopCounter_ % 20 / 5, cy + 4, 0, 1);
                    }
                    cy += dhei;
                }
                // The footer holds help text for whichever row is selected.
                cy = MyFormBase.GetBoxFooterY(drawRect[8]);
                if (select_ == 0 || select_ == 1)
                {
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(MyFormBase.LT("ゲーム中のボリュームを"), drawRect[9] + 15, cy, 17);
                    g.DrawString(MyFormBase.LT("設定します"), drawRect[9] + 15, cy + 18, 17);
                }
                else if (select_ == 3)
                {
                    if (Config.ADMOB_ENABLE && Config.TRIAL_VERSION)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        g.DrawString(MyFormBase.LT("横画面モードは"), drawRect[9] + 15, cy, 17);
                        g.DrawString(MyFormBase.LT("正式版でご利用頂けます!!"), drawRect[9] + 15, cy + 18, 17);
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(MyFormBase.LT("本体の向きに合わせて"), drawRect[9] + 15, cy, 17);
                        g.DrawString(MyFormBase.LT("画面を回転するか設定します"), drawRect[9] + 15, cy + 18, 17);
                    }
                }
                else if (select_ == 2)
                {
                    g.DrawString(MyFormBase.LT("端末の振動機能を"), drawRect[9] + 5, cy);
                    g.DrawString(MyFormBase.LT("使用するか設定します"), drawRect[9] + 5, cy + 18);
                }
            }
            else if (type_ == TYPE_MANUAL)
            {
                // Outside Japanese the manual window is 40 px wider and 20 px taller, and the
                // boxes and arrows are shifted by half of those amounts.
                int dypos = 0;
                if (!MyFormBase.Jp())
                {
                    dypos = 20;
                }
                int dwid = 0;
                if (!MyFormBase.Jp())
                {
                    dwid = 40;
                }
                apdat_.DrawWindow(g, 180 + dwid, 180 + dypos, 0, MyFormBase.LT("遊び方 <0>/<1>", page_ + 1 + "\t" + apdat_.manualTexts_.Length));
                // The page arrows bob with frame_ and register touch 1 with values 16 and 18.
                GameView.AddTouch(g, 1, 44 - frame_ % 20 / 5 - dwid / 2, 7 + (240 - (180 + dypos)) / 2, apdat_.resCom_.seb[0], 3, 16);
                GameView.AddTouch(g, 1, 193 + frame_ % 20 / 5 + dwid / 2, 7 + (240 - (180 + dypos)) / 2, apdat_.resCom_.seb[0], 1, 18);
                if (page_ == 0)
                {
                    // On page 0 the box starts 100 px lower, which leaves room for the picture
                    // drawn above it.
                    apdat_.DrawBox(g, 37 - dwid / 2, 55 + dypos / 2 + 100, 203 + dwid / 2, 202 + dypos / 2);
                }
                else
                {
                    apdat_.DrawBox(g, 37 - dwid / 2, 55 - dypos / 2, 203 + dwid / 2, 202 + dypos / 2);
                }
                if (page_ == 0)
                {
                    apdat_.resCom_.DrawSebAnchor(g, 120, 55, 92, 0, 2);
                    int y = 164 + dypos / 2;
                    // Page 0 lists two commands 18 px apart, centred on x 120. The one at select_
                    // is highlighted, and each registers touch 3 with value 0x00020000 | index.
                    for (int i = 0; i < 2; i++)
                    {
                        string str = string.Empty;
                        if (i == 0)
                        {
                            str = MyFormBase.LT("読み進める");
                        }
                        else if (i == 1)
                        {
                            str = MyFormBase.LT("属性の相性表");
                        }
                        int strwidth = 82;
                        g.SetColor(30, 30, 30);
                        int[] comQQrect = DrawCommand(g, str, 120 - (strwidth / 2), y, strwidth, 2, i == select_, i == select_);
                        GameView.AddTouch(g, 3, comQQrect[0], comQQrect[1], comQQrect[2], comQQrect[3], (int)0x00020000 | i);
                        y += 18;
                    }
                }
                else if (page_ == apdat_.manualTexts_.Length - 1)
                {
                    g.SetColor(30, 30, 30);
                    g.DrawString(MyFormBase.LT("このゲームについて"), 120, 70, 2);
                    int ix = 47;
                    int iy = 103;
                    int iw = 146;
                    int ih = 42;
                    g.SetColor(68, 19, 21);
                    g.DrawRect2(ix - 1, iy - 1, iw + 2, ih + 2);
                    g.SetClip(ix, iy, iw, ih);
                    DrawHanger(g, ix, iy, iw, ih, iy + (ih - 5), 1, false);
                    g.ClearClip();
                    // The trial suffix is added only in trial builds. Otherwise a single space
                    // fills <0>.
                    g.DrawString(MyFormBase.LT("あおぞら飛行隊<0>", Config.TRIAL_VERSION ? MyFormBase.LT(" 体験版") : " "), 120, 162, 2);
                    g.DrawString(MyFormBase.LT("(C)カイロソフト"), 120, 178, 2);
                    GameView.AddTouch(2, TouchOption.Create(2));
                }
                else if (apdat_.manualTexts_[page_].Equals("(attr)"))
                {
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(MyFormBase.LT("属性相性"), 120, 70, 2);
                    int cy = 16;
                    int cx = 16;
                    int baseypos = 88;
                    int attrcnt = 0;
                    for (int appeartypes = 0; (appeartypes < apdat_.attributeData_.Length); appeartypes++)
                    {
                        AttributeData attrD = apdat_.attributeData_[appeartypes];
                        if (attrD == null || !attrD.Check(1))
                        {
                            continue;
                        }
                        // Only the first four attributes that pass Check(1) get a name row, 16 px
                        // apart starting at y 88. Drawing a name row also resets that attribute's
                        // icon_ to 0.
                        if (attrcnt < 4)
                        {
                            int subx = 40;
                            g.DrawString(attrD.name_, subx, baseypos);
                            attrD.icon_ = 0;
                            subx += cx;
                            for (int subAppea = 0; subAppea < apdat_.attributeData_.Length; subAppea++)
                            {
                                AttributeData subD = apdat_.attributeData_[subAppea];
                                if (subD == null || !subD.Check(2))
                                {
                                    continue;
                                }
                                subx += cx;
                            }
                            baseypos += cy;
                        }
                        attrcnt++;
                    }
                    GameView.AddTouch(2, TouchOption.Create(2));
                }
                else
                {
                    // Any other page draws the prepared text layout, shifted for the wider window.
                    textLay_.Draw(g, 48 - dwid / 2, 70 - dypos / 2);
                    GameView.AddTouch(2, TouchOption.Create(2));
                }
            }
            else if (type_ == TYPE_NEWS)
            {
                string str_title = string.Empty;
                int y = 33;
                int hei = 176;
                // Type 0 news uses a fixed title. Other news uses a translated title, and its
                // window starts 7 px higher and is 11 px taller in total (−7 + 18).
                if (value1_ == 0)
                {
                    str_title = "ｽｶｲｼﾞｬｰﾅﾙ";
                }
                else
                {
                    str_title = MyFormBase.LT("ｲﾝﾌｫﾒｰｼｮﾝ");
                    y = y - 7;
                    hei = hei - 7;
                    hei = hei + 18;
                }
                int[] draw_area = DrawWindow(g, 180, hei, str_title, 8, y, 8, 4, page_, pagesNum_);
                int yhei = MyFormBase.GetBoxHeaderY(draw_area[6]);
                if (value1_ == 0)
                {
                    apdat_.resGame_.DrawSeb(g, 29, yhei + 16, 74);
                    string numtext = string.Empty;
                    if (MyFormBase.Jp())
                    {
                        // In Japanese, issue count 0 gets the first-issue label and other counts
                        // show the count itself. Other languages always show the count plus 1.
                        if ((int)apdat_.save_.ints[108] == 0)
                        {
                            numtext = MyFormBase.LT("創刊号");
                        }
                        else
                        {
                            numtext = MyFormBase.LT("第 <0>号", (long)(int)apdat_.save_.ints[108]);
                        }
                    }
                    else
                    {
                        numtext = MyFormBase.LT("第 <0>号", (long)(int)apdat_.save_.ints[108] + 1);
                    }
                    g.SetColor(60, 100, 200);
                    g.DrawString(numtext, 170, yhei + 2, 4);
                }
                else if (value1_ == 1)
                {
                    // Type 1 news draws character 33 beside the header and uses object_, cast to
                    // string, as the headline.
                    apdat_.DrawResident(g, draw_area[9] + 8, yhei + 14, 1, 0, apdat_.characters_[33]);
                    string title = (string)object_;
                    g.SetColor(60, 100, 200);
                    g.DrawString(title, 125, yhei, 2);
                }
                textLay_.Draw(g, 47, draw_area[6] + 9, page_ * 18 * NEWS_LINES);
                GameView.AddTouch(2, TouchOption.Create(2));
            }
            else
            {
                // Every type not handled above is drawn by _draw2, apart from TYPE_WAIT, which
                // draws nothing.
                if (type_ != TYPE_WAIT)
                {
                    _draw2(g);
                }
            }
            // The fighter cache is updated on every path that gets this far. The early returns
            // above skip it.
            apdat_.UpdateFighterCache();
        }
    }
}
