// Stand-in for the Unity engine: Screen. The size is what the host sets with SetResolution;
// dpi is 0, Unity's answer when the display's density is unknown.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 240;
		public static int height { get; private set; } = 280;
		public static float dpi { get { return 0f; } }
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}
}
