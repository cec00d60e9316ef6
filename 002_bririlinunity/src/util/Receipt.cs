using java.io;
using UnityPurchasing = UnityEngine.Purchasing;
using system.billing.util;

namespace bririlin.unity.util {
	/// <summary>
	/// A store receipt kept by the game: the product, its type, the store's receipt
	/// ({"Store", "TransactionID", "Payload"}), whether a consumable was used up and whether its
	/// payment was registered with the server. Saved with the billing data.
	/// </summary>
	public class Receipt {

		private string productId_;
		private UnityPurchasing.ProductType productType_;
		private string receipt_;
		private bool consume_;
		public bool paymentComplete_;

		private Receipt() {
		}

		/// <summary>
		/// The receipt of a purchased product; receipt null takes the product's own.
		/// </summary>
		public Receipt(UnityPurchasing.Product product, string receipt) {
			productId_ = product.definition.storeSpecificId;
			productType_ = product.definition.type;
			receipt_ = receipt ?? product.receipt;
		}

		/// <summary>
		/// "subs" for a subscription, else "inapp".
		/// </summary>
		public static string GetItemType(UnityPurchasing.Product product) {
			return product.definition.type == UnityPurchasing.ProductType.Subscription ? IabHelper.ITEM_TYPE_SUBS : IabHelper.ITEM_TYPE_INAPP;
		}

		public string GetProductID() {
			return productId_;
		}

		public UnityPurchasing.ProductType GetProductType() {
			return productType_;
		}

		/// <summary>
		/// The store's receipt as it came.
		/// </summary>
		public string GetReceipt() {
			return receipt_;
		}

		/// <summary>
		/// The receipt's payload: the purchase data ("json") and its "signature".
		/// </summary>
		public string GetJson() {
			return Json.ReadJSon(receipt_, "Payload");
		}

		/// <summary>
		/// The purchase data's order id, else the store's transaction id.
		/// </summary>
		public string GetOrderId() {
			string orderId = GetPurchase().GetOrderId();
			if (orderId.Length == 0) {
				orderId = Json.ReadJSon(receipt_, "TransactionID") ?? "";
			}
			return orderId;
		}

		public Purchase GetPurchase() {
			string json = GetJson();
			string itemType = productType_ == UnityPurchasing.ProductType.Subscription ? IabHelper.ITEM_TYPE_SUBS : IabHelper.ITEM_TYPE_INAPP;
			return new Purchase(itemType, json, Json.ReadJSon(json, "signature"));
		}

		/// <summary>
		/// A ticket product is one paid with money that the server must register (a payment product).
		/// </summary>
		public bool IsTicketProduct() {
			return global::system.billing.ui.StoreBase.IsPaymentProduct(productId_);
		}

		public bool IsConsume() {
			return consume_;
		}

		public void Consume() {
			consume_ = true;
		}

		/// <summary>
		/// Takes a newer purchase of the same product.
		/// </summary>
		public void Copy(Receipt receipt) {
			productId_ = receipt.productId_;
			productType_ = receipt.productType_;
			receipt_ = receipt.receipt_;
			consume_ = receipt.consume_;
			paymentComplete_ = receipt.paymentComplete_;
		}

		/// <summary>
		/// The purchase data when it tells a subscription's period (startTimeMillis,
		/// expiryTimeMillis), else null; with subscription, only for subscription products.
		/// </summary>
		public string VerificationReceipt(bool subscription) {
			if (subscription && productType_ != UnityPurchasing.ProductType.Subscription) {
				return null;
			}
			string data = Json.ReadJSon(GetJson(), "json");
			if (data == null || Json.ReadJSon(data, "expiryTimeMillis") == null) {
				return null;
			}
			return data;
		}

		public override bool Equals(object obj) {
			Receipt r = obj as Receipt;
			return r != null && r.productId_ == productId_ && r.receipt_ == receipt_;
		}

		public override int GetHashCode() {
			return (productId_ ?? "").GetHashCode() ^ (receipt_ ?? "").GetHashCode();
		}

		public void Save(OutputStream stream) {
			StreamUtil.WriteString(stream, productId_);
			StreamUtil.WriteInt(stream, (int)productType_);
			StreamUtil.WriteString(stream, receipt_ ?? "");
			StreamUtil.WriteBoolean(stream, consume_);
			StreamUtil.WriteBoolean(stream, paymentComplete_);
		}

		public static Receipt Load(InputStream stream) {
			Receipt receipt = new Receipt();
			receipt.productId_ = StreamUtil.ReadString(stream);
			receipt.productType_ = (UnityPurchasing.ProductType)StreamUtil.ReadInt(stream);
			receipt.receipt_ = StreamUtil.ReadString(stream);
			receipt.consume_ = StreamUtil.ReadBoolean(stream);
			receipt.paymentComplete_ = StreamUtil.ReadBoolean(stream);
			return receipt;
		}
	}
}
