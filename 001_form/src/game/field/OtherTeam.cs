/*
 * Simulates one rival team wandering the field grid. The constructor takes team names and ids from
 * members[0] and, when present, members[2]. Update runs a state machine: idle periodically calls
 * MoveStart to pick a weighted random neighbouring cell, move steps the pixel position until it
 * crosses that cell's centre, and an event-2 chip sends the team through escape into lost. Draw
 * and Update both refresh drawPos_ through UpdateDrawPos, which nudges the drawn Y away from the
 * player and from teams earlier in form_.otherTeams_, reading whatever draw positions those teams
 * last stored.
 */
using System;
using bririlin.unity.m3d4.util3d;
using main;
using data;
using form;

namespace game.field {
	public class OtherTeam {
		
		AppData apdat_;
		FieldForm form_;
		Field field_;
		
		public string[] teamName_;
		public long[] friendId_;
		public Character[] members_;
		public FieldGroup group_;
		
		public FieldUnit unit_;
		public int unitX_;
		public int unitY_;
		public int unitH_;
		public int unitDir_;
		public int frame_;
		
		public int teamRank_;
		
		// State
		
		public const int STATE_IDLE = 0;
		public const int STATE_MOVE = 1;
		public const int STATE_ESCAPE = 2;
		public const int STATE_LOST = 3;
		
		/// <summary>
		/// Holds one of the STATE_ constants; ChangeState sets it and also resets frame_.
		/// </summary>
		public int state_ = 0;
		/// <summary>
		/// Filled by MoveStart: [0],[1] are the pixel centre of the target cell, [2],[3] the
		/// starting cell and [4],[5] the target cell indices.
		/// </summary>
		public int[] move_;
		/// <summary>
		/// The cell the team last left; MoveStart gives it weight 1 against 100 for other
		/// candidates, so the team rarely steps straight back.
		/// </summary>
		public FieldChip prev_;
		/// <summary>
		/// While this is between 1 and 9, Draw shows a marker above the team.
		/// </summary>
		public int contactFrame_;
		
		/// <summary>
		/// The constructor replaces this with 40 plus main.Util.Random(40); an idle team starts a
		/// move when frame_ is a multiple of it.
		/// </summary>
		public int moveInterval_ = 60;
		
		public OtherTeam(Character[] members) {
			apdat_ = AppData.GetInstance();
			form_ = apdat_.frmField_;
			field_ = form_.field_;
			
			// A third member decides whether the team lists two affiliations, read from members[0]
			// and members[2].
			if (members[2] != null) {
				teamName_ = new string[] {members[0].GetBelongTeamName(), members[2].GetBelongTeamName()};
				friendId_ = new long[] {members[0].belongTeamId_, members[2].belongTeamId_};
			} else {
				teamName_ = new string[] {members[0].GetBelongTeamName()};
				friendId_ = new long[] {members[0].belongTeamId_};
			}
			
			members_ = members;
			
			group_ = new FieldGroup();
			
			prev_ = null;
			
			ChangeState(STATE_IDLE);
			
			moveInterval_ = 40 + main.Util.Random(40);
			
			if (members.Length > 0) {
				this.teamRank_ = members[0].teamRank_;
			}
		}
		
		// Update
		
		public void ChangeState(int state) {
			this.state_ = state;
			this.frame_ = 0;
			if (unit_ != null) {
				// Truncates the bob counter to a multiple of 10, e.g. 37 becomes 30, so the 0/1
				// offset Draw takes from upDownAngle_ / 10 % 2 restarts on a step boundary.
				unit_.token_.upDownAngle_ = (unit_.token_.upDownAngle_ / 10) * 10;
			}
		}
		
		public void Update() {
			if (this.state_ == STATE_LOST) {
				return;
			}
			
			UpdateDrawPos();
			
			FieldChip chip = field_.GetMapChipFromPosition(this.unitX_, this.unitY_);
			this.frame_++;
			
			if (this.state_ == STATE_IDLE) {
				// Standing on a chip whose eventId_ is 2 makes the team leave instead of moving.
				if (chip.eventId_ == 2) {
					ChangeState(STATE_ESCAPE);
				} else {
					this.unit_.token_.upDownAngle_++;
					// Moves are not started while form_.state_ is 2 or 3.
					if (this.frame_ % this.moveInterval_ == 0 && form_.state_ != 3 && form_.state_ != 2) {
						MoveStart();
					}
				}
			} else if (this.state_ == STATE_MOVE) {
				int moveX = move_[2];
				int moveY = move_[3];
				int tgtX = move_[4];
				int tgtY = move_[5];
				int mx = 0;
				int my = 0;
				
				// The same cell column gives a diagonal step of (-1,+2) toward larger y or (+1,-2)
				// toward smaller y. Otherwise the team slides 2 pixels a frame horizontally. For
				// example, moving from cell (3,4) to (3,5) steps by (-1,+2).
				if (moveX == tgtX) {
					if (moveY < tgtY) {
						mx = -1;
						my = +2;
					}
					if (moveY > tgtY) {
						mx = +1;
						my = -2;
					}
				} else {
					if (moveX < tgtX) {
						mx = +2;
					}
					if (moveX > tgtX) {
						mx = -2;
					}
				}
				// Rightward steps set unitDir_ to 0 and leftward horizontal steps set it to 1; a
				// step with my != 0 and mx < 0 leaves it unchanged.
				if (my == 0) {
					if (mx > 0) {
						this.unitDir_ = 0;
					} else if (mx < 0) {
						this.unitDir_ = 1;
					}
				} else if (mx > 0) {
					this.unitDir_ = 0;
				}
				
				int prevX = this.move_[0] - this.unitX_;
				int prevY = this.move_[1] - this.unitY_;
				
				this.unitX_ += mx;
				this.unitY_ += my;
				
				int nextX = this.move_[0] - this.unitX_;
				int nextY = this.move_[1] - this.unitY_;
				// Arrival is detected as a sign change of the offset to the centre, on X for
				// horizontal steps and on Y for diagonal ones. For example, with a centre x of 100
				// and unitX_ 99, the offsets are 1 then -1 and their product is -1, so the team
				// goes idle at 101 without snapping back.
				if (my == 0 && prevX * nextX <= 0 || my != 0 && prevY * nextY <= 0) {
					ChangeState(STATE_IDLE);
				}
			} else if (this.state_ == STATE_ESCAPE) {
				// The team rises one height unit per frame; after 10 frames it is lost, and Update
				// and Draw then ignore it.
				this.unitH_ += 1;
				if (this.frame_ >= 10) {
					ChangeState(STATE_LOST);
				}
			}
			
		}
		
		/// <summary>
		/// Scans each linked direction of the current chip, walking past non-cell chips to the
		/// first cell. That cell becomes a candidate unless a group occupies it, it is the field
		/// start point or it is the player's cell. One candidate is then drawn by weight, move_ and
		/// prev_ are filled and the state switches to move; with no candidate, nothing changes.
		/// </summary>
		void MoveStart() {
			FieldChip chip = field_.GetMapChipFromPosition(this.unitX_, this.unitY_);
			
			int beginX = chip.xi_;
			int beginY = chip.yi_;
			
			System.Collections.Generic.List <int[]> targets = new System.Collections.Generic.List <int[]>();
			for (int i = 0; i < chip.link_.Length; i++) {
				int linkNo = chip.link_[i];
				FieldChip link = chip;
				while (link != null) {
					link = field_.GetMapChip(link.xi_ + AppData.DIRECT1[linkNo][0], link.yi_ + AppData.DIRECT1[linkNo][1]);
					if (link != null && link.IsCell()) {
						if (link.group_ != null) {
							// チームがいる
							break;
						}
						if (link.xi_ == field_.startPoint_[0] && link.yi_ == field_.startPoint_[1]) {
							// スタートポイントには行かない
							break;
						}
						// The player's cell depends on the form state: the move origin in state 2,
						// the move target (already a cell location) in state 3, and the current
						// position otherwise.
						int [] lastPosition;
						if (form_.state_ == 2) {
							lastPosition = Field.GetCellLocation(form_.moveBeginPosition_[0], form_.moveBeginPosition_[1]);
						} else if (form_.state_ == 3) {
							lastPosition = form_.moveTargetPosition_;
						} else {
							lastPosition = Field.GetCellLocation(form_.unitX_, form_.unitY_);
						}
						if (lastPosition != null && lastPosition[0] == link.xi_ && lastPosition[1] == link.yi_) {
							// プレイヤーが今いる地点には行かない
							break;
						}
						int weight = 100;
						if (link == prev_) {
							weight = 1;
						}
						if (weight > 0) {
							targets.Add(new int[] { weight, link.xi_, link.yi_ });
						}
						break;
					}
				}
			}
			if (targets.Count <= 0) {
				return;
			}
			
			int totalWeight = 0;
			for (int i=0;i<targets.Count;i++) {
				totalWeight += targets[i][0];
			}
			// Cumulative pick: with weights 100 and 1, a draw below 100 selects the first target
			// and 100 selects the second. randomVal is then reused as the chosen index.
			int randomVal = main.Util.Random(totalWeight);
			
			totalWeight = 0;
			for (int i = 0; i < targets.Count; i++){
				totalWeight += targets[i][0];
				if (randomVal < totalWeight) {
					randomVal = i;
					break;
				}
			}
			FieldChip moveChip = field_.GetMapChip(targets[randomVal][1], targets[randomVal][2]);
			if (moveChip == null) {
				return;
			}
			
			int[] pos = Field.GetCellCenter(moveChip.xi_, moveChip.yi_);
			
			this.move_ = new int[] { pos[0], pos[1], beginX, beginY ,moveChip.xi_, moveChip.yi_ };
			// Remembered so that the next MoveStart downweights a return here.
			this.prev_ = field_.GetMapChip(beginX, beginY);
			ChangeState(STATE_MOVE);
		}
		
		// Draw
		
		public void Draw(int ofsX,int ofsY) {
			if (this.state_ == STATE_LOST) {
				return;
			}
			UpdateDrawPos();
			
			int alpha = 255;
			
			if (this.state_ == STATE_ESCAPE) {
				// Escape fades alpha from 255 to 0 across its 10 frames.
				alpha = bririlin.unity.graph.Graph.Easing(255, 0, 10, this.frame_, 0);
			}
			
			int[] drawPos = GetDrawPos();
			
			form.FieldForm.RenderUnit(ofsX, ofsY, unit_, drawPos[0], drawPos[1], drawPos[2] + unit_.token_.upDownAngle_ / 10 % 2, unitDir_, alpha);
			
			
			// The marker rises by an eased offset, and its sort key grows with the drawn y.
			if (0 < this.contactFrame_ && this.contactFrame_ < 10) {
				int contactY = (drawPos[2] + 20) + bririlin.unity.graph.Graph.Easing(0, 10, 5, contactFrame_, 80);
				this.apdat_.InsertGameObject(0, 4, -1, drawPos[1] * 200 + 10, 140, 0, drawPos[0] + ofsX, drawPos[1] - contactY + ofsY);
			}
		}
		
		/// <summary>
		/// Shared by reference: GetDrawPos returns this array itself, and later teams read it in
		/// their UpdateDrawPos.
		/// </summary>
		int[] drawPos_ = new int[3];
		
		public int[] GetDrawPos() {
			return drawPos_;
		}
		public void UpdateDrawPos() {
			// Outside idle and move, drawPos_ keeps its last values.
			if (this.state_ != STATE_IDLE && this.state_ != STATE_MOVE) {
				return;
			}
			
			// The Y drawn last frame decides which way to shift.
			int prevY = this.drawPos_[1];
			
			drawPos_[0] = this.unitX_;
			drawPos_[1] = this.unitY_;
			drawPos_[2] = this.unitH_;
			
			int[] target = null;
			int window = 0;
			int myIndex = form_.otherTeams_.IndexOf(this);
			// i = -1 stands for the player (its move origin while form_.state_ is 2); the other
			// indices are the teams before this one in otherTeams_. The one with the highest
			// Easing score over a 50-unit range becomes target.
			for (int i = -1; i < myIndex; i++) {
				
				int tmpTgtX, tmpTgtY;
				if (i == -1) {
					if (form_.state_ == 2) {
						tmpTgtX = form_.moveBeginPosition_[0];
						tmpTgtY = form_.moveBeginPosition_[1];
					} else {
						tmpTgtX = form_.unitX_;
						tmpTgtY = form_.unitY_;
					}
				} else {
					int[] tgtPos = form_.otherTeams_[i].GetDrawPos();
					tmpTgtX = tgtPos[0];
					tmpTgtY = tgtPos[1];
				}
				
				float dx = tmpTgtX - this.unitX_;
				// The Y difference is halved by integer division before the distance is taken,
				// e.g. 5 becomes 2, so vertical gaps count half.
				float dy = (tmpTgtY - this.unitY_) / 2;
				
				float distTo = bririlin.unity.m3d4.util3d.FastMath.Sqrt(dx * dx + dy * dy);
				
				int windowTmp = bririlin.unity.graph.Graph.Easing(100, 0, 50, (int)distTo, 0);
				
				if (windowTmp <= window) {
					continue;
				}
				window = windowTmp;
				target = new int[] { tmpTgtX, tmpTgtY };
			}
			
			if (target != null) {
				int insVal = 12;
				// Shifts up to 12 away from the target, scaled by window: upward when the target
				// lies below the previous drawn Y, downward otherwise.
				if (target[1] > prevY) insVal *= -1;
				drawPos_[1] += bririlin.unity.graph.Graph.Easing(0, insVal, 100, window, 0);
			}
		}
	}
}
