/*
 * Shows a text-entry panel with a label, a text box and OK/back buttons for entering a string such
 * as a name. Init lays the controls out around the panel centre and records the length and width
 * limits. The callback form of Show saves the canvas and its soft labels and returns at once,
 * while the obsolete form loops until input ends. ComponentAction checks the text on OK; on
 * failure it shows a warning and restarts input, and on success or back it sets result_, switches
 * back to the saved canvas, calls the callback and restores the soft labels.
 */
using System;
using java.lang;
using bririlin.unity.panel;
using bririlin.unity.ui;
using bririlin.common.cfg;
using bririlin.unity.util;
using bririlin.unity.surface;

namespace dalviren.panel
{
	public class MainPanel : FepPanel
	{
		public MainPanel() { }
		/// <summary>
		/// By default input is limited to 14 characters and uses input mode 2.
		/// </summary>
		public MainPanel(string label, string defaultText, int maxLength = 14, int inputMode = 2, string itemName = null) {
			Init(label, defaultText, maxLength, inputMode, itemName);
		}

		public delegate void OnFinishMethod(string result);

		/// <summary>
		/// These characters are rejected in input by default; SetProhibition replaces the set.
		/// </summary>
		private char[] prohibition_ = new char[] { '/', '|', '<', '>' };
		private string itemName_ = "名前";
		private bool endMark_ = true;
		private int inputMode_ = 2;
		private Label lbl1;
		private TextBox txtBox;
		private Button btn;
		private Button btn2;
		private Canvas bkCanvas_;
		private int maxLength_;
		private int maxWidth_;
		private bool trim_;
		private bool end_;
		public string result_;
		public string defaultText_;
		public string originalText_;
		private string[] bkSoftLabels_ = new string[4];

		private OnFinishMethod onFinishMethod_;

		private void Init(string label, string defaultText, int maxLength, int inputMode, string itemName) {
			originalText_ = defaultText;
			maxLength_ = maxLength;
			inputMode_ = inputMode;
			if (itemName != null) {
				itemName_ = itemName;
			}
			// Any input mode other than 2 turns off the end mark and turns on trimming.
			if (inputMode != 2) {
				endMark_ = false;
				trim_ = true;
			}

			string str = "";
			// maxWidth_ is the pixel width of maxLength_ copies of "w", e.g. 14 of them. It is the
			// limit used instead of character count when the language is not Japanese.
			for (int i = 0; i < maxLength_; i++) {
				str += "w";
			}
			// 現在の幅を覚えておく
			maxWidth_ = GetStringWidth(str);
			if (!Language.Japanese()) {
				// 英語バージョンなら
				string newstr = "";
				// Cuts the default text to its longest prefix that fits within maxWidth_.
				for (int i = 0; i < defaultText.Length; i++) {
					str = newstr + defaultText[i];
					if (GetStringWidth(str) > maxWidth_) {
						break;
					}
					newstr = str;
				}
				defaultText = newstr;
			}

			lbl1 = new Label(label);
			// defaultText_ is read back from this box after creation, so it matches what the user
			// first sees, including any truncation. originalText_ keeps the text exactly as passed
			// in.
			txtBox = new TextBox(defaultText, 20, 1, 0);
			txtBox.SetInputMode(inputMode);
			txtBox.SetMaxLength(maxLength);
			btn = new Button("決定");
			btn2 = new Button("戻る");
			// defaultTextを書き換えている場合があるので
			defaultText_ = txtBox.GetText();

			SetLayoutManager(null);
			lbl1.SetLocation(GetWidth() / 2 - lbl1.GetWidth() / 2,      GetHeight() / 2 - lbl1.GetHeight() - 16);
			txtBox.SetLocation(GetWidth() / 2 - txtBox.GetWidth() / 2,  GetHeight() / 2 - 16 + 4);
			btn.SetLocation(GetWidth() / 2 - btn.GetWidth() - 4,        GetHeight() / 2 + txtBox.GetHeight() - 16 + 8);
			btn2.SetLocation(GetWidth() / 2 + 4,                        GetHeight() / 2 + txtBox.GetHeight() - 16 + 8);

			Add(lbl1);
			Add(txtBox);
			Add(btn);
			Add(btn2);
			SetComponentListener(this);
		}

		/// <summary>入力パネルを表示します</summary>
		[Obsolete("入力パネルはiPhone対応に向けて処理をブロックさせず、"
			+ "第二引数にイベントハンドラを指定する方式に書き換えてください。")]
		public virtual string Show(Canvas canvas) {
			bkCanvas_ = canvas;
			Display.SetCurrent(this);
			SetSoftLabel(0, "");
			SetSoftLabel(1, "");

			end_ = false;
			// The blocking form keeps calling Show with a 1 ms sleep until ComponentAction sets
			// end_.
			while (!end_) {
				Show();
				IApplication.Sleep(1);
			}
			return result_;
		}

		public virtual void Show(Canvas canvas, OnFinishMethod onFinishMethod) {
			// 表示中のキャンバスと、ソフトラベルを覚えておきます
			bkCanvas_ = canvas;
			// All four soft labels are saved and then blanked; they are restored once input ends.
			bkSoftLabels_[0] = canvas.GetSoftLabel(0);
			bkSoftLabels_[1] = canvas.GetSoftLabel(1);
			bkSoftLabels_[2] = canvas.GetSoftLabel(2);
			bkSoftLabels_[3] = canvas.GetSoftLabel(3);
			canvas.SetSoftLabel("", "", null, null);
			canvas.UpdateSoftLabel();

			Display.SetCurrent(this);
			end_ = false;
			onFinishMethod_ = onFinishMethod;
			Start();
		}

		public override void ComponentAction(bririlin.unity.panel.Component c, int type, int param) {
			int err = 0;
			if (type == BUTTON_PRESSED) {
				if (c == btn) {
					// 値取得
					// 改行を消す
					string str = txtBox.GetText().Replace('\n', ' ');
					if (trim_) {
						// 先頭と末尾の空白を消せ
						str = str.Trim();
					}

					err = 0;
					// When the language is not Japanese the limit is pixel width; otherwise it is
					// character count.
					bool notJapanese = !Language.Japanese();
					if (notJapanese) {
						if (GetStringWidth(str) > maxWidth_) {
							// 幅を超えていたら
							err = 1;
						}
					} else {
						if (GetStringLength(str) > maxLength_) {
							// 文字数を超えていたら
							err = 1;
						}
					}

					// In debug builds, over-long input is accepted, but only when inputMode_ is 0.
					if ((Config.DEBUG) && (err == 1)) {
						// デバッグ版なら入力文字数を無視する
						if (inputMode_ == 0) {	// 数値と日本語では力ずく無視をしない
							err = 0;
							Log.Info("文字数を超えましたが無視します　※デバッグ版", null);
						}
					}

					// 使うと嫌がる文字の存在チェック
					for (int i = 0; i < prohibition_.Length; i++) {
						if (str.IndexOf(prohibition_[i]) != -1) {
							err = 2;
							break;
						}
					}
					// '\b' and whitespace are removed before measuring, so text made only of these
					// counts as empty.
					if (StringEx.Length(str.Trim('\b').Trim()) == 0) {
						// 空または、スペースのみは禁止
						err = 3;
					}
					// This check runs last and each check overwrites err, so "';" takes
					// precedence; otherwise the last failing check decides which message is shown.
					if (str.Contains("';")) {
						err = 4;
					}
					if (err == 0) {
						result_ = str;
						// Unchanged input returns the untouched originalText_ without a marker;
						// edited input gets a trailing '\b' end mark.
						if (result_.Equals(defaultText_)) {
							result_ = originalText_;
						} else {
							result_ += '\b';
						}
						// With endMark_ off, every trailing '\b' is stripped, including the one
						// just added.
						while (!endMark_ && (result_.EndsWith('\b'))) {
							result_ = StringEx.SubstringJ(result_, 0, StringEx.Length(result_) - 1);
						}
						Display.SetCurrent(bkCanvas_);
						end_ = true;
					} else if (err == 1) {
						// 文字数が多すぎ
						int limit = maxLength_;
						// In Japanese the limit shown is half of maxLength_, e.g. 14 gives 7
						// full-width characters. Other input modes show maxLength_ as is, and
						// non-Japanese text gets a message with no number.
						if (Language.Japanese()) {
							// 全角なので
							limit /= 2;
						}
						string res = "全角<0>文字以内にして下さい";
						if (inputMode_ != 2) {
							// 数値と日本語では全角では無い上に名前では無いのでこっち
							res = "<0>文字以内にして下さい";
							limit = maxLength_;
						}
						// 英語なら上書き
						if (notJapanese) {
							res = "内容を短くして下さい";
						}
						Dialog dialog = new Dialog(Dialog.TYPE_WARNING, "ﾒｯｾｰｼﾞ");
						dialog.SetText(StringUtil.Replace(Language.TranslateText(res, true), JString.ValueOf(limit)));
						// With GUI dialogs, the dialog's callback restarts input and the return
						// skips the end handling below. Otherwise the dialog is shown first and
						// the code falls through to ReStart.
						if (Config.GUI_DIALOG) {
							dialog.Show(delegate(int result) {
								ReStart();
							});
							return;
						} else {
							dialog.Show();
						}
					} else if (err == 2) {
						// 使っちゃいけない文字
						Dialog dialog = new Dialog(Dialog.TYPE_WARNING, "ﾒｯｾｰｼﾞ");
						// Builds the list of forbidden characters separated by spaces for the
						// message.
						string prohibited = "";
						for (int i = 0; i < prohibition_.Length; i++) {
							if (StringEx.Length(prohibited) > 0) {
								prohibited += " ";
							}
							prohibited += prohibition_[i];
						}
						dialog.SetText(StringUtil.Replace(Language.TranslateText("システムの都合上 <0> は使えません", true), prohibited));
						if (Config.GUI_DIALOG) {
							dialog.Show(delegate(int result) {
								ReStart();
							});
							return;
						} else {
							dialog.Show();
						}
					} else if (err == 3) {
						// 空だよ
						Dialog dialog = new Dialog(Dialog.TYPE_WARNING, "ﾒｯｾｰｼﾞ");
						dialog.SetText(StringUtil.Replace(Language.TranslateText("<0>を入力して下さい", true), itemName_));
						if (Config.GUI_DIALOG) {
							dialog.Show(delegate(int result) {
								ReStart();
							});
							return;
						} else {
							dialog.Show();
						}
					} else if (err == 4) {
						// 使っちゃいけない文字
						Dialog dialog = new Dialog(Dialog.TYPE_WARNING, "ﾒｯｾｰｼﾞ");
						dialog.SetText(StringUtil.Replace(Language.TranslateText("システムの都合上 <0> は使えません", true), "';"));
						if (Config.GUI_DIALOG) {
							dialog.Show(delegate(int result) {
								ReStart();
							});
							return;
						} else {
							dialog.Show();
						}
					}
				} else {
					// Any other button ends input with a null result.
					result_ = null;
					Display.SetCurrent(bkCanvas_);
					end_ = true;
				}
			}

			// The callback runs before the saved soft labels are put back on the canvas.
			if (end_) {
				if (onFinishMethod_ != null)
					onFinishMethod_.Invoke(result_);
				bkCanvas_.SetSoftLabel(bkSoftLabels_[0], bkSoftLabels_[1], bkSoftLabels_[2], bkSoftLabels_[3]);

			} else {
				ReStart();
			}
		}

		private void ReStart() {
			Start();
		}

		/// <summary>使うと嫌がる文字をセットします(default:'/','|','<','>')</summary>
		public void SetProhibition(char[] words) {
			// null clears the set so that no character is rejected. Otherwise the array is copied,
			// so later changes to the caller's array have no effect.
			if (words == null) {
				prohibition_ = new char[] { };
			} else {
				prohibition_ = new char[words.Length];
				JSystem.Arraycopy(words, 0, prohibition_, 0, words.Length);
			}
		}

		public void SetItemName(string name) {
			itemName_ = name;
		}

		public void SetEndMark(bool enable) {
			endMark_ = enable;
		}
		public void SetTrim(bool enable) {
			trim_ = enable;
		}

		private int GetStringWidth(string str) {
			// フォント幅を取得する
			Font fnt = new Font();
			int res = fnt.StringWidth(str);
			fnt.Dispose();
			return res;
		}
	}
}
