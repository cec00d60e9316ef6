using bririlin.unity.ui;
using bririlin.unity.surface;

namespace bririlin.unity.util {
	/// <summary>
	/// The surface that keeps the banner's place on screen; the banner itself is the native ad
	/// view laid over it (AdMobView).
	/// </summary>
	public class GameBanner : SurfaceBase {

		internal static GameBanner instance_;

		private GameBanner() {
			SetScaleRatio(IApplication.GetCurrentApp().GetScaleRatio(false));
		}

		public static GameBanner GetInstance() {
			if (instance_ == null) {
				instance_ = new GameBanner();
			}
			return instance_;
		}

		public override bool IsGameSurface() {
			return false;
		}

		public override void RotateClear() {
			// nothing is kept across a rotation
		}

		protected override void OnTouchEvent(TouchEvent evt) {
			// touches on the banner go to the native ad view
		}

		/// <summary>
		/// Blacks out the banner's place while it has one.
		/// </summary>
		public override void Draw(Graphics g) {
			if (GetWidth() <= 0 || GetHeight() <= 0) {
				return;
			}
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, GetWidth(), GetHeight());
		}
	}
}
