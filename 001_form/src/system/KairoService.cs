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
	/// The game's own server service (KairoBase): game data searches and rankings, the arena,
	/// gifts, score rankings and the arguments the server sets for events. Requests beside
	/// BririlinBase's (Http, JSON bodies):
	///   gamedata/search {table, columns, where, order, key, center, min, max, limit, mode}
	///       -> {records: [{friendId, number, exist, values}]}
	///   gamedata/ranking {table, friendId, columns, where, order, limit, desc}
	///       -> {pages: [[record], [record]]} (the top rows, and the rows around friendId; each
	///          row's values hold its place as "_rank")
	///   arenalog/data {friendId, vsFriendId, timestamp} -> {log} (base64 of ArenaLog.Serialize)
	///   arenalog/clear {friendId} -> {}
	///   gift {friendId, code} -> {gifts: [text]}
	///   score/regist {friendId, mode, score, period, best} -> {text}
	///   score/ranking {friendId, mode, period, page} -> {text}
	///   arguments {} -> {arguments: [text]}
	/// </summary>
	public class KairoService : KairoBase
	{
		// the server's arguments; null until read
		private string[] arguments_;

		protected KairoService()
		{
		}

		/// <summary>
		/// The one service (a BririlinService, which shares this account).
		/// </summary>
		public static new KairoService GetInstance()
		{
			return BririlinService.GetInstance();
		}

		/// <summary>
		/// Sends a request to the server and gives its JSON answer; throws when the server cannot
		/// be reached or refuses it (Http keeps the error).
		/// </summary>
		internal static JsonObject Send(string path, JsonObject body)
		{
			byte[] answer = Http.Post(path, Encoding.UTF8.GetBytes(body.ToJsonString()));
			if (answer == null)
			{
				throw new System.IO.IOException("connection failed: " + path + " " + Http.GetErrorText());
			}
			if (answer.Length == 0)
			{
				return new JsonObject();
			}
			return JsonNode.Parse(Encoding.UTF8.GetString(answer)) as JsonObject ?? new JsonObject();
		}

		/// <summary>
		/// The rows of the answer's "records", with their friend ids and numbers.
		/// </summary>
		internal static GameDataRecord[] ReadRecords(JsonArray array)
		{
			List<GameDataRecord> records = new List<GameDataRecord>();
			for (int i = 0; array != null && i < array.Count; i++)
			{
				JsonObject obj = array[i] as JsonObject;
				if (obj == null)
				{
					continue;
				}
				GameDataRecord record = new GameDataRecord(obj["friendId"].GetValue<int>(), obj["number"].GetValue<int>(), false);
				record.FromJson(obj);
				records.Add(record);
			}
			return records.ToArray();
		}

		/// <summary>
		/// Rows of table whose columns match where ("a=1, b!=2"), whose key column is within
		/// min..max, nearest to center first (or in order, "column DESC"), at most limit
		/// ("n" or "n,m": n before center and m after; mode 2 makes up too few with the rows nearest
		/// to center outside min..max); with the columns asked for.
		/// </summary>
		public GameDataRecord[] ConnectGameDataSearch(string table, string columns, string where, string order, string key, long center, long min, long max, string limit, int mode)
		{
			JsonObject body = new JsonObject();
			body["table"] = table;
			body["columns"] = columns;
			body["where"] = where;
			body["order"] = order;
			body["key"] = key;
			body["center"] = center;
			body["min"] = min;
			body["max"] = max;
			body["limit"] = limit;
			body["mode"] = mode;
			return ReadRecords(Send("gamedata/search", body)["records"] as JsonArray);
		}


		/// <summary>
		/// Whether the server's arguments were read.
		/// </summary>
		public bool IsInit()
		{
			return arguments_ != null;
		}

		/// <summary>
		/// Takes the arguments kept with the game (bin 26: count, then each text); none kept
		/// leaves them to be read from the server.
		/// </summary>
		public void LoadGame(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return;
			}
			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			int count = StreamUtil.ReadInt(stream);
			if (count == 0)
			{
				return;
			}
			string[] arguments = new string[count];
			for (int i = 0; i < arguments.Length; i++)
			{
				arguments[i] = StreamUtil.ReadString(stream);
			}
			arguments_ = arguments;
		}

		/// <summary>
		/// The arguments to keep with the game (what LoadGame reads); none when not read yet.
		/// </summary>
		public byte[] SaveGame()
		{
			ByteArrayOutputStream stream = new ByteArrayOutputStream();
			string[] arguments = arguments_ ?? new string[0];
			StreamUtil.WriteInt(stream, arguments.Length);
			foreach (string argument in arguments)
			{
				StreamUtil.WriteString(stream, argument);
			}
			return stream.ToByteArray();
		}

		// reads the arguments from the server once; none when it cannot be reached
		private string[] GetArguments()
		{
			if (arguments_ == null)
			{
				try
				{
					JsonArray array = Send("arguments", new JsonObject())["arguments"] as JsonArray;
					List<string> list = new List<string>();
					for (int i = 0; array != null && i < array.Count; i++)
					{
						list.Add(array[i].GetValue<string>());
					}
					arguments_ = list.ToArray();
				}
				catch (System.IO.IOException)
				{
					return new string[0];
				}
			}
			return arguments_;
		}

		/// <summary>
		/// The server's argument n; "" when it has none.
		/// </summary>
		public string GetArgument(int n)
		{
			string[] arguments = GetArguments();
			return n >= 0 && n < arguments.Length ? arguments[n] : "";
		}

		/// <summary>
		/// The server's argument n as a number; 0 when it has none.
		/// </summary>
		public long GetArgumentInt(int n)
		{
			long value;
			return long.TryParse(GetArgument(n), out value) ? value : 0L;
		}

		/// <summary>
		/// Counts an access up times.
		/// </summary>
		public void AccessCounter(int kind, string name, int up)
		{
			for (int i = 0; i < up; i++)
			{
				AccessCounter(kind, name);
			}
		}

		public GameDataRecord[] ConnectGameDataSearch(string columns, string where, string order, string key, long center, long min, long max, string limit, int mode)
		{
			return ConnectGameDataSearch(DEFAULT_TABLE, columns, where, order, key, center, min, max, limit, mode);
		}

		/// <summary>
		/// The best rows of table by order (highest first when desc), and the rows around the
		/// player's; with the columns asked for and each row's place.
		/// </summary>
		public GameDataRecord[][] ConnectGameDataRanking(string table, string friendId, string columns, string where, string order, string limit, bool desc, string around)
		{
			JsonObject body = new JsonObject();
			body["table"] = table;
			body["friendId"] = friendId;
			body["columns"] = columns;
			body["where"] = where;
			body["order"] = order;
			body["limit"] = limit;
			body["desc"] = desc;
			body["around"] = around;
			JsonArray pages = Send("gamedata/ranking", body)["pages"] as JsonArray;
			List<GameDataRecord[]> result = new List<GameDataRecord[]>();
			for (int i = 0; pages != null && i < pages.Count; i++)
			{
				result.Add(ReadRecords(pages[i] as JsonArray));
			}
			return result.ToArray();
		}

		/// <summary>
		/// The log the player fought against (its data), or null when the server has none.
		/// </summary>
		public byte[] ConnectArenaLogData(ArenaLog log)
		{
			JsonObject body = new JsonObject();
			body["friendId"] = GetFriendId();
			body["vsFriendId"] = log.vsFriendid_;
			body["timestamp"] = log.timestamp_;
			JsonNode data = Send("arenalog/data", body)["log"];
			return data == null ? null : Base64.Decode(data.GetValue<string>());
		}

		/// <summary>
		/// Removes the arena logs the server keeps for the player.
		/// </summary>
		public void ConnectArenaLogClear()
		{
			JsonObject body = new JsonObject();
			body["friendId"] = GetFriendId();
			Send("arenalog/clear", body);
		}

		/// <summary>
		/// What a gift code gives (ApplyTask texts); the server refuses an unknown code.
		/// </summary>
		public string[] ConnectGift(string code)
		{
			JsonObject body = new JsonObject();
			body["friendId"] = GetFriendId();
			body["code"] = code;
			JsonArray array = Send("gift", body)["gifts"] as JsonArray;
			List<string> gifts = new List<string>();
			for (int i = 0; array != null && i < array.Count; i++)
			{
				gifts.Add(array[i].GetValue<string>());
			}
			return gifts.ToArray();
		}

		/// <summary>
		/// Registers a score; the answer's text is the player's places ("place|players" for each
		/// period, comma separated).
		/// </summary>
		public byte[] ConnectRegistScore(string mode, string score, string period, string best)
		{
			JsonObject body = new JsonObject();
			body["friendId"] = GetFriendId();
			body["mode"] = mode;
			body["score"] = score;
			body["period"] = period;
			body["best"] = best;
			return Encoding.UTF8.GetBytes(Send("score/regist", body)["text"].GetValue<string>());
		}

		/// <summary>
		/// A page of a score ranking ("page,next page" then "place|score|base64 name" entries).
		/// </summary>
		public byte[] ConnectRanking(string mode, string period, string page)
		{
			JsonObject body = new JsonObject();
			body["friendId"] = GetFriendId();
			body["mode"] = mode;
			body["period"] = period;
			body["page"] = page;
			return Encoding.UTF8.GetBytes(Send("score/ranking", body)["text"].GetValue<string>());
		}
	}
}
