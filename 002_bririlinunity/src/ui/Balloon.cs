namespace bririlin.unity.ui
{
	/// <summary>
	/// A speech balloon: the text in a white box with a coloured border and a tail whose tip is
	/// the point it is drawn at.
	/// </summary>
	public class Balloon
	{
		// Padding around the text and length of the tail, in points.
		private const int PADDING = 4;
		private const int TAIL = 4;

		private string[] lines_;
		private int borderColor_;

		/// <summary>Colour of the text; black unless set.</summary>
		public int TextColor { get; set; }

		public Balloon(string text, int borderColor)
		{
			lines_ = (text ?? "").Replace("<br>", "\n").Split('\n');
			borderColor_ = borderColor;
			TextColor = Graphics.GetColorOfRGB(0, 0, 0);
		}

		/// <summary>Draws the balloon above the point x, y, centred on x.</summary>
		public void Draw(Graphics g, float x, float y)
		{
			int lineH = g.GetFont().GetHeight();
			int textW = 0;
			foreach (string line in lines_)
			{
				int w = g.StringWidth(line);
				if (w > textW)
				{
					textW = w;
				}
			}
			float boxW = textW + PADDING * 2;
			float boxH = lineH * lines_.Length + PADDING * 2;
			float left = x - boxW / 2;
			float top = y - TAIL - boxH;
			g.SetColor(borderColor_);
			g.FillRect(left - 1, top - 1, boxW + 2, boxH + 2);
			g.DrawLine(x, top + boxH, x, y);
			g.SetColor(255, 255, 255);
			g.FillRect(left, top, boxW, boxH);
			g.SetColor(TextColor);
			for (int i = 0; i < lines_.Length; i++)
			{
				g.DrawString(lines_[i], x, top + PADDING + lineH * i, Graphics.HCENTER);
			}
		}
	}
}
