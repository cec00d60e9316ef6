using System;
using bririlin.unity.m3d4.util3d;

namespace bririlin.unity.math {
	/// <summary>
	/// Geometry helpers; angles are in degrees.
	/// </summary>
	public class KairoMath {

		/// <summary>
		/// The direction of (x, y), clockwise from +y, in 0 .. 360.
		/// </summary>
		public static float VecToAngle(float x, float y) {
			return Normalize((float)(Math.Atan2(x, y) * 180.0 / Math.PI));
		}

		/// <summary>
		/// The angle from (x1, y1) to (x2, y2), counter-clockwise, in 0 .. 360.
		/// </summary>
		public static float VecToAngle(float x1, float y1, float x2, float y2) {
			double cross = x1 * y2 - y1 * x2;
			double dot = x1 * x2 + y1 * y2;
			return Normalize((float)(Math.Atan2(cross, dot) * 180.0 / Math.PI));
		}

		private static float Normalize(float degree) {
			degree %= 360f;
			if (degree < 0) degree += 360f;
			return degree;
		}

		public static float DotProduct(float ax, float ay, float bx, float by) {
			return ax * bx + ay * by;
		}

		/// <summary>
		/// Whether (px, py) lies in the rectangle at (x, y) of size w x h (right and bottom edges
		/// excluded).
		/// </summary>
		public static bool CheckHitPointRect(int px, int py, int x, int y, int w, int h) {
			return x <= px && px < x + w && y <= py && py < y + h;
		}

		public static int Pow(int value, int exponent) {
			int result = 1;
			for (int i = 0; i < exponent; i++) {
				result *= value;
			}
			return result;
		}

		/// <summary>
		/// result = the unit normal of v1 and v2 (their cross product, normalized).
		/// </summary>
		public static Vector3D GetNormalVector(Vector3D result, Vector3D v1, Vector3D v2) {
			result.Set(v1.y_ * v2.z_ - v1.z_ * v2.y_, v1.z_ * v2.x_ - v1.x_ * v2.z_, v1.x_ * v2.y_ - v1.y_ * v2.x_);
			result.Normalize();
			return result;
		}

		private static float Dist(float ax, float ay, float bx, float by) {
			return (float)Math.Sqrt((ax - bx) * (ax - bx) + (ay - by) * (ay - by));
		}

		/// <summary>
		/// The triangle's inscribed circle into result: {x, y, radius}.
		/// </summary>
		public static float[] GetInscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, float[] result) {
			float a = Dist(bx, by, cx, cy);
			float b = Dist(cx, cy, ax, ay);
			float c = Dist(ax, ay, bx, by);
			float p = a + b + c;
			float area = Math.Abs((bx - ax) * (cy - ay) - (cx - ax) * (by - ay)) / 2;
			result[0] = (a * ax + b * bx + c * cx) / p;
			result[1] = (a * ay + b * by + c * cy) / p;
			result[2] = 2 * area / p;
			return result;
		}

		/// <summary>
		/// The triangle's circumscribed circle into result: {x, y, radius}.
		/// </summary>
		public static float[] GetCircumscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, float[] result) {
			float d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
			float a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
			result[0] = (a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d;
			result[1] = (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d;
			result[2] = Dist(result[0], result[1], ax, ay);
			return result;
		}

		/// <summary>
		/// The escribed circle opposite the vertex side (0: a, 1: b, 2: c) into result:
		/// {x, y, radius}.
		/// </summary>
		public static float[] GetEscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, int side, float[] result) {
			float a = Dist(bx, by, cx, cy);
			float b = Dist(cx, cy, ax, ay);
			float c = Dist(ax, ay, bx, by);
			float wa = side == 0 ? -a : a;
			float wb = side == 1 ? -b : b;
			float wc = side == 2 ? -c : c;
			float w = wa + wb + wc;
			float area = Math.Abs((bx - ax) * (cy - ay) - (cx - ax) * (by - ay)) / 2;
			result[0] = (wa * ax + wb * bx + wc * cx) / w;
			result[1] = (wa * ay + wb * by + wc * cy) / w;
			result[2] = 2 * area / w;
			return result;
		}
	}
}
