namespace kairo.common.cfg {

	/// <summary>
	/// Base of cfg.MyConfig. MyConfig hides these members with its own values; reading them through
	/// this class gives MyConfig's values, so the game's settings hold wherever they are read.
	/// </summary>
	public class Config {

		public static bool DEBUG {
			get { return global::cfg.MyConfig.DEBUG; }
		}
		public static bool PTW {
			get { return global::cfg.MyConfig.PTW; }
		}
		public static bool PRINT {
			get { return global::cfg.MyConfig.PRINT; }
		}
		public static bool DEBUG_FAST {
			get { return global::cfg.MyConfig.DEBUG_FAST; }
		}
		public static bool DEBUG_SLOW {
			get { return global::cfg.MyConfig.DEBUG_SLOW; }
		}
		public static bool FPS_UNLIMITED {
			get { return global::cfg.MyConfig.FPS_UNLIMITED; }
		}
		public static bool UNITY_EDITOR {
			get { return global::cfg.MyConfig.UNITY_EDITOR; }
		}
		public static bool TRIAL_VERSION {
			get { return global::cfg.MyConfig.TRIAL_VERSION; }
		}
		public static bool ADMOB_ENABLE {
			get { return global::cfg.MyConfig.ADMOB_ENABLE; }
			set { global::cfg.MyConfig.ADMOB_ENABLE = value; }
		}
		public static int AD_SIZE {
			get { return global::cfg.MyConfig.AD_SIZE; }
		}
		public static int PID {
			get { return global::cfg.MyConfig.PID; }
		}
		public static string BASE64_PUBLIC_KEY {
			get { return global::cfg.MyConfig.BASE64_PUBLIC_KEY; }
		}
	}
}
