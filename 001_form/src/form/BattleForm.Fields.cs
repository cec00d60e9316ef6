using bririlin.unity.graphics;
using bririlin.unity.ui;
using game.field;

namespace form {
	public partial class BattleForm : MyFormBase {
		/// <summary>
		/// Names of the battle states as the turn code uses them; they share the numbers of the
		/// STATE_ list in BattleForm.cs.
		/// </summary>
		public const int STATE_SELECT = STATE_IDLE;			// a unit's turn begins
		public const int STATE_COMMANDBOX = STATE_COMMAND;	// waiting for the player's command
		public const int STATE_ACTION = STATE_EXEC;			// the chosen action runs
		public const int STATE_CRASH = STATE_BATTLE;		// the action shown in the battle view
		public const int STATE_COMMAND_PHOTO_SULF = STATE_PHOTO;
		/// <summary>
		/// The turn ends with the result already decided: the action state, which starts no new
		/// turn once battleResult_ is set.
		/// </summary>
		public const int STATE_HOUR = STATE_EXEC;
		/// <summary>
		/// Before the first turn: the enemy view slides in and the opening scripts run.
		/// </summary>
		public const int STATE_MOVE = 10;

		/// <summary>
		/// The state entered when the fade after a lost battle ends: leaving the battle.
		/// </summary>
		public const int FADE_BATTLE_TO_RESULT = STATE_FINISH;

		/// <summary>
		/// battleResult_ values.
		/// </summary>
		public const int RES_WIN = BATTLERESULT_WIN;
		public const int RES_LOSE = BATTLERESULT_DESTROY;
		public const int RES_DRAW = BATTLERESULT_RETREAT;
		public const int RES_RETIRE = BATTLERESULT_FAILED_ESCORT;
		public const int RES_NIGHTMAREBALANCE = BATTLERESULT_TIMELIMIT;

		/// <summary>
		/// fastMode_ for the quick battle view (1 is the normal one, -1 not measured yet).
		/// </summary>
		public const int BATTLE_SPEED_FAST = 2;

		/// <summary>
		/// The key OnKeyDown receives when the view is tapped.
		/// </summary>
		public const int CANVAS_KEY_SELECT = surface.GameView.VALUE_SELECT_1_2;

		/// <summary>
		/// commandView_[2]: the whole-screen view behind both sides.
		/// </summary>
		public const int COMMANDVIEW_FOREST = 2;

		/// <summary>
		/// Slots of a turnObjects_ entry: {int[] position, FieldUnit unit}.
		/// </summary>
		public const int TURN_POSITION = 0;
		public const int TURN_UNIT = 1;

		/// <summary>
		/// Form ids the battle checks the top form against.
		/// </summary>
		public static class ID {
			public const int ID_SUBFORM = main.FormData.FORM_SUB;
		}

		/// <summary>
		/// Steps the battle once while a menu over it (weapon or card choice) keeps it on screen.
		/// </summary>
		public void ExternalUpdate() {
			__update(1);
		}

		/// <summary>
		/// Per-frame entry: a running fade counts its 20 frames and then enters its state; the
		/// encounter mosaic (state 0, drawn from battleFrame_) runs 16 frames into the start; an
		/// answered leave dialog leaves with the active unit (id 8) or the whole team (id 9), an
		/// answered weapon choice (the action card) or skill choice (the skill card) starts the attack or the
		/// skill, an answered revive brings the unit back, an answered medal photo asks for its
		/// target, an answered camera (its target chosen) the photo mode; then the
		/// battle steps once, or twice at 10 fps or less while it stays on top, the status box
		/// touches are cleared, and the soft labels are set for the state.
		/// </summary>
		public override bool Update() {
			base.Update();
			if (fadeType_ != -1) {
				fadeFrame_++;
				if (fadeFrame_ >= 20) {
					fadeType_ = -1;
					ChangeState(fadeState_);
				}
				return true;
			}
			if (state_ == STATE_ENCOUNT) {
				battleFrame_++;
				if (battleFrame_ >= 16) {
					ChangeState(STATE_START);
				}
				return true;
			}
			if (dialog_ != null && formMan_.GetTopForm() == this) {
				SubForm dialog = dialog_;
				dialog_ = null;
				if (dialog.result_ == 0 && dialog.dialogId_ == 8) {
					AddScriptLeave();
				}
				else if (dialog.result_ == 0 && dialog.dialogId_ == 9) {
					AddScriptChangeResult(RES_DRAW);
				}
				else if ((dialog.type_ == SubForm.TYPE_ARMS_SELECT || dialog.type_ == SubForm.TYPE_SKILL_SELECT) && dialog.result_ != -1 && card_ != null) {
					// the action card's weapon and target, or the skill card's skill and target,
					// are chosen: the card fills the aura gauge and counts its combo as the other
					// cards do, then the unit attacks (battle mode), or a skill that stays out of
					// battle mode runs at once
					int q = GetCardAuraGaugeUp(card_);
					if (q > 0) apdat_.AddAuraGauge(activeUnit_.fighter_.pilot_, q, false, card_);
					card_.comboLevel_ = apdat_.GetCardComboLevel(card_.type_, card_.value_)[1];
					if (dialog.skill_ != null && !dialog.skill_.CheckTransitionBattle()) {
						ExecuteSkill(activeUnit_, dialog.skill_, dialog.parts_, dialog.battleTarget_, card_.value_ + card_.comboLevel_, null);
						ChangeState(STATE_ACTION);
					}
					else {
						AddScriptBattleMode(activeUnit_, dialog.battleTarget_, card_);
					}
				}
				else if (dialog.result_ == 0 && dialog.dialogId_ == SubForm.YESNO_RECOVERY) {
					// as the field's answer (FieldForm.Update.cs): the medals paid, the unit of status
					// box value2_ back with full HP/FP, durability and ammunition, in state 0
					main.Counter.CountUp(main.Counter.Type.Recovery, dialog.value1_);
					apdat_.SubMedal(dialog.value1_, 4);
					game.StatusBox box = apdat_.statusBox_[dialog.value2_];
					box.Effect(1, null);
					apdat_.PlaySe(41);
					FieldUnit unit = groups_[0].units_[dialog.value2_];
					unit.token_.status_[0] = unit.fighter_.status_[0] = unit.fighter_.statusMax_[0];
					unit.token_.status_[1] = unit.fighter_.status_[1] = unit.fighter_.statusMax_[1];
					unit.fighter_.airplane_.durability_ = unit.fighter_.airplane_.GetDurabilityMax(true);
					unit.token_.pilotVisible_ = unit.fighter_.pilotVisible_ = true;
					unit.token_.visible_ = unit.fighter_.visible_ = true;
					unit.token_.alpha_ = unit.fighter_.alpha_ = 255;
					foreach (game.Parts part in unit.fighter_.airplane_.parts_[1]) {
						if (part != null) part.useNum_ = part.GetUseMax();
					}
					unit.fighter_.ChangeState(0);
					unit.token_.ChangeState(0);
					if (unit.fighter_.airplane_.state_ == 1) unit.fighter_.airplane_.ChangeState(0);
					box.status_[0] = 0;
				}
				else if (dialog.result_ == 0 && dialog.dialogId_ == SubForm.YESNO_PHOTO) {
					// the medal photo: the target chosen as for the shop's camera, the shot to
					// pay photoMedal_
					photoMedal_ = dialog.value1_;
					dialog_ = new SubForm(SubForm.TYPE_TARGET_SELECT);
					dialog_.fighter_ = activeUnit_.fighter_;
					dialog_.itemData_ = shopCamera_;
					dialog_.skill_ = apdat_.skillData_[shopCamera_.toolSkillId_];
					Push(dialog_);
				}
				else if ((dialog.type_ == SubForm.TYPE_USE_INVENTORY_SELECT || dialog.type_ == SubForm.TYPE_TARGET_SELECT) && dialog.result_ != -1 && dialog.itemData_ != null && dialog.itemData_.Check(data.ItemData.FLAG_CAMERA)) {
					// the camera's target is chosen: the photo mode on it; the shot uses up the
					// camera in inventory slot result_, or pays the medals (no slot)
					photoItem_ = dialog.itemData_;
					photoItemIndex_ = dialog.type_ == SubForm.TYPE_TARGET_SELECT ? -1 : dialog.result_;
					photoUnit_ = dialog.battleTarget_.mainTarget_;
					SetPhotoMode(game.FaceView.PHOTOMODE_SULF);
				}
			}
			int steps = (formMan_.GetTargetFps() <= 10) ? 2 : 1;
			bool result = true;
			for (int i = 0; i < steps && result; i++) {
				if (i > 0 && formMan_.GetTopForm() != this) {
					break;
				}
				result = __update(i);
			}
			// as the field does: a status box's touch asks once
			TouchCardReset = false;
			TouchRecovery = -1;
			// as the field does each frame: the labels follow the command box (blank while its
			// script runs, 状態 and 退却 when the command waits)
			SetStateSoftLabel();
			return result;
		}

		void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode) {
			width = view_.GetGameWidth();
			height = view_.GetGameHeight();
			format = Image.Format.R8G8B8A8;
			filterMode = Image.Filter.Static;
		}

		/// <summary>
		/// The whole battle screen: the battle viewports in the battle state, otherwise the enemy
		/// side with the friend side over its left part, the turn order and the status boxes;
		/// then, as the field's HUD does, the command box (the cards and the battle messages).
		/// </summary>
		bool DynamicRender(Graphics g, Offscreen offscreen) {
			if (!offscreen.IsEmpty && !IsActive()) {
				return false;
			}
			if (state_ == STATE_BATTLE) {
				DrawViewport(g);
			}
			else {
				g.SetColor(0, 0, 0);
				g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
				if (offEnemy_ != null && !offEnemy_.IsEmpty) {
					g.DrawImage(offEnemy_.Image, VIEW_X + VIEW_W - BORDERRIGHT_WIDTH, VIEW_Y, 0, 0, BORDERRIGHT_WIDTH, VIEW_H);
				}
				else {
					RenderViewport(g, commandView_[1], VIEW_X + VIEW_W - BORDERRIGHT_WIDTH, VIEW_Y, false);
				}
				if (offLeft_ != null && !offLeft_.IsEmpty) {
					g.DrawImage(offLeft_.Image, VIEW_X, VIEW_Y, 0, 0, FRIENDVIEW_RIGHT, VIEW_H);
				}
				if (showTurnObjects_) {
					DrawTurnOrder(g);
				}
				for (int i = 0; i < 2; i++) {
					for (int j = 0; j < apdat_.statusBox_.Length; j++) {
						game.StatusBox sb = apdat_.statusBox_[j];
						sb.Draw(g, 0, 0, i, activeUnit_ != null && sb.unit_ == activeUnit_, -1, false);
					}
				}
			}
			if (IsCmdBoxEnable()) {
				cmdBox_.Draw(g, 0, VIEW_Y + VIEW_H);
			}
			else {
				cmdBox_.Draw(g, 0, VIEW_Y + VIEW_H, false);
			}
			return true;
		}

		void GetLayoutEnemy(out int width, out int height, out Image.Format format, out Image.Filter filterMode) {
			width = BORDERRIGHT_WIDTH;
			height = VIEW_H;
			format = Image.Format.R8G8B8A8;
			filterMode = Image.Filter.Static;
		}

		/// <summary>
		/// The enemy side (commandView_[1]); like the friend side it is not drawn in the photo and
		/// battle states and, once drawn, only redrawn while the battle is active.
		/// </summary>
		bool DynamicRenderEnemy(Graphics g, Offscreen offscreen) {
			if (this.state_ == STATE_PHOTO || this.state_ == STATE_BATTLE) {
				return false;
			}
			if (!offscreen.IsEmpty && !IsActive()) {
				return false;
			}
			RenderViewport(g, commandView_[1], 0, 0, false);
			return true;
		}
	}
}
