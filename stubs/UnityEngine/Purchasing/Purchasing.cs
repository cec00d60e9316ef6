// Stand-in for Unity IAP (UnityEngine.Purchasing), the app stores' in-app purchase service.
// There is no store here: initialising registers the catalogue as it was built (no prices are
// known, nothing is owned, no receipts), every purchase ends unpaid (OnPurchaseFailed with
// PaymentDeclined), and a restore finds nothing to restore.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription,
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending,
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown,
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown,
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(Product product, string payload);
	}

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IStoreConfiguration
	{
	}

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule instance_ = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return instance_;
		}
	}

	/// <summary>
	/// A product's ID in each store: store name to store-specific ID.
	/// </summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> ids_ = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
			{
				ids_[store] = id;
			}
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
		{
			return ids_.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ids_.GetEnumerator();
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	/// <summary>
	/// What the store tells of a product; no store answered here, so there is no price.
	/// </summary>
	public class ProductMetadata
	{
		public decimal localizedPrice { get; private set; }
		public string isoCurrencyCode { get; private set; } = "";
		public string localizedPriceString { get; private set; } = "";
		public string localizedTitle { get; private set; } = "";
		public string localizedDescription { get; private set; } = "";
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		public string receipt { get; private set; }
		public string transactionID { get; private set; }

		public bool hasReceipt
		{
			get { return receipt != null; }
		}

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata();
			availableToPurchase = true;
		}
	}

	public class ProductCollection
	{
		private readonly Product[] all_;

		internal ProductCollection(Product[] all)
		{
			all_ = all;
		}

		public Product[] all
		{
			get { return all_; }
		}

		/// <summary>
		/// The product with this ID (or store-specific ID), or null.
		/// </summary>
		public Product WithID(string id)
		{
			foreach (Product p in all_)
			{
				if (p.definition.id == id || p.definition.storeSpecificId == id)
				{
					return p;
				}
			}
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products_ = new List<ProductDefinition>();
		private readonly GooglePlayConfiguration googlePlay_ = new GooglePlayConfiguration();

		private ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			return googlePlay_ is T t ? t : default(T);
		}

		/// <summary>
		/// Adds a product; its store-specific ID is the one given for Google Play, else its ID.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId = id;
			foreach (KeyValuePair<string, string> e in storeIDs)
			{
				if (e.Key == "GooglePlay")
				{
					storeId = e.Value;
				}
			}
			products_.Add(new ProductDefinition(id, storeId, type));
			return this;
		}

		private class GooglePlayConfiguration : IGooglePlayConfiguration
		{
			internal string publicKey_;

			public void SetPublicKey(string key)
			{
				publicKey_ = key;
			}
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Registers the catalogue and tells the listener the store is ready.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = new List<Product>();
			foreach (ProductDefinition d in builder.products_)
			{
				products.Add(new Product(d));
			}
			Store store = new Store(listener, new ProductCollection(products.ToArray()));
			listener.OnInitialized(store, store);
		}

		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener listener_;

			public ProductCollection products { get; private set; }

			internal Store(IStoreListener listener, ProductCollection products)
			{
				listener_ = listener;
				this.products = products;
			}

			public void InitiatePurchase(Product product)
			{
				InitiatePurchase(product, null);
			}

			/// <summary>
			/// No payment can be made here: the purchase ends unpaid.
			/// </summary>
			public void InitiatePurchase(Product product, string payload)
			{
				listener_.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return this is T t ? t : default(T);
			}

			/// <summary>
			/// Nothing was ever bought here, so the restore succeeds with no purchases.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback)
			{
				callback(true);
			}
		}
	}
}
