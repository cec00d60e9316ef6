/*
 * Holds one stage's fixed definition together with the player's progress on it. The definition
 * comes from a tab-separated line (Load), from a binary challenge record (LoadChallenge) or from
 * MakeChallenge, which builds it. Every path then runs LoadNext, which derives the map size, drop
 * defaults, time limit and the map event ids. NewGame needs those results to reset progress and to
 * bind mapEvents_ from the shared apdat_ tables. Serialize and Deserialize store the progress, and
 * chalEmpty_ cuts both short after a common header. GetMap caches a padded, decorated render map
 * built by ExpandMap from a per-stage seed, and UpdateMap uses it while it scatters drop items and
 * rescue spots.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using bririlin.unity.util;
using bririlin.unity.graph;

using java.lang;
using java.io;
using java.util;

using game;
using game.field;

using main;

namespace data
{
/// <summary>
/// One stage, with its static layout and its progress fields side by side; most accessors read the
/// owning area through the static apdat_ link.
/// </summary>
public class StageData : BaseData
	{
		/// <summary>
		/// Shared by every stage; only the (int, string) constructor sets it, so stages built with
		/// the parameterless constructor need one of those to have run first.
		/// </summary>
		public static AppData apdat_;

		// 初期化用
		public int area_;
		public string name_;
		/// <summary>
		/// Negative one means GetBaseLevel derives the level from the area's stageLevel_ range;
		/// ResetLevel and guerrilla loading may overwrite it.
		/// </summary>
		private int level_;
		public int bossLevelOffset_;
		public int timeLimitAdd_;
		/// <summary>
		/// Percentage that LoadNext applies to the computed time limit before timeLimitAdd_ is
		/// added.
		/// </summary>
		public int timeLimitRatio_;
		/// <summary>
		/// Negative one makes GetPrizeGold fall back to the area's range and then to the level
		/// formula.
		/// </summary>
		private int prizeGold_;
		private int prizeRankPoint_;
		public int firstPrizeItem_;
		public int firstPrizeItemNum_;
		public int achievePrizeItem_;
		public int achievePrizeItemNum_;
		public int[] enemies_;
		public int[] encount_;
		public int[][] boss_;
		public int bossLeader_;
		public int[][] findsScript_;
		public int[][] clearScript_;
		public string explain_;
		/// <summary>
		/// Indexed [y][x][MC_*]; an MC_EVENT value of 100 or more holds a map event id plus 100,
		/// and 7 marks a town.
		/// </summary>
		public int[][][] mapchips_;
		/// <summary>
		/// Each entry is indexed by CHIPPARAM_* and each parameter is itself an int array, so the
		/// fill ratio is read as [CHIPPARAM_FILL_RATIO][0].
		/// </summary>
		public int[][][] landChips_;
		public int[][][] sceneChips_;
		/// <summary>
		/// Rows of {event value, percentage or -1}; ExpandMap turns them into event counts on route
		/// cells.
		/// </summary>
		public int[][] distribution_;
		/// <summary>
		/// Rows with FDROP_* columns; LoadNext replaces their -1 entries in place with defaults.
		/// </summary>
		public int[][] dropItemBase_;
		/// <summary>
		/// Seeds Util's generator in ExpandMap so that a stage gets the same decoration every time;
		/// -1 is replaced by id_.
		/// </summary>
		private int seed_;
		/// <summary>
		/// Drives the time limit, the default drop counts and the number of checkpoints that
		/// MakeCheckPoints creates.
		/// </summary>
		public int cellsNum_;
		public int goalDist_;

		/// <summary>
		/// Indices into one landChips_ or sceneChips_ entry. ExpandMap also uses FILL_RATIO and
		/// FILL_PAT as indices into map cells, where they land on MC_LAND and MC_ROUTE.
		/// </summary>
		private const int CHIPPARAM_FILL_RATIO = 0;
		private const int CHIPPARAM_FILL_PAT = 1;
		private const int CHIPPARAM_LINES = 2;
		private const int CHIPPARAM_FRAMES = 3;

		public int stageNo_;

		// stage.dat Line1 flag_
		// 訪れた時点で発見扱いになる
		public const int FLAG_INIT_FIND = 0x1;

		// セーブデータ
		public const int STATE_UNFOUND = 0;
		public const int STATE_FOUND = 1;
		public const int STATE_CLEAR = 2;
		public const int STATE_LOST = 3;
		/// <summary>
		/// Found but not cleared yet.
		/// </summary>
		public const int STATE_UNCLEAR = STATE_FOUND;
		public const int STATE_SUCCEED = STATE_CLEAR;
		/// <summary>
		/// A challenge stage replaced by a newer one.
		/// </summary>
		public const int STATE_INVISIBLE = STATE_LOST;
		/// <summary>
		/// Map chip events (mapchips_[y][x][MC_EVENT]) as the challenge map generator names them.
		/// </summary>
		public const int EVENT_GENERATOR = game.field.FieldChip.EVENT_ENEMY;
		public const int EVENT_BATTLE = game.field.FieldChip.EVENT_GOAL;
		public const int EVENT_COCKPIT = game.field.FieldChip.EVENT_START;
		public const int EVENT_DAMAGE = game.field.FieldChip.EVENT_RED;
		public const int EVENT_MEDAL = game.field.FieldChip.EVENT_YELLOW;
		public const int EVENT_FREE = game.field.FieldChip.EVENT_BLUE;
		public int state_;
		public bool new_;
		public int tryCnt_;
		public int clearCnt_;
		/// <summary>
		/// Last visit ratio in hundredths of a percent, the scale CalcAchieveRatio returns (10000
		/// means every route cell seen).
		/// </summary>
		public int achieveRatio_;
		/// <summary>
		/// NewGame sets it to -1, so that value marks a stage with no recorded result.
		/// </summary>
		public int highscoreTurn_;
		public int timeLimit_;
		public bool acquireFirstPrize_;
		public bool acquireAchievePrize_;

		/// <summary>
		/// Column indices of one map cell; MC_END is the cell length used for expanded maps. MC_SRC
		/// is filled only in the expanded map and holds the packed source x and y.
		/// </summary>
		public const int MC_LAND = 0;
		public const int MC_ROUTE = 1;
		public const int MC_EVENT = 2;
		public const int MC_SRC = 3;
		public const int MC_END = 4;
		/// <summary>
		/// Zero means unopened. Only cells equal to 2 are saved, and Deserialize restores them as
		/// 2; CalcAchieveRatio counts any nonzero cell.
		/// </summary>
		public byte[][] visibleMapChips_;
		// 描画のために拡張されたマップ
		private int[][][] expandMap_;

		/// <summary>
		/// Column indices of a drop row; Deserialize reads six ints per row, the same as FDROP_END.
		/// </summary>
		public const int FDROP_ITEM = 0;
		public const int FDROP_DICE_MIN = 1;
		public const int FDROP_DICE_MAX = 2;
		public const int FDROP_LOCK_RATIO = 3;
		public const int FDROP_VALUE = 4;
		public const int FDROP_NUM = 5;
		public const int FDROP_END = 6;
		/// <summary>
		/// Per drop row, how many of its items UpdateMap has already put on the field.
		/// </summary>
		public int[] appearDropItems_;
		/// <summary>
		/// DataPack items lying on the field; UpdateMap gives each the options {opt0, x, y, lock,
		/// 1} and removes those whose option 4 has dropped to zero.
		/// </summary>
		public Vector fieldDropItems_;
		/// <summary>
		/// Total drops collected, saved as a short.
		/// </summary>
		public int acquireDropItem_;
		/// <summary>
		/// Working copy of dropItemBase_ for the current game; UseBell raises its FDROP_NUM values.
		/// </summary>
		public int[][] dropItems_;
		/// <summary>
		/// Each use raises GetLevel, GetBellCost and the counts in GetCasketInfo.
		/// </summary>
		public int bellUseNum_;

		/// <summary>
		/// Bound by NewGame from mapEventIds_; its entries are the shared objects in
		/// apdat_.mapEventData_.
		/// </summary>
		public MapEventData[] mapEvents_;
		/// <summary>
		/// Event ids gathered by LoadNext in row-major map order, which is the order of mapEvents_.
		/// </summary>
		private int[] mapEventIds_;
		public bool existTown_;

		// 現在の状態から設定されるもの
		public int width_;
		public int height_;

		// 難易度補正済みのレベル
		public int chalLandform_;
		/// <summary>
		/// Rows of {creature index, effect, maximum count, maximum level, weight} built by
		/// MakeChallenge.
		/// </summary>
		public int[][] chalCreatures_;
		/// <summary>
		/// When true the stage has no map: LoadNext and NewGame do nothing, and both stream formats
		/// stop after their header. ChangeState sets it on STATE_LOST.
		/// </summary>
		public bool chalEmpty_;

		/// <summary>
		/// Used before LoadChallenge or MakeChallenge fill the object; it does not set apdat_.
		/// </summary>
		public StageData()
		{
		}

		public StageData(int no, string src)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}

			id_ = no;

			Load(src);
		}

		/// <summary>
		/// Reads the fields in a fixed column order through the tmp cursor, so a new column must be
		/// added at the matching position; the final column sets the inherited flag_. LoadNext then
		/// derives the dependent values.
		/// </summary>
		public void Load(string src)
		{
			int tmp = 0;
			string[] ary = StringUtil.Split(src, "\t");

			// 初期化用
			area_ = JInteger.ParseInt(ary[tmp++]);
			name_ = ary[tmp++];
			level_ = JInteger.ParseInt(ary[tmp++]);
			bossLevelOffset_ = JInteger.ParseInt(ary[tmp++]);
			timeLimitAdd_ = JInteger.ParseInt(ary[tmp++]);
			timeLimitRatio_ = JInteger.ParseInt(ary[tmp++]);
			prizeGold_ = JInteger.ParseInt(ary[tmp++]);
			prizeRankPoint_ = JInteger.ParseInt(ary[tmp++]);
			firstPrizeItem_ = JInteger.ParseInt(ary[tmp++]);
			firstPrizeItemNum_ = JInteger.ParseInt(ary[tmp++]);
			achievePrizeItem_ = JInteger.ParseInt(ary[tmp++]);
			achievePrizeItemNum_ = JInteger.ParseInt(ary[tmp++]);
			enemies_ = Util.GetIntArray(ary[tmp++]);
			encount_ = Util.GetIntArray(ary[tmp++]);
			boss_ = Util.GetInt2Array(ary[tmp++]);
			bossLeader_ = JInteger.ParseInt(ary[tmp++]);
			findsScript_ = EventData.ReadScript(ary[tmp++]);
			clearScript_ = EventData.ReadScript(ary[tmp++]);
			explain_ = ary[tmp++];
			mapchips_ = Util.GetInt3Array(ary[tmp++]);
			landChips_ = Util.GetInt3Array(ary[tmp++]);
			sceneChips_ = Util.GetInt3Array(ary[tmp++]);
			distribution_ = Util.GetInt2Array(ary[tmp++]);
			seed_ = JInteger.ParseInt(ary[tmp++]);
			dropItemBase_ = Util.GetInt2Array(ary[tmp++]);
			cellsNum_ = JInteger.ParseInt(ary[tmp++]);
			goalDist_ = JInteger.ParseInt(ary[tmp++]);
			flag_ = JInteger.ParseInt(ary[tmp++]);

			LoadNext();
		}

		// 冒険チャレンジ用
		public void LoadChallenge(InputStream stream)
		{
			id_ = StreamUtil.ReadInt(stream);
			stageNo_ = StreamUtil.ReadInt(stream);
			area_ = StreamUtil.ReadInt(stream);
			name_ = StreamUtil.ReadString(stream);
			level_ = StreamUtil.ReadInt(stream);
			chalLandform_ = StreamUtil.ReadInt(stream);
			chalEmpty_ = StreamUtil.ReadBoolean(stream);
			// An empty challenge carries only its header, so the method returns before LoadNext
			// and the map-dependent fields keep their previous values.
			if (chalEmpty_) {
				return;
			}
			chalCreatures_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			bossLevelOffset_ = StreamUtil.ReadInt(stream);
			timeLimitAdd_ = StreamUtil.ReadInt(stream);
			timeLimitRatio_ = StreamUtil.ReadInt(stream);
			prizeGold_ = StreamUtil.ReadInt(stream);
			prizeRankPoint_ = StreamUtil.ReadInt(stream);
			firstPrizeItem_ = StreamUtil.ReadInt(stream);
			firstPrizeItemNum_ = StreamUtil.ReadInt(stream);
			achievePrizeItem_ = StreamUtil.ReadInt(stream);
			achievePrizeItemNum_ = StreamUtil.ReadInt(stream);
			enemies_ = StreamUtil.ReadArray<int[]>(stream, 4);
			encount_ = StreamUtil.ReadArray<int[]>(stream, 4);
			boss_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			bossLeader_ = StreamUtil.ReadInt(stream);
			findsScript_ = StreamUtil.ReadArray<int[][]>(stream, 4); 
			clearScript_ = StreamUtil.ReadArray<int[][]>(stream, 4); 
			explain_ = StreamUtil.ReadString(stream);
			mapchips_ = StreamUtil.ReadArray<int[][][]>(stream, 4);
			landChips_ = StreamUtil.ReadArray<int[][][]>(stream, 4);
			sceneChips_ = StreamUtil.ReadArray<int[][][]>(stream, 4);
			distribution_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			seed_ = StreamUtil.ReadInt(stream);
			dropItemBase_ = StreamUtil.ReadArray<int[][]>(stream, 4);
			cellsNum_ = StreamUtil.ReadInt(stream);
			goalDist_ = StreamUtil.ReadInt(stream);
			flag_ = StreamUtil.ReadInt(stream);

			// Rows whose first column is 258 are removed again on every load, not only when
			// MakeChallenge builds the list.
			List<int[]> list = new List<int[]>();
			for (int i = 0; i < chalCreatures_.Length; i++) {
				if (chalCreatures_[i][0] == 258) {	// 258はウェアウルフ、強いので冒険チャレンジの敵からは外す
					continue;
				}
				list.Add(chalCreatures_[i]);
			}
			chalCreatures_ = list.ToArray();

			LoadNext();
		}

		/// <summary>
		/// Writes the record that LoadChallenge reads, field for field; an empty challenge writes
		/// only its header, ending with the flag.
		/// </summary>
		public void SaveChallenge(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, id_);
			StreamUtil.WriteInt(stream, stageNo_);
			StreamUtil.WriteInt(stream, area_);
			StreamUtil.WriteString(stream, name_);
			StreamUtil.WriteInt(stream, level_);
			StreamUtil.WriteInt(stream, chalLandform_);
			StreamUtil.WriteBoolean(stream, chalEmpty_);
			if (chalEmpty_) {
				return;
			}

			StreamUtil.WriteArray(stream, chalCreatures_, 4);
			StreamUtil.WriteInt(stream, bossLevelOffset_);
			StreamUtil.WriteInt(stream, timeLimitAdd_);
			StreamUtil.WriteInt(stream, timeLimitRatio_);
			StreamUtil.WriteInt(stream, prizeGold_);
			StreamUtil.WriteInt(stream, prizeRankPoint_);
			StreamUtil.WriteInt(stream, firstPrizeItem_);
			StreamUtil.WriteInt(stream, firstPrizeItemNum_);
			StreamUtil.WriteInt(stream, achievePrizeItem_);
			StreamUtil.WriteInt(stream, achievePrizeItemNum_);
			StreamUtil.WriteArray(stream, enemies_, 4);
			StreamUtil.WriteArray(stream, encount_, 4);
			StreamUtil.WriteArray(stream, boss_, 4);
			StreamUtil.WriteInt(stream, bossLeader_);
			StreamUtil.WriteArray(stream, findsScript_, 4); 
			StreamUtil.WriteArray(stream, clearScript_, 4); 
			StreamUtil.WriteString(stream, explain_);
			StreamUtil.WriteArray(stream, mapchips_, 4);
			StreamUtil.WriteArray(stream, landChips_, 4);
			StreamUtil.WriteArray(stream, sceneChips_, 4);
			StreamUtil.WriteArray(stream, distribution_, 4);
			StreamUtil.WriteInt(stream, seed_);
			StreamUtil.WriteArray(stream, dropItemBase_, 4);
			StreamUtil.WriteInt(stream, cellsNum_);
			StreamUtil.WriteInt(stream, goalDist_);
			StreamUtil.WriteInt(stream, flag_);
		}

		// Loadから呼び出す分、取り出したデータから初期化するデータ
		private void LoadNext()
		{
			if (chalEmpty_) {
				return;
			}
			width_ = mapchips_[0].Length;
			height_ = mapchips_.Length;

			if (seed_ == -1) {
				seed_ = id_;
			}

			// 表示状態の指定Byte
			visibleMapChips_ = JTool.MakeArray<byte[][]>(new int[]{height_, width_});

			// ドロップ品関連
			for (int i = 0; i < dropItemBase_.Length; i++) {
				// Default dice range: with both ends at -1 the maximum becomes 6 before the
				// minimum becomes 2, giving 2..6; with only the minimum set to 3, the maximum
				// copies it, giving 3..3.
				int[] drop = dropItemBase_[i];
				if (drop[FDROP_DICE_MAX] == -1) {
					if (drop[FDROP_DICE_MIN] == -1) {
						drop[FDROP_DICE_MAX] = 6;
					} else {
						drop[FDROP_DICE_MAX] = drop[FDROP_DICE_MIN];
					}
				}
				if (drop[FDROP_DICE_MIN] == -1) {
					drop[FDROP_DICE_MIN] = 2;
				}
				if (drop[FDROP_LOCK_RATIO] == -1) {
					drop[FDROP_LOCK_RATIO] = 80;
				}
				if (drop[FDROP_VALUE] == -1) {
					drop[FDROP_VALUE] = 0;
				}
				// Negative one means a quarter of the cells; 1000 or more means that quarter
				// scaled by (value - 1000) percent. With cellsNum_ 40 and 1050: maxNum 1000, then
				// 500, and 500 / 100 gives 5 items; -1 gives 10.
				if (drop[FDROP_NUM] == -1 || drop[FDROP_NUM] >= 1000) {
					int maxNum = cellsNum_ * 100 / 4;
					if (drop[FDROP_NUM] >= 1000) {
						maxNum = maxNum * (drop[FDROP_NUM] - 1000) / 100;
					}
					drop[FDROP_NUM] = maxNum / 100;
				}
			}

			// ゲーム規定値を計算
			timeLimit_ = (goalDist_ / 3 + (cellsNum_ - goalDist_) / 8 + 8) * 150 / 100;
			timeLimit_ = timeLimit_ * timeLimitRatio_ / 100 + timeLimitAdd_;

			// イベントIDの抽出
			Vector vec = new Vector();
			// Only MC_EVENT is examined; values of 100 or more give the event ids that NewGame
			// binds, and 7 sets existTown_.
			for (int y = 0; y < mapchips_.Length; y++) {
				for (int x = 0; x < mapchips_[y].Length; x++) {
					int[] chip = mapchips_[y][x];
					if (chip[2] >= 100) {
						vec.AddElement(new JInteger(chip[2] - 100));
					}
					if (chip[2] == 7) {	// 街存在
						existTown_ = true;
					}
				}
			}
			mapEventIds_ = Util.IntegerVectorToIntAry(vec);
		}

		// ステージの状態を変更したときのイベント
		public void ChangeState(int state)
		{
			if (state_ == STATE_UNFOUND && state == STATE_FOUND) {
				new_ = true;
			}

			// 発見したとき
			if ((findsScript_ != null) && (state_ == STATE_UNFOUND) && (state == STATE_FOUND)) {
				// Exceptions from the script are swallowed, so the state still changes even if the
				// script fails.
				try {
					apdat_.ExecuteScript(findsScript_, true, null, null, 0);
				} catch (System.Exception) {
				}
			}
			// クリアしたとき
			if ((clearScript_ != null) && (state_ != STATE_CLEAR) && (state == STATE_CLEAR)) {
				try {
					apdat_.ExecuteScript(clearScript_, true, null, null, 0);
				} catch (System.Exception) {
				}
			}


			// Assigned only after both checks, because they need the previous value.
			state_ = state;
			// A lost stage marks itself and every bound map event empty; mapEvents_ must already
			// be bound by NewGame.
			if (state == STATE_LOST) {
				chalEmpty_ = true;
				for(int i = 0; i < mapEvents_.Length; i++) {
					mapEvents_[i].chalEmpty_ = true;
				}
			}
		}

		// レベルを作り直す
		public void ResetLevel()
		{
			AreaData area = GetArea();
			if (area.stageLevel_[0] >= 1000) {
				int min = (int)apdat_.save_.ints[24] * (area.stageLevel_[0] - 1000) / 100;
				int max = min;
				// A second entry of -1 keeps max equal to min, so the level is fixed.
				if (area.stageLevel_[1] != -1) {
					max = (int)apdat_.save_.ints[24] * (area.stageLevel_[1] - 1000) / 100;
				}
				level_ = min + Util.Random(max - min + 1);
			}
		}

		/// <summary>
		/// Resets all progress for a new run. It needs LoadNext to have filled visibleMapChips_ and
		/// mapEventIds_, and apdat_.mapEventData_ to contain those ids.
		/// </summary>
		public override void NewGame()
		{
			if (chalEmpty_) {
				return;
			}

			// 最初は見えないようにしておく
			state_ = STATE_UNFOUND;
			new_ = false;

			tryCnt_ = 0;
			clearCnt_ = 0;
			achieveRatio_ = 0;
			highscoreTurn_ = -1;
			bellUseNum_ = 0;

			// Restarted from the base rows each game, so bell increases do not carry into the next
			// run.
			dropItems_ = Util.ArrayCopy(dropItemBase_);
			for (int y = 0; y < visibleMapChips_.Length; y++) {
				for (int x = 0; x < visibleMapChips_[y].Length; x++) {
					visibleMapChips_[y][x] = 0;
				}
			}

			appearDropItems_ = new int[dropItems_.Length];
			fieldDropItems_ = new Vector();
			acquireDropItem_ = 0;

			acquireFirstPrize_ = false;
			acquireAchievePrize_ = false;

			// The entries are the objects from the global table, so changes made through
			// mapEvents_ show up there too.
			mapEvents_ = new MapEventData[mapEventIds_.Length];
			for(int i = 0; i < mapEvents_.Length; i++) {
				mapEvents_[i] = apdat_.mapEventData_[mapEventIds_[i]];
			}

			// Setting UNFOUND first runs no script. The following switch to FOUND then fires the
			// find script just once.
			ChangeState(STATE_UNFOUND);
			// 訪問した時点で発見扱いになる
			if (Check(FLAG_INIT_FIND)) {
				ChangeState(STATE_FOUND);
			}
		}

		/// <summary>
		/// Reads the layout written by Serialize. The header is always read; the rest only when
		/// chalEmpty_ is false, so chalEmpty_ must already hold the value it had at save time.
		/// </summary>
		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
			chalLandform_ = StreamUtil.ReadByte(stream);
			tryCnt_ = StreamUtil.ReadInt(stream);
			clearCnt_ = StreamUtil.ReadInt(stream);
			achieveRatio_ = StreamUtil.ReadInt(stream);
			highscoreTurn_ = StreamUtil.ReadInt(stream);
			bellUseNum_ = StreamUtil.ReadInt(stream);

			if (chalEmpty_) {
				return;
			}

			new_ = StreamUtil.ReadBoolean(stream);
			acquireFirstPrize_ = StreamUtil.ReadBoolean(stream);
			acquireAchievePrize_ = StreamUtil.ReadBoolean(stream);

			// Saved rows overwrite the fresh copy by position. Rows past the current count are
			// still read, which keeps the stream aligned, and then dropped.
			dropItems_ = Util.ArrayCopy(dropItemBase_);
			// Counts are written as signed bytes and read back unsigned, so lists of up to 255
			// entries survive the round trip.
			int num = StreamUtil.ReadUnsignedByte(stream);
			for (int i = 0; i < num; i++) {
				int[] drop = new int[6];
				for (int j = 0; j < drop.Length; j++) {
					drop[j] = StreamUtil.ReadInt(stream);
				}
				if (i < dropItems_.Length) {
					JSystem.Arraycopy(drop, 0, dropItems_[i], 0, drop.Length);
				}
			}
			fieldDropItems_ = new Vector();
			num = StreamUtil.ReadUnsignedByte(stream);
			for (int i = 0; i < num; i++) {
				game.DataPack item = new game.DataPack();
				item.Deserialize(stream);

				// 使用できない装備品だったらスキップ（ミラージュ、モンスターメール、メレニューズメール明け渡し等）
				if (item.type_ == 1 && item.deserialize_ >= apdat_.itemData_.Length) {
					item.DeserializeCancel();
					continue;
				}

				fieldDropItems_.AddElement(item);
			}
			appearDropItems_ = new int[dropItems_.Length];
			num = StreamUtil.ReadUnsignedByte(stream);
			for (int i = 0; i < num; i++) {
				int app = StreamUtil.ReadByte(stream);
				if (i < appearDropItems_.Length) {
					appearDropItems_[i] = app;
				}
			}
			acquireDropItem_ = StreamUtil.ReadShort(stream);
			// Visibility is cleared, and only the saved positions come back, as value 2; positions
			// outside the grid are ignored.
			for (int y = 0; y < visibleMapChips_.Length; y++) {
				for (int x = 0; x < visibleMapChips_[y].Length; x++) {
					visibleMapChips_[y][x] = 0;
				}
			}
			num = StreamUtil.ReadUnsignedByte(stream);
			for (int i = 0; i < num; i++) {
				int x = StreamUtil.ReadByte(stream);
				int y = StreamUtil.ReadByte(stream);
				if (0 <= y && y < visibleMapChips_.Length && 0 <= x && x < visibleMapChips_[y].Length) {
					visibleMapChips_[y][x] = 2;
				}
			}

			// Guerrilla stages also carry their level and event chips: every event of 100 or more
			// is first cleared to -1, and then the saved {x, y, event} triples are put back.
			if (IsGuerrilla()) {
				level_ = StreamUtil.ReadShort(stream);
				// 変更されたマップチップ情報を再読込
				for (int y = 0; y < mapchips_.Length; y++) {
					for (int x = 0; x < mapchips_[y].Length; x++) {
						int[] chip = mapchips_[y][x];
						if (chip[2] >= 100) {
							chip[2] = -1;
						}
					}
				}
				int[][] chips = StreamUtil.ReadArray<int[][]>(stream, 4);
				for (int i = 0; i < chips.Length; i++) {
					int x = chips[i][0];
					int y = chips[i][1];
					int origin = chips[i][2];
					if (0 <= y && y < mapchips_.Length && 0 <= x && x < mapchips_[y].Length) {
						mapchips_[y][x][2] = origin;
					}
				}
			}
		}

		/// <summary>
		/// Stream order: header, flags, drop rows, field items, appear counts, acquired count,
		/// visible cells, then the guerrilla data. Deserialize reads in exactly this order. State,
		/// landform, list counts and coordinates are cast to one byte each.
		/// </summary>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteByte(os, (sbyte)chalLandform_);
			StreamUtil.WriteInt(os, tryCnt_);
			StreamUtil.WriteInt(os, clearCnt_);
			StreamUtil.WriteInt(os, achieveRatio_);
			StreamUtil.WriteInt(os, highscoreTurn_);
			StreamUtil.WriteInt(os, bellUseNum_);

			if (chalEmpty_) {
				return;
			}

			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteBoolean(os, acquireFirstPrize_);
			StreamUtil.WriteBoolean(os, acquireAchievePrize_);
			StreamUtil.WriteByte(os, (sbyte)dropItems_.Length);
			for (int i = 0; i < dropItems_.Length; i++) {
				for (int j = 0; j < dropItems_[i].Length; j++) {
					StreamUtil.WriteInt(os, dropItems_[i][j]);
				}
			}
			StreamUtil.WriteByte(os, (sbyte)fieldDropItems_.Size());
			for (int i = 0; i < fieldDropItems_.Size(); i++) {
				DataPack item = (DataPack)fieldDropItems_.ElementAt(i);
				item.Serialize(os);
			}
			// Collected here but written after acquireDropItem_, matching the read order.
			Vector vec = new Vector();
			for (int y = 0; y < visibleMapChips_.Length; y++) {
				for (int x = 0; x < visibleMapChips_[y].Length; x++) {
					if (visibleMapChips_[y][x] == 2) {
						vec.AddElement(new int[]{x, y});
					}
				}
			}
			StreamUtil.WriteByte(os, (sbyte)appearDropItems_.Length);
			for (int i = 0; i < appearDropItems_.Length; i++) {
				StreamUtil.WriteByte(os, (sbyte)appearDropItems_[i]);
			}
			StreamUtil.WriteShort(os, (short)acquireDropItem_);
			StreamUtil.WriteByte(os, (sbyte)vec.Size());
			for (int i = 0; i < vec.Size(); i++) {
				int[] pos = (int[])vec.ElementAt(i);
				// Coordinates are stored as single bytes, so map positions must fit that range.
				StreamUtil.WriteByte(os, (sbyte)pos[0]);
				StreamUtil.WriteByte(os, (sbyte)pos[1]);
			}

			// Saves only event chips of 100 or more, with their positions, which is what
			// Deserialize restores onto the cleared chips.
			if (IsGuerrilla()) {
				StreamUtil.WriteShort(os, (short)level_);

				List<int[]> chipPos = new List<int[]>();
				for (int y = 0; y < mapchips_.Length; y++) {
					for (int x = 0; x < mapchips_[y].Length; x++) {
						if (mapchips_[y][x][2] >= 100) {
							chipPos.Add(new int[]{x, y, mapchips_[y][x][2]});
						}
					}
				}
				StreamUtil.WriteArray(os, chipPos.ToArray(), 4);
			}
		}

		// 消費スタミナ数
		public int GetStaminaCost()
		{
			int cost = 0;

			if (IsChallenge()) {
				// 冒険チャレンジの時はスタミナを消費しない
				return 0;
			}

			AreaData area = GetArea();
			int costMin = area.stageStamina_[0];
			int costMax = area.stageStamina_[1];
			if (costMin >= 1000) {
				costMin = apdat_.GetStaminaMax() * (costMin - 1000) / 100;
			}
			if (costMax >= 1000) {
				costMax = apdat_.GetStaminaMax() * (costMax - 1000) / 100;
			}
			cost = Graph.Easing(costMin, costMax, area.stages_.Length - 1, stageNo_);
			// Type 0 areas take one off any cost above 1 and make their last stage 45% dearer: a
			// cost of 10 becomes 9, then 13.
			if (area.type_ == 0) {
				if (cost > 1) {
					cost--;
				}
				if (stageNo_ == area.stages_.Length - 1) {
					cost = cost * 145 / 100;
				}
			} else if (area.type_ == 2) {
				cost = AppData.ClampMax(cost, 16);
			}

			// Scaling by the ratio may round a positive cost down to zero; it is kept at 1 in that
			// case.
			int costOrg = cost;
			cost = cost * apdat_.GetStaminaRatio() / 100;
			if (costOrg > 0 && cost <= 0) {
				cost = 1;
			}
			cost = AppData.ClampMax(cost, apdat_.GetStaminaMax());
			return cost;
		}

		// このステージのレベルを返す
		public int GetBaseLevel()
		{
			AreaData area = GetArea();
			int level = level_;
			if (level == -1) {
				level = Graph.Easing(area.stageLevel_[0], area.stageLevel_[1], area.stages_.Length - 1, stageNo_);
			}

			return level;
		}

		/// <summary>
		/// Each bell adds 2 levels, but beyond 10 only half of the extra counts: 3 bells add 6, and
		/// 8 bells give 16, which becomes 10 + 3 = 13.
		/// </summary>
		public int GetLevel()
		{
			int add = bellUseNum_ * 2;
			if (add > 10) {
				add = 10 + (add - 10) / 2;
			}

			return GetBaseLevel() + add;
		}

		// 帰還時間を返す
		public long GetDepartCost()
		{
			AreaData area = GetArea();

			long ret = Graph.Easing(area.stageDepartCost_[0], area.stageDepartCost_[1], area.stages_.Length - 1, stageNo_);
			return ret / 50 * 50;
		}

		// 報酬金を返す
		public long GetPrizeGold()
		{
			AreaData area = GetArea();

			long ret = prizeGold_;
			if (ret == -1) {
				ret = Graph.Easing(area.stageClearGold_[0], area.stageClearGold_[1], area.stages_.Length - 1, stageNo_);
			}
			if (ret == -1) {
				ret = GetPrizeGold(GetLevel());
			}

			if (!IsChallenge() && stageNo_ == area.stages_.Length - 1) {
				ret = ret * 150 / 100;
			}
			return ret / 50 * 50;
		}

		/// <summary>
		/// 1000 plus 200 per level above 1: level 3 gives 1400 and level 10 gives 2800.
		/// </summary>
		public static long GetPrizeGold(int level)
		{
			long min = 1000 + (level - 1) * 200;
			return min / 50 * 50;
		}

		/// <summary>
		/// Same fallback chain as GetPrizeGold, without the last-stage bonus or the rounding.
		/// </summary>
		public int GetPrizeRankPoint()
		{
			AreaData area = GetArea();

			int ret = prizeRankPoint_;
			if (ret == -1) {
				ret = Graph.Easing(area.stageClearPoint_[0], area.stageClearPoint_[1], area.stages_.Length - 1, stageNo_);
			}
			if (ret == -1) {
				ret = GetPrizeClearPoint(GetLevel());
			}
			return ret;
		}

		/// <summary>
		/// Level 10 gives 6 + 1350 / 200 = 12 points.
		/// </summary>
		public static int GetPrizeClearPoint(int level)
		{
			return 6 + (level - 1) * 150 / 200;
		}

		/// <summary>
		/// ExpandMap reseeds Util's generator and resets it afterwards, so the first call here also
		/// moves the global random sequence; ResetMap forces a rebuild.
		/// </summary>
		public int[][][] GetMap()
		{
			if (expandMap_ == null) {
				expandMap_ = ExpandMap();
			}
			return expandMap_;
		}

		public void ResetMap()
		{
			expandMap_ = null;
		}

		/// <summary>
		/// Only columns 1 to 3 are compared in ExpandMap, against the right, down and left
		/// neighbours. The search starts at row 2, and the index of the matching row becomes the
		/// route chip value.
		/// </summary>
		private static readonly int[][] ROUTE_MOVE = new int[][]{
			new int[]{0, 1, 0, 1},		// 1
			new int[]{1, 0, 1, 0},		// 2
			new int[]{0, 1, 0, 0},		// 3
			new int[]{0, 1, 0, 1},		// 4
			new int[]{0, 0, 0, 1},		// 5
			new int[]{0, 1, 1, 0},		// 6
			new int[]{0, 1, 1, 1},		// 7
			new int[]{0, 0, 1, 1},		// 8
			new int[]{0, 0, 1, 0},		// 9
			new int[]{1, 0, 0, 0},		// 10
		};
		/// <summary>
		/// Builds the render map: rows are doubled with connector rows in between, route shapes are
		/// chosen, and the grid is cropped and padded. It then paints scene and land chips with the
		/// stage seed, adds a town if none exists, spreads distribution_ events over route cells,
		/// and finally reseeds Util from the clock.
		/// </summary>
		private int[][][] ExpandMap()
		{
			//拡張
			int[][][] expandMap = JTool.MakeArray<int[][][]>(new int[]{mapchips_.Length * 2 - 1, mapchips_[0].Length, 4});
			Util.ArrayInit(expandMap, -1);
			for (int y = 0; y < mapchips_.Length; y++) {
				for (int x = 0; x < mapchips_[y].Length; x++) {
					int[] from = mapchips_[y][x];
					int[] to = expandMap[y * 2][x];
					JSystem.Arraycopy(from, 0, to, 0, from.Length);
					// Packs the original coordinates into one value; UpdateMap splits them again,
					// so they must fit a signed byte each.
					to[MC_SRC] = BitUtil.Join((sbyte)x, (sbyte)y);
				}
			}
			// 間の塗りつぶし
			for (int y = 0; y < expandMap.Length; y++) {
				for (int x = 0; x < expandMap[y].Length; x++) {
					int[] end = expandMap[y][x];
					// A connector row cell becomes route 1 only when the cells above and below are
					// both route cells.
					if (y % 2 == 1 && 0 <= y - 1 && expandMap[y - 1][x][MC_ROUTE] != -1 && y + 1 < expandMap.Length && expandMap[y + 1][x][MC_ROUTE] != -1) {
						end[MC_ROUTE] = 1;
					}
				}
			}

			// 最後にルートチップの決定
			for (int y = 0; y < expandMap.Length; y++) {
				for (int x = 0; x < expandMap[y].Length; x++) {
					int[] end = expandMap[y][x];
					if (y % 2 == 1) {
						continue;
					}
					if (end[MC_ROUTE] == -1) {
						continue;
					}
					int left = (0 <= x - 1 && expandMap[y][x - 1][MC_ROUTE] != -1) ? 1 : 0;
					int right = (x + 1 < expandMap[y].Length && expandMap[y][x + 1][MC_ROUTE] != -1) ? 1 : 0;
					int down = (y + 1 < expandMap.Length && expandMap[y + 1][x][MC_ROUTE] != -1) ? 1 : 0;

					end[MC_ROUTE] = -1;
					for (int i = 2; i < ROUTE_MOVE.Length; i++) {
						if (ROUTE_MOVE[i][1] == right && ROUTE_MOVE[i][2] == down && ROUTE_MOVE[i][3] == left) {
							end[MC_ROUTE] = i;
							break;
						}
					}
				}
			}

			// 縮小
			// 端を決める（0:左 1:上 2:右 3:下）
			int[] edge = new int[4];
			for (int x = expandMap[0].Length - 1; x >= 0; x--) {	// 右端を探す
				edge[2] = x;
				bool found = false;
				for (int y = 0; y < expandMap.Length; y++) {
					if (expandMap[y][x][MC_ROUTE] != -1) {
						found = true;
						break;
					}
				}
				if (found) {
					break;
				}
			}
			for (int y = expandMap.Length - 1; y >= 0; y--) {		// 下端を探す
				edge[3] = y;
				bool found = false;
				for (int x = 0; x < expandMap[y].Length; x++) {
					if (expandMap[y][x][MC_ROUTE] != -1) {
						found = true;
						break;
					}
				}
				if (found) {
					break;
				}
			}
			// Margins around the route: 25 to the left, 14 above and below, 6 to the right, or 12
			// on challenge stages.
			edge[0] -= 25;	// 左方向に余白を設ける
			edge[2] += 6;	// 右方向に余白を設ける	350
			if (IsChallenge()) {
				edge[2] += 6;	// 右方向に余白を設ける	350
			}
			edge[1] -= 14;	// 上方向に余白を設ける
			edge[3] += 14;	// 下方向に余白を設ける	700

			// 横に狭くなるのを抑制
			int minHeight = 22;
			int mode = 0;
			while (edge[3] - edge[1] < minHeight) {
				if (mode == 0) {
					edge[3]++;
				} else {
					edge[1]--;
				}
				mode = (mode + 1) % 2;
			}
			// Keeps left and top at or below zero so that the original origin stays inside the
			// result.
			if (0 < edge[0]) {
				edge[0] = 0;
			}
			if (0 < edge[1]) {
				edge[1] = 0;
			}

			// 額縁やらチップやらがはみ出る場合は、それも有効にする
			for (int i = 0; i < landChips_.Length; i++) {
				for (int j = 0; j < landChips_[i][CHIPPARAM_LINES].Length; j++) {
					int line = landChips_[i][CHIPPARAM_LINES][j];
					if (line < edge[1]) {
						edge[1] = line;
					}
					if (edge[3] < line) {
						edge[3] = line;
					}
				}
			}

			int width = edge[2] - edge[0] + 1;
			int height = edge[3] - edge[1] + 1;

			// With edges -25 and -14, the original cell (0, 0) lands at (25, 14); cells beyond the
			// right or bottom bound are dropped by the check below.
			int xOffset = -edge[0];
			int yOffset = -edge[1];
			int[][][] ret = JTool.MakeArray<int[][][]>(new int[]{height, width, 4});
			Util.ArrayInit(ret, -1);
			for (int oy = 0; oy < expandMap.Length; oy++) {
				for (int ox = 0; ox < expandMap[oy].Length; ox++) {
					int dx = ox + xOffset;
					int dy = oy + yOffset;
					if (0 <= dy && dy < ret.Length && 0 <= dx && dx < ret[dy].Length) {
						JSystem.Arraycopy(expandMap[oy][ox], 0, ret[dy][dx], 0, 4);
					}
				}
			}

			// 線の追加
			expandMap = ret;

			// 線の塗りつぶし
			Util.Randomize(seed_);
			// Scene chips go first (i = 1), then land chips. Index 0 of a cell is MC_LAND, so
			// candidates are cells not yet painted; the scene pass also requires index 1
			// (MC_ROUTE) to be -1, which limits it to cells off the route.
			for (int i = 1; i >= 0; i--) {		// 0->正方向
				int[][][] chips = (i == 0) ? landChips_ : sceneChips_;
				if (chips.Length == 0) {
					continue;
				}
				int[] remainNum = new int[expandMap.Length];
				Vector fills = new Vector();
				for (int y = 0; y < expandMap.Length; y++) {
					for (int x = 0; x < expandMap[y].Length; x++) {
						if (expandMap[y][x][CHIPPARAM_FILL_RATIO] != -1) {
							continue;
						}
						// Land
						if (i == 0) {
							fills.AddElement(new int[]{x, y, 100});
							remainNum[y]++;
						}
						// Scene
						else {
							if (expandMap[y][x][CHIPPARAM_FILL_PAT] == -1) {
								fills.AddElement(new int[]{x, y, 100});
								remainNum[y]++;
							}
						}
					}
				}
				// Counted once per pass, so each chip's ratio is a percentage of the cells free at
				// the start of the pass: 30% of 200 paints 60.
				int all = fills.Size();
				for (int j = 0; j < chips.Length; j++) {
					// Land chip 0 is kept for the final default fill, and chips with line lists
					// are handled in the merge pass.
					if (i == 0 && j == 0) {	// 線分はスキップ
						continue;
					}
					if (chips[j][CHIPPARAM_LINES].Length > 0) {
						continue;
					}
					int ratio = (int)(chips[j][CHIPPARAM_FILL_RATIO][0] * all / 100);
					int totalWeight = 0;
					for (int k = 0; k < fills.Size(); k++) {
						int[] fill = (int[])fills.ElementAt(k);
						// Pattern 0 weighs every cell 100, while 1 and 2 ease the weight by row
						// over the upper and lower halves. Other values keep whatever weight the
						// previous chip left, which starts at 100.
						int pat = chips[j][CHIPPARAM_FILL_PAT][0];
						if (pat == 0) {	// 等分布
							fill[2] = 100;
						} else if (pat == 1) {	// 上多い
							if (fill[1] <= (expandMap.Length - 1) / 2) {
								fill[2] = Graph.Easing(100, 1, (expandMap.Length - 1) / 2, fill[1], 80);
							} else {
								fill[2] = Graph.Easing(1, 100, (expandMap.Length - 1) / 2, fill[1] - expandMap.Length / 2, -80);
							}
						} else if (pat == 2) {	// 上少ない
							if (fill[1] <= (expandMap.Length - 1) / 2) {
								fill[2] = Graph.Easing(1, 100, (expandMap.Length - 1) / 2, fill[1], 80);
							} else {
								fill[2] = Graph.Easing(100, 1, (expandMap.Length - 1) / 2, fill[1] - expandMap.Length / 2, -80);
							}
						}
						totalWeight += fill[2];
					}
					// Weighted draw: a number below totalWeight is matched against the running
					// sum. The chosen cell leaves the list together with its weight, so no cell is
					// painted twice in a pass, and zero-weight cells are never picked. The painted
					// value is a random frame of the chip.
					for (int k = 0; k < ratio; k++) {
						if (totalWeight <= 0) {
							break;
						}
						int index = Util.Random(totalWeight);
						int next = 0;
						for (int l = 0; l < fills.Size(); l++) {
							int[] element = (int[])fills.ElementAt(l);
							next += element[2];
							if (index < next) {
								expandMap[element[1]][element[0]][MC_LAND] = chips[j][CHIPPARAM_FRAMES][Util.Random(chips[j][CHIPPARAM_FRAMES].Length)];
								totalWeight -= element[2];
								fills.RemoveElementAt(l);
								break;
							}
						}
					}
				}
			}

			// マージ塗りこみ
			for (int i = 0; i < 2; i++) {		// 0->正方向
				int[][][] chips = (i == 0) ? landChips_ : sceneChips_;
				if (chips.Length == 0) {
					continue;
				}
				int[] remainNum = new int[expandMap.Length];
				Vector fills = new Vector();
				for (int y = 0; y < expandMap.Length; y++) {
					for (int x = 0; x < expandMap[y].Length; x++) {
						fills.AddElement(new int[]{x, y, 100});
						remainNum[y]++;
					}
				}
				for(int j = 0; j < chips.Length; j++) {
					if (chips[j][CHIPPARAM_LINES].Length == 0) {
						continue;
					}
					Vector candidate = new Vector();
					int allNum = 0;
					for (int k = 0; k < chips[j][CHIPPARAM_LINES].Length; k++) {
						int y = chips[j][CHIPPARAM_LINES][k] + yOffset;		// 指定で行数が書かれているので、行数から
						allNum += remainNum[y];
						for (int l = fills.Size() - 1; l >= 0; l--) {
							int[] element = (int[])fills.ElementAt(l);
							if (element[1] == y) {
								candidate.AddElement(element);
							}
						}
					}
					allNum = allNum * chips[j][CHIPPARAM_FILL_RATIO][0] / 100;
					for (int k = 0; k < allNum && candidate.Size() > 0; k++) {
						int[] fill = (int[])candidate.ElementAt(Util.Random(candidate.Size()));
						fills.RemoveElement(fill);
						candidate.RemoveElement(fill);
						expandMap[fill[1]][fill[0]][MC_LAND] = chips[j][CHIPPARAM_FRAMES][Util.Random(chips[j][CHIPPARAM_FRAMES].Length)];
					}
				}
			}
			// 歩き塗りこみ（残りをdefault画像で塗る）
			if (landChips_.Length > 0) {
				for (int y = 0; y < expandMap.Length; y++) {
					for (int x = 0; x < expandMap[y].Length; x++) {
						if (expandMap[y][x][MC_LAND] != -1) {
							continue;
						}
						expandMap[y][x][MC_LAND] = landChips_[0][CHIPPARAM_FRAMES][Util.Random(landChips_[0][CHIPPARAM_FRAMES].Length)];
					}
				}
			}

			// 街を作る
			bool existTown = false;
			for (int y = 0; y < expandMap.Length && !existTown; y++) {
				for (int x = 0; x < expandMap[y].Length && !existTown; x++) {
					if (expandMap[y][x][MC_EVENT] == 3) {
						existTown = true;
					}
				}
			}

			if (!existTown) {
				for (int x = 0; x < expandMap[0].Length && !existTown; x++) {
					for (int y = 0; y < expandMap.Length && !existTown; y++) {	// どうせ直線ステージなので向きとか考えない
						int[] end = expandMap[y][x];
						if (end[MC_EVENT] == -1 && end[MC_ROUTE] >= 2) {
							end[MC_EVENT] = 3;
							existTown = true;
						}
					}
				}
			}

			// ランダムにイベントを設置する
			// 水筒イベントやキャラクター遭遇イベントを考慮して、ルートだけに書き込むように
			Vector availables = new Vector();
			for(int y = 0; y < expandMap.Length; y++) {
				for(int x = 0; x < expandMap[y].Length; x++) {
					int[] chip = expandMap[y][x];
					if (chip[MC_ROUTE] >= 2) {
						if (chip[MC_EVENT] == -1) {
							availables.AddElement(new int[]{x, y, -1});
						} else {
							mode = -1;
							for (int i = 0; i < distribution_.Length; i++) {
								if (distribution_[i][0] == chip[MC_EVENT]) {
									mode = i;
									break;
								}
							}
							if (mode != -1) {
								availables.AddElement(new int[]{x, y, mode});
							}
						}
					}
				}
			}
			// Fixed percentages are taken in row order from what is still left, not from the
			// total. With 50 cells and rows of 20% and 20%, the first gets 10 and the second 8.
			// Rows marked -1 share the remainder evenly, and any leftover goes one by one from the
			// first such row: 41 over two rows gives 21 and 20.
			int max = availables.Size();
			int[] achieve = new int[distribution_.Length];
			Vector rest = new Vector();
			// 配置予定数を決める
			for (int i = 0; i < distribution_.Length; i++) {
				if (distribution_[i][1] == -1) {
					rest.AddElement(new JInteger(i));
				} else {
					achieve[i] = distribution_[i][1] * max / 100;
					max -= achieve[i];
				}
			}
			if (rest.Size() > 0) {
				int[] temp = Util.IntegerVectorToIntAry(rest);
				int div = max / temp.Length;
				for (int i = 0; i < temp.Length; i++) {
					if (max < div) {
						div = max;
					}
					achieve[temp[i]] = div;
					max -= div;
				}
				while (max > 0) {
					for (int i = 0; i < temp.Length; i++) {
						achieve[temp[i]]++;
						max--;
						if (max <= 0) {
							break;
						}
					}
				}
			}

			// 元のチップ存在割合による指定
			for (int i = availables.Size() - 1; i >= 0; i--) {
				int[] element = (int[])availables.ElementAt(i);
				if (element[2] != -1) {
					achieve[element[2]]--;
					availables.RemoveElementAt(i);
				}
			}

			// 場所指定無し
			while (availables.Size() > 0) {
				bool end = true;
				for (int i = 0; i < achieve.Length; i++) {
					if (achieve[i] <= 0) {
						continue;
					}
					end = false;
					int ri = Util.Random(availables.Size());
					int[] element = (int[])availables.ElementAt(ri);
					expandMap[element[1]][element[0]][MC_EVENT] = distribution_[i][0];
					availables.RemoveElementAt(ri);
					achieve[i]--;
					if (availables.Size() <= 0) {
						break;
					}
				}
				if (end) {
					break;
				}
			}

			// Reseeded from the clock so that later random calls no longer follow seed_.
			Util.Randomize(JSystem.CurrentTimeMillis());
			return ret;
		}

		// 踏破率を再計算
		public int CalcAchieveRatio()
		{
			int max = 0;
			int cur = 0;
			for (int y = 0; y < mapchips_.Length; y++) {
				for (int x = 0; x < mapchips_[y].Length; x++) {
					if (mapchips_[y][x][MC_ROUTE] != -1) {
						max++;
						if (visibleMapChips_[y][x] != 0) {
							cur++;
						}
					}
				}
			}
			return cur * 10000 / max;
		}

		/// <summary>
		/// The first mileage turns ease from 400 toward 300, and later turns ease from 300 toward
		/// 25 over the rest of the time limit; 100 is then subtracted. goalDist_ 30 gives a mileage
		/// of 1 + 29 / 5 = 6.
		/// </summary>
		public int GetClearBonusRatio(int turn)
		{
			int ret;
			int mileage = 1 + (goalDist_ - 1) / 5;
			if (turn < mileage) {
				ret = Graph.Easing(400, 300, mileage, turn);
			} else {
				ret = Graph.Easing(300, 25, timeLimit_ - mileage, turn - mileage, 40);
			}
			ret -= 100;
			return ret;
		}

		public AreaData GetArea()
		{
			return apdat_.areaData_[area_];
		}

		/// <summary>
		/// One shared buffer: every call overwrites and returns the same array, so a caller must
		/// copy it before calling again.
		/// </summary>
		static private int[] getCasketInfo_result = new int[4];
		/// <summary>
		/// Slot 0 counts collected items, slot 1 those available at the current bell count, slot 2
		/// the total, and slot 3 the remainder of slot 1 minus slot 0, floored at zero. Type 1 map
		/// events and drop row counts feed these slots.
		/// </summary>
		public int[] GetCasketInfo()
		{
			int[] result = getCasketInfo_result;
			Util.ArrayInit(result, 0);

			for(int i = 0; i < mapEvents_.Length; i++) {
				MapEventData mEvent = mapEvents_[i];
				if (mEvent.type_ == 1) {
					if (mEvent.bell_ <= bellUseNum_) {
						result[1]++;
					}
					result[2]++;
					if (mEvent.state_ == 2) {
						result[0]++;
					}
				}
			}

			for (int i = 0; i < dropItems_.Length; i++) {
				int[] dItem = dropItems_[i];
				int num = dItem[FDROP_NUM];
				result[1] += num;
				result[2] += num;
			}
			result[0] += acquireDropItem_;
			result[3] = AppData.ClampMin(result[1] - result[0], 0);
			return result;
		}

		/// <summary>
		/// Requires a cleared stage and flag 2 on its area.
		/// </summary>
		public bool CheckRandomQuestPossible()
		{
			return state_ == STATE_CLEAR && GetArea().Check(2);
		}

		/// <summary>
		/// Returns the first town whose field_ equals this stage's area, or null if none does.
		/// </summary>
		public TownData GetTown()
		{
			for (int i = 0; i < apdat_.townData_.Length; i++) {
				if (apdat_.townData_[i] != null && apdat_.townData_[i].field_ == area_) {
					return apdat_.townData_[i];
				}
			}
			return null;
		}

		// 鈴を使うための費用を返す
		public long GetBellCost()
		{
			long ret = (int)apdat_.save_.ints[86] * 100 + bellUseNum_ * 250;
			long departCost = GetDepartCost() * 5;
			if (ret > departCost) {
				ret = departCost + (ret - departCost) / 5;
			}
			ret += 500;
			ret = ret / 50 * 50;
			return ret;
		}

		/// <summary>
		/// Counts the bell, then adds extra drops: a bonus of base total minus bells (at least 1),
		/// scaled by base total over remaining drops and limited to free cells minus one. Each unit
		/// goes to the row with the lowest (base + 1) * 1000 / (current + 1).
		/// </summary>
		public void UseBell()
		{
			bellUseNum_++;
			if (dropItems_.Length <= 0) {
				return;
			}

			// 獲得できるアイテム数等を算出
			int max = 0;
			for (int i = 0; i < dropItems_.Length; i++) {
				int[] dItem = dropItems_[i];
				max += dItem[FDROP_NUM];
			}
			// Remaining drops: the current totals minus what has been collected.
			max -= acquireDropItem_;

			// 達成目標の計算
			int cur = 0;
			for (int i = 0; i < dropItemBase_.Length; i++) {
				// Each base row counts at least 1, so rows with zero still add to the target.
				cur += AppData.ClampMin(dropItemBase_[i][FDROP_NUM], 1);
			}

			// 空きマスの計算
			bool[][] freeMap = JTool.MakeArray<bool[][]>(new int[]{mapchips_.Length, mapchips_[0].Length});
			for(int y = 0; y < mapchips_.Length; y++) {
				for(int x = 0; x < mapchips_[y].Length; x++) {
					int[] mapchip = mapchips_[y][x];
					int event_ = mapchip[MC_EVENT];
					if (mapchip[MC_ROUTE] != -1) {
						// Free cells are route cells with no event or with event 4, 5 or 6; rescue
						// positions, items already on the field and drops not yet placed are
						// subtracted below.
						if (event_ == -1 || event_ == 6 || event_ == 5 || event_ == 4) {
							freeMap[y][x] = true;
						}
					}
				}
			}
			for (int i = 0; i < apdat_.questList_.Size(); i++) {
				Quest quest = (Quest)apdat_.questList_.ElementAt(i);
				if (quest.state_ == 1 && quest.questType_ == 4 && quest.GetStage() == this && quest.rescueX_ != -1) {
					freeMap[quest.rescueY_][quest.rescueX_] = false;
				}
			}
			int freeNum = 0;
			for (int i = 0; i < freeMap.Length; i++) {
				for (int j = 0; j < freeMap[i].Length; j++) {
					if (freeMap[i][j]) {
						freeNum++;
					}
				}
			}
			freeNum -= fieldDropItems_.Size();
			for(int i = 0; i < dropItems_.Length; i++) {
				freeNum -= AppData.ClampMin(dropItems_[i][FDROP_NUM] - appearDropItems_[i], 0);
			}

			// A bonus of 1 or less gets a random extra before scaling.
			int bonus = AppData.ClampMin(cur - bellUseNum_, 1);
			if (bonus <= 1) {
				bonus += Util.Random(2);
			}
			int ratio = 100;
			if (max > 0) {
				ratio = AppData.Clamp(cur * 100 / max, 0, 100);
			}
			bonus = AppData.ClampMin(bonus * ratio / 100, 1);
			// If fewer than two free cells remain, the cap makes the bonus zero or negative, and
			// the loop adds nothing.
			bonus = AppData.ClampMax(bonus, freeNum - 1);

			// 出現可能数を計算
			int[] rates = new int[dropItemBase_.Length];
			for (; bonus > 0; bonus--) {
				Util.ArrayInit(rates, 0);
				int minRate = Int32.MaxValue;
				for (int i = 0; i < rates.Length; i++) {
					// Base {4, 2} with current {6, 2} gives rates 714 and 1000; every other row is
					// zeroed, so row 0 is raised. Equal lowest rates are left for RandomChoice to
					// pick from.
					rates[i] = AppData.ClampMin((dropItemBase_[i][FDROP_NUM] + 1) * 1000 / (dropItems_[i][FDROP_NUM] + 1), 1);
					if (rates[i] < minRate) {
						minRate = rates[i];
					}
				}
				for (int i = 0; i < rates.Length; i++) {
					if (minRate != rates[i]) {
						rates[i] = 0;
					}
				}
				int mode = Util.RandomChoice(rates);
				if (mode == -1) {
					break;
				}
				dropItems_[mode][FDROP_NUM]++;
			}
		}

		/// <summary>
		/// Places what is still missing: drops not yet on the field and rescue quests without a
		/// position. Positions are chosen from the original grid by weight, with unopened cells
		/// preferred for items. Items that find no cell are not counted as appeared, so a later
		/// call tries them again.
		/// </summary>
		public void UpdateMap()
		{
			if (mapchips_ == null) {
				return;
			}
			// 落ちているアイテムを消す
			for(int i = fieldDropItems_.Size() - 1; i >= 0; i--) {
				DataPack item = (DataPack)fieldDropItems_.ElementAt(i);
				if (item.opt_[4] == 0) {
					fieldDropItems_.RemoveElementAt(i);
				}
			}

			// 落とすアイテムを作る
			Vector items = new Vector();
			for(int i = 0; i < dropItems_.Length; i++) {
				int[] item = dropItems_[i];
				int appear = appearDropItems_[i];
				int all = item[FDROP_NUM];
				// まだ出現しているものを開放
				if (appear >= all) {
					continue;
				}
				// Only the shortfall between the row's total and its appeared count is queued,
				// each entry as {row, value}.
				appear = all - appear;
				for (int j = 0; j < appear; j++) {
					items.AddElement(new int[]{i, item[FDROP_VALUE]});
				}
			}

			// クエストで落とす場所
			Vector rescueQuests = new Vector();
			for (int i = 0; i < apdat_.questList_.Size(); i++) {
				Quest quest = (Quest)apdat_.questList_.ElementAt(i);
				if (quest.state_ == 1 && quest.questType_ == 4 && quest.GetStage() == this && quest.rescueX_ == -1) {
					rescueQuests.AddElement(quest);
				}
			}
			// Nothing to place, so the map is not expanded.
			if (items.Size() == 0 && rescueQuests.Size() == 0) {
				return;
			}

			// ランダム
			for(int i = 0; i < items.Size(); i++) {
				Util.ArrayChange(items, i, Util.Random(items.Size()));
			}

			// GetMap may run ExpandMap here, which reseeds Util's generator and then resets it
			// from the clock.
			int[][][] map = GetMap();
			FieldChip[][] chips = JTool.MakeArray<FieldChip[][]>(new int[]{map.Length, map[0].Length});
			for(int y = 0; y < map.Length; y++) {
				for(int x = 0; x < map[y].Length; x++) {
					int[] mapchip = map[y][x];
					chips[y][x] = new FieldChip(null, x, y);
					chips[y][x].land_ = mapchip[MC_LAND];
					chips[y][x].route_ = mapchip[MC_ROUTE];
					if (mapchip[MC_SRC] != -1 && chips[y][x].IsCell()) {
						sbyte[] two = BitUtil.Split((short)mapchip[MC_SRC]);
						chips[y][x].src_ = new int[]{two[0], two[1]};
					}
				}
			}

			// 開けられる容積を算出
			int[][] place = JTool.MakeArray<int[][]>(new int[]{height_, width_});
			for (int y = 0; y < mapchips_.Length; y++) {
				for(int x = 0; x < mapchips_[y].Length; x++) {
					int[] mapchip = mapchips_[y][x];
					if (mapchip == null) {
						continue;
					}
					if (mapchip[MC_ROUTE] == -1) {
						continue;
					}
					int event_ = mapchip[MC_EVENT];
					// Same free-cell rule as UseBell: unopened cells weigh 100 and opened ones 25,
					// scaled by GetTreasureRatio, so dead ends weigh ten times more.
					if (event_ == -1 || event_ == 4 || event_ == 6 || event_ == 5) {
						// まだ開いていない
						if (visibleMapChips_[y][x] == 0) {
							place[y][x] = 100;
						} else {
							place[y][x] = 25;
						}
						// 通路の量により配置しやすくする
						place[y][x] = place[y][x] * GetTreasureRatio(x, y) / 100;
					}
				}
			}

			// すでに落ちているアイテムがある場所
			for (int i = 0; i < fieldDropItems_.Size(); i++) {
				DataPack item = (DataPack)fieldDropItems_.ElementAt(i);
				int x = item.opt_[1];
				int y = item.opt_[2];
				// Cells under items already on the field get weight zero.
				place[y][x] = 0;
			}

			// クエストで使用する人を救助する場所(クエストが設定したイベントの上書き)
			for (int i = 0; i < apdat_.questList_.Size(); i++) {
				Quest quest = (Quest)apdat_.questList_.ElementAt(i);
				if (quest.state_ == 1 && quest.questType_ == 4 && quest.GetStage() == this && quest.rescueX_ != -1) {
					place[quest.rescueY_][quest.rescueX_] = 0;
				}
			}

			int cellNum = 0;
			for (int y = 0; y < mapchips_.Length; y++) {
				for (int x = 0; x < mapchips_[y].Length; x++) {
					if (place[y][x] > 0) {
						cellNum++;
					}
				}
			}

			// Compacts the positive cells into parallel arrays: rate holds every candidate, and
			// rateSurface only the unopened ones.
			int index = 0;
			int[] rate = new int[cellNum];
			int[] rateSurface = new int[cellNum];
			int[][] pos = JTool.MakeArray<int[][]>(new int[]{cellNum, 2});
			for (int y = 0; y < place.Length; y++) {
				for (int x = 0; x < place[y].Length; x++) {
					if (place[y][x] <= 0) {
						continue;
					}
					rate[index] = place[y][x];
					rateSurface[index] = visibleMapChips_[y][x] == 0 ? place[y][x] : 0;
					pos[index][0] = x;
					pos[index][1] = y;
					index++;
				}
			}

			// クエスト用の救助する人
			for(int i = rescueQuests.Size() - 1; i >= 0; i--) {
				Quest quest = (Quest)rescueQuests.ElementAt(i);

				int rpos = Util.RandomChoice(rate);
				if (rpos == -1) {
					break;
				}
				// Both weights are zeroed so that no item or other rescue can take the same cell.
				rate[rpos] = rateSurface[rpos] = 0;
				quest.rescueX_ = pos[rpos][0];
				quest.rescueY_ = pos[rpos][1];
			}

			for(int i = 0; i < items.Size(); i++) {
				// 置ける場所から設置する
				int rpos = Util.RandomChoice(rateSurface);
				if (rpos == -1) {
					rpos = Util.RandomChoice(rate);
				}
				if (rpos == -1) {
					continue;
				}
				rate[rpos] = rateSurface[rpos] = 0;
				int x = pos[rpos][0];
				int y = pos[rpos][1];

				// 配置するアイテムを考える
				int[] fitem = (int[])items.ElementAt(i);
				index = fitem[0];
				int[] fItem = dropItems_[index];
				appearDropItems_[index]++;
				DataPack dItem = null;
				int opt0 = 1;
				if (fItem[FDROP_ITEM] < 0) {
					dItem = apdat_.MakeRandomItem(fItem[FDROP_ITEM], 1, GetAttribute(), false, 50, this);
					opt0 = dItem.opt_[0];
				} else {
					game.Item item = new game.Item(apdat_.itemData_[fItem[FDROP_ITEM]]);
					item.SetRandomQuality(0);
					dItem = new DataPack(item);
				}
				// 確率でlock
				int lockOpt = -1;
				// With FDROP_LOCK_RATIO percent chance the item is locked. Only lockMin from the
				// row carries through, since lockMax is replaced below by the bonus, which is
				// capped at 7 and kept at least lockMin. The final lock is lockMin plus a random
				// offset, capped at 6.
				if (Util.Random(100) < fItem[FDROP_LOCK_RATIO]) {
					int lockMin = fItem[FDROP_DICE_MIN];
					int lockMax = fItem[FDROP_DICE_MAX];
					// 区切りの値を作る
					if (lockMax <= 0) {
						if (lockMin <= 0) {
							lockMax = 6;
						} else {
							lockMax = lockMin;
						}
					}
					if (lockMin <= 0) {
						lockMin = 2;
					}
					if (lockMax < lockMin) {
						lockMax = 6;
					}

					// 難易度補正
					int lockBonus = 6;
					// For parts: quality 3, no rare value and not a normal sale part gives 6 + 2 =
					// 8, so lockMax is 7; with lockMin 2 the lock lands between 2 and 6.
					if (dItem.type_ == 0) {
						Parts parts = dItem.GetParts();
						PartsData pData = parts.GetData();
						if (pData.isSaleNormal_) {
							lockBonus -= 2;
						}
						lockBonus += (parts.quality_ + 1) / 2;
						if (pData.attribute_ == 0 && parts.attribute_ != 0) {		// ノーマルパーツの属性付きは、さらに+1
							lockBonus++;
						}
						if (pData.rare_ > 0) {
							lockMin = AppData.ClampMax(lockMin + pData.rare_, 6);
							lockBonus += pData.rare_;
						}
					} else if (dItem.type_ == 10) {
						game.Item item = dItem.GetItem();
						if (item.GetCategoryId() == 2  && !item.Check(8) && !item.Check(64)) {	//レアーベルの絵、宝物を除き、売却換金対象。
							int value = item.GetValue();
							if (value < 6) {
								lockBonus--;
							}
							if (value < 9) {
								lockBonus--;
							}
						}
						lockBonus += (item.GetQuality() + 1) / 2;
						if(item.GetData().rare_ > 0) {
							lockMin = AppData.ClampMax(lockMin + item.GetData().rare_, 6);
							lockBonus += item.GetData().rare_;
						}
					}

					// 最後にまとめる
					lockMax = AppData.ClampMax(lockBonus, 7);
					if(lockMax < lockMin) {
						lockMax = lockMin;		// 難易度低下ロックの条件と難易度上昇ロックの条件が矛盾しないように
					}
					lockOpt = AppData.ClampMax(lockMin + Util.Random(lockMax - lockMin + 1), 6);
				}
				// Option layout {opt0, x, y, lock, 1}; x and y are unexpanded grid coordinates,
				// and option 4 at zero later removes the item.
				dItem.SetOption(new int[]{opt0, x, y, lockOpt, 1});
				fieldDropItems_.AddElement(dItem);
			}
		}
		/// <summary>
		/// Shared buffer, overwritten on every call.
		/// </summary>
		static private bool[] getTreasureRatio_tmp = new bool[4];
		/// <summary>
		/// Counts route neighbours at the offsets in AppData.DIRECT1. Exactly one neighbour gives
		/// 1000, two or more give 100, and none gives 0, which removes the cell from UpdateMap's
		/// choices.
		/// </summary>
		public int GetTreasureRatio(int xi, int yi)
		{
			bool[] connect = getTreasureRatio_tmp;
			Util.ArrayInit(connect, false);
			int connectNum = 0;
			for (int i = 0; i < AppData.DIRECT1.Length; i++) {
				int x = xi + AppData.DIRECT1[i][0];
				int y = yi + AppData.DIRECT1[i][1];
				if (0 <= y && y < height_ && 0 <= x && x < width_) {
					int[] chip = mapchips_[y][x];
					if (chip != null && chip[MC_ROUTE] != -1) {
						connect[i] = true;
						connectNum++;
					}
				}
			}
			int mod = 0;
			if (connectNum == 1) {
				mod = 1000;
			} else if (connectNum == 2 && connect[0] == connect[2]) {	// 十字路でない場合
				mod = 100;
			} else if (connectNum >= 2) {
				mod = 100;
			}

			return mod;
		}

		/// <summary>
		/// Builds a challenge stage. The level is 10 for stage 0, 15 + 5 per stage up to 9 (stage 5
		/// gives 35), then 60 + 10 per stage (stage 12 gives 80). A random map is generated and a
		/// template stage of the landform lends its chips, creatures are filtered, and checkpoints
		/// are added before LoadNext and NewGame.
		/// </summary>
		internal void MakeChallenge(int stageNo, int landform, int topography)
		{
			AreaData area = apdat_.challengeArea_;	// 総合ダンジョンエリアが参照する
			id_ = 100 + stageNo;
			stageNo_ = stageNo;
			chalLandform_ = landform;
			level_ = 10;
			if (stageNo >= 1) {
				level_ = 15 + (stageNo - 1) * 5;
			}
			if (stageNo >= 10) {
				level_ = 60 + (stageNo - 10) * 10;
			}
			area_ = area.id_;
			name_ = string.Empty;
			bossLevelOffset_ = -1;
			timeLimitAdd_ = 0;
			timeLimitRatio_ = 35;
			prizeGold_ = -1;
			prizeRankPoint_ = -1;
			if (stageNo % 2 == 0) {
				firstPrizeItem_ = apdat_.PackElements(new DataPack(apdat_.GetItem(20, 0)));		// ミラージュ
				// Every step above 6, 9, 12 and 15 is halved: stage 80 gives 23, then 14, then 11.
				firstPrizeItemNum_ = 3 + stageNo / 4;
				if (firstPrizeItemNum_ > 6) {
					firstPrizeItemNum_ = 6 + (firstPrizeItemNum_ - 6) / 2;
				}
				if (firstPrizeItemNum_ > 9) {
					firstPrizeItemNum_ = 9 + (firstPrizeItemNum_ - 9) / 2;
				}
				if (firstPrizeItemNum_ > 12) {
					firstPrizeItemNum_ = 12 + (firstPrizeItemNum_ - 12) / 2;
				}
				if (firstPrizeItemNum_ > 15) {
					firstPrizeItemNum_ = 15 + (firstPrizeItemNum_ - 15) / 2;
				}
			} else {
				if (stageNo <= 3) {
					firstPrizeItem_ = apdat_.PackElements(new DataPack(apdat_.GetItem(643, 0)));	// 冒険チャレンジごほうび箱10
				} else {
					firstPrizeItem_ = apdat_.PackElements(new DataPack(apdat_.GetItem(644, 0)));	// 冒険チャレンジごほうび箱15
				}
				firstPrizeItemNum_ = 1;
			}
			achievePrizeItem_ = -1;
			achievePrizeItemNum_ = 0;
			enemies_ = new int[]{3, 4};
			encount_ = new int[]{2, 4};
			findsScript_ = null;
			clearScript_ = null;
			explain_ = null;
			findsScript_ = null;
			// FDROP_NUM 1100 and 1050 mean a full and a half quarter of the cells under LoadNext's
			// rule.
			dropItemBase_ = new int[][]{
				new int[]{-12, -1, -1, -1, -1, 1100},
				new int[]{-3 , -1, -1, -1, -1, 1050},
				new int[]{-11, -1, -1, -1, -1, 1050}
			};
			chalEmpty_ = false;

			// Both sizes are eased by stage, then scaled by a random 80% to 119%; the path length
			// is forced odd by halving, doubling and adding 1.
			int cellsNum = (int)Graph.Easing(20, 60, 100, stageNo) * (80 + Util.Random(40)) / 100;
			int pathLength = ((int)Graph.Easing(7, 13, 100, stageNo) * (80 + Util.Random(40)) / 100) / 2 * 2 + 1;
			int[] ret = new int[2];
			int[][] map = null;
			// Generation is retried until it returns a map; ret receives the goal distance and the
			// cell count.
			while (map == null) {
				map = apdat_.CreateRandomMap(cellsNum, pathLength, topography, ret);
			}

			mapchips_ = JTool.MakeArray<int[][][]>(new int[]{map.Length, map[0].Length, 4});
			Util.ArrayInit(mapchips_, -1);
			for(int y = 0; y < map.Length; y++) {
				for(int x = 0; x < map[y].Length; x++) {
					// Values 0, 1 and 2 become route cells with no event, event 3 and event 2;
					// other values stay empty.
					if (map[y][x] == 0) {
						mapchips_[y][x][MC_ROUTE] = 0;
					}
					if (map[y][x] == 1) {
						mapchips_[y][x][MC_ROUTE] = 0;
						mapchips_[y][x][MC_EVENT] = 3;	// 町
					}
					if (map[y][x] == 2) {
						mapchips_[y][x][MC_ROUTE] = 0;
						mapchips_[y][x][MC_EVENT] = 2;	// ボス
					}
				}
			}
			// 同じ地形のフィールドの値を流用する
			StageData temp = null;
			// Takes the first stage of the last type 0 area of this landform that has stages. Such
			// an area must exist, because temp is used without a check.
			for(int i = apdat_.landformAreas_[landform].Length - 1; i >= 0; i--) {
				AreaData element = apdat_.landformAreas_[landform][i];
				if (element.type_ != 0) {
					continue;
				}
				if (element.stages_.Length == 0) {
					continue;
				}
				temp = apdat_.stageData_[element.stages_[0]];
				break;
			}
			seed_ = stageNo;

			// The chip arrays are shallow copies of the template stage's arrays. The landform 8
			// rewrite of CHIPPARAM_LINES below copies each entry before changing it.
			landChips_ = (int[][][])temp.landChips_.Clone();
			sceneChips_ = (int[][][])temp.sceneChips_.Clone();
			distribution_ = temp.distribution_;

			goalDist_ = ret[0];
			cellsNum_ = ret[1];

			boss_ = new int[0][];
			bossLeader_ = -1;

			// 地形8はラインの位置を道の長さに合わせる
			if (chalLandform_ == 8) {
				int[][][][] chips = new int[][][][]{landChips_, sceneChips_};		// 添字は[モード][パターン][TYPE][]
				for(int m = 0; m < chips.Length; m++) {
					for(int i = 0; i < chips[m].Length; i++) {
						chips[m][i] = (int[][])chips[m][i].Clone();
						int[] lines = chips[m][i][CHIPPARAM_LINES] = (int[])chips[m][i][CHIPPARAM_LINES].Clone();
						if (lines.Length == 2) {
							lines[1] = pathLength * 2 + (lines[1] - 10);
						} else if(lines.Length > 2) {
							List<int> al = new List<int>();
							int div = lines[1] - lines[0];
							int start = lines[0];
							int end = m == 0 ? pathLength * 2 - 1 : pathLength * 2;
							while (start < end) {
								al.Add(start);
								start += div;
							}
							chips[m][i][CHIPPARAM_LINES] = al.ToArray();
						}
					}
				}
			}

			List<int[]> al2 = new List<int[]>();
			for (int i = 0; i < apdat_.creatureData_.Length; i++) {
				CreatureData cData = apdat_.creatureData_[i];
				if (cData == null || cData.Check(512)) {
					continue;
				}
				// 258はウェアウルフ、強いので冒険チャレンジの敵からは外す
				if (cData.id_ == 258) {
					continue;
				}
				// 出現率補正
				int weight = cData.GetHabitatRatio(landform);
				int strength = cData.strength_;
				if (strength >= 6) {		// 伝説には打ち勝てない
					continue;
				}
				// Creatures stronger than the eased threshold for this stage lose weight through
				// the second easing; a weight of zero or less drops them.
				int sr = Graph.Easing(250, 500, 5, stageNo);
				weight = weight * Graph.Easing(100, 0, 100, strength * 100 - sr) / 100;
				if (weight <= 0) {
					continue;
				}

				// 生成
				int[] newSrc = new int[5];
				newSrc[0] = i;
				newSrc[1] = -1;	// エフェクト
				newSrc[2] = -1;	// それぞれに指定されている最大数
				newSrc[3] = 0;	// 最大レベル
				newSrc[4] = weight * 100;
				// この難易度に固有の値を与える
				for(int j = 0; j < area.creatures_.Length; j++) {
					if (area.creatures_[j][0] != cData.id_) {
						continue;
					}
					newSrc[1] = area.creatures_[j][1];
					newSrc[2] = area.creatures_[j][2];
					newSrc[3] = area.creatures_[j][3];
					newSrc[4] = (int)(((long)newSrc[4]) * ((long)area.creatures_[j][4]) / 10000);
					break;
				}
				if (newSrc[4] <= 0) {
					continue;
				}
				al2.Add(newSrc);
			}
			chalCreatures_ = al2.ToArray();

			// Checkpoints write 100 + id into mapchips_ before LoadNext, so LoadNext collects
			// their ids and NewGame binds them.
			MakeCheckPoints();

			LoadNext();
			// Exceptions from NewGame are swallowed, so the stage stays built even if the reset
			// fails.
			try {
				NewGame();
			} catch (System.Exception) {
			}
		}

		/// <summary>
		/// Route cells without events are candidates, at weight 100. Existing events and each new
		/// checkpoint lower the weights around them so points spread out, and off-route cells weigh
		/// 0. cellsNum_ / 20 points are drawn (45 cells give 2), sorted by x, and each becomes a
		/// new type 4 event.
		/// </summary>
		private void MakeCheckPoints()
		{
			int[][] weight = JTool.MakeArray<int[][]>(new int[]{mapchips_.Length, mapchips_[0].Length});
			Util.ArrayInit(weight, 100);
			List<int[]> allPoints = new List<int[]>();
			for (int i = 0; i < mapchips_.Length; i++) {
				for (int j = 0; j < mapchips_[i].Length; j++) {
					if (mapchips_[i][j][MC_EVENT] != -1) {
						SetCheckPointWeight(weight, j, i);
					} else if(mapchips_[i][j][MC_ROUTE] == -1) {
						weight[i][j] = 0;
					} else {
						allPoints.Add(new int[]{j, i});
					}
				}
			}

			List<int[]> points = new List<int[]>();
			int n = cellsNum_ / 20;	// 5%
			for (int i = 0; i < n; i++) {
				int w = 0;
				for (int j = 0; j < allPoints.Count; j++) {
					w += weight[allPoints[j][1]][allPoints[j][0]];
				}
				if (w <= 0) {
					break;
				}
				int index = Util.Random(w);
				w = 0;
				for (int j = 0; j < allPoints.Count; j++) {
					w += weight[allPoints[j][1]][allPoints[j][0]];
					if (index < w) {
						points.Add(allPoints[j]);
						SetCheckPointWeight(weight, allPoints[j][0], allPoints[j][1]);
						break;
					}
				}
			}
			// 横位置が左から順番になるように並べ替え
			for (int i = 0; i < points.Count - 1; i++) {
				for (int j = points.Count - 1; j > i; j--) {
					if (points[j - 1][0] > points[j][0]) {
						int[] temp = points[j];
						points[j] = points[j - 1];
						points[j - 1] = temp;
					}
				}
			}
			for (int i = 0; i < points.Count; i++) {
				int[] pos = points[i];
				MapEventData newMEvent = AddNewEvent();
				newMEvent.type_ = 4;
				newMEvent.flag_ |= 1;
				int rankRatio = stageNo_ * 10;
				newMEvent.enemiesNum_ = 3 + i;	// とりあえず増やす
				// rankRatio is ten times the stage number, so stage 5 passes 50.
				MakeCheckPointEnemy(rankRatio, out newMEvent.enemy_, out newMEvent.enemyLeader_);
				game.Item hP_ = apdat_.GetItem(69, 0);		// 特殊：沸騰したヤカン
				newMEvent.item_ = apdat_.PackElements(new DataPack(hP_));
				newMEvent.itemNum_ = 1;
				mapchips_[pos[1]][pos[0]][MC_EVENT] = 100 + newMEvent.id_;
			}
		}
		/// <summary>
		/// The eased rank is in hundreds, and the part below 100 is the chance of rounding up: 450
		/// gives rank 5 half the time, else 4. Each draw picks a start rank and fills one slot per
		/// rank down to it, keeping a random candidate only with its weight as a percentage. The
		/// draw repeats until every slot is filled.
		/// </summary>
		private void MakeCheckPointEnemy(int rankRatio, out int[][] enemy, out int leader)
		{
			int minRank = 4;		// 難易度上げ難度
			// ランクが4~5をうろうろする
			int rank = Graph.Easing(minRank * 100, 1000, 100, rankRatio);
			if (Util.Random(100) < rank % 100) {
				rank += 100;
			}
			rank /= 100;
			// leftRank is at least rank - 2, so at most three slots, and so three of the four
			// enemy rows, are ever filled.
			int leftRank = AppData.ClampMin(rank - 2, minRank - 1);
			// 候補(キャラとそのランク)
			List<int[]> cand = new List<int[]>();
			for (int i = 0; i < apdat_.creatureData_.Length; i++) {
				CreatureData cData = apdat_.creatureData_[i];
				if (cData == null || !cData.Check(32) || cData.Check(512)) {
					continue;
				}
				// 出現率補正
				int weight = cData.GetHabitatRatio(GetLandform());
				if (weight <= 0) {
					continue;
				}
				if (cData.rare_ == 1) {
					weight = (weight * 50 / 100);
				}
				if (cData.rare_ == 2) {
					weight = (weight * 25 / 100);
				}
				if (cData.rare_ == 3) {
					weight = (weight * 5 / 100);
				}

				cand.Add(new int[]{cData.id_, weight});
			}
			// あるランクから順に候補にあるものを出していって欠員があって確率に引っかかったらすべったことにする
			Vector vec = new Vector();
			while (true) {
				int nowRank = leftRank + Util.Random(rank - leftRank + 1);
				int rNum = rank - nowRank + 1;
				Vector[] rs = new Vector[rNum];
				for (int i = 0; i < rNum; i++) {
					Vector r = rs[i] = new Vector();
					for (int j = 0; j < cand.Count; j++) {
						int[] pair = cand[j];
						CreatureData cData = (CreatureData)apdat_.creatureData_[pair[0]];
						if (cData.strength_ == nowRank) {
							r.AddElement(pair);
						}
					}
					// After the first slot, ranks below minRank are clamped to minRank.
					nowRank = AppData.ClampMin(nowRank - 1, minRank);
				}

				vec.RemoveAllElements();
				for (int i = 0; i < rNum; i++) {
					if (rs[i].Size() == 0) {
						continue;
					}
					int[] pair = (int[])rs[i].ElementAt(Util.Random(rs[i].Size()));
					if (Util.Random(100) >= pair[1]) {	// 確率に引っかかったので
						continue;
					}
					vec.AddElement(apdat_.creatureData_[pair[0]]);
				}
				if (vec.Size() >= rNum) {
					break;
				}
			}

			// Creatures go to rows 2, 0, 3, 1 in draw order; the second column stays -1, and the
			// first creature drawn becomes the leader.
			int[] convert = new int[]{2, 0, 3, 1};		// 配列番号と実際の並び順が違って面倒なので
			enemy = JTool.MakeArray<int[][]>(new int[]{4, 2});
			leader = -1;
			Util.ArrayInit(enemy, -1);
			for (int i = 0; i < vec.Size(); i++) {
				CreatureData cData = (CreatureData)vec.ElementAt(i);
				enemy[convert[i]][0] = cData.id_;
				if (i == 0) {
					leader = cData.id_;
				}
			}
		}
		/// <summary>
		/// Lowers every cell to the eased value of its distance minus 6 from (x, y), with vertical
		/// distance doubled; it never raises a weight, so repeated calls only narrow the choice.
		/// </summary>
		private void SetCheckPointWeight(int[][] map, int x, int y)
		{
			for (int i = 0; i < map.Length; i++) {
				for (int j = 0; j < map[i].Length; j++) {
					int subx = j - x;
					int suby = (i - y) * 2;
					float dist = (float)System.Math.Sqrt(subx * subx + suby * suby);
					int r = Graph.Easing(0, 100, 15, (int)(dist - 6), -80);
					if (map[i][j] > r) {
						map[i][j] = r;
					}
				}
			}
		}
		public bool IsChallenge()
		{
			return GetArea().IsChallenge();
		}
		public bool IsGuerrilla()
		{
			return GetArea().IsGuerrilla();
		}
		/// <summary>
		/// Non-challenge stages use the area's base landform instead of chalLandform_.
		/// </summary>
		public AreaData[] GetLandformAreas()
		{
			int landform = chalLandform_;
			if (!IsChallenge()) {
				landform = GetArea().baseLandform_;
			}
			return apdat_.landformAreas_[landform];
		}

		/// <summary>
		/// The new id is one past the last non-null entry in the global table, but not below 1000.
		/// The table grows to fit, and the event is appended to mapEvents_ and mapEventIds_ when
		/// those exist.
		/// </summary>
		public MapEventData AddNewEvent()
		{
			MapEventData newMEvent = null;
			int nextID = 1000;
			// 追加イベントの番号は1000以降にする
			for (int i = apdat_.mapEventData_.Length - 1; i >= 0; i--) {
				MapEventData last = apdat_.mapEventData_[i];
				if (last == null) {
					continue;
				}
				if (last.id_ + 1> nextID) {
					nextID = last.id_ + 1;
					break;
				}
			}
			newMEvent = new MapEventData();
			newMEvent.id_ = nextID;
			newMEvent.chalEmpty_ = false;
			newMEvent.flag_ |= 16;
			if (nextID >= apdat_.mapEventData_.Length) {
				MapEventData[] temp = new MapEventData[nextID + 1];
				Array.Copy(apdat_.mapEventData_, 0, temp, 0, apdat_.mapEventData_.Length);
				apdat_.mapEventData_ = temp;
			}
			apdat_.mapEventData_[nextID] = newMEvent;
			// マップと関係を繋げとく
			if (mapEvents_ != null) {
				MapEventData[] tmp = new MapEventData[mapEvents_.Length + 1];
				Array.Copy(mapEvents_, 0, tmp, 0, mapEvents_.Length);
				tmp[tmp.Length - 1] = newMEvent;
				mapEvents_ = tmp;
			}
			if (mapEventIds_ != null) {
				int[] tmp = new int[mapEventIds_.Length + 1];
				Array.Copy(mapEventIds_, 0, tmp, 0, mapEventIds_.Length);
				tmp[tmp.Length - 1] = newMEvent.id_;
				mapEventIds_ = tmp;
			}

			return newMEvent;
		}

		/// <summary>
		/// Challenge stages take the attribute from the last area listed for their landform.
		/// </summary>
		public int GetAttribute()
		{
			AreaData area = GetArea();
			if (IsChallenge()) {
				area = apdat_.landformAreas_[chalLandform_][apdat_.landformAreas_[chalLandform_].Length - 1];	// fall back
			}
			return area.GetAttribute();
		}

		public int GetLandform()
		{
			if (IsChallenge()) {
				return chalLandform_;
			}
			return GetArea().baseLandform_;
		}

		/// <summary>
		/// Uses the same area choice as GetAttribute.
		/// </summary>
		public int[][] GetExtLandform()
		{
			AreaData area = GetArea();
			if (IsChallenge()) {
				area = apdat_.landformAreas_[chalLandform_][apdat_.landformAreas_[chalLandform_].Length - 1];	// fall back
			}
			return area.extLandform_;
		}
		/// <summary>
		/// Challenge stages return their own filtered list; other stages share the area's list.
		/// </summary>
		public int[][] GetCreatures()
		{
			if (IsChallenge()) {
				return chalCreatures_;
			}
			return GetArea().creatures_;
		}

		// そのステージの地図が表示されていて行くことができるステージかどうか
		public bool IsAppear()
		{
			return state_ == STATE_FOUND || state_ == STATE_CLEAR;
		}
	}
}
