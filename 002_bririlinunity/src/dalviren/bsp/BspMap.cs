/*
 * Provides a grid-based spatial index for objects that report a bounding rectangle. The plane is
 * split into cells of bspWidth_ by bspHeight_ units, and each object is listed in every cell its
 * rectangle covers. The grid is a jagged array that grows on demand; offsetX_ and offsetY_ shift
 * negative cell coordinates to array indices. Add, Update and Remove keep the cells in step with
 * each object's stored BspRange, which they reach through the BspKey handed to the object.
 * GetRange collects objects from the cells overlapping a query and uses the check_ flag to drop
 * duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace dalviren.bsp
{
	internal class BspContents
	{
		/// <summary>
		/// check_ is a scratch mark that GetRange sets during one query and clears before
		/// returning.
		/// </summary>
		internal IBspObject contents_;
		internal BspRange range_ = new BspRange();
		internal bool check_;

		internal BspContents(IBspObject contents) {
			contents_ = contents;
		}
	}

	public class BspKey
	{
		internal BspContents contents_;

		internal BspKey(BspContents contents) {
			contents_ = contents;
		}
	}

	public class BspMap<T> where T : IBspObject
	{
		int offsetX_;
		int offsetY_;
		int bspWidth_;
		int bspHeight_;
		BspNode[][] nodes_;
		List<T> list_;

		/// <summary>
		/// width and height are the size of one cell in world units. The grid starts as one cell at
		/// offset 0, and a zero size would make GetBspPoints divide by zero.
		/// </summary>
		public BspMap(int width, int height) {
			bspWidth_ = width;
			bspHeight_ = height;
			nodes_ = new BspNode[1][];
			for (int i = 0; i < nodes_.Length; i++) {
				nodes_[i] = new BspNode[1];
				for (int j = 0; j < nodes_[i].Length; j++) {
					nodes_[i][j] = new BspNode();
				}
			}
			list_ = new List<T>();
		}

		/// <summary>
		/// Grows the grid to cover range and never shrinks it. Example: a 1x1 grid at offset 0 with
		/// X1 = -2 and X2 = 1 gives newOffsetX = 2 and newWidth = 1 + 2 = 3; since 2 + 1 + 1 = 4
		/// &gt; 3, the width becomes 4, and the old cell moves to index 2.
		/// </summary>
		void Expand(BspRange range) {
			int newWidth = nodes_[0].Length;
			int newHeight = nodes_.Length;
			int newOffsetX = offsetX_;
			int newOffsetY = offsetY_;

			if (-range.X1 > newOffsetX) {
				newOffsetX = -range.X1;
			}
			if (-range.Y1 > newOffsetY) {
				newOffsetY = -range.Y1;
			}
			newWidth += newOffsetX - offsetX_;
			newHeight += newOffsetY - offsetY_;

			if (newOffsetX + range.X2 + 1 > newWidth) {
				newWidth = newOffsetX + range.X2 + 1;
			}
			if (newOffsetY + range.Y2 + 1 > newHeight) {
				newHeight = newOffsetY + range.Y2 + 1;
			}

			// The grid is reallocated only if its size or offset changes. Existing BspNode objects
			// are moved into the new array as they are, so their object lists are kept.
			if ((nodes_.Length < newHeight) || (nodes_[0].Length < newWidth) || (newOffsetX != offsetX_) || (newOffsetY != offsetY_)) {
				BspNode[][] newNodes = new BspNode[newHeight][];
				for (int i = 0; i < newNodes.Length; i++) {
					newNodes[i] = new BspNode[newWidth];
					for (int j = 0; j < newNodes[i].Length; j++) {
						// newX and newY are the indices of this cell in the old array, obtained by
						// undoing the added offset.
						int newX = j - (newOffsetX - offsetX_);
						int newY = i - (newOffsetY - offsetY_);
						if ((0 <= (newY)) && (newY < nodes_.Length) && (0 <= newX) && (newX < nodes_[0].Length)) {
							newNodes[i][j] = nodes_[newY][newX];
						} else {
							newNodes[i][j] = new BspNode();
						}
					}
				}
				nodes_ = newNodes;
				offsetX_ = newOffsetX;
				offsetY_ = newOffsetY;
			}
		}

		public void Add(T contents) {
			Rect rect;
			// An object that reports no rectangle is not indexed, gets no key and is not counted.
			if (!contents.GetBspRect(out rect)) {
				return;
			}
			BspRange range = GetBspPoints(rect);
			Expand(range);

			BspContents bspContents = new BspContents(contents);
			bspContents.range_ = range;
			// The key lets Remove and Update find this entry and the range it was stored under.
			bspContents.contents_.SetBspKey(new BspKey(bspContents));

			for (int y = range.Y1; y <= range.Y2; y++) {
				for (int x = range.X1; x <= range.X2; x++) {
					nodes_[offsetY_ + y][offsetX_ + x].list_.Add(bspContents);
				}
			}

			list_.Add(contents);
		}

		public void Remove(T contents) {
			// An object that never received a key is ignored.
			if (contents.GetBspKey() == null) {
				return;
			}
			BspContents bspContents = contents.GetBspKey().contents_;
			BspRange bspRange = bspContents.range_;

			// Removal uses the stored range rather than the object's current rectangle, so it
			// clears exactly the cells filled earlier.
			for (int y = bspRange.Y1; y <= bspRange.Y2; y++) {
				for (int x = bspRange.X1; x <= bspRange.X2; x++) {
					nodes_[offsetY_ + y][offsetX_ + x].list_.Remove(bspContents);
				}
			}
			list_.Remove(contents);
		}

		public void Update(T contents) {
			BspKey key = contents.GetBspKey();
			if (key == null) {
				Add(contents);
				return;
			}
			Rect rect;
			// If the object now reports no rectangle, its entry stays in its old cells.
			if (!contents.GetBspRect(out rect)) {
				return;
			}
			BspContents bspContents = key.contents_;
			BspRange range = GetBspPoints(rect);
			// Equals on the struct compares all four fields, so an unchanged cell range costs no
			// work.
			if (range.Equals(bspContents.range_)) {
				// 変化無し
				return;
			}

			// Expand runs first so that the new cells exist. Only cells that differ are then
			// touched: for an old X range of 0..1 and a new one of 1..2, cell 0 loses the entry,
			// cell 2 gains it, and cell 1 is left alone.
			Expand(range);

			// 範囲が削れてる場合に除去
			for (int y = bspContents.range_.Y1; y <= bspContents.range_.Y2; y++) {
				for (int x = bspContents.range_.X1; x <= bspContents.range_.X2; x++) {
					if ((range.X1 > x) || (x > range.X2) || (range.Y1 > y) || (y > range.Y2)) {
						nodes_[offsetY_ + y][offsetX_ + x].list_.Remove(bspContents);
					}
				}
			}

			// 範囲を広げてるので追加
			for (int y = range.Y1; y <= range.Y2; y++) {
				for (int x = range.X1; x <= range.X2; x++) {
					if ((bspContents.range_.X1 > x) || (x > bspContents.range_.X2)
						|| (bspContents.range_.Y1 > y) || (y > bspContents.range_.Y2)) {
						nodes_[offsetY_ + y][offsetX_ + x].list_.Add(bspContents);
					}
				}
			}

			bspContents.range_ = range;
		}

		/// <summary>
		/// These buffers are reused across queries and grow by doubling, so steady-state queries do
		/// not allocate.
		/// </summary>
		BspContents[] bspList_ = new BspContents[10];
		T[] bspResult_ = new T[10];

		public T[] GetRange(float x, float y, float width, float height) {
			T[] list;
			int count = GetRange(x, y, width, height, out list);
			// Returns a new array of exactly count items; the out overload instead hands back the
			// shared buffer, which is overwritten by the next query and may hold stale entries
			// past count.
			T[] tempList = new T[count];
			System.Array.Copy(list, tempList, count);
			return tempList;
		}

		public int GetRange(float x, float y, float width, float height, out T[] list) {
			int count = 0;
			BspRange range = GetBspPoints(new Rect(x, y, width, height));
			for (int i = range.Y1; i <= range.Y2; i++) {
				for (int j = range.X1; j <= range.X2; j++) {
					int newX = offsetX_ + j;
					int newY = offsetY_ + i;

					// もしRange外ならスルー
					if ((0 <= (newY)) && (newY < nodes_.Length) && (0 <= newX) && (newX < nodes_[0].Length)) {
						BspNode node = nodes_[newY][newX];
						for (int k = 0; k < node.list_.Count; k++) {
							if (!node.list_[k].check_) {
								node.list_[k].check_ = true;
								// When the buffer is full it doubles, e.g. from 10 to 20 slots.
								if (count >= bspList_.Length) {
									BspContents[] TempList = new BspContents[bspList_.Length * 2];
									System.Array.Copy(bspList_, TempList, bspList_.Length);
									bspList_ = TempList;
								}
								bspList_[count] = node.list_[k];
								count++;
							}
						}
					}
				}
			}

			if (count > bspResult_.Length) {
				bspResult_ = new T[count];
			}

			for (int i = 0; i < count; i++) {
				// Clearing check_ here lets the next query see every object again.
				bspList_[i].check_ = false;
				bspResult_[i] = (T)bspList_[i].contents_;
			}
			list = bspResult_;
			return count;
		}

		/// <summary>
		/// Turns a rectangle into an inclusive range of cells. The far edges subtract 1, so a
		/// rectangle ending exactly on a cell boundary does not spill into the next cell.
		/// </summary>
		BspRange GetBspPoints(Rect rect) {

			int x1 = Mathf.FloorToInt(rect.x);
			int y1 = Mathf.FloorToInt(rect.y);
			int x2 = Mathf.FloorToInt(rect.x + rect.width - 1);
			int y2 = Mathf.FloorToInt(rect.y + rect.height - 1);

			// Floor division that also works for negatives. With a width of 16: x = -1 gives -((0)
			// / 16) - 1 = -1, x = -16 gives -1, and x = -17 gives -(16 / 16) - 1 = -2.
			x1 = x1 >= 0 ? x1 / bspWidth_ : -((-x1 - 1) / bspWidth_) - 1;
			y1 = y1 >= 0 ? y1 / bspHeight_ : -((-y1 - 1) / bspHeight_) - 1;
			x2 = x2 >= 0 ? x2 / bspWidth_ : -((-x2 - 1) / bspWidth_) - 1;
			y2 = y2 >= 0 ? y2 / bspHeight_ : -((-y2 - 1) / bspHeight_) - 1;
			return new BspRange(x1, y1, x2, y2);
		}

		/// <summary>
		/// Counts only objects that were added with a rectangle.
		/// </summary>
		public int Count {
			get { return list_.Count; }
		}

		public T this[int index] {
			get { return list_[index]; }
		}
	}

	class BspNode
	{
		internal List<BspContents> list_ = new List<BspContents>();
	}
	struct BspRange
	{
		internal int X1;
		internal int Y1;
		internal int X2;
		internal int Y2;

		internal BspRange(int x1, int y1, int x2, int y2) {
			X1 = x1;
			Y1 = y1;
			X2 = x2;
			Y2 = y2;
		}
	}
}
