using System;
using System.Linq;

using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// The pub (GameForm) as a player uses it after a new game: the opening event's talk, the quest
	/// board, the lottery guest, the lobby and the passing of game time.
	/// </summary>
	[Collection("Engine")]
	public class PubTests
	{
		[Fact]
		public void OpeningEventTalksToItsEndThenPostsAQuestAndBringsAGuest()
		{
			InPub(appData =>
			{
				// the event stopped at its talk window; the rest of its script waits for the talk
				form.SubForm talk = Assert.IsType<form.SubForm>(form.FormManager.GetInstance().GetTopForm());
				Assert.Equal(0, talk.type_);
				Assert.False(appData.Check(main.AppData.FLAG_QUEST));

				CloseTalk();
				Assert.Same(appData.frmGame_, form.FormManager.GetInstance().GetTopForm());
				Assert.True(appData.Check(main.AppData.FLAG_QUEST));
				Assert.True(appData.questList_.Size() > 0);
				Assert.Equal(10, (int)appData.save_.ints[64]);
				// the posted quests stay on the board; their "arrived" notes show, then go
				int posted = appData.questList_.Size();
				Frames(200);
				Assert.Equal(posted, appData.questList_.Size());
				Assert.Equal(0, appData.popupMessages_.Size());
			});
		}

		// the board, the quest's row, then its page's "引き受ける"
		private static void TakeQuest(main.AppData appData)
		{
			CloseTalk();
			game.room.RoomObject.Talk(game.room.RoomObject.TYPE_QUEST);
			Frames(30);
			Expect(() => TopType() == form.SubForm.TYPE_QUEST_LIST);
			TapLater(120, 98);
			Frames(25);
			Expect(() => TopType() == form.SubForm.TYPE_QUEST_INFO);
			TapLater(110, 210);
			Frames(25);
			Expect(() => appData.GetAcceptQuestNum() == 1 && TopType() == form.SubForm.TYPE_QUEST_LIST);
		}

		[Fact]
		public void AQuestOnTheBoardIsTakenAndListed()
		{
			InPub(appData =>
			{
				TakeQuest(appData);
			});
		}

		[Fact]
		public void ATakenQuestShowsItsBalloonWhenDoneAndIsHandedIn()
		{
			InPub(appData =>
			{
				TakeQuest(appData);
				TapLater(60, 265);
				Frames(25);
				game.Quest quest = null;
				for (int i = 0; i < appData.questList_.Size(); i++)
				{
					if (((game.Quest)appData.questList_.ElementAt(i)).state_ == 1)
					{
						quest = (game.Quest)appData.questList_.ElementAt(i);
					}
				}
				Assert.NotNull(quest);

				// the quest's goods in hand: the board's balloon says a quest can be reported
				appData.itemData_[quest.questData_[0]].AddStock(quest.questData_[1]);
				Frames(10);
				Expect(() => Find(appData, game.room.RoomObject.TYPE_QUEST).GetFukidashiInfo(false)[0] == main.AppData.FUKIDASHI_QUEST_OK);

				// the board's "受注" tab, the quest, "依頼品を渡す"
				game.room.RoomObject.Talk(game.room.RoomObject.TYPE_QUEST);
				Frames(30);
				Expect(() => TopType() == form.SubForm.TYPE_QUEST_LIST);
				TapLater(52, 68);
				Frames(15);
				TapLater(120, 98);
				Frames(25);
				Expect(() => TopType() == form.SubForm.TYPE_QUEST_INFO);
				TapLater(110, 210);
				Frames(55);
				Expect(() => appData.GetAcceptQuestNum() == 0 && quest.data_.state_ == data.QuestData.STATE_COMPLETED);
			});
		}

		[Fact]
		public void TheGuestOffersTheLotteryAndADrawIsMade()
		{
			InPub(appData =>
			{
				CloseTalk();
				// the guest sits at 202,46 of the room; the first talk is its event's
				TapLater(202, 77);
				Frames(25);
				Expect(() => TopType() == 0);
				CloseTalk();
				TapLater(202, 77);
				Frames(25);
				Expect(() => TopType() == form.SubForm.TYPE_LOTTERY_SELECT);

				// the normal lottery: its samples are made on a thread, then a draw
				TapLater(75, 106);
				Expect(() => TopType() == form.SubForm.TYPE_LOTTERY && Top().mode_ == 3);
				form.SubForm lottery = Top();
				KeyLater(UnityEngine.KeyCode.Return);
				Expect(() => lottery.mode_ == 5);
				Assert.NotEmpty(appData.lotteryGiftBuffer_);
			});
		}

		[Fact]
		public void ResidentsSitAndWalkThroughAndASittingOneTalks()
		{
			InPub(appData =>
			{
				CloseTalk();
				game.room.RoomObject sitting = null;
				game.room.RoomObject walking = null;
				Expect(() => (sitting = Find(appData, game.room.RoomObject.TYPE_RESIDENT)) != null && (walking = Find(appData, game.room.RoomObject.TYPE_PASSERS)) != null);
				// it walks on (or has walked through and left)
				float x = walking.x_;
				Expect(() => Find(appData, game.room.RoomObject.TYPE_PASSERS) != walking || walking.x_ != x);

				// a tap on the resident once seated (the room from the camera, under the top bar)
				Frames(60);
				int[] cam = appData.frmGame_.cam_[0];
				TapLater(sitting.x_ - cam[0], sitting.y_ - cam[1] + form.GameForm.VIEW_Y - 10);
				Frames(15);
				Expect(() => TopType() == 0);
			});
		}

		[Fact]
		public void TheLobbyOpensOverThePub()
		{
			InPub(appData =>
			{
				CloseTalk();
				// as the challenge's plan opens it, with the server's (here empty) list of players
				form.SubForm lobby = new form.SubForm(form.SubForm.TYPE_LOBBY);
				lobby.lobbyList_ = game.LobbyPlayer.MakePlayer(new bririlin.unity.system.GameDataRecord[0]);
				appData.Push(lobby);
				Frames(60);
				Expect(() => Chain.Top() == lobby && lobby.mode_ == 1);
				Assert.NotNull(appData.resLobby_);
			});
		}

		[Fact]
		public void GameTimePassesInThePub()
		{
			InPub(appData =>
			{
				CloseTalk();
				long before = GameSeconds(appData);
				Frames(400);
				Assert.True(GameSeconds(appData) - before >= 86400);
			});
		}

		/// <summary>
		/// Tapping the free mercenary runs his events, then opens the contract: the events' talks
		/// show first, the contract screen after them.
		/// </summary>
		[Fact]
		public void TheFreeMercenarysTalkComesBeforeHisContract()
		{
			InPub(appData =>
			{
				CloseTalk();
				TapObject(o => o.type_ == game.room.RoomObject.TYPE_FREE_MERCENARY);
				Frames(15);
				Expect(() => TopType() == 0 && UnityEngine.Frame.Last.Any(d => d.EndsWith(" 傭兵契約はいかがですか？")));
				CloseTalk();
				Expect(() => TopType() == 16 && UnityEngine.Frame.Last.Any(d => d.EndsWith(" 傭兵の契約")));
			});
		}

		// Game time in seconds: year, month, week (ints 0-2) and the seconds of the day (ints 3).
		private static long GameSeconds(main.AppData appData)
		{
			return (((long)(int)appData.save_.ints[0] * 12 + (int)appData.save_.ints[1]) * 4 + (int)appData.save_.ints[2]) * 86400L + (int)appData.save_.ints[3];
		}

		/// <summary>
		/// A new game from the title as the host runs it, up to the pub with the opening event's
		/// talk, then the test's part; the engine and server are torn down after.
		/// </summary>
		private static void InPub(Action<main.AppData> part)
		{
			InNewGame("pub", () =>
			{
				Expect(() => form.FormManager.GetInstance().GetForm(0) is form.GameForm && TopType() == 0);
				part(App());
			});
		}

		private static game.room.RoomObject Find(main.AppData appData, int type)
		{
			for (int i = 0; i < appData.pubObjects_.Size(); i++)
			{
				game.room.RoomObject o = (game.room.RoomObject)appData.pubObjects_.ElementAt(i);
				if (o.type_ == type)
				{
					return o;
				}
			}
			return null;
		}

		private static form.SubForm Top()
		{
			return Assert.IsType<form.SubForm>(form.FormManager.GetInstance().GetTopForm());
		}

		// Reads the talk window on top to its end: each line shows whole at once, a press moves on.
		private static void CloseTalk()
		{
			ReadTalks();
		}
	}
}
