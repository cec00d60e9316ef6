using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace java.util {
	/// <summary>
	/// Java's TimeZone over a .NET TimeZoneInfo.
	/// </summary>
	public class JTimeZone {
		private readonly TimeZoneInfo info_;

		private JTimeZone(TimeZoneInfo info) {
			info_ = info;
		}

		/// <summary>
		/// The machine's zone.
		/// </summary>
		public static JTimeZone GetDefault() {
			return new JTimeZone(TimeZoneInfo.Local);
		}

		/// <summary>
		/// The zone of a region ID such as "Asia/Tokyo" or a custom ID such as "GMT+09:00";
		/// an ID that names no zone gives GMT, as in Java.
		/// </summary>
		public static JTimeZone GetTimeZone(string id) {
			Match m = Regex.Match(id, @"^GMT([+-])(\d{1,2}):?(\d{2})?$");
			if (m.Success) {
				int minutes = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) * 60 + (m.Groups[3].Success ? int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) : 0);
				TimeSpan offset = TimeSpan.FromMinutes(m.Groups[1].Value == "-" ? -minutes : minutes);
				return new JTimeZone(TimeZoneInfo.CreateCustomTimeZone(id, offset, id, id));
			}
			try {
				return new JTimeZone(TimeZoneInfo.FindSystemTimeZoneById(id));
			} catch (Exception e) when (e is TimeZoneNotFoundException || e is InvalidTimeZoneException || e is ArgumentException) {
				return new JTimeZone(TimeZoneInfo.Utc);
			}
		}

		public TimeZoneInfo GetTimeZoneInfo() {
			return info_;
		}
	}
}
