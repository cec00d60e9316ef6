using System.Collections.Generic;
using System.IO;
using bririlin.common.cfg;

namespace bririlin.unity.util {
	/// <summary>
	/// Reads files of the engine's Resources folder (dataPath/Resources/ROOT_FOLDER/name).
	/// </summary>
	public class AssetReader {

		// whether each name asked for exists, kept until the module changes
		public static Dictionary<string, bool> filelist_ = new Dictionary<string, bool>();

		private static string GetPath(string filename) {
			return UnityEngine.Application.dataPath + "/Resources/" + Config.ROOT_FOLDER + filename;
		}

		public static bool Exist(string filename) {
			bool exist;
			lock (filelist_) {
				if (filelist_.TryGetValue(filename, out exist)) {
					return exist;
				}
			}
			exist = File.Exists(GetPath(filename));
			lock (filelist_) {
				filelist_[filename] = exist;
			}
			return exist;
		}

		/// <summary>
		/// The file's bytes, or null when there is no such file.
		/// </summary>
		public static byte[] GetData(string filename) {
			if (!Exist(filename)) {
				return null;
			}
			return File.ReadAllBytes(GetPath(filename));
		}
	}
}
