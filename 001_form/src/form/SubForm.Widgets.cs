/*
 * Draws SubForm's on-screen widgets and spawns its effect records. These include bars, table
 * grids, check and text boxes, the reward and item-list windows, item boxes and icons, caption
 * fills, the talk window, and the off-screen buffer size for each form type. Most art comes from
 * apdat_'s resource sets. DrawGetWindow and DrawTalkWindow also read form state such as frame_,
 * loopCounter_, talkType_ and mode_. DrawGetItemWindow draws each list entry through
 * DrawGetItemBox. The two Add*Effect methods only append seven-int records to ary2_, whose first
 * value is the effect kind (1 for rope, 2 for container). DrawTalkWindow builds talkFighter_ once
 * and keeps reusing it.
 */
using System;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.ui;
using main;
using game;
using game.@field;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Draws resCom_ entry 212 in three pieces: sub-index 0 at x, sub-index 2 at x + width -
		/// 12, and sub-index 1 repeated over the middle. With width 100, the ends sit at x and x +
		/// 88 and the middle covers 76 pixels from x + 12. If width is 24 or less, only the two
		/// ends are drawn.
		/// </summary>
		public void DrawCommentBar(Graphics g, int x, int y, int width)
		{
			this.apdat_.resCom_.DrawSeb(g, (float)x, (float)y, 212, 0);
			this.apdat_.resCom_.DrawSeb(g, (float)(x + width - 12), (float)y, 212, 2);
			x += 12;
			width -= 24;
			if (width > 0)
			{
				this.apdat_.DrawSebRepeat(g, this.apdat_.resCom_, x, y, 212, 1, width);
			}
		}
		/// <summary>
		/// Walks the grid column by column and outlines each 18-pixel-high cell in one fixed
		/// colour. It then fills the inside only when that column's colour is not -1. Column i is
		/// pulled left by i pixels and row j up by j pixels, so neighbouring cells share a border
		/// line. Row 2 therefore starts at y + 34, not y + 36. widths and columnColors need at
		/// least column entries.
		/// </summary>
		private void DrawTable(Graphics g, int x, int y, int row, int column, int[] widths, int[] columnColors)
		{
			int rowH = 18;
			int colX = 0;
			for (int i = 0; i < column; i++)
			{
				for (int j = 0; j < row; j++)
				{
					g.SetColor(250, 220, 140);
					g.DrawRect2((float)(x + colX - i), (float)(y + j * rowH - j), (float)widths[i], (float)rowH);
					if (columnColors[i] != -1)
					{
						g.SetColor(columnColors[i]);
						g.FillRect((float)(x + colX + 1 - i), (float)(y + j * rowH + 1 - j), (float)(widths[i] - 2), (float)(rowH - 2));
					}
				}
				colX += widths[i];
			}
		}
		/// <summary>
		/// Draws a 12-pixel outlined box with a light 10-pixel interior and the label 14 pixels to
		/// the right. The check mark (resCom_ entry 90) is drawn only when check is set. The cursor
		/// (entry 2) is drawn 12 pixels to the left only when select is set.
		/// </summary>
		private void DrawCheckBox(Graphics g, int x, int y, string text, bool check, bool select)
		{
			g.SetColor(0, 0, 0);
			g.DrawRect2((float)x, (float)y, 12f, 12f);
			g.SetColor(250, 250, 250);
			g.FillRect((float)(x + 1), (float)(y + 1), 10f, 10f);
			g.SetColor(30, 30, 30);
			g.DrawString(text, (float)(x + 14), (float)y);
			if (check)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)(x + 1), (float)y, 90, 0);
			}
			if (select)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)(x - 12), (float)(y + 6), 2, 0);
			}
		}
		/// <summary>
		/// The outline sits one pixel outside a 12-pixel-high fill. Selection switches both the
		/// fill and the text colour to AppData's select colours. The text is placed at the box's
		/// horizontal midpoint with anchor 2.
		/// </summary>
		private void DrawTextBox(Graphics g, int x, int y, int width, string text, bool select)
		{
			g.SetColor(0, 0, 0);
			g.DrawRect2((float)(x - 1), (float)(y - 1), (float)(width + 2), 14f);
			if (select)
			{
				g.SetColor(AppData.COLOR_SELECT_BG);
			}
			else
			{
				g.SetColor(250, 250, 250);
			}
			g.FillRect((float)x, (float)y, (float)width, 12f);
			if (select)
			{
				g.SetColor(AppData.COLOR_SELECT_TEXT);
			}
			else
			{
				g.SetColor(30, 30, 30);
			}
			g.DrawString(text, (float)(x + width / 2), (float)y, 2);
			if (select)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)(x - 12), (float)(y + 6), 2, 0);
			}
		}
		/// <summary>
		/// Optionally shades the screen, then draws the window through DrawWindow and places
		/// everything else relative to the int[] it returns. The icon, title and text use result[9]
		/// as their x base and result[6] as their y base. result[1] and result[2] place the push
		/// marker. The same array is returned so callers can lay out more content against it.
		/// </summary>
		public int[] DrawGetWindow(Graphics g, string caption, string title, string text, bool push)
		{
			// Shading depends on the saved setting at ints index 8 being exactly 1.
			bool shade = (int)this.apdat_.save_.ints[8] == 1;
			if (shade)
			{
				g.SetRenderMode(1, 48, 207);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				int originX = g.GetOriginX();
				int originY = g.GetOriginY();
				// The origin is moved to 0,0 so the shade rectangle is placed in screen
				// coordinates rather than the current translation. The saved origin is then
				// restored.
				g.SetOrigin(0f, 0f);
				// When the game form is on top, only its game view rectangle is darkened.
				// Otherwise the whole view is darkened.
				if (this.formMan_.GetTopForm() == this.apdat_.frmGame_)
				{
					g.FillRect((float)GameForm.VIEW_X, (float)GameForm.VIEW_Y, (float)this.apdat_.frmGame_.GetGameWidth(), (float)this.apdat_.frmGame_.GetGameHeight());
				}
				else
				{
					g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
				}
				g.SetOrigin((float)originX, (float)originY);
				// The render mode is reset before the window is drawn, so the window does not use
				// the shading mode.
				g.SetRenderMode(0, 255, 0);
			}
			int option = 4;
			int[] result = this.DrawWindow(g, 214, 118, system.KairoText.LT(caption), 6, 4, 7, option);
			ResourceManager resource = system.form.FriendForm.resFriend_;
			resource.seb[5].DrawFrame(g, (float)(result[9] + 4), (float)(result[6] + 6), resource.img, 0, -1);
			if (title != null)
			{
				this.apdat_.resCom_.seb[215].DrawFrame(g, (float)(result[9] + 94), (float)(result[6] + 13), this.apdat_.resCom_.img, 0, -1);
				g.SetColor(0, 128, 255);
				g.DrawString(system.KairoText.LT(title), (float)(result[9] + 120), (float)(result[6] + 19), 1);
			}
			if (text != null)
			{
				int textY = result[6] + 41;
				// The clip height follows frame_, so the text block grows as the frame counter
				// rises. It is cut off at the bottom of the view. With textY 100, a 240-high view
				// and frame_ 200, the clip is 140 pixels high.
				int textH = this.frame_;
				if (textH > this.view_.GetGameHeight() - textY)
				{
					textH = this.view_.GetGameHeight() - textY;
				}
				g.SetClip(0f, (float)textY, (float)this.view_.GetGameWidth(), (float)textH);
				TextLayout.Draw(g, system.KairoText.LT(text), (float)(result[9] + 88), (float)textY, 120f, 30f, Graphics.GetColorOfRGB(0, 0, 0), 4, 2);
				g.ClearClip();
			}
			if (push)
			{
				// The marker is advanced one step with Frame() before each draw, so it animates
				// only while push stays set.
				this.apdat_.resCom_.seb[42].Frame();
				this.apdat_.resCom_.seb[42].Draw(g, (float)(result[1] - 17), (float)(result[2] - 14), this.apdat_.resCom_.img, -1);
			}
			return result;
		}
		/// <summary>
		/// The panel width eases from 40 to 200 over the first 5 frames. The height fits the list:
		/// 22 + 25 + 10 + 36 * (n - 1) + 33, so three entries give 162. The panel is centred in the
		/// bx, by, bw, bh rectangle. Header, rows and button appear only from frame 5 on. When
		/// lottery is set, each list element is an object[] whose element 0 is the DataPack.
		/// Otherwise each element is the DataPack itself.
		/// </summary>
		public void DrawGetItemWindow(Graphics g, int bx, int by, int bw, int bh, int frame, java.util.Vector list, bool lottery)
		{
			int openFrames = 5;
			int boxH = 33;
			int rowStep = boxH + 3;
			int headerH = 22;
			int gap = 25;
			int width = Graph.Easing(40, 200, openFrames, frame, 80);
			int height = headerH + gap + 10 + rowStep * (list.Size() - 1) + boxH;
			int x = bx + bw / 2 - width / 2;
			int y = by + bh / 2 - height / 2;
			g.SetRenderMode(1, 200, 55);
			g.SetColor(101, 118, 63);
			g.DrawRect2((float)(x - 1), (float)(y - 1), (float)(width + 2), (float)(height + 2));
			g.DrawRect2((float)x, (float)y, (float)width, (float)height);
			g.SetColor(125, 164, 39);
			g.FillRect((float)x, (float)y, (float)width, (float)height);
			g.SetRenderMode();
			if (frame >= openFrames)
			{
				int rowY = y + 7;
				this.apdat_.resGame_.DrawSeb(g, (float)(x + width / 2), (float)(y + headerH / 2), 88, 0);
				// Only entry 90 is drawn under the half-scale matrix. The push/pop pair keeps the
				// scale from affecting later drawing.
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
				this.apdat_.resGame_.DrawSeb(g, (float)(x + width / 2), (float)(y + headerH / 2), 90, 0);
				g.PopMatrix();
				rowY = y + 5 + headerH;
				for (int i = 0; i < list.Size(); i++)
				{
					DataPack data = null;
					if (lottery)
					{
						object[] entry = (object[])list.ElementAt(i);
						data = (DataPack)entry[0];
					}
					else
					{
						data = (DataPack)list.ElementAt(i);
					}
					// Rows are always drawn with lottery true and anchor 2, so DrawGetItemBox
					// never adds the count suffix here.
					this.DrawGetItemBox(g, x + width / 2, rowY, data, true, 2);
					rowY += rowStep;
				}
				// switch1_ is set just before it is tested, so the button is drawn whenever the
				// contents are.
				this.switch1_ = true;
				if (this.switch1_)
				{
					int buttonX = 120;
					int buttonY = y + height - 14;
					// The pressed state is read before drawing so the button can be tinted. Touch
					// id 3 is then registered as a 60 by 20 area around the button's coordinates.
					// The button x is fixed at 120 rather than taken from the panel.
					bool pressed = this.view_.CheckTouch(3);
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
					if (pressed)
					{
						g.PushBlendMode(1, 255, 255, 255, 96);
					}
					this.apdat_.resGame_.DrawSeb(g, (float)buttonX, (float)buttonY, 89, 0);
					if (pressed)
					{
						g.PopBlendMode();
					}
					g.PopMatrix();
					global::surface.GameView.AddTouch(g, 3, buttonX - 30, buttonY - 10, 60, 20);
				}
			}
		}
		/// <summary>
		/// The box size comes from the bounding rect of resGame_ entry 36, and x, y are resolved
		/// through the anchor before anything is drawn. Items (type_ 10) and parts (type_ 0) get an
		/// icon, a rarity badge and a new badge. Only parts get quality marks. Any other type_
		/// draws only the background and the name.
		/// </summary>
		public void DrawGetItemBox(Graphics g, int x, int y, DataPack data, bool lottery, int anchor = 0)
		{
			int boxH = 33;
			int iconW = 44;
			int[] boundingRect = this.apdat_.resGame_.seb[36].GetBoundingRect();
			int spriteW = boundingRect[2];
			int spriteH = boundingRect[3];
			int[] anchorPosition = Graphics.GetAnchorPosition(x, y, spriteW, spriteH, anchor);
			x = anchorPosition[0];
			y = anchorPosition[1];
			this.apdat_.resGame_.DrawSeb(g, (float)x, (float)y, 36, 0);
			int iconY = y + boxH / 2 - 1;
			int rarity = 0;
			if (data.type_ == 10)
			{
				rarity = data.GetItem().GetData().rare_;
			}
			else if (data.type_ == 0)
			{
				rarity = data.GetParts().GetData().rare_;
			}
			int nameX = x + iconW + 5;
			int nameY = y + boxH / 2 - 6;
			g.SetRenderMode(1, 64, 255);
			this.apdat_.resGame_.DrawSeb(g, (float)(x + iconW), (float)(nameY - 2), 32, 0);
			g.SetRenderMode();
			int quality = 0;
			bool isNew = false;
			g.SetColor(0, 0, 0);
			if (data.type_ == 10)
			{
				Item item = data.GetItem();
				this.apdat_.resGame_.DrawSeb(g, (float)x, (float)(y - 1), 35, 0);
				quality = item.GetQuality();
				// Icons with a quality value are drawn 6 pixels higher than plain ones (7 for
				// parts), which leaves room for the marks below.
				if (quality == 0)
				{
					this.apdat_.DrawIcon(g, x + iconW / 2 - 7, iconY - 4, item, false, true);
				}
				else
				{
					this.apdat_.DrawIcon(g, x + iconW / 2 - 7, iconY - 10, item, false, true);
				}
				isNew = item.GetData().new_;
			}
			else if (data.type_ == 0)
			{
				Parts parts = data.GetParts();
				this.apdat_.resGame_.DrawSeb(g, (float)x, (float)y, 35, 1);
				quality = parts.quality_;
				if (quality == 0)
				{
					this.apdat_.DrawIcon(g, x + iconW / 2 - 8, iconY - 5, parts, true, true, true, true, null);
				}
				else
				{
					this.apdat_.DrawIcon(g, x + iconW / 2 - 8, iconY - 12, parts, true, true, true, true, null);
				}
				isNew = parts.GetData().new_;
			}
			// A new badge pushes the name 35 pixels to the right and hides the entry-33 mark at
			// the right end of the box.
			if (isNew)
			{
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
				this.apdat_.resGame_.DrawSeb(g, (float)(x + iconW + 3), (float)(nameY + 1), 87, 0);
				g.PopMatrix();
				nameX += 35;
			}
			if (data.type_ == 0)
			{
				int markX = x + iconW / 2 - 1;
				int markY = y + boxH - 10;
				g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0f, 0f));
				// The backing strip (entry 148) appears only when there is at least one quality
				// mark.
				if (quality > 0)
				{
					this.apdat_.resCom_.DrawSebAnchor(g, (float)markX, (float)(markY - 2), 148, 0, 2, 0);
				}
				for (int j = 0; j < quality; j++)
				{
					int markStep = 7;
					// The quality marks are centred on markX with 7 pixels between them. Three
					// marks land at -7, 0 and +7.
					int mx = markX - (quality - 1) * markStep / 2 + j * markStep;
					this.apdat_.resCom_.DrawSebAnchor(g, (float)mx, (float)markY, 73, 0, 2, 0);
				}
				g.PopMatrix();
			}
			string name = data.GetName();
			if (!lottery && data.type_ == 10)
			{
				Item item = data.GetItem();
				// A count is appended only when opt_[0] is above 1. An item with opt_[0] of 1
				// shows just its name.
				if (data.opt_[0] > 1)
				{
					name = name + " " + item.GetData().GetNumText((int)data.opt_[0]);
				}
			}
			g.SetColor(0, 0, 0);
			Util.DrawStringShadow(g, name, nameX, nameY, Graphics.GetColorOfRGB(255, 255, 255));
			if (!isNew)
			{
				this.apdat_.resGame_.DrawSebAnchor(g, (float)(x + spriteW - 5), (float)nameY, 33, 0, 4, 0);
			}
			// Rarities 1 and 2 move the badge down one pixel. Rarity 3 and above stay at y - 5.
			// The badge sub-index is rarity - 1, so rarity 1 uses sub-index 0.
			if (rarity > 0)
			{
				int rarityY = y - 5;
				if (rarity == 1)
				{
					rarityY++;
				}
				if (rarity == 2)
				{
					rarityY++;
				}
				g.PushMatrix(Matrix.Scale(0.34f, 0.34f, 0f, 0f));
				this.apdat_.resGame_.DrawSebAnchor(g, (float)(x + iconW + 5), (float)rarityY, 31, rarity - 1, 1, 0);
				g.PopMatrix();
			}
		}
		/// <summary>
		/// The icon size is 14 for items and 16 for every other type. When CheckLocalMatrix is
		/// true, the anchor offset is applied as a translation matrix and drawing happens at the
		/// caller's x, y. Otherwise the anchored coordinates are used directly. The pop depends on
		/// the same test as the push, so the drawing between them must not change its answer. Types
		/// other than 10, 0 and 2 draw nothing.
		/// </summary>
		private void DrawIcon(Graphics g, DataPack data, int x, int y, int anchor = 0, bool level = true, bool quality = true)
		{
			int size = 14;
			if (data.type_ != 10)
			{
				size = 16;
			}
			int[] anchorPosition = Graphics.GetAnchorPosition(x, y, size, size, anchor);
			if (g.CheckLocalMatrix())
			{
				g.PushMatrix(Matrix.Translate((float)(anchorPosition[0] - x), (float)(anchorPosition[1] - y)));
				anchorPosition[0] = x;
				anchorPosition[1] = y;
			}
			if (data.type_ == 10)
			{
				Item item = data.GetItem();
				this.apdat_.DrawIcon(g, anchorPosition[0], anchorPosition[1], item, false, quality);
			}
			else if (data.type_ == 0)
			{
				Parts parts = data.GetParts();
				this.apdat_.DrawIcon(g, anchorPosition[0], anchorPosition[1], parts, false, level, quality, true, null);
			}
			else if (data.type_ == 2)
			{
				Airplane plane = data.GetPlane();
				this.apdat_.DrawIcon(g, anchorPosition[0], anchorPosition[1], plane, true, level, quality, 16, 16);
			}
			if (g.CheckLocalMatrix())
			{
				g.PopMatrix();
			}
		}
		/// <summary>
		/// Steps down the rope in 20-pixel bands, rolling once per band for a spark at a random
		/// depth inside that band. The loop stops before the last band, so heights up to 20 add
		/// nothing. A height of 50 covers the bands starting at 0 and 20.
		/// </summary>
		public void AddShineRopeEffect(int x, int y, int height, bool large)
		{
			int band = 20;
			int offset = 0;
			while (offset < height - band)
			{
				int dy = offset + Util.Random(band);
				if (Util.Random(4) == 0)
				{
					int sparkX = x;
					if (Util.Random(2) == 0)
					{
						sparkX -= 1 + Util.Random(3);
					}
					else
					{
						sparkX += 1 - Util.Random(3);
					}
					int sparkY = y + dy;
					bool tooClose = false;
					for (int i = 0; i < this.ary2_.Size(); i++)
					{
						int[] spark = (int[])this.ary2_.ElementAt(i);
						if (spark[0] == 1)
						{
							// Horizontal distance is halved before the squared sum is compared
							// with 64, so sparks may sit closer side by side than vertically. dx
							// 8, dy 0 gives 32 and is rejected. dx 12 gives 72 and is kept.
							int distance = (sparkX - spark[2]) * (sparkX - spark[2]) / 2 + (sparkY - spark[3]) * (sparkY - spark[3]);
							if (distance < 64)
							{
								tooClose = true;
								break;
							}
						}
					}
					if (!tooClose)
					{
						// Record layout: kind 1, a zeroed counter, then the spark's x and y, then
						// three zeroed slots.
						this.ary2_.AddElement(new int[]
						{
							1,
							0,
							sparkX,
							sparkY,
							0,
							0,
							0
						});
					}
				}
				offset += band;
			}
		}
		/// <summary>
		/// Rolls separately for each of the two sprites that resLottery_ entry 2 gives for this
		/// frame. sprite[4] is used as the horizontal span, sprite[5] as the vertical span, and
		/// sprite[6] and sprite[7] as offsets. open runs on a 0–100 scale. Sprite 0 slides in from
		/// -sprite[4] and sprite 1 from 0, both easing toward sprite[6].
		/// </summary>
		public void AddShineContainerEffect(int x, int y, int frame, int open)
		{
			int[][] sprites = this.apdat_.resLottery_.seb[2].GetSprites(frame);
			for (int i = 0; i < 2; i++)
			{
				if (Util.Random(10) == 0)
				{
					int spriteId = 3 + i;
					int[] sprite = sprites[i];
					float startX = (float)sprite[6];
					if (spriteId == 3)
					{
						startX = Graph.Easing(-sprite[4], sprite[6], 100, open, 0);
					}
					else if (spriteId == 4)
					{
						startX = Graph.Easing(0, sprite[6], 100, open, 0);
					}
					int sx = (int)startX;
					int spriteH = sprite[5];
					int sy = 5 + Util.Random(spriteH - 15);
					// At or below sprites[1][7], the spark is kept to two thirds of the span: the
					// right part for sprite 0 and the left part for sprite 1. With a span of 30,
					// sprite 0 adds 10 plus a roll below 20.
					if (sprites[1][7] <= sy)
					{
						if (i == 0)
						{
							sx += sprite[4] / 3 + Util.Random(sprite[4] - sprite[4] / 3);
						}
						else
						{
							sx += Util.Random(sprite[4] - sprite[4] / 3);
						}
					}
					else if (i == 0)
					{
						sx += Util.Random(sprite[4]);
					}
					else
					{
						sx += Util.Random(sprite[4]);
					}
					// Kind-2 records use the same seven-int layout as the rope sparks, offset by x
					// and y.
					this.ary2_.AddElement(new int[]
					{
						2,
						0,
						x + sx,
						y + sprite[7] + sy,
						0,
						0,
						0
					});
				}
			}
		}
		/// <summary>
		/// Returns a shared static array that is overwritten on every call. Callers must read x, y,
		/// w, h before calling again.
		/// </summary>
		public int[] FillCaption(Graphics g, int x, int y, int w, int h, int color)
		{
			g.SetColor(color);
			g.FillRect((float)x, (float)y, (float)w, (float)h);
			SubForm.FillCaption_result[0] = x;
			SubForm.FillCaption_result[1] = y;
			SubForm.FillCaption_result[2] = w;
			SubForm.FillCaption_result[3] = h;
			return SubForm.FillCaption_result;
		}
		/// <summary>
		/// Draws three nested one-pixel outlines in colour1 to colour3, then fills the rest inset
		/// by 3 with colour4. A width of 20 gives outlines drawn at widths 19, 17 and 15 and a fill
		/// 14 wide. Like FillCaption, it returns a shared static array.
		/// </summary>
		public int[] FillCaption4(Graphics g, int x, int y, int w, int h, int color1, int color2, int color3, int color4)
		{
			g.SetColor(color1);
			g.DrawRect((float)x, (float)y, (float)(w - 1), (float)(h - 1));
			g.SetColor(color2);
			g.DrawRect((float)(x + 1), (float)(y + 1), (float)(w - 3), (float)(h - 3));
			g.SetColor(color3);
			g.DrawRect((float)(x + 2), (float)(y + 2), (float)(w - 5), (float)(h - 5));
			g.SetColor(color4);
			g.FillRect((float)(x + 3), (float)(y + 3), (float)(w - 6), (float)(h - 6));
			SubForm.FillCaption4_result[0] = x;
			SubForm.FillCaption4_result[1] = y;
			SubForm.FillCaption4_result[2] = w;
			SubForm.FillCaption4_result[3] = h;
			return SubForm.FillCaption4_result;
		}
		/// <summary>
		/// When no character is passed in, the speaker comes from humanCharaIndex_. Values of 10000
		/// and above index creatureData_ after subtracting 10000. Other values index characters_
		/// only when they are not -1 and are within range. talkType_ then picks the name and the
		/// portrait.
		/// </summary>
		private void DrawTalkWindow(Graphics g, data.Character chara = null)
		{
			data.CreatureData creatureData = null;
			if (chara == null)
			{
				if (this.humanCharaIndex_ >= 10000)
				{
					creatureData = this.apdat_.creatureData_[this.humanCharaIndex_ - 10000];
				}
				else if (this.humanCharaIndex_ != -1 && this.humanCharaIndex_ < this.apdat_.characters_.Length)
				{
					chara = this.apdat_.characters_[this.humanCharaIndex_];
				}
			}
			LobbyPlayer opponent = null;
			// For talk type 4, the opponent is the lobbyCoop_ of the first open form with id 6
			// that has one. If no such form exists, challengeCoop_ is used instead.
			if (this.talkType_ == 4)
			{
				int formCount = this.formMan_.GetFormsNum();
				for (int i = 0; i < formCount; i++)
				{
					bririlin.unity.form.FormBase form = this.formMan_.GetForm(i);
					if (form.GetId() == 6)
					{
						SubForm subForm = (SubForm)form;
						if (subForm.lobbyCoop_ != null)
						{
							opponent = subForm.lobbyCoop_;
							break;
						}
					}
				}
				if (opponent == null)
				{
					opponent = this.apdat_.challengeCoop_;
				}
			}
			this.apdat_.DrawWindow(g, 204, 132, 0, SubForm.LT("会話ウィンドウ"));
			int x = 26;
			int y = 81;
			int width = 213;
			int height = 158;
			this.apdat_.DrawTalkBox(g, x, y, width, height);
			int shift = 0;
			this.apdat_.resCom_.seb[6].Draw(g, (float)(162 + shift), 158f, this.apdat_.resCom_.img, -1);
			this.textLay_.Draw(g, 35f, 90f);
			// The continue marker appears only after the text layout has finished and only in
			// mode_ 0.
			if (this.textLay_.IsEnd() && this.mode_ == 0)
			{
				this.apdat_.resCom_.seb[42].Draw(g, 201f, 151f, this.apdat_.resCom_.img, -1);
			}
			int nameX = 104 + shift / 2;
			string name = string.Empty;
			// The name is chosen by priority: talk types 1, 4 and 5 have their own sources, then
			// the creature name, then the character name. When no rule matches, the name stays
			// empty.
			if (this.talkType_ == 1)
			{
				nameX -= 30;
				name = SubForm.LT("お手伝い希望者");
			}
			else if (this.talkType_ == 4)
			{
				if (opponent != null)
				{
					name = opponent.teamName_;
				}
			}
			else if (this.talkType_ == 5)
			{
				if (this.apdat_.battleArenaTeam_ != null)
				{
					name = this.apdat_.battleArenaTeam_.teamName_;
				}
				else if (this.apdat_.challengeContact_ != null)
				{
					name = this.apdat_.challengeContact_.teamName_[0];
				}
			}
			else if (creatureData != null)
			{
				name = creatureData.name_;
			}
			else if (chara != null)
			{
				name = chara.name_;
			}
			if (nameX < 30)
			{
				nameX = 30;
			}
			g.SetColor(Graphics.GetColorOfRGB(7, 7, 7));
			if (name != null)
			{
				g.DrawString(name, (float)nameX, 166f, 2);
			}
			int pose = 3;
			int loop = this.loopCounter_;
			if (this.talkType_ == 0 || this.talkType_ == 3 || this.talkType_ == 5)
			{
				if (this.talkType_ == 5)
				{
					if (this.apdat_.battleArenaTeam_ != null)
					{
						this.fighter_ = this.apdat_.frmBattle_.groups_[1].GetLeader().fighter_;
					}
					else if (this.apdat_.challengeContact_ != null)
					{
						this.fighter_ = this.apdat_.challengeContact_.unit_.fighter_;
					}
				}
				if (this.fighter_ != null)
				{
					if (this.fighter_.escort_ && chara.talk_ != -1)
					{
						// loop / 11 % 2 alternates between 0 and 1 every 11 frames, giving a
						// two-frame idle bob.
						this.apdat_.DrawResident(g, 186, 179, 0, loop / 11 % 2, chara);
					}
					else if (this.fighter_.state_ == 2 || this.fighter_.state_ == 3)
					{
						this.apdat_.DrawHuman(g, 186, 182 + loop / 11 % 2, 4, 1, chara.id_, 0, 0, -1);
					}
					else
					{
						int dir = 0;
						if (this.talkType_ == 5)
						{
							dir = 1;
						}
						// The airplane is clipped to the band from y 150 to 186 so it does not
						// draw past the talk box.
						g.ClipRect(0f, 150f, 240f, 36f, true);
						this.apdat_.DrawAirplane(g, 186, 182, 17 + loop / 11 % 2, 5, this.fighter_.airplane_, 1, this.fighter_.pilot_, this.loopCounter_ % 3, 67, false, dir, false);
						g.PopClip();
					}
				}
				else
				{
					if (chara.talk_ == -1)
					{
						this.apdat_.DrawHuman(g, 186, 179, pose, loop / 11 % 2, chara.id_, 0, 0, -1);
					}
					else
					{
						this.apdat_.DrawResident(g, 186, 179, 0, loop / 11 % 2, chara);
					}
					if (this.talkType_ == 3)
					{
						this.apdat_.DrawResident(g, 206, 179, 0, loop / 11 % 2, this.apdat_.characters_[21]);
					}
				}
			}
			else if (this.talkType_ == 2)
			{
				int clipX = 172;
				int clipY = 145;
				int clipW = 222 - clipX;
				int clipH = 186 - clipY;
				// The creature fighter is built once and kept in talkFighter_. It is placed at
				// 186,179 and then pushed right or down so its render rect starts inside the clip
				// box from 172,145 to 222,186. Creature 30 is moved a further 40 left and 5 up.
				if (this.talkFighter_ == null && creatureData != null)
				{
					this.talkFighter_ = new Fighter();
					this.talkFighter_.Init(2, creatureData, 1, 100, false, 1);
					Fighter fighter = this.talkFighter_;
					int[] renderRect = fighter.GetRenderRect();
					fighter.x_ = 186f;
					fighter.y_ = 179f;
					fighter.h_ = 0f;
					if (fighter.GetArea() != 1)
					{
						fighter.y_ -= (float)(renderRect[1] + renderRect[2]);
					}
					if (fighter.x_ + (float)renderRect[0] < (float)clipX)
					{
						fighter.x_ = (float)(clipX - renderRect[0]);
					}
					if (fighter.y_ + (float)renderRect[1] < (float)clipY)
					{
						fighter.y_ = (float)(clipY - renderRect[1]);
					}
					if (fighter != null && fighter.creature_ != null && fighter.creature_.id_ == 30)
					{
						fighter.x_ -= 40f;
						fighter.y_ -= 5f;
					}
				}
				Fighter fighter2 = this.talkFighter_;
				if (fighter2 != null)
				{
					// The fighter is appended to apdat_.fighters_ only while it updates, renders
					// and is z-sorted. The finally block removes the last entry so the shared list
					// returns to its earlier length even if drawing throws.
					this.apdat_.fighters_.AddElement(fighter2);
					try
					{
						fighter2.Update();
						this.apdat_.ClearZSortObjects(0);
						fighter2.Render(0, 0);
						this.apdat_.Zsort(0);
						g.SetClip(0f, 0f, (float)(clipX + clipW), (float)(clipY + clipH));
						this.apdat_.DrawZSortObjects(g, 0, false);
						g.ClearClip();
					}
					finally
					{
						this.apdat_.fighters_.RemoveElementAt(this.apdat_.fighters_.Size() - 1);
					}
				}
			}
			else if (this.talkType_ == 1)
			{
				// The row shifts left as the party grows. Five members give 180 - 4 - 2 * 16 =
				// 144. Members are drawn from the end of consortList_ backwards, 16 pixels apart,
				// and empty slots are skipped without leaving a gap.
				int memberCount = 0;
				for (int j = 0; j < this.apdat_.consortList_.Length; j++)
				{
					if (this.apdat_.consortList_[j] != null)
					{
						memberCount++;
					}
				}
				int rowX = shift + 180;
				if (memberCount > 2)
				{
					rowX -= 4;
				}
				if (memberCount > 3)
				{
					rowX -= (memberCount - 3) * 16;
				}
				int drawn = 0;
				for (int k = 0; k < this.apdat_.consortList_.Length; k++)
				{
					chara = this.apdat_.consortList_[this.apdat_.consortList_.Length - 1 - k];
					if (chara != null)
					{
						this.apdat_.DrawHuman(g, rowX + drawn * 16, 182, 3, this.apdat_.GetBodyFrame(3, this.loopCounter_), chara, 0, 0, -1);
						drawn++;
					}
				}
			}
			else if (this.talkType_ == 4 && opponent != null)
			{
				// Opponent members are spaced by their slot index, so empty slots leave a 16-pixel
				// gap.
				int rowX = shift + 180;
				for (int l = 0; l < opponent.members_.Length; l++)
				{
					chara = opponent.members_[l];
					if (chara != null)
					{
						this.apdat_.DrawHuman(g, rowX + l * 16, 182, 3, this.apdat_.GetBodyFrame(3, this.loopCounter_), chara, 0, 0, -1);
					}
				}
			}
		}
		/// <summary>
		/// Chooses the off-screen buffer size from type_. The format and filter are the same in
		/// every case. Stage-type buffers are sized in 7 by 6 cells plus a 40-pixel margin each
		/// way. Ordinary stages use a 34-pixel-high area, challenge areas an 88-pixel one.
		/// </summary>
		private void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			if (this.type_ == TYPE_STAGE_SELECT || this.type_ == TYPE_BELL_STAGE || this.type_ == TYPE_CHALLENGE_AREA)
			{
				data.StageData stageData = this.apdat_.stageData_[this.list1_[this.page_]];
				int cellW = 7;
				int cellH = 6;
				int areaW = 183;
				int areaH = ((this.type_ == TYPE_CHALLENGE_AREA) ? 14 : 5) * cellH + 4;
				int offsetX = -cellW / 2 + 2;
				int offsetY = -cellH + 3;
				int[][] map = this.clist1_[this.page_];
				bool scaled = false;
				int scale = 100;
				if (stageData.IsChallenge())
				{
					// mapW and mapH are the map's pixel size including the base offsets. A 20-row
					// map gives 20 * 6 - 3 = 117, so an 88-high area gives 88 * 100 / 117 = 75 as
					// the height fit.
					int mapH = map.Length * cellH + offsetY;
					int mapW = map[0].Length * cellW + offsetX;
					// scale is the percent that fits the whole challenge map into the area. Any
					// scale of 95 or more snaps back to 100. Once it is scaled down, the offsets
					// are reset to 0.
					scale = AppData.ClampMax(areaH * 100 / mapH, scale);
					scale = AppData.ClampMax(areaW * 100 / mapW, scale);
					if (scale >= 95)
					{
						scale = 100;
					}
					scaled = (scale < 100);
					// When not scaled, these centre the map in the area with the base offsets.
					// When scaled, both offsets are then reset to 0.
					offsetX = areaW / 2 - map[0].Length * cellW * scale / 100 / 2 + offsetX * scale / 100;
					offsetY = areaH / 2 - map.Length * cellH * scale / 100 / 2 + offsetY * scale / 100;
					if (scaled)
					{
						offsetX = (offsetY = 0);
					}
				}
				// (a + cell - 1) / cell rounds up to whole cells. With scale 100, offsetX = -1 and
				// cell 7, that is (184 + 6) / 7 = 27 columns.
				int cols = AppData.ClampMax(((areaW - offsetX) * 100 / scale + cellW - 1) / cellW, map[0].Length);
				// With scale 100, an ordinary stage gives (34 + 3 + 6 - 1) / 6 = 7 rows, so a
				// 7-row buffer is 7 * 6 + 40 = 82 high.
				int rows = AppData.ClampMax(((areaH - offsetY) * 100 / scale + cellH - 1) / cellH, map.Length);
				int bufferCols = AppData.ClampMin(((areaW - offsetX) * 100 / scale + cellW - 1) / cellW, cols);
				int bufferRows = AppData.ClampMin(((areaH - offsetY) * 100 / scale + cellH - 1) / cellH, rows);
				width = bufferCols * cellW + 40;
				height = bufferRows * cellH + 40;
				format = Image.Format.RGBA32;
				filterMode = Image.Filter.Point;
				return;
			}
			// Rating-up and ending share a 178 by 153 buffer. Decoration uses 178 by 80 and
			// technology level-up 177 by 75. Every other type uses the full game view.
			if (this.type_ != TYPE_RATING_UP && this.type_ != TYPE_ENDING)
			{
				if (this.type_ == TYPE_ACQUIRE_DECORATION)
				{
					width = 178;
					height = 80;
					format = Image.Format.RGBA32;
					filterMode = Image.Filter.Point;
					return;
				}
				if (this.type_ == TYPE_TECHNOLOGY_LVUP)
				{
					width = 177;
					height = 75;
					format = Image.Format.RGBA32;
					filterMode = Image.Filter.Point;
					return;
				}
				width = this.view_.GetGameWidth();
				height = this.view_.GetGameHeight();
				format = Image.Format.RGBA32;
				filterMode = Image.Filter.Point;
				return;
			}
			else
			{
				int baseH = 73;
				width = 178;
				height = baseH + 80;
				format = Image.Format.RGBA32;
				filterMode = Image.Filter.Point;
				return;
			}
		}
	}
}
