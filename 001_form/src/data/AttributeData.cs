namespace data
{
	using bririlin.unity.util;
	using java.lang;
	using main;
	using StringUtil = bririlin.unity.util.StringUtil;
	using util = main.Util;

	/// <summary>
	/// 属性データ
	/// </summary>
	public class AttributeData : BaseData
	{
		/// <summary>
		/// アプリケーションデータへの参照
		/// </summary>
		public static AppData	apdat_;

		/// <summary>
		/// 名称
		/// </summary>
		public string	name_;

		/// <summary>
		/// 弾名称
		/// </summary>
		public string	bullet_;

		/// <summary>
		/// アイコン
		/// </summary>
		public int	icon_;

		/// <summary>
		/// 修正表示アイコン
		/// </summary>
		public int	armsIcon_;

		/// <summary>
		/// 他属性相性
		/// </summary>
		public int[]	affinities_;

		/// <summary>
		/// 属性付与確率
		/// </summary>
		public int[]	enchantRatio_;

		/// <summary>
		/// 対立
		/// </summary>
		public int	contrary_;

		/// <summary>
		/// 解説メッセージ
		/// </summary>
		public string	explain_;


		/// <summary>
		/// 攻撃チップ属性
		/// </summary>
		public const int	FLAG_ATTACK	= 1;

		/// <summary>
		/// ボディ属性
		/// </summary>
		public const int	FLAG_BODY	= 2;


		/// <summary>
		/// ノーマル
		/// </summary>
		public const int ID_NORMAL		= 0;

		/// <summary>
		/// 炎
		/// </summary>
		public const int ID_FIRE		= 1;

		/// <summary>
		/// 雷
		/// </summary>
		public const int ID_THUNDER		= 2;

		/// <summary>
		/// 水
		/// </summary>
		public const int ID_WATER		= 3;

		/// <summary>
		/// 土
		/// </summary>
		public const int ID_EARTH		= 4;

		/// <summary>
		/// 風
		/// </summary>
		public const int ID_WIND		= 5;

		/// <summary>
		/// APD
		/// </summary>
		public const int ID_AP			= 6;

		/// <summary>
		/// ビーム
		/// </summary>
		public const int ID_BEAM		= 7;

		/// <summary>
		/// 植物系
		/// </summary>
		public const int ID_PLANT		= 8;

		/// <summary>
		/// お化け系
		/// </summary>
		public const int ID_GHOST		= 9;

		/// <summary>
		/// 装甲
		/// </summary>
		public const int ID_ARMOR		= 10;

		/// <summary>
		/// 要塞
		/// </summary>
		public const int ID_FORTRESS	= 11;

		/// <summary>
		/// 対空防御属性
		/// </summary>
		public readonly static int[] AIRPLANE_DEFENSE_SPECK = new int[]{ 14, 15, 16, 17, 18, 19, 20, 21 };

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AttributeData() {
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="no">番号</param>
		/// <param name="src">srcファイルの文字列</param>
		public AttributeData( int no, string src ) {
			// The reference is shared by every AttributeData and is fetched only once, on the
			// first construction that finds it unset.
			if( apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			id_	= no;
			Load( src );
		}

		/// <summary>
		/// ファイル読み込み
		/// </summary>
		/// <param name="src">srcファイルの文字列</param>
		public void Load( string src ) {
			int	count = 0;
			string[] words = StringUtil.Split( src, "\t" );
			name_ = words[count++];
			bullet_ = words[count++];
			icon_ = JInteger.ParseInt( words[count++]);
			armsIcon_ = JInteger.ParseInt( words[count++]);
			affinities_ = util.GetIntArray( words[count++]);
			int[][]	enchantRatio	= util.GetInt2Array( words[count++]);
			contrary_ = JInteger.ParseInt( words[count++]);
			explain_ = words[count++];
			flag_ = JInteger.ParseInt( words[count++]);

			// Only ids below ID_ARMOR are given a slot. A pair in the data whose attribute id is
			// ID_ARMOR or higher throws here, and ids that are not listed keep a chance of 0.
			enchantRatio_ = new int[AttributeData.ID_ARMOR];	// 攻撃属性だけやれば良い
			for( int i = 0; i < enchantRatio.Length; i++) {
				// Each pair holds an attribute id and the chance of giving that attribute; a later
				// pair for the same id overwrites an earlier one.
				enchantRatio_[enchantRatio[i][0]] = enchantRatio[i][1];
			}
		}
	} // END OF CLASS
} // END OF NAMESPACE
