using kairo;
using bririlin.unity.ui;
using bririlin.unity;

using game;
using form;

namespace form {
    public partial class SubForm : MyFormBase, java.lang.JRunnable {

        private void _drawStringLimitWidth(
            Graphics g,
            string str,
            int x,
            int centerY,
            int limitWidth,
            int anchor = 1) {
            bool changeFontFlag = false;
            int size1 = 10;
            // Each pass replaces the font pushed here with a one-step smaller size, starting at 10;
            // shrinking stops at size 1, so text that never fits is drawn at the smallest size.
            while (size1 > 0 && g.StringWidth(str) > limitWidth) {
                if (changeFontFlag) {
                    g.PopFont();
                }
                g.PushFont(size1);
                size1--;
                changeFontFlag = true;
            }
            // Subtracting half the current font height centres the text on centerY.
            g.DrawString(str, x, centerY - g.GetFont(null).GetHeight() / 2, anchor);
            // Pops only the font pushed in the loop.
            if (changeFontFlag) {
                g.PopFont();
            }
        }
    }
}
