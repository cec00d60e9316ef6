// Stands in for the framework's native plug-in (the Android side of the device: text entry
// panel, screen cut-outs, notifications, users). There is no Android here, so each call does
// what a plain desktop device does; the text entry panel is answered by the host
// (FinishFepPanel).
using System.Threading;
using bririlin.unity.type;

namespace bririlin.unity.native {
	public class BririlinPlugin {

		// the side of the screen cut-out (a desktop screen has none)
		public static Alignment sensorHousingAlignment_ = Alignment.None;

		private static bool notificationEnabled_ = true;
		private static bool trophyReady_;

		// the text entry panel: {label, text, button 1, button 2}
		private static readonly object fepLock_ = new object();
		private static string[] fepPanel_;
		private static int fepMaxLength_;
		private static bool fepFinish_;
		private static string[] fepResult_;

		public static bool IsBezelless() {
			return false;
		}

		public static Alignment GetSensorHousing() {
			return sensorHousingAlignment_;
		}

		/// <summary>
		/// The margins {left, top, right, bottom} the screen's cut-outs take (none here).
		/// </summary>
		public static int[] GetSafeArea(bool landscape) {
			return new int[] { 0, 0, 0, 0 };
		}

		public static bool IsWeakDrawDevice() {
			return false;
		}

		/// <summary>
		/// Whether the player allows notifications.
		/// </summary>
		public static bool CheckNotification() {
			return notificationEnabled_;
		}

		/// <summary>
		/// Opens the notification settings; the player turns notifications on there.
		/// </summary>
		public static void jumpNotificationSettings() {
			notificationEnabled_ = true;
		}

		public static void TrophyInitialise() {
			trophyReady_ = true;
		}

		/// <summary>
		/// Whether this is the device's owner (not a secondary user).
		/// </summary>
		public static bool IsOwner() {
			return true;
		}

		public static int GetSerialNumberForUser() {
			return 0;
		}

		/// <summary>
		/// Opens the text entry panel; IsFepPanelFinish tells when it has been answered.
		/// </summary>
		public static void StartFepPanel(string label, string text, int mode, string button1, string button2, int maxLength) {
			lock (fepLock_) {
				fepPanel_ = new string[] { label, text ?? "", button1, button2 };
				fepMaxLength_ = maxLength;
				fepFinish_ = false;
				fepResult_ = null;
			}
		}

		/// <summary>
		/// Opens the text entry panel and waits for the answer (not on the thread that answers).
		/// </summary>
		public static string[] ShowFepPanel(string label, string text, int mode, string button1, string button2, int maxLength) {
			StartFepPanel(label, text, mode, button1, button2, maxLength);
			while (!IsFepPanelFinish()) {
				Thread.Sleep(50);
			}
			return GetFepPanelResult();
		}

		public static bool IsFepPanelFinish() {
			lock (fepLock_) {
				return fepFinish_;
			}
		}

		/// <summary>
		/// {button 1's label when it closed the panel, else null; the text entered}.
		/// </summary>
		public static string[] GetFepPanelResult() {
			lock (fepLock_) {
				string[] result = fepResult_;
				fepFinish_ = false;
				fepResult_ = null;
				return result;
			}
		}

		/// <summary>
		/// Whether a text entry panel waits for an answer (for the host).
		/// </summary>
		public static bool IsFepPanelOpen() {
			lock (fepLock_) {
				return fepPanel_ != null;
			}
		}

		/// <summary>
		/// Answers the open panel (for the host): ok closes it with button 1 and text (cut to the
		/// panel's length), otherwise with button 2 and the panel's first text.
		/// </summary>
		public static void FinishFepPanel(string text, bool ok) {
			lock (fepLock_) {
				if (fepPanel_ == null) {
					return;
				}
				if (ok) {
					if (text == null) text = "";
					if (fepMaxLength_ > 0 && text.Length > fepMaxLength_) {
						text = text.Substring(0, fepMaxLength_);
					}
					fepResult_ = new string[] { fepPanel_[2] ?? "", text };
				} else {
					fepResult_ = new string[] { null, fepPanel_[1] };
				}
				fepPanel_ = null;
				fepFinish_ = true;
			}
		}
	}
}
