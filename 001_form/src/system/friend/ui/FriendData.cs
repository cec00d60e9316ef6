using System.Text.Json.Nodes;
using bririlin.unity.io;
using bririlin.unity.form;
using bririlin.unity.system;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace system.friend.ui
{
	/// <summary>
	/// The player's friends on the game's server: the friend save (strs[0] nickname; ints[0]
	/// flags, ints[1] the minute last played), the friend list (friends and my applications),
	/// the applications to me, the friends new since the last look and a player to invite. The
	/// game's subclass (system.friend.MyFriend) holds the only instance. Requests (Http, JSON):
	///   friend/regist {friendId, name (null: kept), minute} -> {}
	///   friend/list {friendId} -> {friends: [friend], applies: [friend], random: friend or null}
	///       (friend: {friendId, name, state, new})
	///   friend/apply, friend/approve, friend/refuse {friendId, target} -> {}
	///   friend/search {friendId, target} -> {friend}
	///   friend/num {friendId, apply} -> {num}
	/// The server refuses with its message (and an ErrorCode) when a request cannot be done.
	/// </summary>
	public class FriendData
	{
		private const string PREF_SAVE = "FRIEND_SAVE";

		protected static FriendData instance_;

		public int FRIEND_MAX = 30;
		// medals for each new friend
		public int PLAY_NEW_FRIEND_BONUS = 50;

		public SecureProperty friSave_;
		public SecureInt previousUpdateMinute_ = -1;
		public java.util.Vector friendList_ = new java.util.Vector();
		public java.util.Vector applyList_ = new java.util.Vector();
		public java.util.Vector newFriendList_ = new java.util.Vector();
		// the new friends were looked at (no bonus notice for them)
		public bool alreadyCheckNewFriendBonus_;

		private Friend randomFriend_;

		protected FriendData()
		{
			friSave_ = new SecureProperty(null, new int[2], null, new string[1], null);
			string saved = PlayerPrefs.GetString(PREF_SAVE, "");
			if (saved.Length > 0)
			{
				friSave_.Load(Base64.Decode(saved));
			}
		}

		/// <summary>
		/// The game's friends (made on first use).
		/// </summary>
		public static FriendData GetInstance()
		{
			return instance_ ?? global::system.friend.MyFriend.GetInstance();
		}

		protected void SaveFriend()
		{
			PlayerPrefs.SetString(PREF_SAVE, Base64.Encode(friSave_.ToByteArray()));
			PlayerPrefs.Save();
		}

		protected static JsonObject Send(string path, JsonObject body)
		{
			return global::system.KairoService.Send(path, body);
		}

		// a body with the player's friend id and, when given, the other's
		protected static JsonObject Body(string target)
		{
			JsonObject body = new JsonObject();
			body["friendId"] = BririlinBase.GetInstance().GetFriendId();
			if (target != null)
			{
				body["target"] = target;
			}
			return body;
		}

		public string GetFriendID()
		{
			return BririlinBase.GetInstance().GetFriendId();
		}

		/// <summary>
		/// A nickname the server can keep: not empty and without the characters that split the
		/// game's texts.
		/// </summary>
		public static bool IsEffectiveRegistName(string name)
		{
			if (name == null || name.Trim().Length == 0)
			{
				return false;
			}
			return name.IndexOfAny(new char[] { '|', '&', '<', '>', ',', '\t', '\n' }) == -1;
		}

		/// <summary>
		/// Registers the player with the server: the team name (null: kept) and the minute last
		/// played.
		/// </summary>
		public void CgiRegistFriend(string name, int minute)
		{
			JsonObject body = Body(null);
			body["name"] = name;
			body["minute"] = minute;
			Send("friend/regist", body);
		}

		public void SetFriendName(string name)
		{
			friSave_.strs[0] = SecureString.ValueOf(name);
			SaveFriend();
		}

		/// <summary>
		/// Reads the lists from the server.
		/// </summary>
		public void RefreshFriendList()
		{
			JsonObject answer = Send("friend/list", Body(null));
			java.util.Vector friends = new java.util.Vector();
			java.util.Vector applies = new java.util.Vector();
			JsonArray array = answer["friends"] as JsonArray;
			for (int i = 0; array != null && i < array.Count; i++)
			{
				Friend friend = Friend.FromJson((JsonObject)array[i]);
				friends.AddElement(friend);
				if (array[i]["new"] != null && array[i]["new"].GetValue<bool>() && !alreadyCheckNewFriendBonus_)
				{
					newFriendList_.AddElement(friend);
				}
			}
			array = answer["applies"] as JsonArray;
			for (int i = 0; array != null && i < array.Count; i++)
			{
				applies.AddElement(Friend.FromJson((JsonObject)array[i]));
			}
			JsonObject random = answer["random"] as JsonObject;
			randomFriend_ = random == null ? null : Friend.FromJson(random);
			friendList_ = friends;
			applyList_ = applies;
		}

		public void CgiApplyFriend(string friendId)
		{
			Send("friend/apply", Body(friendId));
		}

		public void CgiApproveFriend(string friendId)
		{
			Send("friend/approve", Body(friendId));
			RefreshFriendList();
		}

		/// <summary>
		/// Refuses an application, or ends a friendship.
		/// </summary>
		public void CgiRefuseFriend(string friendId)
		{
			Send("friend/refuse", Body(friendId));
			RefreshFriendList();
		}

		/// <summary>
		/// The player of this friend id; the server refuses when there is none.
		/// </summary>
		public Friend CgiSearchFriend(string friendId)
		{
			return Friend.FromJson((JsonObject)Send("friend/search", Body(friendId))["friend"]);
		}

		/// <summary>
		/// Whether the server named a player to invite.
		/// </summary>
		public bool ExistRandomFriend()
		{
			return randomFriend_ != null;
		}

		public Friend GetRandomFriend()
		{
			return randomFriend_;
		}

		/// <summary>
		/// The friend form to open: the list once a nickname is registered, else the entry of
		/// one.
		/// </summary>
		public FormBase GetCurrentForm()
		{
			if (friSave_.strs[0].Length() == 0)
			{
				return new global::system.form.FriendForm(global::system.form.FriendForm.TYPE_INPUT_NAME);
			}
			return new global::system.form.FriendForm(global::system.form.FriendForm.TYPE_FRIEND_LIST);
		}

		/// <summary>
		/// The friend form for this player: answering their application, waiting for mine, or
		/// the list.
		/// </summary>
		public FormBase GetCurrentForm(Friend friend)
		{
			int type = global::system.form.FriendForm.TYPE_FRIEND_LIST;
			if (friend.state_.Get() == Friend.STATE_APPLIED)
			{
				type = global::system.form.FriendForm.TYPE_APPROVE;
			}
			else if (friend.state_.Get() == Friend.STATE_APPLYING)
			{
				type = global::system.form.FriendForm.TYPE_APPLY_CONFIRM;
			}
			global::system.form.FriendForm form = new global::system.form.FriendForm(type);
			form.friend_ = friend;
			return form;
		}

		/// <summary>
		/// Opens the mail program with a new mail.
		/// </summary>
		public static void ActionSendMail(string subject, string text)
		{
			Canvas.OpenBrowser("mailto:?subject=" + URLEncoder.Encode(subject) + "&body=" + URLEncoder.Encode(text));
		}
	}
}
