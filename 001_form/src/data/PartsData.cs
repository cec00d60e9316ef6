/*
 * Holds one equipment entry, either a part or an arm, read from a tab-separated row, together with
 * its per-save progress. The constructor caches the shared AppData and calls Load, which parses
 * the fixed columns and fills in default stat values. NewGame must run before drawing or saving:
 * it resets progress, builds the per-attribute name tables for arms, and works out the drawing
 * rect and bullet mount points from the sprite or bullet graphics. Find, CheckTerm and
 * StartShopSale move the entry from unfound to found and on sale, and Serialize and Deserialize
 * save only that progress.
 */
using java.lang;
using java.util;
using java.io;

using data;

using main;

using game;

using bririlin.unity.util;
using bririlin.unity.graph;

namespace data
{
	public class PartsData : BaseData
	{
		public static int SALENUMBER = 0;

		/// <summary>
		/// Ordered to match the SPECK_ constants, so the 18 entries line up with indices 0 to
		/// SPECK_END - 1.
		/// </summary>
		public static readonly string[] SPECKNAMES =
		{
		             "重さ", "積載", "AP", "FP", "速力", "命中", "機動", "防御",
		             "対空", "対地", "回数", "強化", "威力", "発射", "精度", "誘導",
		             "対空", "対地",
		};

		public static readonly string[] TARGETNAMES =
		{
		             "自身", "味方", "敵", "仲間",
		};

		public static readonly string[] SCOPENAMES =
		{
		             "単体", "全体", "横列", "縦列", "ﾗﾝﾀﾞﾑ",
		};

		/// <summary>
		/// The three hardpoint codes that GetOffset handles; any other code gets a zero offset.
		/// </summary>
		public static readonly int[] HARDPOINT =
		{
		             5, 4, 3,
		};

		/// <summary>
		/// Shared buffer returned by every GetOffset call, so a caller must copy the values before
		/// calling again.
		/// </summary>
		private static int[] getOffset_result = new int[2];

		public int saleNumber_;
		public string name_;
		public int category_;
		public int attribute_;
		public bool isAttributeChange_;
		public string[] attrArmsName_;
		public int[][] attrArmsInfo_;
		public int rare_;
		public int appearGuildRank_;
		public sbyte[] appearTechnology_;
		public int appearPlan_;
		public bool isSaleNormal_;
		public bool isSalePumpkin_;
		public bool isLottery_;
		public bool isEnable_;
		public int image_;
		public int icon_;
		public int[] cartOffset_;
		public int[] attrOffset_;
		public int haveNum_;
		public int price_;
		public int[] hardpoint_;
		/// <summary>
		/// Starts as an empty array, so it is never null before NewGame replaces it.
		/// </summary>
		public int[][] bulletPoints_ = new int[0][];
		public int bullet_;
		public bool showBulletAlways_;
		public int[] shotData_;
		public int[][][][] shotEffect_;
		public int target_;
		public int scope_;
		public int influence_;
		public int targetsLimit_;
		/// <summary>
		/// Indexed by the SPECK_ constants; Load replaces every -1 with a default.
		/// </summary>
		public int[] speck_;
		public int seSlotMax_;
		public int[][] seBase_;
		public int[][] badEnchantRatio_;
		public int reinforceGroup_;
		public int[][] data_;
		public int timing_;
		public int[][] termsScript_;
		public int[][] findsScript_;
		public int[][] execsScript_;
		public string explain_;
		public string[][] attrArmsSource_;
		public const int TYPE_PARTS = 0;
		public const int TYPE_ARMS = 1;
		public const int TYPE_END = 2;
		public const int ATTRARMSINFO_RATIO = 0;
		public const int ATTRARMSINFO_END = 1;

		public const int FLAG_INIT_FIND = 1;
		public const int FLAG_CART = 1 << 1;
		public const int FLAG_CART_DOUBLE = 1 << 2;
		public const int FLAG_LOCKON = 1 << 3;

		public const int STATE_UNFOUND = 0;
		public const int STATE_FOUND = 1;

		public int state_;
		public bool new_;
		public bool newProducts_;
		public bool read_;
		public int haveCount_;
		public bool notice_;
		public int level_;

		public bool isAppearTerm_;
		public int sort_;
		public bool shopSale_;

		public const int SPECK_WEIGHT = 0;
		public const int SPECK_PAYLOAD = 1;
		public const int SPECK_HP = 2;
		public const int SPECK_FUEL = 3;
		public const int SPECK_SPEED = 4;
		public const int SPECK_AIM = 5;
		public const int SPECK_MOBILITY = 6;
		public const int SPECK_DEFENSE = 7;
		public const int SPECK_TO_AIR = 8;
		public const int SPECK_TO_GND = 9;
		public const int SPECK_COUNT = 10;
		public const int SPECK_REINFORCE = 11;
		public const int SPECK_OFFENSE = 12;
		public const int SPECK_SHOT = 13;
		public const int SPECK_HIT = 14;
		public const int SPECK_HOMING = 15;
		public const int SPECK_ATK_AIR = 16;
		public const int SPECK_ATK_GROUND = 17;
		public const int SPECK_END = 18;

		public const int TARGET_OWN = 0;
		public const int TARGET_FRIEND = 1;
		public const int TARGET_ENEMY = 2;
		public const int TARGET_MEMBER = 3;

		public const int SCOPE_ONE = 0;
		public const int SCOPE_ALL = 1;
		public const int SCOPE_XLINE = 2;
		public const int SCOPE_YLINE = 3;
		public const int SCOPE_RANDOM = 4;

		public const int INFLUENCE_ONE = 0;
		public const int INFLUENCE_DOME = 1;
		public const int INFLUENCE_ALL = 2;

		public const int SHTDATA_CHARGE_WAIT = 0;
		public const int SHTDATA_SET_WAIT = 1;
		public const int SHTDATA_SET_RELOAD = 2;
		public const int SHTDATA_SET_SHOT = 3;
		public const int SHTDATA_SHOT_WAIT = 4;
		public const int SHTDATA_SHOT_NEXT = 5;
		public const int SHTDATA_SHOT_RELOAD = 6;
		public const int SHTDATA_SHOT_BULLETS = 7;
		public const int SHTDATA_SHOT_BULLET_WAIT = 8;
		public const int SHTDATA_SHOT_RANDOM = 9;

		public const int SHTEFFECT_CHARGE = 0;
		public const int SHTEFFECT_SET = 1;
		public const int SHTEFFECT_SHOT = 2;

		/// <summary>
		/// Drawing rect as x, y, width, height. It is filled only by NewGame, and GetOffset reads
		/// it.
		/// </summary>
		public int[] rect_;

		private static AppData apdat_;

		public const int CUSTOMNAME_WIDTH = 72;
		public const int WEAPONNAME_WIDTH = 84;
		public const int ID_KAIROPOD = 930;

		/// <summary>
		/// Hit-power steps used by GetHitRank. Each rank starts halfway between its step and the
		/// one below.
		/// </summary>
		private static int[] HITANKTABLE =
		{
			25, 50, 75, 100, 125, 150,
		};

		public PartsData()
		{
		}

		public PartsData(string src)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			Load(src);
		}

		/// <summary>
		/// Columns are read strictly in order through the running index i, so the column order here
		/// must match the data row. Calls to GetCategory need apdat_ and the category entry for
		/// category_ to be loaded already.
		/// </summary>
		public void Load(string src)
		{
			int i = 0;

			string[] strs = StringUtil.Split(src, "\t");

			id_ = JInteger.ParseInt(strs[i++]);
			name_ = strs[i++];
			category_ = JInteger.ParseInt(strs[i++]);
			attribute_ = JInteger.ParseInt(strs[i++]);
			isAttributeChange_ = JInteger.ParseInt(strs[i++]) == 1;
			// The attribute-arms column holds '&'-separated entries, each split on ',' into an
			// attribute index, a name and the info values that NewGame reads.
			string[] arms = StringUtil.Split(strs[i++], "&");
			attrArmsSource_ = new string[arms.Length][];
			for (int j = 0; j < arms.Length; j++)
			{
				attrArmsSource_[j] = StringUtil.Split(arms[j], ",");
			}
			rare_ = JInteger.ParseInt(strs[i++]);
			appearGuildRank_ = JInteger.ParseInt(strs[i++]);
			appearTechnology_ = Util.GetSByteArray(strs[i++]);
			appearPlan_ = JInteger.ParseInt(strs[i++]);
			isSaleNormal_ = JInteger.ParseInt(strs[i++]) == 1;
			isSalePumpkin_ = JInteger.ParseInt(strs[i++]) == 1;
			isLottery_ = JInteger.ParseInt(strs[i++]) == 1;
			isEnable_ = JInteger.ParseInt(strs[i++]) == 1;
			image_ = JInteger.ParseInt(strs[i++]);
			icon_ = JInteger.ParseInt(strs[i++]);
			cartOffset_ = Util.GetIntArray(strs[i++]);
			attrOffset_ = Util.GetIntArray(strs[i++]);
			haveNum_ = JInteger.ParseInt(strs[i++]);
			price_ = JInteger.ParseInt(strs[i++]);
			hardpoint_ = Util.GetIntArray(strs[i++]);
			bullet_ = JInteger.ParseInt(strs[i++]);
			showBulletAlways_ = JInteger.ParseInt(strs[i++]) == 1;
			shotData_ = Util.GetIntArray(strs[i++]);
			shotEffect_ = Util.GetInt4Array(strs[i++]);
			target_ = JInteger.ParseInt(strs[i++]);
			scope_ = JInteger.ParseInt(strs[i++]);
			influence_ = JInteger.ParseInt(strs[i++]);
			targetsLimit_ = JInteger.ParseInt(strs[i++]);
			speck_ = Util.GetIntArray(strs[i++]);
			seSlotMax_ = JInteger.ParseInt(strs[i++]);
			seBase_ = Util.GetInt2Array(strs[i++]);
			badEnchantRatio_ = Util.GetInt2Array(strs[i++]);
			reinforceGroup_ = JInteger.ParseInt(strs[i++]);
			data_ = Util.GetInt2Array(strs[i++]);
			timing_ = JInteger.ParseInt(strs[i++]);
			termsScript_ = EventData.ReadScript(strs[i++]);
			findsScript_ = EventData.ReadScript(strs[i++]);
			execsScript_ = EventData.ReadScript(strs[i++]);
			explain_ = AppData.RegistString(strs[i++]);
			flag_ = JInteger.ParseInt(strs[i++]);

			// Makes sure there are at least as many enchant slots as seBase_ has rows.
			if (seSlotMax_ < seBase_.Length)
			{
				seSlotMax_ = seBase_.Length;
			}
			// The entry has an appearance condition if a guild rank is set, any technology level
			// is 0 or more, or a plan is given.
			if (appearGuildRank_ >= 0)
			{
				isAppearTerm_ = true;
			}
			for (int j = 0; j < appearTechnology_.Length; j++)
			{
				if (appearTechnology_[j] >= 0)
				{
					isAppearTerm_ = true;
				}
			}
			if (appearPlan_ != -1)
			{
				isAppearTerm_ = true;
			}
			// Each -1 stat first becomes int.MaxValue as a marker. Reinforce then takes the
			// category's materialSlot_, hit takes 100 and count takes the category's magazine_ for
			// arms only. A stat still at the marker becomes 0.
			for (int j = 0; j < speck_.Length; j++)
			{
				if (speck_[j] != -1)
				{
					continue;
				}
				speck_[j] = int.MaxValue;
				if (j == SPECK_REINFORCE)
				{
					speck_[j] = GetCategory().materialSlot_;
				}
				if (j == SPECK_HIT)
				{
					speck_[j] = 100;
				}
				if (j == SPECK_COUNT && IsArms())
				{
					speck_[j] = GetCategory().magazine_;
				}
				if (speck_[j] == int.MaxValue)
				{
					speck_[j] = 0;
				}
			}
		}

		/// <summary>
		/// new_ is raised only on the unfound to found change, so finding an entry that is already
		/// found again does not mark it new.
		/// </summary>
		public void ChangeState(int state)
		{
			if (state_ == STATE_UNFOUND && state == STATE_FOUND)
			{
				new_ = true;
			}
			state_ = state;
		}

		/// <summary>
		/// Resets all saved progress and then rebuilds the data that depends on graphics and
		/// attributes.
		/// </summary>
		public override void NewGame()
		{
			state_ = STATE_UNFOUND;
			new_ = false;
			notice_ = false;
			newProducts_ = true;
			haveCount_ = 0;
			level_ = 1;
			shopSale_ = false;
			saleNumber_ = 0;

			// For arms, builds tables indexed by attribute, each info row holding ATTRARMSINFO_END
			// values. The base attribute gets name_ at ratio 100, or ratio 0 when the name is
			// empty. Source entries then fill in or overwrite their own attribute.
			if (IsArms())
			{
				attrArmsName_ = new string[apdat_.attributeData_.Length];
				attrArmsInfo_ = JTool.MakeArray<int[][]>(apdat_.attributeData_.Length, 1);

				attrArmsName_[attribute_] = name_;
				attrArmsInfo_[attribute_][ATTRARMSINFO_RATIO] = 100;
				if (attrArmsName_ == null || StringEx.Length(attrArmsName_[attribute_]) == 0)
				{
					attrArmsInfo_[attribute_][ATTRARMSINFO_RATIO] = 0;
				}

				for (int i = 0; i < attrArmsSource_.Length; i++)
				{
					int index = JInteger.ParseInt(attrArmsSource_[i][0]);
					attrArmsName_[index] = attrArmsSource_[i][1];
					for (int j = 0; j < attrArmsInfo_[attribute_].Length; j++)
					{
						attrArmsInfo_[index][j] = JInteger.ParseInt(attrArmsSource_[i][2 + j]);
					}
				}
				// An arm that can change attribute and has base attribute 0 is given name_ at
				// ratio 100 for every other attribute whose data exists and passes Check(1). Index
				// 7 is skipped.
				if (isAttributeChange_ && attribute_ == 0)
				{
					for (int i = 0; i < apdat_.attributeData_.Length; i++)
					{
						if (apdat_.attributeData_[i] == null || !apdat_.attributeData_[i].Check(1))
						{
							continue;
						}
						if (i == attribute_)
						{
							continue;
						}
						if (i == 7)
						{
							continue;
						}
						attrArmsName_[i] = name_;
						attrArmsInfo_[i][ATTRARMSINFO_RATIO] = 100;
					}
				}
			}

			// state_ is already unfound here, so this call leaves new_ false.
			ChangeState(STATE_UNFOUND);

			BulletData bd = GetBullet();
			int[][] sprites = null;

			// Frame 0 of the part's sprite set is used. Rows whose second value is -10 are bullet
			// mount points at columns 6 and 7. Any other row sets rect_ from columns 6, 7, 4 and
			// 5, and the last such row wins.
			if (image_ != -1)
			{
				sprites = apdat_.resParts_.seb[image_].GetSprites(0);
			}
			if (sprites != null)
			{
				Vector v = new Vector();
				for (int i = 0; i < sprites.Length; i++)
				{
					if (sprites[i][1] == -10)
					{
						v.AddElement(new int[]{sprites[i][6], sprites[i][7]});
					}
					else
					{
						rect_ = new int[] {sprites[i][6], sprites[i][7], sprites[i][4], sprites[i][5]};
					}
				}
				bulletPoints_ = new int[v.Size()][];
				for (int i = 0; i < v.Size(); i++)
				{
					bulletPoints_[i] = (int[])v.ElementAt(i);
					int[] point = bulletPoints_[i];
					int[] bulletRect = bd.rect_;
					// For a bullet that is always shown, the x of each mount point is moved so
					// that the bullet's right side lines up near the right edge of rect_. This
					// needs bd to be non-null.
					if (showBulletAlways_)
					{
						if (image_ == -1)
						{
							point[0] = -rect_[0] + rect_[2] - bulletRect[0] - (int)((float)bulletRect[2] / 1.2f);
						}
						else
						{
							point[0] = rect_[0] + rect_[2] - bulletRect[0] - bulletRect[2] + 2;
							if (id_ == ID_KAIROPOD)
							{
								point[0] += 8;
							}
						}
					}
				}
				// Parts with no hardpoint at all fall back to a single mount point at 0,0.
				if (!CheckHardpoint())
				{
					bulletPoints_ = JTool.MakeArray<int[][]>(1, 2);
				}
			}
			else if (bd != null)
			{
				// Without a sprite image, the bullet's own bounding rect is used as rect_ and
				// there is one mount point. Unless the bullet is always shown, the point sits at
				// the right edge and the vertical middle. For rect -4,-3,10,6 the point is 14,6.
				short[] bulletRect = bd.GetSeb().GetBoundingRect(0);
				rect_ = new int[]{bulletRect[0], bulletRect[1], bulletRect[2], bulletRect[3]};

				bulletPoints_ = JTool.MakeArray<int[][]>(1, 2);
				if (!showBulletAlways_)
				{
					int[] point = bulletPoints_[0];
					point[0] = -rect_[0] + rect_[2];
					point[1] = -rect_[1] + rect_[3] / 2;
				}
			}
		}

		/// <summary>
		/// Returns the draw offset of this entry for a hardpoint code, in the shared buffer. Code 5
		/// centres it vertically on the left edge, 4 moves it left by width/1.4 and adds
		/// cartOffset_[0], and 3 centres it horizontally above the bottom.
		/// </summary>
		public int[] GetOffset(int hardpoint)
		{
			int[] offset = getOffset_result;
			offset[0] = offset[1] = 0;
			if (hardpoint == 5)
			{
				offset[0] = -rect_[0];
				offset[1] = -rect_[1] - rect_[3] / 2;
			}
			else if (hardpoint == 4)
			{
				if (category_ == 24)
				{
					offset[0] = -rect_[0] - (int)((float)rect_[2] / 1.4);
				}
				else
				{
					offset[0] = -rect_[0] - (int)((float)rect_[2] / 1.4);
				}
				offset[1] = -rect_[1];

				offset[0] += cartOffset_[0];
			}
			else if (hardpoint == 3)
			{
				offset[0] = -rect_[0] - (int)(float)rect_[2] / 2;
				offset[1] = -rect_[1] - rect_[3];
			}
			return offset;
		}

		/// <summary>
		/// Reads the values in the same order Serialize writes them. state_ and level_ take one
		/// byte each, so the two methods must change together.
		/// </summary>
		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			newProducts_ = StreamUtil.ReadBoolean(stream);
			notice_ = StreamUtil.ReadBoolean(stream);
			haveCount_ = StreamUtil.ReadInt(stream);
			level_ = StreamUtil.ReadByte(stream);
			shopSale_ = StreamUtil.ReadBoolean(stream);
			saleNumber_ = StreamUtil.ReadInt(stream);
		}

		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteBoolean(os, newProducts_);
			StreamUtil.WriteBoolean(os, notice_);
			StreamUtil.WriteInt(os, haveCount_);
			StreamUtil.WriteByte(os, (sbyte)level_);
			StreamUtil.WriteBoolean(os, shopSale_);
			StreamUtil.WriteInt(os, saleNumber_);
		}

		public override int GetTiming()
		{
			return timing_;
		}

		/// <summary>
		/// When the term script passes, the entry is marked found at once through Find, which shows
		/// a popup.
		/// </summary>
		public override bool CheckTerm()
		{
			bool ret = apdat_.CheckTermScript(termsScript_);
			if (ret)
			{
				Find();
			}
			return ret;
		}

		public override bool CheckNotFind()
		{
			return state_ == STATE_UNFOUND;
		}

		public void Find()
		{
			Find(true);
		}

		/// <summary>
		/// Runs the find script and then starts the shop sale for entries sold normally. The sale
		/// popup appears only if popup is true and the matching shop flag is set, the numeric flag
		/// for arms and FLAG_CUSTOM_SHOP for parts.
		/// </summary>
		public void Find(bool popup)
		{
			ChangeState(STATE_FOUND);
			apdat_.ExecuteScript(findsScript_, popup, name_, (int[])null, 0);
			if (isSaleNormal_)
			{
				if (IsArms())
				{
					StartShopSale(popup && apdat_.Check(524288L));
				}
				else
				{
					StartShopSale(popup && apdat_.Check(AppData.FLAG_CUSTOM_SHOP));
				}
			}
		}

		public bool IsAttackToAir()
		{
			return speck_[SPECK_ATK_AIR] == 1;
		}

		public bool IsAttackToGround()
		{
			return speck_[SPECK_ATK_GROUND] == 1;
		}

		public bool IsUsable()
		{
			return target_ != -1;
		}

		public bool IsArms()
		{
			return GetCategory().Check(1);
		}

		public bool IsNum()
		{
			return IsArms() && speck_[SPECK_COUNT] > 0;
		}

		public int GetIconBg()
		{
			return GetCategory().GetIconBg();
		}

		public BulletData GetBullet()
		{
			if (bullet_ == -1)
			{
				return null;
			}
			return apdat_.bulletData_[bullet_];
		}

		public int GetTypeA()
		{
			if (IsArms())
			{
				return TYPE_ARMS;
			}
			return TYPE_PARTS;
		}

		public int GetIcon()
		{
			if (icon_ != -1)
			{
				return icon_;
			}
			return GetCategory().icon_;
		}

		public bool CheckHardpoint()
		{
			for (int i = 0; i < hardpoint_.Length; i++)
			{
				if (hardpoint_[i] != -1)
				{
					return true;
				}
			}
			return false;
		}

		public PartsCategoryData GetCategory()
		{
			return apdat_.partsCategoryData_[category_];
		}

		/// <summary>
		/// Zero is never bad. A negative value is bad for every stat except weight, where a
		/// positive value is bad instead. So weight +5 and aim -3 are both bad.
		/// </summary>
		public static bool IsBadSpeck(int speckId, int value)
		{
			if (value == 0)
			{
				return false;
			}
			bool flag = value < 0;
			if (speckId == SPECK_WEIGHT)
			{
				flag = !flag;
			}
			return flag;
		}

		/// <summary>
		/// Adds a fifth of the price to 100 and rounds down to a multiple of 50. A price of 1300
		/// gives 100 + 260 = 360, which becomes 350.
		/// </summary>
		public int GetImproveCost()
		{
			int improveCost = 100 + price_ / 5;
			improveCost = improveCost / 50 * 50;
			return improveCost;
		}

		public int GetSpeck(int speckId)
		{
			return speck_[speckId];
		}

		public string GetSpeckText(int speckId)
		{
			return Parts.GetSpeckText(speckId, GetSpeck(speckId));
		}

		/// <summary>
		/// Returns 0 when the entry does not attack ground, 1 for ground only, and 2 for both
		/// ground and air.
		/// </summary>
		public int GetToAreaIcon()
		{
			if (GetSpeck(SPECK_ATK_GROUND) == 1)
			{
				if (GetSpeck(SPECK_ATK_AIR) == 1)
				{
					return 2;
				}
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// A part, as opposed to an arm, can appear only once the laboratory flag is set. Otherwise
		/// the shared ItemData rules decide.
		/// </summary>
		public bool CheckAppearTerm()
		{
			if (!CheckAcquirePossible())
			{
				return false;
			}
			return ItemData.CheckAppearTerm(isAppearTerm_, appearGuildRank_, appearTechnology_, appearPlan_);
		}

		/// <summary>
		/// Entries that cannot be acquired yet report a score of 100.
		/// </summary>
		public int GetAppearTermScore()
		{
			if (!CheckAcquirePossible())
			{
				return 100;
			}
			return ItemData.GetAppearTermScore(isAppearTerm_, appearGuildRank_, appearTechnology_, appearPlan_);
		}

		public int GetHitRank()
		{
			int hit = GetSpeck(SPECK_HIT);
			int homing = GetSpeck(SPECK_HOMING);
			return GetHitRank(hit, homing);
		}

		/// <summary>
		/// Keeps the highest step whose lower bound hitPower reaches; the bounds are 0, 37, 62, 87,
		/// 112 and 137. The rank is then doubled. Hit 100 passes 87 but not 112, so it gives rank
		/// 3, doubled to 6. A hitPower below 0 leaves -1, which doubles to -2. A positive homing
		/// adds a small bonus, and the sum is clamped to between 0 and SPECK_REINFORCE.
		/// </summary>
		public static int GetHitRank(int hitPower, int homing)
		{
			int hitrank = -1;
			for (int i = 0; i < HITANKTABLE.Length; i++)
			{
				int min = 0;
				if (0 <= i - 1)
				{
					min = HITANKTABLE[i-1] + (HITANKTABLE[i] - HITANKTABLE[i-1]) / 2;
				}
				if (hitPower < min)
				{
					break;
				}
				hitrank = i;
			}

			hitrank *= 2;

			if (homing > 0)
			{
				int homingrank = AppData.ClampMax(homing / SPECK_COUNT, 1);
				hitrank = AppData.Clamp(hitrank + homingrank, 0, SPECK_REINFORCE);
			}

			return hitrank;
		}

		/// <summary>
		/// The entry's own group comes first, then the category's, and -1 when neither is set.
		/// </summary>
		public int GetReinforceGroup()
		{
			if (reinforceGroup_ != -1)
			{
				return reinforceGroup_;
			}
			PartsCategoryData cg = GetCategory();
			if (cg != null && cg.reinforceGroup_ != -1)
			{
				return cg.reinforceGroup_;
			}
			return -1;
		}

		/// <summary>
		/// Only entries with base attribute -1 or 0 take a per-attribute name from attrArmsName_.
		/// Any attribute other than -1 or 0 adds an attribute icon tag in front, and a quality of 1
		/// or more adds a star tag after. Quality 3 with attribute 0 gives the name followed by the
		/// star tag for 3.
		/// </summary>
		public string GetName(int quality, int attribute)
		{
			string s = name_;
			if (attribute_ == -1 || attribute_ == 0)
			{
				if (attribute != -1 && attrArmsName_ != null && attrArmsName_[attribute] != null)
				{
					s = attrArmsName_[attribute];
				}
			}
			if (attribute != -1 && attribute != 0)
			{
				// 属性
				s = "<pic=mark,"+apdat_.attributeData_[attribute].armsIcon_+">" + s;
			}
			if (quality >= 1)
			{
				// quality 装備の品質(星)
				s = s+"<pic=star,"+quality+">";
			}
			return s;
		}

		/// <summary>
		/// Takes the highest appearance technology level, ignoring entries of -1, and passes it
		/// through Graph.Easing to get the result.
		/// </summary>
		public int GetValue()
		{
			int technology = 0;
			int cnt = 0;
			for (int i = 0; i < appearTechnology_.Length; i++)
			{
				if (appearTechnology_[i] == -1)
				{
					continue;
				}
				if (technology < appearTechnology_[i])
				{
					technology = appearTechnology_[i];
				}
				cnt++;
			}
			if (cnt == -1)
			{
				return -1;
			}

			technology = Graph.Easing(0, 10, 10, technology, 0);
			return technology;
		}

		public long GetBasePrice()
		{
			return price_;
		}

		/// <summary>
		/// Scales the base price by the current revise ratio in percent and rounds down to a
		/// multiple of 50. A price of 1000 at ratio 115 gives 1150, which becomes 1150.
		/// </summary>
		public long GetPrice()
		{
			return GetBasePrice() * apdat_.GetRevisePriceRatio() / 100L / 50L * 50L;
		}

		private static int[] unpackPartsElements_result = new int[3];

		/// <summary>
		/// Returns null unless bit 30 is set. The low 12 bits go to b[0], and bits 12 to 19 and
		/// bits 20 to 27 go to b[1] and b[2] as signed bytes. For value 0x40000000 | 3 &lt;&lt; 12
		/// | 5 the result is 5, 3, 0. The result is a shared buffer that the next call overwrites.
		/// </summary>
		public static int[] UnpackPartsElements(int value)
		{
			if (value == -1 || ((value & 0x40000000) == 0))
			{
				return null;
			}
			int[] b = unpackPartsElements_result;
			Util.ArrayInit(b, -1);
			b[0] = (int) ((short) (value >> 0 & 0xFFF));
			b[1] = (int) ((sbyte) (value >> 12 & 0xFF));
			b[2] = (int) ((sbyte) (value >> 20 & 0xFF));
			return b;
		}

		public bool IsFindReinforce(int itemId)
		{
			return apdat_.itemData_[itemId].IsFindReinforce(GetReinforceGroup());
		}

		public void SetFindReinforce(int itemId, bool find)
		{
			apdat_.itemData_[itemId].SetFindReinforce(GetReinforceGroup(), find);
		}

		/// <summary>
		/// A sale starts only once until NewGame clears shopSale_. Each new sale takes the next
		/// value of the static counter shared by all entries, so sales that start later get larger
		/// numbers. The popup type is 8 for arms and 6 for parts.
		/// </summary>
		public void StartShopSale(bool popup)
		{
			if (this.shopSale_)
			{
				return;
			}
			this.shopSale_ = true;
			saleNumber_ = SALENUMBER++;
			if (popup)
			{
				apdat_.AddPopupScriptBuffer((int[])null, IsArms() ? 8 : 6, Language.LT("", name_));
			}
		}

		public bool CheckAcquirePossible()
		{
			if (GetTypeA() == TYPE_PARTS && !apdat_.Check(AppData.FLAG_LABORATORY))
			{
				return false;
			}
			return true;
		}

		public bool HasLevel()
		{
			PartsCategoryData cg = GetCategory();
			return cg.Check(2);
		}

		/// <summary>
		/// When the bullet passes Check(2), the shot count is multiplied by the bullet's
		/// data_[0][1]. Otherwise it is the shot count alone.
		/// </summary>
		public int GetBulletTotal()
		{
			BulletData bd = GetBullet();
			if (bd != null && bd.Check(2))
			{
				return speck_[SPECK_SHOT] * bd.data_[0][1];
			}
			return speck_[SPECK_SHOT];
		}
	}
}
