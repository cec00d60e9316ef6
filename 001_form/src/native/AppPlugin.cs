/*
 * Forwards calls to two Android Java classes through UnityEngine's AndroidJavaClass, which are
 * looked up once in the static constructor. Init calls Java on the caller's thread, while the
 * other methods pass their call to IApplication.RunOnUiThread with the flag set to true.
 * ShowPurchaseLog casts RunOnUiThread's result back to int.
 */
using System.Threading;
using bririlin.unity.ui;
using UnityEngine;
namespace native
{
	public static class AppPlugin
	{
		private static AndroidJavaClass Config;
		private static AndroidJavaClass Utility;
		static AppPlugin()
		{
			AppPlugin.Config = new AndroidJavaClass("plugin.Config");
			AppPlugin.Utility = new AndroidJavaClass("plugin.Utility");
		}
		public static void Init(int language, bool log, string licenseKey)
		{
			AppPlugin.Config.CallStatic("init", new object[]
			{
				language,
				log,
				licenseKey
			});
		}
		public static void Finish()
		{
			IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(() => {
				AppPlugin.Config.CallStatic("finish", new object[0]);
			}), true);
		}
		public static int ShowPurchaseLog(string title, int num, string text, bool log)
		{
			return (int)IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(() => {
				return AppPlugin.Utility.CallStatic<int>("showPurchaseLog", new object[]
				{
					title,
					num,
					text,
					log
				});
			}), true);
		}
		public static void LaunchMailer(string subject, string text)
		{
			IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(() => {
				AppPlugin.Utility.CallStatic("launchMailer", new object[]
				{
					subject,
					text
				});
			}), true);
		}
	}
}
