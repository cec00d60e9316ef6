/*
 * Holds one item definition parsed from a tab-separated row together with the player's saved
 * progress for that item. It computes shop prices, analysis odds, appearance scores, stock changes
 * and display text from them. The string constructor stores the shared AppData in the static
 * apdat_ and calls Load. NewGame then resets the progress fields and allocates the material bit
 * arrays, and Deserialize must run after NewGame because it fills findCombinationBits_ in place
 * and rebuilds price_ from buyNum_. Serialize and Deserialize handle the same fields in the same
 * order, and finding an item goes through ChangeState, which also finds medal-shop entries whose
 * relation data points at this item.
 */
using System;
using java.io;
using java.lang;
using bririlin.unity.util;
using main;
using form;
using game;
using data;
using kairo.common.cfg;

namespace data {
    /// <summary>
    /// Extends BaseData, whose id_ and flag_ are filled by Load, and overrides its NewGame,
    /// Serialize, Deserialize, GetTiming, CheckTerm and CheckNotFind.
    /// </summary>
    public class ItemData : BaseData {
        /// <summary>
        /// Shared AppData, set by the string constructor on first use; static members such as
        /// SetCombination and the plan branch of CheckAppearTerm read it as well, so an item must
        /// have been built from a row before they run.
        /// </summary>
        public static AppData apdat_;

        public String name_;
        /// <summary>
        /// Short name; Load replaces an empty value with name_.
        /// </summary>
        public String omit_;
        public int category_;
        public int attribute_;
        public int icon_;
        public int value_;
        public int lotValue_;
        public int rare_;
        /// <summary>
        /// Guild rank needed for the item to appear; a negative value means no rank condition, as
        /// CheckAppearTerm and GetAppearTermScore read it.
        /// </summary>
        public int appearGuildRank_;            // guild
        /// <summary>
        /// Required level per technology index, matched by position against technologyData_;
        /// entries below zero are ignored, and Load sets the array to null when no entry is zero or
        /// more.
        /// </summary>
        public sbyte[] appearTechnology_;       // technology
        public bool isSaleNormal_ = false;      // shop
        public bool isSalePumpkin_ = false;      // shop
        public bool isLottery_ = false;      // shop
        public int priority_;       // shop
        public int firstStock_;        // shop
        public String unit_;        // shop
        /// <summary>
        /// Starting price; NewGame and Deserialize copy it into price_, which RaisePrice then
        /// grows.
        /// </summary>
        private int priceBase_;         // shop
        /// <summary>
        /// Price step per purchase in RaisePrice; zero or less keeps price_ fixed.
        /// </summary>
        public int raise_;              // shop
        public int composeExp_;
        public int composeDurability_;
        public int medalshopGroup_;
        public int medalshopBaseCost_;
        public int medalshopMax_;
        public int medalshopRaiseBuyNum_;
        public int medalshopRaiseRevise_ = 0;
        public bool medalshopRaisePermanence_ = false;
        public int toolSkillId_;         // skill
        public int toolValue_;          // tool
        public int toolUseTime_;        // tool
        /// <summary>
        /// First element is a USEEFF_* id, and for USEEFF_BOX the second element indexes BOXTIME;
        /// an empty array means the item has no cafe use.
        /// </summary>
        public int[] toolUseEffect_;        // tool
        /// <summary>
        /// Rows of {status id, percent flag, value}; EquipTest matches the first row with a given
        /// status id and flag, and Load takes equipMainValue_ from the non-percent row of the main
        /// status.
        /// </summary>
        public int[][] equipStatus_;        // equipstatus
        public String equipPotentText_;  // equippotence
        public int[][][][] equipPotence_;   // equippotence
        public int equipHead_;              // equiphead
        public int equipBody_;              // equipbody
        public int analyzeItem_;        // analyzable
        public int analyzeItemNum_;     // analyzable
        public int analyzeRatio_;       // analyzable
        public int analyzeCost_;        // analyzable
        public int analyzePotentType_;      // analyzable
        public int analyzePotentValue_;     // analyzable
        public int[][][] reinforceTable_;   // reinforce
        public int lunchReadyHour_;         // lunchReady
        public int lunchPotentTiming_;  // launchpotence
        public int lunchTargetRange_;   // launchpotence
        public int[][][][] lunchPotentTerms_;   // launchpotence
        public int lunchPotentValue_;   // launchpotence
        /// <summary>
        /// Kept only for lunch items; Load sets it and lunchPotentTerms_ to null for every other
        /// category.
        /// </summary>
        public int[][][][] lunchPotence_;   // launchpotence
        public int lunchPotentTurn_;    // launchpotence
        public int[] relationalLand_ = null;
        public int[][] combination_ = null;
        /// <summary>
        /// Null when the row gave no entries; for medal-shop category entries IsExhibitMedalshop
        /// reads the group id from data_[0][0].
        /// </summary>
        public int[][] data_ = null;
        public int timing_;
        /// <summary>
        /// These four scripts are null when the row holds no commands, so callers receive null
        /// rather than an empty array.
        /// </summary>
        public int[][] termsScript_;
        public int[][] findsScript_;
        public int[][] getScript_;
        public int[][] execsScript_;
        public String explain_;
        public String enchantExplain_;
        /// <summary>
        /// Three availability switches, one per branch in CheckPlatform; a value of 1 enables the
        /// item there.
        /// </summary>
        public int[] platforms_;
        /// <summary>
        /// Bit values combined in flag_, which Load reads from the last column.
        /// </summary>
        public const int FLAG_INIT_FIND = 1 << 0;
        public const int FLAG_FIG = 1 << 1;
        public const int FLAG_INFINITY = 1 << 2;
        public const int FLAG_SEED = 1 << 3;
        public const int FLAG_EGG = 1 << 4;
        /// <summary>
        /// Besides marking reinforce parts, its value 32 is the packing width used by the
        /// combination bit arrays.
        /// </summary>
        public const int FLAG_REINFORCE = 1 << 5;
        public const int FLAG_CASH = 1 << 6;
        public const int FLAG_CASHBOX = 1 << 7;
        public const int FLAG_CAMERA = 1 << 8;
        public const int FLAG_STORE = 1 << 9;
        public const int FLAG_QUALITY = 1 << 10;
        public const int FLAG_WAIROPHONE = 1 << 11;
        public const int FLAG_COLLECT_QUEST = 1 << 12;
        public const int FLAG_EMPHASIS = 1 << 13;
        /// <summary>
        /// Items sold in the shop for the photo tasks: the cameras.
        /// </summary>
        public const int FLAG_SALE = FLAG_CAMERA;

        /// <summary>
        /// Progress values for state_; ChangeState forces STATE_UNFOUND for abolished items.
        /// </summary>
        public const int STATE_UNFOUND = 0;
        public const int STATE_FOUND = 1;
        public const int STATE_RESEARCH = 2;
        public const int STATE_COMPLETE = 3;
        public const int STATE_LUNCH_READY = 4;

        // record
        public int state_ = STATE_UNFOUND;        // 0...no finded, 1...finded, 2...研究中
        /// <summary>
        /// Set only on the transition from unfound to found, and only when the item is not a
        /// medal-shop category entry.
        /// </summary>
        public bool new_ = false;
        public bool newProducts_;
        public bool read_ = false;
        public bool notice_ = false;
        public bool analyzed_ = false;
        public bool isAppearTerm_ = false;
        public long lunchReadyBegin_ = 0;
        public int buyNum_ = 0;
        /// <summary>
        /// Current shop price before rounding; it is not saved, and Deserialize rebuilds it by
        /// replaying RaisePrice buyNum_ times.
        /// </summary>
        private long price_;
        /// <summary>
        /// Two bits per other item id, 16 ids per int: bit value 1 reads as 1 and value 2 as -1 in
        /// GetCombination. Allocated only for materials and never serialized.
        /// </summary>
        public int[] combinationBits_ = null;
        /// <summary>
        /// One bit per other item id, 32 ids per int; NewGame allocates seven ints, so ids 0
        /// through 223 have a slot.
        /// </summary>
        public int[] findCombinationBits_ = null;
        /// <summary>
        /// One bit per reinforce group id; -1 sets every bit, so every group reads as found.
        /// </summary>
        private int findReinforceBits_ = 0;
        public int sort_;       // guild
        public bool isCollectRandomQuest_ = false;
        public bool shopSale_ = false;
        /// <summary>
        /// Value of the main equipment status, computed once by Load; stays 0 when no matching row
        /// exists.
        /// </summary>
        public int equipMainValue_ = 0;
        public bool hiddenNew_ = false;

        // medal
        public const int MEDALINIT_TIME = 3600 * 1000;
        /// <summary>
        /// Starts at medalshopBaseCost_ on NewGame and is saved; IsMedalshopCategory treats a
        /// medal-shop item whose cost is zero or less as a category entry.
        /// </summary>
        public int medalCost_;
        /// <summary>
        /// NewGame sets -1 here before any purchase.
        /// </summary>
        public long lastBuyTime_;
        public int buyContinues_ = 0;

        /// <summary>
        /// ChangeState compares its data_ by reference with the item being found to decide which
        /// medal-shop entries to find.
        /// </summary>
        public DataPack medalRelationData_;

        public const int MSGROUP_MAIN = 0;
        public const int MSGROUP_BILLING = 1;
        public const int MSGROUP_ITEM = 2;
        public const int MSGROUP_BUILD = 3;
        public const int MSGROUP_FREE = 4;

        // id
        public const int CATEGORY_ITEM = 0;
        public const int CATEGORY_RESEARCH = 1;
        public const int CATEGORY_MATERIAL = 2;
        public const int CATEGORY_DATA = 3;
        public const int CATEGORY_MEDAL = 4;
        public const int CATEGORY_GOLD = 5;
        public const int CATEGORY_TECHNOLOGY = 6;
        public const int CATEGORY_KEYITEM = 7;
        public const int CATEGORY_LUNCH = 8;
        public const int CATEGORY_MEDALSHOP = 9;
        public const int CATEGORY_ETC = 10;
        public const int CATEGORY_RECIPE = 11;
        public const int CATEGORY_BUILD = 12;
        public const int CATEGORY_PLAN_PLANE = 13;
        public const int CATEGORY_PLAN_PARTS = 14;
        public const int CATEGORY_MAP = 15;
        public const int CATEGORY_ARMS = 16;
        public const int CATEGORY_HEAD = 17;
        public const int CATEGORY_BODY = 18;
        public const int CATEGORY_ACS = 19;
        /// <summary>
        /// Count of categories; CATEGORYNAMES and CATEGORYICONS each have this many entries,
        /// indexed by category id, and the first two names are empty.
        /// </summary>
        public const int CATEGORY_END = 20;
        public static readonly String[] CATEGORYNAMES = new String[]{
            String.Empty,
            String.Empty,
            "ｱｲﾃﾑ",
            "ﾏｲﾙﾎﾟｲﾝﾄ",
            "ﾒﾀﾞﾙ",
            "お金",
            "ﾃｸﾉﾛｼﾞｰ",
            "貴重品",
            "お弁当",
            "交換ｱｲﾃﾑ",
            "その他",
            "レシピ",
            "建築",
            "機体設計図",
            "ﾊﾟｰﾂ設計図",
            "地図",
            "武器",
            "頭部",
            "胴",
            "ｱｸｾｻﾘ",
        };
        
        public static readonly int[] CATEGORYICONS = new int[]{
            111,
            111,
            111,   // @Undecided
            11,
            12,
            10,
            111,   // @Undecided
            111,   // @Undecided
            114,
            111,   // @Undecided
            111,   // @Undecided
            114,    // @Undecided
            121,     // @Undecided
            112,    // @Undecided
            112,    // @Undecided
            113,
            111,   // @Undecided
            111,   // @Undecided
            111,   // @Undecided
            111,   // @Undecided
        };

        /// <summary>
        /// Fixed item ids; ID_STAMINA_HEAL and ID_STAMINA_MEDAL share the value 450.
        /// </summary>
        public const int ID_MONEY = 0;
        public const int ID_LUNCH_TICKET = 5;
        public const int ID_POINT = 10;
        public const int ID_MEDAL = 20;
        public const int ID_EXPAND_TICKET = 126;
        public const int ID_BOSS_LICENCE = 202;
        public const int ID_STAMINA_HEAL = 450;
        public const int ID_FREE_KAIROCLUB = 485;
        public const int ID_FREE_TAPJOY = 486;
        public const int ID_CASHBOX1 = 640;
        public const int ID_CASHBOX2 = 641;
        public const int ID_CASHBOX3 = 642;
        public const int ID_CASHBOX4 = 643;
        public const int ID_CASHBOX5 = 644;
        public const int ID_SILVER_TOOL = 79;
        public const int ID_GOLD_TOOL = 69;
        public const int ID_GOLD_TOOL_TRADE = 490;
        public const int ID_STAMINA_MEDAL = 450;
        public const int ID_EGG1 = 127;
        public const int ID_EGG2 = 128;
        public const int ID_EGG3 = 129;
        public const int ID_INGOT1 = 123;
        public const int ID_INGOT2 = 124;
        public const int ID_INGOT3 = 125;
        public const int ID_FREE_FRIEND = 491;
        public const int ID_PARTS_TICKET = 130;
        public const int ID_PLANE_TICKET = 131;
        public const int ID_CHRISTMAS_SOCKS_EMPTY = 647;
        public const int ID_CHRISTMAS_SOCKS = 648;
        public const int ID_SANTA_CAP = 808;
        /// <summary>
        /// Values of analyzePotentType_ that GetAnalyzeRatio and GetAnalyzeCost sum separately.
        /// </summary>
        public const int ANALYZEPOTENT_RATIO = 0;
        public const int ANALYZEPOTENT_COST = 1;
        
        // useeffect
        public const int VALUE_MAX = 10;
        /// <summary>
        /// Indexed by USEEFF_* id, 11 entries: true for USEEFF_TOUGH through USEEFF_AURA, false for
        /// USEEFF_BOX, USEEFF_STAMINA_SPEED and USEEFF_SPECIAL_BOX.
        /// </summary>
        public static readonly bool[] USEEFF_IS_PILOT = new bool[]{true, true, true, true, true, true, true, true, false, false, false};
        public const int USEEFF_TOUGH = 0;
        public const int USEEFF_IQ = 1;
        public const int USEEFF_SPEED = 2;
        public const int USEEFF_AIM = 3;
        public const int USEEFF_REACT = 4;
        public const int USEEFF_LUCK = 5;
        public const int USEEFF_ENERGY = 6;
        public const int USEEFF_AURA = 7;
        public const int USEEFF_BOX = 8;
        public const int USEEFF_STAMINA_SPEED = 9;
        public const int USEEFF_SPECIAL_BOX = 10;
        /// <summary>
        /// Durations in minutes indexed by toolUseEffect_[1]; GetUseItemTime converts them to
        /// milliseconds.
        /// </summary>
        private static int[] BOXTIME = new int[]{0, 30, 360, 1440, 3600};

        // lunchtargetrange
        public const int LUNCHTRANGE_LEADER = 0;
        public const int LUNCHTRANGE_TEAM = 1;
        public const int LUNCHTRANGE_FIELD = 2;

        // reineff
        public const int REINEFF_ARMO = 0;
        public const int REINEFF_FUEL = 1;
        public const int REINEFF_SPEED = 2;
        public const int REINEFF_AIM = 3;
        public const int REINEFF_MOBILITY = 4;
        public const int REINEFF_DEFENSE = 5;
        public const int REINEFF_TO_AIR = 6;
        public const int REINEFF_TO_GROUND = 7;
        public const int REINEFF_PAYLOAD = 8;
        public const int REINEFF_WEIGHT = 9;
        public const int REINEFF_OFFENSE = 10;
        public const int REINEFF_HIT = 11;
        public const int REINEFF_SE = 12;
        public const int REINEFF_ATTRIBUTE = 13;
        /// <summary>
        /// Indexed by REINEFF_* id, 14 entries; REINEFF_SE and REINEFF_ATTRIBUTE map to -1.
        /// </summary>
        public static readonly int[] REINEFFSPECKS = new int[]{2, 3, 4, 5, 6, 7, 8, 9, 1, 0, 12, 14, -1, -1};
        
        public const int NAME_MAX = 10;
        public const int QUALITY_MAX = 2;

        /// <summary>
        /// Negative ids for random rewards; IsRandomId accepts RANDOM_MATERIAL down to
        /// RANDOM_MEDAL2, and RANDOM_END lies just past that range.
        /// </summary>
        public const int RANDOM_MATERIAL = -2;
        public const int RANDOM_EGG = -3;
        public const int RANDOM_PARTS = -4;
        public const int RANDOM_CASH = -5;
        public const int RANDOM_MONEY = -6;
        public const int RANDOM_DATA = -7;
        public const int RANDOM_MEDAL = -8;
        public const int RANDOM_SEED = -9;
        public const int RANDOM_TOOL = -10;
        public const int RANDOM_CASHBOX = -11;
        public const int RANDOM_ETC = -12;   
        public const int RANDOM_EGG2 = -13;
        public const int RANDOM_CASH2 = -14;
        public const int RANDOM_MEDAL2 = -15;

        public const int RANDOM_END = -16;

        /// <summary>
        /// Leaves apdat_ and every field at its initial value; only the string constructor sets the
        /// shared AppData.
        /// </summary>
        public ItemData() {}

        /// <summary>
        /// The shared AppData is fetched before Load, so the other methods can reach it through
        /// apdat_.
        /// </summary>
        public ItemData(String src) {
            if (apdat_ == null) {
                apdat_ = AppData.GetInstance();
            }
            Load(src);
        }

        /// <summary>
        /// Parses one tab-separated row whose columns must appear in exactly this order, with i
        /// advancing one column per field and flag_ taken from the last column. After parsing it
        /// fills in derived values and turns empty arrays into null.
        /// </summary>
        public void Load(String src) {
            int i = 0;
            String[] vv = StringUtil.Split(src, "\t");
            id_ = JInteger.ParseInt(vv[i++]);
            name_ = vv[i++];
            omit_ = vv[i++];
            category_ = JInteger.ParseInt(vv[i++]);
            attribute_ = JInteger.ParseInt(vv[i++]);
            icon_ = JInteger.ParseInt(vv[i++]);
            value_ = JInteger.ParseInt(vv[i++]);
            lotValue_ = JInteger.ParseInt(vv[i++]);
            rare_ = JInteger.ParseInt(vv[i++]);
            appearGuildRank_ = JInteger.ParseInt(vv[i++]);
            appearTechnology_ = Util.GetSByteArray(vv[i++]);
            isSaleNormal_ = JInteger.ParseInt(vv[i++]) == 1;
            isSalePumpkin_ = JInteger.ParseInt(vv[i++]) == 1;
            isLottery_ = JInteger.ParseInt(vv[i++]) == 1;
            priority_ = JInteger.ParseInt(vv[i++]);
            firstStock_ = JInteger.ParseInt(vv[i++]);
            unit_ = vv[i++];
            priceBase_ = JInteger.ParseInt(vv[i++]);
            raise_ = JInteger.ParseInt(vv[i++]);
            composeExp_ = JInteger.ParseInt(vv[i++]);
            composeDurability_ = JInteger.ParseInt(vv[i++]);
            medalshopGroup_ = JInteger.ParseInt(vv[i++]);
            medalshopBaseCost_ = JInteger.ParseInt(vv[i++]);
            medalshopMax_ = JInteger.ParseInt(vv[i++]);
            medalshopRaiseBuyNum_ = JInteger.ParseInt(vv[i++]);
            medalshopRaiseRevise_ = JInteger.ParseInt(vv[i++]);
            medalshopRaisePermanence_ = JInteger.ParseInt(vv[i++]) == 1;
            toolSkillId_ = JInteger.ParseInt(vv[i++]);
            toolValue_ = JInteger.ParseInt(vv[i++]);
            toolUseTime_ = JInteger.ParseInt(vv[i++]);
            toolUseEffect_ = Util.GetIntArray(vv[i++]);
            equipStatus_ = Util.GetInt2Array(vv[i++]);
            equipPotentText_ = vv[i++];
            equipPotence_ = Util.GetInt4Array(vv[i++]);
            equipHead_ = JInteger.ParseInt(vv[i++]);
            equipBody_ = JInteger.ParseInt(vv[i++]);
            analyzeItem_ = JInteger.ParseInt(vv[i++]);
            analyzeItemNum_ = JInteger.ParseInt(vv[i++]);
            analyzeRatio_ = JInteger.ParseInt(vv[i++]);
            analyzeCost_ = JInteger.ParseInt(vv[i++]);
            analyzePotentType_ = JInteger.ParseInt(vv[i++]);
            analyzePotentValue_ = JInteger.ParseInt(vv[i++]);
            reinforceTable_ = Util.GetInt3Array(vv[i++]);
            lunchReadyHour_ = JInteger.ParseInt(vv[i++]);
            lunchPotentTiming_ = JInteger.ParseInt(vv[i++]);
            lunchTargetRange_ = JInteger.ParseInt(vv[i++]);
            lunchPotentTerms_ = Util.GetInt4Array(vv[i++]);
            lunchPotentValue_ = JInteger.ParseInt(vv[i++]);
            lunchPotence_ = Util.GetInt4Array(vv[i++]);
            lunchPotentTurn_ = JInteger.ParseInt(vv[i++]);
            relationalLand_ = Util.GetIntArray(vv[i++]);
            combination_ = Util.GetInt2Array(vv[i++]);
            data_ = Util.GetInt2Array(vv[i++]);
            timing_ = JInteger.ParseInt(vv[i++]);
            termsScript_ = EventData.ReadScript(vv[i++]);
            findsScript_ = EventData.ReadScript(vv[i++]);
            getScript_ = EventData.ReadScript(vv[i++]);
            execsScript_ = EventData.ReadScript(vv[i++]);
            explain_ = vv[i++];
            enchantExplain_ = vv[i++];
            platforms_ = Util.GetIntArray(vv[i++]);

            flag_ = JInteger.ParseInt(vv[i++]);

            // Only tools, which are CATEGORY_ITEM, get toolValue_ put into their explanation text.
            if (IsTool()) {
                explain_ = StringUtil.Replace(explain_, toolValue_.ToString());
            }

            // Lunch items without their own enchant text reuse the explanation from just after its
            // first <br>, and keep the whole explanation when there is none; for example
            // "A<br>B<br>C" gives "B<br>C".
            if (StringEx.Length(enchantExplain_) == 0 && category_ == CATEGORY_LUNCH) {
                enchantExplain_ = explain_;
                int lp = enchantExplain_.IndexOf("<br>");
                if (lp != -1) {
                    enchantExplain_ = StringEx.SubstringJ(enchantExplain_, lp + StringEx.Length("<br>"));
                }
            }

            if (StringEx.Length(omit_) == 0) {
                omit_ = name_;
            }

            // isAppearTerm_ is set when any appearance condition exists; nothing here clears it,
            // so it relies on its false initial value.
            if (appearGuildRank_ >= 0) {
                isAppearTerm_ = true;
            }
            for (int j = 0; j < appearTechnology_.Length; j++) {
                if (appearTechnology_[j] >= 0) {
                    isAppearTerm_ = true;
                }
            }
            // Second pass over the same array: when no technology level is zero or more the array
            // is dropped, and the appearance checks skip technologies on null.
            bool isTechSetup = false;
            for (int j = 0; j < appearTechnology_.Length; j++) {
                if (appearTechnology_[j] >= 0) {
                    isTechSetup = true;
                }
            }
            if (!isTechSetup) {
                appearTechnology_ = null;
            }

            // Empty arrays become null, so callers test presence with a null check rather than a
            // length.
            if (data_.Length == 0) {
                data_ = null;
            }

            if (category_ != CATEGORY_LUNCH) {
                lunchPotentTerms_ = null;
                lunchPotence_ = null;
            }

            if (termsScript_.Length == 0) {
                termsScript_ = null;
            }
            if (findsScript_.Length == 0) {
                findsScript_ = null;
            }
            if (getScript_.Length == 0) {
                getScript_ = null;
            }
            if (execsScript_.Length == 0) {
                execsScript_ = null;
            }

            // The first row with the category's main status id and a 0 flag supplies
            // equipMainValue_; categories without a main status leave it at 0.
            int mainStatus = GetEquipMainStatus();
            if (mainStatus != -1) {
                for (int j = 0; j < equipStatus_.Length; j++) {
                    if (equipStatus_[j][0] == mainStatus && equipStatus_[j][1] == 0) {
                        equipMainValue_ = equipStatus_[j][2];
                        break;
                    }
                }
            }
        }

        // state

        public void ChangeState(int state) {
            // Abolished items are always stored as unfound, whatever state is asked for.
            if (IsAbolition()) {
                state = STATE_UNFOUND;
            }
            // Only the unfound-to-found transition scans the medal-shop table and marks the item
            // new; Find on a related entry goes through ChangeState again, so finding can cascade
            // along relation data.
            if (state_ == STATE_UNFOUND && state == STATE_FOUND) {
                foreach (ItemData itemData in apdat_.itemDataTable_[CATEGORY_MEDALSHOP]) {
                    if (itemData.medalRelationData_ != null && itemData.medalRelationData_.data_ == (object)this) {
                        itemData.Find();
                    }
                }
                if (!IsMedalshopCategory()) {
                    new_ = true;
                }
            }
            state_ = state;
        }

        // primary

        public override void NewGame() {
            // Resets all saved progress to starting values, with price_ restarting at priceBase_
            // and medalCost_ at medalshopBaseCost_.
            state_ = STATE_UNFOUND;
            new_ = false;
            notice_ = false;
            newProducts_ = true;
            analyzed_ = false;
            lunchReadyBegin_ = 0;
            buyNum_ = 0;
            medalCost_ = medalshopBaseCost_;
            lastBuyTime_ = -1;
            buyContinues_ = 0;
            price_ = priceBase_;
            isCollectRandomQuest_ = false;
            shopSale_ = false;
            hiddenNew_ = false;
            // Material items get their combination arrays, sized one int per 16 item ids plus one;
            // for example 100 items give 100 / 16 + 1 = 7 ints.
            if (category_ == CATEGORY_MATERIAL) {
                combinationBits_ = new int[apdat_.itemData_.Length / (FLAG_REINFORCE / 2) + 1];
                findCombinationBits_ = new int[7];
                findReinforceBits_ = 0;
            }
            // Starting stock goes into the shared stock and marks the item as collected for random
            // quests.
            if (firstStock_ > 0) {
                AddStock(firstStock_);
                isCollectRandomQuest_ = true;
            }
            // reinforceパーツの素材もlv.1でヒントを出さないようにする
            if (GetValue(false) <= 2) {
                // GetValue returns -1 for items without a value, so those items get every
                // reinforce hint bit set as well.
                findReinforceBits_ = -1;
            }
            // state_ is already unfound at this point, so this call cannot take the found branch
            // of ChangeState.
            ChangeState(STATE_UNFOUND);
        }

        /// <summary>
        /// Reads fields in the order Serialize writes them; for materials it fills the array
        /// NewGame allocated, so NewGame must run on this object first.
        /// </summary>
        public override void Deserialize(InputStream stream) {
            state_ = StreamUtil.ReadByte(stream);
            new_ = StreamUtil.ReadBoolean(stream);
            newProducts_ = StreamUtil.ReadBoolean(stream);
            notice_ = StreamUtil.ReadBoolean(stream);
            buyNum_ = StreamUtil.ReadInt(stream);
            buyContinues_ = StreamUtil.ReadInt(stream);
            medalCost_ = StreamUtil.ReadInt(stream);
            lastBuyTime_ = StreamUtil.ReadLong(stream);
            analyzed_ = StreamUtil.ReadBoolean(stream);
            isCollectRandomQuest_ = StreamUtil.ReadBoolean(stream);
            shopSale_ = StreamUtil.ReadBoolean(stream);
            // hiddenNew_ is read only when saved int 12 is at least 12; otherwise it keeps its
            // current value and the next read starts at the material or lunch data.
            if ((int) apdat_.save_.ints[12] >= 12) {
                hiddenNew_ = StreamUtil.ReadBoolean(stream);
            }
            if (category_ == CATEGORY_MATERIAL) {
                // The saved length is read in full so the stream stays aligned, but values past
                // the length of findCombinationBits_ are dropped.
                int len = StreamUtil.ReadByte(stream);
                for (int i = 0; i < len; i++) {
                    int r = StreamUtil.ReadInt(stream);
                    if (i < findCombinationBits_.Length) {
                        findCombinationBits_[i] = r;
                    }
                }
                findReinforceBits_ = StreamUtil.ReadInt(stream);
            }
            if (category_ == CATEGORY_LUNCH) {
                lunchReadyBegin_ = StreamUtil.ReadLong(stream);
            }

            // price_ is not stored, so RaisePrice is replayed with buyNum_ counting up from 0 to
            // reproduce the tiered steps; for example buyNum_ 3 with raise_ 100 on a non-seed item
            // adds 90 three times.
            price_ = priceBase_;
            if (raise_ > 0) {
                int num = buyNum_;
                buyNum_ = 0;
                while (buyNum_ < num) {
                    RaisePrice();
                    buyNum_++;
                }
            }
            
            // Abolished items are reset after loading so they never show as found or new.
            if (IsAbolition()) {
                state_ = STATE_UNFOUND;
                new_ = false;
            }
        }

        /// <summary>
        /// hiddenNew_ is written every time; the material and lunch sections depend on category_,
        /// which comes from the row data and not from the stream.
        /// </summary>
        public override void Serialize(OutputStream os) {
            StreamUtil.WriteByte(os, (sbyte) state_);
            StreamUtil.WriteBoolean(os, new_);
            StreamUtil.WriteBoolean(os, newProducts_);
            StreamUtil.WriteBoolean(os, notice_);
            StreamUtil.WriteInt(os, buyNum_);
            StreamUtil.WriteInt(os, buyContinues_);
            StreamUtil.WriteInt(os, medalCost_);
            StreamUtil.WriteLong(os, lastBuyTime_);
            StreamUtil.WriteBoolean(os, analyzed_);
            StreamUtil.WriteBoolean(os, isCollectRandomQuest_);
            StreamUtil.WriteBoolean(os, shopSale_);
            StreamUtil.WriteBoolean(os, hiddenNew_);
            if (category_ == CATEGORY_MATERIAL) {
                StreamUtil.WriteByte(os, (sbyte) findCombinationBits_.Length);
                for (int i = 0; i < findCombinationBits_.Length; i++) {
                    StreamUtil.WriteInt(os, findCombinationBits_[i]);
                }
                StreamUtil.WriteInt(os, findReinforceBits_);
            }
            if (category_ == CATEGORY_LUNCH) {
                StreamUtil.WriteLong(os, lunchReadyBegin_);
            }
        }

        public override int GetTiming() {
            return timing_;
        }

        /// <summary>
        /// Runs the terms script through apdat_ and, when it passes, finds the item with a popup;
        /// nothing here stops Find running again for an item already found.
        /// </summary>
        public override bool CheckTerm() {
            bool result= apdat_.CheckTermScript(termsScript_);
            if (result) {
                Find();
            }
            return result;
        }

        public override bool CheckNotFind() {
            return (state_ == STATE_UNFOUND);
        }

        public void Find() {
            Find(true);
        }
        /// <summary>
        /// The finds script runs after the state change, followed by the research popup and, for
        /// normal-sale tools, the shop sale.
        /// </summary>
        public void Find(bool popup) {
            int old = state_;
            ChangeState(STATE_FOUND);
            apdat_.ExecuteScript(findsScript_, popup, name_, null, 0);
            if (popup && category_ == CATEGORY_RESEARCH) {
                apdat_.AddPopupMessage(
                    0,
                    Language.LT(
                        "「%1」を開発できるようになった！",
                        name_));  // LanguageConvert
            }
            // Normal-sale tools start selling when found; the popup also needs the apdat_.Check
            // flag.
            if (isSaleNormal_ && IsTool()) {
                StartShopSale(popup && apdat_.Check(549755813888L));
            }
        }
        /// <summary>
        /// Rounds price_ down to a multiple of 50, for example 1234 gives 1200.
        /// </summary>
        public long GetBasePrice() {
            return price_ / 50 * 50;
        }

        /// <summary>
        /// Lunch prices rise 10 percent per step of saved int 24, the value CheckAppearTerm
        /// compares with appearGuildRank; the revise ratio then applies and the result is floored
        /// to 50. Example: base 1200 with int 24 at 2 gives 1440, and a ratio of 100 gives 1400.
        /// </summary>
        public long GetPrice() {
            long ap = GetBasePrice();
            if (category_ == CATEGORY_LUNCH) {
                int lunchPriceRatio = 100 + (int) apdat_.save_.ints[24] * 10;
                ap = ap * lunchPriceRatio / 100;
            }
            return ap * apdat_.GetRevisePriceRatio() / 100 / 50 * 50;
        }

        /// <summary>
        /// Starts from the base price times the purchase ratio; items without FLAG_CASH get a fifth
        /// of that, capped at GetPrice. The result is floored to 50 and is never below 50. Example:
        /// base 1200 with ratio 100 gives 1200, then 240, then 200.
        /// </summary>
        public long GetPurchasePrice() {
            long pp = GetBasePrice() * apdat_.GetRevisePurchaseRatio() / 100;
            if (!Check(ItemData.FLAG_CASH)) {
                pp = AppData.ClampMax(pp / 5, GetPrice());
            }
            return AppData.ClampMin(pp / 50 * 50, 50);
        }

        /// <summary>
        /// Returns script unchanged when text is null or empty, or when some command already starts
        /// with 40; otherwise returns a new array with a {40} command first and the original
        /// commands after it. Only the length of text is looked at.
        /// </summary>
        public static int[][] CheckSpecialTalk(int[][] script, String[] text) {
            if (text == null || text.Length == 0) {
                return script;
            }
            bool ret = false;
            for (int i = 0; i < script.Length; i++) {
                if (script[i][0] == 40) {
                    ret = true;
                }
            }
            if (!ret) {
                int[][] scriptEx = new int[script.Length + 1][];
                scriptEx[0] = new int[]{40};
                JSystem.Arraycopy(script, 0, scriptEx, 1, script.Length);
                script = scriptEx;
            }
            return script;
        }

        public long GetStock() {
            return apdat_.GetStockItem(id_);
        }
        public long GetStock(int quality) {
            return apdat_.GetStockItem(id_, quality);
        }

        /// <summary>
        /// Positive amounts go to quality 0, and zero does nothing. A negative amount on a
        /// single-entry table goes straight to quality 0; otherwise each entry of itemTable_[id_]
        /// gives at most its own stock, in table order, until num reaches 0. Example: needing 5
        /// with stocks 2 and 4 takes 2, then 3.
        /// </summary>
        public void AddStock(long num) {
            if (num > 0) {
                AddStock(0, num);
            } else if (num < 0) {
                if (apdat_.itemTable_[id_].Length == 1) {
                    AddStock(0, num);
                } else {
                    //消費するアイテムは強化のないものから優先して使う ex)Lv.1→Lv.0→Lv.2→Lv.3
                    for (int i = 0; i < apdat_.itemTable_[id_].Length && num < 0; i++) {
                        // 消費分が現在持ってる分より多ければ、その分だけ消費する
                        long use = AppData.ClampMax(JMath.Abs(num), apdat_.itemTable_[id_][i].GetStock());
                        if (use <= 0) {
                            continue;
                        }
                        apdat_.itemTable_[id_][i].AddStock(-use);
                        // num moves toward 0 by what was taken; any shortfall left after the last
                        // entry is not applied.
                        num += use;
                    }
                }
            }
        }

        public void AddStock(int quality, long num) {
            apdat_.AddStockItem(id_, quality, num);
        }

        public bool IsReinforceParts() {
            return category_ == CATEGORY_MATERIAL && Check(ItemData.FLAG_REINFORCE);
        }

        /// <summary>
        /// Gold uses the currency formatter, and other items use the unit formatter when FLAG_FIG
        /// is set and plain digits otherwise. Japanese text appends unit_ or a default counter, and
        /// other languages prefix x, so 3 becomes x3.
        /// </summary>
        public String GetNumText(long num) {
            if (category_ == CATEGORY_GOLD) {
                return MyFormBase.YEN(num);
            }
            String text = Check(ItemData.FLAG_FIG) ?
                MyFormBase.Unit(num, true) :
                JString.ValueOf(num);
            if (Language.Japanese()) {
                if (StringEx.Length(unit_) == 0) {
                    text += Language.LT("個", string.Empty);  // LanguageConvert
                }else{
                    text += unit_;
                }
            } else {
                text = "x"+text;
            }
            return text;
        }

        // getanalyzepotence

        public bool IsAnalyze() {
            // An item counts as analyzable unless both analyzeItem_ and analyzePotentType_ are -1.
            return !(analyzeItem_ == -1 && analyzePotentType_ == -1);
        }

        /// <summary>
        /// Only ratio-type modifiers have display text; cost modifiers return an empty string.
        /// </summary>
        public String GetAnalyzePotenceText() {
            if (analyzePotentType_ == ItemData.ANALYZEPOTENT_RATIO) {
                return Language.LT("成功率+", (long) analyzePotentValue_);  // LanguageConvert
            }
            return string.Empty;
        }

        /// <summary>
        /// Adds the ratio-type modifiers of the chosen items to analyzeRatio_, skipping -1 slots,
        /// then adds 50 percent per quality step and clamps to 0..100. Example: 40 plus one +10
        /// modifier at quality 1 gives 50 + 25 = 75.
        /// </summary>
        public int GetAnalyzeRatio(int[] items, int quality) {
            int ratio = analyzeRatio_;
            if (items != null) {
                for (int i = 0; i < items.Length; i++) {
                    if (items[i] == -1) {
                        continue;
                    }
                    Item item = apdat_.items_[items[i]];
                    if (item.GetData().analyzePotentType_ == ItemData.ANALYZEPOTENT_RATIO) {
                        ratio += item.GetData().analyzePotentValue_;
                    }
                }
            }
            ratio += ratio * (quality * 50) / 100;
            return AppData.Clamp(ratio, 0, 100);
        }
        /// <summary>
        /// Cost modifiers shift a 100 percent base that then scales analyzeCost_; the result is
        /// floored to 50 and never negative. Example: a cost of 1000 with a -30 modifier gives 700.
        /// Unlike GetAnalyzeRatio, quality is not used.
        /// </summary>
        public int GetAnalyzeCost(int[] items, int quality) {
            int cost = 100;
            if (items != null) {
                for (int i = 0; i < items.Length; i++) {
                    if (items[i] == -1) {
                        continue;
                    }
                    Item item = apdat_.items_[items[i]];
                    if (item.GetData().analyzePotentType_ == ItemData.ANALYZEPOTENT_COST) {
                        cost += item.GetData().analyzePotentValue_;
                    }
                }
            }
            return AppData.ClampMin(analyzeCost_ * cost / 100 / 50 * 50, 0);
        }

        public bool CheckAppearTerm() {
            return CheckAppearTerm(isAppearTerm_, appearGuildRank_, appearTechnology_, -1);
        }
        public int GetAppearTermScore() {
            return GetAppearTermScore(isAppearTerm_, appearGuildRank_, appearTechnology_, -1);
        }

        /// <summary>
        /// With no condition it returns false. With appearPlan given, only that plan's
        /// STATE_COMPLETE matters. Otherwise the guild rank must not exceed saved int 24, and each
        /// technology level of zero or more must not exceed the current level at the same index.
        /// </summary>
        public static bool CheckAppearTerm(
            bool isAppearTerm, int appearGuildRank, sbyte[] appearTechnology, int appearPlan) {
            if (!isAppearTerm) {
                return false;
            }
            AppData apdat = AppData.GetInstance();
            if (appearPlan != -1) {
                return apdat_.itemData_[appearPlan].state_ == STATE_COMPLETE;
            }
            if (appearGuildRank >= 0) {
                if (appearGuildRank > (int) apdat.save_.ints[24]) {
                    return false;
                }
            }
            if (appearTechnology != null) {
                for (int j = 0; j < appearTechnology.Length; j++) {
                    if (appearTechnology[j] >= 0) {
                        if (appearTechnology[j] > apdat.technologyData_[j].level_) {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Scores how far the conditions are from being met: positive means still above the current
        /// values, zero or negative means met, and int.MinValue means there is no condition. Guild
        /// rank differences are divided by 3 but kept at least 1 in size, so 7 gives 2, 2 gives 1
        /// and -2 gives -1; technology gaps add unscaled.
        /// </summary>
        public static int GetAppearTermScore(
            bool isAppearTerm, int appearGuildRank, sbyte[] appearTechnology, int appearPlan) {
            if (!isAppearTerm) {
                return int.MinValue;
            }
            AppData apdat = AppData.GetInstance();
            int score = 0;
            if (appearGuildRank >= 0) {
                int diff = appearGuildRank - (int) apdat.save_.ints[24];
                if (diff > 0) {
                    diff = AppData.ClampMin(diff / 3, 1);
                } else if (diff < 0) {
                    diff = AppData.ClampMax(diff / 3, -1);
                }
                score += diff;
            }
            if (appearTechnology != null) {
                for (int j = 0; j < appearTechnology.Length; j++) {
                    if (appearTechnology[j] < 0) {
                        continue;
                    }
                    int gap = appearTechnology[j] - apdat.technologyData_[j].level_;
                    score += gap;
                }
            }
            // A completed plan lowers a positive score to 0, and an uncompleted plan raises a met
            // score to 1, so the plan decides the sign.
            if (appearPlan != -1) {
                if (apdat_.itemData_[appearPlan].state_ == STATE_COMPLETE && score > 0) {
                    score = 0;
                }
                if (apdat_.itemData_[appearPlan].state_ != STATE_COMPLETE && score <= 0) {
                    score = 1;
                }
            }
            return score;
        }

        /// <summary>
        /// Returns -1 when value_ is -1; otherwise clamps to 0..VALUE_MAX, and with lot set, a
        /// lotValue_ other than -1 replaces it.
        /// </summary>
        public int GetValue(bool lot = false) {
            if (value_ == -1) {
                return -1;
            }
            int ret = AppData.Clamp(value_, 0, VALUE_MAX);
            if (lot && lotValue_ != -1) {
                ret = AppData.Clamp(lotValue_, 0, VALUE_MAX);
            }
            return ret;
        }

        // medal

        public int GetMedalCost() {
            return medalCost_;
        }

        // misc

        public bool IsUnique() {
            // Store items and the listed categories count as unique; research, key items, lunch,
            // medal shop and the remaining categories count only when FLAG_STORE is set.
            return Check(ItemData.FLAG_STORE) ||
                    category_ == ItemData.CATEGORY_ITEM ||
                    category_ == ItemData.CATEGORY_MATERIAL ||
                    category_ == ItemData.CATEGORY_DATA ||
                    category_ == ItemData.CATEGORY_MEDAL ||
                    category_ == ItemData.CATEGORY_GOLD ||
                    category_ == ItemData.CATEGORY_TECHNOLOGY ||
                    category_ == ItemData.CATEGORY_BUILD;
        }

        /// <summary>
        /// Adds a share of raise_ that shrinks as buyNum_ grows: 90 percent up to 5 purchases, then
        /// 80, 70 (up to CATEGORY_MAP, which is 15), 60, 50, 40, 30, and 20 percent beyond 35. Seed
        /// items always add the full raise_, and price_ is capped at 10,000,000. Example: raise_
        /// 100 at buyNum_ 12 adds 70.
        /// </summary>
        public void RaisePrice() {
            if (raise_ <= 0) {
                return;
            }
            int ratio = raise_;
            if (!Check(ItemData.FLAG_SEED)) {
                if (buyNum_ <= 5) {
                    ratio = ratio * 90 / 100;
                } else if (buyNum_ <= 10) {
                    ratio = ratio * 80 / 100;
                } else if (buyNum_ <= CATEGORY_MAP) {
                    ratio = ratio * 70 / 100;
                } else if (buyNum_ <= 20) {
                    ratio = ratio * 60 / 100;
                } else if (buyNum_ <= 25) {
                    ratio = ratio * 50 / 100;
                } else if (buyNum_ <= 30) {
                    ratio = ratio * 40 / 100;
                } else if (buyNum_ <= 35) {
                    ratio = ratio * 30 / 100;
                } else {
                    ratio = ratio * 20 / 100;
                }
            }
            price_ = AppData.ClampMax(price_ + ratio, 10000000L);
        }

        // seed

        public int GetCombination(int itemId) {
            if (itemId == -1) {
                return 0;
            }
            // With FLAG_REINFORCE at 32 and per at 2, each int holds 16 ids, so id 37 sits in int
            // 2 at bit 10; bit value 1 wins over bit value 2 when both are set.
            int per = 2;
            int index = itemId / (FLAG_REINFORCE / per);
            int bit = (itemId % (FLAG_REINFORCE / per)) * per;
            int mask =  combinationBits_[index] >> bit & 3;
            if ((mask & 1) != 0) {
                return 1;
            } else if ((mask & 2) != 0) {
                return -1;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Records the result on both items of the pair, so both must be materials with
        /// combinationBits_ allocated.
        /// </summary>
        public static void SetCombination(int itemId1, int itemId2, int v) {
            if (itemId1 == -1 || itemId2 == -1) {
                return;
            }
            apdat_.itemData_[itemId1]._setCombination(itemId2, v);
            apdat_.itemData_[itemId2]._setCombination(itemId1, v);
        }

        private void _setCombination(int itemId, int v) {
            if (itemId == -1) {
                return;
            }
            int per = 2;
            int index = itemId / (FLAG_REINFORCE / per);
            int bit = (itemId % (FLAG_REINFORCE / per)) * per;
            // The two-bit slot is cleared before writing, so any v other than 1 or -1 stores 0.
            combinationBits_[index] &= ~(3 << bit);
            if (v == 1) {
                combinationBits_[index] |= 1 << bit;
            } else if (v == -1) {
                combinationBits_[index] |= 2 << bit;
            }
        }

        public bool IsFindCombination(int itemId) {
            if (itemId == -1) {
                return false;
            }
            // One bit per id and 32 ids per int, so id 40 sits in int 1 at bit 8.
            int per = 1;
            int index = itemId / (FLAG_REINFORCE / per);
            int bit = (itemId % (FLAG_REINFORCE / per)) * per;
            return (findCombinationBits_[index] >> bit & 1) != 0;
        }

        public void SetFindCombination(int itemId, bool find) {
            if (itemId == -1) {
                return;
            }
            int per = 1;
            int index = itemId / (FLAG_REINFORCE / per);
            int bit = (itemId % (FLAG_REINFORCE / per)) * per;
            if (find) {
                findCombinationBits_[index] |= 1 << bit;
            } else {
                findCombinationBits_[index] &= ~(1 << bit);
            }
        }

        public bool IsFindReinforce(int groupId) {
            if (groupId == -1) {
                return false;
            }
            // Group ids are bit positions in findReinforceBits_, so only 0..31 fit.
            return BitUtil.Check(findReinforceBits_, 1 << groupId);
        }

        public void SetFindReinforce(int groupId, bool find) {
            if (groupId == - 1) {
                return;
            }
            if (find) {
                findReinforceBits_ |= 1 << groupId;
            } else {
                findReinforceBits_ &= ~(1 << groupId);
            }
        }

        public String GetName() {
            return GetName(0);
        }

        public String GetName(int quality) {
            String name = name_;
            // Quality 1 or more is appended, so quality 2 gives the name followed by +2.
            if (quality >= 1) {
                name += "+" + quality;
            }
            return name;
        }

        public int GetRank() {
            return GetRank(0);
        }

        /// <summary>
        /// Only non-seed materials have a rank: quality plus value minus one, so value 3 at quality
        /// 1 gives 3; other items return -1.
        /// </summary>
        public int GetRank(int quality) {
            if (category_ != CATEGORY_MATERIAL || Check(ItemData.FLAG_SEED)) {
                return -1;
            }
            return quality + (GetValue(false) - 1);
        }

        public bool IsQuality() {
            return category_ == CATEGORY_MATERIAL && !Check(ItemData.FLAG_SEED) && Check(ItemData.FLAG_QUALITY);
        }

        public bool IsPurchase() {
            return Check(ItemData.FLAG_STORE);
        }

        /// <summary>
        /// Store items and technologies count as belongings.
        /// </summary>
        public bool IsBelongings() {
            return Check(ItemData.FLAG_STORE)
                || category_ == CATEGORY_TECHNOLOGY;
        }

        /// <summary>
        /// True for -2 through -15.
        /// </summary>
        public static bool IsRandomId(int id) {
            return RANDOM_END < id && id <= RANDOM_MATERIAL;
        }
        public int GetEquipId() {
            return GetEquipId(category_);
        }
        /// <summary>
        /// Maps the four equipment categories to slots 0 to 3 and everything else to -1; IsEquip
        /// depends on this.
        /// </summary>
        public static int GetEquipId(int categoryId) {
            if (categoryId == ItemData.CATEGORY_ARMS) {
                return 0;
            } else if (categoryId == ItemData.CATEGORY_HEAD) {
                return 1;
            } else if (categoryId == ItemData.CATEGORY_BODY) {
                return 2;
            } else if (categoryId == ItemData.CATEGORY_ACS) {
                return 3;
            }
            return -1;
        }
        public bool IsEquip() {
            return this.GetEquipId() != -1;
        }
        
        /// <summary>
        /// Tools are exactly CATEGORY_ITEM, so no item is both a tool and equipment.
        /// </summary>
        public bool IsTool() {
            return category_ == ItemData.CATEGORY_ITEM;
        }
        
        /// <summary>
        /// Runs once per item, because shopSale_ stays true and is saved. The popup text depends on
        /// whether the item is equipment or a tool, and other items get no popup.
        /// </summary>
        public void StartShopSale(bool popup) {
            if (shopSale_) {
                return;
            }
            shopSale_ = true;
            if (popup) {
                if (IsEquip()) {
                    apdat_.AddPopupScriptBuffer(
                        null,
                        6,
                        Language.LT(
                                "初心者商人も「%1」の強化パーツを販売し始めたみたいだ！",  // LanguageConvert                    
                                name_));  // edit_itemname
                } else if(IsTool()){
                    apdat_.AddPopupScriptBuffer(
                        null,
                        6,
                        Language.LT(
                                "初心者商人も「%1」を販売し始めたみたいだ！",  // LanguageConvert,訳は%1を削って(q_q)
                                name_));  // edit_itemname
                }
            }
        }

        public int GetEquipMainStatus() {
            return GetEquipMainStatus(category_);
        }
        /// <summary>
        /// Arms use status 6, head and body use 7, and accessories and other categories have none
        /// (-1).
        /// </summary>
        public static int GetEquipMainStatus(int categoryId) {
            if (categoryId == CATEGORY_ARMS) {
                return 6;
            } else if (categoryId == CATEGORY_HEAD || categoryId == CATEGORY_BODY) {
                return 7;
            }
            return -1;
        }

        /// <summary>
        /// These overloads unwrap Item to ItemData and pass null through.
        /// </summary>
        public static int EquipTest(Item oldItem, Item newItem, int statusid, bool percent) {
            return EquipTest(
                oldItem == null ? null : oldItem.GetData(),
                newItem == null ? null : newItem.GetData(),
                statusid, percent);
        }
        public static int EquipTest(Item oldItem, ItemData newItem, int statusid, bool percent) {
            return EquipTest(
                oldItem == null ? null : oldItem.GetData(),
                newItem,
                statusid, percent);
        }
        /// <summary>
        /// Compares the first matching {status, flag} value of each item, treating a missing item
        /// or row as 0; returns 1 when the new value is higher, -1 when lower and 0 when equal.
        /// Example: old 10 and new 12 give 1.
        /// </summary>
        public static int EquipTest(ItemData oldItem, ItemData newItem, int statusid, bool percent) {
            int per = percent ? 1 : 0;
            int o = 0;
            if (oldItem != null) {
                for (int j = 0; j < oldItem.equipStatus_.Length; j++) {
                    if (oldItem.equipStatus_[j][0] == statusid && oldItem.equipStatus_[j][1] == per) {
                        o = oldItem.equipStatus_[j][2];
                        break;
                    }
                }
            }
            int n = 0;
            if (newItem != null) {
                for (int j = 0; j < newItem.equipStatus_.Length; j++) {
                    if (newItem.equipStatus_[j][0] == statusid && newItem.equipStatus_[j][1] == per) {
                        n = newItem.equipStatus_[j][2];
                        break;
                    }
                }
            }
            if (o < n) {
                return 1;
            } else if (o > n) {
                return -1;
            }
            return 0;
        }

        // tool
        public bool IsUseCafe() {
            return toolUseEffect_.Length > 0;
        }

        public bool IsUseCafePilot() {
            // toolUseEffect_[0] must be a valid USEEFF_* index, 0..10.
            return toolUseEffect_.Length > 0 && USEEFF_IS_PILOT[toolUseEffect_[0]];
        }

        /// <summary>
        /// Items without a skill are neither battle nor field items.
        /// </summary>
        public bool IsBattle() {
            SkillData skillData = GetSkill();
            if (skillData == null) {
                return false;
            }
            return skillData.IsBattle();
        }

        public bool IsField() {
            SkillData skillData = GetSkill();
            if (skillData == null) {
                return false;
            }
            return skillData.IsField();
        }

        public SkillData GetSkill() {
            if (toolSkillId_ != -1) {
                return apdat_.skillData_[toolSkillId_];
            }
            return null;
        }

        /// <summary>
        /// Only box-effect items have a duration: the BOXTIME minutes in milliseconds, less one
        /// hour per medal, floored at 0. Example: index 2 is 360 minutes or 21,600,000 ms, and 2
        /// medals leave 14,400,000 ms.
        /// </summary>
        public long GetUseItemTime(int medal = 0) {
            if (!IsUseCafe()) {
                return 0;
            }
            if (toolUseEffect_.Length == 0 || toolUseEffect_[0] != USEEFF_BOX) {
                return 0;
            }

            // Box items need a second effect element to index BOXTIME.
            int itr = toolUseEffect_[1];
            long init = BOXTIME[itr];
            init = init * 60 * 1000;
            return AppData.ClampMin(init - 1L * 60 * 60 * 1000 * medal, 0);
        }

        /// <summary>
        /// Depends on medalCost_, so the answer holds only after NewGame or Deserialize has set it.
        /// </summary>
        public bool IsMedalshopCategory() {
            return category_ == CATEGORY_MEDALSHOP && !(medalCost_ > 0);
        }

        /// <summary>
        /// Both paths first need the apdat_ flag or FLAG_WAIROPHONE. Category entries show for
        /// group 1 (unless Config.PTW is set) or group 4, or when any medal-shop item of their
        /// group shows. Purchasable entries must be found, stay below medalshopMax_ purchases, and
        /// pass the group 2 relation check.
        /// </summary>
        public bool IsExhibitMedalshop() {
            if (category_ != CATEGORY_MEDALSHOP) {
                return false;
            }
            if (IsMedalshopCategory()) {
                if (!apdat_.Check(4398046511104L) && !Check(ItemData.FLAG_WAIROPHONE)) {
                    return false;
                }
                // Category entries must carry data_, since Load nulls an empty one.
                int groupId = data_[0][0];
                if (groupId == 1 && Config.PTW) {
                    return false;
                }
                if (groupId == 1 || groupId == 4) {
                    return true;
                }
                foreach (ItemData itemData in apdat_.itemDataTable_[CATEGORY_MEDALSHOP]) {
                    if (itemData.medalshopGroup_ == groupId && itemData.IsExhibitMedalshop()) {
                        return true;
                    }
                }
                return false;
            } else {
                if (!apdat_.Check(4398046511104L) && !Check(ItemData.FLAG_WAIROPHONE)) {
                    return false;
                }
                if (state_ != STATE_FOUND) {
                    return false;
                }
                // Group 2 entries related through type 11 data stay hidden until event 343 has
                // run.
                if (medalshopGroup_ == 2
                    && medalRelationData_ != null
                    && medalRelationData_.type_ == 11
                    && !apdat_.CheckAlreadyEvent(343)) {
                    return false;
                }
                // A medalshopMax_ of -1 means no purchase limit.
                if (medalshopMax_ != -1 && medalshopMax_ <= buyNum_) {
                    return false;
                }
                return true;
            }
        }

        public bool IsAbolition() {
            // ２周目以降に廃止されたアイテム
            if (name_ == "-") {
                return true;
            }
            // Items unavailable on the current platform are treated as abolished too.
            return !CheckPlatform();
        }

        /// <summary>
        /// Platform 2 reads platforms_[0], platform 3 reads platforms_[1], and any other value
        /// reads platforms_[2], so the array needs three entries.
        /// </summary>
        public bool CheckPlatform() {
            int pf = AppData.GetPlatform();
            if (pf == 2) {
                return platforms_[0] == 1;
            } else if (pf == 3) {
                return platforms_[1] == 1;
            } else { // global
                return platforms_[2] == 1;
            }
        }
    }
}
