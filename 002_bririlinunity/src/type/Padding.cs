/*
 * Integer insets for the four sides of a box, with an empty flag standing in for null and Null as
 * the preset empty value. Equality, truthiness and ToString check the flag first. Serialization
 * writes Left, Top, Right, Bottom as ints, and the conversion to PaddingF keeps the flag.
 */
using System;

using java.io;

using bririlin.unity.util;

namespace bririlin.unity.type {
	public struct Padding:ISerializable {
		public static Padding Null=new Padding(0,0,0,0,true);
		public int Left,Top,Right,Bottom;
		private bool empty_;
		/// <summary>
		/// Total space the insets take on each axis: width is Left+Right and height is Top+Bottom,
		/// so Padding(1,2,3,4) gives Size(4,6). It is computed even for an empty padding.
		/// </summary>
		public Size Size { get {return new Size(Left+Right,Top+Bottom);} }
		public bool IsEmpty { get {return empty_;} }

		/// <summary>
		/// Puts the same inset on all four sides; the result is not empty.
		/// </summary>
		public Padding(int all):this() {
			Left=all;
			Top=all;
			Right=all;
			Bottom=all;
		}
		public Padding(int left,int top,int right,int bottom):this() {
			Left=left;
			Top=top;
			Right=right;
			Bottom=bottom;
		}
		internal Padding(int left,int top,int right,int bottom,bool empty):this() {
			Left=left;
			Top=top;
			Right=right;
			Bottom=bottom;
			this.empty_=empty;
		}

		public void Set(int all) {
			Left=all;
			Top=all;
			Right=all;
			Bottom=all;
		}
		public void Set(int left,int top,int right,int bottom) {
			Left=left;
			Top=top;
			Right=right;
			Bottom=bottom;
		}

		//explicit , implicit
		public static implicit operator PaddingF(Padding p) {return new PaddingF(p.Left,p.Top,p.Right,p.Bottom,p.empty_);}

		/// <summary>
		/// Compares the four sides only when both values are non-empty; a null argument equals only
		/// an empty padding.
		/// </summary>
		public static bool operator ==(Padding a,object b) {
			if(b is Padding) {
				Padding bb=(Padding)b;
				if(a.empty_!=bb.empty_) return false;
				if(a.empty_) return true;
				return a.Left==bb.Left && a.Top==bb.Top && a.Right==bb.Right && a.Bottom==bb.Bottom;
			}
			if(b==null) return a.empty_;
			return a.Equals(b);
		}

		public static bool operator !=(Padding a,object b) {return !(a==b);}

		public static bool operator true(Padding a) {return !a.empty_;}
		public static bool operator false(Padding a) {return a.empty_;}
		public static bool operator !(Padding a) {return a.empty_;}

		public override string ToString() {
			if(empty_) return "null";
			return "( Left:"+Left+" Top:"+Top+" Right:"+Right+" Bottom:"+Bottom+" )";
		}

		public void Serialize(OutputStream stream) {
			// Empty paddings cannot be written, so callers should test IsEmpty or truthiness
			// first.
			if(empty_) throw new NullReferenceException();
			StreamUtil.WriteInt(stream,Left);
			StreamUtil.WriteInt(stream,Top);
			StreamUtil.WriteInt(stream,Right);
			StreamUtil.WriteInt(stream,Bottom);
		}

		public void Deserialize(InputStream stream) {
			Left=StreamUtil.ReadInt(stream);
			Top=StreamUtil.ReadInt(stream);
			Right=StreamUtil.ReadInt(stream);
			Bottom=StreamUtil.ReadInt(stream);
		}
	}
}
