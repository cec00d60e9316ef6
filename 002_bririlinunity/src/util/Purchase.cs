namespace bririlin.unity.util {
	/// <summary>
	/// One purchase as the store reports it: the item type ("inapp"/"subs"), the purchase data
	/// JSON (orderId, productId, purchaseTime, purchaseToken; or a receipt payload holding it as
	/// "json") and its signature.
	/// </summary>
	public class Purchase {

		private string itemType_;
		private string originalJson_;
		private string signature_;
		private string orderId_;
		private string sku_;
		private long purchaseTime_;
		private string token_;

		public Purchase(string itemType, string json, string signature) {
			itemType_ = itemType;
			originalJson_ = json;
			signature_ = signature;
			// a receipt payload holds the purchase data as "json"
			string data = Json.ReadJSon(json, "json") ?? json;
			orderId_ = Json.ReadJSon(data, "orderId") ?? "";
			sku_ = Json.ReadJSon(data, "productId") ?? "";
			token_ = Json.ReadJSon(data, "purchaseToken") ?? "";
			long time;
			purchaseTime_ = long.TryParse(Json.ReadJSon(data, "purchaseTime"), out time) ? time : 0L;
		}

		public string GetItemType() {
			return itemType_;
		}

		public string GetOrderId() {
			return orderId_;
		}

		public string GetSku() {
			return sku_;
		}

		/// <summary>
		/// When it was bought (milliseconds), 0 when the store did not tell.
		/// </summary>
		public long GetPurchaseTime() {
			return purchaseTime_;
		}

		public string GetToken() {
			return token_;
		}

		public string GetOriginalJson() {
			return originalJson_;
		}

		public string GetSignature() {
			return signature_;
		}
	}
}
