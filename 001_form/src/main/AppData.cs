/*
 * Restores a saved game slot into the AppData fields, writes those fields back out, and builds the
 * new-game state that both paths start from. LoadGame records the slot in the system save and
 * reads the slot's bytes into save_. It then calls NewData to reset every table and list, and
 * reads each numbered section of save_.bins in turn, resolving character and airplane references
 * against tables it has already rebuilt. Afterwards it migrates older saves by the version in
 * ints[12] and recomputes derived values such as photo points and item shortfalls. SaveGame writes
 * the same sections in the layouts LoadGame reads, hands save_ to WriteSave and then empties every
 * section, so between calls the fields, not the bytes, carry the game.
 */
using cfg;
using data;
using game;
using game.room;
using java.io;
using java.lang;
using java.util;
using kairo.common.cfg;
using bririlin.unity;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using system;
using system.coin;
using JTool = java.util.JTool;
using System.Collections.Generic;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Loads slot into the fields. When saveData is null the bytes come from record 1 + slot of
		/// record store 0, so slot 0 reads record 1; a caller may pass bytes instead. The steps run
		/// in a fixed order: challenge stages and map events are read before NewData resets the
		/// tables, and characters and airplanes are read before the sections that refer to them by
		/// index or id. Everything after the finally runs only when reading succeeded; any
		/// exception from the try propagates once the stream and store are closed.
		/// </summary>
		public void LoadGame(int slot, byte[] saveData = null)
        {
            RecordStore recordStore = null;
            ByteArrayInputStream byteArrayInputStream = null;
            this.currentSaveSlot_ = slot;
            // The slot goes into sysSave_.ints[10] and the system save is written before any
            // reading, so the system save names this slot even if the load then throws.
            this.sysSave_.ints[10] = (SecureInt)slot;
            base.SaveSystem();
            // Both goods lists start empty here, before the try, so they are empty rather than
            // stale if reading throws before their own sections are reached.
            this.shopGoods_ = new Vector();
            this.overflowGoods_ = new Vector();
            int count;
            try
            {
                // The store is opened here and closed only in the finally; the bytes themselves
                // come from the static ReadRecord call.
                recordStore = RecordStore.OpenRecordStore(0);
                if (saveData == null)
                {
                    saveData = RecordStore.ReadRecord(0, 1 + this.currentSaveSlot_);
                }
                // A fresh SecureProperty built from the default tables replaces whatever save_
                // held, and Load then fills it from the slot's bytes.
                this.save_ = new SecureProperty(this.defSaveP_, this.defSaveI_, this.defSaveL_, this.defSaveS_, this.defSaveB_);
                this.save_.Load(saveData);
                // Coins parked in ints[47] are credited to MyCoin and the field is zeroed. The
                // zero is what the next SaveGame writes, so a later load of that save does not
                // credit them again.
                if ((int)this.save_.ints[47] > 0)
                {
                    MyCoin myCoin = MyCoin.GetInstance();
                    myCoin.AddCoin((int)this.save_.ints[47], null);
                    this.save_.ints[47] = (SecureInt)0;
                }
                // Challenge stages from any earlier game are cleared out of the table first, so
                // after section 46 the table holds only this save's challenges.
                for (int i = 0; i < this.stageData_.Length; i++)
                {
                    if (this.stageData_[i] != null && this.stageData_[i].IsChallenge())
                    {
                        this.stageData_[i] = null;
                    }
                }
                // Section 46 holds an int count followed by one challenge stage each, as SaveGame
                // writes them with SaveChallenge. A stage whose id_ lies past the table grows the
                // table to id_ + 1, keeping the existing entries: a table of 100 with id_ 120
                // becomes 121 long, and slots 100 to 119 stay null.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[46]);
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    StageData stageData = new StageData();
                    stageData.LoadChallenge(byteArrayInputStream);
                    if (stageData.id_ >= this.stageData_.Length)
                    {
                        StageData[] destinationArray = new StageData[stageData.id_ + 1];
                        System.Array.Copy(this.stageData_, 0, destinationArray, 0, this.stageData_.Length);
                        this.stageData_ = destinationArray;
                    }
                    this.stageData_[stageData.id_] = stageData;
                }
                byteArrayInputStream.Close();
                // Section 48 has the same layout for map events. Existing map events are not
                // cleared first; each read event overwrites the slot of its id_, growing the table
                // the same way as the stages.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[48]);
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    MapEventData mapEventData = new MapEventData();
                    mapEventData.LoadChallenge(byteArrayInputStream);
                    if (mapEventData.id_ >= this.mapEventData_.Length)
                    {
                        MapEventData[] destinationArray = new MapEventData[mapEventData.id_ + 1];
                        System.Array.Copy(this.mapEventData_, 0, destinationArray, 0, this.mapEventData_.Length);
                        this.mapEventData_ = destinationArray;
                    }
                    this.mapEventData_[mapEventData.id_] = mapEventData;
                }
                byteArrayInputStream.Close();
                // NewData runs only after the challenge data is read. It resets every data table
                // and the lists to their new-game state, and it keeps save_ because save_ is no
                // longer null. The sections below are then laid over that state.
                this.NewData();
                // DataPack reading is bracketed by this call and EndDeserialize, which follows the
                // DeserializeFinal calls near the end of the try; every DataPack read from the
                // sections falls inside that span.
                DataPack.BeginDeserialize();
                this.strTable_ = new Vector();
                // The string table is read only from a non-empty section. An empty section leaves
                // strTable_ empty instead of reading a count from no bytes.
                if (this.save_.bins[24].Length > 0)
                {
                    byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[24]);
                    count = StreamUtil.ReadInt(byteArrayInputStream);
                    for (int j = 0; j < count; j++)
                    {
                        this.strTable_.AddElement(StreamUtil.ReadString(byteArrayInputStream));
                    }
                    byteArrayInputStream.Close();
                }
                // Section 3 holds an int count, then for each popup entry a byte key count with
                // that many ints, an int, a string, and a byte argument count with that many ints.
                // Each entry becomes object[]{keys, JInteger, string, args}, which is the shape
                // SaveGame's writer casts back.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[3]);
                this.popupScriptBuffer_ = new Vector();
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    // The key count is a single byte, matching the sbyte SaveGame writes for
                    // keys.Length.
                    int[] popupKeys = new int[StreamUtil.ReadByte(byteArrayInputStream)];
                    for (int k = 0; k < popupKeys.Length; k++)
                    {
                        popupKeys[k] = StreamUtil.ReadInt(byteArrayInputStream);
                    }
                    int byName = StreamUtil.ReadInt(byteArrayInputStream);
                    string byScript = StreamUtil.ReadString(byteArrayInputStream);
                    int argCount = StreamUtil.ReadByte(byteArrayInputStream);
                    int[] popupArgs = new int[argCount];
                    for (int l = 0; l < popupArgs.Length; l++)
                    {
                        popupArgs[l] = StreamUtil.ReadInt(byteArrayInputStream);
                    }
                    // Because SaveGame writes a null script as "" and null args as a zero count, a
                    // reloaded entry always has a string and a possibly empty array here, never
                    // null.
                    this.popupScriptBuffer_.AddElement(new object[]
					{
						popupKeys,
						new JInteger(byName),
						byScript,
						popupArgs
					});
                }
                byteArrayInputStream.Close();
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[17]);
                // The hangar is read into a new Hangar; its DeserializeFinal runs only after the
                // characters and every later section are read.
                this.hangar_ = new Hangar();
                this.hangar_.Deserialize(byteArrayInputStream);
                byteArrayInputStream.Close();
                // Characters are rebuilt from the master characterSource_ and laid out by id
                // through AdjustDataList, so index i holds the character whose id_ is i. Saved
                // state is then read over them by index.
                this.characters_ = new Character[this.characterSource_.Length];
                for (int j = 0; j < this.characterSource_.Length; j++)
                {
                    this.characters_[j] = new Character(j, this.characterSource_[j]);
                }
                this.characters_ = this.AdjustDataList(this.characters_, 0);
                // Section 2 holds an int count, then for each index a boolean presence flag and,
                // when it is true, the character body. SaveGame writes false for null slots, so
                // the saved indices stay aligned with character ids.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[2]);
                count = StreamUtil.ReadInt(byteArrayInputStream);
                int characterCount = ClampMin(this.characters_.Length, count);
                Character[] loadedCharacters = new Character[characterCount];
                // Characters already built are copied into the new array; any saved index left
                // without one gets a bare Character(j) before its body is read.
                JSystem.Arraycopy(this.characters_, 0, loadedCharacters, 0, ClampMax(this.characters_.Length, loadedCharacters.Length));
                for (int j = 0; j < count; j++)
                {
                    // An index at or past the new array's length reads nothing for that entry.
                    if (j < loadedCharacters.Length)
                    {
                        if (loadedCharacters[j] == null)
                        {
                            loadedCharacters[j] = new Character(j);
                        }
                        if (StreamUtil.ReadBoolean(byteArrayInputStream))
                        {
                            loadedCharacters[j].Deserialize(byteArrayInputStream);
                        }
                    }
                }
                this.characters_ = loadedCharacters;
                byteArrayInputStream.Close();
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[16]);
                // Section 16 holds an int count and one character index per member. An index past
                // the table is logged with the index and the table length and then dropped, and
                // only characters whose state_ is 2 join members_.
                this.members_ = new Vector();
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    int memberIndex = StreamUtil.ReadInt(byteArrayInputStream);
                    if (memberIndex >= this.characters_.Length)
                    {
                        this.AddErrorLog("メンバーが消失:" + memberIndex + "/" + this.characters_.Length);
                    }
                    if (memberIndex < this.characters_.Length)
                    {
                        if (this.characters_[memberIndex].state_ == 2)
                        {
                            this.members_.AddElement(this.characters_[memberIndex]);
                        }
                    }
                }
                byteArrayInputStream.Close();
                // Event counters come from sub-property 0 and are cut to the number of events: 120
                // saved counters with 100 events copies the first 100, while fewer saved counters
                // leave the remaining ones at 0.
                this.eventNum_ = new int[this.eventData_.Length];
                count = this.save_.pros[0].ints.Length;
                if (count > this.eventNum_.Length)
                {
                    count = this.eventNum_.Length;
                }
                for (int j = 0; j < count; j++)
                {
                    this.eventNum_[j] = (int)this.save_.pros[0].ints[j];
                }
                // Section 8 holds three airplane lists in a single stream, each an int count
                // followed by the bodies. The third list is read only from saves of version 13 or
                // later; older saves leave trunkAirplanes_ empty.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[8]);
                this.airplanes_ = new Vector();
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    Airplane airplane = new Airplane();
                    airplane.Deserialize(byteArrayInputStream);
                    this.airplanes_.AddElement(airplane);
                }
                this.salvageAirplanes_ = new Vector();
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    Airplane airplane = new Airplane();
                    airplane.Deserialize(byteArrayInputStream);
                    this.salvageAirplanes_.AddElement(airplane);
                }
                this.trunkAirplanes_ = new Vector();
                if ((int)this.save_.ints[12] >= 13)
                {
                    count = StreamUtil.ReadInt(byteArrayInputStream);
                    for (int j = 0; j < count; j++)
                    {
                        Airplane airplane = new Airplane();
                        airplane.Deserialize(byteArrayInputStream);
                        this.trunkAirplanes_.AddElement(airplane);
                    }
                }
                byteArrayInputStream.Close();
                // PatchAirplaneIds runs once all three lists are in place, and before section 23
                // looks the sortie planes up by id through SearchAirplane.
                this.PatchAirplaneIds();
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[9]);
                this.parts_ = new Vector();
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    Parts parts = new Parts();
                    parts.Deserialize(byteArrayInputStream);
                    this.parts_.AddElement(parts);
                }
                byteArrayInputStream.Close();
                // Section 15 holds 2×2×7 = 28 longs with no count. An exception while reading them
                // is swallowed: values already read are kept and the rest stay 0, and loading goes
                // on.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[15]);
                try
                {
                    this.recordReports_ = JTool.MakeArray<long[][][]>(new int[]
					{
						2,
						2,
						7
					});
                    for (int j = 0; j < this.recordReports_.Length; j++)
                    {
                        for (int m = 0; m < this.recordReports_[j].Length; m++)
                        {
                            for (int n = 0; n < this.recordReports_[j][m].Length; n++)
                            {
                                this.recordReports_[j][m][n] = StreamUtil.ReadLong(byteArrayInputStream);
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                byteArrayInputStream.Close();
                // Each entry of GetDataList pairs a BaseData table with its section index, and -1
                // means the table has no section. A section holds a short count, then for each
                // record a short index, an int size and the body. A record whose index is outside
                // the table or whose slot is null is skipped by its size, so the stream stays
                // aligned; a record with index 300 in a table of 250 skips its dataSize bytes.
                object[][] dataList = this.GetDataList();
                for (int j = 0; j < dataList.Length; j++)
                {
                    BaseData[] dataArray = (BaseData[])dataList[j][0];
                    int binIndex = ((JInteger)dataList[j][1]).IntValue();
                    if (binIndex != -1)
                    {
                        if (dataArray != null)
                        {
                            // An empty section leaves that table as NewData set it.
                            if (this.save_.bins[binIndex].Length > 0)
                            {
                                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[binIndex]);
                                count = StreamUtil.ReadShort(byteArrayInputStream);
                                for (int m = 0; m < count; m++)
                                {
                                    int dataIndex = StreamUtil.ReadShort(byteArrayInputStream);
                                    int dataSize = StreamUtil.ReadInt(byteArrayInputStream);
                                    if (dataIndex < dataArray.Length && dataArray[dataIndex] != null)
                                    {
                                        dataArray[dataIndex].Deserialize(byteArrayInputStream);
                                    }
                                    else
                                    {
                                        byteArrayInputStream.Skip(dataSize);
                                    }
                                }
                                byteArrayInputStream.Close();
                            }
                        }
                    }
                }
                // Section 13 holds an int count and then, per object, an int length followed by
                // that many ints. The list read here is emptied again after the finally, together
                // with the sections.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[13]);
                this.objects_ = new Vector();
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    int[] objectValues = new int[StreamUtil.ReadInt(byteArrayInputStream)];
                    for (int m = 0; m < objectValues.Length; m++)
                    {
                        objectValues[m] = StreamUtil.ReadInt(byteArrayInputStream);
                    }
                    this.objects_.AddElement(objectValues);
                }
                byteArrayInputStream.Close();
                // Section 14 holds an int count and one hide frame each. Frames past the array's
                // length are read and discarded, so the stream stays aligned with what SaveGame
                // wrote.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[14]);
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    int hideFrame = StreamUtil.ReadInt(byteArrayInputStream);
                    if (j < this.fukidashiHideFrame_.Length)
                    {
                        this.fukidashiHideFrame_[j] = hideFrame;
                    }
                }
                byteArrayInputStream.Close();
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[20]);
                count = StreamUtil.ReadInt(byteArrayInputStream);
                this.cards_ = new Vector();
                for (int j = 0; j < count; j++)
                {
                    Card card = new Card();
                    card.Deserialize(byteArrayInputStream);
                    this.cards_.AddElement(card);
                }
                byteArrayInputStream.Close();
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[22]);
                count = StreamUtil.ReadInt(byteArrayInputStream);
                this.shopGoods_ = new Vector();
                for (int j = 0; j < count; j++)
                {
                    DataPack dataPack = new DataPack();
                    dataPack.Deserialize(byteArrayInputStream);
                    this.shopGoods_.AddElement(dataPack);
                }
                byteArrayInputStream.Close();
                // Section 23 holds the pilot indices, then the plane ids, then three battle team
                // indices. sortieCount is the current sortiePilots_ length, 4 as NewData leaves
                // it, while saves older than 16 hold 3 of each. A version 15 save therefore holds
                // 3 + 3 + 3 ints and a version 16 save 4 + 4 + 3.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[23]);
                int sortieCount = this.sortiePilots_.Length;
                if ((int)this.save_.ints[12] < 16)
                {
                    sortieCount = 3;
                }
                this.sortiePilots_ = new Character[4];
                this.sortiePlanes_ = new Airplane[4];
                for (int j = 0; j < sortieCount; j++)
                {
                    int pilotIndex = StreamUtil.ReadInt(byteArrayInputStream);
                    // An index of -1 or one past the character table leaves the slot null. Indices
                    // work as ids here because AdjustDataList put each character at its id_.
                    if (pilotIndex != -1 && pilotIndex < this.characters_.Length)
                    {
                        this.sortiePilots_[j] = this.characters_[pilotIndex];
                    }
                    else
                    {
                        this.sortiePilots_[j] = null;
                    }
                }
                for (int j = 0; j < sortieCount; j++)
                {
                    int planeId = StreamUtil.ReadInt(byteArrayInputStream);
                    if (planeId != -1)
                    {
                        // Planes are stored by airplane id_, not by list position, and are found
                        // again through SearchAirplane.
                        this.sortiePlanes_[j] = this.SearchAirplane(planeId);
                    }
                    else
                    {
                        this.sortiePlanes_[j] = null;
                    }
                }
                // Every team slot is cleared first because only three are read; the fourth slot
                // NewData creates stays null.
                for (int j = 0; j < this.battleTeam_.Length; j++)
                {
                    this.battleTeam_[j] = null;
                }
                for (int j = 0; j < 3; j++)
                {
                    int teamIndex = StreamUtil.ReadInt(byteArrayInputStream);
                    if (teamIndex != -1 && teamIndex < this.characters_.Length)
                    {
                        this.battleTeam_[j] = this.characters_[teamIndex];
                    }
                    else
                    {
                        this.battleTeam_[j] = null;
                    }
                }
                byteArrayInputStream.Close();
                // Section 27 holds a byte count and ints for the airplane bonuses, then another
                // byte count and ints for the parts bonuses. The arrays are sized from 7 and from
                // the parts category table, not from the counts.
                this.researchAirplaneBonus_ = new int[7];
                this.researchPartsBonus_ = new int[this.partsCategoryData_.Length];
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[27]);
                count = StreamUtil.ReadByte(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    this.researchAirplaneBonus_[j] = StreamUtil.ReadInt(byteArrayInputStream);
                }
                count = StreamUtil.ReadByte(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    this.researchPartsBonus_[j] = StreamUtil.ReadInt(byteArrayInputStream);
                }
                byteArrayInputStream.Close();
                this.roomObjectEmphasis_ = new Vector();
                // Section 28 holds a byte count, then per entry a byte object id, a byte type, and
                // a presence flag followed by an optional DataPack. Entries become
                // object[]{JInteger, JInteger, DataPack or null}.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[28]);
                count = StreamUtil.ReadByte(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    int objectId = StreamUtil.ReadByte(byteArrayInputStream);
                    int emphasisType = StreamUtil.ReadByte(byteArrayInputStream);
                    DataPack dataPack = null;
                    if (StreamUtil.ReadBoolean(byteArrayInputStream))
                    {
                        dataPack = new DataPack();
                        dataPack.Deserialize(byteArrayInputStream);
                    }
                    this.roomObjectEmphasis_.AddElement(new object[]
					{
						new JInteger(objectId),
						new JInteger(emphasisType),
						dataPack
					});
                }
                byteArrayInputStream.Close();
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[30]);
                // The recruit fields after the flag are present only when it is true; a false flag
                // leaves them as they already were, since NewData resets only recruitRun_.
                this.recruitRun_ = StreamUtil.ReadBoolean(byteArrayInputStream);
                if (this.recruitRun_)
                {
                    count = StreamUtil.ReadInt(byteArrayInputStream);
                    this.recruitRequire_ = new int[count];
                    for (int j = 0; j < this.recruitRequire_.Length; j++)
                    {
                        this.recruitRequire_[j] = StreamUtil.ReadInt(byteArrayInputStream);
                    }
                    this.recruitUser_ = StreamUtil.ReadString(byteArrayInputStream);
                    count = StreamUtil.ReadInt(byteArrayInputStream);
                    this.recruitEntry_ = new byte[count][];
                    for (int j = 0; j < this.recruitEntry_.Length; j++)
                    {
                        // Each recruit entry is read with the same true argument that SaveGame
                        // passes to StreamUtil.Write.
                        this.recruitEntry_[j] = StreamUtil.Read(byteArrayInputStream, true);
                    }
                    this.recruitTimeMax_ = StreamUtil.ReadLong(byteArrayInputStream);
                    this.recruitBegin_ = StreamUtil.ReadLong(byteArrayInputStream);
                }
                byteArrayInputStream.Close();
                // Sections 31 and 32 each hold an int count and then exactly 5 ints per entry with
                // no per-entry length, because SaveGame writes each entry with WriteInts. An entry
                // of any other length would shift everything after it.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[31]);
                this.mercenaryLog_ = new Vector();
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    int[] mercenaryEntry = new int[5];
                    for (int m = 0; m < mercenaryEntry.Length; m++)
                    {
                        mercenaryEntry[m] = StreamUtil.ReadInt(byteArrayInputStream);
                    }
                    this.mercenaryLog_.AddElement(mercenaryEntry);
                }
                byteArrayInputStream.Close();
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[32]);
                this.helperLog_ = new Vector();
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    int[] helperEntry = new int[5];
                    for (int m = 0; m < helperEntry.Length; m++)
                    {
                        helperEntry[m] = StreamUtil.ReadInt(byteArrayInputStream);
                    }
                    this.helperLog_.AddElement(helperEntry);
                }
                byteArrayInputStream.Close();
                // Section 33 holds 5 ints with no count, then an int count of pairs of ints.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[33]);
                this.pupilLoginInfo_ = new int[5];
                for (int j = 0; j < this.pupilLoginInfo_.Length; j++)
                {
                    this.pupilLoginInfo_[j] = StreamUtil.ReadInt(byteArrayInputStream);
                }
                this.pupilLoginItems_ = new Vector();
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    int[] loginItem = new int[2];
                    loginItem[0] = StreamUtil.ReadInt(byteArrayInputStream);
                    loginItem[1] = StreamUtil.ReadInt(byteArrayInputStream);
                    this.pupilLoginItems_.AddElement(loginItem);
                }
                byteArrayInputStream.Close();
                // Section 40 holds a byte count and one character index per pupil. Out-of-range
                // indices are logged with the table length and dropped; unlike members, no state_
                // check applies.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[40]);
                this.pupilList_ = new Vector();
                count = StreamUtil.ReadByte(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    int pupilIndex = StreamUtil.ReadInt(byteArrayInputStream);

                    if (pupilIndex >= this.characters_.Length)
                    {
                        this.AddErrorLog("弟子が消失:" + pupilIndex + "/" + this.characters_.Length);
                    }
                    if (pupilIndex < this.characters_.Length)
                    {
                        this.pupilList_.AddElement(this.characters_[pupilIndex]);
                    }
                }
                byteArrayInputStream.Close();
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[34]);
                this.questList_ = new Vector();
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    Quest quest = new Quest();
                    quest.Deserialize(byteArrayInputStream);
                    this.questList_.AddElement(quest);
                }
                byteArrayInputStream.Close();
                // Every item's stock is reset first. Section 38 lists only items whose stock was
                // above 0, so items absent from it keep the stock their NewGame gives them.
                for (int j = 0; j < this.items_.Length; j++)
                {
                    if (this.items_[j] != null)
                    {
                        this.items_[j].NewGame();
                    }
                }
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[38]);
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    Item item = new Item();
                    item.Deserialize(byteArrayInputStream);
                    // Only the stock is taken from each read Item; it is copied onto the live item
                    // at the read item's id_.
                    this.items_[item.id_].stock_ = item.stock_;
                }
                byteArrayInputStream.Close();
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[36]);
                this.overflowGoods_ = new Vector();
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    DataPack dataPack = new DataPack();
                    dataPack.Deserialize(byteArrayInputStream);
                    this.overflowGoods_.AddElement(dataPack);
                }
                byteArrayInputStream.Close();
                // Section 41 holds one long, then 4×2 longs, four ints and a final long, in the
                // order SaveGame writes them.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[41]);
                this.lastPlayPointDetails_ = JTool.MakeArray<long[][]>(new int[]
				{
					4,
					2
				});
                this.lastPlayPoint_ = StreamUtil.ReadLong(byteArrayInputStream);
                for (int j = 0; j < this.lastPlayPointDetails_.Length; j++)
                {
                    for (int m = 0; m < this.lastPlayPointDetails_[j].Length; m++)
                    {
                        this.lastPlayPointDetails_[j][m] = StreamUtil.ReadLong(byteArrayInputStream);
                    }
                }
                this.playPointDecoId_ = StreamUtil.ReadInt(byteArrayInputStream);
                this.playPointDecoRank_ = StreamUtil.ReadInt(byteArrayInputStream);
                this.playPointClearArea_ = StreamUtil.ReadInt(byteArrayInputStream);
                this.playPointClearStage_ = StreamUtil.ReadInt(byteArrayInputStream);
                this.playPointHighScore_ = StreamUtil.ReadLong(byteArrayInputStream);
                byteArrayInputStream.Close();
                this.backnumber_ = new Vector();
                // The back-number section is read only when present and non-empty; each entry is
                // an int id and a string, kept as object[]{JInteger, string}.
                if (this.save_.bins[44] != null && this.save_.bins[44].Length > 0)
                {
                    byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[44]);
                    count = StreamUtil.ReadInt(byteArrayInputStream);
                    for (int j = 0; j < count; j++)
                    {
                        int backnumberId = StreamUtil.ReadInt(byteArrayInputStream);
                        string value = StreamUtil.ReadString(byteArrayInputStream);
                        this.backnumber_.AddElement(new object[]
						{
							new JInteger(backnumberId),
							value
						});
                    }
                    byteArrayInputStream.Close();
                }
                // Section 45 holds an int count and then that many ints; the array takes its
                // length from the count.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[45]);
                count = StreamUtil.ReadInt(byteArrayInputStream);
                this.advInventoryRecord_ = new int[count];
                for (int j = 0; j < count; j++)
                {
                    this.advInventoryRecord_[j] = StreamUtil.ReadInt(byteArrayInputStream);
                }
                byteArrayInputStream.Close();
                // Section 47 holds the challenge arrays and values in SaveGame's order, with the
                // same 4 argument passed to ReadArray that WriteArray gets. The co-op player
                // exists only when the flag before it is true, otherwise challengeCoop_ stays
                // null.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[47]);
                this.challengePilots_ = StreamUtil.ReadArray<int[]>(byteArrayInputStream, 4);
                this.challengePlanes_ = StreamUtil.ReadArray<int[]>(byteArrayInputStream, 4);
                this.challengeStage_ = StreamUtil.ReadInt(byteArrayInputStream);
                this.challengeStart_ = StreamUtil.ReadInt(byteArrayInputStream);
                this.challengeItems_ = StreamUtil.ReadArray<int[]>(byteArrayInputStream, 4);
                this.challengeLunch_ = StreamUtil.ReadInt(byteArrayInputStream);
                this.challengeLunchTicket_ = StreamUtil.ReadBoolean(byteArrayInputStream);
                this.challengeCoop_ = null;
                if (StreamUtil.ReadBoolean(byteArrayInputStream))
                {
                    this.challengeCoop_ = new LobbyPlayer();
                    this.challengeCoop_.Deserialize(byteArrayInputStream);
                }
                byteArrayInputStream.Close();
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[51]);
                // The touch guide is read into a fresh 31×2 array that is passed in.
                this.touchGuide_ = (int[][])StreamUtil.ReadArray(byteArrayInputStream, JTool.MakeArray<int[][]>(new int[]
				{
					31,
					2
				}), 4);
                byteArrayInputStream.Close();
                // Sections 53, 54, 56 and 57 are read only when non-empty; an empty one leaves its
                // collection empty instead of reading a count from no bytes.
                this.lotteryGiftBuffer_ = new System.Collections.Generic.List<DataPack>();
                if (this.save_.bins[53].Length > 0)
                {
                    byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[53]);
                    count = StreamUtil.ReadInt(byteArrayInputStream);
                    for (int j = 0; j < count; j++)
                    {
                        DataPack dataPack = new DataPack();
                        dataPack.Deserialize(byteArrayInputStream);
                        this.lotteryGiftBuffer_.Add(dataPack);
                    }
                    byteArrayInputStream.Close();
                }
                this.usingItems_ = new System.Collections.Generic.List<long[]>();
                if (this.save_.bins[54] != null && this.save_.bins[54].Length > 0)
                {
                    byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[54]);
                    this.usingItems_ = new System.Collections.Generic.List<long[]>(StreamUtil.ReadArray<long[][]>(byteArrayInputStream, 4));
                    byteArrayInputStream.Close();
                }
                this.trialEvents_ = new TrialEvent[0];
                if (this.save_.bins[56] != null && this.save_.bins[56].Length > 0)
                {
                    byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[56]);
                    this.trialEvents_ = StreamUtil.ReadArray<TrialEvent[]>(byteArrayInputStream, 4);
                    byteArrayInputStream.Close();
                }
                this.compensations_ = new System.Collections.Generic.List<string>();
                if (this.save_.bins[57] != null && this.save_.bins[57].Length > 0)
                {
                    byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[57]);
                    this.compensations_ = new System.Collections.Generic.List<string>(StreamUtil.ReadArray<string[]>(byteArrayInputStream, 4));
                    byteArrayInputStream.Close();
                }
                // Both arena logs start empty before section 58 is read.
                for (int j = 0; j < this.arenaLog_.Length; j++)
                {
                    this.arenaLog_[j] = new System.Collections.Generic.List<ArenaLog>();
                }
                // Section 58 holds the two arena log arrays one after the other, and each entry's
                // UnpackInfo runs after both are read. Any exception in reading or unpacking
                // clears both logs, and is logged only when Config.PRINT is set, so the rest of
                // the load goes on.
                try
                {
                    if (this.save_.bins[58] != null && this.save_.bins[58].Length > 0)
                    {
                        byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[58]);
                        this.arenaLog_[0] = new System.Collections.Generic.List<ArenaLog>(StreamUtil.ReadArray<ArenaLog[]>(byteArrayInputStream, 4));
                        this.arenaLog_[1] = new System.Collections.Generic.List<ArenaLog>(StreamUtil.ReadArray<ArenaLog[]>(byteArrayInputStream, 4));
                        byteArrayInputStream.Close();
                    }
                    for (int j = 0; j < this.arenaLog_.Length; j++)
                    {
                        for (int m = 0; m < this.arenaLog_[j].Count; m++)
                        {
                            this.arenaLog_[j][m].UnpackInfo();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    if (Config.PRINT)
                    {
                        Log.Info(ex);
                    }
                    for (int j = 0; j < this.arenaLog_.Length; j++)
                    {
                        this.arenaLog_[j].Clear();
                    }
                }
                this.delayEvents_ = new Vector();
                // Section 0 holds an int count and the delay events' bodies.
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[0]);
                count = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < count; j++)
                {
                    DelayEvent delayEvent = new DelayEvent();
                    delayEvent.Deserialize(byteArrayInputStream);
                    this.delayEvents_.AddElement(delayEvent);
                }
                byteArrayInputStream.Close();
                // InitCheckScriptData rebuilds checkScriptData_ and a zeroed checkScriptIndex_,
                // one slot per timing. Section 25 then supplies the wait and one int per slot with
                // no count, so it reads back correctly only while the number of timings matches
                // the number in force when it was saved.
                this.InitCheckScriptData();
                byteArrayInputStream = new ByteArrayInputStream(this.save_.bins[25]);
                this.checkScriptWait_ = StreamUtil.ReadInt(byteArrayInputStream);
                for (int j = 0; j < this.checkScriptIndex_.Length; j++)
                {
                    this.checkScriptIndex_[j] = StreamUtil.ReadInt(byteArrayInputStream);
                }
                byteArrayInputStream.Close();
                KairoService kairoService = KairoService.GetInstance();
                // Section 26 is handed whole to KairoService, which is the same section SaveGame
                // fills from KairoService.SaveGame.
                kairoService.LoadGame(this.save_.bins[26]);
                // DeserializeFinal runs on the characters and then on the hangar only after every
                // section is read, and before EndDeserialize closes the DataPack span.
                for (int j = 0; j < this.characters_.Length; j++)
                {
                    if (this.characters_[j] != null)
                    {
                        this.characters_[j].DeserializeFinal();
                    }
                }
                this.hangar_.DeserializeFinal();
                DataPack.EndDeserialize();
                // Airplane, parts and item data still at state_ 0 but carrying flag 1 are marked
                // found, walking each table from the end. NewData did the same before the load,
                // and repeating it here covers data whose loaded state_ went back to 0.
                for (int j = this.airplaneData_.Length - 1; j >= 0; j--)
                {
                    if (this.airplaneData_[j] != null && this.airplaneData_[j].state_ == 0 && this.airplaneData_[j].Check(1))
                    {
                        this.airplaneData_[j].Find(false);
                    }
                }
                for (int j = this.partsData_.Length - 1; j >= 0; j--)
                {
                    if (this.partsData_[j] != null && this.partsData_[j].state_ == 0 && this.partsData_[j].Check(1))
                    {
                        this.partsData_[j].Find(false);
                    }
                }
                for (int j = this.itemData_.Length - 1; j >= 0; j--)
                {
                    if (this.itemData_[j] != null && this.itemData_[j].state_ == 0 && this.itemData_[j].Check(1))
                    {
                        this.itemData_[j].Find(false);
                    }
                }
                this.UpdateAirplaneImages(true);
                // Each character's skill level maximum is recomputed, and any equipped skill whose
                // skill type is not 1 is unequipped by setting its slot to -1.
                for (int j = 0; j < this.characters_.Length; j++)
                {
                    if (this.characters_[j] != null)
                    {
                        Character character = this.characters_[j];
                        character.UpdateSkillLevelMax();
                        for (int k = 0; k < character.equipSkill_.Length; k++)
                        {
                            if (character.equipSkill_[k] != -1 && this.skillData_[character.equipSkill_[k]].GetSkillType() != 1)
                            {
                                character.equipSkill_[k] = -1;
                            }
                        }
                    }
                }
                // Saves older than version 11 are migrated by setting state 1 on creatures the
                // player has already been able to meet. That covers random appearances and bosses
                // of stages at state_ 2 in areas whose state_ is not 0, enemies of map events
                // whose state_ is not 0, bosses of quests at state_ 3, and every creature with a
                // photo rank.
                if ((int)this.save_.ints[12] < 11)
                {
                    for (int n = 0; n < this.areaData_.Length; n++)
                    {
                        AreaData areaData = this.areaData_[n];
                        if (areaData != null)
                        {
                            if (areaData.state_ != 0)
                            {
                                for (int s = 0; s < areaData.stages_.Length; s++)
                                {
                                    StageData stageData = this.stageData_[areaData.stages_[s]];
                                    if (stageData.state_ == 2)
                                    {
                                        int progress = 0;
                                        if (areaData.stages_.Length - 1 > 0)
                                        {
                                            progress = stageData.stageNo_ * 100 / (areaData.stages_.Length - 1);
                                        }
                                        foreach (int[] creatureEntry in stageData.GetCreatures())
                                        {
                                            if (creatureEntry[0] != -1)
                                            {
                                                int creatureId = creatureEntry[0];
                                                CreatureData creatureData = this.creatureData_[creatureId];
                                                if (!creatureData.lockRandomAppear_)
                                                {
                                                    // The appearance rate is read from column 4 plus the
                                                    // stage number, passed through ClampMax with the
                                                    // entry's last column index. A creature counts only
                                                    // when column 3 is not 1 and the rate is above 0,
                                                    // and never when lockRandomAppear_ is set.
                                                    int appearRate = creatureEntry[ClampMax(4 + stageData.stageNo_, creatureEntry.Length - 1)];
                                                    if (creatureEntry[3] != 1 && appearRate > 0)
                                                    {
                                                        creatureData.ChangeState(1);
                                                    }
                                                }
                                            }
                                        }
                                        for (int b = 0; b < stageData.boss_.Length; b++)
                                        {
                                            int bossId = stageData.boss_[b][0];
                                            if (bossId != -1)
                                            {
                                                this.creatureData_[bossId].ChangeState(1);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    for (int n = 0; n < this.mapEventData_.Length; n++)
                    {
                        MapEventData mapEventData = this.mapEventData_[n];
                        if (mapEventData != null && mapEventData.state_ != 0 && mapEventData.enemy_ != null)
                        {
                            for (int k = 0; k < mapEventData.enemy_.Length; k++)
                            {
                                int enemyId = mapEventData.enemy_[k][0];
                                if (enemyId != -1)
                                {
                                    this.creatureData_[enemyId].ChangeState(1);
                                }
                            }
                        }
                    }
                    for (int n = 0; n < this.questData_.Length; n++)
                    {
                        QuestData questData = this.questData_[n];
                        if (questData != null && questData.state_ == 3 && questData.boss_ != null)
                        {
                            for (int k = 0; k < questData.boss_.Length; k++)
                            {
                                int bossId = questData.boss_[k][0];
                                if (bossId != -1)
                                {
                                    this.creatureData_[bossId].ChangeState(1);
                                }
                            }
                        }
                    }
                    for (int n = 0; n < this.creatureData_.Length; n++)
                    {
                        CreatureData creatureData = this.creatureData_[n];
                        if (creatureData != null && creatureData.photoBestRank_ != -1)
                        {
                            creatureData.ChangeState(1);
                        }
                    }
                }
                // The photo point sum in ints[SAVEI_PHOTO_POINT] is rebuilt from scratch on every load, counting
                // only photographed creatures without flag 512. It is not trusted from the save.
                this.save_.ints[SAVEI_PHOTO_POINT] = (SecureInt)0;
                for (int i = 0; i < this.creatureData_.Length; i++)
                {
                    CreatureData creatureData = this.creatureData_[i];
                    if (creatureData != null && !creatureData.Check(512) && creatureData.photoBestRank_ != -1)
                    {
                        this.save_.ints[SAVEI_PHOTO_POINT] = (SecureInt)((int)this.save_.ints[SAVEI_PHOTO_POINT] + creatureData.photoPoint_);
                    }
                }
                // UpdatePhotoBonus runs only after the photo point sum above is rebuilt.
                this.UpdatePhotoBonus();
                // Bits of ints[149] are set by save version: bit 1 for saves older than 7, and bit
                // 2 for saves older than 9 whose challenge area is not at state 0. ints[150] is
                // then ORed with ints[149], so it gathers every bit ever set there.
                if ((int)this.save_.ints[12] < 7)
                {
                    this.save_.ints[149] = (SecureInt)((int)this.save_.ints[149] | 1);
                }
                if ((int)this.save_.ints[12] < 9 && this.challengeArea_.state_ != 0)
                {
                    this.save_.ints[149] = (SecureInt)((int)this.save_.ints[149] | 2);
                }
                this.save_.ints[150] = (SecureInt)((int)this.save_.ints[150] | (int)this.save_.ints[149]);
            }
            finally
            {
                // The finally closes the last open stream and the record store whether reading
                // finished or threw; it does not catch, so a failure still reaches the caller.
                if (byteArrayInputStream != null)
                {
                    byteArrayInputStream.Close();
                }
                byteArrayInputStream = null;
                if (recordStore != null)
                {
                    recordStore.CloseRecordStore();
                }
                recordStore = null;
            }
            // With the load done, the objects list and every section are emptied; the fields now
            // carry the game, as they do after SaveGame.
            this.objects_.RemoveAllElements();
            for (int i = 0; i < this.save_.bins.Length; i++)
            {
                this.save_.bins[i] = new byte[0];
            }
            this.isLoginPupil_ = false;
            // When campaign 103 has a total count in slot 0, every game data entry with pid_ 25 is
            // set to state 1.
            if (this.campaignData_[103].totalCount_[0] > 0)
            {
                for (int i = 0; i < this.gameData_.Length; i++)
                {
                    if (this.gameData_[i] != null)
                    {
                        if (this.gameData_[i].pid_ == 25)
                        {
                            this.gameData_[i].ChangeState(1);
                        }
                    }
                }
            }
            // ints[72] is checked against the character table length, and a value past it becomes
            // -1.
            if ((int)this.save_.ints[72] >= this.characters_.Length)
            {
                this.save_.ints[72] = (SecureInt)(-1);
            }
            // The load time is stored in lngs[SAVEL_CONSIDER_PLAY_MILLSTIME].
            this.save_.lngs[SAVEL_CONSIDER_PLAY_MILLSTIME] = (SecureLong)GetTimeMillis();
            // A quest whose first prize unpacks to item id 0 with an amount of 0 or less gets a
            // money amount here. The amount is a random base from RandomChoiceMoney scaled by the
            // gap between the quest level and ints[24].
            for (int i = 0; i < this.questList_.Size(); i++)
            {
                Quest quest = (Quest)this.questList_.ElementAt(i);
                if (quest.prizeItems_.Length >= 2)
                {
                    DataPack dataPack = this.UnpackElements(quest.prizeItems_[0]);
                    ItemData itemData = dataPack.GetItemData(true);
                    if (itemData != null && itemData.id_ == 0 && quest.prizeItems_[1] <= 0)
                    {
                        long money = this.RandomChoiceMoney();
                        // ratio starts at 100 plus 10 per level of difference. Below 50 and above
                        // 200 the excess is halved, with a floor of 20. A gap of -2 gives 80, -7
                        // gives 30 and then 40, -10 gives 0 and then 25, -15 gives -50, then 0,
                        // then 20, and +15 gives 250 and then 225.
                        int levelDiff = quest.level_ - (int)this.save_.ints[24];
                        int ratio = 100 + levelDiff * 10;
                        if (ratio < 50)
                        {
                            ratio = 50 + (ratio - 50) / 2;
                        }
                        if (ratio > 200)
                        {
                            ratio = 200 + (ratio - 200) / 2;
                        }
                        if (ratio < 20)
                        {
                            ratio = 20;
                        }
                        // The money is scaled by the ratio, passed through ClampMax with
                        // 1073741823, and rounded down to a multiple of 50: 1234 at ratio 80 gives
                        // 987 and then 950.
                        money = money * ratio / 100L;
                        money = ClampMax(money, 1073741823L) / 50L * 50L;
                        quest.prizeItems_[1] = (int)money;
                    }
                }
            }
            // On every load, whatever the version, a creature still at state 0 that has a photo
            // rank is moved to state 1.
            for (int i = 0; i < this.creatureData_.Length; i++)
            {
                CreatureData creatureData = this.creatureData_[i];
                if (creatureData != null && creatureData.state_ == 0 && creatureData.photoBestRank_ != -1)
                {
                    creatureData.ChangeState(1);
                }
            }
            // A negative experience value is raised to 0.
            for (int i = 0; i < this.characters_.Length; i++)
            {
                if (this.characters_[i] != null && this.characters_[i].exp_ < 0L)
                {
                    this.characters_[i].exp_ = 0L;
                }
            }
            // The check for timing 6 restarts from its first entry on every load.
            // InitCheckScriptData always makes at least 7 timings, so the slot exists.
            this.checkScriptIndex_[6] = 0;
            // For each item the table holds five columns: [0] is current stock plus grants already
            // queued, [1] is prize amounts not yet received, [2] is all prize amounts, [3] is
            // level-up needs of levels not yet reached, and [4] is all level-up needs. Only
            // category 6 items are counted.
            int[][] stockTable = JTool.MakeArray<int[][]>(new int[]
			{
				this.itemData_.Length,
				5
			});
            for (int n = 0; n < this.itemData_.Length; n++)
            {
                if (this.itemData_[n] != null)
                {
                    stockTable[n][0] = (int)this.itemData_[n].GetStock();
                }
            }
            // A quest prize counts as unreceived in [1] while the quest's state_ is not 3.
            for (int i = 0; i < this.questData_.Length; i++)
            {
                QuestData questData = this.questData_[i];
                if (questData != null && questData.prizeItems_.Length > 0)
                {
                    DataPack dataPack = this.UnpackElements(questData.prizeItems_[0]);
                    if (dataPack != null)
                    {
                        ItemData itemData = dataPack.GetItemData(true);
                        if (itemData != null && itemData.category_ == 6)
                        {
                            stockTable[itemData.id_][2] += questData.prizeItems_[1];
                            if (questData.state_ != 3)
                            {
                                stockTable[itemData.id_][1] += questData.prizeItems_[1];
                            }
                        }
                    }
                }
            }
            // A stage's first and achievement prizes count as unreceived until their acquire flags
            // are set. A first prize that does not unpack moves straight to the next stage, which
            // also skips that stage's achievement prize.
            for (int n = 0; n < this.stageData_.Length; n++)
            {
                StageData stageData = this.stageData_[n];
                if (stageData != null)
                {
                    if (stageData.firstPrizeItem_ != -1)
                    {
                        DataPack dataPack = this.UnpackElements(stageData.firstPrizeItem_);
                        if (dataPack == null)
                        {
                            continue;
                        }
                        ItemData itemData = dataPack.GetItemData(true);
                        if (itemData != null && itemData.category_ == 6)
                        {
                            stockTable[itemData.id_][2] += stageData.firstPrizeItemNum_;
                            if (!stageData.acquireFirstPrize_)
                            {
                                stockTable[itemData.id_][1] += stageData.firstPrizeItemNum_;
                            }
                        }
                    }
                    if (stageData.achievePrizeItem_ != -1)
                    {
                        DataPack dataPack = this.UnpackElements(stageData.achievePrizeItem_);
                        if (dataPack != null)
                        {
                            ItemData itemData = dataPack.GetItemData(true);
                            if (itemData != null && itemData.category_ == 6)
                            {
                                stockTable[itemData.id_][2] += stageData.achievePrizeItemNum_;
                                if (!stageData.acquireAchievePrize_)
                                {
                                    stockTable[itemData.id_][1] += stageData.achievePrizeItemNum_;
                                }
                            }
                        }
                    }
                }
            }
            // A decoration's rank r prize counts as unreceived when acquireRank_ is at or below r:
            // with acquireRank_ 2, the prizes of ranks 2 and up count.
            for (int n = 0; n < this.decorationData_.Length; n++)
            {
                DecorationData decorationData = this.decorationData_[n];
                if (decorationData != null)
                {
                    for (int r = 0; r < decorationData.GetRankMax(); r++)
                    {
                        DataPack dataPack = this.UnpackElements(decorationData.prizeItems_[r][0]);
                        if (dataPack != null)
                        {
                            ItemData itemData = dataPack.GetItemData(true);
                            if (itemData != null && itemData.category_ == 6)
                            {
                                stockTable[itemData.id_][2] += decorationData.prizeItems_[r][1];
                                if (decorationData.acquireRank_ <= r)
                                {
                                    stockTable[itemData.id_][1] += decorationData.prizeItems_[r][1];
                                }
                            }
                        }
                    }
                }
            }
            // A town item counts its column 5 amount in [2], and that amount less buyItemNum_ in
            // [1].
            for (int n = 0; n < this.townData_.Length; n++)
            {
                TownData townData = this.townData_[n];
                if (townData != null)
                {
                    for (int k = 0; k < townData.items_.Length; k++)
                    {
                        DataPack dataPack = this.UnpackElements(townData.items_[k][0]);
                        if (dataPack != null)
                        {
                            ItemData itemData = dataPack.GetItemData(true);
                            if (itemData != null && itemData.category_ == 6)
                            {
                                count = townData.items_[k][5] - townData.buyItemNum_[k];
                                stockTable[itemData.id_][2] += townData.items_[k][5];
                                stockTable[itemData.id_][1] += count;
                            }
                        }
                    }
                }
            }
            // Each level-up step names an item index in column 0 and an amount in column 1. Steps
            // at or above the technology's current level add to [3]: at level 3, steps 3 onward
            // count.
            for (int n = 0; n < this.technologyData_.Length; n++)
            {
                TechnologyData technologyData = this.technologyData_[n];
                for (int k = 0; k < technologyData.levelups_.Length; k++)
                {
                    if (technologyData.levelups_[k][0] != -1)
                    {
                        stockTable[technologyData.levelups_[k][0]][4] += technologyData.levelups_[k][1];
                        if (technologyData.level_ <= k)
                        {
                            stockTable[technologyData.levelups_[k][0]][3] += technologyData.levelups_[k][1];
                        }
                    }
                }
            }
            // Queued popups whose first key is 27 are item grants, with keys[1] as the item and
            // keys[2] as the amount. Their amount joins [0], so a grant already queued is not
            // queued again on the next load. keys[1] is used as a plain item index when it does
            // not unpack.
            for (int i = 0; i < this.popupScriptBuffer_.Size(); i++)
            {
                object[] popupEntry = (object[])this.popupScriptBuffer_.ElementAt(i);
                int[] entryKeys = (int[])popupEntry[0];
                if (0 < entryKeys.Length && entryKeys[0] == 27)
                {
                    ItemData itemData = null;
                    DataPack dataPack = this.UnpackElements(entryKeys[1]);
                    if (dataPack != null)
                    {
                        itemData = dataPack.GetItemData(true);
                    }
                    else
                    {
                        itemData = this.itemData_[entryKeys[1]];
                    }
                    if (itemData != null && itemData.category_ == 6)
                    {
                        stockTable[itemData.id_][0] += entryKeys[2];
                    }
                }
            }
            // The shortfall is [3] − [1] − [0], and only a positive one is granted through a popup
            // with the same {27, id, amount} keys. For example, 10 still needed for level-ups,
            // with 4 in unreceived prizes and 3 held, grants 3.
            for (int n = 0; n < stockTable.Length; n++)
            {
                if (this.itemData_[n] != null && this.itemData_[n].category_ == 6)
                {
                    count = stockTable[n][3] - stockTable[n][1] - stockTable[n][0];
                    if (count > 0)
                    {
                        ItemData itemData = this.itemData_[n];
                        this.AddPopupScriptBuffer(-1, new int[]
						{
							27,
							itemData.id_,
							count
						}, 0, Language.LT("『<co=60,100,200><0></co> <1>個』を取得", itemData.name_ + "\t" + count), -1, 1);
                    }
                }
            }
            // Saves older than 14 reset campaign 103's slot 1 counters when it is at state 1 with
            // a slot 1 total, and set ints[158] to 1 when its slot 0 total is above 0.
            if ((int)this.save_.ints[12] < 14)
            {
                CampaignData campaignData = this.campaignData_[103];
                if (campaignData.state_ == 1 && campaignData.totalCount_[1] > 0)
                {
                    campaignData.totalCount_[1] = 0;
                    campaignData.dayCount_[1] = 0;
                    campaignData.periodCount_[1] = 0;
                }
                if (campaignData.totalCount_[0] > 0)
                {
                    this.save_.ints[158] = (SecureInt)1;
                }
            }
            // A quest whose client character has no name gets a random client from the characters
            // with bit 1 of groupBits_ set, and the new client_ is that character's id_.
            for (int i = 0; i < this.questList_.Size(); i++)
            {
                Quest quest = (Quest)this.questList_.ElementAt(i);
                if (0 <= quest.client_ && quest.client_ < this.characters_.Length)
                {
                    Character character = this.characters_[quest.client_];
                    if (character.name_ == null || character.name_.Length <= 0)
                    {
                        List<Character> list = new List<Character>();
                        for (int k = 0; k < this.characters_.Length; k++)
                        {
                            if (this.characters_[k] != null && (this.characters_[k].groupBits_ & 1) != 0)
                            {
                                list.Add(this.characters_[k]);
                            }
                        }
                        quest.client_ = list[Util.Random(list.Count)].id_;
                    }
                }
            }

            // When MyConfig.PATCH is set, quest 106 is at state 3 and FLAG_LABORATORY is not set,
            // its success script runs again unless a delay event with the script's delay id is
            // already queued. The newest delay event's wait_ then goes through ClampMax with 5.
            if (MyConfig.PATCH)
            {
                QuestData questData = this.questData_[106];
                if (!this.Check(AppData.FLAG_LABORATORY) && questData.state_ == 3)
                {
                    bool pending = false;
                    for (int j = 0; j < this.delayEvents_.Size(); j++)
                    {
                        DelayEvent delayEvent = (DelayEvent)this.delayEvents_.ElementAt(j);
                        if (delayEvent.delayId_ != -1 && delayEvent.delayId_ == this.GetDelayId(questData.successScript_))
                        {
                            pending = true;
                            break;
                        }
                    }
                    if (!pending)
                    {
                        this.ExecuteScript(questData.successScript_, true, null, null, 0);
                        if (this.delayEvents_.Size() > 0)
                        {
                            DelayEvent delayEvent = (DelayEvent)this.delayEvents_.LastElement();
                            delayEvent.wait_ = ClampMax(delayEvent.wait_, 5);
                        }
                    }
                }
            }
            // On platform 2, item 485 is marked found when it is still at state 0.
            if (GetPlatform() == 2)
            {
                if (this.itemData_[485].state_ == 0)
                {
                    this.itemData_[485].Find(false);
                }
            }
        }

        /// <summary>
        /// Save format written by SaveGame; LoadGame migrates saves older than 16.
        /// </summary>
        public const int SAVE_VERSION = 16;

        /// <summary>
        /// Saves the game into the current slot, in the sections LoadGame reads back. auto shows
        /// the save mark; system also writes the system save.
        /// </summary>
        public void SaveGame(bool auto, bool system)
        {
            // saveLine_ marks how far the save has got, and AutoSave puts it in its error log. A
            // logged 5 means the throw came from sections 8, 9 or 15, between the marks 5 and 6.
            // It goes back to 0 only after a full save.
            saveLine_ = 1;
            // The version stamped here is what LoadGame's ints[12] checks read back.
            this.save_.ints[12] = (SecureInt)SAVE_VERSION;
            long now = GetTimeMillis();
            this.save_.lngs[SAVEL_TOTAL_PLAY_MILLSTIME] = (SecureLong)this.GetPlayTime();
            // The consider time gets the current time, the same field LoadGame and NewData set
            // when a game starts.
            this.save_.lngs[SAVEL_CONSIDER_PLAY_MILLSTIME] = (SecureLong)now;
            saveLine_ = 2;
            // Only stages that report IsChallenge are written, as an int count and then each
            // SaveChallenge, matching LoadChallenge in LoadGame.
            this.save_.bins[46] = MakeBin(os =>
            {
                Vector challenges = new Vector();
                for (int i = 0; i < this.stageData_.Length; i++)
                {
                    if (this.stageData_[i] != null && this.stageData_[i].IsChallenge())
                    {
                        challenges.AddElement(this.stageData_[i]);
                    }
                }
                StreamUtil.WriteInt(os, challenges.Size());
                for (int i = 0; i < challenges.Size(); i++)
                {
                    ((StageData)challenges.ElementAt(i)).SaveChallenge(os);
                }
            });
            // map events added for challenges carry flag 16
            this.save_.bins[48] = MakeBin(os =>
            {
                Vector events = new Vector();
                for (int i = 0; i < this.mapEventData_.Length; i++)
                {
                    if (this.mapEventData_[i] != null && this.mapEventData_[i].Check(16))
                    {
                        events.AddElement(this.mapEventData_[i]);
                    }
                }
                StreamUtil.WriteInt(os, events.Size());
                for (int i = 0; i < events.Size(); i++)
                {
                    ((MapEventData)events.ElementAt(i)).SaveChallenge(os);
                }
            });
            saveLine_ = 3;
            this.save_.bins[24] = MakeBin(os =>
            {
                StreamUtil.WriteInt(os, this.strTable_.Size());
                for (int i = 0; i < this.strTable_.Size(); i++)
                {
                    StreamUtil.WriteString(os, (string)this.strTable_.ElementAt(i));
                }
            });
            // Popup entries are written as LoadGame reads them. A null script becomes "" and null
            // args become a zero count, so a reloaded entry never has nulls there.
            this.save_.bins[3] = MakeBin(os =>
            {
                StreamUtil.WriteInt(os, this.popupScriptBuffer_.Size());
                for (int i = 0; i < this.popupScriptBuffer_.Size(); i++)
                {
                    object[] entry = (object[])this.popupScriptBuffer_.ElementAt(i);
                    int[] keys = (int[])entry[0];
                    StreamUtil.WriteByte(os, (sbyte)keys.Length);
                    for (int k = 0; k < keys.Length; k++)
                    {
                        StreamUtil.WriteInt(os, keys[k]);
                    }
                    StreamUtil.WriteInt(os, ((JInteger)entry[1]).IntValue());
                    StreamUtil.WriteString(os, entry[2] == null ? "" : (string)entry[2]);
                    int[] args = (int[])entry[3];
                    int argCount = args == null ? 0 : args.Length;
                    StreamUtil.WriteByte(os, (sbyte)argCount);
                    for (int k = 0; k < argCount; k++)
                    {
                        StreamUtil.WriteInt(os, args[k]);
                    }
                }
            });
            saveLine_ = 4;
            this.save_.bins[17] = MakeBin(os => this.hangar_.Serialize(os));
            // Every character slot is written with a presence flag, so a null slot takes one false
            // byte and later indices stay aligned with ids.
            this.save_.bins[2] = MakeBin(os =>
            {
                StreamUtil.WriteInt(os, this.characters_.Length);
                for (int i = 0; i < this.characters_.Length; i++)
                {
                    StreamUtil.WriteBoolean(os, this.characters_[i] != null);
                    if (this.characters_[i] != null)
                    {
                        this.characters_[i].Serialize(os);
                    }
                }
            });
            // Members are written as an int count and ids; the pupil list below uses a byte count,
            // matching the ReadByte LoadGame uses for section 40.
            this.save_.bins[16] = MakeBin(os => WriteCharacterIds(os, this.members_, false));
            // event counters go in sub-property 0
            this.save_.pros[0] = new SecureProperty(null, this.eventNum_, new long[0], new string[0], new byte[0][]);
            saveLine_ = 5;
            // All three airplane lists are always written, so a save of this version always
            // carries the trunk list that LoadGame reads from version 13 on.
            this.save_.bins[8] = MakeBin(os =>
            {
                WriteList(os, this.airplanes_, o => ((Airplane)o).Serialize(os));
                WriteList(os, this.salvageAirplanes_, o => ((Airplane)o).Serialize(os));
                WriteList(os, this.trunkAirplanes_, o => ((Airplane)o).Serialize(os));
            });
            this.save_.bins[9] = MakeBin(os => WriteList(os, this.parts_, o => ((Parts)o).Serialize(os)));
            // The 28 report longs are written with no count, in the 2×2×7 order LoadGame reads.
            this.save_.bins[15] = MakeBin(os =>
            {
                for (int j = 0; j < this.recordReports_.Length; j++)
                {
                    for (int m = 0; m < this.recordReports_[j].Length; m++)
                    {
                        for (int n = 0; n < this.recordReports_[j][m].Length; n++)
                        {
                            StreamUtil.WriteLong(os, this.recordReports_[j][m][n]);
                        }
                    }
                }
            });
            saveLine_ = 6;
            // Tables whose section index is -1, or whose array is null, get no section.
            object[][] dataList = this.GetDataList();
            for (int j = 0; j < dataList.Length; j++)
            {
                BaseData[] dataArray = (BaseData[])dataList[j][0];
                int binIndex = ((JInteger)dataList[j][1]).IntValue();
                if (binIndex == -1 || dataArray == null)
                {
                    continue;
                }
                this.save_.bins[binIndex] = MakeBin(os =>
                {
                    // short count, then for each record: short index, int size, body
                    int count = 0;
                    for (int m = 0; m < dataArray.Length; m++)
                    {
                        if (dataArray[m] != null)
                        {
                            count++;
                        }
                    }
                    StreamUtil.WriteShort(os, (short)count);
                    for (int m = 0; m < dataArray.Length; m++)
                    {
                        if (dataArray[m] != null)
                        {
                            BaseData data = dataArray[m];
                            // Each body is serialized into its own buffer first so its length can
                            // go before it; LoadGame skips by that length when an index no longer
                            // has a table slot.
                            byte[] body = MakeBin(bos => data.Serialize(bos));
                            StreamUtil.WriteShort(os, (short)m);
                            StreamUtil.WriteInt(os, body.Length);
                            StreamUtil.Write(os, body);
                        }
                    }
                });
            }
            saveLine_ = 7;
            this.save_.bins[13] = MakeBin(os =>
            {
                StreamUtil.WriteInt(os, this.objects_.Size());
                for (int j = 0; j < this.objects_.Size(); j++)
                {
                    int[] values = (int[])this.objects_.ElementAt(j);
                    StreamUtil.WriteInt(os, values.Length);
                    for (int m = 0; m < values.Length; m++)
                    {
                        StreamUtil.WriteInt(os, values[m]);
                    }
                }
            });
            // The full hide-frame array is written after its length; LoadGame drops any values
            // past its own array.
            this.save_.bins[14] = MakeBin(os =>
            {
                StreamUtil.WriteInt(os, this.fukidashiHideFrame_.Length);
                for (int j = 0; j < this.fukidashiHideFrame_.Length; j++)
                {
                    StreamUtil.WriteInt(os, this.fukidashiHideFrame_[j]);
                }
            });
            this.save_.bins[20] = MakeBin(os => WriteList(os, this.cards_, o => ((Card)o).Serialize(os)));
            this.save_.bins[22] = MakeBin(os => WriteList(os, this.shopGoods_, o => ((DataPack)o).Serialize(os)));
            // Empty slots are written as -1. Pilots and team members are written by character id_,
            // which LoadGame uses as a table index, and planes by airplane id_, which it looks up
            // through SearchAirplane.
            this.save_.bins[23] = MakeBin(os =>
            {
                for (int j = 0; j < this.sortiePilots_.Length; j++)
                {
                    StreamUtil.WriteInt(os, this.sortiePilots_[j] == null ? -1 : this.sortiePilots_[j].id_);
                }
                for (int j = 0; j < this.sortiePlanes_.Length; j++)
                {
                    StreamUtil.WriteInt(os, this.sortiePlanes_[j] == null ? -1 : this.sortiePlanes_[j].id_);
                }
                for (int j = 0; j < 3; j++)
                {
                    StreamUtil.WriteInt(os, this.battleTeam_[j] == null ? -1 : this.battleTeam_[j].id_);
                }
            });
            saveLine_ = 8;
            // Both bonus counts are single bytes, matching LoadGame's ReadByte.
            this.save_.bins[27] = MakeBin(os =>
            {
                StreamUtil.WriteByte(os, (sbyte)this.researchAirplaneBonus_.Length);
                for (int j = 0; j < this.researchAirplaneBonus_.Length; j++)
                {
                    StreamUtil.WriteInt(os, this.researchAirplaneBonus_[j]);
                }
                StreamUtil.WriteByte(os, (sbyte)this.researchPartsBonus_.Length);
                for (int j = 0; j < this.researchPartsBonus_.Length; j++)
                {
                    StreamUtil.WriteInt(os, this.researchPartsBonus_[j]);
                }
            });
            // Object id and type are each cast to one byte, followed by a presence flag and the
            // optional DataPack.
            this.save_.bins[28] = MakeBin(os =>
            {
                StreamUtil.WriteByte(os, (sbyte)this.roomObjectEmphasis_.Size());
                for (int j = 0; j < this.roomObjectEmphasis_.Size(); j++)
                {
                    object[] entry = (object[])this.roomObjectEmphasis_.ElementAt(j);
                    StreamUtil.WriteByte(os, (sbyte)((JInteger)entry[0]).IntValue());
                    StreamUtil.WriteByte(os, (sbyte)((JInteger)entry[1]).IntValue());
                    StreamUtil.WriteBoolean(os, entry[2] != null);
                    if (entry[2] != null)
                    {
                        ((DataPack)entry[2]).Serialize(os);
                    }
                }
            });
            // The recruit details follow only when recruitRun_ is true; a null user is written as
            // "".
            this.save_.bins[30] = MakeBin(os =>
            {
                StreamUtil.WriteBoolean(os, this.recruitRun_);
                if (this.recruitRun_)
                {
                    StreamUtil.WriteInt(os, this.recruitRequire_.Length);
                    for (int j = 0; j < this.recruitRequire_.Length; j++)
                    {
                        StreamUtil.WriteInt(os, this.recruitRequire_[j]);
                    }
                    StreamUtil.WriteString(os, this.recruitUser_ == null ? "" : this.recruitUser_);
                    StreamUtil.WriteInt(os, this.recruitEntry_.Length);
                    for (int j = 0; j < this.recruitEntry_.Length; j++)
                    {
                        StreamUtil.Write(os, this.recruitEntry_[j], true);
                    }
                    StreamUtil.WriteLong(os, this.recruitTimeMax_);
                    StreamUtil.WriteLong(os, this.recruitBegin_);
                }
            });
            // Each log entry goes through WriteInts without a length, so LoadGame's fixed 5 ints
            // per entry hold only for 5-long entries.
            this.save_.bins[31] = MakeBin(os => WriteList(os, this.mercenaryLog_, o => WriteInts(os, (int[])o)));
            this.save_.bins[32] = MakeBin(os => WriteList(os, this.helperLog_, o => WriteInts(os, (int[])o)));
            // The 5 login info ints go first with no count, then the login item pairs as a counted
            // list.
            this.save_.bins[33] = MakeBin(os =>
            {
                WriteInts(os, this.pupilLoginInfo_);
                WriteList(os, this.pupilLoginItems_, o => WriteInts(os, (int[])o));
            });
            this.save_.bins[40] = MakeBin(os => WriteCharacterIds(os, this.pupilList_, true));
            saveLine_ = 9;
            this.save_.bins[34] = MakeBin(os => WriteList(os, this.questList_, o => ((Quest)o).Serialize(os)));
            this.save_.bins[38] = MakeBin(os =>
            {
                // only the items held: the load keeps a key item's presence (stock 1), not its count
                Vector stocks = new Vector();
                for (int j = 0; j < this.items_.Length; j++)
                {
                    if (this.items_[j] != null && this.items_[j].stock_ > 0)
                    {
                        stocks.AddElement(this.items_[j]);
                    }
                }
                WriteList(os, stocks, o => ((Item)o).Serialize(os));
            });
            this.save_.bins[36] = MakeBin(os => WriteList(os, this.overflowGoods_, o => ((DataPack)o).Serialize(os)));
            // The play point values are written in the exact order LoadGame reads them from
            // section 41.
            this.save_.bins[41] = MakeBin(os =>
            {
                StreamUtil.WriteLong(os, this.lastPlayPoint_);
                for (int j = 0; j < this.lastPlayPointDetails_.Length; j++)
                {
                    for (int m = 0; m < this.lastPlayPointDetails_[j].Length; m++)
                    {
                        StreamUtil.WriteLong(os, this.lastPlayPointDetails_[j][m]);
                    }
                }
                StreamUtil.WriteInt(os, this.playPointDecoId_);
                StreamUtil.WriteInt(os, this.playPointDecoRank_);
                StreamUtil.WriteInt(os, this.playPointClearArea_);
                StreamUtil.WriteInt(os, this.playPointClearStage_);
                StreamUtil.WriteLong(os, this.playPointHighScore_);
            });
            // A null back-number string is written as "".
            this.save_.bins[44] = MakeBin(os => WriteList(os, this.backnumber_, o =>
            {
                object[] entry = (object[])o;
                StreamUtil.WriteInt(os, ((JInteger)entry[0]).IntValue());
                StreamUtil.WriteString(os, entry[1] == null ? "" : (string)entry[1]);
            }));
            // The record's length is written before its ints because WriteInts writes no count of
            // its own.
            this.save_.bins[45] = MakeBin(os =>
            {
                StreamUtil.WriteInt(os, this.advInventoryRecord_.Length);
                WriteInts(os, this.advInventoryRecord_);
            });
            this.save_.bins[47] = MakeBin(os =>
            {
                StreamUtil.WriteArray(os, this.challengePilots_, 4);
                StreamUtil.WriteArray(os, this.challengePlanes_, 4);
                StreamUtil.WriteInt(os, this.challengeStage_);
                StreamUtil.WriteInt(os, this.challengeStart_);
                StreamUtil.WriteArray(os, this.challengeItems_, 4);
                StreamUtil.WriteInt(os, this.challengeLunch_);
                StreamUtil.WriteBoolean(os, this.challengeLunchTicket_);
                StreamUtil.WriteBoolean(os, this.challengeCoop_ != null);
                if (this.challengeCoop_ != null)
                {
                    this.challengeCoop_.Serialize(os);
                }
            });
            this.save_.bins[51] = MakeBin(os => StreamUtil.WriteArray(os, this.touchGuide_, 4));
            this.save_.bins[53] = MakeBin(os =>
            {
                StreamUtil.WriteInt(os, this.lotteryGiftBuffer_.Count);
                for (int j = 0; j < this.lotteryGiftBuffer_.Count; j++)
                {
                    this.lotteryGiftBuffer_[j].Serialize(os);
                }
            });
            this.save_.bins[54] = MakeBin(os => StreamUtil.WriteArray(os, this.usingItems_.ToArray(), 4));
            this.save_.bins[56] = MakeBin(os => StreamUtil.WriteArray(os, this.trialEvents_, 4));
            this.save_.bins[57] = MakeBin(os => StreamUtil.WriteArray(os, this.compensations_.ToArray(), 4));
            this.save_.bins[58] = MakeBin(os =>
            {
                StreamUtil.WriteArray(os, this.arenaLog_[0].ToArray(), 4);
                StreamUtil.WriteArray(os, this.arenaLog_[1].ToArray(), 4);
            });
            this.save_.bins[0] = MakeBin(os => WriteList(os, this.delayEvents_, o => ((DelayEvent)o).Serialize(os)));
            // The check indices follow the wait with no count; LoadGame reads as many as its
            // freshly built checkScriptIndex_ holds.
            this.save_.bins[25] = MakeBin(os =>
            {
                StreamUtil.WriteInt(os, this.checkScriptWait_);
                WriteInts(os, this.checkScriptIndex_);
            });
            saveLine_ = 10;
            // The KairoService state is saved into section 26, which LoadGame hands back to
            // KairoService.LoadGame.
            this.save_.bins[26] = KairoService.GetInstance().SaveGame();
            saveLine_ = 11;
            // save_ is written to the current slot's record once every section is filled.
            this.WriteSave(this.currentSaveSlot_, this.save_);
            // the fields hold the game; the written sections are not kept
            for (int i = 0; i < this.save_.bins.Length; i++)
            {
                this.save_.bins[i] = new byte[0];
            }
            saveLine_ = 12;
            // With system set, the slot is also recorded in the system save, as LoadGame does.
            if (system)
            {
                this.sysSave_.ints[10] = (SecureInt)this.currentSaveSlot_;
                base.SaveSystem();
            }
            // An auto save turns on the save mark from frame 0.
            if (auto)
            {
                this.showSave_ = true;
                this.showSaveFrame_ = 0;
            }
            saveLine_ = 0;
        }

        /// <summary>
        /// Saves the game with the save mark shown; a failure is logged, not thrown.
        /// </summary>
        public void AutoSave()
        {
            // save_ is null until NewData or LoadGame has run, and then there is nothing to save.
            if (this.save_ == null)
            {
                return;
            }
            try
            {
                this.SaveGame(true, true);
            }
            catch (System.Exception e)
            {
                // The log line reads "autosave:", the saveLine_ step, ":", and the exception
                // message. The sections already written stay in save_.bins until the next SaveGame
                // or LoadGame empties them.
                this.AddErrorLog("autosave:" + saveLine_ + ":" + e.Message + "\n");
            }
        }

        /// <summary>
        /// Bytes that write puts into a stream.
        /// </summary>
        private static byte[] MakeBin(System.Action<OutputStream> write)
        {
            // The stream is closed even when write throws, and the exception still reaches the
            // caller.
            ByteArrayOutputStream os = new ByteArrayOutputStream();
            try
            {
                write(os);
                return os.ToByteArray();
            }
            finally
            {
                os.Close();
            }
        }

        /// <summary>
        /// An int count, then each element as write puts it.
        /// </summary>
        private static void WriteList(OutputStream os, Vector list, System.Action<object> write)
        {
            // LoadGame reads these lists back as an int count and then one element each.
            StreamUtil.WriteInt(os, list.Size());
            for (int i = 0; i < list.Size(); i++)
            {
                write(list.ElementAt(i));
            }
        }

        /// <summary>
        /// Writes the values with no count, so the reader has to know the length already: 5 for the
        /// log entries and the login info, and the timing count for the check indices.
        /// </summary>
        private static void WriteInts(OutputStream os, int[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                StreamUtil.WriteInt(os, values[i]);
            }
        }

        /// <summary>
        /// A count (one byte when byteCount, else an int), then the character index of each.
        /// </summary>
        private static void WriteCharacterIds(OutputStream os, Vector list, bool byteCount)
        {
            // The ids written are each character's id_, which LoadGame reads back as indices into
            // the id-ordered character table.
            if (byteCount)
            {
                StreamUtil.WriteByte(os, (sbyte)list.Size());
            }
            else
            {
                StreamUtil.WriteInt(os, list.Size());
            }
            for (int i = 0; i < list.Size(); i++)
            {
                StreamUtil.WriteInt(os, ((Character)list.ElementAt(i)).id_);
            }
        }

        /// <summary>
        /// Puts the game in its new-game state: a save from the defaults when there is none,
        /// every master table reset, and empty lists. LoadGame lays the saved sections over it.
        /// </summary>
        public void NewData()
        {
            // save_ is built from the defaults only when there is none. When LoadGame calls this,
            // save_ already holds the loaded save and keeps its values.
            if (this.save_ == null)
            {
                this.save_ = new SecureProperty(this.defSaveP_, this.defSaveI_, this.defSaveL_, this.defSaveS_, this.defSaveB_);
                // when the game began (the time since counts the days and the presents)
                this.save_.lngs[13] = (SecureLong)GetTimeMillis();
            }
            this.save_.lngs[SAVEL_CONSIDER_PLAY_MILLSTIME] = (SecureLong)GetTimeMillis();
            // a stored item's first stock counts into the store once the parts and the hangar are made
            this.updateStoreEnable_ = false;
            // the stocks start empty before each item's data adds its first stock (ItemData.NewGame)
            for (int j = 0; this.items_ != null && j < this.items_.Length; j++)
            {
                if (this.items_[j] != null)
                {
                    this.items_[j].NewGame();
                }
            }
            // Every data table in GetDataList is reset with NewGame, whether or not it has a save
            // section.
            object[][] dataList = this.GetDataList();
            for (int j = 0; j < dataList.Length; j++)
            {
                BaseData[] dataArray = (BaseData[])dataList[j][0];
                for (int m = 0; dataArray != null && m < dataArray.Length; m++)
                {
                    if (dataArray[m] != null)
                    {
                        dataArray[m].NewGame();
                    }
                }
            }
            // The photo point total counts every creature without flag 512. Each bonus gets
            // its ratio of that total. For example, a total of 2000 with ratio 25 gives 500
            // points. A new game gets them here, and LoadGame, which runs NewData first, too.
            int photoPointTotal = 0;
            for (int n = 0; n < this.creatureData_.Length; n++)
            {
                if (this.creatureData_[n] != null && !this.creatureData_[n].Check(512))
                {
                    photoPointTotal += this.creatureData_[n].GetPhotoPointMax();
                }
            }
            for (int n = 0; n < this.photoBonusData_.Length; n++)
            {
                if (this.photoBonusData_[n] != null)
                {
                    // The points are truncated by integer division: a total of 999 with ratio 33
                    // gives 32967 / 100 = 329.
                    this.photoBonusData_[n].points_ = photoPointTotal * this.photoBonusData_[n].pointRatio_ / 100;
                }
            }
            // The characters are rebuilt and reset only when characterSource_ exists; otherwise
            // characters_ keeps what it held. LoadGame builds them again from the same source
            // before reading section 2.
            if (this.characterSource_ != null)
            {
                this.characters_ = new Character[this.characterSource_.Length];
                for (int j = 0; j < this.characterSource_.Length; j++)
                {
                    this.characters_[j] = new Character(j, this.characterSource_[j]);
                    this.characters_[j].NewGame();
                }
                this.characters_ = this.AdjustDataList(this.characters_, 0);
            }
            // Event counters start at 0, one per event.
            this.eventNum_ = new int[this.eventData_ == null ? 0 : this.eventData_.Length];
            this.members_ = new Vector();
            this.airplanes_ = new Vector();
            this.salvageAirplanes_ = new Vector();
            this.trunkAirplanes_ = new Vector();
            this.parts_ = new Vector();
            this.cards_ = new Vector();
            this.questList_ = new Vector();
            this.shopGoods_ = new Vector();
            this.overflowGoods_ = new Vector();
            this.pupilList_ = new Vector();
            this.pupilLoginItems_ = new Vector();
            this.popupScriptBuffer_ = new Vector();
            this.strTable_ = new Vector();
            this.backnumber_ = new Vector();
            this.mercenaryLog_ = new Vector();
            this.helperLog_ = new Vector();
            this.roomObjectEmphasis_ = new Vector();
            this.delayEvents_ = new Vector();
            // Four team slots are made, of which LoadGame fills three from section 23.
            this.battleTeam_ = new Character[4];
            this.sortiePilots_ = new Character[4];
            this.sortiePlanes_ = new Airplane[4];
            // These defaults have the shapes LoadGame reads into and SaveGame writes from: 2×2×7
            // reports, 64 hide frames, 7 airplane bonuses, 5 login info ints, and 31×2 touch
            // guides.
            this.recordReports_ = JTool.MakeArray<long[][][]>(new int[] { 2, 2, 7 });
            this.fukidashiHideFrame_ = new int[64];
            this.researchAirplaneBonus_ = new int[7];
            this.researchPartsBonus_ = new int[this.partsCategoryData_ == null ? 0 : this.partsCategoryData_.Length];
            this.pupilLoginInfo_ = new int[5];
            this.advInventoryRecord_ = new int[0];
            this.touchGuide_ = JTool.MakeArray<int[][]>(new int[] { 31, 2 });
            this.lotteryGiftBuffer_ = new List<DataPack>();
            this.usingItems_ = new List<long[]>();
            this.trialEvents_ = new TrialEvent[0];
            this.compensations_ = new List<string>();
            this.arenaLog_ = new List<ArenaLog>[] { new List<ArenaLog>(), new List<ArenaLog>() };
            this.recruitRun_ = false;
            this.lastPlayPoint_ = 0L;
            this.lastPlayPointDetails_ = JTool.MakeArray<long[][]>(new int[] { 4, 2 });
            this.playPointDecoId_ = -1;
            this.playPointDecoRank_ = 0;
            this.playPointClearArea_ = -1;
            this.playPointClearStage_ = -1;
            this.playPointHighScore_ = 0L;
            // Challenge slots start at -1, the value SaveGame and LoadGame use for an empty slot.
            this.challengePilots_ = new int[] { -1, -1, -1, -1 };
            this.challengePlanes_ = new int[] { -1, -1, -1, -1 };
            this.challengeStage_ = -1;
            this.challengeStart_ = -1;
            this.challengeItems_ = new int[] { -1, -1, -1, -1 };
            this.challengeLunch_ = -1;
            this.challengeLunchTicket_ = false;
            this.challengeCoop_ = null;
            // the starting floors are built last: building updates the store from the lists above
            this.updateStoreEnable_ = true;
            // a loaded save keeps its store's overflow (flag 69, counted from lngs[8]): the
            // starting floors here count only the new game's first stocks
            int overflow = (int)this.save_.ints[69];
            // Building the hangar's starting state may change ints[69], so the value read before
            // is put back after.
            this.hangar_ = new Hangar();
            this.hangar_.NewGame();
            this.save_.ints[69] = (SecureInt)overflow;
            // what is found at start (flag 1) is found, as LoadGame marks it for a save
            for (int j = this.airplaneData_.Length - 1; j >= 0; j--)
            {
                if (this.airplaneData_[j] != null && this.airplaneData_[j].state_ == 0 && this.airplaneData_[j].Check(1)) this.airplaneData_[j].Find(false);
            }
            for (int j = this.partsData_.Length - 1; j >= 0; j--)
            {
                if (this.partsData_[j] != null && this.partsData_[j].state_ == 0 && this.partsData_[j].Check(1)) this.partsData_[j].Find(false);
            }
            for (int j = this.itemData_.Length - 1; j >= 0; j--)
            {
                if (this.itemData_[j] != null && this.itemData_[j].state_ == 0 && this.itemData_[j].Check(1)) this.itemData_[j].Find(false);
            }
            // The timing tables are rebuilt for the fresh data; LoadGame rebuilds them again
            // before reading section 25.
            this.InitCheckScriptData();
        }

        /// <summary>
        /// Lays a data table out by id: element i is the data whose id_ is i, the table is at least
        /// minLength long, and slots without data stay null.
        /// </summary>
        public T[] AdjustDataList<T>(T[] list, int minLength) where T : BaseData
        {
            // The length is the largest id_ + 1, but never under minLength. With ids 0, 3 and 1
            // and minLength 0 the result is 4 long: [id 0, id 1, null, id 3]. An empty list with
            // minLength 0 gives an empty array.
            int length = minLength;
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] != null && list[i].id_ + 1 > length)
                {
                    length = list[i].id_ + 1;
                }
            }
            T[] result = new T[length];
            for (int i = 0; i < list.Length; i++)
            {
                // Data with a negative id_ are dropped. When two data share an id_, the later one
                // in list takes the slot.
                if (list[i] != null && list[i].id_ >= 0)
                {
                    result[list[i].id_] = list[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Sorts the data that have term scripts by their timing: checkScriptData_[t] holds the
        /// data of timing t (0 is never checked), and checkScriptIndex_[t] is how far the check of
        /// that timing has got.
        /// </summary>
        public void InitCheckScriptData()
        {
            // There are at least 7 timings, more when some data's timing is higher: a largest
            // timing of 9 makes 10. LoadGame's reset of slot 6 and SaveGame's count-free write of
            // the indices both rely on this count.
            int timings = 7;
            object[][] dataList = this.GetDataList();
            for (int j = 0; j < dataList.Length; j++)
            {
                BaseData[] dataArray = (BaseData[])dataList[j][0];
                for (int m = 0; dataArray != null && m < dataArray.Length; m++)
                {
                    if (dataArray[m] != null && dataArray[m].GetTiming() + 1 > timings)
                    {
                        timings = dataArray[m].GetTiming() + 1;
                    }
                }
            }
            List<BaseData>[] lists = new List<BaseData>[timings];
            for (int t = 0; t < timings; t++)
            {
                lists[t] = new List<BaseData>();
            }
            for (int j = 0; j < dataList.Length; j++)
            {
                BaseData[] dataArray = (BaseData[])dataList[j][0];
                for (int m = 0; dataArray != null && m < dataArray.Length; m++)
                {
                    // Only timings above 0 are listed, so list 0 stays empty. The Contains check
                    // keeps an object listed once even if it turns up twice across the tables.
                    if (dataArray[m] != null && dataArray[m].GetTiming() > 0 && !lists[dataArray[m].GetTiming()].Contains(dataArray[m]))
                    {
                        lists[dataArray[m].GetTiming()].Add(dataArray[m]);
                    }
                }
            }
            this.checkScriptData_ = new BaseData[timings][];
            for (int t = 0; t < timings; t++)
            {
                this.checkScriptData_[t] = lists[t].ToArray();
            }
            // Every timing's check starts from index 0; LoadGame then overwrites these from
            // section 25.
            this.checkScriptIndex_ = new int[timings];
        }
    }
}
