/*
 * Plays a short runway cutscene in one of two modes: a single delivered plane lands, rolls and
 * stops, or the battle team's planes line up, roll, lift off and leave the screen. Init builds
 * every piece of scenery and crowd as a flat int array in objects_. It also registers the scene's
 * fighters in the shared apdat_.fighters_ list, and fighters_ keeps one small state record per
 * fighter. Each Update runs one or more _update steps, which move the fighters, camera, objects
 * and engine volumes. The offscreen callback then rebuilds the z-sorted draw list from the camera
 * offset, and Draw blits it with the opening and fade effects. When the fade ends, the form pops,
 * changes to the field form or goes to battle, and Finish removes the fighters it added.
 */
using UnityEngine;
using main;
using data;
using bririlin.unity.form;

namespace form
{
public class RunwayForm : MyFormBase
{
	/// <summary>
	/// Scene kind, chosen by the one-argument constructor and read in Init, the update step and
	/// drawing.
	/// </summary>
	public const int TYPE_DELIVER = 0;
	public const int TYPE_TAKEOFF = 1;

	public int type_;
	public int frame_;
	/// <summary>
	/// Takeoff pilots, filled in Init from the battle team and the arena team.
	/// </summary>
	public Character[] pilots_;
	/// <summary>
	/// Plane shown in the delivery scene; must be set before Init runs with TYPE_DELIVER.
	/// </summary>
	public game.Airplane airplane_;
	/// <summary>
	/// When set, Finish stores its chara_ in save slot 6 and runs its script after the form closes.
	/// </summary>
	public game.DelayEvent delayEvent_;
	/// <summary>
	/// Frames since the form opened; below 10 the opening reveal is drawn and CheckMainWindow
	/// returns false.
	/// </summary>
	int openFrame_;
	bool firstDeliver_;
	/// <summary>
	/// -1 while the delivery is still running; 0 starts the closing count, 1 fires the events and
	/// 10 starts the fade.
	/// </summary>
	int deliverEndFrame_;
	bool deliverSkip_;

	/// <summary>
	/// Values stored in OBJ_TYPE; each selects an update rule in UpdateObject and a culling rule in
	/// RenderObject.
	/// </summary>
	public const int OBJTYPE_RESRUNWAY = 0;
	public const int OBJTYPE_CHARA = 1;
	public const int OBJTYPE_SMOKE = 2;
	public const int OBJTYPE_SMOKE2 = 3;
	public const int OBJTYPE_CREW = 4;

	public const int CREWID_BRAKE = 0;
	public const int CREWID_GO = 1;
	public const int CREWID_RUN = 2;
	public const int CREWID_STOP = 3;


	/// <summary>
	/// Slot indices inside each object array; every object is an int[OBJ_END] built by AddObject.
	/// </summary>
	const int OBJ_TYPE = 0;
	const int OBJ_ID = 1;
	const int OBJ_X = 2;
	const int OBJ_Y = 3;
	const int OBJ_H = 4;
	/// <summary>
	/// Velocities are kept as hundredths, so a vx of -7 is stored as -700 and moved by -7 per
	/// frame.
	/// </summary>
	const int OBJ_VX = 5;
	const int OBJ_VH = 6;
	const int OBJ_SEB = 7;
	const int OBJ_FRAME = 8;
	const int OBJ_MODE = 9;
	const int OBJ_COUNT = 10;
	/// <summary>
	/// Parallax percentage: 100 moves with the camera, 20 moves one fifth as far.
	/// </summary>
	const int OBJ_SCROLL = 11;
	const int OBJ_DEPTH = 12;
	const int OBJ_ROTATE = 13;
	const int OBJ_SCALE = 14;
	const int OBJ_END = 15;
	/// <summary>
	/// Holds every scenery, crowd, smoke and crew array; UpdateObject removes expired smoke and
	/// off-screen takeoff crew from it.
	/// </summary>
	java.util.Vector objects_;

	/// <summary>
	/// Slot indices of each fighters_ record.
	/// </summary>
	const int FIGHTER_ID = 0;
	/// <summary>
	/// Phase of the fighter: delivery uses 0 approach, 1 landing, 2 stopped; takeoff uses 0
	/// waiting, 1 rolling, 2 climbing.
	/// </summary>
	const int FIGHTER_MODE = 1;
	const int FIGHTER_FRAME = 2;
	/// <summary>
	/// Touchdown dip counter: 0 is idle, otherwise it steps 1..9 and wraps to 0.
	/// </summary>
	const int FIGHTER_SUBDUCTION = 3;
	/// <summary>
	/// World x at which the last tire smoke puff was placed during takeoff.
	/// </summary>
	const int FIGHTER_SMOKE_OLD = 4;
	const int FIGHTER_DRIVE_FRAME = 5;
	const int FIGHTER_LANDING_FRAME = 6;
	const int FIGHTER_END = 7;

	/// <summary>
	/// One record per entry of createFighters_, in the same order.
	/// </summary>
	int[][] fighters_;
	/// <summary>
	/// Fighters this form created and added to apdat_.fighters_, so Finish can remove exactly
	/// these.
	/// </summary>
	java.util.Vector createFighters_;

	public float camX_;
	public float camY_;
	public float camSpeedX_;
	public float camSpeedY_;
	/// <summary>
	/// Takeoff camera phase: 0 scrolls right to x 0, 1 follows the lead fighter.
	/// </summary>
	public int camMode_;
	public int camFrame_;
	/// <summary>
	/// 0 until every fighter has left the right edge, then counts up to 10 before the scene ends.
	/// </summary>
	public int finFrame_;

	const int LANDING_POINT = 2150;
	const int TAKEOFF_POINT = 800;

	/// <summary>
	/// Loudest engine level, 0..255, computed each step and passed to UpdateDriveSound.
	/// </summary>
	public int propellerVolume_;
	public int jetVolume_;

	/// <summary>
	/// Screen rectangle refreshed in MakeZObjects.
	/// </summary>
	public int[] i4_ = new int[4];

	bririlin.unity.graphics.Offscreen offscreen_;
	int fadeFrame_;
	/// <summary>
	/// -1 when no fade is running; SetFade sets it to 1.
	/// </summary>
	int fadeType_;

	const int THSTATE_NONE = 0;
	const int THSTATE_RUN = 1;
	const int THSTATE_OK = 2;
	const int THSTATE_NG = 3;

	java.lang.JThread th_;
	System.Exception thExp_;
	int thState_;

	const int THMODE_CONSORT = 0;
	const int THMODE_DEPARTURE = 1;
	int thMode_;
	object thResult_;

	string[] downloadAirplaneResourceFiles_;


	/// <summary>
	/// The value 7 goes to the base form constructor.
	/// </summary>
	public RunwayForm() : base(7)
	{
	}

	public RunwayForm(int type) : this()
	{
		type_ = type;
	}

	public override string ToString()
	{
		return "RunwayForm:" + type_;
	}

	/// <summary>
	/// Resets the per-run state, then builds the delivery or takeoff scene. After that it creates
	/// one fighters_ record per created fighter and the offscreen renderer that later calls
	/// DynamicRender.
	/// </summary>
	public override bool Init()
	{
		base.Init();

		th_ = null;
		thState_ = THSTATE_NONE;

		createFighters_ = new java.util.Vector();

		camX_ = 0;
		camY_ = 0;
		loopCounter_ = 0;
		frame_ = 0;
		openFrame_ = 0;
		objects_ = new java.util.Vector();
		propellerVolume_ = 0;
		jetVolume_ = 0;
		fadeType_ = -1;

		// Takes the runway images into use; Finish releases them with UnuseAllImages.
		apdat_.resRunway_.UseAllImages();

		if (type_ == TYPE_DELIVER)
		{
			// The delivery pilot is character 12, and save slots 51 and 52 supply its emblems.
			Character pilot = apdat_.characters_[12];
			pilot.bodyEmblem_ = (int)apdat_.save_.ints[51];
			pilot.wingEmblem_ = (int)apdat_.save_.ints[52];

			game.Fighter fighter = new game.Fighter();
			fighter.Init(0, airplane_, 1, pilot, 0, 100, 200, true, 1);
			fighter.speed_ = 20;
			createFighters_.AddElement(fighter);
			apdat_.fighters_.AddElement(fighter);

			// The camera starts 2 px per frame slower than the plane, so the plane gains on it
			// while both move left.
			camSpeedX_ = fighter.speed_ - 2;

			int space = 40;
			int[] rc = fighter.GetRenderRect();
			// Horizontal gap between the plane's start just past the right edge plus 40 and the x
			// that centres it on screen x 120. The next line divides it by the 2 px per frame
			// closing speed to get the frames needed.
			float diff = 240 - rc[0] + space - (120 - rc[0] - rc[2] / 2);
			int frame = (int)(diff / (fighter.speed_ - camSpeedX_));
			// The runway must reach past LANDING_POINT by the distance the plane flies in those
			// frames, plus 40.
			int width = LANDING_POINT + (int)(frame * fighter.speed_) + 40;

			int runwayW = apdat_.resRunway_.seb[3].GetBoundingRect(0)[2];
			int runwayH = 180;

			// Lower runway strip, tiled by the width of frame 0 of image set 3; fixed depths keep
			// the strip layers in a set order among themselves.
			for (int i = 0; i < width; i += runwayW)
			{
				AddObject(OBJTYPE_RESRUNWAY, 0, i, 240, 0, 0, 0, 3, 0, 100, -2000000);
			}

			runwayW = apdat_.resRunway_.seb[2].GetBoundingRect(0)[2];

			for (int i = 0; i < width; i += runwayW)
			{
				AddObject(OBJTYPE_RESRUNWAY, 0, i, 240 - runwayH, 0, 0, 0, 2, 0, 100, -2000001);
			}

			// The plane starts just beyond the runway's right end at height 120 and flies leftward
			// through the scene.
			fighter.SetPosition(width - rc[0] + space, 183, 120);

			camX_ = width - 240;

			// Crowd figures are spread over the whole runway at y 62 to 71, with a random id that
			// is also used as the image frame.
			int nCharaCnt = 20 + Util.Random(6);

			for (int i = 0; i < nCharaCnt; i++)
			{
				int x = 240 + Util.Random(width - 240);
				int y = Util.Random(10);
				int c = Util.Random(4);
				y += 62;
				AddObject(OBJTYPE_CHARA, c, x, y, 0, 0, 0, 1, c);
			}

			// Three brake crew near the left end of the runway and stop crew every 1000 px;
			// UpdateObject keeps them frozen until the camera nears them.
			AddObject(OBJTYPE_CREW, 0, 20, 160, 0, 0, 0, 5, 0);
			AddObject(OBJTYPE_CREW, 0, 80, 150, 0, 0, 0, 5, 0);
			AddObject(OBJTYPE_CREW, 0, 140, 140, 0, 0, 0, 5, 0);
			AddObject(OBJTYPE_CREW, 3, 1000, 140, 0, 0, 0, 7, 0);
			AddObject(OBJTYPE_CREW, 3, 2000, 140, 0, 0, 0, 7, 0);
			AddObject(OBJTYPE_CREW, 3, 3000, 140, 0, 0, 0, 7, 0);

			deliverEndFrame_ = -1;
			deliverSkip_ = false;

			// Event 254 plays on the first delivery, and event 253 plays after it has been seen.
			firstDeliver_ = (apdat_.CheckAlreadyEvent(254) == false);

			apdat_.UpdateAirplaneImages(true);
		}
		else if (type_ == TYPE_TAKEOFF)
		{
			// left only moves down, to the leftmost plane minus 60, and right grows by -left, so
			// the scenery covers left..3800.
			int left = 0;
			int right = 3800;

			java.util.Vector pilotV = new java.util.Vector();
			// Team members without a plane are skipped, but every arena pilot is taken as is.
			for (int k = 0; k < apdat_.battleTeam_.Length; k++)
			{
				if (apdat_.battleTeam_[k] != null && apdat_.battleTeam_[k].plane_ != null)
				{
					pilotV.AddElement(apdat_.battleTeam_[k]);
				}
			}

			if (apdat_.battleArenaTeam_ != null)
			{
				for (int k = 0; k < apdat_.battleArenaTeam_.pilots_.Length; k++)
				{
					pilotV.AddElement(apdat_.battleArenaTeam_.pilots_[k]);
				}
			}

			pilots_ = new Character[pilotV.Size()];

			for (int i = 0; i < pilotV.Size(); i++)
			{
				pilots_[i] = (Character)pilotV.ElementAt(i);
			}

			java.util.Vector lineV = new java.util.Vector();
			java.util.Vector lineV2 = new java.util.Vector();

			// Groups fighters into rows of up to two. A plane with data flag 8 closes the partial
			// row and gets a row of its own. Example: A, B, C(flag 8), D gives rows [A,B], [C],
			// [D].
			for (int i = 0; i < pilots_.Length; i++)
			{
				Character pilot1 = pilots_[i];
				game.Airplane airplane = pilot1.plane_;
				AirplaneData ad = airplane.GetData();

				game.Fighter fighter = new game.Fighter();
				fighter.Init(0, pilot1.plane_, 0, pilot1, 100, 0, 200, true, 0);
				fighter.SetShapeParts();

				createFighters_.AddElement(fighter);
				apdat_.fighters_.AddElement(fighter);

				int nAddNum = 2;
				if (ad.Check(8))
				{
					if(lineV2.Size() > 0)
					{
						lineV.AddElement(lineV2);
						lineV2 = new java.util.Vector();
					}
					nAddNum = 1;
				}
				lineV2.AddElement(fighter);
				if (lineV2.Size() >= nAddNum)
				{
					lineV.AddElement(lineV2);
					lineV2 = new java.util.Vector();
				}
			}
			if(lineV2.Size() > 0)
			{
				lineV.AddElement(lineV2);
			}

			int ofY = -60;
			int ofX = 80;
			int ofBaseX = 100;

			for (int i = 0; i < lineV.Size(); i++)
			{
				lineV2 = (java.util.Vector)lineV.ElementAt(i);

				for (int j = 0; j < lineV2.Size(); j++)
				{
					game.Fighter fighter = (game.Fighter)lineV2.ElementAt(j);

					int[] rc = fighter.GetRenderRect();
					// Centres each plane's render rect on x 120. The very first plane is capped so
					// its right edge stays at or left of 230.
					int posX = 120 - rc[0] - rc[2] / 2;
					if (i == 0 && j == 0)
					{
						posX = AppData.ClampMax(posX, 230 - (rc[0] + rc[2]));
					}
					fighter.SetPosition(posX, 130, 0);
				}
			}
			// Pushes each row behind the previous one. diff is this row's right edge minus the
			// previous row's left edge plus 100, taken over the first two members (or the last one
			// in a single-plane row), and the whole row moves left by the largest diff. Because
			// maxDiff starts at 0, a row is never moved right.
			for (int i2 = 1; i2 < lineV.Size(); i2++)
			{
				lineV2 = (java.util.Vector)lineV.ElementAt(i2);
				java.util.Vector preLineVec = (java.util.Vector)lineV.ElementAt(i2 - 1);

				int maxDiff = 0;

				for (int j = 0; j < 2; j++)
				{
					game.Fighter preFighter = (game.Fighter)lineV2.ElementAt(AppData.ClampMax(j, (lineV2.Size() - 1)));
					game.Fighter fighter = (game.Fighter)preLineVec.ElementAt(AppData.ClampMax(j, (preLineVec.Size() - 1)));

					int[] preRc = preFighter.GetRenderRect();
					int[] rc = fighter.GetRenderRect();

					int preRealX = (int)preFighter.x_ + preRc[0] + preRc[2];
					int realX = (int)fighter.x_ + rc[0];
					int diff = preRealX - realX + ofBaseX;
					if (maxDiff < diff)
					{
						maxDiff = diff;
					}
				}
				for (int j = 0; j < lineV2.Size(); j++)
				{
					game.Fighter lineFighter = (game.Fighter)lineV2.ElementAt(j);
					lineFighter.x_ -= maxDiff;
				}
			}
			// Staggers the planes inside a row by j times the offsets. A flag-8 plane always gets
			// half offsets. The leftmost render edge minus 60 becomes the scene's left bound.
			for (int i = 0; i < lineV.Size(); i++)
			{
				lineV2 = (java.util.Vector)lineV.ElementAt(i);

				for (int j = 0; j < lineV2.Size(); j++)
				{
					game.Fighter preFighter = (game.Fighter)lineV2.ElementAt(j);
					int pOfY = j * ofY;
					int pOfX = j * ofX;
					if (preFighter.airplane_.GetData().Check(8))
					{
						pOfY = ofY / 2;
						pOfX = ofX / 2;
					}
					preFighter.SetPosition((int)preFighter.x_ + pOfY, (int)preFighter.y_ + pOfX, 0);
					int[] rc = preFighter.GetRenderRect();
					int left2 = (int)preFighter.x_ + rc[0] - 60;
					if (left2 < left)
					{
						left = left2;
					}
				}
			}

			right -= left;

			// The camera starts at that left bound. Camera mode 0 then scrolls it right until it
			// reaches x 0, where the rolling begins.
			camX_ = left;

			if (camX_ < 0)
			{
				camSpeedX_ = 5;
			}

			int runwayW = apdat_.resRunway_.seb[3].GetBoundingRect(0)[2];
			int runwayH = 180;

			for (int i = 0; i < right; i += runwayW)
			{
				int x = left + i;
				AddObject(OBJTYPE_RESRUNWAY, 0, x, 240, 0, 0, 0, 3, 0, 100, -2000000);
			}

			runwayW = apdat_.resRunway_.seb[2].GetBoundingRect(0)[2];
			int runwayLeft = left;

			// The upper strip stops at the first x at or past 1800. runwayLeft keeps that end and
			// becomes the left edge of the parallax layers below.
			for (; runwayLeft < 1800; runwayLeft += runwayW)
			{
				AddObject(OBJTYPE_RESRUNWAY, 0, runwayLeft, 240 - runwayH, 0, 0, 0, 2, 0, 100, -2000001);
			}

			int cloudfar = 5;

			// Five background layers from image set 4 with frame j. Lower scroll values move more
			// slowly and sit higher on screen, and layer 3 gets random extra gaps between its
			// tiles.
			for (int j = 0; j < cloudfar; j++)
			{
				int scroll = 100;
				int y = 240 - runwayH;
				if (j == 0)
				{
					scroll = 20;
					y -= 52;
				}
				else if (j == 1)
				{
					scroll = 25;
					y -= 40;
				}
				else if (j == 2)
				{
					scroll = 50;
					y -= 20;
				}
				else if (j == 3)
				{
					scroll = 50;
					y -= 20;
				}
				else if (j == 4)
				{
					scroll = 100;
				}

				// Converts a world x into layer space. Example: at scroll 50, world 1000 maps to
				// 500, and RenderObject shifts a scroll-50 object by half the camera offset, so it
				// shows at screen 0 when the camera is at 1000.
				int sleft = GetScrollPosition(runwayLeft, scroll);
				int sright = GetScrollPosition((left + right - 240), scroll) + 240;
				runwayW = apdat_.resRunway_.seb[4].GetBoundingRect(j)[2];
				int crr = 0;

				for (int i = sleft; i < sright; i += runwayW)
				{
					AddObject(OBJTYPE_RESRUNWAY, 0, i, y, 0, 0, 0, 4, j, scroll, -2000005);

					if (j == 3)
					{
						if (crr % 2 == 0)
						{
							i += Util.Random(60);
						}
						else
						{
							i += Util.Random(40);
						}
					}
					crr++;
				}
			}

			// Sky tiles from image set 0 at scroll 10, drawn at the lowest fixed depth of the
			// scene.
			runwayW = apdat_.resRunway_.seb[0].GetBoundingRect(0)[2];

			int scroll2 = 10;

			int sleft2 = GetScrollPosition(runwayLeft, scroll2);
			int sright2 = GetScrollPosition((left + right - 240), scroll2) + 240;

			for (int i = sleft2; i < sright2; i += runwayW)
			{
				AddObject(OBJTYPE_RESRUNWAY, 0, i, 0, 0, 0, 0, 0, 0, scroll2, -2000010);
			}

			int nCharaCnt = 20 + Util.Random(6);

			for (int i = 0; i < nCharaCnt; i++)
			{
				int x = (int)camX_ + Util.Random(right - (int)camX_);
				int y = Util.Random(10);
				int c = Util.Random(4);
				y += 62;
				AddObject(OBJTYPE_CHARA, c, x, y, 0, 0, 0, 1, c);
			}

			// Each plane may get up to three ground crew, each added only when Util.Random(3)
			// returns 0. They walk left at 7 px per frame and are drawn at 120 percent.
			for (int i = 0; i < createFighters_.Size(); i++)
			{
				game.Fighter fighter = (game.Fighter)createFighters_.ElementAt(i);
				int[] rc = fighter.GetRenderRect();
				int x = (int)(fighter.x_ + rc[0] + rc[2]);
				int y = (int)(fighter.y_);

				if (Util.Random(3) == 0)
				{
					int[] obj = AddObject(OBJTYPE_CREW, 2, x - 25, y - 15, 0, -7, 0, 6, 0);
					obj[OBJ_SCALE] = 120;
				}
				if (Util.Random(3) == 0)
				{
					int[] obj = AddObject(OBJTYPE_CREW, 2, x - 50, y + 15, 0, -7, 0, 6, 0);
					obj[OBJ_SCALE] = 120;
				}
				if (Util.Random(3) == 0)
				{
					int[] obj = AddObject(OBJTYPE_CREW, 2, x, y + 25, 0, -7, 0, 6, 0);
					obj[OBJ_SCALE] = 120;
				}
			}

			game.Fighter fighter2 = (game.Fighter)createFighters_.FirstElement();
			int[] rc3 = fighter2.GetRenderRect();
			int x3 = (int)(fighter2.x_ + rc3[0] + rc3[2]);
			int y3 = (int)(fighter2.y_);

			// A single CREWID_GO crew in front of the first created plane. UpdateTakeoff sets its
			// frame to 1 when the first plane starts moving.
			int[] objR = AddObject(OBJTYPE_CREW, 1, x3 - 10, y3 + 20, 0, 0, 0, 8, 0);
			objR[OBJ_SCALE] = 120;

			apdat_.UpdateAirplaneImages(false);
		}
		// FIGHTER_ID stores each fighter's index in apdat_.fighters_, so that list must not be
		// reordered while the form is open.
		fighters_ = java.util.JTool.MakeArray<int[][]>(createFighters_.Size(), FIGHTER_END);

		for (int i = 0; i < createFighters_.Size(); i++)
		{
			int[] fct = fighters_[i];
			fct[FIGHTER_ID] = apdat_.fighters_.IndexOf(createFighters_.ElementAt(i));
			fct[FIGHTER_MODE] = 0;
		}

		// Clears the shared object list before this scene fills the z-sort list itself.
		apdat_.objects_.RemoveAllElements();
		main.zext.ZExtension.SetEnable(false);

		SetSoftlabel();

		// The offscreen image gets the game view size from GetLayoutMethod and is redrawn through
		// DynamicRender.
		offscreen_ = bririlin.unity.graphics.Offscreen.CreateOffscreen(DynamicRender, null, GetLayoutMethod, 0, 1);

		return true;
	}

	void GetLayoutMethod(out int width, out int height, out bririlin.unity.ui.Image.Format format, out bririlin.unity.ui.Image.Filter filterMode)
	{
		width = view_.GetGameWidth();
		height = view_.GetGameHeight();
		format = bririlin.unity.ui.Image.Format.A8R8G8B8;
		filterMode = bririlin.unity.ui.Image.Filter.Linear;
	}

	/// <summary>
	/// Returns false only when the offscreen already holds an image and the form is not active.
	/// Otherwise it clears the z-sort list, rebuilds it from the current camera, sorts buckets 0..4
	/// and draws them.
	/// </summary>
	bool DynamicRender(bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen)
	{
		if(!offscreen.IsEmpty && !Active()) return false;
		
		apdat_.ClearZSortObjects();
		MakeZObjects();

		for (int i = 0; i < 5; i++)
		{
			apdat_.Zsort(i, 0);
		}

		apdat_.DrawZSortObjects(g, 0, bririlin.unity.util.BitUtil.Off(-1, 1), false);

		return true;
	}

	public override bool Update()
	{
		base.Update();
		
		// At 10 fps or below, two steps run per call, so the scene keeps about the same pace in
		// real time.
		int tr = 1;
		if (formMan_.GetTargetFps() <= 10)
		{
			tr = 2;
		}

		int bgmIndex = 19;
		apdat_.PlayBgm(bgmIndex);

		int num = 1;
		// In debug builds, holding key 16 runs 20 steps per call, and also holding key 32 runs
		// 400.
		if (kairo.common.cfg.Config.DEBUG && canvas_.CheckKeyState(16)) { num = 20; if (canvas_.CheckKeyState(32)) { num = 20 * 20; } }
		for (int i = 0; i < (num * tr); i++) 
		{
			// Stops the extra steps as soon as another form is on top, for example after a step
			// has changed the form.
			if (apdat_.IsTopForm(this) == false) { break; }
			_update(i);
		}

		loopCounter_ = (loopCounter_ + 1) % int.MaxValue;

		UpdateDriveSound(apdat_.resSound_.sound[13], propellerVolume_);
		UpdateDriveSound(apdat_.resSound_.sound[12], jetVolume_);

		return true;
	}

	/// <summary>
	/// Scales volume by system setting slot 4. Example: setting 2 turns 200 into 200*2*51/255 = 80,
	/// and setting 5 leaves it unchanged. Sound 13 keeps playing even at zero volume, while the
	/// other sound is stopped at zero and restarted once it is audible again.
	/// </summary>
	void UpdateDriveSound(bririlin.unity.ui.SoundBase sound, int volume)
	{
		bool isHelicopter = sound == apdat_.resSound_.sound[13];
		volume = (volume * (int)apdat_.sysSave_.ints[4] * 51) / 255;
		volume = AppData.Clamp(volume, 0, 255);
		bool isMute = (int)apdat_.sysSave_.ints[4] == 0;
		bririlin.unity.ui.SoundPlayer player = bririlin.unity.ui.SoundPlayer.GetInstance();

		if (sound.GetState() == 2)
		{
			if (volume <= 0 && !isHelicopter)
			{
				player.Stop(sound);
			}
			else
			{
				sound.SetVolume(volume, isMute);
			}
		}
		else if (volume > 0 || isHelicopter)
		{
			player.Play(sound);
			sound.SetVolume(volume, isMute);
		}
	}

	/// <summary>
	/// Advances the scene by one frame. Calls after the first are skipped when this form is no
	/// longer on top.
	/// </summary>
	bool _update(int frameCount)
	{
		if (frameCount > 0 && formMan_.GetTopForm() != this) { return false; }

		frame_ = (frame_ + 1) % int.MaxValue;
		openFrame_++;

		if (type_ == TYPE_DELIVER)
		{
			UpdateDeliver();
		}
		else if (type_ == TYPE_TAKEOFF)
		{
			UpdateTakeoff();
		}

		apdat_.UpdateVapour();

		// The fade runs for 21 steps, then ends the scene. Takeoff goes to battle when an arena
		// team exists and to the field form otherwise, and delivery pops back.
		if (fadeType_ != -1)
		{
			if ((++fadeFrame_) > 20)
			{
				fadeFrame_ = 0;
				fadeType_ = -1;

				if(type_ == TYPE_TAKEOFF)
				{
					if(apdat_.battleArenaTeam_ != null)
					{
						return GotoBattle();
					}
					else
					{
						return formMan_.ChangeCurrentForm(apdat_.frmField_, false);
					}
				}
				else
				{
					return Pop();
				}
			}
		}
		

		return true;
	}

	/// <summary>
	/// Converts the camera into a draw offset. The 240-high scene is centred vertically in the game
	/// view, so a 320-high view gives offsetY 40 minus camY_.
	/// </summary>
	public void MakeZObjects()
	{
		int offsetX = -(int)(camX_);
		int offsetY = (int)((view_.GetGameHeight() - 240) / 2 - camY_);

		i4_[0] = 0;
		i4_[1] = 0;
		i4_[2] = view_.GetGameWidth();
		i4_[3] = view_.GetGameHeight();

		RenderObject(offsetX, offsetY);

		int hw = view_.GetGameWidth();

		for (int i = 0; i < fighters_.Length; i++)
		{
			game.Fighter fighter = (game.Fighter)(apdat_.fighters_.ElementAt(fighters_[i][FIGHTER_ID]));
			int[] rc = fighter.GetRenderRect();
			int x = offsetX + (int)(fighter.x_);
			// Skips planes whose render rect lies more than a quarter view width outside either
			// side of the screen.
			if (x + rc[0] + rc[2] < -hw / 4 || hw + hw / 4 < x + rc[0])
			{
				continue;
			}
			fighter.Render(offsetX, offsetY);
		}
		apdat_.DrawEffect3D(null, offsetX, 0);
		apdat_.RenderVapour(null, offsetX, offsetY);
	}

	public override void Draw(bririlin.unity.ui.Graphics g)
	{
		base.Draw(g);

		try
		{
			_draw(g);
			
			// Darkens the frame with black whose strength eases from 0 to 255 over the 20 fade
			// frames.
			if (fadeType_ != -1)
			{
				int co;
				if (fadeType_ == 1)
				{
					co = bririlin.unity.graph.Graph.Easing(0, 255, 20, fadeFrame_, 0);
				}
				else
				{
					co = bririlin.unity.graph.Graph.Easing(255, 0, 20, fadeFrame_, 0);
				}

				if (co != 0)
				{
					g.SetRenderMode(1, co,
						255 - co);

					g.SetColor(0, 0, 0);
					g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
					g.SetRenderMode(0, 255, 0);
				}
			}
			
			surface.GameView.AddTouch(2);
		} catch(System.Exception ex)
		{
			throw ex;
		}
	}

	/// <summary>
	/// For the first 10 open frames, the opening effect darkens the screen and reveals the picture
	/// as a band that grows from the vertical centre to full height. It then blits the offscreen
	/// image clipped to that band.
	/// </summary>
	public void _draw(bririlin.unity.ui.Graphics g)
	{
		if (openFrame_ < 10)
		{
			int alpha = bririlin.unity.graph.Graph.Easing(0, 200, 10, openFrame_, 0);
			g.SetRenderMode(1, alpha, 255 - alpha);
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			g.SetRenderMode();
		}

		int width = view_.GetGameWidth();
		int height = view_.GetGameHeight();
		if (openFrame_ < 10)
		{
			height = bririlin.unity.graph.Graph.Easing(0, height, 10, openFrame_, 50);
		}
		int y = view_.GetGameHeight() / 2 - height / 2;
		int bottom = y + height;

		g.SetColor(0, 0, 0);
		g.FillRect(0, y - 1, view_.GetGameWidth(), height + 2);
		g.SetClip(0, y, view_.GetGameWidth(), height);

		g.DrawImage(offscreen_.Image, 0, 0, 0, 0, view_.GetGameWidth(), view_.GetGameHeight());

		if (type_ == TYPE_DELIVER)
		{
			// The plane-name banner starts 60 frames after the scene began and is drawn only while
			// the fade is running. Its bar opens to 28 px over 14 frames, stays for 80 and closes
			// over 14.
			int count = frame_ - 60;
			if (count > 0 && fadeType_ != -1)
			{
				game.Fighter fighter = (game.Fighter)apdat_.fighters_.ElementAt(fighters_[0][FIGHTER_ID]);
				AirplaneData ad = fighter.airplane_.GetData();
				int effectTime = 80;
				int anime = bririlin.unity.graph.Graph.Easing(0, 28, 14, count, 0);

				if (14 + effectTime < count)
				{
					anime = bririlin.unity.graph.Graph.Easing(28, 0, 14, count - (14 + effectTime), 0);
				}
				if (anime > 0)
				{
					int w = view_.GetGameWidth();
					int h = view_.GetGameHeight() - 30;

					g.SetRenderMode(1, 128, 128);
					g.SetColor(0, 0, 0);
					g.FillRect(0, h - 14 + 14 - anime / 2, view_.GetGameWidth(), anime);
					g.SetRenderMode();

					int ncount = count - 14;
					// The name slides from left of the screen to the centre in 10 frames, then
					// slides out to the right over the last 10 frames of its 80-frame window.
					if (10 < ncount && ncount < effectTime - 10)
					{
						int nw = bririlin.unity.graph.Graph.Easing(-w / 2, w / 2, 10, ncount - 10, 80);
						if ((effectTime - 20) < ncount)
						{
							nw = bririlin.unity.graph.Graph.Easing(w / 2, w + w / 2, 10, ncount - (effectTime - 20), -80);
						}
						bririlin.unity.ui.Font font = g.GetFont(null);
						font.SetSize(1, true);
						font.SetStyle(2);
						g.SetFont(font);
						g.SetColor(255, 255, 255);
						g.DrawString(fighter.airplane_.GetName(), nw, h, 34);
						font.SetSize(0, true);
						font.SetStyle(0);
						g.SetFont(font);
					}
				}
			}
		}

		g.ClearClip();
	}

	public override bool Resume()
	{
		base.Resume();

		return true;
	}

	/// <summary>
	/// Undoes what Init added to shared state: effects, engine sounds, the created fighters and the
	/// runway images. Only then does it run the delayed event script.
	/// </summary>
	public override bool Finish()
	{
		base.Finish();

		apdat_.ClearPopupMessages();
		apdat_.effect_.RemoveAllElements();

		bririlin.unity.ui.SoundPlayer player = bririlin.unity.ui.SoundPlayer.GetInstance();
		player.Stop(apdat_.resSound_.sound[12]);
		player.Stop(apdat_.resSound_.sound[13]);

		for (int i = 0; i < createFighters_.Size(); i++)
		{
			apdat_.fighters_.RemoveElement(createFighters_.ElementAt(i));
		}
		createFighters_.RemoveAllElements();

		apdat_.resRunway_.UnuseAllImages();

		if (offscreen_ != null) offscreen_.Dispose();
		offscreen_ = null;

		if (delayEvent_ != null)
		{
			apdat_.save_.ints[6] = delayEvent_.chara_;
			apdat_.ExecuteScript(delayEvent_.script_, true, delayEvent_.args_, delayEvent_.argi_, delayEvent_.line_);
		}

		return true;
	}

	/// <summary>
	/// Both soft labels use entry 0 of the label table.
	/// </summary>
	public void SetSoftlabel()
	{
		int left = 0;
		int right = 0;
		base.SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
	}

	/// <summary>
	/// One delivery step. It moves the plane left at its speed, eases the camera to keep the plane
	/// framed, and steps the approach, landing and stopped phases. It then sets engine volumes and
	/// handles the skip key.
	/// </summary>
	public void UpdateDeliver()
	{
		int[] fct = fighters_[0];
		game.Fighter fighter = (game.Fighter)apdat_.fighters_.ElementAt(fct[FIGHTER_ID]);

		if (deliverEndFrame_ != -1)
		{
			deliverEndFrame_++;
			
			// On the first closing step, bit 8 of character 12's shop room object is cleared and
			// the delivery event runs. Any exception from the event is swallowed.
			if (deliverEndFrame_ == 1)
			{
				game.room.RoomObject obj = apdat_.frmGame_.GetRoomObject(game.room.RoomObject.TYPE_SHOP, apdat_.characters_[12]);
				if (obj != null)
				{
					obj.flag_ = bririlin.unity.util.BitUtil.Off(obj.flag_, 8);
				}

				try
				{
					if (firstDeliver_)
					{
						apdat_.ExecEvent(254, fighter.airplane_.GetName(), null);
					}
					else
					{
						apdat_.ExecEvent(253, fighter.airplane_.GetName(), null);
					}
				}
				catch (System.Exception)
				{
				}
			}
			
			// After 10 closing steps, or at once when skipped, the fade starts and the form below
			// is faded as well if it is the game form. SetFade ignores repeated calls.
			if (deliverEndFrame_ == 10 || deliverSkip_)
			{
				SetFade();

				int idx = formMan_.GetFormIndex(this);
				if(formMan_.GetForm(idx - 1) == apdat_.frmGame_)
				{
					apdat_.frmGame_.SetFade(-1, false, true);
				}
				return;
			}
		}

		UpdateObject();

		fighter.vx_ = -fighter.speed_;

		int en = 100;
		if (bririlin.unity.m3d4.util3d.FastMath.Abs(fighter.speed_) < 15)
		{
			en = 50;
		}
		if (fighter.isRotatePropeller_)
		{
			fighter.RotatePropeller(en);
		}
		fighter.Update(false);

		camX_ -= camSpeedX_;
		camY_ -= camSpeedY_;

		if (fct[FIGHTER_MODE] == 0)
		{
			int[] rc = fighter.GetRenderRect();
			// realX is the plane centre relative to screen x 120, plus 80. The camera runs at the
			// plane's speed when realX ≤ 0 and slightly slower the larger realX gets. Example:
			// realX 40 gives 20 - 1.5 = 18.5. Beyond 80 the speed is left as it was.
			float realX = fighter.x_ + rc[0] + rc[2] / 2 - (camX_ + 120);
			realX += 80;

			int space = 10;
			int space2 = 80;

			if (realX <= 0)
			{
				camSpeedX_ = fighter.speed_;
			}
			else if (realX <= space)
			{
				camSpeedX_ = fighter.speed_ - AppData.ClampMin(1 * realX / (float)space, 0.25f);
			}
			else if (realX <= space2)
			{
				camSpeedX_ = fighter.speed_ - AppData.ClampMin((float)(1 + (float)1 * (float)realX / (float)space2), 1);
			}

			// Below x 3150 the plane sinks 1 px every other frame. It switches to the landing
			// phase at x 2150.
			if (fighter.x_ < 3150 && fct[FIGHTER_FRAME] % 2 == 0)
			{
				fighter.h_ = AppData.ClampMin(fighter.h_ - 1, 0);
			}

			if (fighter.x_ < 2150)
			{
				fct[FIGHTER_MODE] = 1;
				fct[FIGHTER_FRAME] = 0;
			}
		}
		else if (fct[FIGHTER_MODE] == 1)
		{
			// Landing timeline with tm 40: tires change at frame 10, and the nose eases up 15
			// degrees over frames 40..44. Planes with exclusive-land shapes snap back at 45. The
			// others let the nose settle toward the base angle after touching down.
			if (fct[FIGHTER_FRAME] == 10)
			{
				fighter.SetTireState(1);
			}

			int tm = 40;

			if (!fighter.airplane_.GetData().Check(16))
			{
				if (fighter.GetShape().CheckExclusiveLand())
				{
					if (tm <= fct[FIGHTER_FRAME] && fct[FIGHTER_FRAME] < tm + 5)
					{
						fighter.rotate_ = bririlin.unity.graph.Graph.Easing(fighter.GetBaseRotate(), fighter.GetBaseRotate() + 15, 5, fct[FIGHTER_FRAME] - tm, 0);
					}
					if (fct[FIGHTER_FRAME] == tm + 5)
					{
						fighter.rotate_ = fighter.GetBaseRotate();
						fighter.ChangePattern(0);
					}
				}
				else
				{
					if (tm <= fct[FIGHTER_FRAME] && fct[FIGHTER_FRAME] < tm + 5)
					{
						fighter.rotate_ = bririlin.unity.graph.Graph.Easing(fighter.GetBaseRotate(), fighter.GetBaseRotate() + 15, 5, fct[FIGHTER_FRAME] - tm, 0);
					}
					if (fighter.h_ <= 0)
					{
						fct[FIGHTER_LANDING_FRAME]++;
						fighter.rotate_ = AppData.ClampMin((fighter.rotate_ - bririlin.unity.graph.Graph.Easing(0, 1.5f, 50, (fct[FIGHTER_LANDING_FRAME] - 2), 0)), fighter.GetBaseRotate());
					}
				}
			}

			float preH = fighter.h_;

			// Height drops 1 px every other frame before 40, holds for 40..43, drops 1 px on
			// 44..45 and then drops 2 px per frame.
			if (fct[FIGHTER_FRAME] < tm)
			{
				if (fct[FIGHTER_FRAME] % 2 == 0)
				{
					fighter.h_ = AppData.ClampMin(fighter.h_ - 1, 0);
				}
			}
			else if (fct[FIGHTER_FRAME] < (tm + 4))
			{
				fighter.h_ = AppData.ClampMin(fighter.h_, 0);
			}
			else if (fct[FIGHTER_FRAME] < (tm + 6))
			{
				fighter.h_ = AppData.ClampMin(fighter.h_ - 1, 0);
			}
			else
			{
				fighter.h_ = AppData.ClampMin(fighter.h_ - 2, 0);
			}

			// For planes without flag 2, touchdown starts the dip counter at 1. The plane is drawn
			// dipped while the counter is 2..5, and the counter stops when it wraps to 0.
			if (!fighter.airplane_.GetData().Check(2))
			{
				if (fct[FIGHTER_SUBDUCTION] > 0)
				{
					fct[FIGHTER_SUBDUCTION] = (fct[FIGHTER_SUBDUCTION] + 1) % 10;
				}

				if (preH > 0 && fighter.h_ <= 0)
				{
					fct[FIGHTER_SUBDUCTION] = 1;
				}

				fighter.subduction_ = 0;
				if (1 < fct[FIGHTER_SUBDUCTION] && fct[FIGHTER_SUBDUCTION] < (5 + 1))
				{
					fighter.subduction_ = 1;
				}
			}
	
			if (preH > 0 && fighter.h_ <= 0)
			{
				apdat_.PlaySe(18);
			}

			// From frame 40 the plane slows by 0.2 per frame, down to 0 on the ground but never
			// below 5 while airborne.
			if (fct[FIGHTER_FRAME] >= tm)
			{
				if (fighter.h_ <= 0)
				{
					fighter.speed_ = AppData.ClampMin(fighter.speed_ - 0.2f, 0);
				}
				else
				{
					fighter.speed_ = AppData.ClampMin(fighter.speed_ - 0.2f, 5);
				}
			}

			int[] rc = fighter.GetRenderRect();
			float realX = fighter.x_ + rc[0] + rc[2] / 2 - (camX_ + 120);
			
			// When the plane is left of the framing point (realX - 80 < 0), the camera closes only
			// 1/n of the speed gap. Example: -50 gives n = 10, or 10 percent. Otherwise it matches
			// the plane at once.
			if (fct[FIGHTER_FRAME] >= tm)
			{
				realX -= 80;
				float n = 1;
				if (realX < 0)
				{
					n = -realX / 5f;
				}
				camSpeedX_ -= (camSpeedX_ - fighter.speed_) / n;
			}
			
			if (fighter.speed_ == 0)
			{
				camSpeedX_ = 0;
			}

			if (fighter.speed_ <= 1)
			{
				fighter.StopPropeller();
			}
			else if (fighter.speed_ <= 3)
			{
				fighter.RotatePropeller(50);
			}

			// Tire smoke on the ground: none below speed 5, every other step per tire below 8, and
			// every step at 8 or more.
			if (fighter.h_ <= 0 && 1 <= fighter.speed_)
			{
				int[][] off = fighter.GetTirePositions();
				int sm;
				if (fighter.speed_ < 5)
				{
					sm = 0;
				}
				else if (fighter.speed_ < 8)
				{
					sm = 2;
				}
				else
				{
					sm = 1;
				}
				for (int i = 0; i < off.Length; i++)
				{
					int[] tOff = off[i];
					if (sm > 0 && (loopCounter_ + i) % sm == 0)
					{
						int depth = fighter.GetDepth();
						if (Util.Random(3) == 0)
						{
							depth -= 200;
						}
						else
						{
							depth += 200;
						}
						int[] obj = AddObject(OBJTYPE_SMOKE, 0, tOff[0] + Util.Random(10), tOff[1], Util.Random(6), -fighter.speed_, 1.2f, 58, 0, 100, depth);
						obj[OBJ_ROTATE] = Util.Random(360);
					}
				}
			}
			// The stopped phase begins only when both the plane and the camera have stopped.
			if (fighter.speed_ == 0 && camSpeedX_ == 0)
			{
				fct[FIGHTER_MODE] = 2;
				fct[FIGHTER_FRAME] = 0;
			}
		}
		else if (fct[FIGHTER_MODE] == 2)
		{
			// FIGHTER_FRAME also increases at the end of the step, so here it grows by 2 per step
			// and reaches 40 after 20 steps.
			fct[FIGHTER_FRAME]++;
			if (fct[FIGHTER_FRAME] == 40 && deliverEndFrame_ == -1)
			{
				deliverEndFrame_ = 0;
			}
		}

		fct[FIGHTER_FRAME]++;

		propellerVolume_ = 0;
		jetVolume_ = 0;

		for (int i = 0; i < fighters_.Length; i++)
		{
			int[] fct2 = fighters_[i];
			game.Fighter fighter2 = (game.Fighter)(apdat_.fighters_.ElementAt(fct2[FIGHTER_ID]));
			AirplaneData ad2 = fighter2.airplane_.GetData();
			if (ad2.drive_ == 0 && fighter2.propeller_ == 3)
			{
				continue;
			}
			int[] rc = fighter2.GetRenderRect();
			// Volume falls from 100 to 0 as the plane's right edge moves 120 to 1120 px from
			// screen centre.
			int realX = (int)(fighter2.x_ + rc[0] + rc[2] - (camX_ + 120));
			int vol = bririlin.unity.graph.Graph.Easing(100, 0, 1000, (java.lang.JMath.Abs(realX) - 120), 0);

			if (ad2.drive_ == 0)
			{
				int nPropellerVolume = bririlin.unity.graph.Graph.Easing(0, 255, 40, fighter2.propellerSpeed_, 0) * vol / 100;
				if (propellerVolume_ < nPropellerVolume)
				{
					propellerVolume_ = nPropellerVolume;
				}
			}
			else if (ad2.drive_ == 1)
			{
				// Both ends of this easing are 255, so an audible jet always plays at 255 scaled
				// by distance.
				int nJetVolume = bririlin.unity.graph.Graph.Easing(255, 255, 100, fighter2.propellerSpeed_, 0) * vol / 100;
				if (jetVolume_ < nJetVolume)
				{
					jetVolume_ = nJetVolume;
				}
			}
		}

		// The skip key puts the plane in its parked pose at x 342 with the camera at 104, marks
		// the opening as done and starts the closing steps in skip mode.
		if (canvas_.CheckKeyPulse(1048576) && deliverEndFrame_ == -1)
		{
			camSpeedX_ = 0;
			camSpeedY_ = 0;
			camX_ = 104;
			camY_ = 0;
			fighter.speed_ = 0;
			fighter.x_ = 342;
			fighter.h_ = 0;
			fighter.baseH_ = 0;
			fighter.tireDownRatio_ = 100;
			fighter.SetTireState(0);
			fighter.propeller_ = 3;
			fighter.rotate_ = fighter.GetBaseRotate();
			fighter.ChangePattern(0);
			fighter.isRotatePropeller_ = false;
			openFrame_ = 20;
			deliverEndFrame_ = 0;
			deliverSkip_ = true;
		}
	}

	/// <summary>
	/// One takeoff step. It handles each plane's roll and climb, tire smoke, the camera phases and
	/// the end check, then sets engine volumes and handles the skip key.
	/// </summary>
	public void UpdateTakeoff()
	{
		UpdateObject();

		float maxH = 0;

		for (int i = 0; i < fighters_.Length; i++)
		{
			int[] fct = fighters_[i];
			game.Fighter fighter = (game.Fighter)(apdat_.fighters_.ElementAt(fct[FIGHTER_ID]));
			game.Airplane airplane = fighter.airplane_;
			AirplaneData ad = airplane.GetData();

			if (fct[FIGHTER_MODE] >= 1)
			{
				fct[FIGHTER_DRIVE_FRAME]++;
			}

			if (fct[FIGHTER_MODE] == 1)
			{
				fct[FIGHTER_FRAME]++;
				// FIGHTER_FRAME starts negative (-20 - 2i), so each plane waits 2 steps longer
				// than the one before it.
				if (fct[FIGHTER_FRAME] >= 0)
				{
					// Propeller planes (drive 0) start rolling at frame 20 and jets (drive 1) at
					// 30. Jets also get a speed boost of 5 at that frame, and the takeoff sound
					// plays two frames earlier for the first two planes.
					int tm = 20;
					if (ad.drive_ == 1)
					{
						tm = 30;
					}
					if (ad.drive_ == 0)
					{
						fighter.RotatePropeller(bririlin.unity.graph.Graph.Easing(25, 100, 10, fct[FIGHTER_FRAME], 0));
					}
					if (ad.drive_ == 1)
					{
						fighter.RotatePropeller(bririlin.unity.graph.Graph.Easing(0, 100, 25, fct[FIGHTER_FRAME], 0));
					}
					
					if (fct[FIGHTER_FRAME] == tm && i == 0)
					{
						for (int k = 0; k < objects_.Size(); k++)
						{
							int[] obj = (int[])objects_.ElementAt(k);
							if (obj[OBJ_TYPE] == OBJTYPE_CREW && obj[OBJ_ID] == CREWID_GO)
							{
								obj[OBJ_FRAME] = 1;
							}
						}
					}
					if (i <= 1 && ad.drive_ == 1 && fct[FIGHTER_FRAME] == (tm - 2))
					{
						apdat_.PlaySe(9);
					}

					if (!fighter.airplane_.GetData().Check(2) && ad.drive_ != 1)
					{
						if (fct[FIGHTER_SUBDUCTION] > 0)
						{
							fct[FIGHTER_SUBDUCTION] = (fct[FIGHTER_SUBDUCTION] + 1) % 10;
						}
						fighter.subduction_ = 0;
						if (1 < fct[FIGHTER_SUBDUCTION] && fct[FIGHTER_SUBDUCTION] < (5 + 1))
						{
							fighter.subduction_ = 1;
						}
						if (fct[FIGHTER_FRAME] == tm + 1)
						{
							fct[FIGHTER_SUBDUCTION] = 1;
						}
					}

					if (ad.drive_ == 1 && fct[FIGHTER_FRAME] == tm)
					{
						fighter.speed_ += 5;
					}
					// After the start frame, speed rises by 0.5 per step up to 30. Passing x 800
					// switches the plane to the climb phase.
					if (fct[FIGHTER_FRAME] > tm)
					{
						fighter.speed_ = AppData.ClampMax(fighter.speed_ + 0.5f, 30);
					}

					if (TAKEOFF_POINT < fighter.x_)
					{
						fct[FIGHTER_MODE] = 2;
						fct[FIGHTER_FRAME] = 0;
					}
				}
			}
			else if (fct[FIGHTER_MODE] == 2)
			{
				fct[FIGHTER_FRAME]++;
				// During the climb, speed rises by 1 per step up to 60 for 35 steps, then by 3 up
				// to 120. Height gains an eased amount of 0 to 10 px per step.
				if (fct[FIGHTER_FRAME] <= 35)
				{
					fighter.speed_ = AppData.ClampMax(fighter.speed_ + 1, 60);
				}
				else
				{
					fighter.speed_ = AppData.ClampMax(fighter.speed_ + 3, 120);
				}
				float addH = bririlin.unity.graph.Graph.Easing(0, 10, 35, fct[FIGHTER_FRAME], -80);
				fighter.h_ += addH;

				game.ShapePattern spc = fighter.GetShapePattern();
				if (!fighter.GetShape().CheckExclusiveLand() && !fighter.airplane_.GetData().Check(16))
				{
					// The nose eases 10 degrees up from climb frame 15. The tires change at 22,
					// and the vapour starts at 35.
					fighter.rotate_ = fighter.GetBaseRotate() + bririlin.unity.graph.Graph.Easing(0f, -10f, 20f, (float)(fct[FIGHTER_FRAME] - 15), -40f);
				}
				if (fct[FIGHTER_FRAME] == 22)
				{
					fighter.SetTireState(-1);
				}
				if (!fighter.IsVapour() && fct[FIGHTER_FRAME] == 35)
				{
					fighter.SetVapour(fighter.airplane_.GetData().Check(4));
				}
				if (i == 0)
				{
					maxH = addH;
				}
			}

			fighter.vx_ = fighter.speed_;

			fighter.Update(false);

			if (fighter.speed_ > 0 && fighter.h_ <= 0)
			{
				int[][] off = fighter.GetTirePositions();

				float sd = 10;

				
				// Places one puff per tire for every 10 px travelled since the last puff, each one
				// set back to its own mark. Example: last mark 800 and x 835 give puffs at 810,
				// 820 and 830, and 830 becomes the new mark.
				float trC = fct[FIGHTER_SMOKE_OLD] + sd;

				while(trC < fighter.x_)
				{
					for (int j = 0; j < off.Length; j++)
					{
						int[] tOff = off[j];
						int depth = fighter.GetDepth();
						if (Util.Random(3) == 0)
						{
							depth -= 200;
						}
						else
						{
							depth += 200;
						}
						int[] obj = AddObject(OBJTYPE_SMOKE2, 0, tOff[0] + (int)(trC - fighter.x_) + Util.Random(10), tOff[1], 3 + Util.Random(6), fighter.speed_, 0.6f, 58, 0, 100, depth);
						obj[OBJ_ROTATE] = Util.Random(360);
					}
					fct[FIGHTER_SMOKE_OLD] = (int)trC;
					trC += sd;
				}
			}
		}

		if (camMode_ == 0)
		{
			// Scrolls right by a third of the remaining distance, kept between 1 and 5 px, and
			// stops at exactly 0. Example: camX -100 moves by 5.
			camSpeedX_ = AppData.Clamp((0 - camX_) / 3, 1, 5);
			camX_ = AppData.ClampMax(camX_ + camSpeedX_, 0);
			camY_ -= camSpeedY_;
			if (camX_ == 0)
			{
				for (int i = 0; i < fighters_.Length; i++)
				{
					int[] fct = fighters_[i];
					fct[FIGHTER_MODE] = 1;
					fct[FIGHTER_FRAME] = -20 - i * 2;
					fct[FIGHTER_SMOKE_OLD] = (int)(((game.Fighter)apdat_.fighters_.ElementAt(fct[FIGHTER_ID])).x_);
				}
				camMode_ = 1;
			}
		}
		else
		{
			int[] fct = fighters_[0];
			game.Fighter fighter = (game.Fighter)(apdat_.fighters_.ElementAt(fct[FIGHTER_ID]));

			// Past x 800 the camera keeps the lead plane's speed for 35 frames, then loses max(10
			// percent, 1) per frame until it stops.
			if (camX_ >= TAKEOFF_POINT)
			{
				camFrame_++;
				if (camFrame_ > 35)
				{
					camSpeedX_ = AppData.ClampMin((camSpeedX_ - AppData.ClampMin(camSpeedX_ * 0.1f, 1)), 0);
				}
				else
				{
					camSpeedX_ = fighter.speed_;
				}

				// The camera rises with the lead plane's climb rate for up to 40 frames, then its
				// vertical speed decays by 10 percent per frame and snaps to 0 below 1.
				if (camFrame_ < 40 && maxH >= 3)
				{
					camSpeedY_ += (maxH - camSpeedY_) / 4;
				}
				else
				{
					camSpeedY_ = camSpeedY_ * 0.9f;
					if(camSpeedY_ < 1)
					{
						camSpeedY_ = 0;
					}
				}
			}
			else
			{
				camSpeedX_ = fighter.speed_;
			}
			camX_ += camSpeedX_;
			camY_ -= camSpeedY_;

			if(finFrame_ == 0)
			{
				// The scene ends 10 steps after every plane is at or past the camera's right edge
				// (camX + 240).
				bool endFlag = true;
				for (int i = 0; i < fighters_.Length; i++)
				{
					fct = fighters_[i];
					fighter = (game.Fighter)(apdat_.fighters_.ElementAt(fct[FIGHTER_ID]));
					if (fighter.x_ < camX_ + 240)
					{
						endFlag = false;
					}
				}

				if(endFlag)
				{
					finFrame_ = 1;
				}
			}
			else
			{
				finFrame_++;
				if(finFrame_ == 10)
				{
					if(apdat_.battleArenaTeam_ != null)
					{
						GotoBattle();
						return;
					}
					else
					{
						SetFade();
						return;
					}
				}
			}
		}

		propellerVolume_ = 0;
		jetVolume_ = 0;

		for (int i = 0; i < fighters_.Length; i++)
		{
			int[] fct2 = fighters_[i];
			game.Fighter fighter2 = (game.Fighter)(apdat_.fighters_.ElementAt(fct2[FIGHTER_ID]));
			AirplaneData ad2 = fighter2.airplane_.GetData();
			if (ad2.drive_ == 0 && fighter2.propeller_ == 3)
			{
				continue;
			}
			int[] rc = fighter2.GetRenderRect();
			int realX = (int)(fighter2.x_ + rc[0] + rc[2] / 2 - (camX_ + 120));

			int diff = realX;

			// Planes to the right of centre and still moving count at a third of their distance,
			// so their sound fades more slowly. The fade spans 240 px beyond three quarters of the
			// plane's width.
			if (diff > 0 && fighter2.speed_ > 0)
			{
				diff /= 3;
			}
			int vol = bririlin.unity.graph.Graph.Easing(100, 0, 240, (java.lang.JMath.Abs(diff) - (int)(rc[2]*0.75f)), 0);

			if (ad2.drive_ == 0)
			{
				int nPropellerVolume = bririlin.unity.graph.Graph.Easing(0, 255, 40, fct2[FIGHTER_DRIVE_FRAME], 0) * vol / 100;
				if (propellerVolume_ < nPropellerVolume)
				{
					propellerVolume_ = nPropellerVolume;
				}
			}
			else if (ad2.drive_ == 1)
			{
				int nJetVolume = bririlin.unity.graph.Graph.Easing(128, 255, 100, fighter2.propellerSpeed_, 0) * vol / 100;
				if (jetVolume_ < nJetVolume)
				{
					jetVolume_ = nJetVolume;
				}
			}
		}

		if (canvas_.CheckKeyPulse(1048576))
		{
			if(apdat_.battleArenaTeam_ != null)
			{
				GotoBattle();
				return;
			}
			else
			{
				SetFade();
			}
		}
	}

	public int[] AddObject(int type, int id, int x, int y, int h, float vx, float vh, int seb, int frame) 
	{
		return AddObject(type, id, x, y, h, vx, vh, seb, frame, 100);
	}

	public int[] AddObject(int type, int id, int x, int y, int h, float vx, float vh, int seb, int frame, int scroll) 
	{
		// Default depth grows with y and drops by 20000 per scroll point below 100. Example: y 62
		// at scroll 100 gives 12400.
		int depth = (y + (scroll - 100) * 100) * 200;
		return AddObject(type, id, x, y, h, vx, vh, seb, frame, scroll, depth);
	}

	public int[] AddObject(int type, int id, int x, int y, int h, float vx, float vh, int seb, int frame, int scroll, int depth)
	{
		int[] arr = new int[OBJ_END];

		arr[OBJ_TYPE] = type;
		arr[OBJ_ID] = id;
		arr[OBJ_X] = x;
		arr[OBJ_Y] = y;
		arr[OBJ_H] = h;
		arr[OBJ_VX] = (int)(vx * 100);
		arr[OBJ_VH] = (int)(vh * 100);
		arr[OBJ_SEB] = seb;
		arr[OBJ_FRAME] = frame;
		arr[OBJ_MODE] = 0;
		arr[OBJ_COUNT] = 0;
		arr[OBJ_SCROLL] = scroll;
		arr[OBJ_DEPTH] = depth;
		arr[OBJ_SCALE] = 100;
		
		objects_.AddElement(arr);

		return arr;
	}

	/// <summary>
	/// Steps every object once. The loop runs backward so that RemoveElementAt does not skip the
	/// following entry.
	/// </summary>
	public void UpdateObject()
	{
		int[] fct = fighters_[0];
		game.Fighter fighter = (game.Fighter)(apdat_.fighters_.ElementAt(fct[FIGHTER_ID]));

		for (int i = objects_.Size() - 1; i >= 0; i--)
		{
			int[] obj = (int[])objects_.ElementAt(i);
			if (obj[OBJ_TYPE] == OBJTYPE_CHARA)
			{
				obj[OBJ_COUNT]++;

				if (obj[OBJ_ID] == 4)
				{
					// Id-4 crowd figures cycle through frames 4,4,4,5,6,6,6,5, each held for 3
					// steps, and stay on frame 4 while the lead plane is slower than 2.
					int sd = (obj[OBJ_COUNT] / 3) % 8;
					if (sd < 3)
					{
						obj[OBJ_FRAME] = 4;
					}
					else if (sd < 4)
					{
						obj[OBJ_FRAME] = 5;
					}
					else if (sd < 7)
					{
						obj[OBJ_FRAME] = 6;
					}
					else if (sd < 8)
					{
						obj[OBJ_FRAME] = 5;
					}
					if (fighter.speed_ < 2)
					{
						obj[OBJ_FRAME] = 4;
					}
				}
			}
			else if (obj[OBJ_TYPE] == OBJTYPE_SMOKE ||
				obj[OBJ_TYPE] == OBJTYPE_SMOKE2)
			{
				obj[OBJ_X] += obj[OBJ_VX] / 100;
				obj[OBJ_H] += obj[OBJ_VH] / 100;
				
				// Smoke keeps 80 percent of its drift speed each step and trail smoke keeps 95
				// percent. It uses frame 0 only on creation, then frame 1, and is removed at age
				// 60.
				if (obj[OBJ_TYPE] == OBJTYPE_SMOKE)
				{
					obj[OBJ_VX] = obj[OBJ_VX] * 80 / 100;
				}
				else if (obj[OBJ_TYPE] == OBJTYPE_SMOKE2)
				{
					obj[OBJ_VX] = obj[OBJ_VX] * 95 / 100;
				}
				
				obj[OBJ_ROTATE] -= 5;

				obj[OBJ_COUNT]++;
				
				obj[OBJ_FRAME] = AppData.ClampMax(obj[OBJ_COUNT], 1);
				
				if (obj[OBJ_COUNT] >= 60)
				{
					objects_.RemoveElementAt(i);
				}
			}
			else if (obj[OBJ_TYPE] == OBJTYPE_CREW)
			{
				// Crew beyond 260 px right of the camera stay frozen until they come into view.
				// In the takeoff scene, crew more than 30 px left of the camera are removed.
				if (camX_ + 260 < obj[OBJ_X])
				{
					continue;
				}

				obj[OBJ_X] += obj[OBJ_VX] / 100;
				obj[OBJ_H] += obj[OBJ_VH] / 100;
				
				obj[OBJ_COUNT]++;
				
				// Crew id 2 cycles four frames every 4 steps, and brake and stop crew flip between
				// two frames every 10 steps.
				if (obj[OBJ_ID] == 2)
				{
					obj[OBJ_FRAME] = (obj[OBJ_COUNT] / 4) % 4;
				}
				if (obj[OBJ_ID] == CREWID_BRAKE)
				{
					obj[OBJ_FRAME] = (obj[OBJ_COUNT] / 10) % 2;
				}
				if (obj[OBJ_ID] == CREWID_STOP)
				{
					obj[OBJ_FRAME] = (obj[OBJ_COUNT] / 10) % 2;
				}

				if (type_ == TYPE_TAKEOFF && obj[OBJ_X] < camX_ - 30)
				{
					objects_.RemoveElementAt(i);
				}
			}
		}
	}
	
	public void RenderObject(int offsetX, int offsetY)
	{
		for (int i = 0; i < objects_.Size(); i++)
		{
			int[] obj = (int[])objects_.ElementAt(i);
			// Screen x shifts by the camera offset scaled by the object's scroll percentage, and
			// its height lifts it up the screen.
			int sx = obj[OBJ_X] + offsetX * obj[OBJ_SCROLL] / 100;
			int sy = obj[OBJ_Y] - obj[OBJ_H] + offsetY;
			if (obj[OBJ_TYPE] == OBJTYPE_RESRUNWAY)
			{
				// Each kind is culled by its own margin: scenery tiles outside -240..240, people
				// outside -30..270, and smoke when its scaled half-width of 20 px leaves 0..240.
				if (sx < -240 || 240 < sx) 
				{
					continue; 
				}
				apdat_.InsertGameObject(0, 9, 0, obj[OBJ_DEPTH], obj[OBJ_SEB], obj[OBJ_FRAME], sx, sy, 0, -1, obj[OBJ_SCALE], obj[OBJ_SCALE], 0f);
			}
			else if (obj[OBJ_TYPE] == OBJTYPE_CHARA)
			{
				if (sx < -30 || 240 + 30 < sx)
				{
					continue; 
				}
				apdat_.InsertGameObject(0, 9, 0, obj[OBJ_DEPTH], obj[OBJ_SEB], obj[OBJ_FRAME], sx, sy, 0, -1, obj[OBJ_SCALE], obj[OBJ_SCALE], 0f);
			}
			else if (obj[OBJ_TYPE] == OBJTYPE_SMOKE)
			{
				int angle = obj[OBJ_ROTATE];

				// Smoke grows from 200 to 1400 percent wide and from 200 to 700 percent tall over
				// 40 steps. Its alpha falls from 128 to 20 and then to 0 over the last 20 steps of
				// its 60.
				int psV = bririlin.unity.graph.Graph.Easing(200, 1400, 40, obj[OBJ_COUNT], 80);
				int psH = bririlin.unity.graph.Graph.Easing(200, 700, 40, obj[OBJ_COUNT], 80);

				if (sx + 20 * psV / 100f < 0 || 240 < sx - 20 * psV / 100f) 
				{
					continue; 
				}

				int alpha = bririlin.unity.graph.Graph.Easing(128, 20, 40, obj[OBJ_COUNT], 80);
				if (obj[OBJ_COUNT] > 40)
				{
					alpha = bririlin.unity.graph.Graph.Easing(20, 0, 20, obj[OBJ_COUNT] - 40, -80);
				}
				apdat_.InsertGameObject(0, 4, 0, obj[OBJ_DEPTH], obj[OBJ_SEB], obj[OBJ_FRAME], sx, sy, 0, -1, psV, psH, angle, 0, 0, alpha, 0);
			}
			else if (obj[OBJ_TYPE] == OBJTYPE_SMOKE2)
			{
				int angle = obj[OBJ_ROTATE];

				int psV = bririlin.unity.graph.Graph.Easing(100, 800, 40, obj[OBJ_COUNT], 80);
				int psH = bririlin.unity.graph.Graph.Easing(100, 400, 40, obj[OBJ_COUNT], 80);

				if (sx + 20 * psV / 100f < 0 || 240 < sx - 20 * psV / 100f) 
				{
					continue; 
				}

				int alpha = bririlin.unity.graph.Graph.Easing(40, 20, 40, obj[OBJ_COUNT], 80);
				if (obj[OBJ_COUNT] > 40)
				{
					alpha = bririlin.unity.graph.Graph.Easing(20, 0, 20, obj[OBJ_COUNT] - 40, -80);
				}
				apdat_.InsertGameObject(0, 4, 0, obj[OBJ_DEPTH], obj[OBJ_SEB], obj[OBJ_FRAME], sx, sy, 0, -1, psV, psH, angle, 0, 0, alpha, 0);
			}
			else if (obj[OBJ_TYPE] == OBJTYPE_CREW)
			{
				if (sx < -30 || 240 + 30 < sx) 
				{
					continue; 
				}
				apdat_.InsertGameObject(0, 9, 0, obj[OBJ_DEPTH], obj[OBJ_SEB], obj[OBJ_FRAME], sx, sy, 0, -1, obj[OBJ_SCALE], obj[OBJ_SCALE], 0f);
			}
		}
	}

	public override bool CheckMainWindow()
	{
		return (openFrame_ >= 10);
	}

	int GetScrollPosition(int pos, int scroll)
	{
		return (pos * scroll) / 100;
	}

	/// <summary>
	/// Starts the closing fade only once, and clears both soft labels while it runs.
	/// </summary>
	public void SetFade()
	{
		if (fadeType_ != -1)
		{
			return;
		}
		
		fadeType_ = 1;
		fadeFrame_ = 0;
		base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override bool ProcessBackKey()
	{
		return true;
	}

	/// <summary>
	/// Draws the current frame into the shared offscreen image, ignoring drawing errors, before
	/// switching to the battle form.
	/// </summary>
	public bool GotoBattle()
	{
		apdat_.imgOffScreen_ = bririlin.unity.ui.Image.CreateImage(view_.GetGameWidth(), view_.GetGameHeight(), bririlin.unity.ui.Image.Format.A8R8G8B8, bririlin.unity.ui.Image.Filter.All);
		bririlin.unity.graphics.Offscreen.Render(apdat_.imgOffScreen_, (bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen) =>
		{
			try
			{
				Draw(g);
			} catch(System.Exception)
			{
			}
			return true;
		} );
		
		return formMan_.ChangeCurrentForm(apdat_.frmBattle_, false);
	}
}
}
