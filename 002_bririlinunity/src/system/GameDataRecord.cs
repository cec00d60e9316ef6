using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using java.io;
using bririlin.unity.util;

namespace bririlin.unity.system {
	/// <summary>
	/// One row of a game data table on the server, keyed by friend id and number. Add(key) asks
	/// for a column, Add(key, value) sets one (a value may be an expression such as "gift_gold+5");
	/// BririlinBase.ConnectGameData sends it and fills in the answer.
	/// </summary>
	public class GameDataRecord {

		private int friendId_;
		private int number_;
		// the server makes the row when it does not exist yet
		private bool create_;
		private bool exist_;
		private List<string> keys_ = new List<string>();
		private Dictionary<string, string> sets_ = new Dictionary<string, string>();
		private Dictionary<string, string> values_ = new Dictionary<string, string>();

		public GameDataRecord() {
		}

		public GameDataRecord(int friendId, int number, bool create) {
			friendId_ = friendId;
			number_ = number;
			create_ = create;
		}

		/// <summary>
		/// A row of the player's own friend id.
		/// </summary>
		public GameDataRecord(int number, bool create)
			: this(BririlinBase.GetInstance().GetFriendIdInt(), number, create) {
		}

		public int GetFriendId() {
			return friendId_;
		}

		public int GetNumber() {
			return number_;
		}

		/// <summary>
		/// Whether the server had the row at the last connection.
		/// </summary>
		public bool Exist() {
			return exist_;
		}

		public void Add(string key) {
			if (!keys_.Contains(key)) {
				keys_.Add(key);
			}
		}

		public void Add(string key, long value) {
			Add(key, value.ToString());
		}

		public void Add(string key, string value) {
			Add(key);
			sets_[key] = value ?? "";
		}

		/// <summary>
		/// Binary values travel as base64.
		/// </summary>
		public void Add(string key, byte[] value) {
			Add(key, Convert.ToBase64String(value ?? new byte[0]));
		}

		public string GetString(string key) {
			string value;
			return values_.TryGetValue(key, out value) ? value : null;
		}

		public long GetValue(string key) {
			long value;
			TryGetValue(key, out value, 0L);
			return value;
		}

		public int GetInteger(string key) {
			int value;
			TryGetInteger(key, out value, 0);
			return value;
		}

		/// <summary>
		/// The column's number; false (and def) when it is missing or not a number.
		/// </summary>
		public bool TryGetValue(string key, out long value, long def) {
			string s = GetString(key);
			if (s != null && long.TryParse(s, out value)) {
				return true;
			}
			value = def;
			return false;
		}

		public bool TryGetInteger(string key, out int value, int def) {
			long v;
			if (TryGetValue(key, out v, def)) {
				value = (int)v;
				return true;
			}
			value = def;
			return false;
		}

		/// <summary>
		/// A binary column (base64 on the wire); null when missing.
		/// </summary>
		public byte[] GetData(string key) {
			string s = GetString(key);
			if (s == null) {
				return null;
			}
			try {
				return Convert.FromBase64String(s);
			} catch (FormatException) {
				return null;
			}
		}

		internal JsonObject ToJson() {
			JsonObject obj = new JsonObject();
			obj["friendId"] = friendId_;
			obj["number"] = number_;
			obj["create"] = create_;
			JsonArray get = new JsonArray();
			foreach (string key in keys_) {
				get.Add(key);
			}
			obj["get"] = get;
			JsonObject set = new JsonObject();
			foreach (var pair in sets_) {
				set[pair.Key] = pair.Value;
			}
			obj["set"] = set;
			return obj;
		}

		/// <summary>
		/// Takes the server's answer for this row: {"exist": bool, "values": {key: text}}. Values
		/// that were set are sent only once.
		/// </summary>
		internal void FromJson(JsonObject obj) {
			exist_ = obj["exist"] != null && obj["exist"].GetValue<bool>();
			JsonObject values = obj["values"] as JsonObject;
			if (values != null) {
				foreach (var pair in values) {
					values_[pair.Key] = pair.Value == null ? null : (pair.Value.GetValueKind() == System.Text.Json.JsonValueKind.String ? pair.Value.GetValue<string>() : pair.Value.ToJsonString());
				}
			}
			sets_.Clear();
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, friendId_);
			StreamUtil.WriteInt(os, number_);
			StreamUtil.WriteBoolean(os, create_);
			StreamUtil.WriteBoolean(os, exist_);
			StreamUtil.WriteInt(os, values_.Count);
			foreach (var pair in values_) {
				StreamUtil.WriteString(os, pair.Key);
				StreamUtil.WriteString(os, pair.Value);
			}
		}

		public void Deserialize(InputStream stream) {
			friendId_ = StreamUtil.ReadInt(stream);
			number_ = StreamUtil.ReadInt(stream);
			create_ = StreamUtil.ReadBoolean(stream);
			exist_ = StreamUtil.ReadBoolean(stream);
			values_.Clear();
			keys_.Clear();
			int count = StreamUtil.ReadInt(stream);
			for (int i = 0; i < count; i++) {
				string key = StreamUtil.ReadString(stream);
				values_[key] = StreamUtil.ReadString(stream);
				keys_.Add(key);
			}
		}
	}
}
