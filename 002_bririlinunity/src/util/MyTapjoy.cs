namespace bririlin.unity.util {
	/// <summary>
	/// The game's single offer-wall and movie-ad connection (system.tapjoy.ui.Tapjoy).
	/// </summary>
	public class MyTapjoy : global::system.tapjoy.ui.Tapjoy {

		private static MyTapjoy instance_;

		private MyTapjoy() {
		}

		public static MyTapjoy GetInstance() {
			if (instance_ == null) {
				instance_ = new MyTapjoy();
			}
			return instance_;
		}
	}
}
