using System;

namespace bririlin.unity.util {
	/// <summary>
	/// A stored file that cannot be read back: wrong key or broken data.
	/// </summary>
	public class IllegalFileException : Exception {

		public IllegalFileException() : base("illegal file") {
		}

		public IllegalFileException(string message) : base(message) {
		}
	}
}
