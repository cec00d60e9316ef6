namespace java.lang {
	/// <summary>
	/// Java's ArrayIndexOutOfBoundsException: an index outside an array or a Vector.
	/// </summary>
	public class ArrayIndexOutOfBoundsException : System.Exception {
		public ArrayIndexOutOfBoundsException(string message) : base(message) {
		}
	}
}
