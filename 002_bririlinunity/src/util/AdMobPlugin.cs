using UnityEngine;

namespace bririlin.unity.util {
	/// <summary>
	/// The calls to the native AdMob plug-in for full-screen (interstitial) ads. An ad is a Java
	/// object the plug-in makes; its state is InterstitialAd.State's number.
	/// </summary>
	public class AdMobPlugin {

		private const string PLUGIN_CLASS = "jp.bririlin.admob.AdMobPlugin";

		/// <summary>
		/// Starts loading an ad; null when the plug-in made none.
		/// </summary>
		public static AndroidJavaObject LoadInterstitialAd(string adUnitId) {
			using (AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS)) {
				return plugin.CallStatic<AndroidJavaObject>("loadInterstitialAd", adUnitId);
			}
		}

		public static void ShowInterstitialAd(AndroidJavaObject ad) {
			ad.Call("show");
		}

		public static int GetInterstitialAdState(AndroidJavaObject ad) {
			return ad.Call<int>("getState");
		}
	}
}
