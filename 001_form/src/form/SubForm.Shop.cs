/*
 * Runs SubForm's shop buying and selling, the lab menu check, the hangar floor editor grid,
 * confetti, the minimap and the touch-value plumbing, all on the shared AppData instance apdat_
 * and the form's list, selection and page fields. A purchase goes through ShopBuyGoods, which
 * prices the goods with GetPrice, charges money or medals, adds stock and then trims the shop
 * lists through aryList_, select_ and ScrollUpdate; ShopPurchaseGoods runs the reverse for
 * selling. DataSort orders a Vector of DataPacks by a computed key. CreateConfetti fills ary1_ and
 * UpdateConfetti advances it each frame. qlist1_ is shared state whose meaning depends on the
 * form: UpdateLaboMenu fills it with [category, available] rows that touch keys 0x130000 and
 * 0x140000 read and write, while DrawMiniMap builds it as a per-tile reveal table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using main;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.graph;
using bririlin.unity.util;
using UnityEngine;
using surface;
using game;
using game.field;
using game.room;
using data;
using java.util;
using Graphics = bririlin.unity.ui.Graphics;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Buys one unit of goods and returns a DataPack wrapping the bought object, or null when
        /// goods.type_ is none of 10, 1, 0, 4, 2 or 5. The price is read through GetPrice before
        /// anything changes, so RaisePrice and the medal cost raise later in the method only affect
        /// the next purchase. free skips the money charge only; medal costs, stock changes and the
        /// shop list bookkeeping still happen.
        /// </summary>
        public DataPack ShopBuyGoods(DataPack goods, bool free = false)
        {
            var result = (DataPack)null;
            var price = this.GetPrice(goods);
            if (goods.type_ == 10 || goods.type_ == 1)
            {
                var item = goods.GetItem();
                var itemData = goods.GetItemData(true);
                // When the pack yields no Item, a new one is built from itemData so the stock
                // change and the returned pack have an object to work on.
                if (item == null)
                {
                    item = new Item(itemData);
                }
                // Category 9 goods are paid in medals: a counter category is chosen, the cost is
                // counted and taken through SubMedal, and the item's script runs at once; unlike
                // the money branch no stock is added. Later checks override earlier ones: in group
                // 2 a Money or Point type from the script replaces GoldTool for id 490, and id 450
                // forces Stamina whatever the group.
                if (itemData.category_ == 9)
                {
                    var cost = itemData.GetMedalCost();
                    var counterType = Counter.Type.Item;
                    if (itemData.medalshopGroup_ == 3)
                    {
                        counterType = Counter.Type.Building;
                    }
                    if (itemData.medalshopGroup_ == 2)
                    {
                        if (itemData.id_ == 490)
                        {
                            counterType = Counter.Type.GoldTool;
                        }
                        // Only the first script entry is inspected; when its opcode is 38 its
                        // argument is unpacked into a DataPack and the category of the item it
                        // names picks the counter type. A null unpack or null item data leaves the
                        // current type.
                        if (itemData.execsScript_.Length > 0 && itemData.execsScript_[0][0] == 38)
                        {
                            var itemPack = apdat_.UnpackElements(itemData.execsScript_[0][1]);
                            var justItemData = itemPack == null ? null : itemPack.GetItemData(true);
                            if (justItemData != null)
                            {
                                if (justItemData.category_ == 5)
                                {
                                    counterType = Counter.Type.Money;
                                }
                                if (justItemData.category_ == 3)
                                {
                                    counterType = Counter.Type.Point;
                                }
                            }
                        }
                    }
                    if (itemData.id_ == 450)
                    {
                        counterType = Counter.Type.Stamina;
                    }
                    Counter.CountUp(counterType, cost, itemData);
                    this.apdat_.SubMedal(cost);
                    // Any exception from the script is swallowed, so the medals stay spent and the
                    // purchase counters below still advance.
                    try
                    {
                        this.apdat_.ExecuteScript(itemData.execsScript_, true, null, null, 0);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Money is charged at the GetPrice value through SubMoney with argument 6
                    // unless free is set, and one unit is added to the item's stock either way.
                    if (free == false)
                    {
                        apdat_.SubMoney(price, 6);
                    }
                    item.AddStock(1L);
                }
                // These counters move on every item purchase, medal or money: buyContinues_ feeds
                // the raise check below and buyNum_ is used for the remaining medal shop limit
                // when a follow-up item is swapped in.
                itemData.buyContinues_++;
                itemData.buyNum_++;
                itemData.lastBuyTime_ = AppData.GetTimeMillis();
                // Medal cost raise, applied once buyContinues_ reaches medalshopRaiseBuyNum_ (-1
                // turns it off). A permanent raise adds a step from the base cost: base 300 with
                // revise 100 gives 300*50*100/100/100 = 150 per purchase. Otherwise the current
                // cost is multiplied: 300 with revise 100 becomes 300*200*100/10000 = 600. Both
                // the step and the new cost go through ClampMin with 1.
                if (itemData.category_ == 9 && itemData.medalshopRaiseBuyNum_ != -1 && itemData.medalshopRaiseBuyNum_ <= itemData.buyContinues_)
                {
                    if (itemData.medalshopRaisePermanence_)
                    {
                        itemData.medalCost_ += AppData.ClampMin(itemData.medalshopBaseCost_ * 50 * itemData.medalshopRaiseRevise_ / 100 / 100, 1);
                    }
                    else
                    {
                        itemData.medalCost_ = AppData.ClampMin(itemData.medalCost_ * 200 * itemData.medalshopRaiseRevise_ / 100 / 100, 1);
                    }
                }
                // RaisePrice runs for every item purchase, medal items included.
                itemData.RaisePrice();
                result = new DataPack(item);
            }
            else if (goods.type_ == 0 || goods.type_ == 4)
            {
                // Type 0 packs carry existing Parts; for type 4 packs, or type 0 packs whose
                // GetParts is null, a new Parts is initialised from GetPartsData.
                var parts = goods.type_ == 0 ? goods.GetParts() : null;
                if (parts == null)
                {
                    var partsData = goods.GetPartsData();
                    parts = new Parts();
                    parts.Init(partsData);
                }
                if (free == false)
                {
                    apdat_.SubMoney(price, 6);
                }
                this.apdat_.AddStockParts(parts);
                result = new DataPack(parts);
            }
            else if (goods.type_ == 2 || goods.type_ == 5)
            {
                // A new Airplane is built from the plane data on every purchase. Money is taken
                // before the hangar check, and the plane is registered and added through
                // AddAirplane only when apdat_.Check(0x800000L) passes; the returned pack wraps
                // the plane in both cases.
                var planeData = goods.GetPlaneData(true);
                var plane = new Airplane(planeData);
                if (free == false)
                {
                    apdat_.SubMoney(price, 6);
                }
                if (this.apdat_.Check(0x800000L))
                {
                    plane.Regist();
                    apdat_.AddAirplane(plane);
                }
                result = new DataPack(plane);
            }

            // Town shops keep per-town counters keyed by opt_[1]: the bought count rises and the
            // remaining sales count drops, clamped at 0 by ClampMin.
            if (this.type_ == TYPE_TOWN_SHOP)
            {
                var saleItemId = goods.opt_[1];
                this.town_.buyItemNum_[saleItemId]++;
                this.town_.salesNum_[saleItemId] = AppData.ClampMin(this.town_.salesNum_[saleItemId] - 1, 0);
            }
            // opt_[0] is the remaining quantity and -1 means unlimited. For type 10 packs the
            // item's stock_ is kept equal to it, so the shown stock matches the count left.
            if (goods.opt_[0] != -1)
            {
                goods.opt_[0]--;
                if (goods.type_ == 10)
                {
                    goods.GetItem().stock_ = goods.opt_[0];
                }

                // When the last unit is gone, medal shops swap the entry for a follow-up item,
                // every shop but the town shop drops it from its page lists, and the pumpkin shop
                // also deletes it from apdat_'s stored goods. Town shops keep the sold-out entry
                // in the list.
                if (goods.opt_[0] <= 0)
                {
                    if (type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2)
                    {
                        // The follow-up comes from the first script entry with opcode 21, whose
                        // argument indexes apdat_.itemData_. Its cost resets to
                        // medalshopBaseCost_, its remaining count becomes medalshopMax_ minus
                        // buyNum_ (or -1 when medalshopMax_ is -1), and it takes the same slot on
                        // the current page. Without an opcode 21 entry nothing is swapped.
                        var idx = this.aryList_[this.page_].IndexOf(goods);
                        var script = goods.GetItemData().execsScript_;
                        for (var k = 0; k < script.Length; k++)
                        {
                            if (script[k][0] == 21)
                            {
                                var itemData = this.apdat_.itemData_[script[k][1]];
                                itemData.medalCost_ = itemData.medalshopBaseCost_;
                                var pack = new DataPack(itemData);
                                var max = -1;
                                if (itemData.medalshopMax_ != -1)
                                {
                                    max = itemData.medalshopMax_ - itemData.buyNum_;
                                }
                                pack.SetOption(max);
                                this.aryList_[this.page_].SetElementAt(pack, idx);
                                break;
                            }
                        }
                    }
                    // After a swap the current page slot holds the new pack, so the removal here
                    // only touches lists that still contain the old goods.
                    if (this.type_ != TYPE_TOWN_SHOP)
                    {
                        for (var i = 0; i < this.aryList_.Length; i++)
                        {
                            this.aryList_[i].RemoveElement(goods);
                        }
                        // select_ is clamped between 0 and the new list size, and the scroll range
                        // is rebuilt for SHOW_MEDALSHOP_H visible rows in medal shops and 5 rows
                        // elsewhere.
                        this.select_ = AppData.ClampMin(AppData.ClampMax(this.select_, this.aryList_[this.page_].Size()), 0);
                        if (this.type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2)
                        {
                            ScrollUpdate(this.aryList_[page_].Size(), this.SHOW_MEDALSHOP_H);
                        }
                        else
                        {
                            ScrollUpdate(this.aryList_[page_].Size(), 5);
                        }
                    }
                    if (type_ == TYPE_PUMPKIN_SHOP)
                    {
                        apdat_.DelShopGoods(goods);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Sells one unit of goods back: GetPrice supplies the amount, which in the pawn shop is
        /// the purchase price, and AddMoney with argument 6 credits it. Only types 10, 0 and 2,
        /// which carry live objects, change money and stock; other types still go through the
        /// quantity bookkeeping below.
        /// </summary>
        public void ShopPurchaseGoods(DataPack goods)
        {
            var price = GetPrice(goods);
            if (goods.type_ == 10)
            {
                var item = goods.GetItem();
                apdat_.AddMoney(price, 6);
                item.AddStock(-1L);
            }
            else if (goods.type_ == 0)
            {
                var parts = goods.GetParts();
                apdat_.AddMoney(price, 6);
                apdat_.SubStockParts(parts);
            }
            else if (goods.type_ == 2)
            {
                // The sold plane is put in state 2 through ChangeState, then removed from
                // trunkAirplanes_ if it is there and through RemoveAirplane otherwise.
                var plane = goods.GetPlane();
                apdat_.AddMoney(price, 6);
                plane.ChangeState(2);
                if (apdat_.trunkAirplanes_.Contains(plane))
                {
                    apdat_.trunkAirplanes_.Remove(plane);
                }
                else
                {
                    apdat_.RemoveAirplane(plane);
                }
            }

            // Same remaining-quantity rule as in ShopBuyGoods, but here a sold-out entry is always
            // removed from every page and the scroll is rebuilt for 5 visible rows.
            if (goods.opt_[0] != -1)
            {
                goods.opt_[0]--;
                if (goods.type_ == 10)
                {
                    goods.GetItem().stock_ = goods.opt_[0];
                }

                if (goods.opt_[0] <= 0)
                {
                    for (var i = 0; i < this.aryList_.Length; i++)
                    {
                        this.aryList_[i].RemoveElement(goods);
                    }
                    this.select_ = AppData.ClampMin(AppData.ClampMax(this.select_, this.aryList_[this.page_].Size()), 0);
                    ScrollUpdate(this.aryList_[this.page_].Size(), 5);
                }
            }
        }
        /// <summary>
        /// Builds a fresh two-column grid of hangar floors for the floor editor. Existing
        /// HangarFloor objects are copied by reference. When expansion is allowed, one new floor,
        /// set up with Init(-1) and its xi_/yi_ set to its cell, goes into the first empty cell of
        /// the top row; it is not added to hangar.floors_ here. Example: three full rows with
        /// expansion allowed give four rows and the new floor at [3][0]; if only [2][0] of the top
        /// row is filled, the new floor goes to [2][1] and there stay three rows.
        /// </summary>
        public HangarFloor[][] GetFloorEditTable()
        {
            var hangar = this.apdat_.hangar_;
            // Expansion is allowed below GetExpandFloorMax when the Check flag passes, or whenever
            // item 126 is in stock, which overrides both conditions.
            var canExpandFloor = hangar.expandFloorNum_ < hangar.GetExpandFloorMax() && this.apdat_.Check(2147483648L);
            if (this.apdat_.itemData_[126].GetStock() > 0L)
            {
                canExpandFloor = true;
            }
            var totalFloor = hangar.floors_.Length;
            var upstair = hangar.floors_[hangar.floors_.Length - 1];
            // A row is added only when both cells of the current top row are filled; otherwise the
            // spare cell in that row is used.
            if (canExpandFloor && upstair[0] != null && upstair[1] != null)
            {
                totalFloor++;
            }
            var floorEditTable = JTool.MakeArray<HangarFloor[][]>(totalFloor, 2);
            for (var i = 0; i < hangar.floors_.Length; i++)
            {
                floorEditTable[i][0] = hangar.floors_[i][0];
                floorEditTable[i][1] = hangar.floors_[i][1];
            }
            if (canExpandFloor)
            {
                upstair = floorEditTable[floorEditTable.Length - 1];
                for (var j = 0; j < upstair.Length; j++)
                {
                    if (upstair[j] == null)
                    {
                        upstair[j] = new HangarFloor(hangar);
                        upstair[j].Init(-1);
                        upstair[j].xi_ = j;
                        upstair[j].yi_ = floorEditTable.Length - 1;
                        break;
                    }
                }
            }
            return floorEditTable;
        }
        /// <summary>
        /// Recomputes the availability column of each qlist1_ row, whose [0] is a menu category and
        /// whose [1] is written as 1 or 0. Categories without a rule here keep the initial true and
        /// come out as 1, as does category 4.
        /// </summary>
        public void UpdateLaboMenu()
        {
            for (var i = 0; i < this.qlist1_.Length; i++)
            {
                var available = true;
                var category = this.qlist1_[i][0];
                // Category 2 needs at least one non-null item with nonzero stock for which
                // IsAnalyze is true.
                if (category == 2)
                {
                    available = false;
                    for (var j = 0; j < this.apdat_.items_.Length; j++)
                    {
                        var item = this.apdat_.items_[j];
                        if (item == null || item.GetStock() == 0L || !item.IsAnalyze())
                        {
                            continue;
                        }
                        available = true;
                        break;
                    }
                }
                else if (category == 0)
                {
                    available = this.apdat_.airplanes_.Size() > 0;
                }
                else if (category == 1)
                {
                    // Category 1 is available when stock parts exist or any owned plane has a
                    // non-null entry in parts_[0]; both loops stop as soon as one is found.
                    available = this.apdat_.parts_.Size() > 0;
                    for (var j = 0; j < this.apdat_.airplanes_.Size() && !available; j++)
                    {
                        var plane = (Airplane)this.apdat_.airplanes_.ElementAt(j);
                        for (var k = 0; k < plane.parts_[0].Length && !available; k++)
                        {
                            if (plane.parts_[0][k] != null)
                            {
                                available = true;
                            }
                        }
                    }
                }
                else if (category == 5)
                {
                    available = this.apdat_.pupilList_.Size() > 0;
                }
                else if (category == 4)
                {
                    available = true;
                }
                this.qlist1_[i][1] = available ? 1 : 0;
            }
        }
        /// <summary>
        /// Returns the price of goods under the current form type. The pawn shop uses
        /// GetPurchasePrice of the live object; elsewhere the live object's GetPrice is used, or
        /// the data's GetPrice when the pack holds only data (types 1, 5 and 4). Town shops then
        /// scale by the percentage in town_.items_[opt_[1]][6], and every result is rounded down to
        /// a multiple of 50: 1000 at 120 gives 1200, and 1234 becomes 1200. Types not handled give
        /// 0.
        /// </summary>
        public long GetPrice(DataPack goods)
        {
            var price = 0L;
            if (goods.type_ == 10 || goods.type_ == 1)
            {
                Item item = goods.type_ == 10 ? goods.GetItem() : null;
                ItemData itemData = goods.GetItemData(true);
                if (type_ == TYPE_PAWN_SHOP)
                {
                    price = item.GetPurchasePrice();
                }
                else
                {
                    price = (item != null) ? item.GetPrice() : itemData.GetPrice();
                }
            }
            else if (goods.type_ == 2 || goods.type_ == 5)
            {
                Airplane plane = goods.type_ == 2 ? goods.GetPlane() : null;
                AirplaneData planeData = goods.GetPlaneData(true);
                if (type_ == TYPE_PAWN_SHOP)
                {
                    price = plane.GetPurchasePrice();
                }
                else
                {
                    price = (plane != null) ? plane.GetPrice() : planeData.GetPrice();
                }
            }
            else if (goods.type_ == 0 || goods.type_ == 4)
            {
                Parts parts = goods.type_ == 0 ? goods.GetParts() : null;
                PartsData partsData = goods.GetPartsData(true);
                if (type_ == TYPE_PAWN_SHOP)
                {
                    price = parts.GetPurchasePrice();
                }
                else
                {
                    price = ((parts != null) ? parts.GetPrice() : partsData.GetPrice());
                }
            }
            if (type_ == TYPE_TOWN_SHOP)
            {
                price = price * this.town_.items_[goods.opt_[1]][6] / 100L;
            }
            price = price / 50L * 50L;
            return price;
        }
        /// <summary>
        /// Sorts a Vector of DataPacks in place by ascending key. Planes sit in the 100 million
        /// band, parts in the 200 million band and items in the 300 million band, so planes come
        /// first, then parts, then items; null, type -1 and type 7 entries get the lowest int value
        /// and sort ahead of all. Data marked new_ loses a billion, which moves it ahead of the
        /// entries that are not new.
        /// </summary>
        public void DataSort(Vector ary)
        {
            var keys = new long[ary.Size()];
            for (var i = 0; i < ary.Size(); i++)
            {
                var dataPack = (DataPack)ary.ElementAt(i);
                if (dataPack == null || dataPack.type_ == -1 || dataPack.type_ == 7)
                {
                    keys[i] = -2147483648L;
                }
                else
                {
                    // Item key is 300000000 + category*1000000 - sort*10000 - value*10, with a
                    // value of -1 read as 20. Example: category 2, sort 3, value 5 gives 300000000
                    // + 2000000 - 30000 - 50 = 301969950. Within a category a larger sort_ or
                    // value comes earlier, and for type 10 packs the item's quality is added as a
                    // small tie-breaker.
                    if (dataPack.type_ == 10 || dataPack.type_ == 1)
                    {
                        var itemData = dataPack.GetItemData(true);
                        var value = itemData.GetValue(false);
                        if (value == -1)
                        {
                            value = 20;
                        }
                        keys[i] = 300000000L + (long)(itemData.category_ * 1000000) - (long)(itemData.sort_ * 10000) - (long)(value * 10);
                        if (itemData.new_)
                        {
                            keys[i] -= 1000000000L;
                        }
                        if (dataPack.type_ == 10)
                        {
                            keys[i] += (long)dataPack.GetItem().GetQuality();
                        }
                    }
                    else if (dataPack.type_ == 0 || dataPack.type_ == 4)
                    {
                        // Parts keys, like the plane keys below, put the category or plane type in
                        // the millions and subtract price/100, so costlier entries in the same
                        // group come first; the quality of a live Parts or Airplane is added on
                        // top.
                        var partsData = dataPack.GetPartsData(true);
                        keys[i] = 200000000L + (long)(partsData.category_ * 1000000) - partsData.GetPrice() / 100L;
                        if (partsData.new_)
                        {
                            keys[i] -= 1000000000L;
                        }
                        if (dataPack.type_ == 0)
                        {
                            keys[i] += (long)dataPack.GetParts().quality_;
                        }
                    }
                    else if (dataPack.type_ == 2 || dataPack.type_ == 5)
                    {
                        var planeData = dataPack.GetPlaneData(true);
                        keys[i] = 100000000L + (long)(planeData.type_ * 1000000) - planeData.GetPrice() / 100L;
                        if (planeData.new_)
                        {
                            keys[i] -= 1000000000L;
                        }
                        if (dataPack.type_ == 2)
                        {
                            keys[i] += (long)dataPack.GetPlane().quality_;
                        }
                    }
                }
            }
            // This is a bubble sort that swaps only on a strict greater-than, so equal keys keep
            // their input order. The keys and the vector are swapped in step, which keeps
            // each key paired with its entry.
            for (var j = 0; j < keys.Length - 1; j++)
            {
                for (var k = keys.Length - 1; k > j; k--)
                {
                    if (keys[k - 1] > keys[k])
                    {
                        Util.ArrayChange(keys, k - 1, k);
                        Util.ArrayChange(ary, k - 1, k);
                    }
                }
            }
        }

        /// <summary>
        /// Fills ary1_ with confetti pieces stored as int[4]: x, y, a sprite frame from
        /// Util.Random(9) and a phase from Util.Random(20). Rows start at y = -14 and step up by 6
        /// to -146, 23 rows above the screen. Each row spans the game width, its start is shifted
        /// by rowOffset (0, 8, 16, 4, 12, then again) and its spacing widens by 3 per row, so
        /// higher rows are sparser. Positions are jittered by Util.Random(6) - 3, and new pieces
        /// are appended to any already there.
        /// </summary>
        private void CreateConfetti()
        {
            if (this.ary1_ == null)
            {
                this.ary1_ = new Vector();
            }
            var rowOffset = 0;
            var spacing = 4;
            var rowStep = -6;
            var i = -14;
            while (i >= -150)
            {
                var x = 10;
                while (x < this.view_.GetGameWidth())
                {
                    var pieceX = x + rowOffset + Util.Random(6) - 3;
                    var pieceY = i + Util.Random(6) - 3;
                    this.ary1_.AddElement(new int[]{
                        pieceX,
                        pieceY,
                        Util.Random(9),
                        Util.Random(20)
                    });
                    x += spacing;
                }
                rowOffset = (rowOffset + 8) % 20;
                spacing += 3;
                i += rowStep;
            }
        }
        /// <summary>
        /// Advances every piece one step; the loop runs backwards so RemoveElementAt does not skip
        /// the next entry.
        /// </summary>
        private void UpdateConfetti()
        {
            if (this.ary1_ != null)
            {
                for (var i = this.ary1_.Size() - 1; i >= 0; i--)
                {
                    var piece = (int[])this.ary1_.ElementAt(i);
                    // Each step falls 1 + Util.Random(2) pixels, one less when the phase mod 30 is
                    // below 4 or above 26, which slows the fall at the turning points. The phase
                    // then advances and wraps at 60: in its first half the frame index is forced
                    // even and in the second odd. The piece drifts right for phases 11 to 19 and
                    // left for 31 to 49.
                    piece[1] += 1 + Util.Random(2);
                    if (piece[3] % 30 < 4 || 26 < piece[3] % 30)
                    {
                        piece[1]--;
                    }
                    piece[3] = (piece[3] + (1 + Util.Random(5))) % 60;
                    if (piece[3] < 30)
                    {
                        piece[2] = piece[2] / 2 * 2;
                    }
                    if (piece[3] >= 30)
                    {
                        piece[2] = piece[2] / 2 * 2 + 1;
                    }
                    if (10 < piece[3] && piece[3] < 20)
                    {
                        piece[0]++;
                    }
                    if (30 < piece[3] && piece[3] < 50)
                    {
                        piece[0]--;
                    }
                    // A piece is dropped once its y passes 152.
                    if (piece[1] > 152)
                    {
                        this.ary1_.RemoveElementAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a border around the box (x, y, width, height) from sheet 63: frames 0 to 3 are the
        /// corners, set 3 pixels out at the left and top and right at the box edge at the right and
        /// bottom, and frames 4 to 7 are the left, right, top and bottom edges repeated along the
        /// box.
        /// </summary>
        private void DrawMiniMapFrame(Graphics g, int x, int y, int width, int height)
        {
            apdat_.resGame_.DrawSeb(g, x - 3, y - 3, 63, 0);
            apdat_.resGame_.DrawSeb(g, x + width, y - 3, 63, 1);
            apdat_.resGame_.DrawSeb(g, x - 3, y + height, 63, 2);
            apdat_.resGame_.DrawSeb(g, x + width, y + height, 63, 3);
            apdat_.DrawSebRepeat(g, apdat_.resGame_, x - 3, y, 63, 4, -1, height);
            apdat_.DrawSebRepeat(g, apdat_.resGame_, x + width, y, 63, 5, -1, height);
            apdat_.DrawSebRepeat(g, apdat_.resGame_, x, y - 3, 63, 6, width, -1);
            apdat_.DrawSebRepeat(g, apdat_.resGame_, x, y + height, 63, 7, width, -1);
        }
        /// <summary>
        /// Draws a stage minimap in (x, y, width, height) and returns the scale percent used. Cells
        /// are 7 by 6 pixels. Landform tiles fill the whole box first, then the map cells are drawn
        /// in two passes, chips then markers, so markers sit on top, and in challenge area mode 0 a
        /// pulsing ring marks the selected entry last.
        /// </summary>
        private int DrawMiniMap(Graphics g, int x, int y, int width, int height, int ofsX, int ofsY, StageData stage, int[][] map)
        {
            var cellWidth = 7;
            var cellHeight = 6;
            var landform = stage.GetLandform();
            var boxX = x;
            var boxY = y;
            var hasLarge = false;
            Matrix matrix = null;
            var scale = 100;
            // Challenge stages fit the map into the box: scale is the smaller of
            // height*100/mapHeight and width*100/mapWidth, capped at 100 and snapped to 100 from
            // 95 up. Example: 20 rows with ofsY 0 in a 100 pixel high box give 100*100/120 = 83.
            // The offsets are then recomputed so the scaled map is centred.
            if (stage.IsChallenge())
            {
                var mapHeight = map.Length * cellHeight + ofsY;
                var mapWidth = map[0].Length * cellWidth + ofsX;
                scale = AppData.ClampMax(height * 100 / mapHeight, scale);
                scale = AppData.ClampMax(width * 100 / mapWidth, scale);
                if (scale >= 95)
                {
                    scale = 100;
                }
                hasLarge = (scale < 100);
                ofsX = width / 2 - map[0].Length * cellWidth * scale / 100 / 2 + ofsX * scale / 100;
                ofsY = height / 2 - map.Length * cellHeight * scale / 100 / 2 + ofsY * scale / 100;
                // Below 100 percent, drawing goes through a matrix translated to the map origin,
                // and x, y and the offsets are zeroed so all later coordinates are relative to it.
                if (hasLarge)
                {
                    matrix = new Matrix();
                    matrix.PreTranslate((float)(x + ofsX), (float)(y + ofsY));
                    ofsX = (ofsY = (y = (x = 0)));
                }
            }
            // visibleRight and visibleBottom are the map columns and rows that fit, capped by the
            // map size; startX and startY are the tile counts that cover the box, never fewer than
            // those. Half the difference centres the map in the tile grid, giving tileLeft/tileTop
            // for the grid and visibleLeft/visibleTop as the map's offset within it.
            var visibleRight = AppData.ClampMax(((width - ofsX) * 100 / scale + cellWidth - 1) / cellWidth, map[0].Length);
            var visibleBottom = AppData.ClampMax(((height - ofsY) * 100 / scale + cellHeight - 1) / cellHeight, map.Length);
            var startX = AppData.ClampMin(((width - ofsX) * 100 / scale + cellWidth - 1) / cellWidth, visibleRight);
            var startY = AppData.ClampMin(((height - ofsY) * 100 / scale + cellHeight - 1) / cellHeight, visibleBottom);
            var tileLeft = x + ofsX - (startX - visibleRight) / 2 * cellWidth;
            var tileTop = y + ofsY - (startY - visibleBottom) / 2 * cellHeight;
            if (tileLeft < 0)
            {
                startX += (-tileLeft + cellWidth - 1) / cellWidth * cellWidth;
            }
            if (tileTop < 0)
            {
                startY += (-tileTop + cellHeight - 1) / cellHeight * cellHeight;
            }
            var visibleLeft = (startX - visibleRight) / 2;
            var visibleTop = (startY - visibleBottom) / 2;
            // In challenge mode 1 the reveal table is built once into qlist1_, one value per
            // background tile. The top-left tile starts at 0 and values fall further below zero
            // down and to the right, by up to 85 across the rows and 150 across the columns. A
            // tile or cell is skipped while its value is below 0, animated from 0 to 99 and drawn
            // plainly from 100.
            if (stage.IsChallenge() && mode_ == 1 && this.qlist1_ == null)
            {
                this.qlist1_ = JTool.MakeArray<int[][]>(startY, startX);
                for (var i = 0; i < this.qlist1_.Length; i++)
                {
                    for (var j = 0; j < this.qlist1_[i].Length; j++)
                    {
                        this.qlist1_[i][j] = -i * 85 / this.qlist1_.Length - j * 150 / this.qlist1_[i].Length;
                    }
                }
            }
            if (stage.IsChallenge())
            {
                g.SetColor(0, 0, 0);
                g.FillRect(boxX, boxY, width, height);
            }
            if (hasLarge)
            {
                g.PushMatrix(matrix);
            }
            for (var k = 0; k < startY; k++)
            {
                for (var l = 0; l < startX; l++)
                {
                    var tileX = tileLeft + l * cellWidth;
                    var tileY = tileTop + k * cellHeight;
                    var reveal = 100;
                    if (stage.IsChallenge() && mode_ == 1)
                    {
                        reveal = this.qlist1_[k][l];
                    }
                    if (reveal >= 0)
                    {
                        if (hasLarge)
                        {
                            g.PushMatrix(Matrix.Translate(tileX, tileY));
                            tileX = (tileY = 0);
                        }
                        // During the reveal the tile is scaled from 0 to 1 and rotated from 180 to
                        // 360 degrees by Graph.Easing over the reveal value, around (3.5, 3), the
                        // centre of a 7 by 6 cell.
                        if (reveal < 100)
                        {
                            var zoom = Graph.Easing(0f, 1f, 100f, reveal, 80f);
                            var angle = Graph.Easing(180f, 360f, 100f, reveal, 80f);
                            var tileMatrix = Matrix.Scale(zoom, zoom, 3.5f, 3f);
                            tileMatrix.PostRotate(angle, 3.5f, 3f);
                            g.PushMatrix(tileMatrix);
                            apdat_.resGame_.DrawSeb(g, tileX, tileY, 65, landform);
                            g.PopMatrix();
                        }
                        else
                        {
                            apdat_.resGame_.DrawSeb(g, tileX, tileY, 65, landform);
                        }
                        if (hasLarge)
                        {
                            g.PopMatrix();
                        }
                    }
                }
            }
            if (hasLarge)
            {
                g.PopMatrix();
            }
            // Pass 0 draws chips for values from 100: sheet 64 frame 0 when reached and 1 when not
            // for 100 to 299, sheet 83 frame value-400 from 400 up, and nothing for 300 to 399.
            // Pass 1 draws markers for 200 to 299 from sheet 68 frame value % 100, one pixel lower
            // when not reached; marker 7 instead cycles three frames of sheet 79 every 5 ticks of
            // loopCounter_.
            for (var n = 0; n < 2; n++)
            {
                if (hasLarge)
                {
                    g.PushMatrix(matrix);
                }
                for (var col = 0; col < visibleRight; col++)
                {
                    for (var row = 0; row < visibleBottom; row++)
                    {
                        var cellX = x + ofsX + col * cellWidth;
                        var cellY = y + ofsY + row * cellHeight;
                        var reveal = 100;
                        if (stage.IsChallenge() && mode_ == 1)
                        {
                            reveal = this.qlist1_[visibleTop + row][visibleLeft + col];
                        }
                        if (reveal >= 0)
                        {
                            if (hasLarge)
                            {
                                g.PushMatrix(Matrix.Translate(cellX, cellY));
                                cellX = (cellY = 0);
                            }
                            Matrix cellMatrix = null;
                            if (reveal < 100)
                            {
                                var zoom = Graph.Easing(0f, 1f, 100f, reveal, 80f);
                                var angle = Graph.Easing(180f, 360f, 100f, reveal, 80f);
                                cellMatrix = Matrix.Scale(zoom, zoom, 3.5f, 3f);
                                cellMatrix.PostRotate(angle, 3.5f, 3f);
                            }
                            var value = map[row][col];
                            // A cell counts as reached only when its value is 100 to 299,
                            // achieveRatio_ is positive and visibleMapChips_ at [row-1][col-1] is
                            // nonzero.
                            var reached = 100 <= value && value < 300 && stage.achieveRatio_ > 0 && stage.visibleMapChips_[row - 1][col - 1] != 0;
                            if (cellMatrix != null)
                            {
                                g.PushMatrix(cellMatrix);
                            }
                            if (n == 0 && value >= 100)
                            {
                                if (value < 300)
                                {
                                    apdat_.resGame_.DrawSeb(g, cellX, cellY, 64, reached ? 0 : 1);
                                }
                                else
                                {
                                    if (value >= 400)
                                    {
                                        apdat_.resGame_.DrawSeb(g, cellX, cellY, 83, value - 400);
                                    }
                                }
                            }
                            if (n == 1 && 200 <= value && value < 300)
                            {
                                if (!reached)
                                {
                                    cellY++;
                                }
                                var marker = value % 100;
                                if (marker == 7)
                                {
                                    apdat_.resGame_.DrawSeb(g, cellX, cellY + 1, 79, loopCounter_ / 5 % 3);
                                }
                                else
                                {
                                    apdat_.resGame_.DrawSeb(g, cellX, cellY, 68, value % 100);
                                }
                            }
                            if (cellMatrix != null)
                            {
                                g.PopMatrix();
                            }
                            if (hasLarge)
                            {
                                g.PopMatrix();
                            }
                        }
                    }
                }
                if (hasLarge)
                {
                    g.PopMatrix();
                }
            }
            // In challenge area mode 0 a yellow ring marks the entry chosen by list3_[page_] in
            // clist2_[page_], whose [1] and [2] give its column and row. It repeats every 15
            // frames of frame3_, with its size and alpha both taken from Graph.Easing.
            if (type_ == TYPE_CHALLENGE_AREA && mode_ == 0)
            {
                var idx = this.list3_[page_];
                var c = this.clist2_[page_][idx];
                var ringX = x + ofsX + c[1] * cellWidth;
                var ringY = y + ofsY + c[2] * cellHeight;
                if (hasLarge)
                {
                    g.PushMatrix(matrix);
                    g.PushMatrix(Matrix.Translate((float)ringX, (float)ringY));
                    ringX = (ringY = 0);
                }
                var growth = Graph.Easing(6, -2, 10, this.frame3_ % 15, 0);
                var alpha = Graph.Easing(255, 0, 10, this.frame3_ % 15, -80);
                g.SetColor(255, 255, 0, alpha);
                g.DrawArc((float)ringX + 6f - growth, (float)ringY + 3f - growth, 8f + growth * 2f, 8f + growth * 2f, 0f, 360f, 2f);
                if (hasLarge)
                {
                    g.PopMatrix();
                    g.PopMatrix();
                }
            }
            return scale;
        }
        /// <summary>
        /// Builds a prize object with frame 0.
        /// </summary>
        private int[] MakePrizeObject(int type, int id, int x, int y, int h, int dir)
        {
            return MakePrizeObject(type, id, x, y, h, dir, 0);
        }
        /// <summary>
        /// Layout is type, id, x, y, h, 0, dir, frame and three more zeros; slots 5 and 8 to 10
        /// always start at 0.
        /// </summary>
        private int[] MakePrizeObject(int type, int id, int x, int y, int h, int dir, int frame)
        {
            return new int[]{
                type,
                id,
                x,
                y,
                h,
                0,
                dir,
                frame,
                0,
                0,
                0
            };
        }
        /// <summary>
        /// Returns the row of the static configData_ table for this form's type_, shared by every
        /// SubForm of that type.
        /// </summary>
        public int[] GetConfig()
        {
            return SubForm.configData_[this.type_];
        }
        /// <summary>
        /// Picks one bonus reward for chara and pushes a TYPE_ESTIMATE_BONUS form showing it, with
        /// eventId in arg1_. The loop makes a single pass. The weights come from Graph.Easing over
        /// the counters save_.ints[105] and [106], which rise each time that reward is given, and
        /// the second weight is 0 while save_.lngs[19] is not positive.
        /// </summary>
        private void EstimateBonus(Character chara, int eventId)
        {
            var bonusPack = (DataPack)null;
            for (var i = 0; i < 1 && bonusPack == null; i++)
            {
                var rewardWeights = new int[2];
                rewardWeights[0] = Graph.Easing(50, 1, 2, (int)apdat_.save_.ints[105], 0);
                rewardWeights[1] = Graph.Easing(100, 0, 4, (int)apdat_.save_.ints[106], 0);
                if ((long)apdat_.save_.lngs[19] <= 0L)
                {
                    rewardWeights[1] = 0;
                }
                var rewardType = Util.RandomChoice(rewardWeights);
                if (rewardType == 0)
                {
                    // Money reward: RandomChoiceMoney divided by 6, or by 3 when CheckFriend
                    // passes for chara's team, rounded down to a multiple of 50 and then clamped
                    // with ClampMin at 50 and at 100. Example: 1000/6 = 166 gives 150 before the
                    // clamps. It is packed with itemData_[0] and the amount as option.
                    var div = 6;
                    if (apdat_.CheckFriend(chara.belongTeamId_))
                    {
                        div /= 2;
                    }
                    var price = AppData.ClampMin(AppData.ClampMin(apdat_.RandomChoiceMoney() / div / 50L * 50L, 50L), 100L);
                    bonusPack = new DataPack(apdat_.itemData_[0]).SetOption((int)price);
                    apdat_.save_.ints[105]++;
                }
                else if (rewardType == 1)
                {
                    // Point reward: RandomChoicePoint divided by 4, or by 2 under CheckFriend,
                    // clamped with ClampMin at 1 and packed with itemData_[10].
                    var div = 4;
                    if (apdat_.CheckFriend(chara.belongTeamId_))
                    {
                        div /= 2;
                    }
                    var price = AppData.ClampMin(apdat_.RandomChoicePoint() / div, 1);
                    bonusPack = new DataPack(apdat_.itemData_[10]).SetOption(price);
                    apdat_.save_.ints[106]++;
                }
            }
            var subForm = new SubForm(TYPE_ESTIMATE_BONUS);
            subForm.chara_ = chara;
            subForm.data_ = bonusPack;
            subForm.arg1_ = eventId;
            Push(subForm);
        }
        #region MyFormBase
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Target and card select forms pass a touch on to the form at index 0 when that is the
        /// field or battle form; otherwise they fall through. A touch on component id 31 then goes
        /// to OnTouchTarget and returns false, and every other touch returns true.
        /// </summary>
        public override bool OnTouchEvent(TouchEvent e)
        {
            if (type_ == TYPE_TARGET_SELECT ||
                type_ == TYPE_CARD_SELECT)
            {
                var form = formMan_.GetForm(0);
                if (form == apdat_.frmField_)
                {
                    return apdat_.frmField_.OnTouchEvent(e);
                }
                else if (form == apdat_.frmBattle_)
                {
                    return apdat_.frmBattle_.OnTouchEvent(e);
                }
            }
            if (e.component.id == 31)
            {
                OnTouchTarget(e.type, e.component.value, e);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Select forms defer fully to the form at index 0. Otherwise the high 16 bits of type
        /// choose which field is read; the low bits and index go unused here and unknown keys go to
        /// the base class. Keys 0xF0000 and 0x100000 pack two selections into one int with
        /// BitUtil.Join, and 0x130000/0x140000 read the qlist1_ row picked by tabs_[scrollValue_].
        /// </summary>
        public override int GetTouchValue(int type, int index)
        {
            if (this.type_ == TYPE_TARGET_SELECT || this.type_ == TYPE_CARD_SELECT)
            {
                var form = this.formMan_.GetForm(0);
                return form.GetTouchValue(type, index);
            }
            type = (int)(type & 0xFFFF0000L);
            switch (type)
            {
                case 0x20000:
                    return this.select_;
                case 0x40000:
                    return this.scrollValue_;
                case 0xC0000:
                    return this.select2_;
                case 0xE0000:
                    return this.page_;
                case 0xF0000:
                    return BitUtil.Join((sbyte)this.selects_[0], (sbyte)this.selects_[1]);
                case 0x100000:
                    return BitUtil.Join((sbyte)this.select_, (sbyte)this.select2_);
                case 0x130000:
                    return this.qlist1_[this.tabs_[this.scrollValue_]][0];
                case 0x140000:
                    return this.qlist1_[this.tabs_[this.scrollValue_]][1];
                case 0x150000:
                    return this.scrollSelect_;
                case 0x160000:
                    return this.focus_;
            }
            return base.GetTouchValue(type, index);
        }
        /// <summary>
        /// Mirrors GetTouchValue with the same keys written as char shifts, such as '\f' &lt;&lt;
        /// 16 for 0xC0000. Setting scrollValue_ also resets scrollSelect_ to 0, and the packed keys
        /// are unpacked with BitUtil.Split on the low 16 bits.
        /// </summary>
        public override void SetTouchValue(int type, int value)
        {
            if (this.type_ == TYPE_TARGET_SELECT || this.type_ == TYPE_CARD_SELECT)
            {
                var form = this.formMan_.GetForm(0);
                form.SetTouchValue(type, value);
                return;
            }
            type &= '\uffff' << 16;
            switch (type)
            {
                case '\u0002' << 16:
                    this.select_ = value;
                    break;
                case '\u0004' << 16:
                    this.scrollValue_ = value;
                    this.scrollSelect_ = 0;
                    break;
                case '\f' << 16:
                    this.select2_ = value;
                    break;
                case '\u000e' << 16:
                    this.page_ = value;
                    break;
                case '\u000f' << 16:
                    this.selects_[0] = BitUtil.Split((short)value)[0];
                    this.selects_[1] = BitUtil.Split((short)value)[1];
                    break;
                case '\u0010' << 16:
                    this.select_ = BitUtil.Split((short)value)[0];
                    this.select2_ = BitUtil.Split((short)value)[1];
                    break;
                case '\u0013' << 16:
                    this.qlist1_[this.tabs_[this.scrollValue_]][0] = value;
                    break;
                case '\u0014' << 16:
                    this.qlist1_[this.tabs_[this.scrollValue_]][1] = value;
                    break;
                case '\u0015' << 16:
                    this.scrollSelect_ = value;
                    break;
                case '\u0016' << 16:
                    this.focus_ = value;
                    break;
                default:
                    base.SetTouchValue(type, value);
                    break;
            }
        }
        /// <summary>
        /// Types 1 and 2 pass v and the component to GameView.Set, and type 1 also sends a
        /// KeyClick. Type 0 takes the second half of v, splits it into two bytes used as column [0]
        /// and row [1] of battleTargets_, and adds a type 5 effect carrying that target and its
        /// range from GetTargetRange.
        /// </summary>
        public void OnTouchTarget(int type, int v, TouchEvent e)
        {
            var touchComponent = e.component;
            var gameView = GameView.GetInstance();
            if (type == 2 || type == 1)
            {
                gameView.Set(v, e.component);
                if (type == 1)
                {
                    this.canvas_.KeyClick(33554432);
                }
            }
            if (type == 0)
            {
                sbyte[] cell = BitUtil.Split(BitUtil.Split(v)[1]);
                var battleTarget = this.battleTargets_[(int)cell[1]][(int)cell[0]];
                var effect = gameView.AddEffect(5, 0, 0, -1, null);
                effect.arg_ = new object[]
                {
                    battleTarget,
                    this.apdat_.GetTargetRange(battleTarget, true)
                };
            }
        }
        #endregion
        #region SubForm
        /// <summary>
        /// Creates a submenu linked to this form and to the row it opens from; UpdateMenuLayout
        /// uses both to place it.
        /// </summary>
        public SubForm MakeSubMenu(int type, int x, int y, int menuIndex)
        {
            SubForm subMenu = new SubForm(type, x, y);
            subMenu.submenuParent_ = this;
            subMenu.submenuIndex_ = menuIndex;
            return subMenu;
        }
        /// <summary>
        /// Chooses the row height so the menu fits in the game height. In pad mode 2 that height
        /// loses 44 scaled by the pad-to-view ratio plus 10, so equal ratios remove 54 pixels. If
        /// the menu bottom at MENUHEIGHT_L rows passes it, MENUHEIGHT_M is used. A submenu measures
        /// from its parent's bottom and is then placed at the parent's y plus its index times (row
        /// height - 1), so adjacent rows overlap by one pixel.
        /// </summary>
        public void UpdateMenuLayout()
        {
            var height = view_.GetGameHeight();
            if (pad_.GetMode() == 2)
            {
                height -= (int)(44.0f * pad_.GetScaleRatio() / view_.GetScaleRatio() + 10.0f + 0.01f);
            }
            var bottom = y_ + menus_.Length * MENUHEIGHT_L;
            if (submenuParent_ != null)
            {
                bottom = submenuParent_.y_ + submenuParent_.menus_.Length * (MENUHEIGHT_L - 1);
            }
            if (height < bottom)
            {
                menuHeight_ = MENUHEIGHT_M;
            }
            else
            {
                menuHeight_ = MENUHEIGHT_L;
            }
            if (submenuParent_ != null)
            {
                y_ = submenuParent_.y_ + submenuIndex_ * (menuHeight_ - 1);
            }
        }
        #endregion
    }
}
