using System;
using System.Collections.Generic;

using Application = bririlin.unity.ui.IApplication;

using bririlin.unity.ui;
using bririlin.unity.io;

using bririlin.common.cfg;

namespace bririlin.unity.ui
{
	/// <summary>Image atlas manager</summary>
	public class ImageAtlasManager : IDisposable
	{
		/// <summary>The instance</summary>
		private static ImageAtlasManager instance_;
		/// <summary>The image atlas</summary>
		private List<ImageAtlas> imageAtlas_ = new List<ImageAtlas>();

		/// <summary>true to enable, false to disable</summary>
		internal bool enable_ = true;

		/// <summary>Constructor</summary>
		private ImageAtlasManager()
		{
		}

		/// <summary>Gets the instance</summary>
		///
		/// <returns>The instance</returns>
		public static ImageAtlasManager GetInstance()
		{
			// Lazily created with no locking, so the first call should come from one thread.
			if (instance_ == null)
			{
				instance_ = new ImageAtlasManager();
			}
			return instance_;
		}

		///
		/// <summary>Disposes this object</summary>
		public void Dispose()
		{
			Application.GetCurrentApp().RunOnUiThread(
				delegate {
					// Slots are set to null rather than removed, so GetAtlasCount is unchanged
					// after disposal and ids keep their positions.
					for (int i=imageAtlas_.Count-1; i>=0; i--)
					{
						if (imageAtlas_[i] != null)
						{
							imageAtlas_[i].Dispose();
						}
						imageAtlas_[i] = null;
					}
				}
				, true);
		}
		
		///
		/// <summary>Dispose this object</summary>
		///
		/// <param name="id"></param>
		public void Dispose(int id)
		{
			Application.GetCurrentApp().RunOnUiThread(
				delegate {
					if (id<0 || id>=imageAtlas_.Count)
					{
						return;
					}

					if (imageAtlas_[id] != null)
					{
						imageAtlas_[id].Dispose();
						imageAtlas_[id] = null;
					}
				}
				, true);
		}

		///
		/// <summary>Creates an image atlas</summary>
		///
		/// <param name="id">	  	The identifier.</param>
		/// <param name="width">  	Width of the.</param>
		/// <param name="height"> 	The height.</param>
		/// <param name="format"> 	Describes the format to use.</param>
		/// <param name="filterMode"> Describes the filter mode to use.</param>
		public void CreateImageAtlas(int id, int width=512, int height=512, Image.Format format=Image.Format.ARGB32
										, Image.Filter filterMode=Image.Filter.Default)
		{
			if (!enable_){ return; }

			// The list grows with null slots on the calling thread before the UI thread work runs,
			// so the delegate can index imageAtlas_[id] directly.
			while (id >= imageAtlas_.Count)
			{
				imageAtlas_.Add(null);
			}

			Application.GetCurrentApp().RunOnUiThread(
				delegate {
					if (format == Image.Format.Default)
					{
						format = Image.Format.ARGB32;
					}
					if (filterMode == Image.Filter.Default)
					{
						filterMode = Image.DEFAULT_FILTER;
					}

					if (imageAtlas_[id] != null)
					{
						Image image = imageAtlas_[id].GetImage();
						// Images are moved out of the existing atlas first, whether it is then
						// reset or disposed, so no image keeps pointing into a texture that is
						// about to change.
						imageAtlas_[id].AtlasToImages();

						// The texture is reused only when width, height and format all match; any
						// difference disposes it and a new atlas is created below.
						if (image.GetWidth()==width && image.GetHeight()==height && (image.format_==format))
						{
							imageAtlas_[id].Reset();

							image.SetFilterMode(filterMode);
						}
						else
						{
							imageAtlas_[id].Dispose();
							imageAtlas_[id] = null;
						}
					}

					if (imageAtlas_[id] == null)
					{
						imageAtlas_[id] = ImageAtlas.CreateImageAtlas(id, width, height, format, filterMode);
					}
				}
				, true);
		}

		///
		/// <summary>Compactions.</summary>
		///
		/// <param name="id">[Optional] The identifier (-1=All).</param>
		public void Compaction(int id=-1)
		{
			if (!enable_){ return; }

			Application.GetCurrentApp().RunOnUiThread(
				delegate {
					if (id == -1)
					{
						for (int i=0; i<imageAtlas_.Count; i++)
						{
							if (imageAtlas_[i] != null)
							{
								imageAtlas_[i].Compaction();
							}
						}
					}
					else
					{
						// Unlike Dispose(int), this id has no bounds check; an id outside
						// 0..Count-1, other than -1, throws on the UI thread.
						if (imageAtlas_[id] != null)
						{
							imageAtlas_[id].Compaction();
						}
					}
				}
				, true);
		}

		///
		/// <summary>
		/// Gets the number of atlases.</summary>
		///
		/// <returns>The atlas count.</returns>
		public int GetAtlasCount()
		{
			return imageAtlas_.Count;
		}

		///
		/// <summary>Gets an atlas.</summary>
		///
		/// <param name="id">The identifier.</param>
		///
		/// <returns>The atlas.</returns>
		public ImageAtlas GetAtlas(int id)
		{
			return imageAtlas_[id];
		}

///
		/// <summary>Image to atlas.</summary>
		///
		/// <param name="id">   	The identifier.</param>
		/// <param name="image">	The image.</param>
		///
		/// <returns>Image.Result value</returns>
		internal Image.Result ImageToAtlas(int id, Image image)
		{
			return (Image.Result)Application.GetCurrentApp().RunOnUiThread(
				delegate {
					try
					{
				        if (id>=imageAtlas_.Count || imageAtlas_[id]==null)
				        {
				            CreateImageAtlas(id);
				        }
				        ImageAtlas.AtlasRegion region = imageAtlas_[id].ImageToAtlas(image);

				        if (region==null)
					    {
				            return Image.Result.AnotherAtlas;
				        }

				        if (region.Hint)
				        {
				            return Image.Result.Over;
				        }

				        if (!region.IsValid())
				        {
				            return Image.Result.Bad;
				        }
					}
					catch (Exception e)
					{
						if (Config.PRINT)
						{
							bririlin.unity.util.Log.Info(e);
						}
						// Any exception while packing is reported as AnotherAtlas, the same result
						// as a full atlas, so the caller tries elsewhere instead of failing.
						return Image.Result.AnotherAtlas;
					}

				    // A valid region without the hint flag: the image is placed.
				    return Image.Result.Success;
				}
				, true);
		}

		///
		/// <summary>Atlas to image.</summary>
		///
		/// <param name="image">The image.</param>
		internal void AtlasToImage(Image image)
		{
			Application.GetCurrentApp().RunOnUiThread(
				delegate {
					if (image.atlasRegion_!=null)
					{
						// An image that still holds its own image_ only has its region removed;
						// otherwise its pixels are copied back out of the atlas.
						if (!object.ReferenceEquals(image.image_, null))
						{
				    		image.atlasRegion_.Atlas.RemoveAtlas(image);
						}
						else
						{
				    		image.atlasRegion_.Atlas.AtlasToImage(image);
						}
					}
				}
				, true);
		}

///
		/// <summary>Removes the atlas described by image.</summary>
		///
		/// <param name="image">The image.</param>
		internal void RemoveAtlas(Image image)
		{
			Application.GetCurrentApp().RunOnUiThread(
				delegate {
					if (image.atlasRegion_==null)
					{
						return;
					}

					image.atlasRegion_.Atlas.RemoveAtlas(image);
				}
				, true);
		}

		///
		/// <summary>Sets an enable.</summary>
		///
		/// <param name="enable">true to enable, false to disable.</param>
		public void SetEnable(bool enable)
		{
			enable_ = enable;
		}

		///
		/// <summary>Saves to PNG.</summary>
		public void SavePng()
		{
			// The atlas folder is cleared and created again, so each dump holds only the current
			// atlases.
			Storage.Delete(1, "atlas/");
			Storage.Write(1, false, "atlas/", null);
			foreach (ImageAtlas atlas in imageAtlas_)
			{
				// Null atlases and atlases with no regions write no files.
				if (atlas==null || atlas.regions_.Count <= 0)
				{
					continue;
				}
				string name = "atlas/"+atlas.GetImage().GetName();
				Storage.Write(1, false, name+".png", atlas.GetPng());
				Storage.Write(1, false, name+".txt", System.Text.Encoding.UTF8.GetBytes(atlas.GetHint()));

				string over = "";
				foreach (ImageAtlas.AtlasRegion region in atlas.regions_.Values)
				{
					// Regions that are not valid are the overflow; their image names go one per
					// line into name_over.txt, which is written only when there is at least one.
					if (region != null && !region.Valid)
					{
						if (over.Length>0)
						{
							over += "\n";
						}
						over += region.Image.GetName();
					}
				}
				if (over.Length>0)
				{
					Storage.Write(1, false, name+"_over.txt", System.Text.Encoding.UTF8.GetBytes(over));
				}
			}
		}


		//--------------------
		// Bind
		//--------------------
		///
		/// <summary>
		/// Images to atlas</summary>
		///
		/// <param name="id">	  	The identifier.</param>
		/// <param name="size">   	The size.</param>
		/// <param name="images"> 	The images.</param>
		/// <param name="hint">   	[Optional] The hint.</param>
		public void ImageToAtlas(int id, int size,  Image[] images, string hint=null)
		{
			ImageToAtlas(id, 1, size, images, hint);
		}

		///
		/// <summary>Images to atlas.</summary>
		///
		/// <param name="id">	  	The identifier.</param>
		/// <param name="max">	  	The Maximum.</param>
		/// <param name="size">   	The size.</param>
		/// <param name="images"> 	The images.</param>
		/// <param name="hint">   	[Optional] The hint.</param>
		public void ImageToAtlas(int id, int max, int size,  Image[] images, string hint=null)
		{
			// While LockApply is set, atlases reserve their apply instead of doing it; the finally
			// block clears the flag and applies every reserved atlas once, even when packing
			// throws.
			LockApply = true;
			try
			{
				int last = id+max-1;

				CheckAtlas(id, size);

				if (hint!=null)
				{
					GetAtlas(id).SetHint(hint);
				}

				List<Image> over = new List<Image>();
				foreach (Image image in ImageAtlas.SortForAtlas(images))
				{
					if (image==null) { continue; }

					if (image.SetImageAtlasId(id) == Image.Result.Over) { over.Add(image); }
				}

				// Each pass retries the images still over. Mode 1 first raises the height map of
				// the current atlas and retries there; if any are still over, mode 0 moves on to
				// the next id, retries once without raising, then returns to mode 1.
				int mode = 1; // 0:raiseMap, 1:extend
				while (over.Count > 0)
				{
					if (mode==1)
					{
						GetAtlas(id).RaiseHeightMap();
					}

					List<Image> list = over;
					over = new List<Image>();
					foreach (Image image in list)
					{
						if (image.SetImageAtlasId(id) == Image.Result.Over) { over.Add(image); }
					}
					if (over.Count <= 0) { break; }

					if (mode==0)
					{
						mode=1;
					}
					else if (mode==1)
					{
						id++;
						// Overflow stops at id+max-1. With id=2 and max=3 the atlases used are 2,
						// 3 and 4, and images still over after atlas 4 stay outside any atlas.
						if (id>last)
						{
							break;
						}
						CheckAtlas(id, size);

						mode=0;
					}
				}
			}
			finally
			{
				LockApply = false;
				for (int i=0; i<imageAtlas_.Count; i++)
				{
					if (imageAtlas_[i] != null && imageAtlas_[i].reservedApply_)
					{
						imageAtlas_[i].Apply();
					}
				}
			}
		}
		internal bool LockApply{
			get;
			set;
		}

		///
		/// <summary>Check atlas</summary>
		///
		/// <param name="id">  	The identifier.</param>
		/// <param name="size">	The size.</param>
		private void CheckAtlas(int id, int size)
		{
			bool recreate = false;
			if (id>=imageAtlas_.Count || imageAtlas_[id]==null)
			{
				recreate = true;
			}
			else if (size>0)
			{
				Image image = imageAtlas_[id].GetImage();
				// A positive size forces a square atlas of that size; size 0 or less keeps any
				// existing atlas whatever its size and creates a missing one at 512x512.
				if (image.GetWidth()!=size || image.GetHeight()!=size){ recreate=true; }
			}

			if (recreate)
			{
				if (size<=0) { size = 512; }
				CreateImageAtlas(id, size, size);
			}
		}
	}
}
