/*
 * Wraps the double-precision System.Math calls for floats, turning degrees into radians first;
 * because the factor is a float, Cos(90) comes out close to 0 but not exactly 0.
 */
using System;

namespace bririlin.unity.m3d4.util3d {
	/// <summary>
	/// Float math with angles in degrees.
	/// </summary>
	public class FastMath {

		private const float DEG_TO_RAD = (float)(Math.PI / 180.0);

		public static float Sin(float degree) {
			return (float)Math.Sin(degree * DEG_TO_RAD);
		}

		public static float Cos(float degree) {
			return (float)Math.Cos(degree * DEG_TO_RAD);
		}

		public static float Sqrt(float value) {
			return (float)Math.Sqrt(value);
		}

		public static float Abs(float value) {
			return Math.Abs(value);
		}
	}
}
