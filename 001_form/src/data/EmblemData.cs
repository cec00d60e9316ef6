namespace data
{
    // Using.
    using java.io;
    using bririlin.unity.util;

    // データ：社章の仕様。
    public class EmblemData : BaseData
    {
        /*変数*/// Variables.
        // マネージャー。
        public static main.AppData apdat_ = null;

        public string name_;
        public int[] images_;
        public string[] imgNames_;



        /*メソッド*/// Methods.

        // コンストラクタ。
        public EmblemData() {}

        // コンストラクタ。対象の文字列から。
        // I ： no : 番号。
        // I ： src : 対象の文字列。
        public EmblemData(int no, string src)
        {
            // The instance is fetched lazily, once, by the first constructor that needs it.
            if (apdat_ == null) {apdat_ = main.AppData.GetInstance();}

            // The id comes from the caller, not from the text; the row has no id column.
            id_ = no;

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
            // 0 : 名前。
            name_ = texts[pos++];

            // 1 : 画像。
            images_ = main.Util.GetIntArray(texts[pos++]);

            // 2 : 画像名リンク。
            imgNames_ = StringUtil.Split(texts[pos++], ",");

            // 3 : フラグ。
            flag_ = java.lang.JInteger.ParseInt(texts[pos++]);
        }
    }
}
