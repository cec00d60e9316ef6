using System;

namespace bririlin.unity.util {
	/// <summary>
	/// An exception with a message for the log and one for the player's dialog.
	/// </summary>
	public class BririlinException : Exception {

		protected string displayMessage_;

		public string DisplayMessage {
			get { return displayMessage_; }
		}

		public BririlinException(string message, string displayMessage, Exception exception)
			: base(message, exception)
		{
			displayMessage_ = displayMessage;
		}
	}
}
