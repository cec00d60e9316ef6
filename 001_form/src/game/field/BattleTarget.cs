/*
 * Describes one chosen action (a skill, part, creature action or item) from a unit, together with
 * the units it hits. The constructors store the source and compute scope and target limit once
 * through Fighter.GetAttackScope. AddTargetUnit adds targets and enables the target afterwards.
 * The Is* checks classify the action by which of skill_, parts_, item_ and cactNo_ are set.
 */
using bririlin.unity.m3d4.util3d;
using bririlin.unity.surface;
using bririlin.unity.util;
using bririlin.unity.ui;
using java.lang;
using java.util;
using form;
using data;
using main;
using surface;

namespace game.field
{
    public class BattleTarget
    {
        public FieldUnit from_;
        public SkillData skill_;
        public Parts parts_;
        public ItemData item_;
        public int cactNo_;
        public string name_;
        public FieldGroup group_;
        public FieldUnit mainTarget_;
        /// <summary>
        /// Each added unit goes into both units_ and showUnits_.
        /// </summary>
        public Vector units_;
        public Card card_;
        public bool enable_;
        public int[] opt_;
        public Vector showUnits_;
        /// <summary>
        /// When set, IsEnable is false even if targets exist.
        /// </summary>
        public bool ng_;
        public int scope_;
        public int targetsLimit_;

        public BattleTarget(FieldUnit from, FieldGroup group, SkillData skill, Parts parts, int cactNo, ItemData item)
        {
            from_ = from;
            group_ = group;
            skill_ = skill;
            parts_ = parts;
            item_ = item;
            cactNo_ = cactNo;
            units_ = new Vector();
            showUnits_ = new Vector();
            enable_ = false;
            name_ = string.Empty;
            // GetCAction reads cactNo_ and from_, so both are assigned before this call.
            int[] kt = Fighter.GetAttackScope(from != null ? from.fighter_ : null, parts, GetCAction(), skill);
            scope_ = kt[0];
            targetsLimit_ = kt[1];
        }

        public BattleTarget(FieldUnit from, FieldGroup group, SkillData skill, Parts parts, int cactNo, ItemData item, FieldUnit targetUnit) : this(from, group, skill, parts, cactNo, item)
        {
            mainTarget_ = targetUnit;
            AddTargetUnit(targetUnit);
        }

        public BattleTarget(FieldUnit from, FieldGroup group, SkillData skill, Parts parts, int cactNo, ItemData item, string name) : this(from, group, skill, parts, cactNo, item)
        {
            name_ = name;
        }

        public void AddTargetUnit(FieldUnit unit)
        {
            units_.AddElement(unit);
            showUnits_.AddElement(unit);
            // The name falls back to the first added unit's long name; later units leave it as it
            // is.
            if (name_ == null || StringEx.Length(name_) == 0)
            {
                name_ = unit.fighter_.GetNameLong();
            }
            enable_ = true;
        }

        public bool IsParts()
        {
            return skill_ == null && parts_ != null;
        }

        public bool IsSkill()
        {
            // False when an item is also set, so a skill carried by an item counts as an item.
            return skill_ != null && item_ == null;
        }

        public bool IsCAction()
        {
            return (cactNo_ != -1);
        }

        public bool IsItem()
        {
            return item_ != null;
        }

        public bool IsEnable()
        {
            return enable_ && !IsNg();
        }

        public bool IsNg()
        {
            return ng_;
        }

        /// <summary>
        /// A part returns its own category. For a creature action, entry 10 is a bullet index:
        /// trajectory 2 returns 22 and any other trajectory returns 21. Otherwise the result is -1.
        /// </summary>
        public int GetArmsCategory()
        {
            if (parts_ != null)
            {
                return parts_.GetCategoryId();
            }
            else
            {
                int[] actdat = GetCAction();
                if (actdat != null)
                {
                    int bno = actdat[10];
                    if (bno != -1)
                    {
                        AppData apdat = AppData.GetInstance();
                        BulletData bd = apdat.bulletData_[bno];
                        if (bd.trajectory_ == 2)
                        {
                            return 22;
                        }
                        else
                        {
                            return 21;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns null when cactNo_ is -1; otherwise it is the creature's action row.
        /// </summary>
        public int[] GetCAction()
        {
            if (cactNo_ != -1)
            {
                return from_.fighter_.creature_.actionData_[cactNo_];
            }
            return null;
        }

        public int GetScope()
        {
            return scope_;
        }

        public int GetTargetsLimit()
        {
            return targetsLimit_;
        }

        /// <summary>
        /// Scope 4 always counts as one use. Otherwise there is one use per target unit, and 1 when
        /// there are none; three units give 3.
        /// </summary>
        public int GetUseNum()
        {
            int n = 1;
            if (GetScope() == 4)
            {
                return n;
            }
            if (units_.Size() > 0)
            {
                n *= units_.Size();
            }
            return n;
        }
    }
}
