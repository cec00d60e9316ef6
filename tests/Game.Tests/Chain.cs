using System;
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
	/// What the tests that walk a new game by play share: the game's state, waiting on the
	/// screen, the field's turns, a sortie from the menu, and a new game made through Main
	/// with the server stand-in.
	/// </summary>
	internal static class Chain
	{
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

		internal static bool WaitFor(Func<bool> done, int frames = 600)
		{
			for (int i = 0; i < frames; i++)
			{
				Frames(1);
				if (done())
				{
					return true;
				}
				Thread.Sleep(5);
			}
			return false;
		}

		internal static void Expect(Func<bool> done)
		{
			Assert.True(WaitFor(done), "the screen shows:\n" + string.Join("\n", Frame.Last) + "\ntop: " + Top());
		}

		// keys until done: on the field's turn a move to the right (いどう, the cells, OK),
		// anything else (talks, results, a battle's commands) takes OK
		internal static void PlayUntil(Func<bool> done)
		{
			Assert.True(WaitFor(() =>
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
					Key(KeyCode.Return);
					Thread.Sleep(40);
				}
				return done();
			}, 2500), "the screen shows:\n" + string.Join("\n", Frame.Last) + "\ntop: " + Top());
		}

		internal static bool Idle()
		{
			return Top() == App().frmGame_ && form.FormManager.GetInstance().GetFormsNum() == 1;
		}

		// the menu (the right soft key), 探検, then a row of the area select
		internal static void Explore(int y)
		{
			Expect(() =>
			{
				Tap(180, 265);
				return WaitFor(() => TopType() == 2, 20);
			});
			Thread.Sleep(350);
			Tap(40, 44);
			Expect(() => TopType() == 26);
			Thread.Sleep(350);
			Tap(126, y);
			Frames(5);
		}

		// the area's last stage (草原2): depart, take the helper offered, play it through
		internal static void Sortie(int y, Func<bool> done)
		{
			Explore(y);
			Thread.Sleep(350);
			Tap(91, 208);
			Frames(5);
			Thread.Sleep(350);
			PlayUntil(done);
		}

		// waits out a new form's input guard, then taps
		internal static void TapLater(float x, float y)
		{
			Thread.Sleep(350);
			Tap(x, y);
			Frames(5);
		}

		// a new game through Main (save folder NAME-*, its own server stand-in): the leader's
		// creation, then part from the opening event (100) on; the game is ended after it
		internal static void InNewGame(string name, Action part)
		{
			UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
			bririlin.unity.io.RecordStore.Setup();
			string url = Config.NUMB_SERVER;
			using (GameServer.Server server = GameServer.Server.Start(FreePort(), null))
			{
				Config.NUMB_SERVER = server.Url;
				GameObject go = new GameObject("Main");
				go.AddComponent<main.Main>();
				try
				{
					Frames(85);
					Tap(150, 87);
					bririlin.unity.native.BririlinPlugin.FinishFepPanel("隊長", true);
					Frames(3);
					Tap(120, 205);
					Frames(5);
					Tap(120, 226);
					Frames(5);
					Tap(80, 160);
					Assert.True(WaitFor(() => App().CheckAlreadyEvent(100), 3000));
					part();
				}
				finally
				{
					UnityEngine.Object.Destroy(go);
					UnityEngine.Engine.Frame();
					form.FormManager.GetInstance().RemoveAllForms();
					Config.NUMB_SERVER = url;
				}
			}
		}
	}
}
