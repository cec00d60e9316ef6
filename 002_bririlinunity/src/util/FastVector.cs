/*
 * Keeps a count of live entries over an array that grows on demand, in the manner of Java's
 * Vector. Only the first Size() slots count. Removing an entry shifts the later ones down one
 * place and clears the freed slot, while the Keep variants only reset the count.
 */
using System;

namespace bririlin.unity.util {
	/// <summary>
	/// An unsynchronised Vector of objects; elementData is open for in-place swaps.
	/// </summary>
	public class FastVector {
		/// <summary>
		/// Callers may read or swap slots directly, but only indices below Size() are live. Ensure
		/// can replace the array, so a reference held across an add may still point to the old
		/// storage.
		/// </summary>
		public object[] elementData = new object[10];
		private int size_;

		public int Size() {
			return size_;
		}

		private void Ensure(int size) {
			if (elementData.Length < size) {
				// Grows to at least double: with 10 slots, adding the eleventh entry resizes to
				// 20.
				Array.Resize(ref elementData, Math.Max(size, elementData.Length * 2));
			}
		}

		public void AddElement(object obj) {
			Ensure(size_ + 1);
			elementData[size_++] = obj;
		}

		public void InsertElementAt(object obj, int index) {
			if (index < 0 || index > size_) throw new ArgumentOutOfRangeException("index");
			Ensure(size_ + 1);
			// Moves the entries from index onward up one place; an index equal to Size() appends.
			Array.Copy(elementData, index, elementData, index + 1, size_ - index);
			elementData[index] = obj;
			size_++;
		}

		public object ElementAt(int index) {
			if (index < 0 || index >= size_) throw new ArgumentOutOfRangeException("index");
			return elementData[index];
		}

		public object FirstElement() {
			return ElementAt(0);
		}

		public object LastElement() {
			// On an empty list this asks for index -1 and throws ArgumentOutOfRangeException.
			return ElementAt(size_ - 1);
		}

		public int IndexOf(object obj) {
			for (int i = 0; i < size_; i++) {
				// The static object.Equals copes with null entries and a null argument.
				if (Equals(elementData[i], obj)) return i;
			}
			return -1;
		}

		public void RemoveElementAt(int index) {
			if (index < 0 || index >= size_) throw new ArgumentOutOfRangeException("index");
			Array.Copy(elementData, index + 1, elementData, index, size_ - index - 1);
			elementData[--size_] = null;
		}

		public void SetElementAt(object obj, int index) {
			if (index < 0 || index >= size_) throw new ArgumentOutOfRangeException("index");
			elementData[index] = obj;
		}

		public void RemoveAllElements() {
			Array.Clear(elementData, 0, size_);
			size_ = 0;
		}

		/// <summary>
		/// Empties the list but keeps its storage (the old entries stay referenced until
		/// overwritten).
		/// </summary>
		public void RemoveAllElementsKeep() {
			size_ = 0;
		}
	}

	/// <summary>
	/// An unsynchronised typed Vector.
	/// </summary>
	public class FastVector<T> {
		private T[] elementData_ = new T[10];
		private int size_;

		public int Size() {
			return size_;
		}

		public void Add(T obj) {
			// Doubling needs a non-empty array, which the starting 10 slots provide.
			if (elementData_.Length <= size_) {
				Array.Resize(ref elementData_, elementData_.Length * 2);
			}
			elementData_[size_++] = obj;
		}

		public T ElementAt(int index) {
			if (index < 0 || index >= size_) throw new ArgumentOutOfRangeException("index");
			return elementData_[index];
		}

		public void RemoveElementAt(int index) {
			if (index < 0 || index >= size_) throw new ArgumentOutOfRangeException("index");
			Array.Copy(elementData_, index + 1, elementData_, index, size_ - index - 1);
			elementData_[--size_] = default(T);
		}

		public bool Contains(T obj) {
			for (int i = 0; i < size_; i++) {
				if (Equals(elementData_[i], obj)) return true;
			}
			return false;
		}

		public bool RemoveElement(T obj) {
			for (int i = 0; i < size_; i++) {
				if (Equals(elementData_[i], obj)) {
					// Only the first equal entry is removed.
					RemoveElementAt(i);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Empties the list but keeps its storage (the old entries stay referenced until
		/// overwritten).
		/// </summary>
		public void RemoveAllElementsKeep() {
			size_ = 0;
		}
	}
}
