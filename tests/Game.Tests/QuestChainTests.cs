using System;
using System.Linq;
using System.Threading;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// The quest chain by play from a new game: the first clear's iron, quest 0 handed in, quest 106
	/// and what it opens; a posted quest's time limit on the board.
	/// </summary>
	[Collection("Engine")]
	public class QuestChainTests
	{
		// keys until done; fails with what the screen shows
		private static void PressUntil(UnityEngine.KeyCode key, Func<bool> done)
		{
			Expect(() =>
			{
				if (!done())
				{
					Key(key);
					Thread.Sleep(40);
				}
				return done();
			});
		}

		// the quest board in the pub
		private static void OpenBoard()
		{
			TapObject(o => o.type_ == game.room.RoomObject.TYPE_QUEST);
			Expect(() => Top() is form.SubForm list && list.type_ == form.SubForm.TYPE_QUEST_LIST);
		}

		private static void InNewGame(Action part)
		{
			Chain.InNewGame("quests", () =>
			{
				PressUntil(UnityEngine.KeyCode.Return, InMain);
				part();
			});
		}

		[Fact]
		public void TheFirstClearBringsIronAndTheQuestsOpenTheCustomShop()
		{
			InNewGame(() =>
			{
				// 探検 with no plane hands over a trainer; then 草原1, cleared a cell a turn
				Explore();
				PressUntil(UnityEngine.KeyCode.Return, () => App().airplanes_.Size() == 1);
				Expect(() => !(Top() is form.RunwayForm));
				FirstStageByKeys();
				// the first clear's bonus: the iron that quest 0 asks for
				Assert.Equal(1L, App().itemData_[2].GetStock());
				PressUntil(UnityEngine.KeyCode.Return, () => InMain() && App().CheckAlreadyEvent(750));
				Frames(60);
				PressUntil(UnityEngine.KeyCode.Return, InMain);

				// quest 0: 依頼品を渡す; quests are found from now on, and quest 106 is posted
				OpenBoard();
				TapLater(120, 95);
				TapLater(110, 210);
				Assert.Equal(data.QuestData.STATE_COMPLETED, App().questData_[0].state_);
				TapLater(180, 265);
				Expect(() => App().questData_[106].state_ == data.QuestData.STATE_POST);

				// quest 106 takes 100円; its talk, then the custom shop opens (752) with its keeper
				long money = (long)App().save_.lngs[1];
				OpenBoard();
				TapLater(120, 95);
				TapLater(110, 210);
				Assert.Equal(money - 100, (long)App().save_.lngs[1]);
				PressUntil(UnityEngine.KeyCode.Return, () => App().Check(main.AppData.FLAG_LABORATORY) && !(Top() is form.SubForm talk && talk.type_ == 0));
				TapLater(180, 265);
				Expect(() =>
				{
					if (Top() is form.SubForm talk && talk.type_ == 0)
					{
						Key(UnityEngine.KeyCode.Return);
						Thread.Sleep(40);
					}
					return App().Check(main.AppData.FLAG_CUSTOM_SHOP);
				});

				// 行動, ﾊﾟｰﾂ改良 with no 工房 yet: the receptionist says so (event 321)
				PressUntil(UnityEngine.KeyCode.Return, InMain);
				Menu();
				TapLater(38, 134);
				TapLater(100, 156);
				Expect(() => UnityEngine.Frame.Last.Any(d => d.EndsWith(" 工房がありません")));
			});
		}

		[Fact]
		public void AQuestWithATimeLimitShowsItsTimeOnTheBoard()
		{
			InNewGame(() =>
			{
				// quest 1 is posted for three minutes: its row tells the minutes left
				OpenBoard();
				Expect(() => UnityEngine.Frame.Last.Any(d => d.EndsWith("MIN") && char.IsDigit(d[d.Length - 4])));
			});
		}
	}
}
