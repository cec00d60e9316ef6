// Stands in for the game's native plug-in (the Android side: installed applications, ad
// tracking, device class). There is no Android here, so each call gives what a plain desktop
// device has.
namespace bririlin.unity.native {
	public class KairoPlugin {

		/// <summary>
		/// Whether the application of that package is installed (none are, beside this game).
		/// </summary>
		public static bool IsInstalledApplication(string packageName) {
			return false;
		}

		/// <summary>
		/// Whether the player limits ad tracking (no ad id exists here to limit).
		/// </summary>
		public static bool IsTapjoyRestriction() {
			return false;
		}

		/// <summary>
		/// Whether the device draws slowly, so heavy effects are cut (a desktop does not).
		/// </summary>
		public static bool IsWeakDrawDevice() {
			return false;
		}
	}
}
