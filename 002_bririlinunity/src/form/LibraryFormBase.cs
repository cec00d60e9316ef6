/*
 * Base for the library's overlay forms. It wires each form to the app, canvas and form manager,
 * hooks touch events on the game view, and supplies soft-key checks, translated text and a
 * touch-value scheme. Subclasses must call base.Init before using canvas_ or app_, and base.Finish
 * to drop the hook. Touch values pack a type in the high 16 bits and a value in the low 16.
 * VALUE_SELECT maps onto select_, and a released ID_DLGCMD touch writes its value to the top form
 * and then clicks a key.
 */
using JString = java.lang.JString;
using java = bririlin.unity;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
namespace bririlin.unity.form {
	public class LibraryFormBase : FormBase {
		internal IApplication app_;
		internal Canvas canvas_;
		internal SurfaceBase view_;
		internal int update_;
		internal int draw_;
		protected int select_;

		protected const int ID_DLGCMD = 2;
		public const int VALUE_SCROLL = 1<<16;
		public const int VALUE_SELECT = 1<<17;
		internal LibraryFormBase(int id)
			: base(id){
			select_ = 0;
		}

		// Formstatus.AppInit
		public override bool Init() {
			app_ = IApplication.GetCurrentApp();
			canvas_ = Canvas.GetInstance();
			formManager_ = FormManagerBase.GetInstance();
			update_ = 0;
			draw_ = 0;
			//ボタンチェック
			canvas_.DecideKeyState();
			//サーフェイスリストから目的のサーフェイスを取得
			var list = Canvas.GetInstance().GetSurfaceManager().GetSurfaceList();
			for(int i=0; i<list.Size(); i++){
				var tmp = list.ElementAt(i);
				// Hooks only the first surface whose runtime type name contains "GameView";
				// without one, view_ stays null and no touch events reach this form.
				if(tmp.GetType().Name.Contains("GameView")){
					view_ = tmp;
					break;
				}
			}
			if(view_ != null){
				view_.RegistTouchEventHook(this, OnTouchEvent);
			}
			return true;
		}
		public override bool Update() {
			// Wraps to 0 once it reaches int.MaxValue instead of overflowing.
			update_ = (update_+1)%int.MaxValue;
			return true;
		}
		public override void Draw(Graphics g) {
			draw_ = (draw_+1)%int.MaxValue;
			return;
		}

		// Formstatus.AppRestart
		public override bool Resume() {
			return true;
		}
		// Formstatus.AppExit
		public override bool Finish() {
			if(view_ != null){
				view_.UnregistTouchEventHook(this);
			}
			return true;
		}
		public bool IsPushSoftLabel(string softlabel, int key = 0) {
			var l = canvas_.GetSoftLabelL();
			var r = canvas_.GetSoftLabelR();
			// && binds before ||, so a pulse of key returns true on its own, whatever the labels.
			// Otherwise the label must match that soft key's text and the key must pulse.
			if(l != null &&  l.Equals(softlabel) && canvas_.CheckKeyPulse((int)Keys.Soft1) || canvas_.CheckKeyPulse(key)) {
				return true;
			}
			if(r != null &&  r.Equals(softlabel) && canvas_.CheckKeyPulse((int)Keys.Soft2) || canvas_.CheckKeyPulse(key)) {
				return true;
			}
			return false;
		}
		public static string Replace(string text, string arg){
			return StringUtil.Replace(text, arg);
		}
		public string Replace(string text, string oldStr, string newStr){
			return StringUtil.Replace(text, oldStr, newStr);
		}
		public static string LT(string text) {
			return Language.TranslateText(text);
		}
		public static string LT(string text, string arg) {
			return Replace(Language.TranslateText(text), arg);
		}
		public static string LT(string text, long arg) {
			return Replace(Language.TranslateText(text), JString.ValueOf(arg));
		}
		public virtual bool OnTouchEvent(TouchEvent e) {
			var c = e.component;
			switch(c.id) {
			case ID_DLGCMD:
				OnTouchDlgCmd(e.type, c.value, e);
				return false;
			}	
			return true;
		}
		// タッチイベント.
		public override int GetTouchValue(int type, int index) {
			// Only the high half picks the slot, so VALUE_SELECT | 3 reads select_.
			type = (int)(type&0xffff0000);
			if(type == VALUE_SELECT) {
				return select_;
			}
			return base.GetTouchValue(type, index);
		}
		public override void SetTouchValue(int type, int value) {
			type = (int)(type&0xffff0000);
			if(type == VALUE_SELECT) {
				select_ = value;
				return;
			}
			base.SetTouchValue(type, value);
		}
		public int Tv(int type, int value) {
			// Tv(VALUE_SELECT, 3) gives 0x20003; a negative value keeps only its low 16 bits, so
			// -1 fills the low half with 0xffff.
			return (type|(short)value&0xffff);
		}
		internal void Set(int value, TouchComponent c) {
			Set(GetTouchValueAccessor(), (int)(value&0xffff0000), BitUtil.Split(value)[1], c);
		}
		internal void Set(TouchValueAccessor va, int value, TouchComponent c) {
			Set(va, (int)(value&0xffff0000), BitUtil.Split(value)[1], c);
		}
		internal void Set(int type, int value, TouchComponent c) {
			Set(GetTouchValueAccessor(), type, value, c);
		}
		internal void Set(TouchValueAccessor va, int type, int value, TouchComponent c) {
			// A zero type skips the main write; any extendValues on the component's option are
			// each split the same way and written too.
			type = (int)(type&0xffff0000);
			if(type != 0)
				va.SetTouchValue(type, value);
			if(c != null && c.option != null && c.option.extendValues != null) {
				var dvalues = c.option.extendValues;
				for(int i = 0; i < dvalues.Length; ++i) {
					va.SetTouchValue((int)(dvalues[i]&0xffff0000), BitUtil.Split(dvalues[i])[1]);
				}
			}
		}
		internal int Get(int type) {
			return Get(GetTouchValueAccessor(), type);
		}
		internal int Get(TouchValueAccessor va, int type) {
			type = (int)(type&0xffff0000);
			return va.GetTouchValue(type, 0);
		}
		// typeとvalueをつなげる
		internal int Join(int type, int v) {
			// A type that fits in a short is used as it is; a larger one, such as VALUE_SELECT
			// (0x20000), is shifted down to 2 before joining with v.
			short t = (short)type;
			if(type < short.MinValue || short.MaxValue < type) {
				t = (short)(type>>16);
			}
			return BitUtil.Join(t, (short)v);
		}
		internal TouchValueAccessor GetTouchValueAccessor() {
			// Touch values always go to the top form, not necessarily to this one.
			return formManager_.GetTopForm();
		}
		internal int GetKey(TouchComponent c, int defaultKey) {
			if(c.option != null && c.option.keys != null && c.option.keys.Length > 0) {
				return c.option.keys[0];
			}
			return defaultKey;
		}
		protected static void AddTouch(Graphics g, int ID, int x, int y, int w, int h, TouchOption option = null){
			AddTouch(ID, x+g.GetOriginX(), y+g.GetOriginY(), w, h, option);
		}
		protected static void AddTouch(Graphics g, int ID, int x, int y, int w, int h, int value, TouchOption option = null){
			AddTouch(ID, x+g.GetOriginX(), y+g.GetOriginY(), w, h, value, option);
		}
		protected static void AddTouch(int ID, TouchOption option = null) {
			var app = IApplication.GetCurrentApp();
			var w = app.GetWidth();
			var h = app.GetHeight();
			var ratio = app.GetScaleRatio();
			var scrw = w/ratio*100f;
			var scrh = h/ratio*100f;
			// Covers the whole logical screen, sized the same way as in the forms' Draw methods.
			AddTouch(ID, 0, 0, (int)scrw, (int)scrh, option);
		}
		protected static void AddTouch(int ID, int x, int y, int w, int h, TouchOption option = null) {
			AddTouch(ID, x, y, w, h, 0, option);
		}
		protected static void AddTouch(int ID, int x, int y, int w, int h, int value, TouchOption option = null) {
			var fm = IApplication.GetCurrentApp().GetFormManager();
			// Forms below the top one add nothing, so touch areas come only from the form on top.
			if(fm.GetCurrentForm() != fm.GetTopForm()) return;
			SurfaceManagerBase.CurrentSurface.AddTouchComponent(ID, x, y, w, h, value, option);
		}
		internal void OnTouchDlgCmd(int type, int v, TouchEvent e) {
			switch(type) {
			case TouchEvent.TYPE_UP:
			case TouchEvent.TYPE_ENTER:
				// Enter and release both write the value; only release also clicks the option's
				// first key, or KEY_OK when it has none.
				Set(v, e.component);
				if(type == TouchEvent.TYPE_UP)
					canvas_.KeyClick(GetKey(e.component, Canvas.KEY_OK));
				break;
			}
		}
	}
}
