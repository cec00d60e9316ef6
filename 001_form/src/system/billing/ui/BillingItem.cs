using bririlin.unity.util;

namespace system.billing.ui
{
	/// <summary>
	/// A product of the billing table. Row: [0] billing id, [1] flags (character i '1' sets bit i:
	/// 1 consumable, 4 not sold on this platform, 8 new), [2] product id
	/// ("type_value_..." e.g. "medal_24_case0"; a last part of digits is the number in a series,
	/// e.g. "gldwpn_on_case0_00"), [3] name, [4] explanation, [5] "1": the purchase is shown on
	/// a notice before it is given. State 1: bought (and not used up).
	/// </summary>
	public class BillingItem
	{
		public int id_;
		public SecureInt state_;
		// given to the player (for a product that stays, e.g. the ad removal)
		public bool provision_;

		private int flags_;
		private string productId_;
		private string name_;
		private string explain_;
		private bool notice_;
		private string price_ = "";
		private Purchase purchase_;

		public BillingItem(string[] row)
		{
			id_ = int.Parse(row[0]);
			for (int i = 0; i < row[1].Length; i++)
			{
				if (row[1][i] == '1')
				{
					flags_ |= 1 << i;
				}
			}
			productId_ = GetPlatformProductID(row[2]);
			name_ = row[3].TrimEnd('\0');
			explain_ = 4 < row.Length ? row[4].TrimEnd('\0') : "";
			notice_ = 5 < row.Length && row[5] == "1";
		}

		/// <summary>
		/// The store's product id on this platform: the table's ids are registered under the same
		/// id in every store (StoreBase registers one id for both), so it is the id itself.
		/// </summary>
		public static string GetPlatformProductID(string itemId)
		{
			return itemId;
		}

		public int GetId()
		{
			return id_;
		}

		public bool Check(int flag)
		{
			return (flags_ & flag) != 0;
		}

		public string GetProductId()
		{
			return productId_;
		}

		public string GetName()
		{
			return name_;
		}

		public string GetExplain()
		{
			return explain_;
		}

		public bool IsNotice()
		{
			return notice_;
		}

		/// <summary>
		/// The store's price text; "" while the store has not told it.
		/// </summary>
		public string GetPrice()
		{
			return price_;
		}

		public void SetPrice(string price)
		{
			price_ = price ?? "";
		}

		/// <summary>
		/// What the product gives: the product id's first part ("medal", "ad", "gldwpn").
		/// </summary>
		public string GetProvisionType()
		{
			return productId_.Split('_')[0];
		}

		/// <summary>
		/// How much it gives: the product id's second part when it is a number ("medal_24_..."
		/// gives 24), else 1.
		/// </summary>
		public int GetProvisionValue()
		{
			string[] parts = productId_.Split('_');
			int value;
			return parts.Length > 1 && int.TryParse(parts[1], out value) ? value : 1;
		}

		/// <summary>
		/// The series a product belongs to: its id without the series number.
		/// </summary>
		public string GetSeriesName()
		{
			int number = GetSeriesNumber();
			return number == -1 ? productId_ : productId_.Substring(0, productId_.LastIndexOf('_'));
		}

		/// <summary>
		/// The number in its series (the id's last part when it is digits after the case part),
		/// -1 when it is in no series.
		/// </summary>
		public int GetSeriesNumber()
		{
			string[] parts = productId_.Split('_');
			int number;
			if (parts.Length > 3 && int.TryParse(parts[parts.Length - 1], out number))
			{
				return number;
			}
			return -1;
		}

		public int GetState()
		{
			return (int)state_;
		}

		public void SetState(int state)
		{
			state_ = state;
		}

		/// <summary>
		/// Whether the product is given to the player; with check, also whether it is bought.
		/// </summary>
		public bool CheckProvision(bool check)
		{
			return provision_ && (!check || GetState() == 1);
		}

		public Purchase GetPurchase()
		{
			return purchase_;
		}

		public void SetPurchase(Purchase purchase)
		{
			purchase_ = purchase;
		}
	}
}
