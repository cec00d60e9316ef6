using System.Globalization;

namespace java.lang {
	/// <summary>
	/// Java's Long (the members the code calls).
	/// </summary>
	public static class JLong {
		/// <summary>
		/// Decimal digits with an optional leading sign, as Long.parseLong takes them.
		/// </summary>
		public static long ParseLong(string s) {
			return long.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}
	}
}
