namespace bririlin.unity.util {
	/// <summary>
	/// Result codes shared by the framework's forms.
	/// </summary>
	public class ConstantsTable {
		// the "yes" answer of a DialogForm.STYLE_YESNO dialog (its result_)
		public const int RESULT_OK = 4;
	}
}
