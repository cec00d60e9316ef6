/*
 * Holds an integer cylinder as a base Circle plus a Height, with a private empty flag standing in
 * for null on this value type. Null is the preset empty value. The public constructors leave the
 * flag false, and Set never touches it. Equality, the true/false operators and ToString all check
 * the flag first. Serialize writes five ints (X, Y, H, Radius, Height) in the same order
 * Deserialize reads them.
 */
using java.io;

using bririlin.unity.util;

namespace bririlin.unity.type {
	public struct Cylinder:ISerializable {
		/// <summary>
		/// Two empty cylinders compare equal whatever their coordinates, so Null works as a
		/// sentinel with ==.
		/// </summary>
		public static Cylinder Null=new Cylinder(0,0,0,0,0,true);
		public Circle Circle;
		public int Height;

		public int X { get {return Circle.X;} set {Circle.X=value;} }
		public int Y { get {return Circle.Y;} set {Circle.Y=value;} }
		public int H { get {return Circle.H;} set {Circle.H=value;} }
		public int Radius { get {return Circle.Radius;} set {Circle.Radius=value;} }
		/// <summary>
		/// False by default through this(); within this struct only the internal constructor sets
		/// it, and neither Set nor Deserialize ever clears it.
		/// </summary>
		private bool empty_;
		public bool IsEmpty { get {return empty_;} }

		public Cylinder(int x,int y,int h,int radius,int height):this() {
			Circle=new Circle(x,y,h,radius);
			Height=height;
		}

		internal Cylinder(int x,int y,int h,int radius,int height,bool empty):this() {
			Circle=new Circle(x,y,h,radius);
			Height=height;
			this.empty_=empty;
		}

		public Cylinder(Circle circle,int height):this() {
			this.Circle=circle;
			Height=height;
		}

		public void Set(int x,int y,int h,int radius,int height) {
			Circle=new Circle(x,y,h,radius);
			Height=height;
		}

		public void Set(Circle circle,int height) {
			this.Circle=circle;
			Height=height;
		}

		//explicit , implicit
		public static implicit operator CylinderF(Cylinder cylinder) {return new CylinderF(cylinder.X,cylinder.Y,cylinder.H,cylinder.Radius,cylinder.Height,cylinder.empty_);}

		/// <summary>
		/// Emptiness decides first: an empty and a non-empty cylinder are unequal, and two empties
		/// are equal. A null right side matches only an empty left side, and other objects fall
		/// back to Equals.
		/// </summary>
		public static bool operator ==(Cylinder a,object b) {
			if(b is Cylinder) {
				Cylinder bb=(Cylinder)b;
				if(a.empty_!=bb.empty_) return false;
				if(a.empty_) return true;
				return a.X==bb.X && a.Y==bb.Y && a.H==bb.H && a.Radius==bb.Radius && a.Height==bb.Height;
			}
			if(b==null) return a.empty_;
			return a.Equals(b);
		}

		public static bool operator !=(Cylinder a,object b) {return !(a==b);}

		public static bool operator true(Cylinder a) {return !a.empty_;}
		public static bool operator false(Cylinder a) {return a.empty_;}
		public static bool operator !(Cylinder a) {return a.empty_;}

		public override string ToString() {
			if(empty_) return "null";
			return "( X:"+X+" Y:"+Y+" H:"+H+" Height:"+Height+" Radius:"+Radius+" )";
		}

		public void Serialize(OutputStream stream) {
			// An empty cylinder has no data to write, so it is rejected as a null would be, before
			// any bytes reach the stream.
			if(empty_) throw new System.NullReferenceException();
			StreamUtil.WriteInt(stream,Circle.X);
			StreamUtil.WriteInt(stream,Circle.Y);
			StreamUtil.WriteInt(stream,Circle.H);
			StreamUtil.WriteInt(stream,Circle.Radius);
			StreamUtil.WriteInt(stream,Height);
		}

		/// <summary>
		/// Reads the fields in Serialize's order; the empty flag is left as it was.
		/// </summary>
		public void Deserialize(InputStream stream) {
			Circle.X=StreamUtil.ReadInt(stream);
			Circle.Y=StreamUtil.ReadInt(stream);
			Circle.H=StreamUtil.ReadInt(stream);
			Circle.Radius=StreamUtil.ReadInt(stream);
			Height=StreamUtil.ReadInt(stream);
		}
	}
}
