using bririlin.unity.io;
using bririlin.unity.util;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Keeps a game's records in record store 0: the system save in record 0, and the typed
	/// defaults that a game save starts from (a game's own slots follow the system record).
	/// </summary>
	public class SaveRecorder
	{
		public const int RECORD_STORE = 0;
		public const int RECORD_SYSTEM = 0;

		/// <summary>System save: settings and records shared by every slot.</summary>
		public SecureProperty sysSave_;

		// Defaults of a game save, by type: sub-properties, ints, longs, strings, byte arrays.
		public SecureProperty[] defSaveP_;
		public int[] defSaveI_;
		public long[] defSaveL_;
		public string[] defSaveS_;
		public byte[][] defSaveB_;

		/// <summary>
		/// Reads the system save from its record, or starts it from the given defaults when the
		/// record is missing or unreadable.
		/// </summary>
		public void LoadSystem(int[] defI, long[] defL, string[] defS, byte[][] defB)
		{
			sysSave_ = new SecureProperty(null, defI, defL, defS, defB);
			byte[] data = null;
			try {
				data = RecordStore.ReadRecord(RECORD_STORE, RECORD_SYSTEM);
			} catch (System.Exception e) {
				Log.Info(e);
			}
			if (data != null && data.Length > 0) {
				sysSave_.Load(data);
			}
		}

		/// <summary>
		/// Writes the system save to its record.
		/// </summary>
		public void SaveSystem()
		{
			if (sysSave_ == null) {
				return;
			}
			RecordStore recordStore = null;
			try {
				recordStore = RecordStore.OpenRecordStore(RECORD_STORE);
				recordStore.WriteRecord(RECORD_SYSTEM, sysSave_.ToByteArray());
			} finally {
				if (recordStore != null) {
					recordStore.CloseRecordStore();
				}
			}
		}

		/// <summary>
		/// Writes a game save to the record of the given slot (slot 0 is record 1).
		/// </summary>
		public void WriteSave(int slot, SecureProperty save)
		{
			RecordStore recordStore = null;
			try {
				recordStore = RecordStore.OpenRecordStore(RECORD_STORE);
				recordStore.WriteRecord(RECORD_SYSTEM + 1 + slot, save.ToByteArray());
			} finally {
				if (recordStore != null) {
					recordStore.CloseRecordStore();
				}
			}
		}
	}
}
