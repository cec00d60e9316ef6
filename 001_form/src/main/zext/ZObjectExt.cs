/*
 * Models an object's outline as line segments and decides whether a point falls inside it or which
 * of two objects is in front. Init copies the segments, orders each segment's endpoints and shifts
 * them by a position. Setup must follow: it picks a STRUCT_ kind, then fills the bounding box, the
 * wedge-shaped domains and the projected top-view data in that order, because UpdateTopViewInfo
 * reads what UpdateDomain writes. CheckContain and GetFrontObject read only these derived fields
 * and lines_, so changing lines_ needs another Setup before they are used.
 */
using System;
using java.lang;
namespace main.zext
{
	public class ZObjectExt
	{
		/// <summary>
		/// Number of segments, set to count / 4 by Init; ints past the last full group of four are
		/// ignored.
		/// </summary>
		public int lineNum_;
		/// <summary>
		/// Segments stored as x1,y1,x2,y2 groups, already offset by Init's position. The array is
		/// never shorter than 8 ints, and entries past lineNum_ * 4 may still hold data from an
		/// earlier Init.
		/// </summary>
		public int[] lines_;
		public int objectId_;
		public int depthMin_;
		public int depthMax_;
		public float depth_;
		public bool depthFix_;
		/// <summary>
		/// Inclusive bounding box of all endpoints: boundR_ and boundB_ are the largest x and y,
		/// and width and height count both edges.
		/// </summary>
		public int boundX_;
		public int boundY_;
		public int boundW_;
		public int boundH_;
		public int boundR_;
		public int boundB_;
		/// <summary>
		/// Each domain takes DOMAIN_STRIDE ints, holding the apex x,y and then the left and right
		/// corner x,y, read through the DOMAIN_ offsets; domainNum_ (0 to 2) says how many are
		/// valid.
		/// </summary>
		public int[] domains_;
		public int domainNum_;
		public static int DOMAIN_X = 0;
		public static int DOMAIN_Y = 1;
		public static int DOMAIN_LEFT_X = 2;
		public static int DOMAIN_LEFT_Y = 3;
		public static int DOMAIN_RIGHT_X = 4;
		public static int DOMAIN_RIGHT_Y = 5;
		public static int DOMAIN_2X = 6;
		public static int DOMAIN_2Y = 7;
		public static int DOMAIN_LEFT_2X = 8;
		public static int DOMAIN_LEFT_2Y = 9;
		public static int DOMAIN_RIGHT_2X = 10;
		public static int DOMAIN_RIGHT_2Y = 11;
		public static int DOMAIN_END = 12;
		/// <summary>
		/// Distance between consecutive domains in domains_; each 2X-style offset equals the
		/// matching first-domain offset plus this stride.
		/// </summary>
		public static int DOMAIN_STRIDE = 6;
		/// <summary>
		/// Shape kinds chosen by Setup; UpdateDomain switches on the literal values 0 to 4.
		/// </summary>
		public const int STRUCT_LINE = 0;
		public const int STRUCT_CONVEX = 1;
		public const int STRUCT_CONCAVE = 2;
		public const int STRUCT_VERTICAL = 3;
		public const int STRUCT_HORIZONTAL = 4;
		public int structType_;
		/// <summary>
		/// True when every segment is close to axis-aligned after projection; containment and
		/// ordering then compare projected domain apexes instead of running wedge tests.
		/// </summary>
		public bool tvFit_;
		public int tvBoundX_;
		public int tvBoundY_;
		public int tvBoundW_;
		public int tvBoundH_;
		/// <summary>
		/// Projected apex of each domain as x,y pairs, filled only while tvFit_ is true.
		/// </summary>
		public int[] tvDomainsPoint_;
		public int[] refers_;
		public int[] referRelation_;
		public int referNum_;
		public int referDecides_;
		public int referValue_;
		/// <summary>
		/// Scratch arrays shared by all instances for the fixed-arity Init overloads; Init copies
		/// their contents into lines_ before returning.
		/// </summary>
		private static int[] init_tmp1 = new int[4];
		private static int[] init_tmp2 = new int[8];
		public ZObjectExt()
		{
		}
		/// <summary>
		/// Builds a one-segment object through the first scratch array.
		/// </summary>
		public void Init(int x, int y, int x1, int y1, int x2, int y2, int objectId)
		{
			ZObjectExt.init_tmp1[0] = x1;
			ZObjectExt.init_tmp1[1] = y1;
			ZObjectExt.init_tmp1[2] = x2;
			ZObjectExt.init_tmp1[3] = y2;
			this.Init(x, y, ZObjectExt.init_tmp1, 4, objectId);
		}
		/// <summary>
		/// Builds a two-segment object, a then b, through the second scratch array.
		/// </summary>
		public void Init(int x, int y, int ax1, int ay1, int ax2, int ay2, int bx1, int by1, int bx2, int by2, int objectId)
		{
			ZObjectExt.init_tmp2[0] = ax1;
			ZObjectExt.init_tmp2[1] = ay1;
			ZObjectExt.init_tmp2[2] = ax2;
			ZObjectExt.init_tmp2[3] = ay2;
			ZObjectExt.init_tmp2[4] = bx1;
			ZObjectExt.init_tmp2[5] = by1;
			ZObjectExt.init_tmp2[6] = bx2;
			ZObjectExt.init_tmp2[7] = by2;
			this.Init(x, y, ZObjectExt.init_tmp2, 8, objectId);
		}
		public void Init(int x, int y, int[] lines, int objectId)
		{
			this.Init(x, y, lines, lines.Length, objectId);
		}
		public void Init(int x, int y, int[] lines, int count, int objectId)
		{
			int size = count;
			// A floor of 8 keeps indices up to 7 in range, which Setup and UpdateDomain read for
			// the second segment.
			if (size < 8)
			{
				size = 8;
			}
			// An existing array is reused when it is large enough, so repeated Init calls do not
			// allocate.
			if (this.lines_ == null || this.lines_.Length < size)
			{
				this.lines_ = new int[size];
			}
			this.lineNum_ = count / 4;
			for (int i = 0; i < this.lineNum_; i++)
			{
				int offset = i * 4;
				// Orders endpoints so the first has the smaller x, or the larger y when x is
				// equal. Example: (5,2)-(3,4) becomes (3,4)-(5,2), and (2,1)-(2,6) becomes
				// (2,6)-(2,1).
				if (lines[offset] < lines[offset + 2] || (lines[offset] == lines[offset + 2] && lines[offset + 1] > lines[offset + 3]))
				{
					this.lines_[offset] = lines[offset];
					this.lines_[offset + 1] = lines[offset + 1];
					this.lines_[offset + 2] = lines[offset + 2];
					this.lines_[offset + 3] = lines[offset + 3];
				}
				else
				{
					this.lines_[offset] = lines[offset + 2];
					this.lines_[offset + 1] = lines[offset + 3];
					this.lines_[offset + 2] = lines[offset];
					this.lines_[offset + 3] = lines[offset + 1];
				}
			}
			// The offset applies to every stored endpoint: even indices get x and odd indices get
			// y.
			size = this.lineNum_ * 2 * 2;
			for (int j = 0; j < size; j += 2)
			{
				this.lines_[j] += x;
				this.lines_[j + 1] += y;
			}
			this.objectId_ = objectId;
			this.depthMin_ = 0;
			this.depthMax_ = 0;
			this.depth_ = 0f;
			this.depthFix_ = false;
			// Reference arrays are created only when missing, so a reused instance keeps its
			// earlier refers_; Setup resets the counters.
			if (this.refers_ == null)
			{
				this.refers_ = new int[0];
			}
			if (this.referRelation_ == null)
			{
				this.referRelation_ = new int[0];
			}
		}
		public void Setup()
		{
			// A single segment is classified by itself. With two or more, only the first two are
			// read: convex when the first runs toward a larger y or the second toward a smaller y,
			// otherwise concave. Example: (0,0)-(4,2) followed by (4,2)-(8,0) is convex.
			if (this.lineNum_ <= 1)
			{
				if (this.lines_[0] == this.lines_[2])
				{
					this.structType_ = 3;
				}
				else
				{
					if (this.lines_[1] == this.lines_[3])
					{
						this.structType_ = 4;
					}
					else
					{
						this.structType_ = 0;
					}
				}
			}
			else
			{
				if (this.lines_[1] < this.lines_[3] || this.lines_[7] < this.lines_[5])
				{
					this.structType_ = 1;
				}
				else
				{
					this.structType_ = 2;
				}
			}
			this.UpdateBoundingRect();
			this.UpdateDomain();
			this.UpdateTopViewInfo();
			this.referNum_ = 0;
			this.referDecides_ = 0;
			this.referValue_ = 0;
		}
		/// <summary>
		/// Scans all endpoints, starting from the first. With lineNum_ 0 the loop is skipped and
		/// the box is the single point at lines_[0], lines_[1]. Example: x values from 3 to 5 give
		/// boundW_ 3.
		/// </summary>
		public void UpdateBoundingRect()
		{
			int minX = this.lines_[0];
			int maxX = this.lines_[0];
			int minY = this.lines_[1];
			int maxY = this.lines_[1];
			int end = this.lineNum_ * 2 * 2;
			for (int i = 2; i < end; i += 2)
			{
				if (this.lines_[i] < minX)
				{
					minX = this.lines_[i];
				}
				if (this.lines_[i] > maxX)
				{
					maxX = this.lines_[i];
				}
				if (this.lines_[i + 1] < minY)
				{
					minY = this.lines_[i + 1];
				}
				if (this.lines_[i + 1] > maxY)
				{
					maxY = this.lines_[i + 1];
				}
			}
			this.boundX_ = minX;
			this.boundY_ = minY;
			this.boundR_ = maxX;
			this.boundB_ = maxY;
			this.boundW_ = maxX - minX + 1;
			this.boundH_ = maxY - minY + 1;
		}
		public bool CheckContain(int x, int y)
		{
			// Projects the point with the same map UpdateTopViewInfo uses: (x + 2y, y − x/2), with
			// the division truncating toward zero.
			return this.CheckContain(x, y, x + y * 2, y - x / 2);
		}
		public bool CheckContain(int x, int y, int tvX, int tvY)
		{
			// A point whose y lies past the bottom edge is outside, with no further tests.
			if (this.boundB_ < y)
			{
				return false;
			}
			// After projection a point is inside when both of its coordinates are at most those of
			// some domain apex, so each domain acts as a quadrant opening toward smaller values.
			if (this.tvFit_)
			{
				for (int i = 0; i < this.domainNum_; i++)
				{
					int domainX = this.tvDomainsPoint_[i * 2];
					int domainY = this.tvDomainsPoint_[i * 2 + 1];
					if (tvX <= domainX && tvY <= domainY)
					{
						return true;
					}
				}
				return false;
			}
			for (int j = 0; j < this.domainNum_; j++)
			{
				int offset = ZObjectExt.DOMAIN_STRIDE * j;
				int topY = this.domains_[offset + ZObjectExt.DOMAIN_Y];
				int leftY = this.domains_[offset + ZObjectExt.DOMAIN_LEFT_Y];
				// Twice the signed area of the triangle (point, apex, left corner). The point must
				// lie on or to one side of the apex-left line, and the right-edge test needs the
				// opposite sign, so only points between the two edges pass; points on an edge
				// count as inside.
				int side = x * (topY - leftY) + this.domains_[offset + ZObjectExt.DOMAIN_X] * (leftY - y) + this.domains_[offset + ZObjectExt.DOMAIN_LEFT_X] * (y - topY);
				if (side >= 0)
				{
					int topY2 = this.domains_[offset + ZObjectExt.DOMAIN_Y];
					int rightY = this.domains_[offset + ZObjectExt.DOMAIN_RIGHT_Y];
					side = x * (topY2 - rightY) + this.domains_[offset + ZObjectExt.DOMAIN_X] * (rightY - y) + this.domains_[offset + ZObjectExt.DOMAIN_RIGHT_X] * (y - topY2);
					if (side <= 0)
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Runs the cheaper area tests first and only then looks for crossing segments. It returns
		/// 1 for object1, 2 for object2, and -1 when nothing decides.
		/// </summary>
		public static int GetFrontObject(ZObjectExt object1, ZObjectExt object2)
		{
			// When both objects fit, object1 wins if every projected apex of object2 lies strictly
			// below-left of some apex of object1. An object2 with no domains, such as a vertical
			// one, passes this vacuously, so the result is 1.
			if (object1.tvFit_ && object2.tvFit_)
			{
				bool wraps = true;
				for (int i = 0; i < object2.domainNum_; i++)
				{
					bool inside = false;
					for (int j = 0; j < object1.domainNum_; j++)
					{
						if (object2.tvDomainsPoint_[i * 2] < object1.tvDomainsPoint_[j * 2] && object2.tvDomainsPoint_[i * 2 + 1] < object1.tvDomainsPoint_[j * 2 + 1])
						{
							inside = true;
							break;
						}
					}
					if (!inside)
					{
						wraps = false;
						break;
					}
				}
				if (wraps)
				{
					return 1;
				}
				wraps = true;
				for (int k = 0; k < object1.domainNum_; k++)
				{
					bool inside = false;
					for (int l = 0; l < object2.domainNum_; l++)
					{
						if (object1.tvDomainsPoint_[k * 2] < object2.tvDomainsPoint_[l * 2] && object1.tvDomainsPoint_[k * 2 + 1] < object2.tvDomainsPoint_[l * 2 + 1])
						{
							inside = true;
							break;
						}
					}
					if (!inside)
					{
						wraps = false;
						break;
					}
				}
				if (wraps)
				{
					return 2;
				}
				// overlaps1 means object2's projected box corner reaches under an apex of object1,
				// and overlaps2 is the reverse. Exactly one overlap decides the result and none
				// gives -1. When both hold, disjoint projected boxes give -1, and otherwise the
				// segment tests run.
				bool overlaps1 = false;
				for (int m = 0; m < object1.domainNum_; m++)
				{
					if (object2.tvBoundX_ <= object1.tvDomainsPoint_[m * 2] && object2.tvBoundY_ <= object1.tvDomainsPoint_[m * 2 + 1])
					{
						overlaps1 = true;
						break;
					}
				}
				bool overlaps2 = false;
				for (int n = 0; n < object2.domainNum_; n++)
				{
					if (object1.tvBoundX_ <= object2.tvDomainsPoint_[n * 2] && object1.tvBoundY_ <= object2.tvDomainsPoint_[n * 2 + 1])
					{
						overlaps2 = true;
						break;
					}
				}
				if (overlaps1)
				{
					if (!overlaps2)
					{
						return 1;
					}
				}
				else
				{
					if (overlaps2)
					{
						return 2;
					}
					return -1;
				}
				if (object1.tvBoundX_ > object2.tvBoundX_ + object2.tvBoundW_ || object1.tvBoundY_ > object2.tvBoundY_ + object2.tvBoundH_ || object1.tvBoundX_ + object1.tvBoundW_ < object2.tvBoundX_ || object1.tvBoundY_ + object1.tvBoundH_ < object2.tvBoundY_)
				{
					return -1;
				}
			}
			else
			{
				// CheckWrapOverlap gives 1 when every sampled endpoint of the other object lies in
				// this object's domains, 0 for partial contact and -1 for none. The 0 results then
				// follow the same one-sided rule as above.
				int wrap1 = object1.CheckWrapOverlap(object2);
				if (wrap1 == 1)
				{
					return 1;
				}
				int wrap2 = object2.CheckWrapOverlap(object1);
				if (wrap2 == 1)
				{
					return 2;
				}
				bool partial1 = wrap1 == 0;
				bool partial2 = wrap2 == 0;
				if (partial1)
				{
					if (!partial2)
					{
						return 1;
					}
				}
				else
				{
					if (partial2)
					{
						return 2;
					}
					return -1;
				}
				// Each box's width is added to its left or top edge, so boxes that are merely
				// adjacent still count as overlapping.
				if (object1.boundX_ > object2.boundX_ + object2.boundW_ || object1.boundY_ > object2.boundY_ + object2.boundH_ || object1.boundX_ + object1.boundW_ < object2.boundX_ || object1.boundY_ + object1.boundH_ < object2.boundY_)
				{
					return -1;
				}
			}
			// In the first pass, the first crossing pair of segments decides through GetFrontLine.
			// priority is true when object1's segment is the shorter; lengths are compared
			// squared, so no root is taken.
			int lineA = 0;
			int offsetA = 0;
			while (lineA < object1.lineNum_)
			{
				int lineB = 0;
				int offsetB = 0;
				while (lineB < object2.lineNum_)
				{
					if (Util.CheckHitLinePlane(object1.lines_[offsetA], object1.lines_[offsetA + 1], object1.lines_[offsetA + 2], object1.lines_[offsetA + 3], object2.lines_[offsetB], object2.lines_[offsetB + 1], object2.lines_[offsetB + 2], object2.lines_[offsetB + 3]))
					{
						float dxA = object1.lines_[offsetA + 2] - object1.lines_[offsetA];
						float dyA = object1.lines_[offsetA + 3] - object1.lines_[offsetA + 1];
						float dxB = object2.lines_[offsetB + 2] - object2.lines_[offsetB];
						float dyB = object2.lines_[offsetB + 3] - object2.lines_[offsetB + 1];
						bool priority = dxA * dxA + dyA * dyA < dxB * dxB + dyB * dyB;
						return ZObjectExt.GetFrontLine(object1.lines_[offsetA], object1.lines_[offsetA + 1], object1.lines_[offsetA + 2], object1.lines_[offsetA + 3], object2.lines_[offsetB], object2.lines_[offsetB + 1], object2.lines_[offsetB + 2], object2.lines_[offsetB + 3], priority);
					}
					lineB++;
					offsetB += 4;
				}
				lineA++;
				offsetA += 4;
			}
			// The second pass lengthens each object1 segment by half a unit at both ends, so
			// segments that stop just short of meeting are still caught.
			int outerLine = 0;
			int outerOffset = 0;
			while (outerLine < object1.lineNum_)
			{
				float ax1 = object1.lines_[outerOffset];
				float ay1 = object1.lines_[outerOffset + 1];
				float ax2 = object1.lines_[outerOffset + 2];
				float ay2 = object1.lines_[outerOffset + 3];
				float dx = ax2 - ax1;
				float dy = ay2 - ay1;
				float length = bririlin.unity.m3d4.util3d.FastMath.Sqrt(dx * dx + dy * dy);
				dx = dx / length / 2f;
				dy = dy / length / 2f;
				ax1 -= dx;
				ay1 -= dy;
				ax2 += dx;
				ay2 += dy;
				int innerLine = 0;
				int innerOffset = 0;
				while (innerLine < object2.lineNum_)
				{
					int bx1 = object2.lines_[innerOffset];
					int by1 = object2.lines_[innerOffset + 1];
					int bx2 = object2.lines_[innerOffset + 2];
					int by2 = object2.lines_[innerOffset + 3];
					dx = bx2 - bx1;
					dy = by2 - by1;
					length = bririlin.unity.m3d4.util3d.FastMath.Sqrt(dx * dx + dy * dy);
					dx = dx / length / 2f;
					dy = dy / length / 2f;
					bx1 -= (int)dx;
					by1 -= (int)dy;
					bx2 += (int)dx;
					by2 += (int)dy;
					if (Util.CheckHitLinePlane(ax1, ay1, ax2, ay2, bx1, by1, bx2, by2))
					{
						// GetFrontLine receives the original endpoints, not the lengthened ones.
						float lenAx = object1.lines_[outerOffset + 2] - object1.lines_[outerOffset];
						float lenAy = object1.lines_[outerOffset + 3] - object1.lines_[outerOffset + 1];
						float lenBx = object2.lines_[innerOffset + 2] - object2.lines_[innerOffset];
						float lenBy = object2.lines_[innerOffset + 3] - object2.lines_[innerOffset + 1];
						bool priority2 = lenAx * lenAx + lenAy * lenAy < lenBx * lenBx + lenBy * lenBy;
						return ZObjectExt.GetFrontLine(object1.lines_[outerOffset], object1.lines_[outerOffset + 1], object1.lines_[outerOffset + 2], object1.lines_[outerOffset + 3], object2.lines_[innerOffset], object2.lines_[innerOffset + 1], object2.lines_[innerOffset + 2], object2.lines_[innerOffset + 3], priority2);
					}
					innerLine++;
					innerOffset += 4;
				}
				outerLine++;
				outerOffset += 4;
			}
			// Without any crossing segments the order stays undecided.
			return -1;
		}
		/// <summary>
		/// Same test as the first loop in GetFrontObject's projected branch, with this object
		/// taking object1's place. It is also true when obj has no domains. It reads
		/// tvDomainsPoint_, which is current only while tvFit_ is set.
		/// </summary>
		public bool CheckWrapTopView(ZObjectExt obj)
		{
			for (int i = 0; i < obj.domainNum_; i++)
			{
				int otherX = obj.tvDomainsPoint_[i * 2];
				int otherY = obj.tvDomainsPoint_[i * 2 + 1];
				bool inside = false;
				for (int j = 0; j < this.domainNum_; j++)
				{
					int ownX = this.tvDomainsPoint_[j * 2];
					int ownY = this.tvDomainsPoint_[j * 2 + 1];
					if (otherX < ownX && otherY < ownY)
					{
						inside = true;
						break;
					}
				}
				if (!inside)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// True when obj's projected box corner is at or below-left of any projected apex of this
		/// object; false when this object has no domains.
		/// </summary>
		public bool CheckOverlapTopView(ZObjectExt obj)
		{
			for (int i = 0; i < this.domainNum_; i++)
			{
				int domainX = this.tvDomainsPoint_[i * 2];
				int domainY = this.tvDomainsPoint_[i * 2 + 1];
				if (obj.tvBoundX_ <= domainX && obj.tvBoundY_ <= domainY)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Samples lineNum_ + 1 endpoints of obj and counts those inside this object's wedge
		/// domains. If none is inside, it checks the domain edges against obj's segments.
		/// </summary>
		public int CheckWrapOverlap(ZObjectExt obj)
		{
			int count = 0;
			for (int i = 0; i < obj.lineNum_ + 1; i++)
			{
				// For i = 0..3 the index walks 0, 2, 6, 8: both ends of the first segment, then
				// the end of the second and the start of the third.
				int index = (i + i / 2) * 2;
				int px = obj.lines_[index];
				int py = obj.lines_[index + 1];
				bool contained = false;
				for (int j = 0; j < this.domainNum_; j++)
				{
					int offset = ZObjectExt.DOMAIN_STRIDE * j;
					int topY = this.domains_[offset + ZObjectExt.DOMAIN_Y];
					int leftY = this.domains_[offset + ZObjectExt.DOMAIN_LEFT_Y];
					int side = px * (topY - leftY) + this.domains_[offset + ZObjectExt.DOMAIN_X] * (leftY - py) + this.domains_[offset + ZObjectExt.DOMAIN_LEFT_X] * (py - topY);
					if (side >= 0)
					{
						int topY2 = this.domains_[offset + ZObjectExt.DOMAIN_Y];
						int rightY = this.domains_[offset + ZObjectExt.DOMAIN_RIGHT_Y];
						side = px * (topY2 - rightY) + this.domains_[offset + ZObjectExt.DOMAIN_X] * (rightY - py) + this.domains_[offset + ZObjectExt.DOMAIN_RIGHT_X] * (py - topY2);
						if (side <= 0)
						{
							contained = true;
							break;
						}
					}
				}
				if (contained)
				{
					count++;
				}
				else
				{
					// Counting stops at the first miss after a hit, so 1 is returned only when
					// every sample is inside.
					if (count > 0)
					{
						break;
					}
				}
			}
			if (obj.lineNum_ + 1 == count)
			{
				return 1;
			}
			if (count > 0)
			{
				return 0;
			}
			int end = obj.lineNum_ * 2 * 2;
			// Tests both edges of every domain, apex to left and apex to right, against every
			// segment; any hit means partial contact.
			for (int k = 0; k < end; k += 4)
			{
				for (int l = 0; l < this.domainNum_; l++)
				{
					int domainOffset = ZObjectExt.DOMAIN_STRIDE * l;
					bool hit = ZObjectExt.CheckHitLineSegment(this.domains_[domainOffset + ZObjectExt.DOMAIN_X], this.domains_[domainOffset + ZObjectExt.DOMAIN_Y], this.domains_[domainOffset + ZObjectExt.DOMAIN_LEFT_X], this.domains_[domainOffset + ZObjectExt.DOMAIN_LEFT_Y], obj.lines_[k], obj.lines_[k + 1], obj.lines_[k + 2], obj.lines_[k + 3]);
					if (hit)
					{
						return 0;
					}
					hit = ZObjectExt.CheckHitLineSegment(this.domains_[domainOffset + ZObjectExt.DOMAIN_X], this.domains_[domainOffset + ZObjectExt.DOMAIN_Y], this.domains_[domainOffset + ZObjectExt.DOMAIN_RIGHT_X], this.domains_[domainOffset + ZObjectExt.DOMAIN_RIGHT_Y], obj.lines_[k], obj.lines_[k + 1], obj.lines_[k + 2], obj.lines_[k + 3]);
					if (hit)
					{
						return 0;
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Returns false when both segment ends lie strictly on the same side of the line through
		/// vec1 and vec2. Otherwise it returns whether vec1 lies on the non-negative side of the
		/// segment's own line.
		/// </summary>
		private static bool CheckHitLineSegment(int vec1x, int vec1y, int vec2x, int vec2y, int seg1x, int seg1y, int seg2x, int seg2y)
		{
			int side1 = seg1x * (vec1y - vec2y) + vec1x * (vec2y - seg1y) + vec2x * (seg1y - vec1y);
			int side2 = seg2x * (vec1y - vec2y) + vec1x * (vec2y - seg2y) + vec2x * (seg2y - vec1y);
			if (side1 != 0 && side1 * side2 > 0)
			{
				return false;
			}
			side1 = vec1x * (seg1y - seg2y) + seg1x * (seg2y - vec1y) + seg2x * (vec1y - seg1y);
			return side1 >= 0;
		}
		/// <summary>
		/// Tests the midpoint of one segment against the line through the other: A's midpoint
		/// against B when priority is set, B's against A otherwise. A positive side means the
		/// segment that owns the midpoint is in front. Example: A (0,0)-(4,0) and B (0,2)-(8,2)
		/// with priority give side −16 at midpoint (2,0), so 2 is returned.
		/// </summary>
		public static int GetFrontLine(int ax1, int ay1, int ax2, int ay2, int bx1, int by1, int bx2, int by2, bool priority)
		{
			int adx = ax2 - ax1;
			int ady = ay2 - ay1;
			int bdx = bx2 - bx1;
			int bdy = by2 - by1;
			if (priority)
			{
				int midX = ax1 + adx / 2;
				int midY = ay1 + ady / 2;
				int side = midX * (by1 - by2) + bx1 * (by2 - midY) + bx2 * (midY - by1);
				bool front;
				// For a collinear midpoint, A is in front only if its larger-y endpoint reaches at
				// least both y values of B.
				if (side == 0)
				{
					if (ay1 > ay2)
					{
						front = (ay1 >= by1 && ay1 >= by2);
					}
					else
					{
						front = (ay2 >= by1 && ay2 >= by2);
					}
				}
				else
				{
					front = (side > 0);
				}
				return (!front) ? 2 : 1;
			}
			// Mirrors the branch above with the roles swapped, so the return values are swapped
			// too.
			int midBX = bx1 + bdx / 2;
			int midBY = by1 + bdy / 2;
			int sideB = midBX * (ay1 - ay2) + ax1 * (ay2 - midBY) + ax2 * (midBY - ay1);
			bool frontB;
			if (sideB == 0)
			{
				if (by1 > by2)
				{
					frontB = (by1 >= ay1 && by1 >= ay2);
				}
				else
				{
					frontB = (by2 >= ay1 && by2 >= ay2);
				}
			}
			else
			{
				frontB = (sideB > 0);
			}
			return (!frontB) ? 1 : 2;
		}
		public void UpdateDomain()
		{
			// The array is allocated once, with room for two strides, and then reused.
			if (this.domains_ == null)
			{
				this.domains_ = new int[ZObjectExt.DOMAIN_END * 2];
			}
			// A structType_ outside 0 to 4 leaves domainNum_ and domains_ unchanged.
			switch (this.structType_)
			{
			// For a sloped line the apex is the endpoint with the larger y, and the missing corner
			// comes from the known edge with x doubled and y halved. Example: (0,0)-(4,2) gives
			// apex (4,2), left (0,0) and right (8,0).
			case 0:
				this.domainNum_ = 1;
				if (this.lines_[1] < this.lines_[3])
				{
					this.domains_[ZObjectExt.DOMAIN_X] = this.lines_[2];
					this.domains_[ZObjectExt.DOMAIN_Y] = this.lines_[3];
					this.domains_[ZObjectExt.DOMAIN_LEFT_X] = this.lines_[0];
					this.domains_[ZObjectExt.DOMAIN_LEFT_Y] = this.lines_[1];
					this.domains_[ZObjectExt.DOMAIN_RIGHT_X] = this.domains_[ZObjectExt.DOMAIN_X] - (this.domains_[ZObjectExt.DOMAIN_LEFT_Y] - this.domains_[ZObjectExt.DOMAIN_Y]) * 2;
					this.domains_[ZObjectExt.DOMAIN_RIGHT_Y] = this.domains_[ZObjectExt.DOMAIN_Y] + (this.domains_[ZObjectExt.DOMAIN_LEFT_X] - this.domains_[ZObjectExt.DOMAIN_X]) / 2;
				}
				else
				{
					this.domains_[ZObjectExt.DOMAIN_X] = this.lines_[0];
					this.domains_[ZObjectExt.DOMAIN_Y] = this.lines_[1];
					this.domains_[ZObjectExt.DOMAIN_RIGHT_X] = this.lines_[2];
					this.domains_[ZObjectExt.DOMAIN_RIGHT_Y] = this.lines_[3];
					this.domains_[ZObjectExt.DOMAIN_LEFT_X] = this.domains_[ZObjectExt.DOMAIN_X] + (this.domains_[ZObjectExt.DOMAIN_RIGHT_Y] - this.domains_[ZObjectExt.DOMAIN_Y]) * 2;
					this.domains_[ZObjectExt.DOMAIN_LEFT_Y] = this.domains_[ZObjectExt.DOMAIN_Y] - (this.domains_[ZObjectExt.DOMAIN_RIGHT_X] - this.domains_[ZObjectExt.DOMAIN_X]) / 2;
				}
				break;
			// Convex: the apex is the end of the first segment, and the corners are the start of
			// the first segment and the end of the second.
			case 1:
				this.domainNum_ = 1;
				this.domains_[ZObjectExt.DOMAIN_X] = this.lines_[2];
				this.domains_[ZObjectExt.DOMAIN_Y] = this.lines_[3];
				this.domains_[ZObjectExt.DOMAIN_LEFT_X] = this.lines_[0];
				this.domains_[ZObjectExt.DOMAIN_LEFT_Y] = this.lines_[1];
				this.domains_[ZObjectExt.DOMAIN_RIGHT_X] = this.lines_[6];
				this.domains_[ZObjectExt.DOMAIN_RIGHT_Y] = this.lines_[7];
				break;
			// Concave: two domains, each built from one segment the way a single line is. The
			// first derives its left corner and the second derives its right corner.
			case 2:
				this.domainNum_ = 2;
				this.domains_[ZObjectExt.DOMAIN_X] = this.lines_[0];
				this.domains_[ZObjectExt.DOMAIN_Y] = this.lines_[1];
				this.domains_[ZObjectExt.DOMAIN_RIGHT_X] = this.lines_[2];
				this.domains_[ZObjectExt.DOMAIN_RIGHT_Y] = this.lines_[3];
				this.domains_[ZObjectExt.DOMAIN_LEFT_X] = this.domains_[ZObjectExt.DOMAIN_X] + (this.domains_[ZObjectExt.DOMAIN_RIGHT_Y] - this.domains_[ZObjectExt.DOMAIN_Y]) * 2;
				this.domains_[ZObjectExt.DOMAIN_LEFT_Y] = this.domains_[ZObjectExt.DOMAIN_Y] - (this.domains_[ZObjectExt.DOMAIN_RIGHT_X] - this.domains_[ZObjectExt.DOMAIN_X]) / 2;
				this.domains_[ZObjectExt.DOMAIN_2X] = this.lines_[6];
				this.domains_[ZObjectExt.DOMAIN_2Y] = this.lines_[7];
				this.domains_[ZObjectExt.DOMAIN_LEFT_2X] = this.lines_[4];
				this.domains_[ZObjectExt.DOMAIN_LEFT_2Y] = this.lines_[5];
				this.domains_[ZObjectExt.DOMAIN_RIGHT_2X] = this.domains_[ZObjectExt.DOMAIN_2X] - (this.domains_[ZObjectExt.DOMAIN_LEFT_2Y] - this.domains_[ZObjectExt.DOMAIN_2Y]) * 2;
				this.domains_[ZObjectExt.DOMAIN_RIGHT_2Y] = this.domains_[ZObjectExt.DOMAIN_2Y] + (this.domains_[ZObjectExt.DOMAIN_LEFT_2X] - this.domains_[ZObjectExt.DOMAIN_2X]) / 2;
				break;
			// Vertical shapes get no domain, so CheckContain always returns false for them.
			case 3:
				this.domainNum_ = 0;
				break;
			case 4:
				this.domainNum_ = 1;
				this.domains_[ZObjectExt.DOMAIN_X] = this.lines_[0];
				this.domains_[ZObjectExt.DOMAIN_Y] = this.lines_[1];
				this.domains_[ZObjectExt.DOMAIN_RIGHT_X] = this.lines_[2];
				this.domains_[ZObjectExt.DOMAIN_RIGHT_Y] = this.lines_[3];
				this.domains_[ZObjectExt.DOMAIN_LEFT_X] = System.Int32.MaxValue;
				this.domains_[ZObjectExt.DOMAIN_LEFT_Y] = System.Int32.MaxValue;
				break;
			}
		}
		/// <summary>
		/// Maps endpoints with (x + 2y, y − x/2). tvFit_ stays true only while each segment's
		/// projected ends differ by at most 1 in x or in y. Example: (0,0)-(4,2) maps to
		/// (0,0)-(8,0) and (0,0)-(4,−2) maps to (0,0)-(0,−4), so both slopes fit.
		/// </summary>
		public void UpdateTopViewInfo()
		{
			this.tvFit_ = true;
			int minX = System.Int32.MaxValue;
			int maxX = System.Int32.MinValue;
			int minY = System.Int32.MaxValue;
			int maxY = System.Int32.MinValue;
			int end = this.lineNum_ * 2 * 2;
			for (int i = 0; i < end; i += 4)
			{
				int tvX1 = this.lines_[i] + this.lines_[i + 1] * 2;
				int tvY1 = this.lines_[i + 1] - this.lines_[i] / 2;
				int tvX2 = this.lines_[i + 2] + this.lines_[i + 3] * 2;
				int tvY2 = this.lines_[i + 3] - this.lines_[i + 2] / 2;
				if (this.tvFit_ && java.lang.JMath.Abs(tvX2 - tvX1) > 1 && java.lang.JMath.Abs(tvY2 - tvY1) > 1)
				{
					this.tvFit_ = false;
				}
				if (tvX1 < minX)
				{
					minX = tvX1;
				}
				if (tvX1 > maxX)
				{
					maxX = tvX1;
				}
				if (tvX2 < minX)
				{
					minX = tvX2;
				}
				if (tvX2 > maxX)
				{
					maxX = tvX2;
				}
				if (tvY1 < minY)
				{
					minY = tvY1;
				}
				if (tvY1 > maxY)
				{
					maxY = tvY1;
				}
				if (tvY2 < minY)
				{
					minY = tvY2;
				}
				if (tvY2 > maxY)
				{
					maxY = tvY2;
				}
			}
			this.tvBoundX_ = minX;
			this.tvBoundY_ = minY;
			// Width and height are inclusive, like the screen box.
			this.tvBoundW_ = maxX - minX + 1;
			this.tvBoundH_ = maxY - minY + 1;
			if (this.tvDomainsPoint_ == null)
			{
				// Four ints hold the apexes of at most two domains.
				this.tvDomainsPoint_ = new int[4];
			}
			// When tvFit_ is false, the apex points keep whatever they held before.
			if (this.tvFit_)
			{
				for (int j = 0; j < this.domainNum_; j++)
				{
					int domainX = this.domains_[j * ZObjectExt.DOMAIN_STRIDE + ZObjectExt.DOMAIN_X];
					int domainY = this.domains_[j * ZObjectExt.DOMAIN_STRIDE + ZObjectExt.DOMAIN_Y];
					this.tvDomainsPoint_[j * 2] = domainX + domainY * 2;
					this.tvDomainsPoint_[j * 2 + 1] = domainY - domainX / 2;
				}
			}
		}
	}
}
