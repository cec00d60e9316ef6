using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Font metrics. Nothing is rasterised, so a glyph is as wide as the size for full-width
	/// characters and half of it for half-width ones (ASCII and half-width kana).
	/// </summary>
	public class Font
	{
		public const int FONT_SMALL = 10;
		public const int FONT_MEDIUM = 12;
		public const int FONT_LARGE = 16;

		/// <summary>SetSize indices 0..2 pick these pixel sizes; larger values are sizes themselves.</summary>
		private static readonly int[] SIZES = { FONT_MEDIUM, FONT_LARGE, FONT_SMALL };

		/// <summary>Whether localized font settings (Graphics LF specs) apply; a stack of earlier values.</summary>
		private static bool localize_ = true;
		private static Stack<bool> localizeStack_ = new Stack<bool>();

		internal int size_ = FONT_MEDIUM;
		internal int style_;
		internal bool scaled_ = true;

		public Font()
		{
		}

		public Font(int size)
		{
			size_ = size;
		}

		internal Font(Font src)
		{
			size_ = src.size_;
			style_ = src.style_;
			scaled_ = src.scaled_;
		}

		/// <summary>Sets the size: 0 medium, 1 large, 2 small, or a pixel size.</summary>
		public void SetSize(int size, bool scaled)
		{
			size_ = (size >= 0 && size < SIZES.Length) ? SIZES[size] : size;
			scaled_ = scaled;
		}

		/// <summary>Style bits: 1 bold, 2 italic.</summary>
		public void SetStyle(int style)
		{
			style_ = style;
		}

		public int GetHeight()
		{
			return size_;
		}

		public int StringWidth(string str)
		{
			if (str == null)
			{
				return 0;
			}
			int half = 0;
			int full = 0;
			foreach (char c in Shown(str))
			{
				if (c == '\n' || c == '\r')
				{
					continue;
				}
				if (c < 0x80 || (c >= 0xFF61 && c <= 0xFF9F))
				{
					half++;
				}
				else
				{
					full++;
				}
			}
			return full * size_ + (half * size_ + 1) / 2;
		}

		/// <summary>Text as it is shown: the colour tags &lt;co=R,G,B&gt; and &lt;/co&gt; are not drawn.</summary>
		internal static string Shown(string text)
		{
			return text.IndexOf("co", StringComparison.Ordinal) < 0 ? text : Regex.Replace(text, "</?co(=[^>]*)?>", "");
		}

		public void Dispose()
		{
			size_ = FONT_MEDIUM;
			style_ = 0;
		}

		public static void PushLocalizeSetting(bool enable)
		{
			localizeStack_.Push(localize_);
			localize_ = enable;
		}

		public static void PopLocalizeSetting()
		{
			if (localizeStack_.Count > 0)
			{
				localize_ = localizeStack_.Pop();
			}
		}

		internal static bool IsLocalizeEnable()
		{
			return localize_;
		}
	}
}
