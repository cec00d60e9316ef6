/*
 * Holds one event's specification: an id, name, type, timing, a conditions script and an actions
 * script. Each script is parsed from text into rows of ints whose first value is a TERM_ or SCR_
 * code. The shared AppData evaluates the conditions through CheckTermScript and runs the event
 * through ExecEvent, so CheckTerm both tests and, on success, executes. Static helpers parse
 * scripts, search for a code within a script, find an event's index by id, and load a
 * newline-separated string table.
 */
namespace data
{
    // Using.
    using bririlin.unity.util;
    using java.lang;

    // データ：イベントの仕様。
    public class EventData : BaseData
    {
        /*変数*/// Variables.
        // マネージャー等。
        private static main.AppData apdat_ = null;

        // 種類。
        // システム。
        public const int TYPE_SYSTEM = 0;

        // 条件：種類。
        public const int TERM_NG = 0;        // 無し。
        /// <summary>
        /// TERM_ codes are the first value of each row in termsScript_, and apdat_.CheckTermScript
        /// reads them.
        /// </summary>
        public const int TERM_MONEY = 1;     // 電力量以下。
        public const int TERM_EVENT = 2;     // イベントを取得済み。
        public const int TERM_YEAR = 3;      // 年以降。
        public const int TERM_MONTH = 4;     // 月以降。今の年が続く限り。
        public const int TERM_WEEK = 5;      // 曜日。今の年月が続く限り。
        public const int TERM_HOUR = 6;      // 時刻以降。今の年月日が続く限り。
        public const int TERM_FLAG = 7;      // フラグが立ってる。
        public const int TERM_FIND_CHARACTER = 8;// キャラクターを発見した数。
        public const int TERM_DATE = 9;      // 日付以降。
        public const int TERM_RANK = 10;      // 達成階級以上。
        public const int TERM_CLEAR_QUEST = 11;// クエストクリア済み。
        public const int TERM_CLEAR_AREA = 12;// 地区ステージ達成度以上。
        public const int TERM_CLEAR_STAGE = 13;// ステージ達成度以上。
        public const int TERM_FIND_AREA = 14; // 地区を発見。
        public const int TERM_FIND_STAGE = 15; // ステージを発見。
        public const int TERM_ITEM_NUM = 16; // 秘匿情報を発見した数。
        public const int TERM_TECHNOLOGY = 17; // 技術を発見済み。
        public const int TERM_BUILD_NUM = 18; // 建物の総数。
        public const int TERM_TEAM_RATING = 19; // 貢献度ランク。
        public const int TERM_DECORATION = 20; // 飾り物達成ランク。
        public const int TERM_BUILD_COUNT = 21; // 建物の総建築数。
        public const int TERM_CLEAR_QUEST_COUNT = 22; // クエスト総クリア数。
        public const int TERM_SPECIAL = 23; // スペシャル条件。
        public const int TERM_LOGIN_ARG = 24; // 解禁パス。
        public const int TERM_LEVEL = 25; // パーティレベル。

        // 実行。
        public const int SCR_MONEY = 0;        // お金が増える。
        /// <summary>
        /// SCR_ codes are the first value of each row in execsScript_; CheckScript matches against
        /// this position.
        /// </summary>
        public const int SCR_EVENT = 1;        // イベントを見つける。
        public const int SCR_TALK = 2;        // 会話。
        public const int SCR_DIALOG = 3;        // 本部から連絡。
        public const int SCR_NEWS = 4;        // NEWS。
        public const int SCR_EVTMSG = 5;        // イベントメッセージ。
        public const int SCR_DELAY = 6;        // 小指定。実行は即自。
        public const int SCR_WAIT = 7;        // 時間経過待ち。大指定。
        public const int SCR_FLAG_ON = 8;        // フラグを立てる。
        public const int SCR_FLAG_OFF = 9;        // フラグを落とす。
        public const int SCR_ITEM = 10;        // 秘匿情報。
        public const int SCR_CHARACTER = 11;        // ゲスト会話。
        public const int SCR_QUEST_PRIZE = 12;     // クエスト報酬。
        public const int SCR_PARTY_JOIN = 13;     // パーティ加入。
        public const int SCR_QUEST = 14;     // クエスト発生。
        public const int SCR_EMPHASIS = 15;     // 強調。
        public const int SCR_RANKUP = 16;     // 成績ランクアップ。
        public const int SCR_STAMINA = 17;     // スタミナ回復。
        public const int SCR_FIELD = 18;     // ステージ開放。
        public const int SCR_STAGE = 19;     // ステージ開放。
        public const int SCR_ARRIVAL = 20;     // 新規訪問者。
        public const int SCR_SALE = 21;     // 確率で商品ロットアウト。
        public const int SCR_ERASE_ROOMOBJ = 22; // 部屋オブジェを消す。
        public const int SCR_BUILD = 23; // 建物開放。
        public const int SCR_QUESTION = 24; // 選択肢。
        public const int SCR_ADV_FIN = 25; // ゲーム終了。
        public const int SCR_TECHNOLOGY = 26; // 技術を入手する。
        public const int SCR_ADD_ITEM = 27; // アイテムを増やす。
        public const int SCR_HEAL_STAMINA = 28; // パーティのスタミナを回復
        public const int SCR_HEAL_ENERGY = 29; // パーティのエネルギーを回復
        public const int SCR_POINT = 30; // 電論点を増やす。
        public const int SCR_MEDAL = 31; // 勲章を入手する。
        public const int SCR_RECIPE = 32; // レシピを入手する。
        public const int SCR_TRAINING = 33; //	Training.
        public const int SCR_GIFT = 34; // 現物支給。
        public const int SCR_DECORATION = 35; // 装飾品を見つける。
        public const int SCR_TEAM_RATING_UP = 36; //	チーム評価がランクアップ。
        public const int SCR_VISITOR = 37; //	訪問者会話。
        public const int SCR_WAIRO = 38; //	賄賂要求。
        public const int SCR_RESIDENT_TALK = 39;    // 居住者会話。
        public const int SCR_SPECIAL_TALK = 40;     // 特別会話。
        public const int SCR_DIRECT_TALK = 41;      // 直接会話呼出。
        public const int SCR_SPECIAL = 42;          // スペシャル会話。
        public const int SCR_PHOTO_BONUS = 43;      // 写真ボーナス。
        public const int SCR_TOUCH_GUIDE = 44;      // タッチガイド。
        public const int SCR_INSTALL = 45;      // インストール案内。
        public const int SCR_LEVELCAP = 46;      // 上限解禁。
        public const int SCR_GIFT_RANDOM = 47;      // ランダムギフト。

        // 文字列テーブル。
        public static string[] stringTable_ = null;

        // 名前。
        public string name_;

        // 種類。
        public int type_;

        // タイミング。
        public int timing_;

        // 条件スクリプト。
        public int[][] termsScript_;

        //実行スクリプト。item(秘匿),character(ゲスト),quest(クエスト発進),member(メンバー加入)。
        public int[][] execsScript_;



        /*メソッド*/// Methods.

        // コンストラクタ。
        public EventData() {}

        // コンストラクタ。対象の文字列から。
        // I ： src : 対象の文字列。
        public EventData(string src)
        {
            // ロード。
            Load(src);
        }

        // ロード。
        // I ： src : 対象の文字列。
        public void Load(string src)
        {
            // Set here rather than in the constructor, so events built empty and then loaded still
            // get the AppData.
            if (apdat_ == null) {apdat_ = main.AppData.GetInstance();}

            // Six columns are read in order; the last two are parsed as scripts.
            int pos = 0;
            string[] texts = StringUtil.Split(src, "\t");

            // データにセット。
            // 0 : No.。
            id_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 1 : 名前。
            name_ = texts[pos++];

            // 2 : 種類。
            type_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 3 : フィールドタイミング。メインのみ使用。
            timing_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 4 : 条件スクリプト。
            termsScript_ = ReadScript(texts[pos++]);

            // 5 : 実行スクリプト。
            execsScript_ = ReadScript(texts[pos++]);

            // Logs the id and name only for rows whose id is -1.
            if (id_ == -1) {Log.Info(string.Empty + id_ + ":" + name_);}
        }

        // 文字列からスクリプトを読む
        public static int[][] ReadScript(string source)
        {
            // A missing or empty column yields an empty script, not a row holding one 0.
            if ((source == null) || (StringEx.Length(source) == 0)) {return new int[0][];}

            // "&" separates rows and "," separates values. For example, "8,3&1,12" becomes
            // {{8,3},{1,12}}.
            string[] elements = StringUtil.Split(source, "&");
            int[][] result = new int[elements.Length][];
            for (int i = 0; i < elements.Length; ++i)
            {
                string[] params_ = StringUtil.Split(elements[i], ",");
                result[i] = new int[params_.Length];
                for (int j = 0; j < params_.Length; ++j)
                {
                    // Each value must parse as an integer; rows may differ in length.
                    result[i][j] = java.lang.JInteger.ParseInt(params_[j]);
                }
            }
            return result;
        }

        // スクリプトに指定制御が有るか。
        // I ： script : 対象スクリプト。
        // I ： scrId : 探す制御ID。
        // O ： 有るか。
        public static bool CheckScript(int[][] script, int scrId)
        {
            // Only the first value of each row is compared, so an argument that matches a later
            // value is not found.
            for (int i = 0; i < script.Length; ++i)
            {
                // Returns on the first match; an empty script returns false.
                if (script[i][0] == scrId) {return true;}
            }
            return false;
        }

        // ＩＤからインデックスを算出する
        public static int Search(EventData[] events, int id)
        {
            // Linear scan that returns the first matching index, or -1 if the id is absent.
            for (int i = 0; i < events.Length; ++i)
            {
                if (events[i].id_ == id) {return i;}
            }
            return -1;
        }

        // 文字列テーブルのロード
        public static void LoadStringTable(string src) {stringTable_ = StringUtil.Split(src, "\n");}

        // タイミング取得。
        // O ： タイミング。
        public override int GetTiming() {return timing_;}

        // 条件を満たしているか。満たしていれば実行する。
        // O ： 条件を満たしているか。
        public override bool CheckTerm()
        {
            // CheckTermScript needs apdat_, which is set in Load, so the event must be loaded
            // first.
            bool result = apdat_.CheckTermScript(termsScript_);
            // Meeting the conditions runs the event at once, so calling CheckTerm is not
            // side-effect free.
            if (result) {Find();}
            return result;
        }

        // 見たことがないか。
        // O ： 見る必要が有る状態か。
        public override bool CheckNotFind() {return !apdat_.CheckAlreadyEvent(id_);}

        // 取得する。
        public void Find() {apdat_.ExecEvent(id_);}
    }
}
