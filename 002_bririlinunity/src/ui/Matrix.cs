using System;

namespace bririlin.unity.ui
{
	/// <summary>
	/// 2D affine matrix, laid out as x' = a*x + c*y + tx, y' = b*x + d*y + ty.
	/// Post* applies the new transform after this one, Pre* before it; angles are in degrees.
	/// </summary>
	public class Matrix
	{
		internal float a_ = 1f;
		internal float b_;
		internal float c_;
		internal float d_ = 1f;
		internal float tx_;
		internal float ty_;

		/// <summary>Shared matrices of the *Temporary methods; valid until the next such call.</summary>
		private static Matrix scaleTemporary_ = new Matrix();
		private static Matrix rotateTemporary_ = new Matrix();
		private static Matrix translateTemporary_ = new Matrix();

		public Matrix()
		{
		}

		public Matrix(Matrix src)
		{
			Set(src);
		}

		public void Set(Matrix src)
		{
			if (src == null)
			{
				Reset();
				return;
			}
			a_ = src.a_; b_ = src.b_; c_ = src.c_; d_ = src.d_; tx_ = src.tx_; ty_ = src.ty_;
		}

		public void Reset()
		{
			a_ = 1f; b_ = 0f; c_ = 0f; d_ = 1f; tx_ = 0f; ty_ = 0f;
		}

		/// <summary>this = m * this (m applied after this).</summary>
		internal void PostConcat(Matrix m)
		{
			Concat(m, this);
		}

		/// <summary>this = this * m (m applied before this).</summary>
		internal void PreConcat(Matrix m)
		{
			Concat(this, m);
		}

		/// <summary>this = first applied after second.</summary>
		private void Concat(Matrix after, Matrix before)
		{
			float a = after.a_ * before.a_ + after.c_ * before.b_;
			float b = after.b_ * before.a_ + after.d_ * before.b_;
			float c = after.a_ * before.c_ + after.c_ * before.d_;
			float d = after.b_ * before.c_ + after.d_ * before.d_;
			float tx = after.a_ * before.tx_ + after.c_ * before.ty_ + after.tx_;
			float ty = after.b_ * before.tx_ + after.d_ * before.ty_ + after.ty_;
			a_ = a; b_ = b; c_ = c; d_ = d; tx_ = tx; ty_ = ty;
		}

		public void SetScale(float sx, float sy)
		{
			SetScale(sx, sy, 0f, 0f);
		}

		/// <summary>Scale around the pivot (px, py).</summary>
		public void SetScale(float sx, float sy, float px, float py)
		{
			a_ = sx; b_ = 0f; c_ = 0f; d_ = sy;
			tx_ = px - sx * px;
			ty_ = py - sy * py;
		}

		public void SetTranslate(float dx, float dy)
		{
			a_ = 1f; b_ = 0f; c_ = 0f; d_ = 1f; tx_ = dx; ty_ = dy;
		}

		/// <summary>Rotation by degrees around the pivot (px, py).</summary>
		public void SetRotate(float degrees, float px, float py)
		{
			double rad = degrees * Math.PI / 180.0;
			float cos = (float)Math.Cos(rad);
			float sin = (float)Math.Sin(rad);
			a_ = cos; b_ = sin; c_ = -sin; d_ = cos;
			tx_ = px - cos * px + sin * py;
			ty_ = py - sin * px - cos * py;
		}

		public void PostScale(float sx, float sy)
		{
			PostScale(sx, sy, 0f, 0f);
		}

		public void PostScale(float sx, float sy, float px, float py)
		{
			Matrix m = new Matrix();
			m.SetScale(sx, sy, px, py);
			PostConcat(m);
		}

		public void PostTranslate(float dx, float dy)
		{
			tx_ += dx;
			ty_ += dy;
		}

		public void PostRotate(float degrees)
		{
			PostRotate(degrees, 0f, 0f);
		}

		public void PostRotate(float degrees, float px, float py)
		{
			Matrix m = new Matrix();
			m.SetRotate(degrees, px, py);
			PostConcat(m);
		}

		public void PreRotate(float degrees, float px, float py)
		{
			Matrix m = new Matrix();
			m.SetRotate(degrees, px, py);
			PreConcat(m);
		}

		public void PreTranslate(float dx, float dy)
		{
			Matrix m = new Matrix();
			m.SetTranslate(dx, dy);
			PreConcat(m);
		}

		/// <summary>Writes the inverse into inverse; false (and nothing written) when there is none.</summary>
		public bool Invert(Matrix inverse)
		{
			float det = a_ * d_ - b_ * c_;
			if (det == 0f)
			{
				return false;
			}
			float a = d_ / det;
			float b = -b_ / det;
			float c = -c_ / det;
			float d = a_ / det;
			float tx = -(a * tx_ + c * ty_);
			float ty = -(b * tx_ + d * ty_);
			inverse.a_ = a; inverse.b_ = b; inverse.c_ = c; inverse.d_ = d; inverse.tx_ = tx; inverse.ty_ = ty;
			return true;
		}

		/// <summary>Maps the x,y pairs of pts in place.</summary>
		public void MapPoints(float[] pts)
		{
			for (int i = 0; i + 1 < pts.Length; i += 2)
			{
				float x = pts[i];
				float y = pts[i + 1];
				pts[i] = a_ * x + c_ * y + tx_;
				pts[i + 1] = b_ * x + d_ * y + ty_;
			}
		}

		public static Matrix Scale(float sx, float sy)
		{
			return Scale(sx, sy, 0f, 0f);
		}

		public static Matrix Scale(float sx, float sy, float px, float py)
		{
			Matrix m = new Matrix();
			m.SetScale(sx, sy, px, py);
			return m;
		}

		public static Matrix Translate(float dx, float dy)
		{
			Matrix m = new Matrix();
			m.SetTranslate(dx, dy);
			return m;
		}

		public static Matrix Rotate(float degrees, float px, float py)
		{
			Matrix m = new Matrix();
			m.SetRotate(degrees, px, py);
			return m;
		}

		public static Matrix ScaleTemporary(float sx, float sy)
		{
			return ScaleTemporary(sx, sy, 0f, 0f);
		}

		public static Matrix ScaleTemporary(float sx, float sy, float px, float py)
		{
			scaleTemporary_.SetScale(sx, sy, px, py);
			return scaleTemporary_;
		}

		public static Matrix RotateTemporary(float degrees, float px, float py)
		{
			rotateTemporary_.SetRotate(degrees, px, py);
			return rotateTemporary_;
		}

		public static Matrix TranslateTemporary(float dx, float dy)
		{
			translateTemporary_.SetTranslate(dx, dy);
			return translateTemporary_;
		}
	}
}
