/*
 * Draws menu highlights, speech balloons and their tails. It also keeps per-list tables of
 * drawable objects, sorts them by depth and offers a few sorting, polygon and layout helpers.
 * Several methods return a shared array field (drawCommand_tmp, drawSelect_tmp,
 * drawFukidashiWindow_result, getEvenlyDivisionArea_tmp_) that the next call of the same method
 * overwrites, so callers must copy values they keep. For an object list the calls run
 * ClearZSortObjects, then InsertGameObject for each object, then Zsort, then DrawZSortObjects.
 * These share gameObjects_, gameObjectSize_ and the gameObjectDepth_ key array.
 */
namespace main {
public partial class AppData : bririlin.unity.ui.SaveRecorder
{
    /// <summary>
    /// Forwards with COLOR_COMMAND_TEXT as the text color used while the entry is highlighted.
    /// </summary>
    public int[] DrawCommand(bririlin.unity.ui.Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, bririlin.unity.form.FormBase form, int frame) {
        return DrawCommand(g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_COMMAND_TEXT);
    }
    /// <summary>
    /// Measures str with the current font and places it with GetAnchorPosition. The returned
    /// rectangle pads the text by margin on each side and by 1 pixel above and below. For example,
    /// text 50 wide and 12 high at (100,20) with margin 4 gives [96,19,58,14].
    /// </summary>
    public int[] DrawCommand(bririlin.unity.ui.Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, bririlin.unity.form.FormBase form, int frame, int selectTextColor) {
        bririlin.unity.ui.Font font = g.GetFont(null);
        int width = font.StringWidth(str);
        int height = font.GetHeight();
        int[] pos = bririlin.unity.ui.Graphics.GetAnchorPosition(x, y, width, height, anchor);
        // work
        int prevColor = g.GetColor();
        // cursor
        if (active && IsTopForm(form)) {
            g.SetColor(COLOR_COMMAND_BG);
            g.FillRect(pos[0] - margin, pos[1] - 1, width + margin * 2, height + 2);
            // The highlight text color replaces the current color only when that color is not gray
            // (128,128,128), so a caller-set gray stays gray even when highlighted.
            if (prevColor != bririlin.unity.ui.Graphics.GetColorOfRGB(128, 128, 128)) {
                prevColor = selectTextColor;
            }
        }
        // The graphics color is not restored afterwards; it stays at the chosen text color when
        // the method returns.
        g.SetColor(prevColor);
        g.DrawString(str, pos[0], pos[1]);
        if (cursor && IsTopForm(form)) {
            // The caret sits 7 pixels right of the padded box and 6 pixels below the text top.
            // frame modulo the frame count of set 1 loops its animation.
            resCom_.DrawSeb(g, pos[0] + width + margin + 7, pos[1] + 6, 1, frame % resCom_.seb[1].GetMaxFrame());
        }
        // result
        drawCommand_tmp[0] = pos[0] - margin;
        drawCommand_tmp[1] = pos[1] - 1;
        drawCommand_tmp[2] = width + margin * 2;
        drawCommand_tmp[3] = height + 2;
        return drawCommand_tmp;
    }
    /// <summary>
    /// Fixed-width variant: the box spans x to x+w whatever the text width. Anchor bit 2 or 4 moves
    /// the text point to the middle or right end of w, and bit 32 or 64 moves it down by half or
    /// all of the font height. Unlike the variant above, the background here depends only on
    /// active, not on IsTopForm.
    /// </summary>
    public int[] DrawCommand(bririlin.unity.ui.Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor, bririlin.unity.form.FormBase form, int frame) {
        bririlin.unity.ui.Font font = g.GetFont(null);
        int height = font.GetHeight();
        int textX = x;
        int textY = y;
        // text
        if ((anchor & 2) != 0) {
            // horizontal
            textX += w / 2;
        } else if ((anchor & 4) != 0) {
            // horizontal
            textX += w;
        }
        // For example, a height of 12 with bit 32 set gives textY = y + 6.
        if ((anchor & 32) != 0) {
            // vertical
            textY += height / 2;
        } else if ((anchor & 64) != 0) {
            // vertical
            textY += height;
        }
        // work
        int prevColor = g.GetColor();
        // cursor
        if (active) {
            g.SetColor(COLOR_COMMAND_BG);
            g.FillRect(x, y - 1, w, height + 2);
            if (prevColor != bririlin.unity.ui.Graphics.GetColorOfRGB(128, 128, 128)) {
                prevColor = COLOR_COMMAND_TEXT;
            }
        }
        g.SetColor(prevColor);
        // The anchor is passed on, so the shifted textX/textY is the anchor point for the string.
        g.DrawString(str, textX, textY, anchor);
        if (cursor && IsTopForm(form)) {
            int curX = x + w + 7;
            // caret
            int curType = 1;
            // If the caret would land left of x=120, it moves to the left side of the box and uses
            // set 2 instead of 1. For example, x=20 and w=80 give 107, so the caret goes to 13
            // with type 2.
            if (curX < 120) {
                curX = x - 7;
                curType = 2;
            }
            resCom_.DrawSeb(g, curX, y + 6, curType, frame % resCom_.seb[curType].GetMaxFrame());
        }
        // result
        drawCommand_tmp[0] = x;
        // The returned top is textY-1 while the fill used y-1, so the two differ when a vertical
        // anchor bit is set.
        drawCommand_tmp[1] = textY - 1;
        drawCommand_tmp[2] = w;
        drawCommand_tmp[3] = height + 2;
        return drawCommand_tmp;
    }
    /// <summary>
    /// Forwards with COLOR_SELECT_TEXT as the highlight text color.
    /// </summary>
    public int[] DrawSelect(bririlin.unity.ui.Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, bririlin.unity.form.FormBase form, int frame) {
        return DrawSelect(g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_SELECT_TEXT);
    }
    /// <summary>
    /// Same steps as the measured DrawCommand, but with COLOR_SELECT_BG and the drawSelect_tmp
    /// result array.
    /// </summary>
    public int[] DrawSelect(bririlin.unity.ui.Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, bririlin.unity.form.FormBase form, int frame, int selectTextColor) {
        bririlin.unity.ui.Font font = g.GetFont(null);
        int width = font.StringWidth(str);
        int height = font.GetHeight();
        int[] pos = bririlin.unity.ui.Graphics.GetAnchorPosition(x, y, width, height, anchor);
        // work
        int prevColor = g.GetColor();
        // cursor
        if (active && IsTopForm(form)) {
            g.SetColor(COLOR_SELECT_BG);
            g.FillRect(pos[0] - margin, pos[1] - 1, width + margin * 2, height + 2);
            if (prevColor != bririlin.unity.ui.Graphics.GetColorOfRGB(128, 128, 128)) {
                prevColor = selectTextColor;
            }
        }
        g.SetColor(prevColor);
        g.DrawString(str, pos[0], pos[1]);
        if (cursor && IsTopForm(form)) {
            resCom_.DrawSeb(g, pos[0] + width + margin + 7, pos[1] + 6, 1, frame % resCom_.seb[1].GetMaxFrame());
        }
        // result
        drawSelect_tmp[0] = pos[0] - margin;
        drawSelect_tmp[1] = pos[1] - 1;
        drawSelect_tmp[2] = width + margin * 2;
        drawSelect_tmp[3] = height + 2;
        return drawSelect_tmp;
    }
    /// <summary>
    /// Fixed-width select variant: the string goes through DrawText across width w from x. The
    /// caret is always drawn right of the box with set 1.
    /// </summary>
    public int[] DrawSelect(bririlin.unity.ui.Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor, bririlin.unity.form.FormBase form, int frame) {
        // set font
        bririlin.unity.ui.Font font = g.GetFont(null);
        int height = font.GetHeight();
        // calc position
        int textX = x;
        int textY = y;
        // text
        if ((anchor & 2) != 0) {
            // horizontal
            textX += w / 2;
        } else if ((anchor & 4) != 0) {
            // horizontal
            textX += w;
        }
        if ((anchor & 32) != 0) {
            // vertical
            textY += height / 2;
        } else if ((anchor & 64) != 0) {
            // vertical
            textY += height;
        }
        // work
        int prevColor = g.GetColor();
        // cursor
        if (active) {
            g.SetColor(COLOR_SELECT_BG);
            g.FillRect(x, y - 1, w, height + 2);
            if (prevColor != bririlin.unity.ui.Graphics.GetColorOfRGB(128, 128, 128)) {
                prevColor = COLOR_SELECT_TEXT;
            }
        }
        g.SetColor(prevColor);
        g.DrawText(str, x, textY, w, anchor);
        if (cursor && IsTopForm(form)) {
            resCom_.DrawSeb(g, x + w + 7, y + 6, 1, frame % resCom_.seb[1].GetMaxFrame());
        }
        // result
        drawSelect_tmp[0] = x;
        drawSelect_tmp[1] = textY - 1;
        drawSelect_tmp[2] = w;
        drawSelect_tmp[3] = height + 2;
        return drawSelect_tmp;
    }
    /// <summary>
    /// Adds add to slot [type][index] of every entry in recordReports_, so all entries get the same
    /// increment.
    /// </summary>
    public void AddReport(int type, int index, int add) {
        for (int item = 0; item < recordReports_.Length; item++) {
            recordReports_[item][type][index] += add;
        }
    }
    /// <summary>
    /// In-place ascending bubble sort. Each pass walks from the end toward i and carries the
    /// smallest remaining value down to index i, so [3,1,2] becomes [1,2,3]. Swapping only on a
    /// strict greater-than keeps equal values in their order.
    /// </summary>
    public static void Sort(int[] list) {
        for (int i = 0; i < list.Length - 1; i++) {
            for (int j = list.Length - 1;j > i; j--) {
                if (list[j - 1] > list[j]) {
                    // swap
                    int tmp = list[j];
                    list[j] = list[j - 1];
                    list[j - 1] = tmp;
                }
            }
        }
    }
    /// <summary>
    /// Uses the current value of GetTime().
    /// </summary>
    public bool CheckNightTime() {
        return CheckNightTime(GetTime());
    }
    public bool CheckNightTime(int time) {
        return false;
    }
    /// <summary>
    /// Counts signed crossings of a ray from (x,y) toward increasing x with the polygon edges. The
    /// last edge closes back to aPoint[0] through the modulo index. A nonzero sum means inside.
    /// Each point is read as [x,y], and aPoint needs at least one point.
    /// </summary>
    internal bool CheckPointInPolygon(int x, int y, int[][] aPoint) {
        // X軸に平行な半直線と多角形の辺の交点の数（交点の重みを加える）
        int cCnt = 0;
        // 辺のLoop
        int[] p = aPoint[0];
        // The <= flags of the current vertex are cached and handed on as the previous vertex's
        // flags at the end of the loop, so each vertex is compared once.
        bool p_x_check = x <= p[0];
        bool p_y_check = y <= p[1];
        for (int i = 1; i < aPoint.Length + 1; i++) {
            // 後の点
            int[] p2 = aPoint[i % aPoint.Length];
            bool p2_x_check = x <= p2[0];
            bool p2_y_check = y <= p2[1];
            // Y軸方向において、点が2点の間にあるか判定する
            if (p_y_check != p2_y_check) {
                // If both endpoints are to the right, the edge surely crosses; if both are to the
                // left, it cannot. Otherwise the edge's x at height y is found by integer
                // interpolation (the divisor is nonzero because the endpoints straddle y) and
                // compared with x.
                if (p_x_check == p2_x_check) {
                    if (p_x_check) {
                        // The sign follows the edge direction, so crossings by edges running
                        // opposite ways cancel out.
                        cCnt += (p_y_check) ?  - 1 : 1;
                    }
                } else if (x <= p[0] + ((p2[0] - p[0]) * (y - p[1])) / (p2[1] - p[1])) {
                    // 点と線の当たり判定
                    cCnt += (p_y_check) ?  - 1 : 1;
                }
            }
            p = p2;
            p_x_check = p2_x_check;
            p_y_check = p2_y_check;
        }
        // 重みが残らなければ外部・重みが残れば内部
        return (0 != cCnt);
    }
    /// <summary>
    /// Defaults to drawing the tail.
    /// </summary>
    public int[] DrawFukidashiWindow(bririlin.unity.ui.Graphics g, float x, float y, int width) {
        return DrawFukidashiWindow(g, x, y, width, true);
    }
    public int[] DrawFukidashiWindow(bririlin.unity.ui.Graphics g, float x, float y, int width, bool tail) {
        // A vw of 0 turns off the horizontal clamping.
        return DrawFukidashiWindow(g, x, y, width, tail, 0.0f, 0);
    }
    public int[] DrawFukidashiWindow(bririlin.unity.ui.Graphics g, float x, float y, int width, bool tail, float vx, int vw) {
        // The tail defaults to the balloon's center x.
        return DrawFukidashiWindow(g, x, y, width, tail, vx, vw, x);
    }
    /// <summary>
    /// Draws a balloon frame centered on x. The left cap is frame 0, the right cap frame 1, the
    /// body is frame 2 tiled between them, and the tail is frame 3 at fukiX. Returns [left, y-15,
    /// width, 12] in a shared array.
    /// </summary>
    public int[] DrawFukidashiWindow(bririlin.unity.ui.Graphics g, float x, float y, int width, bool tail, float vx, int vw, float fukiX) {
        // ローカル座標用
        if (g.CheckLocalMatrix()) {
            // 原点の移動分
            bririlin.unity.ui.Matrix pushMatrix = bririlin.unity.ui.Matrix.Translate(x, y);
            g.PushMatrix(pushMatrix);
            x = 0.0f;
            y = 0.0f;
        }
        int _width = width;
        // Rounds the width up to even and adds 4: 51 becomes 56 and 50 becomes 54.
        _width += _width % 2 + 4;
        // Keeps the frame inside the range vx..vx+vw shrunk by 6 on each side. For example, vx=0
        // and vw=240 allow 6..234, so width 56 at x=10 moves x to 34.
        if (vw != 0) {
            vx += 6.0f;
            vw -= 12;
            if (x - _width / 2 < vx) {
                x = vx + _width / 2;
            }
            if (x + _width / 2 > vx + vw) {
                x = vx + vw - _width / 2;
            }
        }
        int[] result = drawFukidashiWindow_result;
        result[0] = unchecked((int)(x - _width / 2));
        result[1] = unchecked((int)(y - 15));
        result[2] = _width;
        result[3] = 12;
        resCom_.DrawSeb(g, x - (_width / 2), y, 3, 0);
        resCom_.DrawSeb(g, x + (_width / 2), y, 3, 1);
        // Element 4 of the sprite area is the tile step. The last tile is cut to the remaining
        // width, so 56 with 16-wide tiles draws 16, 16, 16 and 8.
        int[] aSpriteArea = resCom_.seb[3].GetSprite(2, 0);
        for (int i = 0; i < _width; ) {
            int t = aSpriteArea[4];
            if (i + t > _width) {
                t = _width - i;
            }
            g.DrawImage(resCom_.img[aSpriteArea[1]], x - (_width / 2) + i + aSpriteArea[6], y + aSpriteArea[7], aSpriteArea[2], aSpriteArea[3], t, aSpriteArea[5]);
            i += t;
        }
        // 先
        if (tail) {
            resCom_.DrawSeb(g, fukiX, y, 3, 3);
        }
        // ローカル座標用
        if (g.CheckLocalMatrix()) {
            g.PopMatrix();
        }
        return result;
    }
    /// <summary>
    /// Draws the frame, then the string twice at the frame's center: a (208,64,65) copy one pixel
    /// lower, then red when warn is set and green otherwise.
    /// </summary>
    public void DrawFukidashiWindow2(bririlin.unity.ui.Graphics g, int x, int y, int width, bool tail, int fukiX, string str, bool warn) {
        DrawFukidashiWindow2(g, x, y, width, tail, fukiX);
        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(208, 64, 65));
        g.DrawString(str, x + (width / 2), y - 15 + 1,  - 1 + 3);
        if (warn) {
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 55, 75));
        } else {
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(55, 164, 75));
        }
        g.DrawString(str, x + (width / 2), y - 15,  - 1 + 3);
    }
    /// <summary>
    /// Here x is the left edge rather than the center. The width is not evened, no local matrix is
    /// pushed and no rectangle is returned.
    /// </summary>
    public void DrawFukidashiWindow2(bririlin.unity.ui.Graphics g, int x, int y, int width, bool tail, int fukiX) {
        int _width = width;
        resCom_.DrawSeb(g, x, y, 3, 0);
        resCom_.DrawSeb(g, x + _width, y, 3, 1);
        int[] aSpriteArea = resCom_.seb[3].GetSprite(2, 0);
        for (int i = 0; i < _width; ) {
            int t = aSpriteArea[4];
            if (i + t > _width) {
                t = _width - i;
            }
            g.DrawImage(resCom_.img[aSpriteArea[1]], x + i + aSpriteArea[6], y + aSpriteArea[7], aSpriteArea[2], aSpriteArea[3], t, aSpriteArea[5]);
            i += t;
        }
        // 先
        if (tail) {
            resCom_.DrawSeb(g, fukiX, y, 3, 3);
        }
    }
    /// <summary>
    /// Returns the animated y for a balloon type read from FUKIDASHIPARAM; ids past FUKIDASHITEXT
    /// keep y. With type 1 the balloon lifts 1 pixel for ticks 4-7 and 12-15 and then stays still.
    /// Type 4 repeats that pattern forever. Types 2 and 3 shift up or down by Graph.Easing over
    /// time.
    /// </summary>
    public float GetFukidashiY(float y, int fukidashiId, int time) {
        if (fukidashiId >= FUKIDASHITEXT.Length) {
            return y;
        }
        int type = FUKIDASHIPARAM[fukidashiId][FUKIDASHIPARAM_TYPE];
        float fukiY = y;
        if (type == 1) {
            if (time < 16) {
                fukiY = (y - (time / 4) % 2);
            }
        } else if (type == 2) {
            fukiY = (y - bririlin.unity.graph.Graph.Easing(0, 3, 3, time, 0));
        } else if (type == 3) {
            fukiY = (y + bririlin.unity.graph.Graph.Easing(0, 3, 3, time, 0));
        } else if (type == 4) {
            fukiY = (y - (time / 4) % 2);
        }
        return fukiY;
    }
    public void DrawFukidashi(bririlin.unity.ui.Graphics g, float x, float y, int fukidashiId, int time) {
        DrawFukidashi(g, x, y, fukidashiId, time, false);
    }
    /// <summary>
    /// Ids past FUKIDASHITEXT draw nothing. A null text draws sprite frame fukidashiId from set 4.
    /// Otherwise the text is localized, trimmed and drawn in a Balloon, in red for WARN 1, blue for
    /// WARN 2, or the Balloon's own color.
    /// </summary>
    public void DrawFukidashi(bririlin.unity.ui.Graphics g, float x, float y, int fukidashiId, int time, bool clamp) {
        if (fukidashiId >= FUKIDASHITEXT.Length) {
            return;
        }
        int type = FUKIDASHIPARAM[fukidashiId][FUKIDASHIPARAM_TYPE];
        float fukiY = GetFukidashiY(y, fukidashiId, time);
        // With debugFuki the sprite image is drawn as well, 20 pixels higher.
        if (debugFuki) {
            DrawFukidashiImage(g, x, fukiY - 20, fukidashiId, time, clamp);
        }
        string text = FUKIDASHITEXT[fukidashiId];
        if (text == null) {
            DrawFukidashiImage(g, x, fukiY, fukidashiId, time, clamp);
        } else {
            string talk = bririlin.unity.util.Language.LT(text).Trim();
            bririlin.unity.ui.Balloon balloon = new bririlin.unity.ui.Balloon(talk, -15972869);
            if (FUKIDASHIPARAM[fukidashiId][FUKIDASHIPARAM_WARN] == 1) {
                balloon.TextColor = bririlin.unity.ui.Graphics.GetColorOfRGB(255, 55, 75);
            } else if (FUKIDASHIPARAM[fukidashiId][FUKIDASHIPARAM_WARN] == 2) {
                balloon.TextColor = bririlin.unity.ui.Graphics.GetColorOfRGB(55, 75, 255);
            }
            balloon.Draw(g, x, fukiY);
        }
    }
    /// <summary>
    /// With clamp, moves the point so the sprite's bounding rectangle stays within 0..240 on both
    /// axes. For example, rect x -30 and width 60 at x=10 give -20 &lt; 0, so x becomes 30.
    /// </summary>
    public void DrawFukidashiImage(bririlin.unity.ui.Graphics g, float x, float y, int fukidashiId, int time, bool clamp) {
        if (clamp) {
            short[] rect = resCom_.seb[4].GetBoundingRect(fukidashiId);
            if (x + rect[0] < 0) {
                x =  - rect[0];
            }
            if (x + rect[0] + rect[2] > 240) {
                x = 240 - (rect[0] + rect[2]);
            }
            if (y + rect[1] < 0) {
                y =  - rect[1];
            }
            if (y + rect[1] + rect[3] > 240) {
                y = 240 - (rect[1] + rect[3]);
            }
        }
        resCom_.DrawSeb(g, x, y, 4, fukidashiId);
    }
    /// <summary>
    /// True when src's priority is at least dest's. Priority is -1 for -1 and 0 for any other id,
    /// so equal ids pass and only -1 loses to a real id.
    /// </summary>
    public bool CheckFukidashiPriority(int src, int dest) {
        return (GetFukidashiPriority(src) >= GetFukidashiPriority(dest));
    }
    public int GetFukidashiPriority(int fukidashi) {
        if (fukidashi == -1) {
            return -1;
        }
        return 0;
    }
    /// <summary>
    /// left and right only matter for the debug image; the Balloon is drawn at (x,y).
    /// </summary>
    public void DrawVariableFukidashi(bririlin.unity.ui.Graphics g, int x, int y, int left, int right, string msg) {
        if (debugFuki) {
            DrawVariableFukidashiImage(g, x, y - 24, left, right, msg);
        }
        bririlin.unity.ui.Balloon balloon = new bririlin.unity.ui.Balloon(msg, -15972869);
        balloon.TextColor = bririlin.unity.ui.Graphics.GetColorOfRGB(34, 78, 87);
        balloon.Draw(g, x, y);
    }
    /// <summary>
    /// Tiles the body between left and right, puts the caps at those edges and the tail at x, then
    /// draws a shadowed label at the middle.
    /// </summary>
    public void DrawVariableFukidashiImage(bririlin.unity.ui.Graphics g, int x, int y, int left, int right, string msg) {
        resCom_.DrawSeb(g, left, y, 3, 0);
        resCom_.DrawSeb(g, right, y, 3, 1);
        int[] aSpriteArea = resCom_.seb[3].GetSprite(2, 0);
        int s = right - left;
        for (int i = 0; i < s; ) {
            int t = aSpriteArea[4];
            if (i + t > s) {
                t = s - i;
            }
            g.DrawImage(resCom_.img[aSpriteArea[1]], left + i, y + aSpriteArea[7], aSpriteArea[2], aSpriteArea[3], t, aSpriteArea[5]);
            i += t;
        }
        resCom_.DrawSeb(g, x, y, 3, 3);
        // text
        g.SetColor(208, 64, 65);
        g.DrawString(msg, left + ((right - left) / 2), y - 15 + 1,  - 1 + 3);
        g.SetColor(34, 78, 87);
        g.DrawString(msg, left + ((right - left) / 2), y - 15,  - 1 + 3);
    }
    /// <summary>
    /// Splits left..right into max equal slots with padding between them and returns [start, end,
    /// center] of slot index, after passing index through ClampMax with max-1. For example, 0..100
    /// with padding 10 and max 3 gives a width of 26.67, and index 1 gives [36, 63, 49]. The 0.1
    /// keeps float results just under an integer from truncating one lower.
    /// </summary>
    public int[] GetEvenlyDivisionArea(int left, int right, int padding, int index, int max) {
        index = ClampMax(index, max - 1);
        if (max == 1) {
            getEvenlyDivisionArea_tmp_[0] = left;
            getEvenlyDivisionArea_tmp_[1] = right;
        } else {
            float width = (right - left - padding * (max - 1)) / ((float)max);
            getEvenlyDivisionArea_tmp_[0] = left + (int)(index * (width + padding) + 0.1f);
            getEvenlyDivisionArea_tmp_[1] = left + (int)(index * (width + padding) + width + 0.1f);
        }
        getEvenlyDivisionArea_tmp_[2] = getEvenlyDivisionArea_tmp_[0] + (getEvenlyDivisionArea_tmp_[1] - getEvenlyDivisionArea_tmp_[0]) / 2;
        return getEvenlyDivisionArea_tmp_;
    }
    /// <summary>
    /// Same pass structure as Sort but swaps on less-than, giving descending order.
    /// </summary>
    public void BubbleSort(int[] list) {
        for (int i = 0; i < list.Length - 1; i++) {
            for (int j = list.Length - 1;j > i; j--) {
                if (list[j - 1] < list[j]) {
                    // swap
                    int tmp = list[j];
                    list[j] = list[j - 1];
                    list[j - 1] = tmp;
                }
            }
        }
    }
    /// <summary>
    /// Clears lists 0 to 4.
    /// </summary>
    public void ClearZSortObjects() {
        for (int item = 0; item < 5; item++) {
            ClearZSortObjects(item);
        }
    }
    /// <summary>
    /// Setting the count to 0 keeps the row arrays for reuse. Each argument slot is nulled before
    /// RemoveAllElementsKeep so the vector holds no stale objects; the vector is created the first
    /// time it is missing.
    /// </summary>
    public void ClearZSortObjects(int listId) {
        gameObjectSize_[listId] = 0;
        zext.ZExtension.Clear(listId);
        if (null == gameObjectArguments_[listId]) {
            gameObjectArguments_[listId] = new bririlin.unity.util.FastVector();
        }
        for (int i = 0; i < gameObjectArguments_[listId].Size(); i++) {
            gameObjectArguments_[listId].SetElementAt(null, i);
        }
        gameObjectArguments_[listId].RemoveAllElementsKeep();
    }
    public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y) {
        return InsertGameObject(zlist, type, id, depth, seb, frame, x, y, 0, - 1, 100, 100, 0.0f);
    }
    public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag) {
        return InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, - 1, 100, 100, 0.0f);
    }
    public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer) {
        return InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, layer, 100, 100, 0.0f);
    }
    public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int scaleX, int scaleY, float rotate) {
        return InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, layer, scaleX, scaleY, rotate, 0, 0);
    }
    public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int scaleX, int scaleY, float rotate, int localX, int localY) {
        return InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, layer, scaleX, scaleY, rotate, localX, localY, 255, 0);
    }
    /// <summary>
    /// Writes the next free row of the list, growing the table by 10 rows of 16 ints when full
    /// while existing rows keep their arrays. Reused rows have all 16 slots overwritten. rotate is
    /// stored times 100 and truncated, so 12.345 becomes 1234. The returned index is the row
    /// position before Zsort reorders the rows.
    /// </summary>
    public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int scaleX, int scaleY, float rotate, int localX, int localY, int alpha, int blendColor = 0) {
        int[][] gameObjectTable = gameObjects_[zlist];
        int gameObjectTableSize = gameObjectSize_[zlist];
        if (gameObjectTable.Length <= gameObjectTableSize) {
            int[][] gameObjectTableNew = new int[gameObjectTable.Length + 10][];
            for (int n = 0; n < gameObjectTable.Length; n++) {
                gameObjectTableNew[n] = gameObjectTable[n];
            }
            for (int n = gameObjectTable.Length; n < gameObjectTableNew.Length; n++) {
                gameObjectTableNew[n] = new int[16];
            }
            gameObjects_[zlist] = gameObjectTable = gameObjectTableNew;
        }
        int[] gameObject = gameObjectTable[gameObjectTableSize];
        gameObject[0] = type;
        gameObject[1] = id;
        gameObject[2] = depth;
        gameObject[3] = seb;
        gameObject[4] = frame;
        gameObject[5] = x;
        gameObject[6] = y;
        gameObject[7] = flag;
        gameObject[8] = layer;
        gameObject[9] = (int)(rotate * 100f);
        gameObject[10] = scaleX;
        gameObject[11] = scaleY;
        gameObject[12] = localX;
        gameObject[13] = localY;
        gameObject[14] = alpha;
        gameObject[15] = blendColor;
        gameObjectSize_[zlist]++;
        return gameObjectTableSize;
    }
    public void Zsort(int zlist) {
        Zsort(zlist, 0);
    }
    public void Zsort(int zlist, int offsetDepth) {
        // An empty list needs no sorting.
        if (0 >= gameObjectSize_[zlist]) {
            return;
        }
        // ZExtension and ZHierarchy run first, before the depth keys are read from the rows.
        if (zext.ZExtension.IsEnable()) {
            zext.ZExtension.Execute(zlist, offsetDepth);
            // ZSortList の登録処理を行う
            zext.ZHierarchy.Execute(zlist);
        }
        // quick sort
        if (gameObjectDepth_.Length < gameObjectSize_[zlist]) {
            // The key array is shared by all lists and only grows.
            gameObjectDepth_ = new long[gameObjectSize_[zlist]];
        }
        for (int j = 0; j < gameObjectSize_[zlist]; j++) {
            // The key is depth*1000 plus the row index, so equal depths keep insertion order, with
            // 5 at index 3 giving 5003. This holds while a list has fewer than 1000 rows.
            gameObjectDepth_[j] = gameObjects_[zlist][j][2] * 1000L + j;
        }
        // Sorts the rows ascending by key; keys move together with their rows.
        QuickSort(gameObjects_[zlist], 0, gameObjectSize_[zlist] - 1);
    }
    /// <summary>
    /// Recursive quicksort of rows a[i..j] keyed by gameObjectDepth_ at the same indices.
    /// </summary>
    private void QuickSort(int[][] a, int i, int j) {
        // 要素数が1以下なら終了
        if (i == j) {
            return;
        }
        // ピボット値を求める
        // 先頭要素と異なる要素が見つからない場合はピボットを求められない
        // 先頭から同じ要素が続く限り走査して、異なる要素を見つける
        int k = i + 1;
        // For example, keys [5003,5003,2001] stop k at the third entry, and the larger value 5003
        // becomes the pivot.
        for (;k <= j && gameObjectDepth_[i] == gameObjectDepth_[k];) {
            k++;
        }
        if (k > j) {
            return;
        }
        // k と i のうち値が大きい方がピボットの値となる
        int p;
        // Taking the larger of two different keys means at least one key is below the pivot and
        // the pivot key is not, so both partitions are nonempty and each recursion works on a
        // smaller range.
        if (gameObjectDepth_[i] >= gameObjectDepth_[k]) {
            p = i;
        } else {
            p = k;
        }
        int l = i;
        int r = j;
        long pivot = gameObjectDepth_[p];
        // Rows and keys are swapped together so keys stay aligned with their rows.
        while (l <= r) {
            // l の値がピボット以上になる位置を探す
            for (;l <= j && gameObjectDepth_[l] < pivot;) {
                l++;
            }
            // r の値がピボット未満になる位置を探す
            for (;r >= i && gameObjectDepth_[r] >= pivot;) {
                r--;
            }
            // 左と右が交差した場合は探索終了
            if (l > r) {
                break;
            }
            // swap
            int[] tmp = a[l];
            a[l] = a[r];
            a[r] = tmp;
            long tempDepth = gameObjectDepth_[l];
            gameObjectDepth_[l] = gameObjectDepth_[r];
            gameObjectDepth_[r] = tempDepth;
            l++;
            r--;
        }
        // l is now the first index of the part with keys at or above the pivot.
        k = l;
        // ピボットより小さい列に対して再帰的に処理を実行
        QuickSort(a, i, k - 1);
        // ピボットより大きい列に対して再帰的に処理を実行
        QuickSort(a, k, j);
    }
    /// <summary>
    /// Forwards with -1 as the extra int argument.
    /// </summary>
    public void DrawZSortObjects(bririlin.unity.ui.Graphics g, int zlist, bool useDepth = false) {
        DrawZSortObjects(g, zlist, - 1, useDepth);
    }
}
}
