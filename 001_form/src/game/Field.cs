/*
 * Builds and holds the state of one playable field: a grid of FieldChip objects read from the
 * stage map, the enemy groups placed on it, the background structure rows and an optional star
 * field, plus turn counting and field-wide enchantments. Init must run first. It fills the chips,
 * then creates enemy groups in two scans so that boss groups come last, then computes route links
 * and view bounds, and finally builds the background through InitStructure. Enemy creation shares
 * the creatureNum_ counters and the flip-flopping encountArea_ flag between MakeEnemyGroup and the
 * MakeRandomEnemies overloads, so each new group sees what earlier groups used. AddEnchant,
 * DelEnchant and PassageTurn keep enchants_ sorted and trimmed, and adding a new entry or deleting
 * one reruns UpdateOverwriteCell.
 */
using System;

using main;
using data;
using surface;
using bririlin.unity.util;

using Object=System.Object;
using bririlin.unity.graph;

namespace game
{
	namespace field
	{
		//-------------------------------------
		// フィールド情報クラス
		//-------------------------------------
		public class Field
		{
			/// <summary>
			/// Shared by all Field instances and filled once by the first constructor call; every
			/// lookup of stage, creature, skill, event and resource tables goes through it.
			/// </summary>
			private static AppData apdat_;

			//------------------
			// 共通
			//------------------
			public java.util.Vector	groups_;				// 戦闘グループ
			public AreaData		data_;					// エリアデータ

			public StageData	stage_;					// ステージデータ
			public Quest		quest_;					// クエスト
			public int			landform_;				// 地形タイプ
			/// <summary>
			/// Init adds the units it builds for event characters here; enemy units are kept inside
			/// their groups instead.
			/// </summary>
			public java.util.Vector allUnitList_;		// フィールド上のユニット
			public FieldChip	goal_;					// ゴール地点のチップ	
			public FieldGroup	myGroup_;				// 自分の属するグループ


			// ターン毎に増えるスピードの基本値
			public int turnBaseSpeed_;

			//------------------
			// 構造物
			//------------------
			// 空の描画最大
			public const int SKY_ALTITUDE = 3000;			// 空の高度
			public const int FLY_ALTITUDE = 30;				// 飛空ユニットの高さ
			public const int GROUND_OFFSET = 40;			// 地平線を合わせるため
			public const int ROUTE_ALTITUDE = 4;			// ルートの高さ
			public const int AREA_LOWAIR = 2;				// 空のエリア(SKY_ALTITUDE)

			// 構造物データ
			// SEB(0),フレーム(1),オフセット(2),Y(3),Z(4),H(5),スクロール(6),間隔(7),個数(8),次(9)
			// アニメ開始(10),アニメ待機(11)
			public const int STRUCT_SEB = 0;				// SEBのタイプ
			public const int STRUCT_FRAME = 1;
			public const int STRUCT_OFFSET = 2;				// 描画位置のオフセット
			public const int STRUCT_Y = 3;
			public const int STRUCT_Z = 4;
			public const int STRUCT_H = 5;
			public const int STRUCT_SCROLL = 6;
			public const int STRUCT_STEP = 7;
			public const int STRUCT_NUM = 8;
			public const int STRUCT_NEXT = 9;
			public const int STRUCT_ANIM_BEGIN = 10;
			public const int STRUCT_ANIM_WAIT = 11;
			/// <summary>
			/// Length of one structure row built by AddStructure; the STRUCT_ constants above are
			/// the column indexes into that row.
			/// </summary>
			public const int STRUCT_END = 12;

			// 構造物用の配置情報
			public java.util.Vector structureTable_;

			//------------------
			// 星空
			//------------------
			public const int STARLITSKY_STEP = 20;

			public const int STARP_X = 0;				// 星X
			public const int STARP_Y = 1;				// 星Y
			public const int STARP_FRAME = 2;			// 星の灯りの種類
			public const int STARP_BRIGHT = 3;			// 灯り明滅
			public const int STARP_END = 4;

			/// <summary>
			/// Indexed [row][column][star]. Each star is an int[] laid out by the STARP_ constants,
			/// with X and Y reduced to offsets inside one STARLITSKY_STEP cell. The star arrays are
			/// the same objects as in starlitSkyList_, so brightness toggles from BlinkStarlitSky
			/// show up here too.
			/// </summary>
			public int[][][][]starlitSkyTable_;			// 星空のテーブル
			public int[][] starlitSkyList_;				// 星空の集合

			//------------------
			// 稲光
			//------------------
			public java.util.Vector lightnings_;		// 消えていない雷
			public const int LIGHTNINGTYPE_SPARK = 0;	// 小雷
			public const int LIGHTNINGTYPE_THUNDER = 1;	// 大雷

			public const int LIGHTNING_VIEW = 0;					// 表示するかどうか
			public const int LIGHTNING_TYPE = 1;
			public const int LIGHTNING_X = 2;
			public const int LIGHTNING_Y = 3;
			public const int LIGHTNING_FRAME = 4;
			public const int LIGHTNING_END = 5;

			//------------------
			// マップチップ
			//------------------
			public FieldChip[][] mapchips_;					// マップチップ
			public int[] startPoint_;						// スタート地点
			public int[] goalPoint_;						// ゴール地点
			/// <summary>
			/// Chips for which IsCell() was true, in row-major scan order; filled only when Init
			/// runs without the test flag.
			/// </summary>
			public FieldChip[] cellList_;					// 移動可能なチップの配列

			public int[] view_;								// 表示領域
			/// <summary>
			/// Per-creature counts of enemies placed so far, indexed by creature id. MakeEnemyGroup
			/// and MakeRandomEnemies both raise them, and the random draw checks them against each
			/// spawn row's total cap.
			/// </summary>
			public int[] creatureNum_;						// 出現している敵の数
			/// <summary>
			/// Used by GetEnemiesNum as the position along the enemy-count easing; Init sets it to
			/// 0.
			/// </summary>
			public int randomEncount_;						// ランダムエンカウントの距離
			/// <summary>
			/// Chooses between area 2 and the land area for the next random draw. MakeRandomEnemies
			/// flips it on every call, so consecutive random groups alternate.
			/// </summary>
			bool encountArea_;								// ランダムエンカウントの切り替え
			/// <summary>
			/// Weight of each creature for normal random draws, taken in Init from the stage spawn
			/// rows. Rows flagged rare go to creatureRatioRare_ instead, which MakeRandomEnemies
			/// compares against a roll out of 10000.
			/// </summary>
			public int[] creatureRatio_;					// 敵のレアリティ
			public int[] creatureRatioRare_;				// 敵のスペシャルレアリティ

			public int timeLimit_;							// 制限時間
			public int turn_;								// ターン
			public int turnDecimal_;						// ターンの小数点以下
			public int lastTurn_;							// 前ターン
			public int lastTurnDecimal_;					// 前回ターンの小数点以下
			/// <summary>
			/// Init starts it at 100 and PassageTurn resets it to 0; nothing in this class counts
			/// it back up.
			/// </summary>
			public int turnChangeFrame_;					// ターン切り替えのカウンター

			public int defeatEnemies_;						// 倒した敵の数
			public bool isTown_;							// 町判定
			public int battleCount_;						// 戦闘解決の際に増える数値

			public java.util.Vector enchants_;				// エンチャント状態
			/// <summary>
			/// -99 when no listed enchant is active. UpdateOverwriteCell sets -1 or 6 from
			/// enchants_, and a later entry wins over an earlier one.
			/// </summary>
			public int overwriteCell_;						// 上から置ける地形チップ
			public int[] creaturesDefeat_;					// 敵の討伐数

			/// <summary>
			/// Only caches the AppData singleton; the field stays empty until one of the Init
			/// overloads runs.
			/// </summary>
			public Field()
			{
				if (apdat_ == null)
				{
	        		apdat_ = AppData.GetInstance();
				}
			}

			/// <summary>
			/// Starts a field without a quest, using the stage's own landform and the full map
			/// setup.
			/// </summary>
			public void Init(AreaData field , StageData stage)
			{
				Init(field , stage , null , stage.GetLandform() , false);
			}
			/// <summary>
			/// Quest variant: the stage and landform come from the quest, and quest_ later supplies
			/// the level and the boss list.
			/// </summary>
			public void Init(AreaData field , Quest quest)
			{
				Init(field , quest.GetStage() , quest , quest.GetStage().GetLandform() , false);
			}
			/// <summary>
			/// Resets all per-field state. Unless test is true, it then builds chips, events, enemy
			/// groups, route links, view bounds and drop items from the stage data. timeLimit_, the
			/// background structures and the lightning list are set up in both modes. The stage
			/// parameter is read directly for spawns, map and time limit, so it must be non-null.
			/// </summary>
			public void Init(AreaData field , StageData stage , Quest quest , int landform , bool test)
			{
				data_ = field;
				stage_ = stage;
				quest_ = quest;
				landform_ = landform;
				if (stage_ == null)
				{
					stage_ = apdat_.stageData_[field.stages_[0]];
				}

				//------------------
				// 設定
				//------------------
				// クリーチャー制限
				creatureNum_ = new int[apdat_.creatureData_.Length];
				// ランダムエンカウント
				randomEncount_ = 0;
				// エンカウント抽選
				encountArea_ = Util.Random(2) == 0;
				// ターンと前回ターン
				turn_ = lastTurn_ = 1;
				// 町判定
				isTown_ = false;
				// 戦闘解決の際に増える数値の初期化
				battleCount_ = 0;
				// エンチャント
				enchants_ = new java.util.Vector();
				// 上から置けるかどうか
				overwriteCell_ = -99;
				// グループ
				groups_ = new java.util.Vector();
				// ターン切り替えのカウンター
				turnChangeFrame_ = 100;
				// 敵の討伐数
				creaturesDefeat_ = new int[apdat_.creatureData_.Length];

				// 補助作成
				allUnitList_ = new java.util.Vector();

				//------------------
				// 設定
				//------------------
				if (test == false)
				{
					// レアリティ
					creatureRatio_ = new int[apdat_.creatureData_.Length];
					creatureRatioRare_ = new int[apdat_.creatureData_.Length];
					// Each spawn row holds the creature id at 0, a per-draw cap at 1, a total cap
					// at 2, a rare flag at 3 and per-stage weights from column 4 on; rows with id
					// -1 are skipped.
					foreach (int[] spawn in stage.GetCreatures())
					{
						if (spawn[0] == -1) continue;
						int id = spawn[0];

						// The weight column is 4 plus the stage number, passed with the row's last
						// index to AppData.ClampMax. A later row of the same kind for the same id
						// overwrites the earlier weight.
						int ratio = spawn[AppData.ClampMax(4 + stage_.stageNo_ , spawn.Length-1)];
						if (spawn[3] == 1)
						{
							creatureRatioRare_[id] = ratio;
						}
						else
						{
							creatureRatio_[id] = ratio;
						}
					}

					//-------------------
					// 特定商品の購入制限無視
					//-------------------
					TownData town = GetTown();
					// When the area has a town, items whose second column is 1 get their bought
					// count reset to 0 each time a field is initialised.
					if (town != null) 
					{
						for (int i=0;i<town.items_.Length;i++) 
						{
							if (town.items_[i][1]==1) town.buyItemNum_[i]=0;
						}
					}

					//------------------
					// マップチップ作成
					//------------------
					int[][][] map = stage.GetMap();

					java.util.Vector layerCell = new java.util.Vector();
					startPoint_ = null;
					int[] goal0 = null;
					int[] goal1 = null;
					// The chip grid is sized from the first map row, so every row is expected to
					// have the same width; GetWidth and the bounds checks rely on
					// mapchips_[0].Length.
					mapchips_ = java.util.JTool.MakeArray<FieldChip[][]>(new []{map.Length , map[0].Length});
					for (int y = 0; y < map.Length; y++)
					{
						for (int x = 0; x < map[y].Length; x++)
						{
							int[] mapData = map[y][x];

							mapchips_[y][x] = new FieldChip(this , x , y);
							mapchips_[y][x].land_ = mapData[0];
							mapchips_[y][x].route_ = mapData[1];
							// Map column 3 packs two signed bytes into a short. BitUtil.Split
							// unpacks them into src_, and only chips that pass IsCell() get one.
							if (mapData[3] != -1 && mapchips_[y][x].IsCell())
							{
								sbyte[] src = BitUtil.Split((short)mapData[3]);
								mapchips_[y][x].src_ = new int[]{src[0] , src[1]};
							}
							// Event 3 only records the start point and is cleared, so that chip
							// keeps eventId_ -1. Events 2 and 1 mark goal candidates and keep
							// their id.
							int eventId = mapData[2];
							if (eventId == 3)
							{
								startPoint_ = new int[]{x , y};
								eventId = -1;
							}
							if (eventId == 2)
							{
								goal0 = new int[]{x , y};
							}
							if (eventId == 1)
							{
								goal1 = new int[]{x , y};
							}

							// Ids of 100 and up index mapEventData_ at id-100. Such an event is
							// dropped when its state is 2 unless its type is 4. It is parked in
							// reservedEventId_ while the stage's bellUseNum_ is below the event's
							// bell_. Otherwise, if it names a character, a field unit is built for
							// that character.
							if (eventId >= 100)
							{
								MapEventData eventData
										= apdat_.mapEventData_[eventId - 100];
								if (eventData.state_ == 2 && eventData.type_ != 4)
								{
									eventId = -1;
								}
								else if (stage.bellUseNum_ < eventData.bell_)
								{
									mapchips_[y][x].reservedEventId_ = eventId;
									eventId = -1;
								}
								else if (eventData.chara_ != -1)
								{
									Character chara = apdat_.characters_[eventData.chara_];
									
									//スクリプトにプラン変更分が存在するか
									bool setChangePlane = false;
									if (eventData.successScript_ != null)
									{
										for (int i = 0; i < eventData.successScript_.Length; i++)
										{
											if (eventData.successScript_[i][0] == 13)
											{
												setChangePlane = true;
											}
										}
									}
									
									int airplaneId = chara.planeModel_;

									//スクリプトにプラン変更分が存在していて
									//キャラ側のプランIDが-1じゃない場合
									//プラン変更ですりかえるプランを選出し、置き換える。
									if (setChangePlane && airplaneId != -1)
									{
										// The model swap needs the first battle team slot to carry
										// a plane; without one, the character keeps its model.
										if (apdat_.battleTeam_ != null
											&& apdat_.battleTeam_[0] != null
											&& apdat_.battleTeam_[0].plane_ != null)
										{
											Airplane plane = apdat_.battleTeam_[0].plane_;
											
											// Index 6 is checked before 7, so when both stats of
											// the player's plane are under 100, index 7 is used.
											// The character's own model must also be under 100 in
											// that stat.
											int lowSpeck = -1;
											//走行か飛行のどっち低い方
											if (plane.GetSpeck(6) < 100) lowSpeck = 6;
											if (plane.GetSpeck(7) < 100) lowSpeck = 7;
											
											if (lowSpeck != -1 && apdat_.airplaneData_[airplaneId].GetSpeck(lowSpeck) < 100)
											{
												int lowVal = apdat_.airplaneData_[airplaneId].GetValue();
												int maxPriceUpPlaneVal = -1;
												int maxPriceUpPlaneId = -1;

												//店売りの機体から置き換え先を探す
												for(int i=0;i<apdat_.airplaneData_.Length;i++) {
													AirplaneData upPlane=apdat_.airplaneData_[i];
													if (upPlane == null || !upPlane.shopSale_) continue;
													
													int upValue=upPlane.GetValue();
													// Scans shop planes in array order and takes the
													// first whose value does not exceed the model's
													// value and whose lowSpeck stat is at least 100.
													// maxPriceUpPlaneVal starts at -1, so the lower
													// bound filters nothing before the break. Example:
													// model value 500, shop planes valued 300 (stat 80)
													// and then 450 (stat 120) gives the 450 one.
													if (upValue>lowVal || upValue<maxPriceUpPlaneVal) continue;
													
													if (upPlane.GetSpeck(lowSpeck)>=100) {
														maxPriceUpPlaneVal=upValue;
														maxPriceUpPlaneId=upPlane.id_;
														break;
													}
												}

												if (maxPriceUpPlaneId != -1)
												{
													 chara.planeModel_ = maxPriceUpPlaneId;
												}
											}
										}
									}

									
									// The default airplane is built after any model swap above, so
									// the swap takes effect here. If none is produced, no unit is
									// placed and charaUnit_ stays unset.
									chara.plane_ = chara.MakeDefaultAirplane(false);
									if (chara.plane_ != null) {
										Fighter fighter=new Fighter();
										fighter.Init(1 , chara.plane_ , 1 , chara , 0 , 100 , 100 , false , 0);
										FieldUnit unit=new FieldUnit();
										unit.Init(4 , fighter);
										allUnitList_.AddElement(unit);
										mapchips_[y][x].charaUnit_ = unit;
									}
								}
							}
							mapchips_[y][x].eventId_ = eventId;
							// A land frame whose bounding rect starts at y 0 in map chip sheet 1
							// is flagged landBack_.
							if (mapchips_[y][x].land_ != -1)
							{
								short[] rect = apdat_.resMapChip_.seb[1].GetBoundingRect(mapchips_[y][x].land_);
								if (rect[1] == 0)
								{
									mapchips_[y][x].landBack_ = true;
								}
							}
							if (mapchips_[y][x].IsCell())
							{
								layerCell.AddElement(mapchips_[y][x]);
							}
							// goal_ ends up as the last chip in scan order carrying event 1 or 2.
							// This is independent of goalPoint_, which prefers event 2.
							if (eventId == 1 || eventId == 2)
							{
								goal_ = mapchips_[y][x];
							}
							if (eventId == 7)
							{
								isTown_ = true;
							}
						}
					}

					//-------------------
					// チャレンジモードの勇者スタート地点書き換え
					//-------------------
					if (stage_.IsChallenge() && (int)apdat_.save_.ints[123] != -1) {
						// In challenge mode with save_.ints[123] set, the start point moves to a
						// chip whose map event id matches that value. It writes into the existing
						// startPoint_ array, so the map must contain an event 3 chip.
						for (int y = 0; y < mapchips_.Length; y++) {
							for (int x = 0; x < mapchips_[y].Length; x++) {
								FieldChip c = mapchips_[y][x];
								if (c != null && c.eventId_>=100 && apdat_.mapEventData_[c.eventId_-100].id_ == (int)apdat_.save_.ints[123]) {
									startPoint_[0] = x;
									startPoint_[1] = y;
									break;
								}
							}
						}
					}

					// Event 2 wins over event 1 for goalPoint_. If several chips carry the same
					// event, the last one scanned is kept.
					if (goal0 != null) goalPoint_ = goal0;
					else               goalPoint_ = goal1;
					cellList_ = new FieldChip[layerCell.Size()];
					for (int i = 0; i < cellList_.Length; i++)
					{
						cellList_[i] = (FieldChip)layerCell.ElementAt(i);
					}

					// First group pass covers plain encounter chips (event 0) and battle events
					// not in state 2. Event-1 chips wait for the next pass, so boss groups are
					// built after these and see their creatureNum_ totals.
					for (int y = 0; y < mapchips_.Length; y++)
					{
						for (int x = 0; x < mapchips_[y].Length; x++)
						{
							FieldChip c = mapchips_[y][x];
							if (c.eventId_ == 0)
							{
								c.group_ = MakeEnemyGroup(c);
							}
							else if (c.eventId_ >= 100)
							{
								MapEventData d = apdat_.mapEventData_[c.eventId_ - 100];
								if (d.IsBattle() && d.state_ != 2) c.group_ = MakeEnemyGroup(c);
							}
							if (c.group_ != null)
							{
								groups_.AddElement(c.group_);
							}
						}
					}

					// Boss chips get their group last. A created boss group also resets
					// encountArea_ to whether its area differs from 2, which steers the next
					// random draw.
					for (int y = 0; y < mapchips_.Length; y++)
					{
						for (int x = 0; x < mapchips_[y].Length; x++)
						{
							FieldChip c = mapchips_[y][x];
							if (c.eventId_ == 1)
							{
								c.group_ = MakeEnemyGroup(c);
								if (c.group_ != null)
								{
									groups_.AddElement(c.group_);
									encountArea_ = (c.group_.area_ != 2);
								}
							}
						}
					}

					//------------------
					// ルートの接続情報作成
					//------------------
					randomEncount_ = 0;
					// Links are direction indexes into AppData.DIRECT1, and off-grid neighbours
					// are skipped. A neighbour with any route joins through directions 1 and 3,
					// while directions 0 and 2 need the neighbour's route_ to be exactly 1.
					// Example: a neighbour with route_ 0 links at direction 1 but not at direction
					// 0.
					for (int y = 0; y < mapchips_.Length; y++)
					{
						for (int x = 0; x < mapchips_[y].Length; x++)
						{
							FieldChip c = mapchips_[y][x];
							if (c.route_ == -1) continue;

							// 接続先の探査
							java.util.Vector link = new java.util.Vector();
							for (int i = 0; i < AppData.DIRECT1.Length; i++)
							{
								int tx = x + AppData.DIRECT1[i][0];
								int ty = y + AppData.DIRECT1[i][1];
								if (tx < 0 || mapchips_[0].Length <= tx ||
									ty < 0 || mapchips_.Length <= ty)
								{
									continue;
								}
								FieldChip target = mapchips_[ty][tx];
								if(target.route_ != -1)
								{
									if (i == 3 || i == 1)
									{
										link.AddElement(new java.lang.JInteger(i));
										continue;
									}
								}
								if (target.route_ == 1)
								{
									if (i == 0 || i == 2)
									{
										link.AddElement(new java.lang.JInteger(i));
										continue;
									}
								}
							}
							c.link_ = Util.IntegerVectorToIntAry(link);
						}
					}

					
					//------------------
					// フィールドの範囲指定
					//------------------
					view_ = new int[4];
					// GetCellPosition returns a shared static array, so the first corner is copied
					// into view_ before the second call overwrites it.
					int[] painter = GetCellPosition(0 , 0);
					view_[0] = painter[0];
					view_[1] = painter[1];
					painter = GetCellPosition(mapchips_[0].Length-1 , mapchips_.Length-1);
					// view_ holds the origin and a width and height derived from the far corner.
					// Example for a 10×8 map: corner (9,7) gives x 270-56=214 and y 112, so the
					// width is 214+30-8=236 and the height is 112+16-54-6=68.
					view_[2] = painter[0] + FLY_ALTITUDE + -8 - view_[0];
					view_[3] = painter[1] + 16 - view_[1] - 54 - 6;

					//------------------
					// 落下アイテム
					//------------------
					for(int k=0;k<stage_.fieldDropItems_.Size();k++) {
						// Each drop item's opt_ holds the column at 1 and the row at 2. That chip
						// gets the item and event 8, replacing whatever event id it had.
						DataPack pack=(DataPack)stage_.fieldDropItems_.ElementAt(k);
						FieldChip piece=mapchips_[pack.opt_[2]][pack.opt_[1]];
						piece.fieldDropItem_=pack;
						piece.eventId_=8;
					}
				}

				// 制限時間
				this.timeLimit_ = stage.timeLimit_;



				//------------------
				// 背景情報作成
				//------------------
				InitStructure();

				// 稲光
				lightnings_ = new java.util.Vector();
			}

			/// <summary>
			/// Both sizes come from mapchips_, so they only work after a non-test Init.
			/// </summary>
			public int GetWidth()
			{
				return mapchips_[0].Length;
			}

			public int GetHeight()
			{
				return mapchips_.Length;
			}
			
			//------------------
			// 背景情報作成
			//------------------
			public void InitStructure()
			{
				// 空に配置されたもの
				structureTable_ = MakeStructureTable();

				// 星空
				if (landform_ == 9)
				{
					// 星空の数を指定
					int starlitSkyWidth = 360;		// 個数の意味するものに注意！タイルの個数ではありません。
					int starlitSkyHeight = 360;		// 個数の意味するものに注意！タイルの個数ではありません。
					// Star field for landform 9: 300 stars at random spots in a 360×360 space,
					// each with a random frame from stage sheet 54 and a random brightness of 0 or
					// 1.
					starlitSkyList_ = java.util.JTool.MakeArray<int[][]>(new []{300 , 4});
					for (int i = 0; i < starlitSkyList_.Length; i++)
					{
						int[] data = starlitSkyList_[i];
						data[STARP_X] = Util.Random(starlitSkyWidth);
						data[STARP_Y] = Util.Random(starlitSkyHeight);
						data[STARP_FRAME] = Util.Random(apdat_.resStage_.seb[54].GetMaxFrame());
						data[STARP_BRIGHT] = Util.Random(2);
					}

					// テーブル化
					int xRange = starlitSkyWidth / STARLITSKY_STEP;
					int yRange = starlitSkyHeight / STARLITSKY_STEP;
					// 360/20 gives an 18×18 table. Each star taken into a bucket has X and Y
					// reduced modulo 20 in place, which would also fit bucket (0,0). That bucket
					// is filled first, though, so each star lands in exactly one bucket.
					starlitSkyTable_ = java.util.JTool.MakeArray<int[][][][]>(new []{yRange, xRange});
					for (int y = 0; y < starlitSkyTable_.Length; y++)
					{
						for (int x = 0; x < starlitSkyTable_[y].Length; x++)
						{
							java.util.Vector layerStar = new java.util.Vector();
							for (int i = 0; i < starlitSkyList_.Length; i++)
							{
								int[] star = starlitSkyList_[i];
								// Example: a star at (47,133) falls in bucket x 2, y 6 and is
								// stored as (7,13).
								if (x == star[0]/STARLITSKY_STEP && y == star[1]/STARLITSKY_STEP)
								{
									star[0] %= STARLITSKY_STEP;
									star[1] %= STARLITSKY_STEP;
									layerStar.AddElement(star);
								}
							}
							starlitSkyTable_[y][x] = new int[layerStar.Size()][];
							for (int j = 0; j < layerStar.Size(); j++)
							{
								starlitSkyTable_[y][x][j] = (int[])layerStar.ElementAt(j);
							}
						}
					}
				}
			}
			// 構造物用の配置情報
			// SEB:Frame:オフセット:Y:Z:H:スクロール:間隔:個数:次:アニメ開始:アニメ待機
			private java.util.Vector MakeStructureTable()
			{
				java.util.Vector table = new java.util.Vector();
				// Far row heights are given relative to -GROUND_OFFSET. Rows are appended in the
				// order listed, and a landform_ outside 0 to 9 gets an empty table.
				int r = -GROUND_OFFSET;
				switch (landform_)
				{
					case 0:
						AddStructure(table , 7 , 0 , 0 , r-20 , -2000 , 0 , 50);
						AddStructure(table , 15 , 0 , 0 , r-38 , -3000 , 0 , 3);
						break;
					case 1:
						AddStructure(table , 5 , 0 , 0 , -53 , -500 , 0 , 80 , 60 , 1 , 180);
						AddStructure(table , 5 , 1 , 340 , -57 , -500 , 0 , 70 , 60 , 1 , 350);
						AddStructure(table , 0 , 0 , 200 , -59 , -500 , 0 , 65 , 40 , 1 , 500);
						AddStructure(table , 0 , 0 , 740 , -61 , -500 , 0 , 60 , 40 , 2 , 1840);
						AddStructure(table , 0 , 1 , 60 , -55 , -500 , 0 , 75 , 60 , 1 , 250);
						AddStructure(table , 4 , 0 , 0 , r-23 , -2000 , 0 , 50);
						AddStructure(table , 16 , 0 , 0 , r-33 , -3000 , 0 , 3);
						break;
					case 2:
						AddStructure(table , 12 , -1 , 60 , -73 , -1000 , 0 , 100 , 100 , 2 , 740 , 0 , 4);
						AddStructure(table , 12 , -1 , 200 , -72 , -1000 , 0 , 100 , 0 , 1 , 300 , 0 , 4);
						AddStructure(table , 8 , -1 , 100 , -72 , -1000 , 0 , 100 , 0 , 1 , 150 , 0 , 4);
						AddStructure(table , 8 , -1 , 340 , -68 , -1000 , 0 , 100 , 0 , 1 , 280 , 1 , 4);
						AddStructure(table , 8 , -1 , 140 , -70 , -1000 , 0 , 100 , 0 , 1 , 460 , -4 , 4);
						AddStructure(table , 9 , -1 , 0 , r-24 , -2000 , 0 , 100 , -1 , -1 , 0 , 0 , 4);
						AddStructure(table , 25 , 0 , 0 , r-30 , -3000 , 0 , 3);
						break;
					case 3:
						AddStructure(table , 2 , 0 , 0 , -55 , -500 , 0 , 80 , 60 , 2 , 1140);
						AddStructure(table , 2 , 1 , 200 , -59 , -500 , 0 , 70 , 60 , 1 , 200);
						AddStructure(table , 2 , 0 , 200 , -61 , -500 , 0 , 65 , 40 , 1 , 720);
						AddStructure(table , 2 , 1 , 740 , -63 , -500 , 0 , 60 , 80 , 2 , 1860);
						AddStructure(table , 2 , 0 , 60 , -57 , -500 , 0 , 75 , 60 , 1 , 360);
						AddStructure(table , 23 , 0 , 0 , r-27 , -2000 , 0 , 50);
						AddStructure(table , 55 , 0 , 0 , r-45 , -3000 , 0 , 3);
						break;
					case 4:
						AddStructure(table , 18 , 0 , -40 , r-26 , -4000 , 2 , 3 , 0 , 1 , 300);
						break;
					case 5:
						AddStructure(table , 47 , 0 , 0 , r-20 , -2000 , 0 , 50);
						AddStructure(table , 48 , 0 , 0 , r-28 , -3000 , 0 , 3);
						break;
					case 6:
						AddStructure(table , 39 , 0 , 0 , r-30 , -2000 , 0 , 50);
						AddStructure(table , 38 , 0 , 0 , r-71 , -3000 , 0 , 3);
						break;
					case 7:
						AddStructure(table , 40 , 1 , 0 , r-15 , -1500 , 0 , 50);
						AddStructure(table , 40 , 0 , 0 , r-75 , -2000 , 0 , 25);
						AddStructure(table , 43 , 0 , 0 , r-87 , -3000 , 0 , 3);
						// Landform 7 centres two rows vertically. py is half of the game height
						// beyond 240, so a 320-high view gives py 40 and a Y of 50.
						int py = (GameView.GetInstance().GetGameHeight() - 240) / 2;
						AddStructure(table , 44 , 0 , 50 , py + 10 , 0 , 0 , 125 , 200);
						AddStructure(table , 41 , 0 , 100 , py + 10 , 0 , 0 , 125 , 200);
						break;
					case 8:
						AddStructure(table , 26 , 0 , -200 , r-8 , -500 , 0 , 90 , 43 , 4 , 1100);
						AddStructure(table , 26 , 1 , -200 , r-8 , -500 , 0 , 90 , 0 , 1 , 1100);
						AddStructure(table , 31 , 0 , -90 , r-13 , -500 , 0 , 90 , 0 , 1 , 1100);
						AddStructure(table , 30 , 0 , -190 , r-15 , -500 , 0 , 90 , 30 , 3 , 1100);
						AddStructure(table , 33 , 0 , 60 , r-11 , -500 , 0 , 90 , 0 , 1 , 1100);
						AddStructure(table , 26 , 0 , 263 , r-12 , -500 , 0 , 90 , 43 , 1 , 1100);
						AddStructure(table , 26 , 1 , 288 , r-5 , -500 , 0 , 90 , 0 , 1 , 1100);
						AddStructure(table , 31 , 0 , 300 , r-6 , -500 , 0 , 90 , 50 , 3 , 1100);
						AddStructure(table , 27 , 0 , 492 , r-8-4 , -500 , 0 , 90 , 20 , 4 , 1100);
						AddStructure(table , 27 , 0 , 500 , r-8 , -500 , 0 , 90 , 20 , 4 , 1100);
						AddStructure(table , 34 , 0 , -50, r-29 , -500 , 0 , 75 , 0 , 1 , 1200);
						AddStructure(table , 34 , 0 , 550 , r-29 , -500 , 0 , 75 , 45 , 2 , 1200);
						AddStructure(table , 35 , 0 , 0 , r-34 , -2000 , 0 , 75);
						AddStructure(table , 28 , 0 , 0 , r-50 , -2500 , 0 , 50);
						AddStructure(table , 32 , 0 , 0 , r-56 , -3000 , 0 , 3);
						break;
					case 9:
						AddStructure(table , 50 , 0 , 0 , r-38 , -2000 , 0 , 50);
						AddStructure(table , 52 , 0 , 0 , r-45 , -3000 , 0 , 3);
						break;
				}
				return table;
			}
			/// <summary>
			/// The shorter overloads fill in defaults: step -1, which is resolved to the sprite
			/// width, num -1, next 0, and animation begin and wait of 0.
			/// </summary>
			private void AddStructure(java.util.Vector table , int seb , int frame , int offset , int y , int z , int h , int scrollRatio)
			{
				AddStructure(table , seb , frame , offset , y , z , h , scrollRatio , -1);
			}
			private void AddStructure(java.util.Vector table , int seb , int frame , int offset , int y , int z , int h , int scrollRatio , int step)
			{
				AddStructure(table , seb , frame , offset , y , z , h , scrollRatio , step , -1 , 0);
			}
			private void AddStructure(java.util.Vector table , int seb , int frame , int offset , int y , int z , int h , int scrollRatio , int step , int num , int next)
			{
				AddStructure(table , seb , frame , offset , y , z , h , scrollRatio , step , num , next , 0 , 0);
			}
			private void AddStructure(java.util.Vector table , int seb , int frame , int offset , int y , int z , int h , int scrollRatio , int step , int num , int next , int animBegin , int animWait)
			{
				// A step of -1 is replaced by index 2 of the bounding rect: the whole sheet's rect
				// when frame is -1, otherwise the given frame's rect.
				if (step == -1)
				{
					if (frame == -1)
					{
						step = apdat_.resStage_.seb[seb].GetBoundingRect()[2];
					}
					else
					{
						step = apdat_.resStage_.seb[seb].GetBoundingRect(frame)[2];
					}
				}
				int[] data = new int[STRUCT_END];
				data[STRUCT_SEB] = seb;
				data[STRUCT_FRAME] = frame;
				data[STRUCT_OFFSET] = offset;
				data[STRUCT_Y] = y;
				data[STRUCT_Z] = z;
				data[STRUCT_H] = h;
				data[STRUCT_SCROLL] = scrollRatio;
				data[STRUCT_STEP] = step;
				data[STRUCT_NUM] = num;
				data[STRUCT_NEXT] = next;
				data[STRUCT_ANIM_BEGIN] = animBegin;
				data[STRUCT_ANIM_WAIT] = animWait;
				table.AddElement(data);
			}
			/// <summary>
			/// Collects every stage sheet index this field will draw: the landform's resource list,
			/// each structure row and column 0 of the stage's extra landform rows. The result is in
			/// ascending order without duplicates. structureTable_ must already exist, so call this
			/// after Init.
			/// </summary>
			public int[] GetUsingSebList()
			{
				bool[] seb_list = new bool[apdat_.resStage_.seb.Length];
				for (int i = 0; i < AreaData.LANDFORMRESOURCES[landform_].Length; i++)
				{
					int seb = AreaData.LANDFORMRESOURCES[landform_][i];
					if (seb != -1)
					{
						seb_list[seb] = true;
					}
				}
				java.util.Vector table = structureTable_;
				for (int i = 0; i < table.Size(); i++)
				{
					int[] data = (int[])table.ElementAt(i);
					if (data[STRUCT_SEB] != -1)
					{
						seb_list[data[STRUCT_SEB]] = true;
					}
				}
				int[][] extLandform = stage_.GetExtLandform();
				for (int i = 0; i < extLandform.Length; i++)
				{
					seb_list[extLandform[i][0]] = true;
				}

				java.util.Vector up = new java.util.Vector();
				for (int i = 0; i < seb_list.Length; i++)
				{
					if (seb_list[i])
					{
						up.AddElement(new java.lang.JInteger(i));
					}
				}
				return Util.IntegerVectorToIntAry(up);
			}

			public int GetGroundArea()
			{
				// Only landform 4 reports ground area 1; every other landform reports 0.
				if (landform_ == 4) return 1;
				return 0;
			}

			//-------------------
			// 星を瞬かせる
			//-------------------
			
			public void BlinkStarlitSky()
			{
				// Does nothing unless a star field was built. With 300 stars it makes 60 random
				// picks and toggles each picked star's brightness between 0 and 1; an index picked
				// twice is toggled back.
				if (starlitSkyList_ == null) return;
				int num = starlitSkyList_.Length / 5;
				for (int i = 0; i < num; i++) 
				{
					int ind = Util.Random(starlitSkyList_.Length);
					starlitSkyList_[ind][Field.STARP_BRIGHT]=(starlitSkyList_[ind][Field.STARP_BRIGHT]+1) % 2;
				}
			}

			//---------------------
			// マップチップ関連
			//---------------------
			// マップチップの直交座標を求める
			static int[] getCellPosition_result = new int[2];
			/// <summary>
			/// Offsets the shared GetCellPosition array in place by STRUCT_ANIM_WAIT (11) in X and
			/// 8 in Y. The result is that same static array, so the next call to either method
			/// overwrites it.
			/// </summary>
			public static int[] GetCellCenter(int xi , int yi)
			{
				int[] cellScreenP = GetCellPosition(xi, yi);
				cellScreenP[0] += Field.STRUCT_ANIM_WAIT;
				cellScreenP[1] += 8;
				return cellScreenP;
			}
			/// <summary>
			/// Each column moves 30 right, and each row moves 8 left and 16 down. Example: cell
			/// (2,1) gives (52,16). The returned array is static and shared, so copy the values
			/// before calling again.
			/// </summary>
			public static int[] GetCellPosition(int xi , int yi)
			{
				int[] result = getCellPosition_result;
				result[0] = xi*FLY_ALTITUDE + yi*-8;
				result[1] = xi*0 + yi*16;
				return result;
			}
			//マップチップ座標を直交座標から求める
			static int[] getCellLocation_tmp = new int[2];
			/// <summary>
			/// Inverse of GetCellPosition, also returning a shared static array.
			/// </summary>
			public static int[] GetCellLocation (int x, int y)
			{
				int range = 100;
				// Adding 100 cells' worth before dividing and subtracting it after keeps the
				// dividend positive, so integer division rounds down for cells down to -100.
				// Example (52,16): 16*-8/16 is -8, so x becomes 60, and (60+3000)/30-100 is 2. For
				// y, (16+1600)/16-100 is 1, giving cell (2,1).
				getCellLocation_tmp[0] = ((x - y * -8 / 16) + range * FLY_ALTITUDE)/FLY_ALTITUDE - range;
				getCellLocation_tmp[1] = (y + range * 16) / 16 - range;
				return getCellLocation_tmp;
			}
			/// <summary>
			/// Returns null instead of throwing when the grid is not built or the point falls
			/// outside it.
			/// </summary>
			public FieldChip GetMapChipFromPosition(int x , int y)
			{
				int[] cell = GetCellLocation(x , y);

				if (mapchips_ == null || cell == null
					|| cell[1] < 0 || mapchips_.Length <= cell[1]
					|| mapchips_[cell[1]] == null
					|| cell[0] < 0 || mapchips_[cell[1]].Length <= cell[0]) return null;
				
				return mapchips_[cell[1]][cell[0]];
			}
			//群を作る
			public FieldGroup MakeEnemyGroup(FieldChip chip)
			{
				// Builds the enemy group for a chip, or a random group when chip is null. Boss
				// chips (event 1) take the quest's or the stage's boss list, battle events take
				// their enemy list, and an empty list falls back to MakeRandomEnemies. Each listed
				// creature raises creatureNum_. Units fill front slots 0 to 3 and then the rear,
				// and the leader's creature gets a level bonus. Returns null when no creature is
				// found.
				Quest quest = null;
				MapEventData eventData = null;
				int[][] bosses = null;
				int bossLevelOffset = -1;
				int bossLeader = -1;
				int area = -1;
				// A quest's level overrides the stage level here; battle events reset it below.
				int level = stage_.GetLevel();
				if (quest_ != null) level = quest_.level_;
				if (chip != null && chip.eventId_ != -1)
				{
					if (chip.eventId_ == 1)
					{
						if (quest_ != null)
						{
							quest = quest_;
							bosses = quest_.boss_;
							bossLevelOffset = quest_.data_.bossLevelOffset_;
							bossLeader = quest_.bossLeader_;
						}
						else
						{
							bosses = stage_.boss_;
							bossLevelOffset = stage_.bossLevelOffset_;
							bossLeader = stage_.bossLeader_;
						}
					}
					else if (chip.eventId_ >= 100)
					{
						MapEventData event_ = apdat_.mapEventData_[chip.eventId_-100];
						if (event_.IsBattle() && event_.state_ != 2)
						{
							eventData = event_;
							bosses = event_.enemy_;
							bossLevelOffset = event_.bossLevelOffset_;
							bossLeader = event_.enemyLeader_;

						    // Battle events use the stage level plus their positive offset, even
						    // when a quest is active; a zero or negative offset adds nothing.
						    // Example: stage level 12 with offset 3 gives 15.
						    level = stage_.GetLevel();
						    if (event_.enemyLevelOffset_ > 0)
						    {
						      level += event_.enemyLevelOffset_;
						    }
						}
					}
					// A chip with any event and no offset of its own gets a boss bonus of 2. A
					// null chip or a chip with event -1 keeps -1 and skips the boss step below.
					if (bossLevelOffset == -1)
					{
						bossLevelOffset = 2;
					}
				}
				// クリーチャー数をカウント
				int num = 0;
				// Each row holds the creature id at 0 and a level adjustment at 1, where -1 means
				// none; an id of -1 marks an empty slot.
				if (bosses != null)
				{
					for (int i = 0; i < bosses.Length; i++)
					{
						if (bosses[i][0] == -1) continue;
						int id = bosses[i][0];
						creatureNum_[id]++;
						num++;
					}
				}

				// クリーチャーがまったくいないときは，ランダムに出現させる
				if (num == 0)
				{
					// Random rows get -1 as their level adjustment and take the area chosen by the
					// draw. Padding slots are -1 and are not counted.
					bool boss = false;
					if (chip != null && chip.eventId_ == 1)
					{
						boss = true;
					}
					int[][] chara = MakeRandomEnemies(boss);
					bosses = java.util.JTool.MakeArray<int[][]>(new []{chara[0].Length , 2});
					for (int i = 0; i < bosses.Length; i++)
					{
						bosses[i][0] = chara[0][i];
						bosses[i][1] = -1;
					}
					area = chara[1][0];
					for (int i = 0; i < bosses.Length; i++)
					{
						if (bosses[i][0] != -1) num++;
					}
				}
				// Without any creature there is no group; Init only adds non-null results.
				if (num <= 0) return null;

				FieldGroup group = new FieldGroup();
				group.Init(this , chip , 1);
				group.battleScriptQuest_ = quest;
				group.battleScriptEvent_ = eventData;

				// 地平があるかどうか見る
				if (area == -1)
				{
					// When the area is still unknown, the first creature whose base area is not 2
					// decides. If all are 2, the area stays 2.
					for (int i = 0; i < bosses.Length; i++)
					{
						if (bosses[i][0] == -1) continue;
						CreatureData creature = apdat_.creatureData_[bosses[i][0]];
						area = creature.baseArea_;
						if (area != 2) break;
					}
				}
				group.area_ = area;

				//----------------------------
				// ユニット作成
				//----------------------------
				for (int i = 0; i < bosses.Length; i++)
				{
					if (bosses[i][0] == -1) continue;
					CreatureData creature = apdat_.creatureData_[bosses[i][0]];
					int fieldLevel = level;
					if (bosses[i][1] != -1) fieldLevel += bosses[i][1];

					Fighter fighter = new Fighter();
					// Flying is requested only outside area 2 and only for creatures marked as
					// flying.
					fighter.Init(1 , creature , fieldLevel , 100 , area != 2 && creature.IsFlying() , 1);
					fighter.SetArea(area);
					fighter.SetShockRange();
					fighter.SetShapeParts();

					// Area 2 fighters sit at height 3000. Flying ones sit at FLY_ALTITUDE with
					// shock range index 2 set to 15, and the rest stay on the ground.
					if (fighter.GetArea() == 2)
					{
						fighter.SetPosition(0 , 0 , 3000);
					}
					else if (fighter.IsFlying())
					{
						fighter.SetPosition(0 , 0 , FLY_ALTITUDE);
						fighter.shockRange_[2] = 15;
					}
					else
					{
						fighter.SetPosition(0 , 0 , 0);
					}

					FieldUnit unit = new FieldUnit();
					unit.Init(2 , fighter);
					// The slot follows the raw row index, so an empty row before a creature shifts
					// its slot; rows 4 and later go to the rear.
					if (i < 4)
					{
						group.SetFrontUnit(unit , i);
					}
					else
					{
						group.SetRearUnit(unit);
					}
					
					// Marks the first unit whose creature id matches the listed leader id.
					// GetLeader below decides the leader used for the bonus.
					if (group.leader_ == null && bossLeader == creature.id_) group.leader_ = unit;
				}

				//----------------------------
				// ボス補正
				//----------------------------
				FieldUnit leader = group.GetLeader();
				// Every unit sharing the leader's creature gets bossLevelOffset added to its
				// fighter and token levels, then has its status recomputed and refilled from
				// statusMax_. Example: leader level 10 with offset 2 becomes 12.
				if (bossLevelOffset != -1 && leader != null)
				{
					for (int i = 0; i < group.unitList_.Size(); i++)
					{
						FieldUnit unit = (FieldUnit)group.unitList_.ElementAt(i);
						if (unit.fighter_.creature_ == leader.fighter_.creature_)
						{
							unit.fighter_.level_ += bossLevelOffset;
							unit.token_.level_ += bossLevelOffset;
							for (int j = 0; j < 2; j++)
							{
								unit.fighter_.UpdateStatus();
								System.Array.Copy(unit.fighter_.statusMax_ , 0 , unit.fighter_.status_ , 0 , unit.fighter_.status_.Length);
							}
						}
					}
				}

				return group;
			}

			public FieldGroup MakeEnemyGroup()
			{	
				return MakeEnemyGroup(null);
			}

			/// <summary>
			/// Draws a random enemy list for a group. The count comes from GetEnemiesNum plus the
			/// player group's increase, and the area alternates through encountArea_. Returns
			/// creature ids in a row sized by AppData.ClampMin of the count and 8 with the rest -1,
			/// plus a one-element array holding the area used.
			/// </summary>
			private int[][] MakeRandomEnemies(bool boss)
			{
				//------------------
				// 敵の編成
				//------------------
				int num = GetEnemiesNum(boss);

				//------------------
				// 敵数増加スキル
				//------------------
				if (myGroup_ != null) 
				{
					num+=myGroup_.GetEnemyIncrease();
				}

				//------------------
				// 敵の出現
				//------------------
				int[] numTemp = Util.ArrayCopy(creatureNum_);
				int numTemp2 = num;

				// 最初は主な地形から抽選，だめだったら副の地形を使用
				int[] enemies = null;
				// The flag flips on every call whatever the outcome, so the next random group
				// starts from the other area.
				bool encountArea = encountArea_;
				encountArea_ = !encountArea_;
				int area = -1;
				for (int i = 0; i < 2; i++)
				{
					area = encountArea ? 2 : data_.GetLandArea();
					enemies = MakeRandomEnemies(area , num);
					// If the first area cannot supply the full count, creatureNum_ and num are
					// restored and the other area is tried. Its result is used even if it is also
					// short.
					if (i == 0 && enemies.Length < num)
					{
						System.Array.Copy(numTemp , 0 , creatureNum_ , 0 , creatureNum_.Length);
						num = numTemp2;
						encountArea = !encountArea;
					}
					else
					{
						break;
					}
				}

				//-----------------
				// 戻り値
				//-----------------
				int[][] data = new int[2][];
				data[0] = new int[AppData.ClampMin(enemies.Length, 8)];
				Util.ArrayInit(data[0] , -1);
				for (int i = 0; i < enemies.Length; i++)
				{
					data[0][i] = enemies[i];
				}
				data[1] = new int[]{area};

				return data;
			}

			/// <summary>
			/// Normal encounters ease from enemies_[0] to enemies_[1] over encount_.Length-1 steps
			/// at position randomEncount_. Bosses read the enemies_ index that AppData.ClampMax
			/// gives for 2 and the last index.
			/// </summary>
			public int GetEnemiesNum(bool boss)
			{
				//------------------
				// 敵数決定
				//------------------
				int enemyNum = Graph.Easing(	stage_.enemies_[0] , 
												stage_.enemies_[1] , 
												stage_.encount_.Length - 1 , 
												randomEncount_,
												0);
				if (boss)
				{
					enemyNum = stage_.enemies_[AppData.ClampMax(2,stage_.enemies_.Length-1)];
				}
				return enemyNum;
			}

			public int[] MakeRandomEnemies(int area , int num)
			{
				return MakeRandomEnemies(area, num, -1);
			}

			/// <summary>
			/// Weighted random draw of up to num creature ids that fit the area, skipping
			/// excludeCreatureId and honouring each spawn row's caps, sorted largest sprite first.
			/// It raises creatureNum_ for each pick, so callers that discard the result restore the
			/// counts themselves.
			/// </summary>
			public int[] MakeRandomEnemies(int area , int num , int excludeCreatureId)
			{
				java.util.Vector enemyList = new java.util.Vector();

				int[] numTemp = Util.ArrayCopy(creatureNum_);
				
				
				//------------------
				// 敵の選出
				//------------------
				for (int i = 0; i < 2; i++)
				{
					// creatureNumTemp counts picks within this pass only and enforces column 1 of
					// the spawn row. creatureNum_ persists across calls and enforces column 2.
					int[] creatureNumTemp = new int[apdat_.creatureData_.Length];
					int[][] summons = stage_.GetCreatures();
					int[] spawn = new int[summons.Length];
					java.util.Vector rare1Spawn = new java.util.Vector();

					// 土地に合った敵の中からランダムで選出して，数だけ配列に格納する
					int distAreaNum = 0;
					int distAreaNum2 = 0;

					while (num > 0)
					{
						int ratioSum = 0;

						Util.ArrayInit(spawn , 0);
						for (int j = 0; j < summons.Length; j++)
						{
							int[] data = summons[j];

							// 生息していない敵
							if (data[0] == -1) continue;

							int enemyDataNo = data[0];

							// 出現数の上限
							if (data[2] != -1 && creatureNum_[enemyDataNo] >= data[2]) continue;

							// 今回の選出での出現数の上限
							if (data[1] != -1 && creatureNumTemp[enemyDataNo] >= data[1]) continue;
							
							// 除外対象を除外する
							if (excludeCreatureId == enemyDataNo) continue;

							// 地形に合わなかったら弾く
							CreatureData enemyData = apdat_.creatureData_[enemyDataNo];
							if (!enemyData.IsArea(area)) continue;
							// In the first pass, until something has been picked, only creatures
							// whose base area equals area are eligible. Later picks and the second
							// pass accept any creature for which IsArea(area) holds.
							if (i == 0 && distAreaNum == 0 && enemyData.baseArea_ != area) continue;
							if (enemyData.lockRandomAppear_) continue;

							// レート算出
							spawn[j] = creatureRatio_[enemyData.id_];

							// レアリティが1の場合別枠
							if (data[3] == 1)
							{
								// Rare rows never add to the weighted sum. They are rolled only on
								// the first loop of a pass, and only when the creature has no
								// normal weight, has a positive rare weight, no other rare pick
								// was made this round, and Util.Random(10000) is below that
								// weight. A rare weight of 250 is a 2.5% chance.
								if (distAreaNum2 == 0
									&& spawn[j] <= 0
									&& 0 < creatureRatioRare_[enemyData.id_] && rare1Spawn.Size() == 0
									&& Util.Random(10000) < creatureRatioRare_[enemyData.id_])
								{
									rare1Spawn.AddElement(enemyData);
								}
							}
							else
							{
								// 合計値を計算
								ratioSum += spawn[j];
							}
						}
						// レアリティが1の敵を追加
						for (int j = rare1Spawn.Size() - 1; j >= 0 && num > 0; j--)
						{
						    // Rare picks are taken before the weighted pick and count against num.
						    CreatureData creatureData = (CreatureData)rare1Spawn.ElementAt(j);
						    enemyList.AddElement(creatureData);
						    creatureNum_[creatureData.id_]++;
						    creatureNumTemp[creatureData.id_]++;
						    num--;
						    distAreaNum++;
						}
						rare1Spawn.RemoveAllElements();
						// 選択できる敵がいなかったらここで中断
						if (ratioSum <= 0)
						{
							// When no normal creature has weight, the loop stops even if rare
							// picks were just added.
							break;
						}

						if (num > 0)
						{
						    // レートに従って次のクリーチャーを選択
						    int creatureIndex = Util.RandomChoice(spawn);
						    // Util.RandomChoice returns an index into spawn, which lines up with
						    // the summons rows.
						    int creatureDataId = summons[creatureIndex][0];
						    enemyList.AddElement(apdat_.creatureData_[creatureDataId]);
						    creatureNum_[creatureDataId]++;
						    creatureNumTemp[creatureDataId]++;
						    num--;
						    distAreaNum++;
						}
						distAreaNum2++;
					}

					// Stops once num is met. Otherwise, after the first pass, creatureNum_ goes
					// back to the snapshot taken at entry, and a second pass draws the remaining
					// count while enemyList keeps the earlier picks.
					if (num <= 0) break;

					// 選出しきれなかった場合は，出現数を戻してもう一度選出
					if (i == 0)
					{
						System.Array.Copy(	numTemp , 0 , creatureNum_ , 0 , numTemp.Length);
					}
				}

				//------------------
				// 敵のソート
				//	描画範囲の大きさ順に並び変える
				//------------------
				for (int i = 0; i < enemyList.Size()-1; i++)
				{
					// Bubble sort by the area of shape pattern 1's render rect, largest first;
					// equal areas keep their order.
					for (int j = enemyList.Size()-1; j > i; j--)
					{
						// 大きい順に並び変え
						CreatureData data1 = (CreatureData)enemyList.ElementAt(j-1);
						CreatureData data2 = (CreatureData)enemyList.ElementAt(j);
						int[] shape1 = data1.GetShape().patterns_[1].renderRect_;
						int[] shape2 = data2.GetShape().patterns_[1].renderRect_;
						if (shape1[2] * shape1[3] < shape2[2] * shape2[3])
						{
							Util.ArrayChange(enemyList , j-1 , j);
						}
					}
				}

				//------------------
				// 戻り値
				//------------------
				int[] ret = new int[enemyList.Size()];
				for (int i = 0; i < ret.Length; i++)
				{
					ret[i] =  ((CreatureData)enemyList.ElementAt(i)).id_;
				}
				return ret;
			}
			//---------------------
			// マップチップ関連
			//---------------------
			// マップチップの取得
			public FieldChip GetMapChip(int xi , int yi)
			{
				// Out-of-grid coordinates give null rather than an exception.
				if (xi < 0 || mapchips_[0].Length <= xi || yi < 0 || mapchips_.Length <= yi)
				{
					return null;
				}
				return mapchips_[yi][xi];
			}

			public int GetTurn()
			{
				return turn_;
			}

			public TownData GetTown()
			{
				return data_.GetTown();
			}

			/// <summary>
			/// Adds a field-wide enchant from a skill, or a permanent item enchant when skillId is
			/// -1. Returns false only when a higher-priority enchant of the same skill group blocks
			/// it. A grouped skill replaces the existing group member, while an ungrouped skill
			/// already present is refreshed in place instead of duplicated.
			/// </summary>
			public bool AddEnchant(Fighter from, int skillId, ItemData item)
			{
				//------------
				// 常時発動スキルの抽出
				//------------
				SkillData data = null;
				if (skillId != -1) data = apdat_.skillData_[skillId];

				//------------
				// 使用者レベルによる補正
				//------------
				int skillLevel = 1;
				if (from != null && data != null)
				{
					// The user's pilot skill level for this skill sets the enchant level; without
					// a user it is 1.
					skillLevel = from.pilot_.skillLevel_[data.id_];
				}
				
				//------------
				// エンチャントの追加
				//	グループごとに制限がついているので，
				//	制限に引っかかったら入れない．
				//------------
				if (data != null)
				{
					// 優先している場合は何もしない
					bool enchantOk = CheckEnchantPossible(skillId);
					if (enchantOk == false) return false;

					// グループの競合
					if (data.groupId_ != -1)
					{
						// The old group member is removed even when it is the same skill, so a
						// grouped skill is re-added fresh rather than refreshed by the loop below.
						Fighter.Enchant enchant1 = SearchEnchantGroup(data.groupId_);
						if (enchant1 != null)
						{
							DelEnchant(enchant1.skillId_);
						}
					}

					// IDが同じ場合
					for (int j = 0; j < enchants_.Size(); j++)
					{
						Fighter.Enchant enchant2 = (Fighter.Enchant)enchants_.ElementAt(j);
						if (enchant2.skillId_ == skillId)
						{
							enchant2.level_ = AppData.ClampMin(skillLevel , enchant2.level_);
							// Duration is enchantTurn_[0], plus a random 0 to (max-min) when a
							// second value is given; [3,5] gives 3, 4 or 5. A refresh only
							// lengthens the remaining turns and never shortens them.
							int turn = data.enchantTurn_[0];
							if (1 < data.enchantTurn_.Length)
							{
								turn += Util.Random(data.enchantTurn_[1] - data.enchantTurn_[0] + 1);
							}
							if (enchant2.turn_ < turn)
							{
								enchant2.turn_ = turn;
							}
							return true;
						}
					}
				}

				// エンチャントの追加
				Fighter.Enchant enchant = new Fighter.Enchant();
				enchant.from_ = from;
				enchant.skillId_ = skillId;
				enchant.itemId_ = item == null ? -1 : item.id_;
				enchant.level_ = skillLevel;
				if (data != null)
				{
					enchant.turn_ = data.enchantTurn_[0];
					if (1 < data.enchantTurn_.Length)
					{
						enchant.turn_ += Util.Random(data.enchantTurn_[1] - data.enchantTurn_[0] + 1);
					}
				}
				else
				{
					enchant.turn_ = -1;			// 永続
				}
				enchants_.AddElement(enchant);

				// ソート
				for (int i = 0; i < enchants_.Size()-1; i++)
				{
					for (int j = enchants_.Size()-1; j > i; j--)
					{
						Fighter.Enchant dataA = (Fighter.Enchant)enchants_.ElementAt(j-1);
						Fighter.Enchant dataB = (Fighter.Enchant)enchants_.ElementAt(j);
						// Bubble sort ascending by the skill's enchantOrder_ times 10. Item
						// enchants use -1000, so they sort ahead of any skill whose enchantOrder_
						// is above -100. Equal orders keep insertion order.
						int orderA = -1000;
						int orderB = -1000;
						if (dataA.skillId_ != -1) orderA = apdat_.skillData_[dataA.skillId_].enchantOrder_ * 10;
						if (dataB.skillId_ != -1) orderB = apdat_.skillData_[dataB.skillId_].enchantOrder_ * 10;
						if (orderA > orderB)
						{
							Util.ArrayChange(enchants_ , j-1 , j);
						}
					}
				}
				// The in-place refresh path above returns before this point, so only new entries
				// trigger it here.
				UpdateOverwriteCell();

				return true;
			}

			// 置き換えられるセルの更新
			private void UpdateOverwriteCell()
			{
				// Recomputes overwriteCell_ from scratch; when the value changes, every chip is
				// marked overwritable_ again.
				int lastOverwriteCell = overwriteCell_;
				overwriteCell_ = -99;
				for (int i = 0; i < enchants_.Size(); i++)
				{
					Fighter.Enchant enchant = (Fighter.Enchant)enchants_.ElementAt(i);
					
					// ワイルドチップ
					if (enchant.skillId_ == 125)
					{
						overwriteCell_ = -1;
					}
					// ランドラッシュ
					if (enchant.skillId_ == 126)
					{
						overwriteCell_ = 6;
					}
				}
				if(lastOverwriteCell != overwriteCell_)
				{
					for (int i = 0; i < mapchips_.Length; i++)
					{
						for (int j = 0; j < mapchips_[i].Length; j++)
						{
							if (mapchips_[i][j] != null)
							{
								mapchips_[i][j].overwritable_ = true;
							}
						}
					}
				}
			}

			/// <summary>
			/// Removes every entry with this skill id, walking backward so removals do not skip
			/// entries. Returns whether any entry was removed and reruns UpdateOverwriteCell either
			/// way.
			/// </summary>
			public bool DelEnchant(int skillId)
			{
				bool change = false;
				for (int i = enchants_.Size() - 1; i >= 0; i--)
				{
					Fighter.Enchant enchant = (Fighter.Enchant)enchants_.ElementAt(i);
					if (enchant.skillId_ != skillId) continue;

					change = true;
					enchants_.RemoveElementAt(i);
				}
				UpdateOverwriteCell();
				return change;
			}

			// エンチャント状態検索
			private Fighter.Enchant SearchEnchant(int skillId)
			{
				// Searches from the end, so when several entries share an id, the one nearest the
				// end of the sorted list is returned.
				for (int i = enchants_.Size() - 1; i >= 0; i--)
				{
					Fighter.Enchant enchant = (Fighter.Enchant)enchants_.ElementAt(i);

					if (enchant.skillId_ == skillId)
					{
						return enchant;
					}
				}
				return null;
			}

			// エンチャント可能チェック
			private bool CheckEnchantPossible(int skillId)
			{
				// Allows the enchant unless a current member of the same group has strictly higher
				// priority; equal priority lets the newcomer replace it.
				SkillData skillData = apdat_.skillData_[skillId];

				// グループ検査
				if (skillData.groupId_ != -1)
				{
					Fighter.Enchant enchant = SearchEnchantGroup(skillData.groupId_);
					if (enchant != null)
					{
						if (apdat_.skillData_[enchant.skillId_].priority_ > skillData.priority_)
						{
							return false;
						}
					}
				}

				return true;
			}

			// グループ検査
			private Fighter.Enchant SearchEnchantGroup(int skillGroupId)
			{
				// Item enchants (skill -1) never count as group members; the search runs from the
				// end of the list.
				for (int i = enchants_.Size() - 1; i >= 0; i--)
				{
					Fighter.Enchant enchant = (Fighter.Enchant)enchants_.ElementAt(i);
					if (enchant.skillId_ != -1)
					{
						if (apdat_.skillData_[enchant.skillId_].groupId_ == skillGroupId)
						{
							return enchant;
						}
					}
				}
				return null;
			}

			//---------------------
			// ターンを増やす
			//---------------------
			public bool PassageTurn()
			{
				// Saves the previous turn values, then resets the decimal part and
				// turnChangeFrame_ for the new turn.
				lastTurn_ = turn_;
				lastTurnDecimal_ = turnDecimal_;
				turn_ += 1;
				turnDecimal_ = 0;
				turnChangeFrame_ = 0;

				// ターン数
				for (int i = enchants_.Size() - 1; i >= 0; i--)
				{
					Fighter.Enchant enchant = (Fighter.Enchant)enchants_.ElementAt(i);
					if (enchant.turn_ == -1) continue;

					// Permanent enchants (-1) are skipped. Others count down and are removed once
					// below 0, so an enchant with 3 turns survives passes at 2, 1 and 0 and is
					// deleted on the fourth.
					enchant.turn_ -= 1;
					if (enchant.turn_ <= -1)
					{
						DelEnchant(enchant.skillId_);
					}
				}

				// True while the new turn is still within the limit. The limit is computed after
				// expired enchants are gone, so their bonuses no longer count.
				return turn_ <= GetTimeLimit();
			}

			//---------------------
			// 制限ターンの取得
			//---------------------
			public int GetTimeLimit()
			{
				// 常時発動スキルの効果をターン制限に加える
				int deltaTurn = 0;
				int deltaTurnRate = 0;
				for (int i = 0; i < enchants_.Size(); i++)
				{
					Fighter.Enchant enchant = (Fighter.Enchant)enchants_.ElementAt(i);
					// Skill enchants read the skill's enchantPotence_ and item enchants the item's
					// lunchPotence_; a null result adds nothing.
					int [][][][] potence = enchant.skillId_ != -1 ? apdat_.skillData_[enchant.skillId_].enchantPotence_ : apdat_.itemData_[enchant.itemId_].lunchPotence_;
					int[] add = SkillData.GetPotentValue(null , potence , 64 , 1 , null , 1, -1, enchant.GetItem());
					if (add == null) continue;
					deltaTurn += add[0];
					deltaTurnRate += add[1];
				}

				// 追加ターンと加算率
				int limit = timeLimit_ + deltaTurn;
				// The flat bonus is added first, then the percentage of that sum, truncated to an
				// integer. Example: limit 20, +5 turns and +10% gives 25 + 2 = 27.
				limit += limit * deltaTurnRate / 100;
				return limit;
			}

			public int GetLevel()
			{
				// A quest's level takes precedence over the stage level.
				if (quest_ != null) return quest_.level_;
				return stage_.GetLevel();
			}

			//---------------------
			// 遭遇データの抽出
			//---------------------
			public CreatureData[] GetUsingCreatureList()
			{
				// Marks creatures that are on the map in some group or can still spawn here; the
				// result is ordered by creature id.
				bool[] checkup = new bool[apdat_.creatureData_.Length];
				int[][] spawns = stage_.GetCreatures();
				// マップにいる
				for (int i = 0; i < groups_.Size(); i++)
				{
					FieldGroup group = (FieldGroup)groups_.ElementAt(i);
					for (int j = 0; j < group.unitList_.Size(); j++)
					{
						FieldUnit unit = (FieldUnit)group.unitList_.ElementAt(j);
						if (unit.fighter_.creature_ != null)
						{
							checkup[unit.fighter_.creature_.id_] = true;
						}
					}
				}
				// 湧くかもしれない
				for (int i = 0; i < spawns.Length; i++)
				{
					int[] data = spawns[i];
					if (data[0] == -1) continue;
					CreatureData creatureData = apdat_.creatureData_[data[0]];
					// A spawn row counts only if its creature got a positive normal or rare weight
					// in Init.
					if (creatureRatio_[creatureData.id_] <= 0 && creatureRatioRare_[creatureData.id_] <= 0) continue;
					checkup[creatureData.id_] = true;
				}

				java.util.Vector memoList = new java.util.Vector();
				for (int i = 0; i < checkup.Length; i++)
				{
					if (checkup[i])
					{
						memoList.AddElement(apdat_.creatureData_[i]);
					}
				}

				CreatureData[] result = new CreatureData[memoList.Size()];
				for (int i = 0; i < memoList.Size(); i++)
				{
					result[i] = (CreatureData)memoList.ElementAt(i);
				}
				return result;
			}

			//---------------------
			// 破棄
			//---------------------
			public void Dispose()
			{
				// Empties the shared vectors and drops references. The static AppData cache is
				// kept, and the field needs a new Init before reuse.
				if (groups_ != null) groups_.RemoveAllElements();
				groups_ = null;
				if (allUnitList_ != null) allUnitList_.RemoveAllElements();
				allUnitList_ = null;
				data_ = null;
				stage_ = null;
				quest_ = null;
				goal_ = null;
				myGroup_ = null;
				if (structureTable_ != null) structureTable_.RemoveAllElements();
				structureTable_ = null;
				starlitSkyTable_ = null;
				starlitSkyList_ = null;
				if (lightnings_ != null) lightnings_.RemoveAllElements();
				lightnings_ = null;
				mapchips_ = null;
				startPoint_ = null;
				goalPoint_ = null;
				cellList_ = null;
				view_ = null;
				creatureNum_ = null;
				creatureRatio_ = null;
				creatureRatioRare_ = null;
				if (enchants_ != null) enchants_.RemoveAllElements();
				enchants_ = null;
				creaturesDefeat_ = null;
			}
		}
	}
}
