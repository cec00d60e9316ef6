using System.Threading;

namespace java.lang {
	/// <summary>
	/// Java's Thread: runs a JRunnable or a delegate on its own thread once Start is called.
	/// The thread does not keep the program alive when it ends.
	/// </summary>
	public class JThread {
		private readonly System.Threading.Thread thread_;

		public JThread(JRunnable target) : this(new ThreadStart(target.Run)) {
		}

		public JThread(ThreadStart run) {
			thread_ = new System.Threading.Thread(run);
			thread_.IsBackground = true;
		}

		public void Start() {
			thread_.Start();
		}

		/// <summary>
		/// Wakes the thread out of a sleep or wait with an exception, as Thread.interrupt does.
		/// </summary>
		public void Interrupt() {
			thread_.Interrupt();
		}

		public static void Sleep(long millis) {
			System.Threading.Thread.Sleep((int)millis);
		}

		public static void Yield() {
			System.Threading.Thread.Yield();
		}
	}

	/// <summary>
	/// Java's Thread under its own name.
	/// </summary>
	public class Thread : JThread {
		public Thread(ThreadStart run) : base(run) {
		}
	}
}
