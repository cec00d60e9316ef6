using System.Collections.Generic;
using UnityEngine;

namespace bririlin.unity.util {
	/// <summary>
	/// The values that push notifications brought (e.g. "medal_100", "movie_free"), as the native
	/// notification plug-in keeps them; the game takes them one by one and removes them.
	/// </summary>
	public class MyNotify {

		private const string PLUGIN_CLASS = "jp.bririlin.notify.NotifyPlugin";

		private static MyNotify instance_;

		private List<string> values_ = new List<string>();

		private MyNotify() {
		}

		/// <summary>
		/// The notifier, with the values received since the last call.
		/// </summary>
		public static MyNotify GetInstance() {
			if (instance_ == null) {
				instance_ = new MyNotify();
			}
			instance_.Receive();
			return instance_;
		}

		// takes the values the plug-in received ("\n" between them)
		private void Receive() {
			string received;
			using (AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS)) {
				received = plugin.CallStatic<string>("popValues");
			}
			if (received == null) {
				return;
			}
			foreach (string value in received.Split('\n')) {
				if (value.Length > 0) {
					values_.Add(value);
				}
			}
		}

		public int GetValuesNum() {
			return values_.Count;
		}

		public string GetValue(int index) {
			return values_[index];
		}

		/// <summary>
		/// Removes the values at these indexes.
		/// </summary>
		public void RemoveValues(int[] indexes) {
			int[] sorted = (int[])indexes.Clone();
			System.Array.Sort(sorted);
			for (int i = sorted.Length - 1; i >= 0; i--) {
				values_.RemoveAt(sorted[i]);
			}
		}
	}
}
