using System;

namespace java.util {
	/// <summary>
	/// Java's GregorianCalendar in its lenient mode, for one time zone. Fields are Java's:
	/// MONTH counts from 0 (JANUARY), DAY_OF_WEEK from 1 (Sunday) to 7 (Saturday). A field set out
	/// of its range rolls over into the larger ones when the time is next read (day 0 is the last
	/// day of the month before, day 32 of January is the 1st of February).
	/// </summary>
	public class JCalendar {
		public const int YEAR = 1;
		public const int MONTH = 2;
		public const int DATE = 5;
		public const int DAY_OF_MONTH = 5;
		public const int DAY_OF_YEAR = 6;
		public const int DAY_OF_WEEK = 7;
		public const int HOUR_OF_DAY = 11;
		public const int MINUTE = 12;
		public const int SECOND = 13;
		public const int MILLISECOND = 14;
		public const int JANUARY = 0;

		private const int FIELD_COUNT = 15;

		private TimeZoneInfo zone_;
		private long time_;
		private readonly int[] fields_ = new int[FIELD_COUNT];
		// True after Set until the time is computed again from the fields.
		private bool pending_;

		private JCalendar(JTimeZone zone) {
			zone_ = zone.GetTimeZoneInfo();
			SetTimeInMillis(java.lang.JSystem.CurrentTimeMillis());
		}

		/// <summary>
		/// A calendar at the current time in the machine's zone.
		/// </summary>
		public static JCalendar GetInstance() {
			return new JCalendar(JTimeZone.GetDefault());
		}

		/// <summary>
		/// A calendar at the current time in the given zone.
		/// </summary>
		public static JCalendar GetInstance(JTimeZone zone) {
			return new JCalendar(zone);
		}

		public void SetTimeZone(JTimeZone zone) {
			Complete();
			zone_ = zone.GetTimeZoneInfo();
			SetTimeInMillis(time_);
		}

		public void SetTime(JDate date) {
			SetTimeInMillis(date.GetTime());
		}

		public JDate GetTime() {
			return new JDate(GetTimeInMillis());
		}

		public long GetTimeInMillis() {
			Complete();
			return time_;
		}

		public int Get(int field) {
			CheckField(field);
			Complete();
			return fields_[field];
		}

		/// <summary>
		/// Sets one of YEAR, MONTH, DAY_OF_MONTH, HOUR_OF_DAY, MINUTE, SECOND, MILLISECOND.
		/// </summary>
		public void Set(int field, int value) {
			CheckField(field);
			if (field == DAY_OF_WEEK || field == DAY_OF_YEAR) {
				throw new ArgumentException("calendar field " + field + " cannot be set");
			}
			Complete();
			fields_[field] = value;
			pending_ = true;
		}

		private static void CheckField(int field) {
			if (field != YEAR && field != MONTH && field != DAY_OF_MONTH && field != DAY_OF_YEAR && field != DAY_OF_WEEK && field != HOUR_OF_DAY && field != MINUTE && field != SECOND && field != MILLISECOND) {
				throw new ArgumentException("calendar field " + field + " is not supported");
			}
		}

		private void SetTimeInMillis(long millis) {
			time_ = millis;
			DateTime utc = DateTime.UnixEpoch.AddMilliseconds(millis);
			DateTime local = TimeZoneInfo.ConvertTimeFromUtc(utc, zone_);
			fields_[YEAR] = local.Year;
			fields_[MONTH] = local.Month - 1;
			fields_[DAY_OF_MONTH] = local.Day;
			fields_[DAY_OF_YEAR] = local.DayOfYear;
			fields_[DAY_OF_WEEK] = (int)local.DayOfWeek + 1;
			fields_[HOUR_OF_DAY] = local.Hour;
			fields_[MINUTE] = local.Minute;
			fields_[SECOND] = local.Second;
			fields_[MILLISECOND] = local.Millisecond;
			pending_ = false;
		}

		// Works the time out of the set fields, rolling over out-of-range values, then the
		// fields out of the time.
		private void Complete() {
			if (!pending_) {
				return;
			}
			DateTime local = new DateTime(fields_[YEAR], 1, 1, 0, 0, 0, DateTimeKind.Unspecified)
				.AddMonths(fields_[MONTH])
				.AddDays(fields_[DAY_OF_MONTH] - 1)
				.AddHours(fields_[HOUR_OF_DAY])
				.AddMinutes(fields_[MINUTE])
				.AddSeconds(fields_[SECOND])
				.AddMilliseconds(fields_[MILLISECOND]);
			DateTime utc = local - zone_.GetUtcOffset(local);
			SetTimeInMillis((long)(utc - DateTime.UnixEpoch).TotalMilliseconds);
		}
	}
}
