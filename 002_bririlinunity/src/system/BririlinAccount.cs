/*
 * Runs the account login flow. A per-install key is kept in PlayerPrefs. A worker thread calls
 * OpenLoginPage, which schedules a UI-thread coroutine that fetches a server value and opens a
 * browser login page with it and the key, then polls until IsOpenedLoginPage is cleared. The flag
 * is cleared either on a server error or by Resume, whose coroutine asks the server for the user
 * object id tied to the key and stores it. The flag and error_ are static state shared by the
 * waiting thread and the UI thread.
 */
using java.lang;
using System;
using System.Collections;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace bririlin.unity.system {
  public class BririlinAccount {

    private const string PREF_USROBJID = "USR_OBJ_ID";
    private const string PREF_KEY = "KEY";

    /// <summary>
    /// Null means PlayerPrefs has not been read yet; an empty string is cached too and means not
    /// logged in, so the stored value is read once until UpdUsrObjIdFromSrv replaces it.
    /// </summary>
    private static string userObjectId_;
    /// <summary>
    /// Set by OpenLoginPageCoroutine and rethrown by OpenLoginPage on the waiting thread; cleared
    /// at the start of each attempt.
    /// </summary>
    private static System.Exception error_;

    private const string ENC_KEY_0 = "0";
    private const string ENC_KEY_1 = "1";
    private const string ENC_KEY_2 = "2";
    private const string ENC_KEY_3 = "3";
    private const string ENC_KEY_4 = "4";
    private const string ENC_PID_ERR_01 = "E101";
    private const string ENC_PID_ERR_02 = "E102";
    private const string ENC_USRID_ERR_01 = "E111";
    private const string ENC_FRIID_ERR_01 = "E121";
    private const string ENC_FRIID_ERR_02 = "E122";

    // frame param.
    internal static bool IsOpenedLoginPage { get; private set; }

    /// <summary>
    /// Created on first use: the 32-hex-digit "N" form of a new GUID is cut to 12 characters and
    /// saved, so later reads return the same key.
    /// </summary>
    private static string Key {
      get {
        string key = PlayerPrefs.GetString(PREF_KEY, "");
        if (key == "") {
          key = System.Guid.NewGuid().ToString("N").Substring(0, 12);
          PlayerPrefs.SetString(PREF_KEY, key);
        }
        return key;
      }
    }

    public static string UserObjectId {
      get {
        var app = IApplication.GetCurrentApp();
        // On the UI thread PlayerPrefs is read directly; from other threads the read is passed to
        // RunOnUiThread and its result cast to string.
        if (userObjectId_ == null) {
          if (app.CheckUiThread()) {
            userObjectId_ = PlayerPrefs.GetString(PREF_USROBJID, "");
          } else {
            userObjectId_ = (string)IApplication.GetCurrentApp().RunOnUiThread(() => {
              return PlayerPrefs.GetString(PREF_USROBJID, "");
            }, true);
          }
        }
        return userObjectId_;
      }
    }

    public static bool IsLogined {
      get {
        return UserObjectId != "";
      }
    }

    private static void UpdateUserObjectId() {
      IApplication.GetCurrentApp().StartCoroutine(UpdUsrObjIdFromSrv());
    }

    /// <summary>
    /// Sends the key to getUsrObjId.php; only a non-empty reply replaces the saved and cached id.
    /// </summary>
    private static IEnumerator UpdUsrObjIdFromSrv() {
      var app = IApplication.GetCurrentApp();
      yield return app.StartCoroutine(app.DoProcOnSrv(Config.NUMB_SERVER + "getUsrObjId.php", new string[] { Key }));
      var usrObjId = IApplication.GetRetOfSrvProc();
      if (usrObjId != null && usrObjId.Length > 0) {
        PlayerPrefs.SetString(PREF_USROBJID, usrObjId);
        PlayerPrefs.Save();
        userObjectId_ = usrObjId;
      }
      // Cleared on every outcome, which releases the polling loop in OpenLoginPage.
      IsOpenedLoginPage = false;
    }

    /// <summary>
    /// Must run off the UI thread, since it sleeps in 100 ms steps until the flag drops and would
    /// otherwise block the coroutines that clear it; afterwards it throws the recorded error or
    /// returns IsLogined.
    /// </summary>
    public static bool OpenLoginPage() {
      if (IApplication.GetCurrentApp().CheckUiThread()) { throw new System.Exception("UIスレッドからは開けません"); }
      IsOpenedLoginPage = true;
      error_ = null;
      IApplication.GetCurrentApp().RunOnUiThread(() => {
        IApplication.GetCurrentApp().StartCoroutine(OpenLoginPageCoroutine());
      }, true);
      while (IsOpenedLoginPage) { JThread.Sleep(100); }
      if (error_ != null) { throw error_; }
      // SUCCESS
      return IsLogined;
    }

    private static IEnumerator OpenLoginPageCoroutine() {
      var app = IApplication.GetCurrentApp();
      var key = Key;
      var args = new string[]{
        Config.PID.ToString(),
        ENC_KEY_0
      };
      yield return app.StartCoroutine(app.DoProcOnSrv(Config.NUMB_SERVER + "getEncKeyOpenSSL.php", args));
      var pkbase = IApplication.GetRetOfSrvProc();
      // A null or empty reply fails with the E101 code appended to the message, and clearing the
      // flag wakes the waiting thread.
      if (string.IsNullOrEmpty(pkbase)) {
        error_ = new System.Exception(Language.LT("サーバーエラーが発生しました。", "En") + StringUtil.Replace("\n(<0>)", ENC_PID_ERR_01));
        IsOpenedLoginPage = false;
        yield break;
      }
      string userObjId = null;
      var uri = "keyword1=" + URLEncoder.Encode(pkbase) + "&keyword2=" + key;
      if (userObjId != null) { uri += "&keyword3=" + URLEncoder.Encode(userObjId); }
      // On success the flag stays set; the waiting thread is released only when Resume runs
      // UpdUsrObjIdFromSrv.
      Canvas.OpenBrowser(Config.NUMB_SERVER + "html/login.html?" + uri);
    }

    internal static void Resume() {
      UpdateUserObjectId();
    }
  }

  /// <summary>
  /// Error codes grouped by range: 1 to 11 general, 100s database, 200 to 206 friend operations,
  /// 210 data.
  /// </summary>
  public class ErrorCode {
    // error
    public const int ERROR_NG = 1; // 意図せぬエラー.
    public const int ERROR_MAINTENANCE = 2; // メンテナンス中.
    public const int ERROR_CHECK_SUM = 3; // チェックサムエラー.
    public const int ERROR_VERSIONUP = 4; // バージョンが違う.
    public const int ERROR_PARAM_MISSING = 5; // パラメーターが足りない
    public const int ERROR_PARAM_NG = 6; // パラメーターが不正
    public const int ERROR_USER_AGENT = 7; // ユーザーエージェントが無い
    public const int ERROR_SIGNATURE = 8; // ser sig gen
    public const int ERROR_WRITE_FILE = 9; // file write
    public const int ERROR_READ_FILE = 10; // file red
    public const int ERROR_MAKE_DIR = 11; // make dir
    // DBエラー.
    public const int ERROR_DB_CONNECT = 100; // DBに接続出来ない
    public const int ERROR_DB_TRANSACTION = 101; // トランザクション開始エラー
    public const int ERROR_DB_COMMIT = 102; // コミットエラー
    public const int ERROR_DB_ROLLBACK = 103; // ロールバックエラー
    public const int ERROR_DB_QUERY = 104; // クエリーエラー.
    // 友達エラー.
    public const int ERROR_FRIEND_FULL = 200; // 登録出来る人数が超えた.
    public const int ERROR_FRIEND_APPLY_FULL = 201; // 申請の一覧がいっぱいだったら申請出来ません.
    public const int ERROR_FRIEND_ALREADY_APPLY = 202; // 既に申請中.
    public const int ERROR_FRIEND_ALREADY_FRIEND = 203; // 既に友達です.
    public const int ERROR_FRIEND_SEARCH_NOT_FOUND = 204; // 該当するユーザーが見つからない.
    public const int ERROR_FRIEND_FAILE_APPROBE = 205; // 許可指定のユーザーが自分の友達じゃない.
    public const int ERROR_FRIEND_CONNECTION = 206; // 通信エラー
    // dataエラー
    public const int ERROR_GIFT_NOT_FOUND = 210; // 指定のギフトが見つからない
  }
}
