/*
 * Records play-activity counts with a remote counter service: CountUp turns a Type into a tag by
 * its position in TYPENAMES, adds a suffix for lottery and guerrilla events, and passes the tag
 * and amount to KairoService.AccessCounter. Counting is skipped for flagged cheaters and zero
 * amounts, and any exception is swallowed.
 */
using kairo;
using system;
using data;

namespace main
{

	//プレイ状況のカウンターをする
	// pick ピックアップ
	// chal 挑戦
	// recov 突入時回復
	// cnti 突入時継続
	// card 図鑑情報リセット
	// skil スキル
	// lot ロット抽選
	// lot_it ロット抽選 アイテム
	// lot_pa ロット抽選 パーツ
	// lot_pl ロット抽選 機体
	// lot_pr ロット抽選 上級パーツ
	// spd スピード
	// sta 体力
	// item アイテム
	// money おかねに関すること
	// build 施設強化
	// reuse リサイクル
	// g+エリアID ゲリラ

	public class Counter
	{

		//データアップしていくために必要なタグ一覧
		public static readonly string[] TYPENAMES = new string[]{
		  "pick","chal","recov","cnti","card","skil","lot","spd","sta",
		  "item","money","build","reuse","pts","gtol","pht","g","mig"
		  ,"trn","arena"
        };

		/// <summary>
		/// The order must match TYPENAMES, since each value's number indexes it; Arena is 19 and
		/// maps to "arena".
		/// </summary>
		public enum Type
		{
			Picking,
			Challenge,
			Recovery,
			Continue,
			CardReset,
			Skill,
			Lottery,
			Speed  ,
			Stamina,
			Item ,
			Money ,
			Building ,
			Reuse ,
			Point ,
			GoldTool ,
			Photo ,
			Guerrilla ,
			Migration,
			Trunk,
			Arena
		};

		public static void CountUp ( Type type, int up = 1, object data = null ) {
			try {
				KairoService service = KairoService.GetInstance();

				if ( service.IsCheater() ) {
					return;
				}

				if ( up == 0 ) {
					return;
				}

				string typename = TYPENAMES[(int)type];

				// Lottery needs a LotData, for example id 2 gives "lot_pa"; Guerrilla appends the
				// area id, so area 5 gives "g5".
				if ( type == Type.Lottery ) {
					LotData d = (LotData)data;
					if ( d.id_ == 0 ) {
						typename += "_it";
					}
					if ( d.id_ == 2 ) {
						typename += "_pa";
					}
					if ( d.id_ == 1 ) {
						typename += "_pl";
					}
					if ( d.id_ == 3 ) {
						typename += "_pr";
					}
				}

				if ( type == Type.Guerrilla ) {
					AreaData d = (AreaData)data;
					typename += d.id_;
				}

				service.AccessCounter ( 0, typename, up );
			} catch ( System.Exception ) {}
		}

	}

}
