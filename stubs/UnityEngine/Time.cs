// Stand-in for the Unity engine: Time. Game time moves one frame step each frame, the step
// being 1 / Application.targetFrameRate (60 frames a second when no rate is set).
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; } = 1f / 60f;
		public static int frameCount { get; private set; }

		private static readonly System.Diagnostics.Stopwatch clock_ = System.Diagnostics.Stopwatch.StartNew();

		public static float realtimeSinceStartup
		{
			get { return (float)clock_.Elapsed.TotalSeconds; }
		}

		internal static void Advance()
		{
			int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
			deltaTime = 1f / fps;
			time += deltaTime;
			frameCount++;
		}
	}
}
