using System;
using System.Collections.Generic;
using java.io;
using bririlin.unity.io;
using bririlin.unity.util;

namespace system.billing.ui
{
	/// <summary>
	/// The game's products over the store (StoreBase): the billing table's items with their
	/// state, purchases, the history, and the tasks that give or take back what was bought.
	/// The game's subclass (system.billing.MyBilling) holds the only instance and says how each
	/// task is given. Item states, the history and the store's receipts are kept in the
	/// application's preferences.
	/// </summary>
	public class BillingManager : StoreBase
	{
		private const string PREF_ITEM = "BILLING_ITEM_";
		private const string PREF_LOG = "BILLING_LOG";
		private const string PREF_RECEIPTS = "BILLING_RECEIPTS";

		internal static BillingManager instance_;

		public static SecureString BASE64_PUBLIC_KEY;

		private BillingItem[] items_ = new BillingItem[0];
		private List<ApplyTask> applyTasks_ = new List<ApplyTask>();
		private java.util.Vector purchaseLog_ = new java.util.Vector();
		// a purchase flow is running
		private bool purchasing_;

		/// <summary>
		/// The game's billing (made on first use).
		/// </summary>
		public static BillingManager GetInstance()
		{
			return instance_ ?? global::system.billing.MyBilling.GetInstance();
		}

		/// <summary>
		/// Makes the items of the billing table (with their kept state) and registers them with
		/// the store.
		/// </summary>
		public override void Init(string[][] data, string paymentProduct, params string[] subscription)
		{
			BillingItem[] items = new BillingItem[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				items[i] = new BillingItem(data[i]);
				int kept = PlayerPrefs.GetInt(PREF_ITEM + items[i].id_, 0);
				items[i].SetState(kept & 1);
				items[i].provision_ = (kept & 2) != 0;
			}
			items_ = items;
			purchaseLog_ = new java.util.Vector();
			foreach (string line in PlayerPrefs.GetString(PREF_LOG, "").Split('\n'))
			{
				PurchaseRecord record = PurchaseRecord.Deserialize(line);
				if (record != null)
				{
					purchaseLog_.AddElement(record);
				}
			}
			base.Init(data, paymentProduct, subscription);
			string receipts = PlayerPrefs.GetString(PREF_RECEIPTS, "");
			if (receipts.Length > 0)
			{
				Load(new ByteArrayInputStream(Base64.Decode(receipts)));
			}
		}

		// keeps the items' state, the history and the receipts
		private void SaveBilling()
		{
			foreach (BillingItem item in items_)
			{
				PlayerPrefs.SetInt(PREF_ITEM + item.id_, item.GetState() | (item.provision_ ? 2 : 0));
			}
			string log = "";
			for (int i = 0; i < purchaseLog_.Size(); i++)
			{
				log += (i > 0 ? "\n" : "") + ((PurchaseRecord)purchaseLog_.ElementAt(i)).Serialize();
			}
			PlayerPrefs.SetString(PREF_LOG, log);
			ByteArrayOutputStream stream = new ByteArrayOutputStream();
			Save(stream);
			PlayerPrefs.SetString(PREF_RECEIPTS, Base64.Encode(stream.ToByteArray()));
			PlayerPrefs.Save();
		}

		public override BillingItem[] GetItems()
		{
			return items_;
		}

		/// <summary>
		/// The item of this billing id, or null.
		/// </summary>
		public BillingItem GetItem(int id)
		{
			foreach (BillingItem item in items_)
			{
				if (item.id_ == id)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// The items sold on this platform.
		/// </summary>
		public BillingItem[] GetSales()
		{
			List<BillingItem> sales = new List<BillingItem>();
			foreach (BillingItem item in items_)
			{
				if (!item.Check(4))
				{
					sales.Add(item);
				}
			}
			return sales.ToArray();
		}

		/// <summary>
		/// The purchases made (PurchaseRecord), oldest first.
		/// </summary>
		public java.util.Vector GetPurchaseLog()
		{
			return purchaseLog_;
		}

		/// <summary>
		/// Asks the store for the items' prices and what is owned: a product that stays (not
		/// consumable) and is owned becomes bought and is given; one bought before and no longer
		/// owned (an ended subscription) is taken back.
		/// </summary>
		public void UpdateBillingItems(bool querySkuDetails)
		{
			if (!IsInitialized())
			{
				throw new Exception("the store is not ready");
			}
			List<string> skus = new List<string>();
			foreach (BillingItem item in GetSales())
			{
				skus.Add(item.GetProductId());
			}
			Inventory inventory = QueryInventory(querySkuDetails, skus, true);
			foreach (BillingItem item in GetSales())
			{
				SkuDetails details = inventory.GetSkuDetails(item.GetProductId());
				if (details != null)
				{
					item.SetPrice(details.GetPrice());
				}
				if (item.Check(1))
				{
					continue;
				}
				Purchase purchase = inventory.GetPurchase(item.GetProductId());
				if (purchase != null)
				{
					item.SetPurchase(purchase);
					if (item.GetState() == 0)
					{
						item.SetState(1);
						AddApplyTask(new ApplyTask(item, ApplyTask.TYPE_APPLY), true);
					}
				}
				else if (item.GetState() == 1)
				{
					item.SetPurchase(null);
					item.SetState(0);
					AddApplyTask(new ApplyTask(item, ApplyTask.TYPE_CANCEL), true);
				}
			}
			SaveBilling();
		}

		/// <summary>
		/// Buys the item at the store and, when it was paid, gives it (a payment product is first
		/// registered with the server). False when nothing was bought.
		/// </summary>
		public bool LaunchPurchaseFlow(BillingItem item)
		{
			Purchase purchase;
			purchasing_ = true;
			try
			{
				purchase = LaunchPurchaseFlow(item.GetProductId());
			}
			finally
			{
				purchasing_ = false;
			}
			if (purchase == null)
			{
				return false;
			}
			if (IsPaymentProduct(item.GetProvisionType()))
			{
				ProcessIncompletePayment(item, purchase);
				return IsCompletePayment(purchase);
			}
			item.SetPurchase(purchase);
			Purchase(item);
			UpdateApplyTask(true);
			return true;
		}

		/// <summary>
		/// Records a paid purchase: the history, the state (a product that stays is bought), and
		/// the task that gives it.
		/// </summary>
		public void Purchase(BillingItem item)
		{
			Purchase purchase = item.GetPurchase();
			purchaseLog_.AddElement(new PurchaseRecord(item.GetProductId(), purchase == null ? "" : purchase.GetOrderId(), ClockTime.GetTime()));
			if (!item.Check(1))
			{
				item.SetState(1);
			}
			AddApplyTask(new ApplyTask(item, ApplyTask.TYPE_APPLY), true);
			SaveBilling();
		}

		/// <summary>
		/// Adds a task: at the end, or (last false) before the others.
		/// </summary>
		public void AddApplyTask(ApplyTask task, bool last)
		{
			lock (applyTasks_)
			{
				if (last)
				{
					applyTasks_.Add(task);
				}
				else
				{
					applyTasks_.Insert(0, task);
				}
			}
		}

		/// <summary>
		/// Runs the waiting tasks in order (execute), or leaves them waiting; a task that cannot
		/// run yet stays for the next call.
		/// </summary>
		public void UpdateApplyTask(bool execute)
		{
			if (!execute)
			{
				return;
			}
			while (true)
			{
				ApplyTask task;
				lock (applyTasks_)
				{
					if (applyTasks_.Count == 0)
					{
						return;
					}
					task = applyTasks_[0];
					applyTasks_.RemoveAt(0);
				}
				if (!ExecuteApplyTask(task))
				{
					AddApplyTask(task, false);
					return;
				}
			}
		}

		/// <summary>
		/// Gives (type 0) or takes back (type 1) the task's item; true when done.
		/// </summary>
		public virtual bool ExecuteApplyTask(ApplyTask task)
		{
			if (task.type_ == ApplyTask.TYPE_CANCEL)
			{
				Cancel(task);
			}
			else
			{
				Provisioning(task);
			}
			return true;
		}

		/// <summary>
		/// The item is now given to the player.
		/// </summary>
		public virtual void Provisioning(ApplyTask task)
		{
			if (task.item_ != null)
			{
				task.item_.provision_ = true;
				SaveBilling();
			}
		}

		/// <summary>
		/// The item is taken back: no longer given nor bought.
		/// </summary>
		public virtual void Cancel(ApplyTask task)
		{
			if (task.item_ != null)
			{
				task.item_.provision_ = false;
				task.item_.SetState(0);
				task.item_.SetPurchase(null);
				SaveBilling();
			}
		}

		/// <summary>
		/// Whether the player is busy (here: a purchase flow is running), so notices wait.
		/// </summary>
		public virtual bool CheckPlayingGame()
		{
			return purchasing_;
		}
	}
}
