// Stand-in for the Unity engine: the profiler. Samples nest; nothing is measured here.
namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		private static int depth_;

		public static void BeginSample(string name)
		{
			depth_++;
		}

		public static void EndSample()
		{
			if (depth_ > 0)
			{
				depth_--;
			}
		}
	}
}
