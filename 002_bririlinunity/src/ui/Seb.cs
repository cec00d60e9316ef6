using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace bririlin.unity.ui
{
	/// <summary>
	/// A sprite sheet: frames of layered sprites cut from the images of its resource manager.
	/// File format (text, UTF-8): lines starting with '#' are comments; "layers N" may give the
	/// layer count; every other line is one frame whose layers are separated by '|', each layer
	/// "img,sx,sy,w,h,dx,dy,flipH,flipV,depth" (missing numbers are 0) or "-" when empty.
	/// A sprite array is {layer, img, sx, sy, w, h, dx, dy, flipH, flipV, depth}; an empty layer
	/// has img -1. Missing data gives one empty frame.
	/// </summary>
	public class Seb
	{
		/// <summary>How a frame fills a rectangle larger than itself.</summary>
		public enum WrapModes
		{
			None,
			Repeat,
			Stretch,
		}

		private const int SPRITE_LENGTH = 11;

		private ResourceManager manager_;
		/// <summary>[frame][layer] sprite arrays.</summary>
		private int[][][] frames_;
		private int layers_;
		/// <summary>Animation frame advanced by Frame().</summary>
		private int frame_;

		public Seb(ResourceManager manager, byte[] data)
		{
			manager_ = manager;
			Parse(data != null ? Encoding.UTF8.GetString(data) : "");
		}

		private void Parse(string text)
		{
			List<int[][]> frames = new List<int[][]>();
			int layers = 0;
			foreach (string raw in text.Replace("\r", "").Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				if (line.StartsWith("layers"))
				{
					layers = int.Parse(line.Substring(6).Trim(), CultureInfo.InvariantCulture);
					continue;
				}
				string[] parts = line.Split('|');
				int[][] frame = new int[parts.Length][];
				for (int i = 0; i < parts.Length; i++)
				{
					frame[i] = ParseSprite(i, parts[i].Trim());
				}
				frames.Add(frame);
				layers = Math.Max(layers, parts.Length);
			}
			// A sheet with no frames (missing art) is one empty frame, a blank placeholder.
			if (frames.Count == 0)
			{
				frames.Add(new int[0][]);
			}
			layers_ = layers;
			frames_ = new int[frames.Count][][];
			for (int f = 0; f < frames.Count; f++)
			{
				// Every frame gets the full layer count; missing layers are empty.
				frames_[f] = new int[layers][];
				for (int l = 0; l < layers; l++)
				{
					frames_[f][l] = l < frames[f].Length ? frames[f][l] : ParseSprite(l, "-");
				}
			}
		}

		private static int[] ParseSprite(int layer, string text)
		{
			int[] sprite = new int[SPRITE_LENGTH];
			sprite[0] = layer;
			sprite[1] = -1;
			if (text == "-" || text.Length == 0)
			{
				return sprite;
			}
			string[] v = text.Split(',');
			for (int i = 0; i < v.Length && i + 1 < SPRITE_LENGTH; i++)
			{
				string s = v[i].Trim();
				sprite[i + 1] = s.Length > 0 ? int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture) : 0;
			}
			return sprite;
		}

		public ResourceManager GetManager()
		{
			return manager_;
		}

		public int GetMaxFrame()
		{
			return frames_.Length;
		}

		public int GetLayersNum()
		{
			return layers_;
		}

		/// <summary>Advances the animation by one frame, looping.</summary>
		public void Frame()
		{
			if (frames_.Length > 0)
			{
				frame_ = (frame_ + 1) % frames_.Length;
			}
		}

		/// <summary>-1 is the animation frame; other values wrap into range.</summary>
		private int FrameIndex(int frame)
		{
			if (frames_.Length == 0)
			{
				return -1;
			}
			if (frame < 0)
			{
				return frame_;
			}
			return frame % frames_.Length;
		}

		public int[] GetSprite(int frame, int layer)
		{
			int f = FrameIndex(frame);
			if (f < 0 || layer < 0 || layer >= layers_)
			{
				return ParseSprite(layer, "-");
			}
			return frames_[f][layer];
		}

		public int[][] GetSprites(int frame)
		{
			int f = FrameIndex(frame);
			return f < 0 ? new int[0][] : frames_[f];
		}

		/// <summary>Bounds of one frame {x, y, w, h} relative to the draw point.</summary>
		public short[] GetBoundingRect(int frame)
		{
			int[] r = Bounds(frame, -1);
			return new short[] { (short)r[0], (short)r[1], (short)r[2], (short)r[3] };
		}

		/// <summary>Bounds of all frames {x, y, w, h}.</summary>
		public int[] GetBoundingRect()
		{
			return Bounds(-2, -1);
		}

		public bririlin.unity.type.Rect GetBRect()
		{
			return GetBRect(0);
		}

		public bririlin.unity.type.Rect GetBRect(int frame)
		{
			int[] r = Bounds(frame, -1);
			return new bririlin.unity.type.Rect(r[0], r[1], r[2], r[3]);
		}

		/// <summary>Bounds of a frame (-2 for all frames), of one layer or of all (-1).</summary>
		private int[] Bounds(int frame, int layer)
		{
			int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
			for (int f = 0; f < frames_.Length; f++)
			{
				if (frame != -2 && f != FrameIndex(frame))
				{
					continue;
				}
				for (int l = 0; l < layers_; l++)
				{
					int[] s = frames_[f][l];
					if (s[1] < 0 || (layer >= 0 && l != layer))
					{
						continue;
					}
					minX = Math.Min(minX, s[6]);
					minY = Math.Min(minY, s[7]);
					maxX = Math.Max(maxX, s[6] + s[4]);
					maxY = Math.Max(maxY, s[7] + s[5]);
				}
			}
			if (minX == int.MaxValue)
			{
				return new int[4];
			}
			return new int[] { minX, minY, maxX - minX, maxY - minY };
		}

		/// <summary>Runs of layers with the same depth, each depth as depth * scale + offset.</summary>
		public DepthInfo[] GetDepthInfo(int frame, int scale, int offset)
		{
			List<DepthInfo> infos = new List<DepthInfo>();
			int[][] sprites = GetSprites(frame);
			for (int l = 0; l < sprites.Length; l++)
			{
				int depth = sprites[l][10] * scale + offset;
				DepthInfo last = infos.Count > 0 ? infos[infos.Count - 1] : null;
				if (last != null && last.depth == depth)
				{
					last.count_++;
				}
				else
				{
					infos.Add(new DepthInfo(depth, l));
				}
			}
			return infos.ToArray();
		}

		//--------------------
		// Drawing
		//--------------------
		/// <summary>Draws the animation frame with the manager's images.</summary>
		public void Draw(Graphics g, float x, float y)
		{
			Draw(g, x, y, -1, -1);
		}

		public void Draw(Graphics g, float x, float y, int frame)
		{
			Draw(g, x, y, frame, -1);
		}

		public void Draw(Graphics g, float x, float y, int frame, int layer)
		{
			DrawFrame(g, x, y, manager_ != null ? manager_.img : null, frame, layer);
		}

		public void Draw(Graphics g, float x, float y, Image[] img)
		{
			DrawFrame(g, x, y, img, -1, -1);
		}

		public void Draw(Graphics g, float x, float y, Image[] img, int frame)
		{
			DrawFrame(g, x, y, img, frame, -1);
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] img, int frame)
		{
			DrawFrame(g, x, y, img, frame, -1);
		}

		/// <summary>Draws one layer, or all (-1), of a frame (-1: the animation frame).</summary>
		public void DrawFrame(Graphics g, float x, float y, Image[] img, int frame, int layer)
		{
			int[][] sprites = GetSprites(frame);
			for (int l = 0; l < sprites.Length; l++)
			{
				if (layer < 0 || l == layer)
				{
					DrawSprite(g, x + sprites[l][6], y + sprites[l][7], sprites[l][4], sprites[l][5], img, sprites[l]);
				}
			}
		}

		/// <summary>Draws a sprite's image part into the rectangle (x, y, w, h).</summary>
		private static void DrawSprite(Graphics g, float x, float y, float w, float h, Image[] img, int[] s)
		{
			if (img == null || s[1] < 0 || s[1] >= img.Length || img[s[1]] == null || w <= 0 || h <= 0)
			{
				return;
			}
			int flip = s[8] + s[9] * 2;
			if (flip != 0)
			{
				g.SetFlipMode(flip);
			}
			g.DrawScaledImage(img[s[1]], x, y, w, h, s[2], s[3], s[4], s[5]);
			if (flip != 0)
			{
				g.SetFlipMode(0);
			}
		}

		/// <summary>Draws a frame with its bounding rect placed at (x, y) by the anchor.</summary>
		public void DrawAnchor(Graphics g, float x, float y, int frame, int anchor)
		{
			DrawAnchor(g, x, y, manager_ != null ? manager_.img : null, frame, anchor, -1);
		}

		internal void DrawAnchor(Graphics g, float x, float y, Image[] img, int frame, int anchor, int layer)
		{
			int[] r = Bounds(frame, -1);
			float[] p = Graphics.GetAnchorPositionF(x, y, r[2], r[3], anchor);
			DrawFrame(g, p[0] - r[0], p[1] - r[1], img, frame, layer);
		}

		/// <summary>
		/// Draws a bar w wide from the first three layers of a frame: left end, middle stretched,
		/// right end. The anchor places the bar.
		/// </summary>
		public void DrawHorizontalLayer(Graphics g, float x, float y, float w, int frame, int anchor)
		{
			int[][] s = GetSprites(frame);
			if (s.Length < 3)
			{
				DrawFrame(g, x, y, manager_.img, frame, -1);
				return;
			}
			float h = Math.Max(s[0][5], Math.Max(s[1][5], s[2][5]));
			float[] p = Graphics.GetAnchorPositionF(x, y, w, h, anchor);
			Image[] img = manager_.img;
			DrawSprite(g, p[0], p[1], s[0][4], s[0][5], img, s[0]);
			DrawSprite(g, p[0] + s[0][4], p[1], w - s[0][4] - s[2][4], s[1][5], img, s[1]);
			DrawSprite(g, p[0] + w - s[2][4], p[1], s[2][4], s[2][5], img, s[2]);
		}

		/// <summary>
		/// Draws a box (x, y, w, h) from the first nine layers of a frame: corners, stretched
		/// edges and the stretched centre, in rows from the top. The anchor places the box.
		/// </summary>
		public void DrawRectLayer(Graphics g, float x, float y, float w, float h, int frame, int anchor)
		{
			int[][] s = GetSprites(frame);
			if (s.Length < 9)
			{
				DrawRect(g, x, y, w, h, frame, WrapModes.Stretch, WrapModes.Stretch);
				return;
			}
			float[] p = Graphics.GetAnchorPositionF(x, y, w, h, anchor);
			Image[] img = manager_.img;
			float left = s[0][4], right = s[2][4], top = s[0][5], bottom = s[6][5];
			float[] xs = { p[0], p[0] + left, p[0] + w - right };
			float[] ws = { left, w - left - right, right };
			float[] ys = { p[1], p[1] + top, p[1] + h - bottom };
			float[] hs = { top, h - top - bottom, bottom };
			for (int row = 0; row < 3; row++)
			{
				for (int col = 0; col < 3; col++)
				{
					DrawSprite(g, xs[col], ys[row], ws[col], hs[row], img, s[row * 3 + col]);
				}
			}
		}

		/// <summary>Fills (x, y, w, h) with a frame: once, repeated or stretched in each direction.</summary>
		public void DrawRect(Graphics g, float x, float y, float w, float h, int frame, WrapModes wrapX, WrapModes wrapY)
		{
			int[] r = Bounds(frame, -1);
			if (r[2] <= 0 || r[3] <= 0)
			{
				return;
			}
			Image[] img = manager_ != null ? manager_.img : null;
			if (wrapX == WrapModes.Stretch || wrapY == WrapModes.Stretch)
			{
				float sx = wrapX == WrapModes.Stretch ? w / r[2] : 1f;
				float sy = wrapY == WrapModes.Stretch ? h / r[3] : 1f;
				g.PushMatrix(Matrix.Scale(sx, sy, x, y));
				DrawFrame(g, x - r[0], y - r[1], img, frame, -1);
				g.PopMatrix();
				return;
			}
			int nx = wrapX == WrapModes.Repeat ? (int)Math.Ceiling(w / r[2]) : 1;
			int ny = wrapY == WrapModes.Repeat ? (int)Math.Ceiling(h / r[3]) : 1;
			g.PushClip(x, y, w, h);
			for (int j = 0; j < ny; j++)
			{
				for (int i = 0; i < nx; i++)
				{
					DrawFrame(g, x - r[0] + i * r[2], y - r[1] + j * r[3], img, frame, -1);
				}
			}
			g.PopClip();
		}
	}
}
