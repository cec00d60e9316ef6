/*
 * Draws the airplane and parts views of a sub-form and collects the data they show. GetLobbyList
 * and GetMyCoop query the "t_gamedata_chal" game-data table through BririlinService, falling back
 * to the player's friend list when the direct search returns too few or no usable rows.
 * MakeQuestList rebuilds the three quest lists in aryList_. DrawAirplaneView renders either a
 * crash and salvage panel or the plane through a temporary Fighter and the z-sort list 0 of
 * apdat_, and returns arm positions in a reused array. The DrawReinforceEffect overloads all end
 * in one method that turns an effect table into icon and stat rows.
 */
using System;
using System.Collections.Generic;
namespace form {

public partial class SubForm : MyFormBase, java.lang.JRunnable {

/// <summary>
/// Builds the lobby in up to three passes. The first pass takes at most 20 signalling players on
/// this stage, newest first, minus the player's own id, and is not capped by the random target. The
/// second pass drops the signal_state filter to reach the target. A friend pass then runs against
/// half the target. For example, a target of 5 asks the second query for 5 rows, and the friend
/// pass fills up only to 5/2 = 2.
/// </summary>
public bririlin.unity.system.GameDataRecord[] GetLobbyList() {
system.BririlinService bririlinService = system.BririlinService.GetInstance();
string columns = "friendid, rank, s_info, t_user.name";
string where = "pid=" + bririlin.common.cfg.Config.PID + ", ban=" + (bririlinService.IsCheater() ? 1 : 0) + ", is_alive=1, reg_friend=1, signal_state=1, chara_code=" + data.Character.UPLOAD_CODE + ", plane_code=" + 3;
int stageNo = this.stage_.stageNo_;
bririlin.unity.system.GameDataRecord[] list = bririlinService.ConnectGameDataSearch("t_gamedata_chal", columns, where, "signal_date DESC", "stage", stageNo, stageNo, stageNo, "" + 20, 0);
System.Collections.Generic.List<bririlin.unity.system.GameDataRecord> ary = new System.Collections.Generic.List<bririlin.unity.system.GameDataRecord>();
for (int i = 0; i < list.Length; ++i) {
bririlin.unity.system.GameDataRecord record = list[i];
// The own-id filter is applied only when CheckFriendId() is true; otherwise every returned row is
// kept.
if (!bririlinService.CheckFriendId() || record.GetFriendId() != java.lang.JInteger.ParseInt(bririlinService.GetFriendId())) {
ary.Add(record);
}
}
// The target length comes from 1 + Random(7). A 1 becomes 2, and a 7 becomes 6, each only when
// Random(2) returns 0.
int maxLength = 1 + main.Util.Random(7);
if (maxLength == 1 && main.Util.Random(2) == 0) ++maxLength;
if (maxLength == 7 && main.Util.Random(2) == 0) --maxLength;
if (ary.Count < maxLength) {
where = "pid=" + bririlin.common.cfg.Config.PID + ", ban=" + (bririlinService.IsCheater() ? 1 : 0) + ", is_alive=1, reg_friend=1, chara_code=" + data.Character.UPLOAD_CODE + ", plane_code=" + 3;
list = bririlinService.ConnectGameDataSearch("t_gamedata_chal", columns, where, null, "stage", stageNo, stageNo, stageNo, "" + maxLength, 0);
// The loop stops once the target is reached. Each row skips the player's own id, and the inner
// scan rejects any friend id already collected, so the lobby holds no duplicates.
for (int i = 0; i < list.Length && ary.Count < maxLength; ++i) {
bririlin.unity.system.GameDataRecord record = list[i];
if (bririlinService.CheckFriendId() && record.GetFriendId() == java.lang.JInteger.ParseInt(bririlinService.GetFriendId())) {
continue;
}
bool add = true;
for (int j = 0; j < ary.Count && add; ++j) {
if (ary[j].GetFriendId() == record.GetFriendId()) {
add = false;
}
}
if (add) {
ary.Add(record);
}
}
}
// The friend fallback uses a smaller threshold, so it only runs when both server searches left the
// lobby well short.
maxLength = main.AppData.ClampMin(maxLength / 2, 1);
if (ary.Count < maxLength) {
system.friend.MyFriend myFriend = system.friend.MyFriend.GetInstance();
java.util.Vector friendList = myFriend.CgiGetFriendList();
System.Collections.Generic.List<bririlin.unity.system.GameDataRecord> searchList = new System.Collections.Generic.List<bririlin.unity.system.GameDataRecord>();
for (int i = 0; i < friendList.Size(); ++i) {
system.friend.ui.Friend friend = (system.friend.ui.Friend)friendList.ElementAt(i);
// Friends without an id are skipped, so ParseInt below never sees a null or empty value.
if ((object)friend.friendId_ == null || friend.friendId_.Get().Length == 0) continue;
int friend_id = java.lang.JInteger.ParseInt((string)friend.friendId_);
bool add = true;
for (int j = 0; j < ary.Count && add; ++j) {
if (ary[j].GetFriendId() == friend_id) {
add = false;
}
}
if (!add) continue;
// Each placeholder record names the friend id and the columns to fetch. ConnectGameData then fills
// them in one batched call.
bririlin.unity.system.GameDataRecord record = new bririlin.unity.system.GameDataRecord(friend_id, 0, true);
record.Add("s_info");
record.Add("t_user.name");
record.Add("chara_code");
record.Add("plane_code");
record.Add("rank");
record.Add("stage");
record.Add("ban");
record.Add("is_alive");
record.Add("reg_friend");
searchList.Add(record);
}
bririlin.unity.system.GameDataRecord[] list2 = bririlinService.ConnectGameData("t_gamedata_chal", searchList.ToArray());
searchList.Clear();
for (int i = 0; i < list2.Length; ++i) {
bririlin.unity.system.GameDataRecord record = list2[i];
// The same conditions the server-side where clause applied are rechecked on the client here,
// because the batched fetch by id does not filter.
if (record.GetInteger("chara_code") == data.Character.UPLOAD_CODE && record.GetInteger("plane_code") == 3 && record.GetInteger("ban") == 0 && record.GetInteger("is_alive") == 1 && record.GetInteger("reg_friend") == 1) {
searchList.Add(record);
}
}
// Friends are drawn at random without replacement until the lobby reaches the halved target or the
// candidates run out.
while (searchList.Count > 0 && ary.Count < maxLength) {
int idx = main.Util.Random(searchList.Count);
ary.Add(searchList[idx]);
searchList.RemoveAt(idx);
}
}
return ary.ToArray();
}

/// <summary>
/// Returns the co-op partner's record when the player's own signal_state is 2. In any other state
/// it returns null until more than 1,800,000 ms (30 minutes) have passed since the time in
/// save_.lngs[26]. After that it returns a random friend passing the same filters as the lobby. A
/// null server reply also returns null.
/// </summary>
public bririlin.unity.system.GameDataRecord GetMyCoop() {
system.BririlinService bririlinService = system.BririlinService.GetInstance();
bririlin.unity.system.GameDataRecord record = new bririlin.unity.system.GameDataRecord(0, true);
record.Add("signal_state");
record.Add("coop");
record = bririlinService.ConnectGameData("t_gamedata_chal", record);
if ((object)record == null) {
return null;
}
int signalState = record.GetInteger("signal_state");
int coop = record.GetInteger("coop");
if (signalState != 2) {
long error_time = main.AppData.GetTimeMillis() - (long)apdat_.save_.lngs[26];
if (error_time > 1800000) {
system.friend.MyFriend myFriend = system.friend.MyFriend.GetInstance();
java.util.Vector friendList = myFriend.CgiGetFriendList();
System.Collections.Generic.List<bririlin.unity.system.GameDataRecord> searchList = new System.Collections.Generic.List<bririlin.unity.system.GameDataRecord>();
for (int i = 0; i < friendList.Size(); ++i) {
system.friend.ui.Friend friend = (system.friend.ui.Friend)friendList.ElementAt(i);
if ((object)friend.friendId_ == null || friend.friendId_.Get().Length == 0) continue;
bririlin.unity.system.GameDataRecord r = new bririlin.unity.system.GameDataRecord(java.lang.JInteger.ParseInt((string)friend.friendId_), 0, true);
r.Add("s_info");
r.Add("t_user.name");
r.Add("chara_code");
r.Add("plane_code");
r.Add("rank");
r.Add("stage");
r.Add("ban");
r.Add("is_alive");
r.Add("reg_friend");
searchList.Add(r);
}
bririlin.unity.system.GameDataRecord[] list = bririlinService.ConnectGameData("t_gamedata_chal", searchList.ToArray());
searchList.Clear();
for (int i = 0; i < list.Length; ++i) {
bririlin.unity.system.GameDataRecord g = list[i];
if (g.GetInteger("chara_code") == data.Character.UPLOAD_CODE && g.GetInteger("plane_code") == 3 && g.GetInteger("ban") == 0 && g.GetInteger("is_alive") == 1 && g.GetInteger("reg_friend") == 1) {
searchList.Add(g);
}
}
if (searchList.Count == 0) {
return null;
}
// The friend record carries the full column set, while the co-op record fetched below carries only
// s_info, name and rank.
return searchList[main.Util.Random(searchList.Count)];
}
return null;
}
record = new bririlin.unity.system.GameDataRecord(coop, 0, true);
record.Add("s_info");
record.Add("t_user.name");
record.Add("rank");
record = bririlinService.ConnectGameData("t_gamedata_chal", record);
return record;
}

/// <summary>
/// Marks in loadList every image index that any sprite of any frame of the seb refers to through
/// sp[j][1]. Indexes out of range or with a null file name are ignored. Entries are only set and
/// never cleared, so several calls accumulate into one list. loadList must be at least as long as
/// imageFileList.
/// </summary>
public void RegistLoadImage(bririlin.unity.ui.Seb seb, string[] imageFileList, bool[] loadList) {
int maxFrame = seb.GetMaxFrame();
for (int i = 0; i < maxFrame; ++i) {
int[][] sp = seb.GetSprites(i);
for (int j = 0; j < sp.Length; ++j) {
int k = sp[j][1];
if (0 <= k && k < imageFileList.Length) {
if (imageFileList[k] != null) {
loadList[k] = true;
}
}
}
}
}

/// <summary>
/// Rebuilds aryList_ as three vectors. Slot 0 holds quests whose state is not 0, in list order.
/// Slot 1 holds state-0 quests sorted by a packed key. Slot 2 holds quest data in state 3, ordered
/// by completion date, with a trailing null entry when save_.ints[56] is positive.
/// </summary>
private void MakeQuestList() {
aryList_ = new java.util.Vector[3];
java.util.Vector v;
aryList_[0] = v = new java.util.Vector(); {
for (int i = 0; i < apdat_.questList_.Size(); ++i) {
game.Quest quest = (game.Quest)apdat_.questList_.ElementAt(i);
if (quest.state_ != 0) {
v.AddElement(quest);
}
}
}
aryList_[1] = v = new java.util.Vector(); {
for (int i = 0; i < apdat_.questList_.Size(); ++i) {
game.Quest quest = (game.Quest)apdat_.questList_.ElementAt(i);
if (quest.state_ == 0) {
v.AddElement(quest);
}
}
int[] sortsrc = new int[v.Size()];
for (int i = 0; i < sortsrc.Length; ++i) {
game.Quest quest = (game.Quest)v.ElementAt(i);
// The key packs the type order (times 100000) above the level (times 100, only for types 1 and 2)
// above the list index. The index keeps ties in their original order. New quests subtract
// 10000000, and data flag 8 subtracts 1000000, moving them ahead. Example: type order 2, level 3,
// index 4 gives 200304, and 200304 - 10000000 if new.
sortsrc[i] = i + data.QuestData.QUESTTYPESORT[quest.questType_] * 100000;
if (quest.questType_ == 1 || quest.questType_ == 2) {
sortsrc[i] += quest.level_ * 100;
}
if (quest.new_) {
sortsrc[i] -= 10000000;
}
if (quest.data_.Check(8)) {
sortsrc[i] -= 1000000;
}
}
// This bubble sort swaps keys and quests together so the two arrays stay aligned, and it never
// swaps equal keys.
for (int i = 0; i < sortsrc.Length - 1; ++i) {
for (int j = sortsrc.Length - 1; j > i; --j) {
if (sortsrc[j - 1] > sortsrc[j]) {
main.Util.ArrayChange(v, j - 1, j);
main.Util.ArrayChange(sortsrc, j - 1, j);
}
}
}
}
aryList_[2] = v = new java.util.Vector(); {
for (int i = 0; i < apdat_.questData_.Length; ++i) {
data.QuestData q = apdat_.questData_[i];
if (q != null && q.state_ == 3) {
v.AddElement(q);
}
}
for (int i = 0; i < v.Size() - 1; ++i) {
for (int j = v.Size() - 1; j > i; --j) {
data.QuestData q0 = (data.QuestData)v.ElementAt(j - 1);
data.QuestData q1 = (data.QuestData)v.ElementAt(j);
if (q0.completeDate_ > q1.completeDate_) {
main.Util.ArrayChange(v, j - 1, j);
}
}
}
if (apdat_.save_.ints[56] > 0) {
// The null is a marker element, so consumers of aryList_[2] must expect one null entry at the end.
v.AddElement(null);
}
}
}

/// <summary>
/// The shorter overloads default pos to y + h - 5, renderArms to false and the centring width to w.
/// </summary>
private int[][] DrawAirplaneView(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, game.Airplane airplane, int scale = 100) {
return DrawAirplaneView(g, x, y, w, h, y + h - 5, airplane, false, w, scale);
}
private int[][] DrawAirplaneView(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, int pos, game.Airplane airplane, int scale = 100) {
return DrawAirplaneView(g, x, y, w, h, pos, airplane, false, w, scale);
}
private int[][] DrawAirplaneView(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, game.Airplane airplane, bool renderArms, int airplaneViewWidth, int scale = 100) {
return DrawAirplaneView(g, x, y, w, h, y + h - 5, airplane, renderArms, airplaneViewWidth, scale);
}
private int[][] DrawAirplaneView(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, int pos, game.Airplane airplane, bool renderArms, int airplaneViewWidth, int scale = 100) {
// The returned array and the per-arm buffers are fields reused on every call. Callers must copy
// any positions they need before drawing again. Slots for empty or unflagged arms stay null.
int[][] result = drawAirplaneView_result;
for (int i = 0; i < result.Length; ++i) {
result[i] = null;
}
DrawHanger(g, x, y, w, h, pos, scale / 100f, true);
if (airplane != null) {
if (airplane.state_ == 1) {
// A crashed plane (state_ 1) gets a darkened overlay and a label. Below the label comes a medal
// row for the lost-plane screen, or the salvage time limit otherwise, and then the cost row. Each
// value turns red when the player cannot cover it.
g.SetRenderMode(1, 64, 191);
g.SetColor(0, 0, 0);
g.FillRect(x, y, w, h);
g.SetRenderMode();
int label_y = y + (h - 44) / 2 + 1;
if ((type_ == TYPE_AIRPLANE_INFO || type_ == TYPE_LOST_PLANE) && tabs_[scrollValue_] == 1) {
label_y = (y + h) - 46;
}
g.SetColor(255, 60, 100);
apdat_.DrawArcRect(g, (x + w / 2) - 21, label_y - 2, 41, 15, 1);
g.SetColor(255, 60, 100);
g.DrawString(LT("墜落中"), x + w / 2, (int)label_y, 2);
label_y += 18;
long money = airplane.GetSalvageCost();
// One width, measured from the cost label, places both rows. Labels start at cx - mw/2, and values
// are anchored at cx + mw/2 with anchor 4.
int mw = 10 + g.StringWidth(LT("費用") + YEN(main.AppData.ClampMin(money, 1000L)));
int cx = x + w / 2;
if (type_ == TYPE_LOST_PLANE) {
int medal = airplane.GetSalvageMedal();
g.SetColor(255, 255, 255);
g.DrawString(LT("ﾒﾀﾞﾙ"), cx - (mw / 2), (int)label_y);
if (apdat_.GetMedal() < medal) {
g.SetColor(255, 0, 0);
}
g.DrawString(LT("", (long)medal), cx + (mw / 2), (int)label_y, 4);
} else {
g.SetColor(255, 255, 255);
if (Jp()) {
g.DrawString(LT("あと"), cx - (mw / 2), (int)label_y);
}
g.DrawString(airplane.GetSalvageTimeLimitDate(), cx + (mw / 2), (int)label_y, 4);
}
label_y += 14;
g.SetColor(255, 255, 255);
g.DrawString(LT("費用"), cx - (mw / 2), (int)label_y);
if (!apdat_.CheckMoney(money)) {
g.SetColor(255, 0, 0);
}
g.DrawString(YEN(money), cx + (mw / 2), (int)label_y, 4);
} else {
g.SetClip(x, y, w, h);
apdat_.ClearZSortObjects(0);
try {
game.Fighter f = new game.Fighter();
f.Init(2, airplane, 0, (data.Character)null, 100, 0, scale, true, 0);
f.SetPosition(0f, pos, 0f);
// The temporary fighter is appended to apdat_.fighters_, and the finally block removes the last
// element. Nothing in between may append to fighters_, or the wrong entry would be dropped.
apdat_.fighters_.AddElement(f);
int[] a = f.GetRenderRect();
// This centres the render rect inside airplaneViewWidth. Example: x 10, width 200, a[0] -30, a[2]
// 60 gives 10 + 100 + 30 - 30 = 110.
f.x_ = x + airplaneViewWidth / 2 - a[0] - a[2] / 2;
if (renderArms) {
int q = (int)(f.x_ + a[2] / 2 + 10f);
game.Parts[] parts = airplane.parts_[1];
for (int i = 0; i < parts.Length; ++i) {
game.Parts p = parts[i];
if (p == null || !p.Check(2)) continue;
// Arms sit in columns of three, 45 px apart, to the right of the plane. Within a column, slot 0 is
// raised 12 px, slot 1 is shifted 30 px right, and slot 2 is shifted 10 px right and lowered 12
// px. Example: i = 4 is in column 1, slot 1, so sx = q + 75 and sy = pos - 7.
int sx = q + i / 3 * 45;
int sy = pos - 7;
switch (i % 3) {
case 0:
sy -= 12;
break;
case 1:
sx += 30;
break;
case 2:
sx += 10;
sy += 12;
break;
}
// The part is registered once in gameObjectArguments_[0], and its index is passed to the z-sorted
// object that draws it.
int pi = apdat_.gameObjectArguments_[0].IndexOf(p);
if (pi == -1) {
apdat_.gameObjectArguments_[0].AddElement(p);
pi = apdat_.gameObjectArguments_[0].Size() - 1;
}
const int P_BIAS = 1000;
const int BIAS = 200;
// The 1000 offset gives the first object a much lower sort key than the part object at the same
// sy. Multiplying by 200 and adding i keeps the keys of different arms distinct for i below 200.
apdat_.InsertGameObject(0, 3, 0, (sy - P_BIAS) * BIAS + i, 17, 1, sx, sy);
apdat_.InsertGameObject(0, 22, pi, sy * BIAS + i, 0, 0, sx, sy);
var res = drawAirplaneView_buffer[i];
res[0] = sx;
res[1] = sy;
result[i] = res;
}
}
if (drawAirplaneViewRenderPlane_) {
f.Render(0, 0);
}
apdat_.Zsort(0);
apdat_.DrawZSortObjects(g, 0, false);
} finally {
apdat_.fighters_.RemoveElementAt(apdat_.fighters_.Size() - 1);
g.ClearClip();
}
if (airplane.IsWorking()) {
g.ClipRect(x, y, w, h, true);
int rx = x + 5;
int ry = pos + 7;
// The working icon alternates between two frames every 10 ticks of loopCounter_. The progress text
// is drawn in grey one pixel lower, then in blue, to give it a shadow.
apdat_.resHangar_.DrawSeb(g, rx, ry, 15, loopCounter_ / 10 % 2);
g.PopClip();
game.room.HangarFloor workshop = airplane.GetWorkshop();
string text = workshop.laboTask_.GetProgressRatio() + "%";
int tw = g.GetFont((bririlin.unity.ui.Font)null).StringWidth(text);
int tx = rx;
int ty = ry - 26;
int[] s = apdat_.DrawFukidashiWindow(g, tx, ty, tw, true);
g.SetColor(0xAC, 0xAC, 0xAC);
g.DrawString(text, (int)(s[0] + s[2] / 2), s[1] + 1, 2);
g.SetColor(0x0C, 0x45, 0xFB);
g.DrawString(text, (int)(s[0] + s[2] / 2), (int)s[1], 2);
}
data.Character chara = null;
if (type_ == TYPE_BOARD_AIRPLANE) {
for (int i = 0; i < qlist2_.Length; ++i) {
// The entries of qlist2_ pair a character index with an airplane index, where -1 means unset. If
// several entries match, the last one wins, as it does in the arena loop below.
if (qlist2_[i][0] != -1 && qlist2_[i][1] != -1 && (object)airplane == apdat_.airplanes_.ElementAt(qlist2_[i][1])) {
chara = apdat_.characters_[qlist2_[i][0]];
}
}
}
if (type_ == TYPE_ARENA_AIRPLANE_INFO) {
for (int i = 0; i < ary1_.Size(); ++i) {
data.Character chara0 = (data.Character)ary1_.ElementAt(i);
if ((object)chara0.plane_ == (object)airplane) {
chara = chara0;
}
}
}
if (chara != null) {
int cx = x + 8;
if (airplane.IsWorking()) {
// The character is moved right so it clears the working icon drawn at the same spot.
cx += 20;
}
g.ClipRect(x, y, w, h, true);
int fr = apdat_.GetBodyFrame(3, loopCounter_);
apdat_.DrawHuman(g, cx, pos + 12, 2, fr, chara, 0, 0, -1);
g.PopClip();
}
if (airplane != null && apdat_.trunkAirplanes_.Contains(airplane)) {
g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.5f, 0.5f, 0, 0));
apdat_.resGame_.DrawSebAnchor(g, x, y + h, 103, 0, 64);
g.PopMatrix();
}
}
}
return result;
}

private void DrawReinforceEffect(bririlin.unity.ui.Graphics g, game.Parts.ReinforceSlot slot, game.Parts parts, int x, int y, int width, int rowStep, bool select) {
// A slot with itemId_ -1 is forwarded as having no item.
DrawReinforceEffect(g, slot.type_, slot.itemId_ == -1 ? null : apdat_.itemData_[slot.itemId_], slot.quality_, slot.bonus_, parts, x, y, width, rowStep, select, -1);
}
private void DrawReinforceEffect(bririlin.unity.ui.Graphics g, game.Parts.ReinforceSlot slot, game.Parts parts, int x, int y, int width, int rowStep, bool select, int find) {
DrawReinforceEffect(g, slot.type_, slot.itemId_ == -1 ? null : apdat_.itemData_[slot.itemId_], slot.quality_, slot.bonus_, parts, x, y, width, rowStep, select, find);
}
private void DrawReinforceEffect(bririlin.unity.ui.Graphics g, int slotType, game.Item item, int combinationBonus, game.Parts parts, int x, int y, int width, int rowStep, bool select) {
if (item != null) {
// An inventory item is reduced to its item data and quality. With no item, quality 0 is passed.
DrawReinforceEffect(g, slotType, apdat_.itemData_[item.GetItemId()], item.GetQuality(), combinationBonus, parts, x, y, width, rowStep, select, -1);
} else {
DrawReinforceEffect(g, slotType, (data.ItemData)null, 0, combinationBonus, parts, x, y, width, rowStep, select, -1);
}
}
private void DrawReinforceEffect(bririlin.unity.ui.Graphics g, int slotType, game.Item item, int combinationBonus, game.Parts parts, int x, int y, int width, int rowStep, bool select, int find) {
if (item != null) {
DrawReinforceEffect(g, slotType, apdat_.itemData_[item.GetItemId()], item.GetQuality(), combinationBonus, parts, x, y, width, rowStep, select, find);
} else {
DrawReinforceEffect(g, slotType, (data.ItemData)null, 0, combinationBonus, parts, x, y, width, rowStep, select, find);
}
}
private void DrawReinforceEffect(bririlin.unity.ui.Graphics g, int slotType, data.ItemData item, int quality, int combinationBonus, game.Parts parts, int x, int y, int width, int rowStep, bool select) {
DrawReinforceEffect(g, slotType, item, quality, combinationBonus, parts, x, y, width, rowStep, select, -1);
}
private void DrawReinforceEffect(bririlin.unity.ui.Graphics g, int slotType, data.ItemData item, int quality, int combinationBonus, game.Parts parts, int x, int y, int width, int rowStep, bool select, int find) {
data.PartsData pd = parts.GetData();
int[][] effect = parts.GetReinforce(slotType, item, quality, combinationBonus);
if (find == -1) {
// A find value of -1 means "work it out": with no item, or when the parts data reports the item's
// reinforcement as found, the effect is shown; otherwise it is hidden.
find = item == null || pd.IsFindReinforce(item.id_) ? 1 : 0;
}
DrawReinforceEffect(g, effect, parts, x, y, width, rowStep, select, find);
}
private void DrawReinforceEffect(bririlin.unity.ui.Graphics g, int[][] effect, game.Parts parts, int x, int y, int width, int rowStep, bool select) {
DrawReinforceEffect(g, effect, parts, x, y, width, rowStep, select, 1);
}
private void DrawReinforceEffect(bririlin.unity.ui.Graphics g, int[][] effect, game.Parts parts, int x, int y, int width, int rowStep, bool select, int find) {
DrawReinforceEffect(g, effect, parts, x, y, width, rowStep, select, find, null);
}
/// <summary>
/// Draws one row per effect entry. Entry 0 is the kind: 12 is a special effect, 13 is an attribute,
/// and anything else is a stat through REINEFFSPECKS. A hidden effect draws a placeholder, and an
/// empty table draws a "no effect" label. When rowStep is 0 or less, each entry gets its own slice
/// of one line and y never moves. When rowStep is positive, every row spans the full width and y
/// advances by rowStep. The jump array lifts value text by jump[i] px.
/// </summary>
private void DrawReinforceEffect(bririlin.unity.ui.Graphics g, int[][] effect, game.Parts parts, int x, int y, int width, int rowStep, bool select, int find, int[] jump) {
int selectcol = main.AppData.COLOR_FONT_BLACK;
if (select) {
selectcol = main.AppData.COLOR_SELECT_TEXT;
}
if (find == 0) {
if (select) {
g.SetColor(selectcol);
} else {
g.SetColor(128, 128, 128);
}
g.DrawString(LT("？？？"), x + width, y, 4);
} else if (effect.Length == 0) {
g.SetColor(selectcol);
g.DrawString(LT("効果なし"), x + width, y, 4);
} else {
for (int i = 0; i < effect.Length; ++i) {
int[] cols;
if (0 >= rowStep) {
cols = apdat_.GetEvenlyDivisionArea(x, x + width, 5, i, 2);
} else {
cols = apdat_.GetEvenlyDivisionArea(x, x + width, 0, 0, 1);
}
int[] eff = effect[i];
if (eff[0] == 12 || eff[0] == 13) {
if (!select) {
g.SetColor(60, 100, 200);
} else {
g.SetColor(selectcol);
}
if (eff[0] == 12) {
data.SpecialEffectData d = apdat_.specialEffectData_[eff[1]];
apdat_.DrawSpecialEffectIcon(g, cols[0], y - 1, d.id_, eff[3], eff[2] == 1);
} else {
data.AttributeData ad = apdat_.attributeData_[eff[1]];
apdat_.DrawIcon(g, cols[0], y - 2, parts.GetData(), true, ad.id_, (game.Airplane)null);
g.SetColor(selectcol);
if (!select) {
g.SetColor(0, 0, 0xFF);
}
g.DrawString(ad.name_, cols[0] + 20, y);
}
} else {
if (!select) {
g.SetColor(60, 100, 200);
} else {
g.SetColor(selectcol);
}
int eskillad = data.ItemData.REINEFFSPECKS[eff[0]];
g.DrawString(data.PartsData.SPECKNAMES[eskillad], cols[0], y);
string sd = "" + eff[1];
if (eskillad == 0 || eskillad == 1) {
// Stats 0 and 1 are formatted with GetWeight, while the others print the raw number. Positive
// values get a "+" prefix, and IsBadSpeck values are drawn in red.
sd = apdat_.GetWeight(eff[1]);
}
if (eff[1] > 0) {
sd = "+" + sd;
}
bool warn = data.PartsData.IsBadSpeck(eskillad, eff[1]);
g.SetColor(selectcol);
if (warn) {
g.SetColor(0xFF, 0, 0);
}
int jy = 0;
if (jump != null && i < jump.Length) {
jy = jump[i];
}
if (0 >= rowStep) {
g.DrawString(sd, cols[0] + 24, y - jy);
} else {
g.DrawString(sd, cols[1] - 30, y - jy);
}
}
if (0 < rowStep) {
y += rowStep;
}
}
}
}
private void DrawPartsTable(bririlin.unity.ui.Graphics g, int[] wnd, int cateId, java.util.Vector list, int pageId) {
DrawPartsTable(g, wnd, cateId, list, pageId, (game.Airplane)null);
}
/// <summary>
/// Defaults the trailing flag to false. The overload above it also discards the returned part.
/// </summary>
private game.Parts DrawPartsTable(bririlin.unity.ui.Graphics g, int[] wnd, int cateId, java.util.Vector list, int pageId, game.Airplane equipAirplane) {
return DrawPartsTable(g, wnd, cateId, list, pageId, equipAirplane, false);
}
}
}
