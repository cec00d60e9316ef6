/*
 * Holds one special effect record parsed from a tab-separated line, plus its per-save discovery
 * state. Load fills the fields in fixed column order, NewGame resets the state and marks the
 * effect found when FLAG_INIT_FIND is set, and Serialize and Deserialize store state_ and new_ in
 * matching order.
 */
using bririlin.unity.util;
using main;
using java.io;
using java.lang;
using System;
using UnityEngine;

namespace data{
	public class SpecialEffectData : BaseData{
		public static AppData apdat_;
		public string name_;
		public int icon_;
		public int potentTiming_;
		public int[][][][] potentTerms_;
		public int[][][][] potence_;
		public int enchantSkill_;
		public int airplaneSpeck_;
		public int partsSpeck_;
		public string explain_;
		public const int FLAG_INIT_FIND = 0x01;
		public const int FLAG_NUMBER = 0x02;
		public const int FLAG_BAD = 0x04;
		public const int FLAG_SHOW = 0x08;
		
		public const int STATE_UNFOUND = 0;
		public const int STATE_FOUND = 1;
		
		public int state_;
		public bool new_;
		public bool read_;
		
		public SpecialEffectData(){}
		public SpecialEffectData(string src){
			// The shared AppData is fetched only on the first construction from a source line.
			if (apdat_ == null) apdat_ = AppData.GetInstance();
			Load(src);
		}
		
		public void Load(string src){
			int i = 0;
			string[] ss = StringUtil.Split(src, "\t");
			// Columns are read strictly in order, so ss needs at least thirteen entries; the two
			// condition columns fill potentTerms_[0] and [1].
			id_ = JInteger.ParseInt(ss[i++]);
			name_ = (ss[i++]);
			icon_ = JInteger.ParseInt(ss[i++]);
			potentTiming_ = JInteger.ParseInt(ss[i++]);
			potentTerms_ = new int[2][][][];
			potentTerms_[0] = Util.GetInt3Array(ss[i++]);
			potentTerms_[1] = Util.GetInt3Array(ss[i++]);
			potence_ = Util.GetInt4Array(ss[i++]);
			enchantSkill_ = JInteger.ParseInt(ss[i++]);
			airplaneSpeck_ = JInteger.ParseInt(ss[i++]);
			partsSpeck_ = JInteger.ParseInt(ss[i++]);
			explain_ = ss[i++];
			flag_ = JInteger.ParseInt(ss[i++]);
		}
		
		public void ChangeState(int state){
			// new_ is raised only on an unfound-to-found change, so finding an already found
			// effect leaves it alone.
			if (state_ == STATE_UNFOUND && state == STATE_FOUND) new_ = true;
			state_ = state;
		}
		
		public override void NewGame(){
			state_ = STATE_UNFOUND;
			new_ = false;
			read_ = false;
			// state_ is already STATE_UNFOUND here, so this call keeps new_ false.
			ChangeState(0);
			if (Check(FLAG_INIT_FIND)) ChangeState(STATE_FOUND);
		}
		
		public override void Deserialize(InputStream stream){
			// Read order must match Serialize; read_ is not stored.
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
		}
		public override void Serialize(OutputStream os){
			// The state is written as a single signed byte.
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
		}
	}
}
