using bririlin.unity.io;
using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// The program from its start, as the host runs it: main.Main on a GameObject, the splash, the
	/// title, a new game through the leader's creation, the main screen and its save.
	/// </summary>
	[Collection("Engine")]
	public class StartTests
	{
		[Fact]
		public void NewGameFromTheTitleReachesTheGameFormAndSaves()
		{
			using (new Program("start"))
			{
				form.FormManager formManager = form.FormManager.GetInstance();
				main.AppData appData = App();
				// the splash, then the title: the slot is empty, so the leader's creation opens
				form.SubForm creation = Creation();
				Assert.Equal(form.SubForm.TYPE_CREATE_PC, creation.type_);

				// the name through the text-entry panel, the next page, start, yes
				CreateLeader("隊長");

				// the opening event (100) talks in the main screen: a press moves its talk on
				Expect(() =>
				{
					if (TopType() == 0)
					{
						KeyLater(UnityEngine.KeyCode.Return);
					}
					return formManager.GetTopForm() is form.GameForm && appData.CheckAlreadyEvent(100);
				});
				Assert.Same(appData.frmGame_, formManager.GetForm(0));
				// a name typed in ends in the panel's end mark
				Assert.Equal("隊長\b", appData.GetLeader().name_);
				// to the hangar, then save from the menu: メニュー, ｼｽﾃﾑ, セーブ
				TapLater(60, 265);
				// the first visit's news about the base: 戻る closes it
				Expect(() => TopType() == 11);
				TapUntil(180, 265, () => Top() == appData.frmGame_);
				Menu();
				TapLater(50, 140);
				Expect(() => TopType() == 4);
				TapLater(120, 135);
				Expect(() => Shows("ゲームセーブ完了"));
				Assert.True(HasSave());
			}
		}

		private static bool HasSave()
		{
			byte[] save = RecordStore.ReadRecord(0, 1);
			return save != null && save.Length > 0;
		}
	}
}
