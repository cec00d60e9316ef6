using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.ui;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// Screens of the running program (main.Main from its start, the server's stand-in on
	/// 127.0.0.1): the net ranking, the offers notice, Main's handling of an error in a frame, and
	/// the framework's dialog form.
	/// </summary>
	[Collection("Engine")]
	public class SystemTests
	{
		/// <summary>Frames the splash and the title take to open the leader's creation.</summary>
		private const int BOOT_FRAMES = 85;
		/// <summary>How long a screen may wait for its server request (frames).</summary>
		private const int WAIT_FRAMES = 600;

		/// <summary>A form whose update fails, as a fault in any screen would.</summary>
		private class FailingForm : FormBase
		{
			public FailingForm() : base(99)
			{
			}

			public override bool Update()
			{
				throw new InvalidOperationException("failed in a frame");
			}
		}

		[Fact]
		public void RankFormSendsTheScoreAndListsTheRanking()
		{
			Run(() =>
			{
				main.AppData.GetInstance().playPointHighScore_ = 1234;
				form.FormManager.GetInstance().Push(new form.RankForm());
				Frames(3);
				Assert.Contains("自分の順位を表示", Texts());

				// "my place": the score goes to the server, which gives the places back
				Key(UnityEngine.KeyCode.Return);
				Assert.True(WaitFor("1位/1位"));
				Assert.Equal("1/1", (string)main.AppData.GetInstance().sysSave_.strs[13]);

				// back, "ranking", "all time": the list holds the score sent
				Tap(180, 265);
				Tap(120, 190);
				Assert.Contains("いつのﾗﾝｷﾝｸﾞ", Texts());
				Tap(120, 190);
				Assert.True(WaitFor("1,234P"));
				Assert.Contains("歴代のランキング", Texts());
				// the left soft key asks for the top of the list; then it offers the player's own page
				Tap(60, 265);
				Assert.True(WaitFor("自分"));
			});
		}

		[Fact]
		public void CurrencySaleNoticeClosesIntoTheOfferWallWhichFailsCleanly()
		{
			Run(() =>
			{
				FormManagerBase manager = form.FormManager.GetInstance();
				int forms = manager.GetFormsNum();
				system.form.TapjoyForm.ShowCurrencySale("currencysale_x2");
				Frames(60);
				Assert.Contains("カレンシーセールが", Texts());
				Assert.Contains("x2", Texts());

				// "back": the offer wall opens; no offer service answers, so it says so and closes
				Tap(180, 265);
				Frames(3);
				Assert.Contains("通信に失敗しました", Texts());
				Key(UnityEngine.KeyCode.Return);
				Frames(3);
				Assert.Equal(forms, manager.GetFormsNum());
				Assert.False(system.form.TapjoyForm.AlreadyTapjoyForm(system.form.TapjoyForm.TYPE_OFFERWALL));
			});
		}

		[Fact]
		public void ErrorInAFrameShowsTheErrorDialogThenTheErrorReport()
		{
			Run(() =>
			{
				FormManagerBase manager = form.FormManager.GetInstance();
				// the # key held when the error happens asks for the report
				UnityEngine.Input.SetKey(UnityEngine.KeyCode.Hash, true);
				manager.Push(new FailingForm());
				Frames(3);
				UnityEngine.Input.SetKey(UnityEngine.KeyCode.Hash, false);
				Dialog dialog = Assert.Single(Dialog.GetOpenDialogs());
				Assert.StartsWith("エラーが発生しました。", dialog.GetText());

				Rectangle ok = dialog.GetButtonRects()[0];
				Tap(ok.X + ok.Width / 2, ok.Y + ok.Height / 2);
				Frames(3);
				Assert.IsType<form.SpForm>(manager.GetTopForm());
				Assert.Equal(1, manager.GetFormsNum());
				Assert.Contains("failed in a frame", (string)main.AppData.GetInstance().sysSave_.strs[5]);
				Assert.Contains("エラー情報", Texts());
				Assert.False(UnityEngine.Engine.QuitRequested);
			});
		}

		[Fact]
		public void DialogFormDrawsWithTheLibraryAndGivesTheChosenButton()
		{
			Run(() =>
			{
				DialogForm.Start(DialogForm.STYLE_YESNO, "メッセージ", "削除しますか？", null);
				Frames(3);
				Assert.Contains("削除しますか？", Texts());
				Assert.Contains("いいえ", Texts());
				Key(UnityEngine.KeyCode.RightArrow);
				Key(UnityEngine.KeyCode.Return);
				Frames(2);
				Assert.True(DialogForm.IsEnd());
				Assert.Equal(8, DialogForm.GetResult());
			});
		}

		/// <summary>
		/// Starts the program in a new save folder with its server, runs it to the leader's
		/// creation (a new game), then runs test.
		/// </summary>
		private static void Run(Action test)
		{
			UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "system-" + Guid.NewGuid().ToString("N"));
			RecordStore.Setup();
			string url = Config.NUMB_SERVER;
			using (GameServer.Server server = GameServer.Server.Start(FreePort(), null))
			{
				Config.NUMB_SERVER = server.Url;
				UnityEngine.GameObject go = new UnityEngine.GameObject("Main");
				go.AddComponent<main.Main>();
				try
				{
					Frames(BOOT_FRAMES);
					test();
				}
				finally
				{
					UnityEngine.Object.Destroy(go);
					UnityEngine.Engine.Frame();
					form.FormManager.GetInstance().RemoveAllForms();
					Config.NUMB_SERVER = url;
				}
			}
		}

		private static string Texts()
		{
			return string.Join("\n", UnityEngine.Frame.Last.Where(line => line.StartsWith("text")));
		}

		// Runs frames until text is drawn; false when it never is.
		private static bool WaitFor(string text)
		{
			for (int i = 0; i < WAIT_FRAMES && !Texts().Contains(text); i++)
			{
				Frames(1);
				System.Threading.Thread.Sleep(5);
			}
			return Texts().Contains(text);
		}
	}
}
