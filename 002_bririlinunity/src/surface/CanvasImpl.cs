using bririlin.unity.ui;

namespace bririlin.unity.surface
{
	/// <summary>
	/// Key values of the canvas's soft keys.
	/// </summary>
	public static class CanvasImpl
	{
		public const int RKEY = (int)Keys.Soft2;
	}
}
