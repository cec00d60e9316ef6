/*
 * Integer grid location Xi, Yi, Hi, using the same empty-flag scheme as the other value types
 * here. Null is empty, equality and truthiness test the flag first, and serialization writes three
 * ints. Arithmetic is component-wise, and Location converts implicitly to and from Point while
 * keeping the flag.
 */
using System;

using java.io;

using bririlin.unity.util;

namespace bririlin.unity.type {
	public struct Location:ISerializable {
		public static Location Null=new Location(0,0,0,true);
		public int Xi,Yi,Hi;
		private bool empty_;
		public bool IsEmpty { get {return empty_;} }

		public Location(int xi,int yi,int hi=0):this() {
			Xi=xi; Yi=yi; Hi=hi;
		}
		internal Location(int xi,int yi,int hi,bool empty):this() {
			Xi=xi; Yi=yi; Hi=hi;
			this.empty_=empty;
		}

		public void Set(int xi,int yi,int hi=0) {
			Xi=xi; Yi=yi; Hi=hi;
		}

		/// <summary>
		/// Binary operators build results with the public constructor, so the result is never empty
		/// even when an operand is; both operands' flags are ignored.
		/// </summary>
		public static Location operator +(Location z,Location w) {return new Location(z.Xi+w.Xi,z.Yi+w.Yi,z.Hi+w.Hi);}
		public static Location operator -(Location z,Location w) {return new Location(z.Xi-w.Xi,z.Yi-w.Yi,z.Hi-w.Hi);}
		public static Location operator *(Location z,Location w) {return new Location(z.Xi*w.Xi,z.Yi*w.Yi,z.Hi*w.Hi);}
		/// <summary>
		/// Integer division truncates toward zero per component, so (7,-7,3)/(2,2,2) gives
		/// (3,-3,1). A zero component in the divisor throws DivideByZeroException.
		/// </summary>
		public static Location operator /(Location z,Location w) {return new Location(z.Xi/w.Xi,z.Yi/w.Yi,z.Hi/w.Hi);}

		/// <summary>
		/// Scalar forms apply the same value to Hi as well as to Xi and Yi, so Location(1,2,0)+1
		/// gives (2,3,1).
		/// </summary>
		public static Location operator +(Location z,int w) {return new Location(z.Xi+w,z.Yi+w,z.Hi+w);}
		public static Location operator -(Location z,int w) {return new Location(z.Xi-w,z.Yi-w,z.Hi-w);}
		public static Location operator *(Location z,int w) {return new Location(z.Xi*w,z.Yi*w,z.Hi*w);}
		public static Location operator /(Location z,int w) {return new Location(z.Xi/w,z.Yi/w,z.Hi/w);}

		/// <summary>
		/// z is a copy, and the ++ expression assigns the returned value back to the caller's
		/// variable. Unlike the binary operators, these keep the empty flag.
		/// </summary>
		public static Location operator ++(Location z) {z.Xi++; z.Yi++; z.Hi++; return z;}
		public static Location operator --(Location z) {z.Xi--; z.Yi--; z.Hi--; return z;}
		/// <summary>
		/// Unary plus rebuilds the value through the public constructor and so drops the empty
		/// flag.
		/// </summary>
		public static Location operator +(Location z) {return new Location(z.Xi,z.Yi,z.Hi);}
		public static Location operator -(Location z) {return new Location(-z.Xi,-z.Yi,-z.Hi);}

		//explicit , implicit
		public static implicit operator Point(Location location) {return new Point(location.Xi,location.Yi,location.Hi,location.empty_);}

		public static bool operator ==(Location a,object b) {
			if(b is Location) {
				Location bb=(Location)b;
				if(a.empty_!=bb.empty_) return false;
				if(a.empty_) return true;
				return a.Xi==bb.Xi && a.Yi==bb.Yi && a.Hi==bb.Hi;
			}
			if(b==null) return a.empty_;
			return a.Equals(b);
		}

		public static bool operator !=(Location a,object b) {return !(a==b);}

		public static bool operator true(Location a) {return !a.empty_;}
		public static bool operator false(Location a) {return a.empty_;}
		public static bool operator !(Location a) {return a.empty_;}

		public override string ToString() {
			if(empty_) return "null";
			return "( Xi:"+Xi+" Yi:"+Yi+" Hi:"+Hi+" )";
		}

		public void Serialize(OutputStream stream) {
			if(empty_) throw new NullReferenceException();
			StreamUtil.WriteInt(stream,Xi);
			StreamUtil.WriteInt(stream,Yi);
			StreamUtil.WriteInt(stream,Hi);
		}

		/// <summary>
		/// Reads Xi, Yi, Hi in Serialize's order; the empty flag is not changed.
		/// </summary>
		public void Deserialize(InputStream stream) {
			Xi=StreamUtil.ReadInt(stream);
			Yi=StreamUtil.ReadInt(stream);
			Hi=StreamUtil.ReadInt(stream);
		}
	}
}
