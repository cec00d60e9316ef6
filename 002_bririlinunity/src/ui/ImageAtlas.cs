using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

using UnityEngine;

namespace bririlin.unity.ui
{
	/// <summary>
	/// One atlas texture that holds the pixels of several images. Images are packed on a height
	/// map (skyline) that may use the lower half of the atlas until RaiseHeightMap opens all of
	/// it; an image that does not fit gets an invalid region and counts as over.
	/// </summary>
	public class ImageAtlas
	{
		/// <summary>Place of one image in the atlas.</summary>
		public class AtlasRegion
		{
			internal int x_;
			internal int y_;
			internal int w_;
			internal int h_;

			public ImageAtlas Atlas { get; internal set; }
			public Image Image { get; internal set; }
			/// <summary>False when the image did not fit (overflow).</summary>
			public bool Valid { get; internal set; }
			/// <summary>True when the image is over: it must be tried again after the map is raised, or elsewhere.</summary>
			public bool Hint { get; internal set; }

			public bool IsValid()
			{
				return Valid;
			}
		}

		private int id_;
		private Image image_;
		/// <summary>Regions by image name.</summary>
		internal Dictionary<string, AtlasRegion> regions_ = new Dictionary<string, AtlasRegion>();
		/// <summary>Top of the used area for each column.</summary>
		private int[] heightMap_;
		/// <summary>How far down images may be packed.</summary>
		private int heightLimit_;
		private string hint_ = "";
		/// <summary>An Apply waits until the manager's ImageToAtlas ends.</summary>
		internal bool reservedApply_;

		private ImageAtlas(int id, Image image)
		{
			id_ = id;
			image_ = image;
			heightMap_ = new int[image.GetWidth()];
			heightLimit_ = image.GetHeight() / 2;
		}

		public static ImageAtlas CreateImageAtlas(int id, int width, int height, Image.Format format, Image.Filter filter)
		{
			Image image = new Image(new Texture2D(width, height), format, filter, "atlas" + id);
			return new ImageAtlas(id, image);
		}

		public Image GetImage()
		{
			return image_;
		}

		public void SetHint(string hint)
		{
			hint_ = hint != null ? hint : "";
		}

		/// <summary>The layout as text: one line "name,x,y,w,h" for each placed image, after the hint given.</summary>
		public string GetHint()
		{
			StringBuilder sb = new StringBuilder(hint_);
			foreach (AtlasRegion r in regions_.Values)
			{
				if (r.Valid)
				{
					if (sb.Length > 0)
					{
						sb.Append('\n');
					}
					sb.Append(r.Image.GetName()).Append(',').Append(r.x_).Append(',').Append(r.y_)
						.Append(',').Append(r.w_).Append(',').Append(r.h_);
				}
			}
			return sb.ToString();
		}

		/// <summary>Largest images first: by height, then width.</summary>
		public static IEnumerable<Image> SortForAtlas(Image[] images)
		{
			return images.Where(i => i != null).OrderByDescending(i => i.GetHeight()).ThenByDescending(i => i.GetWidth()).ToArray();
		}

		/// <summary>Opens the whole height of the atlas for packing.</summary>
		public void RaiseHeightMap()
		{
			heightLimit_ = image_.GetHeight();
		}

		/// <summary>Places an image; null when it can never fit this atlas.</summary>
		internal AtlasRegion ImageToAtlas(Image image)
		{
			AtlasRegion region;
			if (image.atlasRegion_ != null && image.atlasRegion_.Atlas == this && image.atlasRegion_.Valid)
			{
				return image.atlasRegion_;
			}
			int w = image.GetWidth();
			int h = image.GetHeight();
			if (w > image_.GetWidth() || h > image_.GetHeight())
			{
				return null;
			}
			if (image.atlasRegion_ != null)
			{
				image.atlasRegion_.Atlas.AtlasToImage(image);
			}
			regions_.Remove(image.GetName());
			region = new AtlasRegion();
			region.Atlas = this;
			region.Image = image;
			region.w_ = w;
			region.h_ = h;
			// Lowest place on the height map where the image fits.
			int bestX = -1;
			int bestY = int.MaxValue;
			for (int x = 0; x + w <= heightMap_.Length; x++)
			{
				int top = 0;
				for (int i = x; i < x + w; i++)
				{
					top = Math.Max(top, heightMap_[i]);
				}
				if (top + h <= heightLimit_ && top < bestY)
				{
					bestX = x;
					bestY = top;
				}
			}
			if (bestX < 0)
			{
				region.Valid = false;
				region.Hint = true;
				regions_[image.GetName()] = region;
				return region;
			}
			region.x_ = bestX;
			region.y_ = bestY;
			region.Valid = true;
			for (int i = bestX; i < bestX + w; i++)
			{
				heightMap_[i] = bestY + h;
			}
			// The pixels move into the atlas; the image reads them through its region.
			Color[] pixels = image.GetPixels(0, 0, w, h);
			image.image_ = null;
			image.atlasRegion_ = region;
			image.SetPixels(0, 0, w, h, pixels, 0);
			regions_[image.GetName()] = region;
			if (ImageAtlasManager.GetInstance().LockApply)
			{
				reservedApply_ = true;
			}
			else
			{
				Apply();
			}
			return region;
		}

		/// <summary>Copies the pixels of image back out and frees its region.</summary>
		internal void AtlasToImage(Image image)
		{
			AtlasRegion region = image.atlasRegion_;
			if (region == null)
			{
				return;
			}
			if (region.Valid && object.ReferenceEquals(image.image_, null))
			{
				Color[] pixels = image.GetPixels(0, 0, region.w_, region.h_);
				image.atlasRegion_ = null;
				image.image_ = new Texture2D(region.w_, region.h_);
				image.image_.name = image.GetName();
				image.SetPixels(0, 0, region.w_, region.h_, pixels, 0);
			}
			RemoveAtlas(image);
		}

		/// <summary>Forgets the region of image (the image keeps its own pixels).</summary>
		internal void RemoveAtlas(Image image)
		{
			if (image.atlasRegion_ != null && image.atlasRegion_.Atlas == this)
			{
				image.atlasRegion_ = null;
			}
			regions_.Remove(image.GetName());
		}

		/// <summary>Moves every image back out of the atlas.</summary>
		internal void AtlasToImages()
		{
			foreach (AtlasRegion region in regions_.Values.ToArray())
			{
				AtlasToImage(region.Image);
			}
		}

		/// <summary>Empties the atlas for new packing.</summary>
		internal void Reset()
		{
			AtlasToImages();
			regions_.Clear();
			Array.Clear(heightMap_, 0, heightMap_.Length);
			heightLimit_ = image_.GetHeight() / 2;
		}

		/// <summary>Packs the placed images again, largest first, closing the gaps left by removed ones.</summary>
		public void Compaction()
		{
			Image[] images = regions_.Values.Where(r => r.Valid).Select(r => r.Image).ToArray();
			bool raised = heightLimit_ >= image_.GetHeight();
			Reset();
			if (raised)
			{
				RaiseHeightMap();
			}
			foreach (Image image in SortForAtlas(images))
			{
				ImageToAtlas(image);
			}
		}

		public void Apply()
		{
			reservedApply_ = false;
			if (!object.ReferenceEquals(image_.image_, null))
			{
				image_.image_.Apply();
			}
		}

		/// <summary>The atlas as a PNG file (8-bit RGBA).</summary>
		public byte[] GetPng()
		{
			int w = image_.GetWidth();
			int h = image_.GetHeight();
			MemoryStream raw = new MemoryStream();
			for (int y = 0; y < h; y++)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color c = image_.GetPixel(x, y);
					raw.WriteByte((byte)Math.Round(Math.Clamp(c.r, 0f, 1f) * 255f));
					raw.WriteByte((byte)Math.Round(Math.Clamp(c.g, 0f, 1f) * 255f));
					raw.WriteByte((byte)Math.Round(Math.Clamp(c.b, 0f, 1f) * 255f));
					raw.WriteByte((byte)Math.Round(Math.Clamp(c.a, 0f, 1f) * 255f));
				}
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(z);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteInt(ihdr, 0, w);
			WriteInt(ihdr, 4, h);
			ihdr[8] = 8;
			ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteInt(byte[] buf, int pos, int v)
		{
			buf[pos] = (byte)(v >> 24);
			buf[pos + 1] = (byte)(v >> 16);
			buf[pos + 2] = (byte)(v >> 8);
			buf[pos + 3] = (byte)v;
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			WriteInt(head, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			byte[] tail = new byte[4];
			WriteInt(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}

		public void Dispose()
		{
			AtlasToImages();
			regions_.Clear();
			image_.Dispose();
		}
	}
}
