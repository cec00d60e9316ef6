using System.Collections;
using System.Collections.Generic;
using java.lang;

namespace java.util {
	/// <summary>
	/// Java's Vector of elements of type T. Element access outside 0 to Size()-1 throws
	/// ArrayIndexOutOfBoundsException and FirstElement/LastElement of an empty vector throw
	/// NoSuchElementException, as in Java; Contains, IndexOf and RemoveElement compare with Equals.
	/// </summary>
	public class Vector<T> : IEnumerable<T> {
		protected readonly List<T> list_ = new List<T>();

		public int Size() {
			return list_.Count;
		}

		public bool Add(T obj) {
			list_.Add(obj);
			return true;
		}

		public void AddElement(T obj) {
			list_.Add(obj);
		}

		public T ElementAt(int index) {
			CheckIndex(index, list_.Count);
			return list_[index];
		}

		public T FirstElement() {
			if (list_.Count == 0) {
				throw new NoSuchElementException();
			}
			return list_[0];
		}

		public T LastElement() {
			if (list_.Count == 0) {
				throw new NoSuchElementException();
			}
			return list_[list_.Count - 1];
		}

		public bool Contains(object obj) {
			return IndexOf(obj) >= 0;
		}

		/// <summary>
		/// Index of the first element equal to obj (null matches null), or -1.
		/// </summary>
		public int IndexOf(object obj) {
			for (int i = 0; i < list_.Count; i++) {
				if (obj == null ? list_[i] == null : obj.Equals(list_[i])) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Inserts at index, shifting later elements up; index may be Size() to append.
		/// </summary>
		public void InsertElementAt(T obj, int index) {
			CheckIndex(index, list_.Count + 1);
			list_.Insert(index, obj);
		}

		public void SetElementAt(T obj, int index) {
			CheckIndex(index, list_.Count);
			list_[index] = obj;
		}

		/// <summary>
		/// Replaces the element at index and returns the one it replaced.
		/// </summary>
		public T Set(int index, T obj) {
			CheckIndex(index, list_.Count);
			T old = list_[index];
			list_[index] = obj;
			return old;
		}

		public void RemoveElementAt(int index) {
			CheckIndex(index, list_.Count);
			list_.RemoveAt(index);
		}

		/// <summary>
		/// Removes the element at index and returns it.
		/// </summary>
		public T Remove(int index) {
			T old = ElementAt(index);
			list_.RemoveAt(index);
			return old;
		}

		/// <summary>
		/// Removes the first element equal to obj; false if there was none.
		/// </summary>
		public bool Remove(object obj) {
			return RemoveElement(obj);
		}

		public bool RemoveElement(object obj) {
			int i = IndexOf(obj);
			if (i < 0) {
				return false;
			}
			list_.RemoveAt(i);
			return true;
		}

		public void RemoveAllElements() {
			list_.Clear();
		}

		public void Clear() {
			list_.Clear();
		}

		public IEnumerator<T> GetEnumerator() {
			return list_.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return list_.GetEnumerator();
		}

		private static void CheckIndex(int index, int limit) {
			if (index < 0 || index >= limit) {
				throw new ArrayIndexOutOfBoundsException("Array index out of range: " + index);
			}
		}
	}

	/// <summary>
	/// Java's raw Vector: a Vector of objects, so a cast to Vector&lt;object&gt; keeps the same list.
	/// </summary>
	public class Vector : Vector<object>, IVector {
		List<object> IVector.List {
			get { return list_; }
		}
	}
}
