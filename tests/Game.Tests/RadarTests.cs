using UnityEngine;
using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// The field radar and the ending by play from a new game through Main: 砂漠1's clear script
	/// turns the radar on (flag 1&lt;&lt;35), which on 砂漠2 shows the hidden 宝箱 and 敵襲 near the
	/// party (its blips, 近くに反応！); 砂漠2 cleared clears the desert, whose clear script turns on
	/// the ending (flag 1&lt;&lt;37): the クリア screen (SubForm 149) in the pub.
	/// </summary>
	[Collection("Engine")]
	public class RadarTests
	{
		private const int DESERT = 1;
		private const int DESERT1 = 2;
		private const int DESERT2 = 3;
		private const long RADAR = 1L << 35;
		private const long ENDING = 1L << 37;

		// back in the pub once the sortie's result is taken (save_.ints[29])
		private static bool Back()
		{
			return (int)App().save_.ints[29] == -1 && Idle();
		}

		// the leader's turn in a battle with its AP down to a サソリ's hit (under 200)
		private static bool InDanger()
		{
			form.BattleForm battle = App().frmBattle_;
			return battle != null && Top() == battle && battle.state_ == form.BattleForm.STATE_COMMAND && !battle.activeUnit_.IsCompanion() && battle.activeUnit_.fighter_.status_[0] <= 200;
		}

		// the desert's stage found last (the first row of the area select) flown until cleared; a
		// T-1 that another hit would shoot down leaves the battle and the sortie (退却, はい) and
		// flies again once its stamina is back, half an hour on; seen is looked at on the way
		private static void Clear(int stage, System.Func<bool> seen)
		{
			while (App().stageData_[stage].state_ != data.StageData.STATE_CLEAR)
			{
				bool flown = false;
				Sortie(102, () =>
				{
					flown |= form.FormManager.GetInstance().GetForm(0) is form.FieldForm;
					seen();
					return flown && Back() || InDanger();
				});
				if (InDanger())
				{
					Expect(() =>
					{
						if (Top() == App().frmBattle_)
						{
							Play.Key(KeyCode.F2);
							Play.Frames(5);
						}
						return Top() != App().frmBattle_;
					});
					PlayOn(Back);
					MoveClock(30L * 60 * 1000);
				}
			}
		}

		// from a new game: a T-1, 草原1 (the desert found), then 砂漠1 cleared
		private static void RadarOn()
		{
			GuildComes();
			Assert.False(App().Check(RADAR));
			Clear(DESERT1, () => false);
			Assert.True(App().Check(RADAR));
		}

		[Fact]
		public void TheRadarShowsTheHiddenCellsNearThePartyOnTheDesert()
		{
			InNewGame("radar", () =>
			{
				RadarOn();
				// 砂漠2: on the way to its goal the hidden 宝箱 (cell 100) or 敵襲 (101), two cells
				// or nearer, is swept onto the radar (its blips) and the notice tells of it
				form.FieldForm field = null;
				Sortie(102, () => (field = App().frmField_) != null && Top() == field && Shows("近くに反応！") && field.raderObjects_.Size() > 0);
				Assert.Equal(App().stageData_[DESERT2], field.field_.stage_);
				int[] blip = (int[])field.raderObjects_.ElementAt(0);
				Assert.Equal(100, field.raderChips_[blip[1]].blind_);
				Assert.True(field.raderChips_[blip[1]].eventId_ >= 100);
			});
		}

		[Fact]
		public void ClearingTheDesertShowsTheEnding()
		{
			InNewGame("ending", () =>
			{
				RadarOn();
				Assert.False(App().Check(ENDING));
				// the desert cleared (its last stage): its clear script, then the ending in the
				// pub; OK closes it once its confetti is down
				bool ended = false;
				System.Func<bool> ending = () => ended |= TopType() == form.SubForm.TYPE_ENDING && Shows("クリア");
				Clear(DESERT2, ending);
				PlayOn(() => ending() && Idle());
				Assert.Equal(data.AreaData.STATE_CLEAR, App().areaData_[DESERT].state_);
				Assert.False(App().Check(ENDING));
			});
		}
	}
}
