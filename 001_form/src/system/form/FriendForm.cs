/*
 * A single form class implements every friend-feature screen, and type_ picks which of its sixteen
 * screens it runs: nickname entry, rename, the friend list or match picker, ID search, apply,
 * approve, refuse, error, help and the bonus reveals. Each frame, Update polls keys and
 * touch-driven selection state, then Draw renders the same screen from that state. Network calls
 * run on a JThread held in th_. While th_ is non-null, input is ignored, both soft labels are
 * blanked and a connecting indicator is drawn. Screens chain by pushing new FriendForm instances
 * with friend_ set, and Pop can hand a chosen friend ID back to the caller. The static
 * friendInfoList_ caches rank, leader and arena data per friend ID, is filled by UpdateFriendInfo,
 * and is read by every screen that draws a friend.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.io;
using bririlin.unity.surface;
using bririlin.unity.system;
using bririlin.unity.ui;
using bririlin.unity.util;
using system.friend;
using system.friend.ui;
using game;
using data;
using main;

namespace system.form
{
	/// <summary>
	/// フレンド情報 クラスです。
	/// </summary>
	public class FriendForm : global::form.MyFormBase
	{
		/// <summary>
		/// Both constructors pass this ID to the base form, so every screen type shares one form ID
		/// however type_ is set.
		/// </summary>
		public const int FORMID_FRIEND = 901;

		// type
		public const int TYPE_INPUT_NAME			= 0;
		public const int TYPE_RENAME                = 1;
		public const int TYPE_FRIEND_LIST           = 2;
		public const int TYPE_SEARCH				= 3;
		public const int TYPE_APPLY                 = 4;
		public const int TYPE_APPLY_CONFIRM			= 5;
		public const int TYPE_APPROVE               = 6;
		public const int TYPE_APPROVE2              = 7;
		public const int TYPE_REFUSE                = 8;
		public const int TYPE_REFUSE2               = 9;
		public const int TYPE_ERROR_MSG				= 10;
		public const int TYPE_ABOUT_FRIEND			= 11;
		public const int TYPE_NEW_FRIEND_BONUS1		= 12;
		public const int TYPE_NEW_FRIEND_BONUS2		= 13;
		public const int TYPE_INVITATION_BONUS		= 14;
		public const int TYPE_FRIEND_MATCH			= 15;

		/// <summary>
		/// One row per screen type, indexed directly by type_, so the rows must stay in the same
		/// order as the TYPE_ constants 0 through 15. Each pair holds the left and right indexes
		/// into AppData.softLabels_. Init and the Update wrapper apply the pair whenever no network
		/// thread is running. Types whose right entry is 0 show the same label on both sides.
		/// </summary>
		readonly static int[][] softLabels_ = {
			new int[] {0, 3}, 				// TYPE_INPUT_NAME
			new int[] {0, 3}, 				// TYPE_RENAME
			new int[] {0, 3}, 				// TYPE_FRIEND_LIST
			new int[] {0, 3}, 				// TYPE_SEARCH
			new int[] {0, 3},				// TYPE_APPLY
			new int[] {0, 3},				// TYPE_APPLY_CONFIRM
			new int[] {0, 3}, 				// TYPE_APPROVE
			new int[] {0, 0}, 				// TYPE_APPROVE2
			new int[] {0, 3},				// TYPE_REFUSE
			new int[] {0, 3},				// TYPE_REFUSE2
			new int[] {0, 3},				// TYPE_ERROR_MSG
			new int[] {0, 3},				// TYPE_ABOUT_FRIEND
			new int[] {0, 0},				// TYPE_NEW_FRIEND_BONUS1
			new int[] {0, 0},				// TYPE_NEW_FRIEND_BONUS2
			new int[] {0, 0},				// TYPE_INVITATION_BONUS
			new int[] {0, 3}				// TYPE_FRIEND_MATCH
		};
		
		/// <summary>
		/// A static cache shared by every FriendForm and by the static helpers. It is never cleared
		/// here. Entries are appended by UpdateFriendInfo when an ID is first seen, and looked up
		/// by GetFriendInfo with a linear scan.
		/// </summary>
		public static System.Collections.Generic.List<FriendInfo> friendInfoList_ = new System.Collections.Generic.List<FriendInfo>();

		/// <summary>
		/// These are packed colour values built once through Graphics.GetColorOfRGB, so they are
		/// static fields rather than constants. They are used by this form and by other code that
		/// reaches them as FriendForm.COLOR_*.
		/// </summary>
		public static int COLOR_WHITE 	= Graphics.GetColorOfRGB(255, 255, 255);
		public static int COLOR_BLACK 	= Graphics.GetColorOfRGB(0, 0, 0);
		public static int COLOR_RED 	= Graphics.GetColorOfRGB(255, 0, 0);
		public static int COLOR_GREEN 	= Graphics.GetColorOfRGB(0, 255, 0);
		public static int COLOR_BLUE	= Graphics.GetColorOfRGB(0, 0, 255);
		public static int COLOR_AQUA	= Graphics.GetColorOfRGB(0, 128, 255);

		/// <summary>
		/// Selects the screen. It is public because MakeErrorMsgForm and the next_ check in the
		/// approve flow read or set it on other instances.
		/// </summary>
		public int type_;

		/// <summary>
		/// This frame counter drives the animated screens (approve result, new-friend bonus,
		/// invitation bonus). It is compared against PLAY_BONUS_END_FRAME or PLAY_BONUS2_END_FRAME
		/// to decide when input is accepted.
		/// </summary>
		int frame_;
		/// <summary>
		/// The cursor row. Most screens wrap it through 0..1. On the friend list it runs 0..5:
		/// values below FRIEND_LIST_MAX are list slots, and FRIEND_LIST_MAX itself is the footer
		/// button row.
		/// </summary>
		int select_;
		/// <summary>
		/// A secondary cursor. On the friend list it chooses between the two footer buttons when
		/// select_ is on the footer row. On the search screen, a nonzero value means the ID box was
		/// touched, which sends the introduction mail.
		/// </summary>
		int select2_;
		/// <summary>
		/// This is the friend-list page. Slot i on page p maps to list index p * FRIEND_LIST_MAX +
		/// i.
		/// </summary>
		int page_;
		/// <summary>
		/// The leader drawn in the friend-list header and the team rank shown next to it. teamRank_
		/// stays -1, and the rank digits are skipped, when Init finds neither a current leader nor
		/// a saved fallback.
		/// </summary>
		Character leader_;
		int teamRank_;
		/// <summary>
		/// Set by the approve screen to the APPROVE2 or REFUSE form it pushed. Once it is non-null
		/// and this form updates again, the approve screen moves to the next pending application or
		/// closes.
		/// </summary>
		private FriendForm next_;
		/// <summary>
		/// Holds the typed nickname or search ID on input screens, and the sub-line of an error
		/// message on TYPE_ERROR_MSG. InputPanel callbacks overwrite it only with non-empty
		/// results.
		/// </summary>
		private string text_;
		/// <summary>
		/// The search ID with commas stripped. It is kept in a field so the search thread reads the
		/// value validated on the UI side.
		/// </summary>
		private string text2_;
		/// <summary>
		/// A pre-laid-out text block, built only for TYPE_ERROR_MSG (in MakeErrorMsgForm) and
		/// TYPE_ABOUT_FRIEND (in Init). Draw uses it for those two types only.
		/// </summary>
		private TextLayout textLay_;
		private FriendData friendData_;

		/// <summary>
		/// The friend this screen acts on, set by whoever pushes the form. The apply, approve,
		/// refuse and bonus screens read its ID and name. The approve screen replaces it with the
		/// next application.
		/// </summary>
		public system.friend.ui.Friend friend_;
		
		//. resource
		private ResourceManager res_;

		/// <summary>
		/// Frame thresholds after which animated screens show their close marker and accept input.
		/// BONUS1 and APPROVE2 use 24, while BONUS2 and the invitation bonus use 50.
		/// </summary>
		private const int PLAY_BONUS_END_FRAME = 24;
		private const int PLAY_BONUS2_END_FRAME = 50;
		/// <summary>
		/// This cap on how many new-friend bonuses can ever be paid is checked against save slot
		/// 115. At or above it, bonus screens show only an acknowledge button and pay nothing.
		/// </summary>
		public const int NEWFRIEND_BONUS_MAX = 40;

		/// <summary>
		/// The number of friend slots per list page. Together with FRIEND_MAX it decides the page
		/// count and where the cursor is clamped.
		/// </summary>
		private const int FRIEND_LIST_MAX    = 5;

		//-----------------------------------------------
		// Thread-Run
		//-----------------------------------------------
		private java.lang.JThread th_;
		
		/// <summary>
		/// Leaves type_ at 0. MakeErrorMsgForm uses this constructor and sets type_ and the text
		/// itself afterwards.
		/// </summary>
		public FriendForm() : base(FORMID_FRIEND)
		{
		}
		
        /// <summary>
        /// The usual way to open a screen. Callers set friend_ on the new instance before pushing
        /// it when the screen needs one.
        /// </summary>
        public FriendForm(int type) : base(FORMID_FRIEND)
        {
			type_ = type;
			select_ = 0;
        }
		
		public override string ToString()
		{
			return "FriendForm:" + type_;
		}
		
		/// <summary>
		/// Builds a TYPE_ERROR_MSG form with its main message pre-laid-out in a 140x44 block and a
		/// second line kept in text_. MakeErrorDialog uses it when a message splits into two parts
		/// on '&amp;'. textLay_ is flushed here so Draw can render it without further layout.
		/// </summary>
		public static FriendForm MakeErrorMsgForm(string msg, string msg_sub)
		{
			FriendForm form = new FriendForm();
			form.type_ = TYPE_ERROR_MSG;
			form.textLay_ = new TextLayout();
			form.textLay_.SetSize(140, 44);
			form.textLay_.SetColor(COLOR_BLACK);
			form.textLay_.SetAnchor(34);
			form.textLay_.SetLineSpace(4);
			form.textLay_.SetText(msg);
			form.textLay_.Flush();
			form.text_ = msg_sub;
			return form;
		}

		/// <summary>
		/// The friend resource pack is shared by all instances and by the static DrawRandomFriend.
		/// It is null until LoadResource succeeds, and is never disposed in this class.
		/// </summary>
		public static ResourceManager resFriend_;
		// リソース
		public const int RESFRIEND_SEB_TRIAL        = 0;
		public const int RESFRIEND_SEB_STUDENT      = 1;
		public const int RESFRIEND_SEB_OBJ01        = 2;
		public const int RESFRIEND_SEB_EFFECT00     = 4;
		public const int RESFRIEND_SEB_FOUNDATION   = 5;
		public const int RESFRIEND_SEB_JUMP_ASSIST00= 6;
		public const int RESFRIEND_SEB_TALK_ASSIST00D= 8;
		public const int RESFRIEND_SEB_TALK_ASSIST00R= 9;
		public const int RESFRIEND_SEB_CLAP_ASSIST00D= 12;
		public const int RESFRIEND_SEB_CLAP_ASSIST00R= 13;
		public const int RESFRIEND_SEB_GET           = 18;
		public const int RESFRIEND_SEB_RANDOM_BG     = 19;
		public const int RESFRIEND_SEB_CAMPAIGN      = 20;
		/// <summary>
		/// Loads friend.dat at most once. A successful load makes later calls return at once. A
		/// failure leaves resFriend_ null, so the next call tries again.
		/// </summary>
		public static void LoadResource()
		{
			if (resFriend_ != null)
			{
				return;
			}
			try
			{
				resFriend_ = new ResourceManager((string)null).SetRecordNameBits(0);
				resFriend_.Load(Storage.Read(3, false, "friend.dat"), 3);
			}
			catch (Exception)
			{
				// Resetting to null matters: a manager that threw halfway through Load would
				// otherwise count as loaded.
				resFriend_ = null;
			}
		}

		/// <summary>
		/// Runs once when the form opens. It sets per-type state, starts the friend-list refresh
		/// thread where needed, and picks the leader shown in the header. It always returns true.
		/// </summary>
		override public bool Init()
		{
			base.Init();

			friendData_ = FriendData.GetInstance();

			// A provisional pair of blank labels, replaced further down once it is known whether a
			// thread was started.
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);

			// リソースが足りないのでformになってからの読込み
			LoadResource();

			// The label indexes are read up front because type_ can be any value, and the
			// softLabels_ row gives the resting labels.
			int left  = softLabels_[type_][0];
			int right = softLabels_[type_][1];

			if (type_ == TYPE_INPUT_NAME)
			{
				text_ = string.Empty;
			}
			else
			if (type_ == TYPE_RENAME)
			{
				// Rename starts with the current saved name so the input panel opens pre-filled.
				text_ = SecureString.ToString(system.friend.MyFriend.GetInstance().friSave_.strs[0]);
			}
			else
			if (type_ == TYPE_FRIEND_LIST || type_ == TYPE_FRIEND_MATCH)
			{
				// Only the match picker needs res_, for its battle buttons. Finish disposes res_
				// again.
				if (type_ == TYPE_FRIEND_MATCH)
				{
					// ドット絵読み込み
					res_ = new ResourceManager("img2.inf", null);
					res_.Load(RecordStore.ReadRecord(1, 23), 3);
				}
				// The refresh thread saves, re-registers with the server when the stored update
				// minute has changed, reloads the friend and application lists, and then refreshes
				// the cached FriendInfo entries. On failure it pushes an error dialog and closes
				// this form. Clearing th_ in finally is what lets Update and Draw leave the busy
				// state.
				th_ = new java.lang.JThread(delegate
				{
					try
					{
						BririlinBase bririlinBase = BririlinBase.GetInstance();
						bririlinBase.Save();
						// Registration is sent only when friSave_ int 1 differs from the last
						// registered value. The copy taken afterwards stops the next visit from
						// sending it again.
						if (friendData_.previousUpdateMinute_.Get() != friendData_.friSave_.ints[1].Get())
						{
							friendData_.CgiRegistFriend(null, friendData_.friSave_.ints[1].Get());
							friendData_.previousUpdateMinute_ = new SecureInt(friendData_.friSave_.ints[1]);
						}
						friendData_.RefreshFriendList();
						
						UpdateFriendInfo();
					}
					catch (Exception e)
					{
						if (Config.PRINT)
						{
							Log.Info(e);
						}
						// The error dialog is pushed and the list form is popped, so the user does
						// not land on a list that never loaded.
						Push(MakeErrorDialog());
						Pop();
					}
					finally
					{
						th_ = null;
					}
				});
				th_.Start();

				// Bit 1 of friSave_ int 0 marks that the help screen has been shown. The bit is
				// set before pushing, so it appears once.
				if (!BitUtil.Check(friendData_.friSave_.ints[0].Get(), 1))
				{
					friendData_.friSave_.ints[0] = new SecureInt(BitUtil.On(friendData_.friSave_.ints[0].Get(), 1));
					Push(new FriendForm(TYPE_ABOUT_FRIEND));
				}
			}
			else
			if (type_ == TYPE_SEARCH)
			{
				text_ = string.Empty;
			}
			else
			if (type_ == TYPE_ABOUT_FRIEND)
			{
				string introductionFriend = BririlinText.LT("全国に散らばるユーザーを<br>フレンドとして最大<0>人まで<br>登録できます。<br>IDを聞いて友達<br>に申請してみましょう。");
				textLay_ = new TextLayout();
				textLay_.SetSize(204, 128);
				textLay_.SetColor(COLOR_BLACK);
				textLay_.SetAnchor(34);
				textLay_.SetLineSpace(4);
				textLay_.SetText(StringUtil.Replace(introductionFriend, java.lang.JString.ValueOf(friendData_.FRIEND_MAX)));
				textLay_.Flush();
			}

			// th_ is non-null here only on the friend-list types, where the thread was just
			// started, so those screens open with blank labels until the refresh ends.
			if (th_ != null)
			{
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
			}
			else
			{
				SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
			}

			// If there is no current leader, a saved appearance is used instead: characters_ slot
			// 8 is given the head and job stored in sysSave_ ints 28 and 29, and rank 30. A stored
			// value of -1 in slot 28 means nothing was saved, and the header then shows no leader.
			leader_ = apdat_.GetLeader();
			teamRank_ = -1;
			if (leader_ != null)
			{
				teamRank_ = (int)apdat_.save_.ints[24];
			}
			else
			if ((int)apdat_.sysSave_.ints[28] != -1)
			{
				leader_ = apdat_.characters_[8];
				leader_.head_ = (int)apdat_.sysSave_.ints[28];
				leader_.job_ = (int)apdat_.sysSave_.ints[29];
				teamRank_ = (int)apdat_.sysSave_.ints[30];
			}

			return true;
		}

		/// <summary>
		/// The finally block reapplies soft labels after every frame, whichever branch returned.
		/// This keeps them blank while a thread runs and restores the softLabels_ pair once it
		/// ends.
		/// </summary>
		override public bool Update()
		{
			try
			{
				return _update();
			}
			finally
			{
				if (th_ != null)
				{
					SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
				}
				else
				{
					SetSoftLabel(AppData.softLabels_[softLabels_[type_][0]], AppData.softLabels_[softLabels_[type_][1]], null, null);
				}
			}
		}

		/// <summary>
		/// The per-frame state machine. Each type branch reads keys and soft labels and returns the
		/// result of Push or Pop, or true to stay. Network work is handed to th_, and the branch
		/// returns at once.
		/// </summary>
		private bool _update()
		{
			base.Update();
			global::form.FormManager formMan = global::form.FormManager.GetInstance();
			// Wrapping modulo int.MaxValue keeps the animation counter non-negative.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;

			apdat_.resCom_.seb[1].Frame();
			apdat_.resCom_.seb[2].Frame();

			// While a thread runs, all input is ignored. The two common sprites above still
			// animate.
			if (th_ != null)
			{
				return true;
			}

			// Nickname entry. Row 0 opens the text panel, row 1 confirms. Key codes 131072 and
			// 524288 move between them with repeat.
			if (type_ == TYPE_INPUT_NAME)
			{
				// 領域チェック
				int max = 2;
				if (canvas_.CheckKeyRepeat(131072))
				{
					// Adding max before the modulo keeps the wrap positive: from row 0, (0 - 1 +
					// 2) % 2 = 1.
					select_ = (select_ - 1 + max) % max;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % max;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 0)
					{
						// The panel's Show call is given the canvas, and the labels are blanked
						// and pushed to the canvas first so the panel is not drawn under stale
						// labels.
						SetSoftLabel(string.Empty, string.Empty, null, null);
						canvas_.UpdateSoftLabel();
						try
						{
							// Nickname panel with a 12-character limit. The callback keeps the old
							// text_ when the panel returns null or an empty string.
							system.panel.InputPanel panel = new system.panel.InputPanel(BririlinText.LT("ﾆｯｸﾈｰﾑ"), text_, 12, 2, null);
							panel.SetItemName(BririlinText.LT("ﾆｯｸﾈｰﾑ ").Trim());
							panel.Show(canvas_, delegate(string ret)
							{
								if (ret != null && java.lang.StringEx.Length(ret) > 0)
								{
									text_ = ret;
								}
							});
						}
						finally
						{
							// The finally block restores the labels and redraws every form even if
							// the panel throws.
							SetSoftLabel(softLabels_[type_][0], softLabels_[type_][1], -1, -1);
							formMan_.DrawAllForms();
						}
						return true;
					}
					else
					if (select_ == 1)
					{
						// Three checks run in order: empty, only whitespace, then characters
						// FriendData.IsEffectiveRegistName rejects. Each failure pushes a message
						// dialog and sends nothing.
						if (java.lang.StringEx.Length(text_) == 0)
						{
							return Push(global::form.SubForm.MakeDialog(BririlinText.LT("ﾆｯｸﾈｰﾑを入力してください")));
						}
						if (java.lang.StringEx.Length(text_.Trim()) == 0)
						{
							return Push(global::form.SubForm.MakeDialog(BririlinText.LT("空白以外で入力してください")));
						}
						if (!FriendData.IsEffectiveRegistName(text_))
						{
							return Push(global::form.SubForm.MakeDialog(BririlinText.LT("利用できない文字があります")));
						}

						//. ここで登録通信
						th_ = new java.lang.JThread(delegate
						{
							try
							{
								// The team name is built from the nickname and registered together
								// with friSave_ int 1, then stored locally and saved to sysSave_
								// string 10.
								string teamName = apdat_.GetTeamName(text_);
								friendData_.CgiRegistFriend(teamName, friendData_.friSave_.ints[1].Get());
								friendData_.SetFriendName(text_);

								apdat_.sysSave_.strs[10] = (SecureString)teamName;

								// セーブを行う
								BririlinBase bririlinBase = BririlinBase.GetInstance();
								bririlinBase.Save();

								// Scans the form stack for a form whose ID is 0. If none exists, a
								// friend list is pushed before this entry form pops itself.
								bool existsFriendForm = false;
								// フレンド編集画面が無ければ新規作成する
								for (int leafIndex = 0; leafIndex < formMan.GetFormsNum(); leafIndex++)
								{
									if (formMan.GetForm(leafIndex).GetId() == 0)
									{
										existsFriendForm = true;
										break;
									}
								}
								if (!existsFriendForm)
								{
									Push(new FriendForm(TYPE_FRIEND_LIST));
								}
								Pop();
							}
							catch (Exception e)
							{
								if (Config.PRINT)
								{
									Log.Info(e);
								}
								// On failure the entry form stays open under the error dialog, so
								// the user can retry.
								Push(MakeErrorDialog());
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();
						return true;
					}
				}
				// ｷｬﾝｾﾙ
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else
			if (type_ == TYPE_RENAME)
			{
				// 領域チェック
				int max = 2;
				// Rename follows the same two-row layout and validation as nickname entry.
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + max) % max;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % max;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 0)
					{
						SetSoftLabel(string.Empty, string.Empty, null, null);
						canvas_.UpdateSoftLabel();
						try
						{
							system.panel.InputPanel panel = new system.panel.InputPanel(BririlinText.LT("ﾆｯｸﾈｰﾑ"), text_, 12, 2, null);
							panel.SetItemName(BririlinText.LT("ﾆｯｸﾈｰﾑ ").Trim());
							panel.Show(canvas_, delegate(string ret)
							{
								if (ret != null && java.lang.StringEx.Length(ret) > 0)
								{
									text_ = ret;
								}
							});
						}
						finally
						{
							SetSoftLabel(softLabels_[type_][0], softLabels_[type_][1], -1, -1);
							formMan_.DrawAllForms();
						}
						return true;
					}
					else
					if (select_ == 1)
					{
						if (java.lang.StringEx.Length(text_) == 0)
						{
							return Push(global::form.SubForm.MakeDialog(BririlinText.LT("ﾆｯｸﾈｰﾑを入力してください")));
						}
						if (java.lang.StringEx.Length(text_.Trim()) == 0)
						{
							return Push(global::form.SubForm.MakeDialog(BririlinText.LT("空白以外で入力してください")));
						}
						if (!FriendData.IsEffectiveRegistName(text_))
						{
							return Push(global::form.SubForm.MakeDialog(BririlinText.LT("利用できない文字があります")));
						}
						// An unchanged name closes the screen with no network call.
						if (text_.Equals(SecureString.ToString(friendData_.friSave_.strs[0])))
						{
							// 同じなら通信しない
							return Pop();
						}

						//. ここで登録通信
						th_ = new java.lang.JThread(delegate
						{
							try
							{
								string teamName = apdat_.GetTeamName(text_);
								// Passes -1 where first registration passes the stored minute. The
								// new name is written to friSave_ string 0 only after the call
								// returns.
								friendData_.CgiRegistFriend(teamName, -1);
								friendData_.friSave_.strs[0] = SecureString.ValueOf(text_);

								apdat_.sysSave_.strs[10] = (SecureString)teamName;

								// セーブを行う
								BririlinBase bririlinBase = BririlinBase.GetInstance();
								bririlinBase.Save();

								Pop();
							}
							catch (Exception e)
							{
								if (Config.PRINT)
								{
									Log.Info(e);
								}
								Push(MakeErrorDialog());
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();
						return true;
					}
				}
				// ｷｬﾝｾﾙ
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else
			if (type_ == TYPE_FRIEND_LIST || type_ == TYPE_FRIEND_MATCH)
			{
				// A one-time event for the friend list, guarded by bit 2 of sysSave_ int 1. The
				// bit is set right after the event fires, and that frame handles no other input.
				if (th_ == null && !BitUtil.Check((int)apdat_.sysSave_.ints[1], 2))
				{
					apdat_.ExecEvent(557, String.Empty + MyFriend.GetInstance().FRIEND_MAX);
					apdat_.sysSave_.ints[1] = (SecureInt)((int)apdat_.sysSave_.ints[1] | 2);
					return true;
				}

				// 領域チェック
				int max = 6;
				// Rows 0..4 are slots and row 5 is the footer. Moving up past a slot beyond
				// FRIEND_MAX jumps to the last valid slot. With FRIEND_MAX 12 on page 2, going up
				// from the footer to row 4 (index 14) lands on row (12 - 1) % 5 = 1.
				if (canvas_.CheckKeyPulse(131072))
				{
					select_ = (select_ - 1 + max) % max;
					if (select_ < FRIEND_LIST_MAX && (page_ * FRIEND_LIST_MAX + select_) >= friendData_.FRIEND_MAX)
					{
						select_ = (friendData_.FRIEND_MAX - 1) % FRIEND_LIST_MAX;
					}
				}
				if (canvas_.CheckKeyPulse(524288))
				{
					// Moving down onto a slot beyond FRIEND_MAX skips straight to the footer row.
					select_ = (select_ + 1 + max) % max;
					if (select_ < FRIEND_LIST_MAX && (page_ * FRIEND_LIST_MAX + select_) >= friendData_.FRIEND_MAX)
					{
						select_ = FRIEND_LIST_MAX;
					}
				}
				// The page count rounds up: FRIEND_MAX 12 gives (12 + 4) / 5 = 3 pages, and key
				// codes 65536 and 262144 wrap through them.
				int max2 = (friendData_.FRIEND_MAX + FRIEND_LIST_MAX - 1) / FRIEND_LIST_MAX;
				if (canvas_.CheckKeyPulse(65536))
				{
					page_ = (page_ - 1 + max2) % max2;
				}
				if (canvas_.CheckKeyPulse(262144))
				{
					page_ = (page_ + 1) % max2;
				}
				// A page change can leave the cursor on a slot past the last friend index, so it
				// is clamped again the same way.
				if (select_ < FRIEND_LIST_MAX && (page_ * FRIEND_LIST_MAX + select_) >= friendData_.FRIEND_MAX)
				{
					select_ = (friendData_.FRIEND_MAX - 1) % FRIEND_LIST_MAX;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Maps the slot to a friend, an application or an empty slot. Draw uses the
					// same mapping, and the two must stay in step.
					if (select_ < FRIEND_LIST_MAX)
					{
						int index = page_ * FRIEND_LIST_MAX + select_;
						system.friend.ui.Friend friend = null;
						bool isVacancy = false;
						
						// When applications are pending and the list has room, one slot shows the
						// first application. With FRIEND_MAX at most 5 it is the last slot.
						// Otherwise it is slot 0 and friends shift down one: with FRIEND_MAX 20,
						// index 3 shows friendList_ element 2.
						if (friendData_.applyList_.Size() > 0 &&
						   (friendData_.friendList_.Size() < friendData_.FRIEND_MAX))
						{
							if (friendData_.FRIEND_MAX <= FRIEND_LIST_MAX)
							{
								if (index == friendData_.FRIEND_MAX - 1)
								{
									isVacancy = true;
								}
								else
								if (index < friendData_.friendList_.Size())
								{
									friend   = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index);
								}
							}
							else
							{
								if (index == 0)
								{
									isVacancy = true;
								}
								else
								if (index - 1 < friendData_.friendList_.Size())
								{
									friend   = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index - 1);
								}
							}
						}
						else
						if (index < friendData_.friendList_.Size())
						{
							friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index);
						}

						// An existing friend opens the remove screen, the application slot opens
						// approval for the first pending application, and any other slot within
						// FRIEND_MAX opens the search screen.
						if (friend != null)
						{
							FriendForm form = new FriendForm(TYPE_REFUSE);
							form.friend_  = friend;
							return Push(form);
						}
						else
						if (isVacancy)
						{
							// 承認
							FriendForm form = new FriendForm(TYPE_APPROVE);
							form.friend_  = (system.friend.ui.Friend)friendData_.applyList_.FirstElement();
							return Push(form);
						}
						else
						if (index < friendData_.FRIEND_MAX)
						{
							return Push(new FriendForm(TYPE_SEARCH));
						}
					}
					else
					{
						// On the footer row, select2_ 0 opens the help screen and 1 opens a mail
						// with the player's ID put into the introduction text. A failure to launch
						// mail shows the error dialog.
						if (select2_ == 0)
						{
							return Push(new FriendForm(TYPE_ABOUT_FRIEND));
						}
						else
						if (select2_ == 1)
						{
							try
							{
								MyFriend myFriend = MyFriend.GetInstance();
								FriendData.ActionSendMail(myFriend.INTRODUCTION_SUBJECT, StringUtil.Replace(myFriend.INTRODUCTION_TEXT, friendData_.GetFriendID()));
							}
							catch (Exception)
							{
								return Push(MakeErrorDialog());
							}
						}
					}
				}
				else
				if (canvas_.CheckKeyPulse(33554432))
				{
					// Key code 33554432 is the match pick. It resolves the slot with the same
					// mapping, except that the application slot gives no friend.
					if (select_ < FRIEND_LIST_MAX)
					{
						int index = page_ * FRIEND_LIST_MAX + select_;
						if (index < friendData_.FRIEND_MAX)
						{
							system.friend.ui.Friend friend = null;
							if (friendData_.applyList_.Size() > 0 &&
							   (friendData_.friendList_.Size() < friendData_.FRIEND_MAX))
							{
								if (friendData_.FRIEND_MAX <= FRIEND_LIST_MAX)
								{
									if (index == friendData_.FRIEND_MAX - 1)
									{
									}
									else
									if (index < friendData_.friendList_.Size())
									{
										friend   = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index);
									}
								}
								else
								{
									if (index == 0)
									{
									}
									else
									if (index - 1 < friendData_.friendList_.Size())
									{
										friend   = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index - 1);
									}
								}
							}
							else
							if (index < friendData_.friendList_.Size())
							{
								friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index);
							}
							if (friend != null)
							{
								// The friend qualifies only if cached arena data exists and both
								// arena codes equal Character.UPLOAD_CODE. Otherwise a not-found
								// message is shown.
								FriendInfo friendInfo = GetFriendInfo(int.Parse((string)friend.friendId_));
								if (friendInfo == null || !friendInfo.ArenaExist_ || 
									friendInfo.ArenaCharaCode_ != Character.UPLOAD_CODE ||
									friendInfo.ArenaPlaneCode_ != Character.UPLOAD_CODE)
								{
									return Push(LT("相手のデータが見つかりません"));
								}
								// Unless MyConfig.ARENA_DEFENSE_DISABLE is set, a friend whose
								// defended time is later than the current clock minus 10800000 is
								// reported as busy.
								if (!cfg.MyConfig.ARENA_DEFENSE_DISABLE && friendInfo.ArenaDefensed_ > ClockTime.GetTime() - 10800000L)
								{
									return Push(LT("相手が他のチームと対戦中です"));
								}
								// Returns the chosen friend's ID to the form below through Pop.
								return Pop(friendInfo.FriendId);
							}
						}
					}
				}
				else
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
				else
				if (apdat_.IsPushSoftLabel(33))
				{
					// Soft label 33 on the list opens rename.
					return Push(new FriendForm(TYPE_RENAME));
				}
			}
			else
			if (type_ == TYPE_SEARCH)
			{
				// 領域チェック
				int max = 2;
				if (canvas_.CheckKeyPulse(131072))
				{
					select_ = (select_ - 1 + max) % max;
				}
				if (canvas_.CheckKeyPulse(524288))
				{
					select_ = (select_ + 1) % max;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// A nonzero select2_ means the ID box was touched, which is routed here
					// through SetTouchValue. It is reset first, so a failed mail launch does not
					// repeat on the next confirm.
					if (select2_ != 0)
					{
						select2_ = 0;
						try
						{
							string friendId = friendData_.GetFriendID();
							MyFriend myFriend = MyFriend.GetInstance();
							FriendData.ActionSendMail(myFriend.INTRODUCTION_SUBJECT, StringUtil.Replace(myFriend.INTRODUCTION_TEXT, friendId));
						}
						catch (Exception)
						{
							return Push(MakeErrorDialog());
						}
					}
					else
					if (select_ == 0)
					{
						SetSoftLabel(string.Empty, string.Empty, null, null);
						canvas_.UpdateSoftLabel();
						try
						{
							// The ID panel takes up to 9 characters. As with the nickname panel,
							// an empty result keeps the previous text_.
							system.panel.InputPanel panel = new system.panel.InputPanel(BririlinText.LT("フレンドのID"), text_, 9, 0, BririlinText.LT("フレンドのID ").Trim());
							panel.Show(canvas_, delegate(string ret)
							{
								if (ret != null && java.lang.StringEx.Length(ret) > 0)
								{
									text_ = ret;
								}
							});
						}
						finally
						{
							SetSoftLabel(softLabels_[type_][0], softLabels_[type_][1], -1, -1);
							formMan_.DrawAllForms();
						}
						return true;
					}
					else
					if (select_ == 1)
					{
						// idチェック
						text2_ = text_;
						// Commas are stripped so an ID typed in the grouped form the screen
						// displays ("1,234,567") matches the plain ID.
						text2_ = StringUtil.Replace(text2_, ",", string.Empty);
						if (java.lang.StringEx.Length(text2_) == 0)
						{
							return Push(global::form.SubForm.MakeDialog(BririlinText.LT("フレンドIDを入力してください")));
						}
						// Searching for the player's own ID is refused before any network call.
						if (text2_.Equals(friendData_.GetFriendID()))
						{
							return Push(global::form.SubForm.MakeDialog(BririlinText.LT("自分以外のフレンドIDを\n入力してください")));
						}

						//. ここで申請通信
						th_ = new java.lang.JThread(delegate
						{
							try
							{
								// The thread looks up the friend, refreshes that friend's cached
								// FriendInfo so the apply screen can show rank and leader, and
								// then pushes the apply screen. Errors use the server's text from
								// Http.PopErrorText.
								system.friend.ui.Friend friend = friendData_.CgiSearchFriend(text2_);
								UpdateFriendInfo(friend);
								FriendForm form = new FriendForm(TYPE_APPLY);
								form.friend_ = friend;
								Push(form);
							}
							catch (Exception e)
							{
								if (Config.PRINT)
								{
									Log.Info(e);
								}
								Push(MakeErrorDialog(Http.PopErrorText(), null));
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();
						return true;
					}
				}
				// ｷｬﾝｾﾙ
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else
			if (type_ == TYPE_APPLY)
			{
				// 領域チェック
				int max = 2;
				// On the apply screen the two buttons sit side by side, so key codes 65536 and
				// 262144 move between them.
				if (canvas_.CheckKeyPulse(65536))
				{
					select_ = (select_ - 1 + max) % max;
				}
				if (canvas_.CheckKeyPulse(262144))
				{
					select_ = (select_ + 1) % max;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Sends the application in a thread. On success it pushes the confirmation and
					// closes this screen. On failure it shows the server's text, with the friend's
					// display name passed as the replacement argument.
					if (select_ == 0)
					{
						//. ここで申請通信
						th_ = new java.lang.JThread(delegate
						{
							try
							{
								friendData_.CgiApplyFriend(SecureString.ToString(friend_.friendId_));
								FriendForm form = new FriendForm(TYPE_APPLY_CONFIRM);
								form.friend_ = friend_;
								Push(form);
								Pop();
							}
							catch (Exception e)
							{
								if (Config.PRINT)
								{
									Log.Info(e);
								}
								Push(MakeErrorDialog(Http.PopErrorText(), SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend_.name_))));
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();
						return true;
					}
					else
					{
						return Pop();
					}
				}
				// ｷｬﾝｾﾙ
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else
			if (type_ == TYPE_APPLY_CONFIRM)
			{
				// 領域チェック
				int max = 2;
				if (canvas_.CheckKeyPulse(65536))
				{
					select_ = (select_ - 1 + max) % max;
				}
				if (canvas_.CheckKeyPulse(262144))
				{
					select_ = (select_ + 1) % max;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 0)
					{
						// メール起動するだけ
						MyFriend myFriend = MyFriend.GetInstance();
						// Only launches the mail app with the apply-introduction text. The
						// confirmation screen stays open.
						FriendData.ActionSendMail(myFriend.INTRODUCTION_APPLY_SUBJECT, myFriend.INTRODUCTION_APPLY_TEXT);
					}
					else
					{
						// 完了
						return Pop();
					}
				}
				// ｷｬﾝｾﾙ
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else
			if (type_ == TYPE_APPROVE)
			{
				// next_ is set only by this screen's own approve or refuse actions, so it being
				// non-null means one of those screens has just finished.
				if (next_ != null)
				{
					// After a refusal the list was already refreshed by the refuse thread. The
					// next pending application is shown, or the screen closes when none are left.
					if (next_.type_ == TYPE_REFUSE)
					{
						// 拒否
						if (friendData_.applyList_.Size() > 0)
						{
							friend_ = (system.friend.ui.Friend)friendData_.applyList_.FirstElement();
						}
						else
						{
							return Pop();
						}
					}
					else
					{
						// After an approval the lists are refreshed in a thread, which moves to
						// the next application or pops the screen.
						th_ = new java.lang.JThread(delegate
						{
							try
							{
								friendData_.RefreshFriendList();
								if (friendData_.applyList_.Size() > 0)
								{
									friend_ = (system.friend.ui.Friend)friendData_.applyList_.FirstElement();
								}
								else
								{
									Pop();
								}
							}
							catch (Exception e)
							{
								if (Config.PRINT)
								{
									Log.Info(e);
								}
								Push(MakeErrorDialog(Http.PopErrorText(), null));
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();
						// This check runs right after the thread starts, on the list as it was
						// before the refresh.
						if (friendData_.applyList_.Size() == 0)
						{
							return Pop();
						}
					}
					// Clearing next_ stops this handling from running again on the next frame.
					next_ = null;
					return true;
				}
				// 領域チェック
				int max = 2;
				if (canvas_.CheckKeyPulse(65536))
				{
					select_ = (select_ - 1 + max) % max;
				}
				if (canvas_.CheckKeyPulse(262144))
				{
					select_ = (select_ + 1) % max;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 0)
					{
						//. ここで承認通信
						th_ = new java.lang.JThread(delegate
						{
							try
							{
								// Approval is sent first. Only after it succeeds is next_ set and
								// the result animation pushed, so next_ is non-null only for
								// completed approvals or for refusals.
								friendData_.CgiApproveFriend(SecureString.ToString(friend_.friendId_));
								next_ = new FriendForm(TYPE_APPROVE2);
								next_.friend_ = friend_;
								Push(next_);
							}
							catch (Exception e)
							{
								if (Config.PRINT)
								{
									Log.Info(e);
								}
								Push(MakeErrorDialog(Http.PopErrorText(), SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend_.name_))));
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();
						return true;
					}
					else
					{
						// Refusing goes through the shared remove screen. next_ records it so this
						// screen knows to advance when that screen returns.
						next_ = new FriendForm(TYPE_REFUSE);
						next_.friend_ = friend_;
						return Push(next_);
					}
				}
				// ｷｬﾝｾﾙ
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else
			if (type_ == TYPE_APPROVE2)
			{
				// The approval result screen ignores input until frame 24. After that, confirm or
				// soft label 3 closes it.
				frame_ = (frame_ + 1) % int.MaxValue;
				if (frame_ >= PLAY_BONUS_END_FRAME)
				{
					apdat_.resCom_.seb[42].Frame();
					bool flag = false;
					if (canvas_.CheckKeyPulse(1048576))
					{
						flag = true;
					}
					if (apdat_.IsPushSoftLabel(3))
					{
						flag = true;
					}
					if (flag)
					{
						return Pop();
					}
				}
			}
			else
			if (type_ == TYPE_REFUSE)
			{
				// 領域チェック 拒否し１つ詰める為
				int max = 2;
				if (canvas_.CheckKeyPulse(65536))
				{
					select_ = (select_ - 1 + max) % max;
				}
				if (canvas_.CheckKeyPulse(262144))
				{
					select_ = (select_ + 1) % max;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 0)
					{
						// state_ 3 is treated as an existing friend: a second confirmation screen
						// (REFUSE2) is pushed instead of refusing at once. The label "削除する" in
						// Draw follows the same test.
						if (friend_.state_.Get() == 3)
						{
							FriendForm form = new FriendForm(TYPE_REFUSE2);
							form.friend_ = friend_;
							Push(form);
						}
						else
						{
							//. 拒否する
							th_ = new java.lang.JThread(delegate
							{
								try
								{
									friendData_.CgiRefuseFriend(SecureString.ToString(friend_.friendId_));
									friendData_.RefreshFriendList();
									Pop();
								}
								catch (Exception e)
								{
									if (Config.PRINT)
									{
										Log.Info(e);
									}
									Push(MakeErrorDialog(Http.PopErrorText(), SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend_.name_))));
								}
								finally
								{
									th_ = null;
								}
							});
							th_.Start();
							return true;
						}
					}
					// Reached after REFUSE2 is pushed or when the second button is chosen. This
					// remove screen closes itself either way.
					return Pop();
				}
				// ｷｬﾝｾﾙ
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else
			if (type_ == TYPE_REFUSE2)
			{
				// 領域チェック 拒否し１つ詰める為
				int max = 2;
				if (canvas_.CheckKeyPulse(65536))
				{
					select_ = (select_ - 1 + max) % max;
				}
				if (canvas_.CheckKeyPulse(262144))
				{
					select_ = (select_ + 1) % max;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 0)
					{
						//. 拒否する
						th_ = new java.lang.JThread(delegate
						{
							try
							{
								// Removes the friend, refreshes the lists and closes. A failure
								// shows the server's text with the friend's display name.
								friendData_.CgiRefuseFriend(SecureString.ToString(friend_.friendId_));
								friendData_.RefreshFriendList();
								Pop();
							}
							catch (Exception e)
							{
								if (Config.PRINT)
								{
									Log.Info(e);
								}
								Push(MakeErrorDialog(Http.PopErrorText(), SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend_.name_))));
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();
						return true;
					}
					else
					{
						return Pop();
					}
				}
				// ｷｬﾝｾﾙ
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else
			if (type_ == TYPE_ERROR_MSG)
			{
				// The error screen animates its close marker and closes on confirm or soft label
				// 3.
				apdat_.resCom_.seb[42].Frame();

				// 領域チェック
				if (canvas_.CheckKeyPulse(1048576))
				{
					return Pop();
				}
				// ｷｬﾝｾﾙ
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else
			if (type_ == TYPE_ABOUT_FRIEND)
			{
				// Closes on soft label 3 or key code 1048576, whichever IsPushSoftLabel reports.
				if (apdat_.IsPushSoftLabel(3, 1048576))
				{
					return Pop();
				}
			}
			else
			if (type_ == TYPE_NEW_FRIEND_BONUS1)
			{
				// The first new-friend bonus screen redraws the forms behind it every frame, so
				// its overlay sits on a live background. Input is accepted from frame 24.
				frame_ = (frame_ + 1) % int.MaxValue;
				formMan_.DrawAllForms();  // ボーナス絵を見るために背後の描画関数を読む
				if (frame_ >= PLAY_BONUS_END_FRAME)
				{
					bool isPop = false;
					bool isFriend = false;
					int max = 1;
					// While save slot 115 is below NEWFRIEND_BONUS_MAX there are two buttons,
					// accept and later. At the cap only the single acknowledge button exists, so
					// max 1 pins the cursor at 0.
					if ((int)apdat_.save_.ints[115] < NEWFRIEND_BONUS_MAX)
					{
						max = 2;
					}
					if (canvas_.CheckKeyRepeat(65536))
					{
						select_ = (select_ - 1 + max) % max;
					}
					else
					if (canvas_.CheckKeyRepeat(262144))
					{
						select_ = (select_ + 1 + max) % max;
					}
					else
					if (canvas_.CheckKeyPulse(1048576))
					{
						// Confirming on row 0 accepts. At the cap row 0 is the acknowledge button,
						// so it also takes the accept path.
						if (select_ == 0)
						{
							isFriend = true;
						}
						isPop = true;
					}

					// スキップ
					if (apdat_.IsPushSoftLabel(3))
					{
						isPop = true;
					}
					if (isPop)
					{
						// Accepting queues three talk messages and one BONUS2 screen per new
						// friend. Each BONUS2 screen pays its own bonus.
						if (isFriend)
						{
							Push(global::form.SubForm.MakeTalkForm(0, BririlinText.LT("おめでとうございます!<br>新しい<co=60,100,200>フレンド</co>が登録されボーナスが入りました!"), string.Empty));
							Push(global::form.SubForm.MakeTalkForm(0, BririlinText.LT("一緒にプレイしていれば今後もボーナスが入っていきますよ!"), string.Empty));
							Push(global::form.SubForm.MakeTalkForm(0, BririlinText.LT("ちなみに<co=255,0,0>アプリは削除しないで</co>下さいね。削除するとフレンドが全部消えて戻せなくなってしまいます。"), string.Empty));
							for (int i = 0; i < friendData_.newFriendList_.Size(); i++)
							{
								FriendForm form = new FriendForm(TYPE_NEW_FRIEND_BONUS2);
								form.friend_ = (system.friend.ui.Friend)friendData_.newFriendList_.ElementAt(i);
								Push(form);
							}
						}
						else
						{
							// Declining or skipping sets alreadyCheckNewFriendBonus_, so this
							// notice is not raised again, and no bonus is paid.
							friendData_.alreadyCheckNewFriendBonus_ = true;	// 遊ばずに消した場合お知らせしない。
						}
						return Pop();
					}
				}
			}
			else
			if (type_ == TYPE_NEW_FRIEND_BONUS2)
			{
				// Each per-friend bonus screen accepts input from frame 50. Before that, confirm
				// jumps frame_ straight to 50.
				frame_ = (frame_ + 1) % int.MaxValue;
				formMan_.DrawAllForms();  // ボーナス絵を見るために背後の描画関数を読む
				if (frame_ >= PLAY_BONUS2_END_FRAME)
				{
					apdat_.resCom_.seb[42].Frame();
					bool isPop = false;
					// スキップ
					if (canvas_.CheckKeyPulse(1048576))
					{
						isPop = true;
					}
					if (apdat_.IsPushSoftLabel(3))
					{
						isPop = true;
					}
					if (isPop)
					{
						// The bonus is paid and slot 115 incremented only below the cap. For
						// example, at 39 one more is paid and the count reaches 40, after which
						// later screens pay nothing.
						if ((int)apdat_.save_.ints[115] < NEWFRIEND_BONUS_MAX)
						{
							MyFriend myFriend = MyFriend.GetInstance();
							myFriend.PlayBonus(friendData_.PLAY_NEW_FRIEND_BONUS);
							apdat_.save_.ints[115]++;
						}
						// The friend is removed from newFriendList_ whether or not a bonus was
						// paid, so each new friend is reported once.
						friendData_.newFriendList_.RemoveElement(this.friend_);

						try
						{
							// セーブを行う
							BririlinBase bririlinBase = BririlinBase.GetInstance();
							// A failed save is only logged. The screen still closes, and the paid
							// bonus stays in memory.
							bririlinBase.SaveAll();
						}
						catch (Exception e)
						{
							if (Config.PRINT)
							{
								Log.Info(e);
							}
						}

						return Pop();
					}
				}
				else
				{
					// スキップ
					if (canvas_.CheckKeyPulse(1048576))
					{
						frame_ = PLAY_BONUS2_END_FRAME;
					}
				}
			}
			else
			if (type_ == TYPE_INVITATION_BONUS)
			{
				// The invitation bonus screen uses the same timing as BONUS2. On close it pays
				// slot 154 (the number of launches shown) times GetFriendInviteBonus, then zeroes
				// the slot so the bonus is not paid twice.
				frame_ = (frame_ + 1) % int.MaxValue;
				formMan_.DrawAllForms();  // ボーナス絵を見るために背後の描画関数を読む
				if (frame_ >= PLAY_BONUS2_END_FRAME)
				{
					apdat_.resCom_.seb[42].Frame();
					bool isPop = false;
					// スキップ
					if (canvas_.CheckKeyPulse(1048576))
					{
						isPop = true;
					}
					if (apdat_.IsPushSoftLabel(3))
					{
						isPop = true;
					}
					if (isPop)
					{
						MyFriend myFriend = MyFriend.GetInstance();
						myFriend.PlayBonus((int)apdat_.save_.ints[154] * apdat_.GetFriendInviteBonus());
						apdat_.save_.ints[154] = new SecureInt(0);

						try
						{
							// セーブを行う
							BririlinBase bririlinBase = BririlinBase.GetInstance();
							bririlinBase.SaveAll();
						}
						catch (Exception e)
						{
							if (Config.PRINT)
							{
								Log.Info(e);
							}
						}

						return Pop();
					}
				}
				else
				{
					// スキップ
					if (canvas_.CheckKeyPulse(1048576))
					{
						frame_ = PLAY_BONUS2_END_FRAME;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Centres a 240x240 drawing area in the game view. Exceptions from the per-type drawing
		/// are logged only when Config.PRINT is set and are otherwise swallowed. The origin reset
		/// and EndWindow in finally always run, so the view is left balanced.
		/// </summary>
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			view_.BeginWindow(g);

			g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2);

			try
			{
				_draw(g);
			}
			catch (Exception e)
			{
				if (Config.PRINT)
				{
					Log.Info(e);
				}
				if (Config.PRINT)
				{
					Log.Info("type_" + type_, (Exception)null);
				}
			}
			finally
			{
				g.SetOrigin(0, 0);
				view_.EndWindow();
			}

		}

		/// <summary>
		/// Draws only while the form is active. Coordinates are in the centred 240-wide space, so
		/// 120 is the horizontal centre used by most centred strings.
		/// </summary>
		public void _draw(Graphics g)
		{
			if (!Active())
			{
				return;
			}

			// A nonzero save slot 8 makes the bonus screens dim the whole view first. A null save_
			// counts as zero.
			bool isLuck = false;
			if (apdat_.save_ != null)
			{
				isLuck = (int)apdat_.save_.ints[8] != 0;
			}

			ResourceManager res = resFriend_;

			// While a network thread runs, only the connecting indicator is drawn.
			if (th_ != null)
			{
				ConnectForm.DrawConnect(g);
				return;
			}
			else
			if (type_ == TYPE_INPUT_NAME)
			{
				// Nickname panel: a 216x128 box at (12, 60) with a gradient body, a touchable
				// input field and an OK button. The touch IDs 131072 and 131073 both belong to the
				// 0x20000 group that SetTouchValue routes into select_.
				int x = 12;
				int y = 60;
				int width  = 216;
				int height = 128;
				FillRect2(g, x, y, width, height, Graphics.GetColorOfRGB(149, 149, 171), Graphics.GetColorOfRGB(204, 206, 241));
				
				DrawGradation(g, x + 2, y + 2, 0, 0, width - 4, height - 4, 1, 125, 255, 107, 220, 255);
				
				// ゲームの前にニックネームを入力してね
				g.SetColor(Graphics.GetColorOfRGB(164, 168, 178));
				g.DrawString(BririlinText.LT("ゲームの前に"),  120, y + 10, 2);
				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(BririlinText.LT("あなたのﾆｯｸﾈｰﾑを入力してね"),  120, y + 28, 2);
				
				// ﾆｯｸﾈｰﾑ入力
				FillRect2(g, x + 24, y + 47, 171, 24, Graphics.GetColorOfRGB(184, 184, 184), Graphics.GetColorOfRGB(255, 255, 255));
				g.SetColor(166, 167, 179);
				string str = BririlinText.LT("ここをタッチ");
				if (text_ != null && java.lang.StringEx.Length(text_) > 0)
				{
					str = text_;
				}
				g.DrawString(str,  120, y + 53, 2);
				// Touching the field reports through the 0x20000 touch group, which SetTouchValue
				// writes into select_.
				global::surface.GameView.AddTouch(g, 3, x + 24, y + 47, 171, 24, 131072, TouchOption.Create().Margin(5, 5, 10, 10));
				if (select_ == 0)
				{
					apdat_.resCom_.seb[1].Draw(g, x + 24 + 171, y + 47 + 12, apdat_.resCom_.img, -1);
				}

				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(BririlinText.LT("※あとで変更できます※"),  120, y + 77, 2);

				// OK
				g.SetColor(Graphics.GetColorOfRGB(70, 70, 70));
				int[] ret_area = DrawCommand(g, BririlinText.LT("OK"), 120, y + height - 25, 2, true, 20, select_ == 1);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131073, TouchOption.Create().Margin(40, 40, 10, 20));

				// 人影
				resFriend_.seb[2].DrawFrame(g, x + 142, y + 109, resFriend_.img, 0, -1);
			}
			else
			if (type_ == TYPE_RENAME)
			{
				int x = 12;
				int y = 60;
				int width  = 216;
				int height = 128;
				FillRect2(g, x, y, width, height, Graphics.GetColorOfRGB(149, 149, 171), Graphics.GetColorOfRGB(204, 206, 241));
				
				DrawGradation(g, x + 2, y + 2, 0, 0, width - 4, height - 4, 1, 125, 255, 107, 220, 255);
				
				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(BririlinText.LT("新しいﾁｰﾑ名を入力してね"),  120, y + 28, 2);
				
				// ﾆｯｸﾈｰﾑ入力
				FillRect2(g, x + 24, y + 47, 171, 24, Graphics.GetColorOfRGB(184, 184, 184), Graphics.GetColorOfRGB(255, 255, 255));
				g.SetColor(166, 167, 179);
				string str = BririlinText.LT("ここをタッチ");
				if (text_ != null && java.lang.StringEx.Length(text_) > 0)
				{
					str = text_;
				}
				g.DrawString(str,  120, y + 53, 2);
				global::surface.GameView.AddTouch(g, 3, x + 24, y + 47, 171, 24, 131072, TouchOption.Create().Margin(5, 5, 10, 10));
				if (select_ == 0)
				{
					apdat_.resCom_.seb[1].Draw(g, x + 24 + 171, y + 47 + 12, apdat_.resCom_.img, -1);
				}

				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(BririlinText.LT("※あとで変更できます※"),  120, y + 77, 2);

				// OK
				g.SetColor(Graphics.GetColorOfRGB(70, 70, 70));
				int[] ret_area = DrawCommand(g, BririlinText.LT("OK"), 120, y + height - 25, 2, true, 20, select_ == 1);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131073, TouchOption.Create().Margin(40, 40, 10, 20));
				
				// 人影
				resFriend_.seb[2].DrawFrame(g, x + 142, y + 109, resFriend_.img, 0, -1);
			}
			else
			if (type_ == TYPE_FRIEND_LIST || type_ == TYPE_FRIEND_MATCH)
			{
				// The friend-list window is drawn with page arrows only when there is more than
				// one page. The returned get array gives the edges the layout uses: get[9] left,
				// get[7] right, get[6] body top, get[0] and get[8] header and footer references,
				// get[10] inner width.
				int x = 230;
				int y = 247;
				int pmax = (friendData_.FRIEND_MAX + FRIEND_LIST_MAX-1) / FRIEND_LIST_MAX;
				string name = (string)friendData_.friSave_.strs[0];
				int[] get = null;
				if (pmax > 1)
				{
					get = DrawWindow(g, x, y, name, 4, 44, 21, 4, page_, pmax);
				}
				else
				{
					get = DrawWindow(g, x, y, name, 4, 44, 21, 4);
				}
				// The header box spans from just below get[0] to just above the body top get[6].
				int fy = GetBoxHeaderY(get[6]);
				int yy = get[6] + 6;
				int ey = get[0] + 6;
				int yh = get[6] - 1 - ey;
				{
					apdat_.DrawBox(g, get[9], ey, get[7], ey + yh);
					g.PushFont(10);
					// リーダ
					if (leader_ != null)
					{
						// The leader stands at the right of the header, and the body frame follows
						// loopCounter_ so the figure animates.
						apdat_.DrawHuman(g, get[7] - 17, ey + yh - 4, 3, apdat_.GetBodyFrame(3, loopCounter_), leader_, 0, 0, -1);
					}
					
					int fey = ey + 7;
					// ランク
					apdat_.resGame_.DrawSeb(g, get[9] + 10, fey, 10, 1);
					if (teamRank_ != -1)
					{
						apdat_.DrawNumImage(g, 83, teamRank_, get[9] + 10 + 9, fey + 14 - 1, 0, 2);
					}
					g.SetColor(60, 100, 200);
					g.DrawString(LT("あなたのID"),  get[9] + 45, fey);
					string str = friendData_.GetFriendID();
					string friendId = string.Empty;
					try
					{
						// コンマ区切り
						for (int i = java.lang.StringEx.Length(str)-1; i >= 0; i--)
						{
							// Builds the grouped ID from the last digit backwards, putting a comma
							// before every third digit counted from the right. "1234567" becomes
							// "1,234,567". Any exception leaves the ID blank.
							friendId = java.lang.StringEx.SubstringJ(str, i, i+1) + friendId;
							int j = java.lang.StringEx.Length(str) - 1 - i;
							if (i != 0 && (j % 3 == 2))
							{
								friendId = "," + friendId;
							}
						}
					}
					catch (Exception)
					{
						friendId = string.Empty;
					}
					
					g.SetColor(30, 30, 30);
					g.DrawString(friendId, get[7] - 40, fey, 4);

					fey += 14;
					g.SetColor(60, 100, 200);
					g.DrawString(LT("プレイ評価"),  get[9] + 45, fey);

					g.SetColor(30, 30, 30);
					g.DrawString(Comma(apdat_.GetHighScore()) + "pt", get[7] - 40, fey, 4);
					g.PopFont();
				}

				// フレンド
				yy = get[6] + 3;
				int xx = get[9] + 10 + 10;
				int xx2 = 120;
				int xx3 = get[7] - 10;

				g.PushFont(10);
				// Draws five 32-pixel rows. Rows whose index reaches FRIEND_MAX draw nothing and
				// register no touch, but still advance yy.
				for (int i = 0; i < FRIEND_LIST_MAX; i++)
				{
					int index = page_ * FRIEND_LIST_MAX + i;
					if (index < friendData_.FRIEND_MAX)
					{
						system.friend.ui.Friend friend = null;
						bool isVacancy = false;
						
						// The same slot mapping as the key handling in _update: pending
						// applications with room in the list reserve one slot, either the last or
						// the first depending on FRIEND_MAX.
						if (friendData_.applyList_.Size() > 0 &&
						   (friendData_.friendList_.Size() < friendData_.FRIEND_MAX))
						{
							if (friendData_.FRIEND_MAX <= FRIEND_LIST_MAX)
							{
								if (index == friendData_.FRIEND_MAX - 1)
								{
									isVacancy = true;
								}
								else
								if (index < friendData_.friendList_.Size())
								{
									friend   = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index);
								}
							}
							else
							{
								if (index == 0)
								{
									isVacancy = true;
								}
								else
								if (index - 1 < friendData_.friendList_.Size())
								{
									friend   = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index - 1);
								}
							}
						}
						else
						if (index < friendData_.friendList_.Size())
						{
							friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(index);
						}
						
						int head = yy + 3;
						int mid  = yy + 17;
						int mid2 = yy + 10;
						int y2 = xx + 20;

						if (friend != null)
						{
							// 友達で既にある場合
							FillRect2(g, get[9] + 3, yy, get[10] - 7, 32, Graphics.GetColorOfRGB(31, 80, 75), Graphics.GetColorOfRGB(255, 255, 255));
							
							// Uses cached FriendInfo only. A friend with no cache entry shows the
							// first area and no leader, rank or points.
							FriendInfo friendInfo = GetFriendInfo(int.Parse((string)friend.friendId_));
							data.Character crew = friendInfo == null ? null : friendInfo.Leader;
							global::data.AreaData area;
							if (friendInfo != null)
							{
								area = friendInfo.GetArea();
							}
							else
							{
								area = apdat_.areaData_[0];
							}

							// 旗
							if (area != null)
							{
								// The area flag sprite is tiled across the row in steps of the
								// sprite width. The last tile is narrowed to the space left and
								// scaled to the 30-pixel row height. A half-transparent white
								// overlay is then drawn on top.
								int aFlagX = get[9] + 4;
								int aFlagY = yy + 1;
								int aFlagWidth = get[10] - 9;
								int aFlagHeight = 30;
								int[] aFlagSprite = apdat_.resCom_.seb[141].GetSprite(area.icon_, 0);
								int aFlagCycle = aFlagSprite[4];
								int aFlagHeightImage = aFlagSprite[5];
								for (int i2 = 0; i2 < aFlagWidth; i2 += aFlagCycle)
								{
									int aFlagDrawWidth = AppData.ClampMax(aFlagCycle, aFlagWidth - i2);
									g.DrawScaledImage(apdat_.resCom_.img[aFlagSprite[1]], aFlagX + i2, aFlagY, aFlagDrawWidth, aFlagHeight, aFlagSprite[2], aFlagSprite[3], aFlagDrawWidth, aFlagHeightImage);
								}
								FillRect2(g, get[9] + 3, yy, get[10] - 7, 32, Graphics.GetColorOfRGB(31, 80, 75), Graphics.GetColorOfRGB(255, 255, 255, 100));
							}
							// リーダ
							if (crew != null)
							{
								apdat_.DrawHuman(g, get[9] + 22, yy + 30, 2, apdat_.GetBodyFrame(2, loopCounter_), crew, 0, 0, -1);
							}
							g.SetColor(COLOR_BLACK);
							// ﾆｯｸﾈｰﾑ
							g.DrawString(BririlinText.LT("<0>さん", SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend.name_))),  y2, head + 1, 1);
							// スコアとランクの表示
							{
								// Arena score and rank are drawn at 0.84 scale. PopMatrix restores
								// the scale before the name and area lines.
								g.PushMatrix(Matrix.Scale(0.84f, 0.84f, 0f, 0f));
								if (friendInfo != null && friendInfo.ArenaExist_)
								{
									int time1 = get[7] - 54;
									apdat_.resCom_.DrawSeb(g, time1 - 35, head + 2 - 2, 223);
									apdat_.DrawNumImage(g, 224, friendInfo.ArenaScore_, time1, head + 2, 0, 4);
								}
								apdat_.resGame_.DrawSeb(g, xx3 - 38, head + 3, 10, 1);
								if (friendInfo != null)
								{
									apdat_.DrawNumImage(g, 83, friendInfo.Rank, xx3, head + 3 - 1, 0, 4);
								}
								g.PopMatrix();
							}
							g.SetColor(60, 100, 200);
							if (area != null)
							{
								g.DrawString(area.name_, y2, mid + 1);
							}
							if (type_ == TYPE_FRIEND_MATCH)
							{
								// The battle button is enabled only under the same arena and
								// defended-time conditions that _update checks before returning a
								// pick.
								bool enabled = (friendInfo != null && friendInfo.ArenaExist_ && friendInfo.ArenaCharaCode_ == Character.UPLOAD_CODE && friendInfo.ArenaPlaneCode_ == Character.UPLOAD_CODE) && (cfg.MyConfig.ARENA_DEFENSE_DISABLE || friendInfo.ArenaDefensed_ <= ClockTime.GetTime() - 10800000L);
								// Touch ID 131072 | i uses the row number as the low bits, and the
								// Keys option binds the button to key code 33554432, the match
								// pick in _update.
								bool pushed = view_.CheckTouch(5, 131072 | i);
								int[] fud = global::form.SubForm.DrawButton(g, LT("対戦する"), xx3, mid - 1, res_.seb[3], enabled ? 2 : 0, 45, pushed, 4);
								global::surface.GameView.AddTouch(g, 5, fud[0], fud[1], fud[2], fud[3], 131072 | i, TouchOption.Create(4).Keys(33554432));
							}
							else
							if (friendInfo != null)
							{
								g.SetColor(30, 30, 30);
								g.DrawString(Comma(friendInfo.PlayPoint) + "pt", xx3, mid + 2, 4);
							}
						}
						else
						if (isVacancy)
						{
							// フレンドの申請
							FillRect2(g, get[9] + 3, yy, get[10] - 7, 32, Graphics.GetColorOfRGB(31, 80, 75), Graphics.GetColorOfRGB(255, 255, 255));

							// The application slot always shows the first pending application,
							// plus a count of the other pending ones when more than one is
							// waiting.
							friend = (system.friend.ui.Friend)friendData_.applyList_.FirstElement();
							FriendInfo friendInfo = GetFriendInfo(int.Parse((string)friend.friendId_));
							data.Character crew = friendInfo == null ? null : friendInfo.Leader;
							if (crew != null)
							{
								apdat_.DrawHuman(g, get[9] + 22, yy + 30, 2, apdat_.GetBodyFrame(2, loopCounter_), crew, 0, 0, -1);
							}
							g.SetColor(COLOR_BLACK);
							// ﾆｯｸﾈｰﾑ
							g.DrawString(LF("10,,+1"), BririlinText.LT("<0>さん", SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend.name_))),  y2, head + 1, 1);
							// スコアとランクの表示
							{
								g.PushMatrix(Matrix.Scale(0.84f, 0.84f, 0f, 0f));
								if (friendInfo != null && friendInfo.ArenaExist_)
								{
									int time1 = get[7] - 54;
									apdat_.resCom_.DrawSeb(g, time1 - 35, head + 2 - 2, 223);
									apdat_.DrawNumImage(g, 224, friendInfo.ArenaScore_, time1, head + 2, 0, 4);
								}
								apdat_.resGame_.DrawSeb(g, xx3 - 38, head + 3, 10, 1);
								if (friendInfo != null)
								{
									apdat_.DrawNumImage(g, 83, friendInfo.Rank, xx3, head + 3 - 1, 0, 4);
								}
								g.PopMatrix();
							}
							g.DrawString(LF("10,,+1"), BririlinText.LT("から申請があります。"),  y2, mid + 1, 1);
							if (friendData_.applyList_.Size() - 1 > 0)
							{
								g.DrawString(LF("10,,+1"), BririlinText.LT("他<0>件", friendData_.applyList_.Size() - 1),  xx3, mid + 1, 4);
							}
						}
						else
						{
							// 友達を探しましょう
							FillRect2(g, get[9] + 3, yy, get[10] - 7, 32, Graphics.GetColorOfRGB(31, 80, 75), Graphics.GetColorOfRGB(89, 167, 153));

							g.SetColor(COLOR_WHITE);
							g.DrawString(LF("10,,+1"), BririlinText.LT("フレンドを探す"),  xx2, mid2, 2);
						}
						// 矢印
						if (Active() && i == select_)
						{
							// The cursor arrow follows select_ only while the form is active, so a
							// covered list shows no arrow.
							apdat_.resCom_.seb[1].Draw(g, get[9] + 3 + get[10] - 7 + 5, yy + 14, apdat_.resCom_.img, -1);
						}
						// Every drawn row registers touch value 131072 | i, so a tap selects row i
						// through SetTouchValue.
						global::surface.GameView.AddTouch(g, 3, get[9] + 3, yy, get[10] - 7, 32, 131072 | i, TouchOption.Create().Margin(5, 5, 0, 0));
					}
					yy += 32;
				}
				g.PopFont();

				// ﾌﾚﾝﾄﾞ説明
				// IDを教える
				int x21 = get[9] + get[10] / 3 - 16;
				// The two footer buttons sit at one and two thirds of the inner width, pulled 16
				// pixels apart.
				int x22 = get[9] + get[10] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				fy = GetBoxFooterY(get[8]);
				int[] ret_area;
				// Both footer buttons highlight only when select_ is on the footer row (5), with
				// select2_ choosing which one.
				ret_area = DrawCommand(g, BririlinText.LT("ﾌﾚﾝﾄﾞ説明"), x21, fy, 2, select_ == 5 && select2_ == 0, 10, select_ == 5 && select2_ == 0);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131077, TouchOption.Create().Margin(20, 20, 10, 10));
				ret_area = DrawCommand(g, BririlinText.LT("IDを教える"), x22, fy, 2, select_ == 5 && select2_ == 1, 10, select_ == 5 && select2_ == 1);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131078, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else
			if (type_ == TYPE_SEARCH)
			{
				int x = 12;
				int y = 60;
				int width  = 216;
				int height = 128;
				FillRect2(g, x, y, width, height, Graphics.GetColorOfRGB(149, 149, 171), Graphics.GetColorOfRGB(204, 206, 241));
				
				DrawGradation(g, x + 2, y + 2, 0, 0, width - 4, height - 4, 1, 125, 255, 107, 220, 255);
				
				// あなたのIDはこちら
				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(BririlinText.LT("あなたのIDはこちら(ﾀｯﾁしてね)"),  120, y + 10, 2);
				// ﾌﾚﾝﾄﾞなIDを表示
				FillRect2(g, x + 24, y + 25, 171, 24, Graphics.GetColorOfRGB(106, 106, 106), Graphics.GetColorOfRGB(152, 152, 152));
				g.SetColor(COLOR_WHITE);
				string str = friendData_.GetFriendID();
				string friendId = string.Empty;
				try
				{
					// コンマ区切り
					for (int i = java.lang.StringEx.Length(str)-1; i >= 0; i--)
					{
						friendId = java.lang.StringEx.SubstringJ(str, i, i+1) + friendId;
						int j = java.lang.StringEx.Length(str) - 1 - i;
						if (i != 0 && (j % 3 == 2))
						{
							friendId = "," + friendId;
						}
					}
				}
				catch (Exception)
				{
					friendId = string.Empty;
				}
				g.DrawString(friendId,  120, y + 32, 2);
				// Touch ID 65536001 lies in the 0x3E80000 group, which SetTouchValue stores in
				// select2_. That nonzero select2_ is what makes the next confirm send the
				// introduction mail.
				global::surface.GameView.AddTouch(g, 3, x + 24, y + 25, 171, 24, 65536001, TouchOption.Create().Margin(40, 40, 10, 10));

				// 検索はこちら
				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(BririlinText.LT("検索はこちら"),  120, y + 56, 2);
				// ﾌﾚﾝﾄﾞな検索欄
				FillRect2(g, x + 24, y + 71, 171, 24, Graphics.GetColorOfRGB(184, 184, 184), Graphics.GetColorOfRGB(255, 255, 255));
				g.SetColor(166, 167, 179);

				string str2 = BririlinText.LT("ここに入力");
				if (text_ != null && java.lang.StringEx.Length(text_) > 0)
				{
					str2 = text_;
				}
				g.DrawString(str2,  120, y + 77, 2);
				global::surface.GameView.AddTouch(g, 3, x + 24, y + 71, 171, 24, 131072, TouchOption.Create().Margin(5, 5, 20, 5));
				// The arrow is drawn only while this form is the top form, and it marks the input
				// field row.
				if ((object)formMan_.GetTopForm() == (object)this && select_ == 0)
				{
					apdat_.resCom_.seb[1].Draw(g, x + 24 + 171, y + 71 + 12, apdat_.resCom_.img, -1);
				}

				// 検索する
				g.SetColor(Graphics.GetColorOfRGB(70, 70, 70));
				int[] ret_area = DrawCommand(g, BririlinText.LT("検索"), 120, y + height - 25, 2, true, 10, select_ == 1);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131073, TouchOption.Create().Margin(40, 40, 10, 20));
			}
			else
			if (type_ == TYPE_APPLY)
			{
				int width = 212;
				int height = 118;
				int[] get = DrawWindow(g, width, height, BririlinText.LT("確認"), 5, 6, 7, 4);
				int y2 = get[6] + 13;
				int x2;
				x2 = get[9] + 13;
				apdat_.resCom_.seb[215].DrawFrame(g, x2, y2, apdat_.resCom_.img, 0, -1);
				x2 = get[7] - 34;
				apdat_.resCom_.seb[215].DrawFrame(g, x2, y2, apdat_.resCom_.img, 0, -1);
				// The apply screen draws the found friend from the cache that the search thread
				// filled. Without an entry the name line moves down 8 pixels to fill the empty
				// rank row.
				FriendInfo friendInfo = GetFriendInfo(int.Parse((string)friend_.friendId_));
				g.SetColor(COLOR_BLACK);
				y2 = get[6] + 11;
				if (friendInfo == null)
				{
					y2 += 8;
				}
				string str = StringUtil.Replace(BririlinText.LT("<0>さん"), SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend_.name_)));
				g.DrawString(str,  120, y2, 2);
				y2 = get[6] + 27;
				if (friendInfo != null && friendInfo.Rank != -1)
				{
					if (friendInfo.Leader != null)
					{
						apdat_.DrawHuman(g, 88, y2 + 4 + 10, 1, 2, friendInfo.Leader, 0, 0, -1);
					}
					apdat_.resGame_.DrawSebAnchor(g, 123, y2 + 4, 10, 1, 4);
					if (friendInfo.Rank != -1)
					{
						apdat_.DrawNumImage(g, 83, friendInfo.Rank, 127, y2 + 4 - 1, 0, 0);
					}
				}
				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				y2 = get[6] + 46 + 2;
				g.DrawString(BririlinText.LT("承認まで時間がかかります"),  120, y2, 2);

				// 申請する やめる
				int x3 = get[9] + get[10] / 3 - 16;
				int x4 = get[9] + get[10] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				y2 = get[8] - 19;
				int[] ret_area;
				ret_area = DrawCommand(g, BririlinText.LT("申請する"), x3, y2, 2, select_ == 0, 10, select_ == 0);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
				ret_area = DrawCommand(g, BririlinText.LT("やめる"), x4, y2, 2, select_ == 1, 10, select_ == 1);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else
			if (type_ == TYPE_APPLY_CONFIRM)
			{
				int width = 232;
				int height = 118;
				int[] get = DrawWindow(g, width, height, BririlinText.LT("報告"), 4, 6, 7, 4);
				
				bool isJapaneseStyle = AppData.IsJapaneseStyle();
				g.SetColor(COLOR_BLACK);
				int y2 = get[6] + 11;
				string fmt = BririlinText.LT("<0>さん", SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend_.name_)));
				if (isJapaneseStyle)
				{
					g.DrawString(fmt,  120, y2, 2);
				}
				else
				{
					g.DrawString(LF(",,+16"), fmt,  120, y2, 2);
				}
				y2 = get[6] + 27;
				if (isJapaneseStyle)
				{
					g.DrawString(BririlinText.LT("に申請しました。"),  120, y2, 2);
				}
				else
				{
					g.DrawString(LF(",,-16"), BririlinText.LT("に申請しました。"),  120, y2, 2);
				}
				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				y2 = get[6] + 46 + 2;
				g.DrawString(BririlinText.LT("許可されるまでお待ちください"),  120, y2, 2);

				// 友達に知らせよう 完了
				int x3 = get[9] + get[10] / 3 - 8;
				int x4 = get[9] + get[10] * 2 / 3 + 24;
				g.SetColor(COLOR_BLACK);
				y2 = get[8] - 19;
				int[] ret_area;
				ret_area = DrawCommand(g, BririlinText.LT("友達に知らせよう"), x3, y2, 2, select_ == 0, 10, select_ == 0);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
				ret_area = DrawCommand(g, BririlinText.LT("閉じる"), x4, y2, 2, select_ == 1, 10, select_ == 1);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else
			if (type_ == TYPE_APPROVE)
			{
				int width = 212;
				int height = 118;

				// ウインドウ
				int[] get = DrawWindow(g, width, height, BririlinText.LT("確認"), 5, 6, 7, 4);
				int y2 = get[6] + 13;
				
				int x2;
				x2 = get[9] + 13;
				apdat_.resCom_.seb[215].DrawFrame(g, x2, y2, apdat_.resCom_.img, 0, -1);
				x2 = get[7] - 34;
				apdat_.resCom_.seb[215].DrawFrame(g, x2, y2, apdat_.resCom_.img, 0, -1);
				
				g.SetColor(COLOR_BLACK);
				y2 = get[6] + 11;
				string str = StringUtil.Replace(BririlinText.LT("<0>さん"), SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend_.name_)));
				g.DrawString(str,  120, y2, 2);
				y2 = get[6] + 27;
				FriendInfo friendInfo = GetFriendInfo(int.Parse((string)friend_.friendId_));
				if (friendInfo != null && friendInfo.Rank != -1)
				{
					if (friendInfo.Leader != null)
					{
						apdat_.DrawHuman(g, 88, y2 + 4 + 10, 1, 2, friendInfo.Leader, 0, 0, -1);
					}
					apdat_.resGame_.DrawSebAnchor(g, 123, y2 + 4, 10, 1, 4);
					if (friendInfo.Rank != -1)
					{
						apdat_.DrawNumImage(g, 83, friendInfo.Rank, 127, y2 + 4 - 1, 0, 0);
					}
				}
				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				y2 = get[6] + 46 + 2;
				g.DrawString(BririlinText.LT("反映まで時間がかかります"),  120, y2, 2);

				// 承認する 拒否する
				int x3 = get[9] + get[10] / 3 - 16;
				int x4 = get[9] + get[10] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				y2 = get[8] - 19;
				int[] ret_area;
				ret_area = DrawCommand(g, BririlinText.LT("承認する"), x3, y2, 2, select_ == 0, 10, select_ == 0);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
				ret_area = DrawCommand(g, BririlinText.LT("拒否する"), x4, y2, 2, select_ == 1, 10, select_ == 1);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else
			if (type_ == TYPE_APPROVE2)
			{
				int width = 212;
				int height = 132;

				// フレンドの承認
				string str = BririlinText.LT("フレンドの承認");
				int[] get = DrawWindow(g, width, height, str, 5, 6, 21, 4);
				
				// フレンド関連
				res.seb[5].DrawFrame(g, get[9] + 4, get[6] + 6, res.img, 0, -1);

				// In the approval result, the character stays on frame 0 until frame_ reaches 30,
				// and then animates with frame_.
				int x2 = 30;
				int y2 = get[9] + 46;
				int y4 = get[6] + 70;
				int mf = 0;
				if (this.frame_ >= x2)
				{
					mf = this.frame_;
				}
				data.Character crew = apdat_.GetLeader();
				if (crew != null)
				{
					apdat_.DrawChara(g, y2, y4, 5, apdat_.GetBodyFrame(5, mf), crew, 0, 0, -1);
				}
				else
				{
					int maxFrame = res.seb[6].GetMaxFrame();
					res.seb[6].DrawFrame(g, y2, y4, res.img, mf % maxFrame, -1);
				}

				y2 = get[9] + 46;
				y4 = get[6] + 15;
				// A one-off effect plays for frames 30 to 45 using sprite frames (frame_ - 30) /
				// 4, which gives 0 to 3. The sound plays only on frame 30 itself.
				if (this.frame_ >= x2 && this.frame_ < x2 + 16)
				{
					mf = (this.frame_ - x2) / 4;
					res.seb[4].DrawFrame(g, y2, y4 + 8, res.img, mf, -1);
					if (this.frame_ == x2)
					{
						this.apdat_.PlaySe(6);// good!
					}
				}

				apdat_.resCom_.seb[215].DrawFrame(g, get[9] + 94, get[6] + 13, apdat_.resCom_.img, 0, -1);
				
				g.SetColor(Graphics.GetColorOfRGB(0, 128, 255));
				g.DrawString(BririlinText.LT("フレンド増加"),  get[9] + 124, get[6] + 19, 1);
				y4 = get[6] + 41;
				{
					// The clip height grows one pixel per frame, capped at 240 - y4, so the
					// message is revealed from the top down.
					int my = this.frame_;
					if (my > 240 - y4)
					{
						my = 240 - y4;
					}
					g.SetClip(0, y4, 240, my);
					string text = BririlinText.LT("<co=0070FF><0>さん</co><br>を承認しました。");
					text = StringUtil.Replace(text, SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend_.name_)));
					TextLayout.Draw(g, text,  get[9] + 102,  y4,  100f, 30f, FriendForm.COLOR_BLACK, 4, Jp() ? 1 : 2);
					
					g.ClearClip();
				}

				// The close marker appears at frame 24, the same frame from which _update accepts
				// closing.
				if (this.frame_ >= PLAY_BONUS_END_FRAME)
				{
					apdat_.resCom_.seb[42].Draw(g, get[1] - 8, get[2] - 8, apdat_.resCom_.img, -1);
				}

				g.SetColor(COLOR_BLACK);
				int y5 = GetBoxFooterY(get[8]);
				g.DrawString(BririlinText.LT("ｹﾞｰﾑを進めるとﾎﾞｰﾅｽがあるかも"),  120, y5, 2);

				// タッチを受けられるように
				global::surface.GameView.AddTouch(2);
			}
			else
			if (type_ == TYPE_REFUSE)
			{
				int width = 212;
				int height = 118;
				int[] get = DrawWindow(g, width, height, BririlinText.LT("確認"), 5, 6, 7, 4);
				int y2 = get[6] + 13;
				int x2;
				x2 = get[9] + 13;
				apdat_.resCom_.seb[215].DrawFrame(g, x2, y2, apdat_.resCom_.img, 0, -1);
				x2 = get[7] - 34;
				apdat_.resCom_.seb[215].DrawFrame(g, x2, y2, apdat_.resCom_.img, 0, -1);
				g.SetColor(COLOR_BLACK);
				y2 = get[6] + 11;
				string str = StringUtil.Replace(BririlinText.LT("<0>さん"), SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend_.name_)));
				g.DrawString(str,  120, y2, 2);
				y2 = get[6] + 27;
				FriendInfo friendInfo = GetFriendInfo(int.Parse((string)friend_.friendId_));
				if (friendInfo != null && friendInfo.Rank != -1)
				{
					if (friendInfo.Leader != null)
					{
						apdat_.DrawHuman(g, 88, y2 + 4 + 10, 1, 2, friendInfo.Leader, 0, 0, -1);
					}
					apdat_.resGame_.DrawSebAnchor(g, 123, y2 + 4, 10, 1, 4);
					apdat_.DrawNumImage(g, 83, friendInfo.Rank, 127, y2 + 4 - 1, 0, 0);
				}
				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				y2 = get[6] + 46 + 2;
				g.DrawString(BririlinText.LT("※相手には通知されません※"),  120, y2, 2);

				int x3 = get[9] + get[10] / 3 - 16;
				int x4 = get[9] + get[10] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				y2 = get[8] - 19;
				int[] ret_area;
				
				string msg = BririlinText.LT("拒否する");
				// The first button reads "削除する" for an existing friend (state_ 3) and "拒否する" for
				// an application, matching the branch in _update.
				if (friend_.state_.Get() == 3)
				{
					msg = BririlinText.LT("削除する");
				}
				ret_area = DrawCommand(g, msg, x3, y2, 2, select_ == 0, 10, select_ == 0);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
				ret_area = DrawCommand(g, BririlinText.LT("もどる"), x4, y2, 2, select_ == 1, 10, select_ == 1);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else
			if (type_ == TYPE_REFUSE2)
			{
				int width = 212;
				int height = 118;
				int[] get = DrawWindow(g, width, height, BririlinText.LT("確認"), 5, 6, 7, 4);
				int y2 = get[6] + 13;
				int x2;
				x2 = get[9] + 13;
				apdat_.resCom_.seb[215].DrawFrame(g, x2, y2, apdat_.resCom_.img, 0, -1);
				x2 = get[7] - 34;
				apdat_.resCom_.seb[215].DrawFrame(g, x2, y2, apdat_.resCom_.img, 0, -1);
				g.SetColor(COLOR_BLACK);
				y2 = get[6] + 11;
				string str = StringUtil.Replace(LT("<0>さん\nを削除しますか?"), SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph((string)friend_.name_)));
				// A wrapped two-line question in a 180x28 block, asking to confirm removal of the
				// named friend.
				TextLayout.Draw(g, str, 30,  y2,  180,  28,  Graphics.GetColorOfRGB(55, 55, 55),  4, 34);
				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				y2 = get[6] + 46 + 2;
				g.DrawString(BririlinText.LT("※相手には通知されません※"),  120, y2, 2);

				int x3 = get[9] + get[10] / 3 - 16;
				int x4 = get[9] + get[10] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				y2 = get[8] - 19;
				int[] ret_area;
				ret_area = DrawCommand(g, BririlinText.LT("削除する"), x3, y2, 2, select_ == 0, 10, select_ == 0);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
				ret_area = DrawCommand(g, BririlinText.LT("もどる"), x4, y2, 2, select_ == 1, 10, select_ == 1);
				global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else
			if (type_ == TYPE_ERROR_MSG)
			{
				int width = 212;
				int height = 118;
				int[] get = DrawWindow(g, width, height, BririlinText.LT("報告"), 5, 6, 7, 4);
				int y2 = get[6] + 13;
				int x2;
				x2 = get[9] + 13;
				apdat_.resCom_.seb[215].DrawFrame(g, x2, y2, apdat_.resCom_.img, 0, -1);
				x2 = get[7] - 34;
				apdat_.resCom_.seb[215].DrawFrame(g, x2, y2, apdat_.resCom_.img, 0, -1);
				g.SetColor(COLOR_BLACK);
				int y = get[6] + 8;
				int x = get[9] + 34;
				// Draws the message laid out by MakeErrorMsgForm, then the sub-line from text_ in
				// grey below it.
				textLay_.Draw(g, x, y);
				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				y = get[6] + 61;
				g.DrawString(LF("10,,+1"), text_,  120, y, 2);
				apdat_.resCom_.seb[42].Draw(g, get[1] - 11, get[2] - 11, apdat_.resCom_.img, -1);
				// タッチを受けられるように
				global::surface.GameView.AddTouch(2);
			}
			else
			if (type_ == TYPE_ABOUT_FRIEND)
			{
				int width = 224;
				int height = 173;

				int[] get = DrawWindow(g, width, height, BririlinText.LT("フレンドについて"), 10, 5, 25, 4);

				textLay_.Draw(g, get[9], get[6]);

				data.Character crew = apdat_.GetLeader();
				if (crew != null)
				{
					apdat_.DrawChara(g, get[9] + 17, get[8] - 5, 2, apdat_.GetBodyFrame(2, loopCounter_), crew, 0, 0, -1);
				}
				
				res.seb[8].DrawFrame(g, get[7] - 17, get[8] - 5, res.img, this.loopCounter_ % res.seb[8].GetMaxFrame(), -1);

				int y2 = GetBoxFooterY(get[8]);
				DrawCommand(g, BririlinText.LT("閉じる"), 120, y2, 2, true, 10, true);
				
				// タッチを受けられるように
				global::surface.GameView.AddTouch(2, TouchOption.Create(2));
			}
			else
			if (type_ == TYPE_NEW_FRIEND_BONUS1)
			{
				// The dim layer is drawn with the origin reset to 0,0 so it covers the whole game
				// view. The previous origin is restored afterwards.
				if (isLuck)
				{
					g.SetRenderMode(1, 48, 207);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					int ox = g.GetOriginX();
					int oy = g.GetOriginY();
					g.SetOrigin(0, 0);
					g.FillRect(global::form.GameForm.VIEW_X, global::form.GameForm.VIEW_Y, global::form.GameForm.VIEW_W, global::form.GameForm.VIEW_H);
					g.SetOrigin(ox, oy);
					g.SetRenderMode(0, 255, 0);
				}
				// The horizontal origin is cleared so the banner can run across the full view
				// width. The vertical offset is kept, and centerY is measured within what remains
				// of 240.
				int savedOffsetY = g.GetOriginY();
				g.SetOrigin(0, savedOffsetY);
				int centerY = (240 - g.GetOriginY()) / 2;

				// The timeline in frames: the band grows over frames 0 to 4, the title slides in
				// from frame 8 over 8 frames, the main panel slides in from frame 16 over 8
				// frames, and from frame 24 the character switches to its second animation.
				int max1 = 4;
				int done1 = 8;
				int done2 = 8;
				int max2 = 16;
				int done3 = 8;
				int barMaxWidth = global::form.GameForm.VIEW_W;
				int barMaxHeight = 66;
				int barWidth = 0;
				int barHeight = 0;
				int barX = 0;
				int barY = 0;
				int barEndWidth = 60;
				int barEndHeight = 12;
				// The band widens by (VIEW_W - 60) / 4 per frame and is capped at the full view
				// width. Only the step size uses the initial 60.
				barEndWidth = frame_ * ((barMaxWidth - barEndWidth) / max1);
				if (barEndWidth > barMaxWidth)
				{
					barEndWidth = barMaxWidth;
				}
				// The height grows by (66 - 12) / 4 = 13 per frame: frame 3 gives 39, frame 5
				// gives 65, and frame 6 gives 78, which is capped to 66.
				barEndHeight = frame_ * ((barMaxHeight - barEndHeight) / max1);
				if (barEndHeight > barMaxHeight)
				{
					barEndHeight = barMaxHeight;
				}
				barWidth = barEndWidth;
				barHeight = barEndHeight;
				barX = 0;
				barY = centerY - barHeight / 2;

				g.SetRenderMode(1, 192, 63);
				DrawBonusObi(g, barX, barY, barWidth, barHeight, Graphics.GetColorOfRGB(241, 178, 50), Graphics.GetColorOfRGB(234, 215, 12), Graphics.GetColorOfRGB(246, 222, 12));
				g.SetRenderMode(0, 255, 0);

					
				if (frame_ >= done1)
				{
					int windowWidth = 153;
					int windowHeight = 19;

					barWidth = windowWidth;
					barHeight = windowHeight;
					// Graph.Easing is given the off-screen start -barWidth, the centred x, the
					// span done2 and the elapsed frames since done1.
					barX = Graph.Easing(-barWidth, (global::form.GameForm.VIEW_W - barWidth) / 2, done2, frame_ - done1, 80);
					barY = centerY - 39;
					
					FillRect3(g, barX, barY, barWidth, barHeight, Graphics.GetColorOfRGB(255, 210, 25), Graphics.GetColorOfRGB(255, 224, 72), Graphics.GetColorOfRGB(255, 250, 226));
					
					// The number of bonuses still available after this batch, never below zero.
					int max = AppData.ClampMin(NEWFRIEND_BONUS_MAX - (int)apdat_.save_.ints[115] - friendData_.newFriendList_.Size(), 0);
					g.SetColor(COLOR_BLACK);
					g.DrawString2(BririlinText.LT("", max), barX + barWidth/2, barY + 3, 2);
				}
				
				if (frame_ >= max2)
				{
					int windowWidth = 204;
					int windowHeight = 54;
					barWidth = windowWidth;
					barHeight = windowHeight;
					barX = Graph.Easing(-barWidth, (global::form.GameForm.VIEW_W - barWidth) / 2, done3, frame_ - max2, 80);
					barY = centerY - 16;
					FillRect2(g, barX, barY, barWidth, barHeight, Graphics.GetColorOfRGB(7, 56, 158), Graphics.GetColorOfRGB(206, 217, 152));
					DrawGradation(g, barX + 2, barY + 2, 0, 0, barWidth - 4, barHeight - 4, 114, 142, 176, 80, 86, 155);
					
					// start2 is frame 24. Before it, the character and the sprite at seb[8] loop.
					// After it, both switch to the celebration sprites and restart from frame 0.
					int start2 = max2 + done3;

					g.SetClip(barX + 2, barY + 2, barWidth - 4, barHeight - 4);
					data.Character crew = apdat_.GetLeader();
					if (frame_ < start2)
					{
						int maxFrame = res.seb[9].GetMaxFrame();
						if (crew != null)
						{
							apdat_.DrawChara(g, barX + 16, barY + 57, 2, apdat_.GetBodyFrame(2, frame_), crew, 0, 0, -1);
						}
						res.seb[8].DrawFrame(g, barX + 190, barY + 57, res.img, frame_ % maxFrame, -1);
					}
					else
					{
						int maxFrame = res.seb[13].GetMaxFrame();
						if (crew != null)
						{
							apdat_.DrawChara(g, barX + 16, barY + 57, 5, apdat_.GetBodyFrame(5, frame_ - start2), crew, 0, 0, -1);
						}
						res.seb[12].DrawFrame(g, barX + 190, barY + 57, res.img, (frame_ - start2) % maxFrame, -1);
					}
					g.ClearClip();

					g.SetColor(COLOR_WHITE);
					string text = BririlinText.LT("フレンドが<co=254,233,1><0>人</co>増えました!", java.lang.JString.ValueOf(friendData_.newFriendList_.Size()));
					TextLayout.Draw(g, text,  barX + barWidth/2,  barY + 5,  COLOR_WHITE,  2);

					apdat_.resCom_.DrawSeb(g, barX + 59,  barY + 9 + 12 - 4, 145);
					
					// The bonus count is the remaining cap or the number of new friends, whichever
					// is smaller. With slot 115 at 38 and 5 new friends, 2 bonuses of
					// PLAY_NEW_FRIEND_BONUS are shown. At 0, the max notice is shown instead of a
					// number.
					int ose = AppData.ClampMax(NEWFRIEND_BONUS_MAX - (int)apdat_.save_.ints[115], friendData_.newFriendList_.Size());
					if (ose == 0)
					{
						g.SetColor(255, 233, 63);
						g.DrawString(LT("ﾎﾞｰﾅｽ最大"), barX + 59 + 26, barY + 12 + 9);
					}
					else
					{
						int bonus = friendData_.PLAY_NEW_FRIEND_BONUS * ose;
						apdat_.DrawNumImage(g, 38, bonus,  barX + 80 + 7,  barY + 12 + 9, 0, 2);
						res.seb[RESFRIEND_SEB_GET].DrawFrame(g, barX + 98,  barY + 11 + 9, res.img, 0, -1);
					}
				}
				
				// The buttons match the row count used in _update: accept and later below the cap,
				// a single centred acknowledge at the cap.
				if (frame_ >= PLAY_BONUS_END_FRAME)
				{
					if ((int)apdat_.save_.ints[115] < NEWFRIEND_BONUS_MAX)
					{
						g.SetColor(COLOR_WHITE);
						int[] ret_area = DrawCommand(g, BririlinText.LT("受け取る"), barX + 67, barY + 37, 2, select_ == 0, 10, select_ == 0);
						global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
 						
						g.SetColor(COLOR_WHITE);
						ret_area = DrawCommand(g, BririlinText.LT("また次回"), barX + 139, barY + 37, 2, select_ == 1, 10, select_ == 1);
						global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
					}
					else
					{
						g.SetColor(COLOR_WHITE);
						int[] ret_area = DrawCommand(g, BririlinText.LT("了解"), 120, barY + 37, 2, true, 10, true);
						global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
					}
				}
			}
			else
			if (type_ == TYPE_NEW_FRIEND_BONUS2)
			{
				if (isLuck)
				{
					g.SetRenderMode(1, 48, 207);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					int ox = g.GetOriginX();
					int oy = g.GetOriginY();
					g.SetOrigin(0, 0);
					g.FillRect(global::form.GameForm.VIEW_X, global::form.GameForm.VIEW_Y, global::form.GameForm.VIEW_W, global::form.GameForm.VIEW_H);
					g.SetOrigin(ox, oy);
					g.SetRenderMode(0, 255, 0);
				}
				string msg = BririlinText.LT("報告");
				int fmax = 4;
				int[] get = DrawWindow(g, 220, 118, msg, 6, 4, 7, fmax);
				
				// フレンド関連
				res.seb[5].DrawFrame(g, get[9] + 4, get[6] + 6, res.img, 0, -1);

				int x2 = 30;
				int y2 = get[9] + 46;
				int y4 = get[6] + 70;
				int mf = 0;
				if (this.frame_ >= x2)
				{
					mf = this.frame_;
				}
				data.Character crew = apdat_.GetLeader();
				if (crew != null)
				{
					apdat_.DrawChara(g, y2, y4, 5, apdat_.GetBodyFrame(5, mf), crew, 0, 0, -1);
				}
				else
				{
					int maxFrame = res.seb[6].GetMaxFrame();
					res.seb[6].DrawFrame(g, y2, y4, res.img, mf % maxFrame, -1);
				}

				// The bonus amount and the effect appear only while save slot 115 is below the
				// cap. At the cap only the friend notice is shown.
				if ((int)apdat_.save_.ints[115] < NEWFRIEND_BONUS_MAX)
				{
					y2 = get[9] + 14;
					y4 = get[6] + 15;
					apdat_.resCom_.DrawSeb(g, y2,  y4 + 3 - 4, 145);
					apdat_.DrawNumImage(g, 38, friendData_.PLAY_NEW_FRIEND_BONUS,  y2 + 21 + 7,  y4 + 3, 0, 2);
					res.seb[RESFRIEND_SEB_GET].DrawFrame(g, y2 + 39,  y4 + 4, res.img, 0, -1);

					if (frame_ >= x2 && frame_ < x2 + 16)
					{
						mf = (this.frame_ - x2) / 4;
						res.seb[4].DrawFrame(g, y2 + 8, y4 + 8, res.img, mf, -1);
						if (this.frame_ == x2)
						{
							this.apdat_.PlaySe(6);// good!
						}
					}
				}

				apdat_.resCom_.seb[215].DrawFrame(g, get[9] + 94, get[6] + 13, apdat_.resCom_.img, 0, -1);

				g.SetColor(COLOR_AQUA);
				if ((int)apdat_.save_.ints[115] < NEWFRIEND_BONUS_MAX)
				{
					g.DrawString(BririlinText.LT("ﾌﾚﾝﾄﾞﾎﾞｰﾅｽGET"), get[9] + 120, get[6] + 19, 1);
				}
				else
				{
					g.DrawString(BririlinText.LT("ﾌﾚﾝﾄﾞGET"), get[9] + 120, get[6] + 19, 1);
				}
					
				y4 = get[6] + 41;
				{
					int my = this.frame_;
					if (my > 240 - y4)
					{
						my = 240 - y4;
					}
					g.SetClip(0, y4, 240, my);
					string text = BririlinText.LT("<co=0,128,255><0></co>さんが<br>ﾌﾚﾝﾄﾞになりました!");
					// A null friend_ falls back to an empty name.
					text = StringUtil.Replace(text, SecureString.ToString((SecureString)apdat_.RemoveDoubleWappenPhotoGraph(friend_ == null ? string.Empty : friend_.name_.ToString())));
					TextLayout.Draw(g, text,  get[9] + 92,  y4,  120f, 30f, FriendForm.COLOR_BLACK, 4, Jp() ? 1 : 2);
					
					g.ClearClip();
				}

				if (this.frame_ >= PLAY_BONUS2_END_FRAME)
				{
					apdat_.resCom_.seb[42].Draw(g, get[1] - 17, get[2] - 14, apdat_.resCom_.img, -1);
				}
				
				global::surface.GameView.AddTouch(2);// タッチを受けられるように
			}
			else
			if (type_ == TYPE_INVITATION_BONUS)
			{
				if (isLuck)
				{
					g.SetRenderMode(1, 48, 207);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					int ox = g.GetOriginX();
					int oy = g.GetOriginY();
					g.SetOrigin(0, 0);
					g.FillRect(global::form.GameForm.VIEW_X, global::form.GameForm.VIEW_Y, global::form.GameForm.VIEW_W, global::form.GameForm.VIEW_H);
					g.SetOrigin(ox, oy);
					g.SetRenderMode(0, 255, 0);
				}
				int savedOffsetY = g.GetOriginY();
				g.SetOrigin(0, savedOffsetY);
				int centerY = (240 - g.GetOriginY()) / 2;

				int max1 = 4;
				int done1 = 8;
				int done2 = 8;
				int max2 = 16;
				int done3 = 8;
				int barMaxWidth = global::form.GameForm.VIEW_W;
				int barMaxHeight = 66;
				int barWidth = 0;
				int barHeight = 0;
				int barX = 0;
				int barY = 0;
				int barEndWidth = 60;
				int barEndHeight = 12;
				// Uses the same band and slide timeline as the new-friend bonus screen, with the
				// invitation count and amount in place of the friend count.
				barEndWidth = frame_ * ((barMaxWidth - barEndWidth) / max1);
				if (barEndWidth > barMaxWidth)
				{
					barEndWidth = barMaxWidth;
				}
				barEndHeight = frame_ * ((barMaxHeight - barEndHeight) / max1);
				if (barEndHeight > barMaxHeight)
				{
					barEndHeight = barMaxHeight;
				}
				barWidth = barEndWidth;
				barHeight = barEndHeight;
				barX = 0;
				barY = centerY - barHeight / 2;

				g.SetRenderMode(1, 192, 63);
				DrawBonusObi(g, barX, barY, barWidth, barHeight, Graphics.GetColorOfRGB(241, 178, 50), Graphics.GetColorOfRGB(234, 215, 12), Graphics.GetColorOfRGB(246, 222, 12));
				g.SetRenderMode(0, 255, 0);

					
				if (frame_ >= done1)
				{
					int windowWidth = 153;
					int windowHeight = 19;

					barWidth = windowWidth;
					barHeight = windowHeight;
					barX = Graph.Easing(-barWidth, (global::form.GameForm.VIEW_W - barWidth) / 2, done2, frame_ - done1, 80);
					barY = centerY - 39;
					
					FillRect3(g, barX, barY, barWidth, barHeight, Graphics.GetColorOfRGB(255, 210, 25), Graphics.GetColorOfRGB(255, 224, 72), Graphics.GetColorOfRGB(255, 250, 226));
					
					g.SetColor(COLOR_BLACK);
					g.DrawString2(BririlinText.LT("紹介ﾎﾞｰﾅｽ"), barX + barWidth/2, barY + 3, 2);
				}
				
				if (frame_ >= max2)
				{
					int windowWidth = 204;
					int windowHeight = 54;
					barWidth = windowWidth;
					barHeight = windowHeight;
					barX = Graph.Easing(-barWidth, (global::form.GameForm.VIEW_W - barWidth) / 2, done3, frame_ - max2, 80);
					barY = centerY - 16;
					FillRect2(g, barX, barY, barWidth, barHeight, Graphics.GetColorOfRGB(7, 56, 158), Graphics.GetColorOfRGB(206, 217, 152));
					DrawGradation(g, barX + 2, barY + 2, 0, 0, barWidth - 4, barHeight - 4, 114, 142, 176, 80, 86, 155);
					
					int start2 = max2 + done3;

					g.SetClip(barX + 2, barY + 2, barWidth - 4, barHeight - 4);
					data.Character crew = apdat_.GetLeader();
					if (frame_ < start2)
					{
						int maxFrame = res.seb[9].GetMaxFrame();
						if (crew != null)
						{
							apdat_.DrawChara(g, barX + 16, barY + 57, 2, apdat_.GetBodyFrame(2, frame_), crew, 0, 0, -1);
						}
						res.seb[8].DrawFrame(g, barX + 190, barY + 57, res.img, frame_ % maxFrame, -1);
					}
					else
					{
						int maxFrame = res.seb[13].GetMaxFrame();
						if (crew != null)
						{
							apdat_.DrawChara(g, barX + 16, barY + 57, 5, apdat_.GetBodyFrame(5, frame_ - start2), crew, 0, 0, -1);
						}
						res.seb[12].DrawFrame(g, barX + 190, barY + 57, res.img, (frame_ - start2) % maxFrame, -1);
					}
					g.ClearClip();

					g.SetColor(COLOR_WHITE);
					string text = BririlinText.LT("紹介した人が<co=254,233,1><0>人</co>起動しました!", java.lang.JString.ValueOf((int)apdat_.save_.ints[154]));
					TextLayout.Draw(g, text,  barX + barWidth/2,  barY + 5,  COLOR_WHITE,  2);

					apdat_.resCom_.DrawSeb(g, barX + 59,  barY + 9 + 12 - 4, 145);
					
					// The amount shown equals what _update pays on close: slot 154 times
					// GetFriendInviteBonus.
					int val = (int)apdat_.save_.ints[154] * apdat_.GetFriendInviteBonus();
					apdat_.DrawNumImage(g, 38, val,  barX + 80 + 7,  barY + 12 + 9, 0, 2);
					res.seb[RESFRIEND_SEB_GET].DrawFrame(g, barX + 98,  barY + 11 + 9, res.img, 0, -1);
				}
				
				if (frame_ >= PLAY_BONUS_END_FRAME)
				{
					// The button layout depends on the new-friend cap, and the invitation handler
					// in _update does not read select_ when closing.
					if ((int)apdat_.save_.ints[115] < NEWFRIEND_BONUS_MAX)
					{
						g.SetColor(COLOR_WHITE);
						int[] ret_area = DrawCommand(g, BririlinText.LT("受け取る"), barX + 67, barY + 37, 2, select_ == 0, 10, select_ == 0);
						global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
 						
						g.SetColor(COLOR_WHITE);
						ret_area = DrawCommand(g, BririlinText.LT("また次回"), barX + 139, barY + 37, 2, select_ == 1, 10, select_ == 1);
						global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131073, TouchOption.Create().Margin(20, 20, 10, 10));
					}
					else
					{
						g.SetColor(COLOR_WHITE);
						int[] ret_area = DrawCommand(g, BririlinText.LT("了解"), 120, barY + 37, 2, true, 10, true);
						global::surface.GameView.AddTouch(g, 3, ret_area[0], ret_area[1], ret_area[2], ret_area[3], 131072, TouchOption.Create().Margin(20, 20, 10, 10));
					}
				}
			}
		}
		
		public override bool Resume()
		{
			bool r = base.Resume();
			return r;
		}
		
		/// <summary>
		/// Disposes the sprite resource loaded for the match picker. res_ is null on other types
		/// and is cleared afterwards. The shared resFriend_ is left loaded.
		/// </summary>
		override public bool Finish()
		{
			base.Finish();
			if (res_ != null)
			{
				res_.Dispose();
			}
			res_ = null;
			return true;
		}

		/// <summary>
		/// Touch types carry a group in the high 16 bits. Group 0x20000 reads select_, groups
		/// 0xc0000 and 0x3E80000 read select2_, and anything else goes to the base form.
		/// </summary>
		override public int GetTouchValue(int type, int index)
		{
			type = type & unchecked((int)0xFFFF0000);
			switch (type)
			{
			case 0x20000:
				return select_;
			case 0xc0000:
				return select2_;
			case 0x3E80000:
				return select2_;
			default:
				return base.GetTouchValue(type, index);
			}
		}

		/// <summary>
		/// Writes a touch selection into the cursor fields using the same high-16-bit groups as
		/// GetTouchValue.
		/// </summary>
		override public void SetTouchValue(int type, int value)
		{
			type = type & unchecked((int)0xFFFF0000);
			switch (type)
			{
			case 0x20000:
				select_ = value;
				if (type_ == TYPE_FRIEND_LIST || type_ == TYPE_FRIEND_MATCH)
				{
					// On the friend list, values of FRIEND_LIST_MAX or more mean the footer
					// buttons. A value of 6 becomes select_ 5 and select2_ 1, which is the
					// "IDを教える" button.
					if (value >= FRIEND_LIST_MAX)
					{
						select2_ = value - FRIEND_LIST_MAX;
						select_ = FRIEND_LIST_MAX;
					}
				}
				break;
			case 0xc0000:
				select2_ = value;
				break;
			case 0x3E80000:
				select2_ = value;
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}

		/// <summary>
		/// Every touch event is reported as handled. Actual selection arrives through
		/// SetTouchValue.
		/// </summary>
		override public bool OnTouchEvent(TouchEvent e)
		{
			TouchComponent component = e.component;
			return true;
		}
		
		/// <summary>
		/// All DrawCommand overloads end in AppData.DrawCommand, which is passed this form and
		/// loopCounter_. The shorter overloads default the margin to 1.
		/// </summary>
		public override int[] DrawCommand(Graphics g, string str, int x, int y, bool active, bool cursor)
		{
			return DrawCommand(g, str, x, y, 0, active, 1, cursor);
		}
		public override int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor)
		{
			return DrawCommand(g, str, x, y, anchor, active, 1, cursor);
		}
		public override int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
		{
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
		}
		public override int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor)
		{
			return apdat_.DrawCommand(g, str, x, y, w, anchor, active, cursor, this, loopCounter_);
		}
		/// <summary>
		/// Converts softLabels_ indexes into AppData label strings. Passing -1 for the third or
		/// fourth label gives null.
		/// </summary>
		public override void SetSoftLabel(int left, int right, int soft3 = -1, int soft4 = -1)
		{
			base.SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], soft3 == -1 ? null : AppData.softLabels_[soft3], soft4 == -1 ? null : AppData.softLabels_[soft4]);
		}

		public static void DrawLine(Graphics g, int x1, int y1, int x2, int y2, int color)
		{
			g.SetColor(color);
			g.DrawLine(x1, y1, x2, y2, 1f);
		}
		
		/// <summary>
		/// Draws one-pixel segments every 3 pixels from x1 up to, but not including, x2.
		/// </summary>
		public static void DrawDotLine(Graphics g, int x1, int y1, int x2, int y2, int color)
		{
			g.SetColor(color);
			for(int i=x1; i<x2; i+=3)
			{
				g.DrawLine(i, y1, i+1, y2, 1f);
			}
		}
		
		public static void DrawRect(Graphics g, int x, int y, int width, int height, int color)
		{
			g.SetColor(color);
			g.DrawRect(x, y, width, height);
		}
		
		/// <summary>
		/// Nested outlines, each inset one pixel from the last.
		/// </summary>
		public static void DrawRect2(Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			DrawRect(g, x, y, width, height, color1);
			DrawRect(g, x + 1, y + 1, width - 2, height - 2, color2);
		}
		
		public static void DrawRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			DrawRect(g, x, y, width, height, color1);
			DrawRect(g, x + 1, y + 1, width - 2, height - 2, color2);
			DrawRect(g, x + 2, y + 2, width - 4, height - 4, color3);
		}
		
		public static void FillRect(Graphics g, int x, int y, int width, int height, int color)
		{
			g.SetColor(color);
			g.FillRect(x, y, width, height);
		}
		
		/// <summary>
		/// A bordered box. The outline uses width - 1 and height - 1, and the fill is inset one
		/// pixel inside it.
		/// </summary>
		public static void FillRect2(Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			FillRect(g, x + 1, y + 1, width - 2, height - 2, color2);
		}
		
		/// <summary>
		/// Two nested outlines and an inner fill, each layer inset one more pixel.
		/// </summary>
		public static void FillRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			FillRect(g, x + 2, y + 2, width - 4, height - 4, color3);
		}
		
		/// <summary>
		/// Three nested outlines and a fill.
		/// </summary>
		public static void FillRect4(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3, int color4)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			DrawRect(g, x + 2, y + 2, width - 5, height - 5, color3);
			FillRect(g, x + 3, y + 3, width - 6, height - 6, color4);
		}
		
		/// <summary>
		/// A box with a color2 shadow line along its bottom and right inner edges.
		/// </summary>
		public static void FillRectShadow(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawLine(g, x + 1, y + height - 2, x + width - 2, y + height - 2, color2);
			DrawLine(g, x + width - 2, y + 1, x + width - 2, y + height - 2, color2);
			FillRect(g, x + 1, y + 1, width - 3, height - 3, color3);
		}
		
		/// <summary>
		/// A horizontal band with one-pixel color1 edges at top and bottom and a color2 body
		/// between them.
		/// </summary>
		public static void DrawObi(Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			FillRect(g, x, y, width, 1, color1);
			FillRect(g, x, y + 1, width, height - 2, color2);
			FillRect(g, x, y + height - 1, width, 1, color1);
		}
		
		/// <summary>
		/// Vertical gradient in 4-pixel bands. The colour steps once per band, and w or h of 0 or
		/// less draws nothing. With h 124 there are 124 / 4 + 1 = 32 steps, so red going from 1 to
		/// 107 rises by 3.3125 per band. sy shifts the start as if sy rows had already been drawn.
		/// </summary>
		public static void DrawGradation(Graphics g, int dx, int dy, int sx, int sy, int w, int h, int sr, int sg, int sb, int dr, int dg, int db)
		{
			if (w <= 0 || h <= 0)
			{
				return;
			}
			int x1 = dx;
			int y1 = dy;
			int x2 = dx + w;
			int y2 = dy + h;
			// The step divides by band count plus one, so the last band stops short of the end
			// colour.
			double v3 = (double)(dr - sr) / (h / 4 + 1);
			double v4 = (double)(dg - sg) / (h / 4 + 1);
			double v5 = (double)(db - sb) / (h / 4 + 1);
			// For a nonzero sy, the start colour is advanced by whole bands (sy / 4) and the first
			// band is sy % 4 pixels tall, so the following bands line up on 4-pixel steps.
			double R = sr + (int)(sy / 4) * v3;
			double G = sg + (int)(sy / 4) * v4;
			double B = sb + (int)(sy / 4) * v5;
			while (y1 < y2)
			{
				R = (R > 255) ? 255 : R;
				R = (R < 0) ? 0 : R;
				G = (G > 255) ? 255 : G;
				G = (G < 0) ? 0 : G;
				B = (B > 255) ? 255 : B;
				B = (B < 0) ? 0 : B;
				g.SetColor(Graphics.GetColorOfRGB((int)R, (int)G, (int)B));
				int dh = 0;
				// Each band is 4 pixels, except a partial first band after an sy offset and a
				// shorter last band when h is not a multiple of 4.
				if (y1 == dy && (sy % 4 != 0))
				{
					dh = sy % 4;
				}
				else
				if (y1 + 4 > y2)
				{
					dh = y2 - y1;
				}
				else
				{
					dh = 4;
				}
				g.FillRect(x1, y1, w, dh);
				y1 += dh;
				R += v3;
				G += v4;
				B += v5;
			}
		}
		
		/// <summary>
		/// Symmetric stripes: 5 pixels of color1, 1 of color2, a color3 body, then 1 of color2 and
		/// 5 of color1. At height 66 that is 5 + 1 + 54 + 1 + 5. The checks skip stripes that would
		/// not fit at small heights, which is what lets the growing banner start at zero.
		/// </summary>
		public static void DrawBonusObi(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			if (height > 5)
			{
				FillRect(g, x, y, width, 5, color1);
			}
			if (height > 6)
			{
				FillRect(g, x, y + 5, width, 1, color2);
			}
			if (height > 12)
			{
				FillRect(g, x, y + 6, width, height - 12, color3);
			}
			if (height > 6)
			{
				FillRect(g, x, y + height - 6, width, 1, color2);
			}
			if (height > 5)
			{
				FillRect(g, x, y + height - 5, width, 5, color1);
			}
		}

		/**
		* 数字を表示させる
		* @param seb 数字seb
		*/
		public void DrawNumImage(Graphics g, int seb, long value, int x, int y)
		{
			// This overload and the one below fill in padding 0 and anchor 1.
			DrawNumImage(g, seb, value, x, y, 0, 1);
		}
		/**
		* 数字を表示させる
		* @param seb 数字seb
		*/
		public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding)
		{
			DrawNumImage(g, seb, value, x, y, padding, 1);
		}
		/**
		* 数字を表示させる
		* @param seb 数字seb
		*/
		public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding, int anchor)
		{
			// Draws digits from the friend resource pack, not from AppData, so resFriend_ must
			// already be loaded. Each digit is the sprite frame of its value, and the frame 0 size
			// sets the cell.
			ResourceManager res = resFriend_;
			int[] sprite = res.seb[seb].GetSprite(0, 0);
			int w = sprite[4];
			int h = sprite[5];

			bool minus = value < 0;
			if (value < 0)
			{
				value = -value;
			}

			// Counts digits and finds the highest power of ten. For 305 this gives 3 digits and
			// total 100. A value of 0 gives 1 digit.
			long digits = 1;
			long total = 1;
			long tmp = value;
			while (tmp / 10 > 0)
			{
				tmp /= 10;
				total *= 10;
				digits++;
			}

			long width = digits;
			if (minus)
			{
				width++;
			}
			// The total width includes one extra cell for a minus sign, with padding between cells
			// only. For 3 digits that is 3 * (w + padding) - padding.
			width = width * (w + padding) - padding;

			// Anchor bit 2 centres on x and bit 4 right-aligns. Bit 32 centres on y and bit 64
			// bottom-aligns.
			if ((anchor & 2) != 0)
			{
				x -= (int)width / 2;
			}
			else
			if ((anchor & 4) != 0)
			{
				x -= (int)width;
			}
			if ((anchor & 32) != 0)
			{
				y -= h / 2;
			}
			else
			if ((anchor & 64) != 0)
			{
				y -= h;
			}

			// A minus sign uses sprite frame 45 when the sprite has more than 45 frames. Otherwise
			// it is drawn as a text "-" with a one-pixel white shadow.
			if (minus)
			{
				if (45 < res.seb[seb].GetMaxFrame())
				{
					res.seb[seb].DrawFrame(g, x, y, res.img, 45, -1);
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawString("-", x + 1, y + 1);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString("-", x, y);
				}
				x += w + padding;
			}

			tmp = value;
			// Writes digits from the most significant down. For 305: 305 / 100 = 3, then 5 / 10 =
			// 0, then 5 / 1 = 5.
			for (int i = 0; i < digits; i++)
			{
				res.seb[seb].DrawFrame(g, x, y, res.img, (int)(tmp / total), -1);
				tmp %= total;
				total /= 10;

				x += w + padding;
			}
		}
		
		/// <summary>
		/// The no-argument form shows the default connection-failure message.
		/// </summary>
		public FormBase MakeErrorDialog()
		{
			return MakeErrorDialog(null, null);
		}
		
		public FormBase MakeErrorDialog(string msg, string args)
		{
			return MakeErrorDialog(msg, args, friendData_);
		}

		/// <summary>
		/// Builds the dialog on the UI thread, so the network threads can call it. An empty or null
		/// msg falls back to the default text. "&lt;friend_max&gt;" is replaced by FRIEND_MAX, args
		/// fills the remaining placeholder, and '|' marks are removed.
		/// </summary>
		public static FormBase MakeErrorDialog(string msg, string args, system.friend.ui.FriendData friendData)
		{
			return (FormBase)(object)IApplication.GetCurrentApp().RunOnUiThread(delegate
			{
				if (msg == null || java.lang.StringEx.Length(msg) == 0)
				{
					msg = BririlinText.LT("通信できませんでした。|設定を確認し時間を|おいて挑戦して下さい。&ﾌﾚﾝﾄﾞは<friend_max>人まで登録できます");
				}
				msg = StringUtil.Replace(msg, "<friend_max>", java.lang.JString.ValueOf(friendData.FRIEND_MAX));
				if (args != null)
				{
					msg = StringUtil.Replace(msg, args);
				}
				msg = StringUtil.Replace(msg, "|", string.Empty);
				string[] msgs = StringUtil.Split(msg, "&");
				// The text is split on '&'. Without '&' it becomes a plain dialog. With '&' the
				// first part is the main message and the second the sub-line of an error form, and
				// anything after a second '&' is dropped. The default text contains '&', so it
				// always produces the two-line form.
				if (msgs.Length == 1)
				{
					return global::form.SubForm.MakeDialog(msgs[0]);
				}
				return MakeErrorMsgForm(msgs[0], msgs[1]);
			}, true);
		}

		/// <summary>
		/// This result buffer is shared by all calls. Each DrawRandomFriend call overwrites it, so
		/// callers must read it before the next call.
		/// </summary>
		private static int[] drawRandomFriend_result = new int[4];
		public static int[] DrawRandomFriend(Graphics g, int center, int top)
		{
			LoadResource();
			FriendData friendData = MyFriend.GetInstance();
			// Returns null when the friend resources cannot be loaded or there is no random friend
			// to suggest. Otherwise it draws the suggestion card and returns its x, y, width 150
			// and height 53 for touch handling.
			if (resFriend_ == null || !friendData.ExistRandomFriend())
			{
				return null;
			}
			system.friend.ui.Friend friend = friendData.GetRandomFriend();
			int englishBonusWidth = 150;
			int englishBonusHeight = 53;
			int windowX = center - englishBonusWidth / 2;
			int windowY = top;
			resFriend_.DrawSeb(g, windowX, windowY, RESFRIEND_SEB_RANDOM_BG);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			string friendName = BririlinText.LT("<0>さん", SecureString.ToString((SecureString)AppData.GetInstance().RemoveDoubleWappenPhotoGraph((string)friend.name_)));
			g.DrawString(friendName, center, windowY+4, 2);
			FriendInfo friendInfo = GetFriendInfo(int.Parse((string)friend.friendId_));
			if (friendInfo != null && friendInfo.Rank != -1)
			{
				AppData appData = AppData.GetInstance();
				if (friendInfo.Leader != null)
				{
					appData.DrawHuman(g, center - 2 - 30, windowY + 20 + 4 + 10, 1, 2, friendInfo.Leader, 0, 0, -1);
				}
				appData.resGame_.DrawSebAnchor(g, center - 2, windowY + 20 + 4, 10, 1, 4);
				appData.DrawNumImage(g, 83, friendInfo.Rank, center + 2, windowY + 20 + 4 - 1, 0, 0);
			}
			g.SetColor(Graphics.GetColorOfRGB(85, 50, 16));
			g.DrawStringBold(BririlinText.LT("申請してみる"), center, windowY+37, Graphics.GetColorOfRGB(255, 246, 222), 2);
			resFriend_.seb[1].DrawFrame(g, windowX+4, windowY+50, resFriend_.img, 2, -1);
			resFriend_.seb[1].DrawFrame(g, windowX+129, windowY+50, resFriend_.img, 1, -1);
			resFriend_.seb[0].DrawFrame(g, windowX+42, windowY-11, resFriend_.img, 0, -1);
			// The returned bounds are the fixed 150x53 card placed so that it is centred on the
			// given centre.
			drawRandomFriend_result[0] = windowX;
			drawRandomFriend_result[1] = windowY;
			drawRandomFriend_result[2] = englishBonusWidth;
			drawRandomFriend_result[3] = englishBonusHeight;
			return drawRandomFriend_result;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Refreshes cached FriendInfo for every friend and pending application with two batch
		/// requests, skipping entries refreshed within 300000 of the current clock. It is called
		/// from the friend-list thread and makes blocking network calls.
		/// </summary>
		public void UpdateFriendInfo()
		{
			long time = bririlin.unity.util.ClockTime.GetTime();
			FriendData friendData = friendData_;
			BririlinService bririlinService = BririlinService.GetInstance();
			
			// Friends and applications are merged so both get ranks and leaders for the list's
			// application slot.
			java.util.Vector friends = new java.util.Vector();
			for (int i = 0; i < friendData.friendList_.Size(); i++)
			{
				friends.Add(friendData.friendList_.ElementAt(i)); 
			}
			for (int i = 0; i < friendData.applyList_.Size(); i++)
			{
				friends.Add(friendData.applyList_.ElementAt(i)); 
			}
			
			System.Collections.Generic.List<bririlin.unity.system.GameDataRecord> recordsPoints = new System.Collections.Generic.List<bririlin.unity.system.GameDataRecord>();
			for (int i = 0; i < friends.Size(); i++)
			{
				system.friend.ui.Friend friend = (system.friend.ui.Friend)friends.ElementAt(i);
				int friendId = java.lang.JInteger.ParseInt(friend.friendId_.Get());
				FriendInfo friendInfo = GetFriendInfo(friendId);
				// Entries younger than the freshness window are skipped. When every entry is
				// fresh, the early return below skips both requests.
				if (friendInfo != null && (time - friendInfo.Timestamp) <= 300000)
				{
					continue;
				}
				// The challenge request asks for the info string, rank, play points and stage.
				bririlin.unity.system.GameDataRecord record = new bririlin.unity.system.GameDataRecord(friendId, 0, true);
				record.Add("s_info");
				record.Add("rank");
				record.Add("playpoint");
				record.Add("advstg");
				recordsPoints.Add(record);
			}
			if (recordsPoints.Count <= 0)
			{
				return;
			}
			// Results are matched back to friends by ID rather than by position. Missing records,
			// and records without an info string, leave the cache unchanged.
			bririlin.unity.system.GameDataRecord[] gameDataRecords = bririlinService.ConnectGameData("t_gamedata_chal", recordsPoints.ToArray());
			foreach (bririlin.unity.system.GameDataRecord record in gameDataRecords)
			{
				if (record == null || !record.Exist())
				{
					continue;
				}
				for (int i = 0; i < friends.Size(); i++)
				{
					system.friend.ui.Friend friend = (system.friend.ui.Friend)friends.ElementAt(i);
					int friendId = java.lang.JInteger.ParseInt(friend.friendId_.Get());
					if (record.GetFriendId() != friendId)
					{
						continue;
					}
					string info = record.GetString("s_info");
					if (info == null)
					{
						// ない
						continue;
					}
					FriendInfo friendInfo = GetFriendInfo(friendId);
					if (friendInfo == null)
					{
						friendInfo = new FriendInfo(friendId);
						friendInfoList_.Add(friendInfo);
					}
					friendInfo.Rank = record.GetInteger("rank");
					friendInfo.PlayPoint = record.GetValue("playpoint");
					friendInfo.Stage = record.GetInteger("advstg");
					friendInfo.Timestamp = time;
					// The info string is split on '|'. Only its second field is used, to rebuild a
					// leader Character tagged with the friend's name and ID.
					string[] ary = info.Split(new char[] {'|'});
					string set1 = null;
					if (1 < ary.Length)
					{
						set1 = ary[1];
					}
					if (set1 != null)
					{
						Character crew = new Character(-1);
						crew.FromChallengeInfo(set1);
						crew.belongTeam_ = (string)friend.name_;
						crew.belongTeamId_ = friendId;
						friendInfo.Leader = crew;
					}
				}
			}
			
			// アリーナ情報
			for (int i = 0; i < recordsPoints.Count; i++)
			{
				// The same stale IDs are reused for the arena request. The info string is
				// requested again only when the first pass left no leader.
				recordsPoints[i] = new bririlin.unity.system.GameDataRecord(recordsPoints[i].GetFriendId(), 0, false);
				recordsPoints[i].Add("friendid");
				recordsPoints[i].Add("v0");
				recordsPoints[i].Add("defensed");
				recordsPoints[i].Add("chara_code");
				recordsPoints[i].Add("plane_code");
				recordsPoints[i].Add("rank");
				FriendInfo friendInfo = GetFriendInfo(recordsPoints[i].GetFriendId());
				if (friendInfo == null || friendInfo.Leader == null)
				{
					recordsPoints[i].Add("s_info");
				}
			}

			// Any returned arena record marks the friend as having arena data and refreshes the
			// timestamp.
			gameDataRecords = bririlinService.ConnectGameData("t_gamedata_arena", recordsPoints.ToArray());
			foreach (bririlin.unity.system.GameDataRecord record in gameDataRecords)
			{
				if (record == null || !record.Exist())
				{
					continue;
				}
				for (int i = 0; i < friends.Size(); i++)
				{
					system.friend.ui.Friend friend = (system.friend.ui.Friend)friends.ElementAt(i);
					int friendId = java.lang.JInteger.ParseInt(friend.friendId_.Get());
					if (record.GetFriendId() != friendId)
					{
						continue;
					}
					FriendInfo friendInfo = GetFriendInfo(friendId);
					if (friendInfo == null)
					{
						friendInfo = new FriendInfo(friendId);
						friendInfoList_.Add(friendInfo);
					}
					friendInfo.ArenaScore_ = record.GetInteger("v0");
					// The defended time is multiplied by 1000 before it is stored. The match
					// checks compare it against ClockTime.GetTime() minus 10800000.
					friendInfo.ArenaDefensed_ = record.GetValue("defensed") * 1000;
					friendInfo.ArenaCharaCode_ = record.GetInteger("chara_code");
					friendInfo.ArenaPlaneCode_ = record.GetInteger("plane_code");
					int arenaRank = record.GetInteger("rank");
					// The displayed rank becomes the higher of the challenge rank and the arena
					// rank.
					if (arenaRank > friendInfo.Rank)
					{
						friendInfo.Rank = arenaRank;
					}
					friendInfo.ArenaExist_ = true; 
					friendInfo.Timestamp = time;
					// A leader is built from the arena members only if the challenge data gave
					// none, and the first member is used.
					if (friendInfo.Leader == null)
					{
						string info = record.GetString("s_info");
						if (info != null)
						{
							Character[] members = game.ArenaLog.MakeMembers(record.GetString("s_info"), (string)friend.name_, friendId);
							if (members.Length > 0)
							{
								friendInfo.Leader = members[0];
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the cache for one friend from challenge data only. A null friend, or one with
		/// an empty ID, is ignored. Entries younger than 180000 are kept as they are.
		/// </summary>
		public static void UpdateFriendInfo(system.friend.ui.Friend friend)
		{
			long time = bririlin.unity.util.ClockTime.GetTime();
			if (friend == null || friend.friendId_ == null || friend.friendId_.Length() == 0)
			{
				return;
			}
			int friendId = int.Parse((string)friend.friendId_);
			BririlinService bririlinService = BririlinService.GetInstance();
			FriendInfo friendInfo = GetFriendInfo(friendId);
			// The window here is shorter than the 300000 used by the list refresh, so a friend who
			// was just searched for is fetched again sooner.
			if (friendInfo != null && (time - friendInfo.Timestamp) <= 180000)
			{
				return;
			}
			bririlin.unity.system.GameDataRecord record = new bririlin.unity.system.GameDataRecord(friendId, 0, true);
			record.Add("s_info");
			record.Add("rank");
			record.Add("playpoint");
			record.Add("advstg");
			record = bririlinService.ConnectGameData("t_gamedata_chal", record);
			if (record == null || !record.Exist())
			{
				return;
			}
			string info = record.GetString("s_info");
			if (info == null)
			{
				// ない
				return;
			}
			// A cache entry is created only once the server has returned an info string, so a
			// friend with no data never gets an empty entry.
			if (friendInfo == null)
			{
				friendInfo = new FriendInfo(friendId);
				friendInfoList_.Add(friendInfo);
			}
			friendInfo.Rank = record.GetInteger("rank");
			friendInfo.PlayPoint = record.GetValue("playpoint");
			friendInfo.Stage = record.GetInteger("advstg");
			friendInfo.Timestamp = time;
			string[] ary = info.Split(new char[] {'|'});
			string set1 = null;
			if (1 < ary.Length)
			{
				set1 = ary[1];
			}
			if (set1 != null)
			{
				Character crew = new Character(-1);
				crew.FromChallengeInfo(set1);
				crew.belongTeam_ = (string)friend.name_;
				crew.belongTeamId_ = friendId;
				friendInfo.Leader = crew;
			}
		}

		/// <summary>
		/// A linear search of the shared cache by ID. It returns null when the friend has never
		/// been fetched, and every caller treats that as having no data.
		/// </summary>
		public static FriendInfo GetFriendInfo(int friendId)
		{
			for (int i = 0; i < friendInfoList_.Count; i++)
			{
				FriendInfo friendInfo = friendInfoList_[i];
				if (friendInfo.FriendId == friendId)
				{
					return friendInfo;
				}
			}
			return null;
		}
	}
}
