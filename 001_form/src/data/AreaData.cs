namespace data
{
	using kairo;
	using bririlin.unity;
	using bririlin.unity.graph;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using java.lang;
	using java.io;
	using java.util;
	using main;
	using StringUtil = bririlin.unity.util.StringUtil;
	using util = main.Util;

	/// <summary>
	/// 領域データ
	/// </summary>
	public class AreaData : BaseData {
		/// <summary>
		/// アプリケーションデータへの参照
		/// </summary>
		public static AppData	apdat_;

		/// <summary>
		/// 番号
		/// </summary>
		public int	number_;

		/// <summary>
		/// 名称
		/// </summary>
		public string	name_;

		/// <summary>
		/// タイプ
		/// </summary>
		public int	type_;

		/// <summary>
		/// アイコン
		/// </summary>
		public int	icon_;

		/// <summary>
		/// 出現条件
		/// </summary>
		public int	mark_;

		/// <summary>
		/// 相性のいい属性
		/// </summary>
		public int[]	attributes_;

		/// <summary>
		/// 地形
		/// </summary>
		public int	baseLandform_;

		/// <summary>
		/// 地形(拡張地形)
		/// </summary>
		public int[][]	extLandform_;

		/// <summary>
		/// ステージレベル
		/// </summary>
		public int[]	stageLevel_;

		/// <summary>
		/// ステージスタミナ
		/// </summary>
		public int[]	stageStamina_;

		/// <summary>
		/// ステージ送り出しコスト
		/// </summary>
		public int[]	stageDepartCost_;

		/// <summary>
		/// ステージクリア報酬
		/// </summary>
		public int[]	stageClearGold_;

		/// <summary>
		/// ステージクリアポイント
		/// </summary>
		public int[]	stageClearPoint_;

		/// <summary>
		/// クリーチャー出現テーブル
		/// </summary>
		public int[][]	creatures_;

		/// <summary>
		/// 突発イベント出現日
		/// </summary>
		public int[]	guerrillaDay_;

		/// <summary>
		/// 突発イベント出現時間
		/// </summary>
		public int	guerrillaTime_;

		/// <summary>
		/// ランダムイベントデータ
		/// </summary>
		public int[][][] randomEvents_;

		/// <summary>
		/// データ
		/// </summary>
		public int[][]	data_;

		/// <summary>
		/// イベントタイミング
		/// </summary>
		public int	timing_;

		/// <summary>
		/// 出現条件スクリプト
		/// </summary>
		public int[][]	termsScript_;

		/// <summary>
		/// 出現スクリプト
		/// </summary>
		public int[][]	findsScript_;

		/// <summary>
		/// クリアスクリプト
		/// </summary>
		public int[][]	clearScript_;

		/// <summary>
		/// 解説メッセージ
		/// </summary>
		public string	explain_;

		/// <summary>
		/// 初期状態で発見されている
		/// </summary>
		public const int	FLAG_INIT_FIND = 1;

		/// <summary>
		/// ランダムクエストで登場
		/// </summary>
		public const int	FLAG_RANDOM_QUEST = 2;


		/// <summary>
		/// 安静
		/// </summary>
		public const int	STATE_UNFOUND = 0;

		/// <summary>
		/// 発見
		/// </summary>
		public const int	STATE_FOUND = 1;

		/// <summary>
		/// クリア
		/// </summary>
		public const int	STATE_CLEAR = 2;

		/// <summary>
		/// 隠しステージ
		/// </summary>
		public const int	STATE_HIDE = 3;
		/// <summary>
		/// Names the appearance code uses: not appeared yet, shown, and completed.
		/// </summary>
		public const int	STATE_INIT = STATE_UNFOUND;
		public const int	STATE_VISIBLE = STATE_FOUND;
		public const int	STATE_COMPLETE = STATE_CLEAR;

		/// <summary>
		/// 状態
		/// </summary>
		public int	state_;

		/// <summary>
		/// クリーチャーデータ(ID)
		/// </summary>
		public const int	CPARAM_ID = 0;

		/// <summary>
		/// クリーチャーデータ(複数回出現する可能性)
		/// </summary>
		public const int	CPARAM_COUBLE_APPEAR = 1;

		/// <summary>
		/// クリーチャーデータ(最大出現数)
		/// </summary>
		public const int	CPARAM_APPEAR_MAX = 2;

		/// <summary>
		/// クリーチャーデータ(レア)
		/// </summary>
		public const int	CPARAM_RARE = 3;

		/// <summary>
		/// クリーチャーデータ(出現比率)
		/// </summary>
		public const int	CPARAM_ENCOUNT_HEAD = 4;

		/// <summary>
		/// 通常タイプ
		/// </summary>
		public const int TYPE_NORMAL = 0;

		/// <summary>
		/// チャレンジタイプ
		/// </summary>
		public const int TYPE_CHALLENGE = 1;

		/// <summary>
		/// ゲリラ
		/// </summary>
		public const int TYPE_GUERRILLA = 2;

		/// <summary>
		/// END
		/// </summary>
		public const int TYPE_END = 3;

		/// <summary>
		/// ステージ番号
		/// </summary>
		public int[]	stages_;

		/// <summary>
		/// ゲームクリア時、コンプリート時に使用
		/// </summary>
		public int	time_;

		/// <summary>
		/// ゲリラ発生時間
		/// </summary>
		public long guerrillaBeginTime_;

		/// <summary>
		/// ランダムイベント(青)
		/// </summary>
		public const int RANDOMEVENT_BLUE = 0;

		/// <summary>
		/// ランダムイベント(黄)
		/// </summary>
		public const int RANDOMEVENT_YELLOW = 1;

		/// <summary>
		/// ランダムイベント(赤)
		/// </summary>
		public const int RANDOMEVENT_RED = 2;

		//-----------------------------------------------------------------
		// const

		/// <summary>
		/// 地形(草原)
		/// </summary>
		public const int LANDFORM_MEADOW	= 0;

		/// <summary>
		/// 地形(砂漠)
		/// </summary>
		public const int LANDFORM_DESERT	= 1;

		/// <summary>
		/// 地形(火山)
		/// </summary>
		public const int LANDFORM_VOLCANO	= 2;

		/// <summary>
		/// 地形(雷)
		/// </summary>
		public const int LANDFORM_THUNDER	= 3;

		/// <summary>
		/// 地形(海)
		/// </summary>
		public const int LANDFORM_SEA	= 4;

		/// <summary>
		/// 地形(沼地)
		/// </summary>
		public const int LANDFORM_MARSH	= 5;

		/// <summary>
		/// 地形(森)
		/// </summary>
		public const int LANDFORM_FOREST	= 6;

		/// <summary>
		/// 地形(ジャングル)
		/// </summary>
		public const int LANDFORM_JUNGLE	= 7;

		/// <summary>
		/// 地形(基地)
		/// </summary>
		public const int LANDFORM_BASE = 8;

		/// <summary>
		/// 地形(夜)
		/// </summary>
		public const int LANDFORM_NIGHT	= 9;

		/// <summary>
		/// 地形末尾
		/// </summary>
		public const int	LANDFORM_END		= 10;

		/// <summary>
		/// リソース番号(空)
		/// </summary>
		public const int	LANDFORMRES_SKY		= 0;

		/// <summary>
		/// リソース番号(陸地)
		/// </summary>
		public const int	LANDFORMRES_GROUND	= 1;

		/// <summary>
		/// リソース番号(雲)
		/// </summary>
		public const int	LANDFORMRES_CLOUD	= 2;

		/// <summary>
		/// 地形リソースETCセブ番号(草原)
		/// </summary>
		public readonly static int[][] LANDFORMRESOURCES	= new int[][] {
			new int[] { 20, 14,  1, },				// 草原
			new int[] {  6,  3, 36, },				// 砂漠
			new int[] { 11, 10, 45, },				// 火山
			new int[] { -1, 22, -1, 24, 21, 13, 57, },	// 雷
			new int[] { 19, 17,  1, },				// 海
			new int[] { 20, 46,  1, },				// 沼地
			new int[] { 56, 37,  1, },				// 森
			new int[] { 20, 42,  1, 41, 44, },		// ジャングル
			new int[] { 20, 29,  1, },				// 基地
			new int[] { 53, 51, 49, 54, },			// 夜
		};


		/// <summary>
		/// 地形名称(草原)
		/// </summary>
		public readonly static string[]		LANDFORMNAMES	= new string[] {
			"草原", "砂漠",	"火山",	"電撃",
			"海",	"湿地", "森林",   "密林",
			"基地",	"深夜",
		};

		//-----------------------------------------------------------------
		// define

		/// <summary>
		/// メタルの識別子
		/// </summary>
		public const int	ID_METAL	= 60;

		/// <summary>
		/// タマゴの識別子
		/// </summary>
		public const int	ID_EGG		= 61;

		/// <summary>
		/// インゴットの識別子
		/// </summary>
		public const int	ID_INGOT	= 62;

		/// <summary>
		/// メダルの識別子
		/// </summary>
		public const int	ID_MEDAL	= 63;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AreaData() {
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src">srcファイルの文字列</param>
		public AreaData( string src ) {
			// The reference is shared by every AreaData and is fetched only once, on the first
			// construction that finds it unset.
			if( apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			Load( src );
		}

		/// <summary>
		/// ファイル読み込み
		/// </summary>
		/// <param name="src">srcファイルの文字列</param>
		public void Load( string src ) {
			// Fields are read in a fixed column order; inserting or removing a column shifts every
			// later field, and a short line throws on the first missing index.
			int	count = 0;
			string[] words = StringUtil.Split( src, "\t" );
			id_ = JInteger.ParseInt( words[count++] );
			number_ = JInteger.ParseInt( words[count++] );
			name_ = words[count++];
			type_ = JInteger.ParseInt( words[count++] );
			icon_ = JInteger.ParseInt( words[count++] );
			mark_ = JInteger.ParseInt( words[count++] );
			attributes_ = util.GetIntArray( words[count++] );
			baseLandform_ = JInteger.ParseInt( words[count++] );
			extLandform_ = util.GetInt2Array( words[count++] );
			stageLevel_ = util.GetIntArray( words[count++] );
			stageStamina_ = util.GetIntArray( words[count++] );
			stageDepartCost_ = util.GetIntArray( words[count++] );
			stageClearGold_ = util.GetIntArray( words[count++] );
			stageClearPoint_ = util.GetIntArray( words[count++] );
			creatures_ = util.GetInt2Array( words[count++] );
			guerrillaDay_ = util.GetIntArray( words[count++] );
			guerrillaTime_ = JInteger.ParseInt( words[count++] );
			// Exactly three random event tables are read, one per colour from RANDOMEVENT_BLUE to
			// RANDOMEVENT_RED, so the source line must carry three consecutive columns for them.
			randomEvents_ = new int[3][][];
			for( int i = 0; i < randomEvents_.Length; i++ ) {
				randomEvents_[i] = util.GetInt2Array( words[count++] );
			}
			data_ = util.GetInt2Array( words[count++] );
			timing_ = JInteger.ParseInt( words[count++] );
			termsScript_ = EventData.ReadScript( words[count++] );
			findsScript_ = EventData.ReadScript( words[count++] );
			clearScript_ = EventData.ReadScript( words[count++] );
			explain_ = words[count++];
			flag_ = JInteger.ParseInt( words[count++] );

			// クリーチャーデータへの補間処理
			for( int i = 0; i < creatures_.Length; i++) {
				int[]	param	= creatures_[i];
				// If a row has four or fewer columns, end is zero or negative and both fill passes
				// do nothing.
				int	end	= param.Length - 4;	// ４つめ以降の要素
				// Leading gaps become 0 so the creature does not appear before its first given
				// ratio; the pass stops at the first real value.
				for( int j = 0; j < end; j++) {
					count = 4 + j;
					if( param[count] == -1) {
						param[count] = 0;
					} else {
						break;	// 前方の補間終了
					}
				}

				int	before	= -1;
				int	beforeVal	= -1;
				// Remaining gaps take the nearest value on one side, or an eased value between the
				// two neighbours. For example, with ratios 10, -1, -1, 40 the middle slots are
				// eased over a span of 3 at steps 1 and 2.
				for( int j = 0; j < end; j++) {
					count = 4 + j;
					if( param[count] == -1) {
						int	after		= -1;
						int	afterVal	= -1;
						for( int k = j + 1; k < end; k++) {
							// Here k is already an offset into the ratios, so it is shifted by 4
							// to index the row.
							if( param[4 + k] != -1) {
								after = k;
								afterVal	= param[4 + k];
								break;
							}
						}
						int	value	= 0;
						if( before == -1) {
							if( after == -1) {
								value	= 0;
							} else {
								value	= afterVal;
							}
						} else {
							if( after == -1) {
								value	= beforeVal;
							} else {
								value	= Graph.Easing( beforeVal, afterVal, after - before, j - before, 0 );
							}
						}
						param[count] = value;
					}
					// The previous slot is recorded after any fill, so the next gap eases from the
					// filled value.
					before	= j;
					beforeVal	= param[count];
				}
			}
		}

		/// <summary>
		/// 各種状態変数を有効にする
		/// </summary>
		///<parameter>
		///	<param name="state">state_に登録する値</param>
		///</parameter>
		public void ChangeState( int state) {
			// Only the change from not appeared to found unlocks the first stage; finding an area
			// that has already appeared, or an area whose first slot is -1, leaves the stages
			// alone.
			if( !IsAppear() && state == STATE_FOUND && stages_.Length > 0 &&  stages_[0] != -1) {
				StageData	stageData	= apdat_.stageData_[stages_[0]];
				stageData.ChangeState( StageData.STATE_UNCLEAR);
			}
			// The state is stored after the stage unlock check, because that check reads the old
			// state through IsAppear.
			state_ = state;
		}

		/// <summary>
		/// ゲーム初期化
		/// </summary>
		public override void NewGame() {
			state_ = STATE_UNFOUND;
			time_ = -1;

			//-------------------------------------------------------------

			Vector	stages	= new Vector();
			// The stages are gathered in stageData_ order, and that order sets each stage's
			// stageNo_ within the area.
			for( int i = 0; i < apdat_.stageData_.Length; i++) {
				StageData	stage	= apdat_.stageData_[i];
				if( stage != null) {
					if( stage.area_ == id_) {
						stages.AddElement( stage);
					}
				}
			}
			stages_ = new int[stages.Size()];
			for( int i = 0; i < stages.Size(); i++) {
				StageData	stage	= (StageData)stages.ElementAt( i);
				stages_[i] = stage.id_;
				stage.stageNo_ = i;
			}

			// Reset goes through ChangeState rather than a plain assignment, and the found state
			// comes second, so the first stage is unlocked when the area starts found.
			ChangeState(STATE_UNFOUND);

			if( Check( FLAG_INIT_FIND)) {
				ChangeState( STATE_FOUND );
			}
		}

		/// <summary>
		/// セーブデータの読み込み
		/// </summary>
		/// <param name="stream">入力ストリーム</param>
		public override void Deserialize( InputStream stream) {
			// The read order must match Serialize exactly. The state is stored as one signed byte,
			// so values must fit from -128 to 127.
			state_ = StreamUtil.ReadByte( stream);
			time_ = StreamUtil.ReadInt( stream);

			// Only challenge areas save their stage list, because their stages are built at run
			// time; other areas rebuild it in NewGame.
			if( IsChallenge()) {
				// The type is not saved, so type_ must already be loaded from data before this
				// runs, or the stream falls out of step.
				stages_ = StreamUtil.ReadArray<int[]>( stream, 4);
			}
			if( IsGuerrilla()) {
				guerrillaBeginTime_ = StreamUtil.ReadLong( stream);
			}
		}

		/// <summary>
		/// セーブデータの書き出し
		/// </summary>
		/// <param name="os">書き出しストリーム</param>
		public override void Serialize( OutputStream os) {
			StreamUtil.WriteByte( os, (sbyte)state_);
			StreamUtil.WriteInt( os, time_);

			if( IsChallenge()) {
				StreamUtil.WriteArray( os, stages_, 4);
			}
			if( IsGuerrilla()) {
				StreamUtil.WriteLong( os, guerrillaBeginTime_);
			}
		}

		/// <summary>
		/// クリアしたステージの数を返す
		/// </summary>
		/// <returns>クリアしたステージ数</returns>
		public int GetClearStageNum() {
			int count = 0;
			for( int i = 0; i < stages_.Length; i++ ) {
				if( apdat_.stageData_[stages_[i]].clearCnt_ > 0 ) {
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// 陸上海上の種別を返す
		/// </summary>
		/// <returns>陸上(0)／海上(1)</returns>
		public int GetLandArea() {
			if (baseLandform_ == LANDFORM_SEA) {
				return 1;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Returns the event timing read from the area data.
		/// </summary>
		public override int GetTiming() {
			return timing_;
		}

		/// <summary>
		/// Meeting the appearance condition finds the area at once, with popups allowed.
		/// </summary>
		public override bool CheckTerm() {
			bool	result	= apdat_.CheckTermScript( termsScript_);

			if( result) {
				Find();
			}

			return result;
		}

		/// <summary>
		/// 出現条件チェック
		/// </summary>
		/// <returns>条件が満たされた場合には、trueを返す</returns>
		public override bool CheckNotFind() {
			return (state_ == STATE_UNFOUND);
		}

		/// <summary>
		/// 領域を発見させる
		/// </summary>
		public void Find() {
			Find( true);
		}

		/// <summary>
		/// 領域を発見させる
		/// </summary>
		/// <param name="popup">ダイアログ発生を許可します</param>
		public void Find( bool popup) {
			// For a challenge area that has no stages yet, the first random stage is built as soon
			// as the area is found.
			ChangeState( STATE_FOUND);
			apdat_.ExecuteScript( findsScript_, popup, name_, null, 0);

			if( type_ == TYPE_CHALLENGE) {
				if ( stages_.Length == 0) {
					apdat_.challengeArea_.MakeChallengeStage( 0);
				}
			}
		}

		/// <summary>
		/// 領域に関連付く都市を返す
		/// </summary>
		/// <returns>都市データを返す</returns>
		public TownData GetTown() {
			for( int i = 0; i < apdat_.townData_.Length; i++ ) {
				if( apdat_.townData_[i] != null && apdat_.townData_[i].field_ == id_ ) {
					return apdat_.townData_[i];
				}
			}
			return null;
		}

		/// <summary>
		/// 新規発見ステージがある土偶でしょうか？
		/// </summary>
		/// <returns>条件に合致した場合はtrue</returns>
		public bool IsNew() {
			for( int i = 0; i < stages_.Length; i++) {
				StageData	sdat	= (StageData)apdat_.stageData_[stages_[i]];
				if( sdat != null && sdat.state_ == StageData.STATE_UNCLEAR && sdat.new_) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 得意属性を返す
		/// </summary>
		/// <returns>属性番号</returns>
		public int GetAttribute() {
			// Returns -1 when the area has no good attributes, and otherwise one of them chosen at
			// random.
			if (attributes_.Length == 0) {
				return -1;
			}
			return attributes_[util.Random(attributes_.Length)];
		}

		/// <summary>
		/// 挑まれ土偶のステージを作成する
		/// </summary>
		/// <param name="stage">次のステージ</param>
		public void MakeChallengeStage(int stage) {
			// 入れ替わり
			for( int i = 0; i < stage - 1; i++) {
				if( stages_[i] != -1 && apdat_.stageData_[ stages_[i]].state_ != StageData.STATE_INVISIBLE) {	// 隠しステージでない
					apdat_.stageData_[ stages_[i]].ChangeState( StageData.STATE_INVISIBLE);
				}
			}

			// 新規ステージ作成
			util.Randomize( stage);
			try {
				// Each row gives the stage from which this landform can be used, and its
				// topography. The row index is the landform number passed to MakeChallenge.
				int[][]	landforms	= new int[][]{
					new int[]{ 0, AppData.TOPOGRAPHY_NORMAL},
					new int[]{ 1, AppData.TOPOGRAPHY_NORMAL},
					new int[]{ 1, AppData.TOPOGRAPHY_NORMAL},
					new int[]{ 1, AppData.TOPOGRAPHY_NORMAL},
					new int[]{ 1, AppData.TOPOGRAPHY_STRAIGHT},
					new int[]{ 1, AppData.TOPOGRAPHY_NORMAL},
					new int[]{ 1, AppData.TOPOGRAPHY_NORMAL},
					new int[]{ 1, AppData.TOPOGRAPHY_CURVE},
					new int[]{ 4, AppData.TOPOGRAPHY_STRAIGHT},
					new int[]{ 4, AppData.TOPOGRAPHY_NORMAL},
				};
				System.Collections.Generic.List<int>	valids	= new System.Collections.Generic.List<int>();
				for( int i = 0; i < landforms.Length; i++) {
					if( landforms[i][0] <= stage) {
						valids.Add( i);
					}
				}

				int	landform	= -1;
				// The chosen landform may not repeat any of the previous noHitStage stages. For
				// example, with 10 valid landforms it must differ from the last 4. This loop has
				// no retry limit.
				int	noHitStage	= 1 + valids.Count / 3;
				while( true) {
					int	idx = util.Random( valids.Count);
					landform = valids[idx];
					bool	result	= true;
					for( int i = 0; i < noHitStage; i++) {
						idx = stage - 1 - i;
						if( 0 <= idx && idx < stages_.Length && stages_[idx] != -1) {
							if( apdat_.stageData_[stages_[idx]].chalLandform_ == landform) {
								result = false;
							}
						}
					}
					if( result) {
						break;
					}
				}

				StageData	rockman	= new StageData();
				rockman.MakeChallenge( stage, landform, landforms[landform][1]);
				rockman.ChangeState( StageData.STATE_UNCLEAR);

				// stageData_ and stages_ grow to fit the new id and stageNo; existing entries are
				// copied into the larger array.
				if( rockman.id_ >= apdat_.stageData_.Length ) {
					StageData[]	buf = new StageData[rockman.id_ + 1];
					System.Array.Copy( apdat_.stageData_, 0, buf, 0, apdat_.stageData_.Length );
					apdat_.stageData_ = buf;
				}

				apdat_.stageData_[rockman.id_] = rockman;

				if( rockman.stageNo_ >= stages_.Length) {
					int[]	stages	= new int[rockman.stageNo_ + 1];
					System.Array.Copy( stages_, 0, stages, 0, stages_.Length);
					stages_ = stages;
				}
				stages_[rockman.stageNo_] = rockman.id_;
			}
			finally {
				util.Randomize( JSystem.CurrentTimeMillis());
			}
		}

		/// <summary>
		/// 挑まれ土偶か否かを返す
		/// </summary>
		/// <returns>挑まれ土偶である</returns>
		public bool IsChallenge() {
			return type_ == TYPE_CHALLENGE;
		}

		/// <summary>
		/// ゲリライベント土偶であるかを返す
		/// </summary>
		/// <returns></returns>
		public bool IsGuerrilla()
		{
			return type_ == TYPE_GUERRILLA;
		}

		/// <summary>
		/// 領域が発見されているか
		/// </summary>
		/// <returns>発見されている場合にはtrue</returns>
		public bool IsAppear() {
			return state_ == STATE_FOUND || state_ == STATE_CLEAR;
		}
	} // END OF CLASS
} // END OF NAMESPACE
