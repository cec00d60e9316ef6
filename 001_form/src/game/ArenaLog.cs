/*
 * Records one arena battle, either as an attack or a defence. It saves and loads the log field by
 * field through StreamUtil, and packs the opponent team into a text string and unpacks it again.
 * MakeInfo builds "name,rank,score|member|member…" with the leader placed first. UnpackInfo and
 * MakeMembers split that string back into team fields and Character objects. teamName_, teamRank_,
 * members_, score_ and read_ are not saved, so after Deserialize they stay empty until UnpackInfo
 * runs. GetRevengeRemainTime counts down a REVENGE_HOUR window from timestamp_ unless decision_ is
 * set.
 */
using System;
using System.Collections.Generic;
using java.io;
using form;
using kairo;

using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graph;

using data;
using main;

namespace game
{
	public class ArenaLog:ISerializable
	{
		public int vsFriendid_;
		public string vsInfo_;
		public string myInfo_;
		public byte[] data_;
		public int result_;
		public int myScore_;
		public int vsScore_;
		public int revengeScore_;
		public bool isRevenge_;
		public long timestamp_;
		public bool decision_;
		public bool sendScore_;
		public bool sendLog_;
		public int key_;
		public LogType type_;
		public bool new_;
		public bool read_;
		
		public string teamName_;
		public int teamRank_;
		public Character[] members_;
		public int score_;
				
		public const int REVENGE_HOUR=24;
		
		public enum LogType{
			Offence,
			Defence,
		}
	
		public ArenaLog(){}

		public ArenaLog(LogType type)
		{
			type_=type;

			// Offence logs start decided, so GetRevengeRemainTime gives 0 for them, while defence
			// logs keep a revenge window until decision_ is set.
			if(type_==LogType.Offence) decision_=true;
		}
		
		/// <summary>
		/// The write order here must match Deserialize exactly, so a new field has to go at the
		/// same position in both methods.
		/// </summary>
		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream,vsFriendid_);
			StreamUtil.WriteString(stream,vsInfo_);
			StreamUtil.WriteString(stream,myInfo_);
			StreamUtil.WriteArray(stream,data_,4);
			StreamUtil.WriteInt(stream,result_);
			StreamUtil.WriteInt(stream,myScore_);
			StreamUtil.WriteInt(stream,vsScore_);
			StreamUtil.WriteInt(stream,revengeScore_);
			StreamUtil.WriteBoolean(stream,isRevenge_);
			StreamUtil.WriteLong(stream,timestamp_);
			StreamUtil.WriteBoolean(stream,decision_);
			StreamUtil.WriteBoolean(stream,sendScore_);
			StreamUtil.WriteBoolean(stream,sendLog_);
			StreamUtil.WriteInt(stream,key_);
			// The enum is stored as its int value, so reordering the LogType members changes how
			// saved logs read back.
			StreamUtil.WriteInt(stream,(int)type_);
			StreamUtil.WriteBoolean(stream,new_);
		}

		public void Deserialize(InputStream stream)
		{
			vsFriendid_=StreamUtil.ReadInt(stream);
			vsInfo_=StreamUtil.ReadString(stream);
			myInfo_=StreamUtil.ReadString(stream);
			data_=StreamUtil.ReadArray<byte[]>(stream,4);
			result_=StreamUtil.ReadInt(stream);
			myScore_=StreamUtil.ReadInt(stream);
			vsScore_=StreamUtil.ReadInt(stream);
			revengeScore_=StreamUtil.ReadInt(stream);
			isRevenge_=StreamUtil.ReadBoolean(stream);
			timestamp_=StreamUtil.ReadLong(stream);
			decision_=StreamUtil.ReadBoolean(stream);
			sendScore_=StreamUtil.ReadBoolean(stream);
			sendLog_=StreamUtil.ReadBoolean(stream);
			key_=StreamUtil.ReadInt(stream);
			type_=(LogType)StreamUtil.ReadInt(stream);
			new_=StreamUtil.ReadBoolean(stream);
		}

		/// <summary>
		/// Members that are null or have a null plane_ are skipped, and the one that is the same
		/// object as AppData.GetLeader() is moved to the front. Example: members [A, leader, null]
		/// give "T,3,120|&lt;leader info&gt;|&lt;A info&gt;".
		/// </summary>
		public static string MakeInfo(string teamName, int rank, int score, Character[] members)
		{
			AppData apdat=AppData.GetInstance();

			string ret=teamName+","+rank+","+score;
		
			List<Character> mem=new List<Character>();

			for(int i=0;i<members.Length;i++){
				if(members[i]==null||members[i].plane_==null) continue;
				
				if(members[i]==apdat.GetLeader()) mem.Insert(0, members[i]);
				else mem.Add(members[i]);
			}

			for(int i=0;i<mem.Count;i++){
				Character c=mem[i];
				
				ret+="|"+c.ToChallengeInfo();
			}
			
			return ret;
		}
		
		/// <summary>
		/// Entry 0 of the split is the team header, so the result has one fewer element than the
		/// parts. An info string with no "|" gives an empty array.
		/// </summary>
		public static Character[] MakeMembers(string info, string teamName, int friendId)
		{
			AppData apdat=AppData.GetInstance();

			string[] ss=info.Split(new char[]{'|'});
			Character[] ret=new Character[ss.Length-1];

			for(int i=0;i<ret.Length;i++){
				ret[i]=new Character(-1);
				ret[i].FromChallengeInfo(ss[i+1]);
				ret[i].belongTeam_=teamName;
				ret[i].belongTeamId_=friendId;
			}

			// MakeInfo puts the leader first, so the first rebuilt member gets type_ 3.
			if(ret.Length>0) ret[0].type_=3;
			
			return ret;
		}
		
		/// <summary>
		/// Reads the "name,rank[,score]" header of vsInfo_; the rank is required, and a score is
		/// read only when a third field exists.
		/// </summary>
		public void UnpackInfo()
		{
			string[] ss=vsInfo_.Split(new char[]{'|'});
			string[] team=ss[0].Split(',');
			
			teamName_=team[0];
			teamRank_=int.Parse(team[1]);
			
			if(2<team.Length){
				// The score is clamped to 0..SCORE_MAX, so a stored 7000 becomes 5000 and -10
				// becomes 0.
				score_=AppData.Clamp(int.Parse(team[2]),0,ArenaTeam.SCORE_MAX);
			}

			members_=MakeMembers(vsInfo_, teamName_, vsFriendid_);
		}

		public long GetRevengeRemainTime()
		{
			if(decision_) return 0;
			
			// 86400000 ms is REVENGE_HOUR hours. Example: timestamp 10 hours ago leaves 14 hours
			// (50400000 ms); past 24 hours it clamps to 0.
			return AppData.ClampMin(86400000-(ClockTime.GetTime()-timestamp_),0);
		}
	}
}
