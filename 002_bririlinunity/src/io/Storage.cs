/*
 * Provides file-style byte storage over media chosen by an integer: a static in-memory name/data
 * list (heap), read-only assets through AssetReader, and disk folders for the data folder and the
 * record store. Open builds an instance for one medium, resolving disk folders through GetFolder,
 * and each instance method branches on that medium. The static Read, Write, Exists and Delete
 * overloads open a temporary instance, use it and close it. Every name passes through
 * Config.ConvertExtension first. A name containing ':' is treated as an absolute disk path that
 * ignores the folder. UnauthorizedAccessException is rethrown as NotPermitException.
 */
using System;
using System.IO;
using UnityEngine;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.native;
using bririlin.common.cfg;
using java.lang;
using java.util;
using bririlin.unity.util;

namespace bririlin.unity.io
{
	public class Storage
	{
		const int FILENAME_MAX = 8;// Storage load/store filename length maximum
		const int FILEEXT_MAX = 3;// Storage load/store file extension length maximum
		public const int MEDIA_MEMORY = 0;
		public const int MEDIA_DATAFOLDER = 1;
		public const int MEDIA_HEAP = 2;
		public const int MEDIA_RESOURCE = 3;
		
		protected const int MEDIA_RECORDSTORE = 4;

		public const int ACCESS_PLATFORM = 2;
		public const int ACCESS_SERIES = 1 << 2;
		public const int ACCESS_UIM = 1;
		
		public const int SHARE_APPLICATION = 1 << 3;
		public const int SHARE_CONTENTS_PROVIDER = 1 << 4;
		
		protected static int access_ = 0;
		protected static int share_ = 0;

		private static string root_ = null;
		/// <summary>
		/// Stores the access and share flags and makes root end with '/'. A null root throws on
		/// EndsWith.
		/// </summary>
		public static void Setup(int access, int share, string root) {
			access_ = access;
			share_ = share;
			root_ = root;
			if (!root_.EndsWith("/")) {
				root_ += "/";
			}
		}

		private string folder_;
		private int media_;
		private bool security_;
		
		/// <summary>
		/// folder_ becomes folder, plus '/' when missing, plus ROOT_FOLDER with every slash
		/// removed. For example, "a/files" with root "game/" gives "a/files/game". A null folder
		/// formats as empty, leaving only the root part.
		/// </summary>
		protected Storage(string folder, int media, bool security) {
			folder_ = string.Format("{0}{1}{2}", folder, 
			                        folder != null && !folder.EndsWith("/") ? "/" : "", 
			                        bririlin.common.cfg.Config.ROOT_FOLDER.Replace("/",""));
			media_ = media;
			security_ = security;
		}

		/// <summary>
		/// Works like the constructor above, but a non-empty assemblyName replaces ROOT_FOLDER as
		/// the subfolder name.
		/// </summary>
		protected Storage(string folder, int media, bool security, string assemblyName) {
			string rootFolder = bririlin.common.cfg.Config.ROOT_FOLDER;
			if (assemblyName != null && assemblyName.Length > 0) {
				rootFolder = assemblyName + "/";
			}
			folder_ = string.Format("{0}{1}{2}", folder, 
			                        folder != null && !folder.EndsWith("/") ? "/" : "", 
			                        rootFolder.Replace("/",""));
			media_ = media;
			security_ = security;
		}
		
		/// <summary>
		/// Leaves folder_ null.
		/// </summary>
		protected Storage(object Null, int media, bool security) {
			media_ = media;
			security_ = security;
		}

		/// <summary>
		/// Heap storage requires USE_HEAP_STORAGE and otherwise throws IOException. Heap and
		/// resource instances get a folder built from a null base. Any other medium, including
		/// MEDIA_MEMORY, yields null.
		/// </summary>
		public static Storage Open(int media, bool security, string assemblyName = null) {
			Storage storage = null;
			if (media == MEDIA_HEAP) {
				if(bririlin.common.cfg.Config.USE_HEAP_STORAGE) {
					storage = new Storage((string)null, media, security, assemblyName);
				} else {
					throw new IOException("media not found");
				}
			} else if(media == MEDIA_RESOURCE) {
				storage = new Storage((string)null, media, security, assemblyName);
			} else if (media == MEDIA_DATAFOLDER || media == MEDIA_RECORDSTORE) {
				storage = new Storage(GetFolder(media), media, security, assemblyName);
			}
			return storage;
		}
		
		/// <summary>
		/// Only the data folder and the record store get a base path. The result ends in "files"
		/// for the data folder or "rs" for the record store.
		/// </summary>
		public static string GetFolder(int media) {
			string fullPath = null;
			if (media == MEDIA_DATAFOLDER || media == MEDIA_RECORDSTORE) {
				fullPath = IApplication.GetCurrentApp().GetDataPath ();
				// The package name is cut between the last "data/" and the last "/files". For
				// example, "/data/data/com.x.y/files" gives "com.x.y". The base becomes
				// data/data/<package>, or data/user/<serial>/<package> for a non-owner user when
				// multi-user support is on.
				if(UnityEngine.Application.platform == RuntimePlatform.Android) {
					string path = fullPath;
					int s = path.LastIndexOf("data/") + 5;
					int e = path.LastIndexOf("/files") - s;
					string packageName = path.Substring(s, e);
					if(Config.MULTI_USER_ENABLE) {
						if(BririlinPlugin.IsOwner()) {
							fullPath = "data/data/" + packageName;
						}else{
							int serialNo = BririlinPlugin.GetSerialNumberForUser();
							fullPath = "data/user/" + serialNo + "/" + packageName;
						}
					}else{
						fullPath = "data/data/" + packageName;
					}
				}
				if (!fullPath.EndsWith("/")) {
					fullPath += "/";
				}
			}
			if (media == MEDIA_DATAFOLDER) {
				fullPath += "files";
			} else if (media == MEDIA_RECORDSTORE) { // RecordStore
				fullPath += "rs";
			}
			return fullPath;
		}
		
		/// <summary>
		/// Only drops the folder path. Heap contents are static and survive Close.
		/// </summary>
		public void Close() {
			folder_ = null;
		}

		/// <summary>
		/// Accepts a name whose base before the last dot has 1 to 8 characters and whose extension
		/// has at most 3. For example, "save01.dat" passes (6, 3), while "longname1.txt" fails (9).
		/// </summary>
		private static bool _filenameCheck(string filename) {
			int filenameLength = filename.Length;
			int extLength = 0;
			if (filename.LastIndexOf('.') != -1) {
				filenameLength = filename.LastIndexOf('.');
				extLength = filename.Length - filenameLength - 1;
			}
			return filenameLength > 0 && filenameLength <= FILENAME_MAX && !(extLength > FILEEXT_MAX);
		}

		/// <summary>
		/// Heap entries come from the static list, resources from AssetReader, and disk files from
		/// folder_ or from the absolute path. A missing entry returns null rather than throwing.
		/// </summary>
		public byte[] Read(string filename) {
			filename = Config.ConvertExtension (filename);
			try {
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					
					int n = _SearchHeapFile(filename);
					if (n != -1) {
						return (byte[])heapData_.ElementAt(n);
					}
					return null;
				} else if (media_ == MEDIA_RESOURCE){
					return AssetReader.GetData(filename);
				}
				else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {

					if (filename.Contains(":")) {
						if (!File.Exists(filename)) {
							return null;
						}
						return File.ReadAllBytes(filename);
					} else {
						if(this.Exists(filename)) {
							return File.ReadAllBytes(folder_.TrimEnd('/') + "/" + filename);
						}else{
							return null;
						}
					}
				}
			}catch (System.UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
			return null;
		}

		/// <summary>
		/// A heap write replaces the entry with the same name, or appends a name/data pair so both
		/// lists stay aligned by index. On disk, a null payload becomes an empty file and missing
		/// parent directories are created. A name ending in a separator only creates the directory.
		/// Resource media ignore writes.
		/// </summary>
		public void Write(string filename, byte[] data) {
			filename = Config.ConvertExtension (filename);
			try {
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					
	                int n = _SearchHeapFile(filename);
	                if(n != -1){
						
	                    heapData_.SetElementAt(data,n);
					}else{
	                    heapName_.AddElement(filename);
	                   	heapData_.AddElement(data);
	               	}
				}
				else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {
					if (data == null) {
						data = new byte[0];
					}
					string fname = folder_.TrimEnd('/') + "/" + filename;
					if (filename.Contains(":")) {
						fname = filename;
					}
					string parent = Path.GetDirectoryName(fname);
					if(!Directory.Exists(parent)){
						Directory.CreateDirectory(parent);
					}
					if(Path.GetFileName(fname).Length>0){
						File.WriteAllBytes(fname, data);
					}
				}
			}catch (System.UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
		}

		/// <summary>
		/// A name ending in a separator deletes that directory recursively; otherwise one file is
		/// deleted. A missing target is skipped silently, and resource media are ignored.
		/// </summary>
		public void Delete(string filename) {
			filename = Config.ConvertExtension (filename);
			try {
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					int n = _SearchHeapFile(filename);
					if (n != -1) {
						// Removes the same index from both lists to keep names and data paired.
						heapData_.RemoveElementAt(n);
						heapName_.RemoveElementAt(n);
					}
				}
				else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {
					if(filename.Contains(":")) {
						if(Path.GetFileName(filename).Length==0) {
							filename = Path.GetDirectoryName(filename);
							if(Directory.Exists(filename)) {
								Directory.Delete(filename, true);
							}
						}else{
							if(File.Exists(filename)) {
								File.Delete(filename);
							}
						}
					} else {
						if(Path.GetFileName(filename).Length==0) {
							if(this.Exists(filename)) {
								Directory.Delete(folder_.TrimEnd('/') + "/" + filename, true);
							}
						}else{
							if(this.Exists(filename)) {
								string fname = Path.GetDirectoryName(filename);
								// GetDirectoryName gives an empty string for a bare name, so no
								// slash is added in that case.
								if(fname.Length>0) fname += "/";
								fname += Path.GetFileName(filename);
								File.Delete(folder_.TrimEnd('/') + "/" +  fname);
							}
						}
					}
				}
			}catch (System.UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
		}
		
		/// <summary>
		/// On disk the parent directory must exist. A name ending in a separator then counts as
		/// present; otherwise the file itself must exist.
		/// </summary>
		public bool Exists(string filename) {
			filename = Config.ConvertExtension (filename);
			try {
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					return (_SearchHeapFile(filename) != -1);
				}
				else if (media_ == MEDIA_RESOURCE){
					return AssetReader.Exist(filename);
				}
				else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {
					string fname;
					fname = folder_.TrimEnd('/') + "/" + filename;
					if (filename.Contains(":")) {
						fname = filename;
					}
					if(!Directory.Exists(Path.GetDirectoryName(fname))){
						return false;
					}
					if(Path.GetFileName(fname).Length==0){
						return true;
					}
					return File.Exists(fname);
				}
			}catch (System.UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
			return false;
		}
		
		/// <summary>
		/// Returns the byte length, or -1 when the entry is missing or the medium matches no
		/// branch. A resource's size is found by loading the whole asset.
		/// </summary>
		public int GetSize(string filename) {
			filename = Config.ConvertExtension (filename);
			try {
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					int n = _SearchHeapFile(filename);
					if (n != -1) {
						return ((byte[])heapData_.ElementAt(n)).Length;
					}
				}else if (media_ == MEDIA_RESOURCE) {
					byte[] assetBundle = AssetReader.GetData(filename);
					if(assetBundle != null) {
						return assetBundle.Length;
					}
				}else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {

					if (filename.Contains(":")) {
						if (!File.Exists(filename)) {
							return -1;
						}
						FileInfo info = new FileInfo(filename);
						return (int)info.Length;
					} else {
						if(this.Exists(filename)) {
							FileInfo info = new FileInfo(folder_.TrimEnd('/') + "/" + filename);
							return (int)info.Length;
						}
					}
				}
			}catch (System.UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
			return -1;
		}

		/// <summary>
		/// Heap lists the stored names in insertion order, resources give null, and a missing disk
		/// folder gives an empty array.
		/// </summary>
		public string[] GetFiles() {
			try {
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					string[] values = new string[heapName_.Size()];
					for (int i=0;i<values.Length;i++) {
						values[i] = (string)heapName_.ElementAt(i);
					}
					return values;
				} else if (media_ == MEDIA_RESOURCE){
					return null;

				} else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {
					if(!Directory.Exists(folder_)) {
						return new string[0];
					}
					// The disk listing is recursive, and each path has folder_ and leading
					// separators stripped. For example, "base/files/sub/a.dat" under folder
					// "base/files" becomes "sub/a.dat".
					string[] files = Directory.GetFiles(folder_, "*.*", SearchOption.AllDirectories);
					for(int i=0;i<files.Length;i++) {
						int index = files[i].IndexOf(folder_);
						if(index != -1) {
							files[i] = files[i].Substring(index+folder_.Length);
						}
						files[i] = files[i].TrimStart('/','\\');
					}
					return files;
				}
			}catch (System.UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
			return null;
		}

		/// <summary>
		/// Returns the first index whose name compares equal under string.CompareTo, or -1. The
		/// same index addresses heapData_. The search is linear over every stored name.
		/// </summary>
		private int _SearchHeapFile(string filename) {
			filename = Config.ConvertExtension (filename);
			if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
				for (int i=0;i<heapName_.Size();i++) {
					if (filename.CompareTo((string)heapName_.ElementAt(i)) == 0) {
						return i;
					}
				}
			}
			return -1;
		}
		
		
		/// <summary>
		/// Parallel static lists shared by every heap instance: entry i of heapName_ names entry i
		/// of heapData_.
		/// </summary>
		private static Vector heapName_ = new Vector();
		private static Vector heapData_ = new Vector();
		
		/// <summary>
		/// Each static helper opens a fresh instance without an assembly name and closes it in
		/// finally, even when the operation throws.
		/// </summary>
		public static byte[] Read(int media, bool security, string filename) {
			filename = Config.ConvertExtension (filename);
			Storage rms = null;
			try {
				rms = Storage.Open(media, security);
				return rms.Read(filename);
			} finally {
				if (rms != null)
					rms.Close();
				rms = null;
			}
		}

		public static void Write(int media, bool security, string filename, byte[] data) {
			filename = Config.ConvertExtension (filename);
			Storage rms = null;
			try {
				rms = Storage.Open(media, security);
				rms.Write(filename, data);
			} finally {
				if (rms != null)
					rms.Close();
				rms = null;
			}
		}

		/// <summary>
		/// Exists and Delete open the medium with security set to false.
		/// </summary>
		public static bool Exists(int media, string filename) {
			filename = Config.ConvertExtension (filename);
			Storage rms = null;
			try {
				rms = Storage.Open(media, false);
				return rms.Exists(filename);
			} finally {
				if (rms != null)
					rms.Close();
				rms = null;
			}
		}

		public static void Delete(int media, string filename) {
			filename = Config.ConvertExtension (filename);
			Storage rms = null;
			try {
				rms = Storage.Open(media, false);
				rms.Delete(filename);
			} finally {
				if (rms != null)
					rms.Close();
				rms = null;
			}
		}
	}
}
