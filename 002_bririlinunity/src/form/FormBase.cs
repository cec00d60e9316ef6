using System;
using System.Collections.Generic;

using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.component;

namespace bririlin.unity.form
{

/**
 * フォームのベースクラス。
 */
public class FormBase : TouchValueAccessor, IComponentContainer
{
	/**
	 * コントローラーフォームの識別子です。
	 * この識別子は ControllerForm でのみ利用されるのが推奨されています。
	 */
	public const int FORMID_CONTROLLER = 200;

	/**
	 * 言語選択フォームの識別子です。
	 * この識別子は LanguageSelectForm でのみ利用されるのが推奨されています。
	 */
	public const int FORMID_LANGUAGESELECT = 201;

	/**
	 * ゲームオーバーフォームの識別子です。
	 * この識別子は GameOverForm でのみ利用されるのが推奨されています。
	 */
	public const int FORMID_GAMEOVER = 202;

	/**
	 * ダイアログフォームの識別子です。
	 * この識別子は DialogForm でのみ利用されるのが推奨されています。
	 */
	public const int FORMID_DIALOG = 203;

	/**
	 * スプラッシュフォームの識別子です。
	 * この識別子は SplashForm でのみ利用されるのが推奨されています。
	 */
	public const int FORMID_SPLASH = 204;

	/**
	 * Process modes: waiting for Init, running on top, suspended under another form, finished.
	 */
	public const int INIT = 1;
	public const int RUN = 2;
	public const int SUSPEND = 3;
	public const int KILL = 4;

	/**
	 * フォームの識別子です。
	 */
	internal int id_;
	/**
	 * 左ソフトラベルのテキスト
	 */
	internal string leftSoftLabel_ = "";
	/**
	 * 右ソフトラベルのテキスト
	 */
	internal string rightSoftLabel_ = "";
	/**
	 * ソフトラベル3のテキスト
	 */
	internal string softLabel3_;
	/**
	 * ソフトラベル4のテキスト
	 */
	internal string softLabel4_;
	/**
	 * フォーム処理モード
	 */
	internal int formProcMode_;
	/**
	 * 親フォームマネージャ
	 */
	internal FormManagerBase formManager_;
	/**
	 * フレームレートです。
	 * この値が -1 の場合は、フレームレートについて指定がないことを意味します。
	 * そのため、親のフォーム（自ら親でなければ親フォームマネージャ）の設定値を利用します。
	 */
	internal int frameRate_ = -1;
	/**
	 * 更新フレームレートです。
	 * この値が -1 の場合は、更新フレームレートについて指定がないことを意味します。
	 * そのため、親のフォーム（自ら親でなければ親フォームマネージャ）の設定値を利用します。
	 */
	internal int updateFrameRate_ = -1;
	/**
	 * 連続更新フレーム
	 */
	internal int continuousUpdate_;
	/**
	 * フレームスキップを行うかどうかを示します。
	 * このフラグが true の場合、遅れた時はフレームレートを無視して 1 フレームで可能な限り更新してから、
	 * 次のフレームまで待ちます。
	 * false の場合はフレームレートを無視することなく次の描画予定時間まで待ちます。
	 */
	internal bool frameSkip_;

	/// <summary>
	/// このフォームに登録されているコンポーネントを取得します。
	/// </summary>
	/// <value>コンポーネントのリスト</value>
	public List<UIComponent> Components { get; private set; }

	/**
	 * コンストラクターです。
	 */
	public FormBase(int id)
	{
		id_ = id;
		// The list is created here and the setter is private, so Components is never null for a
		// constructed form.
		this.Components = new List<UIComponent>();
	}

	/**
	 * フォームの初期化イベントメソッドです。
	 * 親フォームマネージャがフォームの初期化を行なう為に呼ぶメソッドです。
	 */
	public virtual bool Init()
	{
		return true;
	}

	/**
	 * フォームの描画イベントメソッドです。
	 * 親フォームマネージャがフォームの描画を行なう為に呼ぶメソッドです。
	 */
	public virtual void Draw(Graphics g)
	{
	}

	/**
	 * フォームの更新イベントメソッドです。
	 * 親フォームマネージャがフォームの更新を行なう為に呼ぶメソッドです。
	 */
	public virtual bool Update()
	{
		return true;
	}

	/**
	 * フォームの再開イベントメソッドです。
	 * 親フォームマネージャがフォームの再開を行なう為に呼ぶメソッドです。
	 * アセットの解放要求は FormManager.PushReleaseList を必要に応じて行います。
	 * 本メソッドでリソースのロードを行なった場合には、
	 * Suspend メソッドで対応した解放処理を記述しなければなりません。
	 */
	public virtual bool Resume()
	{
		return true;
	}

	/**
	 * タッチ値取得メソッドです。
	 */
	public virtual int GetTouchValue(int type, int index)
	{
		return 0;
	}

	/**
	 * タッチ値変更メソッドです。
	 */
	public virtual void SetTouchValue(int type, int value)
	{
	}

	/**
	 * フォームの中断イベントメソッドです。
	 * 親フォームマネージャがフォームの中断を行なう為に呼ぶメソッドです。
	 * アセットの解放要求は FormManager.PushReleaseList を必要に応じて行います。
	 * 中断時にフォームを削除する場合（スタックより取り除く場合）には
	 * Finish メソッドで解放処理を行います。
	 * また、本メソッドで行なった解放を元に戻す場合は Resume メソッドで対応した処理を行います。
	 */
	public virtual void Suspend()
	{
	}

	/**
	 * フォーム中断イベントメソッドです。
	 * 親フォームマネージャがフォームの中断を行なう為に呼ぶメソッドです。
	 * 本メソッドは、当該フォームがスタックから取り除かれていく際に実行されるメソッドです。
	 */
	public virtual bool Finish()
	{
		return true;
	}

#region フォーム独立処理：ソフトラベル

	/// <summary>
	/// ソフトラベルを動的に変更するための手段を提供します。
	/// 変更されたソフトラベルは FormManager.FormResume
	/// でフォームが再開される時に有効化されます。
	/// 標準では 1 番目と 2 番目にしか表示しないため、soft3 と soft4
	/// は無視されます。
	/// </summary>
	/// <param name="left">左ソフトラベル</param>
	/// <param name="right">右ソフトラベル</param>
	/// <param name="soft3">ソフトラベル3</param>
	/// <param name="soft4">ソフトラベル4</param>
	public void SetSoftLabel(string left, string right,
			string soft3 = null, string soft4 = null)
	{
		// When the form has no manager or the manager reports it unusable, the call is dropped.
		// The stored labels are left unchanged and nothing reaches the canvas.
		if (!this.CheckUsable())
		{
			return;
		}
		this.leftSoftLabel_ = left;
		this.rightSoftLabel_ = right;
		this.softLabel3_ = soft3;
		this.softLabel4_ = soft4;
		// The labels are shown on the canvas at once as well as stored, so the getters return what
		// was last applied here.
		Canvas.GetInstance().SetSoftLabel(left, right, soft3, soft4);
	}

	/**
	 * 左側のソフトラベルを取得します。
	 */
	public string GetLeftSoftLabel()
	{
		return this.leftSoftLabel_;
	}

	/**
	 * 右側のソフトラベルを取得します。
	 */
	public string GetRightSoftLabel()
	{
		return this.rightSoftLabel_;
	}

	/**
	 * ソフトラベル3を取得します。
	 */
	public string GetSoftLabel3()
	{
		return this.softLabel3_;
	}

	/**
	 * ソフトラベル4を取得します。
	 */
	public string GetSoftLabel4()
	{
		return this.softLabel4_;
	}

#endregion

	/**
	 * 親フォームマネージャに対して新たなフォームのプッシュを依頼します。
	 */
	public bool Push(FormBase form)
	{
		// When there is no manager the request is silently dropped, yet the method still returns
		// true.
		if (this.formManager_ != null)
		{
			this.formManager_.Push(this, form);
		}
		return true;
	}

	/**
	 * 親フォームマネージャに対して現在のフォームのポップを依頼します。
	 */
	public bool Pop()
	{
		if (this.formManager_ != null)
		{
			// The manager receives this form as the one to pop. The return value is true whether
			// or not a manager exists.
			this.formManager_.Pop(this);
		}
		return true;
	}

	/**
	 * このフォームがメインウィンドウかどうかをチェックします。
	 */
	public virtual bool CheckMainWindow()
	{
		// The base form always counts as a main window, so the default ProcessBackKey returns
		// false.
		return true;
	}

	/**
	 * このフォームが現在利用可能かどうかを示します。
	 * メインウィンドウでなくなっていた場合にfalseになります。
	 * cf.) CheckMainWindow()
	 */
	public bool CheckUsable()
	{
		// A form that is not attached to a manager is never usable, so SetSoftLabel has no effect
		// before attachment.
		if (this.formManager_ == null)
		{
			return false;
		}
		return this.formManager_.CheckUsable(this);
	}

	/**
	 * フォームの識別子を取得します。
	 */
	public int GetId()
	{
		return this.id_;
	}

	/// <summary>
	/// フォーム処理モードを取得します。
	/// </summary>
	/// <returns>フォーム処理モード</returns>
	public int GetProcessMode()
	{
		return this.formProcMode_;
	}

	/// <summary>
	/// フォーム処理モードを変更します。
	/// 変更した場合は setFormProcessEvent を呼び出して
	/// 親のフォームマネージャにイベントを設定してください。
	/// </summary>
	/// <param name="mode">フォーム処理モード</param>
	public void SetProcessMode(int mode)
	{
		this.formProcMode_ = mode;
	}

	/// <summary>
	/// このフォームが活動中かどうかを示します。
	/// </summary>
	public bool IsAlive()
	{
		// Only modes 1, 2 and 3 count as alive. The field starts at 0, so a new form is not alive
		// until its mode is set.
		return (this.formProcMode_ == SUSPEND)
				|| (this.formProcMode_ == INIT)
				|| (this.formProcMode_ == RUN);
	}

	/// <summary>
	/// イベント処理のメソッドです。
	/// 以下の名前でメソッドを定義するとイベントの処理をオーバーライド出来ます。
	/// ```
	/// Event_イベント名（キャメルケースで「Event」以降の部分）
	/// ```
	/// 例えばボタンイベントを処理したい場合は以下のようにします。
	/// ```
	/// public bool Event_Button(AppEvent evt);
	/// ```
	/// Button のようにメソッド名が「Event_」に続く部分は「名詞」で統一して
	/// なるべくイベントの意味をアクションとして書かないで下さい。
	/// ```
	/// public override bool ProcessEvent(AppEvent evt)
	/// {
	///		switch (evt.type) {
	///		case BUTTON: // 「ボタンイベント」を処理する
	///			{
	///                   AppEventButton e_Btn =
	///                           (AppEventButton) evt.attachment;
	///                   if (e_Btn.id == BTNID_CLOSE)
	///                   {
	///                       this.Pop();
	///                       eventProcessed = true;	// はリファレンス渡し
	///                   }
	///                   break;
	///               }
	///			}
	///			return base.ProcessEvent(evt);
	///		}
	///		return false;
	///  }
	/// ```
	/// </summary>
	/// <param name="evt">アプリケーションのイベント</param>
	/// <returns>処理したかどうか</returns>
	public virtual bool ProcessEvent(AppEvent evt)
	{
		return false;
	}

	/// <summary>
	/// バックキーイベントを処理します。
	/// </summary>
	/// <returns>処理したらtrue</returns>
	public virtual bool ProcessBackKey()
	{
		// デフォルトではメインウィンドウでない場合にPopします
		return !this.CheckMainWindow();
	}

	/// <summary>
	/// フォームのフレームレートを指定します。
	/// 1秒間の更新フレーム数です。省略値は 30 になります。
	/// フレームレートが指定されていない場合、親のフォームマネージャのフレームレートを利用します。
	/// ただし、親フォームがフォームである場合は初期化時にマネージャのフレームレート設定が
	/// 取られてしまうので、一番小さい値にしたい場合は初期化時に設定をする必要があります。
	/// </summary>
	/// <param name="frameRate">フレームレート</param>
	/// <param name="updateFrameRate">論理フレームレートです。省略時は -1 ですが設定されると frameRate の処理を無視します。</param>
	/// <param name="frameSkip">フレームスキップを行うかどうかを示します。省略時は false です。</param>
	public void SetFrameRate(int frameRate, int updateFrameRate = -1, bool frameSkip = false)
	{
		// A caller that omits the logical rate gets the update rate equal to the draw rate. For
		// example, SetFrameRate(20) stores 20 for both, while SetFrameRate(30, 60) keeps 30 and 60
		// apart. A frameRate of -1 here leaves both at -1, which again means "not specified".
		if (updateFrameRate == -1) {
			updateFrameRate = frameRate;
		}

		this.frameRate_ = frameRate;
		this.updateFrameRate_ = updateFrameRate;
		this.frameSkip_ = frameSkip;
	}

	/// <summary>
	/// フレームスキップの有効性を設定します。
	/// </summary>
	/// <param name="frameSkip">フレームスキップを行うかどうかを示します。</param>
	public void SetFrameRate(bool frameSkip)
	{
		// Only the skip flag changes; both frame rates keep their current values, including -1.
		this.frameSkip_ = frameSkip;
	}

	/// <summary>
	/// コンポーネントを追加します。
	/// </summary>
	/// <param name="component">コンポーネント</param>
	/// <param name="mode">表示モード</param>
	/// <param name="layer">レイヤー</param>
	public T AddComponent<T>(T component, UIComponent.DisplayModes mode, int layer = 0) where T : UIComponent {
		// Display mode, layer and owning form are all set before the hierarchy registration and
		// the add hook run, so those calls already see the final values.
		component.DisplayMode = mode;
		component.Layer = layer;

		this.Components.Add(component);
		component.Form = this;
		UIComponent.AddComponentHierarchy(component);
		component.InvokeAddComponent(this);
		return component;
	}

	/// <summary>
	/// コンポーネントを追加します。
	/// </summary>
	/// <param name="component">コンポーネント</param>
	public T AddComponent<T>(T component) where T : UIComponent {
		// Mode and layer come from the component's own defaults.
		return this.AddComponent<T>(component, component.DefaultDisplayMode, component.DefaultLayer);
	}

	/// <summary>
	/// コンポーネントを削除します。
	/// </summary>
	/// <param name="component">コンポーネント</param>
	public void RemoveComponent(UIComponent component)
	{
		// The list is not edited here. Removal depends entirely on the component's remove hook,
		// which receives the component itself.
		component.InvokeRemoveComponent(component);
	}

	/// <summary>
    /// 指定したコンポーネントを取得します。
    /// </summary>
    /// <returns>コンポーネント</returns>
    /// <typeparam name="T">取得するコンポーネントの型</typeparam>
    public T GetComponent<T>() where T : UIComponent
    {
		// Components on this form match in any display mode. On the other forms of the manager
		// only Float ones match. The first hit wins, in list order and then in form index order.
		foreach (UIComponent component in this.Components) {
			if (component is T) {
				return (T) component;
			}
		}

		// Float の場合は他のフォームも探す
		FormManagerBase manager = FormManagerBase.GetInstance();
		for (int i = 0; i < manager.GetFormsNum(); i++) {
			FormBase form = manager.GetForm(i);
			if (form != this) {
				foreach (UIComponent component in form.Components) {
					if (component is T && component.DisplayMode == UIComponent.DisplayModes.Float) {
						return (T) component;
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// 指定した型のコンポーネントの配列を取得します。
	/// </summary>
	/// <returns>コンポーネント</returns>
	/// <typeparam name="T">取得するコンポーネントの型</typeparam>
	public T[] GetComponents<T>() where T : UIComponent
	{
		// This form's matches come first, followed by Float matches from other forms in form index
		// order. If nothing matches, the result is an empty array, not null.
		List<T> components = new List<T>();

		foreach (UIComponent component in this.Components) {
			if (component is T) {
				components.Add((T) component);
			}
		}

		// Float の場合は他のフォームも探す
		FormManagerBase manager = FormManagerBase.GetInstance();
		for (int i = 0; i < manager.GetFormsNum(); i++) {
			FormBase form = manager.GetForm(i);
			if (form != this) {
				foreach (UIComponent component in form.Components) {
					if (component is T && component.DisplayMode == UIComponent.DisplayModes.Float) {
						components.Add((T) component);
					}
				}
			}
		}
		return components.ToArray();
	}

	/// <summary>
	/// 指定したコンポーネントを取得します。
	/// </summary>
	/// <returns>コンポーネント</returns>
	/// <param name="name">コンポーネント名</param>
	/// <typeparam name="T">取得するコンポーネントの型</typeparam>
	public T GetComponent<T>(string name) where T : UIComponent
	{
		foreach (UIComponent component in this.Components) {
			// Name is compared with string ==, which is ordinal and case-sensitive. A null name
			// matches components whose Name is null.
			if (component is T && component.Name == name) {
				return (T) component;
			}
		}

		// Float の場合は他のフォームも探す
		FormManagerBase manager = FormManagerBase.GetInstance();
		for (int i = 0; i < manager.GetFormsNum(); i++) {
			FormBase form = manager.GetForm(i);
			if (form != this) {
				foreach (UIComponent component in form.Components) {
					if (component is T && component.Name == name && component.DisplayMode == UIComponent.DisplayModes.Float) {
						return (T) component;
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// 指定したコンポーネントを取得します。
	/// </summary>
	/// <returns>コンポーネント</returns>
	/// <param name="type">コンポーネントの型</param>
	public UIComponent GetComponent(System.Type type)
	{
		foreach (UIComponent component in this.Components) {
			// The type must match exactly, so subclasses of type are not found. The generic
			// overloads use "is" and do find them.
			if (component.GetType() == type) {
				return component;
			}
		}

		// Float の場合は他のフォームも探す
		FormManagerBase manager = FormManagerBase.GetInstance();
		for (int i = 0; i < manager.GetFormsNum(); i++) {
			FormBase form = manager.GetForm(i);
			if (form != this) {
				foreach (UIComponent component in form.Components) {
					if (component.GetType() == type && component.DisplayMode == UIComponent.DisplayModes.Float) {
						return component;
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// 指定した型のコンポーネントの配列を取得します。
	/// </summary>
	/// <returns>コンポーネント配列</returns>
	/// <param name="type">コンポーネントの型</param>
	public UIComponent[] GetComponents(System.Type type)
	{
		List<UIComponent> components = new List<UIComponent>();

		foreach (UIComponent component in this.Components) {
			if (component.GetType() == type) {
				components.Add(component);
			}
		}

		// Float の場合は他のフォームも探す
		FormManagerBase manager = FormManagerBase.GetInstance();
		for (int i = 0; i < manager.GetFormsNum(); i++) {
			FormBase form = manager.GetForm(i);
			if (form != this) {
				foreach (UIComponent component in form.Components) {
					if (component.GetType() == type && component.DisplayMode == UIComponent.DisplayModes.Float) {
						components.Add(component);
					}
				}
			}
		}

		return components.ToArray();
	}

	/// <summary>
	/// 指定したコンポーネントを取得します。
	/// </summary>
	/// <returns>コンポーネント</returns>
	/// <param name="type">コンポーネントの型</param>
	/// <param name="name">コンポーネント名</param>
	public UIComponent GetComponent(System.Type type, string name)
	{
		foreach (UIComponent component in this.Components) {
			if (component.GetType() == type && component.Name == name) {
				return component;
			}
		}

		// Float の場合は他のフォームも探す
		FormManagerBase manager = FormManagerBase.GetInstance();
		for (int i = 0; i < manager.GetFormsNum(); i++) {
			FormBase form = manager.GetForm(i);
			if (form != this) {
				foreach (UIComponent component in form.Components) {
					if (component.GetType() == type && component.Name == name && component.DisplayMode == UIComponent.DisplayModes.Float) {
						return component;
					}
				}
			}
		}

		return null;
	}

	/**
	 * 名前からコンポーネントを取得します。
	 * @param name コンポーネントの名前
	 * @return 指定された名前のコンポーネント、見つからない場合は null
	 */
	public UIComponent GetComponent(string name)
	{
		foreach (UIComponent component in this.Components)
		{
			// Any component type matches here; only the name is compared.
			if (component.Name == name)
			{
				return component;
			}
		}

		// Float の場合は他のフォームも探す
		FormManagerBase manager = FormManagerBase.GetInstance();
		for (int i = 0; i < manager.GetFormsNum(); i++) {
			FormBase form = manager.GetForm(i);
			if (form != this) {
				foreach (UIComponent component in form.Components) {
					if (component.Name == name && component.DisplayMode == UIComponent.DisplayModes.Float) {
						return component;
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// 登録されているコンポーネントを更新します。
	/// </summary>
	public void UpdateComponents()
	{
		// The list is walked from last to first, so the most recently added component updates
		// first. Float components are skipped here and never get Update() from this method.
		for (int i = this.Components.Count - 1; i >= 0; i--) {	// コンポーネントは逆順で更新
			if (this.Components[i].DisplayMode != UIComponent.DisplayModes.Float) {
				this.Components[i].Update();
			}
		}

	}

	/// <summary>
	/// 登録されているコンポーネントを描画します。
	/// </summary>
	/// <param name="g">グラフィックス</param>
	public void DrawComponents(Graphics g)
	{
		// Only Normal components are drawn, in insertion order, so later entries draw over earlier
		// ones. Float components and any other display mode are never drawn here.
		for (int i = 0; i < this.Components.Count; i++) {
			if (this.Components[i].DisplayMode == UIComponent.DisplayModes.Normal) {
				this.Components[i].Draw(g);
			}
		}
	}

	/// <summary>
	/// 登録されているコンポーネントを描画します。
	/// </summary>
	/// <param name="g">グラフィックス</param>
	/// <param name="layer">レイヤー</param>
	public void DrawComponents(Graphics g, int layer)
	{
		for (int i = 0; i < this.Components.Count; i++) {
			if (this.Components[i].DisplayMode == UIComponent.DisplayModes.Normal) {
				if (this.Components[i].Layer == layer) {
					this.Components[i].Draw(g);
				}
			}
		}
	}

	/// <summary>
	/// 登録されているコンポーネントを描画します。
	/// </summary>
	/// <param name="g">グラフィックス</param>
	/// <param name="beginLayer">開始レイヤー</param>
	/// <param name="lastLayer">終了レイヤー</param>
	public void DrawComponents(Graphics g, int beginLayer, int lastLayer)
	{
		for (int i = 0; i < this.Components.Count; i++) {
			if (this.Components[i].DisplayMode == UIComponent.DisplayModes.Normal) {
				// Both bounds are inclusive, so (g, 2, 2) matches DrawComponents(g, 2). If
				// beginLayer is greater than lastLayer, nothing is drawn.
				if (beginLayer <= this.Components[i].Layer && this.Components[i].Layer <= lastLayer) {
					this.Components[i].Draw(g);
				}
			}
		}
	}

	/// <summary>
	/// フォームが画面を占有するかどうか
	/// </summary>
	public virtual bool IsFilledScreen
	{
		get
		{
			// By default this follows CheckMainWindow, and the base version returns true. A
			// subclass that overrides CheckMainWindow also changes this value unless it overrides
			// this property too.
			return this.CheckMainWindow();
		}
	}

} // FormBase ココマデ
} // bririlin.unity.form
