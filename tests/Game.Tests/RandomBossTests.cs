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
	}
}
