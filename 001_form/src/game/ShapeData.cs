/*
 * Parses a packed byte description of a shape into ShapePattern slots indexed by pattern type,
 * plus a scorching list, then fills the remaining slots from the flight pattern. For each pattern,
 * Load reads a render rectangle, a center, a face pair, typed points and a closed outline. Each
 * outline edge becomes a row of extended endpoints and a unit normal, and an inset bounding
 * rectangle is derived from all rows. Points are depth-sorted per type, and pylons are paired from
 * both ends. UpdateSeb is called afterwards to add wing depth and pilot position from sprite data
 * to slots 0 and 1.
 */
namespace game {
	public class ShapeData {
        public ShapePattern[] patterns_;
        /// <summary>
        /// Rows of three values, read as a byte followed by two shorts.
        /// </summary>
        public int[][] scorchingList_;

        public ShapeData() {
            this.patterns_ = new ShapePattern[3];
        }

        public void Load(byte[] src) {
			java.io.ByteArrayInputStream stream=null;
            try {
                stream = new java.io.ByteArrayInputStream(src);
                // Reset on each Load so that slots from an earlier call never survive.
                this.patterns_ = new ShapePattern[3];
                int count = bririlin.unity.util.StreamUtil.ReadByte(stream);
                for (int i = 0; i < count; i++) {
                    // The type byte indexes the slot directly and must be 0 to 2; a repeated type
                    // replaces the earlier pattern. frame_ is set equal to the type.
                    int type = bririlin.unity.util.StreamUtil.ReadByte(stream);
                    this.patterns_[type] = new ShapePattern();
                    ShapePattern pat = this.patterns_[type];
                    pat.type_ = type;
                    pat.frame_ = type;
                    // One bucket per ShapePoint type, from TYPE_NOZZLE to TYPE_EMBLEM.
                    java.util.Vector[] pointsList = new java.util.Vector[7];
                    for (int i2 = 0; i2 < pointsList.Length; i2++) {
                        pointsList[i2] = new java.util.Vector();
                    }
                    pat.renderRect_ = new int[4];
                    pat.renderRect_[0] = bririlin.unity.util.StreamUtil.ReadShort(stream);
                    pat.renderRect_[1] = bririlin.unity.util.StreamUtil.ReadShort(stream);
                    pat.renderRect_[2] = bririlin.unity.util.StreamUtil.ReadShort(stream);
                    pat.renderRect_[3] = bririlin.unity.util.StreamUtil.ReadShort(stream);
                    pat.center_ = bririlin.unity.util.StreamUtil.ReadShort(stream);
                    // face_ already has two entries from the ShapePattern constructor.
                    pat.face_[0] = bririlin.unity.util.StreamUtil.ReadShort(stream);
                    pat.face_[1] = bririlin.unity.util.StreamUtil.ReadShort(stream);
                    int num = bririlin.unity.util.StreamUtil.ReadByte(stream);
                    for (int i3 = 0; i3 < num; i3++) {
                        ShapePoint point = new ShapePoint();
                        point.type_ = bririlin.unity.util.StreamUtil.ReadByte(stream);
                        point.x_ = bririlin.unity.util.StreamUtil.ReadShort(stream);
                        point.y_ = bririlin.unity.util.StreamUtil.ReadShort(stream);
                        point.z_ = bririlin.unity.util.StreamUtil.ReadByte(stream);
                        // Only emblem points carry option bytes, five of them, indexed by the
                        // OPTEMBLEM_ constants. A point type of 7 or more fails at the bucket
                        // lookup below.
                        if (point.type_ == ShapePoint.TYPE_EMBLEM) {
                            point.option_ = new int[5];
                            for (int i4 = 0; i4 < point.option_.Length; i4++) {
                                point.option_[i4] = bririlin.unity.util.StreamUtil.ReadByte(stream);
                            }
                        }
                        pointsList[point.type_].AddElement(point);
                    }
                    num = bririlin.unity.util.StreamUtil.ReadByte(stream);
                    // Outline vertices are read as pairs of shorts, and the last vertex's edge
                    // wraps back to the first.
                    int[][] rectList = java.util.JTool.MakeArray<int[][]>(new int[]{num, 2});
                    for (int i5 = 0; i5 < rectList.Length; i5++) {
                        rectList[i5][0] = bririlin.unity.util.StreamUtil.ReadShort(stream);
                        rectList[i5][1] = bririlin.unity.util.StreamUtil.ReadShort(stream);
                    }
                    pat.domain_ = java.util.JTool.MakeArray<float[][]>(new int[]{rectList.Length, 6});
                    for (int i6 = 0; i6 < rectList.Length; i6++) {
                        float fx1 = (float)rectList[i6][0];
                        float fy1 = (float)rectList[i6][1];
                        // For each edge, the row holds both endpoints pushed half a unit outward
                        // along the edge, followed by the unit normal (dy, -dx) divided by the
                        // length. Edge (0,0) to (10,0) gives [-0.5, 0, 10.5, 0, 0, -1]. Two equal
                        // consecutive vertices, or a single vertex, give a zero length and
                        // non-finite values from the division.
                        float fx2 = (float)rectList[(i6 + 1) % rectList.Length][0];
                        float fy2 = (float)rectList[(i6 + 1) % rectList.Length][1];
                        float fnx1 = fy2 - fy1;
                        float fny1 = -(fx2 - fx1);
                        float fnw = bririlin.unity.m3d4.util3d.FastMath.Sqrt(fnx1 * fnx1 + fny1 * fny1);
                        fnx1 /= fnw;
                        fny1 /= fnw;
                        float fw2 = fx2 - fx1;
                        float fh2 = fy2 - fy1;
                        fnw = bririlin.unity.m3d4.util3d.FastMath.Sqrt(fw2 * fw2 + fh2 * fh2);
                        fw2 = fw2 / fnw * 0.50f;
                        fh2 = fh2 / fnw * 0.50f;
                        float[] rectDomain = pat.domain_[i6];
                        rectDomain[0] = fx1 - fw2;
                        rectDomain[1] = fy1 - fh2;
                        rectDomain[2] = fx2 + fw2;
                        rectDomain[3] = fy2 + fh2;
                        rectDomain[4] = fnx1;
                        rectDomain[5] = fny1;
                    }
                    pat.points_ = java.util.JTool.MakeArray<ShapePoint[][][]>(new int[]{7, 0});
                    for (int i7 = 0; i7 < pointsList.Length; i7++) {
                        java.util.Vector list = pointsList[i7];
                        // Bubble-sorts each bucket by ascending depth, and the strict comparison
                        // keeps file order for equal depths. wingDepth_ is still 0 here, so
                        // GetSPDepth puts every point with z below 0 at -1 and every point with z
                        // from 0 to 9 at 0. Only points with z of 10 or more are ordered, by y + z
                        // % 10.
                        for (int p1 = 0; p1 < list.Size() - 1; p1++) {
                            for (int p2 = list.Size() - 1; p2 > p1; p2--) {
                                ShapePoint point3 = (ShapePoint)list.ElementAt(p2 - 1);
                                ShapePoint point4 = (ShapePoint)list.ElementAt(p2);
                                int depth3 = point3.GetDepth(pat);
                                int depth4 = point4.GetDepth(pat);
                                if (depth3 > depth4) {
                                    main.Util.ArrayChange(list, p2 - 1, p2);
                                }
                            }
                        }
                        // Pylons are paired from the outside in: sorted [a, b, c, d, e] becomes
                        // [a, e], [b, d], [c].
                        if (i7 == ShapePoint.TYPE_PYLON) {
                            java.util.Vector pylonList = new java.util.Vector();
                            while (list.Size() > 0) {
                                if (list.Size() == 1) {
                                    pylonList.AddElement(new ShapePoint[]{
                                        (ShapePoint)list.FirstElement(),
                                    });
                                    list.RemoveElementAt(0);
                                }
                                else if (list.Size() >= 2) {
                                    pylonList.AddElement(new ShapePoint[]{
                                        (ShapePoint)list.FirstElement(),
                                        (ShapePoint)list.LastElement(),
                                    });
                                    list.RemoveElementAt(0);
                                    list.RemoveElementAt(list.Size() - 1);
                                }
                            }
                            pat.points_[i7] = new ShapePoint[pylonList.Size()][];
                            for (int i8 = 0; i8 < pylonList.Size(); i8++) {
                                pat.points_[i7][i8] = (ShapePoint[])pylonList.ElementAt(i8);
                            }
                        }
                        else {
                            // Every other type gets a single row holding all of its sorted points.
                            pat.points_[i7] = java.util.JTool.MakeArray<ShapePoint[][]>(new int[]{1, list.Size()});
                            for (int i9 = 0; i9 < list.Size(); i9++) {
                                pat.points_[i7][0][i9] = (ShapePoint)list.ElementAt(i9);
                            }
                        }
                    }
                    // Computes the bounding box over all extended edge endpoints.
                    float minx = float.MaxValue;
                    float miny = float.MaxValue;
                    float maxx = float.MinValue;
                    float maxy = float.MinValue;
                    for (int i10 = 0; i10 < pat.domain_.Length; i10++) {
                        float[] rectDomain2 = pat.domain_[i10];
                        if (rectDomain2[0] < minx) {
                            minx = rectDomain2[0];
                        }
                        if (rectDomain2[2] < minx) {
                            minx = rectDomain2[2];
                        }
                        if (rectDomain2[0] > maxx) {
                            maxx = rectDomain2[0];
                        }
                        if (rectDomain2[2] > maxx) {
                            maxx = rectDomain2[2];
                        }
                        if (rectDomain2[1] < miny) {
                            miny = rectDomain2[1];
                        }
                        if (rectDomain2[3] < miny) {
                            miny = rectDomain2[3];
                        }
                        if (rectDomain2[1] > maxy) {
                            maxy = rectDomain2[1];
                        }
                        if (rectDomain2[3] > maxy) {
                            maxy = rectDomain2[3];
                        }
                    }
                    pat.domainRect_ = new int[4];
                    // Insets by one on each side after truncation toward zero: minx -0.5 gives x =
                    // 0 + 1 = 1, and the width is the truncated span minus 2. Without outline
                    // edges the rectangle stays all zeros.
                    if (pat.domain_.Length > 0) {
                        pat.domainRect_[0] = (int)minx + 1;
                        pat.domainRect_[1] = (int)miny + 1;
                        pat.domainRect_[2] = (int)(maxx - minx) - 2;
                        pat.domainRect_[3] = (int)(maxy - miny) - 2;
                    }
                }
                // A byte count of scorching rows follows the last pattern.
                count = bririlin.unity.util.StreamUtil.ReadByte(stream);
                this.scorchingList_ = java.util.JTool.MakeArray<int[][]>(new int[]{count, 3});
                for (int i11 = 0; i11 < this.scorchingList_.Length; i11++) {
                    this.scorchingList_[i11] = new int[3];
                    this.scorchingList_[i11][0] = bririlin.unity.util.StreamUtil.ReadByte(stream);
                    this.scorchingList_[i11][1] = bririlin.unity.util.StreamUtil.ReadShort(stream);
                    this.scorchingList_[i11][2] = bririlin.unity.util.StreamUtil.ReadShort(stream);
                }
            }
            finally {
                // Closes the stream even when a read throws; in that case the slot fix-ups below
                // do not run.
                if(stream!=null)stream.Close();
				stream=null;
            }
            // A missing land slot becomes a clone of flight retyped as land, sharing flight's
            // point, domain and render arrays. When both slots exist, land takes flight's point
            // rows and a rotate_ of -14, which CheckExclusiveLand then reports.
            if (this.patterns_[0] == null && this.patterns_[1] != null) {
                this.patterns_[0] = this.patterns_[1].Clone();
                this.patterns_[0].type_ = 0;
            }
            else if (this.patterns_[0] != null && this.patterns_[1] != null) {
                ShapePattern pat2 = this.patterns_[0];
                ShapePattern pat3 = this.patterns_[1];
                pat2.points_ = pat3.points_;
                pat2.rotate_ = -14;
            }
            // The invert slot is always rebuilt from flight with type 1 and flip_ toggled, so the
            // data must contain a flight pattern or this dereferences null.
            this.patterns_[2] = this.patterns_[1].Clone();
            this.patterns_[2].type_ = 1;
            this.patterns_[2].flip_ = !this.patterns_[2].flip_;
        }

        public void UpdateSeb(bririlin.unity.ui.Seb seb) {
            if (seb == null) {
                return;
            }
            // Only slots 0 and 1 are updated. Slot 2, cloned during Load, keeps wingDepth_ 0 and
            // the int.MaxValue pilot position.
            for (int i = 0; i < this.patterns_.Length; i++) {
                if (this.patterns_[i] != null) {
                    if (i == 0 || i == 1) {
                        ShapePattern pat = this.patterns_[i];
                        // The depth of the second entry for the pattern's frame is added to
                        // wingDepth_, so calling UpdateSeb twice accumulates it.
                        bririlin.unity.ui.DepthInfo[] infos = seb.GetDepthInfo(pat.frame_, 200, 0);
                        if (1 < infos.Length) {
                            pat.wingDepth_ += infos[1].depth;
                        }
                        for (int i2 = 0; i2 < seb.GetLayersNum(); i2++) {
                            // The first layer whose sprite element 1 is 0 sets the pilot point to
                            // element 6 plus half of element 4, and element 7 plus half of element
                            // 5. If no layer matches, the pilot stays at int.MaxValue.
                            int[] sprite = seb.GetSprite(pat.frame_, i2);
                            if (sprite[1] == 0) {
                                pat.pilotX_ = sprite[6] + sprite[4] / 2;
                                pat.pilotY_ = sprite[7] + sprite[5] / 2;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when a land pattern exists with a nonzero rotate_, which Load sets when the
        /// data supplies both land and flight.
        /// </summary>
        public bool CheckExclusiveLand() {
            return this.patterns_[0] != null && this.patterns_[0].rotate_ != 0;
        }
    }
}
