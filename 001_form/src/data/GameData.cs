/*
 * Holds one game entry parsed from a tab-separated row, with a one-byte state that is reset on
 * NewGame and saved or loaded as a single byte. The id is derived from the package id and the
 * language code, so each language of a game gets its own entry.
 */
namespace data
{
    // Using.
    using java.io;
    using bririlin.unity.util;

    // データ：ゲームの仕様。
    public class GameData : BaseData
    {
        /*変数*/// Variables.
        // マネージャー。
        public static main.AppData apdat_ = null;

        /// <summary>
        /// Columns 0 to 6 are read in order, and the id is set last from two of them.
        /// </summary>
        public int pid_;
        public int language_;
        public string name_;
        public string package_;
        public int appleId_;
        public int price_;

        public const int FLAG_UNPUBLISHED = (int)1 << 0;

        public const int STATE_UNFOUND = 0;
        public const int STATE_COMPLETED = 1;
        public int state_;



        /*メソッド*/// Methods.

        // コンストラクタ。
        public GameData() {}

        // コンストラクタ。対象の文字列から。
        // I ： src : 対象の文字列。
        public GameData(string src)
        {
            if (apdat_ == null) {apdat_ = main.AppData.GetInstance();}

            // ロード。
            Load(src);
        }

        // ロード。
        // I ： src : 対象の文字列。
        public void Load(string src)
        {
            int pos = 0;
            string[] texts = StringUtil.Split(src, "\t");

            // データにセット。
            // 0 : ゲームパッケージID
            pid_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 1 : 言語コード
            language_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 2 : 名前
            name_ = texts[pos++];

            // 3 : パッケージ名
            package_ = texts[pos++];

            // 4 : AppleStore ID
            appleId_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 5 : 値段
            price_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 6 : フラグ管理
            flag_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // Example: package 12 with language 3 gives id 123; ids stay distinct only while
            // language codes are below 10.
            id_ = pid_ * 10 + language_;
        }

        // 状態変更。
        // I ： state : 状態。
        public void ChangeState(int state)
        {
            // Stored as-is; it must fit in a signed byte for Serialize.
            state_ = state;
        }

        // 新規開始時。
        public override void NewGame()
        {
            // 状態：未発見。
            state_ = STATE_UNFOUND;
        }

        // デシリアライズ。
        // I ： stream : 入力ストリーム。
        public override void Deserialize(InputStream stream)
        {
            // 状態。
            state_ = StreamUtil.ReadByte(stream);
        }

        // シリアライズ。
        // I ： os : 出力ストリーム。
        public override void Serialize(OutputStream os)
        {
            // 状態。
            StreamUtil.WriteByte(os, (sbyte) state_);
        }

        // 価格を取得する。
        // O ： 価格。
        public int GetPrice()
        {
            // Returns the price column unchanged.
            return price_;
        }
    }
}
