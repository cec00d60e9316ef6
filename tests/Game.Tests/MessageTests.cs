using System;
using System.Linq;

using bririlin.unity.ui;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// Messages and the screens over the game, in the game the host starts (HangarTests.Hangar):
	/// a message's OK is no answer to the question of the form below, a dialog takes its own tap,
	/// the save message and the announcements close, the title's 戻る leaves no dead screen.
	/// </summary>
	[Collection("Engine")]
	public class MessageTests : IClassFixture<HangarTests.Hangar>
	{
		public MessageTests(HangarTests.Hangar hangar)
		{
			hangar.Use();
			form.FormManager forms = form.FormManager.GetInstance();
			while (forms.GetFormsNum() > 1)
			{
				forms.Pop(forms.GetTopForm());
			}
			WaitGame();
		}

		private static bool Drawn(string s)
		{
			foreach (string drawn in UnityEngine.Frame.Last)
			{
				if (drawn.StartsWith("text ") && drawn.Contains(s))
				{
					return true;
				}
			}
			return false;
		}

		// the main screen ready for input; a talk that comes up is read on
		private static void WaitGame()
		{
			Expect(() =>
			{
				if (TopType() == 0 && Ready())
				{
					Key(KeyCode.Return);
				}
				return Top() == App().frmGame_ && Drawn("メニュー");
			});
		}

		private static form.SubForm OpenCreation()
		{
			form.SubForm creation = new form.SubForm(form.SubForm.TYPE_CREATE_PC);
			App().Push(creation);
			Expect(() => Drawn("外見と職業を設定しましょう"));
			return creation;
		}

		[Fact]
		public void OkOfAMessageIsNoYesToTheFormBelow()
		{
			form.SubForm creation = OpenCreation();
			// 次へ (the last row) with no name, then 了解
			KeyLater(KeyCode.UpArrow);
			Key(KeyCode.Return);
			Expect(() => Drawn("名前を入力してください"));
			KeyLater(KeyCode.Return);
			Expect(() => Drawn("外見と職業を設定しましょう"));
			Assert.Same(creation, Top());
			Assert.Equal(0, creation.page_);
		}

		[Fact]
		public void DialogOfTheTextEntryPanelTakesItsTap()
		{
			form.SubForm creation = OpenCreation();
			string[] drawn = UnityEngine.Frame.Last.ToArray();
			// the name row, then an empty name: the panel refuses it in a dialog
			KeyLater(KeyCode.Return);
			Expect(bririlin.unity.native.BririlinPlugin.IsFepPanelOpen);
			bririlin.unity.native.BririlinPlugin.FinishFepPanel("", true);
			Expect(Dialog.IsOpen);
			Rectangle ok = Assert.Single(Dialog.GetOpenDialogs()).GetButtonRects()[0];
			// an arrow of the creation (a row's left or right) under the dialog's 了解
			int[] arrow = drawn.Where(d => d.StartsWith("image image1 ")).Select(d => Array.ConvertAll(d.Split(' ')[2].Split(','), int.Parse)).First(r => ok.Contains(r[0] + r[2] / 2, r[1] + r[3] / 2));
			// gender, face and job
			string rows = creation.clist1_[0][2][1] + "," + creation.clist1_[0][3][1] + "," + creation.clist1_[0][4][1];
			Tap(arrow[0] + arrow[2] / 2, arrow[1] + arrow[3] / 2);
			Frames(3);
			Expect(() => !Dialog.IsOpen());
			Assert.Equal(rows, creation.clist1_[0][2][1] + "," + creation.clist1_[0][3][1] + "," + creation.clist1_[0][4][1]);
			// the panel asks again; backing out closes it
			bririlin.unity.native.BririlinPlugin.FinishFepPanel(null, false);
			Frames(3);
		}

		[Fact]
		public void SaveMessageClosesWithOk()
		{
			// メニュー, ｼｽﾃﾑ, セーブ
			Expect(() =>
			{
				Key(KeyCode.F2);
				return Drawn("ｼｽﾃﾑ");
			});
			TapLater(40, 134);
			TapLater(100, 133);
			Expect(() => Drawn("ゲームセーブ完了"));
			KeyLater(KeyCode.Return);
			Expect(() => !Drawn("ゲームセーブ完了"));
			Assert.Same(App().frmGame_, form.FormManager.GetInstance().GetForm(0));
		}

		[Fact]
		public void TitleBackAsksToEndTheGame()
		{
			App().SaveGame(false, true);
			form.SubForm title = new form.SubForm(form.SubForm.TYPE_SAVE_MENU);
			App().frmTitle_ = title;
			form.FormManager.GetInstance().ChangeCurrentForm(title, false);
			Expect(() => Drawn("続きから"));
			TapLater(180, 265);
			Expect(Dialog.IsOpen);
			Dialog dialog = Assert.Single(Dialog.GetOpenDialogs());
			Assert.Equal("ゲームを終了します", dialog.GetText());
			// いいえ: a title again
			Rectangle no = dialog.GetButtonRects()[1];
			Tap(no.X + no.Width / 2, no.Y + no.Height / 2);
			Expect(() => Drawn("続きから"));
			Assert.False(UnityEngine.Engine.QuitRequested);
			// back to the game as it was, without a login (its date and opening outlive this game)
			form.FormManager.GetInstance().ChangeCurrentForm(App().frmGame_, false);
			WaitGame();
		}

		[Fact]
		public void JobChangeOfTheCommandMenuTellsItsLevel()
		{
			// the pilot page's 選択: 転職する, not open to a 戦闘機乗り below level 10, says from
			// which level it is
			data.Character leader = App().GetLeader();
			int job = leader.job_;
			leader.job_ = 1;
			try
			{
				form.SubForm menu = new form.SubForm(form.SubForm.TYPE_CHARA_COMMAND_MENU, 0, 250);
				menu.chara_ = leader;
				App().Push(menu);
				Expect(() => Drawn("転職する"));
				KeyLater(KeyCode.Return);
				Expect(() => Drawn("10レベルで転職出来ます"));
			}
			finally
			{
				leader.job_ = job;
			}
		}

		[Fact]
		public void ExpiredContractEndsWithItsKey()
		{
			// the free mercenary, hired, his sorties flown: the expiry screen's right key ends it
			data.Character chara = App().characters_[(int)App().save_.ints[91]];
			App().Employ(chara);
			chara.sortieCount_ = chara.GetSortieMax();
			form.SubForm expired = new form.SubForm(form.SubForm.TYPE_MERCENARY_EXPIRED);
			expired.chara_ = chara;
			App().Push(expired);
			Expect(() => Drawn("契約終了"));
			KeyLater(KeyCode.F2);
			Expect(() => Top() != expired);
			Assert.False(App().members_.Contains(chara));
		}

		[Fact]
		public void HireAnnouncementDrawsAndCloses()
		{
			form.SubForm employ = new form.SubForm(form.SubForm.TYPE_EMPLOY);
			employ.chara_ = App().GetLeader();
			App().Push(employ);
			Expect(() => Drawn("仲間になりました"));
			Expect(() =>
			{
				Key(KeyCode.Return);
				return Top() != employ;
			});
		}

		[Fact]
		public void TalkOfTabbedPagesShowsOnePageAtATime()
		{
			form.SubForm talk = form.SubForm.MakeTalkForm(0, "一枚目\t二枚目", string.Empty);
			App().Push(talk);
			// the first page, all of it shown by the time the talk takes keys
			Expect(() => Drawn("一枚目") && Ready());
			Assert.False(Drawn("二枚目"), Screen());
			Key(KeyCode.Return);
			Expect(() => Drawn("二枚目"));
			Assert.False(Drawn("一枚目"), Screen());
			Expect(() =>
			{
				Key(KeyCode.Return);
				return Top() != talk;
			});
		}

		[Fact]
		public void TalkRowWithNoSpeakerSpeaksAsItsSecondColumn()
		{
			// a talk row: speaker -1, then the character 4 (研究員) or, if the last one spoken
			// of is he, 2 (整備士), talk type 0, no next row, one line
			int speaker = (int)App().save_.ints[6] == 4 ? 2 : 4;
			form.SubForm talk = form.SubForm.MakeTalkForm("-1\t" + speaker + "\t0\t-1\t話があります", null);
			App().Push(talk);
			Expect(() => Drawn("話があります") && Ready());
			Assert.True(Drawn(App().characters_[speaker].name_), Screen());
			Expect(() =>
			{
				Key(KeyCode.Return);
				return Top() != talk;
			});
		}
	}
}
