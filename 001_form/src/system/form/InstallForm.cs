using bririlin.unity.system.lineup.ui;

namespace system.form
{
	/// <summary>
	/// The install offer: tells the player the maker's games they can install for a medal bonus
	/// (the lineup the server lists), then closes.
	/// </summary>
	public class InstallForm : global::form.MyFormBase
	{
		public const int FORMID_INSTALL = 908;

		// the offer of the medal shop
		public const int TYPE_LINEUP = 0;

		public int type_;
		private bool shown_;

		public InstallForm(int type) : base(FORMID_INSTALL)
		{
			type_ = type;
		}

		/// <summary>
		/// First shows the lineup in a dialog; closes when it comes back from it.
		/// </summary>
		public override bool Update()
		{
			if (shown_)
			{
				return Pop();
			}
			shown_ = true;
			LineupData[] lineups = global::system.lineup.MyLineup.GetInstance().GetLineups();
			if (lineups.Length == 0)
			{
				return Push(LT("今はご紹介できるアプリがありません"));
			}
			string text = "";
			for (int i = 0; i < lineups.Length; i++)
			{
				text += (i > 0 ? "\n\n" : "") + lineups[i].GetExplain();
			}
			return Push(text);
		}
	}
}
