using System.Linq;
using form;
using main;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The sortie as a player starts it: the game runs as the host runs it (main.Main on a
	/// GameObject, a frame at a time), a new game, then the sortie plan of a stage, the
	/// departure, the runway, a move on the field to the goal and the stage's result; and the
	/// rank-up window a cleared stage opens.
	/// </summary>
	[Collection("Engine")]
	public class SortieTests
	{
		// frames as the host runs them
		internal static void Frames(int n)
		{
			Play.Frames(n);
		}

		internal static void Key(UnityEngine.KeyCode key)
		{
			Play.Key(key);
		}

		/// <summary>
		/// Boots the game and starts a new one: the title finds no save and opens the leader's
		/// creation, which is answered as done; the hangar (GameForm) follows. Dispose ends it.
		/// </summary>
		internal static Chain.Program StartNewGame()
		{
			Chain.Program game = new Chain.Program("sortie-tests");
			Chain.Creation().Pop(1);
			Chain.Expect(() => FormManager.GetInstance().GetTopForm() == AppData.GetInstance().frmGame_);
			return game;
		}

		/// <summary>
		/// A new game's leader with a plane departs on a stage (the first unless given); returns
		/// when the field waits for a command after its opening.
		/// </summary>
		internal static void DepartToTheField(int area = 0, int stage = 0)
		{
			AppData apdat = AppData.GetInstance();
			FormManager forms = FormManager.GetInstance();
			game.Airplane plane = new game.Airplane();
			plane.Init(apdat.airplaneData_[0]);
			plane.Regist();
			apdat.AddAirplane(plane);
			SubForm plan = new SubForm(SubForm.TYPE_ADVENTURE_PLAN);
			plan.area_ = apdat.areaData_[area];
			plan.stage_ = apdat.stageData_[stage];
			forms.Push(plan);
			Frames(5);
			Chain.Expect(() => forms.GetTopForm() == plan && Chain.Ready());
			Key(UnityEngine.KeyCode.Return);
			Chain.Expect(() => forms.GetForm(0) is FieldForm && apdat.frmField_.state_ == 1);
			Frames(100);
		}

		/// <summary>
		/// A battle met on the field runs through BattleForm's own steps (opening, commands,
		/// the shots and their hits, the enemy's turns) until the enemy is down and the result
		/// window opens.
		/// </summary>
		[Fact]
		public void BattleRunsItsStepsToTheResult()
		{
			using (StartNewGame())
			{
				AppData apdat = AppData.GetInstance();
				FormManager forms = FormManager.GetInstance();
				DepartToTheField();
				apdat.frmField_.AddScriptBattle();
				int i = 0;
				Chain.Expect(() =>
				{
					if (i++ % 10 == 0)
					{
						// the hand holds attack cards only, so every command is the gun
						for (int c = 0; c < apdat.cards_.Size(); c++)
						{
							((game.Card)apdat.cards_.ElementAt(c)).type_ = game.Card.TYPE_ACTION;
						}
						Key(UnityEngine.KeyCode.Return);
					}
					return forms.GetTopForm() is ResultForm;
				});
				Assert.Equal(0, apdat.frmBattle_.battleResult_);
				// the result window's keys lead back to the field
				Chain.Expect(() =>
				{
					if (!(forms.GetTopForm() is FieldForm))
					{
						Key(UnityEngine.KeyCode.Return);
						Frames(8);
					}
					return forms.GetTopForm() is FieldForm;
				});
				Assert.Same(apdat.frmField_, forms.GetTopForm());
			}
		}

		[Fact]
		public void DepartureChargesTheStageAndTheFieldReachesTheGoal()
		{
			using (StartNewGame())
			{
				AppData apdat = AppData.GetInstance();
				FormManager forms = FormManager.GetInstance();
				// a new game has no pupil, and the leader gets a plane as the maintenance
				// script gives one
				Assert.Null(apdat.GetPupil());
				game.Airplane plane = new game.Airplane();
				plane.Init(apdat.airplaneData_[0]);
				plane.Regist();
				apdat.AddAirplane(plane);
				int stamina = (int)apdat.save_.ints[25];

				// the stage select opens the plan of the chosen stage
				SubForm plan = new SubForm(SubForm.TYPE_ADVENTURE_PLAN);
				plan.area_ = apdat.areaData_[0];
				plan.stage_ = apdat.stageData_[0];
				forms.Push(plan);
				Frames(5);
				Chain.Expect(() => forms.GetTopForm() == plan && Chain.Ready());
				Assert.Equal(apdat.GetLeader().id_, plan.qlist1_[0][0]);
				Assert.Equal(0, plan.qlist1_[0][1]);

				// the plan's cursor starts on "depart": the key sends the sortie to the
				// server, and the runway takes over when it has answered
				Key(UnityEngine.KeyCode.Return);
				Chain.Expect(() => forms.GetTopForm() is RunwayForm);
				Assert.Equal(2, forms.GetFormsNum());
				Assert.Same(apdat.frmGame_, forms.GetForm(0));
				Assert.Equal(1, plan.result_);
				Assert.Same(apdat.GetLeader(), apdat.battleTeam_[0]);
				Assert.Same(plane, apdat.battleTeam_[0].plane_);
				Assert.NotNull(apdat.field_);
				Assert.Equal(stamina - apdat.stageData_[0].GetStaminaCost(), (int)apdat.save_.ints[25]);
				Assert.Equal(apdat.areaData_[0].id_, (int)apdat.save_.ints[26]);
				Assert.Equal(apdat.stageData_[0].id_, (int)apdat.save_.ints[27]);

				// the runway's take-off hands over to the field, waiting for a command
				Chain.Expect(() => forms.GetForm(0) is FieldForm && apdat.frmField_.state_ == 1);
				Assert.Same(apdat.frmField_, forms.GetForm(0));
				// the field's opening (the goal shown) plays first
				Frames(100);

				// move (いどう) with the first card; the route goes right twice, onto the goal
				// of the first stage's map, and is confirmed there (the card's value is the
				// distance: the dealt cards are random, so it is set to the two cells)
				((game.Card)apdat.cards_.ElementAt(0)).value_ = 2;
				Key(UnityEngine.KeyCode.Return);
				Frames(20);
				Key(UnityEngine.KeyCode.Return);
				Frames(20);
				Assert.Equal(2, apdat.frmField_.state_);
				for (int step = 0; step < 2; step++)
				{
					Key(UnityEngine.KeyCode.RightArrow);
					Frames(15);
				}
				Key(UnityEngine.KeyCode.Return);
				Chain.Expect(() => forms.GetTopForm() is SubForm result && result.type_ == SubForm.TYPE_ADVENTURE_RESULT);
				// the window names the stage and the clear
				Frames(10);
				Chain.Expect(() => forms.GetTopForm() is SubForm result && result.type_ == SubForm.TYPE_ADVENTURE_RESULT
					&& UnityEngine.Frame.Last.Any(d => d.StartsWith("text") && d.EndsWith(" " + apdat.stageData_[0].name_))
					&& UnityEngine.Frame.Last.Any(d => d.StartsWith("text") && d.EndsWith(" ｸﾘｱ!!")));
			}
		}

		[Fact]
		public void RankUpWindowTakesTheKeyAfterItsOpeningAndRaisesTheStamina()
		{
			using (StartNewGame())
			{
				AppData apdat = AppData.GetInstance();
				FormManager forms = FormManager.GetInstance();
				// the rank-up script (16) of a cleared stage pushes the window
				apdat.ExecuteScript(new int[] { 16, 1 }, false, null, null, null);
				SubForm rankUp = (SubForm)forms.GetTopForm();
				Assert.Equal(SubForm.TYPE_RANKUP, rankUp.type_);
				int newRank = rankUp.value2_;

				// a key during the opening does nothing
				Key(UnityEngine.KeyCode.Return);
				Assert.Same(rankUp, forms.GetTopForm());
				Assert.Equal(0, rankUp.mode_);
				Frames(20);
				Key(UnityEngine.KeyCode.Return);
				Assert.Equal(1, rankUp.mode_);
				Assert.Contains(UnityEngine.Frame.Last, d => d.Contains("スタミナ上限が" + apdat.GetStaminaMax(newRank)));
				Key(UnityEngine.KeyCode.Return);
				Assert.NotSame(rankUp, forms.GetTopForm());
				Assert.Equal(apdat.GetStaminaMax(newRank), (int)apdat.save_.ints[25]);
			}
		}

		/// <summary>
		/// A move's card, used at the landing (CommandBox's scripted card use), leaves the hand
		/// before its replacement is drawn: when it was the hand's only attack card, the new card
		/// is always an attack card (MakeCard's rule for a hand without one).
		/// </summary>
		[Fact]
		public void TheLandingsCardLeavesTheHandBeforeItsReplacementIsDrawn()
		{
			using (StartNewGame())
			{
				AppData apdat = AppData.GetInstance();
				DepartToTheField();
				game.CommandBox box = game.CommandBox.GetInstance();
				int[] types = { game.Card.TYPE_ATTACK, game.Card.TYPE_SKILL, game.Card.TYPE_SKILL, game.Card.TYPE_SKILL, game.Card.TYPE_HEAL };
				// the replacement is drawn at random: a few landings in a row
				for (int round = 0; round < 12; round++)
				{
					for (int c = 0; c < types.Length; c++)
					{
						((game.Card)apdat.cards_.ElementAt(c)).type_ = types[c];
					}
					game.Card used = (game.Card)apdat.cards_.ElementAt(0);
					box.AddScriptCardUse(used);
					Chain.Expect(() => box.IsEmptyScript() && !apdat.cards_.Contains(used) && apdat.cards_.Size() == 5);
					Assert.Equal(game.Card.TYPE_ATTACK, ((game.Card)apdat.cards_.ElementAt(4)).type_);
				}
			}
		}
	}
}
