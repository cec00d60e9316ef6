/*
 * Models one owned aircraft: its model id, quality bonuses, level, durability, salvage state, and
 * two fixed slot rows holding parts and arms. Construction runs Init, which copies the model's
 * built-in effects and parts and then balances arm magazines against the weight limit. GetSpeckMax
 * combines model stats, level, quality bonus, effects and equipped items, and most other members
 * build on it. Save data goes through Serialize and Deserialize, which must keep the same field
 * order. Sharing goes through SerializeUpload and DeserializeUpload, which use a smaller, checked
 * format.
 */
using System;	//[Java2Cs]
using System.Collections;	//[Java2Cs]
using System.Collections.Generic;	//[Java2Cs]

using java.io;	//[Java2Cs]
using java.lang;	//[Java2Cs]
using java.util;	//[Java2Cs]

using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;

using main;	//[Java2Cs]

namespace game {

public class Airplane
{
	/// <summary>
	/// Written into every upload stream and compared by DeserializeUpload; a stream whose value
	/// differs is rejected.
	/// </summary>
	public const int UPLOAD_CODE = 3;	// NAMECHARAS==0以下で追加したデータの互換性が無い場合にカウントアップ //[Java2Cs]
	
	/// <summary>
	/// Shared AppData instance, filled in by the first constructor call. Every model, parts and
	/// effect lookup in this class goes through it.
	/// </summary>
	private static AppData apdat_ ;

	public int id_;
	public int modelId_;
	public string name_;
	/// <summary>
	/// Row 0 holds PARTS_MAX parts and row 1 holds ARMS_MAX arms. Empty slots are null, and every
	/// loop here skips them.
	/// </summary>
	public Parts[][] parts_;	// 0:パーツ 1:武器
	public int color_;
	public int quality_;
	/// <summary>
	/// Flat per-stat additions, indexed by stat id. SetQuality rebuilds them and the serializers
	/// write all 22 entries.
	/// </summary>
	public int[] bonusSpeck_ ;
	/// <summary>
	/// When not null, GetSpeckMax returns this array's entry directly and ignores every other
	/// source.
	/// </summary>
	public int[] overloadSpeck_ ;	// 強制指定
	
	public const int PARTS_MAX	= 6;	// パーツ数（メカニック枠アップにより変更拡張可能）
	public const int ARMS_MAX	= 3;	// 武器数（メカニック枠アップにより変更可能。ただしヒロインスマッシャー等による武器セットからは2までしか使えない）
	/// <summary>
	/// Equals the index of the arms row in parts_.
	/// </summary>
	public const int PARTS_COCKPIT = 1;	// parts_[PARTS_COCKPIT]: the arms in the cockpit's slots
	public const int QUALITY_MAX = 3;
	public const int NAMECHARAS = 12;

	public int durabilityMax_;
	public int shootDownDamageCount_;	// 撃墜又は戦闘不能による修復した回数。bug124
	public int durability_;
	public int shootDownCount_;	// 撃墜又は戦闘不能による修復した回数（NAMECHARAS==10以下ではshootDownDamageCount_と同じと見なす）

	/////////////////////////////
	// 機体状態
	public const int STATE_NORMAL	= 0;	// 正常
	public const int STATE_FALL		= 1;	// フィールドで撃墜された状態

	public const int STATE_LOST		= 2;	// サルベージ失敗
	 
	/// <summary>
	/// Decides which optional fields Serialize writes: sort_ is skipped for STATE_LOST, and the
	/// fall fields are written only for STATE_FALL.
	/// </summary>
	public int state_;

	public int fallField_;	// 撃墜されたフィールドID。-2なら無効。手持ちドロップなら-3
	public int fallStage_;
	public long fallTime_;
	/// <summary>
	/// 72 hours in milliseconds (259,200,000), which still fits in an int.
	/// </summary>
	public const int SALVAGE_TIME = 72*60*60*1000;	// ms

	public game.room.HangarFloor hangar_;	// 格納している格納庫
	
	/// <summary>
	/// SE_ID through SE_FIX are the slot positions inside each four-int effect array; SE_END is the
	/// array length.
	/// </summary>
	public const int SE_ID = 0;
	public const int SE_VALUE = 1;
	public const int SE_ISMUL = 2;
	public const int SE_FIX = 3;
	public const int SE_END = 4;
	/// <summary>
	/// Built-in effects, one int[SE_END] per entry. Entries copied from the model have SE_FIX set
	/// to 1.
	/// </summary>
	public Vector specialEffects_;
	/// <summary>
	/// Model id for which scorchingList_ was built. GetScorchingList clears the list when the
	/// render model no longer matches it.
	/// </summary>
	private int scorchingModel_;
	/// <summary>
	/// Entries are {shape scorching index, then three values copied from that shape entry}.
	/// </summary>
	private Vector scorchingList_;
	
	public const int SHOOTDOWN_DURABILITY_MIN = 5;
	public const int SHOOTDOWN_DURABILITY_MIN2 = 30;
	/// <summary>
	/// These two arrays are read nowhere in this class.
	/// </summary>
	public static readonly int[] SHOOTDOWN_DURABILITY_DOWN = {10, 10, 20};
	public static readonly int[] SHOOTDOWN_DURABILITY_DOWN2 = {10};
	
	/// <summary>
	/// Indexed as [quality-1][row] = {stat id, amount}. The amount is a percent of the model stat,
	/// except for stats 10 and 11, where SetQuality adds it as a flat value.
	/// </summary>
	static readonly int[][][] QUALITY_BONUS = {
		new int[][] {
			new int[] {0, 10},
			new int[] {1, 10},
			new int[] {2,  5},
			new int[] {4,  5},
			new int[] {5,  5},
			new int[] {10, 1},
		},
		new int[][] {
			new int[] {0, 15},
			new int[] {1, 15},
			new int[] {2, 10},
			new int[] {4, 10},
			new int[] {5, 10},
			new int[] {10, 2},
		},
		new int[][] {
			new int[] {0, 20},
			new int[] {1, 20},
			new int[] {2, 15},
			new int[] {4, 15},
			new int[] {5, 15},
			new int[] {10, 3},
		},
	};
	/// <summary>
	/// Percent of base durability kept after N shootdowns, used only when converting old saves. The
	/// count is clamped to the last entry, so more shootdowns than entries keep the final value.
	/// SHOOTDOWN_DURABILITY2 replaces it when FLAG_DURABILITY_UP is set.
	/// </summary>
	private static readonly int[] SHOOTDOWN_DURABILITY = {100, 90, 80, 60, 40, 20, 5};
	private static readonly int[] SHOOTDOWN_DURABILITY2 = {100, 90, 80, 70, 60, 50, 40, 30 };
	
	public const int LEVEL_MAX = 99;
	public const int LEVEL_HIGH = 30;
	
	public int level_;	// 1～(LEVEL_MAX=99)
	public int exp_;
	/// <summary>
	/// Stays -1 until set elsewhere. It is not written for lost planes.
	/// </summary>
	public int sort_;
	
	/// <summary>
	/// id_ -1 means the plane is not registered (see IsRegist). bonusSpeck_ must exist before Init,
	/// because Init clears it in place instead of reallocating it.
	/// </summary>
	public Airplane ()
	{
		if (apdat_ == null) {
			apdat_ = AppData.GetInstance();
		}
		
		id_ = -1;
		
		parts_ = new Parts [2][];
		parts_[0] = new Parts [PARTS_MAX];
		parts_[1] = new Parts [ARMS_MAX];
		
		scorchingList_ = new Vector();
		bonusSpeck_ = new int [22];
		specialEffects_ = new Vector();
		sort_ = -1;
	}
	
	public Airplane (data.AirplaneData model) : this()
	{
		Init(model, model.color_);
	}
	
	public Airplane (data.AirplaneData model, int quality) : this()
	{
		Init(model, model.color_);
		// Must run after Init, because Init resets quality_ to 0 and clears bonusSpeck_.
		SetQuality(quality);
	}
	
	public void Init (data.AirplaneData model)
	{
		Init(model, model.color_);
	}
	
	/// <summary>
	/// Resets the plane to the model's defaults. The model must not list more than PARTS_MAX type-0
	/// parts or ARMS_MAX type-1 parts, or the slot index runs past the row.
	/// </summary>
	public void Init (data.AirplaneData model, int color)
	{
		modelId_ = model.id_;
		SetColor(color);
		parts_[0] = new Parts [PARTS_MAX];
		parts_[1] = new Parts [ARMS_MAX];
		name_ = model.name_;
		quality_ = 0;
		scorchingModel_ = -1;
		scorchingList_ = new Vector();
		
		fallField_ = -1;
		fallStage_ = -1;
		level_ = 1;
		exp_ = 0;
		sort_ = -1;
		
		Util.ArrayInit( bonusSpeck_, 0);
		specialEffects_ = new Vector();
		// Each model effect row is copied into a fresh four-int array and marked with SE_FIX = 1.
		for (int i = 0; i < model.specialEffect_.Length; i++) {
			int[] data = new int [SE_END];
			JSystem.Arraycopy(model.specialEffect_[i], 0, data, 0, model.specialEffect_[i].Length);
			data[SE_FIX] = 1;
			specialEffects_.AddElement(data);
		}
		
		// parts and arms
		int[] partsCount = new int [2];
		// GetTypeA picks the row (0 parts, 1 arms). partsCount keeps a separate next free index
		// per row, so items fill each row from slot 0 in model order.
		for (int i = 0; i < model.parts_.Length; i++) {
			data.PartsData partsModel = apdat_.partsData_[model.parts_[i]];
			int type = partsModel.GetTypeA();
			parts_[type][partsCount[type]] = new Parts ();
			parts_[type][partsCount[type]].Init(partsModel);
			partsCount[type]++;
		}
		
		// Magazine counts depend on the weight limit, which depends on the parts just installed,
		// so this must follow the parts loop. Sorting comes afterwards and only reorders slots.
		AdjustAllMagazines();
		PartsSort();
		
		shootDownCount_ = 0;
		shootDownDamageCount_ = 0;
		// Full durability ignores shootdowns; the counters were reset just above.
		durabilityMax_ = GetDurabilityMax(false);
		durability_ = durabilityMax_;
		
		ChangeState(STATE_NORMAL);
	}
	
	public void SetPaint (int paint)
	{
		data.AirplaneData model = GetData();
		if (model.colorPattern_ == 0) {
			SetColor(0);
		} else {
			// PAINTCOLOR is indexed by the paint choice and then by the model's colour pattern.
			// Models with pattern 0 always end up with colour 0.
			SetColor(data.AirplaneData.PAINTCOLOR[paint][model.colorPattern_]);
		}
	}
	
	public void SetColor (int color)
	{
		if (GetData().colorPattern_ == 0) {
			color = 0;
		}
		color_ = color;
	}
	
	/// <summary>
	/// Calling this again is harmless, because a registered plane returns at once. The id comes
	/// from the counter in save int 30, which is then advanced, so each registration gets the next
	/// number.
	/// </summary>
	public void Regist ()
	{
		if ( IsRegist() ) {
			return;
		}
		
		data.AirplaneData		model		= GetData();
		id_ = (int)(apdat_.save_.ints[30]);
		apdat_.save_.ints[30]++;
		// The owned count is capped at 999. When it goes above 1, the name gets a "#n" suffix, so
		// a third copy of a model is named "<name>#3".
		model.haveCount_ = AppData.ClampMax( model.haveCount_ + 1, 999);
		if (model.haveCount_ > 1) {
			name_ += "#" + model.haveCount_;	// 数量>1は同名しか発生しない。
		}
		
		// パーツ等の所持数も増やす。
		for (int i = 0; i < parts_.Length; i++) {
			// Every equipped part and arm also raises its own owned count, with the same 999 cap.
			for (int j = 0; j < parts_[i].Length; j++) {
				if (parts_[i][j] == null) {	// 送信などが原因。bug13249, dump-2
					continue;
				}
				data.PartsData partsModel = parts_[i][j].GetData();
				partsModel.haveCount_ = AppData.ClampMax( partsModel.haveCount_ + 1, 999);
			}
		}
		model.new_ = false;
	}
	
	public bool IsRegist ()
	{
		return (id_ != -1);
	}
	
	public int GetSpeck (int speckId)
	{
		return GetSpeck(speckId, false);
	}
	
	public int GetSpeck (int speckId, bool includeArmsWeight)
	{
		return GetSpeckMax(speckId, includeArmsWeight);
	}
	
	public int GetSpeckMax (int speckId)
	{
		return GetSpeckMax(speckId, true);
	}
	
	/// <summary>
	/// Stats are built in two percent stages. Stage one takes the base (model stat + quality
	/// bonus), adds the level bonus and built-in effect flats, then applies built-in effect
	/// percents. Stage two adds equipped items and part effect flats, then applies part effect
	/// percents to the whole running total. For example, base 200 with +15% built-in gives 230;
	/// items +50 gives 280; +10% from parts gives 308. Integer division truncates each percent
	/// step.
	/// </summary>
	public int GetSpeckMax (int speckId, bool includeArmsWeight)
	{
		data.AirplaneData model = GetData();
		
		//強制指定特例
		if (overloadSpeck_ != null) {
			return overloadSpeck_[speckId];
		}
		int result = bonusSpeck_[speckId] + model.GetSpeck(speckId);
		int resultPlus = 0;
		int resultPer = 0;
		
		// レベルボーナス
		if (speckId <= 5 || speckId == 8) {
			// Level bonus for stats 0 to 5 and 8: Graph.Easing from 0 to the model's
			// levelSpeckMax_ across levels 1 to LEVEL_HIGH.
			int levelbonus = Graph.Easing(0, model.levelSpeckMax_[speckId], LEVEL_HIGH-1, level_-1, 0);
			// Above LEVEL_HIGH a second eased bonus is added, reaching a fraction of
			// levelSpeckMax_ at LEVEL_MAX: 100% for stat 0, 50% for stat 1, and 20% for the
			// others.
			if (LEVEL_HIGH < level_) {
				int stonerate = 20;
				if (speckId == 0) stonerate = 100;
				if (speckId == 1) stonerate = 50;
				 
				levelbonus += Graph.Easing(0, model.levelSpeckMax_[speckId] *stonerate /100, LEVEL_MAX - LEVEL_HIGH, level_ - LEVEL_HIGH, 0);
			}
			result += levelbonus;
		}
		
		// 特殊効果(内蔵)
		int[][][] seTable = GetSpecialEffect();
		// Row i of the effect table matches specialEffectData_[i], so only effects whose data
		// targets this stat count.
		for (int i = 0; i < seTable.Length; i++) {
			data.SpecialEffectData seData = apdat_.specialEffectData_[i];
			if (seData != null && seData.airplaneSpeck_ == speckId ) {
				// The built-in effect is added when IsBadSpeck for this stat agrees with flag 4 of
				// the effect data, and subtracted when they disagree. Part effects in the later
				// loop are always added.
				int type = data.AirplaneData.IsBadSpeck(speckId, 1) == seData.Check(4) ? 1 : -1;
				resultPlus += seTable[i][0][0] * type;
				resultPer += seTable[i][0][1] * type;
			}
		}
		result += resultPlus;
		result += result * resultPer / 100;
		
		resultPlus = 0;
		resultPer = 0;

		// 武装と装備の加算
		int contentSpeck = data.AirplaneData.SPECK_TO_PARTS[speckId];
		if (contentSpeck != -1) {
			for (int i = 0; i < parts_.Length; i++) {
				// Only the weight-type part stat (content stat 0) can leave out the arms row.
				// Every other stat always counts both rows.
				if (contentSpeck == 0 && !includeArmsWeight && i == 1) {
					continue;	// weightのみ、武器の重さを除く
				}
				for (int j = 0; j < parts_[i].Length; j++) {
					if (parts_[i][j] != null) {
						// Each item counts once per magazine, so an arm with unit value 8 and 3
						// magazines adds 24.
						resultPlus += parts_[i][j].GetSpeck(contentSpeck) * parts_[i][j].GetUseMax();
					}
				}
			}
		}
		
		// 特殊効果(パーツ等)
		for (int i = 0; i < seTable.Length; i++) {
			if (apdat_.specialEffectData_[i] != null && apdat_.specialEffectData_[i].airplaneSpeck_ == speckId ) {
				resultPlus += seTable[i][1][0];
				resultPer += seTable[i][1][1];
			}
		}
		
		result += resultPlus;
		result += result * resultPer / 100;
		
		// Stat 10 is capped at 6 after all bonuses.
		if (speckId == 10) {
			result = AppData.ClampMax( result, 6);
		}
		return result;
	}
	
	public int GetWeightParts ()
	{
		return GetSpeck(9, false);
	}
	
	public int GetWeightArms ()
	{
		// Arms weight is total weight minus weight without arms, so it includes every magazine.
		return GetSpeck(9, true) - GetSpeck(9, false);
	}
	
	/// <summary>
	/// A single result buffer shared by all planes. GetSpecialEffect clears and refills it on every
	/// call, so a caller must finish with the returned array before the next call on any plane.
	/// </summary>
	private static int[][][] getSpecialEffect_result = null;
	
	public int[][][] GetSpecialEffect ()
	{
		return GetSpecialEffect(true);
	}
	
	/// <summary>
	/// Result layout is [effect id][source][kind]. Source 0 holds the plane's own effects and
	/// source 1 holds effects from row-0 parts. Kind 0 is the flat sum and kind 1 is the percent
	/// sum, chosen by SE_ISMUL. Arms are not read.
	/// </summary>
	public int[][][] GetSpecialEffect (bool withParts)
	{
		if (getSpecialEffect_result == null) {
			getSpecialEffect_result = JTool.MakeArray<int[][][]>(new int[] {apdat_.specialEffectData_.Length, 2, 2 });
		}
		int[][][] result = getSpecialEffect_result;
		
		Util.ArrayInit( result, 0);
		for (int i = 0; i < specialEffects_.Size(); i++) {
			int[] data = (int[])specialEffects_.ElementAt(i);
			
			int[] se = result[data[SE_ID]][0];
			if (data[SE_ISMUL] == 0 ) {
				se[0] += data[SE_VALUE];
			} else {
				se[1] += data[SE_VALUE];
			}
		}

		// parts
		for (int i = 0; i < parts_[0].Length; i++) {
			Parts parts = parts_[0][i];
			if (parts == null) {
				continue;
			}
				
			for (int j = 0; j < parts.specialEffects_.Size(); j++) {
				int[] effect = (int[])parts.specialEffects_.ElementAt(j);
				// Part effects are skipped when their value is zero, or when their effect data has
				// a partsSpeck_ other than -1.
				if (effect[SE_VALUE] == 0 ) {
					continue;
				}
				data.SpecialEffectData seData = apdat_.specialEffectData_[effect[SE_ID]];
				if (seData.partsSpeck_ != -1) {
					continue;
				}
				
				int[] se = result[seData.id_][1];
				if (effect[SE_ISMUL] == 0 ) {
					se[0] += effect[SE_VALUE];
				} else {
					se[1] += effect[SE_VALUE];
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Lists effects whose data has flag 8, as {effect id, combined value}. The combined value is
	/// (flat0 + flat1) raised by (pct0 + pct1) percent; for example flats 10 + 5 with 20% gives 15
	/// + 3 = 18. Entries that come to zero are left out.
	/// </summary>
	public int[][] GetSpecialEffectRenderTable ()
	{
		Vector result = new Vector();
		int[][][] table = GetSpecialEffect();
		for (int i = 0; i < table.Length; i++) {
			data.SpecialEffectData seData = apdat_.specialEffectData_[i];
			if (seData == null || !seData.Check(8)) {
				continue;
			}
			int[][] t = table[i];
			int res = t[0][0] + t[1][0];
			res += res * (t[0][1] + t[1][1]) / 100;
			if (res != 0) {
				result.AddElement(new int[] {i, res});
			}
		}
		int[][] b = new int [result.Size()][];
		for (int i = 0; i < b.Length; i++) {
			b[i] = (int[])result.ElementAt(i);
		}
		return b;
	}
	
	public data.AirplaneData GetData ()
	{
		return apdat_.airplaneData_[modelId_];
	}
	
	public data.AirplaneData GetRenderData ()
	{
		return apdat_.airplaneData_[modelId_];
	}
	
	public int GetRenderColor ()
	{
		return color_;
	}
	
	public string GetModelNumber ()
	{
		string modelnumber = GetData().modelNumber_;
		return modelnumber;
	}
	/// <summary>
	/// A star tag carrying the quality number is added for quality 1 and above.
	/// </summary>
	public string GetName ()
	{
		string str = GetModelNumber() + " " + GetNameShort();
		if (quality_ >= 1) {
			str += "<pic=star," + quality_ + ">";
		}
		return str;
	}
	
	public string GetNameShort ()
	{
		return name_;
	}
	
	/// <summary>
	/// Field order here is the save format, and Deserialize reads it back in the same sequence.
	/// Adding, removing or reordering a write needs the matching read and a save-version check.
	/// </summary>
	public void Serialize (OutputStream os)
	{
		StreamUtil.WriteByte(os, (sbyte)state_);
		StreamUtil.WriteInt(os, id_);
		StreamUtil.WriteInt(os, modelId_);
		StreamUtil.WriteString(os, name_);
		StreamUtil.WriteInt(os, color_);
		StreamUtil.WriteInt(os, quality_);
		
		// bug124
		StreamUtil.WriteInt(os, durability_);
		StreamUtil.WriteInt(os, shootDownCount_);
		StreamUtil.WriteInt(os, shootDownDamageCount_);
		StreamUtil.WriteInt(os, durabilityMax_);
		
		StreamUtil.WriteInt(os, level_);
		StreamUtil.WriteInt(os, exp_);

		if (state_ != STATE_LOST ) {
			StreamUtil.WriteInt(os, sort_);
		}
		
		if (state_ == STATE_FALL ) {
			StreamUtil.WriteInt(os, fallField_);
			StreamUtil.WriteInt(os, fallStage_);
			StreamUtil.WriteLong(os, fallTime_);
		}
		
		for (int i = 0; i < bonusSpeck_.Length; i++) {
			StreamUtil.WriteInt(os, bonusSpeck_[i]);
		}
		
		// A plane with no hangar writes -1 for both coordinates, and Deserialize turns that back
		// into null.
		if (hangar_ == null) {
			StreamUtil.WriteByte(os, (sbyte)(-1));	// レスキュー船直行したきり出現しない機体
			StreamUtil.WriteByte(os, (sbyte)(-1));
		} else {
			StreamUtil.WriteByte(os, (sbyte)hangar_.xi_);
			StreamUtil.WriteByte(os, (sbyte)hangar_.yi_);
		}
		
		StreamUtil.WriteInt(os, specialEffects_.Size());
		for (int i = 0; i < specialEffects_.Size(); i++) {
			int[] data = (int[])specialEffects_.ElementAt(i);
			for (int j = 0; j < data.Length; j++) {
				StreamUtil.WriteInt(os, data[j]);
			}
		}
		
		// Each slot gets a presence flag first, covering all six part slots and then all three arm
		// slots, so empty slots keep their positions.
		for (int i = 0; i < parts_.Length; i++) {
			for (int j = 0; j < parts_[i].Length; j++) {
				StreamUtil.WriteBoolean(os, parts_[i][j] != null);
				if (parts_[i][j] != null) {
					parts_[i][j].Serialize(os);
				}
			}
		}
		
		StreamUtil.WriteInt(os, scorchingModel_);
		// The count and the first two values of each entry are stored as signed bytes, and the
		// other two as shorts.
		StreamUtil.WriteByte(os, (sbyte)scorchingList_.Size());
		for (int i = 0; i < scorchingList_.Size(); i++) {
			int[] data = (int[])scorchingList_.ElementAt(i);
			StreamUtil.WriteByte(os, (sbyte)data[0]);
			StreamUtil.WriteByte(os, (sbyte)data[1]);
			StreamUtil.WriteShort(os, (short)data[2]);
			StreamUtil.WriteShort(os, (short)data[3]);
		}
	}
	
	/// <summary>
	/// Must read exactly what Serialize wrote. The version in save int NAMECHARAS decides whether
	/// the newer fields are present in the stream.
	/// </summary>
	public void Deserialize (InputStream stream)
	{
		state_ = StreamUtil.ReadByte(stream);
		id_ = StreamUtil.ReadInt(stream);
		modelId_ = StreamUtil.ReadInt(stream);
		name_ = StreamUtil.ReadString(stream);
		color_ = StreamUtil.ReadInt(stream);
		quality_ = StreamUtil.ReadInt(stream);

		// bug124
		durability_ = StreamUtil.ReadInt(stream);
		shootDownCount_ = StreamUtil.ReadInt(stream);
		// Saves below version 8 have no damage count or stored maximum. The damage count is taken
		// as the shootdown count, and the maximum is rebuilt from the percent table. Example: base
		// 300 with 3 shootdowns and the first table gives 300 * 60 / 100 = 180, with a floor of
		// SHOOTDOWN_DURABILITY_MIN.
		if (apdat_.save_.ints[NAMECHARAS] >= 8) {
			shootDownDamageCount_ = StreamUtil.ReadInt(stream);
			durabilityMax_ = StreamUtil.ReadInt(stream);
		} else {
			shootDownDamageCount_ = shootDownCount_ ;
			durabilityMax_ = GetDurabilityMax(false);
			int[] tbl = SHOOTDOWN_DURABILITY;
			if (apdat_.save_ != null && apdat_.Check(AppData.FLAG_DURABILITY_UP) ) {
				tbl = SHOOTDOWN_DURABILITY2;
			}
			int shootRate = tbl[AppData.ClampMax(shootDownCount_, tbl.Length - 1)];
			durabilityMax_ = AppData.ClampMin( (durabilityMax_ * shootRate /100), SHOOTDOWN_DURABILITY_MIN);
		}

		level_ = StreamUtil.ReadInt(stream);
		exp_ = StreamUtil.ReadInt (stream);
		
		if (state_ != STATE_LOST ) {
			// Saves below version 10 have no sort value, so sort_ stays at the constructor's -1.
			if (apdat_.save_.ints[NAMECHARAS] >= 10 ) {
				sort_ = StreamUtil.ReadInt(stream);
			}
		}

		if (state_ == STATE_FALL ) {
			fallField_ = StreamUtil.ReadInt(stream);
			fallStage_ = StreamUtil.ReadInt(stream);
			fallTime_ = StreamUtil.ReadLong(stream);
		}

		bonusSpeck_ = new int[ 22];
		for (int i = 0; i < bonusSpeck_.Length; i++) {
			bonusSpeck_[i] = StreamUtil.ReadInt(stream);
		}

		int hangarX = StreamUtil.ReadByte(stream);
		int hangarY = StreamUtil.ReadByte(stream);
		// Coordinates are read as (x, y), but floors_ is indexed [y][x].
		if (hangarX == -1 ) {	// 2014.08.12 レスキュー船直行したきり(UPLOADED)
			hangar_ = null;
		} else {
			hangar_ = apdat_.hangar_.floors_[hangarY][hangarX];
		}
		
		specialEffects_ = new Vector();
		int size = StreamUtil.ReadInt(stream);
		for (int i = 0; i < size; i++) {
			int[] data = new int[SE_END];
			for (int j = 0; j < data.Length; j++) {
				data[j] = StreamUtil.ReadInt(stream);
			}
			specialEffects_.AddElement(data);
		}
		
		// Slots are rebuilt fresh, so parts from before this call are dropped rather than merged.
		parts_ = new Parts[2][];
		parts_[0] = new Parts[PARTS_MAX];
		parts_[1] = new Parts[ARMS_MAX];
		for (int i = 0; i < parts_.Length; i++) {
			for (int j = 0; j < parts_[i].Length; j++) {
				bool b = StreamUtil.ReadBoolean(stream);
				if (b) {
					parts_[i][j] = new Parts ();
					parts_[i][j].Deserialize(stream);
				}
			}
		}

		scorchingModel_ = StreamUtil.ReadInt(stream);
		size = StreamUtil.ReadByte(stream);
		scorchingList_ = new Vector();
		for (int i = 0; i < size; i++) {
			int[] data = new int[4];
			data[0] = StreamUtil.ReadByte(stream);
			data[1] = StreamUtil.ReadByte(stream);
			data[2] = StreamUtil.ReadShort(stream);
			data[3] = StreamUtil.ReadShort(stream);
			scorchingList_.AddElement(data);
		}
		
		{
			// Clamps the loaded durability to the current maximum. That maximum uses the stored
			// durabilityMax_ when the plane has been shot down, and is recomputed from the model
			// otherwise.
			int dMax = GetDurabilityMax();
			durability_ = AppData.ClampMax(durability_, dMax);
		}
	}
	
	// 2013.05.07 追加 アップロード用
	// NAMECHARAS==0以下で追加したデータの互換性が無い場合にUPLOAD_CODEをカウントアップ
	public void SerializeUpload (OutputStream os)
	{
		// 詳しくはDeserializeUpload
		StreamUtil.WriteInt(os, (int)apdat_.save_.ints[NAMECHARAS]);
		// The stream starts with the sender's save version and UPLOAD_CODE, so a receiver can
		// reject a format it cannot read. No id, state, durability, experience, hangar or fall
		// data is sent.
		StreamUtil.WriteInt(os, UPLOAD_CODE);
		
		StreamUtil.WriteInt(os, modelId_);
		StreamUtil.WriteString(os, name_);
		StreamUtil.WriteInt(os, color_);
		StreamUtil.WriteInt(os, quality_);
		StreamUtil.WriteInt(os, level_);

		for (int i = 0; i < bonusSpeck_.Length; i++) {
			StreamUtil.WriteInt(os, bonusSpeck_[i]);
		}

		StreamUtil.WriteInt(os, specialEffects_.Size());
		for (int i = 0; i < specialEffects_.Size(); i++) {
			int[] data = (int[])specialEffects_.ElementAt(i);
			for (int j = 0; j < data.Length; j++) {
				StreamUtil.WriteInt(os, data[j]);
			}
		}
		
		for (int i = 0; i < parts_.Length; i++) {
			for (int j = 0; j < parts_[i].Length; j++) {
				StreamUtil.WriteBoolean(os, parts_[i][j] != null);
				if (parts_[i][j] != null) {
					parts_[i][j].SerializeUpload(os);
				}
			}
		}
		
		StreamUtil.WriteInt(os, scorchingModel_);
		StreamUtil.WriteByte(os, (sbyte)scorchingList_.Size());
		for (int i = 0; i < scorchingList_.Size(); i++) {
			int[] data = (int[])scorchingList_.ElementAt(i);
			StreamUtil.WriteByte(os, (sbyte)data[0]);
			StreamUtil.WriteByte(os, (sbyte)data[1]);
			StreamUtil.WriteShort(os, (short)data[2]);
			StreamUtil.WriteShort(os, (short)data[3]);
		}
	}
	
	/// <summary>
	/// Every index from the stream is range-checked before use, and any mismatch throws the same
	/// exception. Init resets the plane first, so durability is full, the shootdown counters are 0
	/// and the plane is unregistered unless id_ was already set. Quality is stored directly without
	/// SetQuality, because the bonus values come from the stream.
	/// </summary>
	public void DeserializeUpload (InputStream stream)
	{
		// Read only to keep the stream aligned; it is not compared.
		int partsUploadVer = StreamUtil.ReadInt(stream);
		int iff = StreamUtil.ReadInt(stream);
		if (iff != UPLOAD_CODE ) {
			throw new System.Exception(Language.LT("機体のﾃﾞｰﾀｺｰﾄﾞが不正"));
		}
		
		int modelId = StreamUtil.ReadInt(stream);
		if (modelId < 0 || modelId >= apdat_.airplaneData_.Length || apdat_.airplaneData_[modelId] == null) {
			throw new System.Exception(Language.LT("機体のﾃﾞｰﾀｺｰﾄﾞが不正"));
		}
		string name = StreamUtil.ReadString(stream);
		int color = StreamUtil.ReadInt(stream);
		int quality = StreamUtil.ReadInt(stream);
		int level = StreamUtil.ReadInt(stream);
		Init(apdat_.airplaneData_[modelId], color);
		quality_ = quality;
		name_ = name;
		level_ = level;

		bonusSpeck_ = new int[ 22];
		for (int i = 0; i < bonusSpeck_.Length; i++) {
			bonusSpeck_[i] = StreamUtil.ReadInt(stream);
		}

		specialEffects_ = new Vector();
		int size = StreamUtil.ReadInt(stream);
		for (int i = 0; i < size; i++) {
			int[] data = new int [SE_END];
			for (int j = 0; j < data.Length; j++) {
				data[j] = StreamUtil.ReadInt(stream);
			}
			if (data[SE_ID] < 0 || data[SE_ID] >= apdat_.specialEffectData_.Length) {
				throw new System.Exception(Language.LT("機体のﾃﾞｰﾀｺｰﾄﾞが不正"));
			}
			specialEffects_.AddElement(data);
		}

		parts_ = new Parts[2][];
		parts_[0] = new Parts[PARTS_MAX];
		parts_[1] = new Parts[ARMS_MAX];
		for (int i = 0; i < parts_.Length; i++) {
			for (int j = 0; j < parts_[i].Length; j++) {
				bool b = StreamUtil.ReadBoolean(stream);
				if (b) {
					parts_[i][j] = new Parts ();
					parts_[i][j].DeserializeUpload(stream);
				}
			}
		}

		scorchingModel_ = StreamUtil.ReadInt(stream);
		size = StreamUtil.ReadByte(stream);
		scorchingList_ = new Vector();
		for (int i = 0; i < size; i++) {
			int[] data = new int[4];
			data[0] = StreamUtil.ReadByte(stream);
			data[1] = StreamUtil.ReadByte(stream);
			data[2] = StreamUtil.ReadShort(stream);
			data[3] = StreamUtil.ReadShort(stream);
			// A scorching index is checked against the shape only when the stored model matches
			// this plane's model. Otherwise GetScorchingList discards the list later anyway.
			if (scorchingModel_ == modelId_ && (data[0] < 0 || data[0] >= GetShape().scorchingList_.Length)) {
				throw new System.Exception(Language.LT("機体のﾃﾞｰﾀｺｰﾄﾞが不正"));
			}
			scorchingList_.AddElement(data);
		}
	}
	
	public int GetDrive ()
	{
		return GetData().drive_;
	}
	
	//（武器装備一式含む）パーツ数を取得
	public int GetPartsNum (int category)
	{
		int result = 0;
		for (int j = 0; j < parts_.Length; j++) {
			for (int i = 0; i < parts_[j].Length; i++) {
				if (parts_[j][i] != null && parts_[j][i].GetCategoryId() == category) {
					result++;
				}
			}
		}
		return result;
	}
	
	//（武器装備一式含む）パーツ数最大を取得
	public int GetPartsMax (int category)
	{
		data.PartsCategoryData pcat = apdat_.partsCategoryData_[category];
		if (pcat == null) {
			return 0;
		}
		// An equipMax_ of -1 means no category limit, reported as LEVEL_MAX.
		if (pcat.equipMax_ == -1 ) {
			return LEVEL_MAX;
		}
		return pcat.equipMax_;
	}
	
	/// <summary>
	/// Sorts each row by the key category*100 + slot index, with empty slots keyed at 10,000,000 +
	/// index. Filled slots end up in ascending category order, ties keep their original order, and
	/// empties go to the end. Example: [null, cat5, cat2] has keys [10000000, 501, 202] and becomes
	/// [cat2, cat5, null]. The table and the list are swapped together so they stay aligned.
	/// </summary>
	public void PartsSort ()
	{
		for (int i = 0; i < parts_.Length; i++) {
			Parts[] list = parts_[i];
			int[] table = new int [list.Length];
			for (int j = 0; j < list.Length; j++) {
				table[j] = j;
				if (list[j] == null) {
					table[j] += 10000000;
				} else {
					table[j] += list[j].GetCategoryId() * 100;
				}
			}
			for (int j = 0; j < list.Length -1; j++) {
				for (int k = list.Length -1; k > j; k--) {
					if (table[k-1] > table[k]) {
						Util.ArrayChange(table, k-1, k);
						Util.ArrayChange(list, k-1, k);
					}
				}
			}
		}
	}
	
	public int GetDriveIcon ()
	{
		int drive = GetDrive();
		if (drive == 1 ) {	// 飛行機
			return apdat_.partsCategoryData_[0].icon_;
		}
		return apdat_.partsCategoryData_[0].icon_;
	}
	
	public string GetSpeckText (int speckId)
	{
		return GetSpeckText(speckId, GetSpeck(speckId));
	}
	
	public string GetSpeckText (int speckId, int value)
	{
		// Stats 8 and 9 are shown through AppData.GetWeight, and stats 6 and 7 as a name from
		// CONPATINAMES.
		if (speckId == 8 || speckId == 9 ) {	// weight
			return apdat_.GetWeight(value);
		}
		if (speckId == 6 || speckId == 7 ) {	// Compatiblity
			return data.AirplaneData.CONPATINAMES[data.AirplaneData.GetCompatiFromValue(value)];
		}
		return JString.ValueOf(value);
	}
	
	/// <summary>
	/// Puts the item in the first empty slot of the row. If the row is full, nothing happens.
	/// </summary>
	public void Equip (Parts parts, int type)
	{
		for (int i = 0; i < parts_[type].Length; i++) {
			if (parts_[type][i] != null) {
				continue;
			}
			Equip(parts, type, i);
			break;
		}
	}
	/// <summary>
	/// Putting the same object back in its own slot does nothing. Otherwise the old occupant goes
	/// back to stock and the new item is taken from stock. The new item starts at one magazine and
	/// then gets the largest count that fits the weight limit.
	/// </summary>
	public void Equip (Parts parts, int type, int index)
	{
		if (parts_[type][index] == parts) {
			return;
		}
		if (parts_[type][index] != null) {
			apdat_.AddStockParts(parts_[type][index], false);
		}
		parts_[type][index] = null;
		if (parts != null) {
			apdat_.SubStockParts(parts);
		}
		parts_[type][index] = parts;
		if (parts_[type][index] != null) {
			parts_[type][index].SetUseMax(1);
		}
		AdjustMagazines(parts);
	}
	
	// 装着が合法か
	public bool CheckEquipPossible (Parts parts)
	{
		if (parts == null) {
			return true;
		}
		data.AirplaneData model = GetData();
		// Allowed when the bit for the part's category is set in the model's compatible-parts
		// mask. Clearing a slot (null) is always allowed.
		return BitUtil.Check( model.compatiblePartsBits_, 1 << parts.GetData().category_);
	}
	
	// 全部のマガジン数を調整する
	public void AdjustAllMagazines ()
	{
		// 2回やって一つ切れのケースをけい絶する。
		_adjustAllMagazines();
		_adjustAllMagazines();
		
		// 個数最大値合わせ
		for (int  i = 0; i < parts_[1].Length; i++) {
			Parts arms = parts_[1][i];
			if (arms != null) {
				arms.useNum_ = arms.GetUseMax();
			}
		}
	}
	
	// 調節可能な武装一個を適正化
	public void AdjustMagazines (Parts arms)
	{
		if (arms != null) {
			arms.SetUseMax(GetUseMax(arms));
		}
	}
	
	/// <summary>
	/// The item is taken out of its arms slot for the calculation, so the weight counts every other
	/// item but not its own magazines, and then it is put back. Result = (limit stat 8 - weight) /
	/// unit weight, clamped to [0, the item's stat 10]. Example: limit 100, other weight 70, unit
	/// 8, cap 5 gives 30 / 8 = 3.
	/// </summary>
	public int GetUseMax (Parts arms)
	{
		if (arms == null) {
			return 0;
		}
		
		Parts[] armsSlots = parts_[1];
		int index = -1;
		for (int i = 0; i < armsSlots.Length; i++) {
			if (armsSlots[i] == arms) {
				index = i;
				break;
			}
		}
		if (index != -1 ) {
			armsSlots[index] = null;
		}
		int result = AppData.Clamp((GetSpeck(8) - GetSpeck(9, true)) / arms.GetSpeck(0), 0, arms.GetSpeck(10));
		if (index != -1 ) {
			armsSlots[index] = arms;
		}
		return result;
	}
	
	/// <summary>
	/// Moves total weight (stat 9 with arms) toward the limit (stat 8) one magazine at a time,
	/// changing only magazine counts. armsWeights has a fixed length of 3, matching ARMS_MAX.
	/// </summary>
	private void _adjustAllMagazines ()
	{
		int targetWeight = GetSpeck(8);
		int currentWeight = GetSpeck(9, true);
		Parts[] armsSlots = parts_[1];
		
		int[] armsWeights = new int [3];
		for (int i = 0; i < armsSlots.Length; i++) {
			Parts arms = armsSlots[i];
			if (arms != null) {
				armsWeights[i] = arms.GetSpeck(0) * arms.GetUseMax();
			}
		}
		
		// When over the limit, each arm gets a score: 1,000,000 if it has more than one magazine,
		// plus its current total weight, minus the amount by which one magazine would overshoot
		// the remaining excess. The arm with the highest score loses a magazine. Arms with a score
		// of 0 or less are never picked, so the loop can stop while still over the limit.
		if (targetWeight < currentWeight) {	// マガジンを減らす
			int unadjustWeight = currentWeight - targetWeight;
			while (unadjustWeight > 0) {
				int select = 0;
				int selectIndex = -1;
				for (int i = 0; i < armsWeights.Length; i++) {
					Parts arms = armsSlots[i];
					if (arms == null || arms.GetUseMax() == 0) {
						continue;
					}
					int selectNow = 0;
					if (arms.GetUseMax() > 1 ) {
						selectNow += 1000000;
					}
					selectNow += armsWeights[i];
					
					// 一部のマガジンを0にしても重さが調整できそうならその中から選ぶ
					int r = unadjustWeight - arms.GetSpeck(0);
					if (r <= 0 ) {
						selectNow += r;
					}
					
					if (select < selectNow) {
						select = selectNow;
						selectIndex = i;
					}
				}
				
				if (selectIndex == -1) {
					break;
				}
				int adjust = armsSlots[selectIndex].GetSpeck(0);
				armsSlots[selectIndex].SetUseMax(armsSlots[selectIndex].GetUseMax() - 1);
				armsWeights[selectIndex] -= adjust;
				unadjustWeight -= adjust;
			}
		} else if (targetWeight > currentWeight) {	// マガジンを増やす
			// When under the limit, only arms below their stat-10 cap whose unit weight still fits
			// are candidates. The score 1,000,000 minus the arm's current total weight makes the
			// arm with the lightest current load gain the next magazine.
			int unadjustWeight = targetWeight - currentWeight;
			while (unadjustWeight > 0) {
				int select = 0;
				int selectIndex = -1;
				for (int i = 0; i < armsWeights.Length; i++) {
					Parts arms = armsSlots[i];
					if (arms == null || arms.GetUseMax() >= arms.GetSpeck(10) || unadjustWeight < arms.GetSpeck(0)) {
						continue;
					}
					int selectNow = 1000000;
					selectNow += -armsWeights[i];	// とりあえず重い武器から。

					if (select < selectNow) {
						select = selectNow;
						selectIndex = i;
					}
				}
				
				if (selectIndex == -1) {
					break;
				}
				int adjust = armsSlots[selectIndex].GetSpeck(0);
				armsSlots[selectIndex].SetUseMax(armsSlots[selectIndex].GetUseMax() + 1);
				armsWeights[selectIndex] += adjust;
				unadjustWeight -= adjust;
			}
		}
	}
	
	// はっきりしないけど、多分作ってるワークショップ。
	// やはり今は（クラフター関係なく）作っている製造中の機器と言う位置づけでいい模様。
	public game.room.HangarFloor GetWorkshop ()
	{
		for (int i = 0; i < apdat_.hangar_.floors_.Length; i++) {
			for (int j = 0; j < apdat_.hangar_.floors_[i].Length; j++) {
				game.room.HangarFloor floor = apdat_.hangar_.floors_[i][j];
				if ( floor == null || floor.state_ != 0) {
					continue;
				}
				if (floor.modelId_ == 2 && floor.laboTask_.type_ != -1) {
					if (floor.laboTask_.target_.GetPlane() == this) {
						return floor;
					}
				}
			}
		}
		return null;
	}
	
	public bool IsWorking ()	// 研究所で作っていたりするか
	{
		return ( GetWorkshop() != null );
	}
	
	public Seb GetSeb ()
	{
		int sebId = GetSebId();
		if (sebId == -1 ) {
			return null;
		}
		return apdat_.resAirplane_.seb[sebId];
	}
	
	/// <summary>
	/// The sprite index is 100 plus the model image number, or -1 when that index is past the end
	/// of the resource array.
	/// </summary>
	public int GetSebId ()
	{
		data.AirplaneData model = GetRenderData();
		int sebId = 100 + model.image_;
		if (sebId < apdat_.resAirplane_.seb.Length ) {
			return sebId;
		}
		return -1;
	}

	public ShapePattern GetShapePattern (int pattern)
	{
		data.AirplaneData model = GetRenderData();
		return model.GetShape().patterns_[pattern];
	}

	public int GetShadowFrame ()
	{
		return GetShadowFrame(0);
	}
	
	/// <summary>
	/// Patterns 0 and 1 always use frame 2. Other patterns use their own frame, or -1 when the
	/// shape has no such pattern.
	/// </summary>
	public int GetShadowFrame (int pattern)
	{
		if (pattern == 0 || pattern == 1) {
			return 2;
		}
		ShapeData shape = GetShape();
		if (shape.patterns_[pattern] != null) {
			return shape.patterns_[pattern].frame_;
		}
		
		
		return -1;
	}
	
	public ShapeData GetShape ()
	{
		data.AirplaneData model = GetRenderData();
		return model.GetShape();
	}
	
	public int GetShapeIndex ()
	{
		data.AirplaneData model = GetRenderData();
		return model.GetShapeIndex();
	}
	
	public int GetPlaneType ()
	{
		return GetData().type_;
	}
	
	public string GetExplain ()
	{
		return GetData().GetExplain();
	}

	/// <summary>
	/// Quality 1, 2 and 3 multiply the model price by 1.5, 2 and 3, and the result is rounded down
	/// to a multiple of 50. Example: 1234 at quality 1 becomes 1851, then 1850.
	/// </summary>
	public long GetBasePrice ()
	{
		int price = GetData().GetBasePrice();
		if (quality_ == 1 ) {
			price = price *150 /100;
		}
		if (quality_ == 2 ) {
			price = price *200 /100;
		}
		if (quality_ == 3 ) {
			price = price *300 /100;
		}

		return price /50*50;
	}
	
	public long GetPrice ()
	{
		return GetBasePrice() * apdat_.GetRevisePriceRatio() /100L /50L *50L;
	}
	
	public long GetPurchasePrice ()
	{
		// One fifth of the base price, scaled by the purchase ratio percent, rounded down to 50
		// and capped at the base price. Example: base 10000 at ratio 120 gives 2000 * 120 / 100 =
		// 2400.
		long result = (GetBasePrice() /5L * apdat_.GetRevisePurchaseRatio() /100L /50L *50L);
		result = AppData.ClampMax(result, GetBasePrice());
		return result;
	}
	
	/// <summary>
	/// The scorch count grows with the fraction of durability lost. Example: maximum 200,
	/// durability 50 and 8 shape spots give 150 * 8 / 200 = 6. The maximum is never below
	/// SHOOTDOWN_DURABILITY_MIN, so the division cannot be by zero.
	/// </summary>
	public int  GetRequestScorchingNum ()
	{
		data.AirplaneData fModel = apdat_.airplaneData_[modelId_];
		int max = fModel.GetShape().scorchingList_.Length;
		
		int durabilityMax = GetDurabilityMax(true);	// リペアを挟んだら若干差が出るので、必ず撃墜ベースで考えるモードで参照。reshape=1シーン対策
		int result = (durabilityMax - durability_) * max / durabilityMax;
		return result;
	}
	
	/// <summary>
	/// Returns the stored vector itself, so callers see later changes. When the count has to
	/// shrink, random entries are removed. When it has to grow, random shape spots not already used
	/// are added, until the list reaches the count or no spots are left.
	/// </summary>
	public Vector GetScorchingList ()
	{
		data.AirplaneData model = GetRenderData();
		if (model.id_ != scorchingModel_) {
			scorchingList_.RemoveAllElements();
			scorchingModel_ = model.id_;
		}
		
		int num = GetRequestScorchingNum();
		if (num == scorchingList_.Size()) {
			return scorchingList_;
		}
		while (scorchingList_.Size() > num) {
			int i = Util.Random(scorchingList_.Size());
			scorchingList_.RemoveElementAt(i);
		}
		
		if (scorchingList_.Size() < num) {
			ShapeData shape = model.GetShape();
			bool[] contains = new bool [shape.scorchingList_.Length];
			for (int i = 0; i < scorchingList_.Size(); i++) {
				int[] data = (int[]) scorchingList_.ElementAt(i);
				contains[data[0]] = true;
			}
			Vector list = new Vector();
			for (int i = 0; i < contains.Length; i++) {
				if (!contains[i]) {
					list.AddElement(new int[] {i, shape.scorchingList_[i][0], shape.scorchingList_[i][1], shape.scorchingList_[i][2]} );
				}
			}
			while (scorchingList_.Size() < num && list.Size() > 0) {
				int i = Util.Random(list.Size());
				int[] data = (int[]) list.ElementAt(i);
				list.RemoveElementAt(i);
				scorchingList_.AddElement(data);
			}
		}
		
		return scorchingList_;
	}	
	
	public void ChangeState (int state)
	{
		state_ = state;
	}
	
	// 2012.05.10 現在取り出せるコスト価値
	public long GetSalvageCost ()
	{
		long result = GetBasePrice();
		if (GetSalvageTimeLimit() <= 0 ) {	// 期限切れ
			result = GetBasePrice() /2;
		} else {
			result = GetBasePrice() /10;
		}
		return AppData.ClampMin(result /50*50, 50L);
	}
	
	public int GetSalvageMedal ()
	{
		data.AirplaneData model = GetData();
		// Rounds up to whole thousands, so a cost of 2050 needs 3 medals.
		int medal = (int)((GetSalvageCost() +1000 -1) /1000);
		return medal;
	}
	
	public long GetSalvageTimeLimit ()
	{	// ICで，バグ対処のためにint -> longに変更したので，擦る際は要チェック
		// Time left from the fall until SALVAGE_TIME has passed, never below 0.
		return AppData.ClampMin( (long)SALVAGE_TIME - (long)(AppData.GetTimeMillis() - fallTime_), 0L);
	}
	
	public string GetSalvageTimeLimitDate ()
	{
		long time = GetSalvageTimeLimit();
		int[] date = AppData.GetTimeElements(time);
		
		string str = string.Empty;
		// Shows only the largest unit that is not zero: days, then hours, then minutes, then
		// seconds.
		if (date[4] > 0 ) {
			str = Language.LT("<0>日", date[4]);
		} else if (date[3] > 0 ) {
			str = Language.LT("<0>時", date[3]);
		} else if (date[2] > 0 ) {
			str = Language.LT("<0>分", date[2]);
		} else {
			str = Language.LT("<0>秒", date[1]);
		}
		
		return str;
	}
	

	/// <summary>
	/// Zero at full durability. Otherwise the cost depends only on the model value and not on the
	/// damage: 3 + 3 * (value - 1), for example 12 for value 4, clamped to [1, 999].
	/// </summary>
	public int GetRepairCost ()
	{
		if (durability_ >= GetDurabilityMax(true) ) {
			return 0;
		}
		int value = GetData().GetValue();
		float rate = 3 + AppData.ClampMin(value - 1, 0) *3;
		return AppData.Clamp((int)rate, 1, 999);
	}
	
	public void SetRandomQuality ()
	{
		SetRandomQuality(0);
	}
	
	public void SetRandomQuality (int bonus)
	{
		// A weighted random quality from the top-quality ratio row for the given bonus level. It
		// becomes 0 unless app flag 32768 is set.
		int result = Util.RandomChoice(AppData.QUALITY_RATIOS[QUALITY_MAX -1][bonus]);
		if (!apdat_.Check(32768L)) {	// イベントなし
			result = 0;;
		} 
		SetQuality(result);
	}
	
	/// <summary>
	/// Quality is clamped to [model rare_, QUALITY_MAX], and the bonuses are rebuilt from zero, so
	/// repeated calls do not stack. Example: quality 2 with model stat 0 = 200 adds 200 * 15 / 100
	/// = 30, and stat 10 gets a flat +2.
	/// </summary>
	public void SetQuality (int quality)
	{
		quality = AppData.ClampMin(quality, GetData().rare_);	// レア以下のものにはならないよ。
		quality = AppData.ClampMax(quality, Airplane.QUALITY_MAX);
		JSystem.Arraycopy(new int [bonusSpeck_.Length], 0, bonusSpeck_, 0, bonusSpeck_.Length);
		quality_ = quality;
		
		data.AirplaneData model = GetData();
		
		if (quality >= 1 ) {
			int[][] table = QUALITY_BONUS[quality-1];
			for (int i = 0; i < table.Length; i++) {
				int speckId = table[i][0];
				int percent = table[i][1];
				
				if (speckId == 10 || speckId == 11) {
					bonusSpeck_[speckId] += percent;
				} else {
					bonusSpeck_[speckId] += model.speck_[speckId] *percent/100;
				}
			}
		}
	}
	
	/// <summary>
	/// Base = (stat0 * 1.4 + stat5 * 0.5) * stat13 / 100, rounded down to tens with a minimum of 5.
	/// Example: 200, 100 and 100 give 330. Model 127 is always 10. Once the plane has been shot
	/// down, and with reviseShootDown set, the stored durabilityMax_ is used instead.
	/// </summary>
	public int GetDurabilityMax (bool reviseShootDown = true)
	{
		data.AirplaneData model = GetData();
		int durabilityMax = (int)((model.GetSpeck(0) * 1.4 + model.GetSpeck(5) * 0.5) * model.GetSpeck(13) /100);
		if (model.id_ == 127) {	// bug124 配属探査機をとにかく壊れ易く
			durabilityMax = 10;
		}
		
		durabilityMax = AppData.ClampMin( durabilityMax /10 *10, SHOOTDOWN_DURABILITY_MIN);
		if (shootDownCount_ <= 0 || !reviseShootDown ) {
			return durabilityMax;
		}
		return AppData.ClampMin( durabilityMax_, SHOOTDOWN_DURABILITY_MIN);
	}
	
	public bool IsWeightOver ()
	{
		return IsWeightOver(true);
	}
	
	public bool IsWeightOver (bool includeArms)
	{
		return GetSpeck(9, includeArms) > GetSpeck(8);
	}
	
	// 探索に持って行ってそこで撃墜されていた場合Currentなパイロットを取得
	public data.Character GetLastPilot ()
	{
		for (int i = 0; i < apdat_.sortiePlanes_.Length; i++) {
			if (apdat_.sortiePlanes_[i] == this) {
				data.Character character = apdat_.sortiePilots_[i];
				if ( character == null || character.state_ != 2 || !apdat_.members_.Contains(character)) {
					return null;
				}
				return character;
			}
		}
		return null;
	}
	
	public int GetNextExp ()
	{
		return GetNextExp(level_);
	}
	
	/// <summary>
	/// (30 + 5 * (level - 1)) times an eased percent from 100 to 500 based on the model value,
	/// divided by 100 and rounded down to 5. Returns -1 at LEVEL_MAX.
	/// </summary>
	public int GetNextExp (int level)
	{
		if (level >= LEVEL_MAX ) {
			return -1;
		}
		data.AirplaneData e = GetData();
		int result = (30 + (level-1) * 5) * Graph.Easing(100, 500, 9, e.GetValue() -1 ,0) /100;
		result = result /5 *5;
		return result;
	}
	
	/// <summary>
	/// Cost for using a plane (type 2) or an item (type 10) as material. It rises with this plane's
	/// level and the material's value and is rounded down to 100; other types cost 0.
	/// </summary>
	public int GetComposeCost (DataPack data)
	{
		if (data == null) {
			return 0;
		}
		
		int result = 0;
		if (data.type_ == 2 ) {
			Airplane plane = data.GetPlane();
			result = (int)((600 + (level_ - 1) *75) * Graph.Easing(1f, 10f, 10f, (float)plane.GetData().GetValue(), -40f));
		} else if (data.type_ == 10 ) {
			Item item = data.GetItem();
			result = (int)((300 + (level_ - 1) *50) * Graph.Easing(1f, 10f, 10f, (float)item.GetData().GetValue(false), -40f));
		}
		result = (result /100) *100;
		return result;
	}
	
	/// <summary>
	/// Works out the gain without changing the plane. It returns {levels gained, experience left
	/// over}. Example: level 1 with exp_ 10 and +50 gives 60; 30 is needed for level 2 and 35 for
	/// level 3 at a 100% ease, so the result is {1, 30}.
	/// </summary>
	public int[] GetLevelUpInfo (int exp)
	{
		int[] result = new int[2];
		int originLevel = level_;
		exp += exp_;
		while ( GetNextExp(originLevel) != -1 && exp >= GetNextExp(originLevel)) {
			exp -= GetNextExp(originLevel);
			originLevel++;
		}
		result[0] = originLevel - level_;
		result[1] = exp;
		return result;
	}
	
	/// <summary>
	/// Changes only the level. Experience and magazine counts are not adjusted here.
	/// </summary>
	public void LevelUp ()
	{
		level_++;
	}
	
	public bool IsArmsBonus (Parts arms)
	{
		if (arms == null) {
			return false;
		}
		int category = arms.GetCategoryId();
		// The bonus categories depend on plane type. Types 3 and 6 accept any category whose data
		// has flag 1, and unlisted types never get a bonus.
		switch (GetPlaneType()) {
		case 0:
			return ( category == 20 || category == 22);
		case 1:
			return ( category == 21 || category == 24);
		case 2:
			return ( category == 22 || category == 23);
		case 3:
			return apdat_.partsCategoryData_[category].Check(1);
		case 4:
			return ( category == 20 || category == 24);
		case 6:
			return apdat_.partsCategoryData_[category].Check(1);
		}
		return false;
	}
	
	public int GetArmsBonus (Parts arms)
	{
		// A bonus gives +40 for category 20 and +20 for other categories. Anything without a bonus
		// gives -20.
		bool isBonus = IsArmsBonus(arms);
		int category = arms.GetCategoryId();
		if (isBonus ) {
			if (category == 20 ) {
				return 40;
			} else {
				return 20;
			}
		} else {
			if (category == 20 ) {
				return -20;
			} else {
				return -20;
			}
		}
	}
}
}
