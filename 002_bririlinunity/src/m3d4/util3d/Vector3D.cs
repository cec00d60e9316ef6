/*
 * Holds a mutable 3D vector whose Add and Normalize change it in place and return nothing, so
 * every holder of the same instance sees the change.
 */
namespace bririlin.unity.m3d4.util3d {
	/// <summary>
	/// A 3D vector of floats.
	/// </summary>
	public class Vector3D {
		public float x_;
		public float y_;
		public float z_;

		public Vector3D() {
		}

		public Vector3D(float x, float y, float z) {
			x_ = x;
			y_ = y;
			z_ = z;
		}

		public void Set(float x, float y, float z) {
			x_ = x;
			y_ = y;
			z_ = z;
		}

		public float GetX() { return x_; }
		public float GetY() { return y_; }
		public float GetZ() { return z_; }

		public void SetX(float x) { x_ = x; }
		public void SetY(float y) { y_ = y; }
		public void SetZ(float z) { z_ = z; }

		public void Add(Vector3D v) {
			x_ += v.x_;
			y_ += v.y_;
			z_ += v.z_;
		}

		public void Add(float x, float y, float z) {
			x_ += x;
			y_ += y;
			z_ += z;
		}

		/// <summary>
		/// Makes the length 1; a zero vector stays zero.
		/// </summary>
		public void Normalize() {
			// The length comes from the sum of squares: (3, 0, 4) gives 5 and becomes (0.6, 0,
			// 0.8).
			float len = FastMath.Sqrt(x_ * x_ + y_ * y_ + z_ * z_);
			if (len > 0) {
				x_ /= len;
				y_ /= len;
				z_ /= len;
			}
		}
	}
}
