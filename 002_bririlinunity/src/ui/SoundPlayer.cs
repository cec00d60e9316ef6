// Sound is a device. This build has no sound output: the SoundPlayer keeps channel volumes and
// what is playing, and plays nothing.
using System.Collections.Generic;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Plays SoundBase objects. Nothing is heard: a looping sound stays playing until stopped;
	/// any other sound ends at once, since it has no length to play out.
	/// </summary>
	public class SoundPlayer
	{
		private static SoundPlayer instance_;

		/// <summary>Volume of each channel: 0 music, 1 effects.</summary>
		private int[] volumes_ = { 255, 255 };
		private List<SoundBase> playing_ = new List<SoundBase>();

		private SoundPlayer()
		{
		}

		public static SoundPlayer GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new SoundPlayer();
			}
			return instance_;
		}

		public void Play(SoundBase sound)
		{
			if (sound == null)
			{
				return;
			}
			if (sound.GetLoop() == SoundBase.LOOP_INFINITE)
			{
				sound.state_ = SoundBase.STATE_PLAY;
				if (!playing_.Contains(sound))
				{
					playing_.Add(sound);
				}
			}
			else
			{
				sound.state_ = SoundBase.STATE_END;
			}
		}

		public void Stop(SoundBase sound)
		{
			if (sound == null)
			{
				return;
			}
			sound.state_ = SoundBase.STATE_STOP;
			playing_.Remove(sound);
		}

		public void StopAll()
		{
			foreach (SoundBase sound in playing_.ToArray())
			{
				Stop(sound);
			}
		}

		/// <summary>Sets the volume (0..255) of a channel.</summary>
		public void SetVolume(int channel, int volume)
		{
			if (channel >= 0 && channel < volumes_.Length)
			{
				volumes_[channel] = volume < 0 ? 0 : (volume > 255 ? 255 : volume);
			}
		}

		public int GetVolume(int channel)
		{
			return (channel >= 0 && channel < volumes_.Length) ? volumes_[channel] : 0;
		}
	}
}
