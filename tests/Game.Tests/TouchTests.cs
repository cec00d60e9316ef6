using form;
using main;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;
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
				Frames(2);
			}
		}

		/// <summary>
		/// Runs test on a new game's main screen, its opening talk read.
		/// </summary>
		private static void OnTheMainScreen(System.Action<AppData, FormManager> test)
		{
			using (new Program("touch-tests"))
			{
				FormManager forms = FormManager.GetInstance();
				Creation().Pop(1);
				AppData apdat = AppData.GetInstance();
				// the main screen, steady for a while after the opening talk, which comes a moment after it
				int steady = 0;
				Expect(() =>
				{
					if (TopType() == 0 && Ready())
					{
						Key(KeyCode.Return);
					}
					steady = forms.GetTopForm() == apdat.frmGame_ && Drawn("メニュー") && apdat.CheckAlreadyEvent(100) ? steady + 1 : 0;
					return steady >= 40;
				});
				test(apdat, forms);
			}
		}

		[Fact]
		public void TapsReachTheTopFormsButtons()
		{
			OnTheMainScreen((apdat, forms) =>
			{
				// the medal "+" over the view's key area, drawn after it, opens the medal shop (its
				// keeper greets over it)
				TapLater(135, 30);
				Frames(5);
				Expect(() => Open(SubForm.TYPE_MEDAL_SHOP2) || Open(SubForm.TYPE_MEDAL_SHOP));
				CloseAll();
				// the menu key opens the menu, its ﾊﾟｲﾛｯﾄ the leader's page
				KeyLater(KeyCode.Menu);
				Frames(5);
				Expect(() => TopType() == 2);
				TapLater(40, 89);
				Frames(5);
				Expect(() => TopType() == SubForm.TYPE_CHARA_INFO);
				// the main screen under it has no camera area, so the page's own (lowest
				// priority) button takes the tap
				Assert.Null(surface.GameView.GetInstance().GetComponentId(surface.GameView.ID_CAMERA));
				TapLater(160, 226);
				Frames(5);
				Expect(() => TopType() == SubForm.TYPE_TRAINING);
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
				void Opens(int picker, System.Action act)
				{
					SubForm plan = new SubForm(SubForm.TYPE_ADVENTURE_PLAN);
					plan.area_ = apdat.areaData_[0];
					plan.stage_ = apdat.stageData_[0];
					forms.Push(plan);
					Frames(10);
					Expect(() => forms.GetTopForm() == plan && Ready());
					act();
					Frames(10);
					Expect(() => TopType() == picker);
					CloseAll();
				}
				Opens(29, () => Tap(55, 80));
				Opens(44, () => Tap(34, 126));
				Opens(SubForm.TYPE_LUNCH_SELECT, () => Tap(143, 184));
				Opens(29, () => { Key(KeyCode.DownArrow); Key(KeyCode.Return); });
				Opens(44, () => { Key(KeyCode.DownArrow); Key(KeyCode.DownArrow); Key(KeyCode.Return); });
				Opens(SubForm.TYPE_LUNCH_SELECT, () => { Key(KeyCode.UpArrow); Key(KeyCode.LeftArrow); Key(KeyCode.Return); });
			});
		}

		/// <summary>
		/// Touch areas share out their overlap only with areas of their own kind: a tab (a kind
		/// numbered from 32 on) laid over a title-menu entry leaves both as registered, while a
		/// second tab over it splits their overlap.
		/// </summary>
		[Fact]
		public void ATabOverAnotherKindOfAreaLeavesItsRectangle()
		{
			using (new Program("touch-tests"))
			{
				surface.GameView view = null;
				Expect(() => (view = surface.GameView.GetInstance()) != null && Ready());
				view.SetTouchRegistEnable(true);
				try
				{
					bririlin.unity.surface.TouchComponent entry = surface.GameView.AddTouch(null, surface.GameView.ID_TITLEMENU, 20, 100, 100, 20, 0);
					int[] registered = { entry.x, entry.y, entry.width, entry.height };
					bririlin.unity.surface.TouchComponent tab = surface.GameView.AddTouch(null, surface.GameView.ID_TAB, 100, 100, 60, 20, 0);
					Assert.Equal(registered, new[] { entry.x, entry.y, entry.width, entry.height });
					// the tab's own margins (16 left and right, 8 above and below)
					Assert.Equal(new[] { 84, 92, 92, 36 }, new[] { tab.x, tab.y, tab.width, tab.height });
					surface.GameView.AddTouch(null, surface.GameView.ID_TAB, 150, 100, 60, 20, 0);
					Assert.True(tab.width < 92);
				}
				finally
				{
					view.SetTouchRegistEnable(false);
				}
			}
		}
	}
}
