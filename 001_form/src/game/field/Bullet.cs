/*
 * Simulates one projectile in battle. The static Shot factories build a bullet from bullet data,
 * add it to the shared AppData bullet list and set its launch speed and direction. Each frame,
 * Update runs the queued pseudo-script commands, advances the launch phase and computes the
 * velocity that Move then applies; Move also emits trail effects and landing effects. Render draws
 * the sprite and thruster flames with a pseudo-3D projection. EXPLODE, LOST and FOLLOW_READY
 * freeze Update, Move and Render, and several getters return static buffers that every bullet
 * shares, so a result must be copied before the next call.
 */
using System;
using data;
using java.util;

namespace game.field
{
	/// <summary>
	/// <para>弾クラス</para>
	/// 
	/// 2008/05/05
	/// 2008/10/09
	/// </summary>
	public class Bullet : GameObject
	{

		/// <summary>
		/// Rows of {angle width, frame code} used by Render for trajectory 2. A code of 100 or more
		/// selects frame code % 100 drawn mirrored. The rows are scanned from a start of 55/2 = 27:
		/// an angle of 100 falls past row 1 (27 to 62) into row 2 (62 to 112), giving frame 2
		/// unmirrored. Angles below 27, or at or above 312, keep row 0's frame 0.
		/// </summary>
		private static readonly int[][] MISSILE_QUADRANT = {
		new int[] {
			55,
			0
		}, new int[] {
			35,
			1
		}, new int[] {
			50,
			2
		}, new int[] {
			35,
			101
		}, new int[] {
			55,
			100
		}, new int[] {
			20,
			103
		}, new int[] {
			70,
			4
		}, new int[] {
			20,
			3
		}
	};

		/// <summary>
		/// Static and shared by all bullets; every Init reassigns it from AppData.GetInstance, so
		/// the static Shot factory can use it once the constructor has run.
		/// </summary>
		private static main.AppData apdat_;

		/// <summary>
		/// ビューポート
		/// </summary>
		public Viewport view_;

		/// <summary>
		/// 弾データ
		/// </summary>
		public BulletData data_;

		/// <summary>
		/// パーツ
		/// </summary>
		public Parts parts_;

		/// <summary>
		/// スキルデータ
		/// </summary>
		public SkillData skill_;

		/// <summary>
		/// カスタムアクト
		/// </summary>
		public int[] cact_;

		/// <summary>
		/// Per-frame displacement, computed by Update from GetMoveVector and added to the position
		/// by Move; index order is x, y, h.
		/// </summary>
		public float vx_, vy_, vh_;

		/// <summary>
		/// Stored relative to the launch y (depth minus y * 200); drawing and effects add the
		/// current y * 200 back, so the sort depth follows the bullet's y.
		/// </summary>
		public int depth_;

		/// <summary>
		/// Frames since the last ChangeState, which resets it; Update increments it at the end of
		/// each call.
		/// </summary>
		public int frame_;

		/// <summary>
		/// 角度
		/// </summary>
		public float rotate_;

		/// <summary>
		/// Z軸角度
		/// </summary>
		public float rotateZ_;

		/// <summary>
		/// Launch angle; trajectory 4 weaves around it and trajectory 5 swings halfway back to it
		/// when leaving SHOT.
		/// </summary>
		public float rotateFirst_;

		/// <summary>
		/// 現在の速度
		/// </summary>
		public float speed_;

		/// <summary>
		/// 最大速度
		/// </summary>
		public float speedMax_, speedMaxOrg_;

		/// <summary>
		/// 初速
		/// </summary>
		public float shotSpeed_;

		/// <summary>
		/// 発射者
		/// </summary>
		public Fighter from_;

		/// <summary>
		/// ターゲット
		/// </summary>
		public Fighter target_;

		/// <summary>
		/// ターゲット
		/// </summary>
		public Fighter[] targets_;

		/// <summary>
		/// 移動ベクトル
		/// </summary>
		public float[] advanceVector_;

		/// <summary>
		/// 軌跡放出の座標
		/// </summary>
		public float[] locus_;

		/// <summary>
		/// 属性軌跡放出の座標
		/// </summary>
		public float[] attrLocus_;

		/// <summary>
		/// 発射時の方向（ロックオン方式のときだけ参照される）
		/// </summary>
		public int shotDirection_;

		/// <summary>
		/// 発射者のベクトル
		/// </summary>
		public float[] shooterVector_;

		/// <summary>
		/// 追尾目標へのベクトル
		/// </summary>
		public float[] targetVector_;

		/// <summary>
		/// 発射者の弾道タイプ
		/// </summary>
		public int shotTraject_;

		/// <summary>
		/// 目標追尾者の弾道タイプ
		/// </summary>
		public int followTraject_;

		/// <summary>
		/// 属性値(0 ... 無属性, 1 ... 炎, 2 ... 雷, 3 ... 水, 4 ... 地)
		/// </summary>
		public int attribute_;

		/// <summary>
		/// 装備パーツボーナス(5 ... 属性魔弾, 6 ... 特殊魔弾)
		/// </summary>
		public int[] badEnchantRatio_;

		/// <summary>
		/// 撃ち出す時の誘導性
		/// </summary>
		public int homingPower_;

		/// <summary>
		/// 武装ボーナス
		/// </summary>
		public int armsBonus_;

		/// <summary>
		/// 惰性ベクトル
		/// </summary>
		public float[] inertiaVector_;

		/// <summary>
		/// 射撃形状のポイント（エネルギー弾では波の上の比率）
		/// </summary>
		public int shotShapePoint_;

		/// <summary>
		/// 弾の発射座セット
		/// </summary>
		public int shotSet_;

		/// <summary>
		/// 弾の発射数
		/// </summary>
		public int shotCount_;

		/// <summary>
		/// 弾の発射ID
		/// </summary>
		public int shotBullet_;

		/// <summary>
		/// 弾の発射まで残りのフレーム
		/// </summary>
		public int shotFrame_;

		/// <summary>
		/// 弾の発射感覚
		/// </summary>
		public int fullautoInterval_;

		/// <summary>
		/// 弾の発射間隔
		/// </summary>
		public int thrustDelay_;

		/// <summary>
		/// 弾の発射SE番号
		/// </summary>
		public int shotSe_;

		/// <summary>
		/// 弾の発射SE演奏待ち
		/// </summary>
		public int shotSeWait_;

		/// <summary>
		/// 弾の発射SEを既に演奏したか
		/// </summary>
		public bool isPlayedShotSe_;

		/// <summary>
		/// カード
		/// </summary>
		public Card card_;

		/// <summary>
		/// Frames 0 to 80 of the launch phase; Update checks it, and GetTraject picks shotTraject_
		/// while in this state.
		/// </summary>
		public const int STATE_SHOT = 0;

		public const int STATE_FOLLOW = 1;

		public const int STATE_FOLLOW_READY = 2;

		public const int STATE_EXPLODE = 3;

		/// <summary>
		/// LOST, like EXPLODE and FOLLOW_READY, makes Update, Move and Render return at once.
		/// </summary>
		public const int STATE_LOST = 4;
		/// <summary>
		/// Battle-view names: flying to the target, exploding, done.
		/// </summary>
		public const int STATE_FLY = STATE_FOLLOW;
		/// <summary>
		/// Aliases share the values of the FOLLOW, EXPLODE and LOST states, so a check on either
		/// name is the same test.
		/// </summary>
		public const int STATE_TIMES_OVER = STATE_EXPLODE;
		public const int STATE_TIMES_END = STATE_LOST;

		/// <summary>
		/// 状態
		/// </summary>
		public int state_;

		/// <summary>
		/// 追尾開始モード
		/// </summary>
		public int mode_;

		/// <summary>
		/// スピードを変化させる疑似スクリプト
		/// </summary>
		public const int SCR_SPEED = 0;

		/// <summary>
		/// 待機疑似スクリプト
		/// </summary>
		public const int SCR_WAIT = 1;

		/// <summary>
		/// 回転を変化させる疑似スクリプト
		/// </summary>
		public const int SCR_ROTATE = 2;

		/// <summary>
		/// ステートを変化させる疑似スクリプト
		/// </summary>
		public const int SCR_STATE = 3;

		/// <summary>
		/// ヒットスクリプト
		/// </summary>
		public const int SCR_HIT = 4;

		/// <summary>
		/// Queue of object[] { int[] script, object[] arg }. script[0] is the SCR_ type and
		/// script[1] counts how many times ExecScript has run that command; the remaining slots are
		/// per-type parameters.
		/// </summary>
		public java.util.Vector script_ = new java.util.Vector();

		/// <summary>
		/// Where AddScript inserts. During ExecScript it is 1, so commands added while a command
		/// runs go right after the head, in call order. It is -1 afterwards, which means append. It
		/// starts at 0, so additions before the first run go in from the front in call order.
		/// </summary>
		private int insertScriptIndex_;

		/// <summary>
		/// 当たり判定
		/// </summary>
		public bool[] hit_;

		/// <summary>
		/// 当たった場所
		/// </summary>
		public float[] hitPoint_;

		/// <summary>
		/// 当たったフレーム数
		/// </summary>
		public int hitFrame_;

		/// <summary>
		/// 今までの当たり判定回数
		/// </summary>
		public int[] hitPower_;

		/// <summary>
		/// 敵をノックバックさせるオフセット
		/// </summary>
		public float[][] hitStruckOffset_;

		/// <summary>
		/// 当たり判定で受ける衝撃ベクトル
		/// </summary>
		public float[] shockVector_;

		/// <summary>
		/// ダメージ計算結果
		/// </summary>
		public int[] damage_;

		/// <summary>
		/// クリティカル攻撃力
		/// </summary>
		public int[] criticalPower_;

		/// <summary>
		/// クリティカルか
		/// </summary>
		public bool[] critical_;

		/// <summary>
		/// 攻撃技術係数（発射プレイヤーの命中値*100 / 目標の回避値）
		/// </summary>
		public int[] attackTechnique_;

		/// <summary>
		/// ダメージ影響力
		/// </summary>
		public int[] influence_;

		/// <summary>
		/// 追尾目標への誘導角度
		/// </summary>
		public float homingAngle_;

		/// <summary>
		/// 追尾時の誘導角度の加算値
		/// </summary>
		public float homingAdd_;

		/// <summary>
		/// 追尾時の誘導角度拡張値
		/// </summary>
		public float homingScale_;

		/// <summary>
		/// 追尾目標へのベクトルとのロケット角度の差
		/// </summary>
		public float homingAngleFirst_;

		/// <summary>
		/// ロケット全開頭の角度
		/// </summary>
		public float rocketAngle_;

		/// <summary>
		/// 障害物と衝突するか
		/// </summary>
		public bool collisionLand_ = true;

		/// <summary>
		/// Init runs first so the shared AppData and the shot sound fields are set before the
		/// bullet data is attached; attribute_ starts from the data's attribute.
		/// </summary>
		public Bullet(BulletData data)
		{
			Init();
			data_ = data;
			attribute_ = data.attribute_;
		}

		/// <summary>
		/// Init runs before the copy, so its defaults are overwritten. Arrays go through
		/// Util.ArrayCopy, and targets_ gets a new array holding the same Fighter references.
		/// script_ is not copied, so the copy starts with an empty command queue and
		/// insertScriptIndex_ at 0.
		/// </summary>
		public Bullet(game.field.Bullet copy) : base(copy)
		{
			Init();
			view_ = copy.view_;
			data_ = copy.data_;
			parts_ = copy.parts_;
			skill_ = copy.skill_;
			cact_ = copy.cact_;
			vx_ = copy.vx_;
			vy_ = copy.vy_;
			vh_ = copy.vh_;
			depth_ = copy.depth_;
			frame_ = copy.frame_;
			rotate_ = copy.rotate_;
			rotateZ_ = copy.rotateZ_;
			rotateFirst_ = copy.rotate_;
			speed_ = copy.speed_;
			speedMax_ = copy.speedMax_;
			speedMaxOrg_ = copy.speedMaxOrg_;
			shotSpeed_ = copy.shotSpeed_;
			from_ = copy.from_;
			target_ = copy.target_;
			if (copy.targets_ != null) {
				targets_ = new Fighter[copy.targets_.Length];
				java.lang.JSystem.Arraycopy(copy.targets_, 0, targets_, 0, targets_.Length);
			}

			advanceVector_ = main.Util.ArrayCopy(copy.advanceVector_);
			locus_ = main.Util.ArrayCopy(copy.locus_);
			attrLocus_ = main.Util.ArrayCopy(copy.attrLocus_);
			shotDirection_ = copy.shotDirection_;
			shooterVector_ = main.Util.ArrayCopy(copy.shooterVector_);
			targetVector_ = main.Util.ArrayCopy(copy.targetVector_);
			shotDirection_ = copy.shotDirection_;
			shotTraject_ = copy.shotTraject_;
			followTraject_ = copy.followTraject_;
			attribute_ = copy.attribute_;
			badEnchantRatio_ = main.Util.ArrayCopy(copy.badEnchantRatio_);
			homingPower_ = copy.homingPower_;
			inertiaVector_ = main.Util.ArrayCopy(copy.inertiaVector_);
			shotShapePoint_ = copy.shotShapePoint_;
			shotSet_ = copy.shotSet_;
			shotCount_ = copy.shotCount_;
			shotBullet_ = copy.shotBullet_;
			shotFrame_ = copy.shotFrame_;
			fullautoInterval_ = copy.fullautoInterval_;
			thrustDelay_ = copy.thrustDelay_;
			shotSe_ = copy.shotSe_;
			shotSeWait_ = copy.shotSeWait_;
			isPlayedShotSe_ = copy.isPlayedShotSe_;
			card_ = copy.card_;
			state_ = copy.state_;
			mode_ = copy.mode_;
			homingAngle_ = copy.homingAngle_;
			homingAdd_ = copy.homingAdd_;
			homingScale_ = copy.homingScale_;
			homingAngleFirst_ = copy.homingAngleFirst_;
			hit_ = main.Util.ArrayCopy(copy.hit_);
			hitFrame_ = copy.hitFrame_;
			hitPoint_ = main.Util.ArrayCopy(copy.hitPoint_);
			hitStruckOffset_ = main.Util.ArrayCopy(copy.hitStruckOffset_);
			hitPower_ = main.Util.ArrayCopy(copy.hitPower_);
			shockVector_ = main.Util.ArrayCopy(copy.shockVector_);
			damage_ = main.Util.ArrayCopy(copy.damage_);
			critical_ = main.Util.ArrayCopy(copy.critical_);
			criticalPower_ = main.Util.ArrayCopy(copy.criticalPower_);
			attackTechnique_ = main.Util.ArrayCopy(copy.attackTechnique_);
			influence_ = main.Util.ArrayCopy(copy.influence_);
			collisionLand_ = copy.collisionLand_;
			rocketAngle_ = copy.rocketAngle_;
		}

		/// <summary>
		/// A shotSe_ of -1 means no launch sound. The shotSeWait_ of -1 lets a sound set later play
		/// on the first SHOT frame unless a wait is given.
		/// </summary>
		private void Init()
		{
			apdat_ = main.AppData.GetInstance();
			badEnchantRatio_ = new int[10];
			shotSe_ = -1;
			shotSeWait_ = -1;
			isPlayedShotSe_ = false;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="from">発射者</param>
		/// <param name="target">ターゲット</param>
		/// <param name="targets">総ターゲット</param>
		/// <param name="influence">総ターゲットのダメージ影響力</param>
		/// <param name="skill">スキル</param>
		/// <param name="parts">パーツ</param>
		/// <param name="x">発射位置(X)</param>
		/// <param name="y">発射位置(Y)</param>
		/// <param name="h">発射位置(H)</param>
		/// <param name="depth">深度</param>
		/// <param name="dir">発射方式(0 ... 目標発射, 1 ... 正面発射)</param>
		public static game.field.Bullet Shot(game.Fighter from, game.Fighter target, game.Fighter[] targets, int[] influence, SkillData skill, game.Parts parts, int x, int y, int h, int depth, int dir, float rotate)
		{
			// Bullet data comes from the equipped parts; cact stays null.
			BulletData data = parts.GetBullet();
			return game.field.Bullet.Shot(from, target, targets, influence, skill, parts, null, data, x, y, h, depth, dir, rotate);
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="from">発射者</param>
		/// <param name="target">ターゲット</param>
		/// <param name="targets">総ターゲット</param>
		/// <param name="influence">総ターゲットのダメージ影響力</param>
		/// <param name="skill">スキル</param>
		/// <param name="cact">カスタムビームの属性値(0.無属性, 1.炎, 2.雷, 3.水, 4.地, 5.属性魔弾, 6.特殊魔弾)</param>
		/// <param name="x">発射位置(X)</param>
		/// <param name="y">発射位置(Y)</param>
		/// <param name="h">発射位置(H)</param>
		/// <param name="depth">深度</param>
		/// <param name="dir">発射方式(0 ... 目標発射, 1 ... 正面発射)</param>
		public static game.field.Bullet Shot(game.Fighter from, game.Fighter target, game.Fighter[] targets, int[] influence, SkillData skill, int[] cact, int x, int y, int h, int depth, int dir, float rotate)
		{
			// cact[10] picks the bullet data entry, and parts stays null, so GetArmsCategory
			// returns -1 for such bullets.
			main.AppData apdat = main.AppData.GetInstance();
			BulletData data = apdat.bulletData_[cact[10]];
			return game.field.Bullet.Shot(from, target, targets, influence, skill, null, cact, data, x, y, h, depth, dir, rotate);
		}

		/// <summary>
		/// Shared builder for both Shot overloads. targets must be non-null, because every
		/// per-target array (hit_, hitPower_, hitStruckOffset_, damage_, criticalPower_, critical_,
		/// attackTechnique_) is sized by its Length and indexed like targets_. influence_ is kept
		/// as the caller's array.
		/// </summary>
		private static game.field.Bullet Shot(game.Fighter from, game.Fighter target, game.Fighter[] targets, int[] influence, SkillData skill, game.Parts parts, int[] cact, BulletData bullet, int x, int y, int h, int depth, int dir, float rotate)
		{
			game.field.Bullet bullet_ = new game.field.Bullet(bullet);
			bullet_.view_ = from.GetViewport();
			bullet_.from_ = from;
			bullet_.target_ = target;
			bullet_.targets_ = targets;
			bullet_.influence_ = influence;
			bullet_.x_ = x;
			bullet_.y_ = y;
			bullet_.h_ = h;
			bullet_.baseH_ = h;
			// For depth 1000 launched at y 5, depth_ becomes 0, and drawing at y 5 yields 1000
			// again.
			bullet_.depth_ = depth - (int)bullet_.y_ * 200;
			bullet_.shotDirection_ = dir;
			bullet_.rotate_ = bullet_.rotateFirst_ = rotate;
			bullet_.shotTraject_ = bullet.trajectory_;
			bullet_.followTraject_ = bullet.trajectory_;
			bullet_.speedMax_ = bullet_.speedMaxOrg_ = bullet.speed_;
			bullet_.speed_ = bullet_.speedMax_;
			bullet_.targetVector_ = new float[3];
			bullet_.hit_ = new bool[targets.Length];
			bullet_.hitPoint_ = new float[3];
			bullet_.hitPower_ = new int[targets.Length];
			bullet_.hitStruckOffset_ = new float[targets.Length][];
			for (int i = 0; i < targets.Length; i++) {
				bullet_.hitStruckOffset_[i] = new float[3];
			}

			bullet_.shockVector_ = new float[3];
			bullet_.hitFrame_ = 0;
			bullet_.damage_ = new int[targets.Length];
			bullet_.criticalPower_ = new int[targets.Length];
			bullet_.critical_ = new bool[targets.Length];
			bullet_.attackTechnique_ = new int[targets.Length];
			bullet_.skill_ = skill;
			bullet_.parts_ = parts;
			bullet_.cact_ = cact;
			// Called here so frame_ and the trail arrays start cleared, while shotTraject_ is
			// still the data's raw value.
			bullet_.ChangeState(game.field.Bullet.STATE_SHOT);
			// Trajectory 5 applies only during SHOT; after launch the bullet flies straight.
			if (bullet_.followTraject_ == 5) {
				bullet_.followTraject_ = BulletData.TRAJECT_STRAIGHT;
			}

			// Down trajectories: in area 2 speed is forced to 0 and the down trajectory is kept.
			// Elsewhere a zero speed becomes 30 and both phases become straight. Because
			// speedMaxOrg_ is 0 in area 2, ChangeState later restores the data speed on entering
			// FOLLOW.
			if (bullet_.shotTraject_ == BulletData.TRAJECT_DOWN || bullet_.shotTraject_ == BulletData.TRAJECT_NEW_DOWN) {
				if (from.GetArea() == 2) {
					bullet_.speedMax_ = bullet_.speedMaxOrg_ = 0;
				}
				else {
					if (bullet_.speedMax_ == 0) {
						bullet_.speedMax_ = bullet_.speedMaxOrg_ = 30;
					}

					bullet_.shotTraject_ = bullet_.followTraject_ = BulletData.TRAJECT_STRAIGHT;
				}
			}

			// The launch speed is the starting speed. With thrust acceleration it is a third of
			// the maximum (30 gives 10, and Update then adds 2 per frame back to 30). Trajectory 4
			// launches at half speed, and the rest at full speed.
			bullet_.shotSpeed_ = bullet_.speedMax_;
			if (bullet.thrustAccel_) {
				bullet_.shotSpeed_ = bullet_.speedMax_ / 3;
			}
			else if (bullet_.shotTraject_ == 4) {
				bullet_.shotSpeed_ /= 2;
			}
			else {
				bullet_.shotSpeed_ = bullet_.speedMax_;
			}

			bullet_.speed_ = bullet_.shotSpeed_;
			// Copied, so later changes to the shooter's movement do not affect the shot;
			// GetMoveVector adds it to every SHOT frame.
			float[] shooterVector = from.GetMoveVectorSpeed();
			bullet_.shooterVector_ = main.Util.ArrayCopy(shooterVector);
			// Registration in the shared list happens here, before the advance vector is filled
			// in.
			apdat_.bullets_.AddElement(bullet_);
			bullet_.advanceVector_ = new float[3];
			// Unit direction by trajectory: straight down (h -1) for the down types, straight up
			// for trajectory 3, otherwise sin/cos of rotate_ in the x-h plane.
			if (bullet_.GetTraject() == BulletData.TRAJECT_DOWN || bullet_.GetTraject() == BulletData.TRAJECT_NEW_DOWN) {
				bullet_.advanceVector_[2] = -1;
			}
			else if (bullet_.GetTraject() == 3) {
				bullet_.advanceVector_[2] = 1;
			}
			else {
				bullet_.advanceVector_[0] = bririlin.unity.m3d4.util3d.FastMath.Sin(bullet_.rotate_);
				bullet_.advanceVector_[2] = bririlin.unity.m3d4.util3d.FastMath.Cos(bullet_.rotate_);
			}

			return bullet_;
		}

		/// <summary>
		/// 指定した状態に移行
		/// </summary>
		/// <param name="state">状態</param>
		public void ChangeState(int state)
		{
			// Trajectory 5 leaving SHOT for a follow state moves rotate_ halfway back to the
			// launch angle: 100 with a launch angle of 90 becomes 95.
			if (shotTraject_ == 5 && state_ == game.field.Bullet.STATE_SHOT) {
				if (state == game.field.Bullet.STATE_FOLLOW || state == game.field.Bullet.STATE_FOLLOW_READY) {
					rotate_ += (rotateFirst_ - rotate_) * 50 / 100;
				}
			}

			state_ = state;
			frame_ = 0;
			// Trails restart in the new state; Move recreates them from the current emitter
			// position.
			locus_ = null;
			attrLocus_ = null;
			if (state == game.field.Bullet.STATE_FOLLOW || state == game.field.Bullet.STATE_FOLLOW_READY) {
				// A zero original maximum (as set for area 2 down shots) falls back to the data
				// speed, so follow states always restore full speed.
				if (speedMaxOrg_ == 0) {
					speedMax_ = speedMaxOrg_ = data_.speed_;
				}

				speedMax_ = speedMaxOrg_;
				speed_ = speedMax_;
			}
		}

		/// <summary>
		/// 弾を更新
		/// </summary>
		public void Update()
		{
			// Frozen states do nothing, so frame_ and the velocity stay as they were.
			if (state_ == game.field.Bullet.STATE_EXPLODE || state_ == game.field.Bullet.STATE_LOST || state_ == game.field.Bullet.STATE_FOLLOW_READY) {
				return;
			}

			// Script commands run before the state logic, so a speed, rotation or state they set
			// takes effect in this frame's velocity.
			ExecScript();
			if (state_ == game.field.Bullet.STATE_SHOT) {
				// shotSeWait_ counts down one per frame and the sound plays once when it reaches 0
				// or less; isPlayedShotSe_ stops repeats.
				if (shotSe_ != -1 && !isPlayedShotSe_) {
					if (shotSeWait_ <= 0) {
						apdat_.PlaySe(shotSe_);
						isPlayedShotSe_ = true;
					}

					--shotSeWait_;
				}

				// SHOT ends after 81 updates (frame_ 0 to 80), or earlier when a trailing bullet,
				// not on trajectory 2, leaves the band -120..360 horizontally and -300..540
				// vertically around the camera.
				if (frame_ > 80) {
					locus_ = null;
					ChangeState(game.field.Bullet.STATE_FOLLOW_READY);
				}
				else if (locus_ != null && GetTraject() != 2 && view_ != null) {
					float camX = x_ - view_.camera_[0];
					float camY = y_ - view_.camera_[1] - (h_ - view_.camera_[2]);
					if (camX < -120 || 360 < camX || camY < -300 || 540 < camY) {
						locus_ = null;
						ChangeState(game.field.Bullet.STATE_FOLLOW_READY);
					}
				}

				// Rechecked because the step above may have left SHOT.
				if (state_ == game.field.Bullet.STATE_SHOT) {
					if (data_.thrustAccel_) {
						// Thrust acceleration adds 2 per frame up to speedMax_.
						speed_ = main.AppData.ClampMax(speed_ + 2, speedMax_);
					}

					if (GetTraject() == 2) {
						// Trajectory 2 tilts rotateZ_ from 0 to 60 over frames 0 to 14, then back
						// to 0 over frames 15 to 29, using Graph.Easing.
						float p = frame_;
						if (0 <= p && p < 30) {
							if (p < 15) {
								rotateZ_ = bririlin.unity.graph.Graph.Easing(0.0f, 60.0f, 10.0f, p, -80.0f);
							}
							else {
								rotateZ_ = bririlin.unity.graph.Graph.Easing(60.0f, 0.0f, 10.0f, p - 15, +80.0f);
							}
						}
					}
					else if (GetTraject() == 4) {
						// Trajectory 4 weaves: rotate_ swings around the launch angle by
						// sin(homingAngle_) * homingScale_, and the phase advances by homingAdd_
						// each frame.
						rotate_ = rotateFirst_ + bririlin.unity.m3d4.util3d.FastMath.Sin(homingAngle_) * homingScale_;
						homingAngle_ = homingAngle_ + homingAdd_;
					}
					else if (GetTraject() == 5 && (3 <= frame_ && frame_ < 15)) {
						// Trajectory 5 jitters the angle by (Random(31) - 15) / 10 on frames 3 to
						// 14 only.
						rotate_ += (main.Util.Random(31) - 15) / 10f;
					}
				}
			}

			// The returned array is shared, so its values are copied into fields before anything
			// else calls GetMoveVector; Move applies them.
			float[] vector = GetMoveVector();
			vx_ = vector[0];
			vy_ = vector[1];
			vh_ = vector[2];
			// While positive, Render skips the thruster flames.
			if (thrustDelay_ > 0) {
				--thrustDelay_;
			}

			++frame_;
		}

		/// <summary>
		/// ベクトルを取得
		/// </summary>
		/// <returns>ベクトル</returns>
		private static float[] getMoveVector_result = new float[3];

		/// <summary>
		/// Velocity is the front vector times speed_, plus state-specific terms. This has a side
		/// effect: on down trajectories it also turns rotate_ each call. The result is a static
		/// buffer shared by all bullets.
		/// </summary>
		public float[] GetMoveVector()
		{
			float[] frontVector = GetFrontVector();
			for (int i = 0; i < game.field.Bullet.getMoveVector_result.Length; i++) {
				game.field.Bullet.getMoveVector_result[i] = frontVector[i] * speed_;
			}

			int traject = GetTraject();
			if (state_ == game.field.Bullet.STATE_SHOT) {
				if (traject == 2) {
					// Trajectory 2 sinks 2 units per frame in h during its first 5 frames.
					if (frame_ < 5) {
						game.field.Bullet.getMoveVector_result[2] -= 2;
					}
				}
				else if (traject == BulletData.TRAJECT_DOWN || traject == BulletData.TRAJECT_NEW_DOWN) {
					// Down trajectories fall faster each frame, by 0.09 * frame squared (frame 10
					// subtracts 9), with the h velocity floored at minus the data speed. The angle
					// eases into the 135 to 225 range, and only from outside it.
					game.field.Bullet.getMoveVector_result[2] = main.AppData.ClampMin(game.field.Bullet.getMoveVector_result[2] - 0.09f * (frame_ * frame_), -data_.speed_);
					float d = bririlin.unity.graph.Graph.Easing(0, 1, 20, frame_, 0);
					rotate_ = main.Util.AdjustAngle(rotate_);
					if (rotate_ < 135) {
						rotate_ = main.AppData.ClampMax(rotate_ + d, 135);
					}

					if (rotate_ > 225) {
						rotate_ = main.AppData.ClampMin(rotate_ - d, 225);
					}
				}

				// During SHOT the shooter's copied velocity is added, so the shot inherits its
				// motion.
				if (shooterVector_ != null) {
					game.field.Bullet.getMoveVector_result[0] += shooterVector_[0];
					game.field.Bullet.getMoveVector_result[1] += shooterVector_[1];
					game.field.Bullet.getMoveVector_result[2] += shooterVector_[2];
				}
			}
			else if (state_ == game.field.Bullet.STATE_FOLLOW && targetVector_ != null && GetTraject() != 2) {
				game.field.Bullet.getMoveVector_result[0] += targetVector_[0];
				game.field.Bullet.getMoveVector_result[1] += targetVector_[1];
				game.field.Bullet.getMoveVector_result[2] += targetVector_[2];
			}

			return game.field.Bullet.getMoveVector_result;
		}

		/// <summary>
		/// 進行方向ベクトルを取得
		/// </summary>
		/// <returns>進行方向ベクトル</returns>
		private static float[] getFrontVector_result = new float[3];
		private static bririlin.unity.m3d4.util3d.Transform getFrontVector_trans = new bririlin.unity.m3d4.util3d.Transform();

		private static bririlin.unity.m3d4.util3d.Vector3D getFrontVector_vec1 = new bririlin.unity.m3d4.util3d.Vector3D();

		private static bririlin.unity.m3d4.util3d.Vector3D getFrontVector_vec2 = new bririlin.unity.m3d4.util3d.Vector3D();

		/// <summary>
		/// Returns a unit direction as {x, y, h} in a static buffer shared by all bullets. With no
		/// tilt it is {sin rotate_, 0, cos rotate_} in the x-h plane. With a tilt, (0,1,0) is
		/// rotated by rotateZ_ about Y and by rotate_ about -Z, then the Transform's y and z are
		/// swapped, because its y is height here.
		/// </summary>
		public float[] GetFrontVector()
		{
			if (rotateZ_ != 0) {
				game.field.Bullet.getFrontVector_trans.SetIdentity();
				game.field.Bullet.getFrontVector_trans.Rotate(0, 1, 0, rotateZ_);
				game.field.Bullet.getFrontVector_trans.Rotate(0, 0, -1, rotate_);
				game.field.Bullet.getFrontVector_vec1.Set(0, 1, 0);
				game.field.Bullet.getFrontVector_trans.TransVector(game.field.Bullet.getFrontVector_vec1, game.field.Bullet.getFrontVector_vec2);
				game.field.Bullet.getFrontVector_result[0] = game.field.Bullet.getFrontVector_vec2.x_;
				game.field.Bullet.getFrontVector_result[1] = game.field.Bullet.getFrontVector_vec2.z_;
				game.field.Bullet.getFrontVector_result[2] = game.field.Bullet.getFrontVector_vec2.y_;
			}
			else {
				game.field.Bullet.getFrontVector_result[0] = bririlin.unity.m3d4.util3d.FastMath.Sin(rotate_);
				game.field.Bullet.getFrontVector_result[1] = 0;
				game.field.Bullet.getFrontVector_result[2] = bririlin.unity.m3d4.util3d.FastMath.Cos(rotate_);
			}

			return game.field.Bullet.getFrontVector_result;
		}

		/// <summary>
		/// Applies the velocity from Update, emits trails, and on ground contact spawns impact
		/// effects and ends in LOST.
		/// </summary>
		public void Move()
		{
			if (state_ == game.field.Bullet.STATE_EXPLODE || state_ == game.field.Bullet.STATE_LOST || state_ == game.field.Bullet.STATE_FOLLOW_READY) {
				return;
			}

			// 軌跡放出の開始
			if (data_.locusEffect_.Length > 0 && locus_ == null) {
				// Copies are stored, because GetLocusPosition returns a shared buffer and the
				// trail walk below moves these points.
				locus_ = main.Util.ArrayCopy(GetLocusPosition());
			}

			// Attribute trails use attrEffectParam_ [1] as the offset and [0] as the spacing, and
			// apply only when the data's attribute effect type is 0 and the bullet's attribute has
			// an effect id.
			if (data_.attrEffectType_ == 0 && data_.attrEffectId_[attribute_] != -1 && attrLocus_ == null) {
				attrLocus_ = main.Util.ArrayCopy(GetLocusPosition(data_.attrEffectParam_[1]));
			}

			bool land = false; // 着弾
			if (state_ == game.field.Bullet.STATE_FOLLOW) {
				int traject = GetTraject();
				// The ground check applies only in FOLLOW and only when collisionLand_ is set. It
				// is skipped while any target this bullet has hit still has state_ 0.
				if (collisionLand_) {
					bool landHit = false;
					for (int i = 0; i < hit_.Length; i++) {
						if (hit_[i] && targets_[i].state_ == 0) {
							// ヒットターゲットが生きている場合
							// 地面にヒットしない
							landHit = true;
						}
					}

					// The step is shortened to end exactly at h 0: at h 10 with vh -25, the rate
					// is 0.4, so vh becomes -10 and h lands on 0. x and y scale by the same rate.
					if (h_ + vh_ <= 0 && !landHit) {
						float range = 0 - h_;
						float rate = range / vh_;
						vx_ *= rate;
						vy_ *= rate;
						vh_ *= rate;
						land = true;
					}
				}
			}

			x_ += vx_;
			y_ += vy_;
			h_ += vh_;
			// baseH_ moves with h_ so both heights stay in step.
			baseH_ += vh_;
			// 弾軌跡のエフェクトを放出
			for (int phase = 0; phase < 2; phase++) {
				if (view_ == null) {
					continue;
				}

				// フェーズ0 ... 本体の軌跡
				// フェーズ1 ... 属性の軌跡
				float[] locus = null;
				int interval = 0;
				int locusOffset = 0;
				if (phase == 0) {
					if (locus_ == null) {
						continue;
					}

					locus = locus_;
					interval = data_.locusInterval_;
					locusOffset = data_.locusOffset_;
				}

				if (phase == 1) {
					if (attrLocus_ == null || data_.attrEffectType_ != 0 || data_.attrEffectId_[attribute_] == -1) {
						continue;
					}

					locus = attrLocus_;
					interval = data_.attrEffectParam_[0];
					locusOffset = data_.attrEffectParam_[1];
				}

				int[] view = view_.GetViewRect();
				float[] effectPosition = GetLocusPosition(locusOffset);
				float vecX, vecY, vecH, length;
				vecX = effectPosition[0] - locus[0];
				vecY = effectPosition[1] - locus[1];
				vecH = effectPosition[2] - locus[2];
				// Only the x-h distance is measured; y is divided by the same length, so it
				// follows along without counting toward the spacing.
				length = bririlin.unity.m3d4.util3d.FastMath.Sqrt(vecX * vecX + vecH * vecH);
				if (length > 0) {
					vecX /= length;
					vecY /= length;
					vecH /= length;
					for (float i = interval, nowLength = 0; nowLength < length - i; nowLength += i) {
						locus[0] += vecX * i;
						locus[1] += vecY * i;
						locus[2] += vecH * i;
						float[] point = apdat_.GetPerspectivePoint(locus[0] - view_.camera_[0], locus[2] - view_.camera_[2], locus[1] - view_.camera_[1], 0, 0, 0);
						// Effects that project more than 400 outside the view rect are skipped,
						// but the trail point still advances.
						if (point[0] < view[0] - 400 || view[0] + view[2] + 400 < point[0] || point[1] < view[1] - 400 || view[1] + view[3] + 400 < point[1]) {
							continue;
						}

						Effect loc = null;
						float ang = bririlin.unity.math.KairoMath.VecToAngle(vecX, vecH);
						if (phase == 0) {
							// The body trail sorts 100 behind the bullet's depth at that y; the
							// attribute trail sorts 100 in front.
							loc = apdat_.AddEffectObject(view_, null, data_.locusEffect_, (int)locus[0], (int)locus[1], (int)locus[2], (int)(locus[1] * 200 + depth_ - 100), 0, new float[] { ang, data_.baseAngle_ });
						}
						else {
							loc = apdat_.AddEffectObject(view_, null, data_.attrEffectId_[attribute_], (int)locus[0], (int)locus[1], (int)locus[2], (int)(locus[1] * 200 + depth_ + 100), 0, new float[] { ang, data_.baseAngle_ });
						}

						// During SHOT each effect gets the shooter's velocity in param_ slots 12
						// to 14.
						if (state_ == game.field.Bullet.STATE_SHOT) {
							loc.param_[12] = shooterVector_[0];
							loc.param_[13] = shooterVector_[1];
							loc.param_[14] = shooterVector_[2];
						}
					}
				}
			}

			// Ground impact. Effects spawn only when the data's hitReal_ is set, but the bullet
			// always ends in LOST.
			if (land) {
				if (data_.hitReal_) {
					// エフェクトを発生
					game.field.Field field = apdat_.field_;
					int landform = field.landform_;
					int holeId, hitGroundId, groundBombId;
					holeId = -1;
					hitGroundId = -1;
					groundBombId = -1;
					int hitGroundMirror = 0;
					int exSizeIndex = data_.hitSize_;
					// An explosive bullet uses one size larger for the water column, capped at 2.
					int groundBombSizeIndex = exSizeIndex;
					if (data_.hitExplosion_) {
						groundBombSizeIndex = main.AppData.ClampMax(groundBombSizeIndex + 1, 2);
					}

					// Landform 4 gets only a water column. Other ground gets a hole and a ground
					// hit, plus a ground bomb for explosive bullets, with mirror mode 2 at size 0
					// and 1 otherwise.
					if (landform == 4) {
						hitGroundId = EffectData.SIZEOF_WATER_COLUMN[groundBombSizeIndex];
					}
					else {
						holeId = EffectData.SIZEOF_HOLE[exSizeIndex];
						hitGroundId = EffectData.SIZEOF_HIT_GROUND[exSizeIndex];
						if (data_.hitExplosion_) {
							groundBombId = EffectData.SIZEOF_GROUND_BOMB[exSizeIndex];
							if (exSizeIndex == 0) {
								hitGroundMirror = 2;
							}
							else {
								hitGroundMirror = 1;
							}
						}
					}

					int effectDepth = (int)y_ * 200 + depth_;
					if (holeId != -1) {
						Effect hole = apdat_.AddEffectObject(view_, null, holeId, (int)(x_ + vx_), (int)(y_ + vy_), 0, effectDepth, 0, new float[] { rotate_, data_.baseAngle_ });
						// The hole effect is given a fixed length of 60 frames.
						hole.frameLength_ = 60;
					}

					if (groundBombId != -1) {
						apdat_.AddEffectObject(view_, null, groundBombId, (int)(x_ + vx_), (int)(y_ + vy_), 0, effectDepth, 0, new float[] { rotate_, data_.baseAngle_ });
					}

					if (hitGroundId != -1) {
						//  depth + 1 ... 地面との着弾syake はみ出ないように
						apdat_.AddEffectObject(view_, null, hitGroundId, (int)(x_ + vx_), (int)(y_ + vy_), 0, effectDepth + 1, 0, new float[] { rotate_, data_.baseAngle_ }, 100, hitGroundMirror);
					}

					if (data_.hitExplosion_) {
						apdat_.PlaySe(9);
					}

					// Shake strength is hitSize_, plus 1 for explosive bullets; 0 means no shake.
					int shakeLevel = GetShakeScale();
					if (shakeLevel > 0) {
						GetViewport().SetShake(shakeLevel);
					}
				}

				ChangeState(game.field.Bullet.STATE_LOST);
				return;
			}
		}

		/// <summary>
		/// 軌跡エフェクト放出位置を取得
		/// </summary>
		/// <returns>着弾位置</returns>
		private static float[] getLocusPosition_result = new float[3];

		/// <summary>
		/// Uses the data's trail offset.
		/// </summary>
		public float[] GetLocusPosition()
		{
			return GetLocusPosition(data_.locusOffset_);
		}

		/// <summary>
		/// 軌跡エフェクト放出位置を取得
		/// </summary>
		/// <returns>着弾位置</returns>
		public float[] GetLocusPosition(int offset)
		{
			float[] vector = GetFrontVector();
			game.field.Bullet.getLocusPosition_result[0] = x_ - vector[0] * offset;
			game.field.Bullet.getLocusPosition_result[1] = y_ - vector[1] * offset;
			game.field.Bullet.getLocusPosition_result[2] = h_ - vector[2] * offset;
			return game.field.Bullet.getLocusPosition_result;
		}

		/// <summary>
		/// 弾を描画
		/// </summary>
		/// <param name="ofsX">描画先オフセット位置X</param>
		/// <param name="ofsY">描画先オフセット位置Y</param>
		public void Render(int ofsX, int ofsY)
		{
			// Frozen states draw nothing.
			if (state_ == game.field.Bullet.STATE_EXPLODE || state_ == game.field.Bullet.STATE_LOST || state_ == game.field.Bullet.STATE_FOLLOW_READY) {
				return;
			}

			bririlin.unity.ui.Seb seb = data_.GetSeb();
			int sebIndex = data_.sebNo_;
			float[] rotate = GetRenderRotate();
			bool mirror = false;
			int frame = 0;
			int maxFrame = seb.GetMaxFrame();
			int traject = GetTraject();
			// Frame choice: a fixed data frame wins. Otherwise trajectory 2 picks a frame from the
			// tilt angle via MISSILE_QUADRANT, and the rest loop through the animation by frame_.
			if (data_.frame_ != -1) {
				frame = data_.frame_;
			}
			else if (traject == 2) {
				float ang = main.Util.AdjustAngle(rotate[1]);
				frame = MISSILE_QUADRANT[0][1];
				int end = MISSILE_QUADRANT[0][0] / 2;
				for (int index = 1; index < MISSILE_QUADRANT.Length; index++) {
					if (end <= ang && ang < end + MISSILE_QUADRANT[index][0]) {
						frame = MISSILE_QUADRANT[index][1] % 100;
						mirror = MISSILE_QUADRANT[index][1] >= 100;
						break;
					}

					end += MISSILE_QUADRANT[index][0];
				}
			}
			else {
				frame = frame_ % maxFrame;
			}

			float ox = x_, oy = y_, oh = h_;
			// x_ and h_ are overwritten with projected values only for drawing; the finally block
			// restores them, even if drawing throws.
			try {
				int scale = 100;
				// 疑似3D
				if (view_ != null && view_.perspective_) {
					float camX = view_.camera_[0];
					float camY = view_.camera_[1];
					float camH = view_.camera_[2];
					float posX = x_ - camX;
					float posY = y_ - camY;
					float posH = h_ - camH;
					// Scale is how far a 100-unit x offset projects, in percent. A result of 0 or
					// less leaves the bullet undrawn.
					int zoomTest = 100;
					float pOrgX = apdat_.GetPerspectivePoint(0, posH, posY, 0, 0, 0)[0];
					float pCalcX = apdat_.GetPerspectivePoint(zoomTest, posH, posY, 0, 0, 0)[0];
					scale = (int)(pCalcX - pOrgX) * 100 / zoomTest;
					if (scale > 0) {
						float[] persPoint = apdat_.GetPerspectivePoint(posX, posH, posY, 0, 0, 0);
						x_ = persPoint[0] + camX;
						// Chosen so y_ - h_ equals the projected screen y plus camY - camH, which
						// is the value the draw call below subtracts.
						h_ = -persPoint[1] + y_ - camY + camH;
					}
				}

				// 描画
				if (scale > 0) {
					float rotateZ = mirror ? -rotate[0] : rotate[0];
					int scaleX = scale;
					int scaleY = scale;
					// Mirroring flips the X scale and negates the sprite angle.
					if (mirror) {
						scaleX = -scaleX;
					}

					int depth = (int)y_ * 200 + depth_;
					apdat_.InsertGameObject(0, 14, 0, depth, sebIndex, frame, (int)x_ + ofsX, (int)(y_ - h_) + ofsY, 0, -1, scaleX, scaleY, rotateZ);
					if (data_.thrustEffect_ != -1) {
						// スラスター噴射位置
						if (thrustDelay_ <= 0) {
							// Thruster points are indexed by the sprite frame. Each point's x and
							// y offsets are scaled and rotated with the sprite, and its third
							// value adds depth in steps of 10.
							int[][] points = data_.thrustPoints_[frame];
							data.EffectData effectData = apdat_.effectData_[data_.thrustEffect_];
							int effSeb = effectData.effectScript_[0][0][1];
							float effRotate = effectData.baseRotate_;
							float[] computeVec = GetFrontVector();
							float shotAngle = 0;
							// When the front vector has no x-h length, the flame angle stays 0.
							if (computeVec[0] * computeVec[0] + computeVec[2] * computeVec[2] > 0) {
								shotAngle = bririlin.unity.math.KairoMath.VecToAngle(computeVec[0], computeVec[2]);
							}

							for (int i = 0; i < points.Length; i++) {
								float[] point = main.Util.RotatePoint(points[i][0] * scaleX / 100, points[i][1] * scaleY / 100, rotateZ);
								// The flame alternates between two frames per sprite frame: frame
								// * 2 plus frame_ % 2.
								int thrustLayerF = frame * 2 + frame_ % 2;
								apdat_.InsertGameObject(0, 16, 0, depth + points[i][2] * 10, effSeb, thrustLayerF, (int)(x_ + point[0]) + ofsX, (int)(y_ - h_ + point[1]) + ofsY, 0, -1, scale, scale, shotAngle - effRotate);
							}
						}
					}
				}
			}
			finally {
				x_ = ox;
				y_ = oy;
				h_ = oh;
			}
		}

		public override Viewport GetViewport()
		{
			return view_;
		}

		/// <summary>
		/// セットされた疑似スクリプトを実行する
		/// </summary>
		public void ExecScript()
		{
			// Runs the head command. A finished command is removed and the next one runs in the
			// same call. An unfinished one ends the call, so commands run one at a time in order,
			// and zero-length ones fall through.
			while (script_.Size() > 0) {
				insertScriptIndex_ = 1;

				try {
					object[] first = (object[])script_.FirstElement();
					int[] script = (int[])first[0];
					object[] arg = (object[])first[1];
					int type = script[0];
					int frame = script[1];
					++script[1];
					bool del = false;
					if (type == SCR_SPEED) {
						// Captures the current speed on the first run and eases from it to
						// script[3] over script[4] frames. AddScriptSpeed(30, 10) finishes on its
						// 11th run.
						if (frame == 0) {
							script[2] = (int)speed_;
						}

						speed_ = bririlin.unity.graph.Graph.Easing(script[2], script[3], script[4], frame, 0);
						del = frame >= script[4];
					}
					else if (type == SCR_WAIT) {
						// Finishes once it has run script[2] times; a wait of 0 is removed on its
						// first run, and the next command runs at once.
						del = frame >= script[2];
					}
					else if (type == SCR_ROTATE) {
						if (script[2] == 0) {
							// 絶対値
							if (frame == 0) {
								script[3] = (int)rotate_;
								script[4] = (int)rotateZ_;
							}

							rotate_ = bririlin.unity.graph.Graph.Easing(script[3], script[5], script[7], frame, 0);
							rotateZ_ = bririlin.unity.graph.Graph.Easing(script[4], script[6], script[7], frame, 0);
							del = frame >= script[7];
						}
						else if (script[2] == 1) {
							// ターゲットを向く
							float tx = script[3], ty = script[4], th = script[5];
							// Aims at the target's position plus its current move vector plus the
							// offset; without a target the offset alone is the point.
							if (arg[0] != null) {
								Fighter target = (Fighter)arg[0];
								float[] targetVector = target.GetMoveVector();
								tx += target.x_ + targetVector[0];
								ty += target.y_ + targetVector[1];
								th += target.h_ + targetVector[2];
							}

							float moveX = tx - x_;
							float moveY = ty - y_;
							float moveZ = th - h_;
							float maxAngle = script[6];
							float[] vec = GetMoveVector();
							// Components are passed as (x, h, y), matching GetFrontVector's axis
							// swap.
							bririlin.unity.m3d4.util3d.Vector3D vector1 = new bririlin.unity.m3d4.util3d.Vector3D(vec[0], vec[2], vec[1]);
							bririlin.unity.m3d4.util3d.Vector3D vector2 = new bririlin.unity.m3d4.util3d.Vector3D(moveX, moveZ, moveY);
							float ang = main.Util.VecToAngle(vector1.x_, vector1.y_, vector1.z_, vector2.x_, vector2.y_, vector2.z_);
							// The angle is wrapped into -180..180. Turns of 1 degree or less are
							// ignored, and larger ones are clamped to plus or minus maxAngle per
							// frame.
							ang %= 360;
							if (ang > 180) {
								ang -= 360;
							}

							if (java.lang.JMath.Abs(ang) > 1) {
								if (ang > maxAngle) {
									ang = maxAngle;
								}

								if (ang < -maxAngle) {
									ang = -maxAngle;
								}

								// The move vector is turned about the normal of the two vectors,
								// then split into the tilt (rotateZ_) and the heading (rotate_) by
								// undoing the tilt before taking the second angle.
								bririlin.unity.m3d4.util3d.Vector3D normalVector = bririlin.unity.math.KairoMath.GetNormalVector(new bririlin.unity.m3d4.util3d.Vector3D(), vector1, vector2);
								bririlin.unity.m3d4.util3d.Transform trans = new bririlin.unity.m3d4.util3d.Transform();
								trans.Rotate(normalVector, ang);
								bririlin.unity.m3d4.util3d.Vector3D vec3 = new bririlin.unity.m3d4.util3d.Vector3D();
								trans.TransVector(vector1, vec3);
								float worldRotZ = bririlin.unity.math.KairoMath.VecToAngle(1, 0, vec3.GetX(), -vec3.GetZ());
								trans.SetIdentity();
								trans.Rotate(0, 1, 0, -worldRotZ);
								trans.TransVector(vec3, vec3);
								float worldRotY = bririlin.unity.math.KairoMath.VecToAngle(0, -1, vec3.GetX(), -vec3.GetY());
								rotate_ = worldRotY;
								rotateZ_ = worldRotZ;
							}

							// Finishes once frame reaches script[7]; with a time of 0 that happens
							// on its first run.
							del = frame >= script[7];
						}
					}
					else if (type == SCR_STATE) {
						// Finishes at once, so the following commands run in the same call.
						ChangeState(script[2]);
						del = true;
					}

					if (del) {
						script_.RemoveElementAt(0);
						continue;
					}

					break;
				}
				finally {
					insertScriptIndex_ = -1;
				}
			}
		}

		/// <summary>
		/// スピードを変化させる疑似スクリプトをセットする
		/// </summary>
		/// <param name="speed">スピード</param>
		/// <param name="time">更新時間</param>
		public void AddScriptSpeed(int speed, int time)
		{
			// Slot 2 is filled with the starting speed when the command first runs.
			AddScript(new int[]{
			SCR_SPEED,
			0,
			0,
			speed,
			time
		}, null);
		}

		/// <summary>
		/// 待機疑似スクリプトをセットする
		/// </summary>
		/// <param name="time">待機時間</param>
		public void AddScriptWait(int time)
		{
			// Slot 2 is the number of runs to wait.
			AddScript(new int[]{
			SCR_WAIT,
			0,
			time
		}, null);
		}

		/// <summary>
		/// 弾の回転疑似スクリプトをセットする
		/// </summary>
		/// <param name="rotate">回転角度</param>
		/// <param name="rotateZ">回転角度</param>
		/// <param name="time">更新時間</param>
		public void AddScriptRotate(int rotate, int rotateZ, int time)
		{
			// Mode 0 (absolute). Slots 3 and 4 receive the starting angles on the first run, and
			// slots 5 to 7 hold the targets and the duration.
			AddScript(new int[]{
			SCR_ROTATE,
			0,
			0,
			0,
			0,
			rotate,
			rotateZ,
			time
		}, null);
		}

		/// <summary>
		/// 弾の対象を向く疑似スクリプトをセットする
		/// </summary>
		/// <param name="target">対象</param>
		/// <param name="x">対象の位置（X）</param>
		/// <param name="y">対象の位置（Y）</param>
		/// <param name="h">対象の位置（H）</param>
		/// <param name="time">対象を向いている時間（0のとき無限ループ）</param>
		public void AddScriptRotate(game.Fighter target, int x, int y, int h, int time)
		{
			// Uses a default turn limit of 8 per frame.
			AddScriptRotate(target, x, y, h, 8, time);
		}

		/// <summary>
		/// 弾の対象を向く疑似スクリプトをセットする
		/// </summary>
		/// <param name="target">対象</param>
		/// <param name="x">対象の位置（X）</param>
		/// <param name="y">対象の位置（Y）</param>
		/// <param name="h">対象の位置（H）</param>
		/// <param name="maxAngle">最大回転角度</param>
		/// <param name="time">対象を向いている時間（0のとき無限ループ）</param>
		public void AddScriptRotate(game.Fighter target, int x, int y, int h, int maxAngle, int time)
		{
			// Mode 1 (face a target). Slots 3 to 5 are the offset, slot 6 is the turn limit and
			// slot 7 is the duration; the target travels in arg[0].
			AddScript(new int[]{
			SCR_ROTATE,
			0,
			1,
			x,
			y,
			h,
			maxAngle,
			time
		}, new object[]{
			target
		});
		}

		/// <summary>
		/// ステートを変化させる疑似スクリプトをセットする
		/// </summary>
		/// <param name="state">ステート</param>
		public void AddScriptState(int state)
		{
			// Runs as soon as it reaches the head of the queue.
			AddScript(new int[]{
			SCR_STATE,
			0,
			state
		}, null);
		}

		/// <summary>
		/// 疑似スクリプトをセットする
		/// </summary>
		/// <param name="script">疑似スクリプト</param>
		public void AddScript(int[] script, object[] arg)
		{
			// Appends outside a run. Otherwise it inserts at the current index and moves the index
			// on, so several additions keep their call order.
			if (insertScriptIndex_ == -1) {
				script_.AddElement(new object[]{
				script,
				arg
			});
			}
			else {
				script_.InsertElementAt(new object[]{
				script,
				arg
			}, insertScriptIndex_);
				++insertScriptIndex_;
			}
		}

		/// <summary>
		/// セットされた疑似スクリプトを消去する
		/// </summary>
		public void ClearScript()
		{
			// Replaces the queue. An index that is not -1 goes back to 0, so additions made
			// afterwards go in from the front.
			script_ = new java.util.Vector();
			if (insertScriptIndex_ != -1) {
				insertScriptIndex_ = 0;
			}
		}

		/// <summary>
		/// The head command's int array, or null when the queue is empty.
		/// </summary>
		public int[] GetFirstScript()
		{
			if (script_.Size() == 0) {
				return null;
			}

			object[] first = (object[])script_.FirstElement();
			return (int[])first[0];
		}

		/// <summary>
		/// The head command's type, or -1 when the queue is empty.
		/// </summary>
		public int GetFirstScriptId()
		{
			int[] script = GetFirstScript();
			if (script == null) {
				return -1;
			}

			return script[0];
		}

		/// <summary>
		/// ヒット情報を取得
		/// </summary>
		private static int[][] getHitInfo_result = { new int[3], new int[3] };

		/// <summary>
		/// Returns a shared 2-row buffer, reset through ArrayInit with -1. Row 0 is the
		/// HITINFOTABLE entry for the attribute (or for explosion or shock) at hitSize_. A bullet
		/// that is not explosion-typed but has hitExplosion_ also gets the explosion row's first
		/// two values in row 1, and that row's third value replaces row 0's third.
		/// </summary>
		public int[][] GetHitInfo(game.Fighter target)
		{
			int[][] result = game.field.Bullet.getHitInfo_result;
			main.Util.ArrayInit(result, -1);
			int type = HITINFOTYPE_SHOCK;
			if (attribute_ == game.Fighter.ATTRIB_FIRE) {
				type = HITINFOTYPE_FIRE;
			}
			else if (attribute_ == game.Fighter.ATTRIB_HYDRO) {
				type = HITINFOTYPE_HYDRO;
			}
			else if (attribute_ == game.Fighter.ATTRIB_THUNDER) {
				type = HITINFOTYPE_THUNDER;
			}
			else if (attribute_ == game.Fighter.ATTRIB_EARTH) {
				type = HITINFOTYPE_EARTH;
			}
			else if (attribute_ == game.Fighter.ATTRIB_WIND) {
				type = HITINFOTYPE_WIND;
			}
			else if (attribute_ == game.Fighter.ATTRIB_AP) {
				type = HITINFOTYPE_AP;
			}
			else if (attribute_ == game.Fighter.ATTRIB_BEAM) {
				type = HITINFOTYPE_BEAM;
			}
			else if (data_.hitExplosion_) {
				type = HITINFOTYPE_EXPLOSION;
			}
			else {
				type = HITINFOTYPE_SHOCK;
			}

			// The explosion lookup keeps the original size.
			int size = data_.hitSize_;
			int infoSize = size;
			if (type != HITINFOTYPE_EXPLOSION) {
				// 衝撃の時、属性弱点100%でサイズ下げる
				int aff = target.GetAttributeAffinity(attribute_);
				// When the target's affinity for the attribute is 0 or 1, the non-explosion row
				// drops one size, not below 0.
				if (aff == 0 || aff == 1) {
					// 同属性か無属性の場合はサイズ下げる
					size = main.AppData.ClampMin(size - 1, 0);
				}
			}

			java.lang.JSystem.Arraycopy(HITINFOTABLE[type][size], 0, result[0], 0, result[0].Length);
			if (type != HITINFOTYPE_EXPLOSION && data_.hitExplosion_) {
				// 爆発を追加
				int[] info = HITINFOTABLE[HITINFOTYPE_EXPLOSION][infoSize];
				result[1][0] = info[0];
				result[1][1] = info[1];
				result[0][2] = info[2];
			}

			return result;
		}

		/// <summary>
		/// Row indexes into HITINFOTABLE, in table order.
		/// </summary>
		private static int HITINFOTYPE_EXPLOSION = 0;

		private static int HITINFOTYPE_SHOCK = 1;

		private static int HITINFOTYPE_FIRE = 2;

		private static int HITINFOTYPE_HYDRO = 3;

		private static int HITINFOTYPE_THUNDER = 4;

		private static int HITINFOTYPE_EARTH = 5;

		private static int HITINFOTYPE_WIND = 6;

		private static int HITINFOTYPE_AP = 7;

		private static int HITINFOTYPE_BEAM = 8;

		/// <summary>
		/// Indexed by [hit info type][size 0 to 3]; each entry holds three values copied by
		/// GetHitInfo.
		/// </summary>
		private static int[][][] HITINFOTABLE = {
		new int[][] {
			new int[] { 37, 0, 9 },
			new int[] { 37, 0, 9 },
			new int[] { 38, 0, 9 },
			new int[] { 38, 0, 9 }
		},
		new int[][] {
			new int[] { 45, 0, 14 },
			new int[] { 46, 0, 15 },
			new int[] { 47, 0, 16 },
			new int[] { 47, 0, 17 }
		},
		new int[][] {
			new int[] { 39, 1, 14 },
			new int[] { 40, 0, 15 },
			new int[] { 41, 0, 16 },
			new int[] { 41, 0, 17 }
		},
		new int[][] {
			new int[] { 42, 1, 14 },
			new int[] { 43, 0, 15 },
			new int[] { 44, 0, 16 },
			new int[] { 44, 0, 17 }
		},
		new int[][] {
			new int[] { 48, 1, 14 },
			new int[] { 49, 0, 15 },
			new int[] { 50, 0, 16 },
			new int[] { 50, 0, 17 }
		},
		new int[][] {
			new int[] { 140, 1, 14 },
			new int[] { 141, 0, 15 },
			new int[] { 142, 0, 16 },
			new int[] { 142, 0, 17 }
		},
		new int[][] {
			new int[] { 143, 1, 14 },
			new int[] { 144, 0, 15 },
			new int[] { 145, 0, 16 },
			new int[] { 145, 0, 17 }
		},
		new int[][] {
			new int[] { 210, 0, 14 },
			new int[] { 211, 1, 15 },
			new int[] { 212, 1, 16 },
			new int[] { 212, 1, 17 }
		},
		new int[][] {
			new int[] { 213, 0, 14 },
			new int[] { 214, 0, 15 },
			new int[] { 215, 0, 16 },
			new int[] { 215, 0, 17 }
		}
	};

		/// <summary>
		/// 弾が対象に命中したか
		/// </summary>
		/// <param name="target">対象</param>
		/// <returns>命中したか</returns>
		public bool IsHit(game.Fighter target)
		{
			// hit_ is indexed like targets_, so a fighter outside the target list counts as not
			// hit.
			int index = GetHitIndex(target);
			if (index == -1) {
				return false;
			}

			return hit_[index];
		}

		/// <summary>
		/// 弾が対象であるか
		/// </summary>
		/// <param name="target">対象</param>
		/// <returns>対象であるか</returns>
		public bool IsTarget(game.Fighter target)
		{
			int index = GetHitIndex(target);
			return !(index == -1);
		}

		/// <summary>
		/// 弾が対象にクリティカル命中したか
		/// </summary>
		/// <param name="target">対象</param>
		/// <returns>命中したか</returns>
		public bool IsCriticalHit(game.Fighter target)
		{
			int index = GetHitIndex(target);
			if (index == -1) {
				return false;
			}

			// A critical only counts on a hit.
			return hit_[index] && critical_[index];
		}

		/// <summary>
		/// Matches by id_, not by reference; returns -1 when targets_ is null or the fighter is not
		/// listed.
		/// </summary>
		public int GetHitIndex(game.Fighter target)
		{
			if (targets_ == null) {
				return -1;
			}

			for (int i = 0; i < targets_.Length; i++) {
				if (targets_[i].id_ == target.id_) {
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// 弾の属性色を取得
		/// </summary>
		/// <returns>属性色</returns>
		public int GetAttributeColor()
		{
			// Fire, hydro, thunder and earth get their own tint; every other attribute gets white.
			if (attribute_ == game.Fighter.ATTRIB_FIRE) {
				return bririlin.unity.ui.Graphics.GetColorOfRGB(255, 180, 180);
			}
			else if (attribute_ == game.Fighter.ATTRIB_HYDRO) {
				return bririlin.unity.ui.Graphics.GetColorOfRGB(180, 255, 255);
			}
			else if (attribute_ == game.Fighter.ATTRIB_THUNDER) {
				return bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 180);
			}
			else if (attribute_ == game.Fighter.ATTRIB_EARTH) {
				return bririlin.unity.ui.Graphics.GetColorOfRGB(155, 110, 0);
			}

			return bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255);
		}

		/// <summary>
		/// 弾の装備パーツのカテゴリIDを取得
		/// </summary>
		/// <returns>弾の装備パーツのカテゴリID</returns>
		public int GetArmsCategory()
		{
			// Bullets built from cact have no parts, so they return -1.
			if (parts_ != null) {
				return parts_.GetCategoryId();
			}

			return -1;
		}

		public int GetShakeScale()
		{
			int result = data_.hitSize_;
			if (data_.hitExplosion_) {
				result = result + 1;
			}

			return result;
		}

		public int GetStruckShock(bool critical)
		{
			int result = data_.hitStruckShock_;
			if (critical) {
				// Criticals multiply the knockback by 1.5 in integer math: 7 becomes 10.
				result = result * 150 / 100;
			}

			return result;
		}

		/// <summary>
		/// 描画角度情報を取得
		/// </summary>
		private static float[] getRenderRotate_result = new float[2];

		/// <summary>
		/// Slot 0 is the sprite angle and slot 1 is the tilt used for the trajectory 2 frame
		/// lookup. Sprites rotate only when the data allows it or on trajectory 2; otherwise both
		/// are 0.
		/// </summary>
		private float[] GetRenderRotate()
		{
			if (data_.isRotate_ || GetTraject() == 2) {
				// スローの軌跡で、段々回転するようにする
				if (state_ == game.field.Bullet.STATE_FOLLOW && data_.trajectory_ == BulletData.TRAJECT_NEW_DOWN) {
					if (rotate_ < 180) {
						game.field.Bullet.getRenderRotate_result[0] = 90;
					}
					else {
						game.field.Bullet.getRenderRotate_result[0] = -90;
					}

					game.field.Bullet.getRenderRotate_result[0] -= data_.baseAngle_;
					game.field.Bullet.getRenderRotate_result[1] = rotateZ_;
				}
				else {
					game.field.Bullet.getRenderRotate_result[0] = rotate_ - data_.baseAngle_;
					game.field.Bullet.getRenderRotate_result[1] = rotateZ_;
				}
			}
			else {
				game.field.Bullet.getRenderRotate_result[0] = 0;
				game.field.Bullet.getRenderRotate_result[1] = 0;
			}

			return game.field.Bullet.getRenderRotate_result;
		}

		/// <summary>
		/// SHOT uses the launch trajectory; every other state uses the follow trajectory.
		/// </summary>
		public int GetTraject()
		{
			if (state_ == game.field.Bullet.STATE_SHOT) {
				return shotTraject_;
			}

			return followTraject_;
		}
	}
}
