/*
 * Coordinates a list of surfaces each frame. DoEvents collects every surface's touch components
 * and sorts them by priority. It then offers the touch to them from the highest priority down
 * until one surface takes it. Draw renders the surfaces in list order, then lays editor and debug
 * overlays, web-box placeholders and a time-skip clock on top. Key events, touch registration and
 * clearing go to every surface in reverse list order. In paint mode, Shift plus the mouse draws,
 * resizes and deletes rectangles over the first surface, labelled in that surface's unscaled
 * units.
 */
using System.Collections.Generic;
using java.util;
using bririlin.common.cfg;
using bririlin.unity.component;
using bririlin.unity.native;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace bririlin.unity.surface
{
    /// <summary>
    /// Subclasses supply AdjustSurfaceLayout and fill surfaceList_. Index 0 is drawn first, so
    /// later surfaces paint over earlier ones.
    /// </summary>
    public abstract class SurfaceManagerBase {
        public abstract void AdjustSurfaceLayout();

        /// <summary>
        /// Static, so SetAutoGLRender changes rendering for every manager. Draw reads it once at
        /// its start.
        /// </summary>
        private static bool autoGLRender_ = false;
        private static bool autoGLRenderClipEnable_ = false;
        /// <summary>
        /// Reused buffer of every surface's components. DoEvents grows it when it is too small and
        /// never shrinks it, and only the first len entries of a pass are meaningful.
        /// </summary>
        private TouchComponent[] components_ = new TouchComponent[0];
        /// <summary>
        /// Each entry holds two opposite corners of a paint rectangle in the first surface's
        /// unscaled units. GetPaintRect turns the pair into x, y, width and height whatever their
        /// order.
        /// </summary>
        private List<UnityEngine.Vector2[]> paintRects_ = new List<UnityEngine.Vector2[]>();
        /// <summary>
        /// Index into paintRects_ of the rectangle being dragged, or -1. currentPaintPoint_ says
        /// which of its two points follows the mouse.
        /// </summary>
        private int currentPaintRect_ = -1;
        private int currentPaintPoint_ = -1;
        /// <summary>
        /// GetBoundingRect returns this very array, so each call overwrites the previous result.
        /// </summary>
        private int[] getBoundingRect_tmp = new int[4];
        /// <summary>
        /// Non-null only while Draw is inside a surface's OnDraw.
        /// </summary>
        private static SurfaceBase currentSurface_ = null;

        protected Vector<SurfaceBase> surfaceList_ = new Vector<SurfaceBase>();
        
        /// <summary>
        /// Lets code running inside OnDraw find the surface being drawn; it is null outside Draw.
        /// </summary>
        public static SurfaceBase CurrentSurface
        {
            get{return currentSurface_;}
        }

        /// <summary>
        /// Returns the manager's own list object, so changes made through it affect dispatch and
        /// drawing.
        /// </summary>
        public Vector<SurfaceBase> GetSurfaceList() {
            return surfaceList_;
        }
        
        /// <summary>
        /// Clears each surface's touch components, from last to first.
        /// </summary>
        public void ClearTouchComponent()
        {
            for (int i = surfaceList_.Size() - 1; i >= 0; i--)
            {
                surfaceList_.ElementAt(i).ClearTouchComponent();
            }
        }

        /// <summary>
        /// Runs one touch pass. Every surface gets DoBegin, then its components are collected and
        /// ProcessTouchDown runs. The collected components are sorted by GetPriority and offered
        /// from the highest down until a DoEvent returns true. DoEnd then runs on every surface in
        /// reverse order. The editor sensor-housing toggle and paint-mode input follow.
        /// </summary>
        public void DoEvents()
        {
            for (int i = 0; i < surfaceList_.Size(); i++)
            {
                surfaceList_.ElementAt(i).DoBegin();
            }

            // 圧死防止
            int len = 0;
            // All components are counted first so the shared buffer can hold them in one piece.
            for (int i = 0; i < surfaceList_.Size(); i++)
            {
                len += surfaceList_.ElementAt(i).GetComponentLength();
            }
            if (components_.Length < len) components_ = new TouchComponent[len];

            int c = 0;
            // Components are copied surface by surface in list order, each surface handling its
            // touch down right after its components are copied.
            for (int i = 0; i < surfaceList_.Size(); i++)
            {
                SurfaceBase surface = surfaceList_.ElementAt(i);
                for (int j = 0; j < surface.GetComponentLength(); j++)
                {
                    components_[c++] = surface.GetComponent(j);
                }
                surface.ProcessTouchDown();
            }

            // Bubble sort into ascending priority. Swapping only on strictly greater keeps equal
            // priorities in collection order, e.g. priorities 2,1,2 become 1,2,2 with the two 2s
            // in their first order.
            for (int i = 0; i < len - 1; i++)
            {
                for (int j = len - 1; j > i; j--)
                {
                    if (components_[j - 1].GetPriority() > components_[j].GetPriority())
                    {
                        TouchComponent tmp = components_[j];
                        components_[j] = components_[j - 1];
                        components_[j - 1] = tmp;
                    }
                }
            }

            // Walking from the end offers the highest priority first, and among equals the one
            // collected last goes first. The first DoEvent returning true stops the rest.
            for (int i = len - 1; i >= 0; i--)
            {
                TouchComponent trg = components_[i];
                if (trg.surface_.DoEvent(trg)) break;
            }

            // DoEnd runs in reverse list order, the opposite of DoBegin.
            for (int i = surfaceList_.Size() - 1; i >= 0; i--)
            {
                surfaceList_.ElementAt(i).DoEnd();
            }

            // Add 23.07.13 : ノッチエディタ上で、左右のノッチ位置の切り替え
            if (Config.UNITY_EDITOR)
            {
                // In the editor, a left click can move the sensor housing to the other side. The
                // click must be within 310 pixels above or below the screen's vertical centre and
                // within 70 pixels of the edge where the housing sits. y is flipped because
                // Unity's mouse origin is bottom-left.
                if (BririlinPlugin.IsBezelless())
                {
                    if (UnityEngine.Input.GetMouseButtonDown(0))
                    {
                        float x = UnityEngine.Input.mousePosition.x;
                        float y = UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y;
                        
                        if (UnityEngine.Screen.height / 2 - 310 <= y && y <= UnityEngine.Screen.height / 2 + 310)
                        {
                            if (BririlinPlugin.GetSensorHousing() == bririlin.unity.type.Alignment.Left  && x < 70)
                                BririlinPlugin.sensorHousingAlignment_ = bririlin.unity.type.Alignment.Right;
                            else if (BririlinPlugin.GetSensorHousing() == bririlin.unity.type.Alignment.Right && x >= UnityEngine.Screen.width - 70)
                                BririlinPlugin.sensorHousingAlignment_ = bririlin.unity.type.Alignment.Left;
                        }
                    }
                }
            }
            
            
            
            
            
            // Paint Mode
            if (surfaceList_.Size() > 0 && IApplication.IsPaintModeEnable())
            {
                // Paint mode acts only while Shift is held; any other frame drops the active
                // rectangle. The mouse is moved into the first surface's unscaled units, with the
                // scale ratio as a percentage. For example, with surface X 100, ratio 200 and
                // mouse x 300, x_ = 200 * 100 / 200 = 100.
                if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftShift) || UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightShift))
                {
                    SurfaceBase surface = surfaceList_.FirstElement();
                    float x_ = (UnityEngine.Input.mousePosition.x - surface.GetX()) * 100 / surface.GetScaleRatio();
                    float y_ = (UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y - surface.GetY()) * 100 / surface.GetScaleRatio();
                    
                    // The clamped x and y keep new and dragged corners on the surface. The
                    // unclamped x_ and y_ are used for handle picking.
                    float x = x_;
                    float y = y_;
                    if (x < 0) x = 0;
                    if (x > surface.GetWidth() * 100 / surface.GetScaleRatio()) x = surface.GetWidth() * 100 / surface.GetScaleRatio();
                    if (y < 0) y = 0;
                    if (y > surface.GetHeight() * 100 / surface.GetScaleRatio()) y = surface.GetHeight() * 100 / surface.GetScaleRatio();
                    
                    if (UnityEngine.Input.GetMouseButtonDown(0))
                    {
                        // Handles are numbered 0 top-left, 1 top-right, 2 bottom-right, 3
                        // bottom-left. Each case rewrites the two stored points so the picked
                        // corner moves and the opposite corner stays fixed. For handle 1, point 1
                        // becomes (right, top) and point 0 becomes (left, bottom).
                        if (GetSelectPaintPoint(x_, y_, out int r, out int p))
                        {
                            currentPaintRect_ = r;
                            int[] rect = GetPaintRect(paintRects_[currentPaintRect_]);
                            if (p == 0)
                            {
                                paintRects_[currentPaintRect_][0].Set(rect[0], rect[1]);
                                paintRects_[currentPaintRect_][1].Set(rect[0]+rect[2], rect[1]+rect[3]);
                                currentPaintPoint_ = 0;
                            }
                            if (p == 1)
                            {
                                paintRects_[currentPaintRect_][0].Set(rect[0], rect[1]+rect[3]);
                                paintRects_[currentPaintRect_][1].Set(rect[0]+rect[2], rect[1]);
                                currentPaintPoint_ = 1;
                            }
                            if (p == 2)
                            {
                                paintRects_[currentPaintRect_][0].Set(rect[0], rect[1]);
                                paintRects_[currentPaintRect_][1].Set(rect[0]+rect[2], rect[1]+rect[3]);
                                currentPaintPoint_ = 1;
                            }
                            if (p == 3)
                            {
                                paintRects_[currentPaintRect_][0].Set(rect[0], rect[1]+rect[3]);
                                paintRects_[currentPaintRect_][1].Set(rect[0]+rect[2], rect[1]);
                                currentPaintPoint_ = 0;
                            }
                        }
                        else
                        {
                            // A click away from every handle starts a new zero-size rectangle at
                            // the cursor, and its second point follows the drag.
                            paintRects_.Add(new UnityEngine.Vector2[]
                                {new UnityEngine.Vector2(x, y), new UnityEngine.Vector2(x, y)});
                            currentPaintRect_ = paintRects_.Count - 1;
                            currentPaintPoint_ = 1;
                        }
                    }
                    else if (UnityEngine.Input.GetMouseButtonDown(1))
                    {
                        // Right click deletes the rectangle being dragged, or the newest one if
                        // none is, then clears the selection.
                        if (paintRects_.Count > 0)
                        {
                            if (currentPaintRect_ != -1)
                            {
                                paintRects_.RemoveAt(currentPaintRect_);
                            }
                            else{
                                paintRects_.RemoveAt(paintRects_.Count - 1);
                            }
                        }
                        currentPaintRect_ = currentPaintPoint_ = -1;
                    }
                    else if (UnityEngine.Input.GetMouseButton(0) && currentPaintRect_ != -1)
                    {
                        // While the left button stays down, the chosen point tracks the clamped
                        // cursor. The rectangle is renormalised only when a handle is picked
                        // again.
                        paintRects_[currentPaintRect_][currentPaintPoint_].x = x;
                        paintRects_[currentPaintRect_][currentPaintPoint_].y = y;
                    }
                    else
                    {
                        currentPaintRect_ = -1;
                    }
                }
                else
                {
                    currentPaintRect_ = -1;
                }
            }
            else
            {
                currentPaintRect_ = -1;
            }
        }

        /// <summary>
        /// Finds the handle nearest to (x, y) across every rectangle within a squared distance of
        /// 36, a radius of 6 units. The limit shrinks to each match, and with &lt;= a later handle
        /// wins a tie. Returns false, with both outputs -1, when none is close enough.
        /// </summary>
        private bool GetSelectPaintPoint(float x, float y, out int rectIndex, out int handleIndex)
        {
            rectIndex = -1;
            handleIndex = -1;
            float dist = 36;
            for (int i = 0; i < paintRects_.Count; i++)
            {
                UnityEngine.Vector2[] p = GetPaintHandlePoint(paintRects_[i]);
                for (int j = 0; j < p.Length; j++)
                {
                    float d1 = x - p[j].x;
                    float d2 = y - p[j].y;
                    float d3 = d1 * d1 + d2 * d2;
                    if (d3 <= dist)
                    {
                        dist = d3;
                        rectIndex = i;
                        handleIndex = j;
                    }
                }
            }
            return rectIndex != -1;
        }

        /// <summary>
        /// Bounding box of the points as {x, y, width, height}. Adding 0.1 before truncating lifts
        /// values just under a whole number. For example, points (3, 5) and (10.95, 20.2) give xmax
        /// 11 and ymax 20, so {3, 5, 8, 15}.
        /// </summary>
        private int[] GetPaintRect(UnityEngine.Vector2[] points)
        {
            float xmin = float.MaxValue;
            float ymin = float.MaxValue;
            float xmax = float.MinValue;
            float ymax = float.MinValue;
            
            foreach (var v in points)
            {
                if (v.x < xmin) xmin = v.x;
                if (v.y < ymin) ymin = v.y;
                if (v.x > xmax) xmax = v.x;
                if (v.y > ymax) ymax = v.y;
            }

            int sx = (int) (xmin + 0.1f);
            int sy = (int) (ymin + 0.1f);
            int wx = (int) (xmax + 0.1f) - sx;
            int wy = (int) (ymax + 0.1f) - sy;

            return new[] {sx, sy, wx, wy};
        }
        
        /// <summary>
        /// Corner positions clockwise from top-left. Left and top sit one unit outside the
        /// rectangle to match the outline Draw places at rect minus 1.
        /// </summary>
        private UnityEngine.Vector2[] GetPaintHandlePoint(UnityEngine.Vector2[] points)
        {
            int[] rect = GetPaintRect(points);

            return new[]
            {
                new UnityEngine.Vector2(rect[0]-1, rect[1]-1),
                new UnityEngine.Vector2(rect[0]+rect[2], rect[1]-1),
                new UnityEngine.Vector2(rect[0]+rect[2], rect[1]+rect[3]),
                new UnityEngine.Vector2(rect[0]-1, rect[1]+rect[3]),
            };
        }

        /// <summary>
        /// Unlocks every buffered TouchOption whose hasCount is zero or less, then lets each
        /// surface begin registering, from last to first.
        /// </summary>
        public void BeginTouchRegist(Graphics g)
        {
            for (int i = 0; i < TouchOption.buffer.Size(); i++)
            {
                TouchOption to = TouchOption.buffer.ElementAt(i);
                if (to.hasCount <= 0) to.Lock = false;
            }
            for (int i = surfaceList_.Size() - 1; i >= 0; i--)
            {
                surfaceList_.ElementAt(i).BeginTouchRegist(g);
            }
        }

        /// <summary>
        /// Ends registration on each surface, last to first, the same order as BeginTouchRegist.
        /// </summary>
        public void EndTouchRegist(Graphics g)
        {
            for (int i = surfaceList_.Size() - 1; i >= 0; i--)
            {
                surfaceList_.ElementAt(i).EndTouchRegist(g);
            }
        }

        /// <summary>
        /// Draws each surface in list order after resetting the renderer, inside a GL render pass
        /// when auto-GL is on. currentSurface_ is set only for the OnDraw call. The finally block
        /// clears it and closes the GL pass even if OnDraw throws. Overlays follow: editor bezel,
        /// paint rectangles, web boxes, time-skip clock.
        /// </summary>
        public virtual void Draw(Graphics g)
        {
            // Captured once per Draw, while the clip flag is read again for each surface.
            bool render = IsAutoGLRender();
            
            for (int i = 0; i < surfaceList_.Size(); i++)
            {
                Profiler.BeginSample(surfaceList_.ElementAt(i).GetType().Name);
                
                g.ResetRender();
                
                if (render) g.BeginGLRender(autoGLRenderClipEnable_);
                
                currentSurface_ = surfaceList_.ElementAt(i);
                try{currentSurface_.OnDraw(g);}
                finally{
                    currentSurface_ = null;
                    if (render) g.EndGLRender();
                }
                
                Profiler.EndSample();
            }
            
            
            // Add Bezel
            if (Config.UNITY_EDITOR && BririlinPlugin.IsBezelless())
            {
                // Editor bezel overlay, drawn at double scale. Top corner anchors appear only in
                // landscape, bottom corners always, plus a side anchor for the sensor housing. The
                // home indicator gets an extra 0.7 scale in portrait. Each push needs its pop.
                int sw = UnityEngine.Screen.width;
                int sh = UnityEngine.Screen.height;
                bririlin.unity.type.Alignment sensorHousingAlignment = BririlinPlugin.GetSensorHousing();
                
                g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(2.0f, 2));
                
                if (sh < sw)
                {
                    R.Library.Kairolib.IPhoneX.DrawAnchor(g, 0, 0, 0, 17);
                    R.Library.Kairolib.IPhoneX.DrawAnchor(g, sw, 0, 2, 20);
                }
                
                R.Library.Kairolib.IPhoneX.DrawAnchor(g, 0, sh, 1, 65);
                R.Library.Kairolib.IPhoneX.DrawAnchor(g, sw, sh, 3, 68);

                if (sensorHousingAlignment == bririlin.unity.type.Alignment.Left)
                {
                    R.Library.Kairolib.IPhoneX.DrawAnchor(g, 0, sh/2 + 0.5f, 4, 33);
                }
                else if (sensorHousingAlignment == bririlin.unity.type.Alignment.Right)
                {
                    R.Library.Kairolib.IPhoneX.DrawAnchor(g, sw, sh/2 + 0.5f, 5, 36);
                }
                
                // Add 23.08.28 : Homeインジケータをぷっくりにわかりやすく。縦画面のみー
                if (sh > sw)
                {
                    g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.7f, 1));
                }
                R.Library.Kairolib.IPhoneX.DrawAnchor(g, sw/2, sh-41, 6, 2);
                if (sh > sw)
                {
                    g.PopMatrix();
                }
                
                g.PopMatrix();
            }

            // Paint Mode
            if (Config.DEBUG && surfaceList_.Size() > 0 && paintRects_.Count > 0 && IApplication.IsPaintModeEnable())
            {
                // Paint-mode overlay in the first surface's unscaled units. The finally block
                // restores scale 100 and clears the render rect so later drawing is neither
                // clipped nor scaled.
                SurfaceBase surface = surfaceList_.FirstElement();
                g.SetRenderRect(surface.GetX(), surface.GetY(), surface.GetWidth(), surface.GetHeight());
                g.Scale(surface.GetScaleRatio());
                try
                {
                    float px_ = (UnityEngine.Input.mousePosition.x - surface.GetX()) * 100 / surface.GetScaleRatio();
                    float py_ = (UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y - surface.GetY()) * 100 / surface.GetScaleRatio();
                    // The picker runs again here only to find which handle the cursor is over, for
                    // highlighting.
                    GetSelectPaintPoint(px_, py_, out int r, out int p);
                    
                    for (int i = 0; i < paintRects_.Count; i++)
                    {
                        int[] rect = GetPaintRect(paintRects_[i]);

                        g.SetColor(255, 0, 0);
                        g.DrawRect2(rect[0]-1, rect[1]-1, rect[2]+2, rect[3]+2);
                        
                        // Handles show only with Shift held, and not on the rectangle being
                        // dragged. The hovered handle turns white only when nothing is being
                        // dragged.
                        if (currentPaintRect_ != i)
                        {
                            if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftShift) || UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightShift))
                            {
                                UnityEngine.Vector2[] p0 = GetPaintHandlePoint(paintRects_[i]);
                                for (int j = 0; j < p0.Length; j++)
                                {
                                    g.SetColor(255, 150, 255);
                                    if (currentPaintRect_ == -1 && r == i && p == j)
                                    {
                                        g.SetColor(255, 255, 255);
                                    }
                                    
                                    g.FillRect(p0[j].x-0.5f, p0[j].y-0.5f, 2, 2);
                                
                                    
                                }
                            }
                        }
                        
                        

                        g.PushFont(6);
                        int charH = g.GetFont().GetHeight();
                        
                        // The origin label sits just above the top-left corner, pushed down to 0
                        // at the top edge. A half-transparent black box behind it keeps it
                        // readable.
                        string info = rect[0] + "," + rect[1];
                        int x_ = rect[0];
                        int y_ = rect[1] - 1 - charH;
                        if (y_ < 0) y_ = 0;
                        g.SetColor(0, 0, 0, 150);
                        g.FillRect(x_-0.5f, y_-0.5f, g.StringWidth(info)+1, charH+1);
                        g.SetColor(255, 255, 255);
                        g.DrawString(info, x_, y_);
                        
                        // The size label is right-aligned to the bottom-right corner. It moves up
                        // if it would pass the surface's bottom in unscaled units.
                        info = rect[2] + "x" + rect[3];
                        x_ = rect[0] + rect[2] - g.StringWidth(info);
                        y_ = rect[1] + rect[3] + 1;
                        if (y_ + charH > surface.GetHeight() * 100 / surface.GetScaleRatio())
                        {
                            y_ = (int) (surface.GetHeight() * 100 / surface.GetScaleRatio() - charH);
                        }
                        g.SetColor(0, 0, 0, 150);
                        g.FillRect(x_-0.5f, y_-0.5f, g.StringWidth(info)+1, charH+1);
                        g.SetColor(255, 255, 255);
                        g.DrawString(info, x_, y_);
                        
                        g.PopFont();

                    }
                }
                finally
                {
                    g.Scale(100);
                    g.ClearRenderRect();
                }
                
            }

            // Webビューの描画
            if (WebBox.WebList.Count > 0)
            {
                // Each web box gets a placeholder over its display rect, or the whole canvas when
                // fullscreen. It is a loading animation, a failure cross, or, in the editor, a
                // fill coloured by its dictionary key.
                foreach (KeyValuePair<int, WebBox> item in WebBox.WebList)
                {
                    WebBox box = item.Value;
                    
                    if (box != null)
                    {
                        bririlin.unity.ui.Canvas can = bririlin.unity.ui.Canvas.GetInstance();
                        bririlin.unity.type.Rect r = box.DisplayRect;
                        if (box.Fullscreen)
                        {
                            r = new bririlin.unity.type.Rect(0, 0, can.GetWidth(), can.GetHeight());
                        }
                        
                        // 16 プログレスが有効/ロード中ならローディング
                        if (box.ShowProgress && box.LoadingState == WebBox.LoadingStates.Loading) {

                            // 背景を白で塗る
                            g.SetColor(255, 255, 255);
                            g.FillRect(r.X, r.Y, r.Width, r.Height);

                            bririlin.unity.type.Rect lar = R.Library.Kairolib.ConnectingAnim.GetBRect();
                            // Percent scale that fits the animation in the box; only shrinking is
                            // applied. A 100x300 box with a 200x150 animation gives min(50, 200) =
                            // 50, so it is drawn at 0.5.
                            int min = System.Math.Min(r.Width * 100 / lar.Width, r.Height * 100 / lar.Height);
                            if(min < 100){
                                g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary((min / 100f), (min / 100f), 0, 0));
                            }
                            // アニメーションを描画
                            R.Library.Kairolib.DrawConnectingAnim(g, r.X + r.Width / 2, r.Y + r.Height / 2, false);

                            if(min < 100){
                                g.PopMatrix();
                            }
                        }
                        
                        // 16 プログレスが有効でなおかつ、失敗していたら
                        else if(box.ShowProgress && box.LoadingState == WebBox.LoadingStates.Failure) {
                            // 背景を赤で塗る
                            g.SetColor(255, 0, 0);
                            // Red border, white inside, and a red cross from corner to corner.
                            g.FillRect(r.X, r.Y, r.Width, r.Height);
                            g.SetColor(255, 255, 255);
                            g.FillRect(r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);

                            g.SetColor(255, 0, 0);
                            g.DrawLine(r.X, r.Y, r.X + r.Width - 1, r.Y + r.Height - 1, 1);
                            g.DrawLine(r.X + r.Width - 1, r.Y, r.X, r.Y + r.Height - 1, 1);
                        }
                        else if (Config.UNITY_EDITOR && box.Visible())
                        {
                            g.SetColor(item.Key);
                            g.FillRect(r.X, r.Y, r.Width, r.Height);
                        }
                    }
                }
            }
            
            // During time skip, a box centred in the first surface's game area shows the time
            // since timeSkipBeginTime_. The text is right-aligned and vertically centred, and
            // scale and render rect are restored afterwards.
            if (Canvas.GetInstance().IsTimeSkip())
            {
                if (surfaceList_.Size() > 0)
                {
                    SurfaceBase surface = surfaceList_.FirstElement();
                    g.SetRenderRect(surface.GetX(), surface.GetY(), surface.GetWidth(), surface.GetHeight());
                    g.Scale(surface.GetScaleRatio());
                    try
                    {
                        int w = 80;
                        int h = 14;
                        int x = surface.GetGameWidth()/2 - w/2;
                        int y = surface.GetGameHeight()/2 - h/2;
                        g.SetColor(255, 0, 0);
                        g.DrawRect2(x-1, y-1, w+2, h+2);
                        g.SetColor(0, 0, 0, 128);
                        g.FillRect(x, y, w, h);
                        g.SetColor(255, 255, 255);
                        g.DrawString(TimeUtil.GetTimeDigital(TimeUtil.GetTimeMillis() - Canvas.GetInstance().timeSkipBeginTime_, true, true), x+w-5, y+h/2, bririlin.unity.ui.Graphics.RIGHT|bririlin.unity.ui.Graphics.VCENTER);
                    }
                    finally
                    {
                        g.Scale(100);
                        g.ClearRenderRect();
                    }
                }
            }
        }

        /// <summary>
        /// Union of all surface rectangles as {x, y, width, height}, or all zeros with no surfaces.
        /// Surfaces at (0,0,100,50) and (80,40,60,60) give {0, 0, 140, 100}. The array is shared
        /// between calls, so callers must copy it to keep it.
        /// </summary>
        public int[] GetBoundingRect()
        {
            int[] v = getBoundingRect_tmp;
            if (surfaceList_.Size() == 0)
            {
                v[0] = v[1] = v[2] = v[3] = 0;
                return v;
            }

            int minX = int.MaxValue;
            int maxX = int.MinValue;
            int minY = int.MaxValue;
            int maxY = int.MinValue;

            for (int i = 0; i < surfaceList_.Size(); i++)
            {
                SurfaceBase surface = surfaceList_.ElementAt(i);
                if (surface.GetX() < minX) minX = surface.GetX();
                if (surface.GetY() < minY) minY = surface.GetY();
                if (surface.GetX() + surface.GetWidth() > maxX) maxX = surface.GetX() + surface.GetWidth();
                if (surface.GetY() + surface.GetHeight() > maxY) maxY = surface.GetY() + surface.GetHeight();
            }

            v[0] = minX;
            v[1] = minY;
            v[2] = maxX - minX;
            v[3] = maxY - minY;
            return v;
        }
        
        /// <summary>
        /// Both screen rotation checks do nothing.
        /// </summary>
        public void CheckScreenRotation(){}
        public void CheckScreenRotation(bool skip){}

        /// <summary>
        /// Debug overlay of touch areas, each surface's components drawn from last to first.
        /// Component rectangles are in game units, scaled by the percent ratio and offset by the
        /// surface origin. Each is filled cyan in a blend mode and outlined in red, one pixel
        /// smaller so the outline lies inside the fill.
        /// </summary>
        public virtual void DrawComponents(Graphics g)
        {
            for (int i = 0; i < surfaceList_.Size(); i++)
            {
                SurfaceBase surface = surfaceList_.ElementAt(i);
                double scale = surface.GetScaleRatio() / 100.0;
                for (int j = surface.GetComponentLength() - 1; j >= 0; j--)
                {
                    TouchComponent comp = surface.GetComponent(j);
                    g.SetColor(0, 255, 255);
                    g.SetRenderMode(1, 32, 223);
                    g.FillRect(surface.GetX() + (int) (comp.x * scale), surface.GetY() + (int) (comp.y * scale), (int) (comp.width * scale), (int) (comp.height * scale));
                    g.SetRenderMode();
                    g.SetColor(255, 0, 0);
                    g.DrawRect(surface.GetX() + (int) (comp.x * scale), surface.GetY() + (int) (comp.y * scale), (int) (comp.width * scale) - 1, (int) (comp.height * scale) - 1);
                }
            }
        }

        /// <summary>
        /// Key events go to every surface from last to first, and no surface can stop the others.
        /// </summary>
        public void OnKeyDown(int key)
        {
            for (int i = surfaceList_.Size() - 1; i >= 0; i--)
            {
                SurfaceBase surface = surfaceList_.ElementAt(i);
                surface.OnKeyDown(key);
            }
        }

        public void OnKeyUp(int key)
        {
            for (int i = surfaceList_.Size() - 1; i >= 0; i--)
            {
                SurfaceBase surface = surfaceList_.ElementAt(i);
                surface.OnKeyUp(key);
            }
        }

        public void OnKeyDown(int keyCode, KeyEvent evt)
        {
            for (int i = surfaceList_.Size() - 1; i >= 0; i--)
            {
                SurfaceBase surface = surfaceList_.ElementAt(i);
                surface.OnKeyDown(keyCode, evt);
            }
        }

        public void OnKeyUp(int keyCode, KeyEvent evt)
        {
            for (int i = surfaceList_.Size() - 1; i >= 0; i--)
            {
                SurfaceBase surface = surfaceList_.ElementAt(i);
                surface.OnKeyUp(keyCode, evt);
            }
        }
        
        // 0921 : android側と同じにしたいので
        public void DisposeRotatingBuffer(){}
        /// <summary>
        /// Rotation queries return fixed answers: CheckRotatingBuffer false, CheckNativeRotation
        /// true, IsRotating false.
        /// </summary>
        public bool CheckRotatingBuffer()
        {
            return false;
        }

        public bool CheckNativeRotation()
        {
            return true;
        }

        public bool IsRotating()
        {
            return false;
        }

        /// <summary>
        /// clipEnable defaults to true and is passed to BeginGLRender for every surface while
        /// auto-GL is on.
        /// </summary>
        public static void SetAutoGLRender(bool use, bool clipEnable = true)
        {
            autoGLRender_ = use;
            autoGLRenderClipEnable_ = clipEnable;
        }
        
        public static bool IsAutoGLRender()
        {
            return autoGLRender_;
        }
    }
}
