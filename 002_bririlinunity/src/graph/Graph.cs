/*
 * Static helpers that map a progress counter to a value between endpoints: a quadratic Bezier
 * point with t on a 0..4096 scale, a decelerating integer interpolation built from shrinking
 * steps, and a clamped interpolation with an optional sine bulge in int, long and float forms. No
 * state is kept between calls.
 */
using UnityEngine;
using bririlin.unity.type;
using bririlin.unity.m3d4.util3d;

namespace bririlin.unity.graph
{
    public class Graph
    {
        /// <summary>
        /// Private, since every member is static.
        /// </summary>
        private Graph()
        {
        }

        /// <summary>
        /// The weights (4096-t)^2, 2t(4096-t) and t^2 sum to 4096^2, so dividing by it yields the
        /// point. Example: x1=0, x2=100, x3=0, t=2048 gives 2*100*2048*2048/16777216 = 50. A passed
        /// result array is filled and returned, otherwise a new one is made.
        /// </summary>
        public static int[] Bezier(int x1, int y1, int x2, int y2, int x3, int y3, int t, int[] result = null)
        {
            if (result == null)
            {
                result = new int[2];
            }
            long x = ((long)x1 * (4096 - t) * (4096 - t) + 2L * x2 * t * (4096 - t) + (long)x3 * t * t);
            long y = ((long)y1 * (4096 - t) * (4096 - t) + 2L * y2 * t * (4096 - t) + (long)y3 * t * t);
            result[0] = (int)(x / (4096 * 4096));
            result[1] = (int)(y / (4096 * 4096));
            return result;
        }
        public static float[] BezierF(float x1, float y1, float x2, float y2, float x3, float y3, int t, float[] result = null)
        {
            if (result == null)
            {
                result = new float[2];
            }
            float x = (x1 * (4096 - t) * (4096 - t) + 2 * x2 * t * (4096 - t) + x3 * t * t);
            float y = (y1 * (4096 - t) * (4096 - t) + 2 * y2 * t * (4096 - t) + y3 * t * t);
            result[0] = x / (4096 * 4096);
            result[1] = y / (4096 * 4096);
            return result;
        }
        /// <summary>
        /// Steps shrink linearly, step k adding d*(length-k+1), and they total
        /// d*length*(length+1)/2, the full distance. Example: v1=0, v2=10, length=4 makes d one
        /// unit, so frames 1..3 give 4, 7, 9 and frame 4 returns 10.
        /// </summary>
        public static int Lerp(int v1, int v2, int length, int frame)
        {
            // Once every step is taken the value is v2 itself.
            if (length <= frame)
            {
                return v2;
            }

            // Scaling by 10^8 keeps each step's fraction in integer math.
            long b = v1 * 100000000L;
            // sigma[x=0..x=n](x) = n*(n+1)/2
            long d = (v2 * 100000000L - b) / ((length + 1) * length / 2);
            long c = d * length;

            long v = b;
            for (int i = 0; i < frame; ++i)
            {
                v += c;
                c -= d;
            }
            return (int)(v / 100000000);

        }

        /// <summary>
        /// t=frame/length; e is FastMath.Sin of t*180, the π factors cancelling, scaled by
        /// edging/(100π). With edging 0 it is linear: 0 to 100 over 10 frames gives 50 at frame 5.
        /// The result is clamped between v0 and v1 in either order.
        /// </summary>
        public static int Easing(int v0, int v1, int length, int frame, int edging = 0)
        {
            if (frame < 0)
            {
                return v0;
            }
            if (frame >= length)
            {
                return v1;
            }

            float t = (float)frame / (float)length;
            float e = FastMath.Sin(Mathf.PI * t * 180f / Mathf.PI);
            int v = (int)(v0 + ((v1 - v0) * (t + edging / (100f * Mathf.PI) * e)));

            if (v0 < v1)
            {
                if (v < v0) v = v0; if (v > v1) v = v1;
            }
            else
            {
                if (v > v0) v = v0; if (v < v1) v = v1;
            }
            return v;
        }

        /// <summary>
        /// The offset is multiplied in float before the cast to long, so large spans keep only
        /// float precision.
        /// </summary>
        public static long Easing(long v0, long v1, long length, long frame, int edging = 0)
        {
            if (frame < 0)
            {
                return v0;
            }
            if (frame >= length)
            {
                return v1;
            }

            float t = (float)frame / (float)length;
            float e = FastMath.Sin(Mathf.PI * t * 180f / Mathf.PI);
            long v = (long)(v0 + ((v1 - v0) * (t + edging / (100f * Mathf.PI) * e)));

            if (v0 < v1)
            {
                if (v < v0) v = v0; if (v > v1) v = v1;
            }
            else
            {
                if (v > v0) v = v0; if (v < v1) v = v1;
            }
            return v;
        }

        public static float Easing(float v0, float v1, float length, float frame, float edging = 0f)
        {
            if (frame < 0)
            {
                return v0;
            }
            if (frame >= length)
            {
                return v1;
            }

            float t = frame / length;
            float e = FastMath.Sin(Mathf.PI * t * 180f / Mathf.PI);
            float v = v0 + ((v1 - v0) * (t + edging / (100f * Mathf.PI) * e));

            if (v0 < v1)
            {
                if (v < v0) v = v0; if (v > v1) v = v1;
            }
            else
            {
                if (v > v0) v = v0; if (v < v1) v = v1;
            }
            return v;
        }
    }
}
