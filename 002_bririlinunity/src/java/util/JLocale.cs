using System;
using System.Globalization;

namespace java.util {
	/// <summary>
	/// Java's Locale over a .NET culture.
	/// </summary>
	public class JLocale {
		private readonly CultureInfo culture_;

		private JLocale(CultureInfo culture) {
			culture_ = culture;
		}

		/// <summary>
		/// The machine's locale.
		/// </summary>
		public static JLocale GetDefault() {
			return new JLocale(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// The two-letter country code, or "" when the locale names no country, as in Java.
		/// </summary>
		public string GetCountry() {
			if (culture_.IsNeutralCulture || culture_.Name.Length == 0) {
				return "";
			}
			try {
				return new RegionInfo(culture_.Name).TwoLetterISORegionName;
			} catch (ArgumentException) {
				return "";
			}
		}
	}
}
