using System;

namespace bririlin.unity.secure {
	/// <summary>
	/// Shared state of the X types: the mask source and the count of values found changed
	/// outside their setters.
	/// </summary>
	public static class XConfig {
		public static int hacking_ = 0;

		private static readonly Random random_ = new Random();

		public static int NextInt() {
			lock (random_) {
				return random_.Next(int.MinValue, int.MaxValue);
			}
		}

		public static long NextLong() {
			lock (random_) {
				return random_.NextInt64(long.MinValue, long.MaxValue);
			}
		}
	}
}
