using System;
using System.IO;
using System.Threading;
using bririlin.common.cfg;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// The shipped tables open the game by play: a new game through Main, then only keys and taps.
	/// </summary>
	[Collection("Engine")]
	public class ChainTests
	{
		private static main.AppData App()
		{
			return main.AppData.GetInstance();
		}

		private static bririlin.unity.form.FormBase Top()
		{
			return form.FormManager.GetInstance().GetTopForm();
		}

		// frames at about the game's pace (its forms ignore input for a moment of real time)
		private static bool WaitFor(Func<bool> done, int frames = 600)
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

		// keys until done; fails with what the screen shows
		private static void PressUntil(UnityEngine.KeyCode key, Func<bool> done)
		{
			Assert.True(WaitFor(() =>
			{
				if (!done())
				{
					Key(key);
					Thread.Sleep(40);
				}
				return done();
			}, 1500), "the screen shows:\n" + string.Join("\n", UnityEngine.Frame.Last) + "\ntop: " + Top());
		}

		private static bool InMain()
		{
			return Top() == App().frmGame_;
		}

		// the main menu (the right soft key), then its first entry, 探検
		private static void Explore()
		{
			Assert.True(WaitFor(() =>
			{
				Tap(180, 265);
				return WaitFor(() => Top() is form.SubForm menu && menu.type_ == 2, 20);
			}));
			Thread.Sleep(350);
			Tap(40, 44);
			Frames(5);
		}

		[Fact]
		public void NewGameGetsMoneyAPlaneAndTheBoardThenTheFirstClearPutsANewPlaneOnSale()
		{
			string dir = Path.Combine(Path.GetTempPath(), "chain-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Application.persistentDataPath = dir;
			bririlin.unity.io.RecordStore.Setup();
			string url = Config.NUMB_SERVER;
			using (GameServer.Server server = GameServer.Server.Start(FreePort(), null))
			{
				Config.NUMB_SERVER = server.Url;
				UnityEngine.GameObject go = new UnityEngine.GameObject("Main");
				go.AddComponent<main.Main>();
				try
				{
					// the leader's creation, then the main screen and the opening event (100)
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
					PressUntil(UnityEngine.KeyCode.Return, InMain);
					Assert.Equal(5000L, (long)App().save_.lngs[1]);
					Assert.True(App().Check(16L));
					Assert.Equal(data.QuestData.STATE_POST, App().questData_[0].state_);

					// 探検 without a plane: the talk (138) hands over a trainer
					Explore();
					PressUntil(UnityEngine.KeyCode.Return, () => App().airplanes_.Size() == 1);
					Assert.True(WaitFor(() => !(Top() is form.RunwayForm)));

					// 探検: the first area, its first stage, depart
					Explore();
					Assert.True(WaitFor(() => Top() is form.SubForm select && select.type_ != 2));
					Thread.Sleep(350);
					Tap(126, 102);
					Frames(5);
					Thread.Sleep(350);
					Tap(91, 208);
					Frames(5);
					Thread.Sleep(350);
					Key(UnityEngine.KeyCode.Return);
					Assert.True(WaitFor(() => form.FormManager.GetInstance().GetForm(0) is form.FieldForm && App().frmField_.state_ == 1, 3000));
					// each turn moves a cell to the right; then the result, the town and the talks
					Assert.True(WaitFor(() =>
					{
						Key(UnityEngine.KeyCode.Return);
						Frames(20);
						Key(UnityEngine.KeyCode.Return);
						Frames(20);
						Key(UnityEngine.KeyCode.RightArrow);
						Frames(15);
						Key(UnityEngine.KeyCode.Return);
						Thread.Sleep(40);
						return InMain() && App().Check(1L << 6);
					}, 300));
					Assert.Equal(data.StageData.STATE_CLEAR, App().stageData_[0].state_);
					// the clear put the attack plane on sale and opened recruiting (the guild's talk read first)
					Assert.True(WaitFor(() =>
					{
						if (Top() is form.SubForm talk && talk.type_ == 0)
						{
							Key(UnityEngine.KeyCode.Return);
							Thread.Sleep(40);
						}
						return App().airplaneData_[1].shopSale_;
					}));
					Assert.True(App().Check(4L));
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
