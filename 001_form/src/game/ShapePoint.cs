/*
 * Describes one typed point of a shape pattern by x, y and z, orders itself by the pattern's depth
 * function, and returns its position with optional part and bullet offsets. Both offset methods
 * return shared static buffers, so each call overwrites the previous result of the same method.
 */
using data;

namespace game {
	public class ShapePoint {
        public const int TYPE_NOZZLE = 0;

        public const int TYPE_VAPOUR = 1;

        public const int TYPE_GUN = 2;

        public const int TYPE_BAY = 3;

        public const int TYPE_PYLON = 4;

        public const int TYPE_RAIL = 5;

        public const int TYPE_EMBLEM = 6;

        public const int TYPE_END = 7;

        public int type_;

        public int x_;

        public int y_;

        public int z_;

        public const int OPTEMBLEM_TYPE = 0;

        public const int OPTEMBLEM_SIZE = 1;

        public const int OPTEMBLEM_SURFACE = 2;

        public const int OPTEMBLEM_SCALE_X = 3;

        public const int OPTEMBLEM_SCALE_Y = 4;

        public const int OPTEMBLEM_END = 5;

        /// <summary>
        /// Set only for emblem points, with five entries indexed by the OPTEMBLEM_ constants.
        /// </summary>
        public int[] option_;

        public const int EMTYPE_BODY = 0;

        public const int EMTYPE_WING = 1;

        public const int EMSIZE_MIDDLE = 0;

        public const int EMSIZE_SMALL = 1;

        public const int EMSURFACE_PLANE = 0;

        public const int EMSURFACE_CURVE = 1;

        public const int EMSURFACE_SLOPE = 2;

        public ShapePoint() {
        }

        public int GetDepth(ShapePattern pat) {
            return pat.GetSPDepth(this.y_, this.z_);
        }

        public int[] GetOffset() {
            return this.GetOffset(null);
        }

        public int[] GetOffset(PartsData parts) {
            // Shared buffer, so copy the values before calling again. A part adds its per-type
            // offset to x and y only; z stays the point's own.
            int[] result = ShapePoint.getOffset_result;
            result[0] = this.x_;
            result[1] = this.y_;
            result[2] = this.z_;
            if (parts != null) {
                int[] partsPoint = parts.GetOffset(this.type_);
                result[0] += partsPoint[0];
                result[1] += partsPoint[1];
            }
            return result;
        }

        public int[] GetBulletOffset(PartsData parts) {
            return this.GetBulletOffset(parts, 0);
        }

        public int[] GetBulletOffset(PartsData parts, int bulletNo) {
            // Uses its own buffer, so the GetOffset call inside does not overwrite it. parts must
            // be non-null here, unlike in GetOffset.
            int[] result = ShapePoint.getBulletOffset_result;
            int[] offset = this.GetOffset(parts);
            result[0] = offset[0];
            result[1] = offset[1];
            result[2] = offset[2];
            // Hardpoint parts add the bulletNo entry of bulletPoints_ when bullets are not always
            // shown, or when they are and the part's image is not -1.
            if (parts.CheckHardpoint() == true) {
                if (parts.showBulletAlways_ == false) {
                    result[0] += parts.bulletPoints_[bulletNo][0];
                    result[1] += parts.bulletPoints_[bulletNo][1];
                }
                else if (parts.image_ != -1) {
                    result[0] += parts.bulletPoints_[bulletNo][0];
                    result[1] += parts.bulletPoints_[bulletNo][1];
                }
            }
            return result;
        }

        private static int[] getOffset_result = new int[3];

        private static int[] getBulletOffset_result = new int[3];
    }
}
