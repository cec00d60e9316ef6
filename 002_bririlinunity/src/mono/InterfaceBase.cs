/*
 * Gives Unity components a shared lifecycle with one GameObject per component type: the static
 * side finds or creates that object, names it from the type name, and looks it up again by that
 * name. Instantiate puts types whose full name contains framework under a shared BririlinFramework
 * root, and GetInstance and Exist search by the same name. OnCreate runs once per instance:
 * outside the editor it reads a key=value text resource into non-public fields, then calls Init.
 * Init and Unity's Start each call InitField, which splits attribute-marked fields by their
 * OnCreate flag and pushes their values into properties or into setters that subclasses register
 * through OnInitFieldAccessor and Add.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using bririlin.unity.ui;
using bririlin.common.cfg;
using bririlin.unity.util;

namespace bririlin.unity.mono {
	/**
	 * インターフェイスクラスベース
	 */
	public class InterfaceBase<Interface> : UnityEngine.MonoBehaviour where Interface : UnityEngine.MonoBehaviour {
		/// <summary>
		/// 初期化したかどうか
		/// </summary>
		bool initialized_ = false;

		/// <summary>
		/// アプリケーション参照
		/// </summary>
		protected static IApplication App {
			get {
				// Resolved on every access rather than cached, so it follows whatever
				// GetCurrentApp returns at that moment.
				return IApplication.GetCurrentApp();
			}
		}

		// 非公開プロパティ
		/// <summary>
		/// インスタンス名
		/// </summary>
		static string Name {
			// The type name is trimmed to its middle part, so BririlinAudioInterface is looked up
			// as a GameObject named Audio.
			get {
				// インスタンス名
				string instanceName = typeof(Interface).Name;

				// 正規表現
				Match mtch = Regex.Match(instanceName, "Bririlin([a-zA-Z0-9]+)Interface");

				// マッチしていたら
				if(mtch.Success) {
					// 後に来る値で名前を決める
					instanceName = mtch.Groups[1].Value;
				}
				
				// インスタンス名を返す
				return instanceName;
			}
		}

		// 公開システムメソッド
		/// <summary>
		/// インスタンスを生成
		/// </summary>
		public static GameObject Instantiate() {
			// Only types whose full name contains the lowercase word framework get a parent; all
			// other types are created at the scene root.
			GameObject parent = null;

			// 親探す
			if(typeof(Interface).FullName.Contains("framework")) {
				// フレームワークの親オブジェクト
				string frameworkName = "BririlinFramework";
				parent = GameObject.Find(frameworkName);

				// The root is created once; later framework types reuse it through the Find above.
				if(parent == null) parent = new GameObject(frameworkName);
			}

			// 親の下に子を作る
			GameObject child = GameObject.Find(Name);
			// If any object already carries this name, it is returned as is: no component is added
			// and it is not moved under the parent.
			if(child == null) {
				child = new GameObject(Name);
				if(parent!=null) child.transform.parent = parent.transform;
				// Unity runs the component's Awake inside AddComponent, so naming and parenting
				// first lets that code already find the object by Name.
				child.AddComponent<Interface>();
			}

			// インスタンスを返す
			return child;
		}

		/// <summary>
		/// 存在するかどうか
		/// </summary>
		internal static bool Exist() {
			// GameObject.Find skips inactive objects, so an inactive instance counts as absent;
			// the component itself is not checked.
			return GameObject.Find(Name) != null;
		}

		/// <summary>
		/// 生成時メソッド
		/// </summary>
		internal void OnCreate() {
			// 初期化したか？
			if(initialized_) return;
			
			// The flag is set before loading, so a second call returns early even when loading
			// failed.
			initialized_ = true;

			// 設定ファイルを読み込む
			if(!Config.UNITY_EDITOR) {
				// The path uses the runtime subclass name, not the generic argument, e.g.
				// SerializedObjects/BririlinAudioInterface for that class.
				string filePath = "SerializedObjects/" + GetType().Name;
				TextAsset textAsset = null;
				try {
					textAsset = (Resources.Load(filePath) as TextAsset);
					// A missing resource leaves textAsset null, so loading is skipped without any
					// log entry.
					if(textAsset != null) {
						// Lines are split on the newline only; a trailing carriage return is
						// removed later by Trim.
						string[] lines = textAsset.text.Split(new char[] { '\n' });
						
						foreach(string line in lines) {
							try {
								// 名前と値に分ける
								int index = line.IndexOf('=');
								// A line with no = gives index -1, so Substring throws and the
								// per-line catch logs and skips it; blank lines take this path
								// too. Only the first = splits, so a=b=c sets field a to b=c.
								string name = line.Substring(0, index).Trim();
								string valueText = line.Substring(index + 1).Trim();
								
								// フィールドを参照
								FieldInfo field = GetType().GetField(name, BindingFlags.Default | BindingFlags.NonPublic | BindingFlags.Instance);
							
								// int
								if(field.FieldType == typeof(int)) {
									// GetField finds only non-public instance fields, so a public
									// field or an unknown name gives null and the FieldType read
									// throws into the per-line catch. Numbers are parsed with the
									// current culture's format.
									int value = int.Parse(valueText);
									field.SetValue(this, value);
								}
								
								// long
								if(field.FieldType == typeof(long)) {
									long value = long.Parse(valueText);
									field.SetValue(this, value);
								}
								
								// float
								if(field.FieldType == typeof(float)) {
									float value = float.Parse(valueText);
									field.SetValue(this, value);
								}
								
								// double
								if(field.FieldType == typeof(double)) {
									double value = double.Parse(valueText);
									field.SetValue(this, value);
								}
								
								// bool
								if(field.FieldType == typeof(bool)) {
									bool value = bool.Parse(valueText);
									field.SetValue(this, value);
								}
								
								// string
								if(field.FieldType == typeof(string)) {
									string value = valueText;
									field.SetValue(this, value);
								}
								
								// Rect
								if(field.FieldType == typeof(UnityEngine.Rect)) {
									UnityEngine.Rect value;
									{
										// Matches text such as x:10.5, y:0, width:100, height:20,
										// giving Rect(10.5, 0, 100, 20). Groups accept digits and
										// dots only, so for x:-5 the match fails, the groups are
										// empty and float.Parse throws into the per-line catch.
										Match mtch = Regex.Match(valueText, @"x\s*:\s*([0-9.]+).*y\s*:\s*([0-9.]+).*width\s*:\s*([0-9.]+).*height\s*:\s*([0-9.]+)");
										value = new UnityEngine.Rect(float.Parse(mtch.Groups[1].Value), float.Parse(mtch.Groups[2].Value), float.Parse(mtch.Groups[3].Value), float.Parse(mtch.Groups[4].Value));
									}
									
									field.SetValue(this, value);
								}
								
								// Bounds
								if(field.FieldType == typeof(Bounds)) {
									// Unsupported types throw on purpose; the per-line catch logs
									// the line and moves on.
									throw new Exception("un suppoerted type");
								}
								
								// Color
								if(field.FieldType == typeof(Color)) {
									// The value must be a decimal integer that int.Parse accepts;
									// it is passed to ArgbToColor.
									Color value = bririlin.unity.ui.Graphics.ArgbToColor(int.Parse(valueText));

									field.SetValue(this, value);
								}
								
								// UnityEngine.Object
								if(field.FieldType == typeof(UnityEngine.Object)) {
									throw new Exception("un suppoerted type");
								}
								
								// Quaternion
								if(field.FieldType == typeof(Quaternion)) {
									throw new Exception("un suppoerted type");
								}
								
								// Vector2
								if(field.FieldType == typeof(Vector2)) {
									throw new Exception("un suppoerted type");
								}
								if(field.FieldType == typeof(Vector3)) {
									throw new Exception("un suppoerted type");
								}
								
								// Vector4
								if(field.FieldType == typeof(Vector4)) {
									throw new Exception("un suppoerted type");
								}
							} catch(System.Exception e) {
								// A failure on one line is logged at info level, and the next line
								// is still applied.
								Log.Info(e);
								continue;
							}
						}
					}
				} catch(System.Exception e) {
					// Failures outside the line loop are logged and do not stop Init below.
					Log.Info(e);
				}
			}
			
			// Init runs after loading, so fields flagged OnCreate are pushed with their loaded
			// values; in the editor it runs with loading skipped.
			Init();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		protected virtual void Init() {
			// Overrides that do not call base.Init() skip pushing fields whose attribute has
			// OnCreate true.
			InitField(true);
		}
		
		protected void Start() {
			// Unity calls Start before the first frame update; this pass handles only fields whose
			// attribute has OnCreate false, while the attribute's default is true.
			InitField(false);
		}

		// 非公開システムメソッド
		List<BririlinFrameworkFieldAccessor> fieldAccessors_ = new List<BririlinFrameworkFieldAccessor>();
		/// <summary>
		/// フィールドの初期化
		/// </summary>
		void InitField(bool onCreate) {
			// フィールドアクセスを取得
			System.Type type = GetType();
			// Accessors come from GetFieldAccessor, found by reflection, which rebuilds the list
			// through OnInitFieldAccessor on each InitField call.
			Dictionary<string, BririlinFrameworkFieldAccessor> fieldAccessor = new Dictionary<string, BririlinFrameworkFieldAccessor>();
			{
				// メソッドを参照する
				MethodInfo mi = type.GetMethod("GetFieldAccessor", BindingFlags.Public | BindingFlags.Instance);

				// アクセサを登録する
				if(mi != null) {
					// 初期化子を実行する
					BririlinFrameworkFieldAccessor[] accessors = (BririlinFrameworkFieldAccessor[])mi.Invoke(this, new object[0]);

					// 真当なアクセサを追加する
					for(int i = 0; i < accessors.Length; i++) {
						// Keyed by the name given to Add; if a name repeats, the last accessor
						// wins.
						fieldAccessor[accessors[i].Name] = accessors[i];
					}
				}
			}

			// リフレクションを使って属性項目を抽出する。
			FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			// Each field maps to a property name by capitalizing its first letter and dropping one
			// trailing underscore, e.g. volume_ becomes Volume.
			foreach(var field in fields) {
				// プロパティ名
				string propertyName = field.Name[0].ToString().ToUpper() + field.Name.Substring(1);

				// アンダーバーは取る
				if(propertyName.EndsWith("_")) propertyName = propertyName.Substring(0, propertyName.Length - 1);

				// 属性を参照する
				object[] attributes = field.GetCustomAttributes(typeof(BririlinFrameworkFieldAttribute), true);

				// 属性をもっていたら
				if(attributes.Length > 0) {
					// Only the first matching attribute is used.
					BririlinFrameworkFieldAttribute attr = (BririlinFrameworkFieldAttribute)attributes[0];
					
					// 起動前に初期化か？通常初期化のどっち
					if(onCreate == attr.OnCreate) {
						// プロパティを参照
						PropertyInfo pi = type.GetProperty(propertyName);
						
						// フィールドアクセスを参照
						BririlinFrameworkFieldAccessor fieldAcc;
						// Accessors are looked up by the raw field name (volume_), while
						// properties use the derived name (Volume).
						fieldAccessor.TryGetValue(field.Name, out fieldAcc);
						
						// プロパティがなければ
						if(pi == null) {
							// 占有メソッドから取得／設定できる仕様の場合
							if(fieldAcc.Name != null) {
								// セットだったら
								if(fieldAcc.SetMethod != null) {
									// 取得した値でセットメソッドを呼んでおく
									fieldAcc.SetMethod(field.GetValue(this));
								}
							// 不良
							} else {
								// A marked field that has neither a public property nor a
								// registered accessor is only logged; the loop goes on.
								Log.Error("プロパティ「" + propertyName + "」が見つかりません", null);
							}
						// プロパティがあったらセット
						} else {
							// GetProperty finds public properties only; the setter gets the
							// field's current value, so any side effects in it run here.
							pi.SetValue(this, field.GetValue(this), null);
						}
					}
				}
			}
		}

		// クラスメソッド
		/// <summary>
		/// インスタンスを取得
		/// </summary>
		public static Interface GetInstance() {
			GameObject child = GameObject.Find(Name);
			// Returns null when no active object has the name or when the object lacks this
			// component.
			if(child != null) return child.GetComponent<Interface>();
		
			return null;
		}

		// インスタンスメソッド
		/// <summary>
		/// アクセサを追加する
		/// </summary>
		/// <param name="fieldName">フィールド名</param>
		/// <param name="getMethod">反射を使わない高速アクセサ用取得メソッド</param>
		/// <param name="setMethod">反射を使わない高速アクセサ用設定メソッド</param>
		public void Add(string fieldName, BririlinFrameworkFieldAccessor.GetDelegate getMethod, BririlinFrameworkFieldAccessor.SetDelegate setMethod) {
			// Add is meant for OnInitFieldAccessor overrides: GetFieldAccessor replaces the list
			// before calling that hook, so accessors added at other times are dropped at the next
			// rebuild.
			BririlinFrameworkFieldAccessor accessor = default(BririlinFrameworkFieldAccessor);
			accessor.Name = fieldName;
			accessor.GetMethod = getMethod;
			accessor.SetMethod = setMethod;
			
			fieldAccessors_.Add(accessor);
		}

		/// <summary>
		/// アクセサを初期化(オーバーライドしてください)
		/// </summary>
		protected virtual void OnInitFieldAccessor() { }

		/// <summary>
		/// フィールドアクセサを取得する
		/// </summary>
		public BririlinFrameworkFieldAccessor[] GetFieldAccessor() {
			// A fresh list on each call keeps Init and Start from stacking duplicate accessors.
			fieldAccessors_ = new List<BririlinFrameworkFieldAccessor>();
			OnInitFieldAccessor();
			return fieldAccessors_.ToArray();
		}
	}

	/// <summary>
	/// フレームワーク用フィールドアトリビュート
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Field)]
	public class BririlinFrameworkFieldAttribute : System.Attribute {
		/// <summary>
		/// フォルダ名
		/// </summary>
		public string Folder;
		/// <summary>
		/// 概要
		/// </summary>
		public string Summary;
		/// <summary>
		/// ゲーム中は読み取り専用かどうか
		/// </summary>
		public bool PlayingReadOnly;
		/// <summary>
		/// 起動時処理かどうか
		/// </summary>
		public bool OnCreate;
		/// <summary>
		/// 最小値
		/// </summary>
		public double Minimum = double.NaN;
		/// <summary>
		/// 最大値
		/// </summary>
		public double Maximum = double.NaN;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="foldout">折りたたみ名</param>
		/// <param name="summary">概要</param>
		/// <param name="playingReadOnly">再生中は読み取り専用かどうか</param>
		/// <param name="onAwake">起動時処理かどうか</param>
		public BririlinFrameworkFieldAttribute(string foldout, string summary, bool playingReadOnly = false, bool onAwake = true) {
			// onAwake is stored as OnCreate; left at true, the field is pushed during Init rather
			// than Start. Minimum and Maximum stay NaN with this constructor.
			Folder = foldout;
			Summary = summary;
			PlayingReadOnly = playingReadOnly;
			OnCreate = onAwake;
		}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="foldout">折りたたみ名</param>
		/// <param name="summary">概要</param>
		/// <param name="minimum">最小値</param>
		/// <param name="maximum">最大値</param>
		public BririlinFrameworkFieldAttribute(string foldout, string summary, double minimum, double maximum, bool playingReadOnly = false, bool onAwake = true) {
			Folder = foldout;
			Summary = summary;
			Minimum = minimum;
			Maximum = maximum;
			PlayingReadOnly = playingReadOnly;
			OnCreate = onAwake;
		}
	}
}
