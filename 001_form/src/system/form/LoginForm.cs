using System.Collections;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.system;
using bririlin.unity.ui;

namespace system.form
{
	/// <summary>
	/// The login to the game's web account: this device's key (made once, kept in the
	/// preferences), and the user object id the server gives for a login made with it.
	/// </summary>
	public class LoginForm
	{
		private const string PREF_KEY = "KEY";
		private const string PREF_USROBJID = "USR_OBJ_ID";

		/// <summary>
		/// This device's key; "" before SetKey.
		/// </summary>
		public static string GetKey()
		{
			return PlayerPrefs.GetString(PREF_KEY, "");
		}

		/// <summary>
		/// Makes this device's key: 12 random hex digits.
		/// </summary>
		public static void SetKey()
		{
			PlayerPrefs.SetString(PREF_KEY, System.Guid.NewGuid().ToString("N").Substring(0, 12));
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Whether the login page was opened in the browser and the game waits for its login.
		/// </summary>
		public static bool isOpenLoginPage()
		{
			return BririlinAccount.IsOpenedLoginPage;
		}

		/// <summary>
		/// Coroutine: asks the server for the user object id of the login made with key and keeps
		/// it; an empty answer keeps the id there was.
		/// </summary>
		public IEnumerator GetUsrObjIdFromSrv(string key)
		{
			IApplication app = IApplication.GetCurrentApp();
			yield return app.StartCoroutine(app.DoProcOnSrv(Config.NUMB_SERVER + "getUsrObjId.php", new string[] { key }));
			string id = IApplication.GetRetOfSrvProc();
			if (id != null && id.Length > 0)
			{
				PlayerPrefs.SetString(PREF_USROBJID, id);
				PlayerPrefs.Save();
			}
		}
	}
}
