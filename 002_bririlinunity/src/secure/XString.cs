using System;

namespace bririlin.unity.secure {
	/// <summary>
	/// A string kept as masked chars, checked against a plain copy on every read (see XFloat).
	/// </summary>
	[Serializable]
	public class XString : IComparable
	{
		private int bitmask_;
		private string original_;
		private char[] value_;

		public static implicit operator string(XString s) {
			return s == null ? null : s.Value;
		}

		public static implicit operator XString(string s) {
			return ValueOf(s);
		}

		/// <summary>
		/// Null gives null, so a null string stays null through the secure type.
		/// </summary>
		public static XString ValueOf(string s) {
			return s == null ? null : new XString(s);
		}

		public XString(string value) {
			this.Value = value;
		}

		internal string Value {
			get {
				lock (this) {
					char[] plain = new char[value_.Length];
					for (int i = 0; i < plain.Length; i++) {
						plain[i] = (char)(value_[i] ^ (bitmask_ >> (i % 16)));
					}
					string tmp = new string(plain);
					if (tmp != original_) {
						XConfig.hacking_++;
						original_ = tmp;
					}
					return tmp;
				}
			}
			set {
				lock (this) {
					bitmask_ = 34 | XConfig.NextInt();
					original_ = value ?? "";
					value_ = new char[original_.Length];
					for (int i = 0; i < value_.Length; i++) {
						value_[i] = (char)(original_[i] ^ (bitmask_ >> (i % 16)));
					}
				}
			}
		}

		public override bool Equals(object obj) {
			if (obj is XString) return this.Value.Equals(((XString)obj).Value);
			return this.Value.Equals(obj);
		}

		public override int GetHashCode() {
			return Value.GetHashCode();
		}

		public override string ToString() {
			return Value;
		}

		public int CompareTo(object value) {
			if (value is XString) return string.CompareOrdinal(this.Value, ((XString)value).Value);
			return string.CompareOrdinal(this.Value, value as string);
		}
	}
}
