namespace form {
	public partial class FieldForm : MyFormBase {
		/// <summary>
		/// Script codes under the names the script builders use; they are the SCR_ codes of
		/// FieldForm.cs.
		/// </summary>
		public const int SCR_CLEAR_MESSAGE = SCR_CLRMSG;
		public const int SCR_MESSAGE_WAIT = SCR_MSGWAIT;
		public const int SCR_MESSAGE_PUSH = SCR_MSGPUSH;
		public const int SCR_EVENT_SURPRISE = SCR_EVENTSURPRISE;
	}
}
