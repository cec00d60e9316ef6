using System.Runtime.InteropServices;

namespace bririlin.unity.secure {
	/// <summary>
	/// A double and its 64 bits at the same place.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct DoubleUnion {
		[FieldOffset(0)] public long Bits;
		[FieldOffset(0)] public double Value;
	}
}
