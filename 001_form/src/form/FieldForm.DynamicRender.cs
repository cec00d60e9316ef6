using form;
using game;
using game.field;
using java.lang;
using java.util;
using bririlin.unity.graph;
using bririlin.unity.graphics;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using main;
using data;
namespace form
{
	public partial class FieldForm : MyFormBase
	{
		/// <summary>
		/// Redraws the HUD layer over the field: status boxes, radar, effects, command box, area
		/// banner, move prompt, event roulette and dice panels, and the item notice. Returns false
		/// without touching the offscreen when nothing needs redrawing.
		/// </summary>
		private bool DynamicRender(Graphics g, Offscreen offscreen)
		{
			// The redraw is skipped only when the offscreen already holds an image and the form is
			// neither active nor allowed forced touch registration. An empty offscreen is always
			// drawn so the first frame is never blank.
			if (!offscreen.IsEmpty && !Active() && !this.view_.CanForceRegistTouch(this))
			{
				return false;
			}
			// Clears to fully transparent so the field layer beneath shows through wherever the
			// HUD draws nothing.
			offscreen.Clear(0, 0, 0, 0);
			BattleTarget selectTarget = ((CommandBox)this.cmdBox_).GetSelectTarget();
			// Every status box is drawn once per pass, with the pass index passed through. All
			// boxes finish pass 0 before any box starts pass 1, so one box's pass 1 output can
			// never be covered by a neighbour's pass 0 output.
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < this.apdat_.statusBox_.Length; j++)
				{
					StatusBox statusBox = this.apdat_.statusBox_[j];
					// A box is marked as highlighted only when an active unit exists and that box
					// holds it, so a null active unit highlights nothing.
					statusBox.Draw(g, 0, 0, i, this.activeUnit_ != null && statusBox.unit_ == this.activeUnit_, -1, false);
				}
			}
			// The radar, its notice and its blips are drawn only while this app-data flag is set.
			if (this.apdat_.Check(34359738368L))
			{
				if (this.raderNoticeNum_ > 0)
				{
					int num = 255;
					// Fades the notice in from 0 to 255 over the first 3 notice frames. The text
					// further down waits until the fade reaches full.
					int num2 = Graph.Easing(0, num, 3, this.raderNoticeFrame_, 0);
					int num3 = 88;
					int num4 = 20;
					// Right-aligns the 88-wide notice 20 pixels from the screen edge. For example,
					// a 320-wide screen gives x = 320 - 20 - 88 = 212.
					int num5 = this.view_.GetGameWidth() - 20 - num3;
					int num6 = FieldForm.VIEW_Y;
					// The notice graphic is clipped to the field view so it cannot spill onto the
					// command box.
					g.SetClip((float)FieldForm.VIEW_X, (float)FieldForm.VIEW_Y, (float)FieldForm.VIEW_W, (float)FieldForm.VIEW_H);
					if (num2 > 0)
					{
						// A render mode of 1 with alpha a and 255 - a is used here, and throughout
						// this file, for fades.
						g.SetRenderMode(1, num2, 255 - num2);
						this.apdat_.resField_.DrawSeb(g, (float)num5, (float)num6, FieldForm.SCR_BIND_EVENT);
						g.SetRenderMode();
					}
					g.ClearClip();
					if (num2 >= num)
					{
						g.SetColor(255, 255, 128);
						string text = string.Empty;
						int num7 = 0;
						// A distance of 3 or less selects the "near" message and blink period;
						// anything farther selects the "faint" one.
						if (this.raderNoticeDist_ <= 3)
						{
							text = MyFormBase.LT("近くに反応！");
							num7 = FieldForm.SCR_EVENTMODE;
						}
						else
						{
							text = MyFormBase.LT("反応は鈍い");
							num7 = FieldForm.SCR_RAID_ENEMY;
						}
						// Blinks the text: it is visible for the first two-thirds of each period,
						// counted from the frame where the fade-in ends.
						if ((this.raderNoticeFrame_ - 3) % num7 < num7 * 2 / 3)
						{
							g.DrawString(text, (float)(num5 + num3 / 2 + 1), (float)(num6 + 5), 2);
						}
					}
					// The notice frame only advances while a notice is pending, so the fade and
					// blink restart each time a new notice appears.
					this.raderNoticeFrame_++;
				}
				int num8 = FieldForm.SCR_ENCOUNT_GAUGE_UP;
				int num9 = FieldForm.SCR_ENCOUNT_GAUGE_UP;
				int num10 = this.view_.GetGameWidth() - num8;
				int num11 = FieldForm.VIEW_Y - 3;
				// State 3 keeps the last gauge-up value, so the radar display does not change
				// while that state runs.
				if (this.state_ != 3)
				{
					this.encountGaugeUpValue_ = this.myGroup_.GetEncountGaugeUp();
				}
				int num12 = this.rader_;
				int num13 = this.GetEncountGaugeMax() - this.encountGauge_;
				int num14 = 99;
				if (this.encountGaugeUpValue_ > 0)
				{
					// Ceiling division gives the number of remaining gauge steps until an
					// encounter. For example, 25 remaining with 10 per step gives (25 + 9) / 10 =
					// 3. If the step size is 0 or less the count stays at 99, which never triggers
					// the warning frames.
					num14 = (num13 + this.encountGaugeUpValue_ - 1) / this.encountGaugeUpValue_;
				}
				// With 1 step or fewer left, the radar frame is shifted by 20; with exactly 2
				// left, by 10. This selects the warning variants of the radar sprite.
				if (num14 <= 1)
				{
					num12 += 20;
				}
				else if (num14 <= 2)
				{
					num12 += 10;
				}
				this.apdat_.resField_.DrawSeb(g, (float)num10, (float)num11, FieldForm.SCR_COMMAND_BOX, num12);
				for (int k = 0; k < this.raderObjects_.Size(); k++)
				{
					// Each radar entry is an int array. Index 1 selects the chip, index 2 gives
					// the angle, and index 4 is the age used for fading.
					int[] array = (int[])this.raderObjects_.ElementAt(k);
					FieldChip fieldChip = this.raderChips_[array[1]];
					// A blip stays fully visible for one radar period, then fades to 0 over the
					// next seven periods.
					int num15 = Graph.Easing(255, 0, this.GetRaderSpeed() * 7, array[4] - this.GetRaderSpeed(), -80);
					if (num15 > 0)
					{
						g.SetRenderMode(1, num15, 255 - num15);
						float num16 = 9f;
						// Places the blip on a circle of radius 9 around the radar centre. Angle 0
						// is straight up, and screen y grows downward, hence the subtraction of
						// the cosine term.
						int x = num10 + num8 / 2 + (int)(bririlin.unity.m3d4.util3d.FastMath.Sin((float)array[2]) * num16);
						int y = num11 + num9 / 2 - (int)(bririlin.unity.m3d4.util3d.FastMath.Cos((float)array[2]) * num16);
						// Event id 9 uses sprite frame 0; every other event uses frame 1.
						if (fieldChip.eventId_ == 9)
						{
							this.apdat_.resField_.DrawSeb(g, (float)x, (float)y, FieldForm.SCR_RANDOMEVENT_UNIT, 0);
						}
						else
						{
							this.apdat_.resField_.DrawSeb(g, (float)x, (float)y, FieldForm.SCR_RANDOMEVENT_UNIT, 1);
						}
						g.SetRenderMode();
					}
				}
			}
			// The effect and z-sort steps run in order: clear the z-sort list, queue the effects,
			// sort, then draw. Drawing before sorting would layer the effects wrongly.
			this.apdat_.ClearZSortObjects(0);
			this.apdat_.RenderEffectObjects(null, 0, 0);
			this.apdat_.DrawEffect3D(this.viewScreen_, 0, 0);
			this.apdat_.Zsort(0);
			this.apdat_.DrawZSortObjects(g, 0, false);
			int num17 = FieldForm.VIEW_Y + FieldForm.VIEW_H;
			// When the command box is disabled, the extra false argument is passed to its draw
			// call.
			if (this.IsCmdBoxEnable())
			{
				this.cmdBox_.Draw(g, 0, num17);
			}
			else
			{
				this.cmdBox_.Draw(g, 0, num17, false);
			}
			if (this.state_ == 0)
			{
				// The area-name banner starts 10 frames after entering state 0 and is shown while
				// that offset lies strictly between 0 and CMDBOX_HEIGHT.
				int num18 = this.frame_ - 10;
				int cMDBOX_HEIGHT = FieldForm.CMDBOX_HEIGHT;
				if (0 < num18 && num18 < cMDBOX_HEIGHT)
				{
					int num19 = FieldForm.VIEW_X + FieldForm.VIEW_W / 2;
					int num20 = FieldForm.VIEW_Y + FieldForm.VIEW_H / 2 + FieldForm.SCR_CHANGE_RESULT;
					int num21 = Graph.Easing(0, 255, 5, num18, 0);
					// The fade-out test compares the raw frame counter, not the offset, so fading
					// out starts 10 frames earlier than the offset alone would suggest.
					if (cMDBOX_HEIGHT - 5 <= this.frame_)
					{
						num21 = Graph.Easing(0, 255, 5, cMDBOX_HEIGHT - num18, 0);
					}
					// A quest name, when a quest is present, takes the place of the field's own
					// name.
					string text2 = this.apdat_.field_.data_.name_;
					if (this.apdat_.field_.quest_ != null)
					{
						text2 = this.apdat_.field_.quest_.GetName();
					}
					// The banner body is at least 72 pixels wide, and the end caps add 80 in
					// total. A 50-pixel name therefore gives a 152-pixel banner.
					int num22 = AppData.ClampMin(g.GetFont(null).StringWidth(text2), 72);
					int num23 = num22 + 80;
					int num24 = num19 - num23 / 2;
					int num25 = num20 + Graph.Easing(-3, 0, 2, num18, 0);
					g.SetRenderMode(1, num21, 255 - num21);
					this.apdat_.resField_.DrawSeb(g, (float)num24, (float)num25, FieldForm.SCR_SCREEN_EFFECT, 0);
					// The banner is drawn in three parts: left cap, a middle piece repeated across
					// the text width, then the right cap.
					this.apdat_.DrawSebRepeat(g, this.apdat_.resField_, num24 + FieldForm.SCR_WAIT_CMDBOX, num25, FieldForm.SCR_SCREEN_EFFECT, 1, num22);
					this.apdat_.resField_.DrawSeb(g, (float)(num24 + num23 - FieldForm.SCR_WAIT_CMDBOX), (float)num25, FieldForm.SCR_SCREEN_EFFECT, 2);
					g.SetRenderMode();
					// The text is revealed by widening a clip rectangle 10 pixels per frame, from
					// offset 5 until 10 frames before the end.
					if (5 <= num18 && num18 < cMDBOX_HEIGHT - 10)
					{
						g.SetClip((float)(num19 - num22 / 2 - 5), 0f, (float)AppData.ClampMax((num18 - 5) * 10, this.view_.GetGameWidth()), (float)this.view_.GetGameHeight());
						g.SetColor(0, 0, 0);
						g.DrawStringBold(text2, (float)num19, (float)num20, Graphics.GetColorOfRGB(255, 255, 255), FieldForm.SCR_FOCUS);
						this.apdat_.resField_.DrawSeb(g, (float)(num24 + num23 - FieldForm.SCR_SCREEN_EFFECT), (float)(num20 - 4), FieldForm.SCR_ADD_ENCHANT);
						g.ClearClip();
					}
				}
			}
			// The move prompt appears only in state 2 and only while no script is queued.
			if (this.state_ == 2 && this.script_.Size() == 0)
			{
				int num26 = 110;
				int num27 = FieldForm.SCR_GETITEM;
				int num28 = (this.view_.GetGameWidth() - num26) / 2;
				// Centres the prompt box vertically in the area below the view, then moves it 8
				// pixels down.
				int num29 = FieldForm.VIEW_Y + FieldForm.VIEW_H + (this.view_.GetGameHeight() - num27 - (FieldForm.VIEW_Y + FieldForm.VIEW_H)) / 2 + 8;
				g.SetRenderMode(1, 128, 128);
				g.SetColor(0, 0, 0);
				g.FillRect((float)num28, (float)num29, (float)num26, (float)num27);
				g.SetRenderMode();
				g.SetColor(100, 200, 255);
				g.DrawRect2((float)(num28 - 1), (float)(num29 - 1), (float)(num26 + 2), (float)(num27 + 2));
				g.SetColor(50, 100, 128);
				g.DrawRect2((float)(num28 - 2), (float)(num29 - 2), (float)(num26 + 4), (float)(num27 + 4));
				int num30 = num29 + 3;
				// Moves remaining equals the allowed distance minus the steps already routed.
				int num31 = this.moveDist_ - this.moveRoute_.Size();
				int[] cellLocation = Field.GetCellLocation(this.unitX_, this.unitY_);
				FieldChip fieldChip = this.field_.mapchips_[cellLocation[1]][cellLocation[0]];
				// A "touch to finish" prompt replaces the counter when no moves are left or the
				// current cell has event flag 4. Skill id 123 in mode 6 always forces it.
				bool flag = num31 == 0 || fieldChip.CheckEventFalg(4);
				if (this.cmdBox_.mode_ == 6 && ((CommandBox)this.cmdBox_).skill_.id_ == 123)
				{
					flag = true;
				}
				if (flag)
				{
					g.SetColor(255, 255, 255);
					Util.DrawStringShadow(g, MyFormBase.LT("タッチして完了"), num28 + num26 / 2, num30, Graphics.GetColorOfRGB(0, 0, 0), 2);
				}
				else
				{
					string text3 = MyFormBase.LT("あと");
					string text4 = MyFormBase.LT("マス移動");
					int num32 = 20;
					Font font = g.GetFont(null);
					// The total width of "remaining N cells" is measured first so the whole phrase
					// can be centred. A fixed 20-pixel slot is kept for the number image.
					int num33 = font.StringWidth(text3) + num32 + font.StringWidth(text4);
					int num34 = num28 + num26 / 2 - num33 / 2;
					g.SetColor(255, 255, 255);
					Util.DrawStringShadow(g, text3, num34, num30, Graphics.GetColorOfRGB(0, 0, 0));
					num34 += font.StringWidth(text3);
					this.apdat_.DrawNumImage(g, 113, (long)num31, (float)(num34 + num32 / 2), (float)num30, 0, 2);
					num34 += num32;
					Util.DrawStringShadow(g, text4, num34, num30, Graphics.GetColorOfRGB(0, 0, 0));
				}
				// Converts the unit's world position to screen space. The marker above the unit
				// shows the count, or else a bobbing sprite that moves 2 pixels every 8 frames.
				int num35 = this.unitX_ + (FieldForm.VIEW_X - this.camX_);
				int num36 = this.unitY_ + (FieldForm.VIEW_Y - this.camY_) - 20 - FieldForm.SCR_OPEN_MAPCHIP;
				if (num31 > 0 && !fieldChip.CheckEventFalg(4))
				{
					this.apdat_.DrawNumImage(g, 113, (long)num31, (float)num35, (float)num36, 0, 2);
				}
				else
				{
					this.apdat_.resCom_.DrawSebAnchor(g, (float)num35, (float)(num36 + 7 + this.loopCounter_ / 8 % 2 * 2), 62, 1, 2);
				}
			}
			if (this.state_ == 5)
			{
				// Event panels are drawn while the form is active, or while dialog 8005 is shown
				// over it.
				if (this.Active() || (this.dialog_ != null && this.dialog_.dialogId_ == 8005))
				{
					// Event mode 3 is the stop-on-touch roulette. The "touch to stop" hint appears
					// only in event state 1.
					if (this.eventMode_ == 3)
					{
						if (this.eventState_ == 1)
						{
							this.apdat_.resField_.DrawSeb(g, 0f, (float)FieldForm.VIEW_Y, FieldForm.SCR_FOCUS);
							g.SetColor(255, 255, 255);
							g.DrawString(MyFormBase.LT("タッチして止めます"), 93f, (float)(FieldForm.VIEW_Y + 4), 2);
						}
						int num37 = 5;
						int num38 = 1;
						int[] boundingRect = this.apdat_.resField_.seb[FieldForm.SCR_RAID_ENEMY].GetBoundingRect();
						int num39 = boundingRect[2];
						int num40 = boundingRect[3];
						int num41 = (this.view_.GetGameWidth() - num39) / 2;
						int num42 = FieldForm.VIEW_Y + FieldForm.SCR_WAIT_CMDBOX;
						int num43 = num39;
						int num44 = num40;
						// In event state 0 the panel grows in over 5 frames. The gauge is clipped
						// to the growing rectangle.
						if (this.eventState_ == 0)
						{
							num43 = Graph.Easing(0, num39, 5, this.frame_, 0);
							num44 = Graph.Easing(FieldForm.SCR_RAID_ENEMY, num40, 5, this.frame_, 0);
						}
						int num45 = (this.view_.GetGameWidth() - num43) / 2;
						int num46 = num42;
						this.apdat_.DrawSeb(g, num45, num46, this.apdat_.resField_.seb[FieldForm.SCR_RAID_ENEMY], this.apdat_.resField_.img, 0, 1000, 1000, num43, num44);
						// The roulette position cycles every 750 ms. Once a key press has been
						// recorded, the position freezes at the press time.
						long num47 = (JSystem.CurrentTimeMillis() - this.eventTargetBeginTime_) % 750L;
						if (this.eventTargetOnKeyTime_ != -1L)
						{
							num47 = (this.eventTargetOnKeyTime_ - this.eventTargetBeginTime_) % 750L;
						}
						// The middle 500 ms of each 750 ms cycle map linearly onto the gauge
						// slots. The first 125 ms give negative indexes, and the last 125 ms run
						// past the end.
						int num48 = (int)((num47 - 125L) * this.eventTargetGauge_.Length / 500L);
						if (this.eventState_ == 0)
						{
							// In state 0 nothing is lit (-1). In state 2 the chosen target is lit,
							// and its slot rises by 20 pixels.
							num48 = -1;
						}
						if (this.eventState_ == 2)
						{
							num48 = this.eventTarget_;
						}
						if (this.eventState_ == 0)
						{
							g.SetClip((float)num45, (float)num46, (float)num43, (float)num44);
						}
						for (int i = 0; i < this.eventTargetGauge_.Length; i++)
						{
							// The gauge array is drawn from its last element to its first, left to
							// right, 5 pixels apart.
							int num49 = this.eventTargetGauge_.Length - 1 - i;
							int num50 = this.eventTargetGauge_[num49];
							int x2 = num45 + 8 + num37 * i;
							int num51 = num37 - 1;
							int num52 = num46 + 9;
							if (this.eventState_ == 2 && num49 == num48)
							{
								num52 = Util.Easing2(num52, num52 - 20, 10, this.frame_, 80);
							}
							int num53 = num50;
							// Every slot at or before the current index uses the lit sprite
							// variant, which is offset by 10.
							if (num49 <= num48)
							{
								num53 += 10;
							}
							this.apdat_.resField_.DrawSeb(g, (float)x2, (float)num52, FieldForm.SCR_ENCHANT, num53);
						}
						if (this.eventState_ == 0)
						{
							g.ClearClip();
						}
						g.SetClip((float)num45, (float)num46, (float)num43, (float)num44);
						this.apdat_.resField_.DrawSebAnchor(g, (float)(num41 + num39 - 5), (float)(num42 + num40 - 5), FieldForm.SCR_ADV_EVENT, 0, 68);
						int num54 = 0;
						// Runs of equal values are grouped so that a single label is drawn,
						// centred under each run, rather than one label per slot.
						while (num54 < this.eventTargetGauge_.Length)
						{
							int num55 = this.eventTargetGauge_.Length - 1 - num54;
							int num56 = this.eventTargetGauge_[num55];
							int num57 = 1;
							for (int j = num54 + 1; j < this.eventTargetGauge_.Length; j++)
							{
								if (this.eventTargetGauge_[this.eventTargetGauge_.Length - 1 - j] != num56)
								{
									break;
								}
								num57++;
							}
							int num58 = num45 + 8 + num37 * num54;
							int num59 = num45 + 8 + num37 * (num54 + num57);
							int x3 = num58 + (num59 - num58) / 2;
							int y2 = num46 + FieldForm.SCR_CONTACT;
							this.apdat_.resField_.DrawSebAnchor(g, (float)(x3 - 1), (float)y2, 32, num56, 2);
							num54 += num57;
						}
						g.ClearClip();
					}
					if (this.eventMode_ == 1 || this.eventMode_ == 3)
					{
						int num60 = FieldForm.SCR_MAPEVENT_STATE;
						int num61 = FieldForm.SCR_COMMAND_BOX;
						int num62 = this.view_.GetGameHeight() - num61 - num60 * 2;
						for (int k = 0; k < this.eventDiceTable_.Length; k++)
						{
							int num63 = k;
							if (this.diceState_ == 3)
							{
								// In dice state 3 the entries are rotated to start just after the
								// rolled number, so the rolled entry is processed last.
								num63 = (this.diceNumber_ + k + 1) % this.eventDiceTable_.Length;
							}
							RandomEventData randomEventData = this.apdat_.randomEventData_[this.eventDiceTable_[num63][0]];
							// A third column, present and not -1, marks an entry carrying an extra
							// badge. It narrows the name area by SCR_EVENTMODE.
							bool flag2 = 2 < this.eventDiceTable_[num63].Length && this.eventDiceTable_[num63][2] != -1;
							int num64 = num62 + num63 % 3 * num60;
							int num65 = 255;
							// In dice state 3, from frame 6 on, entries other than the rolled one
							// fade to alpha 64 over 8 frames.
							if (this.diceState_ == 3 && 6 <= this.diceFrame_ && num63 != this.diceNumber_)
							{
								num65 = Graph.Easing(255, 64, 8, this.diceFrame_ - 6, 0);
							}
							if (num65 > 0)
							{
								bool flag3 = true;
								if (num65 != 255)
								{
									g.SetRenderMode(0, num65, 0);
								}
								int num66 = randomEventData.Check(2) ? 1 : 0;
								if (num63 / 3 == 1)
								{
									num66 += 2;
								}
								this.apdat_.resField_.DrawSeb(g, (float)((num63 / 3 == 0) ? 0 : this.view_.GetGameWidth()), (float)num64, FieldForm.SCR_ENCOUNT_GAUGE_UP, num66);
								// Text colour is scaled by the entry's alpha so that faded entries
								// also dim their text.
								g.SetColor(255 * num65 / 255, 255 * num65 / 255, 255 * num65 / 255);
								if (randomEventData.Check(2))
								{
									g.SetColor(255 * num65 / 255, 241 * num65 / 255, 93 * num65 / 255);
								}
								string text5 = string.Empty;
								// Flag 8 shows the entry's value, and flag 32 adds a percent sign.
								if (randomEventData.Check(8))
								{
									text5 = JString.ValueOf(this.eventDiceTable_[num63][1]);
									if (randomEventData.Check(32))
									{
										text5 += "%";
									}
								}
								int num67 = 0;
								if (flag2)
								{
									num67 = FieldForm.SCR_EVENTMODE;
								}
								if (num63 / 3 == 0)
								{
									if (flag3)
									{
										g.DrawText(randomEventData.name_, 10f, (float)(num64 + 6), (float)(55 - num67), 0);
									}
									if (flag3 && randomEventData.Check(8))
									{
										g.DrawString(text5, (float)(89 - num67), (float)(num64 + 6), 4);
									}
									if (flag2 && this.eventDiceTable_[num63][2] == 1)
									{
										this.apdat_.resCom_.DrawSebAnchor(g, 89f, (float)(num64 + 6), 106, 4);
									}
									this.apdat_.resField_.DrawSeb(g, 97f, (float)(num64 + 3), FieldForm.SCR_NOTICE, num63);
								}
								else
								{
									if (flag3)
									{
										g.DrawText(randomEventData.name_, (float)(this.view_.GetGameWidth() - 88), (float)(num64 + 6), (float)(55 - num67), 0);
									}
									if (flag3 && randomEventData.Check(8))
									{
										g.DrawString(text5, (float)(this.view_.GetGameWidth() - 10 - num67), (float)(num64 + 6), 4);
									}
									if (flag2 && this.eventDiceTable_[num63][2] == 1)
									{
										this.apdat_.resCom_.DrawSebAnchor(g, (float)(this.view_.GetGameWidth() - 10), (float)(num64 + 6), 106, 4);
									}
									this.apdat_.resField_.DrawSeb(g, (float)(this.view_.GetGameWidth() - 113), (float)(num64 + 3), FieldForm.SCR_NOTICE, num63);
								}
								if (num65 != 255)
								{
									g.SetRenderMode();
								}
							}
							// This increment is never read, because the next iteration recomputes
							// the row position.
							num64 += num61 + 1;
						}
					}
				}
			}
			// The item notice is centred in the view. When the command box is hidden, it is
			// centred over the full screen height instead.
			if (this.noticeText_ != null)
			{
				int num68 = this.view_.GetGameHeight();
				if (this.cmdBox_.IsVisible())
				{
					num68 = FieldForm.VIEW_Y + FieldForm.VIEW_H;
				}
				int num69 = FieldForm.VIEW_Y + (num68 - FieldForm.VIEW_Y) / 2;
				num69 -= 6;
				// Fades in over 2 frames, holds, then fades out after frame 20.
				int num70 = Graph.Easing(0, 255, 2, this.noticeFrame_, 0);
				if (this.noticeFrame_ > 20)
				{
					num70 = Graph.Easing(255, 0, 2, this.noticeFrame_ - 20, 0);
				}
				g.SetRenderMode(1, num70, 255 - num70);
				if (this.noticeData_ != null)
				{
					int num71 = 120;
					int num72 = num69;
					this.apdat_.resCom_.DrawSebAnchor(g, (float)num71, (float)num72, 188, 0, FieldForm.SCR_FOCUS);
					num72 += 5;
					int num73 = this.noticeFrame_ - 2;
					if (num73 >= 0)
					{
						DataPack dataPack = this.noticeData_;
						int num74 = 16;
						// Item types 1 and 10 reserve icon width SCR_ALTITUDE; other types reserve
						// 16. A count above 1 adds 11 pixels plus 8 per digit, so the whole row
						// can be centred.
						if (dataPack.type_ == 1 || dataPack.type_ == 10)
						{
							num74 = FieldForm.SCR_ALTITUDE;
						}
						if (this.noticeDataNum_ > 1)
						{
							num74 += 11 + Util.GetNumFigures(this.noticeDataNum_) * 8;
						}
						num71 -= num74 / 2;
						if (dataPack.type_ == 1 || dataPack.type_ == 10)
						{
							ItemData itemData = dataPack.GetItemData(true);
							this.apdat_.DrawIcon(g, num71, num72 - 7, itemData, false);
							num71 += FieldForm.SCR_ALTITUDE;
						}
						else if (dataPack.type_ == 0)
						{
							Parts parts = dataPack.GetParts();
							this.apdat_.DrawIcon(g, num71, num72 - 8, parts, false, true, true, true, null);
							num71 += 16;
						}
						if (this.noticeDataNum_ > 1)
						{
							num71++;
							this.apdat_.resCom_.DrawSebAnchor(g, (float)num71, (float)(num72 + 6), FieldForm.SCR_ADV_EVENT, FieldForm.SCR_CAMERA, 64);
							num71 += 10;
							this.apdat_.DrawNumImage(g, FieldForm.SCR_ADV_EVENT, (long)this.noticeDataNum_, (float)num71, (float)(num72 + 6), 0, 64);
						}
						// The overlay animation plays once, stopping when its last frame is
						// reached.
						if (num73 < this.apdat_.resCom_.seb[154].GetMaxFrame())
						{
							this.apdat_.resCom_.DrawSeb(g, (float)num71, (float)num72, 154, num73);
						}
					}
					num69 += 65;
				}
				this.apdat_.resField_.DrawSeb(g, 120f, (float)num69, 16, this.noticeWarn_ ? 1 : 0);
				num69 -= FieldForm.SCR_ALTITUDE;
				// The text and the trailing sprite appear only at full opacity. For two frames the
				// text settles down by up to 2 pixels.
				if (num70 == 255)
				{
					if (this.noticeFrame_ >= 3)
					{
						int num75 = this.noticeFrame_ - 3;
						g.SetColor(255, 255, 255);
						g.DrawStringBold(this.noticeText_, 120f, (float)(num69 + 8 + AppData.ClampMin(2 - num75, 0)), Graphics.GetColorOfRGB(0, 0, 0), 2);
					}
					if (this.noticeFrame_ >= 5)
					{
						this.apdat_.resCom_.seb[FieldForm.SCR_CHANGE_RESULT].Frame();
						this.apdat_.resCom_.DrawSeb(g, 205f, (float)(num69 + 20), FieldForm.SCR_CHANGE_RESULT);
					}
				}
				g.SetRenderMode();
			}
			return true;
		}
		/// <summary>
		/// Gives the field offscreen the full game size, in RGBA32 with point filtering.
		/// </summary>
		private void GetLayoutField(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			width = this.view_.GetGameWidth();
			height = this.view_.GetGameHeight();
			format = Image.Format.RGBA32;
			filterMode = Image.Filter.Point;
		}
		/// <summary>
		/// Draws the map layer: cells, towns and map events, reachable-move markers, fog and
		/// dropped items, depth-sorted. Returns false when the cached image can be kept.
		/// </summary>
		private bool DynamicRenderField(Graphics g, Offscreen offscreen)
		{
			// An inactive form with a filled offscreen skips the redraw, unless a mode 6 skill
			// with movement is pending, because its reach markers must stay current.
			if (!offscreen.IsEmpty && !Active() && (this.cmdBox_.mode_ != 6 || ((CommandBox)this.cmdBox_).skill_.movementPer_ == -1))
			{
				return false;
			}
			// Offset from world coordinates to screen coordinates, used for every object placed
			// below.
			int num = FieldForm.VIEW_X - this.camX_;
			int num2 = FieldForm.VIEW_Y - this.camY_;
			g.ClearRect(0f, 0f, (float)offscreen.GetWidth(), (float)offscreen.GetHeight());
			// While moving, the distance map is built from the starting cell. In other non-zero
			// states it is built from the unit's current cell; state 0 leaves it unchanged.
			if (this.state_ == 2)
			{
				this.UpdateDistMap(this.moveBeginPosition_[2], this.moveBeginPosition_[3]);
			}
			else if (this.state_ != 0)
			{
				int[] cellLocation = Field.GetCellLocation(this.unitX_, this.unitY_);
				this.UpdateDistMap(cellLocation[0], cellLocation[1]);
			}
			offscreen.SetStaticsTransform((float)num, (float)num2, 0f, 1f, 1f);
			this.apdat_.ClearZSortObjects(0);
			// The visible cell range is padded by 20 pixels and clamped to the map. It extends
			// further down when the command box is hidden.
			int[] cellLocation2 = Field.GetCellLocation(this.camX_ - 20, this.camY_);
			int num3 = AppData.Clamp(cellLocation2[0], 0, this.field_.GetWidth() - 1);
			int num4 = AppData.Clamp(cellLocation2[1], 0, this.field_.GetHeight() - 1);
			if (this.cmdBox_.IsVisible())
			{
				cellLocation2 = Field.GetCellLocation(this.camX_ + FieldForm.VIEW_W + 20, this.camY_ + FieldForm.VIEW_H + 20);
			}
			else
			{
				cellLocation2 = Field.GetCellLocation(this.camX_ + FieldForm.VIEW_W + 20, this.camY_ + this.view_.GetGameHeight() - FieldForm.VIEW_Y + 20);
			}
			int num5 = AppData.Clamp(cellLocation2[0], 0, this.field_.GetWidth() - 1);
			int num6 = AppData.Clamp(cellLocation2[1], 0, this.field_.GetHeight() - 1);
			for (int i = num3; i <= num5; i++)
			{
				for (int j = num4; j <= num6; j++)
				{
					FieldChip fieldChip = this.field_.mapchips_[j][i];
					// The depth key is the cell's y times 200. Offsets of -100, +5, +10 and +20
					// fix the layering within a cell.
					int num7 = fieldChip.y_ * 200;
					bool flag = 2 <= this.fukidashiVisibleFrame_;
					// This flag is computed but not used in the code shown.
					if (flag && this.state_ == 5 && this.eventChip_ != fieldChip)
					{
						flag = false;
					}
					int eventId = fieldChip.GetEventId();
					if (eventId == 7)
					{
						TownData town = this.field_.GetTown();
						this.apdat_.InsertGameObject(0, FieldForm.SCR_ENCOUNT_GAUGE_UP, -1, num7 - 100, town.mapchip_, town.GetRenderFrame(), fieldChip.x_ + num, fieldChip.y_ + num2);
					}
					else if (eventId >= 100 && this.apdat_.mapEventData_[eventId - 100].type_ == 4)
					{
						MapEventData mapEventData = this.apdat_.mapEventData_[eventId - 100];
						this.apdat_.InsertGameObject(0, FieldForm.SCR_ENCOUNT_GAUGE_UP, -1, num7 - 100, 11, (mapEventData.state_ == 2) ? 1 : 0, fieldChip.x_ + num, fieldChip.y_ + num2);
					}
					else
					{
						int cellFrame = fieldChip.GetCellFrame();
						if (cellFrame != -1)
						{
							this.apdat_.InsertGameObject(0, FieldForm.SCR_ENCOUNT_GAUGE_UP, -1, num7 - 100, 2, cellFrame, fieldChip.x_ + num, fieldChip.y_ + num2);
						}
					}
					if (eventId == 2 || eventId == 1)
					{
						int num8 = -1;
						if (this.field_.quest_ != null)
						{
							num8 = this.field_.quest_.data_.cell_;
						}
						this.apdat_.InsertGameObject(0, FieldForm.SCR_ENCOUNT_GAUGE_UP, -1, num7 - 100 + 5, 2, num8, fieldChip.x_ + num, fieldChip.y_ + num2);
					}
					// Reach markers are shown while moving, or in state 1 during card mode 3 or a
					// movement skill, once the command box script is empty.
					if ((this.state_ == 1 && (this.cmdBox_.mode_ == 3 || (this.cmdBox_.mode_ == 6 && ((CommandBox)this.cmdBox_).skill_.movementPer_ != -1)) && this.cmdBox_.IsEmptyScript()) || this.state_ == 2)
					{
						Card card = null;
						if (this.state_ == 2)
						{
							card = this.card_;
						}
						else if (this.state_ == 1)
						{
							int cardSelect_ = ((CommandBox)this.cmdBox_).cardSelect_;
							if (0 <= cardSelect_ && cardSelect_ < this.apdat_.cards_.Size())
							{
								card = (Card)this.apdat_.cards_.ElementAt(cardSelect_);
							}
						}
						if (card != null)
						{
							int num9 = card.value_;
							if (this.cmdBox_.mode_ == 6)
							{
								// The movement skill scales card distance by a percentage,
								// rounding down. For example, 5 at 60% gives 3.
								num9 = num9 * ((CommandBox)this.cmdBox_).skill_.movementPer_ / 100;
							}
							if (this.distMap_[j][i] != -1 && this.distMap_[j][i] <= num9 && fieldChip.IsCell())
							{
								int num10 = num7 - 100 + 20;
								// Fully fogged cells (blind 100) draw the marker at a different
								// depth so that the fog does not cover it.
								if (fieldChip.blind_ == 100)
								{
									num10 = num7 + 10;
								}
								int num11 = 0;
								if (this.state_ == 2)
								{
									if (fieldChip.xi_ == this.moveBeginPosition_[2] && fieldChip.yi_ == this.moveBeginPosition_[3])
									{
										num11 = 1;
									}
								}
								else if (this.state_ != 0)
								{
									cellLocation2 = Field.GetCellLocation(this.unitX_, this.unitY_);
									if (fieldChip.xi_ == cellLocation2[0] && fieldChip.yi_ == cellLocation2[1])
									{
										num11 = 1;
									}
								}
								// Cells on the current route show a marker that blinks every 10
								// frames. Other cells show the plain marker, using variant 1 on
								// the start cell.
								if (this.routeMap_[j][i] != null && this.routeMap_[j][i].Count > 0)
								{
									this.apdat_.InsertGameObject(0, 7, -1, num10, 4, this.loopCounter_ / 10 % 2, fieldChip.x_ + num, fieldChip.y_ + num2);
								}
								else
								{
									this.apdat_.InsertGameObject(0, 7, -1, num10, FieldForm.SCR_BATTLE, num11, fieldChip.x_ + num, fieldChip.y_ + num2);
								}
							}
						}
					}
					if (fieldChip.IsCell() && fieldChip.blind_ > 0)
					{
						int num12 = 20;
						int frame = this.loopCounter_ / 8 % 2;
						// Partial fog picks a dissolve frame in proportion to the blind value;
						// full fog uses a blinking 2-frame sprite.
						if (fieldChip.blind_ < 100)
						{
							num12 = FieldForm.SCR_MAPEVENT_STATE;
							frame = Graph.Easing(this.apdat_.resField_.seb[num12].GetMaxFrame(), 0, 100, fieldChip.blind_, 0);
							frame = AppData.Clamp(frame, 0, this.apdat_.resField_.seb[num12].GetMaxFrame() - 1);
						}
						this.apdat_.InsertGameObject(0, 7, -1, num7, num12, frame, fieldChip.x_ + num, fieldChip.y_ + num2);
					}
					if (eventId != -1)
					{
						MapEventData mapEventData2 = null;
						if (eventId >= 100)
						{
							mapEventData2 = this.apdat_.mapEventData_[eventId - 100];
						}
						// A map event in state 2 is ignored unless its type is 1.
						if (mapEventData2 != null && mapEventData2.state_ == 2 && mapEventData2.type_ != 1)
						{
							mapEventData2 = null;
						}
						int num13 = -1;
						if (mapEventData2 != null)
						{
							num13 = mapEventData2.type_;
						}
						int[] cellCenter = Field.GetCellCenter(fieldChip.xi_, fieldChip.yi_);
						int num14 = cellCenter[0] - -1;
						int num15 = cellCenter[1] - 2;
						int num16 = 4;
						// An item's alpha falls as fog rises, so fully fogged items are not drawn.
						int num17 = Graph.Easing(255, 0, 100, fieldChip.blind_, 0);
						if (num17 > 0)
						{
							if (num13 == 1 || fieldChip.fieldDropItem_ != null)
							{
								int num18 = 1;
								int subframe = 186;
								bool flag2 = false;
								int num19 = -1;
								if (mapEventData2 != null)
								{
									if (mapEventData2.state_ == 2)
									{
										num18 = 2;
									}
									// Frame 186 or 187 is chosen by whether a dice value is
									// present. Rare items, or events with flag 4, switch to 107 or
									// 108.
									subframe = ((mapEventData2.dice_ == -1) ? 186 : 187);
									num19 = mapEventData2.item_;
									if (mapEventData2.Check(4))
									{
										flag2 = true;
									}
								}
								else
								{
									if (fieldChip.fieldDropItem_.opt_[4] == 0)
									{
										num18 = 2;
									}
									subframe = ((fieldChip.fieldDropItem_.opt_[3] == -1) ? 186 : 187);
									num19 = fieldChip.fieldDropItem_.opt_[0];
								}
								int[] array = this.apdat_.UnpackElementsInfo(num19);
								if (array[0] == 0)
								{
									if (this.apdat_.itemData_[array[3]].rare_ > 0)
									{
										flag2 = true;
									}
								}
								else if (array[0] == 1 && this.apdat_.partsData_[array[3]].rare_ > 0)
								{
									flag2 = true;
								}
								if (flag2)
								{
									if (subframe == 186)
									{
										subframe = 107;
									}
									else if (subframe == 187)
									{
										subframe = 108;
									}
								}
								if (this.GetFirstScriptId() == FieldForm.SCR_GETITEM)
								{
									object[] array2 = (object[])this.script_.FirstElement();
									int[] array3 = (int[])array2[0];
									object[] array4 = (object[])array2[1];
									DataPack dataPack = (DataPack)array4[0];
									FieldChip fieldChip2 = (FieldChip)array4[1];
									// While the get-item script targets this cell, the item rises
									// and then falls over 18 frames. It is drawn only during the
									// first 10.
									if (fieldChip2 == fieldChip)
									{
										num18 = 2;
										int num20 = 0;
										if (array3[1] < 9)
										{
											num20 = Graph.Easing(FieldForm.SCR_EVENTMODE, FieldForm.SCR_WAIT_CMDBOX, 9, array3[1], 80);
										}
										else
										{
											num20 = Graph.Easing(FieldForm.SCR_WAIT_CMDBOX, FieldForm.SCR_EVENTMODE, 9, array3[1] - 9, -80);
										}
										if (array3[1] < 10)
										{
											if (dataPack.type_ == 10)
											{
												this.apdat_.InsertGameObject(0, 4, -1, num15 * 200 + 10, 9, dataPack.GetItem().GetIcon(), num14 - 7 + num, num15 - num16 + 3 - num20 + num2, 0, -1, 100, 100, 0f, 0, 0, num17, 0);
											}
											else if (dataPack.type_ == 0)
											{
												Parts parts = dataPack.GetParts();
												this.apdat_.InsertGameObject(0, FieldForm.SCR_ENCHANT, parts.modelId_, num15 * 200 + 10, parts.quality_, parts.attribute_, num14 - 8 + num, num15 - num16 + 3 - num20 + num2, 0, -1, 100, 100, 0f, 0, 0, num17, 0);
											}
											this.apdat_.InsertGameObject(0, 4, -1, num15 * 200 + 20, subframe, 3, num14 + num, num15 - num16 + 3 + num2, 0, -1, 100, 100, 0f, 0, 0, num17, 0);
										}
									}
								}
								this.apdat_.InsertGameObject(0, 4, -1, num15 * 200, subframe, num18, num14 + num, num15 - num16 + 3 + num2, 0, -1, 100, 100, 0f, 0, 0, num17, 0);
							}
						}
					}
					if (this.eventChip_ == fieldChip && this.GetFirstScriptId() == 16)
					{
						int[] cellCenter2 = Field.GetCellCenter(fieldChip.xi_, fieldChip.yi_);
						int num21 = cellCenter2[0] - -1;
						int num22 = cellCenter2[1] - 2;
						int num23 = 4;
						int num24 = this.GetFirstScript()[1];
						num23 = num23 + 20 + Graph.Easing(0, 10, 5, num24, 80);
						this.apdat_.InsertGameObject(0, 4, -1, num22 * 200 + 10, 140, 0, num21 + num, num22 - num23 + num2);
					}
				}
			}
			this.apdat_.DrawEffect3D(null, num, num2);
			this.apdat_.DrawZSortObjects(g, 0, true);
			return true;
		}
	}
}
