namespace main
{
	/// <summary>
	/// Form ids (FormBase.GetId) of the game's forms.
	/// </summary>
	public class FormData
	{
		/// <summary>
		/// form.SubForm, the menus and dialogs.
		/// </summary>
		public const int FORM_SUB = 6;
	}
}
