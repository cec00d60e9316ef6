namespace data
{
	using kairo;
	using bririlin.unity;
	using bririlin.unity.ui;
	using java.lang;
	using java.util;
	using StringUtil = bririlin.unity.util.StringUtil;
	using main;
	using util = main.Util;

	/// <summary>
	/// 弾データ
	/// </summary>
	public class BulletData : BaseData {
		/// <summary>
		/// アプリケーションデータへの参照
		/// </summary>
		public static AppData	apdat_;

		/// <summary>
		/// 名称
		/// </summary>
		public string	name_;

		/// <summary>
		/// 設置方法
		/// </summary>
		public int	trajectory_;

		/// <summary>
		/// 属性
		/// </summary>
		public int	attribute_;

		/// <summary>
		/// ヒット画像(サイズ)
		/// </summary>
		public int	hitSize_;

		/// <summary>
		/// ヒット画像(着弾時爆発表示)
		/// </summary>
		public bool	hitExplosion_;

		/// <summary>
		/// ヒット画像(着弾時本弾表示)
		/// </summary>
		public bool	hitReal_;

		/// <summary>
		/// ヒット画像(着弾時ランダム被弾)
		/// </summary>
		public bool	hitRandomShot_;

		/// <summary>
		/// ヒット画像(着弾音)
		/// </summary>
		public int	hitExplodeSe_;

		/// <summary>
		/// ヒット画像(着弾エフェクト)
		/// </summary>
		public int[][][]	hitExplodeEffect_;

		/// <summary>
		/// ヒット画像(被弾待ち)
		/// </summary>
		public int	hitStruckDelay_;

		/// <summary>
		/// ヒット画像(被弾音)
		/// </summary>
		public int	hitStruckSe_;

		/// <summary>
		/// ヒット画像(被弾エフェクト)
		/// </summary>
		public int[][][]	hitStruckEffect_;

		/// <summary>
		/// ヒット画像(被弾エフェクト)
		/// </summary>
		public int	hitStruckShock_;

		/// <summary>
		/// ヒット画像(被弾エフェクト)
		/// </summary>
		public bool	hitStruckPierce_;

		/// <summary>
		/// セブ番号
		/// </summary>
		public int	sebNo_;

		/// <summary>
		/// 弾が持つフレームの数
		/// </summary>
		public int	frame_;

		/// <summary>
		/// 回転させる？
		/// </summary>
		public bool	isRotate_;

		/// <summary>
		/// 発射上下角
		/// </summary>
		public int	baseAngle_;

		/// <summary>
		/// 弾の速さ
		/// </summary>
		public int	speed_;

		/// <summary>
		/// 弾の硬直
		/// </summary>
		public int	reaction_;

		/// <summary>
		/// 発射位置オフセット
		/// </summary>
		public int	offset_;

		/// <summary>
		/// 属性付与するための確率
		/// </summary>
		public int[][]	enchantRatio_;

		/// <summary>
		/// 発射効果音
		/// </summary>
		public int	shotSe_;

		/// <summary>
		/// 発射効果音
		/// </summary>
		public int	shotSeDelay_;

		/// <summary>
		/// 発射の煙エフェクト
		/// </summary>
		public int	thrustEffect_;

		/// <summary>
		/// 発射の煙エフェクト
		/// </summary>
		public bool thrustAccel_;

		/// <summary>
		/// 弾軌跡エフェクト
		/// </summary>
		public int[][][]	locusEffect_;

		/// <summary>
		/// 弾軌跡エフェクト間隔
		/// </summary>
		public int	locusInterval_;

		/// <summary>
		/// 弾軌跡エフェクト位置オフセット
		/// </summary>
		public int	locusOffset_;

		/// <summary>
		/// 市街地等に対する文法
		/// </summary>
		public int	attrEffectType_;

		/// <summary>
		/// 市街地等に対する文法初期パラメータ
		/// </summary>
		public int[]	attrEffectParam_;

		/// <summary>
		/// 市街地等に対する文法ID
		/// </summary>
		public int[]	attrEffectId_;

		/// <summary>
		/// 解説文章
		/// </summary>
		public string	text_;


		/// <summary>
		/// 装備弾が持つ追加パラメータ
		/// </summary>
		public int[][] data_;

		/// <summary>
		/// 直進弾
		/// </summary>
		public const int	TRAJECT_STRAIGHT		= 0;

		/// <summary>
		/// 落下弾
		/// </summary>
		public const int	TRAJECT_FALL			= 1;

		/// <summary>
		/// ミサイル弾
		/// </summary>
		public const int	TRAJECT_MISSILE			= 2;

		/// <summary>
		/// 上空移動後落下弾
		/// </summary>
		public const int	TRAJECT_HIGH			= 3;

		/// <summary>
		/// 追尾弾
		/// </summary>
		public const int	TRAJECT_HOMING			= 4;

		/// <summary>
		/// 落下ミサイル弾
		/// </summary>
		public const int	TRAJECT_ROCKET			= 5;

		/// <summary>
		/// 垂直落下弾
		/// </summary>
		public const int	TRAJECT_VERTICAL_FALL	= 6;

		/// <summary>
		/// 下降弾
		/// </summary>
		public const int	TRAJECT_DOWN			= 7;

		/// <summary>
		/// 追従後下降弾
		/// </summary>
		public const int	TRAJECT_NEW_DOWN		= 8;

		/// <summary>
		/// 小
		/// </summary>
		public const int	SIZE_SMALL		= 0;

		/// <summary>
		/// 中
		/// </summary>
		public const int	SIZE_MIDDLE		= 1;

		/// <summary>
		/// 大
		/// </summary>
		public const int	SIZE_LARGE		= 2;

		/// <summary>
		/// 超大
		/// </summary>
		public const int	SIZE_XLARGE		= 3;

		/// <summary>
		/// フレシェット弾
		/// </summary>
		public const int	FLAG_FLECHETTE	= 1;

		/// <summary>
		/// クラスター弾
		/// </summary>
		public const int	FLAG_CLUSTER	= 2;

		/// <summary>
		/// 長さがある
		/// </summary>
		public const int	FLAG_LASER		= 4;



		// property
		/// <summary>
		/// 弾のビデオ上に設置された位置
		/// </summary>
		public int[]	rect_;

		/// <summary>
		/// 弾のビデオ上に設置された推進力噴出し位置
		/// </summary>
		public int[][][]	thrustPoints_;

		/// <summary>
		/// 爆発直前の上下の移動
		/// </summary>
		public const int	FALL_SPEED_MAX	= 30;

		/// <summary>
		/// 著弾時の揺れの値
		/// </summary>
		private readonly static int[]	SHOCK_OF_SIZE	= new int[] {
			  4,  8, 12, 16
		};

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BulletData() {
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="no">番号</param>
		/// <param name="src">srcファイルの文字列</param>
		public BulletData( int no, string src ) {
			// The reference is shared by every BulletData and is fetched only once, on the first
			// construction that finds it unset.
			if( apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			id_ = no;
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
			trajectory_ = JInteger.ParseInt( words[count++] );
			attribute_ = JInteger.ParseInt( words[count++] );
			hitSize_ = JInteger.ParseInt( words[count++] );
			// Boolean columns are true only for exactly 1; any other number reads as false.
			hitExplosion_ = JInteger.ParseInt( words[count++] ) == 1;
			hitReal_ = JInteger.ParseInt( words[count++] ) == 1;
			hitRandomShot_ = JInteger.ParseInt( words[count++] ) == 1;
			hitExplodeSe_ = JInteger.ParseInt( words[count++] );
			hitExplodeEffect_ = util.GetInt3Array( words[count++] );
			hitStruckDelay_ = JInteger.ParseInt( words[count++] );
			hitStruckSe_ = JInteger.ParseInt( words[count++] );
			hitStruckEffect_ = util.GetInt3Array( words[count++] );
			hitStruckShock_ = JInteger.ParseInt( words[count++] );
			hitStruckPierce_ = JInteger.ParseInt( words[count++] ) == 1;
			sebNo_ = JInteger.ParseInt( words[count++] );
			frame_ = JInteger.ParseInt( words[count++] );
			isRotate_ = JInteger.ParseInt( words[count++] ) == 1;
			baseAngle_ = JInteger.ParseInt( words[count++] );
			speed_ = JInteger.ParseInt( words[count++] );
			reaction_ = JInteger.ParseInt( words[count++] );
			offset_ = JInteger.ParseInt( words[count++] );
			enchantRatio_ = util.GetInt2Array( words[count++] );
			shotSe_ = JInteger.ParseInt( words[count++] );
			shotSeDelay_ = JInteger.ParseInt( words[count++] );
			thrustEffect_ = JInteger.ParseInt( words[count++] );
			thrustAccel_ = JInteger.ParseInt( words[count++] ) == 1;
			locusEffect_ = util.GetInt3Array( words[count++] );
			locusInterval_ = JInteger.ParseInt( words[count++] );
			locusOffset_ = JInteger.ParseInt( words[count++] );
			attrEffectType_ = JInteger.ParseInt( words[count++] );
			attrEffectParam_ = util.GetIntArray( words[count++] );
			attrEffectId_ = util.GetIntArray( words[count++] );
			text_ = words[count++];
			data_ = util.GetInt2Array( words[count++] );
			flag_ = JInteger.ParseInt( words[count++] );
		}

		/// <summary>
		/// ゲーム初期化
		/// </summary>
		public override void NewGame() {
			// This needs apdat_.resBullet_ to be loaded, because the frames and bounds come from
			// the bullet's graphic.
			Seb	seb	= GetSeb();
			int	CELLS	= seb.GetMaxFrame();

			// A domain given for this graphic takes priority; if there is none, the bounds of
			// frame 0 are used.
			if( 0 < apdat_.resBulletDomains_[sebNo_].Length ) {
				rect_ = util.ArrayCopy( apdat_.resBulletDomains_[sebNo_][0]);
			}
			else {
				short[]	rect	= seb.GetBoundingRect( 0);
				rect_ = new int[]{ rect[0], rect[1], rect[2], rect[3]};
			}
			// A value of -1 means a shake taken from the hit size: 4, 8, 12 or 16 for small up to
			// extra large. Sizes outside 0 to 3 throw.
			if( hitStruckShock_ == -1) {
				hitStruckShock_ = SHOCK_OF_SIZE[ hitSize_];
			}

			thrustPoints_ = new int[CELLS][][];
			for( int i = 0; i < CELLS; i++) {
				Vector	vector	= new Vector();

				int[][]	sprites	= seb.GetSprites( i);
				// flame is set to 1 once any earlier sprite has a non-negative value in column 1,
				// so points listed after such a sprite count as flame points and points before it
				// do not.
				int	flame	= -1;
				for( int j = 0; j < sprites.Length; j++ ) {
					if( sprites[j][1] >= 0 ) {
						flame = 1;
					}
					// Sprites whose column 1 is -10 mark thrust points, and columns 6 and 7 give
					// their position.
					if( sprites[j][1] == -10 ) {
						vector.AddElement( new int[]{ sprites[j][6], sprites[j][7], flame });
					}
				}
				// A frame with no marker gets one non-flame point at the origin.
				if( vector.Size() == 0) {	// 基準が無い場合は中央
					vector.AddElement( new int[]{ 0, 0, -1});
				}
				thrustPoints_[i] = new int[vector.Size()][];
				for( int j = 0; j < vector.Size(); j++ ) {
					thrustPoints_[i][j] = (int[])vector.ElementAt( j );
				}

				// Flame points are numbered 1, 2, 3 and so on in list order, while the others are
				// numbered -1, -2 and so on from the end. For example, the marks {-1, 1, -1}
				// become {-2, 1, -1}.
				int		TOTAL	= 1;
				for( int j = 0; j < thrustPoints_[i].Length; j++ ) {
					if( thrustPoints_[i][j][2] > 0 ) {
						thrustPoints_[i][j][2] = TOTAL;
						TOTAL++;
					}
				}
				TOTAL = -1;
				for( int j = thrustPoints_[i].Length - 1; j >= 0; j-- ) {
					if( thrustPoints_[i][j][2] < 0 ) {
						thrustPoints_[i][j][2] = TOTAL;
						TOTAL--;
					}
				}
			}
		}


		/// <summary>
		/// 弾に設定されたGUIを返す
		/// </summary>
		/// <returns>GUI</returns>
		public Seb GetSeb()
		{
			// sebNo_ must be a valid index into the loaded bullet graphics.
			return apdat_.resBullet_.seb[sebNo_];
		}
	} // END OF CLASS
} // END OF NAMESPACE
