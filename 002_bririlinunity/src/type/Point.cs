/*
 * Integer point with X, Y and a height H, using the empty flag in place of null like the other
 * value types here. Arithmetic operators work on all three components. Length, Length2, Cross, Dot
 * and Normalize treat the point as a 2D vector in X and Y and pass H through. Implicit conversions
 * to PointF and Location keep the flag.
 */
using System;

using java.io;

using bririlin.unity.util;
using bririlin.unity.m3d4.util3d;

namespace bririlin.unity.type {
	public struct Point:ISerializable {
		public static Point Null=new Point(0,0,0,true);
		public int X,Y,H;
		private bool empty_;
		public bool IsEmpty { get {return empty_;} }

		public Point(int x,int y,int h=0):this() {
			X=x; Y=y; H=h;
		}
		internal Point(int x,int y,int h,bool empty):this() {
			X=x; Y=y; H=h;
			this.empty_=empty;
		}

		public void Set(int x,int y,int h=0) {
			X=x; Y=y; H=h;
		}

		/// <summary>
		/// Results come from the public constructor, so they are never empty. Division truncates
		/// toward zero and throws on a zero integer divisor.
		/// </summary>
		public static Point operator +(Point z,Point w) {return new Point(z.X+w.X,z.Y+w.Y,z.H+w.H);}
		public static Point operator -(Point z,Point w) {return new Point(z.X-w.X,z.Y-w.Y,z.H-w.H);}
		public static Point operator *(Point z,Point w) {return new Point(z.X*w.X,z.Y*w.Y,z.H*w.H);}
		public static Point operator /(Point z,Point w) {return new Point(z.X/w.X,z.Y/w.Y,z.H/w.H);}

		public static Point operator +(Point z,int w) {return new Point(z.X+w,z.Y+w,z.H+w);}
		public static Point operator -(Point z,int w) {return new Point(z.X-w,z.Y-w,z.H-w);}
		public static Point operator *(Point z,int w) {return new Point(z.X*w,z.Y*w,z.H*w);}
		public static Point operator /(Point z,int w) {return new Point(z.X/w,z.Y/w,z.H/w);}

		/// <summary>
		/// These work on the parameter copy and return it, so they keep the empty flag.
		/// </summary>
		public static Point operator ++(Point z) {z.X++; z.Y++; z.H++; return z;}
		public static Point operator --(Point z) {z.X--; z.Y--; z.H--; return z;}
		public static Point operator +(Point z) {return new Point(z.X,z.Y,z.H);}
		public static Point operator -(Point z) {return new Point(-z.X,-z.Y,-z.H);}

		//explicit , implicit
		public static implicit operator PointF(Point point) {return new PointF(point.X,point.Y,point.H,point.empty_);}
		public static implicit operator Location(Point point) {return new Location(point.X,point.Y,point.H,point.empty_);}

		public static bool operator ==(Point a,object b) {
			if(b is Point) {
				Point bb=(Point)b;
				if(a.empty_!=bb.empty_) return false;
				if(a.empty_) return true;
				return a.X==bb.X && a.Y==bb.Y && a.H==bb.H;
			}
			if(b==null) return a.empty_;
			return a.Equals(b);
		}

		public static bool operator !=(Point a,object b) {return !(a==b);}

		public static bool operator true(Point a) {return !a.empty_;}
		public static bool operator false(Point a) {return a.empty_;}
		public static bool operator !(Point a) {return a.empty_;}

		/// <summary>
		/// Only X and Y count. The squares are summed in int before conversion to float, so in an
		/// unchecked context large coordinates wrap.
		/// </summary>
		public float Length { get {return FastMath.Sqrt(X*X+Y*Y);} }
		public float Length2 { get {return X*X+Y*Y;} }
		/// <summary>
		/// (1,0).Cross((0,1)) is 1, and swapping the operands gives -1.
		/// </summary>
		public int Cross(Point v) {return X*v.Y-Y*v.X;}
		public int Dot(Point v) {return X*v.X+Y*v.Y;}

		/// <summary>
		/// Divides X and Y by the 2D length and keeps H, so (3,4,5) has length 5 and gives
		/// (0.6,0.8,5). A point whose X and Y are both zero comes back unchanged through the
		/// implicit PointF conversion, keeping its flag.
		/// </summary>
		public PointF Normalize() {
			float t=Length;
			if(t>0) return new PointF(X/t,Y/t,H);
			return this;
		}

		public override string ToString() {
			if(empty_) return "null";
			return "( X:"+X+" Y:"+Y+" H:"+H+" )";
		}

		public void Serialize(OutputStream stream) {
			// Empty points throw instead of writing, and Deserialize does not change the flag.
			if(empty_) throw new NullReferenceException();
			StreamUtil.WriteInt(stream,X);
			StreamUtil.WriteInt(stream,Y);
			StreamUtil.WriteInt(stream,H);
		}

		public void Deserialize(InputStream stream) {
			X=StreamUtil.ReadInt(stream);
			Y=StreamUtil.ReadInt(stream);
			H=StreamUtil.ReadInt(stream);
		}
	}
}
