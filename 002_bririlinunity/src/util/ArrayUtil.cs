/*
 * Static helpers for lists and arrays: in-place sorting, linear search, element swapping, and
 * copy-based resize, insert and remove. Both sorts and the comparer-based search take an optional
 * CompareMethod. When none is passed they get one from GetCompareMethod, which orders strings with
 * nulls first or falls back to IComparable on the elements. Both sorts also accept a ChangeMethod
 * that is called with two indices in place of the built-in swap. QuickSort keeps its pending
 * ranges in a static stack (quickBuffer_, quickBufferSize_) that every call shares and resets at
 * its start. Expand, Copy, Remove, Insert and Add leave the input array untouched and return a new
 * one.
 */
using System;
using System.Collections;

using System.Collections.Generic;

namespace bririlin.unity.util
{
    /// <summary>
    /// 配列関係のツール群を提供します。
    /// </summary>
    public class ArrayUtil
    {
        private static object lock_;

        private ArrayUtil() { }


        /// <summary>
        /// 配列のソートを行います。
        /// </summary>

        public static void Sort<T>(IList<T> ary, CompareMethod<T> compare = null, ChangeMethod change = null)
        {
            // そもそもnull

            if (ary == null)
            {
                // A null list is left as is and nothing is thrown.
                return;
            }

            // Sorts the whole list, from index 0 for Count elements.
            Sort(ary, 0, ary.Count, compare, change);
        }


        /// <summary>
        /// 配列のソートを行います。
        /// </summary>
        public static void Sort<T>(IList<T> ary, int index, int length = -1, CompareMethod<T> compare = null, ChangeMethod change = null)
        {

            // A length of -1 means from index to the end, e.g. Count 10 and index 3 give length 7.
            if (ary != null && length == -1)
            {
                length = ary.Count - index;
            }

            // そもそもnull　もしくは要素数0

            if (ary == null || length <= 0)
            {

                // This returns before a comparer is looked up, so an empty range never reaches the
                // exception in GetCompareMethod.
                return;
            }

            // 比較メソッドが指定されていなければT型objectを比較しに行く

            if (compare == null)// https://stackoverflow.com/questions/934114/can-i-compare-two-objects-in-c-sharp-that-do-not-implement-icomparable
            {
                compare = GetCompareMethod(ary);
            }

            // ループしていくだけ

            for (int k = index + length - 1, i = index; i < k; i++)
            {

                // Bubble sort. k is the last index of the range, and each pass walks j from k down
                // to i+1, carrying the smallest remaining element of ary[i..k] to position i. For
                // example, [3,1,2] becomes [1,3,2] after the first pass and [1,2,3] after the
                // second.
                for (int j = k; j > i; j--)
                {

                    // Only a strictly greater left element is swapped, so equal elements keep
                    // their relative order.
                    if (compare(ary[j - 1], ary[j]) > 0)
                    {

                        if (change != null)
                        {

                            // With change supplied, the list is not touched here. Later
                            // comparisons read ary again, so the delegate has to swap ary[x] and
                            // ary[y] itself for the sort to progress.
                            change(j - 1, j);
                        }
                        else
                        {


                            T tmp = ary[j];
                            ary[j] = ary[j - 1];
                            ary[j - 1] = tmp;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// クイックソートを使ってソートを行います。
        /// </summary>
        public static void QuickSort<T>(IList<T> ary, CompareMethod<T> compare = null, ChangeMethod change = null)
        {
            if (ary != null)
            {

                // Sorts the whole list; a null list is skipped.
                QuickSort(ary, 0, ary.Count, compare, change);
            }

        }


        /// <summary>
        ///クイックソートを使ってソートを行います。
        /// </summary>
        public static void QuickSort<T>(IList<T> ary, int index, int length = -1, CompareMethod<T> compare = null, ChangeMethod change = null)
        {

            if (ary != null && length == -1)
            {
                length = ary.Count - index;
            }

            // そもそもnull

            if (ary == null || length <= 0)
            {

                return;
            }



            if (compare == null)// https://stackoverflow.com/questions/934114/can-i-compare-two-objects-in-c-sharp-that-do-not-implement-icomparable
            {

                compare = GetCompareMethod(ary);

            }

            // size is the last index of the range, inclusive, e.g. index 2 and length 4 give 5.
            int size = index + length - 1;

            // The shared stack is reset before the first push. Ranges are popped last-in
            // first-out, so the left part pushed at the end of a pass is handled first.
            quickBufferSize_ = 0;
            PushQuickBuffer(index, size);
            while (quickBufferSize_ > 0)
            {
                quickBufferSize_--;
                int[] range = quickBuffer_[quickBufferSize_];// pop
                int left = range[0];
                int right = range[1];
                // A one-element range is already sorted.
                if (left == right)
                {
                    continue;
                }

                int pivot;
                // Looks for the first element that differs from ary[left]. If none differs, the
                // loop ends without pushing anything and the all-equal range is dropped as sorted.
                for (int i = left + 1; i <= right; i++)
                {
                    if (compare(ary[left], ary[i]) == 0)
                    {
                        continue;
                    }
                    // The pivot is the larger of the two differing values. At least one element is
                    // then below p and goes left, and p itself goes right. Both parts are
                    // non-empty, so every range shrinks.
                    if (compare(ary[left], ary[i]) >= 0)
                    {

                        pivot = left;
                    }
                    else
                    {

                        pivot = i;
                    }
                    int a = left;
                    int b = right;
                    T p = ary[pivot];

                    // Partition: a stops at the first element not below p, and b at the last
                    // element below p. They are swapped until they cross, leaving ary[left..a-1]
                    // below p and ary[a..right] at or above p.
                    while (true)
                    {

                        while (a <= right && compare(ary[a], p) < 0) a++;

                        while (b >= left && compare(ary[b], p) >= 0)
                            b--;

                        if (a > b) break;

                        // As in Sort, a change delegate replaces the swap and must update ary
                        // itself, since the scans read ary.
                        if (change != null)
                        {

                            change(a, b);
                        }
                        else
                        {

                            T tmp = ary[b];
                            ary[b] = ary[a];
                            ary[a] = tmp;
                        }


                        a++;
                        b--;
                    }

                    // Trace for [3,1,2]: the pivot is 3 at index 0, and one swap gives [2,1,3]
                    // with a ending at 2. (2,2) and (0,1) are pushed, and (0,1) then partitions
                    // around 2 into [1,2,3].
                    pivot = a;
                    PushQuickBuffer(pivot, right);
                    PushQuickBuffer(left, pivot - 1);



                    // One partition per popped range; this leaves the search loop once both halves
                    // are pushed.
                    break;
                }


            }


        }
        /// <summary>
        /// Stack of [left, right] index pairs. Entries are reused across pushes and calls, and the
        /// list only grows.
        /// </summary>
        private static List<int[]> quickBuffer_ = new List<int[]>();
        /// <summary>
        /// Count of live entries; the top is quickBuffer_[quickBufferSize_ - 1].
        /// </summary>
        private static int quickBufferSize_;
        private static void PushQuickBuffer(int v1, int v2)
        {
            // A slot is added only when the stack is deeper than it has ever been, so each
            // two-element array is allocated once and overwritten afterwards.
            while (quickBuffer_.Count < quickBufferSize_ + 1)
            {
                quickBuffer_.Add(new int[2]);
            }
            quickBuffer_[quickBufferSize_][0] = v1;
            quickBuffer_[quickBufferSize_][1] = v2;
            quickBufferSize_++;
        }

        /// <summary>
        /// The list is used only to inspect its first element.
        /// </summary>
        private static CompareMethod<T> GetCompareMethod<T>(IList<T> ary)
        {

            // 文字列の場合、null も考慮して比較する

            if (typeof(T).FullName == typeof(string).FullName)
            {
                // Strings: null sorts before any string, two nulls are equal, and otherwise
                // string.CompareTo decides, which is culture-sensitive. The casts through object
                // let T be treated as string.
                return (T x, T y) => { return x == null && y == null ? 0 : (x == null && y != null ? -1 : (x != null && y == null ? 1 : ((string)(object)x).CompareTo((string)(object)y))); };// https://stackoverflow.com/questions/29359772/linq-cast-unable-to-cast-object-of-type-to-type-of-input
            }

            // 配列が存在してなおかつ　配列の要素が IComprable　だった場合

            else if (ary.Count > 0 && ary[0] is IComparable)
            {
                // Only ary[0] is checked, and a null first element fails the is test. Every
                // element is then cast to IComparable when compared, with y passed as object.
                return (T x, T y) => ((IComparable)(object)x).CompareTo((object)y);
            }
            // Neither case applies, so the caller must pass a comparer.
            throw new Exception("比較メソッドを指定してください。");
        }


        /// <summary>
        /// Only the sign of the result is used: negative puts x before y, zero means equal, and
        /// positive puts x after y.
        /// </summary>
        public delegate long CompareMethod<T>(T x, T y);
        /// <summary>
        /// Receives the two indices to exchange; given to a sort, it replaces the built-in swap.
        /// </summary>
        public delegate void ChangeMethod(int x, int y);







        /// <summary>
        /// 多次元から配列を簡単に構築できます。
        /// </summary>
        public static T MakeArray<T>(params int[] counts)
        {

            return java.util.JTool.MakeArray<T>(counts);
        }


        /// <summary>
        /// key と一致する要素のインデックスを返します。
        /// 見つからなかった場合-1を返します。
        /// </summary>
        public static int Search<T>(IList<T> ary, T key, CompareMethod<T> compare = null)
        {

            if (ary != null)
            {


                return Search(ary, key, 0, ary.Count, compare);
            }

            return -1;
        }


        /// <summary>
        /// key と一致する要素のインデックスを返します。
        /// </summary>
        public static int Search<T>(IList<T> ary, T key, int index, int length, CompareMethod<T> compare = null)
        {

            if (ary != null && length == -1)
            {
                length = ary.Count - index;
            }

            // そもそもnull　もしくは要素数0

            if (ary == null || length <= 0)
            {

                // Null, empty or non-positive length gives -1 without needing a comparer.
                return -1;
            }

            // 比較メソッドが指定されていなければT型objectを比較しに行く

            if (compare == null)// https://stackoverflow.com/questions/934114/can-i-compare-two-objects-in-c-sharp-that-do-not-implement-icomparable
            {
                compare = GetCompareMethod(ary);
            }

            // ループしていくだけ

            for (int k = index + length - 1, i = index; i <= k; i++)
            {
                // Linear scan from index to index+length-1 inclusive, with the element passed as x
                // and the key as y. The first match wins, so with duplicates the lowest index is
                // returned.
                if (compare(ary[i], key) == 0)
                {
                    return i;
                }
            }

            return -1;
        }


        /// <summary>
        /// key と一致する要素のインデックスを返します。
        /// </summary>
        public static int Search<TAry, TKey>(IList<TAry> ary, TKey key, EqualsMethod<TAry, TKey> equals)
        {

            if (ary != null)
            {


                return Search(ary, key, 0, ary.Count, equals);
            }

            return -1;
        }


        /// <summary>
        /// キーと一致する要素のインデックスを返します。
        /// </summary>
        public static int Search<TAry, TKey>(IList<TAry> ary, TKey key, int index, int length, EqualsMethod<TAry, TKey> equals)
        {

            // そもそもnull　もしくは要素数0

            if (ary != null && length == -1)
            {
                length = ary.Count - index;
            }


            if (ary == null || length <= 0)
            {

                return -1;
            }

            // ループしていくだけ

            for (int k = index + length - 1, i = index; i <= k; i++)
            {
                // equals decides the match, so the key may be of a different type from the
                // elements, and no comparer is looked up.
                if (equals(ary[i], key))
                {
                    return i;
                }
            }

            return -1;
        }

        public delegate bool EqualsMethod<TVal, TKey>(TVal x, TKey y);


        /// <summary>
        /// java.util.Vector の要素のスワップを行います。
        /// </summary>

        public static void Change(java.util.Vector list, int index1, int index2)
        {
            // Swap through a temporary using the Vector's accessors; SetElementAt is called with
            // the value first and the index second.
            var tmp = list.ElementAt(index1);
            list.SetElementAt(list.ElementAt(index2), index1);
            list.SetElementAt(tmp, index2);
        }






        /// <summary>
        /// FastVector の要素のスワップを行います。
        /// </summary>
        public static void Change(FastVector list, int index1, int index2)
        {
            // Swaps directly in the backing elementData array.
            var tmp = list.elementData[index1];
            list.elementData[index1] = list.elementData[index2];
            list.elementData[index2] = tmp;
        }


        /// <summary>
        /// 配列のスワップを行います。
        /// </summary>
        public static void Change(IList list, int index1, int index2)
        {
            var tmp = list[index1];
            list[index1] = list[index2];
            list[index2] = tmp;
        }






        /// <summary>
        /// 配列の内容を、残して、再確保します。
        /// </summary>
        public static T[] Expand<T>(T[] ary, int newLength)
        {
            T[] newAry = new T[newLength];

            // Copies min(old, new) elements. Growing an int [1,2,3] to 5 gives [1,2,3,0,0], and
            // shrinking it to 2 gives [1,2].
            int length = newAry.Length > ary.Length ? ary.Length : newAry.Length;

            Array.Copy(ary, newAry, length);

            return newAry;
        }



        /// <summary>
        /// 値の設定を行います。
        /// </summary>
        public static void Init<T>(IList<T> ary, T value = default(T))
        {

            // Every slot gets the same value; for a reference type, each slot then refers to one
            // shared object.
            for (int i = 0; i < ary.Count; i++)
            {
                ary[i] = value;
            }
        }


        /// <summary>
        /// 値の設定を行います。
        /// </summary>

        public static void Init<T>(T[] ary, T value = default(T))
        {
            // Arrays bind to this overload at compile time, because T[] is a better match than
            // IList<T>.
            for (int i = 0; i < ary.Length; i++)
            {
                ary[i] = value;
            }
        }





        /// <summary>
        /// 配列の複製をして返します。
        /// </summary>
        public static T[] Copy<T>(T[] ary)
        {
            if (ary == null)
            {
                return null;
            }

            T[] newAry = new T[ary.Length];

            // Shallow copy: reference elements are shared with the source.
            Array.Copy(ary, newAry, ary.Length);

            return newAry;
        }


        public static bool Equals<T>(T[] a, T[] b) where T : IComparable
        {

            // The same reference, including both null, is equal without looking at the elements.
            if (a == b)
            {
                return true;
            }

            if (a != null && b != null && a.Length == b.Length)
            {

                for (int i = 0; i < a.Length; i++)
                {

                    // Each pair is compared with Equals; one unequal pair, or a length mismatch,
                    // gives false.
                    if (!a[i].Equals(b[i]))
                    {

                        return false;
                    }
                }

                return true;
            }

            return false;
        }


        /// <summary>
        /// 配列の要素削除
        /// </summary>

        public static T[] Remove<T>(T[] ary, int index)
        {

            if (ary == null)
            {

                return null;
            }

            // index must be within 0..Length-1. For [a,b,c] with index 1, the first copy takes a
            // and the second moves c to position 1, giving [a,c].
            var tmp = new T[ary.Length - 1];

            Array.Copy(ary, 0, tmp, 0, index);

            Array.Copy(ary, index + 1, tmp, index, ary.Length - index - 1);

            return tmp;
        }



        /// <summary>
        /// 配列の要素追加
        /// https://docs.microsoft.com/en-us/dotnet/api/system.array.copyto
        /// </summary>
        public static T[] Insert<T>(T[] ary, int index, T item)
        {

            if (ary == null)
            {

                return null;
            }

            var tmp = new T[ary.Length + 1];

            // index may be 0..Length. For [a,b] with index 1, a is copied, b shifts to position 2
            // and x fills position 1, giving [a,x,b].
            Array.Copy(ary, 0, tmp, 0, index);

            Array.Copy(ary, index, tmp, index + 1, ary.Length - index);

            tmp[index] = item;

            return tmp;
        }

        public static T[] Add<T>(T[] ary, T item)
        {

            if (ary == null)
            {

                return null;
            }

            // Inserting at Length makes the second copy in Insert move zero elements, so item
            // lands at the end.
            return Insert(ary, ary.Length, item);
        }
    }
}
