using TapjoyUnity;

namespace system.tapjoy.ui
{
	/// <summary>
	/// The offer wall and movie ads through the Tapjoy SDK: a request's state, and the currency
	/// (medals) earned there and not yet taken into the game.
	/// </summary>
	public class Tapjoy
	{
		public enum OfferState
		{
			None,
			Requesting,
			Showing,
			// the request or the content failed
			Failed,
			// the content was shown and closed; currency may have been earned
			Currency,
		}

		private const string PLACEMENT_OFFERWALL = "offerwall";
		private const string PLACEMENT_MOVIE = "movie";
		private const string PLACEMENT_FREEMOVIE = "freemovie";

		private OfferState offerState_ = OfferState.None;
		private int balance_;

		protected Tapjoy()
		{
			TJPlacement.OnRequestSuccess += OnRequestSuccess;
			TJPlacement.OnRequestFailure += OnRequestFailure;
			TJPlacement.OnContentDismiss += OnContentDismiss;
			TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += OnBalance;
		}

		private void OnRequestSuccess(TJPlacement placement)
		{
			if (placement.IsContentAvailable())
			{
				offerState_ = OfferState.Showing;
				placement.ShowContent();
			}
			else
			{
				offerState_ = OfferState.Failed;
			}
		}

		private void OnRequestFailure(TJPlacement placement, string error)
		{
			offerState_ = OfferState.Failed;
		}

		// content closed: the balance is asked again for what was earned
		private void OnContentDismiss(TJPlacement placement)
		{
			offerState_ = OfferState.Currency;
			TapjoyUnity.Tapjoy.GetCurrencyBalance();
		}

		private void OnBalance(string currencyName, int balance)
		{
			balance_ = balance;
		}

		private void Request(string placementName)
		{
			offerState_ = OfferState.Requesting;
			TJPlacement.CreatePlacement(placementName).RequestContent();
		}

		public OfferState GetOfferState()
		{
			return offerState_;
		}

		public void ShowOffers()
		{
			Request(PLACEMENT_OFFERWALL);
		}

		public void ShowMovie()
		{
			Request(PLACEMENT_MOVIE);
		}

		public void ShowFreeMovie()
		{
			Request(PLACEMENT_FREEMOVIE);
		}

		/// <summary>
		/// Currency earned and not yet taken into the game.
		/// </summary>
		public int GetBalance()
		{
			return balance_;
		}

		/// <summary>
		/// Takes value out of the balance (after the game has given it).
		/// </summary>
		public void SubBalance(int value)
		{
			TapjoyUnity.Tapjoy.SpendCurrency(value);
			balance_ -= value;
		}
	}
}
