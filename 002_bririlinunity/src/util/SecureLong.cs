/*
 * Decodes value_ with a 64-bit mask on every Get. Increment and decrement produce a new struct
 * with a newly drawn mask, and comparison, equality, hashing and text all use the decoded long.
 */
using System;
using bririlin.unity.secure;

namespace bririlin.unity.util {
	/// <summary>
	/// A long kept XORed with its own mask in memory; reads give the value back exactly.
	/// </summary>
	public struct SecureLong : IComparable
	{
		private long mask_;
		private long value_;

		public SecureLong(long value) {
			// The mask comes from XConfig.NextLong, and the OR keeps it nonzero.
			mask_ = 34 | XConfig.NextLong();
			value_ = value ^ mask_;
		}

		public long Get() {
			return unchecked((long)(value_ ^ mask_));
		}

		public static implicit operator long(SecureLong s) {
			return s.Get();
		}

		public static implicit operator SecureLong(long s) {
			return new SecureLong(s);
		}

		public static SecureLong operator ++(SecureLong s) {
			// Adding 1 to long.MaxValue wraps to long.MinValue in an unchecked context.
			return new SecureLong((long)(s.Get() + 1));
		}

		public static SecureLong operator --(SecureLong s) {
			return new SecureLong((long)(s.Get() - 1));
		}

		public override bool Equals(object obj) {
			if (obj is SecureLong) return Get() == ((SecureLong)obj).Get();
			return Get().Equals(obj);
		}

		public override int GetHashCode() {
			return Get().GetHashCode();
		}

		public override string ToString() {
			return Get().ToString();
		}

		public int CompareTo(object obj) {
			if (obj is SecureLong) return Get().CompareTo(((SecureLong)obj).Get());
			return Get().CompareTo(obj);
		}
	}
}
