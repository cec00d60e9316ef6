using bririlin.unity.ui;
using main;

namespace form {
    public partial class SubForm : MyFormBase, java.lang.JRunnable {
	/// <summary>
	/// Card break and dissolve prompts over a battle; they continue the TYPE_ numbering after
	/// TYPE_METHODLOAD.
	/// </summary>
	public const int TYPE_ASK_BREAKCARD = 214;
	public const int TYPE_ASK_DISSOLVECARD_A = 215;
	public const int TYPE_DISSOLVE_CARD = 216;

	/// <summary>
	/// dialogId_ of the battle's medal yes/no dialogs.
	/// </summary>
	public const int YESNO_CARDRESET = DLGID_CARDRESET;
	public const int YESNO_RECOVERY = DLGID_RECOVERY;
	public const int YESNO_PHOTO = DLGID_CAMERA;

	/// <summary>
	/// A value kept in hundredths as a decimal text, e.g. 1250 gives "12.50" and -5 "-0.05".
	/// </summary>
	public string FixedNumber(int value)
	{
		string sign = value < 0 ? "-" : string.Empty;
		int abs = value < 0 ? -value : value;
		return sign + (abs / 100) + "." + MyFormBase.Format(abs % 100, 2, '0');
	}

	/// <summary>
	/// Last step of the draw chain (_draw ... _draw5a): kinds with no layout of their own are drawn
	/// as a message window with their text_ and, when they have them, their choice buttons.
	/// </summary>
	private void Draw6(Graphics g)
	{
		int[] rect = DrawWindow(g, 210, 120, LT("メッセージ"), 8, 8, (selectButtons_ != null) ? 24 : 8, 0);
		if (text_ != null)
		{
			TextLayout.Draw(g, text_, rect[9], rect[6], rect[10], rect[11], Graphics.GetColorOfRGB(6, 6, 6), 0, 0);
		}
		if (selectButtons_ == null)
		{
			// Without buttons any tap closes it, as a message does.
			surface.GameView.AddTouch(2);
			return;
		}
		int y = GetBoxFooterY(rect[8]);
		int step = rect[10] / selectButtons_.Length;
		for (int i = 0; i < selectButtons_.Length; i++)
		{
			g.SetColor(30, 30, 30);
			int[] r = DrawCommand(g, selectButtons_[i], rect[9] + step * i + step / 2, y, 2, select_ == i, 6, select_ == i);
			surface.GameView.AddTouch(g, 2, r[0], r[1], r[2], r[3], 131072 | i, bririlin.unity.surface.TouchOption.Create(2));
		}
	}
    }
}
