using System;
using System.IO;
using System.IO.Compression;

namespace bririlin.unity.util {
	/// <summary>
	/// Reads the files of a zip (jar) archive, given as bytes or by the name of a resource
	/// archive (Resources/NAME.bytes).
	/// </summary>
	public class JarInflater {

		private ZipArchive zip_;

		public JarInflater(byte[] data) {
			if (data == null) {
				throw new IllegalFileException("archive not found");
			}
			zip_ = new ZipArchive(new MemoryStream(data, false), ZipArchiveMode.Read);
		}

		public JarInflater(string name) : this(AssetReader.GetData(name + ".bytes")) {
		}

		private ZipArchiveEntry Find(string name) {
			if (zip_ == null || name == null) {
				return null;
			}
			return zip_.GetEntry(name);
		}

		/// <summary>
		/// The file's bytes, or null when the archive has no such file.
		/// </summary>
		public byte[] GetData(string name) {
			ZipArchiveEntry entry = Find(name);
			if (entry == null) {
				return null;
			}
			using (Stream s = entry.Open()) {
				MemoryStream ms = new MemoryStream();
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}

		public bool Exist(string name) {
			return Find(name) != null;
		}

		/// <summary>
		/// The file's size in bytes, or -1 when the archive has no such file.
		/// </summary>
		public int GetSize(string name) {
			ZipArchiveEntry entry = Find(name);
			return entry == null ? -1 : (int)entry.Length;
		}

		public void Close() {
			if (zip_ != null) {
				zip_.Dispose();
				zip_ = null;
			}
		}
	}
}
