using bririlin.unity.form;
using bririlin.unity.ui;

namespace bririlin.unity.util
{
	/// <summary>
	/// The debug screen that a debug build opens over the game: it shows the frame counts and the
	/// forms on the stack; the back key closes it.
	/// </summary>
	public class DebugForm : FormBase
	{
		public const int FORM_ID = 9;

		/// <summary>Whether the game's surfaces (emblem surfaces) are drawn as surfaces.</summary>
		public const bool SURFACE_ENABLE = false;

		public DebugForm() : base(FORM_ID)
		{
		}

		public override void Draw(Graphics g)
		{
			IApplication app = IApplication.GetCurrentApp();
			FormManagerBase formManager = app.GetFormManager();
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, app.GetWidth(), app.GetHeight());
			g.SetColor(255, 255, 255);
			g.DrawString("frames " + app.GetTotalFrames() + "  fps " + formManager.GetFps(), 4, 4);
			for (int i = 0; i < formManager.GetFormsNum(); i++)
			{
				g.DrawString(formManager.GetForm(i).ToString(), 4, 24 + i * 16);
			}
		}
	}
}
