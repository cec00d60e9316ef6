/*
 * Reads and changes Unity editor and engine settings by name through ReflectionUtil, so the same
 * code can call APIs that differ between Unity versions. Each member asks CheckUnityVersion
 * whether the running version is at or above a threshold, then calls either the newer or the older
 * member. The threshold is 5.6.4 for player and build settings and 2018.1.0 for screenshots and
 * image conversion. Integer arguments become the matching UnityEditor enum values through
 * ReflectionUtil.GetEnum before the call.
 */
using System;
using System.Text.RegularExpressions;

using UnityEngine;

namespace bririlin.unity.util {
public static class UnityUtil {

	/// <summary>
	/// Integer values passed to ReflectionUtil.GetEnum for BuildTargetGroup and BuildTarget, and
	/// compared against osVersion for the iOS target version.
	/// </summary>
	private const int BUILD_TARGET_GROUP_IOS = 4;
	private const int BUILD_TARGET_GROUP_ANDROID = 7;
	private const int BUILD_TARGET_GROUP_SWITCH = 27;
	private const int BUILD_TARGET_IOS = 9;
	private const int BUILD_TARGET_ANDROID = 13;
	private const int BUILD_TARGET_SWITCH = 38;
	private const int IOS_TARGET_OS_VERSION_7_0 = 24;
	
	/// <summary>
	/// From 5.6.4 on, the identifier is read and written through applicationIdentifier; earlier
	/// versions use bundleIdentifier.
	/// </summary>
	public static string bundleIdentifier {
		get {
			if (CheckUnityVersion("5.6.4")) {
				return ReflectionUtil.GetValue<string>(
						"UnityEditor.PlayerSettings",
						"applicationIdentifier");
			}
			return ReflectionUtil.GetValue<string>("UnityEditor.PlayerSettings", "bundleIdentifier");
		}
		set {
			if (CheckUnityVersion("5.6.4")) {
				ReflectionUtil.SetValue(
						"UnityEditor.PlayerSettings",
						"applicationIdentifier",
						(object)value);
				return;
			}
			ReflectionUtil.SetValue("UnityEditor.PlayerSettings", "bundleIdentifier", (object)value);
		}
	}

	/// <summary>
	/// From 5.6.4 on, the flag is PlayerSettings.SplashScreen.show instead of
	/// showUnitySplashScreen.
	/// </summary>
	public static bool showUnitySplashScreen {
		get {
			if (CheckUnityVersion("5.6.4")) {
				return ReflectionUtil.GetValue<bool>(
						"UnityEditor.PlayerSettings.SplashScreen",
						"show");
			}
			return ReflectionUtil.GetValue<bool>("UnityEditor.PlayerSettings", "showUnitySplashScreen");
		}
		set {
			if (CheckUnityVersion("5.6.4")) {
				ReflectionUtil.SetValue(
						"UnityEditor.PlayerSettings.SplashScreen",
						"show",
						(object)value);
				return;
			}
			ReflectionUtil.SetValue("UnityEditor.PlayerSettings", "showUnitySplashScreen", (object)value);
		}
	}
	
	/// <summary>
	/// Write-only; from 5.6.4 on it calls SetApplicationIdentifier for the iOS build target group.
	/// </summary>
	public static string iPhoneBundleIdentifier {
		set {
			if (CheckUnityVersion("5.6.4")) {
				ReflectionUtil.Invoke(
						"UnityEditor.PlayerSettings",
						"SetApplicationIdentifier",
						new object[]{
							ReflectionUtil.GetEnum("UnityEditor.BuildTargetGroup", BUILD_TARGET_GROUP_IOS),
							value});
				return;
			}
			ReflectionUtil.SetValue("UnityEditor.PlayerSettings", "iPhoneBundleIdentifier", (object)value);
		}
	}
	
	public static string AndroidBundleIdentifier {
		get {
			if (CheckUnityVersion("5.6.4")) {
				return ReflectionUtil.Invoke<string>(
						"UnityEditor.PlayerSettings",
						"GetApplicationIdentifier",
						new object[]{
							ReflectionUtil.GetEnum(
								"UnityEditor.BuildTargetGroup",
								BUILD_TARGET_GROUP_ANDROID)});
			}
			// Before 5.6.4 this returns the shared bundleIdentifier rather than an
			// Android-specific value.
			return ReflectionUtil.GetValue<string>("UnityEditor.PlayerSettings", "bundleIdentifier");
		}
	}
	
	public static long GetMonoHeapSize() {
		return 0;
	}
	
	public static long GetMonoUsedSize() {
		return 0;
	}
	
	static public void SetScriptingBackend(int targetGroup, int scriptingImplementation) {
		if (CheckUnityVersion("5.6.4")) {
			ReflectionUtil.Invoke(
					"UnityEditor.PlayerSettings",
					"SetScriptingBackend",
					new object[]{
						ReflectionUtil.GetEnum("UnityEditor.BuildTargetGroup", targetGroup),
						ReflectionUtil.GetEnum("UnityEditor.ScriptingImplementation", scriptingImplementation)
					});
			return;
		}
		// Older versions set the backend as the integer property ScriptingBackend for the given
		// target group.
		ReflectionUtil.Invoke(
				"UnityEditor.PlayerSettings",
				"SetPropertyInt",
				new object[]{
				"ScriptingBackend",
				scriptingImplementation,
				ReflectionUtil.GetEnum("UnityEditor.BuildTargetGroup", targetGroup)});
	}
	
	static public void SwitchActiveBuildTarget(int buildTarget) {
		if (CheckUnityVersion("5.6.4")) {
			// The newer call also takes a target group: iOS, Android and Switch targets map to
			// their groups, and any other target keeps -1.
			int targetGroup = -1;
			if (buildTarget == BUILD_TARGET_IOS) {
				targetGroup = BUILD_TARGET_GROUP_IOS;
			}
			if (buildTarget == BUILD_TARGET_ANDROID) {
				targetGroup = BUILD_TARGET_GROUP_ANDROID;
			}
			if (buildTarget == BUILD_TARGET_SWITCH) {
				targetGroup = BUILD_TARGET_GROUP_SWITCH;
			}
			ReflectionUtil.Invoke(
					"UnityEditor.EditorUserBuildSettings", 
					"SwitchActiveBuildTarget", 
					new object[]{
						ReflectionUtil.GetEnum("UnityEditor.BuildTargetGroup", targetGroup),
						ReflectionUtil.GetEnum("UnityEditor.BuildTarget", buildTarget)
					});
			return;
		}
		ReflectionUtil.Invoke(
				"UnityEditor.EditorUserBuildSettings",
				"SwitchActiveBuildTarget",
				new object[]{ReflectionUtil.GetEnum("UnityEditor.BuildTarget", buildTarget)});
	}
	
	static public void SetiPhoneTargetOSVersion(int targetGroup, int osVersion) {
		if (CheckUnityVersion("5.6.4")) {
			// Only the 7.0 constant selects "7.0"; every other osVersion sets "8.0" on 5.6.4 and
			// later.
			string targetOSVersion = "8.0";
			if (osVersion == IOS_TARGET_OS_VERSION_7_0) {
				targetOSVersion = "7.0";
			}
			ReflectionUtil.SetValue(
					"UnityEditor.PlayerSettings.iOS",
					"targetOSVersionString",
					(object)targetOSVersion);
			return;
		}
		ReflectionUtil.SetValue(
				"UnityEditor.PlayerSettings.iOS",
				"targetOSVersion",
				ReflectionUtil.GetEnum("UnityEditor.iOSTargetOSVersion", osVersion));
	}
	
	/// <summary>
	/// Returns true after setting the architecture on 5.6.4 and later; on earlier versions it does
	/// nothing and returns false.
	/// </summary>
	static public bool SetArchitecture(int targetGroup, int architecture) {
		if (CheckUnityVersion("5.6.4")) {
			ReflectionUtil.Invoke(
					"UnityEditor.PlayerSettings", 
					"SetArchitecture", 
					new object[]{
						ReflectionUtil.GetEnum("UnityEditor.BuildTargetGroup", targetGroup), 
						architecture
					});
		} else {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// From 2018.1.0 on, the capture goes through ScreenCapture instead of Application.
	/// </summary>
	public static void CaptureScreenshot(string path) {
		if (CheckUnityVersion("2018.1.0")) {
			ReflectionUtil.Invoke("UnityEngine.ScreenCapture", "CaptureScreenshot", new object[]{path});
			return;
		}
		ReflectionUtil.Invoke("UnityEngine.Application", "CaptureScreenshot", new object[]{path});
	}
	
	/// <summary>
	/// From 2018.1.0 on, this calls the static ImageConversion.EncodeToPNG; earlier versions call
	/// the texture's own instance method.
	/// </summary>
	public static byte[] EncodeToPNG(Texture2D tex) {
		if (CheckUnityVersion("2018.1.0")) {
			return ReflectionUtil.Invoke<byte[]>("UnityEngine.ImageConversion", "EncodeToPNG", new object[]{tex});
		}
		return ReflectionUtil.Invoke<byte[]>(tex, "EncodeToPNG", (object[])null);
	}
	
	/// <summary>
	/// Same split as EncodeToPNG: the static ImageConversion.LoadImage from 2018.1.0 on, and the
	/// texture's own LoadImage before that.
	/// </summary>
	public static bool LoadImage(Texture2D tex, byte[] data) {
		if (CheckUnityVersion("2018.1.0")) {
			return ReflectionUtil.Invoke<bool>("UnityEngine.ImageConversion", "LoadImage", new object[]{tex, data});
		}
		return ReflectionUtil.Invoke<bool>(tex, "LoadImage", new object[]{data});
	}
	
	/// <summary>
	/// e.g. 2017.3.0f1 -> CheckUnityVersion("2017.3.0") : true
	/// </summary>
	public static bool CheckUnityVersion(string version) {
		// Keeps only the leading digits and dots, so "5.6.4f1" becomes the parts 5, 6 and 4.
		string[] versions = Regex.Match(Application.unityVersion.Trim(), @"^[0-9.]+").Value.Split(new[]{'.'});
		string[] gives = Regex.Match(version.Trim(), @"^[0-9.]+").Value.Split(new[]{'.'});

		// Compares part by part as integers, and the first difference decides: 2017.3.0 against
		// 5.6.4 is true at 2017 > 5, and 5.6.1 against 5.6.4 is false at 1 < 4. An empty or
		// non-numeric part makes int.Parse throw.
		for (int i = 0; i < versions.Length && i < gives.Length; i++) {
			if (int.Parse(versions[i]) > int.Parse(gives[i])) {
				return true;
			}
			if (int.Parse(versions[i]) < int.Parse(gives[i])) {
				return false;
			}
		}
		// Parts that are equal over their shared length count as at least the given version, so
		// 5.6 against 5.6.4 is also true.
		return true;
	}
}
}
