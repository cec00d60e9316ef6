/*
 * Holds one view onto a battle or command field: a set of units, a camera position (x, y, height),
 * the screen rectangle the view covers, a horizontal scroll counter, camera shake and a list of
 * lightning records. Each frame, BeginUpdate must run before EndUpdate. BeginUpdate saves the
 * camera and scroll into the *Last fields and advances the shake. EndUpdate then moves the camera
 * toward its follow target, advances the scroll, shifts this view's vapour, objects and effects in
 * the shared AppData lists by the scroll change, and ages and spawns lightning.
 * GetNextCameraPosition and GetCamera return static buffers that every instance shares and each
 * call overwrites.
 */
using UnityEngine;
using main;
using surface;
using form;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.form;
using java.lang;
using java.util;

namespace game.field
{
    public class Viewport
    {
        /// <summary>
        /// Shared by every instance and filled on first construction from the AppData singleton.
        /// </summary>
        private static AppData apdat_;
        /// <summary>
        /// Running counter; each constructor takes the current value as its id_ and then increments
        /// it, so ids are unique in creation order. EndUpdate matches id_ against the owner slot of
        /// vapour and object records.
        /// </summary>
        public static int VIEWPORT_NUMBER = 0;
        public int id_;

        public Field field_;
        public Vector units_;

        /// <summary>
        /// Left, top, width and height. These are percentages of the host screen while isViewRatio_
        /// is true (SetViewportRatio), and pixels when it is false (SetViewportRect).
        /// </summary>
        public int[] viewRatio_;
        public bool isViewRatio_;
        /// <summary>
        /// Buffer that GetViewRect fills and returns; callers share it, and the next call
        /// overwrites it.
        /// </summary>
        private int[] viewRect_;
        public bool perspective_;
        public bool update_;
        public bool visible_;

        public const int DIR_LEFT = 0;
        public const int DIR_RIGHT = 1;
        /// <summary>
        /// Overwritten by AddUnit from each added unit's group, so the last unit added decides the
        /// facing.
        /// </summary>
        public int dir_;

        public int groundWidth_ = 60;
        /// <summary>
        /// Added to half the view height in GetAltitudeMin; Init sets it to -40.
        /// </summary>
        public int altitudeMinOffset_;
        public bool isShake_;
        public int shakeScale_;
        public int shakeFrame_;

        public const int DEFAULT_SCROLL_SPEED = 8;
        public int scrollLast_;
        /// <summary>
        /// Grows by scrollSpeed_ on every EndUpdate; scrollLast_ holds its value from the latest
        /// BeginUpdate.
        /// </summary>
        public int scroll_;
        public int scrollSpeed_;

        public enum ViewTypes
        {
            Command,
            Battle,
        };

        public ViewTypes viewType_;

        /// <summary>
        /// Indices into the three-element camera arrays: horizontal position, vertical position and
        /// height.
        /// </summary>
        public const int CAM_X = 0;
        public const int CAM_Y = 1;
        public const int CAM_H = 2;
        /// <summary>
        /// Camera as it was at the latest BeginUpdate or Init, so it can be compared with camera_
        /// after EndUpdate.
        /// </summary>
        public float[] cameraLast_;
        public float[] camera_;
        public float[] cameraSpeed_;
        public float[] cameraSpeedOrigin_;
        public GameObject cameraTarget_;
        /// <summary>
        /// Offset from cameraTarget_ while following a target, or an absolute destination when
        /// cameraTarget_ is null.
        /// </summary>
        public float[] cameraAt_;
        /// <summary>
        /// Divisor for the share of the remaining distance covered per update; values below 2 are
        /// treated as 1, which reaches the destination in one step.
        /// </summary>
        public int cameraFollowSpeed_;
        public bool isCameraFollow_;

        public float[] arg_;
        public int[] snapFrame_;

        public const int LIGHTNINGTYPE_SPARK = 0;
        public const int LIGHTNINGTYPE_THUNDER = 1;

        /// <summary>
        /// Each element is an int array of length LIGHTNING_END, indexed by the LIGHTNING_*
        /// constants below.
        /// </summary>
        public Vector lightnings_;

        public const int LIGHTNING_TYPE = 0;
        public const int LIGHTNING_CLASS = 1;
        public const int LIGHTNING_X = 2;
        public const int LIGHTNING_Y = 3;
        public const int LIGHTNING_FRAME = 4;
        public const int LIGHTNING_SCROLL = 5;
        public const int LIGHTNING_END = 6;

        public Viewport()
            : this(null)
        {
        }

        /// <summary>
        /// Allocates the arrays and takes the next id. Camera, rectangle and scroll stay zero until
        /// Init is called.
        /// </summary>
        public Viewport(Field field)
        {
            if (apdat_ == null) apdat_ = AppData.GetInstance();
            field_ = field;

            units_ = new Vector();

            cameraLast_ = new float[3];
            camera_ = new float[3];
            cameraSpeed_ = new float[3];
            cameraSpeedOrigin_ = new float[3];

            viewRatio_ = new int[4];
            viewRect_ = new int[4];
            visible_ = true;

            cameraTarget_ = null;
            cameraAt_ = new float[3];
            cameraFollowSpeed_ = 1;
            isCameraFollow_ = false;
            snapFrame_ = new int[2];
            dir_ = DIR_RIGHT;
            groundWidth_ = 60;
            lightnings_ = new Vector();
            isViewRatio_ = true;

            id_ = VIEWPORT_NUMBER;
            VIEWPORT_NUMBER++;
        }

        /// <summary>
        /// Same as the full Init with visible set to true.
        /// </summary>
        public Viewport Init(FieldUnit[] units,
            int xp, int yp, int wp, int hp,
            bool perspective, float camX, float camY, float camH, int scrollSpeed, ViewTypes viewType = ViewTypes.Command)
        {
            return Init(units, xp, yp, wp, hp, perspective, camX, camY, camH, scrollSpeed, true, viewType);
        }

        /// <summary>
        /// Resets the view for reuse: it replaces the units, sets the rectangle as percentages and
        /// places the camera without follow.
        /// </summary>
        public Viewport Init(FieldUnit[] units,
            int xp, int yp, int wp, int hp,
            bool perspective, float camX, float camY, float camH, int scrollSpeed, bool visible, ViewTypes viewType = ViewTypes.Command)
        {
            RemoveAllUnits();
            AddUnits(units);
            SetViewportRatio(xp, yp, wp, hp);
            SetCamera(camX, camY, camH);
            SetPerspective(perspective);
            // Aligns cameraLast_ with the new camera so the first frame does not see a jump from
            // the old position.
            JSystem.Arraycopy(camera_, 0, cameraLast_, 0, camera_.Length);
            scroll_ = scrollLast_ = 0;

            scrollSpeed_ = scrollSpeed;
            viewType_ = viewType;
            SetVisible(visible);

            altitudeMinOffset_ = -40;

            // Drops lightning left over from an earlier use of this viewport.
            lightnings_ = new Vector();
            return this;
        }

        public void AddUnits(FieldUnit[] units)
        {
            if (units == null) return;
            for (int n = 0; n < units.Length; n++) AddUnit(units[n]);
        }

        public void SetUnits(FieldUnit[] units)
        {
            RemoveAllUnits();
            AddUnits(units);
        }

        /// <summary>
        /// Links the unit back to this view and appends it. The same unit added twice appears twice
        /// in units_. A null unit is ignored.
        /// </summary>
        public void AddUnit(FieldUnit unit)
        {
            if (unit == null) return;
            // Group 0 faces right, any other group faces left.
            if (unit.GetGroupType() == 0)
            {
                dir_ = Viewport.DIR_RIGHT;
            }
            else
            {
                dir_ = Viewport.DIR_LEFT;
            }

            unit.view_ = this;
            units_.AddElement(unit);

            if (unit.fighter_ != null)
            {
                unit.fighter_.InitVapour();
            }
        }

        public void SetUnit(FieldUnit unit)
        {
            RemoveAllUnits();
            AddUnit(unit);
        }

        public void RemoveUnit(FieldUnit unit)
        {
            if (unit == null) return;
            // The link is cleared only if it still points here, so a unit already moved to another
            // viewport keeps its new link.
            if (unit.view_ == this) unit.view_ = null;
            units_.RemoveElement(unit);
        }

        /// <summary>
        /// Unlinks every unit that still points here, then empties the list.
        /// </summary>
        public void RemoveAllUnits()
        {
            for (int n = 0; n < units_.Size(); n++)
            {
                FieldUnit unit = (FieldUnit)units_.ElementAt(n);
                if (unit.view_ == this) unit.view_ = null;
            }

            units_.RemoveAllElements();
        }

        public void SetCamera(float x, float y, float h)
        {
            SetCamera(null, x, y, h);
        }

        /// <summary>
        /// Nudges the camera by a relative amount and stops any follow, so the next EndUpdate keeps
        /// the new position.
        /// </summary>
        public void AddCamera(float addX, float addY, float addH)
        {
            camera_[CAM_X] += addX;
            camera_[CAM_Y] += addY;
            camera_[CAM_H] += addH;
            isCameraFollow_ = false;
        }

        /// <summary>
        /// With a target, x, y and h are offsets added once to the target's current position. The
        /// camera does not track the target afterwards, because follow is switched off.
        /// </summary>
        public void SetCamera(GameObject target, float x, float y, float h)
        {
            if (target != null)
            {
                x += target.x_;
                y += target.y_;
                h += target.baseH_;
            }

            camera_[CAM_X] = x;
            camera_[CAM_Y] = y;
            camera_[CAM_H] = h;
            isCameraFollow_ = false;
        }

        /// <summary>
        /// Starts smooth follow, applied in GetNextCameraPosition on each EndUpdate. If target is
        /// null, x, y and h are an absolute destination.
        /// </summary>
        public void SetCameraFollow(GameObject target, float x, float y, float h, int follow)
        {
            isCameraFollow_ = true;
            cameraTarget_ = target;
            cameraAt_[CAM_X] = x;
            cameraAt_[CAM_Y] = y;
            cameraAt_[CAM_H] = h;
            cameraFollowSpeed_ = follow;
        }

        public void SetViewportRatio(int xp, int yp, int wp, int hp)
        {
            viewRatio_[0] = xp;
            viewRatio_[1] = yp;
            viewRatio_[2] = wp;
            viewRatio_[3] = hp;
            isViewRatio_ = true;
        }

        public void SetViewportRect(int x, int y, int width, int height)
        {
            viewRatio_[0] = x;
            viewRatio_[1] = y;
            viewRatio_[2] = width;
            viewRatio_[3] = height;
            isViewRatio_ = false;
        }

        public void SetPerspective(bool perspective)
        {
            perspective_ = perspective;
        }

        /// <summary>
        /// Ends the shake once the strength for the new frame falls to zero or below. update_
        /// enables exactly one later EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            scrollLast_ = scroll_;
            JSystem.Arraycopy(camera_, 0, cameraLast_, 0, camera_.Length);

            if (isShake_)
            {
                shakeFrame_++;
                if (GetCameraShakeScale(shakeScale_, shakeFrame_) <= 0) isShake_ = false;
            }

            update_ = true;
        }

        public void EndUpdate()
        {
            // Without a BeginUpdate since the last EndUpdate, nothing moves, so a second EndUpdate
            // in the same frame does not scroll twice.
            if (!update_) return;
            update_ = false;

            float[] nextCamPos = GetNextCameraPosition();

            JSystem.Arraycopy(nextCamPos, 0, camera_, 0, nextCamPos.Length);
            scroll_ += scrollSpeed_;
            // Change since BeginUpdate; this is normally scrollSpeed_ unless scroll_ was set in
            // between.
            int scrollDiff = scroll_ - scrollLast_;
            if (scrollDiff != 0)
            {
                // Shifts only vapour owned by this view (slot 11) whose slots 2 and 6 are equal.
                // When slot 10 is 1, slot 0 moves a single step against the scroll direction
                // (scrollDiff 8 gives 1), and the flag is then cleared. Otherwise slot 0 moves by
                // the full difference. Slot 4 always moves by the full difference.
                for (int n = 0; n < apdat_.vapourList_.Size(); n++)
                {
                    int[] vap = (int[])apdat_.vapourList_.ElementAt(n);
                    if (vap[11] != id_) continue;
                    if (vap[2] != vap[6]) continue;
                    if (vap[10] == 1)
                    {
                        vap[0] -= scrollDiff / JMath.Abs(scrollDiff);
                        vap[10] = 0;
                    }
                    else
                    {
                        vap[0] -= scrollDiff;
                    }

                    vap[4] -= scrollDiff;
                }

                for (int n = 0; n < apdat_.objects_.Size(); n++)
                {
                    int[] obj = (int[])apdat_.objects_.ElementAt(n);
                    if (obj[1] != id_) continue;
                    int type = obj[0];
                    // Type-2 objects scroll at a third of the speed, with integer division: a
                    // difference of 8 moves them 2.
                    if (type == 2)
                    {
                        obj[3] -= scrollDiff / 3;
                    }
                }

                for (int n = 0; n < apdat_.effectObjects_.Size(); n++)
                {
                    Effect efo = (Effect)apdat_.effectObjects_.ElementAt(n);
                    if (efo.view_ != this) continue;
                    efo.Move(-scrollDiff, 0, 0, DEFAULT_SCROLL_SPEED);
                }
            }

            // Lightning is processed only on fields whose landform_ is 3.
            if (field_ != null && field_.landform_ == 3)
            {
                // Walks backward so that RemoveElementAt does not skip the next record. Both known
                // types are removed when their frame counter reaches 4, and any other type at 5.
                for (int n = lightnings_.Size() - 1; n >= 0; n--)
                {
                    int[] lig = (int[])lightnings_.ElementAt(n);
                    lig[LIGHTNING_FRAME]++;
                    int flashframe = 5;
                    if (lig[LIGHTNING_TYPE] == LIGHTNINGTYPE_SPARK)
                    {
                        flashframe = 4;
                    }
                    else if (lig[LIGHTNING_TYPE] == LIGHTNINGTYPE_THUNDER)
                    {
                        flashframe = 4;
                    }

                    if (lig[LIGHTNING_FRAME] >= flashframe) lightnings_.RemoveElementAt(n);
                }

                // Same height threshold as IsSky. In the sky, thunder (1 in 18) and spark (1 in
                // 10) are placed around camera X plus scroll, and above camera Y.
                if (camera_[CAM_H] >= 1500)
                {
                    if (Util.Random(18) == 0)
                    {
                        int[] lig = new int[LIGHTNING_END];
                        lig[LIGHTNING_TYPE] = LIGHTNINGTYPE_THUNDER;
                        lig[LIGHTNING_X] = (int)camera_[CAM_X] + scroll_ + Util.Random(400) - 200;
                        lig[LIGHTNING_Y] = (int)camera_[CAM_Y] - 75 - Util.Random(300);
                        lig[LIGHTNING_CLASS] = Util.Random(3);
                        lightnings_.AddElement(lig);
                    }

                    if (Util.Random(10) == 0)
                    {
                        int[] lig = new int[LIGHTNING_END];
                        lig[LIGHTNING_TYPE] = LIGHTNINGTYPE_SPARK;
                        lig[LIGHTNING_X] = (int)camera_[CAM_X] + scroll_ + Util.Random(400) - 200;
                        lig[LIGHTNING_Y] = (int)camera_[CAM_Y] - Util.Random(350);
                        lig[LIGHTNING_CLASS] = Util.Random(3);
                        lightnings_.AddElement(lig);
                    }
                }
                else
                {
                    int[] viewRect = GetViewRect();
                    // Spawn spread is the view width plus 100 pixels.
                    int width = viewRect[2] + 100;
                    if (Util.Random(18) == 0)
                    {
                        int[] lig = new int[LIGHTNING_END];
                        lig[LIGHTNING_TYPE] = LIGHTNINGTYPE_THUNDER;
                        // About one thunder in four is a near strike that does not scroll with the
                        // view. In a Battle view it also spawns effect objects 31 and 33, with
                        // depth derived from its Y so that the second draws just after the first.
                        if (Util.Random(4) == 0)
                        {
                            int wid = width + 60;
                            lig[LIGHTNING_Y] = -250 + Util.Random(100);
                            lig[LIGHTNING_SCROLL] = 0;
                            lig[LIGHTNING_X] = (int)camera_[CAM_X] + (Util.Random(wid) - (wid) / 2);
                            lig[LIGHTNING_CLASS] = 0;
                            lightnings_.AddElement(lig);
                            if (viewType_ == ViewTypes.Battle)
                            {
                                int depth = lig[LIGHTNING_Y] * 200;
                                apdat_.AddEffectObject(this, null, 31, lig[LIGHTNING_X], lig[LIGHTNING_Y], 0, depth, 0, null, 200);
                                apdat_.AddEffectObject(this, null, 33, lig[LIGHTNING_X], lig[LIGHTNING_Y], 0, depth + 1, 0, null, 200, 1);
                            }
                        }
                        else
                        {
                            lig[LIGHTNING_Y] = -67 - Util.Random(15);
                            // Distant thunder uses a scroll factor of 1 percent. With camera X
                            // plus scroll at 3000, addx is 30, so it drifts slowly against the
                            // scroll.
                            lig[LIGHTNING_SCROLL] = 1;
                            int addx = (int)(camera_[CAM_X] + scroll_) * lig[LIGHTNING_SCROLL] / 100;
                            lig[LIGHTNING_X] = addx + (Util.Random(width) - (width) / 2);
                            lig[LIGHTNING_CLASS] = 1 + Util.Random(2);

                            lightnings_.AddElement(lig);
                        }
                    }

                    if (Util.Random(10) == 0)
                    {
                        int[] lig = new int[LIGHTNING_END];
                        int addx = (int)(camera_[CAM_X] + scroll_) * lig[LIGHTNING_SCROLL] / 100;

                        lig[LIGHTNING_TYPE] = LIGHTNINGTYPE_SPARK;
                        lig[LIGHTNING_SCROLL] = 1;
                        lig[LIGHTNING_X] = addx + (Util.Random(width) - (width) / 2);
                        lig[LIGHTNING_Y] = Util.Random(100) - 20;
                        lig[LIGHTNING_CLASS] = Util.Random(3);

                        lightnings_.AddElement(lig);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by all viewports; EndUpdate copies it into camera_ straight away.
        /// </summary>
        private static float[] getNextCameraPosition_result = new float[3];

        /// <summary>
        /// Starts from the current camera and, while following, moves 1/followSpeed of the way to
        /// the destination. With followSpeed 4, x 0 and destination 100, x becomes 25, then 43.75.
        /// If the target belongs to another viewport, the destination stays at the current
        /// position, so the camera does not move.
        /// </summary>
        public float[] GetNextCameraPosition()
        {
            float[] res = getNextCameraPosition_result;
            JSystem.Arraycopy(camera_, 0, res, 0, res.Length);
            if (isCameraFollow_)
            {
                float destX = res[CAM_X];
                float destY = res[CAM_Y];
                float destH = res[CAM_H];
                if (cameraTarget_ == null)
                {
                    destX = cameraAt_[CAM_X];
                    destY = cameraAt_[CAM_Y];
                    destH = cameraAt_[CAM_H];
                }
                else
                {
                    Viewport targetView = cameraTarget_.GetViewport();
                    if (targetView == this)
                    {
                        destX = cameraAt_[CAM_X] + cameraTarget_.x_;
                        destY = cameraAt_[CAM_Y] + cameraTarget_.y_;
                        destH = cameraAt_[CAM_H] + cameraTarget_.baseH_;
                    }
                }

                int followSpeed = 1;
                if (cameraFollowSpeed_ > 1) followSpeed = cameraFollowSpeed_;

                float dx = JMath.Abs(destX - res[CAM_X]);
                float dh = JMath.Abs(destH - res[CAM_H]);
                // When both the horizontal and height distances exceed 1, the divisor is scaled by
                // a Graph.Easing factor of their ratio in percent. The result is then truncated to
                // an int.
                if (dx > 1 && dh > 1)
                {
                    followSpeed = (int)(followSpeed * Graph.Easing(1, 2.5f, 40, (dh / dx) * 100, 80));
                }

                float mx = (destX - res[CAM_X]) / followSpeed;
                float my = (destY - res[CAM_Y]) / followSpeed;
                float mh = (destH - res[CAM_H]) / followSpeed;

                res[CAM_X] += mx;
                res[CAM_Y] += my;
                res[CAM_H] += mh;
            }

            return res;
        }

        /// <summary>
        /// In percentage mode, the view is measured against the battle or game form's view screen
        /// when that form is the top form, and against the whole GameView otherwise. Width and
        /// height are right and bottom edges minus left and top, so views that share an edge
        /// percentage meet on the same pixel. Example: screen {0,0,800,600} and ratio {50,0,50,100}
        /// give {400,0,400,600}.
        /// </summary>
        public int[] GetViewRect()
        {
            if (isViewRatio_)
            {
                FormManager frm = FormManager.GetInstance();
                FormBase form = frm.GetForm(0);
                var view = GameView.GetInstance();

                int[] screen = null;

                if (form == apdat_.frmBattle_)
                {
                    screen = apdat_.frmBattle_.GetViewScreen();
                }
                else if (form == apdat_.frmGame_)
                {
                    screen = apdat_.frmGame_.GetViewScreen();
                }
                else
                {
                    screen = new int[] {
                                0,
                                0,
                                view.GetWidth(),
                                view.GetHeight()
                            };
                }

                viewRect_[0] = screen[0] + viewRatio_[0] * screen[2] / 100;
                viewRect_[1] = screen[1] + viewRatio_[1] * screen[3] / 100;

                viewRect_[2] = screen[0] + (viewRatio_[0] + viewRatio_[2]) * screen[2] / 100 - viewRect_[0];
                viewRect_[3] = screen[1] + (viewRatio_[1] + viewRatio_[3]) * screen[3] / 100 - viewRect_[1];
            }
            else
            {
                JSystem.Arraycopy(viewRatio_, 0, viewRect_, 0, viewRect_.Length);
            }
            return viewRect_;
        }

        public void SetVisible(bool visible)
        {
            visible_ = visible;
        }

        /// <summary>
        /// Half the view height plus the offset: height 600 with offset -40 gives 260.
        /// </summary>
        public int GetAltitudeMin()
        {
            int[] viewRect = GetViewRect();
            return viewRect[3] / 2 + altitudeMinOffset_;
        }

        /// <summary>
        /// A positive scale vibrates the device when save setting 16 is 1. The length is 50 plus 50
        /// per extra scale step, passed through AppData.ClampMax with 200, so scale 2 gives 100. An
        /// active shake is replaced only if the new starting strength is at least its current
        /// strength.
        /// </summary>
        public void SetShake(int scale)
        {
            if (scale > 0)
            {
                if ((int)apdat_.sysSave_.ints[16] == 1)
                {
                    FormManager.GetInstance().StartVibrator(AppData.ClampMax(50 + ((scale - 1) * 50), 200));
                }
            }

            if (isShake_)
            {
                var prev = GetCameraShakeScale(shakeScale_, shakeFrame_);
                var now = GetCameraShakeScale(scale, 0);


                if (now < prev)
                {
                    return;
                }
            }

            isShake_ = true;
            shakeScale_ = scale;
            shakeFrame_ = 0;
        }

        private static float[] getCamera_result = new float[3];

        /// <summary>
        /// Returns camera_ with the shake added to the height only. The sky uses half the angle
        /// step and the opposite sign.
        /// </summary>
        public float[] GetCamera()
        {
            float[] cam = getCamera_result;
            cam[CAM_X] = camera_[CAM_X];
            cam[CAM_Y] = camera_[CAM_Y];
            cam[CAM_H] = camera_[CAM_H];
            if (isShake_)
            {
                float power = GetCameraShakeScale(shakeScale_, shakeFrame_);

                if (IsSky() == false)
                {
                    cam[CAM_H] += FastMath.Cos(shakeFrame_ * 90) * (power);
                }
                else
                {
                    cam[CAM_H] -= FastMath.Cos(shakeFrame_ * 45) * (power);
                }
            }

            return cam;
        }

        /// <summary>
        /// Start strength is scale*2, or 5+scale*3 in the sky. The span argument always comes from
        /// the current shakeScale_, whatever scale is passed in.
        /// </summary>
        public float GetCameraShakeScale(int scale, int frame)
        {

            float smin = scale * 2;
            float smax = shakeScale_ * 3;

            if (IsSky() == true)
            {
                smin = 5 + (scale * 3);
                smax = 8 + (shakeScale_ * 3);
            }

            float power = Graph.Easing(smin, 0, smax, frame, 0);
            return power;
        }

        /// <summary>
        /// True at camera height 1500 or more; it selects the sky shake curves and the sky
        /// lightning branch.
        /// </summary>
        public bool IsSky()
        {
            return camera_[CAM_H] >= 1500;
        }
    }

}
