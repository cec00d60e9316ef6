using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// What a player gets for the pilots, the shops and the master by play from a new game through
	/// Main: quest 1's pistol equipped on the leader, the blueprints that come after the first plane
	/// bought (event 870) taken over by the dealer, 砂漠1's first prize, a recipe, taken over by the
	/// master.
	/// </summary>
	[Collection("Engine")]
	public class GearTests
	{
		// the seated shop of this character
		private static void TapShop(int chara)
		{
			TapObject(o => o.type_ == game.room.RoomObject.TYPE_SHOP && o.data_.GetChara().id_ == chara);
		}

		[Fact]
		public void QuestOnesPistolIsEquippedAndAddsToTheLeadersAttack()
		{
			InNewGame("gear", () =>
			{
				PlayUntil(Idle);
				// the board: 修理キット集め says its reward, 依頼品を渡す gives one of the three
				// repair kits a new game holds (item 1's first stock)
				Assert.Equal(3L, App().GetStockItem(1));
				TapObject(o => o.type_ == game.room.RoomObject.TYPE_QUEST);
				Expect(() => TopType() == form.SubForm.TYPE_QUEST_LIST);
				TapLater(120, 125);
				Expect(() => Shows(" 修理キット集め") && Shows(" ﾋﾟｽﾄﾙ"));
				TapLater(110, 210);
				Expect(() => TopType() == form.SubForm.TYPE_QUEST_PRIZE && Shows(" ﾋﾟｽﾄﾙ"));
				PlayOn(() => App().GetStockItem(500) == 1);
				TapUntil(180, 265, Idle);

				// ﾊﾟｲﾛｯﾄ: the notice of the gear held (529), the leader's 装備 page, 武器, the pistol
				Menu();
				TapLater(33, 89);
				Expect(() => Shows("ﾋﾟｽﾄﾙを持っていますね"));
				ReadTalks();
				Expect(() => TopType() == form.SubForm.TYPE_CHARA_INFO);
				KeyLater(UnityEngine.KeyCode.DownArrow);
				Expect(() => Shows(" 装備") && Shows(" 武器"));
				data.Character leader = App().GetLeader();
				int attack = leader.GetStatus(data.Character.STATUS_ATK_TEC);
				TapLater(100, 147);
				Expect(() => TopType() == form.SubForm.TYPE_EQUIP_ITEM && Shows(" ﾋﾟｽﾄﾙ"));
				TapLater(100, 107);
				Expect(() => TopType() == form.SubForm.TYPE_CHARA_INFO && leader.equips_[0] != null);
				// 攻撃ﾃｸ up by the pistol's 5, on the page too; the one held is now worn
				Assert.Equal(attack + 5, leader.GetStatus(data.Character.STATUS_ATK_TEC));
				Expect(() => Shows(",101 " + (attack + 5)) && Shows(" ﾋﾟｽﾄﾙ"));
				Assert.Equal(0L, App().GetStockItem(500));
			});
		}

		[Fact]
		public void TheFirstPlaneBoughtBringsBlueprintsAndTheDealerSellsTheirPlane()
		{
			InNewGame("blueprint", () =>
			{
				PlayUntil(Idle);
				// the dealer (12): a T-1 bought; the weapon shop opens (751), then the blueprints (870)
				TapShop(12);
				Expect(() => TopType() == form.SubForm.TYPE_PLANE_SHOP && Shows(" T-1 練習機"));
				TapLater(100, 106);
				Expect(() => Shows(" 購入する"));
				TapLater(180, 224);
				Expect(() => Shows("で購入します"));
				TapLater(86, 174);
				Expect(() => App().airplanes_.Size() == 1);
				TapUntil(180, 265, Idle);
				PlayOn(() => App().CheckAlreadyEvent(870) && Idle());
				Assert.Equal(1L, App().GetStockItem(510));

				// the dealer takes the plane's blueprint (338): F-1 goes on sale
				TapShop(12);
				Expect(() => Shows("飛行機の設計図を"));
				TapLater(86, 174);
				Expect(() => Shows("設計図をありがとうございます"));
				PlayOn(() => Top() is form.SubForm news && news.type_ == form.SubForm.TYPE_NEW_AIRPLANE && Shows("F-1 戦闘機が"));
				Assert.True(App().airplaneData_[2].shopSale_);
				Assert.Equal(0L, App().GetStockItem(510));
				PlayOn(Idle);
				TapShop(12);
				Expect(() => TopType() == form.SubForm.TYPE_PLANE_SHOP && Shows(" F-1 戦闘機"));
			});
		}

		[Fact]
		public void TheDesertsFirstPrizeIsARecipeAndTheMasterOpensItsLunch()
		{
			InNewGame("recipe", () =>
			{
				// the T-1, 草原1 (the desert found), then 砂漠1 cleared: its first prize, the recipe
				GuildComes();
				Sortie(102, () => Idle() && App().stageData_[2].acquireFirstPrize_);
				Assert.Equal(1L, App().GetStockItem(520));

				// the master takes it (315): サンド弁当 can be made
				TapObject(o => o.type_ == game.room.RoomObject.TYPE_MASTER);
				Expect(() => Shows("お弁当のレシピを"));
				TapLater(86, 174);
				Expect(() => Shows("レシピをありがとうございます"));
				PlayOn(() => TopType() == form.SubForm.TYPE_NEW_LUNCH && Shows("サンド弁当"));
				Assert.Equal(data.ItemData.STATE_FOUND, App().itemData_[521].state_);
				Assert.Equal(0L, App().GetStockItem(520));
			});
		}
	}
}
