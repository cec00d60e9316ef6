namespace bririlin.unity.ui
{
	/// <summary>
	/// A rectangle in screen points.
	/// </summary>
	public class Rectangle
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public Rectangle(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		/// <summary>Whether the point lies inside; the right and bottom edges are outside.</summary>
		public bool Contains(int x, int y)
		{
			return X <= x && x < X + Width && Y <= y && y < Y + Height;
		}
	}
}
