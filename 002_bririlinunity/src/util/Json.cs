using System.Text.Json;
using UnityEngine.Purchasing;

namespace bririlin.unity.util {
	/// <summary>
	/// Reading the store's JSON: a key's value, and the parts of a purchase receipt
	/// ({"Store", "TransactionID", "Payload": "{\"json\": purchase data, \"signature\", \"skuDetails\"}"}).
	/// </summary>
	public class Json {

		/// <summary>
		/// The value of key at the top of json as text (a string unquoted, anything else as
		/// written), or null when json cannot be read or has no such key.
		/// </summary>
		public static string ReadJSon(string json, string key) {
			if (json == null || key == null) {
				return null;
			}
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) {
					JsonElement value;
					if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty(key, out value)) {
						return null;
					}
					if (value.ValueKind == JsonValueKind.String) {
						return value.GetString();
					}
					if (value.ValueKind == JsonValueKind.Null) {
						return null;
					}
					return value.GetRawText();
				}
			} catch (JsonException) {
				return null;
			}
		}

		/// <summary>
		/// The payload of the product's receipt: the purchase data ("json") with its "signature".
		/// </summary>
		public static string AdjustJson(Product product) {
			if (product == null || product.receipt == null) {
				return null;
			}
			return ReadJSon(product.receipt, "Payload");
		}

		/// <summary>
		/// The store's details of the product ("skuDetails" of the receipt's payload).
		/// </summary>
		public static string GetDetailJson(Product product) {
			return ReadJSon(AdjustJson(product), "skuDetails");
		}

		/// <summary>
		/// {sku, purchase data, signature} of a receipt, for the purchase tracking call; the sku
		/// is the purchase data's productId, or the id of the product holding this receipt.
		/// </summary>
		public static string[] GetSendTapJoy(string receipt, Product[] products) {
			string payload = ReadJSon(receipt, "Payload");
			string purchase = ReadJSon(payload, "json");
			string signature = ReadJSon(payload, "signature");
			string sku = ReadJSon(purchase, "productId");
			if (sku == null && products != null) {
				foreach (Product product in products) {
					if (product != null && product.receipt == receipt) {
						sku = product.definition.storeSpecificId;
						break;
					}
				}
			}
			return new string[] { sku, purchase, signature };
		}
	}
}
