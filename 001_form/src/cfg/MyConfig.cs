/*
 * Holds global static switches and settings that other code reads. Most debug flags are
 * expressions of DEBUG, and several also of PTW, so changing those two in source changes the whole
 * group. Static field initializers run once, in textual order, when the type is first used, so
 * assigning DEBUG at run time afterwards leaves the derived flags unchanged.
 */
using kairo.common.cfg;

namespace cfg {

  public class MyConfig : Config {

		// config
		public static bool DEBUG = false;
		public static bool PTW = false;			// 製品版テスト用
		public static bool COUNT_ENABLE = DEBUG ? true : false;
		public static bool PRINT = DEBUG ? true : false;				  // プリントデバッグ出力
		/// <summary>
		/// With DEBUG on, setting PTW turns off this flag and every other flag written as DEBUG ?
		/// !PTW : false. Flags written as DEBUG ? true : false stay on.
		/// </summary>
		public static bool USE_UNUSE_CHECK = DEBUG ? !PTW : false;	// 未利用データチェック
		/// <summary>
		/// The inverse of DEBUG: numpad control is on only when DEBUG is false.
		/// </summary>
		public static bool NUMPADCONTROL = DEBUG ? false : true;
		public static bool FAST_BRIGHTNESS = true;

		public static int LANGUAGE = 1;
		public static bool LOWDEPTH_TEST = false;
		public static bool FULLSCREEN = false;

		public static int AD_SIZE = 0;
		public static bool ICLOUD  = false;

		public static string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";
		public static string AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000000";

    public static bool LOCALIZE_FONT_SCALE = true;
	  public static bool TRACE_URL = true;
    public static bool DEBUG_UID = true;
    public static string UID = "NULLGWDOCOMO";

    public static bool REGIST_ENABLE = false;
    public static bool TRIAL_VERSION = false;
    public static bool ADMOB_ENABLE = true;

		// debug
		public static bool DEBUG_CMD = DEBUG ? true : false;
		/// <summary>
		/// Both branches give false, so this stays off whatever DEBUG is; the same holds for
		/// FPS_UNLIMITED and LTCHECK.
		/// </summary>
		public static bool DEBUG_SEND_SC = (DEBUG ? false : false);	 // セーブデータをサーバへ送信
    public static bool DEBUG_CMD_DEV = DEBUG ? true : false;

    public static bool SHOW_DEBUG = DEBUG ? !PTW : false;		    // デバッグ表示
    public static bool SHOW_FPS = DEBUG ? true : false;		      // fps表示
    public static bool SHOW_MEM = DEBUG ? !PTW : false;		      // mem表示
    public static bool MUTE_SE = DEBUG ? !PTW : false;		      // SE消音
    public static bool FPS_UNLIMITED = (DEBUG ? false : false);	// fps無制限
    public static bool SHOW_GUIDEPOINT = DEBUG ? !PTW : false;	// 誘導点光線表示
    public static bool DEBUG_SLOW = DEBUG ? !PTW : false;		    // 低速化
    public static bool DEBUG_FAST = DEBUG ? true : false;		    // 高速化
    public static bool DEBUG_MONEYUP = DEBUG ? !PTW : false;	  // 資金暴力
	  public static bool ARENA_TEST = DEBUG ? true : false;		    // アリーナテスト
	  public static bool ARENA_DEFENSE_DISABLE = DEBUG ? true : false;  // アリーナ防衛設定無効

    public static bool LTCHECK = (DEBUG ? false : false);
	  public static bool PATCH = true;		// パッチ対応

    public static bool ZSORT_LOG = false;

    public static bool UNITY_EDITOR = false;

    // iOSのみ使用
    public static int PID = 106;
    public static string APPLI_NAME = "Airplane_en";
    public static string OUTPUT_CSV_NAME = "Skyforce Unite!";
	}
}
