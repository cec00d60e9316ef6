/*
 * An integer circle: a Point position (X, Y, H) and a radius, plus a private empty flag that lets
 * a value behave like null. Equality, the truth operators, ToString and Serialize all check that
 * flag first. An empty circle compares equal to null and to any other empty circle, and it refuses
 * to serialize. The implicit conversion to CircleF carries the flag across.
 */
using bririlin.unity.util;

namespace bririlin.unity.type
{
	public struct Circle : ISerializable
	{
		/// <summary>
		/// Built with the internal constructor, so it is empty; its coordinates are ignored by
		/// equality and ToString.
		/// </summary>
		public static Circle Null = new Circle(0, 0, 0, 0, true);

		public int X
		{
			get { return Position.X; }
			set { Position.X = value; }
		}

		public int Y
		{
			get { return Position.Y; }
			set { Position.Y = value; }
		}

		public int H
		{
			get { return Position.H; }
			set { Position.H = value; }
		}

		public bool IsEmpty
		{
			get { return empty_; }
		}

		public Point Position;
		public int Radius;

		private bool empty_;

		/// <summary>
		/// The public constructors, like default(Circle), leave empty_ false, so only the internal
		/// constructor can make an empty circle.
		/// </summary>
		public Circle(int x, int y, int h, int radius)
			: this()
		{
			Position = new Point(x, y, h);
			Radius = radius;
		}

		internal Circle(int x, int y, int h, int radius, bool empty)
			: this()
		{
			Position = new Point(x, y, h);
			Radius = radius;
			this.empty_ = empty;
		}

		public Circle(Point position, int radius)
			: this()
		{
			Position = position;
			Radius = radius;
		}

		public void Set(int x, int y, int h, int radius)
		{
			Position = new Point(x, y, h);
			Radius = radius;
		}

		public void Set(Point position, int radius)
		{
			Position = position;
			Radius = radius;
		}

		public static implicit operator CircleF(Circle circle)
		{
			return new CircleF(circle.X, circle.Y, circle.H, circle.Radius, circle.empty_);
		}

		/// <summary>
		/// Two empty circles are equal whatever their coordinates, and an empty and a non-empty
		/// circle never are. For example, Circle.Null == null is true, while new Circle(0,0,0,0) ==
		/// null is false.
		/// </summary>
		public static bool operator ==(Circle a, object b)
		{
			if (b is Circle)
			{
				var r = (Circle)b;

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
				// A non-Circle argument falls back to Equals, which a boxed Circle never reaches
				// because the branch above handles it.
				return (b == null ? a.empty_ ? true : false : a.Equals(b));
			}
		}

		public static bool operator !=(Circle a, object b)
		{
			return !(a == b);
		}

		/// <summary>
		/// The true and false operators make if (circle) test for a non-empty circle.
		/// </summary>
		public static bool operator true(Circle a)
		{
			return !a.empty_;
		}

		public static bool operator false(Circle a)
		{
			return a.empty_;
		}

		public static bool operator !(Circle a)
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
		/// Writes X, Y, H and Radius as four ints, and Deserialize must read them back in that same
		/// order.
		/// </summary>
		public void Serialize(java.io.OutputStream stream)
		{
			if (empty_)
			{
				throw new System.NullReferenceException();
			}
			StreamUtil.WriteInt(stream, Position.X);
			StreamUtil.WriteInt(stream, Position.Y);
			StreamUtil.WriteInt(stream, Position.H);
			StreamUtil.WriteInt(stream, Radius);
		}

		public void Deserialize(java.io.InputStream stream)
		{
			// The empty flag is neither written nor read, so deserializing into Circle.Null leaves
			// it marked empty.
			Position.X = StreamUtil.ReadInt(stream);
			Position.Y = StreamUtil.ReadInt(stream);
			Position.H = StreamUtil.ReadInt(stream);
			Radius = StreamUtil.ReadInt(stream);
		}
	}
}
