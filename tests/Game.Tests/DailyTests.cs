using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// What comes back with the days, by play from a new game through Main, the clock moved by the
	/// offset GetTimeMillis adds (save lngs[16]): the challenge area after its wait, the task of
	/// each next day (本日の課題).
	/// </summary>
	[Collection("Engine")]
	public class DailyTests
	{
		private const long HOUR = 3600000L;

		// a plane lost in a run is handed over again (探検 with none, as a new game's first)
		private static void PlaneReady()
		{
			if (App().airplanes_.Size() == 0)
			{
				FirstPlane();
			}
		}

		[Fact]
		public void ChallengeAreaOpensAgainAfterItsWait()
		{
			InNewGame("daily-challenge", () =>
			{
				RegisterTeam();
				Minstrel();
				// two runs use both tickets: the area list tells of the wait
				for (int run = 0; run < 2; run++)
				{
					PlaneReady();
					ChallengeAlone();
				}
				PlaneReady();
				Explore();
				Expect(() => TopType() == 26 && Shows("再開まで"));
				TapUntil(180, 265, Idle);
				// a day on, more than its ten hours: past the new day's login bonus the area is
				// entered again
				MoveClock(24 * HOUR);
				Expect(() => TopType() == form.SubForm.TYPE_LOGIN_BONUS);
				PlayOn(Idle);
				Lobby();
			});
		}

		[Fact]
		public void NextDaysBringNewTasks()
		{
			InNewGame("daily-task", program =>
			{
				PlayUntil(Idle);
				// the trial person starts the tasks
				TapObject(o => o.type_ == game.room.RoomObject.TYPE_TRIAL);
				Expect(() => TopType() == form.SubForm.TYPE_TRIAL_LIST);
				TapUntil(180, 265, Idle);
				// the hangar's first news (event 346) opens the calendar news, as in a new game's
				// first steps
				TapLater(60, 265);
				Expect(() => TopType() == 11 && Shows("基地について"));
				TapUntil(180, 265, Idle);
				// 戻る to the pub
				TapUntil(60, 265, () => Idle() && App().frmGame_.state_ == form.GameForm.STATE_PUB);
				int last = -1;
				for (int day = 1; day <= 2; day++)
				{
					// a day on: the pub gives the login bonus; saved (メニュー, ｼｽﾃﾑ, セーブ), the
					// program again on the game's data anew (the title's AllInit) and 続きから: the
					// login news tells the day's task
					MoveClock(24 * HOUR);
					Expect(() => TopType() == form.SubForm.TYPE_LOGIN_BONUS);
					PlayOn(Idle);
					Menu();
					TapLater(40, 134);
					TapLater(100, 133);
					Expect(() => Shows("ゲームセーブ完了"));
					App().reservedAllInit_ = true;
					program.Restart();
					Expect(() => Shows("続きから"));
					TapLater(50, 25);
					Expect(() => TopType() == form.SubForm.TYPE_LOGIN_NEWS && Shows("本日の課題"));
					game.TrialEvent task = App().GetTodayTrial();
					Assert.True(task.day_ > last, Screen());
					Assert.True(Shows(task.GetExplain()), Screen());
					last = task.day_;
					// OK to the news, till the pub is open
					PlayOn(() => Idle() && App().frmGame_.state_ != form.GameForm.STATE_OPEN);
				}
			});
		}
	}
}
