using System;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// A guerrilla area by play from a new game through Main: once 砂漠2 is cleared (the areas'
	/// terms), 霧の谷 (area 11) shows on its day, Saturday, for its two hours: announced (event
	/// 565 and the advertise dialog, SubForm 60 新しい地域), listed in the area select and flown
	/// (its stage's goal holds 霧の怪鳥), then hidden again after its hours (event 566). The game's
	/// clock is moved only by the offset that GetTimeMillis adds (save_.lngs[16]).
	/// </summary>
	[Collection("Engine")]
	public class GuerrillaTests
	{
		// what the announcement showed: its talk, and the advertise dialog for the area (SubForm 60:
		// 新しい地域 霧の谷を発見しました!!)
		private bool told_;
		private bool advertised_;

		private bool Announced()
		{
			told_ |= Shows("霧の谷が現れました!!");
			advertised_ |= TopType() == form.SubForm.TYPE_NEW_FIELD && Shows("発見しました!!") && ((form.SubForm)Top()).area_ == App().areaData_[11];
			return told_ && advertised_;
		}

		// back in the pub once the sortie's result is taken (save_.ints[29])
		private bool Back()
		{
			return (int)App().save_.ints[29] == -1 && Idle();
		}

		// the leader's turn in a battle with its AP down to a サソリ's hit (under 200)
		private static bool InDanger()
		{
			form.BattleForm battle = App().frmBattle_;
			return battle != null && Top() == battle && battle.state_ == form.BattleForm.STATE_COMMAND && !battle.activeUnit_.IsCompanion() && battle.activeUnit_.fighter_.status_[0] <= 200;
		}

		// the area's last stage found (the first row of the area select) flown until cleared; on
		// 砂漠2 (the birds' damage on the way, a サソリ at the goal) a T-1 that another hit would
		// shoot down (its plane lost) leaves the battle and the sortie (退却, はい) and flies again
		// once its stamina is back, half an hour on
		private void Clear(int stage)
		{
			while (App().stageData_[stage].state_ != data.StageData.STATE_CLEAR)
			{
				bool flown = false;
				Sortie(102, () =>
				{
					flown |= form.FormManager.GetInstance().GetForm(0) is form.FieldForm;
					Announced();
					return flown && Back() || stage == 3 && InDanger();
				});
				if (stage == 3 && InDanger())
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

		[Fact]
		public void TheMistValleyIsAnnouncedOnItsDayFlownAndHiddenAfterItsHours()
		{
			InNewGame("guerrilla", () =>
			{
				// the clock to the coming Saturday, 0:00 in the game's time zone (a new game's
				// Thursday morning, ThursdayMorning, is before it)
				long now = main.AppData.GetTimeMillis();
				int[] today = (int[])App().GetCalendar(now).Clone();
				MoveClock(App().GetCalendarTime(today[0], today[1], today[2] + (6 - today[3] + 7) % 7, 0) - now);

				// a T-1, 草原1 (the desert found), then 砂漠1 and 砂漠2, each the first row
				GuildComes();
				Clear(2);
				Clear(3);

				// back in the pub: 霧の谷 shows on its day and is announced
				PlayOn(() => Announced() && Back());
				Assert.True(App().areaData_[11].IsAppear());
				Assert.False(App().areaData_[61].IsAppear() || App().areaData_[63].IsAppear());

				// it tops the area select; its stage's goal: 霧の怪鳥 met
				Explore(102);
				Expect(() => TopType() == form.SubForm.TYPE_STAGE_SELECT && Shows("霧の谷"));
				TapLater(91, 208);
				PlayUntil(() => App().frmBattle_ != null && Top() == App().frmBattle_ && Shows("霧の怪鳥"));
				Assert.All(Array.FindAll(App().frmBattle_.groups_[1].units_, u => u != null), u => Assert.Equal("霧の怪鳥", u.fighter_.creature_.name_));
				PlayOn(Back);

				// two hours on: it leaves (566) and is off the area select
				MoveClock(2L * 60 * 60 * 1000 + 60 * 1000);
				bool told = false;
				PlayOn(() => (told |= Shows("霧の谷は去っていきました")) && Idle());
				Assert.Equal(data.AreaData.STATE_HIDE, App().areaData_[11].state_);
				Explore();
				Expect(() => TopType() == form.SubForm.TYPE_FIELD_SELECT && Shows("砂漠"));
				Assert.False(Shows("霧の谷"));
			});
		}
	}
}
