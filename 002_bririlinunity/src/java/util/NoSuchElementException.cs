namespace java.util {
	/// <summary>
	/// Java's NoSuchElementException: the first or last element of an empty Vector.
	/// </summary>
	public class NoSuchElementException : System.Exception {
		public NoSuchElementException() : base("Vector is empty") {
		}
	}
}
