using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;
using bririlin.unity.io;

namespace bririlin.unity.system {
	/// <summary>
	/// The player's account on the game's server: the friend id, game data rows, payments and
	/// access counts. The service classes extend it; the instance made last is the one
	/// GetInstance gives. Requests (Http, JSON bodies):
	///   account/connect {key, friendId, pid} -> {friendId}
	///   gamedata {table, records: [GameDataRecord]} -> {records: [{exist, values}]}
	///   payment/add {friendId, productId, orderId, token, value, count, test} -> {}
	///   payment/money {friendId} -> {money}
	///   counter {friendId, kind, name} -> {}
	/// </summary>
	public class BririlinBase {

		private const string PREF_KEY = "KEY";
		private const string PREF_FRIEND_ID = "FRIEND_ID";
		private const string PREF_CHEATER = "CHEATER";

		public const string DEFAULT_TABLE = "t_gamedata";

		private static BririlinBase instance_;
		// requests sent later by ExecuteAsyncConnects: {path, body}
		private static readonly List<string[]> asyncConnects_ = new List<string[]>();

		private string friendId_;
		private bool cheater_;
		private bool reserveSaveEnable_ = true;
		private bool saveReserved_;

		public BririlinBase() {
			friendId_ = PlayerPrefs.GetString(PREF_FRIEND_ID, "");
			cheater_ = PlayerPrefs.GetInt(PREF_CHEATER, 0) == 1;
			instance_ = this;
		}

		public static BririlinBase GetInstance() {
			if (instance_ == null) {
				new BririlinBase();
			}
			return instance_;
		}

		// this device's random key, made once
		private static string GetKey() {
			string key = PlayerPrefs.GetString(PREF_KEY, "");
			if (key == "") {
				key = Guid.NewGuid().ToString("N").Substring(0, 12);
				PlayerPrefs.SetString(PREF_KEY, key);
				PlayerPrefs.Save();
			}
			return key;
		}

		private static JsonObject Request(string path, JsonObject body) {
			byte[] answer = Http.Post(path, Encoding.UTF8.GetBytes(body.ToJsonString()));
			if (answer == null) {
				throw new System.IO.IOException("connection failed: " + path + " " + Http.GetErrorText());
			}
			if (answer.Length == 0) {
				return new JsonObject();
			}
			return JsonNode.Parse(Encoding.UTF8.GetString(answer)) as JsonObject ?? new JsonObject();
		}

		/// <summary>
		/// Logs this device in (key null: this device's own key); the server gives the friend id,
		/// made on the first connection.
		/// </summary>
		public static void Connect(string key) {
			BririlinBase self = GetInstance();
			JsonObject body = new JsonObject();
			body["key"] = key ?? GetKey();
			body["friendId"] = self.friendId_;
			body["pid"] = bririlin.common.cfg.Config.PID;
			JsonObject answer = Request("account/connect", body);
			if (answer["friendId"] != null) {
				self.friendId_ = answer["friendId"].ToString();
				PlayerPrefs.SetString(PREF_FRIEND_ID, self.friendId_);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Sends the requests kept for later (access counts); those that fail stay for the next
		/// call.
		/// </summary>
		public static void ExecuteAsyncConnects() {
			string[][] list;
			lock (asyncConnects_) {
				list = asyncConnects_.ToArray();
				asyncConnects_.Clear();
			}
			for (int i = 0; i < list.Length; i++) {
				if (Http.Post(list[i][0], Encoding.UTF8.GetBytes(list[i][1])) == null) {
					lock (asyncConnects_) {
						for (int j = list.Length - 1; j >= i; j--) {
							asyncConnects_.Insert(0, list[j]);
						}
					}
					return;
				}
			}
		}

		/// <summary>
		/// How many requests wait for the next ExecuteAsyncConnects.
		/// </summary>
		public int GetAsyncConnectNum() {
			lock (asyncConnects_) {
				return asyncConnects_.Count;
			}
		}

		/// <summary>
		/// The friend id ("" before the first connection).
		/// </summary>
		public string GetFriendId() {
			return friendId_;
		}

		/// <summary>
		/// The friend id as a number (0 before the first connection).
		/// </summary>
		public int GetFriendIdInt() {
			int id;
			return int.TryParse(friendId_, out id) ? id : 0;
		}

		public bool IsCheater() {
			return cheater_;
		}

		public void SetCheater(bool cheater) {
			cheater_ = cheater;
		}

		public GameDataRecord ConnectGameData(GameDataRecord record) {
			return ConnectGameData(DEFAULT_TABLE, record);
		}

		public GameDataRecord ConnectGameData(string table, GameDataRecord record) {
			return ConnectGameData(table, new GameDataRecord[] { record })[0];
		}

		public GameDataRecord[] ConnectGameData(GameDataRecord[] records) {
			return ConnectGameData(DEFAULT_TABLE, records);
		}

		/// <summary>
		/// Sends the rows' sets and asks for their columns; the answer is filled into the same
		/// records, which are returned.
		/// </summary>
		public GameDataRecord[] ConnectGameData(string table, GameDataRecord[] records) {
			JsonObject body = new JsonObject();
			body["table"] = table;
			JsonArray array = new JsonArray();
			foreach (GameDataRecord record in records) {
				array.Add(record.ToJson());
			}
			body["records"] = array;
			JsonArray answer = Request("gamedata", body)["records"] as JsonArray;
			for (int i = 0; answer != null && i < records.Length && i < answer.Count; i++) {
				JsonObject obj = answer[i] as JsonObject;
				if (obj != null) {
					records[i].FromJson(obj);
				}
			}
			return records;
		}

		/// <summary>
		/// Registers a payment with the server; throws when the server refuses it or cannot be
		/// reached.
		/// </summary>
		public void AddPaymentMoney(string productId, string orderId, string token, int value, int count, bool test) {
			JsonObject body = new JsonObject();
			body["friendId"] = friendId_;
			body["productId"] = productId;
			body["orderId"] = orderId;
			body["token"] = token;
			body["value"] = value;
			body["count"] = count;
			body["test"] = test;
			Request("payment/add", body);
		}

		/// <summary>
		/// The payments registered for this account, or -1 when the server cannot tell.
		/// </summary>
		public int GetPaymentMoney() {
			try {
				JsonObject body = new JsonObject();
				body["friendId"] = friendId_;
				JsonObject answer = Request("payment/money", body);
				return answer["money"] != null ? answer["money"].GetValue<int>() : -1;
			} catch (Exception) {
				return -1;
			}
		}

		/// <summary>
		/// Counts an access (kind, name); sent with the next ExecuteAsyncConnects.
		/// </summary>
		public void AccessCounter(int kind, string name) {
			JsonObject body = new JsonObject();
			body["friendId"] = friendId_;
			body["kind"] = kind;
			body["name"] = name;
			lock (asyncConnects_) {
				asyncConnects_.Add(new string[] { "counter", body.ToJsonString() });
			}
		}

		/// <summary>
		/// While disabled, Save is held back and done when saving is enabled again.
		/// </summary>
		public void SetReserveSaveEnable(bool enable) {
			reserveSaveEnable_ = enable;
			if (enable && saveReserved_) {
				saveReserved_ = false;
				Save();
			}
		}

		/// <summary>
		/// Saves the account and the application's system save.
		/// </summary>
		public void Save() {
			if (!reserveSaveEnable_) {
				saveReserved_ = true;
				return;
			}
			PlayerPrefs.SetString(PREF_FRIEND_ID, friendId_);
			PlayerPrefs.SetInt(PREF_CHEATER, cheater_ ? 1 : 0);
			PlayerPrefs.Save();
			global::main.AppData.GetInstance().SaveSystem();
		}

		/// <summary>
		/// Save, then the game in play too.
		/// </summary>
		public void SaveAll() {
			Save();
			global::main.AppData.GetInstance().SaveGame(false, true);
		}
	}
}
