using Xunit;
using static Game.Tests.Chain;

namespace Game.Tests
{
	/// <summary>
	/// The guests that the first plane bought brings by play from a new game through Main (event
	/// 790 after 751): the researcher (character 6, flag 1&lt;&lt;8) and his question, the
	/// traveller (27, 1&lt;&lt;36), the trunk keeper (34, 1&lt;&lt;46) and his trunk room, and the
	/// lottery guest's word on the plane lottery (594, 1&lt;&lt;47).
	/// </summary>
	[Collection("Engine")]
	public class GuestTests
	{
		// a new game: the dealer sells a T-1; back in the pub once 751's guests are in and the
		// blueprints (870) told
		private static void FirstPlaneBought()
		{
			PlayUntil(Idle);
			TapObject(o => o.type_ == game.room.RoomObject.TYPE_SHOP && o.data_.GetChara().id_ == 12);
			Expect(() => TopType() == form.SubForm.TYPE_PLANE_SHOP && Shows(" T-1 練習機"));
			TapLater(100, 106);
			Expect(() => Shows(" 購入する"));
			TapLater(180, 224);
			Expect(() => Shows("で購入します"));
			TapLater(86, 174);
			Expect(() => App().airplanes_.Size() == 1);
			TapUntil(180, 265, Idle);
			PlayOn(() => App().CheckAlreadyEvent(790) && App().CheckAlreadyEvent(870) && Idle());
		}

		// whether the room object is the person of this character as this type
		private static bool IsPerson(game.room.RoomObject o, int type, int chara)
		{
			return o.type_ == type && o.data_ != null && o.data_.type_ == 3 && o.data_.GetChara().id_ == chara;
		}

		private static void TapPerson(int type, int chara)
		{
			TapObject(o => IsPerson(o, type, chara));
		}

		[Fact]
		public void TheResearcherIsHeardOut()
		{
			InNewGame("guest6", () =>
			{
				FirstPlaneBought();
				// he keeps his chair (the pub's sweep of pilots who are no members passes him by)
				game.room.RoomObject researcher = App().frmGame_.GetRoomObject(App().characters_[6]);
				Assert.True(IsPerson(researcher, game.room.RoomObject.TYPE_CHARA, 6) && researcher.sitChairIndex_ != -1);
				Play.Frames(10);
				Assert.Same(researcher, App().frmGame_.GetRoomObject(App().characters_[6]));
				// his talk (174), then 話を聞いてあげますか？: はい runs 175
				TapPerson(game.room.RoomObject.TYPE_CHARA, 6);
				Expect(() => Shows("飛行機の研究をしている者です"));
				ReadTalks();
				Expect(() => Shows("話を聞いてあげますか？"));
				TapLater(80, 171);
				Expect(() => Shows("聞いてくれてありがとう"));
				ReadTalks();
				Assert.True(App().CheckAlreadyEvent(175));
			});
		}

		[Fact]
		public void TheTravellerTalks()
		{
			InNewGame("guest27", () =>
			{
				FirstPlaneBought();
				TapPerson(game.room.RoomObject.TYPE_CHARA, 27);
				Expect(() => Shows("空の向こうには"));
				ReadTalks();
				Assert.True(App().CheckAlreadyEvent(481));
			});
		}

		[Fact]
		public void TheTrunkKeeperStoresThePlane()
		{
			InNewGame("guest34", () =>
			{
				FirstPlaneBought();
				// his first talk tells the trunk's room (582), the next tap opens it
				TapPerson(game.room.RoomObject.TYPE_TRUNK, 34);
				Expect(() => Shows("飛行機の預かり所です"));
				KeyLater(UnityEngine.KeyCode.Return);
				Expect(() => Shows("機体を10機ま"));
				ReadTalks();
				TapPerson(game.room.RoomObject.TYPE_TRUNK, 34);
				Expect(() => TopType() == form.SubForm.TYPE_TRUNK_ROOM && Shows(" 預ける") && Shows(" 取り出す") && Shows(" 拡張"));
				// 預ける, the T-1, 完了: it is in the trunk, no longer in the hangar
				TapLater(60, 181);
				Expect(() => TopType() == form.SubForm.TYPE_TRUNK_PUSH_LIST && Shows(" T-1 練習機"));
				TapLater(100, 98);
				Expect(() => Shows("あと 9機"));
				TapLater(180, 265);
				Expect(() => TopType() == form.SubForm.TYPE_TRUNK_ROOM && App().trunkAirplanes_.Size() == 1 && App().airplanes_.Size() == 0);
				TapLater(180, 265);
				Expect(Idle);
			});
		}

		[Fact]
		public void TheLotteryGuestTellsOfThePlaneLottery()
		{
			InNewGame("guest10", () =>
			{
				FirstPlaneBought();
				// his first talk (202), then his word on the plane lottery (594), then the lottery
				TapPerson(game.room.RoomObject.TYPE_GUEST, 10);
				Expect(() => Shows("くじ引きはいかがですか？"));
				ReadTalks();
				TapPerson(game.room.RoomObject.TYPE_GUEST, 10);
				Expect(() => Shows("飛行機を買ったんですね"));
				KeyLater(UnityEngine.KeyCode.Return);
				Expect(() => Shows("機体くじなら飛行機が当たりま"));
				ReadTalks();
				TapPerson(game.room.RoomObject.TYPE_GUEST, 10);
				Expect(() => TopType() == form.SubForm.TYPE_LOTTERY_SELECT);
			});
		}
	}
}
