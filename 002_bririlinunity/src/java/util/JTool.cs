using System;

namespace java.util {
	/// <summary>
	/// Builds Java-style multi-dimensional (jagged) arrays.
	/// </summary>
	public static class JTool {
		/// <summary>
		/// An array of type T with the given lengths, outer first, as Java's new int[2][3]. With
		/// fewer lengths than T has levels the inner arrays stay null, as new int[2][] does.
		/// </summary>
		public static T MakeArray<T>(params int[] counts) {
			return (T)(object)Make(typeof(T), counts, 0);
		}

		private static Array Make(Type arrayType, int[] counts, int level) {
			Type elementType = arrayType.GetElementType();
			Array array = Array.CreateInstance(elementType, counts[level]);
			if (level + 1 < counts.Length && elementType.IsArray) {
				for (int i = 0; i < counts[level]; i++) {
					array.SetValue(Make(elementType, counts, level + 1), i);
				}
			}
			return array;
		}
	}
}
