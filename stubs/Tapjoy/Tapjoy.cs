// Stand-in for the Tapjoy SDK (namespace TapjoyUnity): offer walls, movie ads, the virtual
// currency and purchase tracking. There is no Tapjoy service here: the SDK never connects, a
// placement's content request fails, no currency is ever earned, and tracked purchases are only
// written to the log.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		/// <summary>Answers GetCurrencyBalance: currency name, balance.</summary>
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		/// <summary>Answers GetCurrencyBalance when no balance can be had.</summary>
		public static event Action<string> OnGetCurrencyBalanceResponseFailure;

		public static bool IsConnected()
		{
			return false;
		}

		/// <summary>
		/// Not connected: the balance request fails.
		/// </summary>
		public static void GetCurrencyBalance()
		{
			Action<string> failure = OnGetCurrencyBalanceResponseFailure;
			if (failure != null)
			{
				failure("not connected");
			}
		}

		/// <summary>
		/// Nothing was earned, so nothing is spent.
		/// </summary>
		public static void SpendCurrency(int amount)
		{
			UnityEngine.Debug.Log("Tapjoy: not connected, cannot spend " + amount);
		}

		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
		{
			UnityEngine.Debug.Log("Tapjoy: track purchase " + productId + " " + productPrice + " " + currencyCode);
		}

		public static void TrackPurchaseInGooglePlayStore(string skuDetails, string purchaseData, string dataSignature, string campaignId)
		{
			UnityEngine.Debug.Log("Tapjoy: track Google Play purchase " + skuDetails);
		}
	}

	/// <summary>
	/// A place in the game where Tapjoy content (offer wall, movie) is shown.
	/// </summary>
	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentDismiss;

		private readonly string name_;

		private TJPlacement(string name)
		{
			name_ = name;
		}

		public static TJPlacement CreatePlacement(string name)
		{
			return new TJPlacement(name);
		}

		public string GetName()
		{
			return name_;
		}

		/// <summary>
		/// No Tapjoy service answers: the request fails.
		/// </summary>
		public void RequestContent()
		{
			Action<TJPlacement, string> failure = OnRequestFailure;
			if (failure != null)
			{
				failure(this, "no Tapjoy service");
			}
		}

		public bool IsContentAvailable()
		{
			return false;
		}

		/// <summary>
		/// There is no content to show; it is dismissed at once.
		/// </summary>
		public void ShowContent()
		{
			Action<TJPlacement> dismiss = OnContentDismiss;
			if (dismiss != null)
			{
				dismiss(this);
			}
		}
	}
}
