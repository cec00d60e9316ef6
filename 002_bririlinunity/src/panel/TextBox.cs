/*
 * Holds the initial text, input mode and length limit that FepPanel passes to the native panel.
 * The constructor strips backspace characters from the text and starts in KANA mode. SetInputMode
 * and SetMaxLength change what the next Show or Start sends, and maxLength_ stays zero until it is
 * set.
 */
using System;

using bririlin.common.cfg;
using bririlin.unity.util;

namespace bririlin.unity.panel {
public class TextBox : Component {
	public const int DISPLAY_ANY = 0;

	public const int DISPLAY_PASSWORD = 0;

	public const int NUMBER = 0;

	public const int ALPHA = 1;

	public const int KANA = 2;

	public string	text_;
	
	public int columns_;
	public int mode_;
	public int maxLength_;
	
	public TextBox(
			string text,
			int columns,
			int rows,
			int mode){
		
		this.text_ = StringUtil.Replace(text, "\b", "");
		this.columns_ = columns;
		
		this.mode_ = KANA;
	}

	public int GetWidth() {
		return 240;
	}

	public int GetHeight() {
		return 12;
	}

	public void SetLocation(int x, int y) {
	}

	public void SetInputMode(int mode) {
		this.mode_ = mode;
	}

	public void SetMaxLength(int length) {
		maxLength_ = length;
	}

	public string GetText() {
		return this.text_;
	}
}
}
