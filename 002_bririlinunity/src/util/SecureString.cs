using System;
using bririlin.unity.secure;

namespace bririlin.unity.util {
	/// <summary>
	/// A string kept as masked chars in memory; reads give the text back exactly.
	/// </summary>
	public class SecureString
	{
		private int mask_;
		private char[] value_;

		public SecureString(string value) {
			mask_ = 34 | XConfig.NextInt();
			if (value == null) value = "";
			value_ = new char[value.Length];
			for (int i = 0; i < value_.Length; i++) {
				value_[i] = (char)(value[i] ^ (mask_ >> (i % 16)));
			}
		}

		public string Get() {
			char[] plain = new char[value_.Length];
			for (int i = 0; i < plain.Length; i++) {
				plain[i] = (char)(value_[i] ^ (mask_ >> (i % 16)));
			}
			return new string(plain);
		}

		public int Length() {
			return value_.Length;
		}

		/// <summary>
		/// The text from beginIndex on (Java's substring).
		/// </summary>
		public string SubstringJ(int beginIndex) {
			return Get().Substring(beginIndex);
		}

		/// <summary>
		/// Null gives null.
		/// </summary>
		public static SecureString ValueOf(string s) {
			return s == null ? null : new SecureString(s);
		}

		/// <summary>
		/// The text of s; a null s gives "".
		/// </summary>
		public static string ToString(SecureString s) {
			return s == null ? "" : s.Get();
		}

		public static implicit operator string(SecureString s) {
			return s == null ? null : s.Get();
		}

		public static implicit operator SecureString(string s) {
			return ValueOf(s);
		}

		public override bool Equals(object obj) {
			if (obj is SecureString) return Get() == ((SecureString)obj).Get();
			if (obj is string) return Get() == (string)obj;
			return false;
		}

		public override int GetHashCode() {
			return Get().GetHashCode();
		}

		public override string ToString() {
			return Get();
		}
	}
}
