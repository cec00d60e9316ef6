using System.Net;

namespace bririlin.unity.util {
	/// <summary>
	/// Form encoding of a text (UTF-8, a space as "+"), as Java's URLEncoder.
	/// </summary>
	public class URLEncoder {

		public static string Encode(string s) {
			return s == null ? "" : WebUtility.UrlEncode(s);
		}
	}
}
