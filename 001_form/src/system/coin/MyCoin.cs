using System.Collections.Generic;
using bririlin.unity.io;
using bririlin.unity.util;
using system.billing.ui;
using system.coin.ui;

namespace system.coin
{
	/// <summary>
	/// The game's coin (medal) wallet, shared by every save slot: the coin lots added (each with
	/// the billing item that brought it) and a log of every addition. It is kept in the
	/// application's preferences, so it stays when a slot is loaded or another is chosen.
	/// </summary>
	public class MyCoin
	{
		private const string PREF_COINS = "COIN_LIST";
		private const string PREF_LOG = "COIN_LOG";

		// coins never expire
		private const int EXPIRE_DAYS = -1;

		private static MyCoin instance_;

		// the most coins the wallet holds; -1: no limit
		public int COIN_MAX = 9999999;

		private List<CoinSet> coins_;
		private List<CoinSet> log_;

		private MyCoin()
		{
			coins_ = Load(PREF_COINS);
			log_ = Load(PREF_LOG);
		}

		public static MyCoin GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyCoin();
			}
			return instance_;
		}

		private static List<CoinSet> Load(string key)
		{
			List<CoinSet> list = new List<CoinSet>();
			foreach (string text in PlayerPrefs.GetString(key, "").Split(';'))
			{
				CoinSet set = CoinSet.Parse(text);
				if (set != null)
				{
					list.Add(set);
				}
			}
			return list;
		}

		private static void Save(string key, List<CoinSet> list)
		{
			PlayerPrefs.SetString(key, string.Join(";", list));
		}

		/// <summary>
		/// All the coins held.
		/// </summary>
		public int GetCoin()
		{
			int sum = 0;
			foreach (CoinSet set in coins_)
			{
				sum += (int)set.Num;
			}
			return sum;
		}

		/// <summary>
		/// Adds coins that item brought (null: not bought), as many as COIN_MAX leaves room for;
		/// gives how many were added.
		/// </summary>
		public int AddCoin(int num, BillingItem item)
		{
			if (COIN_MAX != -1)
			{
				num = System.Math.Min(num, COIN_MAX - GetCoin());
			}
			if (num <= 0)
			{
				return 0;
			}
			CoinSet set = new CoinSet(item == null ? -1 : item.id_, num, ClockTime.GetTime());
			coins_.Add(set);
			log_.Add(new CoinSet((int)set.ItemId, num, set.Time));
			Save(PREF_COINS, coins_);
			Save(PREF_LOG, log_);
			PlayerPrefs.Save();
			return num;
		}

		/// <summary>
		/// The coin lots held, oldest first.
		/// </summary>
		public List<CoinSet> GetCoinList()
		{
			return coins_;
		}

		/// <summary>
		/// Every addition made, oldest first.
		/// </summary>
		public List<CoinSet> GetLog()
		{
			return log_;
		}

		/// <summary>
		/// How many days bought coins stay valid; -1: they never expire.
		/// </summary>
		public int GetExpireDays()
		{
			return EXPIRE_DAYS;
		}
	}
}
