/*
 * Init sets up the field screen in one of two ways, chosen by returnFromBattle_. On return from a
 * battle it keeps the existing field, group and command box. It settles whether the triggering map
 * event succeeded, resets units and cards, and removes encounter gauge-up script entries and team
 * enchants. On a fresh entry it builds the player group and, on challenge stages, rival teams
 * placed by weighted random draws. It then reveals map chips until a share of cells is open and
 * attaches quests and drop items to chips. Both paths end by creating the viewport, readying every
 * unit and building two offscreens, one laid out by GetLayout.
 */
using System.Collections.Generic;
using Card = game.Card;
using CommandBox = game.CommandBox;
using DataPack = game.DataPack;
using Field = game.field.Field;
using FieldChip = game.field.FieldChip;
using FieldGroup = game.field.FieldGroup;
using FieldUnit = game.field.FieldUnit;
using Fighter = game.Fighter;
using Format = bririlin.unity.ui.Image.Format;
using Offscreen = bririlin.unity.graphics.Offscreen;
using OtherTeam = game.field.OtherTeam;
using Parts = game.Parts;
using Util = main.Util;
using Quest = game.Quest;

namespace form
{
	public partial class FieldForm : MyFormBase
	{
		/// <summary>
		/// Returns true on both paths. The branch depends on returnFromBattle_, which the battle
		/// path clears, so a later call takes the entry path unless that flag is set again.
		/// </summary>
		public override bool Init()
		{
			base.Init();

			// Both effect lists on apdat_ are cleared before either branch, so effects from the
			// previous screen are not drawn on the field.
			apdat_.ClearEffect3D();
			apdat_.ClearEffectObjects();

				// The return path reuses field_, myGroup_ and cmdBox_ from the earlier entry
				// instead of rebuilding them.
				if (returnFromBattle_)
	            {
	                //  敵キャラに弾き飛ばされた場合の情報
	                succeedEvent_ = true;
	                // Chip event ids of 100 and above index mapEventData_ at eventId_ - 100, so id
	                // 105 reads entry 5; lower ids such as 4, 5, 6, 8 and 9 are used directly as
	                // chip kinds elsewhere in this method. The event fails only when it is type 2,
	                // not in state 2, has a group, and that group's leader is in fighter state 4
	                // with creature id 231 or 258.
	                if (eventChip_ != null && eventChip_.eventId_ >= 100)
	                {
	                    data.MapEventData md = apdat_.mapEventData_[eventChip_.eventId_ - 100];
	                    if (md.type_ == 2 && md.state_ != 2 && eventChip_.group_ != null)
	                    {
	                        FieldUnit eu = eventChip_.group_.leader_;
	                        if (eu != null && eu.fighter_.state_ == 4 && eu.fighter_.creature_ != null)
	                        {
	                            if (eu.fighter_.creature_.id_ == 231 || eu.fighter_.creature_.id_ == 258)
	                            {
	                                succeedEvent_ = false;
	                            }
	                        }
	                    }
	                }

	                // After this point the chip no longer holds the group it was linked to.
	                returnFromBattle_ = false;
	                if (eventChip_ != null)
	                {
	                    eventChip_.group_ = null;
	                }
	             
	                myGroup_.ClearDropInfo();

	                // Units left in fighter state 4 after the battle are put back to state 0, and
	                // every present unit's action info is recomputed.
	                for (int i = 0; i < myGroup_.units_.Length; ++i)
	                {
	                    FieldUnit fu = myGroup_.units_[i];
	                    if (fu == null) continue;
	                    if (fu.fighter_.state_ == 4)
	                    {
	                        fu.fighter_.ChangeState(0);
	                    }
	                    fu.fighter_.SetActionInfo();
	                }

	                //  メインユニットの再設定
	                unit_ = myGroup_.GetMainUnit();

	                //  カードの初期化
	                cmdBox_.Init(0);
	                // The box is reinitialised and hidden; the card carried over from the battle
	                // is applied below.
	                cmdBox_.SetMode(2);
	                cmdBox_.SetVisible(false);
	                // The card is taken from the battle form and that reference is cleared, so the
	                // same card cannot be applied twice. CardUse gets true, and the local field is
	                // nulled afterwards.
	                card_ = apdat_.frmBattle_.card_;
	                apdat_.frmBattle_.card_ = null;
	                if (card_ != null)
	                {
	                    cmdBox_.CardUse(card_, true);
	                    card_ = null;
	                }
	                
	                //  エンカウントゲージの初期化
	                 encountGauge_ = 0;

	                // encountNum_ goes up by one per pending gauge-up, and the flag is reset so
	                // the increase happens only once.
	                if (encountUp_)
	                {
	                    ++encountNum_;
	                    encountUp_ = false;
	                
	                    //  特命エンカウントアップのキャンセル
	                    java.util.Vector SearchScriptV = (eventBackupScript_ != null) ? eventBackupScript_ : script_;
	                    // Entries are searched in eventBackupScript_ when it exists, otherwise in
	                    // script_. The loop walks backward so RemoveElementAt does not shift
	                    // entries not yet visited. Every entry whose first info value is
	                    // SCR_ENCOUNT_GAUGE_UP is removed.
	                    for (int i = (SearchScriptV.Size() - 1); 0 <= i; --i)
	                    {
	                        object[] scr = (object[])SearchScriptV.ElementAt(i);
	                        int[] info = (int[])scr[0];
	                        if (info[0] == SCR_ENCOUNT_GAUGE_UP)
	                        {
	                            SearchScriptV.RemoveElementAt(i);
	                        }
	                    }

	                }

	                //  チーム補正情報の削除
	                for (int i = 0; i < myGroup_.units_.Length; ++i)
	                {
	                    FieldUnit fu = myGroup_.units_[i];
	                    if (fu == null) continue;
	                    game.Fighter fghter = fu.fighter_;
	                    // The loop walks backward because DelEnchant removes from the same vector.
	                    // Enchants with skillId_ -1 are always kept. Others stay only if their
	                    // skill's Check(16) is true.
	                    for (int l2 = (fghter.enchants_.Size() - 1); 0 <= l2; --l2)
	                    {
	                        Fighter.Enchant e = (Fighter.Enchant)fghter.enchants_.ElementAt(l2);
	                        if (e.skillId_ == -1) { continue; }
	                        data.SkillData skilldata = apdat_.skillData_[e.skillId_];
	                        if (skilldata.Check(16) == false)
	                        {
	                            fghter.DelEnchant(e);
	                        }
	                    }
	                    // Each present unit's enchantCount_ is zeroed after the enchant pass.
	                    Util.ArrayInit(fghter.enchantCount_, (byte)0);
	                }

	            }
	            else
	            {
	                //  フィールドに移る初期化処理

	                //  進入処理
	                loopCounter_ = 0;
	                // Entry path: the form is set up from apdat_.field_ for a new visit.
	                frame_ = 0;
	                fadeType_ = -1;

	                //  定数などの設定
	                field_ = apdat_.field_;
	                cmdBox_ = CommandBox.GetInstance();
	                activeUnit_ = null;

	                // distMap_ and routeMap_ take the field's height by width. Both begin
	                // coordinates start at int.MaxValue, a value no cell index can equal.
	                distMap_ = java.util.JTool.MakeArray<int[][]>(field_.GetHeight(), field_.GetWidth());
	                routeMap_ = java.util.JTool.MakeArray<List<FieldChip[]>[][]>(field_.GetHeight(), field_.GetWidth());
	                distMapBeginX_ = distMapBeginY_ = int.MaxValue;
	                encountGauge_ = 0;
	                encountNum_ = 0;
	                enterEventFin_ = false;
	                advEventFin_ = false;
	                raderObjects_ = new java.util.Vector();
	                raderWait_ = 0;
	                rader_ = 0;
	                raderNoticeNum_ = 0;
	                raderNoticeFrame_ = 0;
	                passageTurn_ = false;

	                apdat_.save_.ints[45] = 0;
	                apdat_.save_.ints[46] = 0;

	                //  敵チームの切り替え
	                if (!field_.stage_.IsChallenge())
	                {
	                    // Only non-challenge stages clear the old teams here; challenge stages
	                    // replace otherTeams_ with a new list further down.
	                    otherTeams_.Clear();
	                }

	                //  記録しているランク情報の復帰
	                for (int i = 0; i < apdat_.members_.Size(); ++i)
	                {
	                    data.Character ch = (data.Character)apdat_.members_.ElementAt(i);
	                    // Every party member gets the same teamRank_, read from save_.ints[30].
	                    ch.teamRank_ = (int)apdat_.save_.ints[30];
	                }

	                //  フィールド独自のイメージを解放
	                apdat_.imgOffScreen_ = null;

	                //  必要なファイルをすべて読み込む
	                apdat_.ReadyResource(true);

				    //  FieldFormでロードされたイメージの圧縮
				    bririlin.unity.ui.ImageAtlasManager atlasManager = bririlin.unity.ui.ImageAtlasManager.GetInstance();
				    // Only atlas 0 is compacted, and only when at least one atlas exists.
				    if (atlasManager.GetAtlasCount() > 0) atlasManager.GetAtlas(0).Compaction();
				
				    //  新着表示をオフ
				    if (field_.quest_ != null)
				    {
				        // A quest takes priority: when field_.quest_ is set, the stage's new_ flag
				        // is left alone.
				        field_.quest_.new_ = false;
				    }
				    else if (field_.stage_ != null)
				    {
				        field_.stage_.new_ = false;
				    }

	                if (field_.quest_ == null)
	                {
	                    // save_.ints[32] counts only entries made without a quest.
	                    apdat_.save_.ints[32]++;
	                }

	                //  傭兵の遠征回数加算
				    for (int i = 0; i < apdat_.battleTeam_.Length; i++)
				    {
				        data.Character ch = apdat_.battleTeam_[i];
				        // Each mercenary in the battle team gets one more sortie per field entry;
				        // empty slots are skipped.
				        if (ch != null && ch.IsMercenary()) ch.sortieCount_ = ch.sortieCount_ + 1;
				    }
	
	                //  フィールドで使用するイメージを読み込む
	                InitOffscreen();

	                //  サブメニューの作成
	                if (menu_ == null)
	                {
	                    // The submenu is created on the first entry and reused on later ones.
	                    menu_ = new SubForm(2, 5, 39);
	                }

	                //  変数の初期化
	                loopCounter_ = 0;
					frame_ = 0;

	                apdat_.objects_.RemoveAllElements();

	                //  飛行機データの初期化
	                for (int y = 0; y < field_.mapchips_.Length; ++y)
	                {
	                    // Each chip carrying a charaUnit_ passes that unit's fighter to
	                    // UpdateAirplaneResource, one fighter per call.
	                    for (int x = 0; x < field_.mapchips_[y].Length; ++x)
	                    {
	                        FieldChip mc = field_.mapchips_[y][x];
	                        if (mc != null && mc.charaUnit_ != null)
	                        {
	                            apdat_.UpdateAirplaneResource(new Fighter[] { mc.charaUnit_.fighter_ });
	                        }
	                    }
	                }

	                //  必要ならデフォルトのキャラクターを4番目に搭乗させる
	                if (!apdat_.Check(4L))
	                {
	                    // When apdat_.Check(4L) is false, characters_[1] overwrites battle team
	                    // slot 3 and gets a freshly built default airplane.
	                    data.Character chPenta = apdat_.characters_[1];
	                    apdat_.battleTeam_[3] = (chPenta);
	                    chPenta.plane_ = (chPenta.MakeDefaultAirplane(true));
	                }

	                // Assigning to both makes field_.myGroup_ and myGroup_ refer to the same new
	                // group.
	                field_.myGroup_ = myGroup_ = new FieldGroup();
	                myGroup_.Init(field_, null, 0);

	                for (int i = 0; i < apdat_.battleTeam_.Length; ++i)
	                {
	                    data.Character c = apdat_.battleTeam_[i];
	                    // A slot that is empty or has no plane is skipped, so that front position
	                    // is never set and stays as Init left it.
	                    if (c == null || c.plane_ == null)
	                    {
	                        continue;
	                    }

	                    //  戦闘に出る前に、重量過多の戦闘機の弾数を調整しておく
	                    if (c.plane_.IsWeightOver())
	                    {
	                        // Overweight planes have their magazines adjusted before the fighter
	                        // is built from the plane.
	                        c.plane_.AdjustAllMagazines();
	                    }

	                    //  戦闘機の初期化
	                    Fighter f = new Fighter();
	                    f.Init(2, c.plane_, 1, c, 0, 100, 100, false, 0);
	                    f.SetShapeParts();
	                    f.SetPosition(0, 0, 3000);

	                    // In quests of type 2, only the fighter in slot 3 is marked as an escort.
	                    if (field_.quest_ != null && field_.quest_.questType_ == 2 && i == 3)
	                    {
	                        f.escort_ = true;
	                    }

	                    //  予備武器の設定
	                    Parts[] ps = c.plane_.parts_[1];
	                    // Spare weapons: each slot-1 part's useMax_ is saved, magazines are
	                    // adjusted, and the adjusted value is moved to advUseMax_ while useMax_
	                    // gets the saved value back. For example, useMax_ 8 adjusted to 6 ends
	                    // with advUseMax_ 6 and useMax_ 8.
	                    int[] pe = new int[ps.Length];
	                    for (int j = 0; j < ps.Length; j++)
	                    {
	                        if (ps[j] != null) pe[j] = ps[j].useMax_;
	                    }
	                    c.plane_.AdjustAllMagazines();
	                    for (int j = 0; j < ps.Length; j++)
	                    {
	                        if (ps[j] == null) continue;
	                        ps[j].advUseMax_ = ps[j].useMax_;
	                        ps[j].useMax_ = pe[j];
	                    }

	                    for (int j = 0; j < c.plane_.parts_[1].Length; ++j)
	                    {
	                        if (c.plane_.parts_[1][j] == null)
	                        {
	                            continue;
	                        }

	                        // Each slot-1 part is then refilled to whatever GetUseMax() returns.
	                        c.plane_.parts_[1][j].useNum_ = c.plane_.parts_[1][j].GetUseMax();
	                    }

	                    //  フィールドユニットの初期化
	                    FieldUnit fu = new FieldUnit();
						// The first Init argument is 1 for slots 2 and up on challenge stages,
						// otherwise only for the last battle team slot. With four slots, that is
						// slots 2 and 3 versus slot 3 only.
						if (field_.stage_.IsChallenge())
	                    {
	                        fu.Init((i >= 2) ? 1 : 0, f);
	                    }
	                    else
	                    {
	                        fu.Init((i == apdat_.battleTeam_.Length - 1) ? 1 : 0, f);
	                    }
	                    myGroup_.SetFrontUnit(fu, i);
	                }

	                for (int i = 0; i < apdat_.statusBox_.Length; ++i)
	                {
	                    // Every status box is replaced. Boxes beyond the length of units_ get a
	                    // null unit.
	                    apdat_.statusBox_[i] = new game.StatusBox(i);
	                    if (i < myGroup_.units_.Length)
	                    {
		                    apdat_.statusBox_[i].SetUnit(myGroup_.units_[i]);
	                    }
	                    else
	                    {
		                    apdat_.statusBox_[i].SetUnit(null);
	                    }
	                }

	                for (int x = 0; x < myGroup_.units_.Length; ++x)
	                {
	                    FieldUnit f = myGroup_.units_[x];
	                    if (f != null)
	                    {
	                        // Speech-bubble state is set up for each present unit.
	                        f.InitFukidashi();
	                    }
	                }

	                //  初期位置
	                int[] start = null;

	                if (field_.stage_.IsChallenge())
	                {
	                    // Challenge weight map: a cell starts at 100 only if its eventId_ is -1,
	                    // 6, 4 or 5. All other cells stay at 0 and can never be picked.
	                    int[][] weightMap = new int[field_.mapchips_.Length][];
	                    for (int i = 0; i < field_.mapchips_.Length; ++i)
	                    {
	                        weightMap[i] = new int[field_.mapchips_[i].Length];
	                        for (int j = 0; j < field_.mapchips_[i].Length; ++j)
	                        {
	                            FieldChip mc = field_.mapchips_[i][j];
	                            if (mc == null || !mc.IsCell()) continue;
	                            if (mc.eventId_ == -1
	                                || mc.eventId_ == 6
	                                || mc.eventId_ == 4
	                                || mc.eventId_ == 5)
	                            {
	                                weightMap[i][j] = 100;
	                            }
	                        }
	                    }

	                    for (int i = 0; i < field_.mapchips_.Length; ++i)
	                    {
	                        for (int j = 0; j < field_.mapchips_[i].Length; ++j)
	                        {
	                            FieldChip mc = field_.mapchips_[i][j];
	                            if (mc == null) continue;

	                            int dist = 0;
	                            // The start point, the goal point and map events of type 4 become
	                            // sources with dist 6. Other chips are skipped.
	                            if ((j == field_.startPoint_[0] && i == field_.startPoint_[1])
	                                || (j == field_.goalPoint_[0] && i == field_.goalPoint_[1]))
	                            {
	                                dist = 6;
	                            }
	                            if (mc.eventId_ >= 100
	                                && apdat_.mapEventData_[mc.eventId_ - 100].type_ == 4)
	                            {
	                                dist = 6;
	                            }
	                            if (dist <= 0) continue;

	                            for (int y = 0; y < field_.mapchips_.Length; ++y)
	                            {
	                                for (int x = 0; x < field_.mapchips_[y].Length; ++x)
	                                {
	                                    int wx = x - j;
	                                    int wy = y - i;
	                                    // Every cell's weight is capped by Easing of its distance
	                                    // from the source minus dist / 2. For example, a cell 4
	                                    // apart passes 4 - 3 = 1. A weight only ever goes down
	                                    // here.
	                                    float ir = bririlin.unity.m3d4.util3d.FastMath.Sqrt(wx * wx + wy * wy);
	                                    int val = bririlin.unity.graph.Graph.Easing(0, 100, dist, (int)ir - dist / 2, 0);
	                                    if (weightMap[y][x] > val)
	                                    {
	                                        weightMap[y][x] = val;
	                                    }
	                                }
	                            }
	                        }
	                    }

	                    // Each entry is { weight, x, y } for a cell whose final weight is still
	                    // positive.
	                    List<int[]> mapList = new List<int[]>();
	                    for (int i = 0; i < field_.mapchips_.Length; ++i)
	                    {
	                        for (int j = 0; j < field_.mapchips_[i].Length; ++j)
	                        {
	                            if (weightMap[i][j] > 0)
	                            {
	                                mapList.Add(new int[] { weightMap[i][j], j, i });
	                            }
	                        }
	                    }

	                    //  ランダムの初期化
	                    main.Util.Randomize(java.lang.JSystem.CurrentTimeMillis());

	                    //  敵チームの作成
	                    otherTeams_ = new List<OtherTeam>();
	                    foreach (data.Character[] chs in apdat_.challengeOtherTeams_)
	                    {
	                        // If no weight is left, this team is skipped and never added to
	                        // otherTeams_.
	                        int sum = 0;
	                        for (int i = 0; i < mapList.Count; ++i)
	                        {
	                            sum += mapList[i][0];
	                        }

	                        if (sum <= 0)
	                        {
	                            continue;
	                        }

	                        // Roulette pick: ir becomes the index of the first entry whose running
	                        // total exceeds the drawn value. With weights 30, 50, 20 and a draw of
	                        // 60, the totals run 30 then 80, so index 1 is chosen.
	                        int ir = main.Util.Random(sum);
	                        sum = 0;
	                        for (int i = 0; i < mapList.Count; ++i)
	                        {
	                            sum += mapList[i][0];
	                            if (ir < sum)
	                            {
	                                ir = i;
	                                break;
	                            }
	                        }

	                        int[] map = mapList[ir];
	                        // After a pick, every entry's weight is capped by Easing of its
	                        // distance from the chosen cell minus 5, over a span of 10. This
	                        // changes the weights for the teams placed after it.
	                        for (int i = 0; i < mapList.Count; ++i)
	                        {
	                            int wx = mapList[i][1] - map[1];
	                            int wy = mapList[i][2] - map[2];
	                            float fr = bririlin.unity.m3d4.util3d.FastMath.Sqrt(wx * wx + wy * wy);
	                            int val = bririlin.unity.graph.Graph.Easing(0, 100, 10, (int)fr - 5, 0);
	                            if (val < mapList[i][0])
	                            {
	                                mapList[i][0] = val;
	                            }
	                        }

	                        OtherTeam ot = new OtherTeam(chs);
	                        otherTeams_.Add(ot);
	                        FieldGroup fg = ot.group_;
	                        fg.Init(field_, null, 2);

	                        for (int i = 0; i < chs.Length; ++i)
	                        {
	                            data.Character c = chs[i];
	                            if (c == null || c.plane_ == null)
	                            {
	                                continue;
	                            }

	                            // Rival fighters get the same fighter init and spare-weapon split
	                            // as the player's, without the overweight or escort checks.
	                            Fighter f = new Fighter();
	                            f.Init(2, c.plane_, 1, c, 0, 100, 100, false, 0);
	                            f.SetShapeParts();
	                            f.SetPosition(0, 0, 3000);

	                            //  予備武器の設定
	                            Parts[] ps = c.plane_.parts_[1];
	                            int[] pe = new int[ps.Length];
	                            for (int j = 0; j < ps.Length; j++)
	                            {
	                                if (ps[j] != null) pe[j] = ps[j].useMax_;
	                            }
	                            c.plane_.AdjustAllMagazines();
	                            for (int j = 0; j < ps.Length; j++)
	                            {
	                                if (ps[j] == null) continue;
	                                ps[j].advUseMax_ = ps[j].useMax_;
	                                ps[j].useMax_ = pe[j];
	                            }

	                            for (int j = 0; j < c.plane_.parts_[1].Length; ++j)
	                            {
	                                if (c.plane_.parts_[1][j] == null)
	                                {
	                                    continue;
	                                }

	                                c.plane_.parts_[1][j].useNum_ = c.plane_.parts_[1][j].GetUseMax();
	                            }

	                            FieldUnit fu = new FieldUnit();
	                            // In a rival team, slots 2 and up get Init argument 1, as on the
	                            // player's challenge path.
	                            fu.Init((i >= 2) ? 1 : 0, f);
	                            fg.SetFrontUnit(fu, i);
	                        }

	                        ot.unit_ = fg.GetMainUnit();
	                        // The team is placed at the chosen cell's center at height 20 with
	                        // direction 0. The start variable is reused for the player below.
	                        start = Field.GetCellCenter(map[1], map[2]);
	                        ot.unitX_ = start[0];
	                        ot.unitY_ = start[1];
	                        ot.unitH_ = 20;
	                        ot.unitDir_ = 0;
	                    }
	                }

	                main.zext.ZExtension.SetEnable(false);

	                // insertScriptIndex_ is reset along with the script list.
	                ChangeState(0);
                    insertScriptIndex_ = -1;
	                ClearScript();

	                unit_ = myGroup_.GetMainUnit();
	                start = Field.GetCellCenter(field_.startPoint_[0], field_.startPoint_[1]);
	                // The player is placed at the start cell's center, shifted 540 toward lower x,
	                // at height 20 facing direction 0.
	                SetUnitPosition(start[0] - 540, start[1], true);
	                unitH_ = 20;
	                unitDir_ = 0;
	                unitVisible_ = true;

	                //	チップを開ける
					java.util.Vector cps = new java.util.Vector();
	                java.util.Vector qcps = new java.util.Vector();
					java.util.Vector tcps = new java.util.Vector();
	                int townOpenNum = 0;
				
				    // Chip opening: each cell is visible if the stage already marked its src_
				    // position, if it is the start cell, if it has event flag 1, or if its map
				    // event is not in state 2 and passes Check(1).
				    for (int y = 0; y < field_.mapchips_.Length; y++)
				    {
				        for (int x = 0; x < field_.mapchips_[y].Length; x++)
				        {
				            FieldChip mc = field_.mapchips_[y][x];

				            //	マス目でなければ飛ばす
				            if (!mc.IsCell())
				            {
				                continue;
				            }
		
				            //	最初から表示しとくとこはオートでONにしとく
				            //  移動開始位置は最初からON
				            bool visible = false;
				            if (mc.src_ != null) visible = (field_.stage_.visibleMapChips_[mc.src_[1]][mc.src_[0]] != 0);
				            if (x == field_.startPoint_[0] && y == field_.startPoint_[1]) visible = true;
				            if (mc.CheckEventFlag(1)) visible = true;
				            if (mc.eventId_ >= 100)
				            {
				                data.MapEventData md = apdat_.mapEventData_[mc.eventId_ - 100];
				                if (md.state_ != 2 && md.Check(1))
				                {
				                    visible = true;
				                }
				            }

	                        //	ブラインド
	                        mc.blind_ = (visible) ? 0 : 100;
							
				            // Map events on visible cells move from state 0 to state 1; other
				            // states are left as they are.
				            if (visible && mc.eventId_ >= 100)
				            {
				                data.MapEventData mapdat = apdat_.mapEventData_[mc.eventId_ - 100];
				                if (mapdat.state_ == 0)
				                {
				                    mapdat.ChangeState(1);
				                }
				            }

	                        // cps gathers all cells, qcps the hidden ones, and tcps the hidden
	                        // chips with eventId_ 6. Visible eventId_ 6 chips are only counted.
	                        cps.AddElement(mc);
	                        if (!visible) qcps.AddElement(mc);
	                        if (mc.eventId_ == 6)
	                        {
	                            if (visible)
	                            {
	                                ++townOpenNum;
	                            }
	                            else
	                            {
	                                tcps.AddElement(mc);
	                            }
	                        }
				        }
				    }
	
				    // If no eventId_ 6 chip is visible but some are hidden, one of them is chosen
				    // at random, opened and taken out of qcps.
				    if (townOpenNum == 0 && tcps.Size() > 0)
				    {
						int r = Util.Random(tcps.Size());
	                    FieldChip mc = (FieldChip)tcps.ElementAt(r);
	                    mc.Open(true);
	                    qcps.RemoveElement(mc);
	                }

				    // The rows take the first row's length. Each weight depends only on x: Easing
				    // over the cell's horizontal offset from the start, relative to the
				    // start-to-goal span. Every cell in a column gets the same weight.
				    int[][] weights = java.util.JTool.MakeArray<int[][]>(field_.mapchips_.Length, field_.mapchips_[0].Length);
				    for (int y = 0; y < weights.Length; ++y)
				    {
				        for (int x = 0; x < weights[y].Length; ++x)
				        {
				            FieldChip mc = field_.mapchips_[y][x];
				            int fromSX = x - field_.startPoint_[0];
				            int toSX = field_.goalPoint_[0] - field_.startPoint_[0];
				            weights[y][x] = bririlin.unity.graph.Graph.Easing(100, 10, toSX, fromSX, 40);
				        }
				    }

				    // The target share of open cells is 15 percent when data_.type_ is nonzero,
				    // otherwise 30. The ratio uses integer division: with 40 cells and a target of
				    // 30, 11 open gives 27 and the loop continues, while 12 open gives 30 and it
				    // stops. The loop also stops when no hidden weight remains.
				    int checkOpenNum = (field_.data_.type_ != 0) ? 15 : 30;
				    while (((cps.Size() - qcps.Size()) * 100 / cps.Size()) < checkOpenNum)
				    {
						int sum = 0;
				        for (int i = 0; i < qcps.Size(); ++i)
				        {
				            FieldChip mc = (FieldChip)qcps.ElementAt(i);
				            sum += weights[mc.yi_][mc.xi_];
				        }
	                    if (sum <= 0) break;

				        // Same roulette pick as for rival teams; the chosen hidden cell is opened
				        // and removed from qcps.
				        int r = Util.Random(sum);
				        sum = 0;
				        for (int i = 0; i < qcps.Size(); ++i)
				        {
				            FieldChip mc = (FieldChip)qcps.ElementAt(i);
				            sum += weights[mc.yi_][mc.xi_];
				            if (r < sum)
				            {
				                mc.Open(true);
				                qcps.RemoveElement(mc);
				                break;
				            }
				        }
				    }

				    //	一時ブラインドの更新
				    for (int y = 0; y < field_.mapchips_.Length; ++y)
				    {
				        for (int x = 0; x < field_.mapchips_[y].Length; ++x)
				        {
				            FieldChip mc = field_.mapchips_[y][x];
				            if (mc.src_ == null) continue;
	                        if (mc.blind_ >= 100)
	                        {
	                            field_.stage_.visibleMapChips_[mc.src_[1]][mc.src_[0]] = 0;
	                        }
	                        else if (mc.IsCell())
	                        {
	                            field_.stage_.visibleMapChips_[mc.src_[1]][mc.src_[0]] = 2;
	                        }
	                        else
	                        {
	                            field_.stage_.visibleMapChips_[mc.src_[1]][mc.src_[0]] = 1;
	                        }
				        }
				    }

	                //  ソースからチップ情報を逆引きするマップの作成
	                FieldChip[][] srcMap = java.util.JTool.MakeArray<FieldChip[][]>(field_.stage_.height_, field_.stage_.width_);
	                for (int y = 0; y < field_.mapchips_.Length; ++y)
	                {
	                    for (int x = 0; x < field_.mapchips_[y].Length; ++x)
	                    {
	                        FieldChip mc = field_.mapchips_[y][x];
	                        if (mc.src_ != null)
	                        {
	                            srcMap[mc.src_[1]][mc.src_[0]] = mc;
	                        }
	                    }
	                }

	                //  救助・収集依頼の確認
	                for (int i = 0; i < apdat_.questList_.Size(); ++i)
	                {
	                    // An active (state 1) type 4 quest for this stage with a rescue position
	                    // turns that chip into event 9 and links the quest to it.
	                    Quest quest = (Quest)apdat_.questList_.ElementAt(i);
	                    if (quest.state_ != 1) continue;
	                    if (quest.questType_ != 4) continue;
	                    if (quest.GetStage() != apdat_.field_.stage_) continue;
	                    if (quest.rescueX_ == -1) continue;
	                    FieldChip mc = srcMap[quest.rescueY_][quest.rescueX_];
	                    mc.eventId_ = 9;
	                    mc.quest_ = quest;
	                }

	                //  ドロップアイテム情報の選別
	                for (int i = 0; i < field_.stage_.fieldDropItems_.Size(); ++i)
	                {
	                    DataPack ipk = (DataPack)field_.stage_.fieldDropItems_.ElementAt(i);
	                    int x = ipk.opt_[1];
	                    int y = ipk.opt_[2];
	                    // Drop items whose opt_[1], opt_[2] position has no chip are removed from
	                    // the stage list. i is stepped back so the shifted element is not skipped.
	                    // Every other item is attached to its chip, which becomes event 8.
	                    if (srcMap[y][x] == null)
	                    {
	                        field_.stage_.fieldDropItems_.RemoveElementAt(i); --i;
	                        continue;
	                    }
	                    srcMap[y][x].fieldDropItem_ = ipk;
                        srcMap[y][x].eventId_ = 8;
	                }

	                //	カードの挿入
	                cmdBox_.Init(0);
	                cmdBox_.SetMode(2);
	                // The box is reset, every card is marked unopened and visible, and the box is
	                // left inactive.
	                for (int i = 0; i < apdat_.cards_.Size(); ++i)
	                {
	                    Card c = (Card)apdat_.cards_.ElementAt(i);
	                    c.open_ = 0;
	                    c.visible_ = true;
	                }
	                cmdBox_.SetActive(false);

	                //  レーダーマーカーの再計算
	                ResetRaderChips();

	                // Sale items are redrawn only when this field has a town.
	                data.TownData town = field_.GetTown();
	                if (town != null)
	                {
	                    //  アイテムの再抽選
	                    town.UpdateSaleItems();
	                }

	                //  残り時間の延長効果
	                int addTimeNum = 0;
	                int addTimePer = 0;
	                // Each unit's enchantPotence_[64] adds a flat amount and a percentage. The
	                // flat sum is added first and the percentage applies to that total. For
	                // example, 100 + 20 = 120, then 10 percent adds 12 for 132, with integer
	                // truncation.
	                for (int i = 0; i < myGroup_.units_.Length; ++i)
	                {
	                    FieldUnit fu = myGroup_.units_[i];
	                    if (fu == null) continue;
	                    addTimeNum += fu.fighter_.enchantPotence_[64].GetNumber();
	                    addTimePer += fu.fighter_.enchantPotence_[64].GetPercent();
	                }
	                field_.timeLimit_ += addTimeNum;
	                field_.timeLimit_ += field_.timeLimit_ * addTimePer / 100;

	            }

	            // Both paths continue here. A new viewport becomes the only entry in
	            // viewportList_.
	            viewScreen_ = new game.field.Viewport();
	            apdat_.viewportList_ = new java.util.Vector();
	            apdat_.viewportList_.AddElement(viewScreen_);

	            // unitList_ is walked here, not units_, and Ready is called on each non-null
	            // entry.
	            for (int i = 0; i < myGroup_.unitList_.Size(); ++i)
	            {
	                FieldUnit fu = (FieldUnit)myGroup_.unitList_.ElementAt(i);
	                if (fu != null)
	                {
	                    fu.Ready();
	                }
	            }

	            screenEffectType_ = -1;
	            screenEffectFrame_ = 0;

	            bgm_ = 11;

	            //  エンカウント補助の方の値をチェック
	            encountGaugeUpValue_ = myGroup_.GetEncountGaugeUp();
				fukidashiVisibleFrame_ = 100;

	            //  オフスクリーンの作成
	            offField_ = Offscreen.CreateOffscreen(DynamicRenderField, StaticRenderField, GetLayoutField, -1, 1);
	            offscreen_ = Offscreen.CreateOffscreen(DynamicRender, null, GetLayout, 0, 1);

	            SpecialButtonEnable = false;
	            TouchCardReset = false;
	            TouchRecovery = -1;
				return true;
		}

		/// <summary>
		/// Layout callback for offscreen_: the game view's current width and height, ARGB32 pixels
		/// and nearest-neighbour filtering.
		/// </summary>
		void GetLayout(out int width, out int height, out Format format, out bririlin.unity.ui.Image.Filter filterMode)
		{
			width = view_.GetGameWidth();
			height = view_.GetGameHeight();
			format = bririlin.unity.ui.Image.Format.ARGB32;
			filterMode = bririlin.unity.ui.Image.Filter.NEAREST;
		}

	}
}
