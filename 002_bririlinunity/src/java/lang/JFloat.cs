using System.Globalization;

namespace java.lang {
	/// <summary>
	/// Java's Float (the members the code calls).
	/// </summary>
	public static class JFloat {
		public static bool IsNaN(float v) {
			return float.IsNaN(v);
		}

		/// <summary>
		/// As Float.parseFloat: surrounding spaces are ignored and a trailing f, F, d or D is allowed.
		/// </summary>
		public static float ParseFloat(string s) {
			string t = s.Trim();
			if (t.Length > 1 && "fFdD".IndexOf(t[t.Length - 1]) >= 0) {
				t = t.Substring(0, t.Length - 1);
			}
			return float.Parse(t, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
