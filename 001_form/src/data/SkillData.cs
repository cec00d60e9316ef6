/*
 * Holds one skill's definition, parsed from a tab-separated record, together with its saved
 * discovery state, and supplies level lookups and the "potential" formula evaluation used by
 * battle code. Load reads the columns in a fixed order into level-indexed parallel tables, which
 * GetAcquirePoint, GetValue, GetShotNum, GetFuel and GetCountMax read either exactly at a
 * breakpoint level or between two breakpoints through Graph.Easing. The static GetPotentValue
 * overloads all end in one worker that evaluates postfix formulas with GetPotentFormulaValue and
 * may add IQ growth described by the command table CMDPARAMLIST. The static apdat_ is set by the
 * string constructor and read by GetAcquirePoint, GetEnchant and PotentValue.Init, and two static
 * scratch arrays are reused on every call, so a returned potential result must be read before the
 * next call.
 */
using kairo.common.cfg;
using bririlin.unity.util;
using bririlin.unity.graph;
using java.util;
using java.lang;
using java.io;
using game;
using main;

namespace data {

	/**
	 * スキルデータ
	 */
	public class SkillData : BaseData {

		/// <summary>
		/// Shared by every instance and filled lazily by the string constructor; the parameterless
		/// constructor leaves it alone, so GetAcquirePoint, GetEnchant and PotentValue.Init need at
		/// least one string-constructed instance to have run first.
		/// </summary>
		public static AppData apdat_;


		// 必要データ --------------
		// スキル名
		public string name_;

		// 種別
		public int type_;

		// アイコン
		public int icon_;

		// 属性
		public int attribute_;

		// グループ
		public int groupId_;

		// 優先度
		public int priority_;

		// 一般公開レベル
		public int[] commonOpenLevel_;

		// バッドエンチャントの最大数
		public const int BADENCHANT_MAX = 10;

		// 初期配置で発見しているかどうか
		public const int FLAG_INIT_FIND = 1;

		// バッドスキルかどうか
		public const int FLAG_BAD = 2;

		// 付加効果が表示されているかどうか
		public const int FLAG_POTENCE_NOTICE = 4;

		// 衝撃的な外見をしているかどうか
		public const int FLAG_IMPACT_POINT = 8;

		// 継続スキルかどうか
		public const int FLAG_CONTINUE = 16;

		// 燃料消費という行為自体が自分の消耗品を回復するかどうか
		public const int FLAG_SELF_FUEL_HEAL = 32;

		// 敵からのAIの利用回避候補かどうか
		public const int FLAG_AI_NG = 64;

		// 出しただけでチェック終了するかどうか
		public const int FLAG_USE_SKIP = 128;

		// 一覧で表示しないかどうか
		public const int FLAG_HIDE = 256;

		// シングルモード時のみ使用可能かどうか
		public const int FLAG_SING_LIVE = 512;

		// 数値を見せるかどうか
		public const int FLAG_SHOW_VALUE = 1024;

		// バフかどうか
		public const int FLAG_BUFF = 2048;

		// タップの時にはロックオンを行うかどうか
		public const int FLAG_LOCKON = 4096;

		// オーラかどうか
		public const int FLAG_AURA = 8192;


		/*
		 * 状態
		 */
		// 未発見
		public const int STATE_UNFOUND = 0;

		// 発見
		public const int STATE_FOUND = 1;

		// 状態
		public int state_;

		// 新規かどうか
		public bool new_;

		// 閲覧済みかどうか
		public bool read_;

		// ソート値
		public int sort_;


		// スキルの種別
		public const int TYPE_PASSIVE = 0; // パッシブ
		/// <summary>
		/// type_ indexes TYPENAMES and TYPENAMES_LONG, which each hold exactly two entries, for
		/// these two values.
		/// </summary>
		public const int TYPE_ACTIVE = 1; // アクティブ
		/// <summary>
		/// Equals the number of skill types, matching the two name entries.
		/// </summary>
		public const int TYPE_END = 2;

		// 利用利得技能の値の増減の基点種類で使う定数
		public const int AURAREVTYPE_VALUE = 0; // 技能値
		/// <summary>
		/// Chooses which computation applies auraRevValues_: GetAuraRevValue scales values,
		/// GetAuraRevShot shots, and GetEnchantTurn duration; auraRevType_ of -1 means no aura at
		/// all (IsUseAura).
		/// </summary>
		public const int AURAREVTYPE_SHOTS = 1; // 弾数
		public const int AURAREVTYPE_TIME = 2; // 時間

		// IQ補正の基点種類で使う定数
		public const int IQREVTYPE_COMMAND = 0; // 特定の命令
		/// <summary>
		/// With IQREVTYPE_VALUE, _getValue adds IQ growth to the skill's base value; with
		/// IQREVTYPE_COMMAND, the growth goes into potential results for the commands accepted by
		/// IsIqRevCmdId.
		/// </summary>
		public const int IQREVTYPE_VALUE = 1; // 特定の命令の値

		// コマンドコードで使う定数
		public const int CMDID_DUMMY = 0; // ダミー
		/// <summary>
		/// Command ids are row positions in CMDPARAMLIST and slots in the array made by
		/// CreatePotentValues, so a new id needs a new row at the same position.
		/// </summary>
		public const int CMDID_FP = 1; // FP
		public const int CMDID_STEALTH = 2; // STEALTH
		public const int CMDID_AP_MAX = 3; // AP 最大値
		public const int CMDID_FP_MAX = 4; // FP 最大値
		public const int CMDID_SPEED = 5; // SPEED
		public const int CMDID_MOBIL = 6; // MOBIL
		public const int CMDID_HIT = 7; // ヒット率
		public const int CMDID_DEFENSE = 8; // 防御力
		public const int CMDID_OFFENSE = 9; // 攻撃力
		public const int CMDID_HEAL_AP = 10; // APを回復する
		public const int CMDID_HEAL_FP = 11; // FPを回復する
		public const int CMDID_DAMAGE = 12; // ダメージを与える
		public const int CMDID_RESIST_ENCHANT = 13; // エンチャント抵抗
		public const int CMDID_ATTR_GUARD = 14; // ダメージを防ぐ
		public const int CMDID_DMG_RECV = 15; // ダメージを減らす
		public const int CMDID_HOMING = 16; // ホーミング
		public const int CMDID_ENCHANT = 17; // エンチャントを付加する
		public const int CMDID_REMOVE_ENCHANT = 18; // エンチャントを解除する
		public const int CMDID_BADENCHANT_RATIO = 19; // バッドエンチャント確率
		public const int CMDID_SKIP = 20; // 回避
		public const int CMDID_TO_AIR = 21; // 空属性に変更する
		public const int CMDID_TO_GROUND = 22; // 地属性に変更する
		public const int CMDID_CRITICAL = 23; // 急所率
		public const int CMDID_STATUS_TOUGH = 24; // タフネス
		public const int CMDID_STATUS_IQ = 25; // IQ
		public const int CMDID_STATUS_SPEED = 26; // スピード
		public const int CMDID_STATUS_AIM = 27; // エイム
		public const int CMDID_STATUS_REACT = 28; // リアクト
		public const int CMDID_STATUS_LUCK = 29; // ラック
		public const int CMDID_STATUS_ATK_TEC = 30; // 攻撃技術
		public const int CMDID_STATUS_DEF_TEC = 31; // 防御技術
		public const int CMDID_ARMS_MASTERY = 32; // 武器習得
		public const int CMDID_ATTR_DEFENSE = 33; // 属性付加防御力ダメージ
		public const int CMDID_ATTR_EVADE = 34; // 属性付加回避ダメージ
		public const int CMDID_ATTR_OFFENSE = 35; // 属性付加攻撃力ダメージ
		public const int CMDID_SIZE_OFFENSE = 36; // サイズ差大ダメージ
		public const int CMDID_SIZE_HIT = 37; // サイズ差大命中率
		public const int CMDID_REVISE_EXP = 38; // 取得経験値補正
		public const int CMDID_REVISE_MONEY = 39; // 取得資金補正
		public const int CMDID_REVISE_DROP = 40; // ドロップ率補正
		public const int CMDID_PICKING = 41; // 回収
		public const int CMDID_SCOUTING = 42; // 索敵
		public const int CMDID_MILEAGE = 43; // 総走行距離
		public const int CMDID_ACTIVEGAUGE = 44; // アクティブゲージ回復
		public const int CMDID_SLIPDAMAGE = 45; // 継続ダメージ
		public const int CMDID_LEADOFF = 46; // 初手
		public const int CMDID_CRITICAL_RECV = 47; // 急所を受けにくくする
		public const int CMDID_TROUBLE = 48; // 実行できなくさせる
		public const int CMDID_INVALID_DAMAGE = 49; // 親和性を無視する
		public const int CMDID_MULTI_LOCKON = 50; // 複数ロックオン
		public const int CMDID_HATE = 51; // 狙われやすくさせる
		public const int CMDID_ATTENTION = 52; // 注目させる
		public const int CMDID_COVER = 53; // かばう
		public const int CMDID_BARRIER = 54; // 貫通ダメージ
		public const int CMDID_ARMS_REPLENISH = 55; // 武器弾補充
		public const int CMDID_AUTO_HEAL_AP = 56; // ターン開始後にAPを回復する
		public const int CMDID_AUTO_HEAL_FP = 57; // ターン開始後にFPを回復する
		public const int CMDID_LEAVE = 58; // 戦場に残れなくさせる
		public const int CMDID_INDUSTRY = 59; // 産業力
		public const int CMDID_STRENGTH = 60; // 戦力
		public const int CMDID_AURA = 61; // オーラ
		public const int CMDID_AURA_SPEED = 62; // オーラの影響を受けやすくする
		public const int CMDID_TALISMAN = 63; // 護符
		public const int CMDID_TIMELIMIT = 64; // 残り時間
		public const int CMDID_SALVAGE = 65; // 残弾改善
		public const int CMDID_ENEMY_INCREASE = 66; // 敵出現
		public const int CMDID_RANKPOINT_BONUS = 67; // RPボーナス
		public const int CMDID_CARD_VALUE = 68; // カード枚数
		public const int CMDID_ANTI_MATERIAL = 69; // 対物性能
		public const int CMDID_ANTI_PERSONAL = 70; // 対人性能
		public const int CMDID_GUNS_REPLENISH = 71; // 銃弾補充
		public const int CMDID_BEAM_ENERGY = 72; // ビームエネルギー
		public const int CMDID_PHOTO = 73; // 写真
		/// <summary>
		/// Row count of CMDPARAMLIST (its rows run from id 0 to 73) and length of the array built
		/// by CreatePotentValues.
		/// </summary>
		public const int CMDID_END = 74;

		// CMDPARAMLISTで使う定数
		public const int CMDFLAG_DOUBLE = 1; // 攻防で値が変わるかどうか
		/// <summary>
		/// Tested through CheckCommand; commands without this bit start their PotentValue rows at
		/// -1 and never qualify for IQ growth in IsIqRevCmdId.
		/// </summary>
		public const int CMDFLAG_ADDITION = 2; // ポテンシャルを付けられるかどうか
		public const int CMDFLAG_ACTION = 4; // 時限能力値を変更できるかどうか
		public const int CMDFLAG_VALUE_ONLY = 8; // 値だけ採用するかどうか

		/// <summary>
		/// Column indices into a CMDPARAMLIST row; index 0 doubles as the slot of a potential block
		/// whose first number holds the command id, which GetPotentValue reads back.
		/// </summary>
		public const int CMDPARAM_FLAG = 0; // フラグ
		/// <summary>
		/// Names the potential slot that receives IQ growth in GetPotentValue; most rows use 1,
		/// while the enchant add and remove rows use 2.
		/// </summary>
		public const int CMDPARAM_VALUE_INDEX = 1; // ポテンシャルによる値変化があるインデックスの基点番号
		/// <summary>
		/// Holds -1 for none, otherwise a band base plus an index; GetPotentValue splits it with
		/// division and remainder by CPSTYPE_PARTS, e.g. CPSTYPE_CHARA + 3 = 203 gives band 200 and
		/// pilot status 3.
		/// </summary>
		public const int CMDPARAM_STATUS = 2; // ステータス参照

		// 追加情報のタイプ
		public const int CPSTYPE_FIGHTER = 0;
		/// <summary>
		/// Band bases are multiples of 100 so an index fits below each; CPSTYPE_PARTS, being 100,
		/// is also the divisor of every percentage calculation in this class. Codes in the 100 band
		/// match no branch in GetPotentValue, so their stat contribution there stays 0.
		/// </summary>
		public const int CPSTYPE_PARTS = 100;
		public const int CPSTYPE_CHARA = 200;
		public const int CPSTYPE_RESIST_EN = 300;
		public const int CPSTYPE_BADEN_RATIO = 400;

		// 使用条件で使う定数
		public const int TERMID_HP = 0; // HP
		public const int TERMID_FP = 1; // FP
		public const int TERMID_STEALTH = 2; // STEALTH
		public const int TERMID_SPEED = 3; // SPEED
		public const int TERMID_MOBIL = 4; // MOBIL
		public const int TERMID_ATTRIBUTE = 5; // 属性
		public const int TERMID_ARMS = 6; // 武器
		public const int TERMID_RANDOM = 7; // ランダム
		/// <summary>
		/// Maps a TERMID condition type to an index into a fighter's status_ and statusMax_; types
		/// 0 to 4 map straight through, while -1 marks types that CheckTermPotence reads some other
		/// way.
		/// </summary>
		public static readonly int[] TERMIDSTATUS = new int[] {
				0, 1, 2, 3, 4, -1
				, -1, -1, -1, -1
		};
		/// <summary>
		/// Still covered by TERMIDSTATUS, whose ten entries reach index 9.
		/// </summary>
		public const int TERMID_ENCHANT = 8; // エンチャント
		public const int TERMID_MACHINE = 9; // メック

		// 計算式で使う定数
		public const int SYMBOLTYPE_NUMBER = 0;
		/// <summary>
		/// Formula tokens are (type, value) pairs: NUMBER pushes its value, OPERATOR pops two,
		/// ARGUMENT pushes the caller's value, STATUS pushes a raw pilot status and RSTATUS pushes
		/// a damped status plus 100.
		/// </summary>
		public const int SYMBOLTYPE_OPERATOR = 1;
		public const int SYMBOLTYPE_ARGUMENT = 2;
		public const int SYMBOLTYPE_STATUS = 3;
		public const int SYMBOLTYPE_RSTATUS = 4;
		/// <summary>
		/// The operator token's value selects one of these; any other value pushes the code number
		/// itself after popping two.
		/// </summary>
		public const int SYMBOL_OP_ADD = 0;
		public const int SYMBOL_OP_SUB = 1;
		public const int SYMBOL_OP_MUL = 2;
		public const int SYMBOL_OP_DIV = 3;
		/// <summary>
		/// Each code is passed unchanged as the index to pilot_.GetStatus; codes outside 0 to 5
		/// push 0.
		/// </summary>
		public const int SYMBOL_ST_TOUGH = 0;
		public const int SYMBOL_ST_IQ = 1;
		public const int SYMBOL_ST_SPEED = 2;
		public const int SYMBOL_ST_AIM = 3;
		public const int SYMBOL_ST_REACT = 4;
		public const int SYMBOL_ST_LUCK = 5;
		/// <summary>
		/// Same indices as the SYMBOL_ST codes, but the result is damped and offset before being
		/// pushed.
		/// </summary>
		public const int SYMBOL_RST_TOUGH = 0;
		public const int SYMBOL_RST_IQ = 1;
		public const int SYMBOL_RST_SPEED = 2;
		public const int SYMBOL_RST_AIM = 3;
		public const int SYMBOL_RST_REACT = 4;
		public const int SYMBOL_RST_LUCK = 5;

		// 使用条件で使う定数
		public const int OP_NOT_EQUAL = 0;
		public const int OP_GREATER_EQUAL = 1;
		public const int OP_LESS_EQUAL = 2;
		public const int OP_EQUAL = 3;
		public const int OP_GREATER = 4;
		public const int OP_LESS = 5;

		// 使用条件で使うタイミング
		public const int TIMING_ALWAYS = 0; // 常時
		/// <summary>
		/// CheckTermPotence accepts an ALWAYS term at any timing, a DEFENSE term during both
		/// DEFENSE and HIT, and the other timings only when equal.
		/// </summary>
		public const int TIMING_OFFENSE = 1; // 攻撃開始
		public const int TIMING_DEFENSE = 2; // 防御開始
		public const int TIMING_HIT = 3; // 命中時
		public const int TIMING_TURN = 4; // ターン開始／終了

		// オーラのグループ上限
		public const int AURAGROUP_MAX = 3;

		// 燃焼
		public const int ID_BURN = 0;

		// 麻痺
		public const int ID_SHORT = 1;
		public const int ID_PARALYSIS = 3;

		// 故障
		public const int ID_BREAK = 4;

		// 燃料漏れ
		public const int ID_FUEL_LEAK = 5;

		// 機能停止
		public const int ID_STALL = 6;

		// 目くらまし
		public const int ID_BLIND = 7;

		// 気絶
		public const int ID_FAINT = 8;

		// カード修復
		public const int ID_CARD_HEAL = 20;

		// カード異常
		public const int ID_CARD_TROUBLE = 21;

		// 再塗装
		public const int ID_REPAINT = 121;

		// カード損壊
		public const int ID_CARDCHANGE = 120;

		// 移動禁止
		public const int ID_FREE_STOP = 123;

		// 領域を白く
		public const int ID_WHITE_AREA = 125;

		// 領域を青く
		public const int ID_BLUE_AREA = 126;

		// 写真
		public const int ID_PHOTO = 153;


		/// <summary>
		/// Indexed by type_, so only TYPE_PASSIVE and TYPE_ACTIVE have names.
		/// </summary>
		public static readonly string[] TYPENAMES = new string[] { "ｱﾋﾞﾘﾃｨ", "ﾉｰﾏﾙ" };
		public static readonly string[] TYPENAMES_LONG = new string[] { "ｱﾋﾞﾘﾃｨ", "ﾉｰﾏﾙｽｷﾙ" };

		/// <summary>
		/// One row per command id holding {flag bits, value slot, status code}; the field is
		/// assigned once, but its arrays can still be written.
		/// </summary>
		public static readonly int[][] CMDPARAMLIST;

		/// <summary>
		/// Rows are found by position, so their order must follow the CMDID numbering; e.g. row 17
		/// for CMDID_ENCHANT is {ADDITION|ACTION, 2, -1}.
		/// </summary>
		static SkillData() {
			CMDPARAMLIST = new int[][] {
													// ダミー
													new int[] { 0, 1, -1 },
													// FP
													new int[] { CMDFLAG_ADDITION | CMDFLAG_ACTION, 1, 1 },
													// STEALTH
													new int[] { CMDFLAG_ADDITION, 1, 2 },
													// AP 最大値
													new int[] { CMDFLAG_ADDITION, 1, 0 },
													// FP 最大値
													new int[] { CMDFLAG_ADDITION, 1, 1 },
													// SPEED
													new int[] { CMDFLAG_ADDITION, 1, 3 },
													// MOBIL
													new int[] { CMDFLAG_ADDITION, 1, 4 },
													// ヒット率
													new int[] { CMDFLAG_ADDITION, 1, 5 },
													// 防御力
													new int[] { CMDFLAG_ADDITION, 1, 6 },
													// 攻撃力
													new int[] { CMDFLAG_ADDITION, 1, CPSTYPE_PARTS + 12 },
													// APを回復する
													new int[] { CMDFLAG_ADDITION | CMDFLAG_ACTION, 1, 0 },
													// FPを回復する
													new int[] { CMDFLAG_ADDITION | CMDFLAG_ACTION, 1, 1 },
													// ダメージを与える
													new int[] { CMDFLAG_ADDITION | CMDFLAG_ACTION, 1, 0 },
													// エンチャント抵抗
													new int[] { CMDFLAG_DOUBLE | CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, CPSTYPE_RESIST_EN },
													// ダメージを防ぐ
													new int[] { CMDFLAG_DOUBLE | CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// ダメージを減らす
													new int[] { CMDFLAG_ADDITION, 1, -1 },
													// ホーミング
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, CPSTYPE_PARTS },
													// エンチャントを付加する
													new int[] { CMDFLAG_ADDITION | CMDFLAG_ACTION, 2, -1 },
													// エンチャントを解除する
													new int[] { CMDFLAG_ACTION, 2, -1 },
													// バッドエンチャント確率
													new int[] { CMDFLAG_DOUBLE | CMDFLAG_ADDITION, 1, CPSTYPE_BADEN_RATIO },
													// 回避
													new int[] { CMDFLAG_ACTION, 1, -1 },
													// 空属性に変更する
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, 11 },
													// 地属性に変更する
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, 12 },
													// 急所率
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// タフネス
													new int[] { CMDFLAG_ADDITION, 1, CPSTYPE_CHARA + 0 },
													// IQ
													new int[] { CMDFLAG_ADDITION, 1, CPSTYPE_CHARA + 1 },
													// スピード
													new int[] { CMDFLAG_ADDITION, 1, CPSTYPE_CHARA + 2 },
													// エイム
													new int[] { CMDFLAG_ADDITION, 1, CPSTYPE_CHARA + 3 },
													// リアクト
													new int[] { CMDFLAG_ADDITION, 1, CPSTYPE_CHARA + 4 },
													// ラック
													new int[] { CMDFLAG_ADDITION, 1, CPSTYPE_CHARA + 5 },
													// 攻撃技術
													new int[] { CMDFLAG_ADDITION, 1, CPSTYPE_CHARA + 6 },
													// 防御技術
													new int[] { CMDFLAG_ADDITION, 1, CPSTYPE_CHARA + 7 },
													// 武器習得
													new int[] { CMDFLAG_DOUBLE | CMDFLAG_ADDITION, 1, -1 },
													// 属性付加防御力ダメージ
													new int[] { CMDFLAG_DOUBLE | CMDFLAG_ADDITION, 1, 6 },
													// 属性付加回避ダメージ
													new int[] { CMDFLAG_DOUBLE | CMDFLAG_ADDITION, 1, 4 },
													// 属性付加攻撃力ダメージ
													new int[] { CMDFLAG_DOUBLE | CMDFLAG_ADDITION, 1, CPSTYPE_PARTS + 12 },
													// サイズ差大ダメージ
													new int[] { CMDFLAG_DOUBLE | CMDFLAG_ADDITION, 1, CPSTYPE_PARTS + 12 },
													// サイズ差大命中率
													new int[] { CMDFLAG_DOUBLE | CMDFLAG_ADDITION, 1, 5 },
													// 取得経験値補正
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 取得資金補正
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// ドロップ率補正
													new int[] { CMDFLAG_ADDITION, 1, -1 },
													// 回収
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 索敵
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 総走行距離
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// アクティブゲージ回復
													new int[] { CMDFLAG_ADDITION | CMDFLAG_ACTION, 1, -1 },
													// 継続ダメージ
													new int[] { CMDFLAG_ADDITION | CMDFLAG_ACTION, 1, 0 },
													// 初手
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 急所を受けにくくする
													new int[] { CMDFLAG_ADDITION, 1, -1 },
													// 実行できなくさせる
													new int[] { CMDFLAG_ACTION, 1, -1 },
													// 親和性を無視する
													new int[] { CMDFLAG_VALUE_ONLY, 1, -1 },
													// 複数ロックオン
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 狙われやすくさせる
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, 13 },
													// 注目させる
													new int[] { CMDFLAG_ADDITION, 1, -1 },
													// かばう
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 貫通ダメージ
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 武器弾補充
													new int[] { CMDFLAG_ADDITION | CMDFLAG_ACTION, 1, -1 },
													// ターン開始後にAPを回復する
													new int[] { CMDFLAG_ADDITION, 1, 0 },
													// ターン開始後にFPを回復する
													new int[] { CMDFLAG_ADDITION, 1, 1 },
													// 戦場に残れなくさせる
													new int[] { CMDFLAG_ACTION, 1, -1 },
													// 産業力
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 戦力
													new int[] { CMDFLAG_ADDITION, 1, -1 },
													// オーラ
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// オーラの影響を受けやすくする
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 護符
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 残り時間
													new int[] { CMDFLAG_ADDITION, 1, -1 },
													// 残弾改善
													new int[] { CMDFLAG_VALUE_ONLY, 1, -1 },
													// 敵出現
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// RPボーナス
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// カード枚数
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 対物性能
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 対人性能
													new int[] { CMDFLAG_ADDITION | CMDFLAG_VALUE_ONLY, 1, -1 },
													// 銃弾補充
													new int[] { CMDFLAG_ADDITION | CMDFLAG_ACTION, 1, -1 },
													// ビームエネルギー
													new int[] { CMDFLAG_ADDITION, 1, -1 },
													// 写真
													new int[] { CMDFLAG_ADDITION, 1, -1 }
											};
		}


		// 取得必要ポイント
		private int[] levels_;
		/// <summary>
		/// levels_ holds the level breakpoints lowest first; this array and acquireIqs_, values_,
		/// shotNums_, fuels_ and countsMax_ are read with the same index and the next one, so each
		/// needs at least as many entries as levels_.
		/// </summary>
		private int[] acquirePoints_;
		private int[] acquireIqs_;
		private int[] values_;
		/// <summary>
		/// Positive entries are stored ten times larger by Load.
		/// </summary>
		private int[] shotNums_;

		// 使用可能な局面
		public bool[] usableScene_;

		// 燃料
		public int[] fuels_;

		// 残弾数
		public int[] countsMax_;

		// 影響対象数
		public int target_;

		// 影響範囲
		public int scope_;

		// 影響数制限
		public int targetsLimit_;

		// 影響範囲の対象
		public int[] targetArea_;

		// 武器のセット
		public bool armsSelect_;
		public int[] armsCategories_;

		// カードのセット
		public bool cardSelect_;

		// 自分か相手の移動力
		public int movementPer_;

		// 利用利得技能の値の増減の基点種類
		public int auraRevType_;
		/// <summary>
		/// Two endpoints, [0] and [1], eased over 9 aura-level steps; the result is a percentage
		/// where 100 leaves the value unchanged.
		/// </summary>
		public int[] auraRevValues_;

		// IQ補正
		public int iqRevType_; // IQ補正の基点
		/// <summary>
		/// IQ at or below this gives no growth, because the excess is floored at 0.
		/// </summary>
		public int iqRevMin_; // 補正値がここまで届かなければ発生しない
		/// <summary>
		/// A positive value turns IQ growth on (IsIqRevise) and multiplies the excess IQ.
		/// </summary>
		public int iqRevRatio_; // 補正値の強さ
		/// <summary>
		/// Divisor of the threshold, so a row with IQ growth enabled needs it nonzero.
		/// </summary>
		public int iqRevStep_; // 一度に上がる最低値
		/// <summary>
		/// An empty list lets every addition-flagged command qualify in IsIqRevCmdId.
		/// </summary>
		public int[] iqRevCmdIds_; // 補正されるコマンドのID

		// 状態外見
		public int statusBoxType_;
		public int statusBoxEffect_;

		// 効果エフェクトID
		// 使用者
		public int effectUser_;
		// 対象者
		public int effectTarget_;

		// 効果音ID
		// 使用者
		public int seUser_;
		// 対象者
		public int seTarget_;

		// 使用時ポテンシャル
		public int[][][][] usePotentTerms_;
		/// <summary>
		/// An array of potential blocks; a block's [0][0][0] is its command id (see GetPotentParam)
		/// and block[slot][i] is the formula for result i of that slot.
		/// </summary>
		public int[][][][] usePotence_;

		// エンチャント
		public int enchantRatio_;

		// エンチャント抵抗力データ
		public int[][] enchantResist_;

		// エンチャント継続時間補正基本値
		public int enchantEnemyTimeRevise_;

		// エンチャントポテンシャルを利用するタイミング
		public int enchantPotentTiming_;

		// エンチャントオーダー
		public int enchantOrder_;

		// 状態外見
		public int enchantStatusBoxGive_;
		public int enchantEffectGive_;
		public int enchantStatusBoxApply_;
		public int enchantEffectApply_;

		// 効果音ID
		public int enchantSeGive_;
		public int enchantSeApply_;

		// エンチャントポテンシャル
		public int[][][][] enchantPotentTerms_;
		/// <summary>
		/// Same block layout as usePotence_.
		/// </summary>
		public int[][][][] enchantPotence_;
		public int enchantPotentMax_;

		// エンチャント継続効果時間
		public int enchantTurnMin_;
		/// <summary>
		/// [0] is the lower bound and the optional [1] the upper bound that GetEnchantTurn(bool)
		/// draws between; a positive [0] also makes IsEnchant true.
		/// </summary>
		public int[] enchantTurn_; // 発動有利、不利

		// オーラエフェクト、グループ、優先度
		public int auraEffect_;
		public int auraGroup_;
		public int auraPriority_;

		// オーラ常時発動
		public bool auraAlways_;

		// バッドエンチャント発生率補正
		public int[][] badEnchantRatio_;

		/// <summary>
		/// Each text column is split on the literal "&lt;br&gt;" into one string per line.
		/// </summary>
		public string[] textUse_; // 使用時テキスト
		public string[] textUsePotence_; // 使用時付加効果テキスト
		public string[] textEnchant_; // エンチャントテキスト
		public string[] textEnchantPotence_; // エンチャント付加効果テキスト
		public string[] textEnchantLost_; // エンチャント効果失効テキスト


		// 解説
		public string comment_;
		/// <summary>
		/// Template that GetExplain fills with the computed value through StringUtil.Replace.
		/// </summary>
		private string explain_;


		


		/**
		 * constructor
		 */
		public SkillData() { }

		/// <summary>
		/// Only the first construction fetches AppData; every later one reuses the shared
		/// reference.
		/// </summary>
		public SkillData(string src) {

			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}

			Load(src);
		}

		/**
		 * データ読み込み
		 */
		public void Load(string src) {

			// Each field consumes exactly one column in this fixed order, so adding a column to
			// the data means moving every later read; a record with too few columns throws when
			// idx passes the end.
			int idx = 0;

			// Tab separates columns, so no field, text included, can contain a tab.
			string[] srcs = StringUtil.Split(src, "\t");

			// id_ and, at the end, flag_ are inherited from BaseData.
			id_ = JInteger.ParseInt(srcs[idx++]);
			name_ = srcs[idx++]; // 名前
			type_ = JInteger.ParseInt(srcs[idx++]); // タイプ
			icon_ = JInteger.ParseInt(srcs[idx++]); // アイコン
			attribute_ = JInteger.ParseInt(srcs[idx++]); // 属性
			groupId_ = JInteger.ParseInt(srcs[idx++]); // グループ
			priority_ = JInteger.ParseInt(srcs[idx++]); // 優先度
			commonOpenLevel_ = Util.GetIntArray(srcs[idx++]); // 一般公開可能な範囲
			levels_ = Util.GetIntArray(srcs[idx++]); // レベルリスト
			acquirePoints_ = Util.GetIntArray(srcs[idx++]); // 必要ポイントリスト
			acquireIqs_ = Util.GetIntArray(srcs[idx++]); // 必要IQリスト
			values_ = Util.GetIntArray(srcs[idx++]); // 値リスト

			// 弾数リスト
			shotNums_ = Util.GetIntArray(srcs[idx++]);
			// Positive shot counts are multiplied by ten while zero and negatives stay as they
			// are, e.g. 3 becomes 30; GetShotNum returns these scaled numbers.
			for (int i = 0; i < shotNums_.Length; i++) {

				if (shotNums_[i] > 0) {
					shotNums_[i] *= 10;
				}
			}

			// 使用可能な局面
			int[] work = Util.GetIntArray(srcs[idx++]);
			// An entry counts as usable only when it is exactly 1; IsField reads index 0 and
			// IsBattle index 1.
			usableScene_ = new bool[work.Length];
			for (int i = 0; i < work.Length; i++) {
				usableScene_[i] = work[i] == 1;
			}

			// 使用時ポテンシャル
			usePotentTerms_ = new int[2][][][];
			enchantPotentTerms_ = new int[2][][][];

			fuels_ = Util.GetIntArray(srcs[idx++]); // 燃料リスト
			countsMax_ = Util.GetIntArray(srcs[idx++]); // 残弾リスト
			target_ = JInteger.ParseInt(srcs[idx++]); // 影響対象
			scope_ = JInteger.ParseInt(srcs[idx++]); // 影響範囲
			targetsLimit_ = JInteger.ParseInt(srcs[idx++]); // 影響数制限
			targetArea_ = Util.GetIntArray(srcs[idx++]); // 影響範囲対象
			// As with cardSelect_ and auraAlways_, only the exact value 1 turns this on.
			armsSelect_ = JInteger.ParseInt(srcs[idx++]) == 1; // 武器選択機能有無
			armsCategories_ = Util.GetIntArray(srcs[idx++]); // 武器カテゴリ
			cardSelect_ = JInteger.ParseInt(srcs[idx++]) == 1; // カード枚数選択機能有無
			movementPer_ = JInteger.ParseInt(srcs[idx++]); // 移動能力補正値

			// オーラ補正
			auraRevType_ = JInteger.ParseInt(srcs[idx++]);
			auraRevValues_ = Util.GetIntArray(srcs[idx++]);

			// IQ補正
			iqRevType_ = JInteger.ParseInt(srcs[idx++]);
			iqRevMin_ = JInteger.ParseInt(srcs[idx++]);
			iqRevRatio_ = JInteger.ParseInt(srcs[idx++]);
			iqRevStep_ = JInteger.ParseInt(srcs[idx++]);
			iqRevCmdIds_ = Util.GetIntArray(srcs[idx++]);

			// 状態外見
			statusBoxType_ = JInteger.ParseInt(srcs[idx++]);
			statusBoxEffect_ = JInteger.ParseInt(srcs[idx++]);

			// 効果エフェクトID
			// 使用者
			effectUser_ = JInteger.ParseInt(srcs[idx++]);
			// 対象者
			effectTarget_ = JInteger.ParseInt(srcs[idx++]);

			// 効果音ID
			// 使用者
			seUser_ = JInteger.ParseInt(srcs[idx++]);
			// 対象者
			seTarget_ = JInteger.ParseInt(srcs[idx++]);

			// 使用時ポテンシャル
			usePotentTerms_[0] = Util.GetInt3Array(srcs[idx++]); // 自身の条件式
			usePotentTerms_[1] = Util.GetInt3Array(srcs[idx++]); // 相手の条件式
			usePotence_ = Util.GetInt4Array(srcs[idx++]); // ポテンシャル

			// エンチャント命中率
			enchantRatio_ = JInteger.ParseInt(srcs[idx++]);

			// エンチャント抵抗力
			enchantResist_ = Util.GetInt2Array(srcs[idx++]);

			// エンチャント継続時間補正基本値
			enchantEnemyTimeRevise_ = JInteger.ParseInt(srcs[idx++]);

			// エンチャントポテンシャルを利用するタイミング
			enchantPotentTiming_ = JInteger.ParseInt(srcs[idx++]);

			// エンチャントオーダー
			enchantOrder_ = JInteger.ParseInt(srcs[idx++]);

			// 状態外見
			enchantStatusBoxGive_ = JInteger.ParseInt(srcs[idx++]);
			enchantEffectGive_ = JInteger.ParseInt(srcs[idx++]);
			enchantStatusBoxApply_ = JInteger.ParseInt(srcs[idx++]);
			enchantEffectApply_ = JInteger.ParseInt(srcs[idx++]);

			// 効果音ID
			// エンチャント判定できた場合にエンチャント所有者の効果音ID
			enchantSeGive_ = JInteger.ParseInt(srcs[idx++]);
			// エンチャント付加した場合にされた側の効果音ID
			enchantSeApply_ = JInteger.ParseInt(srcs[idx++]);

			// エンチャントポテンシャル
			enchantPotentTerms_[0] = Util.GetInt3Array(srcs[idx++]); // 自身の条件式
			enchantPotentTerms_[1] = Util.GetInt3Array(srcs[idx++]); // 相手の条件式
			enchantPotence_ = Util.GetInt4Array(srcs[idx++]); // ポテンシャル
			// Read right after the enchant potential blocks; no computation in this class uses it.
			enchantPotentMax_ = JInteger.ParseInt(srcs[idx++]);

			// エンチャント継続効果時間
			enchantTurnMin_ = JInteger.ParseInt(srcs[idx++]); // 絶対下限
			// The first column is a floor applied to every computed turn unless it is -1.
			enchantTurn_ = Util.GetIntArray(srcs[idx++]); // 発動有利、不利

			// オーラ発動状態:オーラエフェクト、グループ、優先度の順
			auraEffect_ = JInteger.ParseInt(srcs[idx++]); // オーラエフェクト
			auraGroup_ = JInteger.ParseInt(srcs[idx++]); // グループ
			auraPriority_ = JInteger.ParseInt(srcs[idx++]); // 優先度

			// オーラ常時発動
			auraAlways_ = JInteger.ParseInt(srcs[idx++]) == 1;

			// Rows of {index, mode, amount} that CalcBadEnchantRatio applies.
			badEnchantRatio_ = Util.GetInt2Array(srcs[idx++]); // バッドエンチャント確率補正値

			// テキスト
			textUse_ = StringUtil.Split(srcs[idx++], "<br>"); // 使用時テキスト
			textUsePotence_ = StringUtil.Split(srcs[idx++], "<br>"); // 使用時付加効果テキスト
			textEnchant_ = StringUtil.Split(srcs[idx++], "<br>"); // エンチャントテキスト
			textEnchantPotence_ = StringUtil.Split(srcs[idx++], "<br>"); // エンチャント付加効果テキスト
			textEnchantLost_ = StringUtil.Split(srcs[idx++], "<br>"); // エンチャント効果失効テキスト

			// 解説
			comment_ = srcs[idx++];
			explain_ = srcs[idx++];

			// フラグ
			flag_ = JInteger.ParseInt(srcs[idx++]);
		}

		/**
		 * 状態変更
		 */
		public void ChangeState(int state) {

			// new_ is raised only on the change from unfound to found; setting found again, or
			// going back to unfound, leaves it as it was.
			if (state_ == STATE_UNFOUND && state == STATE_FOUND) {
				new_ = true;
			}

			state_ = state;
		}

		/// <summary>
		/// Forces the unfound state first so that a skill with FLAG_INIT_FIND goes through the
		/// unfound-to-found change and is marked new: state_ 0, ChangeState(0) keeps 0,
		/// ChangeState(1) sets new_.
		/// </summary>
		public override void NewGame() {

			state_ = 0;
			new_ = false;

			ChangeState(STATE_UNFOUND);

			if (Check(FLAG_INIT_FIND)) {
				ChangeState(STATE_FOUND);
			}
		}


		/**
		 * @Override 復元
		 */
		public override void Deserialize(InputStream stream) {

			// Reads in the order Serialize writes, a byte then a bool; only these two fields are
			// saved, so read_ and sort_ are not restored.
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
		}

		/**
		 * @Override 保存
		 */
		public override void Serialize(OutputStream os) {

			// The state is written as one signed byte, which holds STATE_UNFOUND and STATE_FOUND.
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
		}


		/**
		 * バトルで利用可能か
		 */
		public bool IsBattle() {
			// Needs usableScene_ to have at least two entries.
			return usableScene_[1];
		}

		/**
		 * フィールドで利用可能か
		 */
		public bool IsField() {
			return usableScene_[0];
		}

		/**
		 * 指定したレベルで必要なスキルポイントを返す
		 */
		public int GetAcquirePoint(int level) {

			// -1 marks a level outside the table and is returned unscaled; any other point is
			// scaled by AppData's percentage and floored at 1 by ClampMin, e.g. 30 at 50% gives
			// 15, and 1 at 50% gives 0, raised to 1.
			int point = _getAcquirePoint(level);
			if (point == -1) {
				return point;
			}

			return AppData.ClampMin(point * apdat_.GetReviseSkillPointRatio() / CPSTYPE_PARTS, 1);
		}

		private int _getAcquirePoint(int level) {

			// Levels below the first or above the last breakpoint return -1; levels_ must not be
			// empty.
			if (level < levels_[0] || levels_[levels_.Length - 1] < level) {
				return -1;
			}

			for (int i = 0; i < levels_.Length; i++) {

				// レベルが等しい
				if (levels_[i] == level) {
					// An exact breakpoint is checked before the span test, so a breakpoint never
					// goes through Easing.
					return acquirePoints_[i];
				}

				// スタートとゴールの間のレベル
				if (levels_[i] <= level && i + 1 < levels_.Length && level <= levels_[i + 1]) {
					// Between breakpoints, e.g. levels {1,5,10} with points {10,30,80} and level
					// 7, the loop reaches i = 1 and calls Easing(30, 80, 5, 2).
					return Graph.Easing(acquirePoints_[i], acquirePoints_[i + 1], levels_[i + 1] - levels_[i], level - levels_[i]);
				}
			}

			return -1;
		}

		/**
		 * 指定したレベルで必要なIQを返す
		 */
		public int GetAcquireIq(int level) {

			int iq = _getAcquireIq(level);
			if (iq == -1) {
				return -1;
			}

			if (level == 1) {
				// Level 1 costs 150% of the table IQ, e.g. 40 becomes 60.
				iq = iq * 150 / CPSTYPE_PARTS;
			}

			return iq;
		}

		private int _getAcquireIq(int level) {

			if (level < levels_[0] || levels_[levels_.Length - 1] < level) {
				return -1;
			}

			// The first breakpoint returns its IQ directly; the loop then starts the first span
			// one level later (sl++), so for levels {1,5} and IQs {20,60}, level 2 also returns 20
			// and level 3 calls Easing(20, 60, 3, 1).
			if (level == levels_[0]) {

				int iq = acquireIqs_[0];
				return iq;
			}

			for (int i = 0; i < levels_.Length; i++) {

				int sl = levels_[i];
				if (i == 0) {
					sl++;
				}

				// レベルが等しい
				if (sl == level) {
					return acquireIqs_[i];
				}

				// スタートとゴールの間のレベル
				if (sl <= level && i + 1 < levels_.Length && level <= levels_[i + 1]) {
					return Graph.Easing(acquireIqs_[i], acquireIqs_[i + 1], levels_[i + 1] - sl, level - sl);
				}
			}

			return -1;
		}

		/// <summary>
		/// 利用した場合の値を返す
		/// レベルから算出
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="item">Item.</param>
		/// <param name="level">Level.</param>
		/// <param name="useAuraLevel">Use aura level.</param>
		public int GetValue(ItemData item, int level, int useAuraLevel = -1) {
			// No fighter is passed and the IQ is 0, so this overload never adds IQ growth.
			return GetValue(null, item, level, useAuraLevel, 0);
		}


		/// <summary>
		/// 弾数を返す
		/// </summary>
		/// <returns>The shot number.</returns>
		/// <param name="fighter">Fighter.</param>
		public int GetShotNum(Fighter fighter) {
			// Without a pilot the level is 1; with one, the pilot's level for this skill id is
			// raised to at least 1.
			int level = 1;

			if (fighter != null && fighter.pilot_ != null) {
				level = AppData.ClampMin(fighter.pilot_.skillLevel_[id_], level);
			}

			return GetShotNum(level);
		}

		/// <summary>
		/// 発動回数を返す
		/// </summary>
		/// <returns>The shot number.</returns>
		/// <param name="level">Level.</param>
		public int GetShotNum(int level) {
			// Unlike the acquire lookups, an out-of-range level returns the first entry instead of
			// -1.
			if (level < levels_[0] || levels_[levels_.Length - 1] < level) {
				return shotNums_ [0];
			}

			for (int i = 0; i < levels_.Length; i++) {
				// レベルが等しい
				if (levels_ [i] == level) {
					return shotNums_ [i];
				}

				// スタートとゴールの間のレベル
				if (levels_ [i] <= level && i + 1 < levels_.Length && level <= levels_ [i + 1]) {
					return Graph.Easing(shotNums_ [i], shotNums_ [i + 1], levels_ [i + 1] - levels_ [i], level - levels_ [i]);
				}
			}

			return shotNums_ [0];
		}


		/// <summary>
		/// 利用した場合の値を返す
		/// レベルから算出
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="from">From.</param>
		/// <param name="item">Item.</param>
		/// <param name="level">Level.</param>
		/// <param name="useAuraLevel">Use aura level.</param>
		public int GetValue(Fighter from, ItemData item, int level, int useAuraLevel = -1, int iq = -1) {

			// -1 asks for the IQ to be taken from the fighter's status 7, and 0 is used when there
			// is no fighter; an explicit IQ is used as given.
			if (iq == -1) {
				iq = 0;

				if (from != null) {
					iq = from.GetStatus(7);
				}
			}

			int value = 0;

			// 固定値のツールという例外処理がある
			if (item != null && item.category_ == 0) {
				value = item.toolValue_;
			} else {
				value = _getValue(from, iq, level);
			}

			// int.MinValue marks a level outside the table and is returned without aura scaling.
			if (value == int.MinValue) {
				return value;
			}


			// Scaled by the aura percentage, which is 100 with no aura level, e.g. 40 at 150
			// becomes 60.
			return value * GetAuraRevValue(useAuraLevel) / CPSTYPE_PARTS;
		}

		private int _getValue(Fighter from, int iq, int level) {

			if (level < levels_[0] || levels_[levels_.Length - 1] < level) {
				return int.MinValue;
			}

			// int.MaxValue stands for "not found yet" and ends the loop as soon as a table value
			// replaces it.
			int value = int.MaxValue;

			for (int i = 0; i < levels_.Length && value == int.MaxValue; i++) {

				// レベルが等しい
				if (levels_[i] == level) {
					value = values_[i];
				}

				// スタートとゴールの間のレベル
				else if (levels_[i] <= level && i + 1 < levels_.Length && level <= levels_[i + 1]) {
					value = Graph.Easing(values_[i], values_[i + 1], levels_[i + 1] - levels_[i], level - levels_[i]);
				}
			}

			if (value == int.MaxValue) {
				return value;
			}

			// The IQ growth applies only with a fighter, growth enabled, and the value-type
			// setting.
			if (from != null && IsIqRevise() && iqRevType_ == IQREVTYPE_VALUE) {

				// Threshold: must = |value| * 100 / iqRevStep_; a value of 0 gives must 0 and
				// skips the growth.
				int must = JMath.Abs (value) * CPSTYPE_PARTS / iqRevStep_;
				if (must > 0) {
					// Each band of size must above the threshold keeps only half of what lies
					// beyond it; e.g. value 20, step 10 gives must 200, and IQ 60, min 20, ratio
					// 10 gives 400, which becomes 200 + 100 = 300, then 3 after dividing by 100,
					// so the value is 23.
					int grow = AppData.ClampMin(iq - iqRevMin_, 0) * iqRevRatio_;
					for(int j=must; j<grow;) {
						grow= j + (grow-j)/2;
						j += must;
					}

					grow /= CPSTYPE_PARTS;

					// Growth pushes away from zero, so negative values become more negative.
					if (value >= 0) {
						value += grow;
					} else {
						value -= grow;
					}
				}
			}

			return value;
		}

		/**
		 * 指定したレベルでの必要燃料を返す
		 */
		public int GetFuel(Fighter fighter) {

			// Same level choice as GetShotNum(Fighter).
			int level = 1;
			if (fighter != null && fighter.pilot_ != null) {
				level = AppData.ClampMin(fighter.pilot_.skillLevel_[id_], level);
			}

			return GetFuel(level);
		}

		public int GetFuel(int level) {

			// Out-of-range levels fall back to the first fuel entry.
			if (level < levels_[0] || levels_[levels_.Length - 1] < level) {
				return fuels_[0];
			}

			for (int i = 0; i < levels_.Length; i++) {

				// レベルが等しい
				if (levels_[i] == level) {
					return fuels_[i];
				}

				// スタートとゴールの間のレベル
				if (levels_[i] <= level && i + 1 < levels_.Length && level <= levels_[i + 1]) {
					return Graph.Easing(fuels_[i], fuels_[i + 1], levels_[i + 1] - levels_[i], level - levels_[i]);
				}
			}

			return fuels_[0];
		}


		/**
		 * 指定したレベルでの残弾最大値を返す
		 */
		public int GetCountMax(Fighter fighter) {

			// Same level choice as GetShotNum(Fighter).
			int level = 1;
			if (fighter != null && fighter.pilot_ != null) {
				level = AppData.ClampMin(fighter.pilot_.skillLevel_[id_], level);
			}

			return GetCountMax(level);
		}

		public int GetCountMax(int level) {

			// Out-of-range levels fall back to the first entry.
			if (level < levels_[0] || levels_[levels_.Length - 1] < level) {
				return countsMax_[0];
			}

			for (int i = 0; i < levels_.Length; i++) {

				// レベルが等しい
				if (levels_[i] == level) {
					return countsMax_[i];
				}

				// スタートとゴールの間のレベル
				if (levels_[i] <= level && i + 1 < levels_.Length && level <= levels_[i + 1]) {
					return Graph.Easing(countsMax_[i], countsMax_[i + 1], levels_[i + 1] - levels_[i], level - levels_[i]);
				}
			}

			return countsMax_[0];
		}


		/**
		 * エンチャントかどうか
		 */
		public bool IsEnchant() {
			// Needs enchantTurn_ to have at least one entry.
			return enchantTurn_[0] > 0;
		}


		/**
		 * スキルタイプを返す
		 */
		public int GetSkillType() {
			return type_;
		}


		/**
		 * 解説を返す
		 */
		public string GetExplain(int level, ItemData item = null) {

			// An item's own explanation is returned as is, without any value substitution.
			if (item != null) {
				return item.explain_;
			}

			// The value is computed with no fighter, so IQ growth never appears in the text.
			return StringUtil.Replace(explain_, JString.ValueOf(GetValue(item, level)));
		}


		/*
		 * ポテンシャル使用条件を返す
		 */
		public static int[][][] GetPotentParam(int[][][][] data, int cmdId) {
			// Linear scan returning the first block whose command id matches, or null; when two
			// blocks share an id, only the first is ever found.
			for (int i = 0; i < data.Length; i++) {
				if (data[i][0][0][0] == cmdId) {
					return data[i];
				}
			}
			return null;
		}

		/*
		 * 指定した効果量を使って追加の効果量を計算する
		 */
		public static int[] GetPotentValue(Fighter fighter, int[][][][] param, int cmdId, int index, SkillData skill, int skillLevel, int useAuraLevel, ItemData item) {
			// Fills the IQ from the fighter's status 7, or 0 without a fighter.
			return GetPotentValue(fighter, fighter != null ? fighter.GetStatus(7) : 0, param, cmdId, index, skill, skillLevel, useAuraLevel, item);
		}
		public static int[] GetPotentValue(Fighter fighter, int iq, int[][][][] param, int cmdId, int index, SkillData skill, int skillLevel, int useAuraLevel, ItemData item) {

			for (int i = 0; i < param.Length; i++) {
				if (param[i][0][0][0] == cmdId) {
					// The base value is the skill's GetValue at the given level, or 1 without a
					// skill; this call goes through the overload that passes no skill to the
					// worker, so the IQ-growth step there is skipped.
					return GetPotentValue(fighter, iq, param[i], index
						, skill != null ? skill.GetValue(fighter, item, skillLevel, useAuraLevel, iq) : 1
					, item);
				}
			}

			return null;
		}

		/*
		 * 指定した効果量を使って追加の効果量を計算する
		 */
		public static int[] GetPotentValue(Fighter fighter, int[][][] param, int index, SkillData skill, int skillLevel, int useAuraLevel, ItemData item) {
			// skill must not be null here; the value is taken from the fighter's own IQ, and the
			// skill is passed on, so IQ growth may apply.
			return GetPotentValue(fighter, fighter != null ? fighter.GetStatus(7) : 0, param, index, skill, skill.GetValue(fighter, item, skillLevel, useAuraLevel), item);
		}
		public static int[] GetPotentValue(Fighter fighter, int iq, int[][][] param, int index, SkillData skill, int skillLevel, int useAuraLevel, ItemData item) {
			// As above, but the given IQ is used both for the value and for the growth.
			return GetPotentValue(fighter, iq, param, index, skill, skill.GetValue(fighter, item, skillLevel, useAuraLevel, iq), item);
		}

		/*
		 * 指定した効果量を使って追加の効果量を計算する
		 */
		public static int[] GetPotentValue(Fighter fighter, int[][][] param, int index, int value, ItemData item) {
			// No skill is passed, so the result never includes IQ growth.
			return GetPotentValue(fighter, fighter != null ? fighter.GetStatus(7) : 0, param, index, value, item);
		}
		public static int[] GetPotentValue(Fighter fighter, int iq, int[][][] param, int index, int value, ItemData item) {
			return GetPotentValue(fighter, iq, param, index, null, value, item);
		}
		/// <summary>
		/// Returns null when the slot index is past the block; GetEnchant relies on this for its
		/// optional slots.
		/// </summary>
		public static int[] GetPotentValue(Fighter fighter, int iq, int[][][] param, int index, SkillData skill, int value, ItemData item) {

			if (index >= param.Length) {

				return null;
			}

			// One shared two-entry buffer, cleared and returned by every call; a result must be
			// read or copied before the next GetPotentValue call overwrites it.
			int[] result = getPotentValue_result;
			result[0] = result[1] = 0;

			// Slot 0 is the flag slot, and its first number, the command id, is returned in
			// result[0].
			if (index == CMDPARAM_FLAG) {

				result[0] = param[index][0][0];

				return result;
			}

			// Formula i fills result[i], so a slot holds at most two formulas; empty formulas
			// leave 0.
			for (int i = 0; i < param[index].Length; i++) {

				if (param[index][i].Length == 0) {
					continue;
				}

				result[i] = GetPotentFormulaValue(fighter, param[index][i], value, item);
			}

			int cmdId = param[CMDPARAM_FLAG][0][0];
			// Growth applies only to the command's value slot from CMDPARAMLIST, with both skill
			// and fighter given and the command accepted by IsIqRevCmdId.
			if (index == CMDPARAMLIST[cmdId][CMDPARAM_VALUE_INDEX] && skill != null && fighter != null && skill.IsIqRevCmdId(cmdId)) {

				int status = CMDPARAMLIST[cmdId][CMDPARAM_STATUS];

				int st = -1;
				if (status != -1) {
					// Splits the status code, e.g. 203 gives band 200 and index 3.
					st = status / CPSTYPE_PARTS * CPSTYPE_PARTS;
					status %= CPSTYPE_PARTS;
				}

				int v = result[0];
				// With a status code and a nonzero percent part, the fighter's stat times that
				// percent is added to the base before the threshold is taken, e.g. {5, 20} with
				// stat 50 gives v = 5 + 10 = 15.
				if (status != -1 && result[1] != 0) {
					int sv = 0;

					if (st == CPSTYPE_FIGHTER) {
						sv = fighter.statusMax_[status];
					}

					// Checked after statusMax_, so the arms spec takes precedence whenever
					// actInfoArms_ is set.
					if (st == CPSTYPE_FIGHTER && fighter.actInfoArms_ != null) {
						sv = fighter.actInfoArms_.GetSpeck(status);
					}

					if (st == CPSTYPE_CHARA && fighter.pilot_ != null) {
						sv = fighter.pilot_.GetStatus(status);
					}

					// The resist and bad-enchant bands read the fighter's array at the slot index,
					// not at the decoded status index.
					if (st == CPSTYPE_RESIST_EN) {
						sv = fighter.resistEnchant_[index];
					}

					if (st == CPSTYPE_BADEN_RATIO) {
						sv = fighter.badEnchantRatio_[index];
					}

					v += sv * result[1] / CPSTYPE_PARTS;
				}


				// Same halving-band growth as _getValue, using this skill's IQ settings.
				int must = JMath.Abs(v) * CPSTYPE_PARTS / skill.iqRevStep_;
				if (must > 0) {
					int grow = AppData.ClampMin(iq - skill.iqRevMin_, 0) * skill.iqRevRatio_;
					for (int j = must; j < grow; ) {
						grow = j + (grow - j) / 2;
						j += must;
					}

					grow /= CPSTYPE_PARTS;

					// Growth is added when v or either result part is positive and subtracted only
					// when all three are zero or below.
					if (v >= 0 || result[0] > 0 || result[1] > 0) {
						result[0] += grow;
					} else {
						result[0] -= grow;
					}
				}
			}

			return result;
		}

		private static int[] getPotentValue_result = new int[2];

		/*
		 * 指定した効果量を使って追加の効果量を計算する（後置記法フォーマット版）
		 */
		private static int[] getPotentFormulaValue_stack = new int[32];
		private static int GetPotentFormulaValue(Fighter fighter, int[] formula, int value, ItemData item) {

			// An empty formula gives 0 and a one-element formula is a plain constant.
			if (formula.Length == 0) {
				return 0;
			}

			// 宣言
			if (formula.Length == 1) {
				return formula[0];
			}

			// 計算
			int[] stack = getPotentFormulaValue_stack;
			int stLen = 0;

			// Tokens come in (type, value) pairs, so a longer formula must have even length; e.g.
			// {2,0, 0,150, 1,2, 0,100, 1,3} with value 40 pushes 40 and 150, multiplies to 6000,
			// pushes 100 and divides to 60.
			for (int i = 0; i < formula.Length; i += 2) {

				int type = formula[i];
				int v = formula[i + 1];

				// A number token leaves v as the literal, which is pushed below.
				if (type == SYMBOLTYPE_NUMBER) {}
				else if (type == SYMBOLTYPE_OPERATOR) {

					// v1 is the deeper entry, so subtraction and division compute v1 - v2 and v1 /
					// v2, with integer division truncating toward zero; a zero divisor throws.
					int v1 = stack[stLen - 2];
					int v2 = stack[stLen - 1];

					stLen -= 2;

					if (v == SYMBOL_OP_ADD) {
						v = v1 + v2;
					} else if (v == SYMBOL_OP_SUB) {
						v = v1 - v2;
					} else if (v == SYMBOL_OP_MUL) {
						v = v1 * v2;
					} else if (v == SYMBOL_OP_DIV) {
						v = v1 / v2;
					}
				} else if (type == SYMBOLTYPE_ARGUMENT) {

					v = value;

					// An argument of int.MaxValue is replaced by 1, with a log line when
					// Config.PRINT is on.
					if (v == int.MaxValue) {
						v = 1;

						if (Config.PRINT) {
							Log.Info("getPotentFomulaValue:引数エラー");
						}
					}
				} else if (type == SYMBOLTYPE_STATUS) {

					int sym = v;

					// Without a fighter or pilot the token pushes 0.
					v = 0;
					if (fighter != null && fighter.pilot_ != null) {

						if (sym == SYMBOL_ST_TOUGH) {
							v = fighter.pilot_.GetStatus(0);
						}

						if (sym == SYMBOL_ST_IQ) {
							v = fighter.pilot_.GetStatus(1);
						}

						if (sym == SYMBOL_ST_SPEED) {
							v = fighter.pilot_.GetStatus(2);
						}

						if (sym == SYMBOL_ST_AIM) {
							v = fighter.pilot_.GetStatus(3);
						}

						if (sym == SYMBOL_ST_REACT) {
							v = fighter.pilot_.GetStatus(4);
						}

						if (sym == SYMBOL_ST_LUCK) {
							v = fighter.pilot_.GetStatus(5);
						}
					}

				} else if (type == SYMBOLTYPE_RSTATUS) {

					int sym = v;

					v = 0;
					if (fighter != null && fighter.pilot_ != null) {

						if (sym == SYMBOL_RST_TOUGH) {
							v = fighter.pilot_.GetStatus(0);
						}

						if (sym == SYMBOL_RST_IQ) {
							v = fighter.pilot_.GetStatus(1);
						}

						if (sym == SYMBOL_RST_SPEED) {
							v = fighter.pilot_.GetStatus(2);
						}

						if (sym == SYMBOL_RST_AIM) {
							v = fighter.pilot_.GetStatus(3);
						}

						if (sym == SYMBOL_RST_REACT) {
							v = fighter.pilot_.GetStatus(4);
						}

						if (sym == SYMBOL_RST_LUCK) {
							v = fighter.pilot_.GetStatus(5);
						}

						// Halves the status, then halves the part above 50 again, e.g. 140 becomes
						// 70, then 60.
						v /= 2;

						if (50 < v) {
							v = 50 + (v - 50) / 2;
						}
					}

					// The 100 offset is added even without a pilot, so the token then pushes 100,
					// which acts as a neutral percentage in a multiply-then-divide formula.
					v += CPSTYPE_PARTS;
				}

				stack[stLen] = v;
				stLen++;
			}

			// The result is the top of the stack; a well-formed formula leaves exactly one value.
			return stack[stLen - 1];
		}

		/*
		 * エンチャント結果を返す
		 */
		public int[] GetEnchant(Fighter from, int level, int useAuraLevel, ItemData item) {
			// Fills the IQ from status 7, or 0 without a fighter.
			return GetEnchant(from, from != null ? from.GetStatus(7) : 0, level, useAuraLevel, item);
		}
		public int[] GetEnchant(Fighter from, int iq, int level, int useAuraLevel, ItemData item) {

			// A nonzero first turn entry means this skill is itself the enchant, applied with its
			// own id, level and ratio.
			if (enchantTurn_[0] != 0) {
				return new int[] { id_, level, enchantRatio_ };
			}

			// Otherwise the enchant comes from this skill's CMDID_ENCHANT potential block, and
			// null is returned when there is none.
			int[][][] param = GetPotentParam(usePotence_, CMDID_ENCHANT);
			if (param == null) {
				return null;
			}

			// Slot 1's first result is the index of the enchant skill in apdat_.skillData_; it is
			// read at once because the next call reuses the same buffer.
			int[] result = GetPotentValue(from, iq, param, 1, this, level, useAuraLevel, item);
			SkillData data = apdat_.skillData_[result[0]];

			// The enchant skill's own ratio is the default, and 100 when it is zero or below.
			int ratio = data.enchantRatio_;
			if (ratio <= 0) {
				ratio = CPSTYPE_PARTS;
			}

			// Slot 2, when present, replaces the ratio with the sum of its two results; it is
			// CMDID_ENCHANT's value slot in CMDPARAMLIST, so IQ growth can raise it.
			result = GetPotentValue(from, iq, param, 2, this, level, useAuraLevel, item);
			if (result != null) {
				ratio = result[0] + result[1];
			}

			// Slot 3, when present and not -1, overrides the level passed on.
			result = GetPotentValue(from, iq, param, 3, this, level, useAuraLevel, item);
			if (result != null && result[0] != -1) {
				level = result[0];
			}

			return new int[] { data.id_, level, ratio };
		}


		/*
		 * 武器選択があるかどうか
		 */
		public bool CheckTransitionBattle() {
			// Returns armsSelect_, which Load sets only from a column equal to 1.
			return armsSelect_;
		}



		/*
		 * ポテンシャルの値一覧を生成する
		 */
		public static PotentValue[] CreatePotentValues() {

			// One PotentValue per command id; their construction reads apdat_ for several ids, so
			// apdat_ must already be set.
			PotentValue[] values = new PotentValue[CMDID_END];

			for (int i = 0; i < values.Length; i++) {
				values[i] = new PotentValue(i);
			}

			return values;
		}

		/*
		 * ポテンシャルの値一覧を初期化する
		 */
		public static void InitPotentValues(PotentValue[] values) {

			// Reuses existing arrays; Init keeps each data_ at the size from creation since it
			// allocates only when data_ is null.
			for (int i = 0; i < values.Length; i++) {
				values[i].Init(i);
			}
		}


		/*
		 * ポテンシャルの利用条件をチェックする
		 */
		public static int CheckTermPotence(Fighter unit, int[][][] unitPotentTerms, int armsCategory, Fighter target, int[][][] targetPotentTerms, int targetArmsCategory, int timing, int termTiming) {

			// -1 means the term does not apply at this timing, which differs from 0 for failed and
			// 1 for passed.
			if (termTiming == SkillData.TIMING_OFFENSE && timing != SkillData.TIMING_OFFENSE) {
				return -1;
			}
			if (termTiming == SkillData.TIMING_DEFENSE && timing != SkillData.TIMING_DEFENSE && timing != SkillData.TIMING_HIT) {
				return -1;
			}
			if (termTiming == SkillData.TIMING_HIT && timing != SkillData.TIMING_HIT) {
				return -1;
			}
			if (termTiming == SkillData.TIMING_TURN && timing != SkillData.TIMING_TURN) {
				return -1;
			}

			// Pass 0 checks the unit's terms with the target as the other side; pass 1 swaps the
			// roles; a null term set is skipped.
			for (int ti = 0; ti < 2; ti++) {

				Fighter f = ti == 0 ? unit : target;
				Fighter tf = ti == 0 ? target : unit;
				int[][][] terms = ti == 0 ? unitPotentTerms : targetPotentTerms;
				int armsCat = ti == 0 ? armsCategory : targetArmsCategory;

				if (terms == null) {
					continue;
				}

				// 条件
				for (int j = 0; j < terms.Length; j++) {

					// 条件式
					int[][] term = terms[j];

					// 条件対象
					int condType = term[0][0];

					// 条件演算
					int condOp = term[0][1];

					// タイプ別ステータス位置
					int typeStIdx = TERMIDSTATUS[condType];

					// Stays false until some alternative satisfies the operator; an alternative
					// that is skipped counts as not passing.
					bool suicide = false;

					for (int k = 1; k < term.Length && !suicide; k++) {

						// 対象別
						int type = term[k][0];

						int condValue = -1;
						// 値
						int value = term[k][1];

						// 相手が居ない場合はおかしくなるので失敗
						if (type == 2 && tf == null) {
							// An alternative relative to the other side is skipped when there is
							// no other side.
							continue;
						}
						// Weapon conditions need a category other than -1; the others need the
						// fighter itself.
						if (condType == TERMID_ARMS) {
							if (armsCat == -1) {
								continue;
							}
						} else { // 自分のステータスを取得する場合に居ないのは困る
							if (f == null) {
								continue;
							}
						}

						// 対象オブジェクトから対象の値を取得
						if (condType == TERMID_ATTRIBUTE) {
							condValue = f.GetAttribute();
						} else if (condType == TERMID_ARMS) {
							condValue = armsCat;
						} else if (condType == TERMID_RANDOM) {
							// The random draw is compared like any other value, which makes the
							// term a percentage-style chance.
							condValue = Util.Random(CPSTYPE_PARTS);
						} else if (condType == TERMID_ENCHANT) {
							// condValue equals the term's value when the fighter holds that
							// enchant and -1 otherwise, so OP_EQUAL tests presence and
							// OP_NOT_EQUAL absence.
							condValue = f.SearchEnchant(value) == null ? -1 : value;
						} else if (condType == TERMID_MACHINE) {
							condValue = f.CheckMachine() ? 1 : 0;
						} else {
							// Only types 0 to 4 reach here, and TERMIDSTATUS maps each of them to
							// a valid status index.
							condValue = f.status_[typeStIdx];
						}

						// 自分か相手のステータス
						if (type == 1 || type == 2) {

							// Types 1 and 2 turn the value into a percentage of the own or other
							// side's maximum, e.g. max 200 with value 30 gives 60; types with no
							// status index are skipped.
							if (typeStIdx == -1) {
								continue;
							}

							// 最大値との割合判定
							if (type == 1) {
								value = f.statusMax_[typeStIdx] * value / CPSTYPE_PARTS;
							} else if (type == 2) {
								value = tf.statusMax_[typeStIdx] * value / CPSTYPE_PARTS;
							}
						}

						if (condOp == SkillData.OP_NOT_EQUAL) {
							suicide = condValue != value;
						} else if (condOp == SkillData.OP_GREATER_EQUAL) {
							suicide = condValue <= value;
						} else if (condOp == SkillData.OP_LESS_EQUAL) {
							suicide = condValue >= value;
						} else if (condOp == SkillData.OP_EQUAL) {
							suicide = condValue == value;
						} else if (condOp == SkillData.OP_GREATER) {
							suicide = condValue < value;
						} else if (condOp == SkillData.OP_LESS) {
							suicide = condValue > value;
						}
					}

					//一つでも失敗していたら失格
					if (!suicide) {
						// Any term with no passing alternative fails the whole check; all terms on
						// both sides must pass to reach 1.
						return 0;
					}
				}
			}

			// 全てパスしたら成功
			return 1;
		}


		/*
		 * バッドエンチャントの発生確率補正を計算する
		 */
		public static void CalcBadEnchantRatio(int[] dest, int[][] data) {

			// Rows apply in order, so a later set (mode 0) overwrites earlier additions: {3,1,10}
			// then {3,0,5} leaves dest[3] at 5; rows with other modes change nothing.
			for (int i = 0; i < data.Length; i++) {

				int[] work = data[i];

				if (work[1] == -1) {
					dest[work[0]] -= work[2];
				}

				if (work[1] == 0) {
					dest[work[0]] = work[2];
				}

				if (work[1] == 1) {
					dest[work[0]] += work[2];
				}
			}
		}


		/*
		 * 不具合かどうか
		 */
		public bool IsBadEnchant() {
			return Check(FLAG_BAD);
		}

		/*
		 * オーラ利用かどうか
		 */
		public bool IsUseAura() {
			// -1 means the skill has no aura.
			return auraRevType_ != -1;
		}

		/*
		 * 継続するかどうか
		 */
		public bool IsSing() {
			// True when either the first fuel or the first count entry is zero or more.
			return fuels_[0] >= 0 || countsMax_[0] >= 0;
		}

		/*
		 * オーラの値を返す
		 */
		public int GetAuraRevValue(int auraLevel) {

			// 100 is neutral; otherwise the percentage is eased from auraRevValues_[0] to [1] over
			// 9 aura-level steps.
			if (auraLevel == -1 || auraRevType_ != AURAREVTYPE_VALUE) {
				return CPSTYPE_PARTS;
			}

			return Graph.Easing(auraRevValues_[0], auraRevValues_[1], 9, auraLevel);
		}

		/*
		 * オーラの値を返す
		 */
		public int GetAuraRevShot(int auraLevel) {

			// Same easing as GetAuraRevValue, but only for the shot-count aura type.
			if (auraLevel == -1 || auraRevType_ != AURAREVTYPE_SHOTS) {
				return CPSTYPE_PARTS;
			}

			return Graph.Easing(auraRevValues_[0], auraRevValues_[1], 9, auraLevel);
		}

		/*
		 * 効果時間を返す
		 */
		public int GetEnchantTurn(int index, bool toEnemy) {
			return GetEnchantTurn(index, toEnemy, -1);
		}
		public int GetEnchantTurn(int index, bool toEnemy, int auraLevel) {

			int turn = enchantTurn_[index];

			// Only positive turns are scaled for enemies, floored at 1: 4 at 50% gives 2, and 1 at
			// 50% gives 0, raised to 1.
			if (toEnemy && enchantEnemyTimeRevise_ != -1 && 0 < turn) {
				turn = AppData.ClampMin(turn * enchantEnemyTimeRevise_ / CPSTYPE_PARTS, 1);
			}

			if (auraLevel != -1 && auraRevType_ == AURAREVTYPE_TIME) {

				// The turn is multiplied by the aura percentage and the leftover hundredths decide
				// a random round-up, e.g. 3 at 150 gives 450, which becomes 5 when Random(100) is
				// below 50 and 4 otherwise.
				int revise = Graph.Easing(auraRevValues_[0], auraRevValues_[1], 9, auraLevel);

				// 小数点が出た場合は乱数で決める
				turn *= revise;
				if (Util.Random(CPSTYPE_PARTS) < turn % CPSTYPE_PARTS) {
					turn += CPSTYPE_PARTS;
				}
				turn /= CPSTYPE_PARTS;
			}

			// -1 disables the floor.
			if (enchantTurnMin_ != -1) {
				turn = AppData.ClampMin(turn, enchantTurnMin_);
			}

			return turn;
		}

		public int GetEnchantTurn(bool toEnemy) {
			return GetEnchantTurn(toEnemy, -1);
		}

		public int GetEnchantTurn(bool toEnemy, int auraLevel) {

			// Both ends are computed without aura, each already scaled for enemies and floored; t2
			// equals t1 when there is no upper bound.
			int t1 = GetEnchantTurn(0, toEnemy);
			int t2 = t1;

			if (1 < enchantTurn_.Length) {
				t2 = GetEnchantTurn(1, toEnemy);
			}

			int turn;

			if (auraLevel != -1 && auraRevType_ == AURAREVTYPE_TIME) {

				// With a time aura both ends are scaled first, the draw then happens in
				// hundredths, and the result is rounded up at random like the indexed overload.
				int revise = Graph.Easing(auraRevValues_[0], auraRevValues_[1], 9, auraLevel);

				t1 *= revise;
				t2 *= revise;

				int w = t2 - t1 + 1;
				if (w > 0) {
					t1 += Util.Random(w);
				}

				// 小数点が出た場合は乱数で決める
				turn = t1;
				if (Util.Random(CPSTYPE_PARTS) < turn % CPSTYPE_PARTS) {
					turn += CPSTYPE_PARTS;
				}
				turn /= CPSTYPE_PARTS;
			} else {

				// Adds Util.Random(w) with w = t2 - t1 + 1, e.g. {2, 4} gives w 3; when t2 < t1, w
				// is not positive and t1 is used unchanged.
				int w = t2 - t1 + 1;
				if (w > 0) {
					t1 += Util.Random(w);
				}

				turn = t1;
			}

			if (enchantTurnMin_ != -1) {
				turn = AppData.ClampMin(turn, enchantTurnMin_);
			}

			return turn;
		}

		/*
		 * レベルの最大値を返す
		 */
		public int GetLevelMax() {

			// An empty level table gives 0; otherwise the last, highest breakpoint.
			if (levels_.Length == 0) {
				return 0;
			}

			return levels_[levels_.Length - 1];
		}


		/*
		 * ポテンシャルにそのコマンドを使う技能がいるかどうか
		 */
		public static bool CheckContainsPotence(int[][][][] potence, int commandId) {

			// Same scan as GetPotentParam, reporting only whether a match exists.
			for (int i = 0; i < potence.Length; i++) {
				if (potence[i][0][0][0] == commandId) {
					return true;
				}
			}

			return false;
		}


		/*
		 * IQ補正が発生するかどうか
		 */
		public bool IsIqRevise() {
			// A positive ratio is the only switch for IQ growth.
			return 0 < iqRevRatio_;
		}


		/*
		 * IQ補正が発生するコマンドかどうか
		 */
		public bool IsIqRevCmdId(int commandId) {

			// Needs growth on, the command-type setting, and an addition-flagged command;
			// Util.Search gives -1 when the id is not listed.
			if (!IsIqRevise() || iqRevType_ != IQREVTYPE_COMMAND || !CheckCommand(commandId, CMDFLAG_ADDITION)) {
				return false;
			}

			return iqRevCmdIds_.Length == 0 || Util.Search(iqRevCmdIds_, commandId) != -1;
		}

		/// <summary>
		/// Tests one bit of the command's flag column in CMDPARAMLIST.
		/// </summary>
		public static bool CheckCommand(int commandId, int flag) {
			return BitUtil.Check(CMDPARAMLIST[commandId][CMDPARAM_FLAG], flag);
		}


		/// <summary>
		/// Per-command accumulator whose rows are {number, percent}; single-row commands use the
		/// index-0 overloads.
		/// </summary>
		public class PotentValue {

			public int[][] data_;

			public PotentValue(int cmdId) {

				Init(cmdId);
			}

			public void Init(int cmdId) {

				// One row by default; commands with a row per attribute, category, resist or size
				// get more.
				int len = 1;

				// 初期値
				int ex = 0;

				if (!CheckCommand(cmdId, CMDFLAG_ADDITION)) {
					// Non-addition commands start at -1 rather than 0.
					ex = -1;
				}

				// 要素数
				if (cmdId == CMDID_RESIST_ENCHANT) {
					len = 10;
				}
				if (cmdId == CMDID_ATTR_GUARD) {
					// Row counts come from AppData tables, so apdat_ must be set first.
					len = apdat_.attributeData_.Length;
				}
				if (cmdId == CMDID_BADENCHANT_RATIO) {
					len = 10;
				}
				if (cmdId == CMDID_ARMS_MASTERY) {
					len = apdat_.partsCategoryData_.Length;
				}
				if (cmdId == CMDID_ATTR_DEFENSE) {
					len = apdat_.attributeData_.Length;
				}
				if (cmdId == CMDID_ATTR_EVADE) {
					len = apdat_.attributeData_.Length;
				}
				if (cmdId == CMDID_ATTR_OFFENSE) {
					len = apdat_.attributeData_.Length;
				}
				if (cmdId == CMDID_SIZE_OFFENSE) {
					len = 2;
				}
				if (cmdId == CMDID_SIZE_HIT) {
					len = 2;
				}

				// 生成
				if (data_ == null) {
					// Allocated only once, so a later Init with a different id keeps the old row
					// count.
					data_ = JTool.MakeArray<int[][]
					>(new int[] { len, 2 });
				}

				// 値を設定
				for (int i = 0; i < data_.Length; i++) {

					// Every row is reset to the starting number and a zero percent.
					data_[i][0] = ex;
					data_[i][1] = 0;
				}
			}

			public int GetNumber() {
				return GetNumber(0);
			}
			/// <summary>
			/// Returns the number part of the row at index.
			/// </summary>
			public int GetNumber(int index) {
				return data_[index][0];
			}

			public int GetPercent() {
				return GetPercent(0);
			}
			/// <summary>
			/// Returns the percent part of the row at index.
			/// </summary>
			public int GetPercent(int index) {
				return data_[index][1];
			}

			public void SetNumber(int v) {
				SetNumber(0, v);
			}
			public void SetNumber(int index, int v) {
				data_[index][0] = v;
			}

			public void SetPercent(int v) {
				SetPercent(0, v);
			}
			public void SetPercent(int index, int v) {
				data_[index][1] = v;
			}

			public void SetValue(int[] v) {
				SetValue(0, v);
			}
			/// <summary>
			/// Copies both parts from a two-entry pair such as a GetPotentValue result, so the
			/// shared buffer can be reused afterwards.
			/// </summary>
			public void SetValue(int index, int[] v) {
				data_[index][0] = v[0];
				data_[index][1] = v[1];
			}

			public void AddNumber(int v) {
				AddNumber(0, v);
			}
			public void AddNumber(int index, int v) {
				data_[index][0] += v;
			}

			public void AddPercent(int v) {
				AddPercent(0, v);
			}
			public void AddPercent(int index, int v) {
				data_[index][1] += v;
			}

			public void AddValue(int[] v) {
				AddValue(0, v);
			}
			/// <summary>
			/// Adds both parts of the pair to the row at index.
			/// </summary>
			public void AddValue(int index, int[] v) {
				data_[index][0] += v[0];
				data_[index][1] += v[1];
			}
		}
	}
}
