/*
 * Describes one wappen parsed from a tab-separated row and ties it to billing items. Load fills
 * the explanation texts with the medal, compose and exp values through BririlinText.LT. NewGame
 * scans a preset event's script to link plane_, and HasGet asks the billing item's state. GetItem
 * and GetWappen map between wappen ids and billing ids 20 and 21.
 */
using System;
using java.io;
using java.lang;
using game;
using main;
using bririlin.common.cfg;
using bririlin.unity.util;
using system;
using system.billing;
using system.billing.ui;

namespace data
{

// ================================================================================
// WappenData
// ================================================================================
public class WappenData : BaseData
{
	public static AppData apdat_;

	public const int ID_GOLD_WAPPEN      = 0;
	public const int ID_PLATINUM_WAPPEN  = 1;

	public String name_;
	public String photoGraph_;
	public int image_;
	public int[] medal_;
	public int compose_;
	public int exp_;
	public int auraRatio_;
	public int airplane_;
	public AirplaneData plane_;
	public String[] explains_;

	public int eventId_;

	// デフォルトコンストラクタです。
	public WappenData()
	{
	}

	// コンストラクタです。
	public WappenData(String src)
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
		explains_ = new String[2];
		String[] tk = StringUtil.Split(src, "\t");

		id_ = JInteger.ParseInt(tk[p++]);

		name_ = tk[p++];
		photoGraph_ = tk[p++];
		image_ = JInteger.ParseInt(tk[p++]);
		medal_ = Util.GetIntArray(tk[p++]);
		compose_ = JInteger.ParseInt(tk[p++]);
		exp_ = JInteger.ParseInt(tk[p++]);
		auraRatio_ = JInteger.ParseInt(tk[p++]);
		airplane_ = JInteger.ParseInt(tk[p++]);
		explains_[0] = tk[p++];
		explains_[1] = tk[p++];
		flag_ = JInteger.ParseInt(tk[p++]);

		// 文字置き換え。
		for (int i = 0; i < explains_.Length; i++) {
			explains_[i] = BririlinText.LT(
				explains_[i],
				GetMedal()+"\t"+compose_+"\t"+exp_);
		}
	}

	// 新しいゲームの時に初期化します。
	public override void NewGame()
	{
		// ワッペン入手イベントをプリロード。
		if (id_ == WappenData.ID_GOLD_WAPPEN) {
			eventId_ = 552;
		}
		if (id_ == WappenData.ID_PLATINUM_WAPPEN) {
			eventId_ = 553;
		}
		// Each script line whose first value is 34 is unpacked from its second value. A later
		// match of type 2 or 5 overwrites an earlier one, and if nothing matches, plane_ keeps its
		// value.
		for (int i = 0; i < apdat_.eventData_[eventId_].execsScript_.Length; i++) {
			if (apdat_.eventData_[eventId_].execsScript_[i][0] == 34) {
				DataPack pack = apdat_.UnpackElements(
					apdat_.eventData_[eventId_].execsScript_[i][1]);

				if (pack.type_ == 2
					|| pack.type_ == 5)
				{
					// プレゼントを飛行機データの参照にする。
					plane_ = pack.GetPlaneData(true);
				}
			}
		}
	}

	// 入手済みか判別。
	public bool HasGet()
	{
		if ((int)GetItem().state_ == 1) {
			return true;
		}
		// In DEBUG builds, a 1 in the system save at 26 plus id_ also counts as owned.
		if (Config.DEBUG && apdat_.sysSave_.ints[26+id_] == 1) {
			return true;
		}
		return false;
	}

	// 画像コードを取得。
	public String GetPhotoGraphCode()
	{
		return "<pic="+photoGraph_+">";
	}

	// メダルを取得。
	public int GetMedal()
	{
		// Platform 3 takes the second medal value, so medal_ needs two entries there.
		if (AppData.GetPlatform() == 3) {
			return medal_[1];
		}
		return medal_[0];
	}

	// 金額を取得。
	public BillingItem GetItem()
	{
		MyBilling my = MyBilling.GetInstance();

		if (id_ == ID_GOLD_WAPPEN) {
			return my.GetItem(20);
		} else if (id_ == ID_PLATINUM_WAPPEN) {
			return my.GetItem(21);
		}
		return null;
	}

	// アイテムからWappenDataを参照。
	public static WappenData GetWappen(BillingItem item)
	{
		// A local AppData is fetched, so this static method works even before any constructor has
		// set the static field.
		AppData apdat_ = AppData.GetInstance();
		MyBilling my = MyBilling.GetInstance();
		
		// This mapping must stay the reverse of GetItem: 20 goes with the gold wappen and 21 with
		// the platinum one.
		if (item.id_ == 20) {
			return apdat_.wappenData_[WappenData.ID_GOLD_WAPPEN];
		} else if (item.id_ == 21) {
			return apdat_.wappenData_[WappenData.ID_PLATINUM_WAPPEN];
		}
		return null;
	}
}

}
