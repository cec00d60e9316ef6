namespace bririlin.unity.util {
	/// <summary>
	/// Indexes of the save's secure ints that more than one part writes.
	/// </summary>
	public static class SecureIntIndex {
		// id of the event NPC met last (10000 + creature id)
		public const int INDEX_EVENT_NPC_ID = 6;
		// sum of the photo points (rebuilt on load)
		public const int INDEX_PHOTOPOINT = 124;
		// number of photos taken
		public const int INDEX_PHOTO_COUNT = 126;
	}
}
