/*
 * Holds a Vector of script lists, with each Add appending one list as an element.
 */
using java.lang;
using java.util;
using main;
using data;
using form;

namespace game.field {
	/**
	 * 台詞グループ
	 */
	public class ScriptGroup {
		public Vector scripts_ = new Vector();
		
		public void Add(Vector scriptList) {
			scripts_.AddElement(scriptList);
		}
	}
}
