using System.Linq;
using form;
using main;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// What 砂漠2's row of cells holds, met as a player meets it on the field: the desert's camp,
	/// a red dice cell and its event, a 宝箱 and a 敵襲 (map events 0 and 1).
	/// </summary>
	[Collection("Engine")]
	public class FieldEventTests
	{
		private const int DESERT = 1;
		private const int DESERT2 = 3;
		private const int IRON = 2;
		private const int REPAIR_KIT = 1;

		private static FieldForm Field()
		{
			return App().frmField_;
		}

		// いどう with a card of the given cells, the route to the right, OK: the cells are the
		// card's value (every card in hand is given it), so the presses stop there
		private static void Move(int cells)
		{
			Expect(() => Top() == Field() && Field().state_ == FieldForm.STATE_COMMAND && Shows("いどう"));
			foreach (game.Card card in Enumerable.Range(0, App().cards_.Size()).Select(i => (game.Card)App().cards_.ElementAt(i)))
			{
				card.value_ = cells;
			}
			Expect(() =>
			{
				if (Field().state_ != FieldForm.STATE_MOVE_SELECT)
				{
					Play.Key(KeyCode.Return);
					Play.Frames(20);
				}
				return Field().state_ == FieldForm.STATE_MOVE_SELECT;
			});
			Expect(() =>
			{
				if (!Shows("タッチして完了"))
				{
					Play.Key(KeyCode.RightArrow);
					Play.Frames(15);
				}
				return Shows("タッチして完了");
			});
			Play.Key(KeyCode.Return);
		}

		// OK until done (notices, the dice, the lock, the result)
		private static void Enter(System.Func<bool> done)
		{
			Expect(() =>
			{
				if (!done())
				{
					Play.Key(KeyCode.Return);
					Play.Frames(10);
				}
				return done();
			});
		}

		/// <summary>
		/// The camp one cell on: its window offers what the code lists (品物を見る, 出る); its shop
		/// sells the desert town's repair kit for its price, and 出る leaves for the field.
		/// </summary>
		[Fact]
		public void TheCampSellsItsGoodsForTheirPrice()
		{
			// a new game's opening gives the money
			InNewGame("field-camp", () =>
			{
				PlayUntil(Idle);
				SortieTests.DepartToTheField(DESERT, DESERT2);
				Move(1);
				Expect(() => Shows("集落だ!!"));
				Enter(() => TopType() == SubForm.TYPE_TOWN && Shows("砂漠の町") && Shows("品物を見る") && Shows("出る"));
				Assert.Equal(data.TownData.STATE_FOUND, App().townData_[1].state_);

				KeyLater(KeyCode.Return);
				Expect(() => TopType() == SubForm.TYPE_TOWN_SHOP && Shows("修理キット"));
				SubForm shop = (SubForm)Top();
				long price = shop.GetPrice((game.DataPack)shop.aryList_[0].ElementAt(0));
				long money = (long)App().save_.lngs[1];
				long kits = App().GetStockItem(REPAIR_KIT);
				KeyLater(KeyCode.Return);
				Expect(() => (long)App().save_.lngs[1] == money - price && App().GetStockItem(REPAIR_KIT) == kits + 1);
				Assert.True(price > 0);

				// back to the camp, then 出る
				TapLater(180, 265);
				Expect(() => TopType() == SubForm.TYPE_TOWN);
				KeyLater(KeyCode.DownArrow);
				KeyLater(KeyCode.Return);
				Expect(() => Top() == Field() && Field().state_ == FieldForm.STATE_COMMAND);
			});
		}

		/// <summary>
		/// The red dice cell four cells on: its faces are the desert's red table (鳥の群れ), the
		/// die is rolled, and a touch as the gauge starts lets the birds through: a pilot's AP
		/// goes down by the damage shown.
		/// </summary>
		[Fact]
		public void ARedDiceCellRollsAndItsEventHappens()
		{
			using (SortieTests.StartNewGame())
			{
				SortieTests.DepartToTheField(DESERT, DESERT2);
				Move(4);
				Expect(() => Shows("サイコロをタッチしましょう") && Shows("鳥の群れ"));
				game.field.FieldUnit[] units = App().field_.myGroup_.units_.Where(u => u != null).ToArray();
				int[] ap = units.Select(u => u.fighter_.status_[0]).ToArray();
				Play.Key(KeyCode.Return);
				Expect(() => Shows("タッチして止めます"));
				Play.Tap(120, 120);
				Expect(() => Shows("鳥の群れに突っ込んだ!!"));
				string hit = null;
				Expect(() => (hit = Frame.Last.FirstOrDefault(l => l.StartsWith("text") && l.Contains("にﾀﾞﾒｰｼﾞ!! "))) != null);
				int damage = int.Parse(hit.Substring(hit.LastIndexOf(' ') + 1));
				Assert.True(damage > 0);
				Assert.Contains(Enumerable.Range(0, units.Length), i => ap[i] - units[i].fighter_.status_[0] == damage);
			}
		}

		/// <summary>
		/// The 宝箱 five cells on: its lock's die opens it and its iron is got; the 敵襲 one cell
		/// further meets its bird.
		/// </summary>
		[Fact]
		public void TheChestGivesItsItemAndTheRaidStartsABattle()
		{
			using (SortieTests.StartNewGame())
			{
				SortieTests.DepartToTheField(DESERT, DESERT2);
				long iron = App().GetStockItem(IRON);
				Move(5);
				Expect(() => Shows("宝箱だ!!"));
				Enter(() => Shows("『鉄材』を入手"));
				// the item is put in stock as its notice closes
				Enter(() => App().GetStockItem(IRON) == iron + 1);
				Assert.Equal(data.MapEventData.STATE_FINISH, App().mapEventData_[0].state_);

				Enter(() => Top() == Field() && Field().state_ == FieldForm.STATE_COMMAND && Shows("いどう"));
				Move(1);
				Expect(() => Shows("敵と遭遇した!!"));
				Enter(() => Top() is BattleForm && App().frmBattle_.groups_ != null);
				Assert.All(App().frmBattle_.groups_[1].units_.Where(u => u != null), u => Assert.Equal("大鳥", u.fighter_.creature_.name_));
			}
		}
	}
}
