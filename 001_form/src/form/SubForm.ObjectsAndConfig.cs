/*
 * Nested helper types and static lookup tables for SubForm. MyObject is a moving drawable whose
 * Update adds its velocity to its position, recomputes its draw depth, steps its frame animation
 * and sets its kill flag when done. MyObjectManager owns the shared list of these objects. Update
 * only sets kill, so objects leave the list only when CheckAndKill runs, and ZSort has to run
 * after depths change for list order to match them. The remaining static arrays are menu and
 * option texts, parallel config arrays, and reusable result buffers shared by every SubForm
 * instance.
 */
using game;
using data;
using java.util;
using System.Collections.Generic;
using System;
using bririlin;
using form;
using bririlin.unity;
using bririlin.unity.ui;
using UnityEngine;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		//--------------------------------------------------------------------------------------------------
		 
		public class MyObject
		{
			public int type;
			public int id;
			public float x;
			public float y;
			public float h;
			public float vx;
			public float vy;
			public float vh;
			public float speed;
			/// <summary>
			/// Starts at -1 rather than 0, as dir also does.
			/// </summary>
			public int sebId = -1;
			public Seb seb;
			public int dir = -1;
			public int state;
			public int frame;
			public int wait;
			public int count;
			/// <summary>
			/// Sort key used by ZSort; Update and the full Add overload both recompute it from
			/// layer, y and depthOffset.
			/// </summary>
			public long depth;
			public int depthOffset;
			public int layer;
			/// <summary>
			/// Starts fully opaque at 255.
			/// </summary>
			public int alpha = 255;
			public float angle;
			/// <summary>
			/// Each object gets its own ten int and ten float scratch slots.
			/// </summary>
			public int[] args = new int[10];
			public float[] argsf = new float[10];
			public DataPack data;
			public object obj;
			/// <summary>
			/// Setting this only marks the object; it stays in the list until
			/// MyObjectManager.CheckAndKill removes it.
			/// </summary>
			public bool kill;
			/// <summary>
			/// False until the first Update finishes, so the first call moves the object but never
			/// advances its frame.
			/// </summary>
			bool updated;

			/// <summary>
			/// A killed object returns at once, so it neither moves nor counts. Otherwise the steps
			/// are: move by velocity, refresh depth, step the animation, handle the one-shot type
			/// -99, then increment count.
			/// </summary>
			public void Update()
			{
				if (kill) {
					return;
				}
				x += vx;
				y += vy;
				h += vh;

				// Layer is weighted by 200000, so it outweighs y while y*200+depthOffset stays
				// below 200000. Example: layer 1, y 10.5, depthOffset 3 gives 200000 + (int)(2100
				// + 3) = 202103. The int cast truncates toward zero, so y 10.004 adds 2000, not
				// 2000.8.
				depth = layer * 1000L * 200 + (int)(y * 200 + depthOffset);
				
				if (updated) {
					// The default wait of -1 fails wait >= 0, so such objects never animate. With
					// wait 2, frame advances when count is 3, 6, 9 and so on, because count 0
					// falls on the skipped first call.
					if (seb != null && count >= 0 && wait >= 0 && (count % (wait + 1)) == 0) {
						frame++;
						// Once frame reaches seb's GetMaxFrame the object kills itself. count
						// still increments in this same call, and the next call exits early.
						if (frame >= seb.GetMaxFrame()) {
							kill = true;
						}
					}
				}

				// Type -99 passes id to AppData's PlaySe and then kills itself. count starts at 0,
				// so this fires on the first Update unless count was set negative, which delays it
				// until count climbs back to zero.
				if (type == -99 && count >= 0) {
					main.AppData app = main.AppData.GetInstance();
					app.PlaySe(id);
					kill = true;
				}

				count++;
				updated = true;
			}

		}

		//--------------------------------------------------------------------------------------------------
		 
		public class MyObjectManager
		{
			/// <summary>
			/// Public, so callers can add or reorder objects directly without going through Add.
			/// </summary>
			public List<MyObject> list_ = new List<MyObject>();

			/// <summary>
			/// Bubble sort into ascending depth. Each inner pass carries the smallest remaining
			/// depth down to index i. The swap happens only on strictly greater depth, so objects
			/// with equal depth keep their current relative order. Cost is quadratic in list size.
			/// </summary>
			public void ZSort()
			{
				
				for (int i = 0; i < list_.Count - 1; i++) {
					for (int j = list_.Count - 1; j > i; j--) {
						if (list_[j - 1].depth > list_[j].depth) {
							MyObject temp = list_[j];
							list_[j] = list_[j - 1];
							list_[j - 1] = temp;
						}
					}
				}
			}

			public void CheckAndKill()
			{
				// Walks backward so that RemoveAt shifts only entries that were already checked,
				// and no flagged object is skipped.
				for (int i = list_.Count - 1; i >= 0; i--) {
					if (list_[i].kill) {
						list_.RemoveAt(i);
					}
				}
			}

			/// <summary>
			/// Returns the first match in current list order, which ZSort can change, or null if
			/// there is none.
			/// </summary>
			public MyObject Search(int type)
			{
				for (int i = 0; i < list_.Count; i++) {
					if (list_[i].type == type) {
						return list_[i];
					}
				}
				return null;
			}

			public MyObject Search(int type, int id)
			{
				for (int i = 0; i < list_.Count; i++) {
					if (list_[i].type == type && list_[i].id == id) {
						return list_[i];
					}
				}
				return null;
			}

			/// <summary>
			/// Always returns a new array, which is empty when nothing matches. Later changes to
			/// the list do not touch an array already returned.
			/// </summary>
			public MyObject[] SearchAll(int type)
			{
				List<MyObject> al = new List<MyObject>();
				for (int i = 0; i < list_.Count; i++) {
					if (list_[i].type == type) {
						al.Add(list_[i]);
					}
				}
				return al.ToArray();
			}

			public MyObject[] SearchAll(int type, int id)
			{
				List<MyObject> al = new List<MyObject>();
				for (int i = 0; i < list_.Count; i++) {
					if (list_[i].type == type && list_[i].id == id) {
						al.Add(list_[i]);
					}
				}
				return al.ToArray();
			}

			/// <summary>
			/// There is no duplicate check, so adding the same object twice puts it in the list
			/// twice. Returns its argument.
			/// </summary>
			public MyObject Add(MyObject obj)
			{
				list_.Add(obj);
				return obj;
			}

			/// <summary>
			/// Depth is computed with the same formula Update uses, so a new object sorts correctly
			/// before its first Update. Velocities, count and state start at zero. Leaving wait at
			/// -1 disables frame stepping.
			/// </summary>
			public MyObject Add(int type, int id, float x, float y, float h = 0, int layer = 0, int depthOffset = 0, Seb seb = null, int frame = 0, int wait = -1)
			{
				MyObject mo = new MyObject();
				mo.type = type;
				mo.id = id;
				mo.x = x;
				mo.y = y;
				mo.h = h;
				mo.layer = layer;
				mo.depthOffset = depthOffset;
				mo.depth = layer * 1000L * 200 + (int)(y * 200 + depthOffset);
				mo.seb = seb;
				mo.frame = frame;
				mo.wait = wait;
				return Add(mo);
				
			}

			/// <summary>
			/// Removes only the first occurrence, and does nothing if the object is absent.
			/// </summary>
			public void Remove(MyObject obj)
			{
				list_.Remove(obj);
			}

			public void Clear()
			{
				list_.Clear();
			}
		}

		//--------------------------------------------------------------------------------------------------

		private class ArenaRankingRecord
		{
			/// <summary>
			/// A plain holder with no behaviour; every field is public and set by the caller.
			/// </summary>
			public int rank_;
			public int friendId_;
			public string teamName_;
			public int teamRank_;
			public int score_;
			public data.Character leader_;
		}

		//--------------------------------------------------------------------------------------------------

		private class UserException : System.Exception {
			/// <summary>
			/// Carries only a message string and passes it to System.Exception.
			/// </summary>
			public UserException(string msg) : base(msg) {
			}
		}

		//--------------------------------------------------------------------------------------------------

		 
		static readonly int[][] configData_ = { 

			//EnemySizeInfo
			new int[] {0,  0, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {7,  3,  3,  1,  0,  0},
			new int[] {0,  3,  3,  1,  0,  0},
			new int[] {11,  3,  3,  1,  0,  0},
			new int[] {0,  3,  0,  1,  0,  0},
			new int[] {0,  3,  3,  1,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  0},
			new int[] {42,  3, 0x11,  0,  0,  1},
			new int[] {34,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  1,  1},
			new int[] {0,  3, 0x11,  0,  1,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 11,  0,  0,  1},
			new int[] {19,  3, 0x11,  0,  0,  1},
			new int[] {19,  3, 0x11,  0,  0,  1},
			new int[] {52,  3, 13,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {21,  3, 0x11,  0,  1,  0},
			new int[] {21,  3, 0x11,  0,  0,  0},
			new int[] {19,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {	0,	0,	 0,	0,	0,	0},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {19,  3, 0x11,  0,  0,  1},
			new int[] {19,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {15,  3, 0x11,  0,  0,  1},
			new int[] {16,  3,  0,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 23,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3,  0,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {31,  3, 0x11,  0,  0,  1},
			new int[] {32,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {	0,	0,	 0,	0,	0,	1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 11,  0,  1,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3,  0,  0,  0,  1},
			new int[] {0,  3,  0,  0,  0,  1},
			new int[] {0,  3,  0,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {19,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {32,  3,  0,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 17,  0,  0,  0},
			new int[] {34, 20, 0x11,  0,  0,  1},
			new int[] {0, 35, 17,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  0},
			new int[] {0,  3,0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 12,  0,  0,  1},
			new int[] {0,  3,  0,  0,  0,  0},
			new int[] {21,  3, 0x11,  0,  1,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {21,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {47,  3,  -6,  0,  0,  1},
			new int[] {38,  3,  0,  0,  0,  1},
			new int[] {0,  3,  0,  0,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {41,  3, 11,  0,  1,  1},
			new int[] {3,  3, 13,  1,  0,  0},
			new int[] {3,  3, 13,  1,  0,  0},
			new int[] {3,  3, 13,  1,  0,  0},
			new int[] {21,  3, 0x11,  0,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 13,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3,  3,  1,  0,  1},
			new int[] {0,  3, 11,  0,  0,  1},
			new int[] {19,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 12,  0,  0,  1},
			new int[] {49,  3,  0,  0,  0,  1},
			new int[] {0,  3,  0,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {	0,	0,	 0,	0,	0,	0},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {47,  3, 0x11,  0,  0,  1},
			new int[] {42,	2, 11,	0,	0,	1},
			new int[] {3,  3, 13,	1,	0,	0},
			new int[] {0,  3, 0x11,  0,  0,  0},
			new int[] {0,  3, 10,  0,  0,  0},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  0, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {	0,	3, 0x11,	0,	0,	1},
			new int[] {	0,	3, 0x11,	0,	0,	1},
			new int[] {	0,	3, 0x11,	0,	0,	1},
			new int[] {41,	3, 0x11,	0,	0,	1},
			new int[] {21, 22, 0x11,  0,  0,  1, 14},
			new int[] {21, 22, 0x11,  0,  0,  1, 14},
			new int[] {0,  3, 0x11,  0,  0,  1},
			//敵パーツデータサイズ追加
			new int[] {0,  3, 0x11,  0,  1,  1},
			new int[] {0,  3, 11,  0,  1,  1},
			new int[] {0,  3, 0x11,  0,  1,  1},
			new int[] {0,  3, 0x11,  0,  1,  1},
			new int[] {0,  0, 0x11,  0,  1,  1},
			new int[] {0,  0, 0x11,  0,  1,  1},
			new int[] {54,  3, 0x11,  0,  1,  1},
			new int[] {57,  3, 12,  0,  1,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {54,  3, 0x11,  0,  1,  1},
			new int[] {0,  3, 0x11,  0,  0,  1},
			new int[] {0,  3, 0x11,  0,  1,  1},
			new int[] {0,  3, 0x11,  0,  1,  1},
			new int[] {0,  3,  0,  0,  1,  1},
			new int[] {0,  3, 0x11,  0,  1,  1},
			new int[] {0,  3, 0x11,  0,  0,  1}
		};

		/// <summary>
		/// Index comments mark each entry; there are 48 entries, 0 to 47.
		/// </summary>
		public static readonly string[] MENU_STR = { 
			"ｼｽﾃﾑ",	//0
			"セーブ",	//1
			"設定変更",	//2
			"遊び方",	//3
			"Netﾗﾝｷﾝｸﾞ",	//4
			"ｹﾞｰﾑ終了",	//5
			"続きから",	//6
			"最初から",	//7
			"削除する",	//8
			"ﾀｲﾄﾙへ",	//9
			
			"ﾊﾟｲﾛｯﾄ",	//10
			"探検",	//11
			"人材募集",	//12
			"契約解除",	//13
			"飛行機",	//14
			"ﾊﾟｰﾂ改良",	//15
			"行動",	//16
			"情報",	//17
			"フレンド",	//18
			"ﾁｰﾑ情報",	//19
			
			"持ち物",	//20
			"機体一覧",	//21
			"ｱｲﾃﾑ解析",	//22
			"ﾃｸﾉﾛｼﾞｰ",	//23
			"機体図鑑",	//24
			"売却",	//25
			"改名",	//26
			"解雇する",	//27
			"ＡＰ",	//28
			"ＦＰ",	//29
			
			"速度",	//30
			"射撃",	//31
			"機動",	//32
			"防御",	//33
			"種別",	//34
			"ﾚﾍﾞﾙ",	//35
			"SP送信",	//36
			"特性図鑑",	//37
			"属性相性",	//38
			"ｱｲﾃﾑ使用",	//39
			
			"合成",	//40
			"機体強化",	//41
			"ﾊﾟｰﾂ強化",	//42
			"アルバム",	//43
			"転職する",	//44
			"格納庫",	//45
			"ﾒﾀﾞﾙGet",	//46
			"預かり所"	//47
		};
		/// <summary>
		/// All values lie within MENU_STR's index range 0 to 47. The four rows have different
		/// lengths.
		/// </summary>
		static readonly int[][] MENU_HIERARCHY = { 
			new int[]{40, 41, 42},
			new int[]{16, 39, 12, 15, 22, 23},
			new int[]{17, 19, 20, 24, 37, 43},
			new int[]{0, 1, 2, 3, 18, 36, 9}
		};
		 
		/// <summary>
		/// Six rows, each holding a pair of strings.
		/// </summary>
		static readonly string[][] LABOMENUTEXT = { 
			new string[] {"機体ｶｽﾀﾏｲｽﾞ", "機体へｶｽﾀﾑﾊﾟｰﾂを装着します"},
			new string[] {"ﾊﾟｰﾂ改良", "ｱｲﾃﾑを使ってﾊﾟｰﾂを改良します"},
			new string[] {"ｱｲﾃﾑ解析", "ｱｲﾃﾑを解析して何かを得ます"},
			new string[] {"テクノロジー", "ﾃｸﾉﾛｼﾞｰを進化させます"},
			new string[] {"弟子を選ぶ", "弟子の登録や交代をします"},
			new string[] {"削除する", "弟子の登録を削除します"}
		};
		 
		/// <summary>
		/// Start and end colours each hold three components in 0 to 255, aligned by position.
		/// </summary>
		public static readonly int[] LOGIN_BONUS_BG_START_COLOR = { 255, 169, 129 };
		public static readonly int[] LOGIN_BONUS_BG_END_COLOR = { 255, 185, 96 };

		//
		// 名前制
		//		
		public static readonly string[][] CREATEPC_DEFAULT_NAMES = {
			new string[] { "", "" },
			new string[] { "", "" }
		};

		//
		// キャンプ画面
		//
		 
		public static readonly string[] CAMPMENUTEXT = { 
			"品物を見る",
			"燃料補給",
			"決闘を挑む",
			"会話する",
			"出る"
		};

		//
		// 人材募集画面
		//
		 
		public static readonly string[][] MERCENARYREQUIRENAMES = { 
			new string[] {"人物像", "求める人物像を選んでください"},
			new string[] {"予算", "予算の量を選んでください"}
		};
		 
		/// <summary>
		/// Row lengths, 4 and 5, match the rows of MERCENARYREQUIRECOST by index.
		/// </summary>
		public static readonly string[][] MERCENARYREQUIRETABLES = { 
			new string[] {"指定なし", "戦闘員", "支援者", "特殊技能者"},
			new string[] {"非常に少ない", "少ない", "普通", "多い", "非常に多い"}
		};

		 
		public static readonly int[][] MERCENARYREQUIRECOST = { 
			new int[] {25, 100, 50, 75},
			new int[] {10, 25, 50, 75, 100}
		};

		 
		/// <summary>
		/// Five entries, the same count as the second row of MERCENARYREQUIRETABLES.
		/// </summary>
		public static readonly int[] MERCENARYREQUIRE_COST_RATIOS = { 5, 10, 15, 20, 25 };

		//
		// 店電話画面
		//
		 
		static readonly int[][] SHOPEVENTTABLE = { 
			new int[] {246, 248, 249, 250, 252, -1},
			new int[] {255, 257, 258, 259, 260, -1},
			new int[] {371, 373, 374, 375, 376, -1},
			new int[] {-1, -1, -1, -1, -1, -1},
			new int[] {266, 267, 268, 269, 271, 270},
			new int[] {-1, 308, -1, 293, -1, -1},
			new int[] {309, 310, 311, -1, -1, -1},
			new int[] {537, 538, 539, -1, -1, -1},
			new int[] {507, 508, 509, 510, 511, -1}
		};

		//
		// 探検画面
		//
		 
		public static readonly string[] ADVRESULTTEXT = { "ｸﾘｱ時間", "知名度","探索率","ｸﾘｱ報酬" };

		/// <summary>
		/// This array and CONFIG_VALUE_NAMES, CONFIG_VALUES, CONFIG_VALUE_REVERSE and
		/// CONFIG_VALUE_MAX are parallel, three entries each, aligned by index.
		/// </summary>
		internal static readonly string[] CONFIG_NAMES = { "BGM", "効果音", "振動" };
		 
		/// <summary>
		/// Row lengths are 6, 6 and 2.
		/// </summary>
		internal static readonly string[][] CONFIG_VALUE_NAMES = { 
			new string[] {"なし", "1", "2", "3", "4", "5"},
			new string[] {"なし", "1", "2", "3", "4", "5"},
			new string[] {"有効", "無効"}
		};
		/// <summary>
		/// Each value is a small integer shifted left by 16; 8 &lt;&lt; 16 is 524288.
		/// </summary>
		internal static readonly int[] CONFIG_VALUES = { 8 << 16, 9 << 16, 18 << 16 };
		/// <summary>
		/// Only the third setting is marked true.
		/// </summary>
		internal static readonly bool[] CONFIG_VALUE_REVERSE = { false, false, true };
		/// <summary>
		/// Each maximum equals the number of names in the matching CONFIG_VALUE_NAMES row.
		/// </summary>
		internal static readonly int[] CONFIG_VALUE_MAX = { 6, 6, 2 };
		 
		/// <summary>
		/// Starts empty. Because it is static, one buffer is shared by every SubForm instance.
		/// </summary>
		static int[] getSelectList_result = new int[0];
		 
		/// <summary>
		/// Built through JTool.MakeArray with dimensions {2, 2}.
		/// </summary>
		static int[][] drawPartsInfo_pos = java.util.JTool.MakeArray<int[][]>(new int[]{2, 2});
		 
		/// <summary>
		/// Like the other static result arrays here, this is one shared buffer, so any reference a
		/// caller keeps sees the next call's overwrite.
		/// </summary>
		static int[] drawFloorView_reult = new int[2];
		 
		static int[] drawFieldBarImage_result = new int[2];
		/// <summary>
		/// Static but not readonly, so any code in SubForm can change these menu heights at run
		/// time.
		/// </summary>
		static int MENUHEIGHT_L = 26;
		static int MENUHEIGHT_M = 24;
		 
		/// <summary>
		/// Four slots, as FillCaption4_result also has.
		/// </summary>
		static int[] FillCaption_result = new int[4];
		 
		static int[] FillCaption4_result = new int[4];
		 
		static int[] DrawButton_Result = { 0, 0, 0, 0 };	//x,y,w,h
	}
}
