using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.util;

namespace bririlin.unity.ui
{
	/// <summary>
	/// The application component. The game logic (OnCreate, OnUpdate, OnDraw) runs on its own
	/// application thread, one application frame per engine frame: the engine's Update hands the
	/// turn to that thread and waits until it hands it back. The thread hands it back when its
	/// frame is done, or early when it waits (a modal Dialog, RunOnUiThread, Sleep); the engine's
	/// frames then go on, and the thread takes up where it stopped once what it waits for is there.
	/// Only one of the two threads runs game code at a time.
	/// </summary>
	public abstract class IApplication : UnityEngine.MonoBehaviour
	{
		/// <summary>A method run on the UI thread that returns a value.</summary>
		public delegate object UIMethod();

		// What the application thread waits for while the UI thread holds the turn.
		private const int WAIT_NONE = 0;
		private const int WAIT_FRAME = 1;
		private const int WAIT_SLEEP = 2;
		private const int WAIT_DIALOG = 3;
		private const int WAIT_UI = 4;

		/// <summary>How long the UI thread waits for one application frame before it goes on.</summary>
		private const int FRAME_TIMEOUT = 30000;

		private static IApplication currentApp_;
		private static string retOfSrvProc_ = "";

		/// <summary>Receives the common control events of the application.</summary>
		public CommonControl commonControl_ = new CommonControl();

		/// <summary>Whether touch points are moved up by the finger offset (touch screens only).</summary>
		public bool TouchOffset { get; set; }

		private int[] viewport_;
		private bool side_;
		private int totalFrames_;
		private bool created_;
		private bool terminated_;

		private Thread uiThread_;
		private Thread appThread_;
		private readonly object sync_ = new object();
		private bool appTurn_;
		private int appWait_ = WAIT_NONE;
		private int uiFrame_;
		private int sleepFrame_;
		private Dialog waitDialog_;
		private UiTask waitTask_;
		private readonly Queue<UiTask> uiTasks_ = new Queue<UiTask>();
		private readonly List<ThreadStart> updateTasks_ = new List<ThreadStart>();

		/// <summary>A method queued for the UI thread, with its result.</summary>
		private class UiTask
		{
			public UIMethod method_;
			public object result_;
			public Exception error_;
			public bool done_;
		}

		/// <summary>
		/// Makes app the current application; the thread that builds it is the UI thread.
		/// </summary>
		public void Init(IApplication app)
		{
			currentApp_ = app;
			uiThread_ = Thread.CurrentThread;
		}

		public static IApplication GetCurrentApp()
		{
			return currentApp_;
		}

		/// <summary>The form manager that runs the application's forms.</summary>
		public abstract FormManagerBase GetFormManager();

#region Lifecycle

		protected virtual void OnCreate()
		{
			// The viewport defaults to the screen until the application sets its own.
			if (viewport_ == null)
			{
				viewport_ = new int[] { GetWidth(), GetHeight() };
			}
		}

		protected abstract void OnUpdate();

		protected abstract void OnDraw();

		protected abstract void OnResume();

		protected abstract void OnSuspend();

		/// <summary>
		/// Engine message when the component goes: the application thread stops.
		/// </summary>
		protected virtual void OnDestroy()
		{
			StopAppThread();
		}

		private void Awake()
		{
			uiThread_ = Thread.CurrentThread;
			if (currentApp_ == null)
			{
				currentApp_ = this;
			}
		}

		private void Start()
		{
			lock (sync_)
			{
				if (appThread_ != null)
				{
					return;
				}
				appThread_ = new Thread(AppLoop);
				appThread_.Name = "IApplication";
				appThread_.IsBackground = true;
				appThread_.Start();
				// The thread is ready once it waits for its first frame.
				while (appWait_ == WAIT_NONE)
				{
					Monitor.Wait(sync_);
				}
			}
		}

		/// <summary>
		/// One engine frame: the queued UI work runs, open dialogs take their taps, then the
		/// application thread gets the turn for its frame.
		/// </summary>
		private void Update()
		{
			Dialog.ProcessInput();
			// an open text-entry panel takes its answer once the plug-in has it
			if (bririlin.unity.panel.FepPanel.Current != null)
			{
				bririlin.unity.panel.FepPanel.Current.Update();
			}
			lock (sync_)
			{
				uiFrame_++;
				RunUpdateTasks();
				bool gave = false;
				while (!terminated_)
				{
					RunUiTasks();
					if (!appTurn_)
					{
						bool give = false;
						switch (appWait_)
						{
						case WAIT_FRAME:
							give = !gave;
							break;
						case WAIT_SLEEP:
							give = sleepFrame_ != uiFrame_;
							break;
						case WAIT_UI:
							give = waitTask_ == null || waitTask_.done_;
							break;
						case WAIT_DIALOG:
							give = waitDialog_ == null || waitDialog_.IsAnswered();
							break;
						}
						if (!give)
						{
							break;
						}
						gave = true;
						appTurn_ = true;
						Monitor.PulseAll(sync_);
					}
					// Waits for the turn to come back, serving RunOnUiThread calls of other
					// threads meanwhile. A frame that takes too long is left running.
					while (appTurn_)
					{
						if (!Monitor.Wait(sync_, FRAME_TIMEOUT))
						{
							Log.Info("[IApplication] application frame " + totalFrames_ + " still runs");
							return;
						}
						RunUiTasks();
					}
				}
			}
		}

		/// <summary>Open dialogs are drawn over the frame.</summary>
		private void LateUpdate()
		{
			Canvas.GetInstance().DrawDialogs();
		}

		private void OnApplicationPause(bool paused)
		{
			// Runs while the application thread does not: the UI thread holds the turn here.
			if (paused)
			{
				SendAppEvent(AppEventType.OnPause);
				OnSuspend();
			}
			else
			{
				OnResume();
				FormManagerBase manager = GetFormManager();
				if (manager != null)
				{
					manager.Resume();
				}
				SendAppEvent(AppEventType.Resume);
			}
		}

		private void OnApplicationQuit()
		{
			SendAppEvent(AppEventType.OnStop);
			StopAppThread();
		}

		private void SendAppEvent(AppEventType type)
		{
			FormManagerBase manager = GetFormManager();
			if (manager != null)
			{
				manager.ProcessEvent(new AppEvent(type));
			}
		}

		private void StopAppThread()
		{
			lock (sync_)
			{
				terminated_ = true;
				Monitor.PulseAll(sync_);
			}
		}

		/// <summary>
		/// The application thread: one application frame each time it gets the turn.
		/// </summary>
		private void AppLoop()
		{
			while (true)
			{
				lock (sync_)
				{
					if (!YieldTurn(WAIT_FRAME))
					{
						return;
					}
				}
				try
				{
					if (!created_)
					{
						created_ = true;
						OnCreate();
					}
					totalFrames_++;
					// an answered text-entry panel hands its text over before the frame
					if (bririlin.unity.panel.FepPanel.Current != null)
					{
						bririlin.unity.panel.FepPanel.Current.Update();
					}
					OnUpdate();
					OnDraw();
				}
				catch (Exception e)
				{
					Log.Info(e);
				}
			}
		}

		/// <summary>
		/// Hands the turn to the UI thread and waits until it comes back. Called with sync_ held
		/// on the application thread. False once the application ends.
		/// </summary>
		private bool YieldTurn(int wait)
		{
			appWait_ = wait;
			appTurn_ = false;
			Monitor.PulseAll(sync_);
			while (!appTurn_ && !terminated_)
			{
				Monitor.Wait(sync_);
			}
			appWait_ = WAIT_NONE;
			return !terminated_;
		}

		private bool IsAppThread()
		{
			return Thread.CurrentThread == appThread_;
		}

#endregion

#region Threads

		/// <summary>Whether the caller runs on the UI (engine) thread.</summary>
		public bool CheckUiThread()
		{
			return Thread.CurrentThread == uiThread_;
		}

		/// <summary>
		/// Runs method on the UI thread; with wait the caller waits until it has run.
		/// </summary>
		public void RunOnUiThread(ThreadStart method, bool wait)
		{
			RunOnUiThread(new UIMethod(() => { method(); return null; }), wait);
		}

		/// <summary>
		/// Runs method on the UI thread; with wait the caller waits and gets its result (an
		/// exception it throws is thrown again to the caller), without wait the result is null.
		/// </summary>
		public object RunOnUiThread(UIMethod method, bool wait)
		{
			if (CheckUiThread())
			{
				return method();
			}
			UiTask task = new UiTask();
			task.method_ = method;
			lock (sync_)
			{
				uiTasks_.Enqueue(task);
				Monitor.PulseAll(sync_);
				if (!wait)
				{
					return null;
				}
				if (IsAppThread())
				{
					waitTask_ = task;
					YieldTurn(WAIT_UI);
					waitTask_ = null;
				}
				else
				{
					while (!task.done_ && !terminated_)
					{
						Monitor.Wait(sync_);
					}
				}
			}
			if (task.error_ != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(task.error_).Throw();
			}
			return task.result_;
		}

		/// <summary>
		/// Runs method on the UI thread at the start of the next engine frame.
		/// </summary>
		public void RunOnUpdate(ThreadStart method)
		{
			lock (sync_)
			{
				updateTasks_.Add(method);
			}
		}

		private void RunUiTasks()
		{
			while (uiTasks_.Count > 0)
			{
				UiTask task = uiTasks_.Dequeue();
				try
				{
					task.result_ = task.method_();
				}
				catch (Exception e)
				{
					task.error_ = e;
				}
				task.done_ = true;
				Monitor.PulseAll(sync_);
			}
		}

		private void RunUpdateTasks()
		{
			ThreadStart[] tasks = updateTasks_.ToArray();
			updateTasks_.Clear();
			foreach (ThreadStart task in tasks)
			{
				try
				{
					task();
				}
				catch (Exception e)
				{
					Log.Info(e);
				}
			}
		}

		/// <summary>
		/// Waits until the dialog is answered. On the application thread the engine's frames go
		/// on meanwhile; on another thread the caller just waits.
		/// </summary>
		internal void WaitDialog(Dialog dialog)
		{
			// The UI thread takes the taps itself, so it cannot wait for one.
			if (CheckUiThread())
			{
				throw new InvalidOperationException("Dialog.Show cannot wait on the UI thread");
			}
			lock (sync_)
			{
				if (IsAppThread())
				{
					waitDialog_ = dialog;
					while (!dialog.IsAnswered() && !terminated_)
					{
						YieldTurn(WAIT_DIALOG);
					}
					waitDialog_ = null;
					return;
				}
				while (!dialog.IsAnswered() && !terminated_)
				{
					Monitor.Wait(sync_, 100);
				}
			}
		}

		/// <summary>
		/// Waits about ms milliseconds. On the application thread it waits for the next engine
		/// frame, so the frames go on while it waits.
		/// </summary>
		public static void Sleep(int ms)
		{
			IApplication app = currentApp_;
			if (app != null && app.IsAppThread())
			{
				lock (app.sync_)
				{
					app.sleepFrame_ = app.uiFrame_;
					app.YieldTurn(WAIT_SLEEP);
				}
				return;
			}
			Thread.Sleep(ms);
		}

		/// <summary>
		/// Starts the coroutine on the UI thread, where the engine runs coroutines.
		/// </summary>
		public new UnityEngine.Coroutine StartCoroutine(IEnumerator routine)
		{
			return (UnityEngine.Coroutine)RunOnUiThread(new UIMethod(() => base.StartCoroutine(routine)), true);
		}

		/// <summary>
		/// Ends the application: the engine is asked to quit once this frame is over.
		/// </summary>
		public void Terminate()
		{
			RunOnUiThread(new ThreadStart(UnityEngine.Application.Quit), false);
		}

#endregion

#region Server

		/// <summary>
		/// Coroutine that calls the server script url with args as keyword1, keyword2, ...;
		/// the reply's text is then returned by GetRetOfSrvProc, "" when the call failed.
		/// </summary>
		public IEnumerator DoProcOnSrv(string url, string[] args)
		{
			string query = "";
			for (int i = 0; i < args.Length; i++)
			{
				query += (i == 0 ? "?" : "&") + "keyword" + (i + 1) + "=" + Uri.EscapeDataString(args[i] ?? "");
			}
			System.Threading.Tasks.Task<string> request;
			using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
			{
				request = client.GetStringAsync(url + query);
				while (!request.IsCompleted)
				{
					yield return null;
				}
			}
			retOfSrvProc_ = request.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ? request.Result.Trim() : "";
		}

		/// <summary>The reply of the last DoProcOnSrv.</summary>
		public static string GetRetOfSrvProc()
		{
			return retOfSrvProc_;
		}

#endregion

#region Screen

		/// <summary>Sets the game's logical screen size.</summary>
		public void SetViewport(int width, int height)
		{
			viewport_ = new int[] { width, height };
		}

		public int[] GetViewport()
		{
			if (viewport_ == null)
			{
				return new int[] { GetWidth(), GetHeight() };
			}
			return viewport_;
		}

		/// <summary>Screen width in pixels.</summary>
		public int GetWidth()
		{
			return UnityEngine.Screen.width;
		}

		/// <summary>Screen height in pixels.</summary>
		public int GetHeight()
		{
			return UnityEngine.Screen.height;
		}

		/// <summary>Whether the device is held sideways, so width and height swap.</summary>
		public bool IsSide()
		{
			return side_;
		}

		/// <summary>1 for portrait, 2 for landscape, as Android counts them.</summary>
		public int GetOrientation()
		{
			return GetWidth() > GetHeight() ? 2 : 1;
		}

		/// <summary>
		/// Screen pixels per viewport unit, in percent: the viewport fits the screen whole, or with
		/// fitWidth fills its width. A 480 wide screen on a 240 wide viewport gives 200.
		/// </summary>
		public float GetScaleRatio(bool fitWidth = false)
		{
			int[] viewport = GetViewport();
			float ratioW = GetWidth() * 100f / viewport[0];
			float ratioH = GetHeight() * 100f / viewport[1];
			if (fitWidth)
			{
				return ratioW;
			}
			return ratioW < ratioH ? ratioW : ratioH;
		}

		/// <summary>The screen's size against the viewport, in percent, for sizes given in dots.</summary>
		public float GetResolutionScaleRatio()
		{
			return GetScaleRatio(false);
		}

		/// <summary>Whether the debug paint mode (shift-drag rectangles in the editor) is on.</summary>
		public static bool IsPaintModeEnable()
		{
			return Config.UNITY_EDITOR && Config.DEBUG;
		}

#endregion

		/// <summary>Frames the application has run.</summary>
		public int GetTotalFrames()
		{
			return totalFrames_;
		}

		/// <summary>The folder where the application keeps its files.</summary>
		public string GetDataPath()
		{
			return UnityEngine.Application.persistentDataPath;
		}

		/// <summary>
		/// The package name: on Android the folder name in the data path ("/data/data/NAME/files"),
		/// elsewhere the name of the running assembly.
		/// </summary>
		public string GetPackageName()
		{
			string path = GetDataPath().Replace('\\', '/');
			int s = path.LastIndexOf("data/");
			int e = path.LastIndexOf("/files");
			if (s >= 0 && e > s + 5)
			{
				return path.Substring(s + 5, e - s - 5);
			}
			return ApplicationManager.currentAssemblyName;
		}
	}
}
