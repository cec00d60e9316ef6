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
	/// After the first clear, by play from a new game through Main: the second sortie and its
	/// helper's estimate, team registration and friends (event 701), the medal store, then rank 2
	/// (event 703): the medal shop and its offers, the arena and its ranking.
	/// </summary>
	[Collection("Engine")]
	public class Chain2Tests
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
		// anything else (talks, results, a battle's commands) takes OK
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

		// the menu (the right soft key), 探検, then a row of the area select
		private static void Explore(int y)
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
		private static void Sortie(int y, Func<bool> done)
		{
			Explore(y);
			Thread.Sleep(350);
			Tap(91, 208);
			Frames(5);
			Thread.Sleep(350);
			PlayUntil(done);
		}

		[Fact]
		public void SecondClearRegistersTheTeamAndRankTwoOpensTheMedalShopAndTheArena()
		{
			string dir = Path.Combine(Path.GetTempPath(), "chain2-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Application.persistentDataPath = dir;
			bririlin.unity.io.RecordStore.Setup();
			string url = Config.NUMB_SERVER;
			using (GameServer.Server server = GameServer.Server.Start(FreePort(), null))
			{
				Config.NUMB_SERVER = server.Url;
				GameObject go = new GameObject("Main");
				go.AddComponent<main.Main>();
				try
				{
					// a new game, its opening; 探検 with no plane hands over a T-1; the first clear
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
					Expect(() =>
					{
						Tap(180, 265);
						return WaitFor(() => TopType() == 2, 20);
					});
					Thread.Sleep(350);
					Tap(40, 44);
					PlayUntil(() => App().airplanes_.Size() == 1 && TopType() == 2);
					Sortie(102, () => App().Check(1L << 6) && Idle());

					// 草原2 (below 砂漠, found by the first clear) with the helper: its estimate and bonus (313), the area cleared, event
					// 701's talk, then team registration (42,3) with plane 89
					long money = (long)App().save_.lngs[1];
					Sortie(128, () => TopType() == form.SubForm.TYPE_TEAM_REGIST);
					Assert.Equal(data.StageData.STATE_CLEAR, App().stageData_[1].state_);
					Assert.True((long)App().save_.lngs[1] > money + 450);
					// the name row (the form takes taps a moment after it opens)
					Thread.Sleep(600);
					Frames(5);
					Tap(150, 104);
					Assert.True(WaitFor(() => bririlin.unity.native.BririlinPlugin.IsFepPanelOpen(), 60));
					bririlin.unity.native.BririlinPlugin.FinishFepPanel("翼の会", true);
					Frames(5);
					Tap(110, 214);
					Expect(() => Shows("この内容で宜しいですか？"));
					Thread.Sleep(350);
					Tap(86, 171);
					Expect(() => Shows("チーム『翼の会") && Shows("を登録"));
					Assert.True(system.friend.MyFriend.GetInstance().CheckRegistFriend());
					PlayUntil(Idle);

					// before rank 2 the medal "+" opens the medal store: its row opens the medals on sale
					Tap(135, 30);
					Expect(() => TopType() == form.SubForm.TYPE_MEDAL_SHOP2 && Shows("メダルを買う"));
					Thread.Sleep(350);
					Key(KeyCode.Return);
					Expect(() => ((form.SubForm)Top()).page_ == 1);
					Expect(() =>
					{
						Tap(180, 265);
						return WaitFor(Idle, 20);
					});

					// 草原2 again: rank 2, event 703
					Sortie(128, () => App().Check(1L << 48) && Idle());
					Assert.True(App().Check(1L << 42));

					// the medal "+": ワイロ商会 draws through (its pictures loaded), its offers page
					Tap(135, 30);
					Expect(() => TopType() == form.SubForm.TYPE_MEDAL_SHOP && Shows("メダルの購入履歴"));
					Thread.Sleep(350);
					Key(KeyCode.DownArrow);
					Frames(3);
					Key(KeyCode.Return);
					Expect(() => Shows("無料メダル"));
					Frames(5);
					Assert.Equal(486, ((game.DataPack)((form.SubForm)Top()).aryList_[((form.SubForm)Top()).page_].ElementAt(0)).GetItemData().id_);
					Expect(() =>
					{
						Tap(180, 265);
						return WaitFor(Idle, 20);
					});

					// a sortie (草原, below the arena and 砂漠) enters the team in the arena; the arena's row tops the area select,
					// its first visit (615) talks and opens it; its ランキング lists the team
					money = (long)App().save_.lngs[1];
					Sortie(154, () => Idle() && (long)App().save_.lngs[1] > money);
					Explore(102);
					PlayUntil(() => TopType() == form.SubForm.TYPE_ARENA);
					Expect(() => Shows("対戦相手がいません"));
					Thread.Sleep(350);
					Tap(60, 265);
					Expect(() => TopType() == form.SubForm.TYPE_ARENA_LOG && Shows("翼の会"));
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
