namespace bririlin.unity.util {
	/// <summary>
	/// A key press or release handed to the surfaces' OnKeyDown / OnKeyUp.
	/// </summary>
	public class KeyEvent {
		public const int ACTION_DOWN = 0;
		public const int ACTION_UP = 1;

		private int action_;
		private int keyCode_;

		public KeyEvent(int action, int keyCode) {
			action_ = action;
			keyCode_ = keyCode;
		}

		public int GetAction() {
			return action_;
		}

		public int GetKeyCode() {
			return keyCode_;
		}
	}
}
