/*
 * Holds battle target selection, stock of parts and items, generation of the pumpkin shop's goods,
 * the guest character and rank counters, calendar bonus ratios and two HUD drawing routines, all
 * on the shared AppData state. MakeTargetMap builds a grid of BattleTarget candidates that
 * GetValidTargets then flattens into the selectable ones. SetGuestChara can call ResetPumpkinShop,
 * which fills shopGoods_ through AddShopGoods; each shop entry keeps its count in opt_[0] and an
 * important flag in opt_[1], and ResetPumpkinShop keeps only the entries with that flag set.
 * Persistent values are read and written in the save_.ints and save_.strs slots. DrawTurn both
 * draws the turn counter and advances field_.turnChangeFrame_, so it acts as that animation's
 * clock.
 */
namespace main
{
    using game.@field;
    using game.room;
    using data;
    using java.lang;
    using java.util;
    using bririlin.unity.form;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using bririlin.unity.graph;
    using game;
    using form;
    using bririlin.unity;

    public partial class AppData : SaveRecorder
	{
        /// <summary>
        /// Builds the target grid for one action, taken from a skill, a part, an action row of the
        /// unit's creature or an item. If none of these is given, the result is an empty array. The
        /// target kind is resolved by override: the part's value first, then the action row's x[6],
        /// then the skill's, so the skill wins when all three are set. Kinds 0, 1 and 3 select the
        /// unit's own group and kind 2 selects the opposing group. Any other kind returns an empty
        /// array.
        /// </summary>
        public BattleTarget[][] MakeTargetMap(FieldUnit unit, SkillData skill, Parts parts, int cactNo, ItemData item)
        {
            // Stays null when cactNo is -1, meaning no creature action row is used.
            int[] x = null;
            if (cactNo != -1)
            {
                x = unit.fighter_.creature_.actionData_[cactNo];
            }
            if (skill == null && parts == null && x == null && item == null)
            {
                return new BattleTarget[0][];
            }
            // ORScope[0] chooses the layout of the grid: 0 gives one cell per formation slot, 1
            // and 4 give one whole-group cell, 2 gives one cell per row and 3 one cell per column.
            // ORScope[1] is a target count that only the layout 1 branch reads.
            int[] ORScope = Fighter.GetAttackScope(unit != null ? unit.fighter_ : null, parts, x, skill);
            //対象範囲取得（デフォルトは単体敵対）

            int target = -1;
            // These three flags filter candidates by fighter area: include covers area 2, main
            // covers area 0 and sub covers area 1. Each defaults to true and is then overridden by
            // the part's speck_ values and by any skill targetArea_ entry that is not -1.
            bool include = true;
            bool main = true;
            bool sub = true;
            if (parts != null)
            {
                PartsData data = parts.GetData();
                if (data.target_ != -1)
                {
                    target = data.target_;
                }
                include = data.speck_[16] == 1;
                main = data.speck_[17] == 1;
                sub = data.speck_[17] == 1;
            }
            if (x != null && x[6] != -1)
            {
                target = x[6];
            }
            if (skill != null)
            {
                if (skill.target_ != -1)
                {
                    target = skill.target_;
                }
                if (skill.targetArea_[0] != -1)
                {
                    main = skill.targetArea_[0] == 1;
                }
                if (skill.targetArea_[2] != -1)
                {
                    include = skill.targetArea_[2] == 1;
                }
                if (skill.targetArea_[1] != -1)
                {
                    sub = skill.targetArea_[1] == 1;
                }
            }
            FieldGroup group = null;
            if (target == 0 || target == 1 || target == 3)
            {
                group = unit.group_;
            }
            else if (target == 2)
            {
                group = unit.group_.target_;
            }
            if (group == null)
            {
                return new BattleTarget[0][];
            }
            Vector allUnits = new Vector();
            //生存している対象候補を抽出
            for (int i = 0; i < group.units_.Length; i++)
            {
                FieldUnit u = group.units_[i];
                // Only units for which IsExistFront holds become candidates, and the area flags
                // above then remove more.
                if (u == null || !u.IsExistFront())
                {
                    continue;
                }
                int area = u.fighter_.GetArea();
                if (!include && area == 2)
                {
                    continue;
                }
                if (!main && area == 0)
                {
                    continue;
                }
                if (!sub && area == 1)
                {
                    continue;
                }
                allUnits.AddElement(u);
            }
            BattleTarget[][] targets = null;
            if (ORScope[0] == 0)
            {
                // Kind 0 with the per-slot layout targets the acting unit alone. The cell is built
                // with the extra unit argument and not from the candidate list.
                if (target == 0)
                {
                    BattleTarget t = new BattleTarget(unit,group,skill,parts,cactNo,item,unit);
                    targets = new BattleTarget[][] { new BattleTarget[] { t } };
                }
                else
                {
                    //群体
                    targets = JTool.MakeArray<BattleTarget[][]>(group.height_, group.width_);
                    //対象を配置に応じて登録していく
                    for (int i = 0; i < targets.Length; i++)
                    {
                        for (int k = 0; k < targets[i].Length; k++)
                        {
                            targets[i][k] = new BattleTarget(unit, group, skill, parts, cactNo, item);
                            targets[i][k].enable_ = false;
                        }
                    }
                    for (int i = 0; i < allUnits.Size(); i++)
                    {
                        FieldUnit u = (FieldUnit)allUnits.ElementAt(i);
                        // Positions are clamped into the grid, so a unit indexed beyond the
                        // formation size lands in the last row or column. When two units share a
                        // cell, both are added and the later one becomes mainTarget_.
                        int yindex = ClampMax(u.GetYIndex(), targets.Length - 1);
                        int xindex = ClampMax(u.GetXIndex(), targets[yindex].Length - 1);
                        targets[yindex][xindex].AddTargetUnit(u);
                        targets[yindex][xindex].mainTarget_ = u;
                        // Kind 3 leaves the acting unit's own cell disabled: it holds the unit but
                        // cannot be chosen.
                        if(target != 3 || u != unit)
                        {
                            targets[yindex][xindex].enable_ = true;
                        }
                    }
                }
            }
            else if (ORScope[0] == 1)
            {
                //全体
                BattleTarget t = new BattleTarget(unit, group, skill, parts, cactNo, item);
                for (int i = 0; i < allUnits.Size(); i++)
                {
                    FieldUnit u = (FieldUnit)allUnits.ElementAt(i);
                    if(target == 3 && u == unit)
                    {
                        continue;
                    }
                    t.AddTargetUnit(u);
                }
                t.name_ = Language.LT("全体");
                int num = ORScope[1];
                // A random subset is drawn only when a count is set and is smaller than the number
                // gathered. Otherwise every candidate stays in the single cell.
                if (num != -1 && num < t.units_.Size())
                {
                    //対象数が指定されている場合はランダム
                    int[] chance = new int[t.units_.Size()];
                    for (int i = 0; i < t.units_.Size(); i++)
                    {
                        FieldUnit u = (FieldUnit)t.units_.ElementAt(i);
                        // Weights are the target ratio times 100, with a floor of 1 so that every
                        // unit can still be picked. For example, ratios of 1, 2 and 0 give weights
                        // 100, 200 and 1.
                        chance[i] = ClampMin(u.fighter_.GetTargetRatio(unit.fighter_) * 100, 1);
                    }
                    Vector tmp = new Vector();
                    for (int i = 0; i < num; i++)
                    {
                        int index = Util.RandomChoice(chance);
                        // Setting the chosen weight to zero makes the draw without replacement, so
                        // num distinct units are picked.
                        chance[index] = 0;
                        tmp.AddElement(t.units_.ElementAt(index));
                    }
                    t.units_ = tmp;
                    t.name_ = Language.LT("ランダムで <0>体",t.units_.Size());
                }
                targets = new BattleTarget[][] { new BattleTarget[] { t } };
            }
            else if (ORScope[0] == 4)
            {
                //全体(常にランダム)
                BattleTarget t = new BattleTarget(unit, group, skill, parts, cactNo, item);
                for (int i = 0; i < allUnits.Size(); i++)
                {
                    FieldUnit u = (FieldUnit)allUnits.ElementAt(i);
                    if (target == 3 && u == unit)
                    {
                        continue;
                    }
                    t.AddTargetUnit(u);
                }
                t.name_ = Language.LT("全体");
                targets = new BattleTarget[][] { new BattleTarget[] { t } };
            }
            else if (ORScope[0] == 2 || ORScope[0] == 3)
            {
                //列指定
                if (ORScope[0] == 2)
                {
                    // Row layout: a height-by-1 grid. A single row is named center, row 0 is named
                    // top and any other row is named bottom.
                    targets = JTool.MakeArray<BattleTarget[][]>(group.height_, 1);
                    for (int i = 0; i < group.height_; i++)
                    {
                        BattleTarget t = null;
                        targets[i][0] = t = new BattleTarget(unit, group, skill, parts, cactNo, item);
                        BattleTarget t2 = t;
                        if (group.height_ == 1)
                        {
                            t2.name_ = Language.LT("中央の列");
                        }
                        else if (i == 0)
                        {
                            t2.name_ = Language.LT("上の列");
                        }
                        else
                        {
                            t2.name_ = Language.LT("下の列");
                        }
                    }
                }
                else
                {
                    // Column layout: a 1-by-width grid. A single column is named center, column 0
                    // is named left and any other column is named right.
                    targets = JTool.MakeArray<BattleTarget[][]>(1, group.width_);
                    for (int k = 0; k < group.width_; k++)
                    {
                        BattleTarget t = null;
                        targets[0][k] = t = new BattleTarget(unit, group, skill, parts, cactNo, item);
                        BattleTarget t2 = t;
                        if (group.width_ == 1)
                        {
                            t2.name_ = Language.LT("中央の列");
                        }
                        else if (k == 0)
                        {
                            t2.name_ = Language.LT("左の列");
                        }
                        else
                        {
                            t2.name_ = Language.LT("右の列");
                        }
                    }
                }
                //対象を配置に応じて登録していく
                for (int i = 0; i < allUnits.Size(); i++)
                {
                    FieldUnit u = (FieldUnit)allUnits.ElementAt(i);
                    if (target == 3 && u == unit)
                    {
                        continue;
                    }
                    int xindex = u.GetXIndex();
                    int yindex = u.GetYIndex();
                    // The clamping folds units into the reduced grid. In the row layout each row
                    // has length 1, so xindex always clamps to 0. In the column layout there is
                    // one row, so yindex always clamps to 0.
                    yindex = ClampMax(yindex, targets.Length - 1);
                    xindex = ClampMax(xindex, targets[yindex].Length - 1);
                    targets[yindex][xindex].AddTargetUnit(u);
                }
            }
            // Each non-empty cell first clears error and its checks may set it again. The fallback
            // below is therefore taken when no cell has units, or when the last non-empty cell in
            // row-major order is marked ng_.
            bool error = true;
            //対象0の配置は使えない
            for (int i = 0; i < targets.Length; i++)
            {
                for (int k = 0; k < targets[i].Length; k++)
                {
                    if (targets[i][k].units_.Size() <= 0)
                    {
                        continue;
                    }
                    error = false;
                    BattleTarget bt = targets[i][k];
                    // A part that has fewer uses left (useNum_) than the action needs (GetUseNum)
                    // makes the cell unusable.
                    if (bt != null && bt.parts_ != null && bt.parts_.useNum_ < bt.GetUseNum())
                    {
                        bt.ng_ = error = true;
                    }
                    // Skill id 153 needs a main target whose fighter has a creature. It reads
                    // mainTarget_, which only the per-slot layout assigns here.
                    if (bt != null && bt.skill_ != null && bt.skill_.id_ == 153 && bt.mainTarget_.fighter_.creature_ == null)
                    {
                        //変身
                        bt.ng_ = error = true;
                    }
                    if (bt != null && bt.item_ != null && bt.item_.Check(256) && bt.mainTarget_.fighter_.creature_ == null)
                    {
                        //化身
                        bt.ng_ = error = true;
                    }
                }
            }
            if (error)
            {
                // Every failed case collapses into one cell built with a label meaning no target,
                // in place of the grid.
                BattleTarget t = new BattleTarget(unit, group, skill,parts, cactNo, item, Language.LT("ﾀｰｹﾞｯﾄなし"));
                targets = new BattleTarget[][] { new BattleTarget[] { t } };
            }
            return targets;
        }

        /// <summary>
        /// Flattens the grid in row-major order, keeping only non-null cells whose IsEnable holds.
        /// The cell disabled by kind 3 and the slots left empty are dropped here.
        /// </summary>
        public BattleTarget[] GetValidTargets(BattleTarget[][] targets)
        {
            Vector temp = new Vector();
            for (int y = 0; y < targets.Length; y++)
            {
                for (int x = 0; x < targets[y].Length; x++)
                {
                    BattleTarget t = targets[y][x];
                    if (t == null || !t.IsEnable())
                    {
                        continue;
                    }
                    temp.AddElement(t);
                }
            }
            BattleTarget[] tmp = new BattleTarget[temp.Size()];
            for (int i = 0; i < tmp.Length; i++)
            {
                tmp[i] = (BattleTarget)temp.ElementAt(i);
            }
            return tmp;
        }

        public bool OnEffectEvent(Effect.Event evt)
        {
            FormManager formManager = FormManager.GetInstance();
            FormBase form = formManager.GetForm(0);
            // Only the battle form receives effect events; otherwise the event is reported as
            // unhandled.
            if(form.GetId() == FormConst.FORMID_BATTLE)
            {
                BattleForm bForm = (BattleForm)form;
                return bForm.OnEffectEvent(evt);
            }
            return false;
        }

        public static bool CheckEnemyArea(int[][] enemies)
        {
            // Returns true when some area index 0 to 2 holds every listed enemy, that is, when
            // each enemy whose id is not -1 has IsArea true for it. For example, enemies that all
            // report area 1 fail at i=0 and succeed at i=1. A list whose ids are all -1 returns
            // true at i=0.
            AppData data = AppData.GetInstance();
            //ｴﾘｱ指定敵がいる場合はそのｴﾘｱ移動ではない
            for (int i = 0; i < 3; i++)
            {
                bool fail = true;
                for (int k = 0; k < enemies.Length; k++)
                {
                    if (enemies[k][0] == -1)
                    {
                        continue;
                    }
                    CreatureData cd = data.creatureData_[enemies[k][0]];
                    if (!cd.IsArea(i))
                    {
                        fail = false;
                        break;
                    }
                }
                if (fail)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddNewCharacter(Character chara)
        {
            // The new array is one slot longer, but never shorter than RESCOM_PHOTO_NUM. The
            // character always goes in the last slot and takes that index as its id. For example,
            // with 3 existing entries and a minimum of 10, the id is 9 and slots 3 to 8 stay null.
            int size = characters_.Length + 1;
            if (size < RESCOM_PHOTO_NUM)
            {
                size = RESCOM_PHOTO_NUM;
            }
            Character[] tmp = new Character[size];
            JSystem.Arraycopy(characters_, 0, tmp, 0, characters_.Length);
            chara.id_ = tmp.Length - 1;
            tmp[chara.id_] = chara;
            characters_ = tmp;
        }

		public Character GetLeader()
		{
			if (save_ == null)
			{
				return null;
			}
			// The leader is read from a fixed slot of characters_. This works only once a save is
			// loaded.
			return characters_[0x8];
		}

        public Character GetPupil()
        {
            // save_.ints[72] holds the index of the pupil in characters_, and -1 means there is
            // none.
            if (save_.ints[72] == -1)
            {
                return null;
            }
            if (save_.ints[72] >= characters_.Length)
            {
                // An index past the end of the array is reset to -1 in the save, so later calls
                // take the quick null path.
                save_.ints[72] = -1;
                return null;
            }
            return characters_[save_.ints[72]];
        }

        public game.Fighter GetFieldFighter(Character pilot)
		{
			FormManager manager = FormManager.GetInstance();
            FormBase formBase = manager.GetForm(0);
            // Field fighters exist only while the field or battle form is showing; fighters are matched to the
            // pilot by reference.
            if (formBase.GetId() != FormConst.FORMID_FIELD && formBase.GetId() != FormConst.FORMID_BATTLE)
			{
				return null;
			}
			if (field_ == null || field_.groups_ == null)
			{
				return null;
			}

			for (int i = 0; i < field_.allUnitList_.Size(); i++)
			{
				FieldUnit u = (FieldUnit)field_.allUnitList_.ElementAt(i);
                if (u == null || u.fighter_ == null || u.fighter_.pilot_ == null)
                {
                    continue;
                }
                if (u.fighter_.pilot_ == pilot)
                {
                    return u.fighter_;
                }
            }
			return null;
		}

        public void DrawEnergyGauge(Graphics g, int x, int y, int width, int num, int max, int sub, int anchor)
        {
            // The gauge is 5 pixels tall and width pixels wide, placed by the anchor, with an end
            // cap drawn at each side and a body strip and fill strip between them.
            int[] pos = Graphics.GetAnchorPosition(x, y, width, 5, anchor);
            x = pos[0];
            y = pos[1];
            num = Clamp(num, 0, max);
            int col = 0;
            if (max > 0)
            {
                // The fill length comes from Graph.Easing between 1 and width-2, driven by num-1
                // over max-1. An empty value forces it to 0, so no fill strip is drawn. When max
                // is 0 or less, col stays 0.
                col = Graph.Easing(1, width - 2, max - 1, num - 1, 0);
                if (num <= 0)
                {
                    col = 0;
                }
            }
            resCom_.DrawSeb(g, x, y, 0x38, 0);
            resCom_.DrawSeb(g, x + width - 1, y, 0x38, 0x2);
            if (width - 2 > 0)
            {
                DrawSeb(g, x + 1, y, resCom_.seb[56], resCom_.img, 1, 1000, 1000, width - 2, -1);
            }
            if (col > 0)
            {
                DrawSeb(g, x + 1, y + 1, resCom_.seb[56], resCom_.img, 3, 1000, 1000, col, -1);
            }
        }

        //編成をﾘｾｯﾄする
        public void ResetFormation()
        {
            ResetFormation(null, null, null, null);
        }

        //編成情報 for battle.
		public void ResetFormation(Character p1, Character p2, Character p3, Character p4)
		{
            // Fills the four battle slots in order. The no-argument overload passes nulls and so
            // clears every slot.
            battleTeam_[0] = p1;
            battleTeam_[1] = p2;
            battleTeam_[2] = p3;
            battleTeam_[3] = p4;
        }

        //新たな機体を追加する
        public void AddStockParts(Parts parts)
        {
            AddStockParts(parts, true);
        }

		public void AddStockParts(Parts parts, bool acquire)
        {
            // The part always joins the stock. With acquire false it is only added: no flags,
            // effect states, counts or events change.
            parts_.AddElement(parts);
            if (acquire)
            {
                if (parts.IsArms())
                {
                    // Separate save flags record that arms or parts have been obtained at least
                    // once.
                    save_.ints[35] = 1;
                }
                else if (parts.IsParts())
                {
                    save_.ints[36] = 1;
                }
                for (int i = 0; i < parts.specialEffects_.Size(); i++)
                {
                    int[] sp = (int[])parts.specialEffects_.ElementAt(i);
                    SpecialEffectData data = specialEffectData_[sp[0]];
                    // Every special effect on the part moves its shared SpecialEffectData to state
                    // 1.
                    data.ChangeState(1);
                }
            }
            if (acquire)
            {
                //機体取得時の入手数を増やす
                PartsData pd = parts.GetData();
                // The per-type obtained count is capped at 999.
                pd.haveCount_ = ClampMax(pd.haveCount_ + 1, 999);

                //強化機体取得時イベント
                if (parts.attribute_ == 1 && Check(4L) && !CheckAlreadyEvent(255))
                {
                    try
                    {
                        ExecEvent(255, parts.GetName());
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }

            // When updateStoreEnable_ is false the store refresh is skipped here and left to the
            // caller.
            if (updateStoreEnable_)
            {
                UpdateStore();
            }
        }

		public void SubStockParts(Parts parts)
		{
            parts_.RemoveElement(parts);
            if (updateStoreEnable_)
            {
                UpdateStore();
            }
        }

        //在庫があるアイテムの個数
        public long GetStockItem(int itemId)
        {
            long stock = 0;
            // Sums the stock of every quality entry for the item. Unlike GetItem, this overload
            // does no range or null check, so itemId must index a non-null row of itemTable_.
            for (int i = 0; i < itemTable_[itemId].Length; i++)
            {
                stock += itemTable_[itemId][i].GetStock();
            }
            return stock;
        }

		//在庫のあるアイテムの個数
		public long GetStockItem(int itemId, int quality)
		{
			// An unknown item id yields 0 and not an exception. The quality index is not
			// range-checked.
			game.Item item = GetItem(itemId, quality);
			if (item != null)
			{
				return item.GetStock();
			}
			return 0;
		}

		public void AddStockItem(int itemId, long stock)
		{
			// The overloads without a quality use quality 0. Unknown item ids are ignored without
			// any error.
			AddStockItem(itemId, 0, stock);
		}

		public void AddStockItem(int itemId, int quality, long stock)
		{
			game.Item item = GetItem(itemId, quality);
			if (item != null)
			{
				item.AddStock(stock);
			}
		}

		public void SubStockItem(int itemId, long stock)
		{
			SubStockItem(itemId, 0, stock);
		}

		public void SubStockItem(int itemId, int quality, long stock)
		{
			// Removal is an addition of the negated amount, so any lower bound comes from
			// Item.AddStock.
			AddStockItem(itemId, quality, -stock);
		}

		//ゲストキャラ設定
		public void SetGuestChara(int guestChara, bool reset = true)
		{
			// The guest is stored before any reset logic, so ResetPumpkinShop and the loop below
			// already see the new value.
			save_.ints[0x40] = guestChara;

            //イベント中の場合は、変化したゲストキャラに応じて内容を更新する
            if (reset)
			{
				//かぼちゃ
				if (guestChara == 4)
				{
					ResetPumpkinShop();
				}

				//クリスマス
				if (guestChara == 14)
				{
					// Picks 3 distinct indices from 0 to 7 with equal weights, each zeroed after
					// its draw, and stores them comma-separated in save_.strs[1], for example
					// "5,0,3".
					int[] famous = new int[8];
					Util.ArrayInit(famous, 100);
					save_.strs[1] = string.Empty;
					for (int f = 0; f < 3; f++)
					{
						int use = Util.RandomChoice(famous);
						if (save_.strs[1].Length() > 0)
						{
							save_.strs[1] += ",";
						}
						save_.strs[1] += string.Empty + use;
						famous[use] = 0;
					}
				}
				//スペシャルボーナスディ
				if (guestChara == 19)
				{
					//今日イベントの受付に行ったかどうか初期化
					if (save_.ints[136] == 1)
					{
						save_.ints[85] = 0;
					}
					save_.ints[136] = 0;
				}
			}

            // Runs whether or not reset is set: each item in table 9 whose medal relation has type
            // 3 and points at the new guest is marked found.
            foreach(ItemData item in itemDataTable_[9])
            {
                if(item.medalRelationData_ != null && item.medalRelationData_.type_ == 3 && item.medalRelationData_.GetChara().id_ == guestChara){
                    item.Find();
                }
            }
		}

		//索引取得
		public int GetItemIndex(int itemId, int quality)
		{
			// Only itemId is range-checked, so quality must be a valid index into that row. A
			// missing row or an out-of-range id gives -1.
			if (itemId < 0 || itemIndexTable_.Length <= itemId || itemIndexTable_[itemId] == null)
			{
				return -1;
			}
			return itemIndexTable_[itemId][quality];
		}

		public int GetItemIndex(game.Item item)
		{
			if (item == null)
			{
				return -1;
			}
			return GetItemIndex(item.GetItemId(), item.GetQuality());
		}


		//取得
		public game.Item GetItem(int itemId, int quality)
		{
			if (itemId < 0 || itemTable_.Length <= itemId || itemTable_[itemId] == null)
			{
				return null;
			}
			return itemTable_[itemId][quality];
		}

		//かぼちゃショップ在庫更新
		public void ResetPumpkinShop()
		{
			Util.Randomize((int)save_.ints[66]);
            save_.ints[66] = Util.Random(int.MaxValue);

			// Walks backwards so that removing an entry doesn't shift the entries still to visit.
			// Only entries whose opt_[1] is 1 survive.
			for (int i = shopGoods_.Size() - 1; i >= 0; i--)
			{
				DataPack goods = (DataPack)shopGoods_.ElementAt(i);
				int[] opt = goods.opt_;
				bool important = false;
				if (opt != null && 1 < opt.Length && opt[1] == 1)
				{
					important = true;
				}
				//重要品以外は除外
				if (!important)
				{
					shopGoods_.RemoveElementAt(i);
				}
			}

			int teamRank = save_.ints[24];
			int[] ratio = new int[2];
			// Targets come in hundredths, eased over 20 team ranks: 250 to 600 for items and 100
			// to 250 for parts.
			ratio[0] = Graph.Easing(250, 600, 20, teamRank, 0);
			ratio[1] = Graph.Easing(100, 250, 20, teamRank, 0);
			for (int i = 0; i < ratio.Length; i++)
			{
				// The whole part is a guaranteed count and the remainder is a percent chance of
				// one more. For example, 250 gives 2 draws, plus a third with a 50 percent chance.
				ratio[i] = ratio[i] / 100 +
					((Util.Random(100) < (ratio[i] % 100)) ? 1 : 0);
			}

			//アイテム1品は必ず抽選される
            if (Util.Random(2) == 0)
            {
                ItemData egg = RandomChoiceEgg(false, false, false);
                AddShopGoods(new DataPack(new game.Item(egg)), 1);
            }
            else
            {
                ItemData seed = RandomChoiceSeed(false, false);
                AddShopGoods(new DataPack(new game.Item(seed)), 1);
            }

            //ｱｲﾃﾑ&部品 ランダム抽選
            int[][] allRatios = new int[][] 
            { new int[itemData_.Length], new int[partsData_.Length]};

            // Highest GetValue(true) among items on pumpkin sale that are in state 1 and don't
            // pass Check(24), kept separately for category 2 and for all other categories.
            int maxItemUpper = 0;
            int maxPartsUpper = 0;
            for (int i = 0; i < itemData_.Length; i++)
            {
                ItemData data = itemData_[i];
                if (data == null || !data.isSalePumpkin_
                    || data.state_ != 1)
                {
                    continue;
                }
                if (data.Check(24))
                {
                    continue;
                }
                if (data.category_ == 2)
                {
                    if (maxItemUpper < data.GetValue(true))
                    {
                        maxItemUpper = data.GetValue(true);
                    }
                }
                else
                {
                    if (maxPartsUpper < data.GetValue(true))
                    {
                        maxPartsUpper = data.GetValue(true);
                    }
                }
            }

            //アイテム用
            for (int i = 0; i < itemData_.Length; i++)
            {
                ItemData data = itemData_[i];
                if(data != null && data.isSalePumpkin_
                    && data.state_ == 1)
                {
                    //高価なほど出にくい
                    int scale;
                    if (data.category_ == 2)
                    {
                        scale = maxItemUpper - data.GetValue(true);
                    }
                    else
                    {
                        scale = maxPartsUpper - data.GetValue(true);
                    }
                    allRatios[0][i] = 100;
                    // Each step of value below the category maximum keeps 90 percent of the
                    // weight, with integer truncation. For example, scale 2 gives 100, then 90,
                    // then 81. The most valuable items keep the full weight of 100.
                    for (int k = 0; k < scale; k++)
                    {
                        allRatios[0][i] = allRatios[0][i] * 90 / 100;
                    }
                }
            }
            //部品用
            for (int i = 0; i < partsCategoryData_.Length; i++)
            {
                // Parts use a separate maximum per part category, counting only parts that can be
                // acquired.
                int max = 0;
                for (int k = 0; k < partsData_.Length; k++)
                {
                    PartsData data = partsData_[k];
                    if (data != null && data.category_ == i && data.isSalePumpkin_
                        && data.state_ == 1 && data.CheckAcquirePossible())
                    {
                        if (max < data.GetValue())
                        {
                            max = data.GetValue();
                        }
                    }
                }
                for (int k = 0; k < partsData_.Length; k++)
                {
                    PartsData data = partsData_[k];
                    if (data != null && data.category_ == i && data.isSalePumpkin_
                        && data.state_ == 1 && data.CheckAcquirePossible())
                    {
                        //高価なほど出にくい
                        int scale = max - data.GetValue();
                        allRatios[1][k] = 100;
                        for (int m = 0; m < scale; m++)
                        {
                            // Parts lose weight faster: 75 percent per step, so scale 3 gives 100,
                            // 75, 56 and 42.
                            allRatios[1][k] = allRatios[1][k] * 75 / 100;
                        }
                    }
                }
            }
            //指定数値になるまで抽選する
            for (int i = 0; i < ratio.Length; i++)
            {
                while (ratio[i] > 0)
                {
                    int ra = Util.RandomChoice(allRatios[i]);
                    // A -1 draw, which the code treats as nothing left to pick, ends the draws for
                    // that list even if ratio is still positive.
                    if (ra == -1)
                    {
                        break;
                    }
                    if (i == 0)
                    {
                        int quantity = 1;
                        int scale = 0;
                        if (itemData_[ra].category_ == 2)
                        {
                            scale = maxItemUpper - itemData_[ra].GetValue(true);
                        }
                        else
                        {
                            scale = maxPartsUpper - itemData_[ra].GetValue(true);
                        }
                        // Cheaper items can come in larger stacks: scale 0 allows 1, scale 1
                        // allows 2 and anything more allows 3. Rare items are forced back to 1.
                        // The stack size is then uniform between 1 and that cap.
                        if (scale <= 0)
                        {
                            quantity = 1;
                        }
                        else if (scale <= 1)
                        {
                            quantity = 2;
                        }
                        else
                        {
                            quantity = 3;
                        }
                        if (itemData_[ra].rare_ > 0)
                        {
                            quantity = 1;
                        }
                        int count = 1 + Util.Random(quantity);
                        for (int q = 0; q < count; q++)
                        {
                            game.Item item = new game.Item(itemData_[ra]);
                            item.SetRandomQuality(0);
                            // Each copy gets its own random quality. AddShopGoods merges copies
                            // that share an id and quality into one entry.
                            AddShopGoods(new DataPack(item), 1);
                        }
                    }
                    else
                    {
                        Parts parts = new Parts();
                        parts.Init(partsData_[ra]);
                        parts.SetRandomAttribute(-1, 80);
                        parts.SetRandomQuality();
                        AddShopGoods(new DataPack(parts), 1);
                    }
                    // Zeroing the weight keeps the same item or part from being drawn twice in one
                    // reset.
                    allRatios[i][ra] = 0;
                    ratio[i]--;
                }
            }
			Util.Randomize(JSystem.CurrentTimeMillis());
		}

		public void AddShopGoods(DataPack goods)
		{
			AddShopGoods(goods, 1);
		}

		public void AddShopGoods(DataPack goods, int num)
		{
			AddShopGoods(goods, num, false);
		}

		public void AddShopGoods(DataPack goods, int num, bool important)
		{
			//卵は複数扱いできないので掛け合わせは出来ない
			if (goods.type_ == DataPack.TYPE.EGG)
			{
				// Eggs can't be stacked, so their count is forced to 1 and they never merge.
				num = 1;
			}
			//アイテムは掛け合わせを許可する
			if (goods.type_ == DataPack.TYPE.ITEM)
			{
				for (int i = 0; i < shopGoods_.Size(); i++)
				{
					DataPack tmp = (DataPack)shopGoods_.ElementAt(i);
					if (tmp.type_ != DataPack.TYPE.ITEM)
					{
						continue;
					}
					game.Item item1 = goods.GetItem();
					game.Item item2 = tmp.GetItem();
					if (item1.GetItemId() == item2.GetItemId() && item1.GetQuality() == item2.GetQuality())
					{
						// Merging raises the count of the existing entry, and the important flag
						// can only be set here, never cleared.
						tmp.opt_[0] += num;
						if (important)
						{
							tmp.opt_[1] = 1;
						}
						return;
					}
				}
			}
			// A new entry stores [num, important] in opt_ and is added as a new DataPack built
			// from goods.
			goods.SetOption(num, important ? 1 : 0);
			shopGoods_.AddElement(new DataPack(goods));
		}

		public void DelShopGoods(DataPack goods)
		{
			DelShopGoods(goods, 1);
		}

		public void DelShopGoods(DataPack goods, int num)
		{
			for (int i = 0; i < shopGoods_.Size(); i++)
			{
				DataPack tmp = (DataPack)shopGoods_.ElementAt(i);
				// Matches entries by reference to the same data_, not by id or quality.
				if (tmp.data_ != goods.data_)
				{
					continue;
				}
				tmp.opt_[0] -= num;
				// An entry whose count drops to zero or below is removed, and the search stops
				// there.
				if (tmp.opt_[0] <= 0)
				{
					shopGoods_.RemoveElementAt(i);
					break;
				}
			}
		}

        public int GetNextRankPoint()
        {
			// Returns -1 at the maximum rank. Below it, the cost is 10 plus 5 per rank, so rank 4
			// needs 30.
			if (save_.ints[24] >= GetTeamRankMax())
			{
				return -1;
			}
            return 10 + (save_.ints[24] * 5);
        }

        public int GetTeamRankMax()
        {
            return 999;
        }

        public void AddRankPoint(int value)
        {
            // Points always accumulate in save_.ints[41]. Only a positive gain also stores the
            // amount in save_.ints[42] and sets save_.ints[43] to 1.
            save_.ints[41] += value;
            if (value > 0)
            {
                save_.ints[42] = value;
                save_.ints[43] = 1;
            }
        }

		public Character[] GetMercenaries()
		{
            Vector temp = new Vector();
            for (int i = 0; i < members_.Size(); i++)
            {
                Character c = (Character)members_.ElementAt(i);
                // Unlike GetMercenaryNum, this loop has no null check, so members_ must hold no
                // null entries.
                if (c.IsMercenary())
                {
                    temp.AddElement(c);
                }
            }
            Character[] tmp = new Character[temp.Size()];
            for (int i = 0; i < tmp.Length; i++)
            {
                tmp[i] = (Character)temp.ElementAt(i);
            }
            return tmp;
		}

		public int GetMercenaryNum()
		{
			int num = 0;
			for (int i = 0; i < members_.Size(); i++)
			{
				Character chara = (Character)members_.ElementAt(i);
				if (chara == null)
				{
					continue;
				}
				if (chara.IsMercenary())
				{
					num++;
				}
			}
			return num;
		}

		public int GetMercenaryMax()
		{
		    return 3;
		}

		public int GetAirplaneMax()
		{
			return hangar_.GetFloorNum(1, true);
		}



		//================================
		//カレンダーボーナス効果算出のラッパー
		//================================

		//購入費
		public int GetRevisePriceRatio()
		{
			// The calendar ratios below are percentages where 100 means no change. This one
			// returns 70 when bonus 1 is active.
			if (CheckCalendarBonus(1))
			{
				return 70;
			}
			return 100;
		}

		//購入まわり
		public int GetRevisePurchaseRatio()
		{
			if (CheckCalendarBonus(0))
			{
				return 200;
			}
			return 100;
		}

		//スタミナ獲得量
		public int GetReviseStaminaRatio()
		{
			// Returns 50, not a raised value, when bonus 2 is active.
			if (CheckCalendarBonus(2))
			{
				return 50;
			}
			return 100;
		}

		//経験値獲得量
		public int GetReviseExpRatio()
		{
			if (CheckCalendarBonus(3))
			{
				return 200;
			}
			return 100;
		}

		//お宝獲得倍率
		public int GetReviseMoneyRatio()
		{
			if (CheckCalendarBonus(5))
			{
				return 200;
			}
			return 100;
		}

		//ドロップアイテム確率倍率
		public int GetReviseDropRatio()
		{
			if (CheckCalendarBonus(4))
			{
				return 200;
			}
			return 100;
		}

		//スキル習得ポイント量
		public int GetReviseSkillPointRatio()
		{
			// Returns 80 when bonus 6 is active.
			if (CheckCalendarBonus(6))
			{
				return 80;
			}
			return 100;
		}


		//################################
		//システム用
		//################################

		public void DrawTurn(Graphics g, int x, int y)
		{
			int turn = field_.GetTurn();
			int timeLimit = field_.GetTimeLimit();
			resField_.DrawSeb(g, x + 24, y + 3, 39);
			int x1 = x + 22;
			int y1 = y + 3;
			// Digits are stacked vertically 14 pixels apart, and the visible window is the 16
			// pixels from sy to ey.
			int lineCnt = 14;//ﾀｰﾝ数文字画像の行数
			int frameSpeckNum = 7;//ｸﾞﾘｯﾄﾞ移動を行うフレーム数
			int sy = y + 1;
			int ey = sy + 16;
			// The rolling animation runs for the first 7 frames after the turn number changes.
			// Afterwards, the else branch draws the settled counter.
			if (field_.turnChangeFrame_ < frameSpeckNum && field_.lastTurn_ != turn)
			{
				int tmp = turn - field_.lastTurn_;
				if (tmp > 0)
				{
					tmp = 1;
				}
				else
				{
					tmp = -1;
				}
				int ratio = field_.turnChangeFrame_ + 1;
				// The roll offset eases from the full distance between the old and new turns,
				// minus the old fractional offset, toward -1 over the animation frames. On the
				// last frame it snaps to the settled fractional offset.
				int d = Graph.Easing((turn - field_.lastTurn_) * lineCnt - (field_.lastTurnDecimal_ / 25 + field_.lastTurnDecimal_ / 75), -1, frameSpeckNum - 1, ratio, -60);
				if (ratio >= frameSpeckNum)
				{
					// The fractional offset is turnDecimal_/25 plus turnDecimal_/75, so a
					// turnDecimal_ of 75 shifts the digits up 3 + 1 = 4 pixels.
					d = -(field_.turnDecimal_ / 25 + field_.turnDecimal_ / 75);
				}
				y1 += d;

				// Draws every number from the new turn back to the old one, each a line further
				// along in the direction of the roll.
				for (int i = turn; i != field_.lastTurn_ - tmp; i -= tmp, y1 -= tmp * lineCnt)
				{
					//1～
					string tx1 = string.Empty + i;
					// Turns within the time limit use one digit sprite set and turns past it use
					// another.
					int use1 = (i <= timeLimit) ? 0x92 : 0x1f;
					int[] rect1 = resCom_.seb[use1].GetSprite(0, 0);//0が数値指定
					int resizeUp = 0;
					int resizeDown = 0;
					// Clipping: resizeUp trims rows above sy and moves the source rectangle down,
					// and resizeDown shrinks the height for rows past ey. A number that is fully
					// clipped is skipped.
					if (y1 < sy)
					{
						resizeUp = sy - y1;
						resizeDown -= resizeUp;
					}
					if (y1 + rect1[5] > ey)
					{
						resizeDown -= y1 + rect1[5] - ey;
					}
					if (resizeDown + rect1[5] <= 0 || resizeDown > 0)
					{
						continue;
					}
					int cx1 = x1 - rect1[4];
					for (int k = tx1.Length - 1; k >= 0; k--)
					{
						// Subtracting 48, the character code of '0', turns each digit character
						// into its sprite frame. Digits are drawn right to left, from the
						// rightmost position leftwards.
						rect1 = resCom_.seb[use1].GetSprite(tx1[k] - 48, 0);
						g.DrawImage(resCom_.img[rect1[1]],
							cx1, y1 + resizeUp, rect1[2], rect1[3] + resizeUp, rect1[4], rect1[5] + resizeDown);
						cx1 -= rect1[4];
					}
				}
			}
			else
			{
				//移動の最中でない場合は通常表示
				for (int i = -1; i <= 1; i++)
				{
					// At rest, the previous, current and next turns are drawn. Turns of 0 or less,
					// and those past one beyond the limit, are skipped.
					int use = turn + i;
					if (use <= 0 || timeLimit + 1 < use)
					{
						continue;
					}
					int d = field_.turnDecimal_ / 25 + field_.turnDecimal_ / 75;
					//1～
					string tx = string.Empty + use;
					int use1 = (use <= timeLimit) ? 0x92 : 0x1f;

					int[] rect1 = resCom_.seb[use1].GetSprite(0, 0);//0が数値
					int resizeUp = 0;
					int resizeDown = 0;
					int wy = y1 + i * lineCnt - d;
					if (wy < sy)
					{
						resizeUp = sy - wy;
						resizeDown -= resizeUp;
					}
					if (wy + rect1[5] > ey)
					{
						resizeDown -= wy + rect1[5] - ey;
					}
					if (resizeDown + rect1[5] <= 0 || resizeDown > 0)
					{
						continue;
					}
					int cx = x1 - rect1[4];
					for (int k = tx.Length - 1; k >= 0; k--)
					{
						rect1 = resCom_.seb[use1].GetSprite(tx[k] - 48, 0);
						g.DrawImage(resCom_.img[rect1[1]],
							cx, wy + resizeUp, rect1[2], rect1[3] + resizeUp, rect1[4], rect1[5] + resizeDown);
						cx -= rect1[4];
					}
				}
			}
			resCom_.DrawSeb(g, x + 25, y + 8, 147, 10);
			DrawNumImage(g, 147, timeLimit, x + 40, y + 8, 0, 4);//制限時間ターン数も表示

			int rem = timeLimit - field_.turn_;
			// The remaining-turns warning shows for 1 to 3 turns left, during the first 50 frames
			// after a turn change, from frame 5 on. Its sprite frame is rem-1.
			if (field_.turnChangeFrame_ < 50 && 1 <= rem && rem <= 3)
			{
				int t = field_.turnChangeFrame_ - 5;
				if (t >= 0)
				{
					int sy1 = y + 10;
					if (field_.turnChangeFrame_ < 40)
					{
						// Before frame 40 the warning bobs up 1 pixel every other 5 frames. For
						// example, frame 15 gives t=10, then 5/5 = 1, and 1 % 2 = 1, so it is
						// raised.
						sy1 -= ClampMin(t - 5, 0) / 5 % 2;
					}
					resField_.DrawSeb(g, x + 36 + ClampMax(t - 1, 0), sy1, 41, rem - 1);
				}
			}
			// The frame counter advances only here, capped at 100, so the animation timing above
			// depends on one DrawTurn call per frame.
			field_.turnChangeFrame_ = ClampMax(field_.turnChangeFrame_ + 1, 100);
		}

		public void AddRoomObjectEmphasis(RoomObject obj)
		{
			// Forwards the object's scene, type and data to the three-argument overload.
			AddRoomObjectEmphasis(obj.scene_, obj.type_, obj.data_);
		}
	}
}
