using System.Linq;
using form;
using main;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A later stage's battle as a player meets it: 砂漠1's goal holds the desert's creatures,
	/// whose hits go through a waiting team's AP into its airframes.
	/// </summary>
	[Collection("Engine")]
	public class BattleResultTests
	{
		private static bool Drawn(string part)
		{
			return UnityEngine.Frame.Last.Any(d => d.StartsWith("text") && d.Contains(part));
		}

		private static void Enter(int frames = 15)
		{
			SortieTests.Key(UnityEngine.KeyCode.Return);
			SortieTests.Frames(frames);
		}

		[Fact]
		public void TheDesertGoalsCreatureHitsAWaitingTeamsAirframes()
		{
			using (SortieTests.StartNewGame())
			{
				AppData apdat = AppData.GetInstance();
				SortieTests.DepartToTheField(1, 2);
				// いどう two cells to the goal: its creatures meet the leader there
				((game.Card)apdat.cards_.ElementAt(0)).value_ = 2;
				Enter(20);
				Enter(20);
				SortieTests.Key(UnityEngine.KeyCode.RightArrow);
				SortieTests.Frames(15);
				SortieTests.Key(UnityEngine.KeyCode.RightArrow);
				SortieTests.Frames(15);
				Enter(300);
				Chain.Expect(() => Drawn("敵と遭遇した!!"));
				Enter(300);
				Chain.Expect(() => apdat.frmBattle_ != null && apdat.frmBattle_.groups_ != null);
				BattleForm battle = apdat.frmBattle_;
				Assert.All(battle.groups_[1].units_.Where(u => u != null), u => Assert.Equal("サソリ", u.fighter_.creature_.name_));
				// the creatures hold out, as MeetTheRaid's enemy does: the team mate shot them down
				// before their hits got through the AP in some runs (the battle's draws are random)
				foreach (game.field.FieldUnit u in battle.groups_[1].units_.Where(u => u != null))
				{
					u.fighter_.status_[0] = u.fighter_.statusMax_[0] = 5000;
				}
				// 待機 at each command until a hit reaches an airframe or the battle ends
				Chain.Expect(() =>
				{
					if (battle.battleResult_ == -1)
					{
						if (battle.state_ == BattleForm.STATE_COMMAND && game.CommandBox.GetInstance().IsActive())
						{
							SortieTests.Key(UnityEngine.KeyCode.DownArrow);
							SortieTests.Key(UnityEngine.KeyCode.Return);
						}
						SortieTests.Frames(50);
					}
					return battle.battleResult_ != -1 || battle.groups_[0].units_.Any(u => u != null && u.fighter_.airplane_.durability_ < 480);
				});
				// its hits went through the AP into an airframe
				Assert.Contains(battle.groups_[0].units_, u => u != null && u.fighter_.airplane_.durability_ < 480);
			}
		}
	}
}
