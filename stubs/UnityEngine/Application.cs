// Stand-in for the Unity engine: Application. dataPath is the game's 001_form folder (found by
// walking up from the working folder and the program's folder), persistentDataPath is the save
// folder the host sets.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
	}

	public static class Application
	{
		private static string dataPath_;
		private static string persistentDataPath_;

		public static string unityVersion { get { return "2019.4.40f1"; } }

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

		public static int targetFrameRate { get; set; } = -1;

		public static bool isPlaying { get { return true; } }

		public static string dataPath
		{
			get
			{
				if (dataPath_ == null)
				{
					dataPath_ = FindDataPath(Directory.GetCurrentDirectory()) ?? FindDataPath(AppContext.BaseDirectory) ?? Path.Combine(Directory.GetCurrentDirectory(), "001_form");
				}
				return dataPath_;
			}
			set { dataPath_ = value; }
		}

		public static string persistentDataPath
		{
			get
			{
				if (persistentDataPath_ == null)
				{
					persistentDataPath = "save";
				}
				return persistentDataPath_;
			}
			set
			{
				persistentDataPath_ = Path.GetFullPath(value).Replace('\\', '/');
				Directory.CreateDirectory(persistentDataPath_);
			}
		}

		/// <summary>
		/// There is no browser here: the address is written to the console.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
		}

		private static string FindDataPath(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string path = Path.Combine(d.FullName, "001_form");
				if (Directory.Exists(path))
				{
					return path.Replace('\\', '/');
				}
			}
			return null;
		}
	}
}
