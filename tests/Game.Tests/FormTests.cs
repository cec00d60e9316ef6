using System.Collections.Generic;

using bririlin.unity.form;
using bririlin.unity.ui;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The form stack of FormManagerBase, and a modal Dialog answered by a tap while the engine's
	/// frames go on.
	/// </summary>
	[Collection("Engine")]
	public class FormTests
	{
		/// <summary>A form that logs its calls; Update pops it once ending is set.</summary>
		private class LogForm : FormBase
		{
			public readonly List<string> log_;
			public bool ending_;

			public LogForm(int id, List<string> log) : base(id)
			{
				log_ = log;
			}

			public override bool Init() { log_.Add(GetId() + ":init"); return true; }
			public override bool Update() { log_.Add(GetId() + ":update"); return !ending_ || Pop(); }
			public override bool Resume() { log_.Add(GetId() + ":resume"); return true; }
			public override void Suspend() { log_.Add(GetId() + ":suspend"); }
			public override bool Finish() { log_.Add(GetId() + ":finish"); return true; }
		}

		private class Manager : FormManagerBase
		{
		}

		[Fact]
		public void PushedFormStartsOnNextUpdateAndUncoveredFormResumes()
		{
			List<string> log = new List<string>();
			Manager manager = new Manager();
			LogForm a = new LogForm(1, log);
			LogForm b = new LogForm(2, log);
			manager.Push(a);
			manager.Execute();
			manager.Push(b);
			Assert.Same(b, manager.GetTopForm());
			manager.Execute();
			b.ending_ = true;
			manager.Execute();
			manager.Execute();
			Assert.Equal(new[] { "1:init", "1:update", "1:suspend", "2:init", "2:update", "2:update", "2:finish", "1:resume", "1:update" }, log);
			Assert.Equal(1, manager.GetFormsNum());
			Assert.True(a.IsAlive());
			Assert.False(b.IsAlive());
		}

		[Fact]
		public void FormThatPushesTheNextScreenAndPopsItselfLeavesThatScreenOnTop()
		{
			List<string> log = new List<string>();
			Manager manager = new Manager();
			LogForm a = new LogForm(1, log);
			LogForm b = new LogForm(2, log);
			LogForm c = new LogForm(3, log);
			manager.Push(a);
			manager.Push(b);
			manager.Execute();
			// b hands over to c: c goes right above b, then b closes
			manager.Push(b, c);
			manager.Pop(b);
			Assert.Same(c, manager.GetTopForm());
			Assert.Same(a, manager.GetForm(0));
			Assert.Equal(2, manager.GetFormsNum());
			manager.Execute();
			// b, covered by c, was suspended, then finished; a never ran.
			Assert.Equal(new[] { "2:init", "2:update", "2:suspend", "2:finish", "3:init", "3:update" }, log);
		}

		[Fact]
		public void ChangeCurrentFormLeavesOnlyTheNewForm()
		{
			List<string> log = new List<string>();
			Manager manager = new Manager();
			manager.Push(new LogForm(1, log));
			manager.Execute();
			manager.Push(new LogForm(2, log));
			manager.Execute();
			LogForm c = new LogForm(3, log);
			Assert.True(manager.ChangeCurrentForm(c, false));
			Assert.Equal(1, manager.GetFormsNum());
			Assert.Same(c, manager.GetForm(0));
			Assert.Contains("1:finish", log);
			Assert.Contains("2:finish", log);
			manager.RemoveAllForms();
			Assert.Null(manager.GetTopForm());
		}

		/// <summary>The application of the dialog test: each frame one form update.</summary>
		private class DialogApp : IApplication
		{
			public static readonly Manager manager_ = new Manager();

			public DialogApp()
			{
				Init(this);
			}

			public override FormManagerBase GetFormManager()
			{
				return manager_;
			}

			protected override void OnUpdate()
			{
				manager_.Execute();
			}

			protected override void OnDraw()
			{
				manager_.OnDraw();
			}

			protected override void OnResume()
			{
				manager_.Resume();
			}

			protected override void OnSuspend()
			{
				manager_.SetPause(false);
			}
		}

		/// <summary>On its first update asks a yes/no question and keeps the answer.</summary>
		private class AskForm : FormBase
		{
			public int answer_ = -1;
			public int updates_;

			public AskForm() : base(1)
			{
			}

			public override bool Update()
			{
				updates_++;
				if (answer_ == -1)
				{
					Dialog dialog = new Dialog(Dialog.TYPE_YES_NO, "Q");
					dialog.SetText("Go on?");
					answer_ = dialog.Show();
				}
				return true;
			}
		}

		[Fact]
		public void ModalDialogWaitsForATapWhileFramesGoOn()
		{
			UnityEngine.GameObject go = new UnityEngine.GameObject("main");
			DialogApp app = go.AddComponent<DialogApp>();
			AskForm form = new AskForm();
			DialogApp.manager_.Push(form);
			try
			{
				for (int i = 0; i < 5; i++)
				{
					UnityEngine.Engine.Frame();
				}
				// The form waits in Show: frames went on, the form's update did not.
				Assert.Equal(-1, form.answer_);
				Assert.Equal(1, form.updates_);
				Dialog[] open = Dialog.GetOpenDialogs();
				Assert.Single(open);
				Assert.Equal("Go on?", open[0].GetText());
				Assert.Equal(2, open[0].GetButtons().Length);

				// A tap on the second button ("no").
				Rectangle no = open[0].GetButtonRects()[1];
				float x = no.X + no.Width / 2;
				float y = UnityEngine.Screen.height - (no.Y + no.Height / 2);
				UnityEngine.Input.SetTouch(UnityEngine.TouchPhase.Began, x, y);
				UnityEngine.Input.SetTouch(UnityEngine.TouchPhase.Ended, x, y);
				UnityEngine.Engine.Frame();
				UnityEngine.Engine.Frame();

				Assert.Equal(Dialog.BUTTON_NO, form.answer_);
				Assert.False(Dialog.IsOpen());
				Assert.Equal(2, form.updates_);
				Assert.True(app.GetTotalFrames() >= 2);
			}
			finally
			{
				UnityEngine.Object.Destroy(go);
				UnityEngine.Engine.Frame();
				DialogApp.manager_.RemoveAllForms();
			}
		}
	}
}
