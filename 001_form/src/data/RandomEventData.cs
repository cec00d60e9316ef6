/*
 * Holds one random event definition parsed from a tab-separated row, plus its per-save state:
 * found or used, and whether it is still new. ChangeState sets new_ only on the move from unfound
 * to found. NewGame resets the state and applies the initial-find flag. Serialize/Deserialize
 * persist just state_ and new_, in that order.
 */
using UnityEngine;
using java.lang;
using java.util;
using java.io;
using bririlin.unity.util;
using main;

namespace data
{
	//##############################################################################
	//    ランダムイベントデータクラス.
	//##############################################################################
	public class RandomEventData : BaseData
	{
		// ランダムイベント種類.
		public const int	ID_THUNDER			=  0;
		public const int	ID_TORNADO			=  1;
		public const int	ID_BIRDSTRIKE		=  2;
		public const int	ID_VOLCANIC_BOMB	=  3;
		public const int	ID_SANDSTORM		=  4;
		public const int	ID_HEAVY_RAIN		=  5;
		/// <summary>
		/// Ids leave gaps (6 to 9, 13 to 19, 30 to 49), so code should compare against these
		/// constants rather than assume a dense range.
		/// </summary>
		public const int	ID_STEALTH			= 10;
		public const int	ID_HP				= 11;
		public const int	ID_FUEL				= 12;
		public const int	ID_OFFENSE_UP		= 20;
		public const int	ID_SPEED_UP			= 21;
		public const int	ID_HIT_UP			= 22;
		public const int	ID_EVADE_UP			= 23;
		public const int	ID_FUEL_LEAK		= 24;
		public const int	ID_ENG_TROUBLE		= 25;
		public const int	ID_ENCOUNT			= 26;
		public const int	ID_BURN				= 27;
		public const int	ID_SHORT			= 28;
		public const int	ID_BLIND			= 29;
		public const int	ID_NONE				= 50;

		//--------------------------------------------------------------------------
		// フラグ・一般定義.
		//--------------------------------------------------------------------------
		public const int	FLAG_INIT_FIND		= 1;				// 初回発見フラグ.
		/// <summary>
		/// Flag values are distinct bits, so several can combine in the flag_ column loaded last.
		/// </summary>
		public const int	FLAG_BAD			= 2;				// 悪いイベントかどうかフラグ.
		public const int	FLAG_TARGET_SELECT	= 4;				// ターゲット選択が必要かどうかフラグ.
		public const int	FLAG_VALUE_SHOW		= 8;				// 数値をフィールド上に出すかどうか.
		public const int	FLAG_DAMAGE			= 16;				// ダメージを与えるイベントかどうか.
		public const int	FLAG_PERCENT		= 32;				// パーセント.

		public const int	STATE_UNFOUND		= 0;				// 未読み込み状態.
		public const int	STATE_FOUND		= 1;				// 読み込み状態.
		public const int	STATE_FINISH		= 2;				// 使用済み状態.

		//--------------------------------------------------------------------------
		// (状態).
		//--------------------------------------------------------------------------
		public	int		state_;										// 状態.
		/// <summary>
		/// Set only by ChangeState when an event goes from unfound to found, cleared by NewGame,
		/// and saved so it survives a reload.
		/// </summary>
		public	bool	new_;										// new.

		/// <summary>
		/// Shared by every instance and filled on the first construction from a row.
		/// </summary>
		public static AppData	apdat_;								// アプリデータ.

		public string	name_;										// 名称.
		public int		enchant_;									// 貴族の邸宅レベル（補正開始レベル）.
		public int		attribute_;									// 属性.
		public int		value_;										// 結果値.
		public int		statusBoxType_;								// ステータスボックスのタイプ.
		public int		statusBoxEffect_;							// ステータスボックスのエフェクト.
		public string[]	comments_;									// パターンコメント.

		//##########################################################################
		//    コンストラクタ.
		//##########################################################################
		public RandomEventData()
		{
		}

		//==========================================================================
		// 【メソッド】
		//   コンストラクタ.
		//==========================================================================
		public RandomEventData(string src)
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
			// Reads ten columns in fixed order; a shorter row throws when texts is indexed past
			// its end.
			int		i	= 0;

			// データ取得.
			string[]	texts	= StringUtil.Split(src, "\t");
			id_						= JInteger.ParseInt(texts[i++]);			// ID
			name_					= texts[i++];								// 名称
			enchant_				= JInteger.ParseInt(texts[i++]);			// 貴族の邸宅ボーナス
			attribute_				= JInteger.ParseInt(texts[i++]);			// 属性
			value_					= JInteger.ParseInt(texts[i++]);			// 結果値
			statusBoxType_			= JInteger.ParseInt(texts[i++]);			// ステータスボックスのタイプ
			statusBoxEffect_		= JInteger.ParseInt(texts[i++]);			// ステータスボックスのエフェクト
			// C# evaluates array initializers left to right, so the first of these two columns
			// goes to comments_[0] and the second to comments_[1].
			comments_				= new string[2] { texts[i++], texts[i++] };	// コメント
			flag_					= JInteger.ParseInt(texts[i++]);			// 初期フラグ
		}

		//==========================================================================
		// 状態を変更する.
		//==========================================================================
		public void ChangeState(int state)
		{
			// 状態.
			if (state_ == STATE_UNFOUND && state == STATE_FOUND)
				new_	= true;
			// Moving to any other state, or into FOUND again, leaves new_ unchanged.
			state_		= state;
		}

		//##########################################################################
		//    使用メソッド.
		//##########################################################################
		//==========================================================================
		// 【オーバーライド】
		//   「きめはじめ」データ.
		//==========================================================================
		public override void NewGame()
		{
			// state_ is reset first, so the ChangeState(STATE_UNFOUND) that follows cannot set
			// new_. An event with the initial-find flag then goes from unfound to found and starts
			// the game with new_ true.
			state_	= STATE_UNFOUND;
			new_	= false;

			// 状態を変更する.
			ChangeState(STATE_UNFOUND);

			// 条件チェック.
			if (Check(FLAG_INIT_FIND))
				ChangeState(STATE_FOUND);
		}

		//==========================================================================
		// 【オーバーライド】
		//   逆シリアライズ.
		//==========================================================================
		public override void Deserialize(InputStream stream)
		{
			// フラグ.
			state_	= StreamUtil.ReadByte(stream);
			// Restores new_ directly without going through ChangeState; the order must match
			// Serialize: one byte, then one boolean.
			new_	= StreamUtil.ReadBoolean(stream);
		}

		//==========================================================================
		// 【オーバーライド】
		//   シリアライズ.
		//==========================================================================
		public override void Serialize(OutputStream os)
		{
			// フラグ.
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
		}
	}
}
