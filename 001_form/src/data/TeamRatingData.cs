/*
 * Holds one team ranking entry read from a tab-separated row. The constructor stores the AppData
 * instance in a static field shared by every entry, then parses the name, prize items, terms
 * script, clear script and flags in that column order.
 */
using System;
using java.lang;
using game;
using main;
using bririlin.unity.util;

namespace data
{

// ================================================================================
// チームランキング
// ================================================================================
public class TeamRatingData : BaseData
{
	// 手動でクリアできない場合に、強制的にクリアさせるフラグを立てるため。
	public const int FLAG_INIT_FIND = 1<<0;

	public static AppData apdat_;

	public String name_;
	public int[][] prizeItems_;
	public int[][] termsScript_;
	public int[][] clearScript_;

	// デフォルトコンストラクタです。
	public TeamRatingData()
	{
	}

	// コンストラクタです。
	public TeamRatingData(int id, String src)
	{
		if (apdat_ == null) {
			apdat_ = AppData.GetInstance();
		}

		// 読み込み
		id_ = id;
		Load(src);
	}

	// 文字列から読み込みます。
	public void Load(String src)
	{
		// Each p++ takes the next column, so the order of these reads defines the row format; a
		// row with fewer than five columns fails when tk is indexed past its end.
		int p = 0;
		String[] tk = StringUtil.Split(src, "\t");

		name_ = tk[p++];
		prizeItems_ = Util.GetInt2Array(tk[p++]);
		termsScript_ = Util.GetInt2Array(tk[p++]);
		clearScript_ = Util.GetInt2Array(tk[p++]);
		flag_ = JInteger.ParseInt(tk[p++]);
	}
}
}
