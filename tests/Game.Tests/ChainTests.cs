using System.Threading;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// The shipped tables open the game by play: a new game through Main, then only keys and taps.
	/// </summary>
	[Collection("Engine")]
	public class ChainTests
	{
		private static bool InMain()
		{
			return Top() == App().frmGame_;
		}

		// the main menu (the right soft key), then its first entry, 探検
		private static void Explore()
		{
			TapUntil(180, 265, () => TopType() == 2);
			TapLater(40, 44);
		}

		[Fact]
		public void NewGameGetsMoneyAPlaneAndTheBoardThenTheFirstClearPutsANewPlaneOnSale()
		{
			// the leader's creation, then the main screen and the opening event (100)
			InNewGame("chain", () =>
			{
				PlayUntil(InMain);
				Assert.Equal(5000L, (long)App().save_.lngs[1]);
				Assert.True(App().Check(16L));
				Assert.Equal(data.QuestData.STATE_POST, App().questData_[0].state_);

				// 探検 without a plane: the talk (138) hands over a trainer
				Explore();
				PlayUntil(() => App().airplanes_.Size() == 1);
				Expect(() => !(Top() is form.RunwayForm));

				// 探検: the first area, its first stage, depart
				Explore();
				Expect(() => Top() is form.SubForm select && select.type_ != 2);
				TapLater(126, 102);
				TapLater(91, 208);
				KeyLater(UnityEngine.KeyCode.Return);
				Expect(() => form.FormManager.GetInstance().GetForm(0) is form.FieldForm && App().frmField_.state_ == 1);
				// each turn moves a cell to the right; then the result, the town and the talks
				Expect(() =>
				{
					Key(UnityEngine.KeyCode.Return);
					Frames(20);
					Key(UnityEngine.KeyCode.Return);
					Frames(20);
					Key(UnityEngine.KeyCode.RightArrow);
					Frames(15);
					Key(UnityEngine.KeyCode.Return);
					Thread.Sleep(40);
					return InMain() && App().Check(1L << 6);
				});
				Assert.Equal(data.StageData.STATE_CLEAR, App().stageData_[0].state_);
				// the clear put the attack plane on sale and opened recruiting (the guild's talk read first)
				Expect(() =>
				{
					if (Top() is form.SubForm talk && talk.type_ == 0)
					{
						Key(UnityEngine.KeyCode.Return);
						Thread.Sleep(40);
					}
					return App().airplaneData_[1].shopSale_;
				});
				Assert.True(App().Check(4L));
			});
		}
	}
}
