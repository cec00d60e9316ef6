namespace bririlin.unity.m3d4.util3d {
	/// <summary>
	/// An affine 3D transform (3x4 matrix). Translate, Scale and Rotate apply in the object's
	/// own space (each multiplies on the right); angles are in degrees.
	/// </summary>
	public class Transform {

		// row-major 3x4: m_[row * 4 + col], the last column is the translation
		private float[] m_ = new float[12];

		public Transform() {
			SetIdentity();
		}

		public void SetIdentity() {
			for (int i = 0; i < 12; i++) {
				m_[i] = 0;
			}
			m_[0] = m_[5] = m_[10] = 1;
		}

		public void Set(Transform src) {
			System.Array.Copy(src.m_, m_, 12);
		}

		// this = this * b (b is 3x3 with translation t)
		private void Multiply(float[] b, float tx, float ty, float tz) {
			float[] r = new float[12];
			for (int row = 0; row < 3; row++) {
				float a0 = m_[row * 4], a1 = m_[row * 4 + 1], a2 = m_[row * 4 + 2];
				for (int col = 0; col < 3; col++) {
					r[row * 4 + col] = a0 * b[col] + a1 * b[3 + col] + a2 * b[6 + col];
				}
				r[row * 4 + 3] = a0 * tx + a1 * ty + a2 * tz + m_[row * 4 + 3];
			}
			m_ = r;
		}

		public void Translate(float x, float y, float z) {
			Multiply(new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }, x, y, z);
		}

		public void Scale(float x, float y, float z) {
			Multiply(new float[] { x, 0, 0, 0, y, 0, 0, 0, z }, 0, 0, 0);
		}

		/// <summary>
		/// Rotates by degree around the axis (x, y, z) (right-handed); a zero axis does nothing.
		/// </summary>
		public void Rotate(float x, float y, float z, float degree) {
			float len = FastMath.Sqrt(x * x + y * y + z * z);
			if (len <= 0) {
				return;
			}
			x /= len;
			y /= len;
			z /= len;
			float c = FastMath.Cos(degree);
			float s = FastMath.Sin(degree);
			float t = 1 - c;
			Multiply(new float[] {
				t * x * x + c,     t * x * y - s * z, t * x * z + s * y,
				t * x * y + s * z, t * y * y + c,     t * y * z - s * x,
				t * x * z - s * y, t * y * z + s * x, t * z * z + c
			}, 0, 0, 0);
		}

		public void Rotate(Vector3D axis, float degree) {
			Rotate(axis.x_, axis.y_, axis.z_, degree);
		}

		/// <summary>
		/// Sets the view transform of an eye at pos looking at the point look: in view space z runs
		/// along the line of sight (depth is positive in front), x to the right and y downwards
		/// (screen order), up giving the upward direction.
		/// </summary>
		public void LookAt(Vector3D pos, Vector3D look, Vector3D up) {
			float zx = look.x_ - pos.x_, zy = look.y_ - pos.y_, zz = look.z_ - pos.z_;
			float len = FastMath.Sqrt(zx * zx + zy * zy + zz * zz);
			if (len > 0) {
				zx /= len;
				zy /= len;
				zz /= len;
			}
			// x = z cross up, y = z cross x
			float xx = zy * up.z_ - zz * up.y_, xy = zz * up.x_ - zx * up.z_, xz = zx * up.y_ - zy * up.x_;
			len = FastMath.Sqrt(xx * xx + xy * xy + xz * xz);
			if (len > 0) {
				xx /= len;
				xy /= len;
				xz /= len;
			}
			float yx = zy * xz - zz * xy, yy = zz * xx - zx * xz, yz = zx * xy - zy * xx;
			m_ = new float[] {
				xx, xy, xz, -(xx * pos.x_ + xy * pos.y_ + xz * pos.z_),
				yx, yy, yz, -(yx * pos.x_ + yy * pos.y_ + yz * pos.z_),
				zx, zy, zz, -(zx * pos.x_ + zy * pos.y_ + zz * pos.z_)
			};
		}

		/// <summary>
		/// Copies the 3x4 matrix row by row (translation last in each row) into dst[0..11].
		/// </summary>
		public void Get(float[] dst) {
			System.Array.Copy(m_, dst, 12);
		}

		/// <summary>
		/// dst = this transform applied to the point src (dst may be src).
		/// </summary>
		public void TransVector(Vector3D src, Vector3D dst) {
			float x = src.x_, y = src.y_, z = src.z_;
			dst.Set(
				m_[0] * x + m_[1] * y + m_[2] * z + m_[3],
				m_[4] * x + m_[5] * y + m_[6] * z + m_[7],
				m_[8] * x + m_[9] * y + m_[10] * z + m_[11]);
		}
	}
}
