// Stand-in for the game's server (the account, game data rows, friends, payments, arena logs,
// score rankings, gifts, event arguments and the lineup), as the game's services
// (bririlin.unity.system.BririlinBase, system.KairoService, system.BririlinService,
// system.friend.ui.FriendData) call it through bririlin.unity.io.Http: POST path with a JSON body,
// a JSON answer; a refusal is status 400 with the message as body and the game's error code in
// X-Error-Code. It listens on 127.0.0.1 only and keeps only what it is sent (nothing is made up:
// no gifts, arguments or lineup unless written into its file), in memory and, when a file is
// given, in that file, so a later run goes on from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
	public class Server : IDisposable
	{
		// the game's error codes (bririlin.unity.system.ErrorCode)
		private const int ERROR_PARAM_NG = 6;
		private const int ERROR_FRIEND_FULL = 200;
		private const int ERROR_FRIEND_ALREADY_APPLY = 202;
		private const int ERROR_FRIEND_ALREADY_FRIEND = 203;
		private const int ERROR_FRIEND_SEARCH_NOT_FOUND = 204;
		private const int ERROR_FRIEND_FAILE_APPROBE = 205;
		private const int ERROR_GIFT_NOT_FOUND = 210;

		private const int FRIEND_MAX = 30;
		private const int FIRST_FRIEND_ID = 100001;
		private const int RANKING_PAGE = 10;
		// the score periods: today, this week, this month, all time (milliseconds; 0: all)
		private static readonly long[] PERIODS = { 86400000L, 7 * 86400000L, 30 * 86400000L, 0L };

		private readonly HttpListener listener_ = new HttpListener();
		private readonly string file_;
		private readonly object lock_ = new object();
		private readonly Random random_ = new Random();
		private JsonObject state_;

		/// <summary>The address the game is pointed at (ends in "/").</summary>
		public string Url { get; private set; }

		private Server(int port, string file)
		{
			file_ = file;
			if (file != null)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			}
			state_ = file != null && File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) as JsonObject : null;
			state_ = state_ ?? new JsonObject();
			foreach (string key in new[] { "users", "tables", "relations", "payments", "counters", "arenalogs", "scores", "gifts", "arguments", "lineups" })
			{
				if (state_[key] == null)
				{
					state_[key] = key == "users" || key == "tables" || key == "counters" || key == "gifts" ? new JsonObject() : (JsonNode)new JsonArray();
				}
			}
			Url = "http://127.0.0.1:" + port + "/";
			listener_.Prefixes.Add(Url);
		}

		/// <summary>
		/// Starts the server on 127.0.0.1 at the port the game's setting gives (GAME_SERVER_PORT,
		/// 18080 when unset), keeping its data in file (null: in memory only).
		/// </summary>
		public static Server Start(string file)
		{
			string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			return Start(string.IsNullOrEmpty(port) ? 18080 : int.Parse(port), file);
		}

		public static Server Start(int port, string file)
		{
			Server server = new Server(port, file);
			server.listener_.Start();
			Thread thread = new Thread(server.Listen) { IsBackground = true, Name = "GameServer" };
			thread.Start();
			return server;
		}

		public void Dispose()
		{
			listener_.Close();
		}

		private void Listen()
		{
			while (listener_.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener_.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		/// <summary>A request the server refuses: the game's error code and message.</summary>
		private class Refusal : Exception
		{
			public readonly int code_;

			public Refusal(int code, string message) : base(message)
			{
				code_ = code;
			}
		}

		private void Serve(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			string path = context.Request.Url.AbsolutePath.Trim('/');
			int status = 200;
			string text;
			try
			{
				if (path == "getUsrObjId.php")
				{
					// no web login is made here, so no device has a user object id
					text = "";
				}
				else
				{
					string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
					JsonObject request = body.Length > 0 ? JsonNode.Parse(body) as JsonObject : new JsonObject();
					lock (lock_)
					{
						text = Answer(path, request ?? new JsonObject()).ToJsonString();
						if (file_ != null)
						{
							File.WriteAllText(file_, state_.ToJsonString());
						}
					}
				}
			}
			catch (Refusal e)
			{
				status = 400;
				response.Headers["X-Error-Code"] = e.code_.ToString();
				text = e.Message;
			}
			catch (Exception e)
			{
				status = 500;
				text = e.Message;
			}
			byte[] data = Encoding.UTF8.GetBytes(text);
			try
			{
				response.StatusCode = status;
				response.ContentLength64 = data.Length;
				response.OutputStream.Write(data, 0, data.Length);
				response.Close();
			}
			catch (ObjectDisposedException)
			{
				// the server was closed as it answered (Dispose): the request ends unanswered
			}
		}

		private JsonObject Answer(string path, JsonObject q)
		{
			switch (path)
			{
				case "account/connect": return Connect(q);
				case "gamedata": return GameData(q);
				case "gamedata/search": return Search(q);
				case "gamedata/ranking": return Ranking(q);
				case "payment/add": return AddPayment(q);
				case "payment/money": return new JsonObject { ["money"] = Money(Str(q, "friendId")) };
				case "counter": return Count(q);
				case "friend/regist": return Regist(q);
				case "friend/list": return FriendList(q);
				case "friend/apply": return Apply(q);
				case "friend/approve": return Approve(q);
				case "friend/refuse": return Refuse(q);
				case "friend/search": return new JsonObject { ["friend"] = FriendOf(Str(q, "friendId"), FindUser(Str(q, "target"))) };
				case "friend/num": return new JsonObject { ["num"] = FriendNum(Str(q, "friendId"), q["apply"] != null && q["apply"].GetValue<bool>()) };
				case "arenalog/insert": return InsertLog(q);
				case "arenalog/list": return LogList(q);
				case "arenalog/data": return LogData(q);
				case "arenalog/clear": return ClearLogs(q);
				case "gift": return Gift(q);
				case "score/regist": return RegistScore(q);
				case "score/ranking": return ScoreRanking(q);
				case "arguments": return new JsonObject { ["arguments"] = state_["arguments"].DeepClone() };
				case "lineup": return new JsonObject { ["lineups"] = state_["lineups"].DeepClone() };
			}
			throw new Refusal(ERROR_PARAM_NG, "unknown request: " + path);
		}

		private static string Str(JsonObject q, string key)
		{
			JsonNode node = q[key];
			return node == null ? null : node.ToString();
		}

		private static long Num(string s)
		{
			long n;
			return long.TryParse(s, out n) ? n : 0L;
		}

		private JsonObject Users
		{
			get { return (JsonObject)state_["users"]; }
		}

		private JsonArray Relations
		{
			get { return (JsonArray)state_["relations"]; }
		}

		// ---- account ----

		private JsonObject Connect(JsonObject q)
		{
			string key = Str(q, "key");
			string friendId = Str(q, "friendId");
			if (string.IsNullOrEmpty(friendId))
			{
				friendId = Users.Where(u => Str((JsonObject)u.Value, "key") == key).Select(u => u.Key).FirstOrDefault();
			}
			if (string.IsNullOrEmpty(friendId))
			{
				int next = FIRST_FRIEND_ID;
				foreach (string id in Users.Select(u => u.Key))
				{
					next = Math.Max(next, (int)Num(id) + 1);
				}
				friendId = next.ToString();
			}
			JsonObject user = Users[friendId] as JsonObject;
			if (user == null)
			{
				Users[friendId] = user = new JsonObject();
			}
			user["key"] = key;
			user["pid"] = Str(q, "pid");
			return new JsonObject { ["friendId"] = friendId };
		}

		private JsonObject FindUser(string friendId)
		{
			JsonObject user = friendId == null ? null : Users[friendId] as JsonObject;
			if (user == null || user["name"] == null)
			{
				throw new Refusal(ERROR_FRIEND_SEARCH_NOT_FOUND, "該当するユーザーが見つかりません");
			}
			return user;
		}

		private string UserName(string friendId)
		{
			JsonObject user = Users[friendId] as JsonObject;
			return user == null ? null : Str(user, "name");
		}

		// ---- game data rows ----

		private JsonObject Table(string name)
		{
			JsonObject tables = (JsonObject)state_["tables"];
			JsonObject table = tables[name] as JsonObject;
			if (table == null)
			{
				tables[name] = table = new JsonObject();
			}
			return table;
		}

		// a column of a row: its friend id, number, owner's name, owner's game (pid), whether the
		// owner has registered with the friends (reg_friend), or the value kept
		private string Column(string rowKey, JsonObject row, string column)
		{
			string[] id = rowKey.Split(':');
			switch (column)
			{
				case "friendid": return id[0];
				case "number": return id[1];
				case "t_user.name": return UserName(id[0]);
				case "pid": return Users[id[0]] is JsonObject user ? Str(user, "pid") : null;
				case "reg_friend": return UserName(id[0]) == null ? "0" : "1";
			}
			return Str(row, column);
		}

		private static readonly Regex RELATIVE = new Regex("^([A-Za-z_][A-Za-z_0-9]*)([+-])([0-9]+)$");

		private JsonObject GameData(JsonObject q)
		{
			JsonObject table = Table(Str(q, "table") ?? "t_gamedata");
			JsonArray answers = new JsonArray();
			foreach (JsonNode node in (JsonArray)q["records"] ?? new JsonArray())
			{
				JsonObject record = (JsonObject)node;
				string rowKey = Str(record, "friendId") + ":" + Str(record, "number");
				JsonObject row = table[rowKey] as JsonObject;
				if (row == null && record["create"] != null && record["create"].GetValue<bool>())
				{
					table[rowKey] = row = new JsonObject();
				}
				JsonObject values = new JsonObject();
				if (row != null)
				{
					foreach (KeyValuePair<string, JsonNode> set in (JsonObject)record["set"] ?? new JsonObject())
					{
						string value = set.Value == null ? "" : set.Value.ToString();
						Match m = RELATIVE.Match(value);
						if (m.Success && m.Groups[1].Value == set.Key)
						{
							long n = Num(Str(row, set.Key)) + (m.Groups[2].Value == "+" ? 1 : -1) * Num(m.Groups[3].Value);
							value = n.ToString();
						}
						row[set.Key] = value;
					}
					foreach (JsonNode get in (JsonArray)record["get"] ?? new JsonArray())
					{
						string column = get.ToString();
						string value = Column(rowKey, row, column);
						if (value != null)
						{
							values[column] = value;
						}
					}
				}
				answers.Add(new JsonObject { ["exist"] = row != null, ["values"] = values });
			}
			return new JsonObject { ["records"] = answers };
		}

		private static readonly Regex TERM = new Regex("^\\s*([A-Za-z_][A-Za-z_0-9.]*)\\s*(!=|<=|>=|=|<|>)\\s*(.*?)\\s*$");

		// the rows of table matching where ("a=1, b!=2, c<=3"; a missing column counts as 0)
		private List<KeyValuePair<string, JsonObject>> Rows(string tableName, string where)
		{
			List<KeyValuePair<string, JsonObject>> rows = new List<KeyValuePair<string, JsonObject>>();
			foreach (KeyValuePair<string, JsonNode> r in Table(tableName))
			{
				bool match = true;
				foreach (string term in (where ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					Match m = TERM.Match(term);
					if (!m.Success)
					{
						continue;
					}
					string value = Column(r.Key, (JsonObject)r.Value, m.Groups[1].Value) ?? "0";
					string op = m.Groups[2].Value, wanted = m.Groups[3].Value;
					long a = Num(value), b = Num(wanted);
					switch (op)
					{
						case "=": match &= value == wanted; break;
						case "!=": match &= value != wanted; break;
						case "<=": match &= a <= b; break;
						case ">=": match &= a >= b; break;
						case "<": match &= a < b; break;
						case ">": match &= a > b; break;
					}
				}
				if (match)
				{
					rows.Add(new KeyValuePair<string, JsonObject>(r.Key, (JsonObject)r.Value));
				}
			}
			return rows;
		}

		private JsonObject Record(KeyValuePair<string, JsonObject> row, string columns)
		{
			JsonObject values = new JsonObject();
			foreach (string c in (columns ?? "").Split(','))
			{
				string column = c.Trim();
				string value = column.Length == 0 ? null : Column(row.Key, row.Value, column);
				if (value != null)
				{
					values[column] = value;
				}
			}
			string[] id = row.Key.Split(':');
			return new JsonObject { ["friendId"] = (int)Num(id[0]), ["number"] = (int)Num(id[1]), ["exist"] = true, ["values"] = values };
		}

		private JsonObject Search(JsonObject q)
		{
			string key = Str(q, "key");
			long center = Num(Str(q, "center")), min = Num(Str(q, "min")), max = Num(Str(q, "max"));
			List<KeyValuePair<string, JsonObject>> all = Rows(Str(q, "table"), Str(q, "where"));
			List<KeyValuePair<string, JsonObject>> rows = all
				.Where(r => { long v = Num(Column(r.Key, r.Value, key)); return v >= min && v <= max; }).ToList();
			string order = Str(q, "order");
			if (!string.IsNullOrEmpty(order))
			{
				string[] o = order.Trim().Split(' ');
				rows = rows.OrderBy(r => Num(Column(r.Key, r.Value, o[0]))).ToList();
				if (o.Length > 1 && o[1].ToUpperInvariant() == "DESC")
				{
					rows.Reverse();
				}
			}
			else
			{
				rows = rows.OrderBy(r => Math.Abs(Num(Column(r.Key, r.Value, key)) - center)).ToList();
			}
			int limit = (Str(q, "limit") ?? "").Split(',').Sum(n => (int)Num(n));
			if (Str(q, "mode") == "2")
			{
				// mode 2 (the arena's opponents): too few in min..max are made up with the rows
				// nearest to center outside it
				rows.AddRange(all.Except(rows).OrderBy(r => Math.Abs(Num(Column(r.Key, r.Value, key)) - center)).Take(Math.Max(0, limit - rows.Count)));
			}
			JsonArray records = new JsonArray();
			foreach (KeyValuePair<string, JsonObject> row in rows.Take(limit))
			{
				records.Add(Record(row, Str(q, "columns")));
			}
			return new JsonObject { ["records"] = records };
		}

		private JsonObject Ranking(JsonObject q)
		{
			string order = Str(q, "order");
			bool desc = q["desc"] != null && q["desc"].GetValue<bool>();
			List<KeyValuePair<string, JsonObject>> rows = Rows(Str(q, "table"), Str(q, "where")).OrderBy(r => Num(Column(r.Key, r.Value, order))).ToList();
			if (desc)
			{
				rows.Reverse();
			}
			int limit = (int)Num(Str(q, "limit"));
			string me = Str(q, "friendId");
			int mine = rows.FindIndex(r => r.Key.Split(':')[0] == me);
			int from = Math.Max(0, mine - limit / 2);
			JsonArray top = new JsonArray(), around = new JsonArray();
			for (int i = 0; i < rows.Count; i++)
			{
				if (i < limit)
				{
					top.Add(Ranked(rows[i], Str(q, "columns"), i + 1));
				}
				if (mine != -1 && i >= from && i < from + limit)
				{
					around.Add(Ranked(rows[i], Str(q, "columns"), i + 1));
				}
			}
			return new JsonObject { ["pages"] = new JsonArray(top, around) };
		}

		private JsonObject Ranked(KeyValuePair<string, JsonObject> row, string columns, int place)
		{
			JsonObject record = Record(row, columns);
			record["values"]["_rank"] = place.ToString();
			return record;
		}

		// ---- payments and counters ----

		private JsonObject AddPayment(JsonObject q)
		{
			JsonArray payments = (JsonArray)state_["payments"];
			string orderId = Str(q, "orderId");
			if (payments.Any(p => Str((JsonObject)p, "orderId") == orderId))
			{
				throw new Refusal(ERROR_PARAM_NG, "この購入は登録済みです");
			}
			payments.Add(q.DeepClone());
			return new JsonObject();
		}

		private long Money(string friendId)
		{
			return ((JsonArray)state_["payments"]).Select(p => (JsonObject)p)
				.Where(p => Str(p, "friendId") == friendId)
				.Sum(p => Num(Str(p, "value")) * Num(Str(p, "count")));
		}

		private JsonObject Count(JsonObject q)
		{
			JsonObject counters = (JsonObject)state_["counters"];
			string name = Str(q, "kind") + ":" + Str(q, "name");
			counters[name] = Num(Str(counters, name)) + 1;
			return new JsonObject();
		}

		// ---- friends ----

		// the relation of two players: {from, to, state: "apply" (from applied to to) or
		// "friend", new: [who has not seen the friendship yet]}
		private JsonObject Relation(string a, string b)
		{
			return Relations.Select(r => (JsonObject)r).FirstOrDefault(r =>
				(Str(r, "from") == a && Str(r, "to") == b) || (Str(r, "from") == b && Str(r, "to") == a));
		}

		// the state the game gives a player seen by me: 1 I applied, 2 they applied, 3 friends
		private int StateOf(string me, string other)
		{
			JsonObject r = Relation(me, other);
			if (r == null)
			{
				return 0;
			}
			if (Str(r, "state") == "friend")
			{
				return 3;
			}
			return Str(r, "from") == me ? 1 : 2;
		}

		private JsonObject FriendOf(string me, JsonObject user)
		{
			string id = Users.First(u => u.Value == user).Key;
			return new JsonObject { ["friendId"] = id, ["name"] = Str(user, "name"), ["state"] = StateOf(me, id) };
		}

		private JsonObject Regist(JsonObject q)
		{
			JsonObject user = Users[Str(q, "friendId")] as JsonObject;
			if (user == null)
			{
				throw new Refusal(ERROR_PARAM_NG, "未登録のアカウントです");
			}
			if (q["name"] != null)
			{
				user["name"] = Str(q, "name");
			}
			user["minute"] = Num(Str(q, "minute"));
			return new JsonObject();
		}

		private JsonObject FriendList(JsonObject q)
		{
			string me = Str(q, "friendId");
			JsonArray friends = new JsonArray(), applies = new JsonArray();
			foreach (JsonObject r in Relations.Select(n => (JsonObject)n))
			{
				string from = Str(r, "from"), to = Str(r, "to");
				if (from != me && to != me)
				{
					continue;
				}
				string other = from == me ? to : from;
				JsonObject friend = new JsonObject { ["friendId"] = other, ["name"] = UserName(other), ["state"] = StateOf(me, other) };
				if (Str(r, "state") == "friend")
				{
					JsonArray unseen = (JsonArray)r["new"];
					JsonNode mine = unseen.FirstOrDefault(n => n.ToString() == me);
					friend["new"] = mine != null;
					unseen.Remove(mine);
					friends.Add(friend);
				}
				else if (from == me)
				{
					friends.Add(friend);
				}
				else
				{
					applies.Add(friend);
				}
			}
			// someone to invite: a registered player with no relation to me
			List<string> others = Users.Where(u => u.Key != me && u.Value["name"] != null && Relation(me, u.Key) == null).Select(u => u.Key).ToList();
			JsonObject random = null;
			if (others.Count > 0)
			{
				string id = others[random_.Next(others.Count)];
				random = new JsonObject { ["friendId"] = id, ["name"] = UserName(id), ["state"] = 0 };
			}
			return new JsonObject { ["friends"] = friends, ["applies"] = applies, ["random"] = random };
		}

		private int FriendNum(string friendId, bool apply)
		{
			return Relations.Select(n => (JsonObject)n).Count(r =>
				(Str(r, "state") == "friend" && (Str(r, "from") == friendId || Str(r, "to") == friendId))
				|| (apply && Str(r, "state") == "apply" && Str(r, "to") == friendId));
		}

		private JsonObject Apply(JsonObject q)
		{
			string me = Str(q, "friendId"), target = Str(q, "target");
			FindUser(target);
			if (me == target)
			{
				throw new Refusal(ERROR_FRIEND_SEARCH_NOT_FOUND, "自分には申請できません");
			}
			int state = StateOf(me, target);
			if (state == 3)
			{
				throw new Refusal(ERROR_FRIEND_ALREADY_FRIEND, "既にフレンドです");
			}
			if (state == 1)
			{
				throw new Refusal(ERROR_FRIEND_ALREADY_APPLY, "既に申請中です");
			}
			if (state == 2)
			{
				// they applied to me already: the application is answered
				return Approve(new JsonObject { ["friendId"] = me, ["target"] = target });
			}
			if (FriendNum(me, false) >= FRIEND_MAX || FriendNum(target, false) >= FRIEND_MAX)
			{
				throw new Refusal(ERROR_FRIEND_FULL, "ﾌﾚﾝﾄﾞは<friend_max>人まで登録できます");
			}
			Relations.Add(new JsonObject { ["from"] = me, ["to"] = target, ["state"] = "apply", ["new"] = new JsonArray() });
			return new JsonObject();
		}

		private JsonObject Approve(JsonObject q)
		{
			string me = Str(q, "friendId"), target = Str(q, "target");
			JsonObject r = Relation(me, target);
			if (r == null || Str(r, "state") != "apply" || Str(r, "to") != me)
			{
				throw new Refusal(ERROR_FRIEND_FAILE_APPROBE, "申請が見つかりません");
			}
			if (FriendNum(me, false) >= FRIEND_MAX || FriendNum(target, false) >= FRIEND_MAX)
			{
				throw new Refusal(ERROR_FRIEND_FULL, "ﾌﾚﾝﾄﾞは<friend_max>人まで登録できます");
			}
			r["state"] = "friend";
			r["new"] = new JsonArray(me, target);
			return new JsonObject();
		}

		private JsonObject Refuse(JsonObject q)
		{
			JsonObject r = Relation(Str(q, "friendId"), Str(q, "target"));
			if (r != null)
			{
				Relations.Remove(r);
			}
			return new JsonObject();
		}

		// ---- arena logs ----

		private JsonArray Logs
		{
			get { return (JsonArray)state_["arenalogs"]; }
		}

		private JsonObject InsertLog(JsonObject q)
		{
			Logs.Add(new JsonObject { ["from"] = Str(q, "friendId"), ["to"] = Str(q, "vsFriendId"), ["timestamp"] = Num(Str(q, "timestamp")), ["log"] = Str(q, "log") });
			return new JsonObject();
		}

		private JsonObject LogList(JsonObject q)
		{
			string me = Str(q, "friendId");
			long since = Num(Str(q, "since"));
			JsonArray logs = new JsonArray();
			foreach (JsonObject log in Logs.Select(n => (JsonObject)n).Where(l => Str(l, "to") == me && Num(Str(l, "timestamp")) > since))
			{
				logs.Add(Str(log, "log"));
			}
			return new JsonObject { ["logs"] = logs };
		}

		private JsonObject LogData(JsonObject q)
		{
			string me = Str(q, "friendId"), other = Str(q, "vsFriendId");
			long time = Num(Str(q, "timestamp"));
			JsonObject log = Logs.Select(n => (JsonObject)n).FirstOrDefault(l => Num(Str(l, "timestamp")) == time
				&& ((Str(l, "from") == me && Str(l, "to") == other) || (Str(l, "from") == other && Str(l, "to") == me)));
			return log == null ? new JsonObject() : new JsonObject { ["log"] = Str(log, "log") };
		}

		private JsonObject ClearLogs(JsonObject q)
		{
			string me = Str(q, "friendId");
			foreach (JsonNode log in Logs.Where(l => Str((JsonObject)l, "from") == me || Str((JsonObject)l, "to") == me).ToList())
			{
				Logs.Remove(log);
			}
			return new JsonObject();
		}

		// ---- gifts ----

		// gifts: {code: {gifts: [text], used: [friend id]}}, written into the server's file
		private JsonObject Gift(JsonObject q)
		{
			JsonObject gift = state_["gifts"][Str(q, "code") ?? ""] as JsonObject;
			string me = Str(q, "friendId");
			if (gift == null)
			{
				throw new Refusal(ERROR_GIFT_NOT_FOUND, "ｼｮｯﾌﾟｺｰﾄﾞが見つかりません");
			}
			JsonArray used = gift["used"] as JsonArray;
			if (used == null)
			{
				gift["used"] = used = new JsonArray();
			}
			if (used.Any(n => n.ToString() == me))
			{
				throw new Refusal(ERROR_GIFT_NOT_FOUND, "このｼｮｯﾌﾟｺｰﾄﾞは使用済みです");
			}
			used.Add(me);
			return new JsonObject { ["gifts"] = gift["gifts"] == null ? new JsonArray() : gift["gifts"].DeepClone() };
		}

		// ---- score rankings ----

		// the best score of each player in mode within the period, highest first
		private List<KeyValuePair<string, long>> Scores(string mode, long period)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			return ((JsonArray)state_["scores"]).Select(n => (JsonObject)n)
				.Where(s => Str(s, "mode") == mode && (period == 0 || now - Num(Str(s, "time")) < period))
				.GroupBy(s => Str(s, "friendId"))
				.Select(g => new KeyValuePair<string, long>(g.Key, g.Max(s => Num(Str(s, "score")))))
				.OrderByDescending(s => s.Value).ToList();
		}

		private JsonObject RegistScore(JsonObject q)
		{
			string me = Str(q, "friendId"), mode = Str(q, "mode");
			((JsonArray)state_["scores"]).Add(new JsonObject { ["friendId"] = me, ["mode"] = mode, ["score"] = Num(Str(q, "score")), ["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
			// "place|players" for each period
			List<string> places = new List<string>();
			foreach (long period in PERIODS)
			{
				List<KeyValuePair<string, long>> scores = Scores(mode, period);
				places.Add((scores.FindIndex(s => s.Key == me) + 1) + "|" + scores.Count);
			}
			return new JsonObject { ["text"] = string.Join(",", places) };
		}

		private JsonObject ScoreRanking(JsonObject q)
		{
			string me = Str(q, "friendId");
			int periodIndex = (int)Num(Str(q, "period"));
			List<KeyValuePair<string, long>> scores = Scores(Str(q, "mode"), PERIODS[Math.Max(0, Math.Min(PERIODS.Length - 1, periodIndex))]);
			int page = (int)Num(Str(q, "page"));
			if (page < 0)
			{
				// the page holding the player
				page = Math.Max(0, scores.FindIndex(s => s.Key == me)) / RANKING_PAGE;
			}
			List<string> entries = new List<string>();
			for (int i = page * RANKING_PAGE; i < scores.Count && i < (page + 1) * RANKING_PAGE; i++)
			{
				string name = UserName(scores[i].Key) ?? scores[i].Key;
				entries.Add((i + 1) + "|" + scores[i].Value + "|" + Convert.ToBase64String(Encoding.UTF8.GetBytes(name)));
			}
			int next = (page + 1) * RANKING_PAGE < scores.Count ? page + 1 : -1;
			return new JsonObject { ["text"] = page + "," + next + "\n" + string.Join(",", entries) };
		}
	}
}
