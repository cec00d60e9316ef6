// Stand-in for the Unity engine: Input. The host feeds one finger and the keys through
// SetTouch and SetKey; the touch also moves mouse button 0, as Unity does on a touch screen.
// Screen positions count from the bottom-left corner, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Hash = 35,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325,
	}

	public static class Input
	{
		private static readonly List<Touch> touches_ = new List<Touch>();
		private static readonly HashSet<KeyCode> held_ = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> down_ = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> up_ = new HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;

		public static Vector3 mousePosition { get; private set; }

		public static int touchCount { get { return touches_.Count; } }

		public static Touch[] touches { get { return touches_.ToArray(); } }

		public static Touch GetTouch(int index)
		{
			return touches_[index];
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static bool GetKey(KeyCode key)
		{
			return held_.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down_.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up_.Contains(key);
		}

		public static bool anyKey { get { return held_.Count > 0; } }

		public static bool anyKeyDown { get { return down_.Count > 0; } }

		/// <summary>
		/// Host: finger 0 goes down (Began), moves (Moved) or lifts (Ended) at screen point x,y.
		/// </summary>
		public static void SetTouch(TouchPhase phase, float x, float y)
		{
			Vector2 pos = new Vector2(x, y);
			Touch touch = new Touch();
			touch.fingerId = 0;
			touch.position = pos;
			touch.phase = phase;
			touch.tapCount = 1;
			if (touches_.Count > 0)
			{
				touch.deltaPosition = new Vector2(x - touches_[0].position.x, y - touches_[0].position.y);
			}
			touches_.Clear();
			touches_.Add(touch);
			if (simulateMouseWithTouches)
			{
				mousePosition = new Vector3(x, y, 0f);
				if (phase == TouchPhase.Began)
				{
					SetKey(KeyCode.Mouse0, true);
				}
				else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
				{
					SetKey(KeyCode.Mouse0, false);
				}
			}
		}

		/// <summary>
		/// Host: a key goes down or up.
		/// </summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed)
			{
				if (held_.Add(key))
				{
					down_.Add(key);
				}
			}
			else if (held_.Remove(key))
			{
				up_.Add(key);
			}
		}

		/// <summary>
		/// At the end of a frame: began and moved touches rest, ended ones go, down/up flags clear.
		/// </summary>
		internal static void EndFrame()
		{
			down_.Clear();
			up_.Clear();
			for (int i = touches_.Count - 1; i >= 0; i--)
			{
				Touch t = touches_[i];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					touches_.RemoveAt(i);
				}
				else
				{
					t.phase = TouchPhase.Stationary;
					t.deltaPosition = new Vector2(0f, 0f);
					touches_[i] = t;
				}
			}
		}
	}
}
