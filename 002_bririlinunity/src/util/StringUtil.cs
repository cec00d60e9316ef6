using System;
using System.Collections.Generic;
using System.Text;

namespace bririlin.unity.util {
	/// <summary>
	/// String helpers: splitting, replacing, <0> parameters, padding and text files.
	/// </summary>
	public class StringUtil {

		/// <summary>
		/// Splits src at each sep; empty fields are kept ("a,,b" gives "a", "", "b"), and an
		/// empty src has no fields (a skill's empty text column gives no lines).
		/// </summary>
		public static string[] Split(string src, string sep) {
			return Split(src, sep, false, false, false);
		}

		/// <summary>
		/// Splits src at each sep. trim trims each field, removeEmpty drops empty fields and
		/// removeLastEmpty drops only the empty fields at the end (as Java's split does).
		/// A null or empty src gives no fields.
		/// </summary>
		public static string[] Split(string src, string sep, bool trim, bool removeEmpty, bool removeLastEmpty) {
			if (src == null || src.Length == 0) {
				return new string[0];
			}
			List<string> list = new List<string>();
			if (sep == null || sep.Length == 0) {
				list.Add(src);
			} else {
				int start = 0;
				while (true) {
					int n = src.IndexOf(sep, start, StringComparison.Ordinal);
					if (n < 0) {
						list.Add(src.Substring(start));
						break;
					}
					list.Add(src.Substring(start, n - start));
					start = n + sep.Length;
				}
			}
			for (int i = list.Count - 1; i >= 0; i--) {
				if (trim) {
					list[i] = list[i].Trim();
				}
				if (removeEmpty && list[i].Length == 0) {
					list.RemoveAt(i);
				}
			}
			if (removeLastEmpty) {
				while (list.Count > 0 && list[list.Count - 1].Length == 0) {
					list.RemoveAt(list.Count - 1);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Replaces every oldStr in src with newStr (a null newStr counts as "").
		/// </summary>
		public static string Replace(string src, string oldStr, string newStr) {
			if (src == null || oldStr == null || oldStr.Length == 0) {
				return src;
			}
			return src.Replace(oldStr, newStr ?? "");
		}

		/// <summary>
		/// Puts the tab-separated parameters into &lt;0&gt;, &lt;1&gt;, ... of src
		/// ("&lt;0&gt; of &lt;1&gt;", "a\tb" gives "a of b"), and likewise into {0}, {1}, ...;
		/// a {0,s} place takes the parameter as it is. A null args leaves src as it is.
		/// </summary>
		public static string Replace(string src, string args) {
			if (src == null || args == null) {
				return src;
			}
			string[] values = Split(args, "\t");
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < src.Length) {
				if (src[i] == '<' || src[i] == '{') {
					char close = src[i] == '<' ? '>' : '}';
					int end = src.IndexOf(close, i + 1);
					string place = end > i + 1 ? src.Substring(i + 1, end - i - 1) : "";
					if (close == '}' && place.IndexOf(',') > 0) {
						place = place.Substring(0, place.IndexOf(','));
					}
					int n;
					if (place.Length > 0 && char.IsDigit(place[0]) && int.TryParse(place, out n) && n < values.Length) {
						sb.Append(values[n]);
						i = end + 1;
						continue;
					}
				}
				sb.Append(src[i]);
				i++;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Pads src on the left with pad up to len chars (longer strings are kept whole).
		/// </summary>
		public static string FormatString(string src, int len, char pad = ' ') {
			if (src == null) {
				src = "";
			}
			return src.PadLeft(len, pad);
		}

		/// <summary>
		/// UTF-8 text of data, without a byte order mark; null gives null.
		/// </summary>
		public static string GetString(byte[] data) {
			if (data == null) {
				return null;
			}
			int start = (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF) ? 3 : 0;
			return Encoding.UTF8.GetString(data, start, data.Length - start);
		}

		/// <summary>
		/// The lines of a text file in the archive (CR LF or LF; no empty last line), or null when
		/// the archive has no such file.
		/// </summary>
		public static string[] LoadStringArray(JarInflater inf, string name) {
			byte[] data = inf.GetData(name);
			if (data == null) {
				return null;
			}
			string text = GetString(data).Replace("\r\n", "\n").Replace('\r', '\n');
			return Split(text, "\n", false, false, true);
		}
	}
}
