using System;

namespace bririlin.common.cfg {

	/// <summary>
	/// The framework's settings. The flags the game also has are read from (and written to)
	/// cfg.MyConfig, so the game's settings hold in the framework too.
	/// </summary>
	public class Config {

		// 2: Android build (0: i-mode, 3: iOS)
		public static int APPLI_TYPE = 2;

		// the module's sub folder in storage and resources ("" for the root application)
		public static string ROOT_FOLDER = "";

		public static bool USE_HEAP_STORAGE = true;
		public static bool MULTIPLE_PACKAGE = false;
		public static bool MULTI_USER_ENABLE = false;
		public static bool GUI_DIALOG = true;
		public static bool SAVEDATA_LOCALIZE = false;

		// the game's server: a setting (GAME_SERVER_URL, or GAME_SERVER_PORT on 127.0.0.1)
		public static string NUMB_SERVER = ServerUrl();
		public static string URL_SITE = ServerUrl();

		public static bool UNITY_EDITOR {
			get { return global::cfg.MyConfig.UNITY_EDITOR; }
		}
		public static bool DEBUG {
			get { return global::cfg.MyConfig.DEBUG; }
		}
		public static bool DEBUG_CMD {
			get { return global::cfg.MyConfig.DEBUG_CMD; }
		}
		public static bool DEBUG_MONEYUP {
			get { return global::cfg.MyConfig.DEBUG_MONEYUP; }
		}
		public static bool PRINT {
			get { return global::cfg.MyConfig.PRINT; }
		}
		public static bool PTW {
			get { return global::cfg.MyConfig.PTW; }
		}
		public static bool SHOW_FPS {
			get { return global::cfg.MyConfig.SHOW_FPS; }
		}
		public static int PID {
			get { return global::cfg.MyConfig.PID; }
		}
		public static int LANGUAGE {
			get { return global::cfg.MyConfig.LANGUAGE; }
		}
		public static string BASE64_PUBLIC_KEY {
			get { return global::cfg.MyConfig.BASE64_PUBLIC_KEY; }
		}
		public static bool TRIAL_VERSION {
			get { return global::cfg.MyConfig.TRIAL_VERSION; }
			set { global::cfg.MyConfig.TRIAL_VERSION = value; }
		}
		public static bool ADMOB_ENABLE {
			get { return global::cfg.MyConfig.ADMOB_ENABLE; }
			set { global::cfg.MyConfig.ADMOB_ENABLE = value; }
		}
		public static bool REGIST_ENABLE {
			get { return global::cfg.MyConfig.REGIST_ENABLE; }
			set { global::cfg.MyConfig.REGIST_ENABLE = value; }
		}

		/// <summary>
		/// The server's base url, ending in "/": GAME_SERVER_URL if set, else
		/// http://127.0.0.1:GAME_SERVER_PORT/ (port 18080 when unset).
		/// </summary>
		public static string ServerUrl() {
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (url == null || url.Length == 0) {
				string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
				if (port == null || port.Length == 0) {
					port = "18080";
				}
				url = "http://127.0.0.1:" + port + "/";
			}
			if (!url.EndsWith("/")) {
				url += "/";
			}
			return url;
		}

		/// <summary>
		/// Maps a file name to the name it is kept under: an extension the engine cannot keep as a
		/// text asset gets ".bytes" appended ("system.dat" -> "system.dat.bytes"). Names without an
		/// extension, folders and names already converted stay as they are.
		/// </summary>
		public static string ConvertExtension(string filename) {
			if (filename == null) {
				return null;
			}
			int slash = Math.Max(filename.LastIndexOf('/'), filename.LastIndexOf('\\'));
			int dot = filename.LastIndexOf('.');
			if (dot <= slash + 1 || dot == filename.Length - 1) {
				return filename;
			}
			string ext = filename.Substring(dot + 1).ToLower();
			switch (ext) {
			case "bytes": case "txt": case "xml": case "json": case "csv": case "html": case "htm": case "yaml": case "fnt":
				return filename;
			}
			return filename + ".bytes";
		}
	}
}
