using System;
using System.Diagnostics;
using System.Linq;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// The camera and the album, and a visitor's present, by play from a new game.
	/// </summary>
	[Collection("Engine")]
	public class PhotoTests
	{
		private const int CAMERA = 600;
		private const int IRON = 2;

		// taps the row of a list where the text is drawn
		private static void TapText(string text)
		{
			string line = null;
			Expect(() => (line = UnityEngine.Frame.Last.FirstOrDefault(d => d.StartsWith("text ") && d.EndsWith(" " + text))) != null);
			string[] xy = line.Split(' ')[1].Split(',');
			TapLater(int.Parse(xy[0]) + 10, int.Parse(xy[1]) + 5);
		}

		private static form.BattleForm Battle()
		{
			return Top() as form.BattleForm;
		}

		[Fact]
		public void APhotoTakenInBattleShowsInTheAlbumAndItsBonusIsClaimedAtTheGuild()
		{
			InNewGame("photo", () =>
			{
				PlayUntil(Idle);
				// the tool shop sells the camera from a new game (item 600: flag 1, sold, flag 256)
				TapObject(o => o.type_ == game.room.RoomObject.TYPE_SHOP && o.GetChara().id_ == 26);
				Expect(() => TopType() == form.SubForm.TYPE_TOOL_SHOP && Shows("カメラ"));
				long money = (long)App().save_.lngs[1];
				TapText("カメラ");
				TapText("カメラ");
				Expect(() => App().GetStockItem(CAMERA) == 1);
				Assert.Equal(money - App().itemData_[CAMERA].GetPrice(), (long)App().save_.lngs[1]);
				TapUntil(180, 265, Idle);

				// the T-1 and 草原1 (the desert found), then 砂漠1 with the camera in the plan's first
				// item slot; its goal's battle
				GuildComes();
				Explore(102);
				TapLater(91, 208);
				Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN);
				TapLater(55, 187);
				TapText("カメラ");
				TapText("出発する");
				// no helper (いいえ): the team alone
				Expect(() => TopType() == 45 && Shows("いいえ"));
				TapLater(60, 265);
				Expect(() => form.FormManager.GetInstance().GetForm(0) is form.FieldForm && App().frmField_.state_ == 1);
				ByKeys(() => Battle() != null);

				// the camera's button by the command box, its target, the photo mode
				form.BattleForm battle = Battle();
				Expect(() => battle.state_ == form.BattleForm.STATE_COMMANDBOX && battle.SpecialButtonEnable && Ready());
				Tap(231, 63);
				Expect(() => TopType() == form.SubForm.TYPE_TARGET_SELECT);
				KeyLater(UnityEngine.KeyCode.Return);
				Expect(() => battle.photoMode_ == form.BattleForm.PHOTOMODE_TRY);
				// the shutter: the gauge runs its 40 cells in real time over the camera's interval
				// (500 % of 400 ms for an unhurt サソリ, after 100 ms), the good ones 26 to 34;
				// a tap in their middle
				Stopwatch watch = Stopwatch.StartNew();
				while (watch.ElapsedMilliseconds < 1525)
				{
					Frames(1);
				}
				Tap(120, 150);
				Expect(() => battle.photoFin_);
				Assert.NotEqual(-1, battle.photoRank_);
				data.CreatureData creature = battle.photoUnit_.fighter_.creature_;
				// a tap closes it; the first photo's talk (event 531) opens the guild's photo bonus
				Tap(120, 150);
				PlayOn(() => App().frmGame_.state_ == form.GameForm.STATE_PUB && Idle());
				Assert.Equal(0L, App().GetStockItem(CAMERA));
				Assert.True(App().Check(main.AppData.FLAG_PHOTO_REQUEST));

				// the first hire seats the guild (event 753); its album gives the bonus
				TapObject(o => o.type_ == game.room.RoomObject.TYPE_FREE_MERCENARY);
				ReadTalks();
				Expect(() => TopType() == 16);
				Contract();
				// its talk (event 525) and the bonus's item (鉄材) come over the album
				long iron = App().GetStockItem(IRON);
				TapObject(o => o.type_ == game.room.RoomObject.TYPE_GUILD);
				Expect(() =>
				{
					if (TopType() != form.SubForm.TYPE_CREATURE_LIST)
					{
						KeyLater(UnityEngine.KeyCode.Return);
					}
					return TopType() == form.SubForm.TYPE_CREATURE_LIST && App().GetStockItem(IRON) == iron + 1 && Shows(creature.name_);
				});
				Assert.Equal(data.PhotoBonusData.STATE_COMPLETE, App().photoBonusData_[0].state_);
				Assert.Equal(data.PhotoBonusData.STATE_UNFOUND, App().photoBonusData_[1].state_);
			});
		}

		[Fact]
		public void AVisitorHandsOverAPresentADayAfterTheSecretarysContract()
		{
			InNewGame("present", program =>
			{
				// the T-1 and 草原1: back from the first sortie the secretary's contract (flag 4)
				PlayUntil(Idle);
				Explore();
				PlayUntil(() => App().airplanes_.Size() == 1);
				Expect(() => !(Top() is form.RunwayForm));
				FirstStageByKeys();
				PlayOn(() => App().Check(4L) && Idle());

				// a day later: the clock's offset, saved from the menu (ｼｽﾃﾑ, セーブ); the program
				// again and 続きから until a visitor brings the present picked (a cash item or an
				// egg good)
				Menu();
				MoveClock(24L * 3600000L);
				TapText("ｼｽﾃﾑ");
				TapText("セーブ");
				Expect(() => Shows("ゲームセーブ完了"));
				game.room.RoomObject visitor = null;
				Expect(() =>
				{
					program.Restart();
					Expect(() => Shows("続きから"));
					TapLater(50, 25);
					// the login news and bonus read, the main screen open
					PlayOn(() => App().frmGame_.state_ == form.GameForm.STATE_PUB && Idle());
					visitor = App().pubObjects_.Cast<game.room.RoomObject>().FirstOrDefault(o => o.present_);
					return visitor != null;
				});
				Assert.Equal(game.room.RoomObject.TYPE_RESIDENT, visitor.type_);
				int present = App().UnpackElements((int)App().save_.ints[97]).GetItem().GetItemId();
				long stock = App().GetStockItem(present);
				TapObject(o => o == visitor);
				Expect(() => Shows("いつも世話になってるね"));
				Expect(() =>
				{
					if (TopType() != form.SubForm.TYPE_GIFT)
					{
						KeyLater(UnityEngine.KeyCode.Return);
					}
					return TopType() == form.SubForm.TYPE_GIFT;
				});
				PlayOn(Idle);
				Assert.False(visitor.present_);
				Assert.Equal(-1, (int)App().save_.ints[97]);
				Assert.True(App().GetStockItem(present) > stock);
			});
		}

		[Fact]
		public void ABonusFlaggedFoundAtTheStartIsFoundInANewGame()
		{
			InNewGame("photo-bonus", () =>
			{
				PlayUntil(Idle);
				// photo_bonus row 0 (flag 1: found at the start) waits for its claim before any
				// photo; row 1 (flag 0) is not found yet
				Assert.Equal(0, (int)App().save_.ints[main.AppData.SAVEI_PHOTO_POINT]);
				Assert.Equal(data.PhotoBonusData.STATE_FOUND, App().photoBonusData_[0].state_);
				Assert.Equal(data.PhotoBonusData.STATE_UNFOUND, App().photoBonusData_[1].state_);
			});
		}
	}
}
