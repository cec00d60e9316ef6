using System;
using System.Linq;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.RandomQuestTests;

namespace Game.Tests
{
	/// <summary>
	/// A random 討伐 by play from a new game: it is drawn for a cleared stage of the desert (area
	/// flag 2), 砂漠1, whose goal chip (event 1) takes the quest's boss; the boss appears there and
	/// the quest is won by beating it.
	/// </summary>
	[Collection("Engine")]
	public class RandomBossTests
	{
		[Fact]
		public void ARandomHuntsBossAppearsOnItsStageAndBeatenWinsIt()
		{
			InNewGame("boss", () =>
			{
				RandomQuestsCome();
				// a 討伐 on the board; with none, a later hour (the clock's offset) brings more
				Func<string, bool> hunt = t => t.EndsWith("退治");
				Expect(() =>
				{
					Enter(Idle);
					OpenBoard();
					if (WaitFor(() => UnityEngine.Frame.Last.Any(l => l.StartsWith("text ") && hunt(l)), 20))
					{
						return true;
					}
					MoveClock(5 * 3600000L);
					return false;
				});
				string name = UnityEngine.Frame.Last.Where(l => l.StartsWith("text ")).Select(l => l.Substring(l.IndexOf(' ', 5) + 1)).First(hunt);
				game.Quest quest = Enumerable.Range(0, App().questList_.Size()).Select(i => (game.Quest)App().questList_.ElementAt(i)).First(q => q.GetName() == name);
				string boss = App().creatureData_[quest.bossLeader_].name_;
				TapText(t => t == name);
				Expect(() => TextAt(167) == "砂漠");
				Assert.Equal("砂漠1", App().stageData_[quest.questData_[0]].name_);

				// 開始する, then the stage flown: at the goal the quest's boss appears
				TapLater(120, 208);
				Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN);
				PlayUntil(() => UnityEngine.Frame.Last.Any(l => l.EndsWith(" " + boss + "があらわれた!") || l.EndsWith(" " + boss + "達があらわれた!")));
				Assert.Same(quest, ((form.BattleForm)Top()).groups_[1].battleScriptQuest_);
				Assert.True(App().questList_.Contains(quest));

				// the battle won, the client's reward: the quest is done
				bool won = false;
				PlayUntil(() => (won |= Top() is form.BattleForm battle && battle.battleResult_ == 0 && battle.groups_[1].battleScriptQuest_ == quest)
					&& TopType() == form.SubForm.TYPE_QUEST_PRIZE && Shows("成功報酬"));
				Enter(Idle);
				Assert.False(App().questList_.Contains(quest));
			});
		}

		[Fact]
		public void ABossQuestForAnAreaWithoutBossesOfItsStrengthTakesWeakerOnes()
		{
			InNewGame("boss-strength", () =>
			{
				PlayUntil(Idle);
				main.AppData a = App();
				data.PartsData[] parts = a.partsData_.Where(p => p != null).ToArray();
				sbyte[][] technology = parts.Select(p => p.appearTechnology_).ToArray();
				int[] state = parts.Select(p => p.state_).ToArray();
				bool[] lottery = parts.Select(p => p.isLottery_).ToArray();
				data.CreatureData[] strong = a.creatureData_.Where(c => c != null && c.strength_ > 4).ToArray();
				int[][] habitats = strong.Select(c => c.habitats_).ToArray();
				try
				{
					// the parts found are of the top value (a boss of strength 8 to 10 is asked for),
					// and no boss stronger than 4 lives in any area
					foreach (data.PartsData p in parts)
					{
						p.appearTechnology_ = new sbyte[] { 10 };
						p.state_ = 1;
						p.isLottery_ = true;
					}
					foreach (data.CreatureData c in strong)
					{
						c.habitats_ = new int[c.habitats_.Length];
					}
					// random quests drawn until a 討伐 or 護衛 (a boss quest) is on the board
					Func<game.Quest> boss = () => Enumerable.Range(0, a.questList_.Size()).Select(i => (game.Quest)a.questList_.ElementAt(i))
						.FirstOrDefault(q => q.questType_ == 1 || q.questType_ == 2);
					System.Threading.Tasks.Task draw = System.Threading.Tasks.Task.Run(() =>
					{
						while (boss() == null)
						{
							a.AddRandomQuest(main.AppData.GetTimeMillis());
						}
					});
					Assert.True(draw.Wait(TimeSpan.FromSeconds(60)), "the boss quest was never made");
					Assert.Equal(4, a.creatureData_[boss().bossLeader_].strength_);
					Expect(() => Shows("依頼『" + boss().GetName() + "』が届きました"));
				}
				finally
				{
					for (int i = 0; i < parts.Length; i++)
					{
						parts[i].appearTechnology_ = technology[i];
						parts[i].state_ = state[i];
						parts[i].isLottery_ = lottery[i];
					}
					for (int i = 0; i < strong.Length; i++)
					{
						strong[i].habitats_ = habitats[i];
					}
				}
			});
		}
	}
}
