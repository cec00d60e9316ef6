/*
 * Mutable integer 2D point with value-based equality and hashing, so separate instances with equal
 * coordinates match as dictionary or set keys.
 */
namespace bririlin.unity.graphics {
    public class Point {
        public int x;
        public int y;

        public Point() {
        }

        public Point(int x, int y) {
            Set(x, y);
        }

        public Point(Point pt) {
            Set(pt);
        }

        public void Set(int x, int y) {
            this.x = x;
            this.y = y;
        }

        public void Set(Point pt) {
            x = pt.x;
            y = pt.y;
        }

        public override bool Equals(object obj) {
            if (obj is Point) {
                Point another = (Point)obj;
                return x == another.x && y == another.y;
            } else {
                // Any non-Point, null included, is never this instance, so this always yields
                // false.
                return this == obj;
            }
        }

        public override int GetHashCode() {
            unchecked {
                // For (1, 2) the hash is 1 * 31 + 2 = 33; unchecked lets a large x wrap instead of
                // throwing.
                return x * 31 + y;
            }
        }
    }
}
