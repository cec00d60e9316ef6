/*
 * Decodes value_ with mask_ on every Get. Each new value, including those from ++ and --, gets a
 * fresh mask from the constructor, and Equals, GetHashCode, ToString and CompareTo all work on the
 * decoded int.
 */
using System;
using bririlin.unity.secure;

namespace bririlin.unity.util {
	/// <summary>
	/// A int kept XORed with its own mask in memory; reads give the value back exactly.
	/// </summary>
	public struct SecureInt : IComparable
	{
		private int mask_;
		private int value_;

		public SecureInt(int value) {
			mask_ = 34 | XConfig.NextInt();
			value_ = value ^ mask_;
		}

		public int Get() {
			return unchecked((int)(value_ ^ mask_));
		}

		public static implicit operator int(SecureInt s) {
			return s.Get();
		}

		public static implicit operator SecureInt(int s) {
			return new SecureInt(s);
		}

		public static SecureInt operator ++(SecureInt s) {
			return new SecureInt((int)(s.Get() + 1));
		}

		public static SecureInt operator --(SecureInt s) {
			return new SecureInt((int)(s.Get() - 1));
		}

		public override bool Equals(object obj) {
			// For anything else, int.Equals(object) is true only for a boxed int of the same
			// value, so a SecureInt holding 5 is not equal to 5L.
			if (obj is SecureInt) return Get() == ((SecureInt)obj).Get();
			return Get().Equals(obj);
		}

		public override int GetHashCode() {
			return Get().GetHashCode();
		}

		public override string ToString() {
			return Get().ToString();
		}

		public int CompareTo(object obj) {
			if (obj is SecureInt) return Get().CompareTo(((SecureInt)obj).Get());
			return Get().CompareTo(obj);
		}
	}
}
