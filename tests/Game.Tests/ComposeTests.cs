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
	/// Reinforcing a plane by play from a new game through Main: the first clear's iron put in
	/// the plane info's 強化する (SubForm 163), its cost paid and its experience shown (164).
	/// </summary>
	[Collection("Engine")]
	public class ComposeTests
	{
		private static main.AppData App()
		{
			return main.AppData.GetInstance();
		}

		private static bririlin.unity.form.FormBase Top()
		{
			return form.FormManager.GetInstance().GetTopForm();
		}

		private static int TopType()
		{
			return Top() is form.SubForm s ? s.type_ : -1;
		}

		private static bool Shows(string text)
		{
			return Frame.Last.Any(l => l.Contains(text));
		}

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

		private static void Expect(Func<bool> done)
		{
			Assert.True(WaitFor(done), "the screen shows:\n" + string.Join("\n", Frame.Last) + "\ntop: " + Top());
		}

		// keys until done: on the field's turn a move to the right (いどう, the cells, OK),
		// anything else takes OK
		private static void PlayUntil(Func<bool> done)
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

		private static bool Idle()
		{
			return Top() == App().frmGame_ && form.FormManager.GetInstance().GetFormsNum() == 1;
		}

		// the menu (the right soft key), then one of its rows
		private static void Menu(int x, int y)
		{
			Expect(() =>
			{
				Tap(180, 265);
				return WaitFor(() => TopType() == 2, 20);
			});
			Thread.Sleep(350);
			Tap(x, y);
			Frames(5);
		}

		private static void TapLater(float x, float y)
		{
			Thread.Sleep(350);
			Tap(x, y);
			Frames(5);
		}

		[Fact]
		public void TheFirstClearsIronReinforcesThePlane()
		{
			UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "compose-" + Guid.NewGuid().ToString("N"));
			bririlin.unity.io.RecordStore.Setup();
			string url = Config.NUMB_SERVER;
			using (GameServer.Server server = GameServer.Server.Start(FreePort(), null))
			{
				Config.NUMB_SERVER = server.Url;
				GameObject go = new GameObject("Main");
				go.AddComponent<main.Main>();
				try
				{
					// a new game; a T-1 from 探検; 草原1 cleared, which gives an iron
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
					PlayUntil(Idle);
					Menu(40, 44);
					PlayUntil(() => App().airplanes_.Size() == 1 && TopType() == 2);
					TapLater(40, 44);
					Expect(() => TopType() == 26);
					TapLater(126, 102);
					TapLater(91, 208);
					PlayUntil(() => App().Check(1L << 6) && Idle());

					// 飛行機, the T-1, 強化する: the iron, put in with a tap, gives its experience for its cost
					game.Airplane plane = (game.Airplane)App().airplanes_.ElementAt(0);
					Menu(38, 67);
					TapLater(61, 95);
					TapLater(145, 226);
					Expect(() => TopType() == form.SubForm.TYPE_COMPOSE_MATERIAL && Shows(" 鉄材") && Shows(" 0/1"));
					TapLater(60, 103);
					Expect(() => Shows(" 1/1") && Shows(" 経験値 +20  Lv1→1") && Shows(" 費用 400円"));
					long money = (long)App().save_.lngs[1];
					TapLater(120, 233);
					Expect(() => Shows("合成を開始します"));
					TapLater(86, 171);
					Expect(() => TopType() == form.SubForm.TYPE_COMPOSE_EXECUTE && Shows("経験値を 20 獲得しました"));
					Assert.Equal(20, plane.exp_);
					Assert.Equal(0L, App().itemData_[2].GetStock());
					Assert.Equal(money - 400, (long)App().save_.lngs[1]);
					TapLater(120, 150);
					Expect(() => TopType() == form.SubForm.TYPE_COMPOSE_MATERIAL && Shows(" 0/0"));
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
