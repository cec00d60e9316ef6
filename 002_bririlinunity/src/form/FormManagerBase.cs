using System.Collections.Generic;

using bririlin.unity.ui;

namespace bririlin.unity.form
{
	/// <summary>
	/// The stack of forms (index 0 at the bottom). Each update only the top form runs: a form
	/// pushed waits for the next update, where it gets Init; a form uncovered gets Resume. Forms
	/// are drawn from the highest one that fills the screen up to the top.
	/// </summary>
	public abstract class FormManagerBase
	{
		private static FormManagerBase instance_;

		private readonly List<FormBase> forms_ = new List<FormBase>();
		/// <summary>The form being initialised, updated or drawn now.</summary>
		private FormBase currentForm_;
		private int targetFps_ = 30;
		private bool pause_;
		private bool drawAll_;

		// Draws counted over the last second for GetFps.
		private long fpsStart_;
		private int fpsDraws_;
		private float fps_;

		protected FormManagerBase()
		{
			instance_ = this;
		}

		/// <summary>
		/// The running application's form manager; the last one made while no application runs.
		/// </summary>
		public static FormManagerBase GetInstance()
		{
			IApplication app = IApplication.GetCurrentApp();
			FormManagerBase manager = app != null ? app.GetFormManager() : null;
			return manager ?? instance_;
		}

#region Stack

		/// <summary>Puts the form on top of the stack; true, so an update can return it.</summary>
		public bool Push(FormBase form)
		{
			Insert(forms_.Count, form);
			return true;
		}

		/// <summary>Puts the form right above parent (on top when parent is not in the stack).</summary>
		public bool Push(FormBase parent, FormBase form)
		{
			int index = forms_.IndexOf(parent);
			Insert(index < 0 ? forms_.Count : index + 1, form);
			return true;
		}

		private void Insert(int index, FormBase form)
		{
			if (form == null)
			{
				return;
			}
			FormBase top = GetTopForm();
			forms_.Remove(form);
			if (index > forms_.Count)
			{
				index = forms_.Count;
			}
			form.formManager_ = this;
			form.formProcMode_ = FormBase.INIT;
			forms_.Insert(index, form);
			// The form it covers stops until it is on top again.
			if (top != null && top != form && top.formProcMode_ == FormBase.RUN && GetTopForm() != top)
			{
				top.formProcMode_ = FormBase.SUSPEND;
				top.Suspend();
			}
		}

		/// <summary>
		/// Takes the form off the stack; a form it has just pushed above itself stays (a form
		/// pushes the next screen, then pops itself).
		/// </summary>
		public bool Pop(FormBase form)
		{
			int index = forms_.IndexOf(form);
			if (index >= 0)
			{
				forms_.RemoveAt(index);
				bool started = form.formProcMode_ != FormBase.INIT;
				form.formProcMode_ = FormBase.KILL;
				if (started)
				{
					form.Finish();
				}
			}
			return true;
		}

		/// <summary>Takes the current form off the stack.</summary>
		public bool Pop()
		{
			return Pop(GetCurrentForm());
		}

		private void RemoveFrom(int index)
		{
			for (int i = forms_.Count - 1; i >= index; i--)
			{
				FormBase form = forms_[i];
				forms_.RemoveAt(i);
				bool started = form.formProcMode_ != FormBase.INIT;
				form.formProcMode_ = FormBase.KILL;
				if (started)
				{
					form.Finish();
				}
			}
		}

		public bool RemoveAllForms()
		{
			RemoveFrom(0);
			return true;
		}

		/// <summary>
		/// Changes the screen to the form: without keepOthers every form goes and the form is the
		/// only one, with keepOthers only the current form is replaced.
		/// </summary>
		public bool ChangeCurrentForm(FormBase form, bool keepOthers)
		{
			FormBase current = GetCurrentForm();
			int index = keepOthers ? forms_.IndexOf(current) : 0;
			if (index < 0)
			{
				index = forms_.Count;
			}
			RemoveFrom(index);
			Insert(index, form);
			return true;
		}

		public FormBase GetTopForm()
		{
			return forms_.Count > 0 ? forms_[forms_.Count - 1] : null;
		}

		/// <summary>The form running now; between the forms' turns, the top form.</summary>
		public FormBase GetCurrentForm()
		{
			return currentForm_ != null ? currentForm_ : GetTopForm();
		}

		/// <summary>The form at index (0 is the bottom), or null.</summary>
		public FormBase GetForm(int index)
		{
			return 0 <= index && index < forms_.Count ? forms_[index] : null;
		}

		public int GetFormIndex(FormBase form)
		{
			return forms_.IndexOf(form);
		}

		public int GetFormsNum()
		{
			return forms_.Count;
		}

		/// <summary>A form may change the soft labels only while it is on top.</summary>
		public bool CheckUsable(FormBase form)
		{
			return form == GetTopForm();
		}

#endregion

#region Frames

		/// <summary>Updates per second wanted: the top form's own rate, else the manager's.</summary>
		public int GetTargetFps()
		{
			FormBase top = GetTopForm();
			if (top != null && top.frameRate_ > 0)
			{
				return top.frameRate_;
			}
			return targetFps_;
		}

		public void SetTargetFps(int fps)
		{
			targetFps_ = fps;
		}

		/// <summary>Frames drawn in the last whole second.</summary>
		public int GetFps()
		{
			return (int)fps_;
		}

		/// <summary>While paused the forms are drawn but not updated.</summary>
		public void SetPause(bool pause)
		{
			pause_ = pause;
		}

		public bool IsPause()
		{
			return pause_;
		}

		/// <summary>Whether the screen is being captured into an image now.</summary>
		public bool IsCapturing()
		{
			return bririlin.unity.graphics.Offscreen.IsRendering();
		}

		/// <summary>The next draw shows every form, also those under a form that fills the screen.</summary>
		public void DrawAllForms()
		{
			drawAll_ = true;
		}

		/// <summary>Lets the device vibrate for about ms milliseconds.</summary>
		public void StartVibrator(int ms)
		{
			if (ms > 0)
			{
				UnityEngine.Handheld.Vibrate();
			}
		}

		/// <summary>
		/// One update: the input, then the top form's Init (when it was just pushed) or Update,
		/// then the Init of a form that update pushed. A form whose Init returns false is popped.
		/// </summary>
		public void Execute()
		{
			if (forms_.Count == 0)
			{
				return;
			}
			StartTopForm();
			if (forms_.Count == 0)
			{
				return;
			}
			PreUpdate();
			FormBase top = GetTopForm();
			if (!pause_ && top != null && top.formProcMode_ == FormBase.RUN)
			{
				currentForm_ = top;
				try
				{
					// a form leaves the stack through Pop only: its screens answer false from
					// Update when nothing more is to be done this frame (a fade that has ended)
					top.Update();
				}
				finally
				{
					currentForm_ = null;
				}
			}
			Updated();
			// a form pushed by this update is initialised before the frame is drawn: the forms
			// under it read it when they draw (the battle reads the weapon window's list)
			StartTopForm();
		}

		/// <summary>
		/// Gives the top form its Init when it was pushed, or its Resume when it was uncovered,
		/// and shows its soft labels.
		/// </summary>
		private void StartTopForm()
		{
			// Init may push or pop forms, so this goes on until the top form runs.
			for (int guard = 0; guard < 16; guard++)
			{
				FormBase top = GetTopForm();
				if (top == null || top.formProcMode_ == FormBase.RUN)
				{
					return;
				}
				currentForm_ = top;
				try
				{
					bool alive;
					if (top.formProcMode_ == FormBase.INIT)
					{
						top.formProcMode_ = FormBase.RUN;
						alive = top.Init();
					}
					else
					{
						top.formProcMode_ = FormBase.RUN;
						Canvas.GetInstance().SetSoftLabel(top.leftSoftLabel_, top.rightSoftLabel_, top.softLabel3_, top.softLabel4_);
						alive = top.Resume();
					}
					if (!alive)
					{
						Pop(top);
					}
				}
				finally
				{
					currentForm_ = null;
				}
			}
		}

		/// <summary>
		/// Offers the application event to the forms, the top one first, until one takes it.
		/// </summary>
		public bool ProcessEvent(AppEvent evt)
		{
			for (int i = forms_.Count - 1; i >= 0; i--)
			{
				if (i < forms_.Count && forms_[i].formProcMode_ != FormBase.INIT && forms_[i].ProcessEvent(evt))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The application comes back: the top form resumes and shows its soft labels again.
		/// </summary>
		public virtual void Resume()
		{
			FormBase top = GetTopForm();
			if (top != null && top.formProcMode_ == FormBase.RUN)
			{
				Canvas.GetInstance().SetSoftLabel(top.leftSoftLabel_, top.rightSoftLabel_, top.softLabel3_, top.softLabel4_);
				if (!top.Resume())
				{
					Pop(top);
				}
			}
		}

		/// <summary>
		/// Before the update: the touches go to the surfaces, the back key to the top form (or the
		/// termination dialog), then the keys of this update are made.
		/// </summary>
		protected virtual void PreUpdate()
		{
			Canvas canvas = Canvas.GetInstance();
			canvas.ProcessTouch();
			canvas.UpdateKeyState();
			if (canvas.IsBackKeyPulse())
			{
				FormBase top = GetTopForm();
				if (top != null && !top.ProcessBackKey() && DoTerminationDialog())
				{
					IApplication.GetCurrentApp().Terminate();
				}
			}
		}

		/// <summary>After the update: keys clicked for it are let go.</summary>
		protected virtual void Updated()
		{
			Canvas.GetInstance().EndUpdate();
		}

		/// <summary>
		/// Asks whether to end the application when back is pressed on a main window; true ends it.
		/// </summary>
		protected virtual bool DoTerminationDialog()
		{
			Dialog dialog = new Dialog(Dialog.TYPE_YES_NO, bririlin.unity.util.Language.LT("確認", ""));
			dialog.SetText(bririlin.unity.util.Language.LT("終了しますか？", ""));
			return dialog.Show() == Dialog.BUTTON_YES;
		}

		/// <summary>
		/// Draws a frame: the canvas paints the surfaces, and those draw the forms through Draw.
		/// </summary>
		public void OnDraw()
		{
			PreDraw();
			Canvas.GetInstance().Paint(this);
			Drawn();
		}

		/// <summary>Before the draw: a new second of the fps count starts when one is over.</summary>
		protected virtual void PreDraw()
		{
			long now = System.Environment.TickCount64;
			if (now - fpsStart_ >= 1000)
			{
				fps_ = fpsDraws_ * 1000f / (now - fpsStart_);
				fpsStart_ = now;
				fpsDraws_ = 0;
			}
		}

		/// <summary>After the draw: the frame is counted.</summary>
		protected virtual void Drawn()
		{
			fpsDraws_++;
		}

		/// <summary>
		/// Draws the forms from the highest one that fills the screen up to the top; forms not yet
		/// initialised are left out. Only the top form registers touch areas on the surface being
		/// drawn, and a form below it only where the surface's CanForceRegistTouch allows it.
		/// </summary>
		public void Draw(Graphics g)
		{
			bririlin.unity.surface.SurfaceBase surface = bririlin.unity.surface.SurfaceManagerBase.CurrentSurface;
			FormBase top = GetTopForm();
			int first = 0;
			if (!drawAll_)
			{
				for (int i = forms_.Count - 1; i >= 0; i--)
				{
					if (forms_[i].formProcMode_ != FormBase.INIT && forms_[i].IsFilledScreen)
					{
						first = i;
						break;
					}
				}
			}
			drawAll_ = false;
			FormBase[] forms = forms_.ToArray();
			for (int i = first; i < forms.Length; i++)
			{
				FormBase form = forms[i];
				if (form.formProcMode_ == FormBase.INIT || form.formProcMode_ == FormBase.KILL)
				{
					continue;
				}
				currentForm_ = form;
				try
				{
					if (surface != null)
					{
						surface.SetTouchRegistEnable(form == top || surface.CanForceRegistTouch());
					}
					form.Draw(g);
				}
				finally
				{
					currentForm_ = null;
				}
			}
		}

#endregion
	}
}
