using System.Globalization;
using System.Text;

namespace java.lang {
	/// <summary>
	/// Java's String constructors and valueOf.
	/// </summary>
	public static class JString {
		public static string New(string s) {
			return new string(s.ToCharArray());
		}

		/// <summary>
		/// The bytes decoded as UTF-8, the platform charset of the game's devices.
		/// </summary>
		public static string New(byte[] bytes) {
			return Encoding.UTF8.GetString(bytes);
		}

		public static string New(char[] chars) {
			return new string(chars);
		}

		public static string ValueOf(int i) {
			return i.ToString(CultureInfo.InvariantCulture);
		}

		public static string ValueOf(long l) {
			return l.ToString(CultureInfo.InvariantCulture);
		}

		public static string ValueOf(char c) {
			return c.ToString();
		}

		public static string ValueOf(bool b) {
			return b ? "true" : "false";
		}

		public static string ValueOf(float f) {
			return ValueOf((double)f, f.ToString("R", CultureInfo.InvariantCulture));
		}

		public static string ValueOf(double d) {
			return ValueOf(d, d.ToString("R", CultureInfo.InvariantCulture));
		}

		public static string ValueOf(char[] chars) {
			return new string(chars);
		}

		/// <summary>
		/// "null" for null, as in Java.
		/// </summary>
		public static string ValueOf(object obj) {
			return obj == null ? "null" : obj.ToString();
		}

		// Java writes a whole number with ".0" and large or small numbers as "1.0E10".
		private static string ValueOf(double d, string shortest) {
			if (double.IsNaN(d)) {
				return "NaN";
			}
			if (double.IsInfinity(d)) {
				return d > 0 ? "Infinity" : "-Infinity";
			}
			double a = System.Math.Abs(d);
			if (a != 0 && (a < 1e-3 || a >= 1e7)) {
				int e = shortest.IndexOf('E');
				string mantissa = e < 0 ? shortest : shortest.Substring(0, e);
				string exponent = e < 0 ? "0" : int.Parse(shortest.Substring(e + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
				if (e < 0) {
					// Normalise to one digit before the point.
					int exp = (int)System.Math.Floor(System.Math.Log10(a));
					mantissa = (d / System.Math.Pow(10, exp)).ToString("R", CultureInfo.InvariantCulture);
					exponent = exp.ToString(CultureInfo.InvariantCulture);
				}
				if (mantissa.IndexOf('.') < 0) {
					mantissa += ".0";
				}
				return mantissa + "E" + exponent;
			}
			return shortest.IndexOf('.') < 0 ? shortest + ".0" : shortest;
		}
	}
}
