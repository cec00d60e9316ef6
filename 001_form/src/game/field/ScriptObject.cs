/*
 * Describes one step of a scripted sequence: id_ holds an SCR_ kind, unit_ the acting unit,
 * values_ and objects_ a kind-specific payload, and length_ a duration. Each static factory fills
 * the layout for one kind, and the shorter overloads forward defaults to the fullest form. Every
 * constructor and factory here leaves frame_ and the begin fields at their defaults.
 */
using java.lang;
using java.util;
using main;
using data;
using form;

namespace game.field {
	/**
	 * 台詞
	 */
	public class ScriptObject {
		
		/*以下、その他のフィールド------------------------------------------------*/
		public FieldUnit unit_ = null;
		/// <summary>
		/// Holds the SCR_ constant for this step; it stays 0 with the parameterless constructor,
		/// which matches SCR_SPEED.
		/// </summary>
		public int id_ = 0;
		public int frame_ = 0;
		/// <summary>
		/// The meaning of each slot depends on id_; read slots by the layout that the matching
		/// factory writes.
		/// </summary>
		public int[] values_ = null;
		/// <summary>
		/// Holds references and boxed ints, such as JInteger for action indices.
		/// </summary>
		public object[] objects_ = null;
		
		/*台詞固有の定数----------------------------------------------------------*/
		/*
		 * SCR_SPEED
		 * [0]速度
		 */
		public const int SCR_SPEED = 0;
		/*
		 * SCR_ROTATE
		 * [0]向き
		 */
		public const int SCR_ROTATE = 1;
		/// <summary>
		/// Kinds 2 through 30 follow the first two; each value is distinct and is stored in id_.
		/// </summary>
		public const int SCR_WAIT = 2;
		public const int SCR_USE_PARTS = 3;
		public const int SCR_USE_SKILL = 4;
		public const int SCR_USE_CACT = 5;
		public const int SCR_PASSIVE = 6;
		public const int SCR_PASSIVE_FAST = 7;
		public const int SCR_CAMERA_AT = 8;
		public const int SCR_CAMERA_FOLLOW = 9;
		public const int SCR_CAMERA_FOLLOW_BULLET = 10;
		public const int SCR_VIEW_CHANGE = 11;
		public const int SCR_BATTLE_END = 12;
		public const int SCR_DIVE = 13;
		public const int SCR_SURGE = 14;
		/*
		 * SCR_STATE_CHANGE
		 * [0]fighter状態
		 * [1]遷移までのフレーム数
		 */
		public const int SCR_STATE_CHANGE =15;
		public const int SCR_MESSAGE = 16;
		public const int SCR_CLRMSG = 17;
		public const int SCR_MSGWAIT = 18;
		public const int SCR_MSGPUSH = 19;
		public const int SCR_PASSIVE_MSG = 20;
		public const int SCR_SKILL = 21;
		public const int SCR_EFFECT = 22;
		public const int SCR_ACTION_INFO = 23;
		public const int SCR_AFTER_ENCHANT = 24;
		public const int SCR_SET_DIRECTION = 25;
		public const int SCR_USE_AURA = 26;
		public const int SCR_FUKIDASHI = 27;
		public const int SCR_SE = 28;
		public const int SCR_STATUS_BOX = 29;
		public const int SCR_CASKET_WAIT = 30;
		/// <summary>
		/// Stays -1 unless a factory sets a duration; Speed, Rotate, Wait, CameraAt, CameraFollow,
		/// ViewChange, Dive and Surge set it.
		/// </summary>
		public int length_ = -1;
		/// <summary>
		/// Not assigned anywhere in this class.
		/// </summary>
		public float beginUnitX_;
		public float beginUnitY_;
		public float beginUnitH_;
		public float beginUnitSpeed_;
		public float beginUnitRotate_;
		/*台詞固有の定数ここまで--------------------------------------------------*/
		
		/*コンストラクタ----------------------------------------------------------*/
		/**
		 * コンストラクタ
		 */
		public ScriptObject() {
		}
		public ScriptObject(int id) {
			this.id_ = id;
		}
		public ScriptObject(int id, FieldUnit unit) {
			this.id_ = id;
			this.unit_ = unit;
		}
		/*コンストラクタここまで--------------------------------------------------*/
		
		/*台詞固有の定数を生成する各関数------------------------------------------*/
		public static ScriptObject Speed(FieldUnit unit, int speed, int time) {
			// values_[0] holds the speed and length_ the given time; Rotate uses the same layout
			// with the rotation.
			ScriptObject script = new ScriptObject(SCR_SPEED, unit);
			script.values_ = new int[] { speed };
			script.length_ = time;
			return script;
		}
		public static ScriptObject Rotate(FieldUnit unit, int rotate, int time) {
			ScriptObject script = new ScriptObject(SCR_ROTATE, unit);
			script.values_ = new int[] { rotate };
			script.length_ = time;
			return script;
		}
		/// <summary>
		/// Carries no unit and no values_, only length_.
		/// </summary>
		public static ScriptObject Wait(int time) {
			ScriptObject script = new ScriptObject(SCR_WAIT);
			script.length_ = time;
			return script;
		}
		public static ScriptObject UseParts(FieldUnit unit, Parts parts) {
			return ScriptObject.UseParts(unit, parts, false);
		}
		public static ScriptObject UseParts(FieldUnit unit, Parts parts, bool skip) {
			ScriptObject script = new ScriptObject(SCR_USE_PARTS, unit);
			// Layout {0, -1, 0, skip flag}, with skip stored as 1 or 0; UseSkill and
			// UseCreatureAction use the same four-slot header.
			script.values_ = new int[] { 0, -1, 0, skip ? 1 : 0};
			script.objects_ = new object[] { parts };
			return script;
		}
		public static ScriptObject UseSkill(FieldUnit unit, SkillData skill, Parts parts, int cactNo, bool skip = false, ItemData item = null) {
			ScriptObject script = new ScriptObject(SCR_USE_SKILL, unit);
			script.values_ = new int[] { 0, -1, 0, skip ? 1 : 0 };
			// The objects_ order is skill, parts, boxed action index, item; item defaults to null.
			script.objects_ = new object[] { skill, parts, new JInteger(cactNo), item };
			return script;
		}
		public static ScriptObject UseCreatureAction(FieldUnit unit, int index) {
			return ScriptObject.UseCreatureAction(unit, index, false);
		}
		public static ScriptObject UseCreatureAction(FieldUnit unit, int index, bool skip) {
			ScriptObject script = new ScriptObject(SCR_USE_CACT, unit);
			script.values_ = new int[] { 0, -1, 0, skip ? 1 : 0 };
			script.objects_ = new object[] { new JInteger(index) };
			return script;
		}
		public static ScriptObject CameraAt(Viewport view, FieldUnit unit, int x, int y, int h, int time, int edging) {
			ScriptObject script = new ScriptObject(SCR_CAMERA_AT, unit);
			// values_ is {x, y, h, edging}, the view goes in objects_[0] and the time in length_.
			script.values_ = new int[] { x, y, h, edging};
			script.objects_ = new object[] { view };
			script.length_ = time;
			return script;
		}
		public static ScriptObject CameraFollow(Viewport view, FieldUnit unit, int x, int y, int h) {
			// Defaults: time 0, and beginDiv and endDiv 1.
			return ScriptObject.CameraFollow(view, unit, x, y, h, 0, 1, 1);
		}
		public static ScriptObject CameraFollow(Viewport view, FieldUnit unit, int x, int y, int h, int time, int beginDiv, int endDiv) {
			ScriptObject script = new ScriptObject(SCR_CAMERA_FOLLOW, unit);
			script.values_ = new int[] { x, y, h, beginDiv, endDiv };
			script.objects_ = new object[] { view };
			script.length_ = time;
			return script;
		}
		public static ScriptObject CameraFollowBullet(Viewport view) {
			// A one-slot values_ starting at 0, with no unit and no length_.
			return new ScriptObject(ScriptObject.SCR_CAMERA_FOLLOW_BULLET) { objects_ = new object[] { view }, values_ = new int[1] };
		}
		public static ScriptObject ViewChange(int passiveGroupIndex) {
			ScriptObject script = new ScriptObject(ScriptObject.SCR_VIEW_CHANGE);
			script.values_ = new int[] { passiveGroupIndex };
			// A fixed length_ of 5, with the group index in values_[0].
			script.length_ = 5;
			return script;
		}
		public static ScriptObject BattleEnd() {
			ScriptObject script = new ScriptObject(ScriptObject.SCR_BATTLE_END);
			return script;
		}
		public static ScriptObject Passive(int passiveGroupIndex) {
			ScriptObject script = new ScriptObject(SCR_PASSIVE);
			script.values_ = new int[] { passiveGroupIndex };
			return script;
		}
		public static ScriptObject PassiveFast() {
			ScriptObject script = new ScriptObject(SCR_PASSIVE_FAST);
			return script;
		}
		public static ScriptObject Dive(FieldUnit unit) {
			ScriptObject script = new ScriptObject(SCR_DIVE, unit);
			// length_ is set to the value of SCR_STATE_CHANGE, 15; Surge does the same.
			script.length_ = SCR_STATE_CHANGE;
			return script;
		}
		public static ScriptObject Surge(FieldUnit unit) {
			ScriptObject script = new ScriptObject(SCR_SURGE, unit);
			script.length_ = SCR_STATE_CHANGE;
			return script;
		}
		public static ScriptObject ChangeState(Fighter fighter, int state) {
			// Frame defaults to 0; the fighter goes in objects_ rather than unit_.
			return ScriptObject.ChangeState(fighter, state, 0);
		}
		public static ScriptObject ChangeState(Fighter fighter, int state, int frame) {
			ScriptObject script = new ScriptObject(SCR_STATE_CHANGE);
			// values_ is {state, frame}; per the header above, frame is the count before the
			// transition.
			script.values_ = new int[] {state, frame};
			script.objects_ = new object[] { fighter };
			return script;
		}
		public static ScriptObject Message(string text) {
			// Anchor defaults to 0.
			return ScriptObject.Message(text, 0);
		}
		public static ScriptObject Message(string text, int anchor) {
			ScriptObject script = new ScriptObject(SCR_MESSAGE);
			script.values_ = new int[] { anchor };
			script.objects_ = new object[] { text };
			return script;
		}
		public static ScriptObject ClearMessage() {
			ScriptObject script = new ScriptObject(SCR_CLRMSG);
			return script;
		}
		public static ScriptObject MessageWait() {
			// Wait defaults to -1.
			return ScriptObject.MessageWait(-1);
		}
		public static ScriptObject MessageWait(int wait) {
			ScriptObject script = new ScriptObject(SCR_MSGWAIT);
			script.values_ = new int[] { wait };
			return script;
		}
		public static ScriptObject MessagePush() {
			ScriptObject script = new ScriptObject(SCR_MSGPUSH);
			return script;
		}
		public static ScriptObject PassiveMessage() {
			ScriptObject script = new ScriptObject(SCR_PASSIVE_MSG);
			return script;
		}
		public static ScriptObject Skill(FieldUnit from, SkillData skill, Parts parts, FieldUnit target, BattleTarget bt, bool sing, int skillLevel = -1, ItemData item = null) {
			ScriptObject script = new ScriptObject(SCR_SKILL, from);
			// values_ is {sing as 1 or 0, skillLevel defaulting to -1}; objects_ is {skill, parts,
			// target unit, bt, item}.
			script.values_ = new int[] { sing ? 1 : 0, skillLevel };
			script.objects_ = new object[] { skill, parts, target, bt, item };
			return script;
		}
		public static ScriptObject Effect(FieldUnit unit, int ofsX, int ofsY, int ofsH,  int effectId, int anchor, int wait) {
			// The overloads fill in effectFlag 0, then arg null.
			return ScriptObject.Effect(unit, ofsX, ofsY, ofsH, effectId, anchor, wait, 0);
		}
		public static ScriptObject Effect(FieldUnit unit, int ofsX, int ofsY, int ofsH, int effectId, int anchor, int wait, int effectFlag) {
			return ScriptObject.Effect(unit, ofsX, ofsY, ofsH, effectId, anchor, wait, effectFlag, null);
		}
		public static ScriptObject Effect(FieldUnit unit, int ofsX, int ofsY, int ofsH, int effectId, int anchor, int wait, int effectFlag, object arg) {
			ScriptObject script = new ScriptObject(SCR_EFFECT, unit);
			// Slot 6 starts at 0 and objects_[0] at null; the offsets, effect id, anchor, wait and
			// flag fill the rest.
			script.values_ = new int[] { ofsX, ofsY, ofsH, effectId, anchor, wait, 0, effectFlag };
			script.objects_ = new object[] { null, arg };
			return script;
		}
		public static ScriptObject ActionInfo(FieldUnit from) {
			// The short form carries only the acting unit, with no payload.
			ScriptObject script = new ScriptObject(SCR_ACTION_INFO, from);
			return script;
		}
		public static ScriptObject ActionInfo(FieldUnit from, Parts arms, int armsCategory, int[] cact, SkillData useSkill, int useAuraLevel, FieldUnit target, int targetArmsCategory, int timing) {
			ScriptObject script = new ScriptObject(SCR_ACTION_INFO, from);
			script.values_ = new int[] { armsCategory, targetArmsCategory, timing, useAuraLevel };
			// Stores the target's fighter_ rather than the unit, or null when target is null.
			script.objects_ = new object[] { useSkill, target == null ? null : target.fighter_, arms, cact };
			return script;
		}
		public static ScriptObject AfterEnchant() {
			ScriptObject script = new ScriptObject(SCR_AFTER_ENCHANT);
			return script;
		}
		public static ScriptObject SetDirection(Fighter fighter, int dir) {
			// The fighter goes in objects_ and the direction in values_[0]; unit_ stays null.
			ScriptObject script = new ScriptObject(SCR_SET_DIRECTION);
			script.values_ = new int[] { dir };
			script.objects_ = new object[] { fighter };
			return script;
		}
		public static ScriptObject UseAura(FieldUnit unit) {
			ScriptObject script = new ScriptObject(SCR_USE_AURA, unit);
			return script;
		}
		public static ScriptObject Fukidashi(FieldUnit unit, int fukidashiId) {
			// Time defaults to -1.
			return ScriptObject.Fukidashi(unit, fukidashiId, -1);
		}
		public static ScriptObject Fukidashi(FieldUnit unit, int fukidashiId, int time) {
			ScriptObject script = new ScriptObject(SCR_FUKIDASHI, unit);
			// values_ is {fukidashiId, time}.
			script.values_ = new int[] { fukidashiId, time };
			return script;
		}
		public static ScriptObject Se(FieldUnit unit, int se) {
			ScriptObject script = new ScriptObject(SCR_SE, unit);
			script.values_ = new int[] { se };
			return script;
		}
		public static ScriptObject StatusBox(FieldUnit unit, int type) {
			ScriptObject script = new ScriptObject(SCR_STATUS_BOX, unit);
			script.values_ = new int[] { type };
			return script;
		}
		public static ScriptObject CasketWait() {
			// Carries no unit and no payload.
			ScriptObject script = new ScriptObject(SCR_CASKET_WAIT);
			return script;
		}
		/*台詞固有の定数を生成する各関数ここまで-----------------------------------------*/
	}
}
