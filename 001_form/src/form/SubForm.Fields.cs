using bririlin.unity.ui;
using main;

namespace form {
    public partial class SubForm : MyFormBase, java.lang.JRunnable {
	/// <summary>
	/// Card break and dissolve prompts over a battle; they continue the TYPE_ numbering after
	/// TYPE_METHODLOAD.
	/// </summary>
	public const int TYPE_ASK_BREAKCARD = 214;
	public const int TYPE_ASK_DISSOLVECARD_A = 215;
	public const int TYPE_DISSOLVE_CARD = 216;

	/// <summary>
	/// dialogId_ of the battle's medal yes/no dialogs.
	/// </summary>
	public const int YESNO_CARDRESET = DLGID_CARDRESET;
	public const int YESNO_RECOVERY = DLGID_RECOVERY;
	public const int YESNO_PHOTO = DLGID_CAMERA;

	/// <summary>
	/// A value kept in hundredths as a decimal text, e.g. 1250 gives "12.50" and -5 "-0.05".
	/// </summary>
	public string FixedNumber(int value)
	{
		string sign = value < 0 ? "-" : string.Empty;
		int abs = value < 0 ? -value : value;
		return sign + (abs / 100) + "." + MyFormBase.Format(abs % 100, 2, '0');
	}

	/// <summary>
	/// Last step of the draw chain (_draw ... _draw5a): the kinds that have no layout there, each
	/// drawn from what its update reads, in the manner of their neighbours (the rank-up and
	/// repair windows, the skill list). The others (the medal dialog, and the net, store,
	/// trunk, contact and debug screens) show their text_ in a message
	/// window, with their choice buttons when they have them.
	/// </summary>
	private void Draw6(Graphics g)
	{
		switch (type_)
		{
		case TYPE_TARGET_SELECT:
		case TYPE_CARD_SELECT:
			// the command box of the field or battle below shows the choice
			return;
		case TYPE_CHARA_COMMAND_MENU:
		case TYPE_PLANE_SORT_MENU:
		case TYPE_LOST_COMMAND_MENU:
			DrawMenu(g, 1);
			surface.GameView.AddTouch(6, 22, bririlin.unity.surface.TouchOption.Create(2));
			return;
		case TYPE_EMPLOY:
			DrawAnnounce(g, LT("契約"), LT("<co=60,100,200><0></co>が\n仲間になりました!!", chara_.name_));
			return;
		case TYPE_CONTRACT_CONTINUE:
			DrawAnnounce(g, LT("契約更新"), LT("<co=60,100,200><0></co>との\n契約を更新しました!!", chara_.name_));
			return;
		case TYPE_GUEST:
			DrawAnnounce(g, LT("来客"), LT("<co=60,100,200><0></co>が\nやって来ました!!", chara_.name_));
			return;
		case TYPE_GET_AIRPLANE:
			DrawAnnounce(g, LT("機体の入手"), LT("<co=60,100,200><0></co>を\n手に入れました!!", airplane_.GetName()));
			return;
		case TYPE_SALVAGE:
			DrawAnnounce(g, LT("機体の回収"), LT("<co=60,100,200><0></co>を\n回収しました!!", ((game.Airplane)ary1_.ElementAt(select_)).GetName()));
			return;
		case TYPE_NEW_AIRPLANE:
		case TYPE_NEW_PARTS:
			DrawAnnounce(g, LT("設計図"), LT("<co=60,100,200><0></co>が\n店に並ぶようになりました!!", data_.GetName()));
			return;
		case TYPE_GIFT:
		case TYPE_PHOTO_BONUS:
		case TYPE_WAIRO_GIFT:
			DrawAnnounce(g, LT("アイテムの入手"), LT("<co=60,100,200><0></co>を\n手に入れました!!", data_.GetName()));
			return;
		case TYPE_NEW_LUNCH:
			DrawAnnounce(g, LT("お弁当"), LT("<co=60,100,200><0></co>を\n作れるようになりました!!", itemData_.GetName()));
			return;
		case TYPE_NEW_TRAINING:
			DrawAnnounce(g, LT("カレッジ"), LT("<co=60,100,200><0></co>を\n受けられるようになりました!!", training_.name_));
			return;
		case TYPE_NEW_FLOOR:
		case TYPE_ADD_FLOOR:
			DrawAnnounce(g, LT("部屋"), LT(type_ == TYPE_NEW_FLOOR ? "<co=60,100,200><0></co>を\n建てられるようになりました!!" : "<co=60,100,200><0></co>を\nもう1つ建てられるようになりました!!", floorData_.name_));
			return;
		case TYPE_BUILD_FINISH:
			DrawAnnounce(g, LT("建築完了"), LT("<co=60,100,200><0></co>が\n完成しました!!", ((game.room.HangarFloor)ary1_.FirstElement()).GetName()));
			return;
		case TYPE_NEW_FIELD:
			DrawAnnounce(g, LT("新しい地域"), LT("<co=60,100,200><0></co>を\n発見しました!!", area_.name_));
			return;
		case TYPE_TECHNOLOGY_LVUP:
			DrawAnnounce(g, LT("研究完了"), LT("<co=60,100,200><0></co>のレベルが\n上がりました!!", technology_.name_));
			return;
		case TYPE_BELL_EXEC:
			DrawAnnounce(g, LT("鐘"), LT("鐘を鳴らしました\nレベル <0> → <1>", qlist1_[0][0] + "\t" + qlist1_[0][1]));
			return;
		case TYPE_ARENA:
		case TYPE_ARENA_REVANGE:
			DrawArena(g);
			return;
		case TYPE_ARENA_LOG:
			// page 0: the fights (ary1_), page 1: the ranking the update fetches
			if (page_ == 0)
			{
				DrawRows(g, LT("対戦履歴"), ary1_.Size(), 4, true, i => ((game.ArenaLog)ary1_.ElementAt(i)).teamName_, i => LT(((game.ArenaLog)ary1_.ElementAt(i)).result_ == 1 ? "勝利" : "敗北"), null);
			}
			else
			{
				DrawRows(g, LT("ランキング"), arenaRanking_[0].Length, 7, true, i => arenaRanking_[0][i].rank_ + " " + arenaRanking_[0][i].teamName_, i => Comma(arenaRanking_[0][i].score_), null);
			}
			DrawPages(g, 2);
			return;
		case TYPE_MARKET_RIREKI:
			// page 0: the medals bought (ary1_), page 1: every medal added (the wallet's log)
			System.Collections.Generic.List<system.coin.ui.CoinSet> log = system.coin.MyCoin.GetInstance().GetLog();
			int coins = page_ == 0 ? ary1_.Size() : log.Count;
			System.Func<int, system.coin.ui.CoinSet> coin = i => page_ == 0 ? (system.coin.ui.CoinSet)ary1_.ElementAt(i) : log[i];
			DrawRows(g, LT(page_ == 0 ? "過去の購入履歴" : "メダルの入手履歴"), coins, 7, false, i =>
			{
				int[] c = apdat_.GetCalendar(coin(i).Time, false);
				return c[0] + "/" + Format(c[1], 2, '0') + "/" + Format(c[2], 2, '0');
			}, i => LT("<pic=medal><0>枚", (int)coin(i).Num), coins == 0 ? LT("購入履歴はありません") : null);
			DrawPages(g, 2);
			return;
		case TYPE_MINSTREL:
			DrawMinstrel(g);
			return;
		case TYPE_COMPOSE_MATERIAL:
			DrawComposeMaterial(g);
			return;
		case TYPE_COMPOSE_EXECUTE:
			DrawComposeExecute(g);
			return;
		case TYPE_LOBBY:
			DrawLobby(g);
			return;
		case TYPE_ARENA_RESULT:
			DrawAnnounce(g, LT("対戦結果"), LT(value1_ == 1 ? "勝利!!\nスコア <0>" : "敗北…\nスコア <0>", value2_));
			return;
		case TYPE_SE_BOOK:
			DrawRows(g, LT("特性図鑑"), list1_.Length, 6, true, i => apdat_.specialEffectData_[list1_[i]].name_, null, list1_.Length > 0 ? apdat_.specialEffectData_[list1_[select_]].explain_ : LT("まだ見つけた特性がありません"));
			return;
		case TYPE_ATTRIBUTE_CHART:
			DrawRows(g, LT("属性"), list1_.Length, 6, true, i => apdat_.attributeData_[list1_[i]].name_, null, apdat_.attributeData_[list1_[select_]].explain_);
			return;
		case TYPE_CREATURE_LIST:
			DrawRows(g, apdat_.attributeData_[list1_[page_]].name_, qlist1_[page_].Length, 6, true, i => apdat_.creatureData_[qlist1_[page_][i]].state_ == 1 ? apdat_.creatureData_[qlist1_[page_][i]].name_ : LT("？？？？"), null, null);
			DrawPages(g, list1_.Length);
			return;
		case TYPE_EQUIP_ITEM:
			DrawRows(g, LT("アイテムの装備"), ary1_.Size(), 6, true, i => ary1_.ElementAt(i) == null ? LT("[装備を外す]") : ((game.DataPack)ary1_.ElementAt(i)).GetName(), i => ary1_.ElementAt(i) == null ? null : Comma(((game.DataPack)ary1_.ElementAt(i)).GetItem().GetStock()), null);
			return;
		case TYPE_INVENTORY_SELECT:
			DrawRows(g, LT("持ち込むアイテム"), list1_.Length, 6, true, i => list1_[i] == -1 ? LT("[外す]") : apdat_.itemData_[list1_[i]].GetName(), i => list1_[i] == -1 ? null : Comma(apdat_.itemData_[list1_[i]].GetStock()), null);
			return;
		case TYPE_USE_INVENTORY_SELECT:
			DrawRows(g, LT("アイテムを使う"), list1_.Length, list1_.Length, true, i => apdat_.advInventory_[i] == null ? "-----" : apdat_.advInventory_[i].GetName(), null, null);
			return;
		case TYPE_USE_TOOL_SELECT:
			DrawRows(g, LT("道具を使う"), qlist1_.Length, 5, true, i => apdat_.itemData_[qlist1_[i][0]].GetName(), i => qlist1_[i][1] == -1 ? Comma(apdat_.itemData_[qlist1_[i][0]].GetStock()) : AppData.GetTimeTextUnit(qlist1_[i][1] * 1000L), null);
			return;
		case TYPE_TOWN_INFO:
			java.util.Vector sales = aryList_[page_];
			DrawRows(g, apdat_.townData_[list1_[page_]].name_, sales.Size(), 5, false, i => ((game.DataPack)sales.ElementAt(i)).GetName(), i => LT("残り<0>", ((game.DataPack)sales.ElementAt(i)).opt_[0]), null);
			DrawPages(g, list1_.Length);
			return;
		case TYPE_TRIAL_LIST:
			game.TrialEvent[] trials = apdat_.trialEvents_;
			DrawRows(g, LT("任務"), trials.Length, trials.Length, false, i => trials[i] == null ? "-----" : trials[i].GetExplain(), i => trials[i] == null ? null : (trials[i].achieve_ ? LT("達成") : LT("<pic=medal><0>枚", trials[i].medal_)), null);
			return;
		case TYPE_AIRPLANE_BOOK:
			DrawBook(g, LT("飛行機図鑑"), airplane_.GetName(), airplane_.GetData().explain_);
			apdat_.DrawAirplane(g, 120, 95, 0, 2, airplane_, 0, (data.Character)null, 3, 100, true, 0, false);
			return;
		case TYPE_CREATURE_BOOK:
			data.CreatureData creature = apdat_.creatureData_[list1_[page_]];
			DrawBook(g, LT("生物図鑑"), creature.name_, creature.explain_);
			if (imgTmp_ != null)
			{
				g.DrawImage(imgTmp_, 120 - imgTmp_.GetWidth() / 2, 60);
			}
			return;
		case TYPE_LOGIN_BONUS:
		case TYPE_ESTIMATE_BONUS:
			DrawBonus(g, type_ == TYPE_LOGIN_BONUS ? mode_ == 2 : textLay_.IsEnd());
			return;
		case TYPE_BUILD_CONFIRM:
			DrawSpeedup(g, LT("部屋の建築"), floorData_.name_, LT("費用 <0>", YEN(floorData_.GetBuildCost())), floorData_.GetBuildTimeLength(value3_), value3_);
			return;
		case TYPE_WORK_SPEEDUP:
			DrawSpeedup(g, LT("スピードアップ"), floor_.GetName(), null, valueL1_ - value3_ * 3600000L, value3_);
			return;
		case TYPE_USE_TOOL:
			if (mode_ == 0)
			{
				DrawSpeedup(g, LT("道具を使う"), itemData_.GetName(), null, itemData_.GetUseItemTime(value1_), value1_);
				return;
			}
			DrawAnnounce(g, LT("道具を使う"), data_ == null ? itemData_.GetName() : LT("<co=60,100,200><0></co>を\n手に入れました!!", data_.GetName()));
			return;
		}
		DrawMessage(g);
	}

	// The kinds with no layout of their own: text_ (and, for a medal dialog, the medals it takes)
	// in a message window, and its choice buttons. Without buttons any tap closes it.
	private void DrawMessage(Graphics g)
	{
		int[] rect = DrawWindow(g, 210, 120, LT("メッセージ"), 8, 8, (selectButtons_ != null) ? 24 : 8, 0);
		if (text_ != null)
		{
			TextLayout.Draw(g, text_, rect[9], rect[6], rect[10], rect[11], Graphics.GetColorOfRGB(6, 6, 6), 0, 0);
		}
		if (type_ == TYPE_DIALOG_MEDAL)
		{
			g.SetColor(value1_ > apdat_.GetMedal() ? Graphics.GetColorOfRGB(255, 0, 0) : Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(LT("<pic=medal><0>枚 (所持<1>枚)", value1_ + "\t" + apdat_.GetMedal()), 120, rect[8] - 14, 2);
		}
		if (selectButtons_ == null)
		{
			surface.GameView.AddTouch(2);
			return;
		}
		int y = GetBoxFooterY(rect[8]);
		int step = rect[10] / selectButtons_.Length;
		for (int i = 0; i < selectButtons_.Length; i++)
		{
			g.SetColor(30, 30, 30);
			int[] r = DrawCommand(g, selectButtons_[i], rect[9] + step * i + step / 2, y, 2, select_ == i, 6, select_ == i);
			surface.GameView.AddTouch(g, 2, r[0], r[1], r[2], r[3], 131072 | i, bririlin.unity.surface.TouchOption.Create(2));
		}
	}

	// An announcement, as the rank-up and repair windows: the event picture with what was got
	// on it, a line of text, and the continue mark once the update takes the key. The kinds
	// whose update waits for frame_ 17 without counting it have it counted here, as the rank-up
	// window does; the others count their own and show the mark with switch1_.
	private void DrawAnnounce(Graphics g, string title, string text)
	{
		if (!apdat_.IsTopForm(this))
		{
			return;
		}
		bool counted = type_ != TYPE_NEW_FIELD && type_ != TYPE_TECHNOLOGY_LVUP && type_ != TYPE_USE_TOOL;
		if (counted)
		{
			frame_++;
		}
		apdat_.DrawWindow(g, 200, 170, 0, title);
		apdat_.DrawBox(g, 26, 54, 212, 199);
		int by = 56;
		bririlin.unity.ui.ResourceManager res = resEvents_[eventIds_[page_]];
		res.seb[0].DrawFrame(g, 29, by + 2, res.img, draw_ % res.seb[0].GetMaxFrame(), -1);
		g.SetClip(30, by + 3, 177, 78);
		if (type_ == TYPE_EMPLOY || type_ == TYPE_CONTRACT_CONTINUE || type_ == TYPE_GUEST)
		{
			apdat_.DrawHuman(g, 120, by + 70, 1, 2, chara_);
		}
		else if (type_ == TYPE_GET_AIRPLANE || type_ == TYPE_NEW_AIRPLANE || type_ == TYPE_SALVAGE)
		{
			apdat_.DrawAirplane(g, 120, by + 68, 0, 2, type_ == TYPE_SALVAGE ? (game.Airplane)ary1_.ElementAt(select_) : airplane_, 0, (data.Character)null, 3, 100, true, 0, false);
		}
		else if (type_ == TYPE_GIFT || type_ == TYPE_PHOTO_BONUS || type_ == TYPE_WAIRO_GIFT || (type_ == TYPE_USE_TOOL && data_ != null))
		{
			DrawIcon(g, data_, 120, by + 50, 2);
		}
		else if (type_ == TYPE_NEW_PARTS)
		{
			apdat_.DrawIcon(g, 112, by + 42, data_.GetPartsData());
		}
		else if (type_ == TYPE_NEW_LUNCH || type_ == TYPE_USE_TOOL)
		{
			apdat_.DrawIcon(g, 113, by + 43, itemData_);
		}
		g.ClearClip();
		TextLayout.Draw(g, text, 28, by + 90, 182, 44, Graphics.GetColorOfRGB(37, 35, 54), 4, 34);
		if (counted ? frame_ >= 17 : switch1_)
		{
			apdat_.resCom_.seb[42].Draw(g, 203, by + 138, apdat_.resCom_.img, -1);
		}
		surface.GameView.AddTouch(2);
	}

	// A list as the skill list draws it: showMax rows from scrollValue_ (select: the row at
	// select_ marked, a row tap picks it), a value at the right of each row, the scroll bar, and
	// under a ruled line the explanation of the chosen row.
	private int[] DrawRows(Graphics g, string title, int num, int showMax, bool select, System.Func<int, string> name, System.Func<int, string> value, string explain)
	{
		int[] rect = DrawWindow(g, 218, 60 + showMax * 20 + (explain != null ? 30 : 0), title, 8, 24, 21 + (explain != null ? 30 : 0), 4);
		int x = rect[9] + 10;
		int y = rect[6] + 10;
		DrawScroll(g, rect, num, showMax, 0, 131072);
		for (int i = scrollValue_; i < scrollValue_ + showMax && i < num; i++)
		{
			bool chosen = select && select_ == i;
			if (chosen)
			{
				g.SetColor(AppData.COLOR_SELECT_BG);
				g.FillRect(x - 1, y - 1, rect[7] - 10 - x + 2, 14);
				apdat_.resCom_.seb[2].Draw(g, x - 10, y + 6, apdat_.resCom_.img, -1);
			}
			if (select)
			{
				// a row takes the focus (focus_ 0) from the choices under a list, as the lobby's
				surface.GameView.AddTouch(g, 13, x - 1, y - 1, rect[7] - 10 - x + 2, 14, 131072 | i, bririlin.unity.surface.TouchOption.Create().ExtendValues(0x160000));
			}
			g.SetColor(chosen ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(name(i), x, y);
			string v = (value != null) ? value(i) : null;
			if (v != null)
			{
				g.DrawString(v, rect[7] - 10, y, 4);
			}
			y += 20;
		}
		if (explain != null)
		{
			y = rect[8] + 4;
			g.SetColor(AppData.COLOR_RULED_LINE);
			g.DrawLine(rect[9] + 2, y, rect[7] - 2, y, 1);
			TextLayout.Draw(g, explain, x, y + 4, rect[7] - 10 - x, 26, Graphics.GetColorOfRGB(30, 30, 30), 0, 0);
		}
		return rect;
	}

	// The arena's opponent on page_ (its pilots, its team, rank and score), then the choices its
	// update takes with left, right and OK: 挑戦する (select_ 0) and 次の相手 (1).
	private void DrawArena(Graphics g)
	{
		game.ArenaTeam team = arenaTeams_ != null && page_ < arenaTeams_.Length ? arenaTeams_[page_] : null;
		int num = team != null && team.exist_ ? team.pilots_.Length : 0;
		int[] rect = DrawRows(g, LT("アリーナ"), num, 3, false, i => team.pilots_[i].name_, i => LT("Lv<0>", team.pilots_[i].level_),
			team == null ? LT("対戦相手がいません") : LT("<0>\nランク<1>  スコア<2>", team.teamName_ + "\t" + team.teamRank_ + "\t" + team.score_));
		string[] choices = { LT("挑戦する"), LT("次の相手") };
		for (int i = 0; i < choices.Length; i++)
		{
			g.SetColor(30, 30, 30);
			int[] r = DrawCommand(g, choices[i], rect[9] + rect[10] / 4 + rect[10] / 2 * i, rect[2] + 8, 2, select_ == i, 6, select_ == i);
			surface.GameView.AddTouch(g, 2, r[0], r[1], r[2], r[3], 131072 | i, bririlin.unity.surface.TouchOption.Create(2));
		}
	}

	// The minstrel's play points: each part of GetPlayPointDetails counting up (qlistL1_[i][1]),
	// their sum so far (valueL2_), a new best (value4_); once the update takes the key
	// (switch1_), the choices it takes with left, right and OK: 登録する (0) and ランキング (1).
	private void DrawMinstrel(Graphics g)
	{
		string[] parts = { LT("戦闘レベル"), LT("所持金"), LT("飾り物"), LT("ステージ攻略") };
		int[] rect = DrawRows(g, LT("プレイポイント"), qlistL1_.Length, qlistL1_.Length, false, i => parts[i], i => Comma(qlistL1_[i][1]) + "P",
			LT("合計 <0>P", Comma(valueL2_)) + (value4_ == 1 ? LT("  最高記録!!") : string.Empty));
		if (!switch1_)
		{
			surface.GameView.AddTouch(2);
			return;
		}
		string[] choices = { LT("登録する"), LT("ランキング") };
		for (int i = 0; i < choices.Length; i++)
		{
			g.SetColor(30, 30, 30);
			int[] r = DrawCommand(g, choices[i], rect[9] + rect[10] / 4 + rect[10] / 2 * i, rect[2] + 8, 2, select_ == i, 6, select_ == i);
			surface.GameView.AddTouch(g, 2, r[0], r[1], r[2], r[3], 131072 | i, bririlin.unity.surface.TouchOption.Create(2));
		}
	}

	// Reinforcing a plane or part: the materials (ary2_, opt_[0] put in of opt_[1]) that OK or
	// right puts in its five slots (ary1_) and left takes out, the experience and cost of what is
	// in them, and 合成する (the check key). A material put in or taken out (ary3_, 100 or -100
	// from the update) moves between its row and its slot for six frames, which the update counts.
	private void DrawComposeMaterial(Graphics g)
	{
		int exp = 0;
		int cost = 0;
		for (int i = 0; i < ary1_.Size(); i++)
		{
			game.DataPack pack = (game.DataPack)ary1_.ElementAt(i);
			exp += apdat_.GetComposeExp(pack);
			cost += airplane_ != null ? airplane_.GetComposeCost(pack) : parts_.GetComposeCost(pack);
		}
		int level = airplane_ != null ? airplane_.level_ : parts_.level_;
		int[] up = airplane_ != null ? airplane_.GetLevelUpInfo(exp) : parts_.GetLevelUpInfo(exp);
		int[] rect = DrawRows(g, LT("強化"), ary2_.Size(), 5, true, i => ((game.DataPack)ary2_.ElementAt(i)).GetName(), i => ((game.DataPack)ary2_.ElementAt(i)).opt_[0] + "/" + ((game.DataPack)ary2_.ElementAt(i)).opt_[1],
			ary2_.Size() == 0 ? LT("素材がありません") : LT("経験値 +<0>  Lv<1>→<2>\n費用 <3>", exp + "\t" + level + "\t" + (level + up[0]) + "\t" + YEN(cost)));
		int y = GetBoxHeaderY(rect[6]);
		g.SetColor(60, 100, 200);
		g.DrawString((airplane_ != null ? airplane_.GetName() : parts_.GetName()) + " Lv" + level, rect[9], y);
		for (int i = 0; i < ary1_.Size(); i++)
		{
			int x = rect[7] - (ary1_.Size() - i) * 18;
			g.SetColor(AppData.COLOR_RULED_LINE);
			g.DrawRect(x, y - 1, 16, 16);
			if (ary1_.ElementAt(i) != null)
			{
				DrawIcon(g, (game.DataPack)ary1_.ElementAt(i), x, y - 1);
			}
		}
		for (int i = 0; i < ary3_.Size(); i++)
		{
			int[] move = (int[])ary3_.ElementAt(i);
			if (move[0] == 100 || move[0] == -100)
			{
				move = new int[] { move[0] / 100, move[1], move[2], 0, 6 };
				ary3_.SetElementAt(move, i);
			}
			int t = move[0] > 0 ? move[3] : move[4] - move[3];
			int rowY = rect[6] + 10 + (move[2] - scrollValue_) * 20;
			int slotX = rect[7] - (ary1_.Size() - move[1]) * 18;
			DrawIcon(g, (game.DataPack)ary2_.ElementAt(move[2]), rect[9] + 10 + (slotX - rect[9] - 10) * t / move[4], rowY + (y - 1 - rowY) * t / move[4]);
		}
		int[] r = DrawCommand(g, LT("合成する"), 120, rect[2] + 8, 2, cost > 0, 10, cost > 0);
		surface.GameView.AddTouch(g, 2, r[0], r[1], r[2], r[3], 0, bririlin.unity.surface.TouchOption.Create().Keys(Canvas.KEY_CHECK));
	}

	// The materials fly into the plane or part (objMan_: the target 0, the materials 1 on their
	// angles, the sparks -1 and the result -2), then its level and what it gained (text_); once
	// that is shown the update takes OK (switch1_).
	private void DrawComposeExecute(Graphics g)
	{
		int[] rect = DrawWindow(g, 200, 170, LT("強化"), 8, 8, 8, 4);
		int cy = rect[6] + 60;
		foreach (MyObject o in objMan_.list_)
		{
			if (o.type == 0 && airplane_ != null)
			{
				apdat_.DrawAirplane(g, 120, cy + 12, 0, 2, airplane_, 0, (data.Character)null, 3, 100, true, 0, false);
			}
			else if (o.type == 0)
			{
				DrawIcon(g, o.data, 120, cy, 34);
			}
			else if (o.type == 1 && o.state != 2)
			{
				int radius = o.state == 0 ? 60 : 60 * (10 - AppData.Clamp(o.count, 0, 10)) / 10;
				double a = o.angle * System.Math.PI / 180;
				DrawIcon(g, o.data, 120 + (int)(radius * System.Math.Sin(a)), cy - (int)(radius * System.Math.Cos(a)), 34);
			}
			else if ((o.type == -1 || o.type == -2) && o.seb != null)
			{
				o.seb.DrawFrame(g, o.x, cy + 16 - o.h, (o.type == -2 && value1_ == 0 ? apdat_.resCom_ : apdat_.resEffect_).img, o.frame, -1);
			}
		}
		g.SetColor(30, 30, 30);
		g.DrawString(LT("Lv<0>", airplane_ != null ? airplane_.level_ : parts_.level_), 120, rect[8] - 42, 2);
		if (mode_ == 5)
		{
			TextLayout.Draw(g, text_, rect[9], rect[8] - 24, rect[10], 24, Graphics.GetColorOfRGB(30, 30, 30), 0, 0);
			apdat_.resCom_.seb[42].Draw(g, rect[7] - 4, rect[8] - 4, apdat_.resCom_.img, -1);
			switch1_ = true;
		}
		surface.GameView.AddTouch(2);
	}

	// The lobby: with no call for help out (save_.ints[121] 0) the teams waiting (lobbyList_,
	// a row tap or OK picks one) and the two choices that ask first (select2_ with focus_ 1);
	// with a call out, the team that answered (lobbyCoop_) and 出発する or 取り消す. It slides
	// in and out over its first and last 15 frames (mode_ 0 and 2).
	private void DrawLobby(Graphics g)
	{
		bool waiting = (int)apdat_.save_.ints[TYPE_CARD_REPAINT] != 0;
		g.PushMatrix(Matrix.Translate(0f, mode_ == 1 ? 0f : 240f - 16 * (mode_ == 0 ? frame_ : 15 - frame_)));
		int[] rect = DrawRows(g, LT("待合室"), waiting ? 0 : lobbyList_.Length, 7, !waiting, i => lobbyList_[i].teamName_, i => LT("ランク<0>", lobbyList_[i].rank_), null);
		string[] choices = waiting ? new string[] { LT("出発する"), LT("取り消す") } : new string[] { LT("協力を求める"), LT("自分たちだけ") };
		string note = !waiting ? (lobbyList_.Length == 0 ? LT("待っているチームはいません") : null) : (lobbyCoop_ == null ? LT("協力してくれるチームを待っています") : LT("<0>が協力してくれます", lobbyCoop_.teamName_));
		if (note != null)
		{
			g.SetColor(30, 30, 30);
			g.DrawString(note, rect[9] + 10, rect[6] + 10);
		}
		for (int i = 0; i < choices.Length; i++)
		{
			bool chosen = select2_ == i && (waiting || focus_ == 1);
			g.SetColor(30, 30, 30);
			int[] r = DrawCommand(g, choices[i], rect[9] + rect[10] / 4 + rect[10] / 2 * i, rect[2] + 8, 2, chosen, 6, chosen);
			if (mode_ == 1)
			{
				surface.GameView.AddTouch(g, 2, r[0], r[1], r[2], r[3], 0xC0000 | i, bririlin.unity.surface.TouchOption.Create(2).ExtendValues(0x160001));
			}
		}
		g.PopMatrix();
	}

	// The arrows that turn the pages (the update reads left and right).
	private void DrawPages(Graphics g, int pages)
	{
		if (pages > 1)
		{
			surface.GameView.AddTouch(g, 1, 8 - draw_ % 20 / 5, 4, apdat_.resCom_.seb[0], 3, 16);
			surface.GameView.AddTouch(g, 1, 224 + draw_ % 20 / 5, 4, apdat_.resCom_.seb[0], 1, 18);
		}
	}

	// A book's page: the name over the picture, the explanation under it, the page arrows.
	private void DrawBook(Graphics g, string title, string name, string explain)
	{
		int[] rect = DrawWindow(g, 218, 200, title, 8, 24, 21, 4, page_, list1_.Length);
		g.SetColor(30, 30, 30);
		g.DrawString(name, 120, GetBoxHeaderY(rect[6]), 2);
		TextLayout.Draw(g, explain, rect[9] + 4, rect[6] + 96, rect[10] - 8, 60, Graphics.GetColorOfRGB(30, 30, 30), 0, 0);
		DrawPages(g, list1_.Length);
	}

	// The bonuses of the day (ary2_): each counts up to its amount (opt_[0] to opt_[1]); the
	// continue mark and a tap once they are all given.
	private void DrawBonus(Graphics g, bool end)
	{
		int[] rect = DrawWindow(g, 200, 70 + ary2_.Size() * 20 + (textLay_ != null ? 40 : 0), type_ == TYPE_LOGIN_BONUS ? LT("ログインボーナス") : LT("ボーナス"), 8, 8, 8, 4);
		int y = rect[6] + 4;
		if (textLay_ != null)
		{
			textLay_.Draw(g, rect[9], y);
			y += 40;
		}
		for (int i = 0; i < ary2_.Size(); i++)
		{
			game.DataPack bonus = (game.DataPack)ary2_.ElementAt(i);
			apdat_.DrawIcon(g, rect[9] + 4, y, bonus.GetItemData());
			g.SetColor(30, 30, 30);
			g.DrawString(bonus.GetName(), rect[9] + 24, y + 2);
			g.DrawString(Comma(bonus.opt_[0]), rect[7] - 4, y + 2, 4);
			y += 20;
		}
		if (end)
		{
			apdat_.resCom_.seb[42].Draw(g, rect[7] - 12, rect[8] - 10, apdat_.resCom_.img, -1);
		}
		surface.GameView.AddTouch(2);
	}

	// Medals spent to shorten a time (the update moves them with left and right, OK asks): what
	// it is for, the time left after them, the medals, and the button that asks.
	private void DrawSpeedup(Graphics g, string title, string name, string cost, long time, int medals)
	{
		int[] rect = DrawWindow(g, 200, 150, title, 8, 8, 8, 4);
		int y = rect[6] + 6;
		g.SetColor(60, 100, 200);
		g.DrawString(name, 120, y, 2);
		g.SetColor(30, 30, 30);
		if (cost != null)
		{
			y += 18;
			g.DrawString(cost, 120, y, 2);
		}
		y += 18;
		g.DrawString(LT("時間 <0>", AppData.GetTimeTextUnit(time)), 120, y, 2);
		y += 24;
		g.DrawString(LT("<pic=medal><0>枚", medals), 120, y, 2);
		surface.GameView.AddTouch(g, 1, 70, y + 4, apdat_.resCom_.seb[0], 3, 16);
		surface.GameView.AddTouch(g, 1, 170, y + 4, apdat_.resCom_.seb[0], 1, 18);
		int[] r = DrawCommand(g, LT("決定"), 120, rect[8] - 16, 2, true, 10, true);
		surface.GameView.AddTouch(g, 2, r[0], r[1], r[2], r[3]);
	}
    }
}
