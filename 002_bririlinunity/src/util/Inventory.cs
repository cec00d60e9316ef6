using System.Collections.Generic;

namespace bririlin.unity.util {
	/// <summary>
	/// The answer of a store query: the purchases owned and the products' details, by product id.
	/// </summary>
	public class Inventory {

		private Dictionary<string, Purchase> purchases_ = new Dictionary<string, Purchase>();
		private Dictionary<string, SkuDetails> skus_ = new Dictionary<string, SkuDetails>();

		public void AddPurchase(Purchase purchase) {
			purchases_[purchase.GetSku()] = purchase;
		}

		public void AddSkuDetails(SkuDetails details) {
			skus_[details.GetSku()] = details;
		}

		/// <summary>
		/// The purchase of the product, or null when it is not owned.
		/// </summary>
		public Purchase GetPurchase(string sku) {
			Purchase purchase;
			return purchases_.TryGetValue(sku, out purchase) ? purchase : null;
		}

		public bool HasPurchase(string sku) {
			return purchases_.ContainsKey(sku);
		}

		/// <summary>
		/// The product's details, or null when the store did not tell them.
		/// </summary>
		public SkuDetails GetSkuDetails(string sku) {
			SkuDetails details;
			return skus_.TryGetValue(sku, out details) ? details : null;
		}
	}
}
