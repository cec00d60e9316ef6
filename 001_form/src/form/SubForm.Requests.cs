/*
 * Runs one background request per call of Run, the JRunnable entry point, and picks the request
 * from thMode_. Each branch reads form fields such as type_, stage_, area_, list1_, text_ and
 * value1_, exchanges batched records with the game-data service, and leaves its output in shared
 * fields such as thResult_, the apdat_ collections or the arena and ranking arrays. A finished run
 * sets thState_ to 2, and a failed one stores the exception in thExp_ and sets thState_ to 3. th_
 * is cleared last, so results should be read only after thState_ reaches 2 or 3. Uploaded teams
 * share one binary layout, an int pilot count followed by a character block and a plane block for
 * each pilot, and every reader checks that count through ReadUploadCount.
 */
using System;
using System.Collections.Generic;

using java.io;
using java.lang;
using java.util;
using bririlin.unity.io;
using bririlin.unity.system;
using bririlin.unity.ui;
using Boolean = System.Boolean;
using Double = System.Double;
using Exception = System.Exception;
using String = System.String;

namespace form
{
    //============================================================
    // リクエスト処理
    //============================================================
    public partial class SubForm : MyFormBase, JRunnable
    {
        //============================================================
        // <B>対象</B>           データ通信内部処理。<BR>
        // <B>説明</B>           データ通信内部処理。<BR>
        //============================================================
        public void Run() {
            // Every mode runs inside this try, so a UserException, a network failure or a bad
            // stream in any branch ends in thState_ 3 instead of leaving the thread. Server writes
            // and save changes made before the throw are not undone, so a branch that fails
            // halfway can leave some records updated and others not.
            try {
                // サーバからの実行指示処理
                bririlin.unity.system.KairoBase.ExecuteAsyncConnects();

                // 傭兵リスト取得
                if (thMode_ == 0) {
                    // This is the start time for the minimum-duration padding at the end of this
                    // mode. The time spent on both server round trips and on deserializing counts
                    // toward the 500 ms.
                    long time = JSystem.CurrentTimeMillis();

                    // At most this many server helpers are hired. The rest of the returned list is
                    // filled with consort NPCs from GetConsortNpcList.
                    int getMax = 5;
                    // This collects the finished Character objects, with hired helpers first in
                    // sorted order and consort NPCs after them. It is copied into thResult_ at the
                    // end.
                    Vector list = new Vector();

                    // The leader's helper rank sets the server search window. The leader's level
                    // sets the window used only for consort NPCs.
                    data.Character leader = apdat_.GetLeader();
                    int rank = leader.GetHelperRank();

                    // Search windows are derived from the leader's helper rank and level. Both
                    // lower bounds are clamped to at least 1, and the upper bounds get +5
                    // headroom.
                    int vmin = main.AppData.ClampMin((rank * 90 / 100) - 5, 1);
                    // Integer division truncates before the offsets are applied. With rank 50,
                    // vmin = 45 - 5 = 40 and vmax = 55 + 5 = 60. With rank 3, 2 - 5 is clamped up
                    // to 1 and vmax = 3 + 5 = 8.
                    int vmax = (rank * 110 / 100) + 5;
                    // With leader level 1, 0 - 5 is clamped up to fmin 1 and fmax = 1 + 5 = 6.
                    // With level 40, fmin = 36 - 5 = 31 and fmax = 44 + 5 = 49.
                    int fmin = main.AppData.ClampMin((leader.level_ * 90 / 100) - 5, 1);
                    int fmax = (leader.level_ * 110 / 100) + 5;

                    // One service instance carries every server call in this mode, both the search
                    // and the batched detail download.
                    system.KairoService service = system.KairoService.GetInstance();

                    // These are the columns the scoring and filter loops below read from each
                    // search hit. The d0 and d1 binaries are not requested here. They are fetched
                    // later, only for the helpers that are picked.
                    String field = "friendid, number, chara_id, v0, field, plane_id, bullets, fv";
                    // The filter keeps records with the same pid, a ban value equal to this
                    // player's own flag, is_alive 1 and reg_friend 1, and with upload codes equal
                    // to this client's character code and plane code 3. The same filter string is
                    // built again in the lobby and arena searches.
                    String where = "pid=" + kairo.common.cfg.Config.PID + ", ban=" + (service.IsCheater() ? 1 : 0) + ", is_alive=1, reg_friend=1" +
                                ", chara_code=" + data.Character.UPLOAD_CODE +
                                ", plane_code=" + 3;
                    // The search is keyed on the fv column, with the leader's rank and the [vmin,
                    // vmax] window. The remaining arguments are passed as given. Entries of the
                    // result can be null, and every loop below checks for that.
                    bririlin.unity.system.GameDataRecord[] tmp = service.ConnectGameDataSearch(field, where, null, "fv", rank, vmin, vmax, "30,30", 0);
                    // The shuffle runs before scoring so that ties in the later sort come out in
                    // random order instead of server order.
                    for (int i = 0; i < tmp.Length; i++) main.Util.ArrayChange(tmp, i, main.Util.Random(tmp.Length));

                    // These are the role counts for the first three team slots. The scoring loop
                    // reads them and gives the +100 bonus only when a count is still 0.
                    int torou = 0;
                    int reger = 0;
                    // Counts the front-line and support roles already in the first three slots. A
                    // type outside both groups counts toward both. A zero count in either role
                    // later gives a +100 bonus to helpers that would fill it.
                    for (int i = 0; i < 3; i++) {
                        // Empty slots and slots without a plane are skipped, so a team with fewer
                        // than three pilots can leave either count at 0 and make that role bonus
                        // available.
                        if (apdat_.battleTeam_[i] == null) continue;
                        game.Airplane plane = apdat_.battleTeam_[i].plane_;
                        if (plane == null) continue;
                        int type = plane.GetData().type_;
                        if (type == 0) {
                            torou++;
                        } else if (type == 1 || type == 2 || type == 4) {
                            reger++;
                        } else {
                            torou++;
                            reger++;
                        }
                    }
                    // look holds one score per search hit, at the same index as in tmp. The sort
                    // swaps both arrays together to keep the pairing. A null hit keeps the default
                    // score 0.
                    int[] look = new int[tmp.Length];
                    for (int i = 0; i < tmp.Length; i++) {
                        if (tmp[i] == null) continue;
                        look[i] = 0;
                        // Helpers last used in the current area get a +50 bonus.
                        if (area_.id_ == tmp[i].GetValue("field")) look[i] += 50;
                        // plane_id is used directly as an index into apdat_.airplaneData_ to
                        // classify the helper's plane. Example: a helper in the current area whose
                        // plane fills a missing front-line role scores 50 + 100 = 150 before the
                        // bullet scaling.
                        int planeId = (int)tmp[i].GetValue("plane_id");
                        data.AirplaneData airData = apdat_.airplaneData_[planeId];
                        // A helper whose plane is not type 1, 2 or 4 can fill the missing
                        // front-line role.
                        if (torou == 0 && airData.type_ != 1 && airData.type_ != 2 && airData.type_ != 4) look[i] += 100;
                        // A helper whose plane is not type 0 can fill the missing support role.
                        if (reger == 0 && airData.type_ != 0) look[i] += 100;
                        int bullets = (int)tmp[i].GetValue("bullets");
                        if (bullets == 0) {
                            // A score of -1 sorts below every helper that has ammunition, because
                            // all other scores are 0 or more. The selection loop also skips these
                            // records by their bullet count.
                            look[i] = -1;
                        }
                        else {
                            // The score is scaled by an easing curve over the bullet count.
                            // Helpers with few bullets keep only part of their field and role
                            // bonus.
                            look[i] = look[i] * bririlin.unity.graph.Graph.Easing(0, 100, 5, bullets, 0) / 100;
                        }
                    }
                    // バブルソート
                    for (int c = 0; c < look.Length - 1; c++) {
                        // This is a descending bubble sort. The strict < comparison leaves equal
                        // scores in their shuffled order. Example: scores [0, 150, 150, -1] become
                        // [150, 150, 0, -1], and the two 150 entries keep their relative order.
                        for (int i = look.Length - 1; i > c; i--) {
                            if (look[i - 1] < look[i]) {
                                main.Util.ArrayChange(look, i - 1, i);
                                main.Util.ArrayChange(tmp, i - 1, i);
                            }
                        }
                    }

                    // The player's own friend id, parsed to an int, is compared against each
                    // record's friend id so the player's own uploads are never hired.
                    int myFriendId = JInteger.ParseInt(service.GetFriendId());
                    Vector set = new Vector();
                    // The walk follows sorted order and stops once getMax helpers are picked or
                    // the hits run out. A skipped record does not use up a place, so lower-scored
                    // hits can still fill the five.
                    for (int i = 0; i < tmp.Length && set.Size() < getMax; i++) {
                        bririlin.unity.system.GameDataRecord d0 = tmp[i];
                        if (d0 == null) continue;
                        int friendId = d0.GetFriendId();
                        int number = d0.GetNumber();
                        int characterId = (int)d0.GetValue("chara_id");
                        int bullets = (int)tmp[i].GetValue("bullets");
                        // Skips the player's own uploads, helpers already registered, and helpers
                        // that are out of ammunition.
                        if (friendId == myFriendId) continue;						// 自分と一致
                        if (apdat_.CheckMercenaryFriend(friendId, number, characterId)) continue;	// 登録済み
                        if (bullets <= 0) continue;							// 弾切れは除外
                        set.AddElement(d0);
                    }
                    // For each picked hit a new record keyed by friend id and number is built. It
                    // asks for the d0 character binary, the d1 plane binary, country, the owner's
                    // name and chara_id, so one batched call downloads every helper.
                    bririlin.unity.system.GameDataRecord[] fr = new bririlin.unity.system.GameDataRecord[set.Size()];
                    for (int i = 0; i < set.Size(); i++) {
                        bririlin.unity.system.GameDataRecord ds = (bririlin.unity.system.GameDataRecord)set.ElementAt(i);
                        bririlin.unity.system.GameDataRecord dg = new bririlin.unity.system.GameDataRecord(ds.GetFriendId(), ds.GetNumber(), true);
                        dg.Add("d0");
                        dg.Add("d1");
                        dg.Add("country");
                        dg.Add("t_user.name");
                        dg.Add("chara_id");
                        fr[i] = dg;
                    }
                    // The returned array replaces fr. Each entry is then checked with Exist,
                    // because a record can disappear between the search and this download.
                    fr = service.ConnectGameData(fr);
                    for (int i = 0; i < fr.Length; i++) {
                        bririlin.unity.system.GameDataRecord uploadGameData = fr[i];
                        // A record missing on the server is skipped. A deserialization failure
                        // discards only that one helper and not the whole list.
                        if (!uploadGameData.Exist()) continue;
                        // Character and plane data are read in two separate try blocks, each with
                        // its own stream, so the finally blocks close each stream whether
                        // deserializing succeeds or fails.
                        data.Character npc = null;
                        ByteArrayInputStream input = null;
                        try {
                            input = new ByteArrayInputStream(uploadGameData.GetData("d0"));	//ダウンロードバイナリデータ

                            // A Character built with id -1, reset by NewGame and set to type_ 2 is
                            // the construction used for every downloaded pilot in this file.
                            // DeserializeUpload then overwrites the uploaded fields.
                            npc = new data.Character(-1);
                            npc.NewGame();
                            npc.type_ = 2;

                            npc.DeserializeUpload(input, null);			// キャラクター設定
                            // The belong fields tie the NPC to its source record. They are read
                            // later to test CheckMercenaryFriend, to pay helper fees and to fetch
                            // the consort's friend count.
                            npc.belongTeamId_ = uploadGameData.GetFriendId();
                            npc.belongNumber_ = uploadGameData.GetNumber();
                            npc.belongTeam_ = uploadGameData.GetString("t_user.name");
                            npc.belongCharaId_ = (int)uploadGameData.GetValue("chara_id");
                        }
                        catch (Exception e) {
                            if (kairo.common.cfg.Config.DEBUG) bririlin.unity.util.Log.Info(e);
                            npc = null;
                            // The continue skips the plane step for this helper. C# still runs the
                            // finally block before the loop moves on, so the d0 stream is closed.
                            continue;
                        }
                        finally {
                            if (input != null) input.Close();
                            input = null;
                        }

                        // npc is always non-null here, because a failed character read has already
                        // continued. A failed plane read sets it to null, so that helper is
                        // dropped even though its character data was valid.
                        if (npc != null) {
                            try {
                                input = new ByteArrayInputStream(uploadGameData.GetData("d1"));	//ダウンロードバイナリデータ
                                game.Airplane airplane = new game.Airplane();

                                airplane.DeserializeUpload(input);			// 機体設定
                                // Magazines are refilled and durability is set to max, so a
                                // downloaded plane always starts a battle fully supplied.
                                airplane.AdjustAllMagazines();
                                airplane.durability_ = airplane.GetDurabilityMax(true);
                                npc.plane_ = airplane;
                            }
                            catch (Exception e) {
                                if (kairo.common.cfg.Config.DEBUG) bririlin.unity.util.Log.Info(e);
                                npc = null;
                            }
                            finally {
                                if (input != null) input.Close();
                                input = null;
                            }
                        }

                        if (npc != null) list.AddElement(npc);
                    }
                    // Pads the hired list so its total reaches the next value of the form 3k−1,
                    // never less than 5. With 0 hires, (0+3)/3*3−1 = 2, which is raised to 5, so 5
                    // consort NPCs are added. With 4 hires, (7/3)*3−1 = 5, so 1 is added. With 6
                    // hires, (9/3)*3−1 = 8, so 2 are added.
                    int more = ((list.Size() + 3) / 3) * 3 - 1;
                    // Hire counts 0, 1 and 2 all give 2 and are raised to 5. Since at most getMax
                    // (5) helpers are hired, the total target here is always 5. Example: 2 hires
                    // give more = 5 - 2 = 3 consort NPCs, and 5 hires give none.
                    if (more <= 2) more += 3;
                    more -= list.Size();

                    Vector consort = new Vector();
                    if (more > 0) {
                        // Consort NPCs are requested inside the leader-level window fmin to fmax.
                        // Each one gets a default plane before it is appended, so every returned
                        // entry has a plane_.
                        consort = GetConsortNpcList(more, fmin, fmax);
                        for (int i = 0; i < consort.Size(); ++i) {
                            data.Character npc = (data.Character)consort.ElementAt(i);
                            npc.plane_ = npc.MakeDefaultAirplane(true);
                            list.AddElement(npc);
                        }
                    }

                    // The array keeps the Vector's order, hired helpers first and consort NPCs
                    // last, and is published through thResult_ for the form to read after the
                    // state changes.
                    data.Character[] cr = new data.Character[list.Size()];
                    for (int i = 0; i < list.Size(); i++) {
                        cr[i] = (data.Character)list.ElementAt(i);
                    }
                    thResult_ = cr;

                    // Pads the whole request to at least 500 ms so the waiting screen is shown for
                    // a steady minimum time.
                    long sleep = 500 - (JSystem.CurrentTimeMillis() - time);
                    if (sleep > 0) {
                        JThread.Sleep(sleep);
                    }
                }
                // 探索準備
                else if (thMode_ == 1) {
                    // This is the start time for the 500 ms padding at the end of the preparation
                    // mode. Every server call below, arena entry, pupil upload and image loading
                    // included, counts toward it.
                    long time = JSystem.CurrentTimeMillis();
                    system.KairoService service = system.KairoService.GetInstance();

                    // Only a new arena challenge checks the opponent's defence time. A revenge
                    // match, which has arenaLog_ set, skips this check and the later write of the
                    // defended time.
                    if (type_ == TYPE_ARENA_PLAN && arenaLog_ == null) {
                        bririlin.unity.system.GameDataRecord gd = new bririlin.unity.system.GameDataRecord(arenaTeam_.friendId_, 0, true);
                        gd.Add("defensed");
                        // The return value is not used here. gd itself is read on the next line,
                        // so the downloaded defended value must be stored on the record passed in.
                        service.ConnectGameData("t_gamedata_arena", gd);
                        // The server stores the last-defended time in seconds, and it is converted
                        // to ms here. If the opponent defended within the last 3 hours (10,800,000
                        // ms), the battle is refused.
                        arenaTeam_.defensed_ = gd.GetValue("defensed") * 1000;
                        if (!cfg.MyConfig.ARENA_DEFENSE_DISABLE &&
                            arenaTeam_.defensed_ > bririlin.unity.util.ClockTime.GetTime() - 3 * 60 * 60 * 1000) {
                            // The UserException goes to the outer catch and ends preparation in
                            // state 3. The team name, the arena upload, the field and the images
                            // are then left untouched.
                            throw new UserException(LT("相手が他のチームと対戦中です"));
                        }
                    }
                    // GetTeamName with null gives the team name that is compared with the saved
                    // copy. Mode 3 writes that same saved slot after registering, so both paths
                    // keep the slot matching the last name sent.
                    String teamName = apdat_.GetTeamName(null);
                    // The friend-server name is re-registered only when the team name differs from
                    // the value saved last time. The save then records the new name so the next
                    // run skips this step.
                    if (teamName != null && teamName != (String)apdat_.sysSave_.strs[10]) {
                        system.friend.MyFriend my = system.friend.MyFriend.GetInstance();
                        my.CgiRegistFriend(teamName, -1);
                        my.friSave_.strs[0] = bririlin.unity.util.SecureString.ValueOf(teamName);
                        apdat_.sysSave_.strs[10] = (bririlin.unity.util.SecureString)teamName;
                        service.Save();
                    }

                    // npcs stays empty unless a lobby co-op target is downloaded below. It later
                    // feeds battleTeam_ from slot 2 onward and the plane list used for shape
                    // loading.
                    data.Character[] npcs = new data.Character[0];
                    if (type_ == TYPE_LOBBY) {
                        int challengeMode = -1;
                        game.LobbyPlayer target = null;
                        // thArgument_, when set, is expected as an object array holding an int
                        // challenge mode and a LobbyPlayer target. Without it challengeMode stays
                        // -1, target stays null, and the co-op download below is skipped.
                        if (thArgument_ != null) {
                            object[] obj = (object[])thArgument_;
                            challengeMode = (int)obj[0];
                            target = (game.LobbyPlayer)obj[1];
                        }
                        String field = "friendid, rank, s_info, t_user.name";
                        String where = "pid=" + kairo.common.cfg.Config.PID + ", ban=" + (service.IsCheater() ? 1 : 0) + ", is_alive=1, reg_friend=1" +
                                    ", chara_code=" + data.Character.UPLOAD_CODE +
                                    ", plane_code=" + 3;
                        // The stage number is passed as the key value and as both window ends, so
                        // only records uploaded for exactly this stage are returned.
                        int area = stage_.stageNo_;
                        int num = 3;
                        // Asks for num+2 rows so that, after the player and the target are
                        // filtered out, enough remain to still form num pairs.
                        bririlin.unity.system.GameDataRecord[] tmp = service.ConnectGameDataSearch("t_gamedata_chal", field, where, null, "stage", area, area, area, (num + 2).ToString(), 0);

                        // 自分以外は出力対象なので、ランダムに取得を行う
                        List<bririlin.unity.system.GameDataRecord> others = new List<bririlin.unity.system.GameDataRecord>();
                        for (int i = 0; i < tmp.Length; ++i) {
                            bririlin.unity.system.GameDataRecord d = tmp[i];
                            // Excludes the player and the chosen co-op target so neither one shows
                            // up as an opponent.
                            if (d.GetFriendId() == service.GetFriendIdInt() || (target != null && d.GetFriendId() == target.friendId_)) {
                                continue;
                            }
                            others.Add(d);
                        }
                        List<bririlin.unity.system.GameDataRecord> gds = new List<bririlin.unity.system.GameDataRecord>();
                        // Opponents are drawn two at a time without replacement. Each pair becomes
                        // one challenge team, so drawing stops as soon as fewer than two
                        // candidates remain. At most num pairs are drawn.
                        while (num > 0 && 2 <= others.Count) {
                            --num;
                            int rnd = main.Util.Random(others.Count);
                            gds.Add(others[rnd]);
                            others.RemoveAt(rnd);
                            rnd = main.Util.Random(others.Count);
                            gds.Add(others[rnd]);
                            others.RemoveAt(rnd);
                        }

                        // Only the drawn records get d0 added, so the batched download fetches
                        // team binaries just for opponents that were actually chosen.
                        bririlin.unity.system.GameDataRecord[] gdsarray = gds.ToArray();
                        for (int i = 0; i < gdsarray.Length; ++i)
                            gdsarray[i].Add("d0");
                        gdsarray = service.ConnectGameData("t_gamedata_chal", gdsarray);

                        List<data.Character[]> foes = new List<data.Character[]>();
                        for (int x = 0; x < gdsarray.Length; x++) {
                            String friendId = gdsarray[x].GetString("friendid");
                            String name = gdsarray[x].GetString("t_user.name");
                            byte[] bin = gdsarray[x].GetData("d0");
                            // A record without d0 is skipped without taking a slot in foes, so the
                            // pairing below forms pairs from the records that remain, in order.
                            if (bin == null) continue;
                            ByteArrayInputStream input = new ByteArrayInputStream(bin);
                            // This loop has no per-record catch, unlike the helper download. A
                            // rejected count or a failed deserialize here ends the whole
                            // preparation in state 3.
                            int len = ReadUploadCount(input);
                            data.Character[] charaArray = new data.Character[len];
                            for (int i = 0; i < charaArray.Length; i++) {
                                data.Character npc = new data.Character(-1);
                                npc.NewGame();
                                npc.type_ = 2;
                                npc.DeserializeUpload(input, null);			// キャラクター設定
                                // friendid comes back as a string and is parsed to long. A
                                // non-numeric value throws and ends the mode.
                                npc.belongTeamId_ = long.Parse(friendId);
                                npc.belongNumber_ = 0;
                                npc.belongTeam_ = name;
                                npc.teamRank_ = gdsarray[x].GetInteger("rank");

                                game.Airplane airplane = new game.Airplane();
                                airplane.DeserializeUpload(input);			// 機体設定
                                airplane.AdjustAllMagazines();
                                airplane.durability_ = airplane.GetDurabilityMax(true);
                                npc.plane_ = airplane;
                                charaArray[i] = npc;
                            }
                            input.Close();

                            foes.Add(charaArray);
                        }
                        // Records are consumed in pairs to build each four-slot challenge team.
                        // The first record of a pair fills slots from 0 and the second fills slots
                        // from 2, so each uploaded team is assumed to hold at most two pilots. An
                        // odd leftover record is dropped by the integer division.
                        apdat_.challengeOtherTeams_ = new data.Character[foes.Count / 2][];
                        for (int i = 0; i < apdat_.challengeOtherTeams_.Length; i++) {
                            apdat_.challengeOtherTeams_[i] = new data.Character[4];
                            for (int j = 0; j < foes[i * 2].Length; j++) {
                                apdat_.challengeOtherTeams_[i][j] = foes[i * 2][j];
                            }
                            for (int j = 0; j < foes[i * 2 + 1].Length; j++) {
                                apdat_.challengeOtherTeams_[i][2 + j] = foes[i * 2 + 1][j];
                            }
                        }

                        if (target != null) {
                            // 対象のチーム編成を取得する
                            byte[] d0 = null;
                            // In mode 1 the target's signal state is read first. Only a target
                            // still waiting in state 1 is moved to state 2 and bound to this
                            // player through "coop". Any other state just downloads its team.
                            if (challengeMode == 1) {
                                // The first request only reads signal_state. The second request
                                // both downloads d0 and, when needed, writes the new state, so the
                                // handshake change is sent together with the team download.
                                bririlin.unity.system.GameDataRecord q = new bririlin.unity.system.GameDataRecord(target.friendId_, target.number_, true);
                                q.Add("signal_state");
                                q = service.ConnectGameData("t_gamedata_chal", q);
                                int signal = q.GetInteger("signal_state");
                                q = new bririlin.unity.system.GameDataRecord(target.friendId_, target.number_, true);
                                q.Add("d0");
                                // A signal state of 1 is changed to 2 and coop is set to this
                                // player's friend id in the same request. Any other state leaves
                                // the target's record unchanged.
                                if (signal == 1) {
                                    q.Add("signal_state", 2);
                                    q.Add("coop", service.GetFriendIdInt());
                                }
                                q = service.ConnectGameData("t_gamedata_chal", q);
                                d0 = q.GetData("d0");
                            } else {
                                // 対戦相手から降りてきたコンビ情報をチェック
                                tmp = new bririlin.unity.system.GameDataRecord[2];
                                tmp[0] = new bririlin.unity.system.GameDataRecord(target.friendId_, target.number_, true);
                                tmp[0].Add("d0");
                                tmp[1] = new bririlin.unity.system.GameDataRecord(service.GetFriendIdInt(), 0, true);
                                tmp[1].Add("signal_state", 0);
                                tmp = service.ConnectGameData("t_gamedata_chal", tmp);
                                d0 = tmp[0].GetData("d0");
                            }
                            // The co-op target is recorded before its team is parsed. A parse
                            // failure still leaves the target set.
                            apdat_.challengeCoop_ = target;
                            ByteArrayInputStream input = new ByteArrayInputStream(d0);
                            int len = ReadUploadCount(input);
                            npcs = new data.Character[len];
                            for (int i = 0; i < npcs.Length; i++) {
                                data.Character npc = new data.Character(-1);
                                npc.NewGame();
                                npc.type_ = 2;
                                npc.DeserializeUpload(input, null);			// キャラクター設定
                                // Target pilots take their belong fields from the LobbyPlayer
                                // instead of the record, with belongNumber_ set to the target's
                                // number.
                                npc.belongTeamId_ = target.friendId_;
                                npc.belongNumber_ = target.number_;
                                npc.belongTeam_ = target.teamName_;

                                game.Airplane airplane = new game.Airplane();
                                airplane.DeserializeUpload(input);			// 機体設定
                                airplane.AdjustAllMagazines();
                                airplane.durability_ = airplane.GetDurabilityMax(true);
                                npc.plane_ = airplane;
                                npcs[i] = npc;
                            }
                            input.Close();
                        }
                    }

                    // Automatic arena entry applies only when flag bit 48 is clear, the auto-entry
                    // flag is still 0, and rank slot 24 is at least 15.
                    bool autoEntry = !apdat_.Check(1L << 48) && (int)apdat_.save_.ints[165] == 0 && (int)apdat_.save_.ints[24] >= 15;
                    // The arena team is uploaded for an arena plan, or when flag bit 48 is set and
                    // ints[162] is still 0, or on automatic entry. Otherwise the whole upload
                    // block is skipped.
                    if (type_ == TYPE_ARENA_PLAN || (apdat_.Check(1L << 48) && (int)apdat_.save_.ints[162] == 0) || autoEntry) {
                        // 古いログはクリアする
                        if (!autoEntry && (int)apdat_.save_.ints[162] == 0) {
                            service.ConnectArenaLogClear();
                        }

                        // 最新チーム編成をアリーナログに格納
                        bririlin.unity.system.GameDataRecord gd = new bririlin.unity.system.GameDataRecord(service.GetFriendIdInt(), 0, true);
                        List<data.Character> pilots = new List<data.Character>();
                        for (int i = 0; i < apdat_.battleTeam_.Length; i++) {
                            if (apdat_.battleTeam_[i] == null || apdat_.battleTeam_[i].plane_ == null) continue;
                            // Only pilots in state_ 2 that have a plane are uploaded. A team with
                            // none gives a members value of 0 and a d0 holding only a zero count.
                            if (apdat_.battleTeam_[i].state_ == 2) {
                                // The leader is inserted first because readers treat pilot 0 as
                                // the team's leader, for example by giving it type 3.
                                if (apdat_.battleTeam_[i] == apdat_.GetLeader()) {
                                    pilots.Insert(0, apdat_.battleTeam_[i]);
                                } else {
                                    pilots.Add(apdat_.battleTeam_[i]);
                                }
                            }
                        }

                        // Only pilots in state 2 are uploaded.
                        String teamInfo = game.ArenaLog.MakeInfo(apdat_.GetTeamName(null), (int)apdat_.save_.ints[24], apdat_.GetArenaScore(), pilots.ToArray());
                        gd.Add("s_info", teamInfo);
                        gd.Add("rank", (int)apdat_.save_.ints[24]);
                        gd.Add("members", pilots.Count);
                        gd.Add("chara_code", data.Character.UPLOAD_CODE);
                        gd.Add("plane_code", 3);
                        gd.Add("is_alive", 1);
                        if (service.IsCheater()) gd.Add("ban", 1);
                        // v0 is sent only on automatic entry or on the first manual entry. Later
                        // arena-plan uploads leave the server score as it is, because the column
                        // is not included.
                        if (autoEntry) {
                            // On automatic entry the starting arena score is derived from the rank
                            // instead of the player's current score.
                            gd.Add("v0", apdat_.GetArenaScoreFromRank((int)apdat_.save_.ints[24]));
                        } else if ((int)apdat_.save_.ints[162] == 0) {
                            gd.Add("v0", apdat_.GetArenaScore());
                        }
                        {
                            // Upload format: an int pilot count, then, for each pilot, the
                            // character block followed by its plane block. ReadUploadCount and the
                            // readers below depend on exactly this order.
                            ByteArrayOutputStream output = new ByteArrayOutputStream();
                            bririlin.unity.util.StreamUtil.WriteInt(output, pilots.Count);
                            for (int i = 0; i < pilots.Count; ++i) {
                                ((data.Character)pilots[i]).SerializeUpload(output);
                                ((data.Character)pilots[i]).plane_.SerializeUpload(output);
                            }
                            gd.Add("d0", output.ToByteArray());
                        }
                        // The table name is given, so this write goes to the arena table and not
                        // the default table used for helper records.
                        service.ConnectGameData("t_gamedata_arena", gd);
                        // These save flags mark the entry as done so the next preparation does not
                        // upload it again.
                        if (autoEntry) {
                            apdat_.save_.ints[165] = 1;
                        } else {
                            apdat_.save_.ints[162] = 1;
                        }
                    }

                    // Event placement runs only outside quests, on stages whose area_ is 61.
                    if (quest_ == null && stage_ != null && stage_.area_ == 61) {
                        // 救出クエスト
                        int target = 0;
                        for (int i = 0; i < stage_.mapEvents_.Length; i++) {
                            data.MapEventData eve = stage_.mapEvents_[i];
                            if (eve.type_ == 2 && eve.state_ != 2) {
                                target++;
                            }
                        }
                        // クエスト状況をチェック
                        int eventCount = 1 + main.Util.Random(2);
                        if (eventCount < target) eventCount = target;
                        for (int c = 0; c < eventCount - target; c++) {
                            // 繰り返している内に対象がなくなることもあるので、ここでも再度チェックを行う
                            data.MapEventData event_ = null;
                            // Each pass takes the last type-2 event in state 2. Placing it changes
                            // its state to 0 or 1, so the next pass finds a different one, and the
                            // loop breaks when none remain.
                            for (int i = 0; i < stage_.mapEvents_.Length; i++) {
                                data.MapEventData eve = stage_.mapEvents_[i];
                                if (eve.type_ == 2 && eve.state_ == 2) {
                                    event_ = eve;
                                }
                            }
                            if (event_ == null) break;
                            // 元のエリアから、配置候補地をチェックする
                            List<int[]> emptys = new List<int[]>();
                            int weight = 0;
                            for (int y = 0; y < stage_.mapchips_.Length; y++) {
                                for (int x = 0; x < stage_.mapchips_[y].Length; x++) {
                                    int[] chip = stage_.mapchips_[y][x];
                                    // chip[2] holds 100 + event id as a placement marker. The
                                    // event's old marker is cleared before a new spot is chosen,
                                    // so it is never placed twice.
                                    if (chip[2] == 100 + event_.id_) {	// 配置対象消去
                                        chip[2] = -1;
                                    }
                                    // Chips whose second value is -1 never take an event, although
                                    // their old marker for this event is still cleared above.
                                    if (chip[1] == -1) continue;
                                    // 通常のフィールドチップのみ設置可能とする
                                    int field = chip[2];
                                    // Only plain field chips (−1, 4, 5, 6) without a dropped item
                                    // on them can take an event.
                                    if (field == -1 || field == 4 || field == 6 || field == 5) {
                                        bool occupied = false;
                                        for (int v = 0; v < stage_.fieldDropItems_.Size(); v++) {
                                            game.DataPack drop = (game.DataPack)stage_.fieldDropItems_.ElementAt(v);
                                            // Drop items store their chip position in opt_[1] (x)
                                            // and opt_[2] (y). A match blocks the chip for
                                            // placement.
                                            if (drop.opt_[1] == x && drop.opt_[2] == y) {
                                                occupied = true;
                                                break;
                                            }
                                        }
                                        if (occupied) continue;
                                        int chipWeight = 1;
                                        // Unseen chips weigh 100 against 1 for seen ones, so
                                        // events strongly tend to land in unexplored space.
                                        if (stage_.visibleMapChips_[y][x] == 0)
                                            chipWeight = 100;
                                        // Each candidate is kept as x, y and its weight. The pick
                                        // below reads the weight back from index 2 and the
                                        // position from indices 0 and 1.
                                        emptys.Add(new int[] { x, y, chipWeight });
                                        weight += chipWeight;
                                    }
                                }
                            }
                            if (weight > 0) {
                                // Weighted pick. With weights 1 and 100 (a total of 101), random 0
                                // picks the first chip and random 1 to 100 picks the second.
                                int random = main.Util.Random(weight);
                                weight = 0;
                                for (int i = 0; i < emptys.Count; i++) {
                                    // Weights are summed again in the same order, so the first
                                    // chip whose running total passes the random value is picked.
                                    // This follows the same order in which the total was built.
                                    weight += emptys[i][2];
                                    if (random < weight) {
                                        int[] emp = (int[])emptys[i];
                                        int[] cip = stage_.mapchips_[emp[1]][emp[0]];
                                        cip[2] = 100 + event_.id_;
                                        // An event placed on an unseen chip gets state 0, and one
                                        // placed on a seen chip gets state 1.
                                        if (emp[2] >= 100) event_.ChangeState(0);
                                        else event_.ChangeState(1);
                                        break;
                                    }
                                }
                            }
                        }
                        // The map is rebuilt only when placement was attempted.
                        if (eventCount - target > 0) stage_.ResetMap();
                    }

                    if (type_ == TYPE_ARENA_PLAN) {
                        List<data.AreaData> areaDataList = new List<data.AreaData>();
                        for (int i = 0; i < apdat_.areaData_.Length; i++) {
                            // Arena battles use a random area of type 0 whose state is not 0.
                            if (apdat_.areaData_[i] != null && apdat_.areaData_[i].type_ == 0 && apdat_.areaData_[i].state_ != 0) {
                                areaDataList.Add(apdat_.areaData_[i]);
                            }
                        }
                        data.AreaData target = areaDataList[main.Util.Random(areaDataList.Count)];
                        // フィールドデータを生成する
                        apdat_.field_ = new game.field.Field();
                        // An arena field is built from the chosen area and the stage data of its
                        // first stage. The save slots for area, stage and quest are not written on
                        // this path.
                        apdat_.field_.Init(target, apdat_.stageData_[target.stages_[0]]);
                    } else {
                        // フィールドデータを生成する
                        apdat_.field_ = new game.field.Field();
                        if (quest_ != null) {
                            apdat_.field_.Init(area_, quest_);
                        }
                        else {
                            apdat_.field_.Init(area_, stage_);
                        }
                        // Saves the current area, stage and quest, with −1 meaning none, so a
                        // resumed game can rebuild the field. Slot 29 is reset to −1.
                        apdat_.save_.ints[26] = area_.id_;
                        apdat_.save_.ints[27] = stage_.id_;
                        apdat_.save_.ints[28] = -1;
                        apdat_.save_.ints[29] = -1;
                        if (quest_ != null) apdat_.save_.ints[28] = quest_.id_;
                    }

                    // フィールドで使用される画像種別
                    int RES_STAGE = 0;
                    int RES_CREATURE = 1;
                    int RES_MAX = 2;
                    // 各リソースファイルリスト
                    String[][] fileList = { apdat_.stageImageFiles_, apdat_.creatureImageFiles_ };
                    // 各リソースファイルリストを状況にあわせてロード要否を決める
                    bool[][] loadList = new bool[RES_MAX][];
                    for (int i = 0; i < fileList.Length; i++) {
                        loadList[i] = new bool[fileList[i].Length];
                    }

                    // GetUsingSebList entries of -1 mean no entry and are skipped. Other values
                    // index the stage seb table, whose images are then flagged for loading.
                    int[] seb = apdat_.field_.GetUsingSebList();
                    for (int i = 0; i < seb.Length; i++) {
                        if (seb[i] != -1) {
                            RegistLoadImage(apdat_.resStage_.seb[seb[i]], fileList[RES_STAGE], loadList[RES_STAGE]);
                        }
                    }

                    // 使用機体一覧を取得する
                    Vector list = new Vector();
                    for (int i = 0; i < apdat_.battleTeam_.Length; i++) {
                        data.Character pilot = apdat_.battleTeam_[i];
                        if (pilot == null) continue;
                        if (pilot.plane_ != null) {
                            list.AddElement(pilot.plane_);
                        }
                    }
                    for (int i = 0; i < npcs.Length; i++) {
                        if (npcs[i] != null && npcs[i].plane_ != null) {
                            list.Add(npcs[i].plane_);
                        }
                    }
                    // Every challenge team's planes are added so their shapes are loaded as well.
                    // The loop reads apdat_.challengeOtherTeams_ as it stands, whether or not the
                    // lobby branch above rebuilt it on this run.
                    for (int i = 0; i < apdat_.challengeOtherTeams_.Length; i++) {
                        for (int j = 0; j < apdat_.challengeOtherTeams_[i].Length; j++) {
                            if (apdat_.challengeOtherTeams_[i][j] != null && apdat_.challengeOtherTeams_[i][j].plane_ != null) {
                                list.Add(apdat_.challengeOtherTeams_[i][j].plane_);
                            }
                        }
                    }
                    if (arenaTeam_ != null) {
                        for (int i = 0; i < arenaTeam_.pilots_.Length; ++i) {
                            data.Character pilot = arenaTeam_.pilots_[i];
                            if (pilot != null && pilot.plane_ != null) {
                                list.AddElement(pilot.plane_);
                            }
                        }
                    }

                    // While flag 4 is unset, the supporter's default plane is added so that its
                    // shape is loaded as well.
                    if (!apdat_.Check(4L)) {
                        data.Character supporter = apdat_.characters_[1];
                        list.AddElement(supporter.MakeDefaultAirplane(true));
                    }

                    // フィールドチップ上に配置されている専用機を追加する
                    for (int y = 0; y < apdat_.field_.mapchips_.Length; y++) {
                        for (int x = 0; x < apdat_.field_.mapchips_[y].Length; x++) {
                            game.field.FieldChip chip = apdat_.field_.mapchips_[y][x];
                            // Event ids on field chips carry the same +100 offset, and subtracting
                            // it gives the map event index.
                            if (chip != null && chip.eventId_ >= 100) {
                                data.MapEventData eve = apdat_.mapEventData_[chip.eventId_ - 100];
                                if (eve.state_ != 2 && eve.chara_ != -1) {
                                    data.Character cha = apdat_.characters_[eve.chara_];
                                    if (cha != null && cha.plane_ != null) {
                                        list.AddElement(cha.plane_);
                                    }
                                }
                            }
                        }
                    }

                    // GetShapeIndex on each plane must be a valid index into the shape file list,
                    // because it is used directly to set MachineUseFlg.
                    game.Airplane[] planes = new game.Airplane[list.Size()];
                    for (int i = 0; i < list.Size(); i++) {
                        planes[i] = (game.Airplane)list.ElementAt(i);
                    }
                    // 使用する弾頭情報を取得
                    data.CreatureData[] cres = apdat_.field_.GetUsingCreatureList();
                    // 使用機体種別を取得する
                    bool[] MachineUseFlg = new bool[apdat_.airplaneShapeFiles_.Length];
                    bool[] CreatureUseFlg = new bool[apdat_.creatureShapeFiles_.Length];

                    for (int i = 0; i < planes.Length; i++) {
                        MachineUseFlg[planes[i].GetShapeIndex()] = true;
                    }
                    for (int i = 0; i < cres.Length; i++) {
                        CreatureUseFlg[cres[i].GetShapeIndex()] = true;
                    }

                    // 破棄・追加する機体の選定
                    Vector MachineAddList = new Vector();
                    Vector CreatureAddList = new Vector();
                    // Shapes no longer used are released before missing ones are loaded, which
                    // keeps only the current battle's shapes in memory.
                    for (int s = 0; s < apdat_.airplaneShape_.Length; s++) {
                        if (apdat_.airplaneShape_[s] != null && !MachineUseFlg[s]) { //不要な機体が入っている
                            apdat_.airplaneShape_[s] = null; //削除する
                        }
                        if (apdat_.airplaneShape_[s] == null && MachineUseFlg[s]) { //必要なのに入っていない
                            MachineAddList.AddElement(new JInteger(s)); //追加する
                        }
                    }
                    for (int s = 0; s < apdat_.creatureShape_.Length; s++) {
                        if (apdat_.creatureShape_[s] != null && !CreatureUseFlg[s]) { //不要な弾頭が入っている
                            apdat_.creatureShape_[s] = null; //削除する
                        }
                        if (apdat_.creatureShape_[s] == null && CreatureUseFlg[s]) { //必要なのに入っていない
                            CreatureAddList.AddElement(new JInteger(s)); //追加する
                        }
                    }

                    //機体データ破棄と追加
                    apdat_.LoadShapeData(main.Util.IntegerVectorToIntAry(MachineAddList), main.Util.IntegerVectorToIntAry(CreatureAddList));

                    // Use is called on every creature in play. A creature with a fixed image index
                    // flags that image directly, and one without an index flags the files found
                    // through its seb entry.
                    for (int i = 0; i < cres.Length; i++) {
                        data.CreatureData create = cres[i];
                        create.Use();	// 弾頭設定
                        if (create.image_ != -1) {
                            loadList[RES_CREATURE][create.image_] = true;	// 画像登録
                        }
                        else {
                            RegistLoadImage(create.GetSeb(), fileList[RES_CREATURE], loadList[RES_CREATURE]);
                        }
                    }

                    // Disposing and loading images is posted to the UI thread as one block. The
                    // flags built on this thread are read inside it.
                    IApplication.GetCurrentApp().RunOnUiThread(() => {
                        // All stage and creature images are disposed before loading, so only
                        // images flagged in loadList stay resident.
                        for (int i = apdat_.resStage_.img.Length - 1; i >= 0; i--) {
                            if (apdat_.resStage_.img[i] != null) apdat_.resStage_.img[i].Dispose();
                            apdat_.resStage_.img[i] = null;
                        }
                        for (int i = apdat_.creatureImages_.Length - 1; i >= 0; i--) {
                            if (apdat_.creatureImages_[i] != null) apdat_.creatureImages_[i].Dispose();
                            apdat_.creatureImages_[i] = null;
                        }
                        for (int typei = 0; typei < loadList.Length; typei++) {
                            // 画像の要否を確かめる
                            int count = 0;
                            for (int i = 0; i < loadList[typei].Length; i++) {
                                if (loadList[typei][i]) count++;
                            }
                            // A resource type with nothing flagged skips opening its archive.
                            if (count <= 0) continue;

                            // 画像を読み込みます
                            bririlin.unity.util.JarInflater jar = null;
                            try {
                                if (typei == RES_STAGE) {
                                    // Stage images come from an archive built from RecordStore
                                    // record (1, 4), and creature images from the archive named
                                    // "creature". Each archive is opened only when its type has a
                                    // flagged file.
                                    jar = new bririlin.unity.util.JarInflater(RecordStore.ReadRecord(1, 4));
                                } else if (typei == RES_CREATURE) {
                                    jar = new bririlin.unity.util.JarInflater("creature");
                                }

                                for (int i = 0; i < loadList[typei].Length; i++) {
                                    if (!loadList[typei][i]) continue;
                                    String filename = fileList[typei][i];
                                    if (typei == RES_CREATURE) {
                                        // A creature with an empty file name falls back to the
                                        // default image for that index.
                                        if (StringEx.Length(filename) == 0) filename = apdat_.GetDefaultCreatureImageFile(i);
                                    }
                                    Image image = Image.Load(jar.GetData(filename));
                                    // The sidecar name is the image file name without its
                                    // extension plus ".opt", so each image looks for an
                                    // optimisation file under its own base name.
                                    String optFileName = main.Util.GetFileNameWithoutExtension(filename) + ".opt";
                                    // The .opt sidecar is optional. Images without one load
                                    // unoptimised.
                                    if (jar.Exist(optFileName)) {
                                        image.LoadOptimize(jar.GetData(optFileName));
                                    }

                                    if (typei == RES_STAGE) {
                                        apdat_.resStage_.img[i] = image;
                                    } else if (typei == RES_CREATURE) {
                                        apdat_.creatureImages_[i] = image;
                                    }
                                }
                            } finally {
                                // The archive is closed even when an image fails to load, and jar
                                // is reset for the next resource type.
                                if (jar != null) jar.Close();
                                jar = null;
                            }
                        }
                    }, true);

                    // Co-op partners are registered as characters and placed in battleTeam_ only
                    // outside arena plans. Each partner goes to slot 2 + i, so a two-pilot target
                    // fills slots 2 and 3.
                    if (type_ != TYPE_ARENA_PLAN) {
                        for (int i = 0; i < npcs.Length; i++) {
                            apdat_.AddNewCharacter(npcs[i]);
                            // Partner NPCs occupy the team from slot 2 onward.
                            apdat_.battleTeam_[2 + i] = npcs[i];
                        }

                        // Pupil uploads, helper counters, fee payments, challenge re-upload and
                        // friend counts all run only for non-challenge areas.
                        if (!area_.IsChallenge()) {
                            Vector records = new Vector();
                            service = system.KairoService.GetInstance();
                            // One record per pupil is keyed by pupilNumber_ and asks only for
                            // chara_id. That is enough to tell whether the server slot still holds
                            // the same character.
                            for (int i = 0; i < apdat_.pupilList_.Size(); i++) {
                                data.Character c = (data.Character)apdat_.pupilList_.ElementAt(i);
                                bririlin.unity.system.GameDataRecord g = new bririlin.unity.system.GameDataRecord(c.pupilNumber_, true);
                                g.Add("chara_id");
                                records.AddElement(g);
                            }
                            bririlin.unity.system.GameDataRecord[] r = new bririlin.unity.system.GameDataRecord[records.Size()];
                            for (int i = 0; i < r.Length; i++) r[i] = (bririlin.unity.system.GameDataRecord)records.ElementAt(i);
                            r = service.ConnectGameData(r);
                            // records is emptied and reused as the write batch. Retire and current
                            // updates, the pupil upload, helper increments and fees all go out in
                            // the single call further down.
                            records.RemoveAllElements();
                            for (int i = 0; i < r.Length; i++) {
                                bririlin.unity.system.GameDataRecord g = r[i];
                                if (r[i].Exist()) {
                                    data.Character c = apdat_.GetPupil(r[i].GetNumber());
                                    // If the pupil is gone or the slot now holds a different
                                    // character, its record is retired and its pending gifts are
                                    // zeroed.
                                    if (c == null || c.id_ != r[i].GetValue("chara_id")) {
                                        g.Add("gift_gold", 0);
                                        g.Add("gift_point", 0);
                                        g.Add("gift_medal", 0);
                                        g.Add("is_alive", 0);
                                    }
                                    // Every existing record is marked not current first. The
                                    // active pupil's record is then set back to current 1 below.
                                    g.Add("current", 0);
                                    records.AddElement(g);
                                }
                            }
                            // GetPupil without arguments gives the active pupil. Without one, only
                            // the retire and current updates and the helper entries are sent.
                            data.Character pupil = apdat_.GetPupil();
                            {
                                if (pupil != null) {
                                    // 弾薬数算出のため、機体情報を参照する
                                    game.Airplane plane = null;
                                    // The pupil's own plane is preferred if the pupil is in the
                                    // team. Otherwise the first team member that has a plane is
                                    // used.
                                    for (int i = 0; i < apdat_.battleTeam_.Length; ++i) {
                                        // The loop keeps scanning after a match, so any slot
                                        // holding the pupil sets plane to the pupil's own plane
                                        // before the fallback runs.
                                        if (apdat_.battleTeam_[i] == pupil) plane = pupil.plane_;
                                    }
                                    // The fallback takes the plane of the first non-null team
                                    // member. A member without a plane leaves plane null, and the
                                    // search continues.
                                    for (int i = 0; i < apdat_.battleTeam_.Length && plane == null; ++i) {
                                        if (apdat_.battleTeam_[i] != null) plane = apdat_.battleTeam_[i].plane_;
                                    }
                                    Vector skillData = new Vector();
                                    for (int i = 0; i < pupil.skillLevel_.Length; i++) if (pupil.skillLevel_[i] > 0) skillData.AddElement(new int[] { i, pupil.skillLevel_[i] });
                                    byte[] charaUpload = null;
                                    byte[] planeUpload = null;
                                    {
                                        ByteArrayOutputStream o = null;
                                        try {
                                            o = new ByteArrayOutputStream();
                                            pupil.SerializeUpload(o);		// キャラクター設定
                                            charaUpload = o.ToByteArray();
                                        }
                                        finally {
                                            if (o != null) o.Close();
                                            o = null;
                                        }
                                    }

                                    // bullets is summed from the plane just serialized and sent in
                                    // the bullets column. The helper search in mode 0 scores on
                                    // that column and excludes uploads whose value is 0.
                                    int bullets = 0;
                                    // 機体情報テーブルに格納するデータを追加する
                                    {
                                        ByteArrayOutputStream o = null;
                                        try {
                                            o = new ByteArrayOutputStream();
                                            plane.SerializeUpload(o);
                                            planeUpload = o.ToByteArray();
                                            // The uploaded bullet count is the sum of max uses
                                            // over the parts in slot group 1.
                                            for (int i = 0; i < plane.parts_[1].Length; i++) {
                                                if (plane.parts_[1][i] != null) {
                                                    bullets += plane.parts_[1][i].GetUseMax();	// 弾数
                                                }
                                            }
                                        }
                                        finally {
                                            if (o != null) o.Close();
                                            o = null;
                                        }
                                    }

                                    data.JobData job = pupil.GetJob();
                                    bririlin.unity.system.GameDataRecord log = null;
                                    // The pupil's record is taken from the first batch's results
                                    // by matching number, so the upload goes to the same object
                                    // that may already be queued.
                                    for (int i = 0; i < r.Length; i++) {
                                        if (r[i].GetNumber() == pupil.pupilNumber_) {
                                            log = r[i];
                                            break;
                                        }
                                    }
                                    int rank = pupil.GetHelperRank();
                                    log.Add("v0", pupil.level_);
                                    log.Add("fv", rank);
                                    log.Add("job", pupil.job_);
                                    log.Add("field", area_.id_);
                                    log.Add("mercenary_type", job.GetMercenaryType());
                                    log.Add("mercenary_cost", pupil.GetMercenaryCost());
                                    log.Add("bullets", bullets);
                                    log.Add("chara_code", data.Character.UPLOAD_CODE);
                                    log.Add("plane_code", 3);
                                    log.Add("chara_id", pupil.id_);
                                    log.Add("plane_id", plane.modelId_);
                                    // current 1 overrides the current 0 added earlier when this
                                    // record was queued, because both writes go to the same record
                                    // object.
                                    log.Add("current", 1);
                                    log.Add("s_name", pupil.name_);
                                    log.Add("d0", charaUpload);
                                    log.Add("d1", planeUpload);
                                    log.Add("is_alive", 1);
                                    if (service.IsCheater()) log.Add("ban", 1);

                                    // Avoids sending the pupil's record twice when it is already
                                    // in the batch.
                                    if (!records.Contains(log)) records.AddElement(log);
                                }
                            }

                            // 新規ヘルパーから使用回数を１足すデータを作成する
                            data.Character last = apdat_.battleTeam_[apdat_.battleTeam_.Length - 1];
                            if (last != null && last.plane_ != null && last.belongTeamId_ != -1) {
                                bool already = false;
                                int[] logs = apdat_.GetHelperLog((int)last.belongTeamId_, last.belongNumber_, last.belongCharaId_);
                                if (logs != null && logs[3] == apdat_.GetDate()) already = true;

                                bririlin.unity.system.GameDataRecord log = new bririlin.unity.system.GameDataRecord((int)last.belongTeamId_, last.belongNumber_, true);
                                // These values are server-side increment expressions, not literal
                                // strings.
                                log.Add("helper", "helper+1");
                                log.Add("gift_point", "gift_point+1");
                                // A helper whose owner is on the friend list also adds 5 medals to
                                // the owner's pending gifts, on top of the helper and gift_point
                                // increments.
                                if (apdat_.CheckFriend(last.belongTeamId_)) log.Add("gift_medal", "gift_medal+5");
                                records.AddElement(log);
                            }
                            // 傭兵料を支払う
                            for (int i = 0; i < apdat_.battleTeam_.Length; i++) {
                                data.Character ch = apdat_.battleTeam_[i];
                                if (ch != null && ch.IsMercenary()) {
                                    // Mercenary fees are paid only to helpers who belong to
                                    // friends.
                                    if (!apdat_.CheckFriend(ch.belongTeamId_)) continue;
                                    bririlin.unity.system.GameDataRecord log = new bririlin.unity.system.GameDataRecord((int)ch.belongTeamId_, ch.belongNumber_, true);
                                    log.Add("gift_medal", "gift_medal+5");
                                    records.AddElement(log);
                                }
                            }
                            // Nothing is sent when the batch is empty. Otherwise one call carries
                            // every queued update.
                            if (records.Size() > 0) {
                                r = new bririlin.unity.system.GameDataRecord[records.Size()];
                                for (int i = 0; i < r.Length; i++) r[i] = (bririlin.unity.system.GameDataRecord)records.ElementAt(i);
                                service.ConnectGameData(r);
                            }

                            // The values compared with the saved copies of the last challenge
                            // upload are the high score, the value in ints[24] and the stage id.
                            long score = apdat_.GetHighScore();
                            int rankNumber = (int)apdat_.save_.ints[24];
                            int stage = stage_.id_;
                            if (system.friend.MyFriend.GetInstance().CheckRegistFriend()) {
                                // Challenge data is re-uploaded only when it was never sent or the
                                // score, rank or stage has changed since the last upload.
                                if ((int)apdat_.save_.ints[147] == 0 || (long)apdat_.save_.lngs[28] != score ||
                                    (int)apdat_.save_.ints[146] != rankNumber || (int)apdat_.save_.ints[148] != stage) {
                                    try {
                                        data.Character leader = apdat_.GetLeader();
                                        bririlin.unity.system.GameDataRecord gd = new bririlin.unity.system.GameDataRecord(service.GetFriendIdInt(), 0, true);
                                        // s_info, made from ints[51] and the leader's challenge
                                        // info, is sent only on the first upload. Later uploads
                                        // update only rank, score, stage and the ban flag.
                                        if ((int)apdat_.save_.ints[147] == 0) {
                                            String info = apdat_.save_.ints[51] + "|" + leader.ToChallengeInfo();
                                            gd.Add("s_info", info);
                                        }
                                        gd.Add("rank", rankNumber);
                                        gd.Add("playpoint", score);
                                        gd.Add("advstg", stage);
                                        if (service.IsCheater()) gd.Add("ban", 1);
                                        service.ConnectGameData("t_gamedata_chal", gd);
                                        // The saved copies are updated only after the call
                                        // returns. The empty catch leaves them unchanged, so the
                                        // next preparation tries the upload again.
                                        apdat_.save_.ints[147] = 1;
                                        apdat_.save_.lngs[28] = score;
                                        apdat_.save_.ints[146] = rankNumber;
                                        apdat_.save_.ints[148] = stage;
                                    }
                                    catch (Exception) {
                                    }
                                }
                            }

                            // フレンド数情報を取得する
                            system.friend.MyFriend friend = system.friend.MyFriend.GetInstance();
                            // A value of −1 means the consort's friend count was not fetched
                            // because no helper was used.
                            apdat_.advConsortFriendNum_ = -1;
                            // The player's friend count is always refreshed here, and the
                            // consort's count only when the last slot holds a helper from another
                            // team.
                            apdat_.advMyFriendNum_ = friend.CgiFriendNum(friend.GetFriendID(), false);
                            if (last != null && last.plane_ != null && last.belongTeamId_ != -1) {
                                apdat_.advConsortFriendNum_ = friend.CgiFriendNum(("" + last.belongTeamId_), false);
                            }
                        }
                    }

                    // 外部アリーナデータからエリアを構築する場合
                    if (type_ == TYPE_ARENA_PLAN) {
                        // Only a new challenge records the defended time on the opponent's record
                        // and logs the offence. A revenge instead settles the score stored in
                        // arenaLog_.
                        if (arenaLog_ == null) {
                            // 挑戦する側の場合は、対戦済みフラグを設定する
                            bririlin.unity.system.GameDataRecord gd = new bririlin.unity.system.GameDataRecord(arenaTeam_.friendId_, 0, true);
                            // Stored in seconds, to match the read at the top of this mode.
                            gd.Add("defensed", (int)(bririlin.unity.util.ClockTime.GetTime() / 1000));
                            service.ConnectGameData("t_gamedata_arena", gd);
                            apdat_.AddArenaOffenceLog(arenaTeam_, apdat_.battleTeam_);
                        } else {
                            // A revenge match scores against the stored opponent and adds that
                            // score to the running total.
                            int sc = apdat_.GetArenaResultScore(apdat_.GetArenaScore(), (int)apdat_.save_.ints[161], arenaTeam_.score_, arenaTeam_.pilots_.Length, false);
                            arenaLog_.revengeScore_ = sc;
                            arenaLog_.isRevenge_ = true;
                            arenaLog_.decision_ = true;
                            apdat_.save_.ints[160] += arenaLog_.revengeScore_;
                        }
                        // ローカルデータの保存
                        IApplication.GetCurrentApp().RunOnUiThread(() => {
                            apdat_.SaveGame(false, true);
                        }, true);
                    }

                    long sleep = 500 - (JSystem.CurrentTimeMillis() - time);
                    if (sleep > 0) {
                        JThread.Sleep(sleep);
                    }
                }
                // ガチャ
                else if (thMode_ == 2) {
                    long time = JSystem.CurrentTimeMillis();
                    Vector planeList = new Vector();

                    // order is a copy of list2_. Sorting it leaves list2_ as the form set it.
                    int[] order = new int[list2_.Length];
                    for (int i = 0; i < list2_.Length; i++) order[i] = list2_[i];
                    {
                        for (int c = 0; c < order.Length - 1; c++) {
                            for (int i = order.Length - 1; i > c; i--) {
                                // Ascending sort, so lottery items are built in slot order.
                                if (order[i - 1] > order[i]) main.Util.ArrayChange(order, i - 1, i);
                            }
                        }
                    }


                    Vector tmp_ary3 = new Vector();
                    for (int i = 0; i < order.Length; i++) {
                        int n = order[i];
                        // Each chosen slot index n selects row n of qlist1_. Its fourth value,
                        // compared with 1, is passed as the first flag to MakeLotteryItem.
                        game.DataPack pack = MakeLotteryItem(qlist1_[n][3] == 1, false);
                        // Each prize entry is an object array of the pack, a zeroed int[11] and a
                        // null third element. It is grouped into ary3_ below.
                        int[] ii = new int[11];
                        tmp_ary3.AddElement(new object[] { pack, ii, null });
                        game.Airplane andplane = pack.GetPlane();
                        if (andplane != null) planeList.AddElement(andplane);
                    }
                    game.Airplane[] planes = new game.Airplane[planeList.Size()];
                    for (int i = 0; i < planeList.Size(); i++) {
                        planes[i] = (game.Airplane)planeList.ElementAt(i);
                    }
                    // Prize planes are sent to UpdateAirplaneResource before the groups are
                    // published, so their resources are prepared when the results are shown.
                    apdat_.UpdateAirplaneResource(planes);

                    // ary1_ is reset to an empty Vector, and ary3_ is rebuilt from scratch for
                    // this draw.
                    ary1_ = new Vector();
                    ary3_ = new Vector();

                    // Type 1 lotteries show each prize as its own group, and other types show all
                    // prizes as one group.
                    if (lot_.type_ == 1) {
                        for (int i = 0; i < tmp_ary3.Size(); i++) {
                            Vector _vector = new Vector();
                            _vector.AddElement(tmp_ary3.ElementAt(i));
                            ary3_.AddElement(_vector);
                        }
                    }
                    else {
                        ary3_.AddElement(tmp_ary3);
                    }

                    long sleep = 500 - (JSystem.CurrentTimeMillis() - time);
                    if (sleep > 0) {
                        JThread.Sleep(sleep);
                    }
                }
                // フレンド登録申請
                else if (thMode_ == 3) {
                    system.KairoService service = system.KairoService.GetInstance();
                    system.friend.MyFriend friend = system.friend.MyFriend.GetInstance();

                    // The team name is built from the text the player entered. It is registered
                    // with the value held in the friend save's ints[1].
                    String teamName = apdat_.GetTeamName(text_);
                    friend.CgiRegistFriend(teamName, friend.friSave_.ints[1].Get());
                    friend.SetFriendName(text_);

                    // The saved team name is updated to the one just registered, so the name check
                    // in preparation finds no difference and does not register again.
                    apdat_.sysSave_.strs[10] = (bririlin.unity.util.SecureString)teamName;
                    service.Save();
                }
                // 傭兵申請
                else if (thMode_ == 4) {
                    system.KairoService service = system.KairoService.GetInstance();
                    system.friend.MyFriend friend = system.friend.MyFriend.GetInstance();

                    int myFriendId = JInteger.ParseInt(friend.GetFriendID());

                    // list1_ carries the request. Its second value, limit, picks the ratios that
                    // bound the cost band. The whole array is stored later in recruitRequire_.
                    int level = list1_[0];
                    int limit = list1_[1];

                    long minCost = 0;
                    // Cost bands are rounded down to multiples of 50. With lngs[1] = 12345 and a
                    // ratio of 40, 12345*40/100 = 4938, which becomes 4900. If limit is 0, minCost
                    // stays 0. maxCost is never below 500.
                    if (0 <= limit - 1) minCost = main.AppData.ClampMin((long)apdat_.save_.lngs[1] * MERCENARYREQUIRE_COST_RATIOS[limit - 1] / 100 / 50 * 50, 0L);
                    long maxCost = main.AppData.ClampMin((long)apdat_.save_.lngs[1] * MERCENARYREQUIRE_COST_RATIOS[limit] / 100 / 50 * 50, 500L);
                    long costCent = minCost + (maxCost - minCost) / 2;

                    Vector tmp = new Vector();
                    // Every friend is queried for three slots at once, so a list of 20 friends
                    // sends a batch of 60 records.
                    for (int k = 0; k < friend.friendList_.Size(); k++) {
                        system.friend.ui.Friend fri = (system.friend.ui.Friend)friend.friendList_.ElementAt(k);
                        int friendId = JInteger.ParseInt(fri.friendId_.Get());
                        // Each friend is queried for uploaded slots 0 to 2.
                        for (int j = 0; j < 3; j++) {
                            tmp.AddElement(new bririlin.unity.system.GameDataRecord(friendId, j, true));
                        }
                    }
                    if (tmp.Size() > 0) {
                        bririlin.unity.system.GameDataRecord[] r = new bririlin.unity.system.GameDataRecord[tmp.Size()];
                        for (int i = 0; i < r.Length; i++) {
                            r[i] = (bririlin.unity.system.GameDataRecord)tmp.ElementAt(i);
                            r[i].Add("number");
                            r[i].Add("chara_id");
                            r[i].Add("mercenary_cost");
                            r[i].Add("is_alive");
                        }
                        // A slot that does not exist comes back with Exist false and is dropped
                        // with dead records. Only surviving records are kept for weighting.
                        r = service.ConnectGameData(r);
                        tmp.RemoveAllElements();
                        for (int i = 0; i < r.Length; i++) {
                            if (r[i] == null || !r[i].Exist()) continue;
                            // Only records that exist and have is_alive set to 1 stay candidates.
                            if (r[i].GetValue("is_alive") != 1) continue;
                            tmp.AddElement(r[i]);
                        }
                    }

                    // weights is replaced by the array created inside the block, which is shared
                    // with the local weight. Sorting weight therefore reorders weights too.
                    int[] weights = new int[tmp.Size()];
                    Vector wait = tmp;
                    {
                        // 登録数をかき混ぜる
                        for (int i = 0; i < wait.Size(); i++) {
                            // Shuffle first, so the stable sort below orders equal weights
                            // randomly.
                            main.Util.ArrayChange(wait, i, main.Util.Random(wait.Size()));
                        }
                        // 費用帯に所属する傭兵は抑えることとする
                        int[] weight = weights = new int[wait.Size()];
                        for (int i = 0; i < weight.Length; i++) {
                            bririlin.unity.system.GameDataRecord gd = (bririlin.unity.system.GameDataRecord)wait.ElementAt(i);
                            long cost = gd.GetValue("mercenary_cost");
                            // Weights: 3 inside the cost band, 2 cheaper than the band, 1 above
                            // the band but affordable, and 0 unaffordable. The list is then sorted
                            // by weight in descending order.
                            if (minCost <= cost && cost < maxCost) {
                                weight[i] = 3;
                            }
                            else if (cost < minCost) {
                                weight[i] = 2;
                            }
                            else {
                                // With lngs[1] = 12345 and a band of 4900 to 7400, a cost of 5000
                                // weighs 3, 3000 weighs 2, 10000 weighs 1 and 13000 weighs 0.
                                if ((long)apdat_.save_.lngs[1] < cost) {
                                    weight[i] = 0;
                                }
                                else {
                                    weight[i] = 1;
                                }
                            }
                        }
                        // バブルソート
                        for (int c = 0; c < weight.Length - 1; c++) {
                            for (int i = weight.Length - 1; i > c; i--) {
                                if (weight[i - 1] < weight[i]) {
                                    main.Util.ArrayChange(weight, i - 1, i);
                                    main.Util.ArrayChange(wait, i - 1, i);
                                }
                            }
                        }
                    }

                    // 傭兵の公開数
                    int pmax = bririlin.unity.graph.Graph.Easing(4, 8, 5, (int)apdat_.save_.ints[24] - 1, 0) + main.Util.Random(3);

                    Vector list = new Vector();
                    // Weight-0 records are not filtered out. They are taken only after all higher
                    // weights when fewer candidates exist.
                    for (int i = 0; i < wait.Size() && list.Size() < pmax; i++) {
                        list.AddElement(wait.ElementAt(i));
                    }

                    // 自身と現在の傭兵は除外する
                    for (int i = list.Size() - 1; i >= 0; i--) {
                        bririlin.unity.system.GameDataRecord d0 = (bririlin.unity.system.GameDataRecord)list.ElementAt(i);
                        if ((d0.GetFriendId() == myFriendId) || apdat_.CheckMercenaryFriend(d0.GetFriendId())) list.RemoveElementAt(i);
                    }

                    bririlin.unity.system.GameDataRecord[] d = new bririlin.unity.system.GameDataRecord[list.Size()];
                    for (int i = list.Size() - 1; i >= 0; i--) {
                        d[i] = (bririlin.unity.system.GameDataRecord)list.ElementAt(i);
                        d[i].Add("t_user.name");
                        d[i].Add("d0");
                    }
                    // One batched call downloads the name and d0 for every offered mercenary.
                    // Missing records are skipped when the entries are built.
                    d = service.ConnectGameData(d);
                    Vector res = new Vector();
                    for (int i = 0; i < d.Length; i++) {
                        bririlin.unity.system.GameDataRecord downloadGameData = d[i];
                        if (!downloadGameData.Exist()) continue;
                        // Entry format: long friend id, name, int number, int character id, then
                        // the raw d0 bytes.
                        ByteArrayOutputStream output = new ByteArrayOutputStream();
                        bririlin.unity.util.StreamUtil.WriteLong(output, downloadGameData.GetFriendId());
                        bririlin.unity.util.StreamUtil.WriteString(output, downloadGameData.GetString("t_user.name"));
                        bririlin.unity.util.StreamUtil.WriteInt(output, downloadGameData.GetNumber());
                        bririlin.unity.util.StreamUtil.WriteInt(output, (int)downloadGameData.GetValue("chara_id"));
                        bririlin.unity.util.StreamUtil.Write(output, downloadGameData.GetData("d0"));
                        res.AddElement(output.ToByteArray());
                        output.Close();
                    }

                    // The request values, the entered text, the packed entries and the start time
                    // are stored together in apdat_. The recruitment state is complete only after
                    // this mode succeeds.
                    apdat_.recruitRequire_ = main.Util.ArrayCopy(list1_);
                    apdat_.recruitUser_ = text_;
                    apdat_.recruitEntry_ = new byte[res.Size()][];
                    for (int i = 0; i < res.Size(); ++i) {
                        apdat_.recruitEntry_[i] = (byte[])res.ElementAt(i);
                    }
                    // The recruitment offer stays open for 30 minutes from now.
                    apdat_.recruitTimeMax_ = 30 * 60 * 1000;
                    apdat_.recruitBegin_ = main.AppData.GetTimeMillis();
                }
                // 傭兵追加報酬
                else if (thMode_ == 5) {
                    system.friend.MyFriend friend = system.friend.MyFriend.GetInstance();
                    // 傭兵料金を相手に送信する（スレッド終了後処理）
                    data.Character mercenary = null;
                    int medal = 0;
                    // The character and the medal amount come from the pack on the current page
                    // for recruit forms, and from the character index in list1_ plus value1_ for
                    // expired mercenaries.
                    if (type_ == TYPE_CHARA_RECRUIT) {
                        game.DataPack pack = (game.DataPack)ary1_.ElementAt(page_);
                        mercenary = pack.GetChara();
                        medal = pack.opt_[0];
                    }
                    else if (type_ == TYPE_MERCENARY_EXPIRED) {
                        mercenary = apdat_.characters_[list1_[page_]];
                        medal = value1_;
                    }
                    // Pays only helpers from another team and never the player.
                    if (mercenary.belongTeamId_ != -1 && mercenary.belongTeamId_ != JLong.ParseLong(friend.GetFriendID())) {
                        bool already = false;
                        // already is set when the last mercenary log for this helper carries
                        // today's date.
                        int[] logs = apdat_.GetMercenaryLog((int)mercenary.belongTeamId_, mercenary.belongNumber_, mercenary.belongCharaId_);
                        if (logs != null && logs[3] == apdat_.GetDate()) already = true;

                        bririlin.unity.system.GameDataRecord log = new bririlin.unity.system.GameDataRecord((int)mercenary.belongTeamId_, mercenary.belongNumber_, false);

                        log.Add("mercenary", "mercenary+1");
                        // The gold gift is the mercenary cost divided by 100.
                        log.Add("gift_gold", "gift_gold+" + mercenary.GetMercenaryCost() / 100);

                        // The 300-medal bonus is sent only if no log for this helper is dated
                        // today.
                        if (!already) log.Add("gift_medal", "gift_medal+300");

                        system.KairoService service = system.KairoService.GetInstance();
                        service.ConnectGameData(log);
                    }
                }
                // 機体色変え
                else if (thMode_ == 6) {
                    long time = JSystem.CurrentTimeMillis();
                    game.Airplane prev = new game.Airplane();
                    // A preview plane is built from the edited plane's data with the palette from
                    // PAINTCOLOR row value1_. The column is the preview's own colour pattern
                    // index.
                    prev.Init(airplane_.GetData(), data.AirplaneData.PAINTCOLOR[value1_][prev.GetData().colorPattern_]);
                    // ２秒間はパレット演出する
                    while (JSystem.CurrentTimeMillis() - time < 2000) {
                        JThread.Sleep(10);
                    }
                }
                // フレンド申請
                else if (thMode_ == 7) {
                    long time = JSystem.CurrentTimeMillis();
                    system.friend.MyFriend friend = system.friend.MyFriend.GetInstance();
                    // The friend request goes to the team that owns the displayed character.
                    friend.CgiApplyFriend(chara_.GetBelongTeamId());
                    // １秒間は画面余韻
                    while (JSystem.CurrentTimeMillis() - time < 1000) {
                        JThread.Sleep(10);
                    }
                }
                // 評価の送信
                else if (thMode_ == 8) {
                    long time = JSystem.CurrentTimeMillis();
                    // Characters without an owning team send nothing, but the rating wait below
                    // still runs.
                    if (chara_.belongTeamId_ != -1) {
                        // The rating picks the counter column, so a rating of 3 sends es3+1
                        // together with gift_point+2.
                        String statLogName = "es" + value1_;
                        int point = 0;
                        // Rating 2 gives 1 point, 3 and above give 2 points, and lower ratings
                        // give none.
                        if (value1_ == 2) point = 1;
                        else if (value1_ >= 3) point = 2;
                        bririlin.unity.system.GameDataRecord d = new bririlin.unity.system.GameDataRecord((int)chara_.belongTeamId_, chara_.belongNumber_, true);
                        d.Add(statLogName, statLogName + "+1");
                        if (point > 0) d.Add("gift_point", "gift_point+" + point);
                        system.KairoService service = system.KairoService.GetInstance();
                        service.ConnectGameData(d);
                    }
                    // 選択した評価によって待ち時間を変更する
                    long base_wait = 500;
                    // Rating 2 waits 1500 ms, rating 3 waits 3000 ms, and every other rating waits
                    // 500 ms, all counted from the start of the mode.
                    if (value1_ == 2) base_wait = 1500;
                    if (value1_ == 3) base_wait = 3000;
                    while (JSystem.CurrentTimeMillis() - time < base_wait) {
                        JThread.Sleep(10);
                    }
                }
                // ハイスコア登録（タイムアタック）
                else if (thMode_ == 9) {
                    system.KairoService service = system.KairoService.GetInstance();
                    int cheater = 0;
                    // The first score argument is "1" when the player is not flagged as a cheater
                    // and "0" when flagged.
                    if (!service.IsCheater()) cheater++;
                    // The score comes from valueL1_ as a string, and the last two arguments are
                    // fixed at "0". The call's result is published through thResult_.
                    thResult_ = service.ConnectRegistScore(cheater.ToString(), JString.ValueOf(valueL1_), "0", "0");
                }
                // コンビ情報
                else if (thMode_ == 14 || thMode_ == 15) {
                    long time = JSystem.CurrentTimeMillis();
                    // Mode 14 first uploads the first two team slots as this player's challenge
                    // record. Both modes then fetch the lobby list.
                    if (thMode_ == 14) {
                        system.KairoService service = system.KairoService.GetInstance();
                        bririlin.unity.system.GameDataRecord gd = new bririlin.unity.system.GameDataRecord(service.GetFriendIdInt(), 0, true);
                        List<data.Character> pilots = new List<data.Character>();
                        for (int i = 0; i < 2; i++) {
                            data.Character ch = apdat_.battleTeam_[i];
                            if (ch != null && ch.plane_ != null) {
                                pilots.Add(ch);
                            }
                        }
                        // s_info starts with ints[51], and each pilot's challenge info is appended
                        // after a "|" separator, so two pilots give three fields.
                        String s = "" + apdat_.save_.ints[51];
                        for (int i = 0; i < pilots.Count; i++) {
                            s = s + "|" + pilots[i].ToChallengeInfo();
                        }
                        gd.Add("s_info", s);
                        gd.Add("rank", (int)apdat_.save_.ints[24]);
                        gd.Add("playpoint", apdat_.GetHighScore());
                        gd.Add("advstg", stage_.id_);
                        gd.Add("stage", stage_.stageNo_);
                        gd.Add("chara_code", data.Character.UPLOAD_CODE);
                        gd.Add("plane_code", 3);
                        gd.Add("is_alive", 1);
                        if (service.IsCheater()) gd.Add("ban", 1);
                        {
                            ByteArrayOutputStream output = new ByteArrayOutputStream();
                            bririlin.unity.util.StreamUtil.WriteInt(output, pilots.Count);
                            for (int i = 0; i < pilots.Count; ++i) {
                                ((data.Character)pilots[i]).SerializeUpload(output);
                                ((data.Character)pilots[i]).plane_.SerializeUpload(output);
                            }
                            gd.Add("d0", output.ToByteArray());
                        }
                        service.ConnectGameData("t_gamedata_chal", gd);
                        // The same saved copies are written as in the preparation re-upload check,
                        // so that check finds nothing changed afterward.
                        apdat_.save_.ints[147] = 1;
                        apdat_.save_.lngs[28] = apdat_.GetHighScore();
                        apdat_.save_.ints[146] = apdat_.save_.ints[24];
                        apdat_.save_.ints[148] = stage_.id_;
                    }
                    bririlin.unity.system.GameDataRecord[] lobbyList = GetLobbyList();
                    bririlin.unity.system.GameDataRecord myCoop = null;
                    // The co-op record is fetched only when ints[121] is 1. Otherwise myCoop stays
                    // null in the published result.
                    if ((int)apdat_.save_.ints[121] == 1) {
                        myCoop = GetMyCoop();
                    }
                    thResult_ = new object[] { lobbyList, myCoop };
                    long sleep = 500 - (JSystem.CurrentTimeMillis() - time);
                    if (sleep > 0) {
                        JThread.Sleep(sleep);
                    }
                }
                // コンビ申請
                else if (thMode_ == 16) {
                    long time = JSystem.CurrentTimeMillis();
                    system.KairoService service = system.KairoService.GetInstance();
                    bririlin.unity.system.GameDataRecord gd = new bririlin.unity.system.GameDataRecord(service.GetFriendIdInt(), 0, true);
                    gd.Add("signal_state", 1);
                    // "now()" is passed as a server-side expression so the server's clock stamps
                    // the request.
                    gd.Add("signal_date", "now()");
                    service.ConnectGameData("t_gamedata_chal", gd);
                    // The local time of the request is saved in lngs[26], next to the server-side
                    // timestamp sent in signal_date.
                    apdat_.save_.lngs[26] = main.AppData.GetTimeMillis();
                    long sleep = 500 - (JSystem.CurrentTimeMillis() - time);
                    if (sleep > 0) {
                        JThread.Sleep(sleep);
                    }
                }
                // コンビ申請取消
                else if (thMode_ == 17) {
                    long time = JSystem.CurrentTimeMillis();
                    system.KairoService service = system.KairoService.GetInstance();
                    bririlin.unity.system.GameDataRecord gd = new bririlin.unity.system.GameDataRecord(service.GetFriendIdInt(), 0, true);
                    // Setting signal_state back to 0 withdraws the request on the player's own
                    // record. signal_date and coop are not sent.
                    gd.Add("signal_state", 0);
                    service.ConnectGameData("t_gamedata_chal", gd);
                    long sleep = 500 - (JSystem.CurrentTimeMillis() - time);
                    if (sleep > 0) {
                        JThread.Sleep(sleep);
                    }
                }
                // コンビ情報を更新する
                else if (thMode_ == 18) {
                    long time = JSystem.CurrentTimeMillis();
                    thResult_ = GetMyCoop();
                    long sleep = 500 - (JSystem.CurrentTimeMillis() - time);
                    if (sleep > 0) {
                        JThread.Sleep(sleep);
                    }
                }
                // 記録更新（即格納）
                else if (thMode_ == 19) {
                    // The same fetch as mode 18, without the 500 ms padding, so the result is
                    // available as soon as the call returns.
                    thResult_ = GetMyCoop();
                }
                // アイテム商品情報取得
                else if (thMode_ == 20) {
                    system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
                    // A failure while updating items ends the mode in state 3. The apply-task
                    // update runs only for the two medal shop types, and its failure is ignored.
                    billing.UpdateBillingItems(true);

                    if (type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2) {
                        try {
                            billing.UpdateApplyTask(true);
                        }
                        catch (Exception) {
                        }
                    }
                }
                // アイテム購入処理開始
                else if (thMode_ == 21) {
                    system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
                    // The purchase flow is started with the item chosen on the form. Its outcome
                    // is not read in this method.
                    billing.LaunchPurchaseFlow(billingItem_);
                }
                // プレゼント受取
                else if (thMode_ == 22) {
                    system.KairoService service = system.KairoService.GetInstance();
                    // The gift received for the entered password is kept in compensation_ for the
                    // form to show.
                    compensation_ = service.ConnectGift(password_);
                }
                // くじサンプルを作る
                else if (thMode_ == 23) {
                    MakeLotterySample();
                }
                // アリーナ対戦データ取得
                else if (thMode_ == 24) {
                    system.KairoService service = system.KairoService.GetInstance();
                    // A set arenaLog_ means a revenge download of that log's team. Otherwise the
                    // opponent search runs.
                    if (arenaLog_ != null) {
                        byte[] res = null;
                        // Tries twice and rethrows only the final failure.
                        for (int c = 0, num = 2; c < num; ++c) {
                            try {
                                res = service.ConnectArenaLogData(arenaLog_);
                                break;
                            } catch (Exception e) {
                                if (c == num - 1) throw e;
                            }
                        }
                        // arenaNewTeams_ is reset first, so a revenge with no data publishes an
                        // empty array and not the previous result.
                        arenaNewTeams_ = new game.ArenaTeam[0];
                        if (res != null) {
                            // The team's id, name, rank and score come from the stored log. Only
                            // the pilots come from the downloaded binary.
                            game.ArenaTeam at = new game.ArenaTeam();
                            at.friendId_ = arenaLog_.vsFriendid_;
                            at.teamName_ = arenaLog_.teamName_;
                            at.teamRank_ = arenaLog_.teamRank_;
                            at.score_ = arenaLog_.score_;
                            ByteArrayInputStream i = new ByteArrayInputStream(res);
                            {
                                int n = ReadUploadCount(i);
                                at.pilots_ = new data.Character[n];
                                for (int j = 0; j < at.pilots_.Length; ++j) {
                                    at.pilots_[j] = new data.Character(-1);
                                    at.pilots_[j].DeserializeUpload(i, null);
                                    at.pilots_[j].belongTeam_ = at.teamName_;
                                    at.pilots_[j].belongTeamId_ = at.friendId_;
                                    at.pilots_[j].plane_ = new game.Airplane();
                                    at.pilots_[j].plane_.DeserializeUpload(i);
                                }
                            }
                            // The first pilot is marked type 3 as the team's leader.
                            at.pilots_[0].type_ = 3;
                            i.Close();
                            arenaNewTeams_ = new game.ArenaTeam[] { at };
                        }
                    }
                    else {
                        apdat_.SynchronizeCheat(30000);
                        int score = apdat_.GetArenaScore();
                        int scale = 100;
                        // The scale grows with the score in 500-point steps, from 100 below 500 up
                        // to 300 from 2000 on, so stronger players search a wider window.
                        if (score < 500) scale = 100;
                        else if (score < 1000) scale = 150;
                        else if (score < 1500) scale = 200;
                        else if (score < 2000) scale = 250;
                        else scale = 300;
                        // Opponents are searched above the player's score, from half a scale to a
                        // full scale higher. With a score of 1800 the window is 1925 to 2050. With
                        // a score of 300 it is 350 to 400.
                        int min = score + (scale / 2);
                        int max = score + (scale);
                        String field = "friendid, v0, rank, s_info, t_user.name";
                        String where = "pid=" + kairo.common.cfg.Config.PID + ", ban=" + (service.IsCheater() ? 1 : 0) + ", is_alive=1, reg_friend=1" +
                                    ", chara_code=" + data.Character.UPLOAD_CODE +
                                    ", plane_code=" + 3;
                        // Teams that defended within the last 3 hours are excluded. The cutoff is
                        // in seconds, to match the stored value.
                        if (!cfg.MyConfig.ARENA_DEFENSE_DISABLE) {
                            where += ", defensed <= " + (bririlin.unity.util.ClockTime.GetTime() - 3 * 60 * 60 * 1000) / 1000;
                        }
                        if (!cfg.MyConfig.ARENA_TEST) {
                            where += ", friendid!=" + service.GetFriendIdInt();
                        }

                        // The same two-attempt pattern as the revenge download. The search or
                        // direct fetch and all the parsing run inside the try, so a parse failure
                        // also triggers the second attempt.
                        for (int c = 0, num = 2; c < num; ++c) {
                            try {
                                bririlin.unity.system.GameDataRecord[] gds = null;
                                // A set arenaRequestFriendId_ fetches that one team directly,
                                // without the score window or the defence filter applied in the
                                // search.
                                if (arenaRequestFriendId_ != -1) {
                                    gds = new bririlin.unity.system.GameDataRecord[1];
                                    for (int i = 0; i < gds.Length; ++i) {
                                        gds[i] = new bririlin.unity.system.GameDataRecord(arenaRequestFriendId_, 0, false);
                                        gds[i].Add("friendid");
                                        gds[i].Add("v0");
                                        gds[i].Add("d0");
                                        gds[i].Add("rank");
                                        gds[i].Add("s_info");
                                        gds[i].Add("t_user.name");
                                        gds[i].Add("defensed");
                                        gds[i].Add("chara_code");
                                        gds[i].Add("plane_code");
                                    }
                                    gds = service.ConnectGameData("t_gamedata_arena", gds);
                                }
                                else {
                                    // The search uses the v0 column with the player's score and
                                    // the [min, max] window. The remaining arguments are passed as
                                    // given, and d0 is added afterward for a second batched
                                    // download.
                                    gds = service.ConnectGameDataSearch("t_gamedata_arena", field, where, null, "v0", score, min, max, "4", 2);
                                    for (int i = 0; i < gds.Length; ++i) {
                                        gds[i].Add("d0");
                                    }
                                    gds = service.ConnectGameData("t_gamedata_arena", gds);
                                }
                                arenaNewTeams_ = new game.ArenaTeam[gds.Length];
                                for (int i = 0; i < gds.Length; ++i) {
                                    game.ArenaTeam at = new game.ArenaTeam();
                                    at.friendId_ = gds[i].GetFriendId();
                                    // For a missing record the friend id is used as the name, then
                                    // the friend list is searched for a real name, and the team is
                                    // marked as not existing.
                                    if (!gds[i].Exist()) {
                                        // A missing team keeps the default score and rank, and no
                                        // pilots are read for it. The leader marking below checks
                                        // exist_ so it does not touch its pilots.
                                        at.teamName_ = "" + at.friendId_;
                                        // 使用済みの場合は、フレンドリストから名前を検索して取得する
                                        system.friend.MyFriend friend = system.friend.MyFriend.GetInstance();
                                        for (int j = 0; j < friend.friendList_.Size(); j++) {
                                            system.friend.ui.Friend tmp = (system.friend.ui.Friend)friend.friendList_.ElementAt(j);
                                            if (tmp != null && tmp.friendId_ != null && int.Parse(tmp.friendId_.Get()) == at.friendId_) {
                                                at.teamName_ = (String)tmp.name_;
                                            }
                                        }
                                        at.exist_ = false;
                                    }
                                    else {
                                        at.teamName_ = gds[i].GetString("t_user.name");
                                        // The opponent's score is clamped to 0 to 5000.
                                        at.score_ = main.AppData.Clamp(gds[i].GetInteger("v0"), 0, 5000);
                                        at.teamRank_ = gds[i].GetInteger("rank");
                                        // Older records without defensed, chara_code or plane_code
                                        // get 0, this client's character code and 3 in their
                                        // place.
                                        gds[i].TryGetValue("defensed", out at.defensed_, 0L);
                                        gds[i].TryGetInteger("chara_code", out at.chara_code, data.Character.UPLOAD_CODE);
                                        gds[i].TryGetInteger("plane_code", out at.plane_code, 3);
                                        // Seconds are converted to ms.
                                        at.defensed_ *= 1000L;
                                        byte[] res = gds[i].GetData("d0");
                                        ByteArrayInputStream input = new ByteArrayInputStream(res);
                                        // 相手チーム編成を取得する
                                        {
                                            int n = ReadUploadCount(input);
                                            at.pilots_ = new data.Character[n];
                                            for (int j = 0; j < at.pilots_.Length; ++j) {
                                                at.pilots_[j] = new data.Character(-1);
                                                // Here the ArenaTeam is passed to DeserializeUpload,
                                                // while the other readers in this file pass null.
                                                at.pilots_[j].DeserializeUpload(input, at);
                                                at.pilots_[j].plane_ = new game.Airplane();
                                                at.pilots_[j].plane_.DeserializeUpload(input);
                                            }
                                        }
                                    }
                                    arenaNewTeams_[i] = at;
                                }
                                break;
                            }
                            catch (Exception e) {
                                if (c == num - 1) throw e;
                            }
                        }
                        // Leader marking runs only after the retry loop succeeds, and only for
                        // teams that exist.
                        for (int i = 0; i < arenaNewTeams_.Length; ++i) {
                            if (arenaNewTeams_[i].exist_) {
                                arenaNewTeams_[i].pilots_[0].type_ = 3;
                            }
                        }
                    }
                }
                // アリーナTOP情報取得
                else if (thMode_ == 25) {
                    system.KairoService service = system.KairoService.GetInstance();
                    String field = "friendid, number, v0, t_user.name, rank, s_info";
                    String where = "pid=" + kairo.common.cfg.Config.PID + ", ban=0, is_alive=1";
                    // Ranking rows come back grouped into several arrays. Each group j is copied
                    // into arenaRankingNew_[j], so that outer array must already be allocated with
                    // at least records.Length rows.
                    bririlin.unity.system.GameDataRecord[][] records = service.ConnectGameDataRanking("t_gamedata_arena", service.GetFriendId(), field, where, "v0", "30", true, null);
                    for (int j = 0; j < records.Length; ++j) {
                        arenaRankingNew_[j] = new ArenaRankingRecord[records[j].Length];
                        for (int i = 0; i < arenaRankingNew_[j].Length; ++i) {
                            bririlin.unity.system.GameDataRecord gd = records[j][i];
                            ArenaRankingRecord r = arenaRankingNew_[j][i] = new ArenaRankingRecord();
                            r.friendId_ = gd.GetFriendId();
                            r.score_ = (int)gd.GetValue("v0");
                            r.teamName_ = gd.GetString("t_user.name");
                            r.teamRank_ = gd.GetInteger("rank");
                            // The "_rank" value comes from the ranking call, not from a stored
                            // column.
                            r.rank_ = (int)gd.GetValue("_rank");	// ランク計算
                            // A team without a name is shown by its comma-formatted friend id.
                            if (r.teamName_ == null) r.teamName_ = Comma(r.friendId_);

                            String teamInfo = gd.GetString("s_info");
                            // Members are rebuilt from the s_info text, and the first one becomes
                            // the shown leader. With no members, leader_ is left unset.
                            data.Character[] members = game.ArenaLog.MakeMembers(teamInfo, r.teamName_, r.friendId_);
                            if (members.Length > 0) {
                                r.leader_ = members[0];
                            }
                        }
                    }
                }

                // State 2 means success. On failure the exception is kept and the state becomes 3.
                // The thread handle is cleared in every case.
                thState_ = 2;
            }
            catch (Exception e) {
                // The exception is logged only in debug builds. It is always kept in thExp_ for
                // the form to report.
                if (kairo.common.cfg.Config.DEBUG) bririlin.unity.util.Log.Info(e);
                thExp_ = e;
                thState_ = 3;
            }
            finally {
                // th_ is cleared in the finally after thState_ is set, on success and on failure
                // alike.
                th_ = null;
            }
        }

        //============================================================
        // アップロードデータのパイロット数を読み込む（編成数の範囲内に限る）
        //============================================================
        private int ReadUploadCount(ByteArrayInputStream input) {
            // Every reader of the upload layout calls this first. On return the stream is
            // positioned at the first pilot's character block, or at the end of the data when the
            // count is 0.
            int count = bririlin.unity.util.StreamUtil.ReadInt(input);
            // The count comes from downloaded bytes. Capping it at the team size keeps a bad value
            // from allocating a huge array or reading past the pilots that really exist. A
            // negative value is rejected the same way.
            if (count < 0 || count > apdat_.battleTeam_.Length) {
                throw new System.IO.InvalidDataException();
            }
            return count;
        }
    }
}
