/*
 * Runs one scripted visual effect and the tree of child effects it spawns. Init fills a parameter
 * array and works out a frame length. Update then advances frame, physics and children each tick
 * and reports when the whole tree has finished. ExecuteScript spawns children or raises events at
 * given frames and eases parameters over frame ranges. UpdateWorldTransform composes parent
 * transforms down the tree, and Render/Draw turn the result into z-sorted draw entries. Children
 * with drag, gravity or fixed rotation are detached into the fighter's and the application's lists
 * so they move on their own.
 */
using System;
using main;
using kairo;
using bririlin.unity.ui;
using java.util;
using java.lang;

namespace game
{
	public class Effect
	{
		/// <summary>
		/// Shared counter; each constructor call takes the current value as its id_ and then
		/// increments it.
		/// </summary>
		public static int          NUMBER       = 0;
		private static AppData     apdat_       = null;
		public data.EffectData     data_        = null;
		/// <summary>
		/// Set only for data type 0, from effectScript_[0][0]; element 0 picks plain image (0) or
		/// cell animation (1), element 1 indexes the cell resource.
		/// </summary>
		public int[]			   image_       = null;
		public field.Viewport      view_        = null;
		public Fighter             fighter_     = null;
		/// <summary>
		/// Indexed by the PARAM_ constants below; sized PARAM_END, so adding a slot means moving
		/// PARAM_END too.
		/// </summary>
		public float[]             param_       = null;

		public const int        PARAM_X        = 0;
		public const int        PARAM_Y        = 1;
		public const int        PARAM_H        = 2;
		public const int        PARAM_VX       = 3;
		public const int        PARAM_VY       = 4;
		public const int        PARAM_VH       = 5;
		public const int        PARAM_DEPTH    = 6;
		public const int        PARAM_NDEPTH   = 7;
		public const int        PARAM_ROTATE   = 8;
		public const int        PARAM_ALPHA    = 9;
		public const int        PARAM_SCALE_X  = 10;
		public const int        PARAM_SCALE_Y  = 11;
		public const int        PARAM_INERTIAL_X = 12;
		public const int        PARAM_INERTIAL_Y = 13;
		public const int        PARAM_INERTIAL_H = 14;
		public const int        PARAM_END      = 15;
		/// <summary>
		/// Flag 2: drawn flat over the view, and moved with the friend view's scroll.
		/// </summary>
		public const int        LAYER_OVER     = 2;
		/// <summary>
		/// UI effects share the over-view flag value.
		/// </summary>
		public const int        LAYER_UI       = LAYER_OVER;
		/// <summary>
		/// Depth added to put an effect in front of its fighter (a Y step is 200).
		/// </summary>
		public const int        DEPTH_Z        = 100;

		// ID
		public int              id_          = 0;
		// アルファブレンドモード
		public int              alphaBlend_  = 0;
		// フレーム
		public int              frame_       = 0;
		// カウント
		public int              count_       = 0;
		// ウエイト
		public int              wait_        = 0;
		// フレームの長さ
		public int              frameLength_ = 0;
		// エフェクトスクリプト
		public int[][][]        effectScript_ = null;
		// スクリプト
		public int[][]          script_      = null;
		// 親
		public Effect           parent_      = null;
		// 子全部
		public java.util.Vector children_    = null;
		// 独立している状態の子全部
		public java.util.Vector independents_= null;
		// フラグ
		public int              flag_        = 0;
		// 空気抵抗
		public int              resistance_  = 0;
		// 落ちる力
		public int              fallRapid_   = 0;
		// 生きているか
		public bool             alive_       = false;
		// ディレイ
		public int              delay_       = 0;
		// 基準回転
		public float            baseRotate_  = 0f;
		// 引数
		public object		    arg_		 = null;
		// オプション
		public int[]			option_		 = null;
		// 見えるか
		public bool				visible_;

		// クオンタイザ
		private int             qframe_;

		// ワールドトランスフォーム情報
		public float            wtX_         = 0;
		public float wtY_;
		public float wtH_;
		public int wtDepth_;
		public float wtRotate_;
		public float wtScaleX_;
		public float wtScaleY_;

		public Effect() : this((Effect)null) {
		}

		private bririlin.unity.m3d4.util3d.Transform trans_ = new bririlin.unity.m3d4.util3d.Transform();

		//===============================================================================
		//!
		//! コンストラクタ
		//!
		//! @return     なし
		//!
		//===============================================================================
		public Effect(Effect parent) {
			if (null == apdat_)
				apdat_ = AppData.GetInstance();

			parent_ = parent;
			// Ids come from a static counter, so they are unique only within one run and are not
			// reset here.
			id_ = NUMBER++;
			alive_ = true;
			visible_ = true;
		}

		//===============================================================================
		//!
		//! リソースの初期化
		//!
		//! @return     なし
		//!
		//===============================================================================
		public void Init(field.Viewport view, Fighter fighter, data.EffectData data){
			// Passes a null script, so frame length comes only from the data or its effect script.
			Init(
				view, fighter,
				data, null
			);
		}

		//===============================================================================
		//!
		//! リソースの初期化
		//!
		//! @return     なし
		//!
		//===============================================================================
		public void Init(field.Viewport view, Fighter fighter, data.EffectData data, int[][] script){
			// A null data also yields a null effect script, leaving this effect with no spawns.
			Init (
				view, fighter,
				data, script,
				data == null ? null : data.effectScript_
			);
		}

		//===============================================================================
		//!
		//! リソースの初期化
		//!
		//! @return     なし
		//!
		//===============================================================================
		public void Init(field.Viewport view, Fighter fighter, data.EffectData data, int[][] script, int[][][] effectScript){
			if (null == apdat_)
				apdat_ = AppData.GetInstance();

			fighter_ = fighter;

			// パラメータ作成
			param_ = new float[PARAM_END];
			// Alpha 255 and scales 100 (percent) are the neutral defaults, kept when no data is
			// given.
			param_[PARAM_ALPHA]    = 255;
			param_[PARAM_SCALE_X]  = 100;
			param_[PARAM_SCALE_Y]  = 100;

			alphaBlend_  = 0;
			wait_        = 0;
			// -1 marks the length as not yet known; the steps below fill it in, and -2 elsewhere
			// means endless.
			frameLength_ = -1;

			children_ = new java.util.Vector();
			independents_ = new java.util.Vector();

			view_ = view;
			data_ = data;
			script_ = script;
			effectScript_ = effectScript;
			// -1 lets frame 0's entries fire on the first ExecuteScript.
			qframe_ = -1;

			if(data != null){
				param_[PARAM_DEPTH]  = data.depth_;
				param_[PARAM_ALPHA]  = data.alpha_;
				alphaBlend_          = data.alphaBlend_;
				wait_                = data.wait_;
				resistance_          = data.resistance_;
				fallRapid_           = data.fallRapid_;
				frameLength_         = data.frameLength_;
				flag_                = data.flag_;
				baseRotate_          = data.baseRotate_;

				if (data.fixedRotate_) param_[PARAM_ROTATE] = data.baseRotate_;

				// イメージ再生のときのみ
				if(data.type_ == 0) image_ = effectScript_[0][0];
			}

			// エフェクトスクリプトの情報で上書き
			if(script_ != null && 0 < script_.Length && 3 < script_[0].Length) {
				// A script header row with at least four entries overrides the data's frame
				// length.
				frameLength_ = script_[0][3];
			}

			if(image_ != null && frameLength_ == -1){
				frameLength_ = 0;

				// セルアニメーションの時のみ長さ取得
				if(image_[0] == 1){
					// For a cell animation the length is the resource's frame count; a plain image
					// keeps 0, which Update raises to 1.
					frameLength_ = apdat_.resEffect_.seb[image_[1]].GetMaxFrame();
				}
			}

			// 最長のエフェクトスクリプトを検索
			if(image_ == null && frameLength_ == -1 && data != null && effectScript_.Length > 0){
				// 何かスクリプトがあれば
				for(int i = 0; i < effectScript_.Length; i++){
					int[][] scr = effectScript_[i];
					if(scr.Length <= 0) continue;

					int f = scr[0][0] + 1;
					int t = scr[0][1];
					if(t != 0) {
						
						int f2 = scr[0][2];
						if(f2 == 2) {
							int perFrame = 2;
							if(6 < scr[0].Length && scr[0][6] != -1) { perFrame = scr[0][6]; }
							f += perFrame;
						}
						if(f2 == 3) {
							// 拡大が終わるまでは伸ばす・・
							f += 10;
						}
					}

					if(frameLength_ < f) frameLength_ = f;
				}
			}
		}

		private Effect AddEffect(field.Viewport view, data.EffectData data, int[][] script){
			Effect eff = new Effect(this);
			// The child uses this effect's view, not the view argument, and gets no fighter; it
			// reaches the fighter through its top effect.
			eff.Init(view_, null, data, script);
			// Inherits only the value-2 over-view flag from this effect.
			eff.flag_ |= (flag_ & 2);
			children_.AddElement(eff);
			
			// Runs at once so frame 0 of the child's script is applied before any world position
			// is taken below.
			eff.ExecuteScript();
			
			// 空気抵抗か落ちる力があれば親を固定にする
			if(eff.resistance_ > 0 || eff.fallRapid_ != 0 || ( data != null && data.fixedRotate_ )){
				// 親を取得
				Effect top = GetTopEffect();
				// Refreshes world transforms down the tree so the new child's wt values are
				// current before they are copied.
				top.UpdateWorldTransform();

				if(top.fighter_ != null && !top.Check(4))
				{
					if(top.fighter_.effectMoveBuffer_ == null)
						top.fighter_.effectMoveBuffer_ = new java.util.Vector ();

					top.fighter_.effectMoveBuffer_.AddElement(eff);
				}
				
				// Bakes the child's current world position, rotation and absolute scale into its
				// own params so it can move without a parent.
				eff.param_[PARAM_X]      = eff.wtX_;
				eff.param_[PARAM_Y]      = eff.wtY_;
				eff.param_[PARAM_H]      = eff.wtH_;
				eff.param_[PARAM_ROTATE] = eff.wtRotate_ + baseRotate_;
				eff.param_[PARAM_SCALE_X]= JMath.Abs(eff.wtScaleX_);
				eff.param_[PARAM_SCALE_Y]= JMath.Abs(eff.wtScaleY_);
				// Removes the Y part from the world depth, because UpdateWorldTransform adds
				// round(Y+depth)*200 back.
				eff.param_[PARAM_NDEPTH] = eff.wtDepth_ - eff.param_[PARAM_Y] * 200;

				if(data_ != null){
					// 角度依存なので親を参照
					bririlin.unity.m3d4.util3d.Transform t = new bririlin.unity.m3d4.util3d.Transform();
					// Rotates the child's scripted velocity by its world angle less this effect's
					// base rotation, so it flies in the direction it faces.
					t.Rotate(0, 0, -1, eff.param_[PARAM_ROTATE] - baseRotate_);

					bririlin.unity.m3d4.util3d.Vector3D Vin = new bririlin.unity.m3d4.util3d.Vector3D(
						eff.param_[PARAM_VX], eff.param_[PARAM_VH], eff.param_[PARAM_VY]
					);

					bririlin.unity.m3d4.util3d.Vector3D Vout = new bririlin.unity.m3d4.util3d.Vector3D();

					t.TransVector(Vin, Vout);
					eff.param_[PARAM_VX] = Vout.x_;
					eff.param_[PARAM_VY] = Vout.z_;
					eff.param_[PARAM_VH] = Vout.y_;
				}

				// Adds the fighter's current motion so the detached effect keeps the momentum it
				// had when spawned.
				if(top.fighter_ != null && !top.Check(4)) {
					// 親と相対的に動かす
					float[] move  = top.fighter_.GetMoveVector();
					eff.param_[PARAM_VX] += move[0];
					eff.param_[PARAM_VY] += move[1];
					eff.param_[PARAM_VH] += move[2];
				}

				// 親を制御しないようにする
				eff.wait_ = eff.GetWait();
				eff.parent_ = null;
				eff.fighter_ = top.fighter_;
				// The value 4 stops the fighter position from being added again in
				// UpdateWorldTransform and Move-by-parent logic.
				eff.flag_ |= 4;

				// 親をつけ替える
				apdat_.effectObjects_.AddElement(eff);
				// It moves from children_ to independents_, so this effect is no longer updated or
				// rendered through the tree but stays alive until the child dies.
				children_.RemoveElement(eff);
				independents_.AddElement(eff);
			}

			return eff;
		}

		/// <summary>
		/// Returns true once this effect and every child it still tracks have finished, and the
		/// caller then drops it.
		/// </summary>
		public bool Update(){
			if(delay_ > 0){
				// A delayed effect does nothing until its delay runs out, then runs its script
				// once and starts counting on the next tick.
				if((--delay_) == 0)
					ExecuteScript();

				return false;
			}

			count_++;

			// フレーム更新
			int wait    = GetWait();
			int fLength = AppData.ClampMin(frameLength_, 1);

			// -2 means endless; 72000 stands as the frame cap.
			if(frameLength_ == -2) {
				fLength = 72000;
			}

			// Example: wait 1 and count 5 give frame 5/2 = 2, clamped to at most fLength-1.
			frame_ = AppData.ClampMax(count_ / (wait + 1), fLength - 1);

			// 加速度の更新
			//-------------------------------------------------

			// 空気抵抗
			if(fallRapid_ != 0){
				float r = (1000 - resistance_) / 1000f;
				// With no resistance r would be 1; it is lowered to 0.99 so vertical speed still
				// decays.
				if(r > 0.9999) r = 0.99f;

				float f = fallRapid_ / 1000f;
				if(fallRapid_ > 0){
					// 落下
					float ast = -20; // 落下の制限値
					// Falling speed is capped at -20; if already faster it is damped toward -20,
					// otherwise gravity pulls it down to that cap.
					if(param_[PARAM_VH] < ast)
						param_[PARAM_VH] = AppData.ClampMax(param_[PARAM_VH] * r, ast);
					else
						param_[PARAM_VH] = AppData.ClampMin(param_[PARAM_VH] - f, ast);
				}else{
					// 上昇
					float ast = JMath.Abs(f);
					// A negative fallRapid_ makes the effect rise at least at |fallRapid_|/1000
					// per tick.
					if(param_[PARAM_VH] > ast)
						param_[PARAM_VH] = AppData.ClampMin(param_[PARAM_VH] * r, ast);
					else
						param_[PARAM_VH] = ast;
				}
			}

			// 空気抵抗
			if(resistance_ > 0){
				// Example: resistance 100 keeps 90% of X speed each tick; under 0.1 it snaps to 0.
				param_[PARAM_VX] = param_[PARAM_VX] * (1000 - resistance_) / 1000f;
				if(JMath.Abs(param_[PARAM_VX]) < 0.1f) param_[PARAM_VX] = 0;
			}

			// 慣性の更新
			for(int i = 0; i < 3; i++){
				// The three inertial slots decay by 10% a tick and are added to the velocities
				// below.
				int p = PARAM_INERTIAL_X + i;

				// 慣性の更新
				param_[p] = param_[p] * 0.9f;

				// 誤差などを考慮
				if(JMath.Abs(param_[p]) < 0.1f) param_[p] = 0;
			}

			// 移動量の更新
			param_[PARAM_X] += param_[PARAM_VX] + param_[PARAM_INERTIAL_X];
			param_[PARAM_Y] += param_[PARAM_VY] + param_[PARAM_INERTIAL_Y];
			param_[PARAM_H] += param_[PARAM_VH] + param_[PARAM_INERTIAL_H];

			// Iterates backward so removal at i does not skip the next element.
			for(int i = children_.Size() - 1; 0 <= i; i--){
				Effect child = (Effect)children_.ElementAt(i);
				if(!child.alive_ || child.Update()){
					child.alive_ = false;
					children_.RemoveElementAt(i);
				}
			}

			for(int i = independents_.Size() - 1; 0 <= i; i--){
				Effect child = (Effect)independents_.ElementAt(i);
				// Independents are updated elsewhere; here they are only pruned once dead, which
				// keeps this effect alive meanwhile.
				if(!child.alive_) independents_.RemoveElementAt(i);
			}

			// 自身の生存確認
			if(frameLength_ != -2 && (
				count_ >= fLength * (wait + 1) &&
				children_.Size() == 0 &&
				independents_.Size() == 0))
				return true;

			// Runs after the frame update so script entries for the new frame apply this tick.
			ExecuteScript();
			return false;
		}

		public void Render(field.Viewport view, int ofsX, int ofsY){
			// ビューを見る
			if(view_ != view || delay_ > 0) return;

			// Only the effect tree bound to this view is drawn, and not while delayed.
			UpdateWorldTransform();
			Render(ofsX, ofsY);
		}

		public void Draw(Graphics g, field.Viewport view, int ofsX, int ofsY){
			// ビューを見る
			if(view_ != view || delay_ > 0) return;

			// Draws this tree alone: it clears z-sort list 0, fills, sorts and draws it.
			apdat_.ClearZSortObjects(0);
			UpdateWorldTransform();
			Render(ofsX, ofsY);
			apdat_.Zsort(0);

			// 描画処理
			apdat_.DrawZSortObjects(g, 0, false);
		}

		private void Render(int ofsX, int ofsY){
			if(!visible_) return;

			// ビュー矩形を取得
			int[] viewRect = null;
			if(view_ != null) viewRect = view_.GetViewRect();

			// イメージなら
			if(image_ != null) {
				int renderX = (int)wtX_;
				int renderY = (int)wtY_;
				int renderH = (int)wtH_;
				int renderScaleX = (int)(wtScaleX_ + 0.1f);
				int renderScaleY = (int)(wtScaleY_ + 0.1f);

				// パース有効時
				if(view_ != null && view_.perspective_ && !Check(2)) {

					float[] rtn = apdat_.GetPerspectiveRender(
						renderX, renderY, renderH, view_.camera_[0], view_.camera_[1], view_.camera_[2]
					);

					// A perspective scale of 1 or less is treated as out of view and nothing is
					// drawn.
					if(rtn[3] <= 1) return;

					renderX = (int)rtn[0];
					renderY = (int)rtn[1];
					renderH = (int)rtn[2];
					renderScaleX = (int)(rtn[3] * renderScaleX / 100);
					renderScaleY = (int)(rtn[3] * renderScaleY / 100);
				}

				// エフェクト情報を追加
				int key = apdat_.effectObjectBuffer_.Size();
				apdat_.effectObjectBuffer_.AddElement(this);

				int alpha = AppData.Clamp((int)(param_[PARAM_ALPHA] + 0.1f), 0, 255);
				// Blend mode 1 is encoded by adding 2000 to the clamped 0..255 alpha.
				if(alphaBlend_ == 1)
					alpha += 2000;

				// Plain images are inserted at 100% scale with no rotation.
				if(image_[0] == 0){
					apdat_.InsertGameObject(
						0, 24, key, wtDepth_, -1, frame_,
						renderX + ofsX, renderY - renderH + ofsY,
						0, -1, 100, 100, 0, 0, 0, alpha, 0
					);
				}else{
					// 回転を補正
					float rot  = Util.AdjustAngle(wtRotate_);
					int   brot = Util.AdjustAngle((int)baseRotate_);
					// When the base rotation is not a multiple of 180 and the combined angle
					// crosses 180, the sprite is mirrored in X and its angle measured from the
					// opposite base.
					if(brot % 180 != 0){
						float rrot = Util.AdjustAngle(brot + rot);
						if((brot <  180 && rrot > 180 ) || (brot >= 180 && rrot < 180)){
							renderScaleX = -1 * renderScaleX;
							rot = rrot - Util.AdjustAngle(-brot);
						}
					}

					apdat_.InsertGameObject(
						0, 24, key, wtDepth_, -1, frame_,
						renderX + ofsX, renderY - renderH + ofsY,
						0, -1, renderScaleX, renderScaleY, rot, 0, 0, alpha, 0
					);
				}
			}

			// Children are drawn with the same offsets; their world values were set by the
			// preceding transform update.
			for(int i = 0; i < children_.Size(); i++){
				Effect eff = (Effect)children_.ElementAt(i);
				eff.Render(ofsX, ofsY);
			}
		}

		public void UpdateWorldTransform() {
			// The root starts from identity with depth 0, rotation 0 and 100% scale.
			trans_.SetIdentity();
			UpdateWorldTransform(trans_, 0, 0, 100, 100);
		}

		private void UpdateWorldTransform(bririlin.unity.m3d4.util3d.Transform trans, int depth, float rotate, float scaleX, float scaleY){
			// 各情報を取得
			int px  = AppData.RoundFloat(param_[PARAM_X]);
			int py  = AppData.RoundFloat(param_[PARAM_Y]);
			int ph  = AppData.RoundFloat(param_[PARAM_H]);

			// Scales are percentages multiplied down the tree. Example: parent 200, own 50, data
			// 100 gives 200*50/100*100/100 = 100.
			scaleX = scaleX * param_[PARAM_SCALE_X] / 100f;
			scaleY = scaleY * param_[PARAM_SCALE_Y] / 100f;

			if (data_ != null) {
				scaleX = scaleX * data_.scale_ / 100f;
				scaleY = scaleY * data_.scale_ / 100f;
			}

			// Each Y unit is worth 200 depth, plus NDEPTH, added to the parent's depth.
			depth += (int)(AppData.RoundFloat(param_[PARAM_Y] + param_[PARAM_DEPTH]) * 200 + param_[PARAM_NDEPTH]);

			// キャラの位置を反映
			if(fighter_ != null && !Check(4)){
				px += (int)(fighter_.x_);
				py += (int)(fighter_.y_);
				ph += (int)(fighter_.h_);
				depth += (int)(fighter_.y_) * 200;
			}

			// Only the root adds baseRotate_, so the base rotation counts once down the chain.
			if(parent_ == null) {
				// 親の場合, 基準回転は1回だけ加えるように
				rotate += baseRotate_ + param_[PARAM_ROTATE];
			} else {
				rotate += param_[PARAM_ROTATE];
			}

			// rotateInt holds scaleX rounded as (int)(scaleX+0.1); both pass to Scale as X and Y.
			int rotateInt = (int)(scaleX + 0.1f);
			int scaleInt = (int)(scaleY + 0.1f);

			// トランスフォームを設定
			trans_.Set(trans);
			// Height goes on the transform's Y axis and ground Y on Z; the outputs are mapped back
			// below.
			trans_.Translate(px, ph, py);

			if(rotateInt != 100 || scaleInt != 100)
				trans_.Scale(rotateInt / 100f, scaleInt / 100f, 1);

			if(parent_ != null) {
				// A child rotates by the difference of base rotations plus its own angle, relative
				// to its parent.
				trans_.Rotate(0, 0, -1, parent_.baseRotate_ - this.baseRotate_ + param_[PARAM_ROTATE]);
			} else {
				trans_.Rotate(0, 0, -1, param_[PARAM_ROTATE]);
			}

			// 情報更新
			bririlin.unity.m3d4.util3d.Vector3D in_ = updateRenderInfo_in;
			bririlin.unity.m3d4.util3d.Vector3D out_ = updateRenderInfo_out;
			in_.Set(0, 0, 0);
			trans_.TransVector(in_, out_);
			wtX_ = out_.GetX();
			wtY_ = out_.GetZ();
			wtH_ = out_.GetY();
			wtDepth_    = depth;
			wtRotate_   = rotate - this.baseRotate_;
			wtScaleX_   = scaleX;
			wtScaleY_   = scaleY;

			if(data_ != null && data_.fixedRotate_) {
				// 適応しないことにする・・
				wtRotate_ = 0;
			}

			if(image_ != null && image_[0] == 0) {
				// 描画オブジェクトが画像なら強制的に高い位置に描画
				wtDepth_    = 1000000000 + (int)(AppData.RoundFloat(param_[PARAM_Y] + param_[PARAM_DEPTH]) * 200 + param_[PARAM_NDEPTH]);
				wtRotate_   = 0;
			}

			// 子供情報も更新
			for(int i = 0; i < children_.Size(); i++){
				Effect eff = (Effect)children_.ElementAt(i);
				// Passes this effect's own trans_ so each child composes on its parent's world
				// transform.
				eff.UpdateWorldTransform(trans_, depth, rotate, scaleX, scaleY);
			}
		}

		private static bririlin.unity.m3d4.util3d.Vector3D updateRenderInfo_in = new bririlin.unity.m3d4.util3d.Vector3D();
		private static bririlin.unity.m3d4.util3d.Vector3D updateRenderInfo_out = new bririlin.unity.m3d4.util3d.Vector3D();


		public void ExecuteScript(){
			if(delay_ > 0) return;

			// エフェクトスクリプトを実行
			if(effectScript_ != null){
				if(data_ == null || data_.type_ == 1){
					// qframe_ makes each frame's spawn entries fire once, though ExecuteScript
					// runs every tick and frame_ repeats while waiting.
					if(qframe_ < frame_){
						qframe_ = frame_;

						// フレームのスクリプトを探す
						for(int i = 0; i < effectScript_.Length; i++){
							// Row header: [0] frame, [1] type, [2] id, [3..] event arguments.
							if(effectScript_[i].Length <= 0 || effectScript_[i][0][0] != frame_) continue;

							int type = effectScript_[i][0][1];
							int id   = effectScript_[i][0][2];
							if(type == 0){
								// Type 0 spawns a child effect from the shared effect data table
								// by id.
								AddEffect(view_, apdat_.effectData_[id], effectScript_[i]);
							}else{
								Effect child = AddEffect(view_, null, effectScript_[i]);

								// エフェクトイベントを起こす
								Event evt = new Event();
								evt.effect_  = this;

								Effect top = GetTopEffect();
								if(top != null) evt.fighter_ = top.fighter_;

								evt.id_      = id;
								evt.arg_     = new int[effectScript_[i][0].Length - 3];

								// Event arguments are the header entries after the first three; a
								// three-entry header gives an empty array.
								if(evt.arg_.Length > 0) System.Array.Copy(effectScript_[i][0], 3, evt.arg_, 0, evt.arg_.Length);

								if(!apdat_.OnEffectEvent(evt)){
									// The event is queued only when the immediate handler returns
									// false.
									apdat_.AddEffectEvent(evt);
								}

								// 削除
								child.alive_ = false;
								children_.RemoveElement(child);
							}
						}
					}
				}
			}

			// スクリプトがない場合は処理しない
			if(script_ != null){
				// 各スクリプト情報を動かす
				for(int i = 1; i < script_.Length; i++){
					int[] scr = script_[i];
					int  cmd = scr[0];
					int  sf  = scr[3];
					int  ef  = scr[4];
					if(ef == -1){
						if(frameLength_ == -2) {
							ef = 72000;
						} else {
							ef = frameLength_ - 1;
						}
					}

					int wait   = GetWait();

					// 時間を計算
					int time   = sf * (wait + 1);
					// Example: start 2, end 4, wait 1 give time 4 and eTime 9 in ticks.
					int eTime  = (ef + 1) * (wait + 1) - 1;

					// 続行不可能であれば終了
					if(count_ < time) continue;
					// Skips rows not yet started or already past, except a row whose start and end
					// tick is the current tick.
					if(count_ != time && eTime < count_) continue;

					// 値を求める
					float pv  = bririlin.unity.graph.Graph.Easing(scr[1], scr[2], eTime - time, count_ - 1 - time, scr[5]);
					// The eased value at this tick and the previous one; adding their difference
					// lets several rows and physics change the same param together.
					float v  = bririlin.unity.graph.Graph.Easing(scr[1], scr[2], eTime - time, count_     - time, scr[5]);

					// パラメータ操作かウエイト操作か
					int param = data.EffectData.SCRCMDTOPARAM[cmd];
					if(param != -1) {
						// Fixed-rotation effects ignore rotation commands.
						if(param == PARAM_ROTATE && data_ != null && data_.fixedRotate_) {
							continue;
						}

						if(count_ == time) {
							// 設定のとき
							param_[param] = v;
						} else {
							param_[param] += v - pv;
						}
					} else
					if(cmd == 6) {
						wait_ = (int)(v + 0.1f);
					}
				}
			}
		}

		//===============================================================================
		//!
		//! 指定ビットがたっているかのチェック
		//!
		//! @param[in]  bit  : ビット情報
		//!
		//! @return true たっている、false たっていない
		//!
		//===============================================================================
		public bool Check(int bit){
			// Takes its bit argument in the form BitUtil expects.
			return bririlin.unity.util.BitUtil.Check(flag_, bit);
		}

		//===============================================================================
		//!
		//!  親情報のビットチェック
		//!
		//! @param     指定BIT
		//!
		//! @return    親エフェクトたちに指定BITが上がっているならTRUE
		//!
		//===============================================================================
		public bool CheckParent(int bit){
			// Walks all ancestors; false for a root.
			for(Effect p = parent_; p != null ; p = p.parent_) {
				if(p.Check(bit)) {
					return true;
				}
			}
			return false;
		}

		public Effect GetTopEffect(){
			// Follows parent_ up to the root; detached effects are their own top.
			if(parent_ == null) return this;

			Effect p = this.parent_;
			while(true){
				if(p.parent_ == null) return p;
				p = p.parent_;
			}
		}

		internal int GetWait(){
			// Waits multiply down the tree. Example: own wait 1 under a parent with wait 2 gives
			// 2*3-1 = 5.
			int twait = wait_ + 1;

			for(Effect p = parent_; p != null; p = p.parent_)
				twait = twait * (p.wait_ + 1);

			return twait - 1;
		}

		/// <summary>
		/// Shifts only effects whose flag passes Check(flag), but always recurses into every child.
		/// </summary>
		public void Move(int dx, int dy, int dh, int flag){
			if(Check(flag)){
				param_[PARAM_X] += dx;
				param_[PARAM_Y] += dy;
				param_[PARAM_H] += dh;
			}

			for(int i = 0; i < children_.Size(); i++){
				Effect eff = (Effect)children_.ElementAt(i);
				eff.Move(dx, dy, dh, flag);
			}
		}

		// エフェクトイベント情報クラス
		public class Event{
			public const int ID_UNLOCK      = 1;
			public const int ID_SILHOUETTE  = 2;
			public const int ID_SHAKE       = 3;
			public const int ID_REACTION    = 4;

			public Fighter          fighter_ = null;
			public Effect           effect_  = null;
			public int              id_      = 0;
			public int[]            arg_     = null;
			/// <summary>
			/// Play frame of the effect; left at 0 when ExecuteScript raises an event.
			/// </summary>
			public int              frame_   = 0; // エフェクトの再生フレーム

		}
	}
}
