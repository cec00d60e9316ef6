/*
 * Runs a queue of battle-map script commands held in script_. Each entry is an object[] that pairs
 * an int[] (type code, visit counter, then per-type arguments) with an object[] of references.
 * ExecFieldScript works on the head of the queue. A command that finishes removes itself and the
 * loop goes straight on to the next one in the same call. A command that needs more time leaves
 * the switch and ends the call, and is revisited on the next call with its counter one higher.
 * Many commands queue further commands through the AddScript helpers, so a turn focus or a skill
 * use expands into messages, waits, effects and state changes that share activeUnit_, card_,
 * aiLockOn_, cmdBox_ and insertScriptIndex_.
 */
using System;
using main;
using game;
using java.lang;
using java.util;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graph;
using data;
using kairo;
using game.field;
using bririlin.unity;

namespace form
{
	public partial class BattleForm : MyFormBase
	{
		//==================================================
		/**
		* 戦場（バトルマップ）スクリプトの実行
		*/
		public void ExecFieldScript()
		{
			// An empty queue returns at once. A waiting command ends the call through the switch's
			// break followed by the break after the switch, so one call can finish any number of
			// instant commands in a row but holds at the first command that has to wait.
			while (this.script_.Size() > 0)
			{
				// Each command is handled with insertScriptIndex_ at 1. The skill and
				// focus-enchant steps lower it to 0 while they queue commands. The finally block
				// puts it back to -1 on every exit, including continue and exceptions.
				this.insertScriptIndex_ = 1;
				
				try
				{
					// The head is read but not removed. Each case decides when to take it off,
					// with RemoveElementAt(0) or, in the skill case, RemoveElement(command).
					object[] command = (object[])this.script_.FirstElement();
					int[] cmdInt = (int[])command[0];
					object[] cmdObject = (object[])command[1];
					// state is the visit count before this visit: 0 on the first visit, 1 on the
					// second, and so on. The stored counter is raised before the switch, so a case
					// that jumps state must also write cmdInt[1] itself, as the focus case does.
					int type = cmdInt[0];
					int state = cmdInt[1];
					cmdInt[1]++;
					switch (type)
					{
						//スクリプトを実行しない
						case SCR_WAIT:
						{
							// cmdInt[2] is the number of visits to hold. With 10, the visits with
							// state 0 to 9 break. The eleventh visit, with state 10, removes the
							// wait and goes on to the next command in the same call.
							if (state >= cmdInt[2])
							{
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//メッセージ
						case SCR_MESSAGE:
						{
							// Message commands are handed to the command box and removed at once,
							// without waiting for the text. Waiting is done by the push and
							// message-wait commands, which poll IsEmptyScript.
							this.cmdBox_.AddScriptMessage((string)cmdObject[0], cmdInt[2]);
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//メッセージクリア
						case SCR_CLRMSG:
						{
							this.cmdBox_.AddScriptClearMessage();
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//メッセージ・プッシュ
						case SCR_MSGPUSH:
						{
							// The push is handed over only on the first visit. Later visits poll
							// the command box until its script list is empty.
							if (state == 0)
							{
								this.cmdBox_.AddScriptMessagePush();
							}
							
							if (this.cmdBox_.IsEmptyScript())
							{
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//ウェイト
						case SCR_MSGWAIT:
						{
							// The wait is dropped without handing anything to the command box when
							// the command right behind it has type code 4.
							if (1 < this.script_.Size())
							{
								int[] beforeCmdInt = (int[])((object[])this.script_.ElementAt(1))[0];
								
								if (beforeCmdInt[0] == 4)
								{
									this.script_.RemoveElementAt(0);
									continue;
								}
							}
							
							// cmdInt[2] of -1 uses the default wait, and any other value is passed
							// on as the wait length. Either one is queued only on the first visit,
							// while the polling below runs on every visit.
							if (state == 0)
							{
								//待ち時間が指定されていない
								if (cmdInt[2] == -1)
								{
									this.cmdBox_.AddScriptMessageWait();
								}
								else
								{
									this.cmdBox_.AddScriptMessageWait(cmdInt[2]);
								}
							}
							
							if (this.cmdBox_.IsEmptyScript())
							{
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//se
						case SCR_SE:
						{
							this.apdat_.PlaySe(cmdInt[2]);
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//noticeの変更
						case SCR_NOTICE:
						{
							
							//0f目はメッセージの変更
							if (state == 0)
							{
								// cmdInt[2] equal to 1 gives true as the second argument. From the
								// second visit on, the command waits until noticeText_ has gone
								// back to null.
								this.SetNoticeMessage((string)cmdObject[0], cmdInt[2] == 1 ? true : false);
							}
							else
							{
								//通知が消えたら終了
								if (this.noticeText_ == null)
								{
									this.script_.RemoveElementAt(0);
									continue;
								}
							}
							
							break;
						}
						
						
						//コマンドボックスの情報を変更する
						case SCR_COMMAND_BOX:
						{
							//モードの設定
							if (cmdInt[2] != -1)
							{
								// Each of cmdInt[2], [3] and [4] is -1 to leave the mode, activity
								// or visibility as it is. For [3] and [4], 1 means true and any
								// other value false. All three are applied in one visit.
								this.cmdBox_.SetMode(cmdInt[2]);
							}
							
							//アクティブの設定
							if (cmdInt[3] != -1)
							{
								this.cmdBox_.SetActive(cmdInt[3] == 1 ? true : false);
							}
							
							//表示の設定
							if (cmdInt[4] != -1)
							{
								this.cmdBox_.SetVisible(cmdInt[4] == 1 ? true : false);
							}
							
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//戦闘不能
						case SCR_FIGHTER_STATE:
						{
							// The fighter is switched to the state in cmdInt[2]. Only state 3 adds
							// a follow-up: a defeat message, picked by whether the unit type is 2,
							// and then a message wait.
							game.Fighter fg = (game.Fighter)cmdObject[0];
							fg.ChangeState(cmdInt[2]);
							
							if (cmdInt[2] == 3)
							{
								if (fg.unit_.type_ == 2)
								{
									this.AddScriptMessage(Replace(MyFormBase.LT("<co=0,112,192><0></co>を撃破!!"), fg.GetNameP()));
								}
								else
								{
									this.AddScriptMessage(Replace(MyFormBase.LT("<co=0,112,192><0></co>は<co=255,0,0>墜落</co>した…"), fg.GetNameP()));
								}
								
								this.AddScriptMessageWait();
							}
							
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//エンチャントの設定
						case SCR_ADD_ENCHANT:
						{
							// cmdInt[2] to [4] are passed through to AddEnchant on the receiving
							// fighter, with a null item.
							game.Fighter from = (game.Fighter)cmdObject[0];
							game.Fighter to = (game.Fighter)cmdObject[1];
							to.AddEnchant(from, cmdInt[2], cmdInt[3], cmdInt[4], null);
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//エンチャントの削除
						case SCR_DEL_ENCHANT:
						{
							game.Fighter tg = (game.Fighter)cmdObject[0];
							this.apdat_.DelEnchant(tg, cmdInt[2]);
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//戦場のイベントインターバル用
						case SCR_EVENT:
						{
							// Group 1 is read as the enemy group here, as in the reinforcement
							// case.
							game.field.FieldGroup enemyGroup = this.groups_[1];
							
							if (state == 0)
							{
								// On the first visit the event script for cmdInt[2] is fetched,
								// and null removes the command at once. Otherwise the script runs
								// and the second visit removes the command, so the event holds the
								// queue for at least one call.
								int[][] script = GetBattleEventScript(cmdInt[2]);
								
								if (script == null)
								{
									this.script_.RemoveElementAt(0);
									continue;
								}
								
								FieldUnit mainUnit = enemyGroup.GetMainUnit();
								string dispName = null;
								
								if (mainUnit != null)
								{
									//戦場に登場するボスの代用
									this.apdat_.save_.ints[6] = (SecureInt)(10000 + mainUnit.fighter_.creature_.id_);
									dispName = mainUnit.fighter_.GetNameLong();
								}
								
								// Any exception from the event script is swallowed. The command is
								// still removed on its next visit.
								try
								{
									this.apdat_.ExecuteScript(script, false, dispName, null, 0);
								}
								catch (System.Exception)
								{}
							}
							else
							{
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//破壊ユニットチェック
						case SCR_TURNEND:
						{
							// TurnEnd is held back until CheckCrashUnit returns false, so crash
							// handling runs to its end before the turn ends. The command is then
							// removed in the same visit.
							if (!this.CheckCrashUnit())
							{
								this.TurnEnd();
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//ターン・オブジェクト待ち
						case SCR_TURNOBJ_WAIT:
						{
							// Holds the queue while CheckTurnObjectUpdating reports true.
							if (!this.CheckTurnObjectUpdating())
							{
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//フォーカスを移す
						case SCR_FOCUS:
						{
							//０フレーム目の処理
							int range = -80;
							
							// The first visit picks the unit, records its position and books turn
							// progress. Every later visit only moves the camera and steps through
							// the phases below. range puts the fighter 80 lower on x so that it
							// can ease back to its stored x.
							if (state == 0)
							{
								//ターンが先頭のユニットを次のキャラにする
								for (int i = 0; i < this.turnObjects_.Size(); i++)
								{
									// The first turn object that has settled (state 0) gets the
									// turn.
									object[] TURN = (object[])this.turnObjects_.ElementAt(i);
									int[] TURN_INT = (int[])TURN[0];
									
									if (TURN_INT[2] == 0)
									{
										// The active unit comes from the first turn object with 0
										// there. If none has it, activeUnit_ keeps what it held
										// before.
										this.SetActiveUnit((FieldUnit)TURN[1]);
										
										// An enemy-group unit sets cmdInt[5] to 1, and that flag
										// turns on every leader-skip jump further down.
										if (activeUnit_.GetGroupType() == 1)
										{
											cmdInt[5] = 1;	//エネミー・グループの場合はカメラフォーカスをキャラに移す
										}
										
										game.Fighter afg = activeUnit_.fighter_;
										// x, y and h are stored as ints in cmdInt[2], [3] and [4]
										// before x is shifted, so the easing below has a fixed
										// target.
										cmdInt[2] = (int)(afg.x_);
										cmdInt[3] = (int)(afg.y_);
										cmdInt[4] = (int)(afg.h_);
										afg.x_ += range;
										break;
									}
								}
								
								//ターン経過
								if (activeUnit_.GetGroupType() == 0)
								{
									// Turn progress is kept in hundredths. Each friendly action
									// adds 25 to turnDecimal_. Reaching 100 or more
									// calls PassageTurn instead of storing the sum.
									int nt = field_.turnDecimal_ + 25;
									
									if (nt < 100)
									{
										field_.turnDecimal_ = nt;
									}
									else
									{
										// Example: a turnDecimal_ of 75 gives 100, so PassageTurn
										// runs. A false result queues a wait of 10 and result
										// change 4, and drops the focus command without choosing
										// an action.
										bool turnoutInBattle = field_.PassageTurn();
										
										if (!turnoutInBattle)
										{
											//戦闘中のターン制限
											this.AddScriptWait(10);
											this.AddScriptChangeResult(4);
											this.script_.RemoveElementAt(0);
											continue;
										}
									}
								}
							}
							
							//カメラ移動
							bool isLeaderSkip = cmdInt[5] == 1 ? true : false;
							// mx is eased from the shifted start (stored x minus 80) toward the
							// stored x over 5 steps, one step ahead of state. speed_ is set to the
							// gap between that point and the fighter's current x.
							float mx = Graph.Easing(cmdInt[2] + range, cmdInt[2], 5, state + 1, 80);
							activeUnit_.fighter_.speed_ = mx - activeUnit_.fighter_.x_;
							
							// The camera follows only when the chosen view is visible. Each axis
							// eases from focusCamera_ toward the fighter's x, y and baseH_ over 5
							// steps.
							game.field.Viewport view = this.GetSuitableView(this.activeUnit_, true);
							
							if (view.visible_)
							{
								game.Fighter fg = activeUnit_.fighter_;
								view.camera_[0] = Graph.Easing(this.focusCamera_[0], fg.x_, 5, state, 80);
								view.camera_[1] = Graph.Easing(this.focusCamera_[1], fg.y_, 5, state, 80);
								view.camera_[2] = Graph.Easing(this.focusCamera_[2], fg.baseH_, 5, state, 80);
							}
							
							//リーダースキップ
							if (isLeaderSkip && state < 4)
							{
								// Leader skip moves state straight to the next phase and sets
								// cmdInt[1] to state + 1, so the stored counter agrees with the
								// jump. For an enemy on its first visit, state goes 0, 4, 5, 6, 7
								// in one pass unless enchants stop it at 5. A friendly unit
								// reaches each phase one visit apart.
								state = 4;
								cmdInt[1] = state + 1;
							}
							
							//オーラゲージの増加
							if (state == 4)
							{
								// Only friendly units gain aura here. The amount is 2 times the
								// group's aura speed percent, divided by 100 in integers: 100
								// gives 2, 150 gives 3 and 40 gives 0.
								if (activeUnit_.GetGroupType() == 0)
								{
									this.apdat_.AddAuraGauge(activeUnit_.fighter_.pilot_, (2 * activeUnit_.group_.GetAuraSpeedPercent()) / 100);
								}
							}
							
							//リーダースキップ
							if (isLeaderSkip && state < 5)
							{
								state = 5;
								cmdInt[1] = state + 1;
							}
							
							//エンチャント
							if (state == 5 && this.activeUnit_.fighter_.enchants_.Size() > 0)
							{
								//エンチャントにステート変化があると死亡予定ユニットの削除がおかしくなるので、ここでexecuteしない
								this.insertScriptIndex_ = 0;
								
								// One enchant command is queued per enchant the fighter holds,
								// followed by a single message wait, and the call ends. The focus
								// command's counter already stands at 6, so its next visit starts
								// with the result check.
								for (int i = 0; i < this.activeUnit_.fighter_.enchants_.Size(); i++)
								{
									game.Fighter.Enchant ec = (game.Fighter.Enchant)this.activeUnit_.fighter_.enchants_.ElementAt(i);
									this.AddScriptEnchant(this.activeUnit_, ec);
								}
								
								this.AddScriptMessageWait();
								break;
							}
							
							//リーダースキップ
							if (isLeaderSkip && state < 6)
							{
								state = 6;
								cmdInt[1] = state + 1;
							}
							
							//勝利敗北の判定
							if (state == 6)
							{
								//戦闘の結果を表示し終わっていたら、敗北判定する必要は無い
								bool isJudgeResult = this.CheckAndExecuteResult();
								
								// When CheckAndExecuteResult reports true, this visit stops before
								// fuel, healing and events. The counter has already moved on, so
								// the next visit reaches the action phase.
								if (isJudgeResult)
								{
									break;
								}
								
								game.Fighter fg = activeUnit_.fighter_;
								// Fuel use for the turn and automatic healing happen once per
								// focus, at phase 6, for the active fighter.
								fg.SubFuel(fg.GetFuelConsumeActionTurn());
								fg.AutoHeal();
								
								//機体が不時着案件
								if (fg.airplane_ != null && fg.unit_.GetGroupType() == 0 && fg.pilot_.id_ != 1)
								{
									try
									{
										// At most one of these one-time events fires per turn,
										// checked in this order: fuel at zero, then fuel below
										// 30 percent of its limit, then status 0 below
										// that same percent. Exceptions are swallowed so the turn
										// can go on.
										if (!this.apdat_.CheckAlreadyEvent(147) && fg.status_[1] <= 0)
										{
											this.apdat_.ExecEvent(147, fg.GetNameP());
											this.apdat_.eventNum_[146] = 1;
										}
										else if (!this.apdat_.CheckAlreadyEvent(146) && fg.GetStatus(1) > 0 && fg.GetStatus(1) < (fg.GetStatusLimit(1))[1] * 30 / 100)
										{
											this.apdat_.ExecEvent(146, fg.GetNameP());
										}
										else if (!this.apdat_.CheckAlreadyEvent(275) && fg.status_[0] <= (fg.GetStatusLimit(0))[1] * 30 / 100 && activeUnit_.type_ == 0 && !fg.unit_.IsCompanion())
										{
											this.apdat_.ExecEvent(275, fg.GetNameP());
										}
									}
									catch (System.Exception)
									{}
								}
							}
							
							//リーダースキップ　オート終了
							if (isLeaderSkip && state < 7)
							{
								state = 7;
								cmdInt[1] = state + 1;
							}
							
							//行動
							if (state >= 7)
							{
								// The action phase stops the slide, counts the turn, then hands
								// control on only if the unit is still in front. A skipped turn
								// queues a turn end and state 2. A type 0 unit opens command
								// input, using any pending card_ first. Any other unit goes to
								// ActionAi.
								activeUnit_.fighter_.speed_ = 0;
								++(activeUnit_.turnCount_);
								
								if (activeUnit_.IsExistFront())
								{
									(activeUnit_.records_[5])++;
									
									if (activeUnit_.skipTurn_)
									{
										this.AddScriptTurnEnd();
										this.AddScriptState(2);
									}
									else if (activeUnit_.type_ == 0)
									{
										this.cmdBox_.SetMode(2);
										
										if (this.card_ != null)
										{
											this.cmdBox_.CardUse(this.card_, true);
											this.card_ = null;
										}
										
										this.ChangeState(3);
									}
									else
									{
										this.ActionAi(activeUnit_);
									}
								}
								
								// skipTurn_ is cleared even for a unit that is no longer in front,
								// so a skip lasts for one turn only.
								activeUnit_.skipTurn_ = false;
								this.UpdateBossReinforce();
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//戦場ループステート
						case SCR_STATE:
						{
							// The size check keeps RemoveElementAt(0) from running on an empty
							// queue. In either case the loop moves on to whatever heads the queue
							// after ChangeState.
							this.ChangeState(cmdInt[2]);
							
							if (0 < this.script_.Size())
							{
								this.script_.RemoveElementAt(0);
							}
							
							continue;
						}
						
						
						//ターン・オブジェクト表示フラグ。計算できないのでスクリプト化。
						case SCR_TURNOBJ_SHOW:
						{
							// 1 gives true and any other value false. The pause flag below follows
							// the same rule.
							this.showTurnObjects_ = cmdInt[2] == 1 ? true : false;
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//ターン・オブジェクトポーズフラグ。計算できないのでスクリプト化。
						case SCR_TURNOBJ_PAUSE:
						{
							this.pauseTurnObjects_ = cmdInt[2] == 1 ? true : false;
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//使用したカードの処理(最後の位置から消す）
						case SCR_USE_CARD:
						{
							// The pending card_ is passed with false and then cleared.
							this.cmdBox_.CardUse(this.card_, false);
							this.card_ = null;
							this.script_.RemoveElementAt(0);
							continue;
						}

						
						//スキル
						case SCR_SKILL:
						{
							// cmdInt holds [2] enchant flag, [3] user flag, [4] level or -1, [5]
							// phase, [6] dfdr, [7] abil and [8] status-box effect flag. cmdObject
							// holds [0] user unit, [1] skill, [2] parts, [3] target, [4] the list
							// filled in phase 1 and [5] item.
							bool isEnchant = cmdInt[2] == 1 ? true : false;
							bool isUser = cmdInt[3] == 1 ? true : false;
							bool isNoEffectBehindStatusBox = cmdInt[8] == 1 ? true : false;
							int gain = cmdInt[4];
							int dfdr = cmdInt[6];
							game.field.FieldUnit atk = (game.field.FieldUnit)cmdObject[0];
							SkillData skill = (SkillData)cmdObject[1];
							game.Parts atkPtJ = (game.Parts)cmdObject[2];
							game.field.FieldUnit tg = (game.field.FieldUnit)cmdObject[3];
							ItemData item = (ItemData)cmdObject[5];
							int abil = cmdInt[7];
							
							// Everything this command queues is queued with the index at 0. The
							// command is later removed by reference with RemoveElement, which does
							// not depend on it still being first.
							insertScriptIndex_ = 0;

							//技Level
							if (gain == -1)
							{
								// A level of -1 means the user pilot's level for this skill. It
								// falls back to 1 when there is no user or no pilot.
								gain = 1;
								
								//キャラが死んでいる場合入らない
								if (atk != null && atk.fighter_.pilot_ != null)
								{
									gain = atk.fighter_.pilot_.skillLevel_[skill.id_];
								}
							}
							
							//名前の確定
							string nameSkillOrItem = item != null ? item.name_ : skill.name_;

							//スキルの使用開始表示
							if (isUser)
							{
								//FUELを使う場合
								if (atk != null && skill.fuels_[0] > 0)
								{
									// The user side takes one visit. Fuel is paid when the skill's
									// first fuel entry is above 0. Then the use texts, the sound
									// and the user effect (or a plain message wait) are queued and
									// the command is removed. Commands with the user flag off
									// handle the target side.
									atk.fighter_.SubStatus(1, atk.fighter_.GetFuelConsumeSkill(skill));
								}
								
								//スキルの名称を表示
								if (atk != null)
								{
									this.AddScriptMessage(LT("<0>は<co=0,0,255><1></co>を使った", atk.GetName() + "\t" + nameSkillOrItem));
								}
								
								
								//メッセージ0-2行
								for (int i = 0; i < skill.textUse_.Length; i++)
								{
									this.AddScriptMessage(LT(skill.textUse_[i], atk.GetNameP()));
								}
								
								//スキルの使用開始SE
								if (skill.seUser_ != -1)
								{
									this.AddScriptSe(skill.seUser_);
								}
								
								//特技使用時のアニメーション
								if (skill.effectUser_ != -1)
								{
									//使用者のエフェクト
									this.AddScriptEffect(atk, 0, 0, 0, skill.effectUser_, 34, 0, skill);
								}
								else
								{
									this.AddScriptMessageWait();
								}
								
								this.script_.RemoveElement(command);
								continue;
							}

							//スキルの適用結果表示
							else
							{
								//0f
								if (cmdInt[5] == 0)
								{
									// Phase 0 queues the opening show. If an effect is queued,
									// continue goes back to the head without removing this
									// command, so whatever now leads the queue runs next and this
									// command is revisited in phase 1. With no effect, it falls
									// through to phase 1 in the same visit.
									cmdInt[5] = 1;
									
									//ポテンシャル適用表示
									if (isEnchant)
									{
										for (int i = 0; i < skill.textEnchantPotence_.Length; i++)
										{
											this.AddScriptMessage(LT(skill.textEnchantPotence_[i], tg.GetNameP() + "\t" + nameSkillOrItem));
										}
										
										//効果音（ポテンシャルを与える時）
										if (skill.enchantSeApply_ != -1)
										{
											this.AddScriptSe(skill.enchantSeApply_);
										}
										
										//ステータスボックスアニメーション
										if (skill.enchantStatusBoxApply_ != -1)
										{
											this.AddScriptStatusBox(tg, skill.enchantStatusBoxApply_);
										}
										
										//攻撃対象の動きに合わせてスキルアニメーション
										if (skill.enchantEffectApply_ != -1)
										{
											if (isNoEffectBehindStatusBox)
											{
												this.AddScriptEffectSb(tg, 0, 0, 0, skill.enchantEffectApply_, 34, 0, skill);
											}
											else
											{
												this.AddScriptEffect(tg, 0, 0, 0, skill.enchantEffectApply_, 34, 0, skill);
											}
											
											continue;
										}
									}
									//アニメーション無し
									else
									{
										//攻撃対象効果音（攻撃技、ポテンシャルの場合はなし。味方対象等はOK）
										if (skill.seTarget_ != -1)
										{
											this.AddScriptSe(skill.seTarget_);
										}
										
										//攻撃対象エフェクト
										if (skill.effectTarget_ != -1)
										{
											if (isNoEffectBehindStatusBox)
											{
												this.AddScriptEffectSb(tg, 0, 0, 0, skill.effectTarget_, 34, 0, skill);
											}
											else
											{
												this.AddScriptEffect(tg, 0, 0, 0, skill.effectTarget_, 34, 0, skill);
											}
											
											continue;
										}
									}
								}
								if (cmdInt[5] == 1)
								{
									cmdInt[5] = 2;
									// Position and render fighter are taken before ExecuteSkill
									// runs, so the crash message below names the render fighter
									// from before the skill took effect.
									int[] effPos = GetEffectPosition(tg);
									game.Fighter rfg = GetRenderFighter(tg);
									// ExecuteSkill returns records whose first value is a result
									// code and whose second is a value. null removes the command.
									// An empty array shows a no-effect message, a miss effect and
									// a wait, then removes the command. Any other result goes on.
									int[][] x = tg.fighter_.ExecuteSkill(atk, abil, skill, gain, dfdr, isEnchant, item);
									
									if (x == null)
									{
										//攻撃対象の変更
										this.script_.RemoveElement(command);
										continue;
									}
									
									if (x.Length == 0)
									{
										this.AddScriptMessage(LT("<co=0,112,192><0></co>には効果が無かった", tg.GetNameP()));
										apdat_.AddEffectMiss2(GetEffectView(tg), null, effPos[0], effPos[1], effPos[2], effPos[3]);
										this.AddScriptMessageWait();
										this.script_.RemoveElement(command);
										continue;
									}
									
									
									bool isAddMessageWait = false;
									Vector statusBoxEffects = new Vector();
									Vector escapeEffects = new Vector();
									Vector reduceEffects = new Vector();
									
									//StatusBox追加効果
									if (skill.statusBoxType_ != -1 && x.Length > 0)
									{
										StatusBox sb = tg.GetStatusBox();
										
										if (sb != null && x.Length > 0)
										{
											sb.Effect(skill.statusBoxType_, skill, skill.statusBoxEffect_);
										}
									}
									
									//表示順整理
									for (int i = 0; i < x.Length - 1; i++)
									{
										// The records are sorted by code in ascending order with
										// adjacent swaps from the end, so codes [12, 0, 17] become
										// [0, 12, 17] and messages come out in code order.
										for (int ii = x.Length - 1; ii > i; ii--)
										{
											if (x[ii - 1][0] > x[ii][0])
											{
												main.Util.ArrayChange(x, ii - 1, ii);
											}
										}
									}

									//エフェクト、メッセージの表示
									int dmg = int.MaxValue;
									// int.MaxValue marks a value as absent. Codes 12 and 45 both
									// write dmg, so after the sort the last of them wins, e.g. 45
									// over 12.
									int effectReplacement = int.MaxValue;
									int effectBullet = int.MaxValue;
									bool isNewEffect = false;

									for (int i = 0; i < x.Length; i++)
									{
										int val = x[i][0];
										
										//ステータス変更
										if (val == 0 || val == 1 || val == 10 || val == 11)
										{
											// Codes 0, 1, 10 and 11 go to the status list, 17 to
											// the list kept for phase 2, and 18 to the list of
											// lost enchants. The other codes only set the single
											// values.
											statusBoxEffects.AddElement(x[i]);
										}
										
										//脱出
										if (val == 17)
										{
											escapeEffects.AddElement(x[i]);
										}
										
										//ポテンシャル使用
										if (val == 18)
										{
											reduceEffects.AddElement(x[i]);
										}
										
										//ダメージメッセージ
										if (val == 12)
										{
											dmg = x[i][1];
										}
										
										//HP回復メッセージ
										if (val == 45)
										{
											dmg = x[i][1];
										}
										
										//新システム:エフェクト表示フラグ
										if (val == 20)
										{
											isNewEffect = true;
										}
										
										//兵器補充
										if (val == 55)
										{
											effectReplacement = x[i][1];
										}
										
										//機銃補充
										if (val == 71)
										{
											effectBullet = x[i][1];
										}
									}
									
									
									//ポテンシャル使用表示
									for (int i = 0; i < skill.textUsePotence_.Length; i++)
									{
										this.AddScriptMessage(LT(skill.textUsePotence_[i], tg.GetNameP()));
										isAddMessageWait = true;
									}
									
									//ダメージ演出
									if (dmg != int.MaxValue)
									{
										// A positive dmg shows the damage text and effect and
										// makes the render fighter flash and shake. A dmg of 0 or
										// less shows the no-damage text and a miss effect.
										string sb = null;
										
										if (dmg > 0)
										{
											sb = LT("<co=0,112,192><0></co>にﾀﾞﾒｰｼﾞ!! <co=255,0,0><1></co>");
										}
										else
										{
											sb = LT("<co=0,112,192><0></co>はﾀﾞﾒｰｼﾞを受けなかった");
										}
										
										this.AddScriptMessage(LT(sb, tg.GetNameP() + "\t" + dmg));
										isAddMessageWait = true;
										
										//エフェクトを歪ませる
										float r = main.Util.Random(10) - 5;
										// r is main.Util.Random(10) shifted down by 5, and dur
										// starts at 10. When state_ is not 5, both are halved, so
										// dur becomes 5.
										float dur = 10;
										
										//状態によって歪みを半分にする
										if (this.state_ != 5)
										{
											r /= 2;
											dur /= 2;
										}
										
										if (dmg > 0)
										{
											apdat_.AddEffectDamage(GetEffectView(tg), null, dmg, false, effPos[0], effPos[1], effPos[2], effPos[3], r, 0, dur);
										
											//ダメージを受けたモデルを点滅させる
											game.Fighter trg = GetRenderFighter(tg);
											
											if (trg != null)
											{
												trg.SetSilhouette(Graphics.GetColorOfRGB(0, 0, 0), 5, new int[]{255, 0}, false);
												trg.Shake();
											}
										}
										else
										{
											apdat_.AddEffectMiss(GetEffectView(tg), null, effPos[0], effPos[1], effPos[2], effPos[3]);
										}
									}
									
									//兵器補充
									if (effectReplacement != int.MaxValue)
									{
										this.AddScriptMessage(LT("<co=0,112,192><0></co>の兵器を補充!!", tg.GetNameP()));
										isAddMessageWait = true;
									}
									
									//機銃補充
									if (effectBullet != int.MaxValue)
									{
										this.AddScriptMessage(LT("<co=0,112,192><0></co>の機銃を補充!!", tg.GetNameP()));
										isAddMessageWait = true;
									}
									
									//失ったエンチャント
									for (int i = 0; i < reduceEffects.Size(); i++)
									{
										int[] enc = (int[])reduceEffects.ElementAt(i);
										// Each code 18 record names a skill in its second value,
										// and that skill's lost-enchant texts are shown with the
										// target and the current skill or item name.
										SkillData fs = this.apdat_.skillData_[enc[1]];
										
										for (int ii = 0; ii < fs.textEnchantLost_.Length; ii++)
										{
											this.AddScriptMessage(LT(fs.textEnchantLost_[ii], tg.GetNameP() + "\t" + nameSkillOrItem));
											isAddMessageWait = true;
										}
									}

									//ステータス変動（エネミー撤退での表記位置もここ）
									int baseX = 16;
									// Status displays are stacked 16 apart from the top down
									// around effPos[2]. With 3 records, statusY starts at
									// effPos[2] + 16, then goes to effPos[2] and effPos[2] - 16.
									// With 2 records it starts at + 8. A record that shows nothing
									// still uses up its slot.
									int statusY = effPos[2] + (statusBoxEffects.Size() - 1) * baseX / 2;
									
									for (int i = 0; i < statusBoxEffects.Size(); i++)
									{
										int[] stse = (int[])statusBoxEffects.ElementAt(i);
										
										//ステータスの取得
										int st1 = -1;
										
										// Code 10 maps to the AP display, and codes 1 and 11 to
										// the FP display. Code 0 keeps st1 at -1 and shows nothing
										// here, and so does any record whose value is 0.
										if (stse[0] == 1)
										{
											st1 = 1;
										}
										else if (stse[0] == 10)
										{
											st1 = 0;
										}
										else if (stse[0] == 11)
										{
											st1 = 1;
										}
										
										if (st1 != -1 && stse[1] != 0)
										{
											apdat_.AddEffectStatus(GetEffectView(tg), null, effPos[0], effPos[1], statusY, effPos[3], st1, stse[1]);
											
											string sb = null;
											
											if (st1 == 0)
											{
												if (stse[1] > 0)
												{
													sb = LT("<co=0,112,192><0></co>のAPが回復!! <co=0,112,192>+<1></co>", tg.GetNameP() + "\t" + stse[1]);
												}
												else
												{
													sb = LT("<co=0,112,192><0></co>のAPが減少!! <co=255,0,0>-<1></co>", tg.GetNameP() + "\t" + (JMath.Abs(stse[1])));
												}
											}
											
											if (st1 == 1)
											{
												if (stse[1] > 0)
												{
													sb = LT("<co=0,112,192><0></co>のFPが回復!! <co=0,112,192>+<1></co>", tg.GetNameP() + "\t" + stse[1]);
												}
												else
												{
													sb = LT("<co=0,112,192><0></co>のFPが減少!! <co=255,0,0>-<1></co>", tg.GetNameP() + "\t" + (JMath.Abs(stse[1])));
												}
											}
											
											this.AddScriptMessage(sb);
											isAddMessageWait = true;
										}
										
										statusY -= baseX;
									}
									
									//戦闘不能
									if (tg.fighter_.GetDurability() <= 0)
									{
										// A target at 0 durability or less is put into crash mode
										// and its escape list is cleared, so no escape entries are
										// applied to it in phase 2.
										tg.fighter_.CrashMode(state_ == 5);
										
										//撃破撃墜表記
										if (tg.type_ == 2)
										{
											this.AddScriptMessage(Replace(MyFormBase.LT("<co=0,112,192><0></co>を撃破!!"), rfg.GetNameP()));
										}
										else
										{
											this.AddScriptMessage(Replace(MyFormBase.LT("<co=0,112,192><0></co>は<co=255,0,0>墜落</co>した…"), rfg.GetNameP()));
										}
										
										isAddMessageWait = true;
										escapeEffects.RemoveAllElements();
									}
									
									//撤退
									if (isNewEffect && tg.IsExistFront())
									{
										// Code 20 with the target still in front makes it skip its
										// next turn.
										tg.skipTurn_ = true;
									}
									
									// The escape list is kept in cmdObject[4] for phase 2. When
									// the list is empty, a message wait (only if a message was
									// added), a crash wait and removal end the command. Otherwise
									// control falls through to phase 2 in this same visit.
									cmdObject[4] = escapeEffects;
									
									//効果音（回復時）と撤退の効果時間
									if (escapeEffects.Size() == 0)
									{
										if (isAddMessageWait)
										{
											this.AddScriptMessageWait();
										}
										
										this.AddScriptCrashWait();
										this.script_.RemoveElement(command);
										continue;
									}
								}
								
								if (cmdInt[5] == 2)
								{
									// Phase 2 pauses after an entry that shows something. Text
									// adds a wait and stops, an effect alone stops, and an entry
									// with neither lets the next entry follow at once. The command
									// stays, still in phase 2, while entries remain.
									Vector queue = (Vector)cmdObject[4];
									
									while (queue.Size() > 0)
									{
										int[] ec = (int[])queue.FirstElement();
										queue.RemoveElementAt(0);
										SkillData fs = this.apdat_.skillData_[ec[1]];
										game.Fighter.Enchant enchant = tg.fighter_.AddEnchant(atk == null ? null : atk.fighter_, ec[1], ec[2], atk == null ? -1 : atk.fighter_.GetUseAuraLevel(2), item);
										
										//持続効果変動値（オーラ発動時）
										if (enchant != null && 3 < ec.Length && enchant.turn_ != -1)
										{
											// A fourth value scales a finite duration in
											// hundredths, and the remainder is rounded up at
											// random. 3 turns times 150 gives 450, which becomes 5
											// when main.Util.Random(100) comes out below 50, and 4
											// otherwise.
											int nv = enchant.turn_ * ec[3];
											
											if (main.Util.Random(100) < nv % 100)
											{
												nv += 100;
											}
											
											enchant.turn_ = nv / 100;
										}
										
										//SEを変更する
										if (fs.enchantSeGive_ != -1)
										{
											this.AddScriptSe(fs.enchantSeGive_);
										}
										
										//ステータスボックスアニメーション
										if (fs.enchantStatusBoxGive_ != -1)
										{
											this.AddScriptStatusBox(tg, fs.enchantStatusBoxGive_);
										}
										
										//エフェクト
										if (fs.enchantEffectGive_ != -1)
										{
											if (isNoEffectBehindStatusBox)
											{
												this.AddScriptEffectSb(tg, 0, 0, 0, fs.enchantEffectGive_, 34, 0, skill);
											}
											else
											{
												this.AddScriptEffect(tg, 0, 0, 0, fs.enchantEffectGive_, 34, 0, skill);
											}
										}
										
										//メッセージ表記
										for (int ii = 0; ii < skill.textEnchant_.Length; ii++)
										{
											this.AddScriptMessage(LT(skill.textEnchant_[ii], tg.GetNameP()));
										}
										
										//メッセージでポーズか攻撃対象エフェクト
										if (skill.textEnchant_.Length > 0)
										{
											this.AddScriptMessageWait();
											break;
										}
										else if (fs.enchantEffectGive_ != -1)
										{
											break;
										}
									}
									
									//撃破処理
									if (queue.Size() == 0)
									{
										// Once the list is drained, a crash wait is queued and the
										// command is removed.
										this.AddScriptCrashWait();
										this.script_.RemoveElement(command);
										continue;
									}
								}
							}
							
							break;
						}
						
						
						//エフェクトの表示
						case SCR_EFFECT:
						{
							//0f
							if (state == 0)
							{
								// cmdInt holds offsets [2] to [4], effect id [5], [6], a countdown
								// [7], the phase [8] and a fixed-position flag [9]. cmdObject
								// holds the unit, the created effect and a value handed on as the
								// effect's arg_.
								int px = cmdInt[2];
								int py = cmdInt[3];
								int pz = cmdInt[4];
								int effectId = cmdInt[5];
								int time = cmdInt[6];
								bool isFixedPosition = cmdInt[9] == 1 ? true : false;
								game.field.FieldUnit u1 = (game.field.FieldUnit)cmdObject[0];
								game.Fighter tg = GetRenderFighter(u1);
								bool isEnemy = u1.GetGroupType() == 1;
								int[] pos = GetEffectPosition(u1, isFixedPosition);

								// With no position, the command is dropped without creating an
								// effect.
								if (pos == null)
								{
									this.script_.RemoveElementAt(0);
									continue;
								}

								pos[0] += px;
								pos[1] += py;
								pos[2] += pz;
								
								// Units of group 1 get -90, and all others 90, as the effect's
								// extra float value.
								int deg = !isEnemy ? 90 : -90;
								
								//0=FieldUnit、1=Effect、2=Skill
								game.Effect efu = apdat_.AddEffectObject(GetEffectView(u1, isFixedPosition), tg, effectId, pos[0], pos[1], pos[2], pos[3], 4, new float[] { deg });
								efu.arg_ = cmdObject[2];
								cmdObject[1] = efu;
							}
							
							//エフェクト操作
							if (cmdInt[7] >= 0)
							{
								//0fエフェクト終了待ち
								if (cmdInt[8] == 0)
								{
									// Phase 0 waits until the effect is no longer alive or has
									// raised an event of kind 1, which is removed once seen. From
									// then on, cmdInt[7] drops by 1 per visit, starting with the
									// visit that saw the trigger, and the command leaves once it
									// is below 0. A countdown of 2 leaves on the third visit
									// counted from the trigger. A negative countdown leaves on the
									// first visit.
									game.Effect efu = (game.Effect)cmdObject[1];
									
									if (! efu.alive_)
									{
										cmdInt[8] = 1;
									}
									
									game.Fighter tg = GetRenderFighter((game.field.FieldUnit)cmdObject[0]);
									game.Effect.Event ev = apdat_.SearchEffectEvents(efu, 1);
									
									if (ev != null)
									{
										cmdInt[8] = 1;
										apdat_.RemoveEffectEvents(ev);
									}
								}
								
								//1fエフェクト操作
								if (cmdInt[8] == 1)
								{
									cmdInt[7]--;
								}
								
								//エフェクト表示終了
								if (cmdInt[7] >= 0)
								{
									break;
								}
							}
							
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//カードを投げる
						case SCR_THROW_CARD:
						{
							// The card position in cmdInt[2] and [3] is eased from ([4], [5]) to
							// ([6], [7]) over 8 steps, with 0 for x and 60 for y as the last
							// easing argument. Visits with state 0 to 7 hold. The visit with state
							// 8 writes the final point and removes the command.
							int stm = 8;
							int ss = cmdInt[4];
							int ssy = cmdInt[5];
							int se = cmdInt[6];
							int sey = cmdInt[7];
							
							//カードを隠す
							card_.visible_ = false;
							cmdInt[2] = Graph.Easing(ss, se, stm, state, 0);
							cmdInt[3] = Graph.Easing(ssy, sey, stm, state, 60);
							
							if (stm <= state)
							{
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//EnchantMessage
						case SCR_ENCHANT:
						{
							game.field.FieldUnit tg = (game.field.FieldUnit)cmdObject[0];
							game.Fighter.Enchant et = (game.Fighter.Enchant)cmdObject[1];
							int lv = et.level_;
							SkillData skill = null;

							// Without a skill id, the enchant shows no texts and queues nothing.
							// Only its duration is counted.
							if (et.skillId_ != -1)
							{
								skill = this.apdat_.skillData_[et.skillId_];
							}
							
							//持続時間の変動
							if (et.turn_ != -1 && --et.turn_ <= 0)
							{
								//持続時間が終了
								//追加効果
								if (skill != null)
								{
									for (int i = 0; i < skill.textEnchantLost_.Length; i++)
									{
										this.AddScriptMessage(LT(skill.textEnchantLost_[i], tg.GetNameP() + "\t" + et.GetName()));
									}
								}
								
								// A duration of -1 is never decremented, because of the
								// short-circuit. Any other duration drops by 1 each time this
								// command runs for it: 1 becomes 0 and the enchant is removed,
								// while 3 becomes 2 and the effect repeats.
								this.apdat_.DelEnchant(tg.fighter_, et);
							}
							else
							{
								//継続効果
								if (et.skillId_ != -1)
								{
									// A lasting effect queues a fresh skill command through
									// AddScriptSkill. It passes the source unit (or null) and the
									// enchant's level, aura level, iq and item.
									this.AddScriptSkill(et.from_ != null ? et.from_.unit_ : null, skill, null, tg, true, false, lv, et.useAuraLevel_, et.iq_, et.GetItem());
								}
							}
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//離脱演出
						case SCR_LEAVE:
						{
							// Friendly units ease out by speed from -1 toward -10 over 5 steps and
							// switch to state 4 at state 15, staying in their group. Other units
							// turn their token to direction 0 with sound 31 on the first visit,
							// advance the token frame by 2 per visit from state 2, then switch to
							// state 4 at state 15 and leave their group.
							if (activeUnit_.GetGroupType() == 0)
							{
								activeUnit_.fighter_.speed_ = Graph.Easing(-1, -10, 5, state, -80);

								//移動が終わってから、キャラを消す
								if (15 <= state)
								{
									activeUnit_.fighter_.ChangeState(4);
									this.script_.RemoveElementAt(0);
									continue;
								}
							}
							else
							{
								game.Fighter trg = activeUnit_.token_;

								//方向
								if (state == 0)
								{
									trg.SetDirection(0);
									this.apdat_.PlaySe(31);
								}

								if (state >= 2)
								{
									++(activeUnit_.token_.frame_);
									++(activeUnit_.token_.frame_);
								}

								if (15 <= state)
								{
									activeUnit_.fighter_.ChangeState(4);
									activeUnit_.group_.RemoveUnit(activeUnit_);
									this.script_.RemoveElementAt(0);
									continue;
								}
							}

							break;
						}

						
						//戦闘結果の変更
						case SCR_CHANGE_RESULT:
						{
							//１Fめ
							if (cmdInt[2] == -1)
							{
								// -1 runs the result check with true and removes the command. Any
								// other value calls ChangeResult and breaks, which leaves the
								// command at the head, so ChangeResult is called again on each
								// later call.
								this.CheckAndExecuteResult(true);
							
								if (0 < this.script_.Size())
								{
									this.script_.RemoveElementAt(0);
								}
							}
							else
							{
								this.ChangeResult(cmdInt[2]);
								break;
							}
							
							continue;
						}
						
						
						//バトルモードカメラ設定
						case SCR_BATTLE_MODE:
						{
							//ロックオン線開始位置と終了位置保存
							//２つのユニット間
							if (state == 0)
							{
								// Each lock-on line is an int[9]: [0] and [1] the current point,
								// [2] and [3] the start, [4] and [5] the end, [6] a step counter
								// that starts at -6 and rises by 1 per visit, [7] the step count
								// 5, and [8] a flag set when the line is moved to a guard.
								game.field.FieldUnit unit = (game.field.FieldUnit)cmdObject[0];
								game.field.BattleTarget target = (game.field.BattleTarget)cmdObject[1];
								//ロックオンの数分の線
								this.aiLockOn_ = new int[target.units_.Size()][];
								
								//基準点はユニットの足元
								int[] effPos = GetEffectPosition(unit);
								int x0 = effPos[0];
								// The base point is the effect position with its height taken off
								// y. Friendly units also get the map offset from
								// GetBattleMapUnitOffset.
								int y0 = effPos[1] - effPos[2];

								if (unit.GetGroupType() == 0)
								{
									//位置（新しいＧＵＩに合わせる）
									int[] mapOfst = GetBattleMapUnitOffset(unit);
									x0 += mapOfst[0];
									y0 += mapOfst[1];
								}
								
								for (int i = 0; i < target.units_.Size(); i++)
								{
									game.field.FieldUnit tu = (game.field.FieldUnit)target.units_.ElementAt(i);
									int x0i = x0;
									int y0i = y0;

									//自分以外は相手の足元を終点にする
									if (tu != unit)
									{
										// A target that is the attacker itself ends its line at
										// the start point.
										effPos = GetEffectPosition(tu);
										x0i = effPos[0];
										y0i = effPos[1] - effPos[2];
									}
									
									aiLockOn_[i] = new int[]{x0, y0, x0, y0, x0i, y0i, -6, 5, 0};
								}
							}
							
							//演出
							for (int j = 0; j < aiLockOn_.Length; j++)
							{
								int[] lo = aiLockOn_[j];
								game.field.BattleTarget target = (game.field.BattleTarget)cmdObject[1];
								game.field.FieldUnit of = (game.field.FieldUnit)target.units_.ElementAt(j);
								
								//基準点は相手の足元
								//位置
								//ロックオンする
								StatusBox sb = of.GetStatusBox();

								int ease = 80;
								
								// Easing uses 80, or 0 when the target has no status box or its
								// line has been moved to a guard.
								if (sb == null || lo[8] == 1)
								{
									ease = 0;
								}
								
								lo[0] = Graph.Easing(lo[2], lo[4], lo[7], lo[6], ease);
								lo[1] = Graph.Easing(lo[3], lo[5], lo[7], lo[6], ease);
								lo[6]++;
							}
							
							//第一防御補正（かばう）の処理
							if (state == 11 || cmdInt[2] == 0)
							{
								// The guard check runs at state 11, or on the first visit when
								// cmdInt[2] is 0. It applies only when the attacker and the first
								// target are in different groups.
								game.field.FieldUnit atkFu = (game.field.FieldUnit)cmdObject[0];
								game.field.BattleTarget target = (game.field.BattleTarget)cmdObject[1];
								
								if (target.units_.Size() > 0 && atkFu.GetGroupType() != ((game.field.FieldUnit)target.units_.ElementAt(0)).GetGroupType())
								{
									//ターゲット
									bool isExist = false;
									
									for (int i = 0; i < target.units_.Size(); i++)
									{
										game.Fighter fater = ((game.field.FieldUnit)target.units_.ElementAt(i)).fighter_;
										
										// Targets whose potence 53 number is 0 or less are passed
										// over. For the others, the first enchant whose skill
										// carries potence 53 and whose source is still in front
										// wins.
										if (fater.enchantPotence_[53].GetNumber() <= 0)
										{
											continue;
										}
										
										//対象に第一防御補正があったら、第一防御補正をもつキャラを対象にする
										for (int ii = 0; ii < fater.enchants_.Size(); ii++)
										{
											game.Fighter.Enchant ff = (game.Fighter.Enchant)fater.enchants_.ElementAt(ii);
											
											if (ff.skillId_ == -1)
											{
												continue;
											}
											
											SkillData fs = this.apdat_.skillData_[ff.skillId_];
											
											if (SkillData.CheckContainsPotence(fs.enchantPotence_, 53) && ff.from_ != null && ff.from_.IsExistFront())
											{
												// The guard's unit takes the target's slot. The line
												// restarts from its old end toward the guard's foot,
												// at step 1 of 5.
												target.units_.SetElementAt(ff.from_.unit_, i);
												int[] lo = aiLockOn_[i];
												lo[2] = lo[4];
												lo[3] = lo[5];
												int[] pos = GetEffectPosition(ff.from_.unit_);
												lo[4] = pos[0];
												lo[5] = pos[1] - pos[2];

												lo[6] = 1;
												lo[7] = 5;
												lo[8] = 1;
												
												if (lo[4] < lo[0])
												{
													// The end point is moved 15 away from the
													// guard, toward the side the line comes from.
													lo[4] += 15;
												}
												else
												{
													lo[4] -= 15;
												}
												
												//一人に守らせると一番左となるStatusBoxが隠れてしまう
												if (cmdInt[2] == 0)
												{
													// When the battle starts at once, the guard's status
													// box is moved half the target box's width to the
													// side it was already on and brought to the front.
													StatusBox tSb = fater.unit_.GetStatusBox();
													StatusBox fsSb = ff.from_.unit_.GetStatusBox();
													
													if (tSb != null && fsSb != null)
													{
														if (fsSb.x_ < tSb.x_)
														{
															fsSb.x_ = tSb.x_ - tSb.GetWidth() / 2;
														}
														else
														{
															fsSb.x_ = tSb.x_ + tSb.GetWidth() / 2;
														}
														
														fsSb.front_ = true;
													}
												}
												
												isExist = true;
												// This break leaves only the enchant loop, so every
												// target in the list can be moved to its own guard.
												break;
											}
										}
									}
									
									if (isExist)
									{
										// cmdInt[4] records that a guard stepped in, which
										// lengthens the delay below.
										cmdInt[4] = 1;
									}
								}
							}
							
							// The battle starts after 18 frames, or after
							// 25 frames when a guard has stepped in. With cmdInt[2]
							// equal to 0, it starts at once.
							int seq = 18;
							
							//守りを通す
							if (cmdInt[4] == 1)
							{
								seq = 25;
							}
							
							if (seq <= state || cmdInt[2] == 0)
							{
								this.BattleMode((game.field.FieldUnit)cmdObject[0],(game.field.BattleTarget)cmdObject[1],(game.Card)cmdObject[2], cmdInt[3] == 1 ? true : false);
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}

						
						//スキルスクリプトの処理
						case SCR_PROCESS_BATTLE_SCRIPT:
						{
							// Script() is called on every visit until scriptGroups_ is null or
							// empty.
							this.Script();
							
							if (scriptGroups_ == null || scriptGroups_.Size() == 0)
							{
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//撃墜待ち
						case SCR_CRASH_WAIT:
						{
							// Holds the queue while CheckCrashUnit reports true.
							if (!this.CheckCrashUnit())
							{
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//オーラスキル自動発動
						case SCR_USE_AURA:
						{
							game.field.FieldUnit u1 = (game.field.FieldUnit)cmdObject[0];
							u1.fighter_.pilot_.UseAura(2);
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//オーラゲージ増加
						case SCR_ADD_AURAGAUGE:
						{
							game.field.FieldUnit u1 = (game.field.FieldUnit)cmdObject[0];
							data.Character ch = null;
							
							if (u1 != null)
							{
								ch = u1.fighter_.pilot_;
							}
							
							// cmdInt[2] is in hundredths, so 250 adds 2.5. A null unit passes a
							// null character.
							this.apdat_.AddAuraGauge(ch, cmdInt[2] / 100f);
							
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//吹き出しの設定
						case SCR_FUKIDASHI:
						{
							game.field.FieldUnit unit = (game.field.FieldUnit)cmdObject[0];
							
							// cmdInt[3] of -1 picks the one-argument SetFukidashi.
							if (cmdInt[3] == -1)
							{
								unit.SetFukidashi(cmdInt[2]);
							}
							else
							{
								unit.SetFukidashi(cmdInt[2], cmdInt[3]);
							}
							
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//増援の出現
						case SCR_OPENSEED:
						{
							// Reinforcement takes 26 visits, states 0 to 25. State 0 draws the
							// creature and starts a flash, 18 plays the burst and hides the old
							// token, 20 swaps in the new unit, later visits grow it, and 25 queues
							// the birth message and removes the command. cmdInt[2] carries the
							// drawn creature id to state 20, and cmdObject[1] the new unit.
							game.field.FieldUnit u1 = (game.field.FieldUnit)cmdObject[0];
							AreaData area = this.field_.data_;
							FieldGroup enemyGroup = this.groups_[1];
							
							//出現させるクリーチャーを抽選する
							if (state == 0)
							{
								int[][] miracle = this.field_.stage_.GetCreatures();
								Vector mirs = new Vector();
								
								for (int i = 0; i < miracle.Length; i++)
								{
									// Each stage row holds a creature index or -1, a cap on units
									// of that creature in the enemy group or -1, a cap on spawns
									// counted in creatureNum_ or -1, and a value that excludes the
									// row when it is 1.
									int[] mi = miracle[i];
									
									//インデックスが無い
									if (mi[0] == -1)
									{
										continue;
									}
									
									int crtIndex = mi[0];
									
									//最大復活数を超えている
									if (mi[2] != -1 && this.field_.creatureNum_[crtIndex] >= mi[2])
									{
										continue;
									}
									
									//ユニットがある場合は発生しない
									if (mi[1] != -1)
									{
										int uHit = 0;
										
										for (int ii = 0; ii < enemyGroup.unitList_.Size(); ii++)
										{
											game.field.FieldUnit tu = (game.field.FieldUnit)enemyGroup.unitList_.ElementAt(ii);
											
											if (tu != null && tu.fighter_.creature_ != null && tu.fighter_.creature_.id_ == crtIndex)
											{
												++uHit;
											}
										}
										
										if (uHit >= mi[1])
										{
											continue;
										}
									}
									
									data.CreatureData cData = this.apdat_.creatureData_[crtIndex];
									
									if (!cData.IsArea(enemyGroup.area_))
									{
										continue;
									}
									
									int[] entry = new int[3];
									entry[0] = cData.id_;
									entry[1] = cData.strength_;
									// The weight comes from creatureRatio_. It is doubled for
									// attribute 8 and cut to a quarter with integer division for
									// attribute 10, so 3 becomes 0. Weights of 0 or less never
									// enter the draw.
									entry[2] = this.field_.creatureRatio_[cData.id_];
									
									if (mi[3] == 1)
									{
										entry[2] = 0;
									}
									
									//属性による出現率の補正（2倍）
									if (cData.attribute_ == 8)
									{
										entry[2] *= 2;
									}
									else if (cData.attribute_ == 10)
									{
										entry[2] /= 4;
									}
									
									if (entry[2] <= 0)
									{
										continue;
									}
									
									mirs.AddElement(entry);
								}
								
								//重要度の高い順からソート
								for (int i = 0; i < mirs.Size() - 1; i++)
								{
									// Candidates are sorted by strength_ from high to low, and
									// only the first three take part in the draw.
									for (int ii = mirs.Size() - 1; ii > i; ii--)
									{
										int[] d1 = (int[])mirs.ElementAt(ii - 1);
										int[] d2 = (int[])mirs.ElementAt(ii);
										
										if (d1[1] < d2[1])
										{
											main.Util.ArrayChange(mirs, ii - 1, ii);
										}
									}
								}
								
								//全体から引ける確率
								//上位３体とのみ確率計算
								int rndMax = 3;
								int rateMax = 0;
								
								for (int i = 0; i < mirs.Size() && i < rndMax; i++)
								{
									int[] d1 = (int[])mirs.ElementAt(i);
									rateMax += d1[2];
								}
								
								// In the weighted draw, weights 50, 30 and 20 give a total of 100.
								// A roll of 65 is not below the running sum 50 but is below 80, so
								// the second candidate is picked.
								int fRnd = main.Util.Random(rateMax);
								rateMax = 0;
								CreatureData result = null;
								
								for (int i = 0; i < mirs.Size() && i < rndMax; i++)
								{
									int[] d1 = (int[])mirs.ElementAt(i);
									rateMax += d1[2];
									
									if (fRnd < rateMax)
									{
										result = this.apdat_.creatureData_[d1[0]];
										break;
									}
								}
								
								//CreatureData　取得
								this.field_.creatureNum_[result.id_]++;
								// creatureNum_ is raised for the drawn creature before its id is
								// stored, so the spawn cap counts this spawn from now on.
								cmdInt[2] = result.id_;
							}
							
							//点滅アニメーション
							if (state == 0)
							{
								u1.token_.SetSilhouette(Graphics.GetColorOfRGB(255, 255, 255), 20, new int[]{0, 255}, true);
							}
							
							//攻撃アニメーション
							if (state == 18)
							{
								//エフェクト設定
								int[] eff = GetEffectPosition(u1);
								// At state 18, effect 347 and sound 49 play on the old token,
								// which is then hidden with alpha 0.
								this.apdat_.AddEffectObject(GetRenderView(u1), u1.token_, 347, eff[0], eff[1], eff[2], eff[3], 4);
								this.apdat_.PlaySe(49);
								u1.token_.silhouette_ = false;
								u1.token_.alpha_ = 0;
							}
							
							//ユニット発生
							if (state == 20)
							{
								CreatureData cData = this.apdat_.creatureData_[cmdInt[2]];
								game.Fighter rsFg = new game.Fighter();
								// The new fighter uses the old unit's level. It flies only outside
								// area 2 and only when the creature can fly. Its height is 3000 in
								// area 2, 30 for flyers (with shockRange_[2] at 15) and 0
								// otherwise.
								rsFg.Init(1, cData, u1.fighter_.level_, 100, enemyGroup.area_ != 2 && cData.IsFlying(), 1);
								
								//エリア設定
								rsFg.SetArea(enemyGroup.area_);

								//当たり判定設定
								rsFg.SetShockRange();

								//フィールド片
								rsFg.SetShapeParts();

								//MapHeight設定
								//宇宙
								if (rsFg.GetArea() == 2)
								{
									rsFg.SetPosition(0, 0, 3000);
								}
								else if (rsFg.IsFlying())
								{
									rsFg.SetPosition(0, 0, 30);
									rsFg.shockRange_[2] = 15f;
								}
								else
								{
									rsFg.SetPosition(0, 0, 0);
								}

								//元の個体を撤退させる
								int pos = u1.index_;
								// The old unit leaves the group and the new one is placed at its
								// index, so the front order is kept.
								u1.fighter_.ChangeState(4);
								enemyGroup.RemoveUnit(u1);

								//新しいユニットを挿入
								FieldUnit rsU = new FieldUnit();
								rsU.Init(2, rsFg);
								enemyGroup.SetFrontUnit(rsU, pos);
								InitNewEnemyUnitToken(rsU);
								rsU.token_.scale_ = rsU.battleTokenScale_ / 2;

								cmdObject[1] = rsU;
								
								//出現時に戦場に介入しない
								u1.activeGauge_ = 9999;
								
								//名前の設定
								rsU.fighter_.name_ = rsU.token_.name_ = rsU.fighter_.creature_.name_ + " " + (char)(65 + this.creaturesCount_[rsU.fighter_.creature_.id_]);

								// creaturesCount_ letters units of the same creature. The first
								// gets A, then has its name cleared to null because the count
								// became 1. The second is named with B and the third with C.
								++(this.creaturesCount_[rsU.fighter_.creature_.id_]);
								
								//名前を元の表記に戻す
								if (this.creaturesCount_[rsU.fighter_.creature_.id_] == 1)
								{
									rsU.fighter_.name_ = rsU.token_.name_ = null;
								}
								
								//CreatureStateの変更
								if (rsU != null && rsU.fighter_ != null && rsU.fighter_.creature_ != null)
								{
									rsU.fighter_.creature_.ChangeState(1);
								}
								
								rsU.token_.SetSilhouette(Graphics.GetColorOfRGB(255, 255, 255), 3, new int[]{255, 0}, true);
							}
							
							//拡大処理
							if (state > 20)
							{
								game.field.FieldUnit rsU = (game.field.FieldUnit)cmdObject[1];
								// Scale eases from half to full over 2 steps, with state 21 as
								// step 1.
								rsU.token_.scale_ = Graph.Easing(rsU.battleTokenScale_ / 2, rsU.battleTokenScale_, 2, state - 20, 0);
							}
							
							//メッセージ表記
							if (state >= 25)
							{
								game.field.FieldUnit rsU = (game.field.FieldUnit)cmdObject[1];
								
								// The birth message waits on 25 frames, and the
								// active unit is cleared before the queue moves on.
								this.AddScriptMessage(MyFormBase.LT("<co=60,100,200><0></co>が誕生した!!", rsU.GetName()), 32);
								
								//メッセージ完了待ち
								this.AddScriptMessageWait(25);
								
								SetActiveUnit(null);
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//スクリプトの終了待ち
						case SCR_WAIT_CMDBOX:
						{
							// Holds the queue until the command box reports -1 as its first script
							// id.
							if (this.cmdBox_.GetFirstScriptId() == -1)
							{
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
						
						
						//ステータスボックスアニメーション
						case SCR_STATUS_BOX:
						{
							game.field.FieldUnit u1 = (game.field.FieldUnit)cmdObject[0];
							StatusBox sb = u1.GetStatusBox();
							
							if (sb != null)
							{
								// The status box effect plays only when the unit has a box, and
								// the command is removed either way.
								sb.Effect(cmdInt[2], null);
							}
							
							this.script_.RemoveElementAt(0);
							continue;
						}
						
						
						//並行してスクリプトを実行する
						case SCR_PARALLEL_SCRIPT:
						{
							// Each sub-queue in cmdObject[0] is swapped into script_ in turn and
							// run with a nested ExecFieldScript, which finishes its instant
							// commands and stops at its first waiting one. Finished sub-queues are
							// removed, and i is stepped back so that the next one is not skipped.
							Vector thisScript = this.script_;
							int thisInsertScriptIndex = this.insertScriptIndex_;
							Vector scripts = (Vector)cmdObject[0];
							this.parallelScriptExecute_ = true;
							parallelScriptExecuteArgument_ = new object[]{this.script_, new JInteger(1)};

							try
							{
								//配下のスクリプトを同時に実行する(Script, this.insertScriptIndex_を書き換える)
								for (int i = 0; i < scripts.Size(); i++)
								{
									this.script_ = (Vector)scripts.ElementAt(i);
									this.ExecFieldScript();
									
									//完了したらVectorから消す
									if (this.script_.Size() == 0)
									{
										scripts.RemoveElementAt(i);
										--i;
									}
								}
							}
							finally
							{
								// The outer queue and index are restored even on an exception. The
								// restore is needed because each nested call ends by setting
								// insertScriptIndex_ to -1.
								this.script_ = thisScript;
								this.insertScriptIndex_ = thisInsertScriptIndex;
								this.parallelScriptExecute_ = false;
								this.parallelScriptExecuteArgument_ = null;
							}
							
							// The parallel command ends only when every sub-queue is empty.
							if (scripts.Size() == 0)
							{
								this.script_.RemoveElementAt(0);
								continue;
							}
							
							break;
						}
					}
					
					// Reached when a case breaks, or when the type matches no case. The call then
					// returns with the command still first, and it is revisited on the next call.
					break;
				}
				finally
				{
					insertScriptIndex_ = -1;
				}
			}
		}
	}
}
