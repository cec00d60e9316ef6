/*
 * Forwards each call to UnityEngine.PlayerPrefs after passing every key through GetKey. GetKey
 * prefixes the key with the configured root folder, or with a fixed root_ prefix in
 * multiple-package mode.
 */
using System;
using UnityEngine;
using bririlin.common.cfg;

namespace bririlin.unity.io {
public sealed class PlayerPrefs
{
	public static void DeleteAll() {
		// Clearing the whole store would erase keys under every prefix, so this throws in
		// multiple-package mode.
		if(Config.MULTIPLE_PACKAGE) {
			throw new System.Exception("DeleteAll は使えません。");
		}
		UnityEngine.PlayerPrefs.DeleteAll();
	}

	public static void DeleteKey(string key) {
		UnityEngine.PlayerPrefs.DeleteKey(GetKey(key));
	}

	public static float GetFloat(string key) {
		return UnityEngine.PlayerPrefs.GetFloat(GetKey(key));
	}

	public static float GetFloat(string key, float defaultValue) {
		return UnityEngine.PlayerPrefs.GetFloat(GetKey(key), defaultValue);
	}

	public static int GetInt(string key) {
		return UnityEngine.PlayerPrefs.GetInt(GetKey(key));
	}

	public static int GetInt(string key, int defaultValue) {
		return UnityEngine.PlayerPrefs.GetInt(GetKey(key), defaultValue);
	}

	public static string GetString(string key) {
		return UnityEngine.PlayerPrefs.GetString(GetKey(key));
	}

	public static string GetString(string key, string defaultValue) {
		return UnityEngine.PlayerPrefs.GetString(GetKey(key), defaultValue);
	}

	public static bool HasKey(string key) {
		return UnityEngine.PlayerPrefs.HasKey(GetKey(key));
	}

	public static void Save() {
		UnityEngine.PlayerPrefs.Save();
	}

	public static void SetFloat(string key, float value) {
		UnityEngine.PlayerPrefs.SetFloat(GetKey(key), value);
	}

	public static void SetInt(string key, int value) {
		UnityEngine.PlayerPrefs.SetInt(GetKey(key), value);
	}

	public static void SetString(string key, string value) {
		UnityEngine.PlayerPrefs.SetString(GetKey(key), value);
	}

	private static string GetKey(string key) {
		// Slashes in ROOT_FOLDER become underscores. For example, root "game/" and key "score"
		// give "game_score". A non-empty ROOT_FOLDER takes priority over the multiple-package
		// prefix.
		if(Config.ROOT_FOLDER.Length > 0) {
			return Config.ROOT_FOLDER.Replace("/", "_") + key;
		}
		if(Config.MULTIPLE_PACKAGE) {
			return "root_" + key;
		}
		return key;
	}

}
}
