namespace bririlin.unity.util {
	/// <summary>
	/// What the store tells of a product (its "skuDetails" JSON): id, price text, title.
	/// </summary>
	public class SkuDetails {

		private string json_;
		private string sku_;
		private string price_;
		private string title_;

		public SkuDetails(string json) {
			json_ = json;
			sku_ = Json.ReadJSon(json, "productId") ?? "";
			price_ = Json.ReadJSon(json, "price") ?? "";
			title_ = Json.ReadJSon(json, "title") ?? "";
		}

		public string GetSku() {
			return sku_;
		}

		public string GetPrice() {
			return price_;
		}

		public string GetTitle() {
			return title_;
		}

		public override string ToString() {
			return "SkuDetails:" + json_;
		}
	}
}
