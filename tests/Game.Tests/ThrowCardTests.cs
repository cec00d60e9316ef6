using System.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The battle's throw card (Card.TYPE_THROW): its bomb flies to the active unit and runs skill
	/// SCR_THROW_CARD (ID_CARD_TROUBLE) on it, so the unit takes the card's damage.
	/// </summary>
	[Collection("Engine")]
	public class ThrowCardTests
	{
		private static bool Shown(string part)
		{
			return UnityEngine.Frame.Last.Any(d => d.StartsWith("text") && d.Contains(part));
		}

		[Fact]
		public void TheThrowCardsBombDamagesTheActiveUnit()
		{
			BattleTests.MeetTheRaid(apdat =>
			{
				BattleTests.PlayCard(game.Card.TYPE_THROW);
				BattleTests.Until(() => Shown("ﾀﾞﾒｰｼﾞ!!") || Shown("効果が無かった"), 300);
				Assert.True(Shown("にﾀﾞﾒｰｼﾞ!!"), string.Join("|", UnityEngine.Frame.Last.Where(d => d.StartsWith("text"))));
			});
		}
	}
}
