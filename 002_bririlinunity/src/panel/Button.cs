/*
 * Holds a button's translated label for the input panel; its size is fixed at 60 by 12 and its
 * setters do nothing.
 */
using bririlin.common.cfg;
using bririlin.unity.util;

namespace bririlin.unity.panel {
public class Button : Component {

	public string	label_;

	public Button (string text) {
		this.label_	= Language.TranslateSoftLabel(Language.TranslateText(text, true));
	}
	
	public int GetWidth(){
		return 60;
	}

	public int GetHeight(){
		return 12;
	}

	public void SetLocation(int x, int y) {
	}

	public void SetEnabled(bool enable) {
	}
}
}
