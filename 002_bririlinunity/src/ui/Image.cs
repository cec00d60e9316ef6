using System;
using System.Collections.Generic;

using UnityEngine;

namespace bririlin.unity.ui
{
	/// <summary>
	/// An image: a texture (pixels kept by the engine) with a name. Rows count from the top, as
	/// the game draws them. Missing or unreadable art gives a blank placeholder, never an error.
	/// </summary>
	public class Image
	{
		/// <summary>Pixel formats; several names from older code stand for the same format.</summary>
		public enum Format
		{
			UNKNOWN = -1,
			Default = 0,
			NONE = 0,
			ARGB32 = 1,
			ARGB = 1,
			A8R8G8B8 = 1,
			ARGB8888 = 1,
			Argb8888 = 1,
			RGBA32 = 2,
			R8G8B8A8 = 2,
			RGBA8888 = 2,
			ARGB888 = 3,
			INDEX__1 = 4,
		}

		/// <summary>Texture filters; several names from older code stand for the same filter.</summary>
		public enum Filter
		{
			Unknown = -1,
			UNKNOWN = -1,
			Default = 0,
			NONE = 0,
			None = 0,
			Point = 1,
			POINT = 1,
			Nearest = 1,
			NEAREST = 1,
			Static = 1,
			Linear = 2,
			LINEAR = 2,
			Auto = 2,
			All = 3,
			ALL = 3,
		}

		/// <summary>Result of putting an image into an atlas.</summary>
		public enum Result
		{
			Over,
			AnotherAtlas,
			Bad,
			Success,
		}

		public const Format FORMAT_RGBA = Format.RGBA32;
		public const Filter FILTER_NONE = Filter.None;
		internal const Filter DEFAULT_FILTER = Filter.Linear;

		/// <summary>Size of the placeholder for art whose size is unknown.</summary>
		internal const int PLACEHOLDER_SIZE = 16;

		/// <summary>Every live image, so the application can release them all.</summary>
		public static List<Image> All { get; } = new List<Image>();

		private static int serial_;

		/// <summary>The texture; null once the pixels live in an atlas.</summary>
		internal Texture2D image_;
		internal Format format_;
		internal Filter filter_;
		internal string name_;
		internal int width_;
		internal int height_;
		internal ImageAtlas.AtlasRegion atlasRegion_;
		internal int useCount_;

		/// <summary>Draws rendered into this image (Offscreen), in its own coordinates.</summary>
		internal List<Graphics.Drawn> drawn_ = new List<Graphics.Drawn>();
		/// <summary>Static layer of an offscreen, shown under drawn_ and placed by staticTransform_.</summary>
		internal List<Graphics.Drawn> staticDrawn_ = new List<Graphics.Drawn>();
		internal Matrix staticTransform_;

		internal Image(Texture2D texture, Format format, Filter filter, string name)
		{
			image_ = texture;
			width_ = texture.width;
			height_ = texture.height;
			format_ = format == Format.Default ? Format.ARGB32 : format;
			filter_ = filter == Filter.Default ? DEFAULT_FILTER : filter;
			name_ = name != null ? name : "image" + (++serial_);
			texture.name = name_;
			All.Add(this);
		}

		public static Image CreateImage(int width, int height, Format format, Filter filter)
		{
			return new Image(new Texture2D(Math.Max(width, 1), Math.Max(height, 1)), format, filter, null);
		}

		public static Image Load(byte[] data)
		{
			return Load(data, Format.Default, Filter.Default);
		}

		public static Image Load(byte[] data, Format format, Filter filter)
		{
			return Load(data, format, filter, null, PLACEHOLDER_SIZE, PLACEHOLDER_SIZE);
		}

		/// <summary>Loads a PNG; data that is missing or no PNG gives a blank image of the given size.</summary>
		internal static Image Load(byte[] data, Format format, Filter filter, string name, int width, int height)
		{
			Texture2D texture = new Texture2D(1, 1);
			if (data == null || !texture.LoadImage(data))
			{
				int[] size = PngSize(data);
				texture = new Texture2D(size != null ? size[0] : width, size != null ? size[1] : height);
			}
			return new Image(texture, format, filter, name);
		}

		/// <summary>Width and height from a PNG header, or null.</summary>
		private static int[] PngSize(byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71)
			{
				return null;
			}
			int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return (w > 0 && h > 0 && w <= 8192 && h <= 8192) ? new int[] { w, h } : null;
		}

		/// <summary>
		/// Applies optimisation data (".opt" beside the PNG): a colour key, four bytes R,G,B,A
		/// [,tolerance]; pixels of that colour become transparent.
		/// </summary>
		public void LoadOptimize(byte[] data)
		{
			if (data == null || data.Length < 3 || image_ == null)
			{
				return;
			}
			float tol = (data.Length > 4 ? data[4] : 0) / 255f;
			Color key = new Color(data[0] / 255f, data[1] / 255f, data[2] / 255f);
			for (int y = 0; y < image_.height; y++)
			{
				for (int x = 0; x < image_.width; x++)
				{
					Color c = image_.GetPixel(x, y);
					if (Math.Abs(c.r - key.r) <= tol && Math.Abs(c.g - key.g) <= tol && Math.Abs(c.b - key.b) <= tol)
					{
						image_.SetPixel(x, y, new Color(c.r, c.g, c.b, 0f));
					}
				}
			}
			image_.Apply();
		}

		/// <summary>What was rendered into the image: the static layer (placed) under the rest.</summary>
		internal List<Graphics.Drawn> GetDrawn()
		{
			if (staticDrawn_.Count == 0)
			{
				return drawn_;
			}
			List<Graphics.Drawn> all = new List<Graphics.Drawn>();
			foreach (Graphics.Drawn d in staticDrawn_)
			{
				all.Add(staticTransform_ != null ? d.Moved(staticTransform_) : d);
			}
			all.AddRange(drawn_);
			return all;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		public string GetName()
		{
			return name_;
		}

		internal void SetFilterMode(Filter filter)
		{
			filter_ = filter;
		}

		/// <summary>The texture holding the pixels: this image's own or its atlas's.</summary>
		private Texture2D Texture(out int offsetX, out int offsetY)
		{
			offsetX = 0;
			offsetY = 0;
			if (!object.ReferenceEquals(image_, null))
			{
				return image_;
			}
			if (atlasRegion_ != null && atlasRegion_.Atlas != null)
			{
				offsetX = atlasRegion_.x_;
				offsetY = atlasRegion_.y_;
				return atlasRegion_.Atlas.GetImage().image_;
			}
			return null;
		}

		/// <summary>Pixel at x, y counted from the top left.</summary>
		public Color GetPixel(int x, int y)
		{
			int ox, oy;
			Texture2D tex = Texture(out ox, out oy);
			if (tex == null)
			{
				return new Color(0f, 0f, 0f, 0f);
			}
			x = Math.Clamp(x, 0, width_ - 1);
			y = Math.Clamp(y, 0, height_ - 1);
			return tex.GetPixel(ox + x, tex.height - 1 - (oy + y));
		}

		/// <summary>Pixel sampled between the four nearest pixels.</summary>
		public Color GetPixelBilinear(float x, float y)
		{
			int x0 = (int)Math.Floor(x);
			int y0 = (int)Math.Floor(y);
			float fx = x - x0;
			float fy = y - y0;
			Color top = GetPixel(x0, y0) * (1f - fx) + GetPixel(x0 + 1, y0) * fx;
			Color bottom = GetPixel(x0, y0 + 1) * (1f - fx) + GetPixel(x0 + 1, y0 + 1) * fx;
			return top * (1f - fy) + bottom * fy;
		}

		public int GetRGBPixel(int x, int y)
		{
			return Graphics.ColorToArgb(GetPixel(x, y));
		}

		public void SetPixel(int x, int y, Color color)
		{
			int ox, oy;
			Texture2D tex = Texture(out ox, out oy);
			if (tex == null || x < 0 || y < 0 || x >= width_ || y >= height_)
			{
				return;
			}
			tex.SetPixel(ox + x, tex.height - 1 - (oy + y), color);
		}

		/// <summary>The block (x, y, w, h), rows from the top.</summary>
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			Color[] pixels = new Color[w * h];
			for (int j = 0; j < h; j++)
			{
				for (int i = 0; i < w; i++)
				{
					pixels[j * w + i] = GetPixel(x + i, y + j);
				}
			}
			return pixels;
		}

		/// <summary>Writes the block (x, y, w, h) from colors, starting at offset, rows from the top.</summary>
		public void SetPixels(int x, int y, int w, int h, Color[] colors, int offset)
		{
			for (int j = 0; j < h; j++)
			{
				for (int i = 0; i < w; i++)
				{
					SetPixel(x + i, y + j, colors[offset + j * w + i]);
				}
			}
			Texture2D tex = Texture(out x, out y);
			if (tex != null)
			{
				tex.Apply();
			}
		}

		/// <summary>Changes the size; the pixels that still fit are kept.</summary>
		public void Resize(int width, int height)
		{
			Color[] old = GetPixels(0, 0, width_, height_);
			int oldW = width_;
			int oldH = height_;
			if (atlasRegion_ != null)
			{
				ImageAtlasManager.GetInstance().RemoveAtlas(this);
			}
			image_ = new Texture2D(Math.Max(width, 1), Math.Max(height, 1));
			image_.name = name_;
			width_ = image_.width;
			height_ = image_.height;
			for (int y = 0; y < Math.Min(oldH, height_); y++)
			{
				for (int x = 0; x < Math.Min(oldW, width_); x++)
				{
					SetPixel(x, y, old[y * oldW + x]);
				}
			}
			drawn_.Clear();
		}

		/// <summary>Marks the image as in use, so it is kept in memory; Unuse undoes one Use.</summary>
		public void Use()
		{
			useCount_++;
		}

		public void Unuse()
		{
			if (useCount_ > 0)
			{
				useCount_--;
			}
		}

		/// <summary>Moves the pixels into atlas id.</summary>
		public Result SetImageAtlasId(int id)
		{
			return ImageAtlasManager.GetInstance().ImageToAtlas(id, this);
		}

		public void Dispose()
		{
			if (atlasRegion_ != null)
			{
				ImageAtlasManager.GetInstance().RemoveAtlas(this);
			}
			image_ = null;
			drawn_.Clear();
			staticDrawn_.Clear();
			All.Remove(this);
		}
	}
}
