/*
 * Sets up a turn-based battle screen and holds its shared state. Init seeds the randomizer and,
 * for an arena battle, builds both groups from the two teams. It fills the enemy side with random
 * creatures up to a required count and lays out the enemy grid and reinforcement slots. It then
 * creates the command viewports, resets each unit's battle counters, computes turn order, names
 * repeated enemies and renders a first frame offscreen. groups_[0] is the player side and
 * groups_[1] the enemy side, and each is the other's target_. GetLayoutLeft and DynamicRenderLeft
 * describe and redraw the left command pane.
 */
namespace form
{
	using System;
	using java.util;
	using bririlin.unity.graphics;
	using bririlin.unity.ui;
	using main;
	using game;
	using JSystem = java.lang.JSystem;
	using JThread = java.lang.JThread;
	using Util = main.Util;
	public partial class BattleForm : form.MyFormBase
	{
		/// <summary>
		/// Reports state_ with the two error fields; for example state_ 2 with both fields at zero
		/// gives "BattleForm:2,0,0".
		/// </summary>
		override public String ToString()
		{
			return "BattleForm:" + state_ + "," + errFunc_ + "," + errLine_;
		}
		/// <summary>
		/// Values for state_. Init ends by entering STATE_ENCOUNT, and DynamicRenderLeft draws
		/// nothing while in STATE_PHOTO or STATE_BATTLE.
		/// </summary>
		public const int STATE_ENCOUNT = 0;
		public const int STATE_START = 1;
		public const int STATE_IDLE = 2;
		public const int STATE_COMMAND = 3;
		public const int STATE_EXEC = 4;
		public const int STATE_BATTLE = 5;
		public const int STATE_BATTLE_FAST = 6;
		public const int STATE_REINFORCE = 7;
		public const int STATE_PHOTO = 8;
		public const int STATE_FINISH = 9;
		public int state_;
		/// <summary>
		/// Subtracted from the game height when sizing the enemy command viewport in Init.
		/// </summary>
		public const int CMDBOX_HEIGHT = 60;
		public const int TURNORDER_HEIGHT = 10;
		public int battleFrame_;
		public game.field.FieldUnit activeUnit_;
		private int frame_;
		public game.field.Field field_;
		public Card card_;
		public bool stopOnPutPotence_;
		public float[] focusCamera_ = new float[3];
		/// <summary>
		/// Init sets this to true, then clears it if any enemy creature passes Check(16) or if no
		/// enemy token has a positive battle move speed revise.
		/// </summary>
		public bool startMoveUnit_;
		public float startCameraH_;
		public int bossReinforceCount_;
		public int bossReinforcePoint_;
		public const int SHOW_SKILL_NUM = 5;
		private int errFunc_;
		private int errLine_;
		public int photoMedal_;
		public game.CommandBox cmdBox_;
		/// <summary>
		/// Indices into groups_.
		/// </summary>
		public const int GROUP_MY = 0;
		public const int GROUP_ENEMY = 1;
		public game.field.FieldGroup[] groups_;
		public game.field.FieldUnit[] beginMembers_;
		public bririlin.unity.ui.Image imgBuffer_;
		/// <summary>
		/// A 4x4 array; Init writes the screen x and y of enemy grid slot n into entries 0 and 1 of
		/// row n.
		/// </summary>
		public int[][] unitCells_;
		public int lastGameWidth_;
		public int lastGameHeight_;
		public const int PHOTOMODE_READY = 0;
		public const int PHOTOMODE_TRY = 1;
		public const int PHOTOMODE_SHOT = 2;
		public int photoMode_;
		public int photoFrame_;
		public game.field.FieldUnit photoUnit_;
		public data.ItemData photoItem_;
		public int photoItemIndex_;
		public bririlin.unity.ui.Image photoImage_;
		public float photoY_;
		public float photoSpeed_;
		public int photoRank_;
		public int photoPointAdd_;
		public int photoPointAddMax_;
		public bool photoFin_;
		private int[] photoTargetGauge_;
		private int photoTarget_;
		private long photoTargetBeginTime_;
		private long photoTargetOnKeyTime_;
		private int photoTargetInterval_;
		private int photoTargetMargin_;
		/// <summary>
		/// Set by Init to the first non-null item that passes Check(256) and is on shop sale,
		/// otherwise null.
		/// </summary>
		private data.ItemData shopCamera_;
		public bool SpecialButtonEnable;
		public bool TouchCardReset;
		public int TouchRecovery;
		public BattleForm() : base(4)
		{
		}
		/// <summary>
		/// Returns true on every path shown.
		/// </summary>
		public override bool Init()
		{
			base.Init();
			// Seeds with the current time, so the random enemy picks below differ from battle to
			// battle.
			Util.Randomize(JSystem.CurrentTimeMillis());
			debugKeyCount_ = 0;
			loopCounter_ = 0;
			frame_ = 0;
			fadeType_ = -1;
			loopCounter_ = 0;
			frame_ = 0;
			viewChangeFadeIn_ = false;
			field_ = apdat_.field_;
			activeUnit_ = null;
			reinforseMoveUnits_ = new Vector();
			reinforseStandUnits_ = new Vector();
			apdat_.bullets_ = new Vector();
			apdat_.auraGaugeUpCardInfo_ = null;
			apdat_.objects_.RemoveAllElements();
			lastGameWidth_ = view_.GetGameWidth();
			lastGameHeight_ = view_.GetGameHeight();
			fastMode_ = -1;
			fpsTotal_ = 0;
			fpsCount_ = 0;
			fpsTimeTotal_ = 0L;
			fpsTimeCount_ = 0L;
			bossReinforceCount_ = 0;
			bossReinforcePoint_ = 0;
			dropedSilverTool_ = false;
			shopCamera_ = null;
			// The break keeps the first matching item when several qualify.
			foreach (data.ItemData item in apdat_.itemData_)
			{
				if (item == null) continue;
				if (!item.Check(256)) continue;
				if (item.shopSale_)
				{
					shopCamera_ = item; 
					break;
				}
			}
			ResetViewSize();
			if (apdat_.battleArenaTeam_ != null)
			{
				apdat_.ReadyResource(true);
				for (int i = 0; i < apdat_.battleTeam_.Length; i++)
				{
					data.Character ch = apdat_.battleTeam_[i];
					if (ch != null && ch.IsMercenary())
					{
						ch.sortieCount_++; 
					}
				}
				groups_ = new game.field.FieldGroup[2];
				for (int g = 0; g < 2; g++)
				{
					game.field.FieldGroup gr = groups_[g] = new game.field.FieldGroup();
					gr.Init(apdat_.field_, null, ((g == 0) ? 0 : 1));
					gr.area_ = 2;
					data.Character[] members = ((g == 0) ? apdat_.battleTeam_ : apdat_.battleArenaTeam_.pilots_);
					for (int n = 0; n < members.Length; n++)
					{
						data.Character c = members[n];
						if (c == null) continue;
						if (c.plane_ == null) continue;
						// An overweight plane gets its magazines adjusted before the fighter is
						// built from it.
						if (c.plane_.IsWeightOver())
						{
							c.plane_.AdjustAllMagazines(); 
						}
						Fighter f = new Fighter();
						f.Init(2, c.plane_, 1, c, 0, 100, 100, false, ((g == 0) ? 0 : 1));
						f.SetShapeParts();
						f.SetPosition(0, 0, 3000);
						// Saves each arm's useMax_, adjusts the magazines, then stores the
						// adjusted value in advUseMax_ and puts the saved value back. For example,
						// a useMax_ of 10 that the adjustment lowers to 8 ends as advUseMax_ 8
						// with useMax_ 10.
						Parts[] arms = c.plane_.parts_[1];
						int[] backNum = new int[arms.Length];
						for (int bc = 0; bc < arms.Length; bc++)
						{
							if (arms[bc] != null)
							{
								backNum[bc] = arms[bc].useMax_; 
							}
						}
						c.plane_.AdjustAllMagazines();
						for (int bc = 0; bc < arms.Length; bc++)
						{
							if (arms[bc] == null) continue;
							arms[bc].advUseMax_ = arms[bc].useMax_;
							arms[bc].useMax_ = backNum[bc];
						}
						// Reloads every arm to GetUseMax() so each battle starts with full
						// ammunition.
						for (int bc = 0; bc < c.plane_.parts_[1].Length; bc++)
						{
							if (c.plane_.parts_[1][bc] == null) continue;
							c.plane_.parts_[1][bc].useNum_ = c.plane_.parts_[1][bc].GetUseMax();
						}
						game.field.FieldUnit u = new game.field.FieldUnit();
						u.Init(((g == 0) ? 0 : 2), f);
						// The arena enemy gets ten times the maximum of status 1, starts at that
						// maximum, and has every arm with useMax_ of 5 or more tripled. For
						// example, 6/6 becomes 18/18, while an arm with useMax_ 4 is unchanged.
						if (g == 1)
						{
							u.fighter_.statusMax_[1] *= 10;
							u.fighter_.status_[1] = u.fighter_.statusMax_[1];
							for (int bc = 0; bc < u.fighter_.airplane_.parts_[1].Length; bc++)
							{
								Parts pts = u.fighter_.airplane_.parts_[1][bc];
								if (pts == null) continue;
								if (pts.useMax_ < 5) continue;
								pts.useMax_ *= 3;
								pts.useNum_ *= 3;
								pts.advUseMax_ *= 3;
							}
						}
						// The slot index follows the member index, so null members or members
						// without a plane leave gaps. The enemy leader is set only when member 0
						// qualifies.
						gr.SetFrontUnit(u, n);
						if (g == 1 && n == 0)
						{
							gr.leader_ = u;
						}
					}
				}
				apdat_.field_.myGroup_ = groups_[0];
				// Status boxes are bound to player units by index; boxes beyond the player's unit
				// count get null.
				for (int g = 0; g < apdat_.statusBox_.Length; g++)
				{
					apdat_.statusBox_[g] = new StatusBox(g);
					if (g < groups_[0].units_.Length)
					{
						apdat_.statusBox_[g].SetUnit(groups_[0].units_[g]);
					}
					else
					{
						apdat_.statusBox_[g].SetUnit(null);
					}
				}
			}
			game.field.FieldGroup enemyGroup = groups_[1];
			if (field_ != null)
			{
				field_.battleCount_++; 
				int level = 0;
				// The base count is clamped to at least 1. A script event value other than -1
				// replaces it afterwards, so that value is not clamped.
				int enemiesNum = AppData.ClampMin(field_.GetEnemiesNum(enemyGroup.IsBoss()) + groups_[0].GetEnemyIncrease(), 1);
				if (enemyGroup.battleScriptEvent_ != null)
				{
					if (enemyGroup.battleScriptEvent_.enemiesNum_ != -1)
					{
						enemiesNum = enemyGroup.battleScriptEvent_.enemiesNum_; 
					}
				}
				if (enemyGroup.battleScriptEvent_ != null)
				{
					level = enemyGroup.battleScriptEvent_.enemyLevelOffset_; 
				}
				int ut = enemyGroup.unitList_.Size();
				bool isExistMain = false;
				if (enemyGroup.GetMainUnit() != null && enemyGroup.GetMainUnit().fighter_.airplane_ != null)
				{
					isExistMain = true; 
				}
				// Random enemies are added only to reach enemiesNum, and never when the group already has
				// a main unit with an airplane.
				if (ut < enemiesNum && !isExistMain)
				{
					// For example, with enemiesNum 4 and one unit already listed, three random
					// enemies are added.
					int remainNum = enemiesNum - ut;
					int leaderIndex = -1;
					if (enemyGroup.GetLeader() != null && enemyGroup.GetLeader().fighter_.creature_ != null)
					{
						leaderIndex = enemyGroup.GetLeader().fighter_.creature_.id_; 
					}
					int[] enemies = field_.MakeRandomEnemies(enemyGroup.area_, remainNum, leaderIndex);
					Vector temp = new Vector();
					for (int t = 0; t < enemies.Length; t++)
					{
						temp.AddElement(apdat_.creatureData_[enemies[t]]); 
					}
					// Picks candidates at random without replacement; the loop stops early if the
					// candidates run out before remainNum reaches 0.
					while (remainNum > 0 && temp.Size() > 0)
					{
						int index = main.Util.Random(temp.Size());
						data.CreatureData cd = (data.CreatureData)temp.ElementAt(index);
						temp.RemoveElementAt(index); 
						--remainNum;
						int lv = 1;
						if (field_.quest_ != null)
						{
							lv = field_.quest_.level_; 
						}
						else
						{
							lv = field_.stage_.GetLevel(); 
						}
						// Only a positive offset raises the level. For example, quest level 10
						// with offset 2 gives 12, and with offset -3 it stays 10.
						if (level > 0)
						{
							lv += level;
						}
						Fighter f = new Fighter();
						// A creature is created as flying only when the group's area is not 2.
						f.Init(1, cd, lv, 100, (enemyGroup.area_ != 2) && cd.IsFlying(), 1);
						f.SetArea(enemyGroup.area_);
						f.SetShockRange();
						f.SetShapeParts();
						// Starting height depends on area: area 2 at 3000, flying units at 30 with
						// shockRange_[2] of 15, and ground units at 0.
						if (f.GetArea() == 2)
						{
							f.SetPosition(0, 0, 3000);
						}
						else if (f.IsFlying())
						{
							f.SetPosition(0, 0, 30);
							f.shockRange_[2] = 15;
						}
						else
						{
							f.SetPosition(0, 0, 0);
						}
						game.field.FieldUnit u = new game.field.FieldUnit();
						u.Init(2, f);
						index = -1;
						// The new unit goes into the first empty front slot, or to the rear when
						// every front slot is taken.
						for (int n = 0; n < enemyGroup.units_.Length; n++)
						{
							if (enemyGroup.units_[n] != null) continue;
							index = n;
							break;
						}
						if (index == -1)
						{
							enemyGroup.SetRearUnit(u);
						}
						else
						{
							enemyGroup.SetFrontUnit(u, index);
						}
					}
				}
				for (int g = 0; g < enemyGroup.units_.Length; g++)
				{
					game.field.FieldUnit u = enemyGroup.units_[g];
					if (u == null) continue;
					if (u.fighter_ == null) continue;
					if (u.fighter_.creature_ == null) continue;
					u.fighter_.creature_.ChangeState(1);
				}
				field_.randomEncount_++; 
			}
			this.battleResult_ = -1;
			this.battleResultFrame_ = 0;
			// Each group targets the other, which the debug block below relies on through target_.
			groups_[0].target_ = groups_[1];
			groups_[1].target_ = groups_[0];
			apdat_.ClearEffect3D();
			apdat_.ClearEffectObjects();
			for (int g = 0; g < groups_.Length; g++)
			{
				for (int n = 0; n < groups_[g].units_.Length; n++)
				{
					game.field.FieldUnit u = groups_[g].units_[n];
					if (u != null)
					{
						u.InitFukidashi(); 
					}
				}
			}
			main.zext.ZExtension.SetEnable(false);
			for (int n = 0; n < groups_[0].unitList_.Size(); n++)
			{
				game.field.FieldUnit u = (game.field.FieldUnit)groups_[0].unitList_.ElementAt(n);
				// Copies the four values of the fighter's domain rectangle into battleMapRect_ at
				// the start of the battle.
				JSystem.Arraycopy(u.fighter_.GetDomainRect(), 0, u.battleMapRect_, 0, 4);
			}
			game.field.FieldGroup eg = groups_[1];
			game.field.FieldUnit[] enemies_ = eg.units_;
			// Finds the bounding box of the occupied enemy grid slots. For example, slots at
			// columns 0 and 1 in one row give width_ 2 and height_ 1.
			int minX = int.MaxValue;
			int minY = int.MaxValue;
			int maxX = int.MinValue;
			int maxY = int.MinValue;
			for (int n = 0; n < enemies_.Length; n++)
			{
				if (enemies_[n] == null) continue;
				int xx = game.field.FieldUnit.GetXIndex(1, n);
				int yy = game.field.FieldUnit.GetYIndex(1, n);
				if (minX > xx)
				{
					minX = xx; 
				}
				if (maxX < xx)
				{
					maxX = xx; 
				}
				if (minY > yy)
				{
					minY = yy; 
				}
				if (maxY < yy)
				{
					maxY = yy; 
				}
			}
			eg.width_ = maxX - minX + 1;
			eg.height_ = maxY - minY + 1;
			unitCells_ = JTool.MakeArray<int[][]>(new int[] {4, 4});
			for (int n = 0; n < unitCells_[1].Length; n++)
			{
				int ux = game.field.FieldUnit.GetXIndex(1, n);
				int uy = game.field.FieldUnit.GetYIndex(1, n);
				// Each row is shifted right by CELL_OFFSET per row index to stagger it. A group
				// one column wide is pulled toward the middle by half a cell: right for column 0
				// and left for the other column.
				int x = VIEW_X + VIEW_W - CELL_W * 2 + ux * CELL_W + CELL_OFFSET * uy;
				int y = VIEW_Y + (CELL_H * uy);
				if (eg.width_ == 1)
				{
					if (ux == 0)
					{
						x += CELL_W / 2; 
					}
					else
					{
						x -= CELL_W / 2; 
					}
				}
				// A single-row group is centred vertically by half a cell. Otherwise row 0 moves
				// down 5 and the other row moves up 10.
				if (eg.height_ == 1)
				{
					if (uy == 0)
					{
						y += CELL_H / 2; 
					}
					else
					{
						y -= CELL_H / 2; 
					}
				}
				else
				{
					if (uy == 0)
					{
						y += 5; 
					}
					else
					{
						y -= 10; 
					}
				}
				int[] p = (int[])unitCells_[n];
				p[0] = x;
				p[1] = y;
			}
			// size2_[j][ii] marks whether enemy slot ii*2+j is occupied. checkPos runs from 0 to
			// 3, so enemies_ needs at least four slots. A full 2x2 group marks every cell.
			bool[][] size2_ = JTool.MakeArray<bool[][]>(new int[] {2, 2});
			for (int j = 0; j < size2_.Length; j++)
			{
				for (int ii = 0; ii < size2_[j].Length; ii++)
				{
					int checkPos = ii * 2 + j;
					if (enemies_[checkPos] != null)
					{
						size2_[j][ii] = true; 
					}
				}
			}
			if (eg.width_ == 2 && eg.height_ == 2)
			{
				Util.ArrayInit(size2_, true); 
			}
			// Each marked cell becomes an {ii, j} pair in reinforceIndicies_, in outer-j order.
			reinforceIndicies_ = new Vector();
			for (int c = 0; c < size2_.Length; c++)
			{
				for (int n = 0; n < size2_[c].Length; n++)
				{
					if (size2_[c][n])
					{
						reinforceIndicies_.AddElement(new int[] {n, c}); 
					}
				}
			}
			for (int n = 0; n < groups_[1].unitList_.Size(); n++)
			{
				game.field.FieldUnit u = (game.field.FieldUnit)groups_[1].unitList_.ElementAt(n);
				InitNewEnemyUnitToken(u);
			}
			ChangeState(STATE_ENCOUNT);
			// One viewport per VIEW_ constant below VIEW_END.
			viewportList_ = new game.field.Viewport[6];
			for (int n = 0; n < viewportList_.Length; n++)
			{
				viewportList_[n] = new game.field.Viewport(apdat_.field_);
			}
			ResetAllViewport();
			// Index 0 is the player view, 1 the enemy view and 2 a full-screen view. Cameras of
			// groups whose first unit is in area 2 start at height 3000, and others start at -20.
			commandView_ = new game.field.Viewport[3];
			for (int g = 0; g < 2; g++)
			{
				commandView_[g] = new game.field.Viewport(apdat_.field_);
				game.field.FieldUnit mainUnit = (game.field.FieldUnit)groups_[g].unitList_.FirstElement();
				if (mainUnit.fighter_.GetArea() == 2)
				{
					commandView_[g].Init(null, 0, 0, 100, 100, false, 0, 0, 3000, 0, true, game.field.Viewport.ViewTypes.Command);
				}
				else
				{
					commandView_[g].Init(null, 0, 0, 100, 100, false, 0, 0, -20, 0, true, game.field.Viewport.ViewTypes.Command);
				}
				if (g == 0)
				{
					commandView_[g].dir_ = 1; 
				}
				else
				{
					commandView_[g].dir_ = 0; 
				}
				// Uses the slowest battle move speed revise in the group, scaled by 8/100 with
				// integer division and negated for the enemy. For example, revises 50 and 30 give
				// 30*8/100 = 2, so the enemy gets -2.
				int slow = 0;
				for (int n = 0; n < groups_[g].unitList_.Size(); n++)
				{
					mainUnit = (game.field.FieldUnit)groups_[g].unitList_.ElementAt(n);
					int revise = mainUnit.fighter_.GetBattleMoveSpeedRevise();
					if (n == 0 || revise < slow)
					{
						slow = revise; 
					}
				}
				slow = (slow * 8) / 100;
				if (g == 1)
				{
					slow = -slow; 
				}
				if (g == 0)
				{
					// The player view is BORDERLEFT_WIDTH wide and starts hidden. The enemy view
					// spans the game width and stops above the command box.
					commandView_[g].SetViewportRect(VIEW_X, VIEW_Y, BORDERLEFT_WIDTH, VIEW_H);
					commandView_[g].SetVisible(false);
				}
				else
				{
					commandView_[g].SetViewportRect(VIEW_X, VIEW_Y, view_.GetGameWidth(), view_.GetGameHeight() - CMDBOX_HEIGHT - VIEW_Y); 
				}
				commandView_[g].scrollSpeed_ = slow;
			}
			commandView_[2] = new game.field.Viewport(apdat_.field_);
			commandView_[2].Init(null, 0, 0, 100, 100, false, 0, 0, 0, 0, true, game.field.Viewport.ViewTypes.Command);
			commandView_[2].SetViewportRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			for (int n = 0; n < 2; n++)
			{
				game.field.Viewport vp = commandView_[n];
				// Raises both group cameras by half of any game height beyond 240; a height of 320
				// adds 40.
				vp.SetCamera(vp.camera_[0], vp.camera_[1], vp.camera_[2] + ((view_.GetGameHeight() - 240) / 2));
			}
			// apdat_.viewportList_ gets the same viewport objects, not new ones.
			apdat_.viewportList_ = new Vector();
			for (int n = 0; n < viewportList_.Length; n++)
			{
				apdat_.viewportList_.AddElement(viewportList_[n]); 
			}
			for (int g = 0; g < groups_.Length; g++)
			{
				for (int n = 0; n < groups_[g].unitList_.Size(); n++)
				{
					game.field.FieldUnit u = (game.field.FieldUnit)groups_[g].unitList_.ElementAt(n);
					if (u == null) continue;
					// The active gauge starts at enchant potence 46 as a percentage of 10000; for
					// example, 25 gives 2500.
					u.activeGauge_ = 10000 * u.fighter_.enchantPotence_[46].GetNumber() / 100;
					Util.ArrayInit(u.fighter_.enchantCount_, (byte)0);
					u.skipTurn_ = false;
					u.turnCount_ = 0;
					if (u.fighter_.airplane_ != null)
					{
						u.fighter_.SetVapour(u.fighter_.airplane_.GetData().Check(4));
					}
					if (u.fighter_.airplane_ != null)
					{
						Parts[] pts = u.fighter_.airplane_.parts_[1];
						for (int m = 0; m < pts.Length; m++)
						{
							if (pts[m] != null)
							{
								pts[m].autoReload_ = 0; 
							}
						}
					}
					u.fighter_.lastArms_ = null;
					u.fighter_.enchantFrame_ = 0;
					u.fighter_.enchantSlideFrame_ = 0;
					if (u.fighter_.enchants_.Size() > 0)
					{
						// Units that already have enchants start with enchantFrame_ at 100 instead
						// of 0.
						u.fighter_.enchantFrame_ = 100; 
					}
					u.Ready();
				}
			}
			// Set to the lowest status 3 among enemy units; it stays int.MaxValue if the enemy
			// list is empty.
			field_.turnBaseSpeed_ = int.MaxValue;
			for (int n = 0; n < groups_[1].unitList_.Size(); n++)
			{
				game.field.FieldUnit u = (game.field.FieldUnit)groups_[1].unitList_.ElementAt(n);
				int sp = u.fighter_.GetStatus(3);
				if (sp < field_.turnBaseSpeed_)
				{
					field_.turnBaseSpeed_ = sp;
				}
			}
			// beginMembers_ records the player units that are in front when the battle starts.
			Vector frontUnits = new Vector();
			for (int n = 0; n < groups_[0].units_.Length; n++)
			{
				game.field.FieldUnit u = groups_[0].units_[n];
				if (u == null) continue;
				if (!u.IsExistFront()) continue;
				frontUnits.AddElement(u);
			}
			beginMembers_ = new game.field.FieldUnit[frontUnits.Size()];
			for (int n = 0; n < beginMembers_.Length; n++)
			{
				beginMembers_[n] = (game.field.FieldUnit)frontUnits.ElementAt(n);
			}
			// Enemies sharing a creature id get suffixes A, B, C and so on in list order. The
			// second pass clears the name of any id that occurs once, so a lone creature keeps no
			// suffixed name.
			creaturesCount_ = new int[apdat_.creatureData_.Length];
			for (int n = 0; n < groups_[1].unitList_.Size(); n++)
			{
				game.field.FieldUnit u = (game.field.FieldUnit)groups_[1].unitList_.ElementAt(n);
				if (u == null) continue;
				if (u.fighter_.creature_ == null) continue;
				u.token_.name_ = u.fighter_.name_ = u.fighter_.creature_.name_ + " " + (((char)(65 + creaturesCount_[u.fighter_.creature_.id_]))); 
				creaturesCount_[u.fighter_.creature_.id_]++;
			}
			for (int n = 0; n < groups_[1].unitList_.Size(); n++)
			{
				game.field.FieldUnit u = (game.field.FieldUnit)groups_[1].unitList_.ElementAt(n);
				if (u == null) continue;
				if (u.fighter_.creature_ == null) continue;
				if (creaturesCount_[u.fighter_.creature_.id_] == 1)
				{
					u.fighter_.name_ = u.token_.name_ = null; 
				}
			}
			int dropId = -1;
			int dropNum = 0;
			// A quest drop takes precedence over an event drop. The flag goes on the leader, or on
			// the main unit if there is no leader.
			if (enemyGroup.battleScriptQuest_ != null && enemyGroup.battleScriptQuest_.data_.dropItem_ != -1)
			{
				dropId = enemyGroup.battleScriptQuest_.data_.dropItem_;
				dropNum = enemyGroup.battleScriptQuest_.data_.dropItemNum_;
			}
			else if (enemyGroup.battleScriptEvent_ != null && enemyGroup.battleScriptEvent_.item_ != -1)
			{
				dropId = enemyGroup.battleScriptEvent_.item_;
				dropNum = enemyGroup.battleScriptEvent_.itemNum_;
			}
			if (dropId != -1)
			{
				game.field.FieldUnit u = enemyGroup.GetLeader();
				if (u == null)
				{
					u = enemyGroup.GetMainUnit(); 
				}
				if (u != null)
				{
					u.isDroppedItem_ = true; 
				}
			}
			startMoveUnit_ = true;
			int movers = 0;
			for (int g = 0; g < groups_[1].units_.Length; g++)
			{
				game.field.FieldUnit u = groups_[1].units_[g];
				if (u == null) continue;
				if (u.fighter_.creature_ != null)
				{
					if (u.fighter_.creature_.Check(16))
					{
						startMoveUnit_ = false; 
					}
				}
				if (u.token_.GetBattleMoveSpeedRevise() > 0)
				{
					movers++; 
				}
			}
			if (movers == 0)
			{
				startMoveUnit_ = false; 
			}
			// Without the opening move, the enemy camera keeps its height in startCameraH_ and is
			// moved to x -150.
			if (!startMoveUnit_)
			{
				startCameraH_ = commandView_[1].camera_[2];
				commandView_[1].camera_[0] = -150; 
			}
			// Turn order is computed before the turn objects are rebuilt into a fresh list.
			UpdateTurnOrder();
			showTurnObjects_ = true;
			pauseTurnObjects_ = false;
			this.turnObjects_ = new Vector();
			UpdateTurnObjects();
			cmdBox_ = CommandBox.GetInstance();
			cmdBox_.Init(1);
			cmdBox_.SetMode(4);
			if (kairo.common.cfg.Config.DEBUG)
			{
				for (int g = 0; g < groups_.Length; g++)
				{
					game.field.FieldGroup fg = groups_[g];
					for (int n = 0; n < fg.units_.Length; n++)
					{
						game.field.FieldUnit u = fg.units_[n];
						if (u == null) continue;
						Fighter f = u.fighter_;
						int support = f.GetStatus(5);
						int dpow = 0;
						if (f.airplane_ != null)
						{
							for (int m = 0; m < f.airplane_.parts_[1].Length; m++)
							{
								int dp = f.GetAttackPower(((game.field.FieldUnit)fg.target_.unitList_.FirstElement()).fighter_, f.airplane_.parts_[1][m], null, null);
								if (dp > dpow)
								{
									dpow = dp; 
								}
							}
						}
						else
						{
							for (int c = 0; c < f.creature_.actionData_.Length; c++)
							{
								int dp = f.GetAttackPower(((game.field.FieldUnit)fg.target_.unitList_.FirstElement()).fighter_, null, f.creature_.actionData_[c], null);
								if (dp > dpow)
								{
									dpow = dp; 
								}
								int[] hr = f.GetHitPower(((game.field.FieldUnit)fg.target_.unitList_.FirstElement()).fighter_, null, f.creature_.actionData_[c], null);
								int sprt = hr[0];
								if (sprt > support)
								{
									support = sprt; 
								}
							}
						}
					}
				}
			}
			// Draws one full frame and every status box into a buffer of game size. The delegate
			// catches any exception and returns true.
			imgBuffer_ = bririlin.unity.ui.Image.CreateImage(view_.GetGameWidth(), view_.GetGameHeight(), bririlin.unity.ui.Image.Format.R8G8B8A8, bririlin.unity.ui.Image.Filter.Auto);
			Offscreen.Render(imgBuffer_, delegate(bririlin.unity.ui.Graphics g, Offscreen offscreen)
			{
				try
				{
					_draw(g);
					for (int n = 0; n < apdat_.statusBox_.Length; n++)
					{
						StatusBox sb = apdat_.statusBox_[n];
						sb.Draw(g, 0, 0, 0, false, -1, false);
					}
				}
				catch (System.Exception)
				{ 
				}
				return true;
			});
			// Touch and special-button flags are reset, with -1 in TouchRecovery.
			SpecialButtonEnable = false;
			TouchCardReset = false;
			TouchRecovery = -1;
			return true;
		}
		/// <summary>
		/// Layout for the left pane's offscreen: FRIENDVIEW_RIGHT wide and VIEW_H high, with a
		/// static filter.
		/// </summary>
		void GetLayoutLeft(out int width, out int height, out bririlin.unity.ui.Image.Format format, out bririlin.unity.ui.Image.Filter filterMode)
		{
			width = FRIENDVIEW_RIGHT;
			height = VIEW_H;
			format = bririlin.unity.ui.Image.Format.R8G8B8A8;
			filterMode = bririlin.unity.ui.Image.Filter.Static;
		}
		/// <summary>
		/// Returns true only after drawing commandView_[0]. It skips drawing in photo and battle
		/// states, and when the offscreen already has content while the form is inactive.
		/// </summary>
		bool DynamicRenderLeft(bririlin.unity.ui.Graphics g, Offscreen offscreen)
		{
			if (this.state_ == STATE_PHOTO || this.state_ == STATE_BATTLE)
			{
				return false;
			}
			if (!offscreen.IsEmpty && !IsActive())
			{
				return false;
			}
			RenderViewport(g, commandView_[0], 0, 0, false);
			return true;
		}
		private Offscreen offscreen_;
		private Offscreen offEnemy_;
		private Offscreen offLeft_;
		private const int VIEW_FROM_SKY = 0;
		private const int VIEW_FROM_LAND = 1;
		private const int VIEW_FROM_MARINE = 2;
		private const int VIEW_TO_SKY = 3;
		private const int VIEW_TO_LAND = 4;
		private const int VIEW_TO_MARINE = 5;
		private const int VIEW_END = 6;
		private game.field.Viewport[] viewportList_;
		public game.field.Viewport[] commandView_;
		private bool dropedSilverTool_;
		private int debugKeyCount_;
		public const int SCR_WAIT = 0;
		public const int SCR_MESSAGE = 1;
		public const int SCR_CLRMSG = 2;
		public const int SCR_MSGWAIT = 3;
		public const int SCR_MSGPUSH = 4;
		public const int SCR_SE = 5;
		public const int SCR_NOTICE = 6;
		public const int SCR_COMMAND_BOX = 7;
		public const int SCR_FIGHTER_STATE = 8;
		public const int SCR_ADD_ENCHANT = 9;
		public const int SCR_DEL_ENCHANT = 10;
		public const int SCR_EVENT = 11;
		public const int SCR_TURNEND = 12;
		public const int SCR_TURNOBJ_WAIT = 13;
		public const int SCR_FOCUS = 14;
		public const int SCR_STATE = 15;
		public const int SCR_TURNOBJ_SHOW = 16;
		public const int SCR_TURNOBJ_PAUSE = 17;
		public const int SCR_USE_CARD = 18;
		public const int SCR_SKILL = 19;
		public const int SCR_EFFECT = 20;
		public const int SCR_THROW_CARD = 21;
		public const int SCR_ENCHANT = 22;
		public const int SCR_LEAVE = 23;
		public const int SCR_CHANGE_RESULT = 24;
		public const int SCR_BATTLE_MODE = 25;
		public const int SCR_PROCESS_BATTLE_SCRIPT = 26;
		public const int SCR_CRASH_WAIT = 27;
		public const int SCR_USE_AURA = 28;
		public const int SCR_ADD_AURAGAUGE = 29;
		public const int SCR_FUKIDASHI = 30;
		public const int SCR_OPENSEED = 31;
		public const int SCR_WAIT_CMDBOX = 32;
		public const int SCR_STATUS_BOX = 33;
		public const int SCR_PARALLEL_SCRIPT = 34;
		private int insertScriptIndex_ = -1;
		private Vector parallelScriptGroup_;
		private bool parallelScriptExecute_;
		private object[] parallelScriptExecuteArgument_;
		public int fastMode_;
		private int fpsTotal_;
		private int fpsCount_;
		private long fpsTimeTotal_;
		private long fpsTimeCount_;
		private int scrollValue_;
		private int[][] aiLockOn_;
		private int fadeFrame_;
		private int fadeType_;
		private int fadeState_;
		public game.field.FieldUnit actUnit_;
		public game.field.FieldUnit[] actTarget_;
		public Vector scriptGroups_;
		private game.field.BattleTarget battleTarget_;
		private int[] creaturesCount_;
		private game.field.ScriptObject viewChange_;
		private bool viewChangeFadeIn_;
		private int viewChangeFadeInFrame_;
		private int viewChangeFadeInLength_;
		public Vector script_ = new Vector();
		public Vector turnObjects_ = new Vector();
		/// <summary>
		/// Init resets battleResult_ to BATTLERESULT_NONE and battleResultFrame_ to 0.
		/// </summary>
		public const int BATTLERESULT_NONE = -1;
		public const int BATTLERESULT_WIN = 0;
		public const int BATTLERESULT_DESTROY = 1;
		public const int BATTLERESULT_RETREAT = 2;
		public const int BATTLERESULT_FAILED_ESCORT = 3;
		public const int BATTLERESULT_TIMELIMIT = 4;
		public int battleResult_;
		public int battleResultFrame_;
		public int noticeFrame_;
		public String noticeText_;
		public bool noticeWarn_;
		/// <summary>
		/// TURNOBJ_END equals the number of TURNOBJ_ index constants before it.
		/// </summary>
		public const int TURNOBJSTATE_NORMAL = 0;
		public const int TURNOBJSTATE_REMOVE = 1;
		public const int TURNOBJSTATE_INSERT = 2;
		public const int TURNOBJ_X = 0;
		public const int TURNOBJ_Y = 1;
		public const int TURNOBJ_STATE = 2;
		public const int TURNOBJ_FRAME = 3;
		public const int TURNOBJ_END = 4;
		public int turnObjectHead_;
		public int turnObjectHeadWait_;
		public bool showTurnObjects_;
		public bool pauseTurnObjects_;
		public const int TURNOBJWIDTH = 37;
		public const int TURNOBJHEIGHT = 16;
		public const int PUNITLOGTYPE_DAMAGE = 0;
		public const int PUNITLOGTYPE_EVADE = 1;
		public const int PUNITLOGTYPE_SHIELD = 2;
		public const int PUNITLOGTYPE_CRASH = 3;
		public const int PUNITLOG_TYPE = 0;
		public const int PUNITLOG_VALUE = 1;
		public const int PUNITLOG_CRITICAL = 2;
		public const int PUNITLOG_EFFECTIVE = 3;
		public const int PUNITLOG_SHOWMSG = 4;
		public const int PUNITLOG_END = 5;
		/// <summary>
		/// An 8x3 integer array built at construction.
		/// </summary>
		private int[][] hitRatio_ = JTool.MakeArray<int[][]>(new int[] {8, 3});
		public Vector passiveActionGroups_;
		public game.field.FieldUnit[] passiveUnit_;
		public Vector[] passiveUnitLog_;
		public bool passiveLogMsg1_;
		public Vector reinforseMoveUnits_;
		public Vector reinforseStandUnits_;
		public Vector reinforceIndicies_;
		private Vector unitOrderImages_ = new Vector();
		private JThread th_;
		internal long lastKeyTime_;
		internal long diffKeyTime_;
	}
}
