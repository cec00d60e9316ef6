/*
 * Models one cell of a field map: its grid indices and position, route and land type, the event
 * placed on it, and the group, unit, quest or dropped item it holds. Event ids inside the
 * EVENTFLAGS table take their behaviour bits from it, while ids of 100 and above index
 * AppData.mapEventData_ at id minus 100 and depend on that entry's state. GetEventId is where a
 * field-wide overwrite id can replace the stored id; GetCellFrame, CheckForceStop and
 * CheckEventFlag read through it, while CheckSurprise and ExecuteScript also read eventId_
 * directly. blind_ starts at 100 and is lowered by Open, which also marks the chip in the stage's
 * visible-chip table and activates a waiting map event.
 */
namespace game.field {
	using java.util ;

	using kairo ;

	using bririlin.unity.util ;

	using data ;

	using form ;
	using main ;

	using bririlin.unity.form ;

	using field ;

	using main ;



	/// <summary>
	/// チップのクラス。
	/// 基本データ,パネル点灯処理を受け持つ
	/// </summary>
	public class FieldChip {
		//イベントタイプ
		public const int EVENT_ENEMY = 0 ;
		public const int EVENT_BOSS  = 1 ;
		public const int EVENT_GOAL  = 2 ;
		public const int EVENT_START = 3 ;
		public const int EVENT_RED   = 4 ;
		public const int EVENT_YELLOW = 5 ;
		public const int EVENT_BLUE  = 6 ;
		public const int EVENT_TOWN  = 7 ;
		public const int EVENT_DROP  = 8 ;
		public const int EVENT_RESCUE  = 9 ;

		/// <summary>
		/// Indexed by event id, so entry n holds the flag bits for event constant n; the EVENTFLAG_
		/// values are const, so declaring them further down does not matter.
		/// </summary>
		public static readonly int[] EVENTFLAGS = new int[]{
			EVENTFLAG_SURPRISE | EVENTFLAG_RADAR | EVENTFLAG_ERASE,
			EVENTFLAG_SURPRISE | EVENTFLAG_ERASE | EVENTFLAG_STOP | EVENTFLAG_VISIBLE | EVENTFLAG_RADAR,
			EVENTFLAG_ERASE | EVENTFLAG_STOP  | EVENTFLAG_VISIBLE,
			0,
			EVENTFLAG_ERASE | EVENTFLAG_OVERWRITE,
			EVENTFLAG_ERASE | EVENTFLAG_OVERWRITE,
			EVENTFLAG_ERASE | EVENTFLAG_OVERWRITE,
			EVENTFLAG_SURPRISE | EVENTFLAG_VISIBLE | EVENTFLAG_RADAR,
			EVENTFLAG_SURPRISE | EVENTFLAG_RADAR | EVENTFLAG_ERASE,
			0,
			EVENTFLAG_SURPRISE | EVENTFLAG_RADAR | EVENTFLAG_ERASE,
		} ;


		//
		//チップイベントフラグ
		//
		public const int EVENTFLAG_VISIBLE   = 0x0001 ;		//初期状態で見えるか
		public const int EVENTFLAG_ERASE     = 0x0002 ;		//消去可能か
		public const int EVENTFLAG_STOP      = 0x0004 ;		//強制停止するか
		public const int EVENTFLAG_RADAR     = 0x0008 ;		//レーダーに表示するか
		public const int EVENTFLAG_SURPRISE  = 0x0010 ;		//奇襲が発生するか
		public const int EVENTFLAG_OVERWRITE = 0x0020 ;		//強制イベントで上書きできるかどうか

		public const int XSTEP_X = 30 ;
		public const int XSTEP_Y = 0 ;
		public const int YSTEP_X = -8 ;
		public const int YSTEP_Y = 16 ;

		internal Field field_ ;			//親
		public int x_, y_ ;
		public int xi_, yi_ ;
		public int[] src_ ;				//image_用のデータ
		public int land_, route_ ;		//ルート種類,パネルセットid
		public int eventId_, reservedEventId_ ;//ラストのチップに加える、持っているイベントId
		public int frame_ ;				//パネル用のフレーム
		public int blind_;				//新規で見えるようになった($map-getwide_)
		public FieldGroup group_ ;		//内包するグループ
		public FieldUnit charaUnit_ ;	//内包するキャラユニット
		public bool landBack_ ;			//ルートの位置に陸地を表示するかどうか
		public Quest quest_ ;			//イベントで発生したクエスト
		public DataPack fieldDropItem_ ;	//フィールド上に落ちているデータ
		public int[] link_ ;			//強制戦闘での関連クエスト
		public bool overwritable_;  	//上書き可能かどうか

		/// <summary>
		/// 生成
		/// </summary>
		public FieldChip( Field field, int xi, int yi ) {
			//初期化
			field_ = field ;
			xi_ = xi ;
			yi_ = yi ;
			land_ = -1 ;
			route_ = -1 ;
			eventId_ = -1 ;
			reservedEventId_ = -1 ;
			link_ = new int[0] ;
			int[] pos = Field.GetCellPosition( xi, yi ) ;
			x_ = pos[0] ;
			y_ = pos[1] ;
			blind_ = 100 ;
			overwritable_ = true ;
		}

		//つなぎ目ならtrue
		public bool IsWay() {
			// route_ of 0 or 1 is a connecting way and 2 or more is a cell; the initial -1 is
			// neither.
			return ( ( 0 <= route_ && route_ <= 1 ) ) ;
		}

		//記載ありチップならtrue
		public bool IsCell() {
			return ( route_ >= 2 ) ;
		}

		//記載チップならパネルフレームを返す。記載なしならば-1
		public int GetCellFrame() {
			if ( !IsCell() ) {
				return -1 ;
			}
			// Reads through GetEventId, so an overwrite id also changes the frame; e.g. a stored
			// EVENT_RED with no overwrite gives 2, EVENT_BLUE gives 1, and an empty or map-event
			// chip gives 0.
			int chipDataId = GetEventId() ;
			if ( chipDataId == -1 || chipDataId >= 100 ) {
				return 0 ;	//消去 or 中身のあるイベントは表示
			}
			else if ( chipDataId == EVENT_RED ) {
				return 2 ;
			}
			else if ( chipDataId == EVENT_YELLOW ) {
				return 3 ;
			}
			else if ( chipDataId == EVENT_BLUE ) {
				return 1 ;
			}
			return 0 ;
		}

		//停止イベントの有無
		public bool CheckForceStop() {
			//イベント
			int eventId = GetEventId() ;
			if ( eventId < 100 ) {
				if ( eventId == EVENT_ENEMY || eventId == EVENT_BOSS ) {
					if ( group_ != null ) {
						return true ;
					}
				}
				if ( eventId == EVENT_GOAL ) {
					return true ;
				}
				return false ;
			}
			//強制発生イベント
			AppData appData = AppData.GetInstance() ;
			data.MapEventData eventData = appData.mapEventData_[eventId - 100] ;
			if ( eventData.state_ != 2 && eventData.Check( 8 ) ) {
				return true ;
			}
			return false ;
		}

		//奇襲イベントの有無
		public bool CheckSurprise() {
			// The table-based surprise applies only to a chip that has never been opened, with
			// blind_ still at 100.
			if ( blind_ == 100 && CheckEventFlag( EVENTFLAG_SURPRISE ) ) {
				return true ;
			}
			if ( eventId_ >= 100 ) {
				//強制発生イベント
				AppData appData = AppData.GetInstance() ;
				data.MapEventData eventData = appData.mapEventData_[eventId_ - 100] ;
				if ( eventData.state_ != 2 ) {
					if ( eventData.Check( 8 ) ) {
						return true ;
					}
					// When Check(8) is false, an active map event still surprises on a chip that
					// has never been opened.
					return blind_ == 100 ;
				}
			}
			//フィールド上放置アイテム
			if ( blind_ == 0 ) {
				return false ;	//見えないところには存在しない
			}
			// Dropped items count only on chips whose blind_ is not 0, and only when opt_[4]
			// equals 1.
			if ( fieldDropItem_ != null && fieldDropItem_.opt_[4] == 1 ) {
				return true ;
			}
			return false ;
		}

		//スクリプトの実行
		public FormBase ExecuteScript( int[][] script ) {
			// Speaker choices run in order and later ones win: the group's main unit, then the map
			// event's character, then the town character, each also writing an id to save_.ints[6]
			// (creature ids plus 10000).
			AppData appData = AppData.GetInstance() ;
			string npcName = null ;

			//グループによって設定
			if ( group_ != null ) {
				FieldUnit leader = group_.GetMainUnit() ;
				if ( leader != null ) {
					CreatureData creature = leader.fighter_.creature_ ;
					npcName = creature.name_ ;
					appData.save_.ints[6] = 10000 + creature.id_ ;
				}
			}
			//強制イベントによって設定
			if ( eventId_ >= 100 ) {
				data.MapEventData ed = appData.mapEventData_[eventId_ - 100] ;
				if ( ed.chara_ != -1 ) {
					Character chara = appData.characters_[ed.chara_] ;
					npcName = chara.name_ ;
					appData.save_.ints[6] = chara.id_ ;
				}
			}
			//街の場合は、街のキャラクターを話者にする。
			if ( eventId_ == EVENT_TOWN ) {
				Character chara = appData.characters_[field_.GetTown().chara_] ;
				npcName = chara.name_ ;
				appData.save_.ints[6] = chara.id_ ;
			}
			return AppData.GetInstance().ExecuteScript( script, true, npcName, null, 0 ) ;
		}

		//最初の表示(ただしインデックスの指定は1回のみ有効)
		public void Open() {
			Open( false ) ;
		}

		//最初の表示(ただしインデックスの指定は1回のみ有効)
		public void Open( bool skip ) {
			// The drop from 100 to 99 happens only on the first call, so later calls leave blind_
			// alone; skip then forces it to 0.
			if ( blind_ == 100 ) {
				blind_ = 99 ;
			}
			if ( skip ) {
				blind_ = 0 ;
			}
			//描画場所の設定
			if ( src_ != null ) {
				AppData appData = AppData.GetInstance() ;
				if ( IsCell() ) {
					// src_[1] is the row and src_[0] the column of visibleMapChips_; cells are
					// marked 2 and ways 1.
					appData.field_.stage_.visibleMapChips_[src_[1]][src_[0]] = 2 ;
				}
				else {
					appData.field_.stage_.visibleMapChips_[src_[1]][src_[0]] = 1;
				}
			}
			//強制発生イベントを有効にする
			if ( eventId_ >= 100 ) {
				AppData appData = AppData.GetInstance() ;
				data.MapEventData ed = appData.mapEventData_[eventId_ - 100] ;
				// Only a map event in state 0 is moved to state 1, so reopening does not reset
				// events already past it.
				if ( ed.state_ == 0 ) {
					ed.ChangeState( 1 ) ;
				}
			}
		}

		//イベントフラグチェック
		static bool[] getTreasureRatio_tmp = new bool[4] ;
		public bool CheckEventFlag( int flag ) {
			int eventId = GetEventId() ;
			// Table ids answer from EVENTFLAGS; -1 and other ids below 100 outside the table
			// return false.
			if ( 0 <= eventId && eventId < EVENTFLAGS.Length ) {
				return (BitUtil.Check( EVENTFLAGS[eventId], flag )) ;
			}
			//強制イベントはレーダーに表示
			//イベント発生中の場合は実行
			if ( eventId >= 100 && flag == EVENTFLAG_RADAR ) {
				AppData appData = AppData.GetInstance() ;
				data.MapEventData eventData = appData.mapEventData_[eventId - 100] ;
				if ( eventData.state_ != 2 ) {
					return true ;
				}
			}
			return false ;
		}

		//宝箱確率取得($map-getratio_)
		public int GetTreasureRatio() {
			FieldChip[][] mapchips = field_.mapchips_ ;
			// Scratch buffer shared by every chip, cleared at the start of each call.
			bool[] connect = getTreasureRatio_tmp ;
			int connectNum = 0 ;
			Util.ArrayInit( connect, false ) ;
			// Counts neighbours at the AppData.DIRECT1 offsets that lie inside mapchips_ and are a
			// cell or way, recording in connect[i] which directions matched.
			for ( int i = 0 ; i < AppData.DIRECT1.Length ; i++ ) {
				int i2 = xi_ + AppData.DIRECT1[i][0] ;
				int j2 = yi_ + AppData.DIRECT1[i][1] ;
				if ( j2 < 0 || j2 >= mapchips.Length || i2 < 0 || i2 >= mapchips[j2].Length ) {
					continue ;
				}
				FieldChip chip1 = mapchips[j2][i2] ;
				if ( ( chip1 != null ) && ( ( chip1.IsCell() ) || ( chip1.IsWay() ) ) ) {
					connect[i] = true ;
					connectNum ++ ;
				}
			}
			int ratio = 0 ;
			// One neighbour (a dead end) gives 1000, any two or more give 100, and a chip with
			// none gives 0; e.g. neighbours only in directions 0 and 2 hit the second branch.
			if ( connectNum == 1 ) {
				//端は必ず宝箱
				ratio = 1000 ;
			} else if ( connectNum == 2 && connect[0] == connect[2] ) {
				//１マス前後
				ratio = 100 ;
			} else if ( connectNum >= 2 ) {
				//最低確率
				ratio = 100 ;
			}
			return ratio ;
		}

		//番号を適用させる(上書きするするパネル) ($map-evidfix_)
		public int GetEventId() {
			// An overwrite applies only when this chip allows it, the field's overwriteCell_ is
			// not -99 and the chip is a cell.
			if ( overwritable_ && field_.overwriteCell_ != -99 && IsCell() ) {
				// Short-circuiting keeps map-event ids out of the EVENTFLAGS index; e.g. a stored
				// EVENT_RED (4) carries OVERWRITE, so with overwriteCell_ 0 the chip reports 0,
				// while a stored EVENT_ENEMY is kept.
				if ( eventId_ == -1 || ( eventId_ < EVENTFLAGS.Length && ( EVENTFLAGS[eventId_] & EVENTFLAG_OVERWRITE ) != 0 ) ) {
					return field_.overwriteCell_ ;
				}
			}
			return eventId_ ;
		}
	}
}
