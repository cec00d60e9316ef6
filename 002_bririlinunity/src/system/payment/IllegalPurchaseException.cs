using System;

namespace bririlin.unity.system.payment {
	/// <summary>
	/// The server refused a payment as illegal (a receipt that was used before or is forged).
	/// </summary>
	public class IllegalPurchaseException : Exception {

		public IllegalPurchaseException(string message)
			: base(message) {
		}
	}
}
