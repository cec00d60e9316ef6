/*
 * Float rectangle value type with an extra empty flag meaning no rectangle; only the internal
 * constructor and the shared Null value set that flag. The ==, true, false and ! operators,
 * ToString, Serialize and Contains all branch on it. Edges are derived from X, Y, Width and
 * Height. The scaling operators build results with the public constructor, so the flag is not
 * carried through them.
 */
using System;
using bririlin.unity.util;
using java.io;

namespace bririlin.unity.type {
	/**
	 * 矩形構造体
	 */
	public struct RectF : ISerializable {
		public float X;
		public float Y;
		public float Width;
		public float Height;
		/// <summary>
		/// Defaults to false, so new RectF() and the public constructor both give a valid
		/// rectangle.
		/// </summary>
		private bool empty_;
		
		public float Left { // left
			get { return X; }
			set { X = value; }
		}
		public float Top { // top
			get { return Y; }
			set { Y = value; }
		}
		public float Right { // right
			get { return X + Width; }
			// Keeps X fixed and changes the size: with X 10, setting Right to 50 makes Width 40.
			set { Width = value - X; }
		}
		public float Bottom { // bottom
			get { return Y + Height; }
			set { Height = value - Y; }
		}
		public PointF Center {
			get { return new PointF(X + (Width / 2), Y + (Height / 2), 0); }
		}
		
		/// <summary>
		/// 無効かどうか
		/// </summary>
		public bool IsEmpty {
			get { return empty_; }
		}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RectF(float x, float y, float width, float height) : this() {
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		internal RectF(float x, float y, float width, float height, bool empty) {
			X = x;
			Y = y;
			Width = width;
			Height = height;
			empty_ = empty;
		}

		/// <summary>
		/// セットアップ
		/// </summary>
		public void Set(float x, float y, float width, float height) {
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
		
		/// <summary>
		/// 無効な矩形
		/// </summary>
		public static RectF Null = new RectF(0.0f, 0.0f, 0.0f, 0.0f, true);

		//
		// クラスメソッド
		//
		public static RectF operator*(RectF z, int w) { return new RectF(z.X * w, z.Y * w, z.Width * w, z.Height * w); }
		public static RectF operator/(RectF z, int w) { return new RectF(z.X / w, z.Y / w, z.Width / w, z.Height / w); }
		public static RectF operator*(RectF z, float w) { return new RectF(z.X * w, z.Y * w, z.Width * w, z.Height * w); }
		public static RectF operator/(RectF z, float w) { return new RectF(z.X / w, z.Y / w, z.Width / w, z.Height / w); }
		public static explicit operator Rect(RectF rect) { return new Rect((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height, rect.empty_); }
		/// <summary>
		/// 等しい矩形
		/// </summary>
		public static bool operator ==(RectF a, Object b) {
			// Rect型でキャストしてみる
			if(b is RectF) {
				// Two empty rectangles are equal whatever their coordinates. Against null the
				// result is the empty flag, so RectF.Null == null is true and new RectF(0, 0, 0,
				// 0) == null is false. Any other object falls back to ValueType.Equals.
				RectF v = (RectF)b;
				
				// 有効/無効性が等しくなければfalse
				if(a.empty_ != v.empty_) return false;
				
				// 無効であれば等しい
				if(a.empty_) return true;

				// 中身まで等しくなければfalse
				return ((a.X == v.X) && (a.Y == v.Y) && (a.Width == v.Width) && (a.Height == v.Height));
			// Rect型以外
			} else {
				// bが無効ならばtrue
				if(b == null) return a.empty_;

				// それ以外はEqualsで判定
				return a.Equals(b);
			}
		}
		/// <summary>
		/// 異なる矩形
		/// </summary>
		public static bool operator !=(RectF a, Object b) { return !(a == b); }
		
		/// <summary>
		/// 有効であればtrue
		/// </summary>
		public static bool operator true(RectF a) { return !a.empty_; }
		/// <summary>
		/// 無効であればtrue
		/// </summary>
		public static bool operator false(RectF a) { return a.empty_; }
		/// <summary>
		/// 無効であればtrue
		/// </summary>
		public static bool operator !(RectF a) { return a.empty_; }
		
		public override string ToString() {
			if(empty_) return "null";
			return "( X:" + X + " Y:" + Y + " Width:" + Width + " Height:" + Height + " )";
		}
		
		public void Serialize(OutputStream stream) {
			// Empty rectangles cannot be written, so a stream never holds an empty marker.
			if(empty_) throw new NullReferenceException();
			StreamUtil.WriteFloat(stream, X);
			StreamUtil.WriteFloat(stream, Y);
			StreamUtil.WriteFloat(stream, Width);
			StreamUtil.WriteFloat(stream, Height);
		}
		public void Deserialize(InputStream stream) {
			// Reads in the order Serialize writes; the empty flag is left as it was.
			X = StreamUtil.ReadFloat(stream);
			Y = StreamUtil.ReadFloat(stream);
			Width = StreamUtil.ReadFloat(stream);
			Height = StreamUtil.ReadFloat(stream);
		}
		
		public bool Contains(float x, float y) {
			if(IsEmpty) return false;
			// Half-open bounds: for (10, 20, 30, 40), the point (10, 20) is inside but (40, 20) is
			// not.
			return X <= x && x < X + Width && Y <= y && y < Y + Height;
		}
	}
}
