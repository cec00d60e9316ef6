/*
 * Keeps, per list, parent game objects with their children. Once depths are in column 2 of
 * AppData's game objects, it moves each parent's children to consecutive depths just after the
 * parent's. Add groups children under the entry already holding that parent. Clear only resets the
 * count, so pooled entries are reset when a new parent takes them.
 */
namespace main.zext {
	using AppData = main.AppData;
	using JTool = java.util.JTool;
	
	public class ZHierarchy {
		internal class ZHierarchyObject {
			internal int parent_;
			
			internal int childrenSize_;
			internal int[] children_;
			
			public ZHierarchyObject() {
				children_ = new int[0];
			}
			
			public void Clear() {
				parent_ = -1;
				childrenSize_ = 0;
			}
			
			/// <summary>
			/// Grows the child array by one when full; a child added twice is stored twice.
			/// </summary>
			public void Add(int objectId) {
				if (children_.Length <= childrenSize_) {
					int[] temp_child = new int[children_.Length + 1];
					System.Array.Copy(children_, 0, temp_child, 0, children_.Length);
					children_ = temp_child;
				}
				children_[childrenSize_] = objectId;
				
				childrenSize_++;
			}
		}
		
		/* Local Variables */
		internal static int[] objectSize_ = new int[5];
		internal static ZHierarchyObject[][] objects_ = JTool.MakeArray<ZHierarchyObject[][]>(5, 0);
		
		private static int[][] execute_sort = new int[0][];
		
		private ZHierarchy() {}
		
		public static void Clear() {
			for (int listId = 0; listId < 5; listId++) {
				Clear(listId);
			}
		}
		
		public static void Clear(int listId) {
			objectSize_[listId] = 0;
		}
		
		public static void Add(int listId, int parent, int child) {
			// Pairs with -1 on either side are ignored.
			if (parent == -1 || child == -1) return;
			
			int parentId = -1;
			for (int i = 0; i < objectSize_[listId]; i++) {
				if (objects_[listId][i].parent_ == parent) {
					parentId = i;
					break;
				}
			}
			
			// A new parent reuses a pooled entry when one exists, else appends one; Clear drops
			// the entry's old children.
			if (parentId == -1) {
				if (objectSize_[listId] >= objects_[listId].Length) {
					ZHierarchyObject[] temp_objects = new ZHierarchyObject[objects_[listId].Length + 1];
					
					System.Array.Copy(objects_[listId], 0, temp_objects, 0, objects_[listId].Length);
					temp_objects[temp_objects.Length - 1] = new ZHierarchyObject();
					
					objects_[listId] = temp_objects;
				}
				
				parentId = objectSize_[listId];
				objectSize_[listId]++;
				
				objects_[listId][parentId].Clear();
				objects_[listId][parentId].parent_ = parent;
			}
			
			objects_[listId][parentId].Add(child);
		}

		public static void Execute(int listId) {
			AppData ad = AppData.GetInstance();
			
			int objectSize = objectSize_[listId];
			ZHierarchyObject[] objects = objects_[listId];
			int[][] gameObjects = ad.gameObjects_[listId];
			for (int i = 0; i < objectSize; i++) {
				ZHierarchyObject zho = objects[i];
				
				if (zho.parent_ == -1) continue;
				
				// The sort buffer is shared across parents and rebuilt when it's not longer than
				// the child count.
				if (execute_sort.Length <= zho.childrenSize_) execute_sort = JTool.MakeArray<int[][]>(zho.childrenSize_, 2);
				int[][] sort = execute_sort;
				
				for (int j = 0; j < zho.childrenSize_; j++) {
					int child = zho.children_[j];
					sort[j][0] = child;
					sort[j][1] = gameObjects[child][2];
				}
				
				// Bubble sort by current depth that swaps only on strictly greater, so children
				// with equal depths keep insertion order.
				for (int j = 0; j < zho.childrenSize_ - 1; j++) {
					for (int k = zho.childrenSize_ - 1; k > j; k--) {
						if (sort[k - 1][1] > sort[k][1]) {
							int[] temp = sort[k];
							sort[k] = sort[k - 1];
							sort[k - 1] = temp;
						}
					}
				}
				
				// Children get parent depth + 1, + 2, and so on in sorted order. E.g. parent 100
				// with children at 50 and 10: the one at 10 gets 101 and the other 102.
				int depth = gameObjects[zho.parent_][2] + 1;
				for (int j = 0; j < zho.childrenSize_; j++, depth++) {
					gameObjects[sort[j][0]][2] = depth;
				}
			}
		}
	}
}
