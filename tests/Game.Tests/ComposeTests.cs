using System;
using System.Linq;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// Reinforcing a plane by play from a new game through Main: the first clear's iron put in
	/// the plane info's 強化する (SubForm 163), its cost paid and its experience shown (164).
	/// </summary>
	[Collection("Engine")]
	public class ComposeTests
	{
		// the menu (the right soft key), then one of its rows
		private static void Menu(int x, int y)
		{
			Chain.Menu();
			TapLater(x, y);
		}

		[Fact]
		public void TheFirstClearsIronReinforcesThePlane()
		{
			InNewGame("compose", () =>
			{
				// a new game; a T-1 from 探検; 草原1 cleared, which gives an iron
				PlayUntil(Idle);
				Menu(40, 44);
				PlayUntil(() => App().airplanes_.Size() == 1 && TopType() == 2);
				TapLater(40, 44);
				Expect(() => TopType() == 26);
				TapLater(126, 102);
				TapLater(91, 208);
				PlayUntil(() => App().Check(1L << 6) && Idle());

				// 飛行機, the T-1, 強化する: the iron, put in with a tap, gives its experience for its cost
				game.Airplane plane = (game.Airplane)App().airplanes_.ElementAt(0);
				Menu(38, 67);
				TapLater(61, 95);
				TapLater(145, 226);
				Expect(() => TopType() == form.SubForm.TYPE_COMPOSE_MATERIAL && Shows(" 鉄材") && Shows(" 0/1"));
				TapLater(60, 103);
				Expect(() => Shows(" 1/1") && Shows(" 経験値 +20  Lv1→1") && Shows(" 費用 400円"));
				long money = (long)App().save_.lngs[1];
				TapLater(120, 233);
				Expect(() => Shows("合成を開始します"));
				TapLater(86, 171);
				Expect(() => TopType() == form.SubForm.TYPE_COMPOSE_EXECUTE);
				// one in eight is a great success (value1_): twice the experience, a level here
				form.SubForm execute = (form.SubForm)Top();
				if (execute.value1_ == 0)
				{
					Expect(() => Shows("経験値を 20 獲得しました"));
					Assert.Equal(20, plane.exp_);
				}
				else
				{
					Expect(() => Shows("レベルが") && Shows("アップしました!!"));
					Assert.Equal(2, plane.level_);
				}
				Assert.Equal(0L, App().itemData_[2].GetStock());
				Assert.Equal(money - 400, (long)App().save_.lngs[1]);
				TapLater(120, 150);
				Expect(() => TopType() == form.SubForm.TYPE_COMPOSE_MATERIAL && Shows(" 0/0"));
			});
		}
	}
}
