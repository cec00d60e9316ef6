using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using bririlin.common.cfg;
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
		// a frame as the host runs it, with time for the forms' worker threads
		internal static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				UnityEngine.Engine.Frame();
				UnityEngine.Frame.Next();
				Thread.Sleep(5);
			}
		}

		internal static void Key(UnityEngine.KeyCode key)
		{
			UnityEngine.Input.SetKey(key, true);
			Frames(1);
			UnityEngine.Input.SetKey(key, false);
			Frames(1);
		}

		/// <summary>
		/// Boots the game and starts a new one: the title finds no save and opens the leader's
		/// creation, which is answered as done; the hangar (GameForm) follows.
		/// </summary>
		internal static UnityEngine.GameObject StartNewGame()
		{
			string dir = Path.Combine(Path.GetTempPath(), "sortie-tests-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			UnityEngine.Application.persistentDataPath = dir;
			bririlin.unity.io.RecordStore.Setup();
			UnityEngine.GameObject go = new UnityEngine.GameObject("Main");
			go.AddComponent<main.Main>();
			FormManager forms = FormManager.GetInstance();
			for (int i = 0; i < 400 && !(forms.GetTopForm() is SubForm create && create.type_ == SubForm.TYPE_CREATE_PC); i++)
			{
				Frames(1);
			}
			SubForm creation = (SubForm)forms.GetTopForm();
			Assert.Equal(SubForm.TYPE_CREATE_PC, creation.type_);
			creation.Pop(1);
			Frames(2);
			Assert.Same(AppData.GetInstance().frmGame_, forms.GetTopForm());
			return go;
		}

		internal static void Quit(UnityEngine.GameObject go)
		{
			FormManager.GetInstance().RemoveAllForms();
			UnityEngine.Object.Destroy(go);
			UnityEngine.Engine.Frame();
		}

		/// <summary>
		/// A new game's leader with a plane departs on the first stage; returns when the field
		/// waits for a command after its opening.
		/// </summary>
		internal static void DepartToTheField()
		{
			AppData apdat = AppData.GetInstance();
			FormManager forms = FormManager.GetInstance();
			game.Airplane plane = new game.Airplane();
			plane.Init(apdat.airplaneData_[0]);
			plane.Regist();
			apdat.AddAirplane(plane);
			SubForm plan = new SubForm(SubForm.TYPE_ADVENTURE_PLAN);
			plan.area_ = apdat.areaData_[0];
			plan.stage_ = apdat.stageData_[0];
			forms.Push(plan);
			Frames(5);
			Key(UnityEngine.KeyCode.Return);
			for (int i = 0; i < 800 && !(forms.GetForm(0) is FieldForm && apdat.frmField_.state_ == 1); i++)
			{
				Frames(1);
			}
			Assert.Equal(1, apdat.frmField_.state_);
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
			string url = Config.NUMB_SERVER;
			using (GameServer.Server server = GameServer.Server.Start(Play.FreePort(), null))
			{
				Config.NUMB_SERVER = server.Url;
				UnityEngine.GameObject go = StartNewGame();
				try
				{
					AppData apdat = AppData.GetInstance();
					FormManager forms = FormManager.GetInstance();
					DepartToTheField();
					apdat.frmField_.AddScriptBattle();
					for (int i = 0; i < 3000 && !(forms.GetTopForm() is ResultForm); i++)
					{
						if (i % 10 == 0)
						{
							// the hand holds attack cards only, so every command is the gun
							for (int c = 0; c < apdat.cards_.Size(); c++)
							{
								((game.Card)apdat.cards_.ElementAt(c)).type_ = game.Card.TYPE_ACTION;
							}
							Key(UnityEngine.KeyCode.Return);
						}
						Frames(1);
					}
					Assert.IsType<ResultForm>(forms.GetTopForm());
					Assert.Equal(0, apdat.frmBattle_.battleResult_);
					// the result window's keys lead back to the field
					for (int i = 0; i < 100 && !(forms.GetTopForm() is FieldForm); i++)
					{
						Key(UnityEngine.KeyCode.Return);
						Frames(8);
					}
					Assert.Same(apdat.frmField_, forms.GetTopForm());
				}
				finally
				{
					Quit(go);
					Config.NUMB_SERVER = url;
				}
			}
		}

		[Fact]
		public void DepartureChargesTheStageAndTheFieldReachesTheGoal()
		{
			string url = Config.NUMB_SERVER;
			using (GameServer.Server server = GameServer.Server.Start(Play.FreePort(), null))
			{
				Config.NUMB_SERVER = server.Url;
				UnityEngine.GameObject go = StartNewGame();
				try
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
					Assert.Equal(apdat.GetLeader().id_, plan.qlist1_[0][0]);
					Assert.Equal(0, plan.qlist1_[0][1]);

					// the plan's cursor starts on "depart": the key sends the sortie to the
					// server, and the runway takes over when it has answered
					Key(UnityEngine.KeyCode.Return);
					for (int i = 0; i < 400 && !(forms.GetTopForm() is RunwayForm); i++)
					{
						Frames(1);
					}
					Assert.True(forms.GetTopForm() is RunwayForm, "top: " + forms.GetTopForm() + " " + (forms.GetTopForm() is SubForm sf ? sf.type_ + " " + string.Join("|", UnityEngine.Frame.Last) : ""));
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
					for (int i = 0; i < 400 && !(forms.GetForm(0) is FieldForm && apdat.frmField_.state_ == 1); i++)
					{
						Frames(1);
					}
					Assert.Same(apdat.frmField_, forms.GetForm(0));
					Assert.Equal(1, apdat.frmField_.state_);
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
					for (int i = 0; i < 200 && !(forms.GetTopForm() is SubForm result && result.type_ == SubForm.TYPE_ADVENTURE_RESULT); i++)
					{
						Frames(1);
					}
					SubForm clear = Assert.IsType<SubForm>(forms.GetTopForm());
					Assert.Equal(SubForm.TYPE_ADVENTURE_RESULT, clear.type_);
					// the window names the stage and the clear
					Frames(10);
					Assert.Contains(UnityEngine.Frame.Last, d => d.StartsWith("text") && d.EndsWith(" " + apdat.stageData_[0].name_));
					Assert.Contains(UnityEngine.Frame.Last, d => d.StartsWith("text") && d.EndsWith(" ｸﾘｱ!!"));
				}
				finally
				{
					Quit(go);
					Config.NUMB_SERVER = url;
				}
			}
		}

		[Fact]
		public void RankUpWindowTakesTheKeyAfterItsOpeningAndRaisesTheStamina()
		{
			string url = Config.NUMB_SERVER;
			using (GameServer.Server server = GameServer.Server.Start(Play.FreePort(), null))
			{
				Config.NUMB_SERVER = server.Url;
				UnityEngine.GameObject go = StartNewGame();
				try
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
				finally
				{
					Quit(go);
					Config.NUMB_SERVER = url;
				}
			}
		}
	}
}
