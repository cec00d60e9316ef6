using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static Game.Tests.Chain;
using static Game.Tests.Play;

namespace Game.Tests
{
	/// <summary>
	/// The challenge area (腕試しの地) by play from a new game through Main: its lobby, our team
	/// alone, its first stage's field and battles until the stage ends; and its later stages.
	/// </summary>
	[Collection("Engine")]
	public class ChallengeTests
	{
		[Fact]
		public void ChallengeStageBattleIsFought()
		{
			InNewGame("challenge", () =>
			{
				// as OnlineTests: a T-1, 草原1 and 草原2 cleared, the team registered
				PlayUntil(Idle);
				Expect(() =>
				{
					Tap(180, 265);
					return WaitFor(() => TopType() == 2, 20);
				});
				Thread.Sleep(350);
				Tap(40, 44);
				PlayUntil(() => App().airplanes_.Size() == 1 && TopType() == 2);
				Sortie(102, () => App().Check(1L << 6) && Idle());
				Sortie(128, () => TopType() == form.SubForm.TYPE_TEAM_REGIST);
				Thread.Sleep(600);
				Frames(5);
				Tap(150, 104);
				Assert.True(WaitFor(() => bririlin.unity.native.BririlinPlugin.IsFepPanelOpen(), 60));
				bririlin.unity.native.BririlinPlugin.FinishFepPanel("翼の会", true);
				Frames(5);
				Tap(110, 214);
				Expect(() => Shows("この内容で宜しいですか？"));
				TapLater(86, 171);
				PlayUntil(() => App().Check(1L << 33) && Idle());

				// the minstrel (his talk ends with the rumour, event 781), wherever he sits
				Expect(() =>
				{
					form.GameForm pub = App().frmGame_;
					int scene = pub.GetSceneType();
					global::game.room.RoomObject o = pub.GetRoomObjects().Cast<global::game.room.RoomObject>().First(r => r.type_ == global::game.room.RoomObject.TYPE_MINSTREL);
					int[] r = o.GetBoundRect();
					Tap(o.GetX() + r[0] + r[2] / 2 - pub.cam_[scene][0], o.GetY() - o.GetH() + r[1] + r[3] / 2 - pub.cam_[scene][1] + form.GameForm.VIEW_Y);
					return WaitFor(() => TopType() == 139, 20);
				});
				PlayUntil(() => Top() is form.RankForm);
				Expect(() => Shows("1位/1位"));
				TapLater(180, 265);
				Expect(() => TopType() == 139);
				TapLater(180, 265);
				Expect(() => Shows("また歌を聞きに来てね"));
				PlayUntil(Idle);
				Expect(() => Shows("腕試しの地の噂"));
				PlayUntil(() => App().challengeArea_.IsAppear() && Idle());

				// its plan, the lobby, our team alone
				Explore(102);
				Expect(() => TopType() == form.SubForm.TYPE_CHALLENGE_AREA);
				Thread.Sleep(350);
				Key(KeyCode.Return);
				Expect(() => TopType() == form.SubForm.TYPE_ADVENTURE_PLAN && Shows("待合室へ"));
				TapLater(98, 233);
				Expect(() => TopType() == form.SubForm.TYPE_LOBBY && Shows(" 自分たちだけ"));
				Expect(() =>
				{
					TapLater(150, 231);
					return WaitFor(() => Shows("自分のチームだけで"), 20);
				});
				TapLater(86, 171);

				// the field: a move by the arrow keys until its route is full, a battle fought
				// out, and so on until the stage's turns run out and the pub comes back
				bool battle = false;
				PlayUntil(() =>
				{
					Assert.False(Shows("エラーが発生しました"));
					battle |= Top() == App().frmBattle_;
					KeyCode[] keys = { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.LeftArrow };
					for (int i = 0; i < 40 && Top() == App().frmField_ && App().frmField_.state_ == form.FieldForm.STATE_MOVE_SELECT; i++)
					{
						Key(keys[System.Random.Shared.Next(4)]);
						Frames(10);
						Key(KeyCode.Return);
						Frames(5);
					}
					return battle && Idle();
				});
			});
		}

		// the stages past the first draw landforms 0-9: each borrows the chips of an area of its
		// landform and takes its enemies from the creatures that live there
		[Fact]
		public void LaterStagesOfEveryLandformMakeEnemyGroups()
		{
			InNewGame("challenge-stages", () =>
			{
				data.AreaData area = App().challengeArea_;
				area.Find(false);
				bool[] drawn = new bool[data.AreaData.LANDFORM_END];
				for (int i = 1; i < 30 && drawn.Contains(false); i++)
				{
					area.MakeChallengeStage(i);
					data.StageData stage = App().stageData_[area.stages_[i]];
					drawn[stage.chalLandform_] = true;
					global::game.field.Field field = new global::game.field.Field();
					field.Init(area, stage);
					Assert.NotNull(field.MakeEnemyGroup());
				}
				Assert.DoesNotContain(false, drawn);
			});
		}
	}
}
