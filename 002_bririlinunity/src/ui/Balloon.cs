using System;

namespace bririlin.unity.ui
{
	/// <summary>
	/// A speech balloon: the text in a white box with a border of the balloon colour and a tail
	/// down to the point it is drawn at.
	/// </summary>
	public class Balloon
	{
		private const int PADDING = 4;
		private const int TAIL = 5;

		private string text_;
		private int borderColor_;

		public int TextColor { get; set; } = Graphics.GetColorOfRGB(0, 0, 0);

		public Balloon(string text, int borderColor)
		{
			text_ = text != null ? Font.Shown(text).Replace("<br>", "\n") : "";
			borderColor_ = borderColor;
		}

		/// <summary>Draws the balloon centred above (x, y), the tail's tip at (x, y).</summary>
		public void Draw(Graphics g, float x, float y)
		{
			Font font = g.GetFont(null);
			string[] lines = text_.Replace("\r", "").Split('\n');
			int w = 0;
			foreach (string line in lines)
			{
				w = Math.Max(w, font.StringWidth(line));
			}
			int lineHeight = font.GetHeight() + 2;
			int boxW = w + PADDING * 2;
			int boxH = lines.Length * lineHeight - 2 + PADDING * 2;
			float left = x - boxW / 2;
			float top = y - TAIL - boxH;
			int oldColor = g.GetColor();
			g.SetColor(borderColor_);
			g.FillRect(left - 1, top - 1, boxW + 2, boxH + 2);
			g.FillRect(x - 2, y - TAIL - 1, 4, TAIL);
			g.SetColor(255, 255, 255);
			g.FillRect(left, top, boxW, boxH);
			g.SetColor(TextColor);
			for (int i = 0; i < lines.Length; i++)
			{
				g.DrawString(lines[i], x, top + PADDING + i * lineHeight, Graphics.HCENTER);
			}
			g.SetColor(oldColor);
		}
	}
}
