namespace java.lang {
	/// <summary>
	/// Java's Math (the members the code calls). Abs of the smallest int or long is that same
	/// value, as in Java, where .NET's Math.Abs would throw.
	/// </summary>
	public static class JMath {
		public static int Abs(int a) {
			return a < 0 ? unchecked(-a) : a;
		}

		public static long Abs(long a) {
			return a < 0 ? unchecked(-a) : a;
		}

		public static float Abs(float a) {
			return System.Math.Abs(a);
		}

		public static double Abs(double a) {
			return System.Math.Abs(a);
		}

		public static double Sin(double a) {
			return System.Math.Sin(a);
		}

		public static double Sqrt(double a) {
			return System.Math.Sqrt(a);
		}

		public static double ToRadians(double angdeg) {
			return angdeg / 180.0 * System.Math.PI;
		}
	}
}
