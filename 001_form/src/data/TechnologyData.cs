/*
 * Describes one technology parsed from a tab-separated row and tracks its per-game found state,
 * new marker and level. NewGame needs Load to have run first, because it reads levelups_ and
 * flag_. Serialize and Deserialize then carry the three state values. CheckTerm runs the terms
 * script through AppData and, when it passes, calls Find, which marks the technology found and
 * runs its find script.
 */
using System;
using java.io;
using java.lang;
using system;
using game;
using main;
using bririlin.unity.util;

namespace data
{
// ================================================================================
// テクノロジー
// ================================================================================
public class TechnologyData : BaseData
{
	// 手動でクリアできない場合に、強制的にクリアさせるフラグを立てるため。
	public const int FLAG_INIT_FIND = 1<<0;

	public static AppData apdat_;

	public String name_;
	public int icon_;
	public int[][] levelups_;
	public int timing_;
	public int[][] termsScript_;
	public int[][] findsScript_;
	public String explain_;

	public const int STATE_UNFOUND = 0;
	public const int STATE_FOUND = 1;
	public int state_;
	public bool new_;
	public int level_;

	// id_の値です。
	public const int ID_FIGHTER    = 0;
	public const int ID_ATTACKER   = 1;
	public const int ID_ENGINE     = 2;
	public const int ID_GUN        = 3;
	public const int ID_EXPLOSIVE  = 4;
	public const int ID_ELECTRON   = 5;
	public const int ID_ARMOR      = 6;
	public const int ID_ENGINEERING= 7;

	// デフォルトコンストラクタです。
	public TechnologyData()
	{
	}

	// コンストラクタです。
	public TechnologyData(int id, String src)
	{
		if (apdat_ == null) {
			apdat_ = AppData.GetInstance();
		}

		// 読み込み
		Load(id, src);
	}

	// 文字列から読み込みます。
	public void Load(int id, String src)
	{
		int p = 0;
		String[] tk = StringUtil.Split(src, "\t");

		id_ = id;
		name_ = tk[p++];
		icon_ = JInteger.ParseInt(tk[p++]);
		levelups_ = Util.GetInt2Array(tk[p++]);
		timing_ = JInteger.ParseInt(tk[p++]);
		termsScript_ = EventData.ReadScript(tk[p++]);
		findsScript_ = EventData.ReadScript(tk[p++]);
		explain_ = tk[p++];
		flag_ = JInteger.ParseInt(tk[p++]);
	}

	// 状態を変更します。
	public void ChangeState(int state)
	{
		// Only the move from unfound to found sets new_, and nothing here clears it, so a later
		// Find leaves the marker as it was.
		if (state_ == STATE_UNFOUND && state == STATE_FOUND) {
			new_ = true;
		}
		state_ = state;
	}

	// 新しいゲームの時に初期化します。
	public override void NewGame()
	{
		state_ = STATE_UNFOUND;
		new_ = false;
		level_ = 0;

		// A first level-up entry of -1 makes the technology start at level 1; levelups_ needs at
		// least one non-empty row for this read.
		if (levelups_[0][0] == -1) {
			level_ = 1;
		}

		ChangeState(STATE_UNFOUND);
		// Entries with FLAG_INIT_FIND start found, and because this goes through ChangeState, new_
		// is set too.
		if (Check(FLAG_INIT_FIND)) {
			ChangeState(STATE_FOUND);
		}
	}

	// デシリアライズします。
	public override void Deserialize(InputStream stream)
	{
		// Must read in the same order Serialize writes: state byte, new flag, level byte.
		state_ = StreamUtil.ReadByte(stream);
		new_ = StreamUtil.ReadBoolean(stream);
		level_ = StreamUtil.ReadByte(stream);
	}

	// シリアライズします。
	public override void Serialize(OutputStream os)
	{
		// state_ and level_ are cast to sbyte, so they are stored unchanged only within that
		// range.
		StreamUtil.WriteByte(os, (sbyte)state_);
		StreamUtil.WriteBoolean(os, new_);
		StreamUtil.WriteByte(os, (sbyte)level_);
	}

	// タイミングを取得します。
	public override int GetTiming()
	{
		return timing_;
	}

	// 条件が整っているか判定をします。
	public override bool CheckTerm()
	{
		// Not a pure check: a true result calls Find, which changes the state and runs the find
		// script with a popup.
		bool r = apdat_.CheckTermScript(termsScript_);
		if (r) {
			Find();
		}
		return r;
	}

	// 未発見か判定します。
	public override bool CheckNotFind()
	{
		return (state_ == STATE_UNFOUND);
	}

	// 発見します。
	public void Find()
	{
		Find(true);
	}

	// 発見します。
	public void Find(bool popup)
	{
		ChangeState(STATE_FOUND);
		apdat_.ExecuteScript(findsScript_, popup, name_, null, 0);
	}
}

}
