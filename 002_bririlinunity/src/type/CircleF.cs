/*
 * A float counterpart of Circle: a PointF position (X, Y, H), a radius, and a private empty flag
 * used as a null marker. Equality compares floats exactly and treats any two empty values as
 * equal. ToString prints "null" for empty values. Serialize rejects them and otherwise writes four
 * floats. The explicit conversion to Circle truncates each component and keeps the flag.
 */
using bririlin.unity.util;

namespace bririlin.unity.type
{
	public struct CircleF : ISerializable
	{
		public static CircleF Null = new CircleF(0, 0, 0, 0, true);

		public float X
		{
			get { return Position.X; }
			set { Position.X = value; }
		}

		public float Y
		{
			get { return Position.Y; }
			set { Position.Y = value; }
		}

		public float H
		{
			get { return Position.H; }
			set { Position.H = value; }
		}

		public bool IsEmpty
		{
			get { return empty_; }
		}

		public PointF Position;
		public float Radius;

		private bool empty_;

		/// <summary>
		/// The public constructors leave empty_ false, so only the internal constructor, used by
		/// Null and by Circle's conversion, sets it.
		/// </summary>
		public CircleF(float x, float y, float h, float radius)
			: this()
		{
			Position = new PointF(x, y, h);
			Radius = radius;
		}

		internal CircleF(float x, float y, float h, float radius, bool empty)
			: this()
		{
			Position = new PointF(x, y, h);
			Radius = radius;
			this.empty_ = empty;
		}

		public CircleF(PointF position, float radius)
			: this()
		{
			Position = position;
			Radius = radius;
		}

		public void Set(float x, float y, float h, float radius)
		{
			Position = new PointF(x, y, h);
			Radius = radius;
		}

		public void Set(PointF position, float radius)
		{
			Position = position;
			Radius = radius;
		}

		/// <summary>
		/// Each float is cast to int, which drops the fraction toward zero: 2.9 becomes 2 and -2.9
		/// becomes -2.
		/// </summary>
		public static explicit operator Circle(CircleF circle)
		{
			return new Circle((int)circle.X, (int)circle.Y, (int)circle.H, (int)circle.Radius, circle.empty_);
		}

		/// <summary>
		/// The coordinates are compared with exact float ==, so values that differ by rounding are
		/// unequal. An empty value is equal to null and to any other empty CircleF.
		/// </summary>
		public static bool operator ==(CircleF a, object b)
		{
			if (b is CircleF)
			{
				var r = (CircleF)b;

				if (a.empty_ != r.empty_)
				{
					return false;
				}
				if (a.empty_)
				{
					return true;
				}

				return a.X == r.X
					&& a.Y == r.Y
					&& a.H == r.H
					&& a.Radius == r.Radius;
			}
			else
			{
				return (b == null ? a.empty_ ? true : false : a.Equals(b));
			}
		}

		public static bool operator !=(CircleF a, object b)
		{
			return !(a == b);
		}

		public static bool operator true(CircleF a)
		{
			return !a.empty_;
		}

		public static bool operator false(CircleF a)
		{
			return a.empty_;
		}

		public static bool operator !(CircleF a)
		{
			return a.empty_;
		}

		public override string ToString()
		{
			if (empty_)
			{
				return "null";
			}
			return "( X:" + X + " Y:" + Y + " H:" + H + " Radius:" + Radius + " )";
		}

		/// <summary>
		/// The field order X, Y, H, Radius must match Deserialize. Deserialize does not touch the
		/// empty flag.
		/// </summary>
		public void Serialize(java.io.OutputStream stream)
		{
			if (empty_)
			{
				throw new System.NullReferenceException();
			}
			StreamUtil.WriteFloat(stream, Position.X);
			StreamUtil.WriteFloat(stream, Position.Y);
			StreamUtil.WriteFloat(stream, Position.H);
			StreamUtil.WriteFloat(stream, Radius);
		}

		public void Deserialize(java.io.InputStream stream)
		{
			Position.X = StreamUtil.ReadFloat(stream);
			Position.Y = StreamUtil.ReadFloat(stream);
			Position.H = StreamUtil.ReadFloat(stream);
			Radius = StreamUtil.ReadFloat(stream);
		}
	}
}
