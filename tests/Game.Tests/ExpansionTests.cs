using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// By play from a new game through Main: a room added in the floor editor and a floor built on
	/// it (event 747: a 研究所 built brings flag 1&lt;&lt;31 and an 拡張チケット), medals exchanged
	/// for points and money in the medal shop's group 2 (items 487-489), a cash item (123 金塊)
	/// given by a day's present and sold at its full price.
	/// </summary>
	[Collection("Engine")]
	public class ExpansionTests
	{
		private const int TICKET = 126;
		private const int CASH = 123;
		private const long HOUR = 3600000L;

		private static form.SubForm Sub()
		{
			return Top() as form.SubForm;
		}

		[Fact]
		public void ALaboratoryBuiltLetsTheFloorEditorAddARoom()
		{
			InNewGame("expand-floor", () =>
			{
				// the 工房 and the 研究所 built: event 747 allows more rooms and gives a ticket
				FloorChainTests.LaboratoryBuilt();
				PlayOn(() => App().Check(1L << 31) && Idle());
				Assert.Equal(1L, App().GetStockItem(TICKET));

				// the floor editor: its last row (DOWN) ends in the room to add (RIGHT), paid by the
				// ticket
				TapGuest();
				Expect(() => TopType() == form.SubForm.TYPE_FLOOR_EDIT);
				for (int i = 0; i < 4; i++)
				{
					KeyLater(KeyCode.DownArrow);
				}
				KeyLater(KeyCode.RightArrow);
				Expect(() => Shows("増築") && Shows("部屋を増やします"));
				long money = (long)App().save_.lngs[1];
				KeyLater(KeyCode.Return);
				Expect(() => Shows("拡張チケットを使い、"));
				TapLater(80, 171);
				Expect(() => App().hangar_.floors_[4][1] != null && TopType() == form.SubForm.TYPE_FLOOR_EDIT && Sub().mode_ == 0);
				Assert.Equal(0L, App().GetStockItem(TICKET));
				Assert.Equal(money, (long)App().save_.lngs[1]);

				// a 格納庫 on the new room: 次へ, 決定, はい; its 50 minutes pass in the pub
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_CREATE_FLOOR_SELECT && Shows(" 格納庫"));
				long cost = App().floorData_[1].GetBuildCost();
				TapLater(109, 208);
				Expect(() => TopType() == form.SubForm.TYPE_BUILD_CONFIRM);
				TapLater(109, 185);
				TapLater(80, 176);
				Expect(() => App().hangar_.floors_[4][1].modelId_ == 1 && TopType() == form.SubForm.TYPE_FLOOR_EDIT && Sub().mode_ == 0);
				Assert.Equal(money - cost, (long)App().save_.lngs[1]);
				TapLater(180, 265);
				PlayOn(Idle);
				MoveClock(HOUR);
				Expect(() => TopType() == 186 && Shows("完成しました!!"));
				Assert.Equal(6, App().hangar_.GetFloorNum(1, true));
			});
		}

		[Fact]
		public void MedalsAreExchangedForPointsAndMoneyInTheMedalShop()
		{
			InNewGame("expand-medal", () =>
			{
				TwoMedals();

				// the medal "+": メダルを交換 (the fourth row) opens group 2
				TapUntil(135, 30, () => TopType() == form.SubForm.TYPE_MEDAL_SHOP && Shows("メダルを交換"));
				for (int i = 0; i < 3; i++)
				{
					KeyLater(KeyCode.DownArrow);
				}
				KeyLater(KeyCode.Return);
				Expect(() => Shows("お金と交換") && Shows("ﾏｲﾙﾎﾟｲﾝﾄと交換"));

				// ﾏｲﾙﾎﾟｲﾝﾄと交換: a medal for 10 points
				long money = (long)App().save_.lngs[1];
				int points = (int)App().save_.ints[15];
				KeyLater(KeyCode.DownArrow);
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_WAIRO_GIFT && Shows("ポイントを"));
				PlayUntil(() => TopType() == form.SubForm.TYPE_MEDAL_SHOP);
				Assert.Equal(points + 10, (int)App().save_.ints[15]);
				Assert.Equal(1, App().GetMedal());

				// お金と交換: a medal for 1,000円; then none is left for another
				KeyLater(KeyCode.UpArrow);
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_WAIRO_GIFT && Shows("お金を"));
				PlayUntil(() => TopType() == form.SubForm.TYPE_MEDAL_SHOP);
				Assert.Equal(money + 1000, (long)App().save_.lngs[1]);
				Assert.Equal(0, App().GetMedal());
				KeyLater(KeyCode.Return);
				Expect(() => Shows("青空ﾒﾀﾞﾙが足りません"));
				Assert.Equal(points + 10, (int)App().save_.ints[15]);
			});
		}

		// the team registered; the guild's welcome gives a medal (740); rank 2 opens the medal shop
		// (703); the next day's login bonus gives another
		private static void TwoMedals()
		{
			RegisterTeam();
			TapGuest();
			PlayOn(() => App().CheckAlreadyEvent(740) && Idle());
			Sortie(128, () => App().Check(1L << 48) && Idle());
			MoveClock(24 * HOUR);
			Expect(() => TopType() == form.SubForm.TYPE_LOGIN_BONUS);
			PlayOn(Idle);
			Assert.Equal(2, App().GetMedal());
		}

		[Fact]
		public void AMoneyTreeIsBoughtWithMedalsInTheMedalShop()
		{
			InNewGame("expand-tree", () =>
			{
				TwoMedals();

				// the medal "+": 建物と交換 (the fifth row) opens group 3
				TapUntil(135, 30, () => TopType() == form.SubForm.TYPE_MEDAL_SHOP && Shows("建物と交換"));
				for (int i = 0; i < 4; i++)
				{
					KeyLater(KeyCode.DownArrow);
				}
				KeyLater(KeyCode.Return);
				Expect(() => Shows("お金の木") && Shows("ﾎﾟｲﾝﾄの木"));

				// お金の木: two medals for a room more and the tree built on a free room at once
				int rooms = App().hangar_.GetFloorNum();
				int free = App().hangar_.GetFloorNum(0);
				KeyLater(KeyCode.Return);
				Expect(() => App().hangar_.GetFloorNum(6, true) == 1);
				Assert.Equal(0, App().GetMedal());
				Assert.Equal(rooms + 1, App().hangar_.GetFloorNum());
				Assert.Equal(free, App().hangar_.GetFloorNum(0));
				KeyLater(KeyCode.Return);
				Expect(() => Shows("青空ﾒﾀﾞﾙが足りません"));
				Assert.Equal(1, App().hangar_.GetFloorNum(6));
			});
		}

		// taps the row of a list where the text is drawn
		private static void TapText(string text)
		{
			string line = null;
			Expect(() => (line = Frame.Last.FirstOrDefault(d => d.StartsWith("text ") && d.EndsWith(" " + text))) != null);
			string[] xy = line.Split(' ')[1].Split(',');
			TapLater(int.Parse(xy[0]) + 10, int.Parse(xy[1]) + 5);
		}

		[Fact]
		public void ADaysPresentGivesACashItem()
		{
			InNewGame("expand-cash", program =>
			{
				// the T-1 and 草原1: back from the first sortie the secretary's contract (flag 4)
				PlayUntil(Idle);
				Explore();
				PlayUntil(() => App().airplanes_.Size() == 1);
				Expect(() => !(Top() is form.RunwayForm));
				FirstStageByKeys();
				PlayOn(() => App().Check(4L) && Idle());

				// a day on each time (saved, the program again, 続きから) until a visitor's present
				// is the cash item (half the days it is an egg good, iron)
				for (int day = 1; day <= 12 && App().GetStockItem(CASH) == 0; day++)
				{
					Menu();
					MoveClock(24 * HOUR);
					TapText("ｼｽﾃﾑ");
					TapText("セーブ");
					Expect(() => Shows("ゲームセーブ完了"));
					game.room.RoomObject visitor = null;
					Expect(() =>
					{
						program.Restart();
						Expect(() => Shows("続きから"));
						TapLater(50, 25);
						PlayOn(() => App().frmGame_.state_ == form.GameForm.STATE_PUB && Idle());
						visitor = App().pubObjects_.Cast<game.room.RoomObject>().FirstOrDefault(o => o.present_);
						return visitor != null;
					});
					game.DataPack present = App().UnpackElements((int)App().save_.ints[97]);
					TapObject(o => o == visitor);
					Expect(() =>
					{
						if (TopType() != form.SubForm.TYPE_GIFT)
						{
							KeyLater(KeyCode.Return);
						}
						return TopType() == form.SubForm.TYPE_GIFT && Shows(present.GetName() + "を");
					});
					PlayOn(Idle);
				}
				long held = App().GetStockItem(CASH);
				Assert.True(held > 0);

				// the tool shop's 持ち物の売却 buys it at its full price, as a cash item
				TapObject(o => o.type_ == game.room.RoomObject.TYPE_SHOP && o.GetChara().id_ == 26);
				Expect(() => TopType() == form.SubForm.TYPE_TOOL_SHOP);
				TapUntil(66, 89, () => TopType() == form.SubForm.TYPE_PAWN_SHOP && Shows(" 金塊"));
				long money = (long)App().save_.lngs[1];
				// its row among the goods that the storage keeps (tapped again only while unsold: the
				// sale's job may outlast the wait)
				Expect(() =>
				{
					if (Ready() && App().GetStockItem(CASH) == held)
					{
						TapText("金塊");
					}
					return WaitFor(() => App().GetStockItem(CASH) == held - 1, 20);
				});
				// 1,000円, twice that on the calendar's sale-bonus day (GetRevisePurchaseRatio)
				Assert.Equal(money + 1000 * App().GetRevisePurchaseRatio() / 100, (long)App().save_.lngs[1]);
			});
		}
	}
}
