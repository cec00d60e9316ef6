using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;
using java.io;
using bririlin.unity.io;
using bririlin.unity.system;
using bririlin.unity.util;
using game;

namespace system
{
	/// <summary>
	/// The game's account on its server with the game's own requests (KairoService), flags
	/// kept on the device and the arena logs. Its one instance is also KairoService's, so both
	/// share the account. Requests beside those (Http, JSON bodies):
	///   arenalog/insert {friendId, vsFriendId, timestamp, log (base64 of ArenaLog.Serialize)} -> {}
	///   arenalog/list {friendId, since} -> {logs: [log]} (the logs others wrote against this player)
	/// </summary>
	public class BririlinService : KairoService
	{
		private const string PREF_FLAGS = "SERVICE_FLAGS";

		private static BririlinService instance_;

		private int flags_;

		private BririlinService()
		{
			flags_ = PlayerPrefs.GetInt(PREF_FLAGS, 0);
		}

		public static new BririlinService GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new BririlinService();
			}
			return instance_;
		}

		/// <summary>
		/// Whether the server gave this device a friend id yet.
		/// </summary>
		public bool CheckFriendId()
		{
			return GetFriendId().Length > 0;
		}

		/// <summary>
		/// A flag kept on the device (e.g. a notice already shown).
		/// </summary>
		public bool Check(int flag)
		{
			return (flags_ & flag) != 0;
		}

		/// <summary>
		/// Sets a flag; kept with the next Save.
		/// </summary>
		public void On(int flag)
		{
			flags_ |= flag;
			PlayerPrefs.SetInt(PREF_FLAGS, flags_);
		}

		/// <summary>
		/// Sends an arena log of a fight against another player, for that player to read.
		/// </summary>
		public void ConnectArenaLogInsert(ArenaLog log)
		{
			ByteArrayOutputStream stream = new ByteArrayOutputStream();
			log.Serialize(stream);
			JsonObject body = new JsonObject();
			body["friendId"] = GetFriendId();
			body["vsFriendId"] = log.vsFriendid_;
			body["timestamp"] = log.timestamp_;
			body["log"] = Base64.Encode(stream.ToByteArray());
			Send("arenalog/insert", body);
		}

		/// <summary>
		/// The arena logs other players sent against this player after since (milliseconds).
		/// </summary>
		public ArenaLog[] ConnectArenaLogList(long since)
		{
			JsonObject body = new JsonObject();
			body["friendId"] = GetFriendId();
			body["since"] = since;
			JsonArray array = Send("arenalog/list", body)["logs"] as JsonArray;
			List<ArenaLog> logs = new List<ArenaLog>();
			for (int i = 0; array != null && i < array.Count; i++)
			{
				ArenaLog log = new ArenaLog();
				log.Deserialize(new ByteArrayInputStream(Base64.Decode(array[i].GetValue<string>())));
				logs.Add(log);
			}
			return logs.ToArray();
		}
	}
}
