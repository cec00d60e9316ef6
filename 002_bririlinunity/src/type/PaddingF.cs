/*
 * Float insets for the four sides of a box, mirroring Padding with float fields, a SizeF total and
 * WriteFloat/ReadFloat serialization. Converting to Padding is explicit because each side is cast
 * to int, which truncates toward zero: 2.9 becomes 2 and -2.9 becomes -2. The empty flag carries
 * over in both directions.
 */
using System;

using java.io;

using bririlin.unity.util;

namespace bririlin.unity.type {
	public struct PaddingF:ISerializable {
		public static PaddingF Null=new PaddingF(0f,0f,0f,0f,true);
		public float Left,Top,Right,Bottom;
		private bool empty_;
		/// <summary>
		/// Sums opposite sides, so PaddingF(0.5f,1f,1.5f,2f) gives SizeF(2,3).
		/// </summary>
		public SizeF Size { get {return new SizeF(Left+Right,Top+Bottom);} }
		public bool IsEmpty { get {return empty_;} }

		public PaddingF(float all):this() {
			Left=all;
			Top=all;
			Right=all;
			Bottom=all;
		}
		public PaddingF(float left,float top,float right,float bottom):this() {
			Left=left;
			Top=top;
			Right=right;
			Bottom=bottom;
		}
		internal PaddingF(float left,float top,float right,float bottom,bool empty):this() {
			Left=left;
			Top=top;
			Right=right;
			Bottom=bottom;
			this.empty_=empty;
		}

		/// <summary>
		/// Changes the sides only, so an empty PaddingF stays empty after Set.
		/// </summary>
		public void Set(float all) {
			Left=all;
			Top=all;
			Right=all;
			Bottom=all;
		}
		public void Set(float left,float top,float right,float bottom) {
			Left=left;
			Top=top;
			Right=right;
			Bottom=bottom;
		}

		//explicit , implicit
		public static explicit operator Padding(PaddingF p) {return new Padding((int)p.Left,(int)p.Top,(int)p.Right,(int)p.Bottom,p.empty_);}


		/// <summary>
		/// Sides compare with exact float equality, so values that differ only by rounding are
		/// unequal. Emptiness is decided before any side is read.
		/// </summary>
		public static bool operator ==(PaddingF a,object b) {
			if(b is PaddingF) {
				PaddingF bb=(PaddingF)b;
				if(a.empty_!=bb.empty_) return false;
				if(a.empty_) return true;
				return a.Left==bb.Left && a.Top==bb.Top && a.Right==bb.Right && a.Bottom==bb.Bottom;
			}
			if(b==null) return a.empty_;
			return a.Equals(b);
		}

		public static bool operator !=(PaddingF a,object b) {return !(a==b);}

		public static bool operator true(PaddingF a) {return !a.empty_;}
		public static bool operator false(PaddingF a) {return a.empty_;}
		public static bool operator !(PaddingF a) {return a.empty_;}

		public override string ToString() {
			if(empty_) return "null";
			return "( Left:"+Left+" Top:"+Top+" Right:"+Right+" Bottom:"+Bottom+" )";
		}

		public void Serialize(OutputStream stream) {
			if(empty_) throw new NullReferenceException();
			StreamUtil.WriteFloat(stream,Left);
			StreamUtil.WriteFloat(stream,Top);
			StreamUtil.WriteFloat(stream,Right);
			StreamUtil.WriteFloat(stream,Bottom);
		}

		/// <summary>
		/// Reads the sides in the written order and leaves the empty flag alone.
		/// </summary>
		public void Deserialize(InputStream stream) {
			Left=StreamUtil.ReadFloat(stream);
			Top=StreamUtil.ReadFloat(stream);
			Right=StreamUtil.ReadFloat(stream);
			Bottom=StreamUtil.ReadFloat(stream);
		}
	}
}
