using System;

using bririlin.unity.ui;
using bririlin.unity.graphics;

namespace bririlin.unity.util {

	/// <summary>
	/// プログレス表示用のクラス。
	/// </summary>
	public class Progress
	{
		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		public Progress()
		{
		}

		/// <summary>
		/// 値。
		/// </summary>
		public int Value { get; set; }
	}
}
