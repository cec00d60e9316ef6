using bririlin.unity.io;

namespace form
{
	/// <summary>
	/// The title: the save menu (TYPE_SAVE_MENU) that the splash hands over to, kept as
	/// AppData.frmTitle_. It is the bottom form, so no form below reads its answer: it acts on it
	/// itself. With a save in the current slot it offers continue and delete; with none it
	/// starts a new game, the leader's creation (TYPE_CREATE_PC), at once.
	/// </summary>
	public partial class SubForm
	{
		/// <summary>
		/// Title only: the reserved (or first) AllInit, and a new game when the slot is empty.
		/// </summary>
		void InitTitle()
		{
			if (this != apdat_.frmTitle_)
			{
				return;
			}
			if (apdat_.reservedAllInit_ || apdat_.frmGame_ == null)
			{
				apdat_.AllInit();
			}
			if (!HasTitleSave())
			{
				StartTitleNewGame();
			}
		}

		/// <summary>
		/// Whether the current save slot holds a game.
		/// </summary>
		bool HasTitleSave()
		{
			byte[] data = RecordStore.ReadRecord(0, 1 + (int)apdat_.sysSave_.ints[10]);
			return data != null && data.Length > 0;
		}

		/// <summary>
		/// A fresh game and the creation of its leader over the title.
		/// </summary>
		bool StartTitleNewGame()
		{
			if (!HasTitleSave())
			{
				// nothing to continue or delete
				menus_ = new int[0][];
			}
			apdat_.save_ = null;
			apdat_.NewData();
			dialog_ = new SubForm(TYPE_CREATE_PC);
			return base.Push(dialog_);
		}

		/// <summary>
		/// The title's 戻る has taken the only form away. As BACK on the main screen does, the game
		/// asks whether to end; if not, a new title takes the screen.
		/// </summary>
		bool BackTitle()
		{
			bririlin.unity.ui.Dialog dialog = new bririlin.unity.ui.Dialog(bririlin.unity.ui.Dialog.TYPE_YES_NO, LT("確認"));
			dialog.SetText(LT("ゲームを終了します"));
			if (dialog.Show() == bririlin.unity.ui.Dialog.BUTTON_YES)
			{
				app_.Terminate();
				return true;
			}
			apdat_.frmTitle_ = new SubForm(TYPE_SAVE_MENU);
			return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
		}

		/// <summary>
		/// The save menu closes with its answer in result_ (0 continue, 1 new game, 2 delete), or
		/// the leader's creation has closed. The title acts on it; any other save menu pops.
		/// </summary>
		bool PopTitle()
		{
			if (this != apdat_.frmTitle_)
			{
				return base.Pop();
			}
			SubForm answer = dialog_;
			dialog_ = null;
			int slot = (int)apdat_.sysSave_.ints[10];
			if (answer != null && answer.type_ == TYPE_CREATE_PC)
			{
				if (answer.result_ != 1)
				{
					// back out of the creation: the title again
					apdat_.save_ = null;
					return HasTitleSave() || StartTitleNewGame();
				}
				// the created character takes the leader's place and joins the team
				data.Character leader = answer.chara_;
				leader.id_ = apdat_.GetLeader().id_;
				apdat_.characters_[leader.id_] = leader;
				apdat_.Employ(leader);
				apdat_.currentSaveSlot_ = slot;
				return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
			}
			if (result_ == 0)
			{
				apdat_.LoadGame(slot);
				apdat_.frmGame_.openPub_ = true;
				return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
			}
			int result = result_;
			result_ = -1;
			if (result == 2)
			{
				RecordStore.WriteRecord(0, 1 + slot, new byte[0]);
			}
			if (result == 1 || !HasTitleSave())
			{
				return StartTitleNewGame();
			}
			return true;
		}
	}
}
