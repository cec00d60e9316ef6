using System.Collections.Generic;

using bririlin.unity.surface;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Reads the engine's input once a frame: the first finger (or mouse button 0) as motion
	/// events in screen points from the top-left corner, and the device keys as Keys bits; none
	/// while an open dialog takes them (Dialog.HasInput).
	/// </summary>
	public static class Input
	{
		// Device keys and the Keys bits they give.
		private static readonly UnityEngine.KeyCode[] KEY_CODES = {
			UnityEngine.KeyCode.UpArrow, UnityEngine.KeyCode.DownArrow,
			UnityEngine.KeyCode.LeftArrow, UnityEngine.KeyCode.RightArrow,
			UnityEngine.KeyCode.Return, UnityEngine.KeyCode.Space,
			UnityEngine.KeyCode.F1, UnityEngine.KeyCode.F2,
			UnityEngine.KeyCode.Menu,
			UnityEngine.KeyCode.Escape,
			UnityEngine.KeyCode.N,
			UnityEngine.KeyCode.Hash,
		};
		private static readonly int[] KEY_BITS = {
			(int)Keys.Up, (int)Keys.Down,
			(int)Keys.Left, (int)Keys.Right,
			(int)Keys.Select, (int)Keys.Select,
			(int)Keys.Soft1, (int)Keys.Soft2,
			// the device's menu key is the right soft key (CanvasImpl.RKEY), where the menu is
			(int)Keys.Soft2,
			(int)Keys.Back,
			bririlin.unity.util.IKeyboardCode.KEY_N,
			(int)Keys.Pound,
		};

		private static float lastX_;
		private static float lastY_;
		private static float lastTime_;

		/// <summary>
		/// The motion events of this frame in order: a down and an up in the same frame give
		/// both, a held finger gives a move.
		/// </summary>
		public static List<MotionEvent> GetMotionEvents()
		{
			List<MotionEvent> events = new List<MotionEvent>();
			if (Dialog.HasInput())
			{
				return events;
			}
			bool touch = UnityEngine.Input.touchCount > 0;
			float x;
			float y;
			if (touch)
			{
				UnityEngine.Touch t = UnityEngine.Input.GetTouch(0);
				x = t.position.x;
				y = UnityEngine.Screen.height - t.position.y;
			}
			else
			{
				x = UnityEngine.Input.mousePosition.x;
				y = UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y;
			}
			bool down = UnityEngine.Input.GetMouseButtonDown(0);
			bool up = UnityEngine.Input.GetMouseButtonUp(0);
			bool held = UnityEngine.Input.GetMouseButton(0);
			if (down)
			{
				events.Add(MakeEvent(MotionEvent.ACTION_DOWN, x, y, !touch));
			}
			if (up)
			{
				events.Add(MakeEvent(MotionEvent.ACTION_UP, x, y, !touch));
			}
			else if (held && !down)
			{
				events.Add(MakeEvent(MotionEvent.ACTION_MOVE, x, y, !touch));
			}
			return events;
		}

		private static MotionEvent MakeEvent(int action, float x, float y, bool mouse)
		{
			float now = UnityEngine.Time.time;
			// The delta since the last event, with the time in milliseconds; a down starts anew.
			float[] delta = new float[3];
			if (action != MotionEvent.ACTION_DOWN)
			{
				delta[0] = x - lastX_;
				delta[1] = y - lastY_;
				delta[2] = (now - lastTime_) * 1000f;
			}
			lastX_ = x;
			lastY_ = y;
			lastTime_ = now;
			return new MotionEvent(action, new int[] { 0 }, new float[] { x, y }, delta, mouse);
		}

		/// <summary>The Keys bits of the device keys held now.</summary>
		public static int GetKeyState()
		{
			int state = 0;
			if (Dialog.HasInput())
			{
				return state;
			}
			for (int i = 0; i < KEY_CODES.Length; i++)
			{
				if (UnityEngine.Input.GetKey(KEY_CODES[i]))
				{
					state |= KEY_BITS[i];
				}
			}
			return state;
		}

		/// <summary>The Keys bits of the device keys that went down this frame.</summary>
		public static int GetKeyDownState()
		{
			int state = 0;
			if (Dialog.HasInput())
			{
				return state;
			}
			for (int i = 0; i < KEY_CODES.Length; i++)
			{
				if (UnityEngine.Input.GetKeyDown(KEY_CODES[i]))
				{
					state |= KEY_BITS[i];
				}
			}
			return state;
		}

		/// <summary>Whether the device's back key went down this frame.</summary>
		public static bool IsBackKeyDown()
		{
			return !Dialog.HasInput() && UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape);
		}
	}
}
