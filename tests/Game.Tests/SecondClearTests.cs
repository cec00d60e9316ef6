using System;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// After the first clear, by play from a new game through Main: the second sortie and its
	/// helper's estimate, team registration and friends (event 701), the medal store, then rank 2
	/// (event 703): the medal shop and its offers, the arena and its ranking.
	/// </summary>
	[Collection("Engine")]
	public class SecondClearTests
	{
		[Fact]
		public void SecondClearRegistersTheTeamAndRankTwoOpensTheMedalShopAndTheArena()
		{
			InNewGame("chain2", () =>
			{
				// a new game, its opening; 探検 with no plane hands over a T-1; the first clear
				FirstPlane();
				Sortie(102, () => App().Check(1L << 6) && Idle());

				// 草原2 (below 砂漠, found by the first clear) with the helper: its estimate and bonus (313), the area cleared, event
				// 701's talk, then team registration (42,3) with plane 89
				long money = (long)App().save_.lngs[1];
				Sortie(128, () => TopType() == form.SubForm.TYPE_TEAM_REGIST);
				Assert.Equal(data.StageData.STATE_CLEAR, App().stageData_[1].state_);
				Assert.True((long)App().save_.lngs[1] > money + 450);
				// the name row
				TapUntil(150, 104, bririlin.unity.native.BririlinPlugin.IsFepPanelOpen);
				bririlin.unity.native.BririlinPlugin.FinishFepPanel("翼の会", true);
				TapUntil(110, 214, () => Shows("この内容で宜しいですか？"));
				TapLater(86, 171);
				Expect(() => Shows("チーム『翼の会") && Shows("を登録"));
				Assert.True(system.friend.MyFriend.GetInstance().CheckRegistFriend());
				PlayUntil(Idle);

				// before rank 2 the medal "+" opens the medal store: its row opens the medals on sale
				TapUntil(135, 30, () => TopType() == form.SubForm.TYPE_MEDAL_SHOP2 && Shows("メダルを買う"));
				KeyLater(KeyCode.Return);
				Expect(() => ((form.SubForm)Top()).page_ == 1);
				TapUntil(180, 265, Idle);

				// 草原2 again: rank 2, event 703
				Sortie(128, () => App().Check(1L << 48) && Idle());
				Assert.True(App().Check(1L << 42));

				// the medal "+": ワイロ商会 draws through (its pictures loaded), its offers page
				TapUntil(135, 30, () => TopType() == form.SubForm.TYPE_MEDAL_SHOP && Shows("メダルの購入履歴"));
				KeyLater(KeyCode.DownArrow);
				Key(KeyCode.Return);
				Expect(() => Shows("無料メダル"));
				Frames(5);
				Assert.Equal(486, ((game.DataPack)((form.SubForm)Top()).aryList_[((form.SubForm)Top()).page_].ElementAt(0)).GetItemData().id_);
				TapUntil(180, 265, Idle);

				// a sortie (草原, below the arena and 砂漠) enters the team in the arena; the arena's row tops the area select,
				// its first visit (615) talks and opens it; its ランキング lists the team
				money = (long)App().save_.lngs[1];
				Sortie(154, () => Idle() && (long)App().save_.lngs[1] > money);
				Explore(102);
				PlayUntil(() => TopType() == form.SubForm.TYPE_ARENA);
				Expect(() => Shows("対戦相手がいません"));
				TapLater(60, 265);
				Expect(() => TopType() == form.SubForm.TYPE_ARENA_LOG && Shows("翼の会"));
			});
		}

		[Fact]
		public void ABanOnTheServerReachesTheGameWhileTheArenaIsSearchedMoreOftenThanTheInterval()
		{
			InNewGame("arena-ban", () =>
			{
				bririlin.unity.system.BririlinBase ks = bririlin.unity.system.BririlinBase.GetInstance();
				try
				{
					// the arena's search syncs the ban (here every second): none on the server yet
					App().SynchronizeCheat(1000);
					Assert.False(ks.IsCheater());
					// the server bans the team
					bririlin.unity.system.GameDataRecord rec = new bririlin.unity.system.GameDataRecord(ks.GetFriendIdInt(), 0, true);
					rec.Add("ban", 1L);
					ks.ConnectGameData("t_gamedata_arena", rec);
					// searched again at every frame: once a second has passed the ban comes through
					Expect(() =>
					{
						App().SynchronizeCheat(1000);
						return ks.IsCheater();
					});
				}
				finally
				{
					ks.SetCheater(false);
					ks.Save();
				}
			});
		}
	}
}
