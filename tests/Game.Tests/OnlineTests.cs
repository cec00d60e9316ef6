using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// The online jobs by play from a new game through Main, once the team is registered
	/// (event 701): friends from the system menu, the minstrel (event 780) and the score ranking,
	/// then the challenge area he tells of (event 781) and its lobby.
	/// </summary>
	[Collection("Engine")]
	public class OnlineTests
	{
		// part of the room object at its middle, as HangarTests taps one
		private static void TapObject(Func<game.room.RoomObject, bool> wanted)
		{
			form.GameForm game = App().frmGame_;
			int scene = game.GetSceneType();
			java.util.Vector objects = game.GetRoomObjects();
			for (int i = 0; i < objects.Size(); i++)
			{
				game.room.RoomObject o = (game.room.RoomObject)objects.ElementAt(i);
				if (wanted(o))
				{
					int[] r = o.GetBoundRect();
					Tap(o.GetX() + r[0] + r[2] / 2 - game.cam_[scene][0], o.GetY() - o.GetH() + r[1] + r[3] / 2 - game.cam_[scene][1] + form.GameForm.VIEW_Y);
					Frames(3);
					return;
				}
			}
			Assert.Fail("nothing such is in the pub");
		}

		[Fact]
		public void TeamRegisteredOpensFriendsTheScoreRankingAndTheLobby()
		{
			InNewGame("online", () =>
			{
				// a new game; a T-1 from 探検; the first clear, then 草原2 (event 701): team registration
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
				Sortie(128, () => TopType() == form.SubForm.TYPE_TEAM_REGIST);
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
				Expect(() => Shows("を登録"));

				// back in the pub the minstrel comes (event 780, flag 1<<33)
				PlayUntil(() => App().Check(1L << 33) && Idle());

				// メニュー, ｼｽﾃﾑ (below 合成, which the first iron opened), フレンド (open once the team is registered): its help, then the id
				Expect(() =>
				{
					Tap(180, 265);
					return WaitFor(() => TopType() == 2, 20);
				});
				Thread.Sleep(350);
				Tap(40, 178);
				Expect(() => TopType() == 4);
				Thread.Sleep(350);
				string[] at = Frame.Last.First(l => l.EndsWith(" フレンド")).Split(' ')[1].Split(',');
				Tap(int.Parse(at[0]) + 5, int.Parse(at[1]) + 5);
				Expect(() => Shows("フレンドについて"));
				Tap(119, 189);
				Expect(() => Shows("あなたのID"));
				Expect(() =>
				{
					Tap(180, 265);
					return WaitFor(Idle, 20);
				});

				// the minstrel: his play points count up, 登録する (OK) sends them and shows the places
				Expect(() =>
				{
					TapObject(o => o.type_ == game.room.RoomObject.TYPE_MINSTREL);
					return WaitFor(() => TopType() == 139, 20);
				});
				bool drawn = false;
				PlayUntil(() =>
				{
					drawn |= TopType() == 139 && Shows("合計");
					return Top() is form.RankForm;
				});
				Assert.True(drawn);
				Expect(() => Shows("1位/1位"));
				Thread.Sleep(350);
				Tap(180, 265);
				Expect(() => TopType() == 139);
				Thread.Sleep(350);
				Tap(180, 265);
				Expect(() => Shows("また歌を聞きに来てね"));
				PlayUntil(Idle);

				// his talk tells of the challenge area (event 781): it tops the area select; its
				// stage's plan goes to the lobby (待合室へ)
				Expect(() => Shows("腕試しの地の噂"));
				PlayUntil(() => App().challengeArea_.IsAppear() && Idle());
				Explore(102);
				Expect(() => TopType() == form.SubForm.TYPE_CHALLENGE_AREA);
				Thread.Sleep(350);
				Key(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN && Shows("待合室へ"));
				Thread.Sleep(350);
				Tap(98, 233);
				Expect(() => TopType() == form.SubForm.TYPE_LOBBY);
				Assert.NotNull(((form.SubForm)Top()).lobbyList_);
				// once slid in: its list (no team waits but ours), its choices and keys; 戻る slides it out
				Expect(() => Shows(" 待合室") && Shows(" 待っているチームはいません") && Shows(" 協力を求める") && Shows(" 更新"));
				Thread.Sleep(350);
				Tap(180, 265);
				Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN);
			});
		}
	}
}
