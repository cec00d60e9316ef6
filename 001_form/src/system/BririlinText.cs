using bririlin.unity.util;

namespace system
{
	/// <summary>
	/// The texts of the server's features (friends, store) in the language in use.
	/// </summary>
	public class BririlinText
	{
		/// <summary>
		/// The translated text; one written with "&lt;br&gt;" also finds the row written with line
		/// breaks.
		/// </summary>
		public static string LT(string text)
		{
			return Language.TranslateText(text, true);
		}

		/// <summary>
		/// The translated text with the tab-separated parameters put into &lt;0&gt;, &lt;1&gt;, ...
		/// </summary>
		public static string LT(string text, string param)
		{
			if (text == null || text.Length == 0)
			{
				return param ?? "";
			}
			return StringUtil.Replace(LT(text), param);
		}

		public static string LT(string text, long param)
		{
			return LT(text, param.ToString());
		}
	}
}
