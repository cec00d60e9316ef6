/*
 * Parses one guild reinforcement group row of four tab-separated columns (id, name, parent id,
 * initial flags) into fields; there is no per-save state.
 */
using System;
using UnityEngine;
using bririlin.unity.util;
using java.lang;
using java.io;
using main;

namespace data
{
	//##############################################################################
	//    ギルド補強グループデータクラス.
	//##############################################################################
	public class ReinforceGroupData : BaseData
	{
		/// <summary>
		/// Shared by every instance and filled on the first construction from a row; the
		/// parameterless constructor leaves it untouched.
		/// </summary>
		public static AppData	apdat_;				// アプリデータ.

		public string	name_;						// 名称.
		public int		parent_;					// 親ID.

		//##########################################################################
		//    コンストラクタ.
		//##########################################################################
		public ReinforceGroupData()
		{
		}

		//==========================================================================
		// 【メソッド】
		//   コンストラクタ.
		//==========================================================================
		public ReinforceGroupData(string src)
		{
			// アプリデータ取得.
			if (apdat_ == null)
				apdat_	= AppData.GetInstance();

			// src設定.
			Load(src);
		}

		//==========================================================================
		// 【メソッド】
		//   内容ロード.
		//==========================================================================
		public void Load(string src)
		{
			int		i	= 0;

			// データ取得.
			string[]	texts	= StringUtil.Split(src, "\t");
			// Column order is fixed, and a row with fewer than four fields throws when texts is
			// indexed past its end.
			id_				= JInteger.ParseInt(texts[i++]);	// ID
			name_			= texts[i++];						// 名称
			parent_			= JInteger.ParseInt(texts[i++]);	// 親ID
			flag_			= JInteger.ParseInt(texts[i++]);	// 初期フラグ
		}
	}
}
