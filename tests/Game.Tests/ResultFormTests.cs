using form;
using main;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The result screen's drops, as its Init folds them.
	/// </summary>
	[Collection("Engine")]
	public class ResultFormTests
	{
		[Fact]
		public void TwoPointDropsMergeWhereOneHasNoCount()
		{
			using (new Chain.Program("result-form"))
			{
				// the title has made the game's data and the screen
				Chain.Creation();
				AppData apdat = AppData.GetInstance();
				ResultForm result = new ResultForm();
				// a pack without a count stands for one
				result.items_.AddElement(new game.DataPack(apdat.GetItem(10, 0)));
				result.items_.AddElement(new game.DataPack(apdat.GetItem(10, 0)).SetOption(5));
				result.Init();
				Assert.Equal(1, result.items_.Size());
				Assert.Equal(6, ((game.DataPack)result.items_.ElementAt(0)).opt_[0]);
			}
		}
	}
}
