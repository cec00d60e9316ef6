/*
 * Holds one group of units on a field chip: UNIT_NUM front slots, a rear_ list of reserves, and
 * unitList_, which gains an entry on every SetUnit call. Init must run before the other methods,
 * since it creates the slot array and lists. SetUnit places a unit, points it back at this group,
 * sets its facing and registers it with this group and the field. GetMainUnit picks and caches the
 * group's representative unit, which GetLeader, GetGroupName and FieldChip.ExecuteScript build on.
 * The potence getters combine per-fighter values from the occupied front slots, either
 * rank-weighted or averaged.
 */
namespace game.field {
	using System ;

	using java.util ;

	using kairo ;

	using bririlin.unity.util ;


	using data ;

	using main ;


	/// <summary>
	/// フィールド上のユニットグループのクラス
	/// 敵,自分,その他(エスコートなど)3種類
	/// </summary>
	public class FieldGroup {
		public const int TYPE_MY     = 0 ;	//自分
		public const int TYPE_ENEMY  = 1 ;	//敵
		public const int TYPE_OTHER  = 2 ;	//その他
		public const int GROUP_ATTACKER = TYPE_MY ;	//攻める側
		public const int GROUP_DEFENDER = TYPE_ENEMY ;	//守る側

		public int type_ ;			//種類
		public Field field_ ;		//フィールド
		public FieldGroup target_ ;	//攻撃対象(支給はtarget_のほうを使う)
		public string name_;		//グループの名前(戦闘開始時にセットされる)
		public FieldChip chip_ ;	//存在するチップ
		public FieldUnit[] units_ ;	//存在するユニット($mon-max_)
		public Vector rear_ ;		//出現時に後詰めに配置する
		FieldUnit mainUnit_ ;		//とりあえず仮の主役格
		public FieldUnit leader_;	//一番強い人が入る
		public int area_ ;			//戦闘マップ場身
		public Quest battleScriptQuest_ ;		//固定戦闘スクリプトの設定
		public data.MapEventData battleScriptEvent_ ;		//固定戦闘スクリプトの設定

		public const int UNIT_NUM = 4 ;			//最大ユニット数

		public int dropExp_;		//敵が持っている経験値
		public Vector dropItems_;	//敵が持っているアイテム(pointsの値がセットされる)
		public Vector reinforce_;	//ボス戦で、この敵が倒されると出現させるグループ

		//$strval str(1)--hexstra-(隊列-1)[7-8ビット(xサイズ-1), 5-6ビット(ysize-1)]
		public int width_;			//グループの問題の横幅
		public int height_;			//グループの占める縦幅

		public Vector unitList_ = new Vector();	//リスト

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FieldGroup() {}
		public void Init( Field field, FieldChip chip, int type ) {
			//初期化
			field_ = field ;
			chip_ = chip ;
			type_ = type ;
			units_ = new FieldUnit[UNIT_NUM] ;
			rear_ = new Vector() ;
			reinforce_ = new Vector() ;
			width_ = height_ = 2 ;

			//初期化
			ClearDropInfo();
		}

		//ドロップ情報のクリア
		public void ClearDropInfo() {
			dropExp_ = 0 ;
			dropItems_ = new Vector() ;
		}

		//インデックスの設定
		public void SetFrontUnit( FieldUnit unit, int index ) {
			unit.index_ = index ;
			unit.rear_ = false ;
			SetUnit( unit ) ;
		}

		//インデックスの設定
		public void SetRearUnit( FieldUnit unit ) {
			unit.index_ = 0 ;
			unit.rear_ = true ;
			SetUnit( unit ) ;
		}

		//ユニットをセットする
		public void SetUnit( FieldUnit unit ) {
			//古いスロットからは削除
			for ( int i = 0 ; i < units_.Length ; i ++ ) {
				if ( units_[i] == unit ) {
					units_[i] = null ;
				}
			}
			// Together with the loop above, this clears the unit from every slot and from rear_
			// first, so moving it between front and rear never leaves it in two places.
			rear_.RemoveElement( unit ) ;
			//新しいスロットにセット
			if ( unit.rear_ ) {
				rear_.AddElement( unit ) ;
			} else {
				// index_ must lie in 0..UNIT_NUM-1 here; SetFrontUnit supplies it, SetRearUnit
				// never reaches this line.
				units_[unit.index_] = unit ;
			}
			unit.group_ = this ;
			// The player side counts as 0 and any other type as 1; the unit's own side comes from
			// its airplane data or creature dir_ (default 1), and fighter and token are flipped
			// when the two differ, e.g. a player unit whose creature dir_ is 1 gets flip true.
			int leftSide = ( type_ == TYPE_MY ) ? 0 : 1 ;
			int unitSide = 1 ;
			if ( unit.fighter_ != null ) {
				Fighter fighter = unit.fighter_ ;
				if ( fighter.airplane_ != null ) {
					unitSide = fighter.airplane_.GetData().dir_ ;
				} else if ( fighter.creature_ != null ) {
					unitSide = fighter.creature_.dir_ ;
				}
			}
			bool flip = ( leftSide != unitSide ) ;
			//向きの設定
			if ( unit.fighter_ != null ) {
				unit.fighter_.flip_ = flip ;
			}
			if ( unit.token_ != null ) {
				unit.token_.flip_ = flip ;
			}

			// Each call appends, even when re-placing a unit already listed; unitList_ is what
			// GetMainUnit scans.
			unitList_.AddElement( unit ) ;
			field_.allUnitList_.AddElement( unit ) ;
		}

		//ユニットを消去する
		public void RemoveUnit( FieldUnit unit ) {
			// Slots are cleared on the unit's own group_, while rear_ is this group's; unitList_
			// and the field list keep the unit.
			FieldGroup group = unit.group_ ;
			for ( int i = 0 ; i < group.units_.Length ; i ++ ) {
				if ( group.units_[i] == unit ) {
					group.units_[i] = null ;
				}
			}
			rear_.RemoveElement( unit ) ;
		}

		//落とし物を追加する
		public void AddDropItem( DataPack data ) {
			dropItems_.AddElement( data ) ;
		}

		//主役を返す
		public FieldUnit GetMainUnit() {
			AppData appData = AppData.GetInstance() ;
			// For the player group the cached unit is kept while it is still at the front, so the
			// scan runs only after it has gone.
			if ( type_ == TYPE_MY ) {
				//プレイヤーの場合は、最もレベルの高い相棒を取得する
				if ( mainUnit_ != null && mainUnit_.IsExistFront() ) {
					return mainUnit_ ;	//現状いるもので最もレベルの高い者を強者とする
				}
				FieldUnit bestUnit = null ;
				int bestLevel = int.MinValue ;
				for ( int i = 0 ; i < unitList_.Size() ; i ++ ) {
					FieldUnit unit = (FieldUnit)unitList_.ElementAt( i ) ;
					if ( !unit.IsExistFront() ) {
						continue ;
					}
					Character chara = unit.fighter_.pilot_ ;
					int level = chara.level_ ;
					// Character type shifts the rank so type 3 beats type 4, which beats untyped
					// ones, and type 2 ranks last; e.g. a level 30 type 3 (20030) wins over a
					// level 99 with no bonus. Ties keep the earlier unit.
					if ( chara.type_ == 3 ) {
						level += 20000 ;
					}
					if ( chara.type_ == 4 ) {
						level += 10000 ;
					}
					if ( chara.type_ == 2 ) { //格下げ
						level -= 10000 ;
					}
					if ( bestUnit == null || bestLevel < level ) {
						bestUnit = unit ;
						bestLevel = level ;
					}
				}
				if ( bestUnit != null ) {
					mainUnit_ = bestUnit ;
				}
				// If no unit is at the front, the previous cache is returned unchanged, possibly
				// null.
				return mainUnit_ ;
			}

			// Non-player groups keep their first choice once it is set.
			if ( mainUnit_ != null ) {
				return mainUnit_ ;
			}
			// For these groups GetLeader returns leader_ directly, so this call never comes back
			// into GetMainUnit.
			mainUnit_ = GetLeader() ;
			if ( mainUnit_ != null ) {
				return mainUnit_ ;
			}

			//ボスの場合はボスを主役格にする
			if ( chip_ != null && chip_.eventId_ != -1 ) {
				Quest quest = field_.quest_ ;
				StageData stageData = field_.stage_ ;
				// Boss chips look for the quest's boss leader, falling back to the stage's, and
				// take the first unit whose fighter uses that creature.
				if ( chip_.eventId_ == FieldChip.EVENT_BOSS ) {
					CreatureData bossCreature = null ;
					if ( quest != null && quest.bossLeader_ != -1 ) {
						bossCreature = appData.creatureData_[quest.bossLeader_] ;
					} else if ( stageData != null && stageData.bossLeader_ != -1 ) {
						bossCreature = appData.creatureData_[stageData.bossLeader_] ;
					}
					if ( bossCreature != null ) {
						for ( int i = 0 ; i < unitList_.Size() ; i ++ ) {
							FieldUnit unit = (FieldUnit)unitList_.ElementAt( i ) ;
							if ( unit.fighter_ != null && unit.fighter_.creature_ == bossCreature ) {
								mainUnit_ = unit ;
								return mainUnit_ ;
							}
						}
					}
				}
				//クエストボスの場合はボスを主役格にする
				if ( chip_.eventId_ >= 100 ) {
					// Map-event chips take the first unit matching the event's enemyLeader_
					// creature.
					data.MapEventData eventData = appData.mapEventData_[chip_.eventId_ - 100] ;
					if ( eventData.enemyLeader_ != -1 ) {
						CreatureData bossCreature = appData.creatureData_[eventData.enemyLeader_] ;
						for ( int i = 0 ; i < unitList_.Size() ; i ++ ) {
							FieldUnit unit = (FieldUnit)unitList_.ElementAt( i ) ;
							if ( unit.fighter_ != null && unit.fighter_.creature_ == bossCreature ) {
								mainUnit_ = unit ;
								return mainUnit_ ;
							}
						}
					}
				}
			}
			long maxNum = 0 ;
			long[] unitScore = new long[unitList_.Size()] ;
			for ( int i = 0 ; i < unitList_.Size() ; i ++ ) {
				FieldUnit unit = (FieldUnit)unitList_.ElementAt( i ) ;
				Fighter fighter = unit.fighter_ ;
				// Score is level times 10000 plus the second value from GetStatusLimit, plus
				// 100000000 when the creature's base area equals area_; e.g. level 20 with value
				// 500 scores 200500, or 100200500 in its base area.
				unitScore[i] = fighter.GetLevel() * 10000 + fighter.GetStatusLimit( FieldUnit.FUKIPOS_FIGHTER )[1] ;
				if ( ( fighter.creature_ != null ) && ( fighter.creature_.baseArea_ == area_ ) ) {
					unitScore[i] += 100000000 ;
				}
				if ( maxNum < unitScore[i] ) {
					maxNum = unitScore[i] ;
				}
			}
			Vector maxIndexList = new Vector() ;
			for ( int i = 0 ; i < unitList_.Size() ; i ++ ) {
				if ( unitScore[i] >= maxNum ) {
					maxIndexList.AddElement( unitList_.ElementAt( i ) ) ;
				}
			}
			if ( maxIndexList.Size() > 0 ) {
				// Units tied at the top score are chosen between at random.
				int randIndex = Util.Random( maxIndexList.Size() ) ;
				mainUnit_ = (FieldUnit)maxIndexList.ElementAt( randIndex ) ;
			}
			return mainUnit_ ;
		}

		//リーダーを返す
		public FieldUnit GetLeader() {
			if ( type_ == TYPE_MY ) {
				// Player groups delegate to GetMainUnit; others return whatever leader_ was
				// assigned.
				return GetMainUnit() ;
			}
			return leader_ ;
		}

		//グループ名を返す
		public string GetGroupName() {
			// The name is built only once and then cached in name_.
			if ( name_ == null ) {
				FieldUnit mainUnit = GetMainUnit() ;
				if ( mainUnit.fighter_.creature_ != null ) {
					name_ = mainUnit.fighter_.creature_.name_ ;
				} else {
					if ( mainUnit.fighter_.pilot_ != null && mainUnit.fighter_.pilot_.belongTeam_ != null && mainUnit.fighter_.pilot_.belongTeam_.Length > 0 ) {
						// A team name returns early and so never gets the suffix added below.
						name_ = mainUnit.fighter_.pilot_.GetBelongTeamName();
						return name_;
					}
					name_ = mainUnit.GetName() ;
				}
				int unitNum = 0 ;
				for ( int i = 0 ; i < units_.Length ; i ++ ) {
					if ( units_[i] != null ) {
						unitNum ++ ;
					}
				}
				// More than one occupied front slot appends a suffix from Language.LT.
				if ( unitNum > 1 ) {
					name_ += Language.LT( "達", string.Empty ) ;
				}
			}
			return name_ ;
		}

		//ボスかどうか
		public bool IsBoss() {
			if ( chip_ == null ) {
				return false ;
			}
			if ( chip_.eventId_ == FieldChip.EVENT_BOSS || chip_.eventId_ == FieldChip.EVENT_GOAL ) {
				return true ;
			}
			return false ;
		}

		//使用率取得
		static int[] getGroupPotence_buffer = new int[10] ;

		//それぞれの取得
		public int GetPicking() {
			return GetGroupPotence( 41 ) ;
		}
		public int GetScouting() {
			return GetGroupPotence( 42 ) ;
		}
		public int GetIndustry() {
			return GetGroupPotence( 59 ) ;
		}
		public int GetAuraSpeedPercent() {
			// e.g. an average of 25 gives 125.
			return 100 + GetGroupPotenceAverage( 62 ) ;
		}
		public int GetEncountGaugeUp() {
			// e.g. an average of 30 gives 70; the result is passed through AppData.ClampMin with
			// 0.
			return AppData.ClampMin( 100 - GetGroupPotenceAverage( 63 ), 0 ) ;
		}
		public int GetEnemyIncrease() {
			return GetGroupPotenceAverage( 66 ) ;
		}
		public int GetRankPointBonus() {
			return GetGroupPotenceAverage( 67 ) ;
		}
		public int GetCardValueBonus() {
			return GetGroupPotenceAverage( 68 ) ;
		}

		//複合技能をもとめる(フィールドでの使用効果用) $map-getpotency_
		private int GetGroupPotence( int potenceId ) {
			// Static buffer shared by every group; the UNIT_NUM front slots fit in its 10 entries.
			int[] list = getGroupPotence_buffer ;
			Util.ArrayInit( list, 0 ) ;
			int listIndex = 0 ;
			for ( int i = 0 ; i < units_.Length ; i ++ ) {
				FieldUnit unit = units_[i] ;
				if ( unit == null ) {
					continue ;
				}
				Fighter fighter = unit.fighter_ ;
				// Only occupied front slots whose fighter state_ is 0 or 1 contribute; rear units
				// never do.
				if ( ( fighter.state_ != 0 ) && ( fighter.state_ != 1 ) ) {
					continue ;
				}
				int potence = fighter.enchantPotence_[potenceId].GetNumber() ;
				list[listIndex] = potence ;
				listIndex ++ ;
			}
			//並び替え
			for ( int i = 0 ; i < listIndex - 1 ; i ++ ) {
				// Bubble sort into descending order so the largest value gets the full weight.
				for ( int j = listIndex - 1 ; j > i ; j -- ) {
					if ( list[j - 1] < list[ j ] ) {
						Util.ArrayChange( list, j - 1, j ) ;
					}
				}
			}
			//重ねがけ加算
			int pact = 0 ;
			int ratio = 100 ;
			// Weights halve at each step (100, 50, 25, 12 percent) with integer division; e.g.
			// values 30, 20 and 10 give 30 + 10 + 2 = 42.
			for ( int i = 0 ; i < listIndex ; i ++ ) {
				pact += list[i] * ratio / 100 ;
				ratio = ratio / 2 ;
			}
			return pact ;
		}

		//複合技能の平均を求める
		private int GetGroupPotenceAverage( int potenceId ) {
			int unitNum = 0 ;
			int totalPotence = 0 ;
			for ( int i = 0 ; i < units_.Length ; i ++ ) {
				FieldUnit unit = units_[i] ;
				if ( unit == null ) {
					continue ;
				}
				Fighter fighter = unit.fighter_ ;
				if ( ( fighter.state_ != 0 ) && ( fighter.state_ != 1 ) ) {
					continue ;
				}
				int potence = fighter.enchantPotence_[potenceId].GetNumber() ;
				totalPotence += potence ;
				unitNum++ ;
			}
			// With no contributing unit the average is 0 rather than a division by zero.
			if ( unitNum <= 0 ) {
				return 0 ;
			}
			return totalPotence / unitNum ;
		}
	}
}
