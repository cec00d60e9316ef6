/*
 * Advances the battle screen by one frame. Each frame it resets the per-frame script arguments,
 * ticks the counters, and turns the command box's result into a sub-form or an item or throw
 * skill. It then updates status boxes, effects, gauges and fighters, and branches on state_. The
 * crash state and state 6 fly bullets, resolve hits, damage, guard enchants, speech bubbles and
 * shoot-downs, and state 8 runs the photo timing gauge. Viewports are opened with BeginUpdate
 * early and closed with EndUpdate near the end, and the viewport set chosen depends on the crash
 * state. Once battleResult_ is set, battleResultFrame_ times the banner, the result script and the
 * jump to the result form.
 */
using System;
using CmdBox = game.CommandBox;
using bririlin.unity.form;
using kairo.common.cfg;
using bririlin.unity;
using main;
using bririlin.unity.util;
using bririlin.unity.ui;
using game.field;
using data;
using java.util;
using java.lang;
using game;
using bririlin.unity.graphics;
using bririlin.unity.graph;

namespace form {
	public partial class BattleForm : MyFormBase {
		///
		///<summary>フレーム更新処理(RUNNING)</summary>
		///
		private bool __update(int frameCount) {
			errLine_ = 1;

			// These script argument slots are reset to -1 every frame, so a value set for one
			// event cannot carry over into events run later.
			apdat_.scriptArgCharacter_ = -1;
			apdat_.scriptArgVisitMoney_ = -1;
			apdat_.scriptArgVisitSatisfaction_ = -1;

			// The modulo wraps the counter before it can overflow: frame_ at int.MaxValue - 1
			// becomes int.MaxValue, and int.MaxValue % int.MaxValue is 0.
			frame_ = (frame_ + 1) % int.MaxValue;
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;

			// Each frame with N held adds 10, so the threshold of 3 is crossed on the first such
			// frame. The win is forced only in the move, select or command-box states, and only
			// while no result is set.
			if(Config.DEBUG && !Config.PTW) {
				if(canvas_.CheckKeyState(IKeyboardCode.KEY_N)) {
					debugKeyCount_ += 10;
				}

				// Ｎキー押しっ放し：勝利
				if(debugKeyCount_ >= 3 && battleResult_ == -1) {
					if(state_ == BattleForm.STATE_MOVE ||
						state_ == BattleForm.STATE_SELECT ||
						state_ == BattleForm.STATE_COMMANDBOX) {
						debugKeyCount_ = 0;
						ChangeResult(0);
					}
				}
			}

			// While a view change is pending, only Script() runs and every other update in this
			// frame is skipped.
			if(viewChange_ != null) {
				Script();
				return true;
			}

			// The fade-in counts frames up to viewChangeFadeInLength_ and then clears its own
			// flag.
			if(viewChangeFadeIn_) {
				viewChangeFadeInFrame_ ++;
				if(viewChangeFadeInFrame_ >= viewChangeFadeInLength_) {
					viewChangeFadeIn_ = false;
				}
			}

			// Here noticeFrame_ only climbs to 10. The notice text is dropped once the counter is
			// 20 or more.
			if(noticeText_ != null) {
				if(noticeFrame_ < 10) noticeFrame_ ++;
				if(noticeFrame_ >= 20) noticeText_ = null;
			}

			// cmdBoxの更新
			int[] info = cmdBox_.Update(frameCount == 0 && IsCmdBoxEnable());
			// info[0] is the kind of result and info[1] is a card index. A result that arrives
			// outside the command-box state is ignored.
			if(info != null && state_ == BattleForm.STATE_COMMANDBOX) {
				int k = info[0];
				if(k == CmdBox.INFO1_FORM) {
					// 対象キャラの操作画面
					card_ = (Card)apdat_.cards_.ElementAt(info[1]);
					// Action and call cards open sub-forms that carry the active fighter and the
					// chosen card. Each event guarded by CheckAlreadyEvent runs only the first
					// time.
					if(card_.type_ == Card.TYPE_ACTION) {
						if(!apdat_.CheckAlreadyEvent(148)) {
							apdat_.ExecEvent(148);
						}
						dialog_ = new SubForm(53);
						dialog_.fighter_ = activeUnit_.fighter_;
						dialog_.card_ = card_;
						// Returning Push's result ends this frame at once, so none of the later
						// updates run.
						return Push(dialog_);
					}
					else if(card_.type_ == Card.TYPE_CALL) {
						if(!apdat_.CheckAlreadyEvent(149)) {
							apdat_.ExecEvent(149);
						}
						dialog_ = new SubForm(51, 0, 40);
						dialog_.fighter_ = activeUnit_.fighter_;
						dialog_.card_ = card_;
						return Push(dialog_);
					}
					else if(card_.type_ == Card.TYPE_ITEM || card_.type_ == Card.TYPE_THROW) {
						// Item and throw cards are not handled by a sub-form. They charge the aura
						// gauge, take their combo level, and run as a skill straight away.
						if(card_.type_ == Card.TYPE_ITEM) {
							if(!apdat_.CheckAlreadyEvent(150)) {
								apdat_.ExecEvent(150);
								AddScriptWait(1);
							}
						}

						// SAPメーターの増加
						int q = GetCardAuraGaugeUp(card_);
						// The gauge grows only when the card yields a positive amount, and the
						// gain is credited to the active fighter's pilot.
						if(q > 0) apdat_.AddAuraGauge(activeUnit_.fighter_.pilot_, q, false, card_);

						// コンボレベルチェック
						card_.comboLevel_ = apdat_.GetCardComboLevel(card_.type_, card_.value_)[1];

						// Skill 20 is used for items and skill 21 for throws.
						int skill = 20;
						if(card_.type_ == Card.TYPE_THROW) {
							skill = 21;
						}
						SkillData sk = (SkillData)apdat_.skillData_[skill];
						// The target is built from the player group groups_[0], and its first unit
						// is the axis used for the throw animation.
						BattleTarget bt = new BattleTarget(null, groups_[0], sk, null, -1, null, activeUnit_);
						FieldUnit axis = (FieldUnit)bt.units_.FirstElement();
						// The throw arc starts from the card's paint position plus (16, 25). It
						// ends at the horizontal midpoint of the friend view and at a height taken
						// from the axis unit's screen position and offset. For example, a view
						// from 0 to 200 gives an end x of 100.
						int[] screenPos = GetBattleMapUnitPosition(axis);
						int[] screenOffset = GetBattleMapUnitOffset(axis);

						// 爆弾の飛ぶスクリプト
						AddScriptThrowCard(card_.paintX_ + 16, card_.paintY_ + 25,
							BattleForm.FRIENDVIEW_LEFT + (BattleForm.FRIENDVIEW_RIGHT-BattleForm.FRIENDVIEW_LEFT)/2,
							screenPos[1] - screenPos[2] + screenOffset[1]);

						// スキルの実行
						ExecuteSkill(null, sk, null, bt, card_.value_ + card_.comboLevel_, null);
						// ExecuteSkill above receives the card value plus the combo level as its
						// power, so value 3 with combo level 2 gives 5. Switching to STATE_ACTION
						// lets the following frames run the queued throw and skill scripts.
						ChangeState(BattleForm.STATE_ACTION);
					}
				}
				else if(k == CmdBox.INFO1_CANCEL) {
					// キャンセル
					card_ = null;
					// Cancelling clears the selected card and puts the active unit back into its
					// idle action.
					UnitActionIdle();
				}
				else if(k == CmdBox.INFO1_SPECIAL) {
					// スペシャルアクション
					photoMedal_ = 0;
					// The special-action sub-form starts with photoMedal_ at 0 and no card
					// selected.
					dialog_ = new SubForm(155, 0, 40);
					dialog_.fighter_ = activeUnit_.fighter_;
					card_ = null;
					return Push(dialog_);
				}
			}

			// ステータスボックスのMainループ
			for(int i=0; i<apdat_.statusBox_.Length; i++) {
				// Status boxes are updated every frame whatever the state.
				apdat_.statusBox_[i].Update();
			}

			// Viewportの更新
			if(state_ == BattleForm.STATE_CRASH) {
				// In the crash state every viewport in viewportList_ begins an update; otherwise
				// only the commandView_ viewports do. The matching EndUpdate near the end makes
				// the same choice.
				for(int i=0; i<apdat_.viewportList_.Size(); i++) {
					Viewport viewport = (Viewport)apdat_.viewportList_.ElementAt(i);
					viewport.BeginUpdate();
				}
			}
			else {
				for(int i=0; i<commandView_.Length; i++) {
					commandView_[i].BeginUpdate();
				}
			}

			// エフェクトの更新
			apdat_.UpdateEffect();
			// These three effect updates run every frame in every state.
			apdat_.UpdateEffect3D();
			apdat_.UpdateEffectObjects();

			// The loop runs backwards so that RemoveElementAt does not skip the next element. An
			// event whose counter was already 2 at the start of the frame is removed after its
			// last increment.
			for(int i=apdat_.effectEvents_.Size()-1; i>=0; i--) {
				Effect.Event effectEvent = (Effect.Event)apdat_.effectEvents_.ElementAt(i);
				bool remove = false;
				if(effectEvent.frame_ >= 2) {
					remove = true;
				}
				effectEvent.frame_ ++;
				if(remove) {
					apdat_.effectEvents_.RemoveElementAt(i);
				}
			}

			// SAPゲージの更新
			apdat_.UpdateAuraGauge();

			// SAPスキル発動後の時間させるための処理
			for(int grp=0; grp<groups_.Length; grp++) {
				FieldGroup group = groups_[grp];
				for(int n=0; n<group.units_.Length; n++) {
					FieldUnit fu = group.units_[n];
					if(fu == null) continue;
					Character cha = fu.fighter_.pilot_;
					// Only pilots with an active aura type (not -1) count the frames since their
					// aura skill fired.
					if(cha != null && cha.useAuraType_ != -1) {
						cha.useAuraFrame_ ++;
					}
				}
			}

			// 演出の経過時間
			battleFrame_ ++;

			// In the crash state every unit on the field animates. Outside it, only the active
			// player unit's fighter does.
			if(state_ == STATE_CRASH) {
				// 墜落画面
				for(int group=0; group<groups_.Length; group++) {
					for(int i=0; i<groups_[group].units_.Length; i++) {
						FieldUnit fu = groups_[group].units_[i];
						if(fu == null) continue;

						// Vertical bobbing is applied only when the rotation differs from the base
						// rotation by a multiple of 180. With base 90, a rotate of 270 gives 180 %
						// 180 = 0 and bobs, while 180 gives -90 and does not.
						if ((fu.fighter_.GetBaseRotate() - fu.fighter_.rotate_) % 180 == 0) {
							fu.fighter_.UpdateUpDown();	// 上下移動分の処理
						}
						
						fu.fighter_.Update();

						if(fu.fighter_.IsVapour()) {
							fu.fighter_.AddVapour();
						}
					}
				}
			}
			else if(activeUnit_ != null && activeUnit_.GetGroupType() == FieldUnit.GROUP_PLAYER) {
				// フレンドビュー
				activeUnit_.fighter_.UpdateUpDown();	// 上下移動分の処理
				activeUnit_.fighter_.Update();

				if(activeUnit_.fighter_.IsVapour()) {
					activeUnit_.fighter_.AddVapour();
				}
			}

			// Vapour trails are updated every frame after the fighters that may have added to
			// them.
			apdat_.UpdateVapour();

			// 星空の点滅
			apdat_.field_.BlinkStarlitSky();

			// フレームレートの追跡
			if(this.fastMode_ == -1) {
				// Frame-rate samples are collected only while fastMode_ is still -1. The move
				// state averages them when it hands over to selection.
				fpsTotal_ += formMan_.GetFps();
				fpsCount_ ++;
			}

			// The opening waits 16 battle frames. It then frees the start image buffer, queues the
			// appearance message, an optional battle event 0 and a message clear, and moves on to
			// STATE_MOVE.
			if(state_ == STATE_START) {
				// 戦闘開始
				if(battleFrame_ >= 16) {
					// The buffer is disposed before its reference is dropped, so its resources are
					// freed at that point.
					if(imgBuffer_ != null) imgBuffer_.Dispose();
					imgBuffer_ = null;
					AddScriptMessage(BattleForm.LT("<0>があらわれた!", groups_[1].GetGroupName()), 32);
					AddScriptMessageWait();
					if(GetBattleEventScript(0) != null) {
						AddScriptWait(5);
						AddScriptEvent(0);
					}
					AddScriptClearMessage();
					commandView_[0].SetVisible(true);
					// The second command view is narrowed to a BORDERRIGHT_WIDTH strip on the
					// right edge of the view area.
					commandView_[1].SetViewportRect(VIEW_X+VIEW_W-BORDERRIGHT_WIDTH, VIEW_Y, BORDERRIGHT_WIDTH, VIEW_H);
					ChangeState(STATE_MOVE);

					// The three offscreens are created only once, on this transition. The win path
					// later disposes offEnemy_ and offLeft_.
					offscreen_ = Offscreen.CreateOffscreen(DynamicRender, null, GetLayoutMethod, 0, 1);
					offEnemy_ = Offscreen.CreateOffscreen(DynamicRenderEnemy, null, GetLayoutEnemy, -1, 1);
					offLeft_ = Offscreen.CreateOffscreen(DynamicRenderLeft, null, GetLayoutLeft, -1, 1);
				}
			}
			else if(state_ == STATE_MOVE) {
				// 戦闘前
				if(!startMoveUnit_) {
					// The camera eases toward 0 by a fifth of its offset per frame, and ClampMax
					// caps the step at 9. From -50 the step is 10, capped to 9, giving -41; from
					// -20 the step is 4, giving -16. Any offset under 1 snaps to 0.
					float moveCamera = AppData.ClampMax(-commandView_[1].camera_[0] / 5, 9);
					commandView_[1].camera_[0] += moveCamera;
					if(JMath.Abs(commandView_[1].camera_[0]) < 1) {
						commandView_[1].camera_[0] = 0;
					}
				}

				// Queued field scripts always run first. The battle proceeds only when the queue
				// is empty and frame_ has reached 35.
				if(script_.Size() > 0) {
					ExecFieldScript();
				}
				else if(frame_ >= 35) {
					// If a result was set during the opening, the turn is ended through STATE_HOUR
					// instead of going to selection.
					if(battleResult_ != -1) {
						ChangeState(STATE_HOUR);	// ターン終了
					}
					else {
						if(!apdat_.CheckAlreadyEvent(168)) {
							apdat_.ExecEvent(168);	// アリーナ戦闘開始時
						}

						// In an arena battle, the event chosen by the team's arena rate runs with
						// the team name. The arena save slots are then written and an autosave is
						// made before the first selection.
						if(apdat_.battleArenaTeam_ != null) {
							int rate = apdat_.GetArenaRate(apdat_.battleArenaTeam_);
							apdat_.ExecEvent(612 + rate, apdat_.battleArenaTeam_.teamName_);
							apdat_.save_.ints[163] = 1;	// アリーナ戦終了
							apdat_.save_.ints[145] = 0;
							apdat_.save_.ints[144] = 0;
							apdat_.AutoSave();		// オートセーブ
						}

						ChangeState(STATE_SELECT);

						// fpsCount_ > 0 keeps the average from dividing by zero when no samples
						// were taken.
						if(fastMode_ == -1 && fpsCount_ > 0) {
							// 平均フレームレート
							int averageFps = fpsTotal_ / fpsCount_;
							if(averageFps <= 15) {
								this.fastMode_ = 1;
							}
							else {
								this.fastMode_ = BATTLE_SPEED_FAST;
							}

							fastMode_ = BATTLE_SPEED_FAST;
						}
					}
				}
			}
			else if(state_ == 7) {
				// In state 7, reinforcement entries are aged with unitInfo[1] as a frame counter.
				// Move entries are removed at 26 and stand entries at 10, both in reverse order.
				if(script_.Size() > 0) {
					ExecFieldScript();
				}

				// Stand entries do not age until every move entry is gone. The turn order is
				// refreshed and selection starts only when both lists and the script queue are
				// empty.
				if(reinforseMoveUnits_.Size() > 0) {
					for(int i=reinforseMoveUnits_.Size()-1; i>=0; i--) {
						int[] unitInfo = (int[])reinforseMoveUnits_.ElementAt(i);
						unitInfo[1] ++;
						if(unitInfo[1] >= 26) {
							reinforseMoveUnits_.RemoveElementAt(i);
						}
					}
				}
				else if(reinforseStandUnits_.Size() > 0) {
					for(int i=reinforseStandUnits_.Size()-1; i>=0; i--) {
						int[] unitInfo = (int[])reinforseStandUnits_.ElementAt(i);
						unitInfo[1] ++;
						if(unitInfo[1] >= 10) {
							reinforseStandUnits_.RemoveElementAt(i);
						}
					}
				}
				else if(script_.Size() == 0) {
					UpdateTurnOrder();

					// 自分のターンをスタートさせる
					ChangeState(STATE_SELECT);
				}
			}
			else if(state_ == STATE_SELECT) {
				// 自分のターン
				if(showTurnObjects_ && !pauseTurnObjects_) {
					// Turn objects animate only while they are shown and not paused.
					UpdateTurnObjects();
				}
				if(script_.Size() > 0) {
					ExecFieldScript();
				}
				else if(battleResult_ == -1) {
					// With nothing queued and no result yet, the turn-object wait and focus
					// scripts are queued. The next frames run them through ExecFieldScript.
					AddScriptTurnObjectWait();	// ターンオブジェクトを"start", "wait本体"の順に表示するためのスクリプト
					AddScriptFocus();			// ターンオブジェクトをフォーカス時の位置から目的の位置に動かすスクリプト
				}
			}
			else if(state_ == STATE_COMMANDBOX) {
				// コマンド入力待ち
				if(showTurnObjects_ && !pauseTurnObjects_) {
					UpdateTurnObjects();	// 各種ターンオブジェクトのalpha, scale, angleの更新処理
				}

				if(script_.Size() > 0) {
					ExecFieldScript();
				}
				else if(IsCmdBoxEnable()) {
					// Card reset and recovery touches open yes/no medal dialogs that show their
					// cost. The LT arguments are joined with tabs to fill <0>, <1> and <2>.
					if(Active()) {
						if(TouchCardReset == true) {
							// カードリセット
							int cost = apdat_.GetCardResetCost();

							dialog_ = SubForm.MakeMedalDialogYesNo(BattleForm.LT("<0>を<co=60,100,200><1>枚</co>使って\nカードをリセットします", "青空ﾒﾀﾞﾙ" + "\t" + cost), cost, SubForm.YESNO_CARDRESET);
							Push(dialog_);
						}
						else if(TouchRecovery != -1) {
							// 復活
							int cost = apdat_.GetRecoveryCost();
							dialog_ = SubForm.MakeMedalDialogYesNo(BattleForm.LT("<0>を<co=60,100,200><1>枚</co>使って<br><2>を復活させます", "青空ﾒﾀﾞﾙ" + "\t" + cost + "\t" + groups_[0].units_[TouchRecovery].GetNameP()), cost, SubForm.YESNO_RECOVERY);
							// value2_ carries the touched player unit index, so the dialog can
							// name and revive that unit.
							dialog_.value2_ = TouchRecovery;
							Push(dialog_);
						}
						else if(canvas_.CheckKeyPulse(Canvas.PAD_1)) {
							// SPECIAL ACTION発動
							ItemData toolSpecialAction = null;
							// The inventory item flagged 256 with the smallest toolValue_ is
							// chosen. Because the test is <=, a tie goes to the later slot: values
							// 5, 3, 3 select the second 3.
							for(int i=0; i<apdat_.advInventory_.Length; i++) {
								ItemData item = apdat_.advInventory_[i];
								if(item != null && item.Check(256)) {
									if(toolSpecialAction == null || item.toolValue_ <= toolSpecialAction.toolValue_) {
										toolSpecialAction = item;
									}
								}
							}

							if(toolSpecialAction != null) {
								// スペシャルアクション
								photoMedal_ = 0;
								dialog_ = new SubForm(155, 0, 40);
								dialog_.fighter_ = activeUnit_.fighter_;
								card_ = null;
								dialog_.itemData_ = toolSpecialAction;
								dialog_.arg1_ = 1;
								Push(dialog_);
							}
							else {
								// Without such a tool, a photo yes/no dialog costing 4 medals is
								// offered instead.
								int cost = 4;
								dialog_ = SubForm.MakeMedalDialogYesNo(BattleForm.LT("", (long)cost), cost, SubForm.YESNO_PHOTO);
								Push(dialog_);
							}
						}
						else {
							// When no touch or key acted this frame, the special button is
							// enabled.
							SpecialButtonEnable = true;
						}
					}
				}
			}
			else if(state_ == STATE_ACTION) {
				// Once the action's scripts finish, and while CheckCrashUnit reports false and no
				// result is set, a turn end and a return to selection are queued.
				if(script_.Size() > 0) {
					ExecFieldScript();
				}
				else if(!CheckCrashUnit() && battleResult_ == -1) {
					AddScriptTurnEnd();
					AddScriptState(BattleForm.STATE_SELECT);
				}
			}
			else if(state_ == STATE_CRASH || state_ == 6) {
				// アクション実行・視点移動
				for(int i=0; i<apdat_.bullets_.Size(); i++) {
					// Every bullet is updated and moved each frame in the crash state and in state
					// 6, before its hit timing is checked.
					Bullet bullet = (Bullet)apdat_.bullets_.ElementAt(i);
					bullet.Update();
					bullet.Move();
					BulletData bulletData = bullet.data_;

					// 球のショット直後の処理
					if(state_ == 6 && bullet.state_ == Bullet.STATE_FOLLOW_READY) {
						bullet.hitFrame_ --;
						// This threshold is 70 / speed + 2, never below 0. At speed 7 it is 12, so
						// the shot sound plays once, when hitFrame_ first falls to 12 or less, and
						// only if the data has a shot sound.
						int shotSeHitFrame = AppData.ClampMin((int)(70 / bullet.speed_) + 2, 0);
						if(!bullet.isPlayedShotSe_ && bullet.hitFrame_ <= shotSeHitFrame && bulletData.shotSe_ != -1) {
							bullet.isPlayedShotSe_ = true;
							apdat_.PlaySe(bulletData.shotSe_);
						}

						// 球の移動
						if(bullet.hitFrame_ < 70 / bullet.speed_) {
							float[] v = bullet.GetMoveVector();
							bullet.x_ -= v[0] * bullet.hitFrame_;
							bullet.y_ -= v[1] * bullet.hitFrame_;
							bullet.h_ = bullet.baseH_ = bullet.h_ - v[2] * bullet.hitFrame_;
							bullet.ChangeState(Bullet.STATE_FLY);
						}
					}

					if(bullet.state_ == Bullet.STATE_FLY) {
						// The pre-decrement makes the hit resolve on the frame hitFrame_ goes from
						// 0 to -1.
						if(--bullet.hitFrame_ == -1) {
							// dodge becomes true when any target the bullet hits still has state_
							// 0. It selects the explosion branch below instead of the miss branch.
							bool dodge = false;
							for(int n=0; n<bullet.hit_.Length; n++) {
								if(bullet.hit_[n] && bullet.targets_[n].state_ == 0) dodge = true;
							}
							for(int n=0; n<bullet.targets_.Length; n++) {
								Fighter target = bullet.targets_[n];

								// バリア
								if(target.defenseMode_ == Fighter.DEFENSE_BARRIER && target.defenseEffectFrame_ == -1) {
									// Barrier and recoil reactions fire once per target. Setting
									// defenseEffectFrame_ from -1 to 0 blocks them until something
									// resets it to -1, and the per-unit loop below counts it up
									// meanwhile.
									target.defenseEffectFrame_ = 0;
									int[] pos = GetEffectPosition(target.unit_);
									Fighter defenseFighter = GetRenderFighter(target.unit_);
									if(defenseFighter == null) {
										defenseFighter = target;
									}

									// Only the first enchant whose skill has potence 49 loses a
									// charge, thanks to the break. It is removed when its value
									// reaches 0 or less.
									for(int m=0; m<target.enchants_.Size(); m++) {
										Fighter.Enchant e = (Fighter.Enchant)target.enchants_.ElementAt(m);
										if(e.skillId_ == -1) continue;
										SkillData barrierSkill = apdat_.skillData_[e.skillId_];
										if(SkillData.CheckContainsPotence(barrierSkill.enchantPotence_, 49)) {
											e.value_ --;
											if(e.value_ <= 0) {
												apdat_.DelEnchant(target, barrierSkill.id_);
											}
											cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>が発動!!"), e.GetName()));
											break;
										}
									}

									target.SetVapour(false);
									target.unit_.SetFukidashi(-1);
									apdat_.AddEffectObject(GetRenderView(target.unit_), target, 148, pos[0], pos[1], pos[2], pos[3], (state_ == STATE_CRASH)? 0: Effect.LAYER_OVER);

									// シルエット
									defenseFighter.SetSilhouette(Graphics.GetColorOfRGB(255, 255, 255), 7, new int[]{255, 0});

									apdat_.PlaySe(6);

									// Every bullet aimed at the barrier target is counted on its
									// shooter and on the target, not only the bullet that arrived.
									for(int m=0; m<apdat_.bullets_.Size(); m++) {
										Bullet match = (Bullet)apdat_.bullets_.ElementAt(m);
										if(match.IsTarget(target)) {
											match.from_.unit_.records_[1] ++;
											target.unit_.records_[4] ++;
										}
									}
								}

								// 不意打ち
								if(target.defenseMode_ == Fighter.DEFENSE_RECOIL && target.defenseEffectFrame_ == -1) {
                                    // A recoil target shows a message that depends on whether it
                                    // is a player or an enemy unit, plus an effect and a sound.
                                    target.defenseEffectFrame_ = 0;
									if(target.unit_.GetGroupType() == FieldUnit.GROUP_PLAYER) {
										cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>は不意をつかれた!!"), target.GetName()));
									}
									else if(target.unit_.GetGroupType() == FieldUnit.GROUP_ENEMY) {
										cmdBox_.AddScriptMessage(StringUtil.Replace(LT("<0>の不意をついた!!"), target.GetName()));
									}
									int[] pos = GetEffectPosition(target.unit_);
									apdat_.AddEffectObject(GetEffectView(target.unit_), target, 346, pos[0], pos[1], pos[2], pos[3], (state_ == STATE_CRASH)? 0: Effect.LAYER_OVER);
									apdat_.PlaySe(7);
								}
							}

							// If the main target holds a barrier, continue moves to the next
							// bullet. This skips the explosion, miss, runaway and explosion-phase
							// steps for this bullet in this frame.
							if (bullet.target_.defenseMode_ == Fighter.DEFENSE_BARRIER) {
								continue;
							}

							if(dodge) {
								// 対象
								float x, y, z;
								int depth;

								// In the crash state the explosion sits at the world hit point,
								// with depth hitPoint_[1] * 200 + depth_: y 3 and depth 15 give
								// 615. Otherwise the first target's hit offset row supplies the
								// position and depth.
								if(state_ == STATE_CRASH) {
									x = (int)bullet.hitPoint_[0];
									y = (int)bullet.hitPoint_[1];
									z = (int)bullet.hitPoint_[2];
									depth = (int)bullet.hitPoint_[1] * 200 + bullet.depth_;
								}
								else {
									x = (int)bullet.hitStruckOffset_[0][0];
									y = (int)bullet.hitStruckOffset_[0][1];
									z = (int)bullet.hitStruckOffset_[0][2];
									depth = (int)bullet.hitStruckOffset_[0][3];
								}

								if(bulletData.hitExplodeSe_ != -1) {
									apdat_.PlaySe(bulletData.hitExplodeSe_);
								}

								if(bulletData.hitExplodeEffect_.Length > 0) {
									apdat_.AddEffectObject(bullet.view_, bullet.target_, bulletData.hitExplodeEffect_, x, y, z, depth, Effect.LAYER_OVER, new float[]{bullet.rotate_, bullet.data_.baseAngle_});
								}

								bullet.ChangeState(Bullet.STATE_TIMES_OVER);	// 時間切れ or ヒットして爆発待ちの状態
							}
							else {
								// Without a dodge, state 6 draws a miss on the main target if its
								// state_ is 0, and records the miss for both sides.
								if(state_ == 6) {
									FieldUnit target = bullet.target_.unit_;
									float[] hitStruck = bullet.hitStruckOffset_[0];
									if(bullet.target_.state_ == 0) {
										apdat_.AddEffectMiss(GetRenderView(target), GetRenderFighter(target), (int)hitStruck[0], (int)hitStruck[1], (int)hitStruck[2], (int)hitStruck[3]);
										bullet.from_.unit_.records_[1] ++;
										target.records_[4] ++;
									}
								}
							}
						}

						// 球が永遠に前に進んでいくのを防止する措置
						if(state_ == 6 && bullet.hitFrame_ < -(70/bullet.speed_) - 1) {
							// State 6 bullets that overshoot are ended. At speed 7 this happens
							// once hitFrame_ is below -(10) - 1, that is, at -12.
							bullet.ChangeState(Bullet.STATE_TIMES_END);
						}
					}

					// 爆発演出中
					if(bullet.state_ == Bullet.STATE_TIMES_OVER) {
						// The explosion phase waits until frame_, counted in the else branch
						// below, equals hitStruckDelay_. A piercing bullet then flies again, any
						// other bullet ends, and damage is resolved for each target.
						if(bullet.frame_ == bullet.data_.hitStruckDelay_) {
							if(bullet.data_.hitStruckPierce_) {
								bullet.ChangeState(Bullet.STATE_FLY);
							}
							else {
								bullet.ChangeState(Bullet.STATE_TIMES_END);
							}

							// Targets the bullet did not hit take no damage. In state 6, any of
							// them still in front get a miss effect and miss records.
							for(int n=0; n<bullet.hit_.Length; n++) {
								if(!bullet.hit_[n]) {
									if(state_ == 6 && bullet.targets_[n].IsExistFront()) {
										FieldUnit missUnit = bullet.targets_[n].unit_;
										Viewport missView = GetRenderView(missUnit);
										float[] offset = bullet.hitStruckOffset_[n];
										apdat_.AddEffectMiss(missView, GetRenderFighter(missUnit), (int)offset[0], (int)offset[1], (int)offset[2], (int)offset[3]);
										bullet.from_.unit_.records_[1] ++;
										missUnit.records_[4] ++;
									}
									continue;
								}

								Fighter target = bullet.targets_[n];

								// Targets no longer in front, or behind a barrier, are skipped.
								// The render fighter is used for drawing and falls back to the
								// target itself.
								if(!target.IsExistFront() || target.defenseMode_ == Fighter.DEFENSE_BARRIER) continue;

								Fighter targetFighter = GetRenderFighter(target.unit_);
								if(targetFighter == null) {
									targetFighter = target;
								}

								FieldUnit mobTarget = target.unit_;
								int[][] hitInfo = bullet.GetHitInfo(target);
								int dp = 0;
								int speck = 100;
                                // Ground units take their defense from the bullet's attribute. Air
                                // units use defense -1, and their speck comes from the airplane
                                // when the attribute indexes AIRPLANE_DEFENSE_SPECK; otherwise
                                // speck stays 100.
                                if (target.airplane_ == null) {
                                    // 地上部隊
									dp = target.GetDefensePower(bullet.attribute_);
									int rate = target.GetAttributeDamageRatio(bullet.attribute_);
									rate = 200 - rate;
                                } else {
                                    // 航空部隊
                                    dp = target.GetDefensePower(-1);
                                    int index = bullet.attribute_;
                                    if(index < AttributeData.AIRPLANE_DEFENSE_SPECK.Length) {
                                        int option = AttributeData.AIRPLANE_DEFENSE_SPECK[index];
                                        speck = target.airplane_.GetSpeck(option);
                                    }
                                }

								// 爆発SE
								int hitSe = -1;
								// The bullet data's hit sound takes priority, then the first
								// hitInfo row's sound, and otherwise there is none.
								if(bullet.data_.hitStruckSe_ != -1) {
									hitSe = bullet.data_.hitStruckSe_;
								}
								else if(hitInfo[0][2] != -1) {
									hitSe = hitInfo[0][2];
								}

								// エフェクト位置
								float x, y, z;
								int depth;
								// In the crash state the effect is placed at the render fighter's
								// position plus the offset, at the fighter's depth. Otherwise the
								// offset row itself holds the position and depth.
								if(state_ == STATE_CRASH) {
									x = targetFighter.x_ + bullet.hitStruckOffset_[n][0];
									y = targetFighter.y_ + bullet.hitStruckOffset_[n][1];
									z = targetFighter.h_ + bullet.hitStruckOffset_[n][2];
									depth = targetFighter.GetDepth();
								}
								else {
									x = bullet.hitStruckOffset_[n][0];
									y = bullet.hitStruckOffset_[n][1];
									z = bullet.hitStruckOffset_[n][2];
									depth = (int)bullet.hitStruckOffset_[n][3];
								}

								// エフェクト
								Viewport targetView = GetRenderView(mobTarget);

								// The impact point is kept on the render fighter while this target
								// is processed, so absorb-type skill effects can use it. It is
								// cleared again after the damage action info is set.
								targetFighter.enchantPotenceImpactPoint_ = new int[] {(int)x, (int)y, (int)z};

								if(bullet.data_.hitStruckEffect_.Length > 0) {
									apdat_.AddEffectObject(targetView, targetFighter, bullet.data_.hitStruckEffect_, (float)(int)x, (float)(int)y, (float)(int)z, depth + Effect.DEPTH_Z, 0, new float[]{bullet.rotate_, bullet.data_.baseAngle_});
								}
								else {
									// Without a hit effect in the bullet data, each valid hitInfo
									// row adds an effect. Each row sits 10 depth lower than the
									// one before and waits hitInfo[m][1] frames.
									for(int m=0; m<hitInfo.Length; m++) {
										if(hitInfo[m][0] == -1) continue;
										Effect hitEffect = apdat_.AddEffectObject(targetView, targetFighter, hitInfo[m][0], (float)(int)x, (float)(int)y, (float)(int)z, depth + Effect.DEPTH_Z - m*10, 0, new float[]{bullet.rotate_, bullet.data_.baseAngle_}, 100, hitInfo[m][1]);
										hitEffect.wait_ = hitInfo[m][1];
									}
								}

								// ダメージを与える(既に墜落していても与える)
								target.SetActionInfo(null, -1, null, null, -1, bullet.from_, bullet.GetArmsCategory(), Fighter.SITUATION_NEAR_GROUND);
								// The action info naming the shooter is set just before the damage
								// is computed. The damage uses this target's base damage,
								// technique and critical flag.
								int damage = target.GetAttackDamage(bullet.from_, bullet.damage_[n], bullet.attribute_, bullet.attackTechnique_[n], bullet.armsBonus_, bullet.critical_[n]);

								// This rate is the share of half the base damage that was not
								// dealt, clamped to 0..100. With base 40, 10 damage gives 100 - 10
								// * 100 / 20 = 50, and 2 damage gives 90. A base under 2 leaves it
								// at 100.
								int piyoTempDamageRate = 100;
								if(bullet.damage_[n]/2 > 0) {
									piyoTempDamageRate = AppData.Clamp(100 - damage * 100 / (bullet.damage_[n]/2), 0, 100);
								}
								// Except for creatures 231 and 258 and parts of category 20, the
								// rate is capped at 90 for ground units and 95 for air units.
								if(target == null || target.creature_ == null || (target.creature_.id_ != 231 && target.creature_.id_ != 258)) {
									if(bullet.parts_ == null || bullet.parts_.GetCategoryId() != 20) {
										if(target.airplane_ == null) {
											piyoTempDamageRate = AppData.ClampMax(piyoTempDamageRate, 90);
										}
										else {
											piyoTempDamageRate = AppData.ClampMax(piyoTempDamageRate, 95);
										}
									}
								}

								// 被弾SEの決定
								if(piyoTempDamageRate >= 90) {
									// At a rate of 90 or more the hit sound becomes 30. If the
									// chosen sound was 9, the first hitInfo sound plays first.
									if (hitSe == 9) {
										apdat_.PlaySe(hitInfo[0][2]);
									}
									hitSe = 30;
								}

								if(hitSe != -1) {
									apdat_.PlaySe(hitSe);
								}

								// Positive damage is scaled by this target's influence percentage
								// but never drops below 1: 10 damage at influence 5 gives 0.5,
								// which becomes 1.
								if(damage > 0) {
									damage = AppData.ClampMin(damage * bullet.influence_[n] / 100, 1);
								}

								// 一発目のときだけ吹き出し
								target.hitCount_ ++;

								// hitCount_ is raised before this point, so the guard messages
								// below can tell the first hit from later ones.
								if(target.enchantPotence_[SkillData.CMDID_ATTR_GUARD].GetNumber() > 0) {
									// 「リペル」スキル
									int min = int.MinValue;
									Fighter.Enchant enchantMin = null;

									// The guard enchant is chosen by a score of minus the damage
									// it cannot cover, plus 1 if it has a turn limit. Against 30
									// damage, a permanent 50 scores 0 and a timed 20 scores -9, so
									// the 50 is used; a timed enchant that covers everything wins
									// over a permanent one. On a tie the higher index, met first,
									// is kept.
									for(int n2=target.enchants_.Size()-1; n2>=0; n2--) {
										Fighter.Enchant e = (Fighter.Enchant)target.enchants_.ElementAt(n2);
										int[][][][] potence = null;

										if(e.skillId_ != -1) {
											potence = apdat_.skillData_[e.skillId_].enchantPotence_;
										}
										else if(e.itemId_ != -1) {
											potence = apdat_.itemData_[e.itemId_].lunchPotence_;
										}

										if(SkillData.CheckContainsPotence(potence, SkillData.CMDID_ATTR_GUARD)) {
											int v = damage - e.value_;
											v = -AppData.ClampMin(v, 0);
											if(e.turn_ != -1) v ++;

											// 優先的に削る
											if(min < v) {
												min = v;
												enchantMin = e;
											}
										}
									}

									if(enchantMin != null) {
										// The chosen enchant absorbs up to its value. A 50 enchant
										// against 30 damage drops to 20 and leaves 0 damage.
										int sub = AppData.ClampMax(enchantMin.value_, damage);
										enchantMin.value_ -= sub;
										damage -= sub;

										SkillData skillRepel = null;
										ItemData itemRepel = null;
										if(enchantMin.skillId_ != -1) {
											skillRepel = apdat_.skillData_[enchantMin.skillId_];
										}
										else if(enchantMin.itemId_ != -1) {
											itemRepel = apdat_.itemData_[enchantMin.itemId_];
										}

										// An exhausted enchant is deleted with a "gone" message.
										// Otherwise the activation message appears only on the
										// first hit.
										if(enchantMin.value_ <= 0) {
											apdat_.DelEnchant(target, enchantMin);
											if(skillRepel != null) {
												cmdBox_.AddScriptMessage(StringUtil.Replace(BattleForm.LT("<0>が消えた!!"), skillRepel.name_));
											}
											else {
												cmdBox_.AddScriptMessage(StringUtil.Replace(BattleForm.LT("<0>の効果が消えた!!"), itemRepel.name_));
											}
										}
										else if(target.hitCount_ == 1) {
											if(skillRepel != null) {
												cmdBox_.AddScriptMessage(StringUtil.Replace(BattleForm.LT("<0>が発動!!"), skillRepel.name_));
											}
											else {
												cmdBox_.AddScriptMessage(StringUtil.Replace(BattleForm.LT("<0>の効果発生!!"), itemRepel.name_));
											}
										}

										int[] pos = GetEffectPosition(target.unit_);

										apdat_.AddEffectObject(GetRenderView(target.unit_), target, 313, (int)x, (int)y, (int)z, pos[3], Effect.LAYER_OVER);
									}
								}

								AddPassiveUnitLog(mobTarget, 0, damage, bullet.critical_[n], target.GetAttributeDamageRatio(bullet.attribute_));	// 受動ログを加える

								// Hit, critical and damage records are updated even when the
								// damage came to 0.
								bullet.from_.unit_.records_[FieldUnit.REC_INDEX_HIT_COUNT] ++;
								if(bullet.critical_[n]) {
									bullet.from_.unit_.records_[FieldUnit.REC_INDEX_CRITICAL_COUNT] ++;
								}
								bullet.from_.unit_.records_[FieldUnit.REC_INDEX_GIVE_DAMAGE] += damage;
								target.unit_.records_[FieldUnit.REC_INDEX_DAMAGE_COUNT] ++;

								if(damage > 0) {
									// ダメージ
									if(target.GetBadEnchant() != Fighter.BADENCHANT_POISON && target.defenseMode_ != Fighter.DEFENSE_RECOIL) {
										// フキダシ
										int[] candidate = new int[AppData.FUKIDASHI_END];
										// Speech bubbles are skipped for poisoned or recoil
										// targets. On the first hit, candidate weights are set:
										// 1000 for an enemy nearly unharmed, and 100 for one of
										// three bubbles chosen by speck thresholds 125 and 75.
										if(target.hitCount_ == 1) {

											if(piyoTempDamageRate >= 90) {
												if(target.unit_.GetGroupType() == FieldUnit.GROUP_ENEMY) {
													candidate[AppData.FUKIDASHI_KARUI]		= 1000;
												}
											}

											if(speck >= 125) {
												candidate[AppData.FUKIDASHI_ITE]	= 100;
											}
											else if(speck >= 75) {
												candidate[AppData.FUKIDASHI_ITETE] = 100;
											}
											else {
												candidate[AppData.FUKIDASHI_GYAA]	= 100;
											}
										}

										// Both rates are STATUS_HUNGER as a percentage of its
										// limit, before and after the damage. A value of 50 out of
										// 200 gives 25, and 20 damage makes it 15.
										int rate = target.GetStatus(Fighter.STATUS_HUNGER) * 100 / target.GetStatusLimit(Fighter.STATUS_HUNGER)[1];	// 満腹度
										int rate2 = (target.GetStatus(Fighter.STATUS_HUNGER) - damage) * 100 / target.GetStatusLimit(Fighter.STATUS_HUNGER)[1];	// ダメージを受けた後の満腹度
										// For air units, a first drop to 0 or below adds the MAZUI
										// weight. Both rates are then reset to 100, and if the
										// damage exceeds the status, rate2 is taken from the
										// airplane durability left over.
										if(target.airplane_ != null) {
											if(rate > 0 && rate2 <= 0) {
												candidate[AppData.FUKIDASHI_MAZUI]	= 300;
											}

											rate = rate2 = 100;
											if (target.GetStatus(Fighter.STATUS_HUNGER) > 0) {
												rate = 100;
											}
											int sub = target.GetStatus(Fighter.STATUS_HUNGER) - damage;
											if(sub <= 0) {
												rate2 = (target.airplane_.durability_ + sub) * 100 / target.airplane_.GetDurabilityMax(false);
											}
										}
										// YABAI is offered when the unit was already under 30
										// percent and ends at 30 or less.
										if(rate2 <= 30 && rate < 30) {
											// ピンチ
											candidate[AppData.FUKIDASHI_YABAI] = 300;
										}

										int max = 0;
										for(int n2=0; n2<candidate.Length; n2++) {
											if(max < candidate[n2]) {
												max = candidate[n2];
											}
										}
										// The chance of showing any bubble comes from Graph.Easing
										// over the top weight minus 100.
										int fukidashiRate = Graph.Easing(60, 100, 100, max-100, 0);
										if(Util.Random(100) < fukidashiRate) {
											// Candidates below half the top weight are dropped
											// before the weighted pick. With a top of 1000,
											// weights of 100 and 300 both fall below 500 and are
											// removed.
											for(int n2=0; n2<candidate.Length; n2++) {
												if(candidate[n2] < max / 2) {
													candidate[n2] = 0;
												}
											}

											int result = Util.RandomChoice(candidate);
											if(result != -1) {
												target.unit_.SetFukidashi(result);

												// For the KARUI bubble, the passive log is scanned
												// for the first entry that passes the three-field
												// check, and if one is found a shortfall message is
												// queued. The event runs only once.
												if(result == AppData.FUKIDASHI_KARUI) {
													Vector v = GetPassiveUnitLog(target.unit_);
													string message = null;
													for(int n2=0; n2<v.Size(); n2++) {
														int[] log = (int[])v.ElementAt(n2);
														// 受動、致命的、1回目
														if(log[0] == 0 && log[4] == 1 && log[3] > 110) {
															message = BattleForm.LT("<co=255,0,0>しかし、威力が足りなかった…</co>");
															break;
														}
													}

													if(message != null) {
														cmdBox_.AddScriptMessage(message);
													}

													if(!apdat_.CheckAlreadyEvent(480)) {
														apdat_.ExecEvent(480, target.GetNameP());
													}
												}
											}
										}
									}

									targetFighter.SetSilhouette(bullet.GetAttributeColor());
									// The damage is taken from the same STATUS_HUNGER value the
									// bubble rates were measured against. A damage number with a
									// small random horizontal offset follows.
									target.SubStatus(Fighter.STATUS_HUNGER, damage, false);
									apdat_.AddEffectDamage(targetView, targetFighter, damage, bullet.critical_[n], (int)x, (int)y, ((int)z)+10, depth+20000, Util.Random(10)-5, 0, 10);
									mobTarget.accumulatedDamage_ += damage;

									// Viewport shake applies only in the crash state. In state 6
									// the fighter and its status box shake instead, with the scale
									// capped at 1.
									if(state_ == STATE_CRASH) {
										int scale = bullet.GetShakeScale();
										if(scale > 0) {
											targetView.SetShake(scale);
										}
									}

									if(state_ == 6) {
										int vb = AppData.ClampMax(bullet.GetShakeScale(), 1);
										targetFighter.Shake(vb);
										StatusBox targetStBox = targetFighter.unit_.GetStatusBox();
										if(targetStBox != null) {
											targetStBox.Shock(vb);
										}
									}

									// Every damaging hit adds one to the bad-enchant hit count and
									// adds each bad-enchant chance the bullet carries.
									target.badEnchantRatioNum_ ++;
									for(int n2=0; n2<target.badEnchantRatio_.Length; n2++) {
										target.badEnchantRatio_[n2] += target.GetEnchantRatio(n2, 0, bullet.badEnchantRatio_[n2], bullet.from_);
									}
								}

								// The current battleTarget_ skill's sound and target effect repeat
								// for every target hit.
								if(battleTarget_.skill_ != null && battleTarget_.skill_.seTarget_ != -1) {	// スキル発動音
									apdat_.PlaySe(battleTarget_.skill_.seTarget_);
								}
								if(battleTarget_.skill_ != null && battleTarget_.skill_.effectTarget_ != -1) {
									// スキル効果
									SkillData sk = battleTarget_.skill_;
									int[] effectPosition = GetEffectPosition(mobTarget);
									// For skills with check 8, the first three coordinates of the
									// effect position are replaced with the stored impact point.
									if(sk.Check(8)) { //「吸収」ポテンシャル持ち
										JSystem.Arraycopy(targetFighter.enchantPotenceImpactPoint_, 0, effectPosition, 0, 3);
									}

									Effect effect = apdat_.AddEffectObject(targetView, targetFighter, battleTarget_.skill_.effectTarget_, effectPosition[0], effectPosition[1], effectPosition[2], effectPosition[3]);
									effect.arg_ = battleTarget_.skill_; // スキルの情報をエフェクトに伝える
								}

								if(bullet.shockVector_ != null) {
									targetFighter.Shock(bullet.shockVector_[0], bullet.shockVector_[1], bullet.shockVector_[2]);
								}
								// After the hit, the action info switches to the damage situation,
								// with the target's aura level 2.
								target.SetActionInfo(null, -1, null, null, target.GetUseAuraLevel(2), bullet.from_, bullet.GetArmsCategory(), Fighter.SITUATION_DAMAGE);
								targetFighter.enchantPotenceImpactPoint_ = null;

								// 墜落
								if(target.GetDurability() <= 0) {
									// Crash mode is entered with a flag saying whether the crash
									// screen is showing. The kill is then credited, logged, and
									// announced with the total damage and a downed or destroyed
									// message.
									target.CrashMode(state_ == STATE_CRASH);	// 死亡演出用の処理も一緒にやる

									ShootDown(bullet.from_.unit_, mobTarget);

									// 受動ログの加工
									AddPassiveUnitLog(mobTarget, 3, 0);

									int damageTotal = GetTotalDamage(mobTarget);
									cmdBox_.AddScriptMessage(StringUtil.Replace(BattleForm.LT("<0>に<co=255,0,0><1></co>のダメージ"), mobTarget.GetName() + "\t" + damageTotal));
									cmdBox_.AddScriptMessageWait(20);
									if(mobTarget.type_ == FieldUnit.TYPE_BATTLESHIP) {
										cmdBox_.AddScriptMessage(StringUtil.Replace(BattleForm.LT("<0>を撃破!!"), mobTarget.GetNameP()));
									}
									else {
										cmdBox_.AddScriptMessage(StringUtil.Replace(BattleForm.LT("<co=0,112,192><0></co>は<co=255,0,0>墜落</co>した…"), mobTarget.GetNameP()));
									}
								}
							}
						}
						else {
							// Outside the explosion phase, frame_ counts up toward
							// hitStruckDelay_.
							bullet.frame_ ++;
						}
					}
				}

				// もういらない球を片付ける
				for(int i=apdat_.bullets_.Size()-1; i>=0; i--) {
					// Ended bullets are removed in reverse after the whole pass, so indices stay
					// valid during the loop above.
					Bullet bullet = (Bullet)apdat_.bullets_.ElementAt(i);
					if(bullet.state_ == Bullet.STATE_TIMES_END) {
						apdat_.bullets_.RemoveElementAt(i);
					}
				}

				// スクリプトを実行する
				if(script_.Size() > 0) {
					// In these states Script() runs only when no field script is queued.
					ExecFieldScript();
				}
				else {
					Script();
				}

				// 視点移動
				for(int i=0; i<apdat_.viewportList_.Size(); i++) {
					// Viewports that are visible and not following a target drift by their camera
					// speed each frame.
					Viewport viewport = (Viewport)apdat_.viewportList_.ElementAt(i);
					if(viewport.visible_ && !viewport.isCameraFollow_) {
						viewport.AddCamera(viewport.cameraSpeed_[0], viewport.cameraSpeed_[1], viewport.cameraSpeed_[2]);
					}
				}
			}
			else if(state_ == 8) {
				// Photo mode runs at a target of 30 fps. Soft label 39 returns to the command box
				// in front-command mode.
				photoFrame_ ++;
				formMan_.SetTargetFps(30);
				if(apdat_.IsPushSoftLabel(39)) {	// フォトモードサスペンド
					cmdBox_.SetMode(CmdBox.MODE_COMMAND_FRONT);
					ChangeState(STATE_COMMANDBOX);
				}
				else if(photoMode_ == 0) {
					// 写真フレームインスキップ
					if(photoFrame_ > 10) {
						SetPhotoMode(1);
					}
				}
				else if(photoMode_ == 1) {
					// フレーム待機
					if(photoTargetOnKeyTime_ != -1) {
						// p is the key time's offset within one cycle of interval plus margin.
						// Shifted back by half the margin, it is scaled onto the gauge: with
						// interval 1000, margin 200, gauge length 10 and a press 600 after the
						// start, p is 600 and the slot is 500 * 10 / 1000 = 5.
						long p = (photoTargetOnKeyTime_ - photoTargetBeginTime_) % (photoTargetInterval_ + photoTargetMargin_);
						int v = (int)((p-photoTargetMargin_/2) * photoTargetGauge_.Length / photoTargetInterval_);

						CreatureData c = photoUnit_.fighter_.creature_;

						// The slot is clamped into the gauge. The rank is the gauge value minus 1,
						// so a gauge value of 0 gives rank -1, which means no rank and no points.
						photoTarget_ = AppData.Clamp(v, 0, photoTargetGauge_.Length - 1);
						photoRank_ = photoTargetGauge_[photoTarget_] - 1;
						photoPointAdd_ = 0;
						if(photoRank_ != -1) {
							// The points are the rank's base plus a flat photo bonus, increased by
							// the bonus percentage and capped at the creature's remaining room.
							// For example, 10 + 2 = 12, plus 50 percent is 18, and with room for
							// 15 the result is 15.
							photoPointAdd_ = CreatureData.PHOTORANKPOINT[photoRank_] + activeUnit_.fighter_.enchantPotence_[SkillData.CMDID_PHOTO].GetNumber();
							photoPointAdd_ += photoPointAdd_ * activeUnit_.fighter_.enchantPotence_[SkillData.CMDID_PHOTO].GetPercent() / 100;

							photoPointAdd_ = AppData.ClampMax(photoPointAdd_, c.GetPhotoPointMax() - c.photoPoint_);
						}
						photoPointAddMax_ = photoPointAdd_;


						apdat_.PlaySe(8);

						if(photoRank_ != -1) {
							// ベストショット
							if(photoRank_ >= c.photoBestRank_) {
								if(c.photoBestRank_ == -1) {
									// 初めてのベストショット
									c.photoNew_ = true;
								}
								// A rank equal to or above the best replaces the best shot. The
								// first best shot also sets photoNew_.
								c.photoBestChara_ = activeUnit_.fighter_.pilot_.id_;
								c.photoBestRank_ = photoRank_;
								c.photoBestStage_ = this.field_.stage_.id_;
							}

							c.photoCount_ ++;
							apdat_.save_.ints[SecureIntIndex.INDEX_PHOTO_COUNT] ++;
						}

						// The points go straight into the save counter, while the creature's own
						// points fill one at a time during the frame-out.
						if(photoPointAdd_ > 0) {
							apdat_.save_.ints[SecureIntIndex.INDEX_PHOTOPOINT] += photoPointAdd_;
							apdat_.UpdatePhotoBonus();	// ボーナス更新
						}

						SetPhotoMode(2);
					}
				}
				else if(photoMode_ == 2) {
					// フレームアウト
					int photoFrame = photoFrame_ - 8;
					// The frame-out counts from photoFrame_ - 8. The speed starts at 4, eases from
					// 4 to 18 over frames 5 to 14, and eases down to 0 from frame 20.
					if(photoFrame >= 0) {
						if(photoFrame == 0) {
							photoSpeed_ = 4;
						}
						if(5 <= photoFrame && photoFrame < 15) {
							photoSpeed_ = Graph.Easing(4, 18, 10, photoFrame-5, -80);
						}
						if(20 <= photoFrame) {
							photoSpeed_ = Graph.Easing(18, 0, 5, photoFrame-20, 80);
						}
					}
					photoY_ += photoSpeed_;

					CreatureData c = photoUnit_.fighter_.creature_;
					if(photoFrame == 45) {
						apdat_.PlaySe(23);
					}

					// An unranked photo finishes at frame 45. A ranked one moves one point per
					// frame into the creature from frame 47, capped at its maximum, and finishes
					// when none are left.
					if(photoRank_ == -1) {
						if(photoFrame == 45) {
							photoFin_ = true;
						}
					}
					else if(photoFrame > 46) {
						if(photoPointAdd_ > 0) {
							photoPointAdd_ --;
							c.photoPoint_ = AppData.ClampMax(c.photoPoint_ + 1, c.GetPhotoPointMax());
						}
						else {
							photoFin_ = true;
						}
					}

					// The finish needs PAD_2 once the animation is done, and the rank decides
					// which one-time event runs.
					if(photoFin_ && canvas_.CheckKeyPulse(Canvas.PAD_2)) {
						if(photoRank_ == -1) {
							if(!apdat_.CheckAlreadyEvent(532)) {
								apdat_.ExecEvent(532);
							}
						}
						else {
							if(!apdat_.CheckAlreadyEvent(531)) {
								apdat_.ExecEvent(531);
							}
						}

						// An item photo without medals clears the inventory slot and uses up one
						// stock item. Otherwise photoMedal_ medals are spent and counted.
						if(photoItemIndex_ != -1 && photoMedal_ <= 0) {
							apdat_.advInventory_[photoItemIndex_] = null;
							apdat_.SubStockItem(photoItem_.id_, 1);
						}
						else {
							apdat_.SubMedal(photoMedal_, 4);
							Counter.CountUp(Counter.Type.Photo, photoMedal_);
						}

						if(photoRank_ != -1) {
							apdat_.TrialCountUp(6);
						}

						// ターン終了
						AddScriptTurnEnd();
						AddScriptState(BattleForm.STATE_SELECT);
						// The queued turn end and return to selection run as scripts while the
						// state is STATE_ACTION.
						ChangeState(STATE_ACTION);
					}
				}
			}

			// Per-unit timers, token animation, speech bubbles, crash animation outside the crash
			// screen, and the barrier or recoil counters all advance here.
			for(int grp=0; grp<groups_.Length; grp++) {
				for(int n=0; n<groups_[grp].units_.Length; n++) {
					FieldUnit fu = groups_[grp].units_[n];
					if(fu == null) continue;
					fu.frame_ ++;
					Fighter token = fu.token_;
					// The token animates only in the normal state, or in an attack whose animation
					// loops.
					if(token.state_ == Fighter.STATE_NORMAL || (token.state_ == Fighter.ATTACK && token.IsLoopAttackAnimation())) {
						fu.token_.frame_ ++;
					}

					fu.UpdateFukidashi();	// フキダシアイコンの更新

					if(state_ != STATE_CRASH) {
						Fighter fighter = fu.fighter_;
						if(fighter.state_ == Fighter.STATE_CRASH) {
							fighter.Crash();
						}
					}

					if(fu.fighter_.defenseEffectFrame_ != -1) {
						fu.fighter_.defenseEffectFrame_ ++;
					}
				}
			}
			// UpdateAura runs after the unit counters have advanced.
			UpdateAura();

			if(state_ != STATE_CRASH) {
				// Outside the crash state, vapour entries with v[11] at -1 scroll with the first
				// command view. An entry flagged in v[10] moves only one unit in the scroll
				// direction for that frame: a scroll of 6 moves v[0] by 1 and v[4] by 6.
				int scrollSpeed = commandView_[0].scrollSpeed_;
				for(int i=0; i<apdat_.vapourList_.Size(); i++) {
					int[] v = (int[])apdat_.vapourList_.ElementAt(i);
					if(v[11] != -1) continue;
					if(v[10] == 1) {
						v[0] -= scrollSpeed / JMath.Abs(scrollSpeed);
						v[10] = 0;
					}
					else {
						v[0] -= scrollSpeed;
					}
					v[4] -= scrollSpeed;
				}
			}

			// Viewportの更新
			if(state_ == STATE_CRASH) {
				for(int i=0; i<apdat_.viewportList_.Size(); i++) {
					Viewport viewport = (Viewport)apdat_.viewportList_.ElementAt(i);
					viewport.EndUpdate();
				}
			}
			else {
				// Effects tied to player fighters are shifted against the scroll on the UI layer
				// before the command views end their update.
				for(int i=0; i<apdat_.effectObjects_.Size(); i++) {
					Effect effect = (Effect)apdat_.effectObjects_.ElementAt(i);
					if(effect.fighter_ != null && effect.fighter_.unit_.GetGroupType() == FieldUnit.GROUP_PLAYER) {
						effect.Move(-commandView_[0].scrollSpeed_, 0, 0, Effect.LAYER_UI);
					}
				}

				for(int i=0; i<commandView_.Length; i++) {
					commandView_[i].EndUpdate();
				}
			}

			bool continueFrame = true;

			// Key() runs only when frameCount is 0, and its result becomes the return value unless
			// a later Push returns first.
			if(frameCount == 0) {
				continueFrame = Key();
			}

			UpdateViewportPosition();

			if(battleResult_ != -1) {
				battleResultFrame_ ++;
				// A win opens the result after 30 frames. A loss, draw, retire or time-out opens
				// after 2, and its banner is pushed on frame 1.
				int openMenu = 30;
				if(battleResult_ == 1 || battleResult_ == BattleForm.RES_DRAW || battleResult_ == RES_RETIRE || battleResult_ == RES_NIGHTMAREBALANCE) {
					// 負け、引き分け、リタイアのとき
					openMenu = 2;
					if(battleResultFrame_ == 1) {
						// 画面中央にバナーを表示する
						int[] screen = GetViewScreen();
						SubForm banner = new SubForm(32, 0, screen[1] + (screen[3]-26)/2);
						if(battleResult_ == RES_LOSE) {
							banner.arg1_ = 1;
							banner.arg2_ = 1;
							banner.text_ = LT("全滅しました…");
						}
						else if(battleResult_ == RES_DRAW) {
							banner.arg1_ = 0;
							banner.text_ = LT("撤退しました");
						}
						else if(battleResult_ == RES_RETIRE) {
							banner.arg1_ = 1;
							banner.arg2_ = 1;
							banner.text_ = LT("護衛失敗しました…");
						}
						else if(battleResult_ == RES_NIGHTMAREBALANCE) {
							banner.arg1_ = 1;
							banner.arg2_ = 1;
							banner.text_ = LT("時間切れ…");
						}

						// In the arena, the banner's arg2_ is forced to 0.
						if(apdat_.battleArenaTeam_ != null) {
							// アリーナ用の時は音を消す
							banner.arg2_ = 0;
						}

						Push(banner);
					}
				}

				// One frame before the menu opens, the enemy's quest or event script for a win or
				// a loss runs. The quest script is checked first, and the main enemy's creature id
				// plus 10000 is stored as the event NPC.
				if(battleResultFrame_ == openMenu - 1) {
					FieldGroup enemy = groups_[1];
					int[][] battleResultScript = null;
					if(enemy.battleScriptQuest_ != null) {
						if(battleResult_ == RES_WIN) {
							battleResultScript = enemy.battleScriptQuest_.data_.bossWinScript_;
						}
						else {
							battleResultScript = enemy.battleScriptQuest_.data_.bossLoseScript_;
						}
					}
					else if(enemy.battleScriptEvent_ != null) {
						if(battleResult_ == RES_WIN) {
							battleResultScript = enemy.battleScriptEvent_.winScript_;
						}
						else {
							battleResultScript = enemy.battleScriptEvent_.loseScript_;
						}
					}

					if(battleResultScript != null && battleResultScript.Length > 0) {
						FieldUnit mainEnemy = enemy.GetMainUnit();

						string message = null;
						if(mainEnemy != null) {
							apdat_.save_.ints[SecureIntIndex.INDEX_EVENT_NPC_ID] = 10000 + mainEnemy.fighter_.creature_.id_;
							message = mainEnemy.fighter_.GetNameLong();
						}
						apdat_.ExecuteScript(battleResultScript, false, message, null, 0);
					}
				}

				if(battleResultFrame_ >= openMenu) {
					// Jumping to 100 keeps the frame-1 and openMenu - 1 checks from matching
					// again.
					battleResultFrame_ = 100;

					// 勝ち
					if(battleResult_ == RES_WIN) {
						FieldGroup player = groups_[0];
						FieldGroup enemy = groups_[1];

						FormBase backTo = null;
						// Arena battles return to frmGame_ and record the arena result. Other
						// battles return to the field and mark that they came back from battle.
						if(apdat_.battleArenaTeam_ != null) {
							backTo = apdat_.frmGame_;
							apdat_.battleArenaResult_ = battleResult_ == RES_WIN? 1: 0;
						}
						else {
							backTo = apdat_.frmField_;
							apdat_.frmField_.returnFromBattle_ = true;
						}

						Field field = apdat_.field_;
						// Only the enemy and left offscreens are disposed here.
						if(offEnemy_ != null) {
							offEnemy_.Dispose();
						}
						offEnemy_ = null;

						if(offLeft_ != null) {
							offLeft_.Dispose();
						}
						offLeft_ = null;

						// The result form's title is chosen from battleResult_.
						ResultForm resultForm = new ResultForm();
						if(battleResult_ == RES_WIN) {
							resultForm.Start(backTo, ResultForm.TITLE_VICTORY, field.data_, field.stage_, field.quest_);
						}
						else if(battleResult_ == RES_LOSE) {
							resultForm.Start(backTo, ResultForm.TITLE_DEFEAT, field.data_, field.stage_, field.quest_);
						}
						else if(battleResult_ == RES_DRAW) {
							resultForm.Start(backTo, ResultForm.TITLE_DRAW, field.data_, field.stage_, field.quest_);
						}
						else if(battleResult_ == RES_RETIRE) {
							resultForm.Start(backTo, ResultForm.TITLE_RETIRE, field.data_, field.stage_, field.quest_);
						}
						else if(battleResult_ == RES_NIGHTMAREBALANCE) {
							resultForm.Start(backTo, ResultForm.TITLE_NIGHTMAREBALANCE, field.data_, field.stage_, field.quest_);
						}

						Character[] battleTeam = apdat_.battleTeam_;
						// Challenge stages list 2 team slots and other stages 3. Members that are
						// missing or not present are skipped.
						int teamLength = field.stage_.IsChallenge()? 2: 3;
						for(int n=0; n<teamLength; n++) {
							if(battleTeam[n] == null || battleTeam[n].state_ != Character.STATE_EXIST) continue;

							FieldUnit unit = null;
							// A member that has a field unit gets that unit's acquired experience,
							// otherwise it is added as a pilot with 0. If several units share a
							// pilot, the last one wins.
							for(int n2=0; n2<player.unitList_.Size(); n2++) {
								FieldUnit pu = (FieldUnit)player.unitList_.ElementAt(n2);
								if(battleTeam[n] == pu.fighter_.pilot_) {
									unit = pu;
								}
							}

							if(unit != null) {
								resultForm.AddUnit(unit, unit.acquireExp_);
							}
							else {
								resultForm.AddPilot(battleTeam[n], 0);
							}
						}

						if(battleResult_ == RES_WIN) {
							// 経験値を追加
							resultForm.SetExp(enemy.dropExp_);

							// アイテムを追加
							for(int n=0; n<enemy.dropItems_.Size(); n++) {
								DataPack item = (DataPack)enemy.dropItems_.ElementAt(n);
								resultForm.AddItem(item);

								// Item drops are marked isCollectRandomQuest_ as they are added.
								if(item.type_ == DataPack.TYPE_ITEM) {
									item.GetItemData(true).isCollectRandomQuest_ = true;
								}
							}

							// 戦闘後ボーナスアイテムを追加
							int packedItem = -1;
							// The bonus item comes from the quest data first, then from the event
							// script. teamLength is reused as the number of regular items kept: 4
							// minus the bonus count, never below 0, so 1 bonus keeps 3.
							int item0Num = 0;
							if(enemy.battleScriptQuest_ != null && enemy.battleScriptQuest_.data_.dropItem_ != -1) {
								packedItem = enemy.battleScriptQuest_.data_.dropItem_;
								item0Num = enemy.battleScriptQuest_.data_.dropItemNum_;
							}
							else if(enemy.battleScriptEvent_ != null && enemy.battleScriptEvent_.item_ != -1) {
								packedItem = enemy.battleScriptEvent_.item_;
								item0Num = enemy.battleScriptEvent_.itemNum_;
							}

							teamLength = 4 - item0Num;
							if(teamLength <= 0) teamLength = 0; 
							Vector items = resultForm.items_;

							// シャッフルする
							for(int n=0; n<items.Size(); n++) {
								// Each position is swapped with a random one, so that items of
								// equal rank come out of the sort in random order.
								Util.ArrayChange(items, n, Util.Random(items.Size()));
							}

							// ソートアルゴリズムは適当
							int[] ranks = new int[items.Size()];
							// Money ranks 1000, items rank by GetRank, and anything else ranks 0.
							for(int n=0; n<items.Size(); n++) {
								DataPack item = (DataPack)items.ElementAt(n);
								if(item.type_ == DataPack.TYPE_GET_MONEY) {
									ranks[n] = 1000;
								}
								else if(item.type_ == DataPack.TYPE_ITEM) {
									ranks[n] = item.GetItem().GetRank();
								}
							}
							// The bubble sort pushes higher ranks to the front and only swaps
							// strictly smaller neighbours, so ties keep their shuffled order.
							for(int n=0; n<items.Size()-1; n++) {
								for(int n2=items.Size()-1; n2>n; n2--) {
									if(ranks[n2-1] < ranks[n2]) {
										Util.ArrayChange(items, n2-1, n2);
										Util.ArrayChange(ranks, n2-1, n2);
									}
								}
							}

							// Only when there is a bonus item are the lowest-ranked items trimmed
							// to teamLength. The bonus items are then unpacked with the stage
							// attribute and added with the extra flag set.
							if(packedItem != -1) {
								while(items.Size() > teamLength) {
									items.RemoveElementAt(items.Size()-1);
								}

								for(int n=0; n<item0Num; n++) {
									DataPack item = apdat_.UnpackElements(packedItem, 0, field_.stage_.GetAttribute());
									resultForm.AddItem(item, true);
								}
							}
						}

						// A win ends the frame here by returning the result of pushing the result
						// form.
						return Push(resultForm);
					}

					// Results other than a win fade to the result screen instead.
					SetFade(BattleForm.FADE_BATTLE_TO_RESULT);
				}
			}

			// The value is true unless Key() returned false on a frame with frameCount 0.
			return continueFrame;
		}
	}
}
