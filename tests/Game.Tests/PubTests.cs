using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using bririlin.common.cfg;
using bririlin.unity.io;
using Xunit;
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
		/// <summary>How long the main screen may take to get ready (its own thread, the server).</summary>
		private const int READY_MILLIS = 60000;

		/// <summary>A form just opened drops input for 300 ms (SubForm.touchInvalidTime_).</summary>
		private const int INPUT_GUARD_MILLIS = 350;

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

		[Fact]
		public void AQuestOnTheBoardIsTakenAndListed()
		{
			InPub(appData =>
			{
				CloseTalk();
				game.room.RoomObject.Talk(game.room.RoomObject.TYPE_QUEST);
				Frames(30);
				Assert.Equal(form.SubForm.TYPE_QUEST_LIST, Top().type_);
				// the quest's row, then its page's "引き受ける"
				Tap(120, 98);
				Frames(30);
				Assert.Equal(form.SubForm.TYPE_QUEST_INFO, Top().type_);
				Thread.Sleep(INPUT_GUARD_MILLIS);
				Tap(110, 210);
				Frames(30);
				Assert.Equal(1, appData.GetAcceptQuestNum());
				Assert.Equal(form.SubForm.TYPE_QUEST_LIST, Top().type_);
			});
		}

		[Fact]
		public void ATakenQuestShowsItsBalloonWhenDoneAndIsHandedIn()
		{
			InPub(appData =>
			{
				CloseTalk();
				game.room.RoomObject.Talk(game.room.RoomObject.TYPE_QUEST);
				Frames(30);
				Tap(120, 98);
				Frames(30);
				Thread.Sleep(INPUT_GUARD_MILLIS);
				Tap(110, 210);
				Frames(30);
				Tap(60, 265);
				Frames(30);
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
				Assert.Equal(main.AppData.FUKIDASHI_QUEST_OK, Find(appData, game.room.RoomObject.TYPE_QUEST).GetFukidashiInfo(false)[0]);

				// the board's "受注" tab, the quest, "依頼品を渡す"
				game.room.RoomObject.Talk(game.room.RoomObject.TYPE_QUEST);
				Frames(30);
				Tap(52, 68);
				Frames(20);
				Tap(120, 98);
				Frames(30);
				Thread.Sleep(INPUT_GUARD_MILLIS);
				Tap(110, 210);
				Frames(60);
				Assert.Equal(0, appData.GetAcceptQuestNum());
				Assert.Equal(data.QuestData.STATE_COMPLETED, quest.data_.state_);
			});
		}

		[Fact]
		public void TheGuestOffersTheLotteryAndADrawIsMade()
		{
			InPub(appData =>
			{
				CloseTalk();
				// the guest sits at 202,46 of the room; the first talk is its event's
				Tap(202, 77);
				Frames(30);
				Assert.Equal(0, Top().type_);
				CloseTalk();
				Tap(202, 77);
				Frames(30);
				Assert.Equal(form.SubForm.TYPE_LOTTERY_SELECT, Top().type_);

				// the normal lottery: its samples are made on a thread, then a draw
				Tap(75, 106);
				form.SubForm lottery = WaitFor(() => Top().type_ == form.SubForm.TYPE_LOTTERY && Top().mode_ == 3) ? Top() : null;
				Assert.NotNull(lottery);
				Thread.Sleep(INPUT_GUARD_MILLIS);
				Key(UnityEngine.KeyCode.Return);
				Assert.True(WaitFor(() => lottery.mode_ == 5));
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
				Assert.True(WaitFor(() => (sitting = Find(appData, game.room.RoomObject.TYPE_RESIDENT)) != null && (walking = Find(appData, game.room.RoomObject.TYPE_PASSERS)) != null));
				// it walks on (or has walked through and left)
				float x = walking.x_;
				Assert.True(WaitFor(() => Find(appData, game.room.RoomObject.TYPE_PASSERS) != walking || walking.x_ != x));

				// a tap on the resident once seated (the room from the camera, under the top bar)
				Frames(60);
				int[] cam = appData.frmGame_.cam_[0];
				Thread.Sleep(INPUT_GUARD_MILLIS);
				Tap(sitting.x_ - cam[0], sitting.y_ - cam[1] + form.GameForm.VIEW_Y - 10);
				Frames(20);
				Assert.Equal(0, Top().type_);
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
				Assert.Same(lobby, Top());
				Assert.Equal(1, lobby.mode_);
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
				game.room.RoomObject mercenary = Find(appData, game.room.RoomObject.TYPE_FREE_MERCENARY);
				int[] r = mercenary.GetBoundRect();
				int[] cam = appData.frmGame_.cam_[0];
				Tap(mercenary.GetX() + r[0] + r[2] / 2 - cam[0], mercenary.GetY() - mercenary.GetH() + r[1] + r[3] / 2 - cam[1] + form.GameForm.VIEW_Y);
				Frames(20);
				Assert.Equal(0, Top().type_);
				Assert.Contains(UnityEngine.Frame.Last, d => d.EndsWith(" 傭兵契約はいかがですか？"));
				CloseTalk();
				Assert.Equal(16, Top().type_);
				Assert.Contains(UnityEngine.Frame.Last, d => d.EndsWith(" 傭兵の契約"));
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
			string dir = Path.Combine(Path.GetTempPath(), "pub-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Application.persistentDataPath = dir;
			RecordStore.Setup();
			string url = Config.NUMB_SERVER;
			using (GameServer.Server server = GameServer.Server.Start(FreePort(), null))
			{
				Config.NUMB_SERVER = server.Url;
				UnityEngine.GameObject go = new UnityEngine.GameObject("Main");
				go.AddComponent<main.Main>();
				form.FormManager formManager = form.FormManager.GetInstance();
				main.AppData appData = main.AppData.GetInstance();
				try
				{
					Frames(85);
					Tap(150, 87);
					bririlin.unity.native.BririlinPlugin.FinishFepPanel("隊長", true);
					Frames(3);
					Tap(120, 205);
					Frames(5);
					Tap(120, 226);
					Frames(5);
					Tap(80, 160);
					Assert.True(WaitFor(() => formManager.GetForm(0) is form.GameForm && appData.CheckAlreadyEvent(100)));
					Frames(10);
					part(appData);
				}
				finally
				{
					UnityEngine.Object.Destroy(go);
					UnityEngine.Engine.Frame();
					formManager.RemoveAllForms();
					Config.NUMB_SERVER = url;
				}
			}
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
			while (form.FormManager.GetInstance().GetTopForm() is form.SubForm talk && talk.type_ == 0)
			{
				Thread.Sleep(INPUT_GUARD_MILLIS);
				Key(UnityEngine.KeyCode.Return);
				Frames(20);
			}
		}

		private static bool WaitFor(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddMilliseconds(READY_MILLIS);
			while (!done() && DateTime.Now < end)
			{
				Frames(10);
			}
			return done();
		}
	}
}
