namespace bririlin.unity.util {
	/// <summary>
	/// A bonus earned by installing a recommended game: its id and the medals it gives.
	/// </summary>
	public class BonusItem {

		private string id_;
		private int bonusValue_;

		public BonusItem(string id, int bonusValue) {
			id_ = id;
			bonusValue_ = bonusValue;
		}

		public string GetId() {
			return id_;
		}

		public int GetBonusValue() {
			return bonusValue_;
		}
	}
}
