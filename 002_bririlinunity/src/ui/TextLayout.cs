using System;
using System.Collections.Generic;
using System.Text;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Text laid out in a box: lines break at '\n' and where the box width is full. A stepping
	/// layout shows its characters a few at a time (speed per Frame), like a talk window.
	/// </summary>
	public class TextLayout
	{
		private bool step_;
		private bool scroll_;
		private float width_;
		private float height_;
		/// <summary>Characters shown per Frame, in thousandths; 0 shows all at once.</summary>
		private int speed_;
		private int color_ = unchecked((int)0xFF000000);
		private int lineSpace_;
		private int fontSize_ = Font.FONT_MEDIUM;
		private int anchor_;
		private bool localizeFont_ = true;
		/// <summary>Most lines shown, -1 for no limit.</summary>
		private int checkSize_ = -1;
		private string text_ = "";
		private List<string> lines_ = new List<string>();
		private int length_;
		/// <summary>Characters shown, in thousandths.</summary>
		private int shown_;

		public TextLayout()
			: this(false, false)
		{
		}

		/// <param name="step">Shows the text a few characters a Frame.</param>
		/// <param name="scroll">Moves the text up when the shown part passes the box height.</param>
		public TextLayout(bool step, bool scroll)
		{
			step_ = step;
			scroll_ = scroll;
		}

		public void SetSize(float width, float height)
		{
			width_ = width;
			height_ = height;
			Layout();
		}

		public void SetSpeed(int speed)
		{
			speed_ = speed;
		}

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetLineSpace(int space)
		{
			lineSpace_ = space;
		}

		public void SetFontSize(int size)
		{
			fontSize_ = size;
			Layout();
		}

		/// <summary>Horizontal alignment of each line in the box (Graphics anchor bits).</summary>
		public void SetAnchor(int anchor)
		{
			anchor_ = anchor;
		}

		/// <summary>Whether localized font settings apply to this text.</summary>
		public void SetLocalizeFontEnable(bool enable)
		{
			localizeFont_ = enable;
		}

		/// <summary>Limits the lines shown; -1 shows all.</summary>
		public void SetTextCheckSize(int lines)
		{
			checkSize_ = lines;
		}

		/// <summary>Sets the text and starts showing it from the beginning.</summary>
		public void SetText(string text)
		{
			text_ = text != null ? text : "";
			shown_ = 0;
			Layout();
			if (!step_ || speed_ <= 0)
			{
				Flush();
			}
		}

		public string GetText()
		{
			return text_;
		}

		/// <summary>Shows the whole text at once.</summary>
		public void Flush()
		{
			shown_ = length_ * 1000;
		}

		/// <summary>Shows the next characters.</summary>
		public void Frame()
		{
			if (speed_ <= 0)
			{
				Flush();
				return;
			}
			shown_ = Math.Min(shown_ + speed_, length_ * 1000);
		}

		public bool IsEnd()
		{
			return shown_ >= length_ * 1000;
		}

		/// <summary>Height of the whole text.</summary>
		public int GetHeight()
		{
			int n = LineCount();
			return n <= 0 ? 0 : n * fontSize_ + (n - 1) * lineSpace_;
		}

		/// <summary>Height of the box the text is drawn in.</summary>
		public int GetRenderingHeight()
		{
			return (int)height_;
		}

		private int LineCount()
		{
			return checkSize_ >= 0 ? Math.Min(checkSize_, lines_.Count) : lines_.Count;
		}

		private void Layout()
		{
			lines_ = Wrap(text_, width_, new Font(fontSize_));
			length_ = 0;
			foreach (string line in lines_)
			{
				length_ += line.Length;
			}
		}

		private static List<string> Wrap(string text, float width, Font font)
		{
			List<string> lines = new List<string>();
			foreach (string para in Font.Shown(text).Replace("\r", "").Replace("<br>", "\n").Split('\n'))
			{
				StringBuilder line = new StringBuilder();
				foreach (char c in para)
				{
					if (width > 0 && line.Length > 0 && font.StringWidth(line.ToString() + c) > width)
					{
						lines.Add(line.ToString());
						line.Clear();
					}
					line.Append(c);
				}
				lines.Add(line.ToString());
			}
			return lines;
		}

		public void Draw(Graphics g, float x, float y)
		{
			Draw(g, x, y, 0);
		}

		/// <summary>Draws the shown part at (x, y), moved up by scroll pixels and clipped to the box.</summary>
		public void Draw(Graphics g, float x, float y, int scroll)
		{
			int left = shown_ / 1000;
			int lineHeight = fontSize_ + lineSpace_;
			int count = LineCount();
			int shownLines = 0;
			for (int i = 0, n = left; i < count && n > 0; i++)
			{
				shownLines++;
				n -= lines_[i].Length;
			}
			if (scroll_ && height_ > 0 && shownLines * lineHeight - lineSpace_ > height_)
			{
				scroll += shownLines * lineHeight - lineSpace_ - (int)height_;
			}
			bool clip = width_ > 0 && height_ > 0;
			if (clip)
			{
				g.PushClip(x, y, width_, height_);
			}
			if (!localizeFont_)
			{
				Font.PushLocalizeSetting(false);
			}
			g.PushFont(fontSize_);
			int oldColor = g.GetColor();
			g.SetColor(color_);
			try
			{
				for (int i = 0; i < count && left > 0; i++)
				{
					string line = lines_[i].Length <= left ? lines_[i] : lines_[i].Substring(0, left);
					left -= line.Length;
					float lx = x;
					int anchor = 0;
					if ((anchor_ & Graphics.HCENTER) != 0)
					{
						lx = x + width_ / 2f;
						anchor = Graphics.HCENTER;
					}
					else if ((anchor_ & Graphics.RIGHT) != 0)
					{
						lx = x + width_;
						anchor = Graphics.RIGHT;
					}
					g.DrawString(line, lx, y + i * lineHeight - scroll, anchor);
				}
			}
			finally
			{
				g.SetColor(oldColor);
				g.PopFont();
				if (!localizeFont_)
				{
					Font.PopLocalizeSetting();
				}
				if (clip)
				{
					g.PopClip();
				}
			}
		}

		/// <summary>Draws one text at (x, y) placed by the anchor, with line breaks.</summary>
		public static void Draw(Graphics g, string text, float x, float y, int color, int anchor)
		{
			if (text == null)
			{
				return;
			}
			Font font = g.GetFont(null);
			List<string> lines = Wrap(text, 0f, font);
			float w = 0f;
			foreach (string line in lines)
			{
				w = Math.Max(w, font.StringWidth(line));
			}
			float h = lines.Count * font.GetHeight();
			float[] p = Graphics.GetAnchorPositionF(x, y, w, h, anchor);
			DrawLines(g, lines, p[0], p[1], w, font.GetHeight(), color, anchor);
		}

		/// <summary>Draws a text wrapped in the box (x, y, w, h), placed in it by the anchor.</summary>
		public static void Draw(Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace, int anchor)
		{
			if (text == null)
			{
				return;
			}
			Font font = g.GetFont(null);
			List<string> lines = Wrap(text, w, font);
			int lineHeight = font.GetHeight() + lineSpace;
			float textHeight = lines.Count * lineHeight - lineSpace;
			float top = y;
			if ((anchor & Graphics.VCENTER) != 0)
			{
				top = y + (h - textHeight) / 2f;
			}
			else if ((anchor & (Graphics.BOTTOM | Graphics.BASELINE)) != 0)
			{
				top = y + h - textHeight;
			}
			DrawLines(g, lines, x, top, w, lineHeight, color, anchor);
		}

		/// <summary>Draws lines from top, each aligned in width w by the anchor's horizontal bits.</summary>
		private static void DrawLines(Graphics g, List<string> lines, float x, float top, float w, int lineHeight, int color, int anchor)
		{
			int oldColor = g.GetColor();
			g.SetColor(color);
			try
			{
				for (int i = 0; i < lines.Count; i++)
				{
					if ((anchor & Graphics.HCENTER) != 0)
					{
						g.DrawString(lines[i], x + w / 2f, top + i * lineHeight, Graphics.HCENTER);
					}
					else if ((anchor & Graphics.RIGHT) != 0)
					{
						g.DrawString(lines[i], x + w, top + i * lineHeight, Graphics.RIGHT);
					}
					else
					{
						g.DrawString(lines[i], x, top + i * lineHeight, 0);
					}
				}
			}
			finally
			{
				g.SetColor(oldColor);
			}
		}
	}
}
