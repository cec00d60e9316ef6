/*
 * Lets a host Unity application swap which assembly's Main component runs on the "main" or "Main"
 * GameObject. It also lets the host call into other assemblies' container plugins, or into its own
 * root plugin, while Config.ROOT_FOLDER, RecordStore and the Encrypter key are temporarily
 * redirected. Boot tears down offscreens and shared resources, and sets Config flags from
 * BootFlags. It also records the host's original component type, so that an empty assembly name
 * returns to it. Calls into another assembly go through BeginContainerPlugin and must be paired
 * with EndAssemblyCall in a finally block, which restores the saved root folder and key.
 * Static-field snapshots of an assembly can be stored in assemblyTable_ and written back later,
 * and most public entry points run their work on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using java.io;
using bririlin.common.cfg;
using bririlin.unity.graphics;
using bririlin.unity.io;
using bririlin.unity.plugin;
using bririlin.unity.util;
using UnityEngine;

namespace bririlin.unity.ui
{
	public class ApplicationManager
	{
		/// <summary>
		/// Snapshot of the static field values of every type in one assembly, keyed by type name
		/// and then field name. BackupStaticFields builds it and RestoreStaticFields reads it.
		/// </summary>
		private class AssemblyData
		{
			public class TypeData
			{
				public string Name;

				public Dictionary<string, object> Fields = new Dictionary<string, object>();

				public TypeData(Type type)
				{
					Name = type.Name;
					// Static plus FlattenHierarchy also returns public and protected static fields
					// declared on base types.
					FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
					foreach (FieldInfo fieldInfo in fields)
					{
						// Constants and readonly fields are skipped, since they cannot be set
						// back. AndroidJavaObject and AndroidJavaClass fields are skipped unless
						// APPLI_TYPE is 2 outside the editor.
						if (!fieldInfo.IsLiteral && !fieldInfo.IsInitOnly && ((Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR) || fieldInfo.FieldType != typeof(AndroidJavaObject)) && ((Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR) || fieldInfo.FieldType != typeof(AndroidJavaClass)))
						{
							try
							{
								object value = fieldInfo.GetValue(null);
								// Arrays are copied through CopyValue, but other reference objects
								// are kept as the same reference, so later changes inside such an
								// object are not undone by a restore.
								Fields[fieldInfo.Name] = CopyValue(value);
							}
							catch (Exception t)
							{
								// A field whose read throws is logged and left out of the
								// snapshot, so a restore leaves it unchanged.
								Log.Info(t);
							}
						}
					}
				}
			}

			public string Name;

			public Dictionary<string, TypeData> Types = new Dictionary<string, TypeData>();

			public AssemblyData(Assembly assembly)
			{
				Name = assembly.FullName;
				Type[] types = assembly.GetTypes();
				foreach (Type type in types)
				{
					// Keyed by the short type name, so two types sharing a name in different
					// namespaces collapse into one entry, and the last one enumerated wins.
					Types[type.Name] = new TypeData(type);
				}
			}
		}

		/// <summary>
		/// Component type of the host's IApplication, captured on the first boot into another
		/// assembly. While it is null, booting back to root does nothing past the teardown.
		/// </summary>
		private static Type firstEntry_;

		private static Assembly currentAssembly_;

		private static string currentAssemblyName_;

		private static int bootArg_;

		private static BootFlags bootFlag_;

		private static IRootPlugin rootPlugin_;

		/// <summary>
		/// Single slot filled by BeginContainerPlugin and read by EndAssemblyCall; a second Begin
		/// before its End would overwrite it.
		/// </summary>
		private static string rootFolderBackup_;

		/// <summary>
		/// Per-assembly encryption keys; the first registration for a name is kept.
		/// </summary>
		private static Dictionary<string, SecureByteArray> encryptionKeyTable_;

		private static Dictionary<string, AssemblyData> assemblyTable_;

		/// <summary>
		/// True until Boot loads another assembly, and true again after booting back to root.
		/// </summary>
		public static bool IsRootApplication => currentAssembly_ == null;

		public static Assembly Current => currentAssembly_;

		public static string currentAssemblyName => currentAssemblyName_;

		public static int BootArg => bootArg_;

		public static BootFlags BootFlag => bootFlag_;

		static ApplicationManager()
		{
			assemblyTable_ = new Dictionary<string, AssemblyData>();
			currentAssemblyName_ = "Assembly-CSharp";
			rootFolderBackup_ = "";
			encryptionKeyTable_ = new Dictionary<string, SecureByteArray>();
		}

		/// <summary>
		/// With no argument this checks the host assembly; snapshots are matched by assembly full
		/// name.
		/// </summary>
		public static bool CheckBackupedStaticFields(Assembly asm = null)
		{
			if (asm == null)
			{
				asm = Assembly.Load("Assembly-CSharp");
			}
			return assemblyTable_.ContainsKey(asm.FullName);
		}

		internal static void BackupStaticFields(Assembly asm = null)
		{
			if (asm == null)
			{
				asm = Assembly.Load("Assembly-CSharp");
			}
			// Replaces any earlier snapshot of the same assembly.
			assemblyTable_[asm.FullName] = new AssemblyData(asm);
		}

		/// <summary>
		/// Writes back only fields that exist in both the snapshot and the live types; anything
		/// else is left as is. Values are copied again so the snapshot's arrays stay untouched and
		/// can be restored repeatedly.
		/// </summary>
		internal static void RestoreStaticFields(Assembly asm = null)
		{
			if (asm == null)
			{
				asm = Assembly.Load("Assembly-CSharp");
			}
			if (!assemblyTable_.ContainsKey(asm.FullName))
			{
				return;
			}
			AssemblyData assemblyData = assemblyTable_[asm.FullName];
			Type[] types = asm.GetTypes();
			foreach (Type type in types)
			{
				if (!assemblyData.Types.TryGetValue(type.Name, out var typeData))
				{
					continue;
				}
				FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
				foreach (FieldInfo fieldInfo in fields)
				{
					// Same filter as in TypeData, negated, so the restored fields match the
					// captured ones.
					if (fieldInfo.IsLiteral || fieldInfo.IsInitOnly || ((Config.APPLI_TYPE != 2 || Config.UNITY_EDITOR) && fieldInfo.FieldType == typeof(AndroidJavaObject)) || ((Config.APPLI_TYPE != 2 || Config.UNITY_EDITOR) && fieldInfo.FieldType == typeof(AndroidJavaClass)))
					{
						continue;
					}
					if (typeData.Fields.TryGetValue(fieldInfo.Name, out var fieldValue))
					{
						try
						{
							fieldInfo.SetValue(null, CopyValue(fieldValue));
						}
						catch (Exception t)
						{
							Log.Info(t);
						}
					}
				}
			}
		}

		/// <summary>
		/// For an array, builds a new array of the same element type and length, and fills it with
		/// copies of each element. The recursion means jagged arrays are copied at every level: an
		/// int[][] of {{1,2},{3}} yields a new outer array holding new inner arrays. Any non-array
		/// value is returned as it is.
		/// </summary>
		private static object CopyValue(object o)
		{
			if (o == null)
			{
				return null;
			}
			Type type = o.GetType();
			if (type.IsArray)
			{
				Type elementType = type.GetElementType();
				Array source = o as Array;
				Array copy = Array.CreateInstance(elementType, source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(CopyValue(source.GetValue(i)), i);
				}
				return copy;
			}
			return o;
		}

		/// <summary>
		/// Ignores null, blank or already-registered names. Otherwise it creates the assembly's
		/// container plugin and stores its key. Any change that call makes to the global Encrypter
		/// key is undone by the surrounding backup and restore.
		/// </summary>
		public static void RegisterEncryptionKey(string assemblyName)
		{
			if (assemblyName == null || assemblyName.Trim().Length <= 0 || encryptionKeyTable_.ContainsKey(assemblyName))
			{
				return;
			}
			IContainerPlugin containerPlugin = GetContainerPlugin(assemblyName);
			if (containerPlugin == null)
			{
				return;
			}
			Encrypter.BackupKey();
			try
			{
				encryptionKeyTable_.Add(assemblyName, containerPlugin.GetEncryptionKey());
			}
			finally
			{
				Encrypter.RestoreKey();
			}
		}

		/// <summary>
		/// Registers a caller-supplied key under the same guards, without loading a plugin; an
		/// existing name is silently kept.
		/// </summary>
		public static void RegisterEncryptionKey(string assemblyName, SecureByteArray key)
		{
			if (assemblyName != null && assemblyName.Trim().Length > 0 && !encryptionKeyTable_.ContainsKey(assemblyName))
			{
				encryptionKeyTable_.Add(assemblyName, key);
			}
		}

		public static SecureByteArray GetEncryptionKey(string assemblyName)
		{
			if (!encryptionKeyTable_.ContainsKey(assemblyName))
			{
				return null;
			}
			return encryptionKeyTable_[assemblyName];
		}

		/// <summary>
		/// Reverse lookup by byte content. It returns the first matching name in dictionary
		/// enumeration order, or null if none matches.
		/// </summary>
		public static string SearchKeyAssembly(SecureByteArray key)
		{
			foreach (KeyValuePair<string, SecureByteArray> item in encryptionKeyTable_)
			{
				if (item.Value.ToArray().SequenceEqual(key.ToArray()))
				{
					return item.Key;
				}
			}
			return null;
		}

		public static void Boot(string assemblyName, BootFlags bootFlags = BootFlags.Default)
		{
			// Boots with argument 0.
			Boot(assemblyName, 0, bootFlags);
		}

		public static void Boot(string assemblyName, int arg, BootFlags bootFlags = BootFlags.Default)
		{
			// Everything runs on the UI thread. A null or empty name means returning to the host
			// and adds BackToRoot to the flags.
			IApplication.GetCurrentApp().RunOnUiThread(delegate
			{
				GameObject gameObject = GameObject.Find("main") ?? GameObject.Find("Main");
				if (gameObject == null)
				{
					throw new Exception("名前が「main」または「Main」の GameObject が見つかりません。");
				}
				if (assemblyName == null || assemblyName.Length <= 0)
				{
					bootFlags |= BootFlags.BackToRoot;
				}
				bootArg_ = arg;
				bootFlag_ = bootFlags;
				// Offscreen components are disposed and destroyed before the switch, so none carry
				// over into the next application.
				Offscreen[] offscreens = UnityEngine.Object.FindObjectsOfType<Offscreen>();
				foreach (Offscreen offscreen in offscreens)
				{
					offscreen.Dispose();
					UnityEngine.Object.Destroy(offscreen);
				}
				GameObject offscreenObject = GameObject.Find("Offscreen(Clone)");
				if (offscreenObject != null)
				{
					UnityEngine.Object.Destroy(offscreenObject);
				}
				// On the root path, an early return still leaves bootArg_ and bootFlag_ updated
				// and the offscreens removed.
				if (assemblyName == null || assemblyName.Length <= 0)
				{
					if (firstEntry_ == null)
					{
						return;
					}
					// The current application component is destroyed and shared resources are
					// released before the host component is added back with a reset Config.
					UnityEngine.Object.Destroy(gameObject.GetComponent<IApplication>());
					ReleaseAllResource();
					Config.ROOT_FOLDER = "";
					currentAssembly_ = null;
					currentAssemblyName_ = "Assembly-CSharp";
					Config.TRIAL_VERSION = false;
					gameObject.AddComponent(firstEntry_);
				}
				else
				{
					Assembly assembly = Assembly.Load(assemblyName);
					if (assembly == null)
					{
						throw new Exception("「" + assemblyName + "」のDLLが見つかりません。");
					}
					if (firstEntry_ == null)
					{
						// Captured only once, so booting from one child assembly into another
						// still returns to the host type.
						firstEntry_ = gameObject.GetComponent<IApplication>().GetType();
					}
					UnityEngine.Object.Destroy(gameObject.GetComponent<IApplication>());
					ReleaseAllResource();
					// The child's files and records resolve under "<name>/".
					Config.ROOT_FOLDER = assemblyName + "/";
					currentAssembly_ = assembly;
					currentAssemblyName_ = assemblyName;
					// "main.Main" is tried first, then a lowercased prefix; for example, "Puzzle"
					// tries "main.Main" and then "puzzle.main.Main".
					Type type = assembly.GetType("main.Main") ?? assembly.GetType(assemblyName.ToLower() + ".main.Main");
					if (type == null)
					{
						throw new Exception("「" + assemblyName + "」の Main クラスが見つかりません。");
					}
					gameObject.AddComponent(type);
					Config.REGIST_ENABLE = false;
					// With Trial|AdMob both flags become true; REGIST_ENABLE is always turned off
					// for child applications.
					Config.TRIAL_VERSION = BootFlagsExtension.HasFlag(bootFlags, BootFlags.Trial);
					Config.ADMOB_ENABLE = BootFlagsExtension.HasFlag(bootFlags, BootFlags.AdMob);
				}
				// Reached on both branches, except for the early root return.
				AssetReader.filelist_ = new Dictionary<string, bool>();
			}, true);
		}

		public static Dictionary<string, object> GetGamePlayData(string assemblyName, params string[] args)
		{
			return (Dictionary<string, object>)IApplication.GetCurrentApp().RunOnUiThread(delegate
			{
				// Returns null without touching shared state if the assembly has no container
				// plugin; otherwise the call is bracketed by Begin and EndAssemblyCall.
				IContainerPlugin containerPlugin = BeginContainerPlugin(assemblyName);
				if (containerPlugin == null)
				{
					return null;
				}
				try
				{
					return containerPlugin.GetGamePlayData(args);
				}
				finally
				{
					EndAssemblyCall();
				}
			}, true);
		}

		/// <summary>
		/// Output layout: an int record count, then each record written through StreamUtil.Write
		/// with true. WriteSystemRecord parses this same layout.
		/// </summary>
		public static byte[] ReadSystemRecord(string assemblyName)
		{
			return (byte[])IApplication.GetCurrentApp().RunOnUiThread(delegate
			{
				if (BeginContainerPlugin(assemblyName) == null)
				{
					return null;
				}
				RecordStore recordStore = null;
				try
				{
					using ByteArrayOutputStream byteArrayOutputStream = new ByteArrayOutputStream();
					byte[] authmode = null;
					if (encryptionKeyTable_.ContainsKey(assemblyName))
					{
						// The registered key, if any, becomes the store's authmode; otherwise null
						// is passed.
						authmode = (byte[])encryptionKeyTable_[assemblyName];
					}
					recordStore = RecordStore.OpenRecordStore(0, assemblyName, authmode);
					int numRecords = recordStore.GetNumRecords();
					StreamUtil.WriteInt(byteArrayOutputStream, numRecords);
					for (int i = 0; i < numRecords; i++)
					{
						byte[] record = null;
						try
						{
							record = recordStore.ReadRecord(i);
						}
						catch (IllegalFileException)
						{
							// When a record fails to decode, each registered key is set on
							// Encrypter in turn until one reads it, and that key's assembly is
							// logged. That key then stays set for the following records until
							// EndAssemblyCall restores the original.
							foreach (KeyValuePair<string, SecureByteArray> item in encryptionKeyTable_)
							{
								Encrypter.SetEncryptionKey((byte[])item.Value);
								try
								{
									record = recordStore.ReadRecord(i);
								}
								catch
								{
									continue;
								}
								Log.Info($"[ApplicationManager.ReadSystemRecord] {assemblyName}「{item.Key}」の暗号化キーが適用されていました。");
								break;
							}
						}
						if (record == null)
						{
							// No key worked, so the whole read fails rather than returning a
							// partial list.
							throw new IllegalFileException();
						}
						StreamUtil.Write(byteArrayOutputStream, record, true);
					}
					return byteArrayOutputStream.ToByteArray();
				}
				finally
				{
					// The store is closed before EndAssemblyCall changes the root folder and key
					// back.
					if (recordStore != null)
					{
						recordStore.CloseRecordStore();
						recordStore = null;
					}
					EndAssemblyCall();
				}
			}, true);
		}

		/// <summary>
		/// Inverse of ReadSystemRecord. The first int gives n, and records 0 to n-1 are written
		/// from the following length-prefixed blocks.
		/// </summary>
		public static void WriteSystemRecord(string assemblyName, byte[] data)
		{
			IApplication.GetCurrentApp().RunOnUiThread(delegate
			{
				if (BeginContainerPlugin(assemblyName) != null)
				{
					RecordStore recordStore = null;
					byte[] authmode = null;
					if (encryptionKeyTable_.ContainsKey(assemblyName))
					{
						authmode = (byte[])encryptionKeyTable_[assemblyName];
					}
					try
					{
						recordStore = RecordStore.OpenRecordStore(0, assemblyName, authmode);
						using (ByteArrayInputStream byteArrayInputStream = new ByteArrayInputStream(data))
						{
							int numRecords = StreamUtil.ReadInt(byteArrayInputStream);
							for (int i = 0; i < numRecords; i++)
							{
								recordStore.WriteRecord(i, StreamUtil.Read(byteArrayInputStream, true));
							}
						}
					}
					finally
					{
						if (recordStore != null)
						{
							recordStore.CloseRecordStore();
							recordStore = null;
						}
						EndAssemblyCall();
					}
				}
			}, true);
		}

		/// <summary>
		/// Switches ROOT_FOLDER to "&lt;name&gt;/", or to "" for null, blank or the host name, and
		/// reruns RecordStore.Setup so store paths follow it. It then sets the registered key, or
		/// the plugin's own key. It returns null before changing anything, so callers skip
		/// EndAssemblyCall in that case.
		/// </summary>
		private static IContainerPlugin BeginContainerPlugin(string assemblyName)
		{
			IContainerPlugin containerPlugin = GetContainerPlugin(assemblyName);
			if (containerPlugin == null)
			{
				return null;
			}
			rootFolderBackup_ = Config.ROOT_FOLDER;
			Config.ROOT_FOLDER = ((assemblyName != null && assemblyName.Trim().Length != 0 && !(assemblyName == "Assembly-CSharp")) ? (assemblyName + "/") : "");
			RecordStore.Setup();
			Encrypter.BackupKey();
			Encrypter.SetEncryptionKey((byte[])(encryptionKeyTable_.ContainsKey(assemblyName) ? encryptionKeyTable_[assemblyName] : containerPlugin.GetEncryptionKey()));
			return containerPlugin;
		}

		/// <summary>
		/// Must follow every non-null BeginContainerPlugin; it undoes the root folder, store setup
		/// and key changes.
		/// </summary>
		private static void EndAssemblyCall()
		{
			Config.ROOT_FOLDER = rootFolderBackup_;
			RecordStore.Setup();
			Encrypter.RestoreKey();
		}

		/// <summary>
		/// Load failures are logged and give null. The first exported concrete class implementing
		/// IContainerPlugin, in GetExportedTypes order, is instantiated fresh on each call through
		/// its parameterless constructor.
		/// </summary>
		private static IContainerPlugin GetContainerPlugin(string assemblyName)
		{
			Assembly assembly = null;
			try
			{
				assembly = Assembly.Load(assemblyName);
			}
			catch (Exception e)
			{
				Log.Error($"[ApplicationManager.GetContainerPlugin] アセンブリ {assemblyName} の読み込みに失敗しました。", e);
				return null;
			}
			Type type = (from exportedType in assembly.GetExportedTypes()
						 where exportedType.IsClass && !exportedType.IsAbstract && exportedType.GetInterfaces().FirstOrDefault((Type t) => t == typeof(IContainerPlugin)) != null
						 select exportedType)?.FirstOrDefault();
			if (type == null)
			{
				Log.Info($"[ApplicationManager.GetContainerPlugin] {assemblyName} に IContainerPlugin を実装したクラスが見つかりません。");
				return null;
			}
			IContainerPlugin containerPlugin = Activator.CreateInstance(type) as IContainerPlugin;
			if (containerPlugin == null)
			{
				Log.Info($"[ApplicationManager.GetContainerPlugin] {assemblyName} のコンテナプラグインメソッドの呼び出しに失敗しました。\r\n{assemblyName} のコンテナプラグインクラスの生成に失敗しました。");
				return null;
			}
			return containerPlugin;
		}

		/// <summary>
		/// Runs func on the UI thread with ROOT_FOLDER set to "". The folder, store setup and
		/// Encrypter key are restored in finally even if func throws; func receives null when no
		/// root plugin is found.
		/// </summary>
		public static T InvokeRootPlugin<T>(Func<IRootPlugin, T> func)
		{
			return (T)IApplication.GetCurrentApp().RunOnUiThread(delegate
			{
				string rootFolder = Config.ROOT_FOLDER;
				Encrypter.BackupKey();
				try
				{
					if (func == null)
					{
						throw new ArgumentNullException("func");
					}
					Config.ROOT_FOLDER = "";
					RecordStore.Setup();
					return func(GetRootPlugin());
				}
				finally
				{
					Config.ROOT_FOLDER = rootFolder;
					RecordStore.Setup();
					Encrypter.RestoreKey();
				}
			}, true);
		}

		/// <summary>
		/// Created lazily from the host assembly and cached. Failures return null without caching,
		/// so a later call tries again.
		/// </summary>
		private static IRootPlugin GetRootPlugin()
		{
			if (rootPlugin_ == null)
			{
				string assemblyName = "Assembly-CSharp";
				Assembly assembly = null;
				try
				{
					assembly = Assembly.Load(assemblyName);
				}
				catch (Exception e)
				{
					Log.Error($"[ApplicationManager.GetRootPlugin] アセンブリ {assemblyName} の読み込みに失敗しました。", e);
					return null;
				}
				Type type = (from exportedType in assembly.GetExportedTypes()
							 where exportedType.IsClass && !exportedType.IsAbstract && exportedType.GetInterfaces().FirstOrDefault((Type t) => t == typeof(IRootPlugin)) != null
							 select exportedType)?.FirstOrDefault();
				if (type == null)
				{
					Log.Info($"[ApplicationManager.GetRootPlugin] {assemblyName} に IRootPlugin を実装したクラスが見つかりません。");
					return null;
				}
				rootPlugin_ = (Activator.CreateInstance(type) as IRootPlugin);
				if (rootPlugin_ == null)
				{
					Log.Info($"[ApplicationManager.GetRootPlugin] {assemblyName} のルートプラグインメソッドの呼び出しに失敗しました。\r\n{assemblyName} のルートプラグインクラスの生成に失敗しました。");
					return null;
				}
			}
			return rootPlugin_;
		}

		private static void ReleaseAllResource()
		{
			SoundPlayer.GetInstance().StopAll();
			// Walks each list from the end, which stays correct if Dispose removes the entry from
			// All; null entries are skipped.
			for (int i = ResourceManager.All.Count - 1; i >= 0; i--)
			{
				if (ResourceManager.All[i] != null)
				{
					ResourceManager.All[i].Dispose();
				}
			}
			for (int i = Image.All.Count - 1; i >= 0; i--)
			{
				if (Image.All[i] != null)
				{
					Image.All[i].Dispose();
				}
			}
		}

		/// <summary>
		/// Clears flags set by the last Boot, including BackToRoot and Trial.
		/// </summary>
		public static void ResetBootFlag()
		{
			bootFlag_ = BootFlags.Default;
		}
	}
}
