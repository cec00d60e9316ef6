namespace java.io {
	/// <summary>
	/// Java's EOFException: the stream ended before the expected bytes.
	/// </summary>
	public class EOFException : System.IO.IOException {
		public EOFException() {
		}

		public EOFException(string message) : base(message) {
		}
	}
}
