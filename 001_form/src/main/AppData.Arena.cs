/*
 * Keeps the player's arena ranking and its battle logs. It also holds a few localized drawing
 * helpers and checks for cheating. `arenaLog_[1]` holds offence logs built here by
 * `AddArenaOffenceLog`, and `arenaLog_[0]` holds logs pulled from the server by
 * `UpdateServerArenaLog`; each list is trimmed to 30 entries. Three flags on each log move it
 * through its lifecycle: `decision_` marks a received log as resolved, `sendScore_` marks its
 * score delta as uploaded, and `sendLog_` marks an offence log as inserted on the server.
 * `IsSendArena` tests the same conditions that `SendArena` acts on, so a caller can check it
 * before uploading. `CheckStatus` sets the local cheater flag, and `SynchronizeCheat` reconciles
 * that flag with the server's "ban" value.
 */
using System.Collections.Generic;
using System.Linq;
using bririlin.unity.system;
using bririlin.unity.ui;
using data;
using game;
using java.io;
using java.lang;
using java.util;
using bririlin.unity.graph;
using bririlin.unity.util;
using system;
using bririlin.common.cfg;

namespace main
{
	public partial class AppData : bririlin.unity.ui.SaveRecorder
	{
        /// <summary>
        /// 勝ち：＋（敵が強い場合は＋上方）、負け：－（敵が弱い場合は－下方）
        /// </summary>
        /// <param name="count">自分が対戦した人数</param>
        /// <param name="targetScore">相手の試合前でのアリーナランキング点数</param>
        /// <param name="targetMembers">相手のメンバーの数</param>
        /// <param name="win">勝ち：ｔｒｕｅ／負け：ｆａｌｓｅ</param>
        public int GetArenaResultScore( int score, int count, int targetScore, int targetMembers, bool win )
        {
            // Negative inputs are floored to 0 so that the difference below, the 5000 cap and the
            // `-score` floor work on non-negative scores.
            if ( score < 0 ) score = 0;
            if ( targetScore < 0 ) targetScore = 0;
            // 戦闘回数ランク
            int count_rank = Graph.Easing( 12, 25, 25, count, 0 );
            // レベルランク
            int level_rank = 400 * ( win ? 1 : -1 );
            // 基本値
            int ret = score + ( targetScore - score + level_rank ) / count_rank;

            // 変化量を算出しておく
            ret = ret - score;

            // 上限値を設定
            int lose_high;

            // 発生上限値
            lose_high = Graph.Easing( 99, 31, 25, count, -80 );

            // The result is the change in score, not the new score. For example, with a count_rank
            // of 25, score 1000, targetScore 1400 and a win, ret is (1400 - 1000 + 400) / 25 = 32.
            if ( win )
            {
                // Multiplying before dividing truncates only once. For example, 32 * 3 / 4 gives
                // 24, and a full team of 4 leaves 32 unchanged.
                ret = ret * targetMembers / 4;
                ret = Clamp( ret, 1, lose_high );

                // 点数が上限を超えた時は上限に合わせる
                if ( score + ret > 5000 )
                {
                    // Shrinks the gain so the score lands on 5000. For example, score 4990 and ret
                    // 24 give ret = 10.
                    ret = ClampMin( 5000 - score, 0 );
                }
            }
            else
            {
                // With score 1000, targetScore 600 and count_rank 25, a loss gives (600 - 1000 -
                // 400) / 25 = -32 before the bounds are applied.
                ret = Clamp( ret, -lose_high, -1 );
                ret = ClampMin( ret, -score );
                if ( score + ret < 0 )
                {
                    // Because score was floored at 0, -score is at most 0, so a loss never takes
                    // the score below 0.
                    ret = ClampMax( -score, 0 );
                }
            }
            return ret;
        }

        public void AddArenaOffenceLog( ArenaTeam team, Character[] myMembers )
        {
            // Records an attack the player made. The log snapshots both teams' info and the
            // player's serialized members, and then queues the log for upload by `SendArena`.
            ArenaLog log = new ArenaLog( ArenaLog.LogType.Offence );
            log.vsFriendid_ = team.friendId_;
            log.myInfo_ = ArenaLog.MakeInfo( GetTeamName(), save_.ints[24], GetArenaScore(), myMembers );
            log.vsInfo_ = ArenaLog.MakeInfo( team.teamName_, team.teamRank_, team.score_, team.pilots_ );
            log.timestamp_ = ClockTime.GetTime();
            List<Character> chs = new List<Character>();
            for ( int i = 0; i < myMembers.Length; i++ )
            {
                // Only members that have a plane are serialized, and the count written first is
                // the filtered count, so readers get exactly that many character and plane pairs.
                if ( myMembers[i] != null && myMembers[i].plane_ != null )
                {
                    chs.Add( myMembers[i] );
                }
            }
            ByteArrayOutputStream os = new ByteArrayOutputStream();
            StreamUtil.WriteInt( os, chs.Count );
            for ( int i = 0; i < chs.Count; i++ )
            {
                chs[i].SerializeUpload( os );
                chs[i].plane_.SerializeUpload( os );
            }
            log.data_ = os.ToByteArray();
            os.Close();
            // Element 0 of the result is stored as the player's score change and element 1 as the
            // opponent's; `SendArena` later sums these per friend id.
            int[] teamResult = GetArenaResultScores( team, false );
            log.result_ = 0;
            log.myScore_ = teamResult[0];
            log.vsScore_ = teamResult[1];
            // キーを決める
            while ( true )
            {
                // Draws keys until no stored offence log has the same opponent id and key, so the
                // pair (vsFriendid_, key_) stays unique within `arenaLog_[1]`.
                log.key_ = Util.Random( 100000 );
                bool same = false;
                foreach ( ArenaLog al in arenaLog_[1] )
                {
                    if ( al.vsFriendid_ == log.vsFriendid_ && al.key_ == log.key_ )
                    {
                        same = true;
                    }
                }
                if ( !same )
                {
                    break;
                }
            }
            log.UnpackInfo();
            arenaLog_[1].Add( log );
            // Logs are appended at the end, so removing index 0 drops the oldest ones beyond 30.
            while ( 30 < arenaLog_[1].Count )
            {
                arenaLog_[1].RemoveAt( 0 );
            }
        }

        public void UpdateArenaLog()
        {
            foreach ( ArenaLog log in arenaLog_[0] )
            {
                // `decision_` guards against resolving the same log twice, which would add its
                // score to the saved total again.
                if ( log.decision_ )
                {
                    continue;
                }
                if ( log.GetRevengeRemainTime() <= 0 )
                {
                    log.decision_ = true;
                    log.isRevenge_ = true;
                    log.revengeScore_ = log.myScore_;
                    // Adds the revenge score to the same saved slot that `GetArenaScore` returns.
                    save_.ints[160] += log.revengeScore_;
                }
            }
        }

        public bool IsSendArena()
        {
            // Returns true on the first offence log whose score is still unsent.
            foreach ( ArenaLog log in arenaLog_[1] )
            {
                if ( log.sendScore_ )
                {
                    continue;
                }
                return true;
            }

            foreach ( ArenaLog log in arenaLog_[0] )
            {
                // Received logs count only once they are decided, matching the filter in
                // `SendArena`.
                if ( log.sendScore_ || !log.decision_ )
                {
                    continue;
                }
                return true;
            }

            foreach ( ArenaLog log in arenaLog_[1] )
            {
                if ( !log.sendLog_ )
                {
                    return true;
                }
            }
            return false;
        }

        public void SendArena()
        {
            BririlinService ks = BririlinService.GetInstance();

            // スコア送信
            Dictionary<int, int> scores = new Dictionary<int, int>();
            int myFid = ks.GetFriendIdInt();
            foreach ( ArenaLog log in arenaLog_[1] )
            {
                if ( log.sendScore_ )
                {
                    continue;
                }
                if ( scores.ContainsKey( myFid ) )
                {
                    scores[myFid] = scores[myFid] + log.myScore_;
                }
                else
                {
                    scores[myFid] = log.myScore_;
                }
                if ( scores.ContainsKey( log.vsFriendid_ ) )
                {
                    scores[log.vsFriendid_] = scores[log.vsFriendid_] + log.vsScore_;
                }
                else
                {
                    scores[log.vsFriendid_] = log.vsScore_;
                }
            }

            foreach ( ArenaLog log in arenaLog_[0] )
            {
                if ( log.sendScore_ || !log.decision_ )
                {
                    continue;
                }
                int score = 0;
                // `TryGetValue` leaves score at 0 when the player's id has no entry yet. Each
                // decided received log then changes the player's delta by revengeScore_ minus
                // myScore_.
                scores.TryGetValue( myFid, out score );
                scores[myFid] = score - log.myScore_ + log.revengeScore_;
            }

            if ( scores.Count > 0 )
            {
                List<GameDataRecord> recs = new List<GameDataRecord>();
                foreach ( KeyValuePair<int, int> kv in scores )
                {
                    // Zero deltas are not uploaded, but the logs that produced them are still
                    // marked as sent below.
                    if ( kv.Value == 0 )
                    {
                        continue;
                    }
                    GameDataRecord rec = new GameDataRecord( kv.Key, 0, false );
                    // The value is written as a signed expression after "v0", for example "v0+12"
                    // or "v0-8".
                    rec.Add( "v0", "v0" + ( kv.Value >= 0 ? "+" : "" ) + kv.Value );
                    recs.Add( rec );
                }
                ks.ConnectGameData( "t_gamedata_arena", recs.ToArray() );
                // Flags are set only after `ConnectGameData` returns. This is the same set of logs
                // that was summed above.
                foreach ( ArenaLog log in arenaLog_[1] )
                {
                    if ( log.sendScore_ )
                    {
                        continue;
                    }
                    log.sendScore_ = true;
                }

                foreach ( ArenaLog log in arenaLog_[0] )
                {
                    if ( log.sendScore_ || !log.decision_ )
                    {
                        continue;
                    }
                    log.sendScore_ = true;
                }
                SaveGame( false, true );
            }

            List<ArenaLog> unsent = new List<ArenaLog>();
            foreach ( ArenaLog log in arenaLog_[1] )
            {
                if ( !log.sendLog_ )
                {
                    unsent.Add( log );
                }
            }
            // Inserts unsent logs from newest to oldest. Saving after each insert stores that
            // log's `sendLog_` flag on its own.
            for ( int i = unsent.Count - 1; i >= 0; i-- )
            {
                ks.ConnectArenaLogInsert( unsent[i] );
                unsent[i].sendLog_ = true;
                SaveGame( false, true );
            }
        }

        public int UpdateServerArenaLog()
        {
            // With no stored logs, a time of 0 is passed to the server. Otherwise the last entry's
            // timestamp is passed, which is the newest because the list is sorted ascending below.
            long lastTime = 0;
            if ( 0 < arenaLog_[0].Count )
            {
                lastTime = arenaLog_[0].Last().timestamp_;
            }
            BririlinService ks = BririlinService.GetInstance();
            ArenaLog[] logs = ks.ConnectArenaLogList( lastTime );
            foreach ( ArenaLog t in logs )
            {
                t.UnpackInfo();
                arenaLog_[0].Add( t );
            }
            // Trimming happens before sorting, so the entries removed are the first 30-overflow
            // entries in their order at that moment.
            while ( 30 < arenaLog_[0].Count )
            {
                arenaLog_[0].RemoveAt( 0 );
            }
            List<ArenaLog> logs_list = arenaLog_[0];
            // Bubble sort by ascending timestamp. The strict comparison keeps equal timestamps in
            // their existing order.
            for ( int i = 0; i < logs_list.Count - 1; i++ )
            {
                for ( int j = logs_list.Count - 1; i < j; j-- )
                {
                    if ( logs_list[j - 1].timestamp_ > logs_list[j].timestamp_ )
                    {
                        ArenaLog tmp = logs_list[j];
                        logs_list[j] = logs_list[j - 1];
                        logs_list[j - 1] = tmp;
                    }
                }
            }
            // Resolves received logs whose revenge time has run out, possibly changing the saved
            // score.
            UpdateArenaLog();
            if ( logs.Length > 0 )
            {
                SaveGame( false, true );
            }
            // Returns how many logs the server sent. A save happens only when that count is
            // non-zero.
            return logs.Length;
        }

        public int GetArenaScore()
        {
            return save_.ints[160];
        }

        public ArenaLog GetArenaChallenger()
        {
            // Scans from the end, so it returns the newest undecided received log, or null if
            // every log is decided.
            for ( int i = arenaLog_[0].Count - 1; i >= 0; i-- )
            {
                ArenaLog log = arenaLog_[0][i];
                if ( log.decision_ )
                {
                    continue;
                }
                return log;
            }
            return null;
        }

        public void DrawStamina( Graphics g, int x, int y, int anchor = 0 )
        {
            if ( Language.Japanese() )
            {
                resCom_.DrawSebAnchor( g, x, y, 152, anchor );
            }
            else
            {
                // Non-Japanese text is drawn at 0.86 scale. The pop must match the push so that
                // later drawing is not scaled.
                g.PushMatrix( bririlin.unity.ui.Matrix.ScaleTemporary( 0.86f, 0.86f, 0, 0 ) );
                resCom_.DrawSeb( g, x, y, 152, anchor );
                g.PopMatrix();
            }
        }

        public static int GetPlatform()
        {
            return Config.APPLI_TYPE;
        }

        public static bool IsJapaneseStyle()
        {
            // Matches language codes beginning with ja, zh or ko in any case. For example, "zh-TW"
            // returns true, "en-US" returns false, and null returns false.
            string lang = Language.GetLanguageCode();
            if ( lang != null
                 && System.Text.RegularExpressions.Regex.IsMatch( lang, "^(ja|zh|ko)",
                            System.Text.RegularExpressions.RegexOptions.IgnoreCase ) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ExpをDrawSebだけだと中国語ローカライズの文章で「经验」という表示になってしまうので
        /// 「经验」ではなくちゃんと「经验値」と読めるように画像を切り替えて表示するメソッド
        /// </summary>
        public void DrawExp( Graphics g, int x, int y )
        {
            // This is an exact, case-sensitive comparison, unlike the prefix match in
            // `IsJapaneseStyle`. It scales the whole source image into a 17 by 10 box.
            if ( Language.GetLanguageCode() == "zh-CN" )
            {
                Image img = resCom_.img[61];
                g.DrawScaledImage( img, x, y, 17, 10, 0, 0, img.GetWidth(), img.GetHeight() );
            }
            else
            {
                resCom_.DrawSeb( g, x, y, 66 );
            }
        }

        public void CheckStatus()
        {
            var ks = BririlinService.GetInstance();
            // Returns early when the player is already flagged as a cheater, or when there is no
            // save to inspect.
            if ( ks.IsCheater() )
            {
                return;
            }
            if ( null == save_ )
            {
                return;
            }
            long playTime = GetPlayTime();
            try
            {
                for ( int i = 0; i < members_.Size(); i++ )
                {
                    Character character = (Character)members_.ElementAt( i );
                    if ( character.type_ == 3 || character.type_ == 4 )
                    {
                        // Any member of type 3 or 4 with `status_[6]` or `status_[7]` above
                        // `LOW_MONEY` sets the cheater flag.
                        if ( character.status_[6] > LOW_MONEY || character.status_[7] > LOW_MONEY )
                        {
                            ks.SetCheater( true );
                        }
                    }
                }

                int topStatus = 0;
                for ( int i = 0; i < members_.Size(); i++ )
                {
                    Character character = (Character)members_.ElementAt( i );
                    int status = 0;
                    for ( int j = 0; j < Character.MAIN_STATUS.Length; j++ )
                    {
                        status += character.status_[Character.MAIN_STATUS[j]];
                    }
                    // Integer average of the `MAIN_STATUS` entries. For example, a sum of 250 over
                    // 4 entries gives 62; the highest average across members is kept.
                    status /= Character.MAIN_STATUS.Length;
                    if ( topStatus < status )
                    {
                        topStatus = status;
                    }
                }
                // The allowance grows by 100 for each full 3,600,000 of play time. For example,
                // 7,200,000 allows `LOW_MONEY + 200`.
                int allow = LOW_MONEY + (int)( GetPlayTime() / 3600000 ) * 100;
                if ( allow < topStatus )
                {
                    ks.SetCheater( true );
                }
            }
            catch
            {

            }
        }

        public void SynchronizeCheat(long interval = 30000)
		{
            var ks = bririlin.unity.system.BririlinBase.GetInstance();
            long sub = JSystem.CurrentTimeMillis() - lastSynchronizedCheatTime_;
			// Runs at most once per interval. A negative difference, meaning the clock went
			// backwards, also triggers a run.
			if (sub < 0 || sub >= interval) {
				try {
					GameDataRecord rec = new GameDataRecord(ks.GetFriendIdInt(), 0, true);
					rec.Add("ban");
					rec = ks.ConnectGameData("t_gamedata_arena", rec);
					// Acts only when the server's "ban" value and the local flag disagree. A clean
					// local state adopts the server's ban, and a local cheater writes ban = 1 to
					// the server, so the flag only spreads toward true.
					if (rec != null && rec.Exist() && ks.IsCheater() != (rec.GetValue("ban") == 1)) {
						if (!ks.IsCheater()) {
							ks.SetCheater(true);
							ks.Save();
						} else {
							rec = new GameDataRecord(ks.GetFriendIdInt(), 0, true);
							rec.Add("ban", 1L);
							ks.ConnectGameData("t_gamedata_arena", rec);
						}
					}
				} catch {
				}
				// The timestamp is updated only when the sync ran, so frequent calls still reach
				// the interval.
				lastSynchronizedCheatTime_ = JSystem.CurrentTimeMillis ();
			}
		}
	}
}
