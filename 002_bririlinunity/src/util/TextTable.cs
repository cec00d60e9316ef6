using System;
using System.Collections.Generic;

namespace bririlin.unity.util {
	/// <summary>
	/// Numbers for texts (type names) kept in saves. A text's number is a hash of the text, so it
	/// stays the same from run to run; Get finds a type name it has not seen among the loaded types.
	/// </summary>
	public class TextTable {

		private static Dictionary<int, string> table_ = new Dictionary<int, string>();

		private static int Hash(string text) {
			// FNV-1a over the UTF-16 chars
			uint h = 2166136261;
			foreach (char c in text) {
				h = (h ^ c) * 16777619;
			}
			return unchecked((int)h);
		}

		public static int Regist(string text) {
			int n = Hash(text);
			lock (table_) {
				table_[n] = text;
			}
			return n;
		}

		/// <summary>
		/// The text registered under n, or null when nothing has that number.
		/// </summary>
		public static string Get(int n) {
			lock (table_) {
				string text;
				if (table_.TryGetValue(n, out text)) {
					return text;
				}
			}
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] types;
				try {
					types = asm.GetTypes();
				} catch (System.Reflection.ReflectionTypeLoadException e) {
					types = e.Types;
				}
				foreach (Type t in types) {
					if (t != null && t.FullName != null && Hash(t.FullName) == n) {
						return t.FullName;
					}
				}
			}
			return null;
		}
	}
}
