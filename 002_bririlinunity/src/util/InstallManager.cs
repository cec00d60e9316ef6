using bririlin.unity.io;
using bririlin.unity.ui;

namespace bririlin.unity.util {
	/// <summary>
	/// Install bonuses: the native install plug-in tells which recommended games were installed
	/// through the game ("id:value" a line); each is applied once (ExecuteApplyBonus) and then
	/// marked as given. The game's subclass (system.install.MyInstall) holds the only instance.
	/// </summary>
	public class InstallManager {

		private const string PLUGIN_CLASS = "jp.bririlin.install.InstallPlugin";
		private const string PREF_GIVEN = "INSTALL_BONUS_";

		protected internal static InstallManager instance_;

		protected internal main.AppData apdat_;
		protected internal global::form.FormManager fm_;

		// the layout of the bonus rate table the subclass gives
		public int LAYOUT_ID;
		// the name of what the bonus gives, and its most at once
		public string BONUS_NAME = "";
		public int BONUS_MAX;

		protected InstallManager() {
			apdat_ = main.AppData.GetInstance();
			fm_ = global::form.FormManager.GetInstance();
		}

		public static InstallManager GetInstance() {
			return instance_;
		}

		/// <summary>
		/// Rows {price, rate}: the bonus for a price.
		/// </summary>
		internal virtual int[][] GetBonusItemRateTable() {
			return new int[0][];
		}

		/// <summary>
		/// Applies the bonuses the plug-in reports and that were not given yet.
		/// </summary>
		public virtual void Init() {
			string list;
			using (UnityEngine.AndroidJavaClass plugin = new UnityEngine.AndroidJavaClass(PLUGIN_CLASS)) {
				list = plugin.CallStatic<string>("getBonusItems");
			}
			if (list == null) {
				return;
			}
			foreach (string line in list.Split('\n')) {
				string[] v = line.Trim().Split(':');
				int value;
				if (v.Length != 2 || !int.TryParse(v[1], out value) || PlayerPrefs.GetInt(PREF_GIVEN + v[0], 0) == 1) {
					continue;
				}
				if (BONUS_MAX > 0 && value > BONUS_MAX) {
					value = BONUS_MAX;
				}
				ExecuteApplyBonus(new BonusItem(v[0], value));
			}
		}

		/// <summary>
		/// Gives the bonus; the subclass shows it first.
		/// </summary>
		public virtual bool ExecuteApplyBonus(BonusItem item) {
			Provisioning(item);
			return true;
		}

		/// <summary>
		/// Marks the bonus as given, so it is not given again.
		/// </summary>
		public virtual void Provisioning(BonusItem item) {
			PlayerPrefs.SetInt(PREF_GIVEN + item.GetId(), 1);
			PlayerPrefs.Save();
		}
	}
}
