/*
 * A fixed-point number with two decimal places, held as one long count of hundredths, so 12.34 is
 * stored as 1234. The arithmetic, comparison and conversion operators all scale int, long and
 * float operands by 100 to work on that long. Mixed operators that return int or long use only the
 * whole part. Parse and ToString use "whole.hundredths" text, and serialization writes the single
 * long.
 */
using System;
using java.io;
using bririlin.unity.util;

namespace bririlin.unity.type
{
	public struct FixedFloat : ISerializable, IComparable
	{
		public int Integer
		{
			// Division truncates toward zero, so -1234 gives -12, and Decimal gives -34 for the
			// same value.
			get { return (int)(value_ / 100); }
			set
			{
				// Keeps the magnitude of the current hundredths, and the sign comes only from the
				// new whole part. For example, -12.34 with Integer = 5 becomes 5.34.
				value_ = Math.Abs(value) * 100 + (Math.Abs(value_) % 100);
				if (value < 0) value_ *= -1;
			}
		}
		
		public int Decimal
		{
			get { return (int)(value_ % 100); }
			set
			{
				// The new value is not reduced modulo 100, so it can carry into the whole part:
				// 12.00 with Decimal = 150 becomes 13.50.
				value_ = (Math.Abs(value_) / 100) * 100 + Math.Abs(value);
				if (value < 0) value_ *= -1;
			}
		}

		public long Value
		{
			get { return value_; }
			set { value_ = value; }
		}

		private long value_;

		public static explicit operator int(FixedFloat v)
		{
			return (int)(v.value_ / 100);
		}

		public static implicit operator float(FixedFloat v)
		{
			return v.value_ / 100.0f;
		}

		public static implicit operator FixedFloat(int v)
		{
			return new FixedFloat(v, 0);
		}

		public static implicit operator FixedFloat(float v)
		{
			// Adds 0.1 before truncating, so a product that lands just below a whole hundredth
			// still reaches it. For example, 1.25f gives whole part 1 and hundredths (int)125.1 %
			// 100 = 25.
			return new FixedFloat((int)v, (int)((v * 100.0f) + 0.1f) % 100);
		}

		public FixedFloat(int value)
		{
			value_ = value * 100;
		}

		public FixedFloat(float value)
		{
			// Unlike the implicit float conversion, this truncates value*100 with no 0.1 nudge.
			value_ = (long)(value * 100);
		}

		public FixedFloat(int intValue, int decimalValue)
		{
			// The result is negative if either part is negative, and the hundredths are taken
			// modulo 100. For example, (3, 5) gives 3.05 and (-3, 50) gives -3.50.
			value_ = Math.Abs(intValue) * 100 + (Math.Abs(decimalValue) % 100);
			if (intValue < 0 || decimalValue < 0) value_ *= -1;
		}

		/// <summary>
		/// Returns an int built from the whole part only, so 5 + 2.75 gives 7. The float overload
		/// keeps the fraction.
		/// </summary>
		public static int operator +(int z, FixedFloat w)
		{
			return z + w.Integer;
		}

		public static long operator +(long z, FixedFloat w)
		{
			return z + w.Integer;
		}

		public static float operator +(float z, FixedFloat w)
		{
			return z + w.value_ / 100.0f;
		}

		public static FixedFloat operator +(FixedFloat z, int w)
		{
			z.value_ = z.value_ + w * 100;
			return z;
		}

		public static FixedFloat operator +(FixedFloat z, long w)
		{
			z.value_ = z.value_ + w * 100;
			return z;
		}

		public static FixedFloat operator +(FixedFloat z, float w)
		{
			// The float operand gets the same 0.1 nudge as the implicit float conversion.
			z.value_ = z.value_ + (long)((w * 100) + 0.1f);
			return z;
		}

		public static FixedFloat operator +(FixedFloat z, FixedFloat w)
		{
			FixedFloat result;

			result.value_ = z.value_ + w.value_;

			return result;
		}

		public static int operator -(int z, FixedFloat w)
		{
			return z - w.Integer;
		}

		public static long operator -(long z, FixedFloat w)
		{
			return z - w.Integer;
		}

		public static float operator -(float z, FixedFloat w)
		{
			return z - w.value_ / 100.0f;
		}

		public static FixedFloat operator -(FixedFloat z, int w)
		{
			z.value_ = z.value_ - w * 100;
			return z;
		}

		public static FixedFloat operator -(FixedFloat z, long w)
		{
			z.value_ = z.value_ - w * 100;
			return z;
		}

		public static FixedFloat operator -(FixedFloat z, float w)
		{
			z.value_ = z.value_ - (long)((w * 100) + 0.1f);
			return z;
		}

		public static FixedFloat operator -(FixedFloat z, FixedFloat w)
		{
			FixedFloat result;

			result.value_ = z.value_ - w.value_;

			return result;
		}

		public static int operator *(int z, FixedFloat w)
		{
			return (int)((z * w.value_) / 100);
		}

		public static long operator *(long z, FixedFloat w)
		{
			return (z * w.value_) / 100;
		}

		public static float operator *(float z, FixedFloat w)
		{
			return (z * w.value_) / 100;
		}

		public static FixedFloat operator *(FixedFloat z, int w)
		{
			z.value_ = z.value_ * w;
			return z;
		}

		public static FixedFloat operator *(FixedFloat z, long w)
		{
			z.value_ = z.value_ * w;
			return z;
		}

		public static FixedFloat operator *(FixedFloat z, float w)
		{
			z.value_ = (long)(z.value_ * w);
			return z;
		}

		/// <summary>
		/// The product of two hundredth counts is divided by 100 to keep the scale: 1.50 * 2.00
		/// becomes 150*200/100 = 300, which is 3.00.
		/// </summary>
		public static FixedFloat operator *(FixedFloat z, FixedFloat w)
		{
			FixedFloat result;

			result.value_ = (z.value_ * w.value_) / 100;

			return result;
		}

		public static int operator /(int z, FixedFloat w)
		{
			// A zero w.value_ throws DivideByZeroException here and in the long and FixedFloat
			// overloads, while the float overload returns an infinity.
			return (int)((z * 100) / w.value_);
		}

		public static long operator /(long z, FixedFloat w)
		{
			return (z * 100) / w.value_;
		}

		public static float operator /(float z, FixedFloat w)
		{
			return (z * 100) / w.value_;
		}

		public static FixedFloat operator /(FixedFloat z, int w)
		{
			z.value_ = z.value_ / w;
			return z;
		}

		public static FixedFloat operator /(FixedFloat z, long w)
		{
			z.value_ = z.value_ / w;
			return z;
		}

		public static FixedFloat operator /(FixedFloat z, float w)
		{
			z.value_ = (long)(z.value_ / w);
			return z;
		}

		public static FixedFloat operator /(FixedFloat z, FixedFloat w)
		{
			FixedFloat result;

			// The dividend is scaled by 100 first: 3.00 / 2.00 becomes 30000/200 = 150, which is
			// 1.50.
			result.value_ = (z.value_ * 100) / w.value_;

			return result;
		}

		public static FixedFloat operator ++(FixedFloat z)
		{
			// Increment and decrement step by one whole unit, that is 100 hundredths.
			z.value_ += 100;
			return z;
		}

		public static FixedFloat operator --(FixedFloat z)
		{
			z.value_ -= 100;
			return z;
		}

		public static bool operator ==(FixedFloat a, int b)
		{
			return a.value_ == b * 100;
		}

		public static bool operator !=(FixedFloat a, int b)
		{
			return !(a == b);
		}

		public static bool operator ==(FixedFloat a, long b)
		{
			return a.value_ == b * 100;
		}

		public static bool operator !=(FixedFloat a, long b)
		{
			return !(a == b);
		}

		public static bool operator ==(FixedFloat a, float b)
		{
			// == truncates b*100 to a long, while the float <, >, <= and >= compare against the
			// untruncated product. So 1.23 == 1.235f is true, yet 1.23 < 1.235f is also true.
			return a.value_ == (long)(b * 100);
		}

		public static bool operator !=(FixedFloat a, float b)
		{
			return !(a == b);
		}

		public static bool operator ==(FixedFloat a, FixedFloat b)
		{
			return a.value_ == b.value_;
		}

		public static bool operator !=(FixedFloat a, FixedFloat b)
		{
			return !(a == b);
		}

		public static bool operator <(FixedFloat a, int b)
		{
			return a.value_ < b * 100;
		}

		public static bool operator <(FixedFloat a, long b)
		{
			return a.value_ < b * 100;
		}

		public static bool operator <(FixedFloat a, float b)
		{
			return a.value_ < b * 100;
		}

		public static bool operator <(FixedFloat a, FixedFloat b)
		{
			return a.value_ < b.value_;
		}

		public static bool operator >(FixedFloat a, int b)
		{
			return a.value_ > b * 100;
		}

		public static bool operator >(FixedFloat a, long b)
		{
			return a.value_ > b * 100;
		}

		public static bool operator >(FixedFloat a, float b)
		{
			return a.value_ > b * 100;
		}

		public static bool operator >(FixedFloat a, FixedFloat b)
		{
			return a.value_ > b.value_;
		}

		public static bool operator <=(FixedFloat a, int b)
		{
			return a.value_ <= b * 100;
		}

		public static bool operator <=(FixedFloat a, long b)
		{
			return a.value_ <= b * 100;
		}

		public static bool operator <=(FixedFloat a, float b)
		{
			return a.value_ <= b * 100;
		}

		public static bool operator <=(FixedFloat a, FixedFloat b)
		{
			return a.value_ <= b.value_;
		}

		public static bool operator >=(FixedFloat a, int b)
		{
			return a.value_ >= b * 100;
		}

		public static bool operator >=(FixedFloat a, long b)
		{
			return a.value_ >= b * 100;
		}

		public static bool operator >=(FixedFloat a, float b)
		{
			return a.value_ >= b * 100;
		}

		public static bool operator >=(FixedFloat a, FixedFloat b)
		{
			return a.value_ >= b.value_;
		}

		public override string ToString()
		{
			// With 1205 stored, Decimal is 5, so the text is "12.05".
			if (Decimal < 10)
			{
				return "" + Integer + ".0" + Decimal;
			}
			else
			{
				return "" + Integer + "." + Decimal;
			}
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteLong(stream, value_);
		}

		public void Deserialize(InputStream stream)
		{
			this.value_ = StreamUtil.ReadLong(stream);
		}

		public override int GetHashCode()
		{
			return value_.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj is int) return this == (int)obj;
			if (obj is long) return this == (long)obj;
			if (obj is float) return this == (float)obj;
			if (obj is FixedFloat) return this == (FixedFloat)obj;
			// Types other than int, long, float and FixedFloat fall back to ValueType.Equals.
			return base.Equals(obj);
		}

		public int CompareTo(FixedFloat obj)
		{
			if (this.value_ > obj.value_) return 1;
			if (this.value_ < obj.value_) return -1;
			return 0;
		}

		/// <summary>
		/// For an int, long or float that compares equal, the later type checks fail and the method
		/// returns 0. It also returns 0 for any other type.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is int) {
				int obj_int = (int) obj;
				if (this > obj_int) {
					return 1;
				} else if (this < obj_int) {
					return -1;
				}
			}

			if (obj is long) {
				long obj_int = (long) obj;
				if (this > obj_int) {
					return 1;
				} else if (this < obj_int) {
					return -1;
				}
			}

			if (obj is float) {
				float obj_int = (float) obj;
				if (this > obj_int) {
					return 1;
				} else if (this < obj_int) {
					return -1;
				}
			}

			if (obj is FixedFloat) {
				return CompareTo((FixedFloat) obj);
			}

			return 0;
		}

		public static FixedFloat Parse(string s)
		{
			// The part after the dot is read as a plain integer, not as a fraction. "1.5" gives
			// 1.05, "1.50" gives 1.50, and "1.234" keeps 34. Any segments after a second dot are
			// ignored.
			var spl = s.Split('.');

			if (spl.Length == 1)
			{
				return new FixedFloat(int.Parse(spl[0]), 0);
			}
			else
			{
				return new FixedFloat(int.Parse(spl[0]), int.Parse(spl[1]));
			}
		}

		public static bool TryParse(string s, out FixedFloat result)
		{
			// The result stays 0 when parsing throws, for example on a null, empty or non-numeric
			// part.
			result = (FixedFloat)0;

			try
			{
				result = Parse(s);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
