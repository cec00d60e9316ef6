/*
 * Float counterpart of Cylinder: a CircleF base plus a float Height, with the same private empty
 * flag, equality rules and truthiness operators. It uses the same serialization layout, written
 * with WriteFloat instead of WriteInt. Converting from Cylinder is implicit and keeps the flag.
 * Converting back is explicit because each component is cast to int, which truncates toward zero:
 * 2.7 becomes 2 and -2.7 becomes -2.
 */
using java.io;

using bririlin.unity.util;

namespace bririlin.unity.type {
	public struct CylinderF:ISerializable {
		public CircleF Circle;
		public float Height;

		public float X { get {return Circle.X;} set {Circle.X=value;} }
		public float Y { get {return Circle.Y;} set {Circle.Y=value;} }
		public float H { get {return Circle.H;} set {Circle.H=value;} }
		public float Radius { get {return Circle.Radius;} set {Circle.Radius=value;} }
		/// <summary>
		/// Set only by the internal constructor, which the conversion from Cylinder uses, so an
		/// empty Cylinder such as Cylinder.Null stays empty as a CylinderF.
		/// </summary>
		private bool empty_;
		public bool IsEmpty { get {return empty_;} }

		public CylinderF(float x,float y,float h,float radius,float height):this() {
			Circle=new CircleF(x,y,h,radius);
			Height=height;
		}

		internal CylinderF(float x,float y,float h,float radius,float height,bool empty):this() {
			Circle=new CircleF(x,y,h,radius);
			Height=height;
			this.empty_=empty;
		}

		public CylinderF(CircleF circle,float height):this() {
			this.Circle=circle;
			Height=height;
		}

		public void Set(float x,float y,float h,float radius,float height) {
			Circle=new CircleF(x,y,h,radius);
			Height=height;
		}

		public void Set(CircleF circle,float height) {
			this.Circle=circle;
			Height=height;
		}


		//explicit , implicit
		public static explicit operator Cylinder(CylinderF cylinder) {return new Cylinder((int)cylinder.X,(int)cylinder.Y,(int)cylinder.H,(int)cylinder.Radius,(int)cylinder.Height,cylinder.empty_);}


		/// <summary>
		/// Components are compared with exact float equality, so values that differ only by
		/// rounding are unequal. Emptiness is checked before any component is read, as in Cylinder.
		/// </summary>
		public static bool operator ==(CylinderF a,object b) {
			if(b is CylinderF) {
				CylinderF bb=(CylinderF)b;
				if(a.empty_!=bb.empty_) return false;
				if(a.empty_) return true;
				return a.X==bb.X && a.Y==bb.Y && a.H==bb.H && a.Radius==bb.Radius && a.Height==bb.Height;
			}
			if(b==null) return a.empty_;
			return a.Equals(b);
		}

		public static bool operator !=(CylinderF a,object b) {return !(a==b);}

		/// <summary>
		/// Lets a CylinderF stand directly in an if condition, where it counts as true exactly when
		/// it is not empty.
		/// </summary>
		public static bool operator true(CylinderF a) {return !a.empty_;}
		public static bool operator false(CylinderF a) {return a.empty_;}
		public static bool operator !(CylinderF a) {return a.empty_;}

		public override string ToString() {
			if(empty_) return "null";
			return "( X:"+X+" Y:"+Y+" H:"+H+" Height:"+Height+" Radius:"+Radius+" )";
		}

		public void Serialize(OutputStream stream) {
			// Emptiness throws before anything is written, so an empty value never leaves a
			// partial record in the stream.
			if(empty_) throw new System.NullReferenceException();
			StreamUtil.WriteFloat(stream,Circle.X);
			StreamUtil.WriteFloat(stream,Circle.Y);
			StreamUtil.WriteFloat(stream,Circle.H);
			StreamUtil.WriteFloat(stream,Circle.Radius);
			StreamUtil.WriteFloat(stream,Height);
		}

		/// <summary>
		/// Reads the five floats back in the written order and keeps the current empty flag.
		/// </summary>
		public void Deserialize(InputStream stream) {
			Circle.X=StreamUtil.ReadFloat(stream);
			Circle.Y=StreamUtil.ReadFloat(stream);
			Circle.H=StreamUtil.ReadFloat(stream);
			Circle.Radius=StreamUtil.ReadFloat(stream);
			Height=StreamUtil.ReadFloat(stream);
		}
	}
}
