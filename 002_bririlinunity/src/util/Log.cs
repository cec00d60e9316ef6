/*
 * Static logging facade over the Unity console, plus two collectors for rendering diagnostics.
 * Text and exceptions reach Debug.Log only when Config.PRINT is set. Error also forwards its text
 * to the LogListener registered by SetListener, whatever that setting is. Exception messages are
 * prefixed with a short type name built by GetThrowableName. Draw-call and mesh logging are
 * bracketed by Start and End calls, which clear and then hand back shared static collections.
 */
using System;
using java.lang;
using bririlin.common.cfg;
using System.Collections.Generic;
using bririlin.unity.io;
using UnityEngine;
using Graph = bririlin.unity.ui.Graphics;
using bririlin.unity.ui;
using bririlin.unity.graphics;

namespace bririlin.unity.util {
	/// <summary>
	/// エラーログ出力用のクラス。
	/// </summary>
	public class Log
	{
		/// <summary>
		/// ログオブジェクト。
		/// </summary>
		protected static LogListener listener_;
		/// <summary>
		/// Draw calls counted per key name between StartLogDrawCall and EndLogDrawCall.
		/// </summary>
		private static Dictionary<string, int> drawCallLog_ = new Dictionary<string, int>();
		internal static bool IsLoggingDrawCall;
		/// <summary>
		/// Mesh draws recorded in call order between StartLogMesh and EndLogMesh.
		/// </summary>
		private static List<MeshLog> meshLog_ = new List<MeshLog>();
		internal static bool IsLoggingMesh;
		public class MeshLog
		{
			public string Image;
			public float X;
			public float Y;
			public float Z;
		}

		/// <summary>
		/// 外部のインスタンス化を抑制したコンストラクタ。
		/// </summary>
		private Log()
		{
		}

		/// <summary>
		/// テキストを出力する。
		/// </summary>
		/// <param name="text">文字列。</param>
		public static void Print(string text)
		{
			// Print and Println both pass the text unchanged, and only when Config.PRINT is set.
			if (Config.PRINT) {
				DebugLog(text);
			}
		}

		/// <summary>
		/// テキストを改行付きで出力する。
		/// </summary>
		/// <param name="text">文字列。</param>
		public static void Println(string text)
		{
			if (Config.PRINT) {
				DebugLog(text);
			}
		}

		/// <summary>
		/// テキストを「Info:」というプレフィックス付きで出力します。
		/// </summary>
		/// <param name="text">テキスト。</param>
		/// <param name="t">例外。</param>
		/// <returns>渡されたテキストの内容。</returns>
		public static String Info(String text, Exception t = null)
		{
			// With an exception, the text becomes name:text, e.g. an ArgumentNullException with
			// text bad gives ArgumentNull:bad; the exception itself is logged as its own entry.
			text = GetThrowableLog(text, t);
			if (Config.PRINT) {
				if (text != null) {
					DebugLog(text);
				}
				if (t != null) {
					UnityEngine.Debug.Log(t);
				}
			}
			// Null text yields an empty string, so callers can always use the result.
			return text == null ? "" : text;
		}

		/// <summary>
		/// 「Info:」というプレフィックス付きで例外情報を出力します。
		/// </summary>
		/// <param name="t">例外。</param>
		/// <returns>渡されたテキストの内容。</returns>
		public static String Info(Exception t)
		{
			if (Config.PRINT && t != null) {
				UnityEngine.Debug.Log(t);
			}
			return "";
		}

		/// <summary>
		/// テキストを「Error:」というプレフィックス付きで出力します。
		/// </summary>
		/// <param name="text">テキスト。</param>
		/// <param name="t">例外。</param>
		/// <returns>渡されたテキストの内容。</returns>
		public static String Error(String text, Exception t = null)
		{
			text = GetThrowableLog(text, t);
			if (Config.PRINT) {
				if (text != null) {
					DebugLog(text);
				}
				if (t != null) {
					UnityEngine.Debug.Log(t);
				}
			}
			// The listener receives the text even when console printing is off, and it receives
			// null when both the text and the exception are null.
			if (listener_ != null) {
				listener_.OnRecvLog(text);
			}
			return text == null ? "" : text;
		}

		/// <summary>
		/// 「Error:」というプレフィックス付きで例外情報を出力します。
		/// </summary>
		/// <param name="t">例外。</param>
		/// <returns>渡されたテキストの内容。</returns>
		public static String Error(Exception t)
		{
			if (Config.PRINT && t != null) {
				UnityEngine.Debug.Log(t);
			}
			if (listener_ != null) {
				// The listener gets the full exception string, whereas the Info overload only
				// prints it.
				listener_.OnRecvLog(t.ToString());
			}
			return "";
		}

		/// <summary>
		/// デバッグログを出力します。
		/// </summary>
		/// <param name="text">テキスト。</param>
		private static void DebugLog(String text)
		{
			UnityEngine.Debug.Log(text);
		}

		/// <summary>
		/// ログオブジェクトを設定する。
		/// </summary>
		/// <param name="listener">ログオブジェクト。</param>
		public static void SetListener(LogListener listener)
		{
			listener_ = listener;
		}


		/// <summary>
		/// テキストを取得する。
		/// </summary>
		/// <param name="t">例外オブジェクト。</param>
		protected static string GetThrowableName(Exception t)
		{
			if (t == null) {
				return "";
			}

			var type = t.GetType();
			// Type.Name carries no namespace, so the dot search matters only for names that
			// contain one. The Exception suffix and then the Error suffix are removed, e.g.
			// IOException gives IO and a type named ParseErrorException gives Parse.
			string s = type.Name;
			try {
				var i = s.LastIndexOf('.');
				if (i != -1) {
					s = s.Substring(i + 1);
				}
				if (s.EndsWith("Exception")) {
					s = s.Substring(0, s.Length - "Exception".Length);
				}
				if (s.EndsWith("Error")) {
					s = s.Substring(0, s.Length - "Error".Length);
				}
				return s;
			} catch (Exception) {
			}
			// If trimming throws, the plain type name is used.
			return type.Name;
		}

		/// <summary>
		/// テキストを取得する。
		/// </summary>
		/// <param name="text">前置テキスト。</param>
		/// <param name="t">例外オブジェクト。</param>
		protected static string GetThrowableLog(string text, Exception t)
		{
			if (t != null) {
				var name = GetThrowableName(t);
				if (text == null) {
					text = name;
				} else {
					text = name + ":" + text;
				}
			}
			return text;
		}

		//draw call数を控える

		public static void StartLogDrawCall() {
			drawCallLog_.Clear();
			IsLoggingDrawCall = true;
		}
		/// <summary>
		/// Returns the live dictionary rather than a copy, so the next StartLogDrawCall clears what
		/// the caller holds.
		/// </summary>
		internal static Dictionary<string, int> EndLogDrawCall() {
			IsLoggingDrawCall = false;
			return drawCallLog_;
		}
		/// <summary>
		/// Null images are counted under null and unnamed ones under unknown; count is added to
		/// that key.
		/// </summary>
		internal static void AddLogDrawCall(Image image, int count = 1) {
			string name = "null";
			if(image != null) {
				name = image.GetName();
			}
			if (name == null || name.Length <= 0) {
				name = "unknown";
			}
			AddLogDrawCall(name,count);
		}
		internal static void AddLogDrawCall(bririlin.unity.graphics.Material material, int count = 1)
		{
			string name = "null";
			if(material != null) {
				// The key is the render queue and the shader name, plus the image name when an
				// image is attached, e.g. 3000 MyShader : icon.
				name = "" + material.RenderQueue + " " + material.GetShader().name;
				if(material.GetImage() != null) {
					string iname = material.GetImage().GetName();
					name += " : ";
					if(iname == null || iname.Length <=0) {
						name += "unknown";
					} else { 
						name += iname;
					}
				}
			}
			AddLogDrawCall(name,count);
		}
		internal static void AddLogDrawCall(string name,int count = 1)
		{
			// A null name is dropped; these methods do not check IsLoggingDrawCall themselves.
			if(name == null) {
				return;
			}
			if (drawCallLog_.ContainsKey(name)) {
				drawCallLog_[name] += count;
			} else {
				drawCallLog_[name] = count;
			}
		}

		//drawMesh数を控える
		public static void StartLogMesh() {
			meshLog_.Clear();
			IsLoggingMesh = true;
		}
		/// <summary>
		/// Each call appends one entry holding the image name and its position, using the same null
		/// and unknown names as draw calls.
		/// </summary>
		internal static void AddLogMesh(Image image,float x,float y,float z) {
			string name = "null";
			if (image != null) {
				name = image.GetName();
			}
			if (name == null || name.Length <= 0) {
				name = "unknown";
			}
			MeshLog ml = new MeshLog();
			ml.Image = name;
			ml.X = x;
			ml.Y = y;
			ml.Z = z;
			meshLog_.Add(ml);
		}
		internal static List<MeshLog> EndLogMesh() {
			IsLoggingMesh = false;
			// Like EndLogDrawCall, this hands back the live list that StartLogMesh will clear.
			return meshLog_;
		}

	}

}
