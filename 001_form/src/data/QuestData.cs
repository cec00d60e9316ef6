/*
 * Holds one quest definition parsed from a tab-separated master row, plus the small per-save state
 * that tracks its progress. Load fills the definition fields in a fixed column order and can copy
 * a blank name or description from the quest loaded just before it. NewGame resets the save state
 * and picks the quest level, and Serialize/Deserialize persist only that save state. Discovery
 * runs through _checkAppearTerm; CheckTerm follows a pass with Find, which marks the quest found
 * and has the shared AppData create the quest unless randomEnable_ or postRandom_ is set. GetName
 * and GetExplain fill their text with per-type arguments built by GetScriptArgument.
 */
using System;
using UnityEngine;
using java.lang;
using java.util;
using java.io;
using bririlin.unity.util;
using main;

namespace data
{
	//##############################################################################
	//    クエストデータクラス.
	//##############################################################################
	public class QuestData : BaseData
	{
		//==========================================================================
		//    定数定義.
		//==========================================================================
		// クエストのタイプ.
		public static readonly string[]	QUESTTYPENAMES	= new string[] {"収集", "討伐", "護衛", "投資", "救助"};
		/// <summary>
		/// Type ids double as indexes into QUESTTYPENAMES and QUESTTYPEICONS, so valid values run 0
		/// to 4, and QUESTTYPE_END is the count and an exclusive bound.
		/// </summary>
		public const int		QUESTTYPE_COLLECT	= 0;
		public const int		QUESTTYPE_ADVENTURE	= 1;
		public const int		QUESTTYPE_ESCORT	= 2;
		public const int		QUESTTYPE_INVEST	= 3;
		public const int		QUESTTYPE_RESCUE	= 4;
		public const int		QUESTTYPE_END		= 5;

		/// <summary>
		/// GetIcon indexes this by questType_, so it needs one entry per type in the same order as
		/// the QUESTTYPE_ constants.
		/// </summary>
		private static readonly int[]	QUESTTYPEICONS	= new int[] {16, 15, 18, 17, 19};

		// クエストのタイプ順.
		public	static readonly int[]	QUESTTYPESORT	= new int[] {0, 3, 4, 1, 2};

		// 冒険クエストイベント発動トリガー.
		public const int		ADVEVTTRIGGER_START		= 0;
		public const int		ADVEVTTRIGGER_APPROACH	= 1;
		public const int		ADVEVTTRIGGER_ENTER		= 2;

		/// <summary>
		/// Shared by every instance and set lazily by the string constructor; the parameterless
		/// constructor leaves it as it is.
		/// </summary>
		public static AppData	apdat_;							// アプリデータ.

		// 直前にロードしたクエスト.
		private static QuestData	lastLoadQuest_;

		//--------------------------------------------------------------------------
		// フラグ・一般定義.
		//--------------------------------------------------------------------------
		public const int	FLAG_INIT_FIND		=   1;				// 初回発見フラグ.
		/// <summary>
		/// Flag values are distinct bits of flag_, which comes from the last column of the row;
		/// _checkAppearTerm tests Check(4), which is the FLAG_ABOLITION value.
		/// </summary>
		public const int	FLAG_COMPLETE_EVENT	=   2;				// 冒険クエスト・救助クエストイベント完了フラグ.
		public const int	FLAG_ABOLITION		=   4;				// クエスト断念フラグ.
		public const int	FLAG_IMPORTANT		=   8;				// 重要フラグ.

		/// <summary>
		/// ChangeState compares against the literal 3, which equals STATE_COMPLETED, to decide when
		/// to stamp completeDate_.
		/// </summary>
		public const int	STATE_UNFOUND		=   0;				// 未発見状態.
		public const int	STATE_FOUND		=   1;				// 発見状態.
		public const int	STATE_POST			=   2;				// 受注中.
		public const int	STATE_COMPLETED		=   3;				// 完了状態.
		public const int	STATE_REPOST		=   4;				// 再受注示導中.

		//==========================================================================
		// 状態.
		//==========================================================================
		// 現在.
		public string	name_;										// 名称.
		public int[]	costDefine_;								// 受注・進行コスト.
		/// <summary>
		/// NewGame reads two entries: [0] picks the mode (0 is a fixed level, 1 adds to the stage
		/// base level, 2 takes a percentage of it, any other nonzero value keeps the base level)
		/// and [1] is the amount.
		/// </summary>
		public int[]	levelDefine_;								// レベル定義.
		public int		bossLevelOffset_;							// ボスレベル補正.
		public int		questType_;									// クエストタイプ.
		/// <summary>
		/// In GetScriptArgument, [0] is a stage index for adventure, escort and rescue quests
		/// (GetStage treats -1 as no stage). For collect quests [0] is an item index and [1] the
		/// count, and for invest quests [0] is an amount.
		/// </summary>
		public int[]	questData_;									// クエストデータ.
		public bool		randomEnable_;								// ランダムが可能かどうか.
		public int		randomLand_;								// ランダム地域.
		public bool		postRandom_;								// 受注はランダム発生させるかどうか.
		public int[]	postHour_;									// 受注は何時以降.
		public int[]	postRe_;									// 受注ミス失敗.
		public int		investTime_;								// 投資のかかる時間.
		public int		cell_;										// クエスト発見地点.
		public int		chara_;										// クエスト表示・関係キャラ.自動だとクエスト発生元.
		public int		advEventTrigger_;							// 冒険クエストイベント発動トリガー.
		public int[][]	advEventScript_;							// 冒険クエストイベント.
		public int[][]	boss_;										// 冒険クエストボス.
		public int		bossLeader_;								// ボスリーダー.
		public int		dropItem_;									// 冒険クエストドロップアイテム.
		public int		dropItemNum_;								// 冒険クエストドロップアイテム数.
		public int		prizeRankPoint_;							// 報酬ギルドランクポイント.
		public int[]	prizeItems_;								// 報酬アイテム.
		public string	prizeText_;									// 報酬テキスト.
		public int		appearGuildRank_;							// 出現ギルドランク.
		public sbyte[]	appearTechnology_;							// 出現技術レベル.
		public string	explain_;									// 説明.
		public int		client_;									// 依頼者.
		public int		timing_;									// 発見タイミング.
		public int[][]	termsScript_;								// 発見条件.
		public int[][]	findsScript_;								// 発見時スクリプト.
		public int[][]	execsScript_;								// 受注時スクリプト.
		public int[][]	successScript_;								// クリア時スクリプト.
		public int[][]	failureScript_;								// 失敗時スクリプト.
		public int[][]	bossScript_;								// ボス出現時スクリプト.
		public int[][]	bossWinScript_;								// ボス勝利時スクリプト.
		public int[][]	bossLoseScript_;							// ボス敗北時スクリプト.
		public int[][]	goalScript_;								// ヴィクトーリア戦死後に帰投した際のスクリプト.

		// 収集クエスト.
		public int		state_;										// 状態.
		/// <summary>
		/// Set to -1 by NewGame and stamped only on the first move into the completed state.
		/// </summary>
		public long		completeDate_;								// クエスト完了時刻.
		public int		completeClient_;							// 完了時依頼者.

		// 冒険クエスト.
		public bool		isAppearTerm_;								// 出現条件を持っているかどうか.

		// ランダム.
		public int		level_;										// 決定したレベル.
		/// <summary>
		/// NewGame resets these to 0 and they are saved and restored with the other save-state
		/// fields; nothing else in this class reads them.
		/// </summary>
		public long		rePostBeginTime_;							// 再受注リアルタイム開始時刻
		public long		rePostTimeLength_;							// 再受注リアルタイム間隔(ミリ秒)

		//##########################################################################
		//    コンストラクタ.
		//##########################################################################
		public QuestData()
		{
		}

		//==========================================================================
		// 【メソッド】
		//   コンストラクタ.
		//==========================================================================
		public QuestData(string src)
		{
			// アプリデータ取得.
			if (apdat_ == null)
				apdat_ = AppData.GetInstance();

			// src設定.
			Load(src);
		}

		//==========================================================================
		// 【メソッド】
		//   内容ロード.
		//==========================================================================
		public void Load(string src)
		{
			// Columns are consumed strictly in order through i, 39 in all. A row with fewer fields
			// throws when texts is indexed past its end, and inserting a column shifts every later
			// field.
			int		i	= 0;

			// データ取得(マスターから).
			string[]	texts	= StringUtil.Split(src, "\t");
			id_						= JInteger.ParseInt(texts[i++]);		// ID
			name_					= texts[i++];							// 名前
			costDefine_				= Util.GetIntArray(texts[i++]);			// 受注コスト
			levelDefine_			= Util.GetIntArray(texts[i++]);			// レベル定義
			bossLevelOffset_		= JInteger.ParseInt(texts[i++]);		// ボスレベル補正
			questType_				= JInteger.ParseInt(texts[i++]);		// クエストの種類
			questData_				= Util.GetIntArray(texts[i++]);			// クエストデータ
			randomEnable_			= JInteger.ParseInt(texts[i++]) == 1;	// ランダム発生可能
			randomLand_				= JInteger.ParseInt(texts[i++]);		// ランダム発生地域
			postRandom_				= JInteger.ParseInt(texts[i++]) == 1;	// 受注ランダム発生
			postHour_				= Util.GetIntArray(texts[i++]);			// 受注可能
			postRe_					= Util.GetIntArray(texts[i++]);			// 受注ミス失敗.
			investTime_				= JInteger.ParseInt(texts[i++]);		// 投資時間
			cell_					= JInteger.ParseInt(texts[i++]);		// 発見場所
			chara_					= JInteger.ParseInt(texts[i++]);		// 関連キャラ
			advEventTrigger_		= JInteger.ParseInt(texts[i++]);		// イベント発動トリガー
			advEventScript_			= Util.GetInt2Array(texts[i++]);		// 冒険クエストボスイベントデータ
			boss_					= Util.GetInt2Array(texts[i++]);		// 冒険クエストボスデータ
			bossLeader_				= JInteger.ParseInt(texts[i++]);		// ボスリーダーID
			dropItem_				= JInteger.ParseInt(texts[i++]);		// 冒険クエストボスドロップアイテム
			dropItemNum_			= JInteger.ParseInt(texts[i++]);		// 冒険クエストボスドロップアイテム数
			prizeRankPoint_			= JInteger.ParseInt(texts[i++]);		// 報酬ギルドランクポイント
			prizeItems_				= Util.GetIntArray(texts[i++]);			// 報酬アイテム
			prizeText_				= texts[i++];							// 報酬アイテムテキスト
			appearGuildRank_		= JInteger.ParseInt(texts[i++]);		// 出現ギルドランク
			appearTechnology_		= Util.GetSByteArray(texts[i++]);		// 出現技術レベル
			explain_				= texts[i++];							// 説明
			client_					= JInteger.ParseInt(texts[i++]);		// 依頼者:or3
			timing_					= JInteger.ParseInt(texts[i++]);		// 発見タイミング:or4
			// Nine script columns follow in fixed order. Later code reads termsScript_.Length
			// directly, so an empty discovery-condition column has to come back from ReadScript as
			// an empty array, not null.
			termsScript_			= EventData.ReadScript(texts[i++]);		// 発見条件スクリプト:or5
			findsScript_			= EventData.ReadScript(texts[i++]);		// 発見時スクリプト:or6
			execsScript_			= EventData.ReadScript(texts[i++]);		// 受注条件スクリプト:or7
			successScript_			= EventData.ReadScript(texts[i++]);		// クリア条件スクリプト:or8
			failureScript_			= EventData.ReadScript(texts[i++]);		// 失敗条件スクリプト:or9
			bossScript_				= EventData.ReadScript(texts[i++]);		// ボス出現スクリプト
			bossWinScript_			= EventData.ReadScript(texts[i++]);		// ボス勝利スクリプト
			bossLoseScript_			= EventData.ReadScript(texts[i++]);		// ボス敗北スクリプト
			goalScript_				= EventData.ReadScript(texts[i++]);		// 「ゴール」

			// フラグ.
			flag_	= JInteger.ParseInt(texts[i++]);						// 初期フラグ

			// 名称/説明が設定されていないなら、直前のものと同じものとする.
			if (StringEx.Length(name_)    == 0 && lastLoadQuest_ != null && questType_ == lastLoadQuest_.questType_)
				name_	= lastLoadQuest_.name_;
			// lastLoadQuest_ is static, so this depends on rows being loaded one after another.
			// For example, a collect row with an empty description that follows another collect
			// row reuses that description, and GetExplain then fills it with this quest's own
			// arguments. A first row or a type mismatch leaves the field empty.
			if (StringEx.Length(explain_) == 0 && lastLoadQuest_ != null && questType_ == lastLoadQuest_.questType_)
				explain_	= lastLoadQuest_.explain_;

			// 出現条件を持っているかどうか.
			if (appearGuildRank_ >= 1)
				isAppearTerm_	= true;
			// Load only ever sets isAppearTerm_ to true, so a fresh instance is true when the
			// guild rank is at least 1, any technology entry is at least 1, or a discovery script
			// exists. For example, rank 0 with technology {0,0,2} gives true.
			for (int i2 = 0; i2 < appearTechnology_.Length; i2++)
				if (appearTechnology_[i2] >= 1)
					isAppearTerm_	= true;
			if (termsScript_.Length > 0)
				isAppearTerm_	= true;

			// 格納.
			lastLoadQuest_		= this;
		}

		//==========================================================================
		// 状態を変更する.
		//==========================================================================
		public void ChangeState(int state)
		{
			// クエスト完了.
			if (state_ != 3 && state == 3)
				completeDate_	= AppData.GetTimeMillis();

			// 状態.
			state_	= state;
		}

		//##########################################################################
		//    使用メソッド.
		//##########################################################################
		//==========================================================================
		// 「きめはじめ」データ.
		//==========================================================================
		public override void NewGame()
		{
			// フラグ.
			state_					=     0;			// 状態.
			// -1 marks the quest as not yet completed. Quests whose FLAG_INIT_FIND check passes
			// end NewGame in STATE_FOUND through ChangeState rather than Find, so NewGame never
			// creates a quest through AppData.
			completeDate_			=    -1L;			// クエスト完了時刻.
			completeClient_			=    -1;			// 完了時依頼者.
			rePostBeginTime_		=     0L;			// 再受注リアルタイム開始時刻
			rePostTimeLength_		=     0L;			// 再受注リアルタイム間隔

			// レベル決定.
			if (levelDefine_[0] == 0)
			{
				// Mode 0 uses [1] as-is with no lower bound. The other modes start from the stage
				// base level: base 10 with {1,5} gives 15, with {2,150} gives 15, and with {2,5}
				// gives 10*5/100 = 0 by integer division, which the clamp then raises to 1.
				level_			=  levelDefine_[1];
			}
			else
			{
				// ステージ取得.
				StageData		sd	= GetStage();

				// 基本決定.
				level_			=  sd.GetBaseLevel();

				// 加算.
				if (levelDefine_[0] == 1)
					level_		+= levelDefine_[1];

				// パーセント.
				if (levelDefine_[0] == 2)
					level_		=  level_ * levelDefine_[1] / 100;

				// 最低1.
				level_	= AppData.ClampMin(level_, 1);
			}

			// 条件チェック.
			if (Check(FLAG_INIT_FIND))
				ChangeState(STATE_FOUND);
		}

		//==========================================================================
		// 【オーバーライド】
		//   逆シリアライズ.
		//==========================================================================
		public override void Deserialize(InputStream stream)
		{
			// フラグ.
			state_				= StreamUtil.ReadByte(stream);
			// Reads must match Serialize exactly in order and width: byte, long, int, long, long.
			completeDate_		= StreamUtil.ReadLong(stream);
			completeClient_		= StreamUtil.ReadInt(stream);
			rePostBeginTime_	= StreamUtil.ReadLong(stream);
			rePostTimeLength_	= StreamUtil.ReadLong(stream);
		}

		//==========================================================================
		// 【オーバーライド】
		//   シリアライズ.
		//==========================================================================
		public override void Serialize(OutputStream os)
		{
			// フラグ.
			StreamUtil.WriteByte(os, (sbyte)state_);
			// state_ is narrowed to one byte, which holds the state values 0 to 4 unchanged.
			StreamUtil.WriteLong(os, completeDate_);
			StreamUtil.WriteInt(os, completeClient_);
			StreamUtil.WriteLong(os, rePostBeginTime_);
			StreamUtil.WriteLong(os, rePostTimeLength_);
		}

		//==========================================================================
		// 発見タイミング取得.
		//==========================================================================
		public override int GetTiming()
		{
			return	timing_;
		}

		//==========================================================================
		// 条件チェック.
		//==========================================================================
		public override bool CheckTerm()
		{
			// Unlike CheckAppearTerm, this ignores timing_ and calls Find on success, which may
			// create the quest through AppData.
			bool	succ	= _checkAppearTerm();
			if (succ)
			{
				Find();
			}
			return	succ;
		}

		//==========================================================================
		// 条件チェック.
		//==========================================================================
		public override bool CheckNotFind()
		{
			return	state_ == STATE_UNFOUND;
		}

		//==========================================================================
		// 発見.
		//==========================================================================
		public void Find()
		{
			// Same as Find(true), with the popup shown.
			Find(true);
		}
		public void Find(bool popup)
		{
			// 条件変更.
			ChangeState(STATE_FOUND);

			// クエスト生成.
			if (IsRandomQuest() || postRandom_)
			{
				// ランダム発生のクエストは生成しない.
			}
			else
			{
				// Quests with randomEnable_ or postRandom_ set only change state; all others are
				// built by AppData.MakeQuest, with popup passed through.
				apdat_.MakeQuest(this, popup);
			}
		}

		//==========================================================================
		// クエスト発見等の点滅用アイコン取得.
		//==========================================================================
		public int GetIcon()
		{
			// questType_ outside 0 to 4 throws on this array lookup.
			return QUESTTYPEICONS[questType_];
		}

		//==========================================================================
		// 発見タイミングが0のときのみ出現条件チェック.
		//==========================================================================
		public bool CheckAppearTerm()
		{
			// 発見タイミング.
			if (GetTiming() == 0)
			{
				// Evaluates the conditions only at timing 0 and returns false for every other
				// timing; unlike CheckTerm, it never calls Find.
				return	_checkAppearTerm();
			}
			return	false;
		}
		/// <summary>
		/// Checks stop at the first failure, in this order: the AppData check with 512, this
		/// quest's own Check(4) (which blocks the quest when it passes), ItemData.CheckAppearTerm
		/// on guild rank and technology, the discovery script, and finally stage-based limits that
		/// apply only to quests with no appearance condition.
		/// </summary>
		private bool _checkAppearTerm()
		{
			// ある程度進行していないと発見されない.
			if (! apdat_.Check(512) || Check(4))
				return	false;

			// 出現条件.
			bool	succ	= ItemData.CheckAppearTerm(isAppearTerm_, appearGuildRank_, appearTechnology_, -1);
			if (!succ)
				return	false;

			// 発見条件スクリプトチェック.
			if (termsScript_.Length > 0)
			{
				// アプリデータ.
				succ	= apdat_.CheckTermScript(termsScript_);
				if (! succ)
					return	false;
			}

			// 出現条件を持っていない場合.
			if (! isAppearTerm_)
			{
				// 探検と護衛は、初期ステージでは発見されない.
				if (questType_ == QUESTTYPE_ADVENTURE || questType_ == QUESTTYPE_ESCORT)
				{
					// Adventure and escort quests whose stage has stage number 0 stay hidden.
					StageData		stage	= GetStage();
					if (stage.stageNo_ == 0)
						return	false;
				}
				// 救助は、ステージのエリアの状態が0の場合発見されない.
				if (questType_ == QUESTTYPE_RESCUE)
				{
					StageData		stage	= GetStage();
					// Rescue quests stay hidden while the area of their stage has state 0.
					if (stage.GetArea().state_ == 0)
						return	false;
				}
			}

			// チェック終了.
			return succ;
		}

		//==========================================================================
		// 定期クエストになっているかどうか.
		//==========================================================================
		public bool IsRandomQuest()
		{
			return	randomEnable_;
		}

		//==========================================================================
		// クエストに設定されているステージ取得.
		//==========================================================================
		public StageData GetStage()
		{
			// Only adventure, escort and rescue quests carry a stage in questData_[0]; other
			// types, or a -1 entry, give null.
			if (questType_ == QUESTTYPE_ADVENTURE || questType_ == QUESTTYPE_ESCORT || questType_ == QUESTTYPE_RESCUE)
			{
				if (questData_[0] != -1)
					return	apdat_.stageData_[questData_[0]];
			}
			return	null;
		}

		//==========================================================================
		// クエスト名
		//==========================================================================
		public string GetName()
		{
			// Random quests return the raw text; all others pass the tab-joined text from
			// GetScriptArgument to StringUtil.Replace.
			if (IsRandomQuest())
			{
				return	name_;
			}
			return	StringUtil.Replace(name_, GetScriptArgument());
		}

		//==========================================================================
		// クエスト説明
		//==========================================================================
		public string GetExplain()
		{
			if (IsRandomQuest())
			{
				return	explain_;
			}
			return	StringUtil.Replace(explain_, GetScriptArgument());
		}

		//==========================================================================
		// クエスト名/クエスト説明のスクリプト引数.
		//==========================================================================
		public string GetScriptArgument()
		{
			return	GetScriptArgument(null);
		}
		/// <summary>
		/// When a game.Quest is given, its questData_, character and boss leader replace this
		/// definition's values.
		/// </summary>
		public string GetScriptArgument(game.Quest quest)
		{
			AppData		apdat	= AppData.GetInstance();
			int[]		questData	= questData_;
			int			chara		= GetChara();
			int			bossLeader	= bossLeader_;
			if (quest != null)
			{
				questData	= quest.questData_;
				chara		= quest.GetChara();
				bossLeader	= quest.bossLeader_;
			}

			// Collect quests give the item name and count text, and invest quests give one
			// currency text. The other types join area and stage names with tabs; for example, an
			// adventure with no boss leader outside DEBUG ends with an empty third field. A type
			// outside 0 to 4 returns the empty string.
			string	argument	= string.Empty;
			if (questType_ == QUESTTYPE_COLLECT)
			{
				ItemData	itdat	= apdat.itemData_[questData[0]];
				argument	= itdat.name_ + "\t" + itdat.GetNumText(questData[1]);
			}
			else if (questType_ == QUESTTYPE_ADVENTURE)
			{
				StageData	sd		= apdat.stageData_[questData[0]];
				string		stext	= string.Empty;
				if (bossLeader == -1)
				{
					if (bririlin.common.cfg.Config.DEBUG)
						stext	= "(ボス未設定)";
				}
				else
				{
					stext	= apdat.creatureData_[bossLeader].name_;
				}
				argument	= apdat.areaData_[sd.area_].name_ + "\t" + sd.name_ + "\t" + stext;
			}
			else if (questType_ == QUESTTYPE_ESCORT)
			{
				StageData	sd		= apdat.stageData_[questData[0]];
				argument	= apdat.areaData_[sd.area_].name_ + "\t" + sd.name_;
			}
			else if (questType_ == QUESTTYPE_RESCUE)
			{
				StageData	sd		= apdat.stageData_[questData[0]];
				argument	= apdat.areaData_[sd.area_].name_ + "\t" + sd.name_ + "\t" + apdat_.characters_[chara].name_;
			}
			else if (questType_ == QUESTTYPE_INVEST)
			{
				argument	= form.MyFormBase.YEN(questData[0]);
			}
			return	argument;
		}

		//--------------------------------------------------------------------------
		// 関係するキャラ取得.
		//--------------------------------------------------------------------------
		public int GetChara()
		{
			// For example, chara_ 5 returns 5, while chara_ -1 with client_ 7 returns 7.
			if (chara_ != -1)
				return	chara_;
			return	client_;
		}
	}
}
