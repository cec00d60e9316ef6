// Stand-in for the Unity engine: Mathf.
namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = 3.14159274f;

		public static int FloorToInt(float f) { return (int)System.Math.Floor(f); }
	}
}
