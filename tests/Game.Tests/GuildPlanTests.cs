using UnityEngine;
using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// The guild's power-up plan by play from a new game through Main: the guild's welcome (239)
	/// finds the 工房 (740), whose notice seats the floor editor in the guild's place; the menu's
	/// guest bar calls the guild back, his plan is bought with points (240), and event 754 opens
	/// the lunch slot of a sortie plan and seats the lunch seller, who sells his goods.
	/// </summary>
	[Collection("Engine")]
	public class GuildPlanTests
	{
		[Fact]
		public void TheGuestBarCallsTheGuildBackForThePlanThatOpensTheLunch()
		{
			InNewGame("guild", () =>
			{
				// a new game; 探検 with no plane hands over a T-1; 草原1 cleared: the guild (750)
				GuildComes();
				TapGuest();
				PlayOn(() => App().CheckAlreadyEvent(740) && Idle());
				Assert.Equal(15, (int)App().save_.ints[64]);

				// the menu's guest bar: the guild's guest met is called back, his plan for a point
				Menu();
				TapLater(227, 218);
				Expect(() => TopType() == form.SubForm.TYPE_POWERUP_CHARA_PLAN);
				int points = (int)App().save_.ints[15];
				TapLater(203, 107);
				TapLater(120, 219);
				Expect(() => Shows(" 1pt渡して"));
				TapLater(88, 175);
				Expect(() => (int)App().save_.ints[15] == points - 1);
				PlayOn(() => App().CheckAlreadyEvent(754) && Idle());
				Assert.True(App().Check(1L << 17));
				Assert.Equal(4, (int)App().save_.ints[64]);

				// a sortie plan's lunch slot (no more 準備中): おにぎり弁当 chosen
				Explore(102);
				TapLater(91, 208);
				Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN && !Shows("準備中"));
				TapLater(154, 187);
				Expect(() => TopType() == form.SubForm.TYPE_LUNCH_SELECT && Shows(" おにぎり弁当"));
				TapLater(120, 101);
				Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN && ((form.SubForm)Top()).itemData_ == App().itemData_[360]);
				TapUntil(180, 265, Idle);

				// the lunch seller sells his first goods for their price
				TapGuest();
				Expect(() => TopType() == 21);
				form.SubForm shop = (form.SubForm)Top();
				long price = shop.GetPrice((game.DataPack)shop.aryList_[0].ElementAt(0));
				long money = (long)App().save_.lngs[1];
				TapLater(100, 86);
				KeyLater(KeyCode.Return);
				Expect(() => (long)App().save_.lngs[1] == money - price);
			});
		}
	}
}
