using System;
using System.Linq;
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
	public class HiringTests
	{
		private static bool TopIs(int type)
		{
			return Top() is form.SubForm sub && sub.type_ == type;
		}

		private static void TapObject(int type)
		{
			Chain.TapObject(o => o.type_ == type);
		}

		/// <summary>A new game through Main, its opening read to the end; then the test's part.</summary>
		private static void InNewGame(Action part)
		{
			Chain.InNewGame("chain4", () =>
			{
				ReadTalks();
				Expect(() => Top() == App().frmGame_);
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
				ReadTalks();
				Expect(() => TopIs(16));
				// its left key lists the members (label 34)
				Frames(5);
				Expect(() => UnityEngine.Frame.Last.Any(d => d.EndsWith(" メンバー")));
				// 契約する, はい; the hire's talk; the guild then sits in the pub and sells the licence
				Contract();
				Assert.Equal(2, App().members_.Size());
				Assert.True((long)App().save_.lngs[1] < 5000L);
				Assert.True(App().Check(1L << 29));
				TapObject(game.room.RoomObject.TYPE_GUILD);
				Expect(() => UnityEngine.Frame.Last.Any(d => d.Contains(" 親方免許は")));
				long money = (long)App().save_.lngs[1];
				ReadTalks();
				TapLater(90, 175);
				ReadTalks();
				Expect(() => App().Check(16384L));
				Assert.Equal(money - App().itemData_[202].GetPrice(), (long)App().save_.lngs[1]);
				TapObject(game.room.RoomObject.TYPE_GUILD);
				Expect(() => TopIs(form.SubForm.TYPE_PUPIL_MANAGER));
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
				Expect(() => TopIs(47));
				int[] skills = ((form.SubForm)Top()).qlist1_.SelectMany(page => page).ToArray();
				Assert.Equal(new[] { 10, 11, 12 }, skills.OrderBy(id => id));
				// ﾉｰﾏﾙｽｷﾙ, 応急修理: a new game has no mile points
				TapLater(105, 78);
				TapLater(80, 117);
				Expect(() => UnityEngine.Frame.Last.Any(d => d.EndsWith(" ﾏｲﾙﾎﾟｲﾝﾄが不足しています")));
				TapLater(120, 171);

				// the points that the first clear brings (event 750)
				App().AddPoint(100);
				TapLater(80, 117);
				Expect(() => TopIs(form.SubForm.TYPE_ACQUIRE_SKILL_TRY));
				// 習得に挑戦する
				Expect(() =>
				{
					KeyLater(UnityEngine.KeyCode.Return);
					return ((form.SubForm)Top()).mode_ != 0;
				});
				Expect(() => UnityEngine.Frame.Last.Any(d => d.EndsWith(" 強化しました!!")));
				Expect(() =>
				{
					if (TopIs(form.SubForm.TYPE_ACQUIRE_SKILL_TRY))
					{
						Key(UnityEngine.KeyCode.Return);
					}
					return TopIs(47);
				});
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
