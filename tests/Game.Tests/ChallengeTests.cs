using System.Linq;
using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// The challenge area (腕試しの地) by play from a new game through Main: its lobby, our team
	/// alone, its first stage's field and battles until the stage ends; and its later stages.
	/// </summary>
	[Collection("Engine")]
	public class ChallengeTests
	{
		[Fact]
		public void ChallengeStageBattleIsFought()
		{
			InNewGame("challenge", () =>
			{
				// as OnlineTests: the team registered, the minstrel's ranking and the challenge area he
				// tells of; its lobby, our team alone, its first stage played out
				RegisterTeam();
				Minstrel();
				ChallengeAlone();
			});
		}

		// the stages past the first draw landforms 0-9: each borrows the chips of an area of its
		// landform and takes its enemies from the creatures that live there
		[Fact]
		public void LaterStagesOfEveryLandformMakeEnemyGroups()
		{
			InNewGame("challenge-stages", () =>
			{
				data.AreaData area = App().challengeArea_;
				area.Find(false);
				bool[] drawn = new bool[data.AreaData.LANDFORM_END];
				for (int i = 1; i < 30 && drawn.Contains(false); i++)
				{
					area.MakeChallengeStage(i);
					data.StageData stage = App().stageData_[area.stages_[i]];
					drawn[stage.chalLandform_] = true;
					global::game.field.Field field = new global::game.field.Field();
					field.Init(area, stage);
					Assert.NotNull(field.MakeEnemyGroup());
				}
				Assert.DoesNotContain(false, drawn);
			});
		}
	}
}
