namespace bririlin.unity.system {
	/// <summary>
	/// Base of the game's own server service (system.KairoService): it shares the account and
	/// connections of BririlinBase (KairoBase.ExecuteAsyncConnects and the rest).
	/// </summary>
	public class KairoBase : BririlinBase {
	}
}
