using System;
using System.Linq;
using System.Threading;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// Hiring, pupils and skills by play from a new game: the free mercenary's contract, the guild's
	/// licence it opens, the leader's skills.
	/// </summary>
	[Collection("Engine")]
	public class Chain4Tests
	{
		private static bool TopIs(int type)
		{
			return Top() is form.SubForm sub && sub.type_ == type;
		}

		private static void Screen(bool done)
		{
			Assert.True(done, "the screen shows:\n" + string.Join("\n", UnityEngine.Frame.Last) + "\ntop: " + Top());
		}

		// frames at about the game's pace (a new form ignores input for a moment of real time)
		private static bool WaitFor(Func<bool> done, int frames = 600)
		{
			for (int i = 0; i < frames && !done(); i++)
			{
				Frames(1);
				Thread.Sleep(5);
			}
			return done();
		}

		// reads the talk windows on top to their end
		private static void CloseTalks()
		{
			while (TopIs(0))
			{
				Thread.Sleep(350);
				Key(UnityEngine.KeyCode.Return);
				Frames(10);
			}
		}

		private static void TapObject(int type)
		{
			game.room.RoomObject o = null;
			for (int i = 0; i < App().pubObjects_.Size() && o == null; i++)
			{
				game.room.RoomObject each = (game.room.RoomObject)App().pubObjects_.ElementAt(i);
				o = each.type_ == type ? each : null;
			}
			Assert.NotNull(o);
			int[] r = o.GetBoundRect();
			int[] cam = App().frmGame_.cam_[0];
			TapLater(o.GetX() + r[0] + r[2] / 2 - cam[0], o.GetY() - o.GetH() + r[1] + r[3] / 2 - cam[1] + form.GameForm.VIEW_Y);
		}

		/// <summary>A new game through Main, its opening read to the end; then the test's part.</summary>
		private static void InNewGame(Action part)
		{
			Chain.InNewGame("chain4", () =>
			{
				CloseTalks();
				Assert.True(WaitFor(() => Top() == App().frmGame_));
				part();
			});
		}

		[Fact]
		public void TheFirstHireOpensTheGuildsLicenceAndTheLicenceOpensPupils()
		{
			InNewGame(() =>
			{
				// the free mercenary's talk, his contract, はい
				TapObject(game.room.RoomObject.TYPE_FREE_MERCENARY);
				CloseTalks();
				Screen(TopIs(16));
				// its left key lists the members (label 34)
				Frames(5);
				Screen(UnityEngine.Frame.Last.Any(d => d.EndsWith(" メンバー")));
				TapLater(168, 227);
				TapLater(90, 175);
				Screen(WaitFor(() => App().members_.Size() == 2));
				Assert.True((long)App().save_.lngs[1] < 5000L);
				// the hire's talk; the guild then sits in the pub and sells the licence (event 753)
				Assert.True(WaitFor(() =>
				{
					if (Top() != App().frmGame_)
					{
						Thread.Sleep(350);
						Key(UnityEngine.KeyCode.Return);
					}
					return App().Check(8L);
				}, 1500));
				CloseTalks();
				Assert.True(App().Check(1L << 29));
				TapObject(game.room.RoomObject.TYPE_GUILD);
				Screen(UnityEngine.Frame.Last.Any(d => d.Contains(" 親方免許は")));
				long money = (long)App().save_.lngs[1];
				CloseTalks();
				TapLater(90, 175);
				CloseTalks();
				Screen(App().Check(16384L));
				Assert.Equal(money - App().itemData_[202].GetPrice(), (long)App().save_.lngs[1]);
				TapObject(game.room.RoomObject.TYPE_GUILD);
				Screen(WaitFor(() => TopIs(form.SubForm.TYPE_PUPIL_MANAGER)));
			});
		}

		[Fact]
		public void TheLeaderLearnsOnlyHisOwnSkillsAndALearntSkillShowsItsResult()
		{
			InNewGame(() =>
			{
				// メニュー, ﾊﾟｲﾛｯﾄ, スキルを成長
				TapLater(180, 265);
				TapLater(33, 89);
				TapLater(70, 222);
				Screen(TopIs(47));
				int[] skills = ((form.SubForm)Top()).qlist1_.SelectMany(page => page).ToArray();
				Assert.Equal(new[] { 10, 11, 12 }, skills.OrderBy(id => id));
				// ﾉｰﾏﾙｽｷﾙ, 応急修理: a new game has no mile points
				TapLater(105, 78);
				TapLater(80, 117);
				Screen(UnityEngine.Frame.Last.Any(d => d.EndsWith(" ﾏｲﾙﾎﾟｲﾝﾄが不足しています")));
				TapLater(120, 171);

				// the points that the first clear brings (event 750)
				App().AddPoint(100);
				TapLater(80, 117);
				Screen(TopIs(form.SubForm.TYPE_ACQUIRE_SKILL_TRY));
				// 習得に挑戦する
				Screen(WaitFor(() =>
				{
					Thread.Sleep(100);
					Key(UnityEngine.KeyCode.Return);
					return ((form.SubForm)Top()).mode_ != 0;
				}, 30));
				Screen(WaitFor(() => UnityEngine.Frame.Last.Any(d => d.EndsWith(" 強化しました!!")), 1500));
				Screen(WaitFor(() =>
				{
					if (TopIs(form.SubForm.TYPE_ACQUIRE_SKILL_TRY))
					{
						Key(UnityEngine.KeyCode.Return);
					}
					return TopIs(47);
				}));
				Assert.Equal(2, (int)App().GetLeader().skillLevel_[12]);
			});
		}

		[Fact]
		public void TimeElementsGiveTheDays()
		{
			// an area's first clear notes the days and hours since the game began
			int[] t = main.AppData.GetTimeElements(((2 * 24 + 5) * 60L + 3) * 60000L);
			Assert.Equal(new[] { 0, 0, 3, 5, 2 }, t);
		}
	}
}
