/*
 * Holds one aircraft's master data, parsed from a tab-separated row, together with its per-save
 * progress. The string constructor caches the shared AppData in static apdat_ and then runs Load.
 * Load reads the columns in fixed order, fills in a default color and explanation, and records
 * whether any appearance condition exists. It then turns the raw spec values into growth caps and
 * starting specs, and maps defense and hit compatibility ranks to table values. NewGame resets the
 * save fields, and Serialize and Deserialize write and read them in matching order. CheckTerm runs
 * the term script; on success, Find marks the aircraft found, runs its find script and, for sale
 * aircraft, starts a shop sale numbered from a static counter.
 */
using java.lang;
using java.io;
using game;
using main;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace data {

	public class AirplaneData : BaseData {

    // 色パターン
    public static readonly string[] COLORFILE = new string[]{
      "02",
      "03",
      "05",
      "04",
      "01",
      "00",

      "10",
      "11",
      "08",
      "12",
      "13",
      "06",
      "14",
      "09",
      "15",
      "07",
    };

    // ペイント
		public static readonly string[] PAINTNAMES = new string[]{
			"グレイ",
			"ブラック",
			"オレンジ",
			"グリーン",
			"ピンク",
			"ブルー",
			"レッド",
			"イエロー"
		};

		public static readonly int[] PAINTCOST = new int[]{
			350,
			1000,
			750,
			500,
			750,
			500,
			1000,
			500
		};

		/// <summary>
		/// Row is a PAINT_* id and column is a COLORPAT_* id, with -1 where there is no pattern;
		/// for example PAINTCOLOR[PAINT_RED][COLORPAT_CAMOUFLAGE] is 14. PAINTNAMES and PAINTCOST
		/// are parallel arrays indexed by the same paint id.
		/// </summary>
		public static readonly int[][] PAINTCOLOR = new int[][]{
			// 迷彩なし
			new int[]{ -1, COLOR_SOLID_GRAY	 , COLOR_CAMO_GRAY 	  },
			new int[]{ -1, COLOR_SOLID_BLACK , COLOR_CAMO_BLACK	  },
			new int[]{ -1, COLOR_SOLID_ORANGE, COLOR_CAMO_ORANGE  },
			new int[]{ -1, COLOR_SOLID_GREEN , COLOR_CAMO_GREEN 	},
			new int[]{ -1, COLOR_SOLID_PINK  , COLOR_CAMO_PINK	  },
			new int[]{ -1, COLOR_SOLID_BLUE  , COLOR_CAMO_BLUE	  },
			new int[]{ -1, COLOR_SOLID_RED   , COLOR_CAMO_RED	  },
			new int[]{ -1, COLOR_SOLID_YELLOW, COLOR_CAMO_YELLOW  }
		};

		/// <summary>
		/// Indexed by SPECK_* id, with 22 entries, one per id up to SPECK_END; SPECKNAMES_SHORT,
		/// SPECKICONS and SPECK_TO_PARTS use the same indexing, and -1 in the last two means the
		/// spec has no entry there.
		/// </summary>
		public static readonly string[] SPECKNAMES = 
		{
			"AP", "FP"
			, "速度", "射撃", "機動"
			, "防御", "対空", "対地", "積載"
			, "重さ", "ﾊﾟｰﾂ", "ｽﾃﾙｽ", "ﾍｲﾄ", "強度"
			, "対標"
			, "炎", "雷", "水", "土", "風", "徹甲", "ﾋﾞｰﾑ"
		};

		public static readonly string[] SPECKNAMES_SHORT = 
		{
			"AP", "FP"
			, "速", "射", "機"
			, "防", "空", "地", "積"
			, "重"	, "ﾊﾟ", "ｽﾃ", "ﾍｲ", "強"
			, "標"
			, "炎", "雷", "水", "土", "風", "徹", "ﾋﾞ"
		};

		public static readonly int[] SPECKICONS = 
		{
			 0 // AP
			,1 // FP
			, -1, -1, -1
			, -1, 4, 5, -1
			, -1, -1, -1, -1, -1
			, 26
			, 20, 22, 21, 23, 27, 24, 25
		};

		public static readonly int[] SPECK_TO_PARTS = 
		{
			  2	// AP
			, 3	// FP
			, 4, 5, 6
			, 7, 8, 9, 1
			, 0, -1, -1, -1, -1
			, -1
			, -1, -1, -1, -1, -1, -1, -1
		};

		public static readonly int[] AP_FP_SPECKS	 = new int[]{ SPECK_AP, SPECK_FUEL };
		public static readonly int[] COMPATI_SPECKS	 = new int[]{ SPECK_TO_AIR, SPECK_TO_GROUND };
		public static readonly int[] MAINSPECKS		 = new int[]{ SPECK_AP, SPECK_FUEL, SPECK_SPEED, SPECK_AIM, SPECK_MOBILITY, SPECK_DEFENSE  };
		public static readonly int[] DEFSPECKS		 = new int[]{ SPECK_DEF_NORMAL, SPECK_DEF_FIRE, SPECK_DEF_THUNDER, SPECK_DEF_WATER, SPECK_DEF_EARTH, SPECK_DEF_WIND, SPECK_DEF_AP, SPECK_DEF_BEEM  };
		public static readonly int[] DEFSPECKSHOWS	 = new int[]{				    	SPECK_DEF_FIRE, SPECK_DEF_THUNDER, SPECK_DEF_WATER, SPECK_DEF_EARTH, SPECK_DEF_WIND, SPECK_DEF_AP, SPECK_DEF_BEEM  };
	
	  /// <summary>
	  /// Shared by every instance and set only by the string constructor, so anything that uses
	  /// apdat_ needs at least one aircraft built from a row first.
	  /// </summary>
	  public static AppData apdat_;

		//--------------
		// マスター系
		public int		saleNumber_;
		public string	modelNumber_;
		public string	name_;
		public string	originalModel_;
		public string	originalName_;
		public int		image_;
		public int		substitute_;
		public int		type_;
		public int		dir_;
		public int		attribute_;
		public int		weightRank_;
		public int		bodySize_;
		public int		speedRank_;
		public int		colorPattern_;
		public int		container_;
		public int		containerOffset_;
		public int[]	shadow_;
		public int		rare_;
		public int		appearGuildRank_;
		public sbyte[]	appearTechnology_;
		public int		appearPlan_;
		public bool		isSale_;
		public bool		isLottery_;
		public int		drive_;
		public bool		isPropeller_;
		public int		color_;
		public int		price_;
		public int[]	speck_;
		public int[][]	specialEffect_;
		public int[]	resist_;
		public int[]	parts_;
		public int		compatiblePartsBits_;
		public int[][]	data_;
		public int		timing_;
		public int[][]	termsScript_;
		public int[][]	findsScript_;
		public int[][]	execsScript_;
		public string	explain_;
		public int		sort_;

		public const int FLAG_INIT_FIND = 1;
		public const int FLAG_FIXED_LEG = 2;
		public const int FLAG_VAPOUR = 4;
		/// <summary>
		/// Each FLAG_* value is a distinct power of two, so several can be combined in one flag
		/// value with bitwise OR.
		/// </summary>
		public const int FLAG_WIDE	= 8;
		public const int FLAG_FIXED_ANGLE = 16;
		public const int FLAG_SPECIAL = 32;
		
    public const int STATE_UNFOUND = 0;	    // 未発見
		public const int STATE_FOUND = 1;		    // 発見済み

    // ペイントID
    public const int COLORPAT_NONE = 0;	// 白
    public const int COLORPAT_SOLID = 1;
    public const int COLORPAT_CAMOUFLAGE = 2;

    //
    public const int COLOR_SOLID_GRAY = 0;
    public const int COLOR_SOLID_BLACK = 1;
    public const int COLOR_SOLID_ORANGE = 2;
    public const int COLOR_SOLID_GREEN = 3;
    public const int COLOR_SOLID_PINK = 4;
    public const int COLOR_SOLID_BLUE = 5;
    public const int COLOR_SOLID_RED = 6;
    public const int COLOR_SOLID_YELLOW = 7;

    //
    public const int COLOR_CAMO_GRAY = 8;
    public const int COLOR_CAMO_BLACK = 9;
    public const int COLOR_CAMO_ORANGE = 10;
    public const int COLOR_CAMO_GREEN = 11;
    public const int COLOR_CAMO_PINK = 12;
    public const int COLOR_CAMO_BLUE = 13;
    public const int COLOR_CAMO_RED = 14;
    public const int COLOR_CAMO_YELLOW = 15;

    public const int COLOR_END = 16;

    // ペイント
    public const int PAINT_GRAY = 0;
    public const int PAINT_BLACK = 1;
    public const int PAINT_ORANGE = 2;
    public const int PAINT_GREEN = 3;
    public const int PAINT_PINK = 4;
    public const int PAINT_BLUE = 5;
    public const int PAINT_RED = 6;
    public const int PAINT_YELLOW = 7;

    public const int PAINT_END = 8;

		// スペック
    public const int SPECK_AP = 0;
    public const int SPECK_FUEL = 1;
    public const int SPECK_SPEED = 2;
    public const int SPECK_AIM = 3;
    public const int SPECK_MOBILITY = 4;

    public const int SPECK_DEFENSE = 5;
    public const int SPECK_TO_AIR = 6;
    public const int SPECK_TO_GROUND = 7;
    public const int SPECK_PAYLOAD = 8;

    public const int SPECK_WEIGHT = 9;
    public const int SPECK_PARTS = 10;
    public const int SPECK_STEALTH = 11;
    public const int SPECK_HATE = 12;
    public const int SPECK_STRENGTH = 13;
    public const int SPECK_DEF_NORMAL = 14;

    public const int SPECK_DEF_FIRE = 15;
    public const int SPECK_DEF_THUNDER = 16;
    public const int SPECK_DEF_WATER = 17;
    public const int SPECK_DEF_EARTH = 18;
    public const int SPECK_DEF_WIND = 19;
    public const int SPECK_DEF_AP = 20;
    public const int SPECK_DEF_BEEM = 21;

    public const int SPECK_END = 22;

		/// <summary>
		/// One row per TYPE_* id (7 rows, TYPE_END); the column is colorPattern_ - 1, so only
		/// patterns 1 and 2 can index it.
		/// </summary>
		public static readonly int[][] TYPECOLORS =
		{
			new int[]{5, 8},
			new int[]{2, 14},
			new int[]{1, 9},
			new int[]{0, 13},
			new int[]{3, 8},
			new int[]{0, 8},
			new int[]{7, 12}
		};
	
	  // ドライブ
  	public const int DRIVE_RECIPRO = 0; // レシプロ
  	public const int DRIVE_JET = 1; // ジェット

    // 機種
    public const int TYPE_FIGHTER = 0;
    public const int TYPE_ATTACKER = 1;
    public const int TYPE_BOMBER = 2;
    public const int TYPE_MULTIROLE = 3;
    public const int TYPE_HELICOPTER = 4;
    public const int TYPE_CARGO = 5;
    public const int TYPE_ELECTRONIC = 6;

    public const int TYPE_END = 7;

    // 防御適正
    public const int DEFCOMPATI_WEAKEST = 0;
    public const int DEFCOMPATI_WEAK = 1;
    public const int DEFCOMPATI_NORMAL = 2;
    public const int DEFCOMPATI_STRONG = 3;
    public const int DEFCOMPATI_STRONGEST = 4;

    // 命中適正
    public const int HITCOMPATI_WEAKEST = 0;
    public const int HITCOMPATI_WEAK = 1;
    public const int HITCOMPATI_NORMAL = 2;
    public const int HITCOMPATI_STRONG = 3;
    public const int HITCOMPATI_STRONGEST = 4;

		public static readonly string[] TYPENAMES =
		{
			"戦闘機",
			"攻撃機",
			"爆撃機",
			"ﾏﾙﾁﾛｰﾙ",
			"戦闘ﾍﾘ",
			"貨物機",
			"電子戦"
		};
		
		public static readonly string[] TYPEEXPLAIN = 
		{
			"対空戦闘をメインとした機体",
			"対地攻撃をメインとした機体",
			"地上目標の破壊に特化した大型機",
			"対空/対地をこなす多目的戦闘機",
			"速度や機動は低いが高い命中率を誇る",
			"パーツを大量に組み込める貨物機",
			"電子戦に特化した早期警戒機"
		};

		/// <summary>
		/// Lists every type except TYPE_CARGO.
		/// </summary>
		public static readonly int[] MAINTYPES = 
		{
			  TYPE_FIGHTER
			, TYPE_ATTACKER
			, TYPE_BOMBER
			, TYPE_MULTIROLE
			, TYPE_HELICOPTER
			, TYPE_ELECTRONIC
		};
		
    // スペックランクテーブル
		public static readonly int[] SPECKRANKTABLE = 
		{
			100,
			125,
			150,
			175,
			200,
			225,
			250,
			275,
			300,
			325,
			350,
			375
		};

    // 防御適正SEB番号テーブル
		public static readonly int[] DEFCOMPATIICONS = 
		{
			0, 1, 2, 3, 4
		};

    // 防御適正値テーブル
		public static readonly int[] DEFCONPATITABLE = 
		{
			50,
			75,
			100,
			150,
			200
		};

		public static readonly string[] CONPATINAMES = 
		{
			"×",
			"△",
			"",
			"○",
			"◎"
		};

		// 命中適正値テーブル
		public static readonly int[] HITCONPATITABLE = 
		{
			50,
			75,
			100,
			125,
			150
		};

  	// 成長定数テーブル
    public static readonly int[][] SPECKGRADETABLE = 
		{
			new int[]{ SPECK_AP			, 80, 500, 150, 300 },
			new int[]{ SPECK_FUEL 		, 30, 80 , 15 , 30  },
			new int[]{ SPECK_SPEED 		, 30, 300, 100, 200 },
			new int[]{ SPECK_AIM 		, 30, 300, 100, 200 },
			new int[]{ SPECK_MOBILITY 	, 30, 300, 100, 200 },
			new int[]{ SPECK_DEFENSE 	, 30, 300, 100, 200 },
			new int[]{ SPECK_PAYLOAD 	, 40, 300,   0,   0 }
		};
	
    //--------------
    // セーブ系
	  public const int ID_KAIRO = 127;

	  public  int		state_;
    public  bool	new_;
    public  bool	read_;
    public  int		haveCount_;
    public  bool	isAppearTerm_;
    /// <summary>
    /// Per-spec growth caps filled by Load, indexed like speck_.
    /// </summary>
    public  int[]	levelSpeckMax_;
    public  bool	isAcquire_;

    //--------------
    // マスターデータ読み込み系

    public AirplaneData() {
		}

		/// <summary>
		/// Caches AppData on the first row-based construction, before Load, because the rest of the
		/// class reads apdat_.
		/// </summary>
		public AirplaneData(string src) {
      if (apdat_ == null) {
        apdat_ = AppData.GetInstance();
      }
      Load(src);
		}

		// マスターデータの読み込み
		public void Load(string src) {
			int col = 0;
			// The row must supply 39 columns in exactly the order below; one missing or extra
			// column shifts every later field. Boolean columns count as true only when they hold
			// 1.
			string[] cols = StringUtil.Split(src, "\t");

			id_ = JInteger.ParseInt(cols[col++]);
			modelNumber_ = cols[col++];
			name_ = cols[col++];
			originalModel_ = cols[col++];
			originalName_ = cols[col++];
			image_ = JInteger.ParseInt(cols[col++]);
			substitute_ = JInteger.ParseInt(cols[col++]);
			type_ = JInteger.ParseInt(cols[col++]);
			dir_ = JInteger.ParseInt(cols[col++]);
			attribute_ = JInteger.ParseInt(cols[col++]);
			weightRank_ = JInteger.ParseInt(cols[col++]);
			bodySize_ = JInteger.ParseInt(cols[col++]);
			speedRank_ = JInteger.ParseInt(cols[col++]);
			colorPattern_ = JInteger.ParseInt(cols[col++]);
			container_ = JInteger.ParseInt(cols[col++]);
			containerOffset_ = JInteger.ParseInt(cols[col++]);
			shadow_ = Util.GetIntArray(cols[col++]);
			rare_ = JInteger.ParseInt(cols[col++]);
			appearGuildRank_ = JInteger.ParseInt(cols[col++]);
			appearTechnology_ = Util.GetSByteArray(cols[col++]);
			appearPlan_ = JInteger.ParseInt(cols[col++]);
			isSale_ = JInteger.ParseInt(cols[col++]) == 1;
			isLottery_ = JInteger.ParseInt(cols[col++]) == 1;
			drive_ = JInteger.ParseInt(cols[col++]);
			isPropeller_ = JInteger.ParseInt(cols[col++]) == 1;
			color_ = JInteger.ParseInt(cols[col++]);
			price_ = JInteger.ParseInt(cols[col++]);
			speck_ = Util.GetIntArray(cols[col++]);
			specialEffect_ = Util.GetInt2Array(cols[col++]);
			int[][] resists = Util.GetInt2Array(cols[col++]);
			parts_ = Util.GetIntArray(cols[col++]);
			compatiblePartsBits_ = JInteger.ParseInt(cols[col++]);
			data_ = Util.GetInt2Array(cols[col++]);
			timing_ = JInteger.ParseInt(cols[col++]);
			termsScript_ = EventData.ReadScript(cols[col++]);
			findsScript_ = EventData.ReadScript(cols[col++]);
			execsScript_ = EventData.ReadScript(cols[col++]);
			explain_ = cols[col++];
			flag_ = JInteger.ParseInt(cols[col++]);

			// 色の決定
			if (colorPattern_ == COLORPAT_NONE) {
				color_ = 5;
			} else if (color_ == -1) {
				color_ = TYPECOLORS[type_][colorPattern_ - 1];
			}

			if (StringEx.Length(explain_) == 0) {
				explain_ = TYPEEXPLAIN[type_];
			}

			// 出現条件の有無
			if (appearGuildRank_ >= 0) {
				isAppearTerm_ = true;
			}
			for (int i = 0; i < appearTechnology_.Length; ++i) {
				if (appearTechnology_[i] >= 0) {
					isAppearTerm_ = true;
				}
			}
			if (appearPlan_ != -1) {
				isAppearTerm_ = true;
			}

			// Raw spec values are scaled against 600. Up to 600, Graph.Easing places the value
			// between min and max. Past 600, the excess is added linearly.
			int gradeBase = 600;

			// 成長限界値
			levelSpeckMax_ = new int[speck_.Length];
			// Weight and stealth caps are the distance from the raw value to 999 and 100. This
			// uses the raw weight, which is zeroed further down.
			levelSpeckMax_[SPECK_WEIGHT] = 999 - speck_[SPECK_WEIGHT];
			levelSpeckMax_[SPECK_STEALTH] = 100 - speck_[SPECK_STEALTH];
			// Caps must be computed before the starting-spec loop below, because that loop
			// overwrites the same speck_ entries the caps are derived from.
			for (int i = 0; i < SPECKGRADETABLE.Length; ++i) {
				int speckId = SPECKGRADETABLE[i][0];
				int min = SPECKGRADETABLE[i][3];
				int max = SPECKGRADETABLE[i][4];
				int value = Graph.Easing(min, max, gradeBase - 1, speck_[speckId] - 1, 0);
				if (gradeBase < speck_[speckId]) {
					// For example, an AP cap (min 150, max 300) with raw 900 adds (900 - 600) *
					// 150 / 600 = 75 on top of the eased value.
					value += (speck_[speckId] - gradeBase) * (max - min) / gradeBase;
				}
				levelSpeckMax_[speckId] = value;
			}
			for (int i = 0; i < DEFSPECKS.Length; ++i) {
				levelSpeckMax_[DEFSPECKS[i]] = 999;
			}

			// 初期スペック
			for (int i = 0; i < SPECKGRADETABLE.Length; ++i) {
				int speckId = SPECKGRADETABLE[i][0];
				int min = SPECKGRADETABLE[i][1];
				int max = SPECKGRADETABLE[i][2];
				// Same easing as the caps, but with the starting range. For example, raw AP 900
				// (range 80–500) gains an extra (300 * 420) / 600 = 210.
				int value = Graph.Easing(min, max, gradeBase - 1, speck_[speckId] - 1, 0);
				if (gradeBase < speck_[speckId]) {
					value += (speck_[speckId] - gradeBase) * (max - min) / gradeBase;
				}
				speck_[speckId] = value;
			}
			speck_[SPECK_WEIGHT] = 0;

			// 防御適正
			for (int i = 0; i < DEFSPECKS.Length; ++i) {
				int speckId = DEFSPECKS[i];
				if (speck_[speckId] == -1) {
					speck_[speckId] = DEFCOMPATI_NORMAL;
				}
				speck_[speckId] = GetDefenseValueFromCompati(speckId, speck_[speckId]);
			}

			// 未設定値の補完
			for (int i = 0; i < speck_.Length; ++i) {
				if (speck_[i] != -1) {
					continue;
				}
				speck_[i] = 0;
				if (i == SPECK_STRENGTH) {
					speck_[i] = 100;
				}
				if (i == SPECK_HATE) {
					speck_[i] = 100;
				}
				if (i == SPECK_TO_AIR) {
					speck_[i] = HITCOMPATI_NORMAL;
				}
				if (i == SPECK_TO_GROUND) {
					speck_[i] = HITCOMPATI_NORMAL;
				}
			}

			// 命中適正
			for (int i = 0; i < COMPATI_SPECKS.Length; ++i) {
				int speckId = COMPATI_SPECKS[i];
				speck_[speckId] = HITCONPATITABLE[speck_[speckId]];
			}

			// 耐性
			resist_ = new int[10];
			for (int i = 0; i < resists.Length; ++i) {
				int[] resist = resists[i];
				resist_[resist[0]] = resist[1];
			}
		}

		// 説明文の取得
		public string GetExplain() {
			// Load already substitutes the type text when the explanation is empty, so this
			// fallback only matters if explain_ is emptied afterwards.
			if(StringEx.Length(explain_) == 0) {
				return TYPEEXPLAIN[type_];
			}
			
			return explain_;
		}

		public int GetSpeck(int speckId) {
			return speck_[speckId];
		}

		public bool CheckAppearTerm() {
			return ItemData.CheckAppearTerm(isAppearTerm_, appearGuildRank_, appearTechnology_, appearPlan_);
		}

		// 個数値の取得
		public int GetAppearTermScore() {
			return ItemData.GetAppearTermScore(isAppearTerm_, appearGuildRank_, appearTechnology_, appearPlan_);
		}

		// 価値の取得
		public int GetValue() {
			// Takes the highest technology level among the entries that are not -1 and eases it
			// into the 0–10 scale; with no such entries the level is 0.
			int nTech = 0;
      int n = 0;
			for(int i = 0;i < appearTechnology_.Length;++i) {
				if(appearTechnology_[i] == -1) {
					continue;
        }

				if(nTech < appearTechnology_[i]) {
					nTech = appearTechnology_[i];
        }
        ++n;
			}

      if (n == -1) { return -1; }

			nTech = Graph.Easing(0, 10, 10, nTech, 0);
			return nTech;
		}
		
		/// <summary>
		/// One static array shared by all instances: each GetValues call overwrites it and returns
		/// the same reference, so callers must copy it before calling again.
		/// </summary>
		private static int[] getValues_result = new int[2];

		public int[] GetValues() {
			int[] result = getValues_result;
			Util.ArrayInit(result, -1);
			int nTech = 0;
			int n = 0;
			for(int i = 0;i < appearTechnology_.Length;++i) {
				if(appearTechnology_[i] == -1) {
					continue;
				}

				if (nTech < appearTechnology_[i]) {
					nTech = appearTechnology_[i];
				}

				// Only entries 0 and 1 are kept, each only when it is above -1. An entry of -1
				// leaves its slot at -1, and the loop below skips easing that slot.
				if (i == 0 && result[0] < appearTechnology_[i]) {
					result[0] = appearTechnology_[i];
				}

				if (i == 1 && result[1] < appearTechnology_[i]) {
					result[1] = appearTechnology_[i];
				}

				++n;
			}

			for(int i = 0;i < result.Length;++i) {
				if(result[i] == -1) {
					continue;
				}
				
				result[i] = Graph.Easing(0, 10, 10, result[i], 0);
			}

			return result;
		}

		// 基本価格の取得
    public int GetBasePrice() {
      return price_;
    }

    // 価格の取得
    public int GetPrice() {
      // Applies the percentage ratio and then rounds down to a multiple of 50 using integer
      // division. For example, price 1030 at ratio 110 gives 1133, which becomes 22 * 50 = 1100.
      return price_ * apdat_.GetRevisePriceRatio() / 100 / 50 * 50;
    }
    
    // SEBのIDの取得
		public int GetSebId() {
      int seb = 100 + image_;
      // Returns -1 when the image-based id is past the loaded SEB list; GetSeb turns that into
      // null.
      if (seb < apdat_.resAirplane_.seb.Length) {
        return seb;
      }
      return -1;
    }
    
    // SEBの取得
    public Seb GetSeb() {
      int id = GetSebId();
      if (id == -1) { return null; }
      
      return apdat_.resAirplane_.seb[id];
    }
    
    public ShapeData GetShape() {
      int index = GetShapeIndex();

      if (index >= apdat_.airplaneShape_.Length) { return null; }

      // Shape data is loaded on first request for this index and cached in apdat_; an index past
      // the array returns null.
      if (apdat_.airplaneShape_[index] == null) {
        apdat_.LoadShapeData(new int[]{ index }, null);
      }
      return apdat_.airplaneShape_[index];
    }
    
    // シェイプの取得
    public int GetShapeIndex() {
      return 100 + image_;
    }

    // 防御適正値から防御適正IDの取得
    public static int GetDefenseCompatiFromValue(int speckId, int value) {
      int min = 0;
      // The table values 50, 75, 100, 150, 200 have band edges at 62, 87, 125 and 175. So 0–61
      // gives 0, 62–86 gives 1, 87–124 gives 2, 125–174 gives 3, and 175 or more gives 4.
      for (int i = 0; i < DEFCONPATITABLE.Length - 1; ++i) {
      	int max = DEFCONPATITABLE[i] + (DEFCONPATITABLE[i + 1] - DEFCONPATITABLE[i]) / 2;
        if (min <= value && value < max) { return i; }
        min = max;
      }
      return DEFCONPATITABLE.Length - 1;
    }

    // 防御適正IDから防御適正テーブルの取得
    public static int GetDefenseValueFromCompati(int speckId, int compati) {
      return DEFCONPATITABLE[compati];
    }
		
    // 入力値から速度ランクの取得
    public static int GetRankFromValue(int speckId, int value) {
			int min = 0;
      // The bands split halfway between ranks 100–375. For example, 200 falls in [187, 212) and
      // returns rank 4, and GetValueFromRank(4) gives 200 back.
      for(int i = 0;i < SPECKRANKTABLE.Length - 1;++i) {
      	int max = SPECKRANKTABLE[i] + (SPECKRANKTABLE[i + 1] - SPECKRANKTABLE[i]) / 2;
        if (min <= value && value < max) { return i; }
        min = max;
      }

      return SPECKRANKTABLE.Length - 1;
    }

    // 速度ランクから速度値の取得
    public static int GetValueFromRank(int speckId, int rank) {
      return SPECKRANKTABLE[rank];
    }

    // 命中適正値から命中適正の取得
    public static int GetCompatiFromValue(int value) {
      if (value < 0) { return 0; }
      int min = 0;
      // The bands split at 62, 87, 112 and 137, so 100 gives 2 and 140 gives 4.
      for (int i = 0; i < HITCONPATITABLE.Length - 1; ++i) {
      	int max = HITCONPATITABLE[i] + (HITCONPATITABLE[i + 1] - HITCONPATITABLE[i]) / 2;
        if (min <= value && value < max) { return i; }
        min = max;
      }

      return HITCONPATITABLE.Length - 1;
    }

    // 取得済み
    public void SetAcquire() {
      // The save counter is bumped only on the first acquisition, so repeated calls count once.
      if (!isAcquire_) {
        apdat_.save_.ints[82]++;
      }
      
      isAcquire_ = true;
    }

		public static bool IsBadSpeck(int speckId) {
			return speckId == SPECK_WEIGHT;
		}

		public static bool IsBadSpeck(int speckId, int value) {
			// Zero is never bad. A negative value is bad, except for weight, where a positive
			// value is bad; for example, weight +5 is bad.
			if (value == 0) { return false; }
			bool isBad = value < 0;
			if (speckId == SPECK_WEIGHT) {
				isBad = !isBad;
			}
			return isBad;
		}

    // 防衛スペックか
    public static bool IsDefenseAffinitySpeck(int speckId) {
      // True for ids 14 to 21, the range DEFSPECKS covers.
      return SPECK_DEF_NORMAL <= speckId && speckId <= SPECK_DEF_BEEM;
    }

		// 状態を変更する
		public void ChangeState(int state) {
			// The new mark is set only on the transition from unfound to found; setting found
			// again leaves it unchanged.
			if (state_ == STATE_UNFOUND && state == STATE_FOUND) {
				new_ = true;
			}
			
			state_ = state;
		}

		// ゲーム進行に伴う初期化
		public override void NewGame() {
			// 必要な情報もリセットされる

      state_ = STATE_UNFOUND;
			new_ = false;

      haveCount_ = 0;
      isAcquire_ = false;
			// The static SALENUMBER counter is not touched here, so sale numbers keep rising
			// across games.
			shopSale_ = false;
			saleNumber_ = 0;

			// state_ is already UNFOUND at this point, so this call does not set new_.
			ChangeState(STATE_UNFOUND);
		}
    
    public static int SALENUMBER = 0;

		public bool		shopSale_;
		
		// 逆シリアライズ
		public override void Deserialize(InputStream stream) {
			// Fields must be read in the same order Serialize writes them. state_ is stored as one
			// signed byte, so states must fit in -128 to 127.
			state_ = StreamUtil.ReadByte(stream);
      new_ = StreamUtil.ReadBoolean(stream);
      haveCount_ = StreamUtil.ReadInt(stream);
      isAcquire_ = StreamUtil.ReadBoolean(stream);
			shopSale_ = StreamUtil.ReadBoolean(stream);
			saleNumber_ = StreamUtil.ReadInt(stream);

			// A saved sale is cleared if the master data no longer marks the aircraft for sale.
			if (shopSale_ && !isSale_) {
				shopSale_ = false;
			}
		}

		// シリアライズ
		public override void Serialize(OutputStream os) {
			StreamUtil.WriteByte(os, (sbyte)state_);
      StreamUtil.WriteBoolean(os, new_);
      StreamUtil.WriteInt(os, haveCount_);
      StreamUtil.WriteBoolean(os, isAcquire_);
			StreamUtil.WriteBoolean(os, shopSale_);
			StreamUtil.WriteInt(os, saleNumber_);
		}
		
		// タイミングの取得
		public override int GetTiming() {
			return timing_;
		}

		// 条件のチェック
		public override bool CheckTerm() {
			// On success, this passes straight to Find with the popup shown.
			bool exe = apdat_.CheckTermScript(termsScript_);

			if(exe) {
				Find();
			}
			
			return exe;
		}

		// 未発見かどうか
		public override bool CheckNotFind() {
			return state_ == STATE_UNFOUND;
		}

		// 発見完了処理
		public void Find()	{
			Find(true);
		}

		public void Find(bool popup) {
			ChangeState(STATE_FOUND);

			// The state changes before the find script runs, and only then does the shop sale
			// start.
			apdat_.ExecuteScript(findsScript_, popup, name_, null, 0);

			// 出現ショップが宣言された場合、出現セールス
			if (isSale_) {
				StartShopSale(popup);
			}
		}

		public string GetName() {
			return modelNumber_ + " " + name_;
		}

		public void StartShopSale(bool popup) {
			// The early return keeps the first sale number; otherwise a repeated call would take a
			// new number from the shared counter.
			if (shopSale_) { return; }

			shopSale_ = true;
			saleNumber_ = SALENUMBER++;
			if(popup) {
				// The type name and display name are joined with a tab as the argument string for
				// the template's <0> and <1>.
				apdat_.AddPopupScriptBuffer(null, 5, Language.LT("<0>『<co=0,0,200><1></co>』を追加", TYPENAMES[type_] + "\t" + GetName()));
			}
		}
	}
}
