using java.lang;
using java.util;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace main
{
	/// <summary>
	/// Static helpers shared by the game: arrays, numbers in data text, random numbers, angles and a
	/// few drawing shortcuts.
	/// Data text cells hold numbers split by ',' ; deeper levels are split by ':', '/', ';' and
	/// '_' in that order, e.g. "1,2:3,4" is {{1,2},{3,4}}. An empty cell is an empty array.
	/// </summary>
	public class Util
	{
		/// <summary>
		/// Separators of the data text, from the innermost level outwards.
		/// </summary>
		private static readonly string[] SEPARATORS = { ",", ":", "/", ";", "_" };

		private static System.Random random_ = new System.Random();

#region Random
		/// <summary>
		/// Restarts the random sequence from seed.
		/// </summary>
		public static void Randomize(long seed)
		{
			random_ = new System.Random((int)(seed ^ (seed >> 32)));
		}

		/// <summary>
		/// A number from 0 to max - 1; 0 when max is 0 or less.
		/// </summary>
		public static int Random(int max)
		{
			if (max <= 0)
			{
				return 0;
			}
			return random_.Next(max);
		}

		/// <summary>
		/// Picks an index with the chance of each entry's weight, e.g. {1, 3} gives 1 three times
		/// in four. -1 when every weight is 0 or less.
		/// </summary>
		public static int RandomChoice(int[] weights)
		{
			int sum = 0;
			for (int i = 0; i < weights.Length; i++)
			{
				if (weights[i] > 0)
				{
					sum += weights[i];
				}
			}
			return RandomChoice(weights, sum);
		}

		/// <summary>
		/// RandomChoice with the sum of the weights already known.
		/// </summary>
		public static int RandomChoice(int[] weights, int sum)
		{
			if (sum <= 0)
			{
				return -1;
			}
			int r = Random(sum);
			for (int i = 0; i < weights.Length; i++)
			{
				if (weights[i] <= 0)
				{
					continue;
				}
				if (r < weights[i])
				{
					return i;
				}
				r -= weights[i];
			}
			return -1;
		}
#endregion

#region Arrays
		/// <summary>
		/// Swaps entries a and b.
		/// </summary>
		public static void ArrayChange<T>(T[] array, int a, int b)
		{
			T tmp = array[a];
			array[a] = array[b];
			array[b] = tmp;
		}

		public static void ArrayChange(System.Collections.IList list, int a, int b)
		{
			object tmp = list[a];
			list[a] = list[b];
			list[b] = tmp;
		}

		public static void ArrayChange(Vector vector, int a, int b)
		{
			object tmp = vector.ElementAt(a);
			vector.SetElementAt(vector.ElementAt(b), a);
			vector.SetElementAt(tmp, b);
		}

		/// <summary>
		/// A new array with the same entries (rows of a jagged array are shared); null stays null.
		/// </summary>
		public static T[] ArrayCopy<T>(T[] array)
		{
			if (array == null)
			{
				return null;
			}
			return (T[])array.Clone();
		}

		/// <summary>
		/// A copy of array lengthened (or cut) to length; new entries hold their default.
		/// </summary>
		public static T[] ArrayExpand<T>(T[] array, int length)
		{
			T[] result = new T[length];
			if (array != null)
			{
				System.Array.Copy(array, result, System.Math.Min(array.Length, length));
			}
			return result;
		}

		/// <summary>
		/// ArrayExpand with new entries set to fill.
		/// </summary>
		public static T[] ArrayExpand<T>(T[] array, int length, T fill)
		{
			int old = (array == null) ? 0 : array.Length;
			T[] result = ArrayExpand(array, length);
			for (int i = old; i < length; i++)
			{
				result[i] = fill;
			}
			return result;
		}

		/// <summary>
		/// A copy of array without entry index.
		/// </summary>
		public static T[] ArrayRemove<T>(T[] array, int index)
		{
			T[] result = new T[array.Length - 1];
			System.Array.Copy(array, 0, result, 0, index);
			System.Array.Copy(array, index + 1, result, index, array.Length - index - 1);
			return result;
		}

		/// <summary>
		/// Sets every entry to value, through all levels of a jagged array.
		/// </summary>
		public static void ArrayInit<T>(T[] array, T value)
		{
			if (array == null)
			{
				return;
			}
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = value;
			}
		}

		public static void ArrayInit<T>(T[][] array, T value)
		{
			if (array == null)
			{
				return;
			}
			for (int i = 0; i < array.Length; i++)
			{
				ArrayInit(array[i], value);
			}
		}

		public static void ArrayInit<T>(T[][][] array, T value)
		{
			if (array == null)
			{
				return;
			}
			for (int i = 0; i < array.Length; i++)
			{
				ArrayInit(array[i], value);
			}
		}

		/// <summary>
		/// Index of the first value in the whole array, or -1.
		/// </summary>
		public static int Search<T>(T[] array, T value)
		{
			return Search(array, value, 0, -1);
		}

		/// <summary>
		/// Index of the first value from start up to (not including) end, or -1; end -1 means the
		/// end of the array.
		/// </summary>
		public static int Search<T>(T[] array, T value, int start, int end)
		{
			if (array == null)
			{
				return -1;
			}
			if (end < 0 || end > array.Length)
			{
				end = array.Length;
			}
			for (int i = start; i < end; i++)
			{
				if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(array[i], value))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The JInteger entries of vector as an int array.
		/// </summary>
		public static int[] IntegerVectorToIntAry(Vector vector)
		{
			int[] result = new int[vector.Size()];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = ((JInteger)vector.ElementAt(i)).IntValue();
			}
			return result;
		}
#endregion

#region Data text
		/// <summary>
		/// "1,2,3" as {1, 2, 3}.
		/// </summary>
		public static int[] GetIntArray(string text)
		{
			return ParseInts(text, 0);
		}

		public static int[][] GetInt2Array(string text)
		{
			string[] parts = SplitLevel(text, 1);
			int[][] result = new int[parts.Length][];
			for (int i = 0; i < parts.Length; i++)
			{
				result[i] = ParseInts(parts[i], 0);
			}
			return result;
		}

		public static int[][][] GetInt3Array(string text)
		{
			string[] parts = SplitLevel(text, 2);
			int[][][] result = new int[parts.Length][][];
			for (int i = 0; i < parts.Length; i++)
			{
				result[i] = GetInt2Array(parts[i]);
			}
			return result;
		}

		public static int[][][][] GetInt4Array(string text)
		{
			string[] parts = SplitLevel(text, 3);
			int[][][][] result = new int[parts.Length][][][];
			for (int i = 0; i < parts.Length; i++)
			{
				result[i] = GetInt3Array(parts[i]);
			}
			return result;
		}

		public static int[][][][][] GetInt5Array(string text)
		{
			string[] parts = SplitLevel(text, 4);
			int[][][][][] result = new int[parts.Length][][][][];
			for (int i = 0; i < parts.Length; i++)
			{
				result[i] = GetInt4Array(parts[i]);
			}
			return result;
		}

		public static byte[] GetByteArray(string text)
		{
			int[] values = GetIntArray(text);
			byte[] result = new byte[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				result[i] = (byte)values[i];
			}
			return result;
		}

		public static sbyte[] GetSByteArray(string text)
		{
			int[] values = GetIntArray(text);
			sbyte[] result = new sbyte[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				result[i] = (sbyte)values[i];
			}
			return result;
		}

		public static short[] GetShortArray(string text)
		{
			int[] values = GetIntArray(text);
			short[] result = new short[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				result[i] = (short)values[i];
			}
			return result;
		}

		public static short[][] GetShort2Array(string text)
		{
			string[] parts = SplitLevel(text, 1);
			short[][] result = new short[parts.Length][];
			for (int i = 0; i < parts.Length; i++)
			{
				result[i] = GetShortArray(parts[i]);
			}
			return result;
		}

		/// <summary>
		/// Splits text at the separator of level; null or empty text has no parts.
		/// </summary>
		private static string[] SplitLevel(string text, int level)
		{
			if (text == null || StringEx.Length(text) == 0)
			{
				return new string[0];
			}
			return StringUtil.Split(text, SEPARATORS[level]);
		}

		private static int[] ParseInts(string text, int level)
		{
			string[] parts = SplitLevel(text, level);
			int[] result = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				result[i] = JInteger.ParseInt(parts[i].Trim());
			}
			return result;
		}

		/// <summary>
		/// "dir/name.ext" as "dir/name": the extension is dropped, the folder kept.
		/// </summary>
		public static string GetFileNameWithoutExtension(string path)
		{
			int dot = path.LastIndexOf('.');
			int slash = path.LastIndexOf('/');
			if (dot <= slash)
			{
				return path;
			}
			return path.Substring(0, dot);
		}
#endregion

#region Numbers
		/// <summary>
		/// Number of decimal digits, e.g. 0 gives 1 and -120 gives 3.
		/// </summary>
		public static int GetNumFigures(long value)
		{
			if (value < 0)
			{
				value = -value;
			}
			int figures = 1;
			while (value >= 10)
			{
				value /= 10;
				figures++;
			}
			return figures;
		}

		/// <summary>
		/// Width of text in half-width characters: full-width characters count 2.
		/// </summary>
		public static int GetStringLength(string text)
		{
			int length = 0;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				length += (c < 0x80 || (c >= 0xff61 && c <= 0xff9f)) ? 1 : 2;
			}
			return length;
		}

		/// <summary>
		/// value rounded to the nearest whole number.
		/// </summary>
		public static int Around(float value)
		{
			return (int)System.Math.Floor(value + 0.5f);
		}

		/// <summary>
		/// Like Graph.Easing, but the curve is a parabola: edging &gt; 0 starts fast and slows down,
		/// edging &lt; 0 starts slow; 100 is the steepest. Before frame 0 it is v0, from length on v1.
		/// </summary>
		public static float Easing2(float v0, float v1, float length, float frame, float edging)
		{
			if (frame < 0)
			{
				return v0;
			}
			if (frame >= length)
			{
				return v1;
			}
			float t = frame / length;
			t += edging / 100f * t * (1f - t);
			return v0 + (v1 - v0) * t;
		}

		public static int Easing2(int v0, int v1, int length, int frame, int edging)
		{
			return (int)Easing2((float)v0, (float)v1, (float)length, (float)frame, (float)edging);
		}
#endregion

#region Geometry
		/// <summary>
		/// angle (degrees) brought into 0 to 360.
		/// </summary>
		public static float AdjustAngle(float angle)
		{
			angle %= 360f;
			if (angle < 0)
			{
				angle += 360f;
			}
			return angle;
		}

		public static int AdjustAngle(int angle)
		{
			angle %= 360;
			if (angle < 0)
			{
				angle += 360;
			}
			return angle;
		}

		/// <summary>
		/// The shortest way from a to b on a circle of period, from -period/2 to period/2; e.g.
		/// (350, 10, 360) gives 20.
		/// </summary>
		public static float GetCircularDifference(float a, float b, float period)
		{
			float d = (b - a) % period;
			if (d > period / 2)
			{
				d -= period;
			}
			else if (d < -period / 2)
			{
				d += period;
			}
			return d;
		}

		/// <summary>
		/// The point (x, y) turned by angle degrees around the origin.
		/// </summary>
		public static float[] RotatePoint(float x, float y, float angle)
		{
			double r = angle * System.Math.PI / 180.0;
			float c = (float)System.Math.Cos(r);
			float s = (float)System.Math.Sin(r);
			return new float[] { x * c - y * s, x * s + y * c };
		}

		/// <summary>
		/// The angle in degrees (0 to 180) between two vectors; 0 when one has no length.
		/// </summary>
		public static float VecToAngle(float x1, float y1, float z1, float x2, float y2, float z2)
		{
			double len = System.Math.Sqrt((double)x1 * x1 + (double)y1 * y1 + (double)z1 * z1)
				* System.Math.Sqrt((double)x2 * x2 + (double)y2 * y2 + (double)z2 * z2);
			if (len == 0)
			{
				return 0;
			}
			double cos = ((double)x1 * x2 + (double)y1 * y2 + (double)z1 * z2) / len;
			cos = System.Math.Max(-1.0, System.Math.Min(1.0, cos));
			return (float)(System.Math.Acos(cos) * 180.0 / System.Math.PI);
		}

		/// <summary>
		/// True when segment a1-a2 and segment b1-b2 cross or touch.
		/// </summary>
		public static bool CheckHitLinePlane(float ax1, float ay1, float ax2, float ay2, float bx1, float by1, float bx2, float by2)
		{
			float d1 = Cross(bx2 - bx1, by2 - by1, ax1 - bx1, ay1 - by1);
			float d2 = Cross(bx2 - bx1, by2 - by1, ax2 - bx1, ay2 - by1);
			float d3 = Cross(ax2 - ax1, ay2 - ay1, bx1 - ax1, by1 - ay1);
			float d4 = Cross(ax2 - ax1, ay2 - ay1, bx2 - ax1, by2 - ay1);
			if (d1 * d2 < 0 && d3 * d4 < 0)
			{
				return true;
			}
			// Touching: an end point lies on the other segment.
			return (d1 == 0 && OnSegment(bx1, by1, bx2, by2, ax1, ay1))
				|| (d2 == 0 && OnSegment(bx1, by1, bx2, by2, ax2, ay2))
				|| (d3 == 0 && OnSegment(ax1, ay1, ax2, ay2, bx1, by1))
				|| (d4 == 0 && OnSegment(ax1, ay1, ax2, ay2, bx2, by2));
		}

		private static float Cross(float x1, float y1, float x2, float y2)
		{
			return x1 * y2 - y1 * x2;
		}

		private static bool OnSegment(float x1, float y1, float x2, float y2, float px, float py)
		{
			return System.Math.Min(x1, x2) <= px && px <= System.Math.Max(x1, x2)
				&& System.Math.Min(y1, y2) <= py && py <= System.Math.Max(y1, y2);
		}

		/// <summary>
		/// The inverse of matrix, to map screen points back into its local space; a matrix that
		/// cannot be inverted (zero scale) gives the identity.
		/// </summary>
		public static Matrix GetInvertMatrix(Matrix matrix)
		{
			Matrix inverse = new Matrix();
			float det = matrix.a_ * matrix.d_ - matrix.b_ * matrix.c_;
			if (det == 0f)
			{
				return inverse;
			}
			inverse.a_ = matrix.d_ / det;
			inverse.b_ = -matrix.b_ / det;
			inverse.c_ = -matrix.c_ / det;
			inverse.d_ = matrix.a_ / det;
			inverse.tx_ = (matrix.c_ * matrix.ty_ - matrix.d_ * matrix.tx_) / det;
			inverse.ty_ = (matrix.b_ * matrix.tx_ - matrix.a_ * matrix.ty_) / det;
			return inverse;
		}

		/// <summary>
		/// {x, y, width, height} of the frame's bounding rectangle.
		/// </summary>
		public static int[] GetBoundingRect(Seb seb, int frame)
		{
			short[] rect = seb.GetBoundingRect(frame);
			return new int[] { rect[0], rect[1], rect[2], rect[3] };
		}
#endregion

#region Drawing
		/// <summary>
		/// Draws text in the current colour over a shadow of color one pixel down and right.
		/// </summary>
		public static void DrawStringShadow(Graphics g, string text, int x, int y, int color)
		{
			DrawStringShadow(g, text, x, y, color, 0);
		}

		public static void DrawStringShadow(Graphics g, string text, int x, int y, int color, int anchor)
		{
			int textColor = g.GetColor();
			g.SetColor(color);
			g.DrawString(text, x + 1, y + 1, anchor);
			g.SetColor(textColor);
			g.DrawString(text, x, y, anchor);
		}

		/// <summary>
		/// Draws a frame of seb filled with color, keeping only its shape.
		/// </summary>
		public static void DrawSilhouette(Graphics g, int x, int y, Seb seb, int frame, int color)
		{
			g.PushBlendMode(1, color);
			try
			{
				seb.DrawFrame(g, x, y, seb.GetManager().img, frame, -1);
			}
			finally
			{
				g.PopBlendMode();
			}
		}

		/// <summary>
		/// Frees unused memory now.
		/// </summary>
		public static void Gc()
		{
			System.GC.Collect();
		}
#endregion
	}
}
