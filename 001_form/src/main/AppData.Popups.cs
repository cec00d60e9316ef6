/*
 * Draws game sprites and runs the popup-message queue and the event-script interpreter.
 * DrawFighter draws a creature or an airplane fighter one sprite layer at a time, and the
 * DrawAirplane overloads route a single airplane through a cached Fighter and the z-sort pipeline.
 * Popup entries live in popupMessages_ as object arrays of layout, int info and arg. They are
 * added, then moved on by UpdatePopupMessage and drawn by DrawPopupMessage each frame. Event
 * scripts run command by command, and a wait or an opened form stores a DelayEvent that resumes
 * the script at the next line.
 */
using System;
using java.util;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using game;
using data;
using form;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Uses the creature when present, otherwise the airplane, and draws nothing if neither is
		/// set. Each sprite row holds the image id at 1, the source x/y at 2–3, the size at 4–5,
		/// the offset at 6–7 and two flip bits at 8–9.
		/// </summary>
		public void DrawFighter(Graphics g, int x, int y, Fighter fighter, int frame, bool shadow, int beginLayer, int lastLayer)
		{
			if (fighter.creature_ != null)
			{
				CreatureData creatureData = fighter.creature_;
				Seb seb = creatureData.GetSeb();
				// Only lastLayer is clamped, to the Seb's layer count minus one; beginLayer is
				// used as given.
				if (lastLayer >= seb.GetLayersNum())
				{
					lastLayer = seb.GetLayersNum() - 1;
				}
				for (int layer = beginLayer; layer <= lastLayer; layer++)
				{
					int[] sprite = seb.GetSprite(frame, layer);
					int srcX = sprite[2];
					int srcY = sprite[3];
					int width = sprite[4];
					int height = sprite[5];
					int offsetX = sprite[6];
					int offsetY = sprite[7];
					int id = sprite[1];
					if (id >= 0)
					{
						// The two flip bits combine into one mode, for example 1 and 1 give 3.
						int flip = sprite[8] + sprite[9] * 2;
						Image image = null;
						// Ids under 100 try resCreature_ first, and any id falls back to
						// creatureImages_ when that lookup gives nothing.
						if (id < 100)
						{
							if (id < resCreature_.img.Length)
							{
								image = resCreature_.img[id];
							}
						}
						if (image == null && id < creatureImages_.Length)
						{
							image = creatureImages_[id];
						}
						if (image != null)
						{
							// The flip mode is reset to 0 after the draw so that later draws are
							// not mirrored.
							if (flip != 0)
							{
								g.SetFlipMode(flip);
							}
							// With a local matrix, the offset goes in as a pushed translation that
							// is popped right after; otherwise it is added to the position.
							if (g.CheckLocalMatrix())
							{
								Matrix m = Matrix.TranslateTemporary(offsetX, offsetY);
								g.PushMatrix(m);
								g.DrawImage(image, x, y, srcX, srcY, width, height);
								g.PopMatrix();
							}
							else
							{
								g.DrawImage(image, x + offsetX, y + offsetY, srcX, srcY, width, height);
							}
							if (flip != 0)
							{
								g.SetFlipMode(0);
							}
						}
					}
				}
			}
			else if (fighter.airplane_ != null)
			{
				Airplane airplane = fighter.airplane_;
				AirplaneData airplaneData = airplane.GetRenderData();
				Seb seb = airplane.GetSeb();
				// The same clamp as for creatures applies, and the render color is read once for
				// all layers.
				if (lastLayer >= seb.GetLayersNum())
				{
					lastLayer = seb.GetLayersNum() - 1;
				}
				int renderColor = airplane.GetRenderColor();
				for (int layer = beginLayer; layer <= lastLayer; layer++)
				{
					int[] sprite = seb.GetSprite(frame, layer);
					int srcX = sprite[2];
					int srcY = sprite[3];
					int width = sprite[4];
					int height = sprite[5];
					int offsetX = sprite[6];
					int offsetY = sprite[7];
					int imageId = sprite[1];
					if (imageId >= 0)
					{
						int flip = sprite[8] + sprite[9] * 2;
						Image image = null;
						if (imageId < 100)
						{
							image = resAirplane_.img[imageId];
						}
						// The group is the tens digit of the id, for example 15 gives group 1 and
						// 23 gives group 2.
						int group = imageId / 10;
						int aura = -1;
						// Image id 0 is replaced by the pilot's head image and is skipped when
						// there is no pilot or the pilot is hidden.
						if (imageId == 0)
						{
							if (fighter.pilot_ == null || !fighter.pilotVisible_)
							{
								continue;
							}
							Character pilot = fighter.pilot_;
							try
							{
								imageId = pilot.head_;
								// If the head lookup throws, the pilot id and name are logged and
								// the earlier resAirplane_ image stays in use.
								image = resHead_.img[imageId];
							}
							catch (Exception)
							{
								Log.Info("name:" + pilot.id_ + ":" + pilot.name_, null);
							}
							aura = pilot.auraLevel_;
							// The aura is turned off while the battle form is current and its
							// state_ is 5.
							if (FormManager.GetInstance().GetCurrentForm() == frmBattle_ && frmBattle_.state_ == 5)
							{
								aura = -1;
							}
							if (aura != -1)
							{
								// The aura frame alternates every two loop ticks, for example
								// level 1 shows frames 42 and 43 in turn.
								aura = 40 + aura * 2 + FormManager.GetInstance().loopCounter_ / 2 % 2;
							}
						}
						else if (imageId == 1)
						{
							if (fighter.pilot_ == null || !fighter.pilotVisible_)
							{
								continue;
							}
							// The body replaces image id 1, and its source rectangle is rescaled
							// from a 30-pixel grid to a 50-pixel one. For example, srcX 60 becomes
							// 60/30*50 = 100, and the size is forced to 50x50.
							imageId = 10 + fighter.pilot_.GetBody(0);
							image = resBody_.img[imageId];
							srcX = srcX / 30 * 50;
							srcY = srcY / 30 * 50;
							width = 50;
							height = 50;
							offsetX -= 5;
							offsetY -= 20;
						}
						else if (group == 1)
						{
							// A group-1 layer is skipped when tireDownRatio_ is 0 or the sprite is
							// at most 1 pixel high. An odd tireRoll_ moves the source down 15
							// pixels.
							if (fighter.tireDownRatio_ == 0)
							{
								continue;
							}
							if (height <= 1)
							{
								continue;
							}
							if (fighter.tireRoll_ % 2 == 1)
							{
								srcY += 15;
							}
							// The eased amount moves the source top down and shortens the height
							// by the same amount, and the layer is skipped if no rows remain.
							int sink = Graph.Easing(height, 0, 100, fighter.tireDownRatio_, 0);
							srcY += sink;
							height -= sink;
							if (height <= 0)
							{
								continue;
							}
						}
						else if (group == 2)
						{
							// Group 2 takes its source rectangle from frame propeller_ of that
							// id's own Seb, while the offsets from the outer sprite stay.
							int[] propellerSprite = resAirplane_.seb[imageId].GetSprite(fighter.propeller_, 0);
							srcX = propellerSprite[2];
							srcY = propellerSprite[3];
							width = propellerSprite[4];
							height = propellerSprite[5];
						}
						else if (imageId >= 100)
						{
							// Colored images are loaded lazily per render color. A failed load is
							// swallowed, which leaves null so that the layer is not drawn.
							if (airplaneImages_[imageId][renderColor] == null)
							{
								try
								{
									LoadAirplaneImage(imageId, renderColor);
								}
								catch (Exception)
								{
								}
							}
							image = airplaneImages_[imageId][renderColor];
						}
						// subduction_ shifts every layer except group 1, and only when this is not
						// a shadow pass.
						if (!shadow && group != 1)
						{
							offsetY += fighter.subduction_;
						}
						if (image != null)
						{
							if (flip != 0)
							{
								g.SetFlipMode(flip);
							}
							if (g.CheckLocalMatrix())
							{
								// The aura is drawn before the head so it sits behind it. It is
								// centred on the sprite's width, 20 pixels below its offset, using
								// frame aura of resCom_ Seb 156.
								if (aura != -1)
								{
									int[] auraSprite = resCom_.seb[156].GetSprite(aura, 0);
									Matrix auraMatrix = Matrix.TranslateTemporary(offsetX + width / 2 + auraSprite[6], offsetY + 20 + auraSprite[7]);
									g.PushMatrix(auraMatrix);
									g.DrawImage(resCom_.img[auraSprite[1]], x, y, auraSprite[2], auraSprite[3], auraSprite[4], auraSprite[5]);
									g.PopMatrix();
								}
								Matrix matrix = Matrix.TranslateTemporary(offsetX, offsetY);
								g.PushMatrix(matrix);
								g.DrawImage(image, x, y, srcX, srcY, width, height);
								g.PopMatrix();
							}
							else
							{
								if (aura != -1)
								{
									resCom_.DrawSeb(g, x + offsetX + width / 2, y + offsetY + 20, 156, aura);
								}
								g.DrawImage(image, x + offsetX, y + offsetY, srcX, srcY, width, height);
							}
							if (flip != 0)
							{
								g.SetFlipMode(0);
							}
						}
					}
				}
			}
		}

		public void DrawAirplane(Graphics g, int x, int y, int h, int coordType, AirplaneData data, int color, int pattern = 0, Character pilot = null, int propeller = 3, int scale = 100, bool shadow = true, int dir = 0, bool renderArms = false)
		{
			// One Airplane is cached per parameter set and initialised only once, then drawn by
			// the Airplane overload.
			FighterCache fighterCache = GetFighterCache(data, null, coordType, color, pattern, pilot, scale, shadow, dir, renderArms);
			if (fighterCache.Airplane == null)
			{
				fighterCache.Airplane = new Airplane();
				fighterCache.Airplane.Init(data, color);
			}
			DrawAirplane(g, x, y, h, coordType, fighterCache.Airplane, pattern, pilot, propeller, scale, shadow, dir, renderArms);
		}

		public void DrawAirplane(Graphics g, int x, int y, int h, int coordType, Airplane airplane, int pattern = 0, Character pilot = null, int propeller = 3, int scale = 100, bool shadow = true, int dir = 0, bool renderArms = false)
		{
			// The Fighter is cached and built once per parameter set, while position, height and
			// propeller frame are refreshed on every call.
			FighterCache fighterCache = GetFighterCache(null, airplane, coordType, airplane.color_, pattern, pilot, scale, shadow, dir, renderArms);
			if (fighterCache.Fighter == null)
			{
				fighterCache.Fighter = new Fighter();
				fighterCache.Fighter.Init(coordType, airplane, pattern, pilot, 0, 0, scale, shadow, dir);
				if (renderArms)
				{
					fighterCache.Fighter.SetShapeParts();
				}
			}
			Fighter fighter = fighterCache.Fighter;
			fighter.x_ = x;
			fighter.y_ = y;
			fighter.h_ = h;
			fighter.propeller_ = propeller;
			// Pattern 0 draws the group-1 layers at full ratio.
			if (pattern == 0)
			{
				fighter.tireDownRatio_ = 100;
			}
			// The fighter is pushed onto fighters_ only while layer 0 is cleared, rendered, sorted
			// and drawn, in that order. The finally block removes the last element even after an
			// exception, so it relies on this fighter still being last.
			fighters_.AddElement(fighter);
			try
			{
				ClearZSortObjects(0);
				fighter.Render(0, 0);
				Zsort(0);
				DrawZSortObjects(g, 0, false);
			}
			finally
			{
				fighters_.RemoveElementAt(fighters_.Size() - 1);
			}
		}

		public void DrawResident(Graphics g, int x, int y, int seb, int frame, Character chara)
		{
			// A layer of -1 draws every sprite row of the frame.
			DrawResident(g, x, y, seb, frame, chara, -1);
		}

		public void DrawResident(Graphics g, int x, int y, int seb, int frame, Character chara, int layer)
		{
			// The frame wraps by the Seb's frame count, for example 9 with 4 frames becomes 1.
			frame %= resResident_.seb[seb].GetMaxFrame();
			int[][] sprites = resResident_.seb[seb].GetSprites(frame);
			int first = 0;
			int last = sprites.Length - 1;
			if (layer != -1)
			{
				// GetLayerRange gives an inclusive first and last row index.
				int[] layerRange = GetLayerRange(layer);
				first = layerRange[0];
				last = layerRange[1];
			}
			for (int i = first; i <= last; i++)
			{
				int[] sprite = sprites[i];
				int imageId = sprite[1];
				if (imageId != -1)
				{
					// Id 200 marks a drink slot, drawn from resPub_ only when chara.drink_ is not
					// -1 and only for Seb 13 to 16. For example, drink 1 with Seb 15 draws resPub_
					// Seb 24, frame 2, at x+1, y+1.
					if (imageId == 200)
					{
						if (chara.drink_ != -1)
						{
							int drawX = x;
							int drawY = y;
							if (seb == 15)
							{
								resPub_.DrawSeb(g, drawX + 1, drawY + 1, 22 + chara.drink_ * 2, 2);
							}
							if (seb == 16)
							{
								resPub_.DrawSeb(g, drawX + 2, drawY + 1, 22 + chara.drink_ * 2, 3);
							}
							if (seb == 14)
							{
								resPub_.DrawSeb(g, drawX - 2, drawY + 1, 23 + chara.drink_ * 2, 2);
							}
							if (seb == 13)
							{
								resPub_.DrawSeb(g, drawX - 2, drawY, 23 + chara.drink_ * 2, 3);
							}
						}
					}
					else
					{
						// Every other row draws the character's talk_ image instead of the
						// sprite's own id, and ids outside resResident_.img are skipped.
						imageId = chara.talk_;
						int flip = sprite[8] + sprite[9] * 2;
						if (flip != 0)
						{
							g.SetFlipMode(flip);
						}
						if (g.CheckLocalMatrix())
						{
							// The matrix is pushed and popped even when the image is skipped,
							// which keeps the stack balanced.
							Matrix matrix = new Matrix();
							matrix.SetTranslate(sprite[6], sprite[7]);
							g.PushMatrix(matrix);
							if (0 <= imageId && imageId < resResident_.img.Length)
							{
								g.DrawImage(resResident_.img[imageId], x, y, sprite[2], sprite[3], sprite[4], sprite[5]);
							}
							g.PopMatrix();
						}
						else if (0 <= imageId && imageId < resResident_.img.Length)
						{
							g.DrawImage(resResident_.img[imageId], x + sprite[6], y + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
						}
						if (flip != 0)
						{
							g.SetFlipMode(0);
						}
					}
				}
			}
		}

		public static bool ColRect(int x, int y, int left, int top, int right, int bottom)
		{
			// The point must lie strictly inside, so a point on an edge does not count.
			return left < x && x < right && top < y && y < bottom;
		}

		public static bool ColRect(int left1, int top1, int right1, int bottom1, int left2, int top2, int right2, int bottom2)
		{
			// The bounds are inclusive, so rectangles that only touch count as overlapping, for
			// example (0,0,10,10) and (10,0,20,10).
			return right1 >= left2 && bottom1 >= top2 && left1 <= right2 && top1 <= bottom2;
		}

		/// <summary>
		/// Digits are copied from the right, with a comma before every third one, for example
		/// 1234567 gives "1,234,567" and -1000 gives "-1,000".
		/// </summary>
		public static string CommaSeparate(long value)
		{
			bool negative = value < 0L;
			if (negative)
			{
				value = -value;
			}
			string text = string.Empty + value;
			string result = string.Empty;
			int count = 0;
			int index = java.lang.StringEx.Length(text) - 1;
			while (index >= 0)
			{
				if (count > 0 && count % 3 == 0)
				{
					result = ',' + result;
				}
				result = java.lang.StringEx.CharAt(text, index) + result;
				index--;
				count++;
			}
			if (negative)
			{
				result = "-" + result;
			}
			return result;
		}

		public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
		{
			// Returns the shared getBRectSeb_tmp buffer, which the next call overwrites, so
			// callers that keep the result must copy it. Only the first two entries are shifted by
			// x and y.
			short[] boundingRect = seb.GetBoundingRect(frame);
			this.getBRectSeb_tmp[0] = x + boundingRect[0];
			this.getBRectSeb_tmp[1] = y + boundingRect[1];
			this.getBRectSeb_tmp[2] = boundingRect[2];
			this.getBRectSeb_tmp[3] = boundingRect[3];
			return this.getBRectSeb_tmp;
		}

		public void DrawVerticalScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			// The width is ignored, and the track is one pixel shorter than h, using Seb 45 and
			// type 0.
			DrawVerticalScrollSeb(g, x, y, h - 1, value, maximum, largeChange, 45, 0);
		}

		public void DrawVerticalScroll2(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			DrawVerticalScrollSeb(g, x, y, h - 2, value, maximum, largeChange, 45, 0);
		}

		public void DrawVerticalScrollSeb(Graphics g, int x, int y, int h, int value, int maximum, int largeChange, int seb, int type)
		{
			// Each type uses six frames from type*6. Frames +0 and +2 are drawn at the top and at
			// y+h, and frame +1 is tiled between them, with the last tile cut to the height that
			// remains.
			x++;
			// Raising maximum to at least largeChange-1 keeps the thumb from being larger than the
			// track.
			if (maximum < largeChange - 1)
			{
				maximum = largeChange - 1;
			}
			int baseFrame = type * 6;
			resCom_.DrawSeb(g, x, y, seb, baseFrame);
			resCom_.DrawSeb(g, x, y + h, seb, baseFrame + 2);
			int[] sprite = resCom_.seb[seb].GetSprite(baseFrame + 1, 0);
			for (int i = 0; i < h; i += sprite[5])
			{
				int partHeight = ClampMax(h - i, sprite[5]);
				if (partHeight > 0)
				{
					g.DrawImage(resCom_.img[sprite[1]], x + sprite[6], y + i + sprite[7], sprite[2], sprite[3], sprite[4], partHeight);
				}
			}
			if (maximum < 0)
			{
				maximum = 0;
			}
			// For example, with h 100, maximum 19, largeChange 5 and value 10, the thumb starts 50
			// pixels down and is 25 high. Frames +3 and +5 end it, and frame +4 fills it.
			int thumbY = y + value * h / (maximum + 1);
			int thumbHeight = largeChange * h / (maximum + 1);
			if (thumbY + thumbHeight > y + h)
			{
				thumbHeight = h - thumbY;
			}
			if (thumbHeight <= 0)
			{
				return;
			}
			resCom_.DrawSeb(g, x, thumbY, seb, baseFrame + 3);
			resCom_.DrawSeb(g, x, thumbY + thumbHeight, seb, baseFrame + 5);
			sprite = resCom_.seb[seb].GetSprite(baseFrame + 4, 0);
			for (int j = 0; j < thumbHeight; j += sprite[5])
			{
				int partHeight = ClampMax(thumbHeight - j, sprite[5]);
				if (partHeight > 0)
				{
					g.DrawImage(resCom_.img[sprite[1]], x + sprite[6], thumbY + j + sprite[7], sprite[2], sprite[3], sprite[4], partHeight);
				}
			}
		}

		public void DrawHorizontalScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			// The same proportions as the vertical bar are used, but drawn with flat fills: a
			// frame in one color, and a thumb in a lighter color with its four corner pixels in
			// the frame color.
			if (maximum < largeChange - 1)
			{
				maximum = largeChange - 1;
			}
			g.SetColor(Graphics.GetColorOfRGB(196, 27, 123));
			g.FillRect(x, y + 1, w - 2, 1f);
			g.FillRect(x, y, 1f, h);
			g.FillRect(x - 1 + w - 2, y, 1f, h);
			if (maximum < 0)
			{
				maximum = 0;
			}
			int thumbX = x + value * w / (maximum + 1);
			int thumbWidth = largeChange * w / (maximum + 1);
			if (thumbX + thumbWidth > x + w)
			{
				thumbWidth = w - thumbX;
			}
			if (thumbWidth <= 0)
			{
				return;
			}
			g.SetColor(Graphics.GetColorOfRGB(242, 30, 129));
			g.FillRect(thumbX, y, thumbWidth, h);
			g.SetColor(Graphics.GetColorOfRGB(196, 27, 123));
			g.FillRect(thumbX, y, 1f, 1f);
			g.FillRect(thumbX, y + h - 1, 1f, 1f);
			g.FillRect(thumbX + thumbWidth - 1, y, 1f, 1f);
			g.FillRect(thumbX + thumbWidth - 1, y + h - 1, 1f, 1f);
		}

		public void ClearPopupMessages()
		{
			popupMessages_.RemoveAllElements();
		}

		public void AddPopupMessage(int id, string msg)
		{
			// The short overloads default to key -1, start -1, length 44, wait 0, animated, and no
			// character or arg.
			AddPopupMessage(id, msg, -1, -1, 44, 0, true, -1, null);
		}

		public void AddPopupMessage(int id, string msg, int wait)
		{
			AddPopupMessage(id, msg, -1, -1, 44, wait, true, -1, null);
		}

		public void AddPopupMessage(int id, string msg, int start, int length)
		{
			AddPopupMessage(id, msg, -1, start, length, 0, true, -1, null);
		}

		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait)
		{
			AddPopupMessage(id, msg, key, start, length, wait, true, -1, null);
		}

		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation)
		{
			AddPopupMessage(id, msg, key, start, length, wait, isAnimation, -1, null);
		}

		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation, int character)
		{
			AddPopupMessage(id, msg, key, start, length, wait, isAnimation, character, null);
		}

		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation, int character, int[] arg)
		{
			// A message whose text already matches a queued entry is not added again; instead that
			// entry's counter is lowered to start if start is smaller.
			for (int i = 0; i < popupMessages_.Size(); i++)
			{
				object[] entry = (object[])popupMessages_.ElementAt(i);
				TextLayout textLayout = (TextLayout)entry[0];
				if (textLayout.GetText().Equals(msg))
				{
					int[] info = (int[])entry[1];
					if (info[0] > start)
					{
						info[0] = start;
					}
					return;
				}
			}
			TextLayout layout = new TextLayout();
			layout.SetColor(Graphics.GetColorOfRGB(12, 12, 11));
			layout.SetText(msg);
			layout.Flush();
			if (length == -1)
			{
				length = 44;
			}
			// info holds counter, frame id, length, key, wait, animation flag and character index,
			// in that order.
			popupMessages_.AddElement(new object[]
			{
				layout,
				new int[]
				{
					start,
					id,
					length,
					key,
					wait,
					isAnimation ? 1 : 0,
					character
				},
				arg
			});
		}

		public void RemovePopupMessages(int key)
		{
			// Walking backwards lets entries be removed without skipping the next one.
			for (int i = popupMessages_.Size() - 1; i >= 0; i--)
			{
				object[] entry = (object[])popupMessages_.ElementAt(i);
				int[] info = (int[])entry[1];
				if (info[3] == key)
				{
					popupMessages_.RemoveElementAt(i);
				}
			}
		}

		public void DrawPopupMessage(Graphics g, int bottom)
		{
			DrawPopupMessage(g, bottom, false, -1);
		}

		public void DrawPopupMessage(Graphics g, int bottom, bool fukidashi)
		{
			DrawPopupMessage(g, bottom, fukidashi, -1);
		}

		public void DrawPopupMessage(Graphics g, int bottom, int key)
		{
			DrawPopupMessage(g, bottom, false, key);
		}

		/// <summary>
		/// The first pass sums the visible heights to find the top of the stack. The second draws
		/// from the last entry down, so entry 0 ends nearest to bottom.
		/// </summary>
		public void DrawPopupMessage(Graphics g, int bottom, bool fukidashi, int key)
		{
			int[] heights = new int[popupMessages_.Size()];
			int top = bottom;
			for (int i = 0; i < popupMessages_.Size(); i++)
			{
				object[] entry = (object[])popupMessages_.ElementAt(i);
				int[] info = (int[])entry[1];
				// Entries still waiting are neither counted nor drawn.
				if (info[4] <= 0)
				{
					if (key == -1 || info[3] == key)
					{
						int counter = info[0];
						int duration = 16 + info[2];
						int fullHeight = 19;
						// Index 0 in the queue is 21 pixels high and all others 19, whatever the
						// key filter.
						if (i == 0)
						{
							fullHeight = 21;
						}
						int height;
						// Animated entries grow in eighths over counter 1 to 8 and shrink over the
						// last 8 steps of the 16+length duration. With length 44, counter 4 gives
						// 19*4/8 = 9 and counter 57 gives 19*4/8 = 9. A start of -1 gives a
						// negative height, so the entry stays hidden.
						if (info[5] == 1)
						{
							if (counter <= 8)
							{
								height = fullHeight * counter / 8;
							}
							else if (counter >= duration - 8 + 1)
							{
								height = fullHeight * (duration - counter + 1) / 8;
							}
							else
							{
								height = fullHeight;
							}
						}
						else
						{
							height = fullHeight;
						}
						heights[i] = height;
						if (height > 0)
						{
							top -= height;
						}
					}
				}
			}
			for (int j = popupMessages_.Size() - 1; j >= 0; j--)
			{
				object[] entry = (object[])popupMessages_.ElementAt(j);
				int[] info = (int[])entry[1];
				if (info[4] <= 0)
				{
					if (key == -1 || info[3] == key)
					{
						int frameId = info[1];
						TextLayout textLayout = (TextLayout)entry[0];
						if (heights[j] > 0)
						{
							resGame_.seb[75].DrawFrame(g, 0f, top, resGame_.img, frameId, -1);
							// Frame 9 moves the text right to 33 pixels. Frame 7 with a character
							// index also draws that character's resident sprite when its talk_ is
							// not -1.
							if (frameId == 9)
							{
								textLayout.Draw(g, 33f, top + 6);
							}
							else
							{
								textLayout.Draw(g, 8f, top + 6);
							}
							if (frameId == 7)
							{
								int charaIndex = info[6];
								if (charaIndex != -1)
								{
									Character character = characters_[charaIndex];
									if (character.talk_ != -1)
									{
										DrawResident(g, 227, top + 21, 1, 0, character);
									}
								}
							}
							top += heights[j];
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same growth steps as DrawPopupMessage but 20 for non-first entries, ignores
		/// keys, and returns the summed height as a positive number.
		/// </summary>
		public int GetPopupMessageHeight()
		{
			int[] heights = new int[popupMessages_.Size()];
			int total = 0;
			for (int i = 0; i < popupMessages_.Size(); i++)
			{
				object[] entry = (object[])popupMessages_.ElementAt(i);
				int[] info = (int[])entry[1];
				if (info[4] <= 0)
				{
					int counter = info[0];
					int duration = 16 + info[2];
					int fullHeight = 20;
					if (i == 0)
					{
						fullHeight = 21;
					}
					int height;
					if (info[5] == 1)
					{
						if (counter <= 8)
						{
							height = fullHeight * counter / 8;
						}
						else if (counter >= duration - 8 + 1)
						{
							height = fullHeight * (duration - counter + 1) / 8;
						}
						else
						{
							height = fullHeight;
						}
					}
					else
					{
						height = fullHeight;
					}
					heights[i] = height;
					if (height > 0)
					{
						total -= height;
					}
				}
			}
			return java.lang.JMath.Abs(total);
		}

		public void DrawPopupMessage(Graphics g, int id, string text, int bottom)
		{
			// Draws one fixed 21-pixel box above bottom without touching the queue.
			int top = bottom - 21;
			resGame_.seb[75].DrawFrame(g, 0f, top, resGame_.img, id, -1);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString2(text, 6f, top + 6);
		}

		public void UpdatePopupMessage()
		{
			UpdatePopupMessage(-1);
		}

		public void UpdatePopupMessage(int key)
		{
			for (int i = popupMessages_.Size() - 1; i >= 0; i--)
			{
				object[] entry = (object[])popupMessages_.ElementAt(i);
				int[] info = (int[])entry[1];
				if (key == -1 || key == info[3])
				{
					// The wait counts down on every call. Once it is spent, the counter moves on,
					// and the entry is removed after it passes 16+length. For example, start -1
					// with length 44 is removed on the 62nd advancing update.
					if (--info[4] <= 0)
					{
						int counter = info[0];
						info[0] = ++counter;
						int duration = 16 + info[2];
						if (counter > duration)
						{
							popupMessages_.RemoveElementAt(i);
						}
					}
				}
			}
		}

		public bool CheckPopupMessageAndScript(int key)
		{
			return GetPopupMessage(key) != null || GetPopupScript(key) != null;
		}

		public object[] GetPopupMessage(int key)
		{
			for (int i = popupMessages_.Size() - 1; i >= 0; i--)
			{
				object[] entry = (object[])popupMessages_.ElementAt(i);
				int[] info = (int[])entry[1];
				if (info[3] == key)
				{
					return entry;
				}
			}
			return null;
		}

		public object[] GetPopupScript(int key)
		{
			for (int i = popupScriptBuffer_.Size() - 1; i >= 0; i--)
			{
				object[] entry = (object[])popupScriptBuffer_.ElementAt(i);
				int[] info = (int[])entry[3];
				// Script buffer entries keep their key at index 2 of element 3.
				if (info[2] == key)
				{
					return entry;
				}
			}
			return null;
		}

		public FormBase ExecEvent(int id)
		{
			return ExecEvent(id, null, null);
		}

		public FormBase ExecEvent(int id, string args)
		{
			return ExecEvent(id, args, null);
		}

		public FormBase ExecEvent(int id, string args, int[] argi)
		{
			// An id out of range returns null. A null args defaults to the first saved string.
			if (id < 0 || eventData_.Length <= id)
			{
				return null;
			}
			if (args == null && save_ != null)
			{
				args = (string)save_.strs[0];
			}
			EventData eventData = eventData_[id];
			if (eventNum_ != null)
			{
				// Counts how often each event has run.
				eventNum_[id] = ClampMax(eventNum_[id] + 1, int.MaxValue);
			}
			if (bririlin.common.cfg.Config.PRINT)
			{
				if (eventData == null || eventData.execsScript_ == null || eventData.execsScript_.Length == 0)
				{
					Log.Info("ID[" + id + "] のイベントは存在しません", null);
				}
			}
			if (eventData == null)
			{
				return null;
			}
			return ExecuteScript(eventData.execsScript_, true, args, argi, 0);
		}

		public bool CheckAlreadyEvent(int id)
		{
			// This is true once the event has run at least once.
			return id >= 0 && eventData_.Length > id && eventNum_[id] > 0;
		}

		public void EndEvent(int id)
		{
			if (id < 0 || eventData_.Length <= id)
			{
				return;
			}
			// Marks the event as run once and drops its pending delayed parts.
			eventNum_[id] = 1;
			for (int i = delayEvents_.Size() - 1; i >= 0; i--)
			{
				DelayEvent delayEvent = (DelayEvent)delayEvents_.ElementAt(i);
				if (delayEvent.delayId_ != -1)
				{
					// delayId_ packs a group in the thousands and an event id below, for example
					// 42 is group 0, event 42, while 1042 is group 1 and is kept.
					int group = delayEvent.delayId_ / 1000;
					int eventId = delayEvent.delayId_ % 1000;
					if (group == 0 && eventId == id)
					{
						delayEvents_.RemoveElementAt(i);
					}
				}
			}
		}

		public bool CheckDelayEvent(int id)
		{
			if (id < 0 || eventData_.Length <= id)
			{
				return false;
			}
			for (int i = delayEvents_.Size() - 1; i >= 0; i--)
			{
				DelayEvent delayEvent = (DelayEvent)delayEvents_.ElementAt(i);
				if (delayEvent.delayId_ != -1)
				{
					int group = delayEvent.delayId_ / 1000;
					int eventId = delayEvent.delayId_ % 1000;
					if (group == 0 && eventId == id)
					{
						return true;
					}
				}
			}
			return false;
		}

		public void AddDelayScript(int[][] script, string args, int[] argi, int wait)
		{
			DelayEvent value = new DelayEvent(script, 0, wait, -1, (int)save_.ints[6], args, argi);
			delayEvents_.AddElement(value);
		}

		public FormBase ExecuteScript(int[][] script, bool popup, string args, int[] argi, int line)
		{
			if (script == null)
			{
				return null;
			}
			if (args == null)
			{
				args = (string)save_.strs[0];
			}
			// The arguments are stored in fields so that each command and any continuation share
			// them.
			scriptArgStrings_ = args;
			scriptArgInts_ = argi;
			FormBase result = null;
			DelayEvent value = null;
			for (int i = line; i < script.Length; i++)
			{
				int[] command = script[i];
				int opcode = command[0];
				// Opcode 6 queues the rest of the script to resume after command[1], with an
				// optional hour_, and then stops.
				if (opcode == 6)
				{
					value = new DelayEvent(script, i + 1, command[1], -1, (int)save_.ints[6], scriptArgStrings_, scriptArgInts_);
					if (2 < command.Length)
					{
						value.hour_ = command[2];
					}
					delayEvents_.AddElement(value);
					break;
				}
				result = ExecuteScript(command, popup, scriptArgStrings_, scriptArgInts_, script);
				// When a command opens a form and lines remain, a zero-wait continuation from the
				// next line is attached to a SubForm (id 6) or a RunwayForm, and the loop stops.
				// The result is that form, or the last command's result.
				if (result != null && i + 1 < script.Length)
				{
					DelayEvent delayEvent = new DelayEvent(script, i + 1, 0, -1, (int)save_.ints[6], scriptArgStrings_, scriptArgInts_);
					if (result.GetId() == 6)
					{
						((SubForm)result).delayEvent_ = delayEvent;
					}
					else if (result.GetId() == FormConst.FORMID_STAGE)
					{
						((RunwayForm)result).delayEvent_ = delayEvent;
					}
					break;
				}
			}
			return result;
		}

		public FormBase ExecuteScript(int[] scr, bool popup, string args, int[] argi)
		{
			// Runs one command with no enclosing script.
			return ExecuteScript(scr, popup, args, argi, null);
		}
	}
}
