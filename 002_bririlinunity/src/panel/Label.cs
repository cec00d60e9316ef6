/*
 * Holds a label's text, translated when given, for the input panel; a label made without text
 * holds "", its size is fixed and its setters do nothing.
 */
using bririlin.common.cfg;
using bririlin.unity.util;

namespace bririlin.unity.panel {
public class Label : Component {

	public string	text_;

	public Label() {
		this.text_	= "";
	}

	public Label(string text) {
		this.text_	= Language.TranslateText(text, true);
	}

	public int GetWidth() {
		return 240;
	}

	public int GetHeight() {
		return 12;
	}

	public void SetLocation(int x, int y) {
	}

	public void SetText(string text) {
	}
}
}
