/*
 * Holds one floor (building) type's specification from a tab-separated row, plus its saved state:
 * found, new, build count and owned number. ChangeState runs the first unfound-to-found transition
 * and, on it, finds the related items and marks the floor new. GetBuildCost and GetBuildTimeLength
 * both take the current floor count for this id from the hangar and derive a price and a duration
 * from it.
 */
namespace data
{
	// Using.
	using bririlin.unity.graph;
	using bririlin.unity.util;
	using java.io;

	// データ：建物（床）の仕様。
	public class FloorData : BaseData
	{
		/*変数*/// Variables.
		// マネージャー等。
		public static main.AppData apdat_ = null;

		public string name_;
		public int seb_;                 // シェーダーの番号。床の名前のシェーダ位置の取得に使う。
		public int priority_;            // 開発度による持ち物にするかの判定順。
		public int buildCost_;           // つくるのにかかる資金。
		/// <summary>
		/// -1 marks a non-unique floor; any other value is the starting owned count and makes
		/// IsUnique true.
		/// </summary>
		public int buildNumBegin_;       // 所持数の初期値。固定系はここで設定して、ロードを読まないようにする。
		public string explain_;
		/// <summary>
		/// Integer table from column 7, parsed by GetInt2Array.
		/// </summary>
		public int[][] data_;

		public const int FLAG_INIT_FIND = (int)1 << 0;
		public const int FLAG_IS_BUILD = (int)1 << 1;    // つくる事が出来る。
		public const int FLAG_STORE = (int)1 << 2;    // 物置へ置ける可能性がある。
		public const int FLAG_AUTO_BUILD = (int)1 << 3;    // 自動設置。
		public const int FLAG_BACK = (int)1 << 4;    // 背景床。

		public const int STATE_UNFOUND = 0;
		public const int STATE_FOUND = 1;
		public int state_;
		public bool new_;
		public bool read_;
		public int buildCount_;
		/// <summary>
		/// NewGame copies it from buildNumBegin_, and it is saved and loaded as an int.
		/// </summary>
		public int haveNum_;        // 保存する情報。建物が使用されるなら、マイナス。

		/*メソッド*/// Methods.

		// コンストラクタ。
		public FloorData() {}

		// コンストラクタ。対象の文字列から。
		// I ： src : 対象の文字列。
		public FloorData(string src)
		{
			// The AppData is shared by every floor and used for items and the hangar.
			if (apdat_ == null) {apdat_ = main.AppData.GetInstance();}

			// ロード。
			Load(src);
		}

		// ロード。
		// I ： src : 対象の文字列。
		public void Load(string src)
		{
			// Nine columns are read in order from the tab-separated row.
			int pos = 0;
			string[] texts = StringUtil.Split(src, "\t");

			// データにセット。
			// 0 : 床No。
			id_ = java.lang.JInteger.ParseInt(texts[pos++]);

			// 1 : 名前。
			name_ = texts[pos++];

			// 2 : シェーダーの番号。床の名前のシェーダ位置の取得に使う。
			seb_ = java.lang.JInteger.ParseInt(texts[pos++]);

			// 3 : 開発度による持ち物にするかの判定順。
			priority_ = java.lang.JInteger.ParseInt(texts[pos++]);

			// 4 : つくるのにかかる資金。
			buildCost_ = java.lang.JInteger.ParseInt(texts[pos++]);

			// 5 : 所持数の初期値。固定系はここで設定して、ロードを読まないようにする。
			buildNumBegin_ = java.lang.JInteger.ParseInt(texts[pos++]);

			// 6 : 説明テキスト。
			explain_ = texts[pos++];

			// 7 : データ。
			data_ = main.Util.GetInt2Array(texts[pos++]);

			// 8 : フラグ。
			flag_ = java.lang.JInteger.ParseInt(texts[pos++]);
		}

		// 状態変更。
		// I ： state : 状態。
		public void ChangeState(int state)
		{
			// Side effects happen only on the unfound-to-found transition, so finding an already
			// found floor does nothing extra.
			if ((state_ == STATE_UNFOUND) && (state == STATE_FOUND))
			{
				// Looks in item table 9 for items whose relation data points to this exact floor
				// instance.
				foreach (ItemData item in apdat_.itemDataTable_[9])
				{
					if ((item.medalRelationData_ != null) && (item.medalRelationData_.data_ == this))
					{
						item.Find();
					}
				}
				// Marks the floor as newly found.
				new_ = true;
			}
			// Any state value is stored, with or without the transition work above.
			state_ = state;
		}

		// 新規開始時。
		public override void NewGame()
		{
			// 状態：未発見。
			state_ = STATE_UNFOUND;
			// Assigning state_ directly before ChangeState keeps the next call from running the
			// found transition.
			new_ = false;
			read_ = false;
			buildCount_ = 0;
			haveNum_ = buildNumBegin_;

			ChangeState(STATE_UNFOUND);

			// 初期から見つかる。
			if (Check(FLAG_INIT_FIND)) {ChangeState(STATE_FOUND);}
		}

		// デシリアライズ。
		// I ： stream : 入力ストリーム。
		public override void Deserialize(InputStream stream)
		{
			// 状態。
			state_ = StreamUtil.ReadByte(stream);
			// Restores fields directly without ChangeState, so loading a save does not re-find
			// related items.
			new_ = StreamUtil.ReadBoolean(stream);
			buildCount_ = StreamUtil.ReadInt(stream);
			haveNum_ = StreamUtil.ReadInt(stream);
		}

		// シリアライズ。
		// I ： os : 出力ストリーム。
		public override void Serialize(OutputStream os)
		{
			// 状態。
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteInt(os, buildCount_);
			StreamUtil.WriteInt(os, haveNum_);

		}

		// 取得する。
		public void Find() {Find(true);}
		// I ： popup : ポップアップ指定。
		public void Find(bool popup)
		{
			ChangeState(STATE_FOUND);
		}

		// 建物を作る費用。
		public long GetBuildCost()
		{
			// Example: cost 1000 with 4 floors doubles to 16000, exceeds the limit of 10000, and
			// becomes 10000 + 6000 / 2 = 13000.
			long result = buildCost_;
			int floorNum = apdat_.hangar_.GetFloorNum(id_, false);

			// 自室は3フロア分を除く。
			if (id_ == 1)
			{
				// If the count is 3 or less, the result goes to 0 or below and the loop below does
				// not run.
				floorNum -= 3;
			}

			// 所持数に応じて値段を倍にする。上限を超えた分は半分にする。
			for (int i = 0; i < floorNum; ++i)
			{
				result *= 2;
			}
			int costLimit = buildCost_ * 10;
			if (result > costLimit)
			{
				result = costLimit + (result - costLimit) / 2;
			}
			// Rounds down to a multiple of 100. For example, 12345 becomes 12300.
			result = result / 100 * 100;

			return result;
		}

		// ユニーク指定であるか？
		// ユニーク指定の場合は所持数のもののみ使用できる。
		public bool IsUnique()
		{
			// The value -1 is the only one that marks a floor as non-unique.
			return (buildNumBegin_ != -1);
		}

		// 建てるのにかかる時間。
		public long GetBuildTimeLength(int medal = 0)
		{
			// Times are worked out in minutes and turned into milliseconds at the end.
			int floorNum = apdat_.hangar_.GetFloorNum(id_, false);
			int buildTimeLength = 0;
			// 自室。6フロア未満は10分から60分まで伸びる。
			if (id_ == 1)
			{
				if (floorNum < 6)
				{
					buildTimeLength = Graph.Easing(10, 60, 6, floorNum);
				}
				else
				{
					const int CHANGE_NUM = 12; // これを超えると1フロア毎に1日加算。
					// Counting restarts at the sixth floor, so the second curve begins at 60
					// minutes.
					floorNum -= 6;
					buildTimeLength = Graph.Easing(60, 60 * 24 * 7, CHANGE_NUM, floorNum, -80);
					if (CHANGE_NUM < floorNum)
					{
						// Beyond 12 extra floors, each further floor adds one day, 1440 minutes.
						buildTimeLength += (floorNum - CHANGE_NUM) * 24 * 60;
					}
				}
			}
			// 施設。
			else
			{
				const int CHANGE_NUM = 6; // ６フロア以降。
				buildTimeLength = Graph.Easing(60, 60 * 24 * 7, CHANGE_NUM, floorNum, -80);
				if (CHANGE_NUM < floorNum)
				{
					// Example: 8 floors is 2 past the threshold and adds 2880 minutes.
					buildTimeLength += (floorNum - CHANGE_NUM) * 24 * 60;
				}
			}

			// 2時間超であれば1時間単位、1時間超であれば30分単位、それ以外の時は5分単位。
			if (buildTimeLength > 60 * 2)
			{
				// Rounding examples: 135 becomes 120, 95 becomes 90 and 47 becomes 45.
				buildTimeLength = buildTimeLength / 60 * 60;
			}
			else if (buildTimeLength > 60 * 1)
			{
				buildTimeLength = buildTimeLength / 30 * 30;
			}
			else
			{
				buildTimeLength = buildTimeLength / 5 * 5;
			}
			// 時間にする。
			long changeTime = (long)buildTimeLength * 60 * 1000;

			// 建築短縮の勲章効果を適用。
			changeTime = main.AppData.ClampMin(changeTime - 1000 * 60 * 60 * medal, 0);

			return changeTime;
		}
	}
}
