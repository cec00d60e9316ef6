using System;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Checks that every bit in flag is also set in source.
	/// </summary>
	public static class WebBoxFlagsExtension
	{
		public static bool HasFlag(this WebBoxFlags source, WebBoxFlags flag)
		{
			return (source & flag) == flag;
		}
	}
}
