/*
 * Keeps AppData's image and effect caches and draws its small icons. UpdateAirplaneImages marks
 * the (image, color) slots that the given fighters need, plus hangar airplanes when asked. It
 * disposes loaded airplane images that are not marked, then loads the missing ones from the
 * "airplane" archive through LoadAirplaneImage. Emblem images are cached in emblemBuffer_, at most
 * 20 entries, with newly made ones at the front. Vapour trails are int[12] records that move
 * between vapourList_ (active) and vapourBuffer_ (free pool); UpdateVapour ages them, and
 * RenderVapour queues them per viewport using GetPerspectiveRender and GetPerspectivePoint.
 * Gradient fills and icon overloads for items, parts, technology and airplane data complete the
 * file.
 */
using System;
using java.lang;
using java.util;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// With hangar true, the fighters are copied into a new Vector so the caller's list is not
		/// grown, and each airplane in airplanes_ is appended wrapped in a temporary Fighter. The
		/// loop bound of 1 means only type 0, airplanes_, is walked.
		/// </summary>
		public void UpdateAirplaneImages(Vector/*Fighter|Airplane*/ fightersList, bool hangar = true)
		{
			//戦力表示用に編成画像テーブルを構築
			Vector fighters = fightersList;
			if (hangar)
			{
				fighters = new Vector();
				for (int i = 0; i < fightersList.Size(); i++)
					fighters.AddElement(fightersList.ElementAt(i));
				for (int type = 0; type < 1/*トレーニングの機体が作られてしまうのでやめる*/; type++)
				{
					Vector list = (type == 0 ? airplanes_ : salvageAirplanes_);
					for (int i = 0; i < list.Size(); i++)
					{
						game.Airplane airplane = (game.Airplane)list.ElementAt(i);
						game.Fighter fighter = new game.Fighter();
						// The wrapper exists only so hangar airplanes pass through the same
						// marking loop as real fighters.
						fighter.Init(0, airplane, 0, null, 100, 3, 100, true, 0);
						fighters.AddElement(fighter);
					}
				}
			}

			// Allocated once at airplaneImages_.Length by 16 and cleared on every call, so a color
			// index must stay below 16.
			if (updateAirplaneImageTable_ == null)
				updateAirplaneImageTable_ = JTool.MakeArray<bool[][]>(new int[]{airplaneImages_.Length, 16});
			Util.ArrayInit(updateAirplaneImageTable_, false);

			Vector noImage = null;
			for (int i = 0; i < fighters.Size(); i++)
			{
				game.Fighter fighter = (game.Fighter)fighters.ElementAt(i);
				if (fighter.airplane_ == null)
					continue;
				data.AirplaneData airplaneData = fighter.airplane_.GetData();
				// Image rows are offset by 100: an airplane whose image_ is 3 uses row 103, so
				// airplaneImages_ must have more than 100 + image_ rows.
				int image = 100 + airplaneData.image_;
				// the slot in use is marked, so the cleanup below keeps it
				updateAirplaneImageTable_[image][fighter.airplane_.color_] = true;
				if (airplaneImages_[image][fighter.airplane_.color_] == null)
				{
					if (noImage == null) noImage = new Vector();
					noImage.AddElement(new int[]{image, fighter.airplane_.color_});
				}
			}

			//不要な画像を削除
			for (int i = 0; i < updateAirplaneImageTable_.Length; i++)
			{
				for(int j = 0; j < updateAirplaneImageTable_[i].Length; j++)
				{
					if (airplaneImages_[i][j] != null && !updateAirplaneImageTable_[i][j])
					{
						airplaneImages_[i][j].Dispose();
						airplaneImages_[i][j] = null;
					}
				}
			}

			//ない画像を読み込み
			if (noImage != null)
			{
				// One archive is opened for all missing images. The inner catch lets one failing
				// file be skipped while the rest still load, and its slot stays null. The outer
				// catch covers failure to open the archive. Errors are only logged when DEBUG is
				// set, and finally closes the archive either way.
				bririlin.unity.util.JarInflater jar = null;
				try
				{
					jar = new bririlin.unity.util.JarInflater("airplane");
					for (int i = 0; i < noImage.Size(); i++)
					{
						int[] tv = (int[])noImage.ElementAt(i);
						try{
							LoadAirplaneImage(jar, tv[0], tv[1]);
						}catch(Exception ex){
							if (kairo.common.cfg.Config.DEBUG)
								bririlin.unity.util.Log.Info(ex);
						}
					}
				}catch(Exception e){
					if (kairo.common.cfg.Config.DEBUG)
						bririlin.unity.util.Log.Info(e);
				}finally{
					if (jar != null)
						jar.Close();
					jar = null;
				}
			}
		}

		/// <summary>
		/// Opens its own archive for a single load and closes it even when loading throws;
		/// exceptions reach the caller.
		/// </summary>
		public bool LoadAirplaneImage(int image, int color)
		{
			bririlin.unity.util.JarInflater jar = null;
			try{
				jar = new bririlin.unity.util.JarInflater("airplane");
				return LoadAirplaneImage(jar, image, color);
			}finally{
				if (jar != null)
					jar.Close();
				jar = null;
			}
		}

		/// <summary>
		/// Loads the file named in airplaneImageFiles_, then an optional sidecar whose name
		/// replaces the last three characters, so "a.png" becomes "a.opt". Reaching the end always
		/// returns true; failures surface as exceptions.
		/// </summary>
		public bool LoadAirplaneImage(bririlin.unity.util.JarInflater jar, int image, int color)
		{
			string filename = airplaneImageFiles_[image][color];
			airplaneImages_[image][color] = bririlin.unity.ui.Image.Load(jar.GetData(filename));
			string optimizeFile = filename.SubstringJ(0, filename.Length - 3) + "opt"; //「png」を「opt」に拡張子を入れ替えたもの
			if (jar.Exist(optimizeFile))
				airplaneImages_[image][color].LoadOptimize(jar.GetData(optimizeFile));
			return true;
		}

		/// <summary>
		/// On a cache miss, MakeEmblemImage runs the same search again before building the image.
		/// </summary>
		public Image GetEmblemImage(int emblem, int type, int size, int surface, int scaleX, int scaleY)
		{
			Image ret = SearchEmblemImage(emblem, type, size, surface, scaleX, scaleY);
			if (ret == null)
				ret = MakeEmblemImage(emblem, type, size, surface, scaleX, scaleY);
			return ret;
		}

		/// <summary>
		/// Entries are matched on all six keys. A hit that is not at index 0 trades places with the
		/// entry there, so a hit at index 5 moves the old front entry to index 5.
		/// </summary>
		public Image SearchEmblemImage(int emblem, int type, int size, int surface, int scaleX, int scaleY)
		{
			for (int i = 0; i < emblemBuffer_.Size(); i++)
			{
				object[] ary = (object[])emblemBuffer_.ElementAt(i);
				Image image = (Image)ary[0];
				int[] p = (int[])ary[1];
				if (p[0] == emblem && p[1] == type && p[2] == size && p[3] == surface && p[4] == scaleX && p[5] == scaleY)
				{
					if (i != 0)
					{
						//OK: キャッシュの位置を変更
						object backup = emblemBuffer_.ElementAt(0);
						emblemBuffer_.SetElementAt(ary, 0);
						emblemBuffer_.SetElementAt(backup, i);
					}
					return image;
				}
			}
			return null;
		}

		public Image MakeEmblemImage(int emblem, int type, int size, int surface, int scaleX, int scaleY)
		{
			Image ret = SearchEmblemImage(emblem, type, size, surface, scaleX, scaleY);
			if (ret != null)
				return ret;

			int[] sizeData = GetEmblemSize(size);
			int width = sizeData[0]; //横幅
			int height = sizeData[1]; //縦幅
			int w = width;
			int h = height;
			// Type 1 swaps width and height and draws with the rotate flag set; type 0 draws
			// unrotated.
			if (type == 1)
			{ //90度回転
				w = height;
				h = width;
			}

			// scaleX and scaleY are percentages with integer truncation, clamped to at least 1.
			// For width 30, height 20, type 1 and scaleX 50: w = 20, so scaleWidth = 10.
			int scaleWidth = w * scaleX / 100;
			int scaleHeight = h * scaleY / 100;
			if (scaleWidth < 1)
				scaleWidth = 1;
			if (scaleHeight < 1)
				scaleHeight = 1;

			Image image = Image.CreateImage(scaleWidth, scaleHeight, Image.Format.ARGB, Image.Filter.LINEAR);
			if (type == 0)
				DrawEmblem(image, 0, 0, emblem, size, scaleX, scaleY, false);
			else
				DrawEmblem(image, 0, 0, emblem, size, scaleX, scaleY, true);
			// Coating darkens only the two top and two bottom rows: the outer rows by 140/255 and
			// the next rows by 180/255. Alpha is left unchanged.
			if (surface == 1)
			{ //コーティング
				int[] alphas = new int[]{140, 180};
				for (int x = 0; x < scaleWidth; x++)
				{
					for (int i = 0; i < alphas.Length; i++)
					{
						int alpha = alphas[i];

						UnityEngine.Color pixel = image.GetPixel(x, i);
						pixel.r = (pixel.r * alpha / 255);
						pixel.g = (pixel.g * alpha / 255);
						pixel.b = (pixel.b * alpha / 255);
						image.SetPixel(x, i, pixel);

						pixel = image.GetPixel(x, scaleHeight - 1 - i);
						pixel.r = (pixel.r * alpha / 255);
						pixel.g = (pixel.g * alpha / 255);
						pixel.b = (pixel.b * alpha / 255);
						image.SetPixel(x, scaleHeight - 1 - i, pixel);
					}
				}
			}
			else if (surface == 2)
			{ //メタリック
				// Metallic applies a vertical ramp. For scaleHeight 10, row 0 gets 120/255, row 4
				// gets 200/255, and row 7 computes 260, which is capped to 255.
				for (int x = 0; x < scaleWidth; x++)
				{
					for (int y = 0; y < scaleHeight; y++)
					{
					  int alpha = (100 + 200 * (y + 1) / scaleHeight);
					  if (alpha > 255)
					    alpha = 255;

						UnityEngine.Color pixel = image.GetPixel(x, y);
						pixel.r = (pixel.r * alpha / 255);
						pixel.g = (pixel.g * alpha / 255);
						pixel.b = (pixel.b * alpha / 255);
						image.SetPixel(x, y, pixel);
					}
				}
			}

			// A new entry goes to the front. Past 20 entries the last one is disposed, so an Image
			// returned earlier can become disposed after enough later creations.
			emblemBuffer_.InsertElementAt(new object[]{image, new int[]{emblem, type, size, surface, scaleX, scaleY}}, 0);
			if (emblemBuffer_.Size() > 20)
			{ //古いのを削除
				object[] ary = (object[])emblemBuffer_.LastElement();
				Image last = (Image)ary[0];
				last.Dispose();
				last = null;
				emblemBuffer_.RemoveElementAt(emblemBuffer_.Size() - 1);
			}

			return image;
		}

		public int[] AddVapour(game.field.Viewport view, int x1, int y1, int h1, int z1, int x2, int y2, int h2, int z2)
		{
			return AddVapour(view, x1, y1, h1, z1, x2, y2, h2, z2, 100, 0);
		}

		public int[] AddVapour(game.field.Viewport view, int x1, int y1, int h1, int z1, int x2, int y2, int h2, int z2, int scale)
		{
			return AddVapour(view, x1, y1, h1, z1, x2, y2, h2, z2, scale, 0);
		}

		/// <summary>
		/// Reuses the first pooled record if any, otherwise allocates one. Slots 0–3 hold x1, y1,
		/// h1, z1; slots 4–7 hold the second point; 8 holds scale; 9 holds frame; 10 is set to 1;
		/// 11 holds the viewport id, or -1 without a view. The live record is returned.
		/// </summary>
		public int[] AddVapour(game.field.Viewport view, int x1, int y1, int h1, int z1, int x2, int y2, int h2, int z2, int scale, int frame)
		{
			int[] p = null;
			if (vapourBuffer_.Size() == 0)
				p = new int[12];
			else
			{
				p = (int[])vapourBuffer_.FirstElement();
				vapourBuffer_.RemoveElementAt(0);
			}

			vapourList_.AddElement(p);
			p[0] = x1;
			p[1] = y1;
			p[2] = h1;
			p[3] = z1;
			p[4] = x2;
			p[5] = y2;
			p[6] = h2;
			p[7] = z2;
			p[8] = scale;
			p[9] = frame;
			p[10] = 1;
			p[11] = view != null ? view.id_ : -1;
			return p;
		}

		/// <summary>
		/// Walks backwards so removing index i does not skip the next record. A record added at
		/// frame 0 is returned to the pool on the 31st update, when frame exceeds 30.
		/// </summary>
		public void UpdateVapour()
		{
			for (int i = vapourList_.Size() - 1; i >= 0; i--)
			{
				int[] t = (int[])vapourList_.ElementAt(i);
				t[9]++; //frame
				if (t[9] > 30) 
				{
					vapourList_.RemoveElementAt(i);
					vapourBuffer_.AddElement(t);
				}
			}
		}

		/// <summary>
		/// Without a view, only records with id -1 are drawn, in plain offset coordinates where
		/// height is subtracted from y. A trail is skipped only when both ends are left of -10 or
		/// both are right of 250. The end point is packed from two shorts, so coordinates are
		/// truncated to 16 bits.
		/// </summary>
		public void RenderVapour(game.field.Viewport view, int ofsX, int ofsY)
		{
			if (view == null)
			{
				for (int i = 0; i < vapourList_.Size(); i++)
				{
					int[] t = (int[])vapourList_.ElementAt(i);
					if (t[11] != -1)
						continue;
					int tx = ofsX + t[4];
					int ty = ofsY + t[5] - t[6];
					int ox = ofsX + t[0];
					int oy = ofsY + t[1] - t[2];
					if ((tx < -10 && ox < -10) || (250 < tx && 250 < ox))
						continue;
					InsertGameObject(0, 17, i, t[3], BitUtil.Join((short)tx, (short)ty), t[9], ox, oy);
				}
				return;
			}

			int[] viewRect = view.GetViewRect();
			int borderLeft = viewRect[0];
			int borderRight = viewRect[0] + viewRect[2];

			for (int i = 0; i < vapourList_.Size(); i++)
			{
				int[] t = (int[])vapourList_.ElementAt(i);
				if (t[11] != view.id_)
					continue;
				int tx = ofsX + t[4];
				int ty = ofsY + t[5] - t[6];
				int ox = ofsX + t[0];
				int oy = ofsY + t[1] - t[2];
				int scale = t[8];

				// The first three camera_ values serve as the perspective center. The record's
				// scale is multiplied by the projected percentage, and trails outside 1..400 are
				// dropped; the unprojected tx and ox above are overwritten here.
				float[] pos = GetPerspectiveRender(t[0], t[1], t[2], view.camera_[0], view.camera_[1], view.camera_[2]);
				ox = (int)(ofsX + pos[0]);
				oy = (int)(ofsY + pos[1] - pos[2]);
				scale = (int)(pos[3] * t[8] / 100);
				if (scale < 1 || 400 < scale)
					continue;

				pos = GetPerspectiveRender(t[4], t[5], t[6], view.camera_[0], view.camera_[1], view.camera_[2]);
				tx = (int)(ofsX + pos[0]);
				ty = (int)(ofsY + pos[1] - pos[2]);

				// Culling uses the view rectangle with a 10-pixel margin, and a trail survives if
				// either end is inside it.
				if ((tx < borderLeft - 10 && ox < borderLeft - 10) || (borderRight + 10 < tx && borderRight + 10 < ox))
					continue;
				InsertGameObject(0, 17, i, t[3], BitUtil.Join((short)tx, (short)ty), t[9], ox, oy, 0, -1, scale, scale, 0);
			}
		}

		/// <summary>
		/// 全てのエフェクトを消去する
		/// </summary>
		public void ClearVapour()
		{
			// Every active record goes back to the pool, and each fighter in fighters_ resets its
			// own vapour state.
			for (int i = 0; i < vapourList_.Size(); i++)
			{
				vapourBuffer_.AddElement(vapourList_.ElementAt(i));
			}
			vapourList_.RemoveAllElements();
			for (int i = 0; i < fighters_.Size(); i++)
			{
				game.Fighter fighter = (game.Fighter)fighters_.ElementAt(i);
				fighter.InitVapour();
			}
		}

		/// <summary>
		/// 全てのエフェクトを消去する
		/// </summary>
		public void ClearVapour(game.field.Viewport view)
		{
			// Only records for this viewport, or id -1 for null, are pooled. With a null view,
			// fighters are left untouched.
			int id = (view != null ? view.id_ : -1);
			for (int i = vapourList_.Size() - 1; i >= 0; i--)
			{
				int[] t = (int[])vapourList_.ElementAt(i);
				if (t[11] == id)
				{
					vapourList_.RemoveElementAt(i);
					vapourBuffer_.AddElement(t);
				}
			}

			if (view == null)
				return;
			for (int i = 0; i < view.units_.Size(); i++)
			{
				game.field.FieldUnit unit = (game.field.FieldUnit)view.units_.ElementAt(i);
				if (unit.fighter_ != null)
				{
					unit.fighter_.InitVapour();
				}
			}
		}
		
		/// <summary>
		/// On weak draw devices the whole rectangle is filled with the end color. Otherwise each of
		/// the h rows gets its own color from Graph.Easing at step y - y1 of h; the parameter y
		/// doubles as the loop counter.
		/// </summary>
		public static void FillGradientRect(Graphics g, int x, int y, int w, int h, int red1, int green1, int blue1, int red2, int green2, int blue2, int easing = 0)
		{
			if (bririlin.unity.native.KairoPlugin.IsWeakDrawDevice())
			{
				g.SetColor(red2, green2, blue2);
				g.FillRect(x, y, w, h);
				return;
			}
			int y1 = y;
			int y2 = y + h - 1;
			for (; y <= y2; y++)
			{
				int red = bririlin.unity.graph.Graph.Easing(red1, red2, h, (y - y1), easing);
				int green = bririlin.unity.graph.Graph.Easing(green1, green2, h, (y - y1), easing);
				int blue = bririlin.unity.graph.Graph.Easing(blue1, blue2, h, (y - y1), easing);
				g.SetColor(red, green, blue);
				g.FillRect(x, y, w, 1);
			}
		}
	
		/// <summary>
		/// Same row-by-row fill for ARGB ints. Colors are converted to float channels so alpha is
		/// eased together with red, green and blue.
		/// </summary>
		public static void FillGradientRect(Graphics g, int x, int y, int w, int h, int color1, int color2, int easing = 0)
		{
			UnityEngine.Color color1_ = Graphics.ArgbToColor(color1);
			UnityEngine.Color color2_ = Graphics.ArgbToColor(color2);

			if (bririlin.unity.native.KairoPlugin.IsWeakDrawDevice())
			{
				g.SetColor(Graphics.ColorToArgb(new UnityEngine.Color(color2_.r, color2_.g, color2_.b, color2_.a)));
				g.FillRect(x, y, w, h);
				return;
			}

			int y1 = y;
			int y2 = y + h - 1;
			for (; y <= y2; y++)
			{
				float a = bririlin.unity.graph.Graph.Easing(color1_.a, color2_.a, h, (y - y1), easing);
				float red = bririlin.unity.graph.Graph.Easing(color1_.r, color2_.r, h, (y - y1), easing);
				float green = bririlin.unity.graph.Graph.Easing(color1_.g, color2_.g, h, (y - y1), easing);
				float blue = bririlin.unity.graph.Graph.Easing(color1_.b, color2_.b, h, (y - y1), easing);
				g.SetColor(Graphics.ColorToArgb(new UnityEngine.Color(red, green, blue, a)));
				g.FillRect(x, y, w, 1);
			}
		}

		/// <summary>
		/// Identical to FillGradientRect except that interpolation goes through Util.Easing2.
		/// </summary>
		public static void FillGradientRect2(Graphics g, int x, int y, int w, int h, int color1, int color2, int easing = 0)
		{
			UnityEngine.Color color1_ = Graphics.ArgbToColor(color1);
			UnityEngine.Color color2_ = Graphics.ArgbToColor(color2);

			if (bririlin.unity.native.KairoPlugin.IsWeakDrawDevice())
			{
				g.SetColor(Graphics.ColorToArgb(new UnityEngine.Color(color2_.r, color2_.g, color2_.b, color2_.a)));
				g.FillRect(x, y, w, h);
				return;
			}

			int y1 = y;
			int y2 = y + h - 1;
			for (; y <= y2; y++)
			{
				float a = Util.Easing2(color1_.a, color2_.a, h, (y - y1), easing);
				float red = Util.Easing2(color1_.r, color2_.r, h, (y - y1), easing);
				float green = Util.Easing2(color1_.g, color2_.g, h, (y - y1), easing);
				float blue = Util.Easing2(color1_.b, color2_.b, h, (y - y1), easing);
				g.SetColor(Graphics.ColorToArgb(new UnityEngine.Color(red, green, blue, a)));
				g.FillRect(x, y, w, 1);
			}
		}

		/// <summary>
		/// 基地の陣形の最大数
		/// </summary>
		public int GetFormationMax()
		{
			return 4;
		}

		/// <summary>
		/// Returns the shared pt3_ buffer, which the next call overwrites.
		/// </summary>
		public float[] GetPerspectivePoint(float x, float h, float y, float cx, float cy, float ch)
		{
			GetPerspectivePoint(x, h, y, cx, cy, ch, pt3_);
			return pt3_;
		}

		/// <summary>
		/// The eye sits 208.05 above the look point (cx, cy, ch). The up vector works out to (0,
		/// 208.05, 0) before normalizing, giving (0, 1, 0). Matrix rows 0–2 transform (x, h, y) in
		/// that order. Screen x and y are the center plus view coordinates times SCALE divided by
		/// depth, and depth is returned in slot 2; a depth of 0 divides by zero.
		/// </summary>
		public float[] GetPerspectivePoint(float x, float h, float y, float cx, float cy, float ch, float[] output)
		{
			float[] last = getPerspectivePoints_last;
			if (last == null || last[0] != cx || last[1] != cy || last[2] != ch)
			{
				if (last == null)
					last = new float[3];
				last[0] = cx;
				last[1] = cy;
				last[2] = ch; //カメラの高さ
				tmpPos_.Set(cx, cy, 208.05f + ch);
				tmpLook_.Set(cx, cy, ch);
				tmpUp_.Set(0, -(tmpLook_.z_ - tmpPos_.z_), tmpLook_.y_ - tmpPos_.y_);
				tmpUp_.Normalize();
				tmpTrans_.LookAt(tmpPos_, tmpLook_, tmpUp_);
			}

			tmpTrans_.Get(tmpTransMatrix_);
			float[] mat = tmpTransMatrix_;
			float vx = mat[0] * x + mat[1] * h + mat[2] * y + mat[3];
			float vy = mat[4] * x + mat[5] * h + mat[6] * y + mat[7];
			float z = mat[8] * x + mat[9] * h + mat[10] * y + mat[11];
			output[0] = cx + vx * SCALE / z;
			output[1] = cy + vy * SCALE / z;
			output[2] = z;
			return output;
		}

		/// <summary>
		/// Recenters on the camera point and projects with the camera at the origin. It projects a
		/// point 120 units further along x to measure the on-screen size: if those 120 units span
		/// 60 pixels, result[3] is 50. The width is truncated to int before scaling. x2 is read
		/// before the second call reuses getPerspectiveRender_pos, and the shared result buffer is
		/// returned.
		/// </summary>
		public float[] GetPerspectiveRender(float x, float y, float h, float centerX, float centerY, float centerH)
		{
			x = x - centerX;
			y = y - centerY;
			h = h - centerH;
			float scale = 120;
			float x2 = GetPerspectivePoint(x + scale, h, y, 0, 0, 0, getPerspectiveRender_pos)[0];
			float[] pos = GetPerspectivePoint(x, h, y, 0, 0, 0, getPerspectiveRender_pos);
			float[] result = getPerspectiveRender_result;
			result[0] = pos[0] + centerX;
			result[1] = y + centerY;
			result[2] = -pos[1] + y + centerH;
			result[3] = (int)(x2 - pos[0]) * 100 / scale;
			return result;
		}

		/// <summary>
		/// Linear search that returns the first viewport with a matching id, or null.
		/// </summary>
		public game.field.Viewport GetViewport(int id)
		{
			for (int i = 0; i < viewportList_.Size(); i++)
			{
				game.field.Viewport viewport = ((game.field.Viewport)viewportList_.ElementAt(i));
				if (viewport.id_ == id)
				{
					return viewport;
				}
			}
			return null;
		}

		/// <summary>
		/// アイテムアイコン表示
		/// </summary>
		public void DrawIcon(Graphics g, int x, int y, game.Item item, bool bg = false, bool quality = true)
		{
			// Local coordinates are ended in finally, so early returns and exceptions still
			// restore the graphics state.
			g.BeginLocalCoordination(ref x, ref y);
			try
			{
				if (bg)
				{
					if (item == null)
						resCom_.DrawSeb(g, x, y, 104, 0);
					else
						resCom_.DrawSeb(g, x, y, 104, 1);
				}
				if (item == null)
					return;
				int icon = item.GetData().icon_;
				if (icon == -1)
					return;
				// The quality glow draws the icon scaled 1.15 about (7, 7) inside a 14x14 clip and
				// tinted by quality level. The pushes must be popped in reverse order.
				if (item != null && item.GetQuality() > 0 && quality)
				{
					int q = item.GetQuality();
					g.PushClip(x, y, 14, 14);
					int a = 180;
					g.PushRenderMode(1, a, 255 - a);
					if (q == 1)
						g.PushBlendMode(1, 100, 255, 255, 255);
					else if (q == 2)
						g.PushBlendMode(1, 255, 100, 100, 255);
					g.PushMatrix(Matrix.Scale(1.15f, 1.15f, 7, 7));
					resCom_.DrawSeb(g, x, y, 9, icon);
					g.PopMatrix();
					g.PopBlendMode();
					g.PopRenderMode();
					g.PopClip();
				}
				resCom_.DrawSeb(g, x, y, 9, icon);
				// A faint second pass lightens the icon, then the quality number is drawn at half
				// scale below it.
				if (item != null && item.GetQuality() > 0 && quality)
				{
					g.SetRenderMode(1, 64, 255);
					resCom_.DrawSeb(g, x, y, 9, icon);
					g.SetRenderMode();
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
					DrawNumImage(g, 35/*NUM_IC*/, ";", item.GetQuality(), String.Empty, x, y + 14, 0, 64);
					g.PopMatrix();
				}
			}
			finally
			{
				g.EndLocalCoordination();
			}
		}

		public void DrawIcon(Graphics g, int x, int y, data.ItemData item, bool bg = false)
		{
			// A null ItemData is passed on as icon -1, which selects the empty background frame.
			DrawIcon(g, x, y, (item == null ? -1 : item.icon_), bg);
		}

		public void DrawIcon(Graphics g, int x, int y, int icon, bool bg = false)
		{
			if (bg)
			{
				if (icon == -1)
					resCom_.DrawSeb(g, x, y, 104, 0);
				else
					resCom_.DrawSeb(g, x, y, 104, 1);
			}
			resCom_.DrawSeb(g, x, y, 9, icon);
		}

		public void DrawIcon(Graphics g, int x, int y, data.TechnologyData tech)
		{
			resCom_.DrawSeb(g, x, y, 9, tech.icon_);
			// Technology at level 0 or below is dimmed with a 64-alpha black box over the 26x18
			// icon area.
			if (tech.level_ <= 0)
			{
				g.SetColor(0,0,0,64);
				g.FillRect(x, y, 26, 18);
			}
		}

		public void DrawIcon(Graphics g, int x, int y, game.Parts parts, bool bg = true, bool usable = true, bool level = true, bool quality = true, game.Airplane airplane = null)
		{
			// Unusable parts are drawn under a reduced render mode. The marker at frame 123 is
			// drawn after the mode is popped, so it is not dimmed.
			if (!usable)
				g.PushRenderMode(0, 128, 0);
			if (bg)
			{
				resCom_.DrawSeb(g, x, y, 72, parts == null ? 0 : parts.GetIconBg());
				if (parts != null && airplane != null && airplane.IsArmsBonus(parts))
				{ //攻撃力UPエフェクト
					// The arms bonus effect turns 4 degrees per loopCounter_ tick, so it makes a
					// full turn every 90 ticks.
					g.PushMatrix(Matrix.Rotate((form.FormManager.GetInstance().loopCounter_ * 4) % 360, 0,0));
					resCom_.DrawSeb(g, x+8, y+8, RESCOM_ARMS_UP_EFFECT, 0);
					g.PopMatrix();
				}
			}
			if (parts != null && parts.GetIcon() != -1)
				resCom_.DrawSeb(g, x, y, 71, parts.GetIcon());
			if (parts != null && parts.attribute_ != -1 &&  parts.IsArms())
			{
				int icon = attributeData_[parts.attribute_].armsIcon_;
				if (icon != -1)
					resCom_.DrawSeb(g, x-1, y, 76, icon);
			}
			if (parts != null && level)
			{
				g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0, 0));
				resCom_.DrawSeb(g, x-1, y+16-6, RESCOM_ICON_LEVEL, 0);
				DrawNumImage(g, RESCOM_NUM_ICON_LEVEL/*NUM_PICON_LEVEL*/, parts.level_, x-1 + 7, y+16-6, 0, 0);
				g.PopMatrix();
			}
			if (parts != null && parts.quality_ > 0 && quality)
			{
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
				for (int i = 0; i < parts.quality_; i++)
				{
					// Quality pips are spaced 3.5 apart in half-scale space, one per quality
					// level.
					resCom_.DrawSeb(g, x-2 + i * 3.5f, y+16-10, 73, 0);
				}
				g.PopMatrix();
			}
			if (!usable)
				g.PopRenderMode();
			if (!usable && parts != null)
				resCom_.DrawSeb(g, x+3, y+3, 123, 0);
		}

		public void DrawIcon(Graphics g, int x, int y, data.PartsData parts, bool bg = true, game.Airplane airplane = null)
		{
			if (bg)
			{
				resCom_.DrawSeb(g, x, y, 72, parts == null ? 0 : parts.GetIconBg());
			}
			if (parts == null || parts.GetIcon() == -1)
				return;
			if (parts != null)
				resCom_.DrawSeb(g, x, y, 71, parts.GetIcon());
		}

		/// <summary>
		/// Like the overload above, but the arms attribute icon comes from the attribute argument
		/// instead of a Parts instance.
		/// </summary>
		public void DrawIcon(Graphics g, int x, int y, data.PartsData parts, bool bg, int attribute, game.Airplane airplane = null)
		{
			if (bg)
			{
				resCom_.DrawSeb(g, x, y, 72, parts == null ? 0 : parts.GetIconBg());
			}
			if (parts == null || parts.GetIcon() == -1)
				return;
			if (parts != null)
				resCom_.DrawSeb(g, x, y, 71, parts.GetIcon());
			if (parts != null && attribute != -1 && parts.IsArms())
			{
				int icon = attributeData_[attribute].armsIcon_;
				if (icon != -1)
					resCom_.DrawSeb(g, x, y, 76, icon);
			}
		}

		public void DrawIconMagazine(Graphics g, int x, int y, game.Parts parts, bool usable = true, bool level = true, bool quality = true, game.Airplane airplane = null)
		{
			g.BeginLocalCoordination(ref x, ref y);
			if (!usable)
				g.PushRenderMode(0, 128, 0);
			{
				// Magazine backgrounds use frames 5 onward, and frame 7 replaces them when the
				// airplane has an arms bonus for these parts.
				int bg = 5 + (parts == null ? 0 : parts.GetIconBg());
				if (parts != null && airplane != null && airplane.IsArmsBonus(parts))
					bg = 7;
				resCom_.DrawSeb(g, x, y, 72, bg);
			}
			if (parts != null && airplane != null && airplane.IsArmsBonus(parts))
			{ //攻撃力UPエフェクト
				g.PushMatrix(Matrix.Rotate((form.FormManager.GetInstance().loopCounter_ * 4) % 360, 0,0));
				resCom_.DrawSeb(g, x+8, y+8, RESCOM_ARMS_UP_EFFECT, 0);
				g.PopMatrix();
			}
			if (parts != null)
			{
				if (parts.GetIcon() != -1)
					resCom_.DrawSeb(g, x, y, 71, parts.GetIcon());
				if (parts.attribute_ != -1 && parts.IsArms())
				{
					int icon = attributeData_[parts.attribute_].armsIcon_;
					if (icon != -1)
						resCom_.DrawSeb(g, x, y, 76, icon);
				}
				if (parts != null && level)
				{
					g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0, 0));
					resCom_.DrawSeb(g, x-1, y+16-6, RESCOM_ICON_LEVEL, 0);
					DrawNumImage(g, RESCOM_NUM_ICON_LEVEL/*NUM_PICON_LEVEL*/, parts.level_, x-1 + 7, y+16-6, 0, 0);
					g.PopMatrix();
				}
				if (parts != null && parts.quality_ > 0 && quality)
				{
					g.PushMatrix(Matrix.Scale(0.34f, 0.34f, 0, 0));
					for (int i = 0; i < parts.quality_; i++)
					{
						resCom_.DrawSeb(g, x-2 + i * 3.5f, y+16-10, 73, 0);
					}
					g.PopMatrix();
				}
				resCom_.DrawSeb(g, x+16, y+1, 166, 0);
				int spVol = parts.GetSpeck(10);
				int useMax = parts.GetUseMax();
				int useNum = parts.useNum_;
				// With capacity 6 or less, one pip per use is stacked upward every 2 pixels,
				// filled while i is below useNum. Larger capacities draw eased bars of 1 to 12
				// pixels instead: magenta for the maximum and green for the remaining uses.
				if (spVol <= 6)
				{
					for (int i = 0; i < useMax; i++)
					{
						resCom_.DrawSeb(g, x+16+1, y+16-4-i*2, 166, (i < useNum ? 1 : 2));
					}
				}
				else
				{
					if (useMax > 0)
					{
						int v1 = bririlin.unity.graph.Graph.Easing(1, 12, spVol - 1, useMax - 1, 0);
						g.SetColor(239,44,196);
						g.FillRect(x+16+1, y+16-2 -v1, 2, v1);
					}
					if (useNum > 0)
					{
						int v2 = bririlin.unity.graph.Graph.Easing(1, 12, spVol - 1, useNum - 1, 0);
						g.SetColor(20,250,0);
						g.FillRect(x+16+1, y+16-2 -v2, 2, v2);
					}
				}
			}
			if (!usable)
				g.PopRenderMode();
			if (!usable && parts != null)
				resCom_.DrawSeb(g, x+3, y+3, 123, 0);
			g.EndLocalCoordination();
		}

		public void DrawIcon(Graphics g, int x, int y, data.AirplaneData plane, bool flight = true, int width = 16, int height = 16)
		{
			// Wraps the data in a fresh Airplane so the airplane drawing overload can be reused.
			game.Airplane p = new game.Airplane();
			p.Init(plane);
			DrawIcon(g, x, y, p, flight, false, false, width, height);
		}
	}
}
