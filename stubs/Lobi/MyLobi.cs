// Stand-in for the Lobi chat service (its community chat screens). There is no chat service here:
// opening a chat only records which one was asked for; nothing is shown.
namespace system.lobi
{
	public class MyLobi
	{
		public const int CHAT_NUMBER_GENERAL = 0;

		private static readonly MyLobi instance_ = new MyLobi();

		/// <summary>The last chat asked for: {kind, chat number}, or null.</summary>
		public int[] Opened { get; private set; }

		public static MyLobi GetInstance()
		{
			return instance_;
		}

		public void Open(int kind, int chatNumber)
		{
			Opened = new int[] { kind, chatNumber };
		}
	}
}
