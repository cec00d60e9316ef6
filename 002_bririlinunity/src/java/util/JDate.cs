namespace java.util {
	/// <summary>
	/// Java's Date: a moment as milliseconds since 1970-01-01 UTC.
	/// </summary>
	public class JDate {
		private long time_;

		/// <summary>
		/// The current moment.
		/// </summary>
		public JDate() : this(java.lang.JSystem.CurrentTimeMillis()) {
		}

		public JDate(long time) {
			time_ = time;
		}

		public long GetTime() {
			return time_;
		}

		public void SetTime(long time) {
			time_ = time;
		}
	}
}
