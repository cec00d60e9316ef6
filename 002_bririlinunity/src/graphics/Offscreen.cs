using System;
using System.Collections.Generic;

using bririlin.unity.ui;

namespace bririlin.unity.graphics
{
	/// <summary>
	/// An image that is drawn into: once (Render), or every few frames by a component that the
	/// engine updates (CreateOffscreen). A static layer is drawn once and shown under the
	/// dynamic one, moved by SetStaticsTransform. The game draws the Image where it wants it.
	/// </summary>
	public class Offscreen : UnityEngine.MonoBehaviour
	{
		/// <summary>Draws into the offscreen; returns false when nothing was redrawn.</summary>
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);

		/// <summary>Gives the size, format and filter of the offscreen image.</summary>
		public delegate void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode);

		/// <summary>Depth of Render calls in progress.</summary>
		private static int rendering_;

		private RenderMethod dynamicRender_;
		private RenderMethod staticRender_;
		private GetLayoutMethod layout_;
		private int interval_ = 1;
		private int frames_;
		private bool staticDone_;
		private Graphics graphics_;

		public Image Image { get; private set; }

		/// <summary>True until the dynamic render has drawn once (or after Clear).</summary>
		public bool IsEmpty { get; private set; } = true;

		/// <summary>
		/// Creates an offscreen that the engine renders every interval frames. depth is the
		/// engine camera's depth, which nothing here uses: nothing is composited.
		/// </summary>
		public static Offscreen CreateOffscreen(RenderMethod dynamicRender, RenderMethod staticRender, GetLayoutMethod layout, int depth, int interval)
		{
			UnityEngine.GameObject obj = new UnityEngine.GameObject("Offscreen(Clone)");
			Offscreen offscreen = obj.AddComponent<Offscreen>();
			offscreen.dynamicRender_ = dynamicRender;
			offscreen.staticRender_ = staticRender;
			offscreen.layout_ = layout;
			offscreen.interval_ = Math.Max(1, interval);
			offscreen.CreateImage();
			return offscreen;
		}

		private void CreateImage()
		{
			int width = 1, height = 1;
			Image.Format format = Image.Format.Default;
			Image.Filter filter = Image.Filter.Default;
			if (layout_ != null)
			{
				layout_(out width, out height, out format, out filter);
			}
			Image = Image.CreateImage(width, height, format, filter);
			graphics_ = new Graphics(Image);
		}

		/// <summary>Renders into image once, now.</summary>
		public static void Render(Image image, RenderMethod method)
		{
			if (image == null || method == null)
			{
				return;
			}
			Offscreen offscreen = new Offscreen();
			offscreen.Image = image;
			offscreen.graphics_ = new Graphics(image);
			if (offscreen.RenderWith(offscreen.graphics_, method))
			{
				offscreen.IsEmpty = false;
			}
		}

		/// <summary>Whether a Render or an offscreen's render is in progress.</summary>
		public static bool IsRendering()
		{
			return rendering_ > 0;
		}

		/// <summary>Engine: renders the static layer once and the dynamic one every interval frames.</summary>
		private void Update()
		{
			if (Image == null || (frames_++ % interval_) != 0)
			{
				return;
			}
			if (!staticDone_ && staticRender_ != null)
			{
				Graphics g = new Graphics(Image);
				Image.staticDrawn_.Clear();
				Image.drawn_.Clear();
				RenderWith(g, staticRender_);
				// What the static render drew becomes the static layer.
				Image.staticDrawn_.AddRange(Image.drawn_);
				Image.drawn_.Clear();
				staticDone_ = true;
			}
			if (dynamicRender_ != null)
			{
				// A dynamic render that returns true has drawn the image anew; one that returns
				// false keeps what the image held.
				List<Graphics.Drawn> old = Image.drawn_;
				Image.drawn_ = new List<Graphics.Drawn>();
				if (RenderWith(graphics_, dynamicRender_))
				{
					IsEmpty = false;
				}
				else
				{
					Image.drawn_ = old;
				}
			}
		}

		private bool RenderWith(Graphics g, RenderMethod method)
		{
			Graphics current = Graphics.current_;
			rendering_++;
			try
			{
				g.ResetRender();
				return method(g, this);
			}
			finally
			{
				rendering_--;
				Graphics.current_ = current;
			}
		}

		/// <summary>Clears the image to one colour (alpha 0: transparent).</summary>
		public void Clear(int r, int g, int b, int a)
		{
			if (Image == null)
			{
				return;
			}
			Image.drawn_.Clear();
			if (a > 0)
			{
				int color = graphics_.GetColor();
				graphics_.SetColor(r, g, b, a);
				graphics_.FillRect(0, 0, Image.GetWidth(), Image.GetHeight());
				graphics_.SetColor(color);
			}
		}

		/// <summary>Places the static layer: moved by (x, y), turned by rotate degrees, scaled by (sx, sy).</summary>
		public void SetStaticsTransform(float x, float y, float rotate, float sx, float sy)
		{
			if (Image == null)
			{
				return;
			}
			Matrix m = new Matrix();
			m.SetScale(sx, sy);
			m.PostRotate(rotate);
			m.PostTranslate(x, y);
			Image.staticTransform_ = m;
		}

		public int GetWidth()
		{
			return Image != null ? Image.GetWidth() : 0;
		}

		public int GetHeight()
		{
			return Image != null ? Image.GetHeight() : 0;
		}

		public void Dispose()
		{
			if (Image != null)
			{
				Image.Dispose();
				Image = null;
			}
			dynamicRender_ = null;
			staticRender_ = null;
			IsEmpty = true;
		}
	}
}
