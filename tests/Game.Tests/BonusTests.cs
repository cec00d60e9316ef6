using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// The medal store's purchase history (TYPE_MARKET_RIREKI) shows its own text, not an empty
	/// message window.
	/// </summary>
	[Collection("Engine")]
	public class BonusTests
	{
		[Fact]
		public void MedalPurchaseHistoryTellsThereIsNone()
		{
			InNewGame("bonus", () =>
			{
				PlayUntil(Idle);
				// the medal "+", then the store's <pic=medal>メダルの購入履歴
				TapUntil(135, 30, () => Shows("メダルの購入履歴"));
				TapLater(120, 228);
				Expect(() => TopType() == form.SubForm.TYPE_MARKET_RIREKI && Shows("過去の購入履歴") && Shows("購入履歴はありません"));
			});
		}
	}
}
