/*
 * Keeps the game's shared state current and draws small overlays, reading and writing the save_
 * arrays (ints, lngs, strs) and the area, stage, item, campaign and trial tables.
 * UpdateGuerrillaField runs in two passes: first it hides timed-out guerrilla areas and resets
 * their stages; then it decides which areas appear and refills their maps with events by weighted
 * random placement. Timed state works the same way in several places: a start time is stored in
 * milliseconds and later compared with GetTimeMillis. This applies to item effects, challenge
 * tickets, trial days and the guerrilla cooldowns. StartTrialEvents must run before
 * UpdateTrialEvents, because it allocates the seven trial slots and sets the active flag.
 * GetFighterCache stamps each entry with the current frame, and UpdateFighterCache drops entries
 * that were not requested in the current or previous frame.
 */
namespace main
{
	using System;
	using System.Collections.Generic;
	using bririlin.unity.form;
	using bririlin.unity.graph;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using data;
	using form;
	using game;
	using java;
	using surface;
	using java.lang;

	/// <summary>
	/// 本編ゲームにおける全データの管理を行います.
	/// </summary>
	public partial class AppData : SaveRecorder
	{
		//=================================================================
		// 自動セーブ関連 / Automatic save-related
		//=================================================================
		/// <summary>
		/// 自動セーブの描画を行います.
		/// </summary>
		/// <param name="g">グラフィクスインスタンス.</param>
		public void DrawAutoSave(Graphics g)
		{
			// Nothing is drawn unless showSave_ is set. Each drawn call advances showSaveFrame_,
			// and the flag clears itself once the animation has played through.
			if (!(showSave_)) {
				return;
			}
			GameView view = GameView.GetInstance();
			// Rendering is reset, clipped to the game view and scaled, so the coordinates below
			// are in game units.
			g.ResetRender();
			g.SetRenderRect(view.GetX(), view.GetY(), view.GetWidth(), view.GetHeight());
			g.Scale(view.GetScaleRatio());
			FormManager fm = FormManager.GetInstance();
			// The anchor starts at the right edge of the game area. On the main form it drops
			// below VIEW_Y and moves left by 1 plus 15 per active using item, so two items give x
			// = width - 31.
			int x = view.GetGameWidth();
			int y = 0;
			FormBase baseForm = fm.GetForm(0);
			if (baseForm.GetId() == FormConst.FORMID_MAIN) {
				y = GameForm.VIEW_Y + 15;
				if (usingItems_.Count > 0) {
					x -= 1 + usingItems_.Count * 15;
				}
			}
			if (baseForm.GetId() == FormConst.FORMID_FIELD) {
				y = FieldForm.VIEW_Y;
			}
			if (baseForm.GetId() == FormConst.FORMID_BATTLE) {
				y = BattleForm.VIEW_Y;
			}
			// A stage form anywhere in the form stack overrides y to 0. This check runs after the
			// base-form checks, so it wins over them.
			for (int i = 0; i < fm.GetFormsNum(); i++) {
				baseForm = fm.GetForm(i);
				if (baseForm.GetId() == FormConst.FORMID_STAGE) {
					y = 0;
				}
			}
			g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
			// The frame index is showSaveFrame_ / 2, so each animation frame is shown for two draw
			// calls.
			resCom_.DrawSebAnchor(g, x - 1, y + 1, RESCOM_SAVE, showSaveFrame_ / 2, Graphics.RIGHT);
			g.PopMatrix();
			showSaveFrame_++;
			// For example, with a maximum frame of 10 the indicator hides after 20 calls.
			if (showSaveFrame_ / 2 >= resCom_.seb[RESCOM_SAVE].GetMaxFrame()) {
				showSave_ = false;
			}
		}

		/// <summary>
		/// ガイドを表示するようにセットします.
		/// </summary>
		/// <param name="id">ガイドのID.</param>
		public void SetTouchGuide(int id)
		{
			// Each guide entry is a pair: [0] is the visible flag and [1] counts how many times it
			// was set. Ids outside the table are ignored.
			if (0 <= id && id < touchGuide_.Length) {
				touchGuide_[id][0] = 1;
				touchGuide_[id][1]++;
			}
		}
		/// <summary>
		/// ガイドを非表示になるようにリセットします.
		/// </summary>
		/// <param name="id">ガイドのID.</param>
		public void ClearTouchGuide(int id)
		{
			if (0 <= id && id < touchGuide_.Length) {
				// Only the visible flag is cleared; the set count is kept.
				touchGuide_[id][0] = 0;
			}
		}


		//=================================================================
		// ワッペン関連 / Wappen
		//=================================================================
		/// <summary>
		/// チーム名を返します.
		/// </summary>
		/// <returns>チーム名.</returns>
		/// <param name="name">ユーザーの入力名 / User input.</param>
		public string GetTeamName(string name = null)
		{
			// When no name is passed, the first saved string is used.
			if (name == null) {
				name = (string)save_.strs[0];
			}
			// Every wappen code is first stripped wherever it appears. The reverse loop then
			// prepends the codes of obtained wappen, which leaves them in ascending index order.
			// Example: wappen 0 and 2 obtained with codes A and C, name "xA" becomes "x", then
			// "Cx", then "ACx".
			for (int i = 0; i < wappenData_.Length; i++) {
				if (wappenData_[i] == null) {
					continue;
				}
				name = name.Replace(wappenData_[i].GetPhotoGraphCode(), string.Empty);
			}
			for (int i = wappenData_.Length - 1; i >= 0; i--) {
				WappenData wappen = wappenData_[i];
				if (wappen != null && wappen.HasGet()) {
					name = wappen.GetPhotoGraphCode() + name;
				}
			}
			return name;
		}
	
		/// <summary>
		/// 技術レベルを描画します.
		/// </summary>
		/// <param name="g">グラフィックスインスタンス.</param>
		/// <param name="x">位置のX座標.</param>
		/// <param name="y">位置のY座標.</param>
		/// <param name="level">レベル.</param>
		public void DrawTechnologyBar(Graphics g, int x, int y, int level)
		{
			// Frame 0 is the bar background, then one frame-1 pip is drawn per level, 9 px apart.
			// Level 3 puts pips at x+1, x+10 and x+19; level 0 or less draws only the background.
			resCom_.DrawSeb(g, x, y, 209, 0);
			for (int i = 0; i < level; i++) {
				resCom_.DrawSeb(g, x + 1 + 9 * i, y + 1, 209, 1);
			}
		}
		

		//=================================================================
		// 回復ボタン関連 / Recovery button
		//=================================================================
		public int GetRecoveryCost()
		{
			// The cost rises with the saved recovery count: 0 or less gives 2, 1 gives 4, and 2 or
			// more gives 5.
			int trys = save_.ints[SAVEI_RECOVERY_COUNT];
			int cost = 0;
			if (trys <= 0) {
				cost = 2;
			} else if (trys == 1) {
				cost = 4;
			} else {
				cost = 5;
			}
			return cost;
		}
		
		
		//=================================================================
		// コンティニュー関連 / Retry about
		//=================================================================
		public int GetRetryCost()
		{
			int trys = save_.ints[143];
			int cost = 10;
			return cost;
		}
		

		//=================================================================
		// カードリセットボタン関連 / Reset button
		//=================================================================
		public int GetCardResetCost()
		{
			int trys = save_.ints[134];
			int cost = 5;
			return cost;
		}
		
		//=================================================================
		// アルファバナー / AlphaBanner
		//=================================================================
		public void DrawAbfaraBanner(Graphics g)
		{
			// The banner is only drawn once event 118 has run.
			if (!(CheckAlreadyEvent(118))) {
				return;
			}
			GameView view = GameView.GetInstance();
			g.PushOrigin(0, 0, false);
			int px = 120;
			int py = view.GetGameHeight() - 25;
			float ratio = 0.5f;
			Matrix m = Matrix.Scale(ratio, ratio, 0, 0);
			g.PushMatrix(m);
			// The frame toggles between 0 and 1 every 10 loop counts, which makes the banner
			// blink.
			resCom_.DrawSeb(g, px, py, 210,  FormManager.GetInstance().loopCounter_ / 10 % 2);
			// While touch 40 is held, the same frame is drawn again additively at 128 to highlight
			// it.
			if (view.CheckTouch(40)) {
				g.SetRenderMode(Graphics.BM_ADD, 128);
				resCom_.DrawSeb(g, px, py, 210,  FormManager.GetInstance().loopCounter_ / 10 % 2);
				g.SetRenderMode();
			}
			g.PopMatrix();
			// The touch region starts at px, py offset by the bounding rect, which is scaled by
			// the same 0.5 ratio as the drawing, and it gets extra margins.
			int[] rect = resCom_.seb[210].GetBoundingRect();
			GameView.AddTouch(g, 40, px + (int)(rect[0] * ratio), py + (int)(rect[1] * ratio), (int)(rect[2] * ratio), (int)(rect[3] * ratio), 0, bririlin.unity.surface.TouchOption.Create().Margin(10, 10, 5, 5));
			g.PopOrigin();
		}


		//=================================================================
		// 履歴ボックス / Rireki box
		//=================================================================
		public void DrawRirekiBox(Graphics g, int x, int y, int width)
		{
			// The box is drawn in three slices: a left cap at x, a middle frame repeated over
			// width - 20 from x + 10, and a right cap at x + width - 10. With width 100 the caps
			// sit at x and x + 90 and the middle spans 80 px.
			resGame_.DrawSeb(g, x, y, 97, 0);
			DrawSebRepeat(g, resGame_, x + 10, y, 97, 1, width - 20);
			resGame_.DrawSeb(g, x + width - 10, y, 97, 2);
		}

		//=================================================================
		// ログイン報酬系 / Login bouns
		//=================================================================
		public int GetLoginGoldMax()
		{
			// Adds 100 per step of save_.ints[24] above 1: a value of 1 gives 1000 and 5 gives
			// 1400.
			return 1000 + (save_.ints[24] - 1) * 100;
		}
		public int GetLoginMedalMax()
		{
			// The maximum is 50 minus save_.ints[132], so it shrinks as that count grows.
			return 50 - save_.ints[132];
		}
		public int GetLoginPointMax()
		{
			// Adds one point per three steps of save_.ints[24]: values 1 to 3 give 10, 4 gives 11
			// and 7 gives 12.
			return 10 + (save_.ints[24] - 1) / 3;
		}


		//=================================================================
		// 被りワッペン削除 / Delete Wappen about
		//=================================================================
		/// <summary>
		/// 被りワッペンを削除した文字列を返します.
		/// </summary>
		/// <returns>ワッペンを削除した文字列.</returns>
		/// <param name="str">オリジナルの文字列.</param>
		public string RemoveDoubleWappenPhotoGraph(string str)
		{
			// A null string is returned as it is.
			if (str == null) {
				return str;
			}
			// Every occurrence of each code that is present is removed and remembered. One copy of
			// each found code is then prepended in index order, so duplicates collapse to a single
			// leading copy. With codes A and B, "BxAyA" becomes "xy" and then "ABxy". Unlike
			// GetTeamName, this depends on presence in the string, not on HasGet.
			bool[] removes = new bool[wappenData_.Length];
			for (int i = 0; i < wappenData_.Length; i++) {
				if (wappenData_[i] == null) {
					continue;
				}
				string pho = wappenData_[i].GetPhotoGraphCode();
				if (!(str.Contains(pho))) {
					continue;
				}
				removes[i] = true;
				str = str.Replace(pho, string.Empty);
			}
			for (int i = wappenData_.Length - 1; i >= 0; i--) {
				WappenData wappen = wappenData_[i];
				if (wappen != null && removes[i]) {
					str = wappen.GetPhotoGraphCode() + str;
				}
			}
			return str;
		}
	

		//=================================================================
		// ゲリラエリア / Guerrilla area
		//=================================================================
		/// <summary>
		/// ゲリラ出現状況を更新します.
		/// </summary>
		/// <param name="notice">出現状況の変化があったときに通知を促します / Urges notice when there is a change in the gurriria state.</param>
		public void UpdateGuerrillaField(bool notice = true)
		{
			// A wrapper that runs the full update and discards the hide and show lists.
			List<AreaData> hide;
			List<AreaData> show;
			UpdateGuerrillaField(out hide, out show, notice);
		}
		
		/// <summary>
		/// ゲリラ出現状況を更新します.
		/// </summary>
		/// <param name="notice">出現状況の変化があったときに通知を促します / Urges notice when there is a change in the gurriria state.</param>
        public void UpdateGuerrillaField(out List<AreaData> hide, out List<AreaData> show, bool notice = true)
		{
			// Calendar element 3 is matched against each area's guerrillaDay_ list. Elements 0 to
			// 2 are compared later to detect a same-date appearance.
			long utcNow = GetTimeMillis();
			int[] now  = Util.ArrayCopy(GetCalendar(utcNow));
			int today = now[3];
			hide = new List<AreaData>();
			show = new List<AreaData>();
			// Expiry pass: remaining time is guerrillaTime_ hours minus the time since
			// guerrillaBeginTime_. With 2 hours, begun 2.5 hours ago, the remaining time is
			// negative and the area is hidden.
			for (int i = 0; i < areaData_.Length; i++) {
				AreaData area = areaData_[i];
				if (area == null || !(area.IsGuerrilla())) {
					continue;
				}
				if (!(area.IsAppear())) {
					continue;
				}
				long term = area.guerrillaTime_ * 60L * 60L * 1000L - (GetTimeMillis() - area.guerrillaBeginTime_);
				if (term <= 0) {
					hide.Add(area);
					// Hiding resets each stage of the area: achievement goes to 0, the visibility
					// mask is cleared, drops are reset and every map event returns to its initial
					// state.
					area.ChangeState(AreaData.STATE_HIDE);
					for (int j = 0; j < area.stages_.Length; j++) {
						StageData stage = stageData_[area.stages_[j]];
						stage.achieveRatio_ = 0;
						for (int x, y = 0; y < stage.visibleMapChips_.Length; y++) {
							for (x = 0; x < stage.visibleMapChips_[y].Length; x++) {
								stage.visibleMapChips_[y][x] = 0;
							}
						}
						stage.appearDropItems_ = new int[stage.dropItems_.Length];
						stage.fieldDropItems_ = new java.util.Vector();
						stage.acquireDropItem_ = 0;
						for (int k = 0; k < stage.mapEvents_.Length; k++) {
							stage.mapEvents_[k].ChangeState(MapEventData.STATE_INIT);
						}
					}
					// ゲリラが隠れたらさるれちぇくは終了する / SarlletClose when guerrilla hide
					if (!(CheckAlreadyEvent(CommuData.COMMU_SARLLET_CLOSE))) {
						ExecEvent(CommuData.COMMU_SARLLET_CLOSE, hide[0].name_);
						return;
					}
				}
			}
			// Appearance pass over guerrilla areas that are not currently showing.
			for (int i = 0; i < areaData_.Length; i++) {
				AreaData area = areaData_[i];
				if (area == null || !(area.IsGuerrilla())) {
					continue;
				}
				if (area.IsAppear()) {
					continue;
				}
				// With notice off, areas still in STATE_INIT are skipped, so they cannot trigger
				// the first-appearance event and dialog.
				if (!(notice) && area.state_ == AreaData.STATE_INIT) {
					continue;
				}
				if (!CheckTermScript(area.termsScript_)) {
					continue;
				}
				bool appear = false;
				bool rare = false;
				if (area.id_ == FieldConst.AREAID_GACHINKO) {
					// For this area, save_.lngs[30] holds the chosen appearance start. It is
					// chosen again when it is more than three days old or when calendar element 0
					// or 1 differs from now.
					int[] before = GetCalendar((long)save_.lngs[30]);
					if (utcNow - (long)save_.lngs[30] > 1000L * 60 * 60 * 24 * 3 || now[0] != before[0] || now[1] != before[1]) {
						List<long> canditate = new List<long>();
						// Walks day by day through the current month, then the next, until
						// calendar element 1 changes. A day whose element 3 is 1 starts a new
						// block. Candidates are days in even-numbered blocks that have not ended
						// and whose element 3 is in guerrillaDay_. A non-matching day after a
						// candidate stops the walk, so the candidates form one consecutive run.
						for (int j = 0; j < 2; j++) {
							long time = GetCalendarTime(now[0], now[1] + j, 1, 0, 0, 0, 0);
							int month = GetCalendar(time)[1];
							int index = 0;
							int div = 0;
							while (true) {
								int[] item = GetCalendar(time);
								if (item[1] != month) {
									break;
								}
								if (item[3] == 1 && div > 0) {
									index++;
									div = 0;
								}
								if (index % 2 == 0 && utcNow < time + 24L * 60 * 60 * 1000 && Util.Search(area.guerrillaDay_, item[3]) != -1) {
									canditate.Add(time);
								} else if (canditate.Count > 0) {
									break;
								}
								div++;
								time += 24L * 60 * 60 * 1000;
							}
							if (canditate.Count > 0) {
								break;
							}
						}
						// With no candidate in either month, the area is skipped this update.
						if (canditate.Count <= 0) {
							continue;
						}
						// The random source is seeded with the first candidate, so the same run
						// always yields the same pick. It is then reseeded from the clock.
						Util.Randomize(canditate[0]);
						save_.lngs[30] = canditate[Util.Random(canditate.Count)];
						Util.Randomize(JSystem.CurrentTimeMillis());
					}
					 
					// The area appears for the 24 hours starting at the stored time.
					if ((long)save_.lngs[30] <= utcNow && utcNow <= (long)save_.lngs[30] + 1000L * 60 * 60 * 24) {
						appear = true;
					}
				} else if (area.id_ == FieldConst.AREAID_SARLLET) {
					// The area stays hidden until the cooldown in save_.lngs[31] passes. It
					// appears on listed days and is marked rare when CheckPeriodicalGuerrillaEgg
					// allows.
					if (utcNow < (long)save_.lngs[31]) {
						continue;
					}
					appear = (Util.Search(area.guerrillaDay_, today) != -1);
					if (CheckPeriodicalGuerrillaEgg()) {
						rare = true;
					}
				} else {
					appear = (Util.Search(area.guerrillaDay_, today) != -1);
				}
				if (!(appear) && !(rare)) {
					continue;
				}
				// If the last appearance began on the same calendar date as now, the area only
				// continues as a rare appearance. On a new date rare is cleared, so a normal
				// appearance is not counted as rare. A rare-only appearance skips this block
				// entirely.
				if (appear) {
					bool isNextDay = true;
					if (area.guerrillaBeginTime_ != 0L) {
						int[] log = GetCalendar(area.guerrillaBeginTime_);
						if (now[0] == log[0] && now[1] == log[1] && now[2] == log[2]) {
							isNextDay = false;
						}
					}
					if (isNextDay) {
						rare = false;
					} else if (!(rare)) {
						continue;
					}
				}
				// Leaving STATE_INIT for the first time fires the appearance event and pushes the
				// advertise dialog.
				if (area.state_ == AreaData.STATE_INIT) {
					ExecEvent(CommuData.COMMU_GUERRILLA_APPEAR, area.name_);
					// 広報ダイアログは呼ぶが、エリアを跨いでの遷移をしない / Invite dialog, but dont change area.
					SubForm advertise = new SubForm(FormConst.FORMID_ADVERTISE);
					advertise.area_ = area;
					Push(advertise);
				}
				show.Add(area);
				area.ChangeState(AreaData.STATE_VISIBLE);
				area.guerrillaBeginTime_ = GetTimeMillis();
				if (area.id_ == FieldConst.AREAID_SARLLET) {
					// Next allowed appearance: begin time plus guerrillaTime_ hours plus 1,800,000
					// ms, the hours counted in ms.
					save_.lngs[31] = area.guerrillaBeginTime_ + area.guerrillaTime_ * 60 * 60 * 1000 + 1000L * 60 * 60 / 2;
					// Storing the rare begin time lets CheckPeriodicalGuerrillaEgg allow at most
					// one rare appearance per date.
					if (rare) {
						save_.lngs[32] = area.guerrillaBeginTime_;
					}
				}
				if (area.id_ == FieldConst.AREAID_GACHINKO) {
					save_.ints[152] = 0;
				}
				// Each stage is regenerated. A stage already marked succeeded makes the area
				// complete; then the empty map chips are gathered as placement candidates.
				for (int j = 0; j < area.stages_.Length; j++) {
					StageData stage = stageData_[area.stages_[j]];
					if (stage.state_ == StageData.STATE_SUCCEED) {
						area.ChangeState(AreaData.STATE_COMPLETE);
					}
					stage.ResetLevel();
					List<int[]> empties = new List<int[]>();
					int[] b = null;
					int[] m = null;
					for (int z, y = 0; y < stage.mapchips_.Length; y++) {
						for (z = 0; z < stage.mapchips_[y].Length; z++) {
							int[] mapchip = stage.mapchips_[y][z];
							// Chips whose element 1 is -1 never take events. Codes of 100 or more
							// from an earlier placement are cleared to -1 first, so those chips
							// count as empty again.
							if (mapchip[1] == -1) {
								continue;
							}
							if (mapchip[2] >= 100) {
								mapchip[2] = -1;
							}
							int code = mapchip[2];
							if (code == -1 || code == StageData.EVENT_MEDAL || code == StageData.EVENT_DAMAGE || code == StageData.EVENT_FREE) {
								// Empty chips (no event, medal, damage or free) start with weight
								// MAX100. The last generator chip and the last cockpit or battle
								// chip found become the two centres.
								empties.Add(new int[] {z, y, GameConst.MAX100 * 1});
							}
							if (code == StageData.EVENT_GENERATOR) {
								b = new int[] {z, y};
							}
							if (code == StageData.EVENT_COCKPIT || code == StageData.EVENT_BATTLE) {
								m = new int[] {z, y};
							}
						}
					}
					// Each empty chip's weight is capped by an eased value of its squared distance
					// to each centre, with range 5*5. A centre that was not found is skipped.
					for (int x = 0; x < empties.Count; x++) {
						for (int y = 0; y < 2; y++) {
							int[] center = y == 0 ? b : m;
							if (center == null) {
								continue;
							}
							int dx = empties[x][0] - center[0];
							int dy = empties[x][1] - center[1];
							int value = Graph.Easing(0, GameConst.MAX100, 5 * 5, dx * dx + dy * dy, -80);
							if (value < empties[x][2]) {
								empties[x][2] = value;
							}
						}
					}
					// Each map event gets a chip by weighted random choice. If the total weight is
					// 0, the remaining events are left unplaced. With weights 100, 0 and 50 the
					// total is 150; a draw of 120 passes the running sums 100, 100 and 150 and
					// picks the third chip. A zero-weight chip is never picked.
					for (int x = 0; x < stage.mapEvents_.Length; x++) {
						int div = 0;
						for (int k = 0; k < empties.Count; k++) {
							div += empties[k][2];
						}
						if (div <= 0) {
							break;
						}
						int rand = Util.Random(div);
						div = 0;
						int[] item = null;
						for (int k = 0; k < empties.Count; k++) {
							div += empties[k][2];
							if (rand < div) {
								item = empties[k];
								break;
							}
						}
						if (item == null) {
							break;
						}
						// A placed event is stored as 100 plus its id, which is why
						// codes of 100 and above are treated as placed events.
						stage.mapchips_[item[1]][item[0]][2] = 100 + stage.mapEvents_[x].id_;
						// After a pick, all weights, including the picked chip's at distance 0,
						// are capped by an eased value of their distance to it. Vertical distance
						// counts double and the range is 100, which spreads later events apart.
						for (int k = 0; k < empties.Count; k++) {
							int dx = empties[k][0] - item[0];
							int dy = (empties[k][1] - item[1]) * 2;
							int value = Graph.Easing(0, GameConst.MAX100, 100, dx * dx + dy * dy, -80);
							if (value < empties[k][2]) {
								empties[k][2] = value;
							}
						}
					}
					stage.ResetMap();
				}
			}
			// Leave messages are shown only when areas hid and none appeared; an appearance
			// message is shown for each shown area.
			if (hide.Count > 0 && show.Count == 0) {
				foreach(AreaData item in hide) {
					AddPopupScriptBuffer(null, 0, Language.LT("<co=60,100,200><0></co>が去りました", item.name_));
				}
				
			}
			if (show.Count > 0) {
				foreach(AreaData item in show) {
					AddPopupScriptBuffer(null, 0, Language.LT("<co=60,100,200><0></co>が出現!!", item.name_));
				}
			}
		}

		public List<AreaData> GetAppearGuerrilla()
		{
			// Returns null instead of an empty list when no guerrilla area is showing.
			List<AreaData> list = null;
			for (int i = 0; i < areaData_.Length; i++) {
				AreaData area = areaData_[i];
				if (area == null) {
					continue;
				}
				if (!area.IsGuerrilla()) {
					continue;
				}
				if (!area.IsAppear()) {
					continue;
				}
				if (list == null) {
					list = new List<AreaData>();
				}
				list.Add(area);
			}
			return list;
		}


		//=================================================================
		// 使用アイテム管理 / Using item state
		//=================================================================
		/// <summary>
		/// 使用アイテムを追加します.
		/// </summary>
		/// <param name="itemId">アイテムID.</param>
		public void AddUsingItem(int itemId)
		{
			ItemData item = itemData_[itemId];
			// Items whose toolUseTime_ is -1 are not tracked.
			if (item.toolUseTime_ == -1) {
				return;
			}
			// An entry holds [0] the id, [1] the first start time and [2] the total duration in
			// ms. Using the item again extends [2] without moving the start: a 30-minute item used
			// twice gives 3,600,000 ms from the first use.
			long[] values = GetUsingItem(itemId);
			if (values == null) {
				values = new long[10]; // ID + 開始時間 + 効果時間
				values[0] = itemId;
				values[1] = GetTimeMillis();
				usingItems_.Add(values);
			}
			values[2] += item.toolUseTime_ * 60 * 1000;
		}

		/// <summary>
		/// 使用アイテムが取得します.
		/// </summary>
		/// <returns>The using item.</returns>
		/// <param name="itemId">Item identifier.</param>
		public long[] GetUsingItem(int itemId)
		{
			// Returns the stored array itself, so changes to it affect the list. Returns null when
			// the item is not active.
			for (int i = 0; i < usingItems_.Count; i++) {
				if (usingItems_[i][0] == itemId) {
					return usingItems_[i];
				}
			}
			return null;
		}
		/// <summary>
		/// 使用アイテムの更新します.
		/// </summary>
		public void UpdateUsingItems(bool popup = true)
		{
			// The loop runs backwards so that RemoveAt does not skip the next entry. An effect
			// ends once the elapsed time reaches its total duration.
			for (int i = usingItems_.Count - 1; i >= 0; i--) {
				long[] tool = usingItems_[i];
				long term = GetTimeMillis() - tool[1];
				if (term >= tool[2]) {
					if (popup) {
						AddPopupMessage(0, Language.LT("<co=60,100,200><0></co>の効果が切れました", itemData_[tool[0]].name_));
					}
					usingItems_.RemoveAt(i);
				}
			}
		}



		//=================================================================
		// ステータス表示 / StatusField
		//=================================================================
		/// <summary>
		/// 時間を表示します.
		/// </summary>
		/// <param name="g">グラフィックスインスタンス.</param>
		/// <param name="x">描画位置のX座標.</param>
		/// <param name="y">描画位置のY座標.</param>
		/// <param name="time">時間(ミリ秒で指定する).</param>
		/// <param name="anchor">アンカー.</param>
		public void DrawTimeDigital(Graphics g, float x, float y, long time, int anchor = 0, bool mini = false)
		{
			// Milliseconds are truncated to seconds. Under a minute only the seconds are shown,
			// under an hour "m:ss", otherwise "h:mm:ss". 125,000 ms gives "2:05"; 3,725,000 ms
			// gives ":05" and 62 minutes, so "1:02:05".
			time /= 1000L;
			string str = string.Empty;
			if (time < 60) {
				str = string.Empty + time;
			} else {
				str = ":" + StringUtil.FormatString((time % 60L).ToString(), 2, '0') + str;
				time /= 60L;
				if (time < 60) {
					str = time + str;
				} else {
					str = (time / 60L) + ":" + StringUtil.FormatString((time % 60L).ToString(), 2, '0') + str;
				}
			}
			if (mini) {
				g.PushMatrix(null);
				int seb = RESCOM_NUM33B;
				int[] rect = resCom_.seb[seb].GetSprite(0, 0);
				// Digits advance by the sprite width minus 1 and colons by 2 px. The total width
				// is measured first so the anchor can be applied.
				int w = rect[4] - 1;
				int h = rect[5];
				float width = 0;
				for (int i = 0; i < str.Length; i++) {
					if (str[i] == ':') {
						width += 2;
					} else {
						width += w;
					}
				}
				float fx = x;
				float fy = y;
				// The requested position is passed to DrawFrame, while anchor offsets and glyph
				// advances move through a translation matrix.
				x = y = 0;
				if ((anchor & Graphics.HCENTER) != 0) {
					x -= width / 2;
				} else if ((anchor & Graphics.RIGHT) != 0) {
					x -= width; 
				}
				if ((anchor & Graphics.VCENTER) != 0) {
					y -= h / 2;
				} else if ((anchor & Graphics.BOTTOM) != 0) {
					y -= h;
				}
				for (int i = 0; i < str.Length; i++) {
					// The frame index is the character code minus 48, so '0' to '9' map to 0 to 9
					// and ':' maps to 10. Spaces are not drawn but still advance.
					char c = str.CharAt(i);
					if (c != ' ') {
						g.SetMatrix(Matrix.Translate(x, y));
						resCom_.seb[seb].DrawFrame(g, fx, fy, resCom_.img, c - 48, -1);
					}
					if (str[i] == ':') {
						x += 2;
					} else {
						x += w;
					}
				}
				g.PopMatrix();
			} else {
				// The normal size uses number image set 84.
				DrawNumImage(g, 84, str, x, y, 0, anchor);
			}
		}
		
		
		//=================================================================
		// キャンペーン / Campaign
		//=================================================================
		/// <summary>
		/// いずれかのキャンペーンを利用しているかを返します.
		/// </summary>
		/// <returns><c>true</c>キャンペーン利用中である場合.</returns>
		public bool IsCampaign()
		{
			// A campaign counts as in use only in STATE_PERIOD; null slots are skipped.
			for (int i = 0; i < campaignData_.Length; i++) {
				CampaignData campaign = campaignData_[i];
				if (campaign != null && campaign.state_ == CampaignData.STATE_PERIOD) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// 利用中のキャンペーンを返します
		/// </summary>
		/// <returns>利用中のキャンペーン.</returns>
		public CampaignData[] GetPeriodCampaigns()
		{
			List<CampaignData> campaigns = new List<CampaignData>();
			for (int i = 0; i < campaignData_.Length; i++) {
				CampaignData campaign = campaignData_[i];
				if (campaign != null && campaign.state_ == CampaignData.STATE_PERIOD) {
					campaigns.Add(campaign);
				}
			}
			return campaigns.ToArray();
		}

		/// <summary>
		/// キャンペーンの状態を更新します.
		/// </summary>
		public void UpdateCampaigns()
		{
			for (int i = 0; i < campaignData_.Length; i++) {
				if (campaignData_[i] != null) {
					// Each campaign updates its own state, which the two methods above then read.
					campaignData_[i].Update();
				}
			}
		}



		//=================================================================
		// トランク / Trunk
		//=================================================================
		public int GetTrunkMax()
		{
			// Capacity is 10 plus 5 per expansion: 3 expansions give 25, and 8, the value
			// GetTrunkExpandMax returns, give 50.
			return 10 + save_.ints[SAVEI_TRUNK_EXPAND] * GetTrunkExpandAdd();
		}
		public int GetTrunkExpandMax()
		{
			return 8;
		}
		public int GetTrunkExpandCost()
		{
			return 10;
		}
		public int GetTrunkExpandAdd()
		{
			return 5;
		}
		

		//=================================================================
		// 不定期ゲリラエンカウント / Guerrilla encount
		//=================================================================
		public bool CheckPeriodicalGuerrillaEgg(long utcNow = -1)
		{
			// A value of -1 means the current time.
			if (utcNow == -1) {
				utcNow = GetTimeMillis();
			}
			long now = GetLocalTime(utcNow);
			int[] rare = GetCalendar(CheckPeriodicalGuerrillaEgg_tmp1, (long)save_.lngs[32]);
			int[] today = GetCalendar(CheckPeriodicalGuerrillaEgg_tmp2);
			// The local time is split into a day number and the time within that day. The result
			// is true only from the second half of even-numbered days, and only when the date
			// stored in save_.lngs[32] differs in elements 0 to 2 from the calendar in the second
			// buffer. Local 13:00 on day 20000 qualifies; any time on day 20001 does not.
			int day = (int)(now / (24L * 60 * 60 * 1000));
			long time = now % (24L * 60 * 60 * 1000);
			if (day % 2 == 0 && time >= 12L * 60 * 60 * 1000) {
				if (rare[0] != today[0] || rare[1] != today[1] || rare[2] != today[2]) {
					return true;
				}
			}
			return false;
		}
		
		//=================================================================
		// タイムゾーン関連 / Time zone related
		//=================================================================
		/// <summary>
		/// ローカルタイムを取得します.
		/// </summary>
		/// <returns>ローカルタイム.</returns>
		/// <param name="utcTime">UTC時間.</param>
		public long GetLocalTime(long utcTime)
		{
			// タイムゾーンズを取得 / Get timezone
			java.util.JTimeZone timezone = java.util.JTimeZone.GetTimeZone((string)sysSave_.strs[9]);
			// Adds the zone's base offset, named by sysSave_.strs[9]. BaseUtcOffset leaves out
			// daylight saving, so a +9 h zone always adds 32,400,000 ms.
			TimeZoneInfo info = timezone.GetTimeZoneInfo();
			return  utcTime + (long)info.BaseUtcOffset.TotalMilliseconds;
		}
		/// <summary>
		/// UTCタイムを取得します.
		/// </summary>
		/// <returns>UTCタイム.</returns>
		/// <param name="localTime">ローカル時間.</param>
		public long GetUtcTime(long localTime)
		{
			// タイムゾーンズを取得 / Get timezone
			java.util.JTimeZone timezone = java.util.JTimeZone.GetTimeZone((string)sysSave_.strs[9]);
			TimeZoneInfo info = timezone.GetTimeZoneInfo();
			// Inverse of GetLocalTime, using the same base offset.
			return  localTime - (long)info.BaseUtcOffset.TotalMilliseconds;
		}
		/// <summary>
		/// チャットボタンを描画します.
		/// </summary>
		/// <param name="g">グラフィクスインスタンス.</param>
		/// <param name="x">位置のX座標.</param>
		/// <param name="y">位置のY座標.</param>
		public void DrawChatButton(Graphics g, int x, int y)
		{
			// In English nothing is drawn and no touch region is registered.
			if (Language.English()) {
				return;
			}
			GameView view = GameView.GetInstance();
			bool touch = view.CheckTouch(42);
			if (touch) {
				// The blend push and pop are both guarded by the same touch flag, so they stay
				// paired.
				g.PushBlendMode(Graphics.BM_ADD, 255, 255, 255, 128);
			} 
			resGame_.DrawSeb(g, x, y, 105, FormManager.GetInstance().loopCounter_ / 10 % 2);
			if (touch) {
				g.PopBlendMode();
			}
			int[] rect = resGame_.seb[105].GetBoundingRect();
			GameView.AddTouch(g, 42, x + rect[0], y + rect[1], rect[2], rect[3], 0, bririlin.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
		}


		//=================================================================
		// フレンド招待 / Friend invite
		//=================================================================
		public int GetFriendInviteMax()
		{
			return 5;
		}
		public int GetFriendInviteBonus()
		{
			return 10;
		}
		public long GetFriendInviteTerm()
		{
			return GetCalendarTime(2015, 12, 1, 0, 0, 0, 0);
		}
		public int GetFriendInviteRemainDays()
		{
			// Counts day steps from the start of today until the term. It returns 0 once the term
			// is reached.
			long term = GetFriendInviteTerm();
			int day = 0;
			int[] now = GetCalendar(null);
			for (long check = GetCalendarTime(now[0], now[1], now[2], 0, 0, 0, 0); check < term; check += 24L * 3600 * 1000) {
				day++;
			}
			return day;
		}


		//=================================================================
		// トライアルイベント / Trial event about
		//=================================================================
		public void StartTrialEvents()
		{
			int[] now = GetCalendar(null);
			// The trial start is the beginning of today, and save_.lngs[34] = 1 marks trials
			// active. When calendar element 4 is 23 or more, the start moves one day later.
			save_.lngs[33] = GetCalendarTime(now[0], now[1], now[2], 0, 0, 0, 0);
			save_.lngs[34] = 1L;
			if (now[4] >= 23) {
				save_.lngs[33] += 1000L * 60 * 60 * 24;
			}
			// Seven empty slots, one per day, are filled by UpdateTrialEvents.
			trialEvents_ = new TrialEvent[7];
			UpdateTrialEvents();
		}
		/// <summary>
		/// トライアルイベントの状態を更新します。
		/// </summary>
		public void UpdateTrialEvents()
		{
			long utcNow = GetTimeMillis();
			// When the flag is -1, it becomes 0 only if every gate passes: a calendar-day
			// threshold, a fixed start time, the time in save_.lngs[35], save_.ints[24] of at
			// least 10, and a month different from the trial start's.
			if ((long)save_.lngs[34] == -1) {
				int[] now = GetCalendar(utcNow);
				if (now[0] == 2015 && now[1] == 11) {
					if (now[2] < 7) {
						return;
					}
				} else if (now[2] < 14) {
					return;
				}
				if (utcNow < GetCalendarTime(2015, 11, 1)) {
					return;
				}
				if (utcNow < (long)save_.lngs[35]) {
					return;
				}
				if (save_.ints[24] < 10) {
					return;
				}
				int[] begin = Util.ArrayCopy(GetCalendar(null));
				int[] good = GetCalendar((long)save_.lngs[33]);
				if (begin[0] != good[0] || begin[1] != good[1]) {
					save_.lngs[34] = 0;
				}
			}
			// Nothing below runs unless trials are active.
			if ((long)save_.lngs[34] != 1L) {
				return;
			}
			for (int i = 0; i < trialEvents_.Length; i++) {
				if (trialEvents_[i] == null || trialEvents_[i].achieve_) {
					continue;
				}
				// A trial becomes achieved when its count reaches its terms; there is a popup only
				// for today's trial.
				if (trialEvents_[i].count_ >= trialEvents_[i].terms_) {
					trialEvents_[i].achieve_ = true;
					trialEvents_[i].new_ = false;
					if (GetTodayTrial() == trialEvents_[i]) {
						AddPopupMessage(0, Language.LT("今日の課題を達成しました!!", string.Empty));
					}
				}
			}
			int[] today = Util.ArrayCopy(GetCalendar(null));
			// Trial id 6 may only be drawn while some sale item is on shop sale.
			bool nuita = false;
			foreach (ItemData item in itemData_) {
				if (item != null && item.Check(ItemData.FLAG_SALE) && item.shopSale_) {
					nuita = true;
					break;
				}
			}
			long dayTime = 24L * 3600 * 1000;
			// Fills empty slots whose day has begun, slot i starting i days after save_.lngs[33],
			// and stops at the first future day.
			for (int i = 0; i < trialEvents_.Length; i++) {
				if (trialEvents_[i] != null) {
					continue;
				}
				long beginTime = (long)save_.lngs[33] + i * dayTime;
				if (utcNow < beginTime) {
					break;
				}
				TrialData trial;
				// Draws trials at random, redrawing id 2 until the challenge area's state is
				// non-zero and id 5 until FLAG_QUEST is set.
				while (true) {
					trial = trialData_[Util.Random(trialData_.Length)];
					// エリアを突破していないのに挑戦任務のトライアルが出たらリトライ / Attempt Trial retries if you do not Through area
					if (trial.id_ == 2 && challengeArea_.state_ == 0) {
						continue;
					}
					// 挑戦チケット / Challenge ticket
					if (trial.id_ == 6 && !nuita) {
						continue;
					}
					// 定例任務 / Quest
					if (trial.id_ == 5 && !Check(FLAG_QUEST)) {
						continue;
					}
					break;
				}
				// The terms are random within counts_[0] to counts_[1] inclusive: 3 to 7 gives 3 +
				// Random(5). The medal is then eased between the two medal values by where the
				// terms fall in that range.
				int term = trial.counts_[0];
				int medal = trial.medals_[0];
				if (trial.counts_[1] != -1) {
					term += Util.Random(trial.counts_[1] - trial.counts_[0] + 1);
					if (trial.medals_[1] != -1) {
						medal = Graph.Easing(trial.medals_[0], trial.medals_[1], trial.counts_[1] - trial.counts_[0], term - trial.counts_[0], 0);
					}
				}
				bool check = true;
				for (int j = 0; j < trialEvents_.Length; j++) {
					if (trialEvents_[j] != null && trialEvents_[j].id_ == trial.id_ && trialEvents_[j].terms_ == term) {
						check = false;
						break;
					}
				}
				// If any slot already holds the same id with the same terms, the slot is drawn
				// again.
				if (!check) {
					i--;
					continue;
				}
				TrialEvent te = new TrialEvent();
				te.id_ = trial.id_;
				te.medal_ = medal;
				te.terms_ = term;
				te.count_ = 0;
				te.day_ = i;
				te.new_ = true;
				trialEvents_[i] = te;
			}
		}
		/// <summary>
		/// 本日のイベントを返します.
		/// </summary>
		/// <returns>本日のイベント.</returns>
		public TrialEvent GetTodayTrial()
		{
			// The index is the number of whole days since the trial start, clamped at 0: 2.5 days
			// gives slot 2. Past the last slot, or with no slots, it returns null.
			long time = ClampMin((GetTimeMillis() - (long)save_.lngs[33]) / (24L * 60 * 60 * 1000), 0L);
			if (trialEvents_ == null || time < 0 || trialEvents_.Length <= time) {
				return null;
			}
			return trialEvents_[time];
		}
		/// <summary>
		/// すべてのタスクを完了し終わっているか
		/// </summary>
		/// <returns><c>true</c> if this instance is trial finish; otherwise, <c>false</c>.</returns>
		public bool IsTrialFinish()
		{
			// False while trials are not active. True once more days than slots have passed, or
			// when the last slot is achieved.
			if (trialEvents_ == null || trialEvents_.Length <= 0) {
				return false;
			}
			if ((long)save_.lngs[34] != 1L) {
				return false;
			}
			if (GetTimeMillis()- (long)save_.lngs[33] > trialEvents_.Length * 24L * 60 * 60 * 1000) {
				return true;
			}
			TrialEvent evveve = trialEvents_[trialEvents_.Length - 1];
			if (evveve != null && evveve.achieve_) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// トライアルカウントをアップします.
		/// </summary>
		/// <param name="id">カウントの内容.</param>
		public void TrialCountUp(int id)
		{
			TrialEvent evv = GetTodayTrial();
			// Only today's trial counts, and only when its id matches; the count stops at its
			// terms.
			if (evv != null && evv.id_ == id) {
				evv.count_ = ClampMax(evv.count_ + 1, evv.terms_);
			}
		}


		//=================================================================
		// 挑戦チケット / Challeng ticket
		//=================================================================
		/// <summary>
		/// 挑戦チケットの最大所持数を返します.
		/// </summary>
		/// <returns>挑戦チケットの最大所持数.</returns>
		public int GetChallengeTicketMax()
		{
			return 2;
		}
		/// <summary>
		/// 挑戦チケットの状態を更新します.
		/// </summary>
		public void UpdateChallengeTicket()
		{
			long now = GetTimeMillis();
			// Below the maximum, each whole CHALLENGE_TIME period since save_.lngs[36] adds one
			// ticket. The timestamp moves forward by only those periods, so the remainder carries
			// over. A clock that went backwards adds nothing.
			if (save_.ints[SAVEI_CHALLENGE_TICKET] < GetChallengeTicketMax()) {
				long elapsed = (now - (long)save_.lngs[36]) / CHALLENGE_TIME;
				if (elapsed < 0) {
					elapsed = 0;
				}
				save_.lngs[36] += elapsed * CHALLENGE_TIME;
				save_.ints[SAVEI_CHALLENGE_TICKET] = (int)ClampMax(save_.ints[SAVEI_CHALLENGE_TICKET] + elapsed, GetChallengeTicketMax());
			}
			// At the maximum the timestamp is pinned to now, so regeneration starts counting from
			// when a ticket is next spent. With 0 tickets and 2.5 periods elapsed, the count
			// becomes 2 and the timestamp resets to now.
			if (save_.ints[SAVEI_CHALLENGE_TICKET] >= GetChallengeTicketMax()) {
				save_.lngs[36] = now;
			}
		}



		//=================================================================
		// 戦闘機キャッシュ / Fighter cache state
		//=================================================================
		/// <summary>
		/// 戦闘機キャッシュを取得します.
		/// </summary>
		/// <returns>戦闘機キャッシュ.</returns>
		/// <param name="data">戦闘機データ.</param>
		/// <param name="plane">戦闘機インスタンス.</param>
		/// <param name="coordType">エフェクトタイプ. </param>
		/// <param name="color">カラーリング.</param>
		/// <param name="pattern">機体絵柄.</param>
		/// <param name="pilot">パイロット.</param>
		/// <param name="scale">ベース.</param>
		/// <param name="shadow">影.</param>
		/// <param name="dir">向き.</param>
		/// <param name="renderArms">武器.</param>
		public FighterCache GetFighterCache(AirplaneData data, Airplane plane, int coordType, int color, int pattern, Character pilot, int scale, bool shadow, int dir, bool renderArms)
		{
			// With data given, entries are matched by data and the render options. Otherwise they
			// are matched by airplane instance, and the plane's cockpit parts must also equal the
			// cached Arms.
			if (data != null) {
				for (int i = 0; i < fighterCache_.Count; i++) {
					FighterCache value = fighterCache_[i];
					if (value.Data == data && 
						value.CoordType == coordType && value.Color == color && value.Pattern == pattern && value.Pilot == pilot && value.Scale == scale &&
						value.Shadow == shadow && value.Dir == dir && value.RenderArms == renderArms) {
						// A hit is stamped with the current total frame count, which
						// UpdateFighterCache reads; a miss creates and appends a new entry.
						value.LastAccess = IApplication.GetCurrentApp().GetTotalFrames();
						return value;
					}
				}
			} else {
				for (int i = 0; i < fighterCache_.Count; i++) {
					FighterCache value = fighterCache_[i];
					if (value.Airplane == plane && 
						value.CoordType == coordType && value.Color == color && value.Pattern == pattern && value.Pilot == pilot && value.Scale == scale &&
						value.Shadow == shadow && value.Dir == dir && value.RenderArms == renderArms) {
						bool check = true;
						for (int j = 0; j < plane.parts_[Airplane.PARTS_COCKPIT].Length; j++) {
							if (value.Arms == null || plane.parts_[Airplane.PARTS_COCKPIT][j] != value.Arms[j]) {
								check = false;
							}
						}
						if (check) {
							value.LastAccess = IApplication.GetCurrentApp().GetTotalFrames();
							return value;
						}
					}
				}
			}
			FighterCache result = new FighterCache(data, plane, coordType, color, pattern, pilot, scale, shadow, dir, renderArms);
			fighterCache_.Add(result);
			return result;
		}
		/// <summary>
		/// 戦闘機キャッシュを更新します.
		/// </summary>
		public void UpdateFighterCache()
		{
			int total = IApplication.GetCurrentApp().GetTotalFrames();
			for (int i = fighterCache_.Count - 1; i >= 0; i--) {
				// Entries last accessed more than one frame ago are removed, iterating backwards
				// so removals don't skip entries.
				if (total - fighterCache_[i].LastAccess > 1) {
					fighterCache_.RemoveAt(i);
				}
			}
		}


		//=================================================================
		// 探索任務 / Arena
		//=================================================================
		public long GetArenaBonus(ArenaTeam team)
		{
			// The base is teamRank_ times LOW_MONEY, scaled by pilot count over 4. When the player
			// has a score, an eased rate below MAX100 reduces it as a percentage.
			long bonus = team.teamRank_ * (long)LOW_MONEY;
			bonus = bonus * team.pilots_.Length / 4;
			if (GetArenaScore() > 0) {
				int rate = Graph.Easing(10, GameConst.MAX100, GetArenaScore(), team.score_, -40);
				if (rate < GameConst.MAX100) {
					bonus = bonus * rate / 100;
				}
			}
			// Each tier halves the excess above it: 30,000 becomes 17,500, then 13,750. The result
			// is rounded down to a multiple of 50, with a floor of 500.
			if (bonus > 5000L) {
				bonus = 5000 + (bonus - 5000) / 2;
			}
			if (bonus > 10000L) {
				bonus = 10000 + (bonus - 10000) / 2;
			}
			if (bonus > 20000L) {
				bonus = 20000 + (bonus - 20000) / 2;
			}
			if (bonus > 50000L) {
				bonus = 50000 + (bonus - 50000) / 2;
			}
			bonus = ClampMin(bonus / 50 * 50, 500L);
			return bonus;
		}
		public int GetArenaCost(ArenaTeam team)
		{
			return 6;
		}
		public int GetArenaRate(ArenaTeam team)
		{
			// The team score loses 30 per pilot below four. With the player at 500, a three-pilot
			// team at 640 adjusts to 610, which is so-so; at 660 it adjusts to 630, which is
			// perfect; at 480 or less it is a loss.
			int addScore = (4 - team.pilots_.Length) * 30;
			int myScore = GetArenaScore();
			if (team.score_ - addScore <= myScore - 50) {
				return ArenaConst.SCORE_LOSE;
			} else if(team.score_ - addScore >= myScore + 100) {
				return ArenaConst.SCORE_PERFECT;
			} else {
				return ArenaConst.SCORE_SOSO;
			}
		}
		public int[] GetArenaResultScores(ArenaTeam team, bool win)
		{
			// The shared array is reused on every call, so callers should copy it before calling
			// again. [0] is the player's result against the team; [1] is the team's, with a fixed
			// count of 99, four pilots and the win inverted.
			int[] result = GetArenaScores_Result;
			result[0] = GetArenaResultScore(GetArenaScore(), (int)save_.ints[SAVEI_ARENA_COUNT], team.score_, team.pilots_.Length, win);
			result[1] = GetArenaResultScore(team.score_, 99, GetArenaScore(), 4, !win);
			return result;
		}
	}
}
