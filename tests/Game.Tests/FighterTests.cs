/*
 * Builds fighters on a small AppData, with three skills and an eight-entry attribute table. The
 * tests check how damage follows from attack power, defense and attribute affinity, how enchants
 * are added, grouped, counted down and removed, and how a fighter out of HP and durability passes
 * through the crash states. Setup must run first in each test, because SkillData and CreatureData
 * reach the tables through their static apdat_ field and the AppData instance is shared.
 * MakeCreature then builds an enemy fighter from a bare CreatureData, and each test sets the
 * statuses it needs on the result.
 */
using data;
using game;
using main;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// game.Fighter: damage from attack power and attribute, enchantments, and the crash when
	/// the fighter runs out of AP.
	/// </summary>
	[Collection("Engine")]
	public class FighterTests
	{
		/// <summary>
		/// Each id is also the skill's index in skillData_, so the order in Setup must match.
		/// </summary>
		private const int SKILL_BURN = 0;		// a bad enchant lasting 2 turns
		private const int SKILL_GUARD = 1;		// group 5, priority 3
		private const int SKILL_WEAK_GUARD = 2;	// group 5, priority 1

		// The tables a fighter reads: three skills, eight attributes (fire hits water hard).
		private static AppData Setup()
		{
			AppData apdat = AppData.GetInstance();
			SkillData.apdat_ = apdat;
			CreatureData.apdat_ = apdat;
			apdat.skillData_ = new SkillData[] {
				MakeSkill(SKILL_BURN, -1, 0, SkillData.FLAG_BAD),
				MakeSkill(SKILL_GUARD, 5, 3, SkillData.FLAG_BUFF),
				MakeSkill(SKILL_WEAK_GUARD, 5, 1, SkillData.FLAG_BUFF),
			};
			apdat.attributeData_ = new AttributeData[8];
			for (int i = 0; i < apdat.attributeData_.Length; i++) {
				apdat.attributeData_[i] = new AttributeData();
				// Every pairing starts at 2. The row is the attacking attribute and the column the
				// target's, so fire against hydro reads row fire, column hydro.
				apdat.attributeData_[i].affinities_ = new int[] { 2, 2, 2, 2, 2, 2, 2, 2 };
			}
			apdat.attributeData_[Fighter.ATTRIB_FIRE].affinities_[Fighter.ATTRIB_FIRE] = Fighter.AFFINITY_RESIST;
			apdat.attributeData_[Fighter.ATTRIB_FIRE].affinities_[Fighter.ATTRIB_HYDRO] = Fighter.AFFINITY_WEAK;
			// One null parts category and no creature shapes.
			apdat.partsCategoryData_ = new PartsCategoryData[1];
			apdat.creatureShape_ = new game.ShapeData[0];
			return apdat;
		}

		private static SkillData MakeSkill(int id, int group, int priority, int flag)
		{
			SkillData skill = new SkillData();
			skill.id_ = id;
			skill.name_ = "skill" + id;
			skill.flag_ = flag;
			skill.groupId_ = group;
			skill.priority_ = priority;
			// Every enchant gets a duration of 2 turns, which the burn test reads back. The
			// potence and term tables are empty.
			skill.enchantTurn_ = new int[] { 2 };
			skill.enchantEnemyTimeRevise_ = -1;
			skill.enchantTurnMin_ = -1;
			skill.auraRevType_ = -1;
			skill.enchantPotence_ = new int[0][][][];
			skill.enchantPotentTerms_ = new int[0][][][];
			return skill;
		}

		private static Fighter MakeCreature(int attribute)
		{
			CreatureData creature = new CreatureData();
			creature.name_ = "creature";
			creature.attribute_ = attribute;
			creature.baseArea_ = CreatureData.AREA_LAND;
			creature.shadowImage_ = -1;
			creature.speedRank_ = 1;
			// Every base status is zero.
			creature.status_ = new int[CreatureData.STATUS_END];
			Fighter fighter = new Fighter();
			fighter.Init(Fighter.TYPE_ENEMY, creature, 1, 100, false, Fighter.DIR_LEFT);
			return fighter;
		}

		[Fact]
		public void DamageComesFromAttackPowerAndAttributeAffinity()
		{
			Setup();
			Fighter attacker = MakeCreature(Fighter.ATTRIB_FIRE);
			Fighter target = MakeCreature(Fighter.ATTRIB_HYDRO);
			target.status_[Fighter.STATUS_DEFENSE] = 100;
			target.status_[Fighter.STATUS_DEF_TEC] = 0;

			// The action row only needs to reach ACTDATA_SHOT_AIR_ANGLE. With no bullet (-1) and
			// null for the other arguments, the attack power is the raw 200.
			int[] caction = new int[CreatureData.ACTDATA_SHOT_AIR_ANGLE + 1];
			caction[CreatureData.ACTDATA_POWER] = 200;
			caction[CreatureData.ACTDATA_BULLET] = -1;
			int power = attacker.GetAttackPower(null, null, caction, null);
			Assert.Equal(200, power);

			// Defense 100 halves the power; fire on water is weak (150%), fire on fire resists.
			Assert.Equal(100, target.GetAttackDamage(attacker, power, Fighter.ATTRIB_NONE, 0, 0, false));
			Assert.Equal(Fighter.AFFINITY_WEAK, target.GetAttributeAffinity(Fighter.ATTRIB_FIRE));
			Assert.Equal(150, target.GetAttackDamage(attacker, power, Fighter.ATTRIB_FIRE, 0, 0, false));
			Assert.Equal(225, target.GetAttackDamage(attacker, power, Fighter.ATTRIB_FIRE, 0, 0, true));
			Assert.Equal(50, attacker.GetAttributeDamageRatio(Fighter.ATTRIB_FIRE));
			Assert.Equal(0, target.GetAttackDamage(attacker, 0, Fighter.ATTRIB_FIRE, 0, 0, false));
		}

		[Fact]
		public void EnchantIsAddedCheckedAndExpires()
		{
			Setup();
			Fighter fighter = MakeCreature(Fighter.ATTRIB_NONE);

			// AddEnchant returns the new enchant or null. A FLAG_BAD skill goes into the
			// ENCHANTTABLE_BAD list, and GetBadEnchant reports it as poison.
			Fighter.Enchant burn = fighter.AddEnchant(null, SKILL_BURN, 1, -1, null);
			Assert.NotNull(burn);
			Assert.True(fighter.CheckEnchant(SKILL_BURN));
			Assert.Equal(Fighter.BADENCHANT_POISON, fighter.GetBadEnchant());
			Assert.Equal(2, burn.turn_);
			Assert.Equal(1, fighter.enchantTable_[Fighter.ENCHANTTABLE_BAD].Size());

			// Each turn takes one off; at 0 the turn code removes it.
			burn.turn_--;
			burn.turn_--;
			Assert.True(burn.turn_ <= 0);
			Assert.True(fighter.DelEnchant(burn));
			Assert.False(fighter.CheckEnchant(SKILL_BURN));
			Assert.Equal(-1, fighter.GetBadEnchant());
			Assert.False(fighter.DelEnchant(burn));
		}

		[Fact]
		public void StrongerEnchantOfTheSameGroupIsNotReplaced()
		{
			Setup();
			Fighter fighter = MakeCreature(Fighter.ATTRIB_NONE);

			// Guard holds group 5 at priority 3. The weaker guard in the same group, at priority
			// 1, is refused by both CheckEnchantPossible and AddEnchant, so one enchant remains.
			Assert.NotNull(fighter.AddEnchant(null, SKILL_GUARD, 1, -1, null));
			Assert.True(fighter.CheckEnchantGroup(5));
			Assert.False(fighter.CheckEnchantPossible(SKILL_WEAK_GUARD, null));
			Assert.Null(fighter.AddEnchant(null, SKILL_WEAK_GUARD, 1, -1, null));
			Assert.Equal(1, fighter.enchants_.Size());
		}

		[Fact]
		public void AirplaneCrashesWhenApAndDurabilityRunOut()
		{
			Setup();
			// A bare Fighter with no Init call; only HP, its maximum and the airframe's durability
			// are set.
			Fighter fighter = new Fighter();
			fighter.airplane_ = new Airplane();
			fighter.statusMax_[Fighter.STATUS_HP] = 100;
			fighter.status_[Fighter.STATUS_HP] = 30;
			fighter.airplane_.durability_ = 40;

			// AP takes the hit first; what is left over comes off the airframe.
			fighter.SubStatus(Fighter.STATUS_HUNGER, 50, false);
			// Trace: 50 takes HP from 30 to 0, and the 20 left over takes durability from 40 to
			// 20. The next 25 leaves durability at 0, not -5.
			Assert.Equal(0, fighter.GetStatus(Fighter.STATUS_HP));
			Assert.Equal(20, fighter.GetDurability());
			fighter.SubStatus(Fighter.STATUS_HUNGER, 25, false);
			Assert.Equal(0, fighter.GetDurability());

			fighter.CrashMode(false);
			Assert.Equal(Fighter.STATE_CRASH, fighter.state_);
			Assert.False(fighter.IsExistFront());
			int frames = 0;
			// Crash is called once per frame until it returns true. The 100-frame limit makes a
			// crash that never ends fail the test instead of hanging it.
			while (!fighter.Crash()) {
				frames++;
				Assert.True(frames < 100);
			}
			Assert.Equal(Fighter.STATE_CRASHED, fighter.state_);
			Assert.True(fighter.IsShootDown());
			Assert.Equal(Airplane.STATE_FALL, fighter.airplane_.state_);
		}

		[Fact]
		public void CrashedFighterTakesNoEnchant()
		{
			Setup();
			Fighter fighter = MakeCreature(Fighter.ATTRIB_NONE);
			fighter.status_[Fighter.STATUS_HP] = 10;
			// 15 damage on 10 HP leaves durability at 0. Once CrashMode(true) has run, AddEnchant
			// returns null.
			fighter.SubStatus(Fighter.STATUS_HP, 15);
			Assert.Equal(0, fighter.GetDurability());
			fighter.CrashMode(true);
			Assert.Null(fighter.AddEnchant(null, SKILL_BURN, 1, -1, null));
		}
	}
}
