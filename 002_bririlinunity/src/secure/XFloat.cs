/*
 * Stores a float the way XDouble stores a double, but with a 32-bit mask. The setter XORs the
 * value's bits with a newly drawn mask and keeps a plain copy. The getter XORs back, compares with
 * the copy, increments XConfig.hacking_ on a mismatch, and returns the decoded value. Conversions,
 * ++ and --, equality, ordering, hashing, formatting and the array helpers all read or write
 * through Value. An instance that never went through the setter, such as a default array element,
 * has no lock object and reads as 0.
 */
using System;
using System.Runtime.InteropServices;

namespace bririlin.unity.secure {
	/// <summary>
	/// 改竄耐性を強化したfloat型クラスです
	/// </summary>
	[Serializable]
	[ComVisibleAttribute(true)]
	public struct XFloat: IComparable, IComparable<float>, IEquatable<float>
	{
        /// <summary>
        /// A 32-bit mask redrawn on every write. ORing with 34 keeps the bits worth 2 and 32 set,
        /// so it is never zero.
        /// </summary>
        private int bitmask_;
        /// <summary>
        /// Plain copy of the last written value. It serves only as the reference that decoded bits
        /// are checked against.
        /// </summary>
        private FloatUnion original_;
        /// <summary>
        /// Holds the bits of original_ XORed with bitmask_.
        /// </summary>
        private FloatUnion value_;
		/// <summary>
		/// Null until the first write completes. Struct copies share this reference but not the
		/// other fields.
		/// </summary>
		private object lock_;

		#region 型変換定義

		/// <summary>
		/// XFloat to float型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator float(XFloat s){
		    return s.Value;
		}

		/// <summary>
		/// XFloat to XShort型への明示的変換をサポート
		/// </summary>
		public static explicit operator XShort(XFloat s){
			// Casting a float to short truncates toward zero, so -7.8f gives -7.
			return new XShort((short) s.Value);
		}

		/// <summary>
		/// XFloat to XInt型への明示的変換をサポート
		/// </summary>
		public static explicit operator XInt(XFloat s){
			return new XInt((int) s.Value);
		}

		/// <summary>
		/// XFloat to XLong型への明示的変換をサポート
		/// </summary>
		public static explicit operator XLong(XFloat s){
			return new XLong((long) s.Value);
		}

		/// <summary>
		/// float to XFloat型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator XFloat(float s){
			return new XFloat(s);
		}

		/// <summary>
		/// int to XFloat型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator XFloat(int s){
			return new XFloat((float) s);
		}

		/// <summary>
		/// XShort to XFloat型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator XFloat(XShort s){
			// The cast to short uses XShort's own conversion, so the XShort is decoded before it
			// is widened to float.
			return new XFloat((float) (short) s);
		}

		/// <summary>
		/// XInt to XFloat型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator XFloat(XInt s){
			// Converting int to float can round, because above 2^24 not every int can be
			// represented. For example, 16777217 becomes 16777216f.
			return new XFloat((float) (int) s);
		}

        public static XFloat operator ++(XFloat z)
        {
            // The addition is done in float and the result gets a new mask. z itself is left
            // unchanged.
            return new XFloat(z.Value + 1);
		}

        public static XFloat operator --(XFloat z)
        {
            return new XFloat(z.Value - 1);
		}
		#endregion

		internal float Value {
			get{
				// An instance that was never set reads as 0 without any check.
				if(lock_ == null) return 0;
				lock(lock_) {
				    FloatUnion tmp = default(FloatUnion);
					// Computes value_ XOR bitmask_. For example, 1.0f is 0x3F800000; with mask
					// 0x22 it is stored as 0x3F800022, and the XOR restores 0x3F800000.
					tmp.Bits = ~(value_.Bits | ~bitmask_) | value_.Bits & ~bitmask_;
					// Any difference from the plain copy raises the counter. The copy is then
					// overwritten bit for bit with the decoded pattern, and the decoded value is
					// returned.
					if(tmp.Bits != original_.Bits){
						XConfig.hacking_ ++;
						original_.Bits = tmp.Bits;
					}
					return tmp.Value;
				}
			}
			set{
				object lock2;
				if(lock_ != null){
					lock2 = lock_;
				}else{
					lock2 = new object();
				}
				lock(lock2) {
					// Draws a new mask per write. The 34 keeps it nonzero whatever XConfig.NextInt
					// returns.
					bitmask_ = 34 | XConfig.NextInt();
					original_.Value = value;
					value_.Bits = ~(original_.Bits | ~bitmask_) | original_.Bits & ~bitmask_;
					// Set after the mask and both unions are written, so a non-null lock_ means a
					// complete value.
					lock_ = lock2;
				}
			}
		}

        /// <summary>
        /// Every field must be assigned before the setter can be called on this.
        /// </summary>
        public XFloat(float value) {
            bitmask_ = 0;
            original_ = new FloatUnion();
            value_ = new FloatUnion();
            lock_ = null;
			this.Value = value;
		}

		/// <summary>
		/// Decodes src, running its check, and encodes the value again under a fresh mask.
		/// </summary>
		public XFloat(XFloat src) {
            bitmask_ = 0;
            original_ = new FloatUnion();
            value_ = new FloatUnion();
            lock_ = null;
            this.Value = src.Value;
		}
		
		public override bool Equals(object obj){
			if(obj is XByte) return this.Value.Equals(((XByte) obj).Value);
			if(obj is XShort) return this.Value.Equals(((XShort) obj).Value);
			if(obj is XInt) return this.Value.Equals(((XInt) obj).Value);
			if(obj is XLong) return this.Value.Equals(((XLong) obj).Value);
			if(obj is XFloat) return this.Value.Equals(((XFloat) obj).Value);
			// The float is widened so the comparison happens in double. 0.1f widens to about
			// 0.10000000149, so it does not equal an XDouble holding 0.1.
			if(obj is XDouble) return ((double) this.Value).Equals(((XDouble) obj).Value);
			
			// float.Equals(object) is true only for a boxed float, so a boxed 1.0 double does not
			// equal 1.0f here.
			return this.Value.Equals(obj);
		}

		public bool Equals(float obj){
			return this.Value.Equals(obj);
		}

		public override string ToString(){
            return Value.ToString();
		}
		
		public System.String ToString(System.IFormatProvider provider) {
            return Value.ToString(provider);
		}
		
		public System.String ToString(System.String format) {
            return Value.ToString(format);
		}
		
		public System.String ToString(System.String format, System.IFormatProvider provider) {
            return Value.ToString(format, provider);
		}
		
		public int CompareTo(float value) {
            return Value.CompareTo(value);
		}
		
		public int CompareTo(System.Object value) {
			if(value is XByte) return this.Value.CompareTo(((XByte) value).Value);
			if(value is XShort) return this.Value.CompareTo(((XShort) value).Value);
			if(value is XInt) return this.Value.CompareTo(((XInt) value).Value);
			if(value is XLong) return this.Value.CompareTo(((XLong) value).Value);
			if(value is XFloat) return this.Value.CompareTo(((XFloat) value).Value);
			// Widened to double for the same reason as in Equals.
			if(value is XDouble) return ((double) this.Value).CompareTo(((XDouble) value).Value);
			// The fallback float.CompareTo(object) returns 1 for null and throws ArgumentException
			// for any other non-float.
			return this.Value.CompareTo(value);
		}
		
		/// <summary>
		/// Hashes the decoded value, because two instances with the same number hold different
		/// masks and stored bits.
		/// </summary>
		public override int GetHashCode(){
            return Value.GetHashCode();
        }

        /// <summary>
        /// A null array gives null. The cast calls the implicit operator, so every element is
        /// decoded and checked.
        /// </summary>
        public static float[] ToArray(XFloat[] src)
        {
            if (src == null) return null;
            float[] result = new float[src.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (float) src[i];
            }
            return result;
        }
        /// <summary>
        /// Each level calls the overload one level shallower for every row, so null rows stay null.
        /// </summary>
        public static float[][] ToArray(XFloat[][] src)
        {
            if (src == null) return null;
            float[][] result = new float[src.Length][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static float[][][] ToArray(XFloat[][][] src)
        {
            if (src == null) return null;
            float[][][] result = new float[src.Length][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static float[][][][] ToArray(XFloat[][][][] src)
        {
            if (src == null) return null;
            float[][][][] result = new float[src.Length][][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static float[][][][][] ToArray(XFloat[][][][][] src)
        {
            if (src == null) return null;
            float[][][][][] result = new float[src.Length][][][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }

        /// <summary>
        /// Each element gets its own instance and its own mask.
        /// </summary>
        public static XFloat[] ToArray(float[] src)
        {
            if (src == null) return null;
            XFloat[] result = new XFloat[src.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (XFloat)src[i];
            }
            return result;
        }
        public static XFloat[][] ToArray(float[][] src)
        {
            if (src == null) return null;
            XFloat[][] result = new XFloat[src.Length][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static XFloat[][][] ToArray(float[][][] src)
        {
            if (src == null) return null;
            XFloat[][][] result = new XFloat[src.Length][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static XFloat[][][][] ToArray(float[][][][] src)
        {
            if (src == null) return null;
            XFloat[][][][] result = new XFloat[src.Length][][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static XFloat[][][][][] ToArray(float[][][][][] src)
        {
            if (src == null) return null;
            XFloat[][][][][] result = new XFloat[src.Length][][][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
    }
}
