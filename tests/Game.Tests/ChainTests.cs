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

				FirstStageByKeys();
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
