/*
 * Keeps and draws one fixed-size panel showing a battle unit's portrait, name, HP, FP, stealth or
 * durability, enchant icons and timed effect overlays. SetUnit and Skip snap the cached status_
 * values to the fighter's real numbers. Draw is called once per layer: 0 for the background, tint
 * and dimming, 1 for the portrait, gauges and enchants, and 2 for speech bubbles, effect sprites
 * and the recovery button. While drawing, it moves the cached values toward the real ones and
 * advances the shake and overlay timers. Effect and Shock start those timers, and the static
 * apdat_ is shared by every box.
 */
using System;
using java.lang;
using java.util;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using main;
using form;
using surface;
using game.field;

namespace game
{
    public class StatusBox
    {
        /// <summary>
        /// Set by the first constructor call and shared by all boxes. The static DrawStatusBar uses
        /// it, so at least one StatusBox must exist before that method is called.
        /// </summary>
        private static AppData apdat_;

        public const int HEIGHT = 54;
        /// <summary>
        /// Slot index. It fixes the default horizontal offset x_ = no_ * 60 (slot 2 gives 120) and
        /// is passed as the touch id of the recovery button.
        /// </summary>
        public int no_;
        public FieldUnit unit_;

        /// <summary>
        /// Counts layer-0 draws; the aura icon alternates frames on it.
        /// </summary>
        private int draw_;

        /// <summary>
        /// Horizontal offset added to the x passed to Draw; ResetPosition restores it from no_.
        /// </summary>
        public int x_;
        public bool front_;

        /// <summary>
        /// Displayed values indexed by the STATUS_* constants. They lag behind the fighter's real
        /// values and step toward them during layer-1 draws, which produces the counting animation.
        /// </summary>
        public int[] status_ = new int[4];

        public const int STATUS_HP = 0;
        public const int STATUS_FP = 1;
        public const int STATUS_STEALTH = 2;
        public const int STATUS_DURABILITY = 3;
        /// <summary>
        /// Maps a slot to the id passed to fighter.GetStatus. The durability slot holds -1 because
        /// its value is read from the airplane instead.
        /// </summary>
        public static readonly int[] STATUSTABLE = new int[]{ STATUS_HP, STATUS_FP, STATUS_STEALTH, -1 };
        /// <summary>
        /// Per status: the label sprite (-1 means no label), then the number-image style for
        /// positive values and the style for zero or negative values.
        /// </summary>
        public static readonly int[][] STATUSSEB = new int[][]{
			new int[]{ 53, 128, 129 }, // HP
			new int[]{ 50, 128, 129 }, // FP
			new int[]{ 56, 130, 131 }, // Stealth
			new int[]{ -1, 128, 129 }, // Durability
		};
        public const int STATUS_END = 4;

        public const int EFFTYPE_NONE = -1;
		public const int EFFTYPE_DAMAGE = 0;
		public const int EFFTYPE_HEAL = 1;
		public const int EFFTYPE_GOOD = 2;
		public const int EFFTYPE_BAD = 3;
		public const int EFFTYPE_CURE = 4;
		public const int EFFTYPE_AURA = 5;
		public const int EFFTYPE_LUNCH = 6;
		public const int EFFTYPE_SKILL = 7;
		/// <summary>
		/// Overlay RGB indexed by effType_, so the row order must match EFFTYPE_DAMAGE through
		/// EFFTYPE_SKILL (0 to 7).
		/// </summary>
		private static readonly int[][] EFFTYPECOLOR = new int[][]{
			new int[]{ 255, 0, 0 },
			new int[]{ 0, 255, 255 },
			new int[]{ 255, 255, 0 },
			new int[]{ 255, 0, 0 },
			new int[]{ 0, 255, 0 },
			new int[]{ 255, 255, 255 },
			new int[]{ 255, 164, 0 },
			new int[]{ 255, 255, 0 },
        };
        /// <summary>
        /// EFFTYPE_NONE when idle. Otherwise effFrame_ counts layer-2 draws since Effect, until
        /// GetEffectLength ends it.
        /// </summary>
        public int effType_;
        public int effFrame_;
        /// <summary>
        /// Holds an ItemData for the lunch overlay and a SkillData for the skill overlay; Draw
        /// casts it by type.
        /// </summary>
        public object effArg_;
        /// <summary>
        /// Effect object from AddEffectObject; dropped in Draw once it is no longer alive.
        /// </summary>
        public Effect effect_;

        /// <summary>
        /// -1 means no shake. Otherwise it counts frames of the vertical shake, and shockScale_ 0
        /// halves both the amplitude and the duration.
        /// </summary>
        public int shockFrame_;
        public int shockScale_;

        public StatusBox(int no)
        {
            if (apdat_ == null) apdat_ = AppData.GetInstance();
            no_ = no;
            unit_ = null;
            effType_ = EFFTYPE_NONE;
            shockFrame_ = -1;
            x_ = no * GetWidth();
        }

        /// <summary>
        /// Binds a unit and clears any running overlay and shake. The cached values are copied
        /// straight from the fighter, so no counting animation plays; a null unit leaves them all
        /// at 0.
        /// </summary>
        public void SetUnit(FieldUnit unit)
        {
            unit_ = unit;
            effType_ = EFFTYPE_NONE;
            shockFrame_ = -1;
            Util.ArrayInit(status_, 0);
            if (unit == null)
                return;
            Fighter fighter = unit.fighter_;
            for (int n = 0; n < STATUSTABLE.Length; n++)
            {
                // Slot 3 reads the airplane's durability, because STATUSTABLE holds -1 there.
                status_[n] = (n != STATUS_DURABILITY) ? fighter.GetStatus(STATUSTABLE[n]) : fighter.airplane_.durability_;
            }
        }

        /// <summary>
        /// Returns at once when CheckAlreadyEvent reports either event 469 or 470. Otherwise it
        /// takes the first enchant of the first non-empty enchant list and fires one event with the
        /// text "unit name, tab, enchant name". It picks 470 when the enchant's skill fails
        /// Check(2048), and 469 otherwise or when there is no skill. The break limits this to one
        /// list, and exceptions from ExecEvent are swallowed.
        /// </summary>
        public void Update()
        {
            if (apdat_.CheckAlreadyEvent(469) || apdat_.CheckAlreadyEvent(470))
                return;
            if (unit_ != null && unit_.fighter_ != null)
            {
                Fighter ftr = unit_.fighter_;
                for (int n = 0; n < ftr.enchantTable_.Length; n++)
                {
                    if (ftr.enchantTable_[n] != null && ftr.enchantTable_[n].Size() > 0)
                    {
                        Fighter.Enchant ench = (Fighter.Enchant)(ftr.enchantTable_[n].FirstElement());
                        bool ng = false;
                        if (ench.skillId_ != -1)
                        {
                            SkillData sdt = apdat_.skillData_[ench.skillId_];
                            if (!sdt.Check(2048))
                            {
                                ng = true;
                            }
                        }
                        try
                        {
                            if (ng)
                            {
                                apdat_.ExecEvent(470, unit_.GetNameP() + "\t" + ench.GetName());
                            }
                            else
                            {
                                apdat_.ExecEvent(469, unit_.GetNameP() + "\t" + ench.GetName());
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Called once per layer; each layer does different work, as the overview describes. When
        /// touchEffect is true, the shake and all visuals are skipped, but layer 2 still advances
        /// the overlay timer and releases finished effects.
        /// </summary>
        public void Draw(Graphics g, int x, int y, int layer, bool focus = false, int targetFrame = -1, bool touchEffect = false)
        {
            int width = GetWidth();
            int height = GetHeight();
            x += x_;

            Fighter fighter = null;
            Airplane airplane = null;
            Character chr = null;
            if (unit_ != null)
            {
                fighter = unit_.fighter_;
                airplane = fighter.airplane_;
                chr = fighter.pilot_;
            }

            if (!touchEffect)
            {
                if (layer == 0)
                {
                    // Counters advance only on layer 0, so one frame that draws all three layers
                    // counts once.
                    draw_++;
                    if (shockFrame_ != -1)
                    {
                        float sscale = shockScale_ == 0 ? 0.5f : 1;
                        shockFrame_++;
                        // With scale 0 the limit is 10 * 0.5 = 5, so the shake stops when the
                        // frame reaches 6; with scale 1 it stops after frame 10.
                        if (shockFrame_ > 10 * sscale)
                        {
                            shockFrame_ = -1;
                        }
                    }
                }

                if (shockFrame_ != -1)
                {
                    float sscale = shockScale_ == 0 ? 0.5f : 1;
                    // The offset is a sine term times an amplitude eased from 5 to 0 over 10
                    // frames, times the scale. It applies on every layer, so all parts of the box
                    // move together.
                    y -= (int)(FastMath.Sin(shockFrame_ * 90) * Graph.Easing(5f, 0f, 10f, (float)shockFrame_, 0f) * sscale);
                }
            }


            if (layer == 0)
            {
                apdat_.resField_.DrawSeb(g, x, y, 7, focus ? 1 : 0);
                if (effType_ != EFFTYPE_NONE && !touchEffect)
                {
                    int[] color = EFFTYPECOLOR[effType_];
                    int l = effFrame_;
                    // The lunch tint is delayed by 31 frames; while l is negative nothing draws.
                    // That leaves 19 of the lunch effect's 50 frames.
                    if (effType_ == EFFTYPE_LUNCH) l -= 31;
                    if (l >= 0 && color != null)
                    {
                        int alpha = 255;
                        // Full strength for the first 10 frames, then eased to 0 over 3 frames.
                        if (l >= 10)
                        {
                            alpha = Graph.Easing(255, 0, 3, l - 10);
                        }
                        g.SetColor(color[0], color[1], color[2]);
                        if (effType_ == EFFTYPE_DAMAGE)
                        {
                            // A flat translucent fill: am is half of alpha, so alpha 255 gives a
                            // blend of 128/127.
                            int am = 128 * alpha / 255;
                            g.SetRenderMode(1, am, 255 - am);
                            g.FillRect(x, y, width, height);
                            g.SetRenderMode();
                        }
                        else if (effType_ == EFFTYPE_SKILL)
                        {
                            // The skill tint ignores the alpha above; it holds until frame 27,
                            // then fades over 3 frames, ending at the skill length of 30.
                            alpha = 255;
                            if (l >= 27)
                            {
                                alpha = Graph.Easing(255, 0, 3, l - 27);
                            }
                            int am = 128 * alpha / 255;
                            g.SetRenderMode(1, am, 255 - am);
                            g.FillRect(x, y, width, height);
                            g.SetRenderMode();
                        }
                        else
                        {
                            // Other types draw one row at a time, with brightness set by a 30-row
                            // band that moves 6 rows per frame. For example, l = 1 and row n = 0
                            // give d = (0 + 6) % 30 = 6.
                            for (int n = 0; n < height; n++)
                            {
                                int d = (n + l * 6) % 30;
                                int am = Util.Easing2(96, 255, 30, d, -80);
                                am = am * alpha / 255;
                                g.SetRenderMode(1, am, 255 - am);
                                g.FillRect(x, y + n, width, 1);
                                g.SetRenderMode();
                            }
                        }
                    }
                }
                if (!touchEffect)
                {
                    // Half-black dimming when there is no fighter or its state is 2, 3, 4 or 5.
                    if (fighter == null || fighter.state_ == 3 || fighter.state_ == 2 ||
                        fighter.state_ == 4 || fighter.state_ == 5)
                    {
                        g.SetRenderMode(1, 128, 128);
                        g.SetColor(0, 0, 0);
                        g.FillRect(x, y, width, height);
                        g.SetRenderMode();
                    }
                }
            }
            else if (layer == 1)
            {
                if (chr != null && !touchEffect)
                {
                    if (fighter != null)
                    {
                        // Each pass moves a cached value by a step of diff / div toward the real
                        // value. For example, a cached HP of 100 and a real HP of 80 give diff -20
                        // and a step of -20 / 5 = -4. The clamps keep small gaps moving by at
                        // least one unit without passing the target.
                        for (int i = 0; i < 3; i++)
                        {
                            int s = i;
                            int diff = fighter.GetStatus(STATUSTABLE[s]) - status_[s];
                            // Once the displayed HP is 0 or less and the real HP has not changed,
                            // the HP slot animates durability (slot 3) instead.
                            if (s == 0 && diff == 0 && status_[s] <= 0)
                            {
                                s = 3;
                                diff = fighter.airplane_.durability_ - status_[s];
                            }
                            if (diff != 0)
                            {
                                int div = 5;
                                // Durability catches up faster (a fifth becomes a half) once the
                                // airplane's durability is 0 or less.
                                if (s == 3 && fighter.airplane_.durability_ <= 0)
                                    div = 2;
                                if (diff > 0)
                                {
                                    status_[s] += AppData.ClampMin(diff / div, AppData.ClampMax(1, diff));
                                }
                                else
                                {
                                    status_[s] += AppData.ClampMax(diff / div, AppData.ClampMin(-1, diff));
                                }
                                // Each HP step that leaves the displayed HP at 0 or less restarts
                                // the shake.
                                if (s == 0 && status_[s] <= 0)
                                {
                                    Shock();
                                }
                            }
                        }
                    }
                    // A bad-enchant icon replaces the portrait, except for fighters in state 2, 3,
                    // 4 or 5.
                    int ench = fighter.GetBadEnchant();
                    if (fighter.state_ == 3 || fighter.state_ == 2
                        || fighter.state_ == 5 || fighter.state_ == 4)
                    {
                        ench = -1;
                    }
                    // Local x_ and y_ hide the field here. The portrait is inset 3 pixels and
                    // clipped to the bounds of frame sprite 11.
                    int x_ = x + 3;
                    int y_ = y + 3;
                    int icW = apdat_.resField_.seb[11].GetBoundingRect()[2], icH = apdat_.resField_.seb[11].GetBoundingRect()[3];
                    apdat_.resField_.DrawSeb(g, x_, y_, 11);
                    g.ClipRect(x_, y_, icW, icH, true);
                    // Portrait order: bad-enchant icon, then the escort resident, then the state 2
                    // or 3 pose, then the standard pose.
                    if (ench != -1)
                    {
                        apdat_.resCom_.DrawSeb(g, x_ + 1, y_ + 1, 70, apdat_.skillData_[ench].icon_);
                    }
                    else if (fighter.escort_)
                    {
                        apdat_.DrawResident(g, x_ + icW / 2, y_ + icH, 1, 3, chr);
                    }
                    else if (fighter.state_ == 3 || fighter.state_ == 2)
                    {
                        apdat_.DrawHuman(g, x_ + icW / 2, y_ + icH + 4, 4, 1, chr);
                    }
                    else
                    {
                        apdat_.DrawHuman(g, x_ + icW / 2, y_ + icH, 1, 2, chr.id_);
                    }
                    g.PopClip();

                    // Centres the name in the space right of the portrait; the text gets a
                    // 32-pixel box starting 16 pixels left of that centre.
                    int nameX = (x_ + icW) + (x + width - (x_ + icW)) / 2;
                    int nameY = y + 5;
                    if (focus)
                    {
                        g.SetColor(64, 100, 128);
                        g.DrawText(chr.omit_, nameX - 16, nameY, 32);
                    }
                    else
                    {
                        g.SetColor(255, 255, 255);
                        g.DrawText(chr.omit_, nameX - 16, nameY, 32);
                    }

                    // State 4 shows nothing here, state 5 shows a fixed label, and every other
                    // state shows the gauges and the enchant column.
                    if (fighter.state_ == 4)
                    {
                    }
                    else if (fighter.state_ == 5)
                    {
                        g.SetColor(100, 200, 255);
                        g.DrawString(Language.LT("退却"), x + width / 2, nameY + 27, 2);
                    }
                    else
                    {
                        int statusY = y + 22;
                        int statusUnitY = 10;
                        // Three rows: HP, FP and stealth. The HP row becomes a durability gauge
                        // once the displayed HP is 0 or less; that gauge takes 6 extra pixels and
                        // shrinks the next row step to 8.
                        for (int n = 0; n < 3; n++)
                        {

                            int s = n;
                            int max = 100, limit = max, value = 0;
                            if (fighter != null)
                            {
                                // The status limit's second entry serves as both the bar's maximum
                                // and its scale.
                                max = fighter.GetStatusLimit(s)[1];
                                limit = max;
                                value = status_[n];
                                if (s == 0 && value <= 0)
                                {
                                    // For durability, max uses GetDurabilityMax(true) and limit
                                    // uses GetDurabilityMax(false), so the two bars can differ.
                                    max = fighter.airplane_.GetDurabilityMax(true);
                                    limit = fighter.airplane_.GetDurabilityMax(false);
                                    value = fighter.airplane_.durability_;
                                    s = 3;
                                }
                            }
                            int[] seb = STATUSSEB[s];
                            // In zh-CN the label sprite is replaced by text from tt. The seb[0]
                            // check skips slot 3, so tt is only indexed with 0 to 2.
                            if (Language.GetLanguageCode() == "zh-CN")
                            {
                                if (seb[0] != -1)
                                {
                                    string[] tt = new string[]{ "体力", "燃料", "隠形" };
                                    g.PushFont(8);
                                    g.SetColor(82, 221, 224);
                                    Graphics.SetOutlineWidth(0.5f);
                                    g.DrawStringBold(tt[s], x + 3, statusY - 1, -16776961);
                                    Graphics.SetOutlineWidth(1.0f);
                                    g.PopFont();
                                }
                            }
                            else if (seb[0] != -1)
                            {
                                apdat_.resField_.DrawSeb(g, x + 3, statusY, seb[0]);
                            }

                            string prefix = string.Empty;
                            int num = seb[1];
                            // HP and FP get a bar and a number. The number switches to the second
                            // style at 0 or less and always shows the absolute value.
                            if (s == STATUS_HP || s == STATUS_FP)
                            {
                                DrawStatusBar(g, x + 16, statusY + 1, value, max, limit, STATUSTABLE[s]);
                                if (status_[s] <= 0)
                                {
                                    num = seb[2];
                                }
                                apdat_.DrawNumImage(g, num, prefix, (long)JMath.Abs(status_[s]), string.Empty, x + width - 11, statusY, 0, 4);
                            }
                            else if (s == STATUS_DURABILITY)
                            {
                                apdat_.DrawDurabilityGauge(g, x + width - 11, statusY, (x + width - 11) - (x + 3), JMath.Abs(status_[s]), fighter.airplane_, true, 4);
                                statusY += 6;
                                statusUnitY = 8;
                            }
                            else if (status_[s] != 0)
                            {
                                if (status_[s] < 0)
                                {
                                    prefix = "<";
                                    num = seb[2];
                                }
                                apdat_.DrawNumImage(g, num, prefix, (long)JMath.Abs(status_[s]), string.Empty, x + width - 11, statusY, 0, 4);
                            }
                            statusY += statusUnitY;
                        }

                        // Enchant column at the right edge: one 8-pixel row per enchant list, over
                        // a translucent backing 7 pixels per row.
                        statusY = y + 18;
                        int x1 = x + width - 14;
                        g.PushRenderMode(1, 16, 239);
                        g.SetColor(0, 0, 0);
                        g.FillRect(x1, statusY, 14, 7 * fighter.enchantTable_.Length);
                        g.PopRenderMode();
                        g.ClipRect(x1, statusY, 7, 240, true);
                        for (int n = 0; n < fighter.enchantTable_.Length; n++)
                        {
                            Vector v = fighter.enchantTable_[n];
                            if (v.Size() > 0)
                            {
                                int s = 7;
                                int max = 1, base_ = 0;
                                // A list with two or more entries scrolls. It draws Size + 1 icons
                                // 12 pixels apart, shifted by base_. For example, Size 2 at frame
                                // 30 gives base_ = -(15 % 14) = -1.
                                if (v.Size() >= 2)
                                {
                                    max = v.Size() + 1;
                                    base_ = -(fighter.enchantTableFrame_ / 2 % (s * v.Size()));
                                }
                                for (int m = 0; m < max; m++)
                                {
                                    Fighter.Enchant enchant = (Fighter.Enchant)v.ElementAt(m % v.Size());
                                    apdat_.DrawEnchantMiniIcon(g, x1 + base_ + m * (s + 5), statusY, enchant);
                                }
                            }
                            statusY += 8;
                        }
                        g.PopClip();
                        // Kept on the fighter, so the scroll advances once per layer-1 draw.
                        fighter.enchantTableFrame_++;
                    }

                    // The aura icon uses useAuraLevel_ whenever a use type is set. Its frame is
                    // aura * 2 plus a bit that flips every two layer-0 draws; aura 1 with draw_ 6
                    // gives frame 3.
                    if (fighter.state_ != 5 && fighter.state_ != 4 && !fighter.IsShootDown())
                    {
                        int aura = chr.auraLevel_;
                        if (chr.useAuraType_ != -1)
                        {
                            aura = chr.useAuraLevel_;
                        }
                        if (aura != -1)
                        {
                            int aura_no = aura * 2 + (draw_ / 2 % 2);
                            apdat_.resField_.DrawSeb(g, x + 19, y + 22, 55, aura_no);
                        }
                    }

                }
                // Draws the target frame over the whole box whenever targetFrame is non-negative.
                if (targetFrame >= 0)
                {
                    int target_no = targetFrame / 10 % 2;
                    target_no = 0;
                    apdat_.DrawTargetFrame(g, x, 0, GetWidth(), GetHeight(), false, target_no);
                }
            }
            else if (layer == 2)
            {
                if (chr != null && !touchEffect)
                {
                    // A recovery button for fighters in state 2 or 3, shown outside the battle
                    // arena only when the top form (id 3 or id 4) enables its special button. The
                    // cost uses number style 38 when the medals cover it and 41 otherwise.
                    if (fighter.state_ == 3 || fighter.state_ == 2)
                    {
                        if (apdat_.battleArenaTeam_ == null)
                        {
                            FormManager frmmgr = FormManager.GetInstance();
                            FormBase frm = frmmgr.GetForm(0);
                            bool se = false;
                            if (frm.GetId() == 3)
                            {
                                se = ((FieldForm)frm).SpecialButtonEnable;
                            }
                            if (frm.GetId() == 4)
                            {
                                se = ((BattleForm)frm).SpecialButtonEnable;
                            }

                            if (se)
                            {
                                int cost = apdat_.GetRecoveryCost();
                                int x_ = x + width / 2;
                                int y_ = y + height / 2 - 3;
                                // The sprite is drawn at half scale, so the touch area below uses
                                // halved bounds, plus a 5-pixel margin and the slot id.
                                g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
                                apdat_.resField_.DrawSeb(g, x_, y_, 60, 0);
                                g.PopMatrix();
                                apdat_.DrawNumImage(g, cost <= apdat_.GetMedal() ? 38 : 41, cost, x_ - 11, y_ + 5, anchor: 4);
                                int[] bb = apdat_.resField_.seb[60].GetBoundingRect();
                                GameView.AddTouch(g, 38, x_ + bb[0] / 2, y_ + bb[1] / 2, bb[2] / 2, bb[3] / 2, no_, TouchOption.Create(2048).Margin(5, 5, 5, 5));
                            }
                        }
                    }
                }
                if (chr != null)
                {
                    // A bubble set on the unit takes priority over the aura bubble.
                    if (unit_.fukidashiNo_ != -1 && unit_.fukidashiPosition_ == 1)
                    {
                        int chrX = x + 20;
                        int chrY = y + HEIGHT - 2;
                        if (chr.talk_ != -1)
                        {
                            apdat_.DrawResident(g, chrX, chrY, 1, 3, chr);
                        }
                        else
                        {
                            apdat_.DrawHuman(g, chrX, chrY, 1, 2, chr);
                        }
                        apdat_.DrawFukidashi(g, chrX, chrY - 30, unit_.fukidashiNo_, unit_.fukidashiTime_);
                    }
                    else if (effType_ == EFFTYPE_AURA)
                    {
                        int chrX = x + 20;
                        int chrY = y + HEIGHT - 2;
                        if (chr.talk_ != -1)
                        {
                            apdat_.DrawResident(g, chrX, chrY, 1, 2, chr);
                        }
                        else
                        {
                            apdat_.DrawHuman(g, chrX, chrY, 18, 0, chr);
                        }
                        apdat_.DrawFukidashi(g, chrX, chrY - 30, AppData.FUKIDASHI_SB_AURA, effFrame_);
                    }
                    if (effType_ == EFFTYPE_LUNCH)
                    {
                        ItemData item = (ItemData)effArg_;
                        int cx = x + GetWidth() / 2;
                        int cy = y + GetHeight() / 2;
                        int n = effFrame_ - 20;
                        // n < 3 holds until effFrame_ 22. During that time the item icon fades in
                        // over 5 frames and drops into place, eased from 100 to 0 over 18 frames.
                        if (n < 3)
                        {
                            int alpha = Graph.Easing(0, 255, 5, effFrame_);
                            g.SetRenderMode(1, alpha, 255 - alpha);
                            apdat_.resCom_.DrawSebAnchor(g, cx, cy + Graph.Easing(100, 0, 18, effFrame_, 80), 9, item.icon_, 34);
                            g.SetRenderMode();
                        }
                        // From effFrame_ 20, plays sprite 154 until it runs out of frames.
                        if (n >= 0 && n < apdat_.resCom_.seb[154].GetMaxFrame())
                        {
                            apdat_.resCom_.DrawSeb(g, cx, cy, 154, n);
                        }
                    }
                    if (effType_ == EFFTYPE_SKILL)
                    {
                        SkillData skill = (SkillData)effArg_;
                        int cx = x + GetWidth() / 2;
                        int cy = y + GetHeight() / 2;

                        int chrX = x + 20;
                        int chrY = y + HEIGHT - 2;
                        int fw = g.GetFont(null).StringWidth(skill.name_);
                        apdat_.DrawHuman(g, chrX, chrY, 18, 0, chr);
                        // Keeps the skill-name bubble between x 10 and 230. For example, chrX 40
                        // and a text width of 60 give 40 - 30 = 10. The bubble bobs by 1 pixel
                        // during the first 20 frames.
                        int wx = chrX;
                        int wwx = AppData.ClampMin(wx - fw / 2, 10);
                        if (wwx + fw > 230) wwx = 230 - fw;
                        int wwy = chrY - 30;
                        if (effFrame_ < 20) wwy -= (effFrame_ / 3 % 2);
                        apdat_.DrawFukidashiWindow2(g, wwx, wwy, fw, true, wx, skill.name_, false);
                    }
                }
                // The overlay timer advances only on layer 2, once per frame, and the overlay ends
                // at its type's length.
                if (effType_ != EFFTYPE_NONE)
                {
                    effFrame_++;
                    if (effFrame_ >= GetEffectLength())
                    {
                        effType_ = EFFTYPE_NONE;
                    }
                }
                if (effect_ != null && !effect_.alive_)
                {
                    effect_ = null;
                }
            }
        }

        public int GetWidth()
        {
            return 60;
        }

        public int GetHeight()
        {
            return HEIGHT;
        }
        public void Effect(int type, object arg)
        {
            Effect(type, arg, -1);
        }
        /// <summary>
        /// Starts the overlay at frame 0 with its argument. When effectId is not -1, it also spawns
        /// an effect object centred on the box, using command view 2 in form id 4 and a null
        /// viewport elsewhere. The depth is (1000 + no_) * 200, so slot 2 gives 200400. Damage also
        /// starts a full shake.
        /// </summary>
        public void Effect(int type, object arg, int effectId)
        {
            effType_ = type;
            effFrame_ = 0;
            effArg_ = arg;

            effect_ = null;
            if (effectId != -1)
            {
                if (effect_ != null)
                {
                    effect_.alive_ = false;
                }
                game.field.Viewport vp = null;
                if (FormManager.GetInstance().GetForm(0).GetId() == 4)
                {
                    vp = apdat_.frmBattle_.commandView_[2];
                }
                effect_ = apdat_.AddEffectObject(vp, unit_.fighter_, effectId, x_ + GetWidth() / 2, GetHeight() / 2, 0, (1000 + no_) * 200, 4);
            }

            if (effType_ == EFFTYPE_DAMAGE)
            {
				Shock();
			}
		}
		public void Shock()
        {
            Shock(1);
        }
		/// <summary>
		/// Restarts the shake from frame 0; a scale of 0 gives the shorter, weaker shake.
		/// </summary>
		public void Shock(int scale)
        {
			shockFrame_ = 0;
            shockScale_ = scale;
        }

        /// <summary>
        /// Length in layer-2 frames: aura 35, lunch 50, skill 30, and 15 for the other types.
        /// </summary>
        public int GetEffectLength()
        {
            if (effType_ == EFFTYPE_AURA) return 35;
            if (effType_ == EFFTYPE_LUNCH) return 50;
            if (effType_ == EFFTYPE_SKILL) return 30;
            return 15;
        }

        public void ResetPosition()
        {
            x_ = no_ * GetWidth();
            front_ = false;
        }

        /// <summary>
        /// Draws the frame sprite, then the maximum fill and the value fill, each measured against
        /// limit in thousandths; a value of 40 with limit 80 fills 500/1000. limit must be nonzero,
        /// since it divides. A statusId of -1 picks fill frame 3 instead of 1.
        /// </summary>
        public static void DrawStatusBar(Graphics g, int x, int y, int value, int max, int limit, int statusId)
        {
            apdat_.resField_.DrawSeb(g, x, y, 8, 0);
            apdat_.DrawSeb(g, x + 1, y + 1, apdat_.resField_.seb[8], apdat_.resField_.img, 2, max * 1000 / limit, 1000);
            int s = statusId == -1 ? 3 : 1;
            apdat_.DrawSeb(g, x + 1, y + 1, apdat_.resField_.seb[8], apdat_.resField_.img, s, value * 1000 / limit, 1000);
        }

        /// <summary>
        /// Ends the overlay, the shake and any counting animation by copying the real values,
        /// keeping the current unit.
        /// </summary>
        public void Skip()
        {
            effType_ = EFFTYPE_NONE;
            shockFrame_ = -1;
            if (unit_ == null)
                return;
            Fighter fighter = unit_.fighter_;
            for (int n = 0; n < STATUSTABLE.Length; n++)
            {
                status_[n] = (n != STATUS_DURABILITY) ? fighter.GetStatus(STATUSTABLE[n]) : fighter.airplane_.durability_;
            }
        }
    }
}
