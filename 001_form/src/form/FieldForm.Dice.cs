/*
 * Runs the dice event on the field screen and several per-frame helpers around it. InitEventDice
 * fills eventDiceTable_ with six rows, one per face. InitDice picks the starting face, and
 * InitEventTarget then reads that face's row, so it must run after both. UpdateDice drives the
 * roll through diceState_ with a small physics model. UpdateDistMap fills distMap_, which
 * UpdateRader reads, and MakeRoute fills routeMap_ with the walkable paths. Skill execution, touch
 * routing and inertial camera scrolling are handled here too.
 */
using System;
using System.Linq;
using java.util;
using java.lang;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.surface;
using bririlin.unity.form;
using bririlin.unity.math;

using main;
using data;
using game;
using game.field;


namespace form
{

	public partial class FieldForm : MyFormBase
	{
		/// <summary>
		/// Builds a 40-slot gauge of unit counts. foe counts front units in myGroup_, and a band of
		/// widths rises and falls around it. For foe=3 the pairs are
		/// {1,4},{2,3},{3,2},{3,1},{2,1},{1,4}, so sum=15 and pos=20. Slots 20-23 hold 1, 24-26
		/// hold 2, 27-29 hold 3, 30 holds 2 and 31-34 hold 1; every other slot stays 0.
		/// </summary>
		private void InitEventTarget()
		{
			// Indexes eventDiceTable_ by diceNumber_, so InitEventDice and InitDice must already
			// have run.
			RandomEventData rand = apdat_.randomEventData_[eventDiceTable_[diceNumber_][0]];
			int foe = 0;
			for (int i = 0; i < myGroup_.unitList_.Size(); i++)
			{
				FieldUnit unit = (FieldUnit)myGroup_.unitList_.ElementAt(i);
				if (unit != null && unit.IsExistFront())
				{
					foe++;
				}
			}
			// Band widths for counts 1 to 4; index 0 is never read by the loop below.
			int[] NN = new int[] { 0, 4, 3, 2, 1 };
			int size = 40;
			Vector objs = new Vector();
			for (int i = 1; i <= foe; i++)
			{
				objs.AddElement(new int[] { i, NN[i] });
			}
			// These pairs mirror the rising part, so the band comes back down to 1.
			if (foe >= 3)
			{
				objs.AddElement(new int[] { 3, 1 });
			}
			if (foe >= 2)
			{
				objs.AddElement(new int[] { 2, 1 });
			}
			if (foe >= 1)
			{
				objs.AddElement(new int[] { 1, 4 });
			}
			int sum = 0;
			for (int i = 0; i < objs.Size(); i++)
			{
				int[] val = (int[])objs.ElementAt(i);
				sum += val[1];
			}
			// Places the band so that it ends five slots before the end, since pos + sum = 35 for
			// every foe.
			int pos = size - sum - 5;
			eventTargetGauge_ = new int[size];
			for (int i = 0; i < objs.Size(); i++)
			{
				int[] val = (int[])objs.ElementAt(i);
				int j = 0;
				while (j < val[1])
				{
					eventTargetGauge_[pos] = val[0];
					j++;
					pos++;
				}
			}
			// Inverts every slot to foe minus its value, so the empty slots become the highest.
			if (rand.Check(2))
			{
				for (int i = 0; i < eventTargetGauge_.Length; i++)
				{
					eventTargetGauge_[i] = (foe - eventTargetGauge_[i]);
				}
			}
		}

		/// <summary>
		/// Indices 0-2 of diceObject_ are a position and 3-5 the matching velocities; UpdateDice
		/// adds 3 to 0, 4 to 1 and 5 to 2. The die starts 20 units up with no speed.
		/// </summary>
		private void InitDice()
		{
			diceObject_ = new float[6];
			diceObject_[2] = 20.0f;
			// The starting face is a row index into the six-row event table.
			diceNumber_ = Util.Random(6);
			diceBound_ = 0;
			diceFrame_ = 0;
			diceState_ = 0;
			diceRolling_ = 0;
			diceRevise_ = 0;
		}

		/// <summary>
		/// Row 0, 1 or 2 of the stage's random events is chosen for event id 6, 5 or 4. Stage
		/// entries, when present, fill the table from the last row backward. Otherwise a built-in
		/// table for that id is used.
		/// </summary>
		private void InitEventDice()
		{
			int[][] randomEvents = null;
			if (eventChip_.GetEventId() == 6)
			{
				randomEvents = field_.data_.randomEvents_[0];
			}
			if (eventChip_.GetEventId() == 5)
			{
				randomEvents = field_.data_.randomEvents_[1];
			}
			if (eventChip_.GetEventId() == 4)
			{
				randomEvents = field_.data_.randomEvents_[2];
			}
			// Every row first defaults to event 50.
			eventDiceTable_ = JTool.MakeArray<int[][]>(new int[] { 6, 2 });
			for (int i = 0; i < eventDiceTable_.Length; i++)
			{
				eventDiceTable_[i][0] = 50;
			}
			if (randomEvents.Length == 0)
			{
				if (eventChip_.GetEventId() == 6)
				{
					// Rows of the id 6 table carry a third column used as a mark. One row is
					// marked with 50% odds, two with 45% and three with 5%.
					eventDiceTable_ = new int[][]
					{
						new int[] { 12, 10, 0 }, new int[] { 12, 20, 0 }, new int[] { 12, 30, 0 }, new int[] { 12, 40, 0 }, new int[] { 12, 60, 0 }, new int[] { 12, 80, 0 }
					}
					;
					int count = 1;
					int roll = Util.Random(100);
					if (roll < 50)
					{
						count = 1;
					}
					else if (roll < 95)
					{
						count = 2;
					}
					else
					{
						count = 3;
					}
					int marked = 0;
					while (marked < count)
					{
						// Rows drawn a second time are skipped, so count distinct rows end up
						// marked.
						int index = Util.Random(eventDiceTable_.Length);
						if (eventDiceTable_[index][2] == 1)
						{
							continue;
						}
						eventDiceTable_[index][2] = 1;
						marked++;
					}
				}
				else if (eventChip_.GetEventId() == 5)
				{
					// For id 5, only the first row is replaced by an event chosen from the stage
					// attribute. Attributes 3 and 4 both give 29, and other attributes keep 25.
					eventDiceTable_ = new int[][]
					{
						new int[] { 25, 0 }, new int[] { 24, 0 }, new int[] { 21, 0 }, new int[] { 23, 0 }, new int[] { 22, 0 }, new int[] { 20, 0 }
					}
					;
					int attributeEvent = -1;
					int attribute = field_.stage_.GetAttribute();
					if (attribute == 1)
					{
						attributeEvent = 27;
					}
					if (attribute == 4)
					{
						attributeEvent = 29;
					}
					if (attribute == 3)
					{
						attributeEvent = 29;
					}
					if (attribute == 2)
					{
						attributeEvent = 28;
					}
					if (attributeEvent != -1)
					{
						eventDiceTable_[0][0] = attributeEvent;
					}
				}
				else if (eventChip_.GetEventId() == 4)
				{
					eventDiceTable_ = new int[][]
					{
						new int[] { 2, 5 }, new int[] { 2, 10 }, new int[] { 2, 15 }, new int[] { 2, 20 }, new int[] { 2, 25 }, new int[] { 2, 30 }
					}
					;
					int attributeEvent2 = -1;
					int attribute2 = field_.stage_.GetAttribute();
					if (attribute2 == 1)
					{
						attributeEvent2 = 3;
					}
					if (attribute2 == 4)
					{
						attributeEvent2 = 4;
					}
					if (attribute2 == 3)
					{
						attributeEvent2 = 5;
					}
					if (attribute2 == 2)
					{
						attributeEvent2 = 0;
					}
					if (attribute2 == 5)
					{
						attributeEvent2 = 1;
					}
					// Each row independently has a 50% chance of taking the attribute event.
					for (int j = 0; j < eventDiceTable_.Length; j++)
					{
						if (attributeEvent2 != -1 && Util.Random(2) == 0)
						{
							eventDiceTable_[j][0] = attributeEvent2;
						}
					}
					int count2 = 1;
					int roll2 = Util.Random(100);
					if (roll2 < 50)
					{
						count2 = 1;
					}
					else if (roll2 < 95)
					{
						count2 = 2;
					}
					else
					{
						count2 = 3;
					}
					int marked2 = 0;
					while (marked2 < count2)
					{
						int index2 = Util.Random(eventDiceTable_.Length);
						// A row already set to 50 is redrawn. Rows only ever hold 2 or the
						// attribute event here, so at most three of the six become 50 and the loop
						// ends.
						if (eventDiceTable_[index2][0] == 50)
						{
							continue;
						}
						eventDiceTable_[index2][0] = 50;
						marked2++;
					}
				}
			}
			// This loop runs only when the stage gave entries; k=0 writes row 5, k=1 row 4, and so
			// on.
			for (int k = 0; k < randomEvents.Length; k++)
			{
				int slot = 6 - k - 1;
				RandomEventData rand = apdat_.randomEventData_[randomEvents[k][0]];
				int target = slot;
				// A second column of -1 keeps the row's own index as its target.
				if (randomEvents[k][1] != -1)
				{
					target = randomEvents[k][1];
				}
				eventDiceTable_[slot][0] = rand.id_;
				eventDiceTable_[slot][1] = target;
			}
		}

		/// <summary>
		/// diceState_ 0 spins until input, 1 throws and bounces, 2 pauses, 3 rests with its frame
		/// counting, 4 steps the face up by picking, and 5 waits before a forced success.
		/// </summary>
		private void UpdateDice()
		{
			if (diceState_ == 0)
			{
				// While idle the face advances every frame, so the face at the moment of the key
				// press is effectively random.
				diceNumber_ = (diceNumber_ + 1) % 6;
				diceFrame_++;
				if (canvas_.CheckKeyPulse(1048576))
				{
					diceFrame_ = 0;
					diceState_ = 1;
					// The throw starts with an upward speed of 2.
					diceObject_[5] = 2.0f;
					if (judgeDiceForceSuccess_)
					{
						judgeDiceForceSuccess_ = false;
						diceRevise_ = 0;
						// Counts the extra face advances spent during bounces. With diceNumber_=0
						// and judgeDiceTerms_=5, i starts at 3 and one step runs, so
						// diceRevise_=1.
						for (int i = (diceNumber_ + 3) % 6; i + 1 < judgeDiceTerms_; i = (i + 1) % 6)
						{
							diceRevise_++;
						}
					}
				}
				else if (canvas_.CheckKeyPulse(33554432))
				{
					// The other key opens a yes/no medal dialog priced for this stage and
					// judgeDiceTerms_ instead of rolling.
					int medalCost = apdat_.GetPickMedalCost(field_.stage_, judgeDiceTerms_);
					dialog_ = SubForm.MakeMedalDialogYesNo(LT("<0>を使って\n鍵を開けますか？", "青空ﾒﾀﾞﾙ"), medalCost, 8005);
					Push(dialog_);
				}
			}
			else if (diceState_ == 1)
			{
				if (diceObject_[2] > 0.1f)
				{
					// Gravity of 0.5 per frame while the die is above 0.1.
					diceObject_[5] -= 0.5f;
				}
				int eventDiceBoundMax = 5;
				diceFrame_++;
				if (diceBound_ == 0)
				{
					// Before the first bounce the face changes every frame. After bounce n (1 to
					// 3) it changes every n frames, and frames in between spend pending
					// diceRevise_ steps.
					diceNumber_ = (diceNumber_ + 1) % 6;
				}
				else if (diceBound_ >= 1)
				{
					int k = -1;
					if (diceBound_ == 1)
					{
						k = 1;
					}
					if (diceBound_ == 2)
					{
						k = 2;
					}
					if (diceBound_ == 3)
					{
						k = 3;
					}
					diceRolling_++;
					if (k != -1 && diceRolling_ >= k)
					{
						diceRolling_ = 0;
						diceNumber_ = (diceNumber_ + 1) % 6;
					}
					else if (diceRevise_ > 0)
					{
						diceNumber_ = (diceNumber_ + 1) % 6;
						diceRevise_--;
					}
				}
				float rate = 1.0f;
				if (diceBound_ < eventDiceBoundMax)
				{
					// Fires when this frame's step would reach the ground while falling. rate is
					// the part of the step needed to touch down. With height 1 and speed -4,
					// rate=0.25 and the die lands. The speed turns to +2, and the remaining 0.75
					// of the step runs below with the new speed.
					if (diceObject_[2] + diceObject_[5] <= 0f && diceObject_[5] < 0f)
					{
						rate = diceObject_[2] / JMath.Abs(diceObject_[5]);
						diceObject_[0] += diceObject_[3] * rate;
						diceObject_[1] += diceObject_[4] * rate;
						diceObject_[2] += diceObject_[5] * rate;
						diceObject_[5] *= (-0.5f);
						rate = 1.0f - rate;
						if (diceBound_ == 0)
						{
							// The first bounce starts the sideways slide at -5; later bounces keep
							// 80% of it.
							diceObject_[4] = -5.0f;
						}
						else
						{
							diceObject_[4] *= 0.8f;
						}
						diceBound_++;
						if (diceBound_ == eventDiceBoundMax)
						{
							// After five bounces the die is pinned to the ground and only slides.
							diceObject_[2] = 0.0f;
							diceObject_[5] = 0.0f;
						}
					}
				}
				else
				{
					// The slide keeps 60% per frame and counts as stopped below 0.1.
					diceObject_[4] *= 0.6f;
					if (JMath.Abs(diceObject_[4]) < 0.1f)
					{
						bool picking = false;
						if (eventMode_ == 2 && judgeDicePicking_ > 0)
						{
							// Picking may add at most judgeDiceTerms_ - (face index + 1) steps.
							// With terms 5, face index 1 and 5 picks requested, it is cut to 3, so
							// the face cannot pass the target.
							judgeDicePicking_ = AppData.ClampMax(judgeDicePicking_, judgeDiceTerms_ - (diceNumber_ + 1));
							judgeDicePicking_ = AppData.ClampMin(judgeDicePicking_, 0);
							if (judgeDicePicking_ > 0)
							{
								picking = true;
							}
						}
						if (picking)
						{
							diceState_ = 4;
						}
						else
						{
							diceState_ = 2;
						}
						diceFrame_ = 0;
					}
				}
				diceObject_[0] += diceObject_[3] * rate;
				diceObject_[1] += diceObject_[4] * rate;
				diceObject_[2] += diceObject_[5] * rate;
			}
			else if (diceState_ == 2)
			{
				diceFrame_++;
				if (diceFrame_ > 5)
				{
					diceState_ = 3;
					diceFrame_ = 0;
				}
			}
			else if (diceState_ == 3)
			{
				diceFrame_++;
			}
			else if (diceState_ == 4)
			{
				// At frame 10 one step is added. Frame 16 jumps back to 9, so each remaining pick
				// takes seven frames. After the last pick the state waits until frame 40 before
				// resting.
				diceFrame_++;
				if (diceFrame_ == 10 && judgeDicePicking_ > 0)
				{
					diceNumber_++;
					judgeDicePicking_--;
				}
				if (diceFrame_ >= 16 && judgeDicePicking_ > 0)
				{
					diceFrame_ = 9;
				}
				if (diceFrame_ >= 40 && judgeDicePicking_ <= 0)
				{
					diceState_ = 3;
					diceFrame_ = 0;
				}
			}
			else if (diceState_ == 5)
			{
				diceFrame_++;
				if (diceFrame_ >= 15)
				{
					diceState_ = 3;
					diceFrame_ = 0;
					// The forced success shows the face judgeDiceTerms_ (its index is one less).
					diceNumber_ = judgeDiceTerms_ - 1;
					succeedEvent_ = true;
					ChangeEventMode(4);
				}
			}
		}

		/// <summary>
		/// Breadth-first fill from (xi, yi) that skips work when the start is unchanged. Each
		/// reachable cell or way gets the number of cells entered on the first path found; a way
		/// adds nothing. A neighbouring way gets 0, and a cell beyond it gets 1.
		/// </summary>
		private void UpdateDistMap(int xi, int yi)
		{
			if (distMapBeginX_ == xi && distMapBeginY_ == yi)
			{
				return;
			}
			distMapBeginX_ = xi;
			distMapBeginY_ = yi;
			// -1 marks unvisited squares and also those that cannot be reached.
			Util.ArrayInit(distMap_, -1);
			// limit stays -1, so the queue is never cut short by distance.
			int limit = -1;
			Vector queue = new Vector();
			queue.AddElement(field_.mapchips_[yi][xi]);
			distMap_[yi][xi] = 0;
			while (queue.Size() > 0)
			{
				FieldChip chip = (FieldChip)queue.FirstElement();
				queue.RemoveElementAt(0);
				for (int i = 0; i < AppData.DIRECT1.Length; i++)
				{
					int nx = chip.xi_ + AppData.DIRECT1[i][0];
					int ny = chip.yi_ + AppData.DIRECT1[i][1];
					if (nx < 0 || field_.GetWidth() <= nx || ny < 0 || field_.GetHeight() <= ny)
					{
						continue;
					}
					if (distMap_[ny][nx] != -1)
					{
						continue;
					}
					FieldChip next = field_.mapchips_[ny][nx];
					if (!next.IsCell() && !next.IsWay())
					{
						continue;
					}
					int dist = distMap_[chip.yi_][chip.xi_];
					if (next.IsCell())
					{
						dist++;
					}
					distMap_[ny][nx] = dist;
					if (limit == -1 || dist < limit)
					{
						queue.AddElement(field_.mapchips_[ny][nx]);
					}
				}
			}
		}

		/// <summary>
		/// Empties every routeMap_ list, creating any missing ones, then lists paths from the
		/// unit's current cell with a budget of dist cells.
		/// </summary>
		public void MakeRoute(int dist)
		{
			for (int i = 0; i < routeMap_.Length; i++)
			{
				for (int j = 0; j < routeMap_[i].Length; j++)
				{
					if (routeMap_[i][j] == null)
					{
						routeMap_[i][j] = new System.Collections.Generic.List<FieldChip[]>();
					}
					if (routeMap_[i][j].Count > 0)
					{
						routeMap_[i][j].Clear();
					}
				}
			}
			int[] cellLocation = Field.GetCellLocation(unitX_, unitY_);
			System.Collections.Generic.List<FieldChip> route = new System.Collections.Generic.List<FieldChip>();
			MakeRoute(route, cellLocation[0], cellLocation[1], dist);
		}

		/// <summary>
		/// Depth-first listing of paths. Each path is stored at its end square when the budget is
		/// spent or the chip has event flag 4. Under command mode 6 with skill 123, every prefix is
		/// stored. Ways cost nothing, only the immediately previous chip is excluded, and every
		/// branch gets its own copy of the route, so sibling paths never share a list.
		/// </summary>
		private void MakeRoute(System.Collections.Generic.List<FieldChip> route, int xi, int yi, int dist)
		{
			FieldChip prev = null;
			if (route.Count > 0)
			{
				prev = route.Last();
			}
			// The current chip is added before ToArray, so a stored path includes its own end.
			route.Add(field_.mapchips_[yi][xi]);
			FieldChip chip = field_.mapchips_[yi][xi];
			bool reach = dist <= 0 || chip.CheckEventFlag(4);
			if (cmdBox_.mode_ == 6 && cmdBox_.skill_.id_ == 123)
			{
				reach = true;
			}
			if (reach)
			{
				routeMap_[yi][xi].Add(route.ToArray());
			}
			if (dist <= 0)
			{
				return;
			}
			for (int i = 0; i < AppData.DIRECT1.Length; i++)
			{
				int nx = xi + AppData.DIRECT1[i][0];
				int ny = yi + AppData.DIRECT1[i][1];
				if (nx < 0 || field_.GetWidth() <= nx || ny < 0 || field_.GetHeight() <= ny)
				{
					continue;
				}
				if (prev != null && nx == prev.xi_ && ny == prev.yi_)
				{
					continue;
				}
				FieldChip next = field_.mapchips_[ny][nx];
				if (!next.IsCell() && !next.IsWay())
				{
					continue;
				}
				int nextDist = dist;
				if (next.IsCell())
				{
					nextDist--;
				}
				System.Collections.Generic.List<FieldChip> nextRoute = new System.Collections.Generic.List<FieldChip>(route);
				MakeRoute(nextRoute, nx, ny, nextDist);
			}
		}

		/// <summary>
		/// encountNum_ past the end of the stage table reuses the last entry. -1 is passed through
		/// unchanged; any other value is scaled by 100, so 3 gives 300.
		/// </summary>
		private int GetEncountGaugeMax()
		{
			StageData stageData = field_.stage_;
			int gauge = stageData.encount_[AppData.ClampMax(encountNum_, stageData.encount_.Length - 1)];
			if (gauge == -1)
			{
				return -1;
			}
			return gauge * 100;
		}

		/// <summary>
		/// Records only the first press in this event phase; -1 means no press has been stored yet.
		/// </summary>
		public void OnKeyDown(int key)
		{
			if (state_ == 5 && eventMode_ == 3 && eventState_ == 1 && eventTargetOnKeyTime_ == -1L && key == 1048576)
			{
				eventTargetOnKeyTime_ = JSystem.CurrentTimeMillis();
			}
		}

		/// <summary>
		/// Fuel and one use count are charged only when a unit uses the skill without an item. The
		/// use count never drops below zero.
		/// </summary>
		public void ExecuteSkill(FieldUnit from, SkillData skill, PartsData parts, BattleTarget target, ItemData item = null)
		{
			if (item == null && from != null)
			{
				if (skill.fuels_[0] > 0)
				{
					from.fighter_.SubStatus(1, from.fighter_.GetFuelConsumeSkill(skill));
				}
				if (from.skillUseNum_[skill.id_] > 0)
				{
					from.skillUseNum_[skill.id_]--;
				}
			}
			int skillLevel = 1;
			if (from != null && from.fighter_.pilot_ != null)
			{
				// Without a pilot the skill runs at level 1.
				skillLevel = from.fighter_.pilot_.skillLevel_[skill.id_];
			}
			string text = skill.name_;
			if (item != null)
			{
				text = item.name_;
			}
			bool notice = false;
			string message = LT("<1>を使った", "\t" + text);
			// target_ of -1 acts on the user itself; the notice is shown unless the skill goes
			// through card selection.
			if (skill.target_ == -1 && from != null)
			{
				StatusBox statusBox = from.GetStatusBox();
				if (statusBox != null)
				{
					statusBox.Effect(7, skill, -1);
				}
				if (skill.IsEnchant())
				{
					field_.AddEnchant(from.fighter_, skill.id_, item);
				}
				if (!skill.cardSelect_)
				{
					notice = true;
				}
			}
			if (target != null && target.units_ != null)
			{
				for (int i = 0; i < target.units_.Size(); i++)
				{
					FieldUnit fieldUnit = (FieldUnit)target.units_.ElementAt(i);
					int[][] eventList = fieldUnit.fighter_.ExecuteSkill(from, skill, skillLevel, -1, false, item);
					// A null result skips the unit silently, while an empty one shows a miss
					// effect.
					if (eventList == null)
					{
						continue;
					}
					StatusBox unitStatusBox = fieldUnit.GetStatusBox();
					int x = unitStatusBox.x_ + unitStatusBox.GetWidth() / 2;
					int y = unitStatusBox.GetHeight() / 2;
					int srank = 0;
					int frame = 200000;
					if (eventList.Length == 0)
					{
						apdat_.AddEffectMiss2(null, null, x, y, srank, frame);
						continue;
					}
					if (fieldUnit.fighter_.GetDurability() <= 0)
					{
						fieldUnit.fighter_.ChangeState(3);
					}
					if (!fieldUnit.IsExistField())
					{
						continue;
					}
					Vector addEnchants = new Vector();
					Vector delEnchants = new Vector();
					if (skill.statusBoxType_ != -1)
					{
						unitStatusBox.Effect(skill.statusBoxType_, skill, skill.statusBoxEffect_);
					}
					// Sorts the events by type in ascending order with adjacent swaps before they
					// are handled.
					for (int j = 0; j < eventList.Length - 1; j++)
					{
						for (int m = eventList.Length - 1; m > j; m--)
						{
							if (eventList[m - 1][0] > eventList[m][0])
							{
								Util.ArrayChange(eventList, m - 1, m);
							}
						}
					}
					int weaponRefill = int.MaxValue;
					int gunRefill = int.MaxValue;
					for (int k = 0; k < eventList.Length; k++)
					{
						int eventType = eventList[k][0];
						if (eventType == 17)
						{
							addEnchants.AddElement(eventList[k]);
						}
						if (eventType == 18)
						{
							delEnchants.AddElement(eventList[k]);
						}
						if (eventType == 55)
						{
							weaponRefill = eventList[k][1];
						}
						if (eventType == 71)
						{
							gunRefill = eventList[k][1];
						}
					}
					// When several units are refilled, the message names the last one handled.
					if (weaponRefill != int.MaxValue)
					{
						message = LT("<co=0,112,192><0></co>の兵器を補充!!", fieldUnit.GetNameP());
					}
					if (gunRefill != int.MaxValue)
					{
						message = LT("<co=0,112,192><0></co>の機銃を補充!!", fieldUnit.GetNameP());
					}
					while (addEnchants.Size() > 0)
					{
						int[] ev = (int[])addEnchants.FirstElement();
						addEnchants.RemoveElementAt(0);
						SkillData skillData = apdat_.skillData_[ev[1]];
						Fighter.Enchant enchant = fieldUnit.fighter_.AddEnchant((from != null) ? from.fighter_ : null, ev[1], ev[2], (from == null) ? (-1) : from.fighter_.GetUseAuraLevel(2), item);
						if (enchant != null && 3 < ev.Length && enchant.turn_ != -1)
						{
							// Scales the enchant's turns by ev[3] percent and rounds randomly.
							// With 3 turns and 150, turn=450, so there is a 50% chance of 5 turns
							// and otherwise 4.
							int turn = enchant.turn_ * ev[3];
							if (Util.Random(100) < turn % 100)
							{
								turn += 100;
							}
							enchant.turn_ = turn / 100;
						}
						if (skillData.enchantSeGive_ != -1)
						{
							apdat_.PlaySe(skillData.enchantSeGive_);
						}
						unitStatusBox.Effect(skillData.enchantStatusBoxGive_, skill, skillData.enchantEffectGive_);
					}
				}
				// Any target list, even one whose units all returned null, shows the notice.
				notice = true;
			}
			if (notice)
			{
				AddScriptNotice(message, false);
				AddScriptCommandBox(2, 1, 1, false);
			}
		}

		public void OnPutPotence(FieldUnit unit, Vector skills)
		{
		}

		/// <summary>
		/// Each call sweeps the next 45-degree sector, so rader_ cycles 0 to 7. Blips tagged with
		/// the new sector are dropped first, so each blip lasts one full turn. During a move the
		/// sweep is centered on the starting position.
		/// </summary>
		public void UpdateRader()
		{
			int raderRange = GetRaderRange();
			int x = unitX_;
			int y = unitY_;
			if (state_ == 2)
			{
				x = moveBeginPosition_[0];
				y = moveBeginPosition_[1];
			}
			int beginAngle = rader_ * 45;
			rader_ = (rader_ + 1) % 8;
			int endAngle = rader_ * 45;
			for (int index = raderObjects_.Size() - 1; index >= 0; index--)
			{
				int[] obj = (int[])raderObjects_.ElementAt(index);
				if (obj[0] == rader_)
				{
					raderObjects_.RemoveElementAt(index);
				}
			}
			if (state_ == 0)
			{
				return;
			}
			int count = 0;
			int nearest = int.MaxValue;
			for (int i = 0; i < raderChips_.Length; i++)
			{
				FieldChip chip = raderChips_[i];
				// A chip counts only if it is fully blind and has event flag 8 or a drop item with
				// opt_[4] of 1.
				if (chip.blind_ != 100 || (!chip.CheckEventFlag(8) && (chip.fieldDropItem_ == null || chip.fieldDropItem_.opt_[4] != 1)))
				{
					continue;
				}
				int[] cellCenter = Field.GetCellCenter(chip.xi_, chip.yi_);
				int dx = cellCenter[0] - x;
				int dy = cellCenter[1] - y;
				int sq = dx * dx + dy * dy;
				if (sq > raderRange * raderRange)
				{
					continue;
				}
				if (sq <= 0)
				{
					continue;
				}
				int dist = distMap_[chip.yi_][chip.xi_];
				// Uses distMap_, so only chips within two cells of the last UpdateDistMap origin
				// are shown.
				if (dist < 0 || dist > 2)
				{
					continue;
				}
				count++;
				if (dist < nearest)
				{
					nearest = dist;
				}
				int angle = (int)KairoMath.VecToAngle(dx, -dy);
				bool inSweep;
				// When rader_ wraps from 7 to 0 the sector is 315 to 0, and the test becomes angle
				// not in [0, 315).
				if (beginAngle < endAngle)
				{
					inSweep = beginAngle <= angle && angle < endAngle;
				}
				else
				{
					inSweep = !(endAngle <= angle && angle < beginAngle);
				}
				if (inSweep)
				{
					raderObjects_.AddElement(new int[5]
					{
						rader_,
						i,
						angle,
						(int)FastMath.Sqrt(sq),
						0
					});
				}
			}
			// count and nearest cover every chip in range, not just the ones in the current
			// sector; outside states 1 and 2 the count is cleared.
			if (state_ != 1 && state_ != 2)
			{
				count = 0;
			}
			if (count != raderNoticeNum_)
			{
				// The notice frame restarts only when the count rises from zero.
				if (raderNoticeNum_ == 0)
				{
					raderNoticeFrame_ = 0;
				}
				raderNoticeNum_ = count;
			}
			raderNoticeDist_ = nearest;
		}

		public int GetRaderSpeed()
		{
			return 3;
		}

		public int GetRaderRange()
		{
			return 120;
		}

		/// <summary>
		/// UpdateRader only scans this cached list, so chips that gain the flag or item later are
		/// ignored until this runs again.
		/// </summary>
		public void ResetRaderChips()
		{
			Vector chips = new Vector();
			for (int i = 0; i < field_.cellList_.Length; i++)
			{
				FieldChip chip = field_.cellList_[i];
				if (chip.CheckEventFlag(8) || (chip.fieldDropItem_ != null && chip.fieldDropItem_.opt_[4] == 1))
				{
					chips.AddElement(chip);
				}
			}
			raderChips_ = new FieldChip[chips.Size()];
			for (int j = 0; j < chips.Size(); j++)
			{
				raderChips_[j] = (FieldChip)chips.ElementAt(j);
			}
		}

		public void MoveSelectMode(Card card, SkillData skill)
		{
			int[] cellLocation = Field.GetCellLocation(unitX_, unitY_);
			card_ = card;
			moveDist_ = card.value_;
			if (skill != null && skill.movementPer_ != -1)
			{
				// Scales the card's distance by a percentage with a floor of 1: 3 at 50% gives 1,
				// and 1 at 50% gives 0, which is raised to 1.
				moveDist_ = AppData.ClampMin(moveDist_ * skill.movementPer_ / 100, 1);
			}
			cmdBox_.SetVisible(false);
			moveRoute_.RemoveAllElements();
			// Pixel x and y, cell x and y, then direction; UpdateRader reads the first two while
			// state_ is 2.
			moveBeginPosition_ = new int[5]
			{
				unitX_,
				unitY_,
				cellLocation[0],
				cellLocation[1],
				unitDir_
			};
			ChangeState(2);
			MakeRoute(moveDist_);
		}

		private bool IsCmdBoxEnable()
		{
			if (noticeText_ != null)
			{
				return false;
			}
			if (cmdBox_ != null && cmdBox_.mode_ == 2)
			{
				// With command box mode 2 it is enabled only when no script is queued, state_ is 1
				// and no turn is passing.
				return (script_ == null || script_.Size() == 0) && state_ == 1 && !passageTurn_;
			}
			return true;
		}

		private bool CheckFukidashiVisible()
		{
			if (Active() && noticeText_ == null)
			{
				switch (state_)
				{
				case 0:
				case 1:
				case 2:
				case 3:
				case 5:
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Vectors are emptied before their fields are cleared.
		/// </summary>
		public void Dispose()
		{
			menu_ = null;
			field_ = null;
			cmdBox_ = null;
			activeUnit_ = null;
			viewScreen_ = null;
			unit_ = null;
			card_ = null;
			myGroup_ = null;
			battleChip_ = null;
			moveBeginPosition_ = null;
			moveDirection_ = null;
			if (moveRoute_ != null)
			{
				moveRoute_.RemoveAllElements();
			}
			distMap_ = null;
			routeMap_ = null;
			if (script_ != null)
			{
				script_.RemoveAllElements();
			}
			eventChip_ = null;
			diceObject_ = null;
			if (eventBackupScript_ != null)
			{
				eventBackupScript_.RemoveAllElements();
			}
			eventBackupScript_ = null;
			eventDiceTable_ = null;
			eventTargetGauge_ = null;
			resultFireworks_ = null;
			noticeText_ = null;
			raderObjects_ = null;
			raderChips_ = null;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// The visible command box is asked first, and int.MinValue means it did not handle the
		/// value. Otherwise the low 16 bits of type are cleared, so 0x00120034 becomes 0x00120000.
		/// </summary>
		public override int GetTouchValue(int type, int index)
		{
			if (cmdBox_.IsActive() && cmdBox_.IsVisible())
			{
				int touchValue = cmdBox_.GetTouchValue(type, index);
				if (touchValue != int.MinValue)
				{
					return touchValue;
				}
			}
			type = (int)(type & 0xFFFF0000L);
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			if (cmdBox_.IsActive() && cmdBox_.IsVisible())
			{
				if (cmdBox_.SetTouchValue(type, value))
				{
					return;
				}
			}
			type = (int)(type & 0xFFFF0000L);
			base.SetTouchValue(type, value);
		}

		public override bool OnTouchEvent(TouchEvent e)
		{
			// A touch that the visible command box rejects stops here; component 20 goes to the
			// camera.
			if (cmdBox_.IsActive() && cmdBox_.IsVisible() && !cmdBox_.OnTouchEvent(e))
			{
				return false;
			}
			if (e.component.id == 20)
			{
				OnTouchCamera(e.type, e.component.value, e);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Speed builds up in a fractional accumulator and shrinks by 1.75 each frame. An axis is
		/// zeroed once it falls below 0.5. Only whole units move the camera, and the fraction
		/// carries over. Starting at x speed 7, the moves are 7, 4, 2 and so on, and it stops after
		/// 0.746 falls to 0.426.
		/// </summary>
		public void inertialCameraMove()
		{
			if (touchCameraSpeed_.GetX() != 0f || touchCameraSpeed_.GetZ() != 0f)
			{
				touchCameraDecimal_.Add(touchCameraSpeed_);
				touchCameraSpeed_.Set(touchCameraSpeed_.GetX() / 1.75f, touchCameraSpeed_.GetY() / 1.75f, touchCameraSpeed_.GetZ() / 1.75f);
				if (System.Math.Abs(touchCameraSpeed_.GetX()) < 0.5f)
				{
					touchCameraSpeed_.SetX(0.0f);
				}
				if (System.Math.Abs(touchCameraSpeed_.GetZ()) < 0.5f)
				{
					touchCameraSpeed_.SetZ(0.0f);
				}
				int dx = (int)touchCameraDecimal_.GetX();
				int dz = (int)touchCameraDecimal_.GetZ();
				touchCameraDecimal_.Add(-(float)dx, 0.0f, -(float)dz);
				// The Z axis of the speed drives camY_.
				SetCameraPosition(camX_ + dx, camY_ + dz);
			}
		}
	}

}
