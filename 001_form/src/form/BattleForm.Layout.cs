/*
 * Holds the battle screen's layout values and the helpers that derive token positions and scales
 * from them, along with touch routing to the command box, photo-mode setup and boss reinforcement.
 * The layout statics are mutable: ResetViewSize recomputes some of them from the game view size.
 * UpdateScreenSize then shifts turn markers, defender tokens, viewports and cameras by the size
 * change since the last call. The result buffers are static arrays shared by every call, so a
 * returned array is overwritten by the next call to the same getter.
 */
using System;
using System.Collections.Generic;
using java.lang;
using java.util;
using game;
using game.field;
using main;
using data;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.surface;

namespace form
{
	public partial class BattleForm:MyFormBase
	{
		public static int VIEW_X = 0;
		public static int VIEW_Y = CMDBOX_HEIGHT - 6;
		public static int VIEW_W = 240;
		/// <summary>
		/// VIEW_H is computed from VIEW_Y, so it must stay declared after it.
		/// </summary>
		public static int VIEW_H = 180 - VIEW_Y;
		
		public static int BORDERLEFT_WIDTH = 105;
		public static int BORDERRIGHT_WIDTH = 210;
		
		public static int FRIENDVIEW_LEFT = VIEW_X;
		/// <summary>
		/// ResetViewSize recomputes this with the same formula after BORDERLEFT_WIDTH changes;
		/// initially 0 + 105 - 30 = 75.
		/// </summary>
		public static int FRIENDVIEW_RIGHT = VIEW_X + BORDERLEFT_WIDTH - (30);
		
		public static int PLURALSKYCAMERA_ALTITUDE_OFFSET = 40;
		public static int PLURALGROUNDCAMERA_ALTITUDE_OFFSET = -50;
		
		/// <summary>
		/// The cell sizes are computed once from the initial values (135 / 2 = 67 with integer
		/// division) and are not touched by ResetViewSize.
		/// </summary>
		public static int CELL_W = (240 - BORDERLEFT_WIDTH) / 2;
		public static int CELL_H = VIEW_H / 2;
		public static int CELL_OFFSET = -20;
		
		static readonly int[][] SKYVIEWUNIT_POS = new int[][] {
			new int[] {-70, 0},
			new int[] {30, -35},
			new int[] {80, 80},
			new int[] {-10, 60},
		};
		
		/// <summary>
		/// Reused output buffers; callers that keep a result must copy it before calling the same
		/// getter again.
		/// </summary>
		static int[] getViewScreen_result = new int[4];
		static int[] getTurnOrderPosition_result = new int[2];
		
		static int[] getEffectPosition_result = new int[4];
		static int[] getBattleMapUnitPosition_result = new int[4];
		static int[] getBattleMapUnitOffset_result = new int[2];
		
		/// <summary>
		/// Returns zeros unless unit is the same object as activeUnit_. The x value centres the
		/// token's render rect in the friend view, and the y value places the rect's bottom edge
		/// relative to the view's vertical middle plus 3000.
		/// </summary>
		public int[] GetBattleMapUnitOffset (game.field.FieldUnit unit)
		{
			int[] result = getBattleMapUnitOffset_result;
			result [0] = 0;
			result [1] = 0;
			if (unit == null || (object)unit != (object)activeUnit_) {
				return result;
			}
			Fighter token = GetRenderFighter (unit);
			int viewLeft = FRIENDVIEW_LEFT;
			int viewRight = FRIENDVIEW_RIGHT;
			int[] rect = token.GetRenderRect ();
			// Example with the initial layout and rect {-20, -60, 40, 60}: 0 + 37 + 20 - 20 = 37.
			// The cap 75 + 20 - 40 = 55 keeps the right edge inside FRIENDVIEW_RIGHT, so the
			// result stays 37.
			result [0] = viewLeft + (viewRight - viewLeft) / 2 - rect [0] - rect [2] / 2;
			result [0] = AppData.ClampMax (result [0],
			                              viewRight - rect [0] - rect [2]);
			// bottom
			result [1] = 3000 + VIEW_Y + VIEW_H / 2 - 5 - rect [1] - rect [3];
			return result;
		}

		/// <summary>
		/// Scans every group slot, skipping empty ones, and reports true as soon as any fighter is
		/// in STATE_CRASH.
		/// </summary>
		public bool CheckCrashUnit ()
		{
			for (int i = 0;i < groups_.Length;i ++) {
				for (int j = 0;j < groups_[i].units_.Length;j ++) {
					FieldUnit unit = groups_ [i].units_ [j];
					if (unit == null) {
						continue;
					}
					Fighter fighter = unit.fighter_;
					if (fighter.state_ == Fighter.STATE_CRASH) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Fits a new enemy token into one battle-map cell. The target width is a quarter of the
		/// cell plus half the token's width, capped at CELL_W - 2. The scale is that width as a
		/// percentage of the token width, clamped to 5..100. If the scaled height still exceeds
		/// CELL_H, the scale is reduced further but never raised.
		/// </summary>
		public void InitNewEnemyUnitToken (game.field.FieldUnit unit)
		{
			Fighter token = unit.token_;
			if (unit.fighter_.GetArea () == Field.AREA_LOWAIR) {
				token.shadow_ = false;
			}
			token.SetPosition (0, 0, 0);
			token.SetDirection (Fighter.DIR_RIGHT);
			token.scale_ = 100;
			int[] rect = token.GetRenderRect (100);
			// Example: CELL_W 67, rect width 80 gives 16 + 40 = 56, under the cap of 65, so the
			// scale is 5600 / 80 = 70.
			int renderSideCellX = BattleForm.CELL_W * 25 / 100 + rect [2] / 2;
			renderSideCellX = AppData.ClampMax (renderSideCellX,
			                                    BattleForm.CELL_W - 2);
			int scale = AppData.Clamp (renderSideCellX * 100 / rect [2], 5, 100);
			int renderBottomCellY = -rect [1] * scale / 100;
			// Continuing the example with rect[1] = -120: the scaled height is 84. If CELL_H were
			// 60, the new scale would be 6000 / 84 = 71, times 70 / 100 = 49.
			if (renderBottomCellY > BattleForm.CELL_H) {
				scale = AppData.Clamp (BattleForm.CELL_H * 100 /
				                    renderBottomCellY * scale / 100,
				                    5, scale);
			}
			token.scale_ = unit.battleTokenScale_ = scale;
			// Copies the domain rect only after the final scale is set, so battleMapRect_ matches
			// the scaled token.
			JSystem.Arraycopy (token.GetDomainRect (), 0, unit.battleMapRect_, 0, 4);
		}
		
		/// <summary>
		/// A notice always disables the box. In parallel mode the box is enabled only with no
		/// pending script, in the command state and with no battle result; in every other mode it
		/// is enabled.
		/// </summary>
		bool IsCmdBoxEnable ()
		{
			if (noticeText_ != null) {
				return false;
			}
			if (cmdBox_ != null && cmdBox_.mode_ == CommandBox.MODE_PARALLEL) {
				return (script_ == null || script_.Size () == 0) &&
					state_ == STATE_COMMAND && battleResult_ == BATTLERESULT_NONE;
			}
			return true;
		}
		
		/// <summary>
		/// A combo level n yields 5n points (5 + (n - 1) * 5), and level 0 or below yields 0. The
		/// active unit's group then scales it as a percentage; for example, level 3 at 120 gives 15
		/// * 120 / 100 = 18.
		/// </summary>
		public int GetCardAuraGaugeUp (Card card)
		{
			if (card == null) {
				return 0;
			}
			int[] level = apdat_.GetCardComboLevel (card.type_, card.value_);
			if (level [0] == 0) {
				return 0;
			}
			int point = 0;
			if (level [0] >= 1) {
				point = 5 + (level [0] - 1) * 5;
			}
			if (activeUnit_ != null) {
				point = point * activeUnit_.group_.GetAuraSpeedPercent () / 100;
			}
			return point;
		}
		
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}
		
		/// <summary>
		/// Returns false only when the active, visible command box rejects the event; otherwise the
		/// event counts as handled.
		/// </summary>
		public override bool OnTouchEvent (TouchEvent e)
		{
			if (cmdBox_.IsActive () &&
				cmdBox_.IsVisible () && !cmdBox_.OnTouchEvent (e)) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// The command box answers first, and int.MinValue from it means "not handled". The type is
		/// then reduced to its upper 16 bits. The 0x30000 category answers 0 here, and other
		/// categories go to the base form.
		/// </summary>
		public override int GetTouchValue (int type, int index)
		{
			if (cmdBox_.IsActive () && cmdBox_.IsVisible ()) {
				int value = cmdBox_.GetTouchValue (type, index);
				if (value != int.MinValue) {
					return value;
				}
			}
			type = (int) (type & 0xffff0000L);
			switch (type) {
			case 0x30000:
				return 0;
			default:
				break;
			}
			return base.GetTouchValue (type, index);
		}
		
		/// <summary>
		/// Mirrors GetTouchValue: values the command box accepts stop here, the 0x30000 category is
		/// ignored, and the rest go to the base form.
		/// </summary>
		public override void SetTouchValue (int type, int value)
		{
			if (cmdBox_.IsActive () && cmdBox_.IsVisible ()) {
				bool ok = cmdBox_.SetTouchValue (type, value);
				if (ok) {
					return;
				}
			}
			type = (int) (type & 0xffff0000L);
			switch (type) {
			case 0x30000:
				break;
			default:
				base.SetTouchValue (type, value);
				break;
			}
		}

		void ResetViewSize ()
		{
			VIEW_W = view_.GetGameWidth () - VIEW_X;
			VIEW_H = view_.GetGameHeight () - CMDBOX_HEIGHT - VIEW_Y;
			// The left border scales with view height but never drops below 140. For example,
			// VIEW_H 272 gives 184 + 9 = 193.
			BORDERLEFT_WIDTH = (int) (VIEW_H * 92 / 136f) + 10 - 1;
			if (BORDERLEFT_WIDTH < 140) {
				BORDERLEFT_WIDTH = 140;
			}
			BORDERRIGHT_WIDTH = VIEW_W - 30;
			FRIENDVIEW_RIGHT = VIEW_X + BORDERLEFT_WIDTH - (30);
		}
		
		/// <summary>
		/// Does nothing before the first state is set or when the size is unchanged. Deltas are
		/// measured against the size last applied, which is stored only at the end.
		/// </summary>
		public void UpdateScreenSize ()
		{
			if (state_ == 0) {
				return;
			}
			int diffX = view_.GetGameWidth () - lastGameWidth_;
			int diffY = view_.GetGameHeight () - lastGameHeight_;
			if (diffX == 0 && diffY == 0) {
				return;
			}
			ResetViewSize ();

			for (int i = 0;i < turnObjects_.Size ();i ++) {
				object[] data = (object[])turnObjects_.ElementAt (i);
				int[] arr = (int[])data [TURN_POSITION];
				FieldUnit unit = (FieldUnit)data [TURN_UNIT];
				// Turn-order markers move by the full size change on both axes.
				arr [0] += diffX;
				arr [1] += diffY;
			}
			
			FieldGroup fg = groups_ [FieldGroup.GROUP_DEFENDER];
			for (int i = 0;i < fg.unitList_.Size ();i ++) {
				FieldUnit unit = (FieldUnit)fg.unitList_.ElementAt (i);
				// Defender tokens move by the full width change but only half the height change
				// (integer division), keeping their height.
				unit.token_.SetPosition (unit.token_.x_ + diffX, unit.token_.y_ + diffY / 2,
				                        unit.token_.h_);
			}
			for (int i = 0;i < 2;i ++) {
				if (i == 0) {
					// Viewport 0 spans the whole battle view, and viewport 1 is a strip
					// BORDERRIGHT_WIDTH wide aligned to its right edge.
					commandView_ [i].SetViewportRect (VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
				} else {
					commandView_ [i].SetViewportRect (VIEW_X + VIEW_W - BORDERRIGHT_WIDTH,
					                                  VIEW_Y,
					                                  BORDERRIGHT_WIDTH, VIEW_H);
				}
			}
			commandView_ [COMMANDVIEW_FOREST].SetViewportRect (0, 0, view_.GetGameWidth (),
			                                        view_.GetGameHeight ());
			for (int i = 0;i < 2;i ++) {
				Viewport vp = commandView_ [i];
				// Raises or lowers the third camera coordinate of both views by the same half
				// height change applied to the defender tokens.
				vp.SetCamera (vp.camera_ [0], vp.camera_ [1], vp.camera_ [2] + diffY / 2);
			}
			lastGameWidth_ = view_.GetGameWidth ();
			lastGameHeight_ = view_.GetGameHeight ();
		}
		
		/// <summary>
		/// Timing for one unit's passive action. GetTotalLength covers begin wait, length and end
		/// wait, and does not include cycleLength_.
		/// </summary>
		public class PassiveAction {
			public PassiveActionGroup group_;
			public FieldUnit unit_;
			public int beginWait_;
			public int length_;
			public int endWait_;
			public int cycleLength_;
			public PassiveAction (PassiveActionGroup group, FieldUnit unit)
			{
				group_ = group;
				unit_ = unit;
			}
			public int GetTotalLength() { return beginWait_ + length_+ endWait_; }
		}
		
		public class PassiveActionGroup {
			public const int ACTION_MANEUVER = 0;
			public const int ACTION_PARALLEL = 1;
			public const int ACTION_PARALLEL2 = 2;
			public const int ACTION_ADVANCE = 3;
			public const int ACTION_ADVANCE_LONG = 4;
			public const int ACTION_STANDHILL = 5;
			public int area_;
			public int action_;
			public FieldUnit[] units_;
			public Vector actions_ = new Vector ();
			public Vector bullets_ = new Vector ();
			
			/// <summary>
			/// Six entries; the first three are all ACTION_MANEUVER.
			/// </summary>
			public static readonly int[] ACTIONPRIORITY = new int[] {
				ACTION_MANEUVER, ACTION_MANEUVER, ACTION_MANEUVER,
				ACTION_PARALLEL, ACTION_PARALLEL2, ACTION_ADVANCE
			};
		}
		
		/// <summary>
		/// Eleven rows of two values each; rows written as new int[2] are zero pairs.
		/// </summary>
		static readonly int[][] softLabels_ = {
			new int[2], new int[2], new int[2],
			new int[] {37, 29},
			new int[2], new int[2], new int[2], new int[2],
			new int[] {0, 39}, new int[2],
			new int[2]	// STATE_MOVE: no labels while the enemies come in
		};

		/// <summary>
		/// Sets the photo mode and restarts its frame counter, then prepares the state the chosen
		/// mode needs.
		/// </summary>
		void SetPhotoMode(int photoMode)
		{
			photoMode_ = photoMode;
			photoFrame_ = 0;
			CreatureData cd = photoUnit_.fighter_.creature_;
			if (photoMode == game.FaceView.PHOTOMODE_SULF) {
				int hp = photoUnit_.fighter_.GetStatus (Fighter.STATUS_HP);
				int hpMax = photoUnit_.fighter_.GetStatusLimit (Fighter.STATUS_HP) [1];
				int hpPoint = hp * 100 / hpMax;
				int length = 40;
				int jud = 0;
				// jud is 2 below 3% HP, 1 below 20% and 0 otherwise, and shifts the gauge frames
				// upward.
				if (hpPoint < 3) {
					jud = 2;
				} else if (hpPoint < (20)) {
					jud = 1;
				}
				List<int[]> fm = new List<int[]> ();
				if (cfg.MyConfig.LTCHECK) {
					fm.Add (new int[] {0, 3});
					fm.Add (new int[] {1, 3});
					fm.Add (new int[] {2, 3});
					fm.Add (new int[] {3, 3});
					fm.Add (new int[] {4, 3});
					fm.Add (new int[] {3, 3});
					fm.Add (new int[] {2, 3});
					fm.Add (new int[] {1, 3});
					fm.Add (new int[] {0, 3});
				} else {
					// Builds the sequence outward from the middle: frames f0 x4, f1, f2, f1, f0
					// x2, where f = min(jud + i, 3) + 1. With jud 0 this is 1,1,1,1,2,3,2,1,1,
					// nine cells.
					for (int i = 2; i >= 0; i--) {
						// 0 - 2 => 1 - 4
						int frame = AppData.ClampMax (jud + i, 3) + 1;
						if (i == 2) {
							fm.Add (new int[] {frame, 1});
						}
						if (i == 1) {
							fm.Insert (0, new int[] {frame, 1});
							fm.Add (new int[] {frame, 1});
						}
						if (i == 0) {
							fm.Insert (0, new int[] {frame, 4});
							fm.Add (new int[] {frame, 2});
						}
					}
				}
				int written = 0;
				for (int i = 0; i < fm.Count; i++) {
					written += fm [i] [1];
				}
				// The pattern is written so that its end sits 5 cells before the gauge end. Nine
				// cells give a start index of 40 - 9 - 5 = 26, filling 26..34, with every other
				// cell left 0.
				int real = length - written - 5;
				photoTargetGauge_ = new int[length];
				for (int i = 0; i < fm.Count; i++) {
					int[] t = fm [i];
					for (int j = 0; j < t [1]; j++) {
						photoTargetGauge_ [real] = t [0];
						real++;
					}
				}
				photoTarget_ = 0;
				photoTargetBeginTime_ = JSystem.CurrentTimeMillis () - 100;
				int time = Graph.Easing (400, 50, 12,
				                         cd.strength_ - 1 + cd.rare_, 0);
				photoTargetInterval_ = Graph.Easing (1000, time, 100, hpPoint, 40);
				// The margin is taken before the LTCHECK override and the item scaling, so neither
				// affects it.
				photoTargetMargin_ = photoTargetInterval_ / 2;
				if (cfg.MyConfig.LTCHECK) {
					photoTargetInterval_ = 5000;
				}
				if (photoItem_ != null) {
					// toolValue_ acts as a percentage; for example, 150 lengthens the interval by
					// half.
					photoTargetInterval_ = photoTargetInterval_ * photoItem_.toolValue_ / 100;
				}
				cmdBox_.SetMode (CommandBox.MODE_PHOTO_SULF);
				ChangeState (STATE_COMMAND_PHOTO_SULF);
			} else if (photoMode == game.FaceView.PHOTOMODE_STAFF) {
				// Event 530 runs at most once, on first entry to staff mode.
				if (!apdat_.CheckAlreadyEvent (530)) {
					apdat_.ExecEvent (530);
				}
				photoTargetBeginTime_ = JSystem.CurrentTimeMillis () - 100;
				// -1 marks that no select press has been recorded yet; OnKeyDown records only the
				// first one.
				photoTargetOnKeyTime_ = -1;
			} else if (photoMode == game.FaceView.PHOTOMODE_SKETCH) {
				photoY_ = -108;
				photoSpeed_ = 0;
				photoFin_ = false;
			}
		}
		
		/// <summary>
		/// Records the first select press time in staff photo mode; later presses are ignored until
		/// SetPhotoMode resets the value.
		/// </summary>
		public void OnKeyDown (int key)
		{
			if (state_ != STATE_COMMAND_PHOTO_SULF ||
				photoMode_ != game.FaceView.PHOTOMODE_STAFF ||
				photoTargetOnKeyTime_ != -1) {
				return;
			}
			if (key == CANVAS_KEY_SELECT) {
				photoTargetOnKeyTime_ = JSystem.CurrentTimeMillis ();
			}
		}
		
		/// <summary>
		/// The battle also counts as active while a SubForm asking to break, dissolve or confirm
		/// dissolving a card is on top.
		/// </summary>
		public bool IsActive ()
		{
			if (Active ()) {
				return true;
			}
			FormBase formTop = formMan_.GetTopForm ();
			if (formTop.GetId () == ID.ID_SUBFORM) {
				SubForm form = (SubForm)formTop;
				if (form.type_ == SubForm.TYPE_ASK_BREAKCARD || 
					form.type_ == SubForm.TYPE_ASK_DISSOLVECARD_A ||
					form.type_ == SubForm.TYPE_DISSOLVE_CARD) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs only for boss groups or groups with a script event, and only on an attacker's turn.
		/// Points accrue only while exactly one defender stands in front, and reinforcements are
		/// queued once the total reaches 30.
		/// </summary>
		public void UpdateBossReinforce ()
		{
			FieldGroup sf = groups_ [FieldGroup.GROUP_DEFENDER];
			if (!sf.IsBoss () && sf.battleScriptEvent_ == null) {
				return;
			}
			if (activeUnit_.GetGroupType () != FieldGroup.GROUP_ATTACKER) {
				return;
			}
			int enc = 0;
			for (int i = 0;i < sf.units_.Length;i ++) {
				if (sf.units_ [i] != null && sf.units_ [i].IsExistFront ()) {
					enc ++;
				}
			}
			if (enc == 1) {
				bossReinforcePoint_ += 6 + Util.Random (6);
			}
			if (bossReinforcePoint_ < 30) {
				return;
			}
			int enemies = 1;
			// A second enemy becomes possible only after the first reinforcement, with one front
			// enemy, on a 1-in-5 roll.
			if (bossReinforceCount_ >= 1 &&
				enc == 1 &&
				Util.Random (5) == 0) {
				enemies ++;
			}
			int enemiesMax = field_.GetEnemiesNum (sf.IsBoss ()) +
				groups_ [FieldGroup.GROUP_ATTACKER].GetEnemyIncrease ();
			enemiesMax = AppData.ClampMin (enemiesMax, 1);
			if (sf.battleScriptEvent_ != null &&
				sf.battleScriptEvent_.enemiesNum_ != -1) {
				enemiesMax = sf.battleScriptEvent_.enemiesNum_;
			}
			// Example: a cap of 3 with 1 in front allows at most 2. When the front is already
			// full, nothing spawns, but the count and the points still reset below.
			enemies = main.AppData.ClampMax (enemies, enemiesMax - enc);
			if (enemies > 0) {
				int elo = 0;
				if (sf.battleScriptEvent_ != null) {
					elo = sf.battleScriptEvent_.enemyLevelOffset_;
				}
				int creatureId = -1;
				if (sf.GetLeader () != null && sf.GetLeader ().fighter_.creature_ != null) {
					creatureId = sf.GetLeader ().fighter_.creature_.id_;
				}
				int[] ereds = field_.MakeRandomEnemies (sf.area_, enemies,
				                                       creatureId);
				Vector ccl = new Vector ();
				for (int i = 0;i < ereds.Length;i ++) {
					ccl.AddElement (apdat_.creatureData_ [ereds [i]]);
				}
				// Draws candidates without replacement, so fewer units spawn if the list runs out.
				while (enemies > 0 && ccl.Size () > 0) {
					int ri = Util.Random (ccl.Size ());
					CreatureData cd = (CreatureData)ccl.ElementAt (ri);
					ccl.RemoveElementAt (ri);
					enemies --;
					int level = 1;
					if (field_.quest_ != null) {
						level = field_.quest_.level_;
					} else {
						level = field_.stage_.GetLevel ();
					}
					// Only a positive script offset raises the level; zero or negative offsets are
					// ignored.
					if (elo > 0) {
						level += elo;
					}
					Fighter ser = new Fighter ();
					ser.Init (Fighter.TYPE_ENEMY, cd, level, 100,
					           sf.area_ != Field.AREA_LOWAIR && cd.IsFlying (),
					           1);
					ser.SetArea (sf.area_);
					ser.SetShockRange ();
					ser.SetShapeParts ();
					if (ser.GetArea () == Field.AREA_LOWAIR) {
						// Low-air enemies start at height 3000, and other flyers start at 30 with
						// shockRange_[2] set to 15.
						ser.SetPosition (0, 0, 3000);
					} else if (ser.IsFlying ()) {
						ser.SetPosition (0, 0, 30);
						ser.shockRange_ [2] = 15;
					} else {
						ser.SetPosition (0, 0, 0);
					}
					// add to reinforce
					FieldUnit unit = new FieldUnit ();
					unit.Init (FieldUnit.TYPE_ENEMY, ser);
					// New units go into the reinforce_ list rather than straight onto the field.
					sf.reinforce_.Add (unit);
				}
			}
			bossReinforceCount_ ++;
			bossReinforcePoint_ = 0;
		}

		public override bool ProcessBackKey ()
		{
			// When the right soft label is AppData's entry 29, the back key acts as a right-key
			// click; the key is always reported as handled.
			if (canvas_.GetSoftLabelR () == AppData.softLabels_ [29]) {
				canvas_.KeyClick (bririlin.unity.surface.CanvasImpl.RKEY);
			}
			return true;
		}
	}
}
