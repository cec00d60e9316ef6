/*
 * Models one owned part or weapon: a master-data id plus its own state, which is quality,
 * attribute, level and experience, bonus stats, special effects and four reinforce slots. From
 * that state it computes effective stats, prices, experience and reinforcement values. GetSpeck
 * stacks, in order, the master stats, bonusSpeck_, level bonuses, the cached slot values and the
 * special effects. The reinforce path runs SetReinforceSlot, then UpdateReinforceSlot, then
 * GetReinforceSpeck, then GetReinforce, and leaves each slot's specks_ cached for GetSpeck to
 * read. All instances share one static AppData reference and static scratch buffers, so an array
 * returned by GetReinforce is reused by the next call.
 */
using System;
using main;
using game.room;
using data;
using java.util;
using java.lang;
using java.io;
using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.util;

namespace game
{
	public class Parts
	{
		/// <summary>マスターデータ</summary>
		private static AppData apdat_ = null;

		/// <summary>モデルID</summary>
		public int modelId_;

		/// <summary>品質</summary>
		public int quality_; // 0:通常 1:高品質 2:特上 3:最高品質

		/// <summary>使用回数</summary>
		public int useNum_;

		/// <summary>使用最大値</summary>
		public int useMax_;

		/// <summary>使用最大値（拡張）</summary>
		public int advUseMax_;

		/// <summary>属性</summary>
		public int attribute_;

		/// <summary>追加ステータス値</summary>
		public int[] bonusSpeck_;

		/// <summary>自動リロード</summary>
		public int autoReload_;

		/// <summary>デフォルト属性</summary>
		public int defaultAttribute_;

		///----------------------
		/// 強化適正部品用
		///----------------------

		/// <summary>強化スロット最大数</summary>
		public const int REINFORCE_SLOT_MAX = 4;

		/// <summary>特殊効果情報</summary>
		public const int SE_ID = 0, SE_VALUE = 1, SE_ISMUL = 2, SE_FIX = 3, SE_END = 4;
		/// <summary>
		/// Each element is an int[SE_END] row laid out as id, value, multiplicative flag and fixed
		/// flag, indexed by the SE_ constants above.
		/// </summary>
		public Vector specialEffects_;

		///----------------------
		/// 激化修理用
		///----------------------

		/// <summary>レベル上限</summary>
		public const int LEVEL_MAX = 99;
		/// <summary>
		/// Level 30 ends the first level-bonus curve in GetSpeck, and the same value is used as a
		/// percentage in several formulas (the sub-slot ratio, the post-30 share and one
		/// GetBonusSpeckMax ratio).
		/// </summary>
		public const int LEVEL_HIGH = 30;

		/// <summary>レベル</summary>
		public int level_;

		/// <summary>経験値</summary>
		public int exp_;

		/// <summary>品質最大値</summary>
		public const int QUALITY_MAX = 3;

		/// <summary>ランダム属性用バッファ</summary>
		private static int[] setRandomAttribute_buffer;

		/// <summary>強化テーブル生成用リザルト</summary>
		private static int[][][] makeReinforceTable_result;

		/// <summary>強化テーブル生成用index</summary>
		private static int[] makeReinforceTable_indices;

		/// <summary>強化スロット</summary>
		public ReinforceSlot[] reinforceSlot_ = new ReinforceSlot[REINFORCE_SLOT_MAX];

		///----------------------
		/// コンストラクタ
		///----------------------

		public Parts() {
			// The AppData reference is static and fetched only once, so every instance reads the
			// same master data and player collections through apdat_.
			if (apdat_ == null) { apdat_ = AppData.GetInstance(); }
			// 18 entries, so every stat id passed to GetSpeck or GetBonusSpeckMax must be in
			// 0..17.
			bonusSpeck_ = new int[18];
			specialEffects_ = new Vector();
			reinforceSlot_ = new ReinforceSlot[REINFORCE_SLOT_MAX];
			for (int i = 0; i < reinforceSlot_.Length; i++) {
				// Slot 0 is always the main slot and the rest are sub slots, which
				// GetSlotTypeRatio scales to 100% and 30% respectively.
				reinforceSlot_[i] = new ReinforceSlot(i == 0 ? ReinforceSlot.TYPE_MAIN : ReinforceSlot.TYPE_SUB);
			}
		}

		public Parts(PartsData model) : this() {
			Init(model);
		}

		/// <summary>
		/// Resets all instance state from the master record and returns this so that construction
		/// and reload can chain it. It discards any quality bonus, slot contents and earlier
		/// special effects.
		/// </summary>
		public Parts Init(PartsData model) {

			modelId_ = model.id_;						// モデルID
			// Read through GetSpeck, so the value includes whatever bonusSpeck_, level and slots
			// the instance holds at this point in Init.
			useMax_ = GetSpeck(10);						// 使用回数
			useNum_ = useMax_;							// 使用回数
			quality_ = 0;								// 品質
			attribute_ = model.attribute_;				// 属性
			defaultAttribute_ = attribute_;				// デフォルト属性
			level_ = 1;									// レベル
			exp_ = 0;									// 経験値

			Util.ArrayInit(bonusSpeck_, 0);

			/// 特殊効果
			specialEffects_ = new Vector();
			for (int i = 0; i < model.seBase_.Length; i++) {
				// Master rows whose first value is -1 are empty entries and are skipped.
				if (model.seBase_[i][0] == -1) { continue; }
				int[] se = new int[SE_END];
				// Copies the master row into a fresh SE_END-length array, so the row cannot be
				// longer than SE_END.
				JSystem.Arraycopy(model.seBase_[i], 0, se, 0, model.seBase_[i].Length);
				// Effects that come from master data are marked fixed. IsFixedSpecialEffect and
				// CheckAndResetSe treat fixed entries as permanent.
				se[SE_FIX] = 1;
				specialEffects_.AddElement(se);
			}

			// 強化スロット
			for (int i = 0; i < reinforceSlot_.Length; i++) {
				reinforceSlot_[i] = new ReinforceSlot(i == 0 ? ReinforceSlot.TYPE_MAIN : ReinforceSlot.TYPE_SUB);
			}

			return this;
		}

		/// <summary>マスターデータ取得</summary>
		public PartsData GetData() { return apdat_.partsData_[modelId_]; }

		/// <summary>タイプ取得</summary>
		public int GetTypeA() { return GetData().GetTypeA(); }

		/// <summary>名前取得</summary>
		public string GetName() {
			PartsData md = apdat_.partsData_[modelId_];
			return md.GetName(quality_, attribute_);
		}

		/// <summary>弾データ取得</summary>
		public BulletData GetBullet() {
			PartsData md = GetData();
			if (md == null) { return null; }
			return md.GetBullet();
		}

		///----------------------
		/// シリアライズ
		///----------------------

		public void Serialize(OutputStream os)
		{
			// Full save format: an int id, five single bytes, level and exp as ints, 18 bonus
			// ints, the four slots, then an effect count and SE_END ints per effect. Deserialize
			// must read in exactly this order.
			StreamUtil.WriteInt(os, modelId_); // modelId_
			// The byte casts keep only the low 8 bits, so use counts, quality and attribute ids
			// outside the sbyte range do not round-trip.
			StreamUtil.WriteByte(os, (sbyte)useNum_); // useNum_
			StreamUtil.WriteByte(os, (sbyte)useMax_); // useMax_
			StreamUtil.WriteByte(os, (sbyte)quality_); // quality_
			StreamUtil.WriteByte(os, (sbyte)attribute_); // attribute_
			StreamUtil.WriteByte(os, (sbyte)defaultAttribute_); // defaultAttribute_
			StreamUtil.WriteInt(os, level_); // level_
			StreamUtil.WriteInt(os, exp_); // exp_
			for (int i = 0; i < bonusSpeck_.Length; i++) {
				StreamUtil.WriteInt(os, bonusSpeck_[i]); // bonusSpeck_
			}
			for (int i = 0; i < reinforceSlot_.Length; i++) {
				reinforceSlot_[i].Serialize(os);
			}
			StreamUtil.WriteInt(os, specialEffects_.Size());
			for (int i = 0; i < specialEffects_.Size(); i++) {
				int[] se = (int[])specialEffects_.ElementAt(i);
				for (int j = 0; j < se.Length; j++) {
					StreamUtil.WriteInt(os, se[j]); // specialEffects_
				}
			}
		}

		public void Deserialize(InputStream stream) {
			modelId_ = StreamUtil.ReadInt(stream); // modelId_
			useNum_ = StreamUtil.ReadByte(stream); // useNum_
			useMax_ = StreamUtil.ReadByte(stream); // useMax_
			quality_ = StreamUtil.ReadByte(stream); // quality_
			attribute_ = StreamUtil.ReadByte(stream); // attribute_
			defaultAttribute_ = StreamUtil.ReadByte(stream); // defaultAttribute_
			level_ = StreamUtil.ReadInt(stream); // level_
			exp_ = StreamUtil.ReadInt(stream); // exp_
			this.bonusSpeck_ = new int[18];
			for (int i = 0; i < bonusSpeck_.Length; i++) {
				bonusSpeck_[i] = StreamUtil.ReadInt(stream); // bonusSpeck_
			}
			for (int i = 0; i < reinforceSlot_.Length; i++) {
				reinforceSlot_[i].Deserialize(stream);
			}
			this.specialEffects_ = new Vector();
			int seSize = StreamUtil.ReadInt(stream);
			for (int i = 0; i < seSize; i++) {
				// Rows are rebuilt at a length of 4, which matches SE_END and the number of ints
				// written per effect.
				int[] se = new int[4];
				for (int j = 0; j < se.Length; j++) {
					se[j] = StreamUtil.ReadInt(stream); // specialEffects_
				}
				specialEffects_.AddElement(se);
			}

			// After loading, the use maximum is capped by the current stat 10, and the remaining
			// count is set equal to that maximum, so the stored useNum_ byte is read but then
			// replaced.
			useMax_ = AppData.ClampMax(useMax_, GetSpeck(10));
			useNum_ = useMax_;
			int defAttr = GetData().attribute_;
			// A master attribute of -1 falls back to 0 here. An attribute outside the table, or
			// one whose entry fails Check(1), is replaced with this fallback.
			if (defAttr == -1) { defAttr = 0; }
			if (!IsEnabledAttribute(attribute_)) { attribute_ = defAttr; }
			if (!IsEnabledAttribute(defaultAttribute_)) { defaultAttribute_ = defAttr; }
		}

		/// <summary>属性番号が範囲内かつ有効か</summary>
		private static bool IsEnabledAttribute(int attribute)
		{
			// Bounds-checks before indexing, so any negative or oversized id yields false rather
			// than an index error.
			return 0 <= attribute && attribute < apdat_.attributeData_.Length && apdat_.attributeData_[attribute].Check(1);
		}

		/// <summary>
		/// Compact format that omits useNum_, defaultAttribute_ and exp_ and writes level as a
		/// single byte (LEVEL_MAX 99 fits). Only DeserializeUpload reads it.
		/// </summary>
		public void SerializeUpload(OutputStream os)
		{
			StreamUtil.WriteInt(os, modelId_); // modelId_
			StreamUtil.WriteByte(os, (sbyte)useMax_); // useMax_
			StreamUtil.WriteByte(os, (sbyte)quality_); // quality_
			StreamUtil.WriteByte(os, (sbyte)attribute_); // attribute_
			StreamUtil.WriteByte(os, (sbyte)level_); // level_
			for (int i = 0; i < bonusSpeck_.Length; i++) {
				StreamUtil.WriteInt(os, bonusSpeck_[i]); // bonusSpeck_
			}
			for (int i = 0; i < reinforceSlot_.Length; i++) {
				reinforceSlot_[i].Serialize(os);
			}

			StreamUtil.WriteInt(os, specialEffects_.Size());
			for (int i = 0; i < specialEffects_.Size(); i++) {
				int[] se = (int[])specialEffects_.ElementAt(i);
				for (int j = 0; j < se.Length; j++) {
					StreamUtil.WriteInt(os, se[j]); // se_
				}
			}
		}

		public void DeserializeUpload(InputStream stream) {
			int modelId = StreamUtil.ReadInt(stream); // modelId_
			int useMax = StreamUtil.ReadByte(stream); // useMax_
			int quality = StreamUtil.ReadByte(stream); // quality_
			int attribute = StreamUtil.ReadByte(stream); // attribute_
			int level = StreamUtil.ReadByte(stream); // level_

			// Init rebuilds the part from master data first, so the fields read afterwards
			// override its defaults. The slot contents and effects in the stream replace the ones
			// Init created.
			Init(apdat_.partsData_[modelId]);
			// SetQuality adds its quality bonus into bonusSpeck_, but bonusSpeck_ is reallocated
			// and refilled from the stream below, so the uploaded values win.
			SetQuality(quality);
			level_ = level;
			useMax_ = useNum_ = useMax;
			int defAttr = GetData().attribute_;
			if (defAttr == -1) { defAttr = 0; }
			attribute_ = IsEnabledAttribute(attribute) ? attribute : defAttr;
			this.bonusSpeck_ = new int[18];
			for (int i = 0; i < bonusSpeck_.Length; i++) {
				bonusSpeck_[i] = StreamUtil.ReadInt(stream); // bonusSpeck_
			}

			for (int i = 0; i < reinforceSlot_.Length; i++) {
				reinforceSlot_[i].Deserialize(stream);
			}

			this.specialEffects_ = new Vector();
			int seSize = StreamUtil.ReadInt(stream);
			for (int i = 0; i < seSize; i++) {
				int[] se = new int[4];
				for (int j = 0; j < se.Length; j++) {
					se[j] = StreamUtil.ReadInt(stream); // specialEffects_
				}
				specialEffects_.AddElement(se);
			}
		}

		public bool IsUsable() { return GetData().IsUsable(); }
		public bool IsArms() { return GetData().IsArms(); }
		public bool IsParts() { return !IsArms(); }
		public bool IsNum() { return GetData().IsNum(); }
		/// <summary>
		/// A part accepts reinforcement only when its effective stat 11 is positive. Stat 11 is
		/// also what SetQuality raises and what GetSpeck caps at REINFORCE_SLOT_MAX.
		/// </summary>
		public bool IsReinforce() { return GetSpeck(11) > 0; }

		/// <summary>アイコン取得</summary>
		public int GetIcon() { return GetData().GetIcon(); }

		/// <summary>アイコン取得</summary>
		public int GetIconBg() { return GetData().GetIconBg(); }

		/// <summary>イメージ取得</summary>
		public int GetImage() { return GetData().image_; }

		/// <summary>
		/// 部品ステータス取得
		/// </summary>
		/// <param name="speckId">ステータス番号</param>
		/// <returns>値</returns>
		public int GetSpeck(int speckId)
		{
			PartsData md = GetData();
			// Starts from the master value plus this instance's accumulated bonus for the stat.
			int speck = bonusSpeck_[speckId] + md.speck_[speckId];

			// First level curve: Graph.Easing gets 0, the stat's bonus ceiling, a span of
			// LEVEL_HIGH-1 and the step level_-1, so level 1 sits at step 0.
			int specBonus = Graph.Easing(0, GetBonusSpeckMax(speckId), LEVEL_HIGH - 1, level_ - 1, 0);
			if (speckId == 12) {
				// Extra flat steps for stat 12. At level 6 the bonus gains 4-1=3 plus (6-4)/2=1,
				// so 4 in total; from level 10 up it adds 3+3=6.
				if (2 <= level_) { specBonus += AppData.ClampMax(level_, 4) - 1; }
				if (4 <= level_) { specBonus += (AppData.ClampMax(level_, 10) - 4) / 2; }
			}

			if (LEVEL_HIGH < level_) {
				int per = LEVEL_HIGH;
				// Beyond level 30 a second curve adds a share of the ceiling: 30% for most stats
				// and 50% for stats 12 and 7, spread over levels 30 to 99.
				if (speckId == 12 || speckId == 7) { per = 50; }
				specBonus += Graph.Easing(0, GetBonusSpeckMax(speckId) * per / 100, LEVEL_MAX - LEVEL_HIGH, level_ - LEVEL_HIGH, 0);
			}

			speck += specBonus;

			for (int i = 0; i < reinforceSlot_.Length; i++) {
				ReinforceSlot slot = reinforceSlot_[i];
				// Empty slots (item id -1) contribute nothing. Filled slots add every cached
				// specks_ pair whose stat id matches.
				if (slot.itemId_ == -1) { continue; }
				for (int s = 0; s < slot.specks_.Length; s++) {
					if (slot.specks_[s][0] == speckId) {
						speck += slot.specks_[s][1];
					}
				}
			}

			// Additive special effects run first. The sign is +1 when IsBadSpeck for this stat
			// agrees with the effect's Check(4) flag, and -1 otherwise.
			for (int i = 0; i < specialEffects_.Size(); i++) {
				int[] se = (int[])specialEffects_.ElementAt(i);
				SpecialEffectData sepd = apdat_.specialEffectData_[se[SE_ID]];
				if (sepd.partsSpeck_ != speckId || se[SE_ISMUL] == 1) { continue; }

				int num = PartsData.IsBadSpeck(speckId, 1) == sepd.Check(4) ? 1 : -1;
				speck += se[SE_VALUE] * num;
			}
			// Multiplicative effects run second and apply to the running total, so they compound.
			// 200 with two +10% effects gives 220 and then 242, and integer division truncates
			// each step.
			for (int i = 0; i < specialEffects_.Size(); i++) {
				int[] se = (int[])specialEffects_.ElementAt(i);
				SpecialEffectData sepd = apdat_.specialEffectData_[se[SE_ID]];
				if (sepd.partsSpeck_ != speckId || se[SE_ISMUL] == 0) { continue; }

				int num = PartsData.IsBadSpeck(speckId, 1) == sepd.Check(4) ? 1 : -1;
				speck += speck * se[SE_VALUE] * num / 100;
			}

			// Stat 0 never goes below 1, and stat 11 (reinforce slot count) never exceeds the four
			// slots that exist.
			if (speckId == 0) { speck = AppData.ClampMin(speck, 1); }
			if (speckId == 11) { speck = AppData.ClampMax(speck, REINFORCE_SLOT_MAX); }
			return speck;
		}

		/// <summary>
		/// ステータス表示用文字列
		/// </summary>
		public string GetSpeckText(int speckId)
		{
			return GetSpeckText(speckId, GetSpeck(speckId));
		}

		/// <summary>
		/// Static, so it initialises apdat_ itself in case no Parts has been constructed yet. Stats
		/// 0 and 1 are formatted as weight, stat 10 goes through Language.LT, and everything else
		/// is a plain number.
		/// </summary>
		public static string GetSpeckText(int speckId, int value)
		{
			if (apdat_ == null) { apdat_ = AppData.GetInstance(); }

			if (speckId == 1 || speckId == 0) {
				return apdat_.GetWeight(value);
			}
			else if (speckId == 10) {
				return Language.LT("", value);
			}
			else {
				return JString.ValueOf(value);
			}
		}

		/// <summary>嗜好品</summary>
		public int GetCategoryId() { return GetData().category_; }
		public PartsCategoryData GetCategory() { return GetData().GetCategory(); }

		/// <summary>bit情報を取得する</summary>
		public bool Check(int bit) { return GetData().Check(bit); }

		/// <summary>設置エリア用アイコン取得</summary>
		public int GetToAreaIcon() {
			// Returns 2 when stats 17 and 16 both equal 1, 1 when only stat 17 does, and 0
			// otherwise.
			if (GetSpeck(17) == 1) {
				if (GetSpeck(16) == 1) { return 2; }
				else { return 1; }
			}
			return 0;
		}

		/// <summary>説明文</summary>
		public string GetExplain() {
			PartsData md = GetData();
			return md.explain_;
		}

		/// <summary>特殊効果部分数取得</summary>
		/// <returns></returns>
		public int GetSpecialEffectSlot() {
			PartsData md = GetData();
			return md.seSlotMax_;
		}

		///----------------------
		/// その他取得
		///----------------------

		/// <summary>研究所取得</summary>
		public HangarFloor GetLaboratory()
		{
			// Scans every hangar floor for one with state 0, model 2 and an active labo task (type
			// not -1). The task's target must be this exact instance, since the check is by
			// reference.
			for (int i = 0; i < apdat_.hangar_.floors_.Length; i++) {
				for (int j = 0; j < apdat_.hangar_.floors_[i].Length; j++) {
					HangarFloor floor = apdat_.hangar_.floors_[i][j];
					if (floor == null || floor.state_ != 0) { continue; }
					if (floor.modelId_ != 2) { continue; }
					if (floor.laboTask_.type_ == -1) { continue; }
					if (floor.laboTask_.target_.GetParts() == this) { return floor; }
				}
			}
			return null;
		}

		/// <summary>装備している機体取得</summary>
		/// <returns></returns>
		public Airplane GetEquipAirplane()
		{
			// A part still held in the player's loose parts collection counts as unequipped.
			// Otherwise airplanes are searched from last to first, in parts_ row 1 for arms and
			// row 0 for other parts.
			if (apdat_.parts_.Contains(this)) { return null; }
			int start = IsArms() ? 1 : 0;
			for (int i = apdat_.airplanes_.Size() - 1; 0 <= i; i--) {
				Airplane ap = (Airplane)apdat_.airplanes_.ElementAt(i);
				for (int j = 0; j < ap.parts_[start].Length; j++) {
					if (ap.parts_[start][j] == this) {
						return ap;
					}
				}
			}
			return null;
		}
		/// <summary>属性取得</summary>
		/// <returns></returns>
		public int GetAttribute() { return attribute_; }

		/// <summary>ランダムにプラスマイナス属性を決定</summary>
		public void SetRandomAttribute()
		{
			SetRandomAttribute(-1);
		}

		/// <summary>ランダムにプラスマイナス属性を決定</summary>
		public void SetRandomAttribute(int priorityAttribute)
		{
			SetRandomAttribute(priorityAttribute, 15);
		}

		/// <summary>ランダムに属性を決定</summary>
		public void SetRandomAttribute(int priorityAttribute, int attributeRatio)
		{
			// Does nothing unless the AppData flag 32768 is set.
			if (!apdat_.Check(32768L)) { return; }
			// The weight buffer is allocated once, at the attribute table's size, and shared by
			// all instances. It is reset to a weight of 100 per attribute on each call.
			if (setRandomAttribute_buffer == null) { setRandomAttribute_buffer = new int[apdat_.attributeData_.Length]; }
			int[] buf = setRandomAttribute_buffer;
			Util.ArrayInit(buf, 100);

			PartsData md = GetData();
			if (!md.isAttributeChange_) { return; }
			// With the default ratio of 15, only random draws below 15 continue, so most calls
			// leave the attribute unchanged.
			if (Util.Random(100) >= attributeRatio) { return; }
			if (md.attrArmsInfo_ != null) {
				for (int i = 0; i < md.attrArmsInfo_.Length; i++) {
					if (!apdat_.attributeData_[i].Check(1)) { continue; }
					// Per-part weights from attrArmsInfo_ override the default 100 for enabled
					// attributes. Any attribute whose Check(1) fails is then forced to weight 0.
					buf[i] = md.attrArmsInfo_[i][0];
				}
			}
			for (int i = 0; i < apdat_.attributeData_.Length; i++) {
				if (!apdat_.attributeData_[i].Check(1)) { buf[i] = 0; }
			}

			if (priorityAttribute != -1) {
				// Preferred attribute path: its contrary attribute is removed, the preferred
				// weight is multiplied by 5, and every other weight is divided by the count of
				// positive weights. With 4 positive weights of 100, the others become 25 and the
				// preferred one 500.
				int preAttr = apdat_.attributeData_[priorityAttribute].contrary_;
				if (preAttr != -1) { buf[preAttr] = 0; }
				int count = 0;
				for (int i = 0; i < buf.Length; i++) { if (buf[i] > 0) { count++; } }
				for (int i = 0; i < buf.Length; i++) {
					if (i == priorityAttribute) { buf[i] *= 5; }
					else { buf[i] /= count; }
				}
				int result = Util.RandomChoice(buf);
				// RandomChoice returning -1 is treated as "nothing chosen" and leaves the
				// attribute as it is.
				if (result == -1) { return; }
				SetAttribute(result, true);
			}
			else {
				// Without a preference, the current attribute gets weight 0, so a successful draw
				// always picks a different one.
				buf[attribute_] = 0; // デフォルトは除外する
				int result = Util.RandomChoice(buf);
				if (result == -1) { return; }
				SetAttribute(result, true);
			}
			// Also records the result as the default. CheckAndResetAttribute later treats the
			// default as the value it falls back to.
			defaultAttribute_ = attribute_;
		}

		/// <summary>ランダムに品質決定</summary>
		public void SetRandomQuality()
		{
			SetRandomQuality(0);
		}

		/// <summary>ランダムに品質決定</summary>
		public void SetRandomQuality(int bonus)
		{
			// Draws from row 1 of AppData.QUALITY_RATIOS, selected by bonus, so bonus must be a
			// valid index there. When flag 32768 is off, quality is always 0.
			int randQua = Util.RandomChoice(AppData.QUALITY_RATIOS[1][bonus]);
			if (!apdat_.Check(32768L)) { randQua = 0; }
			SetQuality(randQua);
		}

		/// <summary>品質設定</summary>
		/// <param name="quality">0:通常 1:高品質 2:黄金 3:伝説</param>
		public void SetQuality(int quality)
		{
			PartsCategoryData cate = GetCategory();
			PartsData md = GetData();

			// Quality is first raised to at least the master rare_ value, then capped at 3. A
			// category with no material slots forces it back to 0.
			quality = AppData.ClampMin(quality, md.rare_);
			quality = AppData.ClampMax(quality, QUALITY_MAX);
			this.quality_ = quality;

			if (cate.materialSlot_ == 0) { quality_ = 0; }

			if (quality_ > 0) {
				// 品質ボーナス
				int qualityBonus = 0;
				// Quality 1, 2 and 3 add 4%, 7% and 10% respectively.
				if (quality_ == 1) { qualityBonus = 4; }	// 高品質
				if (quality_ == 2) { qualityBonus = 7; }	// 黄金
				if (quality_ == 3) { qualityBonus = 10; }	// 伝説
				// Categories whose Check(1) is set boost only stat 12. Other categories boost each
				// of their listed stats by a percentage of the absolute master value, so a master
				// value of 50 at quality 2 adds 50*7/100=3.
				if (cate.Check(1)) {
					bonusSpeck_[12] += md.speck_[12] * qualityBonus / 100;
				} else {
					for (int i = 0; i < cate.specks_.Length; i++) {
						int specId = cate.specks_[i];
						// Bonuses are added to bonusSpeck_ rather than assigned, so each call
						// stacks on top of earlier ones. Init is what clears them.
						bonusSpeck_[specId] += Math.Abs(md.speck_[specId]) * qualityBonus / 100;
					}
				}

				// 品質上昇分強化スロット追加
				if (IsReinforce()) {
					// Each quality step adds one reinforce slot through stat 11, and GetSpeck
					// still caps the total at REINFORCE_SLOT_MAX.
					bonusSpeck_[11] += quality_;
				}
			}
		}

		/// <summary>属性を設定</summary>
		public void SetAttribute(int attribute) { SetAttribute(attribute, false); }

		public void SetAttribute(int attribute, bool isDefault)
		{
			PartsData md = GetData();
			// Only parts whose master attribute is -1 or 0 can have their attribute set. A value
			// that differs from the master attribute also needs isAttributeChange_. When either
			// check fails, the call returns silently.
			if (md.attribute_ != -1 && md.attribute_ != 0) { return; }// 属性チェック
			if (md.attribute_ != attribute && !md.isAttributeChange_) { return; }

			this.attribute_ = attribute;
			if (isDefault) { this.defaultAttribute_ = attribute_; }
		}

		/// <summary>基本値段取得</summary>
		/// <returns></returns>
		public long GetBasePrice()
		{
			long v = GetData().GetBasePrice();
			// Quality multiplies the master price by 150%, 200% or 300%, and the result is rounded
			// down to a multiple of 50. A base of 1234 at quality 1 becomes 1851 and then 1850.
			if (quality_ == 1) { v = v * 150L / 100L; }
			if (quality_ == 2) { v = v * 200L / 100L; }
			if (quality_ == 3) { v = v * 300L / 100L; }
			return v / 50L * 50L;
		}

		/// <summary>値段計算</summary>
		public long GetPrice()
		{
			// Applies AppData's price ratio as a percentage, then rounds down to a multiple of 50
			// again.
			return GetBasePrice() * apdat_.GetRevisePriceRatio() / 100L / 50L * 50L;
		}

		/// <summary>購入値段取得</summary>
		/// <returns></returns>
		public long GetPurchasePrice()
		{
			// The purchase price starts at one fifth of the base price, scaled by the purchase
			// ratio percentage and rounded down to 50. It is held between 50 and the full base
			// price. A base of 1000 at ratio 100 gives 200.
			long v = GetBasePrice() / 5L * apdat_.GetRevisePurchaseRatio() / 100L / 50L * 50L;
			v = AppData.ClampMin(v, 50L /* 基本 */);
			v = AppData.ClampMax(v, GetBasePrice() / 1L /* 1/5の1倍で買える */);
			return v;
		}

		/// <summary>整備補修用</summary>
		public int GetImproveCost() {
			return GetData().GetImproveCost();
		}

		/// <summary>命中ランク</summary>
		public int GetHitRank()
		{
			int idur = GetSpeck(14);
			int durb = GetSpeck(15);
			return PartsData.GetHitRank(idur, durb);
		}

		/// <summary>強化スロットの強化値(compornt用)</summary>
		public int[][] GetReinforce(ReinforceSlot slot)
		{
			// Converts a stored slot into an ItemData lookup. An empty slot passes null, which
			// produces the zero-row result.
			return GetReinforce(slot.type_, slot.itemId_ == -1 ? null : apdat_.itemData_[slot.itemId_], slot.quality_, slot.bonus_);
		}

		/// <summary>強化スロットの強化値</summary>
		public int[][] GetReinforce(int slotType, Item item, int bonus)
		{
			if (item != null) { return GetReinforce(slotType, item.GetData(), item.GetQuality(), bonus); }
			else { return GetReinforce(slotType, (ItemData)null, 0, bonus); }
		}

		/// <summary>強化値を実数にして取得する</summary>
		public int[][] GetReinforce(int slotType, ItemData item, int quality, int bonus)
		{
			// The result buffers are static and created on first use, one per possible row count
			// with 4 ints per row. The array returned is overwritten by the next call, so callers
			// must finish with it or copy it first.
			if (makeReinforceTable_result == null) {
				makeReinforceTable_result = new int[10][][];
				for (int i = 0; i < makeReinforceTable_result.Length; i++) {
					makeReinforceTable_result[i] = JTool.MakeArray<int[][]>(new int[]{ i, 4 });
				}
			}
			if (makeReinforceTable_indices == null) { makeReinforceTable_indices = new int[5]; }
			// Without an item, the shared zero-length buffer is returned.
			if (item == null) { return makeReinforceTable_result[0]; }

			PartsData pd = GetData();
			int group = pd.GetReinforceGroup();
			int[][] src = null;
			// Walks from the part's reinforce group up through parent groups until the item
			// defines a non-empty table. If the group starts at -1, src stays null and an empty
			// result is returned.
			while (group != -1) {
				src = item.reinforceTable_[group];
				if (0 < src.Length) { break; }
				group = apdat_.reinforceGroupData_[group].parent_;// 親グループカテゴリを探す
			}
			if (src == null) { return makeReinforceTable_result[0]; }

			int[] index = makeReinforceTable_indices;
			int indexC = 0;
			for (int i = 0; i < src.Length; i++) {
				int type = src[i][0];
				// Attribute-changing rows (type 13) are skipped when the attribute cannot change,
				// and special-effect rows (type 12) when all effect slots are fixed. The surviving
				// row indices are collected in a five-entry buffer.
				if (type == 12 && IsFixedSpecialEffect()) { continue; }
				if (type == 13 && IsFixedAttribute()) { continue; }
				index[indexC] = i;
				indexC++;
			}

			int[][] result = makeReinforceTable_result[indexC];
			// The chosen buffer is zeroed first, because it may still hold values from an earlier
			// call with the same row count.
			Util.ArrayInit(result, 0);
			for (int i = 0; i < indexC; i++) {
				int[] sbb = src[index[i]];
				int dstPoint = 0;

				int type = sbb[dstPoint];
				result[i][dstPoint++] = type;
				int sbbPoint = 1;
				// Output rows are shaped as [type, value] for stat rows, [13, attribute, ...] for
				// attribute rows, and [12, effect id, multiplicative flag, effect value] for
				// effect rows. CheckAndResetSe relies on this last layout.
				if (type == 12 || type == 13) { result[i][dstPoint++] = sbb[sbbPoint]; sbbPoint++; }
				if (sbbPoint < sbb.Length) {
					if (type == 12) {
						result[i][dstPoint++] = sbb[sbbPoint++];
						result[i][dstPoint++] = sbb[sbbPoint++];
					} else {
						int specId = ItemData.REINEFFSPECKS[type];
						int specValue = pd.speck_[specId];
						int value = 0, speckRatio = 0;
						// A leading 0 means a flat value. Anything above half of the part's master
						// stat is halved, so with a stat of 40 and a flat 30 the cap is 20, and
						// the result is 20+(30-20)/2=25, with the sign restored afterwards.
						if (sbb[sbbPoint] == 0) {
							value = sbb[sbbPoint + 1];
							int sign = (value < 0 ? -1 : 1);
							value = Math.Abs(value);
							int rate = 50;
							int max = specValue * rate / 100;
							if (value > max) {
								value = max + (value - max) / 2;
							}
							value *= sign;
						} else {
							// Otherwise the value is a percentage of the master stat. If
							// truncation gives 0, it is forced to +1 or -1 so that a listed effect
							// never vanishes.
							speckRatio = sbb[sbbPoint + 1];
							value = specValue * speckRatio / 100;
							if (value == 0) {
								if (speckRatio > 0) { value = 1; }
								else { value = -1; }
							}
						}
						if (specId != -1 && value != 0) {
							// Slot type scaling comes next: main slots keep 100% and sub slots
							// 30%, again with a minimum magnitude of 1. Continuing the example, 25
							// in a sub slot becomes 7.
							int typeRatio = ReinforceSlot.GetSlotTypeRatio(slotType);
							int typeValue = value * typeRatio / 100;
							if (typeValue == 0) {
								if (value < 0) { typeValue = -1; }
								else { typeValue = 1; }
							}
							value = typeValue;

							// Values that IsBadSpeck does not flag are scaled by item quality: 75%
							// at quality 0, 100% at 1 and 150% at 2. Continuing, 7 at quality 0
							// becomes 5.
							if (!PartsData.IsBadSpeck(specId, value)) {
								int[] RATE = { 75, 100, 150 };
								int r = RATE[0];
								if (quality == 1) { r = RATE[1]; } else if (quality == 2) { r = RATE[2]; }
								value = value * r / 100; // 品質によって値を補正
							}

							// The combination bonus is a percentage added on top, and the extra is
							// at least ±1. Continuing, a bonus of 20 turns 5 into 5+1=6.
							if (bonus != 0 && !PartsData.IsBadSpeck(specId, value)) {
								int b = value * bonus;
								int n = b / 100;
								if (n == 0) {
									if (b < 0) { n = -1; }
									else { n = 1; }
								}
								value += n; // 複数スロットボーナス
							}
						}
						result[i][dstPoint++] = value;
					}
				}
			}
			return result;
		}

		/// <summary>強化値を取得</summary>
		public int[][] GetReinforceSpeck(int slotType, Item item, int bonus)
		{
			if (item != null) { return GetReinforceSpeck(slotType, item.GetData(), item.GetQuality(), bonus); }
			return GetReinforceSpeck(slotType, (ItemData)null, 0, bonus);
		}

		/// <summary>強化値を取得</summary>
		public int[][] GetReinforceSpeck(int slotType, ItemData item, int quality, int bonus)
		{
			// Builds new [stat id, value] pairs from the shared GetReinforce buffer and drops rows
			// whose type maps to stat -1. The result is independent of the static buffers and is
			// what slots cache in specks_.
			if (item == null) { return null; }
			int[][] src = GetReinforce(slotType, item, quality, bonus);
			Vector vec = new Vector();
			for (int i = 0; i < src.Length; i++) {
				int[] ee = src[i];
				int specId = ItemData.REINEFFSPECKS[ee[0]];
				if (specId == -1) { continue; }
				vec.AddElement(new int[]{ specId, ee[1] });
			}
			int[][] result = new int[vec.Size()][];
			for (int i = 0; i < result.Length; i++) {
				result[i] = (int[])vec.ElementAt(i);
			}
			return result;
		}

		/// <summary>属性がすでに変更済みであるか</summary>
		public bool IsFixedAttribute() {
			PartsData pd = GetData();
			// True whenever the master record has a concrete attribute other than 0. This matches
			// the case in which SetAttribute refuses every change.
			if (pd.attribute_ != -1 && pd.attribute_ != 0) { return true; } // 属性変化不可
			return false;
		}

		/// <summary>特殊効果がスロット分すでに変更済みであるか</summary>
		public bool IsFixedSpecialEffect() {
			int seSlotMax = GetSpecialEffectSlot();
			// True only when effects fill every slot and each one is fixed. A part with zero
			// effect slots and no effects therefore counts as fixed.
			if (specialEffects_.Size() < seSlotMax) { return false; }
			for (int i = 0; i < specialEffects_.Size(); i++) {
				int[] se = (int[])specialEffects_.ElementAt(i);
				if (se[SE_FIX] == 0) { return false; }
			}
			return true;
		}

		/// <summary>強化スロットに部品をセット(compornt用)</summary>
		public void SetReinforceSlot(int slot, Item item) { SetReinforceSlot(slot, item, true); }

		/// <summary>強化スロットに部品をセット(compornt用)</summary>
		public void SetReinforceSlot(int slot, Item item, bool updateBonus) {
			if (item != null) {
				SetReinforceSlot(slot, item.GetData(), item.GetQuality(), updateBonus);
			} else {
				SetReinforceSlot(slot, (ItemData)null, 0, updateBonus);
			}
		}

		/// <summary>強化スロットに部品をセット</summary>
		public void SetReinforceSlot(int slot, ItemData item, int quality)
		{
			SetReinforceSlot(slot, item, quality, true);
		}

		/// <summary>強化スロットに部品をセット</summary>
		public void SetReinforceSlot(int slot, ItemData item, int quality, bool updateBonus)
		{
			// Clearing a slot stores item id -1, and the slot's combination bonus is always reset
			// to 0.
			ReinforceSlot target = reinforceSlot_[slot];
			target.itemId_ = item != null ? item.id_ : -1;
			target.quality_ = quality;
			target.bonus_ = 0;
			// With updateBonus, every slot is recomputed, because changing one item can change the
			// other slots' combination bonuses. Without it, only this slot is computed, with a
			// bonus of 0.
			if (updateBonus) {
				UpdateReinforceSlots();
			} else {
				target.specks_ = item == null ? new int[0][] : GetReinforceSpeck(target.type_, item, quality, target.bonus_);
			}
		}

		/// <summary>強化スロットの情報を更新</summary>
		public void UpdateReinforceSlots()
		{
			for (int i = 0; i < reinforceSlot_.Length; i++) {
				UpdateReinforceSlot(i);
			}
		}

		/// <summary>強化スロットボーナス取得</summary>
		public void UpdateReinforceSlot(int slot)
		{
			ReinforceSlot target = reinforceSlot_[slot];
			if (target.itemId_ == -1) {
				target.bonus_ = 0;
				target.specks_ = new int[0][];
			} else {
				// The Item is looked up by item id and stored quality, so both must index
				// apdat_.itemTable_ validly.
				Item item = apdat_.itemTable_[target.itemId_][target.quality_];
				ItemData itemData = item.GetData();
				int total = 0;
				for (int j = 0; j < reinforceSlot_.Length; j++) {
					if (j == slot) { continue; }
					// Each other slot adds its combination score times COMBINATION_BONUS. With two
					// matching neighbours scoring 1 each, the bonus is 40, which GetReinforce
					// applies as +40%.
					int combination = itemData.GetCombination(reinforceSlot_[j].itemId_);
					if (combination != 0) {
						// Any non-zero combination is also recorded on the item data through
						// SetFindCombination.
						itemData.SetFindCombination(reinforceSlot_[j].itemId_, true);
					}
					total += combination * ReinforceSlot.COMBINATION_BONUS;
				}
				target.bonus_ = total;
				target.specks_ = GetReinforceSpeck(target.type_, apdat_.itemData_[target.itemId_], target.quality_, target.bonus_);
			}
		}

		/// <summary>属性のリセットを確認して、失われていたらリセット</summary>
		public void CheckAndResetAttribute()
		{
			// Nothing is done when the attribute already equals the default or is 0. Otherwise the
			// slots are searched for a type-13 row that grants the current attribute. If none is
			// found, SetAttribute reapplies the default, subject to its own guards.
			if (GetAttribute() == defaultAttribute_ || GetAttribute() == 0) { return; }
			bool lost = false;
			for (int i = 0; i < reinforceSlot_.Length; i++) {
				foreach (int[] ee in GetReinforce(reinforceSlot_[i])) {
					if (ee[0] == 13 && ee[1] == GetAttribute()) {
						lost = true;
					}
				}
			}
			if (!lost) {
				SetAttribute(defaultAttribute_);
			}
		}

		/// <summary>特殊効果のリセットを確認して、失われていたらリセット</summary>
		public void CheckAndResetSe()
		{
			// Only the first effect entry is considered, and only when it is not fixed. If no slot
			// still yields a type-12 row with the same id, flag and value, that entry is removed.
			if (specialEffects_.Size() == 0) { return; }
			int[] s = (int[])specialEffects_.FirstElement();
			if (s[SE_FIX] == 1) { return; }
			bool lost = false;
			for (int i = 0; i < reinforceSlot_.Length; i++) {
				foreach (int[] ee in GetReinforce(reinforceSlot_[i])) {
					if (ee[0] == 12) {
						int se = ee[1];
						int sep = ee[2];
						int sev = ee[3];
						// The comparison is cross-ordered because GetReinforce rows hold the flag
						// before the value, whereas effect rows hold the value before the flag.
						if (se == s[0] && sep == s[2] && sev == s[1]) { lost = true; }
					}
				}
			}
			if (!lost) {
				specialEffects_.RemoveElementAt(0);
			}
		}

		// 最大使用数取得
		public int GetUseMax() {
			// Parts that are not counted items always report 1. A positive advUseMax_ takes
			// precedence over useMax_.
			if (!IsNum()) { return 1; }
			if (advUseMax_ > 0) { return advUseMax_; }
			return useMax_;
		}

		// 最大使用数を上書き
		public void SetUseMax(int max) {
			if (!IsNum()) { return; }
			// The new maximum is capped by stat 10 and also refills the current use count. The
			// call is ignored for parts that are not counted items.
			max = AppData.ClampMax(max, GetSpeck(10));
			useMax_ = max;
			useNum_ = max;
		}

		///----------------------
		/// その他取得
		///----------------------

		/// <summary>作業場取得</summary>
		public HangarFloor GetWorkshop()
		{
			for (int i = 0; i < apdat_.hangar_.floors_.Length; i++) {
				for (int j = 0; j < apdat_.hangar_.floors_[i].Length; j++) {
					HangarFloor floor = apdat_.hangar_.floors_[i][j];
					if (floor == null || floor.state_ != 0) { continue; }
					if (floor.modelId_ != 2) { continue; }
					if (floor.laboTask_.type_ == -1) { continue; }
					if (floor.laboTask_.target_.GetParts() == this) { return floor; }
				}
			}
			return null;
		}

		/// <summary>部品のペースで作業中か</summary>
		/// <returns>作業中ならtrue</returns>
		public bool IsWorking() { return GetWorkshop() != null; }

		///----------------------
		/// 部品合成用
		///----------------------

		/// <summary>次レベルアップの必要経験値を取得(全UP or 現時点のレベルアップ)</summary>
		public int GetNextExp() { return GetNextExp(level_); }
		/// <summary>
		/// Returns -1 from level 99 up. The base requirement is 30+(level-1)*5, so 30 at level 1
		/// and 75 at level 10. It is then scaled by an Easing percentage driven by the master
		/// GetValue and rounded down to a multiple of 5.
		/// </summary>
		public int GetNextExp(int level)
		{
			if (level >= LEVEL_MAX) { return -1; }
			PartsData md = GetData();
			int noAttrReq = LEVEL_HIGH + (level - 1) * 5;
			int noWeightReq = noAttrReq * Graph.Easing(100, 500, 9, md.GetValue() - 1, 0) / 100;	// 重量による必要経験値増加分
			noWeightReq = noWeightReq / 5 * 5;
			return noWeightReq;
		}

		/// <summary>激化修理の値段を取得</summary>
		public int GetComposeCost(DataPack data)
		{
			if (data == null) { return 0; }
			int cost = 0;
			if (data.type_ == 0) {
				Parts p = data.GetParts();
				// The cost is driven by this part's level and the consumed material's GetValue:
				// 400+75 per level for data type 0, and 200+50 per level for data type 10. Any
				// other type costs 0, and the result is rounded down to a multiple of 100.
				cost = (int)((400 + (level_ - 1) * 75) * Graph.Easing(1f, 10f, 10f, p.GetData().GetValue(), -40f)); // 重さに応じて高価に
			} else if (data.type_ == 10) {
				Item i = data.GetItem();
				cost = (int)((200 + (level_ - 1) * 50) * Graph.Easing(1f, 10f, 10f, i.GetData().GetValue(false), -40f));
			}
			cost = cost / 100 * 100;
			return cost;
		}

		/// <summary>交換に必要となるレベルアップを取得</summary>
		public int[] GetLevelUpInfo(int exp)
		{
			// Simulates experience gain without changing the part. It returns the number of levels
			// gained and the leftover experience, and stops at the level cap. Starting from exp_
			// 20 with 50 gained, and requirements of 30 and then 35, the first level uses 10 and
			// the second uses 35, leaving [2, 5].
			int[] ret = new int[2]; // levelup, exp
			int level = level_; int baseExp = exp_;
			while (exp > 0) {
				int max = GetNextExp(level);
				if (max == -1) { break; }
				if (baseExp + exp < max) {
					baseExp += exp;
					exp = 0;
				} else {
					exp -= max - baseExp;
					baseExp = 0;
					level++;
				}
			}
			ret[0] = level - level_;
			ret[1] = baseExp;
			return ret;
		}

		/// <summary>レベルを1づつ上げる</summary>
		public void LevelUp() { level_++; }

		/// <summary>ステータス強化値取得</summary>
		public int GetBonusSpeckMax(int speckId)
		{
			PartsData pd = GetData();
			int ratio = 0;
			// Growth ceilings are a share of the absolute base plus bonus stat: 100% for stats 1
			// to 6, 20% for stat 12, 50% for stat 7 and 30% for stats 8 and 17, and 0 for any
			// other stat. The share is halved when the master value is negative, so a base of -40
			// on stat 1 gives 20.
			if (speckId == 1 || speckId == 2 || speckId == 3 ||
				speckId == 4 || speckId == 5 || speckId == 6) { ratio = 100; }
			if (speckId == 12) { ratio = 20; }
			if (speckId == 7) { ratio = 50; }
			if (speckId == 8 || speckId == 17) { ratio = LEVEL_HIGH; }
			if (pd.speck_[speckId] < 0) { ratio /= 2; }
			return Math.Abs(bonusSpeck_[speckId] + pd.speck_[speckId]) * ratio / 100;
		}

		/// <summary>必要経験値を持つか</summary>
		public bool HasLevel() { return GetData().HasLevel(); }

		/// <summary>総弾薬数</summary>
		public int GetBulletTotal()
		{
			BulletData bd = GetBullet();
			// When the bullet data's Check(2) flag is set, stat 13 is multiplied by bullet
			// data_[0][1]. Otherwise stat 13 is returned unchanged.
			if (bd != null && bd.Check(2)) { return GetSpeck(13) * bd.data_[0][1]; }
			return GetSpeck(13);
		}

		///----------------------
		/// 強化スロット
		///----------------------

		public class ReinforceSlot
		{
			public const int TYPE_MAIN = 0;
			public const int TYPE_SUB = 1;

			/// <summary>スロット種別</summary>
			public int type_;

			/// <summary>アイテムID</summary>
			public int itemId_;

			/// <summary>品質</summary>
			public int quality_;

			/// <summary>組み合わせボーナス</summary>
			public int bonus_;

			/// <summary>強化値</summary>
			public int[][] specks_;

			public const int ATTENUATION_SPECK_RATIO = 50;
			public const int COMBINATION_BONUS = 20;

			public ReinforceSlot() : this(TYPE_MAIN) {
			}

			public ReinforceSlot(int type) {
				type_ = type;
				itemId_ = -1;
				quality_ = 0;
				bonus_ = 0;
				specks_ = new int[0][];
			}

			/// <summary>
			/// Slot record layout: byte type, short item id (so -1 survives), byte quality, short
			/// bonus, byte pair count, then a byte stat id and an int value per pair. Counts and
			/// stat ids above 127 do not fit their byte fields.
			/// </summary>
			public void Serialize(OutputStream os)
			{
				StreamUtil.WriteByte(os, (sbyte)type_); // type_
				StreamUtil.WriteShort(os, (short)itemId_); // itemId_
				StreamUtil.WriteByte(os, (sbyte)quality_); // quality_
				StreamUtil.WriteShort(os, (short)bonus_); // bonus_
				StreamUtil.WriteByte(os, (sbyte)specks_.Length);
				for (int i = 0; i < specks_.Length; i++) {
					StreamUtil.WriteByte(os, (sbyte)specks_[i][0]);
					StreamUtil.WriteInt(os, specks_[i][1]);
				}
			}

			public void Deserialize(InputStream stream)
			{
				type_ = StreamUtil.ReadByte(stream); // type_
				itemId_ = StreamUtil.ReadShort(stream); // itemId_
				quality_ = StreamUtil.ReadByte(stream); // quality_
				bonus_ = StreamUtil.ReadShort(stream); // bonus_
				int size = StreamUtil.ReadByte(stream);
				// Rebuilds specks_ as size rows of 2, matching the [stat id, value] pairs
				// GetReinforceSpeck produces.
				specks_ = JTool.MakeArray<int[][]>(new int[]{ size, 2 });
				for (int i = 0; i < specks_.Length; i++) {
					specks_[i][0] = StreamUtil.ReadByte(stream);
					specks_[i][1] = StreamUtil.ReadInt(stream);
				}
			}

			/// <summary>スロット種別ごとの倍率</summary>
			public static int GetSlotTypeRatio(int slotType)
			{
				// The main slot keeps full strength, and every other type is scaled by 30%.
				if (slotType == TYPE_MAIN) { return 100; }
				return LEVEL_HIGH;
			}
		}
	}
}
