/*
 * Keeps a double as its bit pattern XORed with a random mask, plus a plain copy of the same value.
 * Each write through Value draws a new mask, encodes the value, and stores both forms. Each read
 * decodes the stored bits and checks them against the plain copy. On a mismatch it increments
 * XConfig.hacking_, makes the decoded value the new copy, and returns it. The conversions, ++ and
 * --, equality, ordering, hashing, formatting and the jagged-array helpers all go through Value,
 * so each construction picks a new mask and each read runs the check.
 */
using System;
using System.Runtime.InteropServices;

namespace bririlin.unity.secure {
	/// <summary>
	/// 改竄耐性を強化したdouble型クラスです
	/// </summary>
	[Serializable]
	[ComVisibleAttribute(true)]
	public struct XDouble: IComparable, IComparable<double>, IEquatable<double>
	{
        /// <summary>
        /// Rebuilt on every write and ORed with 34, so the bits worth 2 and 32 are always set. The
        /// mask is therefore never zero, and the stored pattern always differs from the plain one.
        /// </summary>
        private long bitmask_;
        /// <summary>
        /// Plain copy of the last written value. Reads only compare against it and never return it
        /// directly.
        /// </summary>
        private DoubleUnion original_;
        /// <summary>
        /// Holds original_ XOR bitmask_. Decoding XORs it with the same mask again.
        /// </summary>
        private DoubleUnion value_;
		/// <summary>
		/// Stays null until the setter's first write finishes. Copying the struct copies this
		/// reference, so copies share the lock object but keep their own fields.
		/// </summary>
		private object lock_;

		#region 型変換定義

		/// <summary>
		/// XDouble to double型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator double(XDouble s){
		    return s.Value;
		}

		/// <summary>
		/// XDouble to XShort型への明示的変換をサポート
		/// </summary>
		public static explicit operator XShort(XDouble s){
			// Casting a double to short drops the fraction toward zero, so 3.9 becomes 3 and -3.9
			// becomes -3. A new XShort then encodes the result.
			return new XShort((short) s.Value);
		}

		/// <summary>
		/// XDouble to XInt型への明示的変換をサポート
		/// </summary>
		public static explicit operator XInt(XDouble s){
			return new XInt((int) s.Value);
		}

		/// <summary>
		/// XDouble to XLong型への明示的変換をサポート
		/// </summary>
		public static explicit operator XLong(XDouble s){
			return new XLong((long) s.Value);
		}

		/// <summary>
		/// float to XDouble型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator XDouble(float s){
			// Widening float to double is exact, so the new XDouble holds the same number the
			// float did.
			return new XDouble((double) s);
		}

		/// <summary>
		/// double to XDouble型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator XDouble(double s){
			return new XDouble(s);
		}

		/// <summary>
		/// int to XDouble型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator XDouble(int s){
			return new XDouble((double) s);
		}

		/// <summary>
		/// XFloat to XDouble型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator XDouble(XFloat s){
			// Decodes the XFloat first, so its tamper check runs. The widened value is then
			// encoded under a fresh mask, not the XFloat's mask.
			return new XDouble((double) s.Value);
		}

		/// <summary>
		/// XShort to XDouble型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator XDouble(XShort s){
			return new XDouble((double) s.Value);
		}

		/// <summary>
		/// XInt to XDouble型への暗黙的変換をサポート
		/// </summary>
		public static implicit operator XDouble(XInt s){
			return new XDouble((double) s.Value);
		}

        /// <summary>
        /// Builds a new instance instead of changing z, so the incremented value is encoded under a
        /// new mask. For example, 2.5 becomes 3.5.
        /// </summary>
        public static XDouble operator ++(XDouble z){
            return new XDouble(z.Value + 1);
		}

        public static XDouble operator --(XDouble z)
        {
			return new XDouble(z.Value - 1);
		}
		#endregion
		
		internal double Value {
			get{
				// A default instance, such as an element of new XDouble[n], never ran the setter.
				// It reads as 0 and skips the check.
				if(lock_ == null) return 0;
				lock(lock_) {
				    DoubleUnion tmp = default(DoubleUnion);
					// This is value_ XOR bitmask_, because ~(v | ~m) equals ~v & m and v & ~m
					// keeps the other bits. For example, 1.0 is 0x3FF0000000000000; with mask 0x22
					// it is stored as 0x3FF0000000000022 and decodes back.
					tmp.Bits = ~(value_.Bits | ~bitmask_) | value_.Bits & ~bitmask_;
					// A mismatch means value_ or original_ changed without going through the
					// setter. The decoded value wins: it is written into original_ of the instance
					// being read and then returned.
					if(tmp.Bits != original_.Bits){
						XConfig.hacking_ ++;
						original_.Value = tmp.Value;
					}
					return tmp.Value;
				}
			}
			set{
				object lock2;
				if(lock_ != null){
					lock2 = lock_;
				}else{
					// The first write creates the lock object. Later writes reuse the one already
					// there.
					lock2 = new object();
				}
				lock(lock2) {
					// Draws a new mask on every write. ORing with 34 keeps it nonzero whatever
					// XConfig.NextLong returns.
					bitmask_ = 34L | XConfig.NextLong();
					original_.Value = value;
					// Encodes with the same XOR identity the getter uses to decode.
					value_.Bits = ~(original_.Bits | ~bitmask_) | original_.Bits & ~bitmask_;
					// Assigned last, so lock_ becomes non-null only after the mask, the copy and
					// the encoded bits are all in place.
					lock_ = lock2;
				}
			}
		}

        /// <summary>
        /// A struct constructor must assign every field before it calls a member on this, which is
        /// why the fields are zeroed before the setter runs.
        /// </summary>
        public XDouble(double value) {
            bitmask_ = 0;
            original_ = new DoubleUnion();
            value_ = new DoubleUnion();
            lock_ = null;
			this.Value = value;
		}

		/// <summary>
		/// Decodes src, which runs its check, then re-encodes under a new mask. The two instances
		/// never share a mask or stored bits.
		/// </summary>
		public XDouble(XDouble src) {
            bitmask_ = 0;
            original_ = new DoubleUnion();
            value_ = new DoubleUnion();
            lock_ = null;
            this.Value = src.Value;
		}
		
		/// <summary>
		/// Each wrapper type is unwrapped and compared by decoded value. Anything else goes to
		/// double.Equals(object), which is true only for a boxed double: with 1.0 stored,
		/// Equals((object)1) is false and Equals((object)1.0) is true.
		/// </summary>
		public override bool Equals(object obj){
			if(obj is XByte) return this.Value.Equals(((XByte) obj).Value);
			if(obj is XShort) return this.Value.Equals(((XShort) obj).Value);
			if(obj is XInt) return this.Value.Equals(((XInt) obj).Value);
			if(obj is XLong) return this.Value.Equals(((XLong) obj).Value);
			if(obj is XFloat) return this.Value.Equals(((XFloat) obj).Value);
			if(obj is XDouble) return this.Value.Equals(((XDouble) obj).Value);
			
			return this.Value.Equals(obj);
		}

		public bool Equals(double obj){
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
		
		public int CompareTo(double value) {
            return Value.CompareTo(value);
		}
		
		/// <summary>
		/// The fallback double.CompareTo(object) returns 1 for null and throws ArgumentException
		/// for any other non-double, such as a boxed int.
		/// </summary>
		public int CompareTo(System.Object value) {
			if(value is XByte) return this.Value.CompareTo(((XByte) value).Value);
			if(value is XShort) return this.Value.CompareTo(((XShort) value).Value);
			if(value is XInt) return this.Value.CompareTo(((XInt) value).Value);
			if(value is XLong) return this.Value.CompareTo(((XLong) value).Value);
			if(value is XFloat) return this.Value.CompareTo(((XFloat) value).Value);
			if(value is XDouble) return this.Value.CompareTo(((XDouble) value).Value);
			return this.Value.CompareTo(value);
		}
		
		/// <summary>
		/// Hashes the decoded number rather than the fields. Equal values still have different
		/// masks and stored bits, and hashing the number keeps the result consistent with Equals.
		/// </summary>
		public override int GetHashCode(){
            return Value.GetHashCode();
        }

        /// <summary>
        /// A null array gives null. Each element is read through the implicit conversion, so
        /// default elements come back as 0.
        /// </summary>
        public static double[] ToArray(XDouble[] src) {
            if (src == null) return null;
            double[] result = new double[src.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (double)src[i];
            }
            return result;
        }
        /// <summary>
        /// Each deeper overload calls the next shallower one for every row. Null rows therefore
        /// stay null and jagged row lengths are kept.
        /// </summary>
        public static double[][] ToArray(XDouble[][] src)
        {
            if (src == null) return null;
            double[][] result = new double[src.Length][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static double[][][] ToArray(XDouble[][][] src)
        {
            if (src == null) return null;
            double[][][] result = new double[src.Length][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static double[][][][] ToArray(XDouble[][][][] src)
        {
            if (src == null) return null;
            double[][][][] result = new double[src.Length][][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static double[][][][][] ToArray(XDouble[][][][][] src)
        {
            if (src == null) return null;
            double[][][][][] result = new double[src.Length][][][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }

        /// <summary>
        /// Each element is encoded separately and gets its own mask.
        /// </summary>
        public static XDouble[] ToArray(double[] src)
        {
            if (src == null) return null;
            XDouble[] result = new XDouble[src.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (XDouble)src[i];
            }
            return result;
        }
        public static XDouble[][] ToArray(double[][] src)
        {
            if (src == null) return null;
            XDouble[][] result = new XDouble[src.Length][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static XDouble[][][] ToArray(double[][][] src)
        {
            if (src == null) return null;
            XDouble[][][] result = new XDouble[src.Length][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static XDouble[][][][] ToArray(double[][][][] src)
        {
            if (src == null) return null;
            XDouble[][][][] result = new XDouble[src.Length][][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
        }
        public static XDouble[][][][][] ToArray(double[][][][][] src)
        {
            if (src == null) return null;
            XDouble[][][][][] result = new XDouble[src.Length][][][][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToArray(src[i]);
            }
            return result;
		}
    }
}
