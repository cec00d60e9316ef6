using System;

using java.lang;
using java.util;

using bririlin.unity.graph;
using bririlin.unity.ui;

using main;
using data;
using game.field;

namespace game {

/// <summary>
/// 戦闘機（飛行機またはクリーチャー）
/// フィールドや戦闘画面に出る一体分の位置・状態・能力を持つ
/// </summary>
public class Fighter : GameObject
{
	private static AppData apdat_;

	// 生成ごとに振る番号
	private static int ID_NUMBER = 0;

	/////////////////////////////
	// 座標系の種類（Init の第一引数）
	public const int TYPE_SCREEN	= 0;	// 画面座標（滑走路など）
	public const int TYPE_ENEMY		= 1;	// 敵側
	public const int TYPE_MEMBER	= 2;	// 味方側・メニュー表示
	public const int TYPE_TOKEN		= 3;	// 戦闘マップのトークン

	/////////////////////////////
	// 向き（Viewport と同じ値）
	public const int DIR_LEFT	= 0;
	public const int DIR_RIGHT	= 1;

	/////////////////////////////
	// 状態
	public const int STATE_NORMAL	= 0;	// 通常
	public const int ATTACK			= 1;	// 攻撃動作中
	public const int STATE_CRASH	= 2;	// 墜落中
	public const int STATE_CRASHED	= 3;	// 墜落した
	public const int STATE_ESCAPE	= 4;	// 戦闘から離脱した
	public const int STATE_RETREAT	= 5;	// 退却した

	/////////////////////////////
	// ステータス（SkillData.CMDPARAMLIST の CPSTYPE_FIGHTER 番号と同じ）
	public const int STATUS_HP			= 0;	// AP
	public const int STATUS_FP			= 1;	// 燃料
	public const int STATUS_STEALTH		= 2;
	public const int STATUS_SPEED		= 3;
	public const int STATUS_MOBILITY	= 4;	// 回避
	public const int STATUS_HIT			= 5;	// 射撃
	public const int STATUS_DEFENSE		= 6;
	public const int STATUS_IQ			= 7;
	public const int STATUS_LUCK		= 8;
	public const int STATUS_ATK_TEC		= 9;
	public const int STATUS_DEF_TEC		= 10;
	public const int STATUS_TO_AIR		= 11;
	public const int STATUS_TO_GROUND	= 12;
	public const int STATUS_HATE		= 13;
	public const int STATUS_END			= 14;

	// ダメージを受けるステータス（APが尽きると機体の耐久値が減る）
	public const int STATUS_HUNGER		= STATUS_HP;

	public static readonly string[] STATUS_NAMES = {
		"AP", "FP", "ｽﾃﾙｽ", "速度", "機動", "射撃", "防御"
		, "IQ", "ﾗｯｸ", "攻撃技術", "防御技術", "対空", "対地", "ﾍｲﾄ"
	};

	/////////////////////////////
	// 属性（AttributeData.ID_* と同じ）
	public const int ATTRIB_NONE	= 0;
	public const int ATTRIB_FIRE	= 1;
	public const int ATTRIB_THUNDER	= 2;
	public const int ATTRIB_HYDRO	= 3;
	public const int ATTRIB_EARTH	= 4;
	public const int ATTRIB_WIND	= 5;
	public const int ATTRIB_AP		= 6;
	public const int ATTRIB_BEEM	= 7;

	// 属性の相性（0 無効, 1 半減, 2 通常, 3 弱点）とダメージ率
	public const int AFFINITY_INVALID	= 0;
	public const int AFFINITY_RESIST	= 1;
	public const int AFFINITY_NORMAL	= 2;
	public const int AFFINITY_WEAK		= 3;
	private static readonly int[] AFFINITY_DAMAGE_RATIO = { 0, 50, 100, 150 };

	/////////////////////////////
	// 防御の状態
	public const int DEFENSE_NONE		= 0;
	public const int DEFENSE_BARRIER	= 1;	// バリアで防いだ
	public const int DEFENSE_RECOIL		= 2;	// 不意をつかれた

	// 毒に当たる不具合（継続ダメージの燃焼）
	public const int BADENCHANT_POISON	= SkillData.ID_BURN;

	/////////////////////////////
	// 行動の場面（SkillData.TIMING_* と合わせる）
	public const int SITUATION_NONE			= SkillData.TIMING_ALWAYS;
	public const int SITUATION_OFFENSE		= SkillData.TIMING_OFFENSE;
	public const int SITUATION_DEFENSE		= SkillData.TIMING_DEFENSE;
	public const int SITUATION_NEAR_GROUND	= SkillData.TIMING_HIT;		// 弾が届いた
	public const int SITUATION_DAMAGE		= 5;						// ダメージを受けた後（常時の条件だけ）

	// エンチャント表示の行
	public const int ENCHANTTABLE_BUFF	= 0;
	public const int ENCHANTTABLE_BAD	= 1;
	public const int ENCHANTTABLE_END	= 2;

	// 射撃スクリプトの命令
	public const int SHOTSCR_SHOT = 2;

	// 射撃スクリプトの値の位置
	private const int SHOTV_TYPE	= 0;
	private const int SHOTV_H		= 1;
	private const int SHOTV_FRAME	= 2;
	private const int SHOTV_X		= 3;
	private const int SHOTV_Y		= 4;
	private const int SHOTV_DEPTH	= 5;
	private const int SHOTV_DIR		= 6;
	private const int SHOTV_ROTATE	= 7;
	private const int SHOTV_INFLUENCE = 8;
	private const int SHOTV_NUMBER	= 9;
	private const int SHOTV_WAIT	= 10;
	private const int SHOTV_END		= 11;

	// プロペラ停止時のフレーム
	public const int PROPELLER_STOP = 3;

	// 飛行機雲の寿命
	public const int VAPOUR_LIFE = 12;

	// 墜落演出の最大フレーム
	public const int CRASH_FRAME_MAX = 60;

	/////////////////////////////
	// 本体
	public int id_;
	public int useType_;
	public string name_;				// 表示名（同種の敵に A, B を付ける時など）
	public Character pilot_;
	public Airplane airplane_;
	public CreatureData creature_;
	public FieldUnit unit_;
	public int level_;
	public int area_;
	public bool flying_;
	public bool escort_;				// メンバー候補
	public bool token_;					// 戦闘マップ用トークン
	public bool interpolation_;

	/////////////////////////////
	// ステータス
	public int[] status_;
	public int[] statusMax_;
	public int[] resistEnchant_;
	public int[] badEnchantRatio_;
	public int badEnchantRatioNum_;
	public int hitCount_;
	public int state_;
	public int frame_;
	public int crashEffect_;
	public int crashFrame_;

	/////////////////////////////
	// エンチャント
	public Vector enchants_;
	public Vector[] enchantTable_;
	public int enchantTableFrame_;
	public SkillData.PotentValue[] enchantPotence_;
	public int[] enchantPotenceImpactPoint_;
	public bool stopEnchantPotentCountUp_;
	public byte[] enchantCount_;
	public int enchantFrame_;
	public int enchantSlideFrame_;
	public SkillData[] auraSkill_;
	public Effect[] auraEffect_;
	public Vector effectMoveBuffer_;

	/////////////////////////////
	// 行動の情報
	public Parts actInfoArms_;
	public Parts lastArms_;
	private int actInfoCategory_;
	private int[] actInfoCAction_;
	private SkillData actInfoSkill_;
	private int actInfoAuraLevel_;
	private Fighter actInfoTarget_;
	private int actInfoTargetCategory_;
	private int situation_;
	private Card card_;
	public int defenseMode_;
	public int defenseEffectFrame_;
	public Vector shotScriptGroup_;

	/////////////////////////////
	// 移動
	public float vx_, vy_, vh_;
	public float qvx_, qvy_, qvh_;		// 前のフレームの移動量
	public float speed_;
	public float rotate_;
	public int dir_;
	public bool flip_;
	public int moveSpeedRevise_;
	public int upDownAngle_;
	public float[] shockRange_;
	private float[] shock_;

	/////////////////////////////
	// 描画
	public int coordType_;
	public int pattern_;
	public int scale_;
	public int alpha_;
	public bool visible_;
	public bool pilotVisible_;
	public bool shadow_;
	public int shadowAltitude_;
	public int depthOffset_;
	public bool shake_;
	public int shakeScale_;
	public int shakeFrame_;
	public bool silhouette_;
	public int silhouetteColor_;
	public int silhouetteFrame_;
	public int silhouetteLength_;
	public int[] silhouetteAlpha_;
	public bool silhouetteCross_;
	public Parts[][] shapeParts_;
	public int[][] shapeFrame_;
	public bool[][] shapeLoaded_;
	public int[][] shapeReload_;

	/////////////////////////////
	// 飛行機の可動部
	public int propeller_;
	public int propellerSpeed_;
	public bool isRotatePropeller_;
	private int propellerCount_;
	public int tireDownRaio_;
	public int tireRoll_;
	private int tireState_;
	public int subduction_;

	/////////////////////////////
	// 飛行機雲
	private bool vapour_;
	private Vector vapours_;

	/// <summary>
	/// 空のファイター
	/// </summary>
	public Fighter () : this(-1)
	{
	}

	/// <summary>
	/// 用途を指定したファイター（格納庫の表示など）
	/// </summary>
	public Fighter (int useType)
	{
		if (apdat_ == null) {
			apdat_ = AppData.GetInstance();
		}
		id_ = ID_NUMBER++;
		useType_ = useType;
		level_ = 1;
		status_ = new int[STATUS_END];
		statusMax_ = new int[STATUS_END];
		resistEnchant_ = new int[SkillData.BADENCHANT_MAX];
		badEnchantRatio_ = new int[SkillData.BADENCHANT_MAX];
		enchants_ = new Vector();
		enchantTable_ = new Vector[ENCHANTTABLE_END];
		for (int i = 0; i < enchantTable_.Length; i++) {
			enchantTable_[i] = new Vector();
		}
		enchantCount_ = new byte[apdat_.skillData_ != null ? apdat_.skillData_.Length : 0];
		auraSkill_ = new SkillData[SkillData.AURAGROUP_MAX];
		auraEffect_ = new Effect[SkillData.AURAGROUP_MAX];
		shotScriptGroup_ = new Vector();
		shockRange_ = new float[3];
		shock_ = new float[3];
		silhouetteAlpha_ = new int[] { 255, 0 };
		shapeParts_ = new Parts[0][];
		shapeFrame_ = new int[0][];
		shapeLoaded_ = new bool[0][];
		shapeReload_ = new int[0][];
		vapours_ = new Vector();
		scale_ = 100;
		alpha_ = 255;
		visible_ = true;
		pilotVisible_ = true;
		defenseEffectFrame_ = -1;
		propeller_ = PROPELLER_STOP;
		ClearActionInfo();
	}

	/// <summary>
	/// 複製（戦闘中の動きの予測に使う）
	/// </summary>
	public Fighter (Fighter copy) : base(copy)
	{
		id_ = copy.id_;
		useType_ = copy.useType_;
		name_ = copy.name_;
		pilot_ = copy.pilot_;
		airplane_ = copy.airplane_;
		creature_ = copy.creature_;
		unit_ = copy.unit_;
		level_ = copy.level_;
		area_ = copy.area_;
		flying_ = copy.flying_;
		escort_ = copy.escort_;
		token_ = copy.token_;
		interpolation_ = copy.interpolation_;
		status_ = (int[])copy.status_.Clone();
		statusMax_ = (int[])copy.statusMax_.Clone();
		resistEnchant_ = (int[])copy.resistEnchant_.Clone();
		badEnchantRatio_ = (int[])copy.badEnchantRatio_.Clone();
		badEnchantRatioNum_ = copy.badEnchantRatioNum_;
		hitCount_ = copy.hitCount_;
		state_ = copy.state_;
		frame_ = copy.frame_;
		crashEffect_ = copy.crashEffect_;
		crashFrame_ = copy.crashFrame_;
		enchants_ = new Vector();
		for (int i = 0; i < copy.enchants_.Size(); i++) {
			enchants_.AddElement(copy.enchants_.ElementAt(i));
		}
		enchantTable_ = copy.enchantTable_;
		enchantPotence_ = copy.enchantPotence_;
		enchantCount_ = copy.enchantCount_;
		auraSkill_ = copy.auraSkill_;
		auraEffect_ = copy.auraEffect_;
		actInfoArms_ = copy.actInfoArms_;
		lastArms_ = copy.lastArms_;
		actInfoCategory_ = copy.actInfoCategory_;
		actInfoCAction_ = copy.actInfoCAction_;
		actInfoSkill_ = copy.actInfoSkill_;
		actInfoAuraLevel_ = copy.actInfoAuraLevel_;
		actInfoTarget_ = copy.actInfoTarget_;
		actInfoTargetCategory_ = copy.actInfoTargetCategory_;
		situation_ = copy.situation_;
		card_ = copy.card_;
		defenseMode_ = copy.defenseMode_;
		defenseEffectFrame_ = copy.defenseEffectFrame_;
		shotScriptGroup_ = new Vector();
		vx_ = copy.vx_;
		vy_ = copy.vy_;
		vh_ = copy.vh_;
		qvx_ = copy.qvx_;
		qvy_ = copy.qvy_;
		qvh_ = copy.qvh_;
		speed_ = copy.speed_;
		rotate_ = copy.rotate_;
		dir_ = copy.dir_;
		flip_ = copy.flip_;
		moveSpeedRevise_ = copy.moveSpeedRevise_;
		upDownAngle_ = copy.upDownAngle_;
		shockRange_ = (float[])copy.shockRange_.Clone();
		shock_ = (float[])copy.shock_.Clone();
		coordType_ = copy.coordType_;
		pattern_ = copy.pattern_;
		scale_ = copy.scale_;
		alpha_ = copy.alpha_;
		visible_ = copy.visible_;
		pilotVisible_ = copy.pilotVisible_;
		shadow_ = copy.shadow_;
		shadowAltitude_ = copy.shadowAltitude_;
		depthOffset_ = copy.depthOffset_;
		silhouetteAlpha_ = copy.silhouetteAlpha_;
		shapeParts_ = copy.shapeParts_;
		shapeFrame_ = copy.shapeFrame_;
		shapeLoaded_ = copy.shapeLoaded_;
		shapeReload_ = copy.shapeReload_;
		propeller_ = copy.propeller_;
		propellerSpeed_ = copy.propellerSpeed_;
		isRotatePropeller_ = copy.isRotatePropeller_;
		tireDownRaio_ = copy.tireDownRaio_;
		tireRoll_ = copy.tireRoll_;
		tireState_ = copy.tireState_;
		subduction_ = copy.subduction_;
		vapours_ = new Vector();
	}

	/// <summary>
	/// 飛行機として初期化する
	/// </summary>
	/// <param name="type">座標系 TYPE_*</param>
	/// <param name="airplane">機体</param>
	/// <param name="pattern">形状パターン(ShapePattern.TYPE_*)</param>
	/// <param name="pilot">パイロット（無しなら null）</param>
	/// <param name="tireDown">脚の出し具合(0～100)</param>
	/// <param name="propeller">プロペラの回転速度(0～100)</param>
	/// <param name="scale">拡大率</param>
	/// <param name="shadow">影を描くか</param>
	/// <param name="dir">向き DIR_*</param>
	public void Init (int type, Airplane airplane, int pattern, Character pilot, int tireDown, int propeller, int scale, bool shadow, int dir)
	{
		InitCommon(type, scale, dir);
		airplane_ = airplane;
		creature_ = null;
		pilot_ = pilot;
		pattern_ = pattern;
		shadow_ = shadow;
		tireDownRaio_ = tireDown;
		tireState_ = 0;
		flying_ = pattern != ShapePattern.TYPE_LAND;
		area_ = CreatureData.AREA_SKY;
		level_ = pilot != null ? pilot.level_ : airplane.level_;
		if (propeller > 0) {
			RotatePropeller(propeller);
		} else {
			StopPropeller();
		}
		rotate_ = GetBaseRotate();
		InitShapeParts();
		UpdateStatus();
		JSystem.Arraycopy(statusMax_, 0, status_, 0, status_.Length);
	}

	/// <summary>
	/// クリーチャーとして初期化する
	/// </summary>
	public void Init (int type, CreatureData creature, int level, int scale, bool flying, int dir)
	{
		InitCommon(type, scale, dir);
		creature_ = creature;
		airplane_ = null;
		pilot_ = null;
		pattern_ = ShapePattern.TYPE_LAND;
		level_ = level;
		flying_ = flying;
		area_ = creature.baseArea_;
		shadow_ = creature.shadowImage_ != -1;
		crashEffect_ = creature.crashEffect_;
		tireDownRaio_ = 0;
		StopPropeller();
		rotate_ = 0;
		InitShapeParts();
		UpdateStatus();
		JSystem.Arraycopy(statusMax_, 0, status_, 0, status_.Length);
	}

	private void InitCommon (int type, int scale, int dir)
	{
		coordType_ = type;
		scale_ = scale;
		dir_ = dir;
		name_ = null;
		state_ = STATE_NORMAL;
		frame_ = 0;
		crashFrame_ = 0;
		crashEffect_ = 0;
		alpha_ = 255;
		visible_ = true;
		pilotVisible_ = true;
		x_ = y_ = h_ = baseH_ = 0;
		vx_ = vy_ = vh_ = 0;
		qvx_ = qvy_ = qvh_ = 0;
		speed_ = 0;
		shock_[0] = shock_[1] = shock_[2] = 0;
		enchants_.RemoveAllElements();
		UpdateEnchantTable();
		defenseMode_ = DEFENSE_NONE;
		defenseEffectFrame_ = -1;
		hitCount_ = 0;
		badEnchantRatioNum_ = 0;
		Util.ArrayInit(badEnchantRatio_, 0);
		vapour_ = false;
		vapours_.RemoveAllElements();
		ClearActionInfo();
	}

	public override Viewport GetViewport ()
	{
		if (unit_ == null) {
			return null;
		}
		return unit_.view_;
	}

	/////////////////////////////
	// 名前

	public string GetName ()
	{
		if (name_ != null) {
			return name_;
		}
		if (creature_ != null) {
			return creature_.name_;
		}
		if (pilot_ != null) {
			return pilot_.name_;
		}
		if (airplane_ != null) {
			return airplane_.GetName();
		}
		return string.Empty;
	}

	// パイロットは愛称で呼ぶ
	public string GetNameP ()
	{
		if (name_ == null && pilot_ != null) {
			return pilot_.omit_;
		}
		return GetName();
	}

	// 役職付きの名前
	public string GetNameLong ()
	{
		if (name_ == null && pilot_ != null) {
			return pilot_.GetJob().name_ + " " + pilot_.name_;
		}
		return GetName();
	}

	public int GetLevel ()
	{
		if (creature_ == null && pilot_ != null) {
			return pilot_.level_;
		}
		return level_;
	}

	public int GetArea ()
	{
		return area_;
	}

	public void SetArea (int area)
	{
		area_ = area;
	}

	// 属性
	public int GetAttribute ()
	{
		if (creature_ != null) {
			return creature_.attribute_;
		}
		if (airplane_ != null) {
			return airplane_.GetData().attribute_;
		}
		return ATTRIB_NONE;
	}

	// メック（機械）かどうか
	public bool CheckMachine ()
	{
		if (creature_ != null) {
			return creature_.Check(CreatureData.FLAG_MACHINE);
		}
		return airplane_ != null;
	}

	public bool IsFlying ()
	{
		return flying_;
	}

	public bool IsVisible ()
	{
		return visible_ && alpha_ > 0;
	}

	// 戦闘に参加中か（墜落・離脱していない）
	public bool IsExistFront ()
	{
		return state_ == STATE_NORMAL || state_ == ATTACK;
	}

	// 戦場に残っているか（墜落していても残る）
	public bool IsExistField ()
	{
		return state_ != STATE_ESCAPE && state_ != STATE_RETREAT;
	}

	public bool IsShootDown ()
	{
		if (state_ == STATE_CRASH || state_ == STATE_CRASHED) {
			return true;
		}
		return airplane_ != null && airplane_.state_ == Airplane.STATE_FALL;
	}

	// 動ける相手か（動かない標的には弾の当たり方を変える）
	public bool IsMovable ()
	{
		return GetBattleMoveSpeedRevise() > 0;
	}

	public bool IsLoopNormalAnimation ()
	{
		return creature_ == null || creature_.Check(CreatureData.FLAG_NORMAL_ANIM_LOOP);
	}

	public bool IsLoopAttackAnimation ()
	{
		return creature_ != null && creature_.Check(CreatureData.FLAG_ATTACK_ANIM_LOOP);
	}

	/////////////////////////////
	// ステータス

	public int GetStatus (int id)
	{
		return status_[id];
	}

	// ステータスの範囲 {最小, 最大}
	public int[] GetStatusLimit (int id)
	{
		return new int[] { 0, statusMax_[id] };
	}

	public void AddStatus (int id, int value)
	{
		status_[id] = AppData.Clamp(status_[id] + value, 0, statusMax_[id]);
	}

	public void SubStatus (int id, int value)
	{
		SubStatus(id, value, false);
	}

	/// <summary>
	/// ステータスを減らす
	/// 飛行機のAPが尽きた分は機体の耐久値から減る
	/// </summary>
	/// <param name="pierce">APを無視して耐久値を直接減らす</param>
	public void SubStatus (int id, int value, bool pierce)
	{
		if (id == STATUS_HUNGER && airplane_ != null) {
			int rest = value;
			if (!pierce) {
				rest = value - status_[id];
				status_[id] = AppData.ClampMin(status_[id] - value, 0);
			}
			if (rest > 0) {
				airplane_.durability_ = AppData.ClampMin(airplane_.durability_ - rest, 0);
			}
			return;
		}
		status_[id] = AppData.Clamp(status_[id] - value, 0, statusMax_[id]);
	}

	public void SubFuel (int value)
	{
		SubStatus(STATUS_FP, value);
	}

	// 残りの耐久（0以下で墜落）
	public int GetDurability ()
	{
		if (airplane_ != null) {
			return airplane_.durability_;
		}
		return status_[STATUS_HP];
	}

	public void UpdateStatus ()
	{
		UpdateStatus(false);
	}

	/// <summary>
	/// エンチャントを含めてステータスを計算し直す
	/// </summary>
	/// <param name="ignoreSituation">行動の場面を無視して常時の効果だけで計算する（メニュー表示）</param>
	public void UpdateStatus (bool ignoreSituation)
	{
		int[] value = new int[STATUS_END];
		GetBaseStatus(value);

		if (!stopEnchantPotentCountUp_ || enchantPotence_ == null) {
			UpdateEnchantPotence(ignoreSituation);
		}

		// ステータスを変える効果
		for (int cmdId = 0; cmdId < SkillData.CMDID_END; cmdId++) {
			int st = GetPotenceStatus(cmdId);
			if (st == -1) {
				continue;
			}
			SkillData.PotentValue pv = enchantPotence_[cmdId];
			int number = pv.GetNumber();
			if (number < 0 && !SkillData.CheckCommand(cmdId, SkillData.CMDFLAG_ADDITION)) {
				number = 0;
			}
			value[st] += number + value[st] * pv.GetPercent() / 100;
		}

		for (int i = 0; i < STATUS_END; i++) {
			statusMax_[i] = AppData.ClampMin(value[i], 0);
		}
		// AP と FP は今の値を残し、他は最大値そのもの
		for (int i = 0; i < STATUS_END; i++) {
			if (i == STATUS_HP || i == STATUS_FP) {
				status_[i] = AppData.Clamp(status_[i], 0, statusMax_[i]);
			} else {
				status_[i] = statusMax_[i];
			}
		}

		// エンチャント抵抗
		SkillData.PotentValue resist = enchantPotence_[SkillData.CMDID_RESIST_ENCHANT];
		for (int i = 0; i < resistEnchant_.Length; i++) {
			resistEnchant_[i] = i < resist.data_.Length ? AppData.ClampMin(resist.GetNumber(i), 0) : 0;
		}
	}

	// ステータスを変える効果の番号からステータスを返す（対象外は -1）
	private static int GetPotenceStatus (int cmdId)
	{
		switch (cmdId) {
		case SkillData.CMDID_STEALTH:		return STATUS_STEALTH;
		case SkillData.CMDID_AP_MAX:		return STATUS_HP;
		case SkillData.CMDID_FP_MAX:		return STATUS_FP;
		case SkillData.CMDID_SPEED:			return STATUS_SPEED;
		case SkillData.CMDID_MOBIL:			return STATUS_MOBILITY;
		case SkillData.CMDID_HIT:			return STATUS_HIT;
		case SkillData.CMDID_DEFENSE:		return STATUS_DEFENSE;
		case SkillData.CMDID_TO_AIR:		return STATUS_TO_AIR;
		case SkillData.CMDID_TO_GROUND:		return STATUS_TO_GROUND;
		case SkillData.CMDID_HATE:			return STATUS_HATE;
		case SkillData.CMDID_STATUS_TOUGH:	return STATUS_DEFENSE;
		case SkillData.CMDID_STATUS_IQ:		return STATUS_IQ;
		case SkillData.CMDID_STATUS_SPEED:	return STATUS_SPEED;
		case SkillData.CMDID_STATUS_AIM:	return STATUS_HIT;
		case SkillData.CMDID_STATUS_REACT:	return STATUS_MOBILITY;
		case SkillData.CMDID_STATUS_LUCK:	return STATUS_LUCK;
		case SkillData.CMDID_STATUS_ATK_TEC: return STATUS_ATK_TEC;
		case SkillData.CMDID_STATUS_DEF_TEC: return STATUS_DEF_TEC;
		}
		return -1;
	}

	// 機体・パイロット・クリーチャーの素のステータス
	private void GetBaseStatus (int[] value)
	{
		Util.ArrayInit(value, 0);
		if (creature_ != null) {
			value[STATUS_HP]		= creature_.GetStatus(CreatureData.STATUS_HP, level_);
			value[STATUS_FP]		= 100;
			value[STATUS_STEALTH]	= creature_.GetStatus(CreatureData.STATUS_STEALTH, level_);
			value[STATUS_SPEED]		= creature_.GetStatus(CreatureData.STATUS_SPEED, level_);
			value[STATUS_MOBILITY]	= creature_.GetStatus(CreatureData.STATUS_MOBILITY, level_);
			value[STATUS_HIT]		= creature_.GetStatus(CreatureData.STATUS_ATK_TEC, level_);
			value[STATUS_DEFENSE]	= creature_.GetStatus(CreatureData.STATUS_DEFENSE, level_);
			value[STATUS_IQ]		= level_;
			value[STATUS_LUCK]		= creature_.GetStatus(CreatureData.STATUS_LUCK, level_);
			value[STATUS_ATK_TEC]	= creature_.GetStatus(CreatureData.STATUS_ATK_TEC, level_);
			value[STATUS_DEF_TEC]	= creature_.GetStatus(CreatureData.STATUS_DEF_TEC, level_);
			value[STATUS_TO_AIR]	= 100;
			value[STATUS_TO_GROUND]	= 100;
			return;
		}
		if (airplane_ != null) {
			value[STATUS_HP]		= airplane_.GetSpeck(AirplaneData.SPECK_AP);
			value[STATUS_FP]		= airplane_.GetSpeck(AirplaneData.SPECK_FUEL);
			value[STATUS_STEALTH]	= airplane_.GetSpeck(AirplaneData.SPECK_STEALTH);
			value[STATUS_SPEED]		= airplane_.GetSpeck(AirplaneData.SPECK_SPEED);
			value[STATUS_MOBILITY]	= airplane_.GetSpeck(AirplaneData.SPECK_MOBILITY);
			value[STATUS_HIT]		= airplane_.GetSpeck(AirplaneData.SPECK_AIM);
			value[STATUS_DEFENSE]	= airplane_.GetSpeck(AirplaneData.SPECK_DEFENSE);
			value[STATUS_TO_AIR]	= airplane_.GetSpeck(AirplaneData.SPECK_TO_AIR);
			value[STATUS_TO_GROUND]	= airplane_.GetSpeck(AirplaneData.SPECK_TO_GROUND);
			value[STATUS_HATE]		= airplane_.GetSpeck(AirplaneData.SPECK_HATE);
		}
		if (pilot_ != null) {
			// パイロットの腕は半分だけ機体に乗る
			value[STATUS_SPEED]		+= pilot_.GetStatus(Character.STATUS_SPEED) / 2;
			value[STATUS_MOBILITY]	+= pilot_.GetStatus(Character.STATUS_REACT) / 2;
			value[STATUS_HIT]		+= pilot_.GetStatus(Character.STATUS_AIM) / 2;
			value[STATUS_DEFENSE]	+= pilot_.GetStatus(Character.STATUS_TOUGH) / 2;
			value[STATUS_IQ]		= pilot_.GetStatus(Character.STATUS_IQ);
			value[STATUS_LUCK]		= pilot_.GetStatus(Character.STATUS_LUCK);
			value[STATUS_ATK_TEC]	= pilot_.GetStatus(Character.STATUS_ATK_TEC);
			value[STATUS_DEF_TEC]	= pilot_.GetStatus(Character.STATUS_DEF_TEC);
		}
	}

	/// <summary>
	/// エンチャントの効果量を集計する
	/// </summary>
	private void UpdateEnchantPotence (bool ignoreSituation)
	{
		if (enchantPotence_ == null) {
			enchantPotence_ = SkillData.CreatePotentValues();
		} else {
			SkillData.InitPotentValues(enchantPotence_);
		}
		int timing = ignoreSituation ? SkillData.TIMING_ALWAYS : situation_;
		for (int i = 0; i < enchants_.Size(); i++) {
			Enchant enchant = (Enchant)enchants_.ElementAt(i);
			SkillData skill = enchant.GetSkill();
			ItemData item = enchant.GetItem();
			int[][][][] potence = enchant.GetPotence();
			int[][][][] terms = skill != null ? skill.enchantPotentTerms_ : item.lunchPotentTerms_;
			int termTiming = skill != null ? skill.enchantPotentTiming_ : item.lunchPotentTiming_;
			if (ignoreSituation && termTiming != SkillData.TIMING_ALWAYS) {
				continue;
			}
			for (int p = 0; p < potence.Length; p++) {
				int cmdId = potence[p][0][0][0];
				// 使った時に働く効果は ExecuteSkill で処理する
				if (SkillData.CheckCommand(cmdId, SkillData.CMDFLAG_ACTION)) {
					continue;
				}
				int[][][] term = p < terms.Length ? terms[p] : null;
				if (term != null && term.Length > 0
						&& SkillData.CheckTermPotence(this, term, actInfoCategory_, actInfoTarget_, null, actInfoTargetCategory_, timing, termTiming) != 1) {
					continue;
				}
				int[] v = SkillData.GetPotentValue(enchant.from_, enchant.iq_, potence[p], 1, skill, enchant.level_, enchant.useAuraLevel_, item);
				if (v == null) {
					continue;
				}
				int number = v[0];
				int percent = v[1];
				SkillData.PotentValue pv = enchantPotence_[cmdId];
				int index = 0;
				// 属性や不具合ごとに持つ効果は引数2で番号を指定する
				if (pv.data_.Length > 1) {
					int[] iv = SkillData.GetPotentValue(enchant.from_, enchant.iq_, potence[p], 2, skill, enchant.level_, enchant.useAuraLevel_, item);
					if (iv == null || iv[0] < 0 || iv[0] >= pv.data_.Length) {
						continue;
					}
					index = iv[0];
				}
				if (pv.GetNumber(index) == -1) {
					pv.SetNumber(index, 0);
				}
				pv.AddNumber(index, number);
				pv.AddPercent(index, percent);
			}
		}
	}

	/////////////////////////////
	// 行動の情報

	/// <summary>
	/// 行動の情報を設定する（効果の条件判定に使う）
	/// </summary>
	/// <param name="parts">使う武器</param>
	/// <param name="armsCategory">武器のカテゴリ</param>
	/// <param name="caction">クリーチャーの行動データ</param>
	/// <param name="skill">スキル</param>
	/// <param name="useAuraLevel">オーラの段階</param>
	/// <param name="target">相手</param>
	/// <param name="targetArmsCategory">相手の武器のカテゴリ</param>
	/// <param name="situation">場面 SITUATION_*</param>
	public void SetActionInfo (Parts parts, int armsCategory, int[] caction, SkillData skill, int useAuraLevel, Fighter target, int targetArmsCategory, int situation)
	{
		actInfoArms_ = parts;
		if (parts != null) {
			lastArms_ = parts;
		}
		actInfoCategory_ = armsCategory;
		actInfoCAction_ = caction;
		actInfoSkill_ = skill;
		actInfoAuraLevel_ = useAuraLevel;
		actInfoTarget_ = target;
		actInfoTargetCategory_ = targetArmsCategory;
		situation_ = situation;
		UpdateStatus();
	}

	public void SetActionInfo ()
	{
		ClearActionInfo();
		UpdateStatus();
	}

	private void ClearActionInfo ()
	{
		actInfoArms_ = null;
		actInfoCategory_ = -1;
		actInfoCAction_ = null;
		actInfoSkill_ = null;
		actInfoAuraLevel_ = -1;
		actInfoTarget_ = null;
		actInfoTargetCategory_ = -1;
		situation_ = SITUATION_NONE;
	}

	public void SetCard (Card card)
	{
		card_ = card;
	}

	// オーラの段階（その用途で使っていなければ -1）
	public int GetUseAuraLevel (int useType)
	{
		if (pilot_ == null || pilot_.useAuraType_ != useType) {
			return -1;
		}
		return pilot_.useAuraLevel_;
	}

	/////////////////////////////
	// エンチャント

	/// <summary>
	/// お弁当などのアイテムの効果を付ける
	/// </summary>
	public Enchant AddEnchant (Fighter from, ItemData item)
	{
		return AddEnchant(from, -1, 1, -1, item);
	}

	/// <summary>
	/// エンチャントを付ける
	/// 同じものは効果時間を延ばし、同じグループのものは置き換える
	/// </summary>
	/// <returns>付いたエンチャント。付かなければ null</returns>
	public Enchant AddEnchant (Fighter from, int skillId, int level, int useAuraLevel, ItemData item)
	{
		if (!CheckEnchantPossible(skillId, item)) {
			return null;
		}
		SkillData data = skillId != -1 ? apdat_.skillData_[skillId] : null;

		// 効果時間（-1 は永続）
		int turn = -1;
		if (data != null) {
			bool toEnemy = from != null && from.unit_ != null && unit_ != null && from.unit_.GetGroupType() != unit_.GetGroupType();
			turn = data.GetEnchantTurn(toEnemy, useAuraLevel);
		} else if (item.lunchPotentTurn_ > 0) {
			turn = item.lunchPotentTurn_;
		}

		// 同じものは強い方を残して時間を延ばす
		Enchant enchant = data != null ? SearchEnchant(skillId) : SearchEnchantItem(item.id_);
		if (enchant != null) {
			enchant.level_ = AppData.ClampMin(level, enchant.level_);
			if (enchant.turn_ != -1 && (turn == -1 || enchant.turn_ < turn)) {
				enchant.turn_ = turn;
			}
			enchant.from_ = from;
			UpdateStatus();
			return enchant;
		}

		// グループの競合
		if (data != null && data.groupId_ != -1) {
			Enchant rival = SearchEnchantGroup(data.groupId_);
			if (rival != null) {
				DelEnchant(rival);
			}
		}

		enchant = new Enchant();
		enchant.from_ = from;
		enchant.skillId_ = skillId;
		enchant.itemId_ = item == null ? -1 : item.id_;
		enchant.level_ = level;
		enchant.turn_ = turn;
		enchant.iq_ = from != null ? from.GetStatus(STATUS_IQ) : 0;
		enchant.useAuraLevel_ = useAuraLevel;
		// 回数や吸収量のある効果は最初の効果量を持つ
		int[][][][] potence = enchant.GetPotence();
		if (potence.Length > 0) {
			int[] v = SkillData.GetPotentValue(from, enchant.iq_, potence[0], 1, data, level, useAuraLevel, item);
			if (v != null) {
				enchant.value_ = v[0] + statusMax_[STATUS_HP] * v[1] / 100;
			}
		}
		enchants_.AddElement(enchant);
		if (skillId != -1 && skillId < enchantCount_.Length && enchantCount_[skillId] < byte.MaxValue) {
			enchantCount_[skillId]++;
		}
		SortEnchants();
		UpdateStatus();
		UpdateEnchantTable();
		return enchant;
	}

	// 表示順に並べる
	private void SortEnchants ()
	{
		for (int i = 0; i < enchants_.Size() - 1; i++) {
			for (int j = enchants_.Size() - 1; j > i; j--) {
				Enchant a = (Enchant)enchants_.ElementAt(j - 1);
				Enchant b = (Enchant)enchants_.ElementAt(j);
				int orderA = a.skillId_ != -1 ? apdat_.skillData_[a.skillId_].enchantOrder_ * 10 : -1000;
				int orderB = b.skillId_ != -1 ? apdat_.skillData_[b.skillId_].enchantOrder_ * 10 : -1000;
				if (orderA > orderB) {
					enchants_.SetElementAt(b, j - 1);
					enchants_.SetElementAt(a, j);
				}
			}
		}
	}

	// ステータスボックスの表示用に良い効果と悪い効果に分ける
	private void UpdateEnchantTable ()
	{
		for (int i = 0; i < enchantTable_.Length; i++) {
			enchantTable_[i].RemoveAllElements();
		}
		for (int i = 0; i < enchants_.Size(); i++) {
			Enchant enchant = (Enchant)enchants_.ElementAt(i);
			SkillData skill = enchant.GetSkill();
			if (skill != null && skill.Check(SkillData.FLAG_HIDE)) {
				continue;
			}
			if (skill != null && !skill.Check(SkillData.FLAG_BUFF)) {
				enchantTable_[ENCHANTTABLE_BAD].AddElement(enchant);
			} else {
				enchantTable_[ENCHANTTABLE_BUFF].AddElement(enchant);
			}
		}
	}

	public bool DelEnchant (Enchant enchant)
	{
		int index = enchants_.IndexOf(enchant);
		if (index == -1) {
			return false;
		}
		enchants_.RemoveElementAt(index);
		UpdateStatus();
		UpdateEnchantTable();
		return true;
	}

	public bool DelEnchant (int skillId)
	{
		bool change = false;
		for (int i = enchants_.Size() - 1; i >= 0; i--) {
			Enchant enchant = (Enchant)enchants_.ElementAt(i);
			if (enchant.skillId_ == skillId) {
				enchants_.RemoveElementAt(i);
				change = true;
			}
		}
		if (change) {
			UpdateStatus();
			UpdateEnchantTable();
		}
		return change;
	}

	public Enchant SearchEnchant (int skillId)
	{
		for (int i = enchants_.Size() - 1; i >= 0; i--) {
			Enchant enchant = (Enchant)enchants_.ElementAt(i);
			if (enchant.skillId_ == skillId) {
				return enchant;
			}
		}
		return null;
	}

	private Enchant SearchEnchantItem (int itemId)
	{
		for (int i = enchants_.Size() - 1; i >= 0; i--) {
			Enchant enchant = (Enchant)enchants_.ElementAt(i);
			if (enchant.skillId_ == -1 && enchant.itemId_ == itemId) {
				return enchant;
			}
		}
		return null;
	}

	private Enchant SearchEnchantGroup (int groupId)
	{
		for (int i = enchants_.Size() - 1; i >= 0; i--) {
			Enchant enchant = (Enchant)enchants_.ElementAt(i);
			if (enchant.skillId_ != -1 && apdat_.skillData_[enchant.skillId_].groupId_ == groupId) {
				return enchant;
			}
		}
		return null;
	}

	public bool CheckEnchant (int skillId)
	{
		return SearchEnchant(skillId) != null;
	}

	public bool CheckEnchantGroup (int groupId)
	{
		return SearchEnchantGroup(groupId) != null;
	}

	/// <summary>
	/// エンチャントが付けられるか
	/// </summary>
	public bool CheckEnchantPossible (int skillId, ItemData item)
	{
		if (!IsExistFront()) {
			return false;
		}
		if (skillId == -1) {
			return item != null;
		}
		SkillData data = apdat_.skillData_[skillId];
		if (data.IsBadEnchant()) {
			// 護符があれば不具合にならない
			if (enchantPotence_ != null && enchantPotence_[SkillData.CMDID_TALISMAN].GetNumber() > 0) {
				return false;
			}
			if (skillId < resistEnchant_.Length && resistEnchant_[skillId] >= 100) {
				return false;
			}
		}
		// 同じグループで優先度の高いものがあれば付かない
		if (data.groupId_ != -1) {
			Enchant rival = SearchEnchantGroup(data.groupId_);
			if (rival != null && rival.skillId_ != skillId && apdat_.skillData_[rival.skillId_].priority_ > data.priority_) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// エンチャントが付く確率を抵抗で補正する
	/// </summary>
	/// <param name="skillId">エンチャントのスキル</param>
	/// <param name="level">使い手のレベル</param>
	/// <param name="ratio">元の確率（%）</param>
	/// <param name="from">使い手</param>
	public int GetEnchantRatio (int skillId, int level, int ratio, Fighter from)
	{
		if (ratio <= 0) {
			return 0;
		}
		if (!CheckEnchantPossible(skillId, null)) {
			return 0;
		}
		if (skillId < resistEnchant_.Length) {
			ratio = ratio * (100 - AppData.Clamp(resistEnchant_[skillId], 0, 100)) / 100;
		}
		// 使い手のレベルが高いほど付きやすい
		if (level > 1) {
			ratio += ratio * (level - 1) * 10 / 100;
		}
		if (from != null) {
			ratio += (from.GetStatus(STATUS_IQ) - GetStatus(STATUS_IQ)) / 10;
		}
		return AppData.Clamp(ratio, 0, 100);
	}

	// 付いている不具合（スキル番号、無ければ -1）
	public int GetBadEnchant ()
	{
		for (int i = 0; i < enchants_.Size(); i++) {
			Enchant enchant = (Enchant)enchants_.ElementAt(i);
			SkillData skill = enchant.GetSkill();
			if (skill != null && skill.IsBadEnchant()) {
				return skill.id_;
			}
		}
		return -1;
	}

	// 行動できなくする不具合（スキル番号、無ければ -1）
	public int GetParalysisEnchant ()
	{
		for (int i = 0; i < enchants_.Size(); i++) {
			Enchant enchant = (Enchant)enchants_.ElementAt(i);
			SkillData skill = enchant.GetSkill();
			if (skill != null && SkillData.CheckContainsPotence(skill.enchantPotence_, SkillData.CMDID_TROUBLE)) {
				return skill.id_;
			}
		}
		return -1;
	}

	/// <summary>
	/// 麻痺で行動できないかを判定する
	/// </summary>
	public bool ExecuteCheckParalysis ()
	{
		int skillId = GetParalysisEnchant();
		if (skillId == -1) {
			return false;
		}
		Enchant enchant = SearchEnchant(skillId);
		SkillData skill = apdat_.skillData_[skillId];
		int ratio = 100;
		int[][][] param = SkillData.GetPotentParam(skill.enchantPotence_, SkillData.CMDID_TROUBLE);
		int[] v = SkillData.GetPotentValue(enchant.from_, enchant.iq_, param, 1, skill, enchant.level_, enchant.useAuraLevel_, null);
		if (v != null && v[0] > 0) {
			ratio = v[0];
		}
		return Util.Random(100) < ratio;
	}

	/// <summary>
	/// ターンの始めの自動回復
	/// </summary>
	public void AutoHeal ()
	{
		if (enchantPotence_ == null || !IsExistFront()) {
			return;
		}
		SkillData.PotentValue ap = enchantPotence_[SkillData.CMDID_AUTO_HEAL_AP];
		SkillData.PotentValue fp = enchantPotence_[SkillData.CMDID_AUTO_HEAL_FP];
		int healAp = ap.GetNumber() + statusMax_[STATUS_HP] * ap.GetPercent() / 100;
		int healFp = fp.GetNumber() + statusMax_[STATUS_FP] * fp.GetPercent() / 100;
		if (healAp > 0) {
			AddStatus(STATUS_HP, healAp);
		}
		if (healFp > 0) {
			AddStatus(STATUS_FP, healFp);
		}
	}

	/////////////////////////////
	// 攻撃と防御

	/// <summary>
	/// 攻撃の属性（武器、クリーチャーの行動、スキルの順に見る）
	/// </summary>
	public static int GetAttackAttribute (Parts parts, int[] caction, SkillData skill)
	{
		if (apdat_ == null) {
			apdat_ = AppData.GetInstance();
		}
		if (parts != null) {
			int attr = parts.GetAttribute();
			if (attr == ATTRIB_NONE && parts.GetBullet() != null) {
				attr = parts.GetBullet().attribute_;
			}
			return attr;
		}
		if (caction != null && caction[CreatureData.ACTDATA_BULLET] != -1) {
			return apdat_.bulletData_[caction[CreatureData.ACTDATA_BULLET]].attribute_;
		}
		return ATTRIB_NONE;
	}

	/// <summary>
	/// 攻撃の範囲 {範囲 PartsData.SCOPE_*, 対象数の上限（-1 は無制限）}
	/// </summary>
	public static int[] GetAttackScope (Fighter fighter, Parts parts, int[] caction, SkillData skill)
	{
		int[] scope = new int[] { PartsData.SCOPE_ONE, -1 };
		if (skill != null) {
			scope[0] = skill.scope_;
			scope[1] = skill.targetsLimit_;
		} else if (caction != null) {
			scope[0] = caction[CreatureData.ACTDATA_SCOPE];
			scope[1] = caction[CreatureData.ACTDATA_TARGETS_LIMIT];
		} else if (parts != null) {
			PartsData data = parts.GetData();
			scope[0] = data.scope_;
			scope[1] = data.targetsLimit_;
		}
		// 複数ロックオンできる武器は狙える数が増える
		if (fighter != null && fighter.enchantPotence_ != null && parts != null && parts.Check(PartsData.FLAG_LOCKON)) {
			int lockon = fighter.enchantPotence_[SkillData.CMDID_MULTI_LOCKON].GetNumber();
			if (lockon > 0 && scope[0] == PartsData.SCOPE_ONE) {
				scope[0] = PartsData.SCOPE_RANDOM;
				scope[1] = 1 + lockon;
			}
		}
		return scope;
	}

	public int[] GetAttackScope (Parts parts, int[] caction, SkillData skill)
	{
		return GetAttackScope(this, parts, caction, skill);
	}

	/// <summary>
	/// 攻撃力
	/// </summary>
	/// <param name="target">相手</param>
	/// <param name="parts">武器</param>
	/// <param name="caction">クリーチャーの行動データ</param>
	/// <param name="card">使うカード（null なら持っているカード）</param>
	public int GetAttackPower (Fighter target, Parts parts, int[] caction, Card card)
	{
		int power = 0;
		int category = -1;
		if (parts != null) {
			power = parts.GetSpeck(PartsData.SPECK_OFFENSE);
			category = parts.GetCategoryId();
		} else if (caction != null) {
			// クリーチャーはレベルで強くなる
			power = caction[CreatureData.ACTDATA_POWER] * (100 + (GetLevel() - 1) * 10) / 100;
		}
		if (power <= 0) {
			return 0;
		}

		if (enchantPotence_ != null) {
			SkillData.PotentValue offense = enchantPotence_[SkillData.CMDID_OFFENSE];
			power += offense.GetNumber() + power * offense.GetPercent() / 100;
			if (category != -1) {
				SkillData.PotentValue mastery = enchantPotence_[SkillData.CMDID_ARMS_MASTERY];
				if (category < mastery.data_.Length) {
					power += mastery.GetNumber(category) + power * mastery.GetPercent(category) / 100;
				}
			}
			int attr = GetAttackAttribute(parts, caction, null);
			SkillData.PotentValue attrOffense = enchantPotence_[SkillData.CMDID_ATTR_OFFENSE];
			if (attr > ATTRIB_NONE && attr < attrOffense.data_.Length) {
				power += attrOffense.GetNumber(attr) + power * attrOffense.GetPercent(attr) / 100;
			}
			// 相手の方が大きい時
			if (target != null && target.GetBodySize() > GetBodySize()) {
				SkillData.PotentValue size = enchantPotence_[SkillData.CMDID_SIZE_OFFENSE];
				power += size.GetNumber() + power * size.GetPercent() / 100;
			}
		}

		// 空と地上への攻撃力（100 が基準）
		if (target != null && airplane_ != null) {
			int rate = GetStatus(target.GetArea() == CreatureData.AREA_SKY ? STATUS_TO_AIR : STATUS_TO_GROUND);
			if (rate > 0) {
				power = power * rate / 100;
			}
		}

		// 攻撃カードは数字の10%ずつ強くなる
		if (card == null) {
			card = card_;
		}
		if (card != null && card.type_ == Card.TYPE_ATTACK) {
			power += power * (card.value_ + card.comboLevel_) * 10 / 100;
		}
		return AppData.ClampMin(power, 1);
	}

	/// <summary>
	/// 受けるダメージ
	/// </summary>
	/// <param name="from">攻撃した相手</param>
	/// <param name="power">攻撃力</param>
	/// <param name="attribute">属性</param>
	/// <param name="attackTechnique">相手の攻撃技術</param>
	/// <param name="armsBonus">武器ボーナス（%）</param>
	/// <param name="critical">急所に当たったか</param>
	public int GetAttackDamage (Fighter from, int power, int attribute, int attackTechnique, int armsBonus, bool critical)
	{
		if (power <= 0) {
			return 0;
		}
		int ratio = GetAttributeDamageRatio(attribute);
		// 親和性を無視する攻撃
		if (from != null && from.enchantPotence_ != null && from.enchantPotence_[SkillData.CMDID_INVALID_DAMAGE].GetNumber() > 0) {
			ratio = AppData.ClampMin(ratio, 100);
		}
		if (ratio <= 0) {
			return 0;
		}

		// 防御力の分だけ減る（防御力100で半分）
		int dp = GetDefensePower(attribute);
		int damage = power * 100 / (100 + AppData.ClampMin(dp, 0));

		// 攻撃技術と防御技術の差
		int tec = AppData.Clamp(attackTechnique - GetStatus(STATUS_DEF_TEC), -100, 100);
		damage += damage * tec / 200;
		damage += damage * armsBonus / 100;
		damage = damage * ratio / 100;
		if (critical) {
			damage = damage * 150 / 100;
		}

		if (enchantPotence_ != null) {
			// ダメージを減らす
			SkillData.PotentValue recv = enchantPotence_[SkillData.CMDID_DMG_RECV];
			damage -= recv.GetNumber() + damage * recv.GetPercent() / 100;
			// 属性のダメージを防ぐ
			SkillData.PotentValue guard = enchantPotence_[SkillData.CMDID_ATTR_GUARD];
			if (attribute >= 0 && attribute < guard.data_.Length && guard.GetNumber(attribute) > 0) {
				damage -= guard.GetNumber(attribute);
			}
		}
		return AppData.ClampMin(damage, 1);
	}

	/// <summary>
	/// 防御力（-1 は属性なし）
	/// </summary>
	public int GetDefensePower (int attribute)
	{
		int dp = GetStatus(STATUS_DEFENSE);
		if (attribute >= 0 && enchantPotence_ != null) {
			SkillData.PotentValue attrDefense = enchantPotence_[SkillData.CMDID_ATTR_DEFENSE];
			if (attribute < attrDefense.data_.Length) {
				dp += attrDefense.GetNumber(attribute) + dp * attrDefense.GetPercent(attribute) / 100;
			}
		}
		return AppData.ClampMin(dp, 0);
	}

	/// <summary>
	/// 属性の相性 AFFINITY_*
	/// </summary>
	public int GetAttributAffinity (int attribute)
	{
		if (attribute <= ATTRIB_NONE) {
			return AFFINITY_NORMAL;
		}
		if (airplane_ != null) {
			// 機体は属性ごとの防御値（100 が基準）で決まる
			if (attribute >= AttributeData.AIRPLANE_DEFENSE_SPECK.Length) {
				return AFFINITY_NORMAL;
			}
			int speck = airplane_.GetSpeck(AttributeData.AIRPLANE_DEFENSE_SPECK[attribute]);
			if (speck <= 0) {
				return AFFINITY_NORMAL;
			}
			if (speck >= 125) {
				return AFFINITY_RESIST;
			}
			if (speck < 75) {
				return AFFINITY_WEAK;
			}
			return AFFINITY_NORMAL;
		}
		int myAttr = GetAttribute();
		if (attribute >= apdat_.attributeData_.Length) {
			return AFFINITY_NORMAL;
		}
		int[] affinities = apdat_.attributeData_[attribute].affinities_;
		if (myAttr < 0 || myAttr >= affinities.Length) {
			return AFFINITY_NORMAL;
		}
		return AppData.Clamp(affinities[myAttr], AFFINITY_INVALID, AFFINITY_WEAK);
	}

	/// <summary>
	/// 属性によるダメージ率（%）
	/// </summary>
	public int GetAttributeDamageRatio (int attribute)
	{
		if (airplane_ != null && attribute > ATTRIB_NONE && attribute < AttributeData.AIRPLANE_DEFENSE_SPECK.Length) {
			int speck = airplane_.GetSpeck(AttributeData.AIRPLANE_DEFENSE_SPECK[attribute]);
			if (speck > 0) {
				return AppData.ClampMax(100 * 100 / speck, 200);
			}
		}
		return AFFINITY_DAMAGE_RATIO[GetAttributAffinity(attribute)];
	}

	/// <summary>
	/// 事故によるダメージ
	/// </summary>
	public int GetAccidentDamage (int attribute, int damage)
	{
		if (damage <= 0) {
			return 0;
		}
		damage = damage * GetAttributeDamageRatio(attribute) / 100;
		if (enchantPotence_ != null) {
			SkillData.PotentValue recv = enchantPotence_[SkillData.CMDID_DMG_RECV];
			damage -= recv.GetNumber() + damage * recv.GetPercent() / 100;
		}
		return AppData.ClampMin(damage, 0);
	}

	/// <summary>
	/// 命中力と誘導力 {命中力, 誘導力}
	/// </summary>
	public int[] GetHitPower (Fighter target, Parts parts, int[] caction, Card card)
	{
		int hit = GetStatus(STATUS_HIT);
		int homing = 0;
		if (parts != null) {
			hit += parts.GetSpeck(PartsData.SPECK_HIT);
			homing = parts.GetSpeck(PartsData.SPECK_HOMING);
		} else if (caction != null) {
			hit += caction[CreatureData.ACTDATA_HIT];
			homing = caction[CreatureData.ACTDATA_HOMING];
		}
		if (enchantPotence_ != null) {
			SkillData.PotentValue hp = enchantPotence_[SkillData.CMDID_HOMING];
			if (hp.GetNumber() > 0) {
				homing += hp.GetNumber();
			}
			if (target != null && target.GetBodySize() > GetBodySize()) {
				SkillData.PotentValue size = enchantPotence_[SkillData.CMDID_SIZE_HIT];
				hit += size.GetNumber() + hit * size.GetPercent() / 100;
			}
		}
		if (card == null) {
			card = card_;
		}
		if (card != null && card.type_ == Card.TYPE_ATTACK) {
			hit += hit * (card.value_ + card.comboLevel_) * 5 / 100;
		}
		return new int[] { AppData.ClampMin(hit, 0), AppData.ClampMin(homing, 0) };
	}

	/// <summary>
	/// 命中率（%）
	/// </summary>
	public int GetHitRatio (Fighter from, int hitPower, int homingPower, int attribute)
	{
		if (!IsMovable()) {
			return 100;
		}
		int evade = GetStatus(STATUS_MOBILITY);
		if (enchantPotence_ != null && attribute >= 0) {
			SkillData.PotentValue attrEvade = enchantPotence_[SkillData.CMDID_ATTR_EVADE];
			if (attribute < attrEvade.data_.Length) {
				evade += attrEvade.GetNumber(attribute) + evade * attrEvade.GetPercent(attribute) / 100;
			}
		}
		int ratio = 70 + (hitPower - evade) / 2 + homingPower / 4;
		// 気絶などで動けなければ必ず当たる
		int bad = GetBadEnchant();
		if (bad == SkillData.ID_SHORT || bad == SkillData.ID_PARALYSIS || bad == SkillData.ID_FAINT) {
			ratio = 100;
		}
		return AppData.Clamp(ratio, 5, 100);
	}

	/// <summary>
	/// 対象の数が限られる攻撃の命中率
	/// </summary>
	/// <param name="targetsLimit">対象数の上限</param>
	/// <param name="unitNum">相手の数</param>
	public int GetHitRatio (Fighter from, int hitPower, int homingPower, int attribute, int targetsLimit, int unitNum)
	{
		int ratio = GetHitRatio(from, hitPower, homingPower, attribute);
		if (targetsLimit > 0 && unitNum > targetsLimit) {
			ratio = ratio * targetsLimit / unitNum;
		}
		return ratio;
	}

	public int GetHitRatio (Fighter from, int hitPower, int homingPower, int attribute, BattleTarget target)
	{
		if (target != null && target.scope_ == PartsData.SCOPE_RANDOM) {
			return GetHitRatio(from, hitPower, homingPower, attribute, target.targetsLimit_, target.units_.Size());
		}
		return GetHitRatio(from, hitPower, homingPower, attribute);
	}

	// 急所に当てる力
	private int GetCriticalPower ()
	{
		int power = GetStatus(STATUS_LUCK) / 10;
		if (enchantPotence_ != null) {
			power += enchantPotence_[SkillData.CMDID_CRITICAL].GetNumber();
		}
		return AppData.ClampMin(power, 0);
	}

	/// <summary>
	/// 急所に当たる確率（%）
	/// </summary>
	public int GetCriticalRatio (Fighter from, int criticalPower)
	{
		int ratio = 5 + criticalPower - GetStatus(STATUS_LUCK) / 20;
		if (enchantPotence_ != null) {
			SkillData.PotentValue recv = enchantPotence_[SkillData.CMDID_CRITICAL_RECV];
			ratio -= recv.GetNumber() + ratio * recv.GetPercent() / 100;
		}
		return AppData.Clamp(ratio, 0, 100);
	}

	// 狙われやすさ（1 が基準）
	public int GetTargetRatio (Fighter from)
	{
		int ratio = 1 + AppData.ClampMin(GetStatus(STATUS_HATE), 0) / 100;
		if (enchantPotence_ != null) {
			ratio += AppData.ClampMin(enchantPotence_[SkillData.CMDID_ATTENTION].GetNumber(), 0);
		}
		// 見えにくい相手は狙われにくい
		if (from != null && GetStatus(STATUS_STEALTH) > from.GetStatus(STATUS_STEALTH) + 50) {
			ratio = ratio / 2;
		}
		return AppData.ClampMin(ratio, 1);
	}

	// 体の大きさ
	private int GetBodySize ()
	{
		if (creature_ != null) {
			return creature_.bodySize_;
		}
		if (airplane_ != null) {
			return airplane_.GetData().bodySize_;
		}
		return 0;
	}

	/////////////////////////////
	// 燃料

	public int GetFuelConsumeSkill (SkillData skill)
	{
		if (skill == null || skill.fuels_[0] <= 0) {
			return 0;
		}
		return AppData.ClampMin(skill.GetFuel(this), 0);
	}

	// 戦闘の1ターンで使う燃料
	public int GetFuelConsumeActionTurn ()
	{
		if (airplane_ == null) {
			return 0;
		}
		int fuel = AppData.ClampMin(statusMax_[STATUS_FP] / 50, 1);
		if (CheckEnchant(SkillData.ID_FUEL_LEAK)) {
			fuel *= 2;
		}
		return fuel;
	}

	// フィールドで1マス動くのに使う燃料
	public int GetFuelConsumeMove ()
	{
		if (airplane_ == null) {
			return 0;
		}
		int fuel = AppData.ClampMin(statusMax_[STATUS_FP] / 100, 1);
		if (CheckEnchant(SkillData.ID_FUEL_LEAK)) {
			fuel *= 2;
		}
		return fuel;
	}

	/////////////////////////////
	// スキル

	/// <summary>
	/// スキルが使えるか
	/// </summary>
	/// <param name="skill">スキル</param>
	/// <param name="field">フィールドで使うか（偽なら戦闘）</param>
	/// <param name="card">使うカード</param>
	/// <param name="item">アイテムから使う場合のアイテム</param>
	public bool CheckUsableSkill (SkillData skill, bool field, Card card, ItemData item)
	{
		if (skill == null || !IsExistFront()) {
			return false;
		}
		if (field ? !skill.IsField() : !skill.IsBattle()) {
			return false;
		}
		if (item != null) {
			return true;
		}
		// 使える回数
		if (unit_ != null && unit_.skillUseNum_ != null && unit_.skillUseNum_[skill.id_] == 0) {
			return false;
		}
		// 燃料
		if (status_[STATUS_FP] < GetFuelConsumeSkill(skill)) {
			return false;
		}
		// スキルはスキルのカードでしか使えない
		if (card != null && card.type_ != Card.TYPE_SKILL) {
			return false;
		}
		// 使用条件
		for (int i = 0; i < skill.usePotentTerms_.Length; i++) {
			int[][][] term = skill.usePotentTerms_[i];
			if (term.Length > 0 && SkillData.CheckTermPotence(this, term, -1, null, null, -1, SkillData.TIMING_ALWAYS, SkillData.TIMING_ALWAYS) == 0) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// スキルの効果のうち、このファイターに働くものを返す
	/// </summary>
	/// <returns>効果の一覧。効果を受けられない状態なら null</returns>
	public int[][][][] VerifySkill (FieldUnit from, SkillData skill, int level, bool isEnchant, ItemData item)
	{
		if (!IsExistFront()) {
			return null;
		}
		int[][][][] potence;
		int[][][][] terms;
		if (skill != null) {
			potence = isEnchant ? skill.enchantPotence_ : skill.usePotence_;
			terms = isEnchant ? skill.enchantPotentTerms_ : skill.usePotentTerms_;
		} else if (item != null) {
			potence = item.lunchPotence_;
			terms = item.lunchPotentTerms_;
		} else {
			return null;
		}
		Fighter fromFighter = from != null ? from.fighter_ : null;
		Vector list = new Vector();
		for (int i = 0; i < potence.Length; i++) {
			int[][][] term = i < terms.Length ? terms[i] : null;
			if (term != null && term.Length > 0
					&& SkillData.CheckTermPotence(fromFighter, term, -1, this, null, -1, SkillData.TIMING_ALWAYS, SkillData.TIMING_ALWAYS) == 0) {
				continue;
			}
			list.AddElement(potence[i]);
		}
		int[][][][] result = new int[list.Size()][][][];
		for (int i = 0; i < result.Length; i++) {
			result[i] = (int[][][])list.ElementAt(i);
		}
		return result;
	}

	public int[][] ExecuteSkill (FieldUnit from, SkillData skill, int level, int useAuraLevel, bool isEnchant, ItemData item)
	{
		int iq = (from != null && from.fighter_ != null) ? from.fighter_.GetStatus(STATUS_IQ) : 0;
		return ExecuteSkill(from, iq, skill, level, useAuraLevel, isEnchant, item);
	}

	/// <summary>
	/// スキルの効果をこのファイターに与える
	/// </summary>
	/// <returns>起きたこと {効果番号 SkillData.CMDID_*, 値...} の一覧。効果を受けられなければ null</returns>
	public int[][] ExecuteSkill (FieldUnit from, int iq, SkillData skill, int level, int useAuraLevel, bool isEnchant, ItemData item)
	{
		int[][][][] list = VerifySkill(from, skill, level, isEnchant, item);
		if (list == null) {
			return null;
		}
		Fighter fromFighter = from != null ? from.fighter_ : null;
		Vector events = new Vector();
		for (int i = 0; i < list.Length; i++) {
			int[][][] param = list[i];
			int cmdId = param[SkillData.CMDPARAM_FLAG][0][0];
			if (!SkillData.CheckCommand(cmdId, SkillData.CMDFLAG_ACTION)) {
				continue;
			}
			int[] v = SkillData.GetPotentValue(fromFighter, iq, param, 1, skill, level, useAuraLevel, item);
			int number = v != null ? v[0] : 0;
			int percent = v != null ? v[1] : 0;
			switch (cmdId) {
			case SkillData.CMDID_FP: {
				int value = number + statusMax_[STATUS_FP] * percent / 100;
				int before = status_[STATUS_FP];
				AddStatus(STATUS_FP, value);
				events.AddElement(new int[] { cmdId, status_[STATUS_FP] - before });
				break;
			}
			case SkillData.CMDID_HEAL_AP: {
				int before = status_[STATUS_HP];
				AddStatus(STATUS_HP, number + statusMax_[STATUS_HP] * percent / 100);
				events.AddElement(new int[] { cmdId, status_[STATUS_HP] - before });
				break;
			}
			case SkillData.CMDID_HEAL_FP: {
				int before = status_[STATUS_FP];
				AddStatus(STATUS_FP, number + statusMax_[STATUS_FP] * percent / 100);
				events.AddElement(new int[] { cmdId, status_[STATUS_FP] - before });
				break;
			}
			case SkillData.CMDID_DAMAGE:
			case SkillData.CMDID_SLIPDAMAGE: {
				int damage = number + statusMax_[STATUS_HP] * percent / 100;
				int attr = item != null ? item.attribute_ : ATTRIB_NONE;
				damage = GetAccidentDamage(attr, damage);
				SubStatus(STATUS_HUNGER, damage);
				events.AddElement(new int[] { cmdId, damage });
				break;
			}
			case SkillData.CMDID_ENCHANT: {
				int[] enchant = skill != null ? skill.GetEnchant(fromFighter, iq, level, useAuraLevel, item) : null;
				if (enchant != null) {
					events.AddElement(new int[] { cmdId, enchant[0], enchant[1], enchant[2] });
				}
				break;
			}
			case SkillData.CMDID_REMOVE_ENCHANT: {
				// 不具合を治す（番号指定が無ければ全部）
				bool removed = false;
				for (int n = enchants_.Size() - 1; n >= 0; n--) {
					Enchant enchant = (Enchant)enchants_.ElementAt(n);
					SkillData es = enchant.GetSkill();
					if (es == null || !es.IsBadEnchant()) {
						continue;
					}
					if (number > 0 && es.id_ != number - 1) {
						continue;
					}
					removed |= DelEnchant(enchant);
				}
				if (removed) {
					events.AddElement(new int[] { cmdId, 1 });
				}
				break;
			}
			case SkillData.CMDID_ACTIVEGAUGE: {
				if (unit_ != null) {
					int value = number + FieldUnit.ACTIVE_GAUGE_MAX * percent / 100;
					unit_.activeGauge_ = AppData.Clamp(unit_.activeGauge_ + value, 0, FieldUnit.ACTIVE_GAUGE_MAX);
					events.AddElement(new int[] { cmdId, value });
				}
				break;
			}
			case SkillData.CMDID_ARMS_REPLENISH:
			case SkillData.CMDID_GUNS_REPLENISH: {
				int total = ReplenishArms(cmdId == SkillData.CMDID_GUNS_REPLENISH, number, percent);
				if (total > 0) {
					events.AddElement(new int[] { cmdId, total });
				}
				break;
			}
			default:
				events.AddElement(new int[] { cmdId, number, percent });
				break;
			}
		}
		int[][] result = new int[events.Size()][];
		for (int i = 0; i < result.Length; i++) {
			result[i] = (int[])events.ElementAt(i);
		}
		return result;
	}

	// 武器の弾を補充する（guns が真なら機銃だけ）
	private int ReplenishArms (bool guns, int number, int percent)
	{
		if (airplane_ == null) {
			return 0;
		}
		int total = 0;
		Parts[] arms = airplane_.parts_[1];
		for (int i = 0; i < arms.Length; i++) {
			Parts parts = arms[i];
			if (parts == null || !parts.IsNum()) {
				continue;
			}
			if (guns != parts.Check(PartsData.FLAG_CART)) {
				continue;
			}
			int max = parts.GetUseMax();
			int add = AppData.ClampMin(number + max * percent / 100, 0);
			int before = parts.useNum_;
			parts.useNum_ = AppData.ClampMax(parts.useNum_ + add, max);
			total += parts.useNum_ - before;
		}
		return total;
	}

	/// <summary>
	/// クリーチャーの行動の選ばれやすさ（条件に合わなければ 0）
	/// </summary>
	public int GetCreatureActionRatio (int actNo)
	{
		if (creature_ == null || actNo >= creature_.actionRatio_.Length) {
			return 0;
		}
		int[] ratios = creature_.actionRatio_[actNo];
		int[][][] terms = creature_.actionTerm_[actNo];
		for (int i = 0; i < ratios.Length; i++) {
			// 行動ごとに一つの条件式が付く
			int[][] term = i < terms.Length ? terms[i] : null;
			if (term == null || term.Length == 0
					|| SkillData.CheckTermPotence(this, new int[][][] { term }, -1, null, null, -1, SkillData.TIMING_ALWAYS, SkillData.TIMING_ALWAYS) == 1) {
				return ratios[i];
			}
		}
		return 0;
	}

	// クリーチャーの行動に付いたスキルのレベル
	public int GetCreatureActionPower (int actNo)
	{
		if (creature_ == null) {
			return 1;
		}
		return AppData.ClampMin(creature_.actionData_[actNo][CreatureData.ACTDATA_POWER], 1);
	}

	/////////////////////////////
	// 状態

	public void ChangeState (int state)
	{
		state_ = state;
		frame_ = 0;
		if (state == STATE_NORMAL) {
			crashFrame_ = 0;
		} else if (state == STATE_CRASH) {
			crashFrame_ = 0;
			SetVapour(false);
		} else if (state == STATE_CRASHED) {
			vx_ = vy_ = vh_ = 0;
			speed_ = 0;
			SetVapour(false);
			// 墜落した機体は回収待ちになる
			if (airplane_ != null && !token_) {
				airplane_.ChangeState(Airplane.STATE_FALL);
			}
		} else {
			SetVapour(false);
		}
	}

	/// <summary>
	/// 墜落を始める
	/// </summary>
	/// <param name="animate">墜落の様子を見せる画面か（偽なら消えていく）</param>
	public void CrashMode (bool animate)
	{
		if (state_ == STATE_CRASH || state_ == STATE_CRASHED) {
			return;
		}
		ChangeState(STATE_CRASH);
		crashAnimate_ = animate;
		vh_ = 0;
	}

	private bool crashAnimate_;

	/// <summary>
	/// 墜落を進める
	/// </summary>
	/// <returns>墜落し終わったか</returns>
	public bool Crash ()
	{
		if (state_ != STATE_CRASH) {
			return state_ == STATE_CRASHED;
		}
		crashFrame_++;
		bool end = false;
		if (!crashAnimate_) {
			// 見せない時は消えていく
			alpha_ = Graph.Easing(255, 0, 20, crashFrame_, 0);
			end = crashFrame_ >= 20;
		} else if (crashEffect_ == 1) {
			// 沈んでいく（沈み方は画面側で描く）
			end = crashFrame_ >= CRASH_FRAME_MAX;
		} else {
			// 機首を下げて落ちる
			vh_ -= 0.5f;
			h_ = AppData.ClampMin(h_ + vh_, 0f);
			x_ += GetRotateSign() * speed_ / 2;
			rotate_ = AppData.ClampMin(rotate_ - 3, GetBaseRotate() - 60);
			end = h_ <= 0 || crashFrame_ >= CRASH_FRAME_MAX;
		}
		if (end) {
			ChangeState(STATE_CRASHED);
		}
		return end;
	}

	/////////////////////////////
	// 移動

	public void SetPosition (float x, float y, float h)
	{
		x_ = x;
		y_ = y;
		h_ = h;
		baseH_ = h;
	}

	public void SetDirection (int dir)
	{
		SetDirection(dir, false);
	}

	/// <param name="resetRotate">角度を向きの基本角度に戻すか</param>
	public void SetDirection (int dir, bool resetRotate)
	{
		dir_ = dir;
		if (resetRotate) {
			rotate_ = GetBaseRotate();
		}
	}

	// 基本の角度（地上では形状の傾き）
	public float GetBaseRotate ()
	{
		ShapePattern pat = GetShapePattern();
		if (pat != null && pattern_ == ShapePattern.TYPE_LAND) {
			return pat.rotate_;
		}
		return 0;
	}

	// 向きの符号（右向きが正）
	public float GetRotateSign ()
	{
		return dir_ == DIR_RIGHT ? 1f : -1f;
	}

	// 前方向の単位ベクトル {x, y, h}
	public float[] GetFrontVector ()
	{
		double r = rotate_ * Math.PI / 180;
		return new float[] { (float)Math.Cos(r) * GetRotateSign(), 0f, (float)Math.Sin(r) };
	}

	// 上方向の単位ベクトル {x, y, h}
	public float[] GetUpVector ()
	{
		double r = rotate_ * Math.PI / 180;
		return new float[] { -(float)Math.Sin(r) * GetRotateSign(), 0f, (float)Math.Cos(r) };
	}

	// 速さによる移動量
	public float[] GetMoveVectorBase ()
	{
		float[] front = GetFrontVector();
		return new float[] { front[0] * speed_, front[1] * speed_, front[2] * speed_ };
	}

	// 衝撃を含めた移動量
	public float[] GetMoveVector ()
	{
		float[] move = GetMoveVectorBase();
		for (int i = 0; i < move.Length; i++) {
			move[i] += shock_[i];
		}
		return move;
	}

	// 前のフレームで実際に動いた量
	public float[] GetMoveVectorSpeed ()
	{
		return new float[] { qvx_, qvy_, qvh_ };
	}

	// 移動の速さの補正（%）
	public int GetBattleMoveSpeedRevise ()
	{
		if (creature_ != null && creature_.speedRank_ <= 0) {
			return 0;
		}
		return AppData.Clamp(GetStatus(STATUS_SPEED) / 10, 1, 100);
	}

	public float ReviseMoveSpeed (float speed)
	{
		return ReviseMoveSpeed(speed, moveSpeedRevise_);
	}

	public float ReviseMoveSpeed (float speed, float revise)
	{
		return speed * (100 + revise) / 100;
	}

	// 上下にゆれる
	public void UpdateUpDown ()
	{
		upDownAngle_++;
		if (IsFlying()) {
			h_ = baseH_ + (float)Math.Sin(upDownAngle_ * 6 * Math.PI / 180) * 2;
		}
	}

	public void Update ()
	{
		Update(true);
	}

	/// <summary>
	/// 1フレーム進める
	/// </summary>
	/// <param name="move">速さと角度から移動量を出すか（偽なら vx_ などをそのまま使う）</param>
	public void Update (bool move)
	{
		if (move) {
			UpdateShock();
			float[] mv = GetMoveVector();
			vx_ = mv[0];
			vy_ = mv[1];
			vh_ = mv[2];
		}
		x_ += vx_;
		y_ += vy_;
		h_ += vh_;
		baseH_ += vh_;
		qvx_ = vx_;
		qvy_ = vy_;
		qvh_ = vh_;
		frame_++;

		// プロペラ
		if (propellerSpeed_ > 0) {
			propellerCount_ += propellerSpeed_;
			for (; propellerCount_ >= 100; propellerCount_ -= 100) {
				propeller_ = (propeller_ + 1) % PROPELLER_STOP;
			}
		} else {
			propeller_ = PROPELLER_STOP;
		}

		// 脚の出し入れ
		if (tireState_ > 0) {
			tireDownRaio_ = AppData.ClampMax(tireDownRaio_ + 5, 100);
			if (tireDownRaio_ == 100) {
				tireState_ = 0;
			}
		} else if (tireState_ < 0) {
			tireDownRaio_ = AppData.ClampMin(tireDownRaio_ - 5, 0);
			if (tireDownRaio_ == 0) {
				tireState_ = 0;
			}
		}
		if (h_ <= 0 && speed_ != 0 && tireDownRaio_ > 0) {
			tireRoll_++;
		}

		if (enchantFrame_ < 100) {
			enchantFrame_++;
		}
		enchantSlideFrame_++;
	}

	// 前の座標のずれを無くし、戦闘の開始に備える
	public void Ready ()
	{
		baseH_ = h_;
		vx_ = vy_ = vh_ = 0;
		qvx_ = qvy_ = qvh_ = 0;
		shock_[0] = shock_[1] = shock_[2] = 0;
		InitVapour();
	}

	/////////////////////////////
	// 衝撃

	public void SetShockRange ()
	{
		int[] rect = GetRenderRect(100);
		shockRange_[0] = rect[2] / 4f;
		shockRange_[1] = rect[2] / 8f;
		shockRange_[2] = rect[3] / 4f;
	}

	public void Shock (float x, float y, float h)
	{
		shock_[0] += x;
		shock_[1] += y;
		shock_[2] += h;
		for (int i = 0; i < shock_.Length; i++) {
			if (shockRange_[i] > 0) {
				shock_[i] = AppData.Clamp(shock_[i], -shockRange_[i], shockRange_[i]);
			}
		}
	}

	public void UpdateShock ()
	{
		for (int i = 0; i < shock_.Length; i++) {
			shock_[i] *= 0.7f;
			if (Math.Abs(shock_[i]) < 0.05f) {
				shock_[i] = 0;
			}
		}
	}

	// 大きいものほど弾で揺れにくい
	public int GetReviseShock (int shock)
	{
		if (!IsMovable()) {
			return 0;
		}
		return shock * 100 / (100 + GetBodySize() * 50);
	}

	// 撃った反動で後ろに下がる
	public void Reaction (int power)
	{
		float[] front = GetFrontVector();
		Shock(-front[0] * power, -front[1] * power, -front[2] * power);
	}

	/////////////////////////////
	// 描画の効果

	public void Shake ()
	{
		Shake(1);
	}

	public void Shake (int scale)
	{
		shake_ = true;
		shakeScale_ = scale;
		shakeFrame_ = 0;
	}

	public void SetSilhouette (int color)
	{
		SetSilhouette(color, 5, new int[] { 255, 0 }, false);
	}

	public void SetSilhouette (int color, int length, int[] alpha)
	{
		SetSilhouette(color, length, alpha, false);
	}

	/// <summary>
	/// 一色で光らせる
	/// </summary>
	/// <param name="color">色</param>
	/// <param name="length">フレーム数</param>
	/// <param name="alpha">始めと終わりの濃さ</param>
	/// <param name="cross">元の絵と重ねて描くか</param>
	public void SetSilhouette (int color, int length, int[] alpha, bool cross)
	{
		silhouette_ = true;
		silhouetteColor_ = color;
		silhouetteFrame_ = 0;
		silhouetteLength_ = length;
		silhouetteAlpha_ = alpha;
		silhouetteCross_ = cross;
	}

	// 揺れによる描画位置のずれ {x, y}
	public int[] GetCoordOffset ()
	{
		if (!shake_) {
			return new int[] { 0, 0 };
		}
		int amount = AppData.ClampMin(shakeScale_, 1) * 2;
		return new int[] { shakeFrame_ % 2 == 0 ? amount : -amount, 0 };
	}

	// 影の濃さ（高いほど薄い）
	public static int GetShadowAlpha (int h)
	{
		return AppData.Clamp(160 - h / 2, 0, 160);
	}

	/////////////////////////////
	// 形状

	public ShapeData GetShape ()
	{
		if (airplane_ != null) {
			return airplane_.GetShape();
		}
		if (creature_ != null) {
			return creature_.GetShape();
		}
		return null;
	}

	// 今の形状パターン（無ければ飛行、地上の順に探す）
	public ShapePattern GetShapePattern ()
	{
		ShapeData shape = GetShape();
		if (shape == null) {
			return null;
		}
		if (pattern_ < shape.patterns_.Length && shape.patterns_[pattern_] != null) {
			return shape.patterns_[pattern_];
		}
		if (shape.patterns_[ShapePattern.TYPE_FLIGHT] != null) {
			return shape.patterns_[ShapePattern.TYPE_FLIGHT];
		}
		return shape.patterns_[ShapePattern.TYPE_LAND];
	}

	public void ChangePattern (int pattern)
	{
		pattern_ = pattern;
		if (airplane_ != null) {
			flying_ = pattern != ShapePattern.TYPE_LAND;
		}
	}

	// 絵を左右反転して描くか
	public bool IsFlip ()
	{
		int baseDir = DIR_RIGHT;
		if (airplane_ != null) {
			baseDir = airplane_.GetRenderData().dir_;
		} else if (creature_ != null) {
			baseDir = creature_.dir_;
		}
		return (dir_ != baseDir) != flip_;
	}

	/// <summary>
	/// 描画範囲 {x, y, 幅, 高さ}（位置からの相対）
	/// </summary>
	/// <param name="pattern">形状パターン</param>
	/// <param name="coordType">座標系 TYPE_*（画面座標では上下をそのまま使う）</param>
	/// <param name="scale">拡大率</param>
	/// <param name="rotate">角度</param>
	/// <param name="flip">左右反転</param>
	public static int[] GetRenderRect (ShapePattern pattern, int coordType, float scale, float rotate, bool flip)
	{
		if (pattern == null) {
			return new int[4];
		}
		int[] r = pattern.renderRect_;
		float x = r[0] * scale;
		float y = r[1] * scale;
		float w = r[2] * scale;
		float h = r[3] * scale;
		if (flip) {
			x = -(x + w);
		}
		if (rotate != 0) {
			// 回転した四隅を囲む
			double rad = rotate * Math.PI / 180;
			if (coordType != TYPE_SCREEN) {
				rad = -rad;
			}
			float cos = (float)Math.Cos(rad);
			float sin = (float)Math.Sin(rad);
			float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
			for (int i = 0; i < 4; i++) {
				float px = (i % 2 == 0) ? x : x + w;
				float py = (i / 2 == 0) ? y : y + h;
				float rx = px * cos - py * sin;
				float ry = px * sin + py * cos;
				minX = Math.Min(minX, rx);
				minY = Math.Min(minY, ry);
				maxX = Math.Max(maxX, rx);
				maxY = Math.Max(maxY, ry);
			}
			x = minX;
			y = minY;
			w = maxX - minX;
			h = maxY - minY;
		}
		return new int[] { (int)x, (int)y, (int)w, (int)h };
	}

	public int[] GetRenderRect ()
	{
		return GetRenderRect(scale_);
	}

	public int[] GetRenderRect (int scale)
	{
		return GetRenderRect(GetShapePattern(), coordType_, scale / 100f, rotate_ - GetBaseRotate(), IsFlip());
	}

	// 画面上の範囲 {x, y, 幅, 高さ}（原点からの相対）
	public int[] GetPerspectiveRect ()
	{
		int[] rect = GetRenderRect();
		return new int[] { (int)x_ + rect[0], (int)(y_ - h_) + rect[1], rect[2], rect[3] };
	}

	/// <summary>
	/// 当たり判定の辺 {x1, y1, x2, y2, 法線x, 法線y} の一覧（位置からの相対）
	/// </summary>
	public float[][] GetDomain ()
	{
		ShapePattern pat = GetShapePattern();
		if (pat == null) {
			return new float[0][];
		}
		float scale = scale_ / 100f;
		float sign = IsFlip() ? -1f : 1f;
		double rad = -(rotate_ - GetBaseRotate()) * Math.PI / 180;
		float cos = (float)Math.Cos(rad);
		float sin = (float)Math.Sin(rad);
		float[][] list = new float[pat.domain_.Length][];
		for (int i = 0; i < list.Length; i++) {
			float[] src = pat.domain_[i];
			float[] dst = new float[6];
			for (int m = 0; m < 4; m += 2) {
				float px = src[m] * scale * sign;
				float py = src[m + 1] * scale;
				dst[m] = px * cos - py * sin;
				dst[m + 1] = px * sin + py * cos;
			}
			float nx = src[4] * sign;
			float ny = src[5];
			dst[4] = nx * cos - ny * sin;
			dst[5] = nx * sin + ny * cos;
			list[i] = dst;
		}
		return list;
	}

	// 当たり判定を囲む範囲 {x, y, 幅, 高さ}
	public int[] GetDomainRect ()
	{
		float[][] domain = GetDomain();
		if (domain.Length == 0) {
			return GetRenderRect();
		}
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		for (int i = 0; i < domain.Length; i++) {
			for (int m = 0; m < 4; m += 2) {
				minX = Math.Min(minX, domain[i][m]);
				minY = Math.Min(minY, domain[i][m + 1]);
				maxX = Math.Max(maxX, domain[i][m]);
				maxY = Math.Max(maxY, domain[i][m + 1]);
			}
		}
		return new int[] { (int)minX, (int)minY, (int)(maxX - minX), (int)(maxY - minY) };
	}

	// 左右の幅 {左, 右}（弾を避ける時に使う）
	public int[] GetWide ()
	{
		if (creature_ != null && creature_.wide_ != null && creature_.wide_.Length >= 2) {
			return creature_.wide_;
		}
		return new int[] { 0, 0 };
	}

	// 台詞の吹き出しの位置 {x, y, h}
	public int[] GetFukidashiPosition ()
	{
		int[] rect = GetRenderRect();
		return new int[] { (int)x_ + rect[0] + rect[2] / 2, (int)y_, (int)h_ - rect[1] };
	}

	// 描画の奥行き
	public int GetDepth ()
	{
		return depthOffset_ + (int)y_ * 200;
	}

	// 一番手前の奥行き（弾や吹き出しを重ねる）
	public int GetFrontDepth ()
	{
		ShapePattern pat = GetShapePattern();
		int wing = pat != null ? pat.wingDepth_ : 0;
		return GetDepth() + wing + 200;
	}

	/// <summary>
	/// 描画するフレーム
	/// </summary>
	public int GetRenderFrame ()
	{
		if (creature_ != null) {
			Seb seb = creature_.GetSeb();
			int max = seb != null ? seb.GetMaxFrame() : 1;
			int speed = AppData.ClampMin(creature_.GetAnimationSpeed(), 1);
			int frame;
			if (state_ == ATTACK) {
				frame = IsLoopAttackAnimation() ? 2 + frame_ / speed % 2 : frame_;
			} else {
				frame = frame_ / speed % 2;
			}
			return AppData.Clamp(frame, 0, AppData.ClampMin(max - 1, 0));
		}
		ShapePattern pat = GetShapePattern();
		return pat != null ? pat.frame_ : pattern_;
	}

	private const int OBJTYPE_FIGHTER = 11;
	private const int OBJTYPE_SHADOW = 12;

	/// <summary>
	/// Zソートに描画を登録する（apdat_.fighters_ に入っている時だけ描ける）
	/// </summary>
	public void Render (int ofsX, int ofsY)
	{
		if (!IsVisible()) {
			return;
		}
		int id = apdat_.fighters_.IndexOf(this);
		if (id == -1) {
			return;
		}
		int[] offset = GetCoordOffset();
		int x = ofsX + (int)x_;
		int y = ofsY + (int)(y_ - h_);
		int depth = GetDepth();
		int scaleX = IsFlip() ? -scale_ : scale_;
		float rotate = (rotate_ - GetBaseRotate()) * GetRotateSign();
		int blend = 0;
		int alpha = alpha_;
		if (silhouette_) {
			blend = silhouetteColor_;
			if (!silhouetteCross_ && silhouetteLength_ > 0) {
				alpha = alpha_ * Graph.Easing(silhouetteAlpha_[0], silhouetteAlpha_[1], silhouetteLength_, silhouetteFrame_, 0) / 255;
			}
		}
		apdat_.InsertGameObject(0, OBJTYPE_FIGHTER, id, depth, -1, GetRenderFrame(), x + offset[0], y + offset[1], 0, -1, scaleX, scale_, rotate, 0, 0, alpha, blend);
		if (shadow_) {
			int shadowFrame = -1;
			if (airplane_ != null) {
				shadowFrame = airplane_.GetShadowFrame(pattern_);
			} else if (creature_ != null && creature_.shadowImage_ != -1) {
				shadowFrame = GetRenderFrame();
			}
			apdat_.InsertGameObject(0, OBJTYPE_SHADOW, id, depth - 1000, -1, shadowFrame, x, ofsY + (int)y_ - shadowAltitude_, 0, -1, scaleX, scale_, 0f, 0, 0, alpha_, 0);
		}
	}

	/////////////////////////////
	// 搭載した武器の表示

	private void InitShapeParts ()
	{
		ShapeData shape = GetShape();
		int[] size = new int[ShapePoint.TYPE_END];
		if (shape != null) {
			for (int p = 0; p < shape.patterns_.Length; p++) {
				if (shape.patterns_[p] == null) {
					continue;
				}
				for (int t = 0; t < size.Length; t++) {
					size[t] = Math.Max(size[t], shape.patterns_[p].points_[t].Length);
				}
			}
		}
		shapeParts_ = new Parts[size.Length][];
		shapeFrame_ = new int[size.Length][];
		shapeLoaded_ = new bool[size.Length][];
		shapeReload_ = new int[size.Length][];
		for (int t = 0; t < size.Length; t++) {
			shapeParts_[t] = new Parts[size[t]];
			shapeFrame_[t] = new int[size[t]];
			shapeLoaded_[t] = new bool[size[t]];
			shapeReload_[t] = new int[size[t]];
		}
	}

	public void SetShapeParts ()
	{
		SetShapeParts(null);
	}

	/// <summary>
	/// 武器をハードポイントに載せる
	/// </summary>
	/// <param name="only">この武器だけ載せる（null なら全部）</param>
	public void SetShapeParts (Parts only)
	{
		for (int t = 0; t < shapeParts_.Length; t++) {
			for (int i = 0; i < shapeParts_[t].Length; i++) {
				shapeParts_[t][i] = null;
				shapeFrame_[t][i] = 0;
				shapeLoaded_[t][i] = false;
				shapeReload_[t][i] = 0;
			}
		}
		if (airplane_ == null) {
			return;
		}
		Parts[] arms = airplane_.parts_[1];
		for (int a = 0; a < arms.Length; a++) {
			Parts parts = arms[a];
			if (parts == null || (only != null && parts != only)) {
				continue;
			}
			int[] hardpoint = parts.GetData().hardpoint_;
			for (int k = 0; k < hardpoint.Length && k < PartsData.HARDPOINT.Length; k++) {
				if (hardpoint[k] == -1) {
					continue;
				}
				int type = PartsData.HARDPOINT[k];
				for (int i = 0; i < shapeParts_[type].Length; i++) {
					if (shapeParts_[type][i] != null) {
						continue;
					}
					shapeParts_[type][i] = parts;
					shapeFrame_[type][i] = hardpoint[k];
					shapeLoaded_[type][i] = parts.useNum_ > 0;
					break;
				}
			}
		}
	}

	/////////////////////////////
	// 飛行機の可動部

	public void RotatePropeller (int speed)
	{
		propellerSpeed_ = AppData.Clamp(speed, 0, 100);
		isRotatePropeller_ = true;
		if (propeller_ == PROPELLER_STOP) {
			propeller_ = 0;
		}
	}

	public void StopPropeller ()
	{
		propellerSpeed_ = 0;
		isRotatePropeller_ = false;
		propeller_ = PROPELLER_STOP;
		propellerCount_ = 0;
	}

	/// <summary>
	/// 脚を出す(1)、そのまま(0)、しまう(-1)
	/// </summary>
	public void SetTireState (int state)
	{
		tireState_ = state;
	}

	// タイヤの接地位置 {x, y} の一覧（位置からの相対）
	public int[][] GetTirePositions ()
	{
		if (airplane_ == null) {
			return new int[0][];
		}
		Seb seb = airplane_.GetSeb();
		if (seb == null) {
			return new int[0][];
		}
		int frame = GetRenderFrame();
		float scale = scale_ / 100f;
		float sign = IsFlip() ? -1f : 1f;
		Vector list = new Vector();
		for (int layer = 0; layer < seb.GetLayersNum(); layer++) {
			int[] sprite = seb.GetSprite(frame, layer);
			if (sprite[1] / 10 != 1) {
				continue;
			}
			int x = (int)((sprite[6] + sprite[4] / 2) * scale * sign);
			int y = (int)((sprite[7] + sprite[5]) * scale);
			list.AddElement(new int[] { x, y });
		}
		int[][] result = new int[list.Size()][];
		for (int i = 0; i < result.Length; i++) {
			result[i] = (int[])list.ElementAt(i);
		}
		return result;
	}

	/////////////////////////////
	// 飛行機雲

	public void InitVapour ()
	{
		vapours_.RemoveAllElements();
	}

	public void SetVapour (bool vapour)
	{
		vapour_ = vapour;
		if (!vapour) {
			InitVapour();
		}
	}

	public bool IsVapour ()
	{
		return vapour_;
	}

	/// <summary>
	/// 翼の端から飛行機雲を出す（古いものは消える）
	/// </summary>
	public void AddVapour ()
	{
		for (int i = vapours_.Size() - 1; i >= 0; i--) {
			float[] v = (float[])vapours_.ElementAt(i);
			v[3] -= 1;
			if (v[3] <= 0) {
				vapours_.RemoveElementAt(i);
			}
		}
		if (!vapour_) {
			return;
		}
		AddVapourPoints(x_, y_, h_, VAPOUR_LIFE);
	}

	// 最初から後ろに伸びた飛行機雲を作る
	public void MakeInitialVapour ()
	{
		InitVapour();
		if (!vapour_) {
			return;
		}
		float[] move = GetMoveVectorBase();
		for (int i = VAPOUR_LIFE - 1; i >= 1; i--) {
			AddVapourPoints(x_ - move[0] * i, y_ - move[1] * i, h_ - move[2] * i, VAPOUR_LIFE - i);
		}
	}

	private void AddVapourPoints (float x, float y, float h, int life)
	{
		ShapePattern pat = GetShapePattern();
		if (pat == null) {
			return;
		}
		ShapePoint[][] points = pat.points_[ShapePoint.TYPE_VAPOUR];
		float scale = scale_ / 100f;
		float sign = IsFlip() ? -1f : 1f;
		for (int i = 0; i < points.Length; i++) {
			ShapePoint point = points[i][0];
			vapours_.AddElement(new float[] { x + point.x_ * scale * sign, y, h - point.y_ * scale, life });
		}
	}

	/////////////////////////////
	// 射撃

	// 弾を撃つ位置 {x, y} の一覧（形状の座標）
	private int[][] GetShotPoints (Parts parts, int[] caction)
	{
		Vector list = new Vector();
		ShapePattern pat = GetShapePattern();
		if (parts != null && pat != null) {
			// 載せたハードポイントから撃つ
			for (int t = 0; t < shapeParts_.Length; t++) {
				for (int i = 0; i < shapeParts_[t].Length; i++) {
					if (shapeParts_[t][i] == parts && i < pat.points_[t].Length) {
						ShapePoint point = pat.points_[t][i][0];
						list.AddElement(new int[] { point.x_, point.y_ });
					}
				}
			}
			// 機銃は銃口から撃つ
			if (list.Size() == 0) {
				ShapePoint[][] guns = pat.points_[ShapePoint.TYPE_GUN];
				for (int i = 0; i < guns.Length; i++) {
					list.AddElement(new int[] { guns[i][0].x_, guns[i][0].y_ });
				}
			}
		} else if (caction != null && creature_ != null) {
			int[][] points = creature_.GetActionPoints(caction[CreatureData.ACTDATA_FRAME]);
			if (points != null) {
				for (int i = 0; i < points.Length; i++) {
					list.AddElement(new int[] { points[i][0], points[i][1] });
				}
			}
		}
		if (list.Size() == 0) {
			// 無ければ体の真ん中
			int[] rect = GetRenderRect(100);
			list.AddElement(new int[] { 0, rect[1] + rect[3] / 2 });
		}
		int[][] result = new int[list.Size()][];
		for (int i = 0; i < result.Length; i++) {
			result[i] = (int[])list.ElementAt(i);
		}
		return result;
	}

	/// <summary>
	/// 射撃の予定を作る（shotScriptGroup_ に一斉射撃ごとに入る）
	/// </summary>
	public void MakeShotScript (FieldUnit[] targets, SkillData skill, Parts parts, int[] caction)
	{
		shotScriptGroup_.RemoveAllElements();
		if (targets == null || targets.Length == 0 || (parts == null && caction == null)) {
			return;
		}
		int bullets, setShot, setWait, shotWait, chargeWait;
		if (parts != null) {
			PartsData data = parts.GetData();
			int[] sd = data.shotData_;
			bullets = data.GetBulletTotal();
			chargeWait = sd[PartsData.SHTDATA_CHARGE_WAIT];
			setWait = sd[PartsData.SHTDATA_SET_WAIT];
			setShot = sd[PartsData.SHTDATA_SET_SHOT];
			shotWait = sd[PartsData.SHTDATA_SHOT_WAIT];
		} else {
			bullets = caction[CreatureData.ACTDATA_SHOT];
			chargeWait = caction[CreatureData.ACTDATA_CHARGE_FRAME];
			setWait = caction[CreatureData.ACTDATA_SET_WAIT];
			setShot = caction[CreatureData.ACTDATA_SET_SHOT];
			shotWait = caction[CreatureData.ACTDATA_SHOT_WAIT];
		}
		// スキルの弾数は10分の1単位
		if (skill != null && skill.GetShotNum(this) != -1) {
			bullets = bullets * skill.GetShotNum(this) / 10;
		}
		bullets = AppData.ClampMin(bullets, 1);
		setShot = AppData.ClampMin(setShot, 1);
		shotWait = AppData.ClampMin(shotWait, 1);
		int[][] points = GetShotPoints(parts, caction);
		int frame = AppData.ClampMin(chargeWait, 0);
		int number = 0;
		while (number < bullets) {
			Vector[] wall = new Vector[points.Length];
			for (int g = 0; g < wall.Length; g++) {
				wall[g] = new Vector();
			}
			for (int s = 0; s < setShot && number < bullets; s++, number++) {
				int g = number % points.Length;
				int[] value = new int[SHOTV_END];
				value[SHOTV_TYPE] = SHOTSCR_SHOT;
				value[SHOTV_H] = -points[g][1];
				value[SHOTV_FRAME] = frame + s * shotWait;
				value[SHOTV_X] = points[g][0];
				value[SHOTV_Y] = 0;
				value[SHOTV_DEPTH] = 0;
				value[SHOTV_DIR] = 0;
				value[SHOTV_ROTATE] = 0;
				value[SHOTV_INFLUENCE] = 100;
				value[SHOTV_NUMBER] = number;
				value[SHOTV_WAIT] = shotWait;
				wall[g].AddElement(new object[] { value, new object[] { targets[number % targets.Length] } });
			}
			shotScriptGroup_.AddElement(wall);
			frame += setShot * shotWait + AppData.ClampMin(setWait, 0);
		}
	}

	/// <summary>
	/// 射撃の予定をフレームごとに実行する
	/// </summary>
	/// <returns>全部撃ち終わったか</returns>
	public bool ExecuteShotScript (SkillData skill, Parts parts, int[] caction, int frame)
	{
		if (caction != null) {
			actInfoCAction_ = caction;
		}
		bool rest = false;
		for (int i = 0; i < shotScriptGroup_.Size(); i++) {
			Vector[] wall = (Vector[])shotScriptGroup_.ElementAt(i);
			for (int j = 0; j < wall.Length; j++) {
				for (int k = 0; k < wall[j].Size(); k++) {
					object[] os = (object[])wall[j].ElementAt(k);
					int[] value = (int[])os[0];
					if (value[SHOTV_TYPE] != SHOTSCR_SHOT) {
						continue;
					}
					if (value[SHOTV_FRAME] > frame) {
						rest = true;
						continue;
					}
					if (value[SHOTV_FRAME] < frame) {
						continue;
					}
					object[] arg = (object[])os[1];
					FieldUnit unit = arg == null ? null : (FieldUnit)arg[0];
					Fighter target = unit == null ? null : unit.fighter_;
					Shot(target, new Fighter[] { target }, skill, parts, value[SHOTV_X], value[SHOTV_Y], value[SHOTV_H], value[SHOTV_DEPTH], value[SHOTV_DIR], value[SHOTV_ROTATE], value[SHOTV_INFLUENCE], value[SHOTV_NUMBER], 0, value[SHOTV_WAIT]);
				}
			}
		}
		if (!rest) {
			shotScriptGroup_.RemoveAllElements();
		}
		return !rest;
	}

	/// <summary>
	/// 弾を1発撃つ
	/// </summary>
	/// <param name="target">狙う相手</param>
	/// <param name="targets">当たる相手</param>
	/// <param name="x">撃つ位置（形状の座標）</param>
	/// <param name="y">撃つ位置の奥行き</param>
	/// <param name="h">撃つ位置の高さ</param>
	/// <param name="depth">奥行きの補正</param>
	/// <param name="dir">発射方式(0 ... 目標発射, 1 ... 正面発射)</param>
	/// <param name="rotate">角度の補正</param>
	/// <param name="influence">ダメージの影響力（%）</param>
	/// <param name="number">何発目か</param>
	/// <param name="delay">当たるまでの遅れ</param>
	/// <param name="wait">次の弾までの間</param>
	public Bullet Shot (Fighter target, Fighter[] targets, SkillData skill, Parts parts, int x, int y, int h, int depth, int dir, int rotate, int influence, int number, int delay, int wait)
	{
		float scale = scale_ / 100f;
		float sign = IsFlip() ? -1f : 1f;
		int sx = (int)(x_ + x * scale * sign);
		int sy = (int)y_ + y;
		int sh = (int)(h_ + h * scale);
		int[] influences = new int[targets.Length];
		Util.ArrayInit(influences, influence);
		float angle;
		if (dir == 0 && target != null) {
			angle = (float)(Math.Atan2(target.x_ - sx, target.h_ - sh) * 180 / Math.PI);
		} else {
			float[] front = GetFrontVector();
			angle = (float)(Math.Atan2(front[0], front[2]) * 180 / Math.PI);
		}
		angle += rotate;
		Bullet bullet;
		int[] cact = null;
		if (parts != null) {
			bullet = Bullet.Shot(this, target, targets, influences, skill, parts, sx, sy, sh, GetFrontDepth() + depth, dir, angle);
		} else if (actInfoCAction_ != null) {
			cact = actInfoCAction_;
			bullet = Bullet.Shot(this, target, targets, influences, skill, cact, sx, sy, sh, GetFrontDepth() + depth, dir, angle);
		} else {
			return null;
		}
		bullet.shotCount_ = number;
		bullet.shotSet_ = wait;
		bullet.hitFrame_ += delay;
		SetBulletAttackInfo(0, bullet, parts, cact);
		return bullet;
	}

	/// <summary>
	/// 弾に攻撃の情報を入れる
	/// </summary>
	/// <param name="index">この番号以降の相手に入れる</param>
	public void SetBulletAttackInfo (int index, Bullet bullet, Parts parts, int[] cact)
	{
		bullet.attribute_ = GetAttackAttribute(parts, cact, actInfoSkill_);
		bullet.armsBonus_ = (airplane_ != null && parts != null) ? airplane_.GetArmsBonus(parts) : 0;

		// 不具合を起こす確率
		int[] bad = new int[SkillData.BADENCHANT_MAX];
		if (parts != null) {
			SkillData.CalcBadEnchantRatio(bad, parts.GetData().badEnchantRatio_);
		} else if (cact != null && creature_ != null) {
			int act = creature_.GetActionDataIndex(cact);
			if (act != -1) {
				SkillData.CalcBadEnchantRatio(bad, creature_.actionBadRatio_[act]);
			}
		}
		if (actInfoSkill_ != null) {
			SkillData.CalcBadEnchantRatio(bad, actInfoSkill_.badEnchantRatio_);
		}
		if (enchantPotence_ != null) {
			SkillData.PotentValue ratio = enchantPotence_[SkillData.CMDID_BADENCHANT_RATIO];
			for (int i = 0; i < bad.Length && i < ratio.data_.Length; i++) {
				bad[i] += ratio.GetNumber(i);
			}
		}
		bullet.badEnchantRatio_ = bad;

		int homing = 0;
		for (int i = index; i < bullet.targets_.Length; i++) {
			Fighter target = bullet.targets_[i];
			if (target == null) {
				continue;
			}
			int[] hitPower = GetHitPower(target, parts, cact, card_);
			bullet.hitPower_[i] = hitPower[0];
			homing = Math.Max(homing, hitPower[1]);
			bullet.damage_[i] = GetAttackPower(target, parts, cact, card_);
			bullet.criticalPower_[i] = GetCriticalPower();
			bullet.attackTechnique_[i] = GetStatus(STATUS_ATK_TEC);
		}
		bullet.homingPower_ = homing;
	}

	/// <summary>
	/// ファイターに付いている効果（スキルかアイテムから付く）
	/// </summary>
	public class Enchant
	{
		public Fighter from_;		// 付けた者（無ければ null）
		public int skillId_;		// スキル（アイテムなら -1）
		public int itemId_;			// アイテム（スキルなら -1）
		public int level_;			// 付けた時のスキルレベル
		public int turn_;			// 残りターン（-1 は永続）
		public int value_;			// 回数や吸収量のある効果の残り
		public int iq_;				// 付けた者のIQ
		public int useAuraLevel_;	// 付けた時のオーラの段階

		public Enchant ()
		{
			skillId_ = -1;
			itemId_ = -1;
			level_ = 1;
			turn_ = -1;
			useAuraLevel_ = -1;
		}

		public SkillData GetSkill ()
		{
			if (skillId_ == -1) {
				return null;
			}
			return AppData.GetInstance().skillData_[skillId_];
		}

		public ItemData GetItem ()
		{
			if (itemId_ == -1) {
				return null;
			}
			return AppData.GetInstance().itemData_[itemId_];
		}

		public string GetName ()
		{
			if (skillId_ != -1) {
				return GetSkill().name_;
			}
			return GetItem().name_;
		}

		public string GetExplain ()
		{
			if (skillId_ != -1) {
				return GetSkill().GetExplain(level_, GetItem());
			}
			return GetItem().explain_;
		}

		// 効果の一覧
		public int[][][][] GetPotence ()
		{
			if (skillId_ != -1) {
				return GetSkill().enchantPotence_;
			}
			return GetItem().lunchPotence_;
		}
	}
}

}
