/*
 * Draws the field screen's changing layers each frame. DynamicRender paints the interface layer:
 * status boxes, the radar, effects, the command box, the area-name banner, the movement prompt,
 * the random-event gauge and dice list, and the notice popup. DynamicRenderField paints the map
 * layer. It refreshes the distance map, works out which cells are visible, queues every cell's
 * sprites into z-sort list 0 of apdat_ with depth keys, and then draws that list. GetLayoutField
 * reports the size and pixel format of the map layer. Both render methods return false and leave
 * the offscreen untouched when it already holds content and nothing needs redrawing.
 */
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
		/// Returns false without drawing when the offscreen already has content, the form is
		/// inactive and the view does not force touch registration. Otherwise it redraws the whole
		/// layer and returns true.
		/// </summary>
		private bool DynamicRender(Graphics g, Offscreen offscreen)
		{
			// An empty offscreen is always redrawn, so the first frame is never skipped.
			if (!offscreen.IsEmpty && !Active() && !this.view_.CanForceRegistTouch(this))
			{
				return false;
			}
			// The layer is cleared to fully transparent because every element below is redrawn
			// from scratch.
			offscreen.Clear(0, 0, 0, 0);
			BattleTarget selectTarget = ((CommandBox)this.cmdBox_).GetSelectTarget();
			// Passes 0 and then 1 to every status box, so all boxes finish pass 0 before any box
			// draws pass 1. The fifth argument marks the box whose unit is the active unit.
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < this.apdat_.statusBox_.Length; j++)
				{
					StatusBox statusBox = this.apdat_.statusBox_[j];
					statusBox.Draw(g, 0, 0, i, this.activeUnit_ != null && statusBox.unit_ == this.activeUnit_, -1, false);
				}
			}
			// The radar and its notice are drawn only while apdat_.Check accepts this flag value.
			if (this.apdat_.Check(34359738368L))
			{
				if (this.raderNoticeNum_ > 0)
				{
					int fullAlpha = 255;
					// The notice fades in over its first 3 frames, counted by raderNoticeFrame_.
					int radarNoticeAlpha = Graph.Easing(0, fullAlpha, 3, this.raderNoticeFrame_, 0);
					int noticeW = 88;
					// The 88-pixel notice is right-aligned with a 20-pixel margin. With a game
					// width of 240, it starts at x = 132.
					int radarNoticeX = this.view_.GetGameWidth() - 20 - noticeW;
					int radarNoticeY = FieldForm.VIEW_Y;
					g.SetClip((float)FieldForm.VIEW_X, (float)FieldForm.VIEW_Y, (float)FieldForm.VIEW_W, (float)FieldForm.VIEW_H);
					if (radarNoticeAlpha > 0)
					{
						// Blends the sprite by radarNoticeAlpha against 255 minus that value. The
						// argument-less SetRenderMode call afterwards restores normal drawing.
						g.SetRenderMode(1, radarNoticeAlpha, 255 - radarNoticeAlpha);
						this.apdat_.resField_.DrawSeb(g, (float)radarNoticeX, (float)radarNoticeY, 38);
						g.SetRenderMode();
					}
					g.ClearClip();
					// The text appears only once the fade-in has reached full opacity.
					if (radarNoticeAlpha >= fullAlpha)
					{
						g.SetColor(255, 255, 128);
						string text = string.Empty;
						int blinkPeriod = 0;
						// A near reaction (3 or less) blinks twice as fast as a far one: a
						// 15-frame period instead of 30.
						if (this.raderNoticeDist_ <= 3)
						{
							text = MyFormBase.LT("近くに反応！");
							blinkPeriod = 15;
						}
						else
						{
							text = MyFormBase.LT("反応は鈍い");
							blinkPeriod = 30;
						}
						// The text is visible for the first two thirds of each period, counted
						// from frame 3. With a period of 15 it shows while (frame-3)%15 < 10, so
						// 10 frames on and 5 off.
						if ((this.raderNoticeFrame_ - 3) % blinkPeriod < blinkPeriod * 2 / 3)
						{
							g.DrawString(text, (float)(radarNoticeX + noticeW / 2 + 1), (float)(radarNoticeY + 5), 2);
						}
					}
					// The frame counter advances here, during rendering, so the fade and the blink
					// pause on frames where this method returns early.
					this.raderNoticeFrame_++;
				}
				int radarW = 29;
				int radarH = 29;
				int radarX = this.view_.GetGameWidth() - radarW;
				int radarY = FieldForm.VIEW_Y - 3;
				// In state 3 the last stored gauge-up value is kept instead of being re-read from
				// the group.
				if (this.state_ != 3)
				{
					this.encountGaugeUpValue_ = this.myGroup_.GetEncountGaugeUp();
				}
				int radarFrame = this.rader_;
				// Ceiling division gives the number of steps left before the gauge fills. With 25
				// left and 10 per step, (25+9)/10 = 3. A non-positive gauge-up value keeps the
				// default of 99, so no warning frame is chosen.
				int gaugeLeft = this.GetEncountGaugeMax() - this.encountGauge_;
				int stepsLeft = 99;
				if (this.encountGaugeUpValue_ > 0)
				{
					stepsLeft = (gaugeLeft + this.encountGaugeUpValue_ - 1) / this.encountGaugeUpValue_;
				}
				// Radar animation frames are offset by 20 when one step or fewer remains, and by
				// 10 when two remain.
				if (stepsLeft <= 1)
				{
					radarFrame += 20;
				}
				else if (stepsLeft <= 2)
				{
					radarFrame += 10;
				}
				this.apdat_.resField_.DrawSeb(g, (float)radarX, (float)radarY, 22, radarFrame);
				// Each blip is an int[]: [1] indexes raderChips_, [2] is the angle passed to
				// Sin/Cos, and [4] drives the fade, measured from blip[4] minus GetRaderSpeed().
				for (int k = 0; k < this.raderObjects_.Size(); k++)
				{
					int[] blip = (int[])this.raderObjects_.ElementAt(k);
					FieldChip fieldChip = this.raderChips_[blip[1]];
					int blipAlpha = Graph.Easing(255, 0, this.GetRaderSpeed() * 7, blip[4] - this.GetRaderSpeed(), -80);
					if (blipAlpha > 0)
					{
						g.SetRenderMode(1, blipAlpha, 255 - blipAlpha);
						float radius = 9f;
						// Blips sit on a circle of radius 9 around the radar centre. Because x
						// uses Sin and y subtracts Cos, angle zero points straight up.
						int x = radarX + radarW / 2 + (int)(bririlin.unity.m3d4.util3d.FastMath.Sin((float)blip[2]) * radius);
						int y = radarY + radarH / 2 - (int)(bririlin.unity.m3d4.util3d.FastMath.Cos((float)blip[2]) * radius);
						// Chips with eventId_ 9 use blip frame 0; all others use frame 1.
						if (fieldChip.eventId_ == 9)
						{
							this.apdat_.resField_.DrawSeb(g, (float)x, (float)y, 23, 0);
						}
						else
						{
							this.apdat_.resField_.DrawSeb(g, (float)x, (float)y, 23, 1);
						}
						g.SetRenderMode();
					}
				}
			}
			// List 0 is cleared, filled by the effect renderers, sorted, then drawn. Clearing
			// first keeps the previous frame's objects from being drawn again.
			this.apdat_.ClearZSortObjects(0);
			this.apdat_.RenderEffectObjects(null, 0, 0);
			this.apdat_.DrawEffect3D(this.viewScreen_, 0, 0);
			this.apdat_.Zsort(0);
			this.apdat_.DrawZSortObjects(g, 0, false);
			// The command box sits directly under the view. The overload with false is used while
			// it is not enabled.
			int cmdBoxY = FieldForm.VIEW_Y + FieldForm.VIEW_H;
			if (this.IsCmdBoxEnable())
			{
				this.cmdBox_.Draw(g, 0, cmdBoxY);
			}
			else
			{
				this.cmdBox_.Draw(g, 0, cmdBoxY, false);
			}
			if (this.state_ == 0)
			{
				// The area-name banner starts 10 frames after entering state 0 and is shown while
				// that offset lies strictly between 0 and 60.
				int bannerFrame = this.frame_ - 10;
				int bannerFrames = 60;
				if (0 < bannerFrame && bannerFrame < bannerFrames)
				{
					int bannerCenterX = FieldForm.VIEW_X + FieldForm.VIEW_W / 2;
					int bannerY = FieldForm.VIEW_Y + FieldForm.VIEW_H / 2 + 42;
					int bannerAlpha = Graph.Easing(0, 255, 5, bannerFrame, 0);
					if (bannerFrames - 5 <= this.frame_)
					{
						// From frame_ 55 on, alpha is recomputed from the frames remaining until
						// bannerFrame reaches 60.
						bannerAlpha = Graph.Easing(0, 255, 5, bannerFrames - bannerFrame, 0);
					}
					// An active quest's name replaces the field's own name.
					string areaName = this.apdat_.field_.data_.name_;
					if (this.apdat_.field_.quest_ != null)
					{
						areaName = this.apdat_.field_.quest_.GetName();
					}
					// Text width is at least 72, and the banner adds a 40-pixel end cap on each
					// side. Text 100 wide gives a 180-pixel banner centred on the view.
					int textW = AppData.ClampMin(g.GetFont(null).StringWidth(areaName), 72);
					int bannerW = textW + 80;
					int bannerX = bannerCenterX - bannerW / 2;
					int bannerTop = bannerY + Graph.Easing(-3, 0, 2, bannerFrame, 0);
					g.SetRenderMode(1, bannerAlpha, 255 - bannerAlpha);
					this.apdat_.resField_.DrawSeb(g, (float)bannerX, (float)bannerTop, 25, 0);
					// The middle piece is repeated across the text width between the two caps.
					this.apdat_.DrawSebRepeat(g, this.apdat_.resField_, bannerX + 40, bannerTop, 25, 1, textW);
					this.apdat_.resField_.DrawSeb(g, (float)(bannerX + bannerW - 40), (float)bannerTop, 25, 2);
					g.SetRenderMode();
					// The name shows for bannerFrame 5 to 49. The clip starts 5 pixels left of the
					// text and widens by 10 pixels a frame, so the text is revealed left to right:
					// at bannerFrame 8 the clip is 30 wide.
					if (5 <= bannerFrame && bannerFrame < bannerFrames - 10)
					{
						g.SetClip((float)(bannerCenterX - textW / 2 - 5), 0f, (float)AppData.ClampMax((bannerFrame - 5) * 10, this.view_.GetGameWidth()), (float)this.view_.GetGameHeight());
						g.SetColor(0, 0, 0);
						g.DrawStringBold(areaName, (float)bannerCenterX, (float)bannerY, Graphics.GetColorOfRGB(255, 255, 255), 34);
						this.apdat_.resField_.DrawSeb(g, (float)(bannerX + bannerW - 25), (float)(bannerY - 4), 26);
						g.ClearClip();
					}
				}
			}
			// The movement prompt shows in state 2 only while no script command is queued.
			if (this.state_ == 2 && this.script_.Size() == 0)
			{
				int promptW = 110;
				int promptH = 18;
				int promptX = (this.view_.GetGameWidth() - promptW) / 2;
				// Centres the box between the view bottom and the screen bottom, then lowers it 8
				// pixels.
				int promptY = FieldForm.VIEW_Y + FieldForm.VIEW_H + (this.view_.GetGameHeight() - promptH - (FieldForm.VIEW_Y + FieldForm.VIEW_H)) / 2 + 8;
				g.SetRenderMode(1, 128, 128);
				g.SetColor(0, 0, 0);
				g.FillRect((float)promptX, (float)promptY, (float)promptW, (float)promptH);
				g.SetRenderMode();
				g.SetColor(100, 200, 255);
				// Two outlines, a light one at 1 pixel out and a darker one at 2 pixels out, frame
				// the translucent box.
				g.DrawRect2((float)(promptX - 1), (float)(promptY - 1), (float)(promptW + 2), (float)(promptH + 2));
				g.SetColor(50, 100, 128);
				g.DrawRect2((float)(promptX - 2), (float)(promptY - 2), (float)(promptW + 4), (float)(promptH + 4));
				int textY = promptY + 3;
				// Moves left are the allowed distance minus the steps already on the route.
				int movesLeft = this.moveDist_ - this.moveRoute_.Size();
				int[] cellLocation = Field.GetCellLocation(this.unitX_, this.unitY_);
				FieldChip fieldChip = this.field_.mapchips_[cellLocation[1]][cellLocation[0]];
				// The prompt switches to the finish message when no moves remain, when the current
				// cell has event flag 4, or in command mode 6 with skill id 123.
				bool finishPrompt = movesLeft == 0 || fieldChip.CheckEventFlag(4);
				if (this.cmdBox_.mode_ == 6 && ((CommandBox)this.cmdBox_).skill_.id_ == 123)
				{
					finishPrompt = true;
				}
				if (finishPrompt)
				{
					g.SetColor(255, 255, 255);
					Util.DrawStringShadow(g, MyFormBase.LT("タッチして完了"), promptX + promptW / 2, textY, Graphics.GetColorOfRGB(0, 0, 0), 2);
				}
				else
				{
					string prefix = MyFormBase.LT("あと");
					string suffix = MyFormBase.LT("マス移動");
					// The number gets a fixed 20-pixel slot, and prefix, number and suffix are
					// centred as one phrase.
					int numberW = 20;
					Font font = g.GetFont(null);
					int phraseW = font.StringWidth(prefix) + numberW + font.StringWidth(suffix);
					int textX = promptX + promptW / 2 - phraseW / 2;
					g.SetColor(255, 255, 255);
					Util.DrawStringShadow(g, prefix, textX, textY, Graphics.GetColorOfRGB(0, 0, 0));
					textX += font.StringWidth(prefix);
					this.apdat_.DrawNumImage(g, 113, (long)movesLeft, (float)(textX + numberW / 2), (float)textY, 0, 2);
					textX += numberW;
					Util.DrawStringShadow(g, suffix, textX, textY, Graphics.GetColorOfRGB(0, 0, 0));
				}
				// World position converts to screen position by adding VIEW minus cam. The marker
				// is then raised 48 pixels above the unit.
				int markerX = this.unitX_ + (FieldForm.VIEW_X - this.camX_);
				int markerY = this.unitY_ + (FieldForm.VIEW_Y - this.camY_) - 20 - 28;
				// This condition does not use the skill check above, so the count can still show
				// here while the prompt reads as finished.
				if (movesLeft > 0 && !fieldChip.CheckEventFlag(4))
				{
					this.apdat_.DrawNumImage(g, 113, (long)movesLeft, (float)markerX, (float)markerY, 0, 2);
				}
				else
				{
					// The arrow bobs by 2 pixels, switching every 8 loopCounter_ ticks.
					this.apdat_.resCom_.DrawSebAnchor(g, (float)markerX, (float)(markerY + 7 + this.loopCounter_ / 8 % 2 * 2), 62, 1, 2);
				}
			}
			if (this.state_ == 5)
			{
				// Event visuals also stay up while dialog 8005 is open over an inactive form.
				if (this.Active() || (this.dialog_ != null && this.dialog_.dialogId_ == 8005))
				{
					if (this.eventMode_ == 3)
					{
						// In eventState_ 1 a banner asks the player to touch to stop the gauge.
						if (this.eventState_ == 1)
						{
							this.apdat_.resField_.DrawSeb(g, 0f, (float)FieldForm.VIEW_Y, 34);
							g.SetColor(255, 255, 255);
							g.DrawString(MyFormBase.LT("タッチして止めます"), 93f, (float)(FieldForm.VIEW_Y + 4), 2);
						}
						int slotStep = 5;
						// The panel size comes from sprite 30's bounding rect, taking width from
						// [2] and height from [3].
						int[] boundingRect = this.apdat_.resField_.seb[30].GetBoundingRect();
						int panelW = boundingRect[2];
						int panelH = boundingRect[3];
						int panelX = (this.view_.GetGameWidth() - panelW) / 2;
						int panelY = FieldForm.VIEW_Y + 40;
						int clipW = panelW;
						int clipH = panelH;
						// In eventState_ 0 the panel opens over 5 frames, growing from width 0 and
						// height 30, centred horizontally.
						if (this.eventState_ == 0)
						{
							clipW = Graph.Easing(0, panelW, 5, this.frame_, 0);
							clipH = Graph.Easing(30, panelH, 5, this.frame_, 0);
						}
						int clipX = (this.view_.GetGameWidth() - clipW) / 2;
						int clipY = panelY;
						this.apdat_.DrawSeb(g, clipX, clipY, this.apdat_.resField_.seb[30], this.apdat_.resField_.img, 0, 1000, 1000, clipW, clipH);
						// The gauge sweeps on a 750 ms cycle. Once eventTargetOnKeyTime_ is set
						// (not -1), the cycle is frozen at the key-press time.
						long cycleTime = (JSystem.CurrentTimeMillis() - this.eventTargetBeginTime_) % 750L;
						if (this.eventTargetOnKeyTime_ != -1L)
						{
							cycleTime = (this.eventTargetOnKeyTime_ - this.eventTargetBeginTime_) % 750L;
						}
						// Maps 125–625 ms of the cycle onto slot indexes 0..Length. With 20 slots
						// at 375 ms, (250*20)/500 = 10. Earlier times give a negative index, so
						// nothing is lit; later times light every slot.
						int litIndex = (int)((cycleTime - 125L) * this.eventTargetGauge_.Length / 500L);
						if (this.eventState_ == 0)
						{
							litIndex = -1;
						}
						// After the stop, the lit range is fixed at the chosen eventTarget_.
						if (this.eventState_ == 2)
						{
							litIndex = this.eventTarget_;
						}
						if (this.eventState_ == 0)
						{
							g.SetClip((float)clipX, (float)clipY, (float)clipW, (float)clipH);
						}
						for (int i = 0; i < this.eventTargetGauge_.Length; i++)
						{
							// Slots are drawn in reverse array order, so the last array element is
							// leftmost. Slots at or below litIndex use the lit frame (+10).
							int slot = this.eventTargetGauge_.Length - 1 - i;
							int slotValue = this.eventTargetGauge_[slot];
							int x2 = clipX + 8 + slotStep * i;
							int slotY = clipY + 9;
							if (this.eventState_ == 2 && slot == litIndex)
							{
								// In eventState_ 2 the chosen slot rises 20 pixels.
								slotY = Util.Easing2(slotY, slotY - 20, 10, this.frame_, 80);
							}
							int slotFrame = slotValue;
							if (slot <= litIndex)
							{
								slotFrame += 10;
							}
							this.apdat_.resField_.DrawSeb(g, (float)x2, (float)slotY, 31, slotFrame);
						}
						if (this.eventState_ == 0)
						{
							g.ClearClip();
						}
						g.SetClip((float)clipX, (float)clipY, (float)clipW, (float)clipH);
						this.apdat_.resField_.DrawSebAnchor(g, (float)(panelX + panelW - 5), (float)(panelY + panelH - 5), 35, 0, 68);
						// Groups adjacent equal values in display order and draws one label
						// centred over each run. Displayed values 2,2,2,5 give label 2 centred
						// over the first three 5-pixel slots and label 5 over the fourth.
						int runStart = 0;
						while (runStart < this.eventTargetGauge_.Length)
						{
							int slot = this.eventTargetGauge_.Length - 1 - runStart;
							int runValue = this.eventTargetGauge_[slot];
							int runLength = 1;
							for (int j = runStart + 1; j < this.eventTargetGauge_.Length; j++)
							{
								if (this.eventTargetGauge_[this.eventTargetGauge_.Length - 1 - j] != runValue)
								{
									break;
								}
								runLength++;
							}
							int runLeft = clipX + 8 + slotStep * runStart;
							int runRight = clipX + 8 + slotStep * (runStart + runLength);
							int x3 = runLeft + (runRight - runLeft) / 2;
							int y2 = clipY + 46;
							this.apdat_.resField_.DrawSebAnchor(g, (float)(x3 - 1), (float)y2, 32, runValue, 2);
							runStart += runLength;
						}
						g.ClearClip();
					}
					// The dice list also appears under the gauge in mode 3.
					if (this.eventMode_ == 1 || this.eventMode_ == 3)
					{
						int slotMargin = 21;
						int slotH = 22;
						int slotTop = this.view_.GetGameHeight() - slotH - slotMargin * 2;
						for (int k = 0; k < this.eventDiceTable_.Length; k++)
						{
							int entry = k;
							if (this.diceState_ == 3)
							{
								// In diceState_ 3 the order is rotated so that k = Length-1 maps
								// to diceNumber_, drawing the chosen entry last.
								entry = (this.diceNumber_ + k + 1) % this.eventDiceTable_.Length;
							}
							RandomEventData randomEventData = this.apdat_.randomEventData_[this.eventDiceTable_[entry][0]];
							// A third column, present and not -1, marks an entry carrying an extra
							// badge. It narrows the name area by 15.
							bool hasBadge = 2 < this.eventDiceTable_[entry].Length && this.eventDiceTable_[entry][2] != -1;
							// Entries 0–2 form the left column and 3–5 the right; entry % 3 picks
							// the row, 21 pixels apart.
							int rowY = slotTop + entry % 3 * slotMargin;
							int entryAlpha = 255;
							// From diceFrame_ 6 in diceState_ 3, every entry except the chosen one
							// fades toward alpha 64 over 8 frames.
							if (this.diceState_ == 3 && 6 <= this.diceFrame_ && entry != this.diceNumber_)
							{
								entryAlpha = Graph.Easing(255, 64, 8, this.diceFrame_ - 6, 0);
							}
							if (entryAlpha > 0)
							{
								bool showText = true;
								if (entryAlpha != 255)
								{
									g.SetRenderMode(0, entryAlpha, 0);
								}
								int plateFrame = randomEventData.Check(2) ? 1 : 0;
								if (entry / 3 == 1)
								{
									plateFrame += 2;
								}
								this.apdat_.resField_.DrawSeb(g, (float)((entry / 3 == 0) ? 0 : this.view_.GetGameWidth()), (float)rowY, 29, plateFrame);
								// Text colour is scaled by the entry's alpha by hand, because
								// render mode 0 is set only for the sprites.
								g.SetColor(255 * entryAlpha / 255, 255 * entryAlpha / 255, 255 * entryAlpha / 255);
								if (randomEventData.Check(2))
								{
									g.SetColor(255 * entryAlpha / 255, 241 * entryAlpha / 255, 93 * entryAlpha / 255);
								}
								string valueText = string.Empty;
								// Flag 8 shows the numeric column [1], and flag 32 adds a percent
								// sign.
								if (randomEventData.Check(8))
								{
									valueText = JString.ValueOf(this.eventDiceTable_[entry][1]);
									if (randomEventData.Check(32))
									{
										valueText += "%";
									}
								}
								int badgeW = 0;
								if (hasBadge)
								{
									badgeW = 15;
								}
								if (entry / 3 == 0)
								{
									if (showText)
									{
										g.DrawText(randomEventData.name_, 10f, (float)(rowY + 6), (float)(55 - badgeW), 0);
									}
									if (showText && randomEventData.Check(8))
									{
										g.DrawString(valueText, (float)(89 - badgeW), (float)(rowY + 6), 4);
									}
									// The badge sprite is drawn only when the third column equals
									// 1; other non -1 values only narrow the text.
									if (hasBadge && this.eventDiceTable_[entry][2] == 1)
									{
										this.apdat_.resCom_.DrawSebAnchor(g, 89f, (float)(rowY + 6), 106, 4);
									}
									// Sprite 17 uses the entry index as its frame, one face per
									// entry.
									this.apdat_.resField_.DrawSeb(g, 97f, (float)(rowY + 3), 17, entry);
								}
								else
								{
									if (showText)
									{
										g.DrawText(randomEventData.name_, (float)(this.view_.GetGameWidth() - 88), (float)(rowY + 6), (float)(55 - badgeW), 0);
									}
									if (showText && randomEventData.Check(8))
									{
										g.DrawString(valueText, (float)(this.view_.GetGameWidth() - 10 - badgeW), (float)(rowY + 6), 4);
									}
									if (hasBadge && this.eventDiceTable_[entry][2] == 1)
									{
										this.apdat_.resCom_.DrawSebAnchor(g, (float)(this.view_.GetGameWidth() - 10), (float)(rowY + 6), 106, 4);
									}
									this.apdat_.resField_.DrawSeb(g, (float)(this.view_.GetGameWidth() - 113), (float)(rowY + 3), 17, entry);
								}
								if (entryAlpha != 255)
								{
									g.SetRenderMode();
								}
							}
							rowY += slotH + 1;
						}
					}
				}
			}
			if (this.noticeText_ != null)
			{
				// The popup centres between the view top and the view bottom when the command box
				// is visible, or the screen bottom otherwise, then moves up 6 pixels.
				int areaBottom = this.view_.GetGameHeight();
				if (this.cmdBox_.IsVisible())
				{
					areaBottom = FieldForm.VIEW_Y + FieldForm.VIEW_H;
				}
				int noticeY = FieldForm.VIEW_Y + (areaBottom - FieldForm.VIEW_Y) / 2;
				noticeY -= 6;
				// It fades in over 2 frames, and after frame 20 it fades out over 2 frames.
				int noticeAlpha = Graph.Easing(0, 255, 2, this.noticeFrame_, 0);
				if (this.noticeFrame_ > 20)
				{
					noticeAlpha = Graph.Easing(255, 0, 2, this.noticeFrame_ - 20, 0);
				}
				g.SetRenderMode(1, noticeAlpha, 255 - noticeAlpha);
				// With attached data, an icon row is drawn first and the text plate moves 65
				// pixels lower.
				if (this.noticeData_ != null)
				{
					int iconX = 120;
					int iconY = noticeY;
					this.apdat_.resCom_.DrawSebAnchor(g, (float)iconX, (float)iconY, 188, 0, 34);
					iconY += 5;
					int overlayFrame = this.noticeFrame_ - 2;
					if (overlayFrame >= 0)
					{
						DataPack dataPack = this.noticeData_;
						int rowW = 16;
						// Item types 1 and 10 reserve icon width 14; other types reserve
						// 16. A count above 1 adds 11 pixels plus 8 per digit, so the whole row
						// can be centred.
						if (dataPack.type_ == 1 || dataPack.type_ == 10)
						{
							rowW = 14;
						}
						if (this.noticeDataNum_ > 1)
						{
							rowW += 11 + Util.GetNumFigures(this.noticeDataNum_) * 8;
						}
						// The row is centred on x = 120. A type 0 item with count 12 gives
						// 16+11+2*8 = 43, so it starts at x = 99.
						iconX -= rowW / 2;
						if (dataPack.type_ == 1 || dataPack.type_ == 10)
						{
							ItemData itemData = dataPack.GetItemData(true);
							this.apdat_.DrawIcon(g, iconX, iconY - 7, itemData, false);
							iconX += 14;
						}
						else if (dataPack.type_ == 0)
						{
							Parts parts = dataPack.GetParts();
							this.apdat_.DrawIcon(g, iconX, iconY - 8, parts, false, true, true, true, null);
							iconX += 16;
						}
						if (this.noticeDataNum_ > 1)
						{
							// The count is a separator sprite 1 pixel after the icon, followed by
							// the digits 10 pixels further right.
							iconX++;
							this.apdat_.resCom_.DrawSebAnchor(g, (float)iconX, (float)(iconY + 6), 35, 13, 64);
							iconX += 10;
							this.apdat_.DrawNumImage(g, 35, (long)this.noticeDataNum_, (float)iconX, (float)(iconY + 6), 0, 64);
						}
						// The sprite 154 overlay starts at noticeFrame_ 2 and is drawn until its
						// last frame, then stops.
						if (overlayFrame < this.apdat_.resCom_.seb[154].GetMaxFrame())
						{
							this.apdat_.resCom_.DrawSeb(g, (float)iconX, (float)iconY, 154, overlayFrame);
						}
					}
					noticeY += 65;
				}
				// Plate frame 1 marks a warning notice.
				this.apdat_.resField_.DrawSeb(g, 120f, (float)noticeY, 16, this.noticeWarn_ ? 1 : 0);
				noticeY -= 14;
				if (noticeAlpha == 255)
				{
					if (this.noticeFrame_ >= 3)
					{
						int settle = this.noticeFrame_ - 3;
						g.SetColor(255, 255, 255);
						// The text drops into place: 2 pixels low at frame 3, 1 at frame 4, then
						// settled.
						g.DrawStringBold(this.noticeText_, 120f, (float)(noticeY + 8 + AppData.ClampMin(2 - settle, 0)), Graphics.GetColorOfRGB(0, 0, 0), 2);
					}
					if (this.noticeFrame_ >= 5)
					{
						// Sprite 42's animation advances once per render while the notice is fully
						// opaque.
						this.apdat_.resCom_.seb[42].Frame();
						this.apdat_.resCom_.DrawSeb(g, 205f, (float)(noticeY + 20), 42);
					}
				}
				g.SetRenderMode();
			}
			return true;
		}
		/// <summary>
		/// The map layer covers the full game size, uses RGBA32 and point filtering, and is
		/// returned through out parameters.
		/// </summary>
		private void GetLayoutField(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			width = this.view_.GetGameWidth();
			height = this.view_.GetGameHeight();
			format = Image.Format.RGBA32;
			filterMode = Image.Filter.Point;
		}
		/// <summary>
		/// Redraw is skipped only when the offscreen has content, the form is inactive, and there
		/// is no mode-6 skill with a movementPer_ other than -1.
		/// </summary>
		private bool DynamicRenderField(Graphics g, Offscreen offscreen)
		{
			if (!offscreen.IsEmpty && !Active() && (this.cmdBox_.mode_ != 6 || ((CommandBox)this.cmdBox_).skill_.movementPer_ == -1))
			{
				return false;
			}
			// Adding this offset turns world coordinates into screen coordinates for the current
			// camera.
			int offsetX = FieldForm.VIEW_X - this.camX_;
			int offsetY = FieldForm.VIEW_Y - this.camY_;
			g.ClearRect(0f, 0f, (float)offscreen.GetWidth(), (float)offscreen.GetHeight());
			// The distance map originates at the move's start cell in state 2 and at the unit's
			// current cell in other non-zero states. State 0 leaves it as it is.
			if (this.state_ == 2)
			{
				this.UpdateDistMap(this.moveBeginPosition_[2], this.moveBeginPosition_[3]);
			}
			else if (this.state_ != 0)
			{
				int[] cellLocation = Field.GetCellLocation(this.unitX_, this.unitY_);
				this.UpdateDistMap(cellLocation[0], cellLocation[1]);
			}
			offscreen.SetStaticsTransform((float)offsetX, (float)offsetY, 0f, 1f, 1f);
			this.apdat_.ClearZSortObjects(0);
			// The visible cell range is the camera rectangle plus a 20-pixel margin, clamped to
			// the map bounds. When the command box is hidden, it extends to the screen bottom.
			int[] cellLocation2 = Field.GetCellLocation(this.camX_ - 20, this.camY_);
			int minXi = AppData.Clamp(cellLocation2[0], 0, this.field_.GetWidth() - 1);
			int minYi = AppData.Clamp(cellLocation2[1], 0, this.field_.GetHeight() - 1);
			if (this.cmdBox_.IsVisible())
			{
				cellLocation2 = Field.GetCellLocation(this.camX_ + FieldForm.VIEW_W + 20, this.camY_ + FieldForm.VIEW_H + 20);
			}
			else
			{
				cellLocation2 = Field.GetCellLocation(this.camX_ + FieldForm.VIEW_W + 20, this.camY_ + this.view_.GetGameHeight() - FieldForm.VIEW_Y + 20);
			}
			int maxXi = AppData.Clamp(cellLocation2[0], 0, this.field_.GetWidth() - 1);
			int maxYi = AppData.Clamp(cellLocation2[1], 0, this.field_.GetHeight() - 1);
			for (int i = minXi; i <= maxXi; i++)
			{
				for (int j = minYi; j <= maxYi; j++)
				{
					FieldChip fieldChip = this.field_.mapchips_[j][i];
					// Depth keys come from the chip's y times 200. The offsets below order one
					// chip's layers: ground at -100, quest overlay at -95, reach marker at -80,
					// fog at 0.
					int depth = fieldChip.y_ * 200;
					bool fukidashiVisible = 2 <= this.fukidashiVisibleFrame_;
					if (fukidashiVisible && this.state_ == 5 && this.eventChip_ != fieldChip)
					{
						fukidashiVisible = false;
					}
					int eventId = fieldChip.GetEventId();
					// Event 7 draws the town sprite, and map events of type 4 draw sprite 11
					// according to their state. Other chips draw their cell frame unless it is -1.
					if (eventId == 7)
					{
						TownData town = this.field_.GetTown();
						this.apdat_.InsertGameObject(0, 29, -1, depth - 100, town.mapchip_, town.GetRenderFrame(), fieldChip.x_ + offsetX, fieldChip.y_ + offsetY);
					}
					else if (eventId >= 100 && this.apdat_.mapEventData_[eventId - 100].type_ == 4)
					{
						MapEventData mapEventData = this.apdat_.mapEventData_[eventId - 100];
						this.apdat_.InsertGameObject(0, 29, -1, depth - 100, 11, (mapEventData.state_ == 2) ? 1 : 0, fieldChip.x_ + offsetX, fieldChip.y_ + offsetY);
					}
					else
					{
						int cellFrame = fieldChip.GetCellFrame();
						if (cellFrame != -1)
						{
							this.apdat_.InsertGameObject(0, 29, -1, depth - 100, 2, cellFrame, fieldChip.x_ + offsetX, fieldChip.y_ + offsetY);
						}
					}
					// Events 1 and 2 get an overlay using the quest's cell frame, or -1 when there
					// is no quest.
					if (eventId == 2 || eventId == 1)
					{
						int questCell = -1;
						if (this.field_.quest_ != null)
						{
							questCell = this.field_.quest_.data_.cell_;
						}
						this.apdat_.InsertGameObject(0, 29, -1, depth - 100 + 5, 2, questCell, fieldChip.x_ + offsetX, fieldChip.y_ + offsetY);
					}
					// Reach markers appear in state 2, or in state 1 during mode 3 or a movement
					// skill (mode 6) while the command box has no pending script.
					if ((this.state_ == 1 && (this.cmdBox_.mode_ == 3 || (this.cmdBox_.mode_ == 6 && ((CommandBox)this.cmdBox_).skill_.movementPer_ != -1)) && this.cmdBox_.IsEmptyScript()) || this.state_ == 2)
					{
						Card card = null;
						if (this.state_ == 2)
						{
							card = this.card_;
						}
						else if (this.state_ == 1)
						{
							int cardSelect = ((CommandBox)this.cmdBox_).cardSelect_;
							if (0 <= cardSelect && cardSelect < this.apdat_.cards_.Size())
							{
								card = (Card)this.apdat_.cards_.ElementAt(cardSelect);
							}
						}
						if (card != null)
						{
							int reach = card.value_;
							if (this.cmdBox_.mode_ == 6)
							{
								// A skill scales reach by movementPer_ percent with integer
								// division: value 5 at 60% gives 3.
								reach = reach * ((CommandBox)this.cmdBox_).skill_.movementPer_ / 100;
							}
							// A distance of -1 marks an unreachable cell.
							if (this.distMap_[j][i] != -1 && this.distMap_[j][i] <= reach && fieldChip.IsCell())
							{
								int markerDepth = depth - 100 + 20;
								if (fieldChip.blind_ == 100)
								{
									// On fully blind cells the marker goes above the fog, at
									// depth+10 instead of under it.
									markerDepth = depth + 10;
								}
								int markerFrame = 0;
								if (this.state_ == 2)
								{
									if (fieldChip.xi_ == this.moveBeginPosition_[2] && fieldChip.yi_ == this.moveBeginPosition_[3])
									{
										// The route's origin cell is marked with frame 1.
										markerFrame = 1;
									}
								}
								else if (this.state_ != 0)
								{
									cellLocation2 = Field.GetCellLocation(this.unitX_, this.unitY_);
									if (fieldChip.xi_ == cellLocation2[0] && fieldChip.yi_ == cellLocation2[1])
									{
										markerFrame = 1;
									}
								}
								if (this.routeMap_[j][i] != null && this.routeMap_[j][i].Count > 0)
								{
									// Cells that hold route entries blink, switching every 10
									// loopCounter_ ticks.
									this.apdat_.InsertGameObject(0, 7, -1, markerDepth, 4, this.loopCounter_ / 10 % 2, fieldChip.x_ + offsetX, fieldChip.y_ + offsetY);
								}
								else
								{
									this.apdat_.InsertGameObject(0, 7, -1, markerDepth, 19, markerFrame, fieldChip.x_ + offsetX, fieldChip.y_ + offsetY);
								}
							}
						}
					}
					if (fieldChip.IsCell() && fieldChip.blind_ > 0)
					{
						// Full fog (blind_ 100) animates sprite 20. Partial fog uses sprite 21,
						// with its frame chosen by blind_ and clamped to a valid frame.
						int fogSprite = 20;
						int frame = this.loopCounter_ / 8 % 2;
						if (fieldChip.blind_ < 100)
						{
							fogSprite = 21;
							frame = Graph.Easing(this.apdat_.resField_.seb[fogSprite].GetMaxFrame(), 0, 100, fieldChip.blind_, 0);
							frame = AppData.Clamp(frame, 0, this.apdat_.resField_.seb[fogSprite].GetMaxFrame() - 1);
						}
						this.apdat_.InsertGameObject(0, 7, -1, depth, fogSprite, frame, fieldChip.x_ + offsetX, fieldChip.y_ + offsetY);
					}
					if (eventId != -1)
					{
						MapEventData mapEventData2 = null;
						if (eventId >= 100)
						{
							mapEventData2 = this.apdat_.mapEventData_[eventId - 100];
						}
						// Finished map events (state 2) are ignored unless their type is 1.
						if (mapEventData2 != null && mapEventData2.state_ == 2 && mapEventData2.type_ != 1)
						{
							mapEventData2 = null;
						}
						int eventType = -1;
						if (mapEventData2 != null)
						{
							eventType = mapEventData2.type_;
						}
						int[] cellCenter = Field.GetCellCenter(fieldChip.xi_, fieldChip.yi_);
						// Items sit 1 pixel right of and 2 pixels above the cell centre.
						int itemX = cellCenter[0] - -1;
						int itemY = cellCenter[1] - 2;
						int itemLift = 4;
						// Item alpha falls as blind_ rises, and nothing is drawn once it reaches
						// 0.
						int itemAlpha = Graph.Easing(255, 0, 100, fieldChip.blind_, 0);
						if (itemAlpha > 0)
						{
							if (eventType == 1 || fieldChip.fieldDropItem_ != null)
							{
								// Frame 2 marks an opened container (event state 2 or drop opt_[4]
								// == 0). A dice value of -1 selects sprite 186, otherwise 187, and
								// rarity switches these to 107 and 108.
								int itemFrame = 1;
								int subframe = 186;
								bool rare = false;
								int packedItem = -1;
								if (mapEventData2 != null)
								{
									if (mapEventData2.state_ == 2)
									{
										itemFrame = 2;
									}
									subframe = ((mapEventData2.dice_ == -1) ? 186 : 187);
									packedItem = mapEventData2.item_;
									if (mapEventData2.Check(4))
									{
										rare = true;
									}
								}
								else
								{
									if (fieldChip.fieldDropItem_.opt_[4] == 0)
									{
										itemFrame = 2;
									}
									subframe = ((fieldChip.fieldDropItem_.opt_[3] == -1) ? 186 : 187);
									packedItem = fieldChip.fieldDropItem_.opt_[0];
								}
								// The unpacked kind is read from [0] (0 for item data, 1 for parts
								// data), and [3] indexes the matching table for rarity.
								int[] itemInfo = this.apdat_.UnpackElementsInfo(packedItem);
								if (itemInfo[0] == 0)
								{
									if (this.apdat_.itemData_[itemInfo[3]].rare_ > 0)
									{
										rare = true;
									}
								}
								else if (itemInfo[0] == 1 && this.apdat_.partsData_[itemInfo[3]].rare_ > 0)
								{
									rare = true;
								}
								if (rare)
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
								// While the first script is get-item for this chip, the icon rises
								// from 15 to 40 pixels over frames 0–8, starts falling back, and
								// is hidden from frame 10.
								if (this.GetFirstScriptId() == FieldForm.SCR_GETITEM)
								{
									object[] command = (object[])this.script_.FirstElement();
									int[] commandInt = (int[])command[0];
									object[] commandArgs = (object[])command[1];
									DataPack dataPack = (DataPack)commandArgs[0];
									FieldChip targetChip = (FieldChip)commandArgs[1];
									if (targetChip == fieldChip)
									{
										itemFrame = 2;
										int rise = 0;
										if (commandInt[1] < 9)
										{
											rise = Graph.Easing(15, 40, 9, commandInt[1], 80);
										}
										else
										{
											rise = Graph.Easing(40, 15, 9, commandInt[1] - 9, -80);
										}
										if (commandInt[1] < 10)
										{
											if (dataPack.type_ == 10)
											{
												this.apdat_.InsertGameObject(0, 4, -1, itemY * 200 + 10, 9, dataPack.GetItem().GetIcon(), itemX - 7 + offsetX, itemY - itemLift + 3 - rise + offsetY, 0, -1, 100, 100, 0f, 0, 0, itemAlpha, 0);
											}
											else if (dataPack.type_ == 0)
											{
												Parts parts = dataPack.GetParts();
												this.apdat_.InsertGameObject(0, 31, parts.modelId_, itemY * 200 + 10, parts.quality_, parts.attribute_, itemX - 8 + offsetX, itemY - itemLift + 3 - rise + offsetY, 0, -1, 100, 100, 0f, 0, 0, itemAlpha, 0);
											}
											this.apdat_.InsertGameObject(0, 4, -1, itemY * 200 + 20, subframe, 3, itemX + offsetX, itemY - itemLift + 3 + offsetY, 0, -1, 100, 100, 0f, 0, 0, itemAlpha, 0);
										}
									}
								}
								// The container sprite is queued on every pass, behind the rising
								// icon's depth.
								this.apdat_.InsertGameObject(0, 4, -1, itemY * 200, subframe, itemFrame, itemX + offsetX, itemY - itemLift + 3 + offsetY, 0, -1, 100, 100, 0f, 0, 0, itemAlpha, 0);
							}
						}
					}
					// The surprise mark floats 20 pixels above the event cell and rises up to 10
					// more over 5 script frames.
					if (this.eventChip_ == fieldChip && this.GetFirstScriptId() == FieldForm.SCR_EVENTSURPRISE)
					{
						int[] cellCenter2 = Field.GetCellCenter(fieldChip.xi_, fieldChip.yi_);
						int markX = cellCenter2[0] - -1;
						int markY = cellCenter2[1] - 2;
						int markLift = 4;
						int scriptFrame = this.GetFirstScript()[1];
						markLift = markLift + 20 + Graph.Easing(0, 10, 5, scriptFrame, 80);
						this.apdat_.InsertGameObject(0, 4, -1, markY * 200 + 10, 140, 0, markX + offsetX, markY - markLift + offsetY);
					}
				}
			}
			// Effects are added with the same camera offset before list 0 is drawn, so they share
			// the z-sort with the map sprites.
			this.apdat_.DrawEffect3D(null, offsetX, offsetY);
			this.apdat_.DrawZSortObjects(g, 0, true);
			return true;
		}
	}
}
