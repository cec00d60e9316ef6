/*
 * Integer rectangle stored as origin X, Y plus Width and Height, with an empty flag standing in
 * for null and Null as the preset empty value. The edge and center properties are derived from
 * those four fields. Scaling operators produce a Rect or a RectF, and Contains tests a point
 * against the half-open area. Serialization writes X, Y, Width, Height as ints.
 */
using System;

using java.io;

using bririlin.unity.util;

namespace bririlin.unity.type {
	public struct Rect:ISerializable {
		public static Rect Null=new Rect(0,0,0,0,true);
		public int X,Y,Width,Height;
		public int Left { get {return X;} set {X=value;} }
		public int Top { get {return Y;} set {Y=value;} }
		/// <summary>
		/// Setting Right or Bottom keeps the origin and changes the size, so with X=10, setting
		/// Right to 25 makes Width 15. Set X before Right, because moving X afterwards shifts the
		/// right edge.
		/// </summary>
		public int Right { get {return X+Width;} set {Width=value-X;} }
		public int Bottom { get {return Y+Height;} set {Height=value-Y;} }
		/// <summary>
		/// Integer halves truncate, so X=0 with Width=5 gives a center X of 2; H is always 0.
		/// </summary>
		public Point Center { get {return new Point(X+Width/2,Y+Height/2,0);} }
		private bool empty_;
		public bool IsEmpty { get {return empty_;} }

		public Rect(int x,int y,int width,int height):this() {
			X=x; Y=y; Width=width; Height=height;
		}

		internal Rect(int x,int y,int width,int height,bool empty):this() {
			X=x; Y=y; Width=width; Height=height;
			this.empty_=empty;
		}

		public void Set(int x,int y,int width,int height) {
			X=x; Y=y; Width=width; Height=height;
		}

		/// <summary>
		/// Scales origin and size alike, and the result is never empty.
		/// </summary>
		public static Rect operator *(Rect z,int w) {
			return new Rect(
				z.X*w,z.Y*w,
				z.Width*w,z.Height*w
			);
		}
		/// <summary>
		/// Integer division truncates each field and throws when w is zero; the result is never
		/// empty.
		/// </summary>
		public static Rect operator /(Rect z,int w) {
			return new Rect(
				z.X/w,z.Y/w,
				z.Width/w,z.Height/w
			);
		}

		/// <summary>
		/// Float factors give a RectF so fractions are kept: Rect(1,1,3,3) times 0.5f gives
		/// (0.5,0.5,1.5,1.5).
		/// </summary>
		public static RectF operator *(Rect z,float w) {
			return new RectF(
				z.X*w,z.Y*w,
				z.Width*w,z.Height*w
			);
		}
		public static RectF operator /(Rect z,float w) {
			return new RectF(
				z.X/w,z.Y/w,
				z.Width/w,z.Height/w
			);
		}

		//explicit , implicit
		public static implicit operator RectF(Rect rect) {return new RectF(rect.X,rect.Y,rect.Width,rect.Height,rect.empty_);}

		public static bool operator ==(Rect a,object b) {
			if(b is Rect) {
				Rect bb=(Rect)b;
				if(a.empty_!=bb.empty_) return false;
				if(a.empty_) return true;
				return a.X==bb.X && a.Y==bb.Y && a.Width==bb.Width && a.Height==bb.Height;
			}
			if(b==null) return a.empty_;
			return a.Equals(b);
		}

		public static bool operator !=(Rect a,object b) {return !(a==b);}

		public static bool operator true(Rect a) {return !a.empty_;}
		public static bool operator false(Rect a) {return a.empty_;}
		public static bool operator !(Rect a) {return a.empty_;}

		public override string ToString() {
			if(empty_) return "null";
			return "( X:"+X+" Y:"+Y+" Width:"+Width+" Height:"+Height+" )";
		}

		public void Serialize(OutputStream stream) {
			if(empty_) throw new NullReferenceException();
			StreamUtil.WriteInt(stream,X);
			StreamUtil.WriteInt(stream,Y);
			StreamUtil.WriteInt(stream,Width);
			StreamUtil.WriteInt(stream,Height);
		}

		public void Deserialize(InputStream stream) {
			X=StreamUtil.ReadInt(stream);
			Y=StreamUtil.ReadInt(stream);
			Width=StreamUtil.ReadInt(stream);
			Height=StreamUtil.ReadInt(stream);
		}

		/// <summary>
		/// Half-open test: x from X up to X+Width-1 is inside, so Rect(0,0,10,10) contains (9,9)
		/// but not (10,0). Empty rects, and rects with zero or negative size, contain nothing.
		/// </summary>
		public bool Contains(int x,int y) {
			if(IsEmpty) return false;
			return (
				X<=x && x<X+Width
			) && (
				Y<=y && y<Y+Height
			);
		}
	}
}
