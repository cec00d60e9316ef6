/*
 * Computes the MD5 digest of a byte array and returns it as a hexadecimal string.
 */
using System.Security.Cryptography;
using java.lang;

namespace bririlin.unity.util {
	/// <summary>
	/// MD5。
	/// </summary>
	public class MD5
	{

		/// <summary>
		/// 外部からのインスタンス化を抑制するコンストラクタ。
		/// </summary>
		private MD5()
		{
		}



		/// <summary>
		/// MD5を計算して16進数の文字列を取得する。
		/// </summary>
		/// <param name="buf">バイト配列。</param>
		public static string GetValue(byte[] buf)
		{
			var hashAlg = System.Security.Cryptography.MD5.Create();
			var hashBytes = hashAlg.ComputeHash(buf);
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < hashBytes.Length; i++) {
				// Masking gives 0..255, and single-digit results get a leading zero, so each byte
				// yields two characters and the 16-byte hash yields 32.
				var s = JInteger.ToHexString((0xff & hashBytes[i]));
				if (s.Length == 1) {
					s = "0" + s;
				}
				sb.Append(s);
			}
			return sb.ToString();
		}
	}

}
