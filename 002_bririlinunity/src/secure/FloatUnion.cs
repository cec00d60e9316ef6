using System.Runtime.InteropServices;

namespace bririlin.unity.secure {
	/// <summary>
	/// A float and its 32 bits at the same place.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct FloatUnion {
		[FieldOffset(0)] public int Bits;
		[FieldOffset(0)] public float Value;
	}
}
