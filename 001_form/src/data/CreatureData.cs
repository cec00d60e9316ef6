/*
 * Holds one creature's definition, parsed from a tab-separated record, together with its per-save
 * progress, and turns rank codes into level-scaled stats. The first constructor builds shared rank
 * tables from STRANKPARAMETER_SOURCE, and every static rank lookup reads them. Load fills the
 * definition and derives dropItemList_. NewGame or Deserialize then set progress, and Serialize
 * writes it back in the same order. Use builds the bone-point and drop caches from the sprite data
 * and drop table, and Unuse releases them, so GetActionPoints only works between Use and Unuse.
 */
using java.util;
using java.lang;
using java.io;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graph;
using System.Collections.Generic;
using System;

namespace data {
public class CreatureData : BaseData {
	public static readonly String[] AREANAMES = { "地上", "海上", "空中" };

	/// <summary>
	/// Shared by every instance. The (no, src) constructor sets it before Load, which needs it to
	/// resolve drop items.
	/// </summary>
	public static main.AppData apdat_ = null;

	public String name_;
	public int seb_;
	public int image_;
	public int animationSpeed_;
	public int shadowImage_;
	public int shadowWidth_;
	public int attribute_;

	public int baseArea_;
	public int dir_;
	public int actionPattern_;
	public int strength_;
	public int rare_;
	/// <summary>
	/// Indexed by landform id in GetHabitatRatio.
	/// </summary>
	public int[] habitats_;
	public int crashEffect_;
	public int crashScale_;
	public int weightRank_;
	public int bodySize_;
	public int speedRank_;
	public int[] wide_;
	public int[] status_;
	public int[] resist_;
	public int[] abilities_;

	public int[][][][] actionTerm_;
	public int[][] actionRatio_;
	public int[][] actionData_;
	public int[][][] actionBadRatio_;
	public int[][][][][] actionEffect_;
	public String[] actionText_;

	private int dropExp_;
	/// <summary>
	/// Each row is [random flag (1 = random), ratio value, then element/count pairs from index 2].
	/// A negative element code is kept as-is rather than unpacked.
	/// </summary>
	private int[][] dropItemTable_;
	public int[][] data_;
	public String explain_;

	public const int AREA_LAND = 0;
	public const int AREA_MARINE = 1;
	public const int AREA_SKY = 2;
	public const int AREA_END = 3;

	public const int FLAG_INIT_FIND = 1;
	public const int FLAG_STAND_ATTACK = 2;
	public const int FLAG_NORMAL_ANIM_LOOP = 4;
	public const int FLAG_ATTACK_ANIM_LOOP = 8;
	public const int FLAG_STARTING_CAMERA = 16;
	public const int FLAG_RANDOM_QUEST = 32;
	public const int FLAG_MACHINE = 64;
	public const int FLAG_MATERIAL = 128;
	public const int FLAG_WAIRO = 256;
	/// <summary>
	/// Bit values tested against flag_ through Check.
	/// </summary>
	public const int FLAG_HIDE = 512;

	public const int STATE_UNFOUND = 0;
	public const int STATE_FOUND = 1;

	public int state_;
	public bool new_;
	public int sort_;

	/// <summary>
	/// Set by Use, sorted ascending, and kept index-aligned with dropItems_.
	/// </summary>
	public float[] dropRatios_;
	public int[][][] dropItems_;
	public bool lockRandomAppear_;

	/// <summary>
	/// Distinct drop ids in order of first appearance. findDropItems_ is parallel to it.
	/// </summary>
	public int[] dropItemList_;
	public bool[] findDropItems_;

	public const int STATUS_HP = 0;
	public const int STATUS_SPEED = 1;
	public const int STATUS_DEFENSE = 2;
	public const int STATUS_MOBILITY = 3;
	public const int STATUS_LUCK = 4;
	public const int STATUS_ATK_TEC = 5;
	public const int STATUS_DEF_TEC = 6;
	public const int STATUS_STEALTH = 7;
	public const int STATUS_END = 8;

	public int[] actionFrames_;
	/// <summary>
	/// Parallel to actionFrames_: for each frame number there, the (x, y, z) points of that frame's
	/// control sprites.
	/// </summary>
	public int[][][] actionPoints_;

	public int testOrder_;

	public int photoCount_;
	public int photoPoint_;
	public int photoBestStage_;
	public int photoBestChara_;
	public int photoBestRank_;
	public bool photoNew_;
	public bool photoRead_;
	/// <summary>
	/// Indexed by the PHOTORANK_ constants.
	/// </summary>
	public static readonly int[] PHOTORANKPOINT = {3, 8, 20, 40};
	public const int PHOTORANK_C = 0;
	public const int PHOTORANK_B = 1;
	public const int PHOTORANK_A = 2;
	public const int PHOTORANK_S = 3;
	public const int PHOTORANK_END = 4;
	public const int PHOTOBONUS_DAMAGE = 10;
	public const int PHOTOBONUS_DROP = 5;

	public const int ACTDATA_FRAME = 0;
	public const int ACTDATA_SKILL = 1;
	public const int ACTDATA_POWER = 2;
	public const int ACTDATA_HIT = 3;
	public const int ACTDATA_HOMING = 4;
	public const int ACTDATA_SHOT = 5;
	public const int ACTDATA_TARGET = 6;
	public const int ACTDATA_SCOPE = 7;
	public const int ACTDATA_INFLUENCE = 8;
	public const int ACTDATA_TARGETS_LIMIT = 9;
	public const int ACTDATA_BULLET = 10;
	public const int ACTDATA_OFFSET_X = 11;
	public const int ACTDATA_OFFSET_H = 12;
	public const int ACTDATA_CHARGE_FRAME = 13;
	public const int ACTDATA_CHARGE_BEGIN_WAIT = 14;
	public const int ACTDATA_CHARGE_LAST_WAIT = 15;
	public const int ACTDATA_SET_WAIT = 16;
	public const int ACTDATA_SET_RELOAD = 17;
	public const int ACTDATA_SET_SHOT = 18;
	public const int ACTDATA_SHOT_WAIT = 19;
	public const int ACTDATA_SHOT_NEXT = 20;
	public const int ACTDATA_SHOT_RELOAD = 21;
	public const int ACTDATA_SHOT_BULLETS = 22;
	public const int ACTDATA_SHOT_BULLET_WAIT = 23;
	public const int ACTDATA_SHOT_RANDOM = 24;
	public const int ACTDATA_SHOT_THRUST_DELAY = 25;
	public const int ACTDATA_SHOT_AIR_ANGLE = 26;

	public const int ACTEFFECT_CHARGE = 0;
	public const int ACTEFFECT_SET = 1;
	public const int ACTEFFECT_SHOT = 2;

	public const int DROPTABLETYPE_ITEM = 0;
	public const int DROPTABLETYPE_PARTS = 1;

	public const int ACTPAT_NORMAL = 0;
	public const int ACTPAT_ESCAPE = 1;
	public const int ACTPAT_SEED = 2;
	
	public const int STRANK_E = 0;
	public const int STRANK_D = 1;
	public const int STRANK_C = 2;
	public const int STRANK_B = 3;
	public const int STRANK_A = 4;
	public const int STRANK_S = 5;
	public const int STRANK_SS = 6;
	public const int STRANK_SSS = 7;
	public const int STRANK_END = 8;

	public const int STRANKPARAM_HP = 0;
	public const int STRANKPARAM_OFFENSE = 1;
	public const int STRANKPARAM_DEFENSE = 2;
	public const int STRANKPARAM_SPEED = 3;
	public const int STRANKPARAM_MOBIL = 4;
	public const int STRANKPARAM_HIT = 5;
	public const int STRANKPARAM_LUCK = 6;
	public const int STRANKPARAM_ATK_TEC = 7;
	public const int STRANKPARAM_DEF_TEC = 8;
	public const int STRANKPARAM_EXP = 9;
	public const int STRANKPARAM_END = 10;
	/// <summary>
	/// One row per STRANKPARAM_ index. Entry 0 holds soft-cap limits, and entries 1 to 8 hold one
	/// band each for STRANK_E to STRANK_SSS. A band is written as [value][level:value]..., and a
	/// value may be a plain number, "xF" (a multiple of the band's first value) or "N%".
	/// </summary>
	private static readonly String[][] STRANKPARAMETER_SOURCE = {
		new String[] {
			"999",
			"[ 35][20:x2.0][35:x2.5][50:x3.0]",
			"[ 55]",
			"[ 85]",
			"[180][20:x2.7][35:x3.8][50:x4.4]",
			"[380][20:x3.6][35:x5.4][50:x6.0]",
			"[550]",
			"[850]",
			"[1200]",
		},
		new String[]{
			"600,750,900",
			"[20][10:x3][20:x4.6][40:x7.5]",
			"[30]",
			"[40]",
			"[55]",
			"[70]",
			"[85]",
			"[90]",
			"[105]",
		},
		new String[]{
			"150,300,450",
			"[  4][20:x2.6][40:x3.6][60:x4.0]",
			"[  8]",
			"[ 20]",
			"[ 70]",
			"[100]",
			"[120]",
			"[150]",
			"[180]",
		},    // 防御
		new String[]{
			"800,1200,1600",
			"[ 40][10:x2][37:x5][46:x6.5]",
			"[ 50]",
			"[ 60]",
			"[ 80]",
			"[110]",
			"[140]",
			"[170]",
			"[200]",
		},
		new String[]{
			"999,1500",
			"[ 40][20:x2]",
			"[ 60]",
			"[ 80]",
			"[110]",
			"[140]",
			"[170]",
			"[200]",
			"[230]",
		},
		new String[]{
			"600,1200",
			"[ 40][20:x2][40:x3][50:x4]",
			"[ 55]",
			"[ 70]",
			"[ 90]",
			"[110]",
			"[130]",
			"[150]",
			"[170]",
		},
		new String[]{
			"300,600",
			"[ 5][20:x2]",
			"[10]",
			"[20]",
			"[30]",
			"[40]",
			"[50]",
			"[60]",
			"[70]",
		},
		new String[]{
			"80,160,240",
			"[ 40][20:x2.0][40:x3.0]",
			"[ 50]",
			"[ 60]",
			"[ 70]",
			"[ 80]",
			"[ 90]",
			"[100]",
			"[110]",
		},
		new String[]{
			"400,600,800",
			"[ 50][20:x2.0][40:x3.0]",
			"[ 70]",
			"[ 90]",
			"[110]",
			"[130]",
			"[150]",
			"[170]",
			"[190]",
		},
		new String[]{
			String.Empty,
			"[  3][20:x2]",
			"[  6]",
			"[ 10]",
			"[ 20][20:x2.5]",
			"[ 40][20:x5]",
			"[100][20:x9]",
			"[110][20:x9]",
			"[120][20:x9]",
		}, // 経験値
	};

	/// <summary>
	/// Built once by the first constructor call. The static rank lookups need a CreatureData to
	/// have been constructed before they run.
	/// </summary>
	public static int[][] STRANKPARAM_LIMITS = null;
	public static int[][][] STRANKPARAM_TABLE = null;

	// 特殊データ取得用
	public const int ID_METALBOC = 231;
	public const int ID_SEED = 186;
	public const int ID_WAIRO_DX = 30;
	public const int ID_MEDALBOC = 258;

	/// <summary>
	/// For the HP E band "[ 35][20:x2.0][35:x2.5][50:x3.0]", stripping "[" and the trailing "]" and
	/// then splitting on "]" gives "35", "20:x2.0", "35:x2.5" and "50:x3.0". These become the
	/// triples (1,35,0), (20,70,0), (35,88,0) and (50,105,0), because 35*2.5+0.5 truncates to 88.
	/// </summary>
	public CreatureData() : base() {
		if ( STRANKPARAM_LIMITS == null ) {
			STRANKPARAM_LIMITS = new int[STRANKPARAMETER_SOURCE.Length][];
			STRANKPARAM_TABLE = new int[STRANKPARAMETER_SOURCE.Length][][];
			for ( int i = 0; i < STRANKPARAMETER_SOURCE.Length; i++ ) {
				String[] source = STRANKPARAMETER_SOURCE[i];

				String str = source[0];
				STRANKPARAM_LIMITS[i] = main.Util.GetIntArray( str.Trim() );

				// Reset for each parameter row. It remembers the segments of the latest
				// multi-segment band.
				String[] param = null;
				STRANKPARAM_TABLE[i] = new int[source.Length - 1][];
				for ( int j = 0; j < STRANKPARAM_TABLE[i].Length; j++ ) {
					str = source[j + 1];

					str = StringUtil.Replace( str, "[", String.Empty ).Trim();
					if ( str.CharAt( str.Length - 1 ) == ']' ) {
						str = str.SubstringJ( 0, str.Length - 1 );
					}

					Vector vec = new Vector();
					int last = 0;

					String[] ary = StringUtil.Split( str, "]" );
					// A single-segment band such as "[ 55]" keeps the previous band's segments.
					// Its later points reuse their levels and multipliers on the new base: 55
					// becomes (1,55), (20,110), (35,138), (50,165).
					if ( param == null || ary.Length > 1 ) {
						param = ary;
					}

					for ( int k = 0; k < param.Length; k++ ) {
						String pstr = param[k];
						// Only the band's own segments are taken from ary. Positions past its end
						// come from the inherited param.
						if ( k < ary.Length ) {
							pstr = ary[k];
						}
					
						// Defaults: level 1 and curve type 0, when the segment omits "level:" or
						// ",type".
						String plstr = "1"; 
						String vstr = String.Empty; 
						String prstr = "0"; 

						String[] col = StringUtil.Split( pstr, ":" );
						if ( col.Length >= 2 ) {
							plstr = col[0];
							pstr = col[1];
						}

						col = StringUtil.Split( pstr, "," );
						vstr = col[0];
						if ( col.Length >= 2 ) {
							prstr = col[1];
						}

						int lv = JInteger.ParseInt( plstr );
						int v = 0;
						if ( vstr.EndsWith( "%" ) ) {
							v = last * JInteger.ParseInt( vstr.SubstringJ( 0, vstr.Length - 1 ) ) / 100;
						} else if ( vstr.StartsWith( "x" ) ) {
							v = (int)( last * JFloat.ParseFloat( vstr.SubstringJ( 1 ) ) + 0.5f );
						} else {
							v = JInteger.ParseInt( vstr );
						}
						int pr = JInteger.ParseInt( prstr );

						vec.AddElement( new JInteger( lv ) );
						vec.AddElement( new JInteger( v ) );
						vec.AddElement( new JInteger( pr ) );

						// Only the first segment sets last, so every "x" or "%" is relative to the
						// band's base value, not to the previous point.
						if ( k == 0 ) {
							last = v;
						}
					}

					// Stored flat as level, value, type triples, as GetStatusValueFromRank(int[],
					// int) expects.
					STRANKPARAM_TABLE[i][j] = main.Util.IntegerVectorToIntAry( vec );
				}
			}
		}
	}

	/// <summary>
	/// Ensures the shared AppData is set before Load, since Load unpacks drop elements through it.
	/// </summary>
	public CreatureData( int no, String src ) : this() {
		if ( apdat_ == null ) {
			apdat_ = main.AppData.GetInstance();
		}

		Load( src );
	}

	/// <summary>
	/// Fields are read strictly in column order through count. Adding or removing a column shifts
	/// every field after it.
	/// </summary>
	public void Load( String src ) {
		int count = 0;

		// CSVの分解
		String[] ss_item = StringUtil.Split( src, "\t" );

		//--------生物データ--------
		id_ = JInteger.ParseInt( ss_item[count++] );
		name_=ss_item[count++];
		seb_=JInteger.ParseInt(ss_item[count++]);
		image_=JInteger.ParseInt(ss_item[count++]);
		animationSpeed_=JInteger.ParseInt(ss_item[count++]);
		shadowImage_=JInteger.ParseInt(ss_item[count++]);
		shadowWidth_=JInteger.ParseInt(ss_item[count++]);
		attribute_=JInteger.ParseInt(ss_item[count++]);

		baseArea_=JInteger.ParseInt(ss_item[count++]);
		dir_=JInteger.ParseInt(ss_item[count++]);
		actionPattern_=JInteger.ParseInt(ss_item[count++]);
		strength_=JInteger.ParseInt(ss_item[count++]);
		rare_=JInteger.ParseInt(ss_item[count++]);
		habitats_=main.Util.GetIntArray(ss_item[count++]);
		crashEffect_=JInteger.ParseInt(ss_item[count++]);
		crashScale_=JInteger.ParseInt(ss_item[count++]);
		weightRank_=JInteger.ParseInt(ss_item[count++]);
		bodySize_=JInteger.ParseInt(ss_item[count++]);
		speedRank_=JInteger.ParseInt(ss_item[count++]);
		wide_ = main.Util.GetIntArray( ss_item[count++] );
		status_=main.Util.GetIntArray(ss_item[count++]);
		int[][] resist=main.Util.GetInt2Array(ss_item[count++]);
		abilities_=main.Util.GetIntArray(ss_item[count++]);
		actionTerm_=main.Util.GetInt4Array(ss_item[count++]);
		actionRatio_=main.Util.GetInt2Array(ss_item[count++]);
		actionData_=main.Util.GetInt2Array(ss_item[count++]);
		actionEffect_=main.Util.GetInt5Array(ss_item[count++]);
		// Each "@" section is the bad-ratio table of one action. The outer array is sized to the
		// number of actions, so more sections than actions would overflow it.
		String[] badRatioStr = StringUtil.Split( ss_item[count++], "@" );
		actionBadRatio_ = JTool.MakeArray<int[][][]>( actionData_.Length, 0 );
		for ( int i = 0; i < badRatioStr.Length; i++ ) {
			actionBadRatio_[i] = main.Util.GetInt2Array( badRatioStr[i] );
		}
		actionText_ = StringUtil.Split( ss_item[count++], "&" );

		dropExp_=JInteger.ParseInt(ss_item[count++]);
		dropItemTable_=main.Util.GetInt2Array(ss_item[count++]);
		data_ = main.Util.GetInt2Array( ss_item[count++] );
		explain_ = ss_item[count++];
		flag_ = JInteger.ParseInt( ss_item[count++] );

		// Arrayの個数が足りない部分は補う(バランス調整時用)
		if ( actionTerm_.Length < actionRatio_.Length ) {
			int[][][][] cac = JTool.MakeArray<int[][][][]>( actionRatio_.Length, 0 );
			JSystem.Arraycopy( actionTerm_, 0, cac, 0, actionTerm_.Length );
			actionTerm_ = cac;
		}
		for ( int i = 0; i < actionTerm_.Length; i++ ) {
			if ( actionTerm_[i].Length < actionRatio_[i].Length ) {
				int[][][] ca2 = JTool.MakeArray<int[][][]>( actionRatio_[i].Length, 0 );
				JSystem.Arraycopy( actionTerm_[i], 0, ca2, 0, actionTerm_[i].Length );
				actionTerm_[i] = ca2;
			}
		}

		// Index 4 is ACTDATA_HOMING. Here -1 is stored as 0.
		for ( int i = 0; i < actionData_.Length; i++ ) {
			if ( actionData_[i][4] == -1 ) { // ホーミング
				actionData_[i][4] = 0;
			}
		}

		// アクション文字列
		String[] actionText = new String[actionData_.Length];
		for ( int i = 0; i < actionText.Length; i++ ) {
			actionText[i] = String.Empty;
		}
		// Texts are padded with empty strings to one per action, so GetActionText can index by
		// action number. A longer list is kept as it is.
		if ( actionText_.Length < actionData_.Length ) {
			JSystem.Arraycopy( actionText_, 0, actionText, 0, actionText_.Length );
			actionText_ = actionText;
		}

		// Each resist pair is [slot, value] in a fixed 10-slot array. Slots that are not listed
		// stay 0, and a slot of 10 or more throws.
		resist_=new int[10];
		for ( int i = 0; i < resist.Length; i++ ) {
			int[] cac = resist[i];
			resist_[cac[0]] = cac[1];
		}

		List<int> cas = new List<int>();
		for ( int i = 0; i < dropItemTable_.Length; i++ ) {
			for ( int j = 2; j < dropItemTable_[i].Length; j += 2 ) {
				if ( dropItemTable_[i][j] < 0 ) {
					if ( !cas.Contains( dropItemTable_[i][j] ) ) {
						cas.Add( dropItemTable_[i][j] );
					}
				} else {
					// Non-negative codes are unpacked. Only Item elements add an entry, resolved
					// to the item's id through GetItem, with a sub-value of -1 treated as 0. Parts
					// entries are not listed.
					int[] cac = apdat_.UnpackElementsInfo( dropItemTable_[i][j] );
					if ( cac[0] == (int)main.ElementType.Item ) {
						game.Item cai = apdat_.GetItem( cac[3], ( cac[2] != -1 ? cac[2] : 0 ) );
						if ( !cas.Contains( cai.id_ ) ) {
							cas.Add( cai.id_ );
						}
					}
				}
			}
		}

		dropItemList_ = cas.ToArray();
	}

	/**
	 * 状態を変える
	 */
	public void ChangeState( int state ) {
		// new_ is raised only on the unfound-to-found transition, so setting found twice does not
		// raise it again.
		if ( state_ == STATE_UNFOUND && state == STATE_FOUND ) {
			new_ = true;
		}
		state_ = state;
	}

	/// <summary>
	/// Requires Load to have run, because findDropItems_ is sized from dropItemList_.
	/// </summary>
	public override void NewGame() {
		state_ = STATE_UNFOUND;
		new_ = false;
		lockRandomAppear_ = false;
		findDropItems_ = new bool[dropItemList_.Length];
		
		photoCount_ = 0;
		photoPoint_ = 0;
		photoBestStage_ = -1;
		photoBestChara_ = -1;
		photoBestRank_ = -1;
		photoNew_ = false;
		photoRead_ = false;

		// state_ is already unfound here, so new_ stays false unless the FLAG_INIT_FIND step below
		// marks the creature found.
		ChangeState( STATE_UNFOUND );

		if ( Check( FLAG_INIT_FIND ) ) {
			ChangeState( STATE_FOUND );
		}
	}

	/// <summary>
	/// Requires the creature Seb in AppData. A null Seb just leaves the point caches empty.
	/// </summary>
	public void Use() {
		Seb seb = GetSeb();

		// 骨情報
		Vector vec1 = new Vector();
		Vector vec2 = new Vector();
		if ( seb != null ) {
			int fCount = seb.GetMaxFrame();
			for ( int i = 0; i < fCount; i++ ) {
				int[][] sprites = seb.GetSprites( i );

				// Counts the run of leading control sprites (those whose sprite[1] is -10) before
				// the first regular sprite.
				int controlIndex = 0;
				for ( int j = 0; j < sprites.Length; j++ ) {
					int[] sprite = sprites[j];
					int useIndex = sprite[1];

					if ( useIndex != -10 ) {
						break;
					}
					controlIndex++;
				}

				// Control points before the first regular sprite get negative z, and those after
				// it get positive z. For sprites [ctrl, ctrl, image, ctrl], this gives z = -2, -3,
				// then 1.
				int zIndex = -controlIndex;

				Vector pavec = new Vector();
				for ( int j = 0; j < sprites.Length; j++ ) {
					int[] sprite = sprites[j];
					int useIndex = sprite[1];

					if ( useIndex == -10 ) {
						pavec.AddElement( new[] { sprite[6], sprite[7], zIndex } );

						if ( zIndex < 0 ) {
							zIndex--;
						} else {
							zIndex++;
						}
					} else {
						if ( zIndex <= 0 ) {
							zIndex = 1;
						}
					}
				}

				// Frames without control points are left out, so actionFrames_ lists only frames
				// that have points.
				if ( pavec.Size() == 0 ) {
					continue;
				}

				int[][] points = new int[pavec.Size()][];
				for ( int j = 0; j < pavec.Size(); j++ ) {
					points[j] = (int[])pavec.ElementAt( j );
				}

				vec1.AddElement( new JInteger( i ) );
				vec2.AddElement( points );
			}
		}
		actionFrames_ = new int[vec1.Size()];
		actionPoints_ = new int[vec2.Size()][][];
		for ( int i = 0; i < vec1.Size(); i++ ) {
			actionFrames_[i] = ((JInteger)vec1.ElementAt( i )).IntValue();
			actionPoints_[i] = (int[][])vec2.ElementAt( i );
		}

		// 発生率
		dropRatios_ = CalcDropRatio();

		// 余りを入れて数を合わせる
		dropItems_ = new int[dropItemTable_.Length][][];
		for ( int i = 0; i < dropItemTable_.Length; i++ ) {
			int[] idTable = dropItemTable_[i];

			// Pairs from index 2 onward become [element, count] entries. For a 7-long row, the odd
			// trailing value is dropped and 2 pairs remain.
			int eCount = ( idTable.Length - 2 ) / 2;

			dropItems_[i] = JTool.MakeArray<int[][]>( eCount, 2 );
			for ( int j = 0; j < eCount; j++ ) {
				dropItems_[i][j][0] = idTable[2 + j * 2];
				dropItems_[i][j][1] = idTable[2 + j * 2 + 1];
			}
		}

		// 発生率で整列
		for ( int i = 0; i < dropRatios_.Length - 1; i++ ) {
			for ( int j = dropRatios_.Length - 1; j > i; j-- ) {
				if ( dropRatios_[j - 1] > dropRatios_[j] ) {
					main.Util.ArrayChange( dropRatios_, j - 1, j );
					main.Util.ArrayChange( dropItems_, j - 1, j );
				}
			}
		}
	}
	/// <summary>
	/// Frees what Use built. GetActionPoints must not be called again until Use runs.
	/// </summary>
	public void Unuse() {
		actionFrames_ = null;
		if ( actionPoints_ != null ) {
			for ( int i = actionPoints_.Length - 1; i >= 0; i-- ) {
				for ( int j = actionPoints_[i].Length - 1; j >= 0; j-- ) {
					actionPoints_[i][j] = null;
				}
				actionPoints_[i] = null;
			}
			actionPoints_ = null;
		}
		dropRatios_ = null;
		if ( dropItems_ != null ) {
			for ( int i = dropItems_.Length - 1; i >= 0; i-- ) {
				for ( int j = dropItems_[i].Length - 1; j >= 0; j-- ) {
					dropItems_[i][j] = null;
				}
				dropItems_[i] = null;
			}
			dropItems_ = null;
		}
	}

	/// <summary>
	/// Must read fields in exactly the order Serialize writes them. findDropItems_ must already be
	/// allocated, for example by NewGame.
	/// </summary>
	public override void Deserialize( InputStream stream ) {
		state_ = StreamUtil.ReadByte( stream );
		new_ = StreamUtil.ReadBoolean( stream );
		lockRandomAppear_ = StreamUtil.ReadBoolean( stream );

		photoCount_ = StreamUtil.ReadInt( stream );
		photoPoint_ = StreamUtil.ReadInt( stream );
		photoBestStage_ = StreamUtil.ReadInt( stream );
		photoBestChara_ = StreamUtil.ReadInt( stream );
		photoBestRank_ = StreamUtil.ReadInt( stream );
		photoNew_ = StreamUtil.ReadBoolean( stream );

		// Found drops are stored as element ids, not indexes, so they still map correctly if
		// dropItemList_ order changes. Ids that are no longer in the list are skipped.
		int findItems = StreamUtil.ReadInt( stream );
		for ( int i = 0; i < findItems; i++ ) {
			int eId = StreamUtil.ReadInt( stream );
			int index = -1;
			for ( int j = 0; j < dropItemList_.Length; j++ ) {
				if ( dropItemList_[j] == eId ) {
					index = j;
					break;
				}
			}
			if ( index != -1 ) {
				findDropItems_[index] = true;
			}
		}
	}

	public override void Serialize( OutputStream os ) {
		// state_ is written as a single byte.
		StreamUtil.WriteByte( os, (sbyte)state_ );
		StreamUtil.WriteBoolean( os, new_);
		StreamUtil.WriteBoolean( os, lockRandomAppear_ );

		StreamUtil.WriteInt( os, photoCount_ );
		StreamUtil.WriteInt( os, photoPoint_ );
		StreamUtil.WriteInt( os, photoBestStage_ );
		StreamUtil.WriteInt( os, photoBestChara_ );
		StreamUtil.WriteInt( os, photoBestRank_ );
		StreamUtil.WriteBoolean( os, photoNew_ );

		List<int> findItems = new List<int>();
		for ( int i = 0; i < findDropItems_.Length; i++ ) {
			if ( findDropItems_[i] ) {
				findItems.Add( dropItemList_[i] );
			}
		}
		StreamUtil.WriteInt( os, findItems.Count );
		for ( int i = 0; i < findItems.Count; i++ ) {
			StreamUtil.WriteInt( os, findItems[i] );
		}
	}

	//================================ data get/set ================================

	public Seb GetSeb() {
		// Creature Sebs start at offset 100, the same offset GetShapeIndex uses.
		return apdat_.resCreature_.seb[100 + seb_];
	}

	/// <summary>
	/// Linear search over the frames cached by Use. Frames without control points return null.
	/// </summary>
	public int[][] GetActionPoints( int frame ) {
		for ( int i = 0; i < actionFrames_.Length; i++ ) {
			if ( actionFrames_[i] == frame ) {
				return actionPoints_[i];
			}
		}

		return null;
	}
	public int GetActionPointNum( int frame ) {
		int[][] points = GetActionPoints( frame );
		if ( points != null ) {
			return points.Length;
		}
		return 0;
	}
	/// <summary>
	/// Matches by array reference, not by contents, so act must be one of actionData_'s own rows.
	/// </summary>
	public int GetActionDataIndex( int[] act ) {
		for ( int i = 0; i < actionData_.Length; i++ ) {
			if ( actionData_[i] == act ) {
				return i;
			}
		}

		return -1;
	}

	/**
	 * ステータスパラメータの取得
	 * @param statusId
	 * @param level
	 * @return
	 */
	public int GetStatus( int statusId, int level ) {
		// Stealth has no rank table (GetParamIdFromRank gives -1 for it), so the raw value is
		// returned.
		if ( statusId == STATUS_STEALTH ) {
			return status_[statusId];
		}

		// The rank value is then scaled as a percentage: defense for non-sky creatures eases from
		// 120 toward 140 with level, mobility uses an eased 100 to 275 for sky creatures and a
		// flat 75 otherwise, and the two special ids multiply further.
		int value = GetStatusValueFromRank( statusId, status_[statusId], level );

		bool air = baseArea_ == AREA_SKY;
		int rankParam = 100;
		if ( !air && statusId == STATUS_DEFENSE ) {
			rankParam = Graph.Easing( 120, 140, 20, level, 0 );
		}
		if ( statusId == STATUS_MOBILITY ) {
			if ( air ) {
				rankParam = Graph.Easing( 100, 275, 15, level - 5, 0 );
			} else {
				rankParam = 75;
			}
		}

		if ( id_ == ID_METALBOC ) {//寒流金属ボックス
			if ( statusId == 2 ) {
				rankParam = rankParam * 400 / 100;
			}
			if ( statusId == 3 ) {
				rankParam = rankParam * 250 / 100;
			}
			if ( statusId == 0 ) {
				rankParam = rankParam * 40 / 100;
			}
		}
		if (id_ == ID_MEDALBOC) {//メダルボック
			if (statusId == 2) {
				rankParam = rankParam * 300 / 100;
			}
			if (statusId == 3) {
				rankParam = rankParam * 250 / 100;
			}
			if (statusId == 0) {
				rankParam = rankParam * 40 / 100;
			}
		}

		value = value * rankParam / 100;

		// 大きいほど数値が上がりづらくする
		int tableId = GetParamIdFromRank( statusId );
		// Soft cap: above each limit in ascending order, the excess is halved. With defense limits
		// 150, 300 and 450, a value of 500 becomes 150+350/2 = 325, then 300+25/2 = 312, and 450
		// is not passed.
		int[] limits = STRANKPARAM_LIMITS[tableId];
		for ( int i = 0; i < limits.Length; i++ ) {
			if ( limits[i] < value ) {
				value = limits[i] + ( value - limits[i] ) / 2;
			}
		}

		return value;
	}
	/// <summary>
	/// Maps the status id to its rank table before looking up the value.
	/// </summary>
	public static int GetStatusValueFromRank( int statusId, int rank3, int level ) {
		int tableId = GetParamIdFromRank( statusId );
		return GetValueFromRank( tableId, rank3, level );
	}
	/// <summary>
	/// Returns -1 for any status without a table, such as stealth. Passing that on would index out
	/// of range.
	/// </summary>
	public static int GetParamIdFromRank( int statusId ) {
		int tableId = -1;
		if ( statusId == STATUS_HP ) {
			tableId = STRANKPARAM_HP;
		} else if ( statusId == STATUS_DEFENSE ) {
			tableId = STRANKPARAM_DEFENSE;
		} else if ( statusId == STATUS_SPEED ) {
			tableId = STRANKPARAM_SPEED;
		} else if ( statusId == STATUS_MOBILITY ) {
			tableId = STRANKPARAM_MOBIL;
		} else if ( statusId == STATUS_LUCK ) {
			tableId = STRANKPARAM_LUCK;
		} else if ( statusId == STATUS_ATK_TEC ) {
			tableId = STRANKPARAM_ATK_TEC;
		} else if ( statusId == STATUS_DEF_TEC ) {
			tableId = STRANKPARAM_DEF_TEC;
		}
		return tableId;
	}
	/// <summary>
	/// rank3 packs a band and a step: band = rank3/3 and step = rank3%3 - 1. For example, 5 gives
	/// band D with step +1. A step of -1 or +1 moves the value 25% of the way toward the lower or
	/// higher band. At the first or last band, it instead moves 25% further away from the
	/// neighbouring band.
	/// </summary>
	public static int GetValueFromRank( int tableId, int rank3, int level ) {
		int[][] table = STRANKPARAM_TABLE[tableId];

		int b = rank3 / 3; //ランク
		int rank = rank3 % 3 - 1;// (S+，Sなど)

		int value = GetStatusValueFromRank( table[b], level );
		if ( rank == -1 ) {
			if ( b == 0 ) {
				value += (value - GetStatusValueFromRank( table[b + 1], level )) * 25/100;
			} else {
				value += ( GetStatusValueFromRank( table[b - 1], level ) - value ) * 25 / 100;
			}
		} else if ( rank == 1 ) {
			if ( b == table.Length - 1 ) {
				value += (value - GetStatusValueFromRank( table[b - 1], level )) * 25/100;
			} else {
				value += ( GetStatusValueFromRank( table[b + 1], level ) - value ) * 25 / 100;
			}
		}

		// Only offense and hit are capped here. GetStatus caps the other parameters, and EXP is
		// not capped.
		if ( tableId == STRANKPARAM_OFFENSE || tableId == STRANKPARAM_HIT ) {
			int[] limits = STRANKPARAM_LIMITS[tableId];
			for ( int i = 0; i < limits.Length; i++ ) {
				if ( limits[i] < value ) {
					value = limits[i] + ( value - limits[i] ) / 2;
				}
			}
		}

		return value;
	}
	/// <summary>
	/// Walks the level/value/type triples. previousIndex ends at the last point whose level is at
	/// or below the requested level, and nextIndex at the first point whose level is at or above
	/// it. The value is eased between those two points, using the later point's curve type.
	/// </summary>
	private static int GetStatusValueFromRank( int[] table, int level ) {
		int previousIndex = 0;
		int nextIndex = -1;
		for ( int i = 0; i < table.Length; i += 3 ) {
			if ( table[i] <= level ) {
				previousIndex = i;
			}
			if ( table[i] >= level ) {
				nextIndex = i;
				break;
			}
		}

		if ( nextIndex != -1 ) {
			return Graph.Easing( table[previousIndex + 1], table[nextIndex + 1],
				table[nextIndex] - table[previousIndex], level - table[previousIndex], table[nextIndex + 2] );
		} else {
			nextIndex = previousIndex;
			previousIndex -= 3;
			float nextPoor = Graph.Easing( (float)table[previousIndex + 1], table[nextIndex + 1],
				table[nextIndex] - table[previousIndex], table[nextIndex] - table[previousIndex], table[nextIndex + 2] );
			float previousPoor = Graph.Easing( (float)table[previousIndex + 1], table[nextIndex + 1],
				table[nextIndex] - table[previousIndex], table[nextIndex] - 1 - table[previousIndex], table[nextIndex + 2] );
			float abs = nextPoor - previousPoor;
			return (int)( table[nextIndex + 1] + abs * ( level - table[nextIndex] ) + 0.01f );
		}
	}

	/// <summary>
	/// Any creature with a shadow image counts as belonging to every area. Otherwise, only its base
	/// area matches.
	/// </summary>
	public bool IsArea( int area ) {
		if ( baseArea_ == area ) {
			return true;
		}

		if ( shadowImage_ != -1 ) {
			return true;
		}

		return false;
	}
	public bool IsFlying() {
		return baseArea_ == AREA_SKY;
	}

	/**
	 * 経験値
	 *
	 * @return
	 */
	public int GetDropExp( int level ) {
		// dropExp_ is a rank code (band*3 + step) into the EXP table.
		return GetValueFromRank( STRANKPARAM_EXP, dropExp_, level );
	}

	/// <summary>
	/// Fallback order is: own text, then bullet text, then a generic "&lt;0&gt;" attack template.
	/// If an action has no bullet and no skill but has charge, set or shot effects, its own text is
	/// cleared here and returned by GetActionTextAfter instead.
	/// </summary>
	public String GetActionText( int actNo ) {
		int[] act = actionData_[actNo];
		String txt = String.Empty;

		if ( actNo < actionText_.Length ) {
			txt = actionText_[actNo];
			int[][][][] effs = actionEffect_[actNo];
			if ( act[ACTDATA_BULLET] == -1 && act[ACTDATA_SKILL] == -1 ) {
				if ( effs[0].Length > 0 || effs[1].Length > 0 || effs[2].Length > 0 ) {
					txt = String.Empty;
				}
			}
		}

		if ( txt.Length == 0 && act[ACTDATA_BULLET] != -1 ) {
			txt = apdat_.bulletData_[act[ACTDATA_BULLET]].text_;
		}

		// パターンマッチングされて見つからない場合は生物攻撃
		if ( txt.Length == 0 ) {
			txt = Language.LT( "<0>の攻撃", String.Empty );
		}

		return Language.LT( txt, String.Empty );
	}
	/// <summary>
	/// Returns the action's text only when it has charge, set or shot effects. Otherwise it returns
	/// null.
	/// </summary>
	public String GetActionTextAfter( int actNo ) {
		if ( actionText_[actNo]==null ||actionText_[actNo].Length == 0 ) {
			return null;
		}

		int[][][][] effs = actionEffect_[actNo];
		if ( effs[0].Length > 0 || effs[1].Length > 0 || effs[2].Length > 0 ) {
			return Language.LT( actionText_[actNo], String.Empty );
		}

		return null;
	}

	public int GetAnimationSpeed() {
		// -1 means the default speed of 10.
		if ( animationSpeed_ == -1 ) {
			return 10;
		}

		return animationSpeed_;
	}

	/**
	 * 生息しやすい度合いの取得
	 *
	 * @return 生息しやすい度合い
	 */
	public int GetHabitatRatio( AreaData field ) {
		return GetHabitatRatio( field.baseLandform_ );
	}
	public int GetHabitatRatio( int landform ) {
		return habitats_[landform];
	}

	private float[] CalcDropRatio() {
		float[] ratios = new float[dropItemTable_.Length];
		for ( int i = 0; i < ratios.Length; i++ ) {
			ratios[i] = CalcDropRatio( i );
		}
		return ratios;
	}
	/// <summary>
	/// Returns -1 for an index past the table. A non-random row whose value is not -1 returns
	/// value/100, so 25 gives 0.25.
	/// </summary>
	private float CalcDropRatio( int tableIndex ) {
		if ( tableIndex >= dropItemTable_.Length ) {
			return -1;
		}

		int[] idTable = dropItemTable_[tableIndex];
		bool isRandom = idTable[0] == 1;
		int value = idTable[1];
		if ( !isRandom && value != -1 ) {
			return value / 100f;
		}

		// Otherwise the ratio starts at 100. Each negative element multiplies it by 2/100, so 100
		// becomes 2.
		float ratio = 100;

		for ( int i = 2; i < idTable.Length; i += 2 ) {
			if ( idTable[i] < 0 ) {
				ratio = ( ratio * 2 ) / 100;
				continue;
			}

			int[] cac = apdat_.UnpackElementsInfo( idTable[i] );

			int eValue = idTable[i + 1];

			int cValue = 1;
			int rare = 0;
			if ( cac[0] == (int)main.ElementType.Item ) {
				cValue = apdat_.itemData_[cac[3]].GetValue( false );
				rare = apdat_.itemData_[cac[3]].rare_;
			} else if ( cac[0] == (int)main.ElementType.Parts ) {
				cValue = apdat_.partsData_[cac[3]].GetValue();
				rare = apdat_.partsData_[cac[3]].rare_;
			}
			// Items or parts with no positive value are treated as worth 5.
			if ( cValue <= 0 ) {
				cValue = 5;
			}
			// The per-unit factor r falls from 4 toward 0.01 as the element's value rises from 1
			// to 10. It is halved once per rarity level and applied once per counted unit. One
			// unit with r = 4 turns 100 into 4.
			float r = Graph.Easing( 4, 0.01f, 10 - 1, cValue - 1, 0 );

			for ( int j = 0; j < rare; j++ ) {
				r = r / 2;
			}
			for ( int j = 0; j < eValue; j++ ) {
				ratio = ( ratio * r ) / 100;
			}
		}

		if ( ratio <= 0 ) {
			return -1;
		}

		// For a random row, the result is further scaled by value/100 and then by 1/100: a ratio
		// of 4 with value 50 becomes 0.02.
		if ( isRandom ) {
			ratio = ( ratio * ( value / 100f ) ) / 100;
		}
		return ratio;
	}

	/// <summary>
	/// Loads shape data the first time it is needed, through AppData. Returns null when the index
	/// is beyond the shape array.
	/// </summary>
	public game.ShapeData GetShape() {
		int index = GetShapeIndex();
		if ( index >= apdat_.creatureShape_.Length ) {
			return null;
		}
		if ( apdat_.creatureShape_[index] == null ) {
			apdat_.LoadShapeData( null, new[] { index } );
		}
		return apdat_.creatureShape_[index];
	}
	public int GetShapeIndex() {
		return 100 + seb_;
	}

	public int GetPhotoPointMax() {
		// Example: strength 3 gives a base of 20, which then eases toward 40 as rare_ rises over a
		// span of 3.
		int dropValue = 10 + ( strength_ - 1 ) * 5;
		dropValue = Graph.Easing( dropValue, dropValue * 2, 3, rare_, 0 );
		return dropValue;
	}
}

}
