using System;

namespace bririlin.unity.util {
	/// <summary>
	/// The wall clock.
	/// </summary>
	public class ClockTime {

		/// <summary>
		/// Milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static long GetTime() {
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
