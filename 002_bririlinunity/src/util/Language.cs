using System.Collections.Generic;
using System.Globalization;
using bririlin.common.cfg;

namespace bririlin.unity.util {
	/// <summary>
	/// The game's language and its text tables. A table row is the Japanese text followed by
	/// its translations, one column a language (0: Japanese, 1: English).
	/// </summary>
	public class Language {

		public const int JAPANESE = 0;
		public const int ENGLISH = 1;

		private static Dictionary<string, string[]> textTable_ = new Dictionary<string, string[]>();
		private static Dictionary<string, string[]> softLabelTable_ = new Dictionary<string, string[]>();

		/// <summary>
		/// The language in use: Config.LANGUAGE when it forces one, else the system's.
		/// </summary>
		public static int Get() {
			if (Config.LANGUAGE == JAPANESE || Config.LANGUAGE == ENGLISH) {
				return Config.LANGUAGE;
			}
			return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? JAPANESE : ENGLISH;
		}

		public static bool Japanese() {
			return Get() == JAPANESE;
		}

		public static bool English() {
			return Get() == ENGLISH;
		}

		public static string GetLanguageCode() {
			return Japanese() ? "ja-JP" : "en-US";
		}

		private static Dictionary<string, string[]> MakeTable(string[][] rows) {
			Dictionary<string, string[]> table = new Dictionary<string, string[]>();
			if (rows != null) {
				foreach (string[] row in rows) {
					if (row != null && row.Length > 0 && row[0].Length > 0) {
						table[row[0]] = row;
					}
				}
			}
			return table;
		}

		public static void SetTextTable(string[][] rows) {
			textTable_ = MakeTable(rows);
		}

		public static void SetSoftLabelTable(string[][] rows) {
			softLabelTable_ = MakeTable(rows);
		}

		private static string Lookup(Dictionary<string, string[]> table, string text) {
			string[] row;
			if (text == null || !table.TryGetValue(text, out row)) {
				return null;
			}
			int n = Get();
			if (n < row.Length && row[n].Length > 0) {
				return row[n];
			}
			return null;
		}

		public static string TranslateText(string text) {
			return TranslateText(text, false);
		}

		/// <summary>
		/// The text in the language in use, or the text itself when the table has no row for it.
		/// With br, a text whose line breaks are written "&lt;br&gt;" also finds the row written
		/// with "\n", and the result keeps "&lt;br&gt;".
		/// </summary>
		public static string TranslateText(string text, bool br) {
			string result = Lookup(textTable_, text);
			if (result != null) {
				return result;
			}
			if (br && text != null && text.Contains("<br>")) {
				result = Lookup(textTable_, text.Replace("<br>", "\n"));
				if (result != null) {
					return result.Replace("\n", "<br>");
				}
			}
			return text;
		}

		/// <summary>
		/// A soft key's label in the language in use, or the label itself.
		/// </summary>
		public static string TranslateSoftLabel(string label) {
			string result = Lookup(softLabelTable_, label);
			return result != null ? result : label;
		}

		public static string LT(string text) {
			return TranslateText(text);
		}

		/// <summary>
		/// The translated text with the tab-separated parameters put into its places (&lt;0&gt;,
		/// {0}, {0,s}: StringUtil.Replace). An empty text stands for the parameters alone.
		/// </summary>
		public static string LT(string text, string param) {
			if (text == null || text.Length == 0) {
				return param ?? "";
			}
			return StringUtil.Replace(TranslateText(text), param);
		}

		public static string LT(string text, long param) {
			return LT(text, param.ToString());
		}

		public static string LT(string text, object param) {
			return LT(text, param == null ? null : param.ToString());
		}
	}
}
