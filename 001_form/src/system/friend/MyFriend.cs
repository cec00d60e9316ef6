using System.Text.Json.Nodes;
using bririlin.unity.util;
using system.friend.ui;

namespace system.friend
{
	/// <summary>
	/// The game's friends (FriendData) with what the game adds: the invitation mails, the bonus
	/// for playing with new friends, the play time friends see, and the friend counts the
	/// helper (mercenary) rules use.
	/// </summary>
	public class MyFriend : FriendData
	{
		// friends a player may have and still take a helper's invitation
		public int FRIEND_FREE_MAX = 20;

		public string INTRODUCTION_SUBJECT = BririlinText.LT("フレンド募集");
		public string INTRODUCTION_TEXT = BririlinText.LT("フレンドになってください!\nフレンドID:<0>");
		public string INTRODUCTION_APPLY_SUBJECT = BririlinText.LT("フレンド申請しました");
		public string INTRODUCTION_APPLY_TEXT = BririlinText.LT("フレンド申請を送りました。承認してください!");

		private MyFriend()
		{
		}

		public static new MyFriend GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyFriend();
			}
			return (MyFriend)instance_;
		}

		/// <summary>
		/// Whether the player registered a nickname with the server.
		/// </summary>
		public bool CheckRegistFriend()
		{
			return friSave_.strs[0].Length() > 0;
		}

		/// <summary>
		/// The friend (or application) of this friend id in the list, or null.
		/// </summary>
		public Friend GetFriend(string friendId)
		{
			for (int i = 0; i < friendList_.Size(); i++)
			{
				Friend friend = (Friend)friendList_.ElementAt(i);
				if (friend.friendId_.Get() == friendId)
				{
					return friend;
				}
			}
			return null;
		}

		public Friend GetFriend(long friendId)
		{
			return GetFriend(friendId.ToString());
		}

		/// <summary>
		/// How many friends the player of this friend id has (with apply, their applications
		/// too).
		/// </summary>
		public int CgiFriendNum(string friendId, bool apply)
		{
			JsonObject body = new JsonObject();
			body["friendId"] = friendId;
			body["apply"] = apply;
			return Send("friend/num", body)["num"].GetValue<int>();
		}

		/// <summary>
		/// The friends (not the applications), read from the server.
		/// </summary>
		public java.util.Vector CgiGetFriendList()
		{
			RefreshFriendList();
			java.util.Vector friends = new java.util.Vector();
			for (int i = 0; i < friendList_.Size(); i++)
			{
				Friend friend = (Friend)friendList_.ElementAt(i);
				if (friend.state_.Get() == Friend.STATE_FRIEND)
				{
					friends.AddElement(friend);
				}
			}
			return friends;
		}

		/// <summary>
		/// Gives the medals of a friend bonus.
		/// </summary>
		public void PlayBonus(int medal)
		{
			main.AppData.GetInstance().AddMedal(medal, 0);
		}

		/// <summary>
		/// Keeps the minute the player last played (sent with the next registration).
		/// </summary>
		public void UpdatePlayTime()
		{
			friSave_.ints[1] = (int)(ClockTime.GetTime() / 60000L);
			SaveFriend();
		}
	}
}
