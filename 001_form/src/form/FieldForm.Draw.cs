/*
 * Handles the field screen's key shortcuts, per-frame drawing and state changes. Draw registers
 * the drag touch area, calls _draw to paint the field, gauges, dice-event panels, result emblem
 * and status boxes, then lays the dim and fade layers over it. Frame counters shared with the rest
 * of the class (frame_, diceFrame_, resultFrame_, noticeFrame_, fadeFrame_, screenEffectFrame_)
 * feed Graph.Easing to set positions and alphas. ChangeState refreshes the soft labels through
 * SetStateSoftLabel, resets frame_ and clears dialog_. SetStateSoftLabel does nothing while a fade
 * started by SetFade is running, and Finish disposes the offscreen buffers that _draw draws from.
 */
using bririlin.unity.ui;
using bririlin.unity.util;
using System;
using java.lang;
using java.util;
using kairo.common.cfg;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.graphics;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.surface;
namespace form
{
	public partial class FieldForm : MyFormBase
	{

		/// <summary>
		/// Stores the time since the previous call, clamped to 0..1000 ms, in diffKeyTime_; calls
		/// 16 ms apart give 16, and a five-second pause gives 1000. Returns the result of base.Push
		/// when a soft label opens a sub form, otherwise true.
		/// </summary>
		public bool Key()
		{
			long now = JSystem.CurrentTimeMillis();
			this.diffKeyTime_ = main.AppData.Clamp(now - this.lastKeyTime_, 0L, 1000L);
			this.lastKeyTime_ = now;
			// While the notice is in frames 5 to 19, a key pulse jumps it to frame 20; _draw
			// starts fading the notice out once noticeFrame_ passes 20.
			if (this.noticeText_ != null && 5 <= this.noticeFrame_ && this.noticeFrame_ < 20 && this.canvas_.CheckKeyPulse(1048576))
			{
				this.noticeFrame_ = 20;
			}
			if (this.apdat_.IsPushSoftLabel(37))
			{
				SubForm subForm = new SubForm(93);
				return base.Push(subForm);
			}
			if (this.apdat_.IsPushSoftLabel(29))
			{
				// Only units present in the front row are gathered, and null slots are skipped, so
				// the fighter array is sized exactly to the count and holds no nulls.
				Vector fighterList = new Vector();
				for (int i = 0; i < this.myGroup_.units_.Length; i++)
				{
					game.field.FieldUnit fieldUnit = this.myGroup_.units_[i];
					if (fieldUnit != null && fieldUnit.IsExistFront())
					{
						fighterList.AddElement(fieldUnit.fighter_);
					}
				}
				// The sub form is kept in dialog_ as well as pushed; ChangeState sets dialog_ back
				// to null.
				this.dialog_ = new SubForm(55);
				this.dialog_.fighters_ = new game.Fighter[fighterList.Size()];
				for (int j = 0; j < fighterList.Size(); j++)
				{
					this.dialog_.fighters_[j] = (game.Fighter)fighterList.ElementAt(j);
				}
				return base.Push(this.dialog_);
			}
			return true;
		}

		/// <summary>
		/// errFunc_ and errLine_ mark progress through drawing; errLine_ is logged when _draw
		/// throws and Config.PRINT is set, and errFunc_ returns to -1 only if drawing finishes
		/// without an exception.
		/// </summary>
		public override void Draw(Graphics g)
		{
			this.errFunc_ = 2;
			this.errLine_ = 0;
			base.Draw(g);
			if (this.state_ == 1 || this.state_ == 2)
			{
				// The drag area is registered only in states 1 and 2, and only while the form is
				// active or the command box is in mode 6 with a skill whose movementPer_ is not
				// -1.
				if (this.Active() || (this.cmdBox_.mode_ == 6 && this.cmdBox_.skill_.movementPer_ != -1))
				{
					// After the first touch on id 20, the area grows to a 2000 by 2000 box
					// starting at -1000, so a drag started in the view keeps tracking outside it.
					if (this.view_.CheckFirstTouch(20))
					{
						surface.GameView.AddTouch(g, 20, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
					}
					else
					{
						surface.GameView.AddTouch(g, 20, FieldForm.VIEW_X, FieldForm.VIEW_Y, FieldForm.VIEW_W, this.view_.GetGameHeight(), 0, TouchOption.Drag(1, 1));
					}
				}
			}
			try
			{
				this._draw(g);
			}
			catch (System.Exception ex)
			{
				if (Config.PRINT)
				{
					Log.Info("errLine=" + this.errLine_, null);
				}
				throw ex;
			}
			// _draw has already counted this frame; this second check zeros the counter whenever
			// the condition is false once drawing ends.
			if (!this.CheckFukidashiVisible())
			{
				this.fukidashiVisibleFrame_ = 0;
			}
			if (this.state_ == 6)
			{
				// State 6 dims the screen toward half black: alpha eases from 0 to 128 over 10
				// frames of frame_, and the two weights always add up to 255.
				int dimAlpha = Graph.Easing(0, 128, 10, this.frame_, 0);
				g.SetRenderMode(1, dimAlpha, 255 - dimAlpha);
				g.SetColor(0, 0, 0);
				g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
				g.SetRenderMode();
			}
			if (this.fadeType_ != -1)
			{
				int fadeAlpha = 0;
				// fadeType_ 1 fades to black over 20 frames of fadeFrame_; any other value except
				// -1 fades back from black. A zero alpha skips the fill.
				if (this.fadeType_ == 1)
				{
					fadeAlpha = Graph.Easing(0, 255, 20, this.fadeFrame_, 0);
				}
				else
				{
					fadeAlpha = Graph.Easing(255, 0, 20, this.fadeFrame_, 0);
				}
				if (fadeAlpha != 0)
				{
					g.SetRenderMode(1, fadeAlpha, 255 - fadeAlpha);
					g.SetColor(0, 0, 0);
					g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
					g.SetRenderMode(0, 255, 0);
				}
			}
			this.errFunc_ = -1;
		}

		/// <summary>
		/// VIEW_W and VIEW_H are recomputed each frame from the current game size, leaving 60
		/// pixels below the view; a game height of 320 with VIEW_Y 20 gives VIEW_H 240.
		/// </summary>
		public void _draw(Graphics g)
		{
			FieldForm.VIEW_W = this.view_.GetGameWidth() - FieldForm.VIEW_X;
			FieldForm.VIEW_H = this.view_.GetGameHeight() - 60 - FieldForm.VIEW_Y;
			int viewX = FieldForm.VIEW_X;
			this.errLine_ = 3;
			if (this.CheckFukidashiVisible())
			{
				this.fukidashiVisibleFrame_++;
			}
			else
			{
				this.fukidashiVisibleFrame_ = 0;
			}
			// For the 20 frames of a screen effect the field is not drawn live. On frame 0 it is
			// rendered once into a view-sized image, and that snapshot is shaken and flashed on
			// the following frames.
			if (this.screenEffectType_ != -1)
			{
				if (this.screenEffectFrame_ == 0)
				{
					this.imgScreenEffect_ = Image.CreateImage(FieldForm.VIEW_W, FieldForm.VIEW_H, Image.Format.Argb8888, Image.Filter.Unknown);
					Offscreen.Render(this.imgScreenEffect_, delegate(Graphics _g, Offscreen offscreen)
					{
						this.DrawField(_g, 0, 0);
						return true;
					});
				}
				g.SetColor(0, 0, 0);
				g.FillRect((float)FieldForm.VIEW_X, (float)FieldForm.VIEW_Y, (float)FieldForm.VIEW_W, (float)FieldForm.VIEW_H);
				// Horizontal shake: the amplitude eases from 10 to 0 over 16 frames, and the sine
				// of frame times 90 sets its sign and size.
				int shakeX = (int)(FastMath.Sin((float)(this.screenEffectFrame_ * 90)) * Graph.Easing(10f, 0f, 16f, (float)this.screenEffectFrame_, 0f));
				// The clip keeps the shifted snapshot and flash inside the view; the PopClip below
				// must stay paired with it.
				g.ClipRect((float)FieldForm.VIEW_X, (float)FieldForm.VIEW_Y, (float)FieldForm.VIEW_W, (float)FieldForm.VIEW_H, true);
				g.DrawImage(this.imgScreenEffect_, (float)(viewX + shakeX), (float)FieldForm.VIEW_Y);
				// A white flash fades from 255 to 0 over the first 3 frames of the effect.
				int flashAlpha = Graph.Easing(255, 0, 3, this.screenEffectFrame_, 80);
				if (flashAlpha > 0)
				{
					g.SetRenderMode(1, flashAlpha, 255);
					g.SetColor(255, 255, 255);
					g.FillRect((float)(viewX + shakeX), (float)FieldForm.VIEW_Y, (float)FieldForm.VIEW_W, (float)FieldForm.VIEW_H);
					g.SetRenderMode();
				}
				g.PopClip();
				this.screenEffectFrame_++;
				// At frame 20 the snapshot is disposed and the type reset to -1, so the next frame
				// goes back to drawing the live field.
				if (this.screenEffectFrame_ >= 20)
				{
					this.imgScreenEffect_.Dispose();
					this.imgScreenEffect_ = null;
					this.screenEffectType_ = -1;
				}
			}
			else
			{
				this.DrawField(g, FieldForm.VIEW_X, FieldForm.VIEW_Y);
			}
			g.SetRenderMode(1, 255, 255);
			// Resource 9 is tiled every 240 pixels across the view; with VIEW_W 480 it is drawn at
			// offsets 0 and 240.
			for (int i = 0; i < FieldForm.VIEW_W; i += 240)
			{
				this.apdat_.resField_.DrawSeb(g, (float)(FieldForm.VIEW_X + i), (float)FieldForm.VIEW_Y, 9);
			}
			g.SetRenderMode();
			// Dereferences offscreen_, which Finish sets to null.
			g.DrawImage(this.offscreen_.Image, 0f, 0f);
			// Gauges are hidden during event mode 3 with eventState_ 1, and in event modes 1 to 3
			// while diceState_ is 0.
			bool showGauges = true;
			if (this.eventMode_ == 3 && this.eventState_ == 1)
			{
				showGauges = false;
			}
			if (this.eventMode_ == 1 || this.eventMode_ == 3 || this.eventMode_ == 2)
			{
				if (this.diceState_ == 0)
				{
					showGauges = false;
				}
			}
			if (showGauges)
			{
				this.apdat_.DrawAuraGauge(g, FieldForm.VIEW_X, FieldForm.VIEW_Y, false);
				this.apdat_.DrawTurn(g, FieldForm.VIEW_X, FieldForm.VIEW_Y + 10);
			}
			if (this.state_ == 0)
			{
				// State 0 fades in from black over the first 20 frames of frame_.
				int fadeAlpha = Graph.Easing(255, 0, 20, this.frame_, 0);
				if (fadeAlpha > 0)
				{
					g.SetRenderMode(1, fadeAlpha, 255 - fadeAlpha);
					g.SetColor(0, 0, 0);
					g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
					g.SetRenderMode();
				}
			}
			if (this.state_ == 5)
			{
				// The dice-event interface is drawn only in state 5, and only while the form is
				// active or dialog 8005 is open.
				if (this.Active() || (this.dialog_ != null && this.dialog_.dialogId_ == 8005))
				{
					if (this.eventMode_ == 1 || this.eventMode_ == 3 || this.eventMode_ == 2)
					{
						if (this.diceState_ == 0)
						{
							this.apdat_.resField_.DrawSeb(g, 0f, (float)FieldForm.VIEW_Y, 34);
							g.SetColor(255, 255, 255);
							g.DrawString(MyFormBase.LT("サイコロをタッチしましょう"), 93f, (float)(FieldForm.VIEW_Y + 4), 2);
							surface.GameView.AddTouch(2);
						}
						if (this.eventMode_ == 2)
						{
							data.MapEventData mapEventData = null;
							// Event ids from 100 up index mapEventData_ at id minus 100, so id 103
							// reads entry 3. Lower ids leave mapEventData null, and the caption
							// then falls back to GetCaption(1).
							if (100 <= this.eventChip_.eventId_)
							{
								mapEventData = this.apdat_.mapEventData_[this.eventChip_.eventId_ - 100];
							}
							int panelW = 202;
							int panelH = 52;
							// The 202 by 52 panel is centred horizontally and sits 4 pixels above
							// the bottom; a game width of 480 gives panelX 139.
							int panelX = (this.view_.GetGameWidth() - panelW) / 2;
							int panelY = this.view_.GetGameHeight() - 4 - panelH;
							this.apdat_.resField_.DrawSeb(g, (float)panelX, (float)panelY, 33);
							int iconX = panelX + panelW - 25;
							int iconY = panelY + panelH - 8;
							// Resource 187 is shown for a dropped item, missing event data or type
							// 1, and a resident for type 0; other types draw no icon.
							if (this.eventChip_.fieldDropItem_ != null || mapEventData == null || mapEventData.type_ == 1)
							{
								this.apdat_.resCom_.DrawSeb(g, (float)(iconX - 8), (float)(iconY - 4), 187, 1);
							}
							else
							{
								if (mapEventData.type_ == 0)
								{
									// draw_ / 11 % 2 switches the resident between frames 0 and 1
									// every 11 draws.
									this.apdat_.DrawResident(g, iconX, iconY, 0, this.draw_ / 11 % 2, this.apdat_.characters_[mapEventData.chara_]);
								}
							}
							int textY = panelY + 8;
							g.SetColor(60, 100, 200);
							g.DrawString(MyFormBase.LT("『<0>』", (mapEventData == null) ? data.MapEventData.GetCaption(1) : mapEventData.GetCaption()), (float)(panelX + 82), (float)textY, 2);
							textY += 23;
							// The success threshold is drawn as frame judgeDiceTerms_ - 1, so a
							// threshold of 4 shows frame 3.
							this.apdat_.resField_.DrawSebAnchor(g, (float)(panelX + 40), (float)(textY - 3), 17, this.judgeDiceTerms_ - 1, 17);
							g.SetColor(30, 30, 30);
							g.DrawString(MyFormBase.LT("以上で成功"), (float)(panelX + 60), (float)textY);
							if (this.diceState_ == 0 || this.diceState_ == 5)
							{
								int buttonX = this.view_.GetGameWidth() - 30;
								int buttonY = panelY - 25;
								// The press tint applies only in diceState_ 0 while touch 3 is
								// held, and the push and pop of the blend mode both depend on
								// pressed.
								bool pressed = this.diceState_ == 0 && this.view_.CheckTouch(3, 1507328);
								if (pressed)
								{
									g.PushBlendMode(1, 255, 255, 255, 128);
								}
								g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.5f, 0.5f, 0f, 0f));
								// When not pressed, the button cycles through 6 frames, each held
								// for 3 ticks of loopCounter_.
								this.apdat_.resField_.DrawSeb(g, buttonX, buttonY - 1, 58, pressed ? 0 : (this.loopCounter_ / 3 % 6));
								g.PopMatrix();
								if (this.diceState_ == 5)
								{
									if (14 <= this.diceFrame_)
									{
										g.PushBlendMode(1, 255, 255, 255, 255);
									}
									this.apdat_.DrawSebShine(g, buttonX, buttonY, this.apdat_.resField_.seb[59], 0, this.loopCounter_, 1f);
									if (14 <= this.diceFrame_)
									{
										g.PopBlendMode();
									}
									g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f, 0.67f, 0f, 0f));
									int pickMedalCost = this.apdat_.GetPickMedalCost(this.field_.stage_, this.judgeDiceTerms_);
									// Each medal starts 2 frames after the one before and lives
									// for 16 frames. With a cost of 3 and diceFrame_ 5, the medals
									// are at frames 6, 4 and 2.
									for (int i = 0; i < pickMedalCost; i++)
									{
										int medalFrame = this.diceFrame_ - i * 2 + 1;
										int medalFrames = 16;
										if (0 <= medalFrame && medalFrame < medalFrames)
										{
											// The easing input is medalFrame - 13, so the fade
											// covers medal frames 13 to 15; the render mode is
											// pushed only when the alpha differs from 255.
											int colorTintA = Graph.Easing(255, 0, 3, medalFrame - (medalFrames - 3), 0);
											if (colorTintA != 255)
											{
												g.PushRenderMode(1, colorTintA, 255 - colorTintA);
											}
											this.apdat_.resCom_.DrawSeb(g, (float)(buttonX - 12), (float)(buttonY - 1 - main.Util.Easing2(0, 50, medalFrames, medalFrame, 80)), 145, 0);
											if (colorTintA != 255)
											{
												g.PopRenderMode();
											}
										}
									}
									g.PopMatrix();
								}
								else
								{
									this.apdat_.DrawSebShine(g, buttonX, buttonY - 6, this.apdat_.resField_.seb[59], 0, this.loopCounter_, 1f);
									g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f, 0.67f, 0f, 0f));
									int pickMedalCost = this.apdat_.GetPickMedalCost(this.field_.stage_, this.judgeDiceTerms_);
									this.apdat_.resCom_.DrawSeb(g, (float)(buttonX - 12), (float)(buttonY - 1), 145, 0);
									// Number style 41 is used when the player holds fewer medals
									// than the cost, otherwise 38.
									this.apdat_.DrawNumImage(g, (this.apdat_.GetMedal() < pickMedalCost) ? 41 : 38, (long)pickMedalCost, (float)(buttonX + 2), (float)(buttonY - 1 + 3), 0, 0);
									g.PopMatrix();
								}
								if (pressed)
								{
									g.PopBlendMode();
								}
								int touchHalf = 20;
								this.apdat_.DrawMedalPoint(g, FieldForm.VIEW_Y, true, false);
								if (this.diceState_ == 0)
								{
									// The touch target is a 40 by 40 square centred on the button,
									// registered only in diceState_ 0.
									surface.GameView.AddTouch(g, 3, buttonX - touchHalf, buttonY - touchHalf, touchHalf * 2, touchHalf * 2, 1507328, TouchOption.Create(4).Keys(33554432));
								}
							}
						}
						if (this.eventMode_ == 1 || this.eventMode_ == 3)
						{
							int slotMargin = 21;
							int slotH = 22;
							// diceNumber_ % 3 picks a slot row 23 pixels apart, and diceNumber_ /
							// 3 picks the column: x 105 for the left, game width minus 105 for the
							// right. Value 4 lands in row 1 of the right column.
							int slotTop = this.view_.GetGameHeight() - slotH - slotMargin * 2;
							if (this.diceState_ == 3)
							{
								int centerX = FieldForm.VIEW_X + FieldForm.VIEW_W / 2;
								// The die centre sits 155 below VIEW_Y, plus half of any height
								// above 240; a height of 320 adds 40.
								int centerY = FieldForm.VIEW_Y + 155 + (this.view_.GetGameHeight() - 240) / 2;
								int slotY = slotTop + this.diceNumber_ % 3 * (slotH + 1);
								int dieX = (int)((float)centerX + this.diceObject_[0]);
								int dieY = (int)((float)centerY + this.diceObject_[1]);
								int destX = 8;
								int destY = slotY + 3 + 8;
								if (this.diceNumber_ / 3 == 0)
								{
									destX += 97;
								}
								else
								{
									destX += this.view_.GetGameWidth() - 113;
								}
								int dx = destX - dieX;
								int dy = destY - dieY;
								int flyFrames = 6;
								// For the first 6 frames the die flies along a Bezier curve whose
								// control point overshoots to 1.25 times dx, shrinking from scale
								// 1 to 0.5. Afterwards effect 131 plays at the slot from frame 4,
								// advancing every 2 frames, until it runs out of frames.
								if (this.diceFrame_ < flyFrames)
								{
									int[] pos = Graph.Bezier(dieX, dieY, dieX + (int)(dx * 1.25f), dieY + dy / 2, destX, destY, Graph.Easing(0, 4096, flyFrames, this.diceFrame_, 80), null);
									float scale = Graph.Easing(1f, 0.5f, (float)flyFrames, (float)this.diceFrame_, 80f);
									bririlin.unity.ui.Matrix matrix = new bririlin.unity.ui.Matrix();
									matrix.SetScale(scale, scale, 0f, 0f);
									g.PushMatrix(matrix);
									this.apdat_.resField_.DrawSeb(g, (float)pos[0], (float)pos[1], 14, this.diceNumber_);
									g.PopMatrix();
								}
								else
								{
									int effectFrame = 4 + (this.diceFrame_ - flyFrames) / 2;
									if (effectFrame < this.apdat_.resEffect_.seb[131].GetMaxFrame())
									{
										this.apdat_.resEffect_.DrawSeb(g, (float)destX, (float)destY, 131, effectFrame);
									}
								}
							}
						}
						if (this.eventMode_ == 1 || this.eventMode_ == 3 || this.eventMode_ == 2)
						{
							int centerX = FieldForm.VIEW_X + FieldForm.VIEW_W / 2;
							int centerY = FieldForm.VIEW_Y + 155 + (this.view_.GetGameHeight() - 240) / 2;
							if (this.eventMode_ == 2)
							{
								centerY += 12;
							}
							// diceObject_[2] acts as the die's height: the ground shadow is drawn
							// only while its eased alpha is strictly between 0 and 255.
							if (this.diceObject_[2] > 0f)
							{
								int shadowAlpha = Graph.Easing(255, 0, 20, (int)this.diceObject_[2], 0);
								if (shadowAlpha != 0 && shadowAlpha != 255)
								{
									g.SetRenderMode(1, 0, 255 - shadowAlpha);
									this.apdat_.resField_.DrawSeb(g, (float)((int)((float)centerX + this.diceObject_[0])), (float)((int)((float)centerY + this.diceObject_[1])), 14, this.diceNumber_);
									g.SetRenderMode();
								}
							}
							if (this.diceState_ != 3)
							{
								// Height enlarges the die and moves it up by h²/4.5 and left by
								// h²/50; at height 9 the scale is 1.9, the lift 18 and the left
								// shift 1.62.
								float scale = 1f + this.diceObject_[2] / 10f;
								bririlin.unity.ui.Matrix matrix = new bririlin.unity.ui.Matrix();
								matrix.SetScale(scale, scale, 0f, 0f);
								g.PushMatrix(matrix);
								int dieX = (int)((float)centerX + this.diceObject_[0] - this.diceObject_[2] * this.diceObject_[2] / 50f);
								int dieY = (int)((float)centerY + this.diceObject_[1] - this.diceObject_[2] * this.diceObject_[2] / 4.5f);
								int bounce = 0;
								// In diceState_ 4 the landing bounce begins at diceFrame_ 10, and
								// effect 154 begins at diceFrame_ 7.
								if (this.diceState_ == 4)
								{
									bounce = main.Util.Easing2(0, 3, 6, this.diceFrame_ - 10, 80);
								}
								this.apdat_.resField_.DrawSeb(g, (float)dieX, (float)(dieY - bounce), 14, this.diceNumber_);
								g.PopMatrix();
								if (this.diceState_ == 4)
								{
									int effectFrame = this.diceFrame_ - 7;
									if (0 <= effectFrame && effectFrame < this.apdat_.resCom_.seb[154].GetMaxFrame())
									{
										this.apdat_.resCom_.DrawSeb(g, (float)(dieX + 1 - 2), (float)(dieY - 1 - 1), 154, effectFrame);
									}
									// Label 57 shows for diceFrames 2 to 19. It fades in from
									// frame 3, fades out from frame 17 over 3 frames, and rises 5
									// pixels as it appears.
									if (2 <= this.diceFrame_ && this.diceFrame_ < 20)
									{
										int labelAlpha = Graph.Easing(0, 255, 2, this.diceFrame_ - 3, 0);
										if (17 <= this.diceFrame_)
										{
											labelAlpha = Graph.Easing(255, 0, 3, this.diceFrame_ - 17, 0);
										}
										if (labelAlpha != 255)
										{
											g.SetRenderMode(1, labelAlpha, 255 - labelAlpha);
										}
										this.apdat_.resField_.DrawSebAnchor(g, (float)dieX, (float)(dieY - 30 - Graph.Easing(0, 5, 2, this.diceFrame_ - 2, 80)), 57, 0, 2);
										if (labelAlpha != 255)
										{
											g.SetRenderMode();
										}
									}
								}
							}
						}
					}
				}
			}
			if (this.state_ == 4)
			{
				int centerX = FieldForm.VIEW_X + FieldForm.VIEW_W / 2;
				int centerY = FieldForm.VIEW_Y + FieldForm.VIEW_H / 2 + 20;
				// Result emblem: it scales from 0 to 1 and turns 720 degrees over 15 frames,
				// appears from frame 15, gets a white silhouette flash in frames 16 to 20, and
				// fades out over frames 40 to 45.
				if (this.result_ == 0)
				{
					int emblemAlpha = Graph.Easing(255, 0, 5, this.resultFrame_ - 40, 0);
					if (emblemAlpha > 0)
					{
						if (emblemAlpha != 255)
						{
							g.SetRenderMode(1, emblemAlpha, 255 - emblemAlpha);
						}
						float scale = Graph.Easing(0f, 1f, 15f, (float)this.resultFrame_, 80f);
						float angle = Graph.Easing(0, 720, 15, this.resultFrame_, 0);
						bririlin.unity.ui.Matrix matrix = new bririlin.unity.ui.Matrix();
						matrix.PostScale(scale, scale, 0f, 0f);
						matrix.PostRotate(angle, 0f, 0f);
						g.PushMatrix(matrix);
						if (this.resultFrame_ >= 15)
						{
							this.apdat_.resField_.DrawSeb(g, (float)centerX, (float)centerY, 49);
						}
						if (16 <= this.resultFrame_ && this.resultFrame_ <= 20)
						{
							int colorA = main.Util.Easing2(0, 255, 5, this.resultFrame_ - 15, -80);
							g.SetRenderMode(1, colorA, 255);
							main.Util.DrawSilhouette(g, centerX, centerY, this.apdat_.resField_.seb[49], 0, Graphics.GetColorOfRGB(255, 255, 255));
							g.SetRenderMode();
						}
						this.apdat_.resField_.DrawSeb(g, (float)centerX, (float)centerY, 6);
						if (16 <= this.resultFrame_ && this.resultFrame_ <= 20)
						{
							int colorA = main.Util.Easing2(0, 255, 5, this.resultFrame_ - 15, -80);
							g.SetRenderMode(1, colorA, 255);
							main.Util.DrawSilhouette(g, centerX, centerY, this.apdat_.resField_.seb[49], 0, Graphics.GetColorOfRGB(255, 255, 255));
							g.SetRenderMode();
						}
						g.PopMatrix();
						if (emblemAlpha != 255)
						{
							g.SetRenderMode();
						}
					}
					for (int j = 0; j < this.resultFireworks_.Size(); j++)
					{
						// Each firework entry holds a type offset onto resource 208, an x and y
						// offset from the centre, and a frame that plays at half speed.
						int[] firework = (int[])this.resultFireworks_.ElementAt(j);
						this.apdat_.resEffect_.DrawSeb(g, (float)(centerX + firework[1]), (float)(centerY + firework[2]), 208 + firework[0], firework[3] / 2);
					}
				}
			}
			if (this.noticeText_ != null)
			{
				int noticeAlpha = Graph.Easing(0, 255, 2, this.noticeFrame_, 0);
				if (this.noticeFrame_ > 20)
				{
					noticeAlpha = Graph.Easing(255, 0, 2, this.noticeFrame_ - 20, 0);
				}
				// The notice takes touch input only while it is fully opaque.
				if (noticeAlpha == 255)
				{
					surface.GameView.AddTouch(2);
				}
			}
			for (int k = 0; k < this.apdat_.statusBox_.Length; k++)
			{
				game.StatusBox statusBox = this.apdat_.statusBox_[k];
				// Every status box is drawn, and the one whose unit is activeUnit_ is highlighted.
				statusBox.Draw(g, 0, 0, 2, this.activeUnit_ != null && statusBox.unit_ == this.activeUnit_, -1, false);
			}
			this.cmdBox_.DrawDelay(g);
			this.cmdBox_.AddTouch(g, 0, 0);
			game.field.BattleTarget selectTarget = this.cmdBox_.GetSelectTarget();
			// When a target is selected, every cell of targetTable_ is drawn, passing the inner
			// index as column and the outer as row.
			if (selectTarget != null)
			{
				for (int l = 0; l < this.cmdBox_.targetTable_.Length; l++)
				{
					for (int m = 0; m < this.cmdBox_.targetTable_[l].Length; m++)
					{
						this.apdat_.DrawTargetRange(g, this.cmdBox_.targetTable_[l][m], m, l);
					}
				}
			}
		}

		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		/// <summary>
		/// Clears popups and effects, then disposes both offscreens and sets them to null, so
		/// calling Finish again skips Dispose.
		/// </summary>
		public override bool Finish()
		{
			base.Finish();
			this.apdat_.ClearPopupMessages();
			this.apdat_.effect_.RemoveAllElements();
			if (this.offField_ != null)
			{
				this.offField_.Dispose();
			}
			this.offField_ = null;
			if (this.offscreen_ != null)
			{
				this.offscreen_.Dispose();
			}
			this.offscreen_ = null;
			return true;
		}

		/// <summary>
		/// Soft labels are set from the incoming state before state_ changes. Entering state 1
		/// checks units in the field with an airplane and a pilot id other than 1.
		/// </summary>
		public void ChangeState(int state)
		{
			this.SetStateSoftLabel(state);
			if (state == 1)
			{
				for (int i = 0; i < this.myGroup_.units_.Length; i++)
				{
					game.field.FieldUnit fieldUnit = this.myGroup_.units_[i];
					if (fieldUnit != null)
					{
						if (fieldUnit.IsExistField())
						{
							game.Fighter fighter = fieldUnit.fighter_;
							if (fighter.airplane_ != null && fighter.pilot_.id_ != 1)
							{
								try
								{
									// Each event runs once, as CheckAlreadyEvent guards it. Event
									// 146 fires when status 1 is above 0 but under 30 percent of
									// its limit (under 60 for a limit of 200), and 147 fires when
									// it is 0 or less.
									if (!this.apdat_.CheckAlreadyEvent(146) && fighter.GetStatus(1) > 0 && fighter.GetStatus(1) < fighter.GetStatusLimit(1)[1] * 30 / 100)
									{
										this.apdat_.ExecEvent(146, fighter.GetNameP());
									}
									if (!this.apdat_.CheckAlreadyEvent(147) && fighter.status_[1] <= 0)
									{
										this.apdat_.ExecEvent(147, fighter.GetNameP());
									}
								}
								catch (System.Exception)
								{
								}
							}
						}
					}
				}
			}
			this.frame_ = 0;
			this.dialog_ = null;
			this.state_ = state;
		}

		public void SetStateSoftLabel()
		{
			this.SetStateSoftLabel(this.state_);
		}

		/// <summary>
		/// Does nothing during a fade. A null entry in softLabels_ for the state leaves the labels
		/// unchanged, and the third and fourth labels are optional, defaulting to -1.
		/// </summary>
		public void SetStateSoftLabel(int state)
		{
			if (this.fadeType_ != -1)
			{
				return;
			}
			int[] labels = FieldForm.softLabels_[state];
			if (labels != null)
			{
				int left = labels[0];
				int right = labels[1];
				int soft3 = (2 < labels.Length) ? labels[2] : -1;
				int soft4 = (3 < labels.Length) ? labels[3] : -1;
				// A disabled command box blanks all four labels. Otherwise, state 2 with queued
				// script clears the right label, and state 1 lets the command box rewrite both.
				if (!this.IsCmdBoxEnable())
				{
					left = 0;
					right = 0;
					soft3 = (soft4 = -1);
				}
				else
				{
					if (state == 2 && this.script_.Size() > 0)
					{
						right = 0;
					}
					if (state == 1)
					{
						int[] softLabel = this.cmdBox_.GetSoftLabel(left, right);
						left = softLabel[0];
						right = softLabel[1];
					}
				}
				this.SetSoftLabel(left, right, soft3, soft4);
			}
		}

		/// <summary>
		/// Starts a fade to black and keeps the target state in fadeState_. The labels are set
		/// through base directly, because SetStateSoftLabel now returns early with fadeType_ at 1.
		/// </summary>
		public void SetFade(int state)
		{
			this.fadeType_ = 1;
			this.fadeFrame_ = 0;
			this.fadeState_ = state;
			base.SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);
		}

	}
}
