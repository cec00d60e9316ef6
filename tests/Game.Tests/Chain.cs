using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using bririlin.common.cfg;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// What the tests that walk the game by play share: the program started as the host starts it,
	/// a new game, the game's state, waiting on the screen (the form on top, the text drawn), the
	/// field's turns and a sortie from the menu. All waiting is done here.
	/// </summary>
	internal static class Chain
	{
		// The game runs 20 frames a second (Main sets it). A wait of N frames runs at least N
		// frames and N of the game's frame times of real time; the default is the one limit for
		// what a step waits on, long enough for a loaded machine, where the game's own threads
		// (the main screen's preparation, the server's calls) and its input guard take their time.
		internal const int FRAME_MILLIS = 50;
		internal const int LIMIT_FRAMES = 2400;

		internal static main.AppData App()
		{
			return main.AppData.GetInstance();
		}

		internal static bririlin.unity.form.FormBase Top()
		{
			return form.FormManager.GetInstance().GetTopForm();
		}

		internal static int TopType()
		{
			return Top() is form.SubForm s ? s.type_ : -1;
		}

		internal static bool Shows(string text)
		{
			return Frame.Last.Any(l => l.Contains(text));
		}

		// what the last frame drew and the form on top, for a step that failed
		internal static string Screen()
		{
			return "the screen shows:\n" + string.Join("\n", Frame.Last) + "\ntop: " + Top();
		}

		// frames at about the game's pace until done; false once the wait's frames and time are out
		internal static bool WaitFor(Func<bool> done, int frames = LIMIT_FRAMES)
		{
			Stopwatch watch = Stopwatch.StartNew();
			int start = Time.frameCount;
			while (true)
			{
				Frames(1);
				if (done())
				{
					return true;
				}
				if (Time.frameCount - start >= frames && watch.ElapsedMilliseconds >= (long)frames * FRAME_MILLIS)
				{
					return false;
				}
				Thread.Sleep(5);
			}
		}

		internal static void Expect(Func<bool> done)
		{
			if (!WaitFor(done))
			{
				Assert.Fail(Screen());
			}
		}

		// whether the form on top takes input now: no form's job runs (a form draws the connecting
		// mark while its thread works, and takes no input), the form has started and has run its
		// update since the last look (the main screen skips it while it prepares on its thread),
		// it waits out no frames (wait_; the main screen hides its soft keys for openWait_), and a
		// talk opened over the main screen is past its guard (FormManager sets its
		// touchInvalidTime_; the talk drops keys for 300 ms and touches for 500 ms after it)
		private static int connectFrame_;
		private static bririlin.unity.form.FormBase lastTop_;
		private static int lastLoop_;

		internal static bool Ready()
		{
			int connect = App().connectFrame_;
			bool idle = connect == connectFrame_;
			connectFrame_ = connect;
			bririlin.unity.form.FormBase top = Top();
			int loop = top is form.MyFormBase my ? my.loopCounter_ : 0;
			bool updated = !(top is form.GameForm || top is form.SubForm) || top == lastTop_ && loop != lastLoop_;
			lastTop_ = top;
			lastLoop_ = loop;
			if (!idle || !updated || top == null || top.GetProcessMode() != bririlin.unity.form.FormBase.RUN)
			{
				return false;
			}
			if (top is form.GameForm game && game.openWait_ > 0)
			{
				return false;
			}
			form.SubForm sub = top as form.SubForm;
			return sub == null || sub.wait_ == 0 && (sub.touchInvalidTime_ == 0 || java.lang.JSystem.CurrentTimeMillis() - sub.touchInvalidTime_ >= 500);
		}

		// taps once the form on top takes input
		internal static void TapLater(float x, float y)
		{
			Expect(Ready);
			Tap(x, y);
			Frames(5);
		}

		// a key once the form on top takes input
		internal static void KeyLater(KeyCode key)
		{
			Expect(Ready);
			Key(key);
			Frames(5);
		}

		// taps till done (a screen that opens on the game's own thread, a person that walks); a
		// talk that comes up first (a visitor's) is read on
		internal static void TapUntil(float x, float y, Func<bool> done)
		{
			Expect(() =>
			{
				if (TopType() == 0)
				{
					KeyLater(KeyCode.Return);
				}
				else if (Ready())
				{
					Tap(x, y);
				}
				return WaitFor(done, 20);
			});
		}

		// the room point where a tap reaches the object: its part (0 the middle, 1 to 4 its upper,
		// lower, left and right halves) or a point of a grid over it, first one where no other
		// object is hit (one that walks may come in front by the time the tap is read), else one
		// that the game gives to it (a tap goes to the nearest object hit); null if none
		internal static int[] TouchPoint(game.room.RoomObject o, int part = 0)
		{
			int[][] parts = { new int[] { 2, 2 }, new int[] { 2, 1 }, new int[] { 2, 3 }, new int[] { 1, 2 }, new int[] { 3, 2 } };
			int[] r = o.GetBoundRect();
			System.Collections.Generic.List<int[]> points = new System.Collections.Generic.List<int[]> { new[] { o.GetX() + r[0] + r[2] * parts[part][0] / 4, o.GetY() - o.GetH() + r[1] + r[3] * parts[part][1] / 4 } };
			for (int n = 0; n < 64; n++)
			{
				points.Add(new[] { o.GetX() + r[0] + r[2] * (n % 8 * 2 + 1) / 16, o.GetY() - o.GetH() + r[1] + r[3] * (n / 8 * 2 + 1) / 16 });
			}
			java.util.Vector objects = App().frmGame_.GetRoomObjects();
			int[] alone = points.FirstOrDefault(p => Enumerable.Range(0, objects.Size()).All(i => (objects.ElementAt(i) == o) == (((game.room.RoomObject)objects.ElementAt(i)).CheckHit(p[0], p[1], true) != -1)));
			return alone ?? points.FirstOrDefault(p => App().frmGame_.GetTouchObject(p[0], p[1], true) == o);
		}

		// taps the first room object in view that is wanted, where a tap reaches it (one that walks
		// in front of it is given time to pass; its middle if none does)
		internal static void TapObject(Func<game.room.RoomObject, bool> wanted, int part = 0)
		{
			form.GameForm game = App().frmGame_;
			java.util.Vector objects = game.GetRoomObjects();
			for (int i = 0; i < objects.Size(); i++)
			{
				game.room.RoomObject o = (game.room.RoomObject)objects.ElementAt(i);
				if (wanted(o))
				{
					int[] p = null;
					Expect(Ready);
					WaitFor(() => (p = TouchPoint(o, part)) != null && Ready(), 100);
					int[] r = o.GetBoundRect();
					p = p ?? new[] { o.GetX() + r[0] + r[2] / 2, o.GetY() - o.GetH() + r[1] + r[3] / 2 };
					int[] cam = game.cam_[game.GetSceneType()];
					Tap(p[0] - cam[0], p[1] - cam[1] + form.GameForm.VIEW_Y);
					Frames(5);
					return;
				}
			}
			Assert.Fail("nothing such is in view");
		}

		// reads the talks on top to their end: a press moves a talk on
		internal static void ReadTalks()
		{
			Expect(() =>
			{
				if (TopType() == 0)
				{
					KeyLater(KeyCode.Return);
					Frames(15);
				}
				return TopType() != 0;
			});
		}

		// keys until done: on the field's turn a move to the right (いどう, the cells, OK), the
		// camp and its shop the right soft key (戻る: OK would buy), a dice event's gauge a touch,
		// anything else (talks, results, a battle's commands, the dice) takes OK
		internal static void PlayUntil(Func<bool> done)
		{
			Expect(() =>
			{
				if (!done())
				{
					if (Top() == App().frmField_ && App().frmField_.state_ == form.FieldForm.STATE_COMMAND)
					{
						Key(KeyCode.Return);
						Frames(20);
						Key(KeyCode.Return);
						Frames(20);
					}
					if (Top() == App().frmField_ && App().frmField_.state_ == form.FieldForm.STATE_MOVE_SELECT)
					{
						for (int i = 0; i < 5; i++)
						{
							Key(KeyCode.RightArrow);
							Frames(15);
						}
					}
					if (Shows("タッチして止めます"))
					{
						Tap(120, 120);
					}
					Key(TopType() == form.SubForm.TYPE_TOWN || TopType() == form.SubForm.TYPE_TOWN_SHOP ? KeyCode.F2 : KeyCode.Return);
					Thread.Sleep(40);
				}
				return done();
			});
		}

		internal static bool Idle()
		{
			return Top() == App().frmGame_ && form.FormManager.GetInstance().GetFormsNum() == 1;
		}

		// the menu (the right soft key)
		internal static void Menu()
		{
			TapUntil(180, 265, () => TopType() == 2);
		}

		internal static bool InMain()
		{
			return Top() == App().frmGame_;
		}

		// the menu, then its first entry, 探検
		internal static void Explore()
		{
			Menu();
			TapLater(40, 44);
		}

		// the menu, 探検, then a row of the area select
		internal static void Explore(int y)
		{
			Explore();
			Expect(() => TopType() == 26);
			TapLater(126, y);
		}

		// 探検: the first area, its first stage (草原1), depart; each turn moves a cell to the right,
		// then the result, the town and the talks until the 行動 menu (1<<6) is open
		internal static void FirstStageByKeys()
		{
			Explore();
			Expect(() => Top() is form.SubForm select && select.type_ != 2);
			TapLater(126, 102);
			TapLater(91, 208);
			KeyLater(KeyCode.Return);
			Expect(() => form.FormManager.GetInstance().GetForm(0) is form.FieldForm && App().frmField_.state_ == 1);
			ByKeys(() => InMain() && App().Check(1L << 6));
		}

		// a sortie by keys until done: each turn moves a cell to the right (いどう, the card, a
		// cell, OK); a battle's commands, the result, the town and the talks take OK; done is
		// looked at between the keys
		internal static void ByKeys(Func<bool> done)
		{
			KeyCode[] keys = { KeyCode.Return, KeyCode.Return, KeyCode.RightArrow, KeyCode.Return };
			int[] frames = { 20, 20, 15, 0 };
			Expect(() =>
			{
				for (int i = 0; i < keys.Length && !done(); i++)
				{
					Key(keys[i]);
					Frames(frames[i]);
				}
				Thread.Sleep(40);
				return done();
			});
		}

		// the area's last stage (草原2): depart, take the helper offered, play it through
		internal static void Sortie(int y, Func<bool> done)
		{
			Explore(y);
			TapLater(91, 208);
			PlayUntil(done);
		}

		// as PlayUntil, but no key on the idle pub (a press there talks to whom its cursor is on)
		internal static void PlayOn(Func<bool> done)
		{
			Expect(() =>
			{
				PlayUntil(() => done() || Idle());
				return done();
			});
		}

		// the free mercenary's contract open (契約する): はい, he joins; the hire's talks until
		// the guild sits in the pub and sells the licence (event 753)
		internal static void Contract()
		{
			int members = App().members_.Size();
			TapLater(168, 227);
			TapLater(90, 175);
			Expect(() => App().members_.Size() == members + 1);
			Expect(() =>
			{
				if (Top() != App().frmGame_)
				{
					KeyLater(KeyCode.Return);
				}
				return App().Check(8L);
			});
			ReadTalks();
		}

		// the seated guest
		internal static void TapGuest()
		{
			TapObject(o => o.type_ == game.room.RoomObject.TYPE_GUEST);
		}

		// the game's clock moved on by ms (the offset GetTimeMillis adds, save_.lngs[16])
		internal static void MoveClock(long ms)
		{
			App().save_.lngs[16] = (long)App().save_.lngs[16] + ms;
		}

		// the game's clock on to the next Thursday's 8:00 in its calendar, the boot day taken anew
		// there (save_.lngs[18]): a run at any hour or weekday plays from the same morning, with no
		// new day (login bonus, the trial's first day) or guerrilla day in its way
		internal static void ThursdayMorning()
		{
			long now = main.AppData.GetTimeMillis();
			int[] today = App().GetCalendar(new int[8], now);
			MoveClock(App().GetCalendarTime(today[0], today[1], today[2] + (10 - today[3]) % 7 + 1, 8) - now);
			App().save_.lngs[18] = -1L;
		}

		// the game's clock to the next day's 8:00 in its calendar, then on until the pub's boot-day
		// check has taken that day (save_.lngs[18]; the login bonus, SubForm 140, read) and the pub
		// is idle: hours moved on from there stay in one day, whatever the time of the run. Before
		// the secretary is hired (flag 4) the check waits; it takes the day when she is.
		internal static void NextMorning()
		{
			long now = main.AppData.GetTimeMillis();
			int[] today = App().GetCalendar(new int[8], now);
			long morning = App().GetCalendarTime(today[0], today[1], today[2] + 1, 8);
			MoveClock(morning - now);
			PlayOn(() => (!App().Check(4L) || (long)App().save_.lngs[18] >= morning) && Idle());
		}

		// a new game's opening, then 探検 with no plane hands over a T-1 (the menu stays open)
		internal static void FirstPlane()
		{
			PlayUntil(Idle);
			Menu();
			TapLater(40, 44);
			PlayUntil(() => App().airplanes_.Size() == 1 && TopType() == 2);
		}

		// from a new game: the T-1, 草原1 cleared, then the guild comes to the pub (750)
		internal static void GuildComes()
		{
			FirstPlane();
			TapLater(40, 44);
			Expect(() => TopType() == 26);
			TapLater(126, 102);
			TapLater(91, 208);
			PlayOn(() => App().CheckAlreadyEvent(750) && Idle());
		}

		// from a new game: the T-1, 草原1, then 草原2 (event 701) opens team registration: the team
		// is named 翼の会 and registered, and back in the pub the minstrel comes (780, flag 1<<33)
		internal static void RegisterTeam()
		{
			FirstPlane();
			Sortie(102, () => App().Check(1L << 6) && Idle());
			Sortie(128, () => TopType() == form.SubForm.TYPE_TEAM_REGIST);
			TapUntil(150, 104, bririlin.unity.native.BririlinPlugin.IsFepPanelOpen);
			bririlin.unity.native.BririlinPlugin.FinishFepPanel("翼の会", true);
			TapUntil(110, 214, () => Shows("この内容で宜しいですか？"));
			TapLater(86, 171);
			Expect(() => Shows("を登録"));
			PlayUntil(() => App().Check(1L << 33) && Idle());
		}

		// the minstrel: his play points count up, 登録する (OK) sends them and shows the places;
		// his talk then tells of the challenge area (event 781), which tops the area select
		internal static void Minstrel()
		{
			Expect(() =>
			{
				TapObject(o => o.type_ == game.room.RoomObject.TYPE_MINSTREL);
				return WaitFor(() => TopType() == 139, 20);
			});
			bool drawn = false;
			PlayUntil(() => (drawn |= TopType() == 139 && Shows("合計")) && Top() is form.RankForm);
			Assert.True(drawn);
			Expect(() => Shows("1位/1位"));
			TapLater(180, 265);
			Expect(() => TopType() == 139);
			TapLater(180, 265);
			Expect(() => Shows("また歌を聞きに来てね"));
			bool told = false;
			PlayOn(() => (told |= Shows("腕試しの地の噂")) && App().challengeArea_.IsAppear() && Idle());
		}

		// the challenge area's stage plan, then its lobby (待合室へ)
		internal static void Lobby()
		{
			Explore(102);
			Expect(() => TopType() == form.SubForm.TYPE_CHALLENGE_AREA);
			KeyLater(KeyCode.Return);
			Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN && Shows("待合室へ"));
			TapLater(98, 233);
			Expect(() => TopType() == form.SubForm.TYPE_LOBBY);
		}

		// a run of the challenge area: the lobby, our team alone; on the field a move by the arrow
		// keys until its route is full, a battle fought out, and so on until the stage's turns run
		// out and the pub comes back
		internal static void ChallengeAlone()
		{
			Lobby();
			Expect(() => Shows(" 自分たちだけ"));
			TapUntil(150, 231, () => Shows("自分のチームだけで"));
			TapLater(86, 171);
			bool battle = false;
			PlayUntil(() =>
			{
				Assert.False(Shows("エラーが発生しました"));
				battle |= Top() == App().frmBattle_;
				KeyCode[] keys = { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.LeftArrow };
				for (int i = 0; i < 40 && Top() == App().frmField_ && App().frmField_.state_ == form.FieldForm.STATE_MOVE_SELECT; i++)
				{
					Key(keys[System.Random.Shared.Next(4)]);
					Frames(10);
					Key(KeyCode.Return);
					Frames(5);
				}
				return battle && Idle();
			});
		}

		/// <summary>
		/// The program as the host starts it: a new save folder (NAME-*), the server stand-in on a
		/// free port with the game's setting pointed at it, main.Main on a new GameObject. Dispose
		/// ends Main and its forms, then the server.
		/// </summary>
		internal sealed class Program : IDisposable
		{
			internal readonly string save_;
			private readonly string url_;
			private readonly GameServer.Server server_;
			private GameObject main_;

			internal Program(string name)
			{
				save_ = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(save_);
				Use();
				url_ = Config.NUMB_SERVER;
				server_ = GameServer.Server.Start(FreePort(), null);
				Config.NUMB_SERVER = server_.Url;
				Restart();
			}

			// its save folder, again for each test of a class that shares the game
			internal void Use()
			{
				Application.persistentDataPath = save_;
				bririlin.unity.io.RecordStore.Setup();
			}

			// the program ends and starts again on its save, as the host's second run
			internal void Restart()
			{
				if (main_ != null || App().frmGame_ != null)
				{
					// a new process has no main screen yet, so its title makes the game's data anew
					// (AllInit) before 続きから or a new game; this one (and a program after an
					// earlier test's) keeps the same AppData, which is told to
					App().reservedAllInit_ = true;
				}
				End();
				main_ = new GameObject("Main");
				main_.AddComponent<main.Main>();
			}

			private void End()
			{
				if (main_ != null)
				{
					UnityEngine.Object.Destroy(main_);
					Engine.Frame();
					form.FormManager.GetInstance().RemoveAllForms();
				}
			}

			// the game's own threads end first (one that is still asking the server writes the
			// answer into the save folder of whatever runs next)
			public void Dispose()
			{
				WaitFor(Ready, 100);
				End();
				server_.Dispose();
				Config.NUMB_SERVER = url_;
			}
		}

		// the splash and the title: with no save the title opens the leader's creation
		internal static form.SubForm Creation()
		{
			Expect(() => TopType() == form.SubForm.TYPE_CREATE_PC && Shows("外見と職業を設定しましょう"));
			return (form.SubForm)Top();
		}

		// the leader's creation by taps: the name through the text-entry panel, the next page,
		// start, yes to the points left over
		internal static void CreateLeader(string name)
		{
			Creation();
			TapUntil(150, 87, bririlin.unity.native.BririlinPlugin.IsFepPanelOpen);
			bririlin.unity.native.BririlinPlugin.FinishFepPanel(name, true);
			TapUntil(120, 205, () => Shows("ゲームを開始する"));
			TapUntil(120, 226, () => Shows("完了しますか？"));
			TapUntil(80, 160, () => !Shows("完了しますか？"));
		}

		// a new game through Main (save folder NAME-*, its own server stand-in): the leader's
		// creation, then part from the opening event (100) on; the game is ended after it
		internal static void InNewGame(string name, Action part)
		{
			InNewGame(name, program => part());
		}

		// as above, part given the program (to start it again on its save)
		internal static void InNewGame(string name, Action<Program> part)
		{
			using (Program program = new Program(name))
			{
				CreateLeader("隊長");
				Expect(() => App().CheckAlreadyEvent(100));
				ThursdayMorning();
				part(program);
			}
		}
	}
}
