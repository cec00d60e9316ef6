/*
 * Holds one decoration's specification, parsed from a tab-separated row, together with its
 * progress: whether it has been found, how many ranks are acquired, and one date slot per rank.
 * GetAcquireValue reads a live counter from the shared AppData, choosing the source by id_, and
 * caps it at the next rank's target. UpdateAcquireTerms and GetAcquireTermsText both build on that
 * pair. Load must run before NewGame, because NewGame sizes acquireDate_ from acquireValues_.
 * NewGame must run before Deserialize, which writes into that array.
 */
namespace data
{
    // Using.
    using java.io;
    using bririlin.unity.util;

    // データ：装飾品の仕様。
    public class DecorationData : BaseData
    {
        /*変数*/// Variables.
        // マネージャー。
        public static main.AppData apdat_ = null;

        /// <summary>
        /// Base name; GetName puts a rank title in front of it for ranks above 0.
        /// </summary>
        public string name_;
        /// <summary>
        /// One entry per rank, so its length is the rank maximum returned by GetRankMax.
        /// </summary>
        public int[] images_;
        /// <summary>
        /// Target value for each rank, indexed by acquireRank_ to get the next goal.
        /// </summary>
        public int[] acquireValues_;
        /// <summary>
        /// Format text passed to the language lookup with the target or the remaining amount filled
        /// in.
        /// </summary>
        public string acquireText_;
        public int[] rankPoints_;
        public int[][] prizeItems_;
        public string explain_;

        public const int FLAG_INIT_FIND = (int)1 << 0;
        public const int FLAG_SHOW_TERM = (int)1 << 1;

        public const int STATE_UNFOUND = 0;
        public const int STATE_FOUND = 1;
        /// <summary>
        /// Either STATE_UNFOUND or STATE_FOUND.
        /// </summary>
        public int state_;
        /// <summary>
        /// Number of ranks already acquired, from 0 up to GetRankMax(); it is also the index of the
        /// next target in acquireValues_.
        /// </summary>
        public int acquireRank_;
        /// <summary>
        /// Latched true once the current target is met; UpdateAcquireTerms returns early while it
        /// stays set.
        /// </summary>
        public bool acquireOk_;

        public int sort_;
        /// <summary>
        /// Allocated by NewGame with every slot set to -1; only the first acquireRank_ slots are
        /// saved.
        /// </summary>
        public long[] acquireDate_;

        // 種類。
        public const int ID_SHOOT = 0;
        public const int ID_INDUSTRY = 1;
        public const int ID_EXPLORE = 2;
        public const int ID_RESCUE = 3;
        public const int ID_QUEST = 4;
        public const int ID_COLLECT = 5;
        public const int ID_BOOT = 6;
        public const int ID_RICH = 7;



        // 役職一覧。
        private string[] CLASS_NAMES =
        {
            "2級",
            "1級",
            "青銅",
            "白銀",
            "黄金",
        };


        /*メソッド*/// Methods.

        // コンストラクタ。
        public DecorationData()
        {
        }

        // コンストラクタ。対象の文字列から。
        // I ： src : 対象の文字列。
        public DecorationData(string src)
        {
            // The AppData instance is shared by every decoration and fetched once, on the first
            // construction from a string.
            if (apdat_ == null) {apdat_ = main.AppData.GetInstance();}

            // ロード。
            Load(src);
        }

        // ロード。
        // I ： src : 対象の文字列。
        public void Load(string src)
        {
            // Columns are read strictly in order, so the source row must have at least nine
            // tab-separated fields.
            int pos = 0;
            string[] texts = StringUtil.Split(src, "\t");

            // データにセット。
            // 0 : 番号。
            id_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 1 : 名前。
            name_ = texts[pos++];

            // 2 : 各級の画像。
            images_ = main.Util.GetIntArray(texts[pos++]);

            // 3 : 各達成値。
            acquireValues_ = main.Util.GetIntArray(texts[pos++]);

            // 4 : 達成用文言。
            acquireText_ = texts[pos++];

            // 5 : 各級取得の必要勤務評定。
            rankPoints_ = main.Util.GetIntArray(texts[pos++]);

            // 6 : 各級報酬。
            prizeItems_ = main.Util.GetInt2Array(texts[pos++]);

            // 7 : 説明的文章。
            explain_ = texts[pos++];

            // 8 : フラグ。
            flag_ = java.lang.JInteger.ParseInt(texts[pos++]);
        }

        // 状態変更。
        // I ： state : 状態。
        public void ChangeState(int state)
        {
            // Plain assignment with no side effects, unlike the floor version, which finds related
            // items.
            state_ = state;
        }

        // 新規開始時。
        public override void NewGame()
        {
            // 状態：未発見。
            state_ = STATE_UNFOUND;
            // Progress is reset before the found flag is applied, so a new game starts at rank 0
            // with the goal not met.
            acquireRank_ = 0;
            acquireOk_ = false;
            // One slot per rank target, so Load must have filled acquireValues_ before this runs.
            acquireDate_ = new long[acquireValues_.Length];
            main.Util.ArrayInit(acquireDate_, -1);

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
            // Read order must match Serialize exactly: a state byte, the goal flag, a rank byte,
            // then the dates.
            acquireOk_ = StreamUtil.ReadBoolean(stream);
            acquireRank_ = StreamUtil.ReadByte(stream);

            // The number of dates read depends on the rank just read, so acquireDate_ must already
            // be allocated by NewGame with room for them.
            for (int i = 0; i < acquireRank_; ++i)
            {
                acquireDate_[i] = StreamUtil.ReadLong(stream);
            }
        }

        // シリアライズ。
        // I ： os : 出力ストリーム。
        public override void Serialize(OutputStream os)
        {
            // 状態。
            StreamUtil.WriteByte(os, (sbyte)state_);
            // Both state and rank are written as single signed bytes, so each must fit in that
            // range.
            StreamUtil.WriteBoolean(os, acquireOk_);
            StreamUtil.WriteByte(os, (sbyte)acquireRank_);

            // Only acquired ranks carry a date. For example, rank 2 writes two longs, making the
            // record 3 + 16 bytes.
            for (int i = 0; i < acquireRank_; ++i)
            {
                StreamUtil.WriteLong(os, acquireDate_[i]);
            }
        }

        // ランク最大数取得。
        // O ： ランク最大数。
        public int GetRankMax()
        {
            // The image count, not the target count, sets the number of ranks.
            return images_.Length;
        }

        // 達成条件更新。
        // O ： 条件クリアか。
        public bool UpdateAcquireTerms()
        {
            // The goal stays satisfied once reached, until other code clears acquireOk_.
            if (acquireOk_) {return true;}

            long[] val = GetAcquireValue();
            // At the rank maximum, GetAcquireValue returns {0, 1}, so this comparison is false
            // there.
            acquireOk_ = (val[0] >= val[1]);

            // 達成したなら、未発見の場合は発見状態にする。
            if (acquireOk_)
            {
                if (state_ == STATE_UNFOUND)
                {
                    ChangeState(STATE_FOUND);
                }
            }

            // Finding the decoration does not raise acquireRank_; that is left to callers.
            return acquireOk_;
        }

        // 達成条件テキスト取得。
        // O ： テキスト。
        public string GetAcquireTermsText()
        {
            // 満了。
            if (CheckRankMax()) {return string.Empty;}

            // The array returned here is shared, so it is read at once before any other call.
            long[] val = GetAcquireValue();

            // テキスト取得。
            // 金額であれば円表記。
            if (id_ == 7)
            {
                // id_ 7 is ID_RICH. For savings the text shows the full target as money instead of
                // the amount still missing.
                return form.MyFormBase.LT(acquireText_, form.MyFormBase.YEN(val[1]));
            }
            // For other kinds the text shows what is left. For example, a target of 50 with 30
            // done gives "20".
            return form.MyFormBase.LT(acquireText_, java.lang.JString.ValueOf(val[1] - val[0]));
        }

        // 達成値の取得。
        // O ： 値。
        static private long[] getAcquireValue_result = new long[2];
        /// <summary>
        /// The returned array is one static buffer shared by all decorations, so each call
        /// overwrites the last result. Callers must copy the values if they need them after another
        /// call.
        /// </summary>
        public long[] GetAcquireValue()
        {
            // Slot 0 is the current value and slot 1 is the target for the next rank.
            long[] result = getAcquireValue_result;
            result[0] = 0;
            // The default {0, 1} covers the rank maximum without dividing by zero or indexing past
            // acquireValues_.
            result[1] = 1;

            // Guards the acquireValues_[acquireRank_] lookup on the next line from going out of
            // range.
            if (CheckRankMax()) {return result;}
            result[1] = acquireValues_[acquireRank_];

            long value = 0;

            // An id_ with no matching case leaves the value at 0.
            switch (id_)
            {
              // 撃退した敵の数。
              case ID_SHOOT:
                {
                    // Reads one counter from the save's integer array; the other counter cases
                    // differ only in the slot they read.
                    value = (int)apdat_.save_.ints[ 76];
                    break;
                }
              // 成長度が最大の町の数。
              case ID_INDUSTRY:
                {
                    for (int i = 0; i < apdat_.townData_.Length; ++i)
                    {
                        TownData town = apdat_.townData_[i];
                        // Empty town slots are skipped rather than counted.
                        if (town == null) {continue;}

                        // Counts towns whose growth has reached 10000.
                        if (town.GetGrowth() >= 10000) {value += 1;}
                    }
                    break;
                }
              // 達成度が最大のステージの数。
              case ID_EXPLORE:
                {
                    for (int i = 0; i < apdat_.stageData_.Length; ++i)
                    {
                        StageData stage = apdat_.stageData_[i];
                        if (stage == null) {continue;}

                        // Counts stages whose achieve ratio has reached 10000.
                        if (stage.achieveRatio_ >= 10000) {value += 1;}
                    }
                    break;
                }
              // 救助したホムンクルスの数。
              case ID_RESCUE:
                {
                    value = (int)apdat_.save_.ints[ 81];
                    break;
                }
              // 達成したクエストの数。
              case ID_QUEST:
                {
                    value = (int)apdat_.save_.ints[ 80];
                    break;
                }
              // コレクションした収集品の数。
              case ID_COLLECT:
                {
                    value = (int)apdat_.save_.ints[ 82];
                    break;
                }
              // 立て直したホムンクルスの数。
              case ID_BOOT:
                {
                    value = (int)apdat_.save_.ints[ 99];
                    break;
                }
              // 貯蓄。
              case ID_RICH:
                {
                    // Savings are read from the long array, so large amounts are not truncated to
                    // int.
                    value = (long)apdat_.save_.lngs[ 1];
                    break;
                }
            }

            result[0] = value;
            // Caps progress at the target. For example, 73 against a target of 50 gives {50, 50}.
            result[0] = main.AppData.ClampMax(result[0], result[1]);

            return result;
        }

        // 名前取得。
        // I ： rank : ランク。0なら元の名前。
        // O ： 名前。
        public string GetName(int rank)
        {
            // Rank 0 or below returns the plain name with no title.
            if (rank <= 0) {return name_;}

            // Ranks above the maximum use the highest title.
            rank = main.AppData.ClampMax(rank, GetRankMax());

            // 級や後ろの位までの部分。
            string str = Language.LT(CLASS_NAMES[CLASS_NAMES.Length - GetRankMax() + rank - 1], string.Empty);
            // A space separates the title from the name in languages other than Japanese.
            if (!Language.Japanese()) {str += " ";}
            return str + name_;
        }

        // 取得可能な状態か。
        // I ： rank : ランク。
        // O ： 取得可能か。
        public bool CheckAcquire(int rank)
        {
            // 達成した最大が対象以上であれば取得済。
            return acquireRank_ >= rank;
        }

        // 最大取得済か。
        // O ： 最大か。
        public bool CheckRankMax()
        {
            // True once every rank has been acquired. GetAcquireValue and GetAcquireTermsText stop
            // there.
            return acquireRank_ >= GetRankMax();
        }
    }
}
