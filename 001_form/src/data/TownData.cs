/*
 * Describes one town parsed from a tab-separated row, including an item table whose rows are read
 * through the ITEMP_ column indexes. Load replaces the -1 cells in that table with defaults. For
 * each game the town keeps growth_ and per-item buy, sales and running-total counters; NewGame
 * sizes these and Deserialize fills them. GetItemMax turns growth into a stock limit by linear
 * interpolation between a row's begin and last points, GetItemTownGrowth goes the other way, and
 * UpdateSaleItems uses the limit to refill stock.
 */
using System;
using java.io;
using java.lang;
using game;
using main;
using bririlin.unity.util;
using bririlin.unity.graph;

namespace data
{
	
// ================================================================================
// 街
// ================================================================================
public class TownData : BaseData
{
	public static AppData apdat_;
	
	/// <summary>
	/// Column indexes into each items_ row; Load touches index 7, so every row needs at least eight
	/// values.
	/// </summary>
	public const int ITEMP_ITEMID      = 0;
	public const int ITEMP_INFINITY    = 1;
	public const int ITEMP_GROWTH_BEGIN= 2;
	public const int ITEMP_NUM_BEGIN   = 3;
	public const int ITEMP_GROWTH_LAST = 4;
	public const int ITEMP_NUM_LAST    = 5;
	public const int ITEMP_PRICE_RATIO = 6;
	public const int ITEMP_ARRIVAL_RATIO = 7;
	
	public int field_;
	public int stage_;
	public String name_;
	public int mapchip_;
	public int chara_;
	public int[][] items_;
	public int growthRevise_;
	public int[][] findsScript_;
	
	// 手動でクリアできない場合に、強制的にクリアさせるフラグを立てるため。
	public const int FLAG_INIT_FIND = (1<<0);
	
	
	public const int STATE_UNFOUND = 0;
	public const int STATE_FOUND   = 1;
	
	public int state_;
	
	public int[] salesNum_;
	public int[] salesTotal_;
	public int[] buyItemNum_;
	public bool arrivalNoticeMsg_;
	public int growth_;

	// デフォルトコンストラクタです。
	public TownData()
	{
	}

	// コンストラクタです。
	public TownData(String src)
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

		field_ = JInteger.ParseInt(tk[p++]);
		name_ = tk[p++];
		mapchip_ = JInteger.ParseInt(tk[p++]);
		chara_ = JInteger.ParseInt(tk[p++]);
		items_ = Util.GetInt2Array(tk[p++]);
		growthRevise_ = JInteger.ParseInt(tk[p++]);
		findsScript_ = Util.GetInt2Array(tk[p++]);
		flag_ = JInteger.ParseInt(tk[p++]);

		// デフォルト値を設定。
		for (int i = 0; i < items_.Length; i++) {
			int[] a = items_[i];
			// BEGIN cells are defaulted before the LAST cells copy them, so a row with both set to
			// -1 ends with growth 0 to 0 and stock 1 to 1.
			if (a[ITEMP_GROWTH_BEGIN] == -1) {
				a[ITEMP_GROWTH_BEGIN] = 0;
			}
			if (a[ITEMP_GROWTH_LAST] == -1) {
				a[ITEMP_GROWTH_LAST] = a[ITEMP_GROWTH_BEGIN];
			}
			if (a[ITEMP_NUM_BEGIN] == -1) {
				a[ITEMP_NUM_BEGIN] = 1;
			}
			if (a[ITEMP_NUM_LAST] == -1) {
				a[ITEMP_NUM_LAST] = a[ITEMP_NUM_BEGIN];
			}
			if (a[ITEMP_PRICE_RATIO] == -1) {
				a[ITEMP_PRICE_RATIO] = 100;
			}
			if (a[ITEMP_ARRIVAL_RATIO] == -1) {
				a[ITEMP_ARRIVAL_RATIO] = 100;
			}
		}
	}

	// 状態を変更します。
	public void ChangeState(int state)
	{
		state_ = state;
	}

	// 新しいゲームの時に初期化します。
	public override void NewGame()
	{
		// Deserialize writes into these arrays, so NewGame has to run before a save is loaded.
		buyItemNum_ = new int[items_.Length];
		salesNum_ = new int[items_.Length];
		salesTotal_ = new int[items_.Length];
		arrivalNoticeMsg_ = false;
		stage_ = -1;

		growth_ = 0;
		state_ = STATE_UNFOUND;
		ChangeState(STATE_UNFOUND);
		if (Check(FLAG_INIT_FIND)) {
			ChangeState(STATE_FOUND);
		}
	}

	// デシリアライズします。
	public override void Deserialize(InputStream stream)
	{
		state_ = StreamUtil.ReadByte(stream);
		arrivalNoticeMsg_ = StreamUtil.ReadBoolean(stream);
		growth_ = StreamUtil.ReadInt(stream);

		// Entries past the current item count are still read and then dropped, which keeps the
		// stream aligned; entries missing from the save keep the zeros set by NewGame.
		int len = StreamUtil.ReadByte(stream);
		for (int i = 0; i < len; i++) {
			int t0 = StreamUtil.ReadByte(stream);
			if (i < buyItemNum_.Length) {
				buyItemNum_[i] = t0;
			}

			int t1 = StreamUtil.ReadByte(stream);
			if (i < salesNum_.Length) {
				salesNum_[i] = t1;
			}

			int t2 = StreamUtil.ReadByte(stream);
			if (i < salesTotal_.Length) {
				salesTotal_[i] = t2;
			}
		}

		if (growth_ < 0) {
			growth_ = 0;
		}
	}

	// シリアライズします。
	public override void Serialize(OutputStream os)
	{
		StreamUtil.WriteByte(os, (sbyte)state_);
		StreamUtil.WriteBoolean(os, arrivalNoticeMsg_);
		StreamUtil.WriteInt(os, growth_);

		// 品数分の要素を事前保存。
		StreamUtil.WriteByte(os, (sbyte)items_.Length);
		for (int i = 0; i < items_.Length; i++) {
			StreamUtil.WriteByte(os, (sbyte)buyItemNum_[i]);
			StreamUtil.WriteByte(os, (sbyte)salesNum_[i]);
			StreamUtil.WriteByte(os, (sbyte)salesTotal_[i]);
		}
	}

	// 成長度を取得します。
	public int GetGrowth()
	{
		return growth_;
	}

	// 在庫数を取得。
	public int GetItemMax(int index)
	{
		return GetItemMax(index, GetGrowth());
	}

	// 在庫数を取得。
	public int GetItemMax(int index, int growth)
	{
		int[] a = items_[index];
		// Example with BEGIN growth 2, LAST 6, stock 1 to 9 and growth 400: num2 = 2, d = 4, f =
		// 8, r = 1 + 8*2/4 = 5, then ClampMax with 9. At growth 150, num2 is -1 and the result is
		// 0.
		int d = a[ITEMP_GROWTH_LAST]-a[ITEMP_GROWTH_BEGIN];
		int f = a[ITEMP_NUM_LAST]-a[ITEMP_NUM_BEGIN];
		int num2 = growth/100-a[ITEMP_GROWTH_BEGIN];
		int r = 0;
		if (num2 >= 0) {
			r = a[ITEMP_NUM_BEGIN];
			if (d > 0) {
				r = AppData.ClampMax(r+f*num2/d, a[ITEMP_NUM_LAST]);
			}
		}

		return r;
	}

	// 成長度から、在庫数に変換。
	public int GetItemTownGrowth(int index, int num)
	{
		int[] a = items_[index];
		// Stock zero or less returns the growth one step below the begin growth, where the stock
		// is 0.
		if (num <= 0) {
			return (a[ITEMP_GROWTH_BEGIN]-1)*100;
		}

		// Rounds up with +f-1 to the smallest growth step whose stock reaches num. With the same
		// row and num 5: num becomes 4, (4*4+7)/8 = 2, growth 2+2 = 4, giving 400, and GetItemMax
		// at 400 returns 5.
		int d = a[ITEMP_GROWTH_LAST]-a[ITEMP_GROWTH_BEGIN];
		int f = a[ITEMP_NUM_LAST]-a[ITEMP_NUM_BEGIN];
		if (num <= a[ITEMP_NUM_BEGIN]) {
			return (a[ITEMP_GROWTH_BEGIN])*100;
		}
		// With an unchanging stock the division below would be by zero, so the LAST growth is
		// returned instead.
		if (f == 0) {
			return a[ITEMP_GROWTH_LAST]*100;
		}
		num -= a[ITEMP_NUM_BEGIN];
		return AppData.Clamp(a[ITEMP_GROWTH_BEGIN]+(num*d+f-1)/f,
							 0, a[ITEMP_GROWTH_LAST])*100;
	}

	// フィールドデータを取得。
	public AreaData GetField()
	{
		if (field_ == -1) {
			return null;
		}
		return apdat_.areaData_[field_];
	}

	// ステージデータを取得。
	public StageData GetStage()
	{
		if (stage_ == -1) {
			return null;
		}
		return apdat_.stageData_[stage_];
	}

	// 商品ごとの在庫更新。
	public void UpdateSaleItems()
	{
		// Loops over salesNum_, so NewGame or Deserialize must have sized it first; rows whose
		// limit is 0 or less are skipped.
		for (int i = 0; i < salesNum_.Length; i++) {
			int itemMax = GetItemMax(i);
			if (itemMax <= 0) {
				continue;
			}
			// Infinite rows are refilled to the limit on each call, and the refill is added to the
			// total under ClampMax with 99. For example, a limit of 5 with 2 on sale adds 3.
			if (items_[i][ITEMP_INFINITY] == 1) {
				int a = itemMax-salesNum_[i];
				salesNum_[i] = itemMax;
				salesTotal_[i] = AppData.ClampMax(salesTotal_[i]+a, 99);

				// 実がなるクエストの成功チェック用
				DataPack dpack = apdat_.UnpackElements(items_[i][ITEMP_ITEMID]);
				if (dpack.type_ == 10
					|| dpack.type_ == 1)
				{
					dpack.GetItemData(true).isCollectRandomQuest_ = true;
				}
			} else {
				// Finite rows receive the limit minus the running total, so stock rises only when
				// the limit grows past what has already been supplied.
				int a = itemMax - salesTotal_[i];
				salesNum_[i] += a;
				salesTotal_[i] += a;
			}
		}
	}
	
	public int GetRenderFrame()
	{
		int ret = Graph.Easing(
			0, 2,
			10000, growth_, 0);
		return (ret);
	}
}

}
