/*
 * Holds one resident dialogue entry parsed from a tab-separated row, plus its per-save progress.
 * Load splits the dialogue column on '|' into separate lines. NewGame resets progress and marks
 * entry 0 found at once. CheckTerm runs the discovery script through the shared AppData and marks
 * the entry found when it passes. Only state_ and count_ are saved and restored.
 */
using System;
using UnityEngine;
using java.lang;
using java.util;
using java.io;
using bririlin.unity.util;
using main;

namespace data
{
	//##############################################################################
	//    住人会話データクラス.
	//##############################################################################
	public class ResidentTalkData : BaseData
	{
		/// <summary>
		/// CheckTerm reads this, so it must be set before CheckTerm runs, for example by building
		/// an instance from a row.
		/// </summary>
		public static AppData	apdat_;					// アプリデータ.

		//--------------------------------------------------------------------------
		// フラグ・一般定義.
		//--------------------------------------------------------------------------
		public const int	TYPE_NORMAL		= 0;
		public const int	TYPE_GIFT		= 1;

		public const int	STATE_UNFOUND	= 0;		// 未発見状態.
		public const int	STATE_FOUND	= 1;		// 発見状態.

		//==========================================================================
		// 状態.
		//==========================================================================
		public int			type_;								// 種類.
		public int			important_;							// 重要度.
		public int			timing_;							// 発見タイミング.
		public int[][]		termsScript_;						// 発見条件スクリプト.
		public string[]		text_;								// 台詞.

		// ゲーム中.
		public int			state_;								// 状態.
		public int			count_;								// 進行したメッセージカウント(一番最初の話は'0')
		/// <summary>
		/// NewGame, Serialize and Deserialize do not touch this field.
		/// </summary>
		public long			lastTalkTime_;						// 最終会話時間.

		//##########################################################################
		//    コンストラクタ.
		//##########################################################################
		public ResidentTalkData()
		{
		}

		//==========================================================================
		// 【メソッド】
		//   コンストラクタ.
		//==========================================================================
		public ResidentTalkData(string src)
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

			// データ取得(マスターから).
			string[]	texts	= StringUtil.Split(src, "\t");
			// Seven columns are read in fixed order; the dialogue column becomes one entry per
			// '|'-separated line, so "a|b|c" gives three entries.
			id_						= JInteger.ParseInt(texts[i++]);		// ID
			type_					= JInteger.ParseInt(texts[i++]);		// 種類
			important_				= JInteger.ParseInt(texts[i++]);		// 重要度
			timing_					= JInteger.ParseInt(texts[i++]);		// 発見タイミング
			termsScript_			= EventData.ReadScript(texts[i++]);		// 発見条件スクリプト
			text_					= StringUtil.Split(texts[i++], "|");	// 台詞
			flag_					= JInteger.ParseInt(texts[i++]);		// 初期フラグ
		}

		//==========================================================================
		// 状態を変更する.
		//==========================================================================
		public void ChangeState(int state)
		{
			// 状態.
			state_	= state;
		}

		//##########################################################################
		//    使用メソッド.
		//##########################################################################
		//==========================================================================
		// 「きめはじめ」データ.
		//==========================================================================
		public override void NewGame()
		{
			// Progress starts from zero, and the entry with id 0 is found from the start without
			// any discovery script.
			state_	= STATE_UNFOUND;
			count_	= 0;

			// 初期値.
			if (id_ == 0)
			{
				Find();
			}
		}

		//==========================================================================
		// 【オーバーライド】
		//   逆シリアライズ.
		//==========================================================================
		public override void Deserialize(InputStream stream)
		{
			// フラグ.
			state_		= StreamUtil.ReadByte(stream);
			// Order and widths must match Serialize: one byte for state_, then an int for count_.
			count_		= StreamUtil.ReadInt(stream);
		}

		//==========================================================================
		// 【オーバーライド】
		//   シリアライズ.
		//==========================================================================
		public override void Serialize(OutputStream os)
		{
			// フラグ.
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteInt(os, count_);
		}

		//==========================================================================
		// 発見タイミング取得.
		//==========================================================================
		public override int GetTiming()
		{
			return	timing_;
		}

		//==========================================================================
		// 条件チェック.
		//==========================================================================
		public override bool CheckTerm()
		{
			// The result depends only on the discovery script; on success Find sets STATE_FOUND,
			// and a later successful call simply sets it again.
			bool		succ	= apdat_.CheckTermScript(termsScript_);
			if (succ)
			{
				Find();
			}
			return		succ;
		}

		//==========================================================================
		// 条件チェック.
		//==========================================================================
		public override bool CheckNotFind()
		{
			return	state_ == STATE_UNFOUND;
		}

		//==========================================================================
		// 発見.
		//==========================================================================
		public void Find()
		{
			Find(true);
		}
		/// <summary>
		/// popup has no effect here; both overloads only set STATE_FOUND.
		/// </summary>
		public void Find(bool popup)
		{
			// 条件変更.
			ChangeState(STATE_FOUND);
		}
	}
}
