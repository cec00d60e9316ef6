using System;

namespace bririlin.unity.secure {
	/// <summary>
	/// A int kept XORed with a fresh mask, checked against a plain copy on every read (see XFloat).
	/// </summary>
	[Serializable]
	public struct XInt : IComparable, IComparable<int>, IEquatable<int>
	{
		private int bitmask_;
		private int original_;
		private int value_;
		private object lock_;

		public static implicit operator int(XInt s) {
			return s.Value;
		}

		public static implicit operator XInt(int s) {
			return new XInt(s);
		}

		internal int Value {
			get {
				// A default XInt that was never set reads as 0.
				if (lock_ == null) return 0;
				lock (lock_) {
					int tmp = unchecked((int)(value_ ^ bitmask_));
					if (tmp != original_) {
						XConfig.hacking_++;
						original_ = tmp;
					}
					return tmp;
				}
			}
			set {
				object lock2 = lock_ != null ? lock_ : new object();
				lock (lock2) {
					bitmask_ = 34 | XConfig.NextInt();
					original_ = value;
					value_ = value ^ bitmask_;
					lock_ = lock2;
				}
			}
		}

		public XInt(int value) {
			bitmask_ = 0;
			original_ = 0;
			value_ = 0;
			lock_ = null;
			this.Value = value;
		}

		public override bool Equals(object obj) {
			if (obj is XInt) return this.Value.Equals(((XInt)obj).Value);
			return this.Value.Equals(obj);
		}

		public bool Equals(int obj) {
			return this.Value.Equals(obj);
		}

		public override int GetHashCode() {
			return Value.GetHashCode();
		}

		public override string ToString() {
			return Value.ToString();
		}

		public int CompareTo(int value) {
			return Value.CompareTo(value);
		}

		public int CompareTo(object value) {
			if (value is XInt) return this.Value.CompareTo(((XInt)value).Value);
			return this.Value.CompareTo(value);
		}

		/// <summary>
		/// Each element is masked under its own mask; null gives null.
		/// </summary>
		public static XInt[] ToArray(int[] src) {
			if (src == null) return null;
			XInt[] result = new XInt[src.Length];
			for (int i = 0; i < result.Length; i++) {
				result[i] = new XInt(src[i]);
			}
			return result;
		}
	}
}
