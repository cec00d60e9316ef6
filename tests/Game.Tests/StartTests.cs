using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

using bririlin.common.cfg;
using bririlin.unity.io;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// The program from its start, as the host runs it: main.Main on a GameObject, the splash, the
	/// title, a new game through the leader's creation, the main screen and its save.
	/// </summary>
	[Collection("Engine")]
	public class StartTests
	{
		/// <summary>How long the main screen may take to get ready (its own thread, the server).</summary>
		private const int READY_MILLIS = 60000;

		[Fact]
		public void NewGameFromTheTitleReachesTheGameFormAndSaves()
		{
			string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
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
					// the splash, then the title: the slot is empty, so the leader's creation opens
					Frames(85);
					form.SubForm creation = Assert.IsType<form.SubForm>(formManager.GetTopForm());
					Assert.Equal(form.SubForm.TYPE_CREATE_PC, creation.type_);

					// the name through the text-entry panel, the next page, start, yes
					Tap(150, 87);
					bririlin.unity.native.BririlinPlugin.FinishFepPanel("隊長", true);
					Frames(3);
					Tap(120, 205);
					Frames(5);
					Tap(120, 226);
					Frames(5);
					Tap(80, 160);

					DateTime end = DateTime.Now.AddMilliseconds(READY_MILLIS);
					while (DateTime.Now < end && !(formManager.GetTopForm() is form.GameForm && appData.CheckAlreadyEvent(100)))
					{
						// the opening event (100) talks in the main screen: a press moves its talk on
						if (formManager.GetTopForm() is form.SubForm talk && talk.type_ == 0)
						{
							UnityEngine.Input.SetKey(UnityEngine.KeyCode.Return, true);
							Frames(1);
							UnityEngine.Input.SetKey(UnityEngine.KeyCode.Return, false);
						}
						Frames(10);
					}
					Assert.Same(appData.frmGame_, formManager.GetForm(0));
					// a name typed in ends in the panel's end mark
					Assert.Equal("隊長\b", appData.GetLeader().name_);
					// to the hangar, then save from the menu: メニュー, ｼｽﾃﾑ, セーブ
					Tap(60, 265);
					Frames(60);
					// the first visit's news about the base: 戻る closes it
					Tap(180, 265);
					Frames(10);
					Tap(180, 265);
					Frames(10);
					Tap(50, 140);
					Frames(10);
					Tap(120, 135);
					Frames(40);
					Assert.True(HasSave());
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

		private static bool HasSave()
		{
			byte[] save = RecordStore.ReadRecord(0, 1);
			return save != null && save.Length > 0;
		}
	}
}
