// Stand-in for the Unity engine: PlayerPrefs, kept in the file PlayerPrefs.txt in
// Application.persistentDataPath, one "type key value" line each (key and value escaped).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> prefs_;
		private static string loadedFrom_;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		// Loaded on first use and again when the save folder changes.
		private static Dictionary<string, object> Prefs
		{
			get
			{
				string path = FilePath;
				// Pointing persistentDataPath at another folder drops every unsaved change and
				// reads that folder's file instead; Unity keeps one store for the whole run.
				if (prefs_ == null || loadedFrom_ != path)
				{
					prefs_ = new Dictionary<string, object>();
					loadedFrom_ = path;
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
						{
							string[] parts = line.Split(' ');
							if (parts.Length != 3)
							{
								continue;
							}
							string key = Uri.UnescapeDataString(parts[1]);
							string value = Uri.UnescapeDataString(parts[2]);
							switch (parts[0])
							{
								case "int":
									prefs_[key] = int.Parse(value, CultureInfo.InvariantCulture);
									break;
								case "float":
									prefs_[key] = float.Parse(value, CultureInfo.InvariantCulture);
									break;
								default:
									prefs_[key] = value;
									break;
							}
						}
					}
				}
				return prefs_;
			}
		}

		public static void DeleteAll()
		{
			Prefs.Clear();
		}

		public static void DeleteKey(string key)
		{
			Prefs.Remove(key);
		}

		public static bool HasKey(string key)
		{
			return Prefs.ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Prefs[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Prefs[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Prefs[key] = value ?? "";
		}

		/// <summary>
		/// Writes every key to the file.
		/// </summary>
		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> e in Prefs)
			{
				string type = e.Value is int ? "int" : e.Value is float ? "float" : "string";
				string value = Convert.ToString(e.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append(' ').Append(Uri.EscapeDataString(e.Key)).Append(' ').Append(Uri.EscapeDataString(value)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
		}
	}
}
