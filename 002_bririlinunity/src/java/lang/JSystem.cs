using System;

namespace java.lang {
	/// <summary>
	/// Java's System (the members the code calls).
	/// </summary>
	public static class JSystem {
		/// <summary>
		/// Copies length elements; overlapping ranges of one array copy as if through a temporary
		/// array, as System.arraycopy does. Takes object like Java's, so callers may pass arrays typed as object.
		/// </summary>
		public static void Arraycopy(object srcObj, int srcPos, object destObj, int destPos, int length) {
			Array src = (Array)srcObj;
			Array dest = (Array)destObj;
			if (srcPos < 0 || destPos < 0 || length < 0 || srcPos + length > src.Length || destPos + length > dest.Length) {
				throw new ArrayIndexOutOfBoundsException("arraycopy: last source index " + (srcPos + length) + " out of bounds for length " + src.Length);
			}
			Array.Copy(src, srcPos, dest, destPos, length);
		}

		/// <summary>
		/// Milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static long CurrentTimeMillis() {
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
