using System;
using System.Linq;

using bririlin.unity.form;
using bririlin.unity.ui;
using Xunit;
using static Game.Tests.Chain;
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
				ExpectText("自分の順位を表示");

				// "my place": the score goes to the server, which gives the places back
				KeyLater(UnityEngine.KeyCode.Return);
				ExpectText("1位/1位");
				Assert.Equal("1/1", (string)main.AppData.GetInstance().sysSave_.strs[13]);

				// back, "ranking", "all time": the list holds the score sent
				TapLater(180, 265);
				TapLater(120, 190);
				ExpectText("いつのﾗﾝｷﾝｸﾞ");
				TapLater(120, 190);
				ExpectText("1,234P");
				Assert.Contains("歴代のランキング", Texts());
				// the left soft key asks for the top of the list; then it offers the player's own page
				TapLater(60, 265);
				ExpectText("自分");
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
				ExpectText("カレンシーセールが");
				ExpectText("x2");

				// "back": the offer wall opens; no offer service answers, so it says so and closes
				TapLater(180, 265);
				ExpectText("通信に失敗しました");
				KeyLater(UnityEngine.KeyCode.Return);
				Expect(() => manager.GetFormsNum() == forms);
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
				Expect(Dialog.IsOpen);
				UnityEngine.Input.SetKey(UnityEngine.KeyCode.Hash, false);
				Dialog dialog = Assert.Single(Dialog.GetOpenDialogs());
				Assert.StartsWith("エラーが発生しました。", dialog.GetText());

				Rectangle ok = dialog.GetButtonRects()[0];
				Tap(ok.X + ok.Width / 2, ok.Y + ok.Height / 2);
				Frames(3);
				Expect(() => manager.GetTopForm() is form.SpForm && Texts().Contains("エラー情報"));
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
				ExpectText("削除しますか？");
				Assert.Contains("いいえ", Texts());
				KeyLater(UnityEngine.KeyCode.RightArrow);
				Key(UnityEngine.KeyCode.Return);
				Frames(2);
				Expect(DialogForm.IsEnd);
				Assert.Equal(8, DialogForm.GetResult());
			});
		}

		/// <summary>
		/// Starts the program in a new save folder with its server, runs it to the leader's
		/// creation (a new game), then runs test.
		/// </summary>
		private static void Run(Action test)
		{
			using (new Program("system"))
			{
				Creation();
				test();
			}
		}

		private static string Texts()
		{
			return string.Join("\n", UnityEngine.Frame.Last.Where(line => line.StartsWith("text")));
		}

		// frames until text is drawn; fails when it never is
		private static void ExpectText(string text)
		{
			Expect(() => Texts().Contains(text));
		}
	}
}
