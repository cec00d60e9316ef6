/*
 * Runs short-lived effects such as explosions, damage numbers, icons and bouncing chests, plus a
 * few shared helpers for random choice, text substitution, circle maths and body sprite lookup.
 * Each effect is a 17-slot int array that AddEffectObject appends to objects_: slot 0 is the kind,
 * 1 the viewport id, 2 the owner fighter id, 3–5 x/y/h, 6–8 velocity ×100, 9 rotation, 10 depth,
 * 11 flip, 12 tick counter, 13 alpha, and 14–16 kind-specific arguments. UpdateEffect3D advances
 * and expires every array once per call. DrawEffect3D turns the arrays into InsertGameObject calls
 * for one viewport. ClearEffect3D drops them all.
 */
using java.util;

using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.math;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;

using form;
using data;
using game;
using game.room;
using game.field;

namespace main
{
	/// <summary>
	/// アプリケーションデータクラス
	/// 
	/// </summary>
	public partial class AppData : SaveRecorder
	{
		#region Main

		/// <summary>
		/// 比率に応じてランダムに選択する
		/// </summary>
		public int RandomChoice(int[] ratio, int ratioTotal)
		{
			// Returns -1 when there are no weights or the total is zero, so callers must treat -1
			// as "nothing chosen".
			if (ratio == null || ratio.Length == 0 || ratioTotal == 0)
				return -1;
			
			// rn is drawn with ratioTotal as the bound, so the caller's total should equal the sum
			// of ratio.
			int rn = Util.Random(ratioTotal);
			
			int sum = 0;
			// The running sum walks the cumulative bands. For ratio {3,5,2} and rn 4, the sums are
			// 3 and then 8, so index 1 is returned.
			for (int i = 0; i < ratio.Length; i++)
			{
				sum += ratio[i];
				
				if (rn < sum)
					return i;
			}

			// Reached only when rn is not below the summed weights, for example when ratioTotal is
			// larger than the real sum of ratio.
			return -1;
		}

		/// <summary>
		/// タイムエフェクト設定
		/// </summary>
		public bool IsTimeEffectEnable()
		{
			// Returns false on every call, whatever the state.
			return false;
		}

		public static string MakeQuery(string query, string param)
		{
			// A null param yields an empty string, not the bare query.
			if (param == null)
				return "";
			
			return query + param;
		}
		
		/// <summary>
		/// 文章置換
		/// 原文の置換キーワードを設定された値に置き換える
		/// 
		/// <name>　＝　プレイヤー名
		/// <lname> ＝　リーダー名
		/// <lomit> ＝　リーダー名省略
		/// <class>　＝　陣営ランク名
		/// 
		/// </summary>
		public string Replace(string text, string args)
		{
			// The caller's args are substituted first, before the fixed placeholders below.
			if (args != null)
				text = StringUtil.Replace(text, args);
			// <name> is taken from the first saved string, so it is left as-is until strs holds at
			// least one entry.
			if (save_ != null && save_.strs != null && 0 < save_.strs.Length)
				text = StringUtil.Replace(text, "<name>", save_.strs[0]);
			
			// The leader is looked up only once the save data and characters_ are both loaded. A
			// null leader leaves <lname> and <lomit> untouched.
			if (save_ != null && save_.strs != null && characters_ != null)
			{
				Character leader = GetLeader();
				if (leader != null)
				{
					text = StringUtil.Replace(text, "<lname>", leader.name_);
					text = StringUtil.Replace(text, "<lomit>", leader.omit_);
				}
			}
			
			// The rank is read from saved int slot 84, so the array must hold more than 84
			// entries.
			if (save_ != null && save_.ints != null && 84 < save_.ints.Length && teamRatingData_ != null)
			{
				int classRank = save_.ints[84];
				// The rank is clamped into the table bounds. Rank 9 with a 5-entry table uses
				// index 4, and a negative rank uses index 0.
				text = StringUtil.Replace(text, "<class>", teamRatingData_[Clamp(classRank, 0, teamRatingData_.Length - 1)].name_);
			}
			return text;
		}
		
		public static float[] GetInscribedCircle(float ax, float ay, float bx, float by, float cx, float cy)
		{
			// These three wrappers pass a static result field to KairoMath as the output argument
			// for the chosen circle.
			return KairoMath.GetInscribedCircle(ax, ay, bx, by, cx, cy, getInscribedCircle_result);
		}

		public static float[] GetCircumscribedCircle(float ax, float ay, float bx, float by, float cx, float cy)
		{
			return KairoMath.GetCircumscribedCircle(ax, ay, bx, by, cx, cy, getCircumscribedCircle_result);
		}

		public static float[] GetEscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, int side)
		{
			return KairoMath.GetEscribedCircle(ax, ay, bx, by, cx, cy, side, getEscribedCircle_result);
		}

		public static string Format(int v, int len, char pad)
		{
			// Converts v with JString.ValueOf, then pads it to len characters with pad through
			// StringUtil.FormatString.
			return StringUtil.FormatString(java.lang.JString.ValueOf(v), len, pad);
		}

		#endregion //Main
		
		#region Effect
		
		/// <summary>
		/// 進行方向から機体画像番号を求める
		/// </summary>
		public int GetRotateBody(int baseSeb, int dir)
		{
			//	回転しない機体
			if (BODY_PARAMS[baseSeb][1] == -1)
				return baseSeb;
			
			// BODY_PARAMS[seb][1] picks a row of BODY_SETS, and dir indexes into that row. A value
			// of -1 above means the body has a single image.
			return BODY_SETS[BODY_PARAMS[baseSeb][1]][dir];
		}

		/// <summary>
		/// 機体フレーム取得
		/// </summary>
		public int GetBodyFrame(int seb, int frame)
		{
			// BODY_PARAMS[seb][0] is the number of ticks per image. With 3 ticks and 4 images,
			// tick 14 gives 14/3 = 4, and 4 % 4 = 0, so the animation loops.
			return (frame / BODY_PARAMS[seb][0]) % (resBody_.seb[seb].GetMaxFrame());
		}

		/// <summary>
		/// 機体セット取得
		/// </summary>
		/// <returns>The body set.</returns>
		/// <param name="seb">Seb.</param>
		public int GetBodySet(int seb)
		{
			return BODY_PARAMS[seb][1];
		}

		/// <summary>
		/// 住民の進行方向から機体画像番号を求める
		/// </summary>
		public int GetResidentRotateBody(int baseSeb, int dir)
		{
			// Bases 13–16, 7–10 and 3–6 are four-image groups. Any base in a group maps to the
			// group's first id plus dir, so base 15 with dir 2 gives 15.
			if (16 >= baseSeb && baseSeb >= 13)
				return 13 + dir;
			
			if (10 >= baseSeb && baseSeb >= 7)
				return 7 + dir;
			
			if (6 >= baseSeb && baseSeb >= 3)
				return 3 + dir;
			
			// Bases 11 and 12 have only two images: dir 0 or 1 gives 11, and any other dir gives
			// 12.
			if (12 >= baseSeb && baseSeb >= 11)
			{
				if(dir == 1 || dir == 0)
					return 11;
				return 12;
			}
			
			// Bases outside every range are returned unchanged.
			return baseSeb;
		}
		
		/// <summary>
		/// 住民フレーム取得
		/// </summary>
		public int GetResidentBodyFrame(int seb, int frame)
		{
			// Residents change image every 11 ticks, but the two-image bodies 11 and 12 change
			// every 6.
			int div = 11;
			if (12 >= seb && seb >= 11)
				div = 6;
			
			return (frame / div) % resResident_.seb[seb].GetMaxFrame();
		}

		/// <summary>
		/// 爆発S効果オブジェクトを挿入する
		/// </summary>
		public void AddEffectExplosionS(Viewport view, Fighter fighter, int x, int y, int h, int depth)
		{
			// The explosion kinds keep depth as given. The draw pass adds y×200 on top, so their
			// drawn depth is depth + y×200.
			AddEffectObject(view, fighter, 0, x, y, h, depth, 0, false, 0, 0);
		}

		/// <summary>
		/// 爆発L効果オブジェクトを挿入する
		/// </summary>
		public void AddEffectExplosionL(Viewport view, Fighter fighter, int x, int y, int h, int depth)
		{
			AddEffectObject(view, fighter, 1, x, y, h, depth, 0, false, 0, 0);
		}

		/// <summary>
		/// 爆発L効果オブジェクトを挿入する
		/// </summary>
		public void AddEffectExplosionL(Viewport view, Fighter fighter, int x, int y, int h, int depth, int frame)
		{
			// Passing frame lets the explosion start part-way through, or be delayed when frame is
			// negative, because the draw pass skips frames below zero.
			AddEffectObject(view, fighter, 1, x, y, h, depth, 0, false, frame, 0);
		}
		
		/// <summary>
		/// 脱出効果オブジェクトを挿入する
		/// </summary>
		public void AddEffectEscape(Viewport view, Character pilot, int x, int y, int h, int depth, int rotate, bool flip)
		{
			AddEffectEscape(view, pilot, x, y, h, 0f, 0f, 0f, depth, rotate, flip);
		}

		/// <summary>
		/// 脱出効果オブジェクトを挿入する（速度指定可能）
		/// </summary>
		public void AddEffectEscape(Viewport view, Character pilot, int x, int y, int h, float vx, float vy, float vh, int depth, int rotate, bool flip)
		{	
			// There is no owner fighter. The pilot id goes in slot 14 and is handed to
			// InsertGameObject at draw time. Subtracting y×200 makes the first drawn depth equal
			// depth.
			int[] obj = AddEffectObject(view, null, 2, x, y, h, depth - (y * 200), rotate, flip, 0, pilot.id_);
			
			// Velocities are stored ×100 as ints. The update adds v/100 each tick, so 1.5 becomes
			// 150 and moves 1 unit per tick because integer division drops the remainder.
			obj[6] = (int) (vx * 100);
			obj[7] = (int) (vy * 100);
			obj[8] = (int) (vh * 100);
			
			//	撃墜エフェクト終了済フラグ
			obj[15] = 0;
		}
		
		/// <summary>
		/// ダメージ効果オブジェクトを挿入する
		/// </summary>
		public void AddEffectDamage(Viewport view, Fighter fighter, int damage, bool critical, int x, int y, int h, int depth, float vx, float vy, float vh)
		{
			int[] newObj = AddEffectObject(view, fighter, 4, x, y, h, depth - (y * 200), 0, false, 0, 0);
			
			// damageの誘導
			if(!IsTopForm(frmBattle_) || frmBattle_.state_ != 5)
			{
				if(vh > 0)
				{
					// Upward speed is scaled by a Graph.Easing percentage driven by y - h, and
					// horizontal speed by one driven by x - 10 when leftward or x + 10 - 180 when
					// rightward.
					vh = (vh * Graph.Easing(50, 100, 60, (y - h), 0)) / 100f;
				}
				
				if(vx < 0)
				{
					vx = (vx * Graph.Easing(0, 100, 60, x - 10, 0)) / 100f;
				}
				
				if(vx > 0)
				{
					vx = (vx * Graph.Easing(100, 0, 60, (x + 10) - 180, 0)) / 100f;
				}
			}
			
			newObj[6] = (int) (vx * 100);
			newObj[7] = (int) (vy * 100);
			newObj[8] = (int) (vh * 100);
			// The damage is packed into the upper 16 bits and the critical flag into bit 0, so
			// damage 25 critical gives 1638401. The whole value is passed to InsertGameObject.
			newObj[14] = (damage << 16) | (critical ? 1 : 0);
		}
		
		public int[] AddEffect(Viewport view, Fighter fighter, int seb, int speed, int x, int y, int h, int depth, int rotate, bool flip)
		{
			// Slot 14 packs seb<<8 | speed, where speed is ticks per frame. It must be 1–255,
			// because the update divides by the low byte and larger values overflow into seb.
			return AddEffectObject(view, fighter, 3, x, y, h, depth, rotate, flip, 0, (seb << 8) | speed);
		}
		
		/// <summary>
		/// Shared constructor for all kinds. Slots 6–8, 15 and 16 start at 0 for callers to fill,
		/// and a null view or fighter is stored as id -1.
		/// </summary>
		private int[] AddEffectObject(Viewport view, Fighter fighter, int id, int x, int y, int h, int depth, int rotate, bool flip, int frame, int arg)
		{
			int viewId = view == null ? -1 : view.id_;
			int fighterId = fighter == null ? -1 : fighter.id_;
			int[] obj = new int[17];
			obj[0] = id;
			obj[1] = viewId;
			obj[2] = fighterId;
			obj[3] = x;
			obj[4] = y;
			obj[5] = h;
			obj[9] = rotate;
			obj[11] = flip ? 1 : 0;
			obj[10] = depth;
			obj[12] = frame;
			obj[14] = arg;
			obj[13] = 255; // 透明度
			
			// With an owner, the position and depth are stored relative to the fighter. The draw
			// pass adds the fighter's current position back, so a fighter at x 50 with an effect
			// at 60 stores 10, and the effect follows the fighter as it moves.
			if (fighter != null)
			{
				//	ファイターの現在座標からの相対位置に補正
				obj[3] = (int) (x - fighter.x_);
				obj[4] = (int) (y - fighter.y_);
				obj[5] = (int) (h - fighter.h_);
				obj[10] = (int) (depth - (fighter.y_ * 200));
			}
			
			// The array is both queued and returned, so callers can fill the extra slots after
			// this call.
			objects_.AddElement(obj);
			return obj;
		}

		/// <summary>
		/// アイコンを抹消するエフェクトを生成
		/// </summary>
		public void AddEffectRemoveIcon(Viewport view, int id, int x, int y, int h, int depth, int pattern, HangarFloor floor)
		{	
			int[] obj = AddEffectObject(view, null, 5, x, y, h, depth - (y * 200), 0, false, 0, id);
			
			obj[15] = pattern;
			// The floor is packed as modelId<<16 | number, and UpdateEffect3D unpacks it with >>16
			// and &65535. Both parts must fit in 16 bits.
			obj[16] = (floor.modelId_ << 16) | floor.number_;
		}

		/// <summary>
		/// アイコンを出現させるエフェクトを生成
		/// </summary>
		public void AddEffectInsertIcon(Viewport view, int id, int x, int y, int h, int depth, int pattern)
		{	
			int[] obj = AddEffectObject(view, null, 6, x, y, h, depth - (y * 200), 0, false, 0, id);
			
			obj[15] = pattern;
		}

		/// <summary>
		/// ラボのアイテムを投げ出すエフェクトを生成
		/// </summary>
		public void AddEffectLaboThrow(Viewport view, int seb, int x, int y, int h, int depth, float vx, float vy, float vh, HangarFloor floor)
		{	
			// seb is the resHangar_ sprite id that the draw pass animates.
			int[] obj = AddEffectObject(view, null, 7, x, y, h, depth - (y * 200), 0, false, 0, seb);
			
			obj[6] = (int) (vx * 100);
			obj[7] = (int) (vy * 100);
			obj[8] = (int) (vh * 100);
			// Unlike the icon-removal effect, the floor key is kept in two separate slots here.
			obj[15] = floor.modelId_;
			obj[16] = floor.number_;
		}

		/// <summary>
		/// ステータス効果オブジェクト
		/// </summary>
		public void AddEffectStatus(Viewport view, Fighter fighter, int x, int y, int h, int depth, int statusId, int value)
		{	
			int[] obj = AddEffectObject(view, fighter, 8, x, y, h, depth - (y * 200), 0, false, 0, statusId);
			
			// The signed value is drawn as its absolute number, and the sign only selects the
			// sprite.
			obj[15] = value;
		}
		
		/// <summary>
		/// 回避効果オブジェクトを挿入する
		/// </summary>
		public void AddEffectMiss(Viewport view, Fighter fighter, int x, int y, int h, int depth)
		{
			AddEffectObject(view, fighter, 9, x, y, h, depth - (y * 200), 0, false, 0, 0);
		}
		
		/// <summary>
		/// 回避効果２オブジェクトを挿入する
		/// </summary>
		public void AddEffectMiss2(Viewport view, Fighter fighter, int x, int y, int h, int depth)
		{
			AddEffectObject(view, fighter, 13, x, y, h, depth - (y * 200), 0, false, 0, 0);
		}
		
		/// <summary>
		/// 宝箱オブジェクトを挿入する
		/// </summary>
		public void AddEffectCasket(Viewport view, Fighter fighter, int x, int y, int h, int depth, float vx, float vy, float vh, bool rare)
		{
			AddEffectCasket(view, fighter, x, y, h, depth, vx, vy, vh, 0, rare);
		}

		/// <summary>
		/// 宝箱オブジェクトを挿入する（引数付き）
		/// </summary>
		public void AddEffectCasket(Viewport view, Fighter fighter, int x, int y, int h, int depth, float vx, float vy, float vh, int arg, bool rare)
		{
			// A nonzero arg in slot 14 turns off the ground bounce in the update and the shadow in
			// the draw pass.
			int[] obj = AddEffectObject(view, fighter, 10, x, y, h, depth - (y * 200), 0, false, 0, arg);
			
			obj[6] = (int) (vx * 100);
			obj[7] = (int) (vy * 100);
			obj[8] = (int) (vh * 100);
			if(rare)
			{
				// Bit 0 of slot 15 makes the draw pass use sprite 107 instead of RESCOM_CASKET00.
				obj[15] = 0x00000001;
			}
		}

		
		/// <summary>
		/// きらきらオブジェクトを挿入する
		/// </summary>
		public void AddEffectKirakira(Viewport view, Fighter fighter, int x, int y, int h, int depth)
		{
			AddEffectObject(view, fighter, 11, x, y, h, depth - (y * 200), 0, false, 0, 0);
		}

		/// <summary>
		/// エンチャント文字発生オブジェクトを挿入する
		/// </summary>
		public void AddEffectEnchantLost(Viewport view, Fighter fighter, int x, int y, int h, int depth, int enchantId, int bottom, float vx, float vy, float vh)
		{
			// The passed vh and vx are replaced: vh becomes 3 plus a random draw below 4, and vx
			// becomes -1 + 2·Util.Random(2).
			vh = 3 + Util.Random(4);
			vx = -1 + (Util.Random(2) * 2);
			
			int[] newObj = AddEffectObject(view, fighter, 14, x, y, h, depth - (y * 200), 0, false, 0, 0);
			newObj[14] = enchantId;
			// Slot 15 keeps the starting height. Slot 16 moves bottom by the same fighter offset
			// as h, so both heights are in the same relative frame.
			newObj[15] = newObj[5];
			newObj[16] = bottom + (newObj[5] - h);
			newObj[6] = (int) (vx * 100);
			newObj[7] = (int) (vy * 100);
			newObj[8] = (int) (vh * 100);
		}
		

		/// <summary>
		/// ベルオブジェクトオブジェクトを挿入する
		/// </summary>
		public void AddEffectBell(Viewport view, Fighter fighter, int x, int y, int h, int depth)
		{
			AddEffectObject(view, fighter, 12, x, y, h, depth - (y * 200), 0, false, 0, 0);
		}

		/// <summary>
		/// 効果更新
		/// </summary>
		public void UpdateEffect3D()
		{
			// The loop runs backwards so that RemoveElementAt(i) does not shift the elements still
			// to be visited.
			for (int i = (objects_.Size() - 1); i >= 0; i--)
			{
				int[] obj = (int[]) objects_.ElementAt(i);
				
				//	爆発S
				if (obj[0] == 0)
				{
					obj[12]++;
					// The draw pass shows image tick/2, so the effect ends once that index reaches
					// the frame count of seb 42 (43 for the large explosion).
					if (obj[12] / 2 >= resField_.seb[42].GetMaxFrame())
						objects_.RemoveElementAt(i);
				}
				//	爆発L
				else if (obj[0] == 1)
				{
					obj[12]++;
					if (obj[12] / 2 >= resField_.seb[43].GetMaxFrame())
						objects_.RemoveElementAt(i);
				}
				//	脱出
				else if (obj[0] == 2)
				{
					float dx = 0;
					float dy = 0;
					
					//	移動方向の成分から合成座標を求める
					if (obj[6] == 0 && obj[8] == 0)
						dx = 1;
					else
					{
						dy = obj[8];
						dx = obj[6];
						
						if (dx < 0)
						{
							dy *= -1f;
							dx *= -1f;
						}
						
						float length = FastMath.Sqrt(dy * dy + dx * dx);
						dy /= length;
						dx /= length;
					}
					
					obj[12]++;
					// For the first 6 ticks, an eased impulse dk is added, with obj[6] taking the
					// dy share and obj[8] the dx share.
					if (obj[12] <= 6)
					{
						float dk = Graph.Easing(200, 0, 7, obj[12], -80);
						obj[6] += (int) (dk * dy);
						obj[8] += (int) (dk * dx);
					}
					else
					{
						int ymax = -300;
						int dyz = -100;
						int dyz2 = -2000;
						// In phase 0, vh drops by 100 per tick down to -2000. Once it is below
						// -500, slot 15 becomes 1 and then counts up each tick while vh is pushed
						// toward -300.
						if (obj[15] == 0)
						{
							obj[8] = ClampMin(obj[8] + dyz, dyz2);
							if (6 <= obj[12] && obj[8] < -500)
								obj[15] = 1;
						}
						else
						{
							obj[15]++;
							if (obj[8] < ymax)
								obj[8] = ClampMax(obj[8] + 200, ymax);
							else
								obj[8] = ClampMin(obj[8] + dyz, ymax);
						}
					}
					
					// Once the counter runs, vx loses 1% per tick and y shifts by a Graph.Easing
					// amount driven by the counter.
					if (0 < obj[15])
						obj[6] = (obj[6] * 99 / 100);
					if (0 < obj[15])
						obj[4] -= Graph.Easing(5, 0, 30, obj[15], -80);
					
					// While falling, the rotation is reduced to 0–359 and then stepped down by 1
					// while positive.
					if (obj[8] < 0)
					{
						obj[9] = obj[9] % 360;
						if (obj[9] < 0) obj[9] += 360;
						if (obj[9] < 0)
							obj[9] += 1;
						else if (0 < obj[9])
							obj[9] -= 1;
					}
					
					obj[3] = obj[3] + (obj[6] / 100);
					obj[4] = obj[4] + (obj[7] / 100);
					obj[5] = obj[5] + (obj[8] / 100);
					// Removed after 200 ticks or when it reaches the ground at h ≤ 0.
					if (0xc8 < obj[12] || obj[5] <= 0)
						objects_.RemoveElementAt(i);
				}
				//	エフェクト
				else if (obj[0] == 3)
				{
					int effect = obj[14] >> 8;
					obj[12]++;
					
					// Ends when tick / speed passes the frame count of the packed seb.
					if (obj[12] / (obj[14] & 0xff) >= resEffect_.seb[effect].GetMaxFrame())
						objects_.RemoveElementAt(i);
				}
				//	ダメージ表示
				else if (obj[0] == 4)
				{
					obj[12]++;
					obj[3] = obj[3] + (obj[6] / 100);
					obj[4] = obj[4] + (obj[7] / 100);
					obj[5] = obj[5] + (obj[8] / 100);
					// Gravity of 200 per tick lowers h by 2 more units each tick. The number lasts
					// 30 ticks.
					obj[8] = (obj[8] - 200);
					
					if (0x1e <= obj[12])
						objects_.RemoveElementAt(i);
				}
				//	アイコン抹消
				else if (obj[0] == 5)
				{	
					// If the floor is no longer found, the effect is dropped at once.
					HangarFloor floor = hangar_.SearchFloor(obj[16] >> 16 & 65535, obj[16] & 65535);
					if (floor == null)
					{
						objects_.RemoveElementAt(i);
						continue;
					}
					
					// On the first tick, vx and vh are set to 400 and that step is applied
					// immediately.
					if (obj[12] == 0)
					{
						obj[6] = 400;
						obj[8] = 400;
						obj[3] = obj[3] + (obj[6] / 100);
						obj[5] = obj[5] + (obj[8] / 100);
					}
					
					int ztop = 0;
					if (floor != null)
					{
						int[] r = floor.GetRenderPosition();
						ztop = r[2];
					}
					
					// Above the floor's render height ztop, vh loses 100 per tick.
					if (obj[5] > ztop)
						obj[8] -= 100;
					
					bool finish = false;
					// When this tick's step would cross ztop, rate is the fraction of the step
					// that reaches it. For example, h 10, ztop 4 and vh -800 give rate 0.75.
					if (obj[5] > ztop && ztop >= (obj[5] + (obj[8] / 100)))
					{
						float rate = ((ztop - obj[5]) * 100f) / obj[8];
						
						obj[3] += (int) ((obj[6] / 100) * rate);
						obj[4] += (int) ((obj[7] / 100) * rate);
						obj[5] = ztop;
						// A slow landing (vh above -300) zeroes every velocity, so the icon comes
						// to rest.
						if (-300 < obj[8])
							obj[6] = obj[7] = obj[8] = 0;
						
						rate = 1f - rate;
						obj[6] = obj[6] / 2;
						obj[7] = obj[7] / 2;
						// Otherwise the velocities halve and vh reflects for the rest of the tick.
						// In the example, vh becomes 400 and h rises to 5.
						obj[8] = -obj[8] / 2;
						obj[3] += (int) ((obj[6] / 100) * rate);
						obj[4] += (int) ((obj[7] / 100) * rate);
						obj[5] += (int) ((obj[8] / 100) * rate);
						finish = true;
					}	
					
					obj[12]++;
					
					if (!finish)
					{
						obj[3] = obj[3] + (obj[6] / 100);
						obj[4] = obj[4] + (obj[7] / 100);
						obj[5] = obj[5] + (obj[8] / 100);
					}
					
					if (60 <= obj[12])
						objects_.RemoveElementAt(i);
				}
				//	アイコン挿入
				else if (obj[0] == 6)
				{	
					// The icon rises at vh 400, slowing by 30 per tick to 0. From tick 24 its
					// alpha fades through Graph.Easing(255, 0, 5, ...), and it is removed at tick
					// 60.
					if (obj[12] == 0)
						obj[8] = 400;
					
					if (0 < obj[8])
						obj[8] = ClampMin(obj[8] - 30, 0);
					
					obj[12]++;
					obj[3] = obj[3] + (obj[6] / 100);
					obj[4] = obj[4] + (obj[7] / 100);
					obj[5] = obj[5] + (obj[8] / 100);
					if (0x18 < obj[12])
						obj[13] = Graph.Easing(255, 0, 5, obj[12] - 0x18, 0);
					
					if (0x3c <= obj[12])
						objects_.RemoveElementAt(i);
				}
				//	ラボ投げ出し
				else if (obj[0] == 7)
				{
					HangarFloor floor = hangar_.SearchFloor(obj[15], obj[16]);
					if (floor == null)
					{
						objects_.RemoveElementAt(i);
						continue;
					}
					
					int ztop = 0;
					if (floor != null)
					{
						int[] r = floor.GetRenderPosition();
						ztop = r[2];
					}
					
					if (obj[5] > ztop)
						obj[8] -= 100;
					
					obj[12]++;
					obj[3] = obj[3] + (obj[6] / 100);
					obj[4] = obj[4] + (obj[7] / 100);
					obj[5] = obj[5] + (obj[8] / 100);
					
					int xdiff = java.lang.JMath.Abs(obj[3] - floor.GetRenderPosition()[0]);
					// Removed once it comes within 10 above ztop, after 20 ticks, or when it
					// drifts more than 80 horizontally from the floor's render x.
					if (obj[5] - 10 < ztop || 20 <= obj[12] || 80 < xdiff)
						objects_.RemoveElementAt(i);
				}
				//	ステータス効果
				else if (obj[0] == 8)
				{
					obj[12] += 1;
					if (30 <= obj[12])
						objects_.RemoveElementAt(i);
				}
				//	回避
				else if (obj[0] == 9)
				{
					obj[12] += 1;
					if (30 <= obj[12])
						objects_.RemoveElementAt(i);
				}
				//	回避2
				else if (obj[0] == 13)
				{
					obj[12] += 1;
					if (30 <= obj[12])
						objects_.RemoveElementAt(i);
				}
				//	チェスト
				else if (obj[0] == 10)
				{
					if (0 < obj[5])
						obj[8] -= 150;
					// Unlike the icon, the chest falls with gravity 150 and loses 1% of vx every
					// tick.
					obj[6] = (obj[6] * 99 / 100);
					
					//	反射処理
					bool finish = false;
					if (0 < obj[5] && 0 >= (obj[5] + (obj[8] / 100)))
					{
						if(obj[14] == 0)
						{
							// Same landing split as the icon, but velocities are cut to a third
							// instead of halved. Only chests with slot 14 equal to 0 bounce.
							float rate = -obj[5] * 100f / obj[8];
							
							obj[3] += (int) ((obj[6] / 100) * rate);
							obj[4] += (int) ((obj[7] / 100) * rate);
							obj[5] = 0;
							if (-300 < obj[8])
								obj[6] = obj[7] = obj[8] = 0;
							
							rate = 1f - rate;
							obj[6] = obj[6] / 3;
							obj[7] = obj[7] / 3;
							obj[8] = -obj[8] / 3;
							obj[3] += (int) ((obj[6] / 100) * rate);
							obj[4] += (int) ((obj[7] / 100) * rate);
							obj[5] += (int) ((obj[8] / 100) * rate);
							finish = true;
						}
					}	
					
					obj[12]++;
					
					if (!finish)
					{
						obj[3] = obj[3] + (obj[6] / 100);
						obj[4] = obj[4] + (obj[7] / 100);
						obj[5] = obj[5] + (obj[8] / 100);
					}
					
					if (60 <= obj[12])
						objects_.RemoveElementAt(i);
				}
				//	きらきら
				else if (obj[0] == 11)
				{
					obj[12]++;
					// Advances one sprite frame per tick through seb 18 of resField_.
					if (obj[12] >= resField_.seb[18].GetMaxFrame())
						objects_.RemoveElementAt(i);
				}
				//	ベル
				else if (obj[0] == 12)
				{
					obj[12]++;
					if (10 <= obj[12])
						objects_.RemoveElementAt(i);
				}
				//	エンチャント文字発生
				else if (obj[0] == 14)
				{
					obj[3] = obj[3] + (obj[6] / 100);
					obj[4] = obj[4] + (obj[7] / 100);
					obj[5] = obj[5] + (obj[8] / 100);
					obj[8] -= 100;
					
					// When it falls within 7 of the bottom stored in slot 16, vh reverses at half
					// speed.
					if (obj[5] < (obj[16] + 7) && obj[8] < 0)
						obj[8] = -obj[8] / 2;
					
					obj[12] += 1;
					if (30 <= obj[12])
						objects_.RemoveElementAt(i);
				}
			}
		}
		#endregion //Effect
		
		#region Render_Effect
		
		/// <summary>
		/// 効果描画
		/// </summary>
		public void DrawEffect3D(Viewport view, int ofsX, int ofsY)
		{
			// rect is used only to cull the generic kind-3 effects horizontally.
			int[] rect = null;
			if (view != null) rect = view.GetViewRect();
			
			for (int i = 0; i < objects_.Size(); i++)
			{
				int[] obj = (int[]) objects_.ElementAt(i);
				
				int x = obj[3];
				int y = obj[4];
				int h = obj[5];
				// The stored depth is offset back by y×200, so the drawn depth changes as the
				// effect moves in y.
				int depth = obj[10] + (obj[4] * 200);
				int ss = 100;
				
				//	ファイターの座標を得る
				if (obj[2] != -1)
				{
					Fighter owner = null;
					for (int j = 0; j < fighters_.Size(); j++)
					{
						Fighter f = (Fighter) fighters_.ElementAt(j);
						if (f.id_ == obj[2])
						{
							owner = f;
							break;
						}
					}
					
					if (FormManager.GetInstance().GetForm(0) == frmBattle_)
					{
						for (int j = 0; j < frmBattle_.groups_.Length; j++)
						{
							for (int k = 0; k < frmBattle_.groups_[j].units_.Length; k++)
							{
								if (frmBattle_.groups_[j].units_[k] == null)
									continue;
								
								Fighter f = frmBattle_.groups_[j].units_[k].fighter_;
								if (f.id_ == obj[2])
								{
									owner = f;
									break;
								}
							}
						}
					}
					
					if (owner == null)
					{
						// Without an owner the effect is skipped for this frame but stays in
						// objects_ until the update expires it.
						continue;
					}
					
					x += (int) owner.x_;
					y += (int) owner.y_;
					h += (int) owner.h_;
					depth += (int) (owner.y_ * 200);
				}
				
				//	ビュー用判定
				Viewport check = null;
				// Effects with view id -1 draw only when view is null, and every other effect
				// draws only in the viewport it was created for.
				if (obj[1] != -1)
					check = GetViewport(obj[1]);
				
				if (check != view)
					continue;
				
				if (check != null && check.perspective_ == true)
				{
					//	パース変換できるか確認
					float[] f = GetPerspectiveRender(x, y, h, check.camera_[0], check.camera_[1], check.camera_[2]);
					// A perspective scale of 1 or less is skipped. Otherwise the projected
					// position and scale replace x, y, h and ss.
					if (f[3] <= 1)
						//	距離が近すぎるので無視
						continue;
					
					x = (int) f[0];
					y = (int) f[1];
					h = (int) f[2];
					ss = (int) f[3];
				}
				
				int scaleX = ss;
				int scaleY = ss;
				// A flipped effect is mirrored by a negative horizontal scale.
				if (obj[11] == 1) scaleX = -scaleX;
				
				//	爆発S
				if (obj[0] == 0)
				{
					if (0 <= obj[12])
						InsertGameObject(0, 7, 0, depth, 42, obj[12] / 2, x + ofsX, y - h + ofsY, 0, -1, scaleX, scaleY, obj[9]);
				}
				//	爆発L
				else if (obj[0] == 1)
				{
					if (0 <= obj[12])
						InsertGameObject(0, 7, 0, depth, 43, obj[12] / 2, x + ofsX, y - h + ofsY, 0, -1, scaleX, scaleY, obj[9]);
				}
				//	脱出
				else if (obj[0] == 2)
				{
					int flash = 0;
					if (0 < obj[15])
						flash = 1;
					
					InsertGameObject(0, 2, obj[14], depth, 4, flash, x + ofsX, y - h + ofsY, 0, -1, scaleX, scaleY, obj[9]);
				}
				//	ダメージ表示
				else if (obj[0] == 4)
				{
					// The alpha is eased from 255 to 0 from tick 20 on, just before the update
					// removes the number at tick 30.
					InsertGameObject(0, 21, 0, depth, obj[14], obj[12], x + ofsX, y - h + ofsY, 0, -1, 100, 100, 0, 0, 0, Graph.Easing(255, 0, 10, obj[12] - 20, 0), 0);
				}
				//	効果
				else if (obj[0] == 3)
				{
					if (rect != null)
					{
						int effect = obj[14] >> 8;
						int frame = obj[12] / (obj[14] & 0xff);
						
						//	画面外だったら描画しない
						short[] bound = resEffect_.seb[effect].GetBoundingRect(frame);
						// The effect is skipped when its bounding box is more than 40 pixels
						// outside the view rectangle on either side.
						if ((x + ofsX + bound[0] + bound[2]) < (rect[0] - 40) || (rect[0] + rect[2] + 40) < (x + ofsX + bound[0]))
							continue;
					}
					
					InsertGameObject(0, 16, 0, depth, obj[14] >> 8, obj[12] / (obj[14] & 0xff), x + ofsX, y - h + ofsY, 0, -1, scaleX, scaleY, obj[9]);
				}
				//	アイコン抹消
				else if (obj[0] == 5)
				{
					// Ids below 1000 are items. Ids from there up to 2000 are parts,
					// indexed by id % 1000. Other ids draw no icon.
					if (obj[14] < 1000)
					{
						ItemData itemData = itemData_[obj[14]];
						InsertGameObject(0, 4, -1, depth, 9, itemData.icon_, x - 7 + ofsX, y - h - 14 + ofsY, 0, -1, 100, 100, 0, 0, 0, obj[13], 0);
					}
					else if (obj[14] < 2000)
					{
						PartsData partsData = partsData_[obj[14] % 1000];
						InsertGameObject(0, 4, -1, depth, 71, partsData.GetIcon(), x - 8 + ofsX, y - h - 16 + ofsY, 0, -1, 100, 100, 0, 0, 0, obj[13], 0);
					}
				}
				//	アイコン挿入
				else if (obj[0] == 6)
				{
					if (obj[14] < 1000)
					{
						ItemData itemData = itemData_[obj[14]];
						InsertGameObject(0, 4, -1, depth, 9, itemData.icon_, x - 7 + ofsX, y - h - 14 + ofsY, 0, -1, 100, 100, 0, 0, 0, obj[13], 0);
					}
					else if (obj[14] < 2000)
					{
						PartsData partsData = partsData_[obj[14] % 1000];
						InsertGameObject(0, 4, -1, depth, 71, partsData.GetIcon(), x - 8 + ofsX, y - h - 16 + ofsY, 0, -1, 100, 100, 0, 0, 0, obj[13], 0);
					}
					
					// From tick 20 an overlay runs through effect 131 for one frame per tick until
					// its frames run out.
					if (20 <= obj[12])
					{
						int frame = obj[12] - 20;
						if (frame < resEffect_.seb[131].GetMaxFrame())
							InsertGameObject(0, 16, -1, depth, 131, (frame), x + ofsX, y - h - 8 + ofsY);
					}
				}
				//	ラボ投げ出し
				else if (obj[0] == 7)
				{
					int sebId = obj[14];
					// Frames advance every 2 ticks and play in reverse when the item moves left.
					int frame = ((obj[12] / 2) % resHangar_.seb[sebId].GetMaxFrame());
					if (obj[6] < 0)
					{
						frame = resHangar_.seb[sebId].GetMaxFrame() - frame - 1;
					}
					InsertGameObject(0, 25, 0, depth, sebId, frame, x + ofsX, y - h + ofsY);
				}
				//	ステータス表示
				else if (obj[0] == 8)
				{
					int toumei = Graph.Easing(0, 255, 5, obj[12], 0);
					int value = obj[15];
					int idx = x + ofsX;
					int idy = y - h + ofsY;
					int size = Graph.Easing(0, 100, 5, obj[12], 0);
					
					// The status id picks the label sprite (53, 50, 56 or 3), placed left of the
					// anchor by its own width plus 10. The number uses sprite 38 for values of
					// zero or more and 41 for negative ones.
					if (obj[14] == 0)
					{
						InsertGameObject(0, 7, 0, depth, 53, 0, idx - resField_.seb[53].GetBoundingRect()[2] - 10, idy + 3, 0, -1, 100, size, 0, 0, -6, toumei, 0);
						InsertGameObject(0, 30, 0, depth + (obj[4] * 200), value >= 0 ? 38 : 41, java.lang.JMath.Abs(value), idx + 16, idy, 0, 4, 100, size, 0, 0, -6, toumei, 0);
					}
					else if (obj[14] == 1)
					{
						InsertGameObject(0, 7, 0, depth, 50, 0, idx - resField_.seb[50].GetBoundingRect()[2] - 10, idy + 3, 0, -1, 100, size, 0, 0, -6, toumei, 0);
						InsertGameObject(0, 30, 0, depth + (obj[4] * 200), value >= 0 ? 38 : 41, java.lang.JMath.Abs(value), idx + 16, idy, 0, 4, 100, size, 0, 0, -6, toumei, 0);
					}
					else if (obj[14] == 2)
					{
						InsertGameObject(0, 7, 0, depth, 56, 0, idx - resField_.seb[56].GetBoundingRect()[2] - 10, idy + 3, 0, -1, 100, size, 0, 0, -6, toumei, 0);
						InsertGameObject(0, 30, 0, depth + (obj[4] * 200), value >= 0 ? 38 : 41, java.lang.JMath.Abs(value), idx + 16, idy, 0, 4, 100, size, 0, 0, -6, toumei, 0);
					}
					else if (obj[14] == -1)
					{
						InsertGameObject(0, 7, 0, depth, 3, 0, idx - resField_.seb[3].GetBoundingRect()[2] - 10, idy + 3, 0, -1, 100, size, 0, 0, -6, toumei, 0);
						InsertGameObject(0, 30, 0, depth + (obj[4] * 200), value >= 0 ? 38 : 41, java.lang.JMath.Abs(value), idx + 16, idy, 0, 4, 100, size, 0, 0, -6, toumei, 0);
					}
				}
				//	回避
				else if (obj[0] == 9)
				{
					int toumei = 255;
					if (25 < obj[12])
						toumei = Graph.Easing(255, 0, 5, obj[12] - 25, 0);
					
					InsertGameObject(0, 4, 0, depth, 124, 0, x + ofsX, y - h - 4 - (obj[12] * 2) + ofsY, 0, -1, 100, 100, 0, 0, 0, toumei, 0);
				}
				//	回避2
				else if (obj[0] == 13)
				{
					int toumei = Graph.Easing(0, 255, 3, obj[12], 0);
					int size = Graph.Easing(0, 100, 5, obj[12], 80);
					
					InsertGameObject(0, 4, 0, depth + (obj[4] * 200), 124, 0, x + ofsX, y - h + ofsY, 0, -1, 100, size, 0, 0, 0, toumei, 0);
				}
				//	宝箱
				else if (obj[0] == 10)
				{
					int sebId = (obj[15] == 0) ? RESCOM_CASKET00 : 107;
					
					// The chest fades out from tick 40 on.
					int toumei = Graph.Easing(255, 0, 10, obj[12] - 40, 0);
					InsertGameObject(0, 4, 0, depth, sebId, 1, x + ofsX, y - h + ofsY, 0, -1, 100, 100, 0, 0, 0, toumei, 0);
					
					// The shadow is projected from the stored slots 3 and 4 at height 0.
					if (check != null && check.perspective_ == true)
					{
						//	パース変換できるか確認
						float[] f = GetPerspectiveRender(obj[3], obj[4], 0, check.camera_[0], check.camera_[1], check.camera_[2]);
						if (f[3] <= 1)
							//	距離が近すぎるので無視
							continue;
						
						x = (int) f[0];
						y = (int) f[1];
						h = (int) f[2];
						ss = (int) f[3];
					}
					// The shadow is drawn at ground y without h, 2000 behind, at half the chest's
					// alpha: 255 becomes 128.
					if (obj[14] == 0)
						InsertGameObject(0, 4, 0, depth - 2000, sebId, 0, x + ofsX, y + ofsY, 0, -1, 100, 100, 0, 0, 0, (toumei * 128) / 255, 0);
				}
				//	きらきら
				else if (obj[0] == 11)
				{
					InsertGameObject(0, 7, 0, depth, 18, obj[12], x + ofsX, y - h + ofsY);
				}
				//	ベル
				else if (obj[0] == 12)
				{
					// The bell grows from scale 10 to 200 over its 10 ticks and fades in the last
					// 3.
					int d = Graph.Easing(10, 200, 10, obj[12], 80);
					int toumei = Graph.Easing(255, 0, 3, obj[12] - (10 - 3), 0);
					InsertGameObject(0, 16, 0, depth, 132, 0, x + ofsX, y - h + ofsY, 0, -1, d, d, 0, 0, 0, toumei, 0);
				}
				//	エンチャント文字発生
				else if (obj[0] == 14)
				{
					ItemData itemData = null;
					SkillData skillData = null;
					// Here the split is reversed: ids below 1000 are skills, and
					// others are items indexed by id % 1000.
					if (obj[14] < 1000)
					{
						skillData = skillData_[obj[14]];
					}
					else
					{
						itemData = itemData_[obj[14] % 1000];
					}
					
					// The icon starts at half size, grows to full over 5 ticks, and fades from
					// tick 20.
					int toumei = Graph.Easing(255, 0, 10, obj[12] - 20, 0);
					int sizeX = Graph.Easing(50, 100, 5, obj[12], 0);
					int sizeY = Graph.Easing(50, 100, 5, obj[12], 0);
					
					if(skillData != null)
					{
						InsertGameObject(0, 4, 0, depth, 70, skillData.icon_, x + ofsX - 7 * sizeX / 100, y - h + ofsY - 7 * sizeY / 100, 0, -1, sizeX, sizeY, 0, 0, 0, toumei, 0);
					}
					else
						InsertGameObject(0, 4, 0, depth, 9, itemData.icon_, x + ofsX - 7 * sizeX / 100, y - h + ofsY - 7 * sizeY / 100, 0, -1, sizeX, sizeY, 0, 0, 0, toumei, 0);
				}
			}
		}
		#endregion //Render_Effect
		
		#region Method
		
		/// <summary>
		/// 演出クリア
		/// </summary>
		public void ClearEffect3D()
		{
			// Drops every pending effect, live or not. Any spawn after this starts from an empty
			// list.
			objects_.RemoveAllElements();
		}
		#endregion // Method
	}
}
