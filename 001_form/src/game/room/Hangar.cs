/*
 * Manages a hangar built as a grid of HangarFloor slots, two per row, stored as
 * floors_[row][column], with rows added one at a time as the hangar expands. ExpandFloor creates
 * an empty floor (model 0) in the first null slot or in a new row. BuildFloor turns the first
 * empty floor into a given model and stamps its build time and serial number. Searches skip floors
 * whose state_ is not 0. Save data is written as the expansion count, the row count, then a
 * presence flag per slot followed by the floor's data. Deserialize must be followed by
 * DeserializeFinal. A list of room objects with simple lookup helpers is also kept.
 */
using UnityEngine;
using main;
using data;
using game;
using game.field;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.form;
using bririlin.unity.util;
using java.io;
using java.lang;
using java.util;
using form;


namespace game.room
{
    public class Hangar
    {
        /// <summary>
        /// Vertical pixel pitch between rows in GetFloorPosition.
        /// </summary>
        public const int FLOOR_HEIGHT = 80;
        /// <summary>
        /// Lowest Y of the hangar view: background tiling starts here, and GetViewSize measures
        /// height from it.
        /// </summary>
        public const int UNDER_POSITION = 60;
        AppData apdat_;

        public HangarFloor[][] floors_;
        /// <summary>
        /// Index into EXPAND_COST for the next expansion price; NewGame resets it to 0.
        /// </summary>
        public int expandFloorNum_;
        public Vector roomObjects_;

        public Hangar()
        {
            apdat_ = AppData.GetInstance();
            // Starts with one row of two null slots.
            floors_ = JTool.MakeArray<HangarFloor[][]>(new int[] { 1, 2 });
            roomObjects_ = new Vector();
        }

        /// <summary>
        /// The nine ExpandFloor calls fill rows 0 to 4 in row-major order, leaving row 4's second
        /// slot null. Each entry other than -1 then builds its model at once (buildSkip true) on
        /// the first empty floor.
        /// </summary>
        public void NewGame()
        {
            int[] modelIdList = new int[] { 1, 1, 1, 1, 1, 4, -1, -1, -1 };

            floors_ = JTool.MakeArray<HangarFloor[][]>(new int[] { 1, 2 });
            for (int n = 0; n < modelIdList.Length; n++)
            {
                ExpandFloor();
            }

            for (int n = 0; n < modelIdList.Length; n++)
            {
                if (modelIdList[n] != -1)
                {
                    BuildFloor(modelIdList[n], null, true, 0);
                }
            }

            expandFloorNum_ = 0;
        }

        /// <summary>
        /// Writes every slot of every row; a null slot is written as a false flag with no floor
        /// data.
        /// </summary>
        public void Serialize(OutputStream os)
        {
            StreamUtil.WriteInt(os, expandFloorNum_);
            StreamUtil.WriteInt(os, floors_.Length);

            for (int n = 0; n < floors_.Length; n++)
            {
                for (int t = 0; t < floors_[n].Length; t++)
                {
                    HangarFloor floor = floors_[n][t];
                    if (floor == null)
                    {
                        StreamUtil.WriteBoolean(os, false);
                        continue;
                    }

                    StreamUtil.WriteBoolean(os, true);
                    floor.Serialize(os);
                }
            }
        }

        /// <summary>
        /// Must read in the same order Serialize wrote. Rows are rebuilt with two slots each, and a
        /// false flag leaves the slot null.
        /// </summary>
        public void Deserialize(InputStream stream)
        {
            expandFloorNum_ = StreamUtil.ReadInt(stream);
            int len = StreamUtil.ReadInt(stream);
            floors_ = JTool.MakeArray<HangarFloor[][]>(new int[] { len, 2 });
            for (int n = 0; n < floors_.Length; n++)
            {
                for (int t = 0; t < floors_[n].Length; t++)
                {
                    bool existence = StreamUtil.ReadBoolean(stream);
                    if (existence == false)
                    {
                        continue;
                    }

                    floors_[n][t] = new HangarFloor(this);
                    floors_[n][t].Deserialize(stream);
                }
            }
        }

        /// <summary>
        /// Second pass run after every floor has been read.
        /// </summary>
        public void DeserializeFinal()
        {
            for (int n = 0; n < floors_.Length; n++)
            {
                for (int t = 0; t < floors_[n].Length; t++)
                {
                    if (floors_[n][t] != null) floors_[n][t].DeserializeFinal();
                }
            }
        }

        /// <summary>
        /// With no floor given, the first floor of model 0 is reused in row-major order, and only
        /// if none exists is a new one made by ExpandFloor. floorData_ is indexed directly by
        /// modelId.
        /// </summary>
        public HangarFloor BuildFloor(int modelId, HangarFloor floor = null, bool buildSkip = true, int medal = 0)
        {
            if (floor == null)
            {
                for (int n = 0; n < floors_.Length && floor == null; n++)
                {
                    for (int t = 0; t < floors_[n].Length && floor == null; t++)
                    {
                        HangarFloor wk = floors_[n][t];
                        if (wk != null && wk.modelId_ == 0) floor = wk;
                    }
                }

                if (floor == null)
                {
                    floor = ExpandFloor();
                }
            }

            FloorData modelfloor = apdat_.floorData_[modelId];


            long time = 0;
            // Only a real build pays a time cost; buildSkip leaves time at 0, so the floor stays
            // in whatever state Init gave it.
            if (!buildSkip)
            {
                time = modelfloor.GetBuildTimeLength(medal);
            }

            floor.Init(modelId);

            if (time > 0)
            {
                // State 1 marks the floor under construction from now for time milliseconds;
                // searches that require state_ 0 skip it.
                floor.state_ = 1;
                floor.buildTimeBegin_ = AppData.GetTimeMillis();
                floor.buildTimeLength_ = time;
            }

            // Numbered models take the model's running buildCount_, so numbers are per model and
            // increase with each build. DestructFloor does not lower the count.
            if (modelfloor.Check(2))
            {
                floor.number_ = modelfloor.buildCount_;
                modelfloor.buildCount_++;
            }

            apdat_.UpdateStore();

            return floor;
        }

        /// <summary>
        /// Empties the floor by resetting it to model 0, but keeps it in its slot so BuildFloor can
        /// reuse it.
        /// </summary>
        public void DestructFloor(HangarFloor floor)
        {
            floor.Init(0);

            apdat_.UpdateStore();
        }

        /// <summary>
        /// emptyXY holds {column, row}. If every slot is taken, the grid grows by one row and the
        /// existing floor references are copied. The new floor goes in column 0 of that row.
        /// </summary>
        public HangarFloor ExpandFloor()
        {
            int[] emptyXY = null;
            for (int n = 0; n < floors_.Length && emptyXY == null; n++)
            {
                for (int t = 0; t < floors_[n].Length && emptyXY == null; t++)
                {
                    HangarFloor wk = floors_[n][t];
                    if (wk == null)
                    {
                        emptyXY = new int[] { t, n };
                    }
                }
            }

            if (emptyXY == null)
            {
                HangarFloor[][] expanded = JTool.MakeArray<HangarFloor[][]>(new int[] { floors_.Length + 1, 2 });
                for (int n = 0; n < floors_.Length; n++)
                {
                    for (int t = 0; t < floors_[n].Length; t++)
                    {
                        expanded[n][t] = floors_[n][t];
                    }
                }

                floors_ = expanded;
                emptyXY = new int[] { 0, floors_.Length - 1 };
            }

            int xi = emptyXY[0];
            int yi = emptyXY[1];

            HangarFloor floor = floors_[yi][xi] = new HangarFloor(this);
            floor.Init(0);
            floor.xi_ = xi;
            floor.yi_ = yi;

            // GetFloorPosition returns a shared buffer, so its values are copied into the floor at
            // once. Example: column 1, row 2 gives x 285, y -231 and h_ -159.
            emptyXY = GetFloorPosition(xi, yi);
            floor.x_ = emptyXY[0];
            floor.h_ = emptyXY[1] + 72;

            return floor;
        }

        static int[] getFloorPosition_result = new int[2];

        /// <summary>
        /// Counts floors of one model; excludeConstruction skips floors whose state_ is not 0.
        /// </summary>
        public int GetFloorNum(int modelId, bool excludeConstruction = false)
        {
            int num = 0;
            for (int n = 0; n < floors_.Length; n++)
            {
                for (int i = 0; i < floors_[n].Length; i++)
                {
                    HangarFloor floor = floors_[n][i];
                    if (floor == null) continue;
                    if (floor.modelId_ != modelId) continue;
                    if (excludeConstruction == true && floor.state_ != 0)
                    {
                        continue;
                    }
                    num++;
                }
            }

            return num;
        }

        /// <summary>
        /// Same filter as GetFloorNum, returned sorted by number_ in ascending order. The bubble
        /// sort swaps only on a strictly greater number, so floors with equal numbers keep their
        /// grid order. With no match, the result is an empty array.
        /// </summary>
        public HangarFloor[] GetFloors(int modelId, bool excludeConstruction = false)
        {
            Vector floors = new Vector();
            for (int n = 0; n < floors_.Length; n++)
            {
                for (int i = 0; i < floors_[n].Length; i++)
                {
                    HangarFloor floor = floors_[n][i];
                    if (floor == null) continue;
                    if (floor.modelId_ != modelId) continue;
                    if (excludeConstruction == true && floor.state_ != 0)
                    {
                        continue;
                    }
                    floors.AddElement(floor);
                }
            }

            HangarFloor[] arrFloors = new HangarFloor[floors.Size()];
            for (int n = 0; n < arrFloors.Length; n++)
            {
                arrFloors[n] = (HangarFloor)floors.ElementAt(n);
            }

            for (int n = 0; n < arrFloors.Length - 1; n++)
            {
                for (int i = arrFloors.Length - 1; i > n; i--)
                {
                    if (arrFloors[i - 1].number_ > arrFloors[i].number_)
                    {
                        HangarFloor wk = arrFloors[i];
                        arrFloors[i] = arrFloors[i - 1];
                        arrFloors[i - 1] = wk;
                    }
                }
            }

            return arrFloors;
        }

        /// <summary>
        /// Columns are 190 pixels apart, centred from 95, and rows stack upward to more negative Y.
        /// Cell (0,0) is (95,-71), and (1,1) is (285,-151). The result is a static buffer shared by
        /// all callers.
        /// </summary>
        public int[] GetFloorPosition(int xi, int yi)
        {
            int[] res = getFloorPosition_result;
            res[0] = 95 + (xi * 190);
            res[1] = -71 - (yi * FLOOR_HEIGHT);
            return res;
        }

        static int[] getViewSize_result = new int[2];

        /// <summary>
        /// Width is fixed at two 190-pixel columns. Height runs from UNDER_POSITION up to the top
        /// row plus 10: with 5 rows, the top Y is -391, giving 461.
        /// </summary>
        public int[] GetViewSize()
        {
            int[] res = getViewSize_result;
            int[] pos = GetFloorPosition(0, floors_.Length - 1);
            res[0] = 380;
            res[1] = (UNDER_POSITION - pos[1]) + 10;
            return res;
        }

        /// <summary>
        /// Background clips are tiled upward from UNDER_POSITION in steps of one tile height, at a
        /// fixed far-back depth. Front clips draw the hangar body at altitude 0, then each floor
        /// draws itself.
        /// </summary>
        public void Render(int ofsX, int ofsY, int[] frontClips, int[][] backClips)
        {
            GameForm viform = apdat_.frmGame_;

            int[] size = GetViewSize();

            if (backClips != null)
            {
                int backHeight = apdat_.resHangar_.seb[1].GetBoundingRect()[3];
                for (int n = UNDER_POSITION; n < size[1]; n += backHeight)
                {
                    viform.InsertGameObjectBack(backClips, 25, -1, -2000000, 1, 0, ofsX, n + ofsY);
                }
            }

            if (frontClips != null)
            {
                int depth;

                depth = GetAltitudeDepth(0);

                viform.InsertGameObjectFront(frontClips, 25, -1, depth, 0, 0, ofsX, 50 + ofsY);
                for (int n = 0; n < floors_.Length; n++)
                {
                    for (int t = 0; t < floors_[n].Length; t++)
                    {
                        if (floors_[n][t] != null) floors_[n][t].Render(ofsX, ofsY, frontClips);
                    }
                }
            }
        }

        /// <summary>
        /// Ten prices; GetExpandCost clamps the index, so every expansion past the tenth costs the
        /// last entry.
        /// </summary>
        private static readonly int[] EXPAND_COST = new int[] { 5000, 10000, 15000, 30000, 50000, 90000, 120000, 150000, 200000, 300000 };

        public void Update()
        {
            for (int n = 0; n < floors_.Length; n++)
            {
                for (int t = 0; t < floors_[n].Length; t++)
                {
                    if (floors_[n][t] == null) continue;
                    floors_[n][t].Update();
                }
            }
        }

        /// <summary>
        /// Scales altitude into draw depth: h 1 gives 200000.
        /// </summary>
        public int GetAltitudeDepth(int h)
        {
            return h * 1000 * 200;
        }

        /// <summary>
        /// Matches any model (-1).
        /// </summary>
        public HangarFloor SearchFloor(Airplane airplane, Parts parts, Character chara)
        {
            return SearchFloor(-1, airplane, parts, chara);
        }

        /// <summary>
        /// Returns the first finished floor (state_ 0) of the model, or of any model when it is -1,
        /// that holds every non-null airplane, part and character, compared by reference. Null
        /// criteria are ignored, so with all of them null this returns the first finished floor.
        /// </summary>
        public HangarFloor SearchFloor(int modelId, Airplane airplane, Parts parts, Character chara)
        {
            for (int n = 0; n < floors_.Length; n++)
            {
                for (int t = 0; t < floors_[n].Length; t++)
                {
                    if (floors_[n][t] == null || floors_[n][t].state_ != 0) continue;
                    HangarFloor buf = floors_[n][t];
                    if (modelId != -1 && buf.modelId_ != modelId) continue;
                    if (airplane != null)
                    {
                        bool find = false;
                        for (int df = 0; df < buf.planes_.Length; df++)
                            if (buf.planes_[df] == airplane) find = true;
                        if (find == false) continue;
                    }

                    if (parts != null)
                    {
                        bool find = false;
                        for (int df = 0; df < buf.parts_.Length; df++)
                            if (buf.parts_[df] == parts) find = true;
                        if (find == false) continue;
                    }

                    if (chara != null)
                    {
                        bool find = false;
                        for (int df = 0; df < buf.charas_.Length; df++)
                            if (buf.charas_[df] == chara) find = true;
                        if (find == false) continue;
                    }

                    return buf;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds a floor by model and serial number, including floors still under construction.
        /// </summary>
        public HangarFloor SearchFloor(int modelId, int number)
        {
            for (int n = 0; n < floors_.Length; n++)
            {
                for (int t = 0; t < floors_[n].Length; t++)
                {
                    if (floors_[n][t] == null) continue;
                    HangarFloor buf = floors_[n][t];
                    if (buf.modelId_ == modelId && buf.number_ == number)
                        return buf;
                }
            }

            return null;
        }

        public HangarFloor SearchFloor(int modelId, bool excludeConstruction = false)
        {
            for (int n = 0; n < floors_.Length; n++)
            {
                for (int t = 0; t < floors_[n].Length; t++)
                {
                    if (floors_[n][t] == null) continue;
                    HangarFloor buf = floors_[n][t];
                    if (buf.modelId_ != modelId) continue;
                    if (excludeConstruction == true)
                    {
                        if (buf.state_ != 0)
                        {
                            continue;
                        }
                    }
                    return buf;
                }
            }

            return null;
        }

        public RoomObject SearchRoomObject(int type)
        {
            for (int n = 0; n < roomObjects_.Size(); n++)
            {
                RoomObject wk = (RoomObject)roomObjects_.ElementAt(n);
                if (wk.type_ == type) return wk;
            }

            return null;
        }

        /// <summary>
        /// Matches the type and the DataPack payload by reference. A null data matches objects with
        /// no pack or with a null payload.
        /// </summary>
        public RoomObject SearchRoomObject(int type, object data)
        {
            for (int n = 0; n < roomObjects_.Size(); n++)
            {
                RoomObject wk = (RoomObject)roomObjects_.ElementAt(n);
                object d = wk.data_ == null ? null : wk.data_.data_;
                if (wk.type_ == type && d == data) return wk;
            }

            return null;
        }

        /// <summary>
        /// Places the object at the origin with seb -1 and frame 0.
        /// </summary>
        public RoomObject AddRoomObject(int type, DataPack data, int flag, int[] var = null)
        {
            return AddRoomObject(type, data, 0, 0, 0, -1, 0, flag, var);
        }

        /// <summary>
        /// Appends without checking for an existing object of the same type or data.
        /// </summary>
        public RoomObject AddRoomObject(int type, DataPack data, int x, int y, int h, int seb, int frame, int flag, int[] var = null)
        {
            RoomObject res = new RoomObject();
            res.Init(1, type, data, x, y, h, seb, frame, flag, var);

            roomObjects_.AddElement(res);
            return res;
        }

        /// <summary>
        /// Counts finished floors of the model whose laboTask_ type is -1.
        /// </summary>
        public int GetIdleFloors(int modelId)
        {
            int num = 0;
            for (int n = 0; n < floors_.Length; n++)
            {
                for (int t = 0; t < floors_[n].Length; t++)
                {
                    HangarFloor buf = floors_[n][t];
                    if (buf == null || buf.state_ != 0) continue;
                    if (buf.modelId_ == modelId && buf.laboTask_.type_ == -1)
                    {
                        num++;
                    }
                }
            }

            return num;
        }

        /// <summary>
        /// Returns the first floor that GetIdleFloors would count, or null.
        /// </summary>
        public HangarFloor GetIdleFloor(int modelId)
        {
            for (int n = 0; n < floors_.Length; n++)
            {
                for (int t = 0; t < floors_[n].Length; t++)
                {
                    HangarFloor buf = floors_[n][t];
                    if (buf == null || buf.state_ != 0) continue;
                    if (buf.modelId_ == modelId && buf.laboTask_.type_ == -1)
                    {
                        return buf;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Counts every occupied slot, including empty model-0 floors.
        /// </summary>
        public int GetFloorNum()
        {
            int num = 0;
            for (int n = 0; n < floors_.Length; n++)
            {
                for (int t = 0; t < floors_[n].Length; t++)
                {
                    if (floors_[n][t] != null) num++;
                }
            }

            return num;
        }

        public int GetExpandFloorMax()
        {
            return 12;
        }

        /// <summary>
        /// Example: expandFloorNum_ 3 gives 30000, and 15 is clamped to index 9, giving 300000.
        /// </summary>
        public long GetExpandCost()
        {
            return EXPAND_COST[AppData.ClampMax(expandFloorNum_, EXPAND_COST.Length - 1)];
        }
    }

}
