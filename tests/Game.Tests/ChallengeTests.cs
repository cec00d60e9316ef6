using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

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
				// tells of; its plan, the lobby, our team alone
				RegisterTeam();
				Minstrel();
				Lobby();
				Expect(() => Shows(" 自分たちだけ"));
				TapUntil(150, 231, () => Shows("自分のチームだけで"));
				TapLater(86, 171);

				// the field: a move by the arrow keys until its route is full, a battle fought
				// out, and so on until the stage's turns run out and the pub comes back
				bool battle = false;
				PlayUntil(() =>
				{
					Assert.False(Shows("エラーが発生しました"));
					battle |= Top() == App().frmBattle_;
					KeyCode[] keys = { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.LeftArrow };
					for (int i = 0; i < 40 && Top() == App().frmField_ && App().frmField_.state_ == form.FieldForm.STATE_MOVE_SELECT; i++)
					{
						Key(keys[System.Random.Shared.Next(4)]);
						Frames(10);
						Key(KeyCode.Return);
						Frames(5);
					}
					return battle && Idle();
				});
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
