/*
 * Describes one trial parsed from a tab-separated row: id, name, count and medal lists, two
 * explanation texts and flags. It keeps no per-game state; the constructor only stores the shared
 * AppData instance and calls Load.
 */
using System;
using java.lang;
using main;
using bririlin.unity.util;

namespace data
{

// ================================================================================
// 試練
// ================================================================================
public class TrialData : BaseData
{
	public static AppData apdat_;

	public const int ID_DEPARTURE   = 0;
	public const int ID_COMPOSE     = 1;
	public const int ID_NEW_WORLD   = 2;
	public const int ID_CASKET      = 3;
	public const int ID_TRAINING    = 4;
	public const int ID_QUEST       = 5;
	public const int ID_PHOTO       = 6;

	public String name_;
	public int[] counts_;
	public int[] medals_;
	public String[] explains_;

	public const int FLAG_DUPLI_NG = 1<<0;

	// デフォルトコンストラクタです。
	public TrialData()
	{
	}

	// コンストラクタです。
	public TrialData(String src)
	{
		if (apdat_ == null) {
			apdat_ = AppData.GetInstance();
		}

		// 読み込み
		Load(src);
	}

	// 文字列から読み込みます。
	public void Load(String src)
	{
		int p = 0;
		String[] tk = StringUtil.Split(src, "\t");

		id_ = JInteger.ParseInt(tk[p++]);

		name_ = tk[p++];
		counts_ = Util.GetIntArray(tk[p++]);
		medals_ = Util.GetIntArray(tk[p++]);
		// explains_ always has exactly two entries, filled from two consecutive columns.
		explains_ = new String[2];
		explains_[0] = tk[p++];
		explains_[1] = tk[p++];
		flag_ = JInteger.ParseInt(tk[p++]);
	}
}

}
