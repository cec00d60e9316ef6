namespace bririlin.unity.util {
	/// <summary>
	/// Keys of a PC keyboard that debug builds read through Canvas.CheckKeyState, as key-state bits
	/// beside the Keys bits.
	/// </summary>
	public interface IKeyboardCode {
		/// <summary>The N key: bit 12, which Keys leaves free.</summary>
		const int KEY_N = 1 << 12;
	}
}
