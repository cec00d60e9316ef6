using System;

namespace bririlin.unity.secure {
	/// <summary>
	/// A long kept XORed with a fresh mask, checked against a plain copy on every read (see XFloat).
	/// </summary>
	[Serializable]
	public struct XLong : IComparable, IComparable<long>, IEquatable<long>
	{
		private long bitmask_;
		private long original_;
		private long value_;
		private object lock_;

		public static implicit operator long(XLong s) {
			return s.Value;
		}

		public static implicit operator XLong(long s) {
			return new XLong(s);
		}

		internal long Value {
			get {
				// A default XLong that was never set reads as 0.
				if (lock_ == null) return 0;
				lock (lock_) {
					long tmp = unchecked((long)(value_ ^ bitmask_));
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
					bitmask_ = 34 | XConfig.NextLong();
					original_ = value;
					value_ = value ^ bitmask_;
					lock_ = lock2;
				}
			}
		}

		public XLong(long value) {
			bitmask_ = 0;
			original_ = 0;
			value_ = 0;
			lock_ = null;
			this.Value = value;
		}

		public override bool Equals(object obj) {
			if (obj is XLong) return this.Value.Equals(((XLong)obj).Value);
			return this.Value.Equals(obj);
		}

		public bool Equals(long obj) {
			return this.Value.Equals(obj);
		}

		public override int GetHashCode() {
			return Value.GetHashCode();
		}

		public override string ToString() {
			return Value.ToString();
		}

		public int CompareTo(long value) {
			return Value.CompareTo(value);
		}

		public int CompareTo(object value) {
			if (value is XLong) return this.Value.CompareTo(((XLong)value).Value);
			return this.Value.CompareTo(value);
		}

		/// <summary>
		/// Each element is masked under its own mask; null gives null.
		/// </summary>
		public static XLong[] ToArray(long[] src) {
			if (src == null) return null;
			XLong[] result = new XLong[src.Length];
			for (int i = 0; i < result.Length; i++) {
				result[i] = new XLong(src[i]);
			}
			return result;
		}
	}
}
