using UnityEngine;
using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// Floors by play from a new game through Main: the guild met after the first clear finds the
	/// 工房 (740) and seats the floor editor; a 工房 built (a medal makes it at once) runs event
	/// 702: analysis and technology, the 研究所 and an item to analyse; a 研究所 built opens the
	/// technologies (their levels ask for iron, which analysis gives).
	/// </summary>
	[Collection("Engine")]
	public class FloorChainTests
	{
		// the floor build: a free room of the floor editor, the 工房's page (RIGHT), 次へ
		private static void ChooseWorkshop(float x, string cost)
		{
			TapLater(x, 182);
			Expect(() => TopType() == form.SubForm.TYPE_CREATE_FLOOR_SELECT);
			KeyLater(KeyCode.RightArrow);
			Expect(() => Shows(" 工房") && Shows(" " + cost));
			TapLater(109, 208);
		}

		// from a new game: the guild finds the 工房, built with its medal; 702 in the pub; a 研究所
		// with 702's medal, back in the pub
		internal static void LaboratoryBuilt()
		{
			// a new game; 探検 with no plane hands over a T-1; 草原1 cleared
			GuildComes();

			// the guild's welcome (239): the 工房 is found (740) with a medal, the floor editor sits
			TapGuest();
			PlayOn(() => App().CheckAlreadyEvent(740) && Idle());
			Assert.Equal(1, App().floorData_[2].haveNum_);
			Assert.Equal(15, (int)App().save_.ints[64]);
			TapGuest();
			Expect(() => TopType() == form.SubForm.TYPE_FLOOR_EDIT);

			// a 工房: its build with the medal takes no time
			long money = (long)App().save_.lngs[1];
			ChooseWorkshop(66, "1,000円");
			Expect(() => TopType() == form.SubForm.TYPE_BUILD_CONFIRM);
			KeyLater(KeyCode.RightArrow);
			Expect(() => Shows(" 0SEC"));
			TapLater(109, 185);
			TapLater(80, 176);
			Expect(() => App().hangar_.GetFloorNum(2, true) == 1 && TopType() == form.SubForm.TYPE_FLOOR_EDIT && ((form.SubForm)Top()).mode_ == 0);
			Assert.Equal(money - 1000, (long)App().save_.lngs[1]);

			// no 工房 left in stock: the message, 了解, back on the build screen
			ChooseWorkshop(151, "2,000円");
			Expect(() => Shows("在庫がありません"));
			TapLater(109, 171);
			Expect(() => TopType() == form.SubForm.TYPE_CREATE_FLOOR_SELECT && !Shows("在庫がありません"));

			// back in the pub, event 702: analysis, the 研究所 and an item to analyse
			TapLater(180, 265);
			TapLater(180, 265);
			PlayOn(() => App().CheckAlreadyEvent(702) && Idle());
			Assert.True(App().Check(1L << 12));
			Assert.Equal(1, App().floorData_[3].haveNum_);
			Assert.True(App().itemData_[21].GetStock() > 0);

			// a 研究所 with 702's medal
			TapGuest();
			Expect(() => TopType() == form.SubForm.TYPE_FLOOR_EDIT);
			TapLater(151, 182);
			Expect(() => TopType() == form.SubForm.TYPE_CREATE_FLOOR_SELECT);
			// its page after the 格納庫's and the 工房's (the trees' come last)
			KeyLater(KeyCode.RightArrow);
			KeyLater(KeyCode.RightArrow);
			Expect(() => Shows(" 研究所"));
			TapLater(109, 208);
			Expect(() => TopType() == form.SubForm.TYPE_BUILD_CONFIRM);
			KeyLater(KeyCode.RightArrow);
			TapLater(109, 185);
			TapLater(80, 176);
			Expect(() => App().hangar_.GetFloorNum(3, true) == 1 && TopType() == form.SubForm.TYPE_FLOOR_EDIT && ((form.SubForm)Top()).mode_ == 0);
			TapLater(180, 265);
			Expect(Idle);
		}

		// メニュー, 行動 (below 合成), then its row at y: ｱｲﾃﾑ解析 156, ﾃｸﾉﾛｼﾞｰ 178
		internal static void Action(int y)
		{
			Menu();
			TapLater(38, 134);
			TapLater(100, y);
		}

		[Fact]
		public void TheGuildFindsTheWorkshopAndItsBuildOpensAnalysis()
		{
			InNewGame("floors", () =>
			{
				LaboratoryBuilt();
				// ﾃｸﾉﾛｼﾞｰ lists the technologies
				Action(178);
				Expect(() => TopType() == form.SubForm.TYPE_LVUP_TECHNOLOGY_LIST && Shows(" 機体技術"));
			});
		}
	}
}
