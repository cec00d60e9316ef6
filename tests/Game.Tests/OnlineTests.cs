using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;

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
				// a new game; a T-1 from 探検; the first clear, then 草原2 (event 701): team registration;
				// back in the pub the minstrel comes (event 780, flag 1<<33)
				RegisterTeam();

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

				// the minstrel: his play points, the places; his talk tells of the challenge area (event
				// 781): it tops the area select; its stage's plan goes to the lobby (待合室へ)
				Minstrel();
				Lobby();
				Assert.NotNull(((form.SubForm)Top()).lobbyList_);
				// once slid in: its list (no team waits but ours), its choices and keys; 戻る slides it out
				Expect(() => Shows(" 待合室") && Shows(" 待っているチームはいません") && Shows(" 協力を求める") && Shows(" 更新"));
				TapLater(180, 265);
				Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN);
			});
		}
	}
}
