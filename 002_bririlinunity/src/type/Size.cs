/*
 * Integer and float width-height value types built like RectF: each carries an empty flag that
 * only its internal constructor and its static Null set. Equality, the true, false and !
 * operators, ToString and Serialize branch on that flag. Size converts implicitly to SizeF and
 * keeps the flag, so an empty Size stays empty as a SizeF; neither struct defines a conversion the
 * other way.
 */
using System;
using bririlin.unity.util;
using java.io;

namespace bririlin.unity.type {
	/**
	 * サイズ構造体
	 */
	public struct Size : ISerializable {
		public int Width;
		public int Height;
		/// <summary>
		/// A defaulted Size has this false, so only Null or the internal constructor produce an
		/// empty value.
		/// </summary>
		private bool empty_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Size(int width, int height) : this() {
			// this() zeroes every field first, so the empty flag is false here.
			Width = width;
			Height = height;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		internal Size(int width, int height, bool empty) {
			Width = width;
			Height = height;
			empty_ = empty;
		}

		/// <summary>
		/// セットアップ
		/// </summary>
		public void Set(int width, int height) {
			// Leaves the flag alone: after var s = Size.Null; s.Set(3, 4); the value s is still
			// empty and prints as null.
			Width = width;
			Height = height;
		}

		/// <summary>
		/// 無効かどうか
		/// </summary>
		public bool IsEmpty {
			get { return empty_; }
		}
		
		public override string ToString() {
			if(empty_) return "null";
			return "( Width:" + Width + " Height:" + Height + " )";
		}
		
		public void Serialize(OutputStream stream) {
			// Refuses empty values, so the two ints written always describe a real size.
			if(empty_) throw new NullReferenceException();
			StreamUtil.WriteInt(stream, Width);
			StreamUtil.WriteInt(stream, Height);
		}
		public void Deserialize(InputStream stream) {
			// Reads width then height, matching Serialize; the empty flag is not changed.
			Width = StreamUtil.ReadInt(stream);
			Height = StreamUtil.ReadInt(stream);
		}
		
		/// <summary>
		/// 無効なサイズ
		/// </summary>
		public static Size Null = new Size(0, 0, true);
	
		//
		// クラスメソッド
		//
		public static implicit operator SizeF(Size size) { return new SizeF(size.Width, size.Height, size.empty_); }
		/// <summary>
		/// 等しいサイズ
		/// </summary>
		public static bool operator ==(Size a, Object b) {
			// Sizeにキャストしてみる
			if(b is Size) {
				// new Size(3, 4) == new Size(3, 4) is true, while Size.Null == new Size(0, 0) is
				// false because the flags differ.
				Size v = (Size)b;
				
				// 有効/無効性が等しくなければfalse
				if(a.empty_ != v.empty_) return false;
				
				// 無効であれば等しい
				if(a.empty_) return true;
				
				// 中身まで等しくなければfalse
				return ((a.Width == v.Width) && (a.Height == v.Height));
			// Size型以外
			} else {
				// bが無効ならばtrue
				if(b == null) return a.empty_;
				
				// それ以外はEqualsで判定
				return a.Equals(b);
			}
		}
		/// <summary>
		/// 異なるサイズ
		/// </summary>
		public static bool operator !=(Size a, Object b) { return !(a == b); }
		
		/// <summary>
		/// 有効であればtrue
		/// </summary>
		public static bool operator true(Size a) { return !a.empty_; }
		/// <summary>
		/// 無効であればtrue
		/// </summary>
		public static bool operator false(Size a) { return a.empty_; }
		/// <summary>
		/// 無効であればtrue
		/// </summary>
		public static bool operator !(Size a) { return a.empty_; }
	}
	
	/**
	 * サイズ構造体
	 */
	public struct SizeF : ISerializable {
		public float Width;
		public float Height;
		/// <summary>
		/// Defaults to false, as in Size.
		/// </summary>
		private bool empty_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SizeF(float width, float height) : this() {
			Width = width;
			Height = height;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		internal SizeF(float width, float height, bool empty) {
			Width = width;
			Height = height;
			empty_ = empty;
		}

		/// <summary>
		/// セットアップ
		/// </summary>
		public void Set(float width, float height) {
			Width = width;
			Height = height;
		}

		/// <summary>
		/// 無効かどうか
		/// </summary>
		public bool IsEmpty {
			get { return empty_; }
		}
		
		public override string ToString() {
			if(empty_) return "null";
			return "( Width:" + Width + " Height:" + Height + " )";
		}
		
		public void Serialize(OutputStream stream) {
			// Empty values are refused, the same as in Size.Serialize.
			if(empty_) throw new NullReferenceException();
			StreamUtil.WriteFloat(stream, Width);
			StreamUtil.WriteFloat(stream, Height);
		}
		public void Deserialize(InputStream stream) {
			// Reads back the two floats in written order; the empty flag stays as it was.
			Width = StreamUtil.ReadFloat(stream);
			Height = StreamUtil.ReadFloat(stream);
		}
		
		/// <summary>
		/// 無効なサイズ
		/// </summary>
		public static SizeF Null = new SizeF(0.0f, 0.0f, true);
	
		//
		// クラスメソッド
		//
		/// <summary>
		/// 等しいサイズ
		/// </summary>
		public static bool operator ==(SizeF a, Object b) {
			// SizeFにキャストしてみる
			if(b is SizeF) {
				// Only SizeF operands take this branch. new SizeF(3, 4) == new Size(3, 4) boxes
				// the Size unchanged, reaches ValueType.Equals, and gives false because the types
				// differ.
				SizeF v = (SizeF)b;
				
				// 有効/無効性が等しくなければfalse
				if(a.empty_ != v.empty_) return false;
				
				// 無効であれば等しい
				if(a.empty_) return true;
				
				// 中身まで等しくなければfalse
				return ((a.Width == v.Width) && (a.Height == v.Height));
			// SizeF型以外
			} else {
				// bが無効ならばtrue
				if(b == null) return a.empty_;
				
				// それ以外はEqualsで判定
				return a.Equals(b);
			}
		}
		/// <summary>
		/// 異なるサイズ
		/// </summary>
		public static bool operator !=(SizeF a, Object b) { return !(a == b); }
		
		/// <summary>
		/// 有効であればtrue
		/// </summary>
		public static bool operator true(SizeF a) { return !a.empty_; }
		/// <summary>
		/// 無効であればtrue
		/// </summary>
		public static bool operator false(SizeF a) { return a.empty_; }
		/// <summary>
		/// 無効であればtrue
		/// </summary>
		public static bool operator !(SizeF a) { return a.empty_; }
	}
}
