/*
 * Renders one frame of the field view and keeps the queue of field script commands that drives it.
 * DrawField copies the prerendered background, then walks the map cells around the camera and
 * queues monsters, characters and help bubbles into z-sort layer 0. It then adds the raiding
 * enemy, other teams, the player's unit with its followers and the move arrows, and sorts and
 * draws that layer at the end. The AddScript helpers append or insert {int[] command, object[]
 * args} pairs into script_. GetFirstScriptId peeks at the queue head, which both the drawing and
 * ChangeResult read.
 */
#pragma warning disable 414, 162
namespace form {

using main;
using data;
using java.lang;
using game;
using game.field;
using java.util;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.util;

public partial class FieldForm : MyFormBase {
	public void DrawField(Graphics g, int x, int y) {
		g.DrawImage(offField_.Image, 0, 0,
					0, 0, view_.GetGameWidth(), view_.GetGameHeight());
		// World coordinates become screen coordinates by adding these offsets, so a point at camX_
		// lands at VIEW_X.
		int ofsX = VIEW_X - camX_;
		int ofsY = VIEW_Y - camY_;
		
		// In state 2 the distance map is built from the cell stored in moveBeginPosition_[2..3].
		// Any other non-zero state uses the cell under the unit, and state 0 leaves the map as it
		// is.
		if (state_ == 2) {
			UpdateDistMap(moveBeginPosition_[2], moveBeginPosition_[3]);
		}
		else if (state_ != 0) {
			int[] loc = Field.GetCellLocation(unitX_, unitY_);
			UpdateDistMap(loc[0], loc[1]);
		}
		// Layer 0 is emptied before anything is queued, because the whole layer is rebuilt, sorted
		// and drawn at the end of this method.
		apdat_.ClearZSortObjects(0);
		
		// The first visible cell comes from the camera corner with a 20 pixel margin on the left,
		// clamped into the field.
		int[] mapPos = Field.GetCellLocation(camX_ - 20, camY_);
		int xi1 = AppData.Clamp(mapPos[0], 0, field_.GetWidth() - 1);
		int yi1 = AppData.Clamp(mapPos[1], 0, field_.GetHeight() - 1);
		// With the command box shown, the lower edge stops at VIEW_H. Otherwise it reaches the
		// full game height minus VIEW_Y, so more rows are drawn.
		if (cmdBox_.IsVisible()) {
			mapPos = Field.GetCellLocation(camX_ + VIEW_W + 20, camY_ + VIEW_H + 20);
		} else {
			mapPos = Field.GetCellLocation(camX_ + VIEW_W + 20, camY_ + view_.GetGameHeight() - VIEW_Y + 20);
		}
		int xi2 = AppData.Clamp(mapPos[0], 0, field_.GetWidth() - 1);
		int yi2 = AppData.Clamp(mapPos[1], 0, field_.GetHeight() - 1);
		// Both bounds are inclusive. mapchips_ is indexed row first, as [yi][xi].
		for (int xi = xi1;xi <= xi2;xi++) {
			for (int yi = yi1;yi <= yi2;yi++) {
				FieldChip mc = field_.mapchips_[yi][xi];
				int z = mc.y_ * 200;
				// Help bubbles appear only once fukidashiVisibleFrame_ reaches 2. In state 5 they
				// are limited to eventChip_.
				bool helpVisible = fukidashiVisibleFrame_ >= 2;
				if (helpVisible && state_ == 5 && eventChip_ != mc) {
					helpVisible = false;
				}
				int eventId = mc.GetEventId();
				if (eventId != -1) {
					MapEventData me = null;
					// Ids of 100 and above index mapEventData_ with an offset, so id 103 reads
					// entry 3. Smaller ids have no event data.
					if (eventId >= 100) {
						me = apdat_.mapEventData_[eventId - 100];
					}
					// Event data in state 2 is ignored unless its type_ is 1.
					if (me != null && me.state_ == 2 && me.type_ != 1) {
						me = null;
					}
					int monsterType = -1;
					if (me != null) {
						monsterType = me.type_;
					}
					
					// Sprites for this cell sit 1 pixel right of and 2 above the cell center, at
					// base height 4.
					int[] pos = Field.GetCellCenter(mc.xi_, mc.yi_);
					int pox = pos[0] + 1;
					int poy = pos[1] - 2;
					int poz = 4;
					// Alpha eases from 0xFF down to 0 as mc.blind_ advances over 100 steps. At 0
					// the group, character and quest sprites below are skipped.
					int monsterAlpha = Graph.Easing(0xFF, 0x00, 100, mc.blind_, 0);
					if (monsterAlpha > 0) {
						if (mc.group_ != null) {
							FieldUnit fu = mc.group_.GetMainUnit();
							if (fu != null) {
								int pox2 = pox;
								int poy2 = poy;
								int poz2 = poz;
								// Flying units hover at height 22 or 23, toggling every 10 loop
								// frames. Ground units shift one pixel left and two down.
								if (fu.token_.IsFlying()) {
									poz2 = 22 + loopCounter_ / 10 % 2;
								} else {
									pox2 += -1;
									poy2 += 2;
								}
								// When an event character stands with the monster, the monster
								// moves 10 right and 4 up and sways between 0 and -5 over a
								// 16-frame cycle. The character below mirrors this between 0 and
								// +5.
								if (me != null && me.chara_ != -1) {
									poy2 += -4;
									pox2 += 10;
									int dx = 0;
									int dc = loopCounter_ % 16;
									if (dc < 8) {
										dx = Graph.Easing(0, -5, 8, dc, -80);
									} else if (dc < 16) {
										dx = Graph.Easing(-5, 0, 8, dc - 8, 80);
									}
									pox2 += dx;
								}
								RenderUnit(ofsX, ofsY, fu, pox2, poy2, poz2, 1, monsterAlpha);
							}
						}
						if (me != null && me.chara_ != -1) {
							Character chara = apdat_.characters_[me.chara_];
							// A character with its own unit is rendered as a unit. Otherwise it is
							// a sprite of kind 5 if it has talk_ or kind 2 if not, at depth
							// poy*200, with a frame that alternates every 11 loops.
							if (mc.charaUnit_ != null) {
								int dx = 0;
								int dc = loopCounter_ % 16;
								if (dc < 8) {
									dx = Graph.Easing(0, 5, 8, dc, -80);
								} else if (dc < 16) {
									dx = Graph.Easing(5, 0, 8, dc - 8, 80);
								}
								int pox2 = pox - 10 + dx;
								int poy2 = poy + -2;
								int poz2 = 18 + loopCounter_ / 10 % 2;
								RenderUnit(ofsX, ofsY, mc.charaUnit_, pox2, poy2, poz2, 0, monsterAlpha);
							} else if (chara.talk_ != -1) {
								apdat_.InsertGameObject(0, 5, chara.id_, poy * 200, 0, loopCounter_ / 11 % 2,
									pox + ofsX, poy - poz + ofsY, 0, -1, 75, 75, 0, 0, 0, monsterAlpha, 0);
							} else {
								apdat_.InsertGameObject(0, 2, chara.id_, poy * 200, 3, loopCounter_ / 11 % 2,
									pox + ofsX, poy - poz + ofsY, 0, -1, 75, 75, 0, 0, 0, monsterAlpha, 0);
							}
						}
						// Event 9 shows the quest's character the same way, with a help bubble 25
						// pixels above that bobs by one pixel.
						if (eventId == 9 && mc.quest_ != null && mc.quest_.GetChara() != -1) {
							Character chara = apdat_.characters_[mc.quest_.GetChara()];
							if (chara.talk_ != -1) {
								apdat_.InsertGameObject(0, 5, chara.id_, poy * 200, 0, loopCounter_ / 11 % 2,
									pox + ofsX, poy - poz + ofsY, 0, -1, 75, 75, 0, 0, 0, monsterAlpha, 0);
							} else {
								apdat_.InsertGameObject(0, 2, chara.id_, poy * 200, 3, loopCounter_ / 11 % 2,
									pox + ofsX, poy - poz + ofsY, 0, -1, 75, 75, 0, 0, 0, monsterAlpha, 0);
							}
							if (helpVisible) {
								apdat_.InsertGameObject(0, 0, -1, poy * 200 + 10, 4, AppData.FUKIDASHI_HELP,
									pox + ofsX, poy - poz + ofsY - 25 - loopCounter_ / 10 % 2);
							}
						}
					}
					// While the queue head is SCR_EVENTSURPRISE, the event chip skips its goal
					// markers for this frame.
					if (eventChip_ == mc && GetFirstScriptId() == SCR_EVENTSURPRISE) {
						continue;
					}
					if (eventId == 1) {
						// Goal markers float 20 or 21 above the cell, and 20 more when a flying
						// main unit occupies it.
						poz += 20 + loopCounter_ / 10 % 2;
						if (mc.group_ != null) {
							FieldUnit fu = mc.group_.GetMainUnit();
							if (fu != null && fu.token_.IsFlying()) {
								poz += 20;
							}
						}
						if (field_.quest_ != null && field_.quest_.data_.chara_ != -1) {
							Character chara = apdat_.characters_[field_.quest_.data_.chara_];
							int pox2 = pox + 2;
							int poy2 = poy + 7;
							int poz2 = 4;
							apdat_.InsertGameObject(0, 5, chara.id_, poy2 * 200, 0, loopCounter_ / 11 % 2,
								pox2 + ofsX, poy2 - poz2 + ofsY, 0, -1, 75, 75, 0, 0, 0, monsterAlpha, 0);
							// The quest character is drawn beside the goal. Lowering poy by one
							// raises the bubble by a pixel and lowers its depth by 200.
							poy--;
						}
						if (helpVisible) {
							apdat_.InsertGameObject(0, 0, -1, poy * 200 + 10, 4, AppData.FUKIDASHI_GOAL,
								pox + ofsX, poy - poz + ofsY);
						}
					} else if (eventId == 2) {
						// Event 2 keeps its bubble lower, at 5 or 6 above the cell.
						poz += 5 + loopCounter_ / 10 % 2;
						if (helpVisible) {
							apdat_.InsertGameObject(0, 0, -1, poy * 200 + 10, 4, AppData.FUKIDASHI_GOAL,
								pox + ofsX, poy - poz + ofsY);
						}
					}
				}
			}
		}
		// The raid animation reads the queue head: scr[1] is the running frame count t, scr[2..5]
		// are the start and end points, and scr[6] is the direction. The group is the first
		// argument.
		if (GetFirstScriptId() == SCR_RAID_ENEMY) {
			object[] scrData = (object[])script_.FirstElement();
			int[] scr = (int[])scrData[0];
			FieldGroup fg = (FieldGroup)((object[])scrData[1])[0];
			int t = scr[1];
			if (fg != null && fg.GetMainUnit() != null && t > 0) {
				FieldUnit fu = fg.GetMainUnit();
				int sx = scr[2];
				int dx = scr[4];
				int sy = scr[3];
				int dy = scr[5];
				// The raiding enemy fades in over its first 5 frames; its slide starts
				// 15 frames later and lasts 5 frames.
				int alpha = Graph.Easing(0, 0xFF, 5, t, 0);
				int x2 = Graph.Easing(sx, dx, 5, t - 15, 0);
				int y2 = Graph.Easing(sy, dy, 5, t - 15, 0);
				
				int poz = 0;
				// A flying raider is drawn 30 above the ground.
				if (fu.fighter_.IsFlying()) {
					poz = 30;
				}
				
				RenderUnit(ofsX, ofsY, fu, x2, y2, poz, scr[6], alpha);
				// For the first 10 frames an extra object is queued above the raider, rising by up
				// to 10 pixels.
				if (t < 10) {
					poz += 20 + Graph.Easing(0, 10, 5, t, 80);
					apdat_.InsertGameObject(0, 4, -1, y2 * 200 + 10, 140, 0,
						x2 + ofsX, y2 - poz + ofsY);
				}
			}
		}
		// Each other team draws itself with the same screen offsets.
		for (int i = 0;i < otherTeams_.Count;i++) {
			OtherTeam ot = otherTeams_[i];
			ot.Draw(ofsX, ofsY);
		}
		if (unitVisible_ && unit_ != null) {
			// If the current unit no longer exists at the front, the group's main unit replaces it
			// before drawing.
			if (!unit_.IsExistFront()) {
				unit_ = myGroup_.GetMainUnit();
			}
			Fighter token = unit_.token_;
			int showType = 1;
			// Once the unit has left its start cell in state 2, it is drawn at its start position
			// and direction (moveBeginPosition_[0], [1] and [4]). A cursor is drawn at the current
			// position instead.
			if (state_ == 2) {
				int[] loc = Field.GetCellLocation(unitX_, unitY_);
				if (loc[0] != moveBeginPosition_[2] || loc[1] != moveBeginPosition_[3]) {
					showType = 2;
				}
			}
			if (showType == 1) {
				// upDownAngle_/10%2 adds a one-pixel bob.
				RenderUnit(ofsX, ofsY, unit_,
					unitX_, unitY_, unitH_ + unit_.token_.upDownAngle_ / 10 % 2, unitDir_);
			} else {
				RenderUnit(ofsX, ofsY, unit_,
					moveBeginPosition_[0], moveBeginPosition_[1], unitH_ + unit_.token_.upDownAngle_ / 10 % 2, moveBeginPosition_[4]);
				
				int[] loc = Field.GetCellLocation(unitX_, unitY_);
				FieldChip mc = field_.mapchips_[loc[1]][loc[0]];
				int t = 0;
				if (script_.Size() == 0) {
					// With no queued commands, when the route has used all moveDist_ steps or the
					// cell holds event 1 or 2, the cursor bounces by a sine of amplitude 4.
					if (moveDist_ == moveRoute_.Size() || mc.eventId_ == 1 || mc.eventId_ == 2) {
						t = -(int)(FastMath.Sin(loopCounter_ * 35) * 4);
					}
				}
				int yi = unitY_ + -2;
				apdat_.InsertGameObject(0, 7, -1, (yi - 5) * 200, 28, 0, unitX_ + ofsX, yi + -4 + ofsY,
					0, -1, 100, 100, 0, 0, 0, 128, 0);
				// The cursor frame advances every 3 loops and wraps at the resource's frame count.
				apdat_.InsertGameObject(0, 7, -1, (unitY_ + 1) * 200, 27, loopCounter_ / 3 % apdat_.resField_.seb[27].GetMaxFrame(), unitX_ + ofsX, yi - (9 + t) + ofsY);
			}
			if (state_ == 0) {
				// In state 0 the followers start at 100 percent of their offsets and, after frame
				// 50, ease to 0 over 16 frames. They stop being drawn once this is 10 or less.
				int monsterEntrance = 100;
				if (frame_ > 50) {
					monsterEntrance = Graph.Easing(monsterEntrance, 0, 16, frame_ - 50, -80);
				}
				if (monsterEntrance > 10) {
					int n = 0;
					for (int i = 0;i < myGroup_.units_.Length;i++) {
						FieldUnit fu = myGroup_.units_[i];
						if (fu == null || fu == unit_) {
							continue;
						}
						int xx = 0;
						int yy = 0;
						// Up to three followers get offsets (-20,-15), (-20,15) and (-40,-30), and
						// any further ones sit on the unit. At 50 percent the first lands at
						// (-10,-7), because the integer division truncates toward zero.
						if (n == 0) {
							xx = -20;
							yy = -15;
						}
						if (n == 1) {
							xx = -20;
							yy = 15;
						}
						if (n == 2) {
							xx = -40;
							yy = -30;
						}
						int x2 = unitX_ + xx * monsterEntrance / 100;
						int y2 = unitY_ + yy * monsterEntrance / 100;
						int h2 = unitH_ + unit_.token_.upDownAngle_ / 10 % 2;
						RenderUnit(ofsX, ofsY, fu, x2, y2,
							h2 + unit_.token_.upDownAngle_ / 10 % 2, unitDir_);
						n++;
					}
				}
			}
		}
		
		// コマンド実行予定場所表示
		if (state_ == 2 && script_.Size() == 0) {
			int[] loc = Field.GetCellLocation(unitX_, unitY_);
			FieldChip mc = field_.mapchips_[loc[1]][loc[0]];
			for (int i = 0;i < mc.link_.Length;i++) {
				int li = mc.link_[i];
				// Arrow distance pulses between 5 and 6 every 8 frames. Direction 0 is pushed 4
				// further out and directions 1 and 3 are raised 5 more.
				int scl = 5 + frame_ / 8 % 2;
				if (li == 0) {
					scl += 4;
				}
				int arrowX = unitX_ + ARROW_OFFSET[li][0] * scl;
				int arrowY = unitY_ + ARROW_OFFSET[li][1] * scl;
				int z = 4;
				if (li == 3 || li == 1) {
					z += 5;
				}
				
				bool visible = true;
				// Once the route holds moveDist_ steps, only the arrow opposite the last step
				// stays visible. If that step was 1, only direction 3 remains.
				if (moveRoute_.Size() >= moveDist_ && (li + 2) % 4 != ((JInteger)moveRoute_.LastElement()).IntValue()) {
					visible = false;
				}
				int yz2 = arrowY * 200;
				// Direction 2 gets 5000 extra depth so it sorts in front of nearby objects.
				if (li == 2) {
					yz2 += 5000;
				}
				if (visible) {
				apdat_.InsertGameObject(0, 7, 0, yz2, 10, li, arrowX + ofsX, arrowY - z + ofsY);
				int v = 0;
				if (li == 0) {
					v = 17;
				} else if (li == 1) {
					v = 18;
				} else if (li == 2) {
					v = 19;
				} else if (li == 3) {
					v = 16;
				}
				short[] rect = apdat_.resField_.seb[10].GetBoundingRect(li);
				}
			}
		}
		
		// Effects are added after everything else is queued, then layer 0 is sorted and drawn.
		apdat_.DrawEffect3D(null, ofsX, ofsY);
		
		apdat_.Zsort(0);
		apdat_.DrawZSortObjects(g, 0, false);
	}
	
	public static void RenderUnit(int ofsX, int ofsY, FieldUnit unit, float x, float y, float h, int dir = 0,
								  int alpha = 0xFF) {
		RenderUnit(ofsX, ofsY, unit.token_, x, y, h, dir, alpha);
	}
	/// <summary>
	/// The shared Fighter is posed with the given position, height, direction, alpha and unit scale
	/// for a single Render call. The finally block restores its earlier values even if Render
	/// throws, but shadowAltitude_ is set back to 0 rather than to its saved value.
	/// </summary>
	public static void RenderUnit(int ofsX, int ofsY, Fighter token, float x, float y, float h, int dir,
								  int alpha) {
		Fighter fg = token;
		float oldX = fg.x_;
		float oldY = fg.y_;
		float oldH = fg.h_;
		int dirOld = fg.dir_;
		int alphaOld = fg.alpha_;
		int scaleOld = fg.scale_;
		try {
			fg.scale_ = GetUnitScale(token);
			fg.x_ = x;
			fg.y_ = y;
			fg.h_ = h;
			fg.shadowAltitude_ = 4;
			fg.alpha_ = alpha;
			fg.SetDirection(dir);
			fg.Render(ofsX, ofsY);
		} finally {
			fg.x_ = oldX;
			fg.y_ = oldY;
			fg.h_ = oldH;
			fg.scale_ = scaleOld;
			fg.alpha_ = alphaOld;
			fg.shadowAltitude_ = 0;
			fg.SetDirection(dirOld);
		}
	}
	public int GetUnitScale(FieldUnit unit) {
		return GetUnitScale(unit.token_);
	}
	public static int GetUnitScale(Fighter token) {
		// The scale shrinks tall sprites toward a visual height of 20 plus one fifth of whatever
		// exceeds 60, and is capped at 100 percent, so sprites are only ever scaled
		// down.
		int[] rect = token.GetRenderRect(100);
		// Example: a render height of 100 gives a visual of 20 + 40/5 =
		// 28, so the scale is 28*100/100 = 28.
		int visual = 20 + AppData.ClampMin(rect[2] - 60, 0) / 5;
		// Short sprites are scaled too: a height of 40 gives 20*100/40 = 50.
		int scale = AppData.ClampMax(visual * 100 / rect[2], 100);
		return scale;
	}

	/// <summary>
	/// The queue is replaced outright. Append mode (-1) is kept, while insert mode restarts at the
	/// front.
	/// </summary>
	public void ClearScript() {
		script_ = new Vector();
		if (insertScriptIndex_ != -1) {
			insertScriptIndex_ = 0;
		}
	}
	/// <summary>
	/// Move commands store x, y, a step length (3 here) and a camera flag in slot 7. Like every
	/// command, slot 1 starts at 0, and the raid drawing above reads that slot as its frame count.
	/// </summary>
	public void AddScriptMove(int x, int y, bool moveCamera) {
		AddScript(new int[] {SCR_MOVE, 0, x, y, 0, 0, 3, moveCamera ? 1 : 0}, null);
	}
	public void AddScriptMove(int x, int y, int len = 3, bool moveCamera = true) {
		AddScript(new int[] {SCR_MOVE, 0, x, y, 0, 0, len, moveCamera ? 1 : 0}, null);
	}
	public void AddScriptEvent() {
		AddScript(new int[] {SCR_EVENT, 0}, null);
	}
	public void AddScriptWait(int wait) {
		AddScript(new int[] {SCR_WAIT, 0, wait}, null);
	}
	public void AddScriptGoal() {
		AddScript(new int[] {SCR_GOAL, 0}, null);
	}
	public void AddScriptMessage(string text) {
		AddScriptMessage(text, 0);
	}
	public void AddScriptMessage(string text, int anchor) {
		AddScript(new int[] {SCR_MESSAGE, 0, anchor}, new object[] {text});
	}
	public void AddScriptClearMessage() {
		AddScript(new int[] {SCR_CLEAR_MESSAGE, 0}, null);
	}
	public void AddScriptMessageWait() {
		AddScript(new int[] {SCR_MESSAGE_WAIT, 0, -1}, null);
	}
	public void AddScriptMessageWait(int wait) {
		AddScript(new int[] {SCR_MESSAGE_WAIT, 0, wait}, null);
	}
	public void AddScriptMessagePush() {
		AddScript(new int[] {SCR_MESSAGE_PUSH, 0}, null);
	}
	public void AddScriptDamage(Fighter fighter, int damage) {
		AddScript(new int[] {SCR_DAMAGE, 0, damage}, new object[] {fighter});
	}
	public void AddScriptRepair(Fighter fighter, int repair) {
		AddScript(new int[] {SCR_REPAIR, 0, repair}, new object[] {fighter});
	}
	public void AddScriptLanding() {
		AddScript(new int[] {SCR_LANDING, 0}, null);
	}
	public void AddScriptEventMode(int eventMode) {
		AddScript(new int[] {SCR_EVENTMODE, 0, eventMode}, null);
	}
	public void AddScriptFighterState(Fighter fighter, int state) {
		AddScript(new int[] {SCR_FIGHTER_STATE, 0, state}, new object[] {fighter});
	}
	public void AddScriptScreenEffect(int type, bool wait) {
		AddScript(new int[] {SCR_SCREEN_EFFECT, 0, type, wait ? 1 : 0}, null);
	}
	public void AddScriptEffect(Fighter fighter, int effId, int x, int y, int h, int depth) {
		// The effect command has 17 slots; with a fighter given, position and depth are
		// stored relative to that fighter.
		int[] effCmd = new int[17];
		effCmd[1] = -1;
		effCmd[2] = fighter != null ? fighter.id_ : -1;
		effCmd[0] = effId;
		effCmd[3] = x;
		effCmd[4] = y;
		effCmd[5] = h;
		effCmd[10] = depth;
		if (fighter != null) {
			effCmd[3] = (int)(x - fighter.x_);
			effCmd[4] = (int)(y - fighter.y_);
			effCmd[5] = (int)(h - fighter.h_);
			// Depth is stored relative to fighter.y_*200, the same depth scale the drawing code
			// uses.
			effCmd[10] = (int)(depth - fighter.y_ * 200);
		}
		AddScript(new int[] {SCR_EFFECT, 0}, new object[] {effCmd});
	}
	public void AddScriptSe(int se) {
		AddScript(new int[] {SCR_SE, 0, se}, null);
	}
	public void AddScriptCamera(int x, int y) {
		AddScriptCamera(x, y, 100);
	}
	public void AddScriptCamera(int x, int y, int speed) {
		AddScript(new int[] {SCR_CAMERA, 0, x, y, 0, 0, 0, speed}, null);
	}
	public void AddScriptAltitude(int h) {
		AddScript(new int[] {SCR_ALTITUDE, 0, h}, null);
	}
	public void AddScriptEventSurprise() {
		AddScript(new int[] {SCR_EVENT_SURPRISE, 0, 20}, null);
	}
	public void AddScriptNotice(string text, bool warn) {
		// Notices default to sound 42.
		AddScriptNotice(text, warn, null, 42);
	}
	public void AddScriptNotice(string text, bool warn, DataPack data) {
		AddScriptNotice(text, warn, data, 42);
	}
	public void AddScriptNotice(string text, bool warn, int se) {
		AddScriptNotice(text, warn, null, se);
	}
	public void AddScriptNotice(string text, bool warn, DataPack data, int se) {
		AddScript(new int[] {SCR_NOTICE, 0, warn ? 1 : 0, se}, new object[] {text, data});
	}
	public void AddScriptGetItem(DataPack item, int itemNum, FieldChip mc) {
		AddScript(new int[] {SCR_GETITEM, 0, itemNum}, new object[] {item, mc});
	}
	public void AddScriptBattle() {
		AddScriptBattle(null, null);
	}
	public void AddScriptBattle(FieldChip mc, FieldGroup group) {
		AddScript(new int[] {SCR_BATTLE, 0}, new object[] {mc, group});
	}
	public void AddScriptEraseEvent() {
		AddScript(new int[] {SCR_ERASE_EVENT, 0}, null);
	}
	public void AddScriptMapEventState(int state) {
		AddScript(new int[] {SCR_MAPEVENT_STATE, 0, state}, null);
	}
	public void AddScriptCommandBox(int mode, int active, int visible) {
		AddScriptCommandBox(mode, active, visible, true);
	}
	public void AddScriptCommandBox(int mode, int active, int visible, bool init) {
		AddScript(new int[] {SCR_COMMAND_BOX, 0, mode, active, visible, init ? 1 : 0}, null);
	}
	public void AddScriptRandomEventUnit(FieldUnit unit, int eventId, int eventValue) {
		AddScript(new int[] {SCR_RANDOMEVENT_UNIT, 0, 0, eventId, eventValue}, new object[] {unit});
	}
	public void AddScriptAddEnchant(Fighter from, Fighter target, int skillId, int level, ItemData item) {
		AddScript(new int[] {SCR_ADD_ENCHANT, 0, skillId, level}, new object[] {from, target, item});
	}
	public void AddScriptDelEnchant(Fighter fighter, int skillId) {
		AddScript(new int[] {SCR_DEL_ENCHANT, 0, skillId}, new object[] {fighter});
	}
	public void AddScriptOpenMapChip() {
		AddScriptOpenMapChip(-1, -1, true);
	}
	public void AddScriptOpenMapChip(int xi, int yi, bool wait) {
		// If either coordinate is -1, an empty chip array is queued.
		if (xi == -1 || yi == -1) {
			AddScript(new int[] {SCR_OPEN_MAPCHIP, 0, wait ? 1 : 0}, new object[] {new FieldChip[0]});
		} else {
			AddScript(new int[] {SCR_OPEN_MAPCHIP, 0, wait ? 1 : 0}, new object[] {new FieldChip[] {field_.mapchips_[yi][xi]}});
		}
	}
	public void AddScriptOpenMapChip(FieldChip[] chips, bool wait) {
		AddScript(new int[] {SCR_OPEN_MAPCHIP, 0, wait ? 1 : 0}, new object[] {chips});
	}
	public void AddScriptEncountGaugeUp(int add) {
		AddScript(new int[] {SCR_ENCOUNT_GAUGE_UP, 0, add}, null);
	}
	public void AddScriptRaidEnemy() {
		AddScriptRaidEnemy(null);
	}
	public void AddScriptRaidEnemy(FieldGroup group) {
		AddScript(new int[] {SCR_RAID_ENEMY, 0, 0, 0, 0, 0, 0}, new object[] {group});
	}
	public void AddScriptEnchant() {
		AddScript(new int[] {SCR_ENCHANT, 0}, null);
	}
	public void AddScriptConsumeFuelMove() {
		AddScript(new int[] {SCR_CONSUME_FUEL_MOVE, 0}, null);
	}
	public void AddScriptPickItem() {
		AddScript(new int[] {SCR_PICK_ITEM, 0}, null);
	}
	public void AddScriptFocus(FieldChip mc) {
		AddScript(new int[] {SCR_FOCUS, 0, 0, 0}, new object[] {mc});
	}
	public void AddScriptAdvEvent() {
		AddScript(new int[] {SCR_ADV_EVENT, 0}, null);
	}
	public void AddScriptState(int state) {
		AddScript(new int[] {SCR_STATE, 0, state}, null);
	}
	public void AddScriptAddAuraGauge(float add) {
		// The amount is stored in hundredths, truncated, so 0.25 becomes 25.
		AddScript(new int[] {SCR_ADD_AURAGAUGE, 0, (int)(add * 100)}, null);
	}
	public void AddScriptBindEvent(int eventId, int chara, string arg) {
		AddScript(new int[] {SCR_BIND_EVENT, 0, eventId, chara}, new object[] {arg});
	}
	public void AddScriptChipScript(FieldChip mc, int[][] script) {
		AddScript(new int[] {SCR_CHIP_SCRIPT, 0}, new object[] {mc, script});
	}
	public void AddScriptWaitCommandBox() {
		AddScript(new int[] {SCR_WAIT_CMDBOX, 0}, null);
	}
	public void AddScriptPassgeTurn() {
		AddScript(new int[] {SCR_PASSAGE_TURN, 0}, null);
	}
	public void AddScriptChangeResult(int resultMode) {
		AddScript(new int[] {SCR_CHANGE_RESULT, 0, resultMode}, null);
	}
	public void AddScriptRescue(Quest quest) {
		AddScript(new int[] {SCR_RESCUE, 0}, new object[] {quest});
	}
	public void AddScriptCellJump(int x, int y) {
		AddScript(new int[] {SCR_CELL_JUMP, 0, x, y, 0, 0, 0, 100}, null);
	}
	public void AddScriptCheckPoint(MapEventData evt) {
		AddScript(new int[] {SCR_CHECKPOINT, 0, 0, 0, 0, 0, 0, 0}, new object[] {evt});
	}
	public void AddScriptContact() {
		AddScript(new int[] {SCR_CONTACT, 0, 0, 0}, null);
	}
	public void AddScriptContactMap(int[][] mapchips) {
		AddScript(new int[] {SCR_CONTACT_MAP, 0, 0, 0}, new object[] {mapchips});
	}
	public void AddScriptContactGift() {
		AddScript(new int[] {SCR_CONTACT_GIFT, 0, 0, 0}, null);
	}
	
	/// <summary>
	/// insertScriptIndex_ of -1 means append. Otherwise each insert moves the index forward, so
	/// commands A then B inserted at 0 run as A, B ahead of what was already queued.
	/// </summary>
	public void AddScript(int[] script, object[] arg) {
		if (insertScriptIndex_ == -1) {
			script_.AddElement(new object[] {script, arg});
		} else {
			script_.InsertElementAt(new object[] {script, arg}, insertScriptIndex_);
			insertScriptIndex_++;
		}
	}
	public int[] GetFirstScript() {
		// An empty queue yields null, and GetFirstScriptId turns that into -1.
		if (script_.Size() == 0) return null;
		object[] adat = (object[])script_.FirstElement();
		return (int[])adat[0];
	}
	public int GetFirstScriptId() {
		int[] scr = GetFirstScript();
		if (scr == null) return -1;
		return scr[0];
	}
	public void RemoveScript(int scrId) {
		// Walking backward lets removals happen without skipping the element that shifts into the
		// freed slot.
		for (int i = script_.Size() - 1;i >= 0;i--) {
			object[] adat = (object[])script_.ElementAt(i);
			if (((int[])adat[0])[0] == scrId) {
				script_.RemoveElementAt(i);
			}
		}
	}
	public override bool CheckMainWindow() {
		return true;
	}
	public void ChangeResult(int result) {
		// 20121115 エンカウントゲージの上昇を記録
		if (result == 0) {
			apdat_.save_.ints[29] = 1;
		} else if (result == 4) {
			apdat_.save_.ints[29] = 2;
		} else {
			apdat_.save_.ints[29] = 0;
		}
		for (int i = 0;i < script_.Size();i++) {
			object[] adat = (object[])script_.ElementAt(i);
			int[] scr = (int[])adat[0];
			// Each queued map event state is applied at once to the event under the unit, and the
			// chip's group is cleared.
			if (scr[0] == SCR_MAPEVENT_STATE) {
				FieldChip mc = field_.GetMapChipFromPosition(unitX_, unitY_);
				if (mc.eventId_ >= 100) {
					apdat_.mapEventData_[mc.eventId_ - 100].ChangeState(scr[2]);
				} else if (scr[2] == 2 && mc.eventId_ == 8) {
					// 落し物状態クリア
					mc.fieldDropItem_.opt_[4] = 0;
				}
				mc.group_ = null;
			}
		}
		for (int i = 0;i < myGroup_.units_.Length;i++) {
			if (myGroup_.units_[i] == null) continue;
			Fighter f = myGroup_.units_[i].fighter_;
			// A shot-down fighter's airplane gets state 1 with the field, stage and time of the
			// fall.
			if (f.IsShootDown()) {
				Airplane plan = f.airplane_;
				plan.ChangeState(1);
				plan.fallField_ = field_.data_.id_;
				plan.fallStage_ = field_.stage_.id_;
				plan.fallTime_ = AppData.GetTimeMillis();
			}
		}
		result_ = result;
		resultFrame_ = 0;
		resultFireworks_ = new Vector();
		// Result fields are reset before ChangeState(4). The goal script for result 0 runs
		// afterward, and its exceptions are only logged, and only when Config.PRINT is set.
		ChangeState(4);
		if (result == 0) {
			if (field_.quest_ != null && field_.quest_.data_.goalScript_.Length > 0) {
				try {
					field_.goal_.ExecuteScript(field_.quest_.data_.goalScript_);
				} catch (System.Exception e) {
					if (kairo.common.cfg.Config.PRINT) {
						Log.Info(e);
					}
				}
			}
			
			// For a win, creatures defeated here whose data has flag 32 get lockRandomAppear_
			// cleared.
			for (int i = 0;i < field_.creaturesDefeat_.Length;i++) {
				if (field_.creaturesDefeat_[i] <= 0) continue;
				CreatureData cd = apdat_.creatureData_[i];
				if (cd == null) continue;
				if (cd.Check(32)) {
					cd.lockRandomAppear_ = false;
				}
			}
		}
	}
	public void SetUnitPosition(int x, int y, bool moveCamera = true) {
		this.unitX_ = x;
		this.unitY_ = y;
		if (moveCamera) {
			SetCursor();
		}
	}
	public void SetCursor() {
		// The camera target sits a quarter of the view right of the unit and 20 pixels above it.
		SetCursor(unitX_ + VIEW_W / 4, unitY_ - 20);
	}
	public void SetCursor(int x, int y) {
		int[] camPos = GetCameraPosition(x, y);
		this.camX_ = camPos[0];
		this.camY_ = camPos[1];
	}
	public int[] GetCameraPosition(int x, int y) {
		// The returned array is the shared getCameraPosition_result, so callers must read it
		// before calling again. The point is clamped inside the field view rect [x, y, w, h], then
		// centered and clamped so the view stays inside it.
		int[] camPos = getCameraPosition_result;
		int[] f = apdat_.field_.view_;
		int right = f[0] + f[2];
		int bottom = f[1] + f[3];
		x = AppData.Clamp(x, f[0], right - 6);
		y = AppData.Clamp(y, f[1], bottom - 12);		// マップチップ用の+12
		camPos[0] = AppData.Clamp(x - VIEW_W / 2, f[0], right - VIEW_W);
		camPos[1] = AppData.Clamp(y - VIEW_H / 2, f[1], bottom - VIEW_H);
		return camPos;
	}
	public void SetCameraPosition(int x, int y) {
		int[] f = apdat_.field_.view_;
		// Unlike GetCameraPosition, this clamps the given top-left corner directly, without
		// centering.
		camX_ = AppData.Clamp(x, f[0], f[0] + f[2] - VIEW_W);
		camY_ = AppData.Clamp(y, f[1], f[1] + f[3] - VIEW_H);
	}
	private void SetNoticeMessage(string text) {
		SetNoticeMessage(text, false, null, 42);
	}
	private void SetNoticeMessage(string text, bool warn) {
		SetNoticeMessage(text, warn, null, 42);
	}
	private void SetNoticeMessage(string text, bool warn, int se) {
		SetNoticeMessage(text, warn, null, se);
	}
	private void SetNoticeMessage(string text, bool warn, DataPack data, int se) {
		SetNoticeMessage(text, warn, data, se, 1);
	}
	private void SetNoticeMessage(string text, bool warn, DataPack data, int se, int dataNum) {
		noticeFrame_ = 0;
		noticeText_ = text;
		noticeWarn_ = warn;
		noticeData_ = data;
		noticeDataNum_ = dataNum;
		// Sound -1 plays nothing. Sound 32 also sets bgm_ to -1 and passes it to PlayBgm first.
		if (se != -1) {
			if (se == 32) {
				bgm_ = -1;
				apdat_.PlayBgm(bgm_);
				apdat_.PlaySe(se);
			} else {
				apdat_.PlaySe(se);
			}
		}
	}
	private void ChangeEventMode(int mode) {
		// Switching mode restarts its state and frame count. Mode 1 sets up both dice, mode 2 the
		// plain dice only, and mode 3 the target with its start time backdated 100 ms.
		eventMode_ = mode;
		eventState_ = 0;
		frame_ = 0;
		if (mode == 1) {
			InitEventDice();
			InitDice();
		} else if (mode == 2) {
			InitDice();
		} else if (mode == 3) {
			InitEventTarget();
			eventTarget_ = 0;
			eventTargetBeginTime_ = JSystem.CurrentTimeMillis() - 100;
		}
	}
}
}
#pragma warning restore 414, 162
