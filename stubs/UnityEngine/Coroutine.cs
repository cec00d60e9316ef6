// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>
	/// Resumes the coroutine once the given game time has passed.
	/// </summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds_;

		public WaitForSeconds(float seconds)
		{
			seconds_ = seconds;
		}
	}

	/// <summary>
	/// Resumes the coroutine after the frame's updates, before the frame ends.
	/// </summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner_;
		private readonly IEnumerator routine_;
		// What the routine last yielded; null means the next frame.
		private object wait_;
		private float resumeTime_;
		// Frame of the last step: a routine runs at most once per frame phase.
		private int stepFrame_ = -1;

		public bool Done { get; private set; }

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			owner_ = owner;
			routine_ = routine;
		}

		internal void Stop()
		{
			Done = true;
		}

		internal bool WaitsForEndOfFrame
		{
			get { return wait_ is WaitForEndOfFrame; }
		}

		/// <summary>
		/// Whether the routine may run again now.
		/// </summary>
		internal bool Ready()
		{
			if (Done)
			{
				return false;
			}
			if (wait_ is WaitForEndOfFrame)
			{
				return true;
			}
			if (stepFrame_ == Time.frameCount)
			{
				return false;
			}
			if (wait_ is WaitForSeconds)
			{
				return Time.time >= resumeTime_;
			}
			if (wait_ is Coroutine inner)
			{
				return inner.Done;
			}
			return true;
		}

		/// <summary>
		/// Runs the routine up to its next yield; the routine ends when it runs out or throws.
		/// </summary>
		internal void Step()
		{
			stepFrame_ = Time.frameCount;
			try
			{
				if (!routine_.MoveNext())
				{
					Done = true;
					return;
				}
			}
			catch (Exception e)
			{
				Done = true;
				Debug.LogException(e);
				return;
			}
			wait_ = routine_.Current;
			if (wait_ is WaitForSeconds w)
			{
				resumeTime_ = Time.time + w.seconds_;
			}
			else if (wait_ is IEnumerator nested)
			{
				wait_ = Engine.StartCoroutine(owner_, nested);
			}
		}
	}
}
