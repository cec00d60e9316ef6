// Stand-in for the Unity engine: the player loop. The host calls Engine.Frame() once a frame;
// it sends the components the messages Unity sends (Awake, OnEnable, Start, Update, LateUpdate,
// OnGUI, OnApplicationPause, OnApplicationQuit, OnDisable, OnDestroy), found by name as Unity
// finds them, steps coroutines and takes out destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly List<GameObject> objects_ = new List<GameObject>();
		private static readonly List<Object> destroyQueue_ = new List<Object>();
		private static readonly List<Coroutine> coroutines_ = new List<Coroutine>();
		private static readonly Dictionary<string, MethodInfo> messages_ = new Dictionary<string, MethodInfo>();

		/// <summary>
		/// True once Application.Quit was called; the host stops then.
		/// </summary>
		public static bool QuitRequested { get; internal set; }

		internal static void Register(GameObject go)
		{
			objects_.Add(go);
		}

		internal static List<GameObject> LiveObjects()
		{
			List<GameObject> live = new List<GameObject>();
			foreach (GameObject go in objects_)
			{
				if (!go.destroyed_)
				{
					live.Add(go);
				}
			}
			return live;
		}

		internal static void QueueDestroy(Object obj)
		{
			destroyQueue_.Add(obj);
		}

		/// <summary>
		/// Runs one frame: Start for new components, Update, coroutines, LateUpdate, OnGUI,
		/// end-of-frame coroutines, then destroys what was destroyed and advances time and input.
		/// </summary>
		public static void Frame()
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.started_ && Alive(mb))
				{
					mb.started_ = true;
					Send(mb, "Start");
				}
			}
			SendAll("Update");
			StepCoroutines(false);
			SendAll("LateUpdate");
			SendAll("OnGUI");
			StepCoroutines(true);
			FlushDestroyed();
			Time.Advance();
			Input.EndFrame();
		}

		/// <summary>
		/// Sends OnApplicationPause to every component, as when the app goes to or comes back
		/// from the background.
		/// </summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				Send(mb, "OnApplicationPause", paused);
			}
		}

		/// <summary>
		/// Ends the player: OnApplicationQuit to every component, PlayerPrefs saved, every object
		/// destroyed.
		/// </summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				Send(mb, "OnApplicationQuit");
			}
			PlayerPrefs.Save();
			foreach (GameObject go in LiveObjects())
			{
				Object.Destroy(go);
			}
			FlushDestroyed();
		}

		internal static void Awake(MonoBehaviour mb)
		{
			Send(mb, "Awake");
			if (mb.enabled && !mb.destroyed_)
			{
				Send(mb, "OnEnable");
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine(owner, routine);
			coroutines_.Add(co);
			// Unity runs a new coroutine at once up to its first yield.
			co.Step();
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines_)
			{
				if (co.owner_ == owner)
				{
					co.Stop();
				}
			}
		}

		private static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines_.ToArray())
			{
				if (!Alive(co.owner_))
				{
					co.Stop();
				}
				else if (co.WaitsForEndOfFrame == endOfFrame && co.Ready())
				{
					co.Step();
				}
			}
			coroutines_.RemoveAll(co => co.Done);
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in LiveObjects())
			{
				foreach (Component c in go.components_)
				{
					if (c is MonoBehaviour mb && !mb.destroyed_)
					{
						list.Add(mb);
					}
				}
			}
			return list;
		}

		private static bool Alive(MonoBehaviour mb)
		{
			return !mb.destroyed_ && !mb.gameObject.destroyed_;
		}

		private static void SendAll(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started_ && mb.enabled && Alive(mb))
				{
					Send(mb, message);
				}
			}
		}

		private static void FlushDestroyed()
		{
			while (destroyQueue_.Count > 0)
			{
				Object[] queue = destroyQueue_.ToArray();
				destroyQueue_.Clear();
				foreach (Object obj in queue)
				{
					if (obj is GameObject go)
					{
						foreach (Component c in go.components_.ToArray())
						{
							c.destroyed_ = true;
							TakeOut(c);
						}
						for (int i = 0; i < go.transform.childCount; i++)
						{
							Object.Destroy(go.transform.GetChild(i).gameObject);
						}
						objects_.Remove(go);
						go.gone_ = true;
					}
					else if (obj is Component c)
					{
						TakeOut(c);
					}
				}
			}
		}

		private static void TakeOut(Component c)
		{
			c.gone_ = true;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb);
				if (mb.enabled)
				{
					Send(mb, "OnDisable");
				}
				Send(mb, "OnDestroy");
			}
			c.gameObject.components_.Remove(c);
		}

		/// <summary>
		/// Calls the message method of that name if the component's class declares one (any
		/// access, in the class or a base class); an exception is logged, as Unity does.
		/// </summary>
		private static void Send(MonoBehaviour mb, string message, params object[] args)
		{
			MethodInfo method = Lookup(mb.GetType(), message, args.Length);
			if (method == null)
			{
				return;
			}
			try
			{
				object result = method.Invoke(mb, args);
				if (result is IEnumerator routine)
				{
					// A Start written as a coroutine runs as one.
					StartCoroutine(mb, routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		private static MethodInfo Lookup(Type type, string message, int argc)
		{
			string key = type.AssemblyQualifiedName + ":" + message;
			if (messages_.TryGetValue(key, out MethodInfo cached))
			{
				return cached;
			}
			MethodInfo found = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == message && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			messages_[key] = found;
			return found;
		}
	}
}
