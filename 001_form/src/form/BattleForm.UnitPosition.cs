/*
 * Handles battle soft-key input, arranges the units of each viewport on screen, queues their
 * depth-sorted scene objects and draws each frame. Key either pushes a unit sub-form or a
 * confirmation dialog, tagging the dialog with an id that tells the two withdrawal cases apart.
 * ResetUnitPosition reorders a viewport's unit vector in place before setting each fighter's
 * position, and MakeZObjects later reads that vector to queue fighters, speech bubbles, effects
 * and bullets. Draw shows a mosaic transition while state_ is 0, otherwise delegates to _draw,
 * then advances per-fighter silhouette and shake timers and overlays a fade.
 */
using System;
using java.lang;
using java.util;
using game;
using game.field;
using kairo.common.cfg;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
namespace form {
    public partial class BattleForm: MyFormBase {
        /// <summary>
        /// Returns the result of Push when a form is opened, otherwise true.
        /// </summary>
        public bool Key() {
            long millis = JSystem.CurrentTimeMillis();
            // The gap since the previous call is clamped to 0..1000 ms, so a 1500 ms pause is
            // stored as 1000.
            this.diffKeyTime_ = AppData.Clamp(millis - this.lastKeyTime_, 0L, 1000L);
            this.lastKeyTime_ = millis;
            // A key pulse only cuts a notice short while its frame is between 5 and 19, by jumping
            // straight to frame 20.
            if (this.noticeText_ != null && 5 <= this.noticeFrame_ && this.noticeFrame_ < 20 && this.canvas_.CheckKeyPulse(1048576)) {
                this.noticeFrame_ = 20;
            }
            if (this.apdat_.IsPushSoftLabel(37)) {
                SubForm frm = new SubForm(93);
                frm.unit_ = this.activeUnit_;
                return base.Push(frm);
            }
            if (this.apdat_.IsPushSoftLabel(29)) {
                this.card_ = null;
                // Counts units in group 0, other than the active one, that are still at the front
                // and are not companions.
                int len = 0;
                for (int i = 0; i < this.groups_[0].units_.Length; i++) {
                    FieldUnit unit = this.groups_[0].units_[i];
                    if (unit != null && unit != this.activeUnit_ && unit.IsExistFront() && !unit.IsCompanion()) {
                        len++;
                    }
                }
                // With no such unit left, the confirmation is for leaving the battle as a whole,
                // with a different text when a quest is active. Dialog ids 9 and 8 keep it apart
                // from the single-unit confirmation.
                if (len == 0) {
                    this.apdat_.ExecEvent(132, this.activeUnit_.GetNameP());
                    if (this.field_.quest_ != null) {
                        this.dialog_ = SubForm.MakeDialog(LT("依頼失敗になりますが、\nよろしいですか？"), LT("はい\tいいえ"));
                    }
                    else {
                        this.dialog_ = SubForm.MakeDialog(LT("戦闘から離脱し、\n探検を中止します"), LT("はい\tいいえ"));
                    }
                    this.dialog_.dialogId_ = 9;
                    return base.Push(this.dialog_);
                }
                this.dialog_ = SubForm.MakeDialog(LT("<co=60,100,200><0></co>を\n離脱させます", this.activeUnit_.GetNameP()), LT("はい\tいいえ"));
                this.dialog_.dialogId_ = 8;
                return base.Push(this.dialog_);
            }
            return true;
        }
        public void ResetUnitPosition() {
            for (int i = 0; i < this.viewportList_.Length; i++) {
                this.ResetUnitPosition(this.viewportList_[i]);
            }
        }
        public void ResetUnitPosition(Viewport view) {
            this.ResetUnitPosition(view.units_);
        }
        /// <summary>
        /// Works on the vector in place, so the viewport's own unit order changes; an empty vector
        /// is left untouched.
        /// </summary>
        public void ResetUnitPosition(Vector units) {
            if (units.Size() == 0) {
                return;
            }
            // Slots units into a 2x2 grid by index_: blockX = index_/2 and blockZ = index_%2, so
            // index 3 goes to [1][1]. Two units with the same index_ leave only the later one.
            FieldUnit[][] grid = JTool.MakeArray<FieldUnit[][]>(new int[]{2, 2});
            // Stays true only while every unit is type 3 or has defenseMode_ 2; when true, x
            // offsets are mirrored below.
            bool enemyOnly = true;
            for (int j = 0; j < units.Size(); j++) {
                FieldUnit unit = (FieldUnit) units.ElementAt(j);
                int blockX = unit.index_ / 2;
                int blockZ = unit.index_ % 2;
                grid[blockZ][blockX] = unit;
                if (unit != null && unit.type_ != 3 && unit.fighter_.defenseMode_ != 2) {
                    enemyOnly = false;
                }
            }
            units.RemoveAllElements();
            // Reading row 1 first then row 0 yields the order of index 1, 3, 0, 2.
            for (int blockZ = grid.Length - 1; blockZ >= 0; blockZ--) {
                for (int blockX = 0; blockX < grid[blockZ].Length; blockX++) {
                    if (grid[blockZ][blockX] != null) {
                        units.AddElement(grid[blockZ][blockX]);
                    }
                }
            }
            // Render areas at scale 100 drive the size sort below.
            int[] areas = new int[units.Size()];
            for (int k = 0; k < units.Size(); k++) {
                FieldUnit unit = (FieldUnit) units.ElementAt(k);
                int[] rect = unit.fighter_.GetRenderRect(100);
                areas[k] = rect[2] * rect[3];
            }
            // Bubble sort that moves a smaller unit ahead only if its neighbour is more than 10%
            // plus 400 larger: 5000 before 4000 swaps (limit 4800), 4500 before 4000 does not, so
            // similar sizes keep grid order.
            for (int i = 0; i < areas.Length - 1; i++) {
                for (int n = areas.Length - 1; n > i; n--) {
                    if (areas[n - 1] > areas[n] * 110 / 100 + 400) {
                        Util.ArrayChange(areas, n - 1, n);
                        Util.ArrayChange(units, n - 1, n);
                    }
                }
            }
            // The first unit's area after sorting chooses the formation for the whole group.
            FieldUnit head = (FieldUnit) units.FirstElement();
            int area = head.area_;
            // Facing comes from the first non-type-3 unit. A result of -1 is decided again at the
            // first positioned unit, becoming 1 unless its group type is 0.
            int dir = -1;
            for (int l = 0; l < units.Size(); l++) {
                FieldUnit u = (FieldUnit) units.ElementAt(l);
                if (u.type_ != 3) {
                    dir = ((u.fighter_.dir_ != 0) ? 1 : (-1));
                    break;
                }
            }
            for (int m = 0; m < units.Size(); m++) {
                FieldUnit unit = (FieldUnit) units.ElementAt(m);
                if (unit.type_ != 3) {
                    if (dir == -1) {
                        dir = 1;
                        if (unit.group_.type_ == 0) {
                            dir = -1;
                        }
                    }
                    Fighter fighter = unit.fighter_;
                    float posX = 0f;
                    float posY = 0f;
                    float posAlt = 0f;
                    // Ground formation places units in rows of two. For three units: m=0 gives x
                    // -70, m=1 gives 30, and m=2, alone in its row, gives x 0 and y -70.
                    if (area == 0 || area == 1) {
                        if (units.Size() >= 3) {
                            posY += -(float) PLURALGROUNDCAMERA_ALTITUDE_OFFSET;
                        }
                        if (units.Size() > 1) {
                            int tmp = AppData.ClampMax(units.Size() - m / 2 * 2, 2);
                            int tmpIndex = m % 2;
                            int len = (units.Size() + 1) / 2;
                            int line = m / 2;
                            posX += (float) (-20 + (-(tmp - 1) / 2f + tmpIndex) * 100f + line * 20);
                            posY += (float) (-70 * line);
                            if (enemyOnly) {
                                posX *= -1f;
                            }
                        }
                    }
                    else if (area == 2 && units.Size() > 1) {
                        if (area == 2) {
                            posAlt += (float) PLURALSKYCAMERA_ALTITUDE_OFFSET;
                        }
                        posX += (float) SKYVIEWUNIT_POS[m][0];
                        posY += (float) (-80 * m);
                        posAlt += (float) SKYVIEWUNIT_POS[m][1];
                        if (enemyOnly) {
                            posX *= -1f;
                        }
                    }
                    // Sky units are lifted 3000; in state 5 they come down slightly, more on
                    // landform 3 with two or more units.
                    if (unit.area_ == 2) {
                        posAlt += 3000f;
                        if (this.state_ == 5) {
                            posAlt -= 10f;
                            if (this.field_.landform_ == 3) {
                                if (units.Size() > 2) {
                                    posAlt -= 140f;
                                }
                                else if (units.Size() == 2) {
                                    posAlt -= 110f;
                                }
                            }
                        }
                    }
                    else if (unit.fighter_.IsFlying()) {
                        posAlt += 30f;
                    }
                    int[] rectC = fighter.GetRenderRect();
                    // Multiplying by dir mirrors the layout to the group's side; subtracting the
                    // rect's x and half its width centres the render rect on that point.
                    fighter.SetPosition(posX * (float) dir - rectC[0] - rectC[2] / 2, posY, posAlt);
                }
            }
        }
        public void MakeZObjects(Viewport view) {
            this.MakeZObjects(view, false);
        }
        /// <summary>
        /// With bgOnly set, only the background is queued.
        /// </summary>
        public void MakeZObjects(Viewport view, bool bgOnly) {
            bool eff = this.apdat_.CheckNightTime() && this.apdat_.IsTimeEffectEnable();
            bool bgHigh = (int) this.apdat_.save_.ints[8] == AppData.QUALITY_HIGH;
            int[] viewRect = view.GetViewRect();
            float[] cam = view.GetCamera();
            // Screen offsets put the camera at the view centre: a 480-wide view at x 0 with camera
            // x 100 gives offX 140.
            int offX = (int) (viewRect[0] + viewRect[2] / 2 - cam[0]);
            int offY = (int) (viewRect[1] + viewRect[3] / 2 + cam[2] - cam[1]);
            this.apdat_.RenderZBackGround(view, this.apdat_.field_, this.loopCounter_);
            if (bgOnly) {
                return;
            }
            for (int i = 0; i < view.units_.Size(); i++) {
                FieldUnit unit = (FieldUnit) view.units_.ElementAt(i);
                if (unit.type_ != 3) {
                    unit.fighter_.Render(offX, offY);
                    // A bubble is queued only when a bubble number is set, its position is 0 and
                    // the fighter is visible.
                    if (unit.fukidashiNo_ != -1 && unit.fukidashiPosition_ == 0 && unit.fighter_.IsVisible()) {
                        // Adding 700 to the fighter's front depth sorts the bubble ahead of the
                        // fighter.
                        int depth = unit.fighter_.GetFrontDepth() + 600 + 100;
                        int[] pos = unit.fighter_.GetFukidashiPosition();
                        bool perspective = view != null && view.perspective_;
                        // In perspective views the bubble point is projected relative to the
                        // camera, then shifted back to world space.
                        if (perspective) {
                            pos[0] -= (int) view.camera_[0];
                            pos[1] -= (int) view.camera_[1];
                            pos[2] -= (int) view.camera_[2];
                            float[] pv = this.apdat_.GetPerspectivePoint(pos[0], pos[2], pos[1], 0f, 0f, 0f);
                            pos[0] = (int) (pv[0] + view.camera_[0]);
                            pos[2] = (int) (- pv[1] + pos[1] - view.camera_[1] + view.camera_[2]);
                        }
                        // Altitude in pos[2] is subtracted from y, so higher bubbles draw further
                        // up the screen.
                        this.apdat_.InsertGameObject(0, 0, -1, depth, 4, unit.fukidashiNo_, offX + pos[0], offY + pos[1] - pos[2], 0, unit.fukidashiTime_);
                    }
                }
            }
            this.apdat_.RenderVapour(view, offX, offY);
            this.apdat_.DrawEffect3D(view, offX, offY);
            this.apdat_.RenderEffectObjects(view, offX, offY);
            // Only bullets that belong to this viewport are drawn.
            for (int j = 0; j < this.apdat_.bullets_.Size(); j++) {
                Bullet bullet = (Bullet) this.apdat_.bullets_.ElementAt(j);
                if (bullet.view_ == view) {
                    bullet.Render(offX, offY);
                }
            }
        }
        public override void Draw(Graphics g) {
            base.Draw(g);
            // errFunc_ and errLine_ identify where drawing was when an exception occurs; errFunc_
            // goes back to -1 only after a complete draw.
            this.errFunc_ = 2;
            this.errLine_ = 0;
            this.UpdateScreenSize();
            try {
                if (this.state_ == 0) {
                    bool blackOut = true;
                    if (blackOut) {
                        Image img = this.apdat_.imgOffScreen_;
                        // From battle frame 8 the mosaic samples imgBuffer_ instead of the
                        // off-screen image.
                        if (this.battleFrame_ >= 8) {
                            img = this.imgBuffer_;
                        }
                        // The cell size eases from 3 to 60 over 16 frames. Each cell
                        // takes the colour of its centre pixel, held inside the image, and the
                        // loops run past the edge so the screen is fully covered.
                        int unit = Util.Easing2(3, 60, 16, this.battleFrame_, 0);
                        for (int y = 0; y < this.view_.GetGameHeight() + unit - 1; y += unit) {
                            for (int x = 0; x < this.view_.GetGameWidth() + unit - 1; x += unit) {
                                int xpx = AppData.ClampMax(x + unit / 2, img.GetWidth() - 1);
                                int ypx = AppData.ClampMax(y + unit / 2, img.GetHeight() - 1);
                                int pix = img.GetRGBPixel(xpx, ypx);
                                g.SetColor(pix);
                                g.FillRect(x, y, unit, unit);
                            }
                        }
                    }
                }
                else {
                    this._draw(g);
                }
            }
            catch (System.Exception e) {
                if (Config.PRINT) {
                    Log.Info("errLine=" + this.errLine_, null);
                }
                throw e;
            }
            // Timers advance once per Draw call, so their lengths count drawn frames.
            for (int i = 0; i < this.apdat_.fighters_.Size(); i++) {
                Fighter fighter = (Fighter) this.apdat_.fighters_.ElementAt(i);
                if (fighter.silhouette_) {
                    fighter.silhouetteFrame_++;
                    if (fighter.silhouetteFrame_ >= fighter.silhouetteLength_) {
                        fighter.silhouette_ = false;
                    }
                }
                if (fighter.shake_) {
                    float scale = 1f;
                    // A shake lasts 10 frames, or 5 when shakeScale_ is 0.
                    if (fighter.shakeScale_ == 0) {
                        scale = 0.5f;
                    }
                    fighter.shakeFrame_++;
                    if ((float) fighter.shakeFrame_ >= 10f * scale) {
                        fighter.shake_ = false;
                    }
                }
            }
            // Fade type 1 darkens from alpha 0 to 255 over 20 frames; other types lighten from 255
            // to 0. Draw only reads fadeFrame_.
            if (this.fadeType_ != -1) {
                int alpha = 0;
                if (this.fadeType_ == 1) {
                    alpha = Graph.Easing(0, 255, 20, this.fadeFrame_, 0);
                }
                else {
                    alpha = Graph.Easing(255, 0, 20, this.fadeFrame_, 0);
                }
                // At alpha 0 nothing is drawn, and the render mode is reset afterwards so later
                // drawing is not blended.
                if (alpha != 0) {
                    g.SetRenderMode(1, alpha, 255 - alpha);
                    g.SetColor(0, 0, 0);
                    g.FillRect(0f, 0f, (float) this.view_.GetGameWidth(), (float) this.view_.GetGameHeight());
                    g.SetRenderMode(0, 255, 0);
                }
            }
            this.errFunc_ = -1;
        }
    }
}
