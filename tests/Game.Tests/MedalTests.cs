using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// Medals spent in battle, by play from a new game through Main: a unit shot down brought
	/// back by its status box's revive button, a photo taken with no camera held.
	/// </summary>
	[Collection("Engine")]
	public class MedalTests
	{
		private const long HOUR = 3600000L;
		private const int CAMERA = 600;

		// taps the row of a list where the text is drawn
		private static void TapText(string text)
		{
			string line = null;
			Expect(() => (line = Frame.Last.FirstOrDefault(d => d.StartsWith("text ") && d.EndsWith(" " + text))) != null);
			string[] xy = line.Split(' ')[1].Split(',');
			TapLater(int.Parse(xy[0]) + 10, int.Parse(xy[1]) + 5);
		}

		private static form.BattleForm Battle()
		{
			return Top() as form.BattleForm;
		}

		// from a new game: the T-1, 草原1, the guild; its welcome finds the 工房 with a medal (740);
		// the 工房 built for money, an hour later it is done and 702 gives the second medal
		private static void TwoMedals()
		{
			GuildComes();
			TapGuest();
			PlayOn(() => App().CheckAlreadyEvent(740) && Idle());
			TapGuest();
			Expect(() => TopType() == form.SubForm.TYPE_FLOOR_EDIT);
			TapLater(66, 182);
			Expect(() => TopType() == form.SubForm.TYPE_CREATE_FLOOR_SELECT);
			KeyLater(KeyCode.RightArrow);
			Expect(() => Shows(" 工房") && Shows(" 1HOURS"));
			TapLater(109, 208);
			Expect(() => TopType() == form.SubForm.TYPE_BUILD_CONFIRM);
			TapLater(109, 185);
			TapLater(80, 176);
			Expect(() => TopType() == form.SubForm.TYPE_FLOOR_EDIT && ((form.SubForm)Top()).mode_ == 0);
			TapUntil(180, 265, Idle);
			MoveClock(HOUR);
			PlayOn(() => App().CheckAlreadyEvent(702) && Idle());
			Assert.Equal(2, App().GetMedal());
		}

		// 探検, 砂漠, its first stage (砂漠1), depart with the first helper offered or none; on the
		// field a move to the right each turn, till the goal's battle waits for the leader's command.
		// A sortie takes 5 of the stamina: with less, an hour passes first
		private static void Desert1(bool helper)
		{
			if (App().airplanes_.Size() == 0)
			{
				FirstPlane();
				TapUntil(180, 265, Idle);
			}
			if ((int)App().save_.ints[25] < 5)
			{
				// the last sortie's return taken first: it sets the stamina's clock anew
				Expect(() => (int)App().save_.ints[29] == -1);
				MoveClock(HOUR);
				Expect(() => (int)App().save_.ints[25] >= 5);
			}
			Explore(102);
			Expect(() => Shows("砂漠1") || Shows("砂漠2"));
			if (Shows("砂漠2"))
			{
				KeyLater(KeyCode.LeftArrow);
				Expect(() => Shows("砂漠1"));
			}
			TapUntil(91, 208, () => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN);
			TapLater(98, 233);
			Expect(() => TopType() == 45 && Shows("いいえ"));
			if (helper)
			{
				KeyLater(KeyCode.Return);
			}
			else
			{
				TapLater(60, 265);
			}
			ByKeys(Asks);
		}

		// the battle's command box asks the leader (…はどうする？)
		private static bool Asks()
		{
			return Battle() != null && Battle().state_ == form.BattleForm.STATE_COMMANDBOX && Shows("はどうする");
		}

		// our unit shot down in the battle, if one is
		private static game.field.FieldUnit Crashed(form.BattleForm b)
		{
			return b.groups_[0].units_.FirstOrDefault(u => u != null && u.fighter_.state_ == game.Fighter.STATE_CRASHED);
		}

		// in the battle the leader waits (待機) each turn till done
		private static void Wait(System.Func<bool> done)
		{
			Expect(() =>
			{
				if (!done() && Asks() && Ready())
				{
					Key(KeyCode.DownArrow);
					Frames(5);
					Key(KeyCode.Return);
				}
				return WaitFor(done, 10);
			});
		}

		[Fact]
		public void AUnitShotDownInBattleIsRevivedForMedals()
		{
			InNewGame("revive", () =>
			{
				TwoMedals();
				// 砂漠1's サソリ till it shoots the helper down while the leader still flies (a
				// leader shot down loses the battle: retreat, the plane handed over again); about one
				// sortie in a dozen ends so, hence the many tries
				game.field.FieldUnit helper = null;
				for (int i = 0; i < 100 && helper == null; i++)
				{
					Desert1(true);
					form.BattleForm b = Battle();
					Wait(() => b.battleResult_ != -1 || Shows("全滅しました") || Asks() && Crashed(b) != null);
					helper = Asks() ? Crashed(b) : null;
					if (helper == null)
					{
						PlayOn(() => Idle() && App().frmGame_.state_ == form.GameForm.STATE_PUB);
					}
				}
				Assert.NotNull(helper);

				// its status box's revive button, the cost (2) asked, はい: the medals paid, the unit
				// back with full HP
				form.BattleForm battle = Battle();
				game.StatusBox box = App().statusBox_.First(s => s.unit_ == helper);
				TapLater(box.x_ + box.GetWidth() / 2, box.GetHeight() / 2 - 3);
				Expect(() => Shows("復活させます") && Shows("(所持2枚)"));
				KeyLater(KeyCode.Return);
				Expect(() => helper.fighter_.state_ == game.Fighter.STATE_NORMAL && Top() == battle);
				Assert.Equal(0, App().GetMedal());
				Assert.Equal(helper.fighter_.statusMax_[0], helper.fighter_.status_[0]);
				// the dialog is not asked again, and the helper acts in its turn
				Wait(() => battle.activeUnit_ == helper || battle.battleResult_ != -1);
				Assert.False(Shows("復活させます"));
				Assert.Equal(helper, battle.activeUnit_);
			});
		}

		[Fact]
		public void APhotoWithNoCameraHeldCostsFourMedalsAndShowsInTheAlbum()
		{
			InNewGame("medal-photo", () =>
			{
				TwoMedals();
				// the next two days' login bonuses give a medal each
				NextMorning();
				NextMorning();
				Assert.Equal(4, App().GetMedal());
				Assert.Equal(0L, App().GetStockItem(CAMERA));

				// 砂漠1's battle, the team alone: the camera button asks for 4 medals, はい, a target,
				// the photo mode
				Desert1(false);
				form.BattleForm battle = Battle();
				TapLater(231, 63);
				Expect(() => Shows("<pic=medal>4枚 (所持4枚)"));
				KeyLater(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_TARGET_SELECT);
				KeyLater(KeyCode.Return);
				Expect(() => battle.photoMode_ == form.BattleForm.PHOTOMODE_TRY);
				// the shutter, as with the shop's camera (PhotoTests): a tap in the good cells'
				// middle, 1525 ms in
				Stopwatch watch = Stopwatch.StartNew();
				while (watch.ElapsedMilliseconds < 1525)
				{
					Frames(1);
				}
				Tap(120, 150);
				Expect(() => battle.photoFin_);
				Assert.NotEqual(-1, battle.photoRank_);
				data.CreatureData creature = battle.photoUnit_.fighter_.creature_;
				// a tap closes it: the medals paid
				Tap(120, 150);
				Expect(() => App().GetMedal() == 0);
				PlayOn(() => App().frmGame_.state_ == form.GameForm.STATE_PUB && Idle());

				// the first photo (event 531) opens the album: 情報, アルバム (its talk read on)
				Menu();
				TapText("情報");
				TapText("アルバム");
				Expect(() =>
				{
					if (TopType() != form.SubForm.TYPE_CREATURE_LIST)
					{
						KeyLater(KeyCode.Return);
					}
					return TopType() == form.SubForm.TYPE_CREATURE_LIST && Shows(creature.name_);
				});
			});
		}
	}
}
