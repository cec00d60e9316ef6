using bririlin.unity.form;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Form identifiers of the library's own forms.
	/// </summary>
	public static class FormType
	{
		public const int SYSTEMFORM = FormBase.FORMID_CONTROLLER;
		public const int SPLASHFORM = FormBase.FORMID_SPLASH;
	}
}
