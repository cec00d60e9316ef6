/*
 * Renders one depth-sorted list of game objects, and holds the drawing and rectangle helpers that
 * this rendering uses. DrawZSortObjects walks packed int records and filters them by type bit and
 * by the current blend state. For each record it pushes a render mode, a blend mode and a matrix
 * as needed, dispatches on the record type to sprite, fighter, effect, number or UI drawers, and
 * then pops what it pushed. GetResource maps a record type to its sprite resource, and DrawEffect
 * and DrawNumImage draw effect fills, names and sprite digits. The rectangle helpers return shared
 * arrays that the next call overwrites, and the popup overloads fill in defaults before buffering
 * one record.
 */
namespace main
{
	using System;
	using form;
	using game;
	using game.field;
	using bririlin.unity.graphics;
	using bririlin.unity.graph;
	using bririlin.unity.m3d4.util3d;
	using bririlin.unity.ui;
	using bririlin.unity.util;

	public partial class AppData : SaveRecorder
	{
		/**
		 * ゲーム内で配置されるオブジェクトの描画を行います。
		 * @param g Graphics
		 * @param zlist 深度リストの番号
		 * @param typeBits 描画するオブジェクトの種類のビット
		 * @param useDepth Zバッファを使用する場合はtrue
		 */
		public void DrawZSortObjects(Graphics g, int zlist, int typeBits, bool useDepth = false)
		{
			data.Character character = null;
			Airplane airplane = null;
			Fighter fighter = null;

			// True when the graphics already has a render mode other than the default (operator 0
			// with a source ratio of 255). Records flagged with bit 1 of obj[7] are skipped in
			// that state.
			bool renderModeChanged = g.GetRenderModeOperator() != 0
				|| g.GetRenderModeSrcRatio() != 255;

			bool highQuality = save_ == null || (int)save_.ints[8] == QUALITY_HIGH;

			// Only the first gameObjectSize_[zlist] entries are read; any later slots in the array
			// are ignored.
			int listSize = gameObjectSize_[zlist];
			int[][] objs = gameObjects_[zlist];
			MeshManager mesh = g.GetMeshManager();
			for (int i = 0; i < listSize; i++) {
				int[] obj = objs[i];
				// Record layout as used below: obj[0] type, obj[1] index or packed argument,
				// obj[2] depth, obj[3] sprite, obj[4] frame or a per-type value, obj[5] and obj[6]
				// position, obj[7] flags, obj[8] layer selector, obj[9] to obj[13] transform,
				// obj[14] render mode, obj[15] blend.
				int objType = obj[0];

				// Each type is selected by its own bit. For example, typeBits with bit 11 set lets
				// type 11 fighter records through.
				if (!BitUtil.Check(typeBits, 1 << objType))
					continue;

				bool onlyBlend = BitUtil.Check(obj[7], 1);
				if (onlyBlend && renderModeChanged)
					continue;

				// Bit 2 of obj[7] hides the record while render operator 1 is active with a source
				// ratio below 255.
				if ((obj[7] & 2) != 0 && g.GetRenderModeOperator()
					== 1 && g.GetRenderModeSrcRatio() < 255)
					continue;

				if (onlyBlend) {
					// Blend-only records draw with operator 0 at source ratio 96. The finally
					// block pops this mode because onlyBlend is true.
					g.PushRenderMode(0, 96, 0);
				}
				else if (obj[14] != 255) {
					// obj[14] packs a render mode and an alpha as mode * 1000 + alpha;
					// 255 means no override. Any mode other than 0, 1 or 2 pushes nothing, yet the
					// finally block still pops, so only those three modes may be encoded.
					int renderMode = obj[14] / 1000;
					int alpha = obj[14] % 1000;
					if (renderMode == 0)
						g.PushRenderMode(1, alpha, 255 - alpha);
					else if (renderMode == 1)
						g.PushRenderMode(0, alpha, 0);
					else if (renderMode == 2)
						g.PushRenderMode(1, alpha, 255);
				}

				// Set only when a matrix is pushed, so that finally pops the matrix exactly once.
				bool shadowSrcAlpha = false;
				/* カスタムブレンドの場合 */
				bool enchantCustomBlend = false;

				// Everything pushed from here on is popped in finally, in the order blend, matrix,
				// render mode. Because this runs even when a draw throws, one failing record
				// cannot leave the graphics stacks unbalanced for the records after it.
				try {
					/* 必要になれば拡縮・回転・位置移動を加味します。 */
					if (obj[9] != 0 || obj[10] != 100 || obj[11] != 100 ||
						obj[12] != 0 || obj[13] != 0) {
						// obj[9] is rotation in hundredths, obj[10] and obj[11] are scale in
						// percent, and obj[12] and obj[13] are translation. For example,
						// obj[10]=150 scales x by 1.5, and obj[9]=4500 passes 45 to PostRotate.
						Matrix m = new Matrix();
						m.PostTranslate(obj[12], obj[13]);
						m.PostScale(obj[10] / 100f, obj[11] / 100f);
						m.PostRotate(obj[9] / 100f);
						g.PushMatrix(m);
						shadowSrcAlpha = true;
					}

					// A nonzero obj[15] pushes blend mode 1 with that value, and the flag makes
					// finally pop it.
					if (obj[15] != 0) {
						g.PushBlendMode(1, obj[15]);
						enchantCustomBlend = true;
					}

					/* 深度をセットします */
					if (useDepth)
						mesh.SetDepth(obj[2]);

					switch (objType) {
						case 0: {
							/**
							 * 吹き出しを描画します。
							 */
							DrawFukidashi(g, obj[5], obj[6], obj[4], obj[8]);
							break;
						}

						case 2:
						case 5:
						{
							/**
							 * 人型キャラを描画
							 */
							if (objType == 2)
								DrawHuman(g, obj[5], obj[6], obj[3], obj[4], obj[1], obj[7], 0, obj[8]);
							else if (objType == 5)
								DrawResident(g, obj[5], obj[6], obj[3], obj[4], characters_[obj[1]], obj[8]);
							break;
						}
						case 3:
						case 6:
						case 7:
						case 9:
						case 8:
						case 10:
						case 23:
						case 25:
						{
							ResourceManager res;

							res = GetResource(objType);
							Seb seb = res.seb[obj[3]];
							// obj[8] = -1 draws every layer of the frame. Otherwise GetLayerRange
							// returns an inclusive first and last layer, and each layer in that
							// range is drawn in turn.
							if (obj[8] == -1)
								seb.DrawFrame(g, obj[5], obj[6], res.img, obj[4]);
							else {
								int[] range = GetLayerRange(obj[8]);
								for (int l = range[0]; l <= range[1]; l++)
									seb.DrawFrame(g, obj[5], obj[6], res.img, obj[4], l);
							}
							break;
						}
						case 4:
						{
							if (obj[8] == -1) {
								// Under the zh-CN language code, sprite 124 is replaced by a fixed
								// bold string drawn with font 8. The font is popped straight away.
								if (Language.GetLanguageCode() == "zh-CN" && obj[3] == 124) {
									g.PushFont(8);
									g.SetColor(252, 224, 154);
									g.DrawStringBold("失误", obj[5], obj[6], -8388608);
									g.PopFont();
								}
								else {
									resCom_.seb[obj[3]].DrawFrame(g, obj[5], obj[6], resCom_.img, obj[4]);
								}
							}
							else {
								int[] range = GetLayerRange(obj[8]);
								for (int l = range[0]; l <= range[1]; l++)
									resCom_.seb[obj[3]].DrawFrame(g, obj[5], obj[6], resCom_.img, obj[4], l);
							}
							break;
						}
						case 35:
						{
							Seb stageSeb = resStage_.seb[obj[3]];
							// The strip is as wide as the frame's bounding rect and obj[8] tall,
							// and it repeats only vertically.
							stageSeb.DrawRect(g, obj[5], obj[6], stageSeb.GetBRect(obj[4]).Width, obj[8], obj[4], Seb.WrapModes.None, Seb.WrapModes.Repeat);
							break;
						}
						case 11:
						{
							// obj[1] is an index into fighters_.
							fighter = (Fighter)fighters_.ElementAt(obj[1]);
							if (obj[8] == -1) {
								DrawFighter(g, obj[5], obj[6], fighter, obj[4], false);
							} else {
								int[] range = GetLayerRange(obj[8]);
								DrawFighter(g, obj[5], obj[6], fighter, obj[4], false, range[0], range[1]);
							}
							break;
						}
						case 12: {
							fighter = (Fighter)fighters_.ElementAt(obj[1]);

							// obj[4] = -1 suppresses the shadow. Otherwise the shadow's
							// destination ratio is derived from the fighter's h_ through
							// GetShadowAlpha and is popped right after drawing.
							if (obj[4] != -1) {
								g.PushRenderMode(1, 0, 255 - Fighter.GetShadowAlpha((int)fighter.h_));

								if (fighter.airplane_ != null && fighter.airplane_.GetRenderData().shadow_[0] != -1) {
									/* 影 */
									int[] shadow = fighter.airplane_.GetRenderData().shadow_;
									int[] offset = fighter.GetCoordOffset();
									int[] rect = fighter.GetRenderRect();
									// The shadow sprite 87, frame shadow[0], is centred on the
									// render rect minus the coordinate offset, and it keeps the
									// record's y.
									resCom_.DrawSeb(g, obj[5] + rect[0] + rect[2] / 2 - offset[0], obj[6], 87, shadow[0]);
								}
								else {
									if (obj[8] == -1) {
										DrawFighter(g, obj[5], obj[6], fighter, obj[4], true);
									} else {
										int[] range = GetLayerRange(obj[8]);
										DrawFighter(g, obj[5], obj[6], fighter, obj[4], true, range[0], range[1]);
									}
								}

								g.PopRenderMode();
							}
							break;
						}
						case 13:
						case 14:
						case 16:
						{
							/**
							 * パーツ、ビーム、エフェクトを描画
							 */
							ResourceManager res = GetResource(objType);
							res.DrawSeb(g, obj[5], obj[6], obj[3], obj[4]);
							break;
						}
						case 15: {
							/**
							 * エンブレムを描画
							 */
							int type;
							// The emblem type is read from bits 16 to 23 of obj[4] only when
							// SURFACE_ENABLE is set; otherwise it is 0.
							if (DebugForm.SURFACE_ENABLE)
								type = (obj[4] & 0xff0000) >> 16;
							else
								type = 0;

							// obj[3] and obj[4] each pack two byte arguments. For example,
							// obj[3]=0x0203 yields 2 and 3.
							Image img = GetEmblemImage(obj[1], ((obj[3] & 0xff00) >> 8), ((obj[3] & 0xff) >> 0), type, ((obj[4] & 0xff00) >> 8), ((obj[4] & 0xff) >> 0));

							if (img != null) {
								int mode = g.GetRenderModeOperator();
								int src = g.GetRenderModeSrcRatio();
								int dst = g.GetRenderModeDstRatio();

								// Emblems push their own 220/35 mode only when the current mode is
								// operator 0 at full source ratio. Under any other mode they draw
								// with the inherited mode, and the pop is guarded by the same
								// test.
								if (mode == 0 && src >= 255) {
									g.PushRenderMode(1, 220, 35);
								}

								g.DrawImage(img, obj[5], obj[6]);

								if (mode == 0 && src >= 255) {
									g.PopRenderMode();
								}
							}
							break;
						}
						case 17: {
							/**
							 * ロックオン線を描画
							 */
							short[] arg = BitUtil.Split(obj[3]);
							float x_dlt = -(arg[1] - obj[6]);
							float y_dlt = arg[0] - obj[5];
							float dist = FastMath.Sqrt(x_dlt * x_dlt + y_dlt * y_dlt);
							x_dlt = x_dlt / dist;
							y_dlt = y_dlt / dist;
							x_dlt = (int)(x_dlt * 1.15f * ClampMax(obj[10], 100) / 100f);
							y_dlt = (int)(y_dlt * 1.15f * ClampMax(obj[11], 100) / 100f);

							// The line runs from the record position to the end point packed into
							// obj[3], with arg[0] as x and arg[1] as y. Its alpha eases from 200
							// to 0, with obj[4] as the time.
							int alpha = Graph.Easing(200, 0, 30, obj[4], 60);
							g.PushRenderMode(1, alpha, 255 - alpha);
							g.SetColor(255, 255, 255);
							g.DrawLine(obj[5], obj[6], arg[0], arg[1], 1f);
							g.PopRenderMode();
							break;
						}
						case 18: {
							// 明るさを点滅させながら上げます
							int brightness = Graph.Easing(0, 80, 40, obj[4], -50);
							// Odd values of obj[4] add 20, which makes the brightness flicker on
							// alternate frames.
							brightness += obj[4] % 2 * 20;
							// 0 - 100 - 0 で2つのフレームを入れ替えます
							int blend = Graph.Easing(0, 200, 80, obj[4] % 80, 0);
							// Values above 100 fold back, so 150 becomes 50, giving a 0 to 100 to
							// 0 cycle every 80 steps.
							if (blend > 100)
								blend = 100 - (blend - 100);

							// Frames 0 and 1 split the brightness by blend. For example,
							// brightness 80 with blend 25 gives a = 20 for frame 0 and a = 60 for
							// frame 1.
							int a = brightness * blend / 100;
							g.PushRenderMode(1, a, 255 - a * 75 / 100);
							resCom_.DrawSeb(g, obj[5], obj[6], obj[3], 0);
							g.PopRenderMode();
							a = brightness * (100 - blend) / 100;
							g.PushRenderMode(1, a, 255 - a * 75 / 100);
							resCom_.DrawSeb(g, obj[5], obj[6], obj[3], 1);
							g.PopRenderMode();
							break;
						}
						case 21:
							// The upper 16 bits of obj[3] hold the number, and a low byte of 1
							// selects digit sprite 135 plus an extra anchor sprite; any other
							// value selects 134.
							int high = (obj[3] >> 16) & 0xffff;
							bool b = (obj[3] & 0xff) == 1;
							if (b) {
								resBattle_.DrawSebAnchor(g, obj[5], obj[6] - 1, 6, 0, 66);
							}
							DrawNumImage(g, b ? 135 : 134, high, obj[5], obj[6], 0, 2);
							break;
						case 22:
							// obj[1] indexes the argument buffer belonging to this same z list.
							DrawCart(g, obj[5], obj[6], (Parts)gameObjectArguments_[zlist].ElementAt(obj[1]), false);
							break;
						case 24: {
							/**
							 * エフェクトを描画
							 * args[1] = エフェクトのインデックス
							 * args[4] = フレーム
							 */
							Effect ef = (Effect)effectObjectBuffer_.ElementAt(obj[1]);
							if (ef.image_ != null) {
								int frame = obj[4];
								// When the Check(1) test fails and the image is a sprite
								// (image[0]==1), the frame is clamped to the sprite's last frame,
								// so it holds rather than running past the end.
								if (!ef.Check(1) && ef.image_[0] == 1) {
										frame = ClampMax(obj[4], resEffect_.seb[ef.image_[1]].GetMaxFrame() - 1);
								}
								DrawEffect(g, ef.view_, obj[5], obj[6], ef, ef.image_, frame);
							}
							break;
						}
						case 26: {
							/**
							 * ラボの進捗と残りの時間表示
							 * args[1] = 生産ラボ位置のタイルの位置
							 */
							int laboX = ((obj[1] >> 16) & 0xffff);
							int laboY = (obj[1] & 0xffff);
							// The ratio, out of 100, is scaled to per-mille for the inner bar
							// below. For example, 45 becomes 450 of 1000.
							int laboRatio =	hangar_.floors_[laboY][laboX].laboTask_.GetProgressRatio();

							// 外枠
							resGame_.DrawSeb(g, obj[5] - 40, obj[6] - 8, 73, 0);
							// 内側
							DrawSeb(g, obj[5] - 40 + 1, obj[6] - 8 + 1, resGame_.seb[73], resGame_.img, 1, laboRatio * 1000 / 100, 1000);
							// タイマー
							DrawNumTime(g, obj[5] + 5 + 4 + 10, obj[6] - 8, hangar_.floors_[laboY][laboX].laboTask_.GetRemainingTime(), 4);
							break;
						}
						case 27: {
							/**
							 * フラッシュのアニメーションを描画
							 * args[3] = anim
							 * args[4] = アニメの時間
							 */
							int[] sprite = resHangar_.seb[obj[3]].GetSprite(0, 0);
							// anim grows from 0 to the sprite height sprite[5] over 30 steps. A
							// 2-row band is drawn first, then, one pixel lower, anim-2 rows taken
							// from the bottom of the source rect.
							int anim = Graph.Easing(0, sprite[5], 30, obj[4], 0);
							if(anim > 0) {
								g.DrawImage(resHangar_.img[sprite[1]], obj[5] + sprite[6], obj[6] + sprite[7], sprite[2], sprite[3], sprite[4], 2);

								anim = anim - 2;

								if (anim > 0)
									g.DrawImage(resHangar_.img[sprite[1]], obj[5] + sprite[6], obj[6] + sprite[7] + 1, sprite[2], sprite[3] + sprite[5] - anim, sprite[4], anim);
							}

							/**
							 * ラボのメッセージを表示する。
							 */
							game.room.HangarFloor laboFloor = hangar_.SearchFloor(3, obj[1]);
							// The labo message appears only once obj[4] reaches 32 and the found
							// floor has an active task.
							if (laboFloor != null && laboFloor.laboTask_.type_ != -1 && obj[4] >= 32) {
								DrawLaboMessage(g, obj[5], obj[6], laboFloor);
							}
							break;
						}
						case 28: {
							/**
							 * パーツを描画します。
							 */
							Parts pts = (Parts)gameObjectArguments_[zlist].ElementAt(obj[1]);
							data.PartsData pd = pts.GetData();
							
							// First pass: the part is drawn one pixel lower with render mode (1,
							// 0, 128), clipped to start two pixels above obj[6]. Second pass: the
							// part is drawn raised by obj[4] with the inherited mode.
							g.ClipRect(0, obj[6] - 2, 240, 240, true);
							g.PushRenderMode(1, 0, 128);
							DrawParts(g, obj[5], obj[6] + pd.cartOffset_[1] + 1, pts, 66);
							g.PopRenderMode();
							g.PopClip();
							DrawParts(g, obj[5], obj[6] + pd.cartOffset_[1] - obj[4], pts, 66);
							break;
						}
						case 29: {
							/* マップチップを描画する */
							if (obj[8] == -1) {
								resMapChip_.seb[obj[3]].DrawFrame(g, obj[5], obj[6], resMapChip_.img, obj[4]);
							} else {
								int[] range = GetLayerRange(obj[8]);
								for (int l = range[0]; l <= range[1]; l++)
									resMapChip_.seb[obj[3]].DrawFrame(g, obj[5], obj[6], resMapChip_.img, obj[4], l);
							}
							break;
						}
						case 30: {
							/* 2つ数値をオフセットしながら描画する */
							short[] st = BitUtil.Split(obj[1]);
							// obj[1] splits into two shorts, each used as a single header or
							// footer character around the number in obj[4].
							DrawNumImage(g, obj[3], java.lang.JString.ValueOf((char)st[0]), obj[4], java.lang.JString.ValueOf((char)st[1]), obj[5], obj[6], 0, obj[8]);
							break;
						}
						case 31: {
							DrawIcon(g, obj[5], obj[6], partsData_[obj[1]], false, obj[4]);
							break;
						}
						case 32: {
							/* オート入力のゲージ */
							int width = 10;
							int height = 2;
							int x = obj[5] - width / 2;
							int y = obj[6];

							g.SetColor(0, 22, 41);
							g.FillRect(x - 3, y - 3, width + 6, height + 6);
							g.SetColor(255, 255, 255);
							g.FillRect(x - 2, y - 2, width + 4, height + 4);
							g.SetColor(35, 94, 146);
							g.FillRect(x - 1, y - 1, width + 2, height + 2);

							// obj[4] is a percentage of the 10-pixel bar, so 50 fills 5 pixels
							// inside the three border rects.
							width = (obj[4] * width) / 100;
							g.SetColor(154, 255, 17);
							g.FillRect(x, y, width, height);
							break;
						}
						case 33: {
							fighter = (Fighter)fighters_.ElementAt(obj[1]);
							
							// A fighter that belongs to a unit shows the unit fighter's enchants.
							if (fighter.unit_ != null)
								fighter = fighter.unit_.fighter_;
							
							if (fighter.enchants_.Size() > 0) {
								resCom_.DrawSeb(g, obj[5], obj[6], 94, 0);
								
								g.SetClip(obj[5] - 3, obj[6] - 10, 7, 7);
								if (fighter.enchants_.Size() == 1) {
									Fighter.Enchant e = (Fighter.Enchant)fighter.enchants_.ElementAt(0);
									DrawEnchantMiniIcon(g, obj[5]-3, obj[6]-10, e);
								}
								else if (fighter.enchants_.Size() > 1) {
									int size = fighter.enchants_.Size() * 7;
									// Icons scroll left through a 7-pixel clip, and one extra icon
									// is drawn so the wrap is seamless. For example, 3 enchants
									// and obj[4]=10 give size 21 and ofst -10, and icons are drawn
									// at offsets -10, -3, 4 and 11, where the fourth repeats the
									// first.
									int ofst = -(obj[4] % size);
									
									for (int k = 0; k < fighter.enchants_.Size() + 1; k++) {
										Fighter.Enchant e = (Fighter.Enchant)fighter.enchants_.ElementAt(k % fighter.enchants_.Size());
										DrawEnchantMiniIcon(g, obj[5]-3+ofst+k*7, obj[6]-10, e);
									}
								}
								g.ClearClip();
							}
							break;
						}
						case 34: {
							/* 建築中ビジュアルを表示 */
							short[] u = BitUtil.Split(obj[1]);
							// obj[1] splits into u[0] as the column and u[1] as the row.
							game.room.HangarFloor floor = hangar_.floors_[u[1]][u[0]];
							DrawBuildMessage(g, obj[5], obj[6], floor);
							break;
						}
					}
				} catch (Exception ex) {
					// A failing record is logged and skipped, and the loop continues with the next
					// one.
					Log.Info(ex);
				} finally {
					if (enchantCustomBlend)
						g.PopBlendMode();
					if (shadowSrcAlpha)
						g.PopMatrix();
					// This mirrors the push condition above, so a render mode is popped exactly
					// when one was pushed.
					if (onlyBlend || obj[14] != 255)
						g.PopRenderMode();
				}
			}// for
		}

		/**
		 * エフェクトを描画します。
		 * @param view 塗りつぶしの範囲となるビュー
		 * @param image エフェクトの画像データ
		 * @param frame フレーム
		 */
		public void DrawEffect(Graphics g, Viewport view, int x, int y, Effect effect, int[] image, int frame)
		{
			// image[0] selects the kind: 0 is a fill or a name, and 1 is a sprite from resEffect_
			// with image[1] as the sprite index.
			if (image[0] == 0) {
				if (image[1] == -1) {
					/* 塗りつぶし */
					g.SetColor(image[2], image[3], image[4]);
					if (view == null) {
						// With no viewport, the fill covers the full 240x240 area.
						g.FillRect(0, 0, 240, 240);
					}
					else {
						int[] rect = view.GetViewRect();
						g.FillRect(rect[0], rect[1], rect[2], rect[3]);
					}
				}
				else if (image[1] == -2) {
					/* 名前を表示 */
					string name = null;
					if (effect != null) {
						// The name comes from the top effect's arg_, either as a string or as a
						// SkillData name. Any other argument draws nothing.
						effect = effect.GetTopEffect();
						if (effect != null && effect.arg_ != null) {
							if (effect.arg_ is string)
								name = (string)effect.arg_;
							if (effect.arg_ is data.SkillData)
								name = ((data.SkillData)effect.arg_).name_;
						}
					}

					if (name != null) {
						int height = 240;
						int bright = 0;
						// Styles 0 and 1 animate: height opens from 0 to 16 over 8 frames and
						// closes after frame 21, while a brightness flash fades out from frame 5.
						// Styles 2 and 3 keep height 240 and bright 0.
						if (image[2] <= 1) {
							height = Graph.Easing(0, 16, 8, frame, 0);
							if (frame > 21)
								height = Graph.Easing(16, 0, 2, frame - 21, 0);
							bright = Graph.Easing(255, 0, 5, frame - 5, 0);
						}

						if (height > 0) {
							g.ClipRect(0, y - height / 2, 240, height, true);
							// Style 2 lifts the text by up to 2 pixels as frames advance.
							if (image[2] == 2)
								y -= ClampMax(frame, 2);

							if (image[2] == 0 || image[2] == 2)
								g.SetColor(ClampMax(40 + bright, 255), ClampMax(45 + bright, 255), ClampMax(54 + bright, 255));
							else if (image[2] == 1 || image[2] == 3)
								g.SetColor(ClampMax(54 + bright, 255), ClampMax(45 + bright, 255), ClampMax(40 + bright, 255));
							// Two offset copies form a thick shadow before the bold name is drawn
							// on top. Styles 0 and 2 use one palette, and styles 1 and 3 use the
							// other.
							g.DrawString(name, x + 1, y + 2, 34);
							g.DrawString(name, x + 2, y + 2, 34);

							if (image[2] == 0 || image[2] == 2)
								g.SetColor(ClampMax(22 + bright, 255), ClampMax(17 + bright, 255), ClampMax(246 + bright, 255));
							else if (image[2] == 1 || image[2] == 3)
								g.SetColor(ClampMax(246 + bright, 255), ClampMax(22 + bright, 255), ClampMax(17 + bright, 255));
							g.DrawStringBold(name, x, y, Graphics.GetColorOfRGB(255, 255, 255), 34);
							g.PopClip();
						}
					}
				}
			}
			else if (image[0] == 1) {
				resEffect_.DrawSeb(g, x, y, image[1], frame);
			}
		}

		/**
		 *  オブジェクトの種類からResourceManagerを返す。
		 */
		public ResourceManager GetResource(int objType)
		{
			// Types 8 and 35 share resStage_.
			switch(objType)
			{
				case 3:return resGame_;
				case 4:return resCom_;
				case 6:return resBattle_;
				case 7:return resField_;
				case 9:return resRunway_;
				case 8:return resStage_;
				case 35:return resStage_;
				case 10:return resAirplane_;
				case 13:return resParts_;
				case 14:return resBullet_;
				case 16:return resEffect_;
				case 23:return resPub_;
				case 25:return resHangar_;
				case 2:return resBody_;				
			}
			// Any other type returns null, so callers must only pass the types listed here.
			return null;
		}

		/**
		 * ポップアップスクリプトをバッファリングします。
		 * @param script 実行スクリプト
		 * @param popId 番号
		 * @param popMsg メッセージ
		 */
		public void AddPopupScriptBuffer(int[] script, int popId, string popMsg)
		{
			// The shorter overloads default key to -1, charaId to -1 and wait to 0.
			AddPopupScriptBuffer(-1, script, popId, popMsg, -1, 0);
		}

		public void AddPopupScriptBuffer(int key, int[] script, int popId, string popMsg)
		{
			AddPopupScriptBuffer(key, script, popId, popMsg, -1, 0);
		}

		public void AddPopupScriptBuffer(int[] script, int popId, string popMsg, int charaId)
		{
			AddPopupScriptBuffer(-1, script, popId, popMsg, charaId, 0);
		}

		public void AddPopupScriptBuffer(int key, int[] script, int popId, string popMsg, int charaId, int wait)
		{
			// A null script or message is stored as an empty array or string, so consumers never
			// see null in those slots.
			if (script == null)
				script = new int[0];

			if (popMsg == null)
				popMsg = string.Empty;

			// Each buffered element is {script, popId boxed as JInteger, message, {charaId, wait,
			// key}}.
			popupScriptBuffer_.AddElement(new object[] {script, new java.lang.JInteger(popId), 
					popMsg, new int[] {charaId, wait, key}});
		}

		public int[] GetContainRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
		{
			// Returns the part of rect 2 that lies inside rect 1. Despite their names, sx2 and sy2
			// are the right and bottom edges of rect 2.
			int sx2 = x2 + w2, sy2 = y2 + h2;
			int ex2 = x1 + w1, ey2 = y1 + h1;

			if (sx2 > ex2) {
				sx2 = ex2;
			}

			if (sy2 > ey2) {
				sy2 = ey2;
			}

			if (x2 < x1) {
				x2 = x1;
			}
			if (y2 < y1) {
				y2 = y1;
			}
			
			w2 = sx2 - x2;
			h2 = sy2 - y2;
			
			if (w2 < 0) {
				w2 = 0;
			}
			
			if (h2 < 0) {
				h2 = 0;
			}

			// The result is a shared array that the next call overwrites. For example, rect 1
			// (0,0,100,100) and rect 2 (90,-10,20,20) give (90,0,10,10), and rects that do not
			// overlap get a width or height of 0.
			getContainRect_tmp[0] = x2;
			getContainRect_tmp[1] = y2;
			getContainRect_tmp[2] = w2;
			getContainRect_tmp[3] = h2;
			return getContainRect_tmp;
		}

		public int GetQualityLevel()
		{
			// This is the same save slot that DrawZSortObjects compares with QUALITY_HIGH.
			return (int)save_.ints[8];
		}
		
		public void DrawNumImage(Graphics g, int seb, long value, float x, float y, int padding = 0, int anchor = 0)
		{
			DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, padding, anchor);
		}
		
		public void DrawNumImage(Graphics g, int seb, string header, long value, string footer, float x, float y, float padding = 0, int anchor = 0)
		{
			/**
			 * anchorを指定して、リソースから描画する。
			 */
			Matrix m = g.GetLocalMatrix(null);
			int[] data = resCom_.seb[seb].GetSprite(0, 0);
			float x2;
			float y2;
			float w = data[4];
			float h = data[5];
			long totalW;
			bool minus = false;
			
			if (value < 0)  {
				minus = true;
				value *= -1;
			}

			// Counts the digits and finds the highest power of ten. For example, 305 gives num 3
			// and numDgt 100, and 0 still gives one digit.
			long num = 1;
			long numDgt = 1;
			long tmp = value;
			while(tmp / 10 > 0) {
				tmp = tmp / 10;
				numDgt = numDgt * 10;
				num++;
			}
			
			totalW = num + java.lang.StringEx.Length(header) + java.lang.StringEx.Length(footer);
			if (minus)
				totalW++;
			// Width is every character cell plus padding between cells but not after the last. The
			// added 0.1f guards the truncation to long against float error.
			totalW = (long)(totalW * (w + padding) - padding + 0.1f);
			x2 = x;
			y2 = y;
			
			// x and y now hold the anchor offset. Each glyph is drawn at (x2, y2) under a
			// translation by the running offset, inside one PushMatrix and PopMatrix pair.
			x = y = 0;
			
			// Anchor bit 2 centres horizontally and bit 4 right-aligns. Bit 32 centres vertically
			// and bit 64 bottom-aligns.
			if ((anchor & 2) != 0)
				x = -totalW / 2;
			else if ((anchor & 4) != 0)
				x = -totalW;
			
			if ((anchor & 32) != 0)
				y = -h / 2;
			else if ((anchor & 64) != 0)
				y = -h;
			
			g.PushMatrix(null);
			for (int i = 0; i < java.lang.StringEx.Length(header); i++) {
				char c = java.lang.StringEx.CharAt(header, i);
				
				if (c != ' ') {
					g.SetMatrix(Matrix.Translate(x, y));
					// Header and footer characters map to frame c - '0'. Spaces draw nothing but
					// still advance by one cell.
					resCom_.seb[seb].DrawFrame(g, x2, y2, resCom_.img, c - '0');
				}
				
				x += w + padding;
			}
			
			if (minus) {
				// A frame 45 in the sprite is used as the minus glyph. Otherwise a text "-" is
				// drawn in black over a white copy offset by one pixel.
				if (45 < resCom_.seb[seb].GetMaxFrame()) {
					g.SetMatrix(Matrix.Translate(x, y));
					resCom_.seb[seb].DrawFrame(g, x2, y2, resCom_.img, 45);
				}
				else {
					g.SetMatrix(Matrix.Translate(x+1, y+1));
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawString("-", x2+1, y2+1);
					g.SetMatrix(Matrix.Translate(x, y));
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString("-", x2, y2);
				}
				x += w + padding;
			}
			
			tmp = value;
			// Digits are emitted from most to least significant. For 305 the frames are 3, 0, 5.
			for (int i = 0; i < num; i++) {
				g.SetMatrix(Matrix.Translate(x, y));
				resCom_.seb[seb].DrawFrame(g, x2, y2, resCom_.img, (int)(tmp / numDgt));
				tmp %= numDgt;
				numDgt /= 10;
				
				x += w + padding;
			}
			
			for (int i = 0; i < java.lang.StringEx.Length(footer); i++) {
				char c = java.lang.StringEx.CharAt(footer, i);
				
				if (c != ' ') {
					g.SetMatrix(Matrix.Translate(x, y));
					resCom_.seb[seb].DrawFrame(g, x2, y2, resCom_.img, c - '0');
				}
				
				x += w + padding;
			}
			
			g.PopMatrix();
		}

		public int DrawNumImage(Graphics g, int seb, string value, float x, float y, float padding = 0, int anchor = 0)
		{
			g.PushMatrix(null);
			int[] data = resCom_.seb[seb].GetSprite(0, 0);
			int w = data[4];
			int h = data[5];

			// Returns this same total width, truncated to int, so callers can lay out text after
			// the string.
			float totalW = java.lang.StringEx.Length(value) * (w + padding) - padding;

			float x2 = x;
			float y2 = y;

			x = y = 0;

			if ((anchor & 2) != 0)
				x -= totalW / 2;
			else if ((anchor & 4) != 0)
				x -= totalW;

			if ((anchor & 32) != 0)
				y -= h / 2;
			else if ((anchor & 64) != 0)
				y -= h;

			for (int i = 0; i < java.lang.StringEx.Length(value); i++) {
				char c = java.lang.StringEx.CharAt(value, i);

				if (c != ' ') {
					g.SetMatrix(Matrix.Translate(x, y));
					resCom_.seb[seb].DrawFrame(g, x2, y2, resCom_.img, c - '0');
				}

				x += w + padding;
			}

			g.PopMatrix();
			return (int)totalW;
		}

		public int[] CompositeRect(int[] rc1, int[] rc2)
		{
			// A null side returns the other array itself, not a copy.
			if (rc1 == null)
				return rc2;
			else if (rc2 == null)
				return rc1;
			return CompositeRect(rc1[0], rc1[1], rc1[2], rc1[3], rc2[0], rc2[1], rc2[2], rc2[3]);
		}

		public int[] CompositeRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
		{
			// Computes the bounding box of both rects. For example, (0,0,10,10) and (5,5,10,10)
			// give (0,0,15,15). The result is a shared array that the next call overwrites.
			int _x1 = x1, _x2 = x1 + w1, _y1 = y1, _y2 = y1 + h1;
			
			if (x2 < _x1) {
				_x1 = x2;
			}
			if (y2 < _y1) {
				_y1 = y2;
			}
			if (_x2 < x2+w2) {
				_x2 = x2+w2;
			}
			if (_y2 < y2+h2) {
				_y2 = y2+h2;
			}
			
			compositeRect_[0] = _x1;
			compositeRect_[1] = _y1;
			compositeRect_[2] = _x2 - _x1;
			compositeRect_[3] = _y2 - _y1;
			return compositeRect_;
		}

		public short[] CompositeRect(short[] rc1, short[] rc2)
		{
			if (rc1 == null)
				return rc2;
			else if (rc2 == null)
				return rc1;
			return CompositeRect(rc1[0], rc1[1], rc1[2], rc1[3], rc2[0], rc2[1], rc2[2], rc2[3]);
		}

		public short[] CompositeRect(short x1, short y1, short w1, short h1, short x2, short y2, short w2, short h2)
		{
			// The sums are computed in int and cast back to short, so extents beyond the short
			// range wrap.
			int _x1 = x1, _x2 = x1 + w1, _y1 = y1, _y2 = y1 + h1;
			if (x2 < _x1) {
				_x1 = x2;
			}
			if (y2 < _y1) {
				_y1 = y2;
			}
			if (_x2 < x2 + w2) {
				_x2 = x2 + w2;
			}
			if (_y2 < y2 + h2) {
				_y2 = y2 + h2;
			}
			compositeRectShort_[0] = (short) _x1;
			compositeRectShort_[1] = (short) _y1;
			compositeRectShort_[2] = (short) (_x2 - _x1);
			compositeRectShort_[3] = (short) (_y2 - _y1);
			return compositeRectShort_;
		}
		/**
		 * 回転モーションのy成分
		 */
		public int RotaryMotion(int angle, int scale)
		{
			// Scales FastMath.Sin(angle) and rounds half away from zero, the same as RoundFloat.
			float sin =  FastMath.Sin(angle) * scale;
			if (sin == 0f)
				return 0;

			float abs = FastMath.Abs(sin);
			int p = sin >= 0 ? 1 : -1;
			return ((int)(abs + 0.5f)) * p;
		}

		public static int RoundFloat(float value)
		{
			float r = value;
			int s = 1;
			
			if (r < 0) {
				r = -r;
				s = -1; 
			}
			
			// Rounds half away from zero: 2.5 gives 3 and -2.5 gives -3.
			return ((int)(r + 0.5f)) * s;
		}
		
		/**
		 * 配列の比率を参照にランダムで一つ選択する
		 * @return 配列のインデックス
		 */
		public int RandomChoice(int[] ratio)
		{
			// A null or empty table returns -1.
			if (ratio == null || ratio.Length == 0)
				return -1;
			
			int sum = 0;
			for (int i = 0; i < ratio.Length; i++) {
				sum += ratio[i];
			}

			// The weights are summed here and passed with the table to the two-argument overload,
			// which makes the weighted pick.
			return RandomChoice(ratio, sum);
		}
	}

}
