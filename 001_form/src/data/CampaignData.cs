/*
 * Holds one campaign's definition and its saved run state: Load parses a tab-separated definition
 * row, NewGame resets the run state, and Serialize/Deserialize persist it in a fixed field order.
 * Update is the state machine. It returns a finished window to STATE_UNFOUND, uses ResetPeriod to
 * place the next window of days_ days, moves to STATE_FOUND when the current time falls inside it,
 * and finally calls judge to set result_. Success and Failure count the outcome, run scripts or
 * events, change state and then call Update again. CheckPlatform gates state changes, Update and
 * ResetPeriod so that a campaign disabled for the running platform stays STATE_UNFOUND.
 */
using UnityEngine;
using System.Collections.Generic;
using java.lang;
using java.io;
using java.util;
using main;
using util = bririlin.unity.util;
using native = bririlin.unity.native;
using lineup = bririlin.unity.system.lineup.ui;

namespace data {
  // ********************************************************
  // キャンペーンデータクラス
  // ********************************************************
  public class CampaignData : BaseData {

    //アプリケーションデータ参照
    public static AppData apdat_;

    /// <summary>
    /// Display name; GetArguments passes it first in the argument string given to scripts and
    /// events.
    /// </summary>
    public string name_;

    /// <summary>
    /// Start rule read by Load: index 0 year, 1 month (made 0-based by Load), 2 day, 3 weekday
    /// (0–6, compared with DAY_OF_WEEK−1); -1 leaves a part unset, and begin_[0] &gt;= 10000 marks
    /// a start date taken from a runtime argument.
    /// </summary>
    public int[] begin_;

    /// <summary>
    /// Length of each active window in days; ResetPeriod turns it into milliseconds for period_[1].
    /// </summary>
    public int days_;

    /// <summary>
    /// JUDGE_ONE allows one success per window and JUDGE_ONE_DAY one success per day; judge
    /// enforces this through periodCount_ and dayCount_.
    /// </summary>
    public int judge_;

    /// <summary>
    /// Condition script checked by CheckTermScript in judge; null or empty skips the check.
    /// </summary>
    public int[][] judgeScript_;

    /// <summary>
    /// Only JUDGESP_INSTALL has an effect in judge; any other value skips the special check.
    /// </summary>
    public int judgeSpType_;

    /// <summary>
    /// For the install check: package names separated by '|', where any one installed package
    /// passes.
    /// </summary>
    public string judgeSpContents_;

    /// <summary>
    /// The First variants are used while periodCount_ for that outcome is still 0 in the window and
    /// the script is non-empty; otherwise the Normal variant is used.
    /// </summary>
    public int[][] successFirstScript_;
    public int[][] successNormalScript_;

    public int[][] failureFirstScript_;
    public int[][] failureNormalScript_;

    /// <summary>
    /// Three enable flags (1 = enabled): index 0 for platform 2, index 1 for platform 3, index 2
    /// for every other platform.
    /// </summary>
    public int[] platforms_;

    // 始動日
    public const int BEGIN_YEAR = 0, BEGIN_MONTH = 1, BEGIN_DAY = 2;

    // 始動曜日
    public const int BEGIN_DAY_WEEK = 3;

    // 判定タイプ
    public const int JUDGE_ONE_DAY = 0, JUDGE_ONE = 1;

    // 判定特殊タイプ
    public const int JUDGESP_INSTALL = 0;
    // フラグ

    // 失敗フラグ
    public const int FLAG_LOST = 1 << 0;

    // 成功時強調フラグ
    public const int FLAG_EMPHASIS_SUCCESS = 1 << 1;

    // 失敗時強調フラグ
    public const int FLAG_EMPHASIS_FAILURE = 1 << 2;

    // 状態

    // 未発見
    public const int STATE_UNFOUND = 0;

    // 発見
    public const int STATE_FOUND = 1;

    // 終了
    public const int STATE_END = 2;

    // ロスト
    public const int STATE_LOST = 3;
    /// <summary>
    /// Running now.
    /// </summary>
    public const int STATE_PERIOD = STATE_FOUND;

    // 状態
    public int state_;

    // 発生回数
    public int happen_;

    // 最終更新時間
    public long lastUpdateTime_;

    // 強制更新無効化フラグ
    private bool forceReset_;

    // 結果
    public const int RESULT_NG = 0, RESULT_OK = 1;

    // 結果
    public int result_;

    // 減算参照用
    public const int COUNT_SUCCEED = 0, COUNT_FAILED = 1, COUNT_END = 2;

    // 期間
    public long[] period_ = new long[2];

    // 日付の回数
    public int[] dayCount_ = new int[2];

    // 期間の回数
    public int[] periodCount_ = new int[2];

    // 総回数
    public int[] totalCount_ = new int[2];

    /// <summary>
    /// Campaign ids given special handling; ID_PR_GAME and ID_PR_GAME_FREE select the
    /// game-promotion paths in Update, ResetPeriod, judge, Success and Failure.
    /// </summary>
    public const int ID_PR_ONSEN = 103;
    public const int ID_PR_GAME         = 2;
    public const int ID_PR_GAME_FREE    = 3;

    /// <summary>
    /// Scratch calendar buffer shared by Update and GetArguments; each overwrites it before reading
    /// it back.
    /// </summary>
    public int[] tmpCal = new int[8];

    //************************************
    // コンストラクタ
    //************************************

    // コンストラクタ
    public CampaignData() {
    }

    // コンストラクタ
    public CampaignData( string src ) {
      // apdat_ is static, so the first instance built from a string sets it for all instances; the
      // parameterless constructor leaves it as it is.
      if( apdat_ == null ) {
        apdat_ = AppData.GetInstance();
      }
      Load( src );
    }

    //************************************
    // 読み込み
    //************************************

    // 読み込み 
    public void Load( string src ) {
      // Fields are read in a fixed column order, so the definition data must keep that order; a
      // missing column throws an index error.
      int idx = 0;
      string[] srcs = util::StringUtil.Split( src, "\t" );
      id_ = JInteger.ParseInt( srcs[idx++] );
      name_ = srcs[idx++];
      begin_ = Util.GetIntArray( srcs[idx++] );
      days_ = JInteger.ParseInt( srcs[idx++] );
      judge_ = JInteger.ParseInt( srcs[idx++] );
      judgeScript_ = EventData.ReadScript( srcs[idx++] );
      judgeSpType_ = JInteger.ParseInt( srcs[idx++] );
      judgeSpContents_ = srcs[idx++];
      successFirstScript_ = EventData.ReadScript( srcs[idx++] );
      successNormalScript_ = EventData.ReadScript( srcs[idx++] );
      failureFirstScript_ = EventData.ReadScript( srcs[idx++] );
      failureNormalScript_ = EventData.ReadScript( srcs[idx++] );
      platforms_ = Util.GetIntArray( srcs[idx++] );
      flag_ = JInteger.ParseInt( srcs[idx++] );
      // 月補正
      if( begin_[BEGIN_MONTH] != -1 ) {
        begin_[BEGIN_MONTH]--;
      }
    }

    //************************************
    // ステートを変更
    //************************************

    // ステートを変更
    public void ChangeState( int state ) {
      if( !CheckPlatform() ) {
        // プラットフォームが違う場合は不可
        state = STATE_UNFOUND;
      }
      // ステート変更
      state_ = state;
    }

    //************************************
    // 生成
    //************************************

    // 生成
    public override void NewGame() {
      // ステート初期化
      state_ = STATE_UNFOUND;
      // The run counters are cleared here, but dayCount_, periodCount_ and totalCount_ are only
      // reset further down, after the date override.
      happen_ = 0;
      lastUpdateTime_ = 0;

      // ロスト時結果初期化
      result_ = RESULT_NG;

      // 日付上書き
      if( begin_[0] >= 10000 ) {
        // begin_[0] >= 10000 means the start date comes from runtime argument number begin_[0] %
        // 10000; 10003, for example, reads argument 3.
        system.KairoService service = system.KairoService.GetInstance();
        string dateStr = service.GetArgument( begin_[0]%10000 );
        if( dateStr.Length > 0 ) {
          // The string is read from its end: the last 2 characters are the day, the 2 before them
          // the month and the 4 before those the year. A 4-character string therefore sets only
          // month and day and leaves the year at -1, which makes the window repeat. If the
          // argument is empty, begin_[0] stays >= 10000 and Update and ResetPeriod ignore this
          // campaign.
          Util.ArrayInit( begin_, -1 );
          if( 2 <= dateStr.Length ) { begin_[2] = int.Parse( dateStr.Substring( dateStr.Length-2, 2 ).Trim() ); }
          if( 4 <= dateStr.Length ) { begin_[1] = int.Parse( dateStr.Substring( dateStr.Length-4, 2 ).Trim() ); }
          if( 8 <= dateStr.Length ) { begin_[0] = int.Parse( dateStr.Substring( dateStr.Length-8, 4 ).Trim() ); }
          // 月補正
          if( begin_[BEGIN_MONTH] != -1 ) {
            // Same 1-based to 0-based month correction as in Load.
            begin_[BEGIN_MONTH]--;
          }
          // 強制更新無効化フラグ有効
          forceReset_ = true;
        }
      }

      // 期間初期化
      Util.ArrayInit( period_, 0L );

      // 回数初期化
      Util.ArrayInit( dayCount_, 0 );
      Util.ArrayInit( periodCount_, 0 );
      Util.ArrayInit( totalCount_, 0 );
    }

    //************************************
    // 復元
    //************************************

    // 復元 
    public override void Deserialize( InputStream stream ) {
      // The read order must match Serialize exactly; state_ is stored as a single byte.
      state_           = util::StreamUtil.ReadByte( stream );              // 状態
      happen_          = util::StreamUtil.ReadInt( stream );               // 発生回数
      lastUpdateTime_  = util::StreamUtil.ReadLong( stream );              // 最終更新時間
      period_          = util::StreamUtil.ReadArray<long[]>( stream, 4 );  // 期間
      dayCount_        = util::StreamUtil.ReadArray<int[]>( stream, 4 );   // 日付の回数
      periodCount_     = util::StreamUtil.ReadArray<int[]>( stream, 4 );   // 期間の回数
      totalCount_      = util::StreamUtil.ReadArray<int[]>( stream, 4 );   // 総回数
      // A save made while the campaign was active on another platform is forced back to
      // STATE_UNFOUND here.
      if( !CheckPlatform() ) {
        // プラットフォームが違う場合は不可
        state_ = STATE_UNFOUND;
      }
    }

    //************************************
    // 保存
    //************************************

    // 保存 
    public override void Serialize( OutputStream os ) {
      // forceReset_ is not written, so a pending forced recalculation from NewGame exists only in
      // memory.
      util::StreamUtil.WriteByte( os, (sbyte)state_ );              // 状態
      util::StreamUtil.WriteInt( os, happen_ );                     // 発生回数
      util::StreamUtil.WriteLong( os, lastUpdateTime_ );            // 最終更新時間
      util::StreamUtil.WriteArray( os, period_, 4 );                // 期間
      util::StreamUtil.WriteArray( os, dayCount_, 4 );              // 日付の回数
      util::StreamUtil.WriteArray( os, periodCount_, 4 );           // 回数
      util::StreamUtil.WriteArray( os, totalCount_, 4 );            // 総回数
    }

    //************************************
    // 更新
    //************************************

    // 更新
    public void Update() {

      if( !CheckPlatform() ) {
        // プラットフォームが違う場合は不可
        return;
      }

      // A lost campaign never restarts, and a dynamic start date whose argument was empty is never
      // scheduled.
      if( state_ == STATE_LOST || begin_[0] >= 10000 ) {
        // 消滅または動的な始動日の場合は無視
        return;
      }

      // イベント開始をチェック
      long time = AppData.GetTimeMillis();

      // 日付を取得
      int[] curCal = apdat_.GetCalendar( time );
      // The current date is kept as a separate copy in tmpCal, so curCal can be pointed at the
      // last-update date for the comparison below.
      int[] beforeCal = tmpCal;
      System.Array.Copy( curCal, beforeCal, curCal.Length );

      // 終了〜発見の場合
      if( state_ == STATE_END || state_ == STATE_FOUND ) {

        // Once the window's end has passed, the campaign returns to STATE_UNFOUND so that the
        // block below can reschedule it in this same call.
        if( period_[1] < time ) {
          // 期間終了
          ChangeState( STATE_UNFOUND );

        } else {

          // 過去日付を取得
          curCal = apdat_.GetCalendar( lastUpdateTime_ );
          // 日が戻っている場合は、dayCountのみリセット
          if( curCal[0] < beforeCal[0] || curCal[1] < beforeCal[1] || curCal[2] < beforeCal[2] ) {
            // The reset happens when the year, month or day of the last update is smaller than the
            // current one, i.e. after midnight has passed since the last Update; this re-enables
            // JUDGE_ONE_DAY for the new day.
            Util.ArrayInit( dayCount_, 0 );
          }
        }
      }

      // 発見していない場合
      if( state_ == STATE_UNFOUND ) {

        // 期間更新 & 繰り返し消滅
        if( (period_[0] == 0) || (begin_[BEGIN_YEAR] == -1 && period_[1] <= time) || forceReset_ ) {
          // 期間再修正
          ResetPeriod();
          // A recalculation happens on the first run (period_[0] == 0), when a repeating window
          // with no fixed year has ended, or after NewGame took its date from an argument. With a
          // fixed year and an ended window, period_ is kept and the campaign does not start again.
          forceReset_ = false;
        }

        // 開始判定 & 未発見からのみ
        if( period_[0] <= time && time < period_[1] ) {
          // happen_ counts windows that started; the per-window counters start again from zero.
          happen_++;
          Util.ArrayInit( dayCount_, 0 );
          Util.ArrayInit( periodCount_, 0 );
          // 発見に変更
          ChangeState( STATE_FOUND );

          // ゲームプロモーションの場合
          if( id_ == ID_PR_GAME || id_ == ID_PR_GAME_FREE ) {
            // The previous target is read and the slot is cleared first, so a failed pick leaves
            // -1, which judge, Success and ExecGamePREvent treat as no target.
            int lastTargetGameIdx = (int)apdat_.save_.ints[166]; // 最後にターゲットにしていたゲーム
            apdat_.save_.ints[166] = -1;
            // おすすめゲーム一覧を取得
            lineup.LineupData[] recommends = system.lineup.MyLineup.GetInstance().GetLineups();
            // 紹介可能なゲーム一覧を抽出
            List<int> buf = new List<int>();
            for( int i=0; i<apdat_.gameData_.Length; i++ ) {
              GameData gdt = apdat_.gameData_[i];
              // A game is a candidate only if it is present, Check(1) is false, it matches the
              // current language, its price is positive, its state_ is not 1 and it was not the
              // previous target. The checks below also require it to appear in the recommended
              // lineup (matched by pid_) and, on platform 2, not to be installed already.
              if( gdt == null || gdt.Check( 1 ) || util::Language.Get() != gdt.language_ || gdt.GetPrice() <= 0 || gdt.state_ == 1 || i == lastTargetGameIdx ) {
                continue;
              }
              if( recommends == null ) {
                continue;
              }
              bool recommend = false;
              for( int j=0; j<recommends.Length; j++ ) {
                if( recommends[j] != null && recommends[j].GetGameId() == gdt.pid_ ) {
                  recommend = true;
                  break;
                }
              }
              if( !recommend ) {
                continue;
              }
              if( AppData.GetPlatform() == 2 && native::KairoPlugin.IsInstalledApplication( gdt.package_ ) ) {
                continue;
              }
              buf.Add( i );
            }
            // The saved slot stores an index into gameData_, not the game's pid_.
            if( buf.Count > 0 ) {
              // ゲームをランダムにターゲット設定
              apdat_.save_.ints[166] = buf[Util.Random( buf.Count )];
            } else {
              // ゲームなしの場合は終了
              ChangeState( STATE_END );
            }
          }
        }
      }

      // 保存
      lastUpdateTime_ = time;

      // 結果をチェック
      judge();
    }

    //************************************
    // 期間を更新
    //************************************

    // 期間を更新
    public void ResetPeriod() {

      // The same dynamic-date and platform guards as Update, so period_ stays unchanged in those
      // cases.
      if( begin_[0] >= 10000 || !CheckPlatform() ) {
        // 動的な始動日の場合、プラットフォームが違う場合は無視
        return;
      }

      // 現在時間
      long time = AppData.GetTimeMillis();

      // 作成日を取得
      JTimeZone timeZone = JTimeZone.GetTimeZone( (string)apdat_.sysSave_.strs[9] );
      // The calendar starts at midnight today in the time zone stored in sysSave_.strs[9]; the
      // branches below only replace date fields.
      JCalendar calendar = JCalendar.GetInstance( timeZone );
      calendar.SetTime( new JDate( time ) );
      calendar.Set( JCalendar.HOUR_OF_DAY, 0 );
      calendar.Set( JCalendar.MINUTE, 0 );
      calendar.Set( JCalendar.SECOND, 0 );
      calendar.Set( JCalendar.MILLISECOND, 0 );

      // Promotions ignore begin_ and use a fixed cycle: windows of days_ days starting every 35
      // days from a base day in early January. The loop keeps the first window that has not ended
      // yet, which may lie in the future.
      if( id_ == ID_PR_GAME || id_ == ID_PR_GAME_FREE ) {
        // ゲームプロモーションの場合、ベースを2015年１月の第一週にしてループする
        calendar.Set( JCalendar.YEAR, 2015 );
        calendar.Set( JCalendar.MONTH, JCalendar.JANUARY );
        calendar.Set( JCalendar.DAY_OF_MONTH, 1 );
        // 次の日曜日を取得
        calendar.Set( JCalendar.DAY_OF_MONTH, (8-calendar.Get( JCalendar.DAY_OF_WEEK )) );
        while( true ) {
          // 作成日の期間チェック
          long bt = calendar.GetTimeInMillis();
          // The loop test reduces to time < et. With days_ = 7, for example, the promotion is
          // active 7 days out of every 35.
          long et = bt + (days_ * 24L * 60 * 60 * 1000);
          if( time < bt || (bt <= time && time < et) ) {
            period_[0] = bt;
            break;
          }
          // 作成日情報, 次の日付を演算 
          calendar.Set( JCalendar.DAY_OF_MONTH, calendar.Get( JCalendar.DAY_OF_MONTH ) + 5 * 7 );
        }
      } else {
        // 始動年月日は優先
        if( begin_[BEGIN_YEAR] != -1 ) {
          calendar.Set( JCalendar.YEAR, begin_[BEGIN_YEAR] );
        }
        if( begin_[BEGIN_MONTH] != -1 ) {
          calendar.Set( JCalendar.MONTH, begin_[BEGIN_MONTH] );
        }
        if( begin_[BEGIN_DAY] != -1 ) {
          calendar.Set( JCalendar.DAY_OF_MONTH, begin_[BEGIN_DAY] );
        }
        // 始動曜日は始動年月日が異なる場合に強制補正
        if( begin_[BEGIN_DAY_WEEK] != -1 && begin_[BEGIN_DAY_WEEK] != calendar.Get( JCalendar.DAY_OF_WEEK )-1 ) {

          // 始動年月日を退避
          int backupY = calendar.Get( JCalendar.YEAR );
          int backupM = calendar.Get( JCalendar.MONTH );
          int backupD = calendar.Get( JCalendar.DAY_OF_MONTH );
          // 始動曜日と始動日付の日数を取得（優先順位は年月日（始動年月日）、曜日（始動曜日））
          int backupWeekCount = calendar.Get( JCalendar.DAY_OF_WEEK )-1;
          // frontShiftCount is the number of days back to the previous matching weekday. For a
          // Wednesday (3) with a Monday (1) wanted, it is 2.
          int frontShiftCount = backupWeekCount-begin_[BEGIN_DAY_WEEK];
          if( frontShiftCount < 0 ) {
            frontShiftCount += 7;
          }

          // 曜日優先で更新可能かチェック
          JCalendar clone = JCalendar.GetInstance( timeZone );
          // Without a year, a backward shift of at least days_ days would give a window that ends
          // on or before the chosen date, so the forward shift is used instead. With days_ = 2 and
          // a shift of 2, the start moves to the following Monday, 5 days later.
          if( begin_[BEGIN_YEAR] == -1 && days_ <= frontShiftCount ) {
            // 年情報指定がない場合で、経過日数指定と一致する場合は前日にずらす衝突が発生したので、
            // 繰り下げ更新せず繰り上げを有効に（繰り上げ更新は無条件なので-1指定で無効化）
            frontShiftCount = -1;
          } else {
            clone.SetTime( calendar.GetTime() );
            // The day of the month may become 0 or negative here; the year and month checks below
            // reject any result that leaves the specified year or month.
            clone.Set( JCalendar.DAY_OF_MONTH, backupD-frontShiftCount );
            // 年情報指定がある場合は一致しなくなれば更新の余地なしとして扱う
            if( begin_[BEGIN_YEAR] != -1 && clone.Get( JCalendar.YEAR ) != begin_[BEGIN_YEAR] ) {
              frontShiftCount = -1;
            }
            // 月情報指定がある場合は一致しなくなれば更新の余地なしとして扱う
            if( begin_[BEGIN_MONTH] != -1 && clone.Get( JCalendar.MONTH ) != begin_[BEGIN_MONTH] ) {
              frontShiftCount = -1;
            }
          }

          if( frontShiftCount != -1 ) {
            period_[0] = clone.GetTimeInMillis();
          } else {
            // The forward shift is always applied, even if it crosses into another month or year.
            // From Wednesday (3) to Monday (1): 1 − 3 = −2, plus 7 gives 5.
            int afterShiftCount = begin_[BEGIN_DAY_WEEK]-backupWeekCount;
            if( afterShiftCount < 0 ) {
              afterShiftCount += 7;
            }
            clone.SetTime( calendar.GetTime() );
            clone.Set( JCalendar.DAY_OF_MONTH, backupD+afterShiftCount );
            period_[0] = clone.GetTimeInMillis();
          }

        } else {
          period_[0] = calendar.GetTimeInMillis();
        }
      }

      // 終了も設定
      period_[1] = period_[0]+(days_ * 24L * 60 * 60 * 1000);
    }

    //************************************
    // 結果を予測
    //************************************

    // 結果を予測
    public void judge() {

      // result_ is RESULT_OK only if the campaign is found, the per-window or per-day success
      // limit is not reached, and every enabled check below passes in turn.
      if( state_ != STATE_FOUND ) {
        // 判定不可
        result_ = RESULT_NG;
        return;
      }

      // 判定タイプを走査
      bool effected = true;

      // １回判定
      if( judge_ == JUDGE_ONE && periodCount_[COUNT_SUCCEED] > 0 ) {
        effected = false;
      }

      // １日１回判定
      if( judge_ == JUDGE_ONE_DAY && dayCount_[COUNT_SUCCEED] > 0 ) {
        effected = false;
      }

      // 実行エベント判定をチェック
      if( effected ) {
        if( judgeScript_ != null && judgeScript_.Length > 0 ) {
          effected = apdat_.CheckTermScript( judgeScript_ );
        }
      }

      // 特殊条件判定を走査
      if( effected ) {
        if( judgeSpType_ == JUDGESP_INSTALL ) {
          effected = false;
          // Blank entries are skipped; if all entries are blank, effected stays false and the
          // result is NG.
          string[] pkgArray = judgeSpContents_.Split(new char[]{'|'});
          for( int i=0; i<pkgArray.Length; i++ ) {
            pkgArray[i] = pkgArray[i].Trim();
            if( pkgArray[i].Length <= 0 ) {
              continue;
            }
            effected = native::KairoPlugin.IsInstalledApplication( pkgArray[i] );
            if( effected ) {
              break;
            }
          }
        }
      }

      // ゲームプロモーションのチェック
      if( effected ) {
        if( id_ == ID_PR_GAME || id_ == ID_PR_GAME_FREE ) {
          // The free promotion can never succeed through judge. The paid one needs a target game
          // that is installed.
          if( id_ == ID_PR_GAME_FREE ) {
            effected = false;
          } else if( apdat_.save_.ints[166] == -1 ) {
            effected = false;
          } else {
            effected = native::KairoPlugin.IsInstalledApplication( apdat_.gameData_[(int)apdat_.save_.ints[166]].package_ );
          }
        }
      }

      // 最終決定
      result_ = (effected) ? RESULT_OK : RESULT_NG;
    }

    //************************************
    // 成功時の動作
    //************************************

    // 成功時の動作
    public void Success() {

      // The first outcome runs event 580 and later ones run 581; this is shared with Failure.
      if( !apdat_.CheckAlreadyEvent( 580 ) ) {
        apdat_.ExecEvent( 580 );
      } else {
        apdat_.ExecEvent( 581 );
      }

      // 終了イベントの場合は期間の１時間前をもって終了判定
      int[] lastBeforeCal = main.Util.ArrayCopy( apdat_.GetCalendar() );
      // beforeCal is the calendar date of the window's last hour. With days_ = 3 and a start at
      // Sunday 00:00, the end is Wednesday 00:00, so this date is Tuesday.
      int[] beforeCal = apdat_.GetCalendar( period_[1]-(1000*60*60) );
      // The script is picked before the count rises, so a first success still sees periodCount_ at 0.
      int[][] script = GetSuccessScript();
      countUp( COUNT_SUCCEED );

      // Check(FLAG_LOST) takes priority: a lost campaign is ignored by Update from then on.
      // Otherwise a JUDGE_ONE campaign ends after its first success.
      if( Check( FLAG_LOST ) ) {
        // 消滅に変更
        ChangeState( STATE_LOST );
      } else if( judge_ == JUDGE_ONE ) {
        // 1回判定の場合、終了に変更
        ChangeState( STATE_END );
      }

      // 発見後に日付変更された場合、繰り返し以外は終了判定
      if( state_ == STATE_FOUND && lastBeforeCal[0] == beforeCal[0] && lastBeforeCal[1] == beforeCal[1] && lastBeforeCal[2] == beforeCal[2] && judge_ == JUDGE_ONE_DAY ) {
        // 終了に変更
        ChangeState( STATE_END );
      }

      // 成功スクリプトを実行
      if( script != null && script.Length > 0 ) {
        // GetArguments reuses tmpCal, which is safe here because the Update called below refills
        // it.
        apdat_.ExecuteScript( script, true, GetArguments(), null, 0 );
      }

      // ゲームプロモーションの場合は対応スクリプト
      if( id_ == ID_PR_GAME || id_ == ID_PR_GAME_FREE ) {
        // 紹介済み
        if( apdat_.save_.ints[166] != -1 ) {
          GameData gdt = apdat_.gameData_[(int)apdat_.save_.ints[166]];
          if( gdt != null ) {
            // ゲーム進入指名
            gdt.ChangeState( 1 );
          }
        }

        // ゲームプロモーションのみ成功時はインストール誘導
        if( id_ == ID_PR_GAME ) {
          ExecGamePREvent( 619 );
        }
      }

      // 更新
      Update();
    }

    //************************************
    // 失敗時の動作
    //************************************

    // 失敗時の動作
    public void Failure() {

      if( !apdat_.CheckAlreadyEvent( 580 ) ) {
        apdat_.ExecEvent( 580 );
      } else {
        apdat_.ExecEvent( 581 );
      }

      // 失敗スクリプト取得
      int[][] script = GetFailureScript();

      // The failure script is taken before countUp, so the First variant applies to the first
      // failure in the window.
      countUp( COUNT_FAILED );

      // ゲームプロモーションの場合は対応イベント
      if( id_ == ID_PR_GAME || id_ == ID_PR_GAME_FREE ) {
        // プロモーションの種類に応じてイベントを変更
        if( id_ == ID_PR_GAME ) {
          ExecGamePREvent( 618 );
        } else {
          ExecGamePREvent( 620 );
        }
        if( apdat_.save_.ints[166] != -1 ) {
          GameData gdt = apdat_.gameData_[(int)apdat_.save_.ints[166]];
          string url = "market://details?id="+gdt.package_+"&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3Dairplane_ja_game_madako%26utm_campaign%3Dbanner";
          // The install dialog builds a store link from the target game's package_ and shows it
          // with the game's name.
          apdat_.Push( form.SubForm.MakeInstallDialog( gdt.name_, url ) );
        }
      } else {
        if( script != null && script.Length > 0 ) {
          // 失敗スクリプトを実行
          apdat_.ExecuteScript( script, true, GetArguments(), null, 0 );
        } else {
          // ランダムで失敗スクリプト実行
          int num = 567+Util.Random( 5 );
          apdat_.ExecEvent( num );
        }
      }

      // 次の期間で再開
      Update();
    }

    /// <summary>
    /// Adds the target game's name, description, price and point value to the campaign arguments
    /// and runs event evdId with the point value as an extra number. Without a target it does
    /// nothing.
    /// </summary>
    private void ExecGamePREvent( int evdId ) {
      if( apdat_.save_.ints[166] == -1 ) {
        return;
      }
        
      GameData gdt = apdat_.gameData_[(int)apdat_.save_.ints[166]];
      if( gdt != null ) {
        string pushStr = GetArguments();
        string gameExplain = string.Empty;
        // The point value is the price divided by 10 with integer division, so a price of 305
        // gives 30.
        int pointPrice = gdt.GetPrice()/10;
        lineup.LineupData target = GetLineup( gdt );
        // 説明表示用
        if( target != null ) {
          gameExplain = target.GetExplain();
          // Only the text after the first "<br>" (any case) is kept; without one, the whole
          // description is used.
          int idx = gameExplain.IndexOf( "<br>", 0, System.StringComparison.CurrentCultureIgnoreCase );
          if( idx != -1 ) {
            gameExplain = gameExplain.Substring( idx+4 );
          }
        }
        pushStr += "\t"+gdt.name_+"\t"+gameExplain+"\t"+gdt.GetPrice()+"\t"+pointPrice;
        apdat_.ExecEvent( evdId, pushStr, new int[]{ pointPrice } );
      }
    }

    private lineup::LineupData GetLineup( GameData game ) {
      lineup::LineupData[] recommends = system.lineup.MyLineup.GetInstance().GetLineups();
      // A linear search of the recommended lineup by the game's pid_; it returns null if nothing
      // matches.
      for( int i=0; i<recommends.Length; i++ ) {
        if( recommends[i] != null && recommends[i].GetGameId() == game.pid_ ) {
          return recommends[i];
        }
      }
      return null;
    }

    //************************************
    // 引数取得
    //************************************

    // 引数取得
    private string GetArguments() {
      // Builds a tab-joined string: the name, then the start date's year, month, day and localized
      // weekday, then the same four fields for the window's last hour, which gives the last day of
      // the window.
      int[] curCal = apdat_.GetCalendar( period_[0] );
      System.Array.Copy( curCal, tmpCal, curCal.Length );
      int[] endCal = apdat_.GetCalendar( period_[1]-(1000*60*60) );
      return name_+"\t"+tmpCal[0]+"\t"+tmpCal[1]+"\t"+tmpCal[2]+"\t"+util::Language.LT( AppData.WEEKS[tmpCal[3]] ).Trim()+"\t"+endCal[0]+"\t"+endCal[1]+"\t"+endCal[2]+"\t"+util::Language.LT( AppData.WEEKS[endCal[3]] ).Trim();
    }

    //************************************
    // カウントアップ
    //************************************

    // カウントアップ
    public void countUp( int type ) {
      // type must be COUNT_SUCCEED or COUNT_FAILED, since each array holds one slot per outcome.
      dayCount_[type]++;
      periodCount_[type]++;
      totalCount_[type]++;
    }

    //************************************
    // 成功スクリプトを取得
    //************************************

    // 成功スクリプトを取得
    public int[][] GetSuccessScript() {
      int[][] script = successNormalScript_;
      // 期間内の発生数がない場合、初期スクリプトが存在する場合は優先
      if( periodCount_[COUNT_SUCCEED] == 0 && successFirstScript_ != null && successFirstScript_.Length > 0 ) {
        script = successFirstScript_;
      }
      return script;
    }

    //************************************
    // 失敗スクリプトを取得
    //************************************

    // 失敗スクリプトを取得
    public int[][] GetFailureScript() {
      int[][] script = failureNormalScript_;
      // 期間内の発生数がない場合、初期スクリプトが存在する場合は優先
      if( periodCount_[COUNT_FAILED] == 0 && failureFirstScript_ != null && failureFirstScript_.Length > 0 ) {
        script = failureFirstScript_;
      }
      return script;
    }

    //************************************
    // プラットフォームチェック
    //************************************

    public bool CheckPlatform() {
      // Any platform value other than 2 or 3 falls through to platforms_[2].
      int platform = AppData.GetPlatform();
      if( platform == 2 ) {
        return platforms_[0] == 1;
      } else
      if( platform == 3 ) {
        return platforms_[1] == 1;
      }
      return platforms_[2] == 1;
    }
  }
}
