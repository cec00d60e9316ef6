using System;
using System.IO;
using bririlin.common.cfg;
using bririlin.unity.util;

namespace bririlin.unity.io {
	/// <summary>
	/// Numbered records. Store 0: the saves, one encrypted file a record in
	/// persistentDataPath/ROOT_FOLDER/rs/N.dat. Store 1: the read-only resource pack,
	/// Resources/ROOT_FOLDER/records/N.bytes, read as it is.
	/// </summary>
	public class RecordStore {

		public const int STORE_SAVE = 0;
		public const int STORE_RESOURCE = 1;

		private static string folder_;

		private string dir_;
		private byte[] key_;

		private RecordStore(string dir, byte[] key) {
			dir_ = dir;
			key_ = key;
		}

		/// <summary>
		/// Points store 0 at the current module's folder (after ROOT_FOLDER changes).
		/// </summary>
		public static void Setup() {
			folder_ = GetFolder(Config.ROOT_FOLDER);
		}

		private static string GetFolder(string rootFolder) {
			return UnityEngine.Application.persistentDataPath + "/" + rootFolder + "rs/";
		}

		public static RecordStore OpenRecordStore(int store) {
			if (store != STORE_SAVE) {
				throw new IOException("record store " + store + " is read-only");
			}
			if (folder_ == null) {
				Setup();
			}
			return new RecordStore(folder_, null);
		}

		/// <summary>
		/// Store 0 of the module assemblyName ("" or "Assembly-CSharp": the root application),
		/// read and written with key (null: the current Encrypter key).
		/// </summary>
		public static RecordStore OpenRecordStore(int store, string assemblyName, byte[] key) {
			if (store != STORE_SAVE) {
				throw new IOException("record store " + store + " is read-only");
			}
			string root = (assemblyName == null || assemblyName.Trim().Length == 0 || assemblyName == "Assembly-CSharp") ? "" : assemblyName + "/";
			return new RecordStore(GetFolder(root), key);
		}

		private string GetPath(int n) {
			return dir_ + n + ".dat";
		}

		/// <summary>
		/// Records 0 .. N-1 where N-1 is the highest record written.
		/// </summary>
		public int GetNumRecords() {
			if (!Directory.Exists(dir_)) {
				return 0;
			}
			int num = 0;
			foreach (string file in Directory.GetFiles(dir_, "*.dat")) {
				int n;
				if (int.TryParse(Path.GetFileNameWithoutExtension(file), out n) && n >= num) {
					num = n + 1;
				}
			}
			return num;
		}

		/// <summary>
		/// The record's data, or null when it was never written; throws IllegalFileException when
		/// it cannot be decrypted with this store's key.
		/// </summary>
		public byte[] ReadRecord(int n) {
			string path = GetPath(n);
			if (!File.Exists(path)) {
				return null;
			}
			return Encrypter.Decrypt(File.ReadAllBytes(path), key_);
		}

		public void WriteRecord(int n, byte[] data) {
			Directory.CreateDirectory(dir_);
			string path = GetPath(n);
			// written beside and moved, so a broken write never replaces a good record
			File.WriteAllBytes(path + ".tmp", Encrypter.Encrypt(data ?? new byte[0], key_));
			File.Move(path + ".tmp", path, true);
		}

		public void CloseRecordStore() {
			dir_ = null;
			key_ = null;
		}

		public static byte[] ReadRecord(int store, int n) {
			if (store == STORE_RESOURCE) {
				return AssetReader.GetData("records/" + n + ".bytes");
			}
			RecordStore rs = OpenRecordStore(store);
			try {
				return rs.ReadRecord(n);
			} finally {
				rs.CloseRecordStore();
			}
		}

		public static void WriteRecord(int store, int n, byte[] data) {
			RecordStore rs = OpenRecordStore(store);
			try {
				rs.WriteRecord(n, data);
			} finally {
				rs.CloseRecordStore();
			}
		}
	}
}
