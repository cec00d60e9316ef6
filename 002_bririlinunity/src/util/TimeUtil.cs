using System;
using System.Diagnostics;

namespace bririlin.unity.util {
	/// <summary>
	/// Elapsed time and its display.
	/// </summary>
	public class TimeUtil {

		private static readonly Stopwatch watch_ = Stopwatch.StartNew();

		/// <summary>
		/// Milliseconds on a clock that only runs forward (for measuring spans).
		/// </summary>
		public static long GetTimeMillis() {
			return watch_.ElapsedMilliseconds;
		}

		/// <summary>
		/// millis as a digital clock: "M:SS" with hour "H:MM:SS", with tenth ".T" added
		/// ("1:02:03.4").
		/// </summary>
		public static string GetTimeDigital(long millis, bool hour, bool tenth) {
			if (millis < 0) millis = 0;
			long seconds = millis / 1000;
			string text;
			if (hour) {
				text = (seconds / 3600) + ":" + (seconds / 60 % 60).ToString("00") + ":" + (seconds % 60).ToString("00");
			} else {
				text = (seconds / 60) + ":" + (seconds % 60).ToString("00");
			}
			if (tenth) {
				text += "." + (millis / 100 % 10);
			}
			return text;
		}
	}
}
