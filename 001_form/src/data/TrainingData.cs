/*
 * Describes one training parsed from a tab-separated row, with a found state and a new marker.
 * effect_ rows are indexed by EFFID_ values and hold an up value and a max value.
 * GetEffectSebFrameStatus maps a status through EFFIDSTATUS to a row, and GetEffectSebFrame turns
 * that row's up value into a two-value frame code. CheckTerm runs the terms script and calls Find
 * when it passes, so the check also changes state.
 */
using System;
using java.io;
using java.lang;
using system;
using bririlin.common.cfg;
using game;
using bririlin.unity.util;
using main;

namespace data
{
public class TrainingData : BaseData
{
	/// <summary>
	/// Position i holds the status for effect row i; because the EFFID_ values run 0 to 5 in order,
	/// SearchEffectId(s) returns s for 0 to 5 and -1 for anything else.
	/// </summary>
	public static readonly int[] EFFIDSTATUS = new int[]
	{
		EFFID_TOUGH, EFFID_IQ, EFFID_SPEED, EFFID_AIM, EFFID_REACT, EFFID_LUCK
	};
	
	private static AppData apdat_;
	
	public String name_;
	public int[][] effect_;
	public int animation_;
	public int cost_;
	public int energy_;
	public String execText_;
	public int timing_;
	public int[][] termsScript_;
	public int[][] execsScript_;
	public String explain_;
	
	public const int EFFP_UP = 0;
	public const int EFFP_MAX = 1;
	
	// 手動でクリアできない場合に、強制的にクリアさせるフラグを立てるため。
	public const int FLAG_INIT_FIND = (1<<0);
	
	public const int STATE_UNFOUND = 0;
	public const int STATE_FOUND   = 1;
	public int state_;
	public bool new_;
	
	// animation_の値です。
	public const int ANIMATION_RUN = 0;
	public const int ANIMATION_STUDY = 1;
	public const int ANIMATION_ARBEIT = 2;
	
	// effect_のキーです。（effect_[EFFID_TOUGH] = 強くできるやつ）
	public const int EFFID_TOUGH  = 0;
	public const int EFFID_IQ     = 1;
	public const int EFFID_SPEED  = 2;
	public const int EFFID_AIM    = 3;
	public const int EFFID_REACT  = 4;
	public const int EFFID_LUCK   = 5;
	public const int EFFID_END    = 6;

	// コンストラクタです。
	public TrainingData(int id, String src)
	{
		if (apdat_ == null) {
			apdat_ = AppData.GetInstance();
		}

		// 読み込み
		id_ = id;
		Load(src);
	}

	// 新しいゲームの時に初期化します。
	public override void NewGame()
	{
		// new_ is cleared before the state reset, so only FLAG_INIT_FIND entries start with the
		// marker set.
		new_ = false;

		ChangeState(STATE_UNFOUND);
		if (Check(FLAG_INIT_FIND)) {
			ChangeState(STATE_FOUND);
		}
	}

	// 文字列から読み込みます。
	public void Load(String src)
	{
		int p = 0;
		String[] tk = StringUtil.Split(src, "\t");

		name_        = tk[p++];
		effect_      = Util.GetInt2Array(tk[p++]);
		animation_   = JInteger.ParseInt(tk[p++]);
		cost_        = JInteger.ParseInt(tk[p++]);
		energy_      = JInteger.ParseInt(tk[p++]);
		execText_    = tk[p++];
		timing_      = JInteger.ParseInt(tk[p++]);
		termsScript_ = EventData.ReadScript(tk[p++]);
		execsScript_ = EventData.ReadScript(tk[p++]);
		explain_     = tk[p++];
		flag_        = JInteger.ParseInt(tk[p++]);

		// An empty exec text falls back to the name, and outside Japanese the name replaces it in
		// every case.
		if (execText_.Length == 0) {
			execText_ = name_;
		}

		// 日本語以外ならば、実行テキストは訓練名にしておく。
		if (!Language.Japanese()) {
			execText_ = name_;
		}
	}

	// 状態を変更します。
	public void ChangeState(int state)
	{
		if (state_ == STATE_UNFOUND && state == STATE_FOUND) {
			new_ = true;
		}
		state_ = state;
	}

	// シリアライズします。
	public override void Serialize(OutputStream os)
	{
		// State is written as a short here, and Deserialize reads a short and then the flag, in
		// the same order.
		StreamUtil.WriteShort(os, (short)state_);
		StreamUtil.WriteBoolean(os, new_);
	}

	// デシリアライズします。
	public override void Deserialize(InputStream stream)
	{
		state_ = StreamUtil.ReadShort(stream);
		new_ = StreamUtil.ReadBoolean(stream);
	}

	// タイミングを取得します。
	public override int GetTiming()
	{
		return timing_;
	}

	// 条件が整っているか判定をします。
	public override bool CheckTerm()
	{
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
		ChangeState(STATE_FOUND);
		// Unlike TechnologyData, this Find always runs the script with the popup set.
		apdat_.ExecuteScript(execsScript_, true, name_, null, 0);
	}

	/// <summary>
	/// Shared by every instance: each GetEffectSebFrame call overwrites and returns this same
	/// array, so a caller that keeps the result must copy it.
	/// </summary>
	private static int[] getEffectSebFrame_tmp = new int[2];

	// 効果のステータス(EFFID_TOUGH)から、
	// 効果が大きいかをシーベム番号に変換して取得します。
	public int[] GetEffectSebFrameStatus(int status)
	{
		// 効果のインデックスを取得。
		int effId = SearchEffectId(status);
		// A status with no effect row gives null, the same result as an effect of zero.
		if (effId == -1) {
			return null;
		}

		return GetEffectSebFrame(effId);
	}

	// 効果のIDから、効果が大きいかをシーベム番号に変換して取得します。
	public int[] GetEffectSebFrame(int effId)
	{
		int[] ret = getEffectSebFrame_tmp;
		int value = effect_[effId][EFFP_UP];
		if (value == 0) {
			return null; // 変化なし
		}

		// Up value bands: 1 to 3 gives 0, 4 and 5 give 1, 6 or more gives 2, -1 to -3 gives 5, -4
		// and -5 give 6, and -6 or less gives 7. For example, 5 gives 1 and -4 gives 6.
		int p = 0;
		if (value >= 6) {
			p = 2;
		} else if (value >= 4) {
			p = 1;
		} else if (value >= 1) {
			p = 0;
		}
		if (value <= -6) {
			p = 7; // 八ゴウ
		} else if (value <= -4) {
			p = 6; // 六ゴウ
		} else if (value <= -1) {
			p = 5; // 四ゴウ
		}

		ret[0] = 19; // 数値シーベム
		ret[1] = p;

		return ret;
	}

	// ステータスに該当する効果IDを検索します。
	public int SearchEffectId(int status)
	{
		for (int i = 0; i < EFFIDSTATUS.Length; i++) {
			if (EFFIDSTATUS[i] == status) {
				return i;
			}
		}

		return -1;
	}

	// 効果の演出番号(Frame)を取得します。
	public int GetSeb()
	{
		// Returns 3 for every training, regardless of its effects.
		return 3;
	}
}
}
