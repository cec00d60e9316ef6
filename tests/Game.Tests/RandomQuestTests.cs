using System;
using System.Linq;
using System.Threading;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// Random quests by play from a new game: after the second quest handed in they come to the
	/// board (a 収集 of the parts that battles dropped among them), and one is flown and handed in
	/// for the reward its own code drew.
	/// </summary>
	[Collection("Engine")]
	public class RandomQuestTests
	{
		// keys until done (talks, results) and a quest board left open closed; none on the main
		// screen, where a key would open the board
		internal static void Enter(Func<bool> done)
		{
			Expect(() =>
			{
				if (!done() && TopType() == form.SubForm.TYPE_QUEST_LIST)
				{
					TapLater(180, 265);
				}
				else if (!done() && !Idle())
				{
					Key(UnityEngine.KeyCode.Return);
					Thread.Sleep(40);
				}
				return done();
			});
		}

		// the quest board in the pub
		internal static void OpenBoard()
		{
			Expect(Ready);
			Expect(() =>
			{
				game.room.RoomObject board = null;
				for (int i = 0; i < App().pubObjects_.Size(); i++)
				{
					game.room.RoomObject each = (game.room.RoomObject)App().pubObjects_.ElementAt(i);
					board = each.type_ == game.room.RoomObject.TYPE_QUEST ? each : board;
				}
				int[] r = board.GetBoundRect();
				int[] cam = App().frmGame_.cam_[0];
				Tap(board.GetX() + r[0] + r[2] / 2 - cam[0], board.GetY() - board.GetH() + r[1] + r[3] / 2 - cam[1] + form.GameForm.VIEW_Y);
				return WaitFor(() => TopType() == form.SubForm.TYPE_QUEST_LIST, 20);
			});
		}

		// the last text drawn on the line at y (a value after its label)
		internal static string TextAt(int y)
		{
			string line = UnityEngine.Frame.Last.LastOrDefault(l => l.StartsWith("text ") && l.Split(' ')[1].EndsWith("," + y));
			return line == null ? null : line.Substring(line.IndexOf(' ', 5) + 1);
		}

		// taps the line of the first text that passes (a row of the board)
		internal static void TapText(Func<string, bool> text)
		{
			string line = UnityEngine.Frame.Last.First(l => l.StartsWith("text ") && text(l.Substring(l.IndexOf(' ', 5) + 1)));
			TapLater(120, int.Parse(line.Split(' ')[1].Split(',')[1]) + 6);
		}

		// from a new game to the random quests: 草原1 and 砂漠1 cleared, quests 0 and 106 handed in
		internal static void RandomQuestsCome()
		{
			// 探検 with no plane hands over a trainer; 草原1 cleared brings the iron for quest 0
			GuildComes();
			// 砂漠1, now the first row: the サソリ on its way drops its parts (four of them kept)
			Sortie(102, () => Idle() && Enumerable.Range(331, 7).Any(i => App().GetStockItem(i) > 0));

			// quest 0 says what it gives (the next quest), then quest 106: 依頼品を渡す
			OpenBoard();
			TapText(t => t == "鉄材集め");
			Expect(() => TextAt(185) == "新しい依頼");
			TapLater(110, 210);
			Enter(() => Idle() && App().questData_[106].state_ == data.QuestData.STATE_POST);
			OpenBoard();
			TapText(t => t == "研究所の依頼");
			TapLater(110, 210);

			// the second hand-in turns random quests on: a 収集 of one of the parts arrives (made
			// for an hour of the last 64, it may be off the board again at once)
			Enter(() => UnityEngine.Frame.Last.Any(l => l.Contains(" 依頼『サソリの") && l.EndsWith("集め』が届きました")));
		}

		[Fact]
		public void ARandomQuestComesAfterTheSecondQuestAndIsHandedIn()
		{
			InNewGame("random", () =>
			{
				RandomQuestsCome();
				// a 討伐 or 護衛 is on the board
				Func<string, bool> random = t => t.EndsWith("退治") || t.EndsWith("の護衛");
				Expect(() =>
				{
					Enter(Idle);
					OpenBoard();
					return WaitFor(() => UnityEngine.Frame.Last.Any(l => l.StartsWith("text ") && random(l)), 20);
				});
				TapText(random);
				// the desert's 砂漠1 (a 護衛 also 草原1, while the desert has one)
				Expect(() => TextAt(167) == "砂漠" || TextAt(167) == "草原");
				string prize = TextAt(185);
				int parts = App().parts_.Size();
				// 開始する, then its stage flown through (a boss at 砂漠1's goal beaten): the client's reward
				TapLater(120, 208);
				Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN);
				PlayUntil(() => TopType() == form.SubForm.TYPE_QUEST_PRIZE && Shows("成功報酬") && Shows(" " + prize));
				Enter(Idle);
				Assert.Equal(parts + 1, App().parts_.Size());
			});
		}

		[Fact]
		public void RandomQuestsComeAtTheirHoursWhileThePubRunsEveryFrame()
		{
			InNewGame("random-hours", () =>
			{
				RandomQuestsCome();
				Enter(Idle);
				// the clock on by 20 seconds a frame while the pub runs (each of its frames looks at
				// the board), through the day's hours 9, 13, 18 and 22: a random quest made for one
				// of them arrives
				long start = main.AppData.GetTimeMillis();
				int[] today = App().GetCalendar(new int[8], start);
				long night = App().GetCalendarTime(today[0], today[1], today[2], 23);
				Func<game.Quest> made = () => Enumerable.Range(0, App().questList_.Size()).Select(i => (game.Quest)App().questList_.ElementAt(i))
					.FirstOrDefault(q => q.IsRandomQuest() && q.postTimeBegin_ >= start);
				Expect(() =>
				{
					if (!Idle())
					{
						Key(UnityEngine.KeyCode.Return);
					}
					else if (main.AppData.GetTimeMillis() < night)
					{
						MoveClock(20000L);
					}
					return made() != null && Shows("依頼『" + made().GetName() + "』が届きました");
				});
			});
		}
	}
}
