/*
 * Wraps one fighter as a unit on the field or in battle, with a second, separately built token
 * fighter used for drawing, and both point back at the unit. Init(type, fighter) builds that
 * token, fits its scale to a battle cell, copies the fighter's shape data into it and sets
 * per-skill use counts; Init(area, group) makes a dummy without a fighter, for which IsExistFront
 * and IsExistField return false. Other members handle speech bubbles, mapping between formation
 * index and grid position, gauge speed, experience on defeat and full recovery. GameObject is an
 * abstract base holding a float position and height, with a copying constructor.
 */
namespace game.field {
	using System ;

	using kairo ;

	using java.util ;

	using form ;
	using data ;

	using main ;
	using field ;

	using form ;
	using main ;
	using Object = System.Object;

	/// <summary>
	/// フィールド上に出現するユニット単体のデータ
	/// 自軍やターゲットに破壊された陸上製造物などもこのクラスになる
	/// </summary>
	public class FieldUnit {
		public const int TYPE_MEMBER   = 0 ;	//メンバー
		public const int TYPE_CONSORT  = 1 ;	//妖精
		public const int TYPE_ENEMY    = 2 ;	//援軍・敵軍
		public const int TYPE_DUMMY    = 3 ;	//戦闘時キャラ
		public const int TYPE_OTHER    = 4 ;	//援護
		public const int TYPE_BATTLESHIP = TYPE_ENEMY ;	//撃破される側
		public const int GROUP_PLAYER = FieldGroup.TYPE_MY ;
		public const int GROUP_ENEMY  = FieldGroup.TYPE_ENEMY ;

		public int type_ ;				//ユニットタイプ

		public Viewport view_ ;
		public FieldGroup group_ ;
		public Fighter fighter_ ;		//本体
		public Fighter token_ ;			//動画用トークン

		public int[] battleMapRect_ = new int[4] ;	//描画時のコンテキスト取得

		public int area_ ;				//戦闘範囲($mon-area_)
		public int frame_ ;				//汎用フレーム
		public int cycle_ ;				//汎用リモコン数値
		public bool skipTurn_ ;			//行動スキップフラグ状況用

		public int battleTokenScale_ ;	//戦闘トークン拡大率
		public int index_ ;				//隊列彼位置
		public bool rear_ ;				//後詰めかどうか
		public bool importantReinforce_ ;	//ボス戦などで出撃させる援軍では1とする

		public int acquireExp_ ;		//取得経験値
		public bool isDroppedItem_ ;		//ドロップアイテムがあるかどうか
		public bool isDroppedRare_ ;		//レアドロップがあるかどうか

		/// <summary>
		/// Upper bound for activeGauge_; Recovery resets the gauge to 0.
		/// </summary>
		public const int ACTIVE_GAUGE_MAX = 10000 ;
		public int activeGauge_ ;		//行動ゲージ
		public int turnOrder_ ;			//行動回数
		public int turnCount_ ;			//総積算行動回数
		public int accumulatedDamage_;	//累計ダメージ
		public int[] skillUseNum_ ;		//残り回数[skill id]

		//台詞吹き出し
		public const int FUKIPOS_FIGHTER   = 0 ;	//戦闘用トークンの上
		public const int FUKIPOS_STATUSBOX = 1 ;	//ステータスボックスの下
		public int fukidashiPosition_ ;				//描画位置タイプ
		public int fukidashiTime_ ;					//残り時間
		public int fukidashiTimeMax_ ;				//全表示時間
		public int fukidashiNo_ ;					//$map-smilenum_

		//戦績記録する場合はこちら
		public const int RECORD_HIT     = 0 ;		//命中回数(敵の攻撃を受けた回数)
		public const int RECORD_MISS    = 1 ;		//回避回数(敵の攻撃を避けた回数)
		public const int RECORD_CRITICAL= 2 ;		//急所回数(敵の攻撃を受けて急所に当たった回数)
		public const int RECORD_DEFENSE = 3 ;		//防御回数
		public const int RECORD_EVADE   = 4 ;		//避け回数
		public const int RECORD_TURN    = 5 ;		//先制回数
		public const int RECORD_FALL    = 6 ;		//撃墜回数
		public const int RECORD_DAMAGE  = 7 ;		//与ダメージ
		public const int RECORD_DEFEAT  = 8 ;		//撃破回数
		public const int RECORD_END     = 9 ;
		public const int REC_INDEX_HIT_COUNT      = RECORD_HIT ;
		public const int REC_INDEX_CRITICAL_COUNT = RECORD_CRITICAL ;
		public const int REC_INDEX_GIVE_DAMAGE    = RECORD_DAMAGE ;
		public const int REC_INDEX_DAMAGE_COUNT   = RECORD_DEFENSE ;
		/// <summary>
		/// One counter per RECORD_ index, RECORD_END in all, cleared by Init.
		/// </summary>
		public int[] records_ = new int[9] ;


		/// <summary>
		/// 空のユニット
		/// </summary>
		public FieldUnit() {}

		//ユニットの生成 $mon-mkfighter_
		public void Init( int type, Fighter fighter ) {
			AppData appData = AppData.GetInstance() ;
			type_ = type ;
			fighter_ = fighter ;
			area_ = fighter_.GetArea() ;
			battleTokenScale_ = 100 ;
			Util.ArrayInit( records_, 0 ) ;

			//トークンを作る
			token_ = new Fighter() ;
			if ( fighter_.airplane_ != null ) {
				// The token is built from the airplane or, failing that, the creature, using the
				// fighter's level and flying state.
				token_.Init( 3, fighter_.airplane_, 1, fighter_.pilot_, 0, 100, 50, true, 0 ) ;
			}
			else if ( fighter_.creature_ != null ) {
				token_.Init( 3, fighter_.creature_, fighter_.GetLevel(), 50, fighter_.IsFlying(), 1 ) ;
			}
			token_.SetArea( fighter_.area_ ) ;
			token_.interpolation_ = true ;
			token_.token_ = true ;
			token_.SetPosition( 0, 0, 0 ) ;
			token_.propeller_ = 0 ;
			//大きく見えるものは縮小する
			int MAX_TOKEN_SIZE = form.BattleForm.CELL_W - 4 ;
			int[] tokenRect = token_.GetRenderRect();
			if ( tokenRect[2] > MAX_TOKEN_SIZE ) {
				// Wide tokens shrink: the width is scaled back to 100 percent, then the scale is
				// set so the width equals MAX_TOKEN_SIZE; e.g. with a maximum of 36, a width of 72
				// at scale 100 gives scale 50.
				token_.scale_ = MAX_TOKEN_SIZE * 100 / ( tokenRect[2] * 100 / token_.scale_ ) ;
			}
			//描画速度の軽減のため、しっぽも追加
			for ( int i = 0 ; i < fighter.shapeParts_.Length ; i ++ ) {
				for ( int j = 0 ; j < fighter.shapeParts_[i].Length ; j ++ ) {
					// Copies the shape entries already loaded for the fighter, so the token reuses
					// them.
					token_.shapeParts_[i][j] = fighter.shapeParts_[i][j] ;
					token_.shapeFrame_[i][j] = fighter.shapeFrame_[i][j] ;
					token_.shapeLoaded_[i][j] = fighter.shapeLoaded_[i][j] ;
					token_.shapeReload_[i][j] = fighter.shapeReload_[i][j] ;
				}
			}
			//関連付け
			fighter.unit_ = this ;
			token_.unit_ = this ;
			//能力使用回数の設定
			skillUseNum_ = new int[appData.skillData_.Length] ;
			// Skills stay at -1 unless the pilot has them at level 1 or more and their
			// countsMax_[0] is positive.
			Util.ArrayInit( skillUseNum_, -1 ) ;
			if ( fighter.pilot_ != null ) {
				Character chara = fighter.pilot_ ;
				for ( int i = 0 ; i < chara.skillLevel_.Length ; i ++ ) {
					if ( chara.skillLevel_[i] <= 0 ) {
						continue ;
					}
					SkillData skill = appData.skillData_[i] ;
					if ( skill.countsMax_[0] > 0 ) {
						skillUseNum_[i] = skill.GetCountMax( fighter_ ) ;
					}
				}
			}
			//台詞表示の初期化
			InitFukidashi() ;
		}

		//ユニットの生成(その他のオブジェクト) $mon-mkfighter_
		public void Init( int area, FieldGroup group ) {
			//初期化
			type_ = TYPE_DUMMY ;
			// Dummy units have no fighter or token, so methods that dereference fighter_ or token_
			// only apply to units built by the other Init.
			area_ = area ;
			group_ = group ;
			battleTokenScale_ = 100 ;

			//台詞表示
			InitFukidashi() ;
		}

		//チーム番号を取得する
		public int GetGroupType() {
			if ( group_ == null ) {
				// A unit without a group counts as the player side.
				return FieldGroup.TYPE_MY ;
			}
			return group_.type_ ;
		}

		//倒したときの経験値を取得する
		public int GetAcquireExp() {
			// Creatures use their own drop value by level; others return GetValueFromRank(9,
			// percent * 3, level) / 2, so the second argument is 6, or 9 for a type 3 pilot, and a
			// missing pilot counts as level 1.
			CreatureData creature = fighter_.creature_ ;
			if ( creature != null ) {
				return creature.GetDropExp( fighter_.GetLevel() ) ;
			}
			int level = 1 ;
			int percent = 2 ;
			if ( fighter_.pilot_ != null ) {
				Character chara = fighter_.pilot_ ;
				level = chara.level_ ;
				if ( chara.type_ == 3 ) {
					percent = 3 ;
				}
			}
			return data.CreatureData.GetValueFromRank( 9, percent * 3, level ) / 2 ;
		}

		//ボックスを取得する
		public StatusBox GetStatusBox() {
			AppData appData = AppData.GetInstance() ;
			// Returns the first status box bound to this unit, or null.
			for ( int i = 0 ; i < appData.statusBox_.Length ; i ++ ) {
				if ( appData.statusBox_[i].unit_ == this ) {
					return appData.statusBox_[i] ;
				}
			}
			return null ;
		}

		//行動ゲージ速度を求める(速度補正をふりかけた数値にする)
		public int GetActiveGaugeSpeed() {
			int speed = fighter_.GetStatus( 3 ) ;
			int mainSpeed = AppData.GetInstance().field_.turnBaseSpeed_ ;
			if ( mainSpeed < speed ) {
				// Compresses speed toward turnBaseSpeed_: above it the excess halves while the
				// base doubles, below it the shortfall halves while the base halves, until they
				// cross; e.g. speed 300 with base 100 becomes 200 and returns 210, speed 50 with
				// base 100 becomes 75 and returns 85.
				for ( ; mainSpeed < speed ; speed = mainSpeed + ( speed - mainSpeed ) / 2, mainSpeed = mainSpeed * 200 / 100 ) {}
			} else {
				for ( ; speed < mainSpeed ; speed = mainSpeed - ( mainSpeed - speed ) / 2, mainSpeed = mainSpeed * 50 / 100 ) {}
			}
			return 10 + speed ;
		}

		//名前を返す
		public string GetName() {
			return ( fighter_.GetName() ) ;
		}
		//P付き名前
		public string GetNameP() {
			return ( fighter_.GetNameP() ) ;
		}
		//役職付き名前を返す
		public string GetNameLong() {
			return ( fighter_.GetNameLong() ) ;
		}

		//送れて座標が変わったファイター情報を更新しておく
		public void Ready() {
			token_.Ready() ;
			fighter_.Ready() ;
		}

		//勢力中の正規ファイターかどうか
		public bool IsExistFront() {
			if ( fighter_ == null ) {
				return false ;
			}
			return fighter_.IsExistFront() ;
		}

		//戦場に出現中か
		public bool IsExistField() {
			if ( fighter_ == null ) {
				return false ;
			}
			return fighter_.IsExistField() ;
		}

		//味方ユニットかどうか
		public bool IsCompanion() {
			// A companion is a player-group pilot not listed in appData.members_; group_ must be
			// set for units with a pilot.
			if ( fighter_ == null || fighter_.pilot_ == null || group_.type_ != FieldGroup.TYPE_MY ) {
				return false ;
			}
			Character chara = fighter_.pilot_ ;
			AppData appData = AppData.GetInstance() ;
			if ( appData.members_.Contains( chara ) ) {
				return false ;
			}
			return true ;
		}

		//メンバー候補 $main-iskaityu_
		public bool IsEscort() {
			return fighter_.escort_ ;
		}

		//リーダーユニットかどうか
		public bool IsLeader() {
			FieldUnit leader = group_.GetLeader() ;
			// A unit sharing the leader's creature also counts as leader.
			if ( leader == this || ( leader != null && leader.fighter_.creature_ != null && leader.fighter_.creature_ == fighter_.creature_ ) ) {
				return true ;
			}
			return false ;
		}

		//話者リストのクリア
		public void InitFukidashi() {
			fukidashiTime_ = 0 ;
			fukidashiTimeMax_ = 0 ;
			fukidashiNo_ = - 1 ;
		}

		//話者追加
		public void SetFukidashi( int id ) {
			// Default display time of 30 updates.
			SetFukidashi( id, 30 ) ;
		}

		//話者追加
		public void SetFukidashi( int id, int time ) {
			fukidashiTime_ = 0 ;
			fukidashiTimeMax_ = time ;
			fukidashiNo_ = id ;
			// Player-side bubbles move to the status box on the field form, and in battle too
			// unless the battle state_ is 5 or this unit is the active one.
			fukidashiPosition_ = FUKIPOS_FIGHTER ;
			//味方キャラ関連は強制的にステータスボックス
			if ( GetGroupType() == FieldGroup.TYPE_MY ) {
				//フィールド上にいる場合(出撃中は味方でも自分の近く)
				AppData appData = AppData.GetInstance() ;
				FormManager form = FormManager.GetInstance() ;
				bririlin.unity.form.FormBase baseForm = form.GetForm( 0 ) ;
				if ( baseForm == appData.frmField_ ) {
					fukidashiPosition_ = FUKIPOS_STATUSBOX ;
				} else if ( baseForm == appData.frmBattle_ ) {
					//戦闘中でも状態によっては
					int stateId = appData.frmBattle_.state_ ;
					if ( stateId != 5 && appData.frmBattle_.activeUnit_ != this ) {
						fukidashiPosition_ = FUKIPOS_STATUSBOX ;
					}
				}
			}
		}

		//更新
		public void UpdateFukidashi() {
			if ( fukidashiNo_ == -1 ) {
				return ;
			}
			//時間経過でダメに
			fukidashiTime_ ++ ;
			// A bubble set with time 30 is cleared on the 30th update, returning fukidashiNo_ to
			// -1.
			if ( fukidashiTime_ >= fukidashiTimeMax_ ) {
				//削除
				fukidashiNo_ = -1 ;
			}
		}

		//隊列を配列の座標に変更する
		public int GetXIndex() {
			return ( GetXIndex( GetGroupType(), index_ ) ) ;
		}
		public int GetYIndex() {
			return ( GetYIndex( GetGroupType(), index_ ) ) ;
		}
		public static int GetXIndex( int groupType, int index ) {
			// Enemy groups fill columns first and others rows first; e.g. index 2 is (1,0) for an
			// enemy and (0,1) for a player. GetIndexFromXY inverts both mappings.
			return ( groupType == FieldGroup.TYPE_ENEMY ) ? index / 2 : index % 2 ;
		}
		public static int GetYIndex( int groupType, int index ) {
			return ( groupType == FieldGroup.TYPE_ENEMY ) ? index % 2 : index / 2 ;
		}
		//配置から隊列に変える
		public static int GetIndexFromXY( int groupType, int xi, int yi ) {
			return ( groupType == FieldGroup.TYPE_ENEMY ) ? xi * 2 + yi : xi + yi * 2 ;
		}

		//限界まで回復させる
		public void Recovery() {
			// Requires fighter_.airplane_; statuses 0 and 1 are refilled to the fighter's maxima
			// on both fighter and token.
			fighter_.status_[0] = token_.status_[0] = fighter_.statusMax_[0] ;
			fighter_.status_[1] = token_.status_[1] = fighter_.statusMax_[1] ;
			fighter_.airplane_.durability_ = fighter_.airplane_.GetDurabilityMax( true ) ;
			// An airplane in state 1 is put back to state 0.
			if ( fighter_.airplane_.state_ == 1 ) {
				fighter_.airplane_.ChangeState( 0 ) ;
			}
			fighter_.pilotVisible_ = token_.pilotVisible_ = true ;
			fighter_.visible_ = token_.visible_ = true ;
			fighter_.alpha_ = token_.alpha_ = 255 ;
			// Only the parts in parts_[1] get their use count refilled.
			Parts[] bodyParts = fighter_.airplane_.parts_[1] ;
			for ( int i = 0 ; i < bodyParts.Length ; i ++ ) {
				if ( bodyParts[i] != null ) {
					bodyParts[i].useNum_ = bodyParts[i].GetUseMax() ;
				}
			}
			fighter_.ChangeState( 0 ) ;
			token_.ChangeState( 0 ) ;
			activeGauge_ = 0 ;
		}
	}

	/// <summary>
	/// フィールド,戦闘場所に存在する可能性のある全ゲームオブジェクト
	/// 位置計算などの基本的な部分
	/// </summary>
	public abstract class GameObject {
		public float x_, y_ ;				//現在の座標
		public float h_ ;					//3D高さ
		public float baseH_ ;				//基礎の高さ

		//オブジェクトを返す
		abstract public Viewport GetViewport() ;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GameObject() {}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GameObject( GameObject copy ) {
			//コピー
			this.x_ = copy.x_ ;
			// Copies the four position fields and nothing else.
			this.y_ = copy.y_ ;
			this.h_ = copy.h_ ;
			this.baseH_ = copy.baseH_ ;
		}
	}
}
