/*
 * Init prepares one SubForm screen, selected by type_, before it is shown. It first resets the
 * shared animation, jingle and worker-thread fields. It then runs one long if/else chain in which
 * each branch reads game state from apdat_, builds that screen's working lists (list1_, qlist1_,
 * ary1_, aryList_, tabs_ and similar) and picks a starting page_ or select_. Many branches also
 * fire a one-time tutorial or greeting through CheckAlreadyEvent and ExecEvent. Many branches also
 * depend on fields the caller set before Init, such as chara_, airplane_, list1_, ary1_, floor_
 * and arg1_. A few branches return early: some push a child dialog, some pop the form, and some
 * return true without calling SetSoftlabel. A second chain handles the external-page, billing and
 * hangar screens, and after that every remaining path calls SetSoftlabel and returns true.
 */
using System;
using System.Collections.Generic;

using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.graphics;
using bririlin.unity.util;
using bririlin.unity.io;

namespace form {
public partial class SubForm : MyFormBase, java.lang.JRunnable
{
	/// <summary>
	/// Branches often keep a list1_, tabs_, airplane_, chara_ or floor_ that is already non-null,
	/// so these fields must be assigned or cleared by whoever creates the form before Init runs.
	/// Whatever base.Init returns is discarded. This method returns true except where a branch
	/// returns the result of Push or Pop.
	/// </summary>
	public override bool Init() {
		base.Init();
		// A jingle_ of -1 means no jingle. The result, event and reward branches later set it to
		// 4, or to 5 for a lost arena match.
		jingle_ = -1;
		frame_ = 0;
		// th_ and thState_ are cleared so that state left by an earlier run cannot leak into the
		// lottery, billing and arena branches, which start a worker with ThreadStart.
		th_ = null;
		thState_ = 0;

		// This is a scratch Vector that many branches reuse. Every branch that uses it assigns a
		// fresh Vector first, so contents never carry over from one list to the next.
		java.util.Vector qlist = new java.util.Vector();

		// Column 5 of this screen type's configData_ row marks screens that reserve an auto save.
		// The reservation only happens while the form at index 0 of the form manager has id 2.
		if(configData_[type_][5] == 1 && formMan_.GetForm(0).GetId() == 2) {
			apdat_.frmGame_.ReserveAutoSave = true;
		}

		if(type_ == TYPE_MAIN_MENU) {
			// menus_ is cleared so the AddMenu calls below build the main menu from nothing
			// instead of appending to a list left from an earlier opening.
			menus_ = null;
			AddMenu(11, 1);
			AddMenu(14, 1);
			if(apdat_.Check(1L << 44)) {
				AddMenu(40, 1);
			}
			AddMenu(10, 1);
			if(apdat_.Check((1L << 41) | (1L << 12) | (1L << 10) | (1L << 6))) {
				AddMenu(16, 1);
			}
			AddMenu(17, 1);
			AddMenu(0, 1);
			// Save slot 117 holds an item index, and -1 means none. The slot is reset when the
			// referenced item has no stock left, so later code never points at an empty item. The
			// tool-selection branch applies the same reset.
			if((int)apdat_.save_.ints[117] != -1 && apdat_.itemData_[(int)apdat_.save_.ints[117]].GetStock() <= 0L) {
				apdat_.save_.ints[117] = (bririlin.unity.util.SecureInt)(-1);
			}
			value1_ = 0;
			// The time at which the menu opened. value1_ and selects_ start at zero for the menu's
			// own counters and its cursor.
			valueL1_ = main.AppData.GetTimeMillis();
			selects_ = new int[2];

			// This builds an inverse table from display position to GUESTCHARAS row, using column
			// 2 of each row as its position. For example, if column 2 holds 2, 0, 1, the table
			// becomes [1, 2, 0]. Column 2 must contain each value from 0 to Length-1 exactly once.
			// An out-of-range value throws, and a repeated value leaves a position at 0.
			int[] guestCharaIndexTable = new int[main.AppData.GUESTCHARAS.Length];
			for(int i = 0; i < main.AppData.GUESTCHARAS.Length; i++) {
				guestCharaIndexTable[main.AppData.GUESTCHARAS[i][2]] = i;
			}
			List<int[]> guestCharaList = new List<int[]>();
			// Guests are visited in display order. Bit j of save int 135 decides whether the guest
			// in GUESTCHARAS row j is included, and column 0 of that row indexes characters_. Each
			// qlist1_ entry is a one-element array holding the character id.
			for(int i = 0; i < guestCharaIndexTable.Length; i++) {
				int j = guestCharaIndexTable[i];
				if(BitUtil.Check((int)apdat_.save_.ints[135], 1 << j)) {
					data.Character guest = apdat_.characters_[main.AppData.GUESTCHARAS[j][0]];
					guestCharaList.Add(new int[]{ guest.id_ });
				}
			}
			qlist1_ = guestCharaList.ToArray();

			apdat_.frmGame_.ResetOffscreen();

			// A fresh harvest panel is created every time the main menu is initialised.
			harvestPanel_ = game.ui.HarvestPanel.Create();
		}
		else if(type_ == TYPE_SYSTEM_MENU) {
			AddMenu(1, 1);
			AddMenu(2, 1);
			AddMenu(3, 1);
			// The second AddMenu argument is a state value. Throughout this method it is 1, 0 or
			// -1. Here it depends on whether MyFriend reports a registered friend.
			AddMenu(18, system.friend.MyFriend.GetInstance().CheckRegistFriend() ? 1 : 0);
			if(bririlin.common.cfg.Config.PTW) {
				AddMenu(36, 1);
			}
		}
		else if(type_ == TYPE_ACTION_MENU) {
			// There are six rows of [row index, flag], all starting with flag 1. UpdateLaboMenu
			// runs after these defaults are written, and rows 1 to 3 are read afterwards, so it
			// can change those flags before they are used.
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 6, 2 });
			for(int i = 0; i < qlist1_.Length; i++) {
				qlist1_[i][0] = i;
				qlist1_[i][1] = 1;
			}
			UpdateLaboMenu();
			bool labo1Idle = apdat_.hangar_.GetIdleFloors(2) > 0;
			bool labo2Idle = apdat_.hangar_.GetIdleFloors(3) > 0;
			bool checkToolCafe = apdat_.Check(1L << 41);

			// The stock of every toolCafes_ item is added up, each cast to int. The menu entry
			// gets state -1 when the total is zero.
			int stockCafe = 0;
			for(int i = 0; i < apdat_.toolCafes_.Length; i++) {
				data.ItemData item = apdat_.toolCafes_[i];
				stockCafe += (int)item.GetStock();
			}
			if(checkToolCafe) AddMenu(39, stockCafe > 0 ? 1 : -1);
			if(apdat_.Check(1L << 6)) AddMenu(12, 1);
			// The nested ternary gives three states. The state is 0 when hangar kind 2 has no idle
			// floor, -1 when it has one but row 1's flag is 0, and 1 otherwise. Entries 22 and 23
			// below apply the same rule to kind 3 using rows 2 and 3.
			if(apdat_.Check(1L << 10)) AddMenu(15, !labo1Idle ? 0 : qlist1_[1][1] == 0 ? -1 : 1);
			if(apdat_.Check(1L << 12)) {
				AddMenu(22, !labo2Idle ? 0 : qlist1_[2][1] == 0 ? -1 : 1);
				AddMenu(23, !labo2Idle ? 0 : qlist1_[3][1] == 0 ? -1 : 1);
			}
		}
		else if(type_ == TYPE_TEAM_MENU) {
			AddMenu(19, 1);
			AddMenu(20, 1);
			AddMenu(24, 1);
			AddMenu(37, 1);
			if((int)apdat_.save_.ints[126] > 0 || cfg.MyConfig.LTCHECK) {
				AddMenu(43, 1);
			}
		}
		else if(type_ == TYPE_COMPOSE_MENU) {
			// parts starts true when loose parts exist. Otherwise the three loops look for any
			// part mounted on an owned plane, and the !parts test in each loop condition stops the
			// scan at the first one found.
			bool parts = apdat_.parts_.Size() > 0;
			for(int i = 0; i < apdat_.airplanes_.Size() && !parts; i++) {
				game.Airplane plane = (game.Airplane)apdat_.airplanes_.ElementAt(i);
				for(int j = 0; j < plane.parts_.Length && !parts; j++) {
					for(int k = 0; k < plane.parts_[j].Length && !parts; k++) {
						if(plane.parts_[j][k] != null) parts = true;
					}
				}
			}
			AddMenu(41, apdat_.airplanes_.Size() > 0 ? 1 : 0);
			AddMenu(42, parts ? 1 : 0);
		}
		else if(type_ == TYPE_SAVE_MENU) {
			AddMenu(6, 1);
			AddMenu(8, 1);
			InitTitle();
		}
		else if(type_ == TYPE_TALK) {
			// Index 3 is a placeholder that becomes 0 or 5 depending on whether apdat_ flag 4 is
			// set. If it becomes 0, the next check can change it again.
			if(humanCharaIndex_ == 3) {
				if(apdat_.Check(4L)) {
					humanCharaIndex_ = 0;
				}
				else {
					humanCharaIndex_ = 5;
				}
			}
			// While the form at index 0 has id 3 or 4, index 0 is replaced by 1 if a member of
			// battleTeam_ has character id 1, and by 2 if none does.
			if(humanCharaIndex_ == 0) {
				FormBase rootForm = formMan_.GetForm(0);
				if(rootForm.GetId() == 3 || rootForm.GetId() == 4) {
					bool hasLeader = false;
					for(int i = 0; i < apdat_.battleTeam_.Length; i++) {
						if(apdat_.battleTeam_[i] != null && apdat_.battleTeam_[i].id_ == 1) hasLeader = true;
					}
					if(hasLeader) {
						humanCharaIndex_ = 1;
					}
					else {
						humanCharaIndex_ = 2;
					}
				}
			}
			// A fighter_ that the caller already set is kept. One is only built when the index is
			// not -1 and falls inside characters_.
			if(humanCharaIndex_ != -1 && humanCharaIndex_ < apdat_.characters_.Length && fighter_ == null) {
				fighter_ = apdat_.GetFieldFighter(apdat_.characters_[humanCharaIndex_]);
			}
		}
		else if(type_ == TYPE_MANUAL) {
			// The manual's text box is smaller in Japanese mode. Outside it the box is larger,
			// with wider line spacing and an explicit font size of 10. The text for page_ is set
			// and then laid out by Flush.
			textLay_ = new TextLayout(true, false);
			if(MyFormBase.Jp()) {
				textLay_.SetSize(146f, 124f);
				textLay_.SetLineSpace(6);
			} else {
				textLay_.SetSize(186f, 150f);
				textLay_.SetLineSpace(7);
				textLay_.SetFontSize(10);
			}
			textLay_.SetTextCheckSize(-1);
			textLay_.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
			textLay_.SetText(apdat_.manualTexts_[page_]);
			textLay_.Flush();
		}
		else if(type_ == TYPE_CONFIG) {
			value1_ = (int)apdat_.save_.ints[8];
		}
		else if(type_ == TYPE_SAVE) {
			InitDialog(MyFormBase.LT("ゲームセーブ中"), string.Empty);
		}
		else if(type_ == TYPE_AUTO_SAVE || type_ == TYPE_NEWS) {
		}
		else if(type_ == TYPE_EVENT) {
			// There are seven resource slots for event graphics. Every branch that calls SetEvent
			// allocates this array first.
			resEvents_ = new ResourceManager[7];
			SetEvent(0);
		}
		else if(type_ == TYPE_TEAM_INFO) {
			// Every decoration that is either in state 1 or has an acquired rank above 0 is
			// collected, stored by its index in decorationData_.
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.decorationData_.Length; i++) {
				data.DecorationData deco = apdat_.decorationData_[i];
				if(deco == null) continue;
				if(deco.state_ == 1 || deco.acquireRank_ > 0) {
					qlist.AddElement(new java.lang.JInteger(i));
				}
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
			// This is the bubble sort used throughout this method. For each i, the inner loop
			// walks from the end down to i and swaps out-of-order neighbours, so the smallest key
			// settles at i and equal keys keep their order. For example, sort_ values [30, 10, 20]
			// become [10, 30, 20] and then [10, 20, 30].
			for(int i = 0; i < list1_.Length - 1; i++) {
				for(int j = list1_.Length - 1; j > i; j--) {
					if(apdat_.decorationData_[list1_[j - 1]].sort_ > apdat_.decorationData_[list1_[j]].sort_) {
						main.Util.ArrayChange(list1_, j - 1, j);
					}
				}
			}
			// A 2-row, 4-column grid is filled with -1, then the sorted decoration ids are written
			// row by row using i / 4 and i % 4. Cells left over stay -1.
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 2, 4 });
			main.Util.ArrayInit(qlist1_, -1);
			for(int i = 0; i < list1_.Length; i++) {
				if(list1_[i] == -1) continue;
				data.DecorationData deco = apdat_.decorationData_[list1_[i]];
				qlist1_[i / qlist1_[0].Length][i % qlist1_[0].Length] = deco.id_;
			}
			selects_ = new int[2];
		}
		else if(type_ == TYPE_CHARA_INFO || type_ == TYPE_PILOT_SELECT || type_ == TYPE_CHARA_JOB || type_ == TYPE_CHARA_RECRUIT || type_ == TYPE_CHARA_LAYOFF || type_ == TYPE_MERCENARY_EXPIRED || type_ == TYPE_PUPIL_SELECT || type_ == TYPE_PUPIL_DELETE || type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_ARENA_CHARA_INFO) {
			if(type_ == TYPE_CHARA_RECRUIT) {
				list1_ = new int[ary1_.Size()];
				for(int i = 0; i < list1_.Length; i++) {
					list1_[i] = i;
				}
			}
			// This is the cost of renewing an expired mercenary. It is halved for a friend's team,
			// raised by 10 percent for each contract continuation, and rounded down to a multiple
			// of 50. For example, 1000 for a friend is 500; with 2 continuations, 500 + 500*20/100
			// = 600.
			if(type_ == TYPE_MERCENARY_EXPIRED) { 
				list1_ = new int[]{ chara_.id_ };
				value1_ = chara_.GetMercenaryCost();
				if(apdat_.CheckFriend(chara_.belongTeamId_)) {
					value1_ /= 2;
				}
				int count = chara_.contractContinue_ * 10;
				value1_ += value1_ * count / 100;
				value1_ = (value1_ / 50) * 50;
			}
			if(type_ == TYPE_CHARA_LAYOFF) {
				data.Character[] mercenaries = apdat_.GetMercenaries();
				list1_ = new int[mercenaries.Length];
				for(int i = 0; i < mercenaries.Length; i++) {
					list1_[i] = mercenaries[i].id_;
				}
			}
			if(type_ == TYPE_PUPIL_SELECT || type_ == TYPE_PUPIL_DELETE) {
				list1_ = new int[apdat_.pupilList_.Size()];
				for(int i = 0; i < list1_.Length; i++) {
					data.Character chara = (data.Character)apdat_.pupilList_.ElementAt(i);
					list1_[i] = chara.id_;
				}
			}
			// A character in ary1_ is matched by reference to chara_ to choose the starting page.
			if(type_ == TYPE_ARENA_CHARA_INFO) {
				list1_ = new int[ary1_.Size()];
				for(int i = 0; i < list1_.Length; i++) {
					list1_[i] = i;
					if(ary1_.ElementAt(i) == (object)chara_) page_ = i;
				}
			}
			// If no earlier step and no caller supplied list1_, every member's id is listed. Both
			// inner branches currently build the same list.
			if(list1_ == null) {
				qlist = new java.util.Vector();
				if(type_ == TYPE_CHARA_JOB) {
					for(int i = 0; i < apdat_.members_.Size(); i++) {
						data.Character item = (data.Character)apdat_.members_.ElementAt(i);
						qlist.AddElement(new java.lang.JInteger(item.id_));
					}
				} else {
					for(int i = 0; i < apdat_.members_.Size(); i++) {
						data.Character chara = (data.Character)apdat_.members_.ElementAt(i);
						qlist.AddElement(new java.lang.JInteger(chara.id_));
					}
				}
				list1_ = main.Util.IntegerVectorToIntAry(qlist);
			}
			// The starting page is the first list1_ entry equal to chara_'s id. page_ is left
			// unchanged when none matches.
			if(chara_ != null) {
				for(int i = 0; i < list1_.Length; i++) {
					if(chara_.id_ == list1_[i]) {
						page_ = i;
						break;
					}
				}
			}
			if(type_ == TYPE_CHARA_INFO || type_ == TYPE_PILOT_SELECT) {
				select2_ = 1;
			}
			// Event 529 fires once, from the info or pilot-select screen, named after the first
			// equippable item in stock. The equip-item screen ends this event when it has
			// something to show.
			if(!apdat_.CheckAlreadyEvent(529)) {
				if(type_ == TYPE_CHARA_INFO || type_ == TYPE_PILOT_SELECT) {
					for(int i = 0; i < apdat_.itemData_.Length; i++) {
						data.ItemData item = apdat_.itemData_[i];
						if(item != null && item.IsEquip() && item.GetStock() > 0L) {
							apdat_.ExecEvent(529, item.GetName());
							break;
						}
					}
				}
			}
			tabs_ = new int[]{ 0, 1, 2 };
		}
		else if(type_ == TYPE_CHARALIST || type_ == TYPE_PUPIL_SELECT_LIST || type_ == TYPE_PUPIL_DELETE_LIST) {
			// For the character list, a list1_ or tabs_ supplied by the caller is reused. Only
			// missing ones are built from all members and from tabs 0 to 2.
			if(type_ == TYPE_CHARALIST) {
				if(list1_ == null) {
					list1_ = new int[apdat_.members_.Size()];
					for(int i = 0; i < apdat_.members_.Size(); i++) {
						data.Character chara = (data.Character)apdat_.members_.ElementAt(i);
						list1_[i] = chara.id_;
					}
				}
				if(tabs_ == null) {
					qlist = new java.util.Vector();
					qlist.AddElement(new java.lang.JInteger(0));
					qlist.AddElement(new java.lang.JInteger(1));
					qlist.AddElement(new java.lang.JInteger(2));
					tabs_ = main.Util.IntegerVectorToIntAry(qlist);
				}
			}
			else {
				// Pupil lists are always rebuilt. When fewer than three pupils exist, the select
				// list ends with a -1 entry, giving an empty slot.
				qlist = new java.util.Vector();
				for(int i = 0; i < apdat_.pupilList_.Size(); i++) {
					data.Character chara = (data.Character)apdat_.pupilList_.ElementAt(i);
					qlist.AddElement(new java.lang.JInteger(chara.id_));
				}
				if(type_ == TYPE_PUPIL_SELECT_LIST && apdat_.pupilList_.Size() < 3) {
					qlist.AddElement(new java.lang.JInteger(-1));
				}
				list1_ = main.Util.IntegerVectorToIntAry(qlist);
				if(tabs_ == null) {
					qlist = new java.util.Vector();
					qlist.AddElement(new java.lang.JInteger(0));
					qlist.AddElement(new java.lang.JInteger(1));
					qlist.AddElement(new java.lang.JInteger(2));
					tabs_ = main.Util.IntegerVectorToIntAry(qlist);
				}
			}
		}
		else if(type_ == TYPE_RECRUIT_LIST) {
			// Each recruitEntry_ record is read in this order: team id as a long, team name, a
			// number, a character id, and then the character's upload data. Entries that
			// CheckMercenaryFriend matches are skipped, and so are entries whose reading throws.
			// The finally block closes the stream on every path, including continue.
			ary1_ = new java.util.Vector();
			for(int i = 0; i < apdat_.recruitEntry_.Length; i++) {
				data.Character chara = null;
				java.io.ByteArrayInputStream input = null;
				try {
					input = new java.io.ByteArrayInputStream(apdat_.recruitEntry_[i]);
					long teamId = StreamUtil.ReadLong(input);
					string teamName = StreamUtil.ReadString(input);
					int number = StreamUtil.ReadInt(input);
					int charaId = StreamUtil.ReadInt(input);
					if(apdat_.CheckMercenaryFriend(teamId, number, charaId)) continue;
					chara = new data.Character(-1);
					chara.DeserializeUpload(input, null);
					chara.belongTeam_ = teamName;
					chara.belongTeamId_ = teamId;
					chara.belongNumber_ = number;
					chara.belongCharaId_ = charaId;
				}
				catch(Exception) {
					continue;
				}
				finally {
					if(input != null) {
						input.Close();
					}
					input = null;
				}
				ary1_.AddElement(new game.DataPack(chara));
			}
			// Open slots up to eight are filled with NPCs, but at least three are always
			// requested. With 6 player entries, 8 - 6 = 2 is raised to 3. With none, 8 are
			// requested.
			int npcNum = main.AppData.ClampMin(8 - ary1_.Size(), 3);
			if(npcNum > 0) {
				java.util.Vector npcList = GetRecruitNpcList(npcNum);
				for(int i = 0; i < npcList.Size(); i++) {
					data.Character npc = (data.Character)npcList.ElementAt(i);
					ary1_.AddElement(new game.DataPack(npc));
				}
			}
			// Each candidate gets a cost stored as the pack option. A friend's cost is halved and
			// rounded down to 50, and every cost is then raised to at least 100. For example, 730
			// for a friend gives 365, then 350. 150 for a friend gives 75, then 50, then 100.
			for(int i = 0; i < ary1_.Size(); i++) {
				game.DataPack pack = (game.DataPack)ary1_.ElementAt(i);
				data.Character chara = pack.GetChara();
				int cost = chara.GetMercenaryCost();
				if(apdat_.CheckFriend(chara.belongTeamId_)) {
					cost = cost / 2 / 50 * 50;
				}
				cost = main.AppData.ClampMin(cost, 100);
				pack.SetOption(cost);
			}
			// Event 169 receives the final number of candidates. recruitRun_ is cleared after the
			// list has been built.
			apdat_.ExecEvent(169, java.lang.JString.ValueOf(ary1_.Size()));
			apdat_.recruitRun_ = false;
			if(tabs_ == null) {
				qlist = new java.util.Vector();
				qlist.AddElement(new java.lang.JInteger(3));
				qlist.AddElement(new java.lang.JInteger(0));
				qlist.AddElement(new java.lang.JInteger(1));
				qlist.AddElement(new java.lang.JInteger(2));
				tabs_ = main.Util.IntegerVectorToIntAry(qlist);
			}
		}
		else if(type_ == TYPE_AIRPLANE_INFO || type_ == TYPE_BOARD_AIRPLANE || type_ == TYPE_IMPROVE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2 || type_ == TYPE_BUY_PLANE_SELECT || type_ == TYPE_PAINT_PLANE || type_ == TYPE_COMPOSE_PLANE_SELECT || type_ == TYPE_LOST_PLANE || type_ == TYPE_TRUNK_PUSH_SELECT || type_ == TYPE_TRUNK_POP_SELECT || type_ == TYPE_ARENA_AIRPLANE_INFO) {
			if(type_ == TYPE_BUY_PLANE_SELECT) {
				list1_ = new int[ary1_.Size()];
				for(int i = 0; i < list1_.Length; i++) {
					list1_[i] = i;
				}
			}
			else if(type_ == TYPE_LOST_PLANE) {
				list1_ = new int[ary1_.Size()];
				for(int i = 0; i < ary1_.Size(); i++) {
					game.Airplane plane = (game.Airplane)ary1_.ElementAt(i);
					list1_[i] = 100 + apdat_.salvageAirplanes_.IndexOf(plane);
				}
			}
			else if(type_ == TYPE_ARENA_AIRPLANE_INFO) {
				// Each ary1_ element is a Character. page_ becomes the position whose plane_ is
				// airplane_.
				list1_ = new int[ary1_.Size()];
				for(int i = 0; i < list1_.Length; i++) {
					list1_[i] = i; 
					if(((data.Character)ary1_.ElementAt(i)).plane_ == airplane_) page_ = i;
				}
				tabs_ = new int[]{ 0, 1 };
			}
			else {
				// A list1_ supplied by the caller is kept. Otherwise one of three lists is built
				// from owned and salvage planes.
				if(list1_ == null) {
					if(type_ == TYPE_BOARD_AIRPLANE) {
						qlist = new java.util.Vector();
						for(int i = 0; i < apdat_.airplanes_.Size(); i++) {
							qlist.AddElement(new java.lang.JInteger(i));
						}
						list1_ = main.Util.IntegerVectorToIntAry(qlist);
						if(airplane_ == null) {
							// The board screen defaults to the character's current plane, so
							// chara_ must be set when airplane_ is not.
							airplane_ = chara_.plane_;
						}
					}
					else if(type_ == TYPE_COMPOSE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2 || type_ == TYPE_IMPROVE_PLANE_SELECT || type_ == TYPE_PAINT_PLANE) {
						qlist = new java.util.Vector();
						for(int i = 0; i < apdat_.airplanes_.Size(); i++) {
							qlist.AddElement(new java.lang.JInteger(i));
						}
						list1_ = main.Util.IntegerVectorToIntAry(qlist);
					}
					else {
						// The remaining plane types list salvage planes first, each as 100 plus
						// its index, followed by owned planes.
						qlist = new java.util.Vector();
						for(int i = 0; i < apdat_.salvageAirplanes_.Size(); i++) {
							qlist.AddElement(new java.lang.JInteger(100 + i));
						}
						for(int i = 0; i < apdat_.airplanes_.Size(); i++) {
							qlist.AddElement(new java.lang.JInteger(i));
						}
						list1_ = main.Util.IntegerVectorToIntAry(qlist);
					}
				}
				// Blank -1 rows are skipped while looking for the page that shows airplane_. page_
				// is left unchanged if the plane is absent.
				if(airplane_ != null) {
					for(int i = 0; i < list1_.Length; i++) {
						if(list1_[i] == -1) continue;
						game.Airplane plane = GetPlane(list1_[i]);
						if(plane == airplane_) {
							page_ = i;
							break;
						}
					}
				}
			}
			if(tabs_ == null) {
				tabs_ = new int[]{ 0, 1, 2 };
			}
			// A 3-by-3 table of zeros. The plain info screen starts with select2_ at 1, and every
			// other plane screen starts with focus_ at 1.
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 3, 3 });
			if(type_ == TYPE_AIRPLANE_INFO) {
				select2_ = 1;
			}
			else {
				focus_ = 1;
			}
			if(type_ != TYPE_ARENA_AIRPLANE_INFO) {
				if(type_ == TYPE_IMPROVE_PLANE_SELECT && !apdat_.CheckAlreadyEvent(178)) {
					apdat_.ExecEvent(178);
				}
				if(type_ == TYPE_SALE_PLANE_SELECT || type_ == TYPE_SALE_PLANE_SELECT2) {
					// The sale tutorial event 189 is skipped when arg1_ is 9 or 1.
					if(arg1_ != 9 && arg1_ != 1) {
						apdat_.ExecEvent(189);
					}
				}
				if(type_ == TYPE_LOST_PLANE) {
					apdat_.ExecEvent(540);
				}
			}
		}
		else if(type_ == TYPE_PUMPKIN_SHOP || type_ == TYPE_TOWN_SHOP || type_ == TYPE_PLANE_SHOP || type_ == TYPE_WEAPON_SHOP || type_ == TYPE_CUSTOM_SHOP || type_ == TYPE_PAWN_SHOP || type_ == TYPE_TOOL_SHOP) {
			if(type_ == TYPE_PUMPKIN_SHOP) {
				chara_ = apdat_.characters_[4];
				list5_ = SHOPEVENTTABLE[4];
			}
			if(type_ == TYPE_TOWN_SHOP) {
				chara_ = apdat_.characters_[town_.chara_];
				list5_ = SHOPEVENTTABLE[5];
			}
			if(type_ == TYPE_PLANE_SHOP) {
				chara_ = apdat_.characters_[12];
				list5_ = SHOPEVENTTABLE[0];
			}
			if(type_ == TYPE_WEAPON_SHOP) {
				chara_ = apdat_.characters_[13];
				list5_ = SHOPEVENTTABLE[1];
			}
			if(type_ == TYPE_CUSTOM_SHOP) {
				chara_ = apdat_.characters_[25];
				list5_ = SHOPEVENTTABLE[2];
			}
			if(type_ == TYPE_PAWN_SHOP) {
				// list5_ refers to the same array as SHOPEVENTTABLE[3], so these writes change
				// that row for every later pawn-shop opening too. Which pair is written depends on
				// the character id.
				list5_ = SHOPEVENTTABLE[3];
				if(chara_.id_ == 13) {
					list5_[1] = 261;
					list5_[3] = 262;
				}
				else if(chara_.id_ == 25) {
					list5_[1] = 263;
					list5_[3] = 264;
				}
				else if(chara_.id_ == 26) {
					list5_[1] = 512;
					list5_[3] = 513;
				}
			}
			if(type_ == TYPE_TOOL_SHOP) {
				chara_ = apdat_.characters_[26];
				list5_ = SHOPEVENTTABLE[8];
			}
			qlist = new java.util.Vector();
			// Pumpkin-shop goods of type 10 are listed as they are. All other goods are listed as
			// copies with option 1, so the shared shopGoods_ entries are left untouched.
			if(type_ == TYPE_PUMPKIN_SHOP) {
				for(int i = 0; i < apdat_.shopGoods_.Size(); i++) {
					game.DataPack goods = (game.DataPack)apdat_.shopGoods_.ElementAt(i);
					if(goods.type_ == 10) {
						qlist.AddElement(goods);
					}
					else {
						qlist.AddElement(new game.DataPack(goods).SetOption(1));
					}
				}
			}
			else if(type_ == TYPE_TOWN_SHOP) {
				// A town item is listed only while it has sales left and is either flagged in
				// column 1 or bought fewer times than column 5 allows. Its option holds [remaining
				// count, item index]. The remaining count never goes below 0 after ClampMin.
				qlist = new java.util.Vector();
				for(int i = 0; i < town_.items_.Length; i++) {
					int[] townItem = town_.items_[i];
					int itemMax = town_.GetItemMax(i);
					if(town_.salesNum_[i] <= 0) continue;
					if(townItem[1] == 1 || town_.buyItemNum_[i] < townItem[5]) {
						game.DataPack pack = apdat_.UnpackElements(townItem[0]);
						int remain = main.AppData.ClampMin(itemMax - town_.buyItemNum_[i], 0);
						pack.SetOption(new int[]{ remain, i });
						qlist.AddElement(pack);
					}
				}
				// This pass moves sold-out entries, those with remaining at or below 0, behind
				// available ones while keeping order otherwise. For example, remaining counts [0,
				// 3, 0, 2] become [3, 2, 0, 0].
				for(int i = 0; i < qlist.Size() - 1; i++) {
					for(int j = qlist.Size() - 1; j > i; j--) {
						game.DataPack pack1 = (game.DataPack)qlist.ElementAt(j - 1);
						game.DataPack pack2 = (game.DataPack)qlist.ElementAt(j);
						if(pack1.opt_[0] <= 0 && pack2.opt_[0] > 0) {
							main.Util.ArrayChange(qlist, j - 1, j);
						}
					}
				}
			}
			else if(type_ == TYPE_PLANE_SHOP) {
				for(int i = 0; i < apdat_.airplaneData_.Length; i++) {
					data.AirplaneData planeData = apdat_.airplaneData_[i];
					if(planeData != null && planeData.shopSale_) {
						game.Airplane plane = new game.Airplane(planeData);
						// Shop goods are listed with option -1. The pane split below treats packs
						// whose type_ is -1 as headers that are copied into every pane.
						qlist.AddElement(new game.DataPack(plane).SetOption(-1));
					}
				}
				// A default pack always goes first. Once event 202 has run, a second pack built
				// with 1 follows it.
				qlist.InsertElementAt(new game.DataPack(), 0);
				if(apdat_.CheckAlreadyEvent(202)) {
					qlist.InsertElementAt(new game.DataPack(1), 1);
				}
			}
			else if(type_ == TYPE_WEAPON_SHOP) {
				for(int i = 0; i < apdat_.partsData_.Length; i++) {
					data.PartsData partsData = apdat_.partsData_[i];
					if(partsData != null && partsData.isEnable_ && partsData.shopSale_ && partsData.CheckAcquirePossible() && partsData.IsArms()) {
						qlist.AddElement(new game.DataPack(partsData).SetOption(-1));
					}
				}
				qlist.InsertElementAt(new game.DataPack(), 0);
				if(apdat_.CheckAlreadyEvent(202)) {
					qlist.InsertElementAt(new game.DataPack(1), 1);
				}
			}
			else if(type_ == TYPE_CUSTOM_SHOP) {
				for(int i = 0; i < apdat_.partsData_.Length; i++) {
					data.PartsData partsData = apdat_.partsData_[i];
					if(partsData != null && partsData.isEnable_ && partsData.shopSale_ && partsData.CheckAcquirePossible() && !partsData.IsArms()) {
						qlist.AddElement(new game.DataPack(partsData).SetOption(-1));
					}
				}
				qlist.InsertElementAt(new game.DataPack(), 0);
				if(apdat_.CheckAlreadyEvent(202)) {
					qlist.InsertElementAt(new game.DataPack(1), 1);
				}
			}
			else if(type_ == TYPE_TOOL_SHOP) {
				for(int i = 0; i < apdat_.itemData_.Length; i++) {
					data.ItemData item = apdat_.itemData_[i];
					if(item != null && item.shopSale_ && item.IsTool()) {
						qlist.AddElement(new game.DataPack(item).SetOption(-1));
					}
				}
				qlist.InsertElementAt(new game.DataPack(), 0);
				// Opening the tool shop sets flag bit 40. Other screens test this bit before
				// offering shop-sale items that are out of stock.
				apdat_.On(1L << 40);
			}
			else if(type_ == TYPE_PAWN_SHOP) {
				// The pawn shop offers purchasable items in stock, with option equal to the stock,
				// and every loose part, with option 1.
				for(int i = 0; i < apdat_.items_.Length; i++) {
					game.Item item = apdat_.items_[i];
					if(item != null && item.IsPurchase() && item.GetStock() > 0L) {
						qlist.AddElement(new game.DataPack(item).SetOption((int)item.GetStock()));
					}
				}
				for(int i = 0; i < apdat_.parts_.Size(); i++) {
					game.Parts parts = (game.Parts)apdat_.parts_.ElementAt(i);
					qlist.AddElement(new game.DataPack(parts).SetOption(1));
				}
			}
			// Town goods are not re-sorted, so the available-first order from above is kept.
			if(type_ != TYPE_TOWN_SHOP) {
				DataSort(qlist);
			}
			java.util.Vector panes = new java.util.Vector();
			java.util.Vector paneIds = new java.util.Vector();
			// Pane 0 has id -1 and holds every good.
			paneIds.AddElement(new java.lang.JInteger(-1));
			panes.AddElement(qlist);
			if(type_ != TYPE_TOWN_SHOP) {
				// One pane is tried for each of 3 groups by 30 categories. Group 0 takes items of
				// type 10 or 1 by item category, group 1 takes parts of type 0 or 4 by parts
				// category, and group 2 takes planes of type 2 or 5 by plane type. The pane id is
				// group*1000 + category, so parts category 5 gives 1005.
				for(int group = 0; group < 3; group++) {
					for(int category = 0; category < 30; category++) {
						java.util.Vector pane = new java.util.Vector();
						bool hasHeader = false;
						for(int i = 0; i < qlist.Size(); i++) {
							game.DataPack pack = (game.DataPack)qlist.ElementAt(i);
							if(pack.type_ == -1) {
								hasHeader = true;
								pane.AddElement(pack);
							}
							else if(group == 0) {
								if(pack.type_ == 10 && pack.GetItemData(true).category_ == category) {
									pane.AddElement(pack);
								}
								if(pack.type_ == 1 && pack.GetItemData(true).category_ == category) {
									pane.AddElement(pack);
								}
							}
							else if(group == 1) {
								if(pack.type_ == 0 && pack.GetPartsData(true).category_ == category) {
									pane.AddElement(pack);
								}
								if(pack.type_ == 4 && pack.GetPartsData(true).category_ == category) {
									pane.AddElement(pack);
								}
							}
							else if(group == 2) {
								if(pack.type_ == 2 && pack.GetPlaneData(true).type_ == category) {
									pane.AddElement(pack);
								}
								if(pack.type_ == 5 && pack.GetPlaneData(true).type_ == category) {
									pane.AddElement(pack);
								}
							}
						}
						// Headers are copied into every pane. When one is present the pane needs
						// two entries, so a pane holding only the header is dropped.
						int minSize = 1;
						if(hasHeader) {
							minSize = 2;
						}
						if(pane.Size() >= minSize) {
							paneIds.AddElement(new java.lang.JInteger(group * 1000 + category));
							panes.AddElement(pane);
						}
					}
				}
			}
			// When exactly one category pane exists it is removed, leaving only the all-goods
			// pane. For example, ids [-1, 1005] become [-1].
			if(paneIds.Size() == 2) {
				paneIds.RemoveElementAt(1);
				panes.RemoveElementAt(1);
			}
			// aryList_ and list1_ are parallel. aryList_[i] holds the goods of the pane whose id
			// is list1_[i].
			aryList_ = new java.util.Vector[panes.Size()];
			list1_ = main.Util.IntegerVectorToIntAry(paneIds);
			for(int i = 0; i < aryList_.Length; i++) {
				aryList_[i] = (java.util.Vector)panes.ElementAt(i);
			}
			if(type_ == TYPE_TOWN_SHOP) {
				// Entering the town shop clears the town's arrival notice.
				town_.arrivalNoticeMsg_ = false;
			}
			// The one-time event takes priority. Once it has run, the regular greeting plays every
			// time if it is set.
			if(list5_[0] != -1 && !apdat_.CheckAlreadyEvent(list5_[0])) {
				apdat_.ExecEvent(list5_[0]);
			}
			else if(list5_[1] != -1) {
				apdat_.ExecEvent(list5_[1]);
			}
		}
		else if(type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2) {
			if(type_ == TYPE_MEDAL_SHOP2) {
				SHOW_MEDALSHOP_H = 4;
				chara_ = apdat_.characters_[31];
				list5_ = SHOPEVENTTABLE[7];
			}
			else {
				chara_ = apdat_.characters_[9];
				list5_ = SHOPEVENTTABLE[6];
			}
			// MyBilling's static SHOP_OWNER is set to this shop's character id.
			system.billing.MyBilling.SHOP_OWNER = chara_.id_;
			List<game.DataPack[]> groups = new List<game.DataPack[]>();
			// Medal-shop items from itemDataTable_[9] are split into groups 0 to 5. The option
			// holds the remaining purchases, with -1 meaning unlimited, computed as medalshopMax_
			// minus buyNum_.
			for(int group = 0; group <= 5; group++) {
				List<game.DataPack> packs = new List<game.DataPack>();
				foreach(data.ItemData item in apdat_.itemDataTable_[9]) {
					if(item.medalshopGroup_ == group && item.IsExhibitMedalshop()) {
						game.DataPack pack = new game.DataPack(item);
						int remain = -1;
						if(item.medalshopMax_ != -1) {
							remain = item.medalshopMax_ - item.buyNum_;
						}
						pack.SetOption(remain);
						// An hour, 3600000 ms, after the last purchase, a raised price returns to
						// its base cost and the purchase streak resets. Items flagged
						// medalshopRaisePermanence_ keep their raised price.
						if(main.AppData.GetTimeMillis() - item.lastBuyTime_ >= 3600000L && !item.medalshopRaisePermanence_) {
							item.medalCost_ = item.medalshopBaseCost_;
							item.buyContinues_ = 0;
						}
						packs.Add(pack);
					}
				}
				for(int i = 0; i < packs.Count - 1; i++) {
					for(int j = packs.Count - 1; j > i; j--) {
						int sort1 = packs[j - 1].GetItemData().sort_;
						int sort2 = packs[j].GetItemData().sort_;
						// Outside group 0, new items have 1000 taken from their sort key so they
						// come first. For example, keys 5 and 12, where 12 is new, compare as 5
						// against -988, so the new item moves ahead.
						if(group != 0) {
							if(packs[j - 1].GetItemData().new_) {
								sort1 -= 1000;
							}
							if(packs[j].GetItemData().new_) {
								sort2 -= 1000;
							}
						}
						if(sort1 > sort2) {
							main.Util.ArrayChange((System.Collections.IList)packs, j - 1, j);
						}
					}
				}
				groups.Add(packs.ToArray());
			}
			aryList_ = new java.util.Vector[groups.Count];
			for(int i = 0; i < groups.Count; i++) {
				aryList_[i] = new java.util.Vector();
				for(int j = 0; j < groups[i].Length; j++) {
					aryList_[i].Add(groups[i][j]);
				}
			}
			bool hasSpecialCreature = false;
			// While the form at index 0 has id 4 it is treated as a BattleForm. Group 1's units
			// are checked for a creature that passes Check(256).
			if(formMan_.GetForm(0).GetId() == 4) {
				BattleForm battleForm = (BattleForm)formMan_.GetForm(0);
				for(int i = 0; i < battleForm.groups_[1].unitList_.Size(); i++) {
					game.@field.FieldUnit unit = (game.@field.FieldUnit)battleForm.groups_[1].unitList_.ElementAt(i);
					if(unit.fighter_.creature_ != null && unit.fighter_.creature_.Check(256)) {
						hasSpecialCreature = true;
					}
				}
			}
			// This picks at most one event. The shop's one-time event comes first, then event 549
			// for that special creature, and then the greeting, but only when arg1_ is 0.
			if(list5_[0] != -1 && !apdat_.CheckAlreadyEvent(list5_[0])) {
				apdat_.ExecEvent(list5_[0]);
			}
			else if(hasSpecialCreature) {
				apdat_.ExecEvent(549);
			}
			else if(list5_[1] != -1 && arg1_ == 0) {
				apdat_.ExecEvent(list5_[1]);
			}
		}
		else if(type_ == TYPE_GET_AIRPLANE || type_ == TYPE_NEW_AIRPLANE) {
			resEvents_ = new ResourceManager[7];
			eventIds_ = new int[]{ 3 };
			SetEvent(0);
			// For a newly obtained plane, a fresh Airplane is built from the plane data carried by
			// data_.
			if(type_ == TYPE_NEW_AIRPLANE) {
				airplane_ = new game.Airplane();
				airplane_.Init(data_.GetPlaneData());
			}
			jingle_ = 4;
		}
		else if(type_ == TYPE_REPAIR_FINISH) {
			resEvents_ = new ResourceManager[7];
			eventIds_ = new int[]{ 3 };
			SetEvent(0);
			// value1_ keeps the repaired plane's durability.
			value1_ = airplane_.durability_;
		}
		else if(type_ == TYPE_EQUIP_PARTS || type_ == TYPE_EQUIP_ARMS) {
			// There is one row of [mounted count, maximum] for each parts category. The part being
			// replaced is subtracted from its own category, so it does not count against the slot
			// it is leaving.
			equipPartsCategories_ = java.util.JTool.MakeArray<int[][]>(new int[]{ apdat_.partsCategoryData_.Length, 2 });
			for(int i = 0; i < equipPartsCategories_.Length; i++) {
				equipPartsCategories_[i][0] = airplane_.GetPartsNum(i);
				equipPartsCategories_[i][1] = airplane_.GetPartsMax(i);
			}
			if(parts_ != null) {
				equipPartsCategories_[parts_.GetCategoryId()][0]--;
			}
			qlist = new java.util.Vector();
			if(parts_ != null) {
				qlist.AddElement(parts_);
			}
			// Spec 8 is used as capacity and spec 9 as current weight. The part being replaced
			// gives back its spec 1 from capacity and its spec-0 weight times its use count.
			int capacity = airplane_.GetSpeck(8);
			int weight = airplane_.GetSpeck(9, true);
			if(parts_ != null) {
				capacity -= parts_.GetSpeck(1);
				weight -= parts_.GetSpeck(0) * parts_.GetUseMax();
			}
			for(int i = 0; i < apdat_.parts_.Size(); i++) {
				game.Parts parts = (game.Parts)apdat_.parts_.ElementAt(i);
				// The parts screen shows non-arms parts and the arms screen shows only arms. The
				// part being replaced stays first in the list.
				if(type_ == TYPE_EQUIP_PARTS && parts.IsArms()) continue;
				if(type_ == TYPE_EQUIP_ARMS && !parts.IsArms()) continue;
				qlist.AddElement(parts);
			}
			// For each candidate other than parts_, the use count that fits is (capacity - weight)
			// / unit weight, but at least 1. For example, capacity 500, weight 320 and unit 40
			// give 4. SetUseMax writes into the inventory part objects themselves.
			for(int i = 0; i < qlist.Size(); i++) {
				game.Parts parts = (game.Parts)qlist.ElementAt(i);
				if(parts == parts_) continue;
				int useMax = main.AppData.ClampMin((capacity - weight) / parts.GetSpeck(0), 1);
				parts.SetUseMax(useMax);
			}
			java.util.Vector rows = new java.util.Vector();
			for(int i = 0; i < qlist.Size(); i++) {
				rows.AddElement(new object[]{ qlist.ElementAt(i) });
			}
			// Each candidate is wrapped as a one-element row. GetPartsTable returns rows of
			// [category id as JInteger, Vector of DataPack], which are read below.
			ary1_ = GetPartsTable(rows, parts_ != null);
			tabs_ = new int[]{ 0, 1, 2 };
			tab_ = 0;
			page_ = 0;
			// When replacing a part, the parts screen opens on the page whose category matches.
			// Both screens then place select_ on that part's pack and scroll to it.
			if(parts_ != null) {
				if(type_ == TYPE_EQUIP_PARTS) {
					int categoryId = parts_.GetCategoryId();
					for(int i = 0; i < ary1_.Size(); i++) {
						object[] row = (object[])ary1_.ElementAt(i);
						if(((java.lang.JInteger)row[0]).IntValue() == categoryId) {
							page_ = i;
							break;
						}
					}
				}
				java.util.Vector pagePacks = (java.util.Vector)((object[])ary1_.ElementAt(page_))[1];
				for(int i = 0; i < pagePacks.Size(); i++) {
					game.DataPack pack = (game.DataPack)pagePacks.ElementAt(i);
					if(pack != null && pack.GetParts() == parts_) {
						select_ = i;
						ScrollUpdatePartstable();
						break;
					}
				}
			}
		}
		else if(type_ == TYPE_FIELD_SELECT || type_ == TYPE_BELL_FIELD) {
			// Visible areas are collected separately for types 0, 1 and 2. The bell screen keeps
			// only type 0.
			int[][] areaTable = new int[3][];
			for(int areaType = 0; areaType < 3; areaType++) {
				qlist = new java.util.Vector();
				for(int i = 0; i < apdat_.areaData_.Length; i++) {
					data.AreaData area = apdat_.areaData_[i];
					if(area == null || !area.IsAppear()) continue;
					if(type_ == TYPE_BELL_FIELD && area.type_ != 0) continue;
					if(area.type_ == areaType) {
						qlist.AddElement(new java.lang.JInteger(area.id_));
					}
				}
				int[] areaIds = main.Util.IntegerVectorToIntAry(qlist);
				// Sorted by number_ with the largest first, because the comparison uses <. For
				// example, numbers 1, 3, 2 become 3, 2, 1.
				for(int i = 0; i < areaIds.Length - 1; i++) {
					for(int j = areaIds.Length - 1; j > i; j--) {
						if(apdat_.areaData_[areaIds[j - 1]].number_ < apdat_.areaData_[areaIds[j]].number_) {
							main.Util.ArrayChange(areaIds, j - 1, j);
						}
					}
				}
				areaTable[areaType] = areaIds;
			}
			java.util.Vector areaList = new java.util.Vector();
			// The three lists are joined in type order 1, 2, 0.
			int[] typeOrder = new int[]{ 1, 2, 0 };
			for(int i = 0; i < typeOrder.Length; i++) {
				int[] areaIds = areaTable[typeOrder[i]];
				for(int j = 0; j < areaIds.Length; j++) {
					areaList.AddElement(new java.lang.JInteger(areaIds[j]));
				}
			}
			// When flag bit 48 is set, the field screen gets a -1 entry at the front.
			if(type_ == TYPE_FIELD_SELECT && apdat_.Check(1L << 48)) {
				areaList.InsertElementAt(new java.lang.JInteger(-1), 0);
			}
			qlist1_ = new int[1][];
			qlist1_[0] = main.Util.IntegerVectorToIntAry(areaList);
			if(type_ == TYPE_BELL_FIELD) {
				if(!apdat_.CheckAlreadyEvent(327)) {
					apdat_.ExecEvent(327);
				}
				else {
					apdat_.ExecEvent(328);
				}
			}
			// Event 560 fires once, when save int 24 is at least 10, only when no type-0 area is
			// in state 1 and at least one is in state 0.
			if(!apdat_.CheckAlreadyEvent(560) && type_ == TYPE_FIELD_SELECT && (int)apdat_.save_.ints[24] >= 10) {
				bool allCleared = true;
				int unopened = 0;
				for(int i = 0; i < apdat_.areaData_.Length; i++) {
					data.AreaData area = apdat_.areaData_[i];
					if(area == null || area.type_ != 0) continue;
					if(area.state_ == 1) {
						allCleared = false;
					}
					if(area.state_ == 0) {
						unopened++;
					}
				}
				// An unfinished quest (state 0) blocks the event if its data passes Check(8). It
				// also blocks it if its first prize unpacks to an item (info[0] == 0) whose
				// getScript_ has a row starting with 18.
				if(allCleared && unopened > 0) {
					for(int i = 0; i < apdat_.questList_.Size(); i++) {
						game.Quest quest = (game.Quest)apdat_.questList_.ElementAt(i);
						if(quest != null && quest.state_ == 0) {
							data.QuestData questData = quest.data_;
							if(questData.Check(8)) {
								allCleared = false;
								break;
							}
							int[][] prizes = quest.GetPrizeList();
							if(prizes.Length == 0) continue;
							int[] info = apdat_.UnpackElementsInfo(prizes[0][1]);
							if(info[0] == 0) {
								data.ItemData item = apdat_.itemData_[info[3]];
								if(item != null && item.getScript_ != null) {
									for(int j = 0; j < item.getScript_.Length; j++) {
										if(item.getScript_[j][0] == 18) {
											allCleared = false;
											break;
										}
									}
								}
							}
						}
					}
					if(allCleared) {
						apdat_.ExecEvent(560);
					}
				}
			}
		}
		else if(type_ == TYPE_STAGE_SELECT || type_ == TYPE_BELL_STAGE || type_ == TYPE_CHALLENGE_AREA) {
			qlist = new java.util.Vector();
			List<int> stageIndexes = new List<int>();
			// Save int 120 is the current challenge stage. Stages for it and the one before it are
			// generated when they lie past area_.stages_. If the current one is new, qlist1_ is
			// cleared, mode_ becomes 1 and jingle 50 plays.
			if(type_ == TYPE_CHALLENGE_AREA) {
				int challengeStage = (int)apdat_.save_.ints[120];
				for(int i = challengeStage - 1; i <= challengeStage; i++) {
					if(i < 0) continue;
					if(i >= area_.stages_.Length) {
						apdat_.challengeArea_.MakeChallengeStage(i);
						if(i == challengeStage) {
							qlist1_ = null;
							mode_ = 1;
							apdat_.PlayJingle(50, 5);
						}
					}
				}
				// Only the last two stages of the area are offered, skipping any in state 3. With
				// 5 stages, indexes 3 and 4 are checked.
				for(int i = 0; i < 2; i++) {
					int index = area_.stages_.Length - 2 + i;
					if(index < 0) continue;
					data.StageData stage = apdat_.stageData_[area_.stages_[index]];
					if(stage.state_ != 3) {
						qlist.AddElement(new java.lang.JInteger(stage.id_));
						stageIndexes.Add(index);
					}
				}
			}
			else {
				for(int i = 0; i < area_.stages_.Length; i++) {
					data.StageData stage = apdat_.stageData_[area_.stages_[i]];
					if(!stage.IsAppear()) continue;
					qlist.AddElement(new java.lang.JInteger(stage.id_));
					stageIndexes.Add(i);
				}
			}
			// list1_ holds stage ids and list2_ the matching indexes in area_.stages_. Every
			// stage's map is updated before its mini map is drawn.
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
			list2_ = stageIndexes.ToArray();
			for(int i = 0; i < list1_.Length; i++) {
				apdat_.stageData_[list1_[i]].UpdateMap();
			}
			clist1_ = new int[list1_.Length][][];
			for(int i = 0; i < list1_.Length; i++) {
				data.StageData stage = apdat_.stageData_[list1_[i]];
				clist1_[i] = MakeMiniMap(stage);
			}
			// With arg1_ 0 the newest stage is selected. The bell screen then steps back one page
			// when that stage is not in state 2.
			if(arg1_ == 0) {
				page_ = list1_.Length - 1;
			}
			if(type_ == TYPE_BELL_STAGE && page_ > 0 && apdat_.stageData_[list1_[page_]].state_ != 2) {
				page_--;
			}
			if(type_ == TYPE_STAGE_SELECT || type_ == TYPE_CHALLENGE_AREA) {
				// If save int 129 holds this area's id, the stage id in save int 130 picks the
				// page. A challenge being resumed (save int 121 equal to 1) instead uses
				// challengeStage_.
				if((int)apdat_.save_.ints[129] == area_.id_) {
					for(int i = 0; i < list1_.Length; i++) {
						if(list1_[i] == (int)apdat_.save_.ints[130]) {
							page_ = i;
							break;
						}
					}
				}
			}
			if(type_ == TYPE_CHALLENGE_AREA && (int)apdat_.save_.ints[121] == 1) {
				for(int i = 0; i < list1_.Length; i++) {
					if(list1_[i] == apdat_.challengeStage_) {
						page_ = i;
						break;
					}
				}
			}
			if(type_ == TYPE_CHALLENGE_AREA) {
				clist2_ = new int[list1_.Length][][];
				list3_ = new int[list1_.Length];
				for(int i = 0; i < list1_.Length; i++) {
					data.StageData stage = apdat_.stageData_[list1_[i]];
					List<int[]> starts = new List<int[]>();
					// mapchips_ is indexed [x][y] and is scanned row by row. A chip value of 3
					// adds a plain start [-1, y, x]. A value of 100 or more refers to
					// mapEventData_[value-100], and such an event with type_ 4 and state_ 2 adds a
					// start [event id, y, x].
					for(int y = 0; y < stage.mapchips_[0].Length; y++) {
						for(int x = 0; x < stage.mapchips_.Length; x++) {
							int[] chip = stage.mapchips_[x][y];
							data.MapEventData mapEvent = null;
							if(chip[2] >= 100) {
								mapEvent = apdat_.mapEventData_[chip[2] - 100];
							}
							if(chip[2] == 3) {
								starts.Add(new int[]{ -1, y, x });
							}
							else if(mapEvent != null && mapEvent.type_ == 4 && mapEvent.state_ == 2) {
								starts.Add(new int[]{ mapEvent.id_, y, x });
							}
						}
					}
					clist2_[i] = starts.ToArray();
					// Each stage starts on its last start point. Below, a resumed challenge picks
					// challengeStart_, or the area saved in save int 129 picks the start whose id
					// is in save int 131. If several match, the last one wins. If none matches,
					// the default stays.
					list3_[i] = clist2_[i].Length - 1;
				}
				if((int)apdat_.save_.ints[121] == 1) {
					for(int i = 0; i < clist2_[page_].Length; i++) {
						if(clist2_[page_][i][0] == apdat_.challengeStart_) {
							list3_[page_] = i;
							break;
						}
					}
				}
				else if((int)apdat_.save_.ints[129] == area_.id_) {
					for(int i = 0; i < list1_.Length; i++) {
						if(list1_[i] == (int)apdat_.save_.ints[130]) {
							int startIndex = -1;
							for(int j = 0; j < clist2_[i].Length; j++) {
								if(clist2_[i][j][0] == (int)apdat_.save_.ints[131]) {
									startIndex = j;
								}
							}
							if(startIndex != -1) {
								list3_[i] = startIndex;
							}
							break;
						}
					}
				}
			}
			// The stage screen draws through an offscreen with separate dynamic and static render
			// callbacks.
			offscreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(DynamicRender), new Offscreen.RenderMethod(StaticRender), new Offscreen.GetLayoutMethod(GetLayoutMethod), 0, 1);
		}
		else if(type_ == TYPE_AIRPLANE_LIST || type_ == TYPE_BOARD_AIRPLANELIST || type_ == TYPE_SALEPLANE_LIST || type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST) {
			if(list1_ == null) {
				List<game.Airplane> planes = new List<game.Airplane>();
				// The plane list shows salvage and owned planes. The trunk-pop list shows trunk
				// planes only. The other lists show owned planes, and the sale list adds trunk
				// planes after them.
				if(type_ == TYPE_AIRPLANE_LIST) {
					for(int i = 0; i < apdat_.salvageAirplanes_.Size(); i++) {
						planes.Add((game.Airplane)apdat_.salvageAirplanes_.ElementAt(i));
					}
				}
				if(type_ == TYPE_TRUNK_POP_LIST) {
					for(int i = 0; i < apdat_.trunkAirplanes_.Size(); i++) {
						planes.Add((game.Airplane)apdat_.trunkAirplanes_.ElementAt(i));
					}
				}
				else {
					for(int i = 0; i < apdat_.airplanes_.Size(); i++) {
						planes.Add((game.Airplane)apdat_.airplanes_.ElementAt(i));
					}
				}
				if(type_ == TYPE_SALEPLANE_LIST) {
					for(int i = 0; i < apdat_.trunkAirplanes_.Size(); i++) {
						planes.Add((game.Airplane)apdat_.trunkAirplanes_.ElementAt(i));
					}
				}
				// Planes whose sort_ is -1 get numbers after the largest existing one. These
				// numbers are written into the planes themselves. For example, sort_ [2, -1, 0,
				// -1] becomes [2, 3, 0, 4].
				int nextSort = 0;
				for(int i = 0; i < planes.Count; i++) {
					if(planes[i].sort_ >= nextSort) {
						nextSort = planes[i].sort_ + 1;
					}
				}
				for(int i = 0; i < planes.Count; i++) {
					if(planes[i].sort_ == -1) {
						planes[i].sort_ = nextSort;
						nextSort++;
					}
				}
				// Trunk planes get 10000 added to their key so they always follow ordinary planes.
				// Planes and keys are swapped together so they stay aligned.
				int[] sortKeys = new int[planes.Count];
				for(int i = 0; i < planes.Count; i++) {
					sortKeys[i] = planes[i].sort_;
					if(apdat_.trunkAirplanes_.Contains(planes[i])) {
						sortKeys[i] += 10000;
					}
				}
				for(int i = 0; i < planes.Count - 1; i++) {
					for(int j = planes.Count - 1; j > i; j--) {
						if(sortKeys[j - 1] > sortKeys[j]) {
							game.Airplane tmpPlane = planes[j];
							planes[j] = planes[j - 1];
							planes[j - 1] = tmpPlane;
							int tmpKey = sortKeys[j];
							sortKeys[j] = sortKeys[j - 1];
							sortKeys[j - 1] = tmpKey;
						}
					}
				}
				qlist = new java.util.Vector();
				for(int i = 0; i < planes.Count; i++) {
					int listId = GetPlaneListId(planes[i]);
					qlist.Add(new java.lang.JInteger(listId));
				}
				// The board list starts with a -1 row while a plane is already selected.
				if(type_ == TYPE_BOARD_AIRPLANELIST && airplane_ != null) {
					qlist.InsertElementAt(new java.lang.JInteger(-1), 0);
				}
				list1_ = main.Util.IntegerVectorToIntAry(qlist);
			}
			if(type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST) {
				// The trunk lists track one checked flag per row in selectList_, use character 34
				// as host, and gather picks in ary3_.
				selectList_ = new bool[list1_.Length];
				chara_ = apdat_.characters_[34];
				ary3_ = new java.util.Vector();
			}
			if(airplane_ != null) {
				for(int i = 0; i < list1_.Length; i++) {
					int listId = list1_[i];
					if(listId == -1) continue;
					if(GetPlane(listId) == airplane_) {
						select_ = i;
						// The list shows 6 rows, so ScrollUpdate takes list1_'s length and 6 to
						// bring the selected row into view.
						ScrollUpdate(list1_.Length, 6);
						break;
					}
				}
			}
			if(type_ == TYPE_SALEPLANE_LIST) {
				tabs_ = new int[]{ 6, 0, 1, 3, 4, 2, 5 };
				apdat_.ExecEvent(189);
			}
			else {
				tabs_ = new int[]{ 0, 1, 3, 4, 2, 5 };
			}
			// Images are loaded only for the 6 rows visible from scrollValue_. oldScrollValue_
			// records which window was loaded.
			game.Airplane[] visiblePlanes = new game.Airplane[6];
			for(int i = 0; i < visiblePlanes.Length; i++) {
				int index = scrollValue_ + i;
				if(index < list1_.Length) {
					visiblePlanes[i] = GetPlane(list1_[index]);
				}
			}
			apdat_.UpdateAirplaneImages(visiblePlanes, true);
			oldScrollValue_ = scrollValue_;
		}
		else if(type_ == TYPE_QUEST_LIST) {
			// MakeQuestList fills aryList_, which is read below. Event 123 runs the first time.
			// After that, event 124 runs once, carrying the number of quests in state 1, when that
			// number is positive.
			MakeQuestList();
			if(!apdat_.CheckAlreadyEvent(123)) {
				apdat_.ExecEvent(123);
			}
			else if(!apdat_.CheckAlreadyEvent(124)) {
				int clearCount = 0;
				for(int i = 0; i < apdat_.questList_.Size(); i++) {
					game.Quest quest = (game.Quest)apdat_.questList_.ElementAt(i);
					if(quest != null && quest.state_ == 1) {
						clearCount++;
					}
				}
				if(clearCount > 0) {
					apdat_.ExecEvent(124, java.lang.JString.ValueOf(clearCount));
				}
			}
			// The quest list opens on page 1 unless a quest in aryList_[0] is already clearable,
			// in which case it opens on page 0.
			page_ = 1;
			for(int i = 0; i < aryList_[0].Size(); i++) {
				game.Quest quest = (game.Quest)aryList_[0].ElementAt(i);
				if(quest.CheckClear()) {
					page_ = 0;
					break;
				}
			}
		}
		else if(type_ == TYPE_QUEST_INFO || type_ == TYPE_WORKSHOP_START) {
		}
		else if(type_ == TYPE_IMPROVE_PLANE) {
			if(!apdat_.CheckAlreadyEvent(479)) {
				apdat_.ExecEvent(479, airplane_.GetName());
			}
			else {
				apdat_.ExecEvent(126, airplane_.GetName());
			}
			// imgTmp_ is the size of the game view. The plane is drawn into it by a callback
			// queued with RunOnUpdate, so it is rendered on the next update rather than inside
			// Init.
			imgTmp_ = bririlin.unity.ui.Image.CreateImage(view_.GetGameWidth(), view_.GetGameHeight(), bririlin.unity.ui.Image.Format.RGBA32, bririlin.unity.ui.Image.Filter.None);
			bririlin.unity.ui.IApplication.GetCurrentApp().RunOnUpdate(new System.Threading.ThreadStart(() => {
				Offscreen.Render(imgTmp_, new Offscreen.RenderMethod((bririlin.unity.ui.Graphics g, Offscreen off) => {
					DrawAirplaneView(g, 0, 0, imgTmp_.GetWidth(), imgTmp_.GetHeight(), imgTmp_.GetHeight() - 25, airplane_, 100);
					return true;
				}));
			}));
			value1_ = 1;
		}
		else if(type_ == TYPE_REINFORCE_PARTS_SELECT || type_ == TYPE_COMPOSE_PARTS_SELECT) {
			// Each row is [part, plane]. Loose reinforceable parts come first with a null plane,
			// followed by those mounted on owned planes.
			ary1_ = new java.util.Vector();
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.parts_.Size(); i++) {
				game.Parts parts = (game.Parts)apdat_.parts_.ElementAt(i);
				if(parts.IsReinforce()) {
					qlist.AddElement(new object[]{ parts, null });
				}
			}
			for(int i = 0; i < apdat_.airplanes_.Size(); i++) {
				game.Airplane plane = (game.Airplane)apdat_.airplanes_.ElementAt(i);
				for(int j = 0; j < plane.parts_.Length; j++) {
					for(int k = 0; k < plane.parts_[j].Length; k++) {
						game.Parts parts = plane.parts_[j][k];
						if(parts == null || !parts.IsReinforce()) continue;
						qlist.AddElement(new object[]{ parts, plane });
					}
				}
			}
			ary1_ = GetPartsTable(qlist, false);
			if(type_ == TYPE_REINFORCE_PARTS_SELECT) {
				// The reinforce screen shows its tabs in reverse order compared with the compose
				// screen.
				tabs_ = new int[]{ 2, 1, 0 };
			}
			else {
				tabs_ = new int[]{ 0, 1, 2 };
			}
			tab_ = 0;
			if(ary1_.Size() > 0) {
				object[] row = (object[])ary1_.FirstElement();
				java.util.Vector packs = (java.util.Vector)row[1];
				// When the first page has more than one pack and its first pack belongs to a
				// plane, the cursor starts on index 1, past that first pack.
				if(packs.Size() > 1) {
					game.DataPack pack = (game.DataPack)packs.FirstElement();
					game.Airplane plane = pack.GetPlane();
					if(plane != null) {
						select_ = 1;
					}
				}
			}
			// The first page is split into per-plane groups. A pack with a plane starts a new
			// group, and the packs after it join that group, while packs before the first plane
			// are left out. For example, [A(plane1), p, p, B(plane2), p] gives groups of 3 and 2.
			java.util.Vector planeRows = new java.util.Vector();
			if(ary1_.Size() > 0) {
				object[] row = (object[])ary1_.FirstElement();
				java.util.Vector packs = (java.util.Vector)row[1];
				java.util.Vector planePacks = null;
				for(int i = 0; i < packs.Size(); i++) {
					game.DataPack pack = (game.DataPack)packs.ElementAt(i);
					game.Airplane plane = pack.GetPlane();
					if(plane != null) {
						planePacks = new java.util.Vector();
						planePacks.Add(pack);
						planeRows.Add(new object[]{ new java.lang.JInteger(-1), planePacks });
					}
					else if(planePacks != null) {
						planePacks.Add(pack);
					}
				}
			}
			// value4_ is -1 when no plane groups exist, and ary2_ is then left as it was. It is 0
			// when the groups were stored in ary2_.
			value4_ = -1;
			if(planeRows.Size() > 0) {
				ary2_ = planeRows;
				value4_ = 0;
			}
			if(type_ == TYPE_REINFORCE_PARTS_SELECT && !apdat_.CheckAlreadyEvent(180)) {
				apdat_.ExecEvent(180);
			}
		}
		else if(type_ == TYPE_REINFORCE_PARTS_ITEM) {
			// The grid has 5 columns and ceil(n / 5) rows, but at least one. For example, 7 items
			// give (7 + 4) / 5 = 2 rows with 3 cells left at -1. The cell holding item_ picks
			// page_ and select_, and the last match wins.
			int rows = main.AppData.ClampMin((list1_.Length + 5 - 1) / 5, 1);
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ rows, 5 });
			main.Util.ArrayInit(qlist1_, -1);
			for(int i = 0; i < list1_.Length; i++) {
				qlist1_[i / 5][i % 5] = list1_[i];
				if(item_ != null && list1_[i] == item_.id_) {
					page_ = i / 5;
					select_ = i % 5;
				}
			}
		}
		else if(type_ == TYPE_REINFORCE_PARTS) {
			value1_ = (int)apdat_.save_.ints[15];
			value2_ = apdat_.GetMedal();
			// Spec 11 gives the number of slots. Each slot row holds [item index, 1 if a material
			// is already set, 0]. list1_ records current stock for every item.
			int slotNum = parts_.GetSpeck(11);
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ slotNum, 3 });
			for(int i = 0; i < qlist1_.Length; i++) {
				int[] slot = qlist1_[i];
				slot[0] = apdat_.GetItemIndex(parts_.reinforceSlot_[i].itemId_, parts_.reinforceSlot_[i].quality_);
				slot[1] = 0;
				if(slot[0] != -1) {
					slot[1] = 1;
				}
			}
			list1_ = new int[apdat_.items_.Length];
			for(int i = 0; i < apdat_.items_.Length; i++) {
				list1_[i] = (int)apdat_.items_[i].GetStock();
			}
			ary1_ = new java.util.Vector();
			ary2_ = new java.util.Vector();
			if(!apdat_.CheckAlreadyEvent(316) && slotNum > 1) {
				// Event arguments with several values are joined with a tab. Event 316 gets the
				// part name and slot count the first time a multi-slot part is reinforced.
				apdat_.ExecEvent(316, parts_.GetName() + "\t" + slotNum);
			}
			else {
				apdat_.ExecEvent(127, parts_.GetName());
			}
		}
		else if(type_ == TYPE_REINFORCE_REMOVE) {
			if(!apdat_.CheckAlreadyEvent(128)) {
				apdat_.ExecEvent(128, item_.GetName());
			}
		}
		else if(type_ == TYPE_REINFORCE_FINISH) {
			// Each row of qlist1_ is [new material item index, previous slot item index, change
			// flag]. A slot is flagged when its material has an empty second field, or when it
			// held an item and the material is missing or empty.
			game.room.LaboTask task = floor_.laboTask_;
			parts_ = task.target_.GetParts();
			game.Parts.ReinforceSlot[] slots = parts_.reinforceSlot_;
			int slotNum = parts_.GetSpeck(11);
			java.util.Vector emptySlots = new java.util.Vector();
			java.util.Vector changedSlots = new java.util.Vector();
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ slotNum, 10 });
			for(int i = 0; i < slotNum; i++) {
				qlist1_[i][0] = task.materialSlot_[i][0];
				qlist1_[i][1] = apdat_.GetItemIndex(slots[i].itemId_, slots[i].quality_);
				qlist1_[i][2] = 0;
				if(task.materialSlot_[i][1] == -1) {
					emptySlots.AddElement(new java.lang.JInteger(i));
					qlist1_[i][2] = 1;
				}
				if(slots[i].itemId_ != -1) {
					if(task.materialSlot_[i][0] == -1 || task.materialSlot_[i][1] == -1) {
						changedSlots.AddElement(new java.lang.JInteger(i));
						qlist1_[i][2] = 1;
					}
				}
			}
			// The part's slots are overwritten with the task's materials. A -1 material clears the
			// slot, and UpdateReinforceSlots then recomputes the part. The specs below are
			// therefore read after the change.
			for(int i = 0; i < qlist1_.Length; i++) {
				if(qlist1_[i][0] == -1) {
					slots[i].itemId_ = -1;
					slots[i].quality_ = 0;
				}
				else {
					game.Item item = apdat_.items_[qlist1_[i][0]];
					slots[i].itemId_ = item.GetItemId();
					slots[i].quality_ = item.GetQuality();
				}
			}
			parts_.UpdateReinforceSlots();
			// There are 18 specs with 10 columns each. Columns 0 to 2 all start at the part's
			// updated value.
			qlist2_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 18, 10 });
			for(int i = 0; i < qlist2_.Length; i++) {
				qlist2_[i][0] = qlist2_[i][1] = qlist2_[i][2] = parts_.GetSpeck(i);
			}
			// Each slot keeps [copy of its reinforce table, null, int[10]]. ArrayCopy is used so
			// later edits do not change the table returned by GetReinforce.
			aryList_ = new java.util.Vector[slotNum];
			for(int i = 0; i < aryList_.Length; i++) {
				game.Parts.ReinforceSlot slot = slots[i];
				aryList_[i] = new java.util.Vector();
				aryList_[i].AddElement(new int[0][]);
				aryList_[i].AddElement(null);
				aryList_[i].AddElement(new int[10]);
				int[][] reinforce = parts_.GetReinforce(slot.type_, slot.itemId_ == -1 ? null : apdat_.itemData_[slot.itemId_], slot.quality_, slot.bonus_);
				aryList_[i].SetElementAt(main.Util.ArrayCopy(reinforce), 0);
			}
			ary1_ = new java.util.Vector();
			list1_ = new int[10];
			task_ = new java.util.Vector();
			// task_ is a queue of int arrays whose first element selects a step. Empty slots are
			// handled together: one step for the last empty slot, one step listing every empty
			// slot, then a closing step. Each changed slot gets its own three steps. A final step
			// 2 always ends the queue.
			if(emptySlots.Size() > 0) {
				task_.AddElement(new int[]{ 0, 0, ((java.lang.JInteger)emptySlots.LastElement()).IntValue() });
				int[] emptyTask = new int[2 + emptySlots.Size()];
				emptyTask[0] = 100;
				emptyTask[1] = 0;
				for(int i = 0; i < emptySlots.Size(); i++) {
					emptyTask[2 + i] = ((java.lang.JInteger)emptySlots.ElementAt(i)).IntValue();
				}
				task_.AddElement(emptyTask);
				task_.AddElement(new int[]{ 1, 0 });
			}
			if(changedSlots.Size() > 0) {
				for(int i = 0; i < changedSlots.Size(); i++) {
					int slotIndex = ((java.lang.JInteger)changedSlots.ElementAt(i)).IntValue();
					task_.AddElement(new int[]{ 0, 0, slotIndex });
					task_.AddElement(new int[]{ 101, 0, slotIndex });
					task_.AddElement(new int[]{ 1, 0 });
				}
			}
			task_.AddElement(new int[]{ 2, 0 });
		}
		else if(type_ == TYPE_CONSORT_SELECT) {
			// The consort list is shared with apdat_, and images for every candidate plane are
			// loaded at once.
			apdat_.consortList_ = consortList_;
			if(!apdat_.CheckAlreadyEvent(237)) {
				apdat_.ExecEvent(237, area_.name_);
			}
			else {
				apdat_.ExecEvent(236, area_.name_);
			}
			game.Airplane[] consortPlanes = new game.Airplane[consortList_.Length];
			for(int i = 0; i < consortList_.Length; i++) {
				consortPlanes[i] = consortList_[i].plane_;
			}
			apdat_.UpdateAirplaneImages(consortPlanes, true);
		}
		else if(type_ == TYPE_EQUIP_SKILL) {
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.sortedSkillData_.Length; i++) {
				data.SkillData skill = apdat_.sortedSkillData_[i];
				// The list shows skills of type 1 that the character has learned, leaving out
				// those already equipped except the one being replaced.
				if(skill != null && chara_.skillLevel_[skill.id_] > 0 && skill.GetSkillType() == 1) {
					if(chara_.CheckEquipSkill(skill.id_) && skill_ != skill) continue;
					qlist.AddElement(new java.lang.JInteger(skill.id_));
				}
			}
			if(skill_ != null) {
				qlist.InsertElementAt(new java.lang.JInteger(-1), 0);
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
			// The -1 "remove" entry gets key -10000, so sorting by sort_ keeps it first. list1_
			// and the keys are swapped together.
			int[] sortKeys = new int[list1_.Length];
			for(int i = 0; i < list1_.Length; i++) {
				data.SkillData skill = list1_[i] == -1 ? null : apdat_.skillData_[list1_[i]];
				if(skill == null) {
					sortKeys[i] = -10000;
				}
				else {
					sortKeys[i] = skill.sort_;
				}
			}
			for(int i = 0; i < sortKeys.Length - 1; i++) {
				for(int j = sortKeys.Length - 1; j > i; j--) {
					if(sortKeys[j - 1] > sortKeys[j]) {
						main.Util.ArrayChange(list1_, j - 1, j);
						main.Util.ArrayChange(sortKeys, j - 1, j);
					}
				}
			}
			if(skill_ != null) {
				for(int i = 0; i < list1_.Length; i++) {
					if(list1_[i] == skill_.id_) {
						select_ = i;
						ScrollUpdate(list1_.Length, 6);
						break;
					}
				}
			}
		}
		else if(type_ == TYPE_ACQUIRE_SKILL) {
			int[][] skillTable = chara_.GetSkillTable();
			java.util.Vector[] skillLists = new java.util.Vector[2];
			for(int i = 0; i < skillLists.Length; i++) {
				skillLists[i] = new java.util.Vector();
			}
			for(int i = 0; i < skillTable.Length; i++) {
				for(int j = 0; j < skillTable[i].Length; j++) {
					// The skill table is split by GetSkillType into two lists. Each skill type
					// must be 0 or 1.
					data.SkillData skill = apdat_.skillData_[skillTable[i][j]];
					skillLists[skill.GetSkillType()].AddElement(new java.lang.JInteger(skill.id_));
				}
			}
			qlist1_ = new int[skillLists.Length][];
			for(int i = 0; i < skillLists.Length; i++) {
				qlist1_[i] = main.Util.IntegerVectorToIntAry(skillLists[i]);
			}
			if(apdat_.Check(4L) && !apdat_.CheckAlreadyEvent(536)) {
				apdat_.ExecEvent(536);
			}
		}
		else if(type_ == TYPE_ACQUIRE_SKILL_TRY) {
			inputFig_ = 0;
			inputMode_ = true;
			value3_ = main.AppData.ClampMax(0, (int)apdat_.save_.ints[15]);
			list5_ = new int[10];
		}
		else if(type_ == TYPE_JOB_SELECT) {
			list1_ = chara_.GetNextJobs();
		}
		else if(type_ == TYPE_SKILL_SELECT) {
			// Equipped skills are packed to the front with -1 padding. For example, [5, -1, 7]
			// becomes [5, 7, -1].
			chara_ = fighter_.pilot_;
			int skillMax = chara_.GetEquipSkillMax();
			list1_ = new int[skillMax];
			main.Util.ArrayInit(list1_, -1);
			int count = 0;
			for(int i = 0; i < skillMax; i++) {
				if(chara_.equipSkill_[i] == -1) continue;
				list1_[count] = chara_.equipSkill_[i];
				count++;
			}
		}
		else if(type_ == TYPE_SKILL_CHARA) {
			// fighters_ is copied into a four-slot array. Unused slots are null, and the caller's
			// array must hold no more than four.
			game.Fighter[] fighters = new game.Fighter[4];
			for(int i = 0; i < fighters_.Length; i++) {
				fighters[i] = fighters_[i];
			}
			fighters_ = fighters;
		}
		else if(type_ == TYPE_ARMS_SELECT) {
			chara_ = fighter_.pilot_;
			game.Parts[] arms = fighter_.airplane_.parts_[1];
			qlist = new java.util.Vector();
			// Each row is [arm slot, state]. Without a skill, or with a skill that lists no arms
			// categories, every slot starts usable (1). Otherwise slots whose category is not
			// listed, and empty slots, get -1.
			if(skill_ == null || skill_.armsCategories_.Length == 0) {
				for(int i = 0; i < arms.Length; i++) {
					qlist.AddElement(new int[]{ i, 1 });
				}
			}
			else {
				for(int i = 0; i < arms.Length; i++) {
					game.Parts parts = arms[i];
					int usable = -1;
					if(parts != null && main.Util.Search(skill_.armsCategories_, parts.GetCategoryId(), 0, -1) != -1) {
						usable = 1;
					}
					qlist.AddElement(new int[]{ i, usable });
				}
			}
			// A non-empty list is padded to three rows with [-1, 0] placeholders.
			if(qlist.Size() > 0) {
				while(qlist.Size() < 3) {
					qlist.AddElement(new int[]{ -1, 0 });
				}
			}
			for(int i = 0; i < qlist.Size(); i++) {
				int[] entry = (int[])qlist.ElementAt(i);
				if(entry[0] == -1 || entry[1] != 1) continue;
				game.Parts parts = arms[entry[0]];
				if(parts == null) continue;
				game.@field.FieldGroup target = fighter_.unit_.group_.target_;
				data.PartsData partsData = parts.GetData();
				// A usable arm drops to 0 if it cannot hit the target group's area, where area 2
				// needs attack-to-air and any other area needs attack-to-ground. A skill that
				// excludes that area sets -2, which overrides 0.
				if(target.area_ == 2 && !partsData.IsAttackToAir()) {
					entry[1] = 0;
				}
				if(target.area_ != 2 && !partsData.IsAttackToGround()) {
					entry[1] = 0;
				}
				if(skill_ != null && skill_.targetArea_[target.area_] == 0) {
					entry[1] = -2;
				}
			}
			qlist1_ = new int[qlist.Size()][];
			for(int i = 0; i < qlist1_.Length; i++) {
				qlist1_[i] = (int[])qlist.ElementAt(i);
			}
			selects_ = new int[2];
			select_ = 0;
			// The cursor starts on the last arm used when it still has uses and is usable.
			if(fighter_.lastArms_ != null && fighter_.lastArms_.useNum_ > 0) {
				for(int i = 0; i < qlist1_.Length; i++) {
					if(qlist1_[i][0] != -1 && qlist1_[i][1] == 1 && fighter_.airplane_.parts_[1][qlist1_[i][0]] == fighter_.lastArms_) {
						select_ = i;
						break;
					}
				}
			}
			// Starting from select_ itself, the cursor moves forward with wrap-around to the first
			// usable row, checking Length-1 rows. For example, with 3 rows where row 0 is unusable
			// and row 1 is usable, select_ becomes 1.
			for(int i = 0; i < qlist1_.Length - 1; i++) {
				int index = (select_ + i) % qlist1_.Length;
				if(qlist1_[index][0] != -1 && qlist1_[index][1] == 1) {
					select_ = index;
					break;
				}
			}
			int armsIndex = qlist1_[select_][0];
			if(armsIndex != -1) {
				parts_ = fighter_.airplane_.parts_[1][armsIndex];
			}
			if(parts_ != null) {
				if(qlist1_[select_][1] == 1) {
					// For a usable arm, the target map is built and selects_ is set to [column,
					// row] of the first cell that holds units.
					battleTargets_ = apdat_.MakeTargetMap(fighter_.unit_, skill_, parts_, -1, itemData_);
					bool found = false;
					for(int i = 0; i < battleTargets_.Length && !found; i++) {
						for(int j = 0; j < battleTargets_[i].Length && !found; j++) {
							if(battleTargets_[i][j].units_.Size() > 0) {
								selects_[0] = j;
								selects_[1] = i;
								found = true;
							}
						}
					}
				}
				else {
					battleTargets_ = null;
				}
			}
		}
		else if(type_ == TYPE_TARGET_SELECT) {
			game.CommandBox commandBox = game.CommandBox.GetInstance();
			game.@field.BattleTarget[][] targets = apdat_.MakeTargetMap(fighter_.unit_, skill_, parts_, cactNo_, itemData_);
			// The command box's previous mode is kept in value1_ before it switches to target mode
			// 5 with the new table.
			value1_ = commandBox.mode_;
			commandBox.SetMode(5);
			commandBox.SetTargetTable(targets);
		}
		else if(type_ == TYPE_CARD_SELECT) {
			game.CommandBox commandBox = game.CommandBox.GetInstance();
			value1_ = commandBox.mode_;
			commandBox.skillUnit_ = fighter_.unit_;
			commandBox.skill_ = skill_;
			commandBox.skillCard_ = card_;
			commandBox.item_ = itemData_;
			commandBox.SetMode(6);
		}
		else if(type_ == TYPE_ESCAPE_SELECT) {
			game.Fighter[] fighters = new game.Fighter[4];
			for(int i = 0; i < fighters_.Length; i++) {
				fighters[i] = fighters_[i];
			}
			fighters_ = fighters;
		}
		else if(type_ == TYPE_CREATE_PC || type_ == TYPE_CREATE_PUPIL) {
			if(type_ == TYPE_CREATE_PC) {
				// The new character's id equals the current length of characters_. Type 3 is used
				// for the player character and type 4 for a pupil.
				chara_ = new data.Character(apdat_.characters_.Length);
				chara_.type_ = 3;
			}
			else {
				chara_ = new data.Character(apdat_.characters_.Length);
				chara_.type_ = 4;
			}
			chara_.NewGame();
			chara_.gender_ = main.Util.Random(2);
			ResetRandomChara(chara_, false);
			chara_.name_ = string.Empty;
			chara_.omit_ = string.Empty;
			if(type_ == TYPE_CREATE_PC) {
				// The player character gets a default name and short name from
				// CREATEPC_DEFAULT_NAMES for the chosen gender. A pupil keeps empty strings.
				chara_.name_ = CREATEPC_DEFAULT_NAMES[chara_.gender_][0];
				chara_.omit_ = CREATEPC_DEFAULT_NAMES[chara_.gender_][1];
			}
			chara_.ChangeState(1);
			// There are three option lists: the genders 0 and 1, the heads for the gender, and the
			// indexes of jobs with grade 1 or below.
			qlist1_ = new int[3][];
			qlist = new java.util.Vector();
			qlist.AddElement(new java.lang.JInteger(0));
			qlist.AddElement(new java.lang.JInteger(1));
			qlist1_[0] = main.Util.IntegerVectorToIntAry(qlist);
			qlist1_[1] = data.Character.PC_HEADS[chara_.gender_];
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.jobData_.Length; i++) {
				data.JobData job = apdat_.jobData_[i];
				if(job != null && job.grade_ <= 1) {
					qlist.AddElement(new java.lang.JInteger(i));
				}
			}
			qlist1_[2] = main.Util.IntegerVectorToIntAry(qlist);
			// clist1_ holds the rows of two setup pages. In rows 2 to 4 of page 0, element 1 holds
			// the current choice index for gender, head and job.
			clist1_ = new int[2][][];
			clist1_[0] = new int[6][];
			clist1_[0][0] = new int[1];
			clist1_[0][1] = new int[]{ 6 };
			clist1_[0][2] = new int[]{ 1, 0 };
			clist1_[0][3] = new int[]{ 2, 0 };
			clist1_[0][4] = new int[]{ 3, 0 };
			clist1_[0][5] = new int[]{ 5 };
			clist1_[1] = new int[8][];
			clist1_[1][0] = new int[]{ 7 };
			clist1_[1][1] = new int[]{ 4, 0, 0 };
			clist1_[1][2] = new int[]{ 4, 1, 0 };
			clist1_[1][3] = new int[]{ 4, 2, 0 };
			clist1_[1][4] = new int[]{ 4, 3, 0 };
			clist1_[1][5] = new int[]{ 4, 4, 0 };
			clist1_[1][6] = new int[]{ 4, 5, 0 };
			clist1_[1][7] = new int[]{ 5 };
			clist1_[0][2][1] = chara_.gender_;
			// A head is drawn at random here, replacing the one ResetRandomChara picked. Its index
			// within the head list is stored when found.
			chara_.head_ = data.Character.PC_HEADS[chara_.gender_][main.Util.Random(data.Character.PC_HEADS[chara_.gender_].Length)];
			int headIndex = main.Util.Search(qlist1_[1], chara_.head_, 0, -1);
			if(headIndex != -1) {
				clist1_[0][3][1] = headIndex;
			}
			clist1_[0][4][1] = main.Util.Search(qlist1_[2], chara_.job_, 0, -1);
			// list5_ keeps one head index for each gender: the one chosen for the current gender,
			// and a random one for the other.
			list5_ = new int[2];
			list5_[chara_.gender_] = headIndex;
			list5_[(chara_.gender_ + 1) % 2] = main.Util.Random(data.Character.PC_HEADS[(chara_.gender_ + 1) % 2].Length);
			ResetPcStatus();
			if(type_ == TYPE_CREATE_PUPIL) {
				apdat_.ExecEvent(301);
			}
		}
		else if(type_ == TYPE_EMPLOY || type_ == TYPE_CONTRACT_CONTINUE) {
			resEvents_ = new ResourceManager[7];
			eventIds_ = new int[]{ 2 };
			SetEvent(0);
			jingle_ = 4;
		}
		else if(type_ == TYPE_POWERUP_CHARA_EXEC) {
			list1_ = new int[10];
			ary1_ = new java.util.Vector();
			list1_[0] = 0;
			list1_[1] = 100;
			// Counter 2 starts at 160, 60 above counter 1. Counter 3 totals column 0 of the
			// caller's qlist1_ rows.
			list1_[2] = list1_[1] + 60;
			list1_[3] = 0;
			list1_[4] = 0;
			list1_[5] = -1;
			list1_[6] = 0;
			list1_[7] = 0;
			list1_[8] = 0;
			for(int i = 0; i < qlist1_.Length; i++) {
				list1_[3] += qlist1_[i][0];
			}
			list2_ = new int[6];
			list2_[0] = 7;
			list2_[1] = 1;
			list2_[3] = 43;
			qlist2_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 9, 2 });
			// The character's aura level is moved into value1_ and set to -1 on the character.
			value1_ = chara_.auraLevel_;
			chara_.auraLevel_ = -1;
		}
		else if(type_ == TYPE_RANKUP) {
			resEvents_ = new ResourceManager[7];
			eventIds_ = new int[]{ 3 };
			SetEvent(0);
			jingle_ = 4;
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.members_.Size(); i++) {
				data.Character chara = (data.Character)apdat_.members_.ElementAt(i);
				// The rank-up list leaves out type-3 characters, the type given to the created
				// player character.
				if(chara.type_ != 3) {
					qlist.AddElement(new java.lang.JInteger(chara.id_));
				}
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
		}
		else if(type_ == TYPE_TRAINING) {
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.trainingData_.Length; i++) {
				data.TrainingData training = apdat_.trainingData_[i];
				if(training.state_ == 1) {
					qlist.AddElement(new java.lang.JInteger(i));
				}
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
			valueL1_ = main.AppData.GetTimeMillis();
			// Event 155 is ended and its count set to 1 when training opens.
			apdat_.EndEvent(155);
			apdat_.eventNum_[155] = 1;
		}
		else if(type_ == TYPE_NEW_FIELD) {
			resEvents_ = new ResourceManager[7];
			eventIds_ = new int[]{ 2 };
			SetEvent(0);
			clist1_ = apdat_.stageData_[area_.stages_[0]].GetMap();
			airplane_ = null;
			data.Character leader = null;
			// The last type-3 member is taken as leader, together with that member's plane. When
			// none is found, the first owned plane is used. No fighter is built when there are no
			// planes.
			for(int i = 0; i < apdat_.members_.Size(); i++) {
				data.Character chara = (data.Character)apdat_.members_.ElementAt(i);
				if(chara.type_ == 3) {
					leader = chara;
					airplane_ = chara.plane_;
				}
			}
			if(airplane_ == null && apdat_.airplanes_.Size() > 0) {
				airplane_ = (game.Airplane)apdat_.airplanes_.ElementAt(0);
			}
			if(airplane_ != null) {
				fighter_ = new game.Fighter();
				fighter_.Init(2, airplane_, 1, leader, 0, 100, 100, false, 0);
				fighter_.SetShapeParts();
				unit_ = new game.@field.FieldUnit();
				unit_.Init(0, fighter_);
			}
			frame2_ = -2;
		}
		else if(type_ == TYPE_IMPROVE_CONFIRM || type_ == TYPE_REINFORCE_CONFIRM || type_ == TYPE_ANALYZE_CONFIRM || type_ == TYPE_LVUP_TECHNOLOGY_CONFIRM) {
			if(floor_ == null) {
				// When no floor is given, improve and reinforce take an idle floor of hangar kind
				// 2, and analyze and technology take kind 3.
				if(type_ == TYPE_IMPROVE_CONFIRM || type_ == TYPE_REINFORCE_CONFIRM) {
					floor_ = apdat_.hangar_.GetIdleFloor(2);
				}
				else {
					floor_ = apdat_.hangar_.GetIdleFloor(3);
				}
			}
			inputFig_ = 0;
			inputMode_ = true;
			value3_ = main.AppData.ClampMax(0, apdat_.GetMedal());
			game.room.LaboTask task = floor_.laboTask_;
			if(type_ == TYPE_IMPROVE_CONFIRM) {
				task.Init(1, new game.DataPack(airplane_));
				// ary1_ lists the plane's new slot layout. Each part not currently mounted is
				// placed in slot i for a moment so its work time can be computed on the finished
				// layout, and the old part is put back afterwards.
				for(int i = 0; i < ary1_.Size(); i++) {
					game.Parts parts = (game.Parts)ary1_.ElementAt(i);
					if(parts == null) continue;
					bool isNew = true;
					for(int j = 0; j < airplane_.parts_[0].Length; j++) {
						if(airplane_.parts_[0][j] == parts) {
							isNew = false;
							break;
						}
					}
					if(isNew) {
						game.Parts oldParts = airplane_.parts_[0][i];
						airplane_.parts_[0][i] = parts;
						task.AddWorkTask(i, -1, game.room.LaboTask.GetWorkTime(airplane_, parts, false));
						airplane_.parts_[0][i] = oldParts;
					}
				}
				// A mounted part that also appears in the new layout adds a move from its old slot
				// to its new one. Each destination is recorded once.
				bool[] moved = new bool[airplane_.parts_[0].Length];
				for(int i = 0; i < airplane_.parts_[0].Length; i++) {
					game.Parts parts = airplane_.parts_[0][i];
					if(parts == null) continue;
					int newIndex = ary1_.IndexOf(parts);
					if(newIndex != -1) {
						if(moved[newIndex]) continue;
						moved[newIndex] = true;
						if(moved[i]) continue;
						task.AddWorkTask(newIndex, i, 0);
					}
				}
				// Mounted parts missing from the new layout are added as removals, timed with the
				// removal flag set.
				for(int i = 0; i < airplane_.parts_[0].Length; i++) {
					game.Parts parts = airplane_.parts_[0][i];
					if(parts == null) continue;
					int newIndex = ary1_.IndexOf(parts);
					if(newIndex == -1) {
						task.AddWorkTask(new game.DataPack(parts), i, game.room.LaboTask.GetWorkTime(airplane_, parts, true));
					}
				}
			}
			else if(type_ == TYPE_REINFORCE_CONFIRM) {
				task.Init(0, new game.DataPack(parts_));
				java.util.Vector bonusItems = new java.util.Vector();
				// Each qlist2_ row is [slot, item index, bonus] and adds a work step. Items with a
				// bonus are gathered so that matching materials below can be marked with option 1.
				for(int i = 0; i < qlist2_.Length; i++) {
					int slotIndex = qlist2_[i][0];
					int itemIndex = qlist2_[i][1];
					int bonus = qlist2_[i][2];
					task.AddWorkTask(slotIndex, -1, game.room.LaboTask.GetWorkTime(parts_, apdat_.items_[itemIndex], false, bonus > 0), bonus);
					if(bonus > 0) {
						bonusItems.AddElement(apdat_.items_[itemIndex]);
					}
				}
				for(int i = 0; i < qlist1_.Length; i++) {
					int[] slot = qlist1_[i];
					if(slot[0] == -1 || slot[1] == 1) continue;
					game.Item item = apdat_.items_[slot[0]];
					game.DataPack pack = new game.DataPack(item);
					bool hasBonus = false;
					for(int j = 0; j < bonusItems.Size(); j++) {
						game.Item bonusItem = (game.Item)bonusItems.ElementAt(j);
						if(bonusItem.GetItemId() == item.GetItemId() && bonusItem.GetQuality() == item.GetQuality()) {
							hasBonus = true;
							break;
						}
					}
					if(hasBonus) {
						pack.SetOption(1);
					}
					task.AddWorkTask(pack, i, game.room.LaboTask.GetWorkTime(parts_, item, true, false));
				}
			}
			else if(type_ == TYPE_ANALYZE_CONFIRM) {
				task.Init(3, new game.DataPack());
				// Every analysis slot holding an item index adds one analysis step. Slots holding
				// -1 are skipped.
				for(int i = 0; i < list1_.Length; i++) {
					if(list1_[i] == -1) continue;
					game.Item item = apdat_.items_[list1_[i]];
					task.AddWorkTaskAnalyze(new game.DataPack(item), game.room.LaboTask.GetWorkTimeAnalyze(item));
				}
			}
			else if(type_ == TYPE_LVUP_TECHNOLOGY_CONFIRM) {
				data.TechnologyData technology = (data.TechnologyData)object_;
				task.Init(4, new game.DataPack(technology));
				task.AddWorkTaskTechnology(game.room.LaboTask.GetWorkTimeTechnology(technology));
			}
		}
		else if(type_ == TYPE_IMPROVE_FINISH) {
			game.room.LaboTask task = floor_.laboTask_;
			airplane_ = task.target_.GetPlane();
			game.Parts[] planeParts = airplane_.parts_[0];
			// partsTable[1] is a copy of the plane's current slots. The passes below change the
			// plane's own slot array and the result goes into partsTable[0].
			game.Parts[][] partsTable = java.util.JTool.MakeArray<game.Parts[][]>(new int[]{ 2, airplane_.GetSpeck(10) });
			object_ = partsTable;
			java.lang.JSystem.Arraycopy(planeParts, 0, partsTable[1], 0, partsTable[1].Length);
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 22, 5 });
			for(int i = 0; i < qlist1_.Length; i++) {
				qlist1_[i][2] = airplane_.GetSpeck(i);
			}
			java.util.Vector freeSlots = new java.util.Vector();
			// For each inserted part, the mounted part with the same modelId_ is taken out and its
			// slot noted. Each removed part then goes back into a noted slot first, then into the
			// first empty slot, and otherwise into slot 0. This returns the plane's own array to
			// the layout it had before the task.
			for(int i = 0; i < task.insertData_.Size(); i++) {
				game.DataPack pack = (game.DataPack)task.insertData_.ElementAt(i);
				game.Parts inserted = pack.GetParts();
				for(int j = 0; j < planeParts.Length; j++) {
					if(planeParts[j] != null && inserted != null && planeParts[j].modelId_ == inserted.modelId_) {
						freeSlots.AddElement(new java.lang.JInteger(j));
						planeParts[j] = null;
						break;
					}
				}
			}
			for(int i = 0; i < task.removeData_.Size(); i++) {
				game.DataPack pack = (game.DataPack)task.removeData_.ElementAt(i);
				game.Parts parts = pack.GetParts();
				int slot = 0;
				if(freeSlots.Size() > 0) {
					slot = ((java.lang.JInteger)freeSlots.FirstElement()).IntValue();
					freeSlots.RemoveElementAt(0);
				}
				else {
					for(int j = 0; j < planeParts.Length; j++) {
						if(planeParts[j] == null) {
							slot = j;
							break;
						}
					}
				}
				planeParts[slot] = parts;
			}
			java.lang.JSystem.Arraycopy(planeParts, 0, partsTable[0], 0, partsTable[0].Length);
			// Column 2 was read with the layout before this step and columns 0 and 1 are read
			// after it, so each spec row compares the two layouts.
			for(int i = 0; i < qlist1_.Length; i++) {
				qlist1_[i][0] = qlist1_[i][1] = airplane_.GetSpeck(i);
			}
			ary1_ = new java.util.Vector();
		}
		else if(type_ == TYPE_ADVENTURE_RESULT) {
			area_ = apdat_.field_.data_;
			stage_ = apdat_.field_.stage_;
			quest_ = apdat_.field_.quest_;
			game.@field.FieldGroup myGroup = (game.@field.FieldGroup)object_;
			qlist = new java.util.Vector();
			// A challenge stage sends 2 pilots and other stages send 3. Only pilots in state 2 are
			// included, each matched to its field unit by pilot reference.
			int send = stage_.IsChallenge() ? 2 : 3;
			for(int i = 0; i < send; i++) {
				data.Character pilot = apdat_.battleTeam_[i];
				if(pilot == null || pilot.state_ != 2) continue;
				game.@field.FieldUnit fieldUnit = null;
				for(int j = 0; j < myGroup.unitList_.Size(); j++){
					game.@field.FieldUnit u = (game.@field.FieldUnit)myGroup.unitList_.ElementAt(j);
					if(u.fighter_.pilot_ == pilot){
						fieldUnit = u;
						break;
					}
				}
				qlist.AddElement(fieldUnit.fighter_);
			}
			fighters_ = new game.Fighter[qlist.Size()];
			for(int i = 0; i < fighters_.Length; i++) {
				fighters_[ i ] = (game.Fighter)qlist.ElementAt(i);
			}
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ fighters_.Length, 6 });

			if(arg1_ == 0) {
				// There are four counter rows: turns, rank points, achievement and gold. In each
				// row, column 0 is the start value, column 1 the gain, and column 3 the step per
				// tick.
				qlist2_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 4, 10 });
				int[] ai = qlist2_[0];
				ai[0] = 0;
				ai[1] = apdat_.field_.GetTurn();
				ai[3] = 1;

				ai = qlist2_[1];
				ai[0] = (int)apdat_.save_.ints[40];
				ai[1] = stage_.GetPrizeRankPoint();
				if(quest_ != null) {
					ai[1] = quest_.GetAcquireRankPoint();
				}
				// Rank points come from the stage, or from the quest when there is one, plus the
				// group's bonus percentage. The step is half the gain, at least 1 and at most a
				// thirtieth of the next rank threshold. For example, a gain of 300 with a
				// threshold of 6000 gives a step of 150.
				ai[1] += ai[1] * apdat_.field_.myGroup_.GetRankPointBonus() / 100;
				int nextRank = apdat_.GetNextRankPoint();
				if(nextRank != -1) {
					ai[3] = main.AppData.ClampMax(main.AppData.ClampMin(ai[1] / 2, 1), apdat_.GetNextRankPoint() / 30);
				}
				else {
					ai[3] = ai[1];
				}

				ai = qlist2_[2];
				ai[0] = stage_.achieveRatio_;
				ai[1] = stage_.CalcAchieveRatio() - stage_.achieveRatio_;
				ai[3] = main.AppData.ClampMax(main.AppData.ClampMin(ai[1] / 2, 1), 200);

				ai = qlist2_[3];
				int clearBonusRatio = stage_.GetClearBonusRatio(apdat_.field_.GetTurn());
				// Base gold is the stage prize scaled by the money ratio, capped and rounded down
				// to 50. Each unit's enchant 39 adds that percentage of the base. The gain is the
				// base times the clear bonus ratio, rounded to 50, plus the enchant gold. For
				// example, a base of 1200 at 150 percent gives 1800.
				int prizeGold = (int)main.AppData.ClampMax(stage_.GetPrizeGold() * apdat_.GetReviseMoneyRatio() / 100L, 214748364L) / 50 * 50;
				int enchantGold = 0;
				for(int i = 0; i < apdat_.field_.myGroup_.units_.Length; i++) {
					game.@field.FieldUnit unit = apdat_.field_.myGroup_.units_[i];
					if(unit == null) continue;
					enchantGold += prizeGold * unit.fighter_.enchantPotence_[39].GetNumber() / 100;
				}
				enchantGold = enchantGold / 50 * 50;
				ai[0] = prizeGold;
				ai[1] = prizeGold * clearBonusRatio / 100 / 50 * 50 + enchantGold;
				ai[3] = main.AppData.ClampMax(main.AppData.ClampMin(ai[1] / 2, 1), prizeGold / 30);

				// Column 2 is set to a copy of the gain and column 5 to -5. A step of 0, which
				// happens when the cap works out to 0, becomes 1 or -1 following the sign of the
				// gain.
				for(int i = 0; i < qlist2_.Length; i++) {
					qlist2_[i][2] = qlist2_[i][1];
					qlist2_[i][5] = -5;
					if(qlist2_[i][3] == 0) {
						qlist2_[i][3] = qlist2_[i][1] >= 0 ? 1 : -1;
					}
				}
				qlist2_[0][5] = -5;
			}
		}
		else if(type_ == TYPE_SALVAGE) {
			resEvents_ = new ResourceManager[7];
			eventIds_ = new int[]{ 3 };
			SetEvent(0);
			jingle_ = 4;
		}
		else if(type_ == TYPE_LOTTERY_SELECT) {
			qlist1_ = new int[][]{ new int[]{ 0, 2 }, new int[]{ 1, 3 } };
			selects_ = new int[2];
			// Lottery graphics are disposed before being loaded again from record 1, 24, so only
			// one set is held at a time.
			if(apdat_.resLottery_ != null) {
				apdat_.resLottery_.Dispose();
				apdat_.resLottery_ = null;
			}
			apdat_.resLottery_ = new ResourceManager("img2.inf", (string)null, (string)null, (string)null, (string)null, (string)null, (string)null).SetRecordNameBits(0);
			apdat_.resLottery_.Load(RecordStore.ReadRecord(1, 24), 3);
			if(!apdat_.CheckAlreadyEvent(203)) {
				apdat_.ExecEvent(203);
			}
			// Three layers are drawn into a 240-by-240 image, anchored at its centre (120, 120).
			// The third layer is offset down by the height of seb 0's bounding rectangle.
			imgTmp_ = bririlin.unity.ui.Image.CreateImage(240, 240, bririlin.unity.ui.Image.Format.RGBA32, bririlin.unity.ui.Image.Filter.None);
			Offscreen.Render(imgTmp_, new Offscreen.RenderMethod((bririlin.unity.ui.Graphics g, Offscreen off) => {
				apdat_.resLottery_.DrawSebAnchor(g, 120f, 120f, 0, 1, 2);
				apdat_.resLottery_.DrawSebAnchor(g, 120f, 123f, 0, 0, 66);
				apdat_.resLottery_.DrawSebAnchor(g, 120f, (float)(120 + apdat_.resLottery_.seb[0].GetBoundingRect(1)[3]), 0, 2, 66);
				return true;
			}));
			if(arg1_ == 1) {
				frame_ = 6;
				mode_ = 1;
			}
		}
		else if(type_ == TYPE_LOTTERY) {
			if(apdat_.resLottery_ != null) {
				apdat_.resLottery_.Dispose();
				apdat_.resLottery_ = null;
			}
			apdat_.resLottery_ = new ResourceManager((string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null).SetRecordNameBits(0);
			apdat_.resLottery_.Load(RecordStore.ReadRecord(1, 24), 3);
			data.LotData lot = lot_;
			List<int[]> balls = new List<int[]>();
			// Twelve balls, each stored as [offset, 0, 0, 0], placed 16 units apart.
			for(int i = 0; i < 12; i++) {
				balls.Add(new int[]{ i * 16, 0, 0, 0 });
			}
			qlist1_ = balls.ToArray();
			data.ItemData ticket = lot.GetTicket();
			List<int[]> payments = new List<int[]>();
			// Payment rows are [kind, 1]. Kind 0 is points and kind 1 medals, each added when the
			// lot has that cost, and kind 2 is a ticket, added when one is in stock.
			if(lot.GetPointCost() > 0) {
				payments.Add(new int[]{ 0, 1 });
			}
			if(lot.GetMedalCost() > 0) {
				payments.Add(new int[]{ 1, 1 });
			}
			if(ticket != null && ticket.GetStock() > 0L) {
				payments.Add(new int[]{ 2, 1 });
			}
			qlist3_ = payments.ToArray();
			selects_ = new int[2];
			ThreadStart(23, null);
		}
		else if(type_ == TYPE_TOWN) {
			// Save int 6 records the town's character. The first visit runs the town's find script
			// when it has one; later visits play event 289 once and then 290. A town in state 0
			// then moves to state 1.
			apdat_.save_.ints[6] = (bririlin.unity.util.SecureInt)town_.chara_;
			if(town_.state_ == 0 && town_.findsScript_ != null && town_.findsScript_.Length > 0) {
				apdat_.ExecuteScript(town_.findsScript_, true, (string)null, (int[])null, 0);
			}
			else if(!apdat_.CheckAlreadyEvent(289)) {
				apdat_.ExecEvent(289, town_.name_);
			}
			else {
				apdat_.ExecEvent(290, town_.name_);
			}
			if(town_.state_ == 0) {
				town_.ChangeState(1);
			}
			list1_ = new int[]{ 0, 4 };
		}
		else if(type_ == TYPE_ANALYZE) {
			if(floor_ == null) {
				floor_ = apdat_.hangar_.GetIdleFloor(3);
			}
			list1_ = new int[5];
			main.Util.ArrayInit(list1_, -1);
		}
		else if(type_ == TYPE_ANALYZE_ITEM) {
			// Available stock is taken for each analyzable item, minus one for every other slot,
			// but not slot value1_, that already holds it. For example, stock 2 with the item in
			// two other slots leaves 0, and the item is hidden.
			list1_ = new int[apdat_.items_.Length];
			for(int i = 0; i < apdat_.items_.Length; i++) {
				game.Item item = apdat_.items_[i];
				if(item != null && item.IsAnalyze()) {
					list1_[i] = (int)item.GetStock();
				}
			}
			for(int i = 0; i < list2_.Length; i++) {
				if(list2_[i] != -1 && i != value1_) {
					list1_[list2_[i]]--;
				}
			}
			qlist = new java.util.Vector();
			for(int i = 0; i < list1_.Length; i++) {
				if(list1_[i] > 0) {
					qlist.AddElement(new java.lang.JInteger(i));
				}
			}
			int selected = list2_[value1_];
			// Remaining items are laid out five per row, with at least one row. The current slot's
			// item picks page_ and select_.
			qlist1_ = new int[main.AppData.ClampMin((qlist.Size() + 5 - 1) / 5, 1)][];
			for(int i = 0; i < qlist1_.Length; i++) {
				qlist1_[i] = new int[5];
			}
			main.Util.ArrayInit(qlist1_, -1);
			for(int i = 0; i < qlist.Size(); i++) {
				int row = i / 5;
				int col = i % 5;
				qlist1_[row][col] = ((java.lang.JInteger)qlist.ElementAt(i)).IntValue();
				if(qlist1_[row][col] == selected) {
					page_ = row;
					select_ = col;
				}
			}
		}
		else if(type_ == TYPE_ANALYZE_FINISH) {
			game.room.LaboTask task = floor_.laboTask_;
			// The task is marked ended as soon as its results are shown. Each result row starts
			// with column 2 set to 1 and its other columns at 0.
			task.end_ = true;
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ task.analyzeResult_.Length, 10 });
			for(int i = 0; i < task.analyzeResult_.Length; i++) {
				qlist1_[i][0] = 0;
				qlist1_[i][1] = 0;
				qlist1_[i][2] = 1;
				qlist1_[i][3] = 0;
				qlist1_[i][4] = 0;
				qlist1_[i][5] = 0;
				qlist1_[i][6] = 0;
				qlist1_[i][7] = 0;
				qlist1_[i][8] = 0;
			}
			ary1_ = new java.util.Vector();
		}
		else if(type_ == TYPE_LVUP_TECHNOLOGY_LIST) {
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.technologyData_.Length; i++) {
				data.TechnologyData technology = apdat_.technologyData_[i];
				// For each technology not yet at its last level, the item required for the next
				// level is marked found if it is still in state 0. Every technology is listed.
				if(technology.level_ < technology.levelups_.Length) {
					data.ItemData item = apdat_.itemData_[technology.levelups_[technology.level_][0]];
					if(item.state_ == 0) {
						item.Find(false);
					}
				}
				qlist.AddElement(new java.lang.JInteger(i));
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
			// This uses 8 columns and ceil(n / 8) rows with no minimum. Empty cells are -1.
			int rows = (list1_.Length + 8 - 1) / 8;
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ rows, 8 });
			main.Util.ArrayInit(qlist1_, -1);
			for(int i = 0; i < list1_.Length; i++) {
				int row = i / 8;
				int col = i % 8;
				qlist1_[row][col] = list1_[i];
			}
		}
		else if(type_ == TYPE_BELONGINGS || type_ == TYPE_SWEEP_ITEM) {
			qlist = new java.util.Vector();
			if(type_ == TYPE_BELONGINGS) {
				for(int i = 0; i < apdat_.parts_.Size(); i++) {
					game.Parts parts = (game.Parts)apdat_.parts_.ElementAt(i);
					qlist.AddElement(new game.DataPack(parts));
				}
				for(int i = 0; i < apdat_.items_.Length; i++) {
					game.Item item = apdat_.items_[i];
					if(item != null && item.IsBelongings() && item.GetStock() > 0L) {
						qlist.AddElement(new game.DataPack(item));
					}
				}
			}
			else {
				for(int i = 0; i < apdat_.overflowGoods_.Size(); i++) {
					qlist.AddElement(apdat_.overflowGoods_.ElementAt(i));
				}
			}
			DataSort(qlist);
			java.util.Vector table = new java.util.Vector();
			// Each table row is [id, packs]. Row -1 holds everything. For belongings, item
			// categories 0 to 19 keep their own id and parts categories get 100 plus the category,
			// and only non-empty rows are kept.
			table.AddElement(new object[]{ new java.lang.JInteger(-1), qlist });
			if(type_ == TYPE_BELONGINGS) {
				for(int category = 0; category < 20; category++) {
					java.util.Vector items = new java.util.Vector();
					for(int i = 0; i < qlist.Size(); i++) {
						game.DataPack pack = (game.DataPack)qlist.ElementAt(i);
						if(pack.type_ == 10 && pack.GetItem().GetCategoryId() == category) {
							items.AddElement(pack);
						}
					}
					if(items.Size() > 0) {
						table.AddElement(new object[]{ new java.lang.JInteger(category), items });
					}
				}
				for(int category = 0; category < apdat_.partsCategoryData_.Length; category++) {
					java.util.Vector partsList = new java.util.Vector();
					for(int i = 0; i < qlist.Size(); i++) {
						game.DataPack pack = (game.DataPack)qlist.ElementAt(i);
						if(pack.type_ == 0 && pack.GetParts().GetData().category_ == category) {
							partsList.AddElement(pack);
						}
					}
					if(partsList.Size() > 0) {
						table.AddElement(new object[]{ new java.lang.JInteger(100 + category), partsList });
					}
				}
			}
			ary1_ = table;
		}
		else if(type_ == TYPE_MERCENARY_REQUIRE) {
			list1_ = new int[2];
			list1_[0] = 0;
			list1_[1] = 2;
			text_ = string.Empty;
			// The fee grows with save int 24, which also scales fees and rewards elsewhere in this
			// method: 500 + (n-1)*50, so n = 5 gives 700.
			value1_ = 500 + ((int)apdat_.save_.ints[24] - 1) * 50;
			apdat_.ExecEvent(211);
		}
		else if(type_ == TYPE_TEAM_REGIST) {
			text_ = string.Empty;
			list1_ = new int[2];
			for(int i = 0; i < list1_.Length; i++) {
				// Two emblem images are chosen at random, each from a random emblem's image list.
				int emblem = main.Util.Random(apdat_.emblemData_.Length);
				int image = main.Util.Random(apdat_.emblemData_[emblem].images_.Length);
				list1_[i] = apdat_.emblemData_[emblem].images_[image];
			}
			// A sample plane built from airplane data 89, with a fighter for the leader, previews
			// the team.
			airplane_ = new game.Airplane();
			airplane_.Init(apdat_.airplaneData_[89]);
			fighter_ = new game.Fighter();
			fighter_.Init(1, airplane_, 1, apdat_.GetLeader(), 0, 100, 100, false, 0);
		}
		else if(type_ == TYPE_EMBLEM_SELECT) {
			int current = list1_[value1_];
			selects_ = new int[2];
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 6, 2 });
			main.Util.ArrayInit(qlist1_, -1);
			// Emblems are placed down columns of 6, with row i % 6 and column i / 6. selects_
			// becomes [column, row] of the emblem holding the current image.
			for(int i = 0; i < apdat_.emblemData_.Length; i++) {
				int row = i % 6;
				int col = i / 6;
				qlist1_[row][col] = i;
				for(int j = 0; j < apdat_.emblemData_[i].images_.Length; j++) {
					if(apdat_.emblemData_[i].images_[j] == current) {
						selects_[0] = col;
						selects_[1] = row;
					}
				}
			}
		}
		else if(type_ == TYPE_LOGIN) {
			// Reward units grow with save int 24. value1_ totals weights: 40 per unit of gold,
			// point or 50 medals, and 10 per item. For example, with unit values 1000 and 10, 2500
			// gold, 25 points, 100 medals and 3 items give 100 + 100 + 80 + 30 = 310.
			int goldUnit = 1000 + ((int)apdat_.save_.ints[24] - 1) * 100;
			int pointUnit = 10 + ((int)apdat_.save_.ints[24] - 1) / 3;
			int gold = apdat_.pupilLoginInfo_[2];
			int point = apdat_.pupilLoginInfo_[3];
			int medal = apdat_.pupilLoginInfo_[4];
			int itemCount = 0;
			ary1_ = new java.util.Vector();
			if(gold > 0) {
				ary1_.AddElement(new game.DataPack(new game.Item(apdat_.itemData_[0])).SetOption(gold));
			}
			if(point > 0) {
				ary1_.AddElement(new game.DataPack(new game.Item(apdat_.itemData_[10])).SetOption(point));
			}
			if(medal > 0) {
				ary1_.AddElement(new game.DataPack(new game.Item(apdat_.itemData_[20])).SetOption(medal));
			}
			for(int i = 0; i < apdat_.pupilLoginItems_.Size(); i++) {
				int[] loginItem = (int[])apdat_.pupilLoginItems_.ElementAt(i);
				game.DataPack pack = apdat_.UnpackElements(loginItem[0]);
				pack.SetOption(loginItem[1]);
				ary1_.AddElement(pack);
				itemCount += loginItem[1];
			}
			apdat_.PlaySe(43);
			value1_ = gold * 40 / goldUnit + point * 40 / pointUnit + medal * 40 / 50 + itemCount * 10;
		}
		else if(type_ == TYPE_QUEST_PRIZE) {
			resEvents_ = new ResourceManager[7];
			eventIds_ = new int[]{ 2 };
			SetEvent(0);
			jingle_ = 4;
		}
		else if(type_ == TYPE_POWERUP_CHARA_PLAN) {
			list1_ = new int[8];
			value1_ = (int)apdat_.save_.ints[15];
			value2_ = 0;
			chara_ = apdat_.GetLeader();
			if(!apdat_.CheckAlreadyEvent(240)) {
				apdat_.ExecEvent(240);
			}
			else {
				apdat_.ExecEvent(241);
			}
		}
		else if(type_ == TYPE_LUNCH_SELECT) {
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.itemData_.Length; i++) {
				data.ItemData item = apdat_.itemData_[i];
				if(item == null) continue;
				if(item.state_ == 1 || item.state_ == 4) {
					if(item.category_ == 8) {
						if(item.state_ == 4) {
							// A lunch in state 4 becomes ready once the whole hours since
							// lunchReadyBegin_ reach lunchReadyHour_. The list holds category-8
							// items in state 1 or 4.
							long hours = (main.AppData.GetTimeMillis() - item.lunchReadyBegin_) / 3600000L;
							if(hours >= item.lunchReadyHour_) {
								item.ChangeState(1);
							}
						}
						qlist.AddElement(new java.lang.JInteger(item.id_));
					}
				}
			}
			// A -1 "none" entry comes first when a lunch is already set. The window scrolls over 5
			// rows.
			if(itemData_ != null) {
				qlist.InsertElementAt(new java.lang.JInteger(-1), 0);
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
			if(itemData_ != null) {
				for(int i = 0; i < list1_.Length; i++) {
					if(itemData_.id_ == list1_[i]) {
						select_ = i;
					}
				}
			}
			ScrollUpdate(list1_.Length, 5);
		}
		else if(type_ == TYPE_FIGHTER_STATUS_LIST) {
			fighters_ = new game.Fighter[4];
			int count = 0;
			// Units still on the field are packed into four slots. select_ points at unit_'s
			// packed position.
			for(int i = 0; i < apdat_.field_.myGroup_.units_.Length; i++) {
				game.@field.FieldUnit unit = apdat_.field_.myGroup_.units_[i];
				if(unit == null || !unit.IsExistField()) continue;
				fighters_[count] = unit.fighter_;
				if(unit_ == unit) {
					select_ = count;
				}
				count++;
			}
		}
		else if(type_ == TYPE_FIGHTER_STATUS) {
			viewport_ = new game.@field.Viewport();
			viewport_.Init((game.@field.FieldUnit[])null, 0, 0, 100, 100, true, 0f, 0f, 3000f, 0, false, game.@field.Viewport.ViewTypes.Command);
		}
		else if(type_ == TYPE_ADVENTURE_PLAN || type_ == TYPE_ARENA_PLAN) {
			// Each row is [pilot id, index in airplanes_], with -1 for empty. Adventures use 2
			// slots on challenge areas and 3 elsewhere, while the arena uses the number of sortie
			// slots.
			int sortieNum = apdat_.sortiePilots_.Length;
			if(type_ == TYPE_ADVENTURE_PLAN) {
				if(area_.IsChallenge()) {
					sortieNum = 2;
				}
				else {
					sortieNum = 3;
				}
			}
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ sortieNum, 2 });
			main.Util.ArrayInit(qlist1_, -1);
			int adjusted = 0;
			java.util.Vector idlePlanes = new java.util.Vector();
			// Idle planes form the pool for assignment. An overweight plane gets all its magazines
			// adjusted, and the number adjusted is reported through event 399.
			for(int i = 0; i < apdat_.airplanes_.Size(); i++) {
				game.Airplane plane = (game.Airplane)apdat_.airplanes_.ElementAt(i);
				if(!plane.IsWorking()) {
					idlePlanes.AddElement(plane);
					if(plane.IsWeightOver()) {
						plane.AdjustAllMagazines();
						adjusted++;
					}
				}
			}
			if(adjusted > 0) {
				apdat_.ExecEvent(399, java.lang.JString.ValueOf(adjusted));
			}
			if(area_ != null && area_.IsChallenge()) {
				// A resumed challenge restores its saved pilots when they exist and are in state
				// 2, and its saved planes while they are in state 0.
				if((int)apdat_.save_.ints[121] == 1) {
					for(int i = 0; i < apdat_.challengePilots_.Length; i++) {
						int pilotId = apdat_.challengePilots_[i];
						int planeId = apdat_.challengePlanes_[i];
						if(pilotId != -1 && pilotId < apdat_.characters_.Length && apdat_.characters_[pilotId].state_ == 2) {
							qlist1_[i][0] = pilotId;
						}
						game.Airplane plane = apdat_.SearchAirplane(planeId);
						if(plane != null && plane.state_ == 0) {
							qlist1_[i][1] = apdat_.airplanes_.IndexOf(plane);
						}
					}
				}
				else {
					// A new challenge fields the leader and then the pupil. Each gets its last
					// sortie plane when that plane is still in the idle pool, and the plane is
					// then removed from the pool.
					data.Character[] pilots = new data.Character[]{ apdat_.GetLeader(), apdat_.GetPupil() };
					for(int i = 0; i < pilots.Length; i++) {
						if(pilots[i] == null) continue;
						data.Character pilot = pilots[i];
						qlist1_[i][0] = pilot.id_;
						game.Airplane lastPlane = null;
						for(int j = 0; j < apdat_.sortiePilots_.Length; j++) {
							if(apdat_.sortiePilots_[j] == pilot) {
								lastPlane = apdat_.sortiePlanes_[j];
							}
						}
						for(int j = 0; j < idlePlanes.Size(); j++) {
							game.Airplane plane = (game.Airplane)idlePlanes.ElementAt(j);
							if(plane != null && plane == lastPlane && idlePlanes.Contains(plane)) {
								qlist1_[i][1] = apdat_.airplanes_.IndexOf(plane);
								idlePlanes.RemoveElement(plane);
								break;
							}
						}
					}
				}
			}
			else {
				// Repeated pilots and planes in the saved sortie arrays are nulled after their
				// first occurrence, so none is assigned twice.
				for(int i = 0; i < apdat_.sortiePilots_.Length; i++) {
					for(int j = i + 1; j < apdat_.sortiePilots_.Length; j++) {
						if(apdat_.sortiePilots_[i] == apdat_.sortiePilots_[j]) {
							apdat_.sortiePilots_[j] = null;
						}
					}
				}
				for(int i = 0; i < apdat_.sortiePlanes_.Length; i++) {
					for(int j = i + 1; j < apdat_.sortiePlanes_.Length; j++) {
						if(apdat_.sortiePlanes_[i] == apdat_.sortiePlanes_[j]) {
							apdat_.sortiePlanes_[j] = null;
						}
					}
				}
				// Mercenaries with no sorties left are dropped, and pilots not in state 2 are
				// cleared. A saved plane is kept only while it is owned and idle, and is then
				// taken out of the pool.
				for(int i = 0; i < qlist1_.Length; i++) {
					if(apdat_.sortiePilots_[i] != null && apdat_.sortiePilots_[i].IsMercenary() && apdat_.sortiePilots_[i].GetSortieRemain() <= 0) {
						apdat_.sortiePilots_[i] = null;
					}
					if(apdat_.sortiePilots_[i] != null && apdat_.sortiePilots_[i].state_ == 2) {
						qlist1_[i][0] = apdat_.sortiePilots_[i].id_;
					}
					else {
						apdat_.sortiePilots_[i] = null;
					}
					if(apdat_.sortiePlanes_[i] != null && apdat_.airplanes_.Contains(apdat_.sortiePlanes_[i]) && idlePlanes.Contains(apdat_.sortiePlanes_[i])) {
						qlist1_[i][1] = apdat_.airplanes_.IndexOf(apdat_.sortiePlanes_[i]);
						idlePlanes.RemoveElement(apdat_.sortiePlanes_[i]);
					}
					else {
						apdat_.sortiePlanes_[i] = null;
					}
				}
			}
			// Any pilot still without a plane gets its lastPlaneId_ plane when that plane is idle,
			// and otherwise the first idle plane.
			for(int i = 0; i < qlist1_.Length; i++) {
				if(qlist1_[i][0] == -1) continue;
				data.Character pilot = apdat_.characters_[qlist1_[i][0]];
				if(qlist1_[i][1] != -1) continue;
				if(idlePlanes.Size() > 0) {
					game.Airplane plane = (game.Airplane)idlePlanes.FirstElement();
					game.Airplane lastPlane = apdat_.SearchAirplane(pilot.lastPlaneId_);
					if(lastPlane != null && idlePlanes.Contains(lastPlane)) {
						plane = lastPlane;
					}
					qlist1_[i][1] = apdat_.airplanes_.IndexOf(plane);
					idlePlanes.RemoveElement(plane);
				}
			}
			itemData_ = null;
			value3_ = -1;
			// A resumed challenge restores its lunch when that lunch is in state 1. value3_
			// becomes 1 when the lunch used a ticket and item 5 is in stock.
			if((int)apdat_.save_.ints[121] == 1 && apdat_.challengeLunch_ != -1 && apdat_.itemData_[apdat_.challengeLunch_].state_ == 1) {
				itemData_ = apdat_.itemData_[apdat_.challengeLunch_];
				if(apdat_.challengeLunchTicket_ && apdat_.GetStockItem(5) > 0L) {
					value3_ = 1;
				}
			}
			select_ = 1;
			selects_ = new int[2];
			selects_[1] = 3;
			qlist3_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 4, 2 });
			// Each inventory slot is [item id, flag] and starts as [-1, 0]. Slots stay empty
			// unless enableInventory_ is set.
			adventureInventory_ = new int[apdat_.GetAdvInventoryMax()][];
			for(int i = 0; i < adventureInventory_.Length; i++) {
				adventureInventory_[i] = new int[2];
				adventureInventory_[i][0] = -1;
				adventureInventory_[i][1] = 0;
				int itemId = -1;
				if(!enableInventory_) continue;
				if((int)apdat_.save_.ints[121] == 1) {
					if(i < apdat_.challengeItems_.Length && apdat_.challengeItems_[i] != -1) {
						itemId = apdat_.challengeItems_[i];
					}
				}
				else if(i < apdat_.advInventoryRecord_.Length && apdat_.advInventoryRecord_[i] != -1) {
					itemId = apdat_.advInventoryRecord_[i];
				}
				// An item in stock is taken out of stock right away, one unit, with flag 0. An
				// item out of stock but sold normally in the shop is listed with flag 1 once flag
				// bit 40 is set, and nothing is taken from stock.
				if(itemId != -1) {
					if(apdat_.GetStockItem(itemId) > 0L) {
						apdat_.SubStockItem(itemId, 1L);
						adventureInventory_[i][0] = itemId;
						adventureInventory_[i][1] = 0;
					}
					else if(apdat_.itemData_[itemId].shopSale_ && apdat_.itemData_[itemId].isSaleNormal_ && apdat_.Check(1L << 40)) {
						adventureInventory_[i][0] = itemId;
						adventureInventory_[i][1] = 1;
					}
				}
			}
			if(!apdat_.CheckAlreadyEvent(476) && apdat_.airplanes_.Size() > apdat_.members_.Size() && apdat_.Check(4L)) {
				apdat_.ExecEvent(476);
			}
			if(!apdat_.CheckAlreadyEvent(547) && stage_ != null && !stage_.IsChallenge() && apdat_.members_.Size() > 3) {
				apdat_.ExecEvent(547);
			}
			if(!apdat_.CheckAlreadyEvent(528)) {
				for(int i = 0; i < apdat_.itemDataTable_[0].Length; i++) {
					data.ItemData item = apdat_.itemDataTable_[0][i];
					if(item.IsBattle() || item.IsField()) {
						if(item.GetStock() > 0L) {
							apdat_.ExecEvent(528);
							break;
						}
					}
				}
			}
		}
		else if(type_ == TYPE_LOGIN_NEWS) {
			// list1_ comes from the caller as [unused, month, day, weekday]. weekBonus maps each
			// weekday to itself, so the bonus index equals the weekday.
			int month = list1_[1];
			int day = list1_[2];
			int week = list1_[3];
			text_ = string.Empty;
			apdat_.calendarBonus_ = 0;
			if(apdat_.Check(4L)) {
				if(apdat_.CheckAlreadyEvent(565)) {
					apdat_.UpdateGuerrillaField(false);
				}
				int[] weekBonus = new int[]{ 0, 1, 2, 3, 4, 5, 6 };
				int bonus = weekBonus[week];
				apdat_.SetCalendarBonus(bonus, true);
				// The <0> and <1> markers in LT strings are filled from the arguments. Several
				// values are passed as one tab-separated string.
				text_ = text_ + "\n" + MyFormBase.LT("<co=60,100,200>〜 <0>曜日ﾎﾞｰﾅｽ 〜</co>", main.AppData.WEEKS[week]);
				text_ = text_ + "\n" + MyFormBase.LT(main.AppData.CALBONUSTEXT[bonus]);
				List<data.AreaData> guerrillas = apdat_.GetAppearGuerrilla();
				if(guerrillas != null) {
					text_ += "\n";
					for(int i = 0; i < guerrillas.Count; i++) {
						text_ += MyFormBase.LT("\n<pic=excla,,,,-6> <pic=stg_mark,<0>,,,-4> <pic=excla,,,,-6>\n『<co=60,100,200><1></co>』出現中!!", string.Concat(guerrillas[i].mark_, "\t", guerrillas[i].name_));
					}
				}
				game.TrialEvent trial = apdat_.GetTodayTrial();
				if(trial != null && !trial.achieve_) {
					text_ += MyFormBase.LT("\n\n<co=60,100,200>〜 本日の課題<pic=medalman,0> 〜</co>\n<0>", trial.GetExplain());
				}
				if(apdat_.hangar_.GetFloorNum(6, true) > 0 || apdat_.hangar_.GetFloorNum(7, true) > 0) {
					text_ += MyFormBase.LT("\n\n<co=60,100,200>〜 みなこの園芸日誌<pic=minako,0> 〜</co>");
					string fruits = string.Empty;
					for(int i = 0; i < apdat_.hangar_.floors_.Length; i++) {
						for(int j = 0; j < apdat_.hangar_.floors_[i].Length; j++) {
							game.room.HangarFloor floor = apdat_.hangar_.floors_[i][j];
							if(floor == null || floor.state_ != 0 || floor.modelId_ != 6 && floor.modelId_ != 7) continue;
							// Growth stage is clamp(elapsed*3 / growTime - 1, -1, 3), with
							// growTime 10 hours. For example, 5 hours gives 15/10 - 1 = 0 and
							// picture 10. 2 hours gives -1, so no fruit is shown. 14 hours gives
							// 3.
							long growTime = floor.modelId_ == 6 ? 36000000L : 36000000L;
							long elapsed = main.AppData.GetTimeMillis() - floor.paramL_[0];
							int growth = main.AppData.Clamp((int)(elapsed * 3L / growTime - 1L), -1, 3);
							if(floor.modelId_ == 6 && growth != -1) {
								fruits = fruits + "<pic=golf_fruit," + (10 + growth) + ">";
							}
							if(floor.modelId_ == 7 && growth != -1) {
								fruits = fruits + "<pic=point_fruit," + (10 + growth) + ">";
							}
						}
					}
					if(java.lang.StringEx.Length(fruits) == 0) {
						text_ += MyFormBase.LT("\nまだ実がなっていません");
					}
					else {
						text_ += MyFormBase.LT("", fruits);
					}
				}
			}
			// The dated header is added only when some text exists. If the text is still empty
			// after the tag removal, the form pops itself instead of showing.
			if(java.lang.StringEx.Length(text_) > 0) {
				text_ = MyFormBase.LT("<co=60,100,200><0>月<1>日(<2>)</co>", string.Concat(new object[]{ month, "\t", day, "\t", MyFormBase.LT(main.AppData.WEEKS[list1_[3]]) })).Trim() + "\n" + text_;
			}
			text_ = StringUtil.Replace(text_, "<po=m>", string.Empty);
			text_ = StringUtil.Replace(text_, "</po>", string.Empty);
			if(java.lang.StringEx.Length(text_) == 0) {
				return base.Pop();
			}
			text_ += MyFormBase.LT("\n・・・・・・・・・・");
		}
		else if(type_ == TYPE_FLOOR_EDIT) {
			floorTable_ = GetFloorEditTable();
			if(apdat_.Check(1L << 31) && !apdat_.CheckAlreadyEvent(347)) {
				apdat_.ExecEvent(347);
			}
			else if(!apdat_.CheckAlreadyEvent(343)) {
				apdat_.ExecEvent(343);
			}
			else {
				apdat_.ExecEvent(344);
			}
			// Four rows of two image slots are set aside for the floor editor.
			floorEditImage_ = new bririlin.unity.ui.Image[4][];
			for(int i = 0; i < floorEditImage_.Length; i++) {
				floorEditImage_[i] = new bririlin.unity.ui.Image[2];
			}
		}
		else if(type_ == TYPE_CREATE_FLOOR_SELECT) {
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.floorData_.Length; i++) {
				data.FloorData floorData = apdat_.floorData_[i];
				// The list holds floors in state 1 that pass Check(2).
				if(floorData == null || floorData.state_ != 1 || !floorData.Check(2)) continue;
				qlist.AddElement(new java.lang.JInteger(i));
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
		}
		else if(type_ == TYPE_FLOOR_INFO) {
			// floor_ and ary1_ are each filled from the other when only one is given, so the later
			// code can rely on both.
			if(floor_ == null && ary1_ != null && ary1_.Size() > 0) {
				floor_ = (game.room.HangarFloor)ary1_.ElementAt(0);
			}
			if(floor_ != null && ary1_ == null) {
				ary1_ = new java.util.Vector();
				ary1_.Add(floor_);
			}
			qlist = new java.util.Vector();
			// Laboratory floors get rows [row index, flag] in the same format as the action menu
			// and pupil manager, which is the layout UpdateLaboMenu reads.
			if(floor_.modelId_ == 2) {
				qlist.AddElement(new int[]{ 0, 1 });
				qlist.AddElement(new int[]{ 1, 1 });
			}
			else if(floor_.modelId_ == 3) {
				qlist.AddElement(new int[]{ 2, 1 });
				qlist.AddElement(new int[]{ 3, 1 });
			}
			qlist1_ = new int[qlist.Size()][];
			for(int i = 0; i < qlist.Size(); i++) {
				qlist1_[i] = (int[])qlist.ElementAt(i);
			}
			UpdateLaboMenu();
		}
		else if(type_ == TYPE_CHOOSE_PARTS_SE) {
			value1_ = -1;
		}
		else if(type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE) {
			value1_ = -1;
		}
		else if(type_ == TYPE_PAINT_COLOR) {
			int[] colors = main.Util.GetIntArray((string)apdat_.save_.strs[1]);
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ colors.Length, 2 });
			for(int i = 0; i < colors.Length; i++) {
				int color = colors[i];
				qlist1_[i][0] = color;
				int cost = data.AirplaneData.PAINTCOST[color];
				// Once save long 1 passes 5000, 5 percent of the excess is added to each colour's
				// cost, then the cost is rounded down to 50. For example, at 9000 the extra is
				// 200, so a cost of 300 becomes 500.
				if((long)apdat_.save_.lngs[1] > 5000L) {
					long extra = ((long)apdat_.save_.lngs[1] - 5000L) * 5L / 100L;
					cost += (int)extra;
					cost = cost / 50 * 50;
				}
				qlist1_[i][1] = cost;
			}
			apdat_.ExecEvent(288, airplane_.GetName());
		}
		else if(type_ == TYPE_PAINT_EXEC) {
			apdat_.ExecEvent(281);
		}
		else if(type_ == TYPE_PUPIL_MANAGER) {
			chara_ = apdat_.characters_[21];
			qlist = new java.util.Vector();
			qlist.AddElement(new int[]{ 4, 1 });
			qlist.AddElement(new int[]{ 5, 1 });
			qlist1_ = new int[qlist.Size()][];
			for(int i = 0; i < qlist.Size(); i++) {
				qlist1_[i] = (int[])qlist.ElementAt(i);
			}
			UpdateLaboMenu();
			apdat_.ExecEvent(299);
		}
		else if(type_ == TYPE_CONSORT_RESULT) {
			game.@field.FieldGroup myGroup = apdat_.field_.myGroup_;
			chara_ = unit_.fighter_.pilot_;
			list1_ = new int[9];
			// A record's rank is 1 plus the number of other units with a strictly higher value, so
			// ties share a rank. For example, 50 against 70, 50 and 20 ranks 2.
			for(int i = 0; i < list1_.Length; i++) {
				list1_[i] = 1;
				for(int j = 0; j < myGroup.unitList_.Size(); j++) {
					game.@field.FieldUnit unit = (game.@field.FieldUnit)myGroup.unitList_.ElementAt(j);
					if(unit == unit_) continue;
					if(unit_.records_[i] < unit.records_[i]) {
						list1_[i]++;
					}
				}
			}
			select_ = 0;
			select2_ = 1;
			system.form.FriendForm.LoadResource();
		}
		else if(type_ == TYPE_AIRPLANE_BOOKLIST) {
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.airplaneData_.Length; i++) {
				data.AirplaneData planeData = apdat_.airplaneData_[i];
				// Planes passing Check(32) are left out. The rest are sorted by sort_ and grouped
				// by type 0 to 6, dropping empty types, so list1_ and qlist1_ stay parallel.
				if(planeData == null || planeData.Check(32)) continue;
				qlist.AddElement(new java.lang.JInteger(i));
			}
			int[] planeIds = main.Util.IntegerVectorToIntAry(qlist);
			for(int i = 0; i < planeIds.Length - 1; i++) {
				for(int j = planeIds.Length - 1; j > i; j--) {
					if(apdat_.airplaneData_[planeIds[j - 1]].sort_ > apdat_.airplaneData_[planeIds[j]].sort_) {
						main.Util.ArrayChange(planeIds, j - 1, j);
					}
				}
			}
			java.util.Vector planeTypes = new java.util.Vector();
			java.util.Vector planeLists = new java.util.Vector();
			for(int planeType = 0; planeType < 7; planeType++) {
				qlist = new java.util.Vector();
				for(int i = 0; i < planeIds.Length; i++) {
					if(apdat_.airplaneData_[planeIds[i]].type_ == planeType) {
						qlist.AddElement(new java.lang.JInteger(planeIds[i]));
					}
				}
				if(qlist.Size() == 0) continue;
				planeTypes.AddElement(new java.lang.JInteger(planeType));
				planeLists.AddElement(main.Util.IntegerVectorToIntAry(qlist));
			}
			list1_ = main.Util.IntegerVectorToIntAry(planeTypes);
			qlist1_ = new int[planeLists.Size()][];
			for(int i = 0; i < planeLists.Size(); i++) {
				qlist1_[i] = (int[])planeLists.ElementAt(i);
			}
		}
		else if(type_ == TYPE_NEW_FLOOR || type_ == TYPE_ADD_FLOOR || type_ == TYPE_NEW_LUNCH || type_ == TYPE_NEW_TRAINING || type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_PHOTO_BONUS || type_ == TYPE_NEW_PARTS || type_ == TYPE_GUEST) {
			resEvents_ = new ResourceManager[7];
			if(type_ == TYPE_NEW_FLOOR || type_ == TYPE_ADD_FLOOR) {
				// Floor sprites are marked for use before the event starts. Floors with flag 16
				// also need seb 1.
				if(floorData_.Check(16)) {
					apdat_.UseSebImages(apdat_.resHangar_.seb[1]);
				}
				apdat_.UseSebImages(apdat_.resHangar_.seb[floorData_.seb_]);
			}
			eventIds_ = new int[]{ 2 };
			SetEvent(0);
			jingle_ = 4;
			if(type_ == TYPE_GIFT && arg1_ == 1) {
				MakeViewport(apdat_.challengeContact_.unit_);
			}
		}
		else if(type_ == TYPE_CARD_REPAINT) {
			qlist = new java.util.Vector();
			// The three card types other than the card's current one are offered.
			for(int i = 0; i < 4; i++) {
				if(i != card_.type_) {
					qlist.AddElement(new java.lang.JInteger(i));
				}
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
		}
		else if(type_ == TYPE_TOWN_GROWTH) {
			// A 2-by-2 table holds up to four battle-team members that have a head. They are
			// filled in order and passed on through object_.
			data.Character[][] charaTable = java.util.JTool.MakeArray<data.Character[][]>(new int[]{ 2, 2 });
			int i = 0;
			int k = 0;
			for(; i < apdat_.battleTeam_.Length; i++) {
				data.Character chara = apdat_.battleTeam_[i];
				if(chara == null || chara.head_ == -1) continue;
				charaTable[k / 2][k % 2] = chara;
				k++;
			}
			object_ = charaTable;

			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 2, 10 });
			qlist1_[0][5] = -10;
			qlist1_[1][5] = -1;

			int[] ai = qlist1_[0];
			ai[0] = 0;
			ai[1] = apdat_.field_.defeatEnemies_;
			ai[3] = ai[1] / 20;

			ai = qlist1_[1];
			ai[0] = town_.growth_;
			float growth = 0;
			// Growth is 5 + (stageNo - 1)*1.5, plus 2 for the first defeat, each later defeat
			// adding 0.85 times the previous addition. The total is scaled by growthRevise_
			// percent and then raised by the industry percentage. For example, stage 3 with 2
			// defeats at 100 percent and no industry gives 11.7, stored as 1170.
			growth += 5 + (stage_.stageNo_ - 1) * 1.5F;
			float addit = 2f;
			for(int j = 0; j < apdat_.field_.defeatEnemies_; j++) {
				growth += addit;
				addit *= 0.85F;
			}
			growth = growth * town_.growthRevise_ / 100;
			growth += growth * apdat_.field_.myGroup_.GetIndustry() / 100f;

			ai[1] = (int)(growth * 100);
			ai[3] = main.AppData.ClampMax(main.AppData.ClampMin(ai[1] / 2, 1), 100);
		}
		else if(type_ == TYPE_ADV_SPECIAL_BONUS) {
			int[] item = null;
			// arg1_ 0 uses the stage's first-clear prize and other values use its achievement
			// prize. When no random item is made, a plain pack with the given count is used.
			if(arg1_ == 0) {
				item = new int[]{ stage_.firstPrizeItem_, stage_.firstPrizeItemNum_ };
			}
			else {
				item = new int[]{ stage_.achievePrizeItem_, stage_.achievePrizeItemNum_ };
			}
			data_ = apdat_.MakeRandomItem(item[0], item[1], stage_.GetAttribute(), false, stage_);
			if(data_ == null) {
				data_ = apdat_.UnpackElements(item[0]);
				data_.SetOption(item[1]);
			}

			system.form.FriendForm.LoadResource();
		}
		else if(type_ == TYPE_DECORATION_INFO) {
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.decorationData_.Length; i++) {
				data.DecorationData deco = apdat_.decorationData_[i];
				if(deco == null) continue;
				if(deco.state_ == 1 || deco.acquireRank_ > 0) {
					// page_ is the position the current decoration takes, read before it is
					// appended.
					if(decoration_ == deco) {
						page_ = qlist.Size();
					}
					qlist.AddElement(new java.lang.JInteger(i));
				}
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
		}
		else if(type_ == TYPE_ACQUIRE_DECORATION || type_ == TYPE_RATING_UP || type_ == TYPE_ENDING) {
			resEvents_ = new ResourceManager[7];
			eventIds_ = new int[]{ 4 };
			SetEvent(0);
			if(type_ == TYPE_ACQUIRE_DECORATION) {
				// With no decoration given, the first one flagged acquireOk_ is used.
				if(decoration_ == null) {
					for(int i = 0; i < apdat_.decorationData_.Length; i++) {
						data.DecorationData deco = apdat_.decorationData_[i];
						if(deco != null && deco.acquireOk_) {
							decoration_ = deco;
							break;
						}
					}
				}
				qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 7, 11 });
				qlist1_[0] = MakePrizeObject(0, 0, -60, -2, 0, 1, main.Util.Random(10));
				qlist1_[3] = MakePrizeObject(0, -1, 84, -4, 0, 3, main.Util.Random(10));
				qlist1_[6] = MakePrizeObject(0, 20, 70, 4, 0, 3, 0);
				qlist1_[5] = MakePrizeObject(0, 21, 56, 2, 0, 3, main.Util.Random(10));
				qlist1_[4] = MakePrizeObject(0, apdat_.GetLeader().id_, -10, 2, 0, 1, main.Util.Random(10));
				qlist1_[1] = MakePrizeObject(0, -1, -67, 3, 0, 1, main.Util.Random(10));
				qlist1_[2] = MakePrizeObject(0, -1, -80, 4, 0, 1, main.Util.Random(10));
				java.util.Vector mercenaries = new java.util.Vector();
				for(int i = 0; i < apdat_.members_.Size(); i++) {
					data.Character chara = (data.Character)apdat_.members_.ElementAt(i);
					if(chara.IsMercenary()) {
						mercenaries.AddElement(chara);
					}
				}
				// Each mercenary is swapped with a random position. The pupil is then put in
				// front, and the first two fill column 1 of rows 1 and 2.
				for(int i = 0; i < mercenaries.Size(); i++) {
					main.Util.ArrayChange(mercenaries, i, main.Util.Random(mercenaries.Size()));
				}
				if(apdat_.GetPupil() != null) {
					mercenaries.InsertElementAt(apdat_.GetPupil(), 0);
				}
				for(int i = 0; i < 2 && i < mercenaries.Size(); i++) {
					data.Character chara = (data.Character)mercenaries.ElementAt(i);
					qlist1_[1 + i][1] = chara.id_;
				}
			}
			else if(type_ == TYPE_RATING_UP || type_ == TYPE_ENDING) {
				java.util.Vector objects = new java.util.Vector();
				ary2_ = new java.util.Vector();
				qlist = new java.util.Vector();
				qlist.AddElement(apdat_.GetLeader());
				for(int i = 0; i < apdat_.pupilList_.Size(); i++) {
					data.Character chara = (data.Character)apdat_.pupilList_.ElementAt(i);
					qlist.AddElement(chara);
				}
				for(int i = 0; i < apdat_.members_.Size(); i++) {
					data.Character chara = (data.Character)apdat_.members_.ElementAt(i);
					if(chara.IsMercenary()) {
						qlist.AddElement(chara);
					}
				}
				int baseX = -10;
				int baseY = 0;
				// The leader stands alone in row 0, the next two share row 1, and the rest stand
				// in row 2. x is baseX - (count-1)*14 + col*28 - row*2 and y is baseY - row*3. For
				// example, index 1 gets x -26. Row 2 uses columns 1, 0, 2 for indexes 3, 4, 5.
				if(qlist.Size() > 3) {
					baseY += 2;
				}
				int[] prizeObject = null;
				for(int i = 0; i < qlist.Size(); i++) {
					int col, row, rowCount;
					if(i == 0) {
						rowCount = 1;
						col = 0;
						row = 0;
					}
					else if(i < 3) {
						rowCount = 2;
						col = i - 1;
						row = 1;
					}
					else {
						rowCount = 3;
						col = (1 - (i - 3) + 3) % 3;
						row = 2;
					}
					int spacing = 28;
					data.Character chara = (data.Character)qlist.ElementAt(i);
					prizeObject = MakePrizeObject(0, chara.id_, baseX - (rowCount - 1) * spacing / 2 + col * spacing - row * 2, baseY - row * 3, 0, 1, main.Util.Random(10));
					objects.AddElement(prizeObject);
				}
				prizeObject = MakePrizeObject(1, 0, -70, -5, 0, 1, main.Util.Random(10));
				objects.AddElement(prizeObject);
				int offsetX = 0;
				if(type_ == TYPE_ENDING) {
					offsetX = 15;
				}
				prizeObject = MakePrizeObject(1, 20, 50 + offsetX, -2, 0, 3, main.Util.Random(10));
				objects.AddElement(prizeObject);
				prizeObject = MakePrizeObject(1, 21, 66 + offsetX, 1, 0, 3, main.Util.Random(10));
				objects.AddElement(prizeObject);
				prizeObject = MakePrizeObject(2, -1, 87, -7, 0, 3, main.Util.Random(10));
				objects.AddElement(prizeObject);
				if(type_ == TYPE_ENDING) {
					prizeObject = MakePrizeObject(1, 27, 38, -4, 0, 3, main.Util.Random(10));
					prizeObject[5] = 1;
					objects.AddElement(prizeObject);
					prizeObject = MakePrizeObject(1, 28, 54, -1, 0, 3, main.Util.Random(10));
					prizeObject[5] = 1;
					objects.AddElement(prizeObject);
					prizeObject = MakePrizeObject(1, 7, 70, 2, 0, 3, main.Util.Random(10));
					prizeObject[5] = 1;
					objects.AddElement(prizeObject);
					apdat_.UseSebImages(apdat_.resField_.seb[49]);
					apdat_.UseSebImages(apdat_.resField_.seb[6]);
				}
				// Objects are sorted by element 3, so they are drawn in that order.
				for(int i = 0; i < objects.Size() - 1; i++) {
					for(int j = objects.Size() - 1; j > i; j--) {
						int[] object1 = (int[])objects.ElementAt(j - 1);
						int[] object2 = (int[])objects.ElementAt(j);
						if(object1[3] > object2[3]) {
							main.Util.ArrayChange(objects, j - 1, j);
						}
					}
				}
				qlist1_ = new int[objects.Size()][];
				for(int i = 0; i < objects.Size(); i++) {
					qlist1_[i] = (int[])objects.ElementAt(i);
				}
				apdat_.UseSebImages(apdat_.resEffect_.seb[208]);
				apdat_.UseSebImages(apdat_.resEffect_.seb[209]);
				apdat_.UseSebImages(apdat_.resEffect_.seb[210]);
			}
			java.util.Vector[] frameLists = new java.util.Vector[]{ new java.util.Vector(), new java.util.Vector() };
			for(int i = 0; i < resEvents_[4].seb[1].GetMaxFrame(); i++) {
				frameLists[0].AddElement(new java.lang.JInteger(i));
			}
			for(int i = 0; i < resEvents_[4].seb[2].GetMaxFrame(); i++) {
				frameLists[1].AddElement(new java.lang.JInteger(i));
			}
			int[] effectNums = new int[2];
			if(type_ == TYPE_ACQUIRE_DECORATION) {
				// Easing turns the decoration's rank, or the team rating in save int 84, into a
				// count of sparkles for each of the two effect layers.
				effectNums[0] = bririlin.unity.graph.Graph.Easing(frameLists[0].Size() * 50 / 100, frameLists[0].Size(), decoration_.GetRankMax() - 1, decoration_.acquireRank_, 0);
				effectNums[1] = bririlin.unity.graph.Graph.Easing(frameLists[1].Size() / 4, frameLists[1].Size(), decoration_.GetRankMax() - 1, decoration_.acquireRank_, 0);
			}
			else {
				effectNums[0] = bririlin.unity.graph.Graph.Easing(frameLists[0].Size() * 50 / 100, frameLists[0].Size(), apdat_.teamRatingData_.Length - 1, (int)apdat_.save_.ints[84], 0);
				effectNums[1] = bririlin.unity.graph.Graph.Easing(frameLists[1].Size() / 4, frameLists[1].Size(), apdat_.teamRatingData_.Length - 1, (int)apdat_.save_.ints[84], 0);
			}
			java.util.Vector effects = new java.util.Vector();
			// Frames whose index mod 3 equals the layer get weight 100 and the others 10. Each
			// pick sets its weight to 0, so no frame is chosen twice. Each effect is [layer,
			// frame, random 0 to 99].
			for(int i = 0; i < effectNums.Length; i++) {
				int[] weights = new int[frameLists[i].Size()];
				for(int j = 0; j < weights.Length; j++) {
					if(j % 3 == i) {
						weights[j] = 100;
					}
					else {
						weights[j] = 10;
					}
				}
				for(int j = 0; j < effectNums[i]; j++) {
					int choice = main.Util.RandomChoice(weights);
					int frame = ((java.lang.JInteger)frameLists[i].ElementAt(choice)).IntValue();
					effects.AddElement(new int[]{ i, frame, main.Util.Random(100) });
					weights[choice] = 0;
				}
			}
			qlist2_ = new int[effects.Size()][];
			for(int i = 0; i < effects.Size(); i++) {
				qlist2_[i] = (int[])effects.ElementAt(i);
			}
			offscreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(DynamicRender), new Offscreen.RenderMethod(StaticRender), new Offscreen.GetLayoutMethod(GetLayoutMethod), 0, 1);
		}
		else if(type_ == TYPE_BELL_EXEC) {
			resEvents_ = new ResourceManager[7];
			eventIds_ = new int[]{ 2 };
			SetEvent(0);
			clist1_ = stage_.GetMap();
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[]{ 2, 10 });
			// The level and casket value are recorded before and after UseBell, and column 2 holds
			// the change.
			qlist1_[0][0] = stage_.GetLevel();
			qlist1_[1][0] = stage_.GetCasketInfo()[3];
			stage_.UseBell();
			qlist1_[0][1] = stage_.GetLevel();
			qlist1_[1][1] = stage_.GetCasketInfo()[3];
			qlist1_[0][2] = qlist1_[0][1] - qlist1_[0][0];
			qlist1_[1][2] = qlist1_[1][1] - qlist1_[1][0];
		}
		else if(type_ == TYPE_DEBUG_TIMEADVANCE) {
			long elapsed = main.AppData.GetTimeMillis() - (long)apdat_.save_.lngs[13];
			list1_ = main.AppData.GetTimeElements(elapsed);
		}
		else if(type_ == TYPE_MINSTREL) {
			chara_ = apdat_.characters_[16];
			long[][] details = apdat_.GetPlayPointDetails();
			// The play point is copied into the system save, together with save string 0, and
			// written out before the events are chosen.
			valueL1_ = apdat_.GetPlayPoint();
			apdat_.sysSave_.lngs[0] = (bririlin.unity.util.SecureLong)valueL1_;
			apdat_.sysSave_.strs[0] = apdat_.save_.strs[0];
			apdat_.SaveSystem();
			if(!apdat_.CheckAlreadyEvent(380)) {
				apdat_.ExecEvent(380);
			}
			else if(valueL1_ <= apdat_.lastPlayPoint_) {
				apdat_.ExecEvent(381);
			}
			else {
				// Among categories whose increase is at least the best so far, the last one wins.
				// Categories 2 and 3 are skipped when no decoration or area was recorded. The
				// chosen event gets its text and the increase with commas.
				long maxDiff = 0L;
				int eventId = 381;
				string eventArg = string.Empty;
				for(int i = 0; i < details.Length; i++) {
					long diff = details[i][1] - apdat_.lastPlayPointDetails_[i][1];
					if(diff < maxDiff) continue;
					if(i == 1) {
						eventId = 382;
					}
					else if(i == 0) {
						eventId = 383;
					}
					else if(i == 2) {
						if(apdat_.playPointDecoId_ == -1) continue;
						eventId = 384;
						eventArg = apdat_.decorationData_[apdat_.playPointDecoId_].GetName(apdat_.playPointDecoRank_);
					}
					else if(i == 3) {
						if(apdat_.playPointClearArea_ == -1) continue;
						eventId = 385;
						eventArg = apdat_.areaData_[apdat_.playPointClearArea_].name_;
					}
					maxDiff = diff;
				}
				apdat_.ExecEvent(eventId, eventArg + "\t" + MyFormBase.Comma(maxDiff));
			}
			mode_ = 0;
			valueL2_ = 0L;
			qlistL1_ = java.util.JTool.MakeArray<long[][]>(new int[]{ details.Length, 10 });
			for(int i = 0; i < details.Length; i++) {
				qlistL1_[i][0] = details[i][0];
				qlistL1_[i][1] = 0L;
				qlistL1_[i][2] = details[i][1];
				// Each row is [detail column 0, shown 0, target, step]. The step is the target
				// divided by an eased count between 10 and 60, with a minimum of 1.
				qlistL1_[i][3] = main.AppData.ClampMin(qlistL1_[i][2] / bririlin.unity.graph.Graph.Easing(10L, 60L, 500000L, qlistL1_[i][2], 0), 1L);
			}
			value4_ = 0;
			if(apdat_.playPointHighScore_ < valueL1_) {
				apdat_.playPointHighScore_ = valueL1_;
				value4_ = 1;
			}
			// The current results become the baseline for the next visit, and the recorded
			// decoration and clear info are reset.
			apdat_.lastPlayPoint_ = valueL1_;
			for(int i = 0; i < qlistL1_.Length; i++) {
				java.lang.JSystem.Arraycopy(details[i], 0, apdat_.lastPlayPointDetails_[i], 0, details[i].Length);
			}
			apdat_.playPointDecoId_ = -1;
			apdat_.playPointDecoRank_ = 0;
			apdat_.playPointClearArea_ = -1;
			apdat_.playPointClearStage_ = -1;
		}
		else if(type_ == TYPE_LOGIN_BONUS) {
			frame2_ = 0;
			frame3_ = 0;
			ary2_ = new java.util.Vector();
			int medal = 0;
			int point = 0;
			// From two login days on there is 1 medal plus points equal to the day count, capped
			// at 10. For example, 4 days give 4 points and 15 days give 10. Each wappen obtained
			// adds its medals.
			if((int)apdat_.save_.ints[100] >= 2) {
				medal = 1;
				point = main.AppData.ClampMax(1 + ((int)apdat_.save_.ints[100] - 1), 10);
			}
			for(int i = 0; i < apdat_.wappenData_.Length; i++) {
				if(apdat_.wappenData_[i] != null && apdat_.wappenData_[i].HasGet()) {
					medal += apdat_.wappenData_[i].GetMedal();
				}
			}
			if(medal > 0) {
				ary2_.Add(new game.DataPack(apdat_.itemData_[20]).SetOption(0, medal));
			}
			if(point > 0) {
				ary2_.Add(new game.DataPack(apdat_.itemData_[10]).SetOption(0, point));
			}
			// value1_ becomes the largest reward amount. This branch returns before SetSoftlabel.
			for(int i = 0; i < ary2_.Size(); i++) {
				game.DataPack pack = (game.DataPack)ary2_.ElementAt(i);
				if(pack.opt_[1] > value1_) {
					value1_ = pack.opt_[1];
				}
			}
			value2_ = 0;
			value3_ = 0;
			value4_ = 0;
			if((int)apdat_.save_.ints[100] >= 2 && !apdat_.CheckAlreadyEvent(388)) {
				apdat_.ExecEvent(388);
			}
			return true;
		}
		else if(type_ == TYPE_ESTIMATE_BONUS) {
			ary2_ = new java.util.Vector();
			ary2_.Add(new game.DataPack(data_.GetItemData()).SetOption(0, data_.opt_[0]));
			// Each script line of event arg1_ that starts with 2 opens a talk window, taking talk
			// text from the line's second value.
			for(int i = 0; i < apdat_.eventData_[arg1_].execsScript_.Length; i++) {
				int[] script = apdat_.eventData_[arg1_].execsScript_[i];
				if(script[0] == 2) {
					InitTalkWindow(main.AppData.talks_[script[1]], chara_.name_);
				}
			}
			return true;
		}
		else if(type_ == TYPE_LOST_COMMAND_MENU) {
			if(apdat_.CheckAlreadyEvent(582)) {
				AddMenu(47, 1);
			}
			AddMenu(45, apdat_.GetAirplaneMax() > 0 ? 1 : 0);
			AddMenu(46, 1);
			return true;
		}
		else if(type_ == TYPE_CHARA_COMMAND_MENU) {
			AddMenu(44, chara_.CheckJobChange() ? 1 : 0);
			AddMenu(27, chara_.type_ == 3 ? 0 : 1);
			return true;
		}
		else if(type_ == TYPE_PLANE_SORT_MENU) {
			AddMenu(34, 1);
			AddMenu(35, 1);
			AddMenu(28, 1);
			AddMenu(29, 1);
			AddMenu(30, 1);
			AddMenu(31, 1);
			AddMenu(32, 1);
			AddMenu(33, 1);
			// The sort menu starts at the bottom edge of the game view, with 20 working slots.
			x_ = 0;
			y_ = view_.GetGameHeight();
			list2_ = new int[20];
		}
		else if(type_ == TYPE_SE_BOOK) {
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.specialEffectData_.Length; i++) {
				data.SpecialEffectData effect = apdat_.specialEffectData_[i];
				if(effect != null && effect.state_ == 1) {
					qlist.AddElement(new java.lang.JInteger(i));
				}
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
			return true;
		}
		else if(type_ == TYPE_ATTRIBUTE_CHART) {
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.attributeData_.Length; i++) {
				data.AttributeData attribute = apdat_.attributeData_[i];
				if(attribute != null && attribute.Check(1)) {
					qlist.AddElement(new java.lang.JInteger(i));
				}
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.attributeData_.Length; i++) {
				data.AttributeData attribute = apdat_.attributeData_[i];
				if(attribute != null && attribute.Check(2)) {
					qlist.AddElement(new java.lang.JInteger(i));
				}
			}
			list2_ = main.Util.IntegerVectorToIntAry(qlist);
			return true;
		}
		else if(type_ == TYPE_TOWN_INFO) {
			// Each town in state 1 gets a goods pane, filtered and ordered the same way as in the
			// town shop.
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.townData_.Length; i++) {
				data.TownData town = apdat_.townData_[i];
				if(town != null && town.state_ == 1) {
					qlist.AddElement(new java.lang.JInteger(i));
					if(town_ == town) {
						page_ = qlist.Size() - 1;
					}
				}
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
			aryList_ = new java.util.Vector[list1_.Length];
			for(int i = 0; i < aryList_.Length; i++) {
				data.TownData town = apdat_.townData_[list1_[i]];
				town.UpdateSaleItems();
				qlist = new java.util.Vector();
				for(int j = 0; j < town.items_.Length; j++) {
					int[] townItem = town.items_[j];
					int itemMax = town.GetItemMax(j);
					if(town.salesNum_[j] <= 0) continue;
					if(townItem[1] == 1 || town.buyItemNum_[j] < townItem[5]) {
						game.DataPack pack = apdat_.UnpackElements(townItem[0]);
						int remain = main.AppData.ClampMin(itemMax - town.buyItemNum_[j], 0);
						pack.SetOption(new int[]{ remain, j });
						qlist.AddElement(pack);
					}
				}
				for(int j = 0; j < qlist.Size() - 1; j++) {
					for(int k = qlist.Size() - 1; k > j; k--) {
						game.DataPack pack1 = (game.DataPack)qlist.ElementAt(k - 1);
						game.DataPack pack2 = (game.DataPack)qlist.ElementAt(k);
						if(pack1.opt_[0] <= 0 && pack2.opt_[0] > 0) {
							main.Util.ArrayChange(qlist, k - 1, k);
						}
					}
				}
				aryList_[i] = qlist;
			}
		}
		else if(type_ == TYPE_AIRPLANE_BOOK) {
			airplane_ = new game.Airplane();
			airplane_.Init(apdat_.airplaneData_[list1_[page_]]);
		}
		else if(type_ == TYPE_METHODLOAD) {
		}
		else if(type_ == TYPE_EQUIP_ITEM) {
			qlist = new java.util.Vector();
			// arg1_ is an equipment slot that EQUIP_TO_CATEGORY maps to an item category. Items in
			// that category are listed when in stock or currently equipped. A null entry in front
			// stands for unequipping.
			int category = data.Character.EQUIP_TO_CATEGORY[arg1_];
			for(int i = 0; i < apdat_.items_.Length; i++) {
				game.Item item = apdat_.items_[i];
				if(item != null && item.GetCategoryId() == category) {
					if(item.GetStock() > 0L || item.Equals(item_)) {
						qlist.AddElement(new game.DataPack(item));
					}
				}
			}
			if(item_ != null) {
				qlist.InsertElementAt(null, 0);
			}
			ary1_ = qlist;
			DataSort(ary1_);
			if(item_ != null) {
				for(int i = 0; i < ary1_.Size(); i++) {
					game.DataPack pack = (game.DataPack)ary1_.ElementAt(i);
					if(pack != null && pack.GetItem().id_ == item_.id_) {
						select_ = i;
						ScrollUpdate(ary1_.Size(), 6);
						break;
					}
				}
			}
			// When the list is non-empty, event 529, the equip hint, is ended.
			if(qlist.Size() > 0) {
				apdat_.EndEvent(529);
			}
		}
		else if(type_ == TYPE_INVENTORY_SELECT) {
			// object_ carries the inventory slot, whose element 0 is the current item. Category-0
			// battle or field items appear when in stock, current, or buyable once flag bit 40 is
			// set.
			int[] inventory = (int[])object_;
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.itemData_.Length; i++) {
				data.ItemData item = apdat_.itemData_[i];
				if(item != null && item.category_ == 0) {
					if(item.IsBattle() || item.IsField()) {
						if(item.GetStock() > 0L || inventory[0] == item.id_ || apdat_.Check(1L << 40) && item.shopSale_ && item.isSaleNormal_) {
							qlist.Add(new java.lang.JInteger(item.id_));
						}
					}
				}
			}
			if(inventory[0] != -1) {
				qlist.InsertElementAt(new java.lang.JInteger(-1), 0);
			}
			list1_ = main.Util.IntegerVectorToIntAry(qlist);
			if(inventory[0] != -1) {
				for(int i = 0; i < list1_.Length; i++) {
					if(list1_[i] == inventory[0]) {
						select_ = i;
					}
				}
				ScrollUpdate(list1_.Length, 6);
			}
		}
		else if(type_ == TYPE_USE_INVENTORY_SELECT) {
			// arg1_ 2 uses itemData_ directly. When its skill can be used, a target selection
			// dialog is pushed; otherwise the form pops. Either way, nothing is listed.
			if(arg1_ == 2) {
				data.SkillData skill = apdat_.skillData_[itemData_.toolSkillId_];
				if(fighter_.CheckUsableSkill(skill, false, card_, itemData_)) {
					dialog_ = new SubForm(TYPE_TARGET_SELECT);
					dialog_.fighter_ = fighter_;
					dialog_.skill_ = skill;
					dialog_.card_ = card_;
					dialog_.itemData_ = itemData_;
					dialog_.arg1_ = 1;
					return base.Push(dialog_);
				}
				return base.Pop();
			}
			// Empty slots move to the end while filled ones keep their order. list1_ then gets
			// each slot's tool skill id, or -1.
			for(int i = 0; i < apdat_.advInventory_.Length - 1; i++) {
				for(int j = apdat_.advInventory_.Length - 1; j > i; j--) {
					if(apdat_.advInventory_[j - 1] == null && apdat_.advInventory_[j] != null) {
						data.ItemData tmp = apdat_.advInventory_[j];
						apdat_.advInventory_[j] = apdat_.advInventory_[j - 1];
						apdat_.advInventory_[j - 1] = tmp;
					}
				}
			}
			list1_ = new int[apdat_.advInventory_.Length];
			for(int i = 0; i < apdat_.advInventory_.Length; i++) {
				list1_[i] = -1;
				if(apdat_.advInventory_[i] != null) {
					list1_[i] = apdat_.advInventory_[i].toolSkillId_;
				}
			}
			// arg1_ 1 selects the last slot holding itemData_ and then pushes or pops exactly as
			// for arg1_ 2.
			if(arg1_ == 1) {
				for(int i = apdat_.advInventory_.Length - 1; i >= 0; i--) {
					if(apdat_.advInventory_[i] == itemData_) {
						select_ = i;
						break;
					}
				}
				data.SkillData skill = apdat_.skillData_[list1_[select_]];
				if(fighter_.CheckUsableSkill(skill, false, card_, itemData_)) {
					dialog_ = new SubForm(TYPE_TARGET_SELECT);
					dialog_.fighter_ = fighter_;
					dialog_.skill_ = skill;
					dialog_.card_ = card_;
					dialog_.itemData_ = itemData_;
					dialog_.arg1_ = 1;
					return base.Push(dialog_);
				}
				return base.Pop();
			}
		}
		else if(type_ == TYPE_USE_TOOL_SELECT) {
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.toolCafes_.Length; i++) {
				data.ItemData item = apdat_.toolCafes_[i];
				if(item.GetStock() > 0L) {
					qlist.Add(new java.lang.JInteger(item.id_));
					if(itemData_ == item) {
						select_ = qlist.Size() - 1;
					}
				}
			}
			bool inUse = false;
			qlist1_ = new int[qlist.Size()][];
			for(int i = 0; i < qlist.Size(); i++) {
				qlist1_[i] = new int[3];
				qlist1_[i][0] = ((java.lang.JInteger)qlist.ElementAt(i)).IntValue();
				qlist1_[i][1] = -1;
				qlist1_[i][2] = -1;
				// Only the first row matching the tool in save int 117 gets timings. The remaining
				// seconds are (duration - (now - start)) / 1000, at least 1. For example, a
				// duration of 600000 ms started 240000 ms ago gives 360. The full length in
				// seconds is stored as well.
				if((int)apdat_.save_.ints[117] == qlist1_[i][0] && !inUse) {
					qlist1_[i][1] = (int)(((long)apdat_.save_.lngs[23] - (main.AppData.GetTimeMillis() - (long)apdat_.save_.lngs[22])) / 1000L);
					if(qlist1_[i][1] <= 0) {
						qlist1_[i][1] = 1;
					}
					qlist1_[i][2] = (int)((long)apdat_.save_.lngs[23] / 1000L);
					inUse = true;
				}
			}
			// When the tool in use is not listed, save int 117 is cleared.
			if((int)apdat_.save_.ints[117] != -1 && !inUse) {
				apdat_.save_.ints[117] = (bririlin.unity.util.SecureInt)(-1);
			}
			apdat_.EndEvent(514);
		}
		else if(type_ == TYPE_USE_TOOL) {
			resEvents_ = new ResourceManager[7];
			eventIds_ = new int[]{ 5 };
			SetEvent(0);
			if(mode_ == 0 && itemData_.GetUseItemTime(0) > 0L && !apdat_.CheckAlreadyEvent(515)) {
				apdat_.ExecEvent(515, itemData_.GetName());
			}
			apdat_.EndEvent(514);
		}
		else if(type_ == TYPE_COMPOSE_MATERIAL) {
			// There are five empty material slots. Category-2 items in stock are candidates. Items
			// with a composeDurability_ only count when a plane is the target.
			ary1_ = new java.util.Vector();
			for(int i = 0; i < 5; i++) {
				ary1_.Add(null);
			}
			ary2_ = new java.util.Vector();
			for(int i = 0; i < apdat_.items_.Length; i++) {
				game.Item item = apdat_.items_[i];
				if(item.GetCategoryId() != 2) continue;
				int stock = (int)item.GetStock();
				if(stock <= 0) continue;
				data.ItemData itemData = item.GetData();
				if(itemData.composeDurability_ != -1 && airplane_ == null) continue;
				ary2_.Add(new game.DataPack(item).SetOption(0, stock));
			}
			ary3_ = new java.util.Vector();
			// A plane target can also take the other owned planes and trunk planes. A part target
			// takes other loose parts.
			if(airplane_ != null) {
				for(int i = 0; i < apdat_.airplanes_.Size(); i++) {
					game.Airplane plane = (game.Airplane)apdat_.airplanes_.ElementAt(i);
					if(plane == airplane_) continue;
					ary2_.Add(new game.DataPack(plane).SetOption(0, 1));
				}
				for(int i = 0; i < apdat_.trunkAirplanes_.Size(); i++) {
					game.Airplane plane = (game.Airplane)apdat_.trunkAirplanes_.ElementAt(i);
					ary2_.Add(new game.DataPack(plane).SetOption(0, 1));
				}
			}
			else {
				for(int i = 0; i < apdat_.parts_.Size(); i++) {
					game.Parts parts = (game.Parts)apdat_.parts_.ElementAt(i);
					if(parts == parts_) continue;
					ary2_.Add(new game.DataPack(parts).SetOption(0, 1));
				}
			}
		}
		else if(type_ == TYPE_COMPOSE_EXECUTE) {
			qlist = new java.util.Vector();
			for(int i = 0; i < ary1_.Size(); i++) {
				game.DataPack pack = (game.DataPack)ary1_.ElementAt(i);
				if(pack != null) {
					qlist.Add(pack);
				}
			}
			ary1_ = qlist;
			// Object 0 is the target, placed 120 units off. Each material is object 1, fanned 33
			// degrees apart around 0, so 3 materials sit at -33, 0 and 33. The negative count
			// delays each one in turn.
			objMan_ = new SubForm.MyObjectManager();
			SubForm.MyObject obj = objMan_.Add(0, 0, 120f, 0f, 0f, 0, 0, (bririlin.unity.ui.Seb)null, 0, -1);
			if(airplane_ != null) {
				obj.data = new game.DataPack(airplane_);
			}
			else {
				obj.data = new game.DataPack(parts_);
			}
			for(int i = 0; i < ary1_.Size(); i++) {
				obj = objMan_.Add(1, i, 0f, 0f, 0f, 20, 0, (bririlin.unity.ui.Seb)null, 0, -1);
				obj.data = (game.DataPack)ary1_.ElementAt(i);
				obj.angle = -(qlist.Size() - 1) * 33 / 2 + i * 33;
				obj.count = -i;
			}
			objMan_.Add(3, 0, 0f, 0f, 0f, 5, 0, (bririlin.unity.ui.Seb)null, 0, -1);
			// There is a one-in-eight chance of setting value1_, which doubles the experience
			// gained.
			if(main.Util.Random(8) == 0) {
				value1_ = 1;
			}
			else {
				value1_ = 0;
			}
			// list1_ holds [experience, a copy of it, current level, durability gained]. value2_
			// becomes 1 when any durability is gained.
			list1_ = new int[4];
			for(int i = 0; i < ary1_.Size(); i++) {
				game.DataPack pack = (game.DataPack)ary1_.ElementAt(i);
				data.ItemData item = null;
				if(pack.type_ == 10 || pack.type_ == 1) {
					item = pack.GetItemData(true);
				}
				list1_[0] += apdat_.GetComposeExp(pack);
				if(item != null) {
					list1_[3] += item.composeDurability_;
				}
			}
			if(value1_ == 1) {
				list1_[0] *= 2;
			}
			list1_[1] = list1_[0];
			list1_[2] = airplane_ != null ? airplane_.level_ : parts_.level_;
			// Base specs go in column 0: 22 rows for a plane and 18 for a part.
			if(airplane_ != null) {
				qlist1_ = new int[22][];
				for(int i = 0; i < qlist1_.Length; i++) {
					qlist1_[i] = new int[10];
					qlist1_[i][0] = airplane_.GetSpeck(i);
				}
			}
			else {
				qlist1_ = new int[18][];
				for(int i = 0; i < qlist1_.Length; i++) {
					qlist1_[i] = new int[10];
					qlist1_[i][0] = parts_.GetSpeck(i);
				}
			}
			if(list1_[3] > 0) {
				value2_ = 1;
			}
		}
		else if(type_ == TYPE_LOBBY) {
			if(apdat_.resLobby_ != null) {
				apdat_.resLobby_.Dispose();
				apdat_.resLobby_ = null;
			}
			// Lobby graphics are disposed before being loaded again from record 1, 23, so only one
			// set is held at a time.
			apdat_.resLobby_ = new ResourceManager((string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null).SetRecordNameBits(0);
			apdat_.resLobby_.Load(RecordStore.ReadRecord(1, 23), 3);
		}
		else if(type_ == TYPE_CONTACT) {
			list1_ = new int[]{ 3, 2, 4 };
			game.@field.OtherTeam otherTeam = (game.@field.OtherTeam)object_;
			MakeViewport(otherTeam.unit_);
		}
		else if(type_ == TYPE_CREATURE_LIST) {
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.creatureData_.Length; i++) {
				data.CreatureData creature = apdat_.creatureData_[i];
				if(creature != null && !creature.Check(512)) {
					qlist.Add(new java.lang.JInteger(creature.id_));
				}
			}
			int[] creatureIds = main.Util.IntegerVectorToIntAry(qlist);
			for(int i = 0; i < creatureIds.Length - 1; i++) {
				for(int j = creatureIds.Length - 1; j > i; j--) {
					data.CreatureData creature1 = apdat_.creatureData_[creatureIds[j - 1]];
					data.CreatureData creature2 = apdat_.creatureData_[creatureIds[j]];
					// The sort key is attribute*10000 + strength, and new photos get 1000 taken
					// off. For example, attribute 1, strength 50 and new gives 9050, which comes
					// before attribute 1, strength 20 at 10020.
					int sort1 = creature1.attribute_ * 10000 + creature1.strength_;
					int sort2 = creature2.attribute_ * 10000 + creature2.strength_;
					if(creature1.photoNew_) {
						sort1 -= 1000;
					}
					if(creature2.photoNew_) {
						sort2 -= 1000;
					}
					if(sort1 > sort2) {
						main.Util.ArrayChange(creatureIds, j - 1, j);
					}
				}
			}
			List<int> attributes = new List<int>();
			List<int[]> creatureLists = new List<int[]>();
			for(int attribute = 0; attribute < apdat_.attributeData_.Length; attribute++) {
				List<int> ids = new List<int>();
				for(int i = 0; i < creatureIds.Length; i++) {
					if(apdat_.creatureData_[creatureIds[i]].attribute_ == attribute) {
						ids.Add(creatureIds[i]);
					}
				}
				if(ids.Count > 0) {
					attributes.Add(attribute);
					creatureLists.Add(ids.ToArray());
				}
			}
			// When no creature is listed, a single empty attribute-0 page is added so the screen
			// always has one.
			if(attributes.Count == 0) {
				attributes.Add(0);
				creatureLists.Add(new int[0]);
			}
			list1_ = attributes.ToArray();
			qlist1_ = creatureLists.ToArray();
			List<int> bonuses = new List<int>();
			for(int i = 0; i < apdat_.photoBonusData_.Length; i++) {
				data.PhotoBonusData bonus = apdat_.photoBonusData_[i];
				if(bonus != null && bonus.state_ == 1) {
					bonuses.Add(i);
				}
			}
			// Active photo bonuses are sorted by points from lowest to highest. ary1_ is only set
			// when at least one exists.
			for(int i = 0; i < bonuses.Count - 1; i++) {
				for(int j = bonuses.Count - 1; j > i; j--) {
					if(apdat_.photoBonusData_[bonuses[j - 1]].points_ > apdat_.photoBonusData_[bonuses[j]].points_) {
						main.Util.ArrayChange((System.Collections.IList)bonuses, j - 1, j);
					}
				}
			}
			if(bonuses.Count > 0) {
				ary1_ = new java.util.Vector();
				for(int i = 0; i < bonuses.Count; i++) {
					ary1_.Add(apdat_.photoBonusData_[bonuses[i]]);
				}
			}
		}

		// A policy page address is built from the build's debug setting, whether GetPlatform
		// returns 3, the language and the configured PID. It is opened in the system browser. A
		// failure pushes an error dialog, and the form pops in either case.
		if(type_ == TYPE_MARKET_NOTES) {
			string url = bririlin.common.cfg.Config.DEBUG ? "http://test.publisher.example/" : "http://publisher.example/";
			if(main.AppData.GetPlatform() == 3) {
				if(Language.Japanese()) {
					url = url + "iphone/policy/app_gm" + bririlin.common.cfg.Config.PID + "_kiyaku.html";
				}
				else {
					url = url + "iphone/en/policy/app_gm" + bririlin.common.cfg.Config.PID + "_kiyaku.html";
				}
			}
			else if(Language.Japanese()) {
				url = url + "android/policy/app_gm" + bririlin.common.cfg.Config.PID + "_kiyaku.html";
			}
			else {
				url = url + "android/en/policy/app_gm" + bririlin.common.cfg.Config.PID + "_kiyaku.html";
			}
			if(!bririlin.unity.ui.Canvas.OpenBrowser(url)) {
				base.Push(MakeDialog(system.BririlinText.LT("通信に失敗しました")));
			}
			return base.Pop();
		}
		if(type_ == TYPE_BILLING_ERR) {
			string message;
			// The message shown depends on the configured APPLI_TYPE. The text box is 166 by 124.
			if(bririlin.common.cfg.Config.APPLI_TYPE == 0) {
				message = MyFormBase.LT("通信を許可し電波を確認して再起動してください。") + "\n" + MyFormBase.LT("おまかせロック等をご利用の方は解除をご確認ください。") + "\n" + MyFormBase.LT("ｷｯｽﾞiﾓｰﾄﾞﾌｨﾙﾀ設定中は一部機能がご利用頂けません。");
			}
			else {
				message = system.BririlinText.LT("通信を許可し電波を確認して再起動してください。\n通信OFFの場合は一部の機能がご利用頂けない場合がございます。");
			}
			textLay_ = new TextLayout();
			textLay_.SetSize(166f, 124f);
			textLay_.SetLineSpace(6);
			textLay_.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
			textLay_.SetText(message);
			textLay_.Flush();
		}
		else if(type_ == TYPE_BUY_BILLING_ITEM) {
			// Both billing singletons are created before worker job 21 starts. This branch returns
			// before the general SetSoftlabel.
			system.BririlinService.GetInstance();
			system.billing.MyBilling.GetInstance();
			ThreadStart(21, null);
			SetSoftlabel();
			return true;
		}
		else if(type_ == TYPE_RECEIVED_MARKET || type_ == TYPE_RECEIVED_INSTALLBONUS) {
		}
		else if(type_ == TYPE_MARKET_RIREKI) {
			system.coin.MyCoin coin = system.coin.MyCoin.GetInstance();
			system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
			List<system.coin.ui.CoinSet> coins = coin.GetCoinList();
			ary1_ = new java.util.Vector();
			// Coin sets with ItemId -1 are skipped. value1_ totals coin counts and value2_ totals
			// the provision values of the matching billing items.
			for(int i = 0; i < coins.Count; i++) {
				system.coin.ui.CoinSet coinSet = coins[i];
				if((int)coinSet.ItemId == -1) continue;
				system.billing.ui.BillingItem billingItem = billing.GetItem((int)coinSet.ItemId);
				value1_ += (int)coinSet.Num;
				value2_ += billingItem.GetProvisionValue();
				ary1_.Add(coins[i]);
			}
		}
		else if(type_ == TYPE_WAPPEN_DETAIL) {
		}
		else if(type_ == TYPE_BUILD_FINISH) {
			resEvents_ = new ResourceManager[7];
			// Sprites for every built floor are marked for use, and floors with flag 16 also need
			// seb 1.
			for(int i = 0; i < ary1_.Size(); i++) {
				game.room.HangarFloor floor = (game.room.HangarFloor)ary1_.ElementAt(i);
				data.FloorData floorData = floor.GetData();
				if(floorData.Check(16)) {
					apdat_.UseSebImages(apdat_.resHangar_.seb[1]);
				}
				apdat_.UseSebImages(apdat_.resHangar_.seb[floorData.seb_]);
			}
			eventIds_ = new int[]{ 2 };
			SetEvent(0);
			jingle_ = 4;
		}
		else if(type_ == TYPE_TECHNOLOGY_LVUP) {
			resEvents_ = new ResourceManager[7];
			data.FloorData floorData = apdat_.floorData_[3];
			if(floorData.Check(16)) {
				apdat_.UseSebImages(apdat_.resHangar_.seb[1]);
			}
			apdat_.UseSebImages(apdat_.resHangar_.seb[floorData.seb_]);
			eventIds_ = new int[]{ 6 };
			SetEvent(0);
			// frame_ begins at -5, and the screen draws through an offscreen like the stage
			// screen.
			frame_ = -5;
			offscreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(DynamicRender), new Offscreen.RenderMethod(StaticRender), new Offscreen.GetLayoutMethod(GetLayoutMethod), 0, 1);
		}
		else if(type_ == TYPE_WORK_SPEEDUP) {
			// A floor under construction (state 1) reports its build time left. Any other floor
			// reports its lab task's time left.
			if(floor_.state_ == 1) {
				valueL1_ = floor_.buildTimeLength_ - (main.AppData.GetTimeMillis() - floor_.buildTimeBegin_);
			}
			else {
				valueL1_ = floor_.laboTask_.GetRemainingTime();
			}
		}
		else if(type_ == TYPE_DIALOG_MEDAL) {
			// When there are at least two buttons and the cost in value1_ exceeds the medals held,
			// the second button starts selected.
			if(selectButtons_.Length >= 2 && value1_ > apdat_.GetMedal()) {
				select_ = 1;
			}
		}
		else if(type_ == TYPE_TRUNK_ROOM) {
			chara_ = apdat_.characters_[34];
			// its update's three choices (select_ 0-2), drawn as the message window's buttons
			selectButtons_ = new string[] { LT("預ける"), LT("取り出す"), LT("拡張") };
			apdat_.ExecEvent(583);
		}
		else if(type_ == TYPE_TRIAL_LIST) {
			chara_ = apdat_.characters_[35];
			// Save long 34 acts as a started flag. The first start plays event 601 or 602, sets
			// the flag and starts the trial events; later visits play event 609.
			if((long)apdat_.save_.lngs[34] == 0L) {
				if(!apdat_.CheckAlreadyEvent(601)) {
					apdat_.ExecEvent(601);
				}
				else {
					apdat_.ExecEvent(602);
				}
				apdat_.save_.lngs[34] = (bririlin.unity.util.SecureLong)1;
				apdat_.StartTrialEvents();
			}
			else {
				apdat_.ExecEvent(609);
			}
		}
		else if(type_ == TYPE_TRIAL_RESULT) {
			chara_ = apdat_.characters_[35];
			apdat_.UpdateTrialEvents();
			apdat_.ExecEvent(603);
			qlist1_ = new int[apdat_.trialEvents_.Length][];
			for(int i = 0; i < qlist1_.Length; i++) {
				qlist1_[i] = new int[10];
			}
			// Trial events are refreshed before the results are shown. The selection starts at -1,
			// with no row chosen.
			select_ = -1;
		}
		else if(type_ == TYPE_ARENA || type_ == TYPE_ARENA_REVANGE) {
			arenaRequestFriendId_ = -1;
			ThreadStart(24, null);
		}
		else if(type_ == TYPE_ARENA_RESULT) {
			resEvents_ = new ResourceManager[7];
			eventIds_ = new int[]{ 2 };
			SetEvent(0);
			// A result of 1 plays jingle 4 and any other result plays jingle 5. value2_ holds the
			// revenge score or the normal score.
			if(arenaLog_.result_ == 1) {
				jingle_ = 4;
			}
			else {
				jingle_ = 5;
			}
			aryList_ = new java.util.Vector[2];
			for(int i = 0; i < aryList_.Length; i++) {
				aryList_[i] = new java.util.Vector();
			}
			// The own-team list holds members with a plane. Type-3 members are put in front.
			for(int i = 0; i < apdat_.battleTeam_.Length; i++) {
				data.Character item = apdat_.battleTeam_[i];

				if(item == null || item.plane_ == null) continue;
				if(item.type_ == 3) {
					aryList_[0].InsertElementAt(item, 0);
				}
				else {
					aryList_[0].Add(item);
				}
			}
			for(int i = 0; i < arenaTeam_.pilots_.Length; i++) {
				aryList_[1].Add(arenaTeam_.pilots_[i]);
			}
			value1_ = arenaLog_.result_;
			value2_ = arenaLog_.isRevenge_ ? arenaLog_.revengeScore_ : arenaLog_.myScore_;
		}
		else if(type_ == TYPE_ARENA_LOG) {
			List<game.ArenaLog> logs = new List<game.ArenaLog>();
			for(int i = 0; i < apdat_.arenaLog_.Length; i++) {
				for(int j = 0; j < apdat_.arenaLog_[i].Count; j++) {
					logs.Add(apdat_.arenaLog_[i][j]);
				}
			}
			// Logs are sorted newest first by timestamp. A second stable pass moves decided logs
			// behind undecided ones while keeping the time order within each group.
			for(int i = 0; i < logs.Count - 1; i++) {
				for(int j = logs.Count - 1; j > i; j--) {
					if(logs[j - 1].timestamp_ < logs[j].timestamp_) {
						game.ArenaLog tmp = logs[j];
						logs[j] = logs[j - 1];
						logs[j - 1] = tmp;
					}
				}
			}
			for(int i = 0; i < logs.Count - 1; i++) {
				for(int j = logs.Count - 1; j > i; j--) {
					if(logs[j - 1].decision_ && !logs[j].decision_) {
						game.ArenaLog tmp = logs[j];
						logs[j] = logs[j - 1];
						logs[j - 1] = tmp;
					}
				}
			}
			ary1_ = new java.util.Vector();
			for(int i = 0; i < logs.Count; i++) {
				ary1_.Add(logs[i]);
			}

			// Both ranking lists start empty and requestArenaRanking_ asks for them to be filled.
			// Lobby graphics are reloaded here with "img2.inf" as the first argument.
			arenaRanking_ = new SubForm.ArenaRankingRecord[2][];
			arenaRankingNew_ = new SubForm.ArenaRankingRecord[2][];
			for(int i = 0; i < arenaRanking_.Length; i++) {
				arenaRanking_[i] = new SubForm.ArenaRankingRecord[0];
				arenaRankingNew_[i] = new SubForm.ArenaRankingRecord[0];
			}
			requestArenaRanking_ = true;

			if(apdat_.resLobby_ != null) {
				apdat_.resLobby_.Dispose();
				apdat_.resLobby_ = null;
			}
			apdat_.resLobby_ = new ResourceManager("img2.inf", (string)null, (string)null, (string)null, (string)null, (string)null, (string)null).SetRecordNameBits(0);
			apdat_.resLobby_.Load(RecordStore.ReadRecord(1, 23), 3);
		}
		else if(type_ == TYPE_ARENA_EXPLAIN) {
			text_ = MyFormBase.LT("", 24L).Trim();
		}
		else if(type_ == TYPE_ITEM_TEST) {
			// Items with an empty name or the name "-" are left out. Parts are added after the
			// items as 1000 plus their index.
			qlist = new java.util.Vector();
			for(int i = 0; i < apdat_.itemData_.Length; i++) {
				if(apdat_.itemData_[i] == null) continue;
				if(apdat_.itemData_[i].name_.Length == 0 || apdat_.itemData_[i].name_ == "-") continue;
				qlist.Add(new java.lang.JInteger(i));
			}

			for(int i = 0; i < apdat_.partsData_.Length; i++) {
				if(apdat_.partsData_[i] == null) continue;
				qlist.Add(new java.lang.JInteger(1000 + i));
			}

			list1_ = main.Util.IntegerVectorToIntAry(qlist);
		}
		else if(type_ == TYPE_JOB_TEST){
			chara_ = apdat_.GetLeader();
		}

		// Every branch that did not return early ends here with its soft labels set.
		SetSoftlabel();

		return true;
	}
}
}
