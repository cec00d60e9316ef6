using System.Text.Json.Nodes;

namespace bririlin.unity.system.lineup.ui {
	/// <summary>
	/// One game of the maker's lineup as the server lists it: the game's id and its explanation.
	/// </summary>
	public class LineupData {

		private int gameId_;
		private string explain_;

		public LineupData(int gameId, string explain) {
			gameId_ = gameId;
			explain_ = explain ?? "";
		}

		/// <summary>
		/// A lineup row of the server's answer: {gameId, explain}.
		/// </summary>
		internal static LineupData FromJson(JsonObject obj) {
			int gameId = obj["gameId"] != null ? obj["gameId"].GetValue<int>() : -1;
			string explain = obj["explain"] != null ? obj["explain"].GetValue<string>() : "";
			return new LineupData(gameId, explain);
		}

		public int GetGameId() {
			return gameId_;
		}

		public string GetExplain() {
			return explain_;
		}
	}
}
