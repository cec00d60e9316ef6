using System.Linq;
using form;
using game.field;
using main;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A battle on the first stage as a player meets it: a new game whose leader is made on the
	/// creation screen, the departure, a move that meets the stage's raid, then the command
	/// cards (weapon, skill, item), a win or a loss and what follows.
	/// </summary>
	[Collection("Engine")]
	public class BattleTests
	{
		private static AppData App()
		{
			return AppData.GetInstance();
		}

		private static FormManager Forms()
		{
			return FormManager.GetInstance();
		}

		internal static void Until(System.Func<bool> done, int frames = Chain.LIMIT_FRAMES)
		{
			if (!Chain.WaitFor(done, frames))
			{
				Assert.Fail(Chain.Screen());
			}
		}

		private static bool Drawn(string text)
		{
			return UnityEngine.Frame.Last.Any(d => d.StartsWith("text") && d.EndsWith(" " + text));
		}

		private static bool Shown(string part)
		{
			return UnityEngine.Frame.Last.Any(d => d.StartsWith("text") && d.Contains(part));
		}

		private static BattleForm Battle()
		{
			return App().frmBattle_;
		}

		private static FieldUnit Leader()
		{
			return Battle().groups_[0].units_[0];
		}

		private static FieldUnit Enemy()
		{
			return Battle().groups_[1].units_.First(u => u != null);
		}

		/// <summary>
		/// A new game (the leader with its job's skills, as the creation screen gives them), a
		/// plane for the leader, the first stage's departure, and a one-cell move: the stage's
		/// raid comes and the battle waits for the leader's command.
		/// </summary>
		internal static void MeetTheRaid(System.Action<AppData> test)
		{
			using (SortieTests.StartNewGame())
			{
				// the creation screen's confirmation gives the leader its job's skills
				App().GetLeader().ChangeJob(App().GetLeader().job_, false);
				SortieTests.DepartToTheField();
				// いどう with a one-cell card, one cell right, confirmed: the landing fills the
				// first stage's encounter gauge
				((game.Card)App().cards_.ElementAt(0)).value_ = 1;
				SortieTests.Key(UnityEngine.KeyCode.Return);
				SortieTests.Frames(20);
				SortieTests.Key(UnityEngine.KeyCode.Return);
				SortieTests.Frames(20);
				SortieTests.Key(UnityEngine.KeyCode.RightArrow);
				SortieTests.Frames(15);
				SortieTests.Key(UnityEngine.KeyCode.Return);
				// the raid's notice takes a key
				Until(() => Drawn("敵の襲撃だ!!"), 300);
				SortieTests.Key(UnityEngine.KeyCode.Return);
				// the enemy holds out until the leader's turn (the team mate may move first)
				Until(() => Forms().GetTopForm() is BattleForm && Battle().groups_ != null);
				Enemy().fighter_.status_[0] = Enemy().fighter_.statusMax_[0] = 5000;
				Until(() => Forms().GetTopForm() is BattleForm && Battle().state_ == BattleForm.STATE_COMMAND
					&& Battle().activeUnit_ == Leader() && game.CommandBox.GetInstance().IsActive());
				SortieTests.Frames(10);
				test(App());
			}
		}

		// every card of the hand becomes one type; the command (戦闘) opens the cards and the
		// first is played
		internal static void PlayCard(int type)
		{
			for (int c = 0; c < App().cards_.Size(); c++)
			{
				((game.Card)App().cards_.ElementAt(c)).type_ = type;
			}
			SortieTests.Key(UnityEngine.KeyCode.Return);
			SortieTests.Frames(10);
			SortieTests.Key(UnityEngine.KeyCode.Return);
			SortieTests.Frames(10);
		}

		private static void Enter(int frames = 10)
		{
			SortieTests.Key(UnityEngine.KeyCode.Return);
			SortieTests.Frames(frames);
		}

		[Fact]
		public void TheWeaponShootsTheEnemyDownAndTheWinPaysExperience()
		{
			MeetTheRaid(apdat =>
			{
				int level = apdat.GetLeader().level_;
				long exp = apdat.GetLeader().exp_;
				Enemy().fighter_.status_[0] = Enemy().fighter_.statusMax_[0] = 1;
				PlayCard(game.Card.TYPE_ACTION);
				Assert.Equal(SubForm.TYPE_ARMS_SELECT, ((SubForm)Forms().GetTopForm()).type_);
				Enter();
				// the target choice offers the enemy, not the own team
				Assert.Equal(SubForm.TYPE_TARGET_SELECT, ((SubForm)Forms().GetTopForm()).type_);
				Assert.Same(Enemy(), game.CommandBox.GetInstance().GetSelectTarget().units_.FirstElement());
				Enter();
				Until(() => Forms().GetTopForm() is ResultForm);
				Assert.Equal(BattleForm.RES_WIN, Battle().battleResult_);
				Assert.Equal(Leader().fighter_.statusMax_[0], Leader().fighter_.status_[0]);
				Until(() =>
				{
					if (!(Forms().GetTopForm() is FieldForm))
					{
						Enter(8);
					}
					return Forms().GetTopForm() is FieldForm;
				});
				Assert.Same(apdat.frmField_, Forms().GetTopForm());
				Assert.True(apdat.GetLeader().level_ > level || apdat.GetLeader().exp_ > exp);
			});
		}

		[Fact]
		public void TheItemCardRepairsTheActiveUnit()
		{
			MeetTheRaid(apdat =>
			{
				Leader().fighter_.status_[0] = 1;
				PlayCard(game.Card.TYPE_ITEM);
				Until(() => Leader().fighter_.status_[0] > 1);
				Assert.DoesNotContain(UnityEngine.Frame.Last, d => d.EndsWith(" エラーが発生しました。"));
			});
		}

		[Fact]
		public void TheSkillCardShootsWithTheLeadersSkill()
		{
			MeetTheRaid(apdat =>
			{
				PlayCard(game.Card.TYPE_CALL);
				SubForm skills = (SubForm)Forms().GetTopForm();
				Assert.Equal(SubForm.TYPE_SKILL_SELECT, skills.type_);
				// the leader's skills (from its job) sit apart from the ids the battle keeps for
				// the bad enchants and the item and throw cards
				data.SkillData shoot = apdat.skillData_[skills.list1_[0]];
				Assert.Equal("射撃", shoot.name_);
				Assert.All(skills.list1_.Where(id => id != -1), id => Assert.True(id >= data.SkillData.BADENCHANT_MAX && id != data.SkillData.ID_CARD_HEAL && id != data.SkillData.ID_CARD_TROUBLE));
				// 射撃 chooses a weapon, then the target; the window closes and the unit attacks
				Enter();
				Assert.Equal(SubForm.TYPE_ARMS_SELECT, ((SubForm)Forms().GetTopForm()).type_);
				Enter();
				Enter();
				Assert.Same(Battle(), Forms().GetTopForm());
				Until(() => Battle().state_ == BattleForm.STATE_BATTLE, 100);
				// the full battle view lays the shot out and its bullet reaches the enemy
				Until(() => Shown("のダメージ") || Shown("全て回避した") || Shown("損傷なし"), 600);
			});
		}

		[Fact]
		public void TheBattleScreenShowsTheCommandBoxAndTheStatusBoxes()
		{
			MeetTheRaid(apdat =>
			{
				// drawn into the battle's offscreen as the field's HUD is: the commands, the
				// question and the team mate's box under its short name
				Assert.True(Drawn("戦闘") && Shown("はどうする？"), string.Join("|", UnityEngine.Frame.Last.Where(d => d.StartsWith("text"))));
				Assert.True(Drawn("副長"));
			});
		}

		[Fact]
		public void TheRightSoftKeyLeavesTheBattle()
		{
			MeetTheRaid(apdat =>
			{
				Assert.True(Drawn("状態") && Drawn("退却"));
				Play.Tap(180, 265);
				SortieTests.Frames(10);
				// no one else to fight on: the whole team leaves and the sortie ends
				Until(() => Shown("戦闘から離脱し、"));
				Enter();
				Until(() => Battle().battleResult_ == BattleForm.RES_DRAW, 300);
			});
		}

		[Fact]
		public void TheWeaponWindowIsDrawnInTheFrameThatOpensIt()
		{
			MeetTheRaid(apdat =>
			{
				for (int c = 0; c < apdat.cards_.Size(); c++)
				{
					((game.Card)apdat.cards_.ElementAt(c)).type_ = game.Card.TYPE_ACTION;
				}
				Enter();
				// the action card is played in this frame's update; the battle under the window
				// reads the window's list when the frame is drawn
				UnityEngine.Input.SetKey(UnityEngine.KeyCode.Return, true);
				SortieTests.Frames(1);
				UnityEngine.Input.SetKey(UnityEngine.KeyCode.Return, false);
				// the frame is drawn to its end: the window's soft label comes after the forms
				Assert.Equal(SubForm.TYPE_ARMS_SELECT, ((SubForm)Forms().GetTopForm()).type_);
				Assert.True(Drawn("戻る"));
				SortieTests.Frames(1);
			});
		}

		[Fact]
		public void TheTrainersMachineGunLeavesItsCompatibilityPlain()
		{
			MeetTheRaid(apdat =>
			{
				// the gun's air/ground use is its own: the plane fights at 100% either way
				Assert.Equal(100, Leader().fighter_.GetStatus(game.Fighter.STATUS_TO_AIR));
				Assert.Equal(100, Leader().fighter_.GetStatus(game.Fighter.STATUS_TO_GROUND));
			});
		}

		/// <summary>
		/// The first stage cleared at once (a two-cell card onto the goal): the adventure result,
		/// the rank-up and the town's growth show their figures, the money goes up, and the first
		/// clear finds the desert (the new-field screen).
		/// </summary>
		[Fact]
		public void TheFirstClearShowsTheResultsAndANewArea()
		{
			using (SortieTests.StartNewGame())
			{
				long money = (long)App().save_.lngs[1];
				SortieTests.DepartToTheField();
				((game.Card)App().cards_.ElementAt(0)).value_ = 2;
				Enter(20);
				Enter(20);
				for (int i = 0; i < 2; i++)
				{
					SortieTests.Key(UnityEngine.KeyCode.RightArrow);
					SortieTests.Frames(15);
				}
				Enter(100);
				System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>();
				Chain.WaitFor(() =>
				{
					if (!Shown("発見しました"))
					{
						foreach (string d in UnityEngine.Frame.Last.Where(d => d.StartsWith("text")))
						{
							seen.Add(d.Substring(d.IndexOf(' ', 5) + 1));
						}
						Enter(15);
					}
					return Shown("発見しました");
				});
				Assert.True(Shown("砂漠を"), string.Join("|", seen));
				// the adventure result's figures, the rank-up and the town's growth
				Assert.True(seen.Contains("1 ﾀｰﾝ") && seen.Contains("66.66%") && seen.Contains("300円"), string.Join("|", seen));
				Assert.Contains("階級が0から1に上がった！", seen);
				Assert.Contains("3.50%", seen);
				Assert.True((long)App().save_.lngs[1] > money);
			}
		}

		[Fact]
		public void TheEnemyShootsBackAndTheLostBattleLeavesTheStage()
		{
			MeetTheRaid(apdat =>
			{
				// the team's airframes at their last point and no AP left
				foreach (FieldUnit unit in Battle().groups_[0].units_.Where(u => u != null))
				{
					unit.fighter_.status_[0] = 0;
					unit.fighter_.airplane_.durability_ = 1;
				}
				Chain.WaitFor(() =>
				{
					if (!(Forms().GetTopForm() is SubForm && Drawn("全滅しました…")))
					{
						if (Battle().state_ == BattleForm.STATE_COMMAND && game.CommandBox.GetInstance().IsActive())
						{
							PlayCard(game.Card.TYPE_ACTION);
							Enter();
							Enter();
						}
						SortieTests.Frames(100);
					}
					return Forms().GetTopForm() is SubForm && Drawn("全滅しました…");
				});
				Assert.True(Drawn("全滅しました…"), Chain.Screen());
				Assert.Equal(BattleForm.RES_LOSE, Battle().battleResult_);
				// the window draws the team's faces on its retry button, and its label after them
				SortieTests.Frames(30);
				Assert.True(Drawn("続けるよ!"));
			});
		}
	}
}
