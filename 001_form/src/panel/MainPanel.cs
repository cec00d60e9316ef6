/*
 * Thin subclass of dalviren.panel.MainPanel that passes 2 and null as the base's last two
 * constructor arguments and defaults the length to 14. Both Show overrides only forward to the
 * base.
 */
using bririlin.unity.ui;
namespace panel
{
	public class MainPanel : dalviren.panel.MainPanel
	{
		public MainPanel()
		{
		}
		public MainPanel(string label, string defaultText) : base(label, defaultText, 14, 2, null)
		{
		}
		public MainPanel(string label, string defaultText, int maxLength) : base(label, defaultText, maxLength, 2, null)
		{
		}
		public override string Show(Canvas canvas)
		{
			return base.Show(canvas);
		}
		public override void Show(Canvas canvas, dalviren.panel.MainPanel.OnFinishMethod onFinishMethod)
		{
			base.Show(canvas, onFinishMethod);
		}
	}
}
