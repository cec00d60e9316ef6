/*
 * Decodes value_ with bitmask_ on each read. A result that differs from original_ bumps
 * XConfig.hacking_ and becomes the new plain copy, so a single change is counted once. Every write
 * draws a fresh mask, so repeated writes of the same value leave different patterns. One lock
 * object, made by the first write, guards both paths.
 */
using System;

namespace bririlin.unity.secure {
	/// <summary>
	/// A short kept XORed with a fresh mask, checked against a plain copy on every read (see XFloat).
	/// </summary>
	[Serializable]
	public struct XShort : IComparable, IComparable<short>, IEquatable<short>
	{
		private int bitmask_;
		private short original_;
		private int value_;
		private object lock_;

		public static implicit operator short(XShort s) {
			return s.Value;
		}

		public static implicit operator XShort(short s) {
			return new XShort(s);
		}

		internal short Value {
			get {
				// A default XShort that was never set reads as 0.
				if (lock_ == null) return 0;
				lock (lock_) {
					short tmp = unchecked((short)(value_ ^ bitmask_));
					if (tmp != original_) {
						XConfig.hacking_++;
						original_ = tmp;
					}
					return tmp;
				}
			}
			set {
				// Once created, the lock object is kept, and it is assigned last, after the new
				// mask and value are in place.
				object lock2 = lock_ != null ? lock_ : new object();
				lock (lock2) {
					bitmask_ = 34 | XConfig.NextInt();
					original_ = value;
					value_ = value ^ bitmask_;
					lock_ = lock2;
				}
			}
		}

		public XShort(short value) {
			bitmask_ = 0;
			original_ = 0;
			value_ = 0;
			// In a struct constructor every field must be assigned before the Value setter can run
			// on this.
			lock_ = null;
			this.Value = value;
		}

		public override bool Equals(object obj) {
			if (obj is XShort) return this.Value.Equals(((XShort)obj).Value);
			return this.Value.Equals(obj);
		}

		public bool Equals(short obj) {
			return this.Value.Equals(obj);
		}

		public override int GetHashCode() {
			return Value.GetHashCode();
		}

		public override string ToString() {
			return Value.ToString();
		}

		public int CompareTo(short value) {
			return Value.CompareTo(value);
		}

		public int CompareTo(object value) {
			if (value is XShort) return this.Value.CompareTo(((XShort)value).Value);
			// For a non-XShort, short.CompareTo(object) returns 1 for null and throws
			// ArgumentException for any other type.
			return this.Value.CompareTo(value);
		}
	}
}
