/*
 * Wraps one deferred loading job, which either fills a ResourceManager field through reflection or
 * calls a supplied method with its name string. A field is filled from a record in RecordStore or
 * from a resource directory. Execute takes the field path when FieldInfo is set and the method
 * path otherwise.
 */
using System;
using System.Reflection;

using bririlin.unity.ui;
using bririlin.unity.io;

namespace bririlin.unity.util {
	/// <summary>
	/// リソース非同期ロードタスクを汎化した概念クラス。
	/// </summary>
	public class LoadTask
	{
		internal object Object;

		internal string Name;

		internal FieldInfo FieldInfo;
		
		internal int ResRecord = -1;

		internal string ResDirectory;

		internal TaskMethod Method;

		internal ResourceManager Resource;

		internal States state_;

		internal Exception error_;

		public delegate void TaskMethod(string name);

		/// <summary>
		/// 新しいタスクを作成します。
		/// </summary>
		/// <param name="fieldInfo">リソースマネージャの参照となる目的のフィールド情報。</param>
		/// <param name="resRecord">RecordStore2上のリソースのレコード番号。</param>
		/// <param name="obj">目的のフィールドを保持するクラス。</param>
		/// <param name="res">読込先。</param>
		internal LoadTask(FieldInfo fieldInfo,int resRecord,object obj = null,ResourceManager res = null)
		{
			this.Object = obj;
			this.FieldInfo = fieldInfo;
			this.ResRecord = resRecord;
			this.Resource = res;
		}

		/// <summary>
		/// 新しいタスクを作成します。
		/// </summary>
		/// <param name="fieldInfo">リソースマネージャの参照となる目的のフィールド情報。</param>
		/// <param name="resDirectory">リソースのディレクトリ名。</param>
		/// <param name="obj">目的のフィールドを保持するクラス。</param>
		/// <param name="res">読込先。</param>
		internal LoadTask(FieldInfo fieldInfo, string resDirectory, object obj = null, ResourceManager res = null)
		{
			this.Object = obj;
			this.FieldInfo = fieldInfo;
			this.ResDirectory = resDirectory;
			this.Resource = res;
		}
		
		/// <summary>
		/// 新しいタスクを作成します。
		/// </summary>
		/// <param name="method">実行するメソッド。</param>
		/// <param name="name">オプション文字列。</param>
		internal LoadTask(TaskMethod method, string name)
		{
			this.Name = name;
			this.Method = method;
		}

		/// <summary>
		/// タスクを実行する。
		/// </summary>
		internal void Execute()
		{
			// Without a target manager, a new one is built with all-null arguments and becomes the
			// field's value.
			var resource = Resource;
			if (resource == null) {
				resource = new ResourceManager(null, null,
					null, null, null, null, null);
			}
			if (FieldInfo != null) {
				// Static fields are read and written with a null target; instance fields use
				// Object.
				var self = FieldInfo.IsStatic ? null : Object;
				var v = FieldInfo.GetValue(self);
				// A field that already holds a value is left alone, so running the task again does
				// not reload it.
				if (v != null) {
					//すでにリソースが設定されている。
					return;
				}

				// A record number other than -1 selects the record store; otherwise the directory
				// given to the other constructor is used.
				if (ResRecord != -1) {
					resource.Load(RecordStore.ReadRecord(1, ResRecord), 3);
				} else {
					resource.Load(ResDirectory, 3);
				}
				FieldInfo.SetValue(self, resource);
			} else if (Method != null) {
				// Method-only tasks receive their option string; a task with neither a field nor a
				// method does nothing.
				Method(Name);
			}
		}

		internal enum States {
			None,
			Loading,
			Complete,
			Failure,
		}
	}

}
