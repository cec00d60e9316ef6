/*
 * Returns display text: a result from Language.TranslateText that differs from the input wins,
 * Japanese returns the input unchanged, and otherwise the text is looked up in TRANSLATE_TABLE by
 * column 0 to get column 1. Newlines become "<br>" in the input and, once per run, in the table,
 * so the two compare alike.
 */
using bririlin.unity;
using bririlin.unity.util;
using java.lang;

namespace system
{
	public class KairoText
	{
		private static readonly string[][] TRANSLATE_TABLE = new string[0][];
		private static bool convertTranslateTable_;

		public static string LT(string text)
		{
			string translatedText = Language.TranslateText(text, true);
			if (translatedText != text)
			{
				return translatedText;
			}

			if (Language.Japanese())
			{
				return text;
			}
			
			if (!convertTranslateTable_)
			{
				for (int i = 0; i < TRANSLATE_TABLE.Length; i++)
				{
					for (int j = 0; j < TRANSLATE_TABLE[i].Length; j++)
					{
						TRANSLATE_TABLE[i][j] = StringUtil.Replace(TRANSLATE_TABLE[i][j], "\n", "<br>");
					}
				}
				convertTranslateTable_ = true;
			}
			string convertedText = StringUtil.Replace(text, "\n", "<br>");
			int index = 1;

			for (int i = 0; i < TRANSLATE_TABLE.Length; i++)
			{
				// Rows too short to hold column 1 are skipped; with no match the original text,
				// newlines included, is returned.
				if (index < TRANSLATE_TABLE[i].Length && TRANSLATE_TABLE[i][0].Equals(convertedText))
				{
					return TRANSLATE_TABLE[i][index];
				}
			}
			return text;
		}
	
		public static string LT(string text, string arg)
		{
			return StringUtil.Replace(LT(text), arg);
		}

		public static string LT(string text, int arg)
		{
			return StringUtil.Replace(LT(text), JString.ValueOf(arg));
		}
	}
}
