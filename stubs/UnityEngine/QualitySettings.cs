// Stand-in for the Unity engine: QualitySettings (kept, nothing is rendered).
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
