// Stand-in for the Unity engine: Handheld. There is no vibrator here; each call is counted.
namespace UnityEngine
{
	public static class Handheld
	{
		public static int VibrateCount { get; private set; }

		public static void Vibrate()
		{
			VibrateCount++;
		}
	}
}
