/*
 * Holds one quest built from a data.QuestData template and tracks it through post (0), accept (1),
 * invest (2) and completed (3) using millisecond timestamps. It derives the name, prizes, stamina
 * cost, stage and rank points from the template and the shared AppData tables. Init(data) copies
 * the template values into the quest, and ChangeState applies the side effects of each transition.
 * Serialize and Deserialize use the same field order. Random quests also carry their generated
 * level, rank point, quest data, bosses and prizes, while fixed quests take these from the
 * template again on reload.
 */
namespace game {
    public class Quest {
        /// <summary>
        /// Shared by every Quest and set by the first constructor call. All table lookups, the sub
        /// form push and the random completion counter go through it.
        /// </summary>
        private static main.AppData apdat_;

        public data.QuestData data_;

        private string name_;

        /// <summary>
        /// Stays -1 until an id is assigned or read by Deserialize.
        /// </summary>
        public int  id_ = -1;

        public int level_;

        public int rankPoint_;

        public int questType_;

        /// <summary>
        /// Meaning depends on questType_. Element 0 is a stage index for types 1, 2 and 4, the
        /// value passed to CheckMoney for type 3, and an item index for type 0, where element 1 is
        /// the required stock.
        /// </summary>
        public int[] questData_;

        /// <summary>
        /// Rows of two ints; Serialize and Deserialize handle only elements 0 and 1 of each row.
        /// </summary>
        public int[][] boss_;

        public int bossLeader_;

        public int[] prizeItems_;

        public int client_;

        private string explain_;

        public const int PRIZETYPE_PACK = 0;

        /// <summary>
        /// Built once by GetPrizeList and reused afterwards.
        /// </summary>
        private int[][] prizeList_;

        public const int PRIZELISTEXP_VALUE = 1;

        public const int PRIZELISTMONEY_VALUE = 1;

        /// <summary>
        /// Column indices into the pack row built by GetPrizeList: column 0 holds the prize type,
        /// column 1 holds prizeItems_[0] and column 2 holds prizeItems_[1].
        /// </summary>
        public const int PRIZELISTPACK_ID = 1;

        public const int PRIZELISTPACK_NUM = 2;

        public bool read_;

        public bool new_;

        public long postTimeBegin_;

        /// <summary>
        /// ChangeState keeps the value -1, and GetPostedRemainingTime returns it unchanged.
        /// </summary>
        public long postTimeLength_;

        public long investStartTime_;

        public const long DEFAULT_POST_LENGTH = 129600000L;

        public const int STATE_POST = 0;

        public const int STATE_ACCEPT = 1;

        public const int STATE_INVEST = 2;

        public const int STATE_COMPLETED = 3;

        public int state_;

        public const int DEFAULT_INVEST_TIME = 10800000;

        /// <summary>
        /// -1 on both means no rescue point; the values are serialized only for questType_ 4.
        /// </summary>
        public int rescueX_;

        public int rescueY_;

        public Quest() {
            if (apdat_ == null) {
                apdat_ = main.AppData.GetInstance();
            }
        }

        /// <summary>
        /// ChangeState(0) runs first so that postTimeBegin_ is stamped with the current time. The
        /// empty arrays keep GetPrizeList and Serialize from dereferencing null before a template
        /// is applied.
        /// </summary>
        public void Init() {
            this.ChangeState(0);
            this.read_ = false;
            this.new_ = true;
            this.boss_ = new int[0][];
            this.prizeItems_ = new int[0];
            this.rescueX_ = -1;
            this.rescueY_ = -1;
        }

        public void Init(data.QuestData data) {
            this.Init();
            // boss_ and prizeItems_ below are assigned the template's own arrays, so writing into
            // them changes the template for every quest that uses it. Deserialize replaces them
            // with new arrays for random quests.
            this.data_ = data;
            this.level_ = this.data_.level_;
            this.rankPoint_ = this.data_.prizeRankPoint_;
            this.questType_ = this.data_.questType_;
            this.questData_ = main.Util.ArrayCopy(this.data_.questData_);
            this.boss_ = this.data_.boss_;
            this.bossLeader_ = this.data_.bossLeader_;
            this.prizeItems_ = this.data_.prizeItems_;
            this.client_ = this.data_.client_;
        }

        public void ChangeState(int state) {
            // Moving from post to accept freezes postTimeLength_ to the time spent posted, floored
            // at 0. Posting at 1000 ms and accepting at 4000 ms stores 3000, and
            // GetPostedRemainingTime returns that stored value from then on.
            if (this.state_ == 0 && state == 1 && this.postTimeLength_!=-1) {
                this.postTimeLength_ = main.AppData.GetTimeMillis() - this.postTimeBegin_;
                if (this.postTimeLength_ < 0) {
                    this.postTimeLength_ = 0;
                }
                this.rescueX_ = this.rescueY_ = -1;
            }
            if (state == 0) {
                this.postTimeBegin_ = main.AppData.GetTimeMillis();
            }
            // Completion side effects run only on the first entry into state 3. Non-random quests
            // need data_ set, because the client and the state are written to the shared template.
            if (this.state_ != 3 && state == 3) {
                if(this.IsRandomQuest() == true) {
                    apdat_.save_.ints[56]++;
                }
                else {
                    this.data_.completeClient_ = this.client_;
                    this.data_.ChangeState(3);
                }
            }
            // Only questType_ 3 stamps the start time that GetInvestRatio measures from.
            if (this.questType_ == 3 && state == 2) {
                this.investStartTime_ = main.AppData.GetTimeMillis();
            }
            // Assigned last so that every check above compares against the previous state.
            this.state_ = state;
        }

        public string GetName() {
            // Built on the first call and cached, so later changes to the template or the script
            // arguments are not reflected; GetExplain below works the same way.
            if (this.name_ == null) {
                this.name_ = bririlin.unity.util.StringUtil.Replace(this.data_.name_, this.GetScriptArgument());
            }
            return this.name_;
        }

        public string GetExplain() {
            if (this.explain_ == null) {
                this.explain_ = bririlin.unity.util.StringUtil.Replace(this.data_.explain_, this.GetScriptArgument());
            }
            return this.explain_;
        }

        public string GetScriptArgument() {
            return this.data_.GetScriptArgument(this);
        }

        /// <summary>
        /// The field order must match Serialize exactly.
        /// </summary>
        public void Deserialize(java.io.InputStream stream) {
            main.AppData appData=main.AppData.GetInstance();
            this.id_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
            int questDataId = bririlin.unity.util.StreamUtil.ReadInt(stream);
            // Init runs before the remaining reads so the template defaults are in place,
            // including questType_, which decides the optional blocks below. The reads that follow
            // overwrite those defaults, and the postTimeBegin_ stamped by Init is replaced a few
            // reads later.
            this.Init(appData.questData_[questDataId]);
            // Assigned directly, so none of ChangeState's transition side effects run on load.
            this.state_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
            this.client_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
            this.read_ = bririlin.unity.util.StreamUtil.ReadBoolean(stream);
            this.new_ = bririlin.unity.util.StreamUtil.ReadBoolean(stream);
            this.postTimeBegin_ = bririlin.unity.util.StreamUtil.ReadLong(stream);
            this.postTimeLength_ = bririlin.unity.util.StreamUtil.ReadLong(stream);
            this.investStartTime_ = bririlin.unity.util.StreamUtil.ReadLong(stream);
            if (this.questType_ == 4) {
                this.rescueX_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
                this.rescueY_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
            }
            // Random quests have generated values that the template does not hold, so these are
            // stored with length prefixes after the fixed fields.
            if (this.IsRandomQuest() == true) {
                this.level_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
                this.rankPoint_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
                int len = bririlin.unity.util.StreamUtil.ReadInt(stream);
                this.questData_ = new int[len];
                for (int i = 0; i < this.questData_.Length; i++) {
                    this.questData_[i] = bririlin.unity.util.StreamUtil.ReadInt(stream);
                }
                len = bririlin.unity.util.StreamUtil.ReadInt(stream);
                // Each boss row is rebuilt as a pair of ints.
                this.boss_ = java.util.JTool.MakeArray<int[][]>(new int[]{len, 2});
                for (int i2 = 0; i2 < this.boss_.Length; i2++) {
                    this.boss_[i2][0] = bririlin.unity.util.StreamUtil.ReadInt(stream);
                    this.boss_[i2][1] = bririlin.unity.util.StreamUtil.ReadInt(stream);
                }
                this.bossLeader_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
                len = bririlin.unity.util.StreamUtil.ReadInt(stream);
                this.prizeItems_ = new int[len];
                for (int i3 = 0; i3 < this.prizeItems_.Length; i3++) {
                    this.prizeItems_[i3] = bririlin.unity.util.StreamUtil.ReadInt(stream);
                }
            }
        }

        /// <summary>
        /// Layout: quest id, template id, state, client, read and new flags, post begin, post
        /// length and invest start. These are followed by rescue x and y for type 4, then the
        /// random-quest block.
        /// </summary>
        public void Serialize(java.io.OutputStream os) {
            bririlin.unity.util.StreamUtil.WriteInt(os, this.id_);
            bririlin.unity.util.StreamUtil.WriteInt(os, this.data_.id_);
            bririlin.unity.util.StreamUtil.WriteInt(os, this.state_);
            bririlin.unity.util.StreamUtil.WriteInt(os, this.client_);
            bririlin.unity.util.StreamUtil.WriteBoolean(os, this.read_);
            bririlin.unity.util.StreamUtil.WriteBoolean(os, this.new_);
            bririlin.unity.util.StreamUtil.WriteLong(os, this.postTimeBegin_);
            bririlin.unity.util.StreamUtil.WriteLong(os, this.postTimeLength_);
            bririlin.unity.util.StreamUtil.WriteLong(os, this.investStartTime_);
            if (this.questType_ == 4) {
                bririlin.unity.util.StreamUtil.WriteInt(os, this.rescueX_);
                bririlin.unity.util.StreamUtil.WriteInt(os, this.rescueY_);
            }
            if (this.IsRandomQuest() == true) {
                bririlin.unity.util.StreamUtil.WriteInt(os, this.level_);
                bririlin.unity.util.StreamUtil.WriteInt(os, this.rankPoint_);
                bririlin.unity.util.StreamUtil.WriteInt(os, this.questData_.Length);
                for (int i = 0; i < this.questData_.Length; i++) {
                    bririlin.unity.util.StreamUtil.WriteInt(os, this.questData_[i]);
                }
                bririlin.unity.util.StreamUtil.WriteInt(os, this.boss_.Length);
                for (int i2 = 0; i2 < this.boss_.Length; i2++) {
                    bririlin.unity.util.StreamUtil.WriteInt(os, this.boss_[i2][0]);
                    bririlin.unity.util.StreamUtil.WriteInt(os, this.boss_[i2][1]);
                }
                bririlin.unity.util.StreamUtil.WriteInt(os, this.bossLeader_);
                bririlin.unity.util.StreamUtil.WriteInt(os, this.prizeItems_.Length);
                for (int i3 = 0; i3 < this.prizeItems_.Length; i3++) {
                    bririlin.unity.util.StreamUtil.WriteInt(os, this.prizeItems_[i3]);
                }
            }
        }

        public int[][] GetPrizeList() {
            // Yields either zero rows or exactly one pack row {PRIZETYPE_PACK, prizeItems_[0],
            // prizeItems_[1]}. A non-empty prizeItems_ must hold at least two entries, and any
            // further entries are ignored. Because the result is cached, a change to prizeItems_
            // after the first call is not seen.
            if (this.prizeList_ == null) {
                java.util.Vector list = new java.util.Vector();
                if (this.prizeItems_.Length > 0) {
                    list.AddElement(new int[]{
                        0,
                        this.prizeItems_[0],
           		        this.prizeItems_[1]});
                }
                this.prizeList_ = new int[list.Size()][];
                for (int i = 0; i < this.prizeList_.Length; i++) {
                    this.prizeList_[i] = (int[])list.ElementAt(i);
                }
            }
            return this.prizeList_;
        }

        public bool IsRandomQuest() {
            // A quest without a template counts as not random.
            if (this.data_ == null) {
                return false;
            }
            return this.data_.IsRandomQuest();
        }

        public int GetInvestTimeLength() {
            // -1 selects DEFAULT_INVEST_TIME; otherwise minutes become milliseconds, so 30 gives
            // 1,800,000. The product is an int and overflows above 35,791 minutes.
            if (this.data_.investTime_ == -1) {
                return DEFAULT_INVEST_TIME;
            }
            return this.data_.investTime_ * 60 * 1000;
        }

        public int GetStaminaCost() {
            // costDefine_[0] picks the mode. Mode 0 with any value other than -1 returns that
            // value as a fixed cost. Otherwise the base is the stage cost for types 1 and 2, or 0
            // for other types. Mode 1 then adds costDefine_[1] and mode 2 scales by costDefine_[1]
            // percent, each passed through ClampMin with 1. For example, a stage cost of 12 in
            // mode 2 with 150 gives 18.
            if (this.data_.costDefine_[0] == 0 && this.data_.costDefine_[1] != -1) {
                return this.data_.costDefine_[1];
            }
            int result = 0;
            if (this.questType_ == 1 || this.questType_ == 2) {
                result = this.GetStage().GetStaminaCost();
            }
            if (this.data_.costDefine_[0] == 1) {
                result = main.AppData.ClampMin(result + this.data_.costDefine_[1], 1);
            }
            if (this.data_.costDefine_[0] == 2) {
                result = main.AppData.ClampMin(result * this.data_.costDefine_[1] / 100, 1);
            }
            return result;
        }

        public int GetInvestRatio() {
            // Elapsed time is turned into a percentage in long arithmetic before the int cast,
            // then passed to Clamp with 0 and 100. With a length of 1,800,000 ms and 900,000 ms
            // elapsed, the ratio is 50.
            long time = main.AppData.GetTimeMillis() - this.investStartTime_;
            return main.AppData.Clamp((int)(time * 100L / (long)this.GetInvestTimeLength()), 0, 100);
        }

        public void AcquirePrize() {
            // Does nothing when there is no prize; otherwise pushes sub form 43 bound to this
            // quest through AppData.Push.
            int[][] prizeList = this.GetPrizeList();
            if (prizeList.Length <= 0) {
                return;
            }
            data.AreaData area = this.GetField();
            data.StageData stage = this.GetStage();
            if (prizeList.Length > 0) {
                form.SubForm subForm= new form.SubForm(43);
                subForm.quest_=this;
                apdat_.Push(subForm);
            }
        }

        public data.AreaData GetField() {
            data.StageData stage = this.GetStage();
            if (stage == null) {
                return null;
            }
            return apdat_.areaData_[stage.area_];
        }

        public data.StageData GetStage() {
            // Only types 1, 2 and 4 refer to a stage, through questData_[0]. Other types return
            // null, which GetField passes on as null and GetAcquireRankPoint as 0.
            if (this.questType_ == 1 || this.questType_ == 2 || this.questType_ == 4) {
                return apdat_.stageData_[this.questData_[0]];
            }
            return null;
        }

        public int GetIcon() {
            return this.data_.GetIcon();
        }

        public long GetPostedRemainingTime() {
            // -1 passes through unchanged. While posted, the result is the length minus the
            // elapsed time, floored at 0: a length of 10000 posted 4000 ms ago leaves 6000. In any
            // other state it is the stored postTimeLength_, which accepting replaced with the time
            // spent posted.
            if (this.postTimeLength_ == -1) {
                return -1;
            }
            long time;
            if (this.state_ != 0) {
                time = this.postTimeLength_;
            }
            else {
                time = this.postTimeLength_ - (main.AppData.GetTimeMillis() - this.postTimeBegin_);
                if (time < 0) {
                    time = 0;
                }
            }
            return time;
        }

        public bool CheckClear() {
            // Only posted or accepted quests can clear here. Type 3 calls CheckMoney with
            // questData_[0], and type 0 compares the stock of item questData_[0] against
            // questData_[1]. Every other type or state returns false.
            if (this.state_ == 0 || this.state_ == 1) {
                if (this.questType_ == 3) {
                    return apdat_.CheckMoney(this.questData_[0]);
                }
                if (this.questType_ == 0) {
                    return apdat_.itemData_[this.questData_[0]].GetStock() >= this.questData_[1];
                }                
            }
            return false;
        }

        public int GetChara() {
            // The template's character overrides the client unless it is -1.
            if (this.data_.chara_ != -1) {
                return this.data_.chara_;
            }
            return this.client_;
        }

        public int GetAcquireRankPoint() {
            data.StageData stageData=GetStage();
            if (stageData == null) {
                return 0;
            }
            // Base points for the quest level are raised 1.5 times for type 1 and 2 times for type
            // 2. They are then scaled by the template's prizeRankPoint_ percent when that is
            // positive, and averaged with the stage's prize points. For example, base 100 with
            // type 2 gives 200, prizeRankPoint_ 50 brings it to 100, and stage points of 40 give
            // (100 + 40) / 2 = 70. This uses the template's value, not rankPoint_.
            int rp = data.StageData.GetPrizeClearPoint(this.level_);
            if (this.questType_ == 1) {
                rp = rp * 150 / 100;
            }
            if (this.questType_ == 2) {
                rp = rp * 200 / 100;
            }
            if (this.data_.prizeRankPoint_ > 0) {
                rp = rp * this.data_.prizeRankPoint_ / 100;
            }
            int addRp = stageData.GetPrizeRankPoint();
            rp = (rp + addRp) / 2;
            return rp;
        }
    }
}
