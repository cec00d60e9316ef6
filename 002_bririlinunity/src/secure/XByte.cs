/*
 * Each read decodes value_ with bitmask_. When the result differs from original_, the read bumps
 * XConfig.hacking_ and adopts the decoded value, so one change is counted once. Each write draws a
 * new mask, so the same value is stored as a different pattern every time. Reads and writes lock
 * one object, which the first write creates.
 */
using System;

namespace bririlin.unity.secure {
	/// <summary>
	/// A sbyte kept XORed with a fresh mask, checked against a plain copy on every read (see XFloat).
	/// </summary>
	[Serializable]
	public struct XByte : IComparable, IComparable<sbyte>, IEquatable<sbyte>
	{
		private int bitmask_;
		private sbyte original_;
		private int value_;
		private object lock_;

		public static implicit operator sbyte(XByte s) {
			return s.Value;
		}

		public static implicit operator XByte(sbyte s) {
			return new XByte(s);
		}

		internal sbyte Value {
			get {
				// A default XByte that was never set reads as 0.
				if (lock_ == null) return 0;
				lock (lock_) {
					sbyte tmp = unchecked((sbyte)(value_ ^ bitmask_));
					if (tmp != original_) {
						XConfig.hacking_++;
						original_ = tmp;
					}
					return tmp;
				}
			}
			set {
				// The lock object is reused once it exists, and it is stored only after the fields
				// hold the new value.
				object lock2 = lock_ != null ? lock_ : new object();
				lock (lock2) {
					bitmask_ = 34 | XConfig.NextInt();
					original_ = value;
					value_ = value ^ bitmask_;
					lock_ = lock2;
				}
			}
		}

		public XByte(sbyte value) {
			bitmask_ = 0;
			original_ = 0;
			value_ = 0;
			// A struct constructor has to assign every field before it can call the Value setter
			// on this.
			lock_ = null;
			this.Value = value;
		}

		public override bool Equals(object obj) {
			if (obj is XByte) return this.Value.Equals(((XByte)obj).Value);
			return this.Value.Equals(obj);
		}

		public bool Equals(sbyte obj) {
			return this.Value.Equals(obj);
		}

		public override int GetHashCode() {
			return Value.GetHashCode();
		}

		public override string ToString() {
			return Value.ToString();
		}

		public int CompareTo(sbyte value) {
			return Value.CompareTo(value);
		}

		public int CompareTo(object value) {
			// For a non-XByte, sbyte.CompareTo(object) returns 1 for null and throws
			// ArgumentException for anything that is not an sbyte.
			if (value is XByte) return this.Value.CompareTo(((XByte)value).Value);
			return this.Value.CompareTo(value);
		}
	}
}
