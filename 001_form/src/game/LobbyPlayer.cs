/*
 * Builds a lobby entry from a GameDataRecord: it keeps the record for re-serialization and parses
 * its s_info text into an emblem and team members.
 */
using System;
using System.Text;

using java.io;

using bririlin.unity.system;
using bririlin.unity.util;

using data;

namespace game
{
	public class LobbyPlayer
	{
		private GameDataRecord record_;

		public int friendId_;
		public int number_;
		public int rank_;
		public string teamName_;
		public string info_;
		public int signal_;
		public int emblem_;
		public Character[] members_;

		public LobbyPlayer()
		{
		}
		public LobbyPlayer(GameDataRecord record)
		{
			Init(record);
		}
		public void Init(GameDataRecord record)
		{
			record_=record;
			friendId_=record.GetFriendId();
			number_=record.GetNumber();
			teamName_=record.GetString("t_user.name");
			info_=record.GetString("s_info");
			// Missing values fall back to signal 0 and rank 1.
			record.TryGetInteger("signal_state",out signal_,0);
			record.TryGetInteger("rank",out rank_,1);
			if(teamName_==null) teamName_="(no name)";
			//チーム情報
			members_=new Character[0];
			if(info_!=null){
				string[] temp=info_.Split('|');
				// The emblem is the first comma field of the first '|' segment, and each later
				// segment is one member; "3,x|a|b" gives emblem 3 and two members.
				string[] data=temp[0].Split(',');
				emblem_=int.Parse(data[0]);
				members_=new Character[temp.Length-1];
				for(int i=0;i<members_.Length;++i){
					// Shifts segments down in place; blank segments leave null entries in
					// members_.
					temp[i]=temp[i+1].Trim();
					if(temp[i].Length==0) continue;
					Character member=members_[i]=new Character(-1);
					member.FromChallengeInfo(temp[i]);
				}
			}
		}
		public void Deserialize(InputStream stream)
		{
			GameDataRecord record=new GameDataRecord();
			record.Deserialize(stream);
			Init(record);
		}
		public void Serialize(OutputStream os)
		{
			// Needs Init to have run first, or record_ is null.
			record_.Serialize(os);
		}
		public static LobbyPlayer[] MakePlayer(GameDataRecord[] records)
		{
			if(records==null) return null;
			LobbyPlayer[] players=new LobbyPlayer[records.Length];
			for(int i=0;i<players.Length;++i){
				// Null records leave null slots, so the result matches the input length.
				if(records[i]!=null) players[i]=new LobbyPlayer(records[i]);
			}
			return players;
		}
		public static LobbyPlayer MakePlayer(GameDataRecord record)
		{
			if(record==null) return null;
			return new LobbyPlayer(record);
		}
	}
}
