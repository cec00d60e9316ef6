using System.Collections;
using bririlin.unity.panel;
using bririlin.unity.ui;
using dalviren.panel;

namespace system.panel
{
	/// <summary>
	/// The text-entry panel of the game's service forms (names, ids, codes): a label, the text to
	/// start from, the longest text, the input mode and the name of the item asked for (said
	/// when nothing was entered). The answer comes to the Show callback (null: backed out).
	/// </summary>
	public class InputPanel
	{
		private string label_;
		private string text_;
		private int maxLength_;
		private int inputMode_;
		private string itemName_;

		public InputPanel(string label, string text, int maxLength, int inputMode, string itemName)
		{
			label_ = label;
			text_ = text ?? "";
			maxLength_ = maxLength;
			inputMode_ = inputMode;
			itemName_ = itemName;
		}

		public void SetItemName(string itemName)
		{
			itemName_ = itemName;
		}

		/// <summary>
		/// Opens the panel over the canvas; onFinish gets the text entered. The native panel
		/// answers later, so it is looked at each frame until the entry is done (an entry the
		/// panel refuses opens it again).
		/// </summary>
		public void Show(Canvas canvas, MainPanel.OnFinishMethod onFinish)
		{
			MainPanel panel = new MainPanel(label_, text_, maxLength_, inputMode_, itemName_);
			bool[] finished = new bool[1];
			panel.Show(canvas, delegate(string result)
			{
				finished[0] = true;
				onFinish(result);
			});
			IApplication.GetCurrentApp().StartCoroutine(WaitAnswer(panel, finished));
		}

		private static IEnumerator WaitAnswer(FepPanel panel, bool[] finished)
		{
			while (!finished[0])
			{
				yield return null;
				panel.Update();
			}
		}
	}
}
