/*
 * Represents one object placed in a room scene: characters, guests, shop counters, fruit, scenery
 * vehicles and the like, with the kind chosen by type_. Init sets position, sprite and flags.
 * After that, the scene calls Update once per tick to advance animation counters and run the
 * object's queue of int-array script commands, and calls Render to push sprites, bubbles and props
 * into the game object layers at computed depths. Touch input goes through CheckHit, which scores
 * a tap, and then Talk, which opens the matching sub-form or event. Every instance shares the
 * static AppData in apdat_, and several methods return static scratch arrays that are shared
 * across instances and overwritten on each call.
 */
namespace game.room {
	
	using data;
	
	using form;
	
	using game;
	
	using java.lang;
	
	using java.util;
	
	using kairo.common.cfg;
	
	using bririlin.unity.graph;
	
	using bririlin.unity.m3d4.util3d;
	
	using bririlin.unity.ui;
	
	using bririlin.unity.util;
	
	using main;
	
	using surface;
	
	public class RoomObject {
		/// <summary>
		/// Shared by every instance and filled by the first constructor call. The static helpers
		/// (Talk(int), TalkGuest, TalkRecruit, GetGuestFukidashi, GetTakeoffPosition) read it too,
		/// so at least one RoomObject must exist before they run.
		/// </summary>
		public static AppData apdat_;
		public GameForm form_;
		/// <summary>
		/// TYPE_ values pick the branches in Update, Render, GetSeb, GetFukidashiInfo, CheckHit and
		/// Talk. They also index TYPEPARAMS, so every type needs a row there.
		/// </summary>
		public const int TYPE_CHARA = 0;
		public const int TYPE_PLANE = 1;
		public const int TYPE_IMAGE = 2;
		public const int TYPE_MASTER = 3;
		public const int TYPE_SHOP = 4;
		public const int TYPE_QUEST = 5;
		public const int TYPE_MECHANIC = 6;
		public const int TYPE_CHIMPAN = 7;
		public const int TYPE_GUEST = 8;
		public const int TYPE_STORE = 9;
		public const int TYPE_SWEEP = 10;
		public const int TYPE_GOLD_FRUIT = 11;
		public const int TYPE_POINT_FRUIT = 12;
		public const int TYPE_GUILD = 13;
		public const int TYPE_FREE_MERCENARY = 14;
		public const int TYPE_PASSERS = 15;
		public const int TYPE_RESIDENT = 16;
		public const int TYPE_VIEWOBJECT = 17;
		public const int TYPE_MINSTREL = 18;
		public const int TYPE_FLOOR = 19;
		public const int TYPE_FOUNTAIN = 20;
		public const int TYPE_WAIRO = 21;
		public const int TYPE_WAIROPHONE = 22;
		public const int TYPE_POST = 23;
		public const int TYPE_CAMPAIGN = 24;
		public const int TYPE_TRUNK = 25;
		public const int TYPE_TRIAL = 26;
		
		public const int TPARA_TMARGIN = 0;
		public const int TPARA_FUKIDASHI = 1;
		/// <summary>
		/// One row per TYPE_ value 0 to 26, in order: [TPARA_TMARGIN touch margin read by CheckHit,
		/// TPARA_FUKIDASHI offset added by GetFukiHeight]. The two fruit rows (11, 12) get a
		/// 10-unit tolerant touch outline and a bubble raised by 5, while rows with margin 0
		/// hit-test against the exact rect.
		/// </summary>
		public static readonly int[][] TYPEPARAMS = new int[][]{new int[]{1, -1}, new int[2], new int[]{0, -1}, new int[]{1, -1}, new int[]{1, -1}, new int[2], new int[]{1, -1}, new int[]{1, -1}, new int[]{1, -1}, new int[2], new int[2], new int[]{10, 5}, new int[]{10, 5}, new int[]{1, -1}, new int[]{1, -1}, new int[]{1, -1}, new int[]{1, -1}, new int[]{0, -1}, new int[]{1, -1}, new int[2], new int[]{0, -1}, new int[]{1, -1}, new int[]{1, -1}, new int[]{1, -1}, new int[]{1, -1}, new int[]{1, -1}, new int[]{1, -1}};
		
		/// <summary>
		/// These ids are the integer carried in data_ for TYPE_VIEWOBJECT. IsViewHeli covers 1 to 3
		/// and IsViewPlane covers 4 to 6, and Render picks the sprite frame pair by subtracting the
		/// first id of the group.
		/// </summary>
		public const int VIEWOBJ_BOAT = 0;
		public const int VIEWOBJ_HELI1 = 1;
		public const int VIEWOBJ_HELI2 = 2;
		public const int VIEWOBJ_HELI3 = 3;
		public const int VIEWOBJ_PLANE1 = 4;
		public const int VIEWOBJ_PLANE2 = 5;
		public const int VIEWOBJ_PLANE3 = 6;
		public const int VIEWOBJ_WHALE = 7;
		public const int VIEWOBJ_YACHT = 8;
		
		public int scene_;
		public int type_;
		public DataPack data_;
		public int seb_;
		public int frame_;
		/// <summary>
		/// Tick counter incremented by Update that drives every time-based animation. The drink and
		/// sit actions reset it to 0 when they finish.
		/// </summary>
		public int count_;
		/// <summary>
		/// Floats so that Move and the takeoff and landing scripts can advance by fractions of a
		/// unit. Drawing and hit tests read them through GetX/GetY/GetH, which truncate.
		/// </summary>
		public float x_;
		public float y_;
		public float h_;
		public int[] var_;
		/// <summary>
		/// Row index 0 to 3 into DRINK_OFFSET and PRESENT_OFFSET. Move sets 1 when heading right
		/// and 3 when heading left, and the cup sprite uses the +1 variant for 0 and 1.
		/// </summary>
		public int dir_;
		/// <summary>
		/// Set to 4 by Talk and counted down by Update. While it is positive, CheckHit ignores this
		/// object unless its caller passes ignoreTalkWait.
		/// </summary>
		public int talkWait_;
		/// <summary>
		/// -1 means not seated. A seat shrinks the bound rect and lowers the bubble, and it is
		/// required for the random drink and sit actions.
		/// </summary>
		public int sitTableIndex_;
		public int sitChairIndex_;
		public bool present_;
		/// <summary>
		/// Bits combined into flag_. Render's Check(10) tests FLAG_TOUCH_ONLY and FLAG_INVISIBLE
		/// together, since 10 = 8 | 2.
		/// </summary>
		public const int FLAG_TALK = 1;
		public const int FLAG_TOUCH_ONLY = 2;
		public const int FLAG_EMPHASIS = 4;
		public const int FLAG_INVISIBLE = 8;
		
		public int flag_;
		public const int STATE_NORMAL = 0;
		public const int STATE_REMOVE = 1;
		
		/// <summary>
		/// Parallax percentage. Render divides camera Y by it and adds (100 - scroll_) * 2000 to
		/// depth, so it must stay nonzero.
		/// </summary>
		public int scroll_ = 100;
		public int state_;
		/// <summary>
		/// Cache keys for boundRect_: GetBoundRect recomputes the rect whenever seb_ or frame_ no
		/// longer match these.
		/// </summary>
		private int boundSeb_ = -1;
		private int boundFrame_ = -1;
		public int[] boundRect_ = new int[4];
		/// <summary>
		/// When not -1, it replaces seb_ each tick that the idle animation runs, which gives a
		/// separate standby pose.
		/// </summary>
		public int baseSeb_ = -1;
		public const int FUKITYPE_NONE = -1;
		public const int FUKITYPE_TALK = 0;
		
		/// <summary>
		/// -1 means no timed bubble. SetFukidashi starts one, Update clears it after 40 more ticks,
		/// and GetFukidashiInfo shows fukiId_ while it lasts.
		/// </summary>
		public int fukiType_ = -1;
		public int fukiId_;
		public int fukiFrame_;
		/// <summary>
		/// Queue of object[]{int[] command, object arg}. Element 0 is the running command,
		/// command[0] is an SCR_ opcode, and the later slots hold parameters or counters that
		/// Script changes in place.
		/// </summary>
		public Vector script_ = new Vector();
		
		/// <summary>
		/// Opcodes stored in command[0]. The AddCommand* helpers write the literal numbers, so the
		/// two must stay in step.
		/// </summary>
		public const int SCR_WAIT = 0;
		public const int SCR_TALK = 1;
		public const int SCR_EVENT = 2;
		public const int SCR_STATE = 3;
		public const int SCR_REMOVE = 4;
		public const int SCR_FUKIDASHI = 5;
		public const int SCR_FLAG_ON = 6;
		public const int SCR_FLAG_OFF = 7;
		public const int SCR_MOVE = 8;
		public const int SCR_TAKEOFF = 9;
		public const int SCR_LANDING = 10;
		public const int SCR_ROTATE = 11;
		public const int SCR_DRINK = 12;
		public const int SCR_SIT_ACT = 13;
		public const int SCR_IDLE = 14;
		public const int SCR_IDLE_SYNC = 15;
		
		/// <summary>
		/// -1 outside Script. While Script runs it is the position where AddCommand inserts, so
		/// commands added by an event fired from the head land right behind it in call order.
		/// </summary>
		private int insertScriptIndex_ = -1;
		/// <summary>
		/// Same value as the literal 15 cap used in the helicopter takeoff branch of Script.
		/// </summary>
		public const int HELI_ALTITUDE = 15;
		public const int PLANE_ALTITUDE = 15;
		public const int CHAIR_HEIGHT = 5;
		public RoomObject() {
			// Lazy load of the shared AppData. Later instances reuse it, and form_ copies its
			// current game form.
			if(null == apdat_) {
				apdat_ = AppData.GetInstance();
			}
			{
				form_ = apdat_.frmGame_;
				insertScriptIndex_ = -1;
			}
		}
		
		/// <summary>
		/// Must run before Update or Render, because it sets data_ and scroll_ and resets seating
		/// to -1. The seat indices are cleared before UpdateBoundRect so the standing rect is used.
		/// </summary>
		public void Init(int scene, int type, DataPack data, int x, int y, int h, int seb, int frame, int flag, int[] var) {
			scene_ = scene;
			type_ = type;
			data_ = data;
			x_ = x;
			y_ = y;
			h_ = h;
			seb_ = seb;
			frame_ = frame;
			flag_ = flag;
			var_ = var;
			scroll_ = 100;
			sitTableIndex_ = -1;
			sitChairIndex_ = -1;
			// Data type 3 is character data, the same test GetChara uses.
			if(null != data && 3 == data.type_) {
				Character chara = data.GetChara();
				// isRoomAppearance_ is set right after, so only the first placement of a character
				// can add EMPHASIS this way.
				if(false == chara.isRoomAppearance_ && chara.Check(8)) /* Is admin ? */  {
					FlagOn(4); // Place EMPHASIS
				}
				chara.isRoomAppearance_ = true;
			}
			// An object already in the AppData emphasis list keeps the EMPHASIS bit.
			if(-1 != apdat_.SearchRoomObjectEmphasis(this)) {
				FlagOn(4);
			}
			// Update boundRect_
			UpdateBoundRect();
		}
		
		public void Update() {
			// Updates the fukidashi
			if(-1 != fukiType_) {
				// Pre-increment: the bubble is shown for the 40 ticks after SetFukidashi, and on
				// the next tick fukiFrame_ reaches 41 and it clears.
				if(++fukiFrame_ > 40) {
					fukiType_ = -1;
				}
			}
			if(11 == type_ || 12 == type_) // TYPE_GOLD_FRUIT or TYPE_POINT_FRUIT 
			{
				 // Remove from room if template data has changed
				HangarFloor floor = data_.GetFloor();
				// Gold fruit needs floor modelId_ 6 and point fruit needs 7. A missing floor or
				// any other model flags STATE_REMOVE, and the return skips the script for this
				// tick.
				if(null == floor || 11 == type_ && 6 != floor.modelId_ || 12 == type_ && 7 != floor.modelId_) {
					ChangeState(1);
					return;
				}
			}
			count_++;
			// Sets the wait count if the button action is to be swallowed
			if(0 < talkWait_) {
				talkWait_--;
			}
			if(type_ == TYPE_VIEWOBJECT) // TYPE_VIEWOBJECT 
			{
				 // Swing boat
				int viewObjId = data_.GetInteger().IntValue();
				// The yacht adds Util.Random(2) to count_, so its sway advances at an uneven rate.
				if(viewObjId == 8) {
					count_ += Util.Random(2);
				}
			}
			if(type_ == TYPE_FOUNTAIN) // TYPE_FOUNTAIN 
			{
				 // Bubble
				frame_ = count_ / 4 % 4;
			}
			if(null != data_ && 3 == data_.type_ && type_ != TYPE_WAIRO && type_ != TYPE_WAIROPHONE) // TYPE_WAIROPHONE 
			 {
				// This animation only works if there are no scripts Or is idle (standby)
				Character chara = data_.GetChara();
				int firstScript = GetFirstScriptId();
				// Only IDLE and IDLE_SYNC let the idle animation run. DRINK, SIT_ACT and MOVE set
				// seb_ and frame_ themselves.
				if(0 == script_.Size() || 14 == firstScript || 15 == firstScript) // SCR_IDLE or SCR_IDLE_SYNC 
				 {
					// If there is a separate standby pose setting
					if(-1 != baseSeb_) {
						seb_ = baseSeb_;
					}
					// talk_ == -1 selects the master body tables and any other value the resident
					// ones. GetSeb and Render split the same way.
					if(chara.talk_ == -1) {
						// Master
						frame_ = apdat_.GetBodyFrame(seb_, count_);
					} else {
						// resident
						frame_ = apdat_.GetResidentBodyFrame(seb_, count_);
					}
				}
				if(0 == script_.Size()) {
					// Drink
					if(chara.talk_ == -1 && -1 != sitTableIndex_ && -1 != chara.drink_ && Util.Random(100) == 0) {
						AddCommandIdle(20);
						// No idle animation
						AddCommandIdleSync();
						AddCommandDrink();
						AddCommandIdle(60);
					}
					// Sitting on a chair and taking pictures Or reading
					if(chara.talk_ != -1 && -1 != sitTableIndex_ && Util.Random(100) == 0) {
						// Builds the eligible motion indices: 1 needs motions_[1] and a drink, and
						// 2 needs motions_[2]. An index is then drawn with Util.Random over the
						// list size.
						Vector commands = new Vector();
						if(chara.motions_[1] != 0 && -1 != chara.drink_) {
							commands.AddElement(new JInteger(1));
						}
						// Photo
						if(chara.motions_[2] != 0) {
							commands.AddElement(new JInteger(2));
						}
						// Reading
						if(commands.Size() > 0) {
							int com = ((JInteger)commands.ElementAt(Util.Random(commands.Size()))).IntValue();
							if(com == 1) {
								// Drink
								AddCommandIdle(20);
								// No idle animation
								AddCommandIdleSync();
								AddCommandDrink();
								AddCommandIdle(60);
							} else if(com == 2) {
								AddCommandIdle(20);
								// No idle animation
								AddCommandIdleSync();
								// motions_[2] becomes command[2] of SIT_ACT, which picks the frame
								// pair there.
								AddCommandSitAction(chara.motions_[com]);
								AddCommandIdle(60);
							}
						}
					}
				}
			}
			// Executes the script
			if(script_.Size() > 0) {
				// Script returns false only for SCR_REMOVE, which marks the object STATE_REMOVE.
				bool result = Script();
				if(false == result) {
					ChangeState(1);
					return;
				}
			}
		}
		
		/// <summary>
		/// viewX/viewY are the view origin. Camera X is subtracted as-is, while camera Y is scaled
		/// by the object's parallax.
		/// </summary>
		public void Render(int viewX, int viewY, int camX, int camY, int[] frontClips, int[][] backClips) {
			int x = viewX - camX;
			// Example: camY 30 moves the object 30 at scroll_ 100 and 60 at scroll_ 50.
			int y = viewY - camY * 100 / scroll_;

			// Makes it invisible if there is an explicit flag
			if(false == Check(10)) {
				Seb seb = GetSeb();
				// The coordinates of the boundingRect are unknown, so calculate it on your own
				int rx = GetX() + x;
				// Subtracting height lifts airborne or raised objects upward on screen.
				int ry = GetY() - GetH() + y;
				// XY coordinate specification takes the scroll amount into consideration, so Search the image, and Depth by actual screen depth
				int depth = (100 - scroll_) * 10 * 200 + GetY() * 200 + GetH();
				// The object-type argument for the draw calls. It starts at TYPE_POST's value and
				// is overwritten for characters, images, fountains, sweep and fruit.
				int type = TYPE_POST;
				int drinkId = -1;
				if(type_ == TYPE_GUEST) // TYPE_GUEST 
				 {
					// Guest
					Character chara = data_.GetChara();
					if(chara.id_ == 11) {
						// Super travel guy
						apdat_.InsertGameObject(0, 3, -1, depth - 400, 44, 0, rx - 8, ry - 2);
					} else if(chara.id_ == 14) {
						// Magazine seller gentleman
						apdat_.InsertGameObject(0, TYPE_POST, -1, depth - 2000, 7, 0, rx - 9, ry - 6);
						// Combine
						int[] paintsHad = Util.GetIntArray((string)apdat_.save_.strs[1]);
						for(int n = 0; n < paintsHad.Length; n++) {
							// Backwards
							int i = paintsHad[paintsHad.Length - 1 - n];
							int addx = -4 * n - 10;
							int addy = -6;
							int zx = n % 2 * 9;
							apdat_.InsertGameObject(0, 3, -1, depth + addy * 200 + zx * 10, 72, i, rx - 7 + addx, ry - 14 + addy - zx);
						}
					} else if(chara.id_ == 10) {
						// Chimpanzee
						apdat_.InsertGameObject(0, TYPE_POST, -1, depth - 1000, 31, count_ / 25 % 2, rx - 1, ry - 5);
					} else if(chara.id_ == 4) {
						// Bento seller
						apdat_.InsertGameObject(0, TYPE_POST, -1, depth - 800, 33, count_ / 10 % 2, rx, ry - 4);
						seb = null; // Originally performed by SEB
					} else if(chara.id_ == 15) {
						// Free Lancers guild
						apdat_.InsertGameObject(0, TYPE_POST, -1, depth, 32, count_ / 10 % 2, rx, ry);
						seb = null; // Originally performed by SEB
					} else if(chara.id_ == 19) {
						// Airfield contract official
						apdat_.InsertGameObject(0, TYPE_POST, -1, depth, 34, count_ / 10 % 2, rx, ry);
						seb = null; // Originally performed by SEB
					}
				}
				if(type_ == TYPE_WAIRO) // TYPE_WAIRO 
				{
					apdat_.InsertGameObject(0, TYPE_POST, -1, depth, 39, count_ / 10 % 2, rx, ry);
					seb = null; // Originally performed by SEB
				}
				if(type_ == TYPE_WAIROPHONE) // TYPE_WAIROPHONE 
				 {
					apdat_.InsertGameObject(0, TYPE_POST, -1, depth, 41, count_ / 10 % 2, rx, ry);
					seb = null; // Originally performed by SEB
				}
				if(null != data_ && 3 == data_.type_) {
					// Master
					Character chara = data_.GetChara();
					if(chara.talk_ != -1) {
						// Resident
						type = 5; // MASTER_TALK
						// drinkId carries the character id, which is passed to Render as the
						// object id.
						drinkId = chara.id_;
					} else {
						// Master
						type = 2; // MASTER
						drinkId = chara.id_;
					}
				} else if(type_ == 2) {
					// TYPE_IMAGE
					type = data_.GetInteger().IntValue();
				} else if(type_ == TYPE_FOUNTAIN) // TYPE_FOUNTAIN 
				 {
					type = data_.GetInteger().IntValue();
				} else if(type_ == 1) {
					// TYPE_PLANE
					// It's depicted with airplane model
					seb = null;
				} else if(type_ == 5) {
					// TYPE_QUEST
					// Have a quest?
					if(apdat_.Check(16)) {
						bool newFlag = false;
						int qu = 0;
						// newFlag is set by any state-0 quest marked new. qu counts the state-0
						// quests whose data passes Check(8).
						for(int i = 0; i < apdat_.questList_.Size(); i++) {
							Quest quest = (Quest)apdat_.questList_.ElementAt(i);
							if(null == quest) {
								continue;
							}
							if(0 == quest.state_ && true == quest.new_) {
								newFlag = true;
							}
							if(0 == quest.state_ && true == quest.data_.Check(8)) // Announcement? 
							 {
								qu++;
							}
						}
						// Renders the paper
						for(int i = 0; i < QUEST_PAPER.Length && i < apdat_.questList_.Size(); i++) {
							int[] q = QUEST_PAPER[i];
							// Make a gray scale paper if it has already challenged
							int crr = 0;
							if(qu > 0) {
								crr = 1; // gray scale
								qu--;
							}
							apdat_.InsertGameObject(0, TYPE_POST, -1, depth + 50, 6, crr, rx + q[0] - 15, ry + q[1] + 5);
						}
						// There are new quests
						if(newFlag) {
							// The marker bobs by one unit every 10 ticks.
							apdat_.InsertGameObject(0, 4, -1, depth + 100, 15, 0, rx + 2, ry - 9 + 27 - count_ / 10 % 2);
						}
					}
					seb = null;
				} else if(type_ == 10) {
					// TYPE_SWEEP
					type = TYPE_TRUNK;
				} else if(type_ == 11 || type_ == 12) {
					// TYPE_GOLD_FRUIT or TYPE_POINT_FRUIT
					type = TYPE_TRUNK;
				} else if(type_ == TYPE_VIEWOBJECT) // TYPE_VIEWOBJECT 
				 {
					// Display the surroundings
					int viewObjId = data_.GetInteger().IntValue();
					type = TYPE_POST;
					int setIndex = -1;
					int frame = 0;
					if(viewObjId == 0) {
						// boat
						setIndex = 12;
					} else if(IsViewHeli(viewObjId)) {
						// helicopter
						setIndex = 14;
						// Rotors alternate every 2 ticks, and the frame stays 1 while grounded.
						// (id - 1) * 2 then selects the pair, so HELI2 in the air uses 2 or 3.
						frame = count_ / 2 % 2;
						if(GetH() == 0) {
							frame = 1;
						}
						frame += (viewObjId - 1) * 2;
					} else if(IsViewPlane(viewObjId)) {
						// Airplane
						setIndex = 16;
						// Frame 1 when heading right above height 4, or in any other direction
						// while 0 < h_ < 10. The pair offset is (id - 4) * 2.
						if(dir_ == 1) {
							if(4 < GetH()) {
								frame = 1;
							}
						} else {
						// When it is low
						if(0f < h_ && h_ < 10) {
								// Change to pattern where airplane is large
								frame = 1;
							}
						}
						frame += (viewObjId - 4) * 2;
					} else if(viewObjId == 7) {
						// Whale
						setIndex = 18;
						// 130-tick cycle: ticks 0 to 119 alternate frames 0 and 1 every 20 ticks,
						// and ticks 120 to 129 show frame 2.
						int opn = count_ % 130;
						if(opn < 120) {
							frame = opn / 20 % 2;
						} else {
							// On the surface
							frame = 2;
						}
					} else if(viewObjId == 8) {
						// Yacht
						setIndex = 20;
						// Sways x by up to 3 units, using count_ / 5 % 360 as the angle given to
						// FastMath.Sin.
						rx += AppData.RoundFloat(FastMath.Sin((float)(count_ / 5 % 360)) * 3.0f);
						frame = count_ / 20 % 2;
					}
					// With Direction
					if(dir_ == 1) {
						if(-1 != setIndex) {
							setIndex++;
						}
					}
					// Display with SEB
					if(-1 != setIndex) {
						Render(type, drinkId, apdat_.resPub_.seb[setIndex], setIndex, frame, rx, ry, depth, 255, frontClips, backClips);
					}
					seb = null;
				}
				// Display with SEB
				if(null != seb) {
					// Generic path for anything whose seb was not cleared above. It uses the
					// object's own seb_ and frame_.
					Render(type, drinkId, seb, seb_, frame_, rx, ry, depth, 255, frontClips, backClips);
				}
			}
			// Bubbles are drawn only once the form's open wait is over and its state is nonzero.
			// With no bubble, TYPE_MASTER shows the recruit gauge instead, for example 30000 ms
			// elapsed of 60000 gives 50.
			if(0 == apdat_.frmGame_.openWait_ && 0 != apdat_.frmGame_.state_) {
				int[] fukiInfo = GetFukidashiInfo(false);
				if(null != fukiInfo) {
					apdat_.InsertGameObject(0, 0, 0, fukiInfo[4], 0, fukiInfo[0], fukiInfo[1] + x, fukiInfo[2] - fukiInfo[3] + y);
				} else if(3 == type_ && apdat_.recruitRun_) {
					long time = AppData.GetTimeMillis() - apdat_.recruitBegin_;
					apdat_.InsertGameObject(0, 32, 0, (GetY() + 5) * 200, 0, (int)(time * 100 / apdat_.recruitTimeMax_), GetX() + x, GetY() - 35 + y);
				}
			}
			// Display the cup if drinking(seating only)
			if(data_ != null && data_.type_ == 3) {
				Character chara = data_.GetChara();
				if(chara.drink_ != -1) {
					// Cup set = 22 + drink_ * 2, plus 1 for dir_ 0 or 1. drink_ 2 facing dir_ 1
					// gives set 27.
					int drink = 22 + chara.drink_ * 2;
					if(dir_ == 0 || dir_ == 1) {
						drink++;
					}
					// Each DRINK_OFFSET row per dir_ holds x, y, height and a row offset. The
					// offset times 200 places the cup 15 rows in front of the body.
					int xx = (int)DRINK_OFFSET[dir_][0];
					int yy = (int)DRINK_OFFSET[dir_][1];
					int hh = (int)DRINK_OFFSET[dir_][2];
					int rx = GetX() + xx + x;
					int ry = GetY() + yy - hh + y;
					int depth = (100 - scroll_) * 10 * 200 + (GetY() + yy) * 200 + hh + DRINK_OFFSET[dir_][3] * 200;
					int frame = 0;
					// Animation if you are talking(One frame forward only)
					// Master or Resident
					if((chara.talk_ == -1 && 5 == apdat_.GetBodySet(seb_) && 1 == frame_) || (chara.talk_ != -1 && 13 <= seb_ && seb_ <= 16 && 1 == frame_))
					 {
						frame = 1;
					}
					Render(TYPE_POST, -1, apdat_.resPub_.seb[drink], drink, frame, rx, ry, depth, 255, frontClips, backClips);
				}
				// Display if you have presents
				if(present_) {
					int xx = (int)PRESENT_OFFSET[dir_][0];
					int yy = (int)PRESENT_OFFSET[dir_][1];
					int hh = (int)PRESENT_OFFSET[dir_][2];
					int rx = GetX() + xx + x;
					int ry = GetY() + yy - hh + y;
					int depth = (100 - scroll_) * 10 * 200 + (GetY() + yy) * 200 + hh + PRESENT_OFFSET[dir_][3] * 200;
					Seb pSeb = apdat_.resPub_.seb[30];
					// The present loops through every frame of set 30, driven by count_.
					Render(TYPE_POST, -1, pSeb, 30, count_ % pSeb.GetMaxFrame(), rx, ry, depth, 255, frontClips, backClips);
				}
			}
		}
		
		/// <summary>
		/// Returns the shared static array [bubble id, x, y, height, depth], or null when there is
		/// no bubble. Any instance's next call overwrites it. The branches form a priority chain:
		/// touched or forced, pressed, timed talk bubble, emphasis, then a per-type status check.
		/// </summary>
		public int[] GetFukidashiInfo(bool force = false) {
			int[] result = getFukidashiInfo_result;
			if(Check(8)) /* Is it invisible */  {
				// Not displayed
				return null;
			}
			int[] rect = GetBoundRect();
			result[0] = -1;
			// Horizontally centred on the bound rect. Height comes from GetFukiHeight and depth is
			// GetY() + 1000.
			result[1] = GetX() + rect[0] + rect[2] / 2;
			result[2] = GetY();
			result[3] = GetFukiHeight();
			result[4] = GetY() + 1000;
			bool gv = GameView.GetInstance().IsTouch();
			// A touch within the bottom 24 pixels of the game height counts as no touch.
			if(gv && (GameView.GetInstance().GetGameHeight() - 24) < GameView.GetInstance().lastTouchY) {
				gv = false;
			}
			RoomObject emphasis = gv ? form_.GetTouchObject(false) : null;
			// The touched (or forced) object shows an action bubble. FUKIDASHI_DOT3 is the
			// default, the listed character ids and types replace it, and TYPE_FLOOR clears it.
			if(this == emphasis || force) {
				result[0] = AppData.FUKIDASHI_DOT3;
				Character c = GetChara();
				if(null != c) {
					if(c.id_ == 12) {
						result[0] = AppData.FUKIDASHI_PLANE_SHOP;
					}
					if(c.id_ == 13) {
						result[0] = AppData.FUKIDASHI_WEAPON_SHOP;
					}
					if(c.id_ == 25) {
						result[0] = AppData.FUKIDASHI_CUSTOM_SHOP;
					}
					if(c.id_ == 26) {
						result[0] = AppData.FUKIDASHI_TOOL_SHOP;
					}
					if(c.id_ == 17) {
						result[0] = AppData.FUKIDASHI_MEDAL_SHOP;
					}
					if(c.id_ == 16) {
						result[0] = AppData.FUKIDASHI_MINSTREL;
					}
					if(c.id_ == 34) {
						result[0] = AppData.FUKIDASHI_TRUNK;
					}
				}
				if(type_ == TYPE_FREE_MERCENARY) // TYPE_FREE_MERCENARY 
				 {
					result[0] = AppData.FUKIDASHI_FREE_MERCENARY;
				}
				if(type_ == 11 || type_ == 12) // TYPE_GOLD_FRUIT or TYPE_POINT_FRUIT
				{
					result[0] = AppData.FUKIDASHI_HARVEST;
				}
				if(type_ == TYPE_FLOOR) // TYPE_FLOOR 
				 {
					result[0] = -1; // It does not displayed
				}
			} else if(gv && form_.GetTouchObject(true) == this) {
				// The object touched at the moment(=object will appear to be pressed)
			} else if(FUKITYPE_TALK == fukiType_) {
				result[0] = fukiId_;
			} else if(Check(4)) // EMPHASIS 
			 {
				result[0] = AppData.FUKIDASHI_CHECK;
				// count_ / 8 % 2 toggles between 0 and 1 every 8 ticks. CHECK bubbles move down
				// and NEW bubbles move up.
				result[3] -= count_ / 8 % 2;
			} else if(TYPE_FREE_MERCENARY == type_) // TYPE_FREE_MERCENARY 
			 {
				result[0] = AppData.FUKIDASHI_FREE;
			} else if(TYPE_SHOP == type_) // TYPE_SHOP 
			 {
				// Airfield contract manufacturers, Military weapon makers/mechanics, Limited parts makers/mechanics
				Character c = GetChara();
				bool newpaint = false;
				if(c.id_ == 12) {
					// The scan stops at the first eligible entry whose new_ is set, so newpaint is
					// true if any eligible entry is new. The other shop loops work the same way.
					for(int i = 0; i < apdat_.airplaneData_.Length && !newpaint; i++) {
						AirplaneData ad = apdat_.airplaneData_[i];
						if(null != ad && true == ad.shopSale_ && 1 == ad.state_) {
							newpaint = ad.new_;
						}
					}
				} else if(c.id_ == 13) {
					for(int p = 0; p < apdat_.partsData_.Length && !newpaint; p++) {
						PartsData parts = apdat_.partsData_[p];
						if(null != parts && true == parts.isEnable_ && true == parts.shopSale_ && 1 == parts.state_ && true == parts.CheckAcquirePossible() && true == parts.IsArms()) {
							newpaint = parts.new_;
						}
					}
				} else if(c.id_ == 25) {
					for(int p = 0; p < apdat_.partsData_.Length && !newpaint; p++) {
						PartsData parts = apdat_.partsData_[p];
						if(null != parts && true == parts.isEnable_ && true == parts.shopSale_ && 1 == parts.state_ && true == parts.CheckAcquirePossible() && false == parts.IsArms()) {
							newpaint = parts.new_;
						}
					}
				} else if(c.id_ == 26) {
					for(int i = 0; i < apdat_.itemData_.Length && !newpaint; i++) {
						ItemData idata = apdat_.itemData_[i];
						if(null != idata && idata.IsTool() && idata.shopSale_ && 1 == idata.state_) {
							newpaint = idata.new_;
						}
					}
				}
				if(newpaint) {
					result[0] = AppData.FUKIDASHI_NEW;
					result[3] += count_ / 8 % 2;
				}
			} else if(TYPE_WAIRO == type_ || TYPE_WAIROPHONE == type_) // TYPE_WAIROPHONE 
			 {
				// Wai-Phone & Wai-Ro
				if(apdat_.IsNewMedalshopItem()) {
					result[0] = AppData.FUKIDASHI_NEW;
					result[3] += count_ / 8 % 2;
				}
			} else if(TYPE_QUEST == type_) // TYPE_QUEST 
			 {
				for(int i = 0; i < apdat_.questList_.Size(); i++) {
					Quest q = (Quest)apdat_.questList_.ElementAt(i);
					if(1 == q.state_ && true == q.CheckClear()) {
						// Completed
						result[0] = AppData.FUKIDASHI_QUEST_OK;
						result[3] += count_ / 8 % 2;
						break;
					}
				}
			} else if(TYPE_GUEST == type_) // TYPE_GUEST 
			 {
				// Guest
				int fukiId = GetGuestFukidashi(GetChara().id_);
				if(-1 != fukiId) {
					result[0] = fukiId;
					result[3] += count_ / 8 % 2;
				}
			} else if(TYPE_GUILD == type_) // TYPE_GUILD 
			 {
				// Guild
				if(apdat_.CheckAcquireDecoration() || apdat_.CheckAcquirePhotoBonus() || false == apdat_.Check(8796093022208) && (int)apdat_.save_.ints[126] >= 3)
					/* Possible or dump if you could shoot it 3 or more times */  {
					result[0] = AppData.FUKIDASHI_CHECK;
					result[3] -= count_ / 8 % 2;
				} else if(true == apdat_.Check(8) && false == apdat_.Check(16384) /* The boss season license is not earned+It does not wait to check the event */)
						{
					// Fukidashi with guidelines because you can purchase it
					if(false == apdat_.CheckAlreadyEvent(360)) {
						result[0] = AppData.FUKIDASHI_CHECK;
						result[3] -= count_ / 8 % 2;
					} else {
						result[0] = AppData.FUKIDASHI_SALE_LICENSE;
						result[3] -= count_ / 8 % 2;
					}
				}
			} else if(TYPE_POST == type_) // TYPE_POST 
			 {
				// Correspondence
				if(0 != (int)apdat_.save_.ints[149]) {
					result[0] = AppData.FUKIDASHI_CHECK;
					result[3] -= count_ / 8 % 2;
				}
			} else if(TYPE_CAMPAIGN == type_) // TYPE_CAMPAIGN 
			 {
				// Campaign Girl
				foreach (CampaignData data in apdat_.campaignData_) {
					// Only campaigns in state 1 count. The first one that qualifies sets CHECK and
					// ends the scan.
					if(null != data && 1 == data.state_) {
						if(1 == data.result_ && true == data.Check(2)) {
							// Completed/Pay=
							result[0] = AppData.FUKIDASHI_CHECK;
						}
						if(0 == data.result_ && true == data.Check(4) && 0 == data.totalCount_[1]) {
							// In case of failure/recall
							result[0] = AppData.FUKIDASHI_CHECK;
						}
						if(AppData.FUKIDASHI_CHECK == result[0]) {
							result[3] -= count_ / 8 % 2;
							break;
						}
					}
				}
			} else if(TYPE_TRIAL == type_) // TYPE_TRIAL 
			 {
				// Trial
				bool snpaem = false;
				// lngs[34] == 0, or lngs[34] == 1 with IsTrialFinish, gives CHECK. Otherwise a new
				// trial for today gives NEW.
				if(0L == (long)apdat_.save_.lngs[34]) {
					// No try
					snpaem = true;
				} else if(1L == (long)apdat_.save_.lngs[34] && apdat_.IsTrialFinish()) {
					// The final stage has been completed
					snpaem = true;
				}
				if(snpaem) {
					result[0] = AppData.FUKIDASHI_CHECK;
					result[3] -= count_ / 8 % 2;
				} else {
					TrialEvent tevent = apdat_.GetTodayTrial();
					if(null != tevent && true == tevent.new_) {
						// New event today
						result[0] = AppData.FUKIDASHI_NEW;
						result[3] += count_ / 8 % 2;
					}
				}
			}
			
			if(-1 == result[0]) {
				return null;
			}
			return result;
		}
		
		/// <summary>
		/// Returns AppData.FUKIDASHI_NEW or -1. Only character ids 15 and 4 can produce a bubble,
		/// and every other id gets -1.
		/// </summary>
		public static int GetGuestFukidashi(int chara) {
			if(15 == chara) {
				for(int i = 0; i < apdat_.floorData_.Length; i++) {
					FloorData data = apdat_.floorData_[i];
					// A floor counts when it passes Check(2), is in state 1, is new, and the
					// hangar holds none of it.
					if(null != data && data.Check(2) && 1 == data.state_ && data.new_ && 0 == apdat_.hangar_.GetFloorNum(data.id_, false))
						/* Purchase possible & in state that can be offered & has not opened yet Whether there is a new one */  {
						return AppData.FUKIDASHI_NEW;
					}
				}
			} else if(4 == chara) {
				// Check to see if there are new products in the medal exchange list
				bool newf = false;
				// Scans the goods from the end and stops at the first item, part or plane whose
				// data is new.
				for(int sii = apdat_.shopGoods_.Size() - 1; sii >= 0 && false == newf; sii--) {
					DataPack shopGood = (DataPack)apdat_.shopGoods_.ElementAt(sii);
					if(shopGood.type_ == 10) {
						// TYPE_ITEM
						newf = shopGood.GetItem().GetData().new_;
					}
					if(shopGood.type_ == 0) {
						// TYPE_PARTS
						newf = shopGood.GetParts().GetData().new_;
					}
					if(shopGood.type_ == 2) {
						// TYPE_PLANE
						newf = shopGood.GetPlane().GetData().new_;
					}
				}
				if(newf) {
					return AppData.FUKIDASHI_NEW;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Splits one SEB frame into its depth parts and inserts each on the layers whose clip bits
		/// overlap the bound rect at (x, y). Each part's depth is added to the base depth.
		/// </summary>
		private void Render(int objType, int id, Seb seb, int sebId, int frame, int x, int y, int depth, int alpha, int[] frontClips, int[][] backClips) {
			int[] r = GetBoundRect();
			DepthInfo[] infos = seb.GetDepthInfo(frame, 200, 0);
			for(int i = 0; i < infos.Length; i++) {
				// Loop the depths
				int zlist = 0;
				// Parts at or below -200000 are tested against backClips and all others against
				// frontClips. A result of 0 means no layer overlaps, so the part is skipped.
				if(infos[i].depth <= -200000) {
					zlist = form_.GetZListBitsBack(backClips, x + r[0], y + r[1], r[2], r[3]);
				} else {
					zlist = form_.GetZListBitsFront(frontClips, x + r[0], y + r[1], r[2], r[3]);
				}
				if(0 == zlist) {
					continue;
				}
				// The part's frame range is packed as start << 16 | last << 8.
				form_.InsertGameObjectLayer(zlist, objType, id, depth + infos[i].depth, sebId, frame, x, y, 0, infos[i].start << 16 | infos[i].GetLast() << 8, alpha);
			}
		}
		
		/// <summary>
		/// Each later step overrides the earlier ones: the 60 by 60 default, then the SEB bounding
		/// rect, then the plane's render rect, then the fixed character rect.
		/// </summary>
		public void UpdateBoundRect() {
			boundSeb_ = seb_;
			boundFrame_ = frame_;
			// Default size when data does not exist
			boundRect_[0] = -30;
			boundRect_[1] = -30;
			boundRect_[2] = 60;
			boundRect_[3] = 60;
			Seb seb = GetSeb();
			if(null != seb) {
				short[] r = seb.GetBoundingRect(frame_);
				boundRect_[0] = r[0];
				boundRect_[1] = r[1];
				boundRect_[2] = r[2];
				boundRect_[3] = r[3];
			}
			if(TYPE_PLANE == type_) // TYPE_PLANE 
			{
				// Airplane no 3D image
				Airplane plane = data_.GetPlane();
				// Planes are drawn from the airplane model, so the rect comes from the model's
				// render rect at pattern 0, scale 1.
				int[] info = Fighter.GetRenderRect(plane.GetShapePattern(0), 2, 1.0f, 0f, false);
				boundRect_[0] = info[0];
				boundRect_[1] = info[1];
				boundRect_[2] = info[2];
				boundRect_[3] = info[3];
			}
			if(type_ != TYPE_WAIRO && type_ != TYPE_WAIROPHONE){ // TYPE_WAIROPHONE 
				// Characters, chimps and mechanics use a fixed 20 by 32 box. Seated ones get a box
				// 5 shorter, because height alone can't tell where they sit.
				if(null != data_ && data_.type_ == 3 || type_ == TYPE_CHIMPAN || type_ == TYPE_MECHANIC)
				 {
					// Correction according to seating (can't determine the spot by specification of height)
					boundRect_[0] = -10;
					boundRect_[1] = -32;
					boundRect_[2] = 20;
					boundRect_[3] = 32;
					if(-1 != sitTableIndex_) {
						boundRect_[1] = -27;
						boundRect_[3] = 27;
					}
				}
			}
		}
		
		/// <summary>
		/// Picks the resource set by type: guests 4 and 15 read resGame_, wairo types read resPub_,
		/// and characters read the resident or body sets by talk_. Images and fountains read the
		/// set whose id is in data_, and the hangar types read resHangar_.
		/// </summary>
		public Seb GetSeb() {
			ResourceManager rm = null;
			Character chara = null == data_ ? null : data_.GetChara();
			if(type_ == TYPE_GUEST) // TYPE_GUEST 
			{
				if(chara.id_ == 4 || chara.id_ == 15) {
					// Guest
					return apdat_.resGame_.seb[seb_];
				}
			}
			if(type_ == TYPE_WAIRO) // TYPE_WAIRO 
			{
				return apdat_.resPub_.seb[seb_];
			}
			if(type_ == TYPE_WAIROPHONE) // TYPE_WAIROPHONE 
			{
				return apdat_.resPub_.seb[seb_];
			}
			if(type_ == TYPE_GUEST) // TYPE_GUEST 
			{
				if(chara.id_ == 4 || chara.id_ == 15) {
					return null;
				}
			}
			if(null != chara) {
				if(chara.talk_ != -1) {
					rm = apdat_.resResident_;
				} else {
					rm = apdat_.resBody_;
				}
			} else if(type_ == 2 || type_ == TYPE_FOUNTAIN) // TYPE_FOUNTAIN 
			 {
				// Image,Fountain
				rm = apdat_.GetResource(data_.GetInteger().IntValue());
			} else if(type_ == 1) {
				// TYPE_PLANE
				rm = apdat_.resAirplane_;
			} else if(type_ == TYPE_MECHANIC) // TYPE_MECHANIC 
			 {
				rm = apdat_.resHangar_;
			} else if(type_ == TYPE_SWEEP) // TYPE_SWEEP 
			 {
				rm = apdat_.resHangar_;
			} else if(type_ == 11) {
				// TYPE_GOLD_FRUIT
				rm = apdat_.resHangar_;
			} else if(type_ == 12) {
				// TYPE_POINT_FRUIT
				rm = apdat_.resHangar_;
			}
			// Returns null when seb_ is outside the chosen set or no set applies.
			if(null != rm && 0 <= seb_ && seb_ < rm.seb.Length) {
				return rm.seb[seb_];
			}
			return null;
		}
		
		public void ChangeState(int state) {
			state_ = state;
		}
		
		/// <summary>
		/// Runs the head command, and keeps running more while each one finishes at once, until a
		/// command needs more ticks or the queue empties. Finished commands remove the head and
		/// continue, while unfinished ones break out of the switch and then out of the loop.
		/// </summary>
		public bool Script() {
			while(script_.Size() > 0) {
				// Reset to 1 on each pass so that commands added while the head runs go directly
				// behind it.
				insertScriptIndex_ = 1;
				try {
					// Is arranged so as not to change during retrieval
					Character chara;
					object[] info = GetFirstScript();
					int[] script = (int[])info[0];
					object arg = info[1];
					switch(script[0]) {
						case SCR_STATE: // STATE:
							if(script[2] == 1) {
								ChangeState(script[1]);
							} else {
								state_ = script[1];
							}
							if(script_.Size() > 0) {
								// If you have already been deleted
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_REMOVE: // REMOVE:
							return false;
						case SCR_WAIT: // WAIT:
							// command[1] is decremented in place, so WAIT 3 ends on the third
							// tick.
							if(--script[1] <= 0) {
								script_.RemoveElementAt(0);
								continue;
							}
							break;
						case SCR_FUKIDASHI: // FUKIDASHI:
							SetFukidashi(script[1], script[2]);
							script_.RemoveElementAt(0);
							continue;
						case SCR_EVENT: // EVENT:
							chara = GetChara();
							if(null != chara) {
								// Save slot 6 receives the character id before the event runs. The
								// event argument is strs[0], plus a tab and the name when there is
								// a character.
								apdat_.save_.ints[6] = chara.id_;
								apdat_.ExecEvent(script[1], (string)apdat_.save_.strs[0] + "\t" + chara.name_);
							} else {
								apdat_.ExecEvent(script[1], (string)apdat_.save_.strs[0]);
							}
							script_.RemoveElementAt(0);
							continue;
						case SCR_FLAG_ON: // FLG_ON:
							FlagOn(script[1]);
							script_.RemoveElementAt(0);
							continue;
						case SCR_FLAG_OFF: // FLG_OFF:
							FlagOff(script[1]);
							script_.RemoveElementAt(0);
							continue;
						case SCR_MOVE: // MOVE:
							bool isResidentRotation = false;
							// Character objects walk with the rotating resident body. frame_ is
							// reset to 0 on arrival.
							if(data_ != null && data_.type_ == 3) {
								isResidentRotation = true;
							}
							if(isResidentRotation) {
								seb_ = apdat_.GetResidentRotateBody(11, dir_);
								frame_ = apdat_.GetResidentBodyFrame(seb_, count_);
							}
							// command[4] holds speed * 100, and 0 makes Move fall back to
							// GetMaxRapid.
							bool movend = Move(script[2], script[3], script[4] / 100.0f);
							if(movend) {
								if(isResidentRotation) {
									frame_ = 0;
								}
								script_.RemoveElementAt(0);
								continue;
							}
							break;
						case SCR_TAKEOFF: // TAKEOFF:
							// Takeoff and landing use slot 9 as a tick counter and slot 1 as a
							// counter for each kind of vehicle.
							script[9]++; // Time passage
							int viewObjId = data_.GetInteger().IntValue();
							int[] takeoff = GetTakeoffPosition();
							if(IsViewHeli(viewObjId)) {
								// Helicopter
								if(h_ < 15) {
									// Climbs with an eased step until the altitude cap of 15.
									float heightE = Graph.Easing(0.5f, 0.2f, 15, h_, -80);
									h_ = AppData.ClampMax(h_ + heightE, 15); // 15 = HELI_ALTITUDE
								} else {
									// Waits 5 ticks at altitude, then flies toward x 260 (facing
									// right) or x -20. The easing speed comes from the distance to
									// the takeoff spot.
									if(++script[1] >= 5)
										/* Start to put into the place where the airplane came (when you don't apply this direction judgment, helicopter going forward for a moment and will come back) */  {
										float vecX = takeoff[0] - x_, vecY = takeoff[1] - y_;
										float vecLength = 0f;
										if(vecX * vecX + vecY * vecY > 0.01f) {
											vecLength = FastMath.Sqrt(vecX * vecX + vecY * vecY);
										}
										int attractX = dir_ == 1 ? 260 : -20;
										float speed = Graph.Easing(0.1f, GetMaxRapid(), 30, vecLength, 0);
										// int.MaxValue keeps the current y, so the exit is
										// horizontal.
										bool moveend = Move(attractX, int.MaxValue, speed);
										if(moveend) {
											script_.RemoveElementAt(0);
											continue;
										}
									}
								}
							} else if(IsViewPlane(viewObjId)) {
								// plane
								dir_ = 1;
								float vel = 3;
								// Within 20 units of the takeoff spot, slot 1 grows to at most 20
								// and serves as the angle for Cos and Sin. Before that, the plane
								// moves 3 units right per tick.
								if(takeoff[0] - 20 <= x_) {
									script[1] = AppData.ClampMax(script[1] + 1, 20);
									float rx = script[1];
									x_ += FastMath.Cos(rx) * vel;
									h_ += FastMath.Sin(rx) * vel;
								} else {
									x_ += vel;
								}
								if(x_ >= 250) {
									script_.RemoveElementAt(0);
									continue;
								}
							} else if(viewObjId == VIEWOBJ_BOAT) {
								// ship
								script[1]++;
								// Ticks 1 to 9 drift, tick 10 changes nothing, and after that it
								// accelerates right with easing until x reaches 250.
								if(script[1] < 10) {
									x_ -= 0.1f;
									y_ += 0.2f;
								}
								if(script[1] > 10) {
									dir_ = 1;
									float accel = Graph.Easing(0f, GetMaxRapid(), 60f, script[1] - 10, 0);
									x_ += accel;
									if(x_ >= 250) {
										script_.RemoveElementAt(0);
										continue;
									}
								}
							}
							break;
						case SCR_LANDING: // LANDING:
							script[9]++; // Time passage
							int viewObjId1 = data_.GetInteger().IntValue();
							int[] landing = GetTakeoffPosition();
							float lvecX = landing[0] - x_;
							float lvecY = landing[1] - y_;
							float lvecLength = 0f;
							if(lvecX * lvecX + lvecY * lvecY > 0.01f) {
								lvecLength = FastMath.Sqrt(lvecX * lvecX + lvecY * lvecY);
							}
							if(IsViewHeli(viewObjId1)) {
								// helicopter
								if(0 == lvecLength) {
									if(++script[1] >= 5) {
										float heightE = Graph.Easing(0.2f, 0.5f, 15, h_, 80);
										h_ = AppData.ClampMin(h_ - heightE, 0f);
										if(h_ <= 0) {
											script_.RemoveElementAt(0);
											continue;
										}
									}
								} else {
									// Go to the landing spot
									float speed = Graph.Easing(0.1f, GetMaxRapid(), 30, lvecLength, 0);
									bool moveend = Move(landing[0], landing[1], speed);
									if(moveend) {
										// Seat placement may not be done properly
										x_ = landing[0];
										y_ = landing[1];
									}
								}
							} else if(IsViewPlane(viewObjId1)) {
								// plane
								dir_ = 3;
								// Speed is in hundredths: 300 gives 3.0 units per tick. On the
								// ground it drops by 10 per tick down to 100.
								if(0 == script[1]) {
									script[1] = 300; // Initial speed
								}
								if(h_ <= 0) {
									script[1] = AppData.ClampMin(script[1] - 10, 100);
								}
								float vel = script[1] / 100f;
								// The descent starts once x is within 80 units right of the
								// landing spot. The script ends when x passes -10.
								if(landing[0] + 80 >= x_) {
									float heightE = Graph.Easing(0.05f, 0.5f, 10, h_, 80);
									x_ -= vel;
									h_ = AppData.ClampMin(h_ - heightE, 0f);
								} else {
									x_ -= vel;
								}
								if(x_ <= -10) {
									script_.RemoveElementAt(0);
									continue;
								}
							} else if(viewObjId1 == VIEWOBJ_BOAT) {
								dir_ = 3;
								// The boat's eased speed comes from the remaining distance, and
								// the script ends once x reaches the landing x.
								float accel = Graph.Easing(0.1f, GetMaxRapid(), 30, JMath.Abs(landing[0] - x_), 0);
								x_ -= accel;
								if(x_ <= landing[0]) {
									script_.RemoveElementAt(0);
									continue;
								}
							}
							break;
						case SCR_ROTATE: // ROTATE:
							dir_ = script[1];
							script_.RemoveElementAt(0);
							continue;
						case SCR_DRINK: // DRINK:
							chara = data_.GetChara();
							if(chara.talk_ == -1) {
								seb_ = apdat_.GetRotateBody(22, dir_);
							} else {
								seb_ = apdat_.GetResidentRotateBody(13, dir_);
							}
							// Frame 0 for ticks 0 to 9, frame 1 for 10 to 39, and frame 0 again
							// after that. It ends when the counter passes 50 (51 ticks), and the
							// count_ reset restarts the idle animation.
							if(script[1] < 10) {
								frame_ = 0;
							} else if(script[1] < 40) {
								frame_ = 1;
							} else {
								frame_ = 0;
							}
							script[1]++;
							if(script[1] > 50) {
								count_ = 0;
								script_.RemoveElementAt(0);
								continue;
							}
							break;
						case SCR_SIT_ACT: // SIT_ACT:
							chara = data_.GetChara();
							seb_ = apdat_.GetResidentRotateBody(7, dir_);
							int end = 0;
							// Each motionActType_ gives an end tick and a frame rule. The frame
							// pair is offset by (motion - 1) * 2, so motion 2 at tick 15 gives
							// frame 3.
							if(0 == chara.motionActType_) {
								end = 100;
								// Type 0 stops updating frame_ from tick 90, which holds the last
								// frame until tick 100.
								if(script[1] < 90) {
									frame_ = script[1] / 10 % 2;
									frame_ += (script[2] - 1) * 2;
								}
							} else if(1 == chara.motionActType_) {
								// Look at your smartphone
								end = 109;
								frame_ = script[1] / 10 % 2;
								frame_ += (script[2] - 1) * 2;
							} else if(2 == chara.motionActType_) {
								// reading
								end = 80;
								if(script[1] < 10) {
									frame_ = 0;
								} else if(script[1] < end - 10) {
									frame_ = 1;
								} else {
									frame_ = 0;
								}
							}
							script[1]++;
							if(script[1] > end) {
								count_ = 0;
								script_.RemoveElementAt(0);
								continue;
							}
							break;
						case SCR_IDLE: // IDLE:
							if(--script[1] <= 0) {
								script_.RemoveElementAt(0);
								continue;
							}
							break;
						case SCR_IDLE_SYNC: // IDLE_SYNC
							// Waits until Update's idle animation brings frame_ to 0. The next
							// action then starts from a neutral pose.
							if(0 == frame_) {
								script_.RemoveElementAt(0);
								continue;
							}
							break;
					}
					break;
				} catch (System.Exception e) {
					// With Config.PRINT set, it logs the head command's numbers, comma separated,
					// before rethrowing.
					if(Config.PRINT) {
						string cmd = string.Empty;
						if(script_.Size() > 0) {
							int[] scmd = (int[])((object[])script_.ElementAt(0))[0];
							for(int i = 0; i < scmd.Length; i++) {
								if(i != 0) {
									cmd += ",";
								}
								cmd += scmd[i];
							}
						}
						Log.Info("script=" + cmd);
					}
					throw e;
				} finally {
					// Runs on every exit, including the return for REMOVE, so commands added
					// outside Script append again.
					insertScriptIndex_ = -1;
				}
			}
			return true;
		}
		
		public void AddCommandWait(int wait) {
			// Each helper writes the layout its case in Script expects: the opcode first, then
			// parameters, with counter slots starting at 0.
			AddCommand(new int[]{0, wait});
		}
		
		public void AddCommandState(int state) {
			AddCommand(new int[]{3, state, 1});
		}
		
		public void AddCommandRemove() {
			AddCommand(new int[]{4});
		}
		
		public void AddCommandFukidashi(int fukidashiNo, int time) {
			AddCommand(new int[]{5, fukidashiNo, time, 0});
		}
		
		public void AddCommandEvent(int evtId) {
			AddCommand(new int[]{2, evtId});
		}
		
		public void AddCommandFlagOn(int bits) {
			AddCommand(new int[]{6, bits});
		}
		
		public void AddCommandFlagOff(int bits) {
			AddCommand(new int[]{7, bits});
		}
		
		public void AddCommandMove(int x, int y) {
			AddCommandMove(x, y, 0f);
		}
		
		public void AddCommandMove(int x, int y, float speed) {
			// Speed is stored as int hundredths and truncated, so 0.255 becomes 25, and Script
			// reads it back as 0.25.
			AddCommand(new int[]{8, 0, x, y, (int)(speed * 100)});
		}
		
		public void AddCommandTakeOff() {
			// A 10-slot array: slot 1 is the counter for each kind of vehicle and slot 9 the
			// elapsed ticks.
			AddCommand(new int[]{9, 0, 0, 0, 0, 0, 0, 0, 0, 0});
		}
		
		public void AddCommandLanding() {
			AddCommand(new int[]{10, 0, 0, 0, 0, 0, 0, 0, 0, 0});
		}
		
		public void AddCommandRotate(int dir) {
			AddCommand(new int[]{11, dir});
		}
		
		public void AddCommandDrink() {
			AddCommand(new int[]{12, 0});
		}
		
		public void AddCommandSitAction(int motion) {
			AddCommand(new int[]{13, 0, motion});
		}
		
		public void AddCommandIdle(int wait) {
			AddCommand(new int[]{14, wait});
		}
		
		public void AddCommandIdleSync() {
			AddCommand(new int[]{15});
		}
		
		public void AddCommand(int[] script) {
			AddCommand(script, null);
		}
		
		/// <summary>
		/// Inside Script it inserts and advances the index, so several commands keep their order.
		/// With [A, B] running A, adding X then Y gives [A, X, Y, B].
		/// </summary>
		public void AddCommand(int[] script, object arg) {
			if(-1 == insertScriptIndex_) {
				script_.AddElement(new object[]{script, arg});
			} else {
				script_.InsertElementAt(new object[]{script, arg}, insertScriptIndex_);
				insertScriptIndex_++;
			}
		}
		
		public void ClearScript() {
			script_.RemoveAllElements();
			// During Script, the insertion point moves to the front of the emptied queue.
			if(-1 != insertScriptIndex_) {
				insertScriptIndex_ = 0;
			}
		}
		
		public object[] GetFirstScript() {
			// Returns null for an empty queue. Script only calls it after checking the size.
			if(script_.Size() == 0) {
				return null;
			}
			return (object[])script_.ElementAt(0);
		}
		
		public int GetFirstScriptId() {
			if(script_.Size() == 0) {
				return -1;
			}
			object[] info = (object[])script_.ElementAt(0);
			int[] script = (int[])info[0];
			return script[0];
		}
		
		/// <summary>
		/// Returns the queue position of the first command with that opcode, or -1.
		/// </summary>
		public int SearchScript(int id) {
			for(int i = 0; i < script_.Size(); i++) {
				object[] info = (object[])script_.ElementAt(i);
				int[] script1 = (int[])info[0];
				if(script1[0] == id) {
					return i;
				}
			}
			return -1;
		}
		
		public void SetFukidashi(int type) {
			SetFukidashi(type, 0);
		}
		
		/// <summary>
		/// Restarts the 40-tick timer, even if a bubble is already showing.
		/// </summary>
		public void SetFukidashi(int type, int id) {
			fukiType_ = type;
			fukiId_ = id;
			fukiFrame_ = 0;
		}
		
		public bool Check(int bit) {
			// By precedence this is bit & 5, so TALK and EMPHASIS queries can report true from
			// save counters even when flag_ lacks the bit. For example, Check(1) on TYPE_MASTER is
			// true while save slot 90 is positive and apdat_.Check(131072) holds.
			if((bit & 4 + 1) != 0) {
				if(TYPE_MASTER == type_ && (int)apdat_.save_.ints[90] > 0 && apdat_.Check(131072L))
					/* Emphasized while there is a bento recipe to hand over */  {
					return true;
				}
				if(TYPE_SHOP == type_ && data_ != null) {
					// TYPE_SHOP
					int chara = data_.GetChara().id_;
					if(12 == chara &&
						(int)apdat_.save_.ints[87] > 0) {
						return true;
					}
					if(13 == chara &&
						(int)apdat_.save_.ints[88] > 0) {
						return true;
					}
					if(25 == chara &&
						(int)apdat_.save_.ints[89] > 0) {
						return true;
					}
				}
			}
			return (flag_ & bit) != 0;
		}
		
		/// <summary>
		/// Keeps the AppData emphasis list in step with the EMPHASIS bit. Init reads that list to
		/// restore the bit.
		/// </summary>
		public void FlagOn(int bit) {
			flag_ |= bit;
			if((bit & 4) != 0) {
				// EMPHASIS 
				apdat_.AddRoomObjectEmphasis(this);
			}
		}
		
		/// <summary>
		/// Drops the object from the emphasis list only when bit 4 is among the cleared bits.
		/// </summary>
		public void FlagOff(int bit) {
			flag_ &= ~bit;
			if((bit & 4) != 0) {
				// EMPHASIS 
				int index = apdat_.SearchRoomObjectEmphasis(this);
				if(-1 != index) {
					apdat_.roomObjectEmphasis_.RemoveElementAt(index);
				}
			}
		}
		
		public Character GetChara() {
			// Null unless data_ holds character data (type 3). GetPlane likewise needs type 2.
			if(null == data_ || 3 != data_.type_) {
				return null;
			}
			return data_.GetChara();
		}
		
		public Airplane GetPlane() {
			if(null == data_ || 2 != data_.type_) {
				return null;
			}
			return data_.GetPlane();
		}
		
		public int CheckHit(int x, int y) {
			return CheckHit(x, y, false);
		}
		
		/// <summary>
		/// Returns a closeness score for a tap in screen-relative units, smaller meaning nearer, or
		/// -1 for no hit. The caller can compare scores to pick one object.
		/// </summary>
		public int CheckHit(int x, int y, bool ignoreTalkWait) {
			// Waiting or invisible objects are skipped, and FLAG_TALK (or a save-based override in
			// Check) is required.
			if(!ignoreTalkWait && 0 < talkWait_ || Check(8)) {
				// Not hittable while waiting or invisible
				return -1;
			}
			if(Check(1)) {
				int margin = TYPEPARAMS[type_][TPARA_TMARGIN];
				int[] r = GetBoundRect();
				if(TYPE_PLANE == type_) // TYPE_PLANE 
				{
					// Ellipse (since the balloon can not be touched beyond the lower end part)
					x -= GetX();
					y -= GetY() - GetH();
					if(r[0] < x && x < r[0] + r[2] && r[1] < y && y < r[1] + r[3]) {
						y -= r[1] + r[3] / 2;
						return y * y;
					}
				} else if(1 == margin) {
					// The whole object is the target of screen contact (however, the lower edge)
					int rx = r[0] - 5;
					int ry = r[1] - 5;
					int rw = r[2] + 10;
					int rh = r[3] + 10;
					x -= GetX();
					y -= GetY() - GetH();
					if(rx < x && x < rx + rw + margin && ry - margin < y && y < ry + rh + margin) {
						x -= rx + rw / 2;
						y -= ry + rh / 2;
						return x * x + y * y;
					}
				} else
					if(margin > 1)
				{
					// Outline tolerance
					x -= GetX();
					y -= GetY() - GetH();
					if(r[0] - margin < x && x < r[0] + r[2] + margin && r[1] - margin < y && y < r[1] + r[3] + margin) {
						return x * x + y * y;
					}
				} else
				{
					// The first detection
					x -= GetX();
					y -= GetY() - GetH();
					if(r[0] < x && x < r[0] + r[2] && r[1] < y && y < r[1] + r[3]) {
						return x * x + y * y;
					}
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Characters get a fixed height above their base: GetH + 30, or + 25 when seated, plus the
		/// TYPEPARAMS offset. Other objects use the rect top. A rect top of -30 at height 0 with
		/// offset -1 gives 29.
		/// </summary>
		public int GetFukiHeight() {
			// Keep going as high as possible (so that fukidashi does not change with the direction of people)
			if(data_ != null && data_.type_ == 3 && type_ != TYPE_WAIRO && type_ != TYPE_WAIROPHONE) /* In the case of master or resident: right above the body + fixed height */ {
				if(-1 != sitTableIndex_) {
					return GetH() + 25 + TYPEPARAMS[type_][TPARA_FUKIDASHI];
				}
				return GetH() + 30 + TYPEPARAMS[type_][TPARA_FUKIDASHI];
			}
			// Compensain fukidashi according to the margin height, so that the margin of the person does not change according to the direction
			return GetH() - GetBoundRect()[1] + TYPEPARAMS[type_][TPARA_FUKIDASHI];
		}
		
		public void Talk() {
			// Talk(int) always returns true, so every type reaches the dispatch below.
			bool foundTarget = Talk(type_);
			if(!foundTarget) {
				return;
			}
			// Floor talk returns here, before talkWait_ is set at the end.
			if(type_ == TYPE_FLOOR) // TYPE_FLOOR 
			{
				HangarFloor floor = data_.GetFloor();
				SubForm sf = new SubForm(102);
				sf.floor_ = floor;
				apdat_.Push(sf);
				return;
			}
			if(type_ == TYPE_GUEST) // TYPE_GUEST 
			{
				// Guest
				Character chara = data_.GetChara();
				// We're going to make the guest speak at least once.
				for(int i = 0; i < AppData.GUESTCHARAS.Length; i++) {
					// Sets bit i of save slot 135 for each GUESTCHARAS row whose first column
					// matches the id.
					if(AppData.GUESTCHARAS[i][0] == chara.id_) {
						apdat_.save_.ints[135] |= 1 << i;
					}
				}
				if(chara.id_ == 11) {
					if(false == apdat_.CheckAlreadyEvent(239)) {
						// Making a mercenary guild at the beginning
						try {
							apdat_.ExecEvent(239);
						} catch (System.Exception) {
							// Hang out
						}
					} else {
						SubForm sf = new SubForm(90);
						apdat_.Push(sf);
					}
				} else if(chara.id_ == 10) {
					// For more details
					if(false == apdat_.CheckAlreadyEvent(202)) {
						apdat_.ExecEvent(202);
					} else if(apdat_.Check(140737488355328L) && false == apdat_.CheckAlreadyEvent(594)) {
						apdat_.ExecEvent(594);
					} else {
						SubForm sf = new SubForm(70);
						apdat_.Push(sf);
					}
				} else if(4 == chara.id_) {
					// Bento seller
					apdat_.Push(new SubForm(21));
				} else if(15 == chara.id_) {
					// Free Lancers guild
					apdat_.Push(new SubForm(101));
				} else if(14 == chara.id_) {
					// Magazine seller
					int[] paintsHad = Util.GetIntArray((string)apdat_.save_.strs[1]);
					// Builds colour-tagged paint names. The separator depends on
					// Language.Japanese().
					string sb = string.Empty;
					for(int i = 0; i < paintsHad.Length; i++) {
						if(StringEx.Length(sb) > 0) {
							sb += Language.Japanese() ? Language.LT("･", string.Empty) : ",";
						}
						sb = sb + "<co=60,100,200>" + Language.LT(AirplaneData.PAINTNAMES[paintsHad[i]], string.Empty) + "</co>";
					}
					// Introduce the number of paints he owns
					if(false == apdat_.CheckAlreadyEvent(279)) {
						apdat_.ExecEvent(279, sb);
					} else {
						apdat_.ExecEvent(280, sb);
					}
					if(apdat_.airplanes_.Size() == 0) {
						// Have no airplane
						apdat_.ExecEvent(286);
					} else {
						apdat_.ExecEvent(285);
						// Paint change screen
						apdat_.Push(new SubForm(109));
					}
				} else if(chara.id_ == 19) {
					// Airfield contract manager request
					apdat_.Push(new SubForm(131));
				}
			} else if(type_ == TYPE_FREE_MERCENARY) // TYPE_FREE_MERCENARY 
			 {
				// Mercenary
				Character chara = data_.GetChara();
				// Characters in state 2 open nothing here.
				if(chara.state_ != 2) {
					// Not dead
					apdat_.save_.ints[6] = chara.id_;
					apdat_.ExecEvent(337);
					// for mercenary
					if(false == apdat_.CheckAlreadyEvent(341)) {
						apdat_.ExecEvent(341, chara.name_);
					}
					// Employment screen
					SubForm sf = new SubForm(16);
					sf.ary1_ = new Vector();
					sf.ary1_.AddElement(new DataPack(chara).SetOption(chara.GetMercenaryCost()));
					apdat_.Push(sf);
				}
			} else if(TYPE_SHOP == type_) // TYPE_SHOP 
			 {
				// Store
				Character chara = data_.GetChara();
				if(chara.id_ == 12) {
					// A positive blueprint counter opens a yes/no dialog instead of the shop.
					// dialogId_ is recorded on frmGame_.dialog_ so the answer can be matched.
					if((int)apdat_.save_.ints[87] > 0) {
						// Ask to hand over the blueprint
						SubForm sf = SubForm.MakeDialog(Language.LT("飛行機の設計図を\n渡しますか？"), Language.LT("はい	いいえ"));
						sf.dialogId_ = 105;
						apdat_.frmGame_.dialog_ = sf;
						apdat_.Push(sf);
					} else {
						apdat_.Push(new SubForm(97));
					}
				}
				if(chara.id_ == 13) {
					if((int)apdat_.save_.ints[88] > 0) {
						// Ask to hand over the blueprint
						SubForm sf = SubForm.MakeDialog(Language.LT("兵器ﾊﾟｰﾂの設計図を\n渡しますか？"), Language.LT("はい	いいえ"));
						sf.dialogId_ = 106;
						apdat_.frmGame_.dialog_ = sf;
						apdat_.Push(sf);
					} else {
						apdat_.Push(new SubForm(98));
					}
				}
				if(chara.id_ == 25) {
					if((int)apdat_.save_.ints[89] > 0) {
						// Ask to hand over the blueprint
						SubForm sf = SubForm.MakeDialog(Language.LT("ｶｽﾀﾑﾊﾟｰﾂの設計図を\n渡しますか？"), Language.LT("はい	いいえ"));
						sf.dialogId_ = 107;
						apdat_.frmGame_.dialog_ = sf;
						apdat_.Push(sf);
					} else {
						apdat_.Push(new SubForm(99));
					}
				}
				if(chara.id_ == 26) {
					apdat_.Push(new SubForm(153));
				}
			} else if(TYPE_MINSTREL == type_) // TYPE_MINSTREL 
			 {
				// Bard
				apdat_.Push(new SubForm(139));
			} else if(TYPE_TRUNK == type_) // TYPE_TRUNK 
			 {
				// Chick bird showing off rare capacity
				if(false == apdat_.CheckAlreadyEvent(582)) {
					apdat_.ExecEvent(582, string.Empty + apdat_.GetTrunkMax());
				} else {
					apdat_.Push(new SubForm(193));
				}
			} else if(TYPE_TRIAL == type_) // TYPE_TRIAL 
			 {
				// Trial request
				if(apdat_.IsTrialFinish()) {
					// Final stage reached
					apdat_.Push(new SubForm(201));
				} else {
					apdat_.Push(new SubForm(200));
				}
			} else if(0 == type_) // CHARA 
			{
				// Resident
				Character chara = data_.GetChara();
				// Dead
				if(chara.state_ == 2) {
					SubForm sf = new SubForm(15);
					sf.list1_ = new int[]{data_.GetChara().id_};
					apdat_.Push(sf);
				} else if(chara.id_ == 6) {
					// In case of airplane researcher
					apdat_.ExecEvent(174);
					apdat_.frmGame_.dialog_ = SubForm.MakeDialog(Language.LT("話を聞いてあげますか？"), Language.LT("はい	いいえ"));
					apdat_.frmGame_.dialog_.dialogId_ = 102;
					apdat_.Push(apdat_.frmGame_.dialog_);
				} else if(chara.id_ == 27) {
					apdat_.ExecEvent(481);
				}
			} else if(TYPE_GUILD == type_) // TYPE_GUILD 
			 {
				// Guild
				if(apdat_.CheckAcquireDecoration()) {
					// Do you have a claim?
					if(false == apdat_.CheckAlreadyEvent(365)) {
						// Stage only
						apdat_.ExecEvent(365);
						// See base for rotation effectiveness
						apdat_.save_.ints[128] = 1;
					} else {
						apdat_.ExecEvent(326);
					}
					// View privileges
					apdat_.Push(new SubForm(130));
				} else if(false == apdat_.Check(8796093022208) && (int)apdat_.save_.ints[126] >= 3)
					/* Not yet get dancing event & dance */  {
					apdat_.On(8796093022208);
					apdat_.ExecEvent(533);
				} else if(apdat_.CheckAcquirePhotoBonus()) {
					// Do you have a claim?
					apdat_.Push(new SubForm(168));
				} else if(apdat_.Check(16384)) {
					// Season pass
					apdat_.Push(new SubForm(111));
				} else if(apdat_.Check(8)) {
					// commercial license
					ItemData item = apdat_.itemData_[202];
					if(false == apdat_.CheckAlreadyEvent(360)) {
						apdat_.ExecEvent(360, MyFormBase.YEN(item.GetPrice()));
					} else {
						apdat_.ExecEvent(363, MyFormBase.YEN(item.GetPrice()));
					}
					// Ask for motivation
					SubForm sf = SubForm.MakeDialog(Language.LT("お金を <0>支払い、\n親方免許を手に入れます", MyFormBase.YEN(item.GetPrice())), Language.LT("はい	いいえ"));
					sf.dialogId_ = 108;
					apdat_.frmGame_.dialog_ = sf;
					apdat_.Push(sf);
				} else {
					// Normal guild dialog
					int reception = 0;
					for(int i = 0; i < apdat_.questList_.Size(); i++) {
						Quest q = (Quest)apdat_.questList_.ElementAt(i);
						if(q.state_ == 1) {
							reception++;
						}
					}
					if(reception > 0) {
						apdat_.ExecEvent(334, JString.ValueOf(reception));
					} else if(apdat_.questList_.Size() > 0) {
						apdat_.ExecEvent(335);
					} else {
						apdat_.ExecEvent(336);
					}
				}
			} else if(TYPE_PLANE == type_) // TYPE_PLANE 
			 {
				Airplane plane = data_.GetPlane();
				int index = apdat_.airplanes_.IndexOf(plane);
				if(-1 != index) {
					// Timing to view aircraft details
					SubForm sf = new SubForm(19);
					sf.list1_ = new int[]{index};
					apdat_.Push(sf);
				}
			} else if(TYPE_MECHANIC == type_) // TYPE_MECHANIC 
			 {
				SubForm sf = new SubForm(102);
				sf.floor_ = data_.GetFloor();
				apdat_.Push(sf);
			} else if(TYPE_CHIMPAN == type_) // TYPE_CHIMPAN 
			 {
				SubForm sf = new SubForm(102);
				sf.floor_ = data_.GetFloor();
				apdat_.Push(sf);
			} else if(TYPE_STORE == type_) // TYPE_STORE 
			 {
				apdat_.Push(new SubForm(81));
			} else if(TYPE_SWEEP == type_) // TYPE_SWEEP 
			 {
				apdat_.Push(new SubForm(105));
			} else if(type_ == 11 || type_ == 12) // TYPE_GOLD_FRUIT or TYPE_POINT_FRUIT
			{
				HangarFloor floor = data_.GetFloor();
				// The first tap flips param_[1] from 0 to 1 and clears FLAG_TALK, so the fruit no
				// longer takes taps, and later taps change nothing.
				if(0 == floor.param_[1]) {
					floor.param_[1] = 1;
					FlagOff(1);
				}
			} else if(TYPE_RESIDENT == type_) // TYPE_RESIDENT 
			 {
				// Resident
				Character chara = data_.GetChara();
				if(present_) {
					// There's a present
					bool bb = ResidentTalk(1);
					// The present is cleared only when ResidentTalk found a line. The reward
					// sub-form unpacks save slot 97, which is then reset to -1, and the time is
					// stored in lngs[17].
					if(bb) {
						SubForm sf = new SubForm(126);
						sf.data_ = apdat_.UnpackElements((int)apdat_.save_.ints[97]);
						sf.chara_ = chara;
						apdat_.Push(sf);
						apdat_.save_.ints[97] = -1;
						apdat_.save_.lngs[17] = AppData.GetTimeMillis();
						present_ = false;
					}
				} else {
					ResidentTalk(0);
				}
			} else if(TYPE_WAIRO == type_) // TYPE_WAIRO 
			 {
				apdat_.Push(new SubForm(114));
			} else if(TYPE_WAIROPHONE == type_) // TYPE_WAIROPHONE 
			 {
				apdat_.Push(new SubForm(180));
			} else if(TYPE_POST == type_) // TYPE_POST 
			 {
				// Correspondence
				if(BitUtil.Check((int)apdat_.save_.ints[149], 1)) {
					apdat_.save_.ints[149] = BitUtil.Off((int)apdat_.save_.ints[149], 1);
					apdat_.ExecEvent(558);
				} else if(BitUtil.Check((int)apdat_.save_.ints[149], 2)) {
					apdat_.save_.ints[149] = BitUtil.Off((int)apdat_.save_.ints[149], 2);
					apdat_.ExecEvent(564);
				}
			} else if(TYPE_CAMPAIGN == type_) // TYPE_CAMPAIGN 
			 {
				apdat_.UpdateCampaigns();
				// Campaign Girl
				CampaignData[] campaigns = apdat_.GetPeriodCampaigns();
				CampaignData target = null;
				// The first period campaign with result_ 1 wins. Otherwise, among those with
				// result_ 0, the highest score wins: +100 if totalCount_[1] == 0 and Check(4), and
				// +10 if a failure script exists. Ties keep the earlier one because the test is
				// strict.
				foreach (CampaignData data in campaigns) {
					if(data.result_ != 1) {
						continue;
					}
					target = data;
					break;
				}
				if(null == target) {
					int priority = -1;
					foreach (CampaignData data in campaigns) {
						if(data.result_ != 0) {
							continue;
						}
						int pri = 0;
						if(0 == data.totalCount_[1] && true == data.Check(4)) {
							pri += 100;
						}
						int[][] scr = data.GetFailureScript();
						if(null != scr && scr.Length > 0) {
							pri += 10;
						}
						if(priority < pri) {
							priority = pri;
							// Failure may have a bonus or script displayed when it stops
							target = data;
						}
					}
				}
				if(null != target) {
					if(1 == target.result_) {
						target.Success();
					} else if(0 == target.result_) {
						target.Failure();
					}
				}
			}

			// Blocks CheckHit for the next 4 Update ticks.
			talkWait_ = 4;
		}
		
		/// <summary>
		/// Static guest dispatch keyed by character id. It mirrors the guest branch of Talk but
		/// wraps event 202 in a try and skips event 280 when the paint list is unchanged.
		/// </summary>
		public static void TalkGuest(int chara) {
			// We're going to make the guest speak at least once.
			for(int i = 0; i < AppData.GUESTCHARAS.Length; i++) {
				if(AppData.GUESTCHARAS[i][0] == chara) {
					apdat_.save_.ints[135] |= 1 << i;
				}
			}
			if(chara == 11) {
				if(false == apdat_.CheckAlreadyEvent(239)) {
					// Making a mercenary guild at the beginning
					try {
						apdat_.ExecEvent(239);
					} catch (System.Exception) {
						// Hang out
					}
				} else {
					SubForm sf = new SubForm(90);
					apdat_.Push(sf);
				}
			} else if(chara == 10) {
				// For more details
				if(false == apdat_.CheckAlreadyEvent(202)) {
					try {
						apdat_.ExecEvent(202);
					} catch (System.Exception) {
						// Hang out
					}
				} else {
					SubForm sf = new SubForm(70);
					apdat_.Push(sf);
				}
			} else if(4 == chara) {
				// Bento seller
				apdat_.Push(new SubForm(21));
			} else if(15 == chara) {
				// Free Lancers guild
				apdat_.Push(new SubForm(101));
			} else if(14 == chara) {
				// Magazine seller
				int[] paintsHad = Util.GetIntArray((string)apdat_.save_.strs[1]);
				string sb = string.Empty;
				for(int i = 0; i < paintsHad.Length; i++) {
					if(StringEx.Length(sb) > 0) {
						sb += Language.Japanese() ? Language.LT("･", string.Empty) : ",";
					}
					sb = sb + "<co=60,100,200>" + Language.LT(AirplaneData.PAINTNAMES[paintsHad[i]], string.Empty) + "</co>";
				}
				// Introduce the number of paints he owns
				if(false == apdat_.CheckAlreadyEvent(279)) {
					apdat_.ExecEvent(279, sb);
				} else if(!ReferenceEquals(apdat_.save_.strs[1], apdat_.save_.strs[3])) {
					apdat_.ExecEvent(280, sb);
				}
				// Save base for comparison with next time
				apdat_.save_.strs[3] = apdat_.save_.strs[1];
				if(apdat_.airplanes_.Size() == 0) {
					// Have no airplane
					apdat_.ExecEvent(286);
				} else {
					apdat_.ExecEvent(285);
					// Paint change screen
					apdat_.Push(new SubForm(109));
				}
			} else if(chara == 19) {
				// Airfield contract manager request
				apdat_.Push(new SubForm(131));
			}
		}
		/// <summary>
		/// Handles the quest and master types that need no instance state, and always reports true.
		/// </summary>
		public static bool Talk(int type) {
			if(TYPE_QUEST == type) /* TYPE_QUEST ;Message Quest talk person*/ {
				SubForm sf = new SubForm(30);
				apdat_.Push(sf);
			} else if(TYPE_MASTER == type) // TYPE_MASTER
				{
				if((int)apdat_.save_.ints[90] > 0) {
					// Ask to hand over the bento recipe
					SubForm sf = SubForm.MakeDialog(Language.LT("お弁当のレシピを\n渡しますか？"), Language.LT("はい	いいえ"));
					sf.dialogId_ = 104;
					apdat_.frmGame_.dialog_ = sf;
					apdat_.Push(sf);
					return true;
				}
				TalkRecruit();
			}

			return true;
		}
		
		public static void TalkRecruit() {
			if(apdat_.recruitRun_) {
				// Remaining time in ms becomes seconds with a floor of 1. At 60 or more it is
				// shown in whole minutes, so 125000 ms gives "2".
				long time = apdat_.recruitTimeMax_ - (AppData.GetTimeMillis() - apdat_.recruitBegin_);
				time = AppData.ClampMin(time / 1000, 1);
				string param = string.Empty;
				if(time >= 60) {
					param = MyFormBase.LT("<0>分", JString.ValueOf(time / 60));
				} else {
					param = MyFormBase.LT("<0>秒", JString.ValueOf(time));
				}
				try {
					apdat_.ExecEvent(214, param);
				} catch (System.Exception) {
					// Hang out
				}
			} else {
				apdat_.Push(new SubForm(83));
			}
		}
		/// <summary>
		/// Shared across instances: GetBoundRect's result is overwritten by the next call from any
		/// object.
		/// </summary>
		private static int[] getBoundRect_result = new int[4];
		
		public int[] GetBoundRect() {
			// The rect is recomputed only when seb_ or frame_ changed since the last
			// UpdateBoundRect.
			if(boundSeb_ != seb_ || frame_ != boundFrame_) {
				UpdateBoundRect();
			}
			JSystem.Arraycopy(boundRect_, 0, getBoundRect_result, 0, boundRect_.Length);
			if(data_ != null && data_.type_ == 3 && type_ != TYPE_WAIRO && type_ != TYPE_WAIROPHONE) {
				// TYPE_WAIROPHONE
				Character chara = data_.GetChara();
				// Seated poses drop the top edge by 5 and shorten the height by 5. Residents use
				// sets 3 to 6, and masters use BODY_PARAMS[seb_][1] == 1.
				if(chara.talk_ != -1) {
					// Resident Lite
					if(3 <= seb_ && seb_ <= 6) {
						// Is it a seating pose of a resident
						getBoundRect_result[1] += 5;
						getBoundRect_result[3] -= 5;
					}
				} else {
					int type = AppData.BODY_PARAMS[seb_][1];
					if(type == 1) {
						// Is it a seating pose
						getBoundRect_result[1] += 5;
						getBoundRect_result[3] -= 5;
					}
				}
			}
			return getBoundRect_result;
		}
		
		/// <summary>
		/// Per-dir_ rows of x offset, y offset, height, and a depth row offset, read by the cup and
		/// present code in Render.
		/// </summary>
		private static readonly int[][] DRINK_OFFSET = new int[][]{new int[]{9, -1, 12, 15}, new int[]{8, 6, 12, 15}, new int[]{-8, 6, 12, 15}, new int[]{-9, -1, 12, 15}};
		private static readonly int[][] PRESENT_OFFSET = new int[][]{new int[]{8, -2, 12, 15}, new int[]{6, 7, 12, 15}, new int[]{-6, 7, 12, 15}, new int[]{-8, -2, 12, 15}};
		/// <summary>
		/// Paper positions relative to the quest counter. The row count caps how many papers Render
		/// draws.
		/// </summary>
		private static readonly int[][] QUEST_PAPER = new int[][]{new int[]{11, 2}, new int[]{2, 5}, new int[]{17, 9}, new int[]{8, 11}, new int[]{21, 2}};
		private static int[] getFukidashiInfo_result = new int[5];
		/// <summary>
		/// Default speed is 1 per tick. View objects use 0.5, helicopters 1 and planes 10. Move
		/// uses this when no speed is given, and the vehicle easing uses it as the top speed.
		/// </summary>
		public float GetMaxRapid() {
			float maxRapid = 1.0f;
			if(TYPE_VIEWOBJECT == type_) // TYPE_VIEWOBJECT 
			{
				// Display the surroundings
				int viewObjId = data_.GetInteger().IntValue();
				maxRapid = 0.5f;
				if(IsViewHeli(viewObjId)) {
					// helicopter
					maxRapid = 1f;
				}
				if(IsViewPlane(viewObjId)) {
					// plane
					maxRapid = 10f;
				}
			}
			return maxRapid;
		}
		
		public int GetX() {
			// Adding 0.01 before truncation absorbs float drift, so 4.995f becomes 5 rather than
			// 4.
			return (int)(x_ + 0.01f);
		}
		
		public int GetY() {
			return (int)(y_ + 0.01f);
		}
		
		public int GetH() {
			return (int)(h_ + 0.01f);
		}
		private static int[] getTakeoffPosition_result = new int[2];
		
		public int[] GetTakeoffPosition() {
			if(type_ == TYPE_VIEWOBJECT) // TYPE_VIEWOBJECT 
			{
				return GetTakeoffPosition(data_.GetInteger().IntValue());
			}
			return null;
		}
		
		/// <summary>
		/// Fills the shared static array. screenH is the first DISTVIEW_INFO value, so a helicopter
		/// spot is (81, screenH - 44). Ids outside the three groups leave the array as the last
		/// call left it.
		/// </summary>
		public static int[] GetTakeoffPosition(int viewObjId) {
			int screenH = GameForm.DISTVIEW_INFO[0][0];
			int[] ret = getTakeoffPosition_result;
			if(IsViewHeli(viewObjId)) {
				// helicopter
				ret[0] = 100 - 19;
				ret[1] = screenH - 50 + 6;
			} else if(IsViewPlane(viewObjId)) {
				// plane
				ret[0] = 125 - 15 - 10;
				ret[1] = screenH - 40 - 8;
			} else if(viewObjId == VIEWOBJ_BOAT) {
				// ship
				ret[0] = 125 - 4;
				ret[1] = screenH - 30 + 2;
			}
			return ret;
		}
		
		public bool Move(int toX, int toY) {
			return Move(toX, toY, 0.0f);
		}
		
		/// <summary>
		/// Moves one step toward the target. int.MaxValue on an axis keeps the current value there,
		/// and a speed under 0.01 becomes GetMaxRapid.
		/// </summary>
		public bool Move(int toX, int toY, float speed) {
			if(toX == int.MaxValue) {
				toX = (int)x_;
			}
			if(toY == int.MaxValue) {
				toY = (int)y_;
			}
			if(speed < 0.01f) {
				speed = GetMaxRapid();
			}
			float vecX = toX - x_, vecY = toY - y_;
			float vecLength = 0f;
			if(vecX * vecX + vecY * vecY > 0.01f) {
				vecLength = FastMath.Sqrt(vecX * vecX + vecY * vecY);
				float unitX = vecX / vecLength;
				float unitY = vecY / vecLength;
				// The step is capped at the remaining distance, so it never overshoots: from (0,0)
				// to (3,4) at speed 1 the step is (0.6, 0.8).
				speed = AppData.ClampMax(speed, vecLength);
				unitX *= speed;
				unitY *= speed;
				x_ += unitX;
				y_ += unitY;
				// Purely vertical moves leave dir_ unchanged.
				if(vecX > 0) {
					dir_ = 1;
				} else
					if(vecX < 0)
				{
					dir_ = 3;
				}
				vecX = toX - x_;
				vecY = toY - y_;
			}
			// Arrival means within 0.5 units, squared distance under 0.25. It is checked after the
			// step, so the last step reports true.
			if(vecX * vecX + vecY * vecY < 0.25f) {
				return true;
			}
			return false;
		}
		
		public static bool IsViewHeli(int viewObjId) {
			return 1 <= viewObjId && viewObjId <= 3;
		}
		
		public static bool IsViewPlane(int viewObjId) {
			return 4 <= viewObjId && viewObjId <= 6;
		}
		/// <summary>
		/// Weight buffer sized once to residentTalkData_ and cleared on each call.
		/// </summary>
		private static int[] residentTalkRatios_;
		
		/// <summary>
		/// Picks one resident line of the given type by weighted random choice, shows it in a talk
		/// form, and records its count and time. It returns false when no line has weight.
		/// </summary>
		public bool ResidentTalk(int type) {
			if(null == residentTalkRatios_) {
				residentTalkRatios_ = new int[apdat_.residentTalkData_.Length];
			}
			Util.ArrayInit(residentTalkRatios_, 0);
			int beginRecoverMillis = 5000;
			// For 30 seconds after speaking, the choice ratio becomes gradually lower from 100% choice ratio
			int endRecoverMillis = 30000;
			int rmax = 0;
			for(int i = 0; i < apdat_.residentTalkData_.Length; i++) {
				ResidentTalkData data = apdat_.residentTalkData_[i];
				// Lines of another type, or in state 0, keep weight 0.
				if(null == data || data.type_ != type || data.state_ == 0) {
					continue;
				}
				int ratio = 1;
				long elapsed = AppData.GetTimeMillis() - data.lastTalkTime_;
				// Under 5 s since a line was last spoken its weight is 1. From 5 to 30 s it rises
				// with easing from 1 to 100, and after that it is 100.
				if(beginRecoverMillis <= elapsed) {
					if(elapsed < endRecoverMillis) {
						ratio = Graph.Easing(1, 100, endRecoverMillis - beginRecoverMillis, (int)(elapsed - beginRecoverMillis), 0);
					} else {
						ratio = 100;
					}
				}
				// Make a higher choice rate when speaking for the first time
				if(0 == data.count_ && data.important_ > 0) {
					// An unheard important line gets 1000 × important_. That is above any
					// time-based weight, so it crowds out the rest below.
					ratio = 1000 * data.important_;
				}
				residentTalkRatios_[i] = ratio;
				if(rmax < ratio) {
					rmax = ratio;
				}
			}
			// 100% choose only new dialogue that you have not talked about yet
			if(rmax > 100) {
				for(int i = 0; i < residentTalkRatios_.Length; i++) {
					if(residentTalkRatios_[i] < rmax) {
						residentTalkRatios_[i] = 0;
					}
				}
			}
			// Decide by sampling decision ratio
			int result = Util.RandomChoice(residentTalkRatios_);
			if(-1 == result) {
				return false;
			}
			// Display Resident Lite Dialog
			ResidentTalkData talkedData = apdat_.residentTalkData_[result];
			Character chara = GetChara();
			// Header fields are the character id, -1, 0 and -1, then each text line, all tab
			// separated, for MakeTalkForm.
			string text = chara.id_ + "\t" + -1 + "\t" + 0 + "\t" + -1;
			for(int i = 0; i < talkedData.text_.Length; i++) {
				text += "\t" + talkedData.text_[i];
			}
			SubForm dialog = SubForm.MakeTalkForm(text, null);
			apdat_.Push(dialog);
			// Increase speech count
			talkedData.count_++;
			// Remember speaking time
			talkedData.lastTalkTime_ = AppData.GetTimeMillis();
			return true;
		}
	}
}
