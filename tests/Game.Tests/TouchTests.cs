using System.IO;
using System.Threading;
using bririlin.common.cfg;
using form;
using main;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// Taps and keys reach the buttons a screen draws: only the top form registers its touch
	/// areas (the main screen's camera and key areas are gone while a window is over it), a
	/// button with a priority flag wins over the areas drawn after it, and the menu key opens
	/// the menu.
	/// </summary>
	[Collection("Engine")]
	public class TouchTests
	{
		// frames with time for the forms' worker threads and a new screen's input wait
		private static void Slow(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Frames(1);
				Thread.Sleep(20);
			}
		}

		private static bool Drawn(string s)
		{
			foreach (string drawn in Frame.Last)
			{
				if (drawn.StartsWith("text ") && drawn.Contains(s))
				{
					return true;
				}
			}
			return false;
		}

		// whether a form of this type is open
		private static bool Open(int type)
		{
			FormManager forms = FormManager.GetInstance();
			for (int i = 0; i < forms.GetFormsNum(); i++)
			{
				if (forms.GetForm(i) is SubForm sub && sub.type_ == type)
				{
					return true;
				}
			}
			return false;
		}

		private static void CloseAll()
		{
			FormManager forms = FormManager.GetInstance();
			while (forms.GetFormsNum() > 1)
			{
				forms.Pop(forms.GetTopForm());
				Slow(2);
			}
		}

		private static int TopType()
		{
			return FormManager.GetInstance().GetTopForm() is SubForm top ? top.type_ : -1;
		}

		/// <summary>
		/// Runs test on a new game's main screen, its opening talk read.
		/// </summary>
		private static void OnTheMainScreen(System.Action<AppData, FormManager> test)
		{
			string url = Config.NUMB_SERVER;
			using (GameServer.Server server = GameServer.Server.Start(FreePort(), null))
			{
				Config.NUMB_SERVER = server.Url;
				string dir = Path.Combine(Path.GetTempPath(), "touch-tests-" + System.Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(dir);
				Application.persistentDataPath = dir;
				bririlin.unity.io.RecordStore.Setup();
				GameObject go = new GameObject("Main");
				go.AddComponent<main.Main>();
				FormManager forms = FormManager.GetInstance();
				try
				{
					for (int i = 0; i < 400 && TopType() != SubForm.TYPE_CREATE_PC; i++)
					{
						Slow(1);
					}
					((SubForm)forms.GetTopForm()).Pop(1);
					AppData apdat = AppData.GetInstance();
					// the main screen, steady for a while: the opening talk comes a moment after it
					for (int i = 0, steady = 0; i < 800 && steady < 40; i++)
					{
						if (TopType() == 0)
						{
							Key(KeyCode.Return);
						}
						Slow(1);
						steady = forms.GetTopForm() == apdat.frmGame_ && Drawn("メニュー") ? steady + 1 : 0;
					}
					Assert.True(Drawn("メニュー"), string.Join("\n", Frame.Last));
					test(apdat, forms);
				}
				finally
				{
					forms.RemoveAllForms();
					Object.Destroy(go);
					Engine.Frame();
					Config.NUMB_SERVER = url;
				}
			}
		}

		[Fact]
		public void TapsReachTheTopFormsButtons()
		{
			OnTheMainScreen((apdat, forms) =>
			{
				// the medal "+" over the view's key area, drawn after it, opens the medal shop (its
				// keeper greets over it)
				Tap(135, 30);
				Slow(10);
				Assert.True(Open(SubForm.TYPE_MEDAL_SHOP2) || Open(SubForm.TYPE_MEDAL_SHOP), "top: " + forms.GetTopForm() + " n=" + forms.GetFormsNum() + " " + forms.GetForm(1) + "\n" + string.Join("\n", Frame.Last));
				CloseAll();
				// the menu key opens the menu, its ﾊﾟｲﾛｯﾄ the leader's page
				Key(KeyCode.Menu);
				Slow(10);
				Assert.Equal(2, TopType());
				Tap(40, 89);
				Slow(10);
				Assert.Equal(SubForm.TYPE_CHARA_INFO, TopType());
				// the main screen under it has no camera area, so the page's own (lowest
				// priority) button takes the tap
				Assert.Null(surface.GameView.GetInstance().GetComponentId(surface.GameView.ID_CAMERA));
				Tap(160, 226);
				Slow(10);
				Assert.Equal(SubForm.TYPE_TRAINING, TopType());
			});
		}

		/// <summary>
		/// The sortie plan's plane, pilot and lunch slots open their pickers by tap and by keys. A
		/// new game has no plane and no lunch counter yet, so both are given here.
		/// </summary>
		[Fact]
		public void PlanSlotsOpenTheirPickers()
		{
			OnTheMainScreen((apdat, forms) =>
			{
				game.Airplane plane = new game.Airplane();
				plane.Init(apdat.airplaneData_[0]);
				plane.Regist();
				apdat.AddAirplane(plane);
				apdat.On(131072L);
				// each case opens a new plan, its cursor on "depart"
				void Expect(int picker, System.Action act)
				{
					SubForm plan = new SubForm(SubForm.TYPE_ADVENTURE_PLAN);
					plan.area_ = apdat.areaData_[0];
					plan.stage_ = apdat.stageData_[0];
					forms.Push(plan);
					Slow(10);
					act();
					Slow(10);
					Assert.Equal(picker, TopType());
					CloseAll();
				}
				Expect(29, () => Tap(55, 80));
				Expect(44, () => Tap(34, 126));
				Expect(SubForm.TYPE_LUNCH_SELECT, () => Tap(143, 184));
				Expect(29, () => { Key(KeyCode.DownArrow); Key(KeyCode.Return); });
				Expect(44, () => { Key(KeyCode.DownArrow); Key(KeyCode.DownArrow); Key(KeyCode.Return); });
				Expect(SubForm.TYPE_LUNCH_SELECT, () => { Key(KeyCode.UpArrow); Key(KeyCode.LeftArrow); Key(KeyCode.Return); });
			});
		}
	}
}
