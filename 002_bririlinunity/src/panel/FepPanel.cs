/*
 * Collects one label, one text box and up to two buttons, and passes their texts to the native
 * plugin to show a text-entry panel. Show blocks until the plugin returns. Start instead records
 * the panel as Current, and later Update calls poll the plugin until it finishes. In both cases
 * the returned text is written back into the text box. ComponentAction then gets the first button
 * if the plugin's first result is non-null, and the second button otherwise. The label, text box
 * and both buttons must be added before Show or Start.
 */
using java.lang;

using bririlin.common.cfg;
using bririlin.unity.util;
using bririlin.unity.native;
using bririlin.unity.ui;

namespace bririlin.unity.panel {
public abstract class FepPanel {
	
	public const int SOFT_KEY_1 = 0;
	public const int SOFT_KEY_2 = 1;
	
	public const int BUTTON_PRESSED =
			1;
	public const int SELECTION_CHANGED =
			2;
	public const int TEXT_CHANGED =
			3;
	
	/// <summary>
	/// Panel started by Start or Start_iOS and not yet finished; Update clears it once the plugin
	/// reports completion.
	/// </summary>
	private static FepPanel current_ = null;
	
	private Label label_;
	private TextBox text_;
	private Button btn1_, btn2_;
	
	private int delay_ = 0;
	
	public abstract void ComponentAction(
			Component c,
			int type,
			int param);
	
	public static FepPanel Current {
		get {
			return current_;
		}
	}

	public FepPanel () {
	}
	
	public void SetLayoutManager (object obj) {		
	}
	
	public void SetComponentListener (object obj) {
	}
	
	public void SetSoftLabel (int key, string text) {
	}
	
	public int GetWidth () {
		return 240;
	}
	
	public int GetHeight () {
		return 240;
	}
	
	public void Add (Component component) {
		if (component is Label) {
			this.label_ = (Label)component;
		}
		if (component is TextBox) {
			this.text_ = (TextBox)component;
		}
		if (component is Button) {
			// The first button added becomes btn1_; every later button replaces btn2_.
			if (this.btn1_ == null) {
				this.btn1_ = (Button)component;
			} else {
				this.btn2_ = (Button)component;
			}
		}
	}
	
	[System.Obsolete("dalviren.panel.MainPanel.Show()を使用してください")]
	public void Show () {
		if (Config.PRINT) {
			Log.Info("入力パネルはiPhone対応に向けて処理をブロックさせず、dalviren.panel.MainPanel.Show() の第二引数にイベントハンドラを指定する方式に書き換えてください。", null);
		}
		string[] ret = BririlinPlugin.ShowFepPanel(
				this.label_.text_,
				this.text_.text_,
				this.text_.mode_,
				this.btn1_.label_,
				this.btn2_.label_,
				this.text_.maxLength_);
		
		this.text_.text_ = ret[1];

		if (ret[0] != null) {
			ComponentAction(this.btn1_, BUTTON_PRESSED, 0);
		} else {
			ComponentAction(this.btn2_, BUTTON_PRESSED, 0);
		}
	}

	public void Start() {
		current_ = this;
		delay_ = 2;
		BririlinPlugin.StartFepPanel(
				this.label_.text_,
				this.text_.text_,
				this.text_.mode_,
				this.btn1_.label_,
				this.btn2_.label_,
				this.text_.maxLength_);
	}
	
	public void Start_iOS(int maxLen) {
		current_ = this;
		delay_ = 2;
		BririlinPlugin.StartFepPanel(
				this.label_.text_,
				this.text_.text_,
				this.text_.mode_,
				this.btn1_.label_,
				this.btn2_.label_,
				maxLen);
	}

	internal bool Update() {
		if (Config.UNITY_EDITOR) {
			// Only in the editor, the plugin is not polled while the countdown stays positive;
			// with delay_ = 2, the first call returns false and the second goes on to poll.
			if (--this.delay_ > 0) {
				return false;
			}
		}
		if (!BririlinPlugin.IsFepPanelFinish()) {
			return false;
		}
		
		current_ = null;
		string[] ret = BririlinPlugin.GetFepPanelResult();
		this.text_.text_ = ret[1];
		if (ret[0] != null) {
			ComponentAction(this.btn1_, BUTTON_PRESSED, 0);
		} else {
			ComponentAction(this.btn2_, BUTTON_PRESSED, 0);
		}
		return true;
	}

	/// <summary>
	/// Counts characters 32 to 126 and U+FF61 to U+FF9F as width 1 and all others as 2, so "ab"
	/// followed by one kanji gives 1 + 1 + 2 = 4.
	/// </summary>
	protected int GetStringLength(string s) {
		int l = 0;
		for (int i = 0; i < StringEx.Length(s); i++) {
			if (IsSimpleChara(StringEx.CharAt(s, i))) {
				l ++;
			} else {
				l += 2;
			}
		}
		return l;
	}
	
	private bool IsSimpleChara(char c) {
		return (c < 127 && c >= ' ')
				|| ((c > '\uFF60' && c <= '\uFF9F'));
	}
	
	public class Display {
		
		public static void SetCurrent (FepPanel panel) {
		}

		public static void SetCurrent(Canvas canvas) {
		}
	}
}
}
