/*
 * Draws the animated parts of a sub-form over its base picture, choosing a scene by the form's
 * type code: a stage minimap, a rating-up or ending scene with characters and speech bubbles, a
 * decoration-reward scene, or a technology level-up scene. DynamicRender reads the form's
 * per-actor tables (qlist1_, qlist2_, ary1_, ary2_) and frame counters, and advances each bubble's
 * counter as it draws. DrawButton is a static helper that draws a scaled button and returns its
 * screen rectangle. StaticRender draws nothing and reports success.
 */
using UnityEngine;
using bririlin.unity.ui;
using bririlin.unity.graphics;
using bririlin.unity.graph;
using java.io;
using java.util;
using data;
using main;


namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Returns false without drawing when an offscreen surface holds content and the form is
		/// not active; otherwise draws the branch for type_ and returns true, including for types
		/// that match no branch.
		/// </summary>
		private bool DynamicRender (Graphics g, Offscreen offscreen){
			//オフスクリーンサーフェイスが表示できるのはスタティックレンダリングの間のみ
			if(!offscreen.IsEmpty && !Active())
				return false;

			// Each of the three stage types uses the same minimap, drawn for the stage that list1_
			// maps the current page to.
			if(this.type_ == TYPE_STAGE_SELECT || this.type_ == TYPE_BELL_STAGE || this.type_ == TYPE_CHALLENGE_AREA) {
				StageData stage = this.apdat_.stageData_[this.list1_[this.page_]];
				int mapW = 7, mapH = 6;
				int x = 183;//ミニマップ左上x
				// Integer example: for the challenge area y = 14 * 6 + 4 = 88, and for the other
				// two types y = 5 * 6 + 4 = 34.
				int y = (type_ == TYPE_CHALLENGE_AREA ? 14 : 5) * mapH + 4;//ミニマップ左上y

				// Integer division truncates: offsetX = -(7 / 2) + 2 = -3 + 2 = -1, and offsetY =
				// -6 + 3 = -3.
				int offsetX = - mapW / 2 + 2;
				int offsetY = - mapH + 3;
				// The scale returned by the minimap drawing is kept in minimapScale_ for later
				// use.
				this.minimapScale_ = DrawMiniMap(g, 0, 0, x, y, offsetX, offsetY, stage, this.clist1_[this.page_]);
			}
			else if(this.type_ == TYPE_RATING_UP  || this.type_ == TYPE_ENDING) {
				int resEvents_num = 4;

				ResourceManager resEvents_now = this.resEvents_[resEvents_num];
				int bY = 73;
				int x = 0;
				int y = 0;
				int width = 178;
				// The scene is 178 wide and 153 tall; the background frame starts 73 pixels down,
				// so the upper part stays empty.
				int height = 80 + bY;

				//背景
				resEvents_now.seb[0].DrawFrame(g, x, y + bY, resEvents_now.img, 0, -1);
				//キャラ
				int xc = x + width / 2;
				// Characters stand on a baseline at x 89 and y 134, offset by each entry's own
				// values.
				int yc = y + height - 19;
				if(this.ary2_ != null){
					for(int i = 0; i < this.ary2_.Size(); i++){
						int[] data = (int[])this.ary2_.ElementAt(i);
						// Effect entries with a negative frame are skipped; otherwise sprite set
						// 208 + data[0] is drawn at half of data[3], so each frame is held for two
						// ticks.
						if(data[3] < 0){
							continue;
						}
						this.apdat_.resEffect_.DrawSeb(g, x + width / 2 + data[1], y + data[2], 208 + data[0], data[3] / 2);
					}
				}
				// Each qlist1_ row is kind, character index (or -1), x offset, y offset, lift,
				// facing, animation frame, frame counter; the lift is subtracted from y so a
				// higher value raises the sprite.
				for(int i = 0; i < this.qlist1_.Length; i++){
					int[] data = this.qlist1_[i];
					int drawX = xc + data[2];
					int drawY = yc + data[3] - data[4];
					int kind = data[0];
					int direction = data[5];
					int frame = data[7];
					int animeframe = data[6];
					Character chara = null;
					if(data[1] != -1){
						chara = this.apdat_.characters_[data[1]];
					}

					// The patterns (frame / 11) % 2 and (frame / 3) % 2 alternate between two
					// poses every 11 or 3 ticks; for example frame 7 gives pose 0 and frame 11
					// gives pose 1 with the slower cycle.
					if(kind == 0) {
						//人間.
						if(direction == 0) {
							//後.
							this.apdat_.DrawHuman(g, drawX, drawY, 2, this.apdat_.GetBodyFrame(2, frame), chara, 0, 0, -1);
						}
						else if(direction == 1) {
							//前.
							this.apdat_.DrawHuman(g, drawX, drawY, 5, this.apdat_.GetBodyFrame(5, frame), chara, 0, 0, -1);
						}
					}
					else if(kind == 1) {
						//マイハルク
						if(direction == 0) {
							//後.
							this.apdat_.DrawResident(g, drawX, drawY, animeframe == 3 ? 0 : 2, (frame / 11) % 2, chara);
						}
						else if(direction == 1) {
							//前.
							if(chara.id_ == 0) {
								//エレン.
								this.apdat_.resGame_.DrawSeb(g, drawX, drawY, 70, (frame / 3) % 2);
							}
							else if(chara.id_ == 20) {
								//ユリ子.
								resEvents_now.DrawSeb(g, drawX, drawY, 5, 7 + ((frame / 3) % 2));
							}
							else if(chara.id_ == 21) {
								//ボビー.
								resEvents_now.DrawSeb(g, drawX, drawY, 3, 2 + ((frame / 3) % 2));
							}
							else if(chara.id_ == 27) {
								//冒険者 女.
								this.apdat_.DrawHuman(g, drawX, drawY, 3, this.apdat_.GetBodyFrame(3, frame), chara, 0, 0, -1);
							}
							else if(chara.id_ == 28) {
								//冒険者 男.
								this.apdat_.DrawResident(g, drawX, drawY, 0, this.apdat_.GetResidentBodyFrame(0, frame), chara);
							}
							else if(chara.id_ == 7) {
								//モクーラ.
								this.apdat_.DrawResident(g, drawX, drawY, 0, this.apdat_.GetResidentBodyFrame(0, frame), chara);
							}
						}
					}
					else if(kind == 2) {
						//ZUDER
						if(direction == 0) {
							//後.
							resEvents_now.DrawSeb(g, drawX, drawY, 7, (frame / 11) % 2);
						}
						else if(direction == 1) {
							//前.
							resEvents_now.DrawSeb(g, drawX, drawY, 7, 2 + ((frame / 3) % 2));
						}
					}
				}

				//まほう取得
				if(this.ary1_ != null){
					// Acquired-item icons use each entry's x, y and frame directly, relative to
					// the scene's top-left corner.
					for(int i = 0; i < ary1_.Size(); i++){
						int[] data = (int[])ary1_.ElementAt(i);
						this.apdat_.resGame_.DrawSeb(g, x + data[0], y + data[1], 7, data[2]);
					}
				}

				//吹き出し描画.
				for(int i = 0; i < this.qlist2_.Length; i++) {
					int[] napkin = this.qlist2_[i];
					// Bubbles start 13 pixels below the scene; style 1 bubbles sit 8 pixels lower
					// still.
					int drawY = y + height + 13;//吹き出しの基準座標調整.
					if(napkin[0] == 1) {
						drawY = drawY + 8;
					}
					// Raises the bubble by one pixel during every other 30-tick span, so it bobs
					// slowly; the counter at napkin[2] is incremented here, so each draw call
					// advances the bubble's animation.
					drawY = drawY - ((napkin[2] / 30) % 2);
					napkin[2]++;
					resEvents_now.DrawSeb(g, x + width / 2, drawY, 1 + napkin[0], napkin[1]);
				}

				//枠線.
				g.SetColor(68, 19, 21);
				// The border is drawn last so it covers anything that reaches past the scene's
				// edge.
				g.DrawRect2(x, y, width, height);
			}
			else if(this.type_ == TYPE_ACQUIRE_DECORATION) {
				// The decoration scene is 80 tall with no top margin, and the offscreen image is
				// copied in under the window frame.
				DecorationData decoData = this.decoration_;
				int resEvents_num = 4;
				ResourceManager resEvents_now = this.resEvents_[resEvents_num];
				int x = 0;
				int y = 0;
				int width = 178;
				int height = 80;
				//画像を描画.
				g.DrawImage(this.offscreen_.Image, x, y, 0, 0, width, height);
				//ウィンドウ枠描画.
				resEvents_now.seb[0].DrawFrame(g, x, y, resEvents_now.img, 0, -1);
				//キャラ.
				int xc = x + width / 2;
				int yc = y + height - 22;
				for(int i = 0; i < this.qlist1_.Length; i++){
					int[] data = this.qlist1_[i];
					int drawX = xc + data[2];
					int drawY = yc + data[3] - data[4];
					// The column order differs from the branch above: column 5 picks the pose
					// (back or front) and column 6 is read but not used by the code below.
					int direction = data[6];
					int kind = data[5];
					int frame = data[7];
					Character chara = null;
					if(data[1] != -1){
						chara = this.apdat_.characters_[data[1]];
					}
					// In this scene the row index, not a kind column, decides which actor a row
					// draws.
					if(i == 0){
						//マイハルク
						if(kind == 0){
							//後.
							this.apdat_.DrawResident(g, drawX, drawY, 2, (frame / 11) % 2, chara);
						}else if(kind == 1){
							//前.
							this.apdat_.resGame_.DrawSeb(g, drawX, drawY, 70, (frame / 3) % 2);
						}
					}
					if(i == 1 || i == 2){
						//冒険者
						if(data[1] != -1){
							if(kind == 0){
								//後.
								this.apdat_.DrawHuman(g, drawX, drawY, 2, this.apdat_.GetBodyFrame(2, frame), chara, 0, 0, -1);
							}else if(kind == 1){
								//前.
								this.apdat_.DrawHuman(g, drawX, drawY, 5, this.apdat_.GetBodyFrame(5, frame), chara, 0, 0, -1);
							}
						}
					}
					if(i == 3){
						//ZUDER
						if(kind == 0){
							//後.
							resEvents_now.DrawSeb(g, drawX, drawY, 7, (frame / 11) % 2);
						}else if(kind == 1){
							//前.
							resEvents_now.DrawSeb(g, drawX, drawY, 7, 2 + ((frame / 3) % 2));
						}
					}
					if(i == 6){
						//ゲスト
						if(kind == 0){
							//お客さん.
							this.apdat_.DrawResident(g, drawX, drawY, 0, (frame / 11) % 2, chara);
						}else if(kind == 1 || kind == 2){
							//お客さん.
							resEvents_now.DrawSeb(g, drawX, drawY, 5, (frame / 3) % 4);
						}else if( kind == 3 ){
							//お客さん.
							int idx = 6;
							// Kind 3 uses frame 6 for ticks below 10, frame 5 for ticks 10 to 19,
							// and frame 6 again from tick 20.
							if( frame < 10 ){
								idx = 6;
							}else if( frame < 20 ){
								idx = 5;
							}
							resEvents_now.DrawSeb(g, drawX, drawY-1, 5, idx);
						}else if( kind == 4 ) {
							//お客さん.
							resEvents_now.DrawSeb(g, drawX, drawY, 5, (frame / 4) % 4);
						}else if( kind == 5 ) {
							//お客さん.
							resEvents_now.DrawSeb(g, drawX, drawY, 5, 7+((frame / 4) % 2));
						}
					}
					if(i == 5){
						//キヤクテン
						if(kind == 0){
							//後.
							resEvents_now.DrawSeb(g, drawX, drawY, 3, (frame / 11) % 2);
						}else if(kind == 1){
							//前.
							resEvents_now.DrawSeb(g, drawX, drawY, 3, 2 + ((frame / 3) % 2));
						}
					}
					if(i == 4){
						//冒険者(リーダー).
						int bodyKind = 0;
						// Back pose uses body kind 2 and front pose body kind 5; any other value
						// falls back to body kind 0.
						if(kind == 0){
							bodyKind = 2;
						}else if(kind == 1){
							bodyKind = 5;
						}
						int bodyFrame = this.apdat_.GetBodyFrame(bodyKind, frame);
						this.apdat_.DrawHuman(g, drawX, drawY, bodyKind, bodyFrame, chara, 0, 0, -1);
						// When data[10] is positive, a mark with frame data[10] - 1 is drawn above
						// the leader's head.
						if(data[10] > 0){
							int[][] imgData = this.apdat_.resBody_.seb[bodyKind].GetSprites(bodyFrame);
							for(int j = 0; j < imgData.Length; j++){
								// The first sprite whose second field is 0 gives the anchor: its
								// horizontal centre and its bottom edge plus the character's head
								// offset.
								if(imgData[j][1] == 0){
									int dataX = imgData[j][6] + imgData[j][4] / 2 ;
									int dataY = imgData[j][7] + imgData[j][5] + chara.GetHeadOffset();
									resEvents_now.DrawSeb(g, drawX + dataX, drawY + dataY - 15 + 6, 10, data[10] - 1);
									break;
								}
							}
						}
					}
				}

				//報酬アイテム.
				if(this.ary1_ != null){
					for(int i = 0; i < ary1_.Size(); i++){
						int[] data = (int[])ary1_.ElementAt(i);
						this.apdat_.resGame_.DrawSeb(g, x + data[0], y + data[1], 7, data[2]);
					}
				}

				//モクーラ召喚.
				if(this.mode_ == 1){
					// The summoned decoration appears five ticks after the counter starts, rising
					// and fading in through the easing values.
					int mokulaFrame = this.frame_ - 5;
					if(mokulaFrame >= 0){
						int x2 = x + width / 2;
						int y2 = y + height / 2 - 12 - Graph.Easing(0, 10, 5, mokulaFrame, 80);
						int alpha = Graph.Easing(0, 255, 3, mokulaFrame, 80);
						// Blending is switched on only while the decoration is still partly
						// transparent and reset straight after, so later drawing is not blended.
						if(alpha < 255){
							g.SetRenderMode(1, alpha, 255 - alpha);
						}
						this.apdat_.DrawDecoration(g, x2, y2, decoData, decoData.acquireRank_ + 1, false, mokulaFrame - 5);
						if(alpha < 255){
							g.SetRenderMode();
						}
					}
				}

				//吹き出し描画.
				for(int i = 0; i < this.qlist2_.Length; i++) {
					int[] napkin = this.qlist2_[i];
					int drawY = y + height + 13;//吹き出しの基準座標調整.
					if(napkin[0] == 1) {
						drawY = drawY + 8;
					}
					drawY = drawY - ((napkin[2] / 30) % 2);
					napkin[2]++;
					resEvents_now.DrawSeb(g, x + width / 2, drawY, 1 + napkin[0], napkin[1]);
				}

				g.SetColor(68, 19, 21);
				g.DrawRect2(x, y, width, height);
			}
			else if(this.type_ == TYPE_TECHNOLOGY_LVUP) {
				// The centre x is 177 / 2 = 88 in integer division; the hangar image is drawn
				// twice, 80 pixels apart, to fill the space above.
				int width = 177;
				int height = 75;
				int x = width / 2;
				int y = 73;

				FloorData floorData = this.apdat_.floorData_[3];

				//シバーザ・ハンガー.
				this.apdat_.resHangar_.DrawSeb(g, x - 95, y - 71 - 80, 1, 0);
				this.apdat_.resHangar_.DrawSeb(g, x - 95, y - 71, 1, 0);

				//格納庫アニメ.
				int idx = (this.loopCounter_ / 10) % this.apdat_.resHangar_.seb[floorData.seb_].GetMaxFrame();
				this.apdat_.resHangar_.DrawSeb(g, x, y, floorData.seb_, idx);

				int chara_y = y - 3;
				// Character animation holds at frame 0 for the first 10 ticks of the scene and
				// then counts up.
				int weponFrame = AppData.ClampMin(this.frame_ - 10, 0);
				this.resEvents_[6].DrawSeb(g, x - 40, chara_y, 0, (weponFrame / 10) % 2);
				this.apdat_.DrawResident(g, x, chara_y, 2, this.apdat_.GetResidentBodyFrame(0, weponFrame), this.apdat_.characters_[7]); //ハルク.
				this.apdat_.DrawHuman(g, x + 40, chara_y, 6, this.apdat_.GetBodyFrame(6, weponFrame), this.apdat_.GetLeader(), 0, 0, -1); //リーダー.


				//技術アップアイコン表示.
				int alpha = Graph.Easing(0, 255, 3, this.frame_, 0);
				int iconY = chara_y - 35 - Graph.Easing(0, 15, 8, this.frame_, 80);
				// The icon fades in by alpha and rises by up to 15 pixels; render mode is reset
				// straight after so other drawing is not blended.
				g.SetRenderMode(1, alpha, 255 - alpha);
				this.apdat_.resCom_.DrawSebAnchor(g, x, iconY, 9, technology_.icon_, 2);
				g.SetRenderMode();

				if(this.frame_ >= 10) {
					// From tick 10 the spinning effect moves one frame per two ticks and stops
					// being drawn once its frames run out.
					idx = (this.frame_ - 10) / 2;//ちょいはやめくるくる.
					if(idx < this.apdat_.resEffect_.seb[131].GetMaxFrame()) {
						this.apdat_.resEffect_.DrawSeb(g, x, iconY + 8, 131, idx);
					}
				}
				if(this.frame_ > 19) {
					this.apdat_.DrawSebShine(g, x, iconY - 4 - Graph.Easing(0, 3, 3, this.frame_ - 19, 80), this.apdat_.resCom_.seb[11], 0, this.loopCounter_, 1.0f);
				}

				//道具.
				if(this.ary1_ != null){
					for(int i = 0; i < ary1_.Size(); i++){
						int[] data = (int[])ary1_.ElementAt(i);
						// Item icons are moved 20 pixels left of their stored x.
						this.apdat_.resGame_.DrawSeb(g, data[0] - 20, data[1], 7, data[2]);
					}
				}
			}

			return true;
		}


		/// <summary>
		/// Scales the sprite's bounding size by scale percent, anchors that size at (x, y), draws
		/// the frame and centred label, and, when focused, draws the frame again with a blend mode
		/// as a highlight. For example, scale 50 gives scale01 0.5 and font size (int)(20 * 0.5 +
		/// 0.1) = 10.
		/// </summary>
		public static int[] DrawButton(Graphics g, string text, int x, int y, Seb seb, int frame, int scale = 100, bool focus = false, int anchor = 17){
			int[] rect = seb.GetBoundingRect();
			float scale01 = scale / 100f;
			float[] xy = Graphics.GetAnchorPositionF(x, y, rect[2] * scale01, rect[3] * scale01, anchor);
			g.PushMatrix(Matrix.Scale(scale01, scale01, 0, 0));
				seb.DrawFrame(g, xy[0], xy[1], seb.GetManager().img, frame, -1);
			g.PopMatrix();
			g.PushFont((int)(20 * scale01 + 0.1f));
			g.SetColor(0, 0, 0);
			// Frame 0 is the button's not-yet-pressable state, so its label is drawn grey.
			if(frame == 0){//まだ押せない
				g.SetColor(128, 128, 128);
			}
			g.DrawString(text, xy[0] + rect[2] * scale01 / 2, xy[1] + rect[3] * scale01 / 2 - 0.5f, 34);
			g.PopFont();
			if(focus){
				g.PushRenderMode(1, 128, 255);
					g.PushBlendMode(1, 255, 255, 255, 255);
						g.PushMatrix(Matrix.Scale(scale01, scale01, 0, 0));
							seb.DrawFrame(g, xy[0], xy[1], seb.GetManager().img, frame, -1);
						g.PopMatrix();
					g.PopBlendMode();
				g.PopRenderMode();
			}
			// Writes the rectangle into the static DrawButton_Result array and returns that array,
			// so the next call overwrites values a caller still holds; copy them if needed. The
			// +0.1f keeps float error from truncating a whole width one pixel short.
			DrawButton_Result[0] = (int)xy[0];
			DrawButton_Result[1] = (int)xy[1];
			DrawButton_Result[2] = (int)(rect[2] * scale01 + 0.1f);
			DrawButton_Result[3] = (int)(rect[3] * scale01 + 0.1f);
			return DrawButton_Result;
		}


		/// <summary>
		/// Draws nothing and always reports success.
		/// </summary>
		private bool StaticRender (Graphics g, Offscreen offscreen){
			return true;
		}


	}

}
