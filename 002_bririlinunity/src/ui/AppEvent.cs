namespace bririlin.unity.ui
{
	/// <summary>
	/// An event of the application (stop, pause, resume, ...) that the form manager offers to its
	/// forms through FormBase.ProcessEvent.
	/// </summary>
	public class AppEvent
	{
		public AppEventType Type { get; private set; }

		public AppEvent(AppEventType type)
		{
			Type = type;
		}
	}
}
