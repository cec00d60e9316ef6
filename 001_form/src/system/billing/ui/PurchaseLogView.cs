using bririlin.unity.ui;
using bririlin.unity.util;

namespace system.billing.ui
{
	/// <summary>
	/// Shows a purchase list (the history, or what is owned now) in a dialog.
	/// </summary>
	public class PurchaseLogView
	{
		private string title_;
		private string text_ = "";

		public PurchaseLogView(string title)
		{
			title_ = title;
		}

		/// <summary>
		/// The list's text; with no entries, a line telling so (history: nothing was bought;
		/// else: nothing is owned).
		/// </summary>
		public void SetLog(int count, string log, bool history)
		{
			if (count <= 0)
			{
				text_ = history ? Language.LT("購入履歴はありません") : Language.LT("購入中の商品はありません");
			}
			else
			{
				text_ = log;
			}
		}

		/// <summary>
		/// Shows the dialog and waits until it is closed.
		/// </summary>
		public void Show()
		{
			Dialog dialog = new Dialog(Dialog.TYPE_INFO, title_);
			dialog.SetText(text_);
			dialog.Show();
		}
	}
}
