/*
 * Holds one effect's specification, parsed from a tab-separated row, plus constants for effect ids
 * and script layout. A script effect's effectScript_ is a list of scripts; the first row of each
 * script says whether it is a control entry or reuses another effect by id. NewGame counts control
 * entries into eventNum_, recursing into reused effects through the shared effectData_ table. The
 * static GetEventNum reads the eventNum_ already stored on reused effects, so those effects must
 * have run NewGame first.
 */
namespace data
{
    // Using.
    using java.io;
    using bririlin.unity.util;

    // データ：エフェクトの仕様。
    public class EffectData : BaseData
    {
        /*変数*/// Variables.
        // マネージャー。
        public static main.AppData apdat_ = null;

        /// <summary>
        /// Name text from column 1.
        /// </summary>
        public string name_;
        /// <summary>
        /// TYPE_IMAGE or TYPE_SCRIPT; only script effects get a control count.
        /// </summary>
        public int type_;
        /// <summary>
        /// Indexed as script, then row, then element; row SCRELEM_KEYFRAME holds the type and the
        /// reused id.
        /// </summary>
        public int[][][] effectScript_;
        /// <summary>
        /// True only when column 4 holds exactly 1.
        /// </summary>
        public bool fixedRotate_;
        public int baseRotate_;
        public int scale_;
        public int depth_;
        public int wait_;
        /// <summary>
        /// One of BLEND_HALF or BLEND_ADD.
        /// </summary>
        public int alphaBlend_;
        public int alpha_;
        public int resistance_;
        public int fallRapid_;
        public int frameLength_;
        /// <summary>
        /// Count of control entries, including those inside reused effects; NewGame rebuilds it.
        /// </summary>
        public int eventNum_;

        public const int TYPE_IMAGE = 0;
        public const int TYPE_SCRIPT = 1;

        public const int BLEND_HALF = 0;
        public const int BLEND_ADD = 1;

        public const int FLAG_LOOP = (int)1 << 0;
        public const int FLAG_2D = (int)1 << 1;
        public const int FLAG_REF_ONLY = (int)1 << 2;
        public const int FLAG_SCROLL = (int)1 << 3;

        // 座標 x, y, 高さ h, 速度x vx, 速度y vy, 速度高さ vh, 待機 wait, 回転 rotate, 透明度 alpha, 層 depth, スケールx, スケールy。
        public const int SCRCMD_X = 0;
        public const int SCRCMD_Y = 1;
        public const int SCRCMD_H = 2;
        public const int SCRCMD_VX = 3;
        public const int SCRCMD_VY = 4;
        public const int SCRCMD_VH = 5;
        public const int SCRCMD_WAIT = 6;
        public const int SCRCMD_ROTATE = 7;
        public const int SCRCMD_ALPHA = 8;
        public const int SCRCMD_DEPTH = 9;
        public const int SCRCMD_SCALE_X = 10;
        public const int SCRCMD_SCALE_Y = 11;

        /// <summary>
        /// Maps each SCRCMD_ value, by index, to another slot number. SCRCMD_WAIT maps to -1, and
        /// rotate, alpha and depth map to 8, 9 and 6.
        /// </summary>
        public static readonly int[] SCRCMDTOPARAM =
        {
            0,
            1,
            2,
            3,
            4,
            5,
            -1,
            8,
            9,
            6,
            10,
            11,
        };

        // 指定, 開始値, 最終値, 開始frame, 最終frame, easing。
        public const int SCRP_COMMAND = 0;
        /// <summary>
        /// Column indexes into one script parameter row.
        /// </summary>
        public const int SCRP_BEGIN_VALUE = 1;
        public const int SCRP_LAST_VALUE = 2;
        public const int SCRP_BEGIN_FRAME = 3;
        public const int SCRP_LAST_FRAME = 4;
        public const int SCRP_EASING = 5;

        // 画像：種類。
        public const int IMGTYPE_SHAPE = 0;
        public const int IMGTYPE_SEB = 1;

        // 画像：ＩＤ。
        public const int SHAPE_SCREEN = -1;
        public const int SHAPE_TEXT = -2;   // テキスト専用。

        // 要素。
        public const int SCRELEM_KEYFRAME = 0;
        /// <summary>
        /// The type element: 0 reuses another effect and 1 is a control entry.
        /// </summary>
        public const int SCRELEM_TYPE = 1;      // 0:エフェクト再利用。1:制御。
        /// <summary>
        /// Used as an index into apdat_.effectData_ when the type is 0.
        /// </summary>
        public const int SCRELEM_ID = 2;        // 再利用するエフェクトの番号。


        // 順序をエフェクト番号と合わせてある必要がある。
        // 攻撃ヒット表示 小中大 炎,水,雷,地,風。
        public const int ID_HIT_FIRE_S = 39, ID_HIT_FIRE_M = 40, ID_HIT_FIRE_L = 41;
        public const int ID_HIT_HYDRO_S = 42, ID_HIT_HYDRO_M = 43, ID_HIT_HYDRO_L = 44;
        public const int ID_HIT_THUNDER_S = 48, ID_HIT_THUNDER_M = 49, ID_HIT_THUNDER_L = 50;
        public const int ID_HIT_EARTH_S = 140, ID_HIT_EARTH_M = 141, ID_HIT_EARTH_L = 142;
        public const int ID_HIT_WIND_S = 143, ID_HIT_WIND_M = 144, ID_HIT_WIND_L = 145;

        public const int ID_HIT_EXPLODE_M = 37, ID_HIT_EXPLODE_L = 38;
        public const int ID_HIT_NORMAL_S = 45, ID_HIT_NORMAL_M = 46, ID_HIT_NORMAL_L = 47;
        public const int ID_HIT_AP_S = 210, ID_HIT_AP_M = 211, ID_HIT_AP_L = 212;
        public const int ID_HIT_BEAM_S = 213, ID_HIT_BEAM_M = 214, ID_HIT_BEAM_L = 215;

        // 地面表示種別。
        public const int ID_HOLE_S = 37 - 1, ID_HOLE_M = 36 - 1;
        /// <summary>
        /// Each of these four-entry tables starts with its S id and then repeats the M id, or for
        /// water columns the L id.
        /// </summary>
        public static readonly int[] SIZEOF_HOLE = {36, 35, 35, 35};
        public const int ID_HIT_GROUND_S = 34, ID_HIT_GROUND_M = 33;
        public static readonly int[] SIZEOF_HIT_GROUND = {34, 33, 33, 33};
        public const int ID_GROUND_BOMB_S = 32, ID_GROUND_BOMB_M = 31;
        public static readonly int[] SIZEOF_GROUND_BOMB = {32, 31, 31, 31};

        // 水柱表示種別。
        public const int ID_WATER_COLUMN_S = 21, ID_WATER_COLUMN_M = 22, ID_WATER_COLUMN_L = 23;
        public static readonly int[] SIZEOF_WATER_COLUMN = {21, 22, 23, 23};

        // 爆破。
        public const int ID_EXPLOSION = 1;

        // 状態異常。
        public const int ID_ECMPOD_EFFECT = 134;
        public const int ID_STEALTH = 148;

        // 特技、防御。
        public const int ID_SING_SKILL = 308;
        public const int ID_BARRIER = 313;

        // 固有。
        public const int ID_SURPRISE_ATK = 346;
        public const int ID_SEED_BIRTH = 347;
        public const int ID_FAILED_ATTACK_PARALYSIS = 348;

        public const int ID_SING_SKILL_FAST = 376;
        public const int ID_SING_SKILL_FAST2 = 379;






        /*メソッド*/// Methods.

        // コンストラクタ。
        public EffectData() {}

        // コンストラクタ。対象の文字列から。
        // I ： src : 対象の文字列。
        public EffectData(string src)
        {
            // The shared AppData is fetched once and then used by the recursive and static
            // counting.
            if (apdat_ == null) {apdat_ = main.AppData.GetInstance();}

            // ロード。
            Load(src);
        }

        // ロード。
        // I ： src : 対象の文字列。
        public void Load(string src)
        {
            // Fifteen columns are read in order, so the source row needs at least fifteen
            // tab-separated fields.
            int pos = 0;
            string[] texts = StringUtil.Split(src, "\t");

            // データにセット。
            // 0 : エフェクトID。
            id_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 1 : 名前。
            name_ = texts[pos++];

            // 2 : エフェクトの種類。
            type_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 3 : エフェクトの内容。
            effectScript_ = main.Util.GetInt3Array(texts[pos++]);

            // 4 : 回転が固定か。
            fixedRotate_ = (java.lang.JInteger.ParseInt(texts[pos++]) == 1);

            // 5 : 基本回転。
            baseRotate_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 6 : スケール。
            scale_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 7 : 深さ。
            depth_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 8 : 開始待機。
            wait_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 9 : 描画種類。
            alphaBlend_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 10 : 初期透過度。
            alpha_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 11 : 空気抵抗。
            resistance_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 12 : 落下加減。
            fallRapid_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 13 : 進行長さ。
            frameLength_ = java.lang.JInteger.ParseInt(texts[pos++]);

            // 14 : フラグ。
            flag_ = java.lang.JInteger.ParseInt(texts[pos++]);
        }

        // 新規開始時。
        public override void NewGame()
        {
            // The count is reset first, so calling NewGame again does not double it.
            eventNum_ = 0;
            // The recursion below adds to this instance's eventNum_, even while it walks a reused
            // effect.
            CalcEventNum(this);
        }

        // 制御数の計算。
        // I ： data : 対象。
        private void CalcEventNum(EffectData data)
        {
            // スクリプト以外は不要。
            if (data.type_ != EffectData.TYPE_SCRIPT) {return;}

            // Example: two control scripts plus one reuse of an effect that has three control
            // scripts gives 5.
            for (int i = 0; i < data.effectScript_.Length; ++i)
            {
                int[][] script = data.effectScript_[i];
                // Empty scripts have no first row to read and are skipped.
                if (script.Length <= 0) {continue;}

                // エフェクト再利用の場合は、そのエフェクトの制御数を追加。
                if (script[SCRELEM_KEYFRAME][SCRELEM_TYPE] == 0) {CalcEventNum(apdat_.effectData_[script[SCRELEM_KEYFRAME][SCRELEM_ID]]);}
                // 制御の場合。
                else if (script[SCRELEM_KEYFRAME][SCRELEM_TYPE] == 1) {eventNum_ += 1;}
            }
        }

        //スクリプトの制御数計算。
        public static int GetEventNum(int[][][] effectScript)
        {
            // A null script list counts as zero.
            if (effectScript == null) {return 0;}

            int num = 0;
            for (int i = 0; i < effectScript.Length; ++i)
            {
                // Every script must have a first row here, since it is not checked for emptiness.
                int[][] script = effectScript[i];

                // エフェクト再利用の場合は、そのエフェクトの制御数を追加。
                if (script[SCRELEM_KEYFRAME][SCRELEM_TYPE] == 0) {num += apdat_.effectData_[script[SCRELEM_KEYFRAME][SCRELEM_ID]].eventNum_;}
                // 制御の場合。
                else if (script[SCRELEM_KEYFRAME][SCRELEM_TYPE] == 1) {++num;}
            }

            // Uses the stored eventNum_ of reused effects rather than recursing. Those counts are
            // only right after NewGame has run on those effects.
            return num;
        }
    }
}
