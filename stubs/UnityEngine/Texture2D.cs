// Stand-in for the Unity engine: Texture2D (size and pixels) and ImageConversion. Pixel rows
// count from the bottom, as in Unity. LoadImage reads 8-bit PNG files (grey, RGB, palette,
// with alpha or not, not interlaced).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		private Color[] pixels_;

		public Texture2D(int width, int height)
		{
			Resize(width, height);
		}

		/// <summary>
		/// Format and mipChain are ignored here, so every texture holds full Color pixels with no
		/// mipmaps, while Unity stores pixels in the format given.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
		{
		}

		private void Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels_ = new Color[width * height];
		}

		public Color GetPixel(int x, int y)
		{
			// Outside coordinates are clamped, as with the default clamp wrap mode.
			x = Math.Clamp(x, 0, width - 1);
			y = Math.Clamp(y, 0, height - 1);
			return pixels_[y * width + x];
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels_.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height)
			{
				throw new ArgumentException("Texture rectangle is out of bounds");
			}
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				Array.Copy(pixels_, (y + j) * width + x, block, j * blockWidth, blockWidth);
			}
			return block;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
			{
				pixels_[y * width + x] = color;
			}
		}

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels_.Length)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
			Array.Copy(colors, pixels_, colors.Length);
		}

		/// <summary>
		/// Uploads the pixels to the graphics card in Unity; here the pixels are already the texture.
		/// </summary>
		public void Apply()
		{
		}

		/// <summary>
		/// Replaces size and pixels with the PNG image in data; false if data is no PNG it reads.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			try
			{
				Png png = new Png(data);
				Resize(png.width_, png.height_);
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						pixels_[(height - 1 - y) * width + x] = png.Pixel(x, y);
					}
				}
				return true;
			}
			catch (Exception e) when (e is InvalidDataException || e is IndexOutOfRangeException || e is ArgumentException || e is NotSupportedException)
			{
				return false;
			}
		}

		/// <summary>
		/// A decoded PNG: rows from the top, raw samples after unfiltering.
		/// </summary>
		private sealed class Png
		{
			internal int width_;
			internal int height_;
			private int colorType_;
			private int channels_;
			private byte[] raw_;
			private byte[] palette_ = new byte[0];
			private byte[] alpha_ = new byte[0];

			internal Png(byte[] data)
			{
				byte[] SIGNATURE = { 137, 80, 78, 71, 13, 10, 26, 10 };
				for (int i = 0; i < 8; i++)
				{
					if (data[i] != SIGNATURE[i])
					{
						throw new InvalidDataException("not a PNG file");
					}
				}
				MemoryStream idat = new MemoryStream();
				int pos = 8;
				while (pos + 8 <= data.Length)
				{
					int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
					string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
					int body = pos + 8;
					if (type == "IHDR")
					{
						width_ = (data[body] << 24) | (data[body + 1] << 16) | (data[body + 2] << 8) | data[body + 3];
						height_ = (data[body + 4] << 24) | (data[body + 5] << 16) | (data[body + 6] << 8) | data[body + 7];
						colorType_ = data[body + 9];
						if (data[body + 8] != 8 || data[body + 12] != 0)
						{
							throw new NotSupportedException("only 8-bit, non-interlaced PNG");
						}
						channels_ = colorType_ == 0 ? 1 : colorType_ == 2 ? 3 : colorType_ == 3 ? 1 : colorType_ == 4 ? 2 : 4;
					}
					else if (type == "PLTE")
					{
						palette_ = new byte[len];
						Array.Copy(data, body, palette_, 0, len);
					}
					else if (type == "tRNS")
					{
						alpha_ = new byte[len];
						Array.Copy(data, body, alpha_, 0, len);
					}
					else if (type == "IDAT")
					{
						idat.Write(data, body, len);
					}
					else if (type == "IEND")
					{
						break;
					}
					pos = body + len + 4;
				}
				int stride = width_ * channels_;
				byte[] filtered;
				using (ZLibStream z = new ZLibStream(new MemoryStream(idat.ToArray()), CompressionMode.Decompress))
				using (MemoryStream outStream = new MemoryStream())
				{
					z.CopyTo(outStream);
					filtered = outStream.ToArray();
				}
				raw_ = new byte[stride * height_];
				for (int y = 0; y < height_; y++)
				{
					int filter = filtered[y * (stride + 1)];
					for (int i = 0; i < stride; i++)
					{
						int x = filtered[y * (stride + 1) + 1 + i];
						int a = i >= channels_ ? raw_[y * stride + i - channels_] : 0;
						int b = y > 0 ? raw_[(y - 1) * stride + i] : 0;
						int c = y > 0 && i >= channels_ ? raw_[(y - 1) * stride + i - channels_] : 0;
						switch (filter)
						{
							case 1: x += a; break;
							case 2: x += b; break;
							case 3: x += (a + b) / 2; break;
							case 4: x += Paeth(a, b, c); break;
						}
						raw_[y * stride + i] = (byte)x;
					}
				}
			}

			private static int Paeth(int a, int b, int c)
			{
				int p = a + b - c;
				int pa = Math.Abs(p - a);
				int pb = Math.Abs(p - b);
				int pc = Math.Abs(p - c);
				return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
			}

			internal Color Pixel(int x, int y)
			{
				int i = (y * width_ + x) * channels_;
				switch (colorType_)
				{
					case 0:
						return Rgba(raw_[i], raw_[i], raw_[i], 255);
					case 2:
						return Rgba(raw_[i], raw_[i + 1], raw_[i + 2], 255);
					case 3:
						int p = raw_[i];
						return Rgba(palette_[p * 3], palette_[p * 3 + 1], palette_[p * 3 + 2], p < alpha_.Length ? alpha_[p] : 255);
					case 4:
						return Rgba(raw_[i], raw_[i], raw_[i], raw_[i + 1]);
					default:
						return Rgba(raw_[i], raw_[i + 1], raw_[i + 2], raw_[i + 3]);
				}
			}

			private static Color Rgba(int r, int g, int b, int a)
			{
				return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
			}
		}
	}

	public static class ImageConversion
	{
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			return tex.LoadImage(data);
		}
	}
}
