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
/// A unit that flies and fights: an airplane with its pilot, or a creature.
/// Holds one unit's position, state and abilities on the field and battle screens.
/// </summary>
public class Fighter : GameObject
{
	private static AppData apdat_;

	// number given to each new fighter
	private static int ID_NUMBER = 0;

	/////////////////////////////
	// coordinate types (first argument of Init)
	public const int TYPE_SCREEN	= 0;	// screen coordinates (runway)
	public const int TYPE_ENEMY		= 1;	// enemy side
	public const int TYPE_MEMBER	= 2;	// own side and menus
	public const int TYPE_TOKEN		= 3;	// battle map token

	/////////////////////////////
	// directions (same values as Viewport)
	public const int DIR_LEFT	= 0;
	public const int DIR_RIGHT	= 1;

	/////////////////////////////
	// state
	public const int STATE_NORMAL	= 0;	// normal
	public const int ATTACK			= 1;	// attack motion
	public const int STATE_CRASH	= 2;	// crashing
	public const int STATE_CRASHED	= 3;	// crashed
	public const int STATE_ESCAPE	= 4;	// left the battle
	public const int STATE_RETREAT	= 5;	// retreated

	/////////////////////////////
	// statuses (the CPSTYPE_FIGHTER numbers of SkillData.CMDPARAMLIST)
	public const int STATUS_HP			= 0;	// AP
	public const int STATUS_FP			= 1;	// fuel
	public const int STATUS_STEALTH		= 2;
	public const int STATUS_SPEED		= 3;
	public const int STATUS_MOBILITY	= 4;	// evasion
	public const int STATUS_HIT			= 5;	// aim
	public const int STATUS_DEFENSE		= 6;
	public const int STATUS_IQ			= 7;
	public const int STATUS_LUCK		= 8;
	public const int STATUS_ATK_TEC		= 9;
	public const int STATUS_DEF_TEC		= 10;
	public const int STATUS_TO_AIR		= 11;
	public const int STATUS_TO_GROUND	= 12;
	public const int STATUS_HATE		= 13;
	public const int STATUS_END			= 14;

	// the status damage is taken from (once AP is gone, the airframe's durability goes down)
	public const int STATUS_HUNGER		= STATUS_HP;

	public static readonly string[] STATUS_NAMES = {
		"AP", "FP", "ｽﾃﾙｽ", "速度", "機動", "射撃", "防御"
		, "IQ", "ﾗｯｸ", "攻撃技術", "防御技術", "対空", "対地", "ﾍｲﾄ"
	};

	/////////////////////////////
	// attributes (same as AttributeData.ID_*)
	public const int ATTRIB_NONE	= 0;
	public const int ATTRIB_FIRE	= 1;
	public const int ATTRIB_THUNDER	= 2;
	public const int ATTRIB_HYDRO	= 3;
	public const int ATTRIB_EARTH	= 4;
	public const int ATTRIB_WIND	= 5;
	public const int ATTRIB_AP		= 6;
	public const int ATTRIB_BEAM	= 7;

	// attribute affinity (0 immune, 1 resist, 2 normal, 3 weak) and its damage ratio
	public const int AFFINITY_INVALID	= 0;
	public const int AFFINITY_RESIST	= 1;
	public const int AFFINITY_NORMAL	= 2;
	public const int AFFINITY_WEAK		= 3;
	private static readonly int[] AFFINITY_DAMAGE_RATIO = { 0, 50, 100, 150 };

	/////////////////////////////
	// defense modes
	public const int DEFENSE_NONE		= 0;
	public const int DEFENSE_BARRIER	= 1;	// blocked by a barrier
	public const int DEFENSE_RECOIL		= 2;	// caught off guard

	// the poison-like bad enchant (burn, damage every turn)
	public const int BADENCHANT_POISON	= SkillData.ID_BURN;

	/////////////////////////////
	// situation of an action (matches SkillData.TIMING_*)
	public const int SITUATION_NONE			= SkillData.TIMING_ALWAYS;
	public const int SITUATION_OFFENSE		= SkillData.TIMING_OFFENSE;
	public const int SITUATION_DEFENSE		= SkillData.TIMING_DEFENSE;
	public const int SITUATION_NEAR_GROUND	= SkillData.TIMING_HIT;		// the bullet has arrived
	public const int SITUATION_DAMAGE		= 5;						// after the damage (only always-on terms pass)

	// rows of the enchant display
	public const int ENCHANTTABLE_BUFF	= 0;
	public const int ENCHANTTABLE_BAD	= 1;
	public const int ENCHANTTABLE_END	= 2;

	// shot script command
	public const int SHOTSCR_SHOT = 2;

	// positions in a shot script value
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
	private const int SHOTV_SET		= 10;
	private const int SHOTV_END		= 11;

	// propeller frame when stopped
	public const int PROPELLER_STOP = 3;

	// pieces of a trail made at once
	public const int VAPOUR_LIFE = 12;

	// longest crash animation
	public const int CRASH_FRAME_MAX = 60;

	/////////////////////////////
	// body
	public int id_;
	public int useType_;
	public string name_;				// shown name (set when same enemies get A, B)
	public Character pilot_;
	public Airplane airplane_;
	public CreatureData creature_;
	public FieldUnit unit_;
	public int level_;
	public int area_;
	public bool flying_;
	public bool escort_;				// member candidate
	public bool token_;					// battle map token
	public bool interpolation_;

	/////////////////////////////
	// status
	public int[] status_;
	public int[] statusMax_;
	private int[] calcStatusMax_;		// last calculated maximum
	public int[] resistEnchant_;
	public int[] badEnchantRatio_;
	public int badEnchantRatioNum_;
	public int hitCount_;
	public int state_;
	public int frame_;
	public int crashEffect_;
	public int crashFrame_;

	/////////////////////////////
	// enchants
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
	// action info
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
	// movement
	public float vx_, vy_, vh_;
	public float qvx_, qvy_, qvh_;		// movement of the last frame
	public float speed_;
	public float rotate_;
	public int dir_;
	public bool flip_;
	public int moveSpeedRevise_;
	public int upDownAngle_;
	public float[] shockRange_;
	private float[] shock_;

	/////////////////////////////
	// drawing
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
	// moving parts of an airplane
	public int propeller_;
	public int propellerSpeed_;
	public bool isRotatePropeller_;
	private int propellerCount_;
	public int tireDownRatio_;
	public int tireRoll_;
	private int tireState_;
	public int subduction_;

	/////////////////////////////
	// vapour trail
	private bool vapour_;
	private int[][] lastVapour_;		// wing tips at the last AddVapour

	/// <summary>
	/// An empty fighter.
	/// </summary>
	public Fighter () : this(-1)
	{
	}

	/// <summary>
	/// A fighter with a use type (e.g. shown in a hangar).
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
		calcStatusMax_ = new int[STATUS_END];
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
		scale_ = 100;
		alpha_ = 255;
		visible_ = true;
		pilotVisible_ = true;
		defenseEffectFrame_ = -1;
		propeller_ = PROPELLER_STOP;
		ClearActionInfo();
	}

	/// <summary>
	/// A copy (used to simulate movement in battle).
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
		calcStatusMax_ = (int[])copy.calcStatusMax_.Clone();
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
		tireDownRatio_ = copy.tireDownRatio_;
		tireRoll_ = copy.tireRoll_;
		tireState_ = copy.tireState_;
		subduction_ = copy.subduction_;
	}

	/// <summary>
	/// Sets up as an airplane.
	/// </summary>
	/// <param name="type">coordinate type TYPE_*</param>
	/// <param name="airplane">airplane</param>
	/// <param name="pattern">shape pattern (ShapePattern.TYPE_*)</param>
	/// <param name="pilot">pilot, or null</param>
	/// <param name="tireDown">landing gear down ratio (0-100)</param>
	/// <param name="propeller">propeller speed (0-100)</param>
	/// <param name="scale">scale</param>
	/// <param name="shadow">draw a shadow</param>
	/// <param name="dir">direction DIR_*</param>
	public void Init (int type, Airplane airplane, int pattern, Character pilot, int tireDown, int propeller, int scale, bool shadow, int dir)
	{
		InitCommon(type, scale, dir);
		airplane_ = airplane;
		creature_ = null;
		pilot_ = pilot;
		pattern_ = pattern;
		shadow_ = shadow;
		tireDownRatio_ = tireDown;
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
	/// Sets up as a creature.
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
		tireDownRatio_ = 0;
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
		Util.ArrayInit(status_, 0);
		Util.ArrayInit(statusMax_, 0);
		Util.ArrayInit(calcStatusMax_, 0);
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
		lastVapour_ = null;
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
	// names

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

	// pilots go by their nickname
	public string GetNameP ()
	{
		if (name_ == null && pilot_ != null) {
			return pilot_.omit_;
		}
		return GetName();
	}

	// name with the job title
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

	// attribute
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

	// whether it is a machine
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

	// still fighting (not crashed, not gone)
	public bool IsExistFront ()
	{
		return state_ == STATE_NORMAL || state_ == ATTACK;
	}

	// still on the battlefield (a crashed one stays)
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

	// whether it moves (bullets spread differently on still targets)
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
	// status

	public int GetStatus (int id)
	{
		return status_[id];
	}

	// range of a status {min, max}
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
	/// Lowers a status.
	/// For an airplane, what AP cannot take comes off the airframe's durability.
	/// </summary>
	/// <param name="pierce">skip AP and take it straight from durability</param>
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

	// durability left (0 or less means crash)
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
	/// Recalculates the statuses with the enchants.
	/// </summary>
	/// <param name="ignoreSituation">ignore the action's situation and use always-on effects only (menus)</param>
	public void UpdateStatus (bool ignoreSituation)
	{
		int[] value = new int[STATUS_END];
		GetBaseStatus(value);

		if (!stopEnchantPotentCountUp_ || enchantPotence_ == null) {
			UpdateEnchantPotence(ignoreSituation);
		}

		// effects that change a status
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

		// keep what callers added to a maximum themselves (e.g. ten times the fuel of another team)
		for (int i = 0; i < STATUS_END; i++) {
			int extra = statusMax_[i] - calcStatusMax_[i];
			calcStatusMax_[i] = AppData.ClampMin(value[i], 0);
			statusMax_[i] = AppData.ClampMin(calcStatusMax_[i] + extra, 0);
		}
		// AP and FP keep their current value; the others equal the maximum
		for (int i = 0; i < STATUS_END; i++) {
			if (i == STATUS_HP || i == STATUS_FP) {
				status_[i] = AppData.Clamp(status_[i], 0, statusMax_[i]);
			} else {
				status_[i] = statusMax_[i];
			}
		}

		// enchant resistance
		SkillData.PotentValue resist = enchantPotence_[SkillData.CMDID_RESIST_ENCHANT];
		for (int i = 0; i < resistEnchant_.Length; i++) {
			resistEnchant_[i] = i < resist.data_.Length ? AppData.ClampMin(resist.GetNumber(i), 0) : 0;
		}
	}

	// the status an effect changes, or -1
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

	// base statuses from the airplane and pilot, or the creature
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
			// half of the pilot's skill adds to the airplane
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
	/// Sums up the enchant effects.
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
				// effects that act when used are done by ExecuteSkill
				if (SkillData.CheckCommand(cmdId, SkillData.CMDFLAG_ACTION)) {
					continue;
				}
				// the timing is checked even when there are no terms
				int[][][] term = p < terms.Length ? terms[p] : null;
				if (SkillData.CheckTermPotence(this, term, actInfoCategory_, actInfoTarget_, null, actInfoTargetCategory_, timing, termTiming) != 1) {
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
				// effects kept per attribute or bad enchant name the slot in argument 2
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
	// action info

	/// <summary>
	/// Sets the action info (read by the effect terms).
	/// </summary>
	/// <param name="parts">arms used</param>
	/// <param name="armsCategory">arms category</param>
	/// <param name="caction">creature action data</param>
	/// <param name="skill">skill</param>
	/// <param name="useAuraLevel">aura level</param>
	/// <param name="target">opponent</param>
	/// <param name="targetArmsCategory">opponent's arms category</param>
	/// <param name="situation">situation SITUATION_*</param>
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

	// aura level, or -1 when the aura is not used for this
	public int GetUseAuraLevel (int useType)
	{
		if (pilot_ == null || pilot_.useAuraType_ != useType) {
			return -1;
		}
		return pilot_.useAuraLevel_;
	}

	/////////////////////////////
	// enchants

	/// <summary>
	/// Gives the effect of an item such as a lunch.
	/// </summary>
	public Enchant AddEnchant (Fighter from, ItemData item)
	{
		return AddEnchant(from, -1, 1, -1, item);
	}

	/// <summary>
	/// Gives an enchant.
	/// The same one gets longer; one of the same group is replaced.
	/// </summary>
	/// <returns>the enchant, or null when it does not take</returns>
	public Enchant AddEnchant (Fighter from, int skillId, int level, int useAuraLevel, ItemData item)
	{
		if (!CheckEnchantPossible(skillId, item)) {
			return null;
		}
		SkillData data = skillId != -1 ? apdat_.skillData_[skillId] : null;

		// turns (-1 lasts for ever)
		int turn = -1;
		if (data != null) {
			bool toEnemy = from != null && from.unit_ != null && unit_ != null && from.unit_.GetGroupType() != unit_.GetGroupType();
			turn = data.GetEnchantTurn(toEnemy, useAuraLevel);
		} else if (item.lunchPotentTurn_ > 0) {
			turn = item.lunchPotentTurn_;
		}

		// the same one keeps the stronger level and the longer time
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

		// same group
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
		// effects with a count or an amount to absorb keep the first effect's value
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

	// sort in display order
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

	// split good and bad effects for the status box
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
	/// Whether an enchant can be given.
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
			// a talisman keeps bad enchants off
			if (enchantPotence_ != null && enchantPotence_[SkillData.CMDID_TALISMAN].GetNumber() > 0) {
				return false;
			}
			if (skillId < resistEnchant_.Length && resistEnchant_[skillId] >= 100) {
				return false;
			}
		}
		// a stronger one of the same group keeps it off
		if (data.groupId_ != -1) {
			Enchant rival = SearchEnchantGroup(data.groupId_);
			if (rival != null && rival.skillId_ != skillId && apdat_.skillData_[rival.skillId_].priority_ > data.priority_) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The chance that an enchant takes, after resistance.
	/// </summary>
	/// <param name="skillId">enchant skill</param>
	/// <param name="level">user's skill level</param>
	/// <param name="ratio">base chance (%)</param>
	/// <param name="from">user</param>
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
		// a higher level takes more easily
		if (level > 1) {
			ratio += ratio * (level - 1) * 10 / 100;
		}
		if (from != null) {
			ratio += (from.GetStatus(STATUS_IQ) - GetStatus(STATUS_IQ)) / 10;
		}
		return AppData.Clamp(ratio, 0, 100);
	}

	// the bad enchant on it (skill id), or -1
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

	// the enchant that stops actions (skill id), or -1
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
	/// Rolls whether paralysis stops this action.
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
	/// Healing at the start of a turn.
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
	// attack and defense

	/// <summary>
	/// Attribute of an attack (from the arms, else the creature action).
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
	/// Scope of an attack {PartsData.SCOPE_*, most targets (-1 no limit)}.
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
		// lock-on arms aim at more targets
		if (fighter != null && fighter.enchantPotence_ != null && parts != null && parts.Check(PartsData.FLAG_LOCKON)) {
			int lockon = fighter.enchantPotence_[SkillData.CMDID_MULTI_LOCKON].GetNumber();
			// a single-target weapon aims at several picked at random
			if (lockon > 0 && scope[0] == PartsData.SCOPE_ONE) {
				scope[0] = PartsData.SCOPE_ALL;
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
	/// Attack power.
	/// </summary>
	/// <param name="target">opponent</param>
	/// <param name="parts">arms</param>
	/// <param name="caction">creature action data</param>
	/// <param name="card">card used (null: the card held)</param>
	public int GetAttackPower (Fighter target, Parts parts, int[] caction, Card card)
	{
		int power = 0;
		int category = -1;
		if (parts != null) {
			power = parts.GetSpeck(PartsData.SPECK_OFFENSE);
			category = parts.GetCategoryId();
		} else if (caction != null) {
			// creatures grow with their level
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
			// against a bigger opponent
			if (target != null && target.GetBodySize() > GetBodySize()) {
				SkillData.PotentValue size = enchantPotence_[SkillData.CMDID_SIZE_OFFENSE];
				power += size.GetNumber() + power * size.GetPercent() / 100;
			}
		}

		// power against air and ground (100 is plain)
		if (target != null && airplane_ != null) {
			int rate = GetStatus(target.GetArea() == CreatureData.AREA_SKY ? STATUS_TO_AIR : STATUS_TO_GROUND);
			if (rate > 0) {
				power = power * rate / 100;
			}
		}

		// an attack card adds 10% per number
		if (card == null) {
			card = card_;
		}
		if (card != null && card.type_ == Card.TYPE_ATTACK) {
			power += power * (card.value_ + card.comboLevel_) * 10 / 100;
		}
		return AppData.ClampMin(power, 1);
	}

	/// <summary>
	/// Damage taken.
	/// </summary>
	/// <param name="from">attacker</param>
	/// <param name="power">attack power</param>
	/// <param name="attribute">attribute</param>
	/// <param name="attackTechnique">attacker's attack technique</param>
	/// <param name="armsBonus">arms bonus (%)</param>
	/// <param name="critical">critical hit</param>
	public int GetAttackDamage (Fighter from, int power, int attribute, int attackTechnique, int armsBonus, bool critical)
	{
		if (power <= 0) {
			return 0;
		}
		int ratio = GetAttributeDamageRatio(attribute);
		// attacks that ignore affinity
		if (from != null && from.enchantPotence_ != null && from.enchantPotence_[SkillData.CMDID_INVALID_DAMAGE].GetNumber() > 0) {
			ratio = AppData.ClampMin(ratio, 100);
		}
		if (ratio <= 0) {
			return 0;
		}

		// defense lowers it (defense 100 halves it)
		int dp = GetDefensePower(attribute);
		int damage = power * 100 / (100 + AppData.ClampMin(dp, 0));

		// attack technique against defense technique
		int tec = AppData.Clamp(attackTechnique - GetStatus(STATUS_DEF_TEC), -100, 100);
		damage += damage * tec / 200;
		damage += damage * armsBonus / 100;
		damage = damage * ratio / 100;
		if (critical) {
			damage = damage * 150 / 100;
		}

		if (enchantPotence_ != null) {
			// damage reduction
			SkillData.PotentValue recv = enchantPotence_[SkillData.CMDID_DMG_RECV];
			damage -= recv.GetNumber() + damage * recv.GetPercent() / 100;
			// attribute guard
			SkillData.PotentValue guard = enchantPotence_[SkillData.CMDID_ATTR_GUARD];
			if (attribute >= 0 && attribute < guard.data_.Length && guard.GetNumber(attribute) > 0) {
				damage -= guard.GetNumber(attribute);
			}
		}
		return AppData.ClampMin(damage, 1);
	}

	/// <summary>
	/// Defense power (-1: no attribute).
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
	/// Attribute affinity AFFINITY_*.
	/// </summary>
	public int GetAttributeAffinity (int attribute)
	{
		if (attribute <= ATTRIB_NONE) {
			return AFFINITY_NORMAL;
		}
		if (airplane_ != null) {
			// airplanes use their defense per attribute (100 is plain)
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
	/// Damage ratio of an attribute (%).
	/// </summary>
	public int GetAttributeDamageRatio (int attribute)
	{
		if (airplane_ != null && attribute > ATTRIB_NONE && attribute < AttributeData.AIRPLANE_DEFENSE_SPECK.Length) {
			int speck = airplane_.GetSpeck(AttributeData.AIRPLANE_DEFENSE_SPECK[attribute]);
			if (speck > 0) {
				return AppData.ClampMax(100 * 100 / speck, 200);
			}
		}
		return AFFINITY_DAMAGE_RATIO[GetAttributeAffinity(attribute)];
	}

	/// <summary>
	/// Damage from an accident.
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
	/// Hit power and homing {hit, homing}.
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
	/// Hit ratio (%).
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
		// a unit that cannot move is always hit
		int bad = GetBadEnchant();
		if (bad == SkillData.ID_SHORT || bad == SkillData.ID_PARALYSIS || bad == SkillData.ID_FAINT) {
			ratio = 100;
		}
		return AppData.Clamp(ratio, 5, 100);
	}

	/// <summary>
	/// Hit ratio of an attack with a limited number of targets.
	/// </summary>
	/// <param name="targetsLimit">most targets</param>
	/// <param name="unitNum">number of units</param>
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

	// critical power
	private int GetCriticalPower ()
	{
		int power = GetStatus(STATUS_LUCK) / 10;
		if (enchantPotence_ != null) {
			power += enchantPotence_[SkillData.CMDID_CRITICAL].GetNumber();
		}
		return AppData.ClampMin(power, 0);
	}

	/// <summary>
	/// Chance of a critical hit (%).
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

	// how likely it is to be aimed at (1 is plain)
	public int GetTargetRatio (Fighter from)
	{
		int ratio = 1 + AppData.ClampMin(GetStatus(STATUS_HATE), 0) / 100;
		if (enchantPotence_ != null) {
			ratio += AppData.ClampMin(enchantPotence_[SkillData.CMDID_ATTENTION].GetNumber(), 0);
		}
		// a hard-to-see unit is aimed at less
		if (from != null && GetStatus(STATUS_STEALTH) > from.GetStatus(STATUS_STEALTH) + 50) {
			ratio = ratio / 2;
		}
		return AppData.ClampMin(ratio, 1);
	}

	// body size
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
	// fuel

	public int GetFuelConsumeSkill (SkillData skill)
	{
		if (skill == null || skill.fuels_[0] <= 0) {
			return 0;
		}
		return AppData.ClampMin(skill.GetFuel(this), 0);
	}

	// fuel used in one battle turn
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

	// fuel used for one field step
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
	// skills

	/// <summary>
	/// Whether a skill can be used.
	/// </summary>
	/// <param name="skill">skill</param>
	/// <param name="field">used on the field (false: in battle)</param>
	/// <param name="card">card used</param>
	/// <param name="item">item when used from an item</param>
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
		// uses left
		if (unit_ != null && unit_.skillUseNum_ != null && unit_.skillUseNum_[skill.id_] == 0) {
			return false;
		}
		// fuel
		if (status_[STATUS_FP] < GetFuelConsumeSkill(skill)) {
			return false;
		}
		// skills need a skill card
		if (card != null && card.type_ != Card.TYPE_SKILL) {
			return false;
		}
		// terms of use
		for (int i = 0; i < skill.usePotentTerms_.Length; i++) {
			int[][][] term = skill.usePotentTerms_[i];
			if (term.Length > 0 && SkillData.CheckTermPotence(this, term, -1, null, null, -1, SkillData.TIMING_ALWAYS, SkillData.TIMING_ALWAYS) == 0) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The skill effects that work on this fighter.
	/// </summary>
	/// <returns>the effects, or null when it cannot take effects</returns>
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
	/// Applies a skill's effects to this fighter.
	/// </summary>
	/// <returns>what happened {SkillData.CMDID_*, values...}, or null when it cannot take effects</returns>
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
				// cure bad enchants (all of them unless one is named)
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

	// refills the arms (guns only when guns is true)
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
	/// Weight of a creature action (0 when its term fails).
	/// </summary>
	public int GetCreatureActionRatio (int actNo)
	{
		if (creature_ == null || actNo >= creature_.actionRatio_.Length) {
			return 0;
		}
		int[] ratios = creature_.actionRatio_[actNo];
		int[][][] terms = creature_.actionTerm_[actNo];
		for (int i = 0; i < ratios.Length; i++) {
			// each weight has one term
			int[][] term = i < terms.Length ? terms[i] : null;
			if (term == null || term.Length == 0
					|| SkillData.CheckTermPotence(this, new int[][][] { term }, -1, null, null, -1, SkillData.TIMING_ALWAYS, SkillData.TIMING_ALWAYS) == 1) {
				return ratios[i];
			}
		}
		return 0;
	}

	// level of the skill on a creature action
	public int GetCreatureActionPower (int actNo)
	{
		if (creature_ == null) {
			return 1;
		}
		return AppData.ClampMin(creature_.actionData_[actNo][CreatureData.ACTDATA_POWER], 1);
	}

	/////////////////////////////
	// state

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
			// a crashed airplane waits for salvage
			if (airplane_ != null && !token_) {
				airplane_.ChangeState(Airplane.STATE_FALL);
			}
		} else {
			SetVapour(false);
		}
	}

	/// <summary>
	/// Starts the crash.
	/// </summary>
	/// <param name="animate">a screen that shows the fall (false: it fades out)</param>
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
	/// Advances the crash.
	/// </summary>
	/// <returns>whether the crash has ended</returns>
	public bool Crash ()
	{
		if (state_ != STATE_CRASH) {
			return state_ == STATE_CRASHED;
		}
		crashFrame_++;
		bool end = false;
		if (!crashAnimate_) {
			// fade out when not shown
			alpha_ = Graph.Easing(255, 0, 20, crashFrame_, 0);
			end = crashFrame_ >= 20;
		} else if (crashEffect_ == 1) {
			// sinking (the screen draws the sinking)
			end = crashFrame_ >= CRASH_FRAME_MAX;
		} else {
			// fall nose down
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
	// movement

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

	/// <param name="resetRotate">reset the angle to the base angle</param>
	public void SetDirection (int dir, bool resetRotate)
	{
		dir_ = dir;
		if (resetRotate) {
			rotate_ = GetBaseRotate();
		}
	}

	// base angle (on the ground, the tilt of the shape)
	public float GetBaseRotate ()
	{
		ShapePattern pat = GetShapePattern();
		if (pat != null && pattern_ == ShapePattern.TYPE_LAND) {
			return pat.rotate_;
		}
		return 0;
	}

	// sign of the direction (right is positive)
	public float GetRotateSign ()
	{
		return dir_ == DIR_RIGHT ? 1f : -1f;
	}

	// unit vector to the front {x, y, h}
	public float[] GetFrontVector ()
	{
		double r = rotate_ * Math.PI / 180;
		return new float[] { (float)Math.Cos(r) * GetRotateSign(), 0f, (float)Math.Sin(r) };
	}

	// unit vector upward {x, y, h}
	public float[] GetUpVector ()
	{
		double r = rotate_ * Math.PI / 180;
		return new float[] { -(float)Math.Sin(r) * GetRotateSign(), 0f, (float)Math.Cos(r) };
	}

	// movement from the speed
	public float[] GetMoveVectorBase ()
	{
		float[] front = GetFrontVector();
		return new float[] { front[0] * speed_, front[1] * speed_, front[2] * speed_ };
	}

	// movement with the shock
	public float[] GetMoveVector ()
	{
		float[] move = GetMoveVectorBase();
		for (int i = 0; i < move.Length; i++) {
			move[i] += shock_[i];
		}
		return move;
	}

	// movement of the last frame
	public float[] GetMoveVectorSpeed ()
	{
		return new float[] { qvx_, qvy_, qvh_ };
	}

	// movement speed revise (%)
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

	// bob up and down
	public void UpdateUpDown ()
	{
		upDownAngle_++;
		if (IsFlying() || area_ == CreatureData.AREA_SKY) {
			h_ = baseH_ + (float)Math.Sin(upDownAngle_ * 6 * Math.PI / 180) * 2;
		}
	}

	public void Update ()
	{
		Update(true);
	}

	/// <summary>
	/// Advances one frame.
	/// </summary>
	/// <param name="move">work out the movement from speed and angle (false: use vx_ and the others as set)</param>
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

		// propeller
		if (propellerSpeed_ > 0) {
			propellerCount_ += propellerSpeed_;
			for (; propellerCount_ >= 100; propellerCount_ -= 100) {
				propeller_ = (propeller_ + 1) % PROPELLER_STOP;
			}
		} else {
			propeller_ = PROPELLER_STOP;
		}

		// landing gear
		if (tireState_ > 0) {
			tireDownRatio_ = AppData.ClampMax(tireDownRatio_ + 5, 100);
			if (tireDownRatio_ == 100) {
				tireState_ = 0;
			}
		} else if (tireState_ < 0) {
			tireDownRatio_ = AppData.ClampMin(tireDownRatio_ - 5, 0);
			if (tireDownRatio_ == 0) {
				tireState_ = 0;
			}
		}
		if (h_ <= 0 && speed_ != 0 && tireDownRatio_ > 0) {
			tireRoll_++;
		}

		if (enchantFrame_ < 100) {
			enchantFrame_++;
		}
		enchantSlideFrame_++;
	}

	// clears leftover movement before a battle starts
	public void Ready ()
	{
		baseH_ = h_;
		vx_ = vy_ = vh_ = 0;
		qvx_ = qvy_ = qvh_ = 0;
		shock_[0] = shock_[1] = shock_[2] = 0;
		InitVapour();
	}

	/////////////////////////////
	// shock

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

	// bigger bodies are shaken less
	public int GetReviseShock (int shock)
	{
		if (!IsMovable()) {
			return 0;
		}
		return shock * 100 / (100 + GetBodySize() * 50);
	}

	// recoil pushes it back
	public void Reaction (int power)
	{
		float[] front = GetFrontVector();
		Shock(-front[0] * power, -front[1] * power, -front[2] * power);
	}

	/////////////////////////////
	// drawing effects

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
	/// Flashes in one colour.
	/// </summary>
	/// <param name="color">colour</param>
	/// <param name="length">frames</param>
	/// <param name="alpha">alpha at the start and the end</param>
	/// <param name="cross">draw over the plain image</param>
	public void SetSilhouette (int color, int length, int[] alpha, bool cross)
	{
		silhouette_ = true;
		silhouetteColor_ = color;
		silhouetteFrame_ = 0;
		silhouetteLength_ = length;
		silhouetteAlpha_ = alpha;
		silhouetteCross_ = cross;
	}

	// offset of the drawing from the shake {x, y}
	public int[] GetCoordOffset ()
	{
		if (!shake_) {
			return new int[] { 0, 0 };
		}
		int amount = AppData.ClampMin(shakeScale_, 1) * 2;
		return new int[] { shakeFrame_ % 2 == 0 ? amount : -amount, 0 };
	}

	// shadow alpha (fainter when higher)
	public static int GetShadowAlpha (int h)
	{
		return AppData.Clamp(160 - h / 2, 0, 160);
	}

	/////////////////////////////
	// shape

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

	// current shape pattern (else the flight, then the land pattern)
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

	// whether the image is drawn mirrored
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
	/// Drawn rectangle {x, y, width, height} from the position.
	/// </summary>
	/// <param name="pattern">shape pattern</param>
	/// <param name="coordType">coordinate type TYPE_* (screen coordinates keep the rotation's sign)</param>
	/// <param name="scale">scale</param>
	/// <param name="rotate">angle</param>
	/// <param name="flip">mirrored</param>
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
			// box around the turned corners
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

	// rectangle on screen {x, y, width, height} from the origin
	public int[] GetPerspectiveRect ()
	{
		int[] rect = GetRenderRect();
		return new int[] { (int)x_ + rect[0], (int)(y_ - h_) + rect[1], rect[2], rect[3] };
	}

	/// <summary>
	/// Edges of the hit area {x1, y1, x2, y2, normal x, normal y} from the position.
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

	// box around the hit area {x, y, width, height}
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

	// width to each side {left, right} (used to dodge bullets)
	public int[] GetWide ()
	{
		if (creature_ != null && creature_.wide_ != null && creature_.wide_.Length >= 2) {
			return creature_.wide_;
		}
		return new int[] { 0, 0 };
	}

	// position of the speech bubble {x, y, h}
	public int[] GetFukidashiPosition ()
	{
		int[] rect = GetRenderRect();
		return new int[] { (int)x_ + rect[0] + rect[2] / 2, (int)y_, (int)h_ - rect[1] };
	}

	// drawing depth
	public int GetDepth ()
	{
		return depthOffset_ + (int)y_ * 200;
	}

	// front-most depth (for bullets and bubbles on top)
	public int GetFrontDepth ()
	{
		ShapePattern pat = GetShapePattern();
		int wing = pat != null ? pat.wingDepth_ : 0;
		return GetDepth() + wing + 200;
	}

	/// <summary>
	/// Frame to draw.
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
	private const int OBJTYPE_PARTS = 13;

	/// <summary>
	/// Adds the drawing to the z-sort list (only a fighter in apdat_.fighters_ can be drawn).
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
		RenderShapeParts(x + offset[0], y + offset[1], depth, scaleX, rotate, alpha, blend);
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

	// draws the arms loaded on the rails, pylons and bays
	private void RenderShapeParts (int x, int y, int depth, int scaleX, float rotate, int alpha, int blend)
	{
		ShapePattern pat = GetShapePattern();
		if (pat == null) {
			return;
		}
		float scale = scale_ / 100f;
		double rad = rotate * Math.PI / 180;
		float cos = (float)Math.Cos(rad);
		float sin = (float)Math.Sin(rad);
		for (int k = 0; k < PartsData.HARDPOINT.Length; k++) {
			int type = PartsData.HARDPOINT[k];
			if (type >= shapeParts_.Length) {
				continue;
			}
			for (int i = 0; i < shapeParts_[type].Length && i < pat.points_[type].Length; i++) {
				Parts parts = shapeParts_[type][i];
				if (parts == null || !shapeLoaded_[type][i]) {
					continue;
				}
				PartsData data = parts.GetData();
				if (data.image_ == -1) {
					continue;
				}
				ShapePoint point = pat.points_[type][i][0];
				int[] off = data.GetOffset(type);
				float px = (point.x_ + off[0]) * scale;
				float py = (point.y_ + off[1]) * scale;
				if (scaleX < 0) {
					px = -px;
				}
				int rx = x + (int)(px * cos - py * sin);
				int ry = y + (int)(px * sin + py * cos);
				apdat_.InsertGameObject(0, OBJTYPE_PARTS, -1, depth + point.GetDepth(pat), data.image_, shapeFrame_[type][i], rx, ry, 0, -1, scaleX, scale_, rotate, 0, 0, alpha, blend);
			}
		}
	}

	/////////////////////////////
	// arms shown on the hardpoints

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
	/// Puts the arms on the hardpoints.
	/// </summary>
	/// <param name="only">only this arms (null: all)</param>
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
				if (type >= shapeParts_.Length) {
					continue;
				}
				for (int i = 0; i < shapeParts_[type].Length; i++) {
					if (shapeParts_[type][i] != null) {
						continue;
					}
					shapeParts_[type][i] = parts;
					shapeFrame_[type][i] = 0;
					shapeLoaded_[type][i] = parts.useNum_ > 0;
					break;
				}
			}
		}
	}

	/////////////////////////////
	// moving parts of an airplane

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
	/// Landing gear: lower (1), keep (0), raise (-1).
	/// </summary>
	public void SetTireState (int state)
	{
		tireState_ = state;
	}

	// where the tyres touch the ground {x, y}, from the position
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
	// vapour trail

	public void InitVapour ()
	{
		lastVapour_ = null;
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
	/// Draws vapour from the wing tips: one trail piece (apdat_.AddVapour) per tip, from where
	/// the tip was last time to where it is now.
	/// </summary>
	public void AddVapour ()
	{
		if (!vapour_) {
			return;
		}
		int[][] now = GetVapourPoints(x_, y_, h_);
		if (lastVapour_ != null && lastVapour_.Length == now.Length) {
			for (int i = 0; i < now.Length; i++) {
				int[] a = lastVapour_[i];
				int[] b = now[i];
				apdat_.AddVapour(GetViewport(), a[0], a[1], a[2], a[3], b[0], b[1], b[2], b[3], scale_, 0);
			}
		}
		lastVapour_ = now;
	}

	/// <summary>
	/// Makes a trail that already reaches back along the way it flies, older pieces further
	/// behind.
	/// </summary>
	public void MakeInitialVapour ()
	{
		InitVapour();
		if (!vapour_) {
			return;
		}
		float[] move = GetMoveVectorBase();
		if (move[0] == 0 && move[1] == 0 && move[2] == 0) {
			// a still fighter trails one step of its facing
			move = GetFrontVector();
		}
		for (int step = VAPOUR_LIFE; step >= 1; step--) {
			int[][] a = GetVapourPoints(x_ - move[0] * step, y_ - move[1] * step, h_ - move[2] * step);
			int[][] b = GetVapourPoints(x_ - move[0] * (step - 1), y_ - move[1] * (step - 1), h_ - move[2] * (step - 1));
			for (int i = 0; i < a.Length; i++) {
				apdat_.AddVapour(GetViewport(), a[i][0], a[i][1], a[i][2], a[i][3], b[i][0], b[i][1], b[i][2], b[i][3], scale_, step);
			}
		}
		lastVapour_ = GetVapourPoints(x_, y_, h_);
	}

	// wing tip positions {x, y, h, depth} for a fighter at x, y, h
	private int[][] GetVapourPoints (float x, float y, float h)
	{
		ShapePattern pat = GetShapePattern();
		if (pat == null) {
			return new int[0][];
		}
		ShapePoint[][] points = pat.points_[ShapePoint.TYPE_VAPOUR];
		float scale = scale_ / 100f;
		float sign = IsFlip() ? -1f : 1f;
		int depth = depthOffset_ + (int)y * 200;
		int[][] result = new int[points.Length][];
		for (int i = 0; i < points.Length; i++) {
			ShapePoint point = points[i][0];
			result[i] = new int[] {
				(int)(x + point.x_ * scale * sign),
				(int)y,
				(int)(h - point.y_ * scale),
				depth + point.GetDepth(pat)
			};
		}
		return result;
	}

	/////////////////////////////
	// shooting

	// where bullets leave {x, y}, in shape coordinates
	private int[][] GetShotPoints (Parts parts, int[] caction)
	{
		Vector list = new Vector();
		ShapePattern pat = GetShapePattern();
		if (parts != null && pat != null) {
			// from the hardpoints that carry it
			for (int t = 0; t < shapeParts_.Length; t++) {
				for (int i = 0; i < shapeParts_[t].Length; i++) {
					if (shapeParts_[t][i] == parts && i < pat.points_[t].Length && pat.points_[t][i].Length > 0) {
						ShapePoint point = pat.points_[t][i][0];
						list.AddElement(new int[] { point.x_, point.y_ });
					}
				}
			}
			// guns fire from the muzzles (the shape keeps them in one row; a shape without
			// muzzles has an empty row)
			if (list.Size() == 0) {
				ShapePoint[][] guns = pat.points_[ShapePoint.TYPE_GUN];
				for (int i = 0; i < guns.Length; i++) {
					for (int j = 0; j < guns[i].Length; j++) {
						list.AddElement(new int[] { guns[i][j].x_, guns[i][j].y_ });
					}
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
			// else from the middle of the body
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
	/// Plans the shots (shotScriptGroup_ gets one entry per volley).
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
		// a skill's shot count is in tenths
		if (skill != null && skill.GetShotNum(this) != -1) {
			bullets = bullets * skill.GetShotNum(this) / 10;
		}
		bullets = AppData.ClampMin(bullets, 1);
		setShot = AppData.ClampMin(setShot, 1);
		shotWait = AppData.ClampMin(shotWait, 1);
		int[][] points = GetShotPoints(parts, caction);
		int frame = AppData.ClampMin(chargeWait, 0);
		int number = 0;
		for (int set = 0; number < bullets; set++) {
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
				value[SHOTV_SET] = set;
				wall[g].AddElement(new object[] { value, new object[] { targets[number % targets.Length] } });
			}
			shotScriptGroup_.AddElement(wall);
			frame += setShot * shotWait + AppData.ClampMin(setWait, 0);
		}
	}

	/// <summary>
	/// Runs the planned shots frame by frame.
	/// </summary>
	/// <returns>whether every shot is done</returns>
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
					Shot(target, new Fighter[] { target }, skill, parts, value[SHOTV_X], value[SHOTV_Y], value[SHOTV_H], value[SHOTV_DEPTH], value[SHOTV_DIR], value[SHOTV_ROTATE], value[SHOTV_INFLUENCE], value[SHOTV_NUMBER], 0, value[SHOTV_SET]);
				}
			}
		}
		if (!rest) {
			shotScriptGroup_.RemoveAllElements();
		}
		return !rest;
	}

	/// <summary>
	/// Fires one bullet.
	/// </summary>
	/// <param name="target">aimed opponent</param>
	/// <param name="targets">opponents it can hit</param>
	/// <param name="x">firing point (shape coordinates)</param>
	/// <param name="y">depth of the firing point</param>
	/// <param name="h">height of the firing point</param>
	/// <param name="depth">depth revise</param>
	/// <param name="dir">0 aims at the target, 1 fires to the front</param>
	/// <param name="rotate">angle revise</param>
	/// <param name="influence">damage influence (%)</param>
	/// <param name="number">bullet number</param>
	/// <param name="delay">delay before the hit</param>
	/// <param name="set">volley (set) the bullet belongs to: the battle view lays its bullets out per set</param>
	public Bullet Shot (Fighter target, Fighter[] targets, SkillData skill, Parts parts, int x, int y, int h, int depth, int dir, int rotate, int influence, int number, int delay, int set)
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
		bullet.shotSet_ = set;
		bullet.hitFrame_ += delay;
		SetBulletAttackInfo(0, bullet, parts, cact);
		return bullet;
	}

	/// <summary>
	/// Fills a bullet with the attack info.
	/// </summary>
	/// <param name="index">first target index to fill</param>
	public void SetBulletAttackInfo (int index, Bullet bullet, Parts parts, int[] cact)
	{
		bullet.attribute_ = GetAttackAttribute(parts, cact, actInfoSkill_);
		bullet.armsBonus_ = (airplane_ != null && parts != null) ? airplane_.GetArmsBonus(parts) : 0;

		// chances of bad enchants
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
	/// An effect on a fighter, from a skill or an item.
	/// </summary>
	public class Enchant
	{
		public Fighter from_;		// giver, or null
		public int skillId_;		// skill, -1 for an item
		public int itemId_;			// item, -1 for a skill
		public int level_;			// skill level when given
		public int turn_;			// turns left (-1 lasts for ever)
		public int value_;			// count or amount left of the effect
		public int iq_;				// giver's IQ
		public int useAuraLevel_;	// aura level when given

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

		// the effects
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
