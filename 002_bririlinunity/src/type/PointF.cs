/*
 * Float point with X, Y and height H, the float twin of Point. It has the same empty flag,
 * equality, truthiness and component-wise operators, with float serialization. It adds a settable
 * Length that rescales X and Y and a constructor from a Vector3D. Its explicit conversion to Point
 * truncates each component toward zero.
 */
using System;

using java.io;

using bririlin.unity.util;
using bririlin.unity.m3d4.util3d;

namespace bririlin.unity.type {
	public struct PointF:ISerializable {
		public static PointF Null=new PointF(0f,0f,0f,true);
		public float X,Y,H;
		public float Length {
			get {return FastMath.Sqrt(X*X+Y*Y);}
			// Scaling by a float multiplies H too, so H is saved and restored. For example,
			// (3,4,7) with Length=10 normalizes to (0.6,0.8,7), scales to (6,8,70), then H returns
			// to 7, giving (6,8,7). A zero X,Y vector stays zero, and the result is always
			// non-empty.
			set {float h=H; this=Normalize()*value; H=h;}
		}
		public float Length2 { get {return X*X+Y*Y;} }
		private bool empty_;
		public bool IsEmpty { get {return empty_;} }

		/// <summary>
		/// X and Y are divided by the 2D length while H is kept. At zero length the value is
		/// returned unchanged, so no division by zero occurs.
		/// </summary>
		public PointF Normalize() {
			float t=Length;
			if(t>0) return new PointF(X/t,Y/t,H);
			return this;
		}

		public PointF(float x,float y,float h=0f):this() {
			X=x; Y=y; H=h;
		}

		internal PointF(float x,float y,float h,bool empty):this() {
			X=x; Y=y; H=h;
			this.empty_=empty;
		}

		/// <summary>
		/// A null vector gives an empty point. Otherwise the vector's Y becomes H and its Z becomes
		/// Y, so a vector (1,2,3) gives X=1, Y=3, H=2.
		/// </summary>
		public PointF(Vector3D vec):this() {
			if(vec==null) empty_=true;
			else { X=vec.GetX(); Y=vec.GetZ(); H=vec.GetY(); }
		}

		public void Set(float x,float y,float h=0f) {
			X=x; Y=y; H=h;
		}

		public static PointF operator +(PointF z,PointF w) {return new PointF(z.X+w.X,z.Y+w.Y,z.H+w.H);}
		public static PointF operator -(PointF z,PointF w) {return new PointF(z.X-w.X,z.Y-w.Y,z.H-w.H);}
		public static PointF operator *(PointF z,PointF w) {return new PointF(z.X*w.X,z.Y*w.Y,z.H*w.H);}
		public static PointF operator /(PointF z,PointF w) {return new PointF(z.X/w.X,z.Y/w.Y,z.H/w.H);}

		public static PointF operator +(PointF z,float w) {return new PointF(z.X+w,z.Y+w,z.H+w);}
		public static PointF operator -(PointF z,float w) {return new PointF(z.X-w,z.Y-w,z.H-w);}
		public static PointF operator *(PointF z,float w) {return new PointF(z.X*w,z.Y*w,z.H*w);}
		/// <summary>
		/// Float division by zero does not throw; it yields infinity or NaN components.
		/// </summary>
		public static PointF operator /(PointF z,float w) {return new PointF(z.X/w,z.Y/w,z.H/w);}

		/// <summary>
		/// Increments every component of the copy, H included, and keeps the empty flag.
		/// </summary>
		public static PointF operator ++(PointF z) {z.X++; z.Y++; z.H++; return z;}
		public static PointF operator --(PointF z) {z.X--; z.Y--; z.H--; return z;}
		public static PointF operator +(PointF z) {return new PointF(z.X,z.Y,z.H);}
		public static PointF operator -(PointF z) {return new PointF(-z.X,-z.Y,-z.H);}

		//explicit , implicit
		public static explicit operator Point(PointF point) {return new Point((int)point.X,(int)point.Y,(int)point.H,point.empty_);}

		/// <summary>
		/// Uses exact float comparison after the empty checks, so a point with a NaN component is
		/// unequal to itself.
		/// </summary>
		public static bool operator ==(PointF a,object b) {
			if(b is PointF) {
				PointF bb=(PointF)b;
				if(a.empty_!=bb.empty_) return false;
				if(a.empty_) return true;
				return a.X==bb.X && a.Y==bb.Y && a.H==bb.H;
			}
			if(b==null) return a.empty_;
			return a.Equals(b);
		}

		public static bool operator !=(PointF a,object b) {return !(a==b);}

		public static bool operator true(PointF a) {return !a.empty_;}
		public static bool operator false(PointF a) {return a.empty_;}
		public static bool operator !(PointF a) {return a.empty_;}

		public float Cross(PointF v) {return X*v.Y-Y*v.X;}
		public float Dot(PointF v) {return X*v.X+Y*v.Y;}

		public override string ToString() {
			if(empty_) return "null";
			return "( X:"+X+" Y:"+Y+" H:"+H+" )";
		}

		public void Serialize(OutputStream stream) {
			if(empty_) throw new NullReferenceException();
			StreamUtil.WriteFloat(stream,X);
			StreamUtil.WriteFloat(stream,Y);
			StreamUtil.WriteFloat(stream,H);
		}

		public void Deserialize(InputStream stream) {
			X=StreamUtil.ReadFloat(stream);
			Y=StreamUtil.ReadFloat(stream);
			H=StreamUtil.ReadFloat(stream);
		}
	}
}
