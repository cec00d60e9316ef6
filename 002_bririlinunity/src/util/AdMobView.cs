using UnityEngine;
using bririlin.common.cfg;

namespace bririlin.unity.util {
	/// <summary>
	/// The native AdMob banner view.
	/// </summary>
	public class AdMobView {

		private const string PLUGIN_CLASS = "jp.bririlin.admob.AdMobView";

		/// <summary>
		/// The height the banner takes on screen; 0 while ads are off or no banner is shown.
		/// </summary>
		public static int GetAdHeight() {
			if (!Config.ADMOB_ENABLE) {
				return 0;
			}
			using (AndroidJavaClass view = new AndroidJavaClass(PLUGIN_CLASS)) {
				return view.CallStatic<int>("getAdHeight");
			}
		}
	}
}
