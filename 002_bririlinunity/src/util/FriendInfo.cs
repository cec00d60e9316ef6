using data;

namespace bririlin.unity.util {
	/// <summary>
	/// What the server last told of a friend: challenge rank, play points, furthest stage and
	/// leader, and the arena team. Timestamp is when it was read (ClockTime), so it is read again
	/// only after a while.
	/// </summary>
	public class FriendInfo {

		public int FriendId;
		// -1 until the server has told it
		public int Rank = -1;
		public long PlayPoint;
		public int Stage = -1;
		public long Timestamp;
		public Character Leader;

		public bool ArenaExist_;
		public int ArenaScore_;
		public long ArenaDefensed_;
		public int ArenaCharaCode_;
		public int ArenaPlaneCode_;

		public FriendInfo(int friendId) {
			FriendId = friendId;
		}

		/// <summary>
		/// The area of the friend's furthest stage; the first area when the stage is not known.
		/// </summary>
		public AreaData GetArea() {
			main.AppData apdat = main.AppData.GetInstance();
			if (Stage >= 0 && Stage < apdat.stageData_.Length && apdat.stageData_[Stage] != null) {
				return apdat.stageData_[Stage].GetArea();
			}
			return apdat.areaData_[0];
		}
	}
}
