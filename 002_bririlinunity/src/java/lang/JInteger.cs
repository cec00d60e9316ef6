using System;
using System.Globalization;

namespace java.lang {
	/// <summary>
	/// Java's Integer: a boxed int, equal to another JInteger of the same value.
	/// </summary>
	public sealed class JInteger {
		private readonly int value_;

		public JInteger(int value) {
			value_ = value;
		}

		public int IntValue() {
			return value_;
		}

		/// <summary>
		/// Decimal digits with an optional leading sign, as Integer.parseInt takes them; anything
		/// else (spaces, an empty string, a value out of range) throws FormatException or
		/// OverflowException.
		/// </summary>
		public static int ParseInt(string s) {
			return int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Lower-case hex of the value taken as unsigned, as Integer.toHexString: -1 gives "ffffffff".
		/// </summary>
		public static string ToHexString(int i) {
			return ((uint)i).ToString("x", CultureInfo.InvariantCulture);
		}

		public override bool Equals(object obj) {
			return obj is JInteger other && other.value_ == value_;
		}

		public override int GetHashCode() {
			return value_;
		}

		public override string ToString() {
			return value_.ToString(CultureInfo.InvariantCulture);
		}
	}
}
