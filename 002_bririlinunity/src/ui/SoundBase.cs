// Sound is a device. This build has no sound output: a SoundBase keeps its loop count, volume
// and play state, and plays nothing.
namespace bririlin.unity.ui
{
	/// <summary>One sound of a resource manager. Plays nothing (no sound device here), so only its loop count is read.</summary>
	public class SoundBase
	{
		public const int STATE_STOP = 0;
		public const int STATE_READY = 1;
		public const int STATE_PLAY = 2;
		public const int STATE_END = 3;

		/// <summary>Loop count that never ends.</summary>
		public const int LOOP_INFINITE = -1;

		private int loop_;
		private int volume_ = 255;
		private bool mute_;
		internal int state_ = STATE_READY;

		public SoundBase(int loop)
		{
			loop_ = loop;
		}

		/// <summary>Times the sound is played; -1 loops until stopped.</summary>
		public int GetLoop()
		{
			return loop_;
		}

		/// <summary>0 stopped, 1 ready, 2 playing, 3 ended.</summary>
		public int GetState()
		{
			return state_;
		}

		public void SetVolume(int volume, bool mute)
		{
			volume_ = volume < 0 ? 0 : (volume > 255 ? 255 : volume);
			mute_ = mute;
		}

		public int GetVolume()
		{
			return mute_ ? 0 : volume_;
		}
	}
}
