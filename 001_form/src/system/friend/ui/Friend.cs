using System.Text.Json.Nodes;
using bririlin.unity.util;

namespace system.friend.ui
{
	/// <summary>
	/// Another player as the friend list holds them: friend id, team name and state.
	/// </summary>
	public class Friend
	{
		// I applied and wait for the answer
		public const int STATE_APPLYING = 1;
		// they applied to me
		public const int STATE_APPLIED = 2;
		public const int STATE_FRIEND = 3;

		public SecureString friendId_;
		public SecureString name_;
		public SecureInt state_;

		public Friend()
			: this("", "", 0)
		{
		}

		public Friend(string friendId, string name, int state)
		{
			friendId_ = new SecureString(friendId);
			name_ = new SecureString(name ?? "");
			state_ = state;
		}

		/// <summary>
		/// A friend as the server tells it: {friendId, name, state}.
		/// </summary>
		internal static Friend FromJson(JsonObject obj)
		{
			return new Friend(obj["friendId"].ToString(), obj["name"] == null ? "" : obj["name"].GetValue<string>(), obj["state"] == null ? 0 : obj["state"].GetValue<int>());
		}
	}
}
