/*
 * Works out where a bullet lands on or beside a target's hit domain and places the bullet so it
 * reaches that point on time; also drives small idle motions, camera speed and the six battle
 * viewports. FollowBullet gets the target's domain polygon and bounding rectangle from
 * TransformDomain. It samples an impact point inside the domain for a hit, or just outside it for
 * a miss, then works back from that point to set the bullet's start position, and for traject 2
 * appends script steps. TransformDomain briefly moves the fighter to a frame's pose to read its
 * domain, then restores the fighter's fields. The viewport helpers map a unit's area to a viewport
 * index, and then reset or list the viewports.
 */
using System;
using UnityEngine;
using main;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.math;
using bririlin.unity.graph;
using bririlin.unity.util;
using java.lang;
using java.util;
using game;
using game.field;

namespace form
{
	public partial class BattleForm : MyFormBase
	{
		// 弾を追尾させる
		public bool FollowBullet(PassiveAction passive, Fighter target, Bullet bullet, int bulletIndex, int bulletNum, int hitFrame, float[][] frameList)
		{
			// step records the last stage reached so the catch block can log where an exception
			// happened; any exception makes the method return false.
			int step = 0;
			try {
				bullet.hitFrame_ = hitFrame;
				bullet.view_	 = GetSuitableView(target.unit_, false);
				step = 1;
				bullet.ChangeState(1);
				step = 2;
				// One budget of 200 covers every random search in this call: each point sample
				// costs 1 and each trajectory or straight-line attempt costs 5, so the method
				// gives up and returns false once count passes 200.
				int retryCount = 200;
				int count      = 0;
				int traject    = bullet.GetTraject();
				// For traject 2 the bullet turns near the end, using two rotate script steps that
				// are checked by simulation; every other trajectory flies straight along its move
				// vector to the impact point.
				if ((traject == 2)) {
					step = 3;
					float[] transformRect = new float[4];
					// With angle 0 the domain is not rotated; transformRect receives the bounding
					// rectangle as x, z, width, height.
					float[][] frameList2  = TransformDomain(target, frameList[hitFrame][0], frameList[hitFrame][1], frameList[hitFrame][2], frameList[hitFrame][3], (float)(0), transformRect);
					step = 4;
					// ターゲットの判定ドメイン
					Vector3D[] targetDomain = new Vector3D[frameList2.Length];
					for (int i = 0; (i < targetDomain.Length); i++) {
						targetDomain[i] = new Vector3D(frameList2[i][0], (float)(0), frameList2[i][1]);
						// 外してしまった時は、判定ドメインをターゲットと反対の方向に押しやります
						if ((bullet.IsHit(target) == false)) {
							// ii is the previous row and wraps around: with 4 rows, i = 0 gives ii
							// = 3. The vertex is pushed by ten times the average of columns 4 and
							// 5 of the two rows.
							int ii = ((i - 1) + targetDomain.Length) % targetDomain.Length;
							targetDomain[i].x_ += (((frameList2[i][4]) + (frameList2[ii][4])) / 2f) * 10;
							targetDomain[i].z_ += (((frameList2[i][5]) + (frameList2[ii][5])) / 2f) * 10;
						}
					}
					step = 5;
					int angleDiff = 0;
					if ((passive.group_.area_ == 2)) {
						angleDiff = (-40) - Util.Random(11);
					}
					else {
						angleDiff = (-60) + Util.Random(11);
					}
					// 直進時に「左側」から来ているか「右側」から来ているかで処理を変更する
					int nAngle = (int)Util.AdjustAngle(bullet.rotate_);
					// Mirrors the turn when the adjusted heading is past 180, so the turn bends to
					// the same side relative to the direction of approach.
					if ((nAngle > 180)) {
						angleDiff = -angleDiff;
					}
					step = 6;
					nAngle = (int)bullet.rotate_ + angleDiff;
					// Turn frames are the angular change divided by 10 and rounded up: a change of
					// 45 gives (45 + 9) / 10 = 5 frames.
					int nMoveTime = ((int)JMath.Abs(Util.GetCircularDifference(bullet.rotate_, (float)nAngle, 360f)) + 9) / 10;
					step = 7;
					// 着弾点
					float hitX        = float.NaN;
					float defaultY    = frameList[hitFrame][1];		// Y は直進中の Y をそのまま使う
					float hitZ        = float.NaN;
					if (bullet.IsHit(target)) {
						step = 8;
						// 命中時は判定ドメインからランダムで着弾点を求める
						while ((true)) {
							// Each sample costs one from the shared budget; running out aborts the
							// whole placement.
							if (((count = count + 1) > retryCount)) {
								return false;
							}
							// Rejection sampling: a random point in the bounding rectangle is kept
							// only if it lies inside the domain polygon.
							int rx       = (int)transformRect[0] + Util.Random((int)transformRect[2]);
							int rz       = (int)transformRect[1] + Util.Random((int)transformRect[3]);
							bool isContain = BririlinMath.IsContainPoint(targetDomain, rx, rz);
							if ((isContain == true)) {
								hitX = rx;
								// Domain Z comes from -h in TransformDomain, so it is negated back
								// into field h here.
								hitZ = -rz;
								break;
							}
						}
						step = 9;
					}
					else {
						step = 10;
						// はずれ弾のときはターゲットの当たり範囲から少しズラしたところに着弾させる
						int ii2 = AppData.Clamp(hitFrame + ((Util.Random(2) == 0) ? -1 : 2), 0, frameList.Length - 1);
						float[] tmp = new float[4];
						step = 11;
						TransformDomain(target, frameList[ii2][0], frameList[ii2][1], frameList[ii2][2], frameList[ii2][3], (float)(0), tmp);
						step = 12;
						float minX   = 0f;
						float minZ   = 0f;
						float maxX   = 0f;
						float maxZ   = 0f;
						// Each axis spans from the lower of the two starts to the end of the other
						// rect: rect x 10 width 20 and tmp x 5 gives minX 5 and maxX 30.
						if ((tmp[0] < transformRect[0])) {
							minX = tmp[0];
							maxX = transformRect[0] + transformRect[2];
						}
						else {
							minX = transformRect[0];
							maxX = tmp[0] + tmp[2];
						}
						if ((tmp[1] < transformRect[1])) {
							minZ = tmp[1];
							maxZ = transformRect[1] + transformRect[3];
						}
						else {
							minZ = transformRect[1];
							maxZ = tmp[1] + tmp[3];
						}
						step = 13;
						int rw       = (int)(maxX - minX);
						int rh       = (int)(maxZ - minZ);
						while ((true)) {
							if (((count = count + 1) > retryCount)) {
								return false;
							}
							// Samples with a 5-unit margin on each side of the area. A large
							// negative or positive angleDiff moves Z into a band of up to 30 below
							// minZ or beyond the top, and only points outside the domain are
							// accepted.
							int rx       = (int)minX + (Util.Random((rw + 10)) - 5);
							int rz       = (int)minZ + (Util.Random((rh + 10)) - 5);
							// 角度の向きに応じてターゲットの上下外側に配置し直す
							if ((angleDiff < -10)) {
								rz = (int)minZ + (Util.Random(30) - 30);
							}
							else if ((angleDiff > 10)) {
								rz = ((int)minZ + rh) + Util.Random(30);
							}
							bool isContain = BririlinMath.IsContainPoint(targetDomain, rx, rz);
							if ((isContain == false)) {
								hitX = rx;
								hitZ = -rz;
								break;
							}
						}
						step = 14;
					}
					step = 15;
					// 発射点は初速に一致させる
					float[] moveVector    = bullet.GetMoveVector();
					Vector3D moveVector3d = new Vector3D(moveVector[0], moveVector[1], moveVector[2]);
					moveVector3d.Normalize();
					step = 16;
					// 発射～着弾までのフレーム数
					int fireToHitFrame = 200;
					if ((passive.group_.area_ != 2)) {
						fireToHitFrame = 300;
					}
					step = 17;
					for (; ; fireToHitFrame += 50) {
						step = 18;
						count += 5;
						if ((count > retryCount)) {
							return false;
						}
						float hx   = hitX - ((moveVector3d.GetX()) * fireToHitFrame);
						float hy   = bullet.y_;
						float hz   = hitZ - ((moveVector3d.GetZ()) * fireToHitFrame);
						// b2 is simulated frame by frame with the same rotate steps, so `bullet`
						// is left unchanged until a trajectory passes both checks.
						Bullet b2     = new Bullet(bullet);
						b2.x_			  = hx;
						b2.y_			  = hy;
						b2.h_			  = hz;
						b2.AddScriptRotate(nAngle, (int)b2.rotateZ_, nMoveTime);
						b2.AddScriptRotate((Fighter)null, (int)hitX, (int)defaultY, (int)hitZ, 40);
						step = 19;
						// fix starts at minus the turn time and counts the frames simulated; it is
						// set to -1 to ask the outer loop to retry.
						int fix  = -1 * nMoveTime;
						while ((true)) {
							b2.Update();
							// ターゲットの Y を超えたら
							if ((b2.y_ < defaultY && defaultY <= (b2.y_ + b2.vy_))) {
								float rate = ((defaultY - b2.y_) / b2.vy_);
								b2.x_ += (b2.vx_ * rate);
								b2.y_ += (b2.vy_ * rate);
								b2.h_ += (b2.vh_ * rate);
								// XZ が判定数値に入っていなかったらリトライ
								bool isResult = BririlinMath.CheckHitPointCircle(new Vector3D(b2.x_, b2.y_, b2.h_), new Vector3D(hitX, defaultY, hitZ), 5f);
								if ((isResult == false)) {
									// ループを抜けるけどループ先頭から再計算させる
									fix = -1;
								}
								break;
							}
							// 弾を移動させます
							b2.x_ += b2.vx_;
							b2.y_ += b2.vy_;
							b2.h_ += b2.vh_;
							// h が 0 以下になったらリトライ
							if ((b2.h_ <= 0)) {
								// ループを抜けるけどループ先頭から再計算させる
								fix = -1;
								break;
							}
							fix++;
							// An empty script ends the simulation; fix then holds the number of
							// frames counted so far.
							if ((b2.script_.Size() == 0)) {
								break;
							}
						}
						step = 20;
						if ((fix == -1)) {
							continue;
						}
						// ズレ値を保持します
						if ((bullet.IsHit(target))) {
							int bhi = bullet.GetHitIndex(target);
							bullet.hitStruckOffset_[bhi] = new float[]{(hitX - frameList[hitFrame][0]), (defaultY - frameList[hitFrame][1]), (hitZ - frameList[hitFrame][2])};
						}
						bullet.hitPoint_ = new float[]{hitX, defaultY, hitZ};
						step = 21;
						// 本スクリプトに弾追尾処理を追加します
						// 本来の到着予定フレーム数 - Update 時繰上がり数(着弾時の補正数) -
						// 再計算した角度による移動数(nMoveTime) = スクリプトに書くウェイト数
						int fireToHitFrame2 = bullet.hitFrame_ - fix - nMoveTime;
						moveVector       = bullet.GetMoveVector();
						bullet.x_		 = hx - (moveVector[0] * fireToHitFrame2);
						bullet.y_		 = hy - (moveVector[1] * fireToHitFrame2);
						bullet.h_		 = hz - (moveVector[2] * fireToHitFrame2);
						bullet.AddScriptWait(fireToHitFrame2);
						bullet.AddScriptRotate(nAngle, (int)bullet.rotateZ_, nMoveTime);
						bullet.AddScriptRotate((Fighter)null, (int)hitX, (int)defaultY, (int)hitZ, fix);
						step = 22;
						break;
					}
					step = 23;
				}
				else {
					step = 24;
					float[] moveVector   = bullet.GetMoveVector();
					step = 25;
					moveVector           = bullet.GetMoveVector();
					// Y軸周りの回転角度
					float angle          = (90 - BririlinMath.VecToAngle(moveVector[0], moveVector[2]));
					float sin            = FastMath.Sin(angle);
					float cos            = FastMath.Cos(angle);
					step = 26;
					// ターゲットの判定ドメイン
					float[] transformRect = new float[4];
					float[][] frameList2  = TransformDomain(target, frameList[hitFrame][0], frameList[hitFrame][1], frameList[hitFrame][2], frameList[hitFrame][3], angle, transformRect);
					step = 27;
					// 判定ドメインは微調整する
					transformRect[1]++;
					transformRect[3] -= 2;
					// 着弾点
					float hitX   = float.NaN;
					float hitZ   = float.NaN;
					step = 28;
					int tryCount = 0;
					// Repeats until an X is found. A Z line that meets no domain edge leaves hitX
					// as NaN and costs another 5 from the budget.
					while ((JFloat.IsNaN(hitX))) {
						count += 5;
						if ((count > retryCount)) {
							return false;
						}
						tryCount++;
						step = 29;
						if ((bullet.IsHit(target))) {
							step = 30;
							// Movable targets get a uniform Z in the rect. Otherwise Z is a
							// percentage of the height, taken from a Graph.Easing value for the
							// bullet's index plus jitter whose width depends on tryCount, and then
							// clamped into the rect.
							if ((target.IsMovable())) {
								hitZ = transformRect[1] + Util.Random(AppData.ClampMin((int)transformRect[3], 1));
							}
							else {
								int speed    = Graph.Easing(10, 40, 20, tryCount - 1, 0);
								int randRange= Graph.Easing(100, 0, bulletNum, bulletIndex) + Util.Random(speed) - speed / 2;
								hitZ = AppData.Clamp(transformRect[1] + transformRect[3] * randRange / 100f, transformRect[1], transformRect[1] + transformRect[3]);
							}
							step = 31;
							// 直線上の交点のうち最小の X を取る
							for (int i = 0; i < frameList2.Length; i++) {
								float x1     = frameList2[i][0];
								float h1     = frameList2[i][1];
								float x2     = frameList2[i][2];
								float h2     = frameList2[i][3];
								if (hitZ < h1 && hitZ < h2 || hitZ > h1 && hitZ > h2) {
									continue;
								}
								Vector3D result = BririlinMath.GetCrossLine(0, hitZ, 100, hitZ, x1, h1, x2, h2);
								if ((result != null)) {
									if (JFloat.IsNaN(hitX) || result.GetX() < hitX) {
										hitX = result.GetX();
									}
								}
							}
							step = 32;
						}
						else {
							step = 33;
							// はずれ着弾は判定ドメイン付近でランダムに着弾
							bool isFixed = (bullet.data_.Check(2));
							// 一つ前と一つ後ろの判定ドメインの場所をだす
							int index1   = AppData.ClampMin(hitFrame - 1, 0);
							int index2   = AppData.ClampMax(hitFrame + 1, frameList.Length - 1);
							float[] transformRect1 = new float[4];
							float[] transformRect2 = new float[4];
							TransformDomain(target, frameList[index1][0], frameList[index1][1], frameList[index1][2], frameList[index1][3], angle, transformRect1);
							TransformDomain(target, frameList[index2][0], frameList[index2][1], frameList[index2][2], frameList[index2][3], angle, transformRect2);
							// Misses land on the rect's left X edge; only Z is chosen below.
							hitX         = transformRect[0];
							// 一致した X 上の判定幅を求めます
							step = 34;
							float onLineZ= transformRect[1];
							float rangeZ = transformRect[3];
							// For action 0 the miss band sits outside the rect, next to a
							// neighbour frame. Area 2 shooters use the earlier frame; others
							// alternate by bulletIndex parity. Example: rect z 100 and neighbour z
							// 80 give onLineZ 55 and rangeZ 45 + 20 = 65.
							if ((passive.group_.action_ == 0)) {
								step = 35;
								float[][] tmpList = (new float[][]{transformRect1, transformRect2});
								int tmpIndex  = 0;
								if ((bullet.from_.GetArea() != 2)) {
									tmpIndex  = bulletIndex % 2;
								}
								if ((tmpList[tmpIndex][1] < transformRect[1])) {
									onLineZ  = tmpList[tmpIndex][1] - 25;
									rangeZ   = AppData.ClampMin(transformRect[1] - onLineZ, 0f) + 20;
								}
								else if ((tmpList[tmpIndex][1] > transformRect[1])) {
									onLineZ  = transformRect[1] + transformRect[3] + 5;
									rangeZ   = AppData.ClampMin(tmpList[tmpIndex][1] + tmpList[tmpIndex][3] - onLineZ, 0f) + 20;
								}
								step = 36;
							}
							else {
								step = 37;
								// Other actions span from the lower of the two starts to the other
								// rect's end, using only the earlier frame.
								if ((transformRect1[1] < transformRect[1])) {
									onLineZ  = transformRect1[1];
									rangeZ   = AppData.ClampMin(transformRect[1] + transformRect[3] - onLineZ, 0f);
								}
								else if ((transformRect1[1] > transformRect[1])) {
									onLineZ  = transformRect[1];
									rangeZ   = AppData.ClampMin(transformRect1[1] + transformRect1[3] - onLineZ, 0f);
								}
								step = 38;
							}
							if ((rangeZ < 0)) {
								rangeZ = 0;
							}
							step = 39;
							if ((target.IsMovable() && !isFixed)) {
								hitZ = onLineZ;
								int passType = passive.group_.action_;
								// For actions 1 to 4 the band grows by 5, then its start moves up
								// by a third: rangeZ 25 becomes 30, hitZ rises by 10 and the
								// remaining range is 20.
								if ((passType == 3 || passType == 4 || passType == 1 || passType == 2)) {
									rangeZ += 5;
									hitZ += rangeZ / 3;
									rangeZ -= rangeZ / 3;
								}
								if ((rangeZ > 1)) {
									hitZ += Util.Random((int)rangeZ);
								}
							}
							else {
								int bm = 20;
								// Fixed or immobile targets spread bullets over the band by index
								// plus jitter; fixed data adds another Util.Random(100) - 50
								// offset.
								int randRand = Graph.Easing(100, 0, bulletNum, bulletIndex) + Util.Random(bm) - bm / 2;
								hitZ = onLineZ + rangeZ * randRand / 100f;
								if ((isFixed)) {
									hitZ += Util.Random(100) - 50;
								}
							}
							step = 40;
						}
						step = 41;
					}
					step = 42;
					// Undoes the rotation with -angle and negates Z back into field h, giving the
					// world impact point.
					sin           = FastMath.Sin(-angle);
					cos           = FastMath.Cos(-angle);
					float fx      = ((hitX * cos) - (hitZ * sin));
					float fy      = frameList[hitFrame][1];		// Y は直進中の Y をそのまま使う
					float fz	  = -((hitX * sin) + (hitZ * cos));
					step = 43;
					// Misses for actions other than 0 are pushed to a side. y1 looks up to three
					// frames ahead for a change in Y; a lower or higher fy picks side 0 or 1, and
					// a tie picks at random.
					if ((passive.group_.action_ != 0 && !bullet.IsHit(target))) {
						step = 44;
						// Y上の前後のフレーム番号から修正値を求める
						float y1     = fy;
						for (int i = 0; i < 3; i++) {
							if (y1 != fy) {
								break;
							}
							y1 = frameList[AppData.ClampMax(hitFrame + 1 + i, frameList.Length - 1)][1];
						}
						step = 45;
						int[] wm = target.GetWide();
						int wideA = wm[0];
						int wideB = wm[1];
						if (wideA != 0 || wideB != 0) {
							// 左か右かを決定する
							int lr       = Util.Random(2);
							if ((fy < y1)) {
								lr = 0;
							}
							else if ((fy > y1)) {
								lr = 1;
							}
							// 選んだ側が0だったら反対側にする
							if ((lr == 0 && wideA == 0)) {
								lr = 1;
							}
							if ((lr == 1 && wideB == 0)) {
								lr = 0;
							}
							// 値を加算する
							if ((lr == 0)) {
								fy += wideA - Util.Random(3);
							}
							else {
								fy += wideB + Util.Random(3);
							}
						}
						step = 46;
					}
					step = 47;
					int ri   = bullet.GetHitIndex(target);
					if ((ri < 0 || bullet.hitStruckOffset_.Length <= ri)) {
						Log.Info("hitStruckOffset_=" + ri + "/" + bullet.hitStruckOffset_.Length);
					}
					bullet.hitStruckOffset_[ri] = new float[]{(fx - frameList[hitFrame][0]), (fy - frameList[hitFrame][1]), (fz - frameList[hitFrame][2])};
					bullet.hitPoint_ = new float[]{fx, fy, fz};
					step = 48;
					// 弾の移動開始位置を求める
					bullet.x_		 = fx - (moveVector[0] * bullet.hitFrame_);
					bullet.y_		 = fy - (moveVector[1] * bullet.hitFrame_);
					bullet.h_		 = fz - (moveVector[2] * bullet.hitFrame_);
					step = 49;
				}
			} catch (Exception e) {
				Log.Info("ERROR:" + step + ":" + e);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Sets the fighter to the given pose, reads its domain, and rotates each point (x + px, -h
		/// + pz) by transformAngle. Each returned row has 6 values. The bounding rect is built from
		/// the first two points of each row (m &lt; 4), and the fighter's fields are put back
		/// before returning.
		/// </summary>
		private float[][] TransformDomain(Fighter fighter, float x, float y, float h, float rotate, float transformAngle, float[] dstRect){
			float v			= FastMath.Sin(transformAngle);
			float incline	= FastMath.Cos(transformAngle);
			float bakX		= fighter.x_;
			float bakY		= fighter.y_;
			float bakH		= fighter.h_;
			float bakRotate = fighter.rotate_;
			fighter.x_			 = x;
			fighter.y_			 = y;
			fighter.h_			 = h;
			fighter.rotate_		 = rotate;
			float[][] frameList  = fighter.GetDomain();
			// 汎用数値
			float minY	= 2147483647;
			float minH	= 2147483647;
			float maxY	= -2147483647;
			float maxH	= -2147483647;
			// Rows are allocated six wide, so each domain row must hold at most three points. With
			// angle 0 the point (2, 3) at x 10, h 5 becomes (12, -2).
			float[][] retArray = JTool.MakeArray<float[][]>(new int[]{frameList.Length, 6});
			for (int i = 0; i < frameList.Length; i++) {
				for (int m = 0; m < frameList[i].Length; m += 2) {
					float sx    = x + frameList[i][m];
					float sy    = (float)(-h) + frameList[i][m + 1];
					float szx, sz;
					retArray[i][m] = (szx = ((sx * incline) - (sy * v)));
					float sx2 = szx;
					retArray[i][m + 1] = (sz = ((sx * v) + (sy * incline)));
					float sz2 = sz;
					// 矩形の幅を求めるために何番目か
					if ((m < 4)) {
						if ((sx2 < minH)) {
							minH = sx2;
						}
						if ((sz2 < minY)) {
							minY = sz2;
						}
						if ((sx2 > maxH)) {
							maxH = sx2;
						}
						if ((sz2 > maxY)) {
							maxY = sz2;
						}
					}
				}
			}
			// 矩形
			if ((dstRect != null)) {
				dstRect[0] = minH;
				dstRect[1] = minY;
				dstRect[2] = (maxH - minH);
				dstRect[3] = (maxY - minY);
			}
			// 戻す
			fighter.x_			 = bakX;
			fighter.y_			 = bakY;
			fighter.h_			 = bakH;
			fighter.rotate_		 = bakRotate;
			return retArray;
		}
		// 受動アクション
		public void PassiveUpdate(Fighter fighter, BattleForm.PassiveAction passive, int frame)
		{
			// 静止状態時の受動アクション
			if ((fighter.state_ == 0)) {
				// 進行方向(真横)などを計算します
				float[] frontVector	= fighter.GetFrontVector();
				float[] rightVector	= new float[3];
				rightVector[0]= frontVector[2];
				rightVector[2]= -frontVector[0];
				// 受動アクション中の移動値
				float x	= 0;
				float h	= 0;
				float y	= 0;
				// 受動アクション種別
				PassiveActionGroup group	= passive.group_;
				int action	= group.action_;
				if (action == 0) {
					if (passive.beginWait_ <= frame && frame <= (passive.beginWait_ + passive.length_)) {
						// ftime is measured from beginWait_ and c is the frame within the cycle:
						// cycle 40 at 25 frames in is in the second half at 5.
						int ftime = frame - passive.beginWait_;
						int c		 = ftime % passive.cycleLength_;	// 周期内のフレーム数
						if ((c < (passive.cycleLength_ / 2))) {
							// 前半
							h = Util.Easing2(0, 6.5f, passive.cycleLength_ / 2, c, 80);
						}
						else {
							// 後半
							h = Util.Easing2(0, -6.5f, passive.cycleLength_ / 2, (c - (passive.cycleLength_ / 2)), 80);
						}
					}
				}
				else if (action == 1 || action == 2) {
					// Forward push is computed from the frame by Graph.Easing from 4 toward 0 with
					// length 20, regardless of beginWait_.
					x	= Graph.Easing(4, 0, 20, frame, 0);
					if ((passive.beginWait_ <= frame && frame <= (passive.beginWait_ + passive.length_))) {
						int ftime= frame - passive.beginWait_;
						int ctime= ftime % passive.cycleLength_;
						int halfCycle	= passive.cycleLength_ / 2;
						if ((0 < ctime && ctime < halfCycle)) {
							y= Util.Easing2(0, 5, halfCycle, ctime, 50);
						}
						else if ((((passive.cycleLength_ / 2) < ctime) && (ctime < ((passive.cycleLength_ / 2) + halfCycle)))) {
							y= Util.Easing2(0, -5, halfCycle, (ctime - (passive.cycleLength_ / 2)), 50);
						}
					}
				}
				else if (action == 3) {
					x	= Graph.Easing(4, 0, 20, frame, 0);
				}
				else if (action == 4) {
					x	= Graph.Easing(3.5f, 0, 50, frame, 0);
				}
				// Defence mode 2 cancels the bob and sway but keeps the forward push.
				if ((fighter.defenseMode_ == 2)) {
					y	= h	= 0;
				}
				// 平面移動量を計算する
				float speed			= fighter.moveSpeedRevise_;
				// Outside area 2 in a multi-unit group the speed is capped at 50; the cap applies
				// only to the vertical component.
				if ((fighter.GetArea() != 2 && passive.group_.units_.Length > 1)) {
					speed			= AppData.ClampMax(speed, 50);
				}
				float[] vector		= fighter.GetFrontVector();
				float[] dest		= fighter.GetUpVector();
				// Horizontal velocity combines the front vector scaled by x and the up vector
				// scaled by h.
				fighter.vx_			 = fighter.ReviseMoveSpeed(vector[0] * x + dest[0] * h);
				fighter.vh_			 = fighter.ReviseMoveSpeed(vector[2] * x + dest[2] * h);
				fighter.vy_			 = fighter.ReviseMoveSpeed(y, speed);
				// アニメーションフレーム
				if ((fighter.IsLoopNormalAnimation() == false)) {
					// Frame 5 or 15 is chosen when |vh| is above 1, and only if the normal
					// animation does not loop.
					if ((fighter.vh_ < (-1))) {
						fighter.frame_ = 5;
					}
					else if ((fighter.vh_ > 1)) {
						fighter.frame_ = 15;
					}
				}
				// 吹き出しを出す
				if ((frame == 0 && fighter.defenseMode_ == 0)) {
					int badEnchant	= fighter.GetBadEnchant();
					if ((badEnchant == 8)) {
						fighter.unit_.SetFukidashi(AppData.FUKIDASHI_DOT3);
					}
					else if ((badEnchant == 1 || badEnchant == 3 || ((fighter.airplane_ != null) && (fighter.GetStatus(1) <= 0))))  {
						fighter.unit_.SetFukidashi(AppData.FUKIDASHI_UGOKIGA);
					}
				}
			}
		}
		public void PassiveCamera(Viewport view, int frame) {
			int[] rect			= view.GetViewRect();
			// ビュー内のファイターを探す
			Fighter fighter		= null;
			// Uses the first unit in the view that has a fighter.
			for (int i = 0; i < view.units_.Size(); i++) {
				FieldUnit unit	= (FieldUnit)view.units_.ElementAt(i);
				fighter			= unit.fighter_;
				if ((fighter != null)) {
					break;
				}
			}
			float[] moveVector	= fighter.GetMoveVector();
			// 移動量を基にカメラを移動させる
			float[] speed		= view.cameraSpeed_;
			// Frame 0 zeroes the speed; frame 1 loads the fighter's base move vector. Both copy
			// the result into cameraSpeedOrigin_.
			if ((frame == 0)) {
				speed[0]			= speed[1]			= speed[2]			= 0;
				JSystem.Arraycopy(speed, 0, view.cameraSpeedOrigin_, 0, speed.Length);
			}
			if ((frame == 1)) {
				float[] vector		= fighter.GetMoveVectorBase();
				speed[0]			= vector[0];
				speed[1]			= vector[1];
				speed[2]			= vector[2];
				JSystem.Arraycopy(speed, 0, view.cameraSpeedOrigin_, 0, speed.Length);
			}
			// On frame 1 in defence mode 2, each bullet on this view takes the camera speed as
			// targetVector_. Traject 1 and 6 subtract half their own X move.
			if ((frame == 1 && fighter.defenseMode_ == 2)) {
				for (int j = 0; j < apdat_.bullets_.Size(); j++  ) {
					Bullet bullet = (Bullet)apdat_.bullets_.ElementAt(j);
					if ((bullet.view_ != view)) {
						continue;
					}
					JSystem.Arraycopy(speed, 0, bullet.targetVector_, 0, speed.Length);
					if ((bullet.GetTraject() == 1 || bullet.GetTraject() == 6)) {
						float[] vector = bullet.GetMoveVector();
						bullet.targetVector_[0] -= vector[0] / 2;
					}
					// 着弾時点から逆算して調整する
					if ((bullet.GetTraject() != 2)) {
						// Shifts the bullet back by hitFrame_ + 1 steps so that drifting with
						// targetVector_ brings it back on time: tv x 2 with hitFrame_ 30 moves x
						// by -62.
						bullet.x_ -= (bullet.targetVector_[0] * (bullet.hitFrame_ + 1));
						bullet.y_ -= (bullet.targetVector_[1] * (bullet.hitFrame_ + 1));
						bullet.h_ -= (bullet.targetVector_[2] * (bullet.hitFrame_ + 1));
						bullet.baseH_ -= (bullet.targetVector_[2] * (bullet.hitFrame_ + 1));
					}
				}
			}
			// 戻す
			JSystem.Arraycopy(view.cameraSpeedOrigin_, 0, speed, 0, speed.Length);
		}
		// アクション、ターゲットのビューを取得する
		private Viewport GetSuitableView(FieldUnit unit, bool isFromAction) {
			int index = GetSuitableViewIndex(unit, isFromAction);
			return viewportList_[index];
		}
		// アクション、ターゲットのビューを取得する
		private int GetSuitableViewIndex(FieldUnit unit, bool isFromAction) {
			int area = 2;
			// A null unit is treated as area 2.
			if ((unit != null)) {
				area = unit.area_;
			}
			// isFromAction はアクションをしたやつのビューを指します
			if ((isFromAction)) {
				// Actor views are 0, 1 and 2 for areas 2, 0 and 1; target views are 3, 4 and 5. An
				// unknown area falls back to 0.
				if ((area == 2)) {
					return 0;
				}
				if ((area == 0)) {
					return 1;
				}
				if ((area == 1)) {
					return 2;
				}
			}
			else {
				// アクション、又はリアクションをしているやつ
				if ((area == 2)) {
					return 3;
				}
				if ((area == 0)) {
					return 4;
				}
				if ((area == 1)) {
					return 5;
				}
			}
			return 0;
		}
		private Viewport AddUnit(FieldUnit unit, bool isFromAction) {
			Viewport view  = GetSuitableView(unit, isFromAction);
			// Adds the unit only if it is not already present, so there are no duplicates.
			if ((view.units_.IndexOf(unit) == -1)) {
				view.AddUnit(unit);
			}
			// Area 0 views do not scroll. Others scroll at 8, or 0 when state_ is 5, with the sign
			// set by dir_.
			if ((unit.area_ == 0)) {
				view.scrollSpeed_ = 0;
			}
			else {
				int speed	= 8;
				if ((this.state_ == 5)) {
					speed	= 0;
				}
				if ((view.dir_ == 1)) {
					view.scrollSpeed_ = speed;
				}
				else {
					view.scrollSpeed_ = -speed;
				}
			}
			return view;
		}
		private Viewport SetUnit(FieldUnit unit, bool isFromAction) {
			Viewport view  = GetSuitableView(unit, isFromAction);
			// Clears the view first so it ends up holding only this unit.
			view.RemoveAllUnits();
			AddUnit(unit, isFromAction);
			return view;
		}
		public void ResetViewport(Viewport view) {
			// Views 0 and 3 get 3000f in this Init argument while the others get 0f. Effects,
			// objects and vapour are then cleared for whatever view was passed.
			if(view == viewportList_[0]){
				view.Init(null, 0, 0,  100, 100,  true, 0f, 0f, 3000f, 0, false, Viewport.ViewTypes.Battle);
			}
			if(view == viewportList_[1]){
				view.Init(null, 0, 0,  100, 100,  true, 0f, 0f, 0f, 0, false, Viewport.ViewTypes.Battle);
			}
			if(view == viewportList_[2]){
				view.Init(null, 0, 0,  100, 100,  true, 0f, 0f, 0f, 0, false, Viewport.ViewTypes.Battle);
			}
			if(view == viewportList_[3]){
				view.Init(null, 0, 0,  100, 100,  true, 0f, 0f, 3000f, 0, false, Viewport.ViewTypes.Battle);
			}
			if(view == viewportList_[4]){
				view.Init(null, 0, 0,  100, 100,  true, 0f, 0f, 0f, 0, false, Viewport.ViewTypes.Battle);
			}
			if(view == viewportList_[5]){
				view.Init(null, 0, 0,  100, 100,  true, 0f, 0f, 0f, 0, false, Viewport.ViewTypes.Battle);
			}
			apdat_.ClearEffect3D(view);
			apdat_.ClearEffectObjects(view);
			apdat_.ClearVapour(view);
		}
		public void ResetAllViewport() {
			for (int i = 0; (i < viewportList_.Length); i++) {
				ResetViewport(viewportList_[i]);
			}
		}
		public void ResetTargetViewport() {
			// ターゲット専用ビューポートのみリセット
			for (int i = 3; (i <= 5); i++) {
				ResetViewport(viewportList_[i]);
			}
		}
		public int[] GetVisibleViewportList() {
			// Collects, in ascending order, the indices of viewports marked visible.
			Vector cache= new Vector();
			for (int i = 0; (i < viewportList_.Length); i++) {
				if ((viewportList_[i].visible_)) {
					cache.AddElement(new JInteger(i));
				}
			}
			return Util.IntegerVectorToIntAry(cache);
		}
		public int[] GetHaveUnitViewportList() {
			// Collects, in ascending order, the indices of viewports that hold at least one unit.
			Vector cache= new Vector();
			for (int i = 0; (i < viewportList_.Length); i++) {
				if ((viewportList_[i].units_.Size() > 0)) {
					cache.AddElement(new JInteger(i));
				}
			}
			return Util.IntegerVectorToIntAry(cache);
		}
	}
}
