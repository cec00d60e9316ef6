using System.Linq;
using form;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// Faults met walking the game's jobs from a new game through the host.
	/// </summary>
	[Collection("Engine")]
	public class WalkTests : IClassFixture<LoadTests.Game>
	{
		private static main.AppData App()
		{
			return main.AppData.GetInstance();
		}

		[Fact]
		public void AGunsImprovingDrawsUpToItsSoftKeys()
		{
			// ﾊﾟｰﾂ改良 of the 7.7mm machine gun: the floor view puts the gun on its cart (cartOffset_)
			SubForm improve = new SubForm(39);
			improve.parts_ = new game.Parts(App().partsData_[0]);
			improve.floor_ = App().hangar_.GetFloors(1)[0];
			App().Push(improve);
			Chain.Expect(() => FormManager.GetInstance().GetTopForm() == improve);
			Frames(2);
			Assert.True(UnityEngine.Frame.Last.Any(d => d.EndsWith(" スタートする")), string.Join("\n", UnityEngine.Frame.Last));
			FormManager.GetInstance().Pop(improve);
			Frames(2);
		}
	}
}
