using System;
using System.Linq;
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
		[Fact]
		public void TeamRegisteredOpensFriendsTheScoreRankingAndTheLobby()
		{
			InNewGame("online", () =>
			{
				// a new game; a T-1 from 探検; the first clear, then 草原2 (event 701): team registration
				PlayUntil(Idle);
				Menu();
				TapLater(40, 44);
				PlayUntil(() => App().airplanes_.Size() == 1 && TopType() == 2);
				Sortie(102, () => App().Check(1L << 6) && Idle());
				Sortie(128, () => TopType() == form.SubForm.TYPE_TEAM_REGIST);
				TapUntil(150, 104, bririlin.unity.native.BririlinPlugin.IsFepPanelOpen);
				bririlin.unity.native.BririlinPlugin.FinishFepPanel("翼の会", true);
				TapUntil(110, 214, () => Shows("この内容で宜しいですか？"));
				TapLater(86, 171);
				Expect(() => Shows("を登録"));

				// back in the pub the minstrel comes (event 780, flag 1<<33)
				PlayUntil(() => App().Check(1L << 33) && Idle());

				// メニュー, ｼｽﾃﾑ (below 合成, which the first iron opened), フレンド (open once the team is registered): its help, then the id
				Menu();
				TapLater(40, 178);
				Expect(() => TopType() == 4);
				string[] at = Frame.Last.First(l => l.EndsWith(" フレンド")).Split(' ')[1].Split(',');
				TapLater(int.Parse(at[0]) + 5, int.Parse(at[1]) + 5);
				Expect(() => Shows("フレンドについて"));
				TapLater(119, 189);
				Expect(() => Shows("あなたのID"));
				TapUntil(180, 265, Idle);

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
				TapLater(180, 265);
				Expect(() => TopType() == 139);
				TapLater(180, 265);
				Expect(() => Shows("また歌を聞きに来てね"));

				// his talk tells of the challenge area (event 781): it tops the area select; its
				// stage's plan goes to the lobby (待合室へ)
				bool told = false;
				PlayUntil(() => (told |= Shows("腕試しの地の噂")) && App().challengeArea_.IsAppear() && Idle());
				Explore(102);
				Expect(() => TopType() == form.SubForm.TYPE_CHALLENGE_AREA);
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN && Shows("待合室へ"));
				TapLater(98, 233);
				Expect(() => TopType() == form.SubForm.TYPE_LOBBY);
				Assert.NotNull(((form.SubForm)Top()).lobbyList_);
				// once slid in: its list (no team waits but ours), its choices and keys; 戻る slides it out
				Expect(() => Shows(" 待合室") && Shows(" 待っているチームはいません") && Shows(" 協力を求める") && Shows(" 更新"));
				TapLater(180, 265);
				Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN);
			});
		}
	}
}
