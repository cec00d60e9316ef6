/*
 * Decodes value_ with mask_ on every Get. Every value, including those made by ++ and --, is
 * masked afresh in the constructor, and Equals, GetHashCode, ToString and CompareTo go through the
 * decoded short.
 */
using System;
using bririlin.unity.secure;

namespace bririlin.unity.util {
	/// <summary>
	/// A short kept XORed with its own mask in memory; reads give the value back exactly.
	/// </summary>
	public struct SecureShort : IComparable
	{
		private int mask_;
		private int value_;

		public SecureShort(short value) {
			mask_ = 34 | XConfig.NextInt();
			// value is sign-extended into the int and Get keeps only the low 16 bits, so -1 comes
			// back as -1.
			value_ = value ^ mask_;
		}

		public short Get() {
			return unchecked((short)(value_ ^ mask_));
		}

		public static implicit operator short(SecureShort s) {
			return s.Get();
		}

		public static implicit operator SecureShort(short s) {
			return new SecureShort(s);
		}

		public static SecureShort operator ++(SecureShort s) {
			return new SecureShort((short)(s.Get() + 1));
		}

		public static SecureShort operator --(SecureShort s) {
			return new SecureShort((short)(s.Get() - 1));
		}

		public override bool Equals(object obj) {
			if (obj is SecureShort) return Get() == ((SecureShort)obj).Get();
			return Get().Equals(obj);
		}

		public override int GetHashCode() {
			return Get().GetHashCode();
		}

		public override string ToString() {
			return Get().ToString();
		}

		public int CompareTo(object obj) {
			if (obj is SecureShort) return Get().CompareTo(((SecureShort)obj).Get());
			return Get().CompareTo(obj);
		}
	}
}
