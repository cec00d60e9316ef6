using System;
using System.Net.Http;
using System.Threading;
using bririlin.common.cfg;

namespace bririlin.unity.io {
	/// <summary>
	/// The game's requests to its server (Config.NUMB_SERVER, a setting). Calls block, so they run
	/// on worker threads. The last failure is kept: code 0 none, 1 no connection, 2 the server's
	/// error text (or the code the server gives in X-Error-Code), -1 cancelled by Interrupt.
	/// </summary>
	public class Http {

		public const int ERROR_NONE = 0;
		public const int ERROR_CONNECT = 1;
		public const int ERROR_SERVER = 2;
		public const int ERROR_INTERRUPT = -1;

		private static readonly HttpClient client_ = new HttpClient() { Timeout = TimeSpan.FromSeconds(20) };
		private static CancellationTokenSource cancel_ = new CancellationTokenSource();
		private static readonly object lock_ = new object();

		private static int errorCode_;
		private static string errorText_ = "";
		private static string errorUrl_ = "";

		/// <summary>
		/// Posts data to path (relative to the server) and gives the answer's body, or null on
		/// failure (see GetErrorCode).
		/// </summary>
		public static byte[] Post(string path, byte[] data) {
			return Send(path, data);
		}

		/// <summary>
		/// Gets path (relative to the server); null on failure.
		/// </summary>
		public static byte[] Get(string path) {
			return Send(path, null);
		}

		private static byte[] Send(string path, byte[] data) {
			string url = path.StartsWith("http://") || path.StartsWith("https://") ? path : Config.NUMB_SERVER + path.TrimStart('/');
			CancellationToken token;
			lock (lock_) {
				token = cancel_.Token;
			}
			try {
				HttpRequestMessage request = new HttpRequestMessage(data == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (data != null) {
					request.Content = new ByteArrayContent(data);
				}
				using (HttpResponseMessage response = client_.Send(request, token)) {
					byte[] body = response.Content.ReadAsByteArrayAsync(token).GetAwaiter().GetResult();
					if (response.IsSuccessStatusCode) {
						SetError(ERROR_NONE, "", url);
						return body;
					}
					int code = ERROR_SERVER;
					System.Collections.Generic.IEnumerable<string> values;
					if (response.Headers.TryGetValues("X-Error-Code", out values)) {
						foreach (string v in values) {
							int.TryParse(v, out code);
						}
					}
					SetError(code, System.Text.Encoding.UTF8.GetString(body), url);
					return null;
				}
			} catch (OperationCanceledException) when (token.IsCancellationRequested) {
				SetError(ERROR_INTERRUPT, "", url);
			} catch (Exception e) {
				SetError(ERROR_CONNECT, e.Message, url);
			}
			return null;
		}

		private static void SetError(int code, string text, string url) {
			lock (lock_) {
				errorCode_ = code;
				errorText_ = text ?? "";
				errorUrl_ = url;
			}
		}

		/// <summary>
		/// Cancels the requests running now; later requests run as usual.
		/// </summary>
		public static void Interrupt() {
			lock (lock_) {
				cancel_.Cancel();
				cancel_ = new CancellationTokenSource();
			}
		}

		public static int GetErrorCode() {
			lock (lock_) {
				return errorCode_;
			}
		}

		public static string GetErrorText() {
			lock (lock_) {
				return errorText_;
			}
		}

		public static string GetErrorUrl() {
			lock (lock_) {
				return errorUrl_;
			}
		}

		/// <summary>
		/// The error code, which is then cleared (the text stays for PopErrorText).
		/// </summary>
		public static int PopErrorCode() {
			lock (lock_) {
				int code = errorCode_;
				errorCode_ = ERROR_NONE;
				return code;
			}
		}

		/// <summary>
		/// The error text, which is then cleared.
		/// </summary>
		public static string PopErrorText() {
			lock (lock_) {
				string text = errorText_;
				errorText_ = "";
				return text;
			}
		}
	}
}
