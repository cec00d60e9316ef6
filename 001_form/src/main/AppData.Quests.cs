/*
 * Builds random quests, settles quest success and failure, and provides time, calendar and drawing
 * helpers for the shared application data object. MakeRandomQuest first rolls a candidate parts
 * reward and a candidate material reward, then draws a prize type by weight, and then picks either
 * a collection target or a stage with bosses. The quest settlement methods update save counters
 * and fire events and scripts, and they swallow any exception so that the state changes after them
 * still run. Several helpers return shared buffers (the improve-info vectors, the time elements
 * and the calendar array), so a caller must copy the result before the next call. GetTimeMillis
 * adds a saved time offset, and the calendar methods build on that shifted clock.
 */
using System;
using java.lang;
using java.util;
using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.form;
using data;
using game;
using game.field;
using game.room;
using main;
using form;
namespace main
{
    public partial class AppData:SaveRecorder
    {

        /// <summary>
        /// Returns a new quest of the given type, or null when no prize can be drawn or a
        /// collection quest has fewer than four eligible target items. Type 0 asks for a number of
        /// a collectable item, and types 1 and 2 send the player to a stage to defeat a boss group.
        /// The prize is money, points, the rolled material or the rolled parts.
        /// </summary>
        private Quest MakeRandomQuest(int questType)
        {
            Quest quest = new Quest();
            quest.questType_ = questType;
            quest.Init();
            DataPack partsPack = null;
            DataPack materialPack = null;
            int kind = 0;
            // Two passes: pass 0 rolls a parts reward and pass 1 rolls a material reward. Either
            // one stays null when the random choice returns null.
            while (kind < 2)
            {
                if (kind == 0)
                {
                    PartsData partsData = this.RandomChoiceParts(-1, false, false);
                    if (partsData != null)
                    {
                        Parts newParts = new Parts(partsData);
                        newParts.SetRandomQuality();
                        newParts.SetRandomAttribute(-1, 75);
                        // The rank used further down is read from the pack's opt_[0], and here the
                        // reward's value is attached as its option.
                        partsPack = new DataPack(newParts).SetOption(partsData.GetValue());
                    }
                }
                else
                {
                    ItemData materialData = this.RandomChoiceMaterial(false, false);
                    if (materialData != null)
                    {
                        Item material = new Item(materialData);
                        material.SetRandomQuality(0);
                        materialPack = new DataPack(material).SetOption(materialData.GetValue(true));
                    }
                }
                kind++;
            }
            // These are indexes into prizeRatios: 0 money, 1 points, 2 material, 3 parts.
            int prizeMoney = 0;
            int prizePoint = 1;
            int prizeMaterial = 2;
            int prizeParts = 3;
            int[] prizeRatios = null;
            // Type 0 never pays money, and its weights total 80, so points come up half the time.
            // Types 1 and 2 total 100, so points come up 40% of the time.
            if (questType == 0)
            {
                prizeRatios = new int[] { 0, 40, 20, 20 };
            }
            else if (questType == 1)
            {
                prizeRatios = new int[] { 20, 40, 20, 20 };
            }
            else if (questType == 2)
            {
                prizeRatios = new int[] { 20, 40, 20, 20 };
            }
            // A prize that was not rolled cannot be drawn.
            if (partsPack == null)
            {
                prizeRatios[prizeParts] = 0;
            }
            // Without a material reward, only the parts prize is left. This matters because every
            // prize type except parts reads its rank from materialPack. If both rewards are
            // missing, every weight is zero.
            if (materialPack == null)
            {
                prizeRatios[prizePoint] = (prizeRatios[prizeMoney] = prizeRatios[prizeMaterial] = 0);
            }
            // When the draw gives -1 (as expected when every weight is zero), no quest is made.
            int prizeType = Util.RandomChoice(prizeRatios);
            if (prizeType == -1)
            {
                return null;
            }
            if (questType == 0)
            {
                // Eligible target items are kept twice: all of them in candidates, and also
                // bucketed by value 0 to 14 in candidatesByValue.
                Vector candidates = new Vector();
                Vector[] candidatesByValue = new Vector[15];
                int index = 0;
                while (index < candidatesByValue.Length)
                {
                    candidatesByValue[index] = new Vector();
                    index++;
                }
                // When the prize is the rolled material, that item cannot also be the thing the
                // quest asks for.
                ItemData excluded = null;
                if (prizeType == prizeMaterial && materialPack != null)
                {
                    excluded = materialPack.GetItemData(true);
                }
                int itemIndex = 0;
                while (itemIndex < this.itemData_.Length)
                {
                    ItemData itemData = this.itemData_[itemIndex];
                    // Only category 2 items that are marked for random collection quests, and that
                    // are not already the target of another type 0 quest, are considered. A type 0
                    // quest keeps its target item id in questData_[0].
                    if (itemData != null && itemData.category_ == 2 && itemData.isCollectRandomQuest_)
                    {
                        bool available = true;
                        int questIndex = 0;
                        while (questIndex < this.questList_.Size())
                        {
                            Quest other = (Quest)this.questList_.ElementAt(questIndex);
                            if (other.questType_ == 0 && other.questData_[0] == itemData.id_)
                            {
                                available = false;
                                break;
                            }
                            questIndex++;
                        }
                        if (available)
                        {
                            // Items also need flag 4096. An item whose value falls outside 0 to 14
                            // still counts toward the minimum of four, but it is never placed in a
                            // bucket, so it can never be chosen.
                            if (itemData.Check(4096))
                            {
                                if (itemData != excluded)
                                {
                                    candidates.AddElement(itemData);
                                    int value = itemData.GetValue(true);
                                    if (0 <= value && value < candidatesByValue.Length)
                                    {
                                        candidatesByValue[value].AddElement(itemData);
                                    }
                                }
                            }
                        }
                    }
                    itemIndex++;
                }
                // Fewer than four eligible items means no collection quest is made.
                if (candidates.Size() < 4)
                {
                    return null;
                }
                // When the prize is money or points, the rank comes from the material reward. The
                // weight zeroing above guarantees that reward exists.
                int rank = 0;
                if (prizeType == prizeParts)
                {
                    rank = partsPack.opt_[0];
                }
                else
                {
                    rank = materialPack.opt_[0];
                }
                Vector choices = new Vector();
                // Buckets are gathered from the reward's rank downward until at least four items
                // have been collected. Example: rank 5 with buckets 5, 4 and 3 holding 1, 2 and 3
                // items stops after bucket 3 with 6 choices.
                for (int valueRank = rank; valueRank >= 0; valueRank--)
                {
                    int choiceIndex = 0;
                    while (choiceIndex < candidatesByValue[valueRank].Size())
                    {
                        choices.AddElement(candidatesByValue[valueRank].ElementAt(choiceIndex));
                        choiceIndex++;
                    }
                    if (choices.Size() >= 4)
                    {
                        break;
                    }
                }
                // Only when nothing lies at or below the rank does it look upward, from rank+1 to
                // 9, stopping at the first bucket that is not empty.
                if (choices.Size() <= 0)
                {
                    for (int valueRank = rank + 1; valueRank < 10; valueRank++)
                    {
                        int choiceIndex = 0;
                        while (choiceIndex < candidatesByValue[valueRank].Size())
                        {
                            choices.AddElement(candidatesByValue[valueRank].ElementAt(choiceIndex));
                            choiceIndex++;
                        }
                        if (choices.Size() > 0)
                        {
                            break;
                        }
                    }
                }
                if (choices.Size() == 0)
                {
                    return null;
                }
                ItemData target = (ItemData)choices.ElementAt(Util.Random(choices.Size()));
                int questId = target.id_;
                // Each unit of 100 is one required item, and each rank point above the target's
                // value adds 75. The remainder below 100 is the percent chance of rounding up.
                // Example: rank 5 and target value 3 give 250, which has a 50% chance of becoming
                // 350, so 2 or 3 items are required. A target at or above the rank always needs
                // exactly 1.
                int count = 100 + ClampMin((rank - target.GetValue(false)) * 75, 0);
                if (Util.Random(100) < count % 100)
                {
                    count += 100;
                }
                count /= 100;
                // A type 0 quest stores {target item id, required count}.
                quest.questData_ = new int[] { questId, count };
                if (prizeType == prizeParts)
                {
                    Parts rewardParts = partsPack.GetParts();
                    quest.prizeItems_ = new int[] { this.PackElements(partsPack), 1 };
                }
                else if (prizeType == prizeMaterial)
                {
                    Item rewardItem = materialPack.GetItem();
                    // The cap is in hundredths, and the prize count is 1 plus the whole part of a
                    // random value below it. Example: a cap of 250 gives 1 to 3 items. Items whose
                    // raise_ is not zero always give 1.
                    int maxCount = Graph.Easing(300, 150, 10, rewardItem.GetValue(), 0);
                    int prizeCount = 1;
                    if (rewardItem.GetData().raise_ == 0)
                    {
                        prizeCount = 1 + Util.Random(maxCount) / 100;
                    }
                    else
                    {
                        prizeCount = 1;
                    }
                    quest.prizeItems_ = new int[] { this.PackElements(materialPack), prizeCount };
                }
                else if (prizeType == prizeMoney)
                {
                    ItemData targetData = this.itemData_[questId];
                    long money = this.RandomChoiceMoney();
                    long rate = Graph.Easing(80, 130, 10, targetData.GetValue(false), 0);
                    rate += (count - 1) * 10;
                    // Money is scaled by rate percent (10 points more for each extra required
                    // item) and rounded down to a multiple of 50. Example: 1234 at rate 100 gives
                    // 1200.
                    money = money * rate / 100L / 50L * 50L;
                    // A money prize is the item at itemTable_[0][0], with the amount stored as the
                    // prize count.
                    quest.prizeItems_ = new int[] { this.PackElements(new DataPack(this.itemTable_[0][0])), (int)money };
                }
                else if (prizeType == prizePoint)
                {
                    ItemData targetData = this.itemData_[questId];
                    long point = this.RandomChoicePoint();
                    // The limit grows with the target's value and with 25% more for each extra
                    // required item. Points above the limit have their excess halved, and anything
                    // still above three times the limit is halved again. Example: limit 10 and 70
                    // points give 40 after the first step and then 35.
                    long pointLimit = 1L + targetData.GetValue(false) * (100 + (count - 1) * 25) / 100;
                    if (pointLimit < point)
                    {
                        point = pointLimit + (point - pointLimit) / 2L;
                    }
                    if (pointLimit * 3L < point)
                    {
                        point = (pointLimit * 3L + (point - pointLimit * 3L) / 2L);
                    }
                    // A point prize is the item at itemTable_[10][0], with the amount stored as
                    // the prize count.
                    quest.prizeItems_ = new int[] { this.PackElements(new DataPack(this.itemTable_[10][0])), (int)point };
                }
            }
            else if (questType == 1 || questType == 2)
            {
                int rank = 0;
                if (prizeType == prizeParts)
                {
                    rank = partsPack.opt_[0];
                }
                else
                {
                    rank = materialPack.opt_[0];
                }
                // Each stage that allows random quests gets weight 100. For type 2, a stage gets
                // weight 0 when any existing type 2 quest uses a stage in the same area. Such a
                // quest's questData_[0] is used here as an index into stageData_.
                int[] stageRatios = new int[this.stageData_.Length];
                int stageIndex = 0;
                while (stageIndex < this.stageData_.Length)
                {
                    StageData stageData = this.stageData_[stageIndex];
                    if (stageData != null && stageData.CheckRandomQuestPossible())
                    {
                        stageRatios[stageIndex] = 100;
                        if (questType == 2)
                        {
                            int questIndex = 0;
                            while (questIndex < this.questList_.Size())
                            {
                                Quest other = (Quest)this.questList_.ElementAt(questIndex);
                                if (other.questType_ == 2 && this.stageData_[other.questData_[0]].area_ == stageData.area_)
                                {
                                    stageRatios[stageIndex] = 0;
                                }
                                questIndex++;
                            }
                        }
                    }
                    stageIndex++;
                }
                // When no stage is eligible, stage 0 is used.
                int stageNo = Util.RandomChoice(stageRatios);
                if (stageNo == -1)
                {
                    stageNo = 0;
                }
                StageData stage = this.stageData_[stageNo];
                AreaData area = this.areaData_[stage.area_];
                // Habitants are creatures in the stage's area that have flag 32 and not flag 512.
                // Each one is kept as {creature index, acceptance percent}. Rarity lowers the
                // percent: rare 1 halves it, rare 2 quarters it and rare 3 leaves 5% of it.
                Vector habitants = new Vector();
                int creatureIndex = 0;
                while (creatureIndex < this.creatureData_.Length)
                {
                    CreatureData creatureData = this.creatureData_[creatureIndex];
                    if (creatureData != null && !creatureData.Check(512))
                    {
                        if (creatureData.Check(32))
                        {
                            int habitatRatio = creatureData.GetHabitatRatio(area);
                            if (habitatRatio > 0)
                            {
                                if (creatureData.rare_ == 1)
                                {
                                    habitatRatio = habitatRatio * 50 / 100;
                                }
                                if (creatureData.rare_ == 2)
                                {
                                    habitatRatio = habitatRatio * 25 / 100;
                                }
                                if (creatureData.rare_ == 3)
                                {
                                    habitatRatio = habitatRatio * 5 / 100;
                                }
                                habitants.AddElement(new int[]
                                {
                                    creatureIndex,
                                    habitatRatio
                                });
                            }
                        }
                    }
                    creatureIndex++;
                }
                // The strength ceiling grows with the reward rank, and the floor sits two below it
                // but never below 4. Each attempt picks a leader strength in that range, and the
                // boss count is ceiling minus strength plus 1, so 1 to 3 bosses. Example: ceiling
                // 8 and strength 6 give 3 slots, while strength 8 gives 1.
                int minStrength = 4;
                int maxStrength = Graph.Easing(minStrength, 10, 9, rank - 1, 0);
                int lowStrength = ClampMin(maxStrength - 2, minStrength);
                Vector bosses = new Vector();
                // Attempts repeat, each with a fresh leader strength, until every slot has
                // produced a boss.
                for (;;)
                {
                    int strength = lowStrength + Util.Random(maxStrength - lowStrength + 1);
                    int slotCount = maxStrength - strength + 1;
                    Vector[] slots = new Vector[slotCount];
                    int slot = 0;
                    while (slot < slotCount)
                    {
                        Vector slotCandidates = slots[slot] = new Vector();
                        int habitantIndex = 0;
                        while (habitantIndex < habitants.Size())
                        {
                            int[] habitant = (int[])habitants.ElementAt(habitantIndex);
                            CreatureData candidate = this.creatureData_[habitant[0]];
                            if (candidate.strength_ == strength)
                            {
                                bool usable = true;
                                // For type 1, the leader slot cannot reuse a creature that already
                                // leads another type 1 quest.
                                if (slot == 0 && questType == 1)
                                {
                                    int questIndex = 0;
                                    while (questIndex < this.questList_.Size())
                                    {
                                        Quest other = (Quest)this.questList_.ElementAt(questIndex);
                                        if (other.bossLeader_ == candidate.id_ && other.questType_ == 1)
                                        {
                                            usable = false;
                                            break;
                                        }
                                        questIndex++;
                                    }
                                }
                                if (usable)
                                {
                                    slotCandidates.AddElement(habitant);
                                }
                            }
                            habitantIndex++;
                        }
                        // a slot with no creature at its strength takes the next weaker one,
                        // down to minStrength
                        if (slotCandidates.Size() != 0 || strength == minStrength)
                        {
                            slot++;
                        }
                        // Strength drops by one on every pass, whether or not the slot advanced,
                        // so each later boss is no stronger than the one before it. At minStrength
                        // it stays there.
                        strength = ClampMin(strength - 1, minStrength);
                    }
                    // bosses is rebuilt from empty on each attempt, so only the last, complete
                    // attempt is kept.
                    bosses.RemoveAllElements();
                    int slotIndex = 0;
                    while (slotIndex < slotCount)
                    {
                        if (slots[slotIndex].Size() != 0)
                        {
                            int[] chosen = (int[])slots[slotIndex].ElementAt(Util.Random(slots[slotIndex].Size()));
                            // The randomly picked creature is accepted only with its habitat
                            // percent. A rejection, or a slot with no candidates, leaves bosses
                            // short of slotCount and forces another attempt.
                            if (Util.Random(100) < chosen[1])
                            {
                                bosses.AddElement(this.creatureData_[chosen[0]]);
                            }
                        }
                        slotIndex++;
                    }
                    if (bosses.Size() >= slotCount)
                    {
                        break;
                    }
                }
                // A boss quest stores only the stage id in questData_.
                quest.questData_ = new int[] { stage.id_ };
                // Bosses go into rows of the 4x2 boss grid in this order: first row 2, then rows
                // 0, 3 and 1. The first boss, the one at the leader strength, also becomes
                // bossLeader_.
                int[] bossSlots = new int[]
                {
                    2,
                    0,
                    3,
                    1
                };
                quest.boss_ = JTool.MakeArray<int[][]>(new int[]
                {
                    4,
                    2
                });
                // Unused cells stay -1, and only column 0 of a row receives a creature id.
                Util.ArrayInit(quest.boss_, -1);
                int bossIndex = 0;
                while (bossIndex < bosses.Size())
                {
                    CreatureData boss = (CreatureData)bosses.ElementAt(bossIndex);
                    quest.boss_[bossSlots[bossIndex]][0] = boss.id_;
                    if (bossIndex == 0)
                    {
                        quest.bossLeader_ = boss.id_;
                    }
                    bossIndex++;
                }
                int level = (int)this.save_.ints[24];
                // The quest level is the saved level (save_.ints[24]) scaled to 90-120%, then
                // shifted by -3 to +2. Example: 20 becomes 15 to 26. Results of 2 or less are
                // re-rolled to 1 to 3.
                level = level * (90 + Util.Random(31)) / 100 + (Util.Random(6) - 3);
                if (level <= 2)
                {
                    level = 1 + Util.Random(3);
                }
                quest.level_ = level;
                if (prizeType == prizeParts)
                {
                    Parts rewardParts = partsPack.GetParts();
                    // A parts prize or a material prize is always a single piece in boss quests.
                    quest.prizeItems_ = new int[] { this.PackElements(partsPack), 1 };
                }
                else if (prizeType == prizeMaterial)
                {
                    Item rewardItem = materialPack.GetItem();
                    quest.prizeItems_ = new int[] { this.PackElements(materialPack), 1 };
                }
                else if (prizeType == prizeMoney)
                {
                    long money = this.RandomChoiceMoney();
                    int levelDiff = quest.level_ - (int)this.save_.ints[24];
                    // Money changes by 10% for each level the quest is above or below the saved
                    // level. Below 50% and above 200%, the excess is halved, and the result never
                    // goes under 20%. Example: 8 levels below gives 20, which becomes 35. 15
                    // levels below gives 0, which is raised to 20.
                    int rate = 100 + levelDiff * 10;
                    if (rate < 50)
                    {
                        rate = 50 + (rate - 50) / 2;
                    }
                    if (rate > 200)
                    {
                        rate = 200 + (rate - 200) / 2;
                    }
                    if (rate < 20)
                    {
                        rate = 20;
                    }
                    money = (money * rate / 100L);
                    // The cap keeps the amount within int range before it is cast into the prize
                    // array.
                    money = ClampMax(money, 0x3FFFFFFFL) / 50L * 50L;
                    quest.prizeItems_ = new int[] { this.PackElements(new DataPack(this.itemTable_[0][0])), (int)money };
                }
                else if (prizeType == prizePoint)
                {
                    Item rewardItem = materialPack.GetItem();
                    ItemData rewardData = rewardItem.GetData();
                    int count = 1;
                    long point = this.RandomChoicePoint();
                    // With count fixed at 1, the limit is 1 plus the material reward's value. The
                    // halving steps then work as in the collection case.
                    long pointLimit = 1L + rewardItem.GetValue() * (100 + (count - 1) * 25) / 100;
                    if (pointLimit < point)
                    {
                        point = pointLimit + (point - pointLimit) / 2L;
                    }
                    if (pointLimit * 3L < point)
                    {
                        point = (pointLimit * 3L + (point - pointLimit * 3L) / 2L);
                    }
                    quest.prizeItems_ = new int[] { this.PackElements(new DataPack(this.itemTable_[10][0])), (int)point };
                }
            }
            return quest;
        }

        /// <summary>
        /// Settles a successful quest. The client goes into save_.ints[6], and events and scripts
        /// run by quest type inside a try that swallows any exception. The trial counter, state
        /// change, removal from questList_ and completion count after it therefore always run.
        /// save_.ints[80] counts each completion and save_.ints[81] counts type 4 completions. Once
        /// save_.ints[57] reaches 2, FLAG_QUEST_RANDOM is set in save_.lngs[0].
        /// </summary>
        public void CompleteQuest(Quest quest, bool wait)
        {
            this.save_.ints[6] = (SecureInt)quest.client_;
            try
            {
                String scriptArgument = quest.GetScriptArgument();
                this.save_.ints[80]++;
                if (quest.questType_ == 4)
                {
                    this.save_.ints[81]++;
                }
                // Types 1, 2 and 4 always fire the clear event. The success script runs if one
                // exists, or else the generic quest-complete event fires. The prize event receives
                // the script argument. For type 4, the mercenary lock on the quest's character is
                // also released.
                if (quest.questType_ == 1 || quest.questType_ == 2 || quest.questType_ == 4)
                {
                    this.ExecEvent(EVENT_QUEST_CLEAR, quest.GetName());
                    if (quest.data_.successScript_.Length > 0)
                    {
                        this.ExecuteScript(quest.data_.successScript_, true, scriptArgument, null, 0);
                    }
                    else
                    {
                        this.ExecEvent(EVENT_ADV_QUEST_COMPLETE, quest.GetName());
                    }
                    this.ExecEvent(EVENT_QUEST_PRIZE, scriptArgument, new int[] { quest.id_ });
                    if (quest.questType_ == 4)
                    {
                        Character character = this.characters_[quest.GetChara()];
                        character.mercenaryLock_ = false;
                    }
                }
                else if (quest.questType_ == 0)
                {
                    if (quest.data_.successScript_.Length > 0)
                    {
                        this.ExecuteScript(quest.data_.successScript_, true, scriptArgument, null, 0);
                    }
                    if (quest.data_.Check(2))
                    {
                        this.ExecEvent(EVENT_QUEST_CLEAR, quest.GetName());
                    }
                    this.ExecEvent(EVENT_QUEST_PRIZE, quest.GetName(), new int[] { quest.id_ });
                }
                else
                {
                    // Other types run the success script unconditionally, with the quest name as
                    // the argument.
                    this.ExecuteScript(quest.data_.successScript_, true, quest.GetName(), null, 0);
                    if (quest.data_.Check(2))
                    {
                        this.ExecEvent(EVENT_QUEST_CLEAR, quest.GetName());
                    }
                    this.ExecEvent(EVENT_QUEST_PRIZE, scriptArgument, new int[] { quest.id_ });
                }
            }
            catch (System.Exception)
            {
            }
            this.TrialCountUp(5);
            quest.ChangeState(3);
            this.questList_.RemoveElement(quest);
            this.save_.ints[57]++;
            // The flag is set only once, so later completions skip this check.
            if (!this.Check(FLAG_QUEST_RANDOM))
            {
                if ((int)this.save_.ints[57] >= 2)
                {
                    this.save_.lngs[0] = (SecureLong)((long)this.save_.lngs[0] | FLAG_QUEST_RANDOM);
                }
            }
        }

        /// <summary>
        /// Settles a failed quest. The client goes into save_.ints[6], an optional wait form is
        /// pushed, and the failure event fires. Then the failure script runs, or, when there is
        /// none, the generic failure event fires for types 1 and 2. Exceptions are swallowed, so
        /// the quest is always reset to state 0.
        /// </summary>
        public void FailedQuest(Quest quest, bool wait)
        {
            this.save_.ints[6] = (SecureInt)quest.client_;
            try
            {
                String scriptArgument = quest.GetScriptArgument();
                if (wait)
                {
                    this.Push(SubForm.MakeWait(5, 1));
                }
                this.ExecEvent(EVENT_QUEST_FAILURE, quest.GetName());
                if (quest.data_.failureScript_.Length > 0)
                {
                    this.ExecuteScript(quest.data_.failureScript_, true, scriptArgument, null, 0);
                }
                else if (quest.questType_ == 1 || quest.questType_ == 2)
                {
                    this.ExecEvent(EVENT_ADV_QUEST_FAILURE, quest.GetName());
                }
            }
            catch (System.Exception)
            {
            }
            quest.ChangeState(0);
        }

        /// <summary>
        /// Sums work time to install each part in GetAirplaneImproveInfo's first list (flag true)
        /// and to remove each part in its second list (flag false).
        /// </summary>
        public long GetAirplaneImproveTime(Airplane airplane, Vector oldEquipParts)
        {
            Vector[] airplaneImproveInfo = this.GetAirplaneImproveInfo(airplane, oldEquipParts);
            long total = 0L;
            int i;
            for (i = 0; i < airplaneImproveInfo[0].Size(); i++)
            {
                Parts parts = (Parts)airplaneImproveInfo[0].ElementAt(i);
                total += LaboTask.GetWorkTime(airplane, parts, true);
            }
            int j;
            for (j = 0; j < airplaneImproveInfo[1].Size(); j++)
            {
                Parts parts = (Parts)airplaneImproveInfo[1].ElementAt(j);
                total += LaboTask.GetWorkTime(airplane, parts, false);
            }
            return total;
        }

        /// <summary>
        /// Compares the airplane's current parts_[0] with oldEquipParts by reference, one to one,
        /// and returns the shared result buffer. Slot 0 gets current parts missing from the old
        /// list, and slot 1 gets old parts missing from the current ones. Example: old {A, B} and
        /// current {A, C} give {C} and {B}. The matched flags let duplicate references pair off one
        /// at a time. The flag buffer must be at least as long as both lists.
        /// </summary>
        public Vector[] GetAirplaneImproveInfo(Airplane airplane, Vector oldEquipParts)
        {
            Vector[] result = this.getAirplaneImproveInfo_result;
            int i = 0;
            while (i < result.Length)
            {
                result[i].RemoveAllElements();
                i++;
            }
            bool[] matched = this.getAirplaneImproveInfo_buffer;
            Util.ArrayInit(matched, false);
            int j = 0;
            while (j < airplane.parts_[0].Length)
            {
                Parts parts = airplane.parts_[0][j];
                if (parts != null)
                {
                    bool found = false;
                    int k = 0;
                    while (k < oldEquipParts.Size())
                    {
                        Parts oldParts = (Parts)oldEquipParts.ElementAt(k);
                        if (!matched[k])
                        {
                            if (parts == oldParts)
                            {
                                matched[k] = true;
                                found = true;
                                break;
                            }
                        }
                        k++;
                    }
                    if (!found)
                    {
                        result[0].AddElement(parts);
                    }
                }
                j++;
            }
            // The flags are reset because this reverse pass marks airplane slots instead of
            // old-list positions.
            Util.ArrayInit(matched, false);
            int l = 0;
            while (l < oldEquipParts.Size())
            {
                Parts oldParts = (Parts)oldEquipParts.ElementAt(l);
                if (oldParts != null)
                {
                    bool found = false;
                    int m = 0;
                    while (m < airplane.parts_[0].Length)
                    {
                        Parts parts = airplane.parts_[0][m];
                        if (!matched[m])
                        {
                            if (oldParts == parts)
                            {
                                matched[m] = true;
                                found = true;
                                break;
                            }
                        }
                        m++;
                    }
                    if (!found)
                    {
                        result[1].AddElement(oldParts);
                    }
                }
                l++;
            }
            return result;
        }

        /// <summary>
        /// Each row of reinforceSlots is read as {new item index into items_ or -1, 1 to skip the
        /// slot, 1 to pass as the removal flag}. A slot's old item is looked up from its installed
        /// id and quality. Removal time is added when an old item exists and differs from the new
        /// one, and install time is added whenever a new item is given.
        /// </summary>
        public long GetPartsReinforceTime(Parts parts, int[][] reinforceSlots)
        {
            long total = 0L;
            int i = 0;
            while (i < reinforceSlots.Length)
            {
                if (reinforceSlots[i][1] != 1)
                {
                    int oldIndex = this.GetItemIndex(parts.reinforceSlot_[i].itemId_, parts.reinforceSlot_[i].quality_);
                    int newIndex = -1;
                    if (reinforceSlots[i][0] != -1)
                    {
                        newIndex = this.GetItemIndex(this.items_[reinforceSlots[i][0]]);
                    }
                    if (oldIndex != -1 && oldIndex != newIndex)
                    {
                        total += LaboTask.GetWorkTime(parts, this.items_[oldIndex], false, reinforceSlots[i][2] == 1);
                    }
                    if (newIndex != -1)
                    {
                        total += LaboTask.GetWorkTime(parts, this.items_[newIndex], true, false);
                    }
                }
                i++;
            }
            return total;
        }

        /// <summary>
        /// Draws a three-piece bubble bar: the left cap at x, the middle frame repeated over
        /// width-12 from x+8, and the right cap at x+width-4.
        /// </summary>
        public void DrawSideFukidashi(Graphics g, int x, int y, int width)
        {
            this.resCom_.DrawSeb(g, x, y, 91, 0);
            x += 8;
            width -= 12;
            this.DrawSebRepeat(g, this.resCom_, x, y, 91, 1, width);
            this.resCom_.DrawSeb(g, x + width, y, 91, 2);
        }

        /// <summary>
        /// The current clock plus the saved offset in save_.lngs[16]. The raw clock is used when no
        /// save is loaded or while the boot or title form is current.
        /// </summary>
        public static long GetTimeMillis()
        {
            AppData appData = AppData.GetInstance();
            long time = ClockTime.GetTime();
            if (appData.save_ != null)
            {
                FormManager formManager = FormManager.GetInstance();
                FormBase currentForm = formManager.GetCurrentForm();
                if (currentForm != appData.frmBoot_ && currentForm != appData.frmTitle_)
                {
                    time += (long)appData.save_.lngs[16];
                }
            }
            return time;
        }

        public static string GetTimeText(long time)
        {
            return AppData.GetTimeText(time, false);
        }

        /// <summary>
        /// Turns milliseconds into text, clamping negative values to zero. Digital mode gives
        /// HH:MM:SS with hours taken modulo 24, so days are dropped. Otherwise it gives the two
        /// largest units and leaves out the second one when it is zero. Example: 90,061,000 ms
        /// shows as 1 day and 1 hour, and 0 shows as 0 seconds.
        /// </summary>
        public static string GetTimeText(long time, bool digital)
        {
            if (time < 0L)
            {
                time = 0L;
            }
            time /= 1000L;
            String text = String.Empty;
            long seconds = time % 60L;
            time /= 60L;
            long minutes = time % 60L;
            time /= 60L;
            long hours = time % 24L;
            time /= 24L;
            long days = time;
            String result;
            if (digital)
            {
                result = StringUtil.FormatString(JString.ValueOf(hours), 2, '0') + ":" + StringUtil.FormatString(JString.ValueOf(minutes), 2, '0') + ":" + StringUtil.FormatString(JString.ValueOf(seconds), 2, '0');
            }
            else
            {
                if (days > 0L)
                {
                    text += Language.LT("{0}DAY", days);
                    if (hours > 0L)
                    {
                        text += Language.LT("{0}HOURS", hours);
                    }
                }
                else if (hours > 0L)
                {
                    text += Language.LT("{0}HOURS", hours);
                    if (minutes > 0L)
                    {
                        text += Language.LT("{0}MINUTE", minutes);
                    }
                }
                else if (minutes > 0L)
                {
                    text += Language.LT("{0}MINUTE", minutes);
                    if (seconds > 0L)
                    {
                        text += Language.LT("{0}SECOND", seconds);
                    }
                }
                else
                {
                    text += Language.LT("{0}SECOND", seconds);
                }
                result = text;
            }
            return result;
        }

        public static string GetTimeTextUnit(long time)
        {
            return AppData.GetTimeTextUnit(time, false);
        }

        /// <summary>
        /// Gives one truncated unit: seconds under a minute, minutes under an hour, then hours.
        /// Hours are shown up to 99, or, with useDay, up to 24 inclusive, and after that whole
        /// days. Example: 30 hours shows as 30 hours, or as 1 day with useDay.
        /// </summary>
        public static string GetTimeTextUnit(long time, bool useDay)
        {
            if (time < 0L)
            {
                time = 0L;
            }
            time /= 1000L;
            if (time < 60L)
            {
                return Language.LT("{0}SEC", time);
            }
            time /= 60L;
            if (time < 60L)
            {
                return Language.LT("{0}MIN", time);
            }
            time /= 60L;
            if (((!useDay) ? (time < 100L) : (time <= 24L)))
            {
                return Language.LT("{0}HOURS", time);
            }
            time /= 24L;
            return Language.LT("{0}DAYS", time);
        }

        /// <summary>
        /// Splits milliseconds into {ms, seconds, minutes, hours, days} in a shared static array
        /// that the next call overwrites.
        /// </summary>
        public static int[] GetTimeElements(long time)
        {
            if (time < 0L)
            {
                time = 0L;
            }
            int[] result = AppData.getTimeElements_result;
            result[0] = (int)(time % 1000L);
            time /= 1000L;
            result[1] = (int)(time % 60L);
            time /= 60L;
            result[2] = (int)(time % 60L);
            time /= 60L;
            result[3] = (int)(time % 24L);
            time /= 24L;
            result[4] = (int)time;
            return result;
        }

        public int[] GetCalendar(int[] inAry = null, bool currentTimeZone = false)
        {
            return this.GetCalendar(inAry, AppData.GetTimeMillis(), currentTimeZone);
        }

        public int[] GetCalendar(long time, bool currentTimeZone = false)
        {
            return this.GetCalendar(null, time, currentTimeZone);
        }

        /// <summary>
        /// Converts time in the time zone named by sysSave_.strs[9]. The field numbers follow
        /// java.util.Calendar: year, month, day of month, day of week, hour of day, minute, second
        /// and millisecond. The output holds the month as 1-12 and the weekday as 0-6 counting from
        /// Sunday. A null inAry means the shared static array is used. A supplied array needs at
        /// least 8 slots.
        /// </summary>
        public int[] GetCalendar(int[] inAry, long time, bool currentTimeZone = false)
        {
            if (time < 0L)
            {
                time = 0L;
            }
            JTimeZone timeZone = JTimeZone.GetTimeZone((string)this.sysSave_.strs[9]);
            JCalendar calendar = JCalendar.GetInstance(timeZone);
            calendar.SetTime(new JDate(time));
            int year = calendar.Get(1);
            int month = calendar.Get(2) + 1;
            int day = calendar.Get(5);
            int weekday = calendar.Get(7) - 1;
            int hour = calendar.Get(11);
            int minute = calendar.Get(12);
            int second = calendar.Get(13);
            int millis = calendar.Get(14);
            if (AppData.getCalendar_result == null)
            {
                AppData.getCalendar_result = new int[8];
            }
            if (inAry == null)
            {
                inAry = AppData.getCalendar_result;
            }
            inAry[0] = year;
            inAry[1] = month;
            inAry[2] = day;
            inAry[3] = weekday;
            inAry[4] = hour;
            inAry[5] = minute;
            inAry[6] = second;
            inAry[7] = millis;
            return inAry;
        }

        /// <summary>
        /// The reverse of GetCalendar in the same time zone: it takes a 1-based month and turns it
        /// into the calendar's 0-based month. It starts from the offset clock, but every listed
        /// field is overwritten.
        /// </summary>
        public long GetCalendarTime(int year, int month = 1, int day = 1, int hour = 0, int minute = 0, int second = 0, int ms = 0, bool currentTimeZone = false)
        {
            JTimeZone timeZone = JTimeZone.GetTimeZone((string)this.sysSave_.strs[9]);
            JCalendar calendar = JCalendar.GetInstance(timeZone);
            calendar.SetTime(new JDate(AppData.GetTimeMillis()));
            calendar.Set(1, year);
            calendar.Set(2, month - 1);
            calendar.Set(5, day);
            calendar.Set(11, hour);
            calendar.Set(12, minute);
            calendar.Set(13, second);
            calendar.Set(14, ms);
            return calendar.GetTimeInMillis();
        }

        public void DrawNumTime(Graphics g, int x, int y, long time)
        {
            this.DrawNumTime(g, x, y, time, 17);
        }

        /// <summary>
        /// Draws m:ss, or h:mm:ss once there are hours (hours never wrap into days), with 5-pixel
        /// glyphs. The width starts at 20 for m:ss and adds 5 for a second minute digit or padding,
        /// plus 5 per hour digit and its colon. Example: 3,725,000 ms draws 1:02:05 at width 35,
        /// which is then positioned by the anchor.
        /// </summary>
        public void DrawNumTime(Graphics g, int x, int y, long time, int anchor)
        {
            if (time < 0L)
            {
                time = 0L;
            }
            int seconds = (int)(time / 1000L) % 60;
            int minutes = (int)(time / 60L / 1000L) % 60;
            int hours = (int)(time / 60L / 60L / 1000L);
            int width = 20;
            if (hours > 0 || minutes >= 10)
            {
                width += 5;
            }
            if (hours > 0)
            {
                width += 5 + Util.GetNumFigures(hours) * 5;
            }
            int[] anchorPosition = Graphics.GetAnchorPosition(x, y, width, 8, anchor);
            x = anchorPosition[0];
            y = anchorPosition[1];
            if (hours > 0)
            {
                this.DrawNumImage(g, 84, String.Empty, hours, ":", x, y, 0f, 0);
                x += Util.GetNumFigures(hours) * 5 + 5;
            }
            String minutePrefix = String.Empty;
            if (hours > 0 && minutes < 10)
            {
                minutePrefix = "0";
            }
            this.DrawNumImage(g, 84, minutePrefix, minutes, ":", x, y, 0f, 0);
            x += (minutePrefix.Length + Util.GetNumFigures(minutes)) * 5 + 5;
            String secondPrefix = String.Empty;
            if (seconds < 10)
            {
                secondPrefix = "0";
            }
            this.DrawNumImage(g, 84, secondPrefix, seconds, String.Empty, x, y, 0f, 0);
        }

        public String[][] GetAirplaneResourceFiles(AirplaneData airplane)
        {
            return this.GetAirplaneResourceFiles(airplane, airplane.color_);
        }

        /// <summary>
        /// Collects the distinct image files used by every frame's sprites whose image index is 100
        /// or more. The color picks the variant and is clamped to the last one available. Each
        /// entry is a one-element array.
        /// </summary>
        public String[][] GetAirplaneResourceFiles(AirplaneData airplane, int color)
        {
            Vector files = new Vector();
            Seb seb = airplane.GetSeb();
            int frame = 0;
            while (frame < seb.GetMaxFrame())
            {
                int[][] sprites = seb.GetSprites(frame);
                foreach (int[] sprite in sprites)
                {
                    if (sprite[1] >= 100)
                    {
                        int imageIndex = sprite[1];
                        if (this.airplaneImageFiles_[imageIndex] != null)
                        {
                            String file = this.airplaneImageFiles_[imageIndex][ClampMax(color, this.airplaneImageFiles_[imageIndex].Length - 1)];
                            bool found = false;
                            int j = 0;
                            while (j < files.Size())
                            {
                                String[] entry = (String[])files.ElementAt(j);
                                if (entry[0] == file)
                                {
                                    found = true;
                                    break;
                                }
                                j++;
                            }
                            if (!found)
                            {
                                String[] newEntry = new String[]
                                {
                                    file
                                };
                                files.AddElement(newEntry);
                            }
                        }
                    }
                }
                frame++;
            }
            String[][] result = new String[files.Size()][];
            int k = 0;
            while (k < files.Size())
            {
                result[k] = (String[])files.ElementAt(k);
                k++;
            }
            return result;
        }

        /// <summary>
        /// Wraps each owned airplane in a fighter with fixed init arguments and hands the group to
        /// the fighter overload.
        /// </summary>
        public void UpdateAirplaneResource()
        {
            Fighter[] fighters = new Fighter[this.airplanes_.Size()];
            int i = 0;
            int index = 0;
            while (index < this.airplanes_.Size())
            {
                fighters[i] = new Fighter();
                fighters[i].Init(2, (Airplane)this.airplanes_.ElementAt(index), 1, null, 0, 3, 100, false, 0);
                index++;
                i++;
            }
            this.UpdateAirplaneResource(fighters);
        }

        /// <summary>
        /// Same wrapping as the parameterless overload, for a given array of airplanes.
        /// </summary>
        public void UpdateAirplaneResource(Airplane[] airplanes)
        {
            Fighter[] fighters = new Fighter[airplanes.Length];
            int i = 0;
            while (i < fighters.Length)
            {
                fighters[i] = new Fighter();
                fighters[i].Init(2, airplanes[i], 1, null, 0, 3, 100, false, 0);
                i++;
            }
            this.UpdateAirplaneResource(fighters);
        }

        public void UpdateAirplaneResource(Fighter[] fighters)
        {
        }

        public void DrawScaledAirplane(Graphics g, int x, int y, Airplane airplane, int shapePattern, int left, int top, int right, int bottom)
        {
            this.DrawScaledAirplane(g, x, y, airplane, shapePattern, left, top, right, bottom, false, 0);
        }

        /// <summary>
        /// The bounds are made relative to x and y and compared with the shape's render rect {x, y,
        /// w, h}. Each edge that would overflow lowers the percent scale until that edge fits
        /// exactly, so each change only shrinks the scale. Example: a rect starting at -40 with a
        /// left bound of -30 gives 75. Drawing is clipped to the bounds, and the clip is popped
        /// afterwards.
        /// </summary>
        public void DrawScaledAirplane(Graphics g, int x, int y, Airplane airplane, int shapePattern, int left, int top, int right, int bottom, bool shadow, int dir)
        {
            int scale = 100;
            left -= x;
            right -= x;
            top -= y;
            bottom -= y;
            int[] renderRect = Fighter.GetRenderRect(airplane.GetShapePattern(shapePattern), 2, 1f, 0f, dir != 0);
            if (renderRect[0] * scale / 100 < left)
            {
                scale = JMath.Abs(left * 100 / renderRect[0]);
            }
            if ((renderRect[0] + renderRect[2]) * scale / 100 > right)
            {
                scale = JMath.Abs(right * 100 / (renderRect[0] + renderRect[2]));
            }
            if (renderRect[1] * scale / 100 < top)
            {
                scale = JMath.Abs(top * 100 / renderRect[1]);
            }
            if ((renderRect[1] + renderRect[3]) * scale / 100 > bottom)
            {
                scale = JMath.Abs(bottom * 100 / (renderRect[1] + renderRect[3]));
            }
            g.ClipRect(x + left, y + top, right - left, bottom - top, true);
            this.DrawAirplane(g, x, y, 0, 2, airplane, shapePattern, null, 3, scale, shadow, dir, false);
            g.PopClip();
        }

        /// <summary>
        /// Draws nothing for level 0.
        /// </summary>
        public void DrawSkillLevel(Graphics g, float x, float y, SkillData skill, int level, int anchor = 17)
        {
            if (level != 0)
            {
                this.DrawNumImage(g, 88, level, x, y, 0, anchor);
            }
        }

        /// <summary>
        /// These overloads fill the unused arguments with null skill or parts and an action number
        /// of -1.
        /// </summary>
        public BattleTarget[][] MakeTargetMap(FieldUnit unit, Parts parts)
        {
            return this.MakeTargetMap(unit, null, parts, -1, null);
        }

        public BattleTarget[][] MakeTargetMap(FieldUnit unit, SkillData skill, Parts parts)
        {
            return this.MakeTargetMap(unit, skill, parts, -1, null);
        }

        public BattleTarget[][] MakeTargetMap(FieldUnit unit, int cactNo)
        {
            return this.MakeTargetMap(unit, null, null, cactNo, null);
        }
    }
}
