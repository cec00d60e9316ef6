using bririlin.unity.util;
using main;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Texts with numbers: every form of place the game's texts write takes its number.
	/// </summary>
	public class TextTests
	{
		[Fact]
		public void EveryFormOfPlaceTakesItsNumber()
		{
			// {0}: the times of quests and builds (the language table has no row for them)
			Assert.Equal("5HOURS", AppData.GetTimeTextUnit(5 * 3600000L));
			Assert.Equal("1HOURS30MINUTE", AppData.GetTimeText(90 * 60000L));
			// {0,s}: the move card's distance, as CommandBox draws it
			Assert.Equal("3マス", Language.LT("{0,s}マス", 3));
			// <0>: the talks and messages (the pub's notice of the time left)
			Assert.Equal("あと 5HOURS", form.MyFormBase.LT("あと <0>", AppData.GetTimeTextUnit(5 * 3600000L)));
		}
	}
}
