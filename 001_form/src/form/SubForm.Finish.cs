/*
 * Closes a SubForm by releasing its resources and writing its results back to the shared AppData
 * instance. Depending on `type_`, it also frees the lobby or lottery resources held on AppData,
 * saves the adventure inventory, and clears "new" flags on entries the player has read. Next it
 * resets read markers across several data tables, unless the form underneath has id 6. Last, it
 * runs any delayed script and restores a saved BGM. Resume only calls the base class.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.graphics;
using game;
using game.ui;
using main;
using data;

#pragma warning disable CS0618

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Returns true on every path, because any exception in the flag-reset block is caught and
        /// ignored.
        /// </summary>
        public override bool Finish()
        {
            //ただのうしろUIの重ね表示はAndroid戻るボタンで戻らない
            bool penetration = true;

            // For these four selection types `penetration` becomes false, so `base.Finish()` is
            // skipped, but all of the cleanup below still runs.
            if (type_ == TYPE_TARGET_SELECT ||
                type_ == TYPE_SKILL_SELECT || type_ == TYPE_SKILL_CHARA ||
                type_ == TYPE_ARMS_SELECT)
            {
                penetration = false;
            }

            if (penetration)
            {
                base.Finish();
            }

            // `apdat_` is refreshed from the singleton here because every later step reads or
            // writes through it.
            apdat_ = AppData.GetInstance();

            //広告見ずに購入した場合
            if (type_ == TYPE_BUY_BILLING_ITEM &&
                billingItem_.GetId() == 0)
            {
                // `billingItem_` is dereferenced only for TYPE_BUY_BILLING_ITEM, so it must be set
                // whenever the form has that type.
                admobSkipPurchase_ = true;
            }

            if (resEvents_ != null)
            {
                // Walks the array from the end, disposing each non-null event and nulling every
                // slot, including ones that were already null, before dropping the array.
                for (int i = resEvents_.Length - 1; i >= 0; i--)
                {
                    if (resEvents_[i] != null)
                    {
                        resEvents_[i].Dispose();
                    }
                    resEvents_[i] = null;
                }
                resEvents_ = null;
            }
            // Nulling after Dispose lets a second Finish call skip this object instead of
            // disposing it twice.
            if (offscreen_ != null) offscreen_.Dispose();
            offscreen_ = null;

            if (type_ == TYPE_LOBBY || type_ == TYPE_ARENA_LOG)
            {
                // `resLobby_` belongs to AppData rather than this form, so only lobby and
                // arena-log forms release it, and the null tells any later check it is gone.
                if (apdat_.resLobby_ != null) apdat_.resLobby_.Dispose();
                apdat_.resLobby_ = null;
            }

            //ガチャ終了時の解放
            if (type_ == TYPE_LOTTERY)
            {
                if (apdat_.resLottery_ != null) apdat_.resLottery_.Dispose();
                apdat_.resLottery_ = null;
            }

            if (imgTmp_ != null) imgTmp_.Dispose();
            imgTmp_ = null;
            if (hangarImage_ != null) hangarImage_.Dispose();
            hangarImage_ = null;

            if (floorEditImage_ != null)
            {
                // Only the elements are null-checked, so each inner array must exist. The outer
                // field is cleared only after every element is disposed.
                for (int i = 0; i < floorEditImage_.Length; i++)
                {
                    for (int k = 0; k < floorEditImage_[i].Length; k++)
                    {
                        if (floorEditImage_[i][k] != null)
                        {
                            floorEditImage_[i][k].Dispose();
                        }
                    }
                }
                floorEditImage_ = null;
            }

            if (harvestPanel_ != null) harvestPanel_.Dispose();

            if (type_ == TYPE_ADVENTURE_PLAN || type_ == TYPE_ARENA_PLAN)
            {
                if (enableInventory_)
                {
                    // Column 0 of each row is copied into the record, with -1 meaning an empty
                    // slot. Rows whose column 1 is 0 return one of that item to stock. For
                    // example, rows {5,0}, {-1,0}, {7,1} give the record [5,-1,7] and add one item
                    // 5 to stock.
                    apdat_.advInventoryRecord_ = new int[adventureInventory_.Length];
                    for (int i = 0; i < adventureInventory_.Length; i++)
                    {
                        apdat_.advInventoryRecord_[i] = adventureInventory_[i][0];
                        int id = adventureInventory_[i][0];
                        if (id != -1 && adventureInventory_[i][1] == 0)
                        {
                            apdat_.AddStockItem(id, 1);
                        }
                    }
                }
            }

            if (type_ == TYPE_LOST_PLANE)
            {
                // Both touch guides are cleared whenever this form type closes.
                apdat_.ClearTouchGuide(25);
                apdat_.ClearTouchGuide(26);
            }
            
            if (type_ == TYPE_QUEST_LIST)
            {
                // Only quests that are both new and read lose `new_`, and `read_` is left as it
                // is. The floor loop below clears both flags instead.
                for (int i = 0; i < apdat_.questList_.Size(); i++)
                {
                    Quest q = (Quest)apdat_.questList_.ElementAt(i);
                    if (q != null && q.new_)
                    {
                        if (q.read_)
                        {
                            q.new_ = false;
                        }
                    }
                }
            }
            if (type_ == TYPE_LUNCH_SELECT)
            {
                for (int i = 0; i < apdat_.itemData_.Length; i++)
                {
                    ItemData data = apdat_.itemData_[i];
                    if (data != null && data.new_)
                    {
                        if (data.read_)
                        {
                            data.new_ = false;
                        }
                    }
                }
            }
            if (type_ == TYPE_CREATE_FLOOR_SELECT)
            {
                for (int i = 0; i < apdat_.floorData_.Length; i++)
                {
                    if (apdat_.floorData_[i] != null && apdat_.floorData_[i].read_)
                    {
                        apdat_.floorData_[i].new_ = false;
                        apdat_.floorData_[i].read_ = false;
                    }
                }
            }
            if (type_ == TYPE_SE_BOOK)
            {
                for (int i = 0; i < apdat_.specialEffectData_.Length; i++)
                {
                    SpecialEffectData data = apdat_.specialEffectData_[i];
                    if (data != null && data.new_)
                    {
                        if (data.read_)
                        {
                            data.new_ = false;
                        }
                    }
                }
            }
            if (type_ == TYPE_CREATURE_LIST)
            {
                // Creatures for which `Check(512)` is true are left untouched. For the rest, the
                // photo's new flag drops only once the photo has been read.
                for (int i = 0; i < apdat_.creatureData_.Length; i++)
                {
                    CreatureData data = apdat_.creatureData_[i];
                    if (data != null)
                    {
                        if (!data.Check(512))
                        {
                            if (data.photoNew_ && data.photoRead_)
                            {
                                data.photoNew_ = false;
                            }
                        }
                    }
                }
            }
            if (type_ == TYPE_ARENA_LOG)
            {
                // `arenaLog_` is an array of lists, and each read entry in every list loses its
                // new flag.
                for (int s = 0; s < apdat_.arenaLog_.Length; s++)
                {
                    for (int i = 0; i < apdat_.arenaLog_[s].Count; i++)
                    {
                        if (apdat_.arenaLog_[s][i].read_)
                        {
                            apdat_.arenaLog_[s][i].new_ = false;
                        }
                    }
                }
            }

            //作業台の新着消去
            try
            {
                // Nothing below runs if this form is at index 0, or if the form just beneath it
                // has id 6.
                FormManager mana_ = FormManager.GetInstance();
                int index_ = mana_.GetFormIndex(this);

                //ランキングなどはTOPに戻る時確認しない
                if (index_ - 1 >= 0 && mana_.GetForm(index_ - 1).GetId() != 6)
                {
                    // Each read entry in the item, airplane, parts, floor and skill tables has
                    // both flags reset. This covers all items here, not just the ones this form
                    // showed.
                    for (int i = 0; i < apdat_.itemData_.Length; i++)
                    {
                        ItemData data = apdat_.itemData_[i];
                        if (data != null && data.read_)
                        {
                            data.new_ = false;
                            data.read_ = false;
                        }
                    }
                    for (int i = 0; i < apdat_.airplaneData_.Length; i++)
                    {
                        AirplaneData data = apdat_.airplaneData_[i];
                        if (data != null && data.read_)
                        {
                            data.new_ = false;
                            data.read_ = false;
                        }
                    }
                    for (int i = 0; i < apdat_.partsData_.Length; i++)
                    {
                        PartsData data = apdat_.partsData_[i];
                        if (data != null && data.read_)
                        {
                            data.new_ = false;
                            data.read_ = false;
                        }
                    }
                    for (int i = 0; i < apdat_.floorData_.Length; i++)
                    {
                        if (apdat_.floorData_[i] != null && apdat_.floorData_[i].read_)
                        {
                            apdat_.floorData_[i].new_ = false;
                            apdat_.floorData_[i].read_ = false;
                        }
                    }
                    for (int i = 0; i < apdat_.skillData_.Length; i++)
                    {
                        SkillData data = apdat_.skillData_[i];
                        if (data != null && data.read_)
                        {
                            data.new_ = false;
                            data.read_ = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Save slot 6 receives the event's `chara_` before the script runs, so it is set by
            // the time `ExecuteScript` is called with the stored script, arguments and line.
            if (delayEvent_ != null)
            {
                apdat_.save_.ints[6] = delayEvent_.chara_;
                apdat_.ExecuteScript(delayEvent_.script_, true,
                    delayEvent_.args_, delayEvent_.argi_,
                    delayEvent_.line_
                    );
            }

            // The -1 check comes before indexing `sound`, so an unset `backupBgm_` is never used
            // as an index. The BGM is restored only when that sound's `GetLoop()` returns -1.
            if (checkBackupBgm_ && backupBgm_ != -1 &&
                apdat_.resSound_.sound[backupBgm_].GetLoop() == -1)
            {
                apdat_.PlayBgm(backupBgm_);
            }

            return true;
        }

        /// <summary>
        /// Resume adds nothing to the base behaviour and always returns true.
        /// </summary>
        public override bool Resume()
        {
            base.Resume();

            return true;
        }
    }
}
