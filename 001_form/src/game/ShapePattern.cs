/*
 * Holds one shape pattern's render rectangle, outline rows, typed point rows, face, rotation, flip
 * and wing depth, and maps a point's y and z to a draw depth.
 */
namespace game {
	public class ShapePattern {
        public const int TYPE_LAND = 0;

        public const int TYPE_FLIGHT = 1;

        public const int TYPE_INVERT = 2;

        public const int TYPE_END = 3;

        public int type_;

        public int frame_;

        public ShapePoint[][][] points_;

        public float[][] domain_;

        public int[] domainRect_;

        public int[] renderRect_;

        public int center_;

        public int[] face_;

        public int rotate_;

        public bool flip_;

        public int wingDepth_;

        public int pilotX_;

        public int pilotY_;

        public ShapePattern() {
            // Seven empty point rows, one per ShapePoint type. The pilot coordinates start at
            // int.MaxValue until UpdateSeb finds a pilot layer.
            this.points_ = java.util.JTool.MakeArray<ShapePoint[][][]>(new int[]{7, 0});
            this.domain_ = new float[0][];
            this.renderRect_ = new int[4];
            this.face_ = new int[2];
            this.rotate_ = 0;
            this.flip_ = false;
            this.pilotX_ = (this.pilotY_ = int.MaxValue);
        }

        public ShapePattern Clone() {
            // Shallow copy: the point, domain and render arrays are shared and face_ is copied.
            // domainRect_ stays null and wingDepth_ stays 0.
            ShapePattern pat = new ShapePattern();
            pat.type_ = this.type_;
            pat.frame_ = this.frame_;
            pat.points_ = this.points_;
            pat.domain_ = this.domain_;
            pat.renderRect_ = this.renderRect_;
            pat.center_ = this.center_;
            pat.pilotX_ = this.pilotX_;
            pat.pilotY_ = this.pilotY_;
            java.lang.JSystem.Arraycopy(this.face_, 0, pat.face_, 0, this.face_.Length);
            pat.rotate_ = this.rotate_;
            pat.flip_ = this.flip_;
            return pat;
        }

        /// <summary>
        /// z below 0 maps into [-wingDepth_, -1], z from 0 to 9 into [1, wingDepth_], and z of 10
        /// or more into [wingDepth_+1, wingDepth_+200]. The band midpoint is shifted by (y + z %
        /// 10) * 5 and clamped to the band. For wingDepth_ 50, y 3 and z 12, the result is 51 + 99
        /// + 25 = 175.
        /// </summary>
        public int GetSPDepth(int y, int z) {
            int depth = 0;
            int zd = z % 10;
            int min = 0;
            int max = 0;
            if (z < 0) {
                min = -this.wingDepth_;
                max = -1;
            }
            else if (z < 10) {
                min = 1;
                max = this.wingDepth_;
            }
            else {
                min = this.wingDepth_ + 1;
                max = this.wingDepth_ + 200;
            }
            depth = min + (max - min) / 2 + (y + zd) * 5;
            if (depth < min) {
                depth = min;
            }
            if (depth > max) {
                depth = max;
            }
            return depth;
        }
    }
}
