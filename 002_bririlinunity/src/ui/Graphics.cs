using System;
using System.Collections.Generic;
using System.Globalization;

using bririlin.unity.graphics;
using bririlin.unity.util;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Drawing context. It keeps the real state (colour, font, clip, origin, matrix, render and
	/// blend mode stacks) and hands every draw to the engine as one text line in screen
	/// coordinates ("text X,Y TEXT", "image NAME X,Y,W,H", "rect X,Y,W,H", ...); nothing is
	/// rasterised. A Graphics that draws into an image (offscreen) keeps its draws in that image,
	/// and they are handed on, moved to the image's place, when the image is drawn.
	/// </summary>
	public class Graphics
	{
		// Anchors: the same bits as bririlin.unity.ui.Anchor.
		public const int LEFT = 1;
		public const int HCENTER = 2;
		public const int CENTER = 2;
		public const int RIGHT = 4;
		public const int TOP = 16;
		public const int VCENTER = 32;
		public const int BOTTOM = 64;
		public const int BASELINE = 128;

		/// <summary>Additive render mode operator (SetRenderMode) and blend mode (PushBlendMode).</summary>
		public const int RENDER_ADD = 1;
		public const int BM_ADD = 1;

		/// <summary>The Graphics of the draw pass in progress.</summary>
		public static Graphics current_;

		/// <summary>Width of the outline of bold strings.</summary>
		private static float outlineWidth_ = 1f;

		/// <summary>Where the draws go: null for the screen, else the image being rendered.</summary>
		private Image target_;

		private int color_ = unchecked((int)0xFF000000);
		private Font font_ = new Font();
		private Stack<Font> fontStack_ = new Stack<Font>();

		private float originX_;
		private float originY_;
		private Stack<float[]> originStack_ = new Stack<float[]>();

		/// <summary>Global scale in percent (100 = 1:1), set by Scale.</summary>
		private float scale_ = 100f;

		/// <summary>Pushed local matrices; the drawing matrix is their product.</summary>
		private List<Matrix> matrices_ = new List<Matrix>();
		private Matrix composed_ = new Matrix();

		/// <summary>Clip in screen coordinates {x, y, w, h}, null when none.</summary>
		private float[] clip_;
		private Stack<float[]> clipStack_ = new Stack<float[]>();
		private float[] imageClip_;

		/// <summary>Figure clip: shapes {x, y, w, h, add, ellipse} drawn between Begin and End.</summary>
		private List<float[]> figures_ = new List<float[]>();
		private bool figureDefining_;
		private bool figureAdd_ = true;
		private bool figureActive_;

		/// <summary>Render mode {operator, src ratio, dst ratio} and its stack.</summary>
		private int[] renderMode_ = { 0, 255, 0 };
		private Stack<int[]> renderModeStack_ = new Stack<int[]>();

		/// <summary>Blend mode {mode, r, g, b, a} and its stack.</summary>
		private int[] blendMode_ = { 0, 255, 255, 255, 255 };
		private Stack<int[]> blendModeStack_ = new Stack<int[]>();

		private int flipMode_;

		/// <summary>Render rect on the device {x, y, w, h}, null when the whole screen.</summary>
		private float[] renderRect_;

		private bool glRender_;
		private bool glClip_;

		private MeshManager mesh_;

		/// <summary>The screen graphics.</summary>
		public Graphics()
		{
		}

		/// <summary>A graphics that renders into image.</summary>
		internal Graphics(Image target)
		{
			target_ = target;
		}

		/// <summary>Colour elements of an ARGB colour.</summary>
		public struct ColorElements
		{
			public int A;
			public int R;
			public int G;
			public int B;
		}

		//--------------------
		// Colour
		//--------------------
		public static int GetColorOfRGB(int r, int g, int b)
		{
			return GetColorOfRGB(r, g, b, 255);
		}

		public static int GetColorOfRGB(int r, int g, int b, int a)
		{
			return ((a & 0xFF) << 24) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF);
		}

		public static ColorElements GetColorElements(int argb)
		{
			ColorElements c;
			c.A = (argb >> 24) & 0xFF;
			c.R = (argb >> 16) & 0xFF;
			c.G = (argb >> 8) & 0xFF;
			c.B = argb & 0xFF;
			return c;
		}

		public static UnityEngine.Color ArgbToColor(int argb)
		{
			ColorElements c = GetColorElements(argb);
			return new UnityEngine.Color(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f);
		}

		public static int ColorToArgb(UnityEngine.Color color)
		{
			return GetColorOfRGB(ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a));
		}

		private static int ToByte(float v)
		{
			return (int)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
		}

		public void SetColor(int argb)
		{
			color_ = argb;
		}

		public void SetColor(int r, int g, int b)
		{
			color_ = GetColorOfRGB(r, g, b);
		}

		public void SetColor(int r, int g, int b, int a)
		{
			color_ = GetColorOfRGB(r, g, b, a);
		}

		public int GetColor()
		{
			return color_;
		}

		//--------------------
		// Font
		//--------------------
		/// <summary>The current font; dst, when given, receives a copy of it.</summary>
		public Font GetFont(Font dst)
		{
			if (dst == null)
			{
				return font_;
			}
			dst.size_ = font_.size_;
			dst.style_ = font_.style_;
			dst.scaled_ = font_.scaled_;
			return dst;
		}

		public Font GetFont()
		{
			return font_;
		}

		public void SetFont(Font font)
		{
			font_ = (font != null) ? font : new Font();
		}

		/// <summary>Pushes the current font and uses a copy of it at the given pixel size.</summary>
		public void PushFont(int size)
		{
			fontStack_.Push(font_);
			font_ = new Font(font_);
			font_.size_ = size;
		}

		public void PopFont()
		{
			if (fontStack_.Count > 0)
			{
				font_ = fontStack_.Pop();
			}
		}

		public int StringWidth(string str)
		{
			return font_.StringWidth(str);
		}

		public static void SetOutlineWidth(float width)
		{
			outlineWidth_ = width;
		}

		//--------------------
		// Origin, scale and matrices
		//--------------------
		public void SetOrigin(float x, float y)
		{
			originX_ = x;
			originY_ = y;
		}

		public int GetOriginX()
		{
			return (int)originX_;
		}

		public int GetOriginY()
		{
			return (int)originY_;
		}

		/// <summary>Pushes the origin and keeps it.</summary>
		public void PushOrigin()
		{
			originStack_.Push(new float[] { originX_, originY_ });
		}

		/// <summary>Pushes the origin and sets a new one.</summary>
		public void PushOrigin(float x, float y)
		{
			PushOrigin(x, y, false);
		}

		/// <summary>Pushes the origin; the new one is added to the old one when relative.</summary>
		public void PushOrigin(float x, float y, bool relative)
		{
			PushOrigin();
			if (relative)
			{
				x += originX_;
				y += originY_;
			}
			SetOrigin(x, y);
		}

		public void PopOrigin()
		{
			if (originStack_.Count > 0)
			{
				float[] o = originStack_.Pop();
				SetOrigin(o[0], o[1]);
			}
		}

		/// <summary>Sets the global scale in percent.</summary>
		public void Scale(float percent)
		{
			scale_ = percent;
		}

		public float GetScale()
		{
			return scale_;
		}

		/// <summary>Pushes a local matrix (null pushes the identity); it applies before those pushed earlier.</summary>
		public void PushMatrix(Matrix m)
		{
			matrices_.Add(new Matrix(m));
			Compose();
		}

		public void PopMatrix()
		{
			if (matrices_.Count > 0)
			{
				matrices_.RemoveAt(matrices_.Count - 1);
				Compose();
			}
		}

		/// <summary>Replaces the top local matrix, or pushes one when none is pushed.</summary>
		public void SetMatrix(Matrix m)
		{
			if (matrices_.Count == 0)
			{
				PushMatrix(m);
				return;
			}
			matrices_[matrices_.Count - 1] = new Matrix(m);
			Compose();
		}

		/// <summary>The top local matrix as pushed (copied into dst when given).</summary>
		public Matrix GetMatrix(Matrix dst)
		{
			if (dst == null)
			{
				dst = new Matrix();
			}
			dst.Set(matrices_.Count > 0 ? matrices_[matrices_.Count - 1] : null);
			return dst;
		}

		/// <summary>The product of all local matrices (copied into dst when given).</summary>
		public Matrix GetLocalMatrix(Matrix dst)
		{
			if (dst == null)
			{
				dst = new Matrix();
			}
			dst.Set(composed_);
			return dst;
		}

		/// <summary>Whether any local matrix is pushed.</summary>
		public bool CheckLocalMatrix()
		{
			return matrices_.Count > 0;
		}

		/// <summary>Moves drawing to (x, y): pushes a translation and sets x and y to 0.</summary>
		public void BeginLocalCoordination(ref int x, ref int y)
		{
			PushMatrix(Matrix.Translate(x, y));
			x = 0;
			y = 0;
		}

		public void BeginLocalCoordination(ref float x, ref float y)
		{
			PushMatrix(Matrix.Translate(x, y));
			x = 0f;
			y = 0f;
		}

		public void EndLocalCoordination()
		{
			PopMatrix();
		}

		private void Compose()
		{
			composed_.Reset();
			foreach (Matrix m in matrices_)
			{
				composed_.PreConcat(m);
			}
		}

		/// <summary>
		/// Maps a local point to the screen: matrices, then origin, then the global scale and the
		/// render rect's corner. At scale 100 with no render rect this is the game point.
		/// </summary>
		private void Map(float x, float y, out float gx, out float gy)
		{
			float[] p = { x, y };
			composed_.MapPoints(p);
			float s = scale_ / 100f;
			gx = (p[0] + originX_) * s + (renderRect_ != null ? renderRect_[0] : 0f);
			gy = (p[1] + originY_) * s + (renderRect_ != null ? renderRect_[1] : 0f);
		}

		/// <summary>Maps a local rectangle to its bounds on the screen (see Map).</summary>
		private float[] MapRect(float x, float y, float w, float h)
		{
			float[] p = { x, y, x + w, y, x, y + h, x + w, y + h };
			composed_.MapPoints(p);
			float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
			for (int i = 0; i < p.Length; i += 2)
			{
				minX = Math.Min(minX, p[i]);
				maxX = Math.Max(maxX, p[i]);
				minY = Math.Min(minY, p[i + 1]);
				maxY = Math.Max(maxY, p[i + 1]);
			}
			float s = scale_ / 100f;
			float rx = renderRect_ != null ? renderRect_[0] : 0f;
			float ry = renderRect_ != null ? renderRect_[1] : 0f;
			return new float[] { (minX + originX_) * s + rx, (minY + originY_) * s + ry, (maxX - minX) * s, (maxY - minY) * s };
		}

		//--------------------
		// Render rect, render modes
		//--------------------
		public void SetRenderRect(float x, float y, float w, float h)
		{
			renderRect_ = new float[] { x, y, w, h };
		}

		public void ClearRenderRect()
		{
			renderRect_ = null;
		}

		/// <summary>The render rect on the device {x, y, w, h}; the screen when none is set.</summary>
		public float[] GetRenderRect()
		{
			if (renderRect_ != null)
			{
				return (float[])renderRect_.Clone();
			}
			if (target_ != null)
			{
				return new float[] { 0f, 0f, target_.GetWidth(), target_.GetHeight() };
			}
			return new float[] { 0f, 0f, UnityEngine.Screen.width, UnityEngine.Screen.height };
		}

		/// <summary>Starts a draw pass: this becomes the current graphics and its state is reset.</summary>
		public void ResetRender()
		{
			current_ = this;
			color_ = unchecked((int)0xFF000000);
			scale_ = 100f;
			renderRect_ = null;
			originX_ = 0f;
			originY_ = 0f;
			originStack_.Clear();
			matrices_.Clear();
			Compose();
			clip_ = null;
			clipStack_.Clear();
			imageClip_ = null;
			ClearFigureClip();
			renderMode_ = new int[] { 0, 255, 0 };
			renderModeStack_.Clear();
			blendMode_ = new int[] { 0, 255, 255, 255, 255 };
			blendModeStack_.Clear();
			flipMode_ = 0;
			fontStack_.Clear();
			if (mesh_ != null)
			{
				mesh_.Reset();
			}
		}

		public static Graphics GetCurrent()
		{
			return current_;
		}

		/// <summary>True for the screen graphics, false for one that renders into an image.</summary>
		public bool IsGUI()
		{
			return target_ == null;
		}

		/// <summary>Batched (GL) rendering: draws are collected until EndGLRender; clip tells whether the clip applies.</summary>
		public void BeginGLRender(bool clip)
		{
			glRender_ = true;
			glClip_ = clip;
		}

		public void EndGLRender()
		{
			EndGLRender(true);
		}

		/// <summary>Ends batched rendering; reset clears the clip that the batch used.</summary>
		public void EndGLRender(bool reset)
		{
			if (reset && glClip_)
			{
				ClearClip();
			}
			glRender_ = false;
			glClip_ = false;
		}

		public MeshManager GetMeshManager()
		{
			if (mesh_ == null)
			{
				mesh_ = new MeshManager();
			}
			return mesh_;
		}

		/// <summary>Sets operator (0 normal, 1 add), source and destination ratios (0..255).</summary>
		public void SetRenderMode(int op, int src, int dst)
		{
			renderMode_ = new int[] { op, src, dst };
		}

		public void SetRenderMode(int op, int src)
		{
			SetRenderMode(op, src, 255 - src);
		}

		public void SetRenderMode()
		{
			SetRenderMode(0, 255, 0);
		}

		public void PushRenderMode(int op, int src, int dst)
		{
			renderModeStack_.Push(renderMode_);
			SetRenderMode(op, src, dst);
		}

		public void PopRenderMode()
		{
			renderMode_ = renderModeStack_.Count > 0 ? renderModeStack_.Pop() : new int[] { 0, 255, 0 };
		}

		public int GetRenderModeOperator()
		{
			return renderMode_[0];
		}

		public int GetRenderModeSrcRatio()
		{
			return renderMode_[1];
		}

		public int GetRenderModeDstRatio()
		{
			return renderMode_[2];
		}

		public void PushBlendMode(int mode, int alpha)
		{
			PushBlendMode(mode, 255, 255, 255, alpha);
		}

		public void PushBlendMode(int mode, int r, int g, int b, int a)
		{
			blendModeStack_.Push(blendMode_);
			blendMode_ = new int[] { mode, r, g, b, a };
		}

		public void PopBlendMode()
		{
			blendMode_ = blendModeStack_.Count > 0 ? blendModeStack_.Pop() : new int[] { 0, 255, 255, 255, 255 };
		}

		/// <summary>Image flip: bit 0 horizontal, bit 1 vertical.</summary>
		public void SetFlipMode(int mode)
		{
			flipMode_ = mode;
		}

		//--------------------
		// Clip
		//--------------------
		public void SetClip(float x, float y, float w, float h)
		{
			clip_ = MapRect(x, y, w, h);
		}

		/// <summary>Narrows the clip to the rectangle; with push, the current clip is pushed first, for PopClip.</summary>
		public void ClipRect(float x, float y, float w, float h, bool push)
		{
			if (push) {
				clipStack_.Push(clip_);
			}
			float[] r = MapRect(x, y, w, h);
			clip_ = clip_ != null ? Intersect(clip_, r) : r;
		}

		public void ClearClip()
		{
			clip_ = null;
		}

		public bool IsClipEnable()
		{
			return clip_ != null;
		}

		/// <summary>Pushes the clip and narrows it to the rectangle.</summary>
		public void PushClip(float x, float y, float w, float h)
		{
			ClipRect(x, y, w, h, true);
		}

		public void PopClip()
		{
			clip_ = clipStack_.Count > 0 ? clipStack_.Pop() : null;
		}

		/// <summary>A clip that applies to images only.</summary>
		public void SetImageClip(float x, float y, float w, float h)
		{
			imageClip_ = MapRect(x, y, w, h);
		}

		public void ClearImageClip()
		{
			imageClip_ = null;
		}

		/// <summary>Starts a figure clip: the shapes drawn until SetFigureClipEnd are not shown but form the clip.</summary>
		public void SetFigureClipBegin(bool clear)
		{
			if (clear)
			{
				figures_.Clear();
			}
			figureDefining_ = true;
			figureAdd_ = true;
		}

		/// <summary>true: the next shapes add to the figure; false: they cut it out.</summary>
		public void SetFigureClipMode(bool add)
		{
			figureAdd_ = add;
		}

		public void SetFigureClipEnd()
		{
			figureDefining_ = false;
			figureActive_ = true;
		}

		public void ClearFigureClip()
		{
			figures_.Clear();
			figureDefining_ = false;
			figureActive_ = false;
		}

		private static float[] Intersect(float[] a, float[] b)
		{
			float x1 = Math.Max(a[0], b[0]);
			float y1 = Math.Max(a[1], b[1]);
			float x2 = Math.Min(a[0] + a[2], b[0] + b[2]);
			float y2 = Math.Min(a[1] + a[3], b[1] + b[3]);
			return new float[] { x1, y1, Math.Max(0f, x2 - x1), Math.Max(0f, y2 - y1) };
		}

		/// <summary>Whether a rectangle in screen coordinates can be seen through the clips.</summary>
		private bool Visible(float[] r, bool image)
		{
			if (!Overlaps(clip_, r) || (image && !Overlaps(imageClip_, r)))
			{
				return false;
			}
			if (figureActive_)
			{
				// The figure is tested at the centre of the draw; the last shape that holds it decides.
				float cx = r[0] + r[2] / 2f;
				float cy = r[1] + r[3] / 2f;
				bool inside = false;
				foreach (float[] f in figures_)
				{
					if (InShape(f, cx, cy))
					{
						inside = f[4] != 0f;
					}
				}
				return inside;
			}
			return true;
		}

		private static bool Overlaps(float[] clip, float[] r)
		{
			if (clip == null)
			{
				return true;
			}
			// A zero-size draw (a point) counts when it lies inside the clip.
			return r[0] < clip[0] + clip[2] && r[0] + Math.Max(r[2], 0.001f) > clip[0]
				&& r[1] < clip[1] + clip[3] && r[1] + Math.Max(r[3], 0.001f) > clip[1];
		}

		private static bool InShape(float[] f, float x, float y)
		{
			if (f[5] == 0f)
			{
				return x >= f[0] && x < f[0] + f[2] && y >= f[1] && y < f[1] + f[3];
			}
			float rx = f[2] / 2f, ry = f[3] / 2f;
			if (rx <= 0f || ry <= 0f)
			{
				return false;
			}
			float dx = (x - f[0] - rx) / rx, dy = (y - f[1] - ry) / ry;
			return dx * dx + dy * dy <= 1f;
		}

		//--------------------
		// Output
		//--------------------
		/// <summary>One draw in screen coordinates (an image's own when drawn into an image).</summary>
		internal class Drawn
		{
			internal string kind_;
			internal float x_;
			internal float y_;
			internal float w_;
			internal float h_;
			internal string text_;

			internal string ToLine(float dx, float dy, float sx, float sy)
			{
				float x = dx + x_ * sx;
				float y = dy + y_ * sy;
				switch (kind_)
				{
					case "text":
						// One line for each draw: a line break in the text is shown as a space.
						return "text " + N(x) + "," + N(y) + " " + text_.Replace("\r", "").Replace('\n', ' ');
					case "image":
						return "image " + text_ + " " + N(x) + "," + N(y) + "," + N(w_ * sx) + "," + N(h_ * sy);
					case "line":
						return "line " + N(x) + "," + N(y) + "," + N(dx + w_ * sx) + "," + N(dy + h_ * sy);
					default:
						return kind_ + " " + N(x) + "," + N(y) + "," + N(w_ * sx) + "," + N(h_ * sy);
				}
			}

			/// <summary>A copy placed by the matrix m (its bounds when m turns it).</summary>
			internal Drawn Moved(Matrix m)
			{
				Drawn d = new Drawn();
				d.kind_ = kind_;
				d.text_ = text_;
				float[] p = kind_ == "line" ? new float[] { x_, y_, w_, h_ } : new float[] { x_, y_, x_ + w_, y_ + h_ };
				m.MapPoints(p);
				d.x_ = kind_ == "line" ? p[0] : Math.Min(p[0], p[2]);
				d.y_ = kind_ == "line" ? p[1] : Math.Min(p[1], p[3]);
				d.w_ = kind_ == "line" ? p[2] : Math.Abs(p[2] - p[0]);
				d.h_ = kind_ == "line" ? p[3] : Math.Abs(p[3] - p[1]);
				return d;
			}

			private static string N(float v)
			{
				return ((int)Math.Round(v)).ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>Hands one draw on: to the figure while one is defined, to the target image, or to the engine.</summary>
		private void Emit(string kind, float[] r, string text, bool image)
		{
			if (figureDefining_)
			{
				bool ellipse = kind == "arc" || kind == "fillarc";
				figures_.Add(new float[] { r[0], r[1], r[2], r[3], figureAdd_ ? 1f : 0f, ellipse ? 1f : 0f });
				return;
			}
			if (!Visible(r, image))
			{
				return;
			}
			Drawn d = new Drawn();
			d.kind_ = kind;
			d.x_ = r[0];
			d.y_ = r[1];
			d.w_ = r[2];
			d.h_ = r[3];
			d.text_ = text;
			if (target_ != null)
			{
				// An opaque fill over the whole image hides everything drawn into it before.
				if (kind == "rect" && ((color_ >> 24) & 0xFF) == 0xFF && r[0] <= 0f && r[1] <= 0f
					&& r[0] + r[2] >= target_.GetWidth() && r[1] + r[3] >= target_.GetHeight())
				{
					target_.drawn_.Clear();
				}
				target_.drawn_.Add(d);
			}
			else
			{
				UnityEngine.Frame.Add(d.ToLine(0f, 0f, 1f, 1f));
			}
		}

		//--------------------
		// Shapes
		//--------------------
		public void FillRect(float x, float y, float w, float h)
		{
			Emit("rect", MapRect(x, y, w, h), null, false);
		}

		/// <summary>Fills the rectangle between the points (x0, y0) and (x1, y1).</summary>
		public void FillRectPoint(float x0, float y0, float x1, float y1)
		{
			FillRect(Math.Min(x0, x1), Math.Min(y0, y1), Math.Abs(x1 - x0), Math.Abs(y1 - y0));
		}

		/// <summary>Outline covering w+1 by h+1 pixels, as in MIDP.</summary>
		public void DrawRect(float x, float y, float w, float h)
		{
			Emit("outline", MapRect(x, y, w + 1, h + 1), null, false);
		}

		/// <summary>Outline covering exactly w by h pixels.</summary>
		public void DrawRect2(float x, float y, float w, float h)
		{
			Emit("outline", MapRect(x, y, w, h), null, false);
		}

		public void DrawLine(float x1, float y1, float x2, float y2)
		{
			DrawLine(x1, y1, x2, y2, 1f);
		}

		public void DrawLine(float x1, float y1, float x2, float y2, float width)
		{
			float gx1, gy1, gx2, gy2;
			Map(x1, y1, out gx1, out gy1);
			Map(x2, y2, out gx2, out gy2);
			float[] bounds = { Math.Min(gx1, gx2), Math.Min(gy1, gy2), Math.Abs(gx2 - gx1), Math.Abs(gy2 - gy1) };
			if (figureDefining_ || !Visible(bounds, false))
			{
				Emit("line", bounds, null, false);
				return;
			}
			// A line keeps its end point in w,h.
			Drawn d = new Drawn();
			d.kind_ = "line";
			d.x_ = gx1;
			d.y_ = gy1;
			d.w_ = gx2;
			d.h_ = gy2;
			if (target_ != null)
			{
				target_.drawn_.Add(d);
			}
			else
			{
				UnityEngine.Frame.Add(d.ToLine(0f, 0f, 1f, 1f));
			}
		}

		public void DrawArc(float x, float y, float w, float h, float start, float angle, float width)
		{
			Emit("arc", MapRect(x, y, w, h), null, false);
		}

		public void FillArc(float x, float y, float w, float h, float start, float angle)
		{
			Emit("fillarc", MapRect(x, y, w, h), null, false);
		}

		/// <summary>Clears a rectangle to transparent: an image rendered into forgets the draws inside it.</summary>
		public void ClearRect(float x, float y, float w, float h)
		{
			float[] r = MapRect(x, y, w, h);
			if (target_ != null)
			{
				target_.drawn_.RemoveAll(d => d.x_ >= r[0] && d.y_ >= r[1] && d.x_ < r[0] + r[2] && d.y_ < r[1] + r[3]);
			}
			else
			{
				Emit("clear", r, null, false);
			}
		}

		//--------------------
		// Images
		//--------------------
		public void DrawImage(Image img, float x, float y)
		{
			if (img == null)
			{
				return;
			}
			DrawImage(img, x, y, 0, 0, img.GetWidth(), img.GetHeight());
		}

		/// <summary>Draws the part (sx, sy, w, h) of img at (x, y).</summary>
		public void DrawImage(Image img, float x, float y, float sx, float sy, float w, float h)
		{
			DrawScaledImage(img, x, y, w, h, sx, sy, w, h);
		}

		/// <summary>Draws the part (sx, sy, sw, sh) of img into the rectangle (x, y, w, h).</summary>
		public void DrawScaledImage(Image img, float x, float y, float w, float h, float sx, float sy, float sw, float sh)
		{
			if (img == null)
			{
				return;
			}
			float[] r = MapRect(x, y, w, h);
			Emit("image", r, img.GetName(), true);
			List<Drawn> drawn = img.GetDrawn();
			if (figureDefining_ || drawn.Count == 0 || !Visible(r, true))
			{
				return;
			}
			// What was rendered into the image is handed on at the place the image is drawn.
			float scaleX = sw != 0f ? r[2] / sw : 1f;
			float scaleY = sh != 0f ? r[3] / sh : 1f;
			float dx = r[0] - sx * scaleX;
			float dy = r[1] - sy * scaleY;
			foreach (Drawn d in drawn.ToArray())
			{
				if (d.x_ < sx || d.y_ < sy || d.x_ >= sx + sw || d.y_ >= sy + sh)
				{
					continue;
				}
				if (target_ != null)
				{
					Drawn moved = new Drawn();
					moved.kind_ = d.kind_;
					moved.x_ = dx + d.x_ * scaleX;
					moved.y_ = dy + d.y_ * scaleY;
					moved.w_ = d.kind_ == "line" ? dx + d.w_ * scaleX : d.w_ * scaleX;
					moved.h_ = d.kind_ == "line" ? dy + d.h_ * scaleY : d.h_ * scaleY;
					moved.text_ = d.text_;
					target_.drawn_.Add(moved);
				}
				else
				{
					UnityEngine.Frame.Add(d.ToLine(dx, dy, scaleX, scaleY));
				}
			}
		}

		//--------------------
		// Strings
		//--------------------
		/// <summary>Top-left position of a w by h box placed at (x, y) with the anchor.</summary>
		public static int[] GetAnchorPosition(int x, int y, int w, int h, int anchor)
		{
			float[] p = GetAnchorPositionF(x, y, w, h, anchor);
			return new int[] { (int)p[0], (int)p[1] };
		}

		public static float[] GetAnchorPositionF(float x, float y, float w, float h, int anchor)
		{
			if ((anchor & HCENTER) != 0)
			{
				x -= w / 2f;
			}
			else if ((anchor & RIGHT) != 0)
			{
				x -= w;
			}
			if ((anchor & VCENTER) != 0)
			{
				y -= h / 2f;
			}
			else if ((anchor & (BOTTOM | BASELINE)) != 0)
			{
				y -= h;
			}
			return new float[] { x, y };
		}

		public void DrawString(string text, float x, float y)
		{
			DrawString(text, x, y, 0);
		}

		public void DrawString(string text, float x, float y, int anchor)
		{
			if (text == null)
			{
				return;
			}
			text = Font.Shown(text);
			float[] p = GetAnchorPositionF(x, y, font_.StringWidth(text), font_.GetHeight(), anchor);
			Emit("text", MapRect(p[0], p[1], font_.StringWidth(text), font_.GetHeight()), text, false);
		}

		/// <summary>Draws a number as text.</summary>
		public void DrawString(long value, float x, float y)
		{
			DrawString(value.ToString(CultureInfo.InvariantCulture), x, y, 0);
		}

		public void DrawString(long value, float x, float y, int anchor)
		{
			DrawString(value.ToString(CultureInfo.InvariantCulture), x, y, anchor);
		}

		public void DrawString(string localize, string text, float x, float y)
		{
			DrawString(localize, text, x, y, 0);
		}

		/// <summary>Draws with a localized font spec "size,dx,dy" (each part optional, dx/dy relative).</summary>
		public void DrawString(string localize, string text, float x, float y, int anchor)
		{
			if (!ApplyLocalize(localize, ref x, ref y))
			{
				DrawString(text, x, y, anchor);
				return;
			}
			try
			{
				DrawString(text, x, y, anchor);
			}
			finally
			{
				PopFont();
			}
		}

		/// <summary>Draws text that may hold line breaks, one line under the other.</summary>
		public void DrawString2(string text, float x, float y)
		{
			DrawString2(text, x, y, 0);
		}

		public void DrawString2(string text, float x, float y, int anchor)
		{
			if (text == null)
			{
				return;
			}
			string[] lines = text.Replace("\r", "").Replace("<br>", "\n").Split('\n');
			int lineHeight = font_.GetHeight() + 2;
			for (int i = 0; i < lines.Length; i++)
			{
				DrawString(lines[i], x, y + i * lineHeight, anchor);
			}
		}

		/// <summary>Draws text with an outline of the given colour under it.</summary>
		public void DrawStringBold(string text, float x, float y, int outlineColor)
		{
			DrawStringBold(text, x, y, outlineColor, 0);
		}

		public void DrawStringBold(string text, float x, float y, int outlineColor, int anchor)
		{
			if (text == null)
			{
				return;
			}
			float[] p = GetAnchorPositionF(x, y, font_.StringWidth(text), font_.GetHeight(), anchor);
			int w = (int)Math.Ceiling(outlineWidth_);
			float[] r = MapRect(p[0] - w, p[1] - w, font_.StringWidth(text) + w * 2, font_.GetHeight() + w * 2);
			Emit("outline", r, null, false);
			DrawString(text, x, y, anchor);
		}

		/// <summary>Draws text cut to fit width.</summary>
		public void DrawText(string text, float x, float y, float width)
		{
			DrawText(text, x, y, width, 0);
		}

		public void DrawText(string text, float x, float y, float width, int anchor)
		{
			DrawString(Fit(text, width), x, y, anchor);
		}

		public void DrawText(string localize, string text, float x, float y, float width, int anchor)
		{
			if (!ApplyLocalize(localize, ref x, ref y))
			{
				DrawText(text, x, y, width, anchor);
				return;
			}
			try
			{
				DrawText(text, x, y, width, anchor);
			}
			finally
			{
				PopFont();
			}
		}

		public void DrawTextBold(string text, float x, float y, float width, int outlineColor, int anchor)
		{
			DrawStringBold(Fit(text, width), x, y, outlineColor, anchor);
		}

		private string Fit(string text, float width)
		{
			if (text == null || width <= 0f)
			{
				return text;
			}
			string s = text;
			while (s.Length > 0 && font_.StringWidth(s) > width)
			{
				s = s.Substring(0, s.Length - 1);
			}
			return s;
		}

		/// <summary>
		/// Applies a localized font spec outside Japanese while Font's localize setting is on:
		/// pushes a font of the given size and moves x, y. Returns whether a font was pushed.
		/// </summary>
		private bool ApplyLocalize(string spec, ref float x, ref float y)
		{
			if (spec == null || !Font.IsLocalizeEnable() || Language.Japanese())
			{
				return false;
			}
			string[] parts = spec.Split(',');
			int size = font_.GetHeight();
			if (parts.Length > 0 && parts[0].Trim().Length > 0)
			{
				size = int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
			}
			if (parts.Length > 1 && parts[1].Trim().Length > 0)
			{
				x += int.Parse(parts[1].Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
			}
			if (parts.Length > 2 && parts[2].Trim().Length > 0)
			{
				y += int.Parse(parts[2].Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
			}
			PushFont(size);
			return true;
		}
	}
}
