using UnityEngine;
using System;

namespace bririlin.unity.surface {
	/// <summary>
	/// The struct default, with Value 0 and Active false, matches Empty.
	/// </summary>
	public struct TouchValue {
		/// <summary>
		/// The value of the TouchValue.
		/// </summary>
		public int Value;
		/// <summary>
		/// The active value of the TouchValue.
		/// </summary>
		public bool Active;
		/// <summary>
		/// Convert a TouchValue to a boolean.
		/// </summary>
		/// <returns>True, if the value is active; otherwise False</returns>
		/// <param name="b">A TouchValue to convert.</param>
		public static bool operator true(TouchValue b)
		{
			// Defining both true and false lets a TouchValue be tested directly in if, &&, and ||,
			// based on Active only.
			return b.Active;
		}
		/// <summary>
		/// Convert a TouchValue to a boolean.
		/// </summary>
		/// <returns>True, if the value is active; otherwise False</returns>
		/// <param name="b">A TouchValue to convert.</param>
		public static bool operator false(TouchValue b)
		{
			return !b.Active;
		}
		/// <summary>
		/// A empty <see cref="TouchValue"/> with Value = 0, and Active = false.
		/// This is the default value of <see cref="TouchValue"/>.
		/// </summary>
		public static TouchValue Empty = new TouchValue(false);

		/// <summary>
		/// Creates a new <see cref="TouchValue"/> instance.
		/// Sets Value to the specified value and sets Active to True.
		/// </summary>
		/// <param name="value">Sets <see cref="Value"/> to this value.</param>
		public TouchValue(int value)
		{
			Value = value;
			Active = true;
		}
		/// <summary>
		/// Creates a new <see cref="TouchValue"/> instance.
		/// Sets Value to zero and sets Active to the specified value.
		/// </summary>
		/// <param name="value">Sets <see cref="Active"/> to this value.</param>
		public TouchValue(bool value)
		{
			Value = 0;
			Active = value;
		}

		/// <summary>
		/// Convert a <see cref="TouchValue"/> to a integer.
		/// </summary>
		/// <returns>value.Value</returns>
		/// <param name="value">A <see cref="TouchValue"/> to convert.</param>
		public static implicit operator int (TouchValue value)
		{
			// Converting to int drops Active, so an inactive value reads as its Value, normally 0.
			return value.Value;
		}

		/// <summary>
		/// Convert a integer to a <see cref="TouchValue"/>.
		/// </summary>
		/// <returns>new TouchValue(value)</returns>
		/// <param name="value">A <see cref="TouchValue"/> to convert.</param>
		public static implicit operator TouchValue(int value)
		{
			// Any int converts to an active value, so 0 becomes active here. Empty, by contrast,
			// has 0 and is inactive.
			return new TouchValue(value);
		}

		/// <summary>
		/// Convert a boolean to a <see cref="TouchValue"/>.
		/// </summary>
		/// <returns>new TouchValue(value)</returns>
		/// <param name="value">A <see cref="TouchValue"/> to convert.</param>
		public static implicit operator TouchValue(bool value)
		{
			// Converting false gives the same fields as Empty. Converting true gives an active
			// value with Value 0.
			return new TouchValue(value);
		}

		public override string ToString()
		{
			// Only Value is printed. Active and inactive zero look the same.
			return "" + Value;
		}
	}

	/// <summary>
	/// This holds one input event: an action code plus per-pointer ids, positions and optional
	/// deltas, all indexed by pointer index.
	/// </summary>
	public class MotionEvent {
		/**
	     * A pressed gesture has started, the motion contains the initial
	     * starting location.
	     */
	    public const int ACTION_DOWN              = 0;

	    /**
	     * A pressed gesture has finished, the motion contains the final
	     * release location.
	     */
	    public const int ACTION_UP                = 1;

	    /**
	     * A change has happened during a press gesture
	     * (between ACTION_DOWN and ACTION_UP).
	     */
	    public const int ACTION_MOVE              = 2;

	    /**
	     * The current gesture has been aborted.
	     */
	    public const int ACTION_CANCEL            = 3;

	    /**
	     * A movement has happened outside of the normal bounds of the UI element.
	     */
	    public const int ACTION_OUTSIDE           = 4;

	    /**
	     * A non-primary pointer has gone down.
	     */
	    public const int ACTION_POINTER_DOWN      = 5;

	    /**
	     * A non-primary pointer has gone up.
	     */
	    public const int ACTION_POINTER_UP        = 6;

	    public const int ACTION_POINTER_1_DOWN    = ACTION_POINTER_DOWN;

	    public const int ACTION_POINTER_2_DOWN    = 0x00000105;

	    public const int ACTION_POINTER_3_DOWN    = 0x00000205;

	    public const int ACTION_POINTER_1_UP      = ACTION_POINTER_UP;

	    public const int ACTION_POINTER_2_UP      = 0x00000106;

	    public const int ACTION_POINTER_3_UP      = 0x00000206;

	    protected int action;
	    protected int[] pointerIds;
	    protected float[] pointerPos;
	    protected float[] pointerDelta;
	    protected bool isMousePointer;

		public MotionEvent(int action, int[] pointerIds, float[] pointerPos, float[] pointerDelta, bool isMousePointer = false)
		{
			// The arrays are stored as given, so later changes by the caller show through this
			// event.
			this.action = action;
			this.pointerIds = pointerIds;
			this.pointerPos = pointerPos;
			this.pointerDelta = pointerDelta;
			this.isMousePointer = isMousePointer;
		}

		public int GetAction()
		{
			return action;
		}

		public float GetX()
		{
			// This is the same as GetX(0), the first pointer's x.
			return pointerPos[0];
		}

		public float GetY()
		{
			return pointerPos[1];
		}

		public float GetDeltaX()
		{
			// With no delta array, every delta getter returns 0 instead of throwing. Position
			// getters have no such guard, so pointerPos must be non-null.
			if (pointerDelta == null) {
				return 0.0f;
			}
			return pointerDelta[0];
		}

		public float GetDeltaY()
		{
			if (pointerDelta == null) {
				return 0.0f;
			}
			return pointerDelta[1];
		}

		public float GetDeltaTime()
		{
			if (pointerDelta == null) {
				return 0.0f;
			}
			return pointerDelta[2];
		}

		public float GetX(int index)
		{
			// Positions are packed two floats per pointer, x then y. For example, pointer 2 reads
			// indices 4 and 5.
			return pointerPos[index * 2];
		}

		public float GetY(int index)
		{
			return pointerPos[(index * 2) + 1];
		}

		public float GetDeltaX(int index)
		{
			if (pointerDelta == null) {
				return 0.0f;
			}
			// Deltas are packed three floats per pointer: x, y, then time. For example, pointer 2
			// reads indices 6, 7 and 8.
			return pointerDelta[index * 3];
		}

		public float GetDeltaY(int index)
		{
			if (pointerDelta == null) {
				return 0.0f;
			}
			return pointerDelta[(index * 3) + 1];
		}

		public float GetDeltaTime(int index)
		{
			if (pointerDelta == null) {
				return 0.0f;
			}
			return pointerDelta[(index * 3) + 2];
		}

		public bool IsMousePointer()
		{
			return isMousePointer;
		}

		public int GetPointerCount()
		{
			// The pointer count comes from pointerIds alone. pointerPos must hold at least twice
			// as many floats, and pointerDelta, when given, three times as many.
			return pointerIds.Length;
		}

		public int GetPointerId(int index)
		{
			return pointerIds[index];
		}
	}
}
