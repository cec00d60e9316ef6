using bririlin.unity.ui;

namespace bririlin.unity.util {
	/// <summary>
	/// What a form shows while it waits for the server.
	/// </summary>
	public class ConnectForm {

		/// <summary>
		/// Draws the connecting animation in the middle of the game screen, over a dimmed back.
		/// </summary>
		public static void DrawConnect(Graphics g) {
			R.Library.Kairolib.DrawConnectingAnim(g, true);
		}
	}
}
