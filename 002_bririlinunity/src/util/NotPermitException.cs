/*
 * Exception for a missing permission that carries the permission kind and a dialog message
 * alongside the log message.
 */
using System;
using java.lang;
using bririlin.unity.ui;

namespace bririlin.unity.util {
	/// <summary>
	/// 実行した命令に伴い、権限の付与がされていない場合に発生する例外。
	/// </summary>
	public class NotPermitException : BririlinException {

		private PermissionType type_;
		public PermissionType Type {
			get { return type_; }
		}

		public enum PermissionType {
			/// <summary>
			/// ストレージにアクセスする権限が無い。
			/// </summary>
			Storage,
		}

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="message">ログ出力用のメッセージ。</param>
		/// <param name="displayMessage">ダイアログ表示用のメッセージ。</param>
		/// <param name="exception">元になった例外。</param>
		public NotPermitException(PermissionType type, string message, string displayMessage, Exception exception)
			: base(message, displayMessage, exception)
		{
			this.type_ = type;
		}


		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="message">ログ出力用のメッセージ。</param>
		/// <param name="exception">元になった例外。</param>
		public NotPermitException(PermissionType type, string message, Exception exception)
			: base(message, "", exception)
		{
			this.type_ = type;

			// Without a supplied display message, one is chosen by type, passed through
			// Language.LT and followed by a line break and the log message.
			if(type == PermissionType.Storage) {
				displayMessage_ = "権限：ストレージを許可して起動し直してください。<br>※ゲームの保存に必要となります。";
			} else { 
				displayMessage_ = "アプリの設定画面から「アプリの権限」をすべてオンにして再起動して下さい。";
			}
			displayMessage_ = Language.LT(displayMessage_ , "") + "<br>" + message;
		}

		public override string ToString()
		{
			// When wrapping another exception, its text is reported instead of this one's.
			if (base.InnerException != null) {
				return base.InnerException.ToString();
			}
			return base.ToString();
		}
	}
}
