/*
 * Runs the battle's turn-order strip and several per-unit helpers for drawing battle effects.
 * UpdateTurnObjects is called repeatedly and keeps the turnObjects_ list of {int[4] slot state,
 * FieldUnit} pairs in step with the units in groups_. It runs fade-out, then fade-in, then slide
 * phases, one after another. TurnEnd marks the head entry as leaving, and DrawTurnOrder draws the
 * strip from the same shared state. Order images are built once per unit and cached in
 * unitOrderImages_. The other methods work out where, and in which viewport, a unit's effects and
 * sprite go in state_ 5 versus the map view, and queue script steps for skills and unit actions.
 */
using System;
using kairo;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.graphics;
using bririlin.unity.util;
using java.util;
using java.lang;
using game;
using game.field;
using data;
using main;

namespace form
{
	public partial class BattleForm : MyFormBase
	{
		//-Battle-
		// ターン順オブジェクトの更新
		public void UpdateTurnObjects ()
		{
			{
				// An empty list means the strip is being filled from scratch. forcePosition then
				// snaps each new entry straight onto its slot, and head is set to 1 with a wait of
				// 3 so the strip later slides forward by one slot.
				bool forcePosition = turnObjects_.Size() == 0;
				if (forcePosition) {
					turnObjectHead_ = 1;
					turnObjectHeadWait_ = 3;
				}
				// Each pos array holds x, y, a phase and a frame counter. Phase 1 fades an entry
				// out, phase 2 fades it in, and phase 0 is settled. This pass walks backwards so
				// RemoveElementAt does not shift entries that are still to be visited.
				int endMotionObj = 0;
				for (int i = turnObjects_.Size() - 1; i >= 0; i --) {
					object[] objArray = (object[]) turnObjects_.ElementAt(i);
					int[] pos = (int[]) objArray [0];
					FieldUnit unit = (FieldUnit) objArray [1];
					if (pos [2] == 1) {
						pos [3] ++;
						// A leaving entry is dropped after five calls, or at once if it already
						// lies fully past the left edge.
						if (pos [3] >= 5 || pos [0] + TURNOBJWIDTH <= 0) {
							turnObjects_.RemoveElementAt (i);
							continue;
						}
					} else if (!(unit.IsExistFront ())) {
						pos [2] = 1;
						pos [3] = 0;
					}
					// When the head entry is leaving, head and wait are reset so the remaining
					// entries hold one slot back before they slide forward.
					if (pos [2] == 1) {
						if (i == 0) {
							turnObjectHead_ = 1;
							turnObjectHeadWait_ = 3;
						}
						endMotionObj ++;
					}
				}
				// While any entry is still leaving, nothing is added, sorted or moved; the rest of
				// the update waits until every fade-out has finished.
				if (endMotionObj > 0) {
					return;
				}
				{
					int entryMotionObj = 0;
					for (int i = turnObjects_.Size() - 1; i >= 0; i --) {
						object[] objArray = (object[]) turnObjects_.ElementAt(i);
						int[] pos = (int[]) objArray [0];
						FieldUnit unit = (FieldUnit) objArray [1];
						if (pos [2] == 2) {
							pos [3] ++;
							// An entering entry becomes settled after three calls, or at once when
							// it starts below the view.
							if (pos [3] >= 3 || VIEW_Y + VIEW_H <= pos [1]) {
								pos [2] = 0;
								pos [3] = 0;
							}
						}
						if (pos [2] == 2) {
							entryMotionObj ++;
						}
					}
					// Each unit that exists in front and is not an escort gets a new entering
					// entry at (0,0) if it has none. Passing true builds and caches its order
					// image here, so DrawTurnOrder, which never creates images, can find it.
					for (int i = 0; i < groups_.Length; i ++) {
						for (int j = 0; j < groups_[i].units_.Length; j ++) {
							FieldUnit unit = groups_[i].units_ [j];
							if (unit == null || !(unit.IsExistFront ()) || unit.IsEscort ()) {
								continue;
							}
							int k = SearchTurnObject (unit);
							if (k == -1) {
								int[] initialPos = new int[4];
								initialPos [2] = 2;
								turnObjects_.AddElement (new object[]{initialPos, unit});
								GetUnitOrderImage (unit, true);
								entryMotionObj ++;
							}
						}
					}
					// Adjacent entries are passed to Util.ArrayChange whenever the earlier one has
					// the larger turnOrder_. This ordering by ascending turnOrder_ runs on every
					// call, so changed turn orders are picked up.
					for (int i = 0; i < turnObjects_.Size() - 1; i ++) {
						for (int j = turnObjects_.Size() - 1; j > i; j --) {
							FieldUnit unit0 = (FieldUnit) ((object[]) turnObjects_.ElementAt(j - 1)) [1];
							FieldUnit unit1 = (FieldUnit) ((object[]) turnObjects_.ElementAt(j)) [1];
							if (unit0.turnOrder_ > unit1.turnOrder_) {
								Util.ArrayChange (turnObjects_, j, j - 1);
							}
						}
					}
					// Slots are assigned in list order, starting at turnObjectHead_. Entering
					// entries snap to their slot; settled ones slide toward it a few pixels per
					// call.
					bool doneUpdate = true;
					int orderCnt = 0;
					for (int i = 0; i < turnObjects_.Size(); i ++) {
						object[] objArray = (object[]) turnObjects_.ElementAt(i);
						int[] pos = (int[]) objArray [0];
						int[] pos2 = GetTurnOrderPosition (turnObjectHead_ + orderCnt);
						if (pos [2] == 2) {
							pos [0] = pos2 [0];
							pos [1] = pos2 [1];
							if (pos [0] + TURNOBJWIDTH <= 0) {
								pos [2] = 0;
								pos [3] = 0;
							}
						} else if (pos [2] == 0) {
							// vdiff holds the x gap and hdiff the y gap. t is zero when the gap
							// lies on the slot diagonal (-8 in x for each +16 in y). For example,
							// slot 3 to slot 2 gives vdiff 8, hdiff -16 and t = 8 - 8 = 0, so the
							// entry moves 2 right and 4 up per call. Otherwise it moves only in x,
							// up to 7 per call: slot 5 to slot 4 gives t = 30 and steps of 7, 7,
							// 7, 7, 2.
							int vdiff = pos2 [0] - pos [0];
							int hdiff = pos2 [1] - pos [1];
							if (vdiff != 0 || hdiff != 0) {
								int scrollCnt = 4;
								int px = 0;
								int py = 0;
								int t = System.Convert.ToInt32((vdiff - -8 * hdiff / 16));
								if (t == 0) {
									px = AppData.ClampMax (8 / scrollCnt, JMath.Abs (vdiff)) * (vdiff > 0 ? 1 : -1);
									py = AppData.ClampMax (16 / scrollCnt, JMath.Abs (hdiff)) * (hdiff > 0 ? 1 : -1);
								} else {
									px = AppData.ClampMax (30 / scrollCnt, JMath.Abs (t)) * (t > 0 ? 1 : -1);
								}
								pos [0] += px;
								pos [1] += py;
							}
						}
						if (forcePosition && pos [2] != 1) {
							pos [2] = 0;
							pos [3] = 0;
							pos [0] = pos2 [0];
							pos [1] = pos2 [1];
						}
						if (pos [2] != 1) {
							orderCnt ++;
						}
						// doneUpdate stays true only when every entry is settled exactly on its
						// slot.
						if (pos [2] != 0 || pos [0] != pos2 [0] || pos [1] != pos2 [1]) {
							doneUpdate = false;
						}
					}
					// With the wait set to 3, the third fully settled call drops head from 1 to 0.
					// That moves every target one slot forward, so the strip slides.
					if (doneUpdate) {
						if ((-- turnObjectHeadWait_) <= 0) {
							turnObjectHead_ = 0;
						}
					}
				}
			}
		}
		
		// ターン順オブジェクトの更新中か
		public bool CheckTurnObjectUpdating ()
		{
			// Reports true while the head offset is pending, while any entry is fading, or while
			// any settled entry is off its slot. It counts slots the same way UpdateTurnObjects
			// does.
			int pos = 0;
			if (turnObjectHead_ > 0) {
				return true;
			}
			for (int i = 0; i < turnObjects_.Size(); i ++) {
				object[] objArray = (object[]) turnObjects_.ElementAt(i);
				int[] poss = (int[]) objArray [0];
				if (poss [2] != 0) {
					return true;
				}
				if (poss [2] == 2 || poss [2] == 0) {
					int[] p = GetTurnOrderPosition (turnObjectHead_ + pos);
					if (poss [0] != p [0] || poss [1] != p [1]) {
						return true;
					}
					pos ++;
				}
			}
			return false;
		}
		
		// SEARCH TURN ORDER OBJECT (FieldUnit)
		public int SearchTurnObject (FieldUnit unit)
		{
			// Matches by reference and returns the index in turnObjects_, or -1 when the unit has
			// no entry.
			for (int i = 0; i < turnObjects_.Size (); i ++) {
				object[] objArray = (object[]) turnObjects_.ElementAt(i);
				if (unit == (FieldUnit) objArray [1]) {
					return i;
				}
			}
			return -1;
		}
		
		// ターン終了
		public void TurnEnd ()
		{
			// On an empty strip the active unit, turn order and message box are also left
			// untouched.
			if (turnObjects_.Size () == 0) {
				return;
			}
			// The first settled entry (the one SCR_FOCUS gave the turn) is marked as leaving.
			for (int i = 0; i < turnObjects_.Size (); i ++) {
				object[] objArray = (object[]) turnObjects_.ElementAt(i);
				int[] pos = (int[]) objArray [0];
				if (pos [2] == 0) {
					pos [2] = 1;
					pos [3] = 0;
					break;
				}
			}
			// The active unit is cleared before UpdateTurnOrder runs; later UpdateTurnObjects
			// calls fade out and remove the marked entry.
			SetActiveUnit (null);
			UpdateTurnOrder ();
			cmdBox_.ClearMessage ();
		}
		
		// ターン順オブジェクトを描画
		private void DrawTurnOrder (Graphics g)
		{
			{
				// Entering entries fade in and leaving ones fade out over three counter steps. The
				// render mode is changed only for partly transparent entries and is reset right
				// after each one.
				for (int i = 0; i < turnObjects_.Size(); i ++) {
					object[] obj = (object[]) turnObjects_.ElementAt(i);
					int[] pos = (int[]) obj [0];
					FieldUnit unit = (FieldUnit) obj [1];
					int alpha = 255;
					if (pos [2] == 2) {
						alpha = Graph.Easing (0, 255, 3, pos [3]);
					}
					if (pos [2] == 1) {
						alpha = Graph.Easing (255, 0, 3, pos [3]);
					}
					if (alpha != 255) {
						g.SetRenderMode (1, alpha, 255 - alpha);
					}
					Image timg = GetUnitOrderImage (unit);
					if (timg != null) {
						g.DrawImage (timg, pos [0], pos[1]);
					}
					// Entries of group type 1 also get the fighter's level drawn as a number just
					// below the image.
					if (unit.GetGroupType () == 1) {
						Image numImg = AppData.GetInstance().resCom_.img [176];
						apdat_.DrawNumImage (g, 167, unit.fighter_.GetLevel (),
							pos [0] + 30, pos [1] + timg.GetHeight (), 0, 68);
					}
					if (alpha != 255) {
						g.SetRenderMode ();
					}
				}
				// A second pass draws an extra sprite beside the level number for group type 1
				// entries, after all images so it sits on top of them.
				for (int i = 0; i < turnObjects_.Size(); i ++) {
					object[] pair = (object[]) turnObjects_.ElementAt(i);
					FieldUnit unit = (FieldUnit) pair [1];
					int[] poss = (int[]) pair [0];
					if (unit.GetGroupType () != 1) {
						continue;
					}
					int alpha = 255;
					Image timg = GetUnitOrderImage (unit);
					Image numImg = AppData.GetInstance().resCom_.img [176];
					apdat_.resCom_.DrawSebAnchor (g, poss [0] + 12 - numImg.GetWidth (), poss [1] + timg.GetHeight (), 168, 0, 65);
				}
				// While the first script is SCR_FOCUS with its sixth value 0, two outlines pulse
				// around slot 0, the second trailing by three frames. pv eases from 10 to 0 over
				// five frames. With pv 10 the top edge spans x-8 to x+W+25 and the bottom x-25 to
				// x+W+8, from y-10 to y+26. The outline closes in on the slot's slanted 16-high
				// box, and nothing is drawn once pv is 0.
				if (GetFirstScriptId () == SCR_FOCUS && GetFirstScript () [5] == 0) {
					int rectFrame = GetFirstScript () [1];
					int[] pos = GetTurnOrderPosition (0);
					for (int i = 0; i < 2; i ++) {
						int pv = Graph.Easing (10, 0, 5, rectFrame);
						if (rectFrame >= 0 && pv > 0) {
							int x0 = pos [0] + 7 - pv * 2 + pv / 2;
							int y0 = pos [1] - pv;
							int x1 = pos [0] + TURNOBJWIDTH + pv * 2 + pv / 2;
							int y1 = pos [1] - pv;
							int x2 = pos [0] - pv * 2 - pv / 2;
							int y2 = pos [1] + 16 + pv;
							int x3 = pos [0] + pv * 2 + TURNOBJWIDTH - 7 - pv / 2;
							int y3 = pos [1] + 16 + pv;
							g.SetColor (255, 255, 0);
							g.DrawLine (x0, y0, x1, y1, 1);
							g.DrawLine (x1, y1, x3, y3, 1);
							g.DrawLine (x3, y3, x2, y2, 1);
							g.DrawLine (x2, y2, x0, y0, 1);
						}
						rectFrame -= 3;
					}
				}
			}
		}
		
		/**
		 * TURN ORDER POSITION
		 * 0番目が最初
		 * 下側が4個以上で設置されている分、右側がスライドする
		 * 
		 * @param order
		 * @return
		 */
		private int[] GetTurnOrderPosition (int order)
		{
			// The returned array is the shared getTurnOrderPosition_result buffer, overwritten by
			// every call, so a caller must read it before asking for another slot.
			int[] pos = getTurnOrderPosition_result;
			pos [0] = VIEW_X + 35;
			pos [1] = VIEW_Y + VIEW_H - 64;
			// The first three steps go down the diagonal, 8 left and 16 down each. From order 4
			// on, y stays put and each step shifts another 30 to the left. Example:
			// order 5 gives x = VIEW_X + 35 - 24 - 2*30.
			int a = AppData.ClampMax (order, 3);
			pos [0] -= a * 8;
			pos [1] += a * 16;
			a = AppData.ClampMin (order - 3, 0);
			pos [0] -= a * 30;
			return pos;
		}
		
		/**
		 * 被ダメージ情報を格納
		 * （敵は順次移動するのでその都度格納する必要あり）
		 * 
		 * @param unit
		 * @param type - int
		 * @param value - int
		 * @param critical - bool
		 * @param effective - int
		 */
		private void AddPassiveUnitLog (FieldUnit unit, int type, int value)
		{
			AddPassiveUnitLog (unit, type, value, false, 100);
		}
		
		private void AddPassiveUnitLog (FieldUnit unit, int type, int value, bool critical, int effective)
		{
			// A unit with no log is ignored. Each record holds type, value, critical flag (1 or
			// 0), effectiveness, and a flag set to 1 when the record produced a message.
			Vector log = GetPassiveUnitLog (unit);
			if (log == null) {
				return;
			}
			int[] v = new int[5];
			v [0] = type;
			v [1] = value;
			v [2] = critical ? 1 : 0;
			v [3] = effective;
			log.AddElement (v);
			// A message is only considered when the battle target has exactly one unit and
			// passiveLogMsg1_ is unset. Type 2 always gives the shield text. Type 0 sets the flag
			// even when effectiveness is 90 to 110 and no text shows, as with the short overload's
			// 100.
			if (battleTarget_.units_.Size () == 1 && !passiveLogMsg1_) {
				string msg = null;
				if (type == 2) {
					msg = LT ("<0>はシールドを展開");
					passiveLogMsg1_ = true;
				}
				if (type == 0) {
					if (effective == 0) {
						msg = LT ("<co=128,128,128><0>には通用しない</co>");
					} else if (effective < 90) {
						msg = LT ("<co=255,0,0><0>には効果が低い</co>");
					} else if (effective > 110) {
						msg = LT ("<co=0,0,255><0>の弱点を突いた!!</co>");
					}
					passiveLogMsg1_ = true;
				}
				if (msg != null) {
					v [4] = 1;
					cmdBox_.AddScriptMessage (StringUtil.Replace(msg, unit.GetName ()));
				}
			}
		}
		
		/**
		 * ユニットがターゲットに対して与えたダメージ総量を求める
		 * （回復は含まず）
		 * 
		 * @param unit
		 * @return int
		 */
		public int GetTotalDamage (FieldUnit unit)
		{
			Vector log = GetPassiveUnitLog (unit);
			if (log == null) {
				return 0;
			}
			int total = 0;
			// Only type 0 records count toward the total, so type 2 (shield) and other records are
			// skipped; a unit without a log totals 0.
			for (int i = 0; i < log.Size(); i ++) {
				int[] effectRecord = (int[]) log.ElementAt(i);
				if (effectRecord [0] == 0) {
					total += effectRecord [1];
				}
			}
			return total;
		}
		
		/**
		 * 被ダメージ情報を求める
		 * 
		 * @param unit
		 * @return Vector
		 */
		public Vector GetPassiveUnitLog (FieldUnit unit)
		{
			int index = -1;
			// passiveUnit_ and passiveUnitLog_ are parallel arrays: the unit's index in the first
			// selects its log in the second. Null is returned when the unit is not listed.
			for (int i = 0; i < passiveUnit_.Length; i ++) {
				if (passiveUnit_ [i] == unit) {
					index = i;
					break;
				}
			}
			if (index == -1) {
				return null;
			}
			return passiveUnitLog_ [index];
		}
		
		/**
		 * ユニットのオーダー表示用画像を求める
		 * （無ければ作る）
		 * 
		 * @param unit
		 * @return Image
		 */
		private Image GetUnitOrderImage (FieldUnit unit, bool create = false)
		{
			// Linear search of the cache by reference. Only a call with create set builds and
			// stores a missing image; otherwise null is returned.
			for (int i = 0; i < unitOrderImages_.Size(); i ++) {
				object[] obj = (object[]) unitOrderImages_.ElementAt(i);
				if (unit == (FieldUnit) obj [0]) {
					return (Image) obj [1];
				}
			}
			if (create) {
				Image timg = MakeUnitOrderImage (unit);
				unitOrderImages_.AddElement (new object[]{unit, timg});
				return timg;
			}
			return null;
		}
		
		/**
		 * ユニットのオーダー表示用画像を作る
		 * 
		 * @param unit
		 * @return Image
		 */
		private Image MakeUnitOrderImage (FieldUnit unit) {
			Fighter fighter = unit.token_;
			Image timg = null;
			// The token fighter's display fields are saved here and restored in the finally block,
			// so drawing it into the order image leaves those fields unchanged even when rendering
			// throws.
			int orgCoordType = fighter.coordType_;
			int orgFrame = fighter.frame_;
			bool orgShadow = fighter.shadow_;
			bool orgSilhouette = fighter.silhouette_;
			int orgAlpha = fighter.alpha_;
			int orgScale = fighter.scale_;
			try {
				fighter.shadow_ = false;
				fighter.scale_ = 100;
				fighter.frame_ = 0;
				fighter.silhouette_ = false;
				fighter.alpha_ = 255;
				int svFrame = 0;
				// Unit type 2 uses frame 1 and type 1 uses frame 2 of sprite set 4; any other type
				// uses frame 0. That frame's bounding rect sets the image size.
				if (unit.type_ == 2) {
					svFrame = 1;
				}
				if (unit.type_ == 1) {
					svFrame = 2;
				}
				short[] sebFrame0 = apdat_.resBattle_.seb [4].GetBoundingRect (svFrame);
				int width = sebFrame0 [2];
				int height = sebFrame0 [3];
				timg = bririlin.unity.ui.Image.CreateImage (width, height, Image.Format.ARGB32, Image.Filter.ALL);
				Offscreen.Render (timg, delegate (Graphics g, Offscreen offscreen) {
					apdat_.resBattle_.DrawSeb(g, 0, 0, 4, svFrame);
					// A fighter with both an airplane and a pilot is shown as its pilot's figure.
					// The pilot's aura fields are set to -1 while drawing and put back afterwards.
					if (fighter.airplane_ != null && fighter.pilot_ != null) {
						data.Character pilot = fighter.pilot_;
						int svAuraLevel = pilot.auraLevel_;
						int svAuraType = pilot.useAuraType_;
						int svUseAuraLevel = pilot.useAuraLevel_;
						pilot.auraLevel_ = -1;
						pilot.useAuraType_ = -1;
						pilot.useAuraLevel_ = -1;
						apdat_.DrawHuman (g, width / 2, height + 12, 2, 0, pilot);
						pilot.auraLevel_ = svAuraLevel;
						pilot.useAuraType_ = svAuraType;
						pilot.useAuraLevel_ = svUseAuraLevel;
					} else {
						fighter.SetPosition (width / 2, height / 2, 0);
						// Otherwise the fighter is centred. For airplanes, x_ is clamped by the
						// render rect according to dir_, so the sprite stays inside the image
						// width.
						if (fighter.airplane_ != null) {
							int[] rr = fighter.GetRenderRect ();
							if (fighter.dir_ == 0) {
								fighter.x_ = AppData.ClampMax (fighter.x_, width - (rr [0] + rr [2]));
							} else {
								fighter.x_ = AppData.ClampMin (fighter.x_, -rr [0]);
							}
						} else {
							fighter.coordType_ = 5;
						}
						// The Z-sort list is cleared before rendering and drawn right after, so
						// only this fighter ends up in the image.
						apdat_.ClearZSortObjects (0);
						fighter.Render (0, 0);
						apdat_.DrawZSortObjects (g, 0, false);
					}
					return true;
				});
				// Wherever sprite frame 4 is at least half opaque, the image pixel is overwritten
				// by the matching pixel of the chosen frame's sprite, so that frame covers the
				// figure there.
				int[] sebFilter = Util.ArrayCopy (apdat_.resBattle_.seb [4].GetSprite (svFrame, 0));
				int[] dot = Util.ArrayCopy (apdat_.resBattle_.seb [4].GetSprite (4, 0));
				for (int j = 0; j < dot [5]; j ++) {
					for (int i = 0; i < dot [4]; i ++) {
						UnityEngine.Color c = apdat_.resBattle_.img [dot [1]].GetPixel (dot [2] + i, dot [3] + j);
						if (c.a < 0.5f) {
							continue;
						}
						c = apdat_.resBattle_.img [sebFilter [1]].GetPixelBilinear (System.Convert.ToSingle(sebFilter [2] + i), System.Convert.ToSingle(sebFilter [3] + j));
						timg.SetPixel (i, j, c);
					}
				}
			} catch(Exception e) {
				Log.Info(e);
			} finally {
				fighter.shadow_ = orgShadow;
				fighter.coordType_ = orgCoordType;
				fighter.frame_ = orgFrame;
				fighter.silhouette_ = orgSilhouette;
				fighter.alpha_ = orgAlpha;
				fighter.scale_ = orgScale;
			}
			return timg;
		}
		
		/**
		 * アクティブユニットの切り替え
		 * 
		 * @param unit - FieldUnit
		 */
		private void SetActiveUnit (FieldUnit unit) {
			// A new active unit is readied, gets vapour settings when it has an airplane, and has
			// activeGauge_ reset to 0. Passing null skips these steps but still clears vapour and
			// the active unit.
			if (unit != null) {
				unit.Ready ();
				if (unit.fighter_.airplane_ != null) {
					unit.fighter_.SetVapour (unit.fighter_.airplane_.GetData ().Check (4));
					unit.fighter_.InitVapour ();
				}
				unit.activeGauge_ = 0;
			}
			activeUnit_ = unit;
			Viewport viewport = commandView_ [0];
			apdat_.ClearVapour ();
			// An active unit of group type 0 has its fighter reset to a fixed pose: scale 100, no
			// shadow, base rotation, direction 0, position (0, 0, 3000) and zero speed.
			if (activeUnit_ != null && activeUnit_.GetGroupType () == 0) {
				Fighter fighter = unit.fighter_;
				fighter.scale_ = 100;
				fighter.shadow_ = false;
				fighter.rotate_ = fighter.GetBaseRotate();
				fighter.SetDirection (0);
				fighter.SetPosition (0, 0, 3000);
				fighter.vx_ = 0;
				fighter.vy_ = 0;
				fighter.vh_ = 0;
				fighter.speed_ = 0;
			}
		}
		
		// スキルの発動（必要ならコマンド代表を発動）
		public void ExecuteSkill (FieldUnit from, SkillData skill, Parts parts, BattleTarget target,
			int skillLevel, ItemData item) {
			// Steps are queued as script, not run here. The aura part is added only when the skill
			// uses aura and the pilot's auraLevel_ is not -1; that level is then passed to every
			// skill step.
			AddScriptCommandBox (4, -1, -1);
			int auraLevel = -1;
			data.Character fromCh = null;
			if (from != null) {
				fromCh = from.fighter_.pilot_;
			}
			if (skill.IsUseAura () && fromCh != null && fromCh.auraLevel_ != -1) {
				AddScriptMessage (LT ("<co=0,0,255>オーラ発動!!</co>"));
				AddScriptUseAura (from);
				AddScriptWait (5);
				auraLevel = fromCh.auraLevel_;
			}
			// The first skill step is queued with the true flag and no target. With no targets,
			// one more untargeted step follows. Otherwise each target gets its own parallel script
			// delayed 4 frames per index, so three targets start at 0, 4 and 8.
			AddScriptSkill (from, skill, parts, null, false, true, skillLevel, auraLevel, item);
			if (target.units_.Size () == 0) {
				AddScriptSkill (from, skill, parts, null, false, false, skillLevel, auraLevel, item);
			} else {
				Vector parr = BeginParallelScript ();
				for (int i = 0; i < target.units_.Size (); i ++) {
					FieldUnit to = (FieldUnit) target.units_.ElementAt (i);
					PushParallelScript ();
					AddScriptWait (i * 4);
					AddScriptSkill (from, skill, parts, to, false, false, skillLevel, auraLevel, target.units_.Size () > 1, item);
				}
				EndParallelScript ();
			}
		}
		
		// get effect position
		public int[] GetEffectPosition (FieldUnit unit)
		{
			return GetEffectPosition (unit, false);
		}
		public int[] GetEffectPosition (FieldUnit unit, bool statusBox)
		{
			// Results are x, y, height and depth in the shared getEffectPosition_result buffer. It
			// is zeroed first, so a null unit gets all zeros, and a later call overwrites an
			// earlier result.
			int[] pos = getEffectPosition_result;
			Util.ArrayInit (pos, 0);
			if (unit == null) {
				return pos;
			}
			bool isEnemy = unit.GetGroupType () == 1;
			// In state 5, x is the centre of the fighter's domain rect. Height is lifted to the
			// rect's middle for flying fighters, or by half its top offset otherwise.
			if (state_ == 5) {
				Fighter fighter = unit.fighter_;
				int[] domainRect = fighter.GetDomainRect ();
				pos [0] = (int)fighter.x_ + domainRect [0] + domainRect [2] / 2;
				pos [1] = (int)fighter.y_;
				pos [2] = (int)fighter.h_;
				if (fighter.IsFlying ()) {
					pos [2] -= domainRect [1] + domainRect [3] / 2;
				} else {
					pos [2] -= domainRect [1] / 2;
				}
				pos [3] = fighter.GetFrontDepth ();
			} else {
				int[] bmrect = unit.battleMapRect_;
				int[] bmpos = GetBattleMapUnitPosition (unit);
				// Group type 1 uses its battle map position plus the centre of battleMapRect_. The
				// active unit uses its battle map position as is, unless statusBox is set. Any
				// other unit points at the centre of its status box, with depth 200000.
				if (isEnemy) {
					pos [0] += bmpos [0] + bmrect [0] + bmrect [2] / 2;
					pos [1] += bmpos [1];
					if (unit.fighter_.IsFlying ()) {
						pos [2] += bmpos [2] - (bmrect [1] + bmrect [3] / 2);
					} else {
						pos [2] += bmpos [2] - bmrect [1] / 2;
					}
					pos [3] = bmpos [3];
				} else if (activeUnit_ == unit && !statusBox) {
					pos [0] += bmpos [0];
					pos [1] += bmpos [1];
					pos [2] += bmpos [2];
					pos [3] = bmpos [3];
				} else {
					StatusBox sbox = unit.GetStatusBox ();
					pos [0] += sbox.x_ + sbox.GetWidth () / 2;
					pos [1] += sbox.GetHeight () / 2;
					pos [2] += 0;
					pos [3] = 200000;
				}
			}
			return pos;
		}
		
		// get effect view
		public Viewport GetEffectView (FieldUnit unit)
		{
			return GetEffectView (unit, false);
		}
		public Viewport GetEffectView (FieldUnit unit, bool statusBox)
		{
			// Branches match GetEffectPosition: state 5 uses the fighter's viewport, group type 1
			// uses commandView_[1], the active unit gets null unless statusBox is set, and others
			// use commandView_[2].
			bool isEnemy = unit.GetGroupType () == 1;
			if (state_ == 5) {
				return unit.fighter_.GetViewport ();
			}
			if (isEnemy) {
				return commandView_ [1];
			}
			if (activeUnit_ == unit && !statusBox) {
				return null;
			}
			return commandView_ [2];
		}
		
		// get render fighter
		public Fighter GetRenderFighter (FieldUnit unit)
		{
			if (unit == null) {
				return null;
			}
			// Outside state 5, group type 1 units are drawn through token_ rather than fighter_.
			if (state_ == 5) {
				return unit.fighter_;
			}
			if (unit.GetGroupType () == 1) {
				return unit.token_;
			} else {
				return unit.fighter_;
			}
		}
		
		// get render view
		public Viewport GetRenderView (FieldUnit unit)
		{
			// Outside state 5, only group type 1 units have a view; the active unit passes
			// CheckRenderUnit but gets null here.
			if (!(CheckRenderUnit (unit))) {
				return null;
			}
			if (state_ == 5) {
				return unit.fighter_.GetViewport ();
			} else if (unit.GetGroupType () == 1) {
				return commandView_ [1];
			} else {
				return null;
			}
		}
		
		// check render unit
		public bool CheckRenderUnit (FieldUnit unit)
		{
			if (unit == null) {
				return false;
			}
			// In state 5 a unit is drawn only if its fighter's viewport lists it. Otherwise only
			// group type 1 units and the active unit are drawn.
			if (state_ == 5) {
				Viewport viewport = unit.fighter_.GetViewport ();
				if (viewport != null && viewport.units_.Contains(unit)) {
					return true;
				}
			} else {
				if (unit.GetGroupType () == 1) {
					return true;
				}
				if (unit == activeUnit_) {
					return true;
				}
			}
			return false;
		}
		
		/**
		 * 戦闘アクション行動　待機
		 */
		public void UnitActionIdle ()
		{
			UnitActionIdle (null);
		}
		
		public void UnitActionIdle (string msg)
		{
			// Requires activeUnit_. A null msg picks a default text by whether the unit has an
			// airplane and waits 15 frames. A given msg waits with AddScriptMessageWait's own
			// default.
			ChangeState (4);
			cmdBox_.SetMode (4);
			string msgstr = msg;
			Airplane airplane = activeUnit_.fighter_.airplane_;
			if (msgstr == null) {
				msgstr = airplane != null ? LT ("<0>は待機") : LT ("<0>は身構えている");
			}
			AddScriptMessage (LT (msgstr, activeUnit_.GetNameP()), 32);
			if (msg == null) {
				AddScriptMessageWait (15);
			} else {
				AddScriptMessageWait ();
			}
		}
		
		/**
		 * UNIT ACTION - PARALYSIS
		 */
		public void UnitActionParalysis ()
		{
			int paralysisType = activeUnit_.fighter_.GetParalysisEnchant ();
			AddScriptCommandBox (4, -1, -1);
			// LT receives the unit name and the paralysis skill name joined by a tab, filling the
			// <0> and <1> markers. The enchant value indexes skillData_.
			AddScriptMessage (LT ("<0>は<co=255,0,0><1></co>で動けない!!", activeUnit_.GetName() + "\t" + apdat_.skillData_ [paralysisType].name_), 32);
			AddScriptSe (36);
			AddScriptEffect (activeUnit_, 0, 0, 0, 348, 34, 0);
			AddScriptWait (15);
			ChangeState (4);
		}
		
		public void UnitActionEscape ()
		{
			UnitActionEscape (null);
		}
		
		public void UnitActionEscape (string msg)
		{
			if (msg == null) {
				if (activeUnit_.fighter_.airplane_ != null) {
					msg = LT ("<0>が離脱しました");
				} else {
					msg = LT ("<0>が逃げ出した!!");
				}
			}
			cmdBox_.SetMode (4);
			AddScriptMessage (LT (msg, activeUnit_.GetNameP()), 32);
			// The leave and turn-end steps are queued in that order, before the final 20-frame
			// message wait.
			AddScriptLeave ();
			AddScriptTurnEnd ();
			AddScriptMessageWait (20);
		}
		
		/**
		 * ユニットにポテンシャルのエフェクトを配置するイベント
		 * ターゲットが死んだ時には呼ばれない事に注意
		 * 
		 * @param unit
		 * @param skills
		 * @param impactPoint
		 */
		public void OnPutPotence (FieldUnit unit, Vector skills, int[] impactPoint)
		{
			// Exits while stopOnPutPotence_ is set, for a null or absent unit, and for units that
			// CheckRenderUnit would not draw.
			if (stopOnPutPotence_) {
				return;
			}
			if (unit == null || !(unit.IsExistFront ())) {
				return;
			}
			if (!(CheckRenderUnit (unit))) {
				return;
			}
			Fighter fighter = GetRenderFighter (unit);
			Viewport view = GetRenderView (unit);
			for (int i = 0; i < skills.Size (); i ++) {
				SkillData skill = (SkillData) skills.ElementAt (i);
				// Text is queued only in state 5: an activation line when skill check 4 holds,
				// then one line per textEnchantPotence_ entry. Each line is given the fighter name
				// and skill name as tab-joined arguments.
				if (state_ == 5) {
					if (skill.Check (4)) {
						cmdBox_.AddScriptMessage (LT ("<0>の<co=0,112,192><1></co>が発動", fighter.GetNameP() + "\t" + skill.name_));
					}
					for (int j = 0; j < skill.textEnchantPotence_.Length; j ++) {
						cmdBox_.AddScriptMessage (LT (skill.textEnchantPotence_ [j], fighter.GetNameP() + "\t" + skill.name_));
					}
				}
				if (skill.enchantSeApply_ != -1) {
					apdat_.PlaySe (skill.enchantSeApply_);
				}
				if (skill.enchantStatusBoxApply_ != -1) {
					StatusBox statusBox = unit.GetStatusBox ();
					if (statusBox != null) {
						statusBox.Effect (skill.enchantStatusBoxApply_, null);
					}
				}
				// The effect sits at the unit's effect position, unless an impact point is given
				// and check 8 holds. In that case the impact point's first three values replace x,
				// y and height, while depth is kept. The skill is attached as the effect's arg_.
				if (skill.enchantEffectApply_ != -1) {
					int[] pos = GetEffectPosition (fighter.unit_);
					if (impactPoint != null && skill.Check (8)) {
						JSystem.Arraycopy (impactPoint, 0, pos, 0, 3);
					}
					int scrMode = state_ == 5 ? 0 : 4;
					Effect effect = apdat_.AddEffectObject (GetEffectView (unit), fighter, 
						skill.enchantEffectApply_, pos [0], pos [1], pos [2], pos [3], 
						scrMode);
					effect.arg_ = skill;
				}
			}
		}
		
		/**
		 * エフェクトイベント
		 * 
		 * @param evt - Effect.Event
		 * @return boolean
		 */
		public bool OnEffectEvent (Effect.Event evt) {
			// Event 2 sets a silhouette and is the only event that returns true. Colour comes from
			// args 0 to 2, and frame from arg 3 unless it is missing or -1 (default 2). The
			// palette comes from arg 4 on (default {255}); cross is set when it has two or more
			// values or its one value is not 255. For example, args {255,0,0,-1} give frame 2,
			// palette {255} and no cross.
			FieldUnit unit = evt.fighter_ == null ? null : evt.fighter_.unit_;
			if (evt.id_ == 2) {
				if (!CheckRenderUnit (unit)) {
					return false;
				}
				Fighter fighter = GetRenderFighter (unit);
				int frame = 2;
				int[] argPal = new int[]{255};
				bool cross = false;
				if (3 < evt.arg_.Length && evt.arg_ [3] != -1) {
					frame = evt.arg_ [3];
				}
				if (4 < evt.arg_.Length) {
					argPal = new int[evt.arg_.Length - 4];
					JSystem.Arraycopy (evt.arg_, 4, argPal, 0, argPal.Length);
				}
				if (argPal.Length >= 2 || argPal [0] != 255) {
					cross = true;
				}
				fighter.SetSilhouette (Graphics.GetColorOfRGB (evt.arg_ [0], evt.arg_ [1], evt.arg_ [2]), frame, argPal, cross);
				return true;
			} else if (evt.id_ == 3) {
				// Event 3 shocks the status box even when the unit is not drawn, then shakes the
				// fighter if it is; event 4 plays reaction arg 0.
				StatusBox statusBox = unit.GetStatusBox ();
				if (statusBox != null) {
					statusBox.Shock ();
				}
				if (!CheckRenderUnit (unit)) {
					return false;
				}
				Fighter fighter = GetRenderFighter (unit);
				fighter.Shake ();
			} else if (evt.id_ == 4) {
				if (!CheckRenderUnit (unit)) {
					return false;
				}
				Fighter fighter = GetRenderFighter (unit);
				fighter.Reaction (evt.arg_ [0]);
			}
			return false;
		}
		
		// get battle map unit position
		public int[] GetBattleMapUnitPosition (FieldUnit unit)
		{
			// Uses the shared getBattleMapUnitPosition_result buffer and returns null for units
			// CheckRenderUnit rejects. Results are x, y, height and depth.
			int[] pos = getBattleMapUnitPosition_result;
			Util.ArrayInit (pos, 0);
			if (unit == null || !(CheckRenderUnit (unit))) {
				return null;
			}
			if (unit.GetGroupType () == 1) {
				int index = unit.index_;
				int[] p = unitCells_ [index];
				Fighter fighter = GetRenderFighter (unit);
				Fighter origina = unit.fighter_;
				int x = p [0];
				int y = p [1];
				// h and v start from the cell's bottom centre, shifted by how far the game size
				// exceeds 240. Flying fighters outside area 2 get height 20.
				int h = p [0] + CELL_W / 2 + (view_.GetGameWidth () - 240);
				int v = p [1] + CELL_H + (view_.GetGameHeight () - 240);
				int z = fighter.GetArea () != 2 && fighter.IsFlying () ? 20 : 0;
				// During state 1 entry, each index starts 3 frames after the previous one and
				// slides in from 220 to the right, resting 300 to the right before its start. For
				// example, index 2 at frame_ 4 has frame -2. With scrolling, it first eases to 8
				// left of its cell over 18 frames, then back over 8.
				if (state_ == 1 && startMoveUnit_ && fighter.GetBattleMoveSpeedRevise () > 0) {
					int initx = h + 220;
					int frame = frame_ - index * 3;
					if (commandView_ [1].scrollSpeed_ == 0) {
						if (frame < 0) {
							h += 300;
						} else {
							h = Graph.Easing (initx, h, 25, frame, 80);
						}
					} else {
						if (frame < 0) {
							h += 300;
						} else if (frame < 18) {
							h = Graph.Easing (initx, h - 8, 18, frame, 80);
						} else {
							h = Graph.Easing (h - 8, h, 8, frame - 19);
						}
					}
				}
				// In state 7, a unit listed in reinforseMoveUnits_ uses that entry's frame for the
				// same slide and stays invisible while the frame is negative.
				if (state_ == 7) {
					for (int i = 0; i < reinforseMoveUnits_.Size(); i ++) {
						int[] rmu = (int[]) reinforseMoveUnits_.ElementAt(i);
						if (rmu [0] != index) {
							continue;
						}
						int initx = h + 220;
						int frame = rmu [1];
						if (frame < 0) {
							fighter.alpha_ = 0;
						} else {
							if (commandView_ [1].scrollSpeed_ == 0) {
								if (frame < 0) {
									h += 300;
								} else {
									h = Graph.Easing (initx, h - 8, 25, frame, 80);
								}
							} else {
								if (frame < 0) {
									h += 300;
								} else if (frame < 18) {
									h = Graph.Easing (initx, h - 8, 18, frame, 80);
								} else {
									h = Graph.Easing (h - 8, h, 8, frame - 19);
								}
							}
						}
						break;
					}
				}
				// While the active unit's SCR_LEAVE script runs, from script frame 3 on the unit
				// moves 10 right per frame and eases up to 10 down.
				if (activeUnit_ == unit && GetFirstScriptId () == SCR_LEAVE) {
					int[] sp = GetFirstScript ();
					if (sp [1] >= 3) {
						h += (sp [1] - 3) * 10;
						v += Graph.Easing (0, 10, 5, sp [1] - 3, 30);
					}
				}
				// A crashing fighter with crash effect 1 loses height by (crashFrame_ - 5) / 1.5
				// once that value is non-negative.
				if (origina.state_ == 2 && origina.crashEffect_ == 1) {
					int frame = origina.crashFrame_ - 5;
					if (frame >= 0) {
						z = (int) (z - frame / 1.5f);
					}
				}
				// In area 2, v is taken instead from the cell's middle and the render rect's
				// vertical centre.
				if (fighter.GetArea () == 2) {
					int[] renderRect = fighter.GetRenderRect ();
					v = y + CELL_H / 2 - renderRect [1] - renderRect [3] / 2 + (view_.GetGameHeight () - 240);
				}
				pos [0] = h;
				pos [1] = v;
				pos [2] = z;
				pos [3] = fighter.GetFrontDepth ();
			} else {
				// Other groups use their fighter's coordinates and depth directly.
				Fighter fighter = GetRenderFighter (unit);
				pos [0] = (int) fighter.x_;
				pos [1] = (int) fighter.y_;
				pos [2] = (int) fighter.h_;
				pos [3] = fighter.GetFrontDepth ();
			}
			return pos;
		}
	}
}
