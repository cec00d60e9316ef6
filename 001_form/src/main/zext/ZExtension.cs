/*
 * Assigns a draw depth to each game object of up to five lists from the outlines registered for
 * them. Add stores each outline as a polygon object, or as only its center point when its bounding
 * box is flat. Execute orders the polygon objects by pairwise front/back tests and spaces their
 * depths into fixed slots. Every other game object takes the depth of the first polygon whose
 * domain contains its point. All depths are then scaled to the int range and written into column 2
 * of AppData's game objects. Clear must run before a frame's Adds, since the per-list counts only
 * grow until it does.
 */
namespace main.zext {
	using ZHierarchyObject = main.zext.ZHierarchy.ZHierarchyObject;
	using AppData = main.AppData;
	using Config = kairo.common.cfg.Config;
	using Graphics = bririlin.unity.ui.Graphics;
	using JMath = java.lang.JMath;
	using JSystem = java.lang.JSystem;
	using JTool = java.util.JTool;

	public class ZExtension {
		private ZExtension() {}
		
		/// <summary>
		/// Resets all five lists and their hierarchy data; stored entries stay allocated for reuse
		/// by later Adds.
		/// </summary>
		public static void Clear() {
			for (int listId = 0; listId < 5; listId++) {
				Clear(listId);
			}
		}
		
		/// <summary>
		/// Only the counts are zeroed, so the ZObjectExt and parallel entries are overwritten by
		/// later Adds instead of reallocated. ZHierarchy is cleared for the same list.
		/// </summary>
		public static void Clear(int listId) {
			objectSize_[listId] = 0;
			parallelSize_[listId] = 0;
			
			ZHierarchy.Clear(listId);
		}
		
		/// <summary>
		/// Packs the segment (x1,y1)-(x2,y2) into the static add_tmp buffer and forwards four
		/// values.
		/// </summary>
		public static void Add(int listId, int x, int y, int x1, int y1, int x2, int y2, int objectId) {
			add_tmp[0] = x1;
			add_tmp[1] = y1;
			add_tmp[2] = x2;
			add_tmp[3] = y2;
			
			Add(listId, x, y, add_tmp, 4, objectId);
		}
		
		/// <summary>
		/// Same as above with two segments, forwarding eight values through the same shared buffer.
		/// </summary>
		public static void Add(int listId, int x, int y, int ax1, int ay1, int ax2, int ay2, int bx1, int by1, int bx2, int by2, int objectId) {
			add_tmp[0] = ax1;
			add_tmp[1] = ay1;
			add_tmp[2] = ax2;
			add_tmp[3] = ay2;
			
			add_tmp[4] = bx1;
			add_tmp[5] = by1;
			add_tmp[6] = bx2;
			add_tmp[7] = by2;
			
			Add(listId, x, y, add_tmp, 8, objectId);
		}
		
		public static void Add(int listId, int x, int y, int[] lines, int objectId) {
			Add(listId, x, y, lines, lines.Length, objectId);
		}
		
		/// <summary>
		/// lines is read as count values in x,y pairs relative to (x, y), two at a time, so count
		/// is expected to be even.
		/// </summary>
		public static void Add(int listId, int x, int y, int[] lines, int count, int objectId) {
			// When disabled, nothing is stored.
			if (!enable_) return;
			
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			
			for (int i = 0; i < count; i += 2) {
				if (lines[i] < minX) minX = lines[i];
				if (lines[i] > maxX) maxX = lines[i];
				if (lines[i + 1] < minY) minY = lines[i + 1];
				if (lines[i + 1] > maxY) maxY = lines[i + 1];
			}
			
			// A box with zero width or height (a horizontal or vertical line, or one point) keeps
			// only its center. Example: points (0,10) and (40,10) at x=100, y=50 give center (120,
			// 60).
			if (minY == maxY || minX == maxX) {
				// When full, the parallel pool grows by five new int[3] entries holding objectId,
				// center x and center y.
				if (parallelSize_[listId] >= parallels_[listId].Length) {
					int[][] tmpParallels = new int[parallelSize_[listId] + 5][];
					
					JSystem.Arraycopy(parallels_[listId], 0, tmpParallels, 0, parallels_[listId].Length);
					for (int i = parallels_[listId].Length; i < tmpParallels.Length; i++) {
						tmpParallels[i] = new int[3];
					}
					
					parallels_[listId] = tmpParallels;
				}
				
				int[] parallel = parallels_[listId][parallelSize_[listId]];
				parallel[0] = objectId;
				parallel[1] = x + minX + (maxX - minX) / 2;
				parallel[2] = y + minY + (maxY - minY) / 2;
				
				parallelSize_[listId]++;
			}else {
				// When full, the object pool grows by one new ZObjectExt; Init overwrites a reused
				// entry.
				if (objects_[listId].Length <= objectSize_[listId]) {
					ZObjectExt[] temp_objects = new ZObjectExt[objects_[listId].Length + 1];
					
					JSystem.Arraycopy(objects_[listId], 0, temp_objects, 0, objects_[listId].Length);
					for (int i = objects_[listId].Length; i < temp_objects.Length; i++) {
						temp_objects[i] = new ZObjectExt();
					}
					
					objects_[listId] = temp_objects;
				}
				
				ZObjectExt o = objects_[listId][objectSize_[listId]];
				o.Init(x, y, lines, count, objectId);
				
				objectSize_[listId]++;
			}
		}
		
		public static void Execute(int listId) {
			Execute(listId, 0);
		}
		
		public static void Execute(int listId, int offsetDepth) {
			// time_ is reset first, so GetExecuteTime reads 0 when disabled or when Config.DEBUG
			// is off; when disabled, column 2 is left untouched.
			time_ = 0;
			if (!enable_) return;
			
			long start = 0;
			if (Config.DEBUG) start = JSystem.CurrentTimeMillis();
			
			AppData ad = AppData.GetInstance();
			
			int gameObjectSize = ad.gameObjectSize_[listId];
			int[][] gameObjects = ad.gameObjects_[listId];
			
			int objectSize = objectSize_[listId];
			ZObjectExt[] objects = objects_[listId];
			
			int parallelSize = parallelSize_[listId];
			int[][] parallels = parallels_[listId];
			
			// Scratch arrays indexed by game object id are sized to the game object count plus
			// five and are only reallocated when too small.
			if (execute_refs.Length < gameObjectSize) {
				int refSize = gameObjectSize + 5;
				execute_refs = new int[refSize];
				execute_para = new int[refSize];
				
				execute_depth = new float[refSize];
			}
			if (execute_undecides.Length < objectSize) execute_undecides = new int[objectSize + 5];
			
			// Rescales each line's y values in place as (y + offsetDepth) / 200 in integer
			// division, e.g. y 1050 with offset 150 gives 6. The stored lines stay scaled, and
			// DrawDebug later draws these values.
			for (int i = 0; i < objectSize; i++) {
				ZObjectExt o = objects[i];
				for (int j = 0; j < o.lineNum_; j++) {
					o.lines_[j * 4 + 1] = (o.lines_[j * 4 + 1] + offsetDepth) / 200;
					o.lines_[j * 4 + 3] = (o.lines_[j * 4 + 3] + offsetDepth) / 200;
				}
				
				o.Setup();
			}
			
			// Compares every pair once. Result 1 raises i's counters, result 2 raises j's, and any
			// other result raises only depthMax_ of both. depthMin_ thus counts decided
			// comparisons that raised this object, and depthMax_ adds the undecided ones, giving a
			// range.
			for (int i = 0; i < objectSize; i++) {
				for (int j = i + 1; j < objectSize; j++) {
					int result = ZObjectExt.GetFrontObject(objects[i], objects[j]);
					if (result == 1) {
						objects[i].depthMin_++;
						objects[i].depthMax_++;
					}else if (result == 2) {
						objects[j].depthMin_++;
						objects[j].depthMax_ += 1;
					}else {
						objects[i].depthMax_++;
						objects[j].depthMax_ += 1;
					}
					
					// Both objects of a pair not returning -1 record each other. Relation 0 means
					// this object's depthMin_ was raised by the pair; 1 means it wasn't.
					if (result != -1) {
						ZObjectExt o = objects[i];
						if (o.referNum_ >= o.refers_.Length) {
							o.refers_ = Util.ArrayExpand(o.refers_, o.referNum_ + 5);
							o.referRelation_ = Util.ArrayExpand(o.referRelation_, o.referNum_ + 5);
						}
						o.refers_[o.referNum_] = j;
						o.referRelation_[o.referNum_] = result == 1? 0: 1;
						o.referNum_++;
						
						o = objects[j];
						if (o.referNum_ >= o.refers_.Length) {
							o.refers_ = Util.ArrayExpand(o.refers_, o.referNum_ + 5);
							o.referRelation_ = Util.ArrayExpand(o.referRelation_, o.referNum_ + 5);
						}
						o.refers_[o.referNum_] = i;
						o.referRelation_[o.referNum_] = result == 2? 0: 1;
						o.referNum_++;
					}
				}
			}
			
			int undecides = 0;
			int[] temp_undecides = execute_undecides;
			// An object whose range collapsed takes that value as its depth; the rest are queued
			// by index for the greedy pass.
			for (int i = 0; i < objectSize; i++) {
				if (objects[i].depthMin_ == objects[i].depthMax_) {
					objects[i].depth_ = objects[i].depthMin_;
					objects[i].depthFix_ = true;
				}else {
					temp_undecides[undecides] = i;
					undecides++;
				}
			}
			
			// Priority is the neighbor count plus the fixed share scaled to 10000, e.g. 4
			// neighbors with 3 fixed gives 4 + 7500 = 7504, so objects with the most settled
			// neighbors go first.
			for (int i = 0; i < undecides; i++) {
				ZObjectExt o = objects[temp_undecides[i]];
				
				for (int j = 0; j < o.referNum_; j++) {
					if (objects[o.refers_[j]].depthFix_) {
						o.referDecides_++;
					}
				}
				
				o.referValue_ = o.referNum_;
				if (o.referNum_ > 0) {
					o.referValue_ += o.referDecides_ * 10000 / o.referNum_;
				}
			}
			
			// Repeatedly fixes the highest-priority undecided object, taking the first on ties,
			// and removes it from the queue without changing the order of the rest.
			while (undecides > 0) {
				int maxValue = objects[temp_undecides[0]].referValue_;
				int maxI = 0;
				for (int i = 1; i < undecides; i++) {
					if (maxValue < objects[temp_undecides[i]].referValue_) {
						maxValue = objects[temp_undecides[i]].referValue_;
						maxI = i;
					}
				}
				
				int decideI = temp_undecides[maxI];
				for (int i = maxI + 1; i < undecides; i++) {
					temp_undecides[i - 1] = temp_undecides[i];
				}
				undecides--;
				
				ZObjectExt decideO = objects[decideI];
				// Narrows the object's own range: relation-0 neighbors raise the lower bound, and
				// relation-1 neighbors lower the upper bound. A fixed neighbor contributes its
				// depth_, an unfixed one its depthMin_ or depthMax_. E.g. range 2..5, a fixed
				// relation-0 neighbor at 3 and an unfixed relation-1 neighbor with depthMax_ 4
				// give 3..4, so depth 3.5.
				float depth = decideO.depthMin_;
				float depth2 = decideO.depthMax_;
				for (int i = 0; i < decideO.referNum_; i++) {
					ZObjectExt o = objects[decideO.refers_[i]];
					if (!o.depthFix_) {
						if (decideO.referRelation_[i] == 0) {
							if (depth <= o.depthMin_) depth = o.depthMin_;
						}else {
							if (o.depthMax_ < depth2) depth2 = o.depthMax_;
						}
					}else {
						if (decideO.referRelation_[i] == 0) {
							if (depth <= o.depth_) depth = o.depth_;
						}else {
							if (o.depth_ < depth2) depth2 = o.depth_;
						}
					}
				}
				decideO.depth_ = depth + (depth2 - depth) / 2f;
				decideO.depthFix_ = true;
				
				// Each still-undecided neighbor gains one fixed neighbor and gets its priority
				// recomputed.
				for (int i = 0; i < decideO.referNum_; i++) {
					ZObjectExt o = objects[decideO.refers_[i]];
					if (o.depthFix_) continue;
					
					o.referDecides_++;
					o.referValue_ = o.referNum_;
					if (o.referNum_ > 0) {
						o.referValue_ += o.referDecides_ * 10000 / o.referNum_;
					}
				}
			}
			
			// Sorts ascending by depth_; with zero objects the call gets (0, -1) and does nothing.
			QuickSort(objects, 0, objectSize - 1);
			
			const float DEPTH = 2000000f;
			float beforeDepth = -1f;
			float tempDepth = 0f;
			// Replaces each depth by the slot value i * DEPTH, where i is the sorted position. A
			// depth within 0.001 of the previous slot's original depth shares that slot, e.g. 0,
			// 0, 1.5 become 0, 0, 4000000.
			for (int i = 0; i < objectSize; i++) {
				ZObjectExt o = objects[i];
				
				if (JMath.Abs(o.depth_ - beforeDepth) < 0.001f) {
					o.depth_ = tempDepth;
				}else {
					beforeDepth = o.depth_;
					o.depth_ = tempDepth = i * DEPTH;
				}
			}
			
			// Maps each game object id to its parallel and polygon index, or -1 if it has none.
			// Ids must be below the scratch array length, and an id added twice maps to its later
			// entry.
			int[] parallel_ref = execute_para;
			Util.ArrayInit(parallel_ref, -1);
			for (int i = 0; i < parallelSize; i++) parallel_ref[parallels[i][0]] = i;
			int[] object_ref = execute_refs;
			Util.ArrayInit(object_ref, -1);
			for (int i = 0; i < objectSize; i++) object_ref[objects[i].objectId_] = i;
			
			float[] depths = execute_depth;
			
			for (int i = 0; i < gameObjectSize; i++) {
				int[] o = gameObjects[i];
				
				if (object_ref[i] != -1) {
					depths[i] = objects[object_ref[i]].depth_;
				}else {
					// o[5] and o[2] are read as x and y unless a parallel center was registered
					// for this object.
					int x = o[5];
					int y = o[2];
					if (parallel_ref[i] != -1) {
						x = parallels[parallel_ref[i]][1];
						y = parallels[parallel_ref[i]][2];
					}
					y = (y + offsetDepth) / 200;
					// lx and ly give the point in the skewed axes compared against
					// tvDomainsPoint_; ly uses integer division of x.
					int lx = x + y * 2;
					int ly = y - x / 2;
					// The default is one slot past the last polygon. The scan goes front to back
					// in sorted order and takes the first polygon whose boundB_ is not below y and
					// that has a domain containing the point. The result is then lowered by half a
					// slot, and the unscaled y plus offsetDepth is added, e.g. slot 4000000 and y
					// 300 give 3000300.
					depths[i] = objectSize * DEPTH;
					for (int j = 0; j < objectSize; j++) {
						ZObjectExt to = objects[j];
						bool fitFlag = false;
						if (to.boundB_ >= y) {
							if (to.tvFit_) {
								for (int k = 0; k < to.domainNum_; k++) {
									// A tvFit_ domain holds one corner; the point fits when both
									// skewed coordinates are at most that corner's.
									if (lx <= to.tvDomainsPoint_[k * 2] && ly <= to.tvDomainsPoint_[k * 2 + 1]) {
										fitFlag = true;
										break;
									}
								}
							}else {
								for (int k = 0; k < to.domainNum_; k++) {
									int stride = ZObjectExt.DOMAIN_STRIDE;
									
									int dx = stride * k;
									// Each domain is an apex (DOMAIN_X, DOMAIN_Y) with left and
									// right edge points. These are 2D cross products, so the point
									// fits when it lies between the apex-left edge (non-negative
									// side) and the apex-right edge (non-positive side).
									int ay = x * (to.domains_[dx + ZObjectExt.DOMAIN_Y] - to.domains_[dx + ZObjectExt.DOMAIN_LEFT_Y]) + to.domains_[dx + ZObjectExt.DOMAIN_X] * (to.domains_[dx + ZObjectExt.DOMAIN_LEFT_Y] - y) + to.domains_[dx + ZObjectExt.DOMAIN_LEFT_X] * (y - to.domains_[dx + ZObjectExt.DOMAIN_Y]);
									if (ay < 0) continue;
									ay = x * (to.domains_[dx + ZObjectExt.DOMAIN_Y] - to.domains_[dx + ZObjectExt.DOMAIN_RIGHT_Y]) + to.domains_[dx + ZObjectExt.DOMAIN_X] * (to.domains_[dx + ZObjectExt.DOMAIN_RIGHT_Y] - y) + to.domains_[dx + ZObjectExt.DOMAIN_RIGHT_X] * (y - to.domains_[dx + ZObjectExt.DOMAIN_Y]);
									if (ay > 0) continue;
									fitFlag = true;
									break;
								}
							}
						}
						if (fitFlag) {
							depths[i] = to.depth_;
							break;
						}
					}
					
					// 少し手前になるようにオフセット
					depths[i] = depths[i] - DEPTH / 2f + (o[2] + offsetDepth);
				}
			}
			
			// Scales depths so the largest absolute value maps to int.MaxValue, treating a maximum
			// of 0 as 1. E.g. a maximum of 8000000 gives a rate near 268. The results overwrite
			// column 2, the y that was read above.
			float maxDepthValue = 0;
			for (int i = 0; i < gameObjectSize; i++) {
				float depth = depths[i];
				if (depth < 0) depth = -depths[i];
				if (depth > maxDepthValue) maxDepthValue = depth;
			}
			if (maxDepthValue == 0) maxDepthValue = 1;
			float depthRate = int.MaxValue / maxDepthValue;
			for (int i = 0; i < gameObjectSize; i++) {
				gameObjects[i][2] = (int)AppData.Clamp(depths[i] * depthRate, int.MinValue, int.MaxValue);
			}
			
			if (Config.DEBUG) time_ = (int)(JSystem.CurrentTimeMillis() - start);
		}
		
		/// <summary>
		/// Sorts a[i..j] ascending by depth_. The pivot is the larger of a[i] and the first later
		/// element with a different depth, so both partitions are non-empty and each call makes
		/// progress. A range of all-equal depths ends the recursion.
		/// </summary>
		private static void QuickSort(ZObjectExt[] a, int i, int j) {
			if (i == j) return;
			
			{
				int k = -1;
				{
					int n = i + 1;
					for (; n <= j && a[i].depth_ == a[n].depth_; n++) /* thru */
					;
					if (n > j) {
						k = -1;
					}else {
						if (a[i].depth_ < a[n].depth_) {
							k = n;
						}else {
							k = i;
						}
					}
				}
				if (k != -1) {
					int l = i;
					int m = j;
					float pivot = a[k].depth_;
					// After this partition, a[i..l-1] lie below pivot and a[l..j] are at or above
					// it.
					for (; l <= m; l++, m--) {
						for (; l <= j && a[l].depth_ < pivot; l++) /* thru */
						;
						for (; m >= i && a[m].depth_ >= pivot; m--) /* thru */
						;
						if (l > m) break;
						ZObjectExt tmp = a[l];
						a[l] = a[m];
						a[m] = tmp;
					}
					k = l;
					QuickSort(a, i, k - 1);
					QuickSort(a, k, j);
				}
			}
		}
		
		/// <summary>
		/// Draws each stored polygon's lines, red when tvFit_ and yellow otherwise.
		/// </summary>
		public static void DrawDebug(Graphics g) {
			for (int listId = 0; listId < 5; listId++) {
				for (int o = 0; o < objectSize_[listId]; o++) {
					ZObjectExt oe = objects_[listId][o];
					
					g.SetColor(255, 0, 0);
					if (!oe.tvFit_) g.SetColor(255, 255, 0);
					for (int i = 0; i < oe.lineNum_; i++) {
						g.DrawLine(oe.lines_[i * 4], oe.lines_[i * 4 + 1], oe.lines_[i * 4 + 2], oe.lines_[i * 4 + 3], 1f);
					}
				}
			}
		}
		
		public static long GetExecuteTime() {
			return time_;
		}
		
		public static void SetEnable(bool enable) {
			enable_ = enable;
		}
		
		public static bool IsEnable() {
			return enable_;
		}
		
		/* Local Variables */
		private static int[] objectSize_ = new int[5];
		/// <summary>
		/// Per-list polygon pools; entries past objectSize_ are kept for reuse.
		/// </summary>
		private static ZObjectExt[][] objects_ = JTool.MakeArray<ZObjectExt[][]>(5, 0);
		
		private static int[] parallelSize_ = new int[5];
		private static int[][][] parallels_ = JTool.MakeArray<int[][][]>(5, 0);
		
		private static int time_;
		
		private static bool enable_ = true;
		
		/// <summary>
		/// Shared by the fixed-argument Add overloads.
		/// </summary>
		private static int[] add_tmp = new int[8];
		
		private static int[] execute_refs = new int[0];
		private static int[] execute_para = new int[0];
		private static int[] execute_undecides = new int[0];
		
		private static float[] execute_depth = new float[0];
	}
}
