/*
 * Masks the value with a mask drawn in the constructor. ++ and -- build a new struct with a new
 * mask instead of changing this one, and equality, hashing, text and ordering all work on the
 * decoded sbyte.
 */
using System;
using bririlin.unity.secure;

namespace bririlin.unity.util {
	/// <summary>
	/// A sbyte kept XORed with its own mask in memory; reads give the value back exactly.
	/// </summary>
	public struct SecureByte : IComparable
	{
		private int mask_;
		private int value_;

		public SecureByte(sbyte value) {
			// ORing with a nonzero constant keeps the mask from ever being zero.
			mask_ = 34 | XConfig.NextInt();
			value_ = value ^ mask_;
		}

		public sbyte Get() {
			return unchecked((sbyte)(value_ ^ mask_));
		}

		public static implicit operator sbyte(SecureByte s) {
			return s.Get();
		}

		public static implicit operator SecureByte(sbyte s) {
			return new SecureByte(s);
		}

		public static SecureByte operator ++(SecureByte s) {
			// In an unchecked context the cast wraps, so 127 becomes -128.
			return new SecureByte((sbyte)(s.Get() + 1));
		}

		public static SecureByte operator --(SecureByte s) {
			return new SecureByte((sbyte)(s.Get() - 1));
		}

		public override bool Equals(object obj) {
			if (obj is SecureByte) return Get() == ((SecureByte)obj).Get();
			return Get().Equals(obj);
		}

		public override int GetHashCode() {
			return Get().GetHashCode();
		}

		public override string ToString() {
			return Get().ToString();
		}

		public int CompareTo(object obj) {
			if (obj is SecureByte) return Get().CompareTo(((SecureByte)obj).Get());
			return Get().CompareTo(obj);
		}
	}
}
