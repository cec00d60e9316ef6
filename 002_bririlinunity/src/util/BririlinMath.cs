using System;
using bririlin.unity.m3d4.util3d;

namespace bririlin.unity.util {
	/// <summary>
	/// Hit tests and plane geometry; angles are in degrees.
	/// </summary>
	public class BririlinMath {

		/// <summary>
		/// Whether the rectangles (x1, y1, w1, h1) and (x2, y2, w2, h2) overlap.
		/// </summary>
		public static bool CheckHitRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2) {
			return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
		}

		/// <summary>
		/// Whether point lies within radius of center.
		/// </summary>
		public static bool CheckHitPointCircle(Vector3D point, Vector3D center, float radius) {
			float dx = point.x_ - center.x_;
			float dy = point.y_ - center.y_;
			float dz = point.z_ - center.z_;
			return dx * dx + dy * dy + dz * dz <= radius * radius;
		}

		/// <summary>
		/// Whether (x, z) lies inside the polygon whose corners are the x_/z_ of domain.
		/// </summary>
		public static bool IsContainPoint(Vector3D[] domain, float x, float z) {
			bool inside = false;
			for (int i = 0, j = domain.Length - 1; i < domain.Length; j = i++) {
				float xi = domain[i].x_, zi = domain[i].z_;
				float xj = domain[j].x_, zj = domain[j].z_;
				if ((zi > z) != (zj > z) && x < (xj - xi) * (z - zi) / (zj - zi) + xi) {
					inside = !inside;
				}
			}
			return inside;
		}

		/// <summary>
		/// The crossing of the line through (x1, y1)-(x2, y2) with the line through
		/// (x3, y3)-(x4, y4) as (x, y, 0), or null when they are parallel.
		/// </summary>
		public static Vector3D GetCrossLine(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4) {
			float d = (x2 - x1) * (y4 - y3) - (y2 - y1) * (x4 - x3);
			if (d == 0) {
				return null;
			}
			float t = ((x3 - x1) * (y4 - y3) - (y3 - y1) * (x4 - x3)) / d;
			return new Vector3D(x1 + t * (x2 - x1), y1 + t * (y2 - y1), 0);
		}

		/// <summary>
		/// The direction of (x, y), clockwise from +y, in 0 .. 360.
		/// </summary>
		public static float VecToAngle(float x, float y) {
			return bririlin.unity.math.KairoMath.VecToAngle(x, y);
		}
	}
}
