/*
 * LaboTask tracks one timed hangar job: its type, its target, a list of work-task rows and the
 * data packs that the job consumes. A caller runs Init, queues rows with the AddWorkTask
 * overloads, then calls Start. Start takes items from stock, scales task times by medals, sets row
 * positions, builds the insert and remove lists and, for analysis, rolls the results. Stop gives
 * back stock if the job had started and clears it. Cancel first refunds the technology cost and
 * then calls Stop. Serialize and Deserialize must keep the same field order, and every instance
 * shares the AppData singleton through a static field.
 */
namespace game
{
	namespace room
	{
		using System;
		using java.util;
		using java.io;
		using kairo;
		using bririlin.unity.util;
		using bririlin.unity.graph;
		using main;
		using data;
		
		public class LaboTask
		{
			/// <summary>
			/// Shared by every instance and filled by the first constructor call.
			/// </summary>
			static private AppData apdat_ = null;
			public DataPack target_;
			public long passageTime_;
			public long totalTime_;
			public int medal_;
			public long lastTime_;
			public long workTime_;
			public bool end_;
			public int endFrame_;
			public int endLength_;
			public bool endEvent_;
			public bool start_;
			/// <summary>
			/// Column indices into each analyzeResult_ row; ANALYZE_END is the row length.
			/// </summary>
			public const int ANALYZE_ITEM = 0;
			public const int ANALYZE_QUALITY = 1;
			public const int ANALYZE_SUCCEED = 2;
			public const int ANALYZE_EXT_ITEM = 3;
			public const int ANALYZE_EXT_QUALITY = 4;
			public const int ANALYZE_EXT_NUM = 5;
			public const int ANALYZE_END = 6;
			public int[][] analyzeResult_;
			/// <summary>
			/// Column indices into each workTask_ row; WORKTASK_END equals the 8 ints that every
			/// row is created with.
			/// </summary>
			public const int WORKTASK_FROM = 0;
			public const int WORKTASK_TO = 1;
			public const int WORKTASK_TIME = 2;
			public const int WORKTASK_POINT = 3;
			public const int WORKTASK_X = 4;
			public const int WORKTASK_Y = 5;
			public const int WORKTASK_H = 6;
			public const int WORKTASK_VALUE = 7;
			public const int WORKTASK_END = 8;
			/// <summary>
			/// Only the DataPack overloads and AddWorkTaskAnalyze append to workData_, so a
			/// workData_ index need not match a workTask_ index.
			/// </summary>
			public Vector workTask_;
			public Vector workData_;
			public Vector insertData_;
			public Vector removeData_;
			public int[][] materialSlot_;
			public const int TYPE_NONE = -1;
			public const int TYPE_PARTS_REINFORCE = 0;
			public const int TYPE_IMPROVE = 1;
			public const int TYPE_REPAIR = 2;
			public const int TYPE_ANALYZE = 3;
			public const int TYPE_TECHNOLOGY = 4;
			public int type_;
			/// <summary>
			/// One hour in milliseconds, taken off the total time once per medal in GetTotalTime.
			/// </summary>
			public const long MEDAL_REDUCE_TIME = 3600000;
			public LaboTask()
				: base()
			{
				if (apdat_ == null)
				{
					apdat_ = AppData.GetInstance();
				}
				target_ = null;
				workTask_ = new Vector();
				workData_ = new Vector();
				insertData_ = new Vector();
				removeData_ = new Vector();
				analyzeResult_ = new int[0][];
				type_ = TYPE_NONE;
			}
			
			public void Init(int type, DataPack target)
			{
				// Stop runs first so a previous started job returns its stock before the fields
				// are overwritten; insertData_, removeData_ and medal_ keep their values here.
				Stop();
				type_ = type;
				target_ = target;
				passageTime_ = 0;
				totalTime_ = 0;
				lastTime_ = 0;
				workTime_ = 0;
				workTask_ = new Vector();
				workData_ = new Vector();
				start_ = false;
				analyzeResult_ = new int[0][];
				return;
			}
			
			public void AddWorkTask(DataPack data, int to, int time)
			{
				AddWorkTask(data, to, time, 0);
				return;
			}
			
			/// <summary>
			/// A FROM of -1 marks a task fed by a data pack rather than by a slot, and the pack is
			/// queued in workData_ for consumption in Start.
			/// </summary>
			public void AddWorkTask(DataPack data, int to, int time, int usePoint)
			{
				int[] task = new int[8];
				task[WORKTASK_FROM] = - (1);
				task[WORKTASK_TO] = to;
				task[WORKTASK_TIME] = time;
				task[WORKTASK_POINT] = usePoint;
				workTask_.AddElement(task);
				workData_.AddElement(data);
				return;
			}
			
			/// <summary>
			/// from is a slot index; a TO of -1 marks that slot's material as removed, which Start
			/// uses for materialSlot_ and removeData_.
			/// </summary>
			public void AddWorkTask(int from, int to, int time, int usePoint)
			{
				int[] task = new int[8];
				task[WORKTASK_FROM] = from;
				task[WORKTASK_TO] = to;
				task[WORKTASK_TIME] = time;
				task[WORKTASK_POINT] = usePoint;
				workTask_.AddElement(task);
				return;
			}
			
			public void AddWorkTask(int from, int to, int time)
			{
				AddWorkTask(from, to, time, 0);
				return;
			}
			
			/// <summary>
			/// A task that carries only points: FROM, TO and TIME are all -1.
			/// </summary>
			public void AddWorkTask(int point)
			{
				int[] task = new int[8];
				task[WORKTASK_FROM] = - (1);
				task[WORKTASK_TO] = - (1);
				task[WORKTASK_TIME] = - (1);
				task[WORKTASK_POINT] = point;
				workTask_.AddElement(task);
				return;
			}
			
			/// <summary>
			/// VALUE is the missing durability and TIME comes from GetWorkTimeRepair, e.g. max 100
			/// and durability 70 give 30 and 30*3*60000 = 5,400,000 ms.
			/// </summary>
			public void AddWorkTaskRepair(int point)
			{
				Airplane plane = this.target_.GetPlane();
				int[] task = new int[8];
				task[WORKTASK_FROM] = - (1);
				task[WORKTASK_TO] = - (1);
				task[WORKTASK_TIME] = - (1);
				task[WORKTASK_POINT] = point;
				int value_Renamed = plane.GetDurabilityMax(true) - plane.durability_;
				task[WORKTASK_VALUE] = value_Renamed;
				int time = LaboTask.GetWorkTimeRepair(plane);
				task[WORKTASK_TIME] = time;
				workTask_.AddElement(task);
				return;
			}
			
			public void AddWorkTaskAnalyze(DataPack data, int time)
			{
				int[] task = new int[8];
				task[WORKTASK_FROM] = - (1);
				task[WORKTASK_TO] = - (1);
				task[WORKTASK_TIME] = time;
				task[WORKTASK_POINT] = 0;
				workTask_.AddElement(task);
				workData_.AddElement(data);
				return;
			}
			
			/// <summary>
			/// WORKTASK_POINT stays 0 from the array initialiser.
			/// </summary>
			public void AddWorkTaskTechnology(int time)
			{
				int[] task = new int[8];
				task[WORKTASK_FROM] = - (1);
				task[WORKTASK_TO] = - (1);
				task[WORKTASK_TIME] = time;
				workTask_.AddElement(task);
				return ;
			}
			
			public void Start()
			{
				HangarFloor _floor = this.GetFloor();
				materialSlot_ = null;
				if (type_ == TYPE_PARTS_REINFORCE)
				{
					Parts parts = target_.GetParts();
					int slot = parts.GetSpeck(11);
					// One row per reinforce slot, with the count taken from GetSpeck(11): column 0
					// is the item index and column 1 is set to -1 for slots that a task removes.
					materialSlot_ = JTool.MakeArray<int[][]>(new int[] { slot, 2 });
					int k;
					// Reads reinforceSlot_[k] for each k below that count, so the part must have
					// at least that many slots.
					for (k = 0; k < materialSlot_.Length; k++)
					{
						Parts.ReinforceSlot _slot = parts.reinforceSlot_[k];
						materialSlot_[k][0] = apdat_.GetItemIndex(_slot.itemId_, _slot.quality_);
					}
					for (k = 0; k < workTask_.Size(); k++)
					{
						int[] task = (int[])workTask_.ElementAt(k);
						if ((task[LaboTask.WORKTASK_FROM] != - (1)) && (task[LaboTask.WORKTASK_TO] == - (1)))
						{
							materialSlot_[task[LaboTask.WORKTASK_FROM]][1] = - (1);
						}
					}
				}
				for (int e = 0; e < workData_.Size(); e++)
				{
					DataPack data = (DataPack)workData_.ElementAt(e);
					// Packs whose opt_[0] is 1 are skipped, and Stop skips them the same way, so
					// they are neither taken nor returned.
					if (data.opt_ != null && data.opt_.Length > 0 && data.opt_[0] == 1)
					{
						continue;
					}
					// Type 10 packs take one item from stock and type 0 packs take the part out of
					// stock; Stop gives back exactly these two kinds.
					if (data.type_ == 10)
					{
						data.GetItem().AddStock(- (1));
						continue;
					}
					if (data.type_ == 0)
					{
						apdat_.SubStockParts(data.GetParts());
						continue;
					}
				}
				// timeMag is the percentage of the unreduced time left after medals. Example:
				// tasks total 18,000,000 ms and 2 medals give 10,800,000 ms, so per = 60. When the
				// medals cover the whole total it becomes 0 and every task time is 0.
				long timeMag = 100;
				if (medal_ > 0)
				{
					long def = GetTotalTime(0);
					long rec = GetTotalTime(medal_);
					long per = (def > 0) ? (int)(rec * 100 / def) : 100;
					timeMag = per;
				}
				int sy = 0;
				endLength_ = 50;
				totalTime_ = 0;
				int i;
				for (i = 0; i < workTask_.Size(); i++)
				{
					int[] task = (int[])workTask_.ElementAt(i);
					// The product is computed as long before dividing and the result is truncated,
					// so 1,000 ms at 60% gives 600.
					task[WORKTASK_TIME] = (int)((task[WORKTASK_TIME] * timeMag) / 100);
					totalTime_ += task[WORKTASK_TIME];
					// endLength_ defaults to 50 and becomes 70 only when the last task is pack-fed
					// and time was not reduced to zero.
					if ((i == (workTask_.Size() - 1)) && (task[WORKTASK_FROM] == - (1)) && (timeMag > 0))
					{
						endLength_ = 70;
					}
					// Pack-fed rows are stacked leftward in steps of x (17 for improve, otherwise
					// 15). If the first row is such a task its X is 0; otherwise sy is bumped
					// first, so the first one gets -x, the next -2x, and so on.
					if (task[WORKTASK_FROM] == - (1))
					{
						int x = 15;
						if (type_ == TYPE_IMPROVE)
						{
							x = 17;
						}
						if (sy == 0 && i != 0)
						{
							sy++;
						}
						task[WORKTASK_X] = (sy * - (x));
						task[WORKTASK_Y] = -6;
						task[WORKTASK_H] = 0;
						sy++;
						continue;
					}
				}
				// lastTime_ records the wall-clock start; elapsed counters restart from 0.
				lastTime_ = AppData.GetTimeMillis();
				passageTime_ = 0;
				workTime_ = 0;
				end_ = false;
				endFrame_ = 0;
				endEvent_ = false;
				start_ = true;
				// On a floor with model 3 the end length from above is overridden to 0 and
				// param_[3] is cleared.
				if (_floor.modelId_ == 3)
				{
					_floor.param_[3] = 0;
					endLength_ = 0;
				}
				// The level-up cost (item levelups_[level][0], count [1]) is deducted now; Cancel
				// refunds it only when start_ is set.
				if (type_ == TYPE_TECHNOLOGY)
				{
					TechnologyData tech = this.target_.GetTechnology();
					int[] levelup = tech.levelups_[tech.level_];
					apdat_.itemData_[levelup[0]].AddStock((long)- (levelup[1]));
				}
				insertData_ = new Vector();
				removeData_ = new Vector();
				for (i = 0; i < workTask_.Size(); i++)
				{
					int[] task = (int[])workTask_.ElementAt(i);
					// Slot rows with TO -1 yield the removed object: a reinforce slot's item, or
					// the part at plane.parts_[0][from] when improving.
					if ((task[WORKTASK_FROM] != - (1)) && (task[WORKTASK_TO] == - (1)))
					{
						if (type_ == LaboTask.TYPE_PARTS_REINFORCE)
						{
							Parts parts = this.target_.GetParts();
							Parts.ReinforceSlot _slot = parts.reinforceSlot_[task[WORKTASK_FROM]];
							Item item = new Item(apdat_.itemData_[_slot.itemId_], _slot.quality_);
							removeData_.AddElement(new DataPack(item));
						}
						if (type_ == LaboTask.TYPE_IMPROVE)
						{
							Airplane plane = this.target_.GetPlane();
							removeData_.AddElement(new DataPack(plane.parts_[0][task[WORKTASK_FROM]]));
						}
					}
				}
				for (i = 0; i < workData_.Size(); i++)
				{
					// insertData_ holds the same DataPack objects as workData_.
					insertData_.AddElement(workData_.ElementAt(i));
				}
				if (this.type_ == TYPE_ANALYZE)
				{
					// ids is ordered so that items whose analyzeItem_ is not -1 come before those
					// with -1, by swapping adjacent pairs from the back.
					int[] ids = new int[workData_.Size()];
					for (i = 0; i < workData_.Size(); i++)
					{
						DataPack data = (DataPack)workData_.ElementAt(i);
						Item item = data.GetItem();
						ids[i] = item.id_;
					}
					for (i = 0; i < ids.Length - 1; i++)
					{
						for (int j = ids.Length - 1; j > i; j--)
						{
							if (apdat_.items_[ids[j - 1]].GetData().analyzeItem_ == - (1) && apdat_.items_[ids[j]].GetData().analyzeItem_ != - (1))
							{
								main.Util.ArrayChange(ids, j - 1, j);
							}
						}
					}
					analyzeResult_ = JTool.MakeArray<int[][]>(new int[] { ids.Length, ANALYZE_END });
					int[] ratios = new int[ids.Length];
					int succeedCount = 0;
					int succeed = 0;
					for (i = 0; i < ids.Length; i++)
					{
						// Each row describes workData_[i] in its original order; the sorted ids
						// array is only passed to GetAnalyzeRatio.
						DataPack data = (DataPack)workData_.ElementAt(i);
						Item item = data.GetItem();
						int ratio = item.GetAnalyzeRatio(ids);
						int[] result = analyzeResult_[i];
						result[ANALYZE_ITEM] = item.GetItemId();
						result[ANALYZE_QUALITY] = item.GetQuality();
						// ratio is treated as a percent chance against Random(100).
						result[ANALYZE_SUCCEED] = (main.Util.Random(100) < ratio)?1:0;
						result[ANALYZE_EXT_ITEM] = - (1);
						result[ANALYZE_EXT_NUM] = 0;
						ratios[i] = ratio;
						succeedCount++;
						if (result[ANALYZE_SUCCEED] == 1)
						{
							succeed++;
						}
					}
					// If every roll failed, RandomChoice over the ratios forces one success; an
					// index of -1 leaves all of them failed.
					if ((succeed == 0) && (succeedCount >= 0))
					{
						int index = main.Util.RandomChoice(ratios);
						if (index != - (1))
						{
							analyzeResult_[index][ANALYZE_SUCCEED] = 1;
						}
					}
					for (i = 0; i < ids.Length; i++)
					{
						DataPack data = (DataPack)workData_.ElementAt(i);
						Item item = data.GetItem();
						int[] result = analyzeResult_[i];
						if (result[ANALYZE_SUCCEED] == 1)
						{
							// Successful rows record the extra item and its count; EXT_QUALITY
							// stays 0 unless an extra item exists, and then it takes that new
							// item's quality.
							result[ANALYZE_EXT_ITEM] = item.GetData().analyzeItem_;
							result[ANALYZE_EXT_QUALITY] = 0;
							result[ANALYZE_EXT_NUM] = item.GetData().analyzeItemNum_;
							if (result[ANALYZE_EXT_ITEM] != - (1))
							{
								Item anzitem = new Item(apdat_.itemData_[result[ANALYZE_EXT_ITEM]]);
								result[ANALYZE_EXT_QUALITY] = anzitem.GetQuality();
							}
						}
					}
				}
				return ;
			}
			
			public void Stop()
			{
				// TYPE_NONE means there is no job, so nothing is refunded or cleared.
				if (type_ == (- (1)))
				{
					return ;
				}
				if (end_ && type_ == TYPE_ANALYZE)
				{
					// After a finished analysis the consumed items are dropped first, so the loop
					// below does not return them to stock.
					workData_.RemoveAllElements();
				}
				// Stock is returned only if Start ran, mirroring the consumption in Start.
				for (int e = 0; start_ && e < workData_.Size(); e++)
				{
					DataPack data = (DataPack)workData_.ElementAt(e);
					if (data.opt_ != null && data.opt_.Length > 0 && data.opt_[0] == 1)
					{
						continue;
					}
					if (data.type_ == 10)
					{
						data.GetItem().AddStock(1);
						continue;
					}
					if (data.type_ == 0)
					{
						apdat_.AddStockParts(data.GetParts(), false);
						continue;
					}
				}
				target_ = null;
				workTask_ = new Vector();
				workData_ = new Vector();
				type_ = TYPE_NONE;
				end_ = false;
				start_ = false;
				// Init replaces this null with an empty array; materialSlot_, insertData_ and
				// removeData_ are left as they are.
				analyzeResult_ = null;
				return ;
			}
			
			public void Cancel()
			{
				if (type_ == (- (1)))
				{
					return ;
				}
				if (type_ == TYPE_ANALYZE)
				{
					// Cancelling an analysis clears workData_, so the consumed items are not
					// returned by Stop.
					workData_.RemoveAllElements();
				}
				if (target_ != null && target_.type_ == 0)
				{
					Parts parts = target_.GetParts();
					parts.CheckAndResetAttribute();
					parts.CheckAndResetSe();
				}
				if (type_ == TYPE_TECHNOLOGY && start_)
				{
					TechnologyData tech = this.target_.GetTechnology();
					if (tech != null)
					{
						int itemId = tech.levelups_[tech.level_][0];
						int num = tech.levelups_[tech.level_][1];
						apdat_.AddStockItem(itemId, num);
					}
				}
				Stop();
				return ;
			}
			
			/// <summary>
			/// Whole percent of elapsed time, e.g. 30 min of 2 h gives 25; the result is held
			/// between 0 and 100.
			/// </summary>
			public int GetProgressRatio()
			{
				if (type_ == (- (1)))
				{
					return 0;
				}
				if (totalTime_ <= 0)
				{
					return 0;
				}
				return (int)AppData.Clamp(passageTime_ * 100 / totalTime_, 0, 100);
			}
			
			/// <summary>
			/// Writes the type byte, and nothing more when there is no job. Then come the target,
			/// the four time longs, the end and start fields, each task row as 8 ints and the three
			/// DataPack lists with int counts. Analysis rows follow with a byte count, and
			/// reinforce material slots with a byte count or -1 for null.
			/// </summary>
			public void Serialize(OutputStream os)
			{
				StreamUtil.WriteByte(os, (sbyte)type_);
				if (type_ == (- (1)))
				{
					return ;
				}
				target_.Serialize(os);
				StreamUtil.WriteLong(os, passageTime_);
				StreamUtil.WriteLong(os, totalTime_);
				StreamUtil.WriteLong(os, lastTime_);
				StreamUtil.WriteLong(os, workTime_);
				StreamUtil.WriteBoolean(os, end_);
				StreamUtil.WriteInt(os, endFrame_);
				StreamUtil.WriteInt(os, endLength_);
				StreamUtil.WriteBoolean(os, endEvent_);
				StreamUtil.WriteBoolean(os, start_);
				StreamUtil.WriteInt(os, workTask_.Size());
				for (int i = 0; i < workTask_.Size(); i++)
				{
					int[] task = (int[])workTask_.ElementAt(i);
					for (int j = 0; j < task.Length; j++)
					{
						StreamUtil.WriteInt(os, task[j]);
					}
				}
				StreamUtil.WriteInt(os, workData_.Size());
				for (int i = 0; i < workData_.Size(); i++)
				{
					DataPack item = (DataPack)workData_.ElementAt(i);
					item.Serialize(os);
				}
				StreamUtil.WriteInt(os, insertData_.Size());
				for (int i = 0; i < insertData_.Size(); i++)
				{
					DataPack item = (DataPack)insertData_.ElementAt(i);
					item.Serialize(os);
				}
				StreamUtil.WriteInt(os, removeData_.Size());
				for (int i = 0; i < removeData_.Size(); i++)
				{
					DataPack item = (DataPack)removeData_.ElementAt(i);
					item.Serialize(os);
				}
				if (type_ == TYPE_ANALYZE)
				{
					StreamUtil.WriteByte(os, (sbyte)analyzeResult_.Length);
					for (int i = 0; i < analyzeResult_.Length; i++)
					{
						for (int j = 0; j < analyzeResult_[i].Length; j++)
						{
							StreamUtil.WriteInt(os, analyzeResult_[i][j]);
						}
					}
				}
				if (type_ == TYPE_PARTS_REINFORCE)
				{
					if (materialSlot_ != null)
					{
						StreamUtil.WriteByte(os, (sbyte)materialSlot_.Length);
						for (int i = 0; i < materialSlot_.Length; i++)
						{
							StreamUtil.WriteInt(os, materialSlot_[i][0]);
							StreamUtil.WriteInt(os, materialSlot_[i][1]);
						}
					}
					else
					{
						StreamUtil.WriteByte(os, (sbyte)(- (1)));
					}
				}
				return ;
			}
			
			/// <summary>
			/// Reads in exactly the order Serialize writes; any change to one must be made to the
			/// other.
			/// </summary>
			public void Deserialize(InputStream stream)
			{
				type_ = StreamUtil.ReadByte(stream);
				if (type_ == (- (1)))
				{
					return ;
				}
				target_ = new DataPack();
				target_.Deserialize(stream);
				passageTime_ = StreamUtil.ReadLong(stream);
				totalTime_ = StreamUtil.ReadLong(stream);
				lastTime_ = StreamUtil.ReadLong(stream);
				workTime_ = StreamUtil.ReadLong(stream);
				end_ = StreamUtil.ReadBoolean(stream);
				endFrame_ = StreamUtil.ReadInt(stream);
				endLength_ = StreamUtil.ReadInt(stream);
				endEvent_ = StreamUtil.ReadBoolean(stream);
				start_ = StreamUtil.ReadBoolean(stream);
				workTask_ = new Vector();
				int len = StreamUtil.ReadInt(stream);
				for (int i = 0; i < len; i++)
				{
					// Task rows are always read as 8 ints, matching the 8 that Serialize writes
					// for each row.
					int[] task = new int[8];
					for (int j = 0; j < task.Length; j++)
					{
						task[j] = StreamUtil.ReadInt(stream);
					}
					workTask_.AddElement(task);
				}
				workData_ = new Vector();
				len = StreamUtil.ReadInt(stream);
				for (int i = 0; i < len; i++)
				{
					DataPack item = new DataPack();
					item.Deserialize(stream);
					workData_.AddElement(item);
				}
				insertData_ = new Vector();
				len = StreamUtil.ReadInt(stream);
				for (int i = 0; i < len; i++)
				{
					DataPack item = new DataPack();
					item.Deserialize(stream);
					insertData_.AddElement(item);
				}
				removeData_ = new Vector();
				len = StreamUtil.ReadInt(stream);
				for (int i = 0; i < len; i++)
				{
					DataPack item = new DataPack();
					item.Deserialize(stream);
					removeData_.AddElement(item);
				}
				if (type_ == TYPE_ANALYZE)
				{
					len = StreamUtil.ReadByte(stream);
					analyzeResult_ = JTool.MakeArray<int[][]>(new int[] { len, ANALYZE_END });
					for (int i = 0; i < analyzeResult_.Length; i++)
					{
						for (int j = 0; j < analyzeResult_[i].Length; j++)
						{
							analyzeResult_[i][j] = StreamUtil.ReadInt(stream);
						}
					}
				}
				if (type_ == TYPE_PARTS_REINFORCE)
				{
					len = StreamUtil.ReadByte(stream);
					// -1 is the marker Serialize writes when materialSlot_ is null.
					if (len == - (1))
					{
						materialSlot_ = null;
					}
					else
					{
						materialSlot_ = JTool.MakeArray<int[][]>(new int[] { len, 2 });
						for (int i = 0; i < materialSlot_.Length; i++)
						{
							materialSlot_[i][0] = StreamUtil.ReadInt(stream);
							materialSlot_[i][1] = StreamUtil.ReadInt(stream);
						}
					}
				}
				return ;
			}
			
			public static int GetWorkTime(Airplane airplane, Parts parts, bool equip)
			{
				// 60 minutes when equipping and otherwise 1 minute, returned in milliseconds.
				int timeSec = equip?60:1;
				return timeSec * 60 * 1000;
			}
			
			public static int GetWorkTime(Parts parts, Item item, bool equip, bool recycle = false)
			{
				// The eased value is rounded down: above 120 to a multiple of 60, above 60 to a
				// multiple of 30, otherwise to 5. For example 137 becomes 120, 95 becomes 90 and
				// 47 becomes 45.
				int timeSec = Graph.Easing(60, 540, 18, parts.GetData().GetValue() - 1 + (item.GetValue() - 1), - (80));
				if (timeSec > 120)
				{
					timeSec = ((int)(timeSec / 60)) * 60;
				}
				else if (timeSec > 60)
				{
					timeSec = ((int)(timeSec / 30)) * 30;
				}
				else
				{
					timeSec = ((int)(timeSec / 5)) * 5;
				}
				// When not equipping, recycling halves the value and anything else drops it to 1.
				if (equip == false)
				{
					if (recycle)
					{
						timeSec = (int)(timeSec / 2);
					}
					else
					{
						timeSec = 1;
					}
				}
				// The value is multiplied by 60,000, so 120 gives 7,200,000 ms.
				return timeSec * 60 * 1000;
			}
			
			public static int GetWorkTimeAnalyze(Item item)
			{
				// A fixed 15 × 60,000 = 900,000 ms whatever the item is.
				int timeSec = 15;
				return timeSec * 60 * 1000;
			}
			
			public static int GetWorkTimeTechnology(TechnologyData tech)
			{
				int timeSec = Graph.Easing(3, 72, 9, tech.level_, - (80));
				// The eased level value is multiplied by 3,600,000, so 3 gives 10,800,000 ms.
				return timeSec * 60 * 60 * 1000;
			}
			
			public static int GetWorkTimeRepair(Airplane airplane)
			{
				// 3 × 60,000 ms per missing durability point, e.g. 10 missing gives 1,800,000 ms.
				int value_Renamed = airplane.GetDurabilityMax(true) - airplane.durability_;
				int timeSec = value_Renamed * 3;
				return timeSec * 60 * 1000;
			}
			
			public long GetRemainingTime()
			{
				// Never negative, even after passageTime_ passes totalTime_.
				return AppData.ClampMin(totalTime_ - passageTime_, 0);
			}
			
			public long GetTotalTime()
			{
				return GetTotalTime(medal_);
			}
			
			public long GetTotalTime(int medal)
			{
				long totalTime = 0;
				for (int i = 0; i < workTask_.Size(); i++)
				{
					int[] task = (int[])workTask_.ElementAt(i);
					totalTime += task[WORKTASK_TIME];
				}
				// Sums the current row times and subtracts one hour per medal, with 0 as the
				// floor. For example rows of 3 h with 5 medals give 0.
				return AppData.ClampMin(totalTime - (medal * MEDAL_REDUCE_TIME), 0);
			}
			
			public bool IsCancelable()
			{
				// Only an empty slot or a repair job counts as cancelable.
				if ((type_ == - (1)) || (type_ == TYPE_REPAIR))
				{
					return true;
				}
				return false;
			}
			
			public HangarFloor GetFloor()
			{
				// Scans every hangar floor for the one whose laboTask_ is this instance, and
				// returns null when none matches.
				for (int x = 0; x < apdat_.hangar_.floors_.Length; x++)
				{
					for (int y = 0; y < apdat_.hangar_.floors_[x].Length; y++)
					{
						HangarFloor floor = apdat_.hangar_.floors_[x][y];
						if (floor == null)
						{
							continue;
						}
						if (floor.laboTask_ == this)
						{
							return floor;
						}
					}
				}
				return null;
			}
		}
	}
}
