using System.Text;

namespace java.lang {
	/// <summary>
	/// Java's String members on .NET strings: Length(s), CharAt and SubstringJ (substring with an
	/// end index, as Java's). CharAt and SubstringJ can also be called on the string itself.
	/// </summary>
	public static class StringEx {
		public static int Length(string s) {
			return s.Length;
		}

		public static int Length(StringBuilder sb) {
			return sb.Length;
		}

		public static char CharAt(this string s, int index) {
			return s[index];
		}

		/// <summary>
		/// The characters from beginIndex to the end.
		/// </summary>
		public static string SubstringJ(this string s, int beginIndex) {
			return s.Substring(beginIndex);
		}

		/// <summary>
		/// The characters from beginIndex up to, not including, endIndex.
		/// </summary>
		public static string SubstringJ(this string s, int beginIndex, int endIndex) {
			if (beginIndex < 0 || endIndex > s.Length || beginIndex > endIndex) {
				throw new System.ArgumentOutOfRangeException("begin " + beginIndex + ", end " + endIndex + ", length " + s.Length);
			}
			return s.Substring(beginIndex, endIndex - beginIndex);
		}
	}
}
