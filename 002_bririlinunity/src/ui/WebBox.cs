/*
 * Shows a web page through one of three backends chosen by WebBoxFlags. The Gree flag selects a
 * WebViewObject component driven by reflection, the Old flag selects WebBoxPluginOld, and
 * otherwise WebBoxPlugin is used. When Config.UNITY_EDITOR is set, LoadUrl instead launches a
 * dialog process and a background thread that decodes its zero-terminated output into load, error
 * and script events. Those events move LoadingState from Loading to Success or Failure and raise
 * the public delegates. The static WebList tracks instances: editor slots pair a colour key with a
 * WebBox, and Gree adds entries with key 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.type;
using native;
using Rect = bririlin.unity.type.Rect;
using Thread = java.lang.JThread;
using UnityEngine;
using Object = UnityEngine.Object;

namespace bririlin.unity.ui
{
	public class WebBox : IDisposable
	{
		public enum LoadingStates
		{
			None,
			Loading,
			Success,
			Failure
		}

		public delegate void OnWebViewClosed();

		public delegate void OnLoadSuccessDelegate(string url);

		public delegate void OnLoadFailureDelegate(string url);

		public delegate void OnMessageDelegate(string msg);

		/// <summary>
		/// In the editor, Dispose sets a slot's value to null but keeps its key, so a later LoadUrl
		/// can reuse that slot and its colour.
		/// </summary>
		internal static List<KeyValuePair<int, WebBox>> WebList { get; private set; } = new List<KeyValuePair<int, WebBox>>();

		internal Rect DisplayRect { get; private set; }
		internal SurfaceBase DisplaySurface { get; private set; }
		internal string Url { get; private set; }
		private bool Visibility { get; set; }
		internal Process Process { get; private set; }
		/// <summary>
		/// The default is true. It is forced false for the Old and Gree backends, and in the editor
		/// it decides whether the dialog pauses the form manager.
		/// </summary>
		internal bool Fullscreen { get; set; } = true;

		/// <summary>
		/// Define whether the webview fade in only when it finish loading
		/// </summary>
		public bool InvisibleLoading { get; set; }

		public bool ShowProgress { get; set; }

		public LoadingStates LoadingState { get; private set; }

		public OnLoadSuccessDelegate OnLoadSuccess { get; set; }
		public OnLoadFailureDelegate OnLoadFailure { get; set; }
		public OnMessageDelegate OnMessage { get; set; }

		/// <summary>
		/// This name is used both for the GameObject and for the type looked up in the
		/// Assembly-CSharp-firstpass assembly.
		/// </summary>
		private const string GREE_NAME = "WebViewObject";

		private WebBoxBehaviour behaviour_;
		private WebBoxFlags flag_;

		private GameObject greeGameObject_;
		private Component greeWebViewObject_;
		private Thread th_;

		private static bool IsOld(WebBoxFlags flag)
		{
			return WebBoxFlagsExtension.HasFlag(flag, WebBoxFlags.Old);
		}

		private static bool IsGree(WebBoxFlags flag)
		{
			return WebBoxFlagsExtension.HasFlag(flag, WebBoxFlags.Gree);
		}

		/// <summary>
		/// Create an instance of WebBox
		/// </summary>
		public static WebBox Create(OnWebViewClosed callback = null, WebBoxFlags flag = 0)
		{
			// Outside the editor, the non-Gree backends return null when the plugin's Create
			// fails. The constructor below calls Create once more.
			if (!Config.UNITY_EDITOR && !IsGree(flag))
			{
				if (!(IsOld(flag) ? WebBoxPluginOld.Create() : WebBoxPlugin.Create()))
				{
					return null;
				}
			}

			var result = new WebBox(callback, flag);

			if (IsOld(flag) || IsGree(flag))
			{
				result.Fullscreen = false;
			}

			if (!Config.UNITY_EDITOR && IsGree(flag) && result.greeGameObject_ == null)
			{
				var gameObject = new GameObject(GREE_NAME);
				var type = Assembly.Load("Assembly-CSharp-firstpass").GetType(GREE_NAME);
				result.greeGameObject_ = gameObject;
				result.greeWebViewObject_ = gameObject.AddComponent(type);
			}

			return result;
		}

		public WebBox(OnWebViewClosed callback = null, WebBoxFlags flag = 0)
		{
			// The first surface's bounds serve as the default display rectangle until SetViewRect
			// is called.
			var surface = Canvas.GetInstance().GetSurfaceManager().GetSurfaceList().ElementAt(0);
			DisplayRect = new Rect(surface.GetX(), surface.GetY(), surface.GetWidth(), surface.GetHeight());
			DisplaySurface = null;

			if (IsOld(flag) || IsGree(flag))
			{
				Fullscreen = false;
			}
			flag_ = flag;
			
			if (!Config.UNITY_EDITOR)
			{
				if (IsGree(flag))
				{
					var gameObject = new GameObject(GREE_NAME);
					var type = Assembly.Load("Assembly-CSharp-firstpass").GetType(GREE_NAME);
					greeGameObject_ = gameObject;
					greeWebViewObject_ = gameObject.AddComponent(type);
					// A Gree view starts out covering the surface's whole game area.
					SetViewRect(surface, 0, 0, surface.GetGameWidth(), surface.GetGameHeight());
				}
				else
				{
					var gameObject = new GameObject("WebBox");
					behaviour_ = gameObject.AddComponent<WebBoxBehaviour>();
					behaviour_.Callback = callback;
					behaviour_.WebBox = this;

					if (IsOld(flag))
					{
						WebBoxPluginOld.Create();
					}
					else
					{
						WebBoxPlugin.Create();
					}
				}
			}
		}

		public void SetViewRect(SurfaceBase surface, int x, int y, int width, int height)
		{
			SetViewRect(null, surface, x, y, width, height);
		}

		/// <summary>
		/// The Graphics origin is applied first, then the surface's scale ratio as a percentage
		/// plus its offset. For example, ratio 150 and x = 10 give (int)(15 + 0.01) = 15, plus
		/// surface.GetX().
		/// </summary>
		public void SetViewRect(Graphics g, SurfaceBase surface, int x, int y, int width, int height)
		{
			if (g != null)
			{
				x += g.GetOriginX();
				y += g.GetOriginY();
			}

			if (surface != null)
			{
				x = surface.GetX() + (int) (x * surface.GetScaleRatio() / 100.0f + 0.01f);
				y = surface.GetY() + (int) (y * surface.GetScaleRatio() / 100.0f + 0.01f);
				width = (int) (width * surface.GetScaleRatio() / 100.0f + 0.01f);
				height = (int) (height * surface.GetScaleRatio() / 100.0f + 0.01f);
			}

			DisplaySurface = surface;
			DisplayRect = new Rect(x, y, width, height);

			if (!Config.UNITY_EDITOR)
			{
				if (IsGree(flag_))
				{
					UpdateGreeMargin();
				}
				else if (IsOld(flag_))
				{
					WebBoxPluginOld.SetViewRect(x, y, width, height);
				}
				else
				{
					WebBoxPlugin.SetViewRect(x, y, width, height);
				}
			}
		}

		private void UpdateGreeMargin()
		{
			if (greeWebViewObject_ == null)
			{
				return;
			}

			var type = greeWebViewObject_.GetType();
			var rect = DisplayRect;
			// Gree takes margins rather than a rectangle: left, top, and the distances from the
			// right and bottom screen edges. For example, screen width 1080 and rect.Right 1000
			// give a right margin of 80.
			type.GetMethod("SetMargins", BindingFlags.Instance | BindingFlags.Public).Invoke(greeWebViewObject_, new object[] {rect.Left, rect.Top, Screen.width - rect.Right, Screen.height - rect.Bottom});
		}

		public void LoadUrl(string url)
		{
			Url = url;

			// The editor path hides the view when InvisibleLoading or ShowProgress is set, and
			// OnLoaded shows it again. It stops any earlier reader thread and process before
			// starting new ones.
			if (Config.UNITY_EDITOR)
			{
				if (InvisibleLoading || ShowProgress)
				{
					SetVisible(false);
				}
				else
				{
					SetVisible(true);
				}
				LoadingState = LoadingStates.Loading;

				if (th_ != null)
				{
					try
					{
						th_.Interrupt();
					}
					catch
					{
					}

					th_ = null;
				}

                if (Process != null)
                {
                    Process.Kill();
                }

				Process = null;

				// The slot search tries this instance's own slot first, then the first freed slot,
				// and appends only if neither exists.
				var index = -1;

				for (var i = 0; i < WebList.Count; i++)
				{
					if (WebList[i].Value == this)
					{
						index = i;
						break;
					}
				}

				if (index == -1)
				{
					for (var i = 0; i < WebList.Count; i++)
					{
						if (WebList[i].Value == null)
						{
							index = i;
							break;
						}
					}
				}

				if (index == -1)
				{
					// The blue component drops by one per appended entry: the first key is
					// (255,254,253), the next (255,254,252).
					var color = Graphics.GetColorOfRGB(255, 254, 253 - WebList.Count);
					WebList.Add(new KeyValuePair<int, WebBox>(color, this));
					index = WebList.Count - 1;
				}
				else if (WebList[index].Value == null)
				{
					WebList[index] = new KeyValuePair<int, WebBox>(WebList[index].Key, this);
				}

				var col = Graphics.GetColorElements(WebList[index].Key);
				var k = col.R + "," + col.G + "," + col.B;

				if (Fullscreen)
				{
					// In fullscreen the form manager stays paused until the dialog's result
					// callback resumes it and disposes this box.
					FormManagerBase.GetInstance().SetPause(true);
					Dialog.ShowUnityDialog(result =>
					                       {
					                           FormManagerBase.GetInstance().SetPause(false);
					                           Dispose();
					                       }, new object[] {"web", 1, k, Url});
					Process = Dialog.LastProcess;
				}
				else
				{
					Dialog.ShowUnityDialog(new object[] {"web", 0, k, Url});
					Process = Dialog.LastProcess;
				}

				// The reader thread needs Process to be set, so it starts only after the dialog
				// has launched.
				th_ = new Thread(WebEventHandler);
				th_.Start();

				return;
			}

			if (IsGree(flag_))
			{
				var type = greeWebViewObject_.GetType();
				LoadingState = LoadingStates.Loading;
				// The Gree component gets OnJS, OnError and OnLoaded as its callbacks, and the
				// margins are applied after LoadURL.
				type.GetMethod("Init", BindingFlags.Instance | BindingFlags.Public)
				    .Invoke(greeWebViewObject_, new object[] {(Action<string>) OnJS, false, "", (Action<string>) OnError, (Action<string>) OnLoaded, false});
				type.GetMethod("LoadURL", BindingFlags.Instance | BindingFlags.Public).Invoke(greeWebViewObject_, new object[] {Url});
				UpdateGreeMargin();

				if (InvisibleLoading || ShowProgress)
				{
					SetVisible(false);
				}
				else
				{
					SetVisible(true);
				}

				// Each Gree load appends a new entry, and Dispose removes every entry for this
				// instance.
				WebList.Add(new KeyValuePair<int, WebBox>(0, this));
			}
			else
			{
				if (IsOld(flag_))
				{
					WebBoxPluginOld.LoadUrl(url);
				}
				else
				{
					WebBoxPlugin.LoadUrl(url);
				}
				// The plugin backends go straight to Success without raising OnLoadSuccess.
				LoadingState = LoadingStates.Success;
			}
		}

		/// <summary>
		/// Bytes build up until a 0 byte. Then the first character picks the event ('0' error, '1'
		/// loaded, '2' script message) and the rest is its payload. When no byte is available the
		/// loop sleeps 10 ms and checks again. It ends when the process exits. Any exception,
		/// including from Process being set to null or the thread being interrupted, quietly ends
		/// it. The callbacks run on this thread.
		/// </summary>
		private void WebEventHandler()
		{
			var ms = new MemoryStream();

			try
			{
				while (!Process.HasExited)
				{
					var readByte = Process.StandardOutput.BaseStream.ReadByte();

					if (readByte == -1)
					{
						System.Threading.Thread.Sleep(10);

						continue;
					}

					if (readByte == 0)
					{
						var s = System.Text.Encoding.UTF8.GetString(ms.ToArray());
						ms = new MemoryStream();

						if (s.Length > 0)
						{
							if (s[0] == '0')
							{
								OnError(s.Substring(1));
							}

							if (s[0] == '1')
							{
								OnLoaded(s.Substring(1));
							}

							if (s[0] == '2')
							{
								OnJS(s.Substring(1));
							}
						}
					}
					else
					{
						ms.WriteByte((byte)readByte);
					}
				}
			}
			catch
			{
			}
		}

		private void OnLoaded(string s)
		{
			// Only the first load or error after LoadUrl counts, because either one moves the
			// state out of Loading.
			if (LoadingState == LoadingStates.Loading)
			{
				LoadingState = LoadingStates.Success;

				if (OnLoadSuccess != null)
				{
					OnLoadSuccess(s);
				}

				SetVisible(true);
			}
		}

		private void OnError(string s)
		{
			// A failure leaves visibility unchanged, so a view hidden for InvisibleLoading stays
			// hidden.
			if (LoadingState == LoadingStates.Loading)
			{
				LoadingState = LoadingStates.Failure;

				if (OnLoadFailure != null)
				{
					OnLoadFailure(s);
				}
			}
		}

		private void OnJS(string s)
		{
			// Messages take the form "type@payload", and the type is matched case-insensitively.
			// "Jump@x" opens x in the browser. "info@x", or text with no '@', goes to OnMessage
			// whole.
			var p = s.IndexOf('@');

			if (p == -1)
			{
				if (OnMessage != null)
				{
					OnMessage(s);
				}

				return;
			}

			var type = s.Substring(0, p).ToLower();
			var msg = s.Substring(p + 1);

			if (type == "jump")
			{
				Canvas.OpenBrowser(msg);
			}
			else
			{
				if (OnMessage != null)
				{
					OnMessage(s);
				}
			}
		}

		public void Dispose()
		{
			// The editor path returns before the behaviour cleanup, which is fine because
			// behaviour_ is only created outside the editor.
			if (Config.UNITY_EDITOR)
			{
				Visibility = false;
                
                if (Process != null)
                {
                    Process.Kill();
                }

				Process = null;

				for (var i = 0; i < WebList.Count; i++)
				{
					if (WebList[i].Value == this)
					{
						WebList[i] = new KeyValuePair<int, WebBox>(WebList[i].Key, null);
					}
				}

				return;
			}

			if (IsGree(flag_))
			{
				if (greeGameObject_ != null)
				{
					SetVisible(false);
					Object.Destroy(greeWebViewObject_);
					Object.Destroy(greeGameObject_.gameObject);
					greeWebViewObject_ = null;
					greeGameObject_ = null;
				}

				// The loop runs backward so that RemoveAt does not skip the entry that shifts into
				// the removed index.
				for (var i = WebList.Count - 1; i >= 0; i--)
				{
					if (WebList[i].Value == this)
					{
						WebList.RemoveAt(i);
					}
				}
			}
			else
			{
				if (IsOld(flag_))
				{
					WebBoxPluginOld.Dispose();
				}
				else
				{
					WebBoxPlugin.Dispose();
				}
			}

			// Only the plugin backends create behaviour_.
			if (behaviour_ != null)
			{
				Object.Destroy(behaviour_.gameObject);
				behaviour_ = null;
			}
		}

		public bool Visible()
		{
			if (Config.UNITY_EDITOR)
			{
				return Visibility;
			}

			if (IsGree(flag_))
			{
				return greeWebViewObject_ == null
					? false
					: (bool) greeWebViewObject_.GetType().GetMethod("GetVisibility", BindingFlags.Instance | BindingFlags.Public).Invoke(greeWebViewObject_, new object[] { });
			}

			return IsOld(flag_) ? WebBoxPluginOld.Visible() : WebBoxPlugin.Visible();
		}

		public void SetVisible(bool visible)
		{
			if (!Config.UNITY_EDITOR)
			{
				if (IsGree(flag_))
				{
					if (greeWebViewObject_ != null)
					{
						greeWebViewObject_.GetType().GetMethod("SetVisibility", BindingFlags.Instance | BindingFlags.Public).Invoke(greeWebViewObject_, new object[] {visible});
					}
				}
				else
				{
					if (IsOld(flag_))
					{
						WebBoxPluginOld.SetVisible(visible);
					}
					else
					{
						WebBoxPlugin.SetVisible(visible);
					}
				}
			}

			// The flag is set in every mode, but only Visible() in the editor reads it.
			Visibility = visible;
		}

		public void SetJavaScriptEnabled(bool enabled)
		{
			if (Config.UNITY_EDITOR)
			{
				return;
			}

			// Has no effect in the editor or for the Gree backend.
			if (!IsGree(flag_))
			{
				if (IsOld(flag_))
				{
					WebBoxPluginOld.SetJavaScriptEnabled(enabled);
				}
				else
				{
					WebBoxPlugin.SetJavaScriptEnabled(enabled);
				}
			}
		}

		public static void OpenAuthWebView(string url, WebBoxFlags flag = 0)
		{
			if (Config.UNITY_EDITOR)
			{
				return;
			}

			if (!IsGree(flag))
			{
				if (IsOld(flag))
				{
					WebBoxPluginOld.OpenAuthWebView(url);
				}
				else
				{
					WebBoxPlugin.OpenAuthWebView(url);
				}
			}
		}

		private class WebBoxBehaviour : MonoBehaviour
		{
			public OnWebViewClosed Callback;
			public WebBox WebBox;

			/// <summary>
			/// Runs the close callback passed to the constructor, destroys its own GameObject, then
			/// disposes the owning WebBox, which releases the plugin.
			/// </summary>
			private void OnWebViewClose(string message)
			{
				if (Callback != null)
				{
					Callback();
				}

				Destroy(gameObject);
				WebBox.Dispose();
			}
		}
	}
}
