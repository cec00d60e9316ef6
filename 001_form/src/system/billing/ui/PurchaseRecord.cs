using bririlin.unity.util;

namespace system.billing.ui
{
	/// <summary>
	/// One line of the purchase history: what was bought, its order id and when.
	/// </summary>
	public class PurchaseRecord
	{
		private string productId_;
		private string orderId_;
		private long time_;

		public PurchaseRecord(string productId, string orderId, long time)
		{
			productId_ = productId;
			orderId_ = orderId ?? "";
			time_ = time;
		}

		/// <summary>
		/// "productId\torderId\ttime", as the history is kept.
		/// </summary>
		public string Serialize()
		{
			return productId_ + "\t" + orderId_ + "\t" + time_;
		}

		/// <summary>
		/// The record Serialize wrote, or null when text is not one.
		/// </summary>
		public static PurchaseRecord Deserialize(string text)
		{
			string[] v = text.Split('\t');
			long time;
			if (v.Length != 3 || !long.TryParse(v[2], out time))
			{
				return null;
			}
			return new PurchaseRecord(v[0], v[1], time);
		}

		/// <summary>
		/// The record as the history view shows it: date, product, order id.
		/// </summary>
		public override string ToString()
		{
			return StoreBase.GetRealTimeStr(time_) + "\n" + productId_ + "\n" + orderId_;
		}
	}
}
